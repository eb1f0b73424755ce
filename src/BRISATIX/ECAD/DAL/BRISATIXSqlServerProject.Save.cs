/*
 * Saves single DataRow changes for several kinds of project records (accessory kits, device part
 * numbers, parent device attributes, WireNoText labels, RevProject and RevPage entries and BlkInfo
 * entries) by copying named row columns into parameters of stored procedures run through the
 * shared cmd command. Every method follows one pattern: log the call, open the connection when it
 * is closed or a reconnect was requested, choose the Add, Update or Delete procedure from the
 * action code, execute it, and return the @newid output for adds or 0 otherwise. A SqlException
 * that CheckConn accepts sets a flag that makes the do-while loop reopen the connection and run
 * the same step again. All methods rebuild the same cmd, _Conn and m_projectId fields of the
 * partial class, so two calls running at once on one instance would overwrite each other's command
 * text and parameters.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject
    {
        #region Save

        /// <summary>
        /// 保存配件工具包
        /// </summary>
        /// <param name="devicepartnoRow"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int SaveAccessoryKit(DataRow devicepartnoRow, int actionId)
        {
            // The log call sits outside the retry loop, so it runs once per call however many
            // reconnect attempts follow.
            ErrorLog.OutDB("SaveAccessoryKit", "actionId=" + Convert.ToString(actionId), true);
            // Stays 0 unless the add procedure completes; that is also what the trailing return
            // after the loop yields.
            int newid = 0;
            // Set only by the catch block when CheckConn accepts the exception; it both forces
            // OpenConnection on the next pass and keeps the do-while loop going.
            bool reConnFlag = false;
            do
            {
                try
                {
                    // A connection in any state other than Closed is reused as is, unless a
                    // reconnect was requested by the previous failed pass.
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        // Opening happens inside the try, so a SqlException thrown while
                        // reconnecting is handled by the same catch and retry logic as one from
                        // ExecuteNonQuery.
                        OpenConnection(m_projectId);
                    }
                    // Only the add code 1 does any work here; any other actionId skips the
                    // database entirely and the method returns 0.
                    if (actionId == 1)
                    {
                        cmd.CommandText = "AddAccessoryKit";
                        // cmd is shared by every save method, so without clearing, parameters left
                        // from the previous call would be sent to this procedure as well.
                        cmd.Parameters.Clear();
                        // The DataRow indexer throws ArgumentException for a missing column, which
                        // is not a SqlException and escapes the retry loop; a DBNull cell is
                        // passed through and reaches the procedure as SQL NULL.
                        cmd.Parameters.Add(new SqlParameter("@Part_Number", devicepartnoRow["Part_Number"]));
                        cmd.Parameters.Add(new SqlParameter("@ACK_name", devicepartnoRow["ACK_name"]));
                        cmd.Parameters.Add(new SqlParameter("@Quantity", devicepartnoRow["Quantity"]));
                        cmd.Parameters.Add(new SqlParameter("@Fixed_Variable", devicepartnoRow["Fixed_Variable"]));
                        cmd.Parameters.Add(new SqlParameter("@Grouped_by", devicepartnoRow["Grouped_by"]));
                        cmd.Parameters.Add(new SqlParameter("@Report", devicepartnoRow["Report"]));
                        cmd.Parameters.Add(new SqlParameter("@Report_chapter", devicepartnoRow["Report_chapter"]));
                        cmd.Parameters.Add(new SqlParameter("@Category", devicepartnoRow["Category"]));
                        cmd.Parameters.Add(new SqlParameter("@Detailed_Description1", devicepartnoRow["Detailed_Description1"]));
                        cmd.Parameters.Add(new SqlParameter("@Detailed_Description2", devicepartnoRow["Detailed_Description2"]));
                        cmd.Parameters.Add(new SqlParameter("@Detailed_Description3", devicepartnoRow["Detailed_Description3"]));
                        cmd.Parameters.Add(new SqlParameter("@Detailed_Description4", devicepartnoRow["Detailed_Description4"]));
                        cmd.Parameters.Add(new SqlParameter("@Detailed_Description5", devicepartnoRow["Detailed_Description5"]));
                        // Typed as Int explicitly because an output parameter has no input value
                        // from which ADO.NET could infer its type.
                        SqlParameter outputObjectIDParam = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                        cmd.Parameters.Add(outputObjectIDParam);
                        // The direction must be set before ExecuteNonQuery; adding the parameter
                        // first and then changing its direction works because the same object is
                        // referenced.
                        outputObjectIDParam.Direction = System.Data.ParameterDirection.Output;
                        // Set on every call because other methods may have left the shared cmd
                        // with a different CommandType; StoredProcedure makes CommandText be read
                        // as a procedure name.
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.ExecuteNonQuery();
                        // For example, if AddAccessoryKit sets @newid to 25 the method returns 25;
                        // if the procedure leaves it NULL, Convert.ToInt32 on DBNull throws
                        // InvalidCastException, which the SqlException catch does not handle.
                        newid = Convert.ToInt32(outputObjectIDParam.Value);
                    }
                    // Clears any reconnect request left from an earlier failed pass before leaving
                    // the loop through return.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // If CheckConn rejects the exception, reConnFlag keeps its previous value; the
                    // catch only ever sets it, so once one reconnect has been requested every
                    // later SqlException also leads to another pass.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    // Inside a do-while, continue jumps to the while test, so the loop repeats
                    // only when reConnFlag is true; otherwise control falls to the return below.
                    continue;
                }
            } while (reConnFlag == true);
            // Reached only after a SqlException that did not lead to a retry; since newid is
            // assigned only after a successful execute, the value here is 0.
            return newid;

        }

        /// <summary>
        /// 保存关联器件部份号
        /// </summary>
        /// <param name="devicepartnoRow"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int SaveDevicePartNo(DataRow devicepartnoRow, int actionId)
        {
            // Records the method name and the numeric action code before any database work; like
            // the other save methods it runs once, not per retry.
            ErrorLog.OutDB("SaveDevicePartNo", "actionId=" + Convert.ToString(actionId), true);
            int newid = 0;
            bool reConnFlag = false;
            do
            {
                try
                {
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // Action codes are 1 for add, 0 for update and -1 for delete; any other value
                    // matches no case, runs nothing and returns 0.
                    switch (actionId)
                    {
                        case 1:
                            #region add device
                            cmd.CommandText = "AddDevicePartNumber";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@deviceid", devicepartnoRow["deviceid"]));
                            // The row's column is named partNumber but the add procedure receives
                            // it as @partNo, while the update procedure below receives the same
                            // column as @partno.
                            cmd.Parameters.Add(new SqlParameter("@partNo", devicepartnoRow["partNumber"]));
                            cmd.Parameters.Add(new SqlParameter("@quantity", devicepartnoRow["quantity"]));
                            cmd.Parameters.Add(new SqlParameter("@mainpartnoflag", devicepartnoRow["mainpartnoflag"]));
                            // saveflag is a field of the class, not a row column, so every part
                            // number saved through this instance carries the same value.
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@balloon", devicepartnoRow["balloon"]));
                            cmd.Parameters.Add(new SqlParameter("@bomflag", devicepartnoRow["bomflag"]));
                            // The project id comes from m_projectId, the same value used to open
                            // the connection, rather than from the row.
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                            // Only the add branch declares @newid, which is why update and delete
                            // return 0.
                            SqlParameter outputObjectIDParam2 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(outputObjectIDParam2);
                            outputObjectIDParam2.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Worked case: actionId 1 and AddDevicePartNumber setting @newid to
                            // 310 make the method return 310, which a caller can write back into
                            // the row's id column.
                            newid = Convert.ToInt32(outputObjectIDParam2.Value);
                            #endregion
                            break;
                        case 0:
                            #region update
                            // Sends the same columns as the add branch plus the row id as the key,
                            // with no output parameter.
                            cmd.CommandText = "UpdateDevicePartNumber";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@deviceid", devicepartnoRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@partno", devicepartnoRow["partNumber"]));
                            cmd.Parameters.Add(new SqlParameter("@quantity", devicepartnoRow["quantity"]));
                            cmd.Parameters.Add(new SqlParameter("@mainpartnoflag", devicepartnoRow["mainpartnoflag"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@balloon", devicepartnoRow["balloon"]));
                            cmd.Parameters.Add(new SqlParameter("@bomflag", devicepartnoRow["bomflag"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column identifies which record is updated; for example
                            // id 42 is sent as @devicepartnoid 42 and the method still returns 0.
                            cmd.Parameters.Add(new SqlParameter("@devicepartnoid", devicepartnoRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                        case -1:
                            #region delete
                            // Delete reads only the id column, so a row passed for deletion needs
                            // no other columns.
                            cmd.CommandText = "DeleteDevicePartNumber";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@devicepartnumberid", devicepartnoRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                    }
                    // Reset before the return so the flag does not describe a pending reconnect
                    // once the step has succeeded.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // Accepted exceptions cause the whole switch to run again after reopening,
                    // including the parameter rebuild, so the retried command is built fresh from
                    // the same row.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    continue;
                }
            } while (reConnFlag == true);
            // Only reached when a SqlException ends the loop; newid is then still 0.
            return newid;
        }

        /// <summary>
        /// 保存父器件属性
        /// </summary>
        /// <param name="AttrRow"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int SaveParentDeviceAttribute(DataRow AttrRow, int actionId)
        {
            // Logged with the method name and action code before the connection is checked.
            ErrorLog.OutDB("SaveParentDeviceAttribute", "actionId=" + Convert.ToString(actionId), true);
            int newid = 0;
            bool reConnFlag = false;
            do
            {
                try
                {
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // The same 1, 0 and -1 codes as the other integer-coded save methods select
                    // add, update or delete; other codes do nothing.
                    switch (actionId)
                    {
                        case 1:
                            #region 新增父器件属性
                            cmd.CommandText = "AddParentDeviceAttribute";
                            cmd.Parameters.Clear();
                            // Reads the name, parentdeviceid, value and lanno columns; each must
                            // exist in the row or the indexer throws before anything is executed.
                            cmd.Parameters.Add(new SqlParameter("@name", AttrRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", AttrRow["parentdeviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@value", AttrRow["value"]));
                            cmd.Parameters.Add(new SqlParameter("@lanno", AttrRow["lanno"]));
                            // The project id is taken from the m_projectId field, not from a row
                            // column.
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                            // The output parameter carries the id that AddParentDeviceAttribute
                            // reports; it is added after the inputs so the parameter order matches
                            // the other add branches.
                            SqlParameter outputObjectIDParam2 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(outputObjectIDParam2);
                            outputObjectIDParam2.Direction = System.Data.ParameterDirection.Output;

                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // DBNull in @newid would make Convert.ToInt32 throw
                            // InvalidCastException, which propagates to the caller instead of
                            // triggering a retry.
                            newid = Convert.ToInt32(outputObjectIDParam2.Value);
                            #endregion
                            break;
                        case 0:
                            #region update
                            // The update sends the full column set again, so the row must hold
                            // current values for every column, not just the changed ones.
                            cmd.CommandText = "UpdateParentDeviceAttribute";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", AttrRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", AttrRow["parentdeviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@value", AttrRow["value"]));
                            cmd.Parameters.Add(new SqlParameter("@lanno", AttrRow["lanno"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column is sent as @parentdeviceattrid to pick the
                            // record to change.
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceattrid", AttrRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                        case -1:
                            #region delete
                            // Delete sends only the row id under the same parameter name the
                            // update uses.
                            cmd.CommandText = "DeleteParentDeviceAttribute";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceattrid", AttrRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                    }
                    // Success path: any earlier reconnect request is cleared before returning.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // A connection problem accepted by CheckConn makes the loop reopen through
                    // OpenConnection(m_projectId) and rerun this switch.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    continue;
                }
            } while (reConnFlag == true);
            // Falls through to here only when the loop stops after an exception, so the result is
            // 0.
            return newid;
        }
        /// <summary>
        /// 保存文本线号标签
        /// </summary>
        /// <param name="textRow"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int SaveWireNoText(DataRow textRow, int actionId)
        {
            // Logs the call once with the numeric action code.
            ErrorLog.OutDB("SaveWireNoText", "actionId=" + Convert.ToString(actionId), true);
            int newid = 0;
            bool reConnFlag = false;
            do
            {
                try
                {
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // 1 adds, 0 updates, -1 deletes; an unknown code leaves the database untouched
                    // and returns 0.
                    switch (actionId)
                    {
                        case 1:
                            #region 增加文本
                            // The add sends 27 row columns (name through user10) plus the project
                            // id; each named column must exist in textRow.
                            cmd.CommandText = "AddWireNoText";
                            cmd.Parameters.Clear();
                            // Column names and parameter names match one for one in this method,
                            // so a new column needs both a row column and a procedure parameter of
                            // the same name.
                            cmd.Parameters.Add(new SqlParameter("@name", textRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@ismanual", textRow["ismanual"]));
                            cmd.Parameters.Add(new SqlParameter("@tag", textRow["tag"]));
                            cmd.Parameters.Add(new SqlParameter("@branchlabel", textRow["branchlabel"]));
                            cmd.Parameters.Add(new SqlParameter("@installationid", textRow["installationid"]));
                            cmd.Parameters.Add(new SqlParameter("@locationid", textRow["locationid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", textRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@handle", textRow["handle"]));
                            cmd.Parameters.Add(new SqlParameter("@handle2", textRow["handle2"]));
                            cmd.Parameters.Add(new SqlParameter("@logicallineid", textRow["logicallineid"]));
                            cmd.Parameters.Add(new SqlParameter("@lineuse", textRow["lineuse"]));
                            cmd.Parameters.Add(new SqlParameter("@gauge", textRow["gauge"]));
                            cmd.Parameters.Add(new SqlParameter("@color", textRow["color"]));
                            cmd.Parameters.Add(new SqlParameter("@type", textRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@voltage", textRow["voltage"]));
                            cmd.Parameters.Add(new SqlParameter("@linecurrent", textRow["linecurrent"]));
                            cmd.Parameters.Add(new SqlParameter("@partnumber", textRow["partnumber"]));
                            cmd.Parameters.Add(new SqlParameter("@user1", textRow["user1"]));
                            cmd.Parameters.Add(new SqlParameter("@user2", textRow["user2"]));
                            cmd.Parameters.Add(new SqlParameter("@user3", textRow["user3"]));
                            cmd.Parameters.Add(new SqlParameter("@user4", textRow["user4"]));
                            cmd.Parameters.Add(new SqlParameter("@user5", textRow["user5"]));
                            cmd.Parameters.Add(new SqlParameter("@user6", textRow["user6"]));
                            cmd.Parameters.Add(new SqlParameter("@user7", textRow["user7"]));
                            cmd.Parameters.Add(new SqlParameter("@user8", textRow["user8"]));
                            cmd.Parameters.Add(new SqlParameter("@user9", textRow["user9"]));
                            cmd.Parameters.Add(new SqlParameter("@user10", textRow["user10"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // Receives the id that AddWireNoText reports for the new text record.
                            SqlParameter outputObjectIDParam2 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(outputObjectIDParam2);
                            outputObjectIDParam2.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Example: if the procedure reports 1203, the method returns 1203;
                            // update and delete paths never assign newid.
                            newid = Convert.ToInt32(outputObjectIDParam2.Value);
                            #endregion
                            break;
                        case 0:
                            #region update
                            // Same 27 columns and project id as the add branch, with the row id
                            // appended as @textid.
                            cmd.CommandText = "UpdateWireNoText";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", textRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@ismanual", textRow["ismanual"]));
                            cmd.Parameters.Add(new SqlParameter("@tag", textRow["tag"]));
                            cmd.Parameters.Add(new SqlParameter("@branchlabel", textRow["branchlabel"]));
                            cmd.Parameters.Add(new SqlParameter("@installationid", textRow["installationid"]));
                            cmd.Parameters.Add(new SqlParameter("@locationid", textRow["locationid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", textRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@handle", textRow["handle"]));
                            cmd.Parameters.Add(new SqlParameter("@handle2", textRow["handle2"]));
                            cmd.Parameters.Add(new SqlParameter("@logicallineid", textRow["logicallineid"]));
                            cmd.Parameters.Add(new SqlParameter("@lineuse", textRow["lineuse"]));
                            cmd.Parameters.Add(new SqlParameter("@gauge", textRow["gauge"]));
                            cmd.Parameters.Add(new SqlParameter("@color", textRow["color"]));
                            cmd.Parameters.Add(new SqlParameter("@type", textRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@voltage", textRow["voltage"]));
                            cmd.Parameters.Add(new SqlParameter("@linecurrent", textRow["linecurrent"]));
                            cmd.Parameters.Add(new SqlParameter("@partnumber", textRow["partnumber"]));
                            cmd.Parameters.Add(new SqlParameter("@user1", textRow["user1"]));
                            cmd.Parameters.Add(new SqlParameter("@user2", textRow["user2"]));
                            cmd.Parameters.Add(new SqlParameter("@user3", textRow["user3"]));
                            cmd.Parameters.Add(new SqlParameter("@user4", textRow["user4"]));
                            cmd.Parameters.Add(new SqlParameter("@user5", textRow["user5"]));
                            cmd.Parameters.Add(new SqlParameter("@user6", textRow["user6"]));
                            cmd.Parameters.Add(new SqlParameter("@user7", textRow["user7"]));
                            cmd.Parameters.Add(new SqlParameter("@user8", textRow["user8"]));
                            cmd.Parameters.Add(new SqlParameter("@user9", textRow["user9"]));
                            cmd.Parameters.Add(new SqlParameter("@user10", textRow["user10"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column selects the record; the update branch returns 0
                            // regardless of how many rows the procedure changes, since
                            // ExecuteNonQuery's count is discarded.
                            cmd.Parameters.Add(new SqlParameter("@textid", textRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                        case -1:
                            #region delete
                            // Delete passes only the id as @textid.
                            cmd.CommandText = "DeleteWireNoText";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@textid", textRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                    }
                    // Clears the reconnect request on success so the loop exits through the
                    // return.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // CheckConn decides whether this exception is treated as a lost connection
                    // worth reopening for.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    continue;
                }
            } while (reConnFlag == true);
            // After an exception that does not lead to a retry, the caller receives 0 and no
            // exception.
            return newid;
        }

        /// <summary>
        /// 保存项目变更
        /// </summary>
        /// <param name="revRow"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int SaveRevProject(DataRow revRow, int actionId)
        {
            // Logs the numeric action code once before the retry loop starts.
            ErrorLog.OutDB("SaveRevProject", "actionId=" + Convert.ToString(actionId), true);
            int newid = 0;
            bool reConnFlag = false;
            do
            {
                try
                {
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // Codes 1, 0 and -1 select AddRevProject, UpdateRevProject and
                    // DeleteRevProject; any other code returns 0 without executing.
                    switch (actionId)
                    {
                        case 1:
                            #region
                            // Twelve row columns are sent, including the date columns checkeddate,
                            // datecreated and datecompleted; DBNull values reach the procedure as
                            // NULL.
                            cmd.CommandText = "AddRevProject";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@revno", revRow["revno"]));
                            cmd.Parameters.Add(new SqlParameter("@username", revRow["username"]));
                            cmd.Parameters.Add(new SqlParameter("@checkedby", revRow["checkedby"]));
                            cmd.Parameters.Add(new SqlParameter("@checkeddate", revRow["checkeddate"]));
                            cmd.Parameters.Add(new SqlParameter("@datecreated", revRow["datecreated"]));
                            cmd.Parameters.Add(new SqlParameter("@datecompleted", revRow["datecompleted"]));
                            cmd.Parameters.Add(new SqlParameter("@shortdesc", revRow["shortdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@longdesc", revRow["longdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@removeflag", revRow["removeflag"]));
                            cmd.Parameters.Add(new SqlParameter("@revfile", revRow["revfile"]));
                            cmd.Parameters.Add(new SqlParameter("@iscurrent", revRow["iscurrent"]));
                            // Unlike most save methods here, projectid is read from the row, while
                            // the connection is still opened with m_projectId, so the two can
                            // differ if the row carries another project id.
                            cmd.Parameters.Add(new SqlParameter("@projectid", revRow["projectid"]));

                            // Output parameter for the id reported by AddRevProject.
                            SqlParameter outputObjectIDParam2 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(outputObjectIDParam2);
                            outputObjectIDParam2.Direction = System.Data.ParameterDirection.Output;

                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Example: a reported @newid of 7 is returned as 7; a NULL output
                            // throws InvalidCastException out of the method.
                            newid = Convert.ToInt32(outputObjectIDParam2.Value);
                            #endregion
                            break;
                        case 0:
                            #region
                            // Update repeats the add columns, again with projectid from the row,
                            // and adds the key below.
                            cmd.CommandText = "UpdateRevProject";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@revno", revRow["revno"]));
                            cmd.Parameters.Add(new SqlParameter("@username", revRow["username"]));
                            cmd.Parameters.Add(new SqlParameter("@checkedby", revRow["checkedby"]));
                            cmd.Parameters.Add(new SqlParameter("@checkeddate", revRow["checkeddate"]));
                            cmd.Parameters.Add(new SqlParameter("@datecreated", revRow["datecreated"]));
                            cmd.Parameters.Add(new SqlParameter("@datecompleted", revRow["datecompleted"]));
                            cmd.Parameters.Add(new SqlParameter("@shortdesc", revRow["shortdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@longdesc", revRow["longdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@removeflag", revRow["removeflag"]));
                            cmd.Parameters.Add(new SqlParameter("@revfile", revRow["revfile"]));
                            cmd.Parameters.Add(new SqlParameter("@iscurrent", revRow["iscurrent"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", revRow["projectid"]));
                            // The row id is sent as @revprojectid; both update and delete use this
                            // name for the key.
                            cmd.Parameters.Add(new SqlParameter("@revprojectid", revRow["id"]));

                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                        case -1:
                            #region
                            // Delete only needs the id column to be present in revRow.
                            cmd.CommandText = "DeleteRevProject";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@revprojectid", revRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                    }
                    // Reset before returning on success.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // On an accepted exception the next pass reopens the connection before
                    // rebuilding the command.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    continue;
                }
            } while (reConnFlag == true);
            // Only reached after a SqlException that ends the loop; returns 0.
            return newid;
        }
        /// <summary>
        /// 保存变更图纸
        /// </summary>
        /// <param name="revRow"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int SaveRevPage(DataRow revRow, int actionId)
        {
            // Logs the call once with its action code.
            ErrorLog.OutDB("SaveRevPage", "actionId=" + Convert.ToString(actionId), true);
            int newid = 0;
            bool reConnFlag = false;
            do
            {
                try
                {
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // The integer code picks add (1), update (0) or delete (-1); others do nothing
                    // and return 0.
                    switch (actionId)
                    {
                        case 1:
                            #region
                            // Sends twelve row columns, among them pageid and oldpageid as two
                            // separate values.
                            cmd.CommandText = "AddRevPage";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@revno", revRow["revno"]));
                            cmd.Parameters.Add(new SqlParameter("@username", revRow["username"]));
                            cmd.Parameters.Add(new SqlParameter("@datecreated", revRow["datecreated"]));
                            cmd.Parameters.Add(new SqlParameter("@datemodified", revRow["datemodified"]));
                            cmd.Parameters.Add(new SqlParameter("@shortdesc", revRow["shortdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@longdesc", revRow["longdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@modifytype", revRow["modifytype"]));
                            cmd.Parameters.Add(new SqlParameter("@prjrevno", revRow["prjrevno"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", revRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@oldpageid", revRow["oldpageid"]));
                            cmd.Parameters.Add(new SqlParameter("@removeflag", revRow["removeflag"]));
                            // projectid is taken from the row here as well, while OpenConnection
                            // uses m_projectId.
                            cmd.Parameters.Add(new SqlParameter("@projectid", revRow["projectid"]));
                            // Holds the id that AddRevPage reports after execution.
                            SqlParameter outputObjectIDParam2 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(outputObjectIDParam2);
                            outputObjectIDParam2.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Example: @newid 58 from the procedure becomes the return value 58.
                            newid = Convert.ToInt32(outputObjectIDParam2.Value);
                            #endregion
                            break;
                        case 0:
                            #region
                            // Update sends the add columns again plus the row id as @revpageid.
                            cmd.CommandText = "UpdateRevPage";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@revno", revRow["revno"]));
                            cmd.Parameters.Add(new SqlParameter("@username", revRow["username"]));
                            cmd.Parameters.Add(new SqlParameter("@datecreated", revRow["datecreated"]));
                            cmd.Parameters.Add(new SqlParameter("@datemodified", revRow["datemodified"]));
                            cmd.Parameters.Add(new SqlParameter("@shortdesc", revRow["shortdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@longdesc", revRow["longdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@modifytype", revRow["modifytype"]));
                            cmd.Parameters.Add(new SqlParameter("@prjrevno", revRow["prjrevno"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", revRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@oldpageid", revRow["oldpageid"]));
                            cmd.Parameters.Add(new SqlParameter("@removeflag", revRow["removeflag"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", revRow["projectid"]));
                            // The id column selects which record UpdateRevPage changes; the method
                            // returns 0 for this branch.
                            cmd.Parameters.Add(new SqlParameter("@revpageid", revRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                        case -1:
                            #region
                            // Delete sends only the id, as @revpageid.
                            cmd.CommandText = "DeleteRevPage";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@revpageid", revRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                    }
                    // Clears the reconnect request on the success path.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // If CheckConn accepts the exception, the whole switch runs again on a
                    // reopened connection.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    continue;
                }
            } while (reConnFlag == true);
            // After an exception that ends the loop, the method returns 0.
            return newid;
        }
        /// <summary>
        /// 保存图块信息
        /// </summary>
        /// <param name="blkinfoRow"></param>
        /// <param name="at"></param>
        /// <returns></returns>
        public int SaveBlkInfo(DataRow blkinfoRow, ActionType at)
        {
            // Uses the enum's ToString, so a declared member logs by name such as atAdd, and an
            // undeclared numeric value logs as its number.
            ErrorLog.OutDB("SaveBlkInfo", "actionId=" + at.ToString(), true);
            int newid = 0;
            bool reConnFlag = false;
            do
            {
                try
                {
                    if (reConnFlag || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // The ActionType value replaces the integer codes of the other methods; a
                    // value other than atAdd, atUpdate or atDelete matches no case and returns 0.
                    switch (at)
                    {
                        case ActionType.atAdd:
                            #region 
                            // Sends blkname, blkdesc, type, blksymxml, datemodify and
                            // drawingfileid from the row plus m_projectId.
                            cmd.CommandText = "AddBlkInfo";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@blkname", blkinfoRow["blkname"]));
                            cmd.Parameters.Add(new SqlParameter("@blkdesc", blkinfoRow["blkdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@type", blkinfoRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@blksymxml", blkinfoRow["blksymxml"]));
                            cmd.Parameters.Add(new SqlParameter("@datemodify", blkinfoRow["datemodify"]));
                            cmd.Parameters.Add(new SqlParameter("@drawingfileid", blkinfoRow["drawingfileid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                            // Output parameter for the id reported by AddBlkInfo.
                            SqlParameter outputObjectIDParam2 = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(outputObjectIDParam2);
                            outputObjectIDParam2.Direction = System.Data.ParameterDirection.Output;

                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Example: at = atAdd and a reported id of 91 make the method return
                            // 91.
                            newid = Convert.ToInt32(outputObjectIDParam2.Value);
                            #endregion
                            break;
                        case ActionType.atUpdate:
                            #region
                            // Same six row columns and project id as the add branch, with the row
                            // id appended as @blkinfoid.
                            cmd.CommandText = "UpdateBlkInfo";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@blkname", blkinfoRow["blkname"]));
                            cmd.Parameters.Add(new SqlParameter("@blkdesc", blkinfoRow["blkdesc"]));
                            cmd.Parameters.Add(new SqlParameter("@type", blkinfoRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@blksymxml", blkinfoRow["blksymxml"]));
                            cmd.Parameters.Add(new SqlParameter("@datemodify", blkinfoRow["datemodify"]));
                            cmd.Parameters.Add(new SqlParameter("@drawingfileid", blkinfoRow["drawingfileid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The id column identifies the record to change; this branch returns
                            // 0.
                            cmd.Parameters.Add(new SqlParameter("@blkinfoid", blkinfoRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                        case ActionType.atDelete:
                            #region
                            // Delete reads only the id column and sends it as @blkinfoid.
                            cmd.CommandText = "DeleteBlkInfo";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@blkinfoid", blkinfoRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            #endregion
                            break;
                    }
                    // Clears the reconnect request on success before returning.
                    reConnFlag = false;
                    return newid;
                }
                catch (SqlException ex)
                {
                    // A connection failure accepted by CheckConn makes the loop reopen and rebuild
                    // the command for the same action.
                    if (CheckConn(ex))//假如服务器连接超时，则驱动重新连接
                    {
                        reConnFlag = true;
                    }
                    continue;
                }
            } while (reConnFlag == true);
            // Only reached when an exception stops the loop; the result is then 0.
            return newid;
        }

        #endregion

    }
}
