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
            return call == EDAL_CALL_PWAPI.GetWorkingFile ? argument : (object)false;
        }

        private static DBDevice OpenCatalog()
        {
            Dialogs.Answer();
            DBDevice catalog = DBDevice.GetInstance();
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
            Assert.EndsWith("IEC", catalog.FindSymbolPath(first).TrimEnd('\\', '/'));

            string type = symbols.Rows[0]["type"].ToString();
            DataTable sameType = catalog.GetSymbolsWithFilter("type = '" + type + "'", -1, null, string.Empty);
            Assert.All(sameType.Rows.Cast<DataRow>(), row => Assert.Equal(type, row["type"]));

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
