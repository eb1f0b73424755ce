/*
 * Reads and writes project data in SQL Server for editing grids, enclosure settings, data exchange
 * and logical groups, scoped to the project id in m_projectId unless a caller passes one. Most
 * methods follow one pattern. They open the connection if it is closed, reset the shared cmd and
 * run a query or stored procedure. They loop again with a fresh OpenConnection while CheckConn
 * reports that a SqlException was a connection problem. The edit grids get a 1-based SeqNo column
 * from AddSeqNo, and the cable and connection tables get extra columns filled in memory from
 * further queries.
 */
namespace BRISATIX.ECAD.DAL
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Text;

    using System.Data;
    using System.Data.SqlClient;


    #endregion

    /// <summary>
    /// Represents the system to persist the data.
    /// </summary>
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        #region Implemented Interfaces

        #region IDBProject
        /// <summary>
        /// Loads terminal rows for the edit grid by running the GetEditTerminal stored procedure
        /// through a text EXECUTE, with the project id as a parameter, then numbers the rows.
        /// GetEditPlugs, GetEditSignal, GetEditWireNumber, GetEditPartNo and GetEditLine follow the
        /// same steps with their own procedure names.
        /// </summary>
        public DataTable GetEditTerminal()
        {
            ErrorLog.OutDB("GetEditTerminal", string.Empty, true);
            DataTable dtRst = new DataTable(string.Empty);
            bool congRetry = false;
            do
            {
                try
                {
                    // On the first pass the connection is opened only if it is closed. On a retry
                    // pass it is reopened whatever its state, because CheckConn has flagged the
                    // previous failure as a connection problem.
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);

                    }

                    // cmd is shared by all methods of this class, so its parameters, type and text
                    // are reset here; a parameter left over from an earlier call would otherwise
                    // be sent along with this EXECUTE.
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditTerminal @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    // da.Fill adds the result rows to dtRst and creates its columns from the
                    // result schema on the first fill.
                    da.Fill(dtRst);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    // A SqlException that CheckConn does not flag ends the loop with congRetry
                    // still false, so the method carries on and returns whatever dtRst holds,
                    // possibly no rows; the exception is not rethrown.
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);

            // Numbering runs once, after the loop, so a retried fill does not add the SeqNo column
            // twice.
            AddSeqNo(dtRst);

            return dtRst;
        }

        /// <summary>
        /// Same pattern as GetEditTerminal, with the GetEditPlugs procedure.
        /// </summary>
        public DataTable GetEditPlugs()
        {
            ErrorLog.OutDB("GetEditPlugs", string.Empty, true);
            DataTable dtRst = new DataTable(string.Empty);
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditPlugs @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dtRst);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);

            AddSeqNo(dtRst);
            return dtRst;
        }

        /// <summary>
        /// Same pattern as GetEditTerminal, with the GetEditSignal procedure.
        /// </summary>
        public DataTable GetEditSignal()
        {
            ErrorLog.OutDB("GetEditSignal", string.Empty, true);
            DataTable dtRst = new DataTable(string.Empty);
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditSignal @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dtRst);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);

            AddSeqNo(dtRst);

            return dtRst;
        }

        /// <summary>
        /// Loads cable rows from the GetEditCable procedure and then fills in extra columns in
        /// memory. These are device descriptions whose name matches a column, plus the page,
        /// installation, line and handle of the cable's symbol. The procedure's result must already
        /// contain the columns page_installation, page, line_no, pageid and handle, because rows
        /// with a placed symbol write to them directly and a missing column would throw.
        /// </summary>
        public DataTable GetEditCable()
        {
            ErrorLog.OutDB("GetEditCable", string.Empty, true);
            DataTable dtRst = new DataTable(string.Empty);
            bool congRetry = false;
            do
            {
                try
                {

                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditCable @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dtRst);


                    // All Device descriptions of the project are read in one query and matched to
                    // cable rows in memory through ownerId, rather than one query per cable.
                    DataTable dtDesc =
                        GetTableBySQL2(
                            string.Format(
                                "select name,description,ownerId from Description where project_id={0} and type='Device'",
                                m_projectId));

                    // Placed cable symbols with their page and installation names; only symbols
                    // with device_id above zero are read, and device_id links each one to a cable
                    // row's id.
                    DataTable dtCableLoc =
                      GetTableBySQL2(string.Format(@"SELECT Installation.name AS page_installation, Page.name AS page, Symbol.line_no, Symbol.page_id AS pageid,Symbol.handle,Symbol.device_id
                                                 FROM Symbol INNER JOIN Page ON Symbol.page_id = Page.id INNER JOIN Installation ON Page.installation_id = Installation.id where Symbol.device_id>0 and Symbol.project_id={0} and Symbol.type='cable'", m_projectId));
                    DataRow[] drRelated = null;
                    foreach (DataRow dr in dtRst.Rows)
                    {
                        // Example: a cable row with id 12 picks up every Description row with
                        // ownerId 12. A description whose name equals a column of dtRst writes its
                        // text into that column, and names without a matching column are ignored.
                        drRelated = dtDesc.Select("ownerId=" + dr["id"]);
                        if (drRelated != null && drRelated.Length > 0)
                        {
                            foreach (DataRow drRel in drRelated)
                            {
                                if (dtRst.Columns.Contains(drRel["name"].ToString()))
                                    dr[drRel["name"].ToString()] = drRel["description"].ToString();
                            }
                        }

                        // If a cable has several placed symbols, only the first row that Select
                        // returns supplies the location columns; a cable with none keeps what the
                        // procedure returned.
                        drRelated = dtCableLoc.Select("device_id=" + dr["id"]);
                        if (drRelated != null && drRelated.Length > 0)
                        {
                            dr["page_installation"] = drRelated[0]["page_installation"];
                            dr["page"] = drRelated[0]["page"];
                            dr["line_no"] = drRelated[0]["line_no"];
                            // pageid and handle are assigned as strings, while page_installation,
                            // page and line_no are copied as their original values.
                            dr["pageid"] = drRelated[0]["pageid"].ToString();
                            dr["handle"] = drRelated[0]["handle"].ToString();
                        }

                    }

                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            AddSeqNo(dtRst);

            return dtRst;
        }

        /// <summary>
        /// Same pattern as GetEditTerminal, with the GetEditWireNumber procedure.
        /// </summary>
        public DataTable GetEditWireNumber()
        {
            ErrorLog.OutDB("GetEditWireNumber", string.Empty, true);
            DataTable dtRst = new DataTable(string.Empty);
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditWireNumber @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dtRst);

                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            AddSeqNo(dtRst);

            return dtRst;
        }

        /// <summary>
        /// Same pattern as GetEditTerminal, with the GetEditPartNo procedure.
        /// </summary>
        public DataTable GetEditPartNo()
        {
            ErrorLog.OutDB("GetEditPartNo", string.Empty, true);
            DataTable dtRst = new DataTable(string.Empty);
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditPartNo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dtRst);

                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            AddSeqNo(dtRst);

            return dtRst;
        }


        /// <summary>
        /// Same pattern as GetEditTerminal with the GetEditLine procedure, but the result table is
        /// named Line and no call to ErrorLog.OutDB is made.
        /// </summary>
        public DataTable GetEditLine()
        {
            DataTable dtRst = new DataTable("Line");
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetEditLine @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dtRst);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            AddSeqNo(dtRst);


            return dtRst;
        }
        /// <summary>
        /// Appends an Int32 SeqNo column and numbers the rows 1 to n in their current order; three
        /// rows get 1, 2 and 3, and an empty table gets just the column. Each table can be passed
        /// only once, as DataColumnCollection.Add throws DuplicateNameException when SeqNo already
        /// exists.
        /// </summary>
        private void AddSeqNo(DataTable dt)
        {
            dt.Columns.Add("SeqNo", Type.GetType("System.Int32"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["SeqNo"] = i + 1;
            }
        }

        /// <summary>
        /// Builds a flat list of enclosure settings: one row per named installation with Location
        /// left null, followed by one row per named location inside it. Example: installation A
        /// holding locations L1 and L2 gives the rows (A, null), (A, L1) and (A, L2), each with its
        /// IsEnclosure flag and Alias. SaveEnclosures reads this same shape back.
        /// </summary>
        public DataTable GetEnclosures()
        {
            ErrorLog.OutDB("GetEnclosures", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("Enclosures");
            dtRtn.Columns.Add("Installation", typeof(string));
            dtRtn.Columns.Add("Location", typeof(string));
            // Rows added by this method always carry an explicit bool here; the default of false
            // covers rows that callers add themselves without a value.
            dtRtn.Columns.Add("IsEnclosure", typeof(bool)).DefaultValue = false;
            dtRtn.Columns.Add("Alias", typeof(string));

            do
            {
                try
                {
                    // Both tables are read up front, and locations are matched to their
                    // installation in memory through installation_id.
                    DataTable dtInstallation =
                        GetTableBySQL2("Select name, id, IsEnclosure, EnclosureAlias from Installation where project_id = "
                                       + m_projectId);
                    DataTable dtLocation =
                        GetTableBySQL2(
                            "Select name, installation_id, id, IsEnclosure, EnclosureAlias from Location where project_id = "
                            + m_projectId);
                    foreach (DataRow dr in dtInstallation.Rows)
                    {
                        string installationName = dr["name"].ToString();
                        // An installation with an empty name is skipped together with all its
                        // locations, since the location loop sits inside this check.
                        if (installationName != null && installationName != string.Empty)
                        {
                            bool isEnclosure = false;
                            // A null IsEnclosure counts as false and a null EnclosureAlias as an
                            // empty string; bool.Parse accepts the True or False text that
                            // ToString gives for a bit value.
                            if (dr["IsEnclosure"] != System.DBNull.Value)
                            {
                                isEnclosure = bool.Parse(dr["IsEnclosure"].ToString());
                            }

                            string enclosureAlias = string.Empty;
                            if (dr["EnclosureAlias"] != System.DBNull.Value)
                            {
                                enclosureAlias = dr["EnclosureAlias"].ToString();
                            }

                            // The null Location marks this as an installation row. It is stored as
                            // DBNull, which is how SaveEnclosures tells installation rows from
                            // location rows.
                            dtRtn.Rows.Add(new object[] { installationName, null, isEnclosure, enclosureAlias });

                            // Convert.ToInt32 turns the id into a plain number for the filter
                            // text, giving a filter such as installation_id = 7.
                            DataRow[] drsLocation =
                                dtLocation.Select("installation_id = " + Convert.ToInt32(dr["id"]));
                            foreach (DataRow drLocation in drsLocation)
                            {
                                string locationName = drLocation["name"].ToString();
                                if (locationName != null && locationName != string.Empty)
                                {
                                    isEnclosure = false;
                                    if (drLocation["IsEnclosure"] != System.DBNull.Value)
                                    {
                                        isEnclosure = bool.Parse(drLocation["IsEnclosure"].ToString());
                                    }

                                    enclosureAlias = string.Empty;
                                    if (drLocation["EnclosureAlias"] != System.DBNull.Value)
                                    {
                                        enclosureAlias = drLocation["EnclosureAlias"].ToString();
                                    }

                                    dtRtn.Rows.Add(
                                        new object[] { installationName, locationName, isEnclosure, enclosureAlias });
                                }
                            }
                        }
                    }
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Writes IsEnclosure and Alias from rows in the GetEnclosures shape back to the
        /// Installation or Location table. Each row's installation is found by name, and rows whose
        /// installation or location is not found are skipped without an error.
        /// </summary>
        public void SaveEnclosures(DataTable dtEnclosures)
        {
            ErrorLog.OutDB("SaveEnclosures", string.Empty, true);
            // A null table is ignored; an empty table runs no updates.
            if (dtEnclosures == null) return;
            bool congRetry = false;
            do
            {
                try
                {

                    // The lookup tables are read again on each pass, so a retry after a connection
                    // failure works from fresh data.
                    DataTable dtInstallation = GetInstallation();
                    DataTable dtLocation = GetLocation();

                    foreach (DataRow dr in dtEnclosures.Rows)
                    {
                        string installationName = null;
                        string locationName = null;
                        installationName = dr["Installation"].ToString();
                        // Only DBNull leaves locationName null and routes the row to the
                        // installation update; an empty string still counts as a location name.
                        if (dr["Location"] != System.DBNull.Value)
                        {
                            locationName = dr["Location"].ToString();
                        }

                        // Single quotes are doubled so a name such as Bay 'A' stays one literal
                        // inside the DataTable filter; the alias gets the same treatment in the
                        // SQL text below.
                        DataRow[] drsInstallation = dtInstallation.Select(string.Format("name = '{0}'", installationName.Replace("'", "''")));
                        if (drsInstallation.Length > 0)
                        {
                            // locationId holds the id of the first installation with this name. It
                            // is the key for the installation update and the parent id in the
                            // location lookup.
                            int locationId = Convert.ToInt32(drsInstallation[0]["id"]);
                            if (null == locationName) //Installation
                            {
                                bool isEnclosure = bool.Parse(dr["IsEnclosure"].ToString());
                                string alias = dr["Alias"].ToString();
                                ExecuteSQL(
                                    string.Format(
                                        "Update Installation set IsEnclosure = {0}, EnclosureAlias = '{1}' where id = {2}",
                                        isEnclosure ? 1 : 0, alias.Replace("'", "''"), locationId));
                            }
                            else // Location
                            {
                                // A location is matched by its parent installation's id and its
                                // name, so locations with the same name under different
                                // installations are kept apart.
                                DataRow[] drsLocation =
                                    dtLocation.Select(string.Format("installationid = {0} and name = '{1}'", locationId,
                                                                    locationName.Replace("'", "''")));
                                if (drsLocation.Length > 0)
                                {
                                    int id = Convert.ToInt32(drsLocation[0]["id"]);
                                    bool isEnclosure = bool.Parse(dr["IsEnclosure"].ToString());
                                    string alias = dr["Alias"].ToString();
                                    ExecuteSQL(
                                        string.Format(
                                            "Update Location set IsEnclosure = {0}, EnclosureAlias = '{1}' where id = {2}",
                                            isEnclosure ? 1 : 0, alias.Replace("'", "''"), id));
                                }
                            }
                        }
                    }
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
        }

        /// <summary>
        /// Returns wire connections for data exchange, each flagged IsSingleLine when either end
        /// touches a connection point drawn in single line or construction mode. Connection points
        /// are loaded first through GetConnectionPointsForDataExchange, which runs its own query
        /// and retry loop. Their ids are kept in singleLineCPIds for the flagging pass after the
        /// main query.
        /// </summary>
        public DataTable GetConnectionsForDataExchange()
        {
            var cps = this.GetConnectionPointsForDataExchange();
            var singleLineCPIds = new List<int>();
            if (null != cps)
            {
                foreach (DataRow dr in cps.Rows)
                {
                    var cpId = int.Parse(dr["id"].ToString());
                    var drawingMode = dr["drawingmode"].ToString();
                    // Drawing mode text is compared without regard to case; a null drawing mode
                    // becomes an empty string and matches neither mode.
                    if (drawingMode.Equals("Single Line Mode", StringComparison.OrdinalIgnoreCase)
                        || drawingMode.Equals("Construction Mode", StringComparison.OrdinalIgnoreCase))
                    {
                        singleLineCPIds.Add(cpId);
                    }
                }
            }
            ErrorLog.OutDB("GetConnectionsForDataExchange", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("Connections");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    StringBuilder sbCmdText = new StringBuilder();
                    // The first part of the union lists every branch of the project with its wire
                    // property and wire number text. Through LogicalLine rows that name a cable,
                    // it also gives the cable symbol. The left joins keep branches that have none
                    // of these.
                    sbCmdText.Append(
                         @"SELECT DISTINCT
                      Branch.id AS branch_id, Branch.cp1_id, Branch.cp2_id, LogicalLineDerived.cable_id, Symbol.device_id AS cable_device_id,Symbol.id symID,Symbol.uuid symUUID,WireNoText.name as WireNumber,
                      WireProperty.gauge, WireProperty.color, WireProperty.voltage, WireProperty.linecurrent, WireProperty.type, WireProperty.lineuse,WireProperty.id wirePropertyID,WireProperty.uuid WirePropertyUUID
                      FROM         Branch LEFT OUTER JOIN
                      WireProperty ON Branch.wireproperty_id = WireProperty.id LEFT OUTER JOIN
                      WireNoText ON Branch.wirenotext_id = WireNoText.id LEFT OUTER JOIN
                          (SELECT     branch_id, cable_id
                            FROM          LogicalLine
                            WHERE      (project_id = ");
                    sbCmdText.Append(m_projectId);
                    sbCmdText.Append(
                        @") AND (cable_id IS NOT NULL)) AS LogicalLineDerived ON 
                      Branch.id = LogicalLineDerived.branch_id LEFT OUTER JOIN
                      Symbol ON LogicalLineDerived.cable_id = Symbol.id
                      WHERE     Branch.project_id = ");
                    sbCmdText.Append(m_projectId.ToString());
                    // The second part adds logical lines that have a cable and a wire property but
                    // no branch, with null branch and endpoint columns.
                    sbCmdText.Append(
                        @"union
                      SELECT DISTINCT
                      null branch_id,null cp1_id,null cp2_id, LogicalLine.cable_id, Symbol.device_id AS cable_device_id,Symbol.id symID,Symbol.uuid symUUID,null WireNumber,
                      WireProperty.gauge, WireProperty.color, WireProperty.voltage, WireProperty.linecurrent, WireProperty.type, WireProperty.lineuse,WireProperty.id wirePropertyID,WireProperty.uuid WirePropertyUUID
                      FROM         LogicalLine inner join WireProperty ON logicalline.wireproperty_id = WireProperty.id inner join
                      Symbol ON Logicalline.cable_id = Symbol.id
                      WHERE        LogicalLine.branch_id is null and symbol.project_id = ");
                    sbCmdText.Append(m_projectId.ToString());
                    // The third part adds cable logical lines with neither branch nor wire
                    // property, padded with nulls so all three parts return the same sixteen
                    // columns; UNION without ALL also drops duplicate rows.
                    sbCmdText.Append(
                        @"union
                      SELECT DISTINCT
                      null branch_id,null cp1_id,null cp2_id, LogicalLine.cable_id, Symbol.device_id AS cable_device_id,Symbol.id symID,Symbol.uuid symUUID,null WireNumber,
                      null gauge, null color, null voltage, null linecurrent, null type, null lineuse,null wirePropertyID,null WirePropertyUUID
                      FROM         LogicalLine inner join  Symbol ON Logicalline.cable_id = Symbol.id
                      WHERE  LogicalLine.branch_id is null and LogicalLine.wireproperty_id is null and symbol.project_id =");
                    sbCmdText.Append(m_projectId.ToString());
                    cmd.CommandText = sbCmdText.ToString();
                    da.Fill(dtRtn);

                    congRetry = false;

                    // The flag is computed in memory after the fill, from the connection point ids
                    // collected at the start.
                    dtRtn.Columns.Add("IsSingleLine", typeof(bool)).DefaultValue = false;

                    foreach (DataRow dr in dtRtn.Rows)
                    {
                        // Rows from the two LogicalLine-only parts have no endpoints and are never
                        // single line.
                        if (dr["cp1_id"] == DBNull.Value && dr["cp2_id"] == DBNull.Value)
                        {
                            dr["IsSingleLine"] = false;
                        }
                        else
                        {
                            var cp1Id = int.Parse(dr["cp1_id"].ToString());
                            var cp2Id = int.Parse(dr["cp2_id"].ToString());

                            // Example: a branch with cp1_id 5 and cp2_id 9, where only point 9 is
                            // in single line mode, is flagged true; one end is enough.
                            if (singleLineCPIds.Contains(cp1Id) || singleLineCPIds.Contains(cp2Id))
                            {
                                dr["IsSingleLine"] = true;
                            }
                            else
                            {
                                dr["IsSingleLine"] = false;
                            }
                        }
                    }
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Returns the project's symbols that belong to a device, each with its installation,
        /// location, parent device tag, position, page file and device family.
        /// </summary>
        public DataTable GetSymbolsForDataExchange()
        {
            ErrorLog.OutDB("GetSymbolsForDataExchange", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("DeviceSymbol");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The chain of inner joins drops any symbol lacking a device, parent device,
                    // installation, location or page; z is a constant 0 column.
                    cmd.CommandText =
                        @"SELECT     Symbol.id, Symbol.name, Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceTag, Symbol.x, Symbol.y, 0 AS z,
                                  Symbol.handle, Page.fileName, Page.id as PageId,  Symbol.terminalno, Symbol.subtype, Symbol.type, Symbol.drawingmode, Symbol.device_id, Device.DeviceFamily, Symbol.uuid symuuid
                      FROM        Installation INNER JOIN
                                  ParentDevice ON Installation.id = ParentDevice.installation_id INNER JOIN
                                  Location ON Location.id = ParentDevice.location_id INNER JOIN
                                  Device ON ParentDevice.id = Device.parent_device_id INNER JOIN
                                  Symbol ON Device.id = Symbol.device_id INNER JOIN
                                  Page ON Symbol.page_id = Page.id
                      WHERE       Symbol.project_id = " + m_projectId;
                    da.Fill(dtRtn);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Lists the project's devices ordered by name, with project_id returned under the alias
        /// projectid.
        /// </summary>
        public DataTable GetDevicesForDataExchange()
        {
            ErrorLog.OutDB("GetDevicesForDataExchange", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("Device");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"SELECT     id, parent_device_id,uuid,project_id projectid
                            FROM         Device
                            WHERE     project_id = " + m_projectId + @"
                            ORDER BY name";
                    da.Fill(dtRtn);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Returns the project's symbol attributes as name and value pairs keyed by symbol_id.
        /// </summary>
        public DataTable GetSymbolAttributesForDataExchange()
        {
            ErrorLog.OutDB("GetSymbolAttributesForDataExchange", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("SymbolAttributes");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"SELECT     symbol_id, name, value
                        FROM         SymbolAttribute
                        WHERE     project_id = " + m_projectId;
                    da.Fill(dtRtn);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Returns device attributes for the project, taken from the Description table.
        /// </summary>
        public DataTable GetDeviceAttributesForDataExchange()
        {
            ErrorLog.OutDB("GetDeviceAttributesForDataExchange", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("DeviceAttributes");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // ownerid is renamed to device_id and description to value, so device
                    // attributes come in the same name and value shape as symbol attributes.
                    cmd.CommandText =
                        @"SELECT     ownerid as device_id, name, description as value
                        FROM         Description
                        WHERE     project_id = " + m_projectId + @" and type = 'Device'";
                    da.Fill(dtRtn);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Returns the connection points of symbols attached to a device, with the symbol's handle,
        /// id, device, page and drawing mode. GetConnectionsForDataExchange reads the id and
        /// drawingmode columns from this table. The table is named DeviceSymbol, the same name
        /// GetSymbolsForDataExchange uses.
        /// </summary>
        public DataTable GetConnectionPointsForDataExchange()
        {
            ErrorLog.OutDB("GetConnectionPointsForDataExchange", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("DeviceSymbol");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"SELECT     SymbolCP.id, SymbolCP.name, SymbolCP.x, SymbolCP.y, SymbolCP.type, Symbol.handle AS SymbolHandle, Symbol.id as SymbolId, Symbol.device_id, Symbol.page_id, Symbol.drawingmode,SymbolCP.project_id as projectid
                      FROM         SymbolCP INNER JOIN
                                   Symbol ON SymbolCP.symbol_id = Symbol.id
                      WHERE       SymbolCP.project_id = " + m_projectId + " and Symbol.device_id is not null";
                    da.Fill(dtRtn);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Finds the connection points whose name plus type text equals that of point cpId, on any
        /// symbol of the same device. The query walks from the point to its symbol and device, then
        /// to every symbol of that device and their points. The given point matches itself and is
        /// part of the result.
        /// </summary>
        public DataTable GetMatchingConnectionPoints(Int32 cpId)
        {
            ErrorLog.OutDB("GetMatchingConnectionPoints", string.Empty, true);
            bool congRetry = false;
            DataTable dtRtn = new DataTable("MatchingConnectionPoints");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // Matching is on the joined text, so name 1 with type 3 and name 13 with an
                    // empty type both give 13 and match each other.
                    cmd.CommandText =
                        @"SELECT     SymbolCP_1.id AS id, SymbolCP_1.name + SymbolCP_1.type AS cpfulltext, Symbol_1.drawingmode
FROM         SymbolCP INNER JOIN
                      Symbol ON SymbolCP.symbol_id = Symbol.id INNER JOIN
                      Device ON Symbol.device_id = Device.id INNER JOIN
                      Symbol AS Symbol_1 ON Device.id = Symbol_1.device_id INNER JOIN
                      SymbolCP AS SymbolCP_1 ON Symbol_1.id = SymbolCP_1.symbol_id AND
                      SymbolCP.name + SymbolCP.type = SymbolCP_1.name + SymbolCP_1.type
WHERE     SymbolCP.id = " + cpId;
                    da.Fill(dtRtn);
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Reads each device family's XML from devinfo and flattens it into columns. These are the
        /// type attribute and the first six desc elements, mapped in order to Description1 to
        /// Description3, PartNumber, Gauge and CableType. An element that is absent gives DBNull.
        /// </summary>
        public DataTable GetFamiliesForDataExchange()
        {
            ErrorLog.OutDB("GetFamiliesForDataExchange", string.Empty, true);
            bool congRetry = false;

            DataTable dtRtn = new DataTable("FamiliesForDataExchange");
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"select
devFamily,
devFamilyXML.value('(deviceFamily/@type)[1]','nvarchar(20)') FamilyType,
devFamilyXML.value('(deviceFamily/descs/desc)[1]','nvarchar(255)') Description1,
devFamilyXML.value('(deviceFamily/descs/desc)[2]','nvarchar(255)') Description2,
devFamilyXML.value('(deviceFamily/descs/desc)[3]','nvarchar(255)') Description3,
devFamilyXML.value('(deviceFamily/descs/desc)[4]','nvarchar(255)') PartNumber,
devFamilyXML.value('(deviceFamily/descs/desc)[5]','nvarchar(255)') Gauge,
devFamilyXML.value('(deviceFamily/descs/desc)[6]','nvarchar(255)') CableType
from devinfo
where project_id = " + m_projectId;
                    da.Fill(dtRtn);
                    // Every non-null column of every row, devFamily included, is unwrapped from a
                    // CDATA section written out as text.
                    foreach (DataRow dr in dtRtn.Rows)
                    {
                        foreach (DataColumn dc in dtRtn.Columns)
                        {
                            if (dr[dc.ColumnName] != System.DBNull.Value)
                            {
                                string s = dr[dc.ColumnName].ToString();
                                // Values shorter than the 12 characters of an empty CDATA wrapper
                                // are left untouched, not even trimmed.
                                if (s.Length >= "<![CDATA[]]>".Length)
                                {
                                    // The 9-character opening marker is removed only at the very
                                    // start of the value, compared without regard to case.
                                    if (s.IndexOf("<![CDATA[", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        s = s.Substring(9);
                                    }
                                    // The 3-character closing marker is removed only when IndexOf
                                    // finds it at the end; for example <![CDATA[ 2.5 ]]> becomes
                                    // 2.5 after both cuts and the trim.
                                    if (s.IndexOf("]]>") == (s.Length - 3))
                                    {
                                        s = s.Substring(0, s.Length - 3);
                                    }
                                    // Any value of 12 or more characters is written back trimmed,
                                    // whether or not it had markers.
                                    dr[dc.ColumnName] = s.Trim();
                                }
                            }
                        }
                    }

                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
            return dtRtn;
        }

        /// <summary>
        /// Creates a LogicalGroup row for the page and one LogicalGroupMember row per entity
        /// handle, all under the project id passed in, which is also the one used to open the
        /// connection. Null name, type, unique name, container and handles are stored as empty
        /// strings. An empty entities list creates a group with no members.
        /// </summary>
        public void CreateLogicalGroup(string groupName, string container, string uniqueName
            , string groupType, List<string> entities, int pageId, int projectId)
        {
            ErrorLog.OutDB("CreateLogicalGroup", string.Empty, true);
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(projectId);
                    }

                    this.cmd.Parameters.Clear();
                    this.cmd.CommandText =
                        "insert into LogicalGroup(Name, GroupType, UniqueName,Container,page_id,project_id) values (@name, @groupType, @uniqueName, @container, @pageId, @projectId)";
                    // The cast to object lets ?? replace a null string with string.Empty, so every
                    // parameter is sent with a value.
                    this.cmd.Parameters.Add(new SqlParameter("@name", (object)groupName ?? string.Empty));
                    this.cmd.Parameters.Add(new SqlParameter("@groupType", (object)groupType ?? string.Empty));
                    this.cmd.Parameters.Add(new SqlParameter("@uniqueName", (object)uniqueName ?? string.Empty));
                    this.cmd.Parameters.Add(new SqlParameter("@container", (object)container ?? string.Empty));
                    this.cmd.Parameters.Add(new SqlParameter("@pageId", pageId));
                    this.cmd.Parameters.Add(new SqlParameter("@projectId", projectId));
                    this.cmd.CommandType = CommandType.Text;
                    this.cmd.ExecuteNonQuery();

                    // select @@identity returns the last identity value produced on this
                    // connection, so it must run directly after the insert above. groupId then
                    // links every member row to the new group.
                    this.cmd.CommandText = "select @@identity";
                    Int32 groupId = Convert.ToInt32(this.cmd.ExecuteScalar());

                    // Each member insert clears and rebuilds the parameters, because the group
                    // insert's six parameters are still on cmd.
                    for (int i = 0; i < entities.Count; i++)
                    {
                        this.cmd.Parameters.Clear();
                        this.cmd.CommandText =
                            "insert into LogicalGroupMember(Handle,logicalgroup_id,page_id,project_id) values (@handle, @groupId, @pageId, @projectId)";
                        this.cmd.Parameters.Add(new SqlParameter("@handle", (object)entities[i] ?? string.Empty));
                        this.cmd.Parameters.Add(new SqlParameter("@groupId", groupId));
                        this.cmd.Parameters.Add(new SqlParameter("@pageId", pageId));
                        this.cmd.Parameters.Add(new SqlParameter("@projectId", projectId));
                        this.cmd.CommandType = CommandType.Text;
                        this.cmd.ExecuteNonQuery();
                    }
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
        }

        /// <summary>
        /// Forwards to the overload above with this instance's m_projectId; ErrorLog.OutDB is
        /// called here and again by that overload.
        /// </summary>
        public void CreateLogicalGroup(string groupName, string container, string uniqueName
            , string groupType, List<string> entities, Int32 pageId)
        {
            ErrorLog.OutDB("CreateLogicalGroup", string.Empty, true);
            this.CreateLogicalGroup(groupName, container, uniqueName, groupType, entities, pageId,
                                    this.m_projectId);
        }
        /// <summary>
        /// Deletes the LogicalGroup rows matching the unique name and page; this statement touches
        /// no LogicalGroupMember rows.
        /// </summary>
        public void DropLogicalGroup(string uniqueName, Int32 pageId)
        {
            ErrorLog.OutDB("DropLogicalGroup", string.Empty, true);
            bool congRetry = false;
            do
            {
                try
                {

                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    this.cmd.Parameters.Clear();
                    this.cmd.CommandText = "delete from LogicalGroup where UniqueName = @uniqueName and page_id = @pageId";
                    this.cmd.Parameters.Add(new SqlParameter("@uniqueName", (object)uniqueName ?? string.Empty));
                    this.cmd.Parameters.Add(new SqlParameter("@pageId", pageId));
                    this.cmd.CommandType = CommandType.Text;
                    this.cmd.ExecuteNonQuery();
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
        }

        /// <summary>
        /// Removes each listed handle from the group found by unique name and page, one DELETE per
        /// handle; a handle not in the group deletes nothing. A null list returns before any
        /// database work.
        /// </summary>
        public void DropEntitiesInLogicalGroup(string uniqueName, Int32 pageId, List<string> entities)
        {
            ErrorLog.OutDB("DropEntitiesInLogicalGroup", string.Empty, true);
            if (null == entities)
                return;
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    for (int i = 0; i < entities.Count; i++)
                    {
                        this.cmd.Parameters.Clear();
                        // The subquery resolves the group id inside each statement, so no separate
                        // lookup is made; when no group matches, the comparison finds no id and no
                        // rows are removed.
                        this.cmd.CommandText = "delete from LogicalGroupMember where handle = @handle and logicalgroup_id =\r\n                                                          (select id from LogicalGroup where UniqueName = @uniqueName and page_id = @pageId)";
                        this.cmd.Parameters.Add(new SqlParameter("@handle", (object)entities[i] ?? string.Empty));
                        this.cmd.Parameters.Add(new SqlParameter("@uniqueName", (object)uniqueName ?? string.Empty));
                        this.cmd.Parameters.Add(new SqlParameter("@pageId", pageId));
                        this.cmd.CommandType = CommandType.Text;
                        this.cmd.ExecuteNonQuery();
                    }
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
        }

        /// <summary>
        /// Adds member rows for each handle to an existing group found by unique name and page,
        /// using this instance's m_projectId for the member rows.
        /// </summary>
        public void AppendEntitiesToLogicalGroup(string uniqueName, Int32 pageId, List<string> entities)
        {
            ErrorLog.OutDB("AppendEntitiesToLogicalGroup", string.Empty, true);
            if (null == entities)
                return;
            bool congRetry = false;
            do
            {
                try
                {
                    if (congRetry || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    this.cmd.Parameters.Clear();
                    this.cmd.CommandType = CommandType.Text;
                    this.cmd.CommandText = "select id from LogicalGroup where uniqueName = @uniqueName and page_id = @pageId";
                    this.cmd.Parameters.Add(new SqlParameter("@uniqueName", (object)uniqueName ?? string.Empty));
                    this.cmd.Parameters.Add(new SqlParameter("@pageId", pageId));
                    object rtn = this.cmd.ExecuteScalar();
                    // ExecuteScalar returns null when no group matches. break then leaves the do
                    // loop, so nothing is inserted and no error is raised.
                    if (null == rtn)
                    {
                        break;
                    }
                    Int32 groupId = Convert.ToInt32(rtn);

                    // No lookup of existing members is made here, so each handle in the list gets
                    // a new row.
                    for (int i = 0; i < entities.Count; i++)
                    {
                        this.cmd.Parameters.Clear();
                        this.cmd.CommandText =
                            "insert into LogicalGroupMember(Handle,logicalgroup_id,page_id,project_id) values (@handle, @groupId, @pageId, @projectId)";
                        this.cmd.Parameters.Add(new SqlParameter("@handle", (object)entities[i] ?? string.Empty));
                        this.cmd.Parameters.Add(new SqlParameter("@groupId", groupId));
                        this.cmd.Parameters.Add(new SqlParameter("@pageId", pageId));
                        this.cmd.Parameters.Add(new SqlParameter("@projectId", this.m_projectId));
                        this.cmd.CommandType = CommandType.Text;
                        this.cmd.ExecuteNonQuery();
                    }
                    congRetry = false;
                }
                catch (SqlException ex)
                {
                    if (CheckConn(ex)) congRetry = true;
                }
            } while (congRetry);
        }

        /// <summary>
        /// Sets the uuid of one device through the UpdateUUIDDevice stored procedure and returns
        /// true. On a SqlException it passes the exception to ErrorLog.ShowError and returns false.
        /// Unlike the other methods it neither opens the connection nor retries, so the connection
        /// must already be open.
        /// </summary>
        public bool setUUIDDevice(Guid uuid, int deviceID)
        {
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "UpdateUUIDDevice";

                cmd.Parameters.Add(new SqlParameter("@deviceid", deviceID));
                // Guid.ToString() without a format argument gives the 36-character form with
                // hyphens.
                cmd.Parameters.Add(new SqlParameter("@uuid", uuid.ToString()));

                // cmd keeps StoredProcedure after this call, which is why the other methods set
                // CommandType to Text before running their own text.
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.ExecuteNonQuery();
                return true;

            }
            catch (SqlException ex)
            {
                ErrorLog.ShowError(ex, 2);
                return false;
            }
        }
        #endregion

        #endregion


    }

}
