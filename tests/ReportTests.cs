/*
 * Builds the drawn project and checks what SqlServerProject's rep_ report queries return for it.
 * These cover bills of material, wire, cable and terminal lists, and the from-to lookups of a
 * connection point and of a device without a parent.
 */
using System;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// DataTable.Select filters with its expression syntax. Assert.Single fails unless exactly
        /// one row matches, and returns that row.
        /// </summary>
        private static DataRow Only(DataTable table, string filter)
        {
            return Assert.Single(table.Select(filter));
        }

        [Fact]
        public void ReportsListWhatWasDrawn()
        {
            DrawnProject p = DrawnProject.Build();
            SqlServerProject db = p.Db;
            int project = p.ProjectId;

            // GetNow must be within a minute of the local clock either way.
            Assert.InRange(db.GetNow(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            DataTable bom = db.rep_BillofMaterials(project);
            Assert.Equal(2, bom.Rows.Count);
            Assert.Equal("ACME", Only(bom, "tag = 'K1'")["Manufacturer"]);
            Assert.Equal(new object[] { "PN-CABLE", "PN-RELAY" }, db.rep_QtyOfBOM(project).Rows.Cast<DataRow>().Select(r => r["partnumber"]));
            // The cable's quantity is 25, the same figure as its length of 25 m in the cable list.
            Assert.Equal(25.0, Convert.ToDouble(Only(db.rep_QtyOfBOM(project), "partnumber = 'PN-CABLE'")["quantity"]));
            // The IncludeACK variant adds PN-CLIP between the other two part numbers.
            Assert.Equal(new object[] { "PN-CABLE", "PN-CLIP", "PN-RELAY" }, db.rep_QtyOfBOMIncludeACK(project).Rows.Cast<DataRow>().Select(r => r["partnumber"]));
            Assert.Equal(45.0, Convert.ToDouble(((DataRow)Assert.Single(db.rep_DimensionList().Rows))["X"]));

            DataTable wires = db.rep_WireList(project);
            Assert.Equal(2, wires.Rows.Count);
            DataRow w101 = Only(wires, "WireNo = '101'");
            Assert.Equal(new object[] { "X1", "b", "M1", "U", "1.5" }, new[] { w101["FromDeviceID"], w101["FromCP"], w101["ToDeviceID"], w101["ToCP"], w101["gauge"] });
            DataRow field = (DataRow)Assert.Single(db.rep_FieldWireList(project).Rows);
            Assert.Equal(new object[] { "101", "FIELD", "W1" }, new[] { field["WireNo"], field["ToLocation"], field["CableID"] });
            DataRow cable = (DataRow)Assert.Single(db.rep_CableList(project).Rows);
            Assert.Equal(new object[] { "W1", "PN-CABLE", "25 m" }, new[] { cable["DeviceID"], cable["PartNumber"], cable["Length"] });
            Assert.Equal(1, Convert.ToInt32(cable["Used"]));
            DataRow connection = (DataRow)Assert.Single(db.rep_CableConnectionInfo(project).Rows);
            Assert.Equal(new object[] { "W1", "BN", "X1", "M1" }, new[] { connection["CableID"], connection["Core"], connection["FromDeviceID"], connection["ToDeviceID"] });

            // rep_TerminalStrips and rep_DimensionList take no project id, unlike the other lists.
            DataTable terminals = db.rep_TerminalStrips();
            Assert.Equal(6, terminals.Rows.Count);
            DataRow t1b = Only(terminals, "terminalno = '1' AND CP = 'b'");
            Assert.Equal(new object[] { "Schematics", "1", "M1", "U" }, new[] { t1b["DrawingSet"], t1b["Page"], t1b["TargetDeviceID"], t1b["TargetCP"] });
            Assert.Equal("2", Only(terminals, "terminalno = '10' AND CP = 'a'")["Page"]);

            DataRow fromTo = db.rep_GetFromToByCPID(p.KA1);
            Assert.Equal(new object[] { "PLANT", "CAB1", "K1", "A1" }, new[] { fromTo["Installation"], fromTo["Location"], fromTo["DeviceID"], fromTo["CP"] });
            // An unknown connection point id gives null rather than an empty row.
            Assert.Null(db.rep_GetFromToByCPID(-1));
            // rep_DeviceWithoutParent is given the PLC symbol's id and returns its installation,
            // location, page and family.
            DataRow plc = db.rep_DeviceWithoutParent(p.PlcSymbol);
            Assert.Equal(new object[] { "PLANT", "CAB1", "2", "S7" }, new[] { plc["Installation"], plc["Location"], plc["Page"], plc["Family"] });
            Assert.Empty(Dialogs.Shown);
        }
    }
}
