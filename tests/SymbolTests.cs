/*
 * Exercises the symbol side of the SQL Server project store: symbols, their attributes, connection
 * points, fields, blocks and cross references. It covers row saves, table saves, clean-ups,
 * temporary deletes, potential-group XML reads and the ElectricalDb factories. Each test builds a
 * Drawing, which opens a fresh project and lays down a plant, a cabinet, two pages, parent device
 * K1 with device 1 of family Relay, and block K. Rows are built with NewRow, saved with the action
 * codes, and read back through query methods; Ids turns the results into id arrays in row order,
 * so many assertions also check ordering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Bentley.Electrical.Data;
using Bentley.Electrical.Data.Db;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class SymbolTests
    {
        /// <summary>
        /// Row savers take an int action, so the enum members are cast once. BlkInfo saves use
        /// ActionType instead.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        /// <summary>
        /// The block XML has two connection points: A1 in potential group G1 and A2 with an empty
        /// group. The block potential-group read keeps only A1.
        /// </summary>
        private const string RelayXml = "<symbol type=\"relay\"><cp potgrp=\"G1\"><text name=\"A1\" /></cp><cp potgrp=\"\"><text name=\"A2\" /></cp></symbol>";

        /// <summary>
        /// A project with two pages, a parent device K1 in PLANT/CAB1 with a device, and a block.
        /// </summary>
        private sealed class Drawing
        {
            /// <summary>
            /// The opened project store, used by every helper and by the tests through d.Db.
            /// </summary>
            public SqlServerProject Db;
            /// <summary>
            /// Project holds the id from Open. The others hold the ids of rows the constructor lays
            /// down, which tests use to build and check further rows.
            /// </summary>
            public int Project, Plant, Cabinet, Page1, Page2, ParentDevice, Device, Block;

            public Drawing()
            {
                Db = ProjectDatabase.Open(out Project);
                // ElectricalDb's cache is cleared before this project's rows are added, so the
                // factory reads in the tests start after it.
                ElectricalDb.ClearCache();
                Plant = Db.SaveInstallation(NewRow(Db, ECTTYPE_ENUM.Installation, "name", "PLANT"), Add);
                Cabinet = Db.SaveLocation(NewRow(Db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", Plant), Add);
                int set = Db.SaveDrawingSet(NewRow(Db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);
                Page1 = AddPage(Db, "1", Plant, Cabinet, set);
                Page2 = AddPage(Db, "2", Plant, Cabinet, set);
                // ParentDevice and Device rows go in by plain SQL through Insert. K1 is placed in
                // PLANT/CAB1, the names the by-device lookups pass later.
                ParentDevice = Insert("INSERT INTO ParentDevice (name, installation_id, location_id, project_id) VALUES (N'K1', " + Plant + ", " + Cabinet + ", " + Project + ")");
                // Family Relay and type std match the DevInfo row one test adds. Relay is also the
                // FamilyName the identification read returns.
                Device = Insert("INSERT INTO Device (name, parent_device_id, devicefamily, type, project_id) VALUES (N'1', " + ParentDevice + ", N'Relay', N'std', " + Project + ")");
                // Block K carries RelayXml and type relay. Symbols point at it through blkinfoid.
                Block = Db.SaveBlkInfo(NewRow(Db, ECTTYPE_ENUM.BlkInfo, "blkname", "K", "blkdesc", "Relay coil", "type", "relay", "blksymxml", RelayXml, "datemodify", "2026-01-01"), ActionType.atAdd);
            }

            public int Insert(string sql)
            {
                // The SELECT runs in the same batch as the insert, so SCOPE_IDENTITY gives that
                // insert's identity. The CAST turns its numeric result into int before
                // Convert.ToInt32.
                return Convert.ToInt32(Db.GetObjectBySQL(sql + "; SELECT CAST(SCOPE_IDENTITY() AS int)"));
            }

            public int AddSymbol(int page, string handle, string type, double x, double y, object device, string role = null)
            {
                return Db.SaveSymbol(NewRow(Db, ECTTYPE_ENUM.Symbol, "name", "K", "x", x, "y", y, "pageid", page, "deviceid", device, "pagecolumn", "3",
                    "line_no", "7", "drawingmode", "Schematic Mode", "subtype", role, "corename", "c1", "type", type, "handle", handle, "terminalno", "13",
                    "blkinfoid", Block), Add);
            }

            public int AddCP(int symbol, string name, double x, double y)
            {
                // Each connection point gets entity handle E plus its name, config Left and
                // xmldata <cp />. The table-saver test checks that this xmldata survives an update
                // that does not change it.
                return Db.SaveSymbolCP(NewRow(Db, ECTTYPE_ENUM.SymbolCP, "name", name, "x", x, "y", y, "type", "cp", "symbolid", symbol, "entHandle", "E" + name,
                    "config", "Left", "xmldata", "<cp />"), Add);
            }
        }

        private static int Id(DataRow row)
        {
            return Convert.ToInt32(row["id"]);
        }

        private static int[] Ids(DataTable table)
        {
            // Ids keeps row order, so comparing arrays also checks the order each query returns.
            return table.Rows.Cast<DataRow>().Select(Id).ToArray();
        }

        [Fact]
        public void SymbolsAttributesConnectionPointsFieldsAndCrossReferencesAreAddedReadChangedAndDeleted()
        {
            Drawing d = new Drawing();
            SqlServerProject db = d.Db;
            // F1 spans 0,0 to 100,50 on page 1, so the coil at 10,10 lies inside it and
            // GetInsLocByXY(5, 5) finds it.
            int field = db.SaveField(NewRow(db, ECTTYPE_ENUM.Field, "name", "F1", "x1", 0.0, "y1", 0.0, "x2", 100.0, "y2", 50.0, "pageid", d.Page1,
                "installationid", d.Plant, "locationid", d.Cabinet, "handle", "F1", "texthandle", "T1"), Add);
            // The coil and the contact share device 1 but sit on different pages, with subtypes
            // coil and no.
            int coil = d.AddSymbol(d.Page1, "A1", "coil", 10, 10, d.Device, "coil");
            int contact = d.AddSymbol(d.Page2, "B1", "contact", 20, 20, d.Device, "no");
            // The wirelink has no device, so the by-device and parent-device reads leave it out.
            int link = d.AddSymbol(d.Page1, "A2", "wirelink", 60, 10, null);
            // The coil is saved again with fieldid and terminal A1. corename is not sent, yet it
            // reads back as c1, which shows the update keeps columns it is not given.
            db.SaveSymbol(NewRow(db, ECTTYPE_ENUM.Symbol, "id", coil, "name", "K", "x", 10.0, "y", 10.0, "pageid", d.Page1, "deviceid", d.Device, "fieldid", field,
                "pagecolumn", "3", "line_no", "7", "subtype", "coil", "type", "coil", "handle", "A1", "terminalno", "A1", "blkinfoid", d.Block), Update);
            int a1 = d.AddCP(coil, "A1", 10, 12);
            int a2 = d.AddCP(coil, "A2", 10, 8);
            d.AddCP(contact, "13", 20, 22);
            int linkCp = d.AddCP(link, "1", 60, 12);
            int text = db.SaveSymbolAttribute(NewRow(db, ECTTYPE_ENUM.SymbolAttribute, "name", "FunctionText", "symbolid", coil, "type", "Text", "value", "Pump", "visible", 1), Add);
            db.SaveSymbolAttribute(NewRow(db, ECTTYPE_ENUM.SymbolAttribute, "name", "Voltage", "symbolid", contact, "type", "Text", "value", "24 V", "visible", 0), Add);
            // The cross reference points from the coil (refsymbol_id) to the contact (tosymbol_id)
            // with subtype no, on page 1.
            int xref = db.SaveCrossRefSymbol(NewRow(db, ECTTYPE_ENUM.CrossRefSymbol, "name", "XR", "isabs", 0, "x", 10.0, "y", 0.0, "type", "contact", "subtype", "no",
                "refsymbol_id", coil, "tosymbol_id", contact, "deviceid", d.Device, "pageid", d.Page1, "attname", "pos", "attvalue", "2.3"), Add);
            // The line runs from 10,12 to 60,12, where the coil's A1 and the wirelink's point 1
            // sit. These are the two symbols the line queries return.
            int line = d.Insert("INSERT INTO LogicalLine (x1, y1, x2, y2, page_id, project_id) VALUES (10, 12, 60, 12, " + d.Page1 + ", " + d.Project + ")");

            // symbols
            Assert.Equal(new[] { coil, contact, link }, Ids(db.GetSymbol()));
            // Only the wirelink has type wirelink.
            Assert.Equal(new[] { link }, Ids(db.GetSymbolByType("wirelink")));
            Assert.Equal(coil, Id(db.GetSymbolByHandle("A1", d.Page1)));
            DataRow read = db.GetSymbolById(coil);
            Assert.Equal(new object[] { "A1", field, "c1", d.Block }, new[] { read["terminalno"], read["fieldid"], read["corename"], read["blkinfoid"] });
            // Installation, location, tag, device name and subtype no on page 2 pick the contact.
            // The Device2 variant also matches core name c1 and subtype coil on page 1.
            Assert.Equal(contact, Id(db.GetSymbolByDevice("PLANT", "CAB1", "K1", "1", "no", d.Page2)));
            Assert.Equal(coil, Id(db.GetSymbolByDevice2("PLANT", "CAB1", "K1", "1", "coil", "c1", d.Page1)));
            Assert.Equal(new[] { coil, contact }, Ids(db.GetSymbolFromDevice(d.Device)));
            Assert.Equal(new[] { coil, contact }, Ids(db.GetSymbolFromParentDevice(d.ParentDevice)));
            // The page overload narrows K1's symbols to page 2, leaving only the contact.
            Assert.Equal(new[] { contact }, Ids(db.GetSymbolFromParentDevice(d.Page2, d.ParentDevice)));
            Assert.Equal(new[] { coil, link }, Ids(db.GetSymbolFromLine(line)));
            // A 15 by 15 box on page 1 holds only the coil at 10,10. With page 0, the wider box
            // still finds the contact on page 2.
            Assert.Equal(new[] { coil }, Ids(db.GetSymbolInnerBox(0, 0, 15, 15, d.Page1)));
            Assert.Contains(contact, Ids(db.GetSymbolInnerBox(0, 0, 25, 25, 0)));
            Assert.Equal(new[] { coil, link }, Ids(db.GetSymbolFromPage(d.Page1)));
            Assert.Equal(2, db.GetSymbolInfoByPage(d.Page1).Rows.Count);
            Assert.Equal(new[] { coil }, Ids(db.GetSymbolFromField(field)));
            Assert.Equal(3, db.GetSymbolFromColumn("3").Rows.Count);
            Assert.Equal(3, db.GetSymbolFromRung("7").Rows.Count);
            Assert.Equal(3, db.GetSymbolFromColumnRung("3", "7").Rows.Count);
            // Asking by cabinet, tag K1 and point name A1 returns the id of the coil's A1
            // connection point.
            Assert.Equal(a1, Convert.ToInt32(db.GetSymbolForWireLinkXRef(d.Cabinet, "K1", "A1")["symbolcpid"]));
            Assert.Equal(new[] { link }, Ids(db.GetSymbolOnLine(line, "wirelink")));
            // With the first flag set the wirelink is found; with only the second flag set, page 1
            // yields nothing.
            Assert.Equal(new[] { link }, Ids(db.GetWiringCableSymbol(true, false, d.Page1)));
            Assert.Empty(db.GetWiringCableSymbol(false, true, d.Page1).Rows);
            // The coil is the only symbol on page 1 named as a cross reference's reference symbol.
            Assert.Equal(new[] { coil }, Ids(db.GetRefSymbolFromPage(d.Page1)));
            // The Voltage attribute belongs to the contact and is found through the PLANT, CAB1,
            // K1 identity.
            Assert.Equal("24 V", db.GetSymAttInfoByDeviceID("PLANT", "CAB1", "K1", "Voltage", 0).Rows[0]["value"]);

            // attributes
            Assert.Equal(2, db.GetSymbolAttribute().Rows.Count);
            Assert.Equal(new[] { text }, Ids(db.GetSymbolAttributeByPage(d.Page1)));
            Assert.Equal(new[] { text }, Ids(db.GetSymbolAttributeFromSymbolId(coil)));
            Assert.Equal("Pump", db.GetSymbolAttribute(coil, "FunctionText")["value"]);
            // The update changes the value to Fan and visible to 0. visible reads back as a byte,
            // so the expected value is cast.
            db.SaveSymbolAttribute(NewRow(db, ECTTYPE_ENUM.SymbolAttribute, "id", text, "name", "FunctionText", "symbolid", coil, "type", "Text", "value", "Fan", "visible", 0), Update);
            Assert.Equal(new object[] { "Fan", (byte)0 }, new[] { db.GetSymbolAttributeById(text)["value"], db.GetSymbolAttributeById(text)["visible"] });

            // connection points
            Assert.Equal(4, db.GetSymbolCP().Rows.Count);
            // Only A1 sits exactly at 10,12 on page 1. A2 is at 10,8.
            Assert.Equal(new[] { a1 }, Ids(db.GetSymbolCPFromXY(10, 12, d.Page1)));
            Assert.Equal("coil", db.GetSymbolTypeFromCPXY(10, 12, d.Page1).Rows[0]["symboltype"]);
            // In potential mode the wirelink's point on the line is returned, not the coil's A1.
            Assert.Equal(linkCp, db.GetSymbolCPIDFromLine(line, "wirelink", API.BasicType.PotentialBranchMode.PotentialMode));
            Assert.Equal(new[] { a1, a2, linkCp }, Ids(db.GetSymbolCPFromPageByType(d.Page1)));
            Assert.Equal(new[] { a1, a2 }, Ids(db.GetSymbolCP(coil)));
            // The coil's two points and the contact's one point belong to device 1, so both device
            // reads give 3. Page 1 also has 3: the coil's two and the wirelink's one.
            Assert.Equal(3, db.GetSymbolCPByParentDevice(d.ParentDevice).Rows.Count);
            Assert.Equal(3, db.GetSymbolCPByDevice(d.Device).Rows.Count);
            Assert.Equal(3, db.GetSymbolCPByPage(d.Page1).Rows.Count);
            // The location name of A1 comes through its symbol's device.
            Assert.Equal("CAB1", db.GetInsLocBySymbolCP(a1)["location"]);
            // A2 moves to y 5 with new xmldata. It is the coil's second point because it was added
            // after A1.
            db.SaveSymbolCP(NewRow(db, ECTTYPE_ENUM.SymbolCP, "id", a2, "name", "A2", "x", 10.0, "y", 5.0, "type", "cp", "symbolid", coil, "xmldata", "<cp n=\"2\" />"), Update);
            Assert.Equal(5.0, Convert.ToDouble(db.GetSymbolCP(coil).Rows[1]["y"]));

            // fields
            Assert.Equal(new[] { field }, Ids(db.GetField()));
            Assert.Equal(new[] { field }, Ids(db.GetFieldFromPage(d.Page1)));
            Assert.Equal(new[] { field }, Ids(db.GetFieldFromIns(d.Plant)));
            Assert.Equal(new[] { field }, Ids(db.GetFieldFromLoc(d.Cabinet)));
            Assert.Equal(field, Id(db.GetFieldByHandle("F1", d.Page1)));
            Assert.Equal(field, Id(db.GetFieldByTextHandle("T1", d.Page1)));
            // The point 5,5 lies inside F1, so the field's id is returned with the installation
            // and location.
            Assert.Equal(field, Convert.ToInt32(db.GetInsLocByXY(5, 5, d.Page1)["fieldid"]));
            // The update renames the field to F2 and shrinks it to 10 by 10. Installation and
            // location are not sent.
            db.SaveField(NewRow(db, ECTTYPE_ENUM.Field, "id", field, "name", "F2", "x1", 0.0, "y1", 0.0, "x2", 10.0, "y2", 10.0, "pageid", d.Page1, "handle", "F1"), Update);
            Assert.Equal("F2", db.GetFieldById(field)["name"]);

            // blocks and cross references
            Assert.Equal(d.Block, Id(db.GetBlkInfo("K")));
            Assert.Equal(new[] { xref }, Ids(db.GetCrossRefSymbol()));
            // The lookup is by name, subtype and reference symbol, so the subtype must still be no
            // here.
            Assert.Equal(xref, Id(db.GetCrossRefSymbol("XR", "no", coil)));
            Assert.Equal(new[] { xref }, Ids(db.GetCrossRefFromDevice(d.Device)));
            Assert.Equal(new[] { xref }, Ids(db.GetCrossRefFromPage(d.Page1)));
            // Before the update the subtype is no, so a read for nc finds nothing.
            Assert.Empty(db.GetCrossRefFromPage(d.Page1, "nc").Rows);
            // The update switches the subtype to nc and isabs to 1, and the same page read then
            // finds it.
            db.SaveCrossRefSymbol(NewRow(db, ECTTYPE_ENUM.CrossRefSymbol, "id", xref, "name", "XR", "isabs", 1, "x", 10.0, "y", 0.0, "subtype", "nc", "refsymbol_id", coil, "pageid", d.Page1), Update);
            Assert.Equal(new[] { xref }, Ids(db.GetCrossRefFromPage(d.Page1, "nc")));
            Assert.Equal(1, Convert.ToInt32(db.GetCrossRefSymbolById(xref)["isabs"]));

            // deletes
            Guid uuid = Guid.NewGuid();
            // The uuid is read back as text and compared ignoring case.
            db.setUUIDSymbol(uuid, link);
            Assert.Equal(uuid.ToString(), db.GetObjectBySQL("SELECT uuid FROM Symbol WHERE id = " + link).ToString(), true);
            // Each delete row needs only the id column.
            db.SaveCrossRefSymbol(NewRow(db, ECTTYPE_ENUM.CrossRefSymbol, "id", xref), Delete);
            db.SaveField(NewRow(db, ECTTYPE_ENUM.Field, "id", field), Delete);
            db.DeleteSymbolAttribute(text);
            db.SaveSymbolCP(NewRow(db, ECTTYPE_ENUM.SymbolCP, "id", a2), Delete);
            db.SaveSymbol(NewRow(db, ECTTYPE_ENUM.Symbol, "id", contact), Delete);
            db.SaveBlkInfo(NewRow(db, ECTTYPE_ENUM.BlkInfo, "id", d.Block), ActionType.atDelete);
            Assert.Null(db.GetCrossRefSymbolById(xref));
            Assert.Null(db.GetFieldById(field));
            Assert.Null(db.GetSymbolAttributeById(text));
            // Only A2 was deleted, so the coil keeps A1.
            Assert.Equal(new[] { a1 }, Ids(db.GetSymbolCP(coil)));
            Assert.Null(db.GetSymbolById(contact));
            // The table is empty even though only FunctionText was deleted directly: deleting the
            // contact also took its Voltage attribute.
            Assert.Empty(db.GetSymbolAttribute().Rows);
            // Block K is deleted with ActionType.atDelete, so a read by name returns null.
            Assert.Null(db.GetBlkInfo("K"));
        }

        [Fact]
        public void MissingSymbolsAndHandlesReadAsNothing()
        {
            Drawing d = new Drawing();
            int coil = d.AddSymbol(d.Page1, "A1", "coil", 10, 10, d.Device, "coil");
            // An update of id -1, which matches no row, adds nothing: the full symbol read
            // afterwards still holds only the coil.
            d.Db.SaveSymbol(NewRow(d.Db, ECTTYPE_ENUM.Symbol, "id", -1, "x", 0.0, "y", 0.0, "pageid", d.Page1, "type", "ghost"), Update);

            Assert.Null(d.Db.GetSymbolById(-1));
            Assert.Null(d.Db.GetSymbolByHandle("A1", d.Page2));
            Assert.Null(d.Db.GetSymbolAttribute(coil, "Nothing"));
            // A missing line gives -1, not null.
            Assert.Equal(-1, d.Db.GetSymbolCPIDFromLine(-1, "coil", API.BasicType.PotentialBranchMode.BranchMode));
            // The factories also return null for a missing id or handle.
            Assert.Null(ElectricalDb.SymbolFactory.GetSymbolById(-1));
            Assert.Null(ElectricalDb.SymbolFactory.GetSymbolByHandle("nothing", d.Page1));
            Assert.Equal(new[] { "coil" }, d.Db.GetSymbol().Rows.Cast<DataRow>().Select(r => r["type"]));
        }

        [Fact]
        public void TableSaversKeepWhatTheyDoNotSendAndTemplateSymbolsAreCleared()
        {
            Drawing d = new Drawing();
            SqlServerProject db = d.Db;
            int coil = d.AddSymbol(d.Page1, "A1", "coil", 10, 10, d.Device);
            int a1 = d.AddCP(coil, "A1", 10, 12);
            DataTable symbols = db.GetSymbolFromPage(d.Page1);
            symbols.Rows[0]["x"] = 30.0;
            // After this table update the coil reads x 30 and still has corename c1.
            db.SaveSymbolTable(symbols, Update);
            DataTable cps = db.GetSymbolCP(coil);
            cps.Rows[0]["y"] = 14.0;
            db.SaveSymbolCPTable(cps, Update);
            symbols.Rows[0]["handle"] = "A9";
            // The same table saved with Add inserts a copy with handle A9, and the new id is
            // written back into the row. From here on symbols.Rows[0] names the copy, whose
            // corename reads back null.
            db.SaveSymbolTable(symbols, Add);
            // CreateDataTable gives an empty typed table. Rows are filled from NewRow's ItemArray
            // so the columns line up.
            DataTable attributes = db.CreateDataTable(ECTTYPE_ENUM.SymbolAttribute);
            attributes.Rows.Add(NewRow(db, ECTTYPE_ENUM.SymbolAttribute, "name", "FunctionText", "symbolid", coil, "value", "Pump").ItemArray);
            db.SaveSymbolAttributeTable(attributes, Add);
            DataTable xrefs = db.CreateDataTable(ECTTYPE_ENUM.CrossRefSymbol);
            // This cross reference lies on page 2, and the page-2 reads below track whether it
            // survives each clean-up.
            xrefs.Rows.Add(NewRow(db, ECTTYPE_ENUM.CrossRefSymbol, "name", "XR", "subtype", "no", "refsymbol_id", coil, "pageid", d.Page2).ItemArray);
            db.SaveCrossRefSymbolTable(xrefs, Add);

            Assert.Equal(new object[] { 30.0, "c1" }, new[] { db.GetSymbolById(coil)["x"], db.GetSymbolById(coil)["corename"] });
            Assert.Equal(new object[] { 14.0, "<cp />" }, new[] { db.GetSymbolCP(coil).Rows[0]["y"], db.GetSymbolCP(coil).Rows[0]["xmldata"] });
            Assert.NotEqual(coil, Convert.ToInt32(symbols.Rows[0]["id"]));
            Assert.Equal(DBNull.Value, db.GetSymbolById(Convert.ToInt32(symbols.Rows[0]["id"]))["corename"]);
            Assert.Equal("Pump", db.GetSymbolAttribute(coil, "FunctionText")["value"]);
            Assert.Equal(Convert.ToInt32(xrefs.Rows[0]["id"]), Id(db.GetCrossRefSymbol("XR", "no", coil)));

            // a symbol of a template loses what hangs on it; the cross references stay unless all is cleared
            db.ClearUnSymbolRelated(coil);
            Assert.Empty(db.GetSymbolCP(coil).Rows);
            Assert.Null(db.GetSymbolAttribute(coil, "FunctionText"));
            Assert.Single(db.GetCrossRefFromPage(d.Page2).Rows);
            db.ClearSymbolRelated(coil);
            Assert.Empty(db.GetCrossRefFromPage(d.Page2).Rows);

            // a symbol deleted temporarily is read as a temporary symbol of its parent device only
            int objType;
            // Temporarily deletes the symbol with handle A1 on page 1 and returns its object type
            // through objType.
            db.TempDeleteEntityOnpage(d.Page1, "A1", out objType);
            Assert.Equal(new[] { coil }, Ids(db.GetTempSymbol(d.ParentDevice)));
            // The regular K1 read then returns only the A9 copy.
            Assert.Equal(new[] { Convert.ToInt32(symbols.Rows[0]["id"]) }, Ids(db.GetSymbolFromParentDevice(d.ParentDevice)));
        }

        [Fact]
        public void PotentialGroupsOfBlocksAndFamiliesAreReadForTheNamesAsked()
        {
            Drawing d = new Drawing();
            SqlServerProject db = d.Db;
            // Block X has one point, named 1, in group P, so reading all blocks with null gives
            // two rows, K and X.
            db.SaveBlkInfo(NewRow(db, ECTTYPE_ENUM.BlkInfo, "blkname", "X", "type", "terminal",
                "blksymxml", "<symbol type=\"terminal\"><cp potgrp=\"P\"><text name=\"1\" /></cp></symbol>"), ActionType.atAdd);
            // The Relay family has symbol reference coil and choice std, with A1 in group G1 and
            // A2 with no group attribute.
            d.Insert("INSERT INTO DevInfo (devFamily, devFamilyXML, project_id) VALUES (N'Relay', N'<deviceFamily><symbolRef name=\"coil\"><choice name=\"std\">"
                + "<xcp name=\"A1\" potgrp=\"G1\" /><xcp name=\"A2\" /></choice></symbolRef></deviceFamily>', " + d.Project + ")");

            DataTable relay = db.GetBlkCpPotGroupXml(new List<string> { "K" });
            Assert.Equal(new object[] { "K", "relay" }, new[] { relay.Rows[0]["blkName"], relay.Rows[0]["type"] });
            // The block read lists only points that have a group, so A1 appears with G1 and A2 is
            // absent.
            Assert.Contains("potgrp=\"G1\" name=\"A1\"", relay.Rows[0]["cp"].ToString());
            Assert.DoesNotContain("A2", relay.Rows[0]["cp"].ToString());
            // within the minute the cache holds, another list of names still reads its own blocks
            Assert.Equal("X", db.GetBlkCpPotGroupXml(new List<string> { "X" }).Rows.Cast<DataRow>().Single()["blkName"]);
            // A null name list reads every block.
            Assert.Equal(2, db.GetBlkCpPotGroupXml(null).Rows.Count);
            // Repeated null reads return the very same table instance.
            Assert.Same(db.GetBlkCpPotGroupXml(null), db.GetBlkCpPotGroupXml(null));

            DataTable family = db.GetFamilyCpPotGroupXml();
            string cp = family.Rows.Cast<DataRow>().Single()["cp"].ToString();
            // Unlike the block read, the family read keeps A2, with potgrp empty, and carries the
            // choice and symbol reference names.
            Assert.Contains("potgrp=\"G1\" cpname=\"A1\" choicename=\"std\" symrefname=\"coil\"", cp);
            Assert.Contains("potgrp=\"\" cpname=\"A2\"", cp);
            // The family table is also the same instance on a second call.
            Assert.Same(family, db.GetFamilyCpPotGroupXml());
        }

        [Fact]
        public void FactoriesReadSymbolsAttributesAndConnectionPoints()
        {
            Drawing d = new Drawing();
            int coil = d.AddSymbol(d.Page1, "A1", "coil", 10, 10, d.Device);
            int plug = d.AddSymbol(d.Page2, "B1", "plug", 20, 20, null);
            int a1 = d.AddCP(coil, "A1", 10, 12);
            int pin = d.AddCP(plug, "1", 20, 22);
            int text = d.Db.SaveSymbolAttribute(NewRow(d.Db, ECTTYPE_ENUM.SymbolAttribute, "name", "FunctionText", "symbolid", coil, "type", "Text", "value", "Pump", "visible", 1), Add);

            // The factories return typed objects, whose fields such as handle and id are read
            // directly.
            Assert.Equal("A1", ElectricalDb.SymbolFactory.GetSymbolById(coil).handle);
            Assert.Equal(plug, ElectricalDb.SymbolFactory.GetSymbolByHandle("B1", d.Page2).id);
            // The project holds two symbols, the coil and the plug.
            Assert.Equal(2, ElectricalDb.SymbolFactory.GetSymbolByProject(d.Project).Count);
            Assert.Equal(coil, ElectricalDb.SymbolFactory.GetSymbolByParentDevice(d.ParentDevice).Single().id);
            Assert.Equal(coil, ElectricalDb.SymbolFactory.GetSymbolByDevice(d.Device).Single().id);
            Assert.Equal(plug, ElectricalDb.SymbolFactory.GetSymbolByPage(d.Page2).Single().id);
            Assert.Equal(2, ElectricalDb.SymbolFactory.GetSymbolByPages(new List<int> { d.Page1, d.Page2 }).Count);
            // The identification joins the coil's device chain and row: PLANT, CAB1, K1, family
            // Relay and terminal 13 from AddSymbol.
            SymbolIdentification identification = ElectricalDb.SymbolFactory.GetSymbolIdentification(coil);
            Assert.Equal(new[] { "PLANT", "CAB1", "K1", "Relay", "13" }, new[] { identification.InstallationName, identification.LocationName,
                identification.DeviceTag, identification.FamilyName, identification.TerminalNumber });

            Assert.Equal("Pump", ElectricalDb.SymbolAttributeFactory.GetSymbolAttributeById(text).value);
            Assert.Single(ElectricalDb.SymbolAttributeFactory.GetSymbolAttributeByProject(d.Project));
            Assert.Equal(text, ElectricalDb.SymbolAttributeFactory.GetSymbolAttributeBySymbol(coil).Single().id);

            Assert.Equal("A1", ElectricalDb.SymbolCPFactory.GetSymbolCPById(a1).name);
            Assert.Equal(2, ElectricalDb.SymbolCPFactory.GetSymbolCPByProject(d.Project).Count);
            Assert.Equal(a1, ElectricalDb.SymbolCPFactory.GetSymbolCPBySymbol(coil).Single().id);
            Assert.Equal(pin, ElectricalDb.SymbolCPFactory.GetSymbolCPByPage(d.Page2).Single().id);
            Assert.Equal(2, ElectricalDb.SymbolCPFactory.GetSymbolCPByPages(new List<int> { d.Page1, d.Page2 }).Count);
            // An empty page list gives an empty result.
            Assert.Empty(ElectricalDb.SymbolCPFactory.GetSymbolCPByPages(new List<int>()));
            // Only the plug's point is listed among plug-type connection points.
            Assert.Equal(new List<int> { pin }, ElectricalDb.SymbolCPFactory.GetPlugTypeSymbolCps());

            // single-wire connection points, asked before and after they are added and deleted
            Assert.False(ElectricalDb.SymbolCPFactory.IsSingleWireCP(pin));
            // Adding a record for the pin makes IsSingleWireCP true, and deleting it by the same
            // cp and project ids makes it false again.
            ElectricalDb.SymbolCPFactory.AddSingleWireCP(new SingalPointCP { cp_id = pin, project_id = d.Project });
            Assert.True(ElectricalDb.SymbolCPFactory.IsSingleWireCP(pin));
            Assert.Equal(pin, ElectricalDb.SymbolCPFactory.GetSingleWireCPByProject(d.Project).Single().cp_id);
            ElectricalDb.SymbolCPFactory.DeleteSingleWireCP(new SingalPointCP { cp_id = pin, project_id = d.Project });
            Assert.False(ElectricalDb.SymbolCPFactory.IsSingleWireCP(pin));
        }
    }
}
