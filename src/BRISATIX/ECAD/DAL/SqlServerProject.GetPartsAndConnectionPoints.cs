/*
 * Reads project data from SQL Server by running stored procedures: cross-reference symbols,
 * fields, part numbers, device part numbers, parent device attributes and symbol connection
 * points. Each database query follows the same sequence on the shared cmd and da fields: clear the
 * old parameters, set an EXECUTE text, bind the values, then fill a DataTable created before the
 * retry loop. A SqlException goes to CheckConn. When CheckConn returns true, the flag b forces
 * OpenConnection(m_projectId) and another attempt; otherwise the error is dropped and whatever the
 * table holds is returned. Single-row lookups return the first row or null, and table lookups
 * return the table even when it is empty. GetFieldFromPage is the only method with a result cache,
 * and GetPartNo3 can search a preloaded table instead of querying.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {

        /// <summary>
        /// Returns the first row the procedure yields for the id, or null. Null also comes back
        /// when a SqlException was rejected by CheckConn, so callers cannot tell a missing symbol
        /// from a failed query.
        /// </summary>
        public DataRow GetCrossRefSymbolById(Int32 crossrefid)
        {
            // Logs the method name and its argument as text (for id 42 the text is
            // "crossrefid=42") before touching the connection, so the entry is written even if the
            // query later fails.
            ErrorLog.OutDB("GetCrossRefSymbolById", "crossrefid=" + crossrefid, true);
            DataTable dt = new DataTable("CorssRefSymbol");
            // b is the retry flag. It is set only when CheckConn accepts an exception, and that
            // keeps the do-while running. Nothing caps the number of attempts, so the loop repeats
            // as long as CheckConn keeps returning true.
            bool b = false;
            do
            {
                try
                {
                    // Reopens when the connection is closed, or whenever the previous attempt was
                    // flagged for retry, whatever State reports at that moment.
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    // cmd is an instance field that every query here reuses. Parameters left by
                    // the previous call would be sent again with this batch, so they must be
                    // cleared before new ones are added.
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The statement is plain text wrapping EXECUTE with named placeholders. The id
                    // travels as a SqlParameter bound below instead of being pasted into the text.
                    cmd.CommandText = "EXECUTE GetCrossRefSymbol_P_id @crossrefsymbolid";
                    cmd.Parameters.Add(new SqlParameter("@crossrefsymbolid", crossrefid));
                    // Fill adds the result rows to dt. On a retry, dt is the same table object as
                    // on the first attempt.
                    da.Fill(dt);
                    // Clearing the flag after a successful fill is what ends the loop.
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    // CheckConn decides whether this exception warrants reconnecting and retrying.
                    // When it returns false, the exception is swallowed here, the loop exits and
                    // the method carries on with dt as it stands, normally with no rows.
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            // Only the first row is used. Any further rows the procedure returns for the same id
            // are ignored.
            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Returns every cross-reference row the procedure yields for a device. An empty table
        /// means either no matches or a rejected SqlException.
        /// </summary>
        public DataTable GetCrossRefFromDevice(Int32 deviceid)
        {
            ErrorLog.OutDB("GetCrossRefFromDevice", "deviceid=" + deviceid, true);
            // The table is named after the cross-reference symbol data even though the key here is
            // a device id. Callers that look tables up by name get the same name from all four
            // cross-reference methods.
            DataTable dt = new DataTable("CorssRefSymbol");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetCrossRefSymbol_P_deviceid @deviceid";
                    cmd.Parameters.Add(new SqlParameter("@deviceid", deviceid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Page-scoped counterpart of GetCrossRefFromDevice, with the same retry loop and an empty
        /// table on no match or dropped error.
        /// </summary>
        public DataTable GetCrossRefFromPage(Int32 pageid)
        {
            ErrorLog.OutDB("GetCrossRefFromPage", "pageid=" + pageid, true);
            DataTable dt = new DataTable("CorssRefSymbol");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetCrossRefSymbol_P_pageid @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// This overload narrows the page query by a subtype string and, unlike the single-argument
        /// overload, writes no log entry.
        /// </summary>
        public DataTable GetCrossRefFromPage(Int32 pageid, string subtype)
        {
            DataTable dt = new DataTable("CorssRefSymbol");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Both values are bound in the order the placeholders appear. The procedure
                    // receives pageid first, then subtype.
                    cmd.CommandText = "EXECUTE GetCrossRefSymbol_P_subtype @pageid,@subtype";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new SqlParameter("@subtype", subtype));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }


        /// <summary>
        /// Returns the Field rows of a page, optionally served from s_cache_GetFieldFromPage when
        /// usingCache is on.
        /// </summary>
        public DataTable GetFieldFromPage(Int32 pageid)
        {
            ErrorLog.OutDB("GetFieldFromPage", "pageid=" + pageid, true);

            // The key depends only on pageid. For page 7 it is "GetFieldFromPage: pageid=7", so
            // every call for that page shares one entry.
            string cache_key = "GetFieldFromPage: pageid=" + pageid;
            if (usingCache)
            {
               // A cached table is returned only when it is non-null and has rows. An entry
               // holding an empty table falls through to a fresh query, so pages without fields
               // reach the database on every call.
               if(s_cache_GetFieldFromPage.ContainsKey(cache_key)) 
               {
                  // The cached DataTable object itself is handed out, not a copy. A caller that
                  // adds, removes or edits rows changes what later callers of the same page
                  // receive.
                  DataTable dt =  s_cache_GetFieldFromPage[cache_key];
                  if (dt != null && dt.Rows.Count > 0)
                        return dt;
               }
            }

          

            // A new table is built for each query rather than refilling the cached one, so callers
            // already holding the old cached table keep their rows unchanged.
            DataTable dt1 = new DataTable("Field");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetField_P_pageid @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt1);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            // The result is stored even when it is empty, including the case where a rejected
            // SqlException left it empty. The check above never serves such an entry, and the next
            // query for the page overwrites it.
            if (usingCache)
            {
                s_cache_GetFieldFromPage[cache_key] = dt1;
            }
            return dt1;
        }

        /// <summary>
        /// Returns the fields of the given insid. The log entry carries an empty argument string,
        /// so it does not record which insid was requested.
        /// </summary>
        public DataTable GetFieldFromIns(Int32 insid)
        {
            ErrorLog.OutDB("GetFieldFromIns", "", true);
            DataTable dt = new DataTable("Field");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetField_P_ins @insid";
                    cmd.Parameters.Add(new SqlParameter("@insid", insid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }


        /// <summary>
        /// Returns the fields of the given locid. No cache is involved, so each call queries the
        /// database.
        /// </summary>
        public DataTable GetFieldFromLoc(Int32 locid)
        {
            ErrorLog.OutDB("GetFieldFromLoc", "locid=" + locid, true);
            DataTable dt = new DataTable("Field");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetField_P_loc @locid";
                    cmd.Parameters.Add(new SqlParameter("@locid", locid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }

        /// <summary>
        /// Looks up one field by its handle within a page. The handle is bound as a string, and
        /// both values must match the procedure's expectations to return a row.
        /// </summary>
        public DataRow GetFieldByHandle(string handle, Int32 pageid)
        {
            ErrorLog.OutDB("GetFieldByHandle", "handle=" + handle + "&pageid=" + pageid, true);
            DataTable dt = new DataTable("Field");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetField_P_handle @handle,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@handle", handle));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            // The first matching row is returned. Null means either no field with that handle on
            // the page or a dropped SqlException.
            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Single-row lookup by field id. It logs the id and returns null when nothing came back.
        /// </summary>
        public DataRow GetFieldById(int id)
        {
            ErrorLog.OutDB("GetFieldById", "id=" + id, true);
            DataTable dt = new DataTable("Field");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetField_P_id @fieldid";
                    cmd.Parameters.Add(new SqlParameter("@fieldid", id));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Same shape as GetFieldByHandle but runs the texthandle procedure, so the same handle
        /// string may match a different field or none.
        /// </summary>
        public DataRow GetFieldByTextHandle(string handle, Int32 pageid)
        {
            ErrorLog.OutDB("GetFieldByTextHandle", "handle=" + handle + "&pageid=" + pageid, true);
            DataTable dt = new DataTable("Field");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetField_P_texthandle @handle,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@handle", handle));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        public DataTable GetPartNo()
        {
            ErrorLog.OutDB("GetPartNo", "", true);
            DataTable dt = new DataTable("PartNumbers");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPartNo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Another project-wide query scoped by m_projectId. It returns the procedure's rows
        /// unfiltered, possibly an empty table.
        /// </summary>
        public DataTable GetPartNumberData()
        {
            ErrorLog.OutDB("GetPartNumberData", "", true);
            DataTable dt = new DataTable("PartNumberdata");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPartNumberData @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }
        /// <summary>
        /// Always goes to the database, because it passes null as the preloaded table to
        /// GetPartNo3.
        /// </summary>
        public DataRow GetPartNo2(string partno)
        {
            return GetPartNo3(partno,null);
        }
        /// <summary>
        /// Finds one part-number row. With a preloaded table it searches in memory and never
        /// touches the connection; with null it runs GetPartNo_P_partno for the current project.
        /// </summary>
        public DataRow GetPartNo3(string partno, DataTable dtPartNumber)
        {
            ErrorLog.OutDB("GetPartNo3", "partno=" + partno, true);

            //20190424 优化此查询
            if (dtPartNumber != null)
            {
              // Builds a DataColumn expression. Single quotes in the part number are doubled so
              // they stay inside the literal, and null becomes an empty string. For partno A'B and
              // project 5 the filter is part_number='A''B' AND projectid=5.
              string filter = string.Format("part_number='{0}' AND projectid={1}", (partno ?? string.Empty).Replace("'", "''"), m_projectId);
              // The preloaded table must have part_number and projectid columns. If either is
              // missing, DataTable.Select throws an EvaluateException, which is not caught here.
              DataRow[] dRows = dtPartNumber.Select(filter);
              if (dRows != null && dRows.Length > 0)
                {
                    // Only the first match is returned. Duplicate part numbers in the preloaded
                    // table are not reported.
                    return dRows[0];
                }
              else
                {
                    return null;
                }
                 
            }
            else
            {
                // Database path: the same retry loop as the other lookups, binding the raw partno
                // (no quote doubling is needed for a parameter) together with m_projectId.
                DataTable dt = new DataTable("PartNumber");
                bool b = false;
                do
                {
                    try
                    {
                        if (b || _Conn.State == ConnectionState.Closed)
                            OpenConnection(m_projectId);


                        cmd.Parameters.Clear();
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = "EXECUTE GetPartNo_P_partno @partno,@projectid";
                        cmd.Parameters.Add(new SqlParameter("@partno", partno));
                        cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                        da.Fill(dt);
                        b = false;
                    }
                    catch (SqlException OleEx)
                    {
                        if (CheckConn(OleEx))
                            b = true;
                    }
                }
                while (b);

                // Null here covers both an unknown part number and a SqlException that CheckConn
                // rejected.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// Project-wide spare part number list scoped by m_projectId. An empty table is returned on
        /// no data or a dropped error.
        /// </summary>
        public DataTable GetSparePartNumber()
        {
            ErrorLog.OutDB("GetSparePartNumber", "", true);
            DataTable dt = new DataTable("SparePartNumber");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSparePartNumber @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Parameterless overload: all device part numbers of the current project, scoped by
        /// m_projectId.
        /// </summary>
        public DataTable GetDevicePartNo()
        {
            ErrorLog.OutDB("GetDevicePartNo", "", true);
            DataTable dt = new DataTable("DevicePartNo");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevicePartNo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }


        /// <summary>
        /// Device part numbers for one page. Unlike the other overloads it writes no log entry
        /// before querying.
        /// </summary>
        public DataTable GetDevicePartNoByPage(Int32 pageid)
        {
            DataTable dt = new DataTable("DevicePartNo");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevicePartNo_P_pageid @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Device part numbers for a single device id. The overload is chosen by argument count: no
        /// argument gives the project list, an Int32 gives this one.
        /// </summary>
        public DataTable GetDevicePartNo(Int32 deviceid)
        {
            ErrorLog.OutDB("GetDevicePartNo", "deviceid=" + deviceid, true);
            DataTable dt = new DataTable("DevicePartNo");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevicePartNo_P_deviceid @deviceid";
                    cmd.Parameters.Add(new SqlParameter("@deviceid", deviceid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);


            return dt;
        }

        /// <summary>
        /// Device part numbers reached through a symbol id. It returns the full table, which may
        /// hold several rows for one symbol.
        /// </summary>
        public DataTable GetDevicePartNoBySymbol(Int32 symbolid)
        {
            ErrorLog.OutDB("GetDevicePartNoBySymbol", "symbolid=" + symbolid, true);

            DataTable dt = new DataTable("DevicePartNo");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);


                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevicePartNo_P_symbolid @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Single-row lookup of a device part number by its id. It returns null when the id yields
        /// no row or the query error was dropped.
        /// </summary>
        public DataRow GetDevicePartNoById(Int32 devicePartNoid)
        {
            ErrorLog.OutDB("GetDevicePartNoById", "devicePartNoid=" + devicePartNoid, true);
            DataTable dt = new DataTable("DevicePartNo");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevicePartNo_P_id @devicePartnoid";
                    cmd.Parameters.Add(new SqlParameter("@devicePartnoid", devicePartNoid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Returns one attribute of a parent device selected by name, or null. It writes no log
        /// entry, and the result table has an empty name.
        /// </summary>
        public DataRow GetParentDeviceAttribute(Int32 parentdeviceid, string name)
        {
            DataTable dt = new DataTable("");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The name is bound as a string parameter. Whether the procedure compares it
                    // case-sensitively depends on the database, not on this code.
                    cmd.CommandText = "EXECUTE GetParentDeviceAttribute_P_name @parentdeviceid,@name";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    cmd.Parameters.Add(new SqlParameter("@name", name));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Returns all attributes of a parent device as a table. It is the overload without a name
        /// and, like the named one, is not logged.
        /// </summary>
        public DataTable GetParentDeviceAttribute(Int32 parentdeviceid)
        {
            DataTable dt = new DataTable("ParentDeviceAttribute");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDeviceAttribute_P_parentdeviceid @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Looks up a single parent device attribute by its own id rather than by the parent
        /// device. It returns the first row or null.
        /// </summary>
        public DataRow GetParentDeviceAttributeByID(Int32 attributeid)
        {
            DataTable dt = new DataTable("");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDeviceAttribute_P_id @parentdeviceattrid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceattrid", attributeid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Project-wide query scoped by m_projectId that returns the procedure's device info rows,
        /// possibly none.
        /// </summary>
        public DataTable GetDeviceInfoWithoutSymbol()
        {
            ErrorLog.OutDB("GetDeviceInfoWithoutSymbol", "", true);
            DataTable dt = new DataTable("DeviceInfo");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceInfoWithoutSymbol @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Parameterless overload returning the connection-point rows of the whole project. The
        /// Int32 overload below narrows this to one symbol.
        /// </summary>
        public DataTable GetSymbolCP()
        {
            ErrorLog.OutDB("GetSymbolCP", "", true);
            DataTable dt = new DataTable("SymnolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }

        /// <summary>
        /// Looks up connection points at a coordinate on a page. The doubles are sent as parameters
        /// unchanged, so any tolerance or rounding in the match is applied by the procedure, not
        /// here.
        /// </summary>
        public DataTable GetSymbolCPFromXY(double x, double y, Int32 pageid)
        {
            ErrorLog.OutDB("GetSymbolCPFromXY", "x=" + x + "&y=" + y + "&pageid=" + pageid, true);
            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP_P_xy @dx,@dy,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@dx", x));
                    cmd.Parameters.Add(new SqlParameter("@dy", y));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }

        /// <summary>
        /// Returns a single id taken from the first column of the first row GetSymbolCPFromLine
        /// yields, or -1 when there is no row or the SqlException was rejected. The log entry is
        /// written under the name GetSymbolCPFromLine.
        /// </summary>
        public int GetSymbolCPIDFromLine(Int32 lineid, string symboltype, API.BasicType.PotentialBranchMode mode)
        {
            ErrorLog.OutDB("GetSymbolCPFromLine", "lineid=" + lineid, true);

            // The branch mode enum is sent as an int flag: BranchMode maps to 1, and every other
            // enum value maps to 0.
            int mode1 = 0;
            // -1 is the sentinel for "no result". It survives unchanged when no row comes back or
            // when CheckConn rejects the exception.
            int relId = -1;
            if (mode == API.BasicType.PotentialBranchMode.BranchMode) 
                mode1 = 1;
            else 
                mode1 = 0;

            DataTable dt = new DataTable("Symbol");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCPFromLine @lineid,@type,@isbranch";
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    cmd.Parameters.Add(new SqlParameter("@type", symboltype));
                    cmd.Parameters.Add(new SqlParameter("@isbranch", mode1));
                    
                    da.Fill(dt);
                    b = false;
                    // Reads the value inside the try, right after the fill. If that value is
                    // DBNull, Convert.ToInt32 throws InvalidCastException. The catch only takes
                    // SqlException, so that exception leaves the method.
                    if (dt.Rows.Count>0)
                    {
                        relId = Convert.ToInt32(dt.Rows[0][0]);
                    }

                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return relId;
        }

        /// <summary>
        /// Connection points of a page via GetSymbolCPFromPageByType. It takes only the page id,
        /// and any type filtering happens in the procedure.
        /// </summary>
        public DataTable GetSymbolCPFromPageByType(Int32 pageid)
        {
            ErrorLog.OutDB("GetSymbolCPFromPageByType", "pageid=" + pageid, true);

            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCPFromPageByType @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }

        /// <summary>
        /// Same inputs as GetSymbolCPFromXY but runs the _xy1 procedure, so its columns and matches
        /// can differ. Callers should not assume the two tables share a shape.
        /// </summary>
        public DataTable GetSymbolTypeFromCPXY(double x, double y, Int32 pageid)
        {
            ErrorLog.OutDB("GetSymbolTypeFromCPXY", "x=" + x + "&y=" + y + "&pageid=" + pageid, true);
            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP_P_xy1 @dx,@dy,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@dx", x));
                    cmd.Parameters.Add(new SqlParameter("@dy", y));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }

        public DataTable GetSortedSymbolCP(int pageid, double min, double max, bool isx, bool isascending, double endvalue)
        {
            //no implement in sqlserver provider
            return new DataTable("SymnolCP");
        }

        /// <summary>
        /// Connection points of one symbol. Overload resolution picks this version whenever an
        /// Int32 argument is given.
        /// </summary>
        public DataTable GetSymbolCP(Int32 symbolid)
        {
            ErrorLog.OutDB("GetSymbolCP", "symbolid=" + symbolid, true);
            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP_P_symbolid @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

        /// <summary>
        /// Connection points of every symbol under a parent device. The log entry carries no
        /// argument text, so the id is not recorded.
        /// </summary>
        public DataTable GetSymbolCPByParentDevice(Int32 parentdeviceid)
        {
            ErrorLog.OutDB("GetSymbolCPByParentDevice", "", true);
            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP_P_parentdeviceid @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }

        /// <summary>
        /// Connection points for one device id. It is logged without the id, like the parent-device
        /// variant.
        /// </summary>
        public DataTable GetSymbolCPByDevice(Int32 deviceid)
        {
            ErrorLog.OutDB("GetSymbolCPByDevice", "", true);

            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP_P_deviceid @deviceid";
                    cmd.Parameters.Add(new SqlParameter("@deviceid", deviceid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);
            return dt;
        }
        /// <summary>
        /// Connection points of all symbols on a page. It is not logged and, like the other table
        /// queries, returns an empty table rather than null on no data.
        /// </summary>
        public DataTable GetSymbolCPByPage(Int32 pageid)
        {
            DataTable dt = new DataTable("SymbolCP");
            bool b = false;
            do
            {
                try
                {
                    if (b || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolCP_P_pageid @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    b = false;
                }
                catch (SqlException OleEx)
                {
                    if (CheckConn(OleEx))
                        b = true;
                }
            }
            while (b);

            return dt;
        }

    }
}
