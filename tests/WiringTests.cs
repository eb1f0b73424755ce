/*
 * Builds a two-page sample project with TwoPages, then checks the SqlServerProject row API by
 * saving rows with Add, Update or Delete action codes and reading them back by id, handle, page,
 * potential, branch or device. TwoPages writes installation, location, drawing set, pages,
 * devices, symbols and connection points, each from ids returned by earlier writes. Its row
 * builders give the tests ready DataRows with the project's ids filled in. Most expected counts
 * follow from which rows share a potential, a page or a device.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using BRISATIX.ECAD.API.BasicType;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// A new project with two pages of symbols and connection points, written as the drawing
    /// side leaves them: page 1 holds the relay coil K1 (A1, A2), the cable -W1 and the wire link
    /// X9 (link L1); page 2 holds the lamp H1 (X1, X2) and the wire link X9 (link L2).
    /// </summary>
    internal sealed class TwoPages
    {
        public readonly SqlServerProject Db;
        public readonly int ProjectId, Plant, Cabinet, Page1, Page2;
        /// <summary>
        /// Lamp and Link are parent-device ids, LinkDevice is the device both X9 symbols share, and
        /// LinkSymbol1 and LinkSymbol2 are the symbol ids on pages 1 and 2.
        /// </summary>
        public readonly int Lamp, Link, LinkDevice, Cable, LinkSymbol1, LinkSymbol2;
        /// <summary>
        /// Connection point ids are A1 and A2 on the coil, X1 and X2 on the lamp, and L1 and L2 on
        /// the two link symbols; LinkPotential is a potential id set aside for the page links.
        /// </summary>
        public readonly int A1, A2, X1, X2, L1, L2, LinkPotential;

        public TwoPages()
        {
            // Each save after the first uses ids returned earlier (the location takes the plant,
            // the pages take plant, cabinet and drawing set), so this order is required.
            Db = ProjectDatabase.Open(out ProjectId);
            Plant = Db.SaveInstallation(NewRow(Db, ECTTYPE_ENUM.Installation, "name", "PLANT"), (int)OperatorDB.Action.Add);
            Cabinet = Db.SaveLocation(NewRow(Db, ECTTYPE_ENUM.Location, "name", "CAB1", "installationid", Plant), (int)OperatorDB.Action.Add);
            int set = Db.SaveDrawingSet(NewRow(Db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), (int)OperatorDB.Action.Add);
            Page1 = AddPage(Db, "1", Plant, Cabinet, set);
            Page2 = AddPage(Db, "2", Plant, Cabinet, set);

            int coil = AddSymbol(Page1, "K1", "coil", out _, out _);
            A1 = Insert("SymbolCP", "name, symbol_id, project_id", "A1", coil, ProjectId);
            A2 = Insert("SymbolCP", "name, symbol_id, project_id", "A2", coil, ProjectId);
            // Lamp keeps the lamp's parent device, which a later test passes to
            // DeleteBranchByParentDeviceID.
            int lamp = AddSymbol(Page2, "H1", "lamp", out Lamp, out _);
            X1 = Insert("SymbolCP", "name, symbol_id, project_id", "X1", lamp, ProjectId);
            X2 = Insert("SymbolCP", "name, symbol_id, project_id", "X2", lamp, ProjectId);
            Cable = AddSymbol(Page1, "-W1", "cable", out _, out _);
            LinkSymbol1 = AddSymbol(Page1, "X9", "wirelink", out Link, out LinkDevice);
            L1 = Insert("SymbolCP", "name, symbol_id, project_id", "L", LinkSymbol1, ProjectId);
            // The page 2 link symbol is inserted directly onto the same device as the page 1 one,
            // so both link symbols fall under one parent device; both of their connection points
            // are named L.
            LinkSymbol2 = Insert("Symbol", "name, type, handle, page_id, device_id, project_id", "X9", "wirelink", "X9:2", Page2, LinkDevice, ProjectId);
            L2 = Insert("SymbolCP", "name, symbol_id, project_id", "L", LinkSymbol2, ProjectId);
            LinkPotential = Db.GetNextPotentialID();
        }

        /// <summary>
        /// Creates the parent device, then the device under it, then the symbol on the page, each
        /// row referring to the one before; the symbol's handle is the tag plus :1.
        /// </summary>
        private int AddSymbol(int page, string tag, string type, out int parentDevice, out int device)
        {
            parentDevice = Insert("ParentDevice", "name, installation_id, location_id, project_id", tag, Plant, Cabinet, ProjectId);
            device = Insert("Device", "name, parent_device_id, type, project_id", tag, parentDevice, type, ProjectId);
            return Insert("Symbol", "name, type, handle, page_id, device_id, project_id", tag, type, tag + ":1", page, device, ProjectId);
        }

        /// <summary>
        /// Builds one flat name, value, name, value array for ProjectDatabase.Insert, whose result
        /// is used as the new row's id. For example, "name, symbol_id, project_id" with A1, coil
        /// and ProjectId gives name, A1, symbol_id, coil, project_id, ProjectId. Zip stops at the
        /// shorter list, so any surplus columns or values are dropped.
        /// </summary>
        public static int Insert(string table, string columns, params object[] values)
        {
            return ProjectDatabase.Insert(table, columns.Split(',').Zip(values, (column, value) => new[] { column.Trim(), value }).SelectMany(pair => pair).ToArray());
        }

        /// <summary>
        /// Has the same geometry as the factory test's line builder; cable defaults to null, so
        /// only lines given d.Cable carry a cable.
        /// </summary>
        public DataRow Line(int page, int? potential, int? branch, string handle, object cable = null)
        {
            return NewRow(Db, ECTTYPE_ENUM.LogicalLine, "x1", 10.0, "y1", 20.0, "x2", 40.0, "y2", 20.0, "pageid", page, "potentialid", potential, "branchid", branch,
                "cableid", cable, "type", "wire", "drawingmode", "IEC", "style", "0", "color", 3, "handle", handle, "bias", 0, "layer", "Wires");
        }

        /// <summary>
        /// handle2 is the handle plus b, so text2, saved with handle T2, is found by T2b; every
        /// wire number is placed in the plant and cabinet.
        /// </summary>
        public DataRow WireNumber(int line, int page, string tag, string handle)
        {
            return NewRow(Db, ECTTYPE_ENUM.WireNoText, "name", "WIRENO", "ismanual", 0, "tag", tag, "installationid", Plant, "locationid", Cabinet, "pageid", page,
                "handle", handle, "handle2", handle + "b", "logicallineid", line, "gauge", "1.5");
        }

        /// <summary>
        /// Every page link shares the link device, its parent device and LinkPotential, so lookups
        /// by potential or parent device see all links; type starts at 1.
        /// </summary>
        public DataRow PageLink(int cp, int symbol, int target, int page, string group)
        {
            return NewRow(Db, ECTTYPE_ENUM.PageLink, "symbolcpid", cp, "symbolid", symbol, "deviceid", LinkDevice, "parentdeviceid", Link, "type", 1,
                "group_name", group, "targetcpid", target, "pagepotentialid", LinkPotential, "pageid", page, "projectid", ProjectId);
        }

        public DataRow Branch(int cp1, int cp2, int? potential, int page)
        {
            return NewRow(Db, ECTTYPE_ENUM.Branch, "group_index", 1, "potentialid", potential, "cp1id", cp1, "cp2id", cp2, "isforce", 0, "pageid", page);
        }
    }

    public class WiringTests
    {
        /// <summary>
        /// Rows for Update and Delete are matched to stored rows; Delete rows here carry only the
        /// id column, or for page links only the link's own fields.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        [Fact]
        public void LinesWireNumbersCablesAndPageLinksAreSavedReadAndDeleted()
        {
            TwoPages d = new TwoPages();
            SqlServerProject db = d.Db;
            int potential = db.GetNextPotentialID();
            int line1 = db.SaveLogicalLine(d.Line(d.Page1, potential, null, "1A", d.Cable), Add);
            int line2 = db.SaveLogicalLine(d.Line(d.Page2, potential, null, "2A"), Add);
            int text1 = db.SaveWireNoText(d.WireNumber(line1, d.Page1, "W10", "T1"), Add);
            int text2 = db.SaveWireNoText(d.WireNumber(line2, d.Page2, "W2", "T2"), Add);

            // W2 comes before W10 although W10 was saved first, and the first info row reports
            // page 2, where W2 sits.
            Assert.Equal(new object[] { "W2", "W10" }, db.GetWireNoText().Rows.Cast<DataRow>().Select(r => r["tag"]));
            Assert.Equal("2", db.GetWireNoTextInfo().Rows[0]["page"]);
            Assert.Equal("W10", db.GetWireNoTextById(text1)["tag"]);
            Assert.Equal(text1, Convert.ToInt32(db.GetOneWireNoTextByLineId(line1)["id"]));
            Assert.Single(db.GetAllWireNoTextByLineId(line1).Rows);
            // Potential mode widens the lookup to both wire numbers on the potential; branch mode
            // keeps only line1's own.
            Assert.Equal(2, db.GetAllWireNoTextByLineId(line1, PotentialBranchMode.PotentialMode).Rows.Count);
            Assert.Single(db.GetAllWireNoTextByLineId(line1, PotentialBranchMode.BranchMode).Rows);
            Assert.Equal(text2, Convert.ToInt32(db.GetWireNoTextByHandle("T2b", d.Page2)["id"]));
            Assert.Single(db.GetWireNoTextFromPage(d.Page1).Rows);
            // With prefix W the tags come back as W2 then W10, numeric order, where a plain string
            // order would put W10 first.
            Assert.Equal(new object[] { "W2", "W10" }, db.GetSortedWireNoTag("W", "IEC", true).Rows.Cast<DataRow>().Select(r => r["tag"]));

            DataRow text = db.GetWireNoTextById(text1);
            text["tag"] = "W11";
            db.SaveWireNoText(text, Update);
            Assert.Equal("W11", db.GetWireNoTextById(text1)["tag"]);

            // line2 has no cable of its own; it reaches line1's -W1 through the shared potential,
            // but finds none by branch.
            Assert.Equal("-W1", db.GetCableFromLine(line2, PotentialBranchMode.PotentialMode)["name"]);
            Assert.Null(db.GetCableFromLine(line2, PotentialBranchMode.BranchMode));

            db.SavePageLink(d.PageLink(d.L1, d.LinkSymbol1, d.L2, d.Page1, "1"), Add);
            db.SavePageLink(d.PageLink(d.L2, d.LinkSymbol2, d.L1, d.Page2, "1"), Add);
            // Every lookup that goes by potential or parent device counts both links, while the
            // lookup by symbol finds only the page 1 link.
            Assert.Equal(2, db.GetPageLink().Rows.Count);
            Assert.Single(db.GetPageLinkBySymbolid(d.LinkSymbol1).Rows);
            Assert.Equal(2, db.GetPageLinkByPotential(d.LinkPotential).Rows.Count);
            Assert.Equal(2, db.GetPageLinkByParentDevice(d.Link).Rows.Count);
            Assert.Equal(d.L1, Convert.ToInt32(db.GetPageLinkBySymbolCPid(d.L2)["targetcpid"]));
            Assert.Equal(2, db.GetWireLinkUsage(d.Link).Rows.Count);
            Assert.Equal(2, db.GetRW_Page().Rows.Count);
            Assert.Equal(2, db.GetRW_Way(d.Page1, d.Page2).Rows.Count);
            // The update row has no id, yet it moves L2's link to group 2 and leaves L1's in group
            // 1.
            db.SavePageLink(d.PageLink(d.L2, d.LinkSymbol2, d.L1, d.Page2, "2"), Update);
            Assert.Equal(new object[] { "1", "2" }, db.GetPageLinkIndex(d.Link).Rows.Cast<DataRow>().Select(r => r["group_name"]));

            // the links become a pair; a second run finds the session table and empties it
            XmlDocument usage = new XmlDocument();
            // Both link symbol ids sit under one Pair with index 5; afterwards each link has type
            // 0 and group_name 5.
            usage.LoadXml("<Links><Pair Index=\"5\"><WireLink ID=\"" + d.LinkSymbol1 + "\" /><WireLink ID=\"" + d.LinkSymbol2 + "\" /></Pair></Links>");
            db.UpdateForceWireLinkUsage(usage);
            db.UpdateForceWireLinkUsage(usage);
            Assert.All(db.GetPageLink().Rows.Cast<DataRow>(), r => Assert.Equal(new object[] { 0, "5" }, new[] { r["type"], r["group_name"] }));

            // With line1 deleted its wire number no longer shows either, so GetWireNoText is empty
            // and line2 is the project's last line.
            db.SavePageLink(d.PageLink(d.L2, d.LinkSymbol2, d.L1, d.Page2, "5"), Delete);
            db.SaveWireNoText(NewRow(db, ECTTYPE_ENUM.WireNoText, "id", text2), Delete);
            db.SaveLogicalLine(NewRow(db, ECTTYPE_ENUM.LogicalLine, "id", line1), Delete);
            Assert.Single(db.GetPageLink().Rows);
            Assert.Empty(db.GetWireNoText().Rows);
            Assert.Equal(line2, Convert.ToInt32(db.GetObjectBySQL("SELECT id FROM LogicalLine WHERE project_id = " + d.ProjectId)));
        }

        [Fact]
        public void PotentialsBranchesAndPageBranchesAreSavedReadAndDeleted()
        {
            TwoPages d = new TwoPages();
            SqlServerProject db = d.Db;
            int potential = db.GetNextPotentialID();
            Assert.True(potential > 0);
            // Each call hands out a new potential id.
            Assert.NotEqual(potential, db.GetNextPotentialID());

            // coilToLink lies on page 1 and linkToLamp on page 2, both on the potential. across
            // joins A2 on page 1 to X2 on page 2 and has no potential, so it is the only branch
            // GetRW_Branch finds between the pages.
            int coilToLink = db.SaveBranch(d.Branch(d.A1, d.L1, potential, d.Page1), Add);
            int linkToLamp = db.SaveBranch(d.Branch(d.L2, d.X1, potential, d.Page2), Add);
            int across = db.SaveBranch(d.Branch(d.A2, d.X2, null, d.Page1), Add);
            // The line belongs to coilToLink and carries the cable, which is how the branch
            // reaches its cable and the line reaches its branch.
            int line = db.SaveLogicalLine(d.Line(d.Page1, potential, coilToLink, "1A", d.Cable), Add);

            Assert.Equal(3, db.GetBranch().Rows.Count);
            Assert.Equal(2, db.GetBranchByPotential(potential).Rows.Count);
            Assert.Equal(d.L1, Convert.ToInt32(db.GetBranchById(coilToLink)["cp2id"]));
            Assert.Equal(linkToLamp, Convert.ToInt32(db.GetBranchBycpid(d.X1).Rows.Cast<DataRow>().Single()["id"]));
            Assert.Equal(coilToLink, Convert.ToInt32(db.GetBranchByLogicalLineId(line)["id"]));
            Assert.Equal("-W1", db.GetCableFromBranch(coilToLink)["name"]);
            Assert.Equal(across, Convert.ToInt32(db.GetRW_Branch(d.Page2, d.Page1).Rows.Cast<DataRow>().Single()["id"]));

            // the wire number and wire property of a branch come from its potential when it has none
            db.SaveWireNoText(d.WireNumber(line, d.Page1, "W5", "T5"), Add);
            // linkToLamp has no line, so it gets W5 and 0.75 only in potential mode, through the
            // coilToLink line; branch mode returns null.
            ProjectDatabase.Execute("UPDATE LogicalLine SET wireproperty_id = @p0 WHERE id = @p1", "p0", TwoPages.Insert("WireProperty", "gauge, project_id", "0.75", d.ProjectId), "p1", line);
            Assert.Equal("W5", db.GetWireNoFromBranch(linkToLamp, PotentialBranchMode.PotentialMode)["tag"]);
            Assert.Null(db.GetWireNoFromBranch(linkToLamp, PotentialBranchMode.BranchMode));
            Assert.Equal("0.75", db.GetFullWirePropertyFromBranch(linkToLamp, PotentialBranchMode.PotentialMode)["gauge"]);
            Assert.Null(db.GetFullWirePropertyFromBranch(linkToLamp, PotentialBranchMode.BranchMode));

            DataRow branch = db.GetBranchById(coilToLink);
            branch["group_index"] = 2;
            db.SaveBranch(branch, Update);
            Assert.Equal(2, Convert.ToInt32(db.GetBranchById(coilToLink)["group_index"]));

            int pageBranch = db.SavePageBranch(NewRow(db, ECTTYPE_ENUM.PageBranch, "pagepotentialid", 7, "pageid", d.Page1, "cp1id", d.A1, "cp2id", d.L1, "group_index", 1, "isforce", 0), Add);
            // The update rewrites the page branch with pagepotentialid 8 and isforce 1, and the
            // query checks both at once.
            db.SavePageBranch(NewRow(db, ECTTYPE_ENUM.PageBranch, "id", pageBranch, "pagepotentialid", 8, "pageid", d.Page1, "cp1id", d.A1, "cp2id", d.L1, "group_index", 1, "isforce", 1), Update);
            Assert.Equal(8, Convert.ToInt32(db.GetObjectBySQL("SELECT PagePotential_id FROM PageBranch WHERE isforce = 1 AND id = " + pageBranch)));
            db.SavePageBranch(NewRow(db, ECTTYPE_ENUM.PageBranch, "id", pageBranch), Delete);
            Assert.Null(db.GetObjectBySQL("SELECT id FROM PageBranch WHERE id = " + pageBranch));

            // This removes linkToLamp and across, the branches touching the lamp's X1 or X2, and
            // leaves coilToLink; after that branch is deleted, the line no longer resolves to a
            // branch.
            db.DeleteBranchByParentDeviceID(d.Lamp);
            Assert.Equal(coilToLink, Convert.ToInt32(db.GetBranch().Rows.Cast<DataRow>().Single()["id"]));
            db.SaveBranch(NewRow(db, ECTTYPE_ENUM.Branch, "id", coilToLink), Delete);
            Assert.Null(db.GetBranchById(coilToLink));
            Assert.Null(db.GetBranchByLogicalLineId(line));
        }

        [Fact]
        public void ConnectionPointsOfAFamilyRoleComeWithTheOthersOfTheirPotentialGroup()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // In motor.alt.1, U1 and T1 are in potential group 1 and V1 in group 2; B1 is also in
            // group 1 but belongs to brake.alt.1, so the lookup for U1 returns only U1 and T1.
            db.SaveDevInfo(NewRow(db, ECTTYPE_ENUM.DevInfo, "devfamily", "Motor3Ph", "devsymname", "MOTOR", "datemodify", "2026-12-01", "fileid", 1,
                "devfamilyxml", "<deviceFamily><symbolRef name=\"motor\"><choice name=\"motor.alt.1\"><xcp name=\"U1\" potgrp=\"1\" /><xcp name=\"V1\" potgrp=\"2\" />"
                + "<xcp name=\"T1\" potgrp=\"1\" /></choice></symbolRef><symbolRef name=\"brake\"><choice name=\"brake.alt.1\"><xcp name=\"B1\" potgrp=\"1\" /></choice></symbolRef></deviceFamily>"), Add);

            Assert.Equal(new object[] { "U1", "T1" }, db.GetSamePotentialGroupByDev("Motor3Ph", "motor.alt.1", "U1").Rows.Cast<DataRow>().Select(r => r["cpname"]));
            // An unknown family yields no rows.
            Assert.Empty(db.GetSamePotentialGroupByDev("Pump", "motor.alt.1", "U1").Rows);
        }

        [Fact]
        public void LinesSavedAsATableKeepTheirPotentialAndBranch()
        {
            TwoPages d = new TwoPages();
            SqlServerProject db = d.Db;
            int potential = db.GetNextPotentialID();
            int branch = db.SaveBranch(d.Branch(d.A1, d.L1, potential, d.Page1), Add);
            DataTable lines = db.CreateDataTable(ECTTYPE_ENUM.LogicalLine);
            // ItemArray copies a row built for the same row type into the table; after the Add the
            // table row holds the new id.
            lines.Rows.Add(d.Line(d.Page1, potential, branch, "1A").ItemArray);
            db.SaveLogicalLineTable(lines, Add);
            int line = Convert.ToInt32(lines.Rows[0]["id"]);

            // the table form sends the end points instead of potential, branch and type
            lines.Rows[0]["x2"] = 80.0;
            // The end points given are A1 and L1, those of the branch. After the update x2 is 80,
            // potential and branch are unchanged and type reads as DBNull.
            lines.Rows[0]["cp1id"] = d.A1;
            lines.Rows[0]["cp2id"] = d.L1;
            db.SaveLogicalLineTable(lines, Update);
            DataRow saved = db.GetRowBySQL("SELECT x2, potential_id, branch_id, type FROM LogicalLine WHERE id = " + line);
            Assert.Equal(new object[] { 80.0, potential, branch, DBNull.Value }, saved.ItemArray);

            // A single-row update with a new potential and a null branch changes the potential,
            // keeps the stored branch and sets type back to wire.
            DataRow moved = d.Line(d.Page1, db.GetNextPotentialID(), null, "1A");
            moved["id"] = line;
            db.SaveLogicalLine(moved, Update);
            saved = db.GetRowBySQL("SELECT potential_id, branch_id, type FROM LogicalLine WHERE id = " + line);
            Assert.Equal(new object[] { moved["potentialid"], branch, "wire" }, saved.ItemArray);

            db.SaveLogicalLineTable(lines, Delete);
            Assert.Null(db.GetRowBySQL("SELECT id FROM LogicalLine WHERE id = " + line));
        }

        [Fact]
        public void ForcedLinkUsageWithABadLinkIdIsRolledBack()
        {
            TwoPages d = new TwoPages();
            SqlServerProject db = d.Db;
            db.SavePageLink(d.PageLink(d.L1, d.LinkSymbol1, d.L2, d.Page1, "1"), Add);
            XmlDocument usage = new XmlDocument();
            // The second WireLink's ID is the text L2 rather than a number, so the call throws
            // SqlException. The L1 link then keeps type 1 and group 1, as before the call.
            usage.LoadXml("<Links><Star Index=\"3\"><WireLink ID=\"" + d.LinkSymbol1 + "\" Primary=\"true\" /><WireLink ID=\"L2\" Primary=\"false\" /></Star></Links>");

            Assert.Throws<SqlException>(() => db.UpdateForceWireLinkUsage(usage));
            DataRow link = db.GetPageLinkBySymbolCPid(d.L1);
            Assert.Equal(new object[] { 1, "1" }, new[] { link["type"], link["group_name"] });
        }
    }
}
