/*
 * Writes ECAD project data to SQL Server through one shared command object, mostly by calling
 * stored procedures scoped to the current project id. Every method reuses the same cmd: it clears
 * the parameter list, sets CommandText and CommandType, then executes, so calls on one instance
 * must not overlap and each call leaves cmd holding its own settings. The Save…Table methods take
 * a DataTable plus an actionId (1 add, 0 update, -1 delete) and send one procedure call per row.
 * On add they write the returned new id back into the row's id column. Several methods repeat the
 * whole batch on a reopened connection when CheckConn accepts the SqlException, while the
 * single-call methods log the error through ErrorLog.ShowError and carry on.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BRISATIX.ECAD.DAL
{
	public partial class SqlServerProject : ProjectDb, IDBProject
	{
        /// <summary>
        /// 刪除設備
        /// </summary>
        /// <param name="checkuserflag">0:执行检查；1:执行删除</param>
        /// <param name="deviceid">設備編號</param>
        public bool TempDeleteDevice(int checkuserflag, int deviceid)
        {
            // Only SqlException is caught. The caller gets false both when the procedure reports 0
            // and when the call fails, so the two cases cannot be told apart from the result.
            try
            {
                // Clearing the list first matters because cmd is shared. Without it, parameters
                // left from the previous call would still be attached and sent to this procedure.
                cmd.Parameters.Clear();
                cmd.CommandText = "TempDeleteDevice";
                cmd.Parameters.Add(new SqlParameter("@checkuserflag", checkuserflag));
                cmd.Parameters.Add(new SqlParameter("@deviceid", deviceid));
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                // The ReturnValue parameter receives the procedure's RETURN code. ExecuteNonQuery
                // fills it only after the call, which is why it is read afterwards.
                SqlParameter prmA = new SqlParameter("ReturnValue", SqlDbType.Int, 2, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null);
                cmd.Parameters.Add(prmA);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();

                // The result is compared as text: a return code of 0 gives false, and any other
                // code (for example 1 or 5) gives true. Per the parameter doc, checkuserflag picks
                // whether the procedure only checks or also deletes.
                if (cmd.Parameters["ReturnValue"].Value.ToString() == "0")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
                return false;
            }
        }

		/**
		 * @brief deletet Entity On Page. return -1 if error, otherwise return record number
		 * @param 图面ID DB_Page.PageID
		 * @param 图面EntityHandle */
        public int TempDeleteEntityOnpage(int pageid, string handle, out int objType)
        {
            // objType is set before the try so the out parameter has a value on every path. After
            // a SqlException the caller sees objType -1 together with a -1 result.
            objType = -1;
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "TempDeleteEntityOnpage";
                cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                cmd.Parameters.Add(new SqlParameter("@handle", handle));
                // @objType is an output parameter filled by the procedure and read back only after
                // execution.
                SqlParameter prmA = new SqlParameter("@objType", SqlDbType.Int, 4, ParameterDirection.Output, false, 0, 0, string.Empty, DataRowVersion.Default, null);
                cmd.Parameters.Add(prmA);
                SqlParameter prmB = new SqlParameter("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null);
                cmd.Parameters.Add(prmB);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                // Both values are read from the parameters after ExecuteNonQuery. For example, a
                // return code of 1 with @objType 3 makes the method return 1 and set objType to 3.
                // Only SqlException is caught, so a conversion error here reaches the caller.
                objType = Convert.ToInt32(prmA.Value);
                return Convert.ToInt32(prmB.Value);
            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
                return -1;
            }
        }

        /// <summary>
        /// Passes two mode strings and a page id to the DBInitRefreshDeviceID procedure together
        /// with the current project id. Nothing is returned and a SqlException is only logged, so
        /// callers cannot tell whether the procedure ran.
        /// </summary>
        public void DBInitRefreshDeviceID(string pmode, string targetmode, int pageid)
        {
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "DBInitRefreshDeviceID";
                cmd.Parameters.Add(new SqlParameter("@pmode", pmode));
                cmd.Parameters.Add(new SqlParameter("@targetmode", targetmode));
                cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
            }
        }
     
        /// <summary>
        /// 用于delete device 时
        /// </summary>
        public void DeleteDevicePartNoByBomFlag(string bomflag)
        {
            try
            {
                cmd.Parameters.Clear();
                // Sends a single bomflag value plus the project id to DeleteDevicePartNoByBomFlag.
                // Errors are logged and not rethrown.
                cmd.CommandText = "DeleteDevicePartNoByBomFlag";
                cmd.Parameters.Add(new SqlParameter("@bomflag", bomflag));
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
            }
        }

        /// <summary>
        /// Same shape as DeleteDevicePartNoByBomFlag, but passes bomflags as one string parameter
        /// to a separate procedure. How that string is read is up to the procedure.
        /// </summary>
        public void DeleteDevicePartNoByBomFlags(string bomflags)
        {
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "DeleteDevicePartNoByBomFlags";
                cmd.Parameters.Add(new SqlParameter("@bomflags", bomflags));
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
            }
        }

        /// <summary>
        /// 比运行SaveConnection速度更快，但是不会创建sysPairCable
        /// </summary>
        public void AddTerminalJumper(string jumper,int cp1id,int cp2id)
        {
            try
            {
                cmd.Parameters.Clear();
                // The jumper text is sent as @name along with the two ids cp1id and cp2id. The
                // method returns nothing and only logs a SqlException.
                cmd.CommandText = "AddTerminalJumper";
                cmd.Parameters.Add(new SqlParameter("@name", jumper));
                cmd.Parameters.Add(new SqlParameter("@cp1id", cp1id));
                cmd.Parameters.Add(new SqlParameter("@cp2id", cp2id));
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
            }
        }

        /// <summary>
        /// Stamps the project row's ModifyTime with the database server's clock via getdate(), not
        /// the client's. The statement text is built by appending m_projectId and is run by
        /// ExecuteSQL.
        /// </summary>
        public void UpdateProjectTime()
        {
            ExecuteSQL("update project set ModifyTime = getdate() where id=" + m_projectId);
        }

        /// <summary>
        /// Works like UpdateProjectTime but sets ConnectionBuildTime on the same project row.
        /// </summary>
        public void UpdateConnectionBuildTime()
        {
            ExecuteSQL("update project set ConnectionBuildTime = getdate() where id=" + m_projectId);
        }

        /// <summary>
        /// 刪除連接聯線
        /// </summary>
        public void DeleteBranchByParentDeviceID(int parentdeviceid)
        {
            // flag drives a retry loop. It starts false and is set true only when CheckConn
            // accepts the SqlException; then the loop repeats and forces OpenConnection before
            // trying again.
            bool flag = false;
            do
            {
                try
                {
                    // The connection is opened when it is found closed, or when the previous pass
                    // asked for a retry.
                    if (flag || (_Conn.State == ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;

                    // Runs the procedure through a text EXECUTE statement with a named parameter
                    // rather than CommandType.StoredProcedure, so CommandType must be Text here.
                    cmd.CommandText = "EXECUTE DeleteBranchByPDevID @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    cmd.ExecuteNonQuery();

                    // Reset after a successful run, so a pass that followed a retry ends the loop.
                    flag = false;
                }
                catch (SqlException ex)
                {
                    // A SqlException that CheckConn does not accept is swallowed. flag stays
                    // false, the loop exits and the caller gets no error.
                    if (CheckConn(ex))
                    {
                        flag = true;
                    }
                }
            } while (flag);
        }

        /// <summary>
        /// 保存Page属性数据到数据表DB_Page
        /// </summary>
        /// <param name="Page">添加一份Page表格</param>
        /// <param name="actionId">-1-删除；0-修改；1-新增</param>
        public void SavePageTable(DataTable Page, int actionId)
        {
			// Logs the call with its actionId through ErrorLog.OutDB before any database work.
			ErrorLog.OutDB("SavePageTable", "actionId=" + actionId, true);
            bool flag = false;
            do 
            {
                try
                {
                    // Opens the connection when it is closed or when the previous pass ended in a
                    // retryable SqlException. A retry runs the selected action again from the
                    // first row, so rows already sent before the failure are sent again.
                    if (flag || (_Conn.State == ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }

                    switch (actionId)
                    {
                        // Add makes one AddPage call per row. Every column read below must exist
                        // in the table, since a missing column throws an ArgumentException that
                        // the SqlException handler does not catch.
                        case 1:
                            //添加数据表
                            cmd.CommandText = "AddPage";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in Page.Rows)
                            {
                                // CommandText and CommandType are set again on every row, so each
                                // call in this loop runs AddPage as a stored procedure.
                                cmd.CommandText = "AddPage";
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@name", aRow["name"]));
                                cmd.Parameters.Add(new SqlParameter("@insid", aRow["installationid"]));
                                cmd.Parameters.Add(new SqlParameter("@locid", aRow["locationid"]));
                                cmd.Parameters.Add(new SqlParameter("@documentid", aRow["documentid"]));
                                cmd.Parameters.Add(new SqlParameter("@pageMode", aRow["pageMode"]));
                                cmd.Parameters.Add(new SqlParameter("@filename", aRow["filename"]));
                                cmd.Parameters.Add(new SqlParameter("@datecreated", aRow["datecreated"]));
                                cmd.Parameters.Add(new SqlParameter("@pageFormatid", aRow["pageFormatid"]));
                                cmd.Parameters.Add(new SqlParameter("@titleblock", aRow["titleblock"]));
                                cmd.Parameters.Add(new SqlParameter("@scale", aRow["scale"]));
                                cmd.Parameters.Add(new SqlParameter("@username", aRow["username"]));
                                cmd.Parameters.Add(new SqlParameter("@state", aRow["state"]));
                                cmd.Parameters.Add(new SqlParameter("@datemodify", aRow["datemodify"]));
                                cmd.Parameters.Add(new SqlParameter("@drawingfileid", aRow["drawingfileid"]));
                                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                // @newid is an output parameter whose value is read after
                                // execution as the id of the inserted page.
                                SqlParameter prmA = new SqlParameter("@newid", SqlDbType.Int);
                                cmd.Parameters.Add(prmA);
                                prmA.Direction = ParameterDirection.Output;
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.ExecuteNonQuery();
                                // The new id is written back into the row as text, so the same
                                // DataTable can later be passed with actionId 0 or -1, which read
                                // aRow["id"]. For example, if AddPage returns 42, the row's id
                                // becomes 42.
                                aRow["id"] = prmA.Value.ToString();
                            }
                            break;
                        // Update sends the same column set as add, plus the row's id as @pageid.
                        // No output parameter is read.
                        case 0:
                            //修改数据表
                            cmd.CommandText = "UpdatePage";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in Page.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@name", aRow["name"]));
                                cmd.Parameters.Add(new SqlParameter("@insid", aRow["installationid"]));
                                cmd.Parameters.Add(new SqlParameter("@locid", aRow["locationid"]));
                                cmd.Parameters.Add(new SqlParameter("@documentid", aRow["documentid"]));
                                cmd.Parameters.Add(new SqlParameter("@pageMode", aRow["pageMode"]));
                                cmd.Parameters.Add(new SqlParameter("@filename", aRow["filename"]));
                                cmd.Parameters.Add(new SqlParameter("@datecreated", aRow["datecreated"]));
                                cmd.Parameters.Add(new SqlParameter("@pageFormatid", aRow["pageFormatid"]));
                                cmd.Parameters.Add(new SqlParameter("@titleblock", aRow["titleblock"]));
                                cmd.Parameters.Add(new SqlParameter("@scale", aRow["scale"]));
                                cmd.Parameters.Add(new SqlParameter("@username", aRow["username"]));
                                cmd.Parameters.Add(new SqlParameter("@state", aRow["state"]));
                                cmd.Parameters.Add(new SqlParameter("@datemodify", aRow["datemodify"]));
                                cmd.Parameters.Add(new SqlParameter("@drawingfileid", aRow["drawingfileid"]));
                                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                cmd.Parameters.Add(new SqlParameter("@pageid", aRow["id"]));
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        // Delete needs only the id column; each row id is sent as @pageid to
                        // DeletePage.
                        case -1:
                            cmd.CommandText = "DeletePage";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in Page.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@pageid", aRow["id"]));
                                // For delete, CommandType is set once before the loop; each pass
                                // only swaps the parameters.
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        // Any actionId other than 1, 0 or -1 sends nothing and ends the loop
                        // normally.
                        default:
                            break;
                    }
                    flag = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        flag = true;
                    }
                }
            } while (flag);
        }

        /// <summary>
        /// 保存设备的自定义属性数据到数据表Description，并回传id
        /// </summary>
        /// <param name="Description">添加一份Description表格</param>
        /// <param name="actionId">-1-删除；0-修改；1-新增</param>
        public void SaveDescriptionTable(DataTable Description, int actionId)
        {
			// Logs the call with its actionId, like the other Save…Table methods.
			ErrorLog.OutDB("SaveDescriptionTable","actionId=" + actionId, true);
            bool flag = false;
            do 
            {
                try
                {
                    if (flag || (_Conn.State == ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        // Add makes one AddDescription call per row using name, description,
                        // lanno, type, ownerid and serialno. The id returned in @newid is written
                        // back into the row.
                        case 1:
                            //添加数据表
                            cmd.CommandText = "AddDescription";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in Description.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@name", aRow["name"]));
                                cmd.Parameters.Add(new SqlParameter("@description", aRow["description"]));
                                cmd.Parameters.Add(new SqlParameter("@lanno", aRow["lanno"]));
                                cmd.Parameters.Add(new SqlParameter("@type", aRow["type"]));
                                cmd.Parameters.Add(new SqlParameter("@ownerid", aRow["ownerid"]));
                                cmd.Parameters.Add(new SqlParameter("@serialno", aRow["serialno"]));
                                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                SqlParameter prmA = new SqlParameter("@newid", SqlDbType.Int);
                                cmd.Parameters.Add(prmA);
                                prmA.Direction = ParameterDirection.Output;
                                cmd.ExecuteNonQuery();
                                aRow["id"] = prmA.Value.ToString();
                            }
                            break;
                        // Update sends the same columns plus the row's id as @descriptionid to
                        // UpdateDescription.
                        case 0:
                            //修改数据表
                            cmd.CommandText = "UpdateDescription";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in Description.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@name", aRow["name"]));
                                cmd.Parameters.Add(new SqlParameter("@description", aRow["description"]));
                                cmd.Parameters.Add(new SqlParameter("@lanno", aRow["lanno"]));
                                cmd.Parameters.Add(new SqlParameter("@type", aRow["type"]));
                                cmd.Parameters.Add(new SqlParameter("@ownerId", aRow["ownerid"]));
                                cmd.Parameters.Add(new SqlParameter("@serialno", aRow["serialno"]));
                                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                cmd.Parameters.Add(new SqlParameter("@descriptionid", aRow["id"]));
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        // Delete passes each row's id to DeleteDescription as @descriptionid;
                        // other columns are not read.
                        case -1:
                            //删除数据表
                            cmd.CommandText = "DeleteDescription";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in Description.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@descriptionid", aRow["id"]));
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        default:
                            break;
                    }
                    // Reached only when the chosen action finished without a SqlException, so the
                    // do-while ends.
                    flag = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        flag = true;
                    }
                }
            } while (flag);
        }

        /// <summary>
        /// 保存PendingCommand属性数据到数据表PendingCommand
        /// </summary>
        /// <param name="PendingCommand">添加一份PendingCommand表格</param>
        /// <param name="actionId">-1-删除；0-修改；1-新增</param>
		public void SavePendingCommandTable(DataTable PendingCommand, int actionId)
		{
			// Logs the call, then uses the same reopen-and-retry loop as SavePageTable, where a
			// retry repeats the whole action from the first row.
			ErrorLog.OutDB("SavePendingCommandTable", "actionId=" + actionId, true);
            bool flag = false;
            do 
	        {
		        try
		        {
			        if (flag || (_Conn.State == ConnectionState.Closed))
			        {
				        OpenConnection(m_projectId);
			        }
        	
			        switch (actionId)
			        {
				        // Add sends each row's name, para1, para2, frompageid and topageid to
				        // AddPendingCommand. The generated id comes back in @newid and is stored
				        // in aRow["id"].
				        case 1:
					        //添加数据表
					        cmd.CommandText = "AddPendingCommand";
					        cmd.CommandType = CommandType.StoredProcedure;
					        foreach (DataRow aRow in PendingCommand.Rows)
					        {
						        cmd.Parameters.Clear();
						        cmd.Parameters.Add(new SqlParameter("@name", aRow["name"]));
						        cmd.Parameters.Add(new SqlParameter("@para1", aRow["para1"]));
						        cmd.Parameters.Add(new SqlParameter("@para2", aRow["para2"]));
						        cmd.Parameters.Add(new SqlParameter("@frompageid", aRow["frompageid"]));
						        cmd.Parameters.Add(new SqlParameter("@topageid", aRow["topageid"]));
						        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
						        SqlParameter prmA = new SqlParameter("@newid", SqlDbType.Int);
						        cmd.Parameters.Add(prmA);
						        prmA.Direction = ParameterDirection.Output;
						        cmd.ExecuteNonQuery();
						        aRow["id"] = prmA.Value.ToString();
					        }
					        break;
				        // Update sends the row's id as @cmdid alongside the same values used for
				        // add.
				        case 0:
					        //修改数据表
					        cmd.CommandText = "UpdatePendingCommand";
					        cmd.CommandType = CommandType.StoredProcedure;
					        foreach (DataRow aRow in PendingCommand.Rows)
					        {
						        cmd.Parameters.Clear();
						        cmd.Parameters.Add(new SqlParameter("@name", aRow["name"]));
						        cmd.Parameters.Add(new SqlParameter("@para1", aRow["para1"]));
						        cmd.Parameters.Add(new SqlParameter("@para2", aRow["para2"]));
						        cmd.Parameters.Add(new SqlParameter("@frompageid", aRow["frompageid"]));
						        cmd.Parameters.Add(new SqlParameter("@topageid", aRow["topageid"]));
						        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
						        cmd.Parameters.Add(new SqlParameter("@cmdid", aRow["id"]));
						        cmd.ExecuteNonQuery();
					        }
					        break;
				        // Delete passes only the row id, again as @cmdid.
				        case -1:
					        //删除数据表
					        cmd.CommandText = "DeletePendingCommand";
					        cmd.CommandType = CommandType.StoredProcedure;
					        foreach (DataRow aRow in PendingCommand.Rows)
					        {
						        cmd.Parameters.Clear();
						        cmd.Parameters.Add(new SqlParameter("@cmdid", aRow["id"]));
						        cmd.ExecuteNonQuery();
					        }
					        break;
				        default:
					        break;
			        }
			        flag = false;
		        }
		        catch (SqlException ex)
		        {
			        // A SqlException that CheckConn rejects is swallowed here, and the method
			        // returns as if it succeeded.
			        if (CheckConn(ex))
			        {
				        flag = true;
			        }
		        }
	        } while (flag);
		}

        /// <summary>
        /// 保存设备的自定义属性数据到数据表Description
        /// </summary>
        /// <param name="Description">添加一份Description表格</param>
        public void SaveDescriptionTable1(DataTable Description, string type, int ownerId)
        {
            // Only rows whose RowState is Added are visited here. The view reads row states
            // without resetting them, so calling again with the same table before AcceptChanges
            // sends the same rows again. There is no try block or retry loop, and the connection
            // is not opened here.
            DataView aDV = new DataView(Description, string.Empty, string.Empty, DataViewRowState.Added);
            // Values are bound through @name and @description, while the fixed parts (type,
            // ownerId, serialno, project_id) are appended as text. Each added row produces two
            // inserts and one update.
            string strInsert = "insert into Description(name,[description],type,ownerId,serialno,project_id) values ";
            string strValue = " ";

            cmd.CommandType = CommandType.Text;
            //添加预设计属性数据表
            int newid = 0;
            foreach (DataRowView aRow in aDV)
            {
                //插入模板表
                cmd.Parameters.Clear();
                // The first insert is a project-level entry: name is the prefix type +
                // ".Description.", description holds the row's name, type is 'Project', ownerId is
                // 0 and serialno is 1.
                cmd.Parameters.Add(new SqlParameter("@name", type + ".Description."));
                cmd.Parameters.Add(new SqlParameter("@description", aRow["name"].ToString()));
                strValue = "(@name,@description,'Project',0,1," + m_projectId + ")";
                cmd.CommandText = strInsert + strValue;
                cmd.ExecuteNonQuery();

                // @@identity returns the last identity value produced on this connection, which is
                // taken as the id of the row just inserted.
                cmd.CommandText = "select @@identity";
                newid = Convert.ToInt32(cmd.ExecuteScalar());

                // The prefix name is completed with that id. For example, type "Motor" and new id
                // 120 give the name "Motor.Description.120".
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new SqlParameter("@name", type.ToString() + ".Description." + newid.ToString()));
                cmd.CommandText = "Update Description set name=@name where id=" + newid.ToString();
                cmd.ExecuteNonQuery();

                // The second insert stores the row's value for the owner: name is the row's name,
                // description is the row's value column, type is 'Page', ownerId is the ownerId
                // argument and serialno is 0.
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new SqlParameter("@name", aRow["name"].ToString()));
                cmd.Parameters.Add(new SqlParameter("@description", aRow["value"].ToString()));
                strValue = "(@name,@description,'Page'," + ownerId.ToString() + ",0," + m_projectId + ")";
                cmd.CommandText = strInsert + strValue;
                cmd.ExecuteNonQuery();
            }

            //删除预设计属性数据表
            DataView aDV1 = new DataView(Description, string.Empty, string.Empty, DataViewRowState.Deleted);
            // Deleted rows come through a second view over DataViewRowState.Deleted. For deleted
            // rows, the DataRowView exposes original values, which is why aRow["name"] can still
            // be read.
            foreach (DataRowView aRow in aDV1)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new SqlParameter("@name", aRow["name"].ToString()));
                cmd.Parameters.Add(new SqlParameter("@type", type.ToString()));
                // Removes the project-level entries whose description equals the deleted row's
                // name, whatever their name prefix.
                strValue = "Delete from Description where type='Project' and [description]=@name";
                cmd.CommandText = strValue;
                cmd.ExecuteNonQuery();

                // Then removes entries matching the type argument, the row's name and the ownerId
                // argument. @name and @type are still bound from the previous statement.
                strValue = "Delete from Description where (type=@type) and (name=@name) and (ownerId=" + ownerId.ToString() + ")";
                cmd.CommandText = strValue;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 保存PardList属性数据到数据表DB_PartNumber
        /// </summary>
        /// <param name="DevicePartNo">添加一份BOM表格</param>
        /// <param name="actionId">-1-删除；0-修改；1-新增</param>
        public void SaveDevicePartNoTable(DataTable DevicePartNo, int actionId)
        {
			// Logs the call and runs the same reopen-and-retry loop used by the other Save…Table
			// methods.
			ErrorLog.OutDB("SaveDevicePartNoTable", "actionId=" + actionId, true);
            bool flag = false;
            do 
	        {
		        try
		        {
			        if (flag || (_Conn.State == ConnectionState.Closed))
			        {
				        OpenConnection(m_projectId);
			        }
			        switch (actionId)
			        {
				        // Add sends each row's deviceid, partNumber (as @partNo), quantity,
				        // mainpartnoflag and balloon to AddDevicePartNumber. The new id is written
				        // back to aRow["id"].
				        case 1:
                            //添加数据表
					        cmd.CommandText = "AddDevicePartNumber";
					        cmd.CommandType = CommandType.StoredProcedure;
					        foreach (DataRow aRow in DevicePartNo.Rows)
					        {
						        cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@deviceid", aRow["deviceid"]));
                                cmd.Parameters.Add(new SqlParameter("@partNo", aRow["partNumber"]));
                                cmd.Parameters.Add(new SqlParameter("@quantity", aRow["quantity"]));
                                cmd.Parameters.Add(new SqlParameter("@mainpartnoflag", aRow["mainpartnoflag"]));
								// @saveflag comes from the saveflag field, not from the row, so
								// every row in the batch gets the value the field holds at call
								// time.
								cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
						        cmd.Parameters.Add(new SqlParameter("@balloon", aRow["balloon"]));
						        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
						        SqlParameter prmA = new SqlParameter("@newid", SqlDbType.Int);
						        cmd.Parameters.Add(prmA);
						        prmA.Direction = ParameterDirection.Output;
						        cmd.ExecuteNonQuery();
						        aRow["id"] = prmA.Value.ToString();
					        }
					        break;
				        // Update sends the same values plus the row id as @devicepartnoid.
				        case 0:
					        //修改数据表
					        cmd.CommandText = "UpdateDevicePartNumber";
					        cmd.CommandType = CommandType.StoredProcedure;
					        foreach (DataRow aRow in DevicePartNo.Rows)
					        {
						        cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@deviceid", aRow["deviceid"]));
                                cmd.Parameters.Add(new SqlParameter("@partNo", aRow["partNumber"]));
                                cmd.Parameters.Add(new SqlParameter("@quantity", aRow["quantity"]));
                                cmd.Parameters.Add(new SqlParameter("@mainpartnoflag", aRow["mainpartnoflag"]));
								cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
						        cmd.Parameters.Add(new SqlParameter("@balloon", aRow["balloon"]));
						        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
						        cmd.Parameters.Add(new SqlParameter("@devicepartnoid", aRow["id"]));
						        cmd.ExecuteNonQuery();
					        }
					        break;
				        // Delete sends the row id under @devicepartnumberid, a different name from
				        // the one used for update. Each name has to match the procedure it is sent
				        // to.
				        case -1:
					        //删除数据表
					        cmd.CommandText = "DeleteDevicePartNumber";
					        cmd.CommandType = CommandType.StoredProcedure;
					        foreach (DataRow aRow in DevicePartNo.Rows)
					        {
						        cmd.Parameters.Clear();
						        cmd.Parameters.Add(new SqlParameter("@devicepartnumberid", aRow["id"]));
						        cmd.ExecuteNonQuery();
					        }
					        break;
				        default:
					        break;
			        }
			        flag = false;
		        }
		        catch (SqlException ex)
		        {
			        if (CheckConn(ex))
			        {
				        flag = true;
			        }
		        }
	        } while (flag);
        }

        /// <summary>
        /// 保存LogicalLine属性数据到数据表DB_LogicalLine
        /// </summary>
        /// <param name="LogicalLine">添加一份LogicalLine表格</param>
        /// <param name="actionId">-1-删除；0-修改；1-新增</param>
        public void SaveLogicalLineTable(DataTable LogicalLine, int actionId)
        {
			// Logs the call, then uses the shared retry loop. Add and update read different column
			// sets, so the DataTable must carry the columns for the action passed.
			ErrorLog.OutDB("SaveLogicalLineTable", "actionId=" + actionId, true);
            bool flag = false;
            do 
            {
                try
                {
                    if (flag || (_Conn.State == ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }

                    switch (actionId)
                    {
                        // Add sends the coordinates x1, y1, x2 and y2, the page, potential, branch
                        // and cable ids, and the drawing attributes to AddLogicalLine. The id from
                        // @newid is written back into the row.
                        case 1:
                            //添加数据表
                            cmd.CommandText = "AddLogicalLine";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in LogicalLine.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@x1", aRow["x1"]));
                                cmd.Parameters.Add(new SqlParameter("@y1", aRow["y1"]));
                                cmd.Parameters.Add(new SqlParameter("@x2", aRow["x2"]));
                                cmd.Parameters.Add(new SqlParameter("@y2", aRow["y2"]));
                                cmd.Parameters.Add(new SqlParameter("@pageid", aRow["pageid"]));
                                cmd.Parameters.Add(new SqlParameter("@potentialid", aRow["potentialid"]));
                                cmd.Parameters.Add(new SqlParameter("@branchid", aRow["branchid"]));
                                cmd.Parameters.Add(new SqlParameter("@cableid", aRow["cableid"]));
                                cmd.Parameters.Add(new SqlParameter("@drawingmode", aRow["drawingmode"]));
                                cmd.Parameters.Add(new SqlParameter("@style", aRow["style"]));
                                cmd.Parameters.Add(new SqlParameter("@color", aRow["color"]));
                                cmd.Parameters.Add(new SqlParameter("@handle", aRow["handle"]));
								// saveflag is taken from the field, so it is the same for all rows
								// and for both the add and update paths.
								cmd.Parameters.Add(new SqlParameter("@saveflag",saveflag));
                                cmd.Parameters.Add(new SqlParameter("@bias", aRow["bias"]));
                                cmd.Parameters.Add(new SqlParameter("@layer", aRow["layer"]));
                                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                SqlParameter prmA = new SqlParameter("@newid", SqlDbType.Int);
                                cmd.Parameters.Add(prmA);
                                prmA.Direction = ParameterDirection.Output;
                                cmd.ExecuteNonQuery();
                                aRow["id"] = prmA.Value.ToString();
                            }
                            break;
                        // Update sends cp1id and cp2id, which add does not, and leaves out
                        // potentialid and branchid, which add sends. The row id goes as
                        // @logicallineid.
                        case 0:
                            //修改数据表
                            cmd.CommandText = "UpdateLogicalLine";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in LogicalLine.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@cp1id", aRow["cp1id"]));
                                cmd.Parameters.Add(new SqlParameter("@cp2id", aRow["cp2id"]));
                                cmd.Parameters.Add(new SqlParameter("@x1", aRow["x1"]));
                                cmd.Parameters.Add(new SqlParameter("@y1", aRow["y1"]));
                                cmd.Parameters.Add(new SqlParameter("@x2", aRow["x2"]));
                                cmd.Parameters.Add(new SqlParameter("@y2", aRow["y2"]));
                                cmd.Parameters.Add(new SqlParameter("@pageid", aRow["pageid"]));
                                cmd.Parameters.Add(new SqlParameter("@cableid", aRow["cableid"]));
                                cmd.Parameters.Add(new SqlParameter("@drawingmode", aRow["drawingmode"]));
                                cmd.Parameters.Add(new SqlParameter("@style", aRow["style"]));
                                cmd.Parameters.Add(new SqlParameter("@color", aRow["color"]));
                                cmd.Parameters.Add(new SqlParameter("@handle", aRow["handle"]));
								cmd.Parameters.Add(new SqlParameter("@saveflag",saveflag));
                                cmd.Parameters.Add(new SqlParameter("@bias", aRow["bias"]));
                                cmd.Parameters.Add(new SqlParameter("@layer", aRow["layer"]));
                                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                cmd.Parameters.Add(new SqlParameter("@logicallineid", aRow["id"]));
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        // Delete needs only the row id, passed as @logicallineid to
                        // DeleteLogicalLine.
                        case -1:
                            //删除数据表
                            cmd.CommandText = "DeleteLogicalLine";
                            cmd.CommandType = CommandType.StoredProcedure;
                            foreach (DataRow aRow in LogicalLine.Rows)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SqlParameter("@logicallineid", aRow["id"]));
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        default:
                            break;
                    }
                    // Reached only after the chosen action ran to the end, which ends the loop.
                    flag = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        flag = true;
                    }
                }
            } while (flag);
        }
	}
}
