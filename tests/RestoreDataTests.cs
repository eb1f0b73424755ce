/*
 * Writes the drawn project into an Access backup with AccessBackup and restores it into the tests'
 * SQL Server database through RestoreData. It then compares DrawnProject.Contents of the original
 * and restored projects. The cases cover a restore as a new project and a backup in the older
 * layout with the spare's targets in descriptions. They also cover a restore of a deleted project
 * under its old ids, an update of a restored project from changed rows, and a missing backup file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data.Db;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class RestoreDataTests
    {
        /// <summary>
        /// Each call builds a new RestoreData, with the backup file as the Access source and the
        /// tests' SQL Server database as the target.
        /// </summary>
        private static RestoreData Restorer(string backup)
        {
            RestoreData restore = new RestoreData("ECAD");
            restore.InitSourceConnect("", "", backup, "", "ACCESS", false);
            restore.InitTargetConnect(ProjectDatabase.User, ProjectDatabase.Password, ProjectDatabase.Server, ProjectDatabase.Name, "SQL SERVER", false);
            return restore;
        }

        [Fact]
        public void BackupRestoresAsANewProjectWithTheSamePagesDevicesSymbolsAndWires()
        {
            DrawnProject p = DrawnProject.Build();
            // Adds rows the plain drawn project lacks, so the restore must carry a jumper, project
            // and page revisions, an RW_Branch2 row and a spare on terminal 10.
            p.Insert("TerminalJumper", "name", "J1", "cp1_id", p.T[0, 0], "cp2_id", p.T[1, 1]);
            p.Insert("RevProject", "revno", "A");
            p.Insert("RevPage", "revno", "A", "page_id", p.Page2);
            p.Insert("RW_Branch2", "cp1_id", p.T[0, 1], "cp2_id", p.MU, "potential_id", p.Potential1);
            object terminal10 = p.Db.GetTableBySQL2("SELECT device_id FROM Symbol WHERE id = " + p.TerminalSymbols[2]).Rows[0][0];
            ProjectDatabase.Execute("INSERT INTO Spare (device_id, target1, target2, project_id) VALUES (@d, 'K1:A1', 'M1:U', @p)", "d", terminal10, "p", p.ProjectId);
            // The original's contents are taken before anything is restored, to check later that
            // neither copy differs from them.
            string before = DrawnProject.Contents(p.Db, p.ProjectId);
            string backup = AccessBackup.Write(p.Db, p.ProjectId);

            int restored = Restorer(backup).Restore(progress => { }, text => { });
            // The older layout: no Spare table, the spare a device of type SPARE with its targets in descriptions T1 and T2.
            AccessBackup.Change(backup, "DROP TABLE Spare", "UPDATE Device SET type = 'SPARE' WHERE id = " + terminal10,
                "INSERT INTO Description (name, description, type, ownerId) VALUES ('T1', 'K1:A1', 'Device', " + terminal10 + ")",
                "INSERT INTO Description (name, description, type, ownerId) VALUES ('T2', 'M1:U', 'Device', " + terminal10 + ")");
            // The altered backup is restored again, and its project id goes into older.
            int older = Restorer(backup).Restore(progress => { }, text => { });
            File.Delete(backup);

            Assert.True(restored > 0 && restored != p.ProjectId);
            Assert.Empty(Dialogs.Shown);
            Assert.Equal(before, DrawnProject.Contents(p.Db, restored));
            Assert.Equal(before, DrawnProject.Contents(p.Db, p.ProjectId));
            // Counts branches of the restored project whose connection point, logical line or wire
            // number text still carries another project id. Any such row would mean an id was left
            // unmapped.
            Assert.Equal(0, p.Db.GetTableBySQL2("SELECT b.id FROM Branch b INNER JOIN SymbolCP c ON c.id = b.cp1_id INNER JOIN LogicalLine l ON l.branch_id = b.id "
                + "INNER JOIN WireNoText w ON w.id = b.wirenotext_id WHERE b.project_id = " + restored + " AND (c.project_id <> " + restored + " OR l.project_id <> "
                + restored + " OR w.project_id <> " + restored + ")").Rows.Count);
            Assert.Equal(1, p.Db.GetTableBySQL2("SELECT w.id FROM WireNoText w INNER JOIN LogicalLine l ON l.id = w.logicalline_id WHERE w.project_id = " + restored).Rows.Count);
            Assert.Equal("25 m", p.Db.GetTableBySQL2("SELECT d.description FROM Description d INNER JOIN Device v ON v.id = d.ownerId WHERE v.project_id = " + restored).Rows[0][0]);
            Assert.Equal("A", p.Db.GetRevProject(restored).Rows[0]["revno"]);
            Assert.Equal("2", p.Db.GetTableBySQL2("SELECT g.name FROM RevPage r INNER JOIN Page g ON g.id = r.page_id WHERE r.project_id = " + restored + " AND g.project_id = " + restored).Rows[0][0]);
            // The new layout and the older one must both end with a Spare row naming device 10
            // with the targets K1:A1 and M1:U.
            foreach (int project in new[] { restored, older })
            {
                Assert.Equal("10 K1:A1 M1:U", string.Join(" ", p.Db.GetTableBySQL2("SELECT v.name, s.target1, s.target2 FROM Spare s INNER JOIN Device v ON v.id = s.device_id WHERE s.project_id = "
                    + project + " AND v.project_id = " + project).Rows[0].ItemArray));
            }
            // Finds the potential of the restored branch on the logical line that has the wire
            // number text.
            DataTable potential = p.Db.GetTableBySQL2("SELECT b.potential_id FROM Branch b INNER JOIN LogicalLine l ON l.potential_id = b.potential_id WHERE l.project_id = " + restored + " AND l.id IN "
                + "(SELECT logicalline_id FROM WireNoText WHERE project_id = " + restored + ")");
            Assert.Equal(1, p.Db.GetTableBySQL2("SELECT r.id FROM RW_Branch2 r INNER JOIN Branch b ON b.potential_id = r.potential_id AND b.cp1_id = r.cp1_id AND b.cp2_id = r.cp2_id WHERE r.project_id = "
                + restored + " AND b.project_id = " + restored).Rows.Count);
            // GetBranchByPotential on that potential must give rows of the restored project only.
            Assert.Equal(new object[] { restored }, p.Db.GetBranchByPotential(Convert.ToInt32(potential.Rows[0][0])).AsEnumerable().Select(r => r["projectid"]));
        }

        [Fact]
        public void BackupOfADeletedProjectComesBackUnderItsOwnIds()
        {
            DrawnProject p = DrawnProject.Build();
            string before = DrawnProject.Contents(p.Db, p.ProjectId);
            string backup = AccessBackup.Write(p.Db, p.ProjectId);
            p.Db.SaveProject(p.Db.GetTableBySQL2("SELECT * FROM Project WHERE id = " + p.ProjectId).Rows[0], (int)OperatorDB.Action.Delete);

            RestoreData restore = Restorer(backup);
            // With existing ids allowed, the restore brings the deleted project back under its own
            // project id, and the page and logical line keep their old ids too.
            restore.AttemptToUseExistingIdsOnInsert = true;
            Assert.Equal(p.ProjectId, restore.Restore(progress => { }, text => { }));
            File.Delete(backup);

            Assert.Equal(before, DrawnProject.Contents(p.Db, p.ProjectId));
            Assert.Equal("2", p.Db.GetTableBySQL2("SELECT name FROM Page WHERE id = " + p.Page2).Rows[0][0]);
            Assert.Equal(p.Line1, Convert.ToInt32(p.Db.GetTableBySQL2("SELECT logicalline_id FROM WireNoText WHERE name = '101' AND project_id = " + p.ProjectId).Rows[0][0]));
        }

        /// <summary>
        /// Gives the restore the rows of a table of the restored project, the first changed.
        /// </summary>
        private static void ChangedRows(DataTable dt, DataTable rows, string column, object value)
        {
            if (dt.Columns.Count == 0)
            {
                foreach (DataColumn c in rows.Columns)
                {
                    dt.Columns.Add(c.ColumnName, c.DataType);
                }
            }
            foreach (DataRow row in rows.Rows)
            {
                DataRow copy = dt.NewRow();
                foreach (DataColumn c in dt.Columns)
                {
                    copy[c.ColumnName] = rows.Columns.Contains(c.ColumnName) ? row[c.ColumnName] : DBNull.Value;
                }
                dt.Rows.Add(copy);
            }
            dt.AcceptChanges();
            dt.Rows[0][column] = value;
        }

        [Fact]
        public void UpdateWritesTheChangedRowsOverThoseOfTheRestoredProject()
        {
            DrawnProject p = DrawnProject.Build();
            string backup = AccessBackup.Write(p.Db, p.ProjectId);
            int restored = Restorer(backup).Restore(progress => { }, text => { });

            RestoreData update = Restorer(backup);
            update.OperationMode = RestoreData.OperationModes.Update;
            // Update mode writes into the restored project named by SetProjectId, and Restore
            // returns that same id.
            update.SetProjectId(restored);
            // The handler fills the Page table with page 1 renamed 1A and the Description table
            // with 30 m. It returns true for every table.
            update.FillTableHandler = (TableNames table, ref DataTable dt) =>
            {
                if (table == TableNames.Page)
                    ChangedRows(dt, p.Db.GetTableBySQL2("SELECT * FROM Page WHERE name = '1' AND project_id = " + restored), "name", "1A");
                if (table == TableNames.Description)
                    ChangedRows(dt, p.Db.GetTableBySQL2("SELECT * FROM Description WHERE project_id = " + restored), "description", "30 m");
                return true;
            };
            Assert.Equal(restored, update.Restore(progress => { }, text => { }));
            File.Delete(backup);

            Assert.Empty(Dialogs.Shown);
            Assert.Equal("1A,2", string.Join(",", p.Db.GetTableBySQL2("SELECT name FROM Page WHERE project_id = " + restored + " ORDER BY name").AsEnumerable().Select(r => r[0])));
            Assert.Equal("30 m", p.Db.GetTableBySQL2("SELECT description FROM Description WHERE project_id = " + restored).Rows[0][0]);
            // Apart from the page names, which read 1A,2 instead of 1,2, the restored project's
            // contents must match the original's.
            Assert.Equal(DrawnProject.Contents(p.Db, p.ProjectId).Replace("1,2 |", "1A,2 |"), DrawnProject.Contents(p.Db, restored));
        }

        [Fact]
        public void BackupFileThatDoesNotExistRestoresNothing()
        {
            // A backup path that does not exist makes Restore return -1.
            Assert.Equal(-1, Restorer(Path.Combine(Path.GetTempPath(), "missing" + Guid.NewGuid().ToString("N") + ".mdb")).Restore(progress => { }, text => { }));
        }
    }
}
