/*
 * Implements the project data-access object for a Microsoft Access (.mdb) project file over OLE
 * DB. The constructor builds the connection string; the caller then opens the shared `_Conn`
 * connection, optionally starts a transaction held in `tran`, and runs work against it. Only a few
 * methods reach the database: `validate`, `CreateDataTable`, `exist` and `GetNow`.
 * `CreateProjectDB` and `DB_Remove` work on files only. Nearly every other query method returns a
 * freshly built `DataTable` with no rows, a null row, `null`, `0`, `-1`, `false` or `true`, and
 * the save, delete and convert methods do nothing. Callers that need rows therefore always get an
 * empty table or null from this type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using BaseUtility;
using BRISATIX.ECAD.API.BasicType;
using System.Data.OleDb;
using System.Xml;
using System.IO;

namespace BRISATIX.ECAD.DAL
{
    public class AccessProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// Leaves `_Conn` null. Any member that touches the connection (`validate`,
        /// `OpenConnection`, `TransactionBegin`, `exist`, `GetNow`) then fails with a
        /// NullReferenceException, unless the two-argument constructor was used instead.
        /// </summary>
        public AccessProject()
        {
        }

        /// <summary>
        /// Builds the connection for the file `projectName + ".mdb"` inside `projectPath`. The file
        /// is not opened here; `OpenConnection` or `validate` does that later.
        /// </summary>
        public AccessProject(string projectName, string projectPath)
            : this()
        {
            // Holds the full OLE DB connection string, not just a path. The data source is wrapped
            // in double quotes so folders with spaces stay one value.
            string dbpath;
            //判断是否为64位机器
            if (IntPtr.Size == 8)
            {
                // `IntPtr.Size` is 8 only in a 64-bit process, and the Jet 4.0 provider exists
                // only as a 32-bit component, so 64-bit processes must use the ACE 12.0 provider.
                // For example, `projectName` "Demo" produces `Data
                // Source="<projectPath>\Demo.mdb"` with the ACE provider.
                dbpath = "Provider=Microsoft.Ace.OLEDB.12.0;Data Source=\"" + Path.Combine(projectPath, projectName + ".mdb").ToString() + "\"";
            }
            else
            {
                // A 32-bit process (`IntPtr.Size` is 4) uses the Jet 4.0 provider for the same
                // file.
                dbpath = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + Path.Combine(projectPath, projectName + ".mdb").ToString() + "\"";
            }
            // This single connection is shared by every database call on this object and by the
            // transaction in `tran`.
            _Conn = new OleDbConnection(dbpath);
        }

        /// <summary>
        /// Creates a new project database by copying the template file "ECTpromise2006Project.mdb"
        /// from the application folder to `projectName + ".mdb"` in `projectPath`. The connection
        /// parameters play no part in this.
        /// </summary>
        public void CreateProjectDB(string ServerName, string UserName, string Password, string projectName, string projectPath)
        {
            // The template must exist in `BaseUtility.Utility.ApplicationPath`, or `CopyTo` throws
            // FileNotFoundException.
            FileInfo f = new FileInfo(Path.Combine(BaseUtility.Utility.ApplicationPath, "ECTpromise2006Project.mdb"));
            // `overwrite` is true, so an existing project file with the same name is replaced
            // without warning. `CopyTo` throws if `projectPath` does not exist.
            f.CopyTo(Path.Combine(projectPath, projectName + ".mdb"), true);

        }

        /// <summary>
        /// Treats `DatabaseName` as a file path and deletes that file. The other arguments are not
        /// used for file access.
        /// </summary>
        public void DB_Remove(string ServerName, string UserName, string Password, string DatabaseName)
        {
            // The existence check makes a missing file a silent no-op. `File.Delete` can still
            // throw if the file is locked, for example while `_Conn` has it open.
            if (File.Exists(DatabaseName))
                File.Delete(DatabaseName);
        }

        /// <summary>
        /// Stores the id in `m_projectId`, which is inherited from `ProjectDb`. `OpenConnection`
        /// overwrites the same field.
        /// </summary>
        public void SetProjectID(int id)
        {
            // Assigns only; it does not check the id or touch the connection.
            m_projectId = id;
        }
        

        #region vars

        /// <summary>
        /// Holds the value passed to `SetSaveFlag`. The parameter of the same name in
        /// `CreateDeviceByPara` hides this field inside that method.
        /// </summary>
        int saveflag = 0;
        #endregion

        /// <summary>
        /// Assigns `saveflag` and nothing else.
        /// </summary>
        public void SetSaveFlag(int id)
        {
            // The value is stored as given; no range is enforced.
            saveflag = id;
        }
        #region connection

        /// <summary>
        /// check the database connection
        /// </summary>
        /// <returns>if the connection is good, return true</returns>
        public bool validate()
        {
            // Opens and immediately closes the connection to prove that the provider and file are
            // reachable. If the connection is already open, `OleDbConnection.Open` throws
            // InvalidOperationException, so this returns false in that state even though the
            // connection works.
            try
            {
                // Throws if the provider is not registered for the current bitness or the .mdb
                // file is missing or locked; each case lands in the catch below.
                _Conn.Open();

                // Closes only when something is open, so a successful check leaves the connection
                // closed again.
                if (_Conn.State != ConnectionState.Closed)
                    _Conn.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Shows the error through `ErrorLog` instead of rethrowing, so callers only see
                // the false result.
                ErrorLog.ShowError(ex);

                return false;
            }
        }

        /// <summary>
        /// Null until the two-argument constructor runs. It is opened and closed explicitly by
        /// `OpenConnection` and `CloseConnection` and shared by all commands in this object.
        /// </summary>
        OleDbConnection _Conn = null;

        /// <summary>
        /// The current local transaction. It is set by `TransactionBegin` and cleared to null by
        /// commit or rollback. `exist` attaches it to its command, because OLE DB rejects a command
        /// on a connection that has a pending transaction unless the command carries that
        /// transaction.
        /// </summary>
        OleDbTransaction tran = null;

        /// <summary>
        /// open a database connection
        /// </summary>
        /// <returns>true if the connection was opened</returns>
        public bool OpenConnection(int id)
        {
            // The project id is recorded before the open attempt, so it is updated even when
            // `Open` throws afterwards.
            m_projectId = id;

            // Opens only when the state is not Open. Exceptions from `Open` (missing file, missing
            // provider) propagate to the caller rather than being logged.
            if (_Conn.State != ConnectionState.Open)
            {
                // Once open, the connection stays open until `CloseConnection` is called; nothing
                // here closes it on its own.
                _Conn.Open();
                // True means this call did the opening. False means the connection was already
                // open, which lets a caller close it only if it opened it.
                return true;
            }
            // Also returned when the connection was already open, so false does not signal an
            // error.
            return false;
        }

        /// <summary>
        /// Returns true only when this call closed an open connection. Returns false when the
        /// connection was already closed or closing failed.
        /// </summary>
        public bool CloseConnection()
        {
            try
            {
                // Any state other than Closed counts as open here, so a broken connection is
                // closed too.
                if (_Conn.State != ConnectionState.Closed)
                    _Conn.Close();
                else
                    return false;
                // Reached only after `Close` succeeded.
                return true;
            }
            catch (Exception ex)
            {
                // Logs the failure before retrying.
                ErrorLog.ShowError(ex);
                // Retries `Close` outside any try block, so a second failure escapes to the caller
                // instead of returning false.
                _Conn.Close();
                return false;
            }
        }

        /// <summary>
        /// Requires an open connection; `BeginTransaction` throws on a closed one. A second call
        /// while `tran` is still pending throws, because OLE DB does not support parallel
        /// transactions on one connection.
        /// </summary>
        public void TransactionBegin()
        {
            // Replaces whatever `tran` held. Only the newest transaction is reachable through this
            // object.
            tran = _Conn.BeginTransaction();
        }

        /// <summary>
        /// Same as the parameterless overload, but with the given isolation level, which the Access
        /// provider must support or the call throws.
        /// </summary>
        public void TransactionBegin(IsolationLevel level)
        {
            tran = _Conn.BeginTransaction(level);
        }

        /// <summary>
        /// Requires a prior `TransactionBegin`; with `tran` null this throws
        /// NullReferenceException.
        /// </summary>
        public void TransactionCommit()
        {
            tran.Commit();
            // Clearing `tran` means later commands from `exist` run without a transaction again.
            tran = null;
        }

        /// <summary>
        /// Requires a pending transaction, like commit.
        /// </summary>
        public void TransactionRollBack()
        {
            tran.Rollback();
            // Cleared so the next `TransactionBegin` starts fresh and `exist` stops attaching the
            // finished transaction.
            tran = null;
        }
        #endregion


        #region 数据库附加操作

        /// <summary>
        /// Reports database type 0 for this Access implementation.
        /// </summary>
        public int GetDBType()
        {
            // A fixed value; no query is made.
            return 0;
        }


        /// <summary>
        /// No version string is produced; callers receive null and must handle it.
        /// </summary>
        public string GetDBVersion()
        {
            return null;
        }

        /// <summary>
        /// Returns null; callers must not assume a product name is present.
        /// </summary>
        public string GetShortProductName()
        {
            return null;
        }


        #endregion

        #region exec SQL
        /// <summary>
        /// Runs the saved Access query named `"Create" + dbobjectname` and returns its result in a
        /// table named after the enum member. For example, a member named Foo runs "EXECUTE
        /// CreateFoo" into a table named "Foo".
        /// </summary>
        public DataTable CreateDataTable(ECTTYPE_ENUM dbobjectname)
        {
            // Any failure, such as a missing saved query, is shown through `ErrorLog` and turned
            // into a null return, so callers must check for null.
            try
            {
                // The table name comes from the enum text, not from the query, so callers can find
                // it by the `ECTTYPE_ENUM` member name.
                DataTable tab = new DataTable(dbobjectname.ToString());

                // EXECUTE is how Access SQL runs a stored query. The adapter takes the shared
                // `_Conn` but no transaction, so calling this while `tran` is pending makes the
                // command fail and return null.
                OleDbDataAdapter adapter = new OleDbDataAdapter("EXECUTE Create" + dbobjectname.ToString(), _Conn);
                // `Fill` opens the connection itself if it is closed and closes it again
                // afterwards; if the caller already opened it, it is left open.
                adapter.Fill(tab);
                // Contains whatever rows and columns the saved query produced, possibly none.
                return tab;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                // Null signals failure here; an empty result is returned as an empty table.
                return null;
            }

        }

        /// <summary>
        /// Does nothing with the statement; no SQL is executed.
        /// </summary>
        public void ExecuteSQL(string SQLStatement)
        {

        }

        /// <summary>
        /// The StringBuilder overload likewise executes nothing.
        /// </summary>
        public void ExecuteSQL(StringBuilder SQLStatement)
        {

        }

        /// <summary>
        /// No rows from `table` are written to `tableName`.
        /// </summary>
        public void InsertFromDataTable(string tableName, DataTable table)
        {

        }

        /// <summary>
        /// Deletes nothing for the given object name and id.
        /// </summary>
        public void DeleteObjectAndDesc(string objectname, int objectid)
        {

        }

        #endregion

        /// <summary>
        /// Always yields null, whatever the statement.
        /// </summary>
        public Object GetObjectBySQL(string SQLStatement)
        {
            return null;
        }

        /// <summary>
        /// Counts rows in the table named by `dbobjname` whose name column equals `name`. Returns
        /// true when the count is zero, and false when it is nonzero or the query fails.
        /// </summary>
        public bool exist(ECTTYPE_ENUM dbobjname, string name)
        {
            // The table name is concatenated from the enum member's text. Only the compared value
            // is passed as a parameter.
            string sql;
            // The table whose enum text is exactly "Part_number" is matched on its Part_Number
            // column; every other table is matched on a column called name.
            if (dbobjname.ToString() == "Part_number")
            {
                // For example, this produces "select count(*) from Part_number where
                // Part_Number=?".
                sql = "select count(*) from " + dbobjname.ToString() + " where Part_Number=?";
            }
            else
            {
                // For example, a member named Foo produces "select count(*) from Foo where
                // name=?".
                sql = "select count(*) from " + dbobjname.ToString() + " where name=?";
            }

            // `ExecuteScalar` does not open the connection, so `OpenConnection` must have been
            // called first or the catch below returns false.
            OleDbCommand com = new OleDbCommand(sql, _Conn);
            // Needed when a transaction is pending, because OLE DB refuses a command on that
            // connection without it. When `tran` is null, the command simply runs without a
            // transaction.
            com.Transaction = tran;
            // OLE DB binds parameters by position, so the "@name" label only fills the single `?`.
            // A null `name` is sent as an empty string so that a value is always bound.
            com.Parameters.AddWithValue("@name", name ?? string.Empty);
            object retObj;
            try
            {
                // Returns the single count value from the first column of the first row.
                retObj = com.ExecuteScalar();
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex);
                // A failed query reports false, the same result as a nonzero count, so callers
                // cannot tell the two apart.
                return false;
            }

            // Unboxing with `(int)` succeeds only if the provider returned a 32-bit integer; any
            // other boxed numeric type throws InvalidCastException here, outside the try block.
            if ((int)retObj == 0)
                return true;
            else
                return false;
        }

        #region 存储过程
        /// <summary>
        /// Runs no procedure. It returns an empty table named after `BRISATIXTable.DeviceSymbol`,
        /// whatever `ProcedureName` is.
        /// </summary>
        public DataTable GetTableByProcedure(string ProcedureName, ArrayList al)
        {
            return new DataTable(BRISATIXTable.DeviceSymbol.ToString());

        }

        /// <summary>
        /// Executes nothing for the given procedure and argument list.
        /// </summary>
        public void ExecuteProcedure(string ProcedureName, ArrayList al)
        {

        }

        /// <summary>
        /// Returns an empty DataSet with no tables, so callers indexing `Tables[0]` will fail.
        /// </summary>
        public DataSet ExecuteProcedure(string ProcedureName, string[] paraNames, string[] paraVals)
        {
            return new DataSet();
        }

        /// <summary>
        /// The generic overload returns null rather than an empty DataSet, unlike the string
        /// overload above.
        /// </summary>
        public DataSet ExecuteProcedure<T>(string ProcedureName, string[] paraNames, T[] paraVals)
        {
            return null;
        }
        #endregion


        #region ef

        /// <summary>
        /// Runs none of the given statements and fills none of the given tables.
        /// </summary>
        public void RunSqls(List<string> sqls, List<DataTable> lsDatatables)
        {
        }

        /// <summary>
        /// Performs no test run of the statements.
        /// </summary>
        public void TestSqls(List<string> sqls)
        {
        }
        #endregion

        #region 索引

        /// <summary>
        /// Sets the out prefix to an empty string, so callers build unprefixed table names.
        /// </summary>
        public void PrepareDbForComponentIndexing(string pwUserName, ref string tableNamePrefix)
        {
            // Assigned unconditionally, replacing whatever the caller passed in.
            tableNamePrefix = string.Empty;
        }

        #endregion

        /// <summary>
        /// The parameterless overload clears nothing.
        /// </summary>
        public void ClearCache()
        {
        }

        /// <summary>
        /// 清除特定的缓存信息
        /// </summary>
        /// <param name="cacheName">特定的缓存信息名称</param>
        public void ClearCache(string cacheName)
        {
            //遍历本对象中所有类型为NonPublic的域（访问类型为private的域）
            foreach (FieldInfo f in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                //在域属性里找到当前名称的域（比如 “_xxx_Symbol”） 
                if (f.Name == cacheName)
                {
                    //将找到的“域”变量的值设置成null，这样在它被访问的时候才会被重建出来
                    f.SetValue(this, null);
                    // Stops at the first match. Any matching non-public instance field is set to
                    // null, including `_Conn`, `tran` or `saveflag` if their names are passed;
                    // nulling `_Conn` breaks every later connection call.
                    break;
                }
            }

        }

        /// <summary>
        /// Returns an empty table named after `BRISATIXTable.DeviceSymbol`; neither flag affects
        /// the result.
        /// </summary>
        public DataTable GetDeviceSymbol(bool existsymb, bool groupBySubID)
        {

            // A new table has no columns or rows, so callers get an empty schema as well as no
            // data.
            DataTable deviceDT = new DataTable(BRISATIXTable.DeviceSymbol.ToString());

            // Returned without filling, so `Rows.Count` is always 0.
            return deviceDT;
        }

        /// <summary>
        /// Same empty DeviceSymbol table as `GetDeviceSymbol`.
        /// </summary>
        public DataTable GetDeviceSymbol2(bool existsymb)
        {
            return new DataTable(BRISATIXTable.DeviceSymbol.ToString());
        }

        /// <summary>
        /// Also uses the DeviceSymbol table name, not a parent-device name.
        /// </summary>
        public DataTable GetParentDeviceInfo()
        {
            return new DataTable(BRISATIXTable.DeviceSymbol.ToString());
        }

        /// <summary>
        /// None of the six filters reach a query; the result is an empty DeviceSymbol table.
        /// </summary>
        public DataTable GetDeviceInfo(string currdrawingmode, string ins, string loc, string deviceid, bool isterminal, bool iscase)
        {
            return new DataTable(BRISATIXTable.DeviceSymbol.ToString());
        }

        /// <summary>
        /// Returns an empty DeviceSymbol table for any symbol id or drawing mode.
        /// </summary>
        public DataTable GetDeviceSymbolBySymbolId(int symbolid, string drawingmode)
        {
            return new DataTable(BRISATIXTable.DeviceSymbol.ToString());
        }

        #region SymbolCP

        /// <summary>
        /// The SymbolCP lookups in this region each return a new empty table named after
        /// `BRISATIXTable.SymbolCP`.
        /// </summary>
        public DataTable GetSymbolCPByParentDevice(int parentdeviceid)
        {
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }

        /// <summary>
        /// Empty SymbolCP table for any device id.
        /// </summary>
        public DataTable GetSymbolCPByDevice(int deviceid)
        {
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }

        /// <summary>
        /// Empty SymbolCP table for any page id.
        /// </summary>
        public DataTable GetSymbolCPByPage(int pageid)
        {
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }

        /// <summary>
        /// The handle list is not read; the result is an empty SymbolCP table.
        /// </summary>
        public DataTable GetSymbolCPByentHandles(int symbolid, ArrayList enthandles)
        {
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }
        #endregion

        #region page

        /// <summary>
        /// Returns an empty Page table, so no next page number can be read from it.
        /// </summary>
        public DataTable GetNextPageNo(string sIns,string sLoc,string sDSet)
        {
            return new DataTable(BRISATIXTable.Page.ToString());
        }


        /// <summary>
        /// Empty table named after `BRISATIXTable.PageFormat`.
        /// </summary>
        public DataTable GetPageFormat()
        {
            return new DataTable(BRISATIXTable.PageFormat.ToString());
        }

        /// <summary>
        /// Null for every page format id; callers must handle the missing row.
        /// </summary>
        public DataRow GetPageFormatById(int pageformatid)
        {
            return null;

        }
        /// <summary>
        /// Returns an empty string rather than null for the size.
        /// </summary>
        public string GetPageFormatSizeById(int pageformatid)
        {
            return "";
        }


        /// <summary>
        /// The Page getters below all return new empty tables named after `BRISATIXTable.Page`.
        /// </summary>
        public DataTable GetPage()
        {
            return new DataTable(BRISATIXTable.Page.ToString());
        }

        /// <summary>
        /// Uses the literal table name "PageInfomation", spelled as shown; code that looks tables
        /// up by name must use this spelling.
        /// </summary>
        public DataTable GetPageInfo()
        {
            return new DataTable("PageInfomation");
        }

        /// <summary>
        /// Same empty "PageInfomation" table as `GetPageInfo`.
        /// </summary>
        public DataTable GetPageInfo1()
        {
            return new DataTable("PageInfomation");
        }

        /// <summary>
        /// The page id overload also returns the empty "PageInfomation" table.
        /// </summary>
        public DataTable GetPageInfo(int pageid)
        {
            return new DataTable("PageInfomation");
        }

   
        /// <summary>
        /// Empty Page table for any installation.
        /// </summary>
        public DataTable GetPage(int installationid)
        {
            return new DataTable(BRISATIXTable.Page.ToString());
        }

        /// <summary>
        /// Empty Page table for any installation and location pair.
        /// </summary>
        public DataTable GetPage(int installationid, int locationid)
        {
            return new DataTable(BRISATIXTable.Page.ToString());
        }

        /// <summary>
        /// Single-row lookups follow one pattern: build a table, then return its first row if any.
        /// A newly constructed table has no rows, so the null branch is always taken.
        /// </summary>
        public DataRow GetPageById(int pageid)
        {
            // Not filled from the database, so `Rows.Count` below is 0.
            DataTable tab = new DataTable(BRISATIXTable.Page.ToString());
            // The check prevents an IndexOutOfRangeException on `Rows[0]` for an empty table.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Same first-row pattern; the drawing set and name play no part, and the result is null.
        /// </summary>
        public DataRow GetPageByName(string ds, string name)
        {
            // Fresh Page table with no rows.
            DataTable tab = new DataTable(BRISATIXTable.Page.ToString());
            // Always false for a fresh table, so null is returned.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// The four-part name lookup also ends in null.
        /// </summary>
        public DataRow GetPageByName(string ins, string loc, string ds, string page)
        {
            // Fresh Page table with no rows.
            DataTable tab = new DataTable(BRISATIXTable.Page.ToString());
            // Zero rows, so null is returned.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;

        }
        /// <summary>
        /// The table is named "DrawingSetPages", not after a `BRISATIXTable` member.
        /// </summary>
        public DataTable GetPageByDrawingSet(int documentid)
        {
            // Empty for every document id.
            return new DataTable("DrawingSetPages");
        }

        /// <summary>
        /// Looks in an empty "FilePages" table and so returns null for any file name.
        /// </summary>
        public DataRow GetPageByFileName(string filename)
        {
            // Fresh table with no rows.
            DataTable tab = new DataTable("FilePages");
            // Always zero rows, so the result is null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region Description

        /// <summary>
        /// Empty table named after `BRISATIXTable.Description`.
        /// </summary>
        public DataTable GetDescription()
        {
            // No rows or columns are added.
            return new DataTable(BRISATIXTable.Description.ToString());
        }

        /// <summary>
        /// Returns null for any description id.
        /// </summary>
        public DataRow GetDescriptionById(int descriptionid)
        {
            // Fresh Description table with no rows.
            DataTable tab = new DataTable(BRISATIXTable.Description.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty Description table whatever the type and owner.
        /// </summary>
        public DataTable GetDescription(string type, int ownerId)
        {
            // No filter on type or owner is applied.
            return new DataTable(BRISATIXTable.Description.ToString());

        }

        /// <summary>
        /// Looks up one description by name, type and owner; the result is always null.
        /// </summary>
        public DataRow GetDescription(string name, string type, int ownerId)
        {
            // Fresh Description table with no rows.
            DataTable tab = new DataTable(BRISATIXTable.Description.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region Installation
        /// <summary>
        /// Empty table named after `BRISATIXTable.Installation`.
        /// </summary>
        public DataTable GetInstallation()
        {
            // No rows.
            return new DataTable(BRISATIXTable.Installation.ToString());
        }
        /// <summary>
        /// Returns null for any installation name.
        /// </summary>
        public DataRow GetInstallationByName(string name)
        {
            // Fresh Installation table.
            DataTable tab = new DataTable(BRISATIXTable.Installation.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Returns null for any installation id.
        /// </summary>
        public DataRow GetInstallationById(int instid)
        {
            // Fresh Installation table.
            DataTable tab = new DataTable(BRISATIXTable.Installation.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region Location
        /// <summary>
        /// Empty table named after `BRISATIXTable.Location`.
        /// </summary>
        public DataTable GetLocation()
        {
            // No rows.
            return new DataTable(BRISATIXTable.Location.ToString());
        }
        /// <summary>
        /// Empty Location table for any installation id.
        /// </summary>
        public DataTable GetLocation(int installationid)
        {
            // Installation id is not applied.
            return new DataTable(BRISATIXTable.Location.ToString());
        }
        /// <summary>
        /// Null for any location id.
        /// </summary>
        public DataRow GetLocationById(int locationid)
        {
            // Fresh Location table.
            DataTable tab = new DataTable(BRISATIXTable.Location.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Lookup by installation and location names; always null.
        /// </summary>
        public DataRow GetLocationByName(string ins, string loc)
        {
            // Fresh Location table.
            DataTable tab = new DataTable(BRISATIXTable.Location.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Lookup by location name within an installation id; always null.
        /// </summary>
        public DataRow GetLocationByName(string name, int insid)
        {
            // Fresh Location table.
            DataTable tab = new DataTable(BRISATIXTable.Location.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region device
        /// <summary>
        /// Empty table named after `BRISATIXTable.Device`.
        /// </summary>
        public DataTable GetDevice()
        {
            // No rows.
            return new DataTable(BRISATIXTable.Device.ToString());
        }

        /// <summary>
        /// Empty Device table for any type string.
        /// </summary>
        public DataTable GetDeviceByType(string type)
        {
            // Type filter not applied.
            return new DataTable(BRISATIXTable.Device.ToString());
        }

        /// <summary>
        /// Delegates to `GetDeviceByName3` with no cached device table, so both overloads share one
        /// result path and return null.
        /// </summary>
        public DataRow GetDeviceByName(int parentdeviceid, string name)
        {
            // Passing null for the table leaves `GetDeviceByName3` to supply its own table.
            return GetDeviceByName3(parentdeviceid, name, null);
        }
        /// <summary>
        /// The `dtDevice` argument is not searched; a fresh Device table is checked instead, giving
        /// null.
        /// </summary>
        public DataRow GetDeviceByName3(int parentdeviceid, string name, DataTable dtDevice)
        {
            // Fresh Device table with no rows.
            DataTable tab = new DataTable(BRISATIXTable.Device.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// 获取已建父设备
        /// </summary>
        /// <returns>已建父设备信息</returns>
        public DataTable GetParentDevice()
        {
            // Empty table named after `BRISATIXTable.ParentDevice`.
            return new DataTable(BRISATIXTable.ParentDevice.ToString());
        }

        /// <summary>
        /// Empty ParentDevice table for any installation.
        /// </summary>
        public DataTable GetParentDevice(int installationid)
        {
            // No filter applied.
            return new DataTable(BRISATIXTable.ParentDevice.ToString());
        }

        /// <summary>
        /// Empty ParentDevice table for any location and installation.
        /// </summary>
        public DataTable GetParentDevice(int locationid, int installationid)
        {
            // No filter applied.
            return new DataTable(BRISATIXTable.ParentDevice.ToString());
        }

        /// <summary>
        /// Null for any device id.
        /// </summary>
        public DataRow GetDeviceById(int devid)
        {
            // Fresh Device table.
            DataTable tab = new DataTable(BRISATIXTable.Device.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Neither passed table is searched; the result is null.
        /// </summary>
        public DataRow GetDevice3(int parentdeviceid, string role, string corename, string mode, string subid, DataTable dtDevice, DataTable dtSymbol)
        {
            // Fixed null result.
            return null;
        }

        /// <summary>
        /// Same null result as `GetDevice3`, without the cached tables.
        /// </summary>
        public DataRow GetDevice2(int parentdeviceid, string role, string corename, string mode, string subid)
        {
            // Fixed null result.
            return null;
        }
        /// <summary>
        /// Null for any parent device id.
        /// </summary>
        public DataRow GetParentDeviceById(int parentdeviceid)
        {
            // Fresh ParentDevice table.
            DataTable tab = new DataTable(BRISATIXTable.ParentDevice.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Lookup by device name within a location; always null.
        /// </summary>
        public DataRow GetParentDeviceByName(string devicename, int locationid)
        {
            // Fresh ParentDevice table.
            DataTable tab = new DataTable(BRISATIXTable.ParentDevice.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty Device table for any parent device.
        /// </summary>
        public DataTable GetDeviceFromParentDevice(int parentdeviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Device.ToString());
        }

        /// <summary>
        /// Null for any symbol id.
        /// </summary>
        public DataRow GetDeviceBySymbol(int symbolid)
        {
            // Fresh Device table.
            DataTable tab = new DataTable(BRISATIXTable.Device.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;

        }

        /// <summary>
        /// Parent device lookup by symbol; always null.
        /// </summary>
        public DataRow GetParentDeviceBySymbol(int symbolid)
        {
            // Fresh ParentDevice table.
            DataTable tab = new DataTable(BRISATIXTable.ParentDevice.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;

        }

        /// <summary>
        /// Empty ParentDevice table for any name fragment.
        /// </summary>
        public DataTable GetParentDeviceInName(string devicename)
        {
            // No rows.
            return new DataTable(BRISATIXTable.ParentDevice.ToString());
        }

        /// <summary>
        /// Same result as the other single-row lookups, but written as an early null return on an
        /// empty table.
        /// </summary>
        public DataRow GetParentDevice(string insname, string locname, string devname)
        {
            // Fresh ParentDevice table.
            DataTable tab = new DataTable(BRISATIXTable.ParentDevice.ToString());
            // Zero rows, so the early return fires.
            if (tab.Rows.Count == 0)
                return null;
            // Not reached for a freshly built table.
            return tab.Rows[0];
        }

        /// <summary>
        /// Empty ParentDevice table whatever names are passed.
        /// </summary>
        public DataTable GetTempParentDevice(string insname, string locname, string devname)
        {
            // No rows.
            return new DataTable(BRISATIXTable.ParentDevice.ToString());
        }
        #endregion


        #region Drawingset
        /// <summary>
        /// Empty table named after `BRISATIXTable.DrawingSet`.
        /// </summary>
        public DataTable GetDrawingSet()
        {
            // No rows.
            return new DataTable(BRISATIXTable.DrawingSet.ToString());
        }
        /// <summary>
        /// Null for any drawing set name.
        /// </summary>
        public DataRow GetDrawingSetByName(string name)
        {
            // Fresh DrawingSet table.
            DataTable tab = new DataTable(BRISATIXTable.DrawingSet.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Null for any drawing set id.
        /// </summary>
        public DataRow GetDrawingSetById(int DrawingSetid)
        {
            // Fresh DrawingSet table.
            DataTable tab = new DataTable(BRISATIXTable.DrawingSet.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region symbol
        /// <summary>
        /// The Symbol getters in this region return empty tables named after
        /// `BRISATIXTable.Symbol`, or null rows.
        /// </summary>
        public DataTable GetSymbol()
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Flags and page id do not filter anything; the result is empty.
        /// </summary>
        public DataTable GetWiringCableSymbol(bool iswiring, bool iscablexref, int pageid)
        {
            // Fresh Symbol table.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Empty Symbol table for any type.
        /// </summary>
        public DataTable GetSymbolByType(string type)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }
        /// <summary>
        /// Handle-and-page lookup; always null.
        /// </summary>
        public DataRow GetSymbolByHandle(string handle, int pageid)
        {
            // Fresh Symbol table.
            DataTable tab = new DataTable(BRISATIXTable.Symbol.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Null for any symbol id.
        /// </summary>
        public DataRow GetSymbolById(int symbolid)
        {
            // Fresh Symbol table.
            DataTable tab = new DataTable(BRISATIXTable.Symbol.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Fixed null for any device path, role or page.
        /// </summary>
        public DataRow GetSymbolByDevice(string ins, string loc, string dev, string subid, string role, int pageid)
        {
            // No table is built.
            return null;
        }

        /// <summary>
        /// Same as `GetSymbolByDevice` with a core name; fixed null.
        /// </summary>
        public DataRow GetSymbolByDevice2(string ins, string loc, string dev, string subid, string role, string coreName, int pageid)
        {
            // No table is built.
            return null;

        }
        /// <summary>
        /// Empty Symbol table for any device id.
        /// </summary>
        public DataTable GetSymbolFromDevice(int deviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Empty Symbol table for any parent device.
        /// </summary>
        public DataTable GetSymbolFromParentDevice(int parentdeviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// The page-scoped overload is also empty.
        /// </summary>
        public DataTable GetSymbolFromParentDevice(int pageid, int parentdeviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Empty Symbol table for any line id.
        /// </summary>
        public DataTable GetSymbolFromLine(int lineid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// The rectangle from (x1, y1) to (x2, y2) is not tested against anything; the result is
        /// empty.
        /// </summary>
        public DataTable GetSymbolInnerBox(double x1, double y1, double x2, double y2, int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Fixed null for any location, tag or point text.
        /// </summary>
        public DataRow GetSymbolForWireLinkXRef(int locid, string devtag, string cptext)
        {
            // No table is built.
            return null;
        }

        /// <summary>
        /// Returns -1 for every line, type and mode, which callers must treat as no point found.
        /// </summary>
        public int GetSymbolCPIDFromLine(int lineid, string symboltype, PotentialBranchMode mode)
        {
            // Constant result.
            return -1;
        }

        /// <summary>
        /// Empty Symbol table for any parent device.
        /// </summary>
        public DataTable GetTempSymbol(int parentdeviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Empty Symbol table for any page.
        /// </summary>
        public DataTable GetSymbolFromPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Also an empty Symbol table, with no extra info columns.
        /// </summary>
        public DataTable GetSymbolInfoByPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }
        /// <summary>
        /// Empty Symbol table for any field id.
        /// </summary>
        public DataTable GetSymbolFromField(int fieldid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }
        /// <summary>
        /// Empty Symbol table for any column text.
        /// </summary>
        public DataTable GetSymbolFromColumn(string pagecolumn)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }
        /// <summary>
        /// Empty Symbol table for any rung text.
        /// </summary>
        public DataTable GetSymbolFromRung(string lineno)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        /// <summary>
        /// Empty Symbol table for any column and rung pair.
        /// </summary>
        public DataTable GetSymbolFromColumnRung(string pagecolumn, string lineno)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }
        #endregion

        #region symbol attribute

        /// <summary>
        /// Empty table named after `BRISATIXTable.SymbolAttribute`.
        /// </summary>
        public DataTable GetSymbolAttribute()
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolAttribute.ToString());
        }

        /// <summary>
        /// Empty SymbolAttribute table for any page.
        /// </summary>
        public DataTable GetSymbolAttributeByPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolAttribute.ToString());
        }

        /// <summary>
        /// Attribute lookup by symbol and name; always null.
        /// </summary>
        public DataRow GetSymbolAttribute(int symbolid, string name)
        {
            // Fresh SymbolAttribute table.
            DataTable tab = new DataTable(BRISATIXTable.SymbolAttribute.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Null for any attribute id.
        /// </summary>
        public DataRow GetSymbolAttributeById(int attrid)
        {
            // Fresh SymbolAttribute table.
            DataTable tab = new DataTable(BRISATIXTable.SymbolAttribute.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Wraps table creation in try/catch; on success it returns an empty SymbolAttribute table
        /// for any symbol id.
        /// </summary>
        public DataTable GetSymbolAttributeFromSymbolId(int symbol_id)
        {
            // A failure is logged and mapped to null, so callers should check for both null and an
            // empty table.
            try
            {
                // No rows or columns.
                return new DataTable(BRISATIXTable.SymbolAttribute.ToString());

            }
            catch (Exception ex)
            {
                // Shown to the user through `ErrorLog`.
                ErrorLog.ShowError(ex);
                // Null only on an exception.
                return null;
            }
        }
        #endregion

        #region Field
        /// <summary>
        /// Empty table named after `BRISATIXTable.Field`.
        /// </summary>
        public DataTable GetField()
        {
            // No rows.
            return new DataTable(BRISATIXTable.Field.ToString());
        }

        /// <summary>
        /// Looks in an empty BlkInfo table, so any block name gives null.
        /// </summary>
        public DataRow GetBlkInfo(string name)
        {
            // Fresh BlkInfo table.
            DataTable tab = new DataTable(BRISATIXTable.BlkInfo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// The block name list is not applied; the result is an empty table named after
        /// `BlkCpPotGroupXml`.
        /// </summary>
        public DataTable GetBlkCpPotGroupXml(List<string> blkNames)
        {
            // No rows.
            return new DataTable(BRISATIXTable.BlkCpPotGroupXml.ToString());
        }

        /// <summary>
        /// Empty table named after `BRISATIXTable.FamilyCpPotGroupXml`.
        /// </summary>
        public DataTable GetFamilyCpPotGroupXml()
        {
            // No rows.
            return new DataTable(BRISATIXTable.FamilyCpPotGroupXml.ToString());
        }

        #endregion

        #region Branch
        /// <summary>
        /// Empty table named after `BRISATIXTable.Branch`.
        /// </summary>
        public DataTable GetBranch()
        {
            // No rows.
            return new DataTable(BRISATIXTable.Branch.ToString());
        }

        /// <summary>
        /// Empty Branch table for any potential id.
        /// </summary>
        public DataTable GetBranchByPotential(int potentialid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Branch.ToString());
        }

        /// <summary>
        /// Null for any branch id.
        /// </summary>
        public DataRow GetBranchById(int branchid)
        {
            // Fresh Branch table.
            DataTable tab = new DataTable(BRISATIXTable.Branch.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty Branch table for any connection point id.
        /// </summary>
        public DataTable GetBranchBycpid(int cpid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Branch.ToString());
        }

        /// <summary>
        /// Builds its table under the Potential name rather than Branch; with no rows it still
        /// returns null.
        /// </summary>
        public DataRow GetBranchByLogicalLineId(int lineid)
        {
            // Fresh Potential table.
            DataTable tab = new DataTable(BRISATIXTable.Potential.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        #endregion


        #region terminal jumper
        /// <summary>
        /// Empty table named after `BRISATIXTable.TerminalJumper`.
        /// </summary>
        public DataTable GetTerminalJumper()
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalJumper.ToString());
        }

        /// <summary>
        /// Null for any jumper id.
        /// </summary>
        public DataRow GetTerminalJumperById(int tjid)
        {
            // Fresh TerminalJumper table.
            DataTable tab = new DataTable(BRISATIXTable.TerminalJumper.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region crossrefsymbol
        /// <summary>
        /// Uses the enum member `CorssRefSymbol`, spelled as shown, as the table name.
        /// </summary>
        public DataTable GetCrossRefSymbol()
        {
            // No rows.
            return new DataTable(BRISATIXTable.CorssRefSymbol.ToString());
        }

        /// <summary>
        /// Lookup by symbol name, subtype and referenced symbol; always null.
        /// </summary>
        public DataRow GetCrossRefSymbol(string symname, string subtype, int refsymbolid)
        {
            // Fresh CorssRefSymbol table.
            DataTable tab = new DataTable(BRISATIXTable.CorssRefSymbol.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Null for any cross-reference id.
        /// </summary>
        public DataRow GetCrossRefSymbolById(int crossrefid)
        {
            // Fresh CorssRefSymbol table.
            DataTable tab = new DataTable(BRISATIXTable.CorssRefSymbol.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty CorssRefSymbol table for any device.
        /// </summary>
        public DataTable GetCrossRefFromDevice(int deviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.CorssRefSymbol.ToString());
        }

        /// <summary>
        /// Empty CorssRefSymbol table for any page.
        /// </summary>
        public DataTable GetCrossRefFromPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.CorssRefSymbol.ToString());
        }

        /// <summary>
        /// The subtype overload is also empty.
        /// </summary>
        public DataTable GetCrossRefFromPage(int pageid, string subtype)
        {
            // No rows.
            return new DataTable(BRISATIXTable.CorssRefSymbol.ToString());
        }
        #endregion

        #region field
        /// <summary>
        /// Empty Field table for any page.
        /// </summary>
        public DataTable GetFieldFromPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Field.ToString());
        }

        /// <summary>
        /// Empty Field table for any location.
        /// </summary>
        public DataTable GetFieldFromLoc(int locid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Field.ToString());
        }

        /// <summary>
        /// Empty Field table for any installation.
        /// </summary>
        public DataTable GetFieldFromIns(int insid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Field.ToString());
        }

        /// <summary>
        /// Handle-and-page field lookup; always null.
        /// </summary>
        public DataRow GetFieldByHandle(string handle, int pageid)
        {
            // Fresh Field table.
            DataTable tab = new DataTable(BRISATIXTable.Field.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Null for any field id.
        /// </summary>
        public DataRow GetFieldById(int id)
        {
            // Fresh Field table.
            DataTable tab = new DataTable(BRISATIXTable.Field.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Text-handle lookup; always null.
        /// </summary>
        public DataRow GetFieldByTextHandle(string handle, int pageid)
        {
            // Fresh Field table.
            DataTable tab = new DataTable(BRISATIXTable.Field.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }


        #endregion

        #region 成本控制
        /// <summary>
        /// Empty table named after `BRISATIXTable.PartNumbers`.
        /// </summary>
        public DataTable GetPartNo()
        {
            // No rows.
            return new DataTable(BRISATIXTable.PartNumbers.ToString());
        }

        /// <summary>
        /// Empty table named after `BRISATIXTable.PartNumberdata`.
        /// </summary>
        public DataTable GetPartNumberData()
        {
            // No rows.
            return new DataTable(BRISATIXTable.PartNumberdata.ToString());
        }

        /// <summary>
        /// Delegates to `GetPartNo3` with no cached table, so both overloads return the same null.
        /// </summary>
        public DataRow GetPartNo2(string partno)
        {
            // Null table argument, as in the other two-step lookups.
            return GetPartNo3(partno, null);
        }

        /// <summary>
        /// `dtPartNumber` is not searched; a fresh PartNumber table is checked, giving null.
        /// </summary>
        public DataRow GetPartNo3(string partno, DataTable dtPartNumber)
        {
            // Fresh PartNumber table.
            DataTable tab = new DataTable(BRISATIXTable.PartNumber.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty table named after `BRISATIXTable.SparePartNumber`.
        /// </summary>
        public DataTable GetSparePartNumber()
        {
            // No rows.
            return new DataTable(BRISATIXTable.SparePartNumber.ToString());
        }

        /// <summary>
        /// Empty table named after `BRISATIXTable.DevicePartNo`.
        /// </summary>
        public DataTable GetDevicePartNo()
        {
            // No rows.
            return new DataTable(BRISATIXTable.DevicePartNo.ToString());
        }

        /// <summary>
        /// Empty DevicePartNo table for any page.
        /// </summary>
        public DataTable GetDevicePartNoByPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.DevicePartNo.ToString());
        }

        /// <summary>
        /// Empty DevicePartNo table for any device.
        /// </summary>
        public DataTable GetDevicePartNo(int deviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.DevicePartNo.ToString());
        }

        /// <summary>
        /// Empty DevicePartNo table for any symbol.
        /// </summary>
        public DataTable GetDevicePartNoBySymbol(int symbolid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.DevicePartNo.ToString());
        }


        /// <summary>
        /// Null for any device part number id.
        /// </summary>
        public DataRow GetDevicePartNoById(int devicePartNoid)
        {
            // Fresh DevicePartNo table.
            DataTable tab = new DataTable(BRISATIXTable.DevicePartNo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion

        #region Parent Device Attribute
        /// <summary>
        /// Uses a table with an empty name; with no rows, the result is null for any parent device
        /// and attribute name.
        /// </summary>
        public DataRow GetParentDeviceAttribute(int parentdeviceid, string name)
        {
            // An empty string is accepted as a DataTable name.
            DataTable tab = new DataTable("");
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Unlike the row lookups beside it, this names the table after
        /// `BRISATIXTable.ParentDeviceAttribute`.
        /// </summary>
        public DataTable GetParentDeviceAttribute(int parentdeviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.ParentDeviceAttribute.ToString());
        }

        /// <summary>
        /// Null for any attribute id.
        /// </summary>
        public DataRow GetParentDeviceAttributeByID(int attributeid)
        {
            // Fresh unnamed table.
            DataTable tab = new DataTable("");
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        #endregion



        #region report

        /// <summary>
        /// Uses the enum member `SymnolCP`, spelled as shown, for the table name.
        /// </summary>
        public DataTable GetDeviceInfoWithoutSymbol()
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymnolCP.ToString());
        }



        /// <summary>
        /// Also uses `SymnolCP`, while the overload taking a symbol id uses `SymbolCP`.
        /// </summary>
        public DataTable GetSymbolCP()
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymnolCP.ToString());
        }

        /// <summary>
        /// The point (x, y) is not matched against anything; the result is an empty SymbolCP table.
        /// </summary>
        public DataTable GetSymbolCPFromXY(double x, double y, int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }

        /// <summary>
        /// Empty SymbolCP table for any page.
        /// </summary>
        public DataTable GetSymbolCPFromPageByType(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }
        /// <summary>
        /// Empty SymbolCP table for any point and page.
        /// </summary>
        public DataTable GetSymbolTypeFromCPXY(double x, double y, int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }

        /// <summary>
        /// No sorting or range filtering with `min`, `max` or `endvalue` takes place; the result is
        /// an empty `SymnolCP` table.
        /// </summary>
        public DataTable GetSortedSymbolCP(int pageid, double min, double max, bool isx, bool isascending, double endvalue)
        {

            // No rows.
            return new DataTable(BRISATIXTable.SymnolCP.ToString());
        }

        /// <summary>
        /// Empty SymbolCP table for any symbol id.
        /// </summary>
        public DataTable GetSymbolCP(int symbolid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolCP.ToString());
        }
        /// <summary>
        /// Null for any connection point id.
        /// </summary>
        public DataRow GetSymbolCPById(int cpid)
        {
            // Fresh SymbolCP table.
            DataTable tab = new DataTable(BRISATIXTable.SymbolCP.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Null for any symbol part number id.
        /// </summary>
        public DataRow GetSymbolPartNoById(int symbolpartnoid)
        {
            // Fresh SymbolPartNo table.
            DataTable tab = new DataTable(BRISATIXTable.SymbolPartNo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }
        /// <summary>
        /// Empty SymbolPartNo table for any symbol.
        /// </summary>
        public DataTable GetSymbolPartNoBySymbol(int symbolid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolPartNo.ToString());
        }

        /// <summary>
        /// Empty SymbolPartNo table for any page.
        /// </summary>
        public DataTable GetSymbolPartNoByPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolPartNo.ToString());
        }

        /// <summary>
        /// Empty SymbolPartNo table for any device.
        /// </summary>
        public DataTable GetSymbolPartNoByDevice(int deviceid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.SymbolPartNo.ToString());
        }

        /// <summary>
        /// Null for any project id.
        /// </summary>
        public DataRow GetProjectById(int projectid)
        {
            // Fresh table named "project".
            DataTable tab = new DataTable("project");
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Device lookup by installation, location, id and sub id; always null.
        /// </summary>
        public DataRow GetDeviceByName2(string ins, string loc, string devid, string subid)
        {
            // Fresh Device table.
            DataTable tab = new DataTable(BRISATIXTable.Device.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }




        #endregion


        #region Logical Line

        /// <summary>
        /// Empty table named "LogicalLine".
        /// </summary>
        public DataTable GetLogicalLine()
        {
            // No rows.
            return new DataTable("LogicalLine");
        }

        /// <summary>
        /// Empty "LogicalLine" table for any page.
        /// </summary>
        public DataTable GetLogicalLineForPage(int pageid)
        {

            // No rows.
            return new DataTable("LogicalLine");
        }

        /// <summary>
        /// Empty "LogicalLine" table for any potential.
        /// </summary>
        public DataTable GetLogicalLineByPotential(int potentialid)
        {
            // No rows.
            return new DataTable("LogicalLine");

        }

        /// <summary>
        /// Null for any line id.
        /// </summary>
        public DataRow GetLogicalLineById(int lineid)
        {
            // Fresh "LogicalLine" table.
            DataTable tab = new DataTable("LogicalLine");
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Handle-and-page line lookup; always null.
        /// </summary>
        public DataRow GetLogicalLineByHandle(string handle, int pageid)
        {
            // Fresh "LogicalLine" table.
            DataTable tab = new DataTable("LogicalLine");
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Uses the enum member `Logicalline` for the name, where the other line getters use the
        /// literal "LogicalLine".
        /// </summary>
        public DataTable GetLogicalLineFromXY(double x, double y, int pageid, bool bIncludeLineInner)
        {
            // No rows, whatever the point or the inner-line flag.
            return new DataTable(BRISATIXTable.Logicalline.ToString());

        }

        /// <summary>
        /// Returns -1 for any segment and page, meaning no line id.
        /// </summary>
        public int GetLogicalLineIDFromXY(double x1, double y1, double x2, double y2, int pageid)
        {

            // Constant result.
            return -1;

        }

        /// <summary>
        /// Empty `Logicalline` table for any line id.
        /// </summary>
        public DataTable GetLogicalLineByLine(int lineid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Logicalline.ToString());
        }
        #endregion

        /// <summary>
        /// Returns null instead of an empty table when there are no rows, which is always the case
        /// here, so callers must check for null.
        /// </summary>
        public DataTable GetTableBySQL(string SQLStatement)
        {
            // Fresh table named "MyTable"; the SQL is not run.
            DataTable tab = new DataTable("MyTable");
            // Zero rows, so the null branch is taken.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab;
        }

        /// <summary>
        /// Unlike `GetTableBySQL`, returns the empty table itself rather than null.
        /// </summary>
        public DataTable GetTableBySQL2(string SQLStatement)
        {
            // No rows.
            return new DataTable("MyTable");
        }
        /// <summary>
        /// No reader is created; callers get null and must not call `Read` on it.
        /// </summary>
        public IDataReader GetReaderBySql(string sql)
        {

            // Constant null.
            return null;
        }



        /// <summary>
        /// Returns the first row of an empty "MyTable", so the result is null.
        /// </summary>
        public DataRow GetRowBySQL(string SQLStatement)
        {

            // Fresh table; the SQL is not run.
            DataTable tab = new DataTable("MyTable");
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];

        }

        /// <summary>
        /// Null for any text id.
        /// </summary>
        public DataRow GetWireNoTextById(int textid)
        {
            // Fresh WireNoText table.
            DataTable tab = new DataTable(BRISATIXTable.WireNoText.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Null for any line id.
        /// </summary>
        public DataRow GetOneWireNoTextByLineId(int lineid)
        {
            // Fresh WireNoText table.
            DataTable tab = new DataTable(BRISATIXTable.WireNoText.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty WireNoText table for any line.
        /// </summary>
        public DataTable GetAllWireNoTextByLineId(int lineid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.WireNoText.ToString());
        }

        /// <summary>
        /// Null for any page potential id.
        /// </summary>
        public DataRow GetWireNoTextByPagePotentialID(int pagepotentialid)
        {
            // Fresh WireNoText table.
            DataTable tab = new DataTable(BRISATIXTable.WireNoText.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// The mode overload is also empty.
        /// </summary>
        public DataTable GetAllWireNoTextByLineId(int lineid, PotentialBranchMode mode)
        {
            // No rows.
            return new DataTable(BRISATIXTable.WireNoText.ToString());
        }

        /// <summary>
        /// Wire number lookup from a branch; always null.
        /// </summary>
        public DataRow GetWireNoFromBranch(int lineid, PotentialBranchMode mode)
        {
            // Fresh WireNoText table.
            DataTable tab = new DataTable(BRISATIXTable.WireNoText.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Uses the WireProperty table name; with no rows, the result is null.
        /// </summary>
        public DataRow GetFullWirePropertyFromBranch(int lineid, PotentialBranchMode mode)
        {
            // Fresh WireProperty table.
            DataTable tab = new DataTable(BRISATIXTable.WireProperty.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Handle-and-page wire text lookup; always null.
        /// </summary>
        public DataRow GetWireNoTextByHandle(string handle, int pageid)
        {
            // Fresh WireNoText table.
            DataTable tab = new DataTable(BRISATIXTable.WireNoText.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty WireNoText table.
        /// </summary>
        public DataTable GetWireNoText()
        {

            // No rows.
            return new DataTable(BRISATIXTable.WireNoText.ToString());
        }

        /// <summary>
        /// Same empty WireNoText table as `GetWireNoText`.
        /// </summary>
        public DataTable GetWireNoTextInfo()
        {

            // No rows.
            return new DataTable(BRISATIXTable.WireNoText.ToString());
        }

        /// <summary>
        /// No sorting by text name or mode; the result is an empty WireNoText table.
        /// </summary>
        public DataTable GetSortedWireNoTag(string textname, string mode, bool isOverInsLoc)
        {
            // No rows.
            return new DataTable(BRISATIXTable.WireNoText.ToString());

        }

        /// <summary>
        /// Empty WireNoText table for any page.
        /// </summary>
        public DataTable GetWireNoTextFromPage(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.WireNoText.ToString());
        }

        /// <summary>
        /// Reads the clock from the database rather than the local machine by running Access's
        /// `Now()` function on the shared connection.
        /// </summary>
        public DateTime GetNow()
        {
            // `ExecuteScalar` needs `_Conn` already open. No transaction is attached, so OLE DB
            // rejects this command while a transaction from `TransactionBegin` is pending. The
            // scalar result is converted with `Convert.ToDateTime`.
            return Convert.ToDateTime(new OleDbCommand("SELECT Now()", _Conn).ExecuteScalar());
        }

        #region report

        /// <summary>
        /// The report methods in this region return new empty tables; most are named after
        /// `BRISATIXTable.BillofMaterials`.
        /// </summary>
        public DataTable rep_BillofMaterials(int projectid) { return new DataTable(BRISATIXTable.BillofMaterials.ToString()); }

        /// <summary>
        /// Empty BillofMaterials table for any project.
        /// </summary>
        public DataTable rep_QtyOfBOM(int projectid) { return new DataTable(BRISATIXTable.BillofMaterials.ToString()); }

        /// <summary>
        /// Empty BillofMaterials table for any project.
        /// </summary>
        public DataTable rep_QtyOfBOMIncludeACK(int projectid) { return new DataTable(BRISATIXTable.BillofMaterials.ToString()); }

        /// <summary>
        /// The wire list also uses the BillofMaterials name.
        /// </summary>
        public DataTable rep_WireList(int projectid) { return new DataTable(BRISATIXTable.BillofMaterials.ToString()); }

        /// <summary>
        /// Returns an empty table with an empty name.
        /// </summary>
        public DataTable rep_CableList(int projectid) { return new DataTable(""); }

        /// <summary>
        /// Empty, unnamed table.
        /// </summary>
        public DataTable rep_FieldWireList(int projectid) { return new DataTable(""); }

        /// <summary>
        /// Empty, unnamed table.
        /// </summary>
        public DataTable rep_CableConnectionInfo(int projectid) { return new DataTable(""); }

        /// <summary>
        /// Empty BillofMaterials table.
        /// </summary>
        public DataTable rep_TerminalStrips() { return new DataTable(BRISATIXTable.BillofMaterials.ToString()); }

        /// <summary>
        /// Empty BillofMaterials table.
        /// </summary>
        public DataTable rep_DimensionList() { return new DataTable(BRISATIXTable.BillofMaterials.ToString()); }



        #endregion

        /// <summary>
        /// Null for any connection point id.
        /// </summary>
        public DataRow rep_GetFromToByCPID(int cpid)
        {
            // Fresh GetFromTo table.
            DataTable tab = new DataTable(BRISATIXTable.GetFromTo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Null for any symbol id.
        /// </summary>
        public DataRow rep_DeviceWithoutParent(int symbolid)
        {
            // Fresh DeviceWithoutParent table.
            DataTable tab = new DataTable(BRISATIXTable.DeviceWithoutParent.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty PotentialGroup table whatever family, subtype or handle is passed.
        /// </summary>
        public DataTable GetSamePotentialGroupByDev(string family, string subtype, string enthandle)
        {
            // No rows.
            return new DataTable(BRISATIXTable.PotentialGroup.ToString());
        }

        /// <summary>
        /// Empty TerminalParentDevice table for any parent device and type.
        /// </summary>
        public DataTable GetTerminalParentDevice(int ParentDeviceId, string type)
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalParentDevice.ToString());
        }

        /// <summary>
        /// Empty TerminalParentDeviceForOrder table.
        /// </summary>
        public DataTable GetTerminalParentDeviceForOrder(int ParentDeviceId)
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalParentDeviceForOrder.ToString());
        }


        /// <summary>
        /// 获取设备的接线目标信息(目标PID, 目标CP的X坐标+Y坐标, 目标页，目标页分区
        /// </summary>
        /// <param name="ParentDeviceId">父设备ID</param>
        /// <returns>接线目标信息</returns>
        public DataTable GetTerminalTargetInfo(int ParentDeviceId)
        {
            // Returns an empty TerminalParentDevice table, so no target rows are produced.
            return new DataTable(BRISATIXTable.TerminalParentDevice.ToString());
        }

        /// <summary>
        /// Empty TerminalParentDevice table.
        /// </summary>
        public DataTable GetTerminalWireNoByBranch(int ParentDeviceId)
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalParentDevice.ToString());
        }

        /// <summary>
        /// Same empty table as the branch variant.
        /// </summary>
        public DataTable GetTerminalWireNoByPotential(int ParentDeviceId)
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalParentDevice.ToString());
        }

        /// <summary>
        /// Empty TerminalDevice table.
        /// </summary>
        public DataTable GetTerminalPinPlugParentDevice()
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalDevice.ToString());
        }

        /// <summary>
        /// Empty TerminalCable table.
        /// </summary>
        public DataTable GetTerminalofCable()
        {
            // No rows.
            return new DataTable(BRISATIXTable.TerminalCable.ToString());
        }

        /// <summary>
        /// Null for any connection point id.
        /// </summary>
        public DataRow GetInsLocBySymbolCP(int cpid)
        {
            // Fresh InsLoc table.
            DataTable tab = new DataTable(BRISATIXTable.InsLoc.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0) return tab.Rows[0];
            else return null;
        }


        /// <summary>
        /// Empty Symbol table.
        /// </summary>
        public DataTable GetParentDeviceSymbol()
        {



            // No rows.
            return new DataTable(BRISATIXTable.Symbol.ToString());
        }

        #region rev

        /// <summary>
        /// Uses the Cable table name; empty for any line and symbol type.
        /// </summary>
        public DataTable GetSymbolOnLine(int logicallineid, string symtype)
        {
            // No rows.
            return new DataTable(BRISATIXTable.Cable.ToString());
        }

        /// <summary>
        /// Empty RevProject table for any project.
        /// </summary>
        public DataTable GetRevProject(int projid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.RevProject.ToString());
        }

        /// <summary>
        /// Empty RevPage table for any project.
        /// </summary>
        public DataTable GetRevPage(int projid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.RevPage.ToString());
        }

        /// <summary>
        /// Null for any revision project id.
        /// </summary>
        public DataRow GetRevProjectByid(int revprojectid)
        {
            // Fresh RevProject table.
            DataTable tab = new DataTable(BRISATIXTable.RevProject.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Checks a fresh Project table rather than RevProject, so the result is null.
        /// </summary>
        public DataRow GetCurrentRevProject(int prjid)
        {
            // No rows.
            DataTable tab = new DataTable(BRISATIXTable.Project.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Null for any revision page id.
        /// </summary>
        public DataRow GetRevPageByid(int revpageid)
        {
            // Fresh RevPage table.
            DataTable tab = new DataTable(BRISATIXTable.RevPage.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count > 0)
                return tab.Rows[0];
            else return null;
        }

        /// <summary>
        /// Empty RevPage table for any page.
        /// </summary>
        public DataTable GetRevPageBypageid(int pageid)
        {
            // No rows.
            return new DataTable(BRISATIXTable.RevPage.ToString());
        }

        /// <summary>
        /// Empty RevPage table for any revision number.
        /// </summary>
        public DataTable GetRevPageByrevproject(string prjrevno)
        {
            // No rows.
            return new DataTable(BRISATIXTable.RevPage.ToString());

        }

        /// <summary>
        /// Empty RevPage table for any modify type.
        /// </summary>
        public DataTable GetRevPageBytype(string modifytype)
        {
            // No rows.
            return new DataTable(BRISATIXTable.RevPage.ToString());
        }

        #endregion

        /// <summary>
        /// Returns an empty, unnamed table.
        /// </summary>
        public DataTable GetRefSymbolFromPage(int pageid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }


        /// <summary>
        /// Empty, unnamed table for any page.
        /// </summary>
        public DataTable GetOtherPageFromPage(int pageid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }


        /// <summary>
        /// Empty table named "handles".
        /// </summary>
        public DataTable GetAllHandles(int pageid)
        {
            // No rows.
            return new DataTable("handles");

        }

        /// <summary>
        /// Also returns an empty "handles" table.
        /// </summary>
        public DataTable GetWireLinkUsage(int parentdeviceid)
        {
            // No rows.
            return new DataTable("handles");
        }

        /// <summary>
        /// Empty, unnamed table for any device.
        /// </summary>
        public DataTable GetDeviceUsage(int deviceid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }


        #region pagelink
        /// <summary>
        /// The page link getters return empty, unnamed tables.
        /// </summary>
        public DataTable GetPageLink()
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty for any symbol.
        /// </summary>
        public DataTable GetPageLinkBySymbolid(int symbolid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty for any page potential.
        /// </summary>
        public DataTable GetPageLinkByPotential(int pagepotentialid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty for any parent device.
        /// </summary>
        public DataTable GetPageLinkByParentDevice(int parentdeviceid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty index table for any parent device.
        /// </summary>
        public DataTable GetPageLinkIndex(int parentdeviceid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Null for any connection point id.
        /// </summary>
        public DataRow GetPageLinkBySymbolCPid(int symbolcpid)
        {
            // Fresh, unnamed table.
            DataTable tab = new DataTable(string.Empty);
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        #endregion

        /// <summary>
        /// Null for any connection point id.
        /// </summary>
        public DataRow GetParentDeviceByCPID(int cpid)
        {
            // Fresh, unnamed table.
            DataTable tab = new DataTable(string.Empty);
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// Adds nothing to `sqls`, so callers collecting statements get the list back unchanged.
        /// </summary>
        public void SyncUpdateSymAttSql(int deviceid, string attname, string attval, string lanno, bool inSubID, string terminalno, List<string> sqls)
        {
        }

        /// <summary>
        /// No attribute is updated; returns an empty, unnamed table.
        /// </summary>
        public DataTable SyncUpdateSymAtt(int deviceid, string attname, string attval, string lanno, bool inSubID, string terminalno)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty, unnamed table for any device.
        /// </summary>
        public DataTable GetSyncSymAtt(int deviceid, bool inSubID)
        {
            // No rows.
            return new DataTable(string.Empty);
        }


        /// <summary>
        /// Empty, unnamed table for any device.
        /// </summary>
        public DataTable GetSyncParentDeviceAtt(int deviceid, bool inSubID)
        {
            // No rows.
            return new DataTable(string.Empty);
        }


        /// <summary>
        /// Null for any device name.
        /// </summary>
        public DataRow GetDevInfoByName(string devname)
        {
            // Fresh DevInfo table.
            DataTable tab = new DataTable(BRISATIXTable.DevInfo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// Empty DevInfo table.
        /// </summary>
        public DataTable GetDevInfo()
        {
            // No rows.
            return new DataTable(BRISATIXTable.DevInfo.ToString());
        }

        /// <summary>
        /// Target lookup for a connection point; always null.
        /// </summary>
        public DataRow GetTargetInforByCP(int cpid, int pdevid, string preIns, string preLoc, string preDev)
        {
            // Fresh DevInfo table.
            DataTable tab = new DataTable(BRISATIXTable.DevInfo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// Null for any line and mode.
        /// </summary>
        public DataRow GetCableFromLine(int lineid, PotentialBranchMode mode)
        {
            // Fresh CableFromLine table.
            DataTable tab = new DataTable(BRISATIXTable.CableFromLine.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];

        }

        /// <summary>
        /// Also checks an empty CableFromLine table; null for any branch.
        /// </summary>
        public DataRow GetCableFromBranch(int branchid)
        {
            // Fresh CableFromLine table.
            DataTable tab = new DataTable(BRISATIXTable.CableFromLine.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// Null for any line id.
        /// </summary>
        public DataRow GetTerminalFromLine(int lineid)
        {
            // Fresh Terminal table.
            DataTable tab = new DataTable(BRISATIXTable.Terminal.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// Empty "terminalno" table, so no sorted terminal numbers are returned.
        /// </summary>
        public DataTable GetSortedTerNo(int parentdeviceid)
        {

            // No rows.
            return new DataTable("terminalno");
        }

        /// <summary>
        /// Delegates to `GetSortedPDevName2` with a null cached table.
        /// </summary>
        public DataTable GetSortedPDevName(string preStr, bool isTempDeviceID)
        {
            // Both overloads return the same empty "parentdevice" table.
            return GetSortedPDevName2(preStr, isTempDeviceID, null);
        }

        /// <summary>
        /// `dtParentDevice` is not read; a new "parentdevice" table is returned.
        /// </summary>
        public DataTable GetSortedPDevName2(string preStr, bool isTempDeviceID, DataTable dtParentDevice)
        {
            // No rows.
            return new DataTable("parentdevice");

        }

        /// <summary>
        /// Empty "parentdevice" table for any symbol name and location.
        /// </summary>
        public DataTable GetParentDeviceBySymbloc(string symbolname, int locid)
        {
            // No rows.
            return new DataTable("parentdevice");

        }


        /// <summary>
        /// Empty "parentdevice" table for any prefix, page and line.
        /// </summary>
        public DataTable GetSortedPDevNameInLine(string preStr, int pgid, string lineno)
        {
            // No rows.
            return new DataTable("parentdevice");
        }

        /// <summary>
        /// Empty "parentdevice" table for any prefix and page.
        /// </summary>
        public DataTable GetSortedPDevNameInPage(string preStr, int pgid)
        {
                                  
            // No rows.
            return new DataTable("parentdevice");
           
        }

        /// <summary>
        /// The passed table is not read; the result is an empty "parentdevice" table.
        /// </summary>
        public DataTable GetSortedPDevNameInLoc2(string preStr, int locid, bool isTempDeviceID, DataTable dt)
        {

            // No rows.
            return new DataTable("parentdevice");

        }

        /// <summary>
        /// Delegates to `GetSortedPDevNameInLoc2` with a null table.
        /// </summary>
        public DataTable GetSortedPDevNameInLoc(string preStr, int locid, bool isTempDeviceID)
        {
            // Same empty result as the four-argument overload.
            return GetSortedPDevNameInLoc2(preStr, locid, isTempDeviceID, null);

        }

        /// <summary>
        /// Delegates to `GetSortedPDevNameInIns2` with a null table.
        /// </summary>
        public DataTable GetSortedPDevNameInIns(string preStr, int insid, bool isTempDeviceID)
        {
            // Same empty result as the four-argument overload.
            return GetSortedPDevNameInIns2(preStr, insid, isTempDeviceID, null);

        }

        /// <summary>
        /// The passed table is not read; the result is an empty "parentdevice" table.
        /// </summary>
        public DataTable GetSortedPDevNameInIns2(string preStr, int insid, bool isTempDeviceID, DataTable dtParentDevice)
        {
            // No rows.
            return new DataTable("parentdevice");
        }

        /// <summary>
        /// The table overload returns an empty "parentdevice" table for any point.
        /// </summary>
        public DataTable GetBoxFromPoint(int pageid, int locid, double x, double y)
        {
            // No rows.
            return new DataTable("parentdevice");
        }

        /// <summary>
        /// The row overload returns null for any point.
        /// </summary>
        public DataRow GetBoxFromPoint(int pageid, double x, double y)
        {
            // Fresh DevInfo table.
            DataTable tab = new DataTable(BRISATIXTable.DevInfo.ToString());
            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// Empty "parentdevice" table for any device path and attribute.
        /// </summary>
        public DataTable GetSymAttInfoByDeviceID(string ins, string loc, string deviceid, string attname, int pageid)
        {
            // No rows.
            return new DataTable("parentdevice");

        }


        /// <summary>
        /// 当前图纸是否存在未保存的修改标记
        /// </summary>
        /// <param name="pageid"></param>
        /// <returns></returns>
        public bool HasUnsavedFlagForModify(int pageid)
        {
            // Always reports no unsaved changes, whatever page id is given.
            return false;
        }

        #region ladder_wayConnection
        /// <summary>
        /// Empty, unnamed table.
        /// </summary>
        public DataTable GetRW_Page()
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty, unnamed table for any page pair.
        /// </summary>
        public DataTable GetRW_Way(int page1id, int page2id)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty, unnamed table for any page pair.
        /// </summary>
        public DataTable GetRW_Branch(int page1id, int page2id)
        {
            // No rows.
            return new DataTable(string.Empty);
        }
        #endregion

        /// <summary>
        /// Empty, unnamed table for any symbol and address.
        /// </summary>
        public DataTable GetPLCFunctionTextInSameAddress(int symid, string addressName)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Empty, unnamed table for any parent device.
        /// </summary>
        public DataTable GetSymDevForBuildNextSubID(int pdevid)
        {
            // No rows.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Returns an empty string, not null, for any address.
        /// </summary>
        public string GetPLCFunctionText(string ins, string loc, string pdev, string addvalue)
        {
            // Constant result.
            return string.Empty;
        }

        /// <summary>
        /// Null for any point and page.
        /// </summary>
        public DataRow GetInsLocByXY(double x, double y, int pageid)
        {
            // Fresh "insloc" table.
            DataTable tab = new DataTable("insloc");

            // Zero rows, so null.
            if (tab.Rows.Count <= 0)
                return null;
            else
                return tab.Rows[0];
        }

        /// <summary>
        /// 获取电路图上的所有非标型端子
        /// </summary>
        /// <returns></returns>
        public DataTable GetSchematicTerminal()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 获取端子排图上的所有非标型端子
        /// </summary>
        /// <returns></returns>
        public DataTable GetPanelTerminal()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// Deletes no branches.
        /// </summary>
        public void DeleteBranchByParentDeviceID(int parentdeviceid)
        {

        }

        #region save/update
		/// <summary>
		/// The save methods in this region write nothing and return 0 for any row and action id;
		/// callers reading 0 as a new id receive 0.
		/// </summary>
		public int SaveProject(DataRow projectRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveDrawingSet(DataRow fileRow, int actionId)
        {
            // Constant result.
            return 0;
        }
        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveField(DataRow fieldRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveInstallation(DataRow installationRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveLocation(DataRow locationRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveLogicalLine(DataRow lineRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// The flag is not stored.
        /// </summary>
        public void SetCheckLastRowForUpdatepage(Boolean needCheck)
        {
        }

        /// <summary>
        /// Writes nothing, whatever `updateTitleBlock` is; returns 0.
        /// </summary>
        public int SavePage(DataRow pageRow, bool updateTitleBlock, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveDevice(DataRow deviceRow, int actionId)
        {
            // Constant result.
            return 0;
        }
        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveParentDevice(DataRow parentdeviceRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveDescription(DataRow settingRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Logs the call name through `ErrorLog.OutDB` and hands out 0 instead of a new potential
        /// id.
        /// </summary>
        public int GetNextPotentialID()
        {
            // Passes the method name, an empty detail string and true to the log.
            ErrorLog.OutDB("GetNextPotentialID", "", true);
            // Every call returns 0, so repeated calls do not produce distinct ids.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SavePageFormat(DataRow pageFormatRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveSymbol(DataRow symbolRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveBranch(DataRow branchRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SavePageBranch(DataRow branchRow, int actionId)
        {
            // Constant result.
            return 0;

        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveTerminalJumper(DataRow tjRow, int actionId)
        {
            // Constant result.
            return 0;
        }
        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveCrossRefSymbol(DataRow crossrefRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveSymbolAttribute(DataRow attributeRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Deletes nothing; returns 0.
        /// </summary>
        public int DeleteSymbolAttribute(int symbolAttributeId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveSymbolCP(DataRow symbolcpRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveSymbolPartNo(DataRow symbolpartnoRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing.
        /// </summary>
        public void SavePartNo(DataRow partnoRow, int actionId)
        {
        }

        /// <summary>
        /// Writes nothing, whatever `checkForAdd` is.
        /// </summary>
        public void SavePartNo2(DataRow partnoRow, int actionId, bool checkForAdd)
        {
        }

        /// <summary>
        /// Logs the call with its action id and writes no row; returns 0.
        /// </summary>
        public int SavePartNumberData(DataRow partnodataRow, int actionId)
        {
            // The detail text is built from the id; for example, `actionId` 3 logs "actionId=3".
            ErrorLog.OutDB("SavePartNumberData", "actionId=" + actionId, true);
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveDevicePartNo(DataRow devicepartnoRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveAccessoryKit(DataRow devicepartnoRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveParentDeviceAttribute(DataRow AttrRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveWireNoText(DataRow textRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveRevProject(DataRow revRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveRevPage(DataRow revRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Takes an `ActionType` rather than an int id; writes nothing and returns 0.
        /// </summary>
        public int SaveBlkInfo(DataRow blkinfoRow, ActionType at)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Writes nothing; returns 0.
        /// </summary>
        public int SaveDevInfo(DataRow devinfoRow, int actionId)
        {
            // Constant result.
            return 0;
        }

        /// <summary>
        /// Stores no tag.
        /// </summary>
        public void SetCoreTag(int deviceid, string corename, string coretag)
        {
        }
        /// <summary>
        /// Returns an empty string for any device and core, so a tag set through `SetCoreTag` is
        /// not read back.
        /// </summary>
        public string GetCoreTag(int deviceid, string corename)
        {
            // Constant result.
            return string.Empty;
        }

        /// <summary>
        /// Marks nothing for deletion.
        /// </summary>
        public void TempDeleteJumper(int isdelete, int symbolid)
        {
        }

        /// <summary>
        /// Writes nothing.
        /// </summary>
        public void SavePageLink(DataRow pagelinkRow, int actionId)
        {
        }

        #region convert

        /// <summary>
        /// Converts nothing.
        /// </summary>
        public void ConvertSpareInfo()
        {
        }

        /// <summary>
        /// Converts nothing.
        /// </summary>
        public void ConvertBalloonGroup() { }

        /// <summary>
        /// Converts nothing.
        /// </summary>
        public void ConvertMuiltiUserLog() { }
        /// <summary>
        /// Converts nothing for the given project.
        /// </summary>
        public void ConvertMuiltiUserLogByPrj(int prjid) { }
        #endregion

        #endregion

        #region undo/redo
        /// <summary>
        /// Records no command log entry for the page operation.
        /// </summary>
        public void SavePageCmdLog(int operationcode, int pageid)
        {

        }

        /// <summary>
        /// Records no entry for the symbol operation.
        /// </summary>
        public void SaveSymbolCmdLog(int operationcode, int symbolid)
        {

        }

        /// <summary>
        /// Records no entry for the cross-reference operation.
        /// </summary>
        public void SaveCrossRefSymbolCmdLog(int operationcode, int crossrefsymbolid)
        {

        }

        /// <summary>
        /// Records no entry for the line operation.
        /// </summary>
        public void SaveLogicalLineCmdLog(int operationcode, int LogicalLineid)
        {

        }

        #endregion

        /// <summary>
        /// Updates nothing for the project.
        /// </summary>
        public void UpdateDataProToMic(int projectid)
        {
        }

        /// <summary>
        /// Deletes nothing and reports false.
        /// </summary>
        public bool DeleteUnusedInsLocDs(int insid, int locid, int dsid)
        {

            // Constant result.
            return false;
        }

        /// <summary>
        /// Deletes nothing and reports false.
        /// </summary>
        public bool TempDeleteDevice(int checkuserflag, int deviceid)
        { return false; }

        /// <summary>
        /// Reports -1 both as the result and through `objType`, so callers see no recognised
        /// object.
        /// </summary>
        public int TempDeleteEntityOnpage(int pageid, string handle, out int objType)
        {
            // An `out` parameter must be assigned before return; -1 is used here.
            objType = -1;
            // Constant result.
            return -1;
        }

        /// <summary>
        /// 用于初始化产生设备ID名称
        /// </summary>
        /// <param name="pmode">patterns，类型：automatic,site,location</param>
        /// <param name="targetmode">devid,trm,trms</param>
        /// <param name="pageid"></param>
        public void DBInitRefreshDeviceID(string pmode, string targetmode, int pageid) { }

        /// <summary>
        /// 通过BOM_Flag删除设备
        /// </summary>
        /// <param name="bomflag"></param>
        public void DeleteDevicePartNoByBomFlag(string bomflag) { }
        /// <summary>
        /// Deletes nothing for the given flag list.
        /// </summary>
        public void DeleteDevicePartNoByBomFlags(string bomflags)
        {
        }
        #region 桥
        /// <summary>
        /// Adds no jumper between the two connection points.
        /// </summary>
        public void AddTerminalJumper(string jumper, int cp1id, int cp2id) { }
        #endregion


        #region  time

        /// <summary>
        /// Does not touch the project time.
        /// </summary>
        public void UpdateProjectTime() { }
        /// <summary>
        /// Does not touch the connection build time.
        /// </summary>
        public void UpdateConnectionBuildTime() { }
        #endregion


        #region Table

        #region page

        /// <summary>
        /// Writes no page rows.
        /// </summary>
        public void SavePageTable(DataTable Page, int actionId) { }

        #endregion

        #region 修饰文字
        /// <summary>
        /// Writes no description rows.
        /// </summary>
        public void SaveDescriptionTable(DataTable Description, int actionId) { }

        /// <summary>
        /// Writes nothing for the given type and owner.
        /// </summary>
        public void SaveDescriptionTable1(DataTable Description, string type, int ownerId) { }


        #endregion

        #region 成本
        /// <summary>
        /// Writes no device part number rows.
        /// </summary>
        public void SaveDevicePartNoTable(DataTable DevicePartNo, int actionId)
        {

        }
        #endregion

        #region 导线
        /// <summary>
        /// Writes no line rows.
        /// </summary>
        public void SaveLogicalLineTable(DataTable LogicalLine, int actionId)
        {

        }
        #endregion

        #region 符号属性
        /// <summary>
        /// Writes no attribute rows.
        /// </summary>
        public void SaveSymbolAttributeTable(DataTable SymbolAttribute, int actionId)
        {

        }
        #endregion

        #region 符号
        /// <summary>
        /// Writes no symbol rows.
        /// </summary>
        public void SaveSymbolTable(DataTable Symbol, int actionId)
        {

        }
        #endregion

        /// <summary>
        /// Writes no cross-reference rows.
        /// </summary>
        public void SaveCrossRefSymbolTable(DataTable crossreftable, int actionId)
        {
        }

        #region 符号材料
        /// <summary>
        /// Writes no symbol part number rows.
        /// </summary>
        public void SaveSymbolPartNoTable(DataTable tabsymbolpartno, int actionId)
        {

        }
        #endregion

        #region 父设备属性
        /// <summary>
        /// Writes no parent device attribute rows.
        /// </summary>
        public void SaveParentDeviceAttributeTable(DataTable PAttribute, int actionId)
        {

        }
        #endregion
        #region symbolcp
        /// <summary>
        /// Writes no connection point rows.
        /// </summary>
        public void SaveSymbolCPTable(DataTable symbolcp, int actionId)
        {

        }
        #endregion
        #endregion

        /// <summary>
        /// Returns an empty "DrawingSetDesc" table. The catch path returns null after logging, so
        /// callers should check for both.
        /// </summary>
        public DataTable GetDrawingSetDesc()
        {
            // Only table construction sits inside the try.
            try
            {
                // No rows.
                return new DataTable("DrawingSetDesc");

            }
            catch (Exception ex)
            {
                // Shown through `ErrorLog`.
                ErrorLog.ShowError(ex);
                // Null only on an exception.
                return null;
            }
        }

        /// <summary>
        /// Same pattern: an empty "InstallationDesc" table, or null on failure.
        /// </summary>
        public DataTable GetInstallationDesc()
        {
            // Only table construction sits inside the try.
            try
            {
                // No rows.
                return new DataTable("InstallationDesc");

            }
            catch (Exception ex)
            {
                // Shown through `ErrorLog`.
                ErrorLog.ShowError(ex);
                // Null only on an exception.
                return null;
            }
        }

        /// <summary>
        /// Same pattern: an empty "LocationDesc" table, or null on failure.
        /// </summary>
        public DataTable GetLocationDesc()
        {
            // Only table construction sits inside the try.
            try
            {
                // No rows.
                return new DataTable("LocationDesc");

            }
            catch (Exception ex)
            {
                // Shown through `ErrorLog`.
                ErrorLog.ShowError(ex);
                // Null only on an exception.
                return null;
            }
        }

        /// <summary>
        /// Writes nothing from the table.
        /// </summary>
        public void SaveDrawingSetDesc(DataTable DrawingSetDesc)
        {

        }

        /// <summary>
        /// Writes nothing from the table.
        /// </summary>
        public void SaveInstallationDesc(DataTable InstallationDesc)
        {

        }

        /// <summary>
        /// Writes nothing from the table.
        /// </summary>
        public void SaveLocationDesc(DataTable LocationDesc)
        {

        }

        /// <summary>
        /// Deletes nothing.
        /// </summary>
        public void DeleteDrawingSetDesc(string dsId, string descrName)
        {

        }

        /// <summary>
        /// Deletes nothing.
        /// </summary>
        public void DeleteInstallationDesc(string instId, string descrName)
        {

        }

        /// <summary>
        /// Deletes nothing.
        /// </summary>
        public void DeleteLocationDesc(string locId, string descrName)
        {

        }

        /// <summary>
        /// Renames nothing.
        /// </summary>
        public void UpdateDrawingSetDesc(string dsId, string descrName, string newName)
        {

        }

        /// <summary>
        /// Renames nothing.
        /// </summary>
        public void UpdateInstallationDesc(string instId, string descrName, string newName)
        {

        }

        /// <summary>
        /// Renames nothing.
        /// </summary>
        public void UpdateLocationDesc(string locId, string descrName, string newName)
        {

        }

        #region 清除一张图纸上的所有trace数据
        /// <summary>
        /// 清除指定页的所有记录
        /// </summary>
        /// <param name="pageid"></param>
        public void ClearPage(int pageid)
        {

        }

        /// <summary>
        /// 将转入图纸的数据用于转入图纸
        /// 由于正在执行转入，所以不能对转入图纸进行清除
        /// </summary>
        /// <param name="fromPageId">撤销图纸ID</param>
        /// <param name="toPageId">源图纸ID</param>
        public void CopyPageUse(int fromPageId, int toPageId)
        {

        }

        /// <summary>
        /// 清除指定页投入的信息
        /// </summary>
        /// <param name="pageid">指定页ID</param>
        /// <param name="bClearSymFamliyDef">是否清除符号族定义表</param>
        public void ClearUndoInfo(int pageid, bool bClearSymFamliyDef)
        {

        }

        /// <summary>
        /// Adds no statements to `sqls`.
        /// </summary>
        public void ClearUndoInfoSql(int pageid, bool bClearSymFamliyDef, List<string> sqls)
        {

        }


        /// <summary>
        /// 清除指定页投入的信息
        /// </summary>
        /// <param name="pageid">指定页ID</param>
        /// <param name="isopen">true 执行原先的删除，false 使用proc删除</param>
        public void ClearUndoInfo2(int pageid, bool isopen)
        {

        }

        #endregion

        #region 清除一个符号信关联的所有项

        /// <summary>
        /// Removes nothing related to the symbol.
        /// </summary>
        public void ClearSymbolRelated(int symbolid)
        {

        }
        #endregion

        #region 清除无作用符号信关联的所有项

        /// <summary>
        /// Removes nothing related to the symbol.
        /// </summary>
        public void ClearUnSymbolRelated(int symbolid)
        {

        }
        #endregion

        /// <summary>
        /// 清除没有符号的父设备ID
        /// </summary>
        public void ClearUnusedParentDevice()
        {

        }

        /// <summary>
        /// 清除指定父设备ID
        /// </summary>
        public void ClearSpecifiedParentDevice(int nParentDeviceID)
        {

        }

        /// <summary>
        /// 清除没有符号与设备ID的安装地点
        /// </summary>
        public void ClearUnusedInsLoc()
        {

        }
        #region Clear

        /// <summary>
        /// Clears nothing for the project.
        /// </summary>
        public void ClearProject(int projectid)
        {

        }
        #endregion

        #region  保存
        /// <summary>
        /// 清除无效的sql语句
        /// </summary>
        public void ClearPageSaveTagSql(int pageid, List<string> sqls)
        {

        }

        /// <summary>
        /// Clears no save tags.
        /// </summary>
        public void ClearPageSaveTag(int pageid)
        {

        }

        /// <summary>
        /// Clears no unsaved data.
        /// </summary>
        public void ClearPageUnSaved(int pageid)
        {

        }
        #endregion

        #region 数据交换
        /// <summary>
        /// 将被删除的设备自定义属性、编号等信息转投到指定的符号上（该符号可能在一个新的设备 下）
        /// </summary>
        /// <param name="olddevid"></param>
        /// <param name="newdevid"></param>
        /// <param name="symbolid"></param>
        public void TransferInfoForSymbol(int olddevid, int newdevid, int symbolid)
        {

        }

        /// <summary>
        /// 取得符号文字
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditSymbolText()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得页头
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditPageHeader()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得设备ID
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditDeviceID()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得域
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditField()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);

        }

        /// <summary>
        /// 取得端子
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditTerminal()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得插头
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditPlugs()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得信号
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditSignal()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得电缆
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditCable()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得线号
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditWireNumber()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得成本汇总
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditPartNo()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);
        }

        /// <summary>
        /// 取得导线
        /// </summary>
        /// <returns></returns>
        public DataTable GetEditLine()
        {
            // Returns an empty, unnamed table.
            return new DataTable(string.Empty);

        }


        #endregion

        /// <summary>
        /// Reads nothing from the XML node.
        /// </summary>
        public void UpdateForceWireLinkUsage(XmlNode doc)
        {
        }

        /// <summary>
        /// 创建设备
        /// </summary>
        /// <param name="deviceRow">要准备插入的设备对象</param>
        /// <param name="symbolID">符号ID</param>
        /// <param name="terminalno">端子号</param>
        /// <param name="subtype">面板类型</param>
        /// <returns></returns>
        public int CreateDeviceWithSymbolID(DataRow deviceRow, int symbolID, string terminalno, string subtype)
        {
            // Returns -1 for every input, meaning no device was created.
            return -1;
        }

        #region v7.0 GUI
        /// <summary>
        /// Returns null rather than an empty table.
        /// </summary>
        public DataTable GetEnclosures()
        {
            // Constant null.
            return null;
        }
        /// <summary>
        /// Saves nothing from the table.
        /// </summary>
        public void SaveEnclosures(DataTable dtEnclosures)
        {

        }

        #endregion

        //数据交互 begin
        #region 获取表信息
        public DataTable GetConnectionsForDataExchange()
        {
            // Returns null, like every data-exchange getter below.
            return null;
        }
        /// <summary>
        /// Null; callers must not read `Rows` from it.
        /// </summary>
        public DataTable GetSymbolsForDataExchange()
        {
            // Null.
            return null;
        }
        /// <summary>
        /// Null.
        /// </summary>
        public DataTable GetDevicesForDataExchange()
        {
            // Null.
            return null;
        }
        /// <summary>
        /// Null.
        /// </summary>
        public DataTable GetSymbolAttributesForDataExchange()
        {
            // Null.
            return null;
        }
        /// <summary>
        /// Null.
        /// </summary>
        public DataTable GetDeviceAttributesForDataExchange()
        {
            // Null.
            return null;
        }
        /// <summary>
        /// Null.
        /// </summary>
        public DataTable GetConnectionPointsForDataExchange()
        {
            // Null.
            return null;
        }
        /// <summary>
        /// Null for any connection point id.
        /// </summary>
        public DataTable GetMatchingConnectionPoints(int cpId)
        {
            // Constant null.
            return null;
        }
       
        /// <summary>
        /// Null.
        /// </summary>
        public DataTable GetFamiliesForDataExchange()
        {
            // Constant null.
            return null;
        }
        #endregion
        //10510版前都是logical group 之后改名了
        #region logical group新旧接口兼容  ----migrate to cuurent version 11
        public void CreateLogicalGroup(string groupName, string container, string uniqueName, string groupType, List<string> entities, int pageId, int projectId)
        {

        }
        /// <summary>
        /// The overload without a project id also creates nothing.
        /// </summary>
        public void CreateLogicalGroup(string groupName, string container, string uniqueName, string groupType, List<string> entities, int pageId)
        {
        }
        /// <summary>
        /// Drops nothing.
        /// </summary>
        public void DropLogicalGroup(string uniqueName, int pageId)
        {
        }

        /// <summary>
        /// Removes no entities.
        /// </summary>
        public void DropEntitiesInLogicalGroup(string uniqueName, int pageId, List<string> entities)
        {

        }

        /// <summary>
        /// Appends no entities.
        /// </summary>
        public void AppendEntitiesToLogicalGroup(string uniqueName, int pageId, List<string> entities)
        {

        }
        #endregion

        /// <summary>
        /// Creates no device and adds nothing to `lsDatatables`. Its `saveflag` parameter hides the
        /// field of the same name.
        /// </summary>
        public void CreateDeviceByPara(int parentdeviceid, string mode, string subid, string type, string role, string corename, string family, int symbolID, string terminalno, string subtype, List<DataTable> lsDatatables, int saveflag)
        {

        }

        /// <summary>
        /// Reports success without storing the UUID; the same holds for the symbol and wire
        /// property overloads below.
        /// </summary>
        public bool setUUIDDevice(Guid uuid, int deviceID) { return true; }
        /// <summary>
        /// Returns true whatever the symbol id.
        /// </summary>
        public bool setUUIDSymbol(Guid uuid, int symbolID) { return true; }
        /// <summary>
        /// Returns true whatever the wire property id.
        /// </summary>
        public bool setUUIDWireProperty(Guid uuid, int wirePropID) { return true; }
        /// <summary>
        /// Updates no UUIDs.
        /// </summary>
        public void UpdateUUIDAllInProject()
        {
        }


        /// <summary>
        /// Updates no rows in the named table.
        /// </summary>
        public void Update(string table, IEnumerable<DataRow> idr, List<string> excludeCols, int projectID)
        {
        }

        /// <summary>
        /// The primary-key overload also updates nothing.
        /// </summary>
        public void Update(string table, IEnumerable<DataRow> idr, List<string> excludeCols, int projectID, string primaryKeyName, bool isPrimarykeyNameInt)
        {
        }

        /// <summary>
        /// Inserts no rows.
        /// </summary>
        public void Add(string table, IEnumerable<DataRow> idr, List<string> excludeCols, int projectID, string primaryKeyName)
        {
        }

    }


}
