using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;

using Bentley.Electrical.Data.Db;

namespace BRISATIX.ECAD.DAL
{
    public partial class RestoreData
    {
        /// <summary>
        /// Applies the requests registered for the current table to its operation rows: id fields
        /// take the new ids of their referenced rows (where a field's validation allows), then the
        /// field recalculations run (a null result stores DBNull), then XML headers are stripped.
        /// </summary>
        private void ProcessRequests(DataTable table)
        {
            foreach (KeyValuePair<string, string> request in mNewIdRequests.Where(r => table.Columns.Contains(r.Value)))
            {
                TableNames type = (TableNames)Enum.Parse(typeof(TableNames), request.Key);
                ValidateId condition = mNewIdValidations.Where(v => v.Key == request.Value).Select(v => v.Value).FirstOrDefault();
                foreach (DataRow row in table.Rows)
                {
                    if (!row.IsNull(request.Value) && (condition == null || condition(row[request.Value])))
                        row[request.Value] = GetNewIDByOldID(type, Convert.ToInt32(row[request.Value]));
                }
            }

            foreach (KeyValuePair<string, RecalculateFieldValue> recalculation in mFieldRecalculations.Where(r => table.Columns.Contains(r.Key)))
            {
                foreach (DataRow row in table.Rows)
                    row[recalculation.Key] = recalculation.Value(row[recalculation.Key]) ?? DBNull.Value;
            }

            foreach (string field in mStripXmlHeaderRequests.Where(table.Columns.Contains))
            {
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => !r.IsNull(field)))
                    row[field] = Regex.Replace(row[field].ToString(), @"^\s*<\?xml[^>]*\?>\s*", string.Empty);
            }
        }

        /// <summary>
        /// Records the new id of each row written by a bulk insert: the insert procedure returns
        /// the new ids in the order of the rows it was given, whose id column holds the old ids.
        /// </summary>
        private void AddRefID(TableNames tableName, DataTable oprDataTable, DataTable resultIds)
        {
            if (resultIds == null || !oprDataTable.Columns.Contains("id"))
                return;
            for (int i = 0; i < oprDataTable.Rows.Count && i < resultIds.Rows.Count; i++)
            {
                int oldId = Convert.ToInt32(oprDataTable.Rows[i]["id"]);
                int newId = Convert.ToInt32(resultIds.Rows[i][0]);
                Hashtable ids = m_htType_Hash[tableName] as Hashtable;
                if (ids == null)
                {
                    ids = new Hashtable();
                    m_htType_Hash[tableName] = ids;
                }
                ids[oldId] = newId;
                if (AddRefIdHandler != null)
                    AddRefIdHandler(tableName, oldId, newId);
            }
        }

        /// <summary>
        /// The new id of a restored row, or -1 when the row was not restored.
        /// </summary>
        private int GetNewIDByOldID(TableNames tableName, int oldId)
        {
            Hashtable ids = m_htType_Hash[tableName] as Hashtable;
            return ids != null && ids.ContainsKey(oldId) ? (int)ids[oldId] : -1;
        }

        /// <summary>
        /// The target project's id for a row; a row of a temporary (negative) project keeps its sign.
        /// </summary>
        private object CalculateProjectId(DataRow row)
        {
            return !row.IsNull("project_id") && Convert.ToInt32(row["project_id"]) < 0 ? -newprojectid : newprojectid;
        }

        /// <summary>
        /// Gives a table of the backup a project_id column, when the table exists and lacks it.
        /// </summary>
        private void AddProjectIdField(string tableName)
        {
            AddIntNullField(tableName, "project_id");
        }

        /// <summary>
        /// Gives a table of the backup a nullable integer column, when the table exists and lacks it.
        /// </summary>
        private void AddIntNullField(string tableName, string fieldName)
        {
            DataTable tables = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, tableName, "TABLE" });
            if (tables.Rows.Count == 0)
                return;
            DataTable columns = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, tableName, fieldName });
            if (columns.Rows.Count == 0)
                MDBProxy.Proxy.ExecuteSQL(is_conn, "ALTER TABLE " + tableName + " ADD COLUMN " + fieldName + " Int NULL");
        }
    }
}
