/*
 * Gives the electrical catalog one shared access point: the single instance keeps a per-user
 * Device.mdb open, and CreateView links every configured Catalog.mdb into it as merged BlkInfo,
 * DevInfo, MacroInfo and TitleBlockInfo sources whose FileInfo.serialno follows catalog order.
 * Most lookups query the project database through IDBProject first and fall back to this merged
 * view, where ORDER BY FileInfo.serialno lets the earliest catalog win. Save methods open a
 * catalog file, upsert one row, log it through SaveLog and sync the cached copy. CallBackPWAPI
 * must be assigned before Init, since catalog checks, saves and view rebuilds invoke it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using BaseUtility;
using Microsoft.Win32;
using BRISATIX.ECAD.DAL.FileAccess;
using Bentley.DgnPlatformNET;
using System.Threading;
using System.Xml.Linq;
using System.Data.SqlClient;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Singleton holding the path of the per-user Device.mdb, the main connection id, and a second
    /// optional connection id and path; the block-info cache is static. Nearly every catalog read
    /// goes through the main id, so its lifetime equals the instance's.
    /// </summary>
    public class DBDevice
    {
        /// <summary>
        /// Save methods and CheckOutCatalogDb join this file name to a catalog folder to reach that
        /// catalog's database.
        /// </summary>
        public const string CATALOG_MDB = "Catalog.mdb";
        /// <summary>
        /// Created once by GetInstance; the constructor is private, so every caller shares this
        /// instance and its open connection.
        /// </summary>
        private static DBDevice m_Instance = null;

        /// <summary>
        /// Static method called as a callback: each call passes null as the target and an argument
        /// array whose first item is an EDAL_CALL_PWAPI code and whose second is a path or null,
        /// and callers cast the result to bool or string. It has no default value, so it must be
        /// assigned before Init, any save, any existence check or any view rebuild.
        /// </summary>
        public System.Reflection.MethodInfo CallBackPWAPI;
        public static string UserName;
        /// <summary>
        /// Per-user application data folder; UserPathForSetupXml looks there for UserOptions.xml
        /// and may return it.
        /// </summary>
        public static readonly string CurrentUserPath = Bentley.General.Switchboard.StandardFileLocations.UserApplicationDataPath;
        public static readonly string DatabaseVersion = "10.0.09";

        /// <summary>
        /// m_strPath is the per-user Device.mdb copy. Connection ids use -1 for not open, which the
        /// open and close methods below test. The second id and path belong to an extra database
        /// opened by those methods, and the path is kept so closing can pass it to MDBCache.
        /// </summary>
        private string m_strPath; private int m_nConnectionID = -1; private int m_nConnectionID_Charles = -1; private string m_mdbPath_Charles = string.Empty;

        /// <summary>
        /// Static cache read by GetFirstBlkInfo. It starts as an empty BlkInfo schema, gains one
        /// row per symbol looked up, and is rebuilt when DataTableCache reports it expired.
        /// </summary>
        private static readonly DataTableCache m_dtBlk = new DataTableCache();
        /// <summary>
        /// Constructor
        /// </summary>
        private DBDevice()
        {
            // Template shipped in the all-user Config folder. It is copied only when the per-user
            // file is missing, so the user copy persists across sessions until ClearViews replaces
            // it.
            string sSetupPath = DBDevice.AllUserPath + @"\Config\Device.mdb";
            m_strPath = System.IO.Path.Combine(BaseUtility.ApplicationConfiguration.MicCurrentUserPath, "Device.mdb");
            if (!System.IO.File.Exists(m_strPath))
            {
                // If the template is also missing, Copy throws and nothing here catches it, so
                // GetInstance passes the exception on and leaves the instance unset.
                System.IO.File.Copy(sSetupPath, m_strPath);
            }
            // The main connection stays open for the instance's lifetime; every catalog query in
            // this class that does not take a connection string uses this id.
            m_nConnectionID = MDBProxy.Proxy.NewConnection_MDB(m_strPath);
        }

        /// <summary>
        /// Initialize some fundamental configuration data
        /// </summary>
        public void Init()
        {
            // Init only validates catalog paths and rebuilds the merged view when needed.
            // CheckCatalogs invokes CallBackPWAPI for each configured path, so the callback must
            // be set before this call.
            CheckCatalogs();
        }

        /// <summary>
        /// Get instance
        /// </summary>
        /// <returns>
        /// the DBDevice instance
        /// </returns>

        public static DBDevice GetInstance()
        {
            // The first call also copies and opens Device.mdb; if that throws, m_Instance stays
            // null and the next call tries again.
            if (m_Instance == null)
            {
                m_Instance = new DBDevice();
            }
            return m_Instance;
        }

        public static string UserPathForSetupXml()
        {
            // The all-user folder is the default, returned when UserOptions.xml does not exist or
            // has no UseAllUserSetupXml node.
            bool useUserSetupXml = true;
            if (System.IO.File.Exists(System.IO.Path.Combine(DBDevice.CurrentUserPath, "UserOptions.xml")))
            {
                XmlDocument tempXml = new XmlDocument();
                tempXml.Load(System.IO.Path.Combine(DBDevice.CurrentUserPath, "UserOptions.xml"));
                XmlNode useXmlNode = tempXml.SelectSingleNode("//UserOptions/UseAllUserSetupXml");
                if (useXmlNode != null)
                {
                    // Only the exact text '1' keeps the all-user folder; '0', empty or any other
                    // text switches to the current-user folder. A malformed file makes Load throw
                    // to the caller.
                    useUserSetupXml = (useXmlNode.InnerText == "1");
                }
            }
            if (useUserSetupXml)
            {
                return DBDevice.AllUserPath;
            }
            else
            {
                return DBDevice.CurrentUserPath;
            }
        }

        public static string AllUserPath
        {
            get
            {
                // GetApplicationDataPath can return null; mapping it to an empty string lets
                // callers such as the constructor concatenate @"\Config\..." without a null
                // reference.
                string strAllUserPath = BaseUtility.ApplicationConfiguration.GetApplicationDataPath();
                return strAllUserPath == null ? "" : strAllUserPath;
            }
        }

        /// <summary>
        /// open database connection
        /// </summary>
        public bool OpenMDBConnection_Charles(string mdbPath)
        {
            // The path is recorded on every call, even when the second connection is already open,
            // and the close method syncs against the path stored last.
            m_mdbPath_Charles = mdbPath;
            // An open connection is reused; calling again with another path does not reopen it.
            if (m_nConnectionID_Charles == -1)
            {
                m_nConnectionID_Charles = MDBProxy.Proxy.NewConnection_MDB(mdbPath);
            }
            // The proxy signals a failed open with -1, which becomes false here.
            if (m_nConnectionID_Charles == -1)
            {
                return false;
            }
            return true;
        }
        public bool CloseMDBConnection_Charles()
        {
            // Only an open second connection is handled: the cached copy is synced for the stored
            // path, the path is cleared and the id is passed by ref to CloseConnection. Returns
            // false when nothing was open.
            if (m_nConnectionID_Charles != -1)
            {
                MDBCache.GetInstance().SyncCachedMDBByPath(m_nConnectionID_Charles, m_mdbPath_Charles);
                m_mdbPath_Charles = string.Empty;
                MDBProxy.Proxy.CloseConnection(ref m_nConnectionID_Charles);
                return true;
            }
            return false;
        }
        public static void DownloadPWCSToLocalCatalog(string mdbPath)
        {
        }
        /// <summary>
        /// Get device parts database of PWCS folder
        /// </summary>
        /// <returns>
        /// DataTable of device parts database
        /// </returns>
        public DataTable GetPartDatabaseFromPWCS(string directoryPath)
        {
            return null;
        }
        /// <summary>
        /// Get a specific device family description
        /// </summary>
        /// <param name="familyName">
        /// Device family name
        /// </param>
        /// <returns>
        /// Device family description
        /// </returns>
        public string GetFamilyDescription(string familyName, int projectId, IDBProject dbProject)
        {
            // Looks in the project database first, filtered by project_id, and queries the merged
            // catalog view only on a miss; the first row's devDesc is used. Exceptions are shown
            // through ErrorLog and an empty string is returned.
            try
            {
                string tempDesc = string.Empty;
                // OpenConnection reports whether this call opened the connection; it is closed
                // below only in that case, so a connection the caller already held stays open.
                bool openConnection = dbProject.OpenConnection(projectId);
                object obj = dbProject.GetTableBySQL(String.Format(@"select devFamily,devDesc,'' AS desc_id, devSymName from DevInfo
                                                                                        where devFamily='{0}' and project_id={1}", familyName, projectId.ToString()));
                DataTable DeviceTable = (DataTable)obj;
                if (openConnection)
                {
                    dbProject.CloseConnection();
                }
                if (DeviceTable != null && DeviceTable.Rows.Count > 0)
                {
                    tempDesc = DeviceTable.Rows[0]["devDesc"].ToString();
                }
                else
                {
                    // The catalog fallback has no ORDER BY, so when several catalogs define the
                    // family the row used is whichever the view yields first.
                    string strSQL = string.Format(@"select devFamily,devDesc,desc_id, devSymName from DevInfo
                                                                                                        where devFamily='{0}'", familyName);
                    obj = MDBProxy.Proxy.GetTable(m_nConnectionID, strSQL);
                    DeviceTable = (DataTable)obj;
                    if (null != DeviceTable && 0 < DeviceTable.Rows.Count)
                    {
                        tempDesc = DeviceTable.Rows[0]["devDesc"].ToString();
                    }
                }
                if (tempDesc != string.Empty)
                {
                    // Removes label prefixes 'Desc 1: ' to 'Desc 4: ', ignoring case; for desc
                    // names of that form written by SaveDeviceFamilyXml, 'Desc 1: Motor;Desc 2:
                    // 3ph' becomes 'Motor;3ph', keeping the separators.
                    tempDesc = Regex.Replace(tempDesc, "Desc [1234]: ", "", RegexOptions.IgnoreCase);
                    // CDATA open and close markers left in the stored text are removed so the
                    // description displays as plain text.
                    if (tempDesc.IndexOf("<![CDATA[") > -1)
                    {
                        tempDesc = tempDesc.Replace("<![CDATA[", string.Empty);
                    }
                    if (tempDesc.IndexOf("]]>") > -1)
                    {
                        tempDesc = tempDesc.Replace("]]>", string.Empty);
                    }
                    if (tempDesc.IndexOf("]]> <![CDATA[") > -1)
                    {
                        tempDesc = tempDesc.Replace("]]> <![CDATA[", ",");
                    }
                }
                return tempDesc;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a set with the default ordinal, case-sensitive comparer, so 'Motor' and 'MOTOR'
        /// are both kept; the order of the set is not relied on by callers.
        /// </summary>
        private HashSet<string> GetDistinctValues(System.Collections.Generic.List<string> values)
        {
            HashSet<string> newSet = new HashSet<string>();
            foreach (string value in values)
            {
                if (!newSet.Contains(value)) newSet.Add(value);
            }
            return newSet;
        }

        /// <summary>
        /// Copies catalog family rows into the project for each distinct family name in dicFamilies
        /// that the project lacks; only the dictionary values are used. Returns early when nothing
        /// remains to copy.
        /// </summary>
        public void UpdateFamilies(Dictionary<int, string> dicFamilies, int projectid, IDBProject dbproject)
        {
            //利用一个集合来去除重复项
            if (dicFamilies.Count <= 0) return;
            //device no dupricate family name
            System.Collections.Generic.List<string> familylist = dicFamilies.Values.ToList<string>();
            HashSet<string> hashFamilies = GetDistinctValues(familylist);
            if (hashFamilies.Count <= 0) return;
            // The IN list is built only after the set is known to be non-empty, because
            // buildINString on an empty set gives 'devFamily in ()'.
            string strCondition = buildINString("devFamily", hashFamilies);
            string sql = string.Format("select devFamily from DevInfo where project_id={0} and {1}", projectid, strCondition);
            // GetTableBySQL2 is called without opening the project connection here, so it must
            // handle its own connection or the caller's must be open.
            DataTable dt = dbproject.GetTableBySQL2(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string tmpFamName = dr["devFamily"].ToString();
                    // Names already in the project are removed so only missing families are
                    // fetched. The set comparison is case-sensitive, so a project row differing
                    // only in case leaves the name in place.
                    if (hashFamilies.Contains(tmpFamName))//该家族名在工程数据库中已存在
                    {
                        hashFamilies.Remove(tmpFamName);
                    }
                }
            }
            if (hashFamilies.Count <= 0) return;
            //build device no dupricate family row into devinfo table
            strCondition = buildINString("devFamily", hashFamilies);
            // Every catalog row for the remaining names is selected, ordered by FileInfo.serialno
            // so earlier catalogs come first; datemodify and fileid are blanked and projectid is
            // added as a literal column.
            sql = string.Format("SELECT DevInfo.devFamily, DevInfo.devDesc, DevInfo.devFamilyXML, DevInfo.devSymName, DevInfo.desc_id ,null as datemodify,null as fileid,{0} as projectid FROM FileInfo INNER JOIN DevInfo ON FileInfo.Id = DevInfo.FileInfo_id where {1} ORDER BY FileInfo.serialno", projectid, strCondition);
            DataTable srcDT = MDBProxy.Proxy.GetTable(m_nConnectionID, sql);
            System.Collections.Generic.IEnumerable<DataRow> lsRow = srcDT.Rows.OfType<DataRow>();
            // Rows are handed to IDBProject.Add for table devinfo, with 'id' as the key column
            // name and projectid as the target project.
            dbproject.Add("devinfo", lsRow, null, projectid, "id");
        }

        /// <summary>
        /// Returns one row per family whose devSymName contains symbolName, merging project
        /// families first and catalog families second, so a project copy hides the catalog family
        /// of the same name. Returns null after an exception.
        /// </summary>
        public DataTable GetDeviceFamily(string symbolName, int projectid, IDBProject dbproject)
        {
            try
            {
                // The four tests match devSymName being exactly the symbol or the symbol at the
                // end, middle or start of a ';'-separated list; e.g. 'A;B;C' matches B through
                // '%;B;%'. This catalog query runs after the project query.
                string tempsql = string.Format(@"select devFamily,anum,devDesc,desc_id,devFamilyXML,devSymName from DevInfo
                                                                                        where (devSymName='{0}' or devSymName Like '%;{0}' or devSymName Like '%;{0};%' or devSymName Like '{0};%')", symbolName);
                bool openConnection = dbproject.OpenConnection(projectid);
                // Project rows have no desc_id of their own, so an empty literal keeps both result
                // shapes alike.
                object obj = dbproject.GetTableBySQL(String.Format(@"select devFamily,anum,devDesc,'' AS desc_id,devFamilyXML,devSymName from DevInfo
                                                                                        where (devSymName='{0}' or devSymName Like '%;{0}' or devSymName Like '%;{0};%' or devSymName Like '{0};%') and project_id={1}", symbolName, projectid.ToString()));
                DataTable mdbTable = (DataTable)obj;
                if (openConnection)
                {
                    dbproject.CloseConnection();
                }
                obj = MDBProxy.Proxy.GetTable(this.m_nConnectionID, tempsql);//Get its devicefamily from mdb.
                DataTable ret = (DataTable)obj;

                // Output schema Name, Description, desc_id, devSymName, Name_ANUM and type; rows
                // are filled by index below, so the order of these columns matters.
                DataTable familyTable = new DataTable();
                familyTable.Columns.Add("Name", System.Type.GetType("System.String"));
                familyTable.Columns.Add("Description", System.Type.GetType("System.String"));
                familyTable.Columns.Add("desc_id", System.Type.GetType("System.String"));
                familyTable.Columns.Add("devSymName", System.Type.GetType("System.String"));
                familyTable.Columns.Add("Name_ANUM", System.Type.GetType("System.String"));
                familyTable.Columns.Add("type", typeof(string));
                XmlDocument familyXml = new XmlDocument();
                if (mdbTable != null)
                {
                    for (int i = 0; i < mdbTable.Rows.Count; ++i)
                    {
                        DataRow familyRow = mdbTable.Rows[i];
                        // A family already present is skipped. Name holds the XML @name and is
                        // compared with the devFamily column, so both must agree for the project
                        // copy to hide later copies.
                        DataRow[] drTemps = familyTable.Select("Name='" + familyRow["devFamily"] + "'");
                        if (drTemps == null || drTemps.Length == 0)
                        {
                            // One XmlDocument is reloaded per row. devFamilyXML must have a
                            // deviceFamily root with name and type attributes, or SelectSingleNode
                            // yields null and the whole call drops into the catch.
                            familyXml.LoadXml(familyRow["devFamilyXML"].ToString());

                            DataRow row = familyTable.NewRow();
                            XmlNode node = familyXml.SelectSingleNode("deviceFamily");
                            row[0] = node.SelectSingleNode("@name").Value; //Gets the device family name
                            string desc = familyRow["devDesc"].ToString();//Remove the 'Desc [1234]: ' from the description
                            desc = Regex.Replace(desc, "Desc [1234]: ", "", RegexOptions.IgnoreCase);
                            if (desc.IndexOf("<![CDATA[") > -1)
                            {
                                desc = desc.Replace("<![CDATA[", string.Empty);
                            }
                            if (desc.IndexOf("]]>") > -1)
                            {
                                desc = desc.Replace("]]>", string.Empty);
                            }
                            if (desc.IndexOf("]]> <![CDATA[") > -1)
                            {
                                desc = desc.Replace("]]> <![CDATA[", ",");
                            }
                            row[1] = desc; //Gets the device family description
                            row[2] = familyRow["desc_id"];
                            row[3] = familyRow["devSymName"];
                            // Name_ANUM takes the anum ordering key of the source row.
                            row[4] = familyRow["anum"];
                            row[5] = node.SelectSingleNode("@type").Value;
                            familyTable.Rows.Add(row);
                        }
                    }
                }
                // Catalog rows are shaped the same way; a family already added from the project or
                // from an earlier catalog row is skipped.
                for (int i = 0; i < ret.Rows.Count; ++i)
                {
                    DataRow familyRow = ret.Rows[i];

                    DataRow[] drTemps = familyTable.Select("Name='" + familyRow["devFamily"] + "'");
                    if (drTemps == null || drTemps.Length == 0)
                    {
                        familyXml.LoadXml(familyRow["devFamilyXML"].ToString());

                        DataRow row = familyTable.NewRow();
                        XmlNode node = familyXml.SelectSingleNode("deviceFamily");
                        row[0] = node.SelectSingleNode("@name").Value; //Gets the device family name
                        string desc = familyRow["devDesc"].ToString();//Remove the 'Desc [1234]: ' from the description
                        desc = Regex.Replace(desc, "Desc [1234]: ", "", RegexOptions.IgnoreCase);
                        if (desc.IndexOf("<![CDATA[") > -1)
                        {
                            desc = desc.Replace("<![CDATA[", string.Empty);
                        }
                        if (desc.IndexOf("]]>") > -1)
                        {
                            desc = desc.Replace("]]>", string.Empty);
                        }
                        if (desc.IndexOf("]]> <![CDATA[") > -1)
                        {
                            desc = desc.Replace("]]> <![CDATA[", ",");
                        }
                        row[1] = desc; //Gets the device family description
                        row[2] = familyRow["desc_id"];
                        row[3] = familyRow["devSymName"];
                        row[4] = familyRow["anum"];
                        row[5] = node.SelectSingleNode("@type").Value;
                        familyTable.Rows.Add(row);
                    }
                }
                // Rows come back in insertion order: project families, then catalog families not
                // yet present.
                return familyTable;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }
        public DataTable GetDeviceFamily(string[] symbName, int projectid, IDBProject dbproject)
        {
            try
            {
                // The first symbol drives the query; an empty array throws here and the method
                // returns null through the catch.
                DataTable tmpTable = GetDeviceFamily(symbName[0].ToString(), projectid, dbproject);
                DataTable famNameTable = tmpTable.Clone();
                for (int i = 0; i < tmpTable.Rows.Count; i++)
                {
                    bool isExisted = false;

                    // devSymName is split on ';', e.g. ';A;B;' gives '', 'A', 'B', '', so leading
                    // and trailing separators do not affect Contains.
                    string[] symbolArr = tmpTable.Rows[i]["devSymName"].ToString().Split(';');
                    ArrayList arr = this.ToArrayList(symbolArr);
                    // isExisted ends true only if every symbol in symbName is found, comparing
                    // exact case; the first miss sets false and stops the loop.
                    for (int j = 0; j < symbName.Length; j++)
                    {
                        if (!arr.Contains(symbName[j]))
                        {
                            isExisted = false;
                            break;
                        }
                        isExisted = true;
                    }
                    if (isExisted)
                    {
                        famNameTable.Rows.Add(tmpTable.Rows[i].ItemArray);
                    }
                }
                // When no family holds all symbols, null is returned rather than an empty table.
                if (famNameTable.Rows.Count == 0)
                {
                    return null;
                }
                return famNameTable;
            }
            catch (Exception ex)
            { ErrorLog.ShowError(ex); }
            return null;
        }
        public void FillSymbolDesc(DataTable symbols)
        {
            // Adds a Description column to the caller's table and fills it from catalog blkDesc.
            // The table needs a Symbol column and must not already have Description, or
            // Columns.Add throws and the catch leaves every row unfilled.
            try
            {
                symbols.Columns.Add("Description", System.Type.GetType("System.String"));
                foreach (DataRow row in symbols.Rows)
                {
                    string symb = row["Symbol"].ToString();
                    // A description already set on an earlier row for the same symbol is reused,
                    // so a repeated symbol costs one query; rows still holding null do not satisfy
                    // Description<>''.
                    DataRow[] drs = symbols.Select("Description<>'' and Symbol='" + symb + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        row["Description"] = drs[0]["Description"];
                    }
                    else
                    {
                        // Catalog-only lookup with no ordering, so the first row returned by the
                        // view supplies the description.
                        symb = @"select blkDesc from BlkInfo where blkName='" + symb + "'";
                        object obj = MDBProxy.Proxy.GetTable(m_nConnectionID, symb);
                        DataTable ret = (DataTable)obj;
                        if (ret.Rows.Count > 0)
                        {
                            row["Description"] = ret.Rows[0][0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
        }

        /// <summary>
        /// Check if the device family of this symbol is exist.
        /// </summary>
        /// <param name="symbolName">symbol name</param>
        /// <returns>family</returns>
        public string HasDeviceFamilySqlMDB(string symbolName)
        {
            // Doubles apostrophes and matches the symbol as the whole devSymName or as its last,
            // middle or first ';'-separated item; e.g. O'K is written as O''K in each of the four
            // patterns.
            return String.Format(@"select devFamily from DevInfo where (devSymName='{0}' or devSymName Like '%;{0}' or devSymName Like '%;{0};%' or devSymName Like '{0};%')", symbolName.Replace("'", "''"));
        }
        /// <summary>
        /// Adds the project filter to the catalog form so the same text can run against the project
        /// database.
        /// </summary>
        public string HasDeviceFamilySql(string symbolName, int projectid)
        {
            return string.Format("{0} and project_id={1}", HasDeviceFamilySqlMDB(symbolName), projectid);
        }
        /// <summary>
        /// True when the project has a family using the symbol, otherwise when the catalog view
        /// does; the project connection is closed after both lookups, and only if this call opened
        /// it.
        /// </summary>
        public bool HasDeviceFamily(string symbolName, int projectid, IDBProject dbproject)
        {
            DataRow ret = null;

            bool openConnection = dbproject.OpenConnection(projectid);
            ret = dbproject.GetRowBySQL(HasDeviceFamilySql(symbolName, projectid));
            if (ret == null)
            {
                object obj = MDBProxy.Proxy.GetTable(this.m_nConnectionID, HasDeviceFamilySqlMDB(symbolName));

                DataTable dt = (DataTable)obj;
                if (dt.Rows.Count > 0)
                {
                    ret = dt.Rows[0];
                }
            }
            if (openConnection)
            {
                dbproject.CloseConnection();
            }
            if (ret != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Catalog-only version: true when any DevInfo row in the merged view lists the symbol.
        /// </summary>
        public bool HasDeviceFamilyMDB(string symbolName)
        {
            DataRow ret = null;
            object obj = MDBProxy.Proxy.GetTable(this.m_nConnectionID, HasDeviceFamilySqlMDB(symbolName));

            DataTable dt = (DataTable)obj;
            if (dt.Rows.Count > 0)
            {
                ret = dt.Rows[0];
            }
            if (ret != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get all device families.
        /// </summary>
        /// <returns>DataTable of all device families</returns>

        public DataTable GetAllDeviceFamily()
        {
            // Joins DevInfo with FileInfo and sorts by family then serialno, so the first row of
            // each family comes from the earliest catalog; returns null on error.
            try
            {
                string strSql = @"SELECT DevInfo.devFamily, DevInfo.devDesc, DevInfo.devFamilyXML, DevInfo.devSymName, FileInfo.serialno FROM DevInfo INNER JOIN FileInfo ON DevInfo.FileInfo_id = FileInfo.Id ORDER BY DevInfo.devFamily, FileInfo.serialno";
                object obj = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                DataTable dt = (DataTable)obj;

                DataTable retTemp = dt.Clone();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A row is kept only when its family differs from the previous row's; e.g. A
                    // (serialno 0), A (1), B (0) keeps A (0) and B (0). The comparison is ordinal,
                    // so names differing only in case stay separate.
                    if (i == 0)
                    {
                        retTemp.Rows.Add(dt.Rows[0].ItemArray);
                    }
                    else
                    {
                        if (dt.Rows[i]["devFamily"].ToString() != dt.Rows[i - 1]["devFamily"].ToString())
                        {
                            retTemp.Rows.Add(dt.Rows[i].ItemArray);
                        }
                    }
                }
                return retTemp;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }

        /// <summary>
        /// Get the symbol type by symbol name.
        /// </summary>
        /// <param name="symbolName">
        /// Symbol file name
        /// </param>
        /// <returns>
        /// Symbol type
        /// </returns>
        public string GetSymbolType(string symbolName)
        {
            // Type of the earliest catalog's block row, lowercased; an unknown symbol or any error
            // gives an empty string.
            try
            {
                DataRow row = GetFirstBlkInfo(symbolName);
                if (row == null) return string.Empty;
                return row["type"].ToString().ToLower();
            }
            catch (Exception e)
            {
                ErrorLog.ShowError(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Get the symbol IO type by symbol name.
        /// </summary>
        /// <param name="symbolName">
        /// Symbol file name
        /// </param>
        /// <returns>
        /// Symbol IO type
        /// </returns>
        public string GetSymbolIOType(string symbolName)
        {
            // Reads the prefix attribute textually instead of parsing XML. Unknown symbols and
            // symbols without a known prefix give 'NONE'; errors give an empty string.
            try
            {
                DataRow row = GetFirstBlkInfo(symbolName);
                if (row != null)
                {
                    string symbolXml = row["blkSymXML"].ToString();
                    int index = symbolXml.IndexOf(" prefix=");
                    if (index > -1)
                    {
                        // ' prefix=' is 8 characters with its space, so index + 9 skips it and the
                        // opening quote; prefix="OUT..." yields 'OU', reported as 'OUT', while
                        // 'NO', 'NC' and 'IN' pass through unchanged.
                        symbolXml = symbolXml.Substring(index + 9, 2);
                        switch (symbolXml)
                        {
                            case "OU":
                                return "OUT";
                            case "NO":
                            case "NC":
                            case "IN":
                                return symbolXml;
                            default:
                                break;
                        }
                    }
                }
                return "NONE";
            }
            catch (Exception e)
            {
                ErrorLog.ShowError(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Get the device family description by xml node.
        /// </summary>
        /// <param name="name">
        /// Device family name
        /// </param>
        /// <returns>
        /// Xml node
        /// </returns>
        public XmlNode GetDeviceFamilyXml(string name, int projectid, IDBProject dbproject)
        {
            // Project row first, then the earliest catalog row through GetFirstDevInfo; returns
            // the deviceFamily element, or null when neither source has the family or parsing
            // fails.
            try
            {
                string familyXmlSql = "select devFamilyXML from DevInfo where devFamily='" + name + "'";
                bool openconn = dbproject.OpenConnection(projectid);
                // The project filter is appended to the shared select text so both lookups read
                // the same devFamilyXML column.
                DataRow ret = dbproject.GetRowBySQL(familyXmlSql + " and project_id=" + projectid.ToString());
                if (openconn)
                {
                    dbproject.CloseConnection();
                }
                if (ret == null)
                {
                    ret = GetFirstDevInfo(name);
                    if (ret == null) return null;
                }
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(ret["devFamilyXML"].ToString());
                return xml.SelectSingleNode("//deviceFamily");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        /// <summary>
        /// Get the device family description by xml node.
        /// </summary>
        /// <param name="name">
        /// Device family name
        /// </param>
        /// <returns>
        /// Xml node
        /// </returns>
        public XmlNode GetDeviceFamilyXml(string name, int fileInfoID)
        {
            // Reads the family from one catalog, chosen by its FileInfo id, instead of the
            // earliest one; DoesFamilyExist uses this to test a specific catalog.
            try
            {
                string familyXmlSql;
                familyXmlSql = string.Format("select devFamilyXML from DevInfo where devFamily='{0}' and FileInfo_id={1}", name, fileInfoID);
                object obj = MDBProxy.Proxy.GetTable(m_nConnectionID, familyXmlSql);
                DataTable ret = (DataTable)obj;
                if (ret.Rows.Count == 0)
                {
                    return null;
                }
                DataRow row = ret.Rows[0];
                XmlDocument xml = new XmlDocument();
                // row[0] is devFamilyXML, the only selected column; the first deviceFamily element
                // anywhere in the document is returned.
                xml.LoadXml(row[0].ToString());
                return xml.SelectSingleNode("//deviceFamily");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }
        /// <summary>
        /// Get symbol xml describtion by its name as string
        /// </summary>
        /// <param name="name">
        /// Word logical symbol name
        /// </param>
        /// <returns>
        /// Symbol xml describtion
        /// </returns>
        public string GetSymbolXml2(string name)
        {
            // Raw blkSymXML text from the earliest catalog holding the symbol; null when absent or
            // on error.
            try
            {
                DataRow row = GetFirstBlkInfo(name);
                if (row == null) return null;
                return row["blkSymXML"].ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }
        /// <summary>
        /// Get symbol xml describtion by its name as xmlNode
        /// </summary>
        /// <param name="name">
        /// Word logical symbol name
        /// </param>
        /// <returns>
        /// Symbol xml describtion
        /// </returns>
        public XmlNode GetSymbolXml(string name)
        {
            // Same lookup as GetSymbolXml2, parsed; returns the first symbol element anywhere in
            // the document, or null.
            try
            {
                DataRow row = GetFirstBlkInfo(name);
                if (row == null) return null;
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(row["blkSymXML"].ToString());
                return xml.SelectSingleNode("//symbol");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }
        public XmlNode GetSymbolXml(string name, int projectid, IDBProject dbproject)
        {
            try
            {
                // Project lookup uses an N'' literal with doubled apostrophes; on a miss, the
                // earliest catalog row is used instead.
                string sql = string.Format("select blkSymXML from BlkInfo where project_id={0} and blkName=N'{1}'", projectid, name.Replace("'", "''"));
                bool openconn = dbproject.OpenConnection(projectid);
                DataRow ret = dbproject.GetRowBySQL(sql);
                if (openconn)
                {
                    dbproject.CloseConnection();
                }
                if (ret == null)
                {
                    ret = GetFirstBlkInfo(name);
                    if (ret == null) return null;
                }
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(ret["blkSymXML"].ToString());
                return xml.SelectSingleNode("//symbol");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }
        /// <summary>
        /// Delegates without a preloaded table, so the project database is queried.
        /// </summary>
        public string GetSymbolXml2(string name, int projectid, IDBProject dbproject)
        {
            return GetSymbolXml2(name, projectid, dbproject, null);
        }
        public string GetSymbolXml2(string name, int projectid, IDBProject dbproject, DataTable dtBlkInfo)
        {
            try
            {
                DataRow ret = null;
                // With a preloaded table the lookup runs in memory and needs projectid and blkName
                // columns there; without one, the project database is queried and its connection
                // closed only if this call opened it.
                if (dtBlkInfo == null)
                {
                    string sql = string.Format("select blkSymXML from BlkInfo where project_id={0} and blkName=N'{1}'", projectid, name.Replace("'", "''"));
                    bool openconn = dbproject.OpenConnection(projectid);
                    ret = dbproject.GetRowBySQL(sql);
                    if (openconn)
                    {
                        dbproject.CloseConnection();
                    }
                }
                else
                {
                    DataRow[] drs = dtBlkInfo.Select(string.Format("projectid = {0} AND blkName = '{1}'", projectid, name.Replace("'", "''")));
                    if (drs != null && drs.Length > 0)
                    {
                        ret = drs[0];
                    }
                }
                // Either path falls back to the earliest catalog row when the project has no copy
                // of the symbol.
                if (ret == null)
                {
                    ret = GetFirstBlkInfo(name);
                    if (ret == null) return null;
                }
                return ret["blkSymXML"].ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        /// <summary>
        /// Get the device ID from a symbol xml describtion
        /// </summary>
        /// <param name="name">
        /// Symbol name
        /// </param>
        /// <returns>
        /// Device ID
        /// </returns>
        public string GetSymbolDeviceTag(string name)
        {
            // Returns the default value of the text named DeviceID1, uppercased. When the symbol
            // has no such text, the first two letters of the name stand in, e.g. 'motor1' gives
            // 'MO' and 'k' gives 'K'. Unknown symbols and errors give an empty string.
            try
            {
                DataRow row = GetFirstBlkInfo(name);
                if (row == null) return string.Empty;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(row["blkSymXML"].ToString());
                XmlNode node = doc.SelectSingleNode("//text[@name='DeviceID1']");
                if (node == null)
                {
                    if (name.Length <= 2)
                        return name.ToUpper();
                    else
                        return name.Substring(0, 2).ToUpper();
                }
                else
                {
                    // The value element must carry a default attribute; otherwise Value is read on
                    // null and the catch returns an empty string.
                    return node.SelectSingleNode("value/@default").Value.ToUpper();
                }
            }
            catch (Exception e)
            {
                ErrorLog.ShowError(e);
                return string.Empty;
            }
        }
        /// <summary>
        /// Get XRefSymbol initial position by specified symbol name because the box dwg file not to hava symbol text xml
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetSymbolXRefPos(string name)
        {
            try
            {
                // BOX, compared ignoring case, returns empty at once without touching the
                // database.
                if (String.Compare(name, "BOX", true) == 0)
                    return String.Empty; //special dwg file
                DataRow row = GetFirstBlkInfo(name);
                if (row == null) return String.Empty;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(row["blkSymXML"].ToString());
                // Returns the ip attribute of the CrossReference text; symbols without it give an
                // empty string.
                XmlNode node = doc.SelectSingleNode("symbol/text[@name='CrossReference']/@ip");
                if (node != null)
                {
                    return node.Value;
                }
                return String.Empty;
            }
            catch (Exception e)
            {
                ErrorLog.ShowError(e);
                return String.Empty;
            }
        }

        public bool IsSymbolMark(string name)
        {
            // Unknown symbols and errors give false.
            try
            {
                DataRow row = GetFirstBlkInfo(name);
                if (row == null) return false;
                string symxml = row["blkSymXML"].ToString();
                // ' mark=' is 6 characters, so + 7 skips it and the opening quote; only a first
                // value character of '1' counts as marked.
                return symxml.Substring(symxml.IndexOf(" mark=") + 7, 1) == "1";
            }
            catch (Exception err)
            {
                ErrorLog.ShowError(err);
                return false;
            }
        }

        /// <summary>
        /// Get macro describtion by its name
        /// </summary>
        /// <param name="name">
        /// Macro name
        /// </param>
        /// <returns>
        /// Macro xml describtion
        /// </returns>
        public XmlNode GetMacroXml(string name)
        {
            // Catalog-only lookup without ORDER BY; returns the first Macro element, or null when
            // absent or on error.
            try
            {
                string strSql = string.Format(@"select mcrXML from MacroInfo where mcrName='{0}'", name);
                object obj = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                DataTable ret = (DataTable)obj;

                if (ret.Rows.Count == 0) return null;
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(ret.Rows[0][0].ToString());
                return xml.SelectSingleNode("//Macro");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        /// <summary>
        ///  Save a device family
        /// </summary>
        /// <param name="connectString">
        /// Target database connection string
        /// </param>
        /// <param name="fileName">
        /// Xml file name
        /// </param>
        /// <returns>
        /// True or false
        /// </returns>
        public bool SaveDeviceFamilyXml(string connectString, string fileName)
        {
            // Reads a family XML file and upserts its DevInfo row in the catalog named by
            // connectString, going through ExecuteSQL so the write happens under the
            // shared-catalog entry and is logged. Returns false when the PW store is unavailable,
            // the file is missing, the catalog cannot be entered or anything throws.
            try
            {
                // For a PW path the file is copied out and its local working copy is read instead.
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if (!(bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                    {
                        return false;
                    }
                    CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, fileName });
                    fileName = (string)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, fileName });
                }
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    return false;
                }
                string name = String.Empty;
                string desc = string.Empty;
                string symbols = ";";
                string desc_id = string.Empty;
                XmlDocument xml = new XmlDocument();
                xml.Load(fileName);
                // The family name comes from the XML, not from the file name; a document without
                // deviceFamily/@name throws into the catch.
                name = xml.SelectSingleNode("//deviceFamily/@name").Value.ToString();
                XmlNodeList advDescs = xml.SelectNodes("//descs/desc");
                // Each non-empty desc adds 'name: text;' to desc and its phraseid plus ';' to
                // desc_id; e.g. descs a='x' and b='' give 'a: x;' and one id.
                for (int k = 0; k < advDescs.Count; k++)
                {
                    if (advDescs[k].InnerText != string.Empty)
                    {
                        desc = desc + advDescs[k].SelectSingleNode("@name").Value + ": " + advDescs[k].InnerText + ";";
                        desc_id = desc_id + advDescs[k].SelectSingleNode("@phraseid").Value + ";";
                    }
                }
                // Escaped angle brackets left in inner text are turned back into '<' and '>'
                // before storing.
                desc = desc.Replace("&lt;", "<");
                desc = desc.Replace("&gt;", ">");
                // One trailing ';' is dropped, so 'a: x;b: y;' is stored as 'a: x;b: y'; desc_id
                // keeps its trailing ';'.
                if (desc.Length > 1 && desc.Substring(desc.Length - 1) == ";")
                {
                    desc = desc.Substring(0, desc.Length - 1);
                }
                // Builds ';S1;S2;' from every choice symbolName; Utility.DistinctSymbolNames
                // receives this text before storing, and HasFamily's ';NAME;' test relies on the
                // surrounding separators.
                advDescs = xml.SelectNodes("//symbolRef/choice");
                for (int k = 0; k < advDescs.Count; k++)
                {
                    symbols = symbols + advDescs[k].Attributes["symbolName"].Value + ";";
                }
                string sqlStr = string.Empty;
                CatalogActionType actionType = CatalogActionType.Update;
                // A temporary connection only decides between update and insert, and it is closed
                // in finally before ExecuteSQL opens its own.
                int connid = MDBProxy.Proxy.NewConnection_String(connectString);
                try
                {
                    string sqlTemp = string.Format(@"select category from DevInfo where devFamily='{0}'", name);
                    object obj = MDBProxy.Proxy.GetTable(connid, string.Format(@"select category from DevInfo where devFamily='{0}'", name));
                    DataTable ret = (DataTable)obj;
                    // An existing row for the family selects the update branch and supplies the
                    // category to keep.
                    if (ret.Rows.Count > 0)
                    {
                        // The update keeps the existing category, stores the file's UTC write time
                        // as text and doubles apostrophes in desc, desc_id and the XML.
                        sqlStr = "update DevInfo set devDesc='" + desc.Replace("'", "''") + "',desc_id='" + desc_id.Replace("'", "''") + "',date_modify='" + fileInfo.LastWriteTimeUtc.ToString() + "',category='" + ret.Rows[0][0].ToString() + "',devFamilyXML='" + (xml.OuterXml.IndexOf("'") > 0 ? xml.OuterXml.Replace("'", "''") : xml.OuterXml) + "',devSymName='" + BaseUtility.Utility.DistinctSymbolNames(symbols) + "' where devFamily='" + name + "'";
                        actionType = CatalogActionType.Update;
                    }
                    else
                    {
                        // A new row gets category 'Families;' and an anum from
                        // Utility.GetOrderStr; apostrophes are doubled in desc, desc_id and the
                        // XML as in the update.
                        sqlStr = "insert into DevInfo(devFamily,anum,devDesc,desc_id,date_modify,category,devFamilyXML,devSymName) values('" + name + "','" + Utility.GetOrderStr(name) + "','" + desc.Replace("'", "''") + "','" + desc_id.Replace("'", "''") + "','" + fileInfo.LastWriteTimeUtc.ToString() + "','Families;','" + (xml.OuterXml.IndexOf("'") > 0 ? xml.OuterXml.Replace("'", "''") : xml.OuterXml) + "','" + BaseUtility.Utility.DistinctSymbolNames(symbols) + "')";
                        actionType = CatalogActionType.Insert;
                    }
                }
                finally
                {
                    MDBProxy.Proxy.CloseConnection(ref connid);
                }

                // ExecuteSQL's result, false when the catalog could not be entered, becomes this
                // method's result.
                return ExecuteSQL(connectString, sqlStr, CatalogObjectType.Family, name, actionType);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return false;
            }
        }

        /// <summary>
        /// Get a device family type
        /// </summary>
        /// <param name="name">
        /// Device family name
        /// </param>
        /// <returns>
        /// Device family type
        /// </returns>
        public string GetDeviceFamilyType(string name)
        {
            try
            {
                // Unknown families and errors give an empty string.
                DataRow row = GetFirstDevInfo(name);
                if (row == null) return string.Empty;
                string familyXml = row["devFamilyXML"].ToString();
                int startIndex = familyXml.IndexOf("type=\"") + 6;
                // Cuts the type value out of the raw text: it starts 6 characters after 'type="'
                // and ends one before the first '>'. For <deviceFamily type="A"> the start is 20
                // and '>' is at 22, so length 22 - 20 - 1 = 1 gives 'A'; this holds only when type
                // is the last attribute of the first tag.
                return familyXml.Substring(startIndex, familyXml.IndexOf(">") - startIndex - 1);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        ///  Save a symbol
        /// </summary>
        /// <param name="filepath">
        /// BlkInfo table 
        /// </param>
        /// <param name="name">
        /// Symbol name
        /// </param>
        /// <param name="desc">
        ///  Symbol description
        /// </param>
        /// <param name="type">
        /// Symbol install type
        /// </param>
        /// <param name="xml">
        /// Symbol xml file
        /// </param>
        public void SaveSymbol(string filepath, string name, string desc, string desc_id, string type, string xml)
        {
            // Upserts a BlkInfo row in filepath's Catalog.mdb or its PW working copy, logs the
            // change, syncs the cached copy and closes the connection. Failures are shown to the
            // user and swallowed; an unavailable PW store returns silently.
            try
            {
                string sqlStr = string.Empty;
                string fileName = Path.Combine(filepath, CATALOG_MDB);
                // Unlike SaveDeviceFamilyXml, no copy-out is requested here; only the working file
                // path is fetched.
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if (!(bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                    {
                        return;
                    }
                    fileName = (string)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, fileName });
                }
                int connid = m_nConnectionID;
                connid = MDBProxy.Proxy.NewConnection_MDB(fileName);
                string tempname = name.Replace("'", "''");
                // An existence check on the escaped name chooses between update and insert.
                DataTable ret = MDBProxy.Proxy.GetTable(connid, "select blkname from BlkInfo where blkname='" + tempname + "'");
                // desc and xml are escaped here; desc_id is escaped inline below, and type is used
                // as passed.
                if (desc.IndexOf("'") > -1)
                {
                    desc = desc.Replace("'", "''");
                }
                if (xml.IndexOf("'") > -1)
                {
                    xml = xml.Replace("'", "''");
                }

                if (ret.Rows.Count > 0)
                {
                    // The update rewrites description, desc_id, type, timestamp and XML, leaving
                    // anum and category as they were.
                    sqlStr = "update BlkInfo set blkDesc='" + desc + "',desc_id='" + desc_id.Replace("'", "''") + "',type='" + type + "',date_modify='" + DateTime.UtcNow.ToString() + "',blkSymXML='" + xml + "' where blkName='" + tempname + "'";
                    MDBProxy.Proxy.ExecuteSQL(connid, sqlStr);
                    SaveLog(connid, CatalogObjectType.Symbol, name, CatalogActionType.Update);
                }
                else
                {
                    // A new row gets category 'Symbols;', which GetSymbolsWithFilter strips off
                    // again, and an anum derived from the escaped name.
                    sqlStr = "insert into BlkInfo(blkName,anum,blkDesc,desc_id,type,date_modify,category,blkSymXML) values('" + tempname + "','" + Utility.GetOrderStr(tempname) + "','" + desc + "','" + desc_id.Replace("'", "''") + "','" + type + "','" + DateTime.UtcNow.ToString() + "','Symbols;','" + xml + "')";
                    MDBProxy.Proxy.ExecuteSQL(connid, sqlStr);
                    SaveLog(connid, CatalogObjectType.Symbol, name, CatalogActionType.Insert);
                }
                // The cache sync is keyed by the working-file path.
                MDBCache.GetInstance().SyncCachedMDBByPath(connid, fileName);
                MDBProxy.Proxy.CloseConnection(ref connid);
            }
            catch (Exception err)
            {
                ErrorLog.ShowError(err, ShowErrorMsg.Yes);
            }
        }

        /// <summary>
        /// Save or update a macro in a current database.
        /// </summary>
        /// <param name="name">
        /// Macro name.
        /// </param>
        /// <param name="desc">
        /// Macro description.
        /// </param>
        /// <param name="descid">
        /// Macro description id.
        /// </param>
        /// <param name="xml">
        /// Macro xml data.
        /// </param>
        public void SaveMacro(string filepath, string name, string desc, string descid, string xml)
        {
            // Upserts MacroInfo like SaveSymbol: an existing row gets new description, desc_id,
            // time and XML; a new row gets category 'Macros;' and an anum from the name. Failures
            // are shown and swallowed.
            try
            {
                string sqlStr = string.Empty;
                string fileName = Path.Combine(filepath, CATALOG_MDB);
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if (!(bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                    {
                        return;
                    }
                    fileName = (string)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, fileName });
                }
                int connid = MDBProxy.Proxy.NewConnection_MDB(fileName);
                if (desc.IndexOf("'") > -1)
                {
                    desc = desc.Replace("'", "''");
                }
                if (xml.IndexOf("'") > -1)
                {
                    xml = xml.Replace("'", "''");
                }
                string tempname = name.Replace("'", "''");

                // The existence check decides between update and insert for the escaped name.
                if (MDBProxy.Proxy.GetTable(connid, "select mcrName from MacroInfo where mcrName='" + tempname + "'").Rows.Count > 0)
                {
                    sqlStr = String.Format("update MacroInfo set mcrDesc='{0}',desc_id='{1}',date_modify='{2}',mcrXML='{3}' where mcrName='{4}'", desc, descid, DateTime.UtcNow.ToString(), xml, tempname);
                    MDBProxy.Proxy.ExecuteSQL(connid, sqlStr);
                    SaveLog(connid, CatalogObjectType.Macro, name, CatalogActionType.Update);
                }
                else
                {
                    sqlStr = String.Format("insert into MacroInfo(mcrName,anum,mcrDesc,desc_id,date_modify,category,mcrXML) values('{0}','{1}','{2}','{3}','{4}','Macros;','{5}')", tempname, Utility.GetOrderStr(name), desc, descid, DateTime.UtcNow.ToString(), xml);
                    MDBProxy.Proxy.ExecuteSQL(connid, sqlStr);
                    SaveLog(connid, CatalogObjectType.Macro, name, CatalogActionType.Insert);
                }
                // The cache sync is keyed by the catalog path under filepath, not by a PW
                // working-file path.
                string temp = Path.Combine(filepath, CATALOG_MDB);
                MDBCache.GetInstance().SyncCachedMDBByPath(connid, temp);
                MDBProxy.Proxy.CloseConnection(ref connid);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ShowErrorMsg.Yes);
            }
        }
        public void SaveTitleBlock(string filepath, string name, string desc, string xml)
        {
            // Upserts TitleBlockInfo, whose name column is mcrName as in MacroInfo and which has
            // no desc_id; a new row gets category 'TitleBlocks;'.
            try
            {
                string sqlStr = string.Empty;
                string fileName = Path.Combine(filepath, CATALOG_MDB);
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if (!(bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                    {
                        return;
                    }
                    fileName = (string)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, fileName });
                }
                int connid = MDBProxy.Proxy.NewConnection_MDB(fileName);
                // Replace is called with no null check, so desc and xml must not be null or the
                // catch reports the error.
                desc = desc.Replace("'", "''");
                xml = xml.Replace("'", "''");
                string tempname = name.Replace("'", "''");

                if (MDBProxy.Proxy.GetTable(connid, "select mcrName from TitleBlockInfo where mcrName='" + tempname + "'").Rows.Count > 0)
                {
                    sqlStr = "update TitleBlockInfo set mcrDesc='" + desc + "',date_modify='" + DateTime.UtcNow.ToString() + "',mcrXML='" + xml + "' where mcrName='" + tempname + "'";
                    MDBProxy.Proxy.ExecuteSQL(connid, sqlStr);
                    SaveLog(connid, CatalogObjectType.TitleBlock, name, CatalogActionType.Update);
                }
                else
                {
                    sqlStr = "insert into TitleBlockInfo(mcrName,anum,mcrDesc,date_modify,category,mcrXML) values('" + tempname + "','" + Utility.GetOrderStr(name).Replace("'", "''") + "','" + desc + "','" + DateTime.UtcNow.ToString() + "','TitleBlocks;','" + xml + "')";
                    MDBProxy.Proxy.ExecuteSQL(connid, sqlStr);
                    SaveLog(connid, CatalogObjectType.TitleBlock, name, CatalogActionType.Insert);
                }
                string temp = Path.Combine(filepath, CATALOG_MDB);
                MDBCache.GetInstance().SyncCachedMDBByPath(connid, temp);
                MDBProxy.Proxy.CloseConnection(ref connid);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ShowErrorMsg.Yes);
            }
        }

        public string GetSymbolDesc(string symbolName, IDBProject dbproject, int projectid)
        {
            // Project blkDesc first, catalog second; empty when neither has the symbol. No
            // connection is opened here, so callers such as FillSymbolInfo run this while their
            // own is open.
            DataRow ret = dbproject.GetRowBySQL(string.Format("select blkDesc from BlkInfo where project_id={0} and blkName='{1}'", projectid.ToString(), symbolName));
            if (ret == null)
            {
                object obj = MDBProxy.Proxy.GetTable(this.m_nConnectionID, "select blkDesc from BlkInfo where blkName='" + symbolName + "'");
                DataTable dt = (DataTable)obj;
                if (dt.Rows.Count > 0)
                {
                    ret = dt.Rows[0];
                }
            }
            string strret = string.Empty;
            if (ret != null)
            {
                strret = ret[0].ToString();
            }
            return strret;
        }

        private string GetSymbolCPs(string symbolName, IDBProject dbproject, int projectid, out string hidecps, out string configs)
        {
            // Reads blkDesc and blkSymXML from the project copy first and the catalog second; all
            // three outputs are empty when the symbol is unknown or no cp has a default value.
            DataRow ret = dbproject.GetRowBySQL(string.Format("select blkDesc,blkSymXML from BlkInfo where project_id={0} and blkName='{1}'", projectid.ToString(), symbolName));
            if (ret == null)
            {
                object obj = MDBProxy.Proxy.GetTable(this.m_nConnectionID, string.Format("select blkDesc,blkSymXML from BlkInfo where blkName='{0}'", symbolName));
                DataTable dt = (DataTable)obj;
                if (dt.Rows.Count > 0)
                {
                    ret = dt.Rows[0];
                }
            }

            if (ret == null)
            {
                hidecps = string.Empty;
                configs = string.Empty;
                return string.Empty;
            }
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(ret[1].ToString());
            // The default, hidden and cfg attributes of cp/text/value are collected separately and
            // joined with ';'.
            XmlNodeList cps = xml.SelectNodes("//symbol/cp/text/value/@default");
            XmlNodeList hideCps = xml.SelectNodes("//symbol/cp/text/value/@hidden");
            XmlNodeList allConfigs = xml.SelectNodes("//symbol/cp/text/value/@cfg");
            // The three lists are independent, so a cp lacking hidden or cfg shifts positions;
            // e.g. defaults 1 and 2 with a single hidden 'x' give '1;2' and 'x'.
            if (cps.Count <= 0)
            {
                hidecps = string.Empty;
                configs = string.Empty;
                return string.Empty;
            }
            string tempStr = string.Empty;
            hidecps = string.Empty;
            configs = string.Empty;
            if (allConfigs.Count > 0)
            {
                for (int i = 0; i < allConfigs.Count; i++)
                {
                    if (i > 0)
                    {
                        configs = configs + ";";
                    }
                    configs = configs + allConfigs[i].Value;
                }
            }
            for (int j = 0; j < hideCps.Count; ++j)
            {
                if (j > 0)
                {
                    hidecps = hidecps + ";";
                }
                hidecps = hidecps + hideCps[j].Value;
            }
            for (int i = 0; i < cps.Count; i++)
            {
                if (i > 0)
                {
                    tempStr += ";";
                }
                tempStr += cps[i].Value;
            }
            return tempStr;
        }
        private string GetSymbolCPs(DataRow[] cpRows, IDBProject dbproject, int projectid, out string hidecps, out string configs)
        {
            // Builds the three strings from SymbolCP rows whose columns are, in order, name, type
            // and config, with type filling hidecps; no rows give three empty strings.
            if (cpRows == null || cpRows.Length == 0)
            {
                hidecps = string.Empty;
                configs = string.Empty;
                return string.Empty;
            }
            string cpName = string.Empty;
            hidecps = string.Empty;
            configs = string.Empty;
            for (int j = 0; j < cpRows.Length; ++j)
            {
                if (j > 0)
                {
                    cpName = cpName + ";";
                    hidecps = hidecps + ";";
                    configs = configs + ";";
                }
                // Values are trimmed and positions stay aligned, e.g. rows (1,a,c1) and (2,b,'')
                // give '1;2', 'a;b' and 'c1;'.
                cpName = cpName + cpRows[j][0].ToString().Trim();
                hidecps = hidecps + cpRows[j][1].ToString().Trim();
                configs = configs + cpRows[j][2].ToString().Trim();
            }
            return cpName;
        }
        private string GetSymbolCPs(int symbolid, DataTable scpDT, IDBProject dbproject, int projectid, out string hidecps, out string configs)
        {
            // Uses the preloaded SymbolCP table from GetDeviceComponent's single IN query, so no
            // query is made per symbol.
            DataRow[] cpRows = scpDT.Select(string.Format("symbol_id={0}", symbolid));
            return this.GetSymbolCPs(cpRows, dbproject, projectid, out hidecps, out configs);
        }
        private string GetSymbolCPs(int symbolid, IDBProject dbproject, int projectid, out string hidecps, out string configs)
        {
            // Queries the project for one symbol's points; used when no preloaded table exists. A
            // null result gives empty strings.
            DataTable scpDT = dbproject.GetTableBySQL(string.Format("select name,type,config from SymbolCP where symbol_id={0} and project_id={1}", symbolid.ToString(), projectid.ToString()));
            if (scpDT == null)
            {
                hidecps = string.Empty;
                configs = string.Empty;
                return string.Empty;
            }
            DataRow[] cpRows = scpDT.Select();
            return this.GetSymbolCPs(cpRows, dbproject, projectid, out hidecps, out configs);
        }
        /// <summary>
        /// Builds the component table for one device into val: first each placed symbol not in
        /// 'Schematic Mode'; then, with a family row, one row per family choice, taken from the
        /// placed symbol for that choice or as a placeholder marked 'Schematic Mode' with id 0.
        /// Without a family row, the device's schematic symbols are listed as they are.
        /// </summary>
        private void FillSymbolInfo(DataRow familyrow, DataRow[] syms, ref DataTable val, string subid, IDBProject dbproject, int projectid, DataTable cpsCache)
        {
            // A new table always replaces whatever the caller passed in val.
            val = new DataTable();
            // 24 string columns; the Rows.Add calls below fill them by position, so adding or
            // moving a column must be matched in every call.
            val.Columns.Add("ID", System.Type.GetType("System.String"));
            val.Columns.Add("MainRole", System.Type.GetType("System.String"));
            val.Columns.Add("SubRole", System.Type.GetType("System.String"));
            val.Columns.Add("RoleDesc", System.Type.GetType("System.String"));
            val.Columns.Add("Symbol", System.Type.GetType("System.String"));
            val.Columns.Add("Mode", System.Type.GetType("System.String"));
            val.Columns.Add("Column", System.Type.GetType("System.String"));
            val.Columns.Add("Zone", System.Type.GetType("System.String"));
            val.Columns.Add("LineNumber", System.Type.GetType("System.String"));
            val.Columns.Add("Connections", System.Type.GetType("System.String"));
            val.Columns.Add("HideCPs", System.Type.GetType("System.String"));
            val.Columns.Add("Descriptions", System.Type.GetType("System.String"));
            val.Columns.Add("DrawingSet", System.Type.GetType("System.String"));
            val.Columns.Add("Page", System.Type.GetType("System.String"));
            val.Columns.Add("SubID", System.Type.GetType("System.String"));
            val.Columns.Add("Family", System.Type.GetType("System.String"));
            val.Columns.Add("Number", System.Type.GetType("System.String"));
            val.Columns.Add("Handle", System.Type.GetType("System.String"));
            val.Columns.Add("Group", System.Type.GetType("System.String"));
            val.Columns.Add("address", System.Type.GetType("System.String"));//PLC Address
            val.Columns.Add("functiontext", System.Type.GetType("System.String"));//PLC FunctionText
            val.Columns.Add("Configs", System.Type.GetType("System.String"));
            val.Columns.Add("corename", System.Type.GetType("System.String"));
            val.Columns.Add("coretag", System.Type.GetType("System.String"));

            string symbolName = string.Empty;
            string role = string.Empty;
            string xcpRole = string.Empty;
            string roleDesc = string.Empty;
            string number = string.Empty;
            string cps = string.Empty;
            string hideCps = string.Empty;
            string configs = string.Empty;
            string desc = string.Empty;
            string addr = string.Empty;
            string fText = string.Empty;
            string symID = string.Empty;
            string anchorClientHandle = string.Empty;
            string tempStr = string.Empty;
            DataTable tempDt = null;
            if (syms != null && syms.Length > 0)
            {
                // CopyToDataTable keeps the joined column names (id, name, subtype, drawingmode,
                // corename, coretag and others) that the filters below use.
                tempDt = syms.CopyToDataTable();
                // Placed symbols outside schematic mode are always listed first, with role fields
                // still empty and Group set to '-1'.
                DataRow[] tmprows = tempDt.Select("drawingmode<>'Schematic Mode'");
                for (int i = 0; i < tmprows.Length; i++)
                {
                    // Connection points come from the preloaded SymbolCP table when given,
                    // otherwise from one project query per symbol.
                    int symbid = Convert.ToInt32(tmprows[i]["id"]);
                    if (cpsCache != null)
                    {
                        cps = this.GetSymbolCPs(symbid, cpsCache, dbproject, projectid, out hideCps, out configs);
                    }
                    else
                    {
                        cps = this.GetSymbolCPs(symbid, dbproject, projectid, out hideCps, out configs);
                    }

                    val.Rows.Add(new object[]{symbid.ToString()
                                                        ,role
                                                        ,xcpRole
                                                        ,roleDesc
                                                        ,tmprows[i]["name"].ToString()
                                                        ,tmprows[i]["drawingmode"].ToString()
                                                        ,tmprows[i]["pagecolumn"].ToString()
                                                        ,tmprows[i]["zone"].ToString()
                                                        ,tmprows[i]["line_no"].ToString()
                                                        ,cps
                                                        ,hideCps
                                                        ,tmprows[i]["blkdesc"].ToString()
                                                        ,tmprows[i]["DrawingSet"].ToString()
                                                        ,tmprows[i]["Page"].ToString()
                                                        ,subid
                                                        ,string.Empty
                                                        ,tmprows[i]["terminalno"].ToString()
                                                        ,tmprows[i]["handle"].ToString()
                                                        ,"-1"
                                                        ,addr
                                                        ,tmprows[i]["functiontext"].ToString()
                                                        ,configs
                                                        , tmprows[i]["corename"].ToString()
                                                        , tmprows[i]["coretag"].ToString()
                    });
                }
            }
            // Family-less device: its schematic-mode symbols are appended the same way and the
            // method stops; with no symbols at all the table has columns only.
            if (familyrow == null)
            {
                if (syms == null || syms.Length == 0) return;
                DataRow[] tmpSchSymbols = tempDt.Select("drawingmode='Schematic Mode'");
                for (int i = 0; i < tmpSchSymbols.Length; i++)
                {
                    int symbid = Convert.ToInt32(tmpSchSymbols[i]["id"]);
                    if (cpsCache != null)
                    {
                        cps = this.GetSymbolCPs(symbid, cpsCache, dbproject, projectid, out hideCps, out configs);
                    }
                    else
                    {
                        cps = this.GetSymbolCPs(symbid, dbproject, projectid, out hideCps, out configs);
                    }

                    val.Rows.Add(new object[]{symbid.ToString()
                                                        ,role
                                                        ,xcpRole
                                                        ,roleDesc
                                                        ,tmpSchSymbols[i]["name"].ToString()
                                                        ,tmpSchSymbols[i]["drawingmode"].ToString()
                                                        ,tmpSchSymbols[i]["pagecolumn"].ToString()
                                                        ,tmpSchSymbols[i]["zone"].ToString()
                                                        ,tmpSchSymbols[i]["line_no"].ToString()
                                                        ,cps
                                                        ,hideCps
                                                        ,tmpSchSymbols[i]["blkdesc"].ToString()
                                                        ,tmpSchSymbols[i]["DrawingSet"].ToString()
                                                        ,tmpSchSymbols[i]["Page"].ToString()
                                                        ,subid
                                                        ,string.Empty
                                                        ,tmpSchSymbols[i]["terminalno"].ToString()
                                                        ,tmpSchSymbols[i]["handle"].ToString()
                                                        ,"-1"
                                                        ,addr
                                                        ,tmpSchSymbols[i]["functiontext"].ToString()
                                                        ,configs
                                                        , tmpSchSymbols[i]["corename"].ToString()
                                                        , tmpSchSymbols[i]["coretag"].ToString()
                    });
                }
                return;
            }

            DataTable ret = null;
            DataRow[] tmprows2 = null;
            if (syms != null && syms.Length > 0)
            {
                // PLC texts come from the first placed symbol whose subtype is 'parent.alt.1' and
                // type 'plc'; ret then holds its AddressText and PLCFunctionText attributes.
                tmprows2 = tempDt.Select("subtype='parent.alt.1' and type='plc'");
                if (tmprows2.Length > 0)
                {
                    ret = dbproject.GetTableBySQL2("select name,value from SymbolAttribute where symbol_id=" + tmprows2[0]["id"].ToString() + " and type in('AddressText','PLCFunctionText') and project_id>0");
                }
            }
            // Caches descriptions by symbol name so each distinct symbol costs one GetSymbolDesc
            // call per device.
            Hashtable hashTemp = new Hashtable();
            string famname = familyrow["devFamily"].ToString();
            XmlDocument familyXml = new XmlDocument();
            familyXml.LoadXml(familyrow["devFamilyXML"].ToString());
            // Family parses the XML; compound families are walked through their cores, others
            // through symbolRef nodes.
            Family f = new Family(familyXml);
            if (f.Type == FamilyType.Compound)
            {
                foreach (DAL.FileAccess.FamilyCore fCore in f.CoreList)
                {
                    foreach (FamilySymbolRef symRef in fCore.SymbolRefs)
                    {
                        role = symRef.Name;
                        roleDesc = symRef.Desc;
                        foreach (FamilyChoice choice in symRef.Choices)
                        {
                            symbolName = choice.SymbolName;
                            xcpRole = choice.Name;
                            number = choice.TerminalNumber;
                            desc = (string)hashTemp[symbolName];
                            if (desc == null)
                            {
                                desc = this.GetSymbolDesc(symbolName, dbproject, projectid);
                                hashTemp[symbolName] = desc;
                            }
                            cps = string.Empty;
                            hideCps = string.Empty;
                            configs = string.Empty;
                            tempStr = string.Empty;
                            if (syms != null && syms.Length > 0)
                            {
                                // A placed symbol matches a choice when its subtype equals the
                                // choice name and its corename equals the core, so one choice name
                                // in two cores maps to different symbols.
                                DataRow[] cpRows = tempDt.Select(string.Format("subtype='{0}' and {1}", xcpRole, Utility.BuildStringCompareSqlFilter("corename", fCore.Name)));

                                if (cpRows.Length > 0)
                                {
                                    if (cpsCache != null)
                                    {
                                        cps = this.GetSymbolCPs(Convert.ToInt32(cpRows[0]["id"]), cpsCache, dbproject, projectid, out hideCps, out configs);
                                    }
                                    else
                                    {
                                        cps = this.GetSymbolCPs(Convert.ToInt32(cpRows[0]["id"]), dbproject, projectid, out hideCps, out configs);
                                    }
                                }
                                else
                                {
                                    // With no placed symbol, points come from the family's xcp
                                    // names, where 'name@hidden@' splits into the point and its
                                    // hidden flag; e.g. 'A1@1@' adds 'A1' to cps and '1' to
                                    // hideCps, while 'A2' adds 'A2' and hideCps still gets its
                                    // ';'.
                                    for (int j = 0; j < choice.CPs.Count; ++j)
                                    {
                                        FamilyXcp cp = choice.CPs[j];
                                        if (j > 0)
                                        {
                                            cps = cps + ";";
                                            hideCps = hideCps + ";";
                                        }
                                        tempStr = cp.Name;
                                        if (tempStr.IndexOf("@") > -1)
                                        {
                                            cps = cps + tempStr.Substring(0, tempStr.IndexOf("@"));
                                            hideCps = hideCps + tempStr.Substring(tempStr.IndexOf("@") + 1, tempStr.LastIndexOf("@") - tempStr.IndexOf("@") - 1);
                                        }
                                        else
                                        {
                                            cps = cps + tempStr;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same xcp parsing when the device has no placed symbols at all.
                                for (int j = 0; j < choice.CPs.Count; ++j)
                                {
                                    FamilyXcp cp = choice.CPs[j];
                                    if (j > 0)
                                    {
                                        cps = cps + ";";
                                        hideCps = hideCps + ";";
                                    }
                                    tempStr = cp.Name;
                                    if (tempStr.IndexOf("@") > -1)
                                    {
                                        cps = cps + tempStr.Substring(0, tempStr.IndexOf("@"));
                                        hideCps = hideCps + tempStr.Substring(tempStr.IndexOf("@") + 1, tempStr.LastIndexOf("@") - tempStr.IndexOf("@") - 1);
                                    }
                                    else
                                    {
                                        cps = cps + tempStr;
                                    }
                                }
                            }

                            if (ret != null && ret.Rows.Count > 0)
                            {
                                // A role 'Child.N' maps to attributes with N as three digits, e.g.
                                // 'Child.3' reads AddressText_003 and PLCFunctionText_003. N must
                                // be an integer, or int.Parse throws and the caller's catch ends
                                // the whole device.
                                if (role.IndexOf("Child.", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    string ss = role.Substring(6);
                                    int indexTemp = int.Parse(role.Substring(6));
                                    tmprows2 = ret.Select("name='AddressText_" + indexTemp.ToString("000") + "'");
                                    if (tmprows2.Length > 0)
                                    {
                                        addr = tmprows2[0]["value"].ToString();
                                    }
                                    tmprows2 = ret.Select("name='PLCFunctionText_" + indexTemp.ToString("000") + "'");
                                    if (tmprows2.Length > 0)
                                    {
                                        fText = tmprows2[0]["value"].ToString();
                                    }
                                }
                            }
                            if (syms != null && syms.Length > 0)
                            {
                                // The placed symbol for this choice is selected again to build the
                                // row.
                                tmprows2 = tempDt.Select(string.Format("subtype='{0}' and {1}", xcpRole, Utility.BuildStringCompareSqlFilter("corename", fCore.Name)));
                            }
                            if (tmprows2 != null && tmprows2.Length > 0)
                            {
                                int pgid = Convert.ToInt32(tmprows2[0]["id"]);
                                // Function text from the PLC attributes wins; the placed symbol's
                                // FunctionText is only a fallback, and its terminal number only
                                // fills an empty family number.
                                if (fText == string.Empty)
                                {
                                    fText = tmprows2[0]["functiontext"].ToString();
                                }
                                if (number == string.Empty)
                                {
                                    number = tmprows2[0]["terminalno"].ToString();
                                }
                                // When neither SymbolCP nor the family supplied points, the
                                // symbol's own XML does.
                                if (cps.Trim() == string.Empty)
                                {
                                    cps = this.GetSymbolCPs(symbolName, dbproject, projectid, out hideCps, out configs);
                                }

                                // Placed row: the symbol's id, Family set to the family name and
                                // Group set to subid.
                                val.Rows.Add(new object[] {pgid
                                                                    ,role
                                                                    ,xcpRole
                                                                    ,roleDesc
                                                                    ,symbolName
                                                                    ,tmprows2[0]["drawingmode"].ToString()
                                                                    ,tmprows2[0]["pagecolumn"].ToString()
                                                                    ,tmprows2[0]["zone"].ToString()
                                                                    ,tmprows2[0]["line_no"].ToString()
                                                                    ,cps
                                                                    ,hideCps
                                                                    ,tmprows2[0]["blkdesc"].ToString()
                                                                    ,tmprows2[0]["DrawingSet"].ToString()
                                                                    ,tmprows2[0]["Page"].ToString()
                                                                    ,subid
                                                                    ,famname
                                                                    ,number
                                                                    ,tmprows2[0]["handle"].ToString()
                                                                    ,subid
                                                                    ,addr
                                                                    ,fText
                                                                    ,configs
                                                                    , tmprows2[0]["corename"].ToString()
                                                                    , tmprows2[0]["coretag"].ToString()

                                });
                            }
                            else
                            {
                                // Placeholder for an unplaced choice: id 0, mode 'Schematic Mode',
                                // no page position or handle, description from BlkInfo, core name
                                // from the family, and core tag from any placed symbol of the same
                                // core.
                                string corename = string.Empty;
                                if (syms != null && syms.Length > 0)
                                {
                                    tmprows2 = tempDt.Select(Utility.BuildStringCompareSqlFilter("corename", fCore.Name));
                                    if (tmprows2 != null && tmprows2.Length > 0)
                                    {
                                        corename = tmprows2[0]["coretag"].ToString();
                                    }
                                }

                                val.Rows.Add(new object[] { 0
                                                                    ,role
                                                                    ,xcpRole
                                                                    ,roleDesc
                                                                    ,symbolName
                                                                    ,"Schematic Mode"
                                                                    ,string.Empty,string.Empty,string.Empty
                                                                    ,cps
                                                                    ,hideCps
                                                                    ,desc
                                                                    ,string.Empty,string.Empty
                                                                    ,subid
                                                                    ,famname
                                                                    ,number
                                                                    ,string.Empty
                                                                    ,subid
                                                                    ,addr
                                                                    ,fText
                                                                    ,configs
                                                                    , fCore.Name
                                                                    , corename
                                });
                            }
                            // Function text is cleared per choice so one child's PLC text does not
                            // carry into the next row.
                            fText = string.Empty;
                        }
                    }
                }
            }
            else
            {
                // Simple families: each symbolRef/choice in document order. choice needs
                // symbolName, name and number attributes; desc on symbolRef is optional and, when
                // absent, roleDesc keeps the value from the previous symbolRef.
                foreach (XmlNode symbRefNode in familyXml.SelectNodes("//symbolRef"))
                {
                    foreach (XmlNode xcpNode in symbRefNode.SelectNodes("choice"))
                    {
                        symbolName = xcpNode.Attributes["symbolName"].Value;
                        role = symbRefNode.Attributes["name"].Value;
                        if (symbRefNode.Attributes["desc"] != null)
                        {
                            roleDesc = symbRefNode.Attributes["desc"].Value;
                        }
                        xcpRole = xcpNode.Attributes["name"].Value;
                        number = xcpNode.Attributes["number"].Value;
                        desc = (string)hashTemp[symbolName];
                        if (desc == null)
                        {
                            desc = this.GetSymbolDesc(symbolName, dbproject, projectid);
                            hashTemp[symbolName] = desc;
                        }
                        cps = string.Empty;
                        hideCps = string.Empty;
                        configs = string.Empty;
                        tempStr = string.Empty;
                        if (syms != null && syms.Length > 0)
                        {
                            // Here the placed-symbol match is by subtype alone, since simple
                            // families have no cores.
                            DataRow[] cpRows = tempDt.Select("subtype='" + xcpRole + "'");
                            if (cpRows.Length > 0)
                            {
                                if (cpsCache != null)
                                {
                                    cps = this.GetSymbolCPs(Convert.ToInt32(cpRows[0]["id"]), cpsCache, dbproject, projectid, out hideCps, out configs);
                                }
                                else
                                {
                                    cps = this.GetSymbolCPs(Convert.ToInt32(cpRows[0]["id"]), dbproject, projectid, out hideCps, out configs);
                                }
                            }
                            else
                            {
                                XmlNodeList cpList = xcpNode.SelectNodes("xcp");
                                for (int j = 0; j < cpList.Count; ++j)
                                {
                                    if (j > 0)
                                    {
                                        cps = cps + ";";
                                        hideCps = hideCps + ";";
                                    }
                                    tempStr = cpList[j].SelectSingleNode("@name").Value;
                                    if (tempStr.IndexOf("@") > -1)
                                    {
                                        cps = cps + tempStr.Substring(0, tempStr.IndexOf("@"));
                                        hideCps = hideCps + tempStr.Substring(tempStr.IndexOf("@") + 1, tempStr.LastIndexOf("@") - tempStr.IndexOf("@") - 1);
                                    }
                                    else
                                    {
                                        cps = cps + tempStr;
                                    }
                                }
                            }
                        }
                        else
                        {
                            XmlNodeList cpList = xcpNode.SelectNodes("xcp");
                            for (int j = 0; j < cpList.Count; ++j)
                            {
                                if (j > 0)
                                {
                                    cps = cps + ";";
                                    hideCps = hideCps + ";";
                                }
                                tempStr = cpList[j].SelectSingleNode("@name").Value;
                                if (tempStr.IndexOf("@") > -1)
                                {
                                    cps = cps + tempStr.Substring(0, tempStr.IndexOf("@"));
                                    hideCps = hideCps + tempStr.Substring(tempStr.IndexOf("@") + 1, tempStr.LastIndexOf("@") - tempStr.IndexOf("@") - 1);
                                }
                                else
                                {
                                    cps = cps + tempStr;
                                }
                            }
                        }

                        if (ret != null && ret.Rows.Count > 0)
                        {
                            if (role.IndexOf("Child.", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                int indexTemp = int.Parse(role.Substring(6));
                                tmprows2 = ret.Select("name='AddressText_" + indexTemp.ToString("000") + "'");
                                if (tmprows2.Length > 0)
                                {
                                    addr = tmprows2[0]["value"].ToString();
                                }
                                tmprows2 = ret.Select("name='PLCFunctionText_" + indexTemp.ToString("000") + "'");
                                if (tmprows2.Length > 0)
                                {
                                    fText = tmprows2[0]["value"].ToString();
                                }
                            }
                        }
                        if (syms != null && syms.Length > 0)
                        {
                            tmprows2 = tempDt.Select("subtype='" + xcpRole + "'");
                        }
                        if (tmprows2 != null && tmprows2.Length > 0)
                        {
                            int pgid = Convert.ToInt32(tmprows2[0]["id"]);
                            if (fText == string.Empty)
                            {
                                fText = tmprows2[0]["functiontext"].ToString();
                            }
                            if (number == string.Empty)
                            {
                                number = tmprows2[0]["terminalno"].ToString();
                            }
                            if (cps.Trim() == string.Empty)
                            {
                                cps = this.GetSymbolCPs(symbolName, dbproject, projectid, out hideCps, out configs);
                            }

                            // These rows carry 22 values, so the last two columns, corename and
                            // coretag, stay at their default.
                            val.Rows.Add(new object[] {pgid
                                                                    ,role
                                                                    ,xcpRole
                                                                    ,roleDesc
                                                                    ,symbolName
                                                                    ,tmprows2[0]["drawingmode"].ToString()
                                                                    ,tmprows2[0]["pagecolumn"].ToString()
                                                                    ,tmprows2[0]["zone"].ToString()
                                                                    ,tmprows2[0]["line_no"].ToString()
                                                                    ,cps
                                                                    ,hideCps
                                                                    ,tmprows2[0]["blkdesc"].ToString()
                                                                    ,tmprows2[0]["DrawingSet"].ToString()
                                                                    ,tmprows2[0]["Page"].ToString()
                                                                    ,subid
                                                                    ,famname
                                                                    ,number
                                                                    ,tmprows2[0]["handle"].ToString()
                                                                    ,subid
                                                                    ,addr
                                                                    ,fText
                                                                    ,configs
                            });
                        }
                        else
                        {
                            val.Rows.Add(new object[] { 0
                                                                    ,role
                                                                    ,xcpRole
                                                                    ,roleDesc
                                                                    ,symbolName
                                                                    ,"Schematic Mode"
                                                                    ,string.Empty,string.Empty,string.Empty
                                                                    ,cps
                                                                    ,hideCps
                                                                    ,desc
                                                                    ,string.Empty,string.Empty
                                                                    ,subid
                                                                    ,famname
                                                                    ,number
                                                                    ,string.Empty
                                                                    ,subid
                                                                    ,addr
                                                                    ,fText
                                                                    ,configs
                            });
                        }
                        fText = string.Empty;
                    }
                }
            }


            hashTemp = null;
        }

        /// <summary>
        /// Resolves the device by installation, location, tag and sub-id through
        /// IDBProject.GetDeviceByName2; an unknown device gives id 0, which skips the symbol query
        /// so only family definitions appear.
        /// </summary>
        public DataTable GetDeviceComponent(string ins, string loc, string devid, int projectid, string familyName, string subid, IDBProject dbproject)
        {
            int deviceID = 0;
            DataRow row = dbproject.GetDeviceByName2(ins, loc, devid, subid);
            if (row != null)
            {
                deviceID = Convert.ToInt32(row["id"]);
            }
            return GetDeviceComponent(deviceID, projectid, familyName, subid, dbproject);
        }

        /// <summary>
        /// Loads one device: its placed symbols with page, drawing set, core tag, block description
        /// and FunctionText attribute, then all their SymbolCP rows in one IN query, then lets
        /// FillSymbolInfo shape the table. familyDT needs devFamily and devFamilyXML columns; a
        /// null dbproject gives null.
        /// </summary>
        public DataTable GetDeviceComponent(string familyName, DataTable familyDT, int devid, int projectid, string subid, IDBProject dbproject)
        {
            try
            {
                if (dbproject == null) return null;
                bool openconn = dbproject.OpenConnection(projectid);
                DataTable dtSymbol = null;
                if (devid != 0)
                {
                    // Page and drawing set are inner joins while core, block info and the
                    // attribute are left joins, so symbols without them still appear; only
                    // positive device and project ids qualify.
                    dtSymbol = dbproject.GetTableBySQL2(string.Format(@"SELECT Symbol.id, Symbol.name, Symbol.pagecolumn, Symbol.subtype, Symbol.zone, Symbol.line_no, Symbol.drawingmode, Symbol.handle,
    Symbol.terminalno, Page.name AS Page, Symbol.type, DrawingSet.name AS DrawingSet, SymbolAttribute.value AS functiontext, BlkInfo.blkdesc, Symbol.corename, Core.coretag FROM DrawingSet INNER JOIN
    Page ON DrawingSet.id = Page.document_id INNER JOIN Symbol ON Page.id = Symbol.page_id LEFT OUTER JOIN Core ON (Symbol.device_id = Core.device_id AND Symbol.corename = Core.corename) LEFT OUTER JOIN BlkInfo ON (Symbol.name = BlkInfo.blkname AND Symbol.project_id = BlkInfo.project_id) LEFT OUTER JOIN
    SymbolAttribute ON (Symbol.id = SymbolAttribute.symbol_id AND SymbolAttribute.name = N'FunctionText') WHERE (Symbol.device_id = {0}) AND (Symbol.device_id > 0) AND (Symbol.project_id > 0)", devid));
                    // An empty symbol result becomes null so FillSymbolInfo sees no symbols.
                    if (dtSymbol.Rows.Count == 0)
                    {
                        dtSymbol = null;
                    }
                }
                DataTable ret = null;
                DataRow[] drFamily = null;
                if (familyDT != null)
                {
                    // The family is matched in memory; DataTable.Select compares strings ignoring
                    // case unless CaseSensitive is set.
                    drFamily = familyDT.Select(string.Format("devFamily='{0}'", familyName));
                }
                DataTable tmptable = null;
                DataRow[] drSymbRows = null;
                if (dtSymbol != null && dtSymbol.Rows.Count > 0)
                {
                    List<int> idList = new List<int>();
                    foreach (DataRow row in dtSymbol.Rows)
                    {
                        idList.Add(Convert.ToInt32(row["id"]));
                    }
                    // e.g. ids 5 and 9 give 'symbol_id in (5,9)'; this runs only when symbols
                    // exist, since an empty list would give 'in ()'.
                    string strSym = buildINInt("symbol_id", idList);
                    tmptable = dbproject.GetTableBySQL2(string.Format("select name,type,config,symbol_id from SymbolCP where {0} and project_id={1}", strSym, projectid.ToString()));
                }
                drSymbRows = null;
                if (dtSymbol != null)
                {
                    drSymbRows = dtSymbol.Select();
                }
                if (drFamily != null && drFamily.Length > 0)
                {
                    this.FillSymbolInfo(drFamily[0], drSymbRows, ref ret, subid, dbproject, projectid, tmptable);
                }
                else
                {
                    this.FillSymbolInfo(null, drSymbRows, ref ret, subid, dbproject, projectid, tmptable);
                }
                if (openconn)
                {
                    dbproject.CloseConnection();
                }

                return ret;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }

        public DataTable GetDeviceComponent(int devid, int projectid, string familyName, string subid, IDBProject dbproject)
        {
            DataTable tempTable = null;
            // An empty name leaves the table null, so the device is treated as family-less;
            // otherwise the project copy is tried before the catalog.
            if (familyName != string.Empty)
            {
                tempTable = dbproject.GetTableBySQL2(string.Format("select devFamily, devFamilyXML from DevInfo where project_id={0} and devFamily='{1}'", projectid.ToString(), familyName));
                if (tempTable == null || tempTable.Rows.Count <= 0)
                {
                    tempTable = MDBProxy.Proxy.GetTable(m_nConnectionID, "select devFamily, devFamilyXML from DevInfo where devFamily='" + familyName + "'");
                }
            }
            return GetDeviceComponent(familyName, tempTable, devid, projectid, subid, dbproject);
        }
        /// <summary>
        /// Builds 'field in (a,b,...)', e.g. ('id', [1, 2]) gives 'id in (1,2)'; an empty list
        /// gives 'id in ()', so callers check for values first.
        /// </summary>
        public static string buildINInt(string fieldName, List<int> lsValues)
        {
            StringBuilder tmpSB = new StringBuilder();
            tmpSB.Append(fieldName);
            tmpSB.Append(" in (");
            int j = 0;
            foreach (int i in lsValues)
            {
                if (j > 0)
                {
                    tmpSB.Append(",");
                }
                tmpSB.Append(i.ToString());
                j++;
            }
            tmpSB.Append(")");
            return tmpSB.ToString();
        }
        /// <summary>
        /// Each value is wrapped in single quotes as given, e.g. ('f', {'A','B'}) gives "f in
        /// ('A','B')"; an empty input gives 'f in ()'.
        /// </summary>
        public static string buildINString(string fieldName, IEnumerable<string> hash)
        {
            StringBuilder tmpSB = new StringBuilder();
            tmpSB.Append(fieldName);
            tmpSB.Append(" in (");
            int j = 0;
            foreach (string i in hash)
            {
                if (j > 0)
                {
                    tmpSB.Append(",");
                }
                tmpSB.Append("'");
                tmpSB.Append(i);
                tmpSB.Append("'");
                j++;
            }
            tmpSB.Append(")");
            return tmpSB.ToString();
        }

        /// <summary>
        /// Appends copies of dt2's rows to dt1 by column name; dt1 must contain every column of
        /// dt2, and its other columns stay at their default.
        /// </summary>
        private void AddRange(DataTable  dt1,DataTable dt2)
        {
            foreach (DataRow dr in dt2.Rows)
            {
                DataRow newDataRow = dt1.NewRow();
                foreach (DataColumn dc in dt2.Columns)
                {
                    newDataRow[dc.ColumnName] = dr[dc.ColumnName];
                }

                dt1.Rows.Add(newDataRow);

            }

        }

        /// <summary>
        /// Batch version of GetDeviceComponent: one symbol query and one family query for all
        /// devices run together through RunSqls, catalog families fetched only for names the
        /// project lacks, and one SymbolCP query for all symbols. Returns a table per device id;
        /// subids is indexed in step with lsDevidFamily. An empty list returns null.
        /// </summary>
        public Dictionary<int, DataTable>GetDeviceComponent(List<KeyValuePair<int, string>> lsDevidFamily,int projectid, List<string> subids, IDBProject dbproject)
        {
            string strSym = null;
            string sql = null;
            DataTable dtSymbol = null;
            try
            {

                bool openconn = dbproject.OpenConnection(projectid);
                if (lsDevidFamily.Count > 0)
                {
                    // The device_id IN list comes from the keys; the deviceid alias in the select
                    // lets rows be split per device later.
                    strSym = buildINInt("Symbol.device_id", lsDevidFamily.Select(i => i.Key).ToList());
                    sql = string.Format(@"SELECT Symbol.id, Symbol.name, Symbol.pagecolumn, Symbol.subtype, Symbol.zone, Symbol.line_no, Symbol.drawingmode, Symbol.handle,
                        Symbol.terminalno, Page.name AS Page, Symbol.type, DrawingSet.name AS DrawingSet, SymbolAttribute.value AS functiontext, BlkInfo.blkdesc, Symbol.corename, Core.coretag,Symbol.device_id deviceid FROM DrawingSet INNER JOIN
                        Page ON DrawingSet.id = Page.document_id INNER JOIN Symbol ON Page.id = Symbol.page_id LEFT OUTER JOIN Core ON (Symbol.device_id = Core.device_id AND Symbol.corename = Core.corename) LEFT OUTER JOIN BlkInfo ON (Symbol.name = BlkInfo.blkname AND Symbol.project_id = BlkInfo.project_id) LEFT OUTER JOIN
                        SymbolAttribute ON (Symbol.id = SymbolAttribute.symbol_id AND SymbolAttribute.name = N'FunctionText') WHERE ({0}) AND (Symbol.device_id > 0) AND (Symbol.project_id > 0)", strSym);
                }
                List<string> lsFamily = lsDevidFamily.Select(i => i.Value).ToList();
                HashSet<string> familyHash = new HashSet<string>();
                foreach (string name in lsFamily)
                {
                    // Blank names are dropped and names are lowercased; Add ignores repeats, so
                    // the set holds each lowercase name once.
                    if (name.Trim().Length > 0 && !familyHash.Contains(name))
                    {
                        familyHash.Add(name.ToLower());
                    }
                }
                strSym = buildINString("devFamily", familyHash);
                DataTable dtFamily = null;
                if (lsDevidFamily.Count > 0)
                {
                    // '1=0' keeps the family query valid when no names remain.
                    string strSqlFamily = string.Format("select devFamily, devFamilyXML from DevInfo where project_id={0} and {1}", projectid.ToString(), familyHash.Count > 0 ? strSym : "1=0");
                    List<string> sqls = new List<string>();
                    sqls.Add(sql);
                    sqls.Add(strSqlFamily);
                    List<DataTable> rets = new List<DataTable>();
                    // rets is filled in the order of sqls: symbols first, families second.
                    dbproject.RunSqls(sqls, rets);
                    dtSymbol = rets[0];
                    if (dtSymbol.Rows.Count == 0)
                    {
                        dtSymbol = null;
                    }
                    dtFamily = rets[1];
                    HashSet<string> tempFamilyHash = new HashSet<string>();
                    // Fewer project rows than names means some families exist only in the catalog;
                    // they are found by lowercase comparison and appended from the catalog view.
                    if (dtFamily.Rows.Count < familyHash.Count)
                    {
                        foreach (string family in familyHash)
                        {
                            bool isExist = false;
                            foreach (DataRow row in dtFamily.Rows)
                            {
                                if (family == row["devFamily"].ToString().ToLower())
                                {
                                    isExist = true;
                                    break;
                                }
                            }
                            if (!isExist)
                            {
                                tempFamilyHash.Add(family);
                            }
                        }
                        DataTable dtFamilyTemplate = null;
                        if (tempFamilyHash.Count > 0)
                        {
                            strSym = buildINString("devFamily", tempFamilyHash);
                            dtFamilyTemplate = MDBProxy.Proxy.GetTable(m_nConnectionID, string.Format("select devFamily, devFamilyXML from DevInfo where {0}", strSym));
                        }
                        this.AddRange(dtFamily, dtFamilyTemplate);
                    }
                    DataTable tmptable = null;
                    if (dtSymbol != null && dtSymbol.Rows.Count > 0)
                    {
                        List<int> idList = new List<int>();
                        foreach (DataRow row in dtSymbol.Rows)
                        {
                            idList.Add(Convert.ToInt32(row["id"]));
                        }
                        strSym = buildINInt("symbol_id", idList);
                        tmptable = dbproject.GetTableBySQL2(string.Format("select name,type,config,symbol_id from SymbolCP where {0} and project_id={1}", strSym, projectid.ToString()));
                    }
                    Dictionary<int, DataTable> dicRet = new Dictionary<int, DataTable>();
                    for (int i = 0; i < lsDevidFamily.Count; i++)
                    {
                        int id = lsDevidFamily[i].Key;
                        string familyName = lsDevidFamily[i].Value;
                        // Rows are split per device through the deviceid alias; Select ignores
                        // case by default, so family names match whatever case they are stored in.
                        DataRow[] drSymbRows = dtSymbol != null ? dtSymbol.Select(string.Format("deviceid={0}", id)) : null;
                        DataRow[] drFamily = dtFamily.Select(string.Format("devFamily='{0}'", familyName));
                        DataTable ret = null;
                        if (drFamily.Length > 0)
                        {
                            FillSymbolInfo(drFamily[0], drSymbRows, ref ret, subids[i], dbproject, projectid, tmptable);
                        }
                        else
                        {
                            FillSymbolInfo(null, drSymbRows, ref ret, subids[i], dbproject, projectid, tmptable);
                        }
                        // Dictionary.Add throws on a repeated device id, which sends the whole
                        // batch to the catch and returns null.
                        dicRet.Add(id, ret);
                    }
                    if (openconn)
                    {
                        dbproject.CloseConnection();
                    }


                    return dicRet;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }


        public bool HasFamily(string familyName, string symName)
        {
            try
            {
                // Looks only in the catalog view, first row without ordering.
                string strSql = "select devSymName from DevInfo where devFamily='" + familyName + "'";
                object obj = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                DataTable ret = (DataTable)obj;
                if (ret.Rows.Count == 0) return false;
                // Searches for ';NAME;' with the symbol uppercased, relying on the surrounding ';'
                // that SaveDeviceFamilyXml writes; the search is case-sensitive, so ';K1;K2;'
                // matches 'k2' while ';k2;' does not.
                return ret.Rows[0][0].ToString().IndexOf(";" + symName.ToUpper() + ";") > -1;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return false;
            }
        }
        public bool HasFamily(string familyName, string symName, int projectid, IDBProject dbproject)
        {
            try
            {
                // Project copy first; when the project has no row, the catalog overload answers.
                string strSql = "select devSymName from DevInfo where devFamily='" + familyName + "'";
                bool openconnect = dbproject.OpenConnection(projectid);
                DataRow ret = dbproject.GetRowBySQL(strSql + " and project_id=" + projectid.ToString());
                if (openconnect)
                {
                    dbproject.CloseConnection();
                }
                if (ret == null)
                {
                    return HasFamily(familyName, symName);
                }
                return ret[0].ToString().IndexOf(";" + symName.ToUpper() + ";") > -1;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return false;
            }
        }
        public bool HasFamily(string familyName, int projectid, IDBProject dbproject)
        {
            try
            {
                // Existence only: a project row, or else the earliest catalog row through
                // GetFirstDevInfo.
                string strSql = "select devFamily from DevInfo where devFamily='" + familyName + "'";
                bool openconnect = dbproject.OpenConnection(projectid);
                DataRow ret = dbproject.GetRowBySQL(strSql + " and project_id=" + projectid.ToString());
                if (openconnect)
                {
                    dbproject.CloseConnection();
                }
                if (ret == null)
                {
                    ret = GetFirstDevInfo(familyName);
                }
                return (ret != null);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return false;
            }
        }
        public DataTable GetSymbolIOText(string symbolName)
        {
            try
            {
                // Reads the symbol XML from the catalog view, first row without ordering.
                DataTable symbolTable = MDBProxy.Proxy.GetTable(m_nConnectionID, "select blkSymXML from BlkInfo where blkName='" + symbolName + "'");
                DataTable ioTable = new DataTable();
                ioTable.Columns.Add("ID", System.Type.GetType("System.String"));
                ioTable.Columns.Add("Address", System.Type.GetType("System.String"));
                ioTable.Columns.Add("Function Text", System.Type.GetType("System.String"));
                if (symbolTable.Rows.Count > 0)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(symbolTable.Rows[0][0].ToString());
                    // One output row per symbol/text/value whose type attribute equals 8
                    // numerically, with IDs 0, 1, ... and '?' for address and function text. No
                    // such value gives null; an unknown symbol gives the empty three-column table.
                    XmlNodeList ioNodes = xml.SelectNodes("//symbol/text/value[number(@type)=8]");
                    if (ioNodes.Count <= 0)
                    {
                        return null;
                    }
                    for (int i = 0; i < ioNodes.Count; i++)
                    {
                        ioTable.Rows.Add(new object[] { i.ToString(), "?", "?" });
                    }
                }
                return ioTable;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }

        public DataTable GetSymbols(string type, int projectid, IDBProject dbproject, string projectpath)
        {
            string filter = string.Empty;
            // A null type means no filter; otherwise the filter applies to the type column of the
            // combined query.
            if (type != null)
            {
                filter = "type = '" + type + "'";
            }
            return GetSymbolsWithFilter(filter, projectid, dbproject, projectpath);
        }

        /// <summary>
        /// Maps DMACombine(folder, '\' + catType) to 'folder\catType' for each PW catalog folder
        /// under each ';'-separated ELEC_CATALOG_PATH entry; Dictionary.Add throws when two entries
        /// produce the same key.
        /// </summary>
        private void FillPWPaths(ref Dictionary<string, string> pwPaths, string catType)
        {
            string[] pathArray = ConfigurationManager.GetVariable("ELEC_CATALOG_PATH", ConfigurationVariableLevel.WorkSet).Split(';');
            List<string> folderList = null;
            foreach (string str in pathArray)
            {
                folderList = BrisatixEcadApiDelegator.GetPWCatalogFolders(BrisatixEcadApiDelegator.GetPWFile(str.ToString()));
                foreach (string folder in folderList)
                {
                    string pwPath = BaseUtility.ApplicationConfiguration.DMACombine(folder, "\\" + catType);
                    pwPaths.Add(pwPath, folder + "\\" + catType);
                }
                folderList.Clear();
            }
        }

        /// <summary>
        /// Lists symbols: the project's BlkInfo rows first when projectid is positive, then catalog
        /// rows with paths turned into symbol folders, categories trimmed, times shown in local
        /// time and repeats removed, then any CC component symbols. Returns null on any error.
        /// </summary>
        public DataTable GetSymbolsWithFilter(string filter, int projectid, IDBProject dbproject, string projectpath)
        {
            try
            {
                string strSql = string.Empty;
                DataTable catalogTable = new DataTable();
                Dictionary<string, string> pwPaths = new Dictionary<string, string>();
                DataTable ret = new DataTable();
                if (projectid > 0)
                {
                    bool openconn = dbproject.OpenConnection(projectid);
                    // Project rows use the project path and 'Project' as cata, and skip a few
                    // built-in names. Their columns follow the catalog query's order, because
                    // catalog rows are appended by ItemArray position.
                    ret = dbproject.GetTableBySQL2("SELECT blkName, anum, '" + (projectpath.IndexOf("'") > -1 ? projectpath.Replace("'", "''") : projectpath) + "' AS path, type,date_modify,blkDesc,'' AS desc_id, 'Project' AS cata,'' AS category, '' as CategoryFull, '' as FileSerialNo FROM BlkInfo where project_id=" + projectid + " and blkname not in('CONNECTIONPOINT','Diagonal','BOX','DefaultGraphicalPlanSymbol')" + (filter != null && filter != string.Empty ? " and " + filter : string.Empty) + " ORDER BY anum");
                    if (openconn)
                    {
                        dbproject.CloseConnection();
                    }
                }
                strSql = "SELECT BlkInfo.blkName,BlkInfo.anum, FileInfo.filename AS [path], BlkInfo.type,BlkInfo.date_modify,BlkInfo.blkDesc,BlkInfo.desc_id,'' AS cata,BlkInfo.category, BlkInfo.category as CategoryFull, FileInfo.serialno as FileSerialNo FROM BlkInfo INNER JOIN FileInfo ON BlkInfo.FileInfo_id = FileInfo.Id ORDER BY BlkInfo.ANUM,FileInfo.serialno";
                if (filter != null && filter != string.Empty)
                {
                    // With a filter, the catalog query is wrapped and sorted again outside by anum
                    // and FileSerialNo.
                    strSql = "Select * from (" + strSql + ") A where " + filter + " order by anum, FileSerialNo";
                }
                catalogTable = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                string path = string.Empty;
                string category = string.Empty;
                // A negative id starts the result from the catalog query's schema.
                if (projectid < 0)
                {
                    ret = catalogTable.Clone();
                }
                bool isPWPath = false;
                string symbolPath = string.Empty;
                if (BaseUtility.ApplicationConfiguration.GetActiveDataSource() != string.Empty)
                {
                    isPWPath = true;
                }
                // PW mode depends on whether ELEC_CATALOG_PATH resolves to a PW path; in that mode
                // each symbol folder is looked up in the map from FillPWPaths, and a folder
                // missing there throws into the catch.
                isPWPath = BaseUtility.ApplicationConfiguration.IsPWPath(BrisatixEcadApiDelegator.GetPWFile(ConfigurationManager.GetVariable("ELEC_CATALOG_PATH", ConfigurationVariableLevel.WorkSet)).ToString());
                if (isPWPath)
                {
                    FillPWPaths(ref pwPaths, "Symbols");
                }
                for (int i = 0; i < catalogTable.Rows.Count; i++)
                {
                    DataRow row = catalogTable.Rows[i];
                    path = row["path"].ToString();
                    category = row["category"].ToString();
                    // cata is the catalog folder name and path becomes '<catalog>\Symbols' or its
                    // PW form. Rows are changed in place, so the previous row compared below
                    // already holds its rewritten path.
                    row["cata"] = BaseUtility.ApplicationConfiguration.DMAFolderName(path);
                    symbolPath = BaseUtility.ApplicationConfiguration.DMACombine(path, "\\Symbols");
                    if (isPWPath)
                    {
                        row["path"] = pwPaths[symbolPath];
                    }
                    else
                    {
                        row["path"] = symbolPath;
                    }
                    // Category trimming: e.g. 'Symbols;Motors\Small;' gives 'Motors\Small;' in
                    // categoryfull, then 'Motors\Small' after dropping the last character, and
                    // 'Motors' in category.
                    category = category.Replace("Symbols;", string.Empty);
                    row["categoryfull"] = category;
                    if (category.Length > 0)
                    {
                        category = category.Substring(0, category.Length - 1);
                    }
                    if (category.IndexOf("\\") > -1)
                    {
                        row["category"] = category.Substring(0, category.IndexOf("\\"));
                    }
                    else
                    {
                        row["category"] = category;
                    }
                    // Stored times are UTC text written by the save methods; they are marked UTC
                    // and converted to local time for display.
                    if (row["date_modify"].ToString() != string.Empty)
                    {
                        DateTime modifyTime = Convert.ToDateTime(row["date_modify"].ToString());
                        row["date_modify"] = DateTime.SpecifyKind(modifyTime, DateTimeKind.Utc).ToLocalTime().ToString();
                    }
                    // Only the first of each run of rows with equal blkName and path is kept, e.g.
                    // (A,p1), (A,p1), (A,p2) keeps the first and third; runs form because rows are
                    // ordered by anum and serialno.
                    if (i == 0)
                    {
                        ret.Rows.Add(catalogTable.Rows[0].ItemArray);
                    }
                    else if (row["blkName"].ToString() != catalogTable.Rows[i - 1]["blkName"].ToString() || row["path"].ToString() != catalogTable.Rows[i - 1]["path"].ToString())
                    {
                        ret.Rows.Add(row.ItemArray);
                    }
                }
                // CC component symbols are appended with a relative ComponentsCenter path and the
                // component id as cata, outside the repeat check.
                if (BrisatixEcadApiDelegator.IsCCEnabledDAL())
                {
                    foreach (Bentley.Electrical.CCIntegrationUtil.ElectricalComponent component in Bentley.Electrical.CCIntegrationUtil.CCIntegration.ListOfComponentSymbols)
                    {
                        DataRow newRow = ret.NewRow();
                        newRow["blkName"] = component.ComponentTitle;
                        newRow["path"] = "..\\..\\..\\ComponentsCenter\\" + component.ComponentCatalogID;
                        newRow["cata"] = component.ComponentCatalogID;
                        newRow["category"] = component.ComponentCategory;
                        newRow["BLKDESC"] = component.ComponentDescription;
                        newRow["type"] = component.SymbolType;
                        if (component.SymbolModifyDate != string.Empty)
                        {
                            newRow["date_modify"] = Convert.ToDateTime(component.SymbolModifyDate);
                        }
                        ret.Rows.Add(newRow);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public DataTable GetMacros()
        {
            try
            {
                // Macro columns are aliased to the symbol names (blkname, blkdesc, type 'Macro')
                // so both lists share one shape; ordered by anum then serialno.
                DataTable macroTable = MDBProxy.Proxy.GetTable(m_nConnectionID, "SELECT MacroInfo.mcrName AS blkname, MacroInfo.ANUM AS anum, MacroInfo.mcrDesc AS [blkdesc],MacroInfo.desc_id, FileInfo.filename AS path,'' AS cata,'Macro' AS type,MacroInfo.date_modify,MacroInfo.category, MacroInfo.category as CategoryFull FROM MacroInfo INNER JOIN FileInfo ON MacroInfo.FileInfo_id = FileInfo.id ORDER BY MacroInfo.ANUM,FileInfo.serialno");
                string path;
                string category = string.Empty;
                DataTable ret = macroTable.Clone();
                Dictionary<string, string> pwPaths = new Dictionary<string, string>();
                bool isPWPath = false;
                string macroPath = string.Empty;
                if (BaseUtility.ApplicationConfiguration.GetActiveDataSource() != string.Empty)
                {
                    isPWPath = true;
                }
                isPWPath = BaseUtility.ApplicationConfiguration.IsPWPath(BrisatixEcadApiDelegator.GetPWFile(ConfigurationManager.GetVariable("ELEC_CATALOG_PATH", ConfigurationVariableLevel.WorkSet)).ToString());
                if (isPWPath)
                {
                    // In PW mode macro folders are translated through the map built for 'Macros';
                    // a folder missing there throws and the catch returns null.
                    FillPWPaths(ref pwPaths, "Macros");
                }
                for (int i = 0; i < macroTable.Rows.Count; i++)
                {
                    DataRow row = macroTable.Rows[i];
                    category = row["category"].ToString();
                    path = row["path"].ToString();
                    row["cata"] = BaseUtility.ApplicationConfiguration.DMAFolderName(path);
                    macroPath = BaseUtility.ApplicationConfiguration.DMACombine(path, "\\Macros");
                    if (isPWPath)
                    {
                        row["path"] = pwPaths[macroPath];
                    }
                    else
                    {
                        row["path"] = macroPath;
                    }
                    // Category trimming as for symbols, e.g. 'Macros;Power\Feed;' gives
                    // 'Power\Feed;' in categoryfull and 'Power' in category.
                    category = category.Replace("Macros;", string.Empty);
                    row["categoryfull"] = category;
                    if (category.Length > 0)
                    {
                        category = category.Substring(0, category.Length - 1);
                    }
                    if (category.IndexOf("\\") > -1)
                    {
                        row["category"] = category.Substring(0, category.IndexOf("\\"));
                    }
                    else
                    {
                        row["category"] = category;
                    }
                    if (row["date_modify"].ToString() != string.Empty)
                    {
                        DateTime modifyTime = Convert.ToDateTime(row["date_modify"].ToString());
                        row["date_modify"] = DateTime.SpecifyKind(modifyTime, DateTimeKind.Utc).ToLocalTime().ToString();
                    }
                    // Repeats are removed by name alone, so a macro present in two catalogs is
                    // listed once, from the earliest.
                    if (i == 0)
                    {
                        ret.Rows.Add(macroTable.Rows[0].ItemArray);
                    }
                    else if (row["blkname"].ToString() != macroTable.Rows[i - 1]["blkname"].ToString())
                    {
                        ret.Rows.Add(row.ItemArray);
                    }
                }
                // CC component macros are appended after the catalog rows, outside the repeat
                // check.
                if (BrisatixEcadApiDelegator.IsCCEnabledDAL())
                {
                    foreach (Bentley.Electrical.CCIntegrationUtil.ElectricalComponent component in Bentley.Electrical.CCIntegrationUtil.CCIntegration.ListOfComponentMacros)
                    {
                        DataRow newRow = ret.NewRow();
                        newRow["blkName"] = component.ComponentTitle;
                        newRow["path"] = "..\\..\\..\\ComponentsCenter\\" + component.ComponentCatalogID;
                        newRow["cata"] = component.ComponentCatalogID;
                        newRow["category"] = component.ComponentCategory;
                        newRow["BLKDESC"] = component.ComponentDescription;
                        newRow["type"] = component.SymbolType;
                        if (component.SymbolModifyDate != string.Empty)
                        {
                            newRow["date_modify"] = Convert.ToDateTime(component.SymbolModifyDate);
                        }
                        ret.Rows.Add(newRow);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public DataTable GetTitleBlocks()
        {
            try
            {
                // Title block list built like GetMacros; this query has no categoryfull column, so
                // only category is trimmed.
                bool isPWPath = false;
                Dictionary<string, string> pwPaths = new Dictionary<string, string>();
                if (BaseUtility.ApplicationConfiguration.GetActiveDataSource() != string.Empty)
                {
                    isPWPath = true;
                }
                isPWPath = BaseUtility.ApplicationConfiguration.IsPWPath(BrisatixEcadApiDelegator.GetPWFile(ConfigurationManager.GetVariable("ELEC_CATALOG_PATH", ConfigurationVariableLevel.WorkSet)).ToString());
                if (isPWPath)
                {
                    FillPWPaths(ref pwPaths, "TitleBlocks");
                }
                DataTable titleTable = MDBProxy.Proxy.GetTable(m_nConnectionID, "SELECT TitleBlockInfo.mcrName AS blkname, TitleBlockInfo.ANUM AS anum, FileInfo.filename AS path, TitleBlockInfo.mcrDesc AS [blkdesc],TitleBlockInfo.desc_id,'' AS cata,'TitleBlock' AS type,TitleBlockInfo.date_modify,TitleBlockInfo.category FROM TitleBlockInfo INNER JOIN FileInfo ON TitleBlockInfo.FileInfo_id = FileInfo.id ORDER BY TitleBlockInfo.ANUM,FileInfo.serialno");
                string path;
                string category = string.Empty;
                string titlePath = string.Empty;
                DataTable ret = titleTable.Clone();
                for (int i = 0; i < titleTable.Rows.Count; i++)
                {
                    DataRow row = titleTable.Rows[i];
                    category = row["category"].ToString();
                    path = row["path"].ToString();
                    row["cata"] = BaseUtility.ApplicationConfiguration.DMAFolderName(path);
                    titlePath = BaseUtility.ApplicationConfiguration.DMACombine(path, "\\TitleBlocks");
                    if (isPWPath)
                    {
                        row["path"] = pwPaths[titlePath];
                    }
                    else
                    {
                        row["path"] = titlePath;
                    }
                    category = category.Replace("TitleBlocks;", string.Empty);
                    if (category.Length > 0)
                    {
                        category = category.Substring(0, category.Length - 1);
                    }
                    if (category.IndexOf("\\") > -1)
                    {
                        row["category"] = category.Substring(0, category.IndexOf("\\"));
                    }
                    else
                    {
                        row["category"] = category;
                    }
                    if (row["date_modify"].ToString() != string.Empty)
                    {
                        DateTime modifyTime = Convert.ToDateTime(row["date_modify"].ToString());
                        row["date_modify"] = DateTime.SpecifyKind(modifyTime, DateTimeKind.Utc).ToLocalTime().ToString();
                    }
                    // Repeats are removed by name alone, keeping the earliest catalog's row.
                    if (i == 0)
                    {
                        ret.Rows.Add(titleTable.Rows[0].ItemArray);
                    }
                    else if (row["blkname"].ToString() != titleTable.Rows[i - 1]["blkname"].ToString())
                    {
                        ret.Rows.Add(row.ItemArray);
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }

        public string GetTitleBlockInfo(string name)
        {
            try
            {
                // Raw mcrXML of a title block from the catalog view; null when absent or on error.
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "select mcrXML from TitleBlockInfo where mcrName='" + name + "'");
                if (ret.Rows.Count < 1) return null;
                return ret.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public string GetCPs(string family, string symname, bool isGetFirst)
        {
            try
            {
                string cps = string.Empty;
                // Joins GetCPList with ';'; a null list from an error there throws here and the
                // method returns null.
                ArrayList cpList = GetCPList(family, symname, isGetFirst);
                for (int i = 0; i < cpList.Count; i++)
                {
                    if (i > 0)
                    {
                        cps += ";";
                    }
                    cps += cpList[i].ToString();
                }
                return cps;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }

        public string GetCPInFamily(string family, string role)
        {
            StringBuilder cps = new StringBuilder();
            XmlDocument familyXml = new XmlDocument();
            DataTable ret = new DataTable();
            // Space-separated xcp names of the choices named role in the catalog family; compound
            // families look under core/symbolRef, others under symbolRef. Empty when the family or
            // role is unknown.
            if (family != null && family != string.Empty)
            {
                ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "select devFamilyXML from DevInfo where devFamily='" + family + "'");
                if (ret.Rows.Count > 0)
                {
                    familyXml.LoadXml(ret.Rows[0][0].ToString());
                    XmlNodeList xcpNodes;
                    if (new Family(familyXml).Type == FamilyType.Compound)
                    {
                        xcpNodes = familyXml.DocumentElement.SelectNodes("core/symbolRef/choice[@name='" + role + "']/xcp");
                    }
                    else
                    {
                        xcpNodes = familyXml.DocumentElement.SelectNodes("symbolRef/choice[@name='" + role + "']/xcp");
                    }
                    for (int i = 0; i < xcpNodes.Count; i++)
                    {
                        cps.Append(xcpNodes[i].Attributes["name"].Value);
                        // A space goes between names but not after the last, e.g. 'A1 A2'.
                        if (i < xcpNodes.Count - 1)
                        {
                            cps.Append(' ');
                        }
                    }
                }
            }
            return cps.ToString();
        }

        public List<string> GetCPInFamily2(string family, string role, int projectid, IDBProject dbproject)
        {
            List<string> cps = new List<string>();
            // List version that checks the project copy before the catalog; an empty family gives
            // an empty list.
            if (family != null && family != string.Empty)
            {
                XmlDocument familyXml = new XmlDocument();
                string sql = string.Format("select devFamilyXML from DevInfo where project_id={0} and devFamily='{1}'", projectid, family);
                DataTable ret = dbproject.GetTableBySQL2(sql);
                if (ret.Rows.Count == 0)
                {
                    ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "select devFamilyXML from DevInfo where devFamily='" + family + "'");
                }
                if (ret.Rows.Count > 0)
                {
                    familyXml.LoadXml(ret.Rows[0][0].ToString());
                    XmlNodeList xcpNodes;
                    if (new Family(familyXml).Type == FamilyType.Compound)
                    {
                        xcpNodes = familyXml.DocumentElement.SelectNodes("core/symbolRef/choice[@name='" + role + "']/xcp");
                    }
                    else
                    {
                        xcpNodes = familyXml.DocumentElement.SelectNodes("symbolRef/choice[@name='" + role + "']/xcp");
                    }
                    for (int i = 0; i < xcpNodes.Count; i++)
                    {
                        cps.Add(xcpNodes[i].Attributes["name"].Value);
                    }
                }
            }
            return cps;
        }

        public ArrayList GetCPList(string family, string symname, bool isGetFirst)
        {
            try
            {
                // Connection points for a symbol: from every family choice with that symbolName
                // (only the first with isGetFirst), or, when no family is given, from the symbol
                // XML as 'default@hidden@' strings, the form FillSymbolInfo splits. Returns null
                // on error.
                ArrayList cpList = new ArrayList();
                XmlDocument xml = new XmlDocument();
                XmlNodeList nodes = null;
                DataTable ret = new DataTable();
                if (family != null && family != string.Empty)
                {
                    ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "select devFamilyXML from DevInfo where devFamily='" + family + "'");
                    if (ret.Rows.Count > 0)
                    {
                        xml.LoadXml(ret.Rows[0][0].ToString());
                        nodes = xml.SelectNodes("//choice[@symbolName='" + symname + "']");
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            foreach (XmlNode xcpNode in nodes[i].SelectNodes("xcp"))
                            {
                                cpList.Add(xcpNode.Attributes["name"].Value);
                            }
                            // With isGetFirst the loop stops after the first matching choice's xcp
                            // names.
                            if (isGetFirst && i == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                if (cpList.Count == 0 && symname != null && symname != string.Empty)
                {
                    // The symbol fallback runs only when no family name was given; an unknown
                    // family returns the empty list.
                    if (family == string.Empty || family == null)
                    {
                        if (symname.IndexOf("'") > 0)
                        {
                            symname = symname.Replace("'", "''");
                        }
                        ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "select blkSymXML from BlkInfo where blkName='" + symname + "'");
                        if (ret.Rows.Count > 0)
                        {
                            xml.LoadXml(ret.Rows[0][0].ToString());
                            nodes = xml.SelectNodes("//symbol/cp");
                            for (int i = 0; i < nodes.Count; i++)
                            {
                                XmlNode cpNode = nodes[i];
                                // A cp without a default is skipped; one with a default but no
                                // hidden attribute throws and the method returns null.
                                if (cpNode.SelectSingleNode("text/value/@default") != null)
                                {
                                    cpList.Add(cpNode.SelectSingleNode("text/value/@default").Value + "@" + cpNode.SelectSingleNode("text/value/@hidden").Value + "@");
                                }
                            }
                        }
                    }
                }
                return cpList;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return null;
        }

        public string FindSymbolPath(string Symbolname)
        {
            try
            {
                // Folder of the earliest catalog, by serialno, that holds the symbol; null when
                // none does or on error.
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "SELECT FileInfo.filename AS [path] FROM BlkInfo INNER JOIN FileInfo ON BlkInfo.FileInfo_id=FileInfo.Id WHERE BlkInfo.blkName='" + Symbolname + "' ORDER BY FileInfo.serialno");
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0]["path"].ToString();
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public string FindMacroPath(string Macroname)
        {
            try
            {
                // Folder of the earliest catalog holding the macro.
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "SELECT FileInfo.filename AS [path] FROM FileInfo INNER JOIN MacroInfo ON FileInfo.Id=MacroInfo.FileInfo_id WHERE MacroInfo.mcrName='" + Macroname + "' ORDER BY FileInfo.serialno");
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0]["path"].ToString();
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public string FindTitleBlockPath(string TitleBlockname)
        {
            try
            {
                // Folder of the earliest catalog holding the title block.
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "SELECT FileInfo.filename AS [path] FROM FileInfo INNER JOIN TitleBlockInfo ON FileInfo.Id=TitleBlockInfo.FileInfo_id WHERE TitleBlockInfo.mcrName='" + TitleBlockname + "' ORDER BY FileInfo.serialno");
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0]["path"].ToString();
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public string FindFamilyPath(string familyName)
        {
            try
            {
                // Folder of the earliest catalog holding the family.
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, "SELECT FileInfo.filename AS [path] FROM FileInfo INNER JOIN DevInfo ON FileInfo.Id=DevInfo.FileInfo_id WHERE DevInfo.devFamily='" + familyName + "' ORDER BY FileInfo.serialno");
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0]["path"].ToString();
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public string GetFamilyXmlFilePath(string familyName)
        {
            try
            {
                // Family XML files sit in the Families subfolder of the earliest catalog holding
                // the family; null when none does.
                string path = FindFamilyPath(familyName);
                if (path != null)
                {
                    path = Path.Combine(path, "Families");
                }
                return path;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public DataTable GetDiffFamilyInfo(int projectid, IDBProject dbproject)
        {
            try
            {
                // Returns pairs for families whose project copy differs from the catalog copy: the
                // catalog row (diff 'old') followed by the project row (diff 'new'). Both XML
                // texts go through Family and ToXml before their OuterXml is compared.
                bool openconn = dbproject.OpenConnection(projectid);
                DataTable projectTable = dbproject.GetTableBySQL("select devFamily,devDesc,devFamilyXML,devSymName,'new' AS diff from devinfo where project_id=" + projectid);
                if (openconn)
                {
                    dbproject.CloseConnection();
                }
                if (projectTable != null)
                {
                    DataTable diffTable = projectTable.Clone();
                    XmlDocument oldXml = new XmlDocument();
                    XmlDocument newXml = new XmlDocument();
                    foreach (DataRow projectRow in projectTable.Rows)
                    {
                        // Catalog lookup without ordering; families found only in the project are
                        // not reported.
                        DataRow catalogRow = GetRowBySQL("select devFamily,devDesc,devFamilyXML,devSymName,'old' AS diff from devinfo where devFamily='" + projectRow["devFamily"].ToString() + "'");
                        if (catalogRow != null)
                        {
                            oldXml.LoadXml(catalogRow["devFamilyXML"].ToString());
                            newXml.LoadXml(projectRow["devFamilyXML"].ToString());
                            Family oldFamily = new Family(oldXml);
                            Family newFamily = new Family(newXml);
                            if (oldFamily.ToXml().OuterXml != newFamily.ToXml().OuterXml)
                            {
                                diffTable.Rows.Add(catalogRow.ItemArray);
                                diffTable.Rows.Add(projectRow.ItemArray);
                            }
                        }
                    }
                    return diffTable;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public bool IsSymbolDiff(string symName, int projectid, IDBProject dbproject)
        {
            try
            {
                // True only when the project row and a catalog row both carry a date value and the
                // two differ; a missing row or date gives false.
                symName = symName.Replace("'", "''");
                bool openconn = dbproject.OpenConnection(projectid);
                DataRow projectRow = dbproject.GetRowBySQL(string.Format("select blkSymXML from BlkInfo where project_id={0} and blkName='{1}'", projectid, symName));
                if (openconn)
                {
                    dbproject.CloseConnection();
                }
                if (projectRow == null) return false;
                DataRow catalogRow = GetRowBySQL(string.Format("SELECT BlkInfo.blkSymXML FROM BlkInfo INNER JOIN FileInfo ON BlkInfo.FileInfo_id = FileInfo.Id where BlkInfo.blkName='{0}'", symName));
                if (catalogRow != null)
                {
                    string projectDate = GetDateStr(projectRow["blkSymXML"].ToString());
                    if (projectDate != null)
                    {
                        string catalogDate = GetDateStr(catalogRow["blkSymXML"].ToString());
                        if (catalogDate != null)
                        {
                            return projectDate != catalogDate;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
            return false;
        }

        public DataTable GetDiffSymbolInfo(int projectid, IDBProject dbproject)
        {
            try
            {
                // Lists symbols whose project XML date differs from the catalog's, one row per
                // name with type and catalog folder.
                bool openconn = dbproject.OpenConnection(projectid);
                DataTable projectTable = dbproject.GetTableBySQL2("select * from BlkInfo where project_id=" + projectid);
                if (openconn)
                {
                    dbproject.CloseConnection();
                }
                DataTable diffTable = new DataTable();
                diffTable.Columns.Add("name", System.Type.GetType("System.String"));
                diffTable.Columns.Add("type", System.Type.GetType("System.String"));
                diffTable.Columns.Add("catalog", System.Type.GetType("System.String"));
                foreach (DataRow projectRow in projectTable.Rows)
                {
                    DataTable catalogTable = GetTableBySQL("SELECT BlkInfo.blkName, BlkInfo.blkSymXML, FileInfo.filename AS [path], BlkInfo.type FROM BlkInfo INNER JOIN FileInfo ON BlkInfo.FileInfo_id = FileInfo.Id where BlkInfo.blkName='" + projectRow["blkName"].ToString().Replace("'", "''") + "'");
                    if (catalogTable != null && catalogTable.Rows.Count > 0)
                    {
                        DataRow catalogRow = catalogTable.Rows[0];
                        string projectDate = GetDateStr(projectRow["blkSymXML"].ToString());
                        string catalogDate = GetDateStr(catalogRow["blkSymXML"].ToString());
                        // GetDateStr can return null, and null against a value counts as a
                        // difference here.
                        if (projectDate != catalogDate)
                        {
                            if (diffTable.Select("name = '" + catalogRow["blkName"] + "'").Length == 0)
                            {
                                diffTable.Rows.Add(new object[] { catalogRow["blkName"], catalogRow["type"], catalogRow["path"] });
                            }
                        }
                        else if (catalogRow["path"].ToString().ToUpper().Contains("\\PROJECTCATALOG") && catalogTable.Rows.Count > 1)
                        {
                            catalogRow = catalogTable.Rows[1];
                            catalogDate = GetDateStr(catalogRow["blkSymXML"].ToString());
                            if (projectDate != catalogDate && diffTable.Select("name = '" + catalogRow["blkName"] + "'").Length == 0)
                            {
                                diffTable.Rows.Add(new object[] { catalogRow["blkName"], catalogRow["type"], catalogRow["path"] });
                            }
                        }
                    }
                }
                return diffTable;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        private string GetDateStr(string symxml)
        {
            // Returns the text between the first pair of quotes after the first 'date', e.g.
            // '<symbol date="X1">' gives 'X1'; null when 'date' is absent or the quoted text is
            // empty.
            int index = symxml.IndexOf("date");
            if (index < 0) return null;
            int start = symxml.IndexOf("\"", index) + 1;
            int end = symxml.IndexOf("\"", start);
            if (end - start < 1) return null;
            return symxml.Substring(start, end - start);
        }

        public bool CheckFileInfo(string dwgfile)
        {
            try
            {
                // True when FileInfo stores the file's current UTC write time. Both times become
                // integer FileTime values, so the < 0.001 test means exact equality; no row or an
                // error gives false.
                string strSql = "select id,filename,date_modify from FileInfo where filename='" + dwgfile + "'";
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                if (ret.Rows.Count < 1) return false;
                if (Math.Abs(System.IO.File.GetLastWriteTimeUtc(dwgfile).ToFileTime() - ((DateTime)ret.Rows[0]["date_modify"]).ToFileTime()) < 0.001)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ShowErrorMsg.Yes);
                return false;
            }
        }

        private DataTable GetBlkDatatableCache()
        {
            // When expired, the cache is rebuilt from a query ending in 'where 1=0', which returns
            // the BlkInfo columns and no rows; GetFirstBlkInfo then adds rows one at a time. The
            // expiry value 60000 is in DataTableCache's units.
            if (m_dtBlk.IsExpired())
            {
                string strSql = "SELECT BlkInfo.blkName, BlkInfo.blkDesc, BlkInfo.type, BlkInfo.blkSymXML FROM FileInfo INNER JOIN BlkInfo ON FileInfo.Id = BlkInfo.FileInfo_id where 1=0";
                m_dtBlk.Clear();
                m_dtBlk.SetCache(MDBProxy.Proxy.GetTable(m_nConnectionID, strSql));
                m_dtBlk.SetExpiration(60000);
            }
            return m_dtBlk.Data;
        }

        public void ClearBlkDatatableCache()
        {
            // Empties the shared block cache.
            m_dtBlk.Clear();
        }

        public DataRow GetFirstBlkInfo(string blkname)
        {
            try
            {
                // The cache is checked first; on a miss the earliest catalog row by serialno is
                // read and imported, so later lookups of that name skip the database until expiry.
                // Names not found are not cached, and errors return null silently.
                string filter = "blkName='" + blkname.Replace("'", "''") + "'";
                DataTable cache = GetBlkDatatableCache();
                DataRow[] rows = cache.Select(filter);
                if (rows.Length > 0)
                {
                    return rows[0];
                }
                string strSql = "SELECT BlkInfo.blkName, BlkInfo.blkDesc, BlkInfo.type, BlkInfo.blkSymXML FROM FileInfo INNER JOIN BlkInfo ON FileInfo.Id = BlkInfo.FileInfo_id where BlkInfo.blkName='" + blkname.Replace("'", "''") + "' ORDER BY FileInfo.serialno";
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                if (ret.Rows.Count > 0)
                {
                    // ImportRow needs the cache's columns; both queries select the same four.
                    cache.ImportRow(ret.Rows[0]);
                    return ret.Rows[0];
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public DataRow GetFirstDevInfo(string devname)
        {
            try
            {
                // Earliest catalog row for the family, or null when none or on error; nothing is
                // cached.
                string strSql = string.Format("SELECT DevInfo.devFamily, DevInfo.devDesc, DevInfo.devFamilyXML, DevInfo.devSymName, DevInfo.desc_id FROM FileInfo INNER JOIN DevInfo ON FileInfo.Id = DevInfo.FileInfo_id where DevInfo.devFamily='{0}' ORDER BY FileInfo.serialno", devname);
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0];
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public DataRow GetFirstMacroInfo(string macroname)
        {
            try
            {
                string strSql = "SELECT MacroInfo.mcrName, MacroInfo.mcrDesc, MacroInfo.mcrXML FROM FileInfo INNER JOIN MacroInfo ON FileInfo.Id = MacroInfo.FileInfo_id where MacroInfo.mcrName='" + macroname + "' ORDER BY FileInfo.serialno";
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0];
                }
                // Throws when the macro is missing so ErrorLog shows the message, then returns
                // null.
                throw new ArgumentException("Can not find macro named '" + macroname + "' in catalogs.");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public DataRow GetFirstMacroInfo_2(string macroname)
        {
            // Version without error display: a missing macro gives null, and query errors reach
            // the caller.
            string strSql = "SELECT MacroInfo.mcrName, MacroInfo.mcrDesc, MacroInfo.mcrXML FROM FileInfo INNER JOIN MacroInfo ON FileInfo.Id = MacroInfo.FileInfo_id where MacroInfo.mcrName='" + macroname + "' ORDER BY FileInfo.serialno";
            DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
            if (ret.Rows.Count > 0)
            {
                return ret.Rows[0];
            }
            return null;
        }

        public DataRow GetFirstTitleBlockInfo(string macroname)
        {
            try
            {
                string strSql = "SELECT TitleBlockInfo.mcrName, TitleBlockInfo.mcrDesc, TitleBlockInfo.mcrXML FROM FileInfo INNER JOIN TitleBlockInfo ON FileInfo.Id = TitleBlockInfo.FileInfo_id where TitleBlockInfo.mcrName='" + macroname + "' ORDER BY FileInfo.serialno";
                DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, strSql);
                if (ret.Rows.Count > 0)
                {
                    return ret.Rows[0];
                }
                // Throws when the title block is missing so ErrorLog shows the message, then
                // returns null.
                throw new ArgumentException("Can not find title block named '" + macroname + "' in catalogs.");
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public void InitFileInfo()
        {
            try
            {
                string strSql = "select id,filename from FileInfo";
                foreach (DataRow row in MDBProxy.Proxy.GetTable(m_nConnectionID, strSql).Rows)
                {
                    // FileInfo names without a backslash become full paths under the common data
                    // Catalogs folder, e.g. 'Std' becomes '<common data>\Catalogs\Std'; names with
                    // one are left alone.
                    if (row["filename"].ToString().IndexOf("\\") == -1)
                    {
                        MDBProxy.Proxy.ExecuteSQL(m_nConnectionID, "update FileInfo set filename='" + Path.Combine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), "Catalogs\\" + row["filename"] + "' where id=" + row["id"].ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ShowErrorMsg.Yes);
            }
        }

        public DataTable GetTableBySQL(string SQLStatement)
        {
            // Runs on the main connection after logging the statement through ErrorLog.OutDB.
            ErrorLog.OutDB("GetTableBySQL", SQLStatement, true);
            return MDBProxy.Proxy.GetTable(m_nConnectionID, SQLStatement);
        }

        public object GetObjectBySQL(string SQLStatement)
        {
            ErrorLog.OutDB("GetObjectBySQL", SQLStatement, true);
            // Scalar form on the main connection, logged the same way.
            return MDBProxy.Proxy.GetObject(m_nConnectionID, SQLStatement);
        }

        public DataTable GetTableBySQL(string connstr, string SQLStatement)
        {
            ErrorLog.OutDB("GetTableBySQL", SQLStatement, true);
            // Opens and closes a temporary connection from connstr for one query.
            int connid = MDBProxy.Proxy.NewConnection_String(connstr);
            DataTable ret = MDBProxy.Proxy.GetTable(connid, SQLStatement);
            MDBProxy.Proxy.CloseConnection(ref connid);
            return ret;
        }

        public DataTable GetMdbTableBySQLWithoutOpenCloseConn_Charles(string SQLStatement)
        {
            ErrorLog.OutDB("GetTableBySQL", SQLStatement, true);
            // Query on the second connection; it must have been opened by the open method above,
            // or the id is -1.
            return MDBProxy.Proxy.GetTable(m_nConnectionID_Charles, SQLStatement);
        }

        public DataRow GetRowBySQL(string SQLStatement)
        {
            ErrorLog.OutDB("GetRowBySQL", SQLStatement, true);
            // First row of a main-connection query, or null when empty.
            DataTable ret = MDBProxy.Proxy.GetTable(m_nConnectionID, SQLStatement);
            if (ret.Rows.Count <= 0) return null;
            return ret.Rows[0];
        }

        public bool ExecuteSQL(string connstr, string sql, CatalogObjectType objType, string objName, CatalogActionType actiontype)
        {
            // Runs one statement on the catalog in connstr while holding MDBCache's shared-catalog
            // entry for its Data Source, logs the change inside that section, leaves it in
            // finally, then syncs the cache and closes the connection. Returns false when the
            // catalog cannot be entered.
            ErrorLog.OutDB("ExecuteSQL", sql, true);
            int connid = MDBProxy.Proxy.NewConnection_String(connstr);
            try
            {
                OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder(connstr);
                bool isEntered = false;
                string lockInfo = string.Empty;
                StreamWriter lockWriter = MDBCache.GetInstance().EnterSharedCatalog(builder["Data Source"].ToString(), string.Format("Executing SQL \"{0}\" on the catalog", sql), false, ref isEntered, false, ref lockInfo);
                // Returning false here still closes the connection in the outer finally.
                if (!isEntered && lockWriter == null)
                {
                    return false;
                }
                try
                {
                    MDBProxy.Proxy.ExecuteSQL(connid, sql);
                    SaveLog(connid, objType, objName, actiontype);
                }
                finally
                {
                    MDBCache.GetInstance().ExitSharedCatalog(lockWriter, lockInfo);
                }
                MDBCache.GetInstance().SyncCachedMDBByConnectionStr(connid, connstr);
            }
            finally
            {
                MDBProxy.Proxy.CloseConnection(ref connid);
            }
            return true;
        }

        public void ExecuteMdbSQLWithoutOpenCloseConn_Charles(string sql, CatalogObjectType objType, string objName, CatalogActionType actiontype)
        {
            // Runs on the second connection without the shared-catalog entry or cache sync; the
            // changelog row goes through SaveLog on the same connection.
            ErrorLog.OutDB("ExecuteSQL", sql, true);
            MDBProxy.Proxy.ExecuteSQL(m_nConnectionID_Charles, sql);
            SaveLog(m_nConnectionID_Charles, objType, objName, actiontype);
        }

        public static string CombinePath(string path, string filename)
        {
            // Joins with exactly one backslash: 'dir' + '\f' and 'dir\' + 'f' both give 'dir\f'.
            // An empty path or filename throws from Substring.
            if (filename.Substring(0, 1) == "\\")
            {
                filename = filename.Substring(1);
            }
            if (path.Substring(path.Length - 1) != "\\")
            {
                return path + "\\" + filename;
            }
            return path + filename;
        }

        public bool IsSymbolExist(string symName)
        {
            bool isExist = false;
            // Checks that '<earliest catalog>\Symbols\<name><drawing extension>' exists; for PW
            // paths the document store is asked and the file is copied out when present, so the
            // check also fetches it.
            if (symName == string.Empty) return false;
            string tempName = symName.Replace("'", "''");
            DataTable ret = GetTableBySQL("SELECT FileInfo.filename, FileInfo.serialno, BlkInfo.blkName FROM FileInfo INNER JOIN BlkInfo ON FileInfo.Id = BlkInfo.FileInfo_id WHERE (((BlkInfo.blkName)='" + tempName + "')) ORDER BY FileInfo.serialno");
            if (ret != null && ret.Rows.Count > 0)
            {
                string fileName = Path.Combine(ret.Rows[0]["filename"].ToString(), "Symbols\\" + symName + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension());
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.DocumentExists, fileName }))
                    {
                        CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, fileName });
                        isExist = true;
                    }
                    else
                    {
                        isExist = false;
                    }
                }
                else if (System.IO.File.Exists(fileName))
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        public bool IsMacroExist(string macName)
        {
            bool isExist = false;
            // Same check for macros, with DMACombine joining the path.
            if (macName == string.Empty) return false;
            DataTable ret = GetTableBySQL("SELECT FileInfo.filename, FileInfo.serialno, MacroInfo.mcrName FROM FileInfo INNER JOIN MacroInfo ON FileInfo.Id = MacroInfo.FileInfo_id WHERE (((MacroInfo.mcrName)='" + macName + "')) ORDER BY FileInfo.serialno");
            if (ret != null && ret.Rows.Count > 0)
            {
                string fileName = BaseUtility.ApplicationConfiguration.DMACombine(ret.Rows[0]["filename"].ToString(), "Macros\\" + macName + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension());
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.DocumentExists, fileName }))
                    {
                        CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, fileName });
                        isExist = true;
                    }
                    else
                    {
                        isExist = false;
                    }
                }
                else if (System.IO.File.Exists(fileName))
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        public bool IsTitleBlockExist(string ttName)
        {
            bool isExist = false;
            // Same check for title blocks.
            if (ttName == string.Empty) return false;
            DataTable ret = GetTableBySQL("SELECT FileInfo.filename, FileInfo.serialno, TitleBlockInfo.mcrName FROM FileInfo INNER JOIN TitleBlockInfo ON FileInfo.Id = TitleBlockInfo.FileInfo_id WHERE (((TitleBlockInfo.mcrName)='" + ttName + "')) ORDER BY FileInfo.serialno");
            if (ret != null && ret.Rows.Count > 0)
            {
                string fileName = Path.Combine(ret.Rows[0]["filename"].ToString(), "TitleBlocks\\" + ttName + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension());
                if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName }))
                {
                    if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.DocumentExists, fileName }))
                    {
                        CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, fileName });
                        isExist = true;
                    }
                    else
                    {
                        isExist = false;
                    }
                }
                else if (System.IO.File.Exists(fileName))
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        public void CheckCatalogs()
        {
            // Validates each catalog path of the active setup configuration, removes missing ones
            // from the setup XML, and rebuilds the merged view when paths were removed, none
            // remain or FileInfo is empty.
            string usingConfig = BaseUtility.ApplicationConfiguration.SetupRootNode.Attributes["using"].Value;
            XmlNodeList pathNodes = null;
            // A configuration name containing an apostrophe is quoted with double quotes in the
            // XPath so the expression stays valid.
            if (usingConfig.IndexOf("'") > -1)
            {
                pathNodes = BaseUtility.ApplicationConfiguration.SetupRootNode.SelectNodes("//Config[@name=\"" + usingConfig + "\"]/CatalogPaths/Path");
            }
            else
            {
                pathNodes = BaseUtility.ApplicationConfiguration.SetupRootNode.SelectNodes("//Config[@name='" + usingConfig + "']/CatalogPaths/Path");
            }
            string catalogPath = string.Empty;
            string catalogFiles = string.Empty;
            bool isChanged = false;
            List<string> missingPaths = new List<string>();
            for (int i = 0; i < pathNodes.Count; i++)
            {
                catalogPath = pathNodes[i].InnerText;
                if (catalogPath.Length > 0)
                {
                    // A PW path whose store is unavailable counts as present, so working offline
                    // does not drop it from the setup.
                    bool isPWPath = (bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, catalogPath });
                    bool isExist = false;
                    if (isPWPath)
                    {
                        if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, catalogPath }))
                        {
                            isExist = (bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.FolderExists, catalogPath });
                        }
                        else
                        {
                            isExist = true;
                        }
                    }
                    else
                    {
                        isExist = Directory.Exists(catalogPath);
                    }
                    if (isExist)
                    {
                        // The database file name is appended directly to the path text, so stored
                        // paths need a trailing separator; entries are comma-joined for
                        // CreateView.
                        catalogFiles = catalogFiles + catalogPath + "Catalog.mdb,";
                    }
                    else
                    {
                        missingPaths.Add(catalogPath);
                        isChanged = true;
                        // After the node is removed the list is selected again and i stepped back,
                        // so the next pass reads the entry that moved into position i.
                        pathNodes[i].ParentNode.RemoveChild(pathNodes[i]);
                        i--;
                        if (usingConfig.IndexOf("'") > -1)
                        {
                            pathNodes = BaseUtility.ApplicationConfiguration.SetupRootNode.SelectNodes("//Config[@name=\"" + usingConfig + "\"]/CatalogPaths/Path");
                        }
                        else
                        {
                            pathNodes = BaseUtility.ApplicationConfiguration.SetupRootNode.SelectNodes("//Config[@name='" + usingConfig + "']/CatalogPaths/Path");
                        }
                    }
                }
            }
            // No remaining paths forces a rebuild, which then uses CatalogTemplate.mdb.
            if (pathNodes.Count == 0)
            {
                isChanged = true;
            }
            if (isChanged || MDBProxy.Proxy.GetTable(m_nConnectionID, "select id from FileInfo").Rows.Count == 0)
            {
                if (catalogFiles != string.Empty)
                {
                    // The trailing comma is removed before splitting, e.g.
                    // 'a\Catalog.mdb,b\Catalog.mdb,' gives two files.
                    CreateView(catalogFiles.Substring(0, catalogFiles.Length - 1).Split(','));
                }
                else
                {
                    CreateView(new string[] { Path.Combine(AllUserPath, "Config\\CatalogTemplate.mdb") });
                }
                // The warning listing removed paths is shown only while some paths remain.
                if (isChanged && pathNodes.Count > 0)
                {
                    string msg = MsgBox.ID2Msg_Localization("DBDevice_MSG001");
                    msg += "\n";
                    foreach (string missingPath in missingPaths)
                    {
                        msg = msg + "\n" + missingPath;
                    }
                    MsgBox.Show(msg, MsgBox.ID2Msg_Localization("Common_MSG001"), MsgBoxIcon.Warn);
                }
            }
        }

        public string CheckOutCatalogDb(string catalogPath)
        {
            try
            {
                // Returns the local path of the catalog's Catalog.mdb ready for writing: for PW
                // paths it checks availability and that no other user has it, checks it out and
                // returns the working file; otherwise the combined path. Any failure shows a
                // message and returns an empty string.
                string mdbPath = string.Empty;
                if ((bool)GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, catalogPath }))
                {
                    if (!(bool)GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                    {
                        MsgBox.Show(MsgBox.ID2Msg_Localization("DFamily_MSG007"), string.Empty, MsgBoxIcon.Warn);
                        return "";
                    }
                    mdbPath = Path.Combine(catalogPath, CATALOG_MDB);
                    if ((bool)GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsCheckedOutToOtherUser, mdbPath }))
                    {
                        MsgBox.Show(MsgBox.ID2Msg_Localization("DFamily_MSG008"), string.Empty, MsgBoxIcon.Warn);
                        return "";
                    }
                    if (!(bool)GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CheckOut, mdbPath }))
                    {
                        return "";
                    }
                    mdbPath = (string)GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, mdbPath });
                }
                else
                {
                    mdbPath = Path.Combine(catalogPath, CATALOG_MDB);
                }
                return mdbPath;
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message);
                return "";
            }
        }

        public bool DoesFamilyExist(string catalogPath, string familyName)
        {
            // Finds the FileInfo id for the catalog path, then asks whether that catalog's DevInfo
            // holds the family; Convert.ToInt32 turns a null scalar into 0.
            string strSql = string.Format("select id from FileInfo where filename='{0}'", catalogPath);
            int fileInfoID = Convert.ToInt32(GetObjectBySQL(strSql));
            if (GetDeviceFamilyXml(familyName, fileInfoID) == null)
            {
                return false;
            }
            return true;
        }

        public List<string> GetCatalogPaths()
        {
            // FileInfo file names in table order.
            List<string> paths = new List<string>();
            DataTable ret = new DataTable();
            ret = GetTableBySQL("select filename from FileInfo");
            for (int i = 0; i < ret.Rows.Count; i++)
            {
                paths.Add(ret.Rows[i]["filename"].ToString());
            }
            return paths;
        }

        private ArrayList ToArrayList(string[] strs)
        {
            // Copies the array into an ArrayList so Contains can be used.
            ArrayList list = new ArrayList(strs.Length);
            for (int i = 0; i < strs.Length; i++)
            {
                list.Add(strs[i]);
            }
            return list;
        }

        public DataTable GetDBObject(string ConnStr, string ObjectType)
        {
            // Schema rows from the OLE DB provider: 'Tables' and 'Views' restrict the table type,
            // 'Procedures' passes no restriction and returns all table entries, and any other
            // value returns the empty 'dbobject' table.
            int connid = MDBProxy.Proxy.NewConnection_String(ConnStr);
            try
            {
                DataTable ret = new DataTable("dbobject");
                switch (ObjectType)
                {
                    case "Tables":
                        ret = MDBProxy.Proxy.GetOleDbSchemaTable(connid, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                        break;
                    case "Procedures":
                        ret = MDBProxy.Proxy.GetOleDbSchemaTable(connid, OleDbSchemaGuid.Tables, null);
                        break;
                    case "Views":
                        ret = MDBProxy.Proxy.GetOleDbSchemaTable(connid, OleDbSchemaGuid.Tables, new object[] { null, null, null, "VIEW" });
                        break;
                }
                MDBProxy.Proxy.CloseConnection(ref connid);
                return ret;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return null;
            }
        }

        public DataTable GetColumns(string m_TableName, string connstr)
        {
            // Column schema rows for one table through a temporary connection.
            int connid = MDBProxy.Proxy.NewConnection_String(connstr);
            DataTable ret = MDBProxy.Proxy.GetOleDbSchemaTable(connid, OleDbSchemaGuid.Columns, new object[] { null, null, m_TableName, null });
            MDBProxy.Proxy.CloseConnection(ref connid);
            return ret;
        }

        public static bool ConvertPhrasesData(string Sourcefile, string Targetfile, string lang1, string lang2, string lang3)
        {
            // Copies Phrases rows from one database to another, adding to the target a
            // varchar(100) column for each requested language found in the source. Returns false
            // when all three languages are empty or on error; both connections close in finally.
            int sourceConn = MDBProxy.Proxy.NewConnection_MDB(Sourcefile);
            int targetConn = MDBProxy.Proxy.NewConnection_MDB(Targetfile);
            try
            {
                if (lang1 == string.Empty && lang2 == string.Empty && lang3 == string.Empty)
                {
                    return false;
                }
                string selectSql = "select Phrase,";
                string insertSql = "insert into Phrases(Phrase,";
                string valuesSql = string.Empty;
                DataTable schema = MDBProxy.Proxy.GetTable(sourceConn, "select * from Phrases where 1=0");
                // A language missing from the source is skipped entirely; the ALTER throws if the
                // target already has that column.
                if (schema.Columns.Contains(lang1))
                {
                    selectSql = selectSql + lang1 + ",";
                    insertSql = insertSql + lang1 + ",";
                    MDBProxy.Proxy.ExecuteSQL(targetConn, "ALTER TABLE Phrases ADD COLUMN " + lang1 + " varchar(100) NULL");
                }
                if (schema.Columns.Contains(lang2))
                {
                    selectSql = selectSql + lang2 + ",";
                    insertSql = insertSql + lang2 + ",";
                    MDBProxy.Proxy.ExecuteSQL(targetConn, "ALTER TABLE Phrases ADD COLUMN " + lang2 + " varchar(100) NULL");
                }
                if (schema.Columns.Contains(lang3))
                {
                    selectSql = selectSql + lang3 + ",";
                    insertSql = insertSql + lang3 + ",";
                    MDBProxy.Proxy.ExecuteSQL(targetConn, "ALTER TABLE Phrases ADD COLUMN " + lang3 + " varchar(100) NULL");
                }
                // The trailing comma is trimmed, e.g. 'select Phrase,de,' becomes 'select
                // Phrase,de from [Phrases]'.
                selectSql = selectSql.Substring(0, selectSql.Length - 1) + " from [Phrases]";
                DataTable phrases = MDBProxy.Proxy.GetTable(sourceConn, selectSql);
                foreach (DataRow row in phrases.Rows)
                {
                    // Each insert is assembled as 'insert into Phrases(Phrase,de' + ')
                    // values('p','x')' after trimming both trailing commas; language values have
                    // apostrophes doubled.
                    valuesSql = ") values('" + row[0].ToString() + "',";
                    foreach (DataColumn column in phrases.Columns)
                    {
                        if (column.ColumnName != "Phrase")
                        {
                            string value = row[column.ColumnName].ToString();
                            valuesSql = valuesSql + "'" + (value.IndexOf("'") > -1 ? value.Replace("'", "''") : value) + "',";
                        }
                    }
                    MDBProxy.Proxy.ExecuteSQL(targetConn, insertSql.Substring(0, insertSql.Length - 1) + valuesSql.Substring(0, valuesSql.Length - 1) + ")");
                    valuesSql = string.Empty;
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                return false;
            }
            finally
            {
                MDBProxy.Proxy.CloseConnection(ref sourceConn);
                MDBProxy.Proxy.CloseConnection(ref targetConn);
            }
        }

        public void CreateViewWow6432(string[] fileName)
        {
            // Default rebuild path. MDBCache.Init receives the array by ref and may replace it
            // before the loop reads it.
            MDBCache.GetInstance().Init(ref fileName);
            List<string> catalogFiles = new List<string>();
            List<string> localFiles = new List<string>();
            if (fileName != null)
            {
                // An empty list means CatalogTemplate.mdb; PW catalogs are skipped while the store
                // is unavailable.
                if (fileName.Length == 0)
                {
                    fileName = new string[] { Path.Combine(AllUserPath, "Config\\CatalogTemplate.mdb") };
                }
                XmlDocument cacheXml = null;
                for (int i = 0; i < fileName.Length; i++)
                {
                    string workingFile = fileName[i].ToString();
                    if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName[i].ToString() }))
                    {
                        if (!(bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                        {
                            continue;
                        }
                        CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, fileName[i].ToString() });
                        workingFile = (string)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, fileName[i].ToString() });
                    }
                    string localFile = workingFile;
                    // Non-local catalog files are replaced by their MDBCache copy; both lists are
                    // passed to the proxy's CreateViewWow6432.
                    if (!Utility.IsLocalPath(localFile))
                    {
                        localFile = MDBCache.GetInstance().GetMdbCachePath(localFile, ref cacheXml);
                    }
                    catalogFiles.Add(fileName[i]);
                    localFiles.Add(localFile);
                }
            }
            MDBProxy.Proxy.CreateViewWow6432(m_nConnectionID, catalogFiles, localFiles);
        }

        private void ClearViews()
        {
            // Waits until Device.mdb is no longer locked, replaces it with the shipped template,
            // resumes the main connection, then drops procedures except the three path getters,
            // clears views and linked tables and empties FileInfo. A failed delete or copy is only
            // logged.
            WaitForCloseConnection(m_nConnectionID);
            try
            {
                System.IO.File.SetAttributes(m_strPath, FileAttributes.Normal);
                System.IO.File.Delete(m_strPath);
                string sSetupPath = AllUserPath + @"\Config\Device.mdb";
                if (!System.IO.File.Exists(m_strPath))
                {
                    System.IO.File.Copy(sSetupPath, m_strPath);
                }
            }
            catch
            {
                ErrorLog.Out("Device.mdb", "Copy error!", true);
            }
            MDBProxy.Proxy.ResumeConnection(m_nConnectionID);
            MDBProxy.Proxy.DropProcWow6432(m_nConnectionID, MDBProxy.DropProcedureOption.Exclude, "GetMacroPath;GetSymbolPath;GetTitleBlockPath");
            MDBProxy.Proxy.ClearViewsAndLinkTablesWow6432(m_nConnectionID);
            MDBProxy.Proxy.ExecuteSQLWow6432(m_nConnectionID, "delete from FileInfo");
        }

        private void WaitForCloseConnection(int oleConnectionId)
        {
            // Polls for the Jet lock file Device.ldb up to five times after hanging up the main
            // connection; between checks it resumes, runs a no-row query, hangs up again and
            // sleeps 100 ms, so the wait is about half a second at most.
            string lockFile = Path.Combine(BaseUtility.ApplicationConfiguration.MicCurrentUserPath, ".\\Device.ldb");
            for (int i = 0; i < 5; i++)
            {
                if (oleConnectionId >= 0 && i == 0)
                {
                    MDBProxy.Proxy.HangUpConnection(m_nConnectionID);
                }
                if (!System.IO.File.Exists(lockFile))
                {
                    break;
                }
                MDBProxy.Proxy.ResumeConnection(m_nConnectionID);
                MDBProxy.Proxy.ExecuteSQL(oleConnectionId, "select * from FileInfo where 0=1");
                MDBProxy.Proxy.HangUpConnection(m_nConnectionID);
                Thread.Sleep(100);
                if (!System.IO.File.Exists(lockFile))
                {
                    break;
                }
            }
        }

        public void CreateView(string[] fileName)
        {
            // Rebuilds the merged view; unless ELEC_CREATEVIEW_PARTWOW6432 is '1', the proxy
            // version below is used instead.
            MDBCache.GetInstance().Init(ref fileName);
            if (ConfigurationManager.GetVariable("ELEC_CREATEVIEW_PARTWOW6432") != "1")
            {
                CreateViewWow6432(fileName);
                return;
            }
            string blkSql = string.Empty;
            string devSql = string.Empty;
            string macroSql = string.Empty;
            string titleSql = string.Empty;
            string fileInfoId = string.Empty;
            // Views are cleared before anything is linked, so a failure partway leaves the view
            // empty.
            ClearViews();
            List<List<string>> linkTableNames = new List<List<string>>();
            List<List<Dictionary<string, object>>> linkTableProperties = new List<List<Dictionary<string, object>>>();
            if (fileName != null)
            {
                if (fileName.Length == 0)
                {
                    fileName = new string[] { Path.Combine(AllUserPath, "Config\\CatalogTemplate.mdb") };
                }
                XmlDocument cacheXml = null;
                for (int i = 0; i < fileName.Length; i++)
                {
                    string workingFile = fileName[i].ToString();
                    if ((bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, fileName[i].ToString() }))
                    {
                        if (!(bool)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                        {
                            continue;
                        }
                        CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, fileName[i].ToString() });
                        workingFile = (string)CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, fileName[i].ToString() });
                    }
                    // CatalogTemplate.mdb gets no FileInfo row and FileInfo_id 0, so queries that
                    // inner-join FileInfo never return its rows.
                    if (string.Compare(fileName[i].Substring(fileName[i].LastIndexOf("\\") + 1), "CatalogTemplate.mdb", true) != 0)
                    {
                        // The FileInfo row stores the catalog folder (text before the last
                        // backslash) and the list index as serialno, which orders catalogs
                        // wherever ORDER BY FileInfo.serialno is used.
                        string insertSql = string.Format("insert into fileinfo(filename,serialno,type) values('{0}',{1},'Symbol')", fileName[i].Substring(0, fileName[i].LastIndexOf("\\")), i.ToString());
                        fileInfoId = MDBProxy.Proxy.InsertAndGetIdentityWow6432(m_nConnectionID, insertSql).ToString();
                    }
                    else
                    {
                        fileInfoId = "0";
                    }
                    // Each catalog i gets linked tables sym i, mac i, tit i and dev i for BlkInfo,
                    // MacroInfo, TitleBlockInfo and DevInfo.
                    List<string> tableNames = new List<string>();
                    tableNames.Add("sym" + i.ToString());
                    tableNames.Add("mac" + i.ToString());
                    tableNames.Add("tit" + i.ToString());
                    tableNames.Add("dev" + i.ToString());
                    List<Dictionary<string, object>> properties = new List<Dictionary<string, object>>();
                    string localFile = workingFile;
                    // Non-local catalogs are linked through their MDBCache copy; cacheXml is
                    // shared across iterations.
                    if (!Utility.IsLocalPath(localFile))
                    {
                        localFile = MDBCache.GetInstance().GetMdbCachePath(localFile, ref cacheXml);
                    }
                    foreach (string remoteTable in new string[] { "BlkInfo", "MacroInfo", "TitleBlockInfo", "DevInfo" })
                    {
                        Dictionary<string, object> linkProperty = new Dictionary<string, object>();
                        linkProperty.Add("Jet OLEDB:Create Link", true);
                        linkProperty.Add("Jet OLEDB:Link Datasource", localFile);
                        linkProperty.Add("Jet OLEDB:Link Provider String", string.Empty);
                        linkProperty.Add("Jet OLEDB:Remote Table Name", remoteTable);
                        properties.Add(linkProperty);
                    }
                    linkTableNames.Add(tableNames);
                    linkTableProperties.Add(properties);
                    // Each catalog adds one SELECT plus ' UNION ALL ', stamping its FileInfo id;
                    // two catalogs give '... from sym0 UNION ALL ... from sym1' once the tail is
                    // cut.
                    blkSql = blkSql + "select blkName,anum,blkDesc,desc_id,type,date_modify,category," + fileInfoId + " AS FileInfo_id,blkSymXML from sym" + i.ToString() + " UNION ALL ";
                    macroSql = macroSql + "select mcrName,anum,mcrDesc,desc_id,date_modify,category," + fileInfoId + " AS FileInfo_id,mcrXML from mac" + i.ToString() + " UNION ALL ";
                    titleSql = titleSql + "select mcrName,anum,mcrDesc,desc_id,date_modify,category," + fileInfoId + " AS FileInfo_id,mcrXML from tit" + i.ToString() + " UNION ALL ";
                    devSql = devSql + "select devFamily,anum,devDesc,desc_id,date_modify,category," + fileInfoId + " AS FileInfo_id,devFamilyXML,devSymName from dev" + i.ToString() + " UNION ALL ";
                }
            }
            CreateLinkTables(linkTableNames, linkTableProperties);
            if (blkSql.Trim().Length > 0)
            {
                // Length - 11 cuts the trailing ' UNION ALL ', which is 11 characters with its
                // spaces.
                MDBProxy.Proxy.ExecuteSQLWow6432(m_nConnectionID, "create PROCEDURE BlkInfo AS " + blkSql.Substring(0, blkSql.Length - 11));
            }
            if (devSql.Trim().Length > 0)
            {
                MDBProxy.Proxy.ExecuteSQLWow6432(m_nConnectionID, "create PROCEDURE DevInfo AS " + devSql.Substring(0, devSql.Length - 11));
            }
            if (macroSql.Trim().Length > 0)
            {
                MDBProxy.Proxy.ExecuteSQLWow6432(m_nConnectionID, "create PROCEDURE MacroInfo AS " + macroSql.Substring(0, macroSql.Length - 11));
            }
            if (titleSql.Trim().Length > 0)
            {
                MDBProxy.Proxy.ExecuteSQLWow6432(m_nConnectionID, "create PROCEDURE TitleBlockInfo AS " + titleSql.Substring(0, titleSql.Length - 11));
            }
        }

        private void CreateLinkTables(List<List<string>> catalogListForLinkTableName, List<List<Dictionary<string, object>>> catalogListForProperty)
        {
            // Links each catalog's four tables into the per-user Device.mdb file; both lists are
            // indexed by catalog.
            for (int i = 0; i < catalogListForProperty.Count; i++)
            {
                MDBProxy.Proxy.CreateLinkedExternalTable(m_strPath, catalogListForLinkTableName[i], catalogListForProperty[i]);
            }
        }

        public DataTable GetPLCAddressInfoByFile(string filename)
        {
            // Reads a PLC address list from .txt or .xls into Address, FunctionText, Installation,
            // Location and Tag; other extensions return the empty table.
            string extension = new System.IO.FileInfo(filename).Extension.ToLower();
            int connid = -1;
            DataTable ret = new DataTable();
            ret.Columns.Add("Address", System.Type.GetType("System.String"));
            ret.Columns.Add("FunctionText", System.Type.GetType("System.String"));
            ret.Columns.Add("Installation", System.Type.GetType("System.String"));
            ret.Columns.Add("Location", System.Type.GetType("System.String"));
            ret.Columns.Add("Tag", System.Type.GetType("System.String"));
            if (extension == ".txt")
            {
                StreamReader reader = new StreamReader(filename);
                // The first two lines give 1-based start and end columns for address and text,
                // e.g. '1 5' takes line.Substring(0, 4), columns 1 to 4.
                string addressLine = reader.ReadLine();
                int addressStart = int.Parse(addressLine.Split(' ')[0]);
                int addressEnd = int.Parse(addressLine.Split(' ')[1]);
                string textLine = reader.ReadLine();
                int textStart = int.Parse(textLine.Split(' ')[0]);
                int textEnd = int.Parse(textLine.Split(' ')[1]);
                string line;
                string address = string.Empty;
                string functionText = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim() == string.Empty) continue;
                    address = line.Substring(addressStart - 1, addressEnd - addressStart);
                    // Function text runs from its start column to the line end, capped at end
                    // minus start characters.
                    functionText = line.Substring(textStart - 1);
                    if (textEnd - textStart < functionText.Length)
                    {
                        functionText = functionText.Substring(0, textEnd - textStart);
                    }
                    DataRow row = ret.NewRow();
                    row["Address"] = address;
                    row["FunctionText"] = functionText;
                    // Text-file rows fill only Address and FunctionText.
                    ret.Rows.Add(row.ItemArray);
                }
                reader.Close();
            }
            if (extension == ".xls")
            {
                string sheetName = string.Empty;
                connid = MDBProxy.Proxy.NewConnection_String("Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Excel 8.0\";Data Source=" + filename);
                DataTable sheets = MDBProxy.Proxy.GetOleDbSchemaTable(connid, OleDbSchemaGuid.Tables, null);
                MDBProxy.Proxy.CloseConnection(ref connid);
                if (sheets.Rows.Count > 0)
                {
                    // The third column of the first schema row is the sheet name, which ends in
                    // '$'; it is cut here and added back in the query.
                    sheetName = sheets.Rows[0][2].ToString();
                    sheetName = sheetName.Substring(0, sheetName.Length - 1);
                }
                if (sheetName == string.Empty)
                {
                    MsgBox.Show(MsgBox.ID2Msg_Localization("DBDevice_MSG002"), MsgBox.ID2Msg_Localization("Common_MSG002"), MsgBoxButtons.OK, MsgBoxIcon.Warn);
                    return null;
                }
                // HDR=NO keeps the first row as data and IMEX=1 reads mixed columns as text.
                connid = MDBProxy.Proxy.NewConnection_String("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1'");
                string strSql = "Select * from [" + sheetName + "$]";
                DataTable sheetTable = MDBProxy.Proxy.GetTable(connid, strSql);
                for (int i = 0; i < sheetTable.Rows.Count; i++)
                {
                    DataRow sheetRow = sheetTable.Rows[i];
                    if (sheetRow[0].ToString() == string.Empty) continue;
                    // With more than three columns, rows whose first and third cells are equal are
                    // skipped.
                    if (sheetTable.Columns.Count > 3 && sheetRow[0].ToString() != string.Empty && sheetRow[0].ToString() == sheetRow[2].ToString()) continue;
                    DataRow row = ret.NewRow();
                    row["Address"] = sheetRow[0];
                    row["FunctionText"] = sheetRow[1];
                    if (sheetTable.Columns.Count > 3)
                    {
                        row["Installation"] = sheetRow[2];
                        row["Location"] = sheetRow[3];
                    }
                    if (sheetTable.Columns.Count > 4)
                    {
                        row["Tag"] = sheetRow[4];
                    }
                    ret.Rows.Add(row.ItemArray);
                }
                MDBProxy.Proxy.CloseConnection(ref connid);
            }
            return ret;
        }

        public void ConvertMstDataToAutoCAD(string PrjMDBFile)
        {
            // Rewrites a project database in place: page file names change '.DGN' to '.DWG', and
            // handles stored as decimal text become uppercase hex, e.g. '255' becomes 'FF'. Values
            // 'V' are kept; a parse error stops the pass where it is and is logged without a
            // message box.
            int connid = MDBProxy.Proxy.NewConnection_MDB(PrjMDBFile);
            try
            {
                DataTable dt = MDBProxy.Proxy.GetTable(connid, "select id,fileName,titleblock from page");
                foreach (DataRow row in dt.Rows)
                {
                    MDBProxy.Proxy.ExecuteSQL(connid, "update Page set fileName = '" + row["fileName"].ToString().Replace(".DGN", ".DWG").Replace("'", "''") + "' where id = " + row["id"].ToString());
                    if (row["titleblock"].ToString().Trim().Length > 0)
                    {
                        XmlDocument titleXml = new XmlDocument();
                        titleXml.LoadXml(row["titleblock"].ToString());
                        foreach (XmlNode handleNode in titleXml.SelectNodes("//TB//@handle"))
                        {
                            if (handleNode.Value != string.Empty)
                            {
                                // Each handle attribute under TB elements is converted, e.g. '10'
                                // becomes 'A'.
                                handleNode.Value = int.Parse(handleNode.Value).ToString("X");
                            }
                        }
                        MDBProxy.Proxy.ExecuteSQL(connid, "Update page Set titleblock='" + titleXml.OuterXml.Replace("'", "''") + "' Where id = " + row["id"].ToString());
                    }
                }
                dt.Reset();
                dt = MDBProxy.Proxy.GetTable(connid, "select id,handle,balloongroup from Symbol");
                foreach (DataRow row in dt.Rows)
                {
                    if (row["handle"].ToString() == "V") continue;
                    MDBProxy.Proxy.ExecuteSQL(connid, "update Symbol set handle = '" + int.Parse(row["handle"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                    string balloon = row["balloongroup"].ToString();
                    // Balloon groups hold 'balloon' plus a number, read from character 7 on;
                    // 'balloon12' becomes 'balloonC'.
                    if (balloon.IndexOf("balloon") >= 0)
                    {
                        MDBProxy.Proxy.ExecuteSQL(connid, "update Symbol set balloongroup = 'balloon" + int.Parse(balloon.Substring(7, balloon.Length - 7)).ToString("X") + "' where id = " + row["id"].ToString());
                    }
                }
                dt.Reset();
                // Only connection points of BOX symbols hold handle values in config.
                dt = MDBProxy.Proxy.GetTable(connid, "SELECT SymbolCP.id, SymbolCP.config FROM Symbol INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.name = 'BOX'");
                foreach (DataRow row in dt.Rows)
                {
                    if (row["config"].ToString() == "V") continue;
                    MDBProxy.Proxy.ExecuteSQL(connid, "update SymbolCP set config = '" + int.Parse(row["config"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                }
                dt.Reset();
                dt = MDBProxy.Proxy.GetTable(connid, "select id,handle,texthandle from Field");
                foreach (DataRow row in dt.Rows)
                {
                    MDBProxy.Proxy.ExecuteSQL(connid, "update Field set handle = '" + int.Parse(row["handle"].ToString()).ToString("X") + "',texthandle = '" + int.Parse(row["texthandle"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                }
                dt.Reset();
                dt = MDBProxy.Proxy.GetTable(connid, "select id,handle from LogicalLine");
                foreach (DataRow row in dt.Rows)
                {
                    if (row["handle"].ToString() == "V") continue;
                    MDBProxy.Proxy.ExecuteSQL(connid, "update LogicalLine set handle = '" + int.Parse(row["handle"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                }
                dt.Reset();
                dt = MDBProxy.Proxy.GetTable(connid, "select id,handle from WireNoText");
                foreach (DataRow row in dt.Rows)
                {
                    if (string.IsNullOrEmpty(row["handle"].ToString()) || row["handle"].ToString() == "V") continue;
                    MDBProxy.Proxy.ExecuteSQL(connid, "update WireNoText set handle = '" + int.Parse(row["handle"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                }
                string attName = string.Empty;
                string[] attParts = null;
                dt.Reset();
                dt = MDBProxy.Proxy.GetTable(connid, "select id,name,subtype,paras,attname,attvalue from CrossRefSymbol");
                foreach (DataRow row in dt.Rows)
                {
                    string id = row["id"].ToString();
                    // Subtype '3' rows keep a handle in paras.
                    if (row["subtype"].ToString() == "3")
                    {
                        MDBProxy.Proxy.ExecuteSQL(connid, "Update CrossRefSymbol Set paras='" + int.Parse(row["paras"].ToString()).ToString("X") + "' Where id = " + id);
                    }
                    if (row["name"].ToString() == "^Parent^" && row["attvalue"].ToString() != string.Empty)
                    {
                        MDBProxy.Proxy.ExecuteSQL(connid, "Update CrossRefSymbol Set attvalue='" + int.Parse(row["attvalue"].ToString()).ToString("X") + "' Where id = " + id);
                    }
                    else if (row["name"].ToString() != "^Parent^" && row["attname"].ToString() != string.Empty)
                    {
                        string att = row["attname"].ToString();
                        // attname may be one handle, a ';' list, a ',' list, or ',' groups of ';'
                        // lists; e.g. '10;11,12' becomes 'A;B,C'.
                        if (att.IndexOf(";") == -1 && att.IndexOf(",") == -1)
                        {
                            MDBProxy.Proxy.ExecuteSQL(connid, "Update CrossRefSymbol Set attname='" + int.Parse(att).ToString("X") + "' Where id = " + id);
                        }
                        else if (att.IndexOf(";") > 0 && att.IndexOf(",") == -1)
                        {
                            attParts = att.Split(';');
                            for (int i = 0; i < attParts.Length; i++)
                            {
                                attName = attName + int.Parse(attParts[i]).ToString("X") + ";";
                            }
                            MDBProxy.Proxy.ExecuteSQL(connid, "Update CrossRefSymbol Set attname='" + attName.Substring(0, attName.Length - 1) + "' Where id = " + id);
                        }
                        else if (att.IndexOf(";") == -1 && att.IndexOf(",") > 0)
                        {
                            attParts = att.Split(',');
                            for (int i = 0; i < attParts.Length; i++)
                            {
                                attName = attName + int.Parse(attParts[i]).ToString("X") + ",";
                            }
                            MDBProxy.Proxy.ExecuteSQL(connid, "Update CrossRefSymbol Set attname='" + attName.Substring(0, attName.Length - 1) + "' Where id = " + id);
                        }
                        else if (att.IndexOf(";") > 0 && att.IndexOf(",") > 0)
                        {
                            attParts = att.Split(',');
                            for (int i = 0; i < attParts.Length; i++)
                            {
                                if (attParts[i].IndexOf(";") == -1)
                                {
                                    attName = attName + int.Parse(attParts[i]).ToString("X") + ",";
                                }
                                else
                                {
                                    string[] subParts = attParts[i].Split(';');
                                    for (int j = 0; j < subParts.Length; j++)
                                    {
                                        attName = attName + int.Parse(subParts[j]).ToString("X") + ";";
                                    }
                                    attName = attName.Substring(0, attName.Length - 1) + ",";
                                }
                            }
                            MDBProxy.Proxy.ExecuteSQL(connid, "Update CrossRefSymbol Set attname='" + attName.Substring(0, attName.Length - 1) + "' Where id = " + id);
                        }
                        // attName accumulates across the branches, so it is reset after each row.
                        attName = string.Empty;
                    }
                }
                dt.Clear();
                dt = MDBProxy.Proxy.GetTable(connid, "select id,name,description,type from [description]");
                foreach (DataRow row in dt.Rows)
                {
                    string id = row["id"].ToString();
                    string type = row["type"].ToString();
                    string description = row["description"].ToString();
                    // Each description kind keeps handles in different '|' positions and only
                    // those parts are converted, e.g. delxt '10;11|x' becomes 'A;B|x'.
                    switch (row["name"].ToString())
                    {
                        case "dev":
                        case "dev2":
                        case "partno":
                        case "partno2att":
                            MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set type='" + int.Parse(type).ToString("X") + "' where id=" + id);
                            break;
                        case "delxt":
                            {
                                string[] descParts = description.Split('|');
                                if (descParts.Length != 2) break;
                                string handles = string.Empty;
                                string[] handleParts = descParts[0].Split(';');
                                for (int i = 0; i < handleParts.Length; i++)
                                {
                                    handles = handles + int.Parse(handleParts[i]).ToString("X") + ";";
                                }
                                MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set description='" + handles.Substring(0, handles.Length - 1) + "|" + descParts[1] + "' where id=" + id);
                            }
                            break;
                        case "insertwxreftxt":
                        case "xatt":
                            {
                                // The first two '|' parts become hex and the rest is kept; an
                                // empty xatt type is skipped.
                                if (row["name"].ToString() == "xatt" && type == string.Empty) break;
                                string[] typeParts = type.Split('|');
                                string newType = string.Empty;
                                for (int i = 0; i < typeParts.Length; i++)
                                {
                                    if (i == 0 || i == 1)
                                    {
                                        newType = newType + int.Parse(typeParts[i]).ToString("X") + "|";
                                    }
                                    else
                                    {
                                        newType = newType + typeParts[i] + "|";
                                    }
                                }
                                MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set type='" + newType.Substring(0, newType.Length - 1) + "' where id=" + id);
                            }
                            break;
                        case "modifyxref":
                            {
                                string[] typeParts = type.Split('|');
                                if (typeParts.Length == 2)
                                {
                                    MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set type='" + int.Parse(typeParts[0]).ToString("X") + "|" + int.Parse(typeParts[1]).ToString("X") + "' where id=" + id);
                                }
                                if (description != string.Empty)
                                {
                                    MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set description='" + int.Parse(description).ToString("X") + "' where id=" + id);
                                }
                            }
                            break;
                        case "wireno":
                            {
                                string[] descParts = description.Split('|');
                                string[] typeParts = type.Split('|');
                                if (descParts.Length == 2 || typeParts.Length == 0) break;
                                string newType = string.Empty;
                                for (int i = 0; i < typeParts.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        newType = newType + int.Parse(typeParts[0]).ToString("X") + "|";
                                    }
                                    else
                                    {
                                        newType = newType + typeParts[i] + "|";
                                    }
                                }
                                MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set type='" + newType.Substring(0, newType.Length - 1) + "' where id=" + id);
                            }
                            break;
                        case "clearlinex":
                        case "fldtxt":
                            if (type == string.Empty && description != string.Empty)
                            {
                                MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set description='" + int.Parse(description).ToString("X") + "' where id=" + id);
                            }
                            break;
                        case "reftext":
                            {
                                string[] typeParts = type.Split('|');
                                if (typeParts.Length != 3) break;
                                MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set type='" + int.Parse(typeParts[0]).ToString("X") + "|" + int.Parse(typeParts[1]).ToString("X") + "|" + typeParts[2] + "' where id=" + id);
                            }
                            break;
                        case "chart":
                        case "xrefsym":
                            if (type != string.Empty)
                            {
                                MDBProxy.Proxy.ExecuteSQL(connid, "Update description Set type='" + int.Parse(type).ToString("X") + "' where id=" + id);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // RW_Int tables are converted only when RW_Int_Region exists.
                if (MDBProxy.Proxy.GetOleDbSchemaTable(connid, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Select("table_name='RW_Int_Region'").Length == 1)
                {
                    dt.Reset();
                    dt = MDBProxy.Proxy.GetTable(connid, "select id,handle from RW_Int_Region");
                    foreach (DataRow row in dt.Rows)
                    {
                        MDBProxy.Proxy.ExecuteSQL(connid, "update RW_Int_Region set handle = '" + int.Parse(row["handle"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                    }
                    dt.Reset();
                    dt = MDBProxy.Proxy.GetTable(connid, "select id,handle,RegionId,PageId from RW_Int_ExitPoint");
                    foreach (DataRow row in dt.Rows)
                    {
                        // Exit points with a negative region or page id keep their handle.
                        if (Convert.ToInt32(row["RegionId"].ToString()) >= 0 && Convert.ToInt32(row["PageId"].ToString()) >= 0)
                        {
                            MDBProxy.Proxy.ExecuteSQL(connid, "update RW_Int_ExitPoint set handle = '" + int.Parse(row["handle"].ToString()).ToString("X") + "' where id = " + row["id"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ShowErrorMsg.No);
            }
            finally
            {
                MDBProxy.Proxy.CloseConnection(ref connid);
                connid = -1;
            }
        }

        public void ConvertMstDataToAutoCADofPage(string PrjMDBFile, string PgFileName, string xmlHandle)
        {
            int connid = MDBProxy.Proxy.NewConnection_MDB(PrjMDBFile);
            try
            {
                // Applies a per-page handle map given as XML: each Root/factor has type, oldHandle
                // and newHandle, and the type selects LogicalLine, Field or WireNoText; rows match
                // by page and old handle. An unknown page returns without changes, and other types
                // are ignored.
                int pageId = -1;
                // Page.fileName is matched by exact text.
                object obj = MDBProxy.Proxy.GetObject(connid, "select id from Page where fileName='" + PgFileName.Replace("'", "''") + "'");
                if (obj == null) return;
                pageId = (int)obj;
                XmlDocument handleXml = new XmlDocument();
                handleXml.LoadXml(xmlHandle);
                foreach (XmlNode factor in handleXml.SelectNodes("//Root/factor"))
                {
                    string newHandle = factor.Attributes["newHandle"] != null ? factor.Attributes["newHandle"].Value : null;
                    switch (factor.Attributes["type"].Value)
                    {
                        case "0":
                            MDBProxy.Proxy.ExecuteSQL(connid, string.Format("update LogicalLine set handle='{0}' where page_id={1} and handle='{2}'", factor.Attributes["newHandle"].Value, pageId, factor.Attributes["oldHandle"].Value));
                            break;
                        case "24":
                            MDBProxy.Proxy.ExecuteSQL(connid, string.Format("update Field set handle='{0}' where page_id={1} and handle='{2}'", factor.Attributes["newHandle"].Value, pageId, factor.Attributes["oldHandle"].Value));
                            break;
                        case "20":
                            MDBProxy.Proxy.ExecuteSQL(connid, string.Format("update WireNoText set handle='{0}' where page_id={1} and handle='{2}'", factor.Attributes["newHandle"].Value, pageId, factor.Attributes["oldHandle"].Value));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, ShowErrorMsg.No);
            }
            finally
            {
                MDBProxy.Proxy.CloseConnection(ref connid);
                connid = -1;
            }
        }

        private void SaveLog(int connId, CatalogObjectType objType, string objName, CatalogActionType actiontype)
        {
            // Writes one changelog row (table name, object name, action, UTC time) on the same
            // connection, only for catalogs MDBCache tracks and when neither enum is Ignore.
            if (objType == CatalogObjectType.Ignore || actiontype == CatalogActionType.Ignore || !MDBCache.GetInstance().ContainsPath(MDBProxy.Proxy.GetDataSource(connId)))
            {
                return;
            }
            string objectType = string.Empty;
            // Enum values map to table names; an unlisted value leaves an empty string.
            switch (objType)
            {
                case CatalogObjectType.Family:
                    objectType = "devinfo";
                    break;
                case CatalogObjectType.Macro:
                    objectType = "macroinfo";
                    break;
                case CatalogObjectType.Symbol:
                    objectType = "blkinfo";
                    break;
                case CatalogObjectType.TitleBlock:
                    objectType = "titleblockinfo";
                    break;
                case CatalogObjectType.Other:
                    objectType = "other";
                    break;
            }
            string action = string.Empty;
            switch (actiontype)
            {
                case CatalogActionType.Insert:
                    action = "insert";
                    break;
                case CatalogActionType.Update:
                    action = "update";
                    break;
                case CatalogActionType.Delete:
                    action = "delete";
                    break;
                case CatalogActionType.Other:
                    action = "other";
                    break;
            }
            string safeName = objName == null ? null : objName.Replace("'", "''");
            string sql = string.Format("insert into changelog(objecttype, objectname, act, changetime) values('{0}', '{1}', '{2}', '{3}')", objectType, safeName, action, DateTime.UtcNow);
            MDBProxy.Proxy.ExecuteSQL(connId, sql);
        }

        public static void CheckCatalogTime(string CatalogPath)
        {
            try
            {
                // For each ';'-separated catalog folder, copies file write times into date_modify:
                // drawing files in Symbols, Macros and TitleBlocks and XML files in Families
                // update the row of the same name. A table with no rows skips its folder; an error
                // stops the remaining folders.
                string[] paths = new string[0];
                if (CatalogPath != null)
                {
                    paths = CatalogPath.Split(';');
                }
                for (int i = 0; i < paths.Length; i++)
                {
                    string path = paths[i].ToString();
                    if (path == string.Empty) continue;
                    int connid = MDBProxy.Proxy.NewConnection_MDB(path + "\\Catalog.mdb");
                    DataTable blkTable = MDBProxy.Proxy.GetTable(connid, "select * from BlkInfo");
                    if (blkTable != null && blkTable.Rows.Count > 0)
                    {
                        DirectoryInfo symbolDir = new DirectoryInfo(path + "\\Symbols");
                        foreach (System.IO.FileInfo file in symbolDir.GetFiles("*" + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension()))
                        {
                            UpdateSymbolInfoToDatabase(file.FullName, connid);
                        }
                    }
                    DataTable macroTable = MDBProxy.Proxy.GetTable(connid, "select * from MacroInfo");
                    if (macroTable != null && macroTable.Rows.Count > 0)
                    {
                        DirectoryInfo macroDir = new DirectoryInfo(path + "\\Macros");
                        foreach (System.IO.FileInfo file in macroDir.GetFiles("*" + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension()))
                        {
                            UpdateMacroInfoToDatabase(file.FullName, connid);
                        }
                    }
                    DataTable titleTable = MDBProxy.Proxy.GetTable(connid, "select * from TitleBlockInfo");
                    if (titleTable != null && titleTable.Rows.Count > 0)
                    {
                        DirectoryInfo titleDir = new DirectoryInfo(path + "\\TitleBlocks");
                        foreach (System.IO.FileInfo file in titleDir.GetFiles("*" + BaseUtility.ApplicationConfiguration.GetDrawingFileExtension()))
                        {
                            UpdateTitleBlockInfoToDatabase(file.FullName, connid);
                        }
                    }
                    DataTable devTable = MDBProxy.Proxy.GetTable(connid, "select * from DevInfo");
                    if (devTable != null && devTable.Rows.Count > 0)
                    {
                        DirectoryInfo familyDir = new DirectoryInfo(path + "\\Families");
                        foreach (System.IO.FileInfo file in familyDir.GetFiles("*.xml"))
                        {
                            UpdateFamilyInfoToDatabase(file.FullName, connid);
                        }
                    }
                    MDBProxy.Proxy.CloseConnection(ref connid);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
            }
        }

        private static void UpdateSymbolInfoToDatabase(string symPath, int ConnectionID)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(symPath);
            // The name is the file name without its last four characters, e.g. 'K1.abc' gives
            // 'K1', which matches three-letter extensions; the time is written in DateTime's
            // default text form.
            string name = file.Name.Substring(0, file.Name.Length - 4);
            MDBProxy.Proxy.ExecuteSQL(ConnectionID, "Update BlkInfo set date_modify='" + file.LastWriteTimeUtc + "' where blkName='" + name + "'");
        }

        private static void UpdateMacroInfoToDatabase(string macPath, int ConnectionID)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(macPath);
            // Same rule for macro files.
            string name = file.Name.Substring(0, file.Name.Length - 4);
            MDBProxy.Proxy.ExecuteSQL(ConnectionID, "Update MacroInfo set date_modify='" + file.LastWriteTimeUtc + "' where mcrName='" + name + "'");
        }

        private static void UpdateTitleBlockInfoToDatabase(string ttPath, int ConnectionID)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(ttPath);
            // Same rule for title block files.
            string name = file.Name.Substring(0, file.Name.Length - 4);
            MDBProxy.Proxy.ExecuteSQL(ConnectionID, "Update TitleBlockInfo set date_modify='" + file.LastWriteTimeUtc + "' where mcrName='" + name + "'");
        }

        private static void UpdateFamilyInfoToDatabase(string famPath, int ConnectionID)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(famPath);
            // '.xml' is also four characters, so 'Pump.xml' updates family 'Pump'.
            string name = file.Name.Substring(0, file.Name.Length - 4);
            MDBProxy.Proxy.ExecuteSQL(ConnectionID, "Update DevInfo set date_modify='" + file.LastWriteTimeUtc + "' where devFamily='" + name + "'");
        }

        public static bool IsInstanceExistWithPermission(string strInstanceName)
        {
            // Opens master on the named local instance with Windows authentication and looks for
            // 'CREATE DATABASE' among the caller's database permissions; any failure, including a
            // missing instance, gives false.
            SqlConnection conn = new SqlConnection(string.Format("data source = (local)\\{0};initial catalog = master;Integrated Security = SSPI", strInstanceName));
            bool hasPermission = false;
            try
            {
                conn.Open();
                SqlDataAdapter adapter = new SqlDataAdapter("select permission_name from fn_my_permissions(NULL,'DATABASE')", conn);
                DataTable permissions = new DataTable();
                adapter.Fill(permissions);
                foreach (DataRow row in permissions.Rows)
                {
                    if (row[0].ToString().ToUpper() == "CREATE DATABASE")
                    {
                        hasPermission = true;
                        break;
                    }
                }
            }
            catch
            {
                hasPermission = false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return hasPermission;
        }

        public static bool IsDatabaseExist(string strInstanceName, string productName)
        {
            // A database counts as existing when a connection to it opens.
            SqlConnection conn = new SqlConnection(string.Format("data source = (local)\\{0};initial catalog = {1};Integrated Security = SSPI", strInstanceName, productName));
            bool isExist = true;
            try
            {
                conn.Open();
            }
            catch
            {
                isExist = false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return isExist;
        }

        public static void CreateDatabase(string strInstanceName, string strDatabaseName, string strSQLFilePath)
        {
            try
            {
                // Replaces the script's fixed default data folder with the instance's from
                // GetDataFilePath and $ShortProductName$ with the database name, writes
                // tempsql.sql to the temp folder and runs sqlcmd against master with Windows
                // authentication. Errors show a message.
                StreamReader reader = new StreamReader(strSQLFilePath);
                string script = reader.ReadToEnd();
                reader.Close();
                script = script.Replace("C:\\Program Files\\Microsoft SQL Server\\MSSQL.1\\MSSQL\\Data", GetDataFilePath(strInstanceName));
                script = script.Replace("$ShortProductName$", strDatabaseName);
                StreamWriter writer = new StreamWriter(Path.GetTempPath() + "tempsql.sql", false);
                writer.Write(script);
                writer.Close();
                string arguments = " -S (local)\\" + strInstanceName + " -E -d master -i \"" + Path.GetTempPath() + "tempsql.sql\"";
                Process sqlProcess = new Process();
                sqlProcess.StartInfo.UseShellExecute = false;
                sqlProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                sqlProcess.StartInfo.FileName = GetSQLCMDFilePath();
                sqlProcess.StartInfo.Arguments = arguments;
                sqlProcess.StartInfo.RedirectStandardOutput = true;
                sqlProcess.Start();
                // Output is read to the end before WaitForExit so a full output pipe cannot stall
                // the child process.
                sqlProcess.StandardOutput.ReadToEnd();
                sqlProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message);
            }
        }

        public static void CreatePartsDatabase(string strInstanceName, string strDatabaseName, bool IsJIC, string strPromisePath)
        {
            try
            {
                // Runs the parts script (ANSI-IEEE or IEC by IsJIC) against the named database and
                // then creates the default login, but only when CheckPartsDatabase succeeds, that
                // is when the database opens and a parts_database count runs.
                if (CheckPartsDatabase(strInstanceName, strDatabaseName))
                {
                    string scriptPath = "";
                    if (IsJIC)
                    {
                        scriptPath = Path.Combine(strPromisePath, "Parts_Data\\SQL_ANSI-IEEE_parts.sql");
                    }
                    else
                    {
                        scriptPath = Path.Combine(strPromisePath, "Parts_Data\\SQL_IEC_parts.sql");
                    }
                    StreamReader reader = new StreamReader(scriptPath);
                    string script = reader.ReadToEnd();
                    reader.Close();
                    StreamWriter writer = new StreamWriter(Path.GetTempPath() + "temp_parts_sql.sql", false);
                    writer.Write(script);
                    writer.Close();
                    string arguments = " -S (local)\\" + strInstanceName + " -E -d " + strDatabaseName + " -i \"" + Path.GetTempPath() + "temp_parts_sql.sql\"";
                    Process sqlProcess = new Process();
                    sqlProcess.StartInfo.UseShellExecute = false;
                    sqlProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    sqlProcess.StartInfo.FileName = GetSQLCMDFilePath();
                    sqlProcess.StartInfo.Arguments = arguments;
                    sqlProcess.StartInfo.RedirectStandardOutput = true;
                    sqlProcess.Start();
                    sqlProcess.StandardOutput.ReadToEnd();
                    sqlProcess.WaitForExit();
                    CreateDefaultUser(strInstanceName, strDatabaseName);
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message);
            }
        }

        public static void WriteXMLSetting(string strServer, string strDatabaseName, bool IsJIC)
        {
            string configPath = string.Empty;
            // Updates the in-memory setup configuration for ANSI-IEEE or IEC to use SQL Server:
            // server, connect type 1, user name, a password encrypted with the certificate from
            // ELEC_CERTIFICATE_THUMBPRINT, and database name. Nothing is saved here.
            XmlDocument setupDoc = BaseUtility.ApplicationConfiguration.SetupRootNode.OwnerDocument;
            if (IsJIC)
            {
                configPath = "Config[@name='ANSI-IEEE Default']";
            }
            else
            {
                configPath = "Config[@name='IEC Default']";
            }
            XmlNode configNode = setupDoc.DocumentElement.SelectSingleNode(configPath);
            EncryptionManager encryption = new EncryptionManager(ConfigurationManager.GetVariable("ELEC_CERTIFICATE_THUMBPRINT"));
            configNode.SelectSingleNode("ProjectDbFormat").Attributes["type"].Value = "1";
            configNode.SelectSingleNode("ProjectDbFormat/SqlServer").InnerText = strServer;
            configNode.SelectSingleNode("ProjectDbFormat/SqlConnectType").InnerText = "1";
            configNode.SelectSingleNode("ProjectDbFormat/SqlUser").InnerText = "ecaduser";
            configNode.SelectSingleNode("ProjectDbFormat/SqlPass").InnerText = encryption.Encrypt("<DB_PASSWORD>");
            configNode.SelectSingleNode("ProjectDbFormat").Attributes["dbname"].Value = strDatabaseName;
        }

        public static bool GetIsJICFormSetupFile()
        {
            // True when the setup's Configuration 'using' value contains 'ANSI-IEEE'.
            if (BaseUtility.ApplicationConfiguration.SetupRootNode.OwnerDocument.SelectSingleNode("Configuration").Attributes["using"].Value.Contains("ANSI-IEEE"))
            {
                return true;
            }
            return false;
        }

        private static bool CheckPartsDatabase(string strInstanceName, string strDatabaseName)
        {
            // True only when the database opens and a count over parts_database runs.
            SqlConnection conn = new SqlConnection(string.Format("data source = (local)\\{0};initial catalog = {1};Integrated Security = SSPI", strInstanceName, strDatabaseName));
            bool isExist = true;
            try
            {
                conn.Open();
                new SqlCommand("select count(*) from parts_database", conn).ExecuteScalar();
            }
            catch
            {
                isExist = false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return isExist;
        }

        private static string GetSQLCMDFilePath()
        {
            try
            {
                // Finds SQLCMD.EXE through SQL Server client setup keys for versions 120, 110 and
                // 100, each under Wow6432Node first and then natively, reading ODBCToolsPath or
                // Path as listed per key; returns the first path that exists, or null.
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey wowKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\120\\Tools\\ClientSetup", false);
                RegistryKey nativeKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\120\\Tools\\ClientSetup", false);
                if (wowKey != null)
                {
                    string path = (wowKey.GetValue("ODBCToolsPath") as string) + "SQLCMD.EXE";
                    if (System.IO.File.Exists(path)) return path;
                }
                if (nativeKey != null)
                {
                    string path = (nativeKey.GetValue("ODBCToolsPath") as string) + "SQLCMD.EXE";
                    if (System.IO.File.Exists(path)) return path;
                }
                wowKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\110\\Tools\\ClientSetup", false);
                nativeKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\110\\Tools\\ClientSetup", false);
                if (wowKey != null)
                {
                    string path = (wowKey.GetValue("Path") as string) + "SQLCMD.EXE";
                    if (System.IO.File.Exists(path)) return path;
                }
                if (nativeKey != null)
                {
                    string path = (nativeKey.GetValue("ODBCToolsPath") as string) + "SQLCMD.EXE";
                    if (System.IO.File.Exists(path)) return path;
                }
                wowKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\100\\Tools\\ClientSetup", false);
                nativeKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\100\\Tools\\ClientSetup", false);
                if (wowKey != null)
                {
                    string path = (wowKey.GetValue("Path") as string) + "SQLCMD.EXE";
                    if (System.IO.File.Exists(path)) return path;
                }
                if (nativeKey != null)
                {
                    string path = (nativeKey.GetValue("Path") as string) + "SQLCMD.EXE";
                    if (System.IO.File.Exists(path)) return path;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        private static string GetDataFilePath(string strInstanceName)
        {
            // The data folder is the directory part of the first sysfiles entry in master; on
            // error the message is shown and an empty string returned.
            string connStr = string.Format("data source = (local)\\{0};initial catalog = master;Integrated Security = SSPI", strInstanceName);
            string dataPath = "";
            DataTable sysfiles = new DataTable("sysfiles");
            SqlConnection conn = new SqlConnection(connStr);
            try
            {
                conn.Open();
                SqlDataAdapter adapter = new SqlDataAdapter("select filename from sysfiles", conn);
                adapter.Fill(sysfiles);
                dataPath = sysfiles.Rows[0][0].ToString();
                dataPath = dataPath.Substring(0, dataPath.LastIndexOf("\\"));
                return dataPath;
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message.ToString());
                return dataPath;
            }
            finally
            {
                conn.Close();
            }
        }

        private static bool CreateDefaultUser(string strInstanceName, string str_DBName)
        {
            // Recreates the ecaduser login: drops it if present, adds it with the given default
            // database, turns off expiration and policy checks, switches to the database and adds
            // the user as db_owner. Returns false after showing any error.
            SqlConnection conn = new SqlConnection(string.Format("data source = (local)\\{0};initial catalog = master;Integrated Security = SSPI", strInstanceName));
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "select name from sys.sql_logins where name = 'ecaduser'";
                if (cmd.ExecuteScalar() != null)
                {
                    cmd.CommandText = "drop login ecaduser";
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = "EXEC sp_addlogin 'ecaduser','<DB_PASSWORD>','" + str_DBName + "'";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER LOGIN [ecaduser] WITH DEFAULT_DATABASE=[" + str_DBName + "], CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "use " + str_DBName;
                cmd.ExecuteNonQuery();
                cmd.CommandText = "EXEC sp_adduser 'ecaduser','ecaduser','db_owner'";
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message.ToString());
                return false;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
