/*
 * Tests of the catalog database class over copies of the shipped catalogs that CatalogFolders
 * makes in temporary folders: joining the catalogs named in the setup, saving and reading symbols,
 * macros, title blocks and families, schema queries, SQL over a connection opened by hand, times
 * taken from drawing files, and checking a catalog out of document management. xUnit makes a new
 * instance for each test, so each test gets its own CatalogFolders, and disposing it puts the
 * shipped folders back in the setup and rebuilds the aggregated catalog over them. The assertions
 * on Dialogs.Shown fix how many dialogs the code under test showed.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class CatalogMaintenanceTests : IDisposable
    {
        private readonly CatalogFolders m_folders = new CatalogFolders();

        public void Dispose()
        {
            m_folders.Dispose();
        }

        /// <summary>
        /// The folder ends in a backslash, as CatalogFolders.Copy returns it, so the file name is
        /// appended directly: root\ansi-ieee\ plus CATALOG_MDB.
        /// </summary>
        private static string Connection(string folder)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + folder + DBDevice.CATALOG_MDB;
        }

        [Fact]
        public void CatalogsOfTheSetupAreJoinedAndTheirSymbolsMacrosTitleBlocksAndFamiliesSaved()
        {
            string root = CatalogFolders.NewRoot("ecad-catalogs-");
            string iec = CatalogFolders.Copy(root, "IEC"), ansi = CatalogFolders.Copy(root, "ANSI-IEEE");
            // This folder is never created, so CheckCatalogs shows exactly one dialog naming it,
            // and only the two copies stay as catalog paths, without their trailing backslash.
            string missing = root + "\\missing\\";
            m_folders.Use(iec, ansi, missing);
            DBDevice catalog = m_folders.Catalog;

            catalog.CheckCatalogs();
            Assert.Contains(missing, Assert.Single(Dialogs.Shown));
            Assert.Equal(new[] { iec.TrimEnd('\\'), ansi.TrimEnd('\\') }, catalog.GetCatalogPaths());
            catalog.InitFileInfo();
            Assert.Equal(2, catalog.GetCatalogPaths().Count);
            // IEC is listed first, yet the assertion expects CR_COIL to resolve to the ANSI-IEEE
            // copy.
            Assert.Equal(ansi.TrimEnd('\\'), catalog.FindSymbolPath("CR_COIL").TrimEnd('\\'));
            Assert.NotNull(catalog.GetSymbolXml("COIL"));
            Assert.NotNull(catalog.GetMacroXml("RUNG"));

            catalog.SaveSymbol(ansi, "CR_NO", "Contact", "", "Schematic", "<symbol name=\"CR_NO\" type=\"Schematic\"/>");
            // The quotes in the description check that the value survives the SQL the save builds.
            catalog.SaveSymbol(iec, "COIL", "Coil 'A1-A2'", "", "Schematic", "<symbol name=\"COIL\" type=\"Schematic\" mark=\"1\"/>");
            catalog.SaveMacro(ansi, "RUNG2", "Two rungs", "", "<Macro name=\"RUNG2\"/>");
            catalog.SaveTitleBlock(ansi, "TB_B", "Owner's B size", "<TB name=\"TB_B\" width=\"17\" title='B'/>");
            Assert.Equal("CR_NO", catalog.GetSymbolXml("CR_NO").Attributes["name"].Value);
            Assert.Equal("Coil 'A1-A2'", catalog.GetSymbolDesc("COIL", new AccessProject(), 0));
            Assert.Equal(ansi.TrimEnd('\\'), catalog.FindMacroPath("RUNG2").TrimEnd('\\'));
            Assert.Contains("width=\"17\" title='B'", catalog.GetTitleBlockInfo("TB_B"));
            // The apostrophe in the name is doubled in the literal of the query below; the anum
            // read back is the name with a leading $.
            catalog.SaveTitleBlock(ansi, "TB_O'B", "", "<TB/>");
            Assert.Equal("$TB_O'B", catalog.GetTableBySQL(Connection(ansi), "select anum from TitleBlockInfo where mcrName='TB_O''B'").Rows[0][0]);

            // The family XML is written to the temporary root, outside every catalog folder; the
            // save reads it from there.
            string familyFile = Path.Combine(root, "CR2.xml");
            File.WriteAllText(familyFile, "<deviceFamily name=\"CR2\" version=\"1.0\" type=\"std\"><descs><desc order=\"1\" name=\"Description\" phraseid=\"7\">Relay</desc></descs>"
                + "<symbolRef name=\"Coil\"><choice name=\"Coil\" symbolName=\"CR_COIL\"/></symbolRef><symbolRef name=\"NO\"><choice name=\"NO\" symbolName=\"CR_NO\"/></symbolRef></deviceFamily>");
            Assert.True(catalog.SaveDeviceFamilyXml(Connection(ansi), familyFile));
            Assert.True(catalog.HasFamily("CR2", "CR_COIL"));
            Assert.Equal("Description: Relay", catalog.GetFirstDevInfo("CR2")["devDesc"]);
            Assert.True(catalog.DoesFamilyExist(ansi.TrimEnd('\\'), "CR2"));
            // The folder that was never created holds no family, so the answer is false rather
            // than an error.
            Assert.False(catalog.DoesFamilyExist(missing, "CR2"));
            Assert.True(catalog.ExecuteSQL(Connection(ansi), "delete from MacroInfo where mcrName='RUNG2'", CatalogObjectType.Macro, "RUNG2", CatalogActionType.Delete));
            Assert.Null(catalog.GetFirstMacroInfo_2("RUNG2"));

            Assert.Contains("BlkInfo", catalog.GetDBObject(Connection(ansi), "Tables").Rows.Cast<DataRow>().Select(r => r["TABLE_NAME"].ToString()));
            Assert.Contains("blkSymXML", catalog.GetColumns("BlkInfo", Connection(ansi)).Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"].ToString()));
            // Connection opened by hand: the two calls after it work on it without opening or
            // closing, and the second close returns false because the connection is already
            // closed.
            Assert.True(catalog.OpenMDBConnection_Charles(ansi + DBDevice.CATALOG_MDB));
            catalog.ExecuteMdbSQLWithoutOpenCloseConn_Charles("update BlkInfo set blkDesc='Coil' where blkName='CR_COIL'", CatalogObjectType.Symbol, "CR_COIL", CatalogActionType.Update);
            Assert.Equal("Coil", catalog.GetMdbTableBySQLWithoutOpenCloseConn_Charles("select blkDesc from BlkInfo where blkName='CR_COIL'").Rows[0][0]);
            Assert.True(catalog.CloseMDBConnection_Charles());
            Assert.False(catalog.CloseMDBConnection_Charles());
            // Still the one dialog from CheckCatalogs: none of the saves, deletes or queries
            // showed another.
            Assert.Single(Dialogs.Shown);
        }

        [Fact]
        public void CatalogsAreJoinedInProcessWhenTheHostAsksForIt()
        {
            string root = CatalogFolders.NewRoot("ecad-catalogs-");
            string iec = CatalogFolders.Copy(root, "IEC"), ansi = CatalogFolders.Copy(root, "ANSI-IEEE");
            DBDevice catalog = m_folders.Catalog;
            // The variable is set only around CreateView and cleared in finally, so later tests do
            // not see it.
            Environment.SetEnvironmentVariable("ELEC_CREATEVIEW_PARTWOW6432", "1");
            try
            {
                catalog.CreateView(new[] { ansi + DBDevice.CATALOG_MDB, iec + DBDevice.CATALOG_MDB });
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELEC_CREATEVIEW_PARTWOW6432", null);
            }
            // The paths keep the order given to CreateView, ANSI-IEEE before IEC.
            Assert.Equal(new[] { ansi.TrimEnd('\\'), iec.TrimEnd('\\') }, catalog.GetCatalogPaths());
            Assert.Equal(ansi.TrimEnd('\\'), catalog.FindSymbolPath("CR_COIL").TrimEnd('\\'));
            Assert.Equal(iec.TrimEnd('\\'), catalog.FindFamilyPath("RELAY").TrimEnd('\\'));
            Assert.Equal(3, catalog.GetMacros().Rows.Count);
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void CatalogTimesComeFromTheDrawingFiles()
        {
            string root = CatalogFolders.NewRoot("ecad-catalogs-");
            string iec = CatalogFolders.Copy(root, "IEC");
            string drawing = Path.Combine(root, "iec", "Symbols", "COIL.dgn");
            File.WriteAllText(drawing, string.Empty);
            // A fixed UTC time, so the time stored in the catalog can be compared exactly with the
            // time of the drawing file.
            DateTime written = new DateTime(2025, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(drawing, written);

            // Folders are joined with semicolons; the second one does not exist, which gives the
            // single dialog asserted below.
            DBDevice.CheckCatalogTime(iec.TrimEnd('\\') + ";" + root + "\\nowhere");
            DataTable coil = m_folders.Catalog.GetTableBySQL(Connection(iec), "select date_modify from BlkInfo where blkName='COIL'");
            Assert.Equal(written, Convert.ToDateTime(coil.Rows[0][0]));
            Assert.Single(Dialogs.Shown);
        }

        /// <summary>
        /// The document-management system of CheckOutCatalogDb: paths under pw:\ are managed, their
        /// working copies are the folders under WorkingRoot, and the files in CheckedOutToOther are
        /// checked out to another user.
        /// </summary>
        public static string WorkingRoot = string.Empty, CheckedOutToOther = string.Empty;

        /// <summary>
        /// Answers each call to the document-management callback; any call not handled here returns
        /// false. For GetWorkingFile, Substring(3) keeps the backslash after pw:, so
        /// pw:\Catalogs\IEC\ becomes WorkingRoot plus \Catalogs\IEC\.
        /// </summary>
        public static object CallManagedDocuments(EDAL_CALL_PWAPI call, object argument)
        {
            string path = Convert.ToString(argument);
            switch (call)
            {
                case EDAL_CALL_PWAPI.IsPWPath:
                    return path.StartsWith("pw:\\", StringComparison.OrdinalIgnoreCase);
                case EDAL_CALL_PWAPI.IsPWAvailable:
                case EDAL_CALL_PWAPI.CheckOut:
                    return true;
                case EDAL_CALL_PWAPI.IsCheckedOutToOtherUser:
                    return path == CheckedOutToOther;
                case EDAL_CALL_PWAPI.GetWorkingFile:
                    return path.StartsWith("pw:\\") ? WorkingRoot + path.Substring(3) : path;
            }
            return false;
        }

        [Fact]
        public void CatalogIsCheckedOutOfDocumentManagementUnlessAnotherUserHasIt()
        {
            DBDevice catalog = m_folders.Catalog;
            // The finally block below restores the callback that the CatalogFolders constructor
            // set.
            catalog.CallBackPWAPI = typeof(CatalogMaintenanceTests).GetMethod("CallManagedDocuments");
            WorkingRoot = CatalogFolders.NewRoot("ecad-working-");
            try
            {
                // A folder not under pw:\ is used in place, so the result is that folder joined
                // with the file name.
                Assert.Equal(Path.Combine(WorkingRoot, DBDevice.CATALOG_MDB), catalog.CheckOutCatalogDb(WorkingRoot));
                Assert.Equal(WorkingRoot + "\\Catalogs\\IEC\\" + DBDevice.CATALOG_MDB, catalog.CheckOutCatalogDb("pw:\\Catalogs\\IEC\\"));
                // With the ANSI catalog file marked as checked out to another user, the checkout
                // returns an empty string and shows one dialog.
                CheckedOutToOther = Path.Combine("pw:\\Catalogs\\ANSI\\", DBDevice.CATALOG_MDB);
                Assert.Equal(string.Empty, catalog.CheckOutCatalogDb("pw:\\Catalogs\\ANSI\\"));
                Assert.Single(Dialogs.Shown);
            }
            finally
            {
                catalog.CallBackPWAPI = typeof(CatalogTests).GetMethod("CallDocumentManagement");
            }
        }
    }
}
