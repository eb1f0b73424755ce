/*
 * Reads one project's schematic data from SQL Server and returns it either as a DataTable or as
 * the first DataRow of one. The data covers symbols, symbol attributes, fields, block info,
 * branches, terminal jumpers and cross-reference symbols. Almost every method follows the same
 * steps: create a fresh DataTable, reopen _Conn when it is closed or when the previous pass
 * failed, clear and refill the parameters of the shared cmd, set an EXECUTE statement as its text,
 * and call da.Fill. A SqlException is passed to CheckConn, and the whole step runs again only when
 * CheckConn returns true; otherwise the method returns what the table holds. Because every method
 * reuses cmd, da, _Conn and m_projectId, each call rebuilds the command completely. Two methods
 * build XQuery SELECT text instead and keep their result tables in cache objects, which they reuse
 * until those objects report expiry.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using BaseUtility;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// SQL Server 2005 DB接続
    /// </summary>
    public partial class SqlServerProject : BRISATIX.ECAD.DAL.ProjectDb, IDBProject
    {
        #region Symbol
        /// <summary>
        /// 指定した親部品リストに紐づいているSymbolの情報を取得する。
        /// </summary>
        /// <param name="parentdeviceid">親部品のid</param>
        /// <returns>部品名称</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromParentDevice(int parentdeviceid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromParentDevice", "parentdeviceid=" + parentdeviceid, true);

            // A new table is created on every call, so rows from an earlier call can never appear
            // in this result. The name "Symbol" becomes the TableName of the returned table.
            DataTable dt = new DataTable("Symbol");

            // bRetry starts false, so the do-while body runs once unless the catch block sets it
            // to true.
            bool bRetry = false;
            do
            {
                // Only SqlException is caught below. An exception of any other type, from
                // OpenConnection, parameter setup or Fill, passes straight to the caller.
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }

                    // cmd is shared by every query in this class. Parameters left from the
                    // previous call are cleared first; without this they would be sent along with
                    // this statement as well.
                    cmd.Parameters.Clear();
                    // The stored procedure is invoked through an EXECUTE statement in text mode,
                    // so the @parentdeviceid placeholder in the string is bound by name to the
                    // parameter added below.
                    cmd.CommandType = CommandType.Text;
                    string sql = "EXECUTE GetSymbol_P_parentdeviceid @parentdeviceid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));

                    // Fill builds the columns from the result set and adds one row per result row.
                    // An id with no matches leaves dt with zero rows, and that empty table is
                    // returned, never null.
                    da.Fill(dt);
                    // This reset matters after a retried pass: once Fill succeeds, the loop
                    // condition must be false, or the query would run again.
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    // CheckConn inspects the exception and decides whether to reconnect and
                    // repeat. When it returns false, the exception is not rethrown and the loop
                    // ends with bRetry still false, so the caller receives dt in whatever state
                    // Fill left it.
                    if (CheckConn(ex))
                    {
                        // With bRetry true, the next pass calls OpenConnection even if _Conn does
                        // not report Closed, and then rebuilds the command from scratch.
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        //
        // Summary:
        //     指定した親部品リストに紐づいているSymbolの情報を取得する(ページを指定する事で絞込/Excelブック等の抽出用)
        //
        // Parameters:
        //   parentdeviceid:
        //     親部品のid
        //
        // Returns:
        //     部品名称
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromParentDevice(int pageid, int parentdeviceid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromParentDevice", "pageid=" + pageid + "&" + "parentdeviceid=" + parentdeviceid, true);

            // This overload uses the same reconnect-and-fill loop as the one-argument overload.
            // Only the procedure name and the extra @pageid parameter differ, and the log entry
            // carries both ids.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The placeholders are listed with the parent device first and the page
                    // second, the reverse of this method's argument order. Each value is matched
                    // to its placeholder by name, not by the order of the Add calls.
                    string sql = "EXECUTE GetSymbol_P_parentdeviceid2 @parentdeviceid,@pageid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    // On a retry everything from Parameters.Clear onward runs again, so both
                    // parameters are rebuilt before the second Fill.
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// lineidで指定した部品リスト情報を取得
        /// </summary>
        /// <param name="lineid">部品リストのlineid</param>
        /// <returns>逐次データレコード</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromLine(int lineid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // Unlike most of its neighbours, this method writes no ErrorLog entry. Otherwise it
            // runs the same reconnect, rebuild and fill loop.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Besides the line id, the procedure receives m_projectId, the same project id
                    // this instance passes to OpenConnection.
                    string sql = "EXECUTE GetSymbolFromLine @lineid,@projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@lineid", lineid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                    // With no matching line the table comes back with no rows, not as null.
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 指定した範囲と部分的に交差するSymbolの情報が取得できるように
        /// </summary>
        /// <param name="x1">範囲左上x</param>
        /// <param name="y1">範囲左上y</param>
        /// <param name="x2">範囲右下x</param>
        /// <param name="y2">範囲右下y</param>
        /// <param name="pageid">対象とするページ条件(0なら全ページが対象)</param>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolInnerBox(double x1, double y1, double x2, double y2, int pageid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // No log entry is written for box queries. The method returns every row the procedure
            // yields, as a table named Symbol.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    // The clear must come before the five Adds below. Otherwise a previous query's
                    // parameters, such as @parentdeviceid, would travel with this call.
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    string sql = "EXECUTE GetSymbolInnerBox @x1,@y1,@x2,@y2,@pageid";

                    cmd.CommandText = sql;
                    // All four coordinates are doubles, so SqlClient infers a float SQL type for
                    // each. The corners are passed exactly as given: nothing here swaps x1 and x2
                    // or y1 and y2 when the caller gives them in the other order.
                    cmd.Parameters.Add(new SqlParameter("@x1", x1));
                    cmd.Parameters.Add(new SqlParameter("@y1", y1));
                    cmd.Parameters.Add(new SqlParameter("@x2", x2));
                    cmd.Parameters.Add(new SqlParameter("@y2", y2));
                    // pageid is forwarded unchanged, including 0. No check on it is made in this
                    // method.
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 指定した親部品リストに紐づいているテンポラリSymbolの情報を取得する。
        /// </summary>
        /// <param name="parentdeviceid">親部品のid</param>
        /// <returns>部品名称</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetTempSymbol(int parentdeviceid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetTempSymbol", "parentdeviceid=" + parentdeviceid, true);

            // This method has the same single argument and the same flow as
            // GetSymbolFromParentDevice(int), but calls a different procedure. The same parent
            // device id can therefore give different rows through the two methods.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The procedure name is the only difference from the non-temporary lookup; the
                    // parameter name and type match it.
                    string sql = "EXECUTE GetSymbol_P_parentdeviceid1 @parentdeviceid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 指定したページに紐づいているSymbolの情報を取得する。
        /// </summary>
        /// <param name="pageid">ページのid</param>
        /// <returns>部品名称</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromPage(int pageid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromPage", "pageid=" + pageid, true);

            // The page id is logged, then the standard loop runs. A page without symbols yields an
            // empty table.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // Only @pageid is sent; m_projectId is not part of this call.
                    string sql = "EXECUTE GetSymbol_P_pageid @pageid";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 指定したページに紐づいているSymbol_flagsのみ取得する。
        /// </summary>
        /// <param name="pageid">ページのid</param>
        /// <returns>部品名称</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolInfoByPage(int pageid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // This method takes the same page id as GetSymbolFromPage but calls a different
            // procedure and writes no log entry. Callers that need only the rows from
            // GetSymbolInfo_P_pageid avoid the fuller query this way.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The procedure result decides the columns of the returned table; nothing here
                    // selects or renames them.
                    string sql = "EXECUTE GetSymbolInfo_P_pageid @pageid";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 指定した端子台の端子リストに紐づいているSymbolの情報を取得する。
        /// </summary>
        /// <param name="fieldid">端子台の端子リストのid</param>
        /// <returns>部品名称</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromField(int fieldid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromField", "fieldid=" + fieldid, true);

            // The field id is logged before any database work, so the entry is written even when
            // the query later fails.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // A single integer parameter is sent; the project id is not part of this
                    // lookup.
                    string sql = "EXECUTE GetSymbol_P_fieldid @fieldid";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@fieldid", fieldid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        //
        // Summary:
        //     指定した列番に紐づいているSymbolの情報を取得する。
        //
        // Parameters:
        //   pagecolumn:
        //     列番
        //
        // Returns:
        //     部品名称
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromColumn(string pagecolumn)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromColumn", "pagecolumn=" + pagecolumn, true);

            // pagecolumn is a string. It goes into the log text and into the parameter unchanged,
            // with no trimming. A null concatenates into the log as an empty string, giving
            // "pagecolumn=".
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The column label is paired with m_projectId, so the procedure receives the
                    // project as a second argument.
                    string sql = "EXECUTE GetSymbol_P_column @pagecolumn,@projectid";
                    cmd.CommandText = sql;
                    // Because the value is a string, SqlClient infers an nvarchar parameter, so
                    // column labels are sent as text, not as numbers.
                    cmd.Parameters.Add(new SqlParameter("@pagecolumn", pagecolumn));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        //
        // Summary:
        //     指定した行番に紐づいているSymbolの情報を取得する。
        //
        // Parameters:
        //   lineno:
        //     行番
        //
        // Returns:
        //     部品名称
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromRung(string lineno)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromRung", "lineno=" + lineno, true);

            // lineno is a string like pagecolumn above, logged and sent without conversion. A
            // value such as "07" therefore reaches the procedure as "07", not as 7.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // As with the column lookup, the project id rides along as a second parameter
                    // taken from m_projectId.
                    string sql = "EXECUTE GetSymbol_P_lineno @lineno,@projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@lineno", lineno));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        //
        // Summary:
        //     指定した列と行番に紐づいているSymbolの情報を取得する。
        //
        // Parameters:
        //   pagecolumn:
        //     列番
        //   lineno:
        //     行番
        //
        // Returns:
        //     部品名称
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolFromColumnRung(string pagecolumn, string lineno)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolFromColumnRung", "pagecolumn=" + pagecolumn + "&" + "lineno=" + lineno, true);

            // The log joins both inputs with '&'. For example, pagecolumn "3" and lineno "12"
            // produce the text pagecolumn=3&lineno=12.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // There are three placeholders, all bound by name: the column label, the line
                    // label, and the project id of this instance.
                    string sql = "EXECUTE GetSymbol_P_column_lineno @pagecolumn,@lineno,@projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@pagecolumn", pagecolumn));
                    cmd.Parameters.Add(new SqlParameter("@lineno", lineno));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// GetPotentialTerminal用
        /// </summary>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetSymbolForWireLinkXRef(int locid, string devtag, string cptext)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // ログ
            ErrorLog.OutDB("GetSymbolForWireLinkXRef", "locid=" + locid + "&" + "devtag=" + devtag + "&" + "cptext=" + cptext, true);

            // The rows are gathered into a full table first, but only one row, or null, is handed
            // back.
            DataTable dt = new DataTable("Symbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The three values identify the symbol together: an int location id and two
                    // strings, each sent as its own named parameter.
                    string sql = "EXECUTE GetSymbolForWireLinkXRef @locid,@devtag,@cptext";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@locid", locid));
                    cmd.Parameters.Add(new SqlParameter("@devtag", devtag));
                    cmd.Parameters.Add(new SqlParameter("@cptext", cptext));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // Only the first row is returned and any further rows are dropped. When several rows
            // match, which one comes first depends on the order the procedure returns them in.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                // The no-match case returns null rather than an empty row, so callers must test
                // for null before reading columns.
                return null;
            }
        }

        #endregion

        #region SymbolAttribute
        /// <summary>
        /// SymbolAttributeをすべて取得
        /// </summary>
        /// <returns>SymbolAttribute情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolAttribute()
#pragma warning restore IDE1006 // 命名スタイル
        {
            // Passing string.Empty means the log entry carries only the method name.
            ErrorLog.OutDB("GetSymbolAttribute", string.Empty, true);

            // The table is named SymbolAttribute instead of Symbol, the same name every attribute
            // read in this region uses.
            DataTable dt = new DataTable("SymbolAttribute");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // Every attribute of the project is loaded in one call; m_projectId is the
                    // only filter sent.
                    string sql = "EXECUTE GetSymbolAttribute @projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 指定したページに紐づいているSymbolAttributeをすべて取得
        /// </summary>
        /// <param name="pageid">ページid</param>
        /// <returns>SymbolAttribute情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolAttributeByPage(int pageid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // No log entry is written for per-page attribute reads.
            DataTable dt = new DataTable("SymbolAttribute");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The page id is sent alone; project scoping, if any, is left to the
                    // procedure.
                    string sql = "EXECUTE GetSymbolAttribute_P_pageid @pageid";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// symbol_idで指定したSymbolAttributeを取得
        /// </summary>
        /// <param name="symbol_id">Symbolのsymbol_id</param>
        /// <returns>SymbolAttribute情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetSymbolAttributeFromSymbolId(int symbol_id)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // The argument is named symbol_id, but it is bound to the @symbolid placeholder. The
            // log text uses the argument's own spelling.
            ErrorLog.OutDB("GetSymbolAttributeFromSymbolId", "symbol_id=" + symbol_id, true);

            DataTable dt = new DataTable("SymbolAttribute");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The result can hold many rows, one per attribute the procedure returns for
                    // that symbol, and is returned as a whole table.
                    string sql = "EXECUTE GetSymbolAttribute_P_symbolid @symbolid";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbol_id));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;

        }

        /// <summary>
        /// symbolidとnameで指定したSymbolAttributeを取得
        /// </summary>
        /// <param name="symbolid">Symbolのsymbol_id</param>
        /// <param name="name">SymbolAttributeの属性名</param>
        /// <returns>SymbolAttribute情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetSymbolAttribute(int symbolid, string name)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // This overload of the parameterless GetSymbolAttribute narrows the read to one
            // attribute name on one symbol and returns a single row.
            ErrorLog.OutDB("GetSymbolAttribute", "symbolid=" + symbolid + "&" + "name=" + name, true);

            DataTable dt = new DataTable("SymbolAttribute");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // name is a string and is sent as an nvarchar parameter as given, with no case
                    // folding or trimming here.
                    string sql = "EXECUTE GetSymbolAttribute_P_name @symbolid,@name";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    cmd.Parameters.Add(new SqlParameter("@name", name));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // When the procedure returns several rows for the same symbol and name, only the first
            // is kept; with no rows the result is null.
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
        /// attridで指定したSymbolAttributeを取得
        /// </summary>
        /// <param name="attrid">SymbolAttributeのattr_id</param>
        /// <returns>SymbolAttribute情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetSymbolAttributeById(int attrid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // The attribute is looked up by its own id. No log entry is written.
            DataTable dt = new DataTable("SymbolAttribute");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    string sql = "EXECUTE GetSymbolAttribute_P_id @attrid";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@attrid", attrid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // Returns the first row or null, following the same convention as the other single-row
            // lookups in this class.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }

        }

        #endregion

        #region Field

        /// <summary>
        /// Fieldをすべて取得
        /// </summary>
        /// <returns>Field情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetField()
#pragma warning restore IDE1006 // 命名スタイル
        {
            // The empty second argument makes the log line hold only the method name.
            ErrorLog.OutDB("GetField", string.Empty, true);

            DataTable dt = new DataTable("Field");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // Every field of the project is read at once, filtered only by m_projectId.
                    string sql = "EXECUTE GetField @projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        #endregion

        #region BlkInfo

        /// <summary>
        /// BlkInfoをnameで指定して取得
        /// </summary>
        /// <param name="name">final</param>
        /// <returns>BlkInfo情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetBlkInfo(string name)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // One block is looked up by name inside this project; the name is logged first.
            ErrorLog.OutDB("GetBlkInfo", "name=" + name, true);

            DataTable dt = new DataTable("BlkInfo");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // Both the block name and m_projectId are passed, so two projects with a block
                    // of the same name do not share this lookup's arguments.
                    string sql = "EXECUTE GetBlkInfo_P_name @name,@projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@name", name));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // Only the first matching block row is returned; with no match the caller gets null.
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
        /// ブロック図のCPポテンシャルグループ情報をnameのリストで指定して取得
        /// </summary>
        /// <param name="blkNames">blkName</param>
        /// <returns>BlkInfo情報</returns>
        public DataTable GetBlkCpPotGroupXml(List<string> blkNames)
        {
            // The log records only how many names were requested; a null list is logged as 0.
            ErrorLog.OutDB("GetBlkCpPotGroupXml", (blkNames == null) ? "0" : blkNames.Count.ToString(), true);

            // Within the expiry window the cached table is returned without touching the database,
            // when it was read for the same names.
            string names = (blkNames == null) ? string.Empty : string.Join("\n", blkNames);
            // The cache key joins the names with newlines, so ["A","B"] gives "A\nB". Order
            // matters: ["B","A"] is a different key and reads the database again. A null list and
            // an empty list both produce an empty key and so share one cached result.
            if (!mCacheBlkCpPotGroup.IsExpired() && names == mCacheBlkCpPotGroupNames)
                return mCacheBlkCpPotGroup.Data;

            // sb collects the WHERE clause applied to the outer select: one equality test per
            // name, joined by or.
            StringBuilder sb = new StringBuilder();
            if (blkNames != null)
            {
                // Duplicate names add duplicate or-terms, which do not change the rows selected.
                foreach(string blkName in blkNames)
                {
                    // The separator goes before every term except the first; an empty sb means no
                    // term has been written yet.
                    if (sb.Length > 0)
                        sb.Append(" or ");
                    // Each name is wrapped in single quotes, with every inner quote doubled, so
                    // K'1 becomes blkName = 'K''1'. A null entry in the list becomes blkName = ''.
                    sb.Append("blkName = '" + (blkName ?? string.Empty).Replace("'", "''") + "'");
                }

                // The keyword is prepended only when at least one term exists. An empty list
                // therefore leaves the query unfiltered, exactly like a null list. Names A and B
                // end up as " where blkName = 'A' or blkName = 'B'".
                if (sb.Length > 0)
                    sb.Insert(0," where ");
            }

            // A fresh, empty table is placed in the cache and the key is recorded before the query
            // runs. Fill below then writes into the cache's table, which is also what this method
            // returns.
            this.mCacheBlkCpPotGroup.SetCache(new DataTable("BlkCpPotGroupXml"));
            mCacheBlkCpPotGroupNames = names;

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // This is literal SELECT text, not a procedure call. For each BlkInfo row of
                    // the project, the inner query yields three things: blkName; the first type
                    // attribute of the symbol element as nvarchar(30); and an XML fragment with
                    // one cp element per symbol/cp whose first potgrp attribute is non-empty. Each
                    // cp element copies that potgrp and takes its name from the cp's text element.
                    // The outer select over alias A then applies the name filter built above.
                    string sql = @"select * from (
select blkName,
 blksymxml.value('(symbol/@type)[1]','nvarchar(30)') type,
 blksymxml.query('
for $A in symbol/cp
where string(($A/@potgrp)[1]) != """"
return <cp potgrp=""{string(($A/@potgrp)[1])}"" name=""{string(($A/text/@name)[1])}"" />
') cp
from BlkInfo
where project_id = " +  m_projectId +  ") A" + sb.ToString();
                    // No parameters are added, because m_projectId and the quoted names are
                    // already in the text. Parameters.Clear above still drops any left from the
                    // previous query.
                    cmd.CommandText = sql;
                    // Rows go directly into the table held by the cache object, not into a local
                    // table.
                    da.Fill(this.mCacheBlkCpPotGroup.Data);
                    // Expiry is set only after Fill completes without an exception. When Fill
                    // throws, this line is skipped.
                    this.mCacheBlkCpPotGroup.SetExpiration(60000);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);
            // The return value is the cached table itself, whether the query just ran or a retry
            // filled it.
            return this.mCacheBlkCpPotGroup.Data;
        }

        /// <summary>
        /// 部品ファミリの部品選択肢のCPポテンシャルグループ情報を取得
        /// </summary>
        /// <returns>BlkInfo情報</returns>
        public DataTable GetFamilyCpPotGroupXml()
        {
            // This cache has no key because the query takes no arguments, so any call before
            // expiry gets the stored table back.
            ErrorLog.OutDB("GetFamilyCpPotGroupXml", string.Empty, true);

            if (!mCacheFamilyCpPotGroup.IsExpired())
                return mCacheFamilyCpPotGroup.Data;

            // The cached table is replaced before the query, so Fill loads into an empty table
            // rather than adding to rows from an earlier read.
            this.mCacheFamilyCpPotGroup.SetCache(new DataTable("FamilyCpPotGroupXml"));

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The query yields one row per devInfo row of the project: devFamily plus a cp
                    // fragment with one element per deviceFamily/symbolRef/choice/xcp. Each
                    // element carries the xcp's potgrp and name, the name of the enclosing choice,
                    // and the name of the symbolRef two levels up. Unlike the block query, xcp
                    // elements with an empty potgrp are kept.
                    string sql = @"select * from (
select devFamily,
 devfamilyxml.query('
for $A in deviceFamily/symbolRef/choice/xcp
return <cp potgrp=""{string(($A/@potgrp)[1])}"" cpname=""{string(($A/@name)[1])}"" choicename=""{string(($A/../@name)[1])}""  symrefname=""{string(($A/../../@name)[1])}"" />
') cp
from devInfo
where project_id = " + m_projectId + ") A";
                    // Like the block query, this text is executed without parameters; the project
                    // id is already concatenated into it.
                    cmd.CommandText = sql;
                    da.Fill(this.mCacheFamilyCpPotGroup.Data);
                    // Expiry is set with the same argument as the block cache, and again only
                    // after a successful Fill.
                    this.mCacheFamilyCpPotGroup.SetExpiration(60000);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);
            return this.mCacheFamilyCpPotGroup.Data;
        }
        #endregion

        #region Branch

        /// <summary>
        /// Branchをすべて取得
        /// </summary>
        /// <returns>Branch情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetBranch()
#pragma warning restore IDE1006 // 命名スタイル
        {
            // The log line carries only the method name, because the query takes no caller input.
            ErrorLog.OutDB("GetBranch", string.Empty, true);

            DataTable dt = new DataTable("Branch");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // Every branch of the project is read in one call, scoped by m_projectId.
                    string sql = "EXECUTE GetBranch @projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        #endregion 

        #region Branch

        /// <summary>
        /// potentialidで指定したポテンシャルに紐づくBranchを取得
        /// </summary>
        /// <param name="potentialid">ポテンシャルのid</param>
        /// <returns>Branch情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetBranchByPotential(int potentialid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // No log entry is written. The result can contain many branches for one potential id
            // and is returned as a whole table.
            DataTable dt = new DataTable("Branch");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // Only the potential id is passed; m_projectId is not sent with this call.
                    string sql = "EXECUTE GetBranch_P_potentialid @potentialid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@potentialid", potentialid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// branch_idで指定したBranchを取得
        /// </summary>
        /// <param name="branchid">Branchのbranch_id</param>
        /// <returns>Branch情報</returns>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetBranchById(int branchid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // The branch id is logged before the lookup runs.
            ErrorLog.OutDB("GetBranchById", "branchid=" + branchid, true);

            DataTable dt = new DataTable("Branch");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    string sql = "EXECUTE GetBranch_P_id @branchid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@branchid", branchid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // The first row or null, so an unknown branch id yields null rather than an exception.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        //
        // Summary:
        //     無装置時logical_line作成用
        /// <summary>
        /// cpid(CPのsymbol_id)で指定したBranchを取得
        /// </summary>
        /// <param name="cpid">CPのsymbol_id</param>
        /// <returns>Branch情報</returns>
        public DataTable GetBranchBycpid(int cpid)
        {
            // The log entry holds only the method name; cpid is not written to it.
            ErrorLog.OutDB("GetBranchBycpid", string.Empty, true);

            DataTable dt = new DataTable("Branch");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The symbol id of the CP is bound to @cpid, and every row the procedure
                    // returns is kept.
                    string sql = "EXECUTE GetBranch_P_cpid @cpid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@cpid", cpid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// 端子リスト Id をもとに端子の相手先plsId(LogicalLineId)取得
        /// </summary>
        public DataRow GetBranchByLogicalLineId(int lineid)
        {
            ErrorLog.OutDB("GetBranchByLogicalLineId", "lineid=" + lineid, true);

            // The result table is named Potential, so the TableName of the returned row's table
            // reads Potential even though a Branch procedure fills it.
            DataTable dt = new DataTable("Potential");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The method argument lineid is bound to the @logicallineid placeholder.
                    string sql = "EXECUTE GetBranch_P_logicallineid @logicallineid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@logicallineid", lineid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);
            // Only the first row is returned, or null when the procedure finds nothing for that
            // line id.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region TerminalJumper

        /// <summary>
        /// TerminalJumperを全て取得
        /// </summary>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetTerminalJumper()
#pragma warning restore IDE1006 // 命名スタイル
        {
            // All terminal jumpers of the project are read; the log holds just the method name.
            ErrorLog.OutDB("GetTerminalJumper", string.Empty, true);

            DataTable dt = new DataTable("TerminalJumper");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // m_projectId is the only filter sent to the procedure.
                    string sql = "EXECUTE GetTerminalJumper @projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// tj_idを指定してTerminalJumperを1つ取得する
        /// </summary>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetTerminalJumperById(int tjid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            ErrorLog.OutDB("GetTerminalJumperById", "tjid=" + tjid, true);

            // The jumper id is logged, then a single-row lookup runs through the usual loop.
            DataTable dt = new DataTable("TerminalJumper");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    string sql = "EXECUTE GetTerminalJumper_P_id @tjid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@tjid", tjid));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // The first row or null; any extra rows for the same id are ignored.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region CrossRefSymbol
        /// <summary>
        /// CrossRefSymbolを全て取得
        /// </summary>
#pragma warning disable IDE1006 // 命名スタイル
        public DataTable GetCrossRefSymbol()
#pragma warning restore IDE1006 // 命名スタイル
        {
            // Every cross-reference symbol of the project goes into a table named CorssRefSymbol,
            // the same table name the overload below uses.
            ErrorLog.OutDB("GetCrossRefSymbol", string.Empty, true);

            DataTable dt = new DataTable("CorssRefSymbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The project id is the only parameter, so the table holds that project's rows
                    // and nothing else.
                    string sql = "EXECUTE GetCrossRefSymbol @projectid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            return dt;
        }

        /// <summary>
        /// ND名前,種別,(相互参照対象のdevice_id)でCrossRefSymbol情報を取得する
        /// </summary>
#pragma warning disable IDE1006 // 命名スタイル
        public DataRow GetCrossRefSymbol(string symname, string subtype, int refsymbolid)
#pragma warning restore IDE1006 // 命名スタイル
        {
            // This lookup takes three keys, and the log shows all of them; for example,
            // symname=X1&subtype=S&refsymbolid=7.
            ErrorLog.OutDB("GetCrossRefSymbol", "symname=" + symname + "&" + "subtype=" + subtype + "&" + "refsymbolid=" + refsymbolid, true);

            DataTable dt = new DataTable("CorssRefSymbol");

            bool bRetry = false;
            do
            {
                try
                {
                    //接続されてなかったら接続する
                    if (bRetry || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        //プロジェクト起動してても再接続が必要になる場合があるようだ
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();

                    cmd.CommandType = CommandType.Text;
                    // The two strings and the int are sent as named parameters without conversion,
                    // so a refsymbolid of 0 reaches the procedure as 0.
                    string sql = "EXECUTE GetCrossRefSymbol_P_name @symname,@subtype,@refsymbolid";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SqlParameter("@symname", symname));
                    cmd.Parameters.Add(new SqlParameter("@subtype", subtype));
                    cmd.Parameters.Add(new SqlParameter("@refsymbolid", refsymbolid));

                    da.Fill(dt);
                    bRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex))
                    {
                        bRetry = true;
                    }
                }
            } while (bRetry);

            // Returns the first matching row, or null when the three keys match nothing.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }
        #endregion

    }
}
