/*
 * Handles the SQL Server project store's description rows, clearing jobs and edit lists. It
 * replaces, renames or deletes the description rows owned by drawing sets, installations and
 * locations. It runs stored procedures that clear or copy page, symbol, project and device data,
 * fills a temporary link table before a wire-link update, and loads tables for edit lists. Most
 * methods share the class's connection _Conn and command cmd, so each call clears cmd's parameters
 * and replaces its text. Each database call sits in one retry loop: open the connection when
 * closed or when a retry is due, run the statements, and start over when CheckConn approves a
 * caught SqlException.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Data.SqlClient;


namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject:ProjectDb,IDBProject
    {
        #region Database Operation

        #region Save Description
        /// <summary>
        /// 插入项目说明表
        /// </summary>
        /// <param name="DrawingSetDesc"></param>
        public void SaveDrawingSetDesc(DataTable DrawingSetDesc)
        {
            // The log entry is written once per call, before the retry loop, so a retried attempt
            // adds no second entry.
            ErrorLog.OutDB("SaveDrawingSetDesc", string.Empty, true);    
            //打开数据库
            Boolean bol = false;
            // bol becomes true only after CheckConn accepts a SqlException; the whole body then
            // runs again from the top, so the delete and every insert are repeated in a new
            // transaction. A SqlException that CheckConn rejects is absorbed and the method
            // returns normally; any other exception leaves the method once the finally block has
            // run.
            do
            {
                try
                {
                    // A retry always calls OpenConnection, even if _Conn reports itself open; on a
                    // first attempt the connection is opened only when it is closed.
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }                   
                // cmd is shared by the whole class, so parameters left from an earlier call must
                // go before this statement runs.
                cmd.Parameters.Clear();

                // The transaction is placed on the shared cmd so the delete and the inserts run
                // inside it; EndDescriptionTransaction in the finally block takes it off again.
                cmd.Transaction = _Conn.BeginTransaction();
                cmd.CommandType = CommandType.Text;
                // The delete removes every DrawingSet description of the project, so the table
                // passed in must hold the complete set. An empty table leaves the project with no
                // drawing-set descriptions once the commit succeeds.
                cmd.CommandText = "delete from Description where type = 'DrawingSet' and project_id=" + m_projectId;

                cmd.ExecuteNonQuery();

                // Each row must have the columns ds, name, entry and serialno. ds, name and entry
                // go through ToString, so a DBNull cell is sent as an empty string, while serialno
                // is passed as the raw cell value.
                foreach (DataRow dr in DrawingSetDesc.Rows)
                {
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The drawing set is found by name within the project; if none matches,
                    // Rows[0] throws IndexOutOfRangeException, which is not a SqlException; the
                    // delete is then rolled back.
                    cmd.CommandText = "select id from DrawingSet where name = @ds and project_id=" + m_projectId;
                    cmd.Parameters.Add(new SqlParameter("@ds", dr["ds"].ToString()));
                    DataTable temp = new DataTable();
                    da.Fill(temp);
                    // When several drawing sets in the project share the name, only the first id
                    // returned is used.
                    int dsid = Convert.ToInt32(temp.Rows[0][0]);

                    cmd.Parameters.Clear();

                    // The owner id and project id are integers written into the text; the row's
                    // own name, entry and serial number go in as parameters.
                    cmd.CommandText = "insert into Description(name,description,type,ownerId,serialno,project_id) values(@name,@description,'DrawingSet',"
                        + dsid + ",@serialno," + m_projectId + ")";
                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"].ToString()));
                    cmd.Parameters.Add(new SqlParameter("@description", dr["entry"].ToString()));
                    cmd.Parameters.Add(new SqlParameter("@serialno", dr["serialno"]));
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();

                }
                // After Commit the transaction no longer has a connection, which is how
                // EndDescriptionTransaction tells a committed transaction from one it must roll
                // back.
                cmd.Transaction.Commit();
                bol = false;
            }
            catch (SqlException e)
            {
                // When CheckConn declines a retry, the finally block still rolls the transaction
                // back, and the exception is not rethrown.
                if (CheckConn(e))
                {
                    bol = true;
                }
            }
            finally
            {
                // This runs on success, on failure and before each retry, so a new attempt never
                // starts while the old transaction is still on cmd.
                EndDescriptionTransaction();
            }
        } while (bol);


     	}

        /// <summary>
        /// 删除指定项目说明
        /// </summary>
        /// <param name="dsId"></param>
        /// <param name="descrName"></param>
        public void DeleteDrawingSetDesc(string dsId, string descrName)
        {
            // Logged once per call, outside the retry loop.
            ErrorLog.OutDB("DeleteDrawingSetDesc", string.Empty, true);    
            //打开数据库
            Boolean bol = false;
            // Same retry loop as the save methods, but without a transaction: the single delete
            // either runs or fails as a whole.
            do
            {
                try
                {
                    // A retry reopens the connection even if _Conn reports it open.
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                // Clears parameters left on the shared cmd by the previous call.
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                // Only the description with this owner id and name is removed, limited to
                // DrawingSet rows of the current project; no match simply deletes nothing.
                cmd.CommandText = "delete from Description where type = 'DrawingSet' and ownerId=@ownerId and name = @name and project_id=" + m_projectId;
                // A null id or name is sent as an empty string, so the parameter always carries a
                // value.
                cmd.Parameters.Add(new SqlParameter("@ownerId", dsId ?? string.Empty));
                cmd.Parameters.Add(new SqlParameter("@name", descrName ?? string.Empty));

                // The affected row count is not checked, so a caller cannot tell from this method
                // whether a row was deleted.
                cmd.ExecuteNonQuery();
                bol = false;
            }
            catch (SqlException e)
            {
                // A rejected SqlException is absorbed and the method returns as if it had
                // succeeded.
                if (CheckConn(e))
                {
                    bol = true;
                }
            }
        } while (bol);

    	}

        /// <summary>
        /// 删除指定设备清单项目说明
        /// </summary>
        /// <param name="instId"></param>
        /// <param name="descrName"></param>
        public void DeleteInstallationDesc(string instId, string descrName)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("DeleteInstallationDesc", string.Empty, true);    
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                // Same pattern as the drawing-set delete, limited to Installation rows whose owner
                // is instId.
                cmd.CommandText = "delete from Description where type = 'Installation' and ownerId=@ownerId and name = @name and project_id=" + m_projectId;
                // Null arguments become empty strings, as in the other description deletes.
                cmd.Parameters.Add(new SqlParameter("@ownerId", instId ?? string.Empty));
                cmd.Parameters.Add(new SqlParameter("@name", descrName ?? string.Empty));

                cmd.ExecuteNonQuery();
                bol = false;
            }
            catch (SqlException e)
            {
                if (CheckConn(e))
                {
                    bol = true;
                }
            }
        } while (bol);
     	}

        /// <summary>
        /// 删除指定设备定位项目说明
        /// </summary>
        /// <param name="locId"></param>
        /// <param name="descrName"></param>
        public void DeleteLocationDesc(string locId, string descrName)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("DeleteLocationDesc", string.Empty, true);    
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                // Same pattern again, limited to Location rows whose owner is locId.
                cmd.CommandText = "delete from Description where type = 'Location' and ownerId=@ownerId and name = @name and project_id=" + m_projectId;
                // Null arguments become empty strings, as in the other description deletes.
                cmd.Parameters.Add(new SqlParameter("@ownerId", locId ?? string.Empty));
                cmd.Parameters.Add(new SqlParameter("@name", descrName ?? string.Empty));

                cmd.ExecuteNonQuery();
                bol = false;
            }
            catch (SqlException e)
            {
                if (CheckConn(e))
                {
                    bol = true;
                }
            }
        } while (bol);
   
     	}

        /// <summary>
        /// 修改指定项目说明名称
        /// </summary>
        /// <param name="dsId"></param>
        /// <param name="descrName"></param>
        /// <param name="newName"></param>
        public void UpdateDrawingSetDesc(string dsId, string descrName, string newName)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("UpdateDrawingSetDesc", string.Empty, true);

            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Only the name column changes; the description text and serial number of the
                    // matched row stay as they were. If no DrawingSet description under this owner
                    // has the old name, nothing is updated.
                    cmd.CommandText = "update Description set name=@newName where type = 'DrawingSet' and ownerId=@ownerId and name = @name and project_id=" + m_projectId;
                    // A null argument is sent as an empty string rather than leaving the parameter
                    // without a value.
                    cmd.Parameters.Add(new SqlParameter("@newName", newName ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@ownerId", dsId ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@name", descrName ?? string.Empty));

                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 修改指定设备清单项目说明
        /// </summary>
        /// <param name="instId"></param>
        /// <param name="descrName"></param>
        /// <param name="newName"></param>
        public void UpdateInstallationDesc(string instId, string descrName, string newName)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("UpdateInstallationDesc", string.Empty, true);

            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Renames an Installation description of owner instId, with the same matching
                    // and null handling as the drawing-set rename.
                    cmd.CommandText = "update Description set name=@newName where type = 'Installation' and ownerId=@ownerId and name = @name and project_id=" + m_projectId;
                    cmd.Parameters.Add(new SqlParameter("@newName", newName ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@ownerId", instId ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@name", descrName ?? string.Empty));

                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 修改指定设备定位项目说明
        /// </summary>
        /// <param name="locId"></param>
        /// <param name="descrName"></param>
        /// <param name="newName"></param>
        public void UpdateLocationDesc(string locId, string descrName, string newName)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("UpdateLocationDesc", string.Empty, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Renames a Location description of owner locId, with the same matching and
                    // null handling as the drawing-set rename.
                    cmd.CommandText = "update Description set name=@newName where type = 'Location' and ownerId=@ownerId and name = @name and project_id=" + m_projectId;
                    cmd.Parameters.Add(new SqlParameter("@newName", newName ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@ownerId", locId ?? string.Empty));
                    cmd.Parameters.Add(new SqlParameter("@name", descrName ?? string.Empty));

                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }


        /// <summary>
        /// 插入设备清单项目说明
        /// </summary>
        /// <param name="InstallationDesc"></param>
        public void SaveInstallationDesc(DataTable InstallationDesc)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("SaveInstallationDesc", string.Empty, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    // The delete and every insert share this transaction;
                    // EndDescriptionTransaction rolls it back unless the commit below is reached.
                    cmd.Transaction = _Conn.BeginTransaction();
                    cmd.CommandType = CommandType.Text;
                    // As with drawing sets, every Installation description of the project is
                    // replaced by the rows of the table, and a row naming an unknown installation
                    // throws, which rolls the delete back.
                    cmd.CommandText = "delete from Description where type = 'Installation' and project_id=" + m_projectId;
                    cmd.ExecuteNonQuery();

                    foreach (DataRow dr in InstallationDesc.Rows)
                    {
                        cmd.Parameters.Clear();

                        cmd.CommandType = CommandType.Text;
                        // The installation is found by name within the project; each row must
                        // provide that name in its ins column.
                        cmd.CommandText = "select id from Installation where name = @ins and project_id=" + m_projectId;
                        cmd.Parameters.Add(new SqlParameter("@ins", dr["ins"].ToString()));

                        DataTable temp = new DataTable();
                        da.Fill(temp);
                        // When several installations share the name, only the first id returned is
                        // used.
                        int insid = Convert.ToInt32(temp.Rows[0][0]);

                        cmd.Parameters.Clear();

                        // Writes the same columns as the drawing-set version, with type
                        // 'Installation' and the looked-up id as owner.
                        cmd.CommandText = "insert into Description(name,description,type,ownerId,serialno,project_id) values(@name,@description,'Installation',"
                            + insid + ",@serialno," + m_projectId + ")";
                        cmd.Parameters.Add(new SqlParameter("@name", dr["name"].ToString()));
                        cmd.Parameters.Add(new SqlParameter("@description", dr["entry"].ToString()));
                        cmd.Parameters.Add(new SqlParameter("@serialno", dr["serialno"]));
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    // Commit is reached only after every row has been inserted; one failing row
                    // discards the whole replacement, including the delete.
                    cmd.Transaction.Commit();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
                finally
                {
                    // Runs on every path, so the shared cmd never keeps this transaction after the
                    // call.
                    EndDescriptionTransaction();
                }
            } while (bol);

        }


        /// <summary>
        /// 插入设备定位项目说明
        /// </summary>
        /// <param name="LocationDesc"></param>
        public void SaveLocationDesc(DataTable LocationDesc)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("SaveLocationDesc", string.Empty, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    // The delete and every insert share this transaction;
                    // EndDescriptionTransaction rolls it back unless the commit below is reached.
                    cmd.Transaction = _Conn.BeginTransaction();
                    cmd.CommandType = CommandType.Text;
                    // Locations are looked up by installation id and name, since the same location
                    // name can appear under different installations; an unmatched row throws, which
                    // rolls the delete back.
                    cmd.CommandText = "delete from Description where type = 'Location' and project_id=" + m_projectId;

                    cmd.ExecuteNonQuery();

                    foreach (DataRow dr in LocationDesc.Rows)
                    {
                        cmd.Parameters.Clear();

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = "select id from Location where installation_id = @insid and name = @loc and project_id=" + m_projectId;
                        // insid is passed as the raw cell value, so each row must carry the
                        // installation id itself, not its name as in SaveInstallationDesc,
                        // together with the location name in loc.
                        cmd.Parameters.Add(new SqlParameter("@insid", dr["insid"]));
                        cmd.Parameters.Add(new SqlParameter("@loc", dr["loc"].ToString()));

                        DataTable temp = new DataTable();
                        da.Fill(temp);
                        // When several locations match, only the first id returned is used.
                        int locid = Convert.ToInt32(temp.Rows[0][0]);

                        cmd.Parameters.Clear();

                        // Writes the same columns as the other two save methods, with type
                        // 'Location' and the location id as owner.
                        cmd.CommandText = "insert into Description(name,description,type,ownerId,serialno,project_id) values(@name,@description"
                            + ",'Location'," + locid + ",@serialno," + m_projectId + ")";
                        cmd.Parameters.Add(new SqlParameter("@name", dr["name"].ToString()));
                        cmd.Parameters.Add(new SqlParameter("@description", dr["entry"].ToString()));
                        cmd.Parameters.Add(new SqlParameter("@serialno", dr["serialno"]));
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    // Committed only after every row has been inserted; one failing row discards
                    // the whole replacement, including the delete.
                    cmd.Transaction.Commit();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
                finally
                {
                    // Runs on every path, so the shared cmd never keeps this transaction after the
                    // call.
                    EndDescriptionTransaction();
                }
            } while (bol);
        }
        #endregion

        /// <summary>
        /// 清除图元
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearPage(int pageid)
        {
            // The page id is written into the log entry, once per call.
            ErrorLog.OutDB("ClearPage", "pageid=" + pageid, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    // All clearing is done by the Clear_Page procedure; this method only supplies
                    // the page and the current project.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "Clear_Page";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 复制图元使用情况
        /// </summary>
        /// <param name="fromPageId"></param>
        /// <param name="toPageId"></param>
        public void CopyPageUse(int fromPageId, int toPageId)
        {
            // Only the destination page is written to the log.
            ErrorLog.OutDB("CopyPageUse", "toPageId=" + toPageId, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Copy_Page_Use receives both page ids and the current project; the copy
                    // happens entirely inside the procedure.
                    cmd.CommandText = "Copy_Page_Use";
                    cmd.Parameters.Add(new SqlParameter("@fromid", fromPageId));
                    cmd.Parameters.Add(new SqlParameter("@toid", toPageId));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 清除图形信息
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearUndoInfoSql(int pageid, bool bClearSymFamliyDef, System.Collections.Generic.List<string> sqls)
        {
            // Appends the same procedure calls that ClearUndoInfo makes, in the same order,
            // without running them, so the caller can execute them in its own batch. The integers
            // are placed positionally, page before project: pageid 7 in project 3 gives "exec
            // Clear_UndoInfo 7,3", then "exec Clear_PartNumber 3".
            sqls.Add(string.Format("exec Clear_UndoInfo {0},{1}", pageid, m_projectId));
            // Clear_BlkInfo is added only when the symbol family definitions are to be cleared
            // too; it takes just the project id.
            if (bClearSymFamliyDef)
            {
                sqls.Add(string.Format("exec Clear_BlkInfo {0}", m_projectId));
            }
            // Clear_PartNumber is added whatever the flag is, always last.
            sqls.Add(string.Format("exec Clear_PartNumber {0}", m_projectId));
        }

        /// <summary>
        /// 清除图形信息
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearUndoInfo(int pageid, bool bClearSymFamliyDef)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("ClearUndoInfo", "pageid=" + pageid, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    // The procedures run one after another without a transaction, so a retry after
                    // a failure in a later call runs the earlier ones again.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "Clear_UndoInfo";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    // The block-info clear is optional and sits between the undo clear and the
                    // part-number clear.
                    if (bClearSymFamliyDef)
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "Clear_BlkInfo";
                        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                        cmd.ExecuteNonQuery();
                    }
                    // Parameters must be cleared before the last call, because Clear_BlkInfo or
                    // Clear_UndoInfo left theirs on cmd.
                    cmd.Parameters.Clear();
                    cmd.CommandText = "Clear_PartNumber";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);

    	}
        public void ClearUndoInfo2(int pageid,bool isopen)
        {
             // Logged once per call, before the retry loop.
             ErrorLog.OutDB("ClearUndoInfo2", "pageid=" + pageid, true);
             // The flag is turned into 0 or 1 because the procedure receives it as an integer
             // parameter.
             int iOpen =0;
             if(isopen)
             {
                 iOpen=1;
             }
             else
             {
                 iOpen=0;
             }            
                //打开数据库
                Boolean bol = false;
                do
                {
                    try
                    {
                        if (bol || _Conn.State == ConnectionState.Closed)
                        {
                            OpenConnection(m_projectId);
                        }
                        cmd.Parameters.Clear();
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Unlike ClearUndoInfo, this runs the single ClearUndoInfo2 procedure,
                        // passing page, project and the open flag.
                        cmd.CommandText = "ClearUndoInfo2";
                        cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                        cmd.Parameters.Add(new SqlParameter("@isopen", iOpen));
                        cmd.ExecuteNonQuery();
                        bol = false;
                    }
                    catch (SqlException e)
                    {
                        if (CheckConn(e))
                        {
                            bol = true;
                        }
                    }
                } while (bol);
            
		}

        /// <summary>
        /// 清除符号模板专用
        /// </summary>
        /// <param name="symbolid"></param>
        public void ClearSymbolRelated(int symbolid)
        {
            // Logged with the symbol id, once per call.
            ErrorLog.OutDB("ClearSymbolRelated", "symbolid=" + symbolid, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // ClearSymbolRelated receives the symbol and the current project; the clearing
                    // itself is done in the procedure.
                    cmd.CommandText = "ClearSymbolRelated";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
      
		}

        /// <summary>
        /// 清除符号模板专用-反面接点不能清除
        /// </summary>
        /// <param name="symbolid"></param>
        public void ClearUnSymbolRelated(int symbolid)
        {
            // Logged with the symbol id, once per call.
            ErrorLog.OutDB("ClearUnSymbolRelated", "symbolid=" + symbolid, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Same call shape as ClearSymbolRelated but runs the ClearUnSymbolRelated
                    // procedure.
                    cmd.CommandText = "ClearUnSymbolRelated";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 清除项目
        /// </summary>
        /// <param name="projectid"></param>
        public void ClearProject(int projectid)
        {
            // Logged with the project id passed in, once per call.
            ErrorLog.OutDB("ClearProject", "projectid=" + projectid, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        // Opens the connection for the project given as the argument, not for
                        // m_projectId like the other methods.
                        OpenConnection(projectid);
                    }
                    // A disposed clone carries the long timeout, so the shared cmd keeps its own
                    // timeout for later calls. CommandTimeout is in seconds, so 1200 allows twenty
                    // minutes.
                    using (SqlCommand cmd = this.cmd.Clone())
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "Clear_Project";
                        // 增加超时
                        cmd.CommandTimeout = 1200;
                        // The procedure clears the project given as the argument, which need not
                        // be the current m_projectId.
                        cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                        cmd.ExecuteNonQuery();
                    }
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
   
        }


        /// <summary>
        /// 清除页面存盘标记
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearPageSaveTagSql(int pageid, System.Collections.Generic.List<string> sqls)
        {
            // Appends, without running, the same call ClearPageSaveTag makes; pageid 7 in project
            // 3 gives "exec ClearPageSaveTag 7,3".
            sqls.Add(string.Format("exec ClearPageSaveTag {0},{1}", pageid, m_projectId));
        }

        /// <summary>
        /// 清除页面存盘标记
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearPageSaveTag(int pageid)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("ClearPageSaveTag", "pageid=" + pageid, true);
            //打开数据库
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Passes page and current project to ClearPageSaveTag; the Sql variant above
                    // produces the same call as text.
                    cmd.CommandText = "ClearPageSaveTag";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }


        /// <summary>
        /// 清除未存盘信息
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearPageUnSaved(int pageid)
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("ClearPageUnSaved", "pageid=" + pageid, true);
           
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Here the project parameter is added before the page; the parameters are
                    // matched by name, so the order does not change the call.
                    cmd.CommandText = "ClearPageUnSaved";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));

                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);

        }

        /// <summary>
        /// 分解未分配的器件
        /// </summary>
        /// <param name="olddevid"></param>
        /// <param name="newdevid"></param>
        /// <param name="symbolid"></param>
        public void TransferInfoForSymbol(int olddevid, int newdevid, int symbolid)
        {
            // Logged without the ids, once per call.
            ErrorLog.OutDB("TransferInfoForSymbol", string.Empty, true);            
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Unlike the other procedures here, TransferDevInfoForSymbol gets no project
                    // id, only the old device, new device and symbol ids.
                    cmd.CommandText = "TransferDevInfoForSymbol";
                    cmd.Parameters.Add(new SqlParameter("@olddevid", olddevid));
                    cmd.Parameters.Add(new SqlParameter("@newdevid", newdevid));
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 清除器件库存的设备ID
        /// </summary>
        public void ClearUnusedParentDevice()
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("ClearUnusedParentDevice", string.Empty, true);
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Runs for the whole current project, taking no other argument.
                    cmd.CommandText = "ClearUnusedParentDevice";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 清除器件库存的指定设备ID
        /// </summary>
        /// <param name="nParentDeviceID"></param>
        public void ClearSpecifiedParentDevice(int nParentDeviceID)
        {
            // The device id is not included in the log entry.
            ErrorLog.OutDB("ClearSpecifiedParentDevice", string.Empty, true);
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Passes the current project and the one parent device id to the procedure.
                    cmd.CommandText = "ClearSpecifiedParentDevice";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", nParentDeviceID));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);
        }

        /// <summary>
        /// 清除未使用的设备清单和设备定位
        /// </summary>
        public void ClearUnusedInsLoc()
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("ClearUnusedInsLoc", string.Empty, true);
            Boolean bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Runs for the whole current project, taking no other argument.
                    cmd.CommandText = "ClearUnusedInsLoc";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();
                    bol = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);

        }

        /// <summary>
        /// 更新强制连线
        /// </summary>
        /// <param name="doc"></param>
        public void UpdateForceWireLinkUsage(XmlNode doc)
        {
            // doc must not be null, since its OuterXml is read for the log before anything else.
            ErrorLog.OutDB("UpdateForceWireLinkUsage", doc.OuterXml, true);
            Boolean bol = false;
            do
            {
                // Each attempt builds its own command on _Conn, so the shared cmd and its
                // parameters are left untouched.
                SqlCommand cmd = new SqlCommand();
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = _Conn;
                    // The temp-table setup, every insert and the final procedure all run in this
                    // one transaction.
                    cmd.Transaction = _Conn.BeginTransaction();
                    // A # table belongs to the connection's session, so it can survive from an
                    // earlier call on the same connection; this asks tempdb whether it already
                    // exists.
                    cmd.CommandText = "select * from tempdb.dbo.sysobjects where id=object_id(N'tempdb..#UpdateSymbolPageLink') and type='U'";
                    // An existing table is emptied so rows from an earlier call cannot mix with
                    // this one; otherwise it is created.
                    if (cmd.ExecuteScalar() != null)
                    {
                        cmd.CommandText = "delete from #UpdateSymbolPageLink";
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        cmd.CommandText = "create table #UpdateSymbolPageLink(symid int,type nvarchar(50),groupname nvarchar(50))";
                        cmd.ExecuteNonQuery();
                    }

                    // A path starting with // searches the whole document that owns doc, not only
                    // the nodes below doc. Every WireLink under a Pair is stored with type '0' and
                    // the Pair's Index as group name.
                    foreach (XmlNode pair in doc.SelectNodes("//Pair"))
                    {
                        // Each Pair, Star or multi-reference node needs an Index attribute, and
                        // each WireLink an ID attribute; a missing one throws a
                        // NullReferenceException, which is not a SqlException.
                        string groupid = pair.Attributes["Index"].Value;
                        foreach (XmlNode link in pair.SelectNodes("WireLink"))
                        {
                            cmd.Parameters.Clear();
                            cmd.CommandText = "insert into #UpdateSymbolPageLink(symid,type,groupname) values(@symid,'0',@groupname)";
                            cmd.Parameters.Add(new SqlParameter("@symid", link.Attributes["ID"].Value));
                            cmd.Parameters.Add(new SqlParameter("@groupname", groupid));
                            cmd.ExecuteNonQuery();
                        }
                    }
                    foreach (XmlNode star in doc.SelectNodes("//Star"))
                    {
                        string groupid = star.Attributes["Index"].Value;
                        foreach (XmlNode link in star.SelectNodes("WireLink"))
                        {
                            cmd.Parameters.Clear();
                            // A Star link is stored as type '2' when its Primary attribute equals
                            // TRUE in any letter case and as '3' otherwise. For example, a
                            // WireLink with ID 12 and Primary "true" under a Star with Index 5
                            // gives the row (12, '2', '5').
                            cmd.CommandText = "insert into #UpdateSymbolPageLink(symid,type,groupname) values(@symid,'" + (string.Compare(link.Attributes["Primary"].Value, "TRUE", StringComparison.OrdinalIgnoreCase) == 0 ? "2" : "3") + "',@groupname)";
                            cmd.Parameters.Add(new SqlParameter("@symid", link.Attributes["ID"].Value));
                            cmd.Parameters.Add(new SqlParameter("@groupname", groupid));
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // MultiRefer nodes and Single nodes whose type attribute is Multi-Reference
                    // are both treated as multi-reference groups, stored as type '4'.
                    foreach (XmlNode multi in doc.SelectNodes("//*[name()='MultiRefer' or (name()='Single' and @type='Multi-Reference')]"))
                    {
                        string groupid = multi.Attributes["Index"].Value;
                        foreach (XmlNode link in multi.SelectNodes("WireLink"))
                        {
                            cmd.Parameters.Clear();
                            cmd.CommandText = "insert into #UpdateSymbolPageLink(symid,type,groupname) values(@symid,'4',@groupname)";
                            cmd.Parameters.Add(new SqlParameter("@symid", link.Attributes["ID"].Value));
                            cmd.Parameters.Add(new SqlParameter("@groupname", groupid));
                            cmd.ExecuteNonQuery();
                        }
                    }

                    //更新
                    cmd.Parameters.Clear();
                    // The procedure runs on the same connection and in the same transaction as the
                    // inserts, which are the only way this method hands it the collected links.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "UpdateForceWireLink";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.ExecuteNonQuery();

                    // Commit is reached only after the procedure succeeded, so a failure anywhere
                    // leaves none of the inserts or updates in place.
                    cmd.Transaction.Commit();
                    bol = false;
                }
                catch (SqlException e)
                {
                    // The transaction is rolled back before CheckConn is consulted, so a retry
                    // starts with a fresh transaction and a fresh command.
                    if (cmd.Transaction != null)
                    {
                        cmd.Transaction.Rollback();
                    }
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);

        }
        #endregion

        #region private function
        /// <summary>
        /// Rolls back the description rewrite's transaction unless it was committed, and takes it
        /// off the shared command.
        /// </summary>
        private void EndDescriptionTransaction()
        {
            // Called from the finally blocks of the three save methods, after a commit as well as
            // after a failure.
            if (cmd.Transaction != null)
            {
                // A committed or already rolled-back transaction has no connection, so only an
                // unfinished one is rolled back here.
                if (cmd.Transaction.Connection != null)
                {
                    cmd.Transaction.Rollback();
                }
                // Taking the transaction off cmd matters because later calls reuse cmd without a
                // transaction of their own.
                cmd.Transaction = null;
            }
        }

        /// <summary>
        /// 文本属性列表
        /// </summary>
        /// <returns></returns>

        public System.Data.DataTable GetEditSymbolText()
        {
            // Logged once per call, before the retry loop.
            ErrorLog.OutDB("GetEditSymbolText", string.Empty, true);
            // The table is named SymbolText; the stored procedure's result must include
            // symbolname, name and ATTRIBUTE columns, since the loop below reads and writes them.
            System.Data.DataTable temp = new System.Data.DataTable("SymbolText");
            bool bol = false;
            do
            {
                try
                {
                    if (bol || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The procedure is run through a text command that passes @projectid as its
                    // argument.
                    cmd.CommandText = "EXECUTE GetEditSymbolText @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(temp);
                    bol = false;
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    if (CheckConn(e))
                    {
                        bol = true;
                    }
                }
            } while (bol);

            // After the fill, each row's ATTRIBUTE is filled with the prompt from its symbol's
            // block XML when one is found, and with the text's own name otherwise.
            DataRow[] rows = null;

            // dic caches resolved prompts under the key symbolname||name, so a repeated symbol and
            // text pair skips the XML lookup.
            System.Collections.Hashtable dic = new System.Collections.Hashtable();
            // doclist caches each parsed block XML under the upper-cased symbol name, so each
            // block's XML is parsed at most once per call.
            System.Collections.Hashtable doclist = new System.Collections.Hashtable();
            // The block names and XML of the whole project are loaded once, before the loop, and
            // searched in memory.
            DataTable temp1 = GetTableBySQL2("select blkname,blkSymXML from BlkInfo where project_id="+m_projectId);
            // SeqNo is added after the fill and numbers rows from 1 in their returned order.
            temp.Columns.Add("SeqNo", System.Type.GetType("System.Int32"));
            for (int rowindex = 0; rowindex < temp.Rows.Count; rowindex++)
            {
                // A cache hit copies the stored prompt and still sets SeqNo before moving on. For
                // example, rows 0 and 3 both with symbol K1 and text COIL: row 0 resolves the
                // prompt, row 3 takes it from dic and gets SeqNo 4.
                if (dic.ContainsKey(temp.Rows[rowindex]["symbolname"].ToString() + "||" + temp.Rows[rowindex]["name"].ToString()))
                {
                    temp.Rows[rowindex]["ATTRIBUTE"] = dic[temp.Rows[rowindex]["symbolname"].ToString() + "||" + temp.Rows[rowindex]["name"].ToString()].ToString();
                    temp.Rows[rowindex]["SeqNo"] = rowindex + 1;
                    continue;
                }
                // Blocks are matched by name to the row's symbol name; finding none or more than
                // one falls back to the text name below.
                rows = temp1.Select("blkname='" + temp.Rows[rowindex]["symbolname"].ToString() + "'");
                if (rows != null && rows.Length == 1)
                {
                    System.Xml.XmlDocument doc = null;
                    // The cache is read with the upper-cased block name but filled with the
                    // upper-cased symbol name; the two agree whenever the block matched by name.
                    if (doclist.ContainsKey(rows[0]["blkname"].ToString().ToUpper()))
                    {
                        doc = (System.Xml.XmlDocument)doclist[rows[0]["blkname"].ToString().ToUpper()];
                    }
                    else
                    {
                        doc = new System.Xml.XmlDocument();
                        doc.LoadXml(rows[0]["blkSymXML"].ToString());
                        doclist.Add(temp.Rows[rowindex]["symbolname"].ToString().ToUpper(),doc);
                    }
                    // The text's value node is found by the text name inside the symbol element;
                    // when present, its prompt attribute becomes the display attribute.
                    System.Xml.XmlNode node = doc.SelectSingleNode("symbol/text[@name='" + temp.Rows[rowindex]["name"].ToString() + "']/value");
                    if (node != null)
                    {
                        // The node must have a prompt attribute; only found prompts are cached, so
                        // texts without a value node are searched again on each repeat.
                        temp.Rows[rowindex]["ATTRIBUTE"] = node.Attributes["prompt"].Value;
                        dic.Add(temp.Rows[rowindex]["symbolname"].ToString() + "||" + temp.Rows[rowindex]["name"].ToString(), node.Attributes["prompt"].Value);
                    }
                    else
                    {
                        // Without a matching value node the text name itself is shown.
                        temp.Rows[rowindex]["ATTRIBUTE"] = temp.Rows[rowindex]["name"];
                    }
                }
                else
                {
                    // Zero or several matching blocks also fall back to the text name.
                    temp.Rows[rowindex]["ATTRIBUTE"] = temp.Rows[rowindex]["name"];
                }
                temp.Rows[rowindex]["SeqNo"] = rowindex + 1;
            }

            // The returned table is the filled one with ATTRIBUTE rewritten and SeqNo added; if
            // the fill failed without a retry, it comes back empty.
            return temp;

        }
        /// <summary>
        /// Returns a new table with no columns and no rows, without touching the database.
        /// </summary>
        public System.Data.DataTable GetEditPageHeader()
        {
            return new System.Data.DataTable(string.Empty);
        }

        /// <summary>
        /// Loads the device-id edit list from the GetEditDeviceID procedure for the current project
        /// and passes the table to AddSeqNo before returning it.
        /// </summary>
        public System.Data.DataTable GetEditDeviceID()
        {
            ErrorLog.OutDB("GetEditDeviceID", string.Empty, true);
            System.Data.DataTable temp = new System.Data.DataTable(string.Empty);
            bool bol=false;
            do
            {
            try
            {
                if ( bol || _Conn.State == ConnectionState.Closed)
                {
                    OpenConnection(m_projectId);
                }
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                // The procedure is run through a text command that passes @projectid as its
                // argument.
                cmd.CommandText = "EXECUTE GetEditDeviceID @projectid";
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                da.Fill(temp);
                bol = false;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                if(CheckConn(e))
                {
                    bol=true;
                }
            }
            }while(bol);
            // AddSeqNo runs whether or not the fill succeeded, so it can receive an empty table.
            AddSeqNo(temp);
            return temp;
        }

        /// <summary>
        /// Loads the field edit list from the GetEditField procedure, in the same way as
        /// GetEditDeviceID.
        /// </summary>
        public System.Data.DataTable GetEditField()
        {
            ErrorLog.OutDB("GetEditField", string.Empty, true);
            System.Data.DataTable temp = new System.Data.DataTable(string.Empty);
            bool bol = false;
            do
            {
            try
            {
                if (bol || _Conn.State == ConnectionState.Closed)
                {
                    OpenConnection(m_projectId);
                }
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                // The procedure is run through a text command that passes @projectid as its
                // argument.
                cmd.CommandText = "EXECUTE GetEditField @projectid";
                cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                da.Fill(temp);
                bol = false;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                if (CheckConn(e))
                {
                    bol = true;
                }
            }
            }while(bol);
            // As with the device list, AddSeqNo runs even when the fill returned no rows.
            AddSeqNo(temp);
            return temp;
        }


        #endregion
    }
}
