/*
 * Writes single rows of an electrical project back to SQL Server through stored procedures, with
 * one method per table: devices, parent devices, descriptions, pending commands, page formats,
 * symbols and branches. Each save method takes a DataRow and an action code (1 add, 0 update, -1
 * delete), copies the row's columns into the parameters of the shared command cmd, and runs it on
 * the shared connection _Conn for m_projectId. Adds return the ID reported through @newid, and
 * other paths return 0. On a SqlException, CheckConn decides whether the connection is reopened
 * and the action rebuilt and rerun.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Bentley.Electrical.Data;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        #region 对元件表操作

        /// <summary>
        /// 增加、修改、删除元件
        /// </summary>
        public int SaveDevice(DataRow deviceRow, int actionId)
        {
            // Logs the method name and action code before any database work, so every call leaves
            // a record even when the action code matches no case.
            ErrorLog.OutDB("SaveDevice", "actionId=" + actionId, true);
            // Stays 0 unless the add branch reads @newid, so updates, deletes, unknown action
            // codes and failed attempts all return 0.
            int id = 0;
            // Set to true only in the catch block. It does two jobs: it forces a reopen on the
            // next pass and it keeps the loop running. It starts false so that the first pass
            // reuses an already open connection.
            bool refreshConn = false;
            // Each pass is one full attempt: open if needed, rebuild the parameters, execute. A
            // pass either returns from inside the try or ends in the catch, where CheckConn
            // decides whether another pass follows. There is no attempt counter, so passes go on
            // for as long as CheckConn keeps returning true.
            do
            {
                try
                {
                    // After a failed pass the connection is reopened even if its State still reads
                    // Open. On the first pass only a Closed connection is opened, and any other
                    // state is left as it is.
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // Only 1, 0 and -1 have cases. Any other value skips the switch, runs no
                    // command and returns 0 through the success path.
                    switch (actionId)
                    {
                        case 1:
                            cmd.CommandText = "AddDevice";
                            // cmd is shared by every method in this file, so the previous call's
                            // parameters must be removed first, or they would be sent along with
                            // this call's.
                            cmd.Parameters.Clear();
                            // Each value comes from the DataRow column of that name, and DBNull
                            // values are passed as they are. A missing column makes the indexer
                            // throw ArgumentException, which is not a SqlException, so it leaves
                            // the method without a retry.
                            cmd.Parameters.Add(new SqlParameter("@name", deviceRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", deviceRow["parentdeviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@devicefamily", deviceRow["devicefamily"]));
                            cmd.Parameters.Add(new SqlParameter("@type", deviceRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@devinfoid", deviceRow["devinfoid"]));
                            // saveflag is a field of this object, not a row column, so every
                            // device added or updated carries the object's current flag value.
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@tag", deviceRow["tag"]));
                            // The project comes from the field m_projectId and not from the row,
                            // so the row is written into the project this object was opened for.
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // This output parameter is how AddDevice hands back the ID of the new
                            // row. Its direction is set before execution, which is all the command
                            // needs.
                            SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(outputIdParamAdd);
                            outputIdParamAdd.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            // The affected-row count returned here is not used. The output
                            // parameter holds its value only after this call completes.
                            cmd.ExecuteNonQuery();
                            // For example, if the procedure sets @newid to 57, the method returns
                            // 57. If @newid comes back as DBNull, the cast throws
                            // InvalidCastException, which the SqlException catch below does not
                            // handle.
                            id = (int)outputIdParamAdd.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdateDevice";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", deviceRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", deviceRow["parentdeviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@devicefamily", deviceRow["devicefamily"]));
                            cmd.Parameters.Add(new SqlParameter("@type", deviceRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@devinfoid", deviceRow["devinfoid"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@tag", deviceRow["tag"]));
                            // The update names its row through the DataRow's id column and
                            // otherwise sends the same fields as the add. The method returns 0.
                            cmd.Parameters.Add(new SqlParameter("@deviceid", deviceRow["id"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeleteDevice";
                            cmd.Parameters.Clear();
                            // Delete sends only the row ID, with no project ID or other column, so
                            // the row needs only its id column filled.
                            cmd.Parameters.Add(new SqlParameter("@deviceid", deviceRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    // Success path: returns the new ID for an add and 0 for every other action
                    // code.
                    return id;
                }
                catch (SqlException ex)
                {
                    // Reset first, so a failure that CheckConn rejects ends the loop even when an
                    // earlier pass had set the flag.
                    refreshConn = false;
                    // CheckConn receives the exception, and its boolean result decides what
                    // follows. True means reopen and rerun the whole action, and false means stop.
                    // Exceptions other than SqlException are not caught and reach the caller.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
            } while (refreshConn);
            // Reached only after the last attempt failed and CheckConn returned false. id is still
            // 0 here, because it is assigned only after a successful execute, which is followed
            // directly by a return. The caller cannot tell this 0 from a successful update or
            // delete.
            return id;
        }
        #endregion
        #region 对附属设备表操作

        /// <summary>
        /// 增加、修改、删除附属设备
        /// </summary>
        public int SaveParentDevice(DataRow parentdeviceRow, int actionId)
        {
            // Follows the same attempt, retry and return rules as SaveDevice, applied to the
            // parent device procedures.
            ErrorLog.OutDB("SaveParentDevice", "actionId=" + actionId, true);
            int id = 0;
            bool refreshConn = false;
            do
            {
                try
                {
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        // The add sends the row's installationid and locationid columns as @insid
                        // and @locid, together with ismanual, the shared saveflag and the current
                        // project.
                        case 1:
                            cmd.CommandText = "AddParentDevice";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", parentdeviceRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@ismanual", parentdeviceRow["ismanual"]));
                            cmd.Parameters.Add(new SqlParameter("@insid", parentdeviceRow["installationid"]));
                            cmd.Parameters.Add(new SqlParameter("@locid", parentdeviceRow["locationid"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(outputIdParamAdd);
                            outputIdParamAdd.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Returns the parent device ID written into @newid. As with devices, a
                            // DBNull value there makes the cast throw.
                            id = (int)outputIdParamAdd.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdateParentDevice";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", parentdeviceRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@ismanual", parentdeviceRow["ismanual"]));
                            cmd.Parameters.Add(new SqlParameter("@insid", parentdeviceRow["installationid"]));
                            cmd.Parameters.Add(new SqlParameter("@locid", parentdeviceRow["locationid"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row is identified by its id column, sent as @parentdeviceid. The
                            // other fields match the add.
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeleteParentDevice";
                            cmd.Parameters.Clear();
                            // Only the ID is sent, under the same parameter name the update uses.
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    return id;
                }
                catch (SqlException ex)
                {
                    refreshConn = false;
                    // A true result forces the next pass to reopen the connection before the
                    // parameters are rebuilt.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
            } while (refreshConn);
            // Reached only after a failure that CheckConn rejected, and always returns 0.
            return id;
        }
        #endregion
        #region 对描述表操作

        /// <summary>
        /// 增加、修改、删除描述
        /// </summary>
        public int SaveDescription(DataRow settingRow, int actionId)
        {
            // Same retry pattern as the other save methods. Here the row parameter is named
            // settingRow.
            ErrorLog.OutDB("SaveDescription", "actionId=" + actionId, true);
            int id = 0;
            bool refreshConn = false;
            do
            {
                try
                {
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case 1:
                            // Description rows send name, description, lanno, type, ownerid and
                            // serialno as they stand. Unlike device and symbol rows, they pass no
                            // saveflag.
                            cmd.CommandText = "AddDescription";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", settingRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@description", settingRow["description"]));
                            cmd.Parameters.Add(new SqlParameter("@lanno", settingRow["lanno"]));
                            cmd.Parameters.Add(new SqlParameter("@type", settingRow["type"]));
                            // The row column is read as ownerid and sent under the parameter name
                            // @ownerId.
                            cmd.Parameters.Add(new SqlParameter("@ownerId", settingRow["ownerid"]));
                            cmd.Parameters.Add(new SqlParameter("@serialno", settingRow["serialno"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(outputIdParamAdd);
                            outputIdParamAdd.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Returns the new description ID from @newid. A DBNull value makes the
                            // cast throw outside the catch.
                            id = (int)outputIdParamAdd.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdateDescription";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", settingRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@description", settingRow["description"]));
                            cmd.Parameters.Add(new SqlParameter("@lanno", settingRow["lanno"]));
                            cmd.Parameters.Add(new SqlParameter("@type", settingRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@ownerId", settingRow["ownerid"]));
                            cmd.Parameters.Add(new SqlParameter("@serialno", settingRow["serialno"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column goes out as @descriptionid, the same name the
                            // delete uses.
                            cmd.Parameters.Add(new SqlParameter("@descriptionid", settingRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeleteDescription";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@descriptionid", settingRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    return id;
                }
                catch (SqlException ex)
                {
                    refreshConn = false;
                    // True from CheckConn reruns the whole add, update or delete on a freshly
                    // opened connection.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
            } while (refreshConn);
            // Only reached when CheckConn rejected the failure, so 0 here means the action was not
            // applied.
            return id;
        }
        #endregion
        #region 对待命令表操作

        /// <summary>
        /// 增加、修改、删除待命令
        /// </summary>
        public int SavePendingCommand(DataRow settingRow, int actionId)
        {
            // Same retry pattern. The row parameter is again named settingRow, although it holds a
            // pending command.
            ErrorLog.OutDB("SavePendingCommand", "actionId=" + actionId, true);
            int id = 0;
            bool refreshConn = false;
            do
            {
                try
                {
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case 1:
                            // A pending command row sends name, para1, para2, frompageid and
                            // topageid. No saveflag is passed.
                            cmd.CommandText = "AddPendingCommand";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", settingRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@para1", settingRow["para1"]));
                            cmd.Parameters.Add(new SqlParameter("@para2", settingRow["para2"]));
                            cmd.Parameters.Add(new SqlParameter("@frompageid", settingRow["frompageid"]));
                            cmd.Parameters.Add(new SqlParameter("@topageid", settingRow["topageid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(outputIdParamAdd);
                            outputIdParamAdd.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Returns the ID the AddPendingCommand procedure reports through
                            // @newid.
                            id = (int)outputIdParamAdd.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdatePendingCommand";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", settingRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@para1", settingRow["para1"]));
                            cmd.Parameters.Add(new SqlParameter("@para2", settingRow["para2"]));
                            cmd.Parameters.Add(new SqlParameter("@frompageid", settingRow["frompageid"]));
                            cmd.Parameters.Add(new SqlParameter("@topageid", settingRow["topageid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column is sent as @cmdid, the name the delete also
                            // uses.
                            cmd.Parameters.Add(new SqlParameter("@cmdid", settingRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeletePendingCommand";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@cmdid", settingRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    return id;
                }
                catch (SqlException ex)
                {
                    refreshConn = false;
                    // True from CheckConn sends the loop into another full attempt.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
            } while (refreshConn);
            // Returned only after a failure CheckConn rejected, and always 0.
            return id;
        }
        #endregion

        #region 对电位表操作

        /// <summary>
        /// 获取下一个电位ID
        /// </summary>
        public int GetNextPotentialID()
        {
            // Logs an empty detail string, since this method has no action code.
            ErrorLog.OutDB("GetNextPotentialID", "", true);
            // Stays 0 unless the procedure reports an ID.
            int id = 0;

            // Unlike the save methods, there is no connection-state check and no retry loop. The
            // command runs on _Conn as it stands, and a single failure ends the call.
            try
            {
                // AddTempPotential receives only the project ID and reports a new ID through
                // @newid. No row data is sent.
                cmd.CommandText = "AddTempPotential";
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                cmd.Parameters.Add(outputIdParamAdd);
                outputIdParamAdd.Direction = ParameterDirection.Output;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                // For example, if the procedure sets @newid to 12, the method returns 12.
                id = (int)outputIdParamAdd.Value;
                return id;
            }
            catch (SqlException ex)
            {
                // CheckConn still sees the exception, but its result is ignored, so even a failure
                // it accepts leads to no reopen or rerun here.
                CheckConn(ex);
            }
            // Returned only after a SqlException, so 0 means no ID was obtained.
            return id;
        }

        /// <summary>
        /// 保存图纸格式
        /// </summary>
        public int SavePageFormat(DataRow pageFormatRow, int actionId)
        {
            // Same retry pattern as the other save methods, plus a cache clear after every pass.
            ErrorLog.OutDB("SavePageFormat", "actionId=" + actionId, true);
            int id = 0;
            bool refreshConn = false;
            do
            {
                try
                {
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case 1:
                            // Here the parameters are cleared before the command text is set.
                            // Neither step executes anything, so the order has no effect on the
                            // call.
                            cmd.Parameters.Clear();
                            cmd.CommandText = "AddPageFormat";
                            cmd.Parameters.Add(new SqlParameter("@name", pageFormatRow["name"]));
                            // The settings column is passed as it stands. Its content is not
                            // inspected here.
                            cmd.Parameters.Add(new SqlParameter("@settings", pageFormatRow["settings"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            var param = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(param);
                            param.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Returns the new page format ID reported through @newid.
                            id = (int)param.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdatePageFormat";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", pageFormatRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@settings", pageFormatRow["settings"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column goes out as @pageformatid, as in the delete.
                            cmd.Parameters.Add(new SqlParameter("@pageformatid", pageFormatRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeletePageFormat";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@pageformatid", pageFormatRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    return id;
                }
                catch (SqlException ex)
                {
                    refreshConn = false;
                    // True from CheckConn reruns the action. The finally block below still runs
                    // first.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
                finally
                {
                    // Runs at the end of every pass, whether it returned, failed or is about to
                    // retry. So the PageFormat cache of ElectricalDb is cleared once per pass,
                    // including when an uncaught exception leaves the method.
                    ElectricalDb.ClearCache(Bentley.Electrical.Data.Db.TableNames.PageFormat);
                }
            } while (refreshConn);

            // Reached only after a failure CheckConn rejected. The cache has already been cleared
            // for that last pass.
            return id;
        }

        /// <summary>
        /// 增加、修改、删除图形
        /// </summary>
        public int SaveSymbol(DataRow symbolRow, int actionId)
        {
            // Same retry pattern, for symbol rows.
            ErrorLog.OutDB("SaveSymbol", "actionId=" + actionId, true);
            int id = 0;
            bool refreshConn = false;
            do
            {
                try
                {
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        // The add sends the symbol's position and page fields, its drawing fields,
                        // the deviceid and fieldid it belongs to, the shared saveflag,
                        // balloongroup and the current project.
                        case 1:
                            cmd.CommandText = "AddSymbol";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", symbolRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@x", symbolRow["x"]));
                            cmd.Parameters.Add(new SqlParameter("@y", symbolRow["y"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", symbolRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@deviceid", symbolRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@fieldid", symbolRow["fieldid"]));
                            cmd.Parameters.Add(new SqlParameter("@pagecolumn", symbolRow["pagecolumn"]));
                            cmd.Parameters.Add(new SqlParameter("@zone", symbolRow["zone"]));
                            // The row column is line_no while the parameter is @lineno. The update
                            // uses the same pairing, so renaming either side affects both.
                            cmd.Parameters.Add(new SqlParameter("@lineno", symbolRow["line_no"]));
                            cmd.Parameters.Add(new SqlParameter("@drawingmode", symbolRow["drawingmode"]));
                            cmd.Parameters.Add(new SqlParameter("@subtype", symbolRow["subtype"]));
                            cmd.Parameters.Add(new SqlParameter("@corename", symbolRow["corename"]));
                            cmd.Parameters.Add(new SqlParameter("@type", symbolRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@handle", symbolRow["handle"]));
                            cmd.Parameters.Add(new SqlParameter("@terminalno", symbolRow["terminalno"]));
                            cmd.Parameters.Add(new SqlParameter("@scalex", symbolRow["scalex"]));
                            cmd.Parameters.Add(new SqlParameter("@scaley", symbolRow["scaley"]));
                            cmd.Parameters.Add(new SqlParameter("@mirror", symbolRow["mirror"]));
                            cmd.Parameters.Add(new SqlParameter("@angle", symbolRow["angle"]));
                            cmd.Parameters.Add(new SqlParameter("@blkinfoid", symbolRow["blkinfoid"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@balloongroup", symbolRow["balloongroup"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(outputIdParamAdd);
                            outputIdParamAdd.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Returns the new symbol ID from @newid. A DBNull value makes the cast
                            // throw outside the catch.
                            id = (int)outputIdParamAdd.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdateSymbol";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", symbolRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@x", symbolRow["x"]));
                            cmd.Parameters.Add(new SqlParameter("@y", symbolRow["y"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", symbolRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@deviceid", symbolRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@fieldid", symbolRow["fieldid"]));
                            cmd.Parameters.Add(new SqlParameter("@pagecolumn", symbolRow["pagecolumn"]));
                            cmd.Parameters.Add(new SqlParameter("@zone", symbolRow["zone"]));
                            cmd.Parameters.Add(new SqlParameter("@lineno", symbolRow["line_no"]));
                            cmd.Parameters.Add(new SqlParameter("@drawingmode", symbolRow["drawingmode"]));
                            cmd.Parameters.Add(new SqlParameter("@subtype", symbolRow["subtype"]));
                            cmd.Parameters.Add(new SqlParameter("@corename", symbolRow["corename"]));
                            cmd.Parameters.Add(new SqlParameter("@type", symbolRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@handle", symbolRow["handle"]));
                            cmd.Parameters.Add(new SqlParameter("@terminalno", symbolRow["terminalno"]));
                            cmd.Parameters.Add(new SqlParameter("@scalex", symbolRow["scalex"]));
                            cmd.Parameters.Add(new SqlParameter("@scaley", symbolRow["scaley"]));
                            cmd.Parameters.Add(new SqlParameter("@mirror", symbolRow["mirror"]));
                            cmd.Parameters.Add(new SqlParameter("@angle", symbolRow["angle"]));
                            cmd.Parameters.Add(new SqlParameter("@blkinfoid", symbolRow["blkinfoid"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@balloongroup", symbolRow["balloongroup"]));
                            // The row is identified by its id column as @symbolid. Every other
                            // parameter matches the add, so the update sends every field the add
                            // does.
                            cmd.Parameters.Add(new SqlParameter("@symbolid", symbolRow["id"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeleteSymbol";
                            cmd.Parameters.Clear();
                            // Delete needs only the row's id column.
                            cmd.Parameters.Add(new SqlParameter("@symbolid", symbolRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    return id;
                }
                catch (SqlException ex)
                {
                    refreshConn = false;
                    // True from CheckConn reopens the connection and rebuilds all symbol
                    // parameters on the next pass.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
            } while (refreshConn);
            // Returned only when the last failure was rejected, and always 0.
            return id;
        }
        #endregion

        #region 对分支表操作

        /// <summary>
        /// 增加、修改、删除分支
        /// </summary>
        public int SaveBranch(DataRow branchRow, int actionId)
        {
            // Same retry pattern, for branch rows.
            ErrorLog.OutDB("SaveBranch", "actionId=" + actionId, true);
            int id = 0;
            bool refreshConn = false;
            do
            {
                try
                {
                    if (refreshConn || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case 1:
                            // A branch row sends group_index (as @groupindex), potentialid, cp1id,
                            // cp2id, isforce and pageid, with the current project.
                            cmd.CommandText = "AddBranch";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@groupindex", branchRow["group_index"]));
                            cmd.Parameters.Add(new SqlParameter("@potentialid", branchRow["potentialid"]));
                            cmd.Parameters.Add(new SqlParameter("@cp1id", branchRow["cp1id"]));
                            cmd.Parameters.Add(new SqlParameter("@cp2id", branchRow["cp2id"]));
                            cmd.Parameters.Add(new SqlParameter("@isforce", branchRow["isforce"]));
                            // pageid is sent only on add. The update passes the other branch
                            // fields and the branch ID, but no page.
                            cmd.Parameters.Add(new SqlParameter("@pageid", branchRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            SqlParameter outputIdParamAdd = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(outputIdParamAdd);
                            outputIdParamAdd.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            id = (int)outputIdParamAdd.Value;
                            break;
                        case 0:
                            cmd.CommandText = "UpdateBranch";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@groupindex", branchRow["group_index"]));
                            cmd.Parameters.Add(new SqlParameter("@potentialid", branchRow["potentialid"]));
                            cmd.Parameters.Add(new SqlParameter("@cp1id", branchRow["cp1id"]));
                            cmd.Parameters.Add(new SqlParameter("@cp2id", branchRow["cp2id"]));
                            cmd.Parameters.Add(new SqlParameter("@isforce", branchRow["isforce"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The row's id column goes out as @branchid, the same name the delete
                            // uses.
                            cmd.Parameters.Add(new SqlParameter("@branchid", branchRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            cmd.CommandText = "DeleteBranch";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@branchid", branchRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    refreshConn = false;
                    return id;
                }
                catch (SqlException ex)
                {
                    refreshConn = false;
                    // True from CheckConn sends the loop into another full attempt on a reopened
                    // connection.
                    if (CheckConn(ex))
                    {
                        refreshConn = true;
                    }
                }
            } while (refreshConn);
            // Reached only after a failure CheckConn rejected, and always returns 0.
            return id;
        }

        #endregion
    }
}
