using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace BaseUtility
{
    /// <summary>
    /// Where the application keeps its data, and its setup XML. Each value comes from the
    /// application's settings (appSettings) under the member's name; a relative path is taken from
    /// the application folder, and a missing setting takes the default given at the member.
    /// </summary>
    public static class ApplicationConfiguration
    {
        private const string PWPrefix = "pw:";

        private static XmlDocument s_setup;

        /// <summary>
        /// The Configuration element of the setup XML (setting SetupXml, default Setup.xml in the
        /// application data folder), read once; $CommonDataPath$ in it stands for the common data folder.
        /// </summary>
        public static XmlNode SetupRootNode
        {
            get
            {
                if (s_setup == null)
                {
                    XmlDocument setup = new XmlDocument();
                    string text = File.ReadAllText(GetPath("SetupXml", Path.Combine(GetApplicationDataPath(), "Setup.xml")));
                    setup.LoadXml(text.Replace("$CommonDataPath$", GetCommonDataPath()));
                    s_setup = setup;
                }
                return s_setup.DocumentElement;
            }
        }

        /// <summary>
        /// The short name of the product, which a project database must carry. Default ECAD.
        /// </summary>
        public static string ShortProductName
        {
            get { return ConfigurationManager.AppSettings["ShortProductName"] ?? "ECAD"; }
        }

        /// <summary>
        /// The current user's folder, made when missing. Default: the product's folder in the
        /// user's local application data.
        /// </summary>
        public static string MicCurrentUserPath
        {
            get
            {
                string path = GetPath("MicCurrentUserPath", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ShortProductName));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The data shared by all users: catalogs, databases, address files. Default: Data in the
        /// application folder.
        /// </summary>
        public static string GetCommonDataPath()
        {
            return GetPath("CommonDataPath", Path.Combine(Utility.ApplicationPath, "Data"));
        }

        /// <summary>
        /// The all-users configuration folder, holding Config\Device.mdb. Default: the common data folder.
        /// </summary>
        public static string GetApplicationDataPath()
        {
            return GetPath("ApplicationDataPath", GetCommonDataPath());
        }

        /// <summary>
        /// The extension of the drawing files. Default .dgn.
        /// </summary>
        public static string GetDrawingFileExtension()
        {
            return ConfigurationManager.AppSettings["DrawingFileExtension"] ?? ".dgn";
        }

        /// <summary>
        /// The document-management data source in use; empty when documents are plain files.
        /// </summary>
        public static string GetActiveDataSource()
        {
            return ConfigurationManager.AppSettings["ActiveDataSource"] ?? string.Empty;
        }

        /// <summary>
        /// Whether the path names a document in the document-management system (pw:\\...).
        /// </summary>
        public static bool IsPWPath(string path)
        {
            return path != null && path.StartsWith(PWPrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The folder that holds the file or folder the path names.
        /// </summary>
        public static string DMAFolderName(string path)
        {
            string trimmed = path.TrimEnd('\\', '/');
            int index = trimmed.LastIndexOfAny(new[] { '\\', '/' });
            return index < 0 ? string.Empty : trimmed.Substring(0, index);
        }

        /// <summary>
        /// Joins two parts of a path with one separator, whether or not they carry one already.
        /// Document-management paths keep backslashes; file paths take this system's separator.
        /// </summary>
        public static string DMACombine(string path1, string path2)
        {
            string separator = IsPWPath(path1) ? "\\" : Path.DirectorySeparatorChar.ToString();
            string combined = path1.TrimEnd('\\', '/') + separator + path2.TrimStart('\\', '/');
            return IsPWPath(path1) ? combined : combined.Replace('\\', Path.DirectorySeparatorChar);
        }

        internal static string GetPath(string setting, string defaultPath)
        {
            string path = ConfigurationManager.AppSettings[setting];
            return string.IsNullOrEmpty(path) ? defaultPath : Path.Combine(Utility.ApplicationPath, path);
        }
    }
}
