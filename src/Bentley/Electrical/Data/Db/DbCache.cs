/*
 * Keeps loaded database tables in memory so that repeated lookups can be answered without another
 * database round trip. A caller passes Query a table, optional filter options and a row selector.
 * DbCache checks its query log to see whether those ids, that custom filter or the whole table
 * were already fetched. If they were not, it builds a select with a where clause, queues it, runs
 * the queue and merges the result into the matching DataTable field before applying the selector.
 * Tables are found by reflection on fields named with an underscore plus the TableNames value.
 * ClearCache drops either one table and its log entries, or everything including hints and the
 * custom cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// One pending load: the table whose cache field receives the rows and the full SQL statement
    /// that fetches them.
    /// </summary>
    internal class DbCacheRequest 
	{
        public TableNames TableName { get; set; }
        public string Sql { get; set; }

        public DbCacheRequest(TableNames requestedTable, string selectSql) 
		{
            TableName = requestedTable;
            Sql = selectSql;
        }
    }

    /// <summary>
    /// Describes which rows of a table a query needs, as a column choice plus a list of ids, and
    /// turns that into the where clause appended to the select.
    /// </summary>
    internal class DbCacheQueryOptions 
    {
        public DbCacheFilterOption FilterOption { get; set; }
        /// <summary>
        /// Ids may repeat; AddId does not check, and the where clause lists them as given.
        /// </summary>
        public List<int> FilterIds { get; private set; }

        /// <summary>
        /// Only if FilterOption = DbCacheFilterOption.Custom
        /// </summary>
        public string CustomFilter { get; set; }

        public DbCacheQueryOptions() 
        {
            FilterIds = new List<int>();
        }

        public DbCacheQueryOptions(DbCacheFilterOption filterOption) 
            : this() 
        {
            FilterOption = filterOption;
        }

        public DbCacheQueryOptions(DbCacheFilterOption filterOption, int id) 
            : this()
        {
            FilterOption = filterOption;
            FilterIds.Add(id);
        }

        public void AddId(int id) 
        {
            FilterIds.Add(id);
        }

        /// <summary>
        /// Returns an empty string when there are no ids or the option is None, so Custom also
        /// needs at least one id. Otherwise the comparison is built first and the column is
        /// inserted in front of it. Page with ids 3 and 7 gives " where page_id in (3,7)", Id with
        /// 5 gives " where id = 5", and Custom puts CustomFilter where the column name would go.
        /// </summary>
        public string GenerateWhereStatement() 
        {
            if (FilterIds == null || FilterIds.Count == 0)
                return string.Empty;
            if (DbCacheFilterOption.None == FilterOption)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            if (1 == FilterIds.Count) 
            {
                sb.Append(" = " + FilterIds[0]);
            }
            else if (1 < FilterIds.Count) 
            {
                sb.Append(" in (" + string.Join(",", FilterIds.Select(x => x.ToString()).ToArray()) + ")");
            }

            switch (FilterOption) 
            {
                case DbCacheFilterOption.Id:
                    sb.Insert(0, "id");
                    break;
                case DbCacheFilterOption.Page:
                    sb.Insert(0, "page_id");
                    break;
                case DbCacheFilterOption.Project:
                    sb.Insert(0, "project_id");
                    break;
                case DbCacheFilterOption.ConnectionPoint:
                    sb.Insert(0, "cp_id");
                    break;
                case DbCacheFilterOption.Custom:
                    sb.Insert(0, this.CustomFilter);
                    break;
                default:
                    sb = new StringBuilder();
                    break;
            }

            sb.Insert(0, " where ");
            return sb.ToString();
        }
    }

    internal class DbCache 
    {
        #region class members

        /// <summary>
        /// Created lazily by GetInstance on first use and then shared, so the tables, logs, hints
        /// and custom entries live for the rest of the process unless cleared.
        /// </summary>
        static DbCache _s_instance = null;
        public static DbCache GetInstance() 
        {
            if (_s_instance == null)
                _s_instance = new DbCache();
            return _s_instance;
        }

        /// <summary>
        /// One entry per table and filter option, recording which ids or custom filter strings have
        /// already been loaded; IsInCache reads it to decide whether to go to the database.
        /// </summary>
        List<DbCacheQueryLog> queryLog = new List<DbCacheQueryLog>();

        /// <summary>
        /// Loads waiting to run; Query and QueryEx1 add one and then process the queue immediately.
        /// </summary>
        List<DbCacheRequest> _requests;
        /// <summary>
        /// Per-table id lists stored by AddHint and returned by GetHints; the loading code here
        /// does not consult them.
        /// </summary>
        Dictionary<TableNames, List<int>> _hints;

        #region datatables

        /// <summary>
        /// Each DataTable field caches one table. Its name must be an underscore followed by the
        /// exact TableNames name, because GetTable and _ProcessRequests find it by reflection. A
        /// field stays null until its first load and returns to null when cleared.
        /// </summary>
        DataTable _ActiveProject;

        DataTable _BlkInfo;

        DataTable _Branch;

        DataTable _cmd_role;

        DataTable _cmd_user;

        DataTable _cmds;

        DataTable _ConcurrencyResource;

        DataTable _Core;

        DataTable _CreateBlkInfo;

        DataTable _CreateBranch;

        DataTable _CreateCrossRefSymbol;

        DataTable _CreateDescription;

        DataTable _CreateDevice;

        DataTable _CreateDevicePartNo;

        DataTable _CreateDevInfo;

        DataTable _CreateDrawingSet;

        DataTable _CreateField;

        DataTable _CreateInstallation;

        DataTable _CreateLocation;

        DataTable _CreateLogicalLine;

        DataTable _CreatePage;

        DataTable _CreatePageBranch;

        DataTable _CreatePageFormat;

        DataTable _CreatePageLink;

        DataTable _CreateParentDevice;

        DataTable _CreateParentDeviceAttribute;

        DataTable _CreatePartNo;

        DataTable _CreatePartNumberData;

        DataTable _CreatePendingCommand;

        DataTable _CreateProject;

        DataTable _CreateSymbol;

        DataTable _CreateSymbolAttribute;

        DataTable _CreateSymbolCP;

        DataTable _CreateSymbolPartNo;

        DataTable _CreateTerminalJumper;

        DataTable _CreateWireNoText;

        DataTable _CrossRefSymbol;

        DataTable _Description;

        DataTable _Device;

        DataTable _Device_ACKPartNumber;

        DataTable _Device_PartNumber;

        DataTable _DevInfo;

        DataTable _DevPartNumberIncludeACK;

        DataTable _DrawingSet;

        DataTable _Field;

        DataTable _ForceConnection;

        DataTable _ForceConnection_GroupIndex;

        DataTable _GaugeTable;

        DataTable _GetCableLength;

        DataTable _GetCableUsed;

        DataTable _GetConnectionType;

        DataTable _GetDevice_Primarysymb;

        DataTable _GetDevice_SortSymb;

        DataTable _GetDeviceLeftJoinSymbol;

        DataTable _GetDimension;

        DataTable _GetFromToCPInfo;

        DataTable _GetInsLoc;

        DataTable _GetOneCableSymbol;

        DataTable _GetPartNoDimension;

        DataTable _GetPartNoQty;

        DataTable _GetRepDevPartNo;

        DataTable _GetRepDevPartNoIncludeACK;

        DataTable _ID;

        DataTable _Installation;

        DataTable _LCM_CustomAttribute;

        DataTable _LCM_CustomAttributeValue;

        DataTable _LCM_GraphicalObject;

        DataTable _LCM_ThematicLibrary;

        DataTable _LCM_ThematicSet;

        DataTable _LCM_V_AllElementsCA;

        DataTable _LCM_V_CustomAttribute;

        DataTable _LCM_V_CustomAttributeValue;

        DataTable _LCM_V_CustomAttributeValueList;

        DataTable _LCM_V_LogicalLineCA;

        DataTable _LCM_V_Page_Ex;

        DataTable _LCM_V_SymbolCA;

        DataTable _LCM_WorkOrder;

        DataTable _Location;

        DataTable _LogicalGroup;

        DataTable _LogicalGroupMember;

        DataTable _LogicalLine;

        DataTable _Page;

        DataTable _PageBranch;

        DataTable _PageFormat;

        DataTable _PageLink;

        DataTable _Parent_Child;

        DataTable _ParentDevice;

        DataTable _ParentDeviceAttribute;

        DataTable _part_ins_loc;

        DataTable _PartNumber;

        DataTable _PartNumberData;

        DataTable _parts_database;

        DataTable _PD_PathItem;

        DataTable _PD_WireItem;

        DataTable _PD_WirePath;

        DataTable _PD_WirePathPoints;

        DataTable _PendingCommand;

        DataTable _PLC_AddressText;

        DataTable _PLC_CPs;

        DataTable _PLC_FunctionText;

        DataTable _Project;

        DataTable _RevPage;

        DataTable _RevProject;

        DataTable _RW_AddedTermCP;

        DataTable _RW_AddedTermFullCP;

        DataTable _RW_Branch;

        DataTable _RW_Branch2;

        DataTable _RW_Cable;

        DataTable _RW_CableReport;

        DataTable _RW_Connection;

        DataTable _RW_CP;

        DataTable _RW_CPWithDegree;

        DataTable _RW_CPWithRegion;

        DataTable _RW_Edge;

        DataTable _RW_ExitPoint;

        DataTable _RW_ForcedPath;

        DataTable _RW_FullCP;

        DataTable _RW_Group;

        DataTable _RW_GWay3;

        DataTable _RW_Int_ExitPoint;

        DataTable _RW_Int_LinkWay;

        DataTable _RW_Int_Region;

        DataTable _RW_InternalCableReport;

        DataTable _RW_InternalEdgeReport;

        DataTable _RW_InternalFullSpareTermCP;

        DataTable _RW_InternalSpareTermCP;

        DataTable _RW_InternalWireReport;

        DataTable _RW_Linkway;

        DataTable _RW_PanduitInfo;

        DataTable _RW_PanduitInfo0;

        DataTable _RW_PanduitInfo1;

        DataTable _RW_PanduitInfo2;

        DataTable _RW_PanduitInfo3;

        DataTable _RW_PanelLayoutCP;

        DataTable _RW_Path;

        DataTable _RW_Path2;

        DataTable _RW_Path2Info;

        DataTable _RW_PathHead;

        DataTable _RW_PathTail;

        DataTable _RW_PdWirePath;

        DataTable _RW_PdWirePathPoint;

        DataTable _RW_PreRegion;

        DataTable _RW_Region;

        DataTable _RW_SEL_Connection;

        DataTable _RW_SEL_CPNotInRegion;

        DataTable _RW_SEL_EmptyExitPoint;

        DataTable _RW_SEL_ExitPoint;

        DataTable _RW_SEL_ForcedPath;

        DataTable _RW_SEL_ForcedPath2;

        DataTable _RW_SEL_InvalidExitPoint;

        DataTable _RW_SEL_LinkWay;

        DataTable _RW_SEL_PageWithoutRegion;

        DataTable _RW_SEL_PanelSpareTerminals;

        DataTable _RW_SEL_Path2ForBranch;

        DataTable _RW_SEL_PdWirePath;

        DataTable _RW_SEL_PdWirePathPoint;

        DataTable _RW_SEL_Reports;

        DataTable _RW_SEL_WirePathInfo1;

        DataTable _RW_SEL_WirePathInfo2;

        DataTable _RW_SinglePointCps;

        DataTable _RW_SymbolCpWithVoltage;

        DataTable _RW_TBPanelLayoutCp;

        DataTable _RW_TBSymbolCPWithVoltage;

        DataTable _RW_ValidBranch;

        DataTable _RW_Vertex;

        DataTable _RW_WireProp;

        DataTable _RW_WireReport;

        DataTable _SingalPointCPs;

        DataTable _SL_AccessoryKit;

        DataTable _SL_AccessoryKit_Prj;

        DataTable _SL_ConstructionDrawings;

        DataTable _SL_Parts;

        DataTable _SL_SymbolEx;

        DataTable _Spare;

        DataTable _Symbol;

        DataTable _SymbolAttribute;

        DataTable _SymbolBalloonGroup;

        DataTable _SymbolCP;

        DataTable _SymbolPartNo;

        DataTable _TempPotential;

        DataTable _TerminalJumper;

        DataTable _v_device_partnumber;

        DataTable _V_DeviceFunctionText;

        DataTable _V_DeviceTerminal;

        DataTable _WireNoText;

        DataTable _WireProperty;
        #endregion

        /// <summary>
        /// Caller-owned lists keyed by string and stored as object; GetCustomCache casts back to
        /// List&lt;T&gt;, so reading with a different T than was stored throws
        /// InvalidCastException.
        /// </summary>
        Dictionary<string, object> _customCache;

        private DbCache() 
        {
            _requests = new List<DbCacheRequest>();
            _hints = new Dictionary<TableNames, List<int>>();
            _customCache = new Dictionary<string, object>();
        }
        #endregion

        #region queryLog methods
        /// <summary>
        /// Finds or creates the entry for this table and filter option, then adds the custom string
        /// or the ids not yet recorded. The entry therefore grows into the union of everything
        /// loaded under that option.
        /// </summary>
        private void LogQueryOptions(TableNames queryTable, DbCacheQueryOptions opt) 
        {
            DbCacheQueryLog log;
            var logs = queryLog.Where(l => l.Table == queryTable && l.FilterOption == opt.FilterOption);
            if (logs.Count() == 0) 
            {
                log = new DbCacheQueryLog(queryTable, opt.FilterOption);
                queryLog.Add(log);
            }
            else
                log = logs.First();
            if (DbCacheFilterOption.Custom == opt.FilterOption) 
            {
                var customs = log.CustomFilters.Where(f => f == opt.CustomFilter);
                if (customs.Count() == 0)
                    log.CustomFilters.Add(opt.CustomFilter);
            }
            else 
            {
                // newIds is a lazy filter over log.Ids. ToList materialises it before AddRange
                // writes to the same list, so the filter is not enumerated while log.Ids changes.
                var newIds = opt.FilterIds.Where(id => !log.Ids.Contains(id));
                if (0 < newIds.Count())
                    log.Ids.AddRange(newIds.ToList());
            }
        }

        /// <summary>
        /// Removes every log entry for the table, whatever its filter option.
        /// </summary>
        private void ClearLog(TableNames queryTable) 
        {
            queryLog.RemoveAll(l => l.Table == queryTable);
        }

        /// <summary>
        /// Answers from the log alone. None counts as cached once any None query was logged, Custom
        /// only when the exact same string was logged, and id options only when every requested id
        /// is logged. For example, with Page ids 1 and 2 logged, a request for 2 and 3 gives false
        /// because 3 is missing. Entries are matched per option, so a None load does not satisfy an
        /// Id or Page request.
        /// </summary>
        internal bool IsInCache(TableNames queryTable, DbCacheQueryOptions opt) 
        {
            var logs = queryLog.Where(l => l.Table == queryTable && l.FilterOption == opt.FilterOption);
            if (logs.Count() == 0)
                return false;
            var log = logs.First();
            if (DbCacheFilterOption.Custom == opt.FilterOption) 
            {
                var customs = log.CustomFilters.Where(f => f == opt.CustomFilter);
                return 0 < customs.Count();
            }
            if (DbCacheFilterOption.None == opt.FilterOption)
                return true;
            var ids = opt.FilterIds.Where(id => !log.Ids.Contains(id));
            return ids.Count() == 0;
        }
        #endregion

        #region main methods
        /// <summary>
        /// Returns the rows that queryFunction chooses from the cached table, loading first when
        /// IsInCache says the requested rows are missing. The selector always sees the whole cached
        /// table, including rows from earlier loads, so it must do its own filtering.
        /// </summary>
        public DataTable Query(TableNames queryTable, DbCacheQueryOptions options, Func<DataTable, IEnumerable<DataRow>> queryFunction) 
        {
            // No options ask for the whole table, as None does, and are logged as None.
            if (options == null)
                options = new DbCacheQueryOptions(DbCacheFilterOption.None);
            DataTable dt = GetTable(queryTable);
            // Because queryFunction must be non-null here, a call with no selector always goes to
            // the database and then returns null. On a hit, a null selector result returns the
            // live cached table itself, an empty result returns a schema-only Clone, and any other
            // result gets an independent copy from CopyToDataTable.
            if (dt != null && queryFunction != null && IsInCache(queryTable, options)) 
            {
                var result = queryFunction(dt);
                if (result != null) 
                {
                    if (result.Any()) 
                    {
                        return result.CopyToDataTable();
                    }
                    else 
                    {
                        return dt.Clone();
                    }
                }
                else 
                {
                    return dt;
                }
            }


            // Builds, for example, "Select * from Page where page_id = 12"; the enum name is used
            // directly as the SQL table name.
            string tableName = Enum.GetName(typeof(TableNames), queryTable);
            StringBuilder selectStatement = new StringBuilder();
            selectStatement.Append(string.Format("Select * from {0}", tableName));
            selectStatement.Append(options.GenerateWhereStatement());
            DbCacheRequest request = new DbCacheRequest(queryTable, selectStatement.ToString());

            // place in request queue
            _AddRequest(request);
            // request triggers query to database and table insersion in cache upon success
            _ProcessRequests();

            // Logged after the load, so a later request with the same ids or filter is served from
            // memory.
            LogQueryOptions(queryTable, options);

            // get the queried table and perform queryFunction
            dt = GetTable(queryTable);
            if (dt != null && queryFunction != null) 
            {   
                var result = queryFunction(dt);
                if (result == null)
                    return dt;
                if (result.Any()) 
                {
                    return result.CopyToDataTable();
                }
                else 
                {
                    return dt.Clone();
                }
            }

            // Reached when the table has no matching field, nothing was loaded, or queryFunction
            // is null.
            return null;
        }

        /// <summary>
        /// Follows the same flow as Query, but the caller supplies the whole select statement,
        /// which also serves as the Custom log key, so only exactly the same string counts as
        /// cached. An empty result from the cache is not returned: the statement runs again and the
        /// merged table is filtered once more.
        /// </summary>
        internal DataTable QueryEx1(TableNames queryTable, string sqlSelect, Func<DataTable, EnumerableRowCollection<DataRow>> queryFunction) 
        {
            DataTable dt = GetTable(queryTable);
            DbCacheQueryOptions options = new DbCacheQueryOptions(DbCacheFilterOption.Custom);
            options.CustomFilter = sqlSelect;
            if (dt != null && queryFunction != null && IsInCache(queryTable, options)) 
            {
                var result = queryFunction(dt);
                if (result.Any())
                    return result.CopyToDataTable();
            }

            string tableName = Enum.GetName(typeof(TableNames), queryTable);
            DbCacheRequest request = new DbCacheRequest(queryTable, sqlSelect);

            // place in request queue
            _AddRequest(request);
            // request triggers query to database and table insersion in cache upon success
            _ProcessRequests();

            LogQueryOptions(queryTable, options);

            // get the queried table and perform queryFunction
            dt = GetTable(queryTable);
            if (dt != null && queryFunction != null) 
            {
                var result = queryFunction(dt);
                if (result.Any()) 
                {
                    return result.CopyToDataTable();
                }
                else 
                {
                    return dt.Clone();
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the cached DataTable by reflection and returns null when no field of that name
        /// exists, the field is not a DataTable, or nothing has been loaded yet. The returned
        /// object is the cache's own table, not a copy.
        /// </summary>
        public DataTable GetTable(TableNames tableName) 
        {
            // determine if type has that table
            var fieldName = "_" + tableName;
            var fieldInfo = typeof(DbCache).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (null == fieldInfo)
                return null;
            if (! typeof(DataTable).Equals(fieldInfo.FieldType))
                return null;
            object dt = fieldInfo.GetValue(this);
            if (dt == null)
                return null;
            return (DataTable)dt;
        }

        /// <summary>
        /// Only queues the request; nothing runs until _ProcessRequests.
        /// </summary>
        private void _AddRequest(DbCacheRequest request) 
        {
            string tableName = Enum.GetName(typeof(TableNames), request.TableName);

            _requests.Add(request);
        }

        /// <summary>
        /// Adds hintId to the table's list, creating the list on first use and ignoring duplicates.
        /// </summary>
        public void AddHint(TableNames tableName, int hintId) 
        {
            List<int> hints;
            if (_hints.ContainsKey(tableName))
                hints = _hints[tableName];
            else 
            {
                hints = new List<int>();
                _hints.Add(tableName, hints);
            }
            if (!hints.Contains(hintId))
                hints.Add(hintId);
        }

        /// <summary>
        /// Replaces any earlier list stored under the same id.
        /// </summary>
        public void SetCustomCache<T>(string cacheId, List<T> cacheValues) 
        {
            if (_customCache.ContainsKey(cacheId))
                _customCache[cacheId] = cacheValues;
            else
                _customCache.Add(cacheId, cacheValues);
        }

        public List<T> GetCustomCache<T>(string cacheId) 
        {
            if (_customCache.ContainsKey(cacheId)) 
            {
                return (List<T>)_customCache[cacheId];
            }
            else 
            {
                return null;
            }
        }

        public void ClearHints(TableNames tableName) 
        {
            if (_hints.ContainsKey(tableName)) 
            {
                _hints[tableName].Clear();
                _hints.Remove(tableName);
            }
        }

        /// <summary>
        /// Returns the stored list itself, so a caller adding to it changes the hints; returns null
        /// when the table has none.
        /// </summary>
        internal List<int> GetHints(TableNames tableName) 
        {
            if (_hints.ContainsKey(tableName)) 
            {
                return _hints[tableName];
            }
            else 
            {
                return null;
            }
        }

        private void _ProcessRequests() 
        {
            // The queue is emptied before the requests run, so a request that fails is not sent
            // again with every later query.
            List<DbCacheRequest> requests = new List<DbCacheRequest>(_requests);
            _requests.Clear();
            foreach (DbCacheRequest request in requests) 
            {
                // Requests run one after another; if one throws, the loop stops and the remaining
                // copied requests are dropped, since the queue was already cleared.
                DataTable dtNew =  BRISATIX.ECAD.DAL.Utility.s_db.GetTableBySQL2(request.Sql);
                string primaryKey = null;
                // A primary key lets Merge match incoming rows to existing ones and update them
                // instead of adding duplicates. SingalPointCPs is keyed on cp_id, other tables on
                // id when they have that column, and tables with neither are merged without a key,
                // so reloading appends rows.
                if (request.TableName == TableNames.SingalPointCPs)
                {
                    primaryKey = "cp_id";
                    dtNew.PrimaryKey = new DataColumn[1] { dtNew.Columns[primaryKey] };
                }
                else if (dtNew.Columns.Contains("id")) 
                {
                    primaryKey = "id";
                    dtNew.PrimaryKey = new DataColumn[1] { dtNew.Columns[primaryKey] };
                }

                string fieldName = "_" + request.TableName;
                FieldInfo fieldInfo = typeof(DbCache).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                object o = fieldInfo.GetValue(this);
                if (o == null) 
                {
                    o = dtNew;
                    fieldInfo.SetValue(this, dtNew);
                }
                else 
                {
                    DataTable dt = (DataTable)o;
                    // preserveChanges true keeps local edits on existing rows over the values just
                    // read; a first load stores the new table directly instead.
                    dt.Merge(dtNew, true);
                }
            }
        }

        /// <summary>
        /// A TableNames value drops only that table and its log entries. null drops every loaded
        /// table, empties the custom cache in place, and clears the log, pending requests and
        /// hints. bClearAll is set when a single table is named.
        /// </summary>
        private void _ClearCache(object tableName) 
        {
            bool bClearAll = false;
            string strTableName = string.Empty;
            if (tableName != null) 
            {
                strTableName = Enum.GetName(typeof(TableNames), tableName);
                bClearAll = true;
            }

            var fields = typeof(DbCache).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var field in fields) 
            {
                if (typeof(DataTable).Equals(field.FieldType)) 
                {
                    object o = field.GetValue(this);
                    if (o == null)
                        continue;
                    // Field names are compared with the underscore prefix and case-insensitively;
                    // after the one match is cleared, the loop breaks.
                    if (bClearAll && !field.Name.Equals("_"+ strTableName, StringComparison.OrdinalIgnoreCase))
                        continue;

                    DataTable dt = (DataTable)o;
                    // Rows are cleared on the table object itself, so a live table returned
                    // earlier by Query or GetTable becomes empty too. The field is then nulled so
                    // the next load builds a fresh table.
                    dt.Clear();
                    field.SetValue(this, null);

                    if (bClearAll)
                        break;
                }
                else if (!bClearAll && field.Name == "_customCache") 
                {
                    Dictionary<string, object> dic = (Dictionary<string, object>)field.GetValue(this);
                    dic.Clear();
                }
            }

            if (!bClearAll) 
            {
                queryLog.Clear();
                _requests.Clear();
                _hints.Clear();
            }
            else
            {
                // Removing the table's log entries makes IsInCache false again, so the next Query
                // reloads the table from the database.
                ClearLog((TableNames)tableName);
            }
        }
        #endregion

        internal void ClearCache(TableNames tableName)
        {
            _ClearCache(tableName);
        }

        public void ClearCache() 
        {
            _ClearCache(null);
        }
    }

    /// <summary>
    /// Records, for one table and filter option, the ids or custom strings already loaded;
    /// LogQueryOptions creates and extends it.
    /// </summary>
    internal class DbCacheQueryLog 
    {
        public TableNames Table { get; set; }
        public DbCacheFilterOption FilterOption { get; set; }
        public List<int> Ids { get; set; }
        public List<string> CustomFilters { get; set; }
        public DbCacheQueryLog() 
        {
            Ids = new List<int>();
            CustomFilters = new List<string>();
        }

        public DbCacheQueryLog(TableNames table, DbCacheFilterOption filterOption) :
            this() 
        {
            Table = table;
            FilterOption = filterOption;
        }
    }
}
