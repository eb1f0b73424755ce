/*
 * Tests BulkInsert against a SQL Server project database that each test opens through
 * ProjectDatabase.Open. Tables are shaped by CheckInsertTableType, filled with rows, then
 * inserted, updated and deleted in bulk, and the stored rows are read back through GetTableBySQL2
 * and GetObjectBySQL. Other tests cover a reverse insert split by BulkInsertSettings.BulkMaxRows,
 * an update through a stored procedure taking pairs of integers, the debug dialog for a table with
 * no table type, and a connection that is not SQL Server. Global settings changed by a test are
 * put back in a finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data.Db;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class BulkInsertTests
    {
        [Fact]
        public void InsertsUpdatesAndDeletesRowsOfTwoTablesInBulk()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            List<string> fields = new List<string> { "name" };
            // The delegate chooses the fields to update: it returns true with only name for every
            // table, which is why the later update changes name but not cp1_id.
            BulkInsert bulk = new BulkInsert(db.Connection, null, null, (TableNames table, out List<string> chosen) => { chosen = fields; return true; });
            // Inserted rows take their project from ProjectId: rows given 0 are stored with
            // projectId and the row given -1 with -projectId, as checked below.
            bulk.ProjectId = projectId;

            DataTable jumpers = Shaped(bulk, TableNames.TerminalJumper);
            // The given ids 7, 8 and 9 are not kept; InsertTable returns the new ids in jumperIds,
            // one per row, in the order the rows were given.
            jumpers.Rows.Add(Row(jumpers, "id", 7, "name", "J1", "cp1_id", 11, "cp2_id", 12, "project_id", 0));
            jumpers.Rows.Add(Row(jumpers, "id", 8, "name", "J2", "cp1_id", 13, "cp2_id", 14, "project_id", 0));
            jumpers.Rows.Add(Row(jumpers, "id", 9, "name", "J3", "cp1_id", 15, "cp2_id", 16, "project_id", -1));
            DataTable jumperIds;
            Assert.True(bulk.InsertTable(jumpers, TableNames.TerminalJumper, out jumperIds));
            int[] newJumpers = jumperIds.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            string ofJumpers = " FROM TerminalJumper WHERE id IN (" + string.Join(",", newJumpers) + ")";
            DataTable stored = db.GetTableBySQL2("SELECT id, name, cp1_id, isauto, project_id" + ofJumpers + " ORDER BY name");
            Assert.Equal(newJumpers, stored.Rows.Cast<DataRow>().Select(r => (int)r["id"]));
            // No row sets isauto, yet every stored row holds 1.
            Assert.Equal(new[] { 1, 1, 1 }, stored.Rows.Cast<DataRow>().Select(r => (int)r["isauto"]));
            Assert.Equal(new[] { projectId, projectId, -projectId }, stored.Rows.Cast<DataRow>().Select(r => (int)r["project_id"]));

            DataTable descriptions = Shaped(bulk, TableNames.Description);
            // Two descriptions of one owner that differ only in language both go in; the second
            // returned id finds the DE text.
            descriptions.Rows.Add(Row(descriptions, "id", 1, "name", "Title", "description", "Main cabinet", "lanno", "EN", "type", "Page", "ownerId", 5, "project_id", 0));
            descriptions.Rows.Add(Row(descriptions, "id", 2, "name", "Title", "description", "Hauptschrank", "lanno", "DE", "type", "Page", "ownerId", 5, "project_id", 0));
            DataTable descriptionIds;
            Assert.True(bulk.InsertTable(descriptions, TableNames.Description, out descriptionIds));
            Assert.Equal(2, descriptionIds.Rows.Count);
            Assert.Equal("Hauptschrank", db.GetObjectBySQL("SELECT description FROM Description WHERE id = " + descriptionIds.Rows[1][0]));

            DataTable changed = Shaped(bulk, TableNames.TerminalJumper);
            // Both rows change name and cp1_id, but because only name is chosen, cp1_id stays 11
            // and 13, and J3, which is not given, keeps its values.
            changed.Rows.Add(Row(changed, "id", newJumpers[0], "name", "J1 new", "cp1_id", 99, "cp2_id", 12, "project_id", projectId));
            changed.Rows.Add(Row(changed, "id", newJumpers[1], "name", "J2 new", "cp1_id", 99, "cp2_id", 14, "project_id", projectId));
            DataTable none;
            Assert.True(bulk.UpdateTable(changed, TableNames.TerminalJumper, out none));
            stored = db.GetTableBySQL2("SELECT name, cp1_id" + ofJumpers + " ORDER BY id");
            Assert.Equal(new[] { "J1 new", "J2 new", "J3" }, stored.Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(new[] { 11, 13, 15 }, stored.Rows.Cast<DataRow>().Select(r => (int)r["cp1_id"]));

            // A table with only an id column is enough for a delete; removing J2's id leaves 2 of
            // the 3 rows.
            DataTable gone = new DataTable();
            gone.Columns.Add("id", typeof(int));
            gone.Rows.Add(newJumpers[1]);
            Assert.True(bulk.DeleteTable(gone, TableNames.TerminalJumper));
            Assert.Equal(2, db.GetObjectBySQL("SELECT count(*)" + ofJumpers));
            // No dialog was shown across all these calls.
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void ReverseInsertKeepsTheGivenIdsBatchByBatch()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // With ReverseInsert the ids given in the rows are kept rather than new ones taken.
            BulkInsert bulk = new BulkInsert(db.Connection) { ProjectId = projectId, ReverseInsert = true };
            DataTable commands = Shaped(bulk, TableNames.PendingCommand);
            // Each project gets its own block of ten ids from a fixed base, e.g. project 7 gives
            // 1000070, 1000071 and 1000072.
            int first = 1000000 + projectId * 10;
            for (int i = 0; i < 3; i++)
            {
                commands.Rows.Add(Row(commands, "id", first + i, "name", "Move", "project_id", 0));
            }

            DataTable ids;
            // BulkMaxRows is global; setting it to 2 makes three rows take more than one batch,
            // and the finally restores it for other tests.
            int rows = BulkInsertSettings.BulkMaxRows;
            BulkInsertSettings.BulkMaxRows = 2;
            try
            {
                Assert.True(bulk.InsertTable(commands, TableNames.PendingCommand, out ids));
            }
            finally
            {
                BulkInsertSettings.BulkMaxRows = rows;
            }

            // The returned ids are the given ones, in order, and all three rows are stored.
            Assert.Equal(new[] { first, first + 1, first + 2 }, ids.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
            Assert.Equal(3, db.GetObjectBySQL("SELECT count(*) FROM PendingCommand WHERE project_id = " + projectId + " AND id >= " + first));
        }

        [Fact]
        public void UpdatesPairsOfIntegersThroughTheGivenProcedure()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // One drawing set for the project, so the select by project_id finds a single id.
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Set', 1, " + projectId + ")");
            int set = (int)db.GetObjectBySQL("SELECT id FROM DrawingSet WHERE project_id = " + projectId);
            // The procedure is created only when OBJECT_ID finds none, so reruns on the same
            // database go on. It joins its table-valued parameter by id and sets serialno from
            // value1.
            using (SqlCommand create = new SqlCommand("IF OBJECT_ID('SetDrawingSetSerialNo') IS NULL EXEC ('CREATE PROCEDURE SetDrawingSetSerialNo @tbl IdValueTableType READONLY AS "
                + "UPDATE DrawingSet SET serialno = t.value1 FROM DrawingSet INNER JOIN @tbl t ON t.id = DrawingSet.id')", db.Connection))
            {
                create.ExecuteNonQuery();
            }
            BulkInsert bulk = new BulkInsert(db.Connection);
            // The column names don't match the procedure's; the two int columns are taken as the
            // id and value of each pair, so (set, 42) sets that set's serialno to 42.
            DataTable serials = new DataTable();
            serials.Columns.Add("set", typeof(int));
            serials.Columns.Add("serial", typeof(int));
            serials.Rows.Add(set, 42);

            Assert.True(bulk.UpdateTable(serials, "SetDrawingSetSerialNo"));
            Assert.Equal(42, db.GetObjectBySQL("SELECT serialno FROM DrawingSet WHERE id = " + set));

            // A missing procedure returns false and shows one dialog, while a third column makes
            // the call throw ArgumentException instead.
            Assert.False(bulk.UpdateTable(serials, "NoSuchProcedure"));
            Assert.Single(Dialogs.Shown);
            serials.Columns.Add("more", typeof(int));
            Assert.Throws<ArgumentException>(() => bulk.UpdateTable(serials, "SetDrawingSetSerialNo"));
        }

        [Fact]
        public void TableWithoutTableTypeFailsAndDebugTablesShowTheRow()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            BulkInsert bulk = new BulkInsert(db.Connection) { ProjectId = projectId };
            DataTable branches = new DataTable("Branch");
            branches.Columns.Add("cp1_id", typeof(int));
            // Shaping adds no column for Branch, so the table keeps only cp1_id.
            bulk.CheckInsertTableType(branches, TableNames.Branch);
            Assert.Single(branches.Columns);
            branches.Rows.Add(5);

            // DebugTables is global and is given the name in lower case for the table Branch. With
            // it set, the failing insert throws SqlException after one dialog that shows the table
            // and each column = value; the finally clears the list.
            BulkInsertSettings.DebugTables.Add("branch");
            try
            {
                DataTable ids;
                Assert.Throws<SqlException>(() => bulk.InsertTable(branches, TableNames.Branch, out ids));
            }
            finally
            {
                BulkInsertSettings.DebugTables.Clear();
            }
            Assert.Contains("Table:Branch", Dialogs.Shown.Single());
            Assert.Contains("cp1_id = 5", Dialogs.Shown.Single());
        }

        [Fact]
        public void DeleteOfATableWithoutIdsFailsAndLeavesTheTableAsItWas()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            BulkInsert bulk = new BulkInsert(db.Connection) { ProjectId = projectId };
            DataTable cps = new DataTable();
            cps.Columns.Add("fc_id", typeof(int));
            cps.Rows.Add(5);
            // With no id column the delete returns false, and no column is added to cps.
            Assert.False(bulk.DeleteTable(cps, TableNames.TerminalJumper));
            Assert.Single(cps.Columns);
        }

        [Fact]
        public void ConnectionThatIsNotSqlServerDoesNothing()
        {
            // A null connection is refused at construction. An OdbcConnection is accepted, but
            // each call below then does nothing: shaping adds no column, insert, update and delete
            // return false, and ids stays null.
            Assert.Throws<ArgumentException>(() => new BulkInsert(null));
            BulkInsert bulk = new BulkInsert(new OdbcConnection());
            DataTable jumpers = new DataTable();
            jumpers.Columns.Add("id", typeof(int));
            jumpers.Rows.Add(1);
            bulk.CheckInsertTableType(jumpers, TableNames.TerminalJumper);
            Assert.Single(jumpers.Columns);

            DataTable ids;
            Assert.False(bulk.InsertTable(jumpers, TableNames.TerminalJumper, out ids));
            Assert.False(bulk.UpdateTable(jumpers, TableNames.TerminalJumper, out ids));
            Assert.False(bulk.DeleteTable(jumpers, TableNames.TerminalJumper));
            Assert.Null(ids);
        }

        /// <summary>
        /// An empty table named after the enum value, given its columns by CheckInsertTableType.
        /// </summary>
        private static DataTable Shaped(BulkInsert bulk, TableNames table)
        {
            DataTable shaped = new DataTable(table.ToString());
            bulk.CheckInsertTableType(shaped, table);
            return shaped;
        }

        /// <summary>
        /// Values alternate column name and value, so an odd count throws on the last index;
        /// columns that are not named keep their default, and the row is returned unattached for
        /// Rows.Add.
        /// </summary>
        private static DataRow Row(DataTable table, params object[] values)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < values.Length; i += 2)
            {
                row[(string)values[i]] = values[i + 1];
            }
            return row;
        }
    }
}
