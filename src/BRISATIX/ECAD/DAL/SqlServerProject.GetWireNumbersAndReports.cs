/*
 * Reads wire-number text, wire properties, report tables and terminal device data for a project
 * from SQL Server and hands them back as DataTables or single DataRows. Most methods follow one
 * loop: open the connection if it is closed or a retry is under way, clear and refill the shared
 * cmd with an EXECUTE text, let da fill a fresh table, and run again only when CheckConn accepts a
 * SqlException. Branch lookups instead build inline SQL and go through GetRowBySQL, GetTableBySQL2
 * and GetObjectBySQL. Every call resets and reuses the same cmd, so each call's parameters replace
 * those of the call before it. GetTerminalParentDevice adds a second step after its query: it
 * walks each device family's XML definition to number the rows and to add placeholder rows for
 * roles the query did not return.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// 获取项目中所有WireNoText
        /// </summary>
        public DataTable GetWireNoText()
        {
            ErrorLog.OutDB("GetWireNoText", string.Empty, true);
            DataTable table = new DataTable("WireNoText");
            // isAgain starts false, so the body runs once. It turns true only when CheckConn
            // accepts a SqlException, and that sends the do-while round again.
            bool isAgain = false;
            do
            {
                try
                {
                    // The connection is opened for m_projectId when it is closed, and also on
                    // every retry pass whatever its State, so each retry calls OpenConnection
                    // before it runs the query again.
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // cmd is shared by every query in this class, so its parameter list is cleared
                    // first. Without this, parameters left by the previous call would be sent
                    // along with this one.
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The stored procedure is run through a text batch, and the @projectid
                    // placeholder in the text is bound by name to the parameter added next.
                    cmd.CommandText = "EXECUTE GetWireNoText @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    // Fill adds the result rows to table through the shared adapter da. A
                    // procedure that returns nothing leaves the table empty, so the caller gets an
                    // empty table and never null.
                    da.Fill(table);
                    // This line is reached only after Fill succeeds, so the loop ends after any
                    // successful pass, including one that was itself a retry.
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    // When CheckConn returns false, isAgain stays false and the exception goes no
                    // further. The loop ends and the table comes back with whatever rows it holds,
                    // possibly none.
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }

        /// <summary>
        /// Runs GetWireNoTextInfo for m_projectId with the same open, clear, fill and retry steps
        /// as GetWireNoText. Its table is also named WireNoText.
        /// </summary>
        public DataTable GetWireNoTextInfo()
        {
            ErrorLog.OutDB("GetWireNoText", string.Empty, true);
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWireNoTextInfo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }

        /// <summary>
        /// 检索WireNoText By TextId
        /// </summary>
        public DataRow GetWireNoTextById(int textid)
        {
            ErrorLog.OutDB("GetWireNoTextById", "textid=" + textid, true);
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The lookup passes only the text id. m_projectId is used to open the
                    // connection but is not sent to the procedure.
                    cmd.CommandText = "EXECUTE GetWireNoText_P_id @textid";
                    cmd.Parameters.Add(new SqlParameter("@textid", textid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            // Only the first row is kept. Extra rows for the same id are dropped, and an empty
            // result gives null, so callers must test for null.
            if (table.Rows.Count > 0)
            {
                return table.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// GetWireNoTextByLineId
        /// </summary>
        public DataRow GetOneWireNoTextByLineId(int lineid)
        {
            ErrorLog.OutDB("GetWireNoTextByLineId", "lineid=" + lineid, true);
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // This runs the same procedure as the one-argument GetAllWireNoTextByLineId,
                    // but the method returns only the first row, or null when the line has no
                    // text.
                    cmd.CommandText = "EXECUTE GetWireNoText_P_lineid @lineid";
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            if (table.Rows.Count > 0)
            {
                return table.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Returns every row that GetWireNoText_P_lineid yields for the line, whereas
        /// GetOneWireNoTextByLineId keeps only the first. No log entry is written here.
        /// </summary>
        public DataTable GetAllWireNoTextByLineId(int lineid)
        {
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWireNoText_P_lineid @lineid";
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);

            return table;
        }
        /// <summary>
        /// Looks up wire-number text by page potential id with the usual reopen-and-retry loop and
        /// returns the first row, or null when there is none. Nothing is logged.
        /// </summary>
        public DataRow GetWireNoTextByPagePotentialID(int pagepotentialid)
        {
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWireNoText_P_pagepotid @pagepotentialid";
                    cmd.Parameters.Add(new SqlParameter("@pagepotentialid", pagepotentialid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            if (table.Rows.Count > 0)
            {
                return table.Rows[0];
            }
            return null;
        }
        /// <summary> 
        ///  获取此对象相关联的导线名称文本（可能有多个）
        /// </summary>
        /// <param name="lineid">对象的EntityID</param>
        public DataTable GetAllWireNoTextByLineId(int lineid, API.BasicType.PotentialBranchMode mode)
        {
            // The mode becomes the integer @isbranch flag: BranchMode gives 1, and every other
            // mode value gives 0.
            int ismarked = 0;
            if (mode == API.BasicType.PotentialBranchMode.BranchMode)
                ismarked = 1;
            else
                ismarked = 0;
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Unlike the one-argument overload, this calls GetWireNoText_P_lineid1 and
                    // sends both the line id and the branch flag.
                    cmd.CommandText = "EXECUTE GetWireNoText_P_lineid1 @lineid,@isbranch";
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    cmd.Parameters.Add(new SqlParameter("@isbranch", ismarked));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary> 
        ///  通过Branch检索WireNoText
        /// </summary>

        public DataRow GetWireNoFromBranch(int branchid, API.BasicType.PotentialBranchMode mode)
        {


            // The first query looks for text on the logical line that belongs directly to this
            // branch. The result is tested for null below, so a branch with no such text leaves
            // row null.
            DataRow row = GetRowBySQL(string.Format(@"SELECT WireNoText.id, WireNoText.name, WireNoText.IsManual, WireNoText.tag, WireNoText.branchlabel, WireNoText.installation_id AS installationid,
                      WireNoText.location_id AS locationid, WireNoText.page_id AS pageid, WireNoText.handle, WireNoText.handle2,
                      WireNoText.logicalline_id AS logicallineid,
                      WireNoText.project_id AS projectid
                FROM LogicalLine INNER JOIN WireNoText ON LogicalLine.id = WireNoText.logicalline_id
                WHERE (LogicalLine.branch_id = {0})", branchid));
            // In BranchMode the direct result is final, null included. The potential-wide search
            // below runs for every other mode.
            if (mode == API.BasicType.PotentialBranchMode.BranchMode)
                return row;
            else
            {
                // Collects text from every logical line whose potential_id equals the branch's
                // potential_id. The rows are sorted by tag in descending order, so row 0 carries
                // the greatest tag on that potential.
                DataTable table = GetTableBySQL2(string.Format(@"SELECT WireNoText.id, WireNoText.name, WireNoText.IsManual, WireNoText.tag, WireNoText.branchlabel, WireNoText.installation_id AS installationid,
                                                  WireNoText.location_id AS locationid, WireNoText.page_id AS pageid, WireNoText.handle, WireNoText.handle2,
                                                  WireNoText.logicalline_id AS logicallineid,
                                                  WireNoText.project_id AS projectid
                        FROM LogicalLine INNER JOIN WireNoText ON LogicalLine.id = WireNoText.logicalline_id INNER JOIN
                                                  Branch ON LogicalLine.potential_id = Branch.potential_id
                        WHERE (Branch.id = {0}) order by tag desc", branchid));
                // When the potential query returns no rows, this branch returns null even if the
                // direct query found a row.
                if (table.Rows.Count > 0)
                {
                    //只返回WireNoText的内容
                    if(row!=null)
                    {
                        // A direct row with an empty tag takes the tag of the first potential row.
                        // For example, with potential tags B and A, descending order puts B first,
                        // so the empty tag becomes B. The change is made on the row in memory
                        // only; this method writes nothing back.
                        if (row["tag"].ToString() == "")
                            row["tag"] = table.Rows[0]["tag"];
                        return row;
                    }
                    else
                        return table.Rows[0];
                }
                return null;
            }
        }

        /// <summary> 
        ///  通过Branch检索WireProperty
        /// </summary>

        public DataRow GetFullWirePropertyFromBranch(int branchid, API.BasicType.PotentialBranchMode mode)
        {

            // Reads the wire property of the logical line attached directly to the branch. A
            // branch without such a line leaves rowtemp null.
            DataRow rowtemp = GetRowBySQL(string.Format(@"SELECT WireProperty.id, WireProperty.lineuse, WireProperty.gauge, WireProperty.color, WireProperty.type, WireProperty.voltage,
                      WireProperty.linecurrent, WireProperty.partnumber, WireProperty.user1, WireProperty.user2, WireProperty.user3, WireProperty.user4, WireProperty.user5,
                      WireProperty.user6, WireProperty.user7, WireProperty.user8, WireProperty.user9, WireProperty.user10, WireProperty.SDWBranchLabel
                            FROM LogicalLine INNER JOIN WireProperty ON LogicalLine.wireproperty_id = WireProperty.id
                            WHERE (LogicalLine.branch_id = {0})", branchid)); ;

            // A missing direct property falls back to the branch's potential only in
            // PotentialMode. In BranchMode the null is returned as it is.
            if ((rowtemp == null)&&(mode == API.BasicType.PotentialBranchMode.PotentialMode))
            {
                // The branch's potential_id is read first, then used below to match
                // LogicalLine.potential_id.
                object potentialid = GetObjectBySQL("SELECT potential_id from Branch where id=" + branchid);
                // The fallback query also filters WireProperty by m_projectId, which the direct
                // branch query does not.
                rowtemp = GetRowBySQL(string.Format(@"SELECT WireProperty.id, WireProperty.lineuse, WireProperty.gauge, WireProperty.color, WireProperty.type, WireProperty.voltage,
                                                  WireProperty.linecurrent, WireProperty.partnumber, WireProperty.user1, WireProperty.user2, WireProperty.user3, WireProperty.user4, WireProperty.user5,
                                                  WireProperty.user6, WireProperty.user7, WireProperty.user8, WireProperty.user9, WireProperty.user10, WireProperty.SDWBranchLabel
                                    FROM LogicalLine INNER JOIN WireProperty ON LogicalLine.wireproperty_id = WireProperty.id
                                    WHERE (LogicalLine.potential_id = {0}) and (WireProperty.project_id = {1})", potentialid, m_projectId)); ;
            }
            return rowtemp;
        }

        /// <summary>
        /// Finds text by handle together with page id, logs both values, and returns the first row
        /// or null.
        /// </summary>
        public DataRow GetWireNoTextByHandle(string handle, int pageid)
        {
            ErrorLog.OutDB("GetWireNoTextByHandle", "handle=" + handle + "&pageid=" + pageid, true);
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWireNoText_P_handle @handle,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@handle", handle));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            if (table.Rows.Count > 0)
            {
                return table.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// 获取排序后的WireNoTag
        /// </summary>
        public DataTable GetSortedWireNoTag(string textname, string mode, bool isOverInsLoc)
        {
            // isOverInsLoc becomes the integer @isall flag: true gives 1 and false gives 0.
            int isall = 0;
            if (isOverInsLoc)
                isall = 1;
            else
                isall = 0;
            ErrorLog.OutDB("GetSortedWireNoTag", "textname=" + textname, true);
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Four parameters are bound by name: the text name, the drawing mode string
                    // exactly as passed, the @isall flag and the current project id.
                    cmd.CommandText = "EXECUTE GetSortedWireNoText @textname,@drawingmode,@isall,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@textname", textname));
                    cmd.Parameters.Add(new SqlParameter("@drawingmode", mode));
                    cmd.Parameters.Add(new SqlParameter("@isall", isall));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }

        /// <summary>
        /// Returns all wire-number text on one page through GetWireNoText_P_pageid. A page with no
        /// text gives an empty table.
        /// </summary>
        public DataTable GetWireNoTextFromPage(int pageid)
        {
            ErrorLog.OutDB("GetWireNoTextFromPage", "pageid=" + pageid, true);
            DataTable table = new DataTable("WireNoText");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetWireNoText_P_pageid @pageid";
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        #region 报表查询过程
        //获取日期
        public System.DateTime GetNow()
        {
            // Reads the database server's clock with getdate() instead of the local machine's,
            // taking column 0 of the single returned row.
            return Convert.ToDateTime(GetRowBySQL("select getdate()")[0]);
        }
        public DataTable rep_BillofMaterials(int projectid)
        {
            ErrorLog.OutDB("rep_BillofMaterials", string.Empty, true);
            DataTable table = new DataTable("BillofMaterials");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_BillofMaterials @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// Wire list report for the given project, with the same pattern as rep_BillofMaterials.
        /// </summary>
        public DataTable rep_WireList(int projectid)
        {
            ErrorLog.OutDB("rep_WireList", string.Empty, true);
            DataTable table = new DataTable("WireList");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_WireList @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// Cable list report for the given project. Its result table is named cableList.
        /// </summary>
        public DataTable rep_CableList(int projectid)
        {
            ErrorLog.OutDB("rep_CableList", string.Empty, true);
            DataTable table = new DataTable("cableList");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_CableList @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// Field wire list report from rep_FieldWireList. Its table is named WireList, like the
        /// output of rep_WireList.
        /// </summary>
        public DataTable rep_FieldWireList(int projectid)
        {
            ErrorLog.OutDB("rep_WireList", string.Empty, true);
            DataTable table = new DataTable("WireList");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_FieldWireList @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// BOM quantity report for the given project. It writes no log entry and names its table
        /// BillofMaterials.
        /// </summary>
        public DataTable rep_QtyOfBOM(int projectid)
        {
            DataTable table = new DataTable("BillofMaterials");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_QtyOfBOM @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }

        /// <summary>
        /// Same flow as rep_QtyOfBOM but calls rep_QtyOfBOMIncludeACK, with the same table name and
        /// connection handling.
        /// </summary>
        public DataTable rep_QtyOfBOMIncludeACK(int projectid)
        {
            DataTable table = new DataTable("BillofMaterials");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_QtyOfBOMIncludeACK @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }

        public DataTable rep_TerminalStrips()
        {
            ErrorLog.OutDB("rep_TerminalStrips", string.Empty, true);
            DataTable table = new DataTable("TerminalStrips");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_TerminalStrips @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// Dimension list report, bound to m_projectId in the same way as rep_TerminalStrips.
        /// </summary>
        public DataTable rep_DimensionList()
        {
            ErrorLog.OutDB("rep_DimensionList", string.Empty, true);
            DataTable table = new DataTable("DimensionList");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_DimensionList @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// From and to data for one connection point id. Only the first row is returned, or null
        /// when the procedure finds nothing.
        /// </summary>
        public DataRow rep_GetFromToByCPID(int cpid)
        {
            ErrorLog.OutDB("rep_GetFromToByCPID", "cpid=" + cpid, true);
            DataTable table = new DataTable("GetFromTo");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_GetFromToByCPID @cpid";
                    cmd.Parameters.Add(new SqlParameter("@cpid", cpid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            if (table.Rows.Count > 0)
            {
                return table.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Looks up by symbol id and returns the first row, or null when nothing matches.
        /// </summary>
        public DataRow rep_DeviceWithoutParent(int symbolid)
        {
            ErrorLog.OutDB("rep_DeviceWithoutParent", "symbolid=" + symbolid, true);
            DataTable table = new DataTable("DeviceWithoutParent");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_DeviceWithoutParent @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            if (table.Rows.Count > 0)
            {
                return table.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Cable connection report for the given project. It opens the connection with that
        /// projectid rather than m_projectId.
        /// </summary>
        public DataTable rep_CableConnectionInfo(int projectid)
        {
            ErrorLog.OutDB("rep_TerminalStrips", string.Empty, true);
            DataTable table = new DataTable("CableConnectionInfo");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed) OpenConnection(projectid);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE rep_CableConnectionInfo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", projectid));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        #endregion
        /// <summary>
        /// 获取同一个设备（主要为多触点的设备）的所有连接点信息
        /// </summary>
        /// <returns>触点设备的所有连接点信息</returns>
        public DataTable GetSamePotentialGroupByDev(string family, string subtype, string cpname)
        {
            ErrorLog.OutDB("GetSamePotentialGroupByDev", string.Empty, true);
            DataTable table = new DataTable("PotentialGroup");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The cpname argument is bound to @enthandle. The family, the subtype and the
                    // current project id make up the remaining parameters.
                    cmd.CommandText = "EXECUTE GetPotentialGroupByDev @devicefamily,@subtype,@enthandle,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@devicefamily", family));
                    cmd.Parameters.Add(new SqlParameter("@subtype", subtype));
                    cmd.Parameters.Add(new SqlParameter("@enthandle", cpname));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// Returns the rows from GetTerminalParentDevice2 as they are, without the SnInFamily
        /// numbering and placeholder rows that GetTerminalParentDevice adds.
        /// </summary>
        public DataTable GetTerminalParentDeviceForOrder(int ParentDeviceId)
        {
            ErrorLog.OutDB("GetTerminalParentDeviceForOrder", "ParentDeviceId=" + ParentDeviceId, true);
            DataTable table = new DataTable("TerminalParentDeviceForOrder");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetTerminalParentDevice2 @ParentDeviceId";
                    cmd.Parameters.Add(new SqlParameter("@ParentDeviceId", ParentDeviceId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// 获取的表格会添加'SnInFamily'的列
        /// </summary>
        /// <param name="ParentDeviceId">类型为父设备坑的同类设备ID</param>
        /// <param name="type">"1"表示支线连接点,排除分支线上的和干线上面的连接点</param>
        public DataTable GetTerminalParentDevice(int ParentDeviceId, string type)
        {
            ErrorLog.OutDB("GetTerminalParentDevice", "ParentDeviceId=" + ParentDeviceId, true);
            DataTable table = new DataTable("TerminalParentDevice");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetTerminalParentDevice @ParentDeviceId,@type";
                    cmd.Parameters.Add(new SqlParameter("@ParentDeviceId", ParentDeviceId));
                    cmd.Parameters.Add(new SqlParameter("@type", type));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);

            #region 模拟GetFamilyDefinition函数
            // The SnInFamily column is added after Fill, so every fetched row starts with DBNull
            // in it. A row gets a number only when a family choice matches its role and device.
            table.Columns.Add("SnInFamily", typeof(int));
            object oxml = null;
            string role = string.Empty;
            string serial = string.Empty;
            string cp = string.Empty;
            string enthandle = string.Empty;
            // Parsed family XML is cached by family name for this call only, so a family's
            // devFamilyXML is queried and parsed once after it has been found.
            Hashtable htFamilyXml = new Hashtable();
            // Rc is captured before the loop, so the placeholder rows appended below are not
            // walked themselves. Only the rows from the procedure drive the expansion.
            int Rc = table.Rows.Count;
            XmlDocument xmlFamily = null;
            for (int i = 0; i < Rc; i++)
            {
                // A row with no family has no definition to match and is skipped.
                if (table.Rows[i]["Family"].ToString() == string.Empty) continue;
                // A symbolid that is present and zero or less is skipped. A DBNull symbolid still
                // goes on to the family lookup.
                if (table.Rows[i]["symbolid"] != System.DBNull.Value && Convert.ToInt32(table.Rows[i]["symbolid"]) <= 0) continue;
                if (htFamilyXml.ContainsKey(table.Rows[i]["Family"].ToString()))
                    xmlFamily = (XmlDocument)htFamilyXml[table.Rows[i]["Family"].ToString()];
                else
                {
                    // Single quotes in the family name are doubled before the name goes into the
                    // SQL literal, and the lookup is limited to m_projectId.
                    oxml = GetObjectBySQL(string.Format("select devFamilyXML from DevInfo where devFamily='{0}' and project_id={1}",
                        table.Rows[i]["Family"].ToString().Replace("'", "''"), m_projectId));
                    // When there is no definition, nothing is cached, so a later row of the same
                    // family runs the query again.
                    if (oxml == null) continue;
                    xmlFamily = new XmlDocument();
                    // XmlResolver is set to null so that LoadXml does not resolve external
                    // resources referenced by the document.
                    xmlFamily.XmlResolver = null;
                    xmlFamily.LoadXml(oxml.ToString());
                    htFamilyXml.Add(table.Rows[i]["Family"].ToString(), xmlFamily);
                }

                // Sn counts this family's qualifying choices in document order and starts again at
                // 0 for each source row.
                int Sn = 0;
                // //symbolRef matches symbolRef elements at any depth, and each one's direct
                // choice children are examined in turn.
                foreach (XmlNode xnsr in xmlFamily.SelectNodes("//symbolRef"))
                {
                    // isParent is true only for a symbolRef whose name attribute is exactly
                    // Parent.
                    bool isParent = (xnsr.Attributes["name"].Value == "Parent");
                    foreach (XmlNode xnchoice in xnsr.SelectNodes("choice"))
                    {
                        role = xnchoice.Attributes["name"].Value;
                        // Only choices whose name contains alt.1 are counted. The others neither
                        // get a row nor move Sn on.
                        if (role.IndexOf("alt.1") < 0) continue;
                        //父原件在族的定义中是排除的。
                        if (isParent && (xnchoice.Attributes["number"].Value == "")) continue;
                        //查看是否存在于table中.
                        DataRow[] drs = table.Select("role='" + role + "' and deviceid=" + table.Rows[i]["deviceid"].ToString());
                        // Existing rows with this role on this device take the current Sn, and
                        // then Sn moves on. Placeholders added earlier in the loop also match this
                        // Select, so a later source row of the same device renumbers them instead
                        // of adding duplicates.
                        if (drs.Length > 0)
                        {
                            foreach (DataRow dr in drs)
                                dr["SnInFamily"] = Sn;
                            Sn++;
                            continue;
                        }
                        // No row has this role yet, so a placeholder row is built from the choice,
                        // and the choice's number becomes its TerminalNo.
                        serial = xnchoice.Attributes["number"].Value;
                        cp = "";
                        // ConnectionPoint joins the names of the choice's xcp children with ';'
                        // and drops each name's '@' and everything after it. For example, names
                        // A1@2 and A2 give A1;A2.
                        XmlNodeList xlConnet = xnchoice.SelectNodes("xcp");
                        for (int j = 0; j < xlConnet.Count; j++)
                        {
                            //以分号开头分隔其中插入的连接点
                            if (j > 0) cp += ";";
                            //把@和后面的数据都删除
                            enthandle = xlConnet[j].SelectSingleNode("@name").Value;
                            if (enthandle.IndexOf("@") > -1)
                                cp += enthandle.Substring(0, enthandle.IndexOf("@"));
                            else
                                cp += enthandle;
                        }
                        // The placeholder copies deviceid, Family and serialno from the source
                        // row. Its symbolid is minus the current row count minus one, so with 8
                        // rows the first placeholder gets -9 and the next, with 9 rows, gets -10.
                        DataRow newrow = table.NewRow();
                        newrow["deviceid"] = table.Rows[i]["deviceid"];
                        // A negative symbolid cannot match a real symbol record, whose ids are
                        // never zero. It also keeps placeholders apart from each other: the row
                        // count grows with each placeholder added.
                        newrow["symbolid"] = -table.Rows.Count - 1;//保证symbolid的唯一性--不存在compselection表中symbolid为0

                        newrow["Family"] = table.Rows[i]["Family"];
                        newrow["serialno"] = table.Rows[i]["serialno"];
                        newrow["TerminalNo"] = serial;
                        newrow["ConnectionPoint"] = cp;
                        newrow["role"] = role;
                        newrow["Potential"] = Int32.MaxValue;
                        // The placeholder takes the current Sn and then Sn moves on, so matched
                        // rows and placeholders share one sequence. For example, choices that are
                        // matched, missing and matched give 0, 1 and 2.
                        newrow["SnInFamily"] = Sn;
                        table.Rows.Add(newrow);
                        Sn++;
                    }
                }
            }
            #endregion

            // The returned table holds the procedure's rows followed by any placeholders.
            // SnInFamily is set wherever a qualifying choice matched a row.
            return table;
        }
        /// <summary>
        /// Terminal target data for the parent device from GetTerminalTargetInfo, in a table named
        /// TerminalParentDevice. Nothing is logged.
        /// </summary>
        public DataTable GetTerminalTargetInfo(int ParentDeviceId)
        {
            DataTable table = new DataTable("TerminalParentDevice");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetTerminalTargetInfo @ParentDeviceId";
                    cmd.Parameters.Add(new SqlParameter("@ParentDeviceId", ParentDeviceId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
        /// <summary>
        /// 获取接线端子连接点对应id的线号
        /// </summary>
        public DataTable GetTerminalWireNoByBranch(int ParentDeviceId)
        {
            // Uses the same retry loop to call GetTerminalWireNoByBranch with the parent device
            // id, and gives an empty table when nothing matches.
            DataTable table = new DataTable("TerminalParentDevice");
            bool isAgain = false;
            do
            {
                try
                {
                    if (isAgain || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetTerminalWireNoByBranch @ParentDeviceId";
                    cmd.Parameters.Add(new SqlParameter("@ParentDeviceId", ParentDeviceId));
                    da.Fill(table);
                    isAgain = false;
                }
                catch (SqlException exp)
                {
                    if (CheckConn(exp)) isAgain = true;
                }
            }
            while (isAgain);
            return table;
        }
    }
}
