/*
 * Writes single rows for page branches, terminal jumpers, cross-reference symbols, symbol
 * attributes, symbol CP rows and symbol part numbers to SQL Server through stored procedures, with
 * one procedure per add, update or delete. The row-saving methods take a DataRow and an action
 * code (1 add, 0 update, -1 delete). Each one clears the parameters of the shared cmd object,
 * fills them from named columns of the row and runs the procedure. That work sits in a loop that
 * reopens the connection and repeats whenever CheckConn accepts a SqlException. An add returns the
 * id the procedure writes into @newid; every other path returns 0.
 */
using System.Data;
using System.Data.SqlClient;
using BaseUtility;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// Saves one page branch row according to actionId and returns the new id on add, otherwise
        /// 0. Add and update need the pagepotentialid, pageid, cp1id, cp2id, group_index and
        /// isforce columns, and update and delete also need id. A missing column makes the DataRow
        /// indexer throw ArgumentException, which the SqlException handler does not catch. The
        /// project id comes from m_projectId, not from the row.
        /// </summary>
        public int SavePageBranch(System.Data.DataRow branchRow, int actionId)
        {
            // Logs once, before the loop, so a retry after a lost connection adds no second log
            // entry.
            ErrorLog.OutDB("SaveBranch", "actionId=" + actionId, true);
            // Stays 0 unless an add succeeds, so update, delete, an unknown actionId and a failure
            // that is not retried all return 0.
            int newId = 0;
            // Set only by the catch when CheckConn accepts the exception. It forces OpenConnection
            // on the next pass even if the state no longer reads Closed, and it is the loop's only
            // condition for repeating.
            bool outofconn = false;
            do
            {
                try
                {
                    // Opens on first use or after a drop, passing m_projectId to OpenConnection.
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    // Any actionId other than 1, 0 or -1 matches no case, so nothing runs and the
                    // success path returns 0.
                    switch (actionId)
                    {
                        case 1://Add
                            cmd.CommandText = "AddPageBranch";
                            // cmd is shared by the methods in this file, so the previous call's
                            // parameters must be removed first; otherwise this procedure would
                            // also receive parameters left from an earlier call.
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@pagepotentialid", branchRow["pagepotentialid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", branchRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@cp1id", branchRow["cp1id"]));
                            cmd.Parameters.Add(new SqlParameter("@cp2id", branchRow["cp2id"]));
                            // The column is group_index but the parameter is @groupindex, so a
                            // rename on either side must update only its own half of this line.
                            cmd.Parameters.Add(new SqlParameter("@groupindex", branchRow["group_index"]));
                            cmd.Parameters.Add(new SqlParameter("@isforce", branchRow["isforce"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // @newid is an output parameter that the procedure fills with the new
                            // id; its value can be read only after ExecuteNonQuery returns.
                            var NewIdParameter = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(NewIdParameter);
                            NewIdParameter.Direction = ParameterDirection.Output;
                            // CommandType is set on each path rather than once, so the mode of the
                            // shared cmd never depends on what an earlier call left on it.
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The cast needs the procedure to assign @newid. A DBNull value would
                            // throw InvalidCastException, which escapes both the SqlException
                            // handler and the retry loop.
                            newId = (int)NewIdParameter.Value;
                            break;
                        case 0://Update
                            cmd.CommandText = "UpdatePageBranch";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@pagepotentialid", branchRow["pagepotentialid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", branchRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@cp1id", branchRow["cp1id"]));
                            cmd.Parameters.Add(new SqlParameter("@cp2id", branchRow["cp2id"]));
                            cmd.Parameters.Add(new SqlParameter("@groupindex", branchRow["group_index"]));
                            cmd.Parameters.Add(new SqlParameter("@isforce", branchRow["isforce"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // Update sends the same field values as add, plus the existing row's
                            // id as @pagebranchid to identify it.
                            cmd.Parameters.Add(new SqlParameter("@pagebranchid", branchRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1://Delete
                            cmd.CommandText = "DeletePageBranch";
                            cmd.Parameters.Clear();
                            // Delete reads only the id column, so a row that holds just id is
                            // enough here.
                            cmd.Parameters.Add(new SqlParameter("@pagebranchid", branchRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    outofconn = false;
                    // Returns from inside the loop on success, so the while condition is only
                    // evaluated after a caught SqlException.
                    return newId;
                }
                catch (SqlException ex)
                {
                    // The flag is reset first, so an error that CheckConn rejects ends the loop
                    // instead of retrying. A retry repeats the whole switch from the start with
                    // freshly built parameters.
                    outofconn = false;
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            // Reached only after a SqlException that CheckConn did not accept; the exception is
            // swallowed and 0 is returned. A failed add therefore returns the same value as a
            // successful update or delete.
            return newId;
        }

        public int SaveTerminalJumper(System.Data.DataRow tjRow, int actionId)
        {
            ErrorLog.OutDB("SaveTerminalJumper", "actionId=" + actionId, true);
            int newId = 0;
            bool outofconn = false;
            do
            {
                try
                {
                    // Same reopen rule as above: the first pass opens only when the connection is
                    // Closed, and a retry always reopens.
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    switch (actionId)
                    {
                        case 1://Add
                            cmd.CommandText = "AddTerminalJumper";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", tjRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@cp1id", tjRow["cp1id"]));
                            cmd.Parameters.Add(new SqlParameter("@cp2id", tjRow["cp2id"]));
                            cmd.Parameters.Add(new SqlParameter("@isauto", tjRow["isauto"]));
                            // The project id comes from the row here, so a row copied from another
                            // project is written under that row's projectid value.
                            cmd.Parameters.Add(new SqlParameter("@projectid", tjRow["projectid"]));
                            var newIdParameter = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newIdParameter);
                            newIdParameter.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The new jumper id comes back only through the return value, because
                            // tjRow itself is not modified.
                            newId = (int)newIdParameter.Value;
                            break;
                        case 0://Update
                            cmd.CommandText = "UpdateTerminalJumper";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", tjRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@cp1id", tjRow["cp1id"]));
                            cmd.Parameters.Add(new SqlParameter("@cp2id", tjRow["cp2id"]));
                            cmd.Parameters.Add(new SqlParameter("@isauto", tjRow["isauto"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", tjRow["projectid"]));
                            // The jumper's own id goes as @tjid, and the delete case below uses
                            // the same parameter name.
                            cmd.Parameters.Add(new SqlParameter("@tjid", tjRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1://Delete
                            cmd.CommandText = "DeleteTerminalJumper";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@tjid", tjRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    outofconn = false;
                    return (int)newId;
                }
                catch (SqlException ex)
                {
                    outofconn = false;
                    // When CheckConn accepts the error, the next pass reopens the connection and
                    // runs the chosen procedure again with rebuilt parameters.
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            return (int)newId;
        }
        /// <summary>
        /// Saves one cross-reference symbol row. Add and update send the same thirteen row columns
        /// plus the saveflag field and m_projectId. Values are passed as stored, so a DBNull in the
        /// row reaches the procedure as a SQL null.
        /// </summary>
        public int SaveCrossRefSymbol(System.Data.DataRow crossrefRow, int actionId)
        {
            ErrorLog.OutDB("SaveCrossRefSymbol", "actionId=" + actionId, true);
            int newId = 0;
            bool outofconn = false;
            do
            {
                try
                {
                    // Reopens on a Closed connection or after a retry-worthy error, as in the
                    // methods above.
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    switch (actionId)
                    {
                        case 1://Add
                            cmd.CommandText = "AddCrossRefSymbol";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", crossrefRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@isabs", crossrefRow["isabs"]));
                            cmd.Parameters.Add(new SqlParameter("@x", crossrefRow["x"]));
                            cmd.Parameters.Add(new SqlParameter("@y", crossrefRow["y"]));
                            cmd.Parameters.Add(new SqlParameter("@type", crossrefRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@subtype", crossrefRow["subtype"]));
                            cmd.Parameters.Add(new SqlParameter("@paras", crossrefRow["paras"]));
                            // Column refsymbol_id maps to @refsymbid. Don't confuse it with
                            // @refsymbolid in update and delete, which carries this row's own id.
                            cmd.Parameters.Add(new SqlParameter("@refsymbid", crossrefRow["refsymbol_id"]));
                            cmd.Parameters.Add(new SqlParameter("@tosymbid", crossrefRow["tosymbol_id"]));
                            cmd.Parameters.Add(new SqlParameter("@deviceid", crossrefRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", crossrefRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@attname", crossrefRow["attname"]));
                            cmd.Parameters.Add(new SqlParameter("@attvalue", crossrefRow["attvalue"]));
                            // saveflag is a class field, not a row column, so each add and update
                            // sends whatever value it holds at the moment of the call.
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            var NewIdParameter = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(NewIdParameter);
                            NewIdParameter.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The cast needs a non-null @newid, as in SavePageBranch.
                            newId = (int)NewIdParameter.Value;
                            break;
                        case 0://Update
                            cmd.CommandText = "UpdateCrossRefSymbol";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", crossrefRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@isabs", crossrefRow["isabs"]));
                            cmd.Parameters.Add(new SqlParameter("@x", crossrefRow["x"]));
                            cmd.Parameters.Add(new SqlParameter("@y", crossrefRow["y"]));
                            cmd.Parameters.Add(new SqlParameter("@type", crossrefRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@subtype", crossrefRow["subtype"]));
                            cmd.Parameters.Add(new SqlParameter("@paras", crossrefRow["paras"]));
                            cmd.Parameters.Add(new SqlParameter("@refsymbid", crossrefRow["refsymbol_id"]));
                            cmd.Parameters.Add(new SqlParameter("@tosymbid", crossrefRow["tosymbol_id"]));
                            cmd.Parameters.Add(new SqlParameter("@deviceid", crossrefRow["deviceid"]));
                            cmd.Parameters.Add(new SqlParameter("@pageid", crossrefRow["pageid"]));
                            cmd.Parameters.Add(new SqlParameter("@attname", crossrefRow["attname"]));
                            cmd.Parameters.Add(new SqlParameter("@attvalue", crossrefRow["attvalue"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            // Update identifies the row by its id column, passed as @refsymbolid.
                            // The parameter order here differs from add, which does not matter
                            // because parameters bind by name for stored procedures.
                            cmd.Parameters.Add(new SqlParameter("@refsymbolid", crossrefRow["id"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1://Delete
                            cmd.CommandText = "DeleteCrossRefSymbol";
                            cmd.Parameters.Clear();
                            // Delete sends only the row id, again named @refsymbolid.
                            cmd.Parameters.Add(new SqlParameter("@refsymbolid", crossrefRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    outofconn = false;
                    return (int)newId;
                }
                catch (SqlException ex)
                {
                    outofconn = false;
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            return (int)newId;
        }

        public int SaveSymbolAttribute(System.Data.DataRow attributeRow, int actionId)
        {
            ErrorLog.OutDB("SaveSymbolAttribute", "actionId=" + actionId, true);
            int newId = 0;
            bool outofconn = false;
            do
            {
                try
                {
                    // Connection handling matches the other Save methods: open when Closed, and
                    // always reopen after an accepted error.
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    switch (actionId)
                    {
                        case 1://Add
                            cmd.CommandText = "AddSymbolAttribute";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", attributeRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@symbolid", attributeRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@type", attributeRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@value", attributeRow["value"]));
                            cmd.Parameters.Add(new SqlParameter("@lanno", attributeRow["lanno"]));
                            cmd.Parameters.Add(new SqlParameter("@subtype", attributeRow["subtype"]));
                            cmd.Parameters.Add(new SqlParameter("@visible", attributeRow["visible"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            var newIdParameter = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newIdParameter);
                            newIdParameter.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // Only add assigns newId, so callers get the attribute id from the
                            // return value; attributeRow is not updated.
                            newId = (int)newIdParameter.Value;
                            break;
                        case 0://Update
                            cmd.CommandText = "UpdateSymbolAttribute";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", attributeRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@symbolid", attributeRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@type", attributeRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@value", attributeRow["value"]));
                            cmd.Parameters.Add(new SqlParameter("@lanno", attributeRow["lanno"]));
                            cmd.Parameters.Add(new SqlParameter("@subtype", attributeRow["subtype"]));
                            cmd.Parameters.Add(new SqlParameter("@visible", attributeRow["visible"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The attribute's own id comes last on update; binding is by name, so
                            // its position is not significant.
                            cmd.Parameters.Add(new SqlParameter("@attributeid", attributeRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1://Delete
                            cmd.CommandText = "DeleteSymbolAttribute";
                            cmd.Parameters.Clear();
                            // The delete path reads nothing but the id column of the row.
                            cmd.Parameters.Add(new SqlParameter("@symbolattributeid", attributeRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    outofconn = false;
                    return (int)newId;
                }
                catch (SqlException ex)
                {
                    outofconn = false;
                    // A rejected error ends the loop with newId still 0, even on an add.
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            return (int)newId;
        }

        /// <summary>
        /// Deletes an attribute by id without needing a DataRow, running the same
        /// DeleteSymbolAttribute procedure as the delete case of SaveSymbolAttribute. It returns 0
        /// on every path, including after a swallowed SqlException, so the return value says
        /// nothing about success.
        /// </summary>
        public int DeleteSymbolAttribute(int symbolAttributeId)
        {
            ErrorLog.OutDB("SaveSymbolCP", "actionId=0", true);
            bool outofconn = false;
            do
            {
                try
                {
                    // The same reopen rule applies here, so a dropped connection leads to one more
                    // delete attempt per accepted error.
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    cmd.CommandText = "DeleteSymbolAttribute";
                    // CommandType is set before the parameters here; either order works as long as
                    // both are in place before ExecuteNonQuery.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SqlParameter("@symbolattributeid", symbolAttributeId));
                    cmd.ExecuteNonQuery();

                    outofconn = false;
                    return 0;
                }
                catch (SqlException ex)
                {
                    outofconn = false;
                    // Only CheckConn decides whether the delete is attempted again.
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            return 0;
        }

        public int SaveSymbolCP(System.Data.DataRow symbolcpRow, int actionId)
        {
            ErrorLog.OutDB("SaveSymbolCP", "actionId=" + actionId, true);
            int newId = 0;
            bool outofconn = false;
            do
            {
                try
                {
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    switch (actionId)
                    {
                        case 1://Add
                            // Clearing before CommandText is equivalent to the reverse order used
                            // elsewhere; both only need to happen before ExecuteNonQuery.
                            cmd.Parameters.Clear();
                            cmd.CommandText = "AddSymbolCP";
                            cmd.Parameters.Add(new SqlParameter("@name", symbolcpRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@x", symbolcpRow["x"]));
                            cmd.Parameters.Add(new SqlParameter("@y", symbolcpRow["y"]));
                            cmd.Parameters.Add(new SqlParameter("@type", symbolcpRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@symbolid", symbolcpRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@entHandle", symbolcpRow["entHandle"]));
                            cmd.Parameters.Add(new SqlParameter("@config", symbolcpRow["config"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            // xmldata is passed through unchanged; nothing here parses or checks
                            // it.
                            cmd.Parameters.Add(new SqlParameter("@xmldata", symbolcpRow["xmldata"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            var newIdParameter = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newIdParameter);
                            newIdParameter.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The new id is only returned; symbolcpRow is not written back, so a
                            // caller that keeps the row must store the id itself.
                            newId = (int)newIdParameter.Value;
                            break;
                        case 0://Update
                            cmd.CommandText = "UpdateSymbolCP";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@name", symbolcpRow["name"]));
                            cmd.Parameters.Add(new SqlParameter("@x", symbolcpRow["x"]));
                            cmd.Parameters.Add(new SqlParameter("@y", symbolcpRow["y"]));
                            cmd.Parameters.Add(new SqlParameter("@type", symbolcpRow["type"]));
                            cmd.Parameters.Add(new SqlParameter("@symbolid", symbolcpRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@entHandle", symbolcpRow["entHandle"]));
                            cmd.Parameters.Add(new SqlParameter("@config", symbolcpRow["config"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@xmldata", symbolcpRow["xmldata"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // Update adds the row id as @symbolcpid after the shared fields;
                            // delete below uses the same name.
                            cmd.Parameters.Add(new SqlParameter("@symbolcpid", symbolcpRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1://Delete
                            cmd.CommandText = "DeleteSymbolCP";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@symbolcpid", symbolcpRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    outofconn = false;
                    return (int)newId;
                }
                catch (SqlException ex)
                {
                    outofconn = false;
                    // As in the other methods, an accepted error reruns the whole action, and a
                    // rejected one ends the loop and returns newId.
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            return (int)newId;
        }

        public int SaveSymbolPartNo(System.Data.DataRow symbolpartnoRow, int actionId)
        {
            ErrorLog.OutDB("SaveSymbolPartNo", "actionId=" + actionId, true);
            int newId = 0;
            bool outofconn = false;
            do
            {
                try
                {
                    // Opens or reopens the shared connection exactly as the methods above do.
                    if (outofconn || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    switch (actionId)
                    {
                        case 1://Add
                            cmd.Parameters.Clear();
                            cmd.CommandText = "AddSymbolPartNo";
                            cmd.Parameters.Add(new SqlParameter("@symbolid", symbolpartnoRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@partnumber", symbolpartnoRow["partnumber"]));
                            // SqlParameter infers the SQL type from the boxed value, so the
                            // DataTable column type of quantity decides what type the procedure
                            // receives.
                            cmd.Parameters.Add(new SqlParameter("@quantity", symbolpartnoRow["quantity"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            var newIdParameter = new SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newIdParameter);
                            newIdParameter.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The cast requires the procedure to set @newid; the returned value is
                            // the only place the new id appears.
                            newId = (int)newIdParameter.Value;
                            break;
                        case 0://Update
                            cmd.CommandText = "UpdateSymbolPartNo";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@symbolid", symbolpartnoRow["symbolid"]));
                            cmd.Parameters.Add(new SqlParameter("@partnumber", symbolpartnoRow["partnumber"]));
                            cmd.Parameters.Add(new SqlParameter("@quantity", symbolpartnoRow["quantity"]));
                            cmd.Parameters.Add(new SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The existing row is identified by its id column, sent as
                            // @symbolpartnoid.
                            cmd.Parameters.Add(new SqlParameter("@symbolpartnoid", symbolpartnoRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case -1://Delete
                            cmd.CommandText = "DeleteSymbolPartNo";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@symbolpartnoid", symbolpartnoRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    outofconn = false;
                    return (int)newId;
                }
                catch (SqlException ex)
                {
                    outofconn = false;
                    if (CheckConn(ex))
                        outofconn = true;
                }
            } while (outofconn);
            // Reached after an error that CheckConn did not accept, returning 0 whatever actionId
            // was.
            return (int)newId;
        }

        /// <summary>
        /// Forwards to SavePartNo2, passing the row and actionId unchanged and true as the third
        /// argument. This wrapper returns nothing itself, so any failure handling lies in
        /// SavePartNo2.
        /// </summary>
        public void SavePartNo(System.Data.DataRow partnoRow, int actionId)
        {
            SavePartNo2(partnoRow, actionId,true);
        }
    }
}
