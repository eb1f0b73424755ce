/*
 * Copies one project's data into a new project in the database. SaveAs runs the CopyProject stored
 * procedure on the OleDb command that InitConnect builds, and keeps the returned id in
 * newprojectid. The private Convert routines share that command and its adapter. Each one reads
 * one table's rows for oldprojectid, inserts copies under newprojectid with foreign keys remapped,
 * and records old-to-new id pairs in m_htType_Hash. A routine that looks up a type must therefore
 * run after the routine that records that type, and UpdateBoxCP needs the SymbolCP pairs.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.Xml;
using System.Collections;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Keeps this type hidden from COM clients even when the assembly as a whole is exposed to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SaveAsProject
    {
        /// <summary>
        /// Picks the SQL dialect in every routine. True builds statements that leave the id column
        /// to the database and bracket reserved column names. False builds statements that take id
        /// from a SEQ_&lt;table&gt;.NEXTVAL sequence and dates through to_date. InitConnect also
        /// creates its connection only when this is true.
        /// </summary>
        private bool m_bIsSQLServer;
        /// <summary>
        /// Source project id, set by SaveAs. Every Convert routine selects only the rows whose
        /// project_id equals it.
        /// </summary>
        private int oldprojectid;
        /// <summary>
        /// Target project id read from the CopyProject result, and written as project_id by every
        /// insert in the Convert routines. It keeps its last value, so on a fresh instance it is 0
        /// until a SaveAs call stores a result.
        /// </summary>
        private int newprojectid;
        /// <summary>
        /// Two-level map. The outer key is a type name such as "Page" or "SymbolCP", and the value
        /// is a Hashtable from old int id to new int id. AddRefID fills it and GetNewIDByOldID
        /// reads it. Nothing in this class clears it, so the pairs last for the instance's
        /// lifetime, and adding the same old id twice under one type throws.
        /// </summary>
        Hashtable m_htType_Hash = new Hashtable();
        /// <summary>
        /// Only records the dialect; no connection, command or adapter exists until InitConnect is
        /// called.
        /// </summary>
        public SaveAsProject(bool bIsSQLServer)
        {
            this.m_bIsSQLServer = bIsSQLServer;
        }
        /// <summary>
        /// Shared connection behind ICmd and Ida. OpenConnection and CloseConnection change its
        /// state, and all statements in this class run over it.
        /// </summary>
        private IDbConnection _Conn;
        /// <summary>
        /// Single command object reused for every statement in the class. Each step overwrites
        /// CommandText before it reads or writes, so the text left over from one step never carries
        /// into the next.
        /// </summary>
        private IDbCommand ICmd;
        /// <summary>
        /// Adapter built over ICmd, so Fill runs whatever ICmd.CommandText holds at that moment.
        /// That is why every routine assigns its SELECT text just before Fill and only afterwards
        /// replaces it with inserts.
        /// </summary>
        private IDataAdapter Ida;
        /// <summary>
        /// Builds the OLE DB connection, a command bound to it, and an adapter around that command,
        /// without opening the connection. For an instance made with the SQL Server flag false,
        /// none of the three fields is assigned here.
        /// </summary>
        public void InitConnect(string username, string password, string servername,
            string dbname, bool bIntegratedSecurity)
        {
            // Only the SQL Server dialect is handled. Both branches use the SQLOLEDB provider and
            // differ only in how the login is supplied.
            if (m_bIsSQLServer)
            {
                if (bIntegratedSecurity)
                {
                    // Integrated Security = SSPI logs on with the Windows identity of the running
                    // process, so username and password play no part on this path.
                    _Conn = new OleDbConnection("Provider=SQLOLEDB;Data Source=" + servername +
                    ";Integrated Security = SSPI;Initial Catalog=" + dbname);
                    // The command starts with no text. The adapter wraps this same object, so the
                    // two share one connection and one CommandText.
                    ICmd = new OleDbCommand(null, (OleDbConnection)_Conn);
                    Ida = new OleDbDataAdapter((OleDbCommand)ICmd);
                }
                else
                {
                    // SQL Server authentication: the user id and password are concatenated into
                    // the connection string exactly as passed.
                    _Conn = new OleDbConnection("Provider=SQLOLEDB;Data Source=" + servername + ";user id=" + username + ";password=" +
                       password + ";Initial Catalog=" + dbname);
                    ICmd = new OleDbCommand(null, (OleDbConnection)_Conn);
                    Ida = new OleDbDataAdapter((OleDbCommand)ICmd);
                }
            }
        }
        /// <summary>
        /// Opens the shared connection. It returns true only when this call opened it; an already
        /// open connection gives false without any error, so false here does not by itself mean the
        /// connection is unusable.
        /// </summary>
        public bool OpenConnection()
        {
            try
            {
                if (_Conn.State != System.Data.ConnectionState.Open)
                    _Conn.Open();
                else
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including an unassigned connection, is passed to ErrorLog.ShowError
                // and reported as false.
                ErrorLog.ShowError(ex, 0);
                return false;
            }
        }
        /// <summary>
        /// Mirror of OpenConnection. It returns true only when this call closed a connection in any
        /// state other than Closed (Open, Connecting, Executing, Fetching or Broken); an already
        /// closed connection gives false.
        /// </summary>
        public bool CloseConnection()
        {
            try
            {
                if (_Conn.State != System.Data.ConnectionState.Closed)
                    _Conn.Close();
                else
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                // After logging, Close is tried once more inside the handler. An exception thrown
                // by that second Close is not caught and leaves this method.
                _Conn.Close();
                return false;
            }
        }
        /// <summary>
        /// Save project as.
        /// </summary>
        /// <param name="OldId">old project id.</param>
        /// <param name="NewProjectName">new project name</param>
        /// <param name="newprjpath">new project path</param>
        /// <param name="isRaceWay">Is RaceWay version.</param>
        /// <param name="isPanduitWire">Is PanduitWire</param>
        /// <param name="callback_func">process callback method</param>
        /// <returns>new project id</returns>
        public int SaveAs(int OldId, string NewProjectName, string newprjpath,
            bool isRaceWay, bool isPanduitWire, Dgt3 callback_func)
        {
            // The stored procedure takes the two options as integers, so each boolean becomes 1 or
            // 0 first: isRaceWay true gives @israceway=1, false gives 0.
            int nIsRaceWay = 0;
            int nIsPanduitWire = 0;
            if (isRaceWay)
                nIsRaceWay = 1;
            else
                nIsRaceWay = 0;
            if (isPanduitWire)
                nIsPanduitWire = 1;
            else
                nIsPanduitWire = 0;
            try
            {
                // Stored before the dialect check, so the Convert routines see the source id even
                // when no copy statement runs.
                this.oldprojectid = OldId;
                if (this.m_bIsSQLServer)
                {
                    // Both text arguments go in as N'...' Unicode literals with every single quote
                    // doubled, so a name a'b becomes N'a''b'. A null name formats as empty, giving
                    // N''. A null path throws NullReferenceException at IndexOf, which the catch
                    // below logs. With OldId 7 and both flags false, the text ends with
                    // @srcProject_id=7 ... @israceway=0,@panduitwire=0.
                    ICmd.CommandText = String.Format("EXECUTE CopyProject @srcProject_id={0}, @destProject_name=N'{1}', @destProject_path=N'{2}',@israceway={3},@panduitwire={4}",
                        OldId, NewProjectName == null ? null : NewProjectName.Replace("'", "''"), newprjpath.IndexOf("'") > -1 ? newprjpath.Replace("'", "''") : newprjpath, nIsRaceWay, nIsPanduitWire);
                    // Copying a whole project can outlast the default wait, so the limit is raised
                    // to 300 seconds for this one call. It is set back to 30 afterwards because
                    // the same command object runs every later statement.
                    ICmd.CommandTimeout = 300;
                    // ExecuteScalar gives the first column of the first row the procedure returns,
                    // and that value is taken as the new project id. A null result converts to 0,
                    // while a DBNull result makes Convert.ToInt32 throw and lands in the catch.
                    this.newprojectid = Convert.ToInt32(ICmd.ExecuteScalar());
                    ICmd.CommandTimeout = 30;
                }
                // For the other dialect no statement runs, and the value already stored in
                // newprojectid is returned.
                return this.newprojectid;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and newprojectid is returned as it stands: 0 on a
                // fresh instance, otherwise the result of the last call that stored one.
                ErrorLog.ShowError(ex, 0);
                return this.newprojectid;
            }
        }
        /// <summary>
        /// Copies BlkInfo rows for the new project and records pairs under "BlkInfo", which
        /// ConvertSymbol uses to remap blkinfo_id. The insert is built only in the SQL Server
        /// branch.
        /// </summary>
        private void ConvertBlkInfo()
        {
            //// Convert BlkInfo
            try
            {
                int nId = 0;
                string blkdesc = "";
                string blkSymXML = "";
                DataSet ds = new DataSet();
                // The adapter runs ICmd's current text, so the SELECT is assigned right before
                // Fill. The rows land in ds.Tables[0], and the loop below can then reuse ICmd for
                // inserts without touching the filled rows.
                ICmd.CommandText = "SELECT * from BlkInfo where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (this.m_bIsSQLServer)
                    {
                        // Quotes are doubled only when present, which gives the same text as
                        // EscapeQuotes; a DBNull column becomes an empty string through ToString.
                        if (dr["blkdesc"].ToString().IndexOf("'") > -1)
                        {
                            blkdesc = dr["blkdesc"].ToString().Replace("'", "''");
                        }
                        else
                        {
                            blkdesc = dr["blkdesc"].ToString();
                        }
                        if (dr["blksymxml"].ToString().IndexOf("'") > -1)
                        {
                            blkSymXML = dr["blksymxml"].ToString().Replace("'", "''");
                        }
                        else
                        {
                            blkSymXML = dr["blksymxml"].ToString();
                        }
                        // drawingfile_id is copied unchanged rather than remapped, and becomes SQL
                        // null when the source is DBNull. date_modify goes in as the quoted text
                        // form of the stored value.
                        ICmd.CommandText = "INSERT INTO BlkInfo(blkname,blkdesc,type,blkSymXML,date_modify,drawingfile_id,project_id) VALUES(N'" + EscapeQuotes(dr["blkname"])
                            + "',N'" + blkdesc + "',N'"
                            + EscapeQuotes(dr["type"]) + "',N'" + blkSymXML + "','"
                            + EscapeQuotes(dr["date_modify"]) + "',"
                            + (dr["drawingfile_id"] != DBNull.Value ? dr["drawingfile_id"] : "null") + ","
                            + newprojectid + ")";
                        ICmd.ExecuteNonQuery();
                    }

                    // Keeps the shared command in plain-text mode for the id lookup that follows.
                    ICmd.CommandType = System.Data.CommandType.Text;
                    // The value Utility.GetMaxId returns for the id column is taken as the id of
                    // the row just inserted. For example, old row 15 with a returned 240 records
                    // 15→240 under "BlkInfo".
                    nId = Utility.GetMaxId(true, ICmd, "BlkInfo", "id");
                    AddRefID("BlkInfo", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop. Rows already copied and their recorded pairs
                // remain, the rest of the table is skipped, and the error goes to
                // ErrorLog.ShowError with this routine's code. Every routine here handles errors
                // the same way.
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_007");
            }
        }
        /// <summary>
        /// Copies DevInfo rows and records pairs under "DevInfo", which ConvertDevice reads for
        /// devinfo_id. file_id is copied as is, and DBNull becomes null.
        /// </summary>
        private void ConvertDevInfo()
        {
            //// Convert DevInfo
            try
            {
                int nId = 0;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from DevInfo where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (this.m_bIsSQLServer)
                    {
                        // An empty date_modify, which includes DBNull because its text is empty,
                        // is written as SQL null; any other value goes in as quoted text.
                        ICmd.CommandText = "INSERT INTO DevInfo(devFamily,devDesc,devFamilyXML,devSymName,date_modify,file_id,project_id) VALUES(N'" + EscapeQuotes(dr["devfamily"]) + "',N'"
                            + dr["devdesc"].ToString().Replace("'", "''") + "',N'" + dr["devfamilyxml"].ToString().Replace("'", "''") + "','"
                            + EscapeQuotes(dr["devsymname"]) + "',"
                            + (dr["date_modify"].ToString() == "" ? "null" : "'" + EscapeQuotes(dr["date_modify"]) + "'") + ","
                            + (dr["file_id"] != DBNull.Value ? dr["file_id"] : "null") + ","
                            + newprojectid + ")";
                        ICmd.ExecuteNonQuery();
                    }

                    ICmd.CommandType = System.Data.CommandType.Text;
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "DevInfo", "id");
                    AddRefID("DevInfo", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_008");
            }
        }
        /// <summary>
        /// Removes Branch rows whose connection points have no matching SymbolCP row. It reads the
        /// source project's branches and checks each cp1_id and cp2_id against SymbolCP by id
        /// alone.
        /// </summary>
        private void ClearBranch()
        {
            //// Convert Branch
            try
            {
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT id,cp1_id,cp2_id from Branch where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // ExecuteScalar returns null when the SELECT finds no row, and that null is
                    // the test for a missing connection point.
                    ICmd.CommandText = "select id from SymbolCP where id=" + dr["cp1_id"].ToString();
                    if (ICmd.ExecuteScalar() == null)
                    {
                        // The delete matches on cp1_id alone, so every Branch row holding that id
                        // is removed, not only the row in hand.
                        ICmd.CommandText = "delete from branch where cp1_id=" + dr["cp1_id"].ToString();
                        ICmd.ExecuteNonQuery();
                    }
                    // A cp2_id of -1 stands for no second point and is not checked against
                    // SymbolCP.
                    if (dr["cp2_id"].ToString() != "-1")
                    {
                        ICmd.CommandText = "select id from SymbolCP where id=" + dr["cp2_id"].ToString();
                        if (ICmd.ExecuteScalar() == null)
                        {
                            ICmd.CommandText = "delete from branch where cp2_id=" + dr["cp2_id"].ToString();
                            ICmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Backup_010");
            }
        }
        /// <summary>
        /// Copies Branch rows, remapping cp1_id and cp2_id through the "SymbolCP" pairs and
        /// potential_id through "Potential", then records "Branch" pairs for ConvertLogicalline. It
        /// must run after ConvertSymbolCP and ConvertPotential.
        /// </summary>
        private void ConvertBranch()
        {
            //// Convert Branch
            try
            {
                int nId = 0;
                int newpotentialid = -1;
                int newcp1id = -1;
                int newcp2id = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Branch where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("cp1_id"))
                    {
                        newcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp1_id"]));
                    }
                    if (!dr.IsNull("cp2_id"))
                    {
                        newcp2id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp2_id"]));
                    }
                    // The -1 marker for no second point is kept as -1 instead of being translated.
                    // For example, cp1_id 31 with pair 31→412 and cp2_id -1 writes 412 and -1.
                    if (dr["cp2_id"].ToString() == "-1")
                    {
                        newcp2id = -1;
                    }
                    if (!dr.IsNull("potential_id"))
                    {
                        newpotentialid = GetNewIDByOldID("Potential", Convert.ToInt32(dr["potential_id"]));
                    }
                    // For non-SQL Server the id comes from SEQ_Branch and every remapped id is
                    // written as a number, so an unmapped value appears as -1. The SQL Server text
                    // leaves id to the database and turns an unmapped potential or cp1 into null.
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into Branch(id,group_index,potential_id,cp1_id,cp2_id,isforce,project_id) values("
                            + "SEQ_Branch.NEXTVAL,"
                            + (dr["group_index"] == DBNull.Value ? "null" : dr["group_index"]) + ","
                            + (newpotentialid) + ","
                            + newcp1id + ","
                            + newcp2id + ","
                            + dr["isforce"].ToString() + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into Branch(group_index,potential_id,cp1_id,cp2_id,isforce,project_id) values("
                            + (dr["group_index"] == DBNull.Value ? "null" : dr["group_index"]) + ","
                            + (newpotentialid == -1 ? "null" : newpotentialid.ToString()) + ","
                            + (newcp1id == -1 ? "null" : newcp1id.ToString()) + ","
                            + (newcp2id) + ","
                            + dr["isforce"].ToString() + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    // The recorded pairs let ConvertLogicalline translate its branch_id column.
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "Branch", "id");
                    AddRefID("Branch", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_009");
            }
        }
        /// <summary>
        /// Copies Installation rows and records pairs under "Installation". Location, Page, Field,
        /// ParentDevice, PartNumberData and WireNoText use that key to remap installation_id.
        /// </summary>
        private void ConvertInstallation()
        {
            //// Convert Installation
            try
            {
                int nId = 0;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from installation where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into installation(id,name,project_id) values("
                            + "SEQ_Installation.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into installation(name,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    // The table name passed to GetMaxId is lower case, but the pair key is
                    // "Installation". Hashtable string keys are case-sensitive, so every lookup
                    // must use this exact spelling.
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "installation", "id");
                    AddRefID("Installation", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_010");
            }
        }
        /// <summary>
        /// Copies DrawingSet rows with serialno kept as is, recording pairs under "DrawingSet".
        /// ConvertPage reads those pairs to remap its document_id column.
        /// </summary>
        private void ConvertDrawingSet()
        {
            //// Convert DrawingSet
            try
            {
                int nId = 0;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from DrawingSet where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into DrawingSet(id,name,serialno,project_id) values("
                            + "SEQ_DrawingSet.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (dr["serialno"] == DBNull.Value ? "null" : dr["serialno"]) + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into DrawingSet(name,serialno,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (dr["serialno"] == DBNull.Value ? "null" : dr["serialno"]) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "DrawingSet", "id");
                    AddRefID("DrawingSet", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_011");
            }
        }
        /// <summary>
        /// Copies Location rows with installation_id remapped through the "Installation" pairs, so
        /// ConvertInstallation must run first. It records "Location" pairs for the routines that
        /// follow.
        /// </summary>
        private void ConvertLocation()
        {
            //// Convert Location
            try
            {
                int nId = 0;
                int nNewInstallationId = -1;

                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Location where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("installation_id"))
                    {
                        nNewInstallationId = GetNewIDByOldID("Installation", Convert.ToInt32(dr["installation_id"]));
                    }
                    // In this text an unmapped installation id goes in as -1, while the SQL Server
                    // text below writes null for it.
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into Location(id,name,installation_id,project_id) values("
                            + "SEQ_Location.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + nNewInstallationId + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into Location(name,installation_id,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (nNewInstallationId == -1 ? "null" : nNewInstallationId.ToString()) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "Location", "id");
                    AddRefID("Location", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_012");
            }
        }
        /// <summary>
        /// Copies PageFormat rows with their settings text, doubling quotes only where they appear,
        /// and records "PageFormat" pairs for ConvertPage.
        /// </summary>
        private void ConvertPageFormat()
        {
            //// Convert PageFormat
            try
            {
                int nId = 0;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from PageFormat where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into PageFormat(name,settings,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',N'"
                            + (dr["settings"].ToString().IndexOf("'") > -1 ? dr["settings"].ToString().Replace("'", "''") : dr["settings"].ToString()) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "PageFormat", "id");
                    AddRefID("PageFormat", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_013");
            }
        }
        /// <summary>
        /// Copies Page rows and records "Page" pairs, which most later routines need. It remaps
        /// installation, location, document (through "DrawingSet") and page format ids. It also
        /// writes restore.xml, listing old id, new id and source project for each copied page.
        /// </summary>
        private void ConvertPage()
        {
            //// Convert Page One By One
            try
            {
                XmlDocument doc = new XmlDocument();
                int newinstallationid = -1;
                int newlocationid = -1;
                int newdocumentid = -1;
                int newpageformatid = -1;
                int newdrawingset = -1;
                // Builds <Objects><object name="Page"/></Objects>. Each copied page then adds an
                // <id oldid=.. newid=.. originid=../> element under the object element.
                doc.LoadXml("<Objects/>");
                XmlNode objectsnode = doc.DocumentElement;
                XmlElement objectnode = doc.CreateElement("object");
                objectsnode.AppendChild(objectnode);
                XmlNode typename = doc.CreateNode(XmlNodeType.Attribute, "name", null);
                typename.Value = "Page";
                objectnode.Attributes.SetNamedItem(typename);

                int nId = 0;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Page where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Each reference is translated only when its column is non-null.
                    // GetNewIDByOldID returns -1 when no pair was recorded for that old id.
                    if (!dr.IsNull("installation_id"))
                    {
                        newinstallationid = GetNewIDByOldID("Installation", Convert.ToInt32(dr["installation_id"]));
                    }
                    if (!dr.IsNull("location_id"))
                    {
                        newlocationid = GetNewIDByOldID("Location", Convert.ToInt32(dr["location_id"]));
                    }
                    if (!dr.IsNull("document_id"))
                    {
                        newdocumentid = GetNewIDByOldID("DrawingSet", Convert.ToInt32(dr["document_id"]));
                    }
                    if (!dr.IsNull("pageformat_id"))
                    {
                        newpageformatid = GetNewIDByOldID("PageFormat", Convert.ToInt32(dr["pageformat_id"]));
                    }

                    // Dates go through to_date. The invariant "G" format renders month/day/year
                    // with 24-hour time, which matches the 'MM/DD/YYYY HH24:MI:SS' mask. A DBNull
                    // date makes Convert.ToDateTime throw, which ends the loop.
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into Page(id,name,installation_id,location_id,document_id,pagemode,filename,date_created,pageformat_id,titleblock,scale,username,state,date_modify,drawingfile_id,project_id) values("
                            + "SEQ_Page.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + newinstallationid + ","
                            + newlocationid + ","
                            + newdocumentid + ",N'"
                            + EscapeQuotes(dr["pagemode"]) + "','"
                            + EscapeQuotes(dr["filename"]) + "',"
                            + "to_date('" + Convert.ToDateTime(dr["date_created"]).ToString("G",
                 System.Globalization.DateTimeFormatInfo.InvariantInfo) + "','MM/DD/YYYY HH24:MI:SS'),"
                            + newpageformatid + ",'"
                            + EscapeQuotes(dr["titleblock"]) + "',"
                            + dr["scale"] + ",N'"
                            + EscapeQuotes(dr["username"]) + "','"
                            + EscapeQuotes(dr["state"]) + "',"
                            + "to_date('" + Convert.ToDateTime(dr["date_modify"]).ToString("G",
                 System.Globalization.DateTimeFormatInfo.InvariantInfo) + "','MM/DD/YYYY HH24:MI:SS'),"
                            + (newdrawingset == -1 ? "null" : newdrawingset.ToString()) + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        // Here the dates go in as quoted text of the stored values, and -1 ids
                        // become null. scale is written unquoted in both dialects.
                        ICmd.CommandText = "insert into Page(name,installation_id,location_id,document_id,pagemode,filename,date_created,pageformat_id,titleblock,scale,username,state,date_modify,drawingfile_id,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (newinstallationid == -1 ? "null" : newinstallationid.ToString()) + ","
                            + (newlocationid == -1 ? "null" : newlocationid.ToString()) + ","
                            + (newdocumentid == -1 ? "null" : newdocumentid.ToString()) + ",N'"
                            + EscapeQuotes(dr["pagemode"]) + "',N'"
                            + EscapeQuotes(dr["filename"]) + "','"
                            + EscapeQuotes(dr["date_created"]) + "',"
                            + (newpageformatid == -1 ? "null" : newpageformatid.ToString()) + ",N'"
                            + EscapeQuotes(dr["titleblock"]) + "',"
                            + dr["scale"] + ",N'"
                            + EscapeQuotes(dr["username"]) + "','"
                            + EscapeQuotes(dr["state"]) + "','"
                            + EscapeQuotes(dr["date_modify"]) + "',"
                            + (newdrawingset == -1 ? "null" : newdrawingset.ToString()) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    // The same nId feeds both the "Page" pair and the newid attribute below, so
                    // the file and the map record the same mapping for each page.
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "Page", "id");
                    AddRefID("Page", Convert.ToInt32(dr["id"]), nId);
                    XmlElement newnode = doc.CreateElement("id");
                    objectnode.AppendChild(newnode);
                    XmlNode oldid = doc.CreateNode(XmlNodeType.Attribute, "oldid", null);
                    oldid.Value = dr["id"].ToString();
                    newnode.Attributes.SetNamedItem(oldid);
                    XmlNode newid = doc.CreateNode(XmlNodeType.Attribute, "newid", null);
                    newid.Value = nId.ToString();
                    newnode.Attributes.SetNamedItem(newid);
                    // originid is the row's own project_id, which is the source project id, since
                    // the SELECT filtered on it.
                    XmlNode originid = doc.CreateNode(XmlNodeType.Attribute, "originid", null);
                    originid.Value = dr["project_id"].ToString();
                    newnode.Attributes.SetNamedItem(originid);
                }
                // The file is written once, after the loop, into the folder given by
                // DBDevice.CurrentUserPath, replacing any earlier restore.xml there. If the loop
                // throws, the file is not written.
                doc.Save(DBDevice.CurrentUserPath + "\\restore.xml");
                doc = null;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_014");
            }
        }
        /// <summary>
        /// Copies Field rows and records "Field" pairs for ConvertSymbol. It remaps page, parent
        /// field, installation and location ids, and copies coordinates as is, with DBNull written
        /// as null.
        /// </summary>
        private void ConvertField()
        {
            //// Convert Field 
            try
            {
                int nId = 0;
                int newinstallationid = -1;
                int newlocationid = -1;
                int newpageid = -1;
                int newparentpageid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Field where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("installation_id"))
                    {
                        newinstallationid = GetNewIDByOldID("Installation", Convert.ToInt32(dr["installation_id"]));
                    }
                    if (!dr.IsNull("location_id"))
                    {
                        newlocationid = GetNewIDByOldID("Location", Convert.ToInt32(dr["location_id"]));
                    }
                    if (!dr.IsNull("page_id"))
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }
                    // Parent fields are looked up among the pairs this same loop records, so a
                    // parent is found only if its row came earlier in the result set; otherwise
                    // parent_field_id becomes null. For example, parent 5 read before child 9,
                    // with pair 5→70, gives the child parent_field_id 70.
                    if (!dr.IsNull("parent_field_id"))
                    {
                        newparentpageid = GetNewIDByOldID("Field", Convert.ToInt32(dr["parent_field_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into Field(id,name,x1,y1,x2,y2,page_id,parent_field_id,installation_id,location_id,handle,texthandle,project_id) values("
                            + "SEQ_Field.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (dr["x1"] == DBNull.Value ? "null" : dr["x1"]) + ","
                            + (dr["y1"] == DBNull.Value ? "null" : dr["y1"]) + ","
                            + (dr["x2"] == DBNull.Value ? "null" : dr["x2"]) + ","
                            + (dr["y2"] == DBNull.Value ? "null" : dr["y2"]) + ","
                            + (newpageid == -1 ? "null" : newpageid.ToString()) + ","
                            + (newparentpageid == -1 ? "null" : newparentpageid.ToString()) + ","
                            + (newinstallationid == -1 ? "null" : newinstallationid.ToString()) + ","
                            + (newlocationid == -1 ? "null" : newlocationid.ToString()) + ",'"
                            + EscapeQuotes(dr["handle"]) + "','"
                            + EscapeQuotes(dr["texthandle"]) + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into Field(name,x1,y1,x2,y2,page_id,parent_field_id,installation_id,location_id,handle,texthandle,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (dr["x1"] == DBNull.Value ? "null" : dr["x1"]) + ","
                            + (dr["y1"] == DBNull.Value ? "null" : dr["y1"]) + ","
                            + (dr["x2"] == DBNull.Value ? "null" : dr["x2"]) + ","
                            + (dr["y2"] == DBNull.Value ? "null" : dr["y2"]) + ","
                            + (newpageid == -1 ? "null" : newpageid.ToString()) + ","
                            + (newparentpageid == -1 ? "null" : newparentpageid.ToString()) + ","
                            + (newinstallationid == -1 ? "null" : newinstallationid.ToString()) + ","
                            + (newlocationid == -1 ? "null" : newlocationid.ToString()) + ",'"
                            + EscapeQuotes(dr["handle"]) + "','"
                            + EscapeQuotes(dr["texthandle"]) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "Field", "id");
                    AddRefID("Field", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_015");
            }
        }
        /// <summary>
        /// Copies ParentDevice rows, remapping installation and location. It records "ParentDevice"
        /// pairs, which ConvertDevice, ConvertParentDeviceAttribute, ConvertCrossRefSymbol and
        /// ConvertPageLink read.
        /// </summary>
        private void ConvertParentDevice()
        {
            //// Convert ParentDevice
            try
            {
                int nId = 0;
                int nNewInstallationId = -1;
                int nNewLocationId = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from ParentDevice where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("installation_id"))
                    {
                        nNewInstallationId = GetNewIDByOldID("Installation", Convert.ToInt32(dr["installation_id"]));
                    }
                    if (!dr.IsNull("location_id"))
                    {
                        nNewLocationId = GetNewIDByOldID("Location", Convert.ToInt32(dr["location_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        // ismanual is inserted unquoted from its text form, and unmapped
                        // installation or location ids go in as -1 in this text.
                        ICmd.CommandText = "insert into ParentDevice(id,name,ismanual,installation_id,location_id,project_id) values("
                            + "SEQ_ParentDevice.NEXTVAL,N'"
                            + dr["name"].ToString().Replace("'", "''") + "',"
                            + dr["ismanual"].ToString() + ","
                            + (nNewInstallationId) + ","
                            + (nNewLocationId) + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into ParentDevice(name,ismanual,installation_id,location_id,project_id) values(N'"
                            + dr["name"].ToString().Replace("'", "''") + "',"
                            + dr["ismanual"].ToString() + ","
                            + (nNewInstallationId == -1 ? "null" : nNewInstallationId.ToString()) + ","
                            + (nNewLocationId == -1 ? "null" : nNewLocationId.ToString()) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "ParentDevice", "id");
                    AddRefID("ParentDevice", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_016");
            }
        }
        /// <summary>
        /// Copies Device rows and records "Device" pairs. devinfo_id maps through "DevInfo" and
        /// parent_device_id through "ParentDevice", so ConvertDevInfo and ConvertParentDevice must
        /// run first.
        /// </summary>
        private void ConvertDevice()
        {
            //// Convert Device
            try
            {
                int nId = 0;
                int newdevinfoid = -1;
                int newparentdeviceid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Device where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("devinfo_id"))
                    {
                        newdevinfoid = GetNewIDByOldID("DevInfo", Convert.ToInt32(dr["devinfo_id"]));
                    }
                    if (!dr.IsNull("parent_device_id"))
                    {
                        newparentdeviceid = GetNewIDByOldID("ParentDevice", Convert.ToInt32(dr["parent_device_id"]));
                    }
                    // A device is inserted and recorded only when its parent maps to a new
                    // ParentDevice id. Otherwise it gets no pair, and later lookups of that device
                    // return -1.
                    if (newparentdeviceid != -1)
                    {
                        if (!this.m_bIsSQLServer)
                        {
                            ICmd.CommandText = "insert into Device(id,name,parent_device_id,devicefamily,type,devinfo_id,serialno,tag,project_id) values("
                                + "SEQ_Device.NEXTVAL,'"
                                + EscapeQuotes(dr["name"]) + "',"
                                + newparentdeviceid + ",'"
                                + EscapeQuotes(dr["devicefamily"]) + "','"
                                + EscapeQuotes(dr["type"]) + "',"
                                + (newdevinfoid == -1 ? "null" : newdevinfoid.ToString()) + ","
                                + (dr["serialno"] == DBNull.Value ? "null" : dr["serialno"]) + ",'"
                                + EscapeQuotes(dr["tag"]) + "',"
                                + newprojectid + ")";
                        }
                        else
                        {
                            ICmd.CommandText = "insert into Device(name,parent_device_id,devicefamily,type,devinfo_id,serialno,tag,project_id) values('"
                                + EscapeQuotes(dr["name"]) + "',"
                                + (newparentdeviceid == -1 ? "null" : newparentdeviceid.ToString()) + ",'"
                                + EscapeQuotes(dr["devicefamily"]) + "','"
                                + EscapeQuotes(dr["type"]) + "',"
                                + (newdevinfoid == -1 ? "null" : newdevinfoid.ToString()) + ","
                                + (dr["serialno"] == DBNull.Value ? "null" : dr["serialno"]) + ",'"
                                + EscapeQuotes(dr["tag"]) + "',"
                                + newprojectid + ")";
                        }
                        ICmd.ExecuteNonQuery();

                        nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "Device", "id");
                        AddRefID("Device", Convert.ToInt32(dr["id"]), nId);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_017");
            }
        }
        /// <summary>
        /// Copies Device_Partnumber rows with device_id remapped through "Device", with null for
        /// -1. No pairs are recorded, since no routine here looks this table up.
        /// </summary>
        private void ConvertDevice_Partnumber()
        {
            //// Convert Device_Partnumber
            try
            {
                int newdeviceid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Device_Partnumber where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("device_id"))
                    {
                        newdeviceid = GetNewIDByOldID("Device", Convert.ToInt32(dr["device_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into Device_Partnumber(id,device_id,partnumber,quantity,mainpartnoflag,balloon,bomflag,project_id) values("
                            + "SEQ_Device_Partnumber.NEXTVAL,"
                            + (newdeviceid == -1 ? "null" : newdeviceid.ToString()) + ",N'"
                            + EscapeQuotes(dr["partnumber"]) + "',"
                            + (dr["quantity"] == DBNull.Value ? "null" : dr["quantity"]) + ","
                            + (dr["mainpartnoflag"] == DBNull.Value ? "null" : dr["mainpartnoflag"]) + ",'"
                            + EscapeQuotes(dr["balloon"]) + "','"
                            + EscapeQuotes(dr["bomflag"]) + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into Device_Partnumber(device_id,partnumber,quantity,mainpartnoflag,balloon,bomflag,project_id) values("
                            + (newdeviceid == -1 ? "null" : newdeviceid.ToString()) + ",N'"
                            + EscapeQuotes(dr["partnumber"]) + "',"
                            + (dr["quantity"] == DBNull.Value ? "null" : dr["quantity"]) + ","
                            + (dr["mainpartnoflag"] == DBNull.Value ? "null" : dr["mainpartnoflag"]) + ",'"
                            + EscapeQuotes(dr["balloon"]) + "','"
                            + EscapeQuotes(dr["bomflag"]) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_018");
            }
        }
        /// <summary>
        /// Copies ParentDeviceAttribute rows, remapping parentdevice_id through "ParentDevice"; an
        /// unmapped parent is written as null in both dialects.
        /// </summary>
        private void ConvertParentDeviceAttribute()
        {
            //// Convert ParentDeviceAttribute
            try
            {
                int newparentdeviceid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from ParentDeviceAttribute where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("parentdevice_id"))
                    {
                        newparentdeviceid = GetNewIDByOldID("ParentDevice", Convert.ToInt32(dr["parentdevice_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into ParentDeviceAttribute(id, name, parentdevice_id, value, lanno, project_id) values("
                            + "SEQ_ParentDeviceAttribute.NEXTVAL,'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (newparentdeviceid == -1 ? "null" : newparentdeviceid.ToString()) + ",'"
                            + EscapeQuotes(dr["value"]) + "','"
                            + EscapeQuotes(dr["lanno"]) + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into ParentDeviceAttribute(name, parentdevice_id, value, lanno, project_id) values('"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (newparentdeviceid == -1 ? "null" : newparentdeviceid.ToString()) + ",'"
                            + EscapeQuotes(dr["value"]) + "','"
                            + EscapeQuotes(dr["lanno"]) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Backup_019");
            }
        }
        /// <summary>
        /// Copies PartNumberData rows with installation_id and location_id remapped. Percent_Spare
        /// and Added_Spare are written as quoted text with quotes doubled.
        /// </summary>
        private void ConvertPartNumberData()
        {
            //// Convert PartNumberData
            try
            {
                int nNewInstallationId = -1;
                int nNewLocationId = -1;

                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from PartNumberData where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The -1 test compares the text form, and a source -1 is not looked up. These
                    // ids are written as raw numbers in both dialects, so an unmapped value stays
                    // -1 rather than null.
                    if (!dr.IsNull("installation_id") && dr["installation_id"].ToString() != "-1")
                    {
                        nNewInstallationId = GetNewIDByOldID("Installation", Convert.ToInt32(dr["installation_id"]));
                    }
                    if (!dr.IsNull("location_id") && dr["location_id"].ToString() != "-1")
                    {
                        nNewLocationId = GetNewIDByOldID("Location", Convert.ToInt32(dr["location_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into PartNumberData(id,partnumber,Percent_Spare,Added_Spare,balloon,installation_id,location_id,project_id) values("
                            + "SEQ_PartNumberData.NEXTVAL,N'"
                            + EscapeQuotes(dr["partnumber"]) + "','"
                            + (dr["Percent_Spare"].ToString().IndexOf("'") > -1 ? dr["Percent_Spare"].ToString().Replace("'", "''") : dr["Percent_Spare"].ToString()) + "','"
                            + (dr["Added_Spare"].ToString().IndexOf("'") > -1 ? dr["Added_Spare"].ToString().Replace("'", "''") : dr["Added_Spare"].ToString()) + "','"
                            + EscapeQuotes(dr["balloon"]) + "',"
                            + nNewInstallationId + ","
                            + nNewLocationId + ","
                            + this.newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into PartNumberData(partnumber,Percent_Spare,Added_Spare,balloon,installation_id,location_id,project_id) values(N'"
                           + EscapeQuotes(dr["partnumber"]) + "','"
                           + (dr["Percent_Spare"].ToString().IndexOf("'") > -1 ? dr["Percent_Spare"].ToString().Replace("'", "''") : dr["Percent_Spare"].ToString()) + "','"
                            + (dr["Added_Spare"].ToString().IndexOf("'") > -1 ? dr["Added_Spare"].ToString().Replace("'", "''") : dr["Added_Spare"].ToString()) + "','"
                           + EscapeQuotes(dr["balloon"]) + "',"
                           + nNewInstallationId + ","
                           + nNewLocationId + ","
                           + this.newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Backup_026");
            }
        }
        /// <summary>
        /// Gives each distinct potential of the source project a fresh id without copying any
        /// potential row. For each one it inserts a TempPotential row, takes that row's id, records
        /// the pair under "Potential" and deletes the row again. ConvertBranch and
        /// ConvertLogicalline read these pairs.
        /// </summary>
        private void ConvertPotential()
        {
            //// Convert Potential
            try
            {
                int nPotentialId = 0;
                DataSet ds = new DataSet();
                // UNION removes duplicates, so an id used by both LogicalLine and Branch appears
                // once. A repeat would make AddRefID throw on its second Add. All NULLs also
                // collapse into a single row.
                ICmd.CommandText = "SELECT potential_id from LogicalLine where project_id=" + this.oldprojectid
                    + " union "
                    + "SELECT potential_id from Branch where project_id=" + this.oldprojectid;
                Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // 0 is skipped and gets no pair; ConvertLogicalline writes a 0 potential
                    // through unchanged instead.
                    if (dr["potential_id"].ToString() == "0")
                        continue;
                    if (!dr.IsNull("potential_id"))
                    {
                        // The non-SQL Server text takes the id from SEQ_TempPotential; the SQL
                        // Server text leaves it to the database.
                        if (!m_bIsSQLServer)
                        {
                            ICmd.CommandText = "insert into TempPotential(id,project_id) values(SEQ_TempPotential.NEXTVAL," + this.newprojectid + ")";
                        }
                        else
                        {
                            ICmd.CommandText = "insert into TempPotential(project_id) values(" + this.newprojectid + ")";
                        }
                        ICmd.ExecuteNonQuery();
                        // For example, old potential 8 with GetMaxId returning 1503 records
                        // 8→1503. The temp row 1503 is then deleted, so only the id value survives
                        // in the map.
                        nPotentialId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "TempPotential", "id");
                        AddRefID("Potential", Convert.ToInt32(dr["potential_id"]), nPotentialId);
                        ICmd.CommandText = "Delete from TempPotential where id=" + nPotentialId.ToString();
                        ICmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_020");
            }
        }
        /// <summary>
        /// Copies LogicalLine rows and records "LogicalLine" pairs for ConvertWireNoText and
        /// ConvertForceConnection. It reads the "Page", "Potential", "Branch" and "PageBranch"
        /// pairs, so it must run after every routine that records them.
        /// </summary>
        private void ConvertLogicalline()
        {
            //// Convert LogicalLine
            try
            {
                int nId = 0;
                int newpageid = -1;
                int newpotentialid = -1;
                int newBranchid = -1;
                int newparentlogicallineid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from LogicalLine where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // A page_id of 0 is kept as 0 instead of being looked up. Any other value goes
                    // through the "Page" pairs and is written unquoted, so a missing pair appears
                    // as -1.
                    if (!dr.IsNull("page_id") && Convert.ToInt32(dr["page_id"]) != 0)
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }
                    else if (!dr.IsNull("page_id") && Convert.ToInt32(dr["page_id"]) == 0)
                    {
                        newpageid = 0;
                    }
                    // A potential_id of 0 is kept as 0 and -1 is not looked up. Other values map
                    // through "Potential", and a -1 result is written as null.
                    if (!dr.IsNull("potential_id") && Convert.ToInt32(dr["potential_id"]) != -1 && Convert.ToInt32(dr["potential_id"]) != 0)
                    {
                        newpotentialid = GetNewIDByOldID("Potential", Convert.ToInt32(dr["potential_id"]));
                    }
                    else if (!dr.IsNull("potential_id") && Convert.ToInt32(dr["potential_id"]) == 0)
                    {
                        newpotentialid = 0;
                    }
                    // The branch lookup is gated on potential_id, not branch_id, being other than
                    // -1.
                    if (!dr.IsNull("branch_id") && Convert.ToInt32(dr["potential_id"]) != -1)
                    {
                        newBranchid = GetNewIDByOldID("Branch", Convert.ToInt32(dr["branch_id"]));
                    }
                    // A PageBranch_id of -1 means none and is written as null. Other ids map
                    // through the "PageBranch" pairs that ConvertPageBranch records.
                    if (!dr.IsNull("PageBranch_id"))
                    {
                        if (dr["PageBranch_id"].ToString() == "-1")
                        {
                            newparentlogicallineid = -1;
                        }
                        else
                        {
                            newparentlogicallineid = GetNewIDByOldID("PageBranch", Convert.ToInt32(dr["PageBranch_id"]));
                        }
                    }
                    if (!dr.IsNull("cable_id"))
                    {
                        GetNewIDByOldID("Symbol", Convert.ToInt32(dr["cable_id"]));
                    }

                    // Both dialects write the same values, and only the id column differs. x1..y2
                    // are written unquoted as stored, while PagePotential_id is copied unchanged,
                    // with DBNull written as null.
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into LogicalLine(id,x1,y1,x2,y2,page_id,potential_id,branch_id,type,drawingmode,style,color,handle,bias,layer,PagePotential_id,PageBranch_id,project_id) values("
                            + "SEQ_LogicalLine.NEXTVAL,"
                            + dr["x1"] + ","
                            + dr["y1"] + ","
                            + dr["x2"] + ","
                            + dr["y2"] + ","
                            + newpageid + ","
                            + (newpotentialid == -1 ? "null" : newpotentialid.ToString()) + ","
                            + (newBranchid == -1 ? "null" : newBranchid.ToString()) + ",'"
                            + EscapeQuotes(dr["type"]) + "','"
                            + EscapeQuotes(dr["drawingmode"]) + "','"
                            + EscapeQuotes(dr["style"]) + "',"
                            + (dr["color"] == DBNull.Value ? "null" : dr["color"]) + ",'"
                            + EscapeQuotes(dr["handle"]) + "',"
                            + (dr["bias"] == DBNull.Value ? "null" : dr["bias"]) + ",'"
                            + EscapeQuotes(dr["layer"]) + "',"
                            + (dr["PagePotential_id"] == DBNull.Value ? "null" : dr["PagePotential_id"]) + ","
                            + (newparentlogicallineid == -1 ? "null" : newparentlogicallineid.ToString()) + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into LogicalLine(x1,y1,x2,y2,page_id,potential_id,branch_id,type,drawingmode,style,color,handle,bias,layer,PagePotential_id,PageBranch_id,project_id) values("
                            + dr["x1"] + ","
                            + dr["y1"] + ","
                            + dr["x2"] + ","
                            + dr["y2"] + ","
                            + newpageid + ","
                            + (newpotentialid == -1 ? "null" : newpotentialid.ToString()) + ","
                            + (newBranchid == -1 ? "null" : newBranchid.ToString()) + ",'"
                            + EscapeQuotes(dr["type"]) + "','"
                            + EscapeQuotes(dr["drawingmode"]) + "','"
                            + EscapeQuotes(dr["style"]) + "',"
                            + (dr["color"] == DBNull.Value ? "null" : dr["color"]) + ",'"
                            + EscapeQuotes(dr["handle"]) + "',"
                            + (dr["bias"] == DBNull.Value ? "null" : dr["bias"]) + ",'"
                            + EscapeQuotes(dr["layer"]) + "',"
                            + (dr["PagePotential_id"] == DBNull.Value ? "null" : dr["PagePotential_id"]) + ","
                            + (newparentlogicallineid == -1 ? "null" : newparentlogicallineid.ToString()) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "LogicalLine", "id");
                    AddRefID("LogicalLine", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_022");
            }
        }
        /// <summary>
        /// Copies Symbol rows, remapping page, device, field and blkinfo ids, and records "Symbol"
        /// pairs. The attribute, connection point, part number, cross reference, page link and
        /// force connection routines all translate through those pairs.
        /// </summary>
        private void ConvertSymbol()
        {
            //// Convert Symbol
            try
            {
                int nId = 0;
                int newpageid = -1;
                int newdeviceid = -1;
                int newfieldid = -1;
                int newblkinfoid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Symbol where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("page_id"))
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }
                    // A handle of exactly "V" forces page_id to 0, overriding any mapped page;
                    // ConvertWireNoText applies the same rule.
                    if (dr["handle"].ToString() == "V")
                    {
                        newpageid = 0;
                    }
                    // device_id and field_id are reset to -1 whenever the row has none, so they
                    // are written as null; a field_id of "0" also counts as none.
                    if (!dr.IsNull("device_id"))
                    {
                        newdeviceid = GetNewIDByOldID("Device", Convert.ToInt32(dr["device_id"]));
                    }
                    else
                    {
                        newdeviceid = -1;
                    }
                    if (!dr.IsNull("field_id") && dr["field_id"].ToString() != "0")
                    {
                        newfieldid = GetNewIDByOldID("Field", Convert.ToInt32(dr["field_id"]));
                    }
                    else
                    {
                        newfieldid = -1;
                    }
                    if (!dr.IsNull("blkinfo_id"))
                    {
                        newblkinfoid = GetNewIDByOldID("BlkInfo", Convert.ToInt32(dr["blkinfo_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into Symbol(id,name,x,y,page_id,device_id,field_id,pagecolumn,subtype,zone,line_no,drawingmode,type,handle,terminalno,scalex,scaley,mirror,angle,blkinfo_id,balloongroup,project_id) values("
                            + "SEQ_Symbol.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (dr["x"] == DBNull.Value ? "null" : dr["x"]) + ","
                            + (dr["y"] == DBNull.Value ? "null" : dr["y"]) + ","
                            + (newpageid == -1 ? "null" : newpageid.ToString()) + ","
                            + (newdeviceid == -1 ? "null" : newdeviceid.ToString()) + ","
                            + (newfieldid == -1 ? "null" : newfieldid.ToString()) + ",'"
                            + EscapeQuotes(dr["pagecolumn"]) + "'"
                            + ",'" + EscapeQuotes(dr["subtype"]) + "'"
                            + ",'" + EscapeQuotes(dr["zone"]) + "'"
                            + ",'" + EscapeQuotes(dr["line_no"]) + "'"
                            + ",'" + EscapeQuotes(dr["drawingmode"]) + "'"
                            + ",'" + EscapeQuotes(dr["type"]) + "'"
                            + ",'" + EscapeQuotes(dr["handle"]) + "'"
                            + ",'" + EscapeQuotes(dr["terminalno"]) + "',"
                            + (dr["scalex"] == DBNull.Value ? "null" : dr["scalex"]) + ","
                            + (dr["scaley"] == DBNull.Value ? "null" : dr["scaley"]) + ","
                            + (dr["mirror"] == DBNull.Value ? "null" : dr["mirror"]) + ","
                            + (dr["angle"] == DBNull.Value ? "null" : dr["angle"]) + ","
                            + (newblkinfoid == -1 ? "null" : newblkinfoid.ToString()) + ",'"
                            + EscapeQuotes(dr["balloongroup"]) + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        // name, zone, type, handle and mirror are bracketed so SQL Server reads
                        // them as column names, not keywords.
                        ICmd.CommandText = "insert into Symbol([name],x,y,page_id,device_id,field_id,pagecolumn,subtype,[zone],line_no,drawingmode,[type],[handle],terminalno,scalex,scaley,[mirror],angle,blkinfo_id,balloongroup,project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (dr["x"] == DBNull.Value ? "null" : dr["x"]) + ","
                            + (dr["y"] == DBNull.Value ? "null" : dr["y"]) + ","
                            + (newpageid == -1 ? "null" : newpageid.ToString()) + ","
                            + (newdeviceid == -1 ? "null" : newdeviceid.ToString()) + ","
                            + (newfieldid == -1 ? "null" : newfieldid.ToString()) + ",'"
                            + EscapeQuotes(dr["pagecolumn"]) + "'"
                            + ",'" + EscapeQuotes(dr["subtype"]) + "'"
                            + ",'" + EscapeQuotes(dr["zone"]) + "'"
                            + ",'" + EscapeQuotes(dr["line_no"]) + "'"
                            + ",'" + EscapeQuotes(dr["drawingmode"]) + "'"
                            + ",'" + EscapeQuotes(dr["type"]) + "'"
                            + ",'" + EscapeQuotes(dr["handle"]) + "'"
                            + ",'" + EscapeQuotes(dr["terminalno"]) + "',"
                            + (dr["scalex"] == DBNull.Value ? "null" : dr["scalex"]) + ","
                            + (dr["scaley"] == DBNull.Value ? "null" : dr["scaley"]) + ","
                            + (dr["mirror"] == DBNull.Value ? "null" : dr["mirror"]) + ","
                            + (dr["angle"] == DBNull.Value ? "null" : dr["angle"]) + ","
                            + (newblkinfoid == -1 ? "null" : newblkinfoid.ToString()) + ",'"
                            + EscapeQuotes(dr["balloongroup"]) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "Symbol", "id");
                    AddRefID("Symbol", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_023");
            }
        }
        /// <summary>
        /// Copies SymbolAttribute rows with symbol_id remapped through "Symbol". value may contain
        /// quotes, which are doubled before it is embedded as a Unicode literal.
        /// </summary>
        private void ConvertSymbolAttribute()
        {
            //// Convert SymbolAttribute
            try
            {
                int newsymbolid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from SymbolAttribute where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("symbol_id"))
                    {
                        newsymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["symbol_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into SymbolAttribute(id,name,symbol_id,type,value,lanno,subType,visible,project_id) values("
                            + "SEQ_SymbolAttribute.NEXTVAL,N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (newsymbolid == -1 ? "null" : newsymbolid.ToString()) + ",N'"
                            + EscapeQuotes(dr["type"]) + "',N'"
                            + (dr["value"].ToString().IndexOf("'") > -1 ? dr["value"].ToString().Replace("'", "''") : dr["value"].ToString()) + "','"
                            + EscapeQuotes(dr["lanno"]) + "','"
                            + EscapeQuotes(dr["subtype"]) + "','"
                            + EscapeQuotes(dr["visible"]) + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into SymbolAttribute(name,symbol_id,[type],[value],lanno,[subType],[visible],project_id) values(N'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (newsymbolid == -1 ? "null" : newsymbolid.ToString()) + ",N'"
                            + EscapeQuotes(dr["type"]) + "',N'"
                            + (dr["value"].ToString().IndexOf("'") > -1 ? dr["value"].ToString().Replace("'", "''") : dr["value"].ToString()) + "','"
                            + EscapeQuotes(dr["lanno"]) + "','"
                            + EscapeQuotes(dr["subtype"]) + "','"
                            + EscapeQuotes(dr["visible"]) + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_024");
            }
        }
        /// <summary>
        /// Copies SymbolCP rows with symbol_id remapped through "Symbol", and records "SymbolCP"
        /// pairs. ConvertBranch, ConvertPageBranch, ConvertPageLink, ConvertTerminalJumper, both
        /// ForceConnection routines, ConvertParent_Child, ConvertSingalPointCPs and UpdateBoxCP
        /// translate through these pairs.
        /// </summary>
        private void ConvertSymbolCP()
        {
            //// Convert SymbolCP
            try
            {
                int nId = 0;
                int newsymbolid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from SymbolCP where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("symbol_id"))
                    {
                        newsymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["symbol_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into SymbolCP(id,name,x,y,type,symbol_id,entHandle,config,PagePotential_id,xmldata,project_id) values("
                            + "SEQ_SymbolCP.NEXTVAL,N'"
                            + dr["name"].ToString().Replace("'", "''") + "',"
                            + (dr["x"] == DBNull.Value ? "null" : dr["x"]) + ","
                            + (dr["y"] == DBNull.Value ? "null" : dr["y"]) + ",'"
                            + EscapeQuotes(dr["type"]) + "',"
                            + (newsymbolid == -1 ? "null" : newsymbolid.ToString()) + ",'"
                            + EscapeQuotes(dr["entHandle"]) + "','"
                            + EscapeQuotes(dr["config"]) + "',"
                            + (dr["PagePotential_id"] == DBNull.Value ? "null" : dr["PagePotential_id"]) + ",'"
                            + dr["xmldata"].ToString().Replace("'", "''") + "',"
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into SymbolCP(name,x,y,type,symbol_id,entHandle,config,PagePotential_id,xmldata,project_id) values(N'"
                            + dr["name"].ToString().Replace("'", "''") + "',"
                            + (dr["x"] == DBNull.Value ? "null" : dr["x"]) + ","
                            + (dr["y"] == DBNull.Value ? "null" : dr["y"]) + ",'"
                            + EscapeQuotes(dr["type"]) + "',"
                            + (newsymbolid == -1 ? "null" : newsymbolid.ToString()) + ",'"
                            + EscapeQuotes(dr["entHandle"]) + "','"
                            + EscapeQuotes(dr["config"]) + "',"
                            + (dr["PagePotential_id"] == DBNull.Value ? "null" : dr["PagePotential_id"]) + ",'"
                            + dr["xmldata"].ToString().Replace("'", "''") + "',"
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();

                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "SymbolCP", "id");
                    AddRefID("SymbolCP", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex) { ErrorLog.ShowError(ex, 0, "DB_SaveAs_025"); }
        }
        /// <summary>
        /// Copies SymbolPartNo rows and records pairs. symbol_id is written as a raw number in both
        /// dialects, so an unmapped symbol becomes -1 rather than null.
        /// </summary>
        private void ConvertSymbolPartNo()
        {
            //// Convert SymbolPartNo
            try
            {
                int nId = 0;
                int newsymbolid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from SymbolPartNo where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("symbol_id"))
                    {
                        newsymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["symbol_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into SymbolPartNo(id,symbol_id,partnumber,quantity,project_id) values("
                            + "SEQ_SymbolPartNo.NEXTVAL,"
                            + newsymbolid + ",N'"
                            + EscapeQuotes(dr["partnumber"]) + "',"
                            + (dr["quantity"] == DBNull.Value ? "null" : dr["quantity"]) + ","
                            + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into SymbolPartNo(symbol_id,partnumber,quantity,project_id) values("
                            + newsymbolid + ",N'"
                            + EscapeQuotes(dr["partnumber"]) + "',"
                            + (dr["quantity"] == DBNull.Value ? "null" : dr["quantity"]) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "SymbolPartNo", "id");
                    AddRefID("SymbolPartNo", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Backup_026");
            }
        }
        /// <summary>
        /// Copies CrossRefSymbol rows. refsymbol_id and tosymbol_id map through "Symbol", page_id
        /// through "Page", and device_id through the "ParentDevice" pairs, not "Device". Null
        /// source references reset to -1 and are written as null.
        /// </summary>
        private void ConvertCrossRefSymbol()
        {
            //// Convert CrossRefSymbol
            try
            {
                int nId = 0;
                int newrefsymbolid = -1;
                int newtosymbolid = -1;
                int newdeviceid = -1;
                int newpageid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from CrossRefSymbol where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("refsymbol_id"))
                    {
                        newrefsymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["refsymbol_id"]));
                    }
                    else
                    {
                        newrefsymbolid = -1;
                    }

                    if (!dr.IsNull("tosymbol_id"))
                    {
                        newtosymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["tosymbol_id"]));
                    }
                    else
                    {
                        newtosymbolid = -1;
                    }

                    if (!dr.IsNull("device_id"))
                    {
                        newdeviceid = GetNewIDByOldID("ParentDevice", Convert.ToInt32(dr["device_id"]));
                    }
                    else
                    {
                        newdeviceid = -1;
                    }
                    if (!dr.IsNull("page_id"))
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into CrossRefSymbol(id,name,isabs,x,y,type,subtype,paras,refsymbol_id,tosymbol_id,device_id,page_id,attname,attvalue,project_id) values(SEQ_CrossRefSymbol.NEXTVAL"
                                + ",'"
                                + EscapeQuotes(dr["name"]) + "',"
                                + (dr["isabs"] == DBNull.Value ? "null" : dr["isabs"]) + ","
                                + (dr["x"] == DBNull.Value ? "null" : dr["x"]) + ","
                                + (dr["y"] == DBNull.Value ? "null" : dr["y"]) + ",'"
                                + EscapeQuotes(dr["type"]) + "','"
                                + EscapeQuotes(dr["subtype"]) + "','"
                                + EscapeQuotes(dr["paras"]) + "',"
                                + (newrefsymbolid == -1 ? "null" : newrefsymbolid.ToString()) + ","
                                + (newtosymbolid == -1 ? "null" : newtosymbolid.ToString()) + ","
                                + (newdeviceid == -1 ? "null" : newdeviceid.ToString()) + ","
                                + (newpageid == -1 ? "null" : newpageid.ToString()) + ",'"
                                + EscapeQuotes(dr["attname"]) + "','"
                                + EscapeQuotes(dr["attvalue"]) + "',"
                                + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into CrossRefSymbol(name,isabs,x,y,type,subtype,paras,refsymbol_id,tosymbol_id,device_id,page_id,attname,attvalue,project_id) values('"
                                + EscapeQuotes(dr["name"]) + "',"
                                + (dr["isabs"] == DBNull.Value ? "null" : dr["isabs"]) + ","
                                + (dr["x"] == DBNull.Value ? "null" : dr["x"]) + ","
                                + (dr["y"] == DBNull.Value ? "null" : dr["y"]) + ",'"
                                + EscapeQuotes(dr["type"]) + "','"
                                + EscapeQuotes(dr["subtype"]) + "','"
                                + EscapeQuotes(dr["paras"]) + "',"
                                + (newrefsymbolid == -1 ? "null" : newrefsymbolid.ToString()) + ","
                                + (newtosymbolid == -1 ? "null" : newtosymbolid.ToString()) + ","
                                + (newdeviceid == -1 ? "null" : newdeviceid.ToString()) + ","
                                + (newpageid == -1 ? "null" : newpageid.ToString()) + ",'"
                                + EscapeQuotes(dr["attname"]) + "','"
                                + EscapeQuotes(dr["attvalue"]) + "',"
                                + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "CrossRefSymbol", "id");
                    AddRefID("CrossRefSymbol", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_026");
            }
        }
        /// <summary>
        /// Copies WireNoText rows with installation, location, logical line and page ids remapped.
        /// Every text column, including user1 to user10, is escaped, and unmapped references are
        /// written as null.
        /// </summary>
        private void ConvertWireNoText()
        {
            //// Convert WireNoText
            try
            {
                int newinstallationid = -1;
                int newlocationid = -1;
                int newlogicallineid = -1;
                int newpageid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from WireNoText where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("installation_id"))
                    {
                        newinstallationid = GetNewIDByOldID("Installation", Convert.ToInt32(dr["installation_id"]));
                    }
                    if (!dr.IsNull("location_id"))
                    {
                        newlocationid = GetNewIDByOldID("Location", Convert.ToInt32(dr["location_id"]));
                    }
                    if (!dr.IsNull("logicalline_id"))
                    {
                        newlogicallineid = GetNewIDByOldID("LogicalLine", Convert.ToInt32(dr["logicalline_id"]));
                    }
                    if (!dr.IsNull("page_id"))
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }
                    // As in ConvertSymbol, a handle of "V" sets page_id to 0.
                    if (dr["handle"].ToString() == "V")
                    {
                        newpageid = 0;
                    }

                    if (!this.m_bIsSQLServer)
                    {
                        // IsManual is inserted unquoted from its text form, while name and tag
                        // have their quotes doubled inline.
                        ICmd.CommandText = "insert into WireNoText(id,name,IsManual,tag,branchlabel,installation_id,location_id,page_id,handle,handle2,logicalline_id,lineuse,gauge,color,type,voltage,linecurrent,partnumber"
                                         + ",user1,user2,user3,user4,user5,user6,user7,user8,user9,user10"
                                         + ",project_id) values(SEQ_WireNoText.NEXTVAL,N'"
                                         + dr["name"].ToString().Replace("'", "''") + "',"
                                         + dr["IsManual"].ToString() + ",N'"
                                         + dr["tag"].ToString().Replace("'", "''") + "',N'"
                                         + EscapeQuotes(dr["branchlabel"]) + "',"
                                         + (newinstallationid == -1 ? "null" : newinstallationid.ToString()) + ","
                                         + (newlocationid == -1 ? "null" : newlocationid.ToString()) + ","
                                         + (newpageid == -1 ? "null" : newpageid.ToString()) + ",'"
                                         + EscapeQuotes(dr["handle"]) + "','"
                                         + EscapeQuotes(dr["handle2"]) + "',"
                                         + (newlogicallineid == -1 ? "null" : newlogicallineid.ToString()) + ",N'"
                                         + EscapeQuotes(dr["lineuse"]) + "',N'"
                                         + EscapeQuotes(dr["gauge"]) + "',N'"
                                         + EscapeQuotes(dr["color"]) + "',N'"
                                         + EscapeQuotes(dr["type"]) + "',N'"
                                         + EscapeQuotes(dr["voltage"]) + "',N'"
                                         + EscapeQuotes(dr["linecurrent"]) + "',N'"
                                         + EscapeQuotes(dr["partnumber"]) + "',N'"
                                         + EscapeQuotes(dr["user1"]) + "',N'"
                                         + EscapeQuotes(dr["user2"]) + "',N'"
                                         + EscapeQuotes(dr["user3"]) + "',N'"
                                         + EscapeQuotes(dr["user4"]) + "',N'"
                                         + EscapeQuotes(dr["user5"]) + "',N'"
                                         + EscapeQuotes(dr["user6"]) + "',N'"
                                         + EscapeQuotes(dr["user7"]) + "',N'"
                                         + EscapeQuotes(dr["user8"]) + "',N'"
                                         + EscapeQuotes(dr["user9"]) + "',N'"
                                         + EscapeQuotes(dr["user10"]) + "',"
                                        + newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into WireNoText(name,IsManual,tag,branchlabel,installation_id,location_id,page_id,handle,handle2,logicalline_id,lineuse,gauge,color,type,voltage,linecurrent,partnumber"
                                        + ",user1,user2,user3,user4,user5,user6,user7,user8,user9,user10"
                                        + ",project_id) values(N'"
                                        + dr["name"].ToString().Replace("'", "''") + "',"
                                        + dr["IsManual"].ToString() + ",N'"
                                        + dr["tag"].ToString().Replace("'", "''") + "',N'"
                                        + EscapeQuotes(dr["branchlabel"]) + "',"
                                        + (newinstallationid == -1 ? "null" : newinstallationid.ToString()) + ","
                                        + (newlocationid == -1 ? "null" : newlocationid.ToString()) + ","
                                        + (newpageid == -1 ? "null" : newpageid.ToString()) + ",'"
                                        + EscapeQuotes(dr["handle"]) + "','"
                                        + EscapeQuotes(dr["handle2"]) + "',"
                                        + (newlogicallineid == -1 ? "null" : newlogicallineid.ToString()) + ",N'"
                                        + EscapeQuotes(dr["lineuse"]) + "',N'"
                                        + EscapeQuotes(dr["gauge"]) + "',N'"
                                        + EscapeQuotes(dr["color"]) + "',N'"
                                        + EscapeQuotes(dr["type"]) + "',N'"
                                        + EscapeQuotes(dr["voltage"]) + "',N'"
                                        + EscapeQuotes(dr["linecurrent"]) + "',N'"
                                        + EscapeQuotes(dr["partnumber"]) + "',N'"
                                        + EscapeQuotes(dr["user1"]) + "',N'"
                                        + EscapeQuotes(dr["user2"]) + "',N'"
                                        + EscapeQuotes(dr["user3"]) + "',N'"
                                        + EscapeQuotes(dr["user4"]) + "',N'"
                                        + EscapeQuotes(dr["user5"]) + "',N'"
                                        + EscapeQuotes(dr["user6"]) + "',N'"
                                        + EscapeQuotes(dr["user7"]) + "',N'"
                                        + EscapeQuotes(dr["user8"]) + "',N'"
                                        + EscapeQuotes(dr["user9"]) + "',N'"
                                        + EscapeQuotes(dr["user10"]) + "',"
                                       + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_027");
            }
        }
        /// <summary>
        /// Copies PageLink rows with one statement for both dialects, which gives no id column.
        /// Connection point, symbol, device, parent device, wire number text and page ids are
        /// translated through their pairs.
        /// </summary>
        private void ConvertPageLink()
        {
            //// Convert convertPageLink
            try
            {
                int newsymcpid = -1;
                int newsymbolid = -1;
                int newdeviceid = -1;
                int newparentdeviceid = -1;
                int newcablesymbolid = -1;
                int newwirenotextid = -1;
                int newtargetsymcpid = -1;
                int newpageid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from PageLink where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("symbolcp_id"))
                    {
                        newsymcpid = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["symbolcp_id"]));
                    }
                    if (!dr.IsNull("symbol_id"))
                    {
                        newsymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["symbol_id"]));
                    }
                    if (!dr.IsNull("device_id"))
                    {
                        newdeviceid = GetNewIDByOldID("Device", Convert.ToInt32(dr["device_id"]));
                    }
                    if (!dr.IsNull("parent_device_id"))
                    {
                        newparentdeviceid = GetNewIDByOldID("ParentDevice", Convert.ToInt32(dr["parent_device_id"]));
                    }
                    if (!dr.IsNull("cable_symbol_id"))
                    {
                        newcablesymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["cable_symbol_id"]));
                    }
                    if (!dr.IsNull("wirenotext_id"))
                    {
                        newwirenotextid = GetNewIDByOldID("WireNoText", Convert.ToInt32(dr["wirenotext_id"]));
                    }
                    if (!dr.IsNull("targetcp_id"))
                    {
                        newtargetsymcpid = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["targetcp_id"]));
                    }
                    if (!dr.IsNull("page_id"))
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }

                    // symbolcp_id, symbol_id, device_id, parent_device_id and page_id are written
                    // as plain numbers, so -1 stays -1. cable_symbol_id, wirenotext_id and
                    // targetcp_id become null at -1, and an empty pagepotential_id becomes null.
                    // The line break and spaces inside the text are only whitespace to the
                    // database.
                    ICmd.CommandText = string.Format("insert into PageLink(symbolcp_id,symbol_id,device_id,parent_device_id,type,group_name,cable_symbol_id,wirenotext_id,layer,targetcp_id,pagepotential_id,page_id,project_id) values\r\n                                                                                                                ({0},{1},{2},{3},{4},'{5}',{6},{7},'{8}',{9},{10},{11},{12})", newsymcpid, newsymbolid, newdeviceid, newparentdeviceid, dr["type"].ToString(), EscapeQuotes(dr["group_name"]), newcablesymbolid == -1 ? "null" : newcablesymbolid.ToString(), newwirenotextid == -1 ? "null" : newwirenotextid.ToString(), EscapeQuotes(dr["layer"]), newtargetsymcpid == -1 ? "null" : newtargetsymcpid.ToString(), dr["pagepotential_id"].ToString() == "" ? "null" : dr["pagepotential_id"].ToString(), newpageid, newprojectid);
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_025");
            }
        }
        /// <summary>
        /// Copies PageBranch rows with connection points and page remapped, and records
        /// "PageBranch" pairs, which ConvertLogicalline reads for PageBranch_id.
        /// </summary>
        private void ConvertPageBranch()
        {
            try
            {
                int nId = 0;
                int newpageid = -1;
                int newsymcp1id = -1;
                int newsymcp2id = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from PageBranch where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("cp1_id"))
                    {
                        newsymcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp1_id"]));
                    }
                    if (!dr.IsNull("cp2_id") && dr["cp2_id"].ToString() != "-1")
                    {
                        newsymcp2id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp2_id"]));
                    }
                    if (!dr.IsNull("page_id"))
                    {
                        newpageid = GetNewIDByOldID("Page", Convert.ToInt32(dr["page_id"]));
                    }
                    // A row is dropped, and gets no pair, when either endpoint id is -1.
                    // group_index and isforce are written unquoted from their text form.
                    if (newsymcp1id == -1 || newsymcp2id == -1)
                        continue;
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into PageBranch(id,pagepotential_id,page_id,cp1_id,cp2_id,group_index,isforce,project_id) values("
                            + "SEQ_PageBranch.NEXTVAL,"
                            + (dr["pagepotential_id"] == DBNull.Value ? "null" : dr["pagepotential_id"].ToString()) + ","
                            + (newpageid == -1 ? "null" : newpageid.ToString()) + ","
                            + (newsymcp1id == -1 ? "null" : newsymcp1id.ToString()) + ","
                            + newsymcp2id + ","
                            + dr["group_index"].ToString() + ","
                            + dr["isforce"].ToString() + ","
                            + this.newprojectid + ")";
                    }
                    else
                    {
                        ICmd.CommandText = "insert into PageBranch(pagepotential_id,page_id,cp1_id,cp2_id,group_index,isforce,project_id) values("
                            + (dr["pagepotential_id"] == DBNull.Value ? "null" : dr["pagepotential_id"].ToString()) + ","
                            + (newpageid == -1 ? "null" : newpageid.ToString()) + ","
                            + (newsymcp1id == -1 ? "null" : newsymcp1id.ToString()) + ","
                            + newsymcp2id + ","
                            + dr["group_index"].ToString() + ","
                            + dr["isforce"].ToString() + ","
                            + this.newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                    nId = Utility.GetMaxId(this.m_bIsSQLServer, ICmd, "PageBranch", "id");
                    AddRefID("PageBranch", Convert.ToInt32(dr["id"]), nId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Restore_PageBranch");
            }
        }
        /// <summary>
        /// Copies TerminalJumper rows, mapping both ends through "SymbolCP". The non-SQL Server
        /// text writes an unmapped end as -1, and the SQL Server text writes it as null.
        /// </summary>
        private void ConvertTerminalJumper()
        {
            //// Convert convertTerminalJumper
            try
            {
                int newsymcp1id = -1;
                int newsymcp2id = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from TerminalJumper where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("cp1_id"))
                    {
                        newsymcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp1_id"]));
                    }
                    if (!dr.IsNull("cp2_id"))
                    {
                        newsymcp2id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp2_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = "insert into TerminalJumper(id,name,cp1_id,cp2_id,project_id) values("
                            + "SEQ_TerminalJumper.NEXTVAL,'"
                            + EscapeQuotes(dr["name"]) + "',"
                            + newsymcp1id + ","
                            + newsymcp2id + ","
                            + newprojectid + ")";

                    }
                    else
                    {
                        ICmd.CommandText = "insert into TerminalJumper(name,cp1_id,cp2_id,project_id) values('"
                            + EscapeQuotes(dr["name"]) + "',"
                            + (newsymcp1id == -1 ? "null" : newsymcp1id.ToString()) + ","
                            + (newsymcp2id == -1 ? "null" : newsymcp2id.ToString()) + ","
                            + newprojectid + ")";
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_028");
            }
        }
        /// <summary>
        /// Copies ForceConnection rows: cp1_id and cp2_id map through "SymbolCP", line_id through
        /// "LogicalLine" and cable_id through "Symbol". Each -1 becomes null.
        /// </summary>
        private void ConvertForceConnection()
        {
            try
            {
                int newsymcp1id = -1;
                int newsymcp2id = -1;
                int newlogicallineid = -1;
                int newsymbolid = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from ForceConnection where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("cp1_id"))
                    {
                        newsymcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp1_id"]));
                    }
                    if (!dr.IsNull("cp2_id"))
                    {
                        newsymcp2id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp2_id"]));
                    }
                    if (!dr.IsNull("line_id"))
                    {
                        newlogicallineid = GetNewIDByOldID("LogicalLine", Convert.ToInt32(dr["line_id"]));
                    }
                    if (!dr.IsNull("cable_id"))
                    {
                        newsymbolid = GetNewIDByOldID("Symbol", Convert.ToInt32(dr["cable_id"]));
                    }
                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = string.Format(@"insert into ForceConnection(id,cp1_id,cp2_id,line_id,cable_id,project_id) values(SEQ_ForceConnection.NEXTVAL,{0},{1},{2},{3},{4})", newsymcp1id == -1 ? "null" : newsymcp1id.ToString(), newsymcp2id == -1 ? "null" : newsymcp2id.ToString(), newlogicallineid == -1 ? "null" : newlogicallineid.ToString(), newsymbolid == -1 ? "null" : newsymbolid.ToString(), this.newprojectid);

                    }
                    else
                    {
                        ICmd.CommandText = string.Format(@"insert into ForceConnection(cp1_id,cp2_id,line_id,cable_id,project_id) values({0},{1},{2},{3},{4})", newsymcp1id == -1 ? "null" : newsymcp1id.ToString(), newsymcp2id == -1 ? "null" : newsymcp2id.ToString(), newlogicallineid == -1 ? "null" : newlogicallineid.ToString(), newsymbolid == -1 ? "null" : newsymbolid.ToString(), this.newprojectid);
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_ForceConnection");
            }
        }
        /// <summary>
        /// Copies ForceConnection_GroupIndex rows with both connection points remapped through
        /// "SymbolCP"; a -1 becomes null.
        /// </summary>
        private void ConvertForceConnection_GroupIndex()
        {
            try
            {
                int newsymcp1id = -1;
                int newsymcp2id = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from ForceConnection_GroupIndex where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("cp1_id"))
                    {
                        newsymcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp1_id"]));
                    }
                    if (!dr.IsNull("cp2_id"))
                    {
                        newsymcp2id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp2_id"]));
                    }

                    if (!this.m_bIsSQLServer)
                    {
                        ICmd.CommandText = string.Format(@"insert into ForceConnection_GroupIndex(id,cp1_id,cp2_id,project_id) values(SEQ_ForceConnection.ForceConnection_GroupIndex,{0},{1},{2})", newsymcp1id == -1 ? "null" : newsymcp1id.ToString(), newsymcp2id == -1 ? "null" : newsymcp2id.ToString(), this.newprojectid);

                    }
                    else
                    {
                        ICmd.CommandText = string.Format(@"insert into ForceConnection_GroupIndex(cp1_id,cp2_id,project_id) values({0},{1},{2})", newsymcp1id == -1 ? "null" : newsymcp1id.ToString(), newsymcp2id == -1 ? "null" : newsymcp2id.ToString(), this.newprojectid);
                    }
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_ForceConnection_GroupIndex");
            }
        }
        /// <summary>
        /// Copies Parent_Child rows with node1_id and node2_id mapped through "SymbolCP". One
        /// statement serves both dialects and supplies no id, and movetype is written unquoted.
        /// </summary>
        private void ConvertParent_Child()
        {
            try
            {
                int newsymcp1id = -1;
                int newsymcp2id = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Parent_Child where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("node1_id"))
                    {
                        newsymcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["node1_id"]));
                    }
                    if (!dr.IsNull("node2_id"))
                    {
                        newsymcp2id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["node2_id"]));
                    }

                    ICmd.CommandText = string.Format(@"insert into Parent_Child(node1_id,node2_id,movetype,project_id) values({0},{1},{2},{3})", newsymcp1id == -1 ? "null" : newsymcp1id.ToString(), newsymcp2id == -1 ? "null" : newsymcp2id.ToString(), dr["movetype"].ToString(), this.newprojectid);
                    ICmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_Parent_Child");
            }
        }
        /// <summary>
        /// Copies SingalPointCPs rows with cp_id mapped through "SymbolCP", written as null when
        /// unmapped.
        /// </summary>
        private void ConvertSingalPointCPs()
        {
            try
            {
                int newsymcp1id = -1;
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from SingalPointCPs where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("cp_id"))
                    {
                        newsymcp1id = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["cp_id"]));
                    }
                    ICmd.CommandText = string.Format(@"insert into SingalPointCPs(cp_id,project_id) values({0},{1})", newsymcp1id == -1 ? "null" : newsymcp1id.ToString(), this.newprojectid);
                    ICmd.ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_Parent_Child");
            }
        }
        /// <summary>
        /// Copies Description rows. ownerId points into the table named by type, so it is remapped
        /// through that type's pairs, through "Page" for unlisted types, or kept. serialno is
        /// treated as a page id when the owner is not positive. Rows of type "Project" are re-owned
        /// by newprojectid.
        /// </summary>
        private void ConvertDescription()
        {
            try
            {
                int newOnerId = -1;
                int newSerialno = -1;

                // These are the types whose ownerId has its own pair set; a positive ownerId of
                // any other type maps through "Page".
                ArrayList tableNamesOfNeedReId = new ArrayList();
                tableNamesOfNeedReId.Add("ParentDevice");
                tableNamesOfNeedReId.Add("Device");
                tableNamesOfNeedReId.Add("DrawingSet");
                tableNamesOfNeedReId.Add("Installation");
                tableNamesOfNeedReId.Add("Location");
                tableNamesOfNeedReId.Add("Page");
                tableNamesOfNeedReId.Add("Symbol");
                tableNamesOfNeedReId.Add("LogicalLine");
                tableNamesOfNeedReId.Add("Project");
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT * from Description where project_id=" + this.oldprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // For example, ownerId 0 and serialno 12 with pair 12→87 write serialno 87; a
                    // serialno of 0 or below is not looked up.
                    if (!dr.IsNull("serialno") && Convert.ToInt32(dr["ownerId"]) <= 0 && Convert.ToInt32(dr["serialno"]) > 0)
                    {
                        newSerialno = GetNewIDByOldID("Page", Convert.ToInt32(dr["serialno"]));
                    }
                    // For example, type "Symbol" with ownerId 40 and pair 40→515 gives ownerId
                    // 515. Type "Field" is not listed, so ownerId 40 maps through "Page" instead.
                    if (!dr.IsNull("ownerId") && !dr.IsNull("type")
                        && Convert.ToInt32(dr["ownerId"]) > 0 && dr["type"].ToString() != "Project")
                    {
                        if (tableNamesOfNeedReId.Contains(dr["type"].ToString()))
                        {
                            newOnerId = GetNewIDByOldID(dr["type"].ToString(), Convert.ToInt32(dr["ownerId"]));
                        }
                        else
                        {
                            newOnerId = GetNewIDByOldID("Page", Convert.ToInt32(dr["ownerId"]));
                        }
                    }
                    else if (!dr.IsNull("ownerId") && Convert.ToInt32(dr["ownerId"]) <= -1 && dr["type"].ToString() != "Project")
                    {
                        // A negative ownerId holds a page id with its sign flipped: -12 with Page
                        // pair 12→87 becomes -87.
                        newOnerId = -GetNewIDByOldID("Page", -Convert.ToInt32(dr["ownerId"]));
                    }
                    else if (!dr.IsNull("ownerId"))
                    {
                        // Remaining owners, such as 0 or any Project row, keep their source value.
                        newOnerId = Convert.ToInt32(dr["ownerId"]);
                    }

                    // A positive owner that found no pair (-1) skips the row. Rows with a null or
                    // non-positive ownerId are always inserted.
                    if (newOnerId != -1 || dr.IsNull("ownerId") || Convert.ToInt32(dr["ownerId"]) <= 0)
                    {
                        if (!this.m_bIsSQLServer)
                        {
                            // Project rows take newprojectid as ownerId, whatever the source
                            // value.
                            if (dr["type"].ToString() == "Project")
                            {
                                ICmd.CommandText = "insert into Description(id,name,description,lanno,type,ownerId,serialno,project_id) values("
                                           + "SEQ_Description.NEXTVAL,'"
                                           + EscapeQuotes(dr["name"]) + "','"
                                           + dr["description"].ToString().Replace("'", "''") + "','"
                                           + EscapeQuotes(dr["lanno"]) + "',"
                                           + "'Project'" + ","
                                           + newprojectid + ","
                                           + (newSerialno == -1 ? "null" : newSerialno.ToString()) + ","
                                           + newprojectid + ")";
                            }
                            else
                            {
                                ICmd.CommandText = "insert into Description(id,name,description,lanno,type,ownerId,serialno,project_id) values("
                                           + "SEQ_Description.NEXTVAL,'"
                                           + EscapeQuotes(dr["name"]) + "','"
                                           + dr["description"].ToString().Replace("'", "''") + "','"
                                           + EscapeQuotes(dr["lanno"]) + "','"
                                           + EscapeQuotes(dr["type"]) + "',"
                                           + newOnerId + ","
                                           + (newSerialno == -1 ? "null" : newSerialno.ToString()) + ","
                                           + newprojectid + ")";
                            }
                        }
                        else
                        {
                            if (dr["type"].ToString() == "Project")
                            {
                                ICmd.CommandText = "insert into Description(name,[description],lanno,type,ownerId,serialno,project_id) values('"
                                         + EscapeQuotes(dr["name"]) + "','"
                                         + dr["description"].ToString().Replace("'", "''") + "','"
                                         + EscapeQuotes(dr["lanno"]) + "',"
                                         + "'Project'" + ","
                                         + newprojectid + ","
                                         + (newSerialno == -1 ? "null" : newSerialno.ToString()) + ","
                                         + newprojectid + ")";
                            }
                            else
                            {
                                ICmd.CommandText = "insert into Description(name,[description],lanno,type,ownerId,serialno,project_id) values('"
                                        + EscapeQuotes(dr["name"]) + "','"
                                        + dr["description"].ToString().Replace("'", "''") + "','"
                                        + EscapeQuotes(dr["lanno"]) + "','"
                                        + EscapeQuotes(dr["type"]) + "',"
                                        + (newOnerId == -1 ? "null" : newOnerId.ToString()) + ","
                                        + (newSerialno == -1 ? "null" : newSerialno.ToString()) + ","
                                        + newprojectid + ")";
                            }
                        }
                        ICmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_SaveAs_029");
            }
        }
        private void ConvertRevPage()
        {
        }
        private void ConvertRevProject()
        {
        }
        /// <summary>
        /// Update boxcp 
        /// </summary>
        private void UpdateBoxCP()
        {
            //Update BoxCP
            try
            {
                // Walks the new project's symbols of type 'cp' and rewrites terminalno, which
                // holds an old SymbolCP id as text, to the matching new id. It reads the
                // "SymbolCP" pairs, so it must run after ConvertSymbolCP.
                string nLogEntity = "";
                DataSet ds = new DataSet();
                ICmd.CommandText = "SELECT id,terminalno from symbol where type='cp' and project_id=" + this.newprojectid;
                this.Ida.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull("terminalno"))
                    {
                        // For example, terminalno "45" with pair 45→301 becomes '301'. Text that
                        // is not an integer makes Convert.ToInt32 throw, which ends the loop.
                        nLogEntity = GetNewIDByOldID("SymbolCP", Convert.ToInt32(dr["terminalno"])).ToString();
                    }
                    else
                    {
                        nLogEntity = "";
                    }
                    // A missing pair gives -1, which is stored as an empty string instead, the
                    // same as a null terminalno.
                    if (nLogEntity == "-1")
                    {
                        nLogEntity = "";
                    }
                    // Each symbol is updated by its own id, one statement per row, so rows already
                    // handled keep their new value if a later row fails.
                    ICmd.CommandText = "update symbol set terminalno='" + nLogEntity + "' where id=" + dr["id"].ToString();
                    ICmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_Backup_033");
            }
        }
        /// <summary>
        /// Turns any value into text and doubles its single quotes for use inside a SQL string
        /// literal: a'b becomes a''b. Null and DBNull both become an empty string.
        /// </summary>
        private static string EscapeQuotes(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// Records that the old id nOldID of a type is now nNewID. The inner table is created on
        /// the type's first use, and type keys are case-sensitive.
        /// </summary>
        private void AddRefID(string type, int nOldID, int nNewID)
        {
            Hashtable htAcc = this.m_htType_Hash[type] as Hashtable;
            if (htAcc == null)
            {
                htAcc = new Hashtable();
                this.m_htType_Hash.Add(type, htAcc);
            }
            // Hashtable.Add throws ArgumentException when this old id is already present for the
            // type, and that exception aborts the calling routine's loop.
            htAcc.Add(nOldID, nNewID);
        }
        /// <summary>
        /// Returns the new id recorded for an old one, or -1 when the type or the id has no entry.
        /// For example, after AddRefID("Page", 12, 87) this returns 87 for 12 and -1 for 13.
        /// </summary>
        private int GetNewIDByOldID(string type, int nOldID)
        {
            Hashtable htAcc = this.m_htType_Hash[type] as Hashtable;
            // Boxed int keys compare by value, so an int passed here finds the entry stored by
            // AddRefID, and the cast unboxes the stored new id.
            if (htAcc != null && htAcc[nOldID] != null)
                return (int)htAcc[nOldID];
            return -1;
        }
    }
}
