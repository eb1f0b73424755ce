/*
 * Runs SQL text, stored procedures, a bulk copy, transactions and the read cache of
 * SqlServerProject on a project opened by ProjectDatabase.Open, and checks the results through the
 * library's own readers. Each query filters on the project id, so rows of other projects in the
 * same database do not change the counts. Dialogs.Shown records which failures the library reports
 * in a message box; the last test also checks which failures it throws and that the connection
 * still works afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class GenericExecutionTests
    {
        [Fact]
        public void RunsStatementsProceduresAndBulkCopiesAndReadsThemBack()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Set A', 1, " + projectId + ")");
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Set B', 2, " + projectId + ")");
            string ofProject = " FROM DrawingSet WHERE project_id = " + projectId;

            // GetObjectBySQL returns the first value of the result, here the count boxed as an
            // int.
            Assert.Equal(2, db.GetObjectBySQL("SELECT count(*)" + ofProject));
            Assert.Equal(new[] { "Set A", "Set B" }, db.GetTableBySQL2("SELECT name" + ofProject + " ORDER BY serialno").Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal("Set B", db.GetRowBySQL("SELECT name" + ofProject + " AND serialno = 2")["name"]);
            // With no rows, GetTableBySQL and GetRowBySQL return null, while GetTableBySQL2
            // elsewhere returns a table.
            Assert.Null(db.GetTableBySQL("SELECT name" + ofProject + " AND serialno = 3"));
            Assert.Null(db.GetRowBySQL("SELECT name" + ofProject + " AND serialno = 3"));
            Assert.True(db.exist(ECTTYPE_ENUM.DrawingSet, "Set A"));
            Assert.False(db.exist(ECTTYPE_ENUM.DrawingSet, "No such set"));

            // Procedure parameters go as name;value strings.
            Assert.Equal(2, db.GetTableByProcedure("GetDrawingSet", new ArrayList { "projectid;" + projectId }).Rows.Count);
            // This overload takes names and values as two parallel arrays and returns a DataSet.
            DataSet sets = db.ExecuteProcedure("GetDrawingSet", new[] { "projectid" }, new[] { projectId.ToString() });
            int setA = (int)sets.Tables[0].Rows[0]["id"];
            // One of the two sets is deleted, so one remains.
            db.ExecuteProcedure("DeleteObjectAndDesc", new ArrayList { "objectname;DrawingSet", "objectid;" + setA });
            Assert.Equal(1, db.GetObjectBySQL("SELECT count(*)" + ofProject));

            List<DataTable> results = new List<DataTable>();
            // RunSqls adds one result table for each statement, in the order of the statements.
            db.RunSqls(new List<string> { "SELECT name" + ofProject, "SELECT name FROM Project WHERE id = " + projectId }, results);
            Assert.Equal(2, results.Count);
            Assert.Equal("Set B", results[0].Rows[0]["name"]);

            DataTable shape = db.CreateDataTable(ECTTYPE_ENUM.DrawingSet);
            // Only the first three column names are compared, in lower case.
            Assert.Equal(new[] { "id", "name", "serialno" }, shape.Columns.Cast<DataColumn>().Select(c => c.ColumnName.ToLower()).Take(3));

            DataTable ids = new DataTable();
            ids.Columns.Add("id", typeof(int));
            for (int i = 0; i < 3; i++)
            {
                // The ids are negative and come from the project id: for project 7 they are -70,
                // -71 and -72, so the count below, of ids up to -70, finds only this run's rows.
                ids.Rows.Add(-projectId * 10 - i);
            }
            db.InsertFromDataTable("ID", ids);
            Assert.Equal(3, db.GetObjectBySQL("SELECT count(*) FROM ID WHERE id <= " + (-projectId * 10)));
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void TransactionCommitsAndRollsBack()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            string count = "SELECT count(*) FROM DrawingSet WHERE project_id = " + projectId;

            // The rollback removes the insert that the count inside the transaction still saw.
            db.TransactionBegin();
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Dropped', 1, " + projectId + ")");
            Assert.Equal(1, db.GetObjectBySQL(count));
            db.TransactionRollBack();
            Assert.Equal(0, db.GetObjectBySQL(count));

            // ExecuteSQL through db takes part in a transaction begun on ElectricalDb, so the
            // commit keeps its row.
            Bentley.Electrical.Data.ElectricalDb.BeginTransaction();
            db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Kept', 1, " + projectId + ")");
            Bentley.Electrical.Data.ElectricalDb.CommitTransaction();
            Assert.Equal(1, db.GetObjectBySQL(count));
        }

        [Fact]
        public void CacheAnswersRepeatedReadsUntilItEnds()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            string sql = "SELECT name FROM DrawingSet WHERE project_id = " + projectId;
            // The cache is static, so finally ends it even when an assertion fails, and later
            // tests do not read cached tables.
            SqlServerProject.StartCache();
            try
            {
                DataTable first = db.GetTableBySQL2(sql);
                db.ExecuteSQL("INSERT INTO DrawingSet (name, serialno, project_id) VALUES (N'Later', 1, " + projectId + ")");
                // The cached table object comes back as it was, without the row inserted after it
                // was read.
                Assert.Same(first, db.GetTableBySQL2(sql));
                Assert.Empty(first.Rows);
            }
            finally
            {
                SqlServerProject.EndCache();
            }
            // After EndCache the same query reads the database again and finds the row.
            Assert.Single(db.GetTableBySQL2(sql).Rows);
        }

        [Fact]
        public void FailedCallsAreReportedOrThrownAndTheConnectionGoesOn()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);

            // A failing procedure gives an empty table and a message box naming the procedure, not
            // an exception.
            Assert.Empty(db.GetTableByProcedure("NoSuchProcedure", new ArrayList { "projectid;" + projectId }).Rows);
            Assert.Single(Dialogs.Shown, text => text.Contains("NoSuchProcedure"));

            Assert.False(db.exist(ECTTYPE_ENUM.Branch, "x"));
            // exist on Branch returns false and reports a message that starts with DB_005.
            Assert.Contains(Dialogs.Shown, text => text.StartsWith("DB_005"));

            // ExecuteSQL and GetTableBySQL2 throw the SqlException instead; 208 is SQL Server's
            // error for an invalid object name.
            Assert.Equal(208, Assert.Throws<SqlException>(() => db.ExecuteSQL("INSERT INTO NoSuchTable (name) VALUES (N'x')")).Number);
            Assert.Equal(208, Assert.Throws<SqlException>(() => db.GetTableBySQL2("SELECT * FROM NoSuchTable")).Number);
            // After these failures the connection still answers queries.
            Assert.Equal(projectId, db.GetObjectBySQL("SELECT id FROM Project WHERE id = " + projectId));
        }
    }
}
