/*
 * Tests the SqlServerProject methods for pages, page formats and descriptions on a project that
 * each test opens. Rows are built by the imported NewRow helper from alternating column names and
 * values. Pages are built by AddPage from an installation, an optional location and a drawing set.
 * Each Save method takes one of the OperatorDB.Action values as an int. The installation, location
 * and drawing set saves return the new id on Add.
 */
using System;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class PageTests
    {
        /// <summary>
        /// The action values are cast once, so the Save calls can pass plain ints.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        [Fact]
        public void PagesAndPageFormatsAreAddedReadChangedAndDeleted()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);
            int first = AddPage(db, "1", plant, cabinet, set, "plant1.dgn");
            // The first page sits in location CAB1 and has a file name. The second has no
            // location, which is why the plant holds two pages but the plant and cabinet only one.
            int second = AddPage(db, "2", plant, null, set);

            Assert.Equal(2, db.GetPage().Rows.Count);
            Assert.Equal("1", db.GetPageById(first)["name"]);
            Assert.Equal(2, db.GetPage(plant).Rows.Count);
            Assert.Single(db.GetPage(plant, cabinet).Rows);
            Assert.Equal(2, db.GetPageByDrawingSet(set).Rows.Count);
            // Drawing set and page name alone find the second page. The four-part name with plant
            // and location finds the first.
            Assert.Equal(second, Convert.ToInt32(db.GetPageByName("Schematics", "2")["id"]));
            Assert.Equal(first, Convert.ToInt32(db.GetPageByName("PLANT", "CAB1", "Schematics", "1")["id"]));
            Assert.Equal(first, Convert.ToInt32(db.GetPageByFileName("plant1.dgn")["id"]));
            Assert.Equal(2, db.GetPageInfo().Rows.Count);
            // CAB1 in Schematics holds only page "1", so the next number is "2".
            Assert.Equal("2", db.GetNextPageNo("PLANT", "CAB1", "Schematics").Rows[0][0].ToString());

            int format = Convert.ToInt32(db.GetPageById(first)["pageformatid"]);
            Assert.Equal("A3", db.GetPageFormatSizeById(format));
            // An Update of the page format rewrites its name and settings. The A3 format of the
            // first page becomes A2.
            db.SavePageFormat(NewRow(db, ECTTYPE_ENUM.PageFormat, "id", format, "name", "A2", "settings", "<PF size=\"A2\" />"), Update);
            Assert.Equal("A2", db.GetPageFormatById(format)["name"]);
            Assert.Equal(2, db.GetPageFormat().Rows.Count);

            db.SaveDescription(NewRow(db, ECTTYPE_ENUM.Description, "name", "Revision", "description", "B", "lanno", "", "type", "Page", "ownerid", first, "serialno", 1), Add);
            // The Revision description of the first page is copied to the second by CopyPageUse.
            db.CopyPageUse(first, second);
            Assert.Equal("B", db.GetDescription("Revision", "Page", second)["description"]);
            db.ClearPage(first);
            // ClearPage leaves the page row in place.
            Assert.NotNull(db.GetPageById(first));

            DataRow page = db.GetPageById(second);
            DataRow changed = NewRow(db, ECTTYPE_ENUM.Page, "id", second, "name", "2a", "installationid", plant, "locationid", cabinet, "documentid", set,
                "pageFormatid", page["pageformatid"], "pageMode", "0", "datecreated", DateTime.Now, "datemodify", DateTime.Now);
            // An Update takes a full row. Moving the second page into CAB1 makes two pages there.
            db.SavePage(changed, true, Update);
            Assert.Equal(2, db.GetPage(plant, cabinet).Rows.Count);
            Assert.Equal("2a", db.GetPageById(second)["name"]);

            // A Delete needs only the id in its row.
            db.SavePage(NewRow(db, ECTTYPE_ENUM.Page, "id", second), true, Delete);
            db.SavePageFormat(NewRow(db, ECTTYPE_ENUM.PageFormat, "id", format), Delete);
            Assert.Null(db.GetPageById(second));
            Assert.Null(db.GetPageFormatById(format));
            Assert.Single(db.GetPage().Rows);
        }

        [Fact]
        public void DescriptionsOfOwnersAreAddedReadChangedAndDeleted()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int title = db.SaveDescription(NewRow(db, ECTTYPE_ENUM.Description, "name", "Title", "description", "Pump station", "lanno", "", "type", "Project", "ownerid", projectId, "serialno", 1), Add);
            int site = db.SaveDescription(NewRow(db, ECTTYPE_ENUM.Description, "name", "Site", "description", "North", "lanno", "", "type", "Installation", "ownerid", plant, "serialno", 1), Add);

            Assert.Equal("Pump station", db.GetDescriptionById(title)["description"]);
            Assert.Contains(db.GetDescription().Rows.Cast<DataRow>(), r => r["name"].Equals("Title"));
            Assert.Single(db.GetDescription("Installation", plant).Rows);
            Assert.Equal(site, Convert.ToInt32(db.GetDescription("Site", "Installation", plant)["id"]));
            Assert.Contains(db.GetInstallationDesc().Rows.Cast<DataRow>(), r => r.ItemArray.Contains("North"));

            // The Update row carries every column again, with only the description changed from
            // North to South.
            db.SaveDescription(NewRow(db, ECTTYPE_ENUM.Description, "id", site, "name", "Site", "description", "South", "lanno", "", "type", "Installation", "ownerid", plant, "serialno", 1), Update);
            Assert.Equal("South", db.GetDescriptionById(site)["description"]);
            // The installation descriptions are written back as a whole; a row that names no
            // installation leaves those stored before.
            DataTable rewrite = new DataTable();
            // The rewrite table pairs an installation name with a description name, an entry and a
            // serial number.
            foreach (string column in new[] { "ins", "name", "entry", "serialno" })
                rewrite.Columns.Add(column);
            rewrite.Rows.Add("NOWHERE", "Site", "East", 1);
            Assert.Throws<IndexOutOfRangeException>(() => db.SaveInstallationDesc(rewrite));
            Assert.Equal("South", db.GetDescriptionById(site)["description"]);
            int page = AddPage(db, "1", plant, null, db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add));
            DataTable attributes = new DataTable();
            attributes.Columns.Add("name");
            attributes.Columns.Add("value");
            attributes.Rows.Add("Voltage", "400 V");
            // The name and value pairs become descriptions of the page, with each name as the
            // description's name.
            db.SaveDescriptionTable1(attributes, "Page", page);
            Assert.Equal("400 V", db.GetDescription("Voltage", "Page", page)["description"]);
            // The expected row also shows the attribute name "Voltage" recorded once as a Project
            // description for the project.
            Assert.Single(db.GetTableBySQL2("SELECT name FROM Description WHERE type = 'Project' AND description = 'Voltage' AND project_id = " + projectId).Rows);

            // Deleting by id removes the row, so both the id lookup and the lookup by name, type
            // and owner then give null.
            db.SaveDescription(NewRow(db, ECTTYPE_ENUM.Description, "id", site), Delete);
            Assert.Null(db.GetDescriptionById(site));
            Assert.Null(db.GetDescription("Site", "Installation", plant));
        }
    }
}
