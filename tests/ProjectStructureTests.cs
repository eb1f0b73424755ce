/*
 * Exercises SqlServerProject's project, installation, location, drawing set and enclosure calls.
 * Each test first opens a new project of its own through ProjectDatabase.Open and then works in
 * it. Rows to save are built with NewRow from the type's own table, and the Save calls take the
 * Add, Update or Delete code. Each step is checked by reading back through the Get calls, and
 * AddPage gives a page the format it needs.
 */
using System;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class ProjectStructureTests
    {
        /// <summary>
        /// These are the action codes as the Save calls take them, cast once to int.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        /// <summary>
        /// Fills a new row of the table that CreateDataTable gives for the type, from name and
        /// value pairs. A null value is stored as DBNull, and a name the table lacks makes the row
        /// indexer throw.
        /// </summary>
        internal static DataRow NewRow(SqlServerProject db, ECTTYPE_ENUM type, params object[] columnsAndValues)
        {
            DataRow row = db.CreateDataTable(type).NewRow();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                row[(string)columnsAndValues[i]] = columnsAndValues[i + 1] ?? DBNull.Value;
            }
            return row;
        }

        /// <summary>
        /// Adds a page in a drawing set and a page format of its own.
        /// </summary>
        internal static int AddPage(SqlServerProject db, string name, object installationId, object locationId, int drawingSetId, string fileName = null)
        {
            // Every page gets a new A3 format of its own, whose id goes into the page's
            // pageFormatid.
            int format = db.SavePageFormat(NewRow(db, ECTTYPE_ENUM.PageFormat, "name", "A3", "settings", "<PF size=\"A3\" />"), Add);
            // A null installation, location or file name is stored as DBNull through NewRow.
            return db.SavePage(NewRow(db, ECTTYPE_ENUM.Page, "name", name, "installationid", installationId, "locationid", locationId, "documentid", drawingSetId,
                "pageFormatid", format, "filename", fileName, "pageMode", "0", "datecreated", DateTime.Now, "datemodify", DateTime.Now, "username", "tester"), true, Add);
        }

        [Fact]
        public void ProjectIsUpdatedStampedClearedAndDeleted()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataRow project = NewRow(db, ECTTYPE_ENUM.Project, "id", projectId, "name", "Renamed " + projectId, "templatename", "IEC", "username", "tester",
                "datecreate", DateTime.Now, "version", DBDevice.DatabaseVersion, "prjpath", "", "guid", Guid.NewGuid().ToString(), "isLock", 1);
            db.SaveProject(project, Update);
            // UpdateProjectTime is what fills ModifyTime, which is checked below only for not
            // being null.
            db.UpdateProjectTime();
            DataRow saved = db.GetRowBySQL("SELECT name, isLock, ModifyTime FROM Project WHERE id = " + projectId);
            Assert.Equal("Renamed " + projectId, saved["name"]);
            Assert.Equal(1, Convert.ToInt32(saved["isLock"]));
            Assert.NotEqual(DBNull.Value, saved["ModifyTime"]);

            // a temporarily deleted row (negative project id) goes with ClearProject, a kept one stays
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Kept', 1, " + projectId + ")");
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Undone', 2, " + (-projectId) + ")");
            db.ClearProject(projectId);
            // With projectId 7 the query reads project ids 7 and -7, and only Kept, stored under
            // 7, is left.
            Assert.Equal(new object[] { "Kept" }, db.GetTableBySQL2("SELECT name FROM DrawingSet WHERE project_id IN (" + projectId + ", " + (-projectId) + ")").Rows.Cast<DataRow>().Select(r => r[0]));

            // drawing handles of an older format (hexadecimal) are converted to decimal
            int page = AddPage(db, "1", null, null, db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Set", "serialno", 3), Add));
            // The hex handle 1F is 1×16 + 15, so the converted title block must read handle="31".
            db.ExecuteSQL("UPDATE Page SET titleblock = N'<TB><text handle=\"1F\" /></TB>' WHERE id = " + page);
            db.UpdateDataProToMic(projectId);
            Assert.Contains("handle=\"31\"", db.GetPageById(page)["titleblock"].ToString());

            // Deleting with the same row removes the project and, as the last check shows, its
            // drawing sets.
            db.SaveProject(project, Delete);
            Assert.Null(db.GetRowBySQL("SELECT id FROM Project WHERE id = " + projectId));
            Assert.Null(db.GetRowBySQL("SELECT id FROM DrawingSet WHERE project_id = " + projectId));
        }

        [Fact]
        public void InstallationsLocationsAndDrawingSetsAreAddedReadRenamedAndDeleted()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // PLANT gets the locations CAB1 and CAB2 and YARD gets none, so the location reads
            // below expect two, two and none.
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int yard = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "YARD"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB2", "installationid", plant), Add);
            int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);

            Assert.Equal(new object[] { "PLANT", "YARD" }, db.GetInstallation().Rows.Cast<DataRow>().Select(r => r["name"]).OrderBy(n => n));
            Assert.Equal(yard, Convert.ToInt32(db.GetInstallationByName("YARD")["id"]));
            Assert.Equal("PLANT", db.GetInstallationById(plant)["name"]);
            Assert.Equal(2, db.GetLocation().Rows.Count);
            Assert.Equal(2, db.GetLocation(plant).Rows.Count);
            Assert.Empty(db.GetLocation(yard).Rows);
            Assert.Equal("CAB1", db.GetLocationById(cabinet)["name"]);
            // GetLocationByName takes either the installation and location names, or the location
            // name and the installation id.
            Assert.Equal(cabinet, Convert.ToInt32(db.GetLocationByName("PLANT", "CAB1")["id"]));
            Assert.Equal(cabinet, Convert.ToInt32(db.GetLocationByName("CAB1", plant)["id"]));
            Assert.Equal(set, Convert.ToInt32(db.GetDrawingSetByName("Schematics")["id"]));
            Assert.Equal("Schematics", db.GetDrawingSetById(set)["name"]);
            Assert.Single(db.GetDrawingSet().Rows);

            // Update rows name their target by id. YARD becomes FIELD, and CAB1 becomes CAB9 and
            // moves to that installation, so the pair FIELD and CAB9 now finds the same location
            // id.
            db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "id", yard, "name", "FIELD"), Update);
            db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "id", cabinet, "name", "CAB9", "installationid", yard), Update);
            db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "id", set, "name", "Layouts", "serialno", 2), Update);
            Assert.Equal("FIELD", db.GetInstallationById(yard)["name"]);
            Assert.Equal(cabinet, Convert.ToInt32(db.GetLocationByName("FIELD", "CAB9")["id"]));
            Assert.Equal("Layouts", db.GetDrawingSetById(set)["name"]);

            // The enclosure rows are edited in the table GetEnclosures returned and written back
            // whole through SaveEnclosures. They are then read afresh to see that the flag and
            // alias were kept.
            DataTable enclosures = db.GetEnclosures();
            DataRow enclosure = enclosures.Rows.Cast<DataRow>().Single(r => r["Location"].Equals("CAB9"));
            Assert.Equal("FIELD", enclosure["Installation"]);
            enclosure["IsEnclosure"] = true;
            enclosure["Alias"] = "Main cabinet";
            db.SaveEnclosures(enclosures);
            enclosure = db.GetEnclosures().Rows.Cast<DataRow>().Single(r => r["Location"].Equals("CAB9"));
            Assert.True((bool)enclosure["IsEnclosure"]);
            Assert.Equal("Main cabinet", enclosure["Alias"]);

            // A delete row needs only its id. The location goes first, then the installation it
            // was moved to, then the drawing set.
            db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "id", cabinet), Delete);
            db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "id", yard), Delete);
            db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "id", set), Delete);
            Assert.Null(db.GetLocationById(cabinet));
            Assert.Null(db.GetInstallationById(yard));
            Assert.Null(db.GetDrawingSetById(set));
            // Only CAB2 of the two locations is left.
            Assert.Equal(1, db.GetLocation().Rows.Count);
        }

        [Fact]
        public void UnknownNamesAndIdsFindNothing()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);

            Assert.Null(db.GetInstallationByName("NOWHERE"));
            Assert.Null(db.GetLocationByName("PLANT", "NOWHERE"));
            Assert.Null(db.GetDrawingSetById(-1));
            Assert.Null(db.GetPageById(-1));
            Assert.Null(db.GetDescriptionById(-1));
            // An update on id -1 matches no row and must leave PLANT as it was, with nothing
            // recorded in Dialogs.Shown.
            db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "id", -1, "name", "GHOST"), Update);
            Assert.Equal("PLANT", db.GetInstallationById(plant)["name"]);
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void UnusedInstallationsAndLocationsAreCleared()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int used = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "USED"), Add);
            int unused = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "UNUSED"), Add);
            int spare = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "SPARE"), Add);
            // Only USED is named by a page, so it is the one installation that ClearUnusedInsLoc
            // must keep.
            AddPage(db, "1", used, null, db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add));

            // DeleteUnusedInsLocDs is called with the unused installation and -1 for its other two
            // arguments, and reports true.
            Assert.True(db.DeleteUnusedInsLocDs(unused, -1, -1));
            Assert.Null(db.GetInstallationById(unused));
            db.ClearUnusedInsLoc();
            Assert.Null(db.GetInstallationById(spare));
            Assert.NotNull(db.GetInstallationById(used));
        }
    }
}
