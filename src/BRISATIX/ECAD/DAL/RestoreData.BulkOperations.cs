/*
 * Restores the SymbolBalloonGroup table into the target database and provides the shared helpers
 * that load a source table, pick the rows to write and send them to the bulk insert/update helper.
 * The source rows are read with FillTableFixedSize, which marks them as Added so that
 * GetOperationData can select them. Symbol and page id requests are then registered and processed
 * on the selected rows before PerformDatabaseOperation writes them. If no bulk helper exists or
 * the bulk call returns false, each loaded row is written with its own INSERT statement.
 * OperationMode decides between the insert and update paths.
 */
namespace BRISATIX.ECAD.DAL
{
    #region NameSpaces

    using System;
    using System.Data;
    using System.Linq;
    using MDBProxy;
    using Bentley.Electrical.Data.Db;
    #endregion

    /// <summary>
    /// This class deals with restoring the database
    /// </summary>
    public partial class RestoreData
    {
        #region Enums

        /// <summary>
        /// Operation mode: insert or update
        /// </summary>
        public enum OperationModes
        {
            Insert,
            Update
        }

        #endregion

        #region Delegates

        private delegate object RecalculateFieldValue(object objFieldValue);

        private delegate bool ValidateId(object idFieldValue);

        #endregion

        //SymbolBalloonGroup
        private void ConvertSymbolBalloonGroup(Delegate_SetProgressBar callback_SetProgressBar, Delegate_SetProgressText callback_SetProgressText)
        {
            try
            {
                int nNewSymbolId = -1;
                int nNewPageId = -1;

                DataTable oTblSymbolBalloonGroup = new DataTable(TableNames.SymbolBalloonGroup.ToString());

                mBulkInsert.CheckInsertTableType(oTblSymbolBalloonGroup, TableNames.SymbolBalloonGroup);
                FillTableFixedSize(is_conn, "SELECT * from SymbolBalloonGroup", ref oTblSymbolBalloonGroup); ;
                callback_SetProgressText("Restore SymbolBalloonGroup");

                // Get operation data: insert or update
                DataTable dtData = GetOperationData(oTblSymbolBalloonGroup);

                // Clear new Id requests
                ClearNewIdRequests();

                // Add new Id requests: table name, ID field name
                AddNewIdRequest(TableNames.Symbol.ToString(), "symbol_id");
                AddNewIdRequest(TableNames.Page.ToString(), "page_id");

                // The request list is cleared, then given the symbol_id and page_id columns before
                // ProcessRequests runs on dtData.
                ProcessRequests(dtData);

                DataTable dtIds;
                // dtIds comes back from the bulk call and is passed with dtData to AddRefID.
                if (mBulkInsert != null && PerformDatabaseOperation(dtData, TableNames.SymbolBalloonGroup, out dtIds))
                {
                    AddRefID(TableNames.SymbolBalloonGroup, dtData, dtIds);
                }
                else
                {
                    // The progress bar advances once every n100 rows; 250 rows gives n100 = 2, so
                    // it moves on every second row. With fewer than 100 rows n100 is 0, nCntr
                    // never equals it, and the bar does not move.
                    int n100 = oTblSymbolBalloonGroup.Rows.Count / 100;
                    int nPos = 0;
                    int nCntr = 0;

                    foreach (DataRow oRow in oTblSymbolBalloonGroup.Rows)
                    {
                        nCntr++;

                        if (nCntr == n100)
                        {
                            nPos++;
                            callback_SetProgressBar(nPos);
                            nCntr = 0;
                        }
                        // Reset for each row so that a null column gives -1 rather than the
                        // previous row's mapped id.
                        nNewSymbolId = -1;
                        nNewPageId = -1;
                        if (!oRow.IsNull("symbol_id"))
                        {
                            nNewSymbolId = GetNewIDByOldID(TableNames.Symbol, Convert.ToInt32(oRow["symbol_id"]));
                        }

                        if (!oRow.IsNull("page_id"))
                        {
                            nNewPageId = GetNewIDByOldID(TableNames.Page, Convert.ToInt32(oRow["page_id"]));
                        }

                        // Text values have single quotes doubled because they are put straight
                        // into the SQL; a null value becomes SQL NULL.
                        ICmd.CommandText = string.Format("insert into SymbolBalloonGroup(symbol_id, page_id, modelHandle, balloonGroup, project_id) " +
                                                         "values({0},{1},{2},{3},{4})",
                                                         nNewSymbolId,
                                                         nNewPageId,
                                                         oRow["modelHandle"] == DBNull.Value ? "NULL" : "N'" + oRow["modelHandle"].ToString().Replace("'", "''") + "'",
                                                         oRow["balloonGroup"] == DBNull.Value ? "NULL" : "N'" + oRow["balloonGroup"].ToString().Replace("'", "''") + "'",
                                                         CalculateProjectId(oRow));

                        ICmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller goes on to its next
                // step.
                ErrorLog.ShowError(e, 0, "DB_Restore_SymbolBalloonGroup");
            }
        }

        private void FillTableFixedSize(int nConnectionID, string strSQL, ref DataTable dt)
        {
            // for bulk insert of large table we need to read every row into the DataTable
            // so all columns in the DataTable must already exist

            // Use delegated method to assign custom GetTable
            if (FillTableHandler != null)
            {
                // get the string in the enumerator corresponding to table name
                var tableName = dt.TableName;
                // Matches the DataTable name against the TableNames names, ignoring case. A custom
                // handler is used only when a match exists, and the return then skips the default
                // fill, row marking and column trimming below.
                var result =
                    Enum.GetNames(typeof(TableNames))
                        .Where(s => s.Equals(tableName, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                if (result != null && result.Count > 0)
                {
                    FillTableHandler((TableNames)Enum.Parse(typeof(TableNames), tableName, true), ref dt);
                    return;
                }
            }

            int nOriginalColCount = dt.Columns.Count;
            DataTable DT_new = new DataTable();
            //
            //  Retrieve table schema
            //
            MDBProxy.Proxy.FillTable(nConnectionID, strSQL, ref DT_new);
            // Appends an id ordering only if the query has none and an id column exists, so
            // "SELECT * from SymbolBalloonGroup" becomes "SELECT * from SymbolBalloonGroup order
            // by id".
            if (strSQL.IndexOf("order by", StringComparison.OrdinalIgnoreCase) < 0)
            {
                if (DT_new.Columns.Contains("id"))
                    strSQL = strSQL + " order by id";
            }
            //
            //  Recreate a DataTable
            //
            int nCounter = 0;
            MDBProxy.Proxy.FillTable(nConnectionID, strSQL, ref dt);
            bool hasID = dt.Columns.Contains("id");
            foreach (DataRow row in dt.Rows)
            {
                //
                //  Mark rows in DataTable as added
                //
                if (hasID && row.IsNull("id"))
                {
                    // Assigning id would turn an Unchanged row into Modified. AcceptChanges
                    // restores Unchanged so the row is still marked Added below. Rows with a null
                    // id are numbered 1, 2, 3 in load order.
                    bool isUnchanged = (DataRowState.Unchanged == row.RowState);
                    row["id"] = ++nCounter;
                    if (isUnchanged)
                        row.AcceptChanges();
                }

                // Only Unchanged rows become Added, which is the state GetOperationData selects in
                // Insert mode.
                if (DataRowState.Unchanged == row.RowState)
                {
                    row.SetAdded();
                }
            }

            // For SQL Server, columns added by the fill beyond those the table had beforehand are
            // removed. A table with 5 columns that receives 7 loses columns 6 and 7.
            if (mBulkInsert.DatabaseType == DbType.SQLServer)
            {
                //
                //  Remove extra columns
                //
                for (int i = dt.Columns.Count - 1; i > nOriginalColCount - 1; i--)
                    dt.Columns.RemoveAt(i);
            }
        }

        /// <summary>
        /// Selects operations data: 'Insert' or 'Update'
        /// </summary>
        /// <param name="dt">DataTable object</param>
        /// <returns>DataTable  object</returns>
        private DataTable GetOperationData(DataTable dt)
        {
            // A null table is returned as null rather than raising an error.
            if (dt == null) return dt;
            DataRowState oRowState = DataRowState.Added;

            // Insert mode selects Added rows and Update mode selects Modified rows.
            if (OperationModes.Update == OperationMode)
            {
                oRowState = DataRowState.Modified;
            }

            // Copied row by row: Mono does not implement AsDataView over a row query.
            return dt.AsEnumerable()
                .Where(r => r.RowState == oRowState)
                .Aggregate(dt.Clone(), (table, row) => { table.Rows.Add(row.ItemArray); return table; });
        }

        private bool PerformDatabaseOperation(DataTable dt, TableNames tableType, out DataTable dtIds)
        {
            // The result and dtIds come from the bulk helper's update or insert call, chosen by
            // OperationMode.
            if (OperationModes.Update == OperationMode)
            {
                return mBulkInsert.UpdateTable(dt, tableType, out dtIds);

            }

            return mBulkInsert.InsertTable(dt, tableType, out dtIds);

        }

        internal void SetProjectId(int projectId)
        {
            newprojectid = projectId;
        }
    }
}
