// Stand-in for the application's database settings: each value comes from the application's
// appSettings under the parameter's name (DbName, DbServer, ...), empty when it is not set.
using System.Configuration;

namespace Bentley.Electrical.UI.General
{
    public static class DbSettings
    {
        public static void DbSettingLoader(ref string dbName, ref string dbServer,
                                           ref string sqlUser, ref string sqlPass,
                                           ref string thumbprint,
                                           ref string sqlConnectType,
                                           ref string dbStrategy)
        {
            dbName = Read("DbName");
            dbServer = Read("DbServer");
            sqlUser = Read("SqlUser");
            sqlPass = Read("SqlPass");
            thumbprint = Read("Thumbprint");
            sqlConnectType = Read("SqlConnectType");
            dbStrategy = Read("DbStrategy");
        }

        private static string Read(string name)
        {
            return ConfigurationManager.AppSettings[name] ?? string.Empty;
        }
    }
}
