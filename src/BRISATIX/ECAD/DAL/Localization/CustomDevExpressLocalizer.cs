/*
 * Exposes one ComponentResourceManager bound to CustomDevExpressLocalizer, so resource lookups use
 * that type's resources.
 */
using System.ComponentModel;

namespace BRISATIX.ECAD.DAL.Localization
{
    public class CustomDevExpressLocalizer
    {
        #region Localized Strings

        private static ComponentResourceManager m_Resource;

        public static ComponentResourceManager Resource
        {
            get
            {
                // Created on the first access and reused for every later call.
                if (m_Resource == null)
                    m_Resource = new ComponentResourceManager(typeof(CustomDevExpressLocalizer));
                return m_Resource;
            }
        }

        #endregion Localized Strings
    }
}
