/*
 * Defines fixed string keys for description names, symbol type tags, extended-data application
 * names and text alignment labels. It also converts a pair of numeric alignment codes into one of
 * those labels. AlignMode.SetTextAlign is the only behaviour; every other member is a compile-time
 * constant, so changing a value changes what callers compare against or write out.
 */
namespace BRISATIX.ECAD.DAL.ConstNames
{
    public class DescriptionType
    {
        public const string DrawingSet = "DrawingSetDesc";
        public const string Location = "LocationDesc";
        public const string Installation = "InstallationDesc";
    }
    public class SymbolType
    {
        public const string std = "std";
        public const string wirelink = "wirelink";
        public const string cable = "cable";
        public const string plug = "plug";
        public const string wiring = "wiring";
        public const string cablexref = "cablexref";
        public const string panel = "panel";
        public const string terminal = "terminal";
        public const string plc = "plc";
        public const string xref = "xref";
        public const string noid = "noid";
    }

    public class XDataApplicationName
    {
        public const string WireNumber_Alignment = "Alignment";
        public const string WireNumber_Tag = "Tag";

        public const string Installation = "Inst";
        public const string Location = "Loc";
    }

    /// <summary>
    /// Each value names the horizontal word first and the vertical word second, so the field
    /// Top_Left holds "Left Top". The Baseline row uses "Descender" as its vertical word.
    /// </summary>
    public class AlignMode
    {
        public const string Top_Left = "Left Top";
        public const string Top_Center = "Center Top";
        public const string Top_Right = "Right Top";

        public const string Middle_Left = "Left Center";
        public const string Middle_Center = "Center Center";
        public const string Middle_Right = "Right Center";

        public const string Bottom_Left = "Left Bottom";
        public const string Bottom_Center = "Center Bottom";
        public const string Bottom_Right = "Right Bottom";

        public const string Baseline_Left = "Left Descender";
        public const string Baseline_Center = "Center Descender";
        public const string Baseline_Right = "Right Descender";

        /// <summary>
        /// Picks the label with a nested switch: horzMode 0, 1 or 2 chooses the Left, Center or
        /// Right column, and vertMode 0, 1, 2 or 3 chooses the Descender, Bottom, Center or Top
        /// row. For example, horzMode 2 with vertMode 1 returns Bottom_Right, "Right Bottom". Each
        /// match returns at once.
        /// </summary>
        public static void SetTextAlign(int horzMode, int vertMode, ref string align)
        {
            switch (horzMode)
            {
                case 0:
                    switch (vertMode)
                    {
                        case 0: { align = Baseline_Left; return; }
                        case 1: { align = Bottom_Left; return; }
                        case 2: { align = Middle_Left; return; }
                        case 3: { align = Top_Left; return; }
                    }
                    break;
                case 1:
                    switch (vertMode)
                    {
                        case 0: { align = Baseline_Center; return; }
                        case 1: { align = Bottom_Center; return; }
                        case 2: { align = Middle_Center; return; }
                        case 3: { align = Top_Center; return; }
                    }
                    break;
                case 2:
                    switch (vertMode)
                    {
                        case 0: { align = Baseline_Right; return; }
                        case 1: { align = Bottom_Right; return; }
                        case 2: { align = Middle_Right; return; }
                        case 3: { align = Top_Right; return; }
                    }
                    break;
            }

            // Reached only when either code is outside its range, such as horzMode 3 or vertMode
            // -1, so unmatched input gives Top_Left rather than leaving align as it was.
            align = Top_Left;
        }
    }
}
