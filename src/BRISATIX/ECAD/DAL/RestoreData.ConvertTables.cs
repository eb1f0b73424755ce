/*
 * Restores the link and relation tables (PageLink, TerminalJumper, ForceConnection,
 * ForceConnection_GroupIndex, Parent_Child, SingalPointCPs, Description and PendingCommand) from
 * the source connection is_conn into the target database, translating every foreign key from old
 * ids to new ones. Each Convert method loads the whole source table, registers id-remapping and
 * value-recalculation requests, runs ProcessRequests over the operation table, and first tries a
 * bulk write through mBulkInsert. If that write succeeds, the result goes to AddRefID. Otherwise a
 * row-by-row loop remaps ids itself with GetNewIDByOldID, treating -1 as "no new id", and inserts
 * each row through the shared ICmd. The request list, ICmd and m_hasConvertError are shared across
 * all methods, and the request list is cleared at the start of each one.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Bentley.Electrical.Data;
using Bentley.Electrical.Data.Db;
using MDBProxy;

namespace BRISATIX.ECAD.DAL
{
    public partial class RestoreData
    {
        #region RestoreToECADDataBase 2016-7-29
        /// <summary>
        /// Copies every PageLink row into the target and remaps its eight id columns. A row is
        /// dropped when its symbolcp_id has no new id. An exception outside the per-row loop,
        /// including one raised while loading the source, is reported through ErrorLog and ends the
        /// method without rethrowing.
        /// </summary>
        private void ConvertPageLink(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                // These locals hold the remapped ids for the row-by-row path. A value of -1 means
                // the source column was null or no new id was found.
                int symbolcp_id = -1;
                int symbol_id = -1;
                int device_id = -1;
                int parent_device_id = -1;
                int cable_symbol_id = -1;
                int wirenotext_id = -1;
                int targetcp_id = -1;
                int page_id = -1;

                DataTable dataTable = new DataTable("PageLink");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.PageLink);
                FillTableFixedSize(is_conn, "SELECT * from PageLink", ref dataTable);
                callback_SetProgressText("Restore PageLink");

                // ProcessRequests rewrites oprDataTable, and the bulk path sends that table. The
                // fallback loop below instead reads dataTable and remaps the ids itself through
                // GetNewIDByOldID.
                DataTable oprDataTable = GetOperationData(dataTable);
                // Clearing first keeps requests registered by an earlier Convert method from being
                // processed against this table.
                ClearNewIdRequests();
                // The predicate admits only symbolcp_id values that are non-null and zero or
                // greater. A value such as -3 fails it.
                AddNewIdRequest("SymbolCP", "symbolcp_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);
                AddNewIdRequest("Symbol", "symbol_id");
                AddNewIdRequest("Device", "device_id");
                AddNewIdRequest("ParentDevice", "parent_device_id");
                // cable_symbol_id points at a Symbol row as well, so it is looked up in the same
                // table as symbol_id.
                AddNewIdRequest("Symbol", "cable_symbol_id");
                AddNewIdRequest("WireNoText", "wirenotext_id");
                AddNewIdRequest("SymbolCP", "targetcp_id");
                AddNewIdRequest("Page", "page_id");

                // Each of these lambdas returns null for DBNull or -1 and returns the value
                // otherwise. An unset cable symbol, wire-number text or target point therefore
                // becomes null rather than -1.
                AddRecalculateFieldValueRequest("cable_symbol_id", x => x != System.DBNull.Value && Convert.ToInt32(x) != -1 ? x : null);
                AddRecalculateFieldValueRequest("wirenotext_id", x => x != System.DBNull.Value && Convert.ToInt32(x) != -1 ? x : null);
                AddRecalculateFieldValueRequest("targetcp_id", x => x != System.DBNull.Value && Convert.ToInt32(x) != -1 ? x : null);
                // pagepotential_id is not remapped. Only empty text, which is what DBNull gives
                // from ToString, is turned into null.
                AddRecalculateFieldValueRequest("pagepotential_id", x => x.ToString() != "" ? x : null);
                ProcessRequests(oprDataTable);

                DataTable result;
                // When the bulk write succeeds, its result is passed to AddRefID and the method
                // returns. The loop below runs only when mBulkInsert is null or
                // PerformDatabaseOperation returns false.
                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.PageLink, out result))
                {
                    AddRefID(TableNames.PageLink, oprDataTable, result);
                    return;
                }
                // The progress bar advances once for every hundredth of the rows. With 350 rows,
                // factor is 3, so the callback receives 1, 2, 3 and so on every third row. With
                // fewer than 100 rows, factor is 0, and value, which starts counting at 1, never
                // equals it, so the bar is not moved.
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                foreach (DataRow row in dataTable.Rows)
                { 
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }
                        //PageLink(symbolcp_id,symbol_id,device_id,parent_device_id,type,group_name,cable_symbol_id,wirenotext_id,layer,targetcp_id,pagepotential_id,page_id)			
                        symbolcp_id = -1;
                        symbol_id = -1;
                        device_id = -1;
                        parent_device_id = -1;
                        cable_symbol_id = -1;
                        wirenotext_id = -1;
                        targetcp_id = -1;
                        page_id = -1;
                        // Every id was reset to -1 just above, so a null column leaves -1 instead
                        // of the previous row's id. symbolcp_id is mapped first because a row with
                        // no new connection point is skipped before any other lookup is spent on
                        // it.
                        if (!row.IsNull("symbolcp_id"))
                            symbolcp_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["symbolcp_id"]));
                        if (symbolcp_id == -1)
                            continue;
                        if (!row.IsNull("symbol_id"))
                            symbol_id = GetNewIDByOldID(TableNames.Symbol, Convert.ToInt32(row["symbol_id"]));
                        if (!row.IsNull("device_id"))
                            device_id = GetNewIDByOldID(TableNames.Device, Convert.ToInt32(row["device_id"]));
                        if (!row.IsNull("parent_device_id"))
                            parent_device_id = GetNewIDByOldID(TableNames.ParentDevice, Convert.ToInt32(row["parent_device_id"]));
                        if (!row.IsNull("cable_symbol_id"))
                            cable_symbol_id = GetNewIDByOldID(TableNames.Symbol, Convert.ToInt32(row["cable_symbol_id"]));
                        if (!row.IsNull("wirenotext_id"))
                            wirenotext_id = GetNewIDByOldID(TableNames.WireNoText, Convert.ToInt32(row["wirenotext_id"]));
                        if (!row.IsNull("targetcp_id"))
                            targetcp_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["targetcp_id"]));
                        if (!row.IsNull("page_id"))
                            page_id = GetNewIDByOldID(TableNames.Page, Convert.ToInt32(row["page_id"]));
                        // Single quotes in text columns are doubled, so a group_name of A'1 is
                        // written as 'A''1'. Unmapped cable_symbol_id, wirenotext_id and
                        // targetcp_id, and an empty pagepotential_id, are written as SQL null.
                        // Unmapped symbol_id, device_id, parent_device_id and page_id are written
                        // as -1.
                        ICmd.CommandText = string.Format(@"insert into PageLink(symbolcp_id,symbol_id,device_id,parent_device_id,type,group_name,cable_symbol_id,wirenotext_id,layer,targetcp_id,pagepotential_id,page_id,project_id) values
                                                                                                        ({0},{1},{2},{3},{4},'{5}',{6},{7},'{8}',{9},{10},{11},{12})"
                                 , symbolcp_id, symbol_id, device_id, parent_device_id, ToSqlNumber(row["type"]), row["group_name"].ToString().Replace("'", "''"), cable_symbol_id == -1 ? "null" : cable_symbol_id.ToString(),
                                 wirenotext_id == -1 ? "null" : wirenotext_id.ToString(), row["layer"].ToString().Replace("'", "''"), targetcp_id == -1 ? "null" : targetcp_id.ToString(), row["pagepotential_id"].ToString() == "" ? "null" : ToSqlNumber(row["pagepotential_id"]), page_id, CalculateProjectId(row));
                        ICmd.ExecuteNonQuery();

                    }
                    catch
                    {
                        // A per-row failure, such as a FormatException from ToSqlNumber or a
                        // failed insert, only sets m_hasConvertError. The loop then continues with
                        // the next row.
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the row loop end this table's restore and are reported under a
                // tag naming the table. Nothing is rethrown.
                ErrorLog.ShowError(ex, 0, "DB_Restore_ConvertPageLink");
            }
        }
        /// <summary>
        /// Restores TerminalJumper rows and remaps both connection point ids through SymbolCP.
        /// Unlike the other link tables here, a row is not skipped when one end has no new id: the
        /// fallback insert writes -1 for that end.
        /// </summary>
        private void ConvertTerminalJumper(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                int cp1_id = -1;
                int cp2_id = -1;

                System.Data.DataTable dataTable = new System.Data.DataTable("TerminalJumper");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.TerminalJumper);
                FillTableFixedSize(is_conn, "SELECT * from TerminalJumper", ref dataTable);

                callback_SetProgressText("Restore TerminalJumper");
                System.Data.DataTable oprDataTable = GetOperationData(dataTable);
                ClearNewIdRequests();
                // Both ends are remapped through SymbolCP, without the non-negative filter that
                // ForceConnection passes for its endpoints.
                AddNewIdRequest("SymbolCP", "cp1_id");
                AddNewIdRequest("SymbolCP", "cp2_id");
                ProcessRequests(oprDataTable);

                System.Data.DataTable result;
                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.TerminalJumper, out result))
                {
                    AddRefID(TableNames.TerminalJumper, oprDataTable, result);
                    return;
                }
                // This uses the same progress step as the other methods: one bar tick per
                // hundredth of the source rows, and no tick when there are fewer than 100 rows.
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }

                        cp1_id = -1;
                        cp2_id = -1;
                        if (!row.IsNull("cp1_id"))
                            cp1_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp1_id"]));
                        if (!row.IsNull("cp2_id"))
                            cp2_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp2_id"]));

                        // name has its quotes doubled. cp1_id and cp2_id are plain ints, so -1 is
                        // inserted as is, not as null.
                        ICmd.CommandText = string.Format(@"insert into TerminalJumper(name,cp1_id,cp2_id,project_id) values('{0}',{1},{2},{3})"
                                            , row["name"].ToString().Replace("'", "''"), cp1_id, cp2_id, CalculateProjectId(row));
                        ICmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_ConvertTerminalJumper");
            }
        }
        /// <summary>
        /// Restores forced connections between two connection points, each with an optional logical
        /// line and cable. A row needs both endpoints remapped. An unmapped line_id is written as
        /// -1, and an unmapped cable_id as null.
        /// </summary>
        private void ConvertForceConnection(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                int cp1_id = -1;
                int cp2_id = -1;
                int line_id = -1;
                int cable_id = -1;

                System.Data.DataTable dataTable = new System.Data.DataTable("ForceConnection");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.ForceConnection);
                FillTableFixedSize(is_conn, "SELECT * from ForceConnection", ref dataTable);

                callback_SetProgressText("Restore ForceConnection");
                System.Data.DataTable oprDataTable = GetOperationData(dataTable);

                ClearNewIdRequests();
                // Only non-null endpoint ids of zero or more pass the predicate, as in PageLink.
                AddNewIdRequest("SymbolCP", "cp1_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);
                AddNewIdRequest("SymbolCP", "cp2_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);
                AddNewIdRequest("LogicalLine","line_id");
                // cable_id is remapped through Symbol. The recalculation on the next line then
                // returns null for DBNull or -1.
                AddNewIdRequest("Symbol", "cable_id");
                AddRecalculateFieldValueRequest("cable_id", x => x != System.DBNull.Value && Convert.ToInt32(x) != -1 ? x : null);

                ProcessRequests(oprDataTable);

                System.Data.DataTable result;

                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.ForceConnection, out result))
                {
                    AddRefID(TableNames.ForceConnection, oprDataTable, result);
                    return;
                }
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }
                        cp1_id = -1;
                        cp2_id = -1;
                        line_id = -1;
                        cable_id = -1;

                        if (!row.IsNull("cp1_id"))
                            cp1_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp1_id"]));
                        if (!row.IsNull("cp2_id"))
                            cp2_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp2_id"]));
                        if (!row.IsNull("line_id"))
                            line_id = GetNewIDByOldID(TableNames.LogicalLine, Convert.ToInt32(row["line_id"]));
                        if (!row.IsNull("cable_id"))
                            cable_id = GetNewIDByOldID(TableNames.Symbol, Convert.ToInt32(row["cable_id"]));

                        // A connection missing either endpoint is dropped silently.
                        // m_hasConvertError is not set for it.
                        if (cp1_id == -1 || cp2_id == -1)
                            continue;
                        // IsRacewayResult goes through ToSqlNumber, so a DBNull value raises
                        // FormatException and the row is counted as a conversion error. The
                        // GroupIndex method writes 0 in that case.
                        ICmd.CommandText = string.Format(@"insert into ForceConnection(cp1_id,cp2_id,line_id,cable_id,IsRacewayResult,project_id) values({0},{1},{2},{3},{4},{5})"
                            , cp1_id == -1 ? "null" : cp1_id.ToString(), cp2_id == -1 ? "null" : cp2_id.ToString(), line_id.ToString(),
                            cable_id == -1 ? "null" : cable_id.ToString(), ToSqlNumber(row["IsRacewayResult"]), CalculateProjectId(row));

                        ICmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_ForceConnection");
            }
        }
        /// <summary>
        /// Restores ForceConnection_GroupIndex rows. It follows the same endpoint rules as
        /// ForceConnection, has no line or cable columns, and defaults a null IsRacewayResult to 0.
        /// </summary>
        private void ConvertForceConnection_GroupIndex(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                int cp1_id = -1;
                int cp2_id = -1;

                System.Data.DataTable dataTable = new System.Data.DataTable("ForceConnection_GroupIndex");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.ForceConnection_GroupIndex);
                FillTableFixedSize(is_conn, "SELECT * from ForceConnection_GroupIndex", ref dataTable);

                callback_SetProgressText("Restore ForceConnection_GroupIndex");
                System.Data.DataTable oprDataTable = GetOperationData(dataTable);

                ClearNewIdRequests();
                AddNewIdRequest("SymbolCP", "cp1_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);
                AddNewIdRequest("SymbolCP", "cp2_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);
                // For the bulk path this lambda maps DBNull IsRacewayResult to 0. The fallback
                // insert does the same with its own DBNull test, because ToSqlNumber throws on
                // DBNull.
                AddRecalculateFieldValueRequest("IsRacewayResult", x => x == System.DBNull.Value ? 0 : x);

                ProcessRequests(oprDataTable);

                System.Data.DataTable result;

                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.ForceConnection_GroupIndex, out result))
                {
                    AddRefID(TableNames.ForceConnection_GroupIndex, oprDataTable, result);
                    return;
                }
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }
                        cp1_id = -1;
                        cp2_id = -1;

                        if (!row.IsNull("cp1_id"))
                            cp1_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp1_id"]));
                        if (!row.IsNull("cp2_id"))
                            cp2_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp2_id"]));

                        if (cp1_id == -1 || cp2_id == -1)
                            continue;
                        ICmd.CommandText = string.Format(@"insert into ForceConnection_GroupIndex(cp1_id,cp2_id,IsRacewayResult,project_id) values({0},{1},{2},{3})"
                            , cp1_id == -1 ? "null" : cp1_id.ToString(), cp2_id == -1 ? "null" : cp2_id.ToString(), row["IsRacewayResult"] == System.DBNull.Value ? "0" : ToSqlNumber(row["IsRacewayResult"]), CalculateProjectId(row));
                        ICmd.ExecuteNonQuery();

                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_ForceConnection_GroupIndex");
            }
        }
        /// <summary>
        /// Restores parent-child pairs between two connection points, node1_id and node2_id,
        /// together with their movetype. A pair is dropped unless both nodes have new ids.
        /// </summary>
        private void ConvertParent_Child(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                int node1_id = -1;
                int node2_id = -1;

                System.Data.DataTable dataTable = new System.Data.DataTable("Parent_Child");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.Parent_Child);
                FillTableFixedSize(is_conn, "SELECT * from Parent_Child", ref dataTable);
                callback_SetProgressText("Restore Parent_Child");
                System.Data.DataTable oprDataTable = GetOperationData(dataTable);
                ClearNewIdRequests();
                AddNewIdRequest("SymbolCP", "node1_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);
                AddNewIdRequest("SymbolCP", "node2_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);

                ProcessRequests(oprDataTable);

                System.Data.DataTable result;

                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.Parent_Child, out result))
                {
                    AddRefID(TableNames.Parent_Child, oprDataTable, result);
                    return;
                }
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }
                        node1_id = -1;
                        node2_id = -1;

                        if (!row.IsNull("node1_id"))
                            node1_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["node1_id"]));
                        if (!row.IsNull("node2_id"))
                            node2_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["node2_id"]));

                        if (node1_id == -1 || node2_id == -1)
                            continue;
                        // movetype is formatted by ToSqlNumber with the invariant culture. A null
                        // movetype throws there and is recorded as a conversion error for this
                        // row.
                        ICmd.CommandText = string.Format(@"insert into Parent_Child(node1_id,node2_id,movetype,project_id) values({0},{1},{2},{3})"
                            , node1_id == -1 ? "null" : node1_id.ToString(), node2_id == -1 ? "null" : node2_id.ToString(), ToSqlNumber(row["movetype"]), CalculateProjectId(row));
                        ICmd.ExecuteNonQuery();

                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_Parent_Child");
            }
        }
        /// <summary>
        /// Restores the list of single-point connection points: one cp_id per row, remapped through
        /// SymbolCP and dropped when no new id exists.
        /// </summary>
        private void ConvertSingalPointCPs(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                int cp_id = -1;

                System.Data.DataTable dataTable = new System.Data.DataTable("SingalPointCPs");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.SingalPointCPs);
                FillTableFixedSize(is_conn, "SELECT * from SingalPointCPs", ref dataTable);

                callback_SetProgressText("Restore SingalPointCPs");
                System.Data.DataTable oprDataTable = GetOperationData(dataTable);
                ClearNewIdRequests();
                AddNewIdRequest("SymbolCP", "cp_id", (object x) => x != System.DBNull.Value && Convert.ToInt32(x) >= 0);

                ProcessRequests(oprDataTable);

                System.Data.DataTable result;

                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.SingalPointCPs, out result))
                {
                    AddRefID(TableNames.SingalPointCPs, oprDataTable, result);
                    return;
                }
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }
                        cp_id = -1;

                        if (!row.IsNull("cp_id"))
                            cp_id = GetNewIDByOldID(TableNames.SymbolCP, Convert.ToInt32(row["cp_id"]));

                        if (cp_id == -1)
                            continue;
                        ICmd.CommandText = string.Format(@"insert into SingalPointCPs(cp_id,project_id) values({0},{1})"
                            , cp_id == -1 ? "null" : cp_id.ToString(),
                            CalculateProjectId(row));
                        ICmd.ExecuteNonQuery();

                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_SingalPointCPs");
            }
        }
        /// <summary>
        /// Restores Description rows, whose ownerId refers to a different table depending on the
        /// row's type. Unlike the other methods, it rewrites oprDataTable in a loop of its own
        /// before the bulk attempt. The fallback loop repeats the same mapping from dataTable into
        /// locals.
        /// </summary>
        private void ConvertDescription(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                // DestOwnerID and DestPageID carry the remapped owner and page for the fallback
                // insert. A DestPageID of -1 is written as null.
                int DestOwnerID = -1;
                int DestPageID = -1;

                System.Data.DataTable dataTable = new System.Data.DataTable("Description");
                mBulkInsert.CheckInsertTableType(dataTable, TableNames.Description);
                FillTableFixedSize(is_conn, "SELECT * from Description", ref dataTable);
                callback_SetProgressText("Restore Description");
                System.Data.DataTable oprDataTable = GetOperationData(dataTable);
                // Rows are rewritten in place because the owner's table is known only from each
                // row's type, which a single request cannot express. First, for a page note
                // (ownerId 0 or below with a positive serialno), serialno holds an old Page id and
                // is replaced by the new one.
                foreach (System.Data.DataRow row in oprDataTable.Rows)
                {
                    // 图纸备注
                    if (!row.IsNull("serialno") && !row.IsNull("ownerId") && Convert.ToInt32(row["ownerId"]) <= 0 && Convert.ToInt32(row["serialno"]) > 0)
                        row["serialno"] = GetNewIDByOldID(TableNames.Page, Convert.ToInt32(row["serialno"]));
                    // A positive ownerId whose type is neither Project nor empty names the owner's
                    // table. type is parsed case-insensitively into TableNames, so type "device"
                    // with ownerId 15 looks up the new Device id for 15. On success, continue
                    // skips the checks below.
                    if (!row.IsNull("ownerId") && row["type"].ToString() != "Project" && row["type"].ToString() != "" && Convert.ToInt32(row["ownerId"]) > 0)
                    {
                        try
                        {
                            TableNames tbDescription = (TableNames)Enum.Parse(typeof(TableNames), row["type"].ToString(), true);
                            row["ownerId"] = GetNewIDByOldID(tbDescription, Convert.ToInt32(row["ownerId"]));
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // If type is not a TableNames member, Enum.Parse throws
                            // ArgumentException. The exception is swallowed, and the row falls
                            // through to the checks below with ownerId unchanged.
                            ex.ToString();
                        }
                    }
                    // A negative ownerId stands for a page stored negated. For example, -12 is
                    // looked up as old page 12, and if that maps to 40, the row gets -40, keeping
                    // the sign.
                    if (!row.IsNull("ownerId") && row["type"].ToString() != "Project" && Convert.ToInt32(row["ownerId"]) <= -1)
                    {
                        row["ownerId"] = -GetNewIDByOldID(TableNames.Page, -(Convert.ToInt32(row["ownerId"])));
                    }
                    // Project descriptions are owned by the project itself, so ownerId becomes the
                    // value from CalculateProjectId.
                    if (row["type"].ToString() == "Project")
                        row["ownerId"] = CalculateProjectId(row);
                }

                ClearNewIdRequests();
                // description and lanno are turned into strings, so DBNull becomes empty text. A
                // serialno of DBNull or -1 becomes null.
                AddRecalculateFieldValueRequest("description", x => x.ToString());
                AddRecalculateFieldValueRequest("serialno", x => x != System.DBNull.Value && Convert.ToInt32(x) != -1 ? x : null);
                AddRecalculateFieldValueRequest("lanno", x => x.ToString());
                ProcessRequests(oprDataTable);

                System.Data.DataTable result;

                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.Description, out result))
                {
                    AddRefID(TableNames.Description, oprDataTable, result);
                    return;
                }
                int factor = dataTable.Rows.Count / 100;
                int cnt = 0;
                int value = 0;
                // The fallback reads dataTable rather than oprDataTable and rebuilds the same
                // owner and page mappings into the locals.
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    try
                    {
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            callback_SetProgressBar(cnt);
                            value = 0;
                        }
                        DestPageID = -1;
                        DestOwnerID = -1;

                        if (!row.IsNull("serialno") && !row.IsNull("ownerId") && Convert.ToInt32(row["ownerId"]) <= 0 && Convert.ToInt32(row["serialno"]) > 0)
                            DestPageID = GetNewIDByOldID(TableNames.Page, Convert.ToInt32(row["serialno"]));

                        if (!row.IsNull("ownerId") && row["type"].ToString() != "Project" && row["type"].ToString() != "" && Convert.ToInt32(row["ownerId"]) > 0)
                        {
                            try
                            {
                                TableNames tbDescription = (TableNames)Enum.Parse(typeof(TableNames), row["type"].ToString(), true);
                                DestOwnerID = GetNewIDByOldID(tbDescription, Convert.ToInt32(row["ownerId"]));
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                            }
                        }
                        else if (!row.IsNull("ownerId") && row["type"].ToString() != "Project" && Convert.ToInt32(row["ownerId"]) <= -1)
                        {
                            // This is the same negated-page rule as in the first loop: the old
                            // page id is the absolute value, and the new id is negated again.
                            DestOwnerID = -GetNewIDByOldID(TableNames.Page, -(Convert.ToInt32(row["ownerId"])));
                        }
                        else if (!row.IsNull("ownerId"))
                        {
                            // Any other non-null ownerId, including 0, a row with an empty type,
                            // or a Project row, is copied unchanged.
                            DestOwnerID = Convert.ToInt32(row["ownerId"]);
                        }

                        // Project rows write CalculateProjectId into both ownerId and project_id
                        // and store the literal type Project. Other rows keep their own type and
                        // the remapped owner. N-prefixed literals mark national (Unicode) strings.
                        if (row["type"].ToString() == "Project")
                            ICmd.CommandText = string.Format(@"insert into Description(name,description,lanno,type,ownerId,serialno,project_id) values
                                                                                                (N'{0}',N'{1}',N'{2}',N'Project',{3},{4},{5})"
                                , row["name"].ToString().Replace("'", "''"), row["description"].ToString().Replace("'", "''"), row["lanno"].ToString().Replace("'", "''"), CalculateProjectId(row), DestPageID == -1 ? "null" : DestPageID.ToString(), CalculateProjectId(row));
                        else
                            ICmd.CommandText = string.Format(@"insert into Description(name,description,lanno,type,ownerId,serialno,project_id) values
                                                                                                (N'{0}',N'{1}',N'{2}',N'{3}',{4},{5},{6})"
                                , row["name"].ToString().Replace("'", "''"), row["description"].ToString().Replace("'", "''"), row["lanno"].ToString().Replace("'", "''"), row["type"].ToString().Replace("'", "''"), DestOwnerID, DestPageID == -1 ? "null" : DestPageID.ToString(), CalculateProjectId(row));
                        ICmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_ConvertDescription");
            }
        }

        /// <summary>
        /// Restores PendingCommand rows, keeping one row per distinct command, and remaps their
        /// from and to page ids. It returns without doing anything when the source has no
        /// PendingCommand table.
        /// </summary>
        private void ConvertPendingCommand(Delegate_SetProgressBar setProgressBarCallBack, Delegate_SetProgressText setProgressTextCallBack)
        {
            try
            {
                // The source schema is read through the OLE DB proxy only when FillTableHandler is
                // null, to check that a PendingCommand table exists. When a handler is set, this
                // check is skipped and the query below runs directly.
                if (FillTableHandler == null)
                {
                    System.Data.DataTable tables = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                    System.Data.DataRow[] dr = tables.Select("Table_name='PendingCommand'");
                    if (dr == null)
                    {
                        return;
                    }
                    // An empty match means the source has no PendingCommand table, so there is
                    // nothing to restore.
                    if (dr.Length == 0)
                    {
                        return;
                    }
                }
                // The query below keeps, for each group of rows with equal name, para1, para2 and
                // topage_id, only the row with the smallest id. For example, ids 5 and 9 with
                // identical values leave only row 5.
                System.Data.DataTable dtPendingCommand = new System.Data.DataTable("PendingCommand");
                mBulkInsert.CheckInsertTableType(dtPendingCommand, TableNames.PendingCommand);
                // 2016-7-27 过滤重复数据
                FillTableFixedSize(is_conn, "SELECT * FROM PendingCommand a INNER JOIN (SELECT MIN(id) as id2 FROM PendingCommand GROUP BY name,para1,para2,topage_id) b ON a.id=b.id2", ref dtPendingCommand);

                // drc feeds the fallback loop with the deduplicated rows and their original page
                // ids.
                DataRowCollection drc = dtPendingCommand.Rows;
                setProgressTextCallBack("Restore PendingCommand");

                // Unlike the other methods, this copies the filled table with DataTable.Copy.
                // ProcessRequests then edits the copy, while drc still holds the source values.
                System.Data.DataTable oprDataTable = dtPendingCommand.Copy();
                ClearNewIdRequests();
                AddNewIdRequest("Page", "frompage_id");
                AddNewIdRequest("Page", "topage_id");
                // para1 and para2 are forced to strings, so DBNull becomes empty text.
                AddRecalculateFieldValueRequest("para1", x => x.ToString());
                AddRecalculateFieldValueRequest("para2", x => x.ToString());
                ProcessRequests(oprDataTable);

                System.Data.DataTable result;

                if (mBulkInsert != null && PerformDatabaseOperation(oprDataTable, TableNames.PendingCommand, out result))
                {
                    AddRefID(TableNames.PendingCommand, oprDataTable, result);
                    return;
                }

                // This uses the same progress step: one tick per hundredth of the deduplicated
                // rows, and none when there are fewer than 100.
                int factor = drc.Count / 100;
                int cnt = 0;

                int value = 0;
                foreach (System.Data.DataRow row in drc)
                {
                    try
                    {
                        // destFromPageID defaults to 0 and destToPageID to -1. Both are always
                        // written as numbers, never as null.
                        int destFromPageID = 0;
                        int destToPageID = -1;
                        value++;
                        if (value == factor)
                        {
                            cnt++;
                            setProgressBarCallBack(cnt);
                            value = 0;
                        }
                        // A frompage_id of 0 or null stays 0. A negative one is looked up by its
                        // absolute value and the sign is dropped, so -7 maps through old page 7 to
                        // that page's new, positive id.
                        if (!row.IsNull("frompage_id") && Convert.ToInt32(row["frompage_id"]) != 0)
                            destFromPageID = GetNewIDByOldID(TableNames.Page, Math.Abs(Convert.ToInt32(row["frompage_id"])));
                        if (!row.IsNull("topage_id"))
                            destToPageID = GetNewIDByOldID(TableNames.Page, Convert.ToInt32(row["topage_id"]));
                        // name, para1 and para2 have their quotes doubled and go in as N-prefixed
                        // text. Both page ids are written as numbers.
                        ICmd.CommandText = string.Format(@"insert into PendingCommand(name,para1,para2,frompage_id,topage_id,project_id) values (N'{0}',N'{1}',N'{2}',{3},{4},{5})"
                            , row["name"].ToString().Replace("'", "''"), row["para1"].ToString().Replace("'", "''"), row["para2"].ToString().Replace("'", "''"), destFromPageID, destToPageID, CalculateProjectId(row));

                        ICmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        m_hasConvertError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_PendingCommand");
            }
        }

        /// <summary>
        /// Formats a numeric column value as SQL text that does not depend on the thread culture,
        /// so a decimal comma never splits one value into two in the VALUES list. Integral and
        /// floating types are written with invariant culture (2.5 becomes "2.5" even under a
        /// culture that writes "2,5"); booleans are returned as 1 or 0; any other
        /// value is accepted only if its text parses as an invariant-culture decimal.
        /// </summary>
        private static string ToSqlNumber(object value)
        {
            // DBNull also implements IConvertible, but its TypeCode.DBNull matches no case here.
            // It falls through to the parse below, where its empty text fails, so a null column
            // throws.
            IConvertible convertible = value as IConvertible;
            if (convertible != null)
            {
                switch (convertible.GetTypeCode())
                {
                    case TypeCode.Boolean:
                        return convertible.ToBoolean(CultureInfo.InvariantCulture) ? "1" : "0";
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        // Char, DateTime and String type codes are not listed, so those values
                        // fall through to the parse step instead of being formatted here.
                        return Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            decimal number;
            // NumberStyles.Float accepts surrounding spaces, a sign, a decimal point and an
            // exponent. The text "1e3" becomes 1000 and " 2.50 " becomes 2.50, while "2,5" is
            // rejected under the invariant culture.
            if (value != null && decimal.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number.ToString(CultureInfo.InvariantCulture);
            // Callers catch this inside their row loops, so a non-numeric value marks
            // m_hasConvertError and skips only that row's insert.
            throw new FormatException("Value is not numeric.");
        }

        #endregion


    }
}
