/*
 * Tests of the terminal queries of SqlServerProject against a freshly built DrawnProject. They
 * cover strips, sorted terminal numbers, targets, wire numbers, cable links and PLC function
 * texts, and then saving, renaming, temporarily deleting and deleting terminal jumpers. The second
 * test adds a definition for family TB, so that family roles with no drawn symbol appear as
 * placeholder rows. The third test checks the free-terminal variant of the strip query. Every test
 * builds its own project, and all results are read through Column.
 */
using System;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class TerminalTests
    {
        /// <summary>
        /// Returns the values of one column in row order as objects, so DBNull stays apart from
        /// null and from an empty string; a column name the table lacks makes the row indexer
        /// throw.
        /// </summary>
        internal static object[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column]).ToArray();
        }

        [Fact]
        public void TerminalStripsJumpersAndPlcTextsAreReadAndJumpersAddedAndRemoved()
        {
            DrawnProject p = DrawnProject.Build();
            SqlServerProject db = p.Db;

            Assert.Equal(new object[] { "X1" }, Column(db.GetTerminalPinPlugParentDevice(), "name"));
            // The numbers are ordered as numbers: "10" comes after "2", where a plain string
            // comparison would put it first.
            Assert.Equal(new object[] { "1", "2", "10" }, Column(db.GetSortedTerNo(p.X1), "terminalno"));
            Assert.Equal(new object[] { "1", "2", "10" }, Column(db.GetTerminalParentDeviceForOrder(p.X1), "TerminalNo"));
            // With "0" the whole strip comes back; the third test passes "1" and gets only the
            // free terminals.
            DataTable strip = db.GetTerminalParentDevice(p.X1, "0");
            Assert.Equal(new object[] { "a;b", "a;b", "a;b" }, Column(strip, "ConnectionPoint"));
            Assert.Equal(p.Potential1, strip.Rows[0]["Potential"]);
            // The family TB has no DevInfo in the project: the terminals get no order in the family.
            Assert.All(Column(strip, "SnInFamily"), sn => Assert.Equal(DBNull.Value, sn));

            Assert.Equal(new object[] { "M1", "K1" }, Column(db.GetTerminalTargetInfo(p.X1), "DeviceID"));
            // The order of the branch rows is not asserted, so the wire numbers are sorted before
            // comparing.
            Assert.Equal(new object[] { "101", "102" }, Column(db.GetTerminalWireNoByBranch(p.X1), "wireno").OrderBy(w => w).ToArray());
            Assert.Equal(new object[] { "101" }, Column(db.GetTerminalWireNoByPotential(p.X1), "wireno"));
            Assert.Equal("2", db.GetTerminalFromLine(p.Line2)["terminalno"]);
            // The target joins the three prefixes passed in with the names of the fixture and ends
            // with the connection point after a colon; the same connection point asked for under
            // K1 gives null, not an empty row.
            Assert.Equal("=PLANT+CAB1-K1:A1", db.GetTargetInforByCP(p.T[1, 0], p.X1, "=", "+", "-")["target"]);
            Assert.Null(db.GetTargetInforByCP(p.T[1, 0], p.K1, "=", "+", "-"));
            Assert.Equal(new object[] { "1", "2" }, Column(db.GetSchematicTerminal(), "terminalno"));
            Assert.Equal(new object[] { "10" }, Column(db.GetPanelTerminal(), "terminalno"));
            // Only terminal 1 lies on a line that carries cable W1.
            Assert.Equal(new object[] { "W1", "", "" }, Column(db.GetTerminalofCable(), "cab_deviceid"));

            Assert.Equal("Pump on", db.GetPLCFunctionText("PLANT", "CAB1", "PLC1", "I0.0"));
            // An address with no function text gives an empty string, not null.
            Assert.Equal(string.Empty, db.GetPLCFunctionText("PLANT", "CAB1", "PLC1", "I0.1"));

            // J1 goes through the row API with isauto 0, while AddTerminalJumper stores isauto 1,
            // which is why the check below expects 0 and then 1.
            DataRow jumper = ProjectStructureTests.NewRow(db, ECTTYPE_ENUM.TerminalJumper, "name", "J1", "cp1id", p.T[0, 0], "cp2id", p.T[1, 0], "isauto", 0, "projectid", p.ProjectId);
            int j1 = db.SaveTerminalJumper(jumper, (int)OperatorDB.Action.Add);
            db.AddTerminalJumper("J2", p.T[1, 1], p.T[2, 0]);
            Assert.Equal(new object[] { 0, 1 }, Column(db.GetTerminalJumper(), "isauto"));
            // The id returned by the Add is put in the row, because the Update and Delete calls
            // below use this same row.
            jumper["id"] = j1;
            jumper["name"] = "J1a";
            db.SaveTerminalJumper(jumper, (int)OperatorDB.Action.Update);
            Assert.Equal("J1a", db.GetTerminalJumperById(j1)["name"]);
            // The strip report picks up the renamed jumper on its first row.
            Assert.Equal("J1a", db.rep_TerminalStrips().Rows[0]["Jumper"]);

            // Flag 1 hides every jumper at the symbol of terminal 2, which here are both J1a and
            // J2; flag 0 brings them back. The last test of UndoAndLogTests shows that the project
            // id of a hidden jumper is negated.
            db.TempDeleteJumper(1, p.TerminalSymbols[1]);
            Assert.Empty(db.GetTerminalJumper().Rows);
            db.TempDeleteJumper(0, p.TerminalSymbols[1]);
            Assert.Equal(2, db.GetTerminalJumper().Rows.Count);
            db.SaveTerminalJumper(jumper, (int)OperatorDB.Action.Delete);
            Assert.Equal(new object[] { "J2" }, Column(db.GetTerminalJumper(), "name"));

            // A terminal without connection points is listed too, with no cable.
            int bare = p.Insert("Device", "name", "11", "parent_device_id", p.X1, "devicefamily", "TB", "type", "terminal");
            p.Insert("Symbol", "name", "TERM", "type", "terminal", "page_id", p.Page2, "device_id", bare, "terminalno", "11", "tmlno_anum", Utility.GetOrderStr("11"));
            Assert.Equal(new object[] { "W1", "", "", "" }, Column(db.GetTerminalofCable(), "cab_deviceid"));
            // No dialog may have been shown at any point of the test.
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void FamilyRolesNotDrawnGetOnePlaceholderPerDeviceWithItsOwnSymbolId()
        {
            DrawnProject p = DrawnProject.Build();
            // Role T1.alt.1 has number 1, and two alternatives share number 2; only T2.alt.1 lists
            // connection points, c@1 and d.
            p.Insert("DevInfo", "devFamily", "TB", "devFamilyXML", "<deviceFamily><symbolRef name=\"Terminal\">"
                + "<choice name=\"T1.alt.1\" number=\"1\"><xcp name=\"a\" /><xcp name=\"b\" /></choice>"
                + "<choice name=\"T2.alt.1\" number=\"2\"><xcp name=\"c@1\" /><xcp name=\"d\" /></choice>"
                + "<choice name=\"T2.alt.2\" number=\"2\" /></symbolRef></deviceFamily>");

            DataTable strip = p.Db.GetTerminalParentDevice(p.X1, "0");

            DataRow[] placeholders = strip.Select("role = 'T2.alt.1'");
            // One placeholder is added per terminal device of the strip (1, 2 and 10), numbered 1
            // to 3. Each has its own negative symbol id, so the three never share a key.
            Assert.Equal(3, placeholders.Length);
            Assert.Equal(new[] { "1", "2", "3" }, placeholders.Select(r => r["serialno"].ToString()));
            Assert.Equal(3, placeholders.Select(r => (int)r["symbolid"]).Where(id => id < 0).Distinct().Count());
            // The connection point c@1 is listed as c: the part from the @ on is dropped.
            Assert.All(placeholders, r => Assert.Equal("c;d", r["ConnectionPoint"]));
            // SnInFamily is the position of the role in the family, counted from 0: T1.alt.1 gets
            // 0 and T2.alt.1 gets 1.
            Assert.All(placeholders, r => Assert.Equal(1, r["SnInFamily"]));
            Assert.All(strip.Select("role = 'T1.alt.1'"), r => Assert.Equal(0, r["SnInFamily"]));
        }

        [Fact]
        public void WiredTerminalsAreLeftOutOfTheFreeTerminalsOfAStrip()
        {
            DrawnProject p = DrawnProject.Build();

            // Terminals 1 and 2 carry wires in the fixture, so with "1" only terminal 10 is left.
            Assert.Equal(new object[] { "10" }, Column(p.Db.GetTerminalParentDevice(p.X1, "1"), "TerminalNo"));
        }
    }
}
