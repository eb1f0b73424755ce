/*
 * Builds one fixture project and fills its tables row by row, keeping the new ids in public fields
 * so that tests can find each object or check it. Build first saves an installation, two locations
 * and a drawing set through the library's Save methods, and adds two pages with AddPage. It then
 * writes devices, symbols, connection points, wires, branches, lines, PLC texts and part numbers
 * directly with Insert, which tags each row with the project id. Rows refer to ids made earlier,
 * so the order of inserts matters: a symbol needs its device, a branch its connection points, and
 * a line its branch. Contents reads a project back through the library's readers into one string
 * that can be compared.
 */
using System;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// A project drawn on two pages, written into the tables as the drawing jobs leave it: terminal
    /// strip X1 (terminals 1 and 2 on schematic page 1, terminal 10 on panel page 2) wired to relay K1
    /// in the cabinet and, through cable W1, to motor M1 in the field; PLC PLC1 with one address text.
    /// </summary>
    internal sealed class DrawnProject
    {
        public SqlServerProject Db;
        /// <summary>
        /// Ids of the rows Build creates, which tests read to find or check those objects;
        /// Potential1 comes from GetNextPotentialID rather than from an insert.
        /// </summary>
        public int ProjectId, Page1, Page2, X1, K1, W1Device, Line1, Line2, PlcSymbol, Potential1;
        /// <summary>
        /// Symbol ids of terminals 1, 2 and 10, in that order; only index 2 lies on Page2.
        /// </summary>
        public int[] TerminalSymbols = new int[3];
        /// <summary>Connection points a and b of terminals 1, 2 and 10: T[terminal, side].</summary>
        public int[,] T = new int[3, 2];
        /// <summary>
        /// Connection points A1 of the relay coil and U of the motor, the far ends of the two
        /// branches.
        /// </summary>
        public int KA1, MU;

        public static DrawnProject Build()
        {
            DrawnProject p = new DrawnProject();
            SqlServerProject db = p.Db = ProjectDatabase.Open(out p.ProjectId);
            // Each Save call takes this action code and returns the id of the row it adds, which
            // the later rows refer to.
            const int Add = (int)OperatorDB.Action.Add;
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int field = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "FIELD", "installationid", plant), Add);
            int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);
            // Both pages share the same installation, location and drawing set.
            p.Page1 = AddPage(db, "1", plant, cabinet, set);
            p.Page2 = AddPage(db, "2", plant, cabinet, set);

            p.X1 = p.Insert("ParentDevice", "name", "X1", "anum", "$X01", "installation_id", plant, "location_id", cabinet);
            string[] numbers = { "1", "2", "10" };
            for (int i = 0; i < 3; i++)
            {
                // The serial numbers 1 to 3 and tmlno_anum, the ordering form that
                // Utility.GetOrderStr gives, hold the order 1, 2, 10; edit grid tests expect that
                // order, not the ordinal text order 1, 10, 2.
                int device = p.Insert("Device", "name", numbers[i], "parent_device_id", p.X1, "devicefamily", "TB", "type", "terminal", "serialno", i + 1);
                // Terminals 1 and 2 go on page 1 in schematic mode, and terminal 10 goes on page 2
                // in construction mode.
                p.TerminalSymbols[i] = p.Insert("Symbol", "name", "TERM", "type", "terminal", "subtype", "T1.alt.1", "page_id", i < 2 ? p.Page1 : p.Page2,
                    "device_id", device, "terminalno", numbers[i], "tmlno_anum", Utility.GetOrderStr(numbers[i]), "line_no", (i + 1).ToString(),
                    "drawingmode", i < 2 ? "Schematic Mode" : "Construction Mode");
                // Side a goes in column 0 and side b in column 1 of T.
                p.T[i, 0] = p.Insert("SymbolCP", "name", "a", "symbol_id", p.TerminalSymbols[i]);
                p.T[i, 1] = p.Insert("SymbolCP", "name", "b", "symbol_id", p.TerminalSymbols[i]);
            }
            p.K1 = p.Insert("ParentDevice", "name", "K1", "anum", "$K01", "installation_id", plant, "location_id", cabinet);
            int relay = p.Insert("Device", "name", "1", "parent_device_id", p.K1, "devicefamily", "RELAY", "type", "coil");
            // The inner Insert adds the coil symbol first, and its id becomes the symbol_id of
            // connection point A1.
            p.KA1 = p.Insert("SymbolCP", "name", "A1", "symbol_id", p.Insert("Symbol", "name", "COIL", "type", "coil", "page_id", p.Page1, "device_id", relay));
            int m1 = p.Insert("ParentDevice", "name", "M1", "anum", "$M01", "installation_id", plant, "location_id", field);
            int motor = p.Insert("Device", "name", "1", "parent_device_id", m1, "devicefamily", "MOTOR", "type", "motor");
            p.MU = p.Insert("SymbolCP", "name", "U", "symbol_id", p.Insert("Symbol", "name", "MOT", "type", "motor", "page_id", p.Page1, "device_id", motor));
            int w1 = p.Insert("ParentDevice", "name", "W1", "anum", "$W01", "installation_id", plant, "location_id", field);
            p.W1Device = p.Insert("Device", "name", "1", "parent_device_id", w1, "devicefamily", "CAB3", "type", "cable");
            // The cable symbol's position, line number 4 and handle C1 come back in the cable edit
            // grid.
            int cable = p.Insert("Symbol", "name", "CABLE", "type", "cable", "page_id", p.Page1, "device_id", p.W1Device, "corename", "BN",
                "x", 50.0, "y", 20.0, "line_no", "4", "handle", "C1");
            // The Length text is owned by device W1 as type Device, and the cable grid shows it as
            // its Length column.
            p.Insert("Description", "name", "Length", "description", "25 m", "type", "Device", "ownerId", p.W1Device);

            // X1:1 b - M1:U through cable W1 (wire 101, Potential1); X1:2 a - K1:A1 (wire 102). Potential ids
            // are reserved, as they are unique in the database.
            p.Potential1 = db.GetNextPotentialID();
            int potential2 = db.GetNextPotentialID();
            // Only branch1 and Line1 use this wire property; wire 102 has none.
            int gauge = p.Insert("WireProperty", "gauge", "1.5", "color", "BK", "lineuse", "Power");
            int wire101 = p.Insert("WireNoText", "name", "101", "anum", "0310", "page_id", p.Page1, "installation_id", plant, "location_id", cabinet);
            int wire102 = p.Insert("WireNoText", "name", "102", "anum", "0310", "page_id", p.Page1, "installation_id", plant, "location_id", cabinet);
            // branch1 runs from X1:1 side b to motor terminal U.
            int branch1 = p.Insert("Branch", "potential_id", p.Potential1, "cp1_id", p.T[0, 1], "cp2_id", p.MU, "page_id", p.Page1, "wirenotext_id", wire101, "wireproperty_id", gauge);
            // branch2 runs from X1:2 side a to coil terminal A1.
            int branch2 = p.Insert("Branch", "potential_id", potential2, "cp1_id", p.T[1, 0], "cp2_id", p.KA1, "page_id", p.Page1, "wirenotext_id", wire102);
            // Line1 carries the cable symbol's id, which ties wire 101 to cable W1.
            p.Line1 = p.Insert("LogicalLine", "x1", 0.0, "y1", 20.0, "x2", 100.0, "y2", 20.0, "page_id", p.Page1, "potential_id", p.Potential1, "branch_id", branch1,
                "cable_id", cable, "wireproperty_id", gauge);
            p.Line2 = p.Insert("LogicalLine", "x1", 0.0, "y1", 40.0, "x2", 100.0, "y2", 40.0, "page_id", p.Page1, "potential_id", potential2, "branch_id", branch2);
            // wire101 had to exist before branch1 and Line1 could refer to it, so its link back to
            // Line1 is set afterwards; wire102 keeps no line.
            ProjectDatabase.Execute("UPDATE WireNoText SET logicalline_id = @line WHERE id = @id", "line", p.Line1, "id", wire101);

            int plc = p.Insert("ParentDevice", "name", "PLC1", "anum", "$PLC01", "installation_id", plant, "location_id", cabinet);
            int cpu = p.Insert("Device", "name", "1", "parent_device_id", plc, "devicefamily", "S7", "type", "plc");
            p.PlcSymbol = p.Insert("Symbol", "name", "PLC_S7", "type", "plc", "subtype", "parent.alt.1", "page_id", p.Page2, "device_id", cpu);
            p.Insert("SymbolAttribute", "name", "AddressText_001", "symbol_id", p.PlcSymbol, "type", "AddressText", "value", "I0.0");
            p.Insert("SymbolAttribute", "name", "PLCFunctionText_001", "symbol_id", p.PlcSymbol, "type", "PLCFunctionText", "value", "Pump on");
            // The block XML of PLC_S7 gives AddressText_001 the prompt Input address, which the
            // symbol text grid shows in place of the attribute name; PLCFunctionText_001 has no
            // prompt, so it keeps its name.
            p.Insert("BlkInfo", "blkname", "PLC_S7", "blkSymXML", "<symbol><text name=\"AddressText_001\"><value prompt=\"Input address\" /></text></symbol>");

            // The relay's main part number, with a kit part PN-CLIP tied to it as an accessory.
            int relayPart = p.Insert("Device_PartNumber", "device_id", relay, "partnumber", "PN-RELAY", "quantity", 1.0, "mainpartnoflag", 1);
            p.Insert("Device_ACKPartNumber", "devicepartnumber_id", relayPart, "ack_name", "KIT", "partnumber", "PN-CLIP");
            p.Insert("Device_PartNumber", "device_id", p.W1Device, "partnumber", "PN-CABLE", "quantity", 25.0, "mainpartnoflag", 1);
            // A catalogue row for PN-RELAY with its maker and dimensions, written with raw SQL.
            ProjectDatabase.Execute("INSERT INTO PartNumber (part_number, Manufacturer, X, Y, Z, project_id) VALUES (@pn, @maker, @x, @y, @z, @project)",
                "pn", "PN-RELAY", "maker", "ACME", "x", 45.0, "y", 78.0, "z", 60.0, "project", p.ProjectId);
            return p;
        }

        /// <summary>
        /// What a project holds, as its readers give it: the names of its pages, devices, symbols,
        /// wires and terminal jumpers, and its number of branches and lines.
        /// </summary>
        public static string Contents(SqlServerProject db, int projectId)
        {
            // The readers below take no project id, so the project is set on the connection first.
            db.SetProjectID(projectId);
            // Joins a column's values in ordinal order, so the result does not depend on the order
            // in which rows are read.
            Func<System.Data.DataTable, string, string> names = (table, column) =>
                string.Join(",", table.Rows.Cast<System.Data.DataRow>().Select(r => r[column].ToString()).OrderBy(n => n, StringComparer.Ordinal));
            // Lines are counted with raw SQL filtered by project_id.
            return string.Join(" | ", names(db.GetPage(), "name"), names(db.GetParentDevice(), "name"), names(db.GetDevice(), "name"),
                names(db.GetSymbol(), "name"), names(db.GetWireNoText(), "name"), names(db.GetTerminalJumper(), "name"),
                db.GetBranch().Rows.Count, db.GetTableBySQL2("SELECT id FROM LogicalLine WHERE project_id = " + projectId).Rows.Count);
        }

        /// <summary>
        /// Inserts a row of this project and returns its new id.
        /// </summary>
        public int Insert(string table, params object[] columnsAndValues)
        {
            // project_id is added last, so callers pass only their own column and value pairs.
            return ProjectDatabase.Insert(table, columnsAndValues.Concat(new object[] { "project_id", ProjectId }).ToArray());
        }
    }
}
