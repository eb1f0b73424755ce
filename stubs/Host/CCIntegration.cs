// Stand-in for the components-center client: the symbols and macros it offers. There is no
// components center here, so the lists start empty; the application (or a test) fills them.
using System.Collections.Generic;

namespace Bentley.Electrical.CCIntegrationUtil
{
    public class ElectricalComponent
    {
        public string ComponentTitle { get; set; }
        public string ComponentCatalogID { get; set; }
        public string ComponentCategory { get; set; }
        public string ComponentDescription { get; set; }
        public string SymbolType { get; set; }
        public string SymbolModifyDate { get; set; }
    }

    public static class CCIntegration
    {
        private static readonly List<ElectricalComponent> s_symbols = new List<ElectricalComponent>();
        private static readonly List<ElectricalComponent> s_macros = new List<ElectricalComponent>();

        public static List<ElectricalComponent> ListOfComponentSymbols
        {
            get { return s_symbols; }
        }

        public static List<ElectricalComponent> ListOfComponentMacros
        {
            get { return s_macros; }
        }
    }
}
