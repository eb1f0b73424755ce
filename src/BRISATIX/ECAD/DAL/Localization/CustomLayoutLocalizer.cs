/*
 * Supplies layout control text from a custom resource lookup keyed by the bare LayoutStringId
 * member name, and returns the DevExpress default when that lookup gives null or empty.
 */
using System.Text;
using DevExpress.XtraLayout.Localization;

namespace BRISATIX.ECAD.DAL.Localization
{
    public class CustomLayoutLocalizer : LayoutLocalizer
    {
        public override string GetLocalizedString(LayoutStringId id)
        {
            string locString = CustomDevExpressLocalizer.Resource.GetString(id.ToString());

            if (string.IsNullOrEmpty(locString))
            {
                return base.GetLocalizedString(id);
            }

            return locString;
        }
    }
}
