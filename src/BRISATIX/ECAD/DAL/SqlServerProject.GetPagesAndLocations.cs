/*
 * Reads project data from SQL Server into ADO.NET tables and rows: pages, page formats,
 * descriptions, installations, locations and devices. One private step also fills in drawing-mode
 * and part-number columns on a device table. Nearly every public method follows one pattern:
 * reopen the connection when it is closed or a retry is due, reset the shared command, name a
 * stored procedure with its parameters, fill a fresh DataTable through the shared adapter, and
 * retry when CheckConn accepts the SqlException. Because cmd, da and _Conn are instance members,
 * calls on one instance from different threads would overwrite the same command's text and
 * parameters. Single-record lookups return the first row or null, and list lookups return the
 * table, which is empty when nothing matched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject:ProjectDb 
    {
        #region Get

        /// <summary>
        /// Fills the "drawingmode" and "multiple" columns of every row in dtDevice in place. Each
        /// row needs a "deviceid" column. drawingMode picks the mode whose symbols are compared
        /// against device part numbers, and only "Panel Layout Mode" and "Wiring Diagram Mode"
        /// (matched ignoring case) trigger that comparison. The ref parameter is never reassigned,
        /// so callers see the changes only through the rows they already hold.
        /// </summary>
        private void SetModeAndMultipleColumns(string drawingMode, ref DataTable dtDevice)
        {

            string sql="";
            // One query lists every distinct (drawing mode, device) pair of the project; it is
            // filtered per device in memory below instead of querying once per device.
            sql = "select distinct drawingmode, device_id from Symbol where project_id=" + m_projectId + " order by device_id";
            DataTable dtSymbol = GetTableBySQL(sql);

            // Part numbers and quantities placed on symbols of the requested drawing mode, tagged
            // with the owning device. This text only runs when the mode qualifies, and it must run
            // before sql is reassigned to the device part-number query.
            sql = "SELECT SymbolPartNo.symbol_id, SymbolPartNo.partnumber,SymbolPartNo.quantity, Symbol.device_id FROM Symbol INNER JOIN SymbolPartNo ON Symbol.id = SymbolPartNo.symbol_id ";
            sql += "where Symbol.drawingmode='" + drawingMode + "' AND SymbolPartNo.project_id=" + m_projectId;
            DataTable dtPartNoM = null;
            DataTable dtPartNoD = null;
            // derived stays true only for the two modes named here; for any other mode both
            // part-number tables stay null and only the drawingmode column is written.
            bool derived = true;
            if (string.Compare(drawingMode, "Panel Layout Mode", true) != 0
                && string.Compare(drawingMode, "Wiring Diagram Mode", true) != 0)
            {
                derived = false;
            }

            if (derived)
            {

                dtPartNoM = GetTableBySQL(sql);

                // Part numbers attached directly to devices; these are the reference list the
                // symbol part numbers are checked against.
                sql = "select partnumber,quantity, device_id from device_partnumber WHERE project_id=" + m_projectId;
                dtPartNoD = GetTableBySQL(sql);

            }
            // Each device row is handled on its own; a continue below only ends the part-number
            // check for that row, after its drawingmode has already been written.
            foreach (DataRow row in dtDevice.Rows)
            {

                // deviceid goes straight into the filter expressions "device_id=" + deviceid, so
                // it has to be numeric text; an empty value would leave the filter without a
                // right-hand side.
                string deviceid = row["deviceid"].ToString();
                //mode
                if (dtSymbol != null)
                {
                    // Collects every mode this device has symbols in.
                    DataRow[] rows = dtSymbol.Select("device_id=" + deviceid);
                    string mode = string.Empty;
                    if (rows.Length > 0)
                    {
                        // Joins the modes with commas: two rows "Wiring Diagram Mode" and "Panel
                        // Layout Mode" give "Wiring Diagram Mode,Panel Layout Mode", in the order
                        // the query returned them within that device. A device with no symbols
                        // gets an empty string.
                        mode = rows[0]["drawingmode"].ToString();
                        for (int i = 1; i < rows.Length; i++)
                        {
                            mode = mode + "," + rows[i]["drawingmode"].ToString();
                        }
                    }
                    // The column is overwritten whenever the symbol query returned a table, even
                    // with an empty value; only a null table leaves it untouched.
                    row["drawingmode"] = mode;
                }



                // Part-number comparison. "multiple" ends as "0" when no symbol of this mode
                // carries a part number for the device, "1" when some do but not as one exact
                // match, and an empty string when exactly one symbol carries the device's whole
                // set.
                if (derived && dtPartNoD != null)
                {
                    //dependent

                    DataRow[] drows = dtPartNoD.Select("device_id=" + deviceid);


                    //没有设备联动数据返回
                    if (drows == null || drows.Length == 0)
                    {
                        // A device without any part numbers keeps whatever "multiple" value the
                        // row already had.
                        continue;
                    }
                    // A single part number with quantity 1, or with a quantity that doesn't parse
                    // as an int, is also left untouched. Only devices with two or more part rows,
                    // or one part with quantity 2 or more, go on to be checked.
                    if (drows.Length == 1)
                    {
                        int num = 1;
                        if (!int.TryParse(drows[0]["quantity"].ToString(), out num) || num <= 1)
                        {
                            continue;
                        }
                    }

                    // When the mode query returned no table, the device is marked "0", the same as
                    // when no symbol carries its parts.
                    if (dtPartNoM == null)
                    {
                        row["multiple"] = "0";
                        continue;
                    }

                    // Symbol part numbers for this device within the chosen mode.
                    DataRow[] mrows = dtPartNoM.Select("device_id=" + deviceid);
                    if (mrows == null || mrows.Length == 0)
                    {
                        row["multiple"] = "0";
                    }
                    else
                    {
                        row["multiple"] = "1";
                    }

                    // Builds keys from part number and quantity, e.g. part "X1" with quantity 2
                    // becomes "X1AND2", so a match needs both to agree.
                    List<string> spns = new List<string>();
                    for (int i = 0; i < drows.Length; i++)
                    {
                        spns.Add(drows[i]["partnumber"].ToString() + "AND" + drows[i]["quantity"]);
                    }

                    // Removes one device key per matching symbol key. List.Remove takes out only
                    // the first occurrence, so a part listed twice on the device needs two
                    // matching symbol entries. When mrows is empty nothing is removed, spns keeps
                    // at least one key and "0" stays final.
                    for (int i = 0; i < mrows.Length; i++)
                    {
                        string spn = mrows[i]["partnumber"].ToString() + "AND" + mrows[i]["quantity"];
                        if (spns.Contains(spn))
                        {
                            spns.Remove(spn);
                        }
                    }


                    // Finds the distinct symbols of this device in the chosen mode that carry any
                    // part number.
                    sql = "SELECT distinct SymbolPartNo.symbol_id FROM Symbol INNER JOIN SymbolPartNo ON Symbol.id = SymbolPartNo.symbol_id ";
                    sql += "Where Symbol.device_id=" + deviceid + " AND Symbol.drawingmode='" + drawingMode +
                               "' AND Symbol.project_id>0";
                    DataTable dtmorder = GetTableBySQL(sql);
                    // Example: device parts "X1AND2" only, with one symbol holding "X1AND2", gives
                    // an empty spns and one symbol id, so "multiple" is cleared. Two symbols each
                    // holding "X1AND2", or one symbol holding "X1AND1", leave it at "1".
                    if (dtmorder != null && dtmorder.Rows.Count == 1 && spns.Count == 0)
                    {
                        row["multiple"] = string.Empty;
                    }

                }
            }
        }
     
        /// <summary>
        /// Returns the device-symbol rows that the stored procedure yields for one symbol within
        /// one drawing mode of the current project, as an empty table when nothing matches.
        /// </summary>
        public DataTable GetDeviceSymbolBySymbolId(int symbolid,string drawingmode)
        {
            ErrorLog.OutDB("GetDeviceSymbolBySymbolId", string.Empty, true);
            // loop is set only after a connection error that CheckConn accepts; it both repeats
            // the body and forces OpenConnection on the next pass, even if the connection state
            // still reads open.
            bool loop = false;
            DataTable dt = new DataTable("DeviceSymbol");
            do
            {
                try
                {
                    // Opens the connection for the current project when it is closed or when
                    // retrying after an error.
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // cmd is shared by every method here, so parameters left from the previous
                    // call have to be cleared first; otherwise they would be sent along with this
                    // procedure's parameters.
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The procedure runs through a text EXECUTE statement whose named placeholders
                    // are bound to the parameters below, so argument values never become part of
                    // the SQL text.
                    cmd.CommandText = "EXECUTE GetDeviceSymbol_P_symbolid @symbolid,@drawingmode,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.Parameters.Add(new SqlParameter("@drawingmode", drawingmode));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    // Fill adds the result rows to dt, which was created empty for this call.
                    da.Fill(dt);
                    // Clearing loop after a successful fill ends the do-while.
                    loop = false;
                }
                catch (SqlException se)
                {
                    // When CheckConn rejects the error on the first pass, the exception is
                    // swallowed and the method returns dt as it stands, possibly empty, so callers
                    // cannot tell a failure from an empty result.
                    if (CheckConn(se))
                    {
                        loop = true;
                        // continue in a do-while jumps to the while test, which sees loop true and
                        // runs the body again.
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        public DataTable GetNextPageNo(string sIns, string sLoc, string sDSet)
        {

            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetNextPageNo", string.Empty, true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetNextPageNo @sIns,@sLoc,@sDoc,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@sIns", sIns));
                    cmd.Parameters.Add(new SqlParameter("@sLoc", sLoc));
                    cmd.Parameters.Add(new SqlParameter("@sDoc", sDSet));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }
        /// <summary>
        /// Returns all page formats of the current project in one table, using the same
        /// reopen-and-retry loop as the other readers.
        /// </summary>
        public DataTable GetPageFormat()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageFormat", string.Empty, true);
            bool loop = false;
            DataTable dt = new DataTable("PageFormat");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageFormat @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Looks up one page format by id. The procedure receives only the id, not the project.
        /// </summary>
        public DataRow GetPageFormatById(int pageformatid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageFormatById", string.Empty, true);
            bool loop = false;
            DataTable dt = new DataTable("PageFormat");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageFormat_P_id @pageformatid";
                    cmd.Parameters.Add(new SqlParameter("@pageformatid", pageformatid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            // Only the first row is used; any further matches are ignored, and no match gives
            // null.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Reads only the size setting of a page format instead of the full row, going through
        /// GetRowBySQL rather than a stored procedure and the retry loop.
        /// </summary>
        public string GetPageFormatSizeById(int pageformatid)
        {
            ErrorLog.OutDB("GetPageFormatSizeById", "pageformatid=" + pageformatid,true);

            // settings is queried as XML: value() takes the size attribute of the first PF
            // element, converts it to nvarchar(50) and returns it under the column name size. The
            // id is an int, so formatting it into the text yields a plain number.
            DataRow row = GetRowBySQL(string.Format("select settings.value('(PF/@size)[1]','nvarchar(50)') as \"size\" from PageFormat where id = {0}", pageformatid));
            if (row != null)
            {
                // A format row whose settings lack the attribute gives DBNull here, whose ToString
                // is an empty string, the same value as the missing-row branch below.
                return row["size"].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns every page of the current project.
        /// </summary>
        public DataTable GetPage()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPage", string.Empty, true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPage @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Returns page information for the whole project; this overload and GetPageInfo1 differ
        /// only in the procedure they call.
        /// </summary>
        public DataTable GetPageInfo()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageInfo", "All Project", true);
            bool loop = false;
            DataTable dt = new DataTable("PageInfomation");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageInfo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Same as the parameterless GetPageInfo but runs the GetPageInfo1 procedure; both fill a
        /// table named "PageInfomation".
        /// </summary>
        public DataTable GetPageInfo1()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageInfo1", "All Project", true);
            bool loop = false;
            DataTable dt = new DataTable("PageInfomation");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageInfo1 @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Page information for one page, passing both the page id and the current project to
        /// GetPageInfoByid.
        /// </summary>
        public DataTable GetPageInfo(Int32 pageid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageInfo", "Pageid", true);
            bool loop = false;
            DataTable dt = new DataTable("PageInfomation");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageInfoByid @pageid,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Pages of one installation; only the installation id reaches the procedure, with no
        /// project id.
        /// </summary>
        public DataTable GetPage(Int32 installationid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPage", "installationid", true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The procedure name's suffix names the key it takes, the same as the other
                    // _P_ procedures below.
                    cmd.CommandText = "EXECUTE GetPage_P_insid @insid";
                    cmd.Parameters.Add(new SqlParameter("@insid", installationid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Pages filtered by both installation id and location id.
        /// </summary>
        public DataTable GetPage(Int32 installationid, Int32 locationid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPage", "installationid&locationid", true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPage_P_insid_locid @insid,@locid";
                    cmd.Parameters.Add(new SqlParameter("@insid", installationid));
                    cmd.Parameters.Add(new SqlParameter("@locid", locationid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// One page by id, returned as the first row or null.
        /// </summary>
        public DataRow GetPageById(Int32 pageid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageById", "pageid", true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPage_P_id @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Finds a page by drawing-set name and page name within the current project; gives the
        /// first row or null.
        /// </summary>
        public DataRow GetPageByName(String ds,String name)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageByName", string.Empty, true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPage_P_name @ds,@name,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@ds", ds));
                    cmd.Parameters.Add(new SqlParameter("@name", name));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Finds a page by its full naming path of installation, location, drawing set and page
        /// names within the current project. Unlike most of its neighbours, it writes no ErrorLog
        /// entry before querying.
        /// </summary>
        public DataRow GetPageByName(string ins, string loc,string ds, string page)
        {
            DataTable dt = new DataTable("Page");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPageByName @ins,@loc,@ds,@page,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new SqlParameter("@ds", ds));
                    cmd.Parameters.Add(new SqlParameter("@page", page));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// All pages belonging to one drawing set, identified by its document id.
        /// </summary>
        public DataTable GetPageByDrawingSet(Int32 documentid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageByDrawingSet", "documentid", true);
            bool loop = false;
            DataTable dt = new DataTable("Page");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPage_P_documentid @documentid";
                    cmd.Parameters.Add(new SqlParameter("@documentid", documentid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Finds the page stored under a file name within the current project, or null when none
        /// matches.
        /// </summary>
        public DataRow GetPageByFileName(String filename)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetPageByFileName", "filename", true);
            DataTable dt = new DataTable("Page");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetPage_P_filename @filename,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@filename", filename));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// All descriptions of the current project, from the GetProjectDescription procedure.
        /// </summary>
        public DataTable GetDescription()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetDescription", string.Empty, true);
            DataTable dt = new DataTable("Description");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetProjectDescription @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// One description by id, or null; no log entry is written.
        /// </summary>
        public DataRow GetDescriptionById(Int32 descriptionid)
        {
            DataTable dt = new DataTable("Description");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDescription_P_id @descriptionid";
                    cmd.Parameters.Add(new SqlParameter("@descriptionid", descriptionid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Descriptions attached to one owner, chosen by owner type and owner id; the project id is
        /// not passed.
        /// </summary>
        public DataTable GetDescription(String type,Int32 ownerId)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetDescription", "type&ownerId", true);
            bool loop = false;
            DataTable dt = new DataTable("Description");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDescription_P_object @type,@ownerid";
                    cmd.Parameters.Add(new SqlParameter("@type", type));
                    cmd.Parameters.Add(new SqlParameter("@ownerid", ownerId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// The description with the given name on the given owner, or null when none matches.
        /// </summary>
        public DataRow GetDescription(String name, String type, Int32 ownerId)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetDescription", "name&type&ownerId", true);
            bool loop = false;
            DataTable dt = new DataTable("Description");
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDescription_P_object1 @name,@type,@ownerId";
                    cmd.Parameters.Add(new SqlParameter("@name", name));
                    cmd.Parameters.Add(new SqlParameter("@type", type));
                    cmd.Parameters.Add(new SqlParameter("@ownerid", ownerId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// All installations of the current project.
        /// </summary>
        public DataTable GetInstallation()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetInstallation", string.Empty, true);
            DataTable dt = new DataTable("Installation");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetInstallation @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// One installation by name within the current project, or null.
        /// </summary>
        public DataRow GetInstallationByName(String name)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetInstallationByName", "name="+name, true);
            DataTable dt = new DataTable("Installation");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetInstallation_P_name @insname,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@insname", name));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// One installation by id, or null; only the id is passed.
        /// </summary>
        public DataRow GetInstallationById(Int32 instid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetInstallationById", "instid=" + instid, true);
            DataTable dt = new DataTable("Installation");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetInstallation_P_id @insid";
                    cmd.Parameters.Add(new SqlParameter("@insid", instid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// All locations of the current project.
        /// </summary>
        public DataTable GetLocation()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetLocation", string.Empty, true);
            DataTable dt = new DataTable("Location");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetLocation @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Locations under one installation, chosen by its id alone.
        /// </summary>
        public DataTable GetLocation(Int32 installationid)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetLocation", "installationid=" + installationid, true);
            DataTable dt = new DataTable("Location");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetLocation_P_insid @insid";
                    cmd.Parameters.Add(new SqlParameter("@insid", installationid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// One location by id, or null.
        /// </summary>
        public DataRow GetLocationById(Int32 locationid)
        {
            ErrorLog.OutDB("GetLocationById", "locationid=" + locationid, true);
            DataTable dt = new DataTable("Location");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetLocation_P_id @locationid";
                    cmd.Parameters.Add(new SqlParameter("@locationid", locationid));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// One location by installation name and location name within the current project, with no
        /// log entry; the overload below takes the installation by id instead.
        /// </summary>
        public DataRow GetLocationByName(string ins, string loc)
        {
            DataTable dt = new DataTable("Location");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetLocationByName @ins,@loc,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// One location by name under an installation id, also scoped to the current project;
        /// returns null when none matches.
        /// </summary>
        public DataRow GetLocationByName(string name, int insid)
        {
            ErrorLog.OutDB("GetLocationByName", "name=" + name + "&insid=" + insid, true);
            DataTable dt = new DataTable("Location");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetLocation_P_name @locname,@insid,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@locname", name));
                    cmd.Parameters.Add(new SqlParameter("@insid", insid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }


        /// <summary>
        /// All devices of the current project in one table.
        /// </summary>
        public DataTable GetDevice()
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetDevice", string.Empty, true);
            DataTable dt = new DataTable("Device");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevice @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }

        /// <summary>
        /// Devices of the current project whose type matches the given string, as the
        /// GetDeviceByType procedure defines the match.
        /// </summary>
        public DataTable GetDeviceByType(String type)
        {
            BRISATIX.ECAD.DAL.ErrorLog.OutDB("GetDeviceByType", "type="+type, true);
            DataTable dt = new DataTable("Device");
            bool loop = false;
            do
            {
                try
                {
                    if (loop || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceByType @type,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@type", type));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    loop = false;
                }
                catch (SqlException se)
                {
                    if (CheckConn(se))
                    {
                        loop = true;
                        continue;
                    }
                }
            }
            while (loop);
            return dt;
        }
        #endregion
    }
}
