/*
 * Tests the symbol catalog against its installed catalogs. OpenCatalog sets up dialog answers,
 * wires the document-management callback and initialises the catalog. The tests then list symbols,
 * macros and title blocks, resolve their folders and expect null for names the catalogs lack. The
 * listing test also adds project-owned symbols to a project database and expects them merged with
 * catalog symbols of the same category.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class CatalogTests
    {
        /// <summary>
        /// What the host hands the catalog for its document-management calls: no path is managed.
        /// </summary>
        public static object CallDocumentManagement(EDAL_CALL_PWAPI call, object argument)
        {
            // Only the working-file request gets an answer, which is the argument passed back
            // unchanged; every other request gets false.
            return call == EDAL_CALL_PWAPI.GetWorkingFile ? argument : (object)false;
        }

        internal static DBDevice OpenCatalog()
        {
            Dialogs.Answer();
            DBDevice catalog = DBDevice.GetInstance();
            // The callback is passed as reflection metadata, so the method must stay public and
            // keep this exact name, or GetMethod returns null.
            catalog.CallBackPWAPI = typeof(CatalogTests).GetMethod("CallDocumentManagement");
            catalog.Init();
            return catalog;
        }

        [Fact]
        public void CatalogListsTheSymbolsMacrosAndTitleBlocksOfItsCatalogs()
        {
            DBDevice catalog = OpenCatalog();

            DataTable symbols = catalog.GetSymbols(null, -1, null, string.Empty);
            Assert.True(symbols.Rows.Count > 1);
            string first = symbols.Rows[0]["blkName"].ToString();
            Assert.Equal("symbol", catalog.GetSymbolXml(first).Name);
            Assert.Equal(first, catalog.GetFirstBlkInfo(first)["blkName"]);
            // Trailing slashes of either kind are trimmed, so the check holds whether or not the
            // folder path ends in a separator.
            Assert.EndsWith("IEC", catalog.FindSymbolPath(first).TrimEnd('\\', '/'));

            DataTable panel = catalog.GetSymbols("Panel", -1, null, string.Empty);
            Assert.Equal(new[] { "RELAY_PANEL" }, panel.Rows.Cast<DataRow>().Select(row => row["blkName"]));
            DataTable schematic = catalog.GetSymbols("Schematic", -1, null, string.Empty);
            // With N symbols in the unfiltered list, Schematic is expected to hold N - 1, one
            // fewer than the total.
            Assert.Equal(symbols.Rows.Count - 1, schematic.Rows.Count);
            int projectId;
            SqlServerProject project = ProjectDatabase.Open(out projectId);
            DataTable projectSymbols = project.GetTableBySQL2("SELECT * FROM BlkInfo WHERE 1 = 0");
            // Values are positional and follow the column order of the empty BlkInfo schema read
            // just above, so a change to that table's columns breaks these rows.
            projectSymbols.Rows.Add(null, "OWN_COIL", "$OWN_COIL", "", "Schematic", null, "", null, 0, projectId);
            projectSymbols.Rows.Add(null, "OWN_PANEL", "$OWN_PANEL", "", "Panel", null, "", null, 0, projectId);
            project.InsertFromDataTable("BlkInfo", projectSymbols);
            // OWN_COIL is filed under Schematic and is filtered out, so the Panel list holds the
            // project's OWN_PANEL followed by the catalog's RELAY_PANEL.
            Assert.Equal(new[] { "OWN_PANEL", "RELAY_PANEL" }, catalog.GetSymbols("Panel", projectId, project, "plant").Rows.Cast<DataRow>().Select(row => row["blkName"]));

            DataTable macros = catalog.GetMacros();
            Assert.True(macros.Rows.Count > 1);
            Assert.NotNull(catalog.FindMacroPath(macros.Rows[0]["blkname"].ToString()));
            DataTable titleBlocks = catalog.GetTitleBlocks();
            Assert.True(titleBlocks.Rows.Count > 1);
            Assert.NotNull(catalog.FindTitleBlockPath(titleBlocks.Rows[0]["blkname"].ToString()));
            Assert.EndsWith("IEC", catalog.FindFamilyPath("RELAY").TrimEnd('\\', '/'));
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void CatalogFoldersAndWorkingFilesComeFromTheApplicationsApiBesideTheLibrary()
        {
            string catalogs = System.IO.Path.Combine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), "Catalogs");
            Assert.Equal(new[] { "ANSI-IEEE", "IEC" }, BrisatixEcadApiDelegator.GetPWCatalogFolders(catalogs).Select(System.IO.Path.GetFileName).OrderBy(name => name));
            Assert.Equal(catalogs, BrisatixEcadApiDelegator.GetPWFile(catalogs));
            Assert.False(BrisatixEcadApiDelegator.IsCCEnabledDAL());
        }

        [Fact]
        public void SymbolTheCatalogsLackHasNoXmlAndNoPath()
        {
            DBDevice catalog = OpenCatalog();

            Assert.Null(catalog.GetSymbolXml("NO_SUCH_SYMBOL"));
            Assert.Null(catalog.GetFirstBlkInfo("NO_SUCH_SYMBOL"));
            Assert.Null(catalog.FindSymbolPath("NO_SUCH_SYMBOL"));
            Assert.Null(catalog.FindFamilyPath("NO_SUCH_FAMILY"));
        }
    }
}
