using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        // Summary:
        //     Get the rows of a select statement
        // Returns:
        //     The rows, or null when there is none
        public DataTable GetTableBySQL(string SQLStatement)
        {
            DataTable tab = GetTableBySQL2(SQLStatement);
            return tab.Rows.Count > 0 ? tab : null;
        }

        // Summary:
        //     Get the rows of a select statement; while the cache is on, a statement is read once
        // Returns:
        //     The rows, an empty table when there is none
        public DataTable GetTableBySQL2(string SQLStatement)
        {
            ErrorLog.OutDB("GetTableBySQL2", SQLStatement, true);
            DataTable tab;
            if (usingCache && s_cache_GetTableBySQL2.TryGetValue(SQLStatement, out tab))
            {
                return tab;
            }

            tab = new DataTable("MyTable");
            bool bContinue = false;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = SQLStatement;
                    da.Fill(tab);
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    bContinue = CheckConn(err);
                }
            } while (bContinue);

            if (usingCache)
            {
                s_cache_GetTableBySQL2[SQLStatement] = tab;
            }
            return tab;
        }

        // Summary:
        //     Get the first row of a select statement; while the cache is on, a found row is kept
        // Returns:
        //     The first row, or null when there is none
        public DataRow GetRowBySQL(string SQLStatement)
        {
            DataRow row;
            if (usingCache && s_cache_GetRowBySQL.TryGetValue(SQLStatement, out row))
            {
                return row;
            }

            DataTable tab = GetTableBySQL2(SQLStatement);
            row = tab.Rows.Count > 0 ? tab.Rows[0] : null;
            if (usingCache && row != null)
            {
                s_cache_GetRowBySQL[SQLStatement] = row;
            }
            return row;
        }

        public DataRow GetLogicalLineById(int lineid)
        {
            ErrorLog.OutDB("GetLogicalLineById", "lineid=" + lineid, true);
            DataTable dt = new DataTable("LogicalLine");
            bool bContinue = false;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT *, page_id AS pageid FROM LogicalLine WHERE id = @lineid";
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    da.Fill(dt);
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    bContinue = CheckConn(err);
                }
            } while (bContinue);

            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        // Summary:
        //     Insert rows into a table, through the staging layout of UpdateTable: the key column
        //     and the excluded columns are left out, and project_id takes projectID
        public void Add(string table, IEnumerable<DataRow> idr, List<string> excludeCols, int projectID, string primaryKeyName)
        {
            ErrorLog.OutDB("Add", table, true);
            List<string> excludeColsLower = excludeCols == null ? new List<string>() : excludeCols.Select(c => c.ToLower()).ToList();
            UpdateTable.updateDTStruc staging = UpdateTable.FillUpdateDataTable(this, idr, table, primaryKeyName, excludeColsLower, true, true, saveflag);
            if (staging == null)
            {
                return;
            }

            List<string> columns = new List<string>();
            List<string> slots = new List<string>();
            AddSlots(staging.m_nNames, "int", columns, slots);
            AddSlots(staging.m_fNames, "float", columns, slots);
            AddSlots(staging.m_sNames, "str", columns, slots);
            if (!columns.Contains("project_id", System.StringComparer.OrdinalIgnoreCase))
            {
                // The staging layout keeps only the columns of the table's Create view, which has no project_id.
                columns.Add("project_id");
                slots.Add("project_id");
            }

            string sql = "INSERT INTO [" + table + "] (" + string.Join(",", columns.Select(c => "[" + c + "]"))
                + ") VALUES (" + string.Join(",", slots.Select(s => "@" + s)) + ")";
            foreach (DataRow staged in staging.m_dt.Rows)
            {
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                for (int i = 0; i < slots.Count; i++)
                {
                    object value = string.Compare(columns[i], "project_id", true) == 0 ? projectID : staged[slots[i]];
                    if (value is string)
                    {
                        // The staging layout doubles quotes for SQL text; a parameter takes the plain value.
                        value = ((string)value).Replace("''", "'");
                    }
                    cmd.Parameters.Add(new SqlParameter("@" + slots[i], value));
                }
                cmd.ExecuteNonQuery();
            }
        }

        private static void AddSlots(string names, string slotPrefix, List<string> columns, List<string> slots)
        {
            string[] split = names.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
            {
                columns.Add(split[i]);
                slots.Add(slotPrefix + (i + 1));
            }
        }
    }
}
