// Stand-in for the application's system settings: the components-center flag comes from the
// application's appSettings (CCEnabled = true), off when not set.
using System.Configuration;

namespace BRISATIX.ECAD.API
{
    public static class SystemSettings
    {
        public static bool IsCCEnabled()
        {
            return string.Compare(ConfigurationManager.AppSettings["CCEnabled"], "true", true) == 0;
        }
    }
}
