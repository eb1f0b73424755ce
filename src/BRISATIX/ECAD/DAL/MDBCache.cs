namespace BRISATIX.ECAD.DAL
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using System.IO;

    using BaseUtility;

    using System.Xml;

    using MDBProxy;
    using System.Windows.Forms;
    #endregion

    /// <summary>
    /// Singleton mapping lowercased network catalog paths to local cache copies, indexed in
    /// mdbcache.xml under the per-user cache folder.
    /// </summary>
    public class MDBCache
    {
        /// <summary>
        /// SyncIfNeed does nothing while this is false.
        /// </summary>
        internal static bool m_isDirt = false;

        /// <summary>
        /// Dictionary to track and store all the mdbs (from path) local cache path in case of offline.
        /// </summary>
        private Dictionary<string, string> m_dictNetworkPath_CachePath;

        /// <summary>
        /// mdb connection dictionary between network connection and cache connection
        /// </summary>
        private Dictionary<string, CachedMDB> m_dictNetworkPath_CacheMDB;

        /// <summary>
        /// EnterSharedCatalog
        /// Fix issue: ECDB applications see missing catalogs after upgrade .
        /// VSS: 63223 .  
        /// #18402 Out of memory error..
        /// </summary>
        private List<string> m_lstEnteredSharedCatalog = null;

        #region Singleton
        private static MDBCache m_Instance = null;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns></returns>
        public static MDBCache GetInstance()
        {
            // Created on first use; after DisposeAll the next call builds a fresh instance.
            if (m_Instance == null)
            {
                m_Instance = new MDBCache();
            }
            return m_Instance;
        }

        /// <summary>
        /// Disposes all.
        /// </summary>
        public static void DisposeAll()
        {
            if (m_Instance != null)
            {
                // Cleanup runs before the reference is dropped so cached connections get closed.
                m_Instance.Uninit();
                m_Instance = null;
            }
        }
        /// <summary>
        /// Prevents a default instance of the <see cref="MDBCache"/> class from being created.
        /// </summary>
        MDBCache()
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MDBCache"/> class.
        /// </summary>
        ~MDBCache()
        {
            // Runs the same cleanup as DisposeAll.
            Uninit();
        }
        #endregion

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        void Uninit()
        {
            // Connections must be closed while m_dictNetworkPath_CacheMDB is still filled, so
            // CloseAllDB runs before the Clear.
            if (m_dictNetworkPath_CachePath != null)
            {
                m_dictNetworkPath_CachePath.Clear ();
                m_dictNetworkPath_CachePath = null;
            }
            if (m_dictNetworkPath_CacheMDB != null)
            {
                // close all cached mdb source connection.
                CloseAllDB();
                m_dictNetworkPath_CacheMDB.Clear();
                m_dictNetworkPath_CacheMDB = null;
            }

            if (m_lstEnteredSharedCatalog != null)
            {
                m_lstEnteredSharedCatalog = null;
            }
        }

        /// <summary>
        /// Close all cached phsical mdb connections.
        /// </summary>
        public void CloseAllDB()
        {
            if (m_dictNetworkPath_CacheMDB != null)
            {
                System.Collections.IDictionaryEnumerator myEnumerator = m_dictNetworkPath_CacheMDB.GetEnumerator();
                myEnumerator.Reset();

                // MoveNext is called exactly Count times, so each step lands on an element as long
                // as the dictionary is not changed during the loop.
                for (int i = 0; i < m_dictNetworkPath_CacheMDB.Count; i++)
                {
                    myEnumerator.MoveNext();
                    CachedMDB cur = (CachedMDB)myEnumerator.Value;
                    // close all connection in network path .
                    ConnectionManager.GetInstance().CloseAllConnection(cur.m_netConnectionId);
                    // close all connection in catelog path.
                    ConnectionManager.GetInstance().CloseAllConnection(cur.m_cacheConnectionId);
                }
            }
        }
        
        /// <summary>
        /// Keys are the network Path of all visited shared mdb files
        /// Values are the cache paths of these files.
        /// </summary>
        /// <param name="catalogPaths">The catalog paths.</param>
        internal void Init(ref string[] catalogPaths)
        {
            // All three collections are created together, guarded by the list; a repeated Init
            // keeps existing entries.
            if (m_lstEnteredSharedCatalog == null)
            {
                m_lstEnteredSharedCatalog = new List<string>();
                m_dictNetworkPath_CachePath = new Dictionary<string, string>();
                m_dictNetworkPath_CacheMDB = new Dictionary<string, CachedMDB>();
            }

            // for files no longer exist or deleted , should also be deleted local from xml file.
            List<XmlNode> lst = DeleteUnusedMDBCacheXml(ref catalogPaths);
            foreach (XmlNode n in lst)
            {
                // Only nodes whose network file is reachable now are mapped. A path already
                // present from an earlier Init is left as it is.
                string mdbName = n.Attributes["path"].Value.ToLower();
                if (!m_dictNetworkPath_CachePath.ContainsKey(mdbName)
                    && File.Exists(mdbName))
                {
                    string cachedPath = n.Attributes["cachepath"].Value;
                    m_dictNetworkPath_CachePath[mdbName] = cachedPath;
                    m_dictNetworkPath_CacheMDB[mdbName] = new CachedMDB(mdbName, cachedPath);
                }
            }
        }

        /// <summary>
        /// Checks the dictionary for the file specified by path.
        /// </summary>
        /// <param name="path">The path of the file to check.</param>
        /// <returns>True if the path is contained in the cachemdb list, false otherwise.</returns>
        internal bool ContainsPath(string path)
        {
            // Case-insensitive through lowercasing; a null path throws.
            return (m_dictNetworkPath_CachePath != null && m_dictNetworkPath_CachePath.ContainsKey(path.ToLower()));
        }

        /// <summary>
        /// The main purpose that I created this function is that I need sync data before execute some sql.
        /// for example, create a view, I rename a table name before I rename the view name, so I need sync first and then
        /// sync down the view be renamed. Now VIEW ,INDEX is so bad in MS Jet Engine. 
        /// Sync a cached mdb file to update network path.
        /// </summary>
        /// <param name="connid">The connid.</param>
        /// <param name="path">The path.</param>
        internal void SyncCachedMDBByPath(int connid, string path)
        {
            if (ContainsPath(path))
            {
                // An unknown path is skipped silently.
                m_dictNetworkPath_CacheMDB[path.ToLower()].Sync(connid);
            }
        }

        /// <summary>
        /// Syncs the cached MDB by connection string.
        /// </summary>
        /// <param name="connid">The connid.</param>
        /// <param name="connstr">The connstr.</param>
        internal void SyncCachedMDBByConnectionStr(int connid, string connstr)
        {
            OleDbConnectionStringBuilder c = new OleDbConnectionStringBuilder(connstr);
            string path = c["Data Source"].ToString();
            SyncCachedMDBByPath(connid, path);
        }
        /// <summary>
        /// Gets the MDB cache path for some file - file fieldname will be the same .
        /// </summary>
        /// <param name="netpath">The netpath.</param>
        /// <param name="doc">The document.</param>
        /// <returns></returns>
        internal string GetMdbCachePath(string netpath, ref XmlDocument doc)
        {
            // Keys are always lowercased, and so are cache file names. Example: for
            // \\srv\share\Parts.mdb, with parts.mdb and parts1.mdb already in the cache folder,
            // the result is parts2.mdb.
            string lowerPath = netpath.ToLower();
            if (m_dictNetworkPath_CachePath.ContainsKey(lowerPath))
            {
                return m_dictNetworkPath_CachePath[lowerPath].ToString();
            }
            else
            {
                string filename = Path.GetFileName(lowerPath);
                string fileNameNoExt = Path.GetFileNameWithoutExtension(lowerPath);
                string ext = Path.GetExtension(lowerPath);

                string cachefolder = CacheFolderPath;
                string cachePath = Path.Combine(cachefolder, filename);
                int num = 1;
                while (File.Exists(cachePath))
                {
                    cachePath = Path.Combine(cachefolder, fileNameNoExt + num.ToString() + ext);
                    ++num;
                }

                // xml document must be open before invoking this method.
                m_dictNetworkPath_CachePath[lowerPath] = cachePath;
                m_dictNetworkPath_CacheMDB[lowerPath] = new CachedMDB(lowerPath, cachePath);
                string xmlPath = Path.Combine(cachefolder, "mdbcache.xml");

                // doc is passed by ref so callers can reuse one loaded document across calls. It
                // is loaded lazily from mdbcache.xml, which Init creates if missing.
                if (doc == null)
                {
                    doc = new XmlDocument ();
                    doc.Load(xmlPath);
                }
                AddMdbNodeToXml(lowerPath, cachePath, doc);
                doc.Save(xmlPath);

                return cachePath;
            }
        }

        /// <summary>
        /// Adds the MDB node to XML.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="cachepath">The cachepath.</param>
        /// <param name="doc">The doc.</param>
        private void AddMdbNodeToXml(string path, string cachepath, XmlDocument doc)
        {
            // Requires the MDBCache root; if it is absent, cacheNode is null and AppendChild
            // throws.
            XmlNode cacheNode = doc.SelectSingleNode("//MDBCache");
            XmlElement newNode = doc.CreateElement("MDB");

            XmlAttribute pathNode = doc.CreateAttribute("path");
            pathNode.Value = path;
            newNode.Attributes.Append(pathNode);

            XmlAttribute cachepathNode = doc.CreateAttribute("cachepath");
            cachepathNode.Value = cachepath;
            newNode.Attributes.Append(cachepathNode);

            cacheNode.AppendChild(newNode);
        }

        /// <summary>
        /// Gets the cache folder path.
        /// </summary>
        /// <value>The cache folder path.</value>
        static string CacheFolderPath
        {
            get
            {
                return Path.Combine(ApplicationConfiguration.MicCurrentUserPath, @"Cache\MDBCache");
            }
        }

        /// <summary>
        /// Deletes the unused MDB cache XML.
        /// </summary>
        /// <param name="catalogPaths">The catalog paths.</param>
        /// <returns></returns>
        private static List<XmlNode> DeleteUnusedMDBCacheXml(ref string[] catalogPaths)
        {
            // Two passes over the per-user cache folder. First, *.mdb files no node references are
            // deleted, and failed deletes are ignored, to be retried on a later Init. Second,
            // nodes whose cache file is not in the folder listing are removed.
            string folder = CacheFolderPath;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string xmlPath = Path.Combine(folder, "mdbcache.xml");

            XmlDocument doc = new XmlDocument();
            if (File.Exists(xmlPath))
            {
                doc.Load(xmlPath);
            }
            else
            {
                // Create Blank file.
                doc.LoadXml("<MDBCache></MDBCache>");
                // An empty root is written so that later SelectSingleNode("//MDBCache") calls find
                // it.
                doc.Save(xmlPath);
            }

            // Read All nodes from xml .
            XmlNodeList lst = doc.SelectNodes("//MDBCache/MDB");

            // If file no longer needed.
            string[] files = Directory.GetFiles(folder, "*.mdb");
            foreach (string file in files)
            {
                bool deleteFile = true;
                foreach (XmlNode n in lst)
                {
                    if (n.Attributes["cachepath"].Value.ToLower() == file.ToLower())
                    {
                        deleteFile = false;
                        break;
                    }
                }
                if (deleteFile)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }

            // Delete xml node which it's useless .
            List<XmlNode> returnlist = new List<XmlNode>();
            foreach (XmlNode n in lst)
            {
                // Delete xml node which it's useless.
                string cachePath = n.Attributes["cachepath"].Value.ToLower();
                bool deleteNode = true;
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].ToLower() == cachePath)
                    {
                        deleteNode = false;
                        break;
                    }
                }
                if(deleteNode)
                {
                    doc.SelectSingleNode("//MDBCache").RemoveChild(n);
                    // Saved after each removal.
                    doc.Save(xmlPath);
                }
                else
                {
                    // If this node is still useful.
                    string path = n.Attributes["path"].Value.ToLower();
                    // A node kept in the XML but not named in catalogPaths keeps its cache file
                    // but is not returned, so it is not loaded into the maps.
                    for (int j = 0; j < catalogPaths.Length; j++)
                    {
                        if (catalogPaths[j].ToLower() == path)
                        {
                            returnlist.Add(n);
                            break;
                        }
                    }
                }
            }
            return returnlist;
        }

        /// <summary>
        /// reinstall device data editor, all mdb cache xml, and all *.mdb in local dir must be clear
        /// </summary>
        public static void ClearCache()
        {
            // Deletes every file in the folder, mdbcache.xml included, ignoring failures. It does
            // not touch an instance's in-memory maps.
            string folder = CacheFolderPath;
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder);
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Afters the rebuild.
        /// </summary>
        /// <param name="catalogPath">The catalog path.</param>
        public void AfterRebuild(string catalogPath)
        {
            // Delete file existing.
            catalogPath = catalogPath.ToLower();
            if (m_dictNetworkPath_CachePath != null
                && m_dictNetworkPath_CachePath.ContainsKey(catalogPath))
            {
                // Only catalogs already cached are re-copied.
                m_dictNetworkPath_CacheMDB[catalogPath].ReCopyWithLock();
            }
        }

        /// <summary>
        /// Syncs the cached MDB if needed.
        /// </summary>
        public void SyncIfNeed()
        {
            // no compact and repair jobs being used now , it's dirt .
            if (m_dictNetworkPath_CacheMDB == null || !m_isDirt)
            {
                return;
            }
            try
            {
                // still be dirt.
                bool isdirt = false;

                System.Collections.IDictionaryEnumerator myEnumerator = m_dictNetworkPath_CacheMDB.GetEnumerator();
                myEnumerator.Reset();

                for (int i = 0; i < m_dictNetworkPath_CacheMDB.Count; i++)
                {
                    myEnumerator.MoveNext();
                    CachedMDB cur = (CachedMDB)myEnumerator.Value;
                    // if it's dirt and over 4 sec of that time , the we will Synchronize it .
                    if (cur.m_isDirt)
                    {
                        // Debounces syncing. If the last sync was at 10:00:00, a call at 10:00:03
                        // (3 s) is skipped and m_isDirt stays true so a later call retries, while
                        // a call at 10:00:05 syncs.
                        TimeSpan timespan = DateTime.Now.Subtract(cur.m_LastSyncTime);

                        // over 4 seconds .
                        if (timespan.TotalSeconds > 4)
                        {
                            bool needcloseconn = false;
                            // Without a live network connection a temporary one is opened and
                            // closed after the sync. Otherwise the existing one is resumed and
                            // hung up again afterwards.
                            if (!ConnectionManager.GetInstance().IsConnectionIdExist(cur.m_netConnectionId))
                            {
                                // Network Id
                                cur.m_netConnectionId = MDBProxy.Proxy.NewConnection_MDB(cur.m_netpath);

                                // need close the connection because it's created now .
                                needcloseconn = true;
                            }
                            else
                            {
                                ConnectionManager.GetInstance().ResumeConnection(cur.m_netConnectionId);
                            }

                            // Sync to Cache path and set the flag to false.
                            try
                            {
                                // sync with network mdb.
                                cur.Sync(cur.m_netConnectionId);
                            }
                            finally
                            {
                                // Runs even if Sync throws, so the connection is always left hung
                                // up.
                                ConnectionManager.GetInstance().HangUpConnection(cur.m_netConnectionId);

                                if (needcloseconn)
                                {
                                    ConnectionManager.GetInstance().CloseConnection(cur.m_netConnectionId);
                                }
                            }
                        }
                        else
                        {
                            // if become dirt again , we should sync again only after 4 secs.
                            isdirt = true;
                        }
                    }
                }

                // set the flag now .
                m_isDirt = isdirt;
            }
            catch(Exception ex)
            {
                // Errors are logged and not rethrown.
                ErrorLog.OutOnStartUp("SyncIfNeed Error", ex.Message);
            }
        }

        /// <summary>
        /// Checks if any file is in use within passed dir
        /// </summary>
        /// <param name="dir">The dir.</param>
        /// <param name="isReadLog">if set to <c>true</c> [is read log].</param>
        /// <param name="returnFileName">FileName</param>
        /// <returns>
        /// True if any file is in use within passed dir - meaning that another user is currently editing
        /// this catalog.
        /// </returns>
        private static bool IsFileInUse(string dir, bool isReadLog, ref string returnFileName)
        {
            // Opening each file for write with FileShare.Read fails while another process holds it
            // open for writing. Any exception, access denied included, counts as in use, and the
            // first such file is returned. A log left behind but not held open passes the probe
            // and does not block.
            bool bReturn = false;
            string[] files = Directory.GetFiles(dir);
            int i;
            for (i = 0; i < files.Length; ++i)
            {
                FileStream fs = null;
                string file = files[i];
                // Readers skip files whose name contains "EnterRead" (a case-sensitive match), so
                // readers never block each other. Writers, and readers facing a writer, are
                // blocked. With no files at all this returns false.
                if (isReadLog == false || (isReadLog == true && (file.IndexOf("EnterRead") < 0)))
                {
                    try
                    {
                        fs = new FileStream(file, FileMode.Open, System.IO.FileAccess.Write, FileShare.Read);
                        bReturn = false;
                    }
                    catch (Exception)
                    {
                        bReturn = true;            // stream must be open so another user is still editing
                    }
                    finally
                    {
                        if (fs != null)
                        {
                            fs.Close();
                            fs.Dispose();
                        }
                    }
                    if (bReturn)
                    {
                        returnFileName = file;
                        return bReturn;
                    }
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Enters the shared catalog.
        /// </summary>
        /// <param name="catalogPath">The catalog path.</param>
        /// <param name="enterInfor">The enter infor.</param>
        /// <param name="allowCancel">if set to <c>true</c> [allow cancel].</param>
        /// <param name="isLocalCatalog">if set to <c>true</c> [is local catalog].</param>
        /// <returns></returns>
        public StreamWriter EnterSharedCatalog(string catalogPath, string enterInfor, bool allowCancel, ref bool isLocalCatalog, bool isRead, ref string logNamePath)
        {
            // Make sure that filename is lower case
            catalogPath = catalogPath.ToLower();

            // Only catalogs with a cache entry get a lock log; all others are reported as local
            // and get null. A catalog this instance has already entered also returns null without
            // a new lock, and ExitSharedCatalog ignores a null writer.
            if (m_dictNetworkPath_CachePath != null && m_dictNetworkPath_CachePath.ContainsKey(catalogPath))
            {
                // this is a shared catalog - 
                isLocalCatalog = false;

                // Fix issue: ECDB applications see missing catalogs after upgrade . Lock the files to check if someone is using it .
                if (m_lstEnteredSharedCatalog.Contains(catalogPath))
                    return null;

                // Create a directory called "EnterLog" if it does not exist in the same directory as the catalog.
                string folder = Path.Combine(Directory.GetParent(catalogPath).FullName, "EnterLog");
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                // Loops until the lock is taken, the user cancels, or reading the holder's log
                // fails. Each Retry rescans the whole EnterLog folder.
                while (true)
                {
                    // open a stream for each file to check to ensure that no one else is editing the catalog
                    string szLogFileName = string.Empty;
                    if (IsFileInUse(folder, isRead, ref szLogFileName)) //so if error, should return
                    {
                        // somone is still editing the catalog
                        StreamReader editingStream = null;
                        try
                        {
                            // FileShare.ReadWrite is required because the holder keeps the file
                            // open for writing. Its first line is the user name the holder wrote
                            // on entry.
                            editingStream = new StreamReader(new FileStream(szLogFileName, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite));
                            MsgDialogResult result = MsgBox.Show(string.Format("The catalog is currently being edited by another user:\n\nCatalog path: {0}\nLocked by user: {1}\n\nPress Retry to try again.", catalogPath, editingStream.ReadLine()), "Warning", MsgBoxButtons.RetryCancel, MsgBoxIcon.Warn);
                            editingStream.Close();
                            editingStream.Dispose();
                            editingStream = null;
                            if (result == MsgDialogResult.Cancel)
                            {
                                // When allowCancel is false, a second prompt is shown and
                                // answering No keeps retrying. Breaking out returns null with
                                // isLocalCatalog false and no lock taken.
                                if (allowCancel || MsgBox.Show(string.Format("If you cancel this operation the catalog may not be updated properly.  Are you sure you want to cancel?"), "Warning", MsgBoxButtons.YesNo, MsgBoxIcon.Warn) != MsgDialogResult.No )
                                    break;
                            }
                        }
                        catch(Exception ex) // exit error and say return;
                        {
                            ErrorLog.OutOnStartUp("Error", string.Format("Fail to read file: {0}\n\nReason: {1}", szLogFileName, ex.Message));
                            break;
                        }
                    }
                    else
                    {
                        // No one is using. We go ahead and enter the shared catalog.
                        string filename = string.Empty;
                        // The uppercase GUID gives every entry its own file; the
                        // EnterRead/EnterWrite prefix is what IsFileInUse filters on.
                        string id = System.Guid.NewGuid().ToString();
                        id = id.ToUpper();
                        if (isRead == true)
                            filename = "EnterRead" + id + ".log";
                        else
                            filename = "EnterWrite" + id + ".log";

                        filename = Path.Combine(folder, filename);
                        // FileShare.Read lets other users read the name and info below, but makes
                        // their write-open probe in IsFileInUse fail; that failure is the lock.
                        // The writer must stay open until ExitSharedCatalog.
                        StreamWriter writer = new StreamWriter(new FileStream(filename, FileMode.OpenOrCreate, System.IO.FileAccess.Write, FileShare.Read));
                        writer.WriteLine(DBDevice.UserName);
                        writer.WriteLine(enterInfor);
                        // Flushed so other users can read who holds the catalog while the file
                        // stays open.
                        writer.Flush();
                        // ExitSharedCatalog needs this path to delete the log.
                        logNamePath = filename;
                        // Fix issue: ECDB applications see missing catalogs after upgrade . This is the count number of active mdb openings.
                        m_lstEnteredSharedCatalog.Add(catalogPath);

                        return writer;
                    }
                }
            }
            else
            {
                // Also reached for catalogs without a cache entry; null is returned.
                isLocalCatalog = true;
            }
            return null;
        }

        /// <summary>
        /// Exits the shared catalog.
        /// </summary>
        /// <param name="sw">The sw.</param>
        /// <param name="logName">Name of the log.</param>
        public void ExitSharedCatalog(StreamWriter sw, string logName)
        {
            if (sw != null)
            {
                // Our own handle shares only Read, so the log file can only be deleted after it is
                // closed.
                sw.Close();
                sw.Dispose();
                sw = null;

                File.Delete(logName);
                // Removes the most recent entry whatever catalog logName belongs to, so exits must
                // come in reverse order of enters.
                m_lstEnteredSharedCatalog.RemoveAt(m_lstEnteredSharedCatalog.Count - 1);
            }
        }
    }
}
