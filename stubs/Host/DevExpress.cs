// Stand-in for the grid and localization classes of the third-party WinForms suite that the data
// layer builds on: a grid column and the localizer bases, which give each string id its name.
namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public int AbsoluteIndex { get; set; }
    }
}

namespace DevExpress.XtraLayout.Localization
{
    public enum LayoutStringId
    {
        CustomizationFormTitle
    }

    public class LayoutLocalizer
    {
        public virtual string GetLocalizedString(LayoutStringId id)
        {
            return id.ToString();
        }
    }
}

namespace DevExpress.XtraPrinting.Localization
{
    public enum PreviewStringId
    {
        PreviewForm_Caption
    }

    public class PreviewLocalizer
    {
        public virtual string GetLocalizedString(PreviewStringId id)
        {
            return id.ToString();
        }
    }
}
