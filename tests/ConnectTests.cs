/*
 * Checks how the project database connection opens, reports its identity and refuses a mismatched
 * database. Each test takes a fresh connection from ProjectDatabase and changes one stored
 * property, either the product name or the version. A finally block restores that property so
 * later tests can open the database again. Refusals show in the result of OpenConnection and in
 * the texts collected in Dialogs.Shown.
 */
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void OpensTheProjectDatabaseOfThisProductAndVersionAndClosesIt()
        {
            SqlServerProject db = ProjectDatabase.Connect();
            Assert.True(db.validate());
            Assert.True(db.OpenConnection(0));
            Assert.Equal(DBDevice.DatabaseVersion, db.GetDBVersion());
            Assert.Equal(BaseUtility.ApplicationConfiguration.ShortProductName, db.GetShortProductName());

            string server = "", name = "", user = "";
            bool integrated = true;
            // The ref values start with non-matching defaults, integrated in particular starting
            // as true, so the asserts prove GetCurrentDBInfo overwrote them with a SQL login.
            Assert.True(SqlServerProject.GetCurrentDBInfo(ref server, ref name, ref user, ref integrated));
            Assert.Equal(ProjectDatabase.Name, name);
            Assert.False(integrated);

            // Starts false so the assert below proves the call set it to true for a database of
            // the matching version.
            bool checkVersion = false;
            Assert.True(SqlServerProject.CheckSqlConnection(ProjectDatabase.Server, ProjectDatabase.Name, ProjectDatabase.User, ProjectDatabase.Password, false, ref checkVersion));
            Assert.True(checkVersion);
            Assert.True(db.CloseConnection());
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Assert.False(ProjectDatabase.Connect("wrong").validate());
            Assert.Single(Dialogs.Shown, text => text.Contains("DB_001") && text.Contains("Login failed"));

            // This overload also hands back the server's failure text through reason, checked just
            // below.
            bool checkVersion = true;
            string version = "", reason = "";
            Assert.False(SqlServerProject.CheckSqlConnection(ProjectDatabase.Server, ProjectDatabase.Name, ProjectDatabase.User, "wrong", false, ref checkVersion, ref version, ref reason));
            Assert.Contains("Login failed", reason);
        }

        [Fact]
        public void DatabaseOfAnotherProductIsRefused()
        {
            SqlServerProject db = ProjectDatabase.Connect();
            ProjectDatabase.SetProperty("ShortProductName", "Other");
            try
            {
                Assert.False(db.OpenConnection(0));
                Assert.Single(Dialogs.Shown, text => text.Contains("OracleProject_MSG001"));
            }
            finally
            {
                ProjectDatabase.SetProperty("ShortProductName", BaseUtility.ApplicationConfiguration.ShortProductName);
            }
        }

        [Fact]
        public void DatabaseWithoutProductNameIsOpened()
        {
            SqlServerProject db = ProjectDatabase.Connect();
            // A missing product name is expected to be accepted, unlike the differing name in the
            // test above, so only a present and different name causes a refusal.
            ProjectDatabase.SetProperty("ShortProductName", null);
            try
            {
                Assert.True(db.OpenConnection(0));
            }
            finally
            {
                ProjectDatabase.SetProperty("ShortProductName", BaseUtility.ApplicationConfiguration.ShortProductName);
                db.CloseConnection();
            }
        }

        [Fact]
        public void DatabaseWithoutVersionIsRefusedWithItsReason()
        {
            SqlServerProject db = ProjectDatabase.Connect();
            ProjectDatabase.SetProperty("Version", null);
            try
            {
                Assert.False(db.OpenConnection(0));
                Assert.Single(Dialogs.Shown, text => text.Contains("OracleProject_MSG002"));
            }
            finally
            {
                db.CloseConnection();
                ProjectDatabase.SetProperty("Version", DBDevice.DatabaseVersion);
            }
        }

        [Fact]
        public void NewerDatabaseIsRefusedAndOlderOneIsUpgradedWhenTheUserAgrees()
        {
            SqlServerProject db = ProjectDatabase.Connect();
            // A version above the library's is refused outright, and the empty dialog list shows
            // that no upgrade is offered.
            ProjectDatabase.SetProperty("Version", "99.0.0");
            Assert.False(db.OpenConnection(0));
            Assert.Empty(Dialogs.Shown);
            db.CloseConnection();

            ProjectDatabase.SetProperty("Version", "10.0.08");
            // An older version brings up an upgrade question; answering No means the open fails.
            Dialogs.Reply = MsgDialogResult.No;
            Assert.False(db.OpenConnection(0));

            Dialogs.Reply = MsgDialogResult.Yes;
            try
            {
                // Answering Yes upgrades the stored version to DBDevice.DatabaseVersion, and the
                // open then succeeds.
                Assert.True(db.OpenConnection(0));
                Assert.Equal(DBDevice.DatabaseVersion, db.GetDBVersion());
                // asked each time: the refusal left the database as it was
                Assert.Equal(2, Dialogs.Shown.Count(text => text.Contains("[10.0.08]")));
            }
            finally
            {
                db.CloseConnection();
                // The version is restored even though the upgrade already set it, so a failed
                // assert above still leaves the database usable.
                ProjectDatabase.SetProperty("Version", DBDevice.DatabaseVersion);
            }
        }
    }
}
