/*
 * Partial SqlServerProject data-access methods that read devices, cables, terminals, boxes, pages
 * and related rows from SQL Server. Each runs a named server procedure and returns the result as a
 * DataTable, DataRow or string. Nearly every method follows one pattern: open the connection if it
 * is closed or a retry is pending, clear and rebuild the shared cmd with one EXECUTE statement and
 * its SqlParameters, fill a new table through da, and repeat the attempt when CheckConn accepts
 * the SqlException. The _Conn, cmd, da and m_projectId members are shared by all of these methods,
 * so each one must reset cmd's parameters before adding its own. Several prefix lookups can
 * instead filter a caller-supplied parent-device table in memory with DataTable.Select.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BRISATIX.ECAD.API.BasicType;
namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// Runs GetSyncParentDeviceAtt for deviceid, with inSubID sent as an int flag, and returns
        /// every row in a table named "symbol". Unlike the other methods here, it sets loop back to
        /// false when CheckConn rejects the exception. A failed attempt therefore always ends the
        /// loop and returns whatever dt holds.
        /// </summary>
        public DataTable GetSyncParentDeviceAtt(int deviceid, bool inSubID)
        {
            int convertInSubID = 0;
            // The procedure takes an int flag, so true becomes 1 and false becomes 0; the initial
            // 0 already covers the else branch.
            if (inSubID)
            {
                convertInSubID = 1;
            }
            else
            {
                convertInSubID = 0;
            }
            DataTable dt = new DataTable("symbol");
            // loop is both the retry signal and the reopen trigger: after a reconnectable failure
            // it forces OpenConnection on the next pass even if _Conn does not report Closed.
            bool loop = false;
            do
            {
                try
                {
                    // Opening only when the state is Closed avoids reconnecting on every call; any
                    // other state, such as Broken, is handled only through the retry path.
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    // cmd is shared by every method in this class, so parameters left from the
                    // previous call must be removed before this call's ones are added.
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    // string.Format with no arguments returns the text unchanged; the values reach
                    // the server only through the SqlParameters below, matched by the @names in
                    // the text.
                    cmd.CommandText = string.Format("EXECUTE GetSyncParentDeviceAtt @devid,@isdev");
                    cmd.Parameters.Add(new SqlParameter("@devid", deviceid));
                    cmd.Parameters.Add(new SqlParameter("@isdev", convertInSubID));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    // CheckConn decides whether the error calls for a reconnect; true repeats the
                    // whole attempt, reopening the connection and rebuilding cmd first.
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                    else
                    {
                        loop = false;
                    }
                }
            } while (loop);
            return dt;
        }

        /// <summary>
        /// Looks up one device by devname within the current project (m_projectId) through
        /// GetDevInfoByName. Returns the first row of the result, or null when nothing comes back.
        /// If the first attempt fails with an error CheckConn rejects, dt stays empty and null is
        /// returned, the same as for a name with no match.
        /// </summary>
        public DataRow GetDevInfoByName(string devname)
        {
            // ErrorLog.OutDB receives the method name before any database access; it runs once per
            // call, not once per retry.
            ErrorLog.OutDB("GetDevInfoByName", string.Empty, true);
            DataTable dt = new DataTable("DevInfo");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetDevInfoByName @devname,@projectid");
                    cmd.Parameters.Add(new SqlParameter("@devname", devname));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    // There is no else branch here, so loop keeps whatever value it had before
                    // this attempt.
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            // Only the first row is used; any further rows returned by the procedure are ignored.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every row GetDevInfo yields for the current project in a table named "DevInfo".
        /// An empty table means either no rows or a first attempt that failed without CheckConn
        /// accepting the error.
        /// </summary>
        public System.Data.DataTable GetDevInfo()
        {
            ErrorLog.OutDB("GetDevInfo", string.Empty, true);
            DataTable dt = new DataTable("DevInfo");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetDevInfo @projectid");
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        /// <summary>
        /// Passes cpid, pdevid and the three strings preIns, preLoc and preDev to
        /// GetTargetInforByCP. Returns the first resulting row, or null when the procedure returns
        /// none.
        /// </summary>
        public DataRow GetTargetInforByCP(int cpid, int pdevid, string preIns, string preLoc, string preDev)
        {
            DataTable dt = new DataTable("TargetInfo");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetTargetInforByCP @cpid,@pdevid,@preIns,@preLoc,@preDev");
                    cmd.Parameters.Add(new SqlParameter("@cpid", cpid));
                    cmd.Parameters.Add(new SqlParameter("@pdevid", pdevid));
                    cmd.Parameters.Add(new SqlParameter("@preIns", preIns));
                    cmd.Parameters.Add(new SqlParameter("@preLoc", preLoc));
                    cmd.Parameters.Add(new SqlParameter("@preDev", preDev));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            // The returned DataRow stays attached to dt, so callers can read any column the
            // procedure produced by name even though the table itself is not returned.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        public DataRow GetCableFromLine(int lineid, PotentialBranchMode mode)
        {
            DataTable dt = new DataTable("Cable");
            int iModel = 0;
            // Only PotentialBranchMode.BranchMode maps to 1; every other value of mode sends 0.
            if (mode == PotentialBranchMode.BranchMode)
            {
                iModel = 1;
            }
            else
            {
                iModel = 0;
            }
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetCableFromLine @lineid,@isbranch");
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    cmd.Parameters.Add(new SqlParameter("@isbranch", iModel));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first row GetCableFromBranch gives for branchid, or null when the procedure
        /// returns no rows.
        /// </summary>
        public DataRow GetCableFromBranch(int branchid)
        {
            DataTable dt = new DataTable("cable");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetCableFromBranch @branchid");
                    cmd.Parameters.Add(new SqlParameter("@branchid", branchid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same single-row pattern for lineid through GetTerminalFromLine; null means no terminal
        /// row came back.
        /// </summary>
        public DataRow GetTerminalFromLine(int lineid)
        {
            DataTable dt = new DataTable("Terminal");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetTerminalFromLine @lineid");
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all rows of the procedure GetSortedTerminalno for parentdeviceid; the procedure
        /// name differs from the method name. The row order is whatever the procedure returns,
        /// since nothing is sorted here.
        /// </summary>
        public DataTable GetSortedTerNo(int parentdeviceid)
        {
            DataTable dt = new DataTable("terminalno");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSortedTerminalno @devid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@devid", parentdeviceid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Convenience overload that always queries the database, because passing null for the
        /// parent-device table makes GetSortedPDevName2 skip its in-memory path.
        /// </summary>
        public System.Data.DataTable GetSortedPDevName(string preStr, bool isTempDeviceID)
        {
            return GetSortedPDevName2(preStr, isTempDeviceID, null);
        }

        public DataTable GetSortedPDevName2(string preStr, bool isTempDeviceID, System.Data.DataTable dtParentDevice)
        {
            int convertDeviceID = 0;
            if (isTempDeviceID)
            {
                convertDeviceID = 1;
            }
            else
            {
                convertDeviceID = 0;
            }
            // The in-memory path is used only for non-temporary ids; a temporary-id request always
            // goes to the server even if a table is passed.
            if ((convertDeviceID == 0) && (dtParentDevice != null))
            {
                DataTable temp = new DataTable("parentdevice");
                // Clone copies the schema but no rows, so temp gets the same columns and table
                // name as dtParentDevice, replacing the table constructed on the line above.
                temp = dtParentDevice.Clone();
                // Single quotes are doubled to keep the filter literal valid: preStr "K'1" gives
                // name like 'K''1%'. A null preStr becomes an empty prefix, so the filter is name
                // like '%' and matches every row whose name is not null.
                string expStr = string.Format("name like '{0}%'", (preStr ?? string.Empty).Replace("'", "''"));
                // Select returns the matching rows ordered by the anum column descending, so the
                // largest anum comes first. dtParentDevice must have name and anum columns or
                // Select throws.
                DataRow[] rows = dtParentDevice.Select(expStr, "anum desc");
                if ((rows != null) && (rows.Length > 0))
                {
                    foreach (DataRow row in rows)
                    {
                        // ItemArray copies the values into a new row of temp, because a DataRow
                        // that already belongs to dtParentDevice cannot be added to another table.
                        temp.Rows.Add(row.ItemArray);
                    }
                }
                // When no row matches, an empty temp that still carries the full schema is
                // returned.
                return temp;
            }

            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSortedPDevName @preStr,@projectid,@issymbol");
                    // On the server path preStr is passed as given, without the quote doubling
                    // used by the in-memory filter, because a SqlParameter carries it as a value
                    // rather than as expression text.
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@preStr", preStr));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@issymbol", convertDeviceID));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        /// <summary>
        /// Returns all rows from GetParentDeviceBySymbloc for symbolname and locid in a table named
        /// "parentdevice".
        /// </summary>
        public DataTable GetParentDeviceBySymbloc(string symbolname, int locid)
        {
            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetParentDeviceBySymbloc @symbolname,@locid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@symbolname", symbolname));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", locid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        public DataTable GetSortedPDevNameInLine(string preStr, int pgid, string lineno)
        {
            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSortedPDevNameInLine @preStr,@pageid,@lineno");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@preStr", preStr));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pgid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@lineno", lineno));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        public DataTable GetSortedPDevNameInPage(string preStr, int pgid)
        {
            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSortedPDevNameInPage @preStr,@pageid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@preStr", preStr));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pgid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        /// <summary>
        /// Location-scoped counterpart of GetSortedPDevName2. With non-temporary ids and a supplied
        /// dtParentDevice, it filters that table by locationid and name prefix. Otherwise it calls
        /// GetSortedPDevNameInLoc with the prefix, locid and the 0/1 flag.
        /// </summary>
        public DataTable GetSortedPDevNameInLoc2(string preStr, int locid, bool isTempDeviceID, DataTable dtParentDevice)
        {
            int convertDeviceID = 0;
            if (isTempDeviceID)
            {
                convertDeviceID = 1;
            }
            else
            {
                convertDeviceID = 0;
            }

            //表格中所取的必须是已经布置的数据。
            if ((convertDeviceID == 0) && (dtParentDevice != null))
            {
                DataTable temp = new DataTable("parentdevice");
                temp = dtParentDevice.Clone();
                // For locid 7 and preStr "Q", the expression is (locationid=7) AND (name like
                // 'Q%'), so a row is kept only when both conditions hold. The table needs
                // locationid, name and anum columns, or Select throws.
                string expStr = string.Format("(locationid={0}) AND (name like '{1}%')", locid, (preStr ?? string.Empty).Replace("'", "''"));
                DataRow[] rows = dtParentDevice.Select(expStr, "anum desc");
                if ((rows != null) && (rows.Length > 0))
                {
                    foreach (DataRow row in rows)
                    {
                        temp.Rows.Add(row.ItemArray);
                    }
                }
                return temp;
            }

            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSortedPDevNameInLoc @preStr,@locid,@issymbol");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@preStr", preStr));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", locid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@issymbol", convertDeviceID));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Overload that always queries the server by passing null for the parent-device table.
        /// </summary>
        public DataTable GetSortedPDevNameInLoc(string preStr, int locid, bool isTempDeviceID)
        {
            return GetSortedPDevNameInLoc2(preStr, locid, isTempDeviceID, null);
        }

        /// <summary>
        /// Installation-scoped overload; passing null makes GetSortedPDevNameInIns2 take the server
        /// path every time.
        /// </summary>
        public DataTable GetSortedPDevNameInIns(string preStr, int insid, bool isTempDeviceID)
        {
            return GetSortedPDevNameInIns2(preStr, insid, isTempDeviceID, null);
        }
        public System.Data.DataTable GetSortedPDevNameInIns2(string preStr, int insid, bool isTempDeviceID, System.Data.DataTable dtParentDevice)
        {
            int convertDeviceID = 0;
            if (isTempDeviceID)
            {
                convertDeviceID = 1;
            }
            else
            {
                convertDeviceID = 0;
            }
            if ((convertDeviceID == 0) && (dtParentDevice != null))
            {
                DataTable temp = new DataTable("parentdevice");
                temp = dtParentDevice.Clone();
                // For insid 3 and preStr "M", the filter reads (installationid=3) AND (name like
                // 'M%'); the table must have installationid, name and anum columns or Select
                // throws.
                string expStr = string.Format("(installationid={0}) AND (name like '{1}%')", insid, (preStr ?? string.Empty).Replace("'", "''"));
                DataRow[] rows = dtParentDevice.Select(expStr, "anum desc");
                if ((rows != null) && (rows.Length > 0))
                {
                    foreach (DataRow row in rows)
                    {
                        temp.Rows.Add(row.ItemArray);
                    }
                }
                return temp;
            }

            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSortedPDevNameInIns @preStr,@insid,@issymbol");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@preStr", preStr));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@insid", insid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@issymbol", convertDeviceID));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        public DataTable GetBoxFromPoint(int pageid, int locid, double x, double y)
        {
            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetBoxFromPoint @pageid,@locid,@dx,@dy");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", locid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dx", x));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dy", y));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Overload without a location that calls the separate procedure GetBoxFromPoint1. Returns
        /// only its first row, or null when no row comes back.
        /// </summary>
        public DataRow GetBoxFromPoint(int pageid, double x, double y)
        {
            DataTable dt = new DataTable("parentdevice");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetBoxFromPoint1 @pageid,@dx,@dy");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dx", x));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@dy", y));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the rows GetSymAttInfoByDeviceID yields for the strings ins, loc and deviceid,
        /// the attribute name attname and pageid. Here deviceid is a string, not an int id.
        /// </summary>
        public DataTable GetSymAttInfoByDeviceID(string ins, string loc, string deviceid, string attname, int pageid)
        {
            DataTable dt = new DataTable("symatt");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSymAttInfoByDeviceID @ins,@loc,@deviceid,@attname,@pageid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@deviceid", deviceid));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@attname", attname));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Evaluates the scalar function fn_HasUnsavedFlagForModify for the current project and
        /// pageid, returning true for any nonzero result. It neither opens the connection nor
        /// retries. A SqlException is passed to ErrorLog.ShowError and reported as false.
        /// </summary>
        public bool HasUnsavedFlagForModify(int pageid)
        {
            try
            {
                cmd.Parameters.Clear();
                // Both values are ints, so for project 5 and page 12 the text becomes select
                // dbo.fn_HasUnsavedFlagForModify(5,12).
                cmd.CommandText = "select dbo.fn_HasUnsavedFlagForModify(" + m_projectId + "," + pageid + ")";
                cmd.CommandType = System.Data.CommandType.Text;
                Object Result = cmd.ExecuteScalar();
                // The unboxing cast needs the function to return an int; a null, DBNull or
                // other-typed result throws here, and only SqlException is caught below.
                int value = (int)Result;
                if (value == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                ErrorLog.ShowError(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the GetRW_Page rows for the current project in a table named "PageList".
        /// </summary>
        public System.Data.DataTable GetRW_Page()
        {
            DataTable dt = new DataTable("PageList");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetRW_Page @projectid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Returns the GetRW_Way rows for the pair page1id and page2id in the current project; the
        /// result table is created with an empty name.
        /// </summary>
        public System.Data.DataTable GetRW_Way(int page1id, int page2id)
        {
            DataTable dt = new DataTable(string.Empty);
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetRW_Way @projectid,@page1id,@page2id");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@page1id", page1id));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@page2id", page2id));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Same shape as GetRW_Way but runs GetRW_Branch, returning every row for the two page ids.
        /// </summary>
        public System.Data.DataTable GetRW_Branch(int page1id, int page2id)
        {
            DataTable dt = new DataTable(string.Empty);
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetRW_Branch @projectid,@page1id,@page2id");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@page1id", page1id));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@page2id", page2id));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Runs GetPLCFunctionText with ins, loc, pdev, addvalue and the project id, and returns
        /// the first column of the first row as text. An empty result gives string.Empty, and a
        /// DBNull cell also becomes an empty string through DBNull.ToString.
        /// </summary>
        public string GetPLCFunctionText(string ins, string loc, string pdev, string addvalue)
        {
            DataTable dt = new DataTable(string.Empty);
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetPLCFunctionText @ins,@loc,@pdev,@addvalue,@projectid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pdev", pdev));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@addvalue", addvalue));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                // Any other columns or rows the procedure returns are ignored.
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the first row GetInsLocByXY gives for point (x, y) on pageid, or null when the
        /// point yields no row.
        /// </summary>
        public DataRow GetInsLocByXY(double x, double y, int pageid)
        {
            DataTable dt = new DataTable("insloc");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetInsLocByXY @x,@y,@pageid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x", x));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y", y));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every row from GetSymDevForBuildNextSubID for pdevid, without further
        /// processing.
        /// </summary>
        public DataTable GetSymDevForBuildNextSubID(int pdevid)
        {
            DataTable dt = new DataTable(string.Empty);
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSymDevForBuildNextSubID @pdevid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pdevid", pdevid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            }
            while (loop);
            return dt;
        }
        /// <summary>
        /// Returns all GetSchematicTerminal rows for the current project, using the same retry
        /// pattern as the other project-wide queries.
        /// </summary>
        public DataTable GetSchematicTerminal()
        {
            DataTable dt = new DataTable(string.Empty);
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetSchematicTerminal @projectid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
        }

        /// <summary>
        /// Counterpart of GetSchematicTerminal that runs GetPanelTerminal for the current project
        /// and returns every row.
        /// </summary>
        public System.Data.DataTable GetPanelTerminal()
        {
            DataTable dt = new DataTable(string.Empty);
            bool loop = false;
            do
            {
                try
                {
                    if (loop || (_Conn.State == System.Data.ConnectionState.Closed))
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("EXECUTE GetPanelTerminal @projectid");
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        loop = true;
                    }
                }
            } while (loop);
            return dt;
       }
    }
}
