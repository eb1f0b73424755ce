/*
 * Reads terminal, cable, revision, page-link and symbol-attribute data for the current project
 * from SQL Server. Most methods run one stored procedure through the shared command cmd and
 * adapter da, then return the result as a DataTable or as its first row. Nearly every method
 * repeats the same loop: reopen the connection when it is closed or a retry is pending, clear and
 * refill cmd's parameters, fill a new table, and run again only when CheckConn accepts the caught
 * SqlException. Any other SqlException is dropped, and the table comes back as far as it was
 * filled. GetTerminalofCable and GetParentDeviceSymbol add client-side work on top, while
 * SyncUpdateSymAttSql only builds statement text for the caller to run later.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;using System.Configuration;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// Runs GetTerminalWireNoByPotential for one parent device id. Unlike most methods in this
        /// file, it writes no ErrorLog entry first.
        /// </summary>
        public DataTable GetTerminalWireNoByPotential(int ParentDeviceId)
        {
            DataTable dt = new DataTable("TerminalParentDevice");
            // RetryQry drives the do-while loop. It starts false so the body runs once, becomes
            // true only when CheckConn accepts a failure, and is cleared after a successful fill
            // so the loop ends.
            bool RetryQry = false;
            do
            {
                try
                {
                    // On a retry OpenConnection is called whatever State reports, so a connection
                    // that still looks open after a failure is opened again before the next
                    // attempt.
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    // cmd is a field shared by every method here. Its parameters from the previous
                    // call must be cleared, or this call would add a second parameter with a name
                    // already present.
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetTerminalWireNoByPotential @ParentDeviceId";
                    cmd.Parameters.Add(new SqlParameter("@ParentDeviceId", ParentDeviceId));
                    da.Fill(dt);
                    // Clearing the flag after a successful fill stops a retried pass from looping
                    // again.
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    // When CheckConn rejects the exception it is dropped. The caller then gets
                    // whatever dt holds, usually an empty table, with no sign that the query
                    // failed.
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Lists terminal, pin and plug data for the project held in m_projectId rather than for a
        /// passed id.
        /// </summary>
        public DataTable GetTerminalPinPlugParentDevice()
        {
            // Logs the call name with no arguments before querying, as most methods here do with
            // their own name and arguments.
            ErrorLog.OutDB("GetTerminalPinPlugParentDevice", string.Empty, true);
            DataTable dt = new DataTable("TerminalDevice");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetTerminalPinPlugParentDevice @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Returns one row per terminal or plug symbol of the current project. Where it can, it
        /// fills the row's cable columns with the cable symbol drawn across a logical line attached
        /// to that terminal. It issues several ad-hoc queries per terminal, so its cost grows with
        /// the number of terminals times the number of connected lines.
        /// </summary>
        public DataTable GetTerminalofCable()
        {
            DataTable dt;
            // The query selects '' and 0 as cab_deviceid, cab_parentdevid and cab_symbolid so
            // every row already has these columns to overwrite; rows with no cable found keep
            // those defaults. Terminal joins parent device name and terminal number with a colon,
            // e.g. X1 and 3 give X1:3, and rows are ordered by parent device anum, then terminal
            // anum.
            DataTable dt_terminals = GetTableBySQL2("SELECT ParentDevice.name + ':'+Symbol.terminalno AS Terminal, ParentDevice.id AS ParentDeviceId,Installation.name AS Installation, Location.name AS Location,'' AS cab_deviceid,0 AS cab_parentdevid,0 AS cab_symbolid,symbol.id FROM Device INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id INNER JOIN Symbol ON Device.id = Symbol.device_id INNER JOIN Installation ON ParentDevice.installation_id = Installation.id INNER JOIN Location ON ParentDevice.location_id = Location.id where (symbol.type='terminal' or Symbol.type='plug') and Symbol.project_id=" + m_projectId +" ORDER BY ParentDevice.anum, Symbol.tmlno_anum");
            foreach (DataRow r in dt_terminals.Rows)
            {
                // -1 means no cable was found yet. The later check CabSymbolId>0 also treats a
                // cable id of 0 as none.
                int CabSymbolId = -1;
                // Collects the ids of this symbol's connection points as a comma-separated list
                // for the IN clauses below.
                string strCPs = string.Empty;
                //1.get symbolcpid by id
                dt = GetTableBySQL2("select id from SymbolCP where symbol_id=" + r["id"].ToString());
                foreach (DataRow r1 in dt.Rows)
                {
                    strCPs += r1[0].ToString() + ",";
                }
                // A symbol with no connection points cannot be tied to any line, so it is skipped
                // and keeps its default cable columns. Skipping also keeps the IN lists below from
                // being empty.
                if (strCPs.Length == 0) continue;
                // Drops the trailing comma: connection point ids 12 and 15 give "12,15," and then
                // "12,15".
                strCPs = strCPs.Substring(0, strCPs.Length - 1);
                //2.logicallineid by cpid
                dt = GetTableBySQL2("select x1,x2,y1,y2,page_id from LogicalLine where branch_id in (select id from branch where cp1_id in (" + strCPs + ") or cp2_id in (" + strCPs + "))");
                foreach (DataRow r1 in dt.Rows)
                {
                    //3.id by Symbol table
                    object obj = GetObjectBySQL("SELECT id FROM Symbol WHERE ((x>=" + r1["x1"].ToString() + " and x<=" + r1["x2"].ToString() + " and y=" + r1["y1"].ToString() + ") or (y>=" + r1["y1"].ToString() + " and y<=" + r1["y2"].ToString() + " and x=" + r1["x1"].ToString() + ")) and (page_id=" + r1["page_id"].ToString() + ") and (type='cable') and (project_id>0)");
                    if (obj != null)
                    {
                        CabSymbolId = Convert.ToInt32(obj);
                        // The first line that yields a cable decides the result; later lines of
                        // the same terminal are not searched.
                        break;
                    }
                }
                //4.device and parentdevice by symbolid
                if (CabSymbolId>0)
                {
                    // Resolves the cable symbol to its device's parent device. cab_deviceid
                    // receives the parent device name, not an id, and cab_parentdevid receives the
                    // id.
                    DataRow dr = GetRowBySQL("SELECT ParentDevice.id, ParentDevice.name, Symbol.id AS symbolid FROM Symbol INNER JOIN Device ON Symbol.device_id = Device.id INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id where symbol.id="+CabSymbolId);
                    if (dr != null)
                    {
                        r["cab_deviceid"] = dr["name"];
                        r["cab_parentdevid"] = dr["id"];
                        r["cab_symbolid"] = dr["symbolid"];
                    }
                }
            }
            // The rows of the first query come back with their cable columns updated in place.
            return dt_terminals;
        }
        /// <summary>
        /// Runs GetInsLocBySymbolCP for one connection point id and returns its first row, or null
        /// when the procedure yields none.
        /// </summary>
        public DataRow GetInsLocBySymbolCP(int cpid)
        {
            ErrorLog.OutDB("GetInsLocBySymbolCP", "cpid="+cpid, true);
            DataTable dt = new DataTable("InsLoc");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetInsLocBySymbolCP @symbolcpid";
                    cmd.Parameters.Add(new SqlParameter("@symbolcpid", cpid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Keeps only rows whose parent device occurs more than once in the procedure result and
        /// whose group holds two neighbouring rows, in table order, with equal drawingmode. Row 0
        /// is treated as a header.
        /// </summary>
        public DataTable GetParentDeviceSymbol()
        {
            ErrorLog.OutDB("GetParentDeviceSymbol",string.Empty,true);
            DataTable dt = new DataTable("Symbol");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDeviceSymbol @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            // Clone copies the column schema but no rows, so result starts empty with the same
            // columns as dt.
            DataTable result = dt.Clone();
            // isTrue holds the verdict for the current row. It is reset only when the selection
            // has at least two rows.
            bool isTrue = false;
            // The loop starts at 1 because row 0 is copied only as the header, on the first pass.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                // Select gathers every row, earlier or later in the table, that shares the current
                // row's parentdeviceid. Each member of a group therefore repeats the same check
                // and gets the same verdict.
                DataRow[] rows = dt.Select("parentdeviceid=" + dt.Rows[i]["parentdeviceid"]);
                // A parent device with a single row is never added.
                if (rows.Length != 1)
                {
                    //check the previous row and the current one
                    for (int x = 1; x < rows.Length; x++)
                    {
                        // Compares each selected row with the one before it. isTrue turns true at
                        // the first equal pair and ends false if no pair matches.
                        if (rows[x]["drawingmode"].ToString() == rows[x-1]["drawingmode"].ToString())
                        {
                            isTrue = true;
                            break;
                        }
                        isTrue = false;
                    }
                    //Add the Header
                    if (i == 1 & isTrue)
                        result.Rows.Add(dt.Rows[0].ItemArray);
                    if (isTrue)
                        result.Rows.Add(dt.Rows[i].ItemArray);
                }
            }
            return result;
        }
        /// <summary>
        /// Finds symbols of type symtype lying on one logical line by passing the line's endpoints
        /// and page to the procedure. When the line id is not found, it returns null rather than an
        /// empty table.
        /// </summary>
        public DataTable GetSymbolOnLine(int logicallineid, string symtype)
        {
            ErrorLog.OutDB("GetSymbolOnLine", "logicallineid="+logicallineid+ "&symtype=" + symtype, true);
            DataRow logicaline = GetLogicalLineById(logicallineid);

            if (logicaline == null)
                return null;

            DataTable dt = new DataTable("Cable");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The command text lists @x1,@y1,@x2,@y2 while the parameters are added in
                    // another order. SqlClient binds parameters by name, so the Add order does not
                    // matter, but every name must match the text exactly.
                    cmd.CommandText = "EXECUTE GetSymbolOnLine @x1,@y1,@x2,@y2,@pageid,@symtype";
                    cmd.Parameters.Add(new SqlParameter("@x1", logicaline["x1"]));
                    cmd.Parameters.Add(new SqlParameter("@x2", logicaline["x2"]));
                    cmd.Parameters.Add(new SqlParameter("@y1", logicaline["y1"]));
                    cmd.Parameters.Add(new SqlParameter("@y2", logicaline["y2"]));
                    cmd.Parameters.Add(new SqlParameter("@pageid", logicaline["pageid"]));
                    cmd.Parameters.Add(new SqlParameter("@symtype", symtype));

                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Queries revisions for the projid argument, while the connection is still opened with
        /// m_projectId.
        /// </summary>
        public DataTable GetRevProject(int projid)
        {
            ErrorLog.OutDB("GetRevProject", "projid=" + projid, true);
            DataTable dt = new DataTable("RevProject");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevProject @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Like GetRevProject, it filters by the passed projid and opens the connection with
        /// m_projectId.
        /// </summary>
        public DataTable GetRevPage(int projid)
        {
            ErrorLog.OutDB("GetRevPage", "projid=" + projid, true);
            DataTable dt = new DataTable("RevPage");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevPage @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Runs GetRevProject_P_id for one revision project id and returns the first row, or null
        /// when none is found.
        /// </summary>
        public DataRow GetRevProjectByid(int revprojectid)
        {
            ErrorLog.OutDB("GetRevProjectByid", "revprojectid=" + revprojectid, true);
            DataTable dt = new DataTable("RevProject");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevProject_P_id @revprojectid";
                    cmd.Parameters.Add(new SqlParameter("@revprojectid", revprojectid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Returns the first row of GetCurrentRevProject for the given project, or null. No log
        /// entry is written.
        /// </summary>
        public DataRow GetCurrentRevProject(int prjid)
        {
            DataTable dt = new DataTable("Project");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetCurrentRevProject @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", prjid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Runs GetRevPage_P_id for one revision page id and returns the first row, or null when
        /// none is found.
        /// </summary>
        public DataRow GetRevPageByid(int revpageid)
        {
            ErrorLog.OutDB("GetRevPageByid", "revpageid="+revpageid, true);
            DataTable dt = new DataTable("RevPage");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevPage_P_id @revpageid";
                    cmd.Parameters.Add(new SqlParameter("@revpageid", revpageid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            if(dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Returns every row of GetRevPage_P_pageid for a page, so a page with several revisions
        /// gives several rows.
        /// </summary>
        public DataTable GetRevPageBypageid(int pageid)
        {
            ErrorLog.OutDB("GetRevPageBypageid", "pageid=" + pageid, true);
            DataTable dt = new DataTable("RevPage");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevPage_P_pageid @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Matches the revision number within m_projectId. The log entry does not record prjrevno.
        /// </summary>
        public DataTable GetRevPageByrevproject(string prjrevno)
        {
            ErrorLog.OutDB("GetRevPageByrevproject", string.Empty, true);
            DataTable dt = new DataTable("RevPage");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevPage_P_prjrevno @prjrevno,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@prjrevno", prjrevno));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Filters revision pages by modifytype within m_projectId.
        /// </summary>
        public DataTable GetRevPageBytype(string modifytype)
        {
            ErrorLog.OutDB("GetRevPageBytype", "modifytype=" + modifytype, true);
            DataTable dt = new DataTable("RevPage");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRevPage_P_type @modifytype,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@modifytype", modifytype));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Returns the SymbolInfo rows the GetRefSymbolFromPage procedure produces for one page.
        /// </summary>
        public DataTable GetRefSymbolFromPage(int pageid)
        {
            ErrorLog.OutDB("GetRefSymbolFromPage", "pageid=" + pageid, true);
            DataTable dt = new DataTable("SymbolInfo");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetRefSymbolFromPage @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        public DataTable GetOtherPageFromPage(int pageid)
        {
            ErrorLog.OutDB("GetOtherPageFromPage", "pageid=" + pageid, true);
            // The table is created with an empty name. The name only labels the DataTable and does
            // not affect Fill.
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetOtherPageFromPage @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Returns all rows of GetAllHandles for one page in a table named handles.
        /// </summary>
        public DataTable GetAllHandles(int pageid)
        {
            ErrorLog.OutDB("GetAllHandles", "pageid=" + pageid, true);
            DataTable dt = new DataTable("handles");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetAllHandles @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        public DataTable GetWireLinkUsage(int parentdeviceid)
        {
            ErrorLog.OutDB("GetWireLinkUsage", "parentdeviceid=" + parentdeviceid, true);
            // The table is also named handles, like GetAllHandles, although its rows come from
            // GetWireLinkUsage.
            DataTable dt = new DataTable("handles");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWireLinkUsage @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Returns the rows of GetDeviceUsage for one device id.
        /// </summary>
        public DataTable GetDeviceUsage(int deviceid)
        {
            ErrorLog.OutDB("GetDeviceUsage", "deviceid=" + deviceid, true);
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceUsage @deviceid";
                    cmd.Parameters.Add(new SqlParameter("@deviceid", deviceid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Runs the GetDeviceIDByCP procedure for a connection point and returns its first row, or
        /// null when it yields none.
        /// </summary>
        public DataRow GetParentDeviceByCPID(int cpid)
        {
            ErrorLog.OutDB("GetParentDeviceByCPID", "cpid=" + cpid, true);
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceIDByCP @cpid";
                    cmd.Parameters.Add(new SqlParameter("@cpid", cpid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Reads the symbols of a page, with the kind requested through the iswiring and
        /// iscablexref flags folded into one type code.
        /// </summary>
        public DataTable GetWiringCableSymbol(bool iswiring, bool iscablexref, int pageid)
        {
            ErrorLog.OutDB("GetWiringCableSymbol", "pageid=" + pageid, true);
            // Encodes the two flags as one code. iswiring=true with iscablexref=false gives 0, the
            // reverse gives 1, and both true gives 2. Both false leaves -1, and that value is
            // still sent to the procedure.
            int type = -1; // 0,iswiring,  1,iscablex, 2,iswiring & iscablex
            if (iswiring & !iscablexref)
                type = 0;
            else if (!iswiring & iscablexref)
                type = 1;
            else if (iswiring & iscablexref)
                type = 2;
            
            DataTable dt = new DataTable("Symbol");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWiringCableSymbol @type,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@type", type));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Page links for the whole current project. This method and the other GetPageLink variants
        /// write no log entry.
        /// </summary>
        public DataTable GetPageLink()
        {
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageLink @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Page links filtered by one symbol id through GetPageLink_p_symbolid.
        /// </summary>
        public DataTable GetPageLinkBySymbolid(int symbolid)
        {
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageLink_p_symbolid @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        public DataTable GetPageLinkByPotential(int pagepotentialid)
        {
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageLink_p_potentialid @potentialid";
                    cmd.Parameters.Add(new SqlParameter("@potentialid", pagepotentialid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Page links filtered by one parent device through GetPageLink_p_parentdevice.
        /// </summary>
        public DataTable GetPageLinkByParentDevice(int parentdeviceid)
        {
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageLink_p_parentdevice @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Returns the rows of GetPageLinkIndex for one parent device.
        /// </summary>
        public DataTable GetPageLinkIndex(int parentdeviceid)
        {
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageLinkIndex @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Returns the first page-link row for a connection point, or null when there is none.
        /// </summary>
        public DataRow GetPageLinkBySymbolCPid(int symbolcpid)
        {
            DataTable dt = new DataTable(string.Empty);
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageLink_p_symbolcpid @symbolcpid";
                    cmd.Parameters.Add(new SqlParameter("@symbolcpid", symbolcpid));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Runs SyncUpdateSymAtt at once and returns whatever result set the procedure produces,
        /// possibly an empty table.
        /// </summary>
        public DataTable SyncUpdateSymAtt(int deviceid, string attname, string attval, string lanno, bool inSubID,string terminalno)
        {
            int isdev = 0;
            // inSubID becomes the integer flag isdev: 1 for true and 0 for false.
            if (inSubID) isdev = 1; else isdev = 0;
            DataTable dt = new DataTable("symbol");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE SyncUpdateSymAtt @devid,@attname,@attval,@lanno,@isdev,@terminalno";
                    cmd.Parameters.Add(new SqlParameter("@devid", deviceid));
                    cmd.Parameters.Add(new SqlParameter("@attname", attname));
                    cmd.Parameters.Add(new SqlParameter("@attval", attval));
                    cmd.Parameters.Add(new SqlParameter("@lanno", lanno));
                    cmd.Parameters.Add(new SqlParameter("@isdev", isdev));
                    // SqlClient does not send a parameter whose Value is null. A null terminalno
                    // therefore has to go in as DBNull.Value so the procedure receives SQL NULL
                    // instead of a missing-parameter error.
                    if (terminalno == null)
                        cmd.Parameters.Add(new SqlParameter("@terminalno", DBNull.Value));
                    else
                        cmd.Parameters.Add(new SqlParameter("@terminalno", terminalno));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
        /// <summary>
        /// Builds the same SyncUpdateSymAtt call as literal SQL text and appends it to sqls without
        /// running it, so the caller decides when to run the collected statements. The isdev flag
        /// is derived the same way as in SyncUpdateSymAtt.
        /// </summary>
        public void SyncUpdateSymAttSql(int deviceid, string attname, string attval, string lanno, bool inSubID, string terminalno, List<string> sqls)
        {
            int isdev = 0;
            if (inSubID) isdev = 1; else isdev = 0;
                // A null terminalno becomes the bare keyword NULL. Any other value is quoted with
                // embedded single quotes doubled, so 3'A becomes '3''A'.
                string terminalnoSql = terminalno == null ? "NULL" : "'" + terminalno.Replace("'", "''") + "'";
                // attname, attval and lanno are quoted the same way and must not be null, since
                // Replace is called on each. deviceid and isdev are written unquoted as integers.
                // For example, 42, Color, Red, lanno 1, inSubID true and a null terminalno give
                // exec SyncUpdateSymAtt 42,'Color','Red','1',1,NULL.
                string s= string.Format("exec SyncUpdateSymAtt {0},'{1}','{2}','{3}',{4},{5}", deviceid, attname.Replace("'","''"), attval.Replace("'", "''"), lanno.Replace("'", "''"), isdev, terminalnoSql);
                sqls.Add(s);
        }
        /// <summary>
        /// Reads the synchronised symbol attributes of a device through GetSyncSymAtt, with the
        /// same mapping from inSubID to isdev used by SyncUpdateSymAtt.
        /// </summary>
        public DataTable GetSyncSymAtt(int deviceid, bool inSubID)
        {
            int isdev = 0;
            if (inSubID) isdev = 1; else isdev = 0;
            DataTable dt = new DataTable("symbol");
            bool RetryQry = false;
            do
            {
                try
                {
                    if (RetryQry || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSyncSymAtt @devid,@isdev";
                    cmd.Parameters.Add(new SqlParameter("@devid", deviceid));
                    cmd.Parameters.Add(new SqlParameter("@isdev", isdev));
                    da.Fill(dt);
                    RetryQry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) RetryQry = true;
                }
            } while (RetryQry);
            return dt;
        }
    }    
}
