/*
 * Writes rows from in-memory DataTables to SQL Server through stored procedures, one method per
 * table: symbol attributes, symbols, cross reference symbols, symbol part numbers, SymbolCP rows
 * and parent device attributes. It also reads description lists for drawing sets, installations
 * and locations. Every method here uses the class fields _Conn, cmd and m_projectId, opens the
 * connection when it is closed, and runs its work inside a do/while loop that runs again only when
 * CheckConn accepts a SqlException. Each save method picks its work from actionId: 1 adds each row
 * and writes the returned id into the row's id column, 0 updates each row by that id, and -1
 * deletes each row by that id. Update and delete therefore depend on the id column, which an add
 * on the same DataTable fills in.
 */
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;



namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// SqlServer专用的数据库工程类，该工程库是一个矢量图，用于表示一个电路原理图
    /// </summary>
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        #region SymbolAttribute

        /// <summary>
        /// 保存符号属性表数据（增删改选取表中的数据项）
        /// </summary>
        /// <param name="SymbolAttribute"></param>
        /// <param name="actionId"></param>
        public void SaveSymbolAttributeTable(DataTable SymbolAttribute, int actionId)
        {
            // Logs the method name and action id before any database work, so the entry is written
            // even when the switch then matches no case or the save later fails.
            ErrorLog.OutDB("SaveSymbolAttributeTable", "actionId=" + actionId, true);
            // repeat becomes true only after CheckConn accepts a SqlException. It makes the next
            // pass reopen the connection, and it is cleared once a pass gets through the whole
            // switch.
            bool repeat = false;
            // added counts rows already saved by the add case. It is declared outside the loop so
            // its value survives a retry. Update and delete never read it.
            int added = 0;
            do
            {
                try
                {
                    // On the first pass the connection is opened only if it is closed. On a retry
                    // it is always reopened, whatever state the failed call left it in.
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    // actionId selects the operation: 1 adds, 0 updates and -1 deletes. Any other
                    // value matches no case, so nothing is sent, repeat is cleared and the method
                    // returns after one pass.
                    switch (actionId)
                    {
                        //new add
                        case 1:
                            {
                                // With CommandType.StoredProcedure, SqlClient binds parameters by
                                // name. Each name added below has to match a parameter of
                                // AddSymbolAttribute, and the order of the Add calls does not
                                // matter.
                                cmd.CommandText = "AddSymbolAttribute";
                                cmd.CommandType = CommandType.StoredProcedure;

                                // An index loop is used instead of foreach so it can start at
                                // added. The increment runs only after a row's id has been written
                                // back, so a row whose call threw keeps its index and is sent
                                // again on the retry.
                                for (; added < SymbolAttribute.Rows.Count; added++)
                                {
                                    DataRow dr = SymbolAttribute.Rows[added];
                                    // cmd is shared by these methods and still holds the
                                    // parameters of the previous row or the previous call, so it
                                    // is cleared before each row.
                                    cmd.Parameters.Clear();
                                    // If the DataTable lacks one of these columns, the DataRow
                                    // indexer throws an ArgumentException. That is not a
                                    // SqlException, so it leaves the method without any retry.
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["symbolid"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@value", dr["value"]));
                                    cmd.Parameters.Add(new SqlParameter("@lanno", dr["lanno"]));
                                    cmd.Parameters.Add(new SqlParameter("@subtype", dr["subtype"]));
                                    cmd.Parameters.Add(new SqlParameter("@visible", dr["visible"]));
                                    // saveflag and m_projectId come from class fields, not from
                                    // the row, so every row sent in one call carries the same two
                                    // values.
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    //add for getting new id 13,04,28
                                    SqlParameter idParam = new SqlParameter("@newid", SqlDbType.Int);
                                    // @newid is an Int output parameter. Its Direction is set just
                                    // after it is added, which is still before ExecuteNonQuery
                                    // sends the command.
                                    cmd.Parameters.Add(idParam);
                                    idParam.Direction = ParameterDirection.Output;

                                    cmd.ExecuteNonQuery();
                                    // The id returned by the procedure is stored as a string in
                                    // the row's id column. A later update or delete on the same
                                    // DataTable then sends the database id.
                                    dr["id"] = idParam.Value.ToString();
                                }
                            }
                            break;

                        //modify
                        case 0:
                            {
                                // Update sends every row in the table, not just changed ones. The
                                // row's id column goes in @attributeid to select the record, while
                                // @symbolid carries the row's symbolid column.
                                cmd.CommandText = "UpdateSymbolAttribute";
                                cmd.CommandType = CommandType.StoredProcedure;

                                foreach (DataRow dr in SymbolAttribute.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["symbolid"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@value", dr["value"]));
                                    cmd.Parameters.Add(new SqlParameter("@lanno", dr["lanno"]));
                                    cmd.Parameters.Add(new SqlParameter("@subtype", dr["subtype"]));
                                    cmd.Parameters.Add(new SqlParameter("@visible", dr["visible"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    cmd.Parameters.Add(new SqlParameter("@attributeid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;


                        //delete
                        case -1:
                            {
                                // Delete reads only the id column of each row. The other columns
                                // of the DataTable are not read here.
                                cmd.CommandText = "DeleteSymbolAttribute";
                                cmd.CommandType = CommandType.StoredProcedure;
                                foreach (DataRow dr in SymbolAttribute.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@symbolattributeid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                    }
                    // This line is reached only when the whole switch finished without an
                    // exception, so the loop ends. A SqlException skips it, and the catch decides
                    // whether another pass runs.
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // Only errors that CheckConn accepts start a retry. On a retry an add resumes
                    // after the last row it saved; other actions run again from the first row.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);
        }

        #endregion

        #region Symbol

        /// <summary>
        /// 保存符号表数据（增删改选取表中的数据项）
        /// </summary>
        /// <param name="Symbol"></param>
        /// <param name="actionId"></param>
        public void SaveSymbolTable(DataTable Symbol, int actionId)
        {
            // Saves symbol rows with the same connect, switch and retry pattern as the symbol
            // attribute save. The parameters are the symbol's name, position, page, device,
            // drawing and block columns.
            ErrorLog.OutDB("SaveSymbolTable", "actionId=" + actionId, true);
            bool repeat = false;
            // Example: with 5 rows, suppose the call for row index 3 throws and CheckConn accepts
            // it. added is still 3 when the loop repeats, so rows 0 to 2 keep their new ids and
            // are not added a second time.
            int added = 0;
            do
            {
                try
                {
                    // A retry reopens the connection even if it still reports itself open.
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    // Values other than 1, 0 and -1 leave the symbol table unsaved without raising
                    // any error.
                    switch (actionId)
                    {
                        //new add
                        case 1:
                            {
                                // Every name below has to match a parameter of AddSymbol, because
                                // the procedure binds by name.
                                cmd.CommandText = "AddSymbol";
                                cmd.CommandType = CommandType.StoredProcedure;

                                for (; added < Symbol.Rows.Count; added++)
                                {
                                    DataRow dr = Symbol.Rows[added];
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@x", dr["x"]));
                                    cmd.Parameters.Add(new SqlParameter("@y", dr["y"]));
                                    cmd.Parameters.Add(new SqlParameter("@deviceid", dr["deviceid"]));
                                    cmd.Parameters.Add(new SqlParameter("@fieldid", dr["fieldid"]));
                                    cmd.Parameters.Add(new SqlParameter("@pageid", dr["pageid"]));
                                    cmd.Parameters.Add(new SqlParameter("@pagecolumn", dr["pagecolumn"]));
                                    cmd.Parameters.Add(new SqlParameter("@zone", dr["zone"]));
                                    // The row column line_no is sent as @lineno. Here the column
                                    // name and the parameter name differ, so renaming either one
                                    // needs the other kept in step.
                                    cmd.Parameters.Add(new SqlParameter("@lineno", dr["line_no"]));
                                    cmd.Parameters.Add(new SqlParameter("@drawingmode", dr["drawingmode"]));
                                    cmd.Parameters.Add(new SqlParameter("@subtype", dr["subtype"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@handle", dr["handle"]));
                                    cmd.Parameters.Add(new SqlParameter("@terminalno", dr["terminalno"]));
                                    cmd.Parameters.Add(new SqlParameter("@scalex", dr["scalex"]));
                                    cmd.Parameters.Add(new SqlParameter("@scaley", dr["scaley"]));
                                    cmd.Parameters.Add(new SqlParameter("@mirror", dr["mirror"]));
                                    cmd.Parameters.Add(new SqlParameter("@angle", dr["angle"]));
                                    cmd.Parameters.Add(new SqlParameter("@blkinfoid", dr["blkinfoid"]));
                                    // saveflag and balloongroup sit between the row columns. Only
                                    // balloongroup is read from the row.
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@balloongroup", dr["balloongroup"]));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    //add for getting new id 13,04,28
                                    SqlParameter idParam = new SqlParameter("@newid", SqlDbType.Int);
                                    cmd.Parameters.Add(idParam);
                                    idParam.Direction = ParameterDirection.Output;

                                    cmd.ExecuteNonQuery();
                                    // Each new symbol row gets the @newid value here. A retry
                                    // starts at the first row that had not yet reached this line.
                                    dr["id"] = idParam.Value.ToString();
                                }
                            }
                            break;

                        //modify
                        case 0:
                            {
                                // Update sends all rows again, including unchanged ones, with the
                                // same column-to-parameter mapping as add, plus the record id.
                                cmd.CommandText = "UpdateSymbol";
                                cmd.CommandType = CommandType.StoredProcedure;

                                foreach (DataRow dr in Symbol.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@x", dr["x"]));
                                    cmd.Parameters.Add(new SqlParameter("@y", dr["y"]));
                                    cmd.Parameters.Add(new SqlParameter("@deviceid", dr["deviceid"]));
                                    cmd.Parameters.Add(new SqlParameter("@fieldid", dr["fieldid"]));
                                    cmd.Parameters.Add(new SqlParameter("@pageid", dr["pageid"]));
                                    cmd.Parameters.Add(new SqlParameter("@pagecolumn", dr["pagecolumn"]));
                                    cmd.Parameters.Add(new SqlParameter("@zone", dr["zone"]));
                                    cmd.Parameters.Add(new SqlParameter("@lineno", dr["line_no"]));
                                    cmd.Parameters.Add(new SqlParameter("@drawingmode", dr["drawingmode"]));
                                    cmd.Parameters.Add(new SqlParameter("@subtype", dr["subtype"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@handle", dr["handle"]));
                                    cmd.Parameters.Add(new SqlParameter("@terminalno", dr["terminalno"]));
                                    cmd.Parameters.Add(new SqlParameter("@scalex", dr["scalex"]));
                                    cmd.Parameters.Add(new SqlParameter("@scaley", dr["scaley"]));
                                    cmd.Parameters.Add(new SqlParameter("@mirror", dr["mirror"]));
                                    cmd.Parameters.Add(new SqlParameter("@angle", dr["angle"]));
                                    cmd.Parameters.Add(new SqlParameter("@blkinfoid", dr["blkinfoid"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@balloongroup", dr["balloongroup"]));
                                    // For symbols, @symbolid is the record's own id from the id
                                    // column. In the symbol attribute methods the same parameter
                                    // name carries the row's symbolid column instead.
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["id"]));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;

                        //delete
                        case -1:
                            {
                                cmd.CommandText = "DeleteSymbol";
                                cmd.CommandType = CommandType.StoredProcedure;
                                foreach (DataRow dr in Symbol.Rows)
                                {
                                    cmd.Parameters.Clear(); 
                                    // Delete keys only on the row's id column, sent as @symbolid.
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                    }
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // If CheckConn rejects the exception, repeat stays false and the loop ends.
                    // The method then returns normally, with only the rows handled before the
                    // failure saved.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);
        }

        #endregion

        #region CrossRefSymbol

        /// <summary>
        /// 保存交联表
        /// </summary>
        /// <param name="crossreftable"></param>
        /// <param name="actionId"></param>
        public void SaveCrossRefSymbolTable(DataTable crossreftable, int actionId)
        {
            // Saves cross reference rows with the same pattern. Each row carries refsymbol_id and
            // tosymbol_id columns next to its position, type, device, page and attribute name and
            // value.
            ErrorLog.OutDB("SaveCrossRefSymbolTable", "actionId=" + actionId, true);
            bool repeat = false;
            int added = 0;
            do
            {
                try
                {
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    switch (actionId)
                    {
                        //new add
                        case 1:
                            {
                                // In this add, @projectid is added after the @newid output
                                // parameter rather than before it. Since parameters bind by name,
                                // the order does not change the call.
                                cmd.CommandText = "AddCrossRefSymbol";
                                cmd.CommandType = CommandType.StoredProcedure;

                                for (; added < crossreftable.Rows.Count; added++)
                                {
                                    DataRow dr = crossreftable.Rows[added];
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@isabs", dr["isabs"]));
                                    cmd.Parameters.Add(new SqlParameter("@x", dr["x"]));
                                    cmd.Parameters.Add(new SqlParameter("@y", dr["y"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@subtype", dr["subtype"]));
                                    cmd.Parameters.Add(new SqlParameter("@paras", dr["paras"]));
                                    // The columns refsymbol_id and tosymbol_id are sent under the
                                    // shorter names @refsymbid and @tosymbid.
                                    cmd.Parameters.Add(new SqlParameter("@refsymbid", dr["refsymbol_id"]));
                                    cmd.Parameters.Add(new SqlParameter("@tosymbid", dr["tosymbol_id"]));
                                    cmd.Parameters.Add(new SqlParameter("@deviceid", dr["deviceid"]));
                                    cmd.Parameters.Add(new SqlParameter("@pageid", dr["pageid"]));
                                    cmd.Parameters.Add(new SqlParameter("@attname", dr["attname"]));
                                    cmd.Parameters.Add(new SqlParameter("@attvalue", dr["attvalue"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    //add for getting new id 13,04,28
                                    SqlParameter idParam = new SqlParameter("@newid", SqlDbType.Int);
                                    cmd.Parameters.Add(idParam);
                                    idParam.Direction = ParameterDirection.Output;
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                                    cmd.ExecuteNonQuery();
                                    // The row's id column receives the new record id, which the
                                    // update and delete cases below read.
                                    dr["id"] = idParam.Value.ToString();
                                }
                            }
                            break;

                        //modify
                        case 0:
                            {
                                // Update sends every row, using the same column mapping as add
                                // plus the record id.
                                cmd.CommandText = "UpdateCrossRefSymbol";
                                cmd.CommandType = CommandType.StoredProcedure;

                                foreach (DataRow dr in crossreftable.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@isabs", dr["isabs"]));
                                    cmd.Parameters.Add(new SqlParameter("@x", dr["x"]));
                                    cmd.Parameters.Add(new SqlParameter("@y", dr["y"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@subtype", dr["subtype"]));
                                    cmd.Parameters.Add(new SqlParameter("@paras", dr["paras"]));
                                    cmd.Parameters.Add(new SqlParameter("@refsymbid", dr["refsymbol_id"]));
                                    cmd.Parameters.Add(new SqlParameter("@tosymbid", dr["tosymbol_id"]));
                                    cmd.Parameters.Add(new SqlParameter("@deviceid", dr["deviceid"]));
                                    cmd.Parameters.Add(new SqlParameter("@pageid", dr["pageid"]));
                                    cmd.Parameters.Add(new SqlParameter("@attname", dr["attname"]));
                                    cmd.Parameters.Add(new SqlParameter("@attvalue", dr["attvalue"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    // The record's own id is sent as @refsymbolid, a name close to
                                    // @refsymbid, which carries the refsymbol_id column. Swapping
                                    // the two changes which value selects the record.
                                    cmd.Parameters.Add(new SqlParameter("@refsymbolid", dr["id"]));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;

                        //delete
                        case -1:
                            {
                                cmd.CommandText = "DeleteCrossRefSymbol";
                                cmd.CommandType = CommandType.StoredProcedure;
                                foreach (DataRow dr in crossreftable.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    // Delete keys on @refsymbolid, filled from the record's id
                                    // column and not from refsymbol_id.
                                    cmd.Parameters.Add(new SqlParameter("@refsymbolid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                    }
                    // Clearing repeat here ends the loop after a pass in which every row went
                    // through.
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // A SqlException that CheckConn rejects is not rethrown. Rows already handled
                    // stay saved, and the rest of the table is left unsent.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);
        }

        #endregion

        #region SymbolPartNo

        /// <summary>
        /// 保存部件号表表数据（增删改选取表中的数据项）
        /// </summary>
        /// <param name="tabsymbolpartno"></param>
        /// <param name="actionId"></param>
        public void SaveSymbolPartNoTable(DataTable tabsymbolpartno, int actionId)
        {
            // Saves symbol part number rows. Each row sends its symbolid, partnumber and quantity
            // columns along with saveflag and the project id.
            ErrorLog.OutDB("SaveSymbolPartNoTable", "actionId=" + actionId, true);
            bool repeat = false;
            int added = 0;
            do
            {
                try
                {
                    // On the first pass the connection opens only when closed. A retry always
                    // reopens it.
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    switch (actionId)
                    {
                        //new add
                        case 1:
                            {
                                cmd.CommandText = "AddSymbolPartNo";
                                cmd.CommandType = CommandType.StoredProcedure;
                                // The loop resumes at added after a retry, so part number rows
                                // that already received an id are not added twice.
                                for (; added < tabsymbolpartno.Rows.Count; added++)
                                {
                                    DataRow dr = tabsymbolpartno.Rows[added];
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "AddSymbolPartNo";
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["symbolid"]));
                                    cmd.Parameters.Add(new SqlParameter("@partnumber", dr["partnumber"]));
                                    cmd.Parameters.Add(new SqlParameter("@quantity", dr["quantity"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    //add for getting new id 13,04,28
                                    SqlParameter idParam = new SqlParameter("@newid", SqlDbType.Int);
                                    cmd.Parameters.Add(idParam);
                                    idParam.Direction = ParameterDirection.Output;
                                    // CommandType is set for each row right before execution. It
                                    // is the same value set before the loop.
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.ExecuteNonQuery();
                                    // Example: with 2 part number rows and no error, both id cells
                                    // end up holding the returned ids and added ends at 2.
                                    dr["id"] = idParam.Value.ToString();
                                }
                            }
                            break;

                        //modify
                        case 0:
                            {
                                cmd.CommandText = "UpdateSymbolPartNo";
                                cmd.CommandType = CommandType.StoredProcedure;

                                foreach (DataRow dr in tabsymbolpartno.Rows)
                                {
                                    cmd.CommandText = "UpdateSymbolPartNo";
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["symbolid"]));
                                    cmd.Parameters.Add(new SqlParameter("@partnumber", dr["partnumber"]));
                                    cmd.Parameters.Add(new SqlParameter("@quantity", dr["quantity"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    // @symbolpartnoid carries the record id from the id column,
                                    // while @symbolid comes from the row's symbolid column.
                                    cmd.Parameters.Add(new SqlParameter("@symbolpartnoid", dr["id"]));
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;

                        //delete
                        case -1:
                            {
                                cmd.CommandText = "DeleteSymbolPartNo";
                                cmd.CommandType = CommandType.StoredProcedure;
                                foreach (DataRow dr in tabsymbolpartno.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    // Delete needs only the record id of each part number row.
                                    cmd.Parameters.Add(new SqlParameter("@symbolpartnoid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                    }
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // An accepted SqlException reruns the switch. An update or delete then starts
                    // over from the first row.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);
        }



        /// <summary>
        /// 保存SymbolCP数据到数据库
        /// </summary>
        public void SaveSymbolCPTable(DataTable symbolcp, int actionId)
        {
            // Saves SymbolCP rows: name, x, y, type, symbolid, entHandle and config columns. It
            // uses the same add, update and delete switch and the same retry loop as the other
            // save methods.
            ErrorLog.OutDB("SaveSymbolCPTable", "actionId=" + actionId, true);
            bool repeat = false;
            int added = 0;
            do
            {
                try
                {
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    switch (actionId)
                    {
                        //new add
                        case 1:
                            {
                                cmd.CommandText = "AddSymbolCP";
                                cmd.CommandType = CommandType.StoredProcedure;

                                // Starting from added lets a retried add skip SymbolCP rows that
                                // already have their new id.
                                for (; added < symbolcp.Rows.Count; added++)
                                {
                                    DataRow dr = symbolcp.Rows[added];
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@x", dr["x"]));
                                    cmd.Parameters.Add(new SqlParameter("@y", dr["y"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["symbolid"]));
                                    // entHandle keeps its mixed case in both the column name and
                                    // the parameter name.
                                    cmd.Parameters.Add(new SqlParameter("@entHandle", dr["entHandle"]));
                                    cmd.Parameters.Add(new SqlParameter("@config", dr["config"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    //add for getting new id 13,04,28
                                    SqlParameter idParam = new SqlParameter("@newid", SqlDbType.Int);
                                    cmd.Parameters.Add(idParam);
                                    idParam.Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                    // The returned id is written into the row, so later update or
                                    // delete calls on this table can find the record.
                                    dr["id"] = idParam.Value.ToString();
                                }
                            }
                            break;

                        //modify
                        case 0:
                            {
                                cmd.CommandText = "UpdateSymbolCP";
                                cmd.CommandType = CommandType.StoredProcedure;

                                foreach (DataRow dr in symbolcp.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@x", dr["x"]));
                                    cmd.Parameters.Add(new SqlParameter("@y", dr["y"]));
                                    cmd.Parameters.Add(new SqlParameter("@type", dr["type"]));
                                    cmd.Parameters.Add(new SqlParameter("@symbolid", dr["symbolid"]));
                                    cmd.Parameters.Add(new SqlParameter("@entHandle", dr["entHandle"]));
                                    cmd.Parameters.Add(new SqlParameter("@config", dr["config"]));
                                    cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                                    // @symbolcpid selects the record to update from the row's id
                                    // column. @symbolid is the row's symbolid column.
                                    cmd.Parameters.Add(new SqlParameter("@symbolcpid", dr["id"]));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;


                        //delete
                        case -1:
                            {
                                cmd.CommandText = "DeleteSymbolCP";
                                cmd.CommandType = CommandType.StoredProcedure;
                                foreach (DataRow dr in symbolcp.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    // Delete sends only the row's id, as @symbolcpid.
                                    cmd.Parameters.Add(new SqlParameter("@symbolcpid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                    }
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // If CheckConn rejects the error, the method returns without throwing, and the
                    // remaining rows are not sent.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);
        }

        #endregion

        #region ParentDeviceAttribute

        /// <summary>
        /// 保存元件基本属性表数据（增删改选取表中的数据项）
        /// </summary>
        /// <param name="PAttribute"></param>
        /// <param name="actionId"></param>
        public void SaveParentDeviceAttributeTable(DataTable PAttribute, int actionId)
        {
            // Saves parent device attribute rows. Unlike the symbol tables, neither add nor update
            // sends @saveflag. Only name, parentdeviceid, value, lanno and the project id are
            // sent, plus the record id on update.
            ErrorLog.OutDB("SaveParentDeviceAttributeTable", "actionId=" + actionId, true);
            bool repeat = false;
            int added = 0;
            do
            {
                try
                {
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);
                    switch (actionId)
                    {
                        //new add
                        case 1:
                            {
                                cmd.CommandText = "AddParentDeviceAttribute";
                                cmd.CommandType = CommandType.StoredProcedure;

                                // The resume index works as in the other adds: a retry continues
                                // at the first attribute row that has no returned id yet.
                                for (; added < PAttribute.Rows.Count; added++)
                                {
                                    DataRow dr = PAttribute.Rows[added];
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", dr["parentdeviceid"]));
                                    cmd.Parameters.Add(new SqlParameter("@value", dr["value"]));
                                    cmd.Parameters.Add(new SqlParameter("@lanno", dr["lanno"]));
                                    // @projectid comes from m_projectId, so all rows in the call
                                    // are stored under the current project.
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    //add for getting new id 13,04,28
                                    SqlParameter idParam = new SqlParameter("@newid", SqlDbType.Int);
                                    cmd.Parameters.Add(idParam);
                                    idParam.Direction = ParameterDirection.Output;

                                    cmd.ExecuteNonQuery();
                                    // The new parent device attribute id is written back into the
                                    // row's id column as a string.
                                    dr["id"] = idParam.Value.ToString();
                                }
                            }
                            break;

                        //modify
                        case 0:
                            {
                                cmd.CommandText = "UpdateParentDeviceAttribute";
                                cmd.CommandType = CommandType.StoredProcedure;

                                foreach (DataRow dr in PAttribute.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new SqlParameter("@name", dr["name"]));
                                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", dr["parentdeviceid"]));
                                    cmd.Parameters.Add(new SqlParameter("@value", dr["value"]));
                                    cmd.Parameters.Add(new SqlParameter("@lanno", dr["lanno"]));
                                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                                    // @parentdeviceattrid is the record id from the id column.
                                    // @parentdeviceid comes from the parentdeviceid column of the
                                    // same row.
                                    cmd.Parameters.Add(new SqlParameter("@parentdeviceattrid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;


                        //delete
                        case -1:
                            {
                                cmd.CommandText = "DeleteParentDeviceAttribute";
                                cmd.CommandType = CommandType.StoredProcedure;
                                foreach (DataRow dr in PAttribute.Rows)
                                {
                                    cmd.Parameters.Clear();
                                    // Delete keys only on @parentdeviceattrid, taken from the
                                    // row's id column.
                                    cmd.Parameters.Add(new SqlParameter("@parentdeviceattrid", dr["id"]));

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                    }
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // An accepted SqlException reopens the connection and repeats the switch. A
                    // rejected one ends the method quietly.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);
        }
        #endregion

        /// <summary>
        /// Returns the descriptions of type DrawingSet for the current project, joined to their
        /// drawing set. The columns are ds, name, entry and serialno, ordered by the drawing set's
        /// serial number.
        /// </summary>
        public DataTable GetDrawingSetDesc()
        {
            ErrorLog.OutDB("GetDrawingSetDesc", string.Empty, true);

            // A new table is created on each call. If no description matches, it comes back with
            // no rows. When CheckConn rejects a SqlException, the method still returns this table
            // instead of throwing.
            DataTable table = new DataTable("DrawingSetDesc");
            bool repeat = false;
            do
            {
                try
                {
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    // Parameters are cleared first because cmd still holds the ones from the last
                    // call made through it.
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The INNER JOIN drops descriptions whose ownerId has no DrawingSet row.
                    // Sorting uses DrawingSet.serialno, while the installation and location lists
                    // sort by Description.serialno.
                    cmd.CommandText = "SELECT DrawingSet.name AS ds, Description.name AS name, Description.description AS entry, DrawingSet.serialno AS serialno FROM Description INNER JOIN DrawingSet ON Description.ownerId = DrawingSet.id WHERE Description.type = 'DrawingSet' and Description.project_id = @project_id ORDER BY DrawingSet.serialno";
                    // The project id is passed as @project_id, not pasted into the query text.
                    cmd.Parameters.Add(new SqlParameter("@project_id", m_projectId));
                    // The result rows are loaded into table, and its column names are the AS
                    // aliases of the query.
                    da.Fill(table);
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // A retry runs the same query again after reopening the connection.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);

            return table;
        }

        /// <summary>
        /// Returns the descriptions of type Installation for the current project. The columns are
        /// ins, name, entry and serialno, ordered by the description's serial number.
        /// </summary>
        public DataTable GetInstallationDesc()
        {
            ErrorLog.OutDB("GetInstallationDesc", string.Empty, true);

            DataTable table = new DataTable("InstallationDesc");
            bool repeat = false;
            do
            {
                try
                {
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Because of the INNER JOIN, only descriptions whose ownerId matches an
                    // Installation row are returned.
                    cmd.CommandText = "SELECT Installation.name AS ins, Description.name AS name, Description.description AS entry, Description.serialno AS serialno FROM Description INNER JOIN Installation ON Description.ownerId = Installation.id WHERE Description.type = 'Installation' and Description.project_id = @project_id ORDER BY Description.serialno";
                    cmd.Parameters.Add(new SqlParameter("@project_id", m_projectId));

                    // The rows land in a fresh InstallationDesc table, named by the aliases in the
                    // query.
                    da.Fill(table);
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // If CheckConn rejects the error, the table is returned as it stands instead
                    // of an exception being raised.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);

            return table;
        }

        /// <summary>
        /// Returns the descriptions of type Location for the current project, each with its
        /// location's installation id and installation name. It also returns the location name and
        /// the description's name, text and serial number.
        /// </summary>
        public DataTable GetLocationDesc()
        {
            ErrorLog.OutDB("GetLocationDesc", string.Empty, true);

            DataTable table = new DataTable("LocationDesc");
            bool repeat = false;
            do
            {
                try
                {
                    if (repeat || (_Conn.State == ConnectionState.Closed))
                        this.OpenConnection(m_projectId);

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The RIGHT JOIN keeps a location even when no Installation row has its
                    // installation_id. ins is then NULL, while insid still shows
                    // Location.installation_id. The outer JOIN to Description is an inner join, so
                    // only locations with a matching Location description appear.
                    cmd.CommandText = "SELECT Location.installation_id AS insid, Installation.name AS ins, Location.name AS loc, Description.name AS name, Description.description AS entry, Description.serialno AS serialno FROM Description JOIN (Installation RIGHT JOIN Location ON Installation.id = Location.installation_id) ON Description.ownerId = Location.id WHERE Description.type = 'Location' and Description.project_id = @project_id ORDER BY Description.serialno";
                    cmd.Parameters.Add(new SqlParameter("@project_id", m_projectId));

                    // The result fills the new LocationDesc table, ordered by
                    // Description.serialno.
                    da.Fill(table);
                    repeat = false;
                }
                catch (SqlException ex)
                {
                    // Only errors that CheckConn accepts cause the query to run again.
                    if (CheckConn(ex))
                        repeat = true;
                }
            }
            while (repeat);

            // The caller always gets a table back, possibly empty.
            return table;
        }
    }
}
