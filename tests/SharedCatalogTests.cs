/*
 * Places a catalog database under a folder reached through a network-style path. It checks that
 * the catalog is cached locally, follows changes other users make to the shared file, and refuses
 * writes while another user holds the write lock. The constructor copies the IEC catalog into a
 * fresh root, links the second file name to it, builds the share path and points the catalog
 * folders at it. Dispose releases the folders and every cached database. ChangeAsAnotherUser
 * writes straight to the file in the folder, so each test can check when the cache sees such a
 * change.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using BaseUtility;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class SharedCatalogTests : IDisposable
    {
        private readonly CatalogFolders m_folders = new CatalogFolders();
        private readonly string m_share, m_folder;

        /// <summary>
        /// A catalog on a share: \\tmp\... names a folder under /tmp, which this machine reaches
        /// as a network path. Shares compare names without regard to case, and the library names
        /// the file both Catalog.mdb and catalog.mdb, so the folder holds both names of one file.
        /// </summary>
        public SharedCatalogTests()
        {
            string root = CatalogFolders.NewRoot("ecadshare");
            CatalogFolders.Copy(root, "IEC", "catalog.mdb");
            m_folder = Path.Combine(root, "iec");
            // Runs ln as a process, so this setup needs a Unix-like host. WaitForExit makes sure
            // the link exists before the share path is used.
            Process.Start(new ProcessStartInfo("ln", "-s catalog.mdb " + DBDevice.CATALOG_MDB) { WorkingDirectory = m_folder, UseShellExecute = false }).WaitForExit();
            // For a root of /tmp/ecadshare1 this yields \\tmp\ecadshare1\iec\ with a trailing
            // separator, so file names can be appended directly.
            m_share = "\\\\" + root.TrimStart('/').Replace('/', '\\') + "\\iec\\";
            m_folders.Use(m_share);
            // The catalog view is built over the one shared file before any test reads through it.
            m_folders.Catalog.CreateView(new[] { m_share + DBDevice.CATALOG_MDB });
        }

        public void Dispose()
        {
            m_folders.Dispose();
            MDBCache.DisposeAll();
        }

        private string Connection
        {
            // This is an OLE DB connection string over the share path. The tests use it to query
            // the shared file the same way the catalog code does.
            get { return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_share + DBDevice.CATALOG_MDB; }
        }

        /// <summary>
        /// What another user does to the shared file: a change, with or without its changelog row.
        /// </summary>
        private void ChangeAsAnotherUser(string sql, string logged)
        {
            // Opens catalog.mdb through the real folder path, not the share path, the way a second
            // user's copy of the program would.
            int connection = MDBProxy.Proxy.NewConnection_MDB(Path.Combine(m_folder, "catalog.mdb"));
            MDBProxy.Proxy.ExecuteSQL(connection, sql);
            // A null logged leaves no changelog row. For that case the test tells the cache about
            // the change with AfterRebuild instead of relying on the sync.
            if (logged != null)
            {
                MDBProxy.Proxy.ExecuteSQL(connection, "insert into changelog(objecttype, objectname, act, changetime) values('blkinfo', '" + logged + "', 'insert', '2025-01-01 00:00:00')");
            }
            MDBProxy.Proxy.CloseConnection(ref connection);
        }

        [Fact]
        public void SharedCatalogIsCachedAndFollowsChangesMadeToTheShare()
        {
            DBDevice catalog = m_folders.Catalog;
            string cacheFolder = Path.Combine(ApplicationConfiguration.MicCurrentUserPath, "Cache", "MDBCache");
            XmlDocument index = new XmlDocument();
            index.Load(Path.Combine(cacheFolder, "mdbcache.xml"));
            // The cache index is matched on the lower-cased share path, so the XPath value is
            // lower-cased as well.
            XmlNode cached = index.SelectSingleNode("//MDBCache/MDB[@path='" + (m_share + DBDevice.CATALOG_MDB).ToLower() + "']");
            Assert.True(File.Exists(cached.Attributes["cachepath"].Value));
            Assert.NotNull(catalog.GetSymbolXml("COIL"));

            // The save goes to the share: the symbol is readable at once, and the share's
            // changelog gains an insert row named COIL2.
            catalog.SaveSymbol(m_share, "COIL2", "Second coil", "", "Schematic", "<symbol name=\"COIL2\" type=\"Schematic\"/>");
            Assert.NotNull(catalog.GetSymbolXml("COIL2"));
            Assert.Equal("COIL2", catalog.GetTableBySQL(Connection, "select objectname from changelog where act='insert'").Rows[0][0]);

            ChangeAsAnotherUser("insert into BlkInfo(blkName, blkSymXML) values('COIL3', '<symbol name=\"COIL3\"/>')", "COIL3");
            // Waits 4.5 seconds before SyncIfNeed, which then brings in the COIL3 insert logged by
            // the other user.
            Thread.Sleep(4500);
            MDBCache.GetInstance().SyncIfNeed();
            Assert.NotNull(catalog.GetSymbolXml("COIL3"));

            ChangeAsAnotherUser("update BlkInfo set blkDesc='Changed on the share' where blkName='MOTOR'", null);
            // The MOTOR change has no changelog row, so it reaches the cached copy only after
            // AfterRebuild.
            MDBCache.GetInstance().AfterRebuild(m_share + DBDevice.CATALOG_MDB);
            Assert.Equal("Changed on the share", catalog.GetSymbolDesc("MOTOR", new AccessProject(), 0));
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void SecondWriterIsToldTheSharedCatalogIsLockedUntilTheFirstLeaves()
        {
            DBDevice catalog = m_folders.Catalog;
            Directory.CreateDirectory(Path.Combine(m_folder, "EnterLog"));
            // Another writer is simulated by a file named EnterWrite plus an upper-case GUID under
            // EnterLog. It is held open for writing with read sharing, and its first line is that
            // user's name.
            string lockFile = Path.Combine(m_folder, "EnterLog", "EnterWrite" + Guid.NewGuid().ToString().ToUpper() + ".log");
            using (StreamWriter other = new StreamWriter(new FileStream(lockFile, FileMode.Create, System.IO.FileAccess.Write, FileShare.Read)))
            {
                other.WriteLine("engineer2");
                other.Flush();
                // Cancel answers the dialog, so ExecuteSQL gives up and returns false. Two dialogs
                // are recorded, and the first names the user holding the lock.
                Dialogs.Reply = MsgDialogResult.Cancel;
                Assert.False(catalog.ExecuteSQL(Connection, "delete from MacroInfo", CatalogObjectType.Macro, "SELF_HOLDING", CatalogActionType.Delete));
                Assert.Contains("engineer2", Dialogs.Shown[0]);
                Assert.Equal(2, Dialogs.Shown.Count);
            }
            File.Delete(lockFile);
            // Because the delete was cancelled, both macros are still in MacroInfo.
            Assert.Equal(2, catalog.GetTableBySQL(Connection, "select mcrName from MacroInfo").Rows.Count);

            DBDevice.UserName = "engineer1";
            bool isLocal = true;
            string logPath = string.Empty;
            // Entering as engineer1 returns the open log writer and its path in logPath, whose
            // text starts with that user's name. isLocal comes back false for the share path.
            StreamWriter entered = MDBCache.GetInstance().EnterSharedCatalog(m_share + DBDevice.CATALOG_MDB, "Editing", true, ref isLocal, false, ref logPath);
            Assert.False(isLocal);
            Assert.StartsWith("engineer1", File.ReadAllText(logPath));
            // Exiting removes the entry log and leaves EnterLog empty. After that the delete
            // succeeds and no new dialog is added.
            MDBCache.GetInstance().ExitSharedCatalog(entered, logPath);
            Assert.Empty(Directory.GetFiles(Path.Combine(m_folder, "EnterLog")));
            Assert.True(catalog.ExecuteSQL(Connection, "delete from MacroInfo where mcrName='SELF_HOLDING'", CatalogObjectType.Macro, "SELF_HOLDING", CatalogActionType.Delete));
            Assert.Null(catalog.GetFirstMacroInfo_2("SELF_HOLDING"));
            Assert.Equal(2, Dialogs.Shown.Count);
        }
    }
}
