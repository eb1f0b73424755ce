using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BaseUtility;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// Catalog folders of a test: copies of the shipped catalogs, named in the setup XML in place
    /// of the shipped ones, which come back (and the aggregated catalog is made anew over them)
    /// when the test is disposed.
    /// </summary>
    internal sealed class CatalogFolders : IDisposable
    {
        private readonly XmlNode m_paths = ApplicationConfiguration.SetupRootNode.SelectSingleNode(
            "//Config[@name='" + ApplicationConfiguration.SetupRootNode.Attributes["using"].Value + "']/CatalogPaths");
        private readonly List<string> m_shipped;

        public readonly DBDevice Catalog;

        public CatalogFolders()
        {
            m_shipped = m_paths.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToList();
            Dialogs.Answer();
            Catalog = DBDevice.GetInstance();
            Catalog.CallBackPWAPI = typeof(CatalogTests).GetMethod("CallDocumentManagement");
        }

        /// <summary>
        /// A copy of the shipped catalog of a mode in a new folder under root, with the folders of
        /// its drawings; returns the folder as the setup XML names it (backslashes, ending in one).
        /// </summary>
        public static string Copy(string root, string mode, string fileName = DBDevice.CATALOG_MDB)
        {
            string folder = Path.Combine(root, mode.ToLowerInvariant());
            foreach (string drawings in new[] { "Symbols", "Macros", "TitleBlocks", "Families" })
            {
                Directory.CreateDirectory(Path.Combine(folder, drawings));
            }
            File.Copy(Path.Combine(ApplicationConfiguration.GetCommonDataPath(), "Catalogs", mode, DBDevice.CATALOG_MDB), Path.Combine(folder, fileName));
            return root + "\\" + mode.ToLowerInvariant() + "\\";
        }

        public static string NewRoot(string name)
        {
            string root = Path.Combine(Path.GetTempPath(), name + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>
        /// Names these folders in the setup XML in place of those there.
        /// </summary>
        public void Use(params string[] folders)
        {
            m_paths.RemoveAll();
            foreach (string folder in folders)
            {
                m_paths.AppendChild(m_paths.OwnerDocument.CreateElement("Path")).InnerText = folder;
            }
        }

        public void Dispose()
        {
            Use(m_shipped.ToArray());
            Catalog.CreateView(m_shipped.Select(p => p + DBDevice.CATALOG_MDB).ToArray());
            Catalog.ClearBlkDatatableCache();
        }
    }
}
