/*
 * Tests AccessProject against real .mdb files, in a fresh temp folder for each test. One test
 * creates a project from its template, opens it, queries it, runs transactions and removes it with
 * no dialog shown. The other checks that a missing file, a table with nothing to give and a
 * removal of a missing file are reported through dialogs and give no result. Each test calls
 * Dialogs.Answer before the dialogs it counts in Dialogs.Shown.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class AccessProjectTests
    {
        /// <summary>
        /// A unique folder under temp on each call, so both tests can use the same project name.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ecad-access-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void AccessProjectIsCreatedFromItsTemplateUsedAndRemoved()
        {
            Dialogs.Answer();
            string folder = NewFolder();
            string file = Path.Combine(folder, "Plant.mdb");
            // The file name is the project name plus .mdb in the given folder, as the next
            // assertion checks.
            new AccessProject().CreateProjectDB(null, null, null, "Plant", folder);
            Assert.True(File.Exists(file));
            // A separate proxy connection adds page 1 before the project opens, so exist has a row
            // to find.
            int other = MDBProxy.Proxy.NewConnection_MDB(file);
            MDBProxy.Proxy.ExecuteSQL(other, "insert into Page(name, document_id, date_created, pageFormat_id, date_modify, project_id) values('1', 1, Now(), 1, Now(), 1)");
            MDBProxy.Proxy.CloseConnection(ref other);

            AccessProject project = new AccessProject("Plant", folder);
            Assert.True(project.validate());
            // A second open returns false while the first connection is open; closing twice
            // behaves the same way.
            Assert.True(project.OpenConnection(1));
            Assert.False(project.OpenConnection(1));
            // For pages the result is false for name 1, which the inserted row holds, and true for
            // name 2, which no row holds.
            Assert.False(project.exist(ECTTYPE_ENUM.Page, "1"));
            Assert.True(project.exist(ECTTYPE_ENUM.Page, "2"));
            // GetNow is compared with the local clock, within a minute either way.
            Assert.InRange(project.GetNow(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // Each of these tables gives an empty DataTable named after the enum value, with a
            // project_id column.
            foreach (ECTTYPE_ENUM table in new[] { ECTTYPE_ENUM.Branch, ECTTYPE_ENUM.LogicalLine, ECTTYPE_ENUM.PageLink, ECTTYPE_ENUM.PageBranch })
            {
                DataTable shape = project.CreateDataTable(table);
                Assert.Equal(table.ToString(), shape.TableName);
                Assert.Empty(shape.Rows);
                Assert.Contains("project_id", shape.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            }
            // Transactions are only checked to run without throwing, with the default isolation
            // and with ReadCommitted.
            project.TransactionBegin();
            project.TransactionCommit();
            project.TransactionBegin(IsolationLevel.ReadCommitted);
            project.TransactionRollBack();
            project.ClearCache("tran");
            Assert.True(project.CloseConnection());
            Assert.False(project.CloseConnection());

            // DB_Remove takes the full file path; afterwards the file is gone, and no dialog was
            // shown at any point in the test.
            project.DB_Remove(null, null, null, file);
            Assert.False(File.Exists(file));
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void MissingProjectFileOrSavedQueryIsReportedAndGivesNoResult()
        {
            Dialogs.Answer();
            string folder = NewFolder();
            // Validating a project whose file doesn't exist returns false and shows exactly one
            // dialog.
            Assert.False(new AccessProject("Missing", folder).validate());
            Assert.Single(Dialogs.Shown);

            new AccessProject().CreateProjectDB(null, null, null, "Plant", folder);
            AccessProject project = new AccessProject("Plant", folder);
            // In a fresh project, Symbol gives no table shape and no match; together with removing
            // a file that doesn't exist, these three calls bring the dialog count from one to
            // three.
            Assert.Null(project.CreateDataTable(ECTTYPE_ENUM.Symbol));
            Assert.False(project.exist(ECTTYPE_ENUM.Symbol, "K1"));
            project.DB_Remove(null, null, null, Path.Combine(folder, "Missing.mdb"));
            Assert.Equal(3, Dialogs.Shown.Count);
        }
    }
}
