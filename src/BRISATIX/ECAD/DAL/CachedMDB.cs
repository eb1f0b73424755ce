/*
 * Keeps a local copy of a shared network Access file up to date, using a changelog table kept in
 * both files. The constructor runs Init, which opens the network file, makes sure both files have
 * the changelog table, copies the network file to the cache path if needed, opens the copy, runs
 * one Sync and then closes the network connection. A FileSystemWatcher marks this object and
 * MDBCache dirty when the network file is written. Sync compares the newest changelog ids in the
 * two files. It then either replays newer network entries onto the cache row by row, or recopies
 * the whole file under the shared-catalog lock. Most reads and writes of the network file sit
 * between EnterSharedCatalog and ExitSharedCatalog.
 */
using System;
using System.Data;
using System.Threading;
using System.IO;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Windows.Forms;
using BaseUtility;
using MDBProxy;

namespace BRISATIX.ECAD.DAL
{
    /// <summary> Cached MDB
    /// </summary>
    internal class CachedMDB
    {
        /// <summary>
        /// Init runs before the watcher is created, so writes that Init itself makes to the network
        /// file (such as creating changelog) do not raise Changed. The watcher looks only at the
        /// one file name and only at LastWrite changes.
        /// </summary>
        public CachedMDB(string netpath, string cachepath)
        {
            m_netpath = netpath;
            m_cachepath = cachepath;
            this.Init();

            MdbWatcher = new FileSystemWatcher(Directory.GetParent(netpath).FullName, Path.GetFileName(netpath));
            MdbWatcher.NotifyFilter = NotifyFilters.LastWrite;
            MdbWatcher.Changed += new FileSystemEventHandler(MdbWatcher_Changed);
            MdbWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Path of the shared network file; it is also the key passed to every EnterSharedCatalog
        /// call.
        /// </summary>
        internal string m_netpath;

        /// <summary>
        /// Local copy of the network file; ReCopy overwrites it completely.
        /// </summary>
        private string m_cachepath;

        private FileSystemWatcher MdbWatcher;

        /// <summary>
        /// Set from the watcher's thread in MdbWatcher_Changed and cleared in the finally block of
        /// Sync, whether or not the sync succeeded.
        /// </summary>
        internal bool m_isDirt = false;

        /// <summary>
        /// Read in Init and again in every ReCopy; while true, the network-side changelog check
        /// makes no schema changes.
        /// </summary>
        internal bool m_isReadOnly = false;

        /// <summary>
        /// -1 means no connection is open. Init opens this connection and closes it in its finally
        /// block, so later Sync calls must pass in their own network connection id.
        /// </summary>
        internal int m_netConnectionId = -1;

        /// <summary>
        /// Replaced by each ReCopy, which closes the old connection first when it is 0 or more.
        /// </summary>
        internal int m_cacheConnectionId = -1;

        /// <summary>
        /// Stamped at the end of every Sync, including ones that failed.
        /// </summary>
        internal DateTime m_LastSyncTime = DateTime.Now;

        /// <summary>
        /// Write time of the network file when it was last copied. It starts as the construction
        /// time, which the file's write time will not normally equal, so the first ReCopy goes
        /// ahead and copies.
        /// </summary>
        internal DateTime m_LastNetFileTime = DateTime.Now;

        /// <summary>
        ///  Destructor
        /// </summary>
        ~CachedMDB()
        {
            // Disposing the watcher stops further Changed events from reaching this object once it
            // is finalized.
            if (MdbWatcher != null)
            {
                MdbWatcher.Dispose();
                MdbWatcher = null;
            }
        }

        /// <summary>
        /// Check if the File is Read-Only
        /// </summary>
        /// <param name="fPath">File Path</param>
        /// <returns>true: the file is read only</returns>
        internal bool IsFileReadOnly(string fPath)
        {
            // Masks out the ReadOnly bit, so other attributes on the file such as Archive or
            // Hidden do not affect the result.
            return (File.GetAttributes(fPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        private void Init()
        {
            // Must be read before the network check, because CheckCatalogChangeLogTable(false)
            // does nothing for a read-only network file.
            m_isReadOnly = IsFileReadOnly(m_netpath);
            m_netConnectionId = Proxy.NewConnection_MDB(m_netpath);
            try
            {
                if (!m_isReadOnly)
                {
                    // The network changelog is fixed before any copy is made, so a fresh cache
                    // copy already contains the table.
                    CheckCatalogChangeLogTable(false);
                }
                // An existing cache file is reused as it is; the Sync below either brings it up to
                // date or recopies it.
                if (!File.Exists(m_cachepath))
                {
                    File.Copy(m_netpath, m_cachepath);
                }
                // Clears attributes such as ReadOnly that File.Copy carries over from the network
                // file, so the cache can be written.
                File.SetAttributes(m_cachepath, FileAttributes.Normal);
                // If the existing cache cannot be opened or its changelog cannot be fixed, the
                // cache is recopied under the lock and the check is tried once more; a second
                // failure propagates out of the constructor.
                try
                {
                    m_cacheConnectionId = Proxy.NewConnection_MDB(m_cachepath);
                    CheckCatalogChangeLogTable(true);
                }
                catch (Exception ex)
                {
                    ErrorLog.OutOnStartUp("Init Error", ex.Message);
                    this.ReCopyWithLock();
                    CheckCatalogChangeLogTable(true);
                }
                // Done while the network connection is still open; the finally block closes it
                // afterwards even if Sync throws.
                Sync(m_netConnectionId);
            }
            finally
            {
                ConnectionManager.GetInstance().CloseConnection(m_netConnectionId);
            }
        }

        /// <summary>
        /// A null writer means the shared-catalog lock was not obtained. In that case nothing is
        /// copied and the method returns without an error. The lock file path comes back through
        /// the ref argument and must be handed back to ExitSharedCatalog.
        /// </summary>
        internal void ReCopyWithLock()
        {
            bool isConverted = false;
            string strLockFilePath = string.Empty;
            //Exit if failed to lock the shared catalog
            StreamWriter writer = MDBCache.GetInstance().EnterSharedCatalog(m_netpath, "Updating buffer for the catalog", true, ref isConverted, true, ref strLockFilePath);
            if (writer == null)
            {
                return;
            }
            try
            {
                this.ReCopy();
            }
            finally
            {
                MDBCache.GetInstance().ExitSharedCatalog(writer, strLockFilePath);
            }
        }

        internal void ReCopy()
        {
            // Skips the copy when the network file has not been written since the last copy. For
            // example, if both times are 10:05:00 the method returns before touching the cache
            // connection.
            DateTime lastWriteTime = File.GetLastWriteTime(m_netpath);
            if (lastWriteTime == m_LastNetFileTime)
            {
                return;
            }
            Cursor.Current = Cursors.WaitCursor;
            if (m_cacheConnectionId >= 0)
            {
                // The cache connection is closed before File.Copy overwrites the file it has open.
                Proxy.CloseConnection(ref m_cacheConnectionId);
            }
            // Processes pending window messages before the file is replaced.
            Application.DoEvents();
            m_isReadOnly = IsFileReadOnly(m_netpath);
            // overwrite=true replaces the existing cache file.
            File.Copy(m_netpath, m_cachepath, true);
            File.SetAttributes(m_cachepath, FileAttributes.Normal);
            m_cacheConnectionId = Proxy.NewConnection_MDB(m_cachepath);
            // Recorded only after the copy and reconnect succeed, so if either fails the next call
            // tries the copy again.
            m_LastNetFileTime = lastWriteTime;
            Cursor.Current = Cursors.Default;
        }
    
     
        /// <summary>
        /// Check synchronize logtable
        /// </summary>
        /// <param name="isBuffer">true to check the local cache file, false to check the network catalog</param>
        private void CheckCatalogChangeLogTable(Boolean isBuffer)
        {
            // Each call fixes at most one problem in changelog: a missing table, missing columns,
            // the wrong id type in the cache, or a wrong objectname length. Columns are sorted by
            // name (act, changetime, id, objectname, objecttype), so index 2 is id and index 3 is
            // objectname. Any count below five is treated as a missing id column.
            string sql = null;
            DataRow[] drs;
            if (isBuffer)//cache file
            {
                drs = Proxy.GetOleDbSchemaTable(m_cacheConnectionId, OleDbSchemaGuid.Columns, new object[] { null, null, "changelog", null }).Select(string.Empty, "CoLUMN_NAME");
                if (drs.Length == 0)
                {
                    // The cache uses a plain Int id because its ids are copied from the network
                    // log rather than generated.
                    sql = "create table changelog(id Int not null PRIMARY KEY, objecttype varchar(50) not null, objectname varchar(255) not null, act varchar(50) not null, changetime datetime not null)";
                }
                else if (drs.Length < 5)
                {
                    sql = "alter table changelog add column id Int not null PRIMARY KEY";
                }
                else if (drs[2]["CoLUMN_NAME"].ToString() == "id" && drs[2]["DATA_TYPE"].ToString() != "3")
                {
                    sql = "alter table changelog alter column id Int";
                }
                else if (drs[3]["CoLUMN_NAME"].ToString() == "objectname" && drs[3]["CHARACTER_MAXIMUM_LENGTH"].ToString() != "255")
                {
                    sql = "alter table changelog alter column objectname varchar(255)";
                }
                else
                {
                    return;
                }
                Proxy.ExecuteSQL(m_cacheConnectionId, sql);
            }
            else//network catalog
            {
                // A read-only network file is never inspected or changed here.
                if (m_isReadOnly)//readonly
                {
                    return;
                }
                drs = null;

                //at first, Lock file and check whether the primary key is created
                bool isConverted = false;
                string strLockFilePath = string.Empty;
                // The schema is read under the lock, which is released before the decision is
                // made; the change below takes the lock again with different flags.
                StreamWriter writer = MDBCache.GetInstance().EnterSharedCatalog(m_netpath, "Initializing the catalog", false, ref isConverted, true, ref strLockFilePath);
                try
                {
                    drs = Proxy.GetOleDbSchemaTable(m_netConnectionId, OleDbSchemaGuid.Columns, new object[] { null, null, "changelog", null }).Select(string.Empty, "CoLUMN_NAME");
                }
                finally
                {
                    //at last, release file
                    MDBCache.GetInstance().ExitSharedCatalog(writer, strLockFilePath);
                }

                if (drs.Length == 0)
                {
                    // On the network side id is COUNTER, so Access assigns increasing ids to new
                    // log entries, and Sync depends on those ids to order the entries.
                    sql = "create table changelog(id COUNTER PRIMARY KEY, objecttype varchar(50) not null, objectname varchar(255) not null, act varchar(50) not null, changetime datetime not null)";
                }
                else if (drs.Length < 5)
                {
                    sql = "alter table changelog add column id COUNTER PRIMARY KEY";
                }
                else if (drs[3]["CoLUMN_NAME"].ToString() == "objectname" && drs[3]["CHARACTER_MAXIMUM_LENGTH"].ToString() != "255")
                {
                    sql = "alter table changelog alter column objectname varchar(255)";
                }
                else
                {
                    return;
                }
                writer = MDBCache.GetInstance().EnterSharedCatalog(m_netpath, "Creating changelog Table", false, ref isConverted, false, ref strLockFilePath);
                try
                {
                    Proxy.ExecuteSQL(m_netConnectionId, sql);
                }
                finally
                {
                    MDBCache.GetInstance().ExitSharedCatalog(writer, strLockFilePath);
                }
            }
        }

        /// <summary>
        /// Runs on the watcher's thread and only raises the flags; the actual sync happens the next
        /// time Sync is called.
        /// </summary>
        private void MdbWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            MDBCache.m_isDirt = this.m_isDirt = true;
        }

        /// <summary>
        /// Synchronize local buffer cache file with network catalog by the parameter of connection Id
        /// </summary>
        /// <param name="netconnid">network connection id</param>
        internal void Sync(int netconnid)
        {
            try
            {
                // The outer loop runs at most once: it either returns after the check, the recopy
                // or SyncData, or it breaks after the recovery recopy.
                int i = 0;
                while (true)
                {
                    try
                    {
                        DataTable dtNetLog = null;
                        DataTable dtCacheLog = null;
                        
                        
                        // The lock covers the check and any full recopy, but SyncData runs outside
                        // it.
                        lock (this)
                        {
                            bool isCopyNeeded;

                            if (!IsNeedSync(ref dtNetLog, ref dtCacheLog, netconnid, m_cacheConnectionId, out isCopyNeeded))
                            {
                                return;
                            }
                            if (isCopyNeeded)
                            {
                                this.ReCopyWithLock();
                                return;
                            }
                        }

                        SyncData(dtNetLog, dtCacheLog, netconnid, m_cacheConnectionId);

                        return;
                    }
                    catch (Exception ex)
                    {
                        // Errors whose message mentions changelog are not logged, but every
                        // exception still goes on to the recovery recopy below.
                        if (ex.Message.IndexOf("changelog") < 0)
                        {
                            ErrorLog.OutOnStartUp("Sync Error", ex.Message);
                        }
                    }
                 
                    // Recovery retries ReCopyWithLock with sleeps of 600, 1200 and 1800 ms; the
                    // fourth failure (i = 4) is rethrown. ReCopy still skips the copy if the
                    // network file's write time equals the last copy.
                    i = 0;
                    while (true)
                    {
                        try
                        {
                            Application.DoEvents();
                            this.ReCopyWithLock();
                        }
                        catch (Exception ex1)
                        {
                            ErrorLog.OutOnStartUp("ReCopy Error", ex1.Message);
                            i++;
                            if (i > 3)
                            {
                                throw ex1;
                            }
                            Thread.Sleep(i * 600);
                            continue;
                        }
                        break;
                    }
                    break;
                }
            }
            finally 
            {
                // Runs whether Sync returned, recopied or threw, so the dirty flag is always
                // cleared.
                m_isDirt = false;
                m_LastSyncTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Is need to synchronize between Cache and Catalog with parameter of dtNetLog.Rows.Count
        /// </summary>
        private bool IsNeedSync(ref DataTable dtNetLog, ref DataTable dtCacheLog, int netConnectionId, int cacheConnectionId, out bool needCopy)
        {
            // Returns false when nothing is needed. If it returns true with needCopy false,
            // SyncData replays the log; with needCopy true, the whole file is recopied. The full
            // network log is read newest first while the lock is held.
            needCopy = false;
            //get data
            string sql = "select * from changelog order by id desc";
            bool isConverted = false;
            string strLockFilePath = string.Empty;
            StreamWriter writer = MDBCache.GetInstance().EnterSharedCatalog(m_netpath, "Will synchronize the catalog", true, ref isConverted, true, ref strLockFilePath);
            try
            {
                dtNetLog = Proxy.GetTable(netConnectionId, sql);
            }
            finally
            {
                MDBCache.GetInstance().ExitSharedCatalog(writer, strLockFilePath);
            }
            //clean up log table when it over 500 rows 
            if (dtNetLog.Rows.Count > 500)
            {
                sql = "delete from changelog";
                //need lock file if do updating
                writer = MDBCache.GetInstance().EnterSharedCatalog(m_netpath, "Clear changelog data", true, ref isConverted, false, ref strLockFilePath);
                try
                {
                    Proxy.ExecuteSQL(netConnectionId, sql);
                }
                finally
                {
                    MDBCache.GetInstance().ExitSharedCatalog(writer, strLockFilePath);
                }

                needCopy = true;
                return true;
            }

            sql = "select top 1 * from changelog order by id desc";
            dtCacheLog = Proxy.GetTable(cacheConnectionId, sql);
            // If either table is null, the result is false and nothing is synced.
            if (dtNetLog != null && dtCacheLog != null)
            {
                if (dtNetLog.Rows.Count == 0 && dtCacheLog.Rows.Count == 0)
                {
                    return false;
                }

                // An empty cache log with a non-empty network log means every network entry is
                // replayed.
                if (dtNetLog.Rows.Count > 0 && dtCacheLog.Rows.Count == 0)
                {
                    return true;
                }
                // A non-empty cache log with an empty network log means the network log was
                // cleared, so only a full copy will do.
                if (dtNetLog.Rows.Count == 0)
                {
                    needCopy = true;
                    return true;
                }

                int netmaxid = Convert.ToInt32(dtNetLog.Rows[0]["id"]);
                int localmaxid = Convert.ToInt32(dtCacheLog.Rows[0]["id"]);

                // Example: network ids 10, 9, 8, 7 and cache id 8 means entries 9 and 10 are
                // replayed. A network maximum of 12 against a cache id of 15, or network ids 20 to
                // 18 against cache id 8 (8 is no longer in the log), both force a copy.
                if (netmaxid != localmaxid)
                {
                    if (netmaxid < localmaxid || dtNetLog.Select("id=" + localmaxid).Length == 0)
                    {
                        needCopy = true;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Synchronize log table data by connection ID
        /// </summary>
        /// <param name="dtNetLog">Network DAta Set</param>
        /// <param name="dtCacheLog">Cache DataSet</param>
        /// <param name="netConnectionId">Network connection ID</param>
        /// <param name="cacheConnectionId">cache connection ID</param>
        private void SyncData(DataTable dtNetLog, DataTable dtCacheLog, int netConnectionId, int cacheConnectionId)
        {
            // Takes the network entries newer than the cache's single log row, sorted by ascending
            // id so that changes are applied in the order they were made. An empty cache log
            // selects every entry. Example: cache id 8 and network ids 7 to 10 gives 9 then 10.
            DataRow[] drs = null;

            if (dtCacheLog.Rows.Count > 0)
            {
                DataRow dr = dtCacheLog.Rows[0];
                drs = dtNetLog.Select(string.Format("id>{0}", dr["id"]), "id asc");
            }
            else
            {
                drs = dtNetLog.Select(string.Empty, "id asc");
            }
            bool isConverted = false;
            string strLockFilePath = string.Empty;
            // The lock is held while each row is read from the network file; UpdateCacheLog writes
            // only to the cache and runs after the lock is released.
            StreamWriter writer = MDBCache.GetInstance().EnterSharedCatalog(m_netpath, "Synchronizing the catalog", true, ref isConverted, true, ref strLockFilePath);
            try
            {
                foreach (DataRow dr in drs)
                {
                    UpdateRow(dr, netConnectionId, cacheConnectionId);
                }
            }
            finally
            {
                MDBCache.GetInstance().ExitSharedCatalog(writer, strLockFilePath);
            }
            UpdateCacheLog(dtNetLog, cacheConnectionId);
        }
        /// <summary>
        /// Update data table rows
        /// </summary>
        /// <param name="row"> row data</param>
        /// <param name="sourceConnnectionId">Source connection ID</param>
        /// <param name="destinationConnectionId">Destination connection ID</param>
        private void UpdateRow(DataRow row, int sourceConnnectionId, int destinationConnectionId)
        {
            // Maps objecttype to its key column and turns the log entry into one statement run on
            // the destination. Insert and update both reread the current source row and upsert it,
            // so the cache gets the row's present state rather than the logged action. Single
            // quotes are doubled, so a name A'B becomes A''B. An unknown act or "other" produces
            // no statement.
            string act = row["act"].ToString().ToLower();
            string objecttype = row["objecttype"].ToString().ToLower();
            string sql = string.Empty;
            string updateSql = string.Empty;
            DataTable dtsource = null, dtdest = null;
            string strFieldName = string.Empty;
            switch (objecttype)
            {
                case "blkinfo":
                    strFieldName = "blkName";
                    break;
                case "devinfo":
                    strFieldName = "devFamily";
                    break;
                case "macroinfo":
                // MacroInfo and TitleBlockInfo are both keyed by mcrName.
                case "titleblockinfo":
                    strFieldName = "mcrName";
                    break;
            }
            switch (act)
            {
                case "insert":
                case "update":
                    // The lowercased objecttype is used directly as the table name, and the same
                    // query runs against both connections.
                    sql = string.Format("select * from {0} where {1} ='{2}'", objecttype, strFieldName, row["objectname"].ToString().Replace("'", "''"));
                    dtsource = Proxy.GetTable(sourceConnnectionId, sql);
                    dtdest = Proxy.GetTable(destinationConnectionId, sql);
                    // If the source row no longer exists, nothing is written for this entry; a
                    // later delete entry in the log removes it from the cache.
                    if (dtsource != null && dtsource.Rows.Count > 0)
                    {
                        DataRow sourcerow = dtsource.Rows[0];
                        switch (objecttype)
                        {
                            case "blkinfo":
                                // The insert writes the key and anum; the update branch leaves
                                // both unchanged and matches on the key. type and date_modify are
                                // written without quote doubling.
                                if (dtdest == null || dtdest.Rows.Count == 0)
                                {
                                    updateSql = string.Format("insert into BlkInfo(blkName,anum,blkDesc,desc_id,type,date_modify,category,blkSymXML) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                                        sourcerow["blkName"].ToString().Replace("'", "''"),
                                        sourcerow["anum"].ToString().Replace("'", "''"),
                                        sourcerow["blkDesc"].ToString().Replace("'", "''"),
                                        sourcerow["desc_id"].ToString().Replace("'", "''"),
                                        sourcerow["type"].ToString(),
                                        sourcerow["date_modify"].ToString(),
                                        sourcerow["category"].ToString().Replace("'", "''"),
                                        sourcerow["blkSymXML"].ToString().Replace("'", "''"));
                                }
                                else
                                {
                                    updateSql = string.Format("update BlkInfo set blkDesc='{0}',desc_id='{1}',type='{2}',date_modify='{3}',category='{4}',blkSymXML='{5}' where blkName='{6}'",
                                        sourcerow["blkDesc"].ToString().Replace("'", "''"),
                                        sourcerow["desc_id"].ToString().Replace("'", "''"),
                                        sourcerow["type"].ToString(),
                                        sourcerow["date_modify"].ToString(),
                                        sourcerow["category"].ToString().Replace("'", "''"),
                                        sourcerow["blkSymXML"].ToString().Replace("'", "''"),
                                        sourcerow["blkName"].ToString().Replace("'", "''"));
                                }
                                break;
                            case "devinfo":
                                if (dtdest == null || dtdest.Rows.Count == 0)
                                {
                                    // devSymName goes through Utility.DistinctSymbolNames before
                                    // it is stored, in both the insert and the update.
                                    updateSql = string.Format("insert into DevInfo(devFamily,anum,devDesc,desc_id,devSymName,date_modify,category,devFamilyXML) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                                        sourcerow["devFamily"].ToString().Replace("'", "''"),
                                        sourcerow["anum"].ToString().Replace("'", "''"),
                                        sourcerow["devDesc"].ToString().Replace("'", "''"),
                                        sourcerow["desc_id"].ToString().Replace("'", "''"),
                                        BaseUtility.Utility.DistinctSymbolNames(sourcerow["devSymName"].ToString()).Replace("'", "''"),
                                        sourcerow["date_modify"].ToString(),
                                        sourcerow["category"].ToString().Replace("'", "''"),
                                        sourcerow["devFamilyXML"].ToString().Replace("'", "''"));
                                }
                                else
                                {
                                    updateSql = string.Format("update DevInfo set devDesc='{0}',desc_id='{1}',devSymName='{2}',date_modify='{3}',category='{4}',devFamilyXML='{5}' where devFamily='{6}'",
                                        sourcerow["devDesc"].ToString().Replace("'", "''"),
                                        sourcerow["desc_id"].ToString().Replace("'", "''"),
                                        BaseUtility.Utility.DistinctSymbolNames(sourcerow["devSymName"].ToString()).Replace("'", "''"),
                                        sourcerow["date_modify"].ToString(),
                                        sourcerow["category"].ToString().Replace("'", "''"),
                                        sourcerow["devFamilyXML"].ToString().Replace("'", "''"),
                                        sourcerow["devFamily"].ToString().Replace("'", "''"));
                                }
                                break;
                            case "macroinfo":
                                if (dtdest == null || dtdest.Rows.Count == 0)
                                {
                                    updateSql = string.Format("insert into MacroInfo(mcrName,anum,mcrDesc,desc_id,date_modify,category,mcrXML) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}')", sourcerow["mcrName"].ToString().Replace("'", "''"), sourcerow["anum"].ToString().Replace("'", "''"), sourcerow["mcrDesc"].ToString().Replace("'", "''"), sourcerow["desc_id"].ToString().Replace("'", "''"), sourcerow["date_modify"].ToString(), sourcerow["category"].ToString().Replace("'", "''"), sourcerow["mcrXML"].ToString().Replace("'", "''"));
                                }
                                else
                                {
                                    updateSql = string.Format("update MacroInfo set mcrDesc='{0}',desc_id='{1}',date_modify='{2}',category='{3}',mcrXML='{4}' where mcrName='{5}'", sourcerow["mcrDesc"].ToString().Replace("'", "''"), sourcerow["desc_id"].ToString().Replace("'", "''"), sourcerow["date_modify"].ToString(), sourcerow["category"].ToString().Replace("'", "''"), sourcerow["mcrXML"].ToString().Replace("'", "''"), sourcerow["mcrName"].ToString().Replace("'", "''"));
                                }
                                break;
                            case "titleblockinfo":
                                if (dtdest == null || dtdest.Rows.Count == 0)
                                {
                                    // TitleBlockInfo has no desc_id column, unlike the other three
                                    // tables.
                                    updateSql = string.Format("insert into TitleBlockInfo(mcrName,anum,mcrDesc,date_modify,category,mcrXML) values('{0}','{1}','{2}','{3}','{4}','{5}')", sourcerow["mcrName"].ToString().Replace("'", "''"), sourcerow["anum"].ToString().Replace("'", "''"), sourcerow["mcrDesc"].ToString().Replace("'", "''"), sourcerow["date_modify"].ToString(), sourcerow["category"].ToString().Replace("'", "''"), sourcerow["mcrXML"].ToString().Replace("'", "''"));
                                }
                                else
                                {
                                    updateSql = string.Format("update TitleBlockInfo set mcrDesc='{0}',date_modify='{1}',category='{2}',mcrXML='{3}' where mcrName='{4}'", sourcerow["mcrDesc"].ToString().Replace("'", "''"), sourcerow["date_modify"].ToString(), sourcerow["category"].ToString().Replace("'", "''"), sourcerow["mcrXML"].ToString().Replace("'", "''"), sourcerow["mcrName"].ToString().Replace("'", "''"));
                                }
                                break;
                        }
                    }
                    break;
                case "delete":
                    // Deletes by key in the destination without reading the source.
                    updateSql = string.Format("delete from {0} where {1} = '{2}'", objecttype, strFieldName, row["objectname"].ToString().Replace("'", "''"));
                    break;
                case "other":
                    break;


            }
            if (updateSql != string.Empty)
            {
                // Each statement is logged with the destination connection id before it runs.
                ErrorLog.Out(destinationConnectionId.ToString(), updateSql);
                Proxy.ExecuteSQL(destinationConnectionId, updateSql);
            }
        }

        /// <summary>
        /// Update Cache log table
        /// </summary>
        /// <param name="dtNetLog">network dataset</param>
        /// <param name="destConnId">dest. cache connection ID</param>
        private void UpdateCacheLog(DataTable dtNetLog, int destConnId)
        {
            // Replaces the cache log with only the newest network entry, which is the id that the
            // next IsNeedSync compares against. drs[0] needs a non-empty network log, and
            // IsNeedSync returns true without a copy only when the network log has rows.
            DataRow[] drs = dtNetLog.Select("", "id desc");
            string sql = "delete from changelog";
            Proxy.ExecuteSQL(destConnId, sql);
            sql = string.Format("insert into ChangeLog(id, objecttype, objectname, act, changetime) values('{0}', '{1}', '{2}', '{3}', '{4}')", drs[0]["id"].ToString(), drs[0]["objecttype"].ToString().Replace("'", "''"), drs[0]["objectname"].ToString().Replace("'", "''"), drs[0]["act"].ToString().Replace("'", "''"), drs[0]["changetime"].ToString());
            int retcount = 0;
            // The insert is tried up to six times with 100 ms (10 * 10) pauses; the sixth failure
            // is rethrown. The delete above is not retried, so a failed insert leaves the cache
            // log empty, and the next Sync then replays the whole network log.
            while (true)
            {
                try
                {
                    Proxy.ExecuteSQL(destConnId, sql);
                }
                catch (Exception ex)
                {
                    retcount++;
                    if (retcount > 5)
                    {
                        throw ex;
                    }
                    Thread.Sleep(new TimeSpan(0, 0, 0, 0, 10 * 10));
                    continue;
                }
                break;
            }
        }        
    }


}
