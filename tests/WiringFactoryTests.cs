/*
 * Tests the ElectricalDb factories for lines, wire numbers, wire properties, potentials, branches,
 * page branches, forced connections, group indexes and page links against a fresh TwoPages
 * project. Rows are written through the factories, through SqlServerProject row saves or by raw
 * SQL, then read back through the factories. Each test builds its own project and calls
 * ElectricalDb.ClearCache at the start and after some updates and deletes. Many checks depend on
 * the ids the add calls return and on the order in which rows were created.
 */
using System.Collections.Generic;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Bentley.Electrical.Data;
using Bentley.Electrical.Data.Db;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class WiringFactoryTests
    {
        /// <summary>
        /// Action code passed to the SqlServerProject Save* calls to insert a row; those calls
        /// return the new row's id.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add;

        /// <summary>
        /// Builds the factory's LogicalLine object, the counterpart of TwoPages.Line, which builds
        /// a DataRow: a horizontal wire from (10, 20) to (40, 20) on the given page, on the given
        /// potential, which may be null.
        /// </summary>
        private static LogicalLine Line(TwoPages d, int page, int? potential, string handle)
        {
            return new LogicalLine { x1 = 10, y1 = 20, x2 = 40, y2 = 20, page_id = page, potential_id = potential, type = "wire", drawingmode = "IEC", style = "0", handle = handle, layer = "Wires", project_id = d.ProjectId };
        }

        [Fact]
        public void FactoriesReadAndWriteLinesWireNumbersAndWireProperties()
        {
            TwoPages d = new TwoPages();
            ElectricalDb.ClearCache();
            int potential = d.Db.GetNextPotentialID();
            // The two lines are on different pages but share one potential, which is why the
            // by-potential lookups below find two.
            int line1 = ElectricalDb.LogicalLineFactory.AddLogicalLine(Line(d, d.Page1, potential, "1A"));
            int line2 = ElectricalDb.LogicalLineFactory.AddLogicalLine(Line(d, d.Page2, potential, "2A"));
            // The branch is saved through the row API, from A1 to L1 on page 1, on the same
            // potential.
            int branch = d.Db.SaveBranch(d.Branch(d.A1, d.L1, potential, d.Page1), Add);

            Assert.Equal("1A", ElectricalDb.LogicalLineFactory.GetLogicalLineById(line1).handle);
            Assert.Equal(line2, ElectricalDb.LogicalLineFactory.GetLogicalLineByHandle("2A", d.Page2).id);
            Assert.Equal(2, ElectricalDb.LogicalLineFactory.GetLogicalLineByPotential(potential).Count);
            Assert.Equal(2, ElectricalDb.LogicalLineFactory.GetLogicalLineById(new List<int> { line1, line2 }).Count);
            Assert.Single(ElectricalDb.LogicalLineFactory.GetLogicalLineByPage(d.Page1));
            LogicalLine line = ElectricalDb.LogicalLineFactory.GetLogicalLineById(line1);
            // Moves the end point and attaches line1 to the branch; the cache is cleared before
            // the lookup by branch, which then reads the stored x2 of 50.
            line.x2 = 50;
            line.branch_id = branch;
            ElectricalDb.LogicalLineFactory.UpdateLogicalLine(line);
            ElectricalDb.ClearCache();
            Assert.Equal(50, ElectricalDb.LogicalLineFactory.GetLogicalLineByBranch(branch).Single().x2);

            int text1 = d.Db.SaveWireNoText(d.WireNumber(line1, d.Page1, "W1", "T1"), Add);
            int text2 = d.Db.SaveWireNoText(d.WireNumber(line2, d.Page2, "W2", "T2"), Add);
            Assert.Equal("W1", ElectricalDb.WireNoTextFactory.GetWireNoTextById(text1).tag);
            Assert.Equal(2, ElectricalDb.WireNoTextFactory.GetWireNoTextById(new List<int> { text1, text2 }).Count);
            // The lookup by potential returns a single wire number; with this data it is the one
            // on line1.
            Assert.Equal(line1, ElectricalDb.WireNoTextFactory.GetWireNoTextByPotentialId(potential).logicalline_id);
            Assert.Equal(text2, ElectricalDb.WireNoTextFactory.GetWireNoTextByLogicalLine(line2).Single().id);
            Assert.Equal(2, ElectricalDb.WireNoTextFactory.GetWireNoTextByLogicalLine(new List<int> { line1, line2 }).Count);
            WireNoText renamed = ElectricalDb.WireNoTextFactory.GetWireNoTextById(text1);
            renamed.tag = "W'7";
            renamed.branchlabel = "a";
            // The save goes through the potential rather than the single row, and its effect is
            // checked on both rows below.
            ElectricalDb.WireNoTextFactory.SaveWireNoTextForPotential(renamed, branch, potential);
            // Two rows, one per line, now carry the tag W'7, apostrophe included.
            Assert.Equal(2, ElectricalDb.WireNoTextFactory.CountWireTag("W'7"));
            // Ordered by id, only text1 got the branch label; text2's reads back as an empty
            // string.
            Assert.Equal(new[] { "a", "" }, ElectricalDb.WireNoTextFactory.GetWireNoTextByProject(d.ProjectId).OrderBy(t => t.id).Select(t => t.branchlabel));

            int property = TwoPages.Insert("WireProperty", "gauge, color, project_id", "1.5", "BK", d.ProjectId);
            // Parameterized SQL links the inserted property to both lines at once by matching
            // their shared potential.
            ProjectDatabase.Execute("UPDATE LogicalLine SET wireproperty_id = @p0 WHERE potential_id = @p1", "p0", property, "p1", potential);
            Assert.Equal("1.5", ElectricalDb.WirePropertyFactory.GetWirePropertyByLineId(line1).gauge);
            Assert.Equal(property, ElectricalDb.WirePropertyFactory.GetWirePropertyByPotentialId(potential).id);
            // The result holds one entry per line, even though both lines point at the same
            // property.
            Assert.Equal(2, ElectricalDb.WirePropertyFactory.GetWirePropertyByLineId(new List<int> { line1, line2 }).Count);
            // The copy comes back with id 0 and the original's colour, so it is not yet a stored
            // row; giving it the original's id makes the update write the gauge 2.5 into that row.
            WireProperty copy = ElectricalDb.WirePropertyFactory.CopyWireProperty(ElectricalDb.WirePropertyFactory.GetWirePropertyById(property));
            Assert.Equal(new object[] { 0, "BK" }, new object[] { copy.id, copy.color });
            copy.id = property;
            copy.gauge = "2.5";
            ElectricalDb.WirePropertyFactory.UpdateWireProperty(copy);
            Assert.Equal("2.5", ElectricalDb.WirePropertyFactory.GetWirePropertyById(new List<int> { property }).Single().gauge);
            ElectricalDb.WirePropertyFactory.DeleteWireProperty(copy);
            // A null argument is accepted without an exception.
            ElectricalDb.WirePropertyFactory.DeleteWireProperty(null);
            Assert.Empty(ElectricalDb.WirePropertyFactory.GetWirePropertyByProject(d.ProjectId));
            Assert.Null(ElectricalDb.WirePropertyFactory.GetWirePropertyByLineId(line1));

            // line still holds line1's id from the earlier fetch, so this removes line1 and leaves
            // line2 as the project's only line.
            ElectricalDb.LogicalLineFactory.DeleteLogicalLine(line);
            ElectricalDb.ClearCache();
            Assert.Equal(line2, ElectricalDb.LogicalLineFactory.GetLogicalLineByProject(d.ProjectId).Single().id);
        }

        [Fact]
        public void FactoriesReadAndWritePotentialsBranchesForcedConnectionsAndPageLinks()
        {
            TwoPages d = new TwoPages();
            ElectricalDb.ClearCache();
            // A potential id taken from the temp-potential factory is listed among the project's
            // temp potentials straight away.
            int potential = ElectricalDb.TempPotentialFactory.GetNextPotentialID();
            Assert.Contains(potential, ElectricalDb.TempPotentialFactory.GetTempPotentialByProject(d.ProjectId).Select(p => p.id));
            int line1 = d.Db.SaveLogicalLine(d.Line(d.Page1, potential, null, "1A"), Add);
            int line2 = d.Db.SaveLogicalLine(d.Line(d.Page2, potential, null, "2A"), Add);
            d.Db.SaveWireNoText(d.WireNumber(line1, d.Page1, "W2", "T1"), Add);
            d.Db.SaveWireNoText(d.WireNumber(line2, d.Page2, "W2", "T2"), Add);

            // The project has one potential, and its WireNoTexts holds a single W2 entry even
            // though two wire number rows carry that tag.
            Assert.Equal("W2", ElectricalDb.PotentialFactory.GetPotentialsByProject(d.ProjectId).Single().WireNoTexts.Single().tag);
            Assert.Equal(potential, ElectricalDb.PotentialFactory.GetNamedPotentialsByProject(d.ProjectId).Single().id);
            // location_id comes from the locationid that TwoPages.WireNumber sets to the cabinet.
            Assert.Equal(d.Cabinet, ElectricalDb.PotentialFactory.GetPotentialById(potential).WireNoTexts.Single().location_id);
            Assert.Null(ElectricalDb.PotentialFactory.GetPotentialById(-1));

            // The second branch is forced and has neither potential nor page, so the lookup by
            // potential finds only the first.
            ElectricalDb.BranchFactory.AddBranch(new Branch { cp1_id = d.A1, cp2_id = d.L1, potential_id = potential, page_id = d.Page1, project_id = d.ProjectId });
            ElectricalDb.BranchFactory.AddBranch(new Branch { cp1_id = d.A2, cp2_id = d.X2, isforce = 1, project_id = d.ProjectId });
            Branch linked = ElectricalDb.BranchFactory.GetBranchByPotential(potential).Single();
            // The SQL ties line1 to that branch; line2 gets no branch, so the lookup by wire id
            // returns null for it.
            ProjectDatabase.Execute("UPDATE LogicalLine SET branch_id = @p0 WHERE id = @p1", "p0", linked.id, "p1", line1);
            Assert.Equal(2, ElectricalDb.BranchFactory.GetBranchByProject(d.ProjectId).Count);
            Assert.Equal(d.L1, ElectricalDb.BranchFactory.GetBranchById(linked.id).cp2_id);
            Assert.Equal(linked.id, ElectricalDb.BranchFactory.GetBranchByWireId(line1).id);
            Assert.Null(ElectricalDb.BranchFactory.GetBranchByWireId(line2));
            Assert.Single(ElectricalDb.BranchFactory.GetBranchInPotentialByBranch(linked.id));
            // Changes group_index and clears isforce, then deletes the project's last branch; the
            // later Single check with group_index 4 shows that the forced branch was the one
            // removed.
            linked.group_index = 4;
            linked.isforce = null;
            ElectricalDb.BranchFactory.UpdateBranch(linked);
            ElectricalDb.BranchFactory.DeleteBranch(ElectricalDb.BranchFactory.GetBranchByProject(d.ProjectId).Last());
            ElectricalDb.ClearCache();
            Assert.Equal(4, ElectricalDb.BranchFactory.GetBranchByProject(d.ProjectId).Single().group_index);

            // The page branch is added without a page, and the update sets page 1. The lookup by
            // page 1 then finds only this one, not the second page branch, which the row API saves
            // with only its end points.
            PageBranch pageBranch = new PageBranch { PagePotential_id = 7, cp1_id = d.A1, cp2_id = d.L1, project_id = d.ProjectId };
            pageBranch.id = ElectricalDb.PageBranchFactory.AddPageBranch(pageBranch);
            pageBranch.page_id = d.Page1;
            ElectricalDb.PageBranchFactory.UpdatePageBranch(pageBranch);
            d.Db.SavePageBranch(ProjectStructureTests.NewRow(d.Db, ECTTYPE_ENUM.PageBranch, "cp1id", d.A2, "cp2id", d.X2), Add);
            Assert.Equal(2, ElectricalDb.PageBranchFactory.GetPageBranchByProject(d.ProjectId).Count);
            Assert.Equal(pageBranch.id, ElectricalDb.PageBranchFactory.GetPageBranchByPage(d.Page1).Single().id);
            ElectricalDb.PageBranchFactory.DeletePageBranch(pageBranch);

            int forced = TwoPages.Insert("ForceConnection", "cp1_id, cp2_id, line_id, project_id", d.A2, d.X2, line1, d.ProjectId);
            // The row was inserted as A2 to X2, yet the check passes the ends in the other order
            // and still finds it.
            Assert.True(ElectricalDb.ForceConnectionFactory.IsForceConnection(d.X2, d.A2));
            Assert.Equal(1, ElectricalDb.ForceConnectionFactory.ForceConnectionCount());
            // After fetching by the ends and deleting, the count is zero and no row with that id
            // is left.
            ElectricalDb.ForceConnectionFactory.DeleteForceConnection(ElectricalDb.ForceConnectionFactory.GetForceConnection(d.A2, d.X2));
            Assert.Equal(0, ElectricalDb.ForceConnectionFactory.ForceConnectionCount());
            Assert.Null(d.Db.GetObjectBySQL("SELECT id FROM ForceConnection WHERE id = " + forced));

            IPotentialGroupIndexFactory groups = ElectricalDb.PotentialGroupIndexFactory;
            // Two group index rows start from A1 and two parent-child rows from L1. The true and
            // false flags read back as IsRacewayResult 1 and 0, and movetype keeps 1 and 0.
            groups.AddForceConnectionGroupIndex(d.A1, d.L1, true, d.ProjectId);
            groups.AddForceConnectionGroupIndex(d.A1, d.A2, false, d.ProjectId);
            groups.AddParentChild(d.L1, d.L2, 1, d.ProjectId);
            groups.AddParentChild(d.L1, d.X1, 0, d.ProjectId);
            Assert.Equal(new[] { 1, 0 }, groups.GetForceConnectionGroupIndexForProject(d.ProjectId).Select(g => g.IsRacewayResult));
            Assert.Equal(new int?[] { 1, 0 }, groups.GetParentChildForProject(d.ProjectId).Select(p => p.movetype));
            // Deleting by a node pair removes one row of each kind. Deleting by the single node
            // then removes the rest that involve it, which leaves Parent_Child empty for the
            // project.
            groups.DeleteForceConnectionGroupIndex(d.A1, d.A2);
            groups.DeleteParentChild(d.L1, d.X1);
            Assert.Single(d.Db.GetTableBySQL2("SELECT id FROM ForceConnection_GroupIndex WHERE project_id = " + d.ProjectId).Rows);
            groups.DeleteForceConnectionGroupIndex(d.A1);
            groups.DeleteParentChild(d.L1);
            Assert.Empty(d.Db.GetTableBySQL2("SELECT node1_id FROM Parent_Child WHERE project_id = " + d.ProjectId).Rows);

            // The link for L2 is saved before the one for L1, yet the project list comes back as
            // L1 then L2. So First() is L1's link, which the last check reads back through the row
            // API.
            d.Db.SavePageLink(d.PageLink(d.L2, d.LinkSymbol2, d.L1, d.Page2, "1"), Add);
            d.Db.SavePageLink(d.PageLink(d.L1, d.LinkSymbol1, d.L2, d.Page1, "1"), Add);
            PageLink link = ElectricalDb.PageLinkFactory.GetPageLinkByProject(d.ProjectId).First();
            Assert.Equal(new[] { d.L1, d.L2 }, ElectricalDb.PageLinkFactory.GetPageLinkByProject(d.ProjectId).Select(l => l.symbolcp_id));
            link.group_name = "2";
            ElectricalDb.PageLinkFactory.UpdatePageLink(link);
            Assert.Equal("2", d.Db.GetPageLinkBySymbolCPid(d.L1)["group_name"]);
        }
    }
}
