using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL;

namespace BaseUtility
{
    /// <summary>
    /// Helpers shared by the application's modules.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The oldest SQL Server major version the project database runs on (SQL Server 2008).
        /// </summary>
        private const int MinSqlMajorVersion = 10;

        /// <summary>
        /// The folder of the application's assemblies.
        /// </summary>
        public static string ApplicationPath
        {
            get { return Path.GetDirectoryName(typeof(Utility).Assembly.Location); }
        }

        /// <summary>
        /// The folder of SQL_CreateDB.sql and SQL_UpdateDB.sql (setting ElectricalSqlScriptsPath,
        /// default the common data folder).
        /// </summary>
        public static string ElectricalSqlScriptsPath
        {
            get { return ApplicationConfiguration.GetPath("ElectricalSqlScriptsPath", ApplicationConfiguration.GetCommonDataPath()); }
        }

        /// <summary>
        /// Removes repeated names, ignoring case, from a list of symbol names separated by ';' or
        /// '|'; the list keeps its separator and its leading and trailing separators.
        /// </summary>
        public static string DistinctSymbolNames(string names)
        {
            char separator = names.IndexOf('|') >= 0 && names.IndexOf(';') < 0 ? '|' : ';';
            IEnumerable<string> distinct = names.Split(separator).Where(n => n.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase);
            string joined = string.Join(separator.ToString(), distinct);
            joined = names.StartsWith(separator.ToString()) && joined.Length > 0 ? separator + joined : joined;
            return names.EndsWith(separator.ToString()) && joined.Length > 0 ? joined + separator : joined;
        }

        /// <summary>
        /// A database may be upgraded when its version is older than the one this application writes.
        /// </summary>
        public static bool IsPermitUpgradeDB(string dbVersion)
        {
            Version version;
            return Version.TryParse(dbVersion, out version) && version < Version.Parse(DBDevice.DatabaseVersion);
        }

        /// <summary>
        /// Whether the server's product version (major.minor.build...) is one the project database runs on.
        /// </summary>
        public static bool IsSupportedSqlVersion(string version)
        {
            Version parsed;
            return Version.TryParse(version, out parsed) && parsed.Major >= MinSqlMajorVersion;
        }
    }
}
