/*
 * Overrides print preview text from the same custom resource lookup, and falls back to the
 * DevExpress default when the lookup gives null or empty.
 */
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraPrinting.Localization;

namespace BRISATIX.ECAD.DAL.Localization
{
    public class CustomPreviewLocalizer : PreviewLocalizer
    {
        public override string GetLocalizedString(PreviewStringId id)
        {
            // Keys carry a prefix: member X is looked up as "PreviewStringId.X", unlike the bare
            // names the layout localizer uses.
            string strID = "PreviewStringId." + id.ToString();
            string locString = CustomDevExpressLocalizer.Resource.GetString(strID);

            if (!string.IsNullOrEmpty(locString))
            {
                return locString;
            }

            return base.GetLocalizedString(id);
        }

        List<string> list = new List<string>();
    }
}
