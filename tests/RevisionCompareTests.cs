/*
 * Builds two Access backups of one drawn project that differ in known ways, then checks that each
 * comparison of RevisionProjectCompare reports exactly those differences. The constructor first
 * gives symbols, connection points and wires fixed values so their rows can be matched, then
 * writes the first backup, copies it, and applies the revision 2 edits only to the copy. Dispose
 * deletes both files. Rows turns any result table into sorted strings so the assertions do not
 * depend on row order. OpenConnection must succeed before any Compare call.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own pair of backup files
    /// and its own Dispose.
    /// </summary>
    public class RevisionCompareTests : IDisposable
    {
        /// <summary>
        /// The first path is the untouched backup and the second is its copy with the edits
        /// applied.
        /// </summary>
        private readonly string m_first, m_second;

        /// <summary>
        /// Revision 1 is a backup of the drawn project; revision 2 wires 102, renames M1 to M2, takes
        /// two more relays and a fuse, changes the PLC address, the coil's pin and family, drops the
        /// cable symbol and adds a lamp.
        /// </summary>
        public RevisionCompareTests()
        {
            DrawnProject p = DrawnProject.Build();
            // Each symbol's handle becomes S plus its id, and each symbol gets zone B3. That zone
            // is the last column of the symbol comparison rows below.
            ProjectDatabase.Execute("UPDATE Symbol SET handle = 'S' + CAST(id AS nvarchar(20)), zone = 'B3' WHERE project_id = @p", "p", p.ProjectId);
            // Connection point handles and positions come from their ids (x equals id, y is 10),
            // so both backups hold the same values for them.
            ProjectDatabase.Execute("UPDATE SymbolCP SET entHandle = 'E' + CAST(id AS nvarchar(20)), x = id, y = 10 WHERE project_id = @p", "p", p.ProjectId);
            // Wire tags copy the wire names, so the connection comparison can report wire numbers
            // such as 102.
            ProjectDatabase.Execute("UPDATE WireNoText SET tag = name WHERE project_id = @p", "p", p.ProjectId);
            // A wire tag may hold an apostrophe; wire 1'01 is alike in both revisions.
            ProjectDatabase.Execute("UPDATE WireNoText SET tag = '1''01' WHERE tag = '101' AND project_id = @p", "p", p.ProjectId);
            // Every part number of the project gets category Relay, selling price 12.5 and hour
            // cost 40. These values reappear in the purchase-order and job-costing rows for
            // PN-RELAY.
            ProjectDatabase.Execute("UPDATE PartNumber SET Category = 'Relay', Selling_Price = 12.5, Hour_Cost = 40 WHERE project_id = @p", "p", p.ProjectId);
            // The second revision is a file copy of this one, so the two backups differ only by
            // the statements passed to Change.
            m_first = AccessBackup.Write(p.Db, p.ProjectId);
            // ChangeExtension swaps only the last extension, so a path ending in x.mdb becomes
            // x.2.mdb next to it.
            m_second = Path.ChangeExtension(m_first, ".2.mdb");
            File.Copy(m_first, m_second);
            // Each statement here leads to one expected row below. For example, the
            // SymbolAttribute value I0.1 appears as the AddressText_001 edit from I0.0, and moving
            // wire 102 to Line2 gives the single added connection.
            AccessBackup.Change(m_second,
                "UPDATE WireNoText SET logicalline_id = " + p.Line2 + " WHERE tag = '102'",
                "UPDATE ParentDevice SET name = 'M2' WHERE name = 'M1'",
                "UPDATE Device_PartNumber SET quantity = 3 WHERE partnumber = 'PN-RELAY'",
                "INSERT INTO PartNumber (part_number, Manufacturer, Category, project_id) VALUES ('PN-FUSE', 'ACME', 'Fuse', " + p.ProjectId + ")",
                "INSERT INTO Device_PartNumber (device_id, partnumber, quantity, project_id) SELECT device_id, 'PN-FUSE', 2, project_id FROM Device_PartNumber WHERE partnumber = 'PN-RELAY'",
                "UPDATE SymbolAttribute SET [value] = 'I0.1' WHERE name = 'AddressText_001'",
                "UPDATE SymbolCP SET name = 'A2' WHERE name = 'A1'",
                "UPDATE Device SET devicefamily = 'CONTACTOR' WHERE devicefamily = 'RELAY'",
                "DELETE FROM Symbol WHERE name = 'CABLE'",
                "INSERT INTO Symbol (name, type, page_id, device_id, handle, line_no, project_id) SELECT 'LAMP', 'lamp', page_id, device_id, 'S-LAMP', '7', project_id FROM Symbol WHERE name = 'COIL'");
        }

        public void Dispose()
        {
            // Both files are removed after every test, whether it passed or failed.
            File.Delete(m_first);
            File.Delete(m_second);
        }

        /// <summary>
        /// Each row becomes its chosen columns joined by single spaces. DBNull prints as an empty
        /// string, so an empty Quantity Removed leaves the double space in "PN-FUSE 2  Fuse".
        /// Ordinal sorting fixes the order regardless of query order or culture.
        /// </summary>
        private static string[] Rows(DataTable table, params string[] columns)
        {
            return table.Rows.Cast<DataRow>().Select(r => string.Join(" ", columns.Select(c => r[c].ToString()))).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void EachComparisonGivesTheRowsAddedAndRemovedBetweenTwoRevisions()
        {
            RevisionProjectCompare compare = new RevisionProjectCompare(m_first, m_second);
            Assert.True(compare.OpenConnection());

            // Only wire 102 moved to another logical line, so there is one added connection. The
            // tag 1'01, with its apostrophe, is alike in both revisions and gives no row.
            Assert.Equal(new[] { "A 102 X1 a 1" }, Rows(compare.CompareConnections(), "Add_Remove", "Wire Number", "DeviceTag", "CP Text", "Page"));
            // The rename shows up as M1 removed and M2 added, not as an edit of one row.
            Assert.Equal(new[] { "A M2 FIELD", "R M1 FIELD" }, Rows(compare.CompareDeviceIDs(), "Add_Remove", "DeviceTag", "Location"));
            Assert.Equal(new[] { "PN-FUSE 2  Fuse", "PN-RELAY 2  Relay" }, Rows(compare.ComparePurchaseOrder(), "Part Number", "Quantity Added", "Quantity Removed", "Description"));
            Assert.Equal(new[] { "PN-FUSE 2  ", "PN-RELAY 2 12.5 40" }, Rows(compare.CompareJobCosting(), "Part Number", "Quantity Added", "Selling Price", "Hour Cost"));
            // With all four edit kinds enabled, each change reports old and new values. K1's part
            // number list becomes both parts joined by a semicolon.
            Assert.Equal(new[] { "AddressText_001 PLC1 I0.0 I0.1", "CPText K1 A1 A2", "DeviceFamily K1 RELAY CONTACTOR", "PartNumber K1 PN-RELAY PN-RELAY;PN-FUSE" },
                Rows(compare.CompareSymbolEdits(true, true, true, true), "Type", "DeviceTag", "OldVal", "NewVal"));
            // An empty Add_Remove gives the leading space and marks a symbol kept in both
            // revisions whose device tag changed from M1 to M2. A marks the added lamp and R the
            // dropped cable.
            Assert.Equal(new[] { " MOT MOT M1 M2 B3", "A LAMP   K1 ", "R  CABLE W1  B3" }, Rows(compare.CompareSymbol(), "Add_Remove", "Symbol2", "Symbol1", "DeviceTag1", "DeviceTag2", "Zone"));
            Assert.True(compare.CloseConnection());
        }

        [Fact]
        public void RevisionFileThatDoesNotExistIsNotOpened()
        {
            // Only the second path is missing, and OpenConnection reports that by returning false.
            RevisionProjectCompare compare = new RevisionProjectCompare(m_first, m_second + ".missing");
            Assert.False(compare.OpenConnection());
        }
    }
}
