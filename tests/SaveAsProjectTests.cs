/*
 * Checks that SaveAsProject copies a whole drawn project into a new project with the given name
 * and path, and leaves the source unchanged. It also checks that a source id with no project
 * yields 0. Connect initialises and opens a connection from the shared ProjectDatabase settings,
 * and each test closes it when done.
 */
using System;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class SaveAsProjectTests
    {
        private static SaveAsProject Connect()
        {
            SaveAsProject saveAs = new SaveAsProject(true);
            saveAs.InitConnect(ProjectDatabase.User, ProjectDatabase.Password, ProjectDatabase.Server, ProjectDatabase.Name, false);
            Assert.True(saveAs.OpenConnection());
            return saveAs;
        }

        [Fact]
        public void CopyReadsBackUnderItsNewNameAndIdAndTheOriginalIsUnchanged()
        {
            DrawnProject p = DrawnProject.Build();
            string before = DrawnProject.Contents(p.Db, p.ProjectId);
            string name = "Copy " + Guid.NewGuid().ToString("N");
            SaveAsProject saveAs = Connect();
            // A new GUID in the name keeps repeated runs apart. The path holds an apostrophe and
            // must be stored exactly as given.
            int copy = saveAs.SaveAs(p.ProjectId, name, @"C:\Projects\O'Neil", false, false, null);
            Assert.True(saveAs.CloseConnection());

            Assert.True(copy > 0 && copy != p.ProjectId);
            Assert.Equal(name, p.Db.GetTableBySQL2("SELECT name FROM Project WHERE id = " + copy).Rows[0]["name"]);
            Assert.Equal(@"C:\Projects\O'Neil", p.Db.GetTableBySQL2("SELECT prjpath FROM Project WHERE id = " + copy).Rows[0]["prjpath"]);
            // Contents is taken before the copy, so equal text shows that the copy matches and the
            // source was not altered.
            Assert.Equal(before, DrawnProject.Contents(p.Db, copy));
            Assert.Equal(before, DrawnProject.Contents(p.Db, p.ProjectId));
            // No copied symbol may point at a page of another project, including the source
            // project.
            Assert.Equal(0, p.Db.GetTableBySQL2("SELECT s.id FROM Symbol s INNER JOIN Page g ON g.id = s.page_id WHERE s.project_id = " + copy
                + " AND g.project_id <> " + copy).Rows.Count);
        }

        [Fact]
        public void ProjectThatDoesNotExistGivesNoCopy()
        {
            SaveAsProject saveAs = Connect();
            // No project has id int.MaxValue, so SaveAs returns 0 in place of a new id.
            Assert.Equal(0, saveAs.SaveAs(int.MaxValue, "Copy of nothing", "", false, false, null));
            saveAs.CloseConnection();
        }
    }
}
