/*
 * Tests of the pending-command table, the multi-user command log, temporary deletion with later
 * undo clearing, page save flags and temporary jumper deletion. Each test opens the shared project
 * database through ProjectDatabase.Open on a new project id and draws a DataExchangeTests.Drawing
 * into it. Results are read back by raw SQL filtered on that project id, so rows of other projects
 * in the same database do not change the counts. Several steps depend on order: a temporary delete
 * must come before the call that either clears or restores it, and an id returned by an Add is
 * written back into the row before it is updated or deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectDatabase;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class UndoAndLogTests
    {
        /// <summary>
        /// The action codes as int, the form the Save methods take.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        /// <summary>
        /// GetTableBySQL2 runs as soon as Column is called; only the projection to the first column
        /// is lazy.
        /// </summary>
        private static IEnumerable<object> Column(SqlServerProject db, string sql)
        {
            return db.GetTableBySQL2(sql).Rows.Cast<DataRow>().Select(r => r[0]);
        }

        [Fact]
        public void PendingCommandsAreSavedOneByOneAndAsATable()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            // Ordering by id makes the assertions see the commands in insertion order.
            string ofProject = "SELECT para1 FROM PendingCommand WHERE project_id = " + projectId + " ORDER BY id";

            DataRow renumber = NewRow(db, ECTTYPE_ENUM.PendingCommand, "name", "Renumber", "para1", "100", "para2", "", "frompageid", drawing.Schematic, "topageid", drawing.SingleLine);
            // The Add returns the new id, which the row must carry for the Update and Delete
            // below.
            renumber["id"] = db.SavePendingCommand(renumber, Add);
            renumber["para1"] = "200";
            db.SavePendingCommand(renumber, Update);
            Assert.Equal(new object[] { "200" }, Column(db, ofProject));

            DataTable commands = db.CreateDataTable(ECTTYPE_ENUM.PendingCommand);
            // The values follow the columns of the created table in order: id 0, name, para1,
            // para2, frompageid and topageid.
            commands.Rows.Add(0, "CrossRef", "K1", "", -drawing.Schematic, drawing.SingleLine);
            commands.Rows.Add(0, "CrossRef", "K2", "", -drawing.Schematic, drawing.SingleLine);
            db.SavePendingCommandTable(commands, Add);
            commands.Rows[1]["para1"] = "K3";
            // The Update finds the second row again after the Add, without the table being
            // reloaded.
            db.SavePendingCommandTable(commands, Update);
            Assert.Equal(new object[] { "200", "K1", "K3" }, Column(db, ofProject));

            db.SavePendingCommandTable(commands, Delete);
            db.SavePendingCommand(renumber, Delete);
            Assert.Empty(Column(db, ofProject));
        }

        [Fact]
        public void CommandsOfTwoUsersAreLoggedAndTheOldOnesMovedToTheOperationLog()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            int crossReference = Insert("CrossRefSymbol", "name", "K1", "page_id", drawing.SingleLine, "project_id", projectId);
            // These two entries are logged under the user of db, which the expected log shows as
            // sa.
            db.SavePageCmdLog(101, drawing.Schematic);
            db.SaveSymbolCmdLog(302, drawing.Coil);
            // The login name includes the project id so each run creates a new one, and db_owner
            // lets that user write the log tables.
            string designer = "designer" + projectId;
            db.ExecuteSQL("CREATE LOGIN " + designer + " WITH PASSWORD = 'Design-2', DEFAULT_DATABASE = " + ProjectDatabase.Name);
            db.ExecuteSQL("CREATE USER " + designer + " FOR LOGIN " + designer);
            db.ExecuteSQL("ALTER ROLE db_owner ADD MEMBER " + designer);

            SqlServerProject other = new SqlServerProject(ProjectDatabase.Server, ProjectDatabase.Name, designer, "Design-2", false);
            Assert.True(other.OpenConnection(projectId));
            other.SaveCrossRefSymbolCmdLog(103, crossReference);
            other.SaveLogicalLineCmdLog(304, drawing.Line);

            // The {0} placeholder takes the table name; each entry reads as type, object id, page
            // id and user, ordered by operation code.
            string log = "SELECT objecttype + ' ' + CAST(object_id AS nvarchar(10)) + ' ' + CAST(page_id AS nvarchar(10)) + ' ' + username FROM {0} WHERE project_id = "
                + projectId + " ORDER BY operationcode";
            // A page entry has its own id as both object and page id. Symbol and line entries take
            // the page they lie on, and the cross-reference symbol sits on the single-line page.
            Assert.Equal(new object[] { "Page " + drawing.Schematic + " " + drawing.Schematic + " sa", "CrossRefSymbol " + crossReference + " " + drawing.SingleLine + " " + designer,
                "Symbol " + drawing.Coil + " " + drawing.Schematic + " sa", "LogicalLine " + drawing.Line + " " + drawing.Schematic + " " + designer },
                Column(other, string.Format(log, "MuiltiUserLog")));

            // After the call, 101 and 103 stay in MuiltiUserLog while 302 and 304 are in
            // Operation_Log, with entries of both users on each side.
            other.ConvertMuiltiUserLogByPrj(projectId);
            Assert.Equal(new object[] { 101, 103 }, Column(other, "SELECT operationcode FROM MuiltiUserLog WHERE project_id = " + projectId + " ORDER BY operationcode"));
            Assert.Equal(new object[] { 302, 304 }, Column(other, "SELECT operationcode FROM Operation_Log WHERE project_id = " + projectId + " ORDER BY operationcode"));
            other.SavePageCmdLog(305, drawing.SingleLine);
            // The call without a project id adds one more entry of this project to Operation_Log,
            // for three in all.
            other.ConvertMuiltiUserLog();
            Assert.Equal(3, other.GetObjectBySQL("SELECT count(*) FROM Operation_Log WHERE project_id = " + projectId));
        }

        [Fact]
        public void DeletedEntitiesAreBroughtBackOrClearedWithTheUndoInformation()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            string symbols = "SELECT handle FROM Symbol WHERE page_id = " + drawing.Schematic + " ORDER BY handle";
            int objectType;
            Assert.False(db.HasUnsavedFlagForModify(drawing.Schematic));

            // A known handle gives 3 and object type 1, while an unknown handle gives 0 for both;
            // the delete marks the page unsaved.
            Assert.Equal(3, db.TempDeleteEntityOnpage(drawing.Schematic, "1F", out objectType));
            Assert.Equal(1, objectType);
            Assert.Equal(0, db.TempDeleteEntityOnpage(drawing.Schematic, "FFFF", out objectType));
            Assert.Equal(0, objectType);
            Assert.True(db.HasUnsavedFlagForModify(drawing.Schematic));
            // Clearing the unsaved state brings the temporarily deleted symbol back: 1F is found
            // again under this project id.
            db.ClearPageUnSaved(drawing.Schematic);
            Assert.Equal(new object[] { "1F", "3C" }, Column(db, symbols + " AND project_id = " + projectId));
            Assert.False(db.HasUnsavedFlagForModify(drawing.Schematic));

            // These rows show what ClearUndoInfo with true also clears: LAMP and P-1 go while
            // CABLE stays.
            db.ExecuteSQL("INSERT INTO BlkInfo (blkname, project_id) VALUES (N'CABLE', " + projectId + ")");
            db.ExecuteSQL("INSERT INTO BlkInfo (blkname, project_id) VALUES (N'LAMP', " + projectId + ")");
            db.ExecuteSQL("INSERT INTO PartNumber (part_number, project_id) VALUES (N'P-1', " + projectId + ")");
            db.TempDeleteEntityOnpage(drawing.Schematic, "1F", out objectType);
            // With true, the temporarily deleted 1F is removed for good.
            db.ClearUndoInfo(drawing.Schematic, true);
            Assert.Equal(new object[] { "3C" }, Column(db, symbols));
            Assert.Equal(new object[] { "CABLE" }, Column(db, "SELECT blkname FROM BlkInfo WHERE project_id = " + projectId));
            Assert.Empty(Column(db, "SELECT part_number FROM PartNumber WHERE project_id = " + projectId));

            List<string> sqls = new List<string>();
            db.TempDeleteEntityOnpage(drawing.Schematic, "3C", out objectType);
            // The Sql variant only appends statements to sqls, and RunSqls executes them. With
            // false, 3C is removed and BlkInfo is left as it was.
            db.ClearUndoInfoSql(drawing.Schematic, false, sqls);
            db.RunSqls(sqls, null);
            Assert.Empty(Column(db, symbols));
            Assert.Equal(new object[] { "CABLE" }, Column(db, "SELECT blkname FROM BlkInfo WHERE project_id = " + projectId));
        }

        [Fact]
        public void OpeningAPageClearsItsUndoInformationAndSaveFlags()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            int objectType;
            // Setting saveflag 1 on the contact marks the single-line page unsaved.
            db.ExecuteSQL("UPDATE Symbol SET saveflag = 1 WHERE id = " + drawing.Contact);
            Insert("Symbol", "name", "LAMP", "page_id", drawing.SingleLine, "handle", "5E", "saveflag", 1, "project_id", projectId);
            db.TempDeleteEntityOnpage(drawing.SingleLine, "5E", out objectType);

            // With false the save flag survives, and ClearPageSaveTag is what clears it.
            db.ClearUndoInfo2(drawing.SingleLine, false);
            Assert.True(db.HasUnsavedFlagForModify(drawing.SingleLine));
            db.ClearPageSaveTag(drawing.SingleLine);
            Assert.False(db.HasUnsavedFlagForModify(drawing.SingleLine));

            db.ExecuteSQL("UPDATE Symbol SET saveflag = 1 WHERE id = " + drawing.Contact);
            // With true the save flags are cleared as well.
            db.ClearUndoInfo2(drawing.SingleLine, true);
            Assert.False(db.HasUnsavedFlagForModify(drawing.SingleLine));
            db.ExecuteSQL("UPDATE Symbol SET saveflag = 1 WHERE id = " + drawing.Contact);
            List<string> sqls = new List<string>();
            // The deferred form only collects statements until RunSqls executes them.
            db.ClearPageSaveTagSql(drawing.SingleLine, sqls);
            db.RunSqls(sqls, null);
            Assert.False(db.HasUnsavedFlagForModify(drawing.SingleLine));
            // Only handle 2A is left: LAMP 5E, deleted temporarily before the first
            // ClearUndoInfo2, is gone.
            Assert.Equal(new object[] { "2A" }, Column(db, "SELECT handle FROM Symbol WHERE page_id = " + drawing.SingleLine));
        }

        [Fact]
        public void JumpersOfASymbolAreDeletedTemporarilyAndComeBack()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            string jumper = "SELECT project_id FROM TerminalJumper WHERE id = " + Insert("TerminalJumper", "cp1_id", drawing.CoilA1, "cp2_id", drawing.CoilA2, "project_id", projectId);
            db.TempDeleteJumper(1, drawing.Coil);
            // Flag 1 negates the project id of a jumper between connection points of the coil, and
            // flag 0 restores it.
            Assert.Equal(-projectId, db.GetObjectBySQL(jumper));
            db.TempDeleteJumper(0, drawing.Coil);
            Assert.Equal(projectId, db.GetObjectBySQL(jumper));
            Assert.Empty(Dialogs.Shown);
        }
    }
}
