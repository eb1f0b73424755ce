/*
 * Tests the logical group methods of SqlServerProject on a project that each test opens, with
 * pages from the DataExchangeTests.Drawing helper. A group is found by its UniqueName together
 * with a page id, so the same UniqueName on another page is not the same group. Members lists a
 * group's handles in order by joining LogicalGroupMember to LogicalGroup.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class LogicalGroupTests
    {
        private static IEnumerable<object> Members(SqlServerProject db, string uniqueName, int page)
        {
            return db.GetTableBySQL2("SELECT m.Handle FROM LogicalGroupMember m INNER JOIN LogicalGroup g ON g.id = m.logicalgroup_id"
                + " WHERE g.UniqueName = '" + uniqueName + "' AND g.page_id = " + page + " ORDER BY m.Handle").Rows.Cast<DataRow>().Select(r => r[0]);
        }

        [Fact]
        public void EntitiesAreGroupedRegroupedAndTheGroupDropped()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            int page = drawing.Schematic;

            // The arguments are name, container, unique name, type, member handles and page. The
            // next assertion shows them landing in Name, Container and GroupType, with project_id
            // from the opened project.
            db.CreateLogicalGroup("Motor 1", "M1", "G-1", "Motor", new List<string> { "1F", "3C" }, page);
            DataRow group = db.GetRowBySQL("SELECT Name, GroupType, Container, project_id FROM LogicalGroup WHERE UniqueName = 'G-1' AND page_id = " + page);
            Assert.Equal(new object[] { "Motor 1", "Motor", "M1", projectId }, group.ItemArray);
            Assert.Equal(new object[] { "1F", "3C" }, Members(db, "G-1", page));

            db.AppendEntitiesToLogicalGroup("G-1", page, new List<string> { "4D" });
            // Appending 4D and dropping 1F turns 1F, 3C into 3C, 4D.
            db.DropEntitiesInLogicalGroup("G-1", page, new List<string> { "1F" });
            Assert.Equal(new object[] { "3C", "4D" }, Members(db, "G-1", page));

            db.DropLogicalGroup("G-1", page);
            Assert.Null(db.GetRowBySQL("SELECT id FROM LogicalGroup WHERE UniqueName = 'G-1' AND page_id = " + page));
        }

        [Fact]
        public void EntitiesOfAGroupNotOnThePageAreLeftAlone()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            DataExchangeTests.Drawing drawing = new DataExchangeTests.Drawing(db, projectId);
            db.CreateLogicalGroup("Motor 1", "M1", "G-1", "Motor", new List<string> { "1F" }, drawing.Schematic);

            // The group lives only on the schematic page, so these calls on the single-line page,
            // and an append with a null list, are expected to leave 1F as the only member.
            db.AppendEntitiesToLogicalGroup("G-1", drawing.SingleLine, new List<string> { "2A" });
            db.DropEntitiesInLogicalGroup("G-1", drawing.SingleLine, new List<string> { "1F" });
            db.AppendEntitiesToLogicalGroup("G-1", drawing.Schematic, null);
            db.DropLogicalGroup("G-1", drawing.SingleLine);
            Assert.Equal(new object[] { "1F" }, Members(db, "G-1", drawing.Schematic));
            Assert.Empty(Dialogs.Shown);
        }
    }
}
