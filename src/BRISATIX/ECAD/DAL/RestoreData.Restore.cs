using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;

using Bentley.Electrical.Data.Db;
using MDBProxy;

namespace BRISATIX.ECAD.DAL
{
    public partial class RestoreData
    {
        /// <summary>
        /// The tables restored row by row, before the bulk tables, each after the tables its id
        /// fields name: the table, then its id fields as field=table named.
        /// </summary>
        private static readonly string[][] s_rowTables =
        {
            new[] { "Installation" },
            new[] { "Location", "installation_id=Installation" },
            new[] { "DrawingSet" },
            new[] { "PageFormat" },
            new[] { "Page", "installation_id=Installation", "location_id=Location", "document_id=DrawingSet", "pageFormat_id=PageFormat" },
            new[] { "Field", "page_id=Page", "installation_id=Installation", "location_id=Location" },
            new[] { "ParentDevice", "installation_id=Installation", "location_id=Location" },
            new[] { "ParentDeviceAttribute", "parentdevice_id=ParentDevice" },
            new[] { "DevInfo" },
            new[] { "BlkInfo" },
            new[] { "Device", "parent_device_id=ParentDevice", "devinfo_id=DevInfo" },
            new[] { "Core", "device_id=Device" },
            new[] { "Symbol", "page_id=Page", "device_id=Device", "field_id=Field", "blkinfo_id=BlkInfo" },
            new[] { "SymbolCP", "symbol_id=Symbol" },
            new[] { "SymbolAttribute", "symbol_id=Symbol" },
            new[] { "SymbolPartNo", "symbol_id=Symbol" },
            new[] { "CrossRefSymbol", "refsymbol_id=Symbol", "tosymbol_id=Symbol", "device_id=Device", "page_id=Page" },
            new[] { "WireProperty" },
            new[] { "WireNoText", "installation_id=Installation", "location_id=Location", "page_id=Page" },
            new[] { "Branch", "cp1_id=SymbolCP", "cp2_id=SymbolCP", "page_id=Page", "wirenotext_id=WireNoText", "wireproperty_id=WireProperty", "potential_id=TempPotential" },
            new[] { "PageBranch", "page_id=Page", "cp1_id=SymbolCP", "cp2_id=SymbolCP" },
            new[] { "LogicalLine", "page_id=Page", "branch_id=Branch", "PageBranch_id=PageBranch", "wireproperty_id=WireProperty", "cable_id=Symbol", "potential_id=TempPotential" },
            new[] { "PartNumber" },
            new[] { "PartNumberData", "installation_id=Installation", "location_id=Location" },
            new[] { "Device_PartNumber", "device_id=Device" },
            new[] { "Device_ACKPartNumber", "devicepartnumber_id=Device_PartNumber" },
            new[] { "Spare", "device_id=Device" },
            new[] { "SL_AccessoryKit_Prj" },
            new[] { "SL_SymbolEx", "Symbol_ID=Symbol" },
            new[] { "RevProject" },
            new[] { "RevPage", "page_id=Page", "oldpage_id=Page" },
            new[] { "RW_Branch2", "cp1_id=SymbolCP", "cp2_id=SymbolCP", "branch_id=Branch", "potential_id=TempPotential" },
            new[] { "RW_GWay3" },
        };

        /// <summary>
        /// Restores the backup named by InitSourceConnect into the target database (the shared
        /// project's connection unless InitTargetConnect named another): brings the backup up to the
        /// current layout, restores its project and the project's tables, each id field mapped from
        /// the backup's ids to the new ones. Returns the restored project's id, or -1 when the backup
        /// or the target cannot be opened.
        /// </summary>
        public int Restore(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            if (t_conn == null)
                InitTargetConnect();
            if (!OpenSourceConnection())
                return -1;
            bool opened = t_conn.State != ConnectionState.Open;
            if (opened && !OpenTargetConnection())
            {
                CloseSourceConnection();
                return -1;
            }
            try
            {
                m_htType_Hash.Clear();
                UpdateField();
                mBulkInsert = new BulkInsert(t_conn, callback_SetProgressBar, callback_SetProgressText, UpdateFieldControlHandler);
                mBulkInsert.ReverseInsert = AttemptToUseExistingIdsOnInsert;
                ConvertRows(TableNames.Project, callback_SetProgressText);
                mBulkInsert.ProjectId = newprojectid;
                ConvertPotentials();
                foreach (string[] table in s_rowTables)
                    ConvertRows((TableNames)Enum.Parse(typeof(TableNames), table[0]), callback_SetProgressText, table.Skip(1).ToArray());
                // Wire numbers come before the lines that name them, so their line ids follow now.
                UpdateFkId(TableNames.WireNoText, "logicalline_id", TableNames.LogicalLine);
                ConvertPageLink(callback_SetProgressBar, callback_SetProgressText);
                ConvertTerminalJumper(callback_SetProgressBar, callback_SetProgressText);
                ConvertForceConnection(callback_SetProgressBar, callback_SetProgressText);
                ConvertForceConnection_GroupIndex(callback_SetProgressBar, callback_SetProgressText);
                ConvertParent_Child(callback_SetProgressBar, callback_SetProgressText);
                ConvertSingalPointCPs(callback_SetProgressBar, callback_SetProgressText);
                ConvertDescription(callback_SetProgressBar, callback_SetProgressText);
                ConvertPendingCommand(callback_SetProgressBar, callback_SetProgressText);
                ConvertSymbolBalloonGroup(callback_SetProgressBar, callback_SetProgressText);
                return newprojectid;
            }
            finally
            {
                CloseSourceConnection();
                if (opened)
                    CloseTargetConnection();
            }
        }

        /// <summary>
        /// Restores a table that has no bulk table type, row by row: the columns it has in both
        /// databases, its id fields (field=table) mapped to the new ids of the rows they name, and
        /// the target project's id. Insert adds the rows (keeping their ids when
        /// AttemptToUseExistingIdsOnInsert) and records their new ids; Update writes the rows over
        /// those of the same id. The Project table gives the restored project's id.
        /// </summary>
        private void ConvertRows(TableNames table, Delegate_SetProgressText callback_SetProgressText, params string[] references)
        {
            try
            {
                string name = table.ToString();
                DataTable source = new DataTable(name);
                if (FillTableHandler != null)
                {
                    FillTableHandler(table, ref source);
                }
                else
                {
                    if (Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, name, "TABLE" }).Rows.Count == 0)
                        return;
                    source = Proxy.GetTable(is_conn, "SELECT * FROM " + name);
                    foreach (DataRow row in source.Rows)
                        row.SetAdded();
                }
                callback_SetProgressText("Restore " + name);
                DataTable rows = GetOperationData(source);
                ClearNewIdRequests();
                foreach (string reference in references)
                    AddNewIdRequest(reference.Split('=')[1], reference.Split('=')[0]);
                ProcessRequests(rows);

                ICmd.Parameters.Clear();
                ICmd.CommandText = "SELECT * FROM " + name + " WHERE 1 = 0";
                List<string> columns = new List<string>();
                using (IDataReader reader = ICmd.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        if (rows.Columns.Contains(reader.GetName(i)) && string.Compare(reader.GetName(i), "id", StringComparison.OrdinalIgnoreCase) != 0)
                            columns.Add(reader.GetName(i));
                }
                bool update = OperationModes.Update == OperationMode;
                bool hasId = rows.Columns.Contains("id");
                bool keepIds = hasId && (update || AttemptToUseExistingIdsOnInsert);
                string values = string.Join(", ", columns.Select((c, i) => "@p" + i));
                if (update)
                    ICmd.CommandText = "UPDATE " + name + " SET " + string.Join(", ", columns.Select((c, i) => c + " = @p" + i)) + " WHERE id = @id; SELECT @id";
                else if (keepIds)
                    ICmd.CommandText = "SET IDENTITY_INSERT " + name + " ON; INSERT INTO " + name + " (id, " + string.Join(", ", columns) + ") VALUES (@id, " + values
                        + "); SET IDENTITY_INSERT " + name + " OFF; SELECT @id";
                else
                    ICmd.CommandText = "INSERT INTO " + name + " (" + string.Join(", ", columns) + ") VALUES (" + values + "); SELECT CAST(SCOPE_IDENTITY() AS int)";

                DataTable ids = new DataTable();
                ids.Columns.Add("id", typeof(int));
                foreach (DataRow row in rows.Rows)
                {
                    ICmd.Parameters.Clear();
                    if (keepIds)
                        AddParameter("@id", row["id"]);
                    for (int i = 0; i < columns.Count; i++)
                        AddParameter("@p" + i, columns[i] == "project_id" ? CalculateProjectId(row) : row[columns[i]]);
                    object id = ICmd.ExecuteScalar();
                    ids.Rows.Add(id == null || id == DBNull.Value ? (object)DBNull.Value : Convert.ToInt32(id));
                }
                if (table == TableNames.Project && ids.Rows.Count > 0)
                    newprojectid = (int)ids.Rows[0][0];
                if (hasId && !update)
                    AddRefID(table, rows, ids);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_" + table);
            }
        }

        /// <summary>
        /// Gives the restored branches, lines and raceway branches potentials of their own, as Save
        /// As does: each potential id of the backup takes a new potential of the restored project
        /// (AddTempPotential), so rows that shared a potential still share one. When the ids are
        /// kept, so are the potentials.
        /// </summary>
        private void ConvertPotentials()
        {
            if (OperationModes.Update == OperationMode)
                return;
            try
            {
                DataTable rows = Proxy.GetTable(is_conn, "SELECT potential_id AS id FROM Branch WHERE potential_id IS NOT NULL UNION SELECT potential_id FROM LogicalLine WHERE potential_id IS NOT NULL"
                    + " UNION SELECT potential_id FROM RW_Branch2 WHERE potential_id IS NOT NULL");
                DataTable ids = rows.Copy();
                ICmd.Parameters.Clear();
                AddParameter("@projectid", newprojectid);
                ICmd.CommandText = "DECLARE @newid int; EXECUTE AddTempPotential @projectid, @newid OUTPUT; SELECT @newid";
                if (!AttemptToUseExistingIdsOnInsert)
                    foreach (DataRow row in ids.Rows)
                        row[0] = ICmd.ExecuteScalar();
                AddRefID(TableNames.TempPotential, rows, ids);
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_" + TableNames.TempPotential);
            }
        }

        private void AddParameter(string name, object value)
        {
            IDbDataParameter parameter = ICmd.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            ICmd.Parameters.Add(parameter);
        }

        /// <summary>
        /// Sets an id field of restored rows that names a table restored after them. In update mode
        /// the ids are the backup's own, so nothing changes.
        /// </summary>
        private void UpdateFkId(TableNames table, string field, TableNames referenced)
        {
            if (OperationModes.Update == OperationMode)
                return;
            try
            {
                DataTable rows = Proxy.GetTable(is_conn, "SELECT id, " + field + " FROM " + table + " WHERE " + field + " IS NOT NULL");
                ICmd.CommandText = "UPDATE " + table + " SET " + field + " = @value WHERE id = @id";
                foreach (DataRow row in rows.Rows)
                {
                    ICmd.Parameters.Clear();
                    AddParameter("@value", GetNewIDByOldID(referenced, Convert.ToInt32(row[field])));
                    AddParameter("@id", GetNewIDByOldID(table, Convert.ToInt32(row["id"])));
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_" + table);
            }
        }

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
