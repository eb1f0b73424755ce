/*
 * Tests the device side of the project database: parent devices, child devices, families,
 * attributes, cable cores, part numbers, spares, accessory kits and the cached device factories.
 * Each test works in a fresh project from ProjectDatabase.Open. It builds rows with NewRow and
 * saves them with one of three OperatorDB actions, then reads them back through the many Get
 * methods. It then updates and deletes them, so each test also pins down what a delete removes
 * with it. AddSymbol and AddParentDevice place rows the way a drawing would.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Bentley.Electrical.Data;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// These are the action codes as ints, the form every Save method takes as its second
        /// argument.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        /// <summary>
        /// Places a symbol of a device on a page, as the drawing does, and returns its id.
        /// </summary>
        internal static int AddSymbol(SqlServerProject db, int pageId, int deviceId, string name, string mode, int projectId)
        {
            db.ExecuteSQL(string.Format("INSERT INTO Symbol (name, type, subtype, corename, page_id, device_id, drawingmode, handle, line_no, project_id) "
                + "VALUES (N'{0}', 'device', 'coil', '', {1}, {2}, N'{3}', '1A', '3', {4})", name, pageId, deviceId, mode, projectId));
            // MAX(id) picks up the row just inserted only as long as no other insert into this
            // project runs between the two statements.
            return Convert.ToInt32(db.GetObjectBySQL("SELECT MAX(id) FROM Symbol WHERE project_id = " + projectId));
        }

        internal static int AddParentDevice(SqlServerProject db, string name, object installationId, object locationId, int manual = 0)
        {
            // manual is stored as ismanual. Passing 1 marks the parent device as manual, and such
            // a device is kept when unused ones are cleared, as the last test but one shows.
            return db.SaveParentDevice(NewRow(db, ECTTYPE_ENUM.ParentDevice, "name", name, "ismanual", manual, "installationid", installationId, "locationid", locationId), Add);
        }

        [Fact]
        public void DevicesParentDevicesAttributesFamiliesAndCoresAreAddedReadChangedAndDeleted()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int k1 = AddParentDevice(db, "K1", plant, cabinet);
            int w2 = AddParentDevice(db, "W2", plant, cabinet);
            // devsymname lists COIL twice, and GetDevInfo is expected to return it without the
            // repeat, as COIL|NO.
            int family = db.SaveDevInfo(NewRow(db, ECTTYPE_ENUM.DevInfo, "devfamily", "Contactor", "devdesc", "Power contactor",
                "devfamilyxml", "<deviceFamily><descs><desc>Contactor</desc></descs></deviceFamily>", "devsymname", "COIL|NO|COIL", "datemodify", "2026-12-01", "fileid", 1), Add);
            // Only the coil gets tag A; the contact has none until the update below gives it B.
            int coil = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", k1, "devicefamily", "Contactor", "type", "device", "devinfoid", family, "tag", "A"), Add);
            int contact = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "2", "parentdeviceid", k1, "devicefamily", "Contactor", "type", "device", "devinfoid", family), Add);
            // The cable device has neither a family nor a family id.
            int cable = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", w2, "type", "cable"), Add);
            int rating = db.SaveParentDeviceAttribute(NewRow(db, ECTTYPE_ENUM.ParentDeviceAttribute, "name", "Rating", "parentdeviceid", k1, "value", "10 A", "lanno", ""), Add);
            // Setting a core tag twice for the same colour keeps only the last value, so
            // GetCoreTag later returns L2.
            db.SetCoreTag(cable, "BK", "L1");
            db.SetCoreTag(cable, "BK", "L2");
            int page = AddPage(db, "1", plant, cabinet, db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add));
            int symbol = AddSymbol(db, page, coil, "COIL", "Schematic", projectId);
            db.ExecuteSQL("INSERT INTO SymbolAttribute (name, symbol_id, value, project_id) VALUES (N'FunctionText', " + symbol + ", N'Pump on', " + projectId + ")");

            Assert.Equal(new[] { "K1", "W2" }, db.GetParentDevice().Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(2, db.GetParentDevice(plant).Rows.Count);
            // This overload takes the location first and the installation second.
            Assert.Equal(2, db.GetParentDevice(cabinet, plant).Rows.Count);
            Assert.Equal(k1, Convert.ToInt32(db.GetParentDevice("PLANT", "CAB1", "K1")["id"]));
            Assert.Equal("W2", db.GetParentDeviceById(w2)["name"]);
            Assert.Equal(w2, Convert.ToInt32(db.GetParentDeviceByName("W2", cabinet)["id"]));
            Assert.Single(db.GetParentDeviceInName("K1").Rows);
            // Symbol attributes appear on each parent device's row as columns named after the
            // attribute. So FunctionText, set on the coil's symbol, shows on K1's row.
            DataRow info = db.GetParentDeviceInfo().Rows.Cast<DataRow>().Single(r => r["name"].Equals("K1"));
            Assert.Equal("Pump on", info["FunctionText"]);
            Assert.Equal("W2", db.GetSortedPDevName("", false).Rows[0]["name"]);
            Assert.Equal(new object[] { "K1" }, db.GetSortedPDevNameInLoc("K", cabinet, true).Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(2, db.GetSortedPDevNameInIns("", plant, false).Rows.Count);

            Assert.Equal(3, db.GetDevice().Rows.Count);
            Assert.Equal("Contactor", db.GetDeviceById(coil)["devicefamily"]);
            Assert.Equal(2, db.GetDeviceFromParentDevice(k1).Rows.Count);
            Assert.Equal(contact, Convert.ToInt32(db.GetDeviceByName(k1, "2")["id"]));
            // GetDeviceByName3 takes the table to search as an argument, here the full device
            // list.
            Assert.Equal(contact, Convert.ToInt32(db.GetDeviceByName3(k1, "2", db.GetDevice())["id"]));
            Assert.Equal(coil, Convert.ToInt32(db.GetDeviceByName2("PLANT", "CAB1", "K1", "1")["id"]));
            Assert.Equal(cable, Convert.ToInt32(db.GetDeviceByType("cable").Rows.Cast<DataRow>().Single()["id"]));
            Assert.Equal(coil, Convert.ToInt32(db.GetDeviceBySymbol(symbol)["id"]));
            Assert.Equal(k1, Convert.ToInt32(db.GetParentDeviceBySymbol(symbol)["id"]));
            // The device is found by subtype coil, drawing mode Schematic and name 1, the values
            // AddSymbol wrote for the coil's symbol.
            Assert.Equal(coil, Convert.ToInt32(db.GetDevice2(k1, "coil", "", "Schematic", "1")["id"]));
            Assert.Equal(3, db.GetDeviceSymbol(false, true).Rows.Count);
            Assert.Single(db.GetDeviceSymbol2(true).Rows);
            // Two of the three devices have no placed symbol: the contact and the cable.
            Assert.Equal(2, db.GetDeviceInfoWithoutSymbol().Rows.Count);
            DataTable devices = db.GetDeviceInfo("Schematic", "PLANT", "CAB1", "K1", false, false);
            // The coil's row carries its symbol's drawing mode, while the contact has no symbol
            // and gets an empty string.
            Assert.Equal(new[] { "Schematic", "" }, devices.Rows.Cast<DataRow>().Select(r => r["drawingmode"]));
            Assert.Equal(page, Convert.ToInt32(db.GetDeviceUsage(coil).Rows[0]["pageid"]));

            Assert.Equal("Power contactor", db.GetDevInfoByName("Contactor")["devdesc"]);
            Assert.Equal("COIL|NO", db.GetDevInfo().Rows.Cast<DataRow>().Single()["devsymname"]);
            Assert.Equal("10 A", db.GetParentDeviceAttribute(k1, "Rating")["value"]);
            Assert.Single(db.GetParentDeviceAttribute(k1).Rows);
            Assert.Equal("Rating", db.GetParentDeviceAttributeByID(rating)["name"]);
            Assert.Single(db.GetSyncParentDeviceAtt(coil, true).Rows);
            Assert.Equal("L2", db.GetCoreTag(cable, "BK"));

            db.SaveParentDevice(NewRow(db, ECTTYPE_ENUM.ParentDevice, "id", w2, "name", "W3", "ismanual", 0, "installationid", plant, "locationid", cabinet), Update);
            // The update row leaves out devicefamily, and the read-back below expects that column
            // cleared, so an update writes every column, not only the ones given.
            db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "id", contact, "name", "2", "parentdeviceid", k1, "type", "device", "tag", "B"), Update);
            // This DevInfo row has no id, yet the update takes effect, so the family name is
            // enough to find the row.
            db.SaveDevInfo(NewRow(db, ECTTYPE_ENUM.DevInfo, "devfamily", "Contactor", "devdesc", "Auxiliary contactor",
                "devfamilyxml", "<deviceFamily />", "devsymname", "COIL", "datemodify", "2026-12-02", "fileid", 1), Update);
            db.SaveParentDeviceAttribute(NewRow(db, ECTTYPE_ENUM.ParentDeviceAttribute, "id", rating, "name", "Rating", "parentdeviceid", k1, "value", "16 A", "lanno", ""), Update);
            Guid uuid = Guid.NewGuid();
            Assert.True(db.setUUIDDevice(uuid, coil));
            Assert.Equal("W3", db.GetParentDeviceById(w2)["name"]);
            Assert.Equal("B", db.GetDeviceById(contact)["tag"]);
            Assert.Equal(DBNull.Value, db.GetDeviceById(contact)["devicefamily"]);
            Assert.Equal("Auxiliary contactor", db.GetDevInfoByName("Contactor")["devdesc"]);
            Assert.Equal("16 A", db.GetParentDeviceAttributeByID(rating)["value"]);
            Assert.Equal(uuid, db.GetDeviceById(coil)["uuid"]);

            // a device with a placed symbol stays; one without goes, temporarily
            Assert.False(db.TempDeleteDevice(1, coil));
            Assert.True(db.TempDeleteDevice(0, contact));
            Assert.True(db.TempDeleteDevice(1, contact));
            // A temporary delete negates the device's project id. That hides the contact from
            // GetDeviceFromParentDevice, so K1 now lists only the coil.
            Assert.Equal(-projectId, Convert.ToInt32(db.GetDeviceById(contact)["projectid"]));
            Assert.Single(db.GetDeviceFromParentDevice(k1).Rows);

            db.SaveParentDeviceAttribute(NewRow(db, ECTTYPE_ENUM.ParentDeviceAttribute, "id", rating), Delete);
            db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "id", cable), Delete);
            db.SaveDevInfo(NewRow(db, ECTTYPE_ENUM.DevInfo, "id", family), Delete);
            Assert.Null(db.GetParentDeviceAttributeByID(rating));
            Assert.Null(db.GetDeviceById(cable));
            // Deleting the cable also drops its core tags, so the lookup gives an empty string.
            Assert.Equal("", db.GetCoreTag(cable, "BK"));
            Assert.Null(db.GetDevInfoByName("Contactor"));
            // Deleting the family keeps the coil device but clears its devinfoid.
            Assert.Equal(DBNull.Value, db.GetDeviceById(coil)["devinfoid"]);

            // W3 has no device left and goes; K1 has a placed symbol and stays
            db.ClearUnusedParentDevice();
            Assert.Equal(new object[] { "K1" }, db.GetParentDevice().Rows.Cast<DataRow>().Select(r => r["name"]));
            db.SaveParentDevice(NewRow(db, ECTTYPE_ENUM.ParentDevice, "id", k1), Delete);
            Assert.Null(db.GetParentDeviceById(k1));
            // Deleting K1 also removes its remaining device, the coil.
            Assert.Null(db.GetDeviceById(coil));
        }

        [Fact]
        public void PartNumbersDevicePartsSparesAndAccessoryKitsAreAddedReadChangedAndDeleted()
        {
            int other;
            SqlServerProject db = ProjectDatabase.Open(out other);
            // The same part number is first saved in another project, so the end of the test can
            // check that the deletes stay inside the current project.
            db.SavePartNo(NewRow(db, ECTTYPE_ENUM.PartNo, "part_number", "3RT2015", "Manufacturer", "Other"), Add);

            int projectId;
            db = ProjectDatabase.Open(out projectId);
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int k1 = AddParentDevice(db, "K1", plant, cabinet);
            int motor = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", k1, "type", "device"), Add);
            int page = AddPage(db, "1", plant, cabinet, db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add));
            int symbol = AddSymbol(db, page, motor, "COIL", "Schematic", projectId);

            DataRow contactor = NewRow(db, ECTTYPE_ENUM.PartNo, "part_number", "3RT2015", "Manufacturer", "Siemens", "Percent_Spare", 10.0,
                "Single_Wire_Connection", "A1,A2", "Date_Created", DateTime.Now, "IsEquipment", 0);
            db.SavePartNo(contactor, Add);
            // The same row object is saved twice, yet GetPartNo below lists the part once, so a
            // repeated add leaves no duplicate.
            db.SavePartNo(contactor, Add);
            db.SavePartNo(NewRow(db, ECTTYPE_ENUM.PartNo, "part_number", "3RH2911", "Manufacturer", "Siemens"), Add);
            int main = db.SaveDevicePartNo(NewRow(db, ECTTYPE_ENUM.DevicePartNo, "deviceid", motor, "partnumber", "3RT2015", "quantity", 1,
                "mainpartnoflag", 1, "balloon", "1", "bomflag", "BOM1"), Add);
            int block = db.SaveDevicePartNo(NewRow(db, ECTTYPE_ENUM.DevicePartNo, "deviceid", motor, "partnumber", "3RH2911", "quantity", 2,
                "mainpartnoflag", 0, "balloon", "2", "bomflag", "BOM2"), Add);
            // The spare percent and the added spare are given as strings; the added spare of 1 is
            // what GetSparePartNumber reports as quantity.
            int spare = db.SavePartNumberData(NewRow(db, ECTTYPE_ENUM.PartNumberData, "PartNumber", "3RT2015", "Percent_Spare", "10", "Added_Spare", "1",
                "balloon", "1", "installation_id", plant, "location_id", cabinet), Add);
            int symbolPart = db.SaveSymbolPartNo(NewRow(db, ECTTYPE_ENUM.SymbolPartNo, "symbolid", symbol, "partnumber", "3RH2911", "quantity", 1), Add);
            DataTable kits = new DataTable();
            foreach (string column in new[] { "Part_Number", "ACK_name", "Quantity", "Fixed_Variable", "Grouped_by", "Report", "Report_chapter", "Category",
                "Detailed_Description1", "Detailed_Description2", "Detailed_Description3", "Detailed_Description4", "Detailed_Description5" })
            {
                kits.Columns.Add(column);
            }
            // Putting the project id in the kit name makes it unique to this project.
            string kitName = "Kit " + projectId;
            // The kit table has a column for every field, but only the first four get values.
            // Rows.Add returns the new row, which is what SaveAccessoryKit takes.
            int kit = db.SaveAccessoryKit(kits.Rows.Add("3RH2911", kitName, "2", "Fixed"), Add);

            // Only this project's two parts are listed, in part-number order; the other project's
            // copy is left out.
            Assert.Equal(new[] { "3RH2911", "3RT2015" }, db.GetPartNo().Rows.Cast<DataRow>().Select(r => r["part_number"]));
            Assert.Equal("Siemens", db.GetPartNo2("3RT2015")["Manufacturer"]);
            Assert.Equal("A1,A2", db.GetPartNo3("3RT2015", db.GetPartNo())["Single_Wire_Connection"]);
            Assert.Equal(2, db.GetDevicePartNo().Rows.Count);
            Assert.Equal("3RT2015", db.GetDevicePartNo(motor).Rows[0]["partnumber"]);
            // Both device parts are reached from the symbol through its device, and from the page
            // through that symbol.
            Assert.Equal(2, db.GetDevicePartNoBySymbol(symbol).Rows.Count);
            Assert.Equal(2, db.GetDevicePartNoByPage(page).Rows.Count);
            Assert.Equal("BOM2", db.GetDevicePartNoById(block)["bomflag"]);
            // The parent device row shows the part flagged as main on its device.
            Assert.Equal("3RT2015", db.GetParentDeviceInfo().Rows[0]["PartNo"]);
            Assert.Equal(cabinet, Convert.ToInt32(db.GetPartNumberData().Rows.Cast<DataRow>().Single()["location_id"]));
            Assert.Equal(1, Convert.ToInt32(db.GetSparePartNumber().Rows.Cast<DataRow>().Single()["quantity"]));
            // Quantity went in as the string 2 and comes back as the double 2.0.
            Assert.Equal(new object[] { kitName, 2.0 }, db.GetRowBySQL("SELECT ACK_name, Quantity FROM SL_AccessoryKit WHERE id = " + kit).ItemArray);
            Assert.Equal(symbolPart, Convert.ToInt32(db.GetRowBySQL("SELECT id FROM SymbolPartNo WHERE symbol_id = " + symbol)["id"]));

            contactor["Manufacturer"] = "Siemens AG";
            db.SavePartNo(contactor, Update);
            db.SaveDevicePartNo(NewRow(db, ECTTYPE_ENUM.DevicePartNo, "id", main, "deviceid", motor, "partnumber", "3RT2015", "quantity", 3,
                "mainpartnoflag", 1, "balloon", "1", "bomflag", "BOM1"), Update);
            DataTable parts = db.GetDevicePartNo(motor);
            // GetDevicePartNo returns the main part first, as the read of row 0 above shows, so
            // index 1 is the second part, whose quantity is changed here.
            parts.Rows[1]["quantity"] = 4;
            db.SaveDevicePartNoTable(parts, Update);
            db.SavePartNumberData(NewRow(db, ECTTYPE_ENUM.PartNumberData, "id", spare, "PartNumber", "3RT2015", "Percent_Spare", "0", "Added_Spare", "0",
                "balloon", "1", "installation_id", plant, "location_id", cabinet), Update);
            db.SaveSymbolPartNo(NewRow(db, ECTTYPE_ENUM.SymbolPartNo, "id", symbolPart, "symbolid", symbol, "partnumber", "3RH2911", "quantity", 5), Update);
            Assert.Equal("Siemens AG", db.GetPartNo2("3RT2015")["Manufacturer"]);
            Assert.Equal(3.0, db.GetDevicePartNoById(main)["quantity"]);
            Assert.Equal(new object[] { 4.0, "BOM2" }, db.GetRowBySQL("SELECT quantity, bomflag FROM Device_PartNumber WHERE id = " + block).ItemArray);
            // The spare update set both the percent and the added spare to zero, and that leaves
            // the spare list empty.
            Assert.Empty(db.GetSparePartNumber().Rows);
            Assert.Equal(5.0, db.GetRowBySQL("SELECT quantity FROM SymbolPartNo WHERE id = " + symbolPart)["quantity"]);

            // The flags are comma separated; BOM0 matches nothing and BOM2 removes the second
            // part.
            db.DeleteDevicePartNoByBomFlags("BOM0,BOM2");
            Assert.Null(db.GetDevicePartNoById(block));
            db.DeleteDevicePartNoByBomFlag("BOM1");
            Assert.Empty(db.GetDevicePartNo().Rows);
            db.SavePartNumberData(NewRow(db, ECTTYPE_ENUM.PartNumberData, "id", spare), Delete);
            db.SaveSymbolPartNo(NewRow(db, ECTTYPE_ENUM.SymbolPartNo, "id", symbolPart), Delete);
            db.SavePartNo(contactor, Delete);
            Assert.Empty(db.GetPartNumberData().Rows);
            Assert.Null(db.GetRowBySQL("SELECT id FROM SymbolPartNo WHERE id = " + symbolPart));
            Assert.Null(db.GetPartNo2("3RT2015"));
            // the other project keeps its own copy of the part
            Assert.Equal("Other", db.GetRowBySQL("SELECT Manufacturer FROM PartNumber WHERE part_number = '3RT2015' AND project_id = " + other)["Manufacturer"]);
        }

        [Fact]
        public void FactoriesReadDevicesParentDevicesAndSingleWireConnectionPoints()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // The factories are cleared first, so no result cached before this project was built
            // is reused.
            ElectricalDb.ClearCache();
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);
            int k1 = AddParentDevice(db, "K1", plant, cabinet);
            int h2 = AddParentDevice(db, "H2", plant, cabinet, 1);
            int coil = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", k1, "type", "device"), Add);
            int lamp = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", h2, "type", "device", "tag", "L"), Add);
            // These pages get only the installation and no location.
            int first = AddPage(db, "1", plant, null, set), second = AddPage(db, "2", plant, null, set);
            int symbol = AddSymbol(db, first, coil, "COIL", "Schematic", projectId);
            AddSymbol(db, second, lamp, "LAMP", "Schematic", projectId);
            foreach (string cp in new[] { "A1", "A2", "13" })
            {
                db.ExecuteSQL("INSERT INTO SymbolCP (name, symbol_id, project_id) VALUES (N'" + cp + "', " + symbol + ", " + projectId + ")");
            }
            // The part names A1 and A2 as single-wire points, while the symbol has A1, A2 and 13,
            // so only the ids of the first two are expected.
            db.SavePartNo(NewRow(db, ECTTYPE_ENUM.PartNo, "part_number", "3RT2015", "Single_Wire_Connection", "A1,A2"), Add);
            db.SaveDevicePartNo(NewRow(db, ECTTYPE_ENUM.DevicePartNo, "deviceid", coil, "partnumber", "3RT2015", "quantity", 1, "mainpartnoflag", 1), Add);

            Assert.Equal("L", ElectricalDb.DeviceFactory.GetDeviceById(lamp).tag);
            Assert.Equal(coil, ElectricalDb.DeviceFactory.GetDeviceBySymbol(symbol).id);
            Assert.Equal(2, ElectricalDb.DeviceFactory.GetDeviceByProject(projectId).Count);
            Assert.Equal(coil, ElectricalDb.DeviceFactory.GetDeviceByParentDevice(k1).Single().id);
            Assert.Equal(lamp, ElectricalDb.DeviceFactory.GetDeviceByPage(second).Single().id);
            Assert.Equal(new[] { coil, lamp }, ElectricalDb.DeviceFactory.GetDeviceByPages(new List<int> { first, second }).Select(d => d.id));
            Assert.Equal("H2", ElectricalDb.ParentDeviceFactory.GetParentDeviceById(h2).name);
            Assert.Equal(new[] { "K1", "H2" }, ElectricalDb.ParentDeviceFactory.GetParentDeviceByProject(projectId).Select(p => p.name));
            Assert.Equal(db.GetTableBySQL2("SELECT id FROM SymbolCP WHERE name IN ('A1', 'A2') AND symbol_id = " + symbol).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["id"])),
                ElectricalDb.PartNumberFactory.GetPartNumberSingleWireCps().OrderBy(id => id));

            // ids and lists that name nothing
            Assert.Null(ElectricalDb.DeviceFactory.GetDeviceById(int.MaxValue));
            Assert.Null(ElectricalDb.DeviceFactory.GetDeviceBySymbol(int.MaxValue));
            // An empty page list yields null rather than an empty list.
            Assert.Null(ElectricalDb.DeviceFactory.GetDeviceByPages(new List<int>()));
            Assert.Null(ElectricalDb.ParentDeviceFactory.GetParentDeviceById(int.MaxValue));
        }

        [Fact]
        public void UsedNamesAndMissingIdsAreReportedNotSaved()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // The tag includes the project id, so no other project already uses it when exist is
            // checked.
            string tag = "Q" + projectId;
            int q = AddParentDevice(db, tag, null, null, 1);
            int device = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", q), Add);

            // a tag already used, a sub-id already used under the parent device
            Assert.True(db.exist(ECTTYPE_ENUM.ParentDevice, tag));
            Assert.False(db.exist(ECTTYPE_ENUM.ParentDevice, tag + "X"));
            Assert.Equal(device, Convert.ToInt32(db.GetDeviceByName(q, "1")["id"]));
            Assert.Null(db.GetDeviceByName(q, "2"));
            // Empty installation and location names together with an unknown tag return null.
            Assert.Null(db.GetParentDevice("", "", tag + "X"));

            // a manual parent device stays when unused ones are cleared
            db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "id", device), Delete);
            // Only Q is cleared, and it has no device left at this point.
            db.ClearSpecifiedParentDevice(q);
            Assert.NotNull(db.GetParentDeviceById(q));

            // ids that name nothing
            Assert.Null(db.GetDeviceById(int.MaxValue));
            Assert.Null(db.GetParentDeviceById(int.MaxValue));
            Assert.Null(db.GetDevicePartNoById(int.MaxValue));
            // An id that names nothing makes TempDeleteDevice return false.
            Assert.False(db.TempDeleteDevice(1, int.MaxValue));
            Assert.Empty(db.GetDeviceFromParentDevice(int.MaxValue).Rows);
        }

        [Fact]
        public void DevicesAreFoundSyncedAndCreatedThroughTheirSymbols()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int plant = db.SaveInstallation(NewRow(db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
            int cabinet = db.SaveLocation(NewRow(db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", plant), Add);
            int page = AddPage(db, "1", plant, cabinet, db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add));
            int k1 = AddParentDevice(db, "K1", plant, cabinet);
            // The family XML gives connection point A1 of symbol COIL the potential group 1, which
            // GetFamilyCpPotGroupXml returns in the cp column checked below.
            db.SaveDevInfo(NewRow(db, ECTTYPE_ENUM.DevInfo, "devfamily", "Contactor", "devsymname", "COIL", "datemodify", "2026-12-01", "fileid", 1,
                "devfamilyxml", "<deviceFamily><symbolRef name=\"COIL\"><choice name=\"main\"><xcp name=\"A1\" potgrp=\"1\" /></choice></symbolRef></deviceFamily>"), Add);
            int coil = db.SaveDevice(NewRow(db, ECTTYPE_ENUM.Device, "name", "1", "parentdeviceid", k1, "devicefamily", "Contactor", "type", "device"), Add);
            // Two symbols of the same device sit on one page, and only the first gets a connection
            // point.
            int first = AddSymbol(db, page, coil, "COIL", "Schematic", projectId), second = AddSymbol(db, page, coil, "COIL", "Schematic", projectId);
            db.ExecuteSQL("INSERT INTO SymbolCP (name, symbol_id, project_id) VALUES (N'A1', " + first + ", " + projectId + ")");
            int cp = Convert.ToInt32(db.GetObjectBySQL("SELECT MAX(id) FROM SymbolCP WHERE symbol_id = " + first));
            foreach (int symbol in new[] { first, second })
            {
                db.ExecuteSQL("INSERT INTO SymbolAttribute (name, symbol_id, value, lanno, project_id) VALUES (N'Rating', " + symbol + ", N'10 A', N'', " + projectId + ")");
            }

            // Given one symbol id, the query returns both symbols of its device in that drawing
            // mode.
            Assert.Equal(2, db.GetDeviceSymbolBySymbolId(first, "Schematic").Rows.Count);
            Assert.Equal(new[] { first, second }, db.GetParentDeviceSymbol().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["symbolid"])));
            Assert.Single(db.GetParentDeviceBySymbloc("COIL", cabinet).Rows);
            Assert.Single(db.GetSortedPDevNameInPage("K", page).Rows);
            Assert.Single(db.GetSortedPDevNameInLine("K", page, "3").Rows);
            Assert.Equal(2, db.GetSymDevForBuildNextSubID(k1).Rows.Count);
            Assert.Equal(k1, Convert.ToInt32(db.GetParentDeviceByCPID(cp)["parentdeviceid"]));
            // The cp value is XML text. Splitting it on double quotes and taking the second piece
            // gives the first quoted value, which is expected to be 1.
            Assert.Equal("1", db.GetFamilyCpPotGroupXml().Rows.Cast<DataRow>().Single()["cp"].ToString().Split('"')[1]);

            // Updating an attribute through the device reaches both of its symbols, and one row
            // comes back for each.
            Assert.Equal(2, db.SyncUpdateSymAtt(coil, "Rating", "16 A", "", true, null).Rows.Count);
            Assert.Equal(new[] { "16 A", "16 A" }, db.GetSyncSymAtt(coil, false).Rows.Cast<DataRow>().Select(r => r["value"]));

            // a symbol gets a device of its own, made by parameters or from a row
            int spare = db.CreateDeviceWithSymbolID(NewRow(db, ECTTYPE_ENUM.Device, "name", "2", "parentdeviceid", k1, "type", "device"), second, "13", "NO");
            Assert.Equal(spare, Convert.ToInt32(db.GetDeviceBySymbol(second)["id"]));
            // TransferInfoForSymbol moves the second symbol back to the coil device.
            db.TransferInfoForSymbol(spare, coil, second);
            Assert.Equal(coil, Convert.ToInt32(db.GetDeviceBySymbol(second)["id"]));
            List<DataTable> drawn = new List<DataTable>();
            // Results come back through the list: its first table holds the new device, and its
            // second holds a row whose deviceid points at that device. The terminal number 23
            // lands on the symbol.
            db.CreateDeviceByPara(k1, "Schematic", "3", "device", "NO", "", "Contactor", second, "23", "NO", drawn, 0);
            int made = Convert.ToInt32(drawn[0].Rows[0]["id"]);
            Assert.Equal(new object[] { "3", made }, new[] { db.GetDeviceById(made)["name"], Convert.ToInt32(drawn[1].Rows[0]["deviceid"]) });
            Assert.Equal("23", db.GetRowBySQL("SELECT terminalno FROM Symbol WHERE id = " + second)["terminalno"]);

            // the table savers write every row
            DataTable attributes = db.CreateDataTable(ECTTYPE_ENUM.ParentDeviceAttribute);
            // Values follow the column order of the table CreateDataTable builds, with the first
            // column left null.
            attributes.Rows.Add(null, "Rating", k1, "10 A", "");
            attributes.Rows.Add(null, "Voltage", k1, "24 V", "");
            db.SaveParentDeviceAttributeTable(attributes, Add);
            DataTable parts = db.CreateDataTable(ECTTYPE_ENUM.SymbolPartNo);
            parts.Rows.Add(null, first, "3RT2015", 1);
            parts.Rows.Add(null, second, "3RH2911", 2);
            db.SaveSymbolPartNoTable(parts, Add);
            Assert.Equal(2, db.GetParentDeviceAttribute(k1).Rows.Count);
            Assert.Equal(2, Convert.ToInt32(db.GetObjectBySQL("SELECT COUNT(*) FROM SymbolPartNo WHERE project_id = " + projectId)));
        }
    }
}
