/*
 * Reads database connection settings by loading a settings assembly from the directory of the
 * executing module and calling its static DbSettingLoader method, which fills the seven ref
 * strings.
 */
using System;
using System.IO;
using System.Reflection;

namespace BRISATIX.ECAD.DAL
{
    public class DbSettingsLoader
    {
        private delegate void DbSettingLoader(ref string dbName, ref string dbServer,
                                                  ref string sqlUser, ref string sqlPass,
                                                  ref string thumbprint,
                                                  ref string sqlConnectType,
                                                  ref string dbStrategy);

        private static DbSettingLoader exeLoader;

        public static void ReadDbSettings(ref string dbName, ref string dbServer,
                                           ref string sqlUser, ref string sqlPass,
                                           ref string thumbprint,
                                           ref string sqlConnectType,
                                           ref string dbStrategy)
        {
            // The assembly is loaded and the delegate rebound on every call, so the static
            // exeLoader holds only the last binding. CreateDelegate throws if the type has no
            // static method of that name matching the delegate's signature.
            var dllPath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).FullName, "Bentley.Electrical.UI.General.dll");
            var loadAssembly = Assembly.LoadFile(dllPath);
            var loadType = loadAssembly.GetType("Bentley.Electrical.UI.General.DbSettings");
            exeLoader = (DbSettingLoader)Delegate.CreateDelegate(typeof(DbSettingLoader), loadType, "DbSettingLoader");
            exeLoader(ref dbName, ref dbServer, ref sqlUser, ref sqlPass, ref thumbprint, ref sqlConnectType, ref dbStrategy);
        }
    }
}
