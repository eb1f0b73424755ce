/*
 * Writes project records and operation logs to SQL Server, mostly by running named stored
 * procedures through the shared cmd object. Most methods follow one pattern: open the connection
 * for m_projectId if it is closed or a retry is due, clear cmd's parameters, set the procedure
 * name, parameters and CommandType, execute, and loop again only when CheckConn reports that a
 * SqlException came from the connection. Because cmd is shared, every call must rebuild all of its
 * command state before executing. GetCoreTag reads with an inline query through GetRowBySQL.
 * UpdateDataProToMic combines a stored procedure with row-by-row SQL updates that rewrite
 * hexadecimal text as decimal. DeleteUnusedInsLocDs runs once, with no reconnect.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;
using BaseUtility;


namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        #region 导线表 DevInfo
        /// <summary>
        /// 保存DevInfo表记录
        /// </summary>
        /// <param name="devinfoRow">DevInfo表记录</param>
        /// <param name="actionId">int 1:增加 0:修改 -1:删除</param>
        /// <returns>int</returns>
        public int SaveDevInfo(DataRow devinfoRow, int actionId)
        {
            // Maps actionId 1, 0 and -1 to the AddDevInfo, UpdateDevInfo and DeleteDevInfo stored
            // procedures. It returns a new id only for an add. Update, delete and any other
            // actionId return 0, as does a SqlException that CheckConn does not treat as a
            // connection failure. The call is first recorded through ErrorLog.OutDB with its
            // actionId.
            ErrorLog.OutDB("SaveDevInfo", "actionId=" + actionId, true);
            // Stays 0 unless the add branch reads the @newid output value.
            int newid = 0;
            // Only the catch block sets this to true. A true value forces OpenConnection on the
            // next pass even when _Conn reports an open state, and it keeps the do-while looping.
            bool bReopen = false;
            do
            {
                // Exceptions other than SqlException are not caught here and leave the method at
                // once, bypassing the retry loop.
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    // An actionId outside 1, 0 and -1 matches no case, so nothing is executed and
                    // 0 is returned.
                    switch (actionId)
                    {
                        case 1://addchild
                            cmd.CommandText = "AddDevInfo";
                            // cmd is shared by every method of the class, so its parameter list is
                            // cleared before the add parameters are attached. Otherwise parameters
                            // left by an earlier call would also be sent to AddDevInfo.
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@devfamily", devinfoRow["devfamily"]));//生成器名称
                            cmd.Parameters.Add(new SqlParameter("@devdesc", devinfoRow["devdesc"]));//生成器描述
                            // The XML column passes through Utility.GetUnicodeXmlFromUtf8Xml and
                            // the symbol list through DistinctSymbolNames before sending. The
                            // other columns go to the procedure exactly as they are in the row,
                            // DBNull included.
                            cmd.Parameters.Add(new SqlParameter("@devfamilyxml", Utility.GetUnicodeXmlFromUtf8Xml(devinfoRow["devfamilyxml"].ToString())));
                            cmd.Parameters.Add(new SqlParameter("@devsymname", BaseUtility.Utility.DistinctSymbolNames(devinfoRow["devsymname"].ToString())));//符号列,符号间用"|"隔开
                            cmd.Parameters.Add(new SqlParameter("@datemodify", devinfoRow["datemodify"]));
                            cmd.Parameters.Add(new SqlParameter("@fileid", devinfoRow["fileid"]));
                            // The project id comes from the m_projectId field, not from
                            // devinfoRow.
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));//工程ID

                            // Direction is set to Output before ExecuteNonQuery, so Value holds
                            // what AddDevInfo writes to @newid, and that becomes the method's
                            // return value.
                            SqlParameter spNewId = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(spNewId);
                            spNewId.Direction = System.Data.ParameterDirection.Output;

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Value is cast straight to int. This is the only place newid changes,
                            // and it is reached only after a successful execution.
                            newid = (int)spNewId.Value;
                            break;
                        case 0://update
                            // Sends the same seven parameters as the add branch but no @newid
                            // output, so newid stays 0 for an update.
                            cmd.CommandText = "UpdateDevInfo";

                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@devfamily", devinfoRow["devfamily"]));//生成器名称
                            cmd.Parameters.Add(new SqlParameter("@devdesc", devinfoRow["devdesc"]));//生成器描述
                            cmd.Parameters.Add(new SqlParameter("@devfamilyxml", Utility.GetUnicodeXmlFromUtf8Xml(devinfoRow["devfamilyxml"].ToString())));
                            cmd.Parameters.Add(new SqlParameter("@devsymname", BaseUtility.Utility.DistinctSymbolNames(devinfoRow["devsymname"].ToString())));//符号列,符号间用"|"隔开
                            cmd.Parameters.Add(new SqlParameter("@datemodify", devinfoRow["datemodify"]));
                            cmd.Parameters.Add(new SqlParameter("@fileid", devinfoRow["fileid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));//工程ID

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            // Delete reads only the row's id column, passed as @devinfoid. The
                            // other columns of devinfoRow are not used.
                            cmd.CommandText = "DeleteDevInfo";

                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@devinfoid", devinfoRow["id"]));

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    bReopen = false;
                    // Returning from inside try ends the retry loop as soon as one execution
                    // succeeds.
                    return newid;
                }
                catch (SqlException sqlEx)
                {
                    // CheckConn classifies the exception. When it returns true, the flag makes the
                    // loop reopen the connection and repeat the whole switch with the same row.
                    // When it returns false on a first attempt, the flag stays false, the
                    // exception is not rethrown and the loop ends.
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
            // Reached only after a caught SqlException ended the loop. A successful add returns
            // earlier, so newid is still 0 here.
            return newid;
        }
        #endregion
        //核心器件标示
        public void SetCoreTag(int deviceid, string corename, string coretag)
        {
            // Runs the SetCoreTag procedure with the device id, core name and tag inside the same
            // reconnect-and-retry loop as SaveDevInfo. It sends no project id, and it returns
            // nothing, so a SqlException that CheckConn rejects never reaches the caller.
            ErrorLog.OutDB("SetCoreTag", "deviceid=" + deviceid, true);
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "SetCoreTag";
                    cmd.Parameters.Add(new SqlParameter("@DeviceId", deviceid));
                    cmd.Parameters.Add(new SqlParameter("@CoreName", corename));
                    cmd.Parameters.Add(new SqlParameter("@CoreTag", coretag));

                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();

                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }

        public string GetCoreTag(int deviceid, string corename)
        {
            // Builds an inline query instead of calling a procedure. Single quotes in corename are
            // doubled, so A'B is sent as 'A''B', and a null corename becomes '' through the ??
            // fallback. The filter uses only device_id and corename, not the project.
            DataRow coreRow = GetRowBySQL(string.Format("select coretag from Core where device_id = {0} and corename = '{1}'", deviceid, (corename ?? string.Empty).Replace("'", "''")));
            // A missing row and a NULL coretag both produce string.Empty, so the result cannot
            // separate an absent core from one with no tag.
            if (coreRow == null || coreRow.IsNull("coretag"))
                return string.Empty;
            else
                return coreRow["coretag"].ToString();
        }
        /// <summary>执行删除跳孔符号的临时维护操作。
        /// </summary>
        public void TempDeleteJumper(int isdelete,int symbolid)
        {
            // Passes isdelete, symbolid and the current m_projectId to the TempDeleteJumper
            // procedure inside the usual retry loop. isdelete is forwarded as an int without any
            // check here.
            ErrorLog.OutDB("TempDeleteJumper", "symbolid=" + symbolid, true);
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "TempDeleteJumper";
                    cmd.Parameters.Add(new SqlParameter("@isdelete", isdelete));
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();

                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        //临时任务 将图库中的所有预留返回信息写表 已过时
        public void ConvertSpareInfo()
        {
            // Runs the parameterless ConvertSpareInfo procedure with reconnect retries.
            // Parameters.Clear still matters, because cmd may carry parameters from the previous
            // call that would be sent along.
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "ConvertSpareInfo";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        //将二开中的LogicalLine和LogicalLineName表中的图框顺序整理一下
        public void ConvertBalloonGroup()
        {
            // Same shape as ConvertSpareInfo, running the parameterless ConvertBalloonGroup
            // procedure. No ErrorLog.OutDB entry is written before the call.
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "ConvertBalloonGroup";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        /// <summary>
        /// 从MuiltiUserLog的operationcode大于300转到Operation_Log中。
        /// </summary>
        public void ConvertMuiltiUserLog()
        {
            // Runs ConvertMuiltiUserLog with no parameters, so no project id is sent.
            // ConvertMuiltiUserLogByPrj below is the variant that passes one.
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "ConvertMuiltiUserLog";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        public void ConvertMuiltiUserLogByPrj(int prjid)
        {
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "ConvertMuiltiUserLogByPrj";
                    cmd.Parameters.Add(new SqlParameter("@projectid", prjid));
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        /// <summary>
        /// Hands an operation code and page id to SavePageCmdLog inside the retry loop. The three
        /// methods after it repeat this shape and differ only in the procedure name and the id
        /// parameter.
        /// </summary>
        public void SavePageCmdLog(int operationcode, int pageid)
        {
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "SavePageCmdLog";
                    cmd.Parameters.Add(new SqlParameter("@operationcode", operationcode));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        public void SaveSymbolCmdLog(int operationcode, int symbolid)
        {
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "SaveSymbolCmdLog";
                    cmd.Parameters.Add(new SqlParameter("@operationcode", operationcode));
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        public void SaveCrossRefSymbolCmdLog(int operationcode, int crossrefsymbolid)
        {
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "SaveCrossRefSymbolCmdLog";
                    cmd.Parameters.Add(new SqlParameter("@operationcode", operationcode));
                    cmd.Parameters.Add(new SqlParameter("@crossrefsymbolid", crossrefsymbolid));
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        public void SaveLogicalLineCmdLog(int operationcode, int LogicalLineid)
        {
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandText = "SaveLogicalLineCmdLog";
                    cmd.Parameters.Add(new SqlParameter("@operationcode", operationcode));
                    cmd.Parameters.Add(new SqlParameter("@LogicalLineid", LogicalLineid));
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        //数据Pro升级到Mic需要执行的几点维护
        public void UpdateDataProToMic(int projectid)
        {
            // Rewrites one project's hexadecimal text as decimal in five steps. The steps are the
            // UpdateDataProToMic procedure, page title-block handles, CrossRefSymbol
            // paras/attvalue/attname, SymbolCP config for BOX symbols, and typed description rows.
            // A retry after a connection failure restarts from the procedure call, so every step
            // runs again over the same rows.
            ErrorLog.OutDB("UpdateDataProToMic",string.Empty, true);
            bool bReopen = false;
            do
            {
                try
                {
                    // OpenConnection receives the projectid argument here rather than m_projectId.
                    // The page, CrossRefSymbol, SymbolCP and description queries below are also
                    // filtered by that argument.
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(projectid);
                    
                    //1,该存储过程维护了数据中的许多Handle字段,原来的Handle转换为16进制,现在Handle改回原来表示,即转换为10进制
                    cmd.Parameters.Clear();
                    cmd.CommandText = "UpdateDataProToMic";
                    cmd.Parameters.Add(new SqlParameter("@projectid",projectid));
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();

                    //2。因为Titleblock属性xml中所有的Handle属性从原数据库中直接转到目标数据库是16,修改为10进制表示
                    foreach (DataRow pageRow in this.GetTableBySQL2("select id,titleblock from page where project_id=" + projectid).Rows)
                    {
                        // Rows whose titleblock is empty or only whitespace are skipped. A DBNull
                        // titleblock turns into an empty string and is skipped too.
                        if (pageRow["titleblock"].ToString().Trim().Length > 0)
                        {
                            XmlDocument xmldoc = new XmlDocument();
                            // Clearing XmlResolver stops LoadXml from fetching external DTDs or
                            // entities referenced by the stored XML.
                            xmldoc.XmlResolver = null;
                            xmldoc.LoadXml(pageRow["titleblock"].ToString());
                            // //TB//@handle selects the handle attribute of every TB element and
                            // of every element below one, anywhere in the document. Handles
                            // outside TB elements are not touched.
                            foreach (XmlNode Attrib in xmldoc.SelectNodes("//TB//@handle"))
                            {
                                // Empty handles are kept. Others are parsed as hexadecimal and
                                // written back in decimal, so 1F becomes 31 and FF becomes 255.
                                // Int32.Parse throws FormatException or OverflowException on bad
                                // text, and the SqlException catch does not handle either, so the
                                // method stops with earlier updates kept.
                                if (Attrib.Value != string.Empty)
                                    Attrib.Value = System.Int32.Parse(Attrib.Value, System.Globalization.NumberStyles.HexNumber).ToString();
                            }
                            // The whole document is written back even when no handle changed.
                            // Quotes in the serialized XML are doubled, and the N prefix keeps it
                            // a Unicode literal.
                            this.ExecuteSQL("Update page Set titleblock=N'" + xmldoc.OuterXml.Replace("'", "''") + "' Where id = " + pageRow["id"].ToString());
                        }
                    }
                    //3，将原数据库中Name为^Parent^的CrossRefSymbol记录，Paras改为10进制显示，
                    //同时将原数据库中所有的AttName由AA;BB或AA,BB格式都修改为10进制表示
                    string newAttName = string.Empty;
                    // newAttName accumulates the converted attname for one row and is reset at the
                    // end of the non-^Parent^ branch. attsbuf is reused as the split buffer for
                    // every row.
                    string[] attsbuf=null;
                    foreach (DataRow crossrefRow in this.GetTableBySQL2("select id,name,subtype,paras,attname,attvalue from CrossRefSymbol where project_id=" + projectid).Rows)
                    {
                        // subtype is compared as text, so only a value reading exactly 3 converts
                        // paras. This check is separate from the name checks below, so one row can
                        // receive two updates.
                        if (crossrefRow["subtype"].ToString() == "3")
                        {
                            this.ExecuteSQL("Update CrossRefSymbol Set paras='" + System.Int32.Parse(crossrefRow["paras"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' Where id = " + crossrefRow["id"].ToString());
                        }
                        // ^Parent^ rows convert attvalue and never attname, and other rows convert
                        // attname and never attvalue. An empty value skips its update.
                        if (crossrefRow["name"].ToString() == "^Parent^" && crossrefRow["attvalue"].ToString() != string.Empty)
                        {
                            this.ExecuteSQL("Update CrossRefSymbol Set attvalue='" + System.Int32.Parse(crossrefRow["attvalue"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' Where id = " + crossrefRow["id"].ToString());
                        }
                        else if (crossrefRow["name"].ToString() != "^Parent^" && crossrefRow["attname"].ToString() != string.Empty)
                        {
                            // The format is chosen by separators: none, only ';', only ',', or
                            // both. IndexOf(...) > 0 requires the separator after the first
                            // character, so a value starting with ';' or ',' matches no branch and
                            // stays unchanged.
                            if (crossrefRow["attname"].ToString().IndexOf(";") == -1 && crossrefRow["attname"].ToString().IndexOf(",") == -1)
                                this.ExecuteSQL("Update CrossRefSymbol Set attname='" + System.Int32.Parse(crossrefRow["attname"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' Where id = " + crossrefRow["id"].ToString());
                            else if (crossrefRow["attname"].ToString().IndexOf(";") > 0 && crossrefRow["attname"].ToString().IndexOf(",") == -1)
                            {
                                // For example, 1A;2B splits into 1A and 2B and builds 26;43;
                                // before the Substring drops the trailing separator, storing
                                // 26;43. An empty piece, as in 1A;;2B, makes Int32.Parse throw.
                                attsbuf = crossrefRow["attname"].ToString().Split(';');
                                for (int i = 0; i < attsbuf.Length; i++)
                                    newAttName += System.Int32.Parse(attsbuf[i], System.Globalization.NumberStyles.HexNumber).ToString() + ";";
                                this.ExecuteSQL("Update CrossRefSymbol Set attname='" + newAttName.Substring(0,newAttName.Length-1) + "' Where id = " + crossrefRow["id"].ToString());
                            }
                            else if (crossrefRow["attname"].ToString().IndexOf(";") == -1 && crossrefRow["attname"].ToString().IndexOf(",") > 0)
                            {
                                // Same as the ';' case but with ',' as the separator, so A,B is
                                // stored as 10,11.
                                attsbuf = crossrefRow["attname"].ToString().Split(',');
                                for (int i = 0; i < attsbuf.Length; i++)
                                    newAttName += System.Int32.Parse(attsbuf[i], System.Globalization.NumberStyles.HexNumber).ToString() + ",";
                                this.ExecuteSQL("Update CrossRefSymbol Set attname='" + newAttName.Substring(0, newAttName.Length - 1) + "' Where id = " + crossrefRow["id"].ToString());
                            }
                            else if (crossrefRow["attname"].ToString().IndexOf(";") > 0 && crossrefRow["attname"].ToString().IndexOf(",") > 0)
                            {
                                // Mixed values are split on ',' first, then each piece containing
                                // ';' is split again, so ';' groups sit inside the ',' list. For
                                // A;1F,B, the piece A;1F gives 10;31 plus a comma and B gives 11
                                // plus a comma, and the final Substring stores 10;31,11.
                                attsbuf = crossrefRow["attname"].ToString().Split(',');
                                for(int i=0;i<attsbuf.Length;i++)
                                {
                                    if(attsbuf[i].IndexOf(";")==-1)
                                        newAttName += System.Int32.Parse(attsbuf[i], System.Globalization.NumberStyles.HexNumber).ToString() + ",";
                                    else
                                    {
                                        string[] att = attsbuf[i].Split(';');
                                        for (int j=0;j<att.Length;j++)
                                             newAttName += System.Int32.Parse(att[j], System.Globalization.NumberStyles.HexNumber).ToString() + ";";
                                        // Replaces the inner group's trailing ';' with ',' so the
                                        // outer list separator stays in place.
                                        newAttName = newAttName.Substring(0, newAttName.Length - 1) + ",";
                                    }
                                }
                                this.ExecuteSQL("Update CrossRefSymbol Set attname='" + newAttName.Substring(0, newAttName.Length - 1) + "' Where id = " + crossrefRow["id"].ToString());
                            }
                            // Resets the accumulator so the next row starts empty. Rows that match
                            // none of the four format branches also pass through this reset.
                            newAttName = string.Empty;
                        }
                    }
                    //4,该字段要根据Symbol表Name为BOX的Config,如果不为V则由16进制改为10进制表示
                    foreach(DataRow symbolcpRow in this.GetTableBySQL2("SELECT SymbolCP.id, SymbolCP.config FROM Symbol INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.name = 'BOX'and SymbolCP.project_id=" + projectid).Rows)
                    {
                        // Only SymbolCP rows linked to a Symbol named BOX in this project are
                        // read. A config of V is kept and any other value is parsed as hex, so an
                        // empty or NULL config throws FormatException.
                        if (symbolcpRow["config"].ToString() != "V")
                            this.ExecuteSQL("update SymbolCP set config = '" +System.Int32.Parse(symbolcpRow["config"].ToString(),System.Globalization.NumberStyles.HexNumber).ToString() + "' where id = " + symbolcpRow["id"].ToString());
                    }
                    //5,将原数据库中描述表Type中为Point的值改为10进制显示
                     foreach (DataRow desRow in this.GetTableBySQL2("select id,name,description,type from [description] where project_id=" + projectid).Rows)
                     {
                         // The description row's name column decides whether type, description or
                         // parts of them hold hex values. Names not listed in the switch leave the
                         // row untouched.
                         string textType = desRow["name"].ToString();
                         switch (textType)
                         {
                             // dev, dev2, partno and partno2att convert the whole type as one hex
                             // number with no empty check, so an empty type throws and halts the
                             // conversion.
                             case "dev":
                                 //dev型直接type为指示符类型
                                 this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(desRow["type"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "dev2":
                                 //dev2型直接type为指示符类型
                                 this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(desRow["type"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "partno":
                                 //partno型直接type为指示符类型
                                 this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(desRow["type"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "delxt":
                                 //description字段存放的是type|att_name
                                 string[] deldesc = desRow["description"].ToString().Split('|');
                                 // Only a description with exactly two '|' parts is rewritten. The
                                 // first part is converted and the second kept with its quotes
                                 // doubled, so 1A|name becomes 26|name.
                                 if(deldesc.Length==2)
                                     this.ExecuteSQL("Update description Set description='"+System.Int32.Parse(deldesc[0],System.Globalization.NumberStyles.HexNumber).ToString()+"|"+deldesc[1].Replace("'", "''")+"' where id="+desRow["id"]);
                                 break;
                             case "insertwxreftxt":
                                 //type字段存放的是handle1|handle2
                                 string[] insdesc = desRow["type"].ToString().Split('|');
                                 string newInsType = string.Empty;
                                 // The first two '|' parts are converted and later parts copied
                                 // with quotes doubled. After the trailing '|' is cut off, 1A|2B|x
                                 // becomes 26|43|x, and a type with one part is converted alone.
                                 for(int i=0;i<insdesc.Length;i++)
                                 {
                                     if(i==0||i==1)
                                         newInsType += System.Int32.Parse(insdesc[i], System.Globalization.NumberStyles.HexNumber).ToString() + "|";
                                     else
                                         newInsType +=insdesc[i].Replace("'", "''")+"|";
                                 }
                                 this.ExecuteSQL("Update description Set type='" + newInsType.Substring(0, newInsType.Length - 1) + "' where id=" + desRow["id"]);
                                 break;
                             case "modifyxref":
                                 //type只存放了handle;description存放的是新属性值
                                 string[] moddesc = desRow["type"].ToString().Split('|');
                                 // type is rewritten only when it has exactly two '|' parts, both
                                 // converted. Separately, a non-empty description is converted as
                                 // one hex number, so a row may get two updates.
                                 if (moddesc.Length == 2)
                                     this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(moddesc[0], System.Globalization.NumberStyles.HexNumber).ToString() + "|"+ System.Int32.Parse(moddesc[1], System.Globalization.NumberStyles.HexNumber).ToString()+ "' where id=" + desRow["id"]);
                                 if(desRow["description"].ToString()!=string.Empty)
                                     this.ExecuteSQL("Update description Set description='" + System.Int32.Parse(desRow["description"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "wireno":
                                 //type忽略了开头的按Center字符,description存方的是wireno_point|attname
                                 string[] wiredesc=desRow["description"].ToString().Split('|');
                                 string[] wiretype = desRow["type"].ToString().Split('|');
                                 // A row whose description has exactly two '|' parts is skipped
                                 // entirely. Otherwise only the first part of type is converted
                                 // and later parts are copied, so C|a|b becomes 12|a|b.
                                 if(wiredesc.Length==2||wiretype.Length==0)
                                     break;
                                 string newWireType = string.Empty;
                                 for(int i=0;i<wiretype.Length;i++)
                                 {
                                     if(i==0)
                                         newWireType += System.Int32.Parse(wiretype[0], System.Globalization.NumberStyles.HexNumber).ToString() + "|";
                                     else
                                         newWireType+=wiretype[i].Replace("'", "''")+"|";
                                 }
                                 this.ExecuteSQL("Update description Set type='" +newWireType.Substring(0,newWireType.Length-1)+"' where id=" + desRow["id"]);
                                 break;
                             case "clearlinex":
                                 // description is converted only when type is empty and
                                 // description is not. Rows that carry a type are left alone, and
                                 // fldtxt below follows the same rule.
                                 if (desRow["type"].ToString() == string.Empty && desRow["description"].ToString() != string.Empty)
                                     this.ExecuteSQL("Update description Set description='" + System.Int32.Parse(desRow["description"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "partno2att":
                                 this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(desRow["type"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "reftext":
                                 string[] refdesc = desRow["type"].ToString().Split('|');
                                 // Only a type with exactly three '|' parts is rewritten: the
                                 // first two are converted and the third is kept with quotes
                                 // doubled. For example, A|B|t becomes 10|11|t.
                                 if(refdesc.Length==3)
                                     this.ExecuteSQL("Update description Set type='" +System.Int32.Parse(refdesc[0],System.Globalization.NumberStyles.HexNumber).ToString() + "|" + System.Int32.Parse(refdesc[1], System.Globalization.NumberStyles.HexNumber).ToString()+"|"+refdesc[2].Replace("'", "''") + "' where id=" + desRow["id"]);
                                 break;
                             case "fldtxt":
                                 if (desRow["type"].ToString() == string.Empty && desRow["description"].ToString() != string.Empty)
                                     this.ExecuteSQL("Update description Set description='" + System.Int32.Parse(desRow["description"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                             case "chart":
                                 // chart and xrefsym convert type only when it is non-empty, so
                                 // empty values never reach Int32.Parse.
                                 if(desRow["type"].ToString()!=string.Empty)
                                     this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(desRow["type"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString()+ "' where id=" + desRow["id"]);
                                 break;
                             case "xrefsym":
                                 if(desRow["type"].ToString()!=string.Empty)
                                     this.ExecuteSQL("Update description Set type='" + System.Int32.Parse(desRow["type"].ToString(), System.Globalization.NumberStyles.HexNumber).ToString() + "' where id=" + desRow["id"]);
                                 break;
                         }
                     }
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }
        /// <summary>保存PageLink表记录
        /// </summary>
        /// <param name="pagelinkRow">PageLink表记录</param>
        /// <param name="actionId">int 1:增加 0:修改 -1:删除</param>
        public void SavePageLink(DataRow pagelinkRow, int actionId)
        {
            // Maps actionId 1, 0 and -1 to the AddPageLink, UpdatePageLink and DeletePageLink
            // procedures, and other values execute nothing. Unlike SaveDevInfo, it returns
            // nothing, so an add yields no id to the caller. The project id comes from
            // m_projectId, not from the row.
            ErrorLog.OutDB("SavePageLink", "actionId=" + actionId, true);
            bool bReopen = false;
            do
            {
                try
                {
                    //数据库连接如果中断,重连数据库
                    if (bReopen || _Conn.State == System.Data.ConnectionState.Closed)
                        this.OpenConnection(m_projectId);

                    switch (actionId)
                    {
                        case 1://addchild
                            cmd.Parameters.Clear();
                            cmd.CommandText = "AddPageLink";
                            cmd.Parameters.Add(new SqlParameter("@symbolcpid", pagelinkRow["symbolcpid"]));
                            cmd.Parameters.Add(new SqlParameter("@symbolid", pagelinkRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@deviceid", pagelinkRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", pagelinkRow["parentdeviceid"]));                          
                            cmd.Parameters.Add(new SqlParameter("@type", pagelinkRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@group_name", pagelinkRow["group_name"]));
                            cmd.Parameters.Add(new SqlParameter("@cablesymbolid", pagelinkRow["cablesymbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@wirenotextid", pagelinkRow["wirenotextid"]));
                            cmd.Parameters.Add(new SqlParameter("@layer", pagelinkRow["layer"]));
                            cmd.Parameters.Add(new SqlParameter("@targetcpid", pagelinkRow["targetcpid"]));
                            cmd.Parameters.Add(new SqlParameter("@pagepotentialid", pagelinkRow["pagepotentialid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", pagelinkRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case 0://update
                            // Update sends the same thirteen parameters as add in a different
                            // order. With CommandType.StoredProcedure, SqlClient binds them by
                            // name, so the order does not matter.
                            cmd.CommandText = "UpdatePageLink";

                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@symbolid", pagelinkRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@deviceid", pagelinkRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@parentdeviceid", pagelinkRow["parentdeviceid"]));                           
                            cmd.Parameters.Add(new SqlParameter("@type", pagelinkRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@group_name", pagelinkRow["group_name"]));
                            cmd.Parameters.Add(new SqlParameter("@cablesymbolid", pagelinkRow["cablesymbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@wirenotextid", pagelinkRow["wirenotextid"]));
                            cmd.Parameters.Add(new SqlParameter("@layer", pagelinkRow["layer"]));
                            cmd.Parameters.Add(new SqlParameter("@targetcpid", pagelinkRow["targetcpid"]));
                            cmd.Parameters.Add(new SqlParameter("@pagepotentialid", pagelinkRow["pagepotentialid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", pagelinkRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            cmd.Parameters.Add(new SqlParameter("@symbolcpid", pagelinkRow["symbolcpid"]));

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1:
                            // Delete identifies the link by symbolcpid alone. All other columns in
                            // pagelinkRow are ignored.
                            cmd.CommandText = "DeletePageLink";

                            cmd.Parameters.Clear();                           
                            cmd.Parameters.Add(new SqlParameter("@symbolcpid", pagelinkRow["symbolcpid"]));

                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    bReopen = false;
                }
                catch (SqlException sqlEx)
                {
                    if (CheckConn(sqlEx))
                        bReopen = true;
                }
            } while (bReopen);
        }

        #region 插入位置信息相关方法
        /// <summary>
        /// 删除不用的插入位置信息和DeviceSet记录 
        /// </summary>
        /// <param name="insid">插入ID</param>
        /// <param name="locid">位置ID</param>
        /// <param name="dsid">DeviceSet ID</param>
        /// <returns>用于标识信息被删除--bool</returns>
        public bool DeleteUnusedInsLocDs(int insid, int locid, int dsid)
        {
            // Runs DeleteUnusedInsLoc once, without a reconnect loop, a _Conn state check or an
            // ErrorLog.OutDB entry. The procedure's return code becomes a bool: 0 gives false and
            // any other value gives true. A SqlException goes to ErrorLog.ShowError and also
            // yields false, so false covers both nothing deleted and failure.
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "DeleteUnusedInsLoc";
                cmd.Parameters.Add(new SqlParameter("@insid", insid));
                cmd.Parameters.Add(new SqlParameter("@locid", locid));
                cmd.Parameters.Add(new SqlParameter("@dsid", dsid));
                // The return-code parameter is named ReturnValue without '@' and is looked up by
                // that exact name after execution. Direction ReturnValue makes SqlClient fill it
                // with the procedure's RETURN value rather than send it.
                cmd.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 2, ParameterDirection.ReturnValue, false, ((byte)(0)), ((byte)(0)), string.Empty, DataRowVersion.Default, null));


                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();

                // The code is compared as text, so only a return of 0 gives false. Any other
                // integer, negative ones included, counts as deleted.
                if (cmd.Parameters["ReturnValue"].Value.ToString() == "0")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch(SqlException sqlEx)
            {
                ErrorLog.ShowError(sqlEx, 2);
                return false;
            }
            
        }
        #endregion
    }
}
