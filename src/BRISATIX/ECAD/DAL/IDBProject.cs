/*
 * A project database as the data layer uses it: its connection and current project, its
 * transactions, SQL that returns a scalar, a row or a table, batched SQL runs and adds, and
 * device, symbol and line lookups and saves. CreateTableStru keeps one shape cache per instance.
 */
using System.Collections.Generic;
using System.Data;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// A project database: SqlServerProject or AccessProject. The one in use is Utility.s_db.
    /// </summary>
    public interface IDBProject
    {
        bool OpenConnection(int id);
        bool CloseConnection();
        void SetProjectID(int id);
        /// <summary>
        /// GetDBType returns an int that callers compare against the DBType values.
        /// </summary>
        int GetDBType();

        void TransactionBegin();
        void TransactionCommit();
        void TransactionRollBack();

        void ExecuteSQL(string SQLStatement);
        object GetObjectBySQL(string SQLStatement);
        DataRow GetRowBySQL(string SQLStatement);
        DataTable GetTableBySQL(string SQLStatement);
        /// <summary>
        /// CreateTableStru reads empty column shapes through GetTableBySQL2 with a WHERE 1 = 0
        /// query.
        /// </summary>
        DataTable GetTableBySQL2(string SQLStatement);
        void RunSqls(List<string> sqls, List<DataTable> lsDatatables);
        DataTable CreateDataTable(ECTTYPE_ENUM dbobjectname);
        void Add(string table, IEnumerable<DataRow> idr, List<string> excludeCols, int projectID, string primaryKeyName);

        DataRow GetDeviceByName2(string ins, string loc, string devid, string subid);
        DataTable GetSymbolCP(int symbolid);
        DataTable GetSymbolFromParentDevice(int parentdeviceid);
        int SaveLogicalLine(DataRow lineRow, int actionId);
        int SavePageBranch(DataRow branchRow, int actionId);
        void SavePageLink(DataRow pagelinkRow, int actionId);
        int GetNextPotentialID();
    }
}
