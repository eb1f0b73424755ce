/*
 * Exercises the project-revision and page-revision tables of the SQL Server project store: adding,
 * listing, marking the current revision, updating, querying by page, project revision number and
 * modify type, and deleting. ProjectRevision and PageRevision fill new rows, positionally, into
 * the table read for id -1. The Save methods take those rows with the Add, Update or Delete action
 * codes and return ids that the tests use for later lookups. Each test opens its own project
 * through ProjectDatabase.Open.
 */
using System;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.ProjectStructureTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class RevisionTests
    {
        /// <summary>
        /// The Save methods take an int action, so the enum members are cast once here.
        /// </summary>
        private const int Add = (int)OperatorDB.Action.Add, Update = (int)OperatorDB.Action.Update, Delete = (int)OperatorDB.Action.Delete;

        private static DataRow ProjectRevision(SqlServerProject db, int projectId, string revno, int iscurrent)
        {
            // The table read for project -1 supplies the columns for a new row. Rows.Add fills
            // them in column order: the leading 0 goes in the id column, and the last two values
            // are the iscurrent flag and the project id.
            DataTable table = db.GetRevProject(-1);
            return table.Rows.Add(0, revno, "tester", "checker", DateTime.Today, DateTime.Today, null, "Rev " + revno, "", 0, "rev" + revno + ".zip", iscurrent, projectId);
        }

        private static DataRow PageRevision(SqlServerProject db, int projectId, string revno, string prjrevno, string modifytype, int page)
        {
            DataTable table = db.GetRevPage(-1);
            // The page id fills two columns. prjrevno holds the project revision number, which is
            // what GetRevPageByrevproject matches later.
            return table.Rows.Add(0, revno, "tester", DateTime.Today, DateTime.Today, "Page rev " + revno, "", modifytype, prjrevno, page, page, 0, projectId);
        }

        [Fact]
        public void RevisionsOfTheProjectAndItsPagesAreAddedReadChangedAndDeleted()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int set = db.SaveDrawingSet(NewRow(db, ECTTYPE_ENUM.DrawingSet, "name", "Schematics", "serialno", 1), Add);
            // Two pages in one drawing set give the page revisions something to point at.
            int first = AddPage(db, "1", null, null, set), second = AddPage(db, "2", null, null, set);

            int a = db.SaveRevProject(ProjectRevision(db, projectId, "A", 1), Add);
            int b = db.SaveRevProject(ProjectRevision(db, projectId, "B", 0), Add);
            // The revisions come back in insertion order, A then B.
            Assert.Equal(new object[] { "A", "B" }, db.GetRevProject(projectId).Rows.Cast<DataRow>().Select(r => r["revno"]));
            // A was saved with iscurrent 1 and B with 0, so A is current at first.
            Assert.Equal(a, Convert.ToInt32(db.GetCurrentRevProject(projectId)["id"]));

            DataRow revision = db.GetRevProjectByid(b);
            // A keeps its own flag, yet after B is updated with iscurrent 1, GetCurrentRevProject
            // returns B.
            revision["iscurrent"] = 1;
            revision["longdesc"] = "Released";
            db.SaveRevProject(revision, Update);
            Assert.Equal(b, Convert.ToInt32(db.GetCurrentRevProject(projectId)["id"]));
            Assert.Equal("Released", db.GetRevProjectByid(b)["longdesc"]);

            int added = db.SaveRevPage(PageRevision(db, projectId, "1", "A", "Added", first), Add);
            db.SaveRevPage(PageRevision(db, projectId, "1", "B", "Added", second), Add);
            int changed = db.SaveRevPage(PageRevision(db, projectId, "2", "B", "Modified", first), Add);
            Assert.Equal(3, db.GetRevPage(projectId).Rows.Count);
            // Page 1 has two revisions: Added under A and Modified under B.
            Assert.Equal(2, db.GetRevPageBypageid(first).Rows.Count);
            // Project revision B covers the Added revision of page 2 and the Modified revision of
            // page 1.
            Assert.Equal(2, db.GetRevPageByrevproject("B").Rows.Count);
            Assert.Equal(changed, Convert.ToInt32(db.GetRevPageBytype("Modified").Rows.Cast<DataRow>().Single()["id"]));

            DataRow pageRevision = db.GetRevPageByid(added);
            pageRevision["shortdesc"] = "First issue";
            db.SaveRevPage(pageRevision, Update);
            Assert.Equal("First issue", db.GetRevPageByid(added)["shortdesc"]);

            // The row read back for the update is reused for the delete. After that delete and the
            // delete of A, the id lookups return null and only B is left.
            db.SaveRevPage(pageRevision, Delete);
            db.SaveRevProject(db.GetRevProjectByid(a), Delete);
            Assert.Null(db.GetRevPageByid(added));
            Assert.Null(db.GetRevProjectByid(a));
            Assert.Single(db.GetRevProject(projectId).Rows);
        }

        [Fact]
        public void ChangingTheNumberOfARevisionChangesThatRevisionOnly()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            int a = db.SaveRevProject(ProjectRevision(db, projectId, "A", 0), Add);
            int b = db.SaveRevProject(ProjectRevision(db, projectId, "B", 0), Add);

            DataRow revision = db.GetRevProjectByid(a);
            revision["revno"] = "A1";
            db.SaveRevProject(revision, Update);
            Assert.Equal(new object[] { "A1", "B" }, db.GetRevProject(projectId).Rows.Cast<DataRow>().Select(r => r["revno"]));
            Assert.Equal(b, Convert.ToInt32(db.GetRevProject(projectId).Rows[1]["id"]));
        }

        [Fact]
        public void ProjectWithoutRevisionsHasNoCurrentOne()
        {
            int projectId;
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // With no revisions, the lookups return null or an empty table, and Dialogs.Shown
            // stays empty because nothing was shown to the user.
            Assert.Null(db.GetCurrentRevProject(projectId));
            Assert.Null(db.GetRevPageByid(-1));
            Assert.Empty(db.GetRevPageBytype("Added").Rows);
            Assert.Empty(Dialogs.Shown);
        }
    }
}
