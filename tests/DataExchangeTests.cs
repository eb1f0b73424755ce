/*
 * Builds a small drawing in a fresh project and checks the queries that export it for data
 * exchange. Drawing inserts the installation, location, drawing set, pages, devices, symbols,
 * connection points, wire data, one branch and three logical lines, and keeps the ids the
 * assertions compare against. The first test stamps GUIDs on a device, a symbol and a wire
 * property, then reads back each exchange table. The second test checks which connection points
 * count as matching one another.
 */
using System;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectDatabase;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class DataExchangeTests
    {
        /// <summary>
        /// Relay K1 with a coil on a schematic page and a contact on a single-line page, wired by one
        /// branch through cable W1, which also carries two lines without a branch.
        /// </summary>
        internal sealed class Drawing
        {
            /// <summary>
            /// Ids of the rows built below, all in project ProjectId; Line is the logical line
            /// attached to Branch.
            /// </summary>
            public int ProjectId, Schematic, SingleLine, Relay, Coil, Contact, CoilA1, CoilA2, ContactA1, Cable, CableDevice, Wire, Branch, Line;

            public Drawing(SqlServerProject db, int projectId)
            {
                ProjectId = projectId;
                int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), (int)OperatorDB.Action.Add);
                int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), (int)OperatorDB.Action.Add);
                int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), (int)OperatorDB.Action.Add);
                Schematic = AddPage(db, "1", plant, cabinet, set);
                SingleLine = AddPage(db, "2", plant, cabinet, set);
                Relay = Device("K1", "Relay", plant, cabinet);
                CableDevice = Device("W1", "Cable", plant, cabinet);
                // The handles 1F, 2A and 3C let the exchange test pick a symbol row back out. The
                // contact's Single Line Mode is what makes the branch row report IsSingleLine.
                Coil = Symbol("COIL", Schematic, Relay, "Schematic", "1F");
                Contact = Symbol("NO", SingleLine, Relay, "Single Line Mode", "2A");
                Cable = Symbol("CABLE", Schematic, CableDevice, "Schematic", "3C");
                CoilA1 = Insert("SymbolCP", "name", "1", "type", "A", "symbol_id", Coil, "project_id", ProjectId);
                CoilA2 = Insert("SymbolCP", "name", "2", "type", "A", "symbol_id", Coil, "project_id", ProjectId);
                // The contact's point is named 1A with an empty type. Joining a name with its type
                // turns the coil's point 1 of type A into 1A as well, which is how these two
                // points come to match.
                ContactA1 = Insert("SymbolCP", "name", "1A", "type", "", "symbol_id", Contact, "project_id", ProjectId);
                Wire = Insert("WireProperty", "gauge", "1.5", "color", "BK", "project_id", ProjectId);
                int number = Insert("WireNoText", "name", "100", "page_id", Schematic, "project_id", ProjectId);
                // This is the only branch. It runs from coil point CoilA1 to ContactA1, lies on
                // the schematic page and carries wire property Wire and wire number 100.
                Branch = Insert("Branch", "cp1_id", CoilA1, "cp2_id", ContactA1, "page_id", Schematic, "wireproperty_id", Wire, "wirenotext_id", number, "project_id", ProjectId);
                Line = Insert("LogicalLine", "page_id", Schematic, "branch_id", Branch, "cable_id", Cable, "handle", "4D", "project_id", ProjectId);
                // Two more lines run through cable W1 without a branch. One has its own 2.5 gauge
                // wire property and the other has none, so the export yields three connection
                // rows.
                Insert("LogicalLine", "page_id", Schematic, "wireproperty_id", Insert("WireProperty", "gauge", "2.5", "project_id", ProjectId), "cable_id", Cable, "project_id", ProjectId);
                Insert("LogicalLine", "page_id", Schematic, "cable_id", Cable, "project_id", ProjectId);
            }

            private int Device(string tag, string family, int installation, int location)
            {
                // Each device hangs off a parent device with the same tag in the given
                // installation and location; only the child device's id is returned.
                int parent = Insert("ParentDevice", "name", tag, "installation_id", installation, "location_id", location, "project_id", ProjectId);
                return Insert("Device", "name", tag, "parent_device_id", parent, "devicefamily", family, "project_id", ProjectId);
            }

            private int Symbol(string name, int page, int device, string mode, string handle)
            {
                return Insert("Symbol", "name", name, "page_id", page, "device_id", device, "drawingmode", mode, "handle", handle, "project_id", ProjectId);
            }
        }

        [Fact]
        public void ProjectDataIsExportedForExchangeAndTakesUuids()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            Drawing drawing = new Drawing(db, projectId);
            Insert("SymbolAttribute", "name", "FUNCTION", "value", "Pump", "symbol_id", drawing.Coil, "project_id", projectId);
            db.SaveDescription(NewRow(db, ECTTYPE_ENUM.Description, "name", "Rating", "description", "24 V", "lanno", "", "type", "Device", "ownerid", drawing.Relay, "serialno", 1), (int)OperatorDB.Action.Add);
            // The family XML has five descriptions: the third is empty and the fifth is an escaped
            // CDATA block. The export is expected to map them to Description1-3, PartNumber and
            // Gauge, with the wrapper and spaces stripped to give 1.5.
            Insert("DevInfo", "devFamily", "Cable", "project_id", projectId, "devFamilyXML",
                "<deviceFamily type=\"Cable\"><descs><desc>Control</desc><desc>PVC</desc><desc /><desc>C-100</desc><desc>&lt;![CDATA[ 1.5 ]]&gt;</desc></descs></deviceFamily>");

            Guid device = Guid.NewGuid(), symbol = Guid.NewGuid(), wire = Guid.NewGuid();
            Assert.True(db.setUUIDDevice(device, drawing.Relay));
            Assert.True(db.setUUIDSymbol(symbol, drawing.Cable));
            Assert.True(db.setUUIDWireProperty(wire, drawing.Wire));

            DataTable connections = db.GetConnectionsForDataExchange();
            // There is one row per logical line, and only the line built on Branch has a
            // branch_id.
            Assert.Equal(3, connections.Rows.Count);
            DataRow branch = connections.Rows.Cast<DataRow>().Single(r => r["branch_id"] != DBNull.Value);
            Assert.Equal(drawing.Branch, Convert.ToInt32(branch["branch_id"]));
            Assert.Equal("100", branch["WireNumber"]);
            // The final true makes the string comparison ignore case.
            Assert.Equal(wire.ToString(), branch["WirePropertyUUID"].ToString(), true);
            // The symbol GUID was set on the cable symbol, and the branched line runs through that
            // cable, so the branch row carries its UUID.
            Assert.Equal(symbol.ToString(), branch["symUUID"].ToString(), true);
            Assert.True((bool)branch["IsSingleLine"]);
            // The unbranched lines give one null gauge and one 2.5. DBNull prints as an empty
            // string, so sorting by text puts it first.
            Assert.Equal(new object[] { DBNull.Value, "2.5" }, connections.Rows.Cast<DataRow>().Where(r => r["branch_id"] == DBNull.Value).Select(r => r["gauge"]).OrderBy(g => g.ToString()));

            DataTable symbols = db.GetSymbolsForDataExchange();
            Assert.Equal(3, symbols.Rows.Count);
            DataRow coil = symbols.Rows.Cast<DataRow>().Single(r => r["handle"].Equals("1F"));
            Assert.Equal(new object[] { "PLANT", "CAB1", "K1", "Relay" }, new[] { coil["Installation"], coil["Location"], coil["DeviceTag"], coil["DeviceFamily"] });
            Assert.Equal(device.ToString(), db.GetDevicesForDataExchange().Rows[0]["uuid"].ToString(), true);
            Assert.Equal("Pump", db.GetSymbolAttributesForDataExchange().Rows[0]["value"]);
            Assert.Equal("24 V", db.GetDeviceAttributesForDataExchange().Rows[0]["value"]);
            // Two of the points are on the coil and one is on the contact.
            Assert.Equal(3, db.GetConnectionPointsForDataExchange().Rows.Count);

            DataRow family = db.GetFamiliesForDataExchange().Rows[0];
            Assert.Equal(new object[] { "Cable", "Control", "PVC", "", "C-100", "1.5", DBNull.Value },
                new[] { family["FamilyType"], family["Description1"], family["Description2"], family["Description3"], family["PartNumber"], family["Gauge"], family["CableType"] });
        }

        [Fact]
        public void MatchingConnectionPointsShareDeviceAndNamePlusType()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            Drawing drawing = new Drawing(db, projectId);
            // A point named 1 of type A is added on the cable symbol, with the same name and type
            // as CoilA1 but on another device, and it must not match.
            Insert("SymbolCP", "name", "1", "type", "A", "symbol_id", drawing.Cable, "project_id", projectId);

            DataTable matching = db.GetMatchingConnectionPoints(drawing.CoilA1);
            Assert.Equal(new[] { drawing.CoilA1, drawing.ContactA1 }, matching.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["id"])).OrderBy(id => id));
            Assert.All(matching.Rows.Cast<DataRow>(), r => Assert.Equal("1A", r["cpfulltext"]));
            // CoilA2 is point 2 of type A; it has no counterpart and matches only itself.
            Assert.Single(db.GetMatchingConnectionPoints(drawing.CoilA2).Rows);
        }
    }
}
