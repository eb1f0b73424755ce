using BaseUtility;
using Bentley.Electrical.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BRISATIX.ECAD.DAL
{
    // Summary:
    //     SqlServerProject class for project database
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        private string mDatabaseName = string.Empty;

        private int saveflag = 0;

        private static SqlConnection _Conn;

        SqlTransaction tran;         //Transaction
        SqlCommand cmd;              //Command
        SqlDataAdapter da;           //Adapter

        [ThreadStatic]
        private DeadLockTrackingInfo mDeadLockTrack;

        private DataTableCache mCacheBlkCpPotGroup = new DataTableCache();
        private string mCacheBlkCpPotGroupNames;
        private DataTableCache mCacheFamilyCpPotGroup = new DataTableCache();

        private Dictionary<string, object> m_lastRowCacheForUpdatePage = null;
        private bool m_checkLastRowForUpdate = false;

        //Summary:
        //     Constructor
        public SqlServerProject()
        {
            mDatabaseName = string.Empty;
            Utility.s_db = this;
            ErrorLog.OutDB("SqlServer connection string is", string.Empty, bEnterEvent: true);
        }

        internal SqlConnection Connection
        {
            get
            {
                return _Conn;
            }
        }

        //
        // Summary:
        //     Constructor
        //
        // Parameters:
        //   sServerName:  Name of sql server
        //
        //   sDatabaseName:  Name of database
        //
        //   sUserName:  Name of user
        //
        //   sPassword:  Password
        public SqlServerProject(string sServerName, string sDatabaseName, string sUserName, string sPassword, bool bIntegratedSecurity)
        {
            string connstr = "data source = " + sServerName + ";initial catalog = " + sDatabaseName;
            if (bIntegratedSecurity)
                connstr += ";Integrated Security = SSPI";
            else
            {
                connstr += ";user id = ";
                connstr += sUserName;
                connstr += ";password = ";
                connstr += sPassword;
            }

            _Conn = new SqlConnection(connstr);
            cmd = new SqlCommand(null, _Conn);
            da = new SqlDataAdapter(cmd);
            mDatabaseName = sDatabaseName;

            Utility.s_db = this;
            ErrorLog.OutDB("SqlServer conection string is", "data source = " + sServerName + ";initial catalog = " + sDatabaseName, bEnterEvent: true);
        }

        public void SetProjectID(int id)
        {
            if (m_projectId != id)
            {
                ClearCache();
            }

            m_projectId = id;
        }

        public void SetSaveFlag(int id)
        {
            saveflag = id;
        }

        //Summary:
        //     Validate database connection
        public bool validate()
        {
            try
            {
                if (_Conn.State == ConnectionState.Open)
                {
                    return true;
                }

                _Conn.Open();
                if (_Conn.State != ConnectionState.Closed)
                {
                    _Conn.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_001");
                return false;
            }
        }

        //
        // Summary:
        //     Open a database connection
        //
        // Parameters:
        //   id:  Project id
        //
        // Returns:
        //     True: open a database connection successfully False: open a database connection
        //     failed
        //
        // Exceptions:
        //   System.Exception
        //     Raise exception while open a database connection
        public bool OpenConnection(int id)
        {
            if (m_projectId != id)
            {
                ClearCache();
            }

            m_projectId = id;
            if ((_Conn.State != ConnectionState.Open) && (_Conn.DataSource.Length > 0))
            {
                _Conn.Open();
                // 检测数据库名称是否与当前产品匹配
                string preShortProku = GetShortProductName();
                if (string.Compare(preShortProku, BaseUtility.ApplicationConfiguration.ShortProductName, true) != 0
                    && !string.IsNullOrEmpty(preShortProku))
                {
                    MsgBox.Show(string.Format(MsgBox.ID2Msg_Localization("OracleProject_MSG001"), preShortProku),
                        MsgBox.ID2Msg_Localization("Common_MSG001"), MsgBoxIcon.Warn);
                    _Conn.Close();
                    return false;
                }

                string sDBVersion = GetDBVersion();
                if (DBDevice.DatabaseVersion == sDBVersion)
                {
                    return true;
                }

                if (string.IsNullOrEmpty(sDBVersion))
                {
                    _Conn.Close();
                    MsgBox.Show(string.Format(
                        MsgBox.ID2Msg_Localization("OracleProject_MSG002"),
                        DBDevice.DatabaseVersion, sDBVersion),
                        MsgBox.ID2Msg_Localization("Common_MSG001"), MsgBoxIcon.Warn);
                    return false;
                }

                if (!BaseUtility.Utility.IsPermitUpgradeDB(sDBVersion))
                {
                    return false;
                }

                if (MsgBox.Show(
                    "Your database version [" + sDBVersion + "] does not match the application version[" + DBDevice.DatabaseVersion + "], would you like to upgrade your database?",
                    "Database Version", MsgBoxButtons.YesNo) == MsgDialogResult.Yes)
                {
                    CreateOrUpdateDB.DselectCreateDBOrUpdateDB frmCUDB = new CreateOrUpdateDB.DselectCreateDBOrUpdateDB(1);
                    if (frmCUDB.ShowDialog() != DialogResult.OK)
                    {
                        MsgBox.Show("Cannot connect to database: Invalid version", "Version Error", MsgBoxButtons.OK, MsgBoxIcon.Error);
                        _Conn.Close();
                        return false;
                    }
                    else
                        return true;
                }
                else
                {
                    _Conn.Close();
                    return false;
                }
            }
            else
                return false;
        }

        // Summary:
        //     Get database type
        // Returns:
        //     0 : Sybase , 1 : Sql Server , 2 : Oracle , 3 : Access
        public int GetDBType()
        {
            return 1;
        }

        // Summary:
        //     Get database Version
        // Returns:
        //     database version name
        public string GetDBVersion()
        {
            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT value FROM ::fn_listextendedproperty ('Version', 'user', 'dbo', 'table', 'project', default, default)";
            object value = cmd.ExecuteScalar();
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }

        public string GetShortProductName()
        {
            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT value FROM ::fn_listextendedproperty ('ShortProductName', 'user', 'dbo', 'table', 'project', default, default)";
            object value = cmd.ExecuteScalar();
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }

        private void UpdateProjectDB(string sServerName, string sDatabaseName, string sUserName, string sPassword, bool bIntegratedSecurity)
        {
            string connstr = "data source = " + sServerName + ";initial catalog = " + sDatabaseName;
            if (bIntegratedSecurity)
                connstr += ";Integrated Security = SSPI";
            else
            {
                connstr += ";user id = ";
                connstr += sUserName;
                connstr += ";password = ";
                connstr += sPassword;
            }
            try
            {
                SqlConnection myConnection = new SqlConnection(connstr);
                cmd.Connection = myConnection;
                cmd.CommandType = CommandType.Text;
                myConnection.Open();
                string updatePath = BaseUtility.Utility.ElectricalSqlScriptsPath + "\\SQL_UpdateDB.sql";
                if (File.Exists(updatePath))
                {
                    string argument = " -S \"" + sServerName + "\" -U \"" + sUserName + "\" -P \"" + sPassword + "\" -d \"" + sDatabaseName + "\" -i \"" + updatePath + "\"";
                    ProcessStartInfo processinfo = new ProcessStartInfo(@"osql", argument);
                    Process process = new Process();
                    process.StartInfo = processinfo;
                    process.Start();
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
            }
        }

        //Summary:
        //     Close database connection
        //Returns:
        //     True: close the connection successfully False: close the connection failed
        public bool CloseConnection()
        {
            try
            {
                if (_Conn.State != ConnectionState.Closed)
                {
                    _Conn.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0, "DB_002");
                _Conn.Close();
                return false;
            }
        }

        //Summary:
        //     Begin a transaction
        public void TransactionBegin()
        {
            tran = _Conn.BeginTransaction();
            cmd.Transaction = tran;
        }

        //Summary:
        //     Begin a transaction
        //Parameters:
        //   level
        public void TransactionBegin( IsolationLevel level)
        {
            tran = _Conn.BeginTransaction(level);
            cmd.Transaction = tran;
        }

        //Summary:
        //     Commit a transaction
        public void TransactionCommit()
        {
            if (tran != null)
            {
                tran.Commit();
                tran = null;
            }
        }

        //Summary:
        //     Rollback a transaction
        public void TransactionRollBack()
        {
            if (tran != null)
            {
                tran.Rollback();
                tran = null;
            }
        }

        // Summary:
        //     Create table by database object name
        // Parameters:
        //        dbobjectname : database object name
        public DataTable CreateDataTable(ECTTYPE_ENUM dbobjectname)
        {
            ErrorLog.OutDB("CreateDataTable", dbobjectname.ToString(), true);
            return CreateTableStru.GetInstance(this).GetCreateTable(dbobjectname.ToString().ToLower());
        }

        // Summary:
        //     Execute one sql statement
        // Parameters:
        //        SQLStatement: Sql Statement
        // Exceptions:
        //           System.Data.SqlClient.SqlException
        //     Raise exception while execute a statement
        public void ExecuteSQL(string SQLStatement)
        {
            ErrorLog.OutDB("ExecuteSQL", SQLStatement, true);
            ErrorLog.Start("ExecuteSQL");
            bool bContinue = false;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = SQLStatement;
                    cmd.ExecuteNonQuery();
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);
            ErrorLog.End("ExecuteSQL");
        }

        //
        // Summary:
        //     Execute one sql statement
        //
        // Parameters:
        //   SQLStatement:  Sql Statement
        // Exceptions:
        //   System.Data.SqlClient.SqlException
        //     Raise exception while execute a statement
        public void ExecuteSQL(StringBuilder SQLStatement)
        {
            ErrorLog.OutDB("ExecuteSQL", SQLStatement.ToString(), true);
            ErrorLog.Start("ExecuteSQL");
            bool bContinue = false;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = SQLStatement.ToString();
                    cmd.ExecuteNonQuery();
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);
            ErrorLog.End("ExecuteSQL");
        }

        //
        // Summary:
        //     Insert rows of a dataset into a server
        //
        // Parameters:
        //   tableName:  the destination table name
        //
        //   table:  the source data table
        // Exceptions:
        //   System.Data.SqlClient.SqlException
        //     Raise exception while execute a statement
        public void InsertFromDataTable(string tableName, DataTable table)
        {
            ErrorLog.OutDB("InsertFromDataTable", tableName.ToString(), true);
            ErrorLog.Start("InsertFromDataTable");
            bool bContinue = false;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(_Conn, SqlBulkCopyOptions.UseInternalTransaction, null))
                    {
                        bulkCopy.DestinationTableName = tableName;
                        bulkCopy.BatchSize = 1000; //设置BatchSize
                        bulkCopy.WriteToServer(table);
                        bulkCopy.Close();
                    }
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);

            ErrorLog.End("InsertFromDataTable");
        }

        // Summary:
        //     Delete information about a object from server
        // Parameters:
        //        objectname: database object name
        //        objectid : object id
        // Exceptions:
        //        System.Exception
        //     Raise exception while execute a statement
        public void DeleteObjectAndDesc(string objectname, int objectid)
        {
            ErrorLog.OutDB("DeleteObjectAndDesc", string.Empty, true);
            bool bContinue = false;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "DeleteObjectAndDesc";
                    cmd.Parameters.Add(new SqlParameter("@objectname", objectname));
                    cmd.Parameters.Add(new SqlParameter("@objectid", objectid));
                    cmd.ExecuteNonQuery();
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);
        }

        //
        // Summary:
        //     Get the first row's first column
        //
        // Parameters:
        //   SQLStatement:  Sql Statement
        //
        // Returns:
        //     Variant value
        //
        // Exceptions:
        //   System.Exception
        //     Raise exception while execute a query
        public Object GetObjectBySQL(string SQLStatement)
        {
            ErrorLog.OutDB("GetObjectBySQL", SQLStatement, true);
            bool bContinue = false;
            Object value = null;
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = SQLStatement;
                    value = cmd.ExecuteScalar();
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);
            return value;
        }

        public bool exist(ECTTYPE_ENUM dbobjname, string name)
        {
            bool flag = true;
            string str;
            if (dbobjname.ToString() == "Part_number")
            {
                str = "select count(*) from " + dbobjname + " where Part_Number = @name";
            }
            else
            {
                str = "select count(*) from " + dbobjname + " where name = @name";
            }
            cmd.Parameters.Clear();
            cmd.Parameters.Add(new SqlParameter("@name", (object)name ?? string.Empty));
            cmd.CommandText = str;
            cmd.CommandType = CommandType.Text;
            object obj;
            try
            {
                obj = cmd.ExecuteScalar();
            }
            catch (Exception err)
            {
                ErrorLog.ShowError(err, 0, "DB_005");
                return false;
            }
            if ((int)obj == 0)
            {
                flag = false;
            }
            return flag;
        }

        private bool CheckConn(SqlException err)
        {
            if (err.Number == 11)
            {
                MsgDialogResult res = MsgBox.Show(MsgBox.ID2Msg_Localization("SqlServerProject_MSG001"), MsgBox.ID2Msg_Localization("Common_MSG002"), MsgBoxButtons.AbortRetry);
                if (res == MsgDialogResult.Retry)
                {
                    return true;
                }
                Process myproc = Process.GetCurrentProcess();
                myproc.Kill();
            }
            else if (err.Number == 17)
            {
                MsgDialogResult res = MsgBox.Show(MsgBox.ID2Msg_Localization("SqlServerProject_MSG002"), MsgBox.ID2Msg_Localization("Common_MSG002"), MsgBoxButtons.AbortRetry);
                if (res == MsgDialogResult.Retry)
                {
                    return true;
                }
                Environment.Exit(0);
            }
            else if (err.Number == 1205)
            {
                bool ret = true;
                if (mDeadLockTrack == null)
                {
                    mDeadLockTrack = new DeadLockTrackingInfo();
                }

                string currentLocation = string.Empty;
                if (cmd != null)
                {
                    currentLocation = cmd.CommandText;
                }
                if (currentLocation == string.Empty)
                {
                    StackFrame frame = new System.Diagnostics.StackFrame(2, false);
                    currentLocation = frame.GetMethod().Name;
                }

                if (mDeadLockTrack.IncrementDeadLockCount(currentLocation))
                {
                    MsgDialogResult res = MsgBox.Show("A deadlock has occured in a database transaction.  It is recommended that you retry the transaction since the conditions resulting in the deadlock may no longer be present.  You may also choose to abort the transaction, but doing so could result in data loss.\n\nError Message: " + err.Message, "Alert", MsgBoxButtons.AbortRetry);
                    ret = (MsgDialogResult.Retry == res);
                }
                else
                {
                    ret = true;
                }

                if (ret == true)
                {
                    System.Threading.Thread.Sleep(200);
                }

                return ret;
            }
            else
            {
                throw err;
            }

            return false;
        }

        //
        // Summary:
        //     Get a data table with the data that execute stored procedure returns
        //
        // Parameters:
        //   ProcedureName:  Name of the stored procedure
        //
        //   al:  Parameters list
        //
        // Returns:
        //     Datatable
        //
        // Exceptions:
        //   System.Exception
        //     Raise exception while execute a statement
        public DataTable GetTableByProcedure(string ProcedureName, ArrayList al)
        {
            DataTable dt = new DataTable("");
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandType = CommandType.Text;
                string sql = "EXECUTE " + ProcedureName + " ";
                for (int i = 0; i < al.Count; i++)
                {
                    string par = al[i].ToString();
                    int pos = par.IndexOf(";");
                    sql = sql + "@" + par.Substring(0, pos) + ",";
                    cmd.Parameters.Add(new SqlParameter("@" + par.Substring(0, pos), par.Substring(pos + 1)));
                }
                cmd.CommandText = sql.Substring(0, sql.Length - 1);
                da.Fill(dt);
            }
            catch (SqlException err)
            {
                ErrorLog.ShowError(err, 2);
            }
            return dt;
        }


        //
        // Summary:
        //     Execute stored procedure
        //
        // Parameters:
        //   ProcedureName:  Name of the stored procedure
        //
        //   al:  Parameters list
        //
        // Exceptions:
        //   System.Exception
        //     Raise exception while execute a statement
        public void ExecuteProcedure(string ProcedureName, ArrayList al)
        {
            ErrorLog.OutDB("ExecuteProcedure", ProcedureName, true);
            try
            {
                cmd.Parameters.Clear();
                cmd.CommandText = ProcedureName;
                for (int i = 0; i < al.Count; i++)
                {
                    string par = al[i].ToString();
                    int pos = par.IndexOf(";");
                    cmd.Parameters.Add(new SqlParameter("@" + par.Substring(0, pos), par.Substring(pos + 1)));
                }
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            }
            catch (SqlException err)
            {
                ErrorLog.ShowError(err, 2);
            }
        }

        public void TestSqls(List<string> sqls)
        {
        }

        public void RunSqls(List<string> sqls, List<DataTable> lsDatatables)
        {
            StringBuilder allSql = new StringBuilder();
            for (int i = 0; i < sqls.Count; i++)
            {
                allSql.Append(sqls[i]);
                if (i < sqls.Count - 1)
                {
                    allSql.Append(";");
                }
            }

            DataSet ds = new DataSet();
            bool bContinue = false;
            do
            {
                try
                {
                    if (allSql.Length > 0)
                    {
                        if (bContinue || _Conn.State == ConnectionState.Closed)
                        {
                            OpenConnection(m_projectId);
                        }

                        cmd.Parameters.Clear();
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = allSql.ToString();
                        da.Fill(ds);
                        bContinue = false;
                    }
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);

            if (ds != null && lsDatatables != null)
            {
                for (int i = 0; i < ds.Tables.Count; ++i)
                {
                    lsDatatables.Add(ds.Tables[i]);
                }
            }
        }
      
        public DataSet ExecuteProcedure(string ProcedureName, string[] paraNames, string[] paraVals)
        {
            return ExecuteProcedure<string>(ProcedureName, paraNames, paraVals);
        }

        public DataSet ExecuteProcedure<T>(string ProcedureName, string[] paraNames, T[] paraVals)
        {
            ErrorLog.OutDB("ExecuteProcedure", ProcedureName, true);
            bool bContinue = false;
            DataSet ds = new DataSet();
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = ProcedureName;
                    for (int i = 0; i < paraNames.Length; i++)
                    {
                        cmd.Parameters.Add(new SqlParameter("@" + paraNames[i], paraVals[i]));
                    }

                    da.Fill(ds);
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                        bContinue = true;
                }
            } while (bContinue);
            return ds;
        }

        public static bool GetCurrentDBInfo(ref string serverName, ref string dbName, ref string userName, ref bool bIntegratedSecurity)
        {
            if(_Conn != null)
            {
                SqlConnectionStringBuilder dbStrBuilder = new SqlConnectionStringBuilder(_Conn.ConnectionString);
                serverName = dbStrBuilder.DataSource;
                dbName = dbStrBuilder.InitialCatalog;
                userName = dbStrBuilder.UserID;
                bIntegratedSecurity = dbStrBuilder.IntegratedSecurity;

                return true;
            }

            return false;
        }

        public static bool CheckSqlConnection(string servername, string dbname, string username, string password,
            bool bIntegratedSecurity, ref bool checkversion)
        {
            string version = string.Empty;
            string reason = string.Empty;
            return CheckSqlConnection(servername, dbname, username, password, bIntegratedSecurity,
                ref checkversion, ref version, ref reason);
        }

        //
        // Summary:
        //     check whether the sql server connection is valid
        public static bool CheckSqlConnection(string servername, string dbname, string username, string password,
            bool bIntegratedSecurity, ref bool checkversion, ref string version, ref string reason)
        {
            bool bSupportVersion = false;
            string serverVersion = string.Empty;
            string serverVersionInfo = string.Empty;

            return CheckSqlConnection(servername, dbname, username, password, bIntegratedSecurity,
                ref checkversion, ref version, ref reason, ref bSupportVersion, ref serverVersion, ref serverVersionInfo);
        }

        //
        // Summary:
        //     check whether the sql server connection is valid
        public static bool CheckSqlConnection(string servername, string dbname, string username, string password,
            bool bIntegratedSecurity, ref bool checkversion, ref string version, ref string reason,
            ref bool bSupportVersion, ref string serverVersion, ref string serverVersionInfo)
        {
            ErrorLog.OutDB("CheckSqlConnection", string.Empty, bEnterEvent: true);
            if (servername.Length == 0)
            {
                return false;
            }

            Object value = null;
            checkversion = false;
            string connstr = "data source=" + servername.ToLower() + ";initial catalog=" + dbname;
            if (bIntegratedSecurity)
                connstr += ";Integrated Security=SSPI" + ";Connection Timeout=3";
            else
            {
                connstr += ";user id=";
                connstr += username;
                connstr += ";password=";
                connstr += password;
                connstr += ";Connection Timeout=60";
            }

            SqlConnection myConnection = new SqlConnection(connstr);
            SqlCommand myCmd = new SqlCommand("SELECT value FROM ::fn_listextendedproperty ('Version', 'user', 'dbo', 'table', 'project', default, default)", myConnection);
            try
            {
                myConnection.Open();
                value = myCmd.ExecuteScalar();

                // get sql server version
                Object serverInfo = null;
                SqlCommand serverCmd = new SqlCommand("select SERVERPROPERTY('productversion') AS [Version]", myConnection);
                serverInfo = serverCmd.ExecuteScalar();
                serverVersion = serverInfo.ToString();

                serverCmd.CommandText = "select @@version";
                serverInfo = serverCmd.ExecuteScalar();
                serverVersionInfo = serverInfo.ToString();

                if (!BaseUtility.Utility.IsSupportedSqlVersion(serverVersion))
                {
                    bSupportVersion = false;
                    _Conn.Close();                    
                    return false;
                }
                bSupportVersion = true;

                if (!checkDatabasePermission(bIntegratedSecurity, username, myConnection))
                {
                    reason = "no permission";
                    _Conn.Close();
                    return false;
                }
            }
            catch (SqlException ex)
            {
                reason = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                reason = ex.Message;
                return false;
            }
            finally
            {
                myConnection.Close();
            }

            try
            {
                myConnection.Open();
                value = myCmd.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                reason = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                reason = ex.Message;
                return false;
            }
            finally
            {
                myConnection.Close();
            }

            if (value == null || value.ToString() == String.Empty)
            {
                reason = "No version resource could be located in database. Project schema is invalid";
                return false;
            }

            if (value.ToString() == DBDevice.DatabaseVersion)
            {
                checkversion = true;
            }
            else
            {
                version = value.ToString();
                checkversion = false;
            }

            return true;
        }

        // Judge whether user has admin privilege
        private static bool checkDatabasePermission(bool bIntegratedSecurity, string username, SqlConnection conn)
        {
            if (bIntegratedSecurity || string.Compare(username, "sa", true) == 0)
            {
                return true;
            }

            SqlCommand myCmd = new SqlCommand("select DbRole = g.name, MemberName = u.name, MemberSID = u.sid " + " from sys.database_principals u, sys.database_principals g, sys.database_role_members m " + " where g.principal_id = m.role_principal_id" + "   and u.principal_id = m.member_principal_id" + " and u.name = @username and g.name = 'db_owner' ", conn);
            myCmd.Parameters.Add(new SqlParameter("@username", (object)username ?? string.Empty));
            if (myCmd.ExecuteScalar() != null)
            {
                return true;
            }

            return false;
        }

        //
        // Summary:
        //     Returns the table name prefix.
        public void PrepareDbForComponentIndexing(string pwUserName, ref string tableNamePrefix)
        {
            string userName = "dbo";
            tableNamePrefix = "[" + mDatabaseName + "].[" + userName + "].";
        }

        public void ClearCache()
        {
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (FieldInfo info in fields)
            {
                if (info.FieldType == typeof(DataTableCache))
                {
                    DataTableCache tableCache = info.GetValue(this) as DataTableCache;
                    tableCache.Clear();
                }
            }

            Bentley.Electrical.Data.ElectricalDb.ClearCache();
        }

        public void ClearCache(string cacheName)
        {
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (FieldInfo info in fields)
            {
                if (info.Name == cacheName && info.FieldType == typeof(DataTableCache))
                {
                    DataTableCache tableCache = info.GetValue(this) as DataTableCache;
                    tableCache.Clear();
                    break;
                }
            }

        }

        public void CreateProjectDB(string ServerName, string UserName, string Password, string projectName, string projectPath)
        {
        }

        public void DB_Remove(string ServerName, string UserName, string Password, string DatabaseName)
        {
        }

        public void DB_BackUp(string ServerName, string UserName, string Password, string DatabaseName, string BackupFile)
        {
        }

        public void DB_Restore(string ServerName, string UserName, string Password, string DatabaseName, string BackupFile)
        {
        }

        public void DB_SaveAs(string ServerName, string UserName, string Password, string olddbname, string newdbname)
        {
        }

        public static void StartCache()
        {
            usingCache = true;
        }

        public static void EndCache()
        {
            usingCache = false;
            s_cache_GetSymbolFromDevice.Clear();
            s_cache_GetTableBySQL2.Clear();
            s_cache_GetFieldFromPage.Clear();
            s_cache_GetSymbolByHandle.Clear();
            s_cache_GetSymbolById.Clear();
            s_cache_GetRowBySQL.Clear();
            s_cache_GetParentDeviceById.Clear();
        }

        #region cache for BaseWiDialog

        public DataTable GetDeviceSymbol(bool existsymb, bool groupBySubID)
        {
            ErrorLog.OutDB("GetDeviceSymbol", string.Empty, true);
            bool bContinue = false;
            DataTable dret = new DataTable("DeviceSymbol");
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceSymbol @projectid,@groupBySubID";

                    if (!existsymb)
                    {
                        cmd.CommandText += ";EXECUTE GetDeviceWithoutSymbol @projectid";
                    }

                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new SqlParameter("@groupBySubID", (groupBySubID) ? 1 : 0));

                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    dret = ds.Tables[0];

                    if (!existsymb)
                    {
                        DataTable temp = ds.Tables[1];
                        if (temp.Rows.Count > 0)
                        {
                            foreach (DataRow tempr in temp.Rows)
                            {
                                dret.Rows.Add(tempr.ItemArray);
                            }
                        }
                    }

                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);

            return dret;
        }


        /// <summary>
        /// 获得设备对应的 Symbol
        /// 按照ID，选择类型，选择连接信息进行排序
        /// </summary>
        /// <param name="existsymb">是否只读取有Symbol的设备</param>
        /// <returns></returns>
        public DataTable GetDeviceSymbol2(bool existsymb)
        {
            ErrorLog.OutDB("GetDeviceSymbol2", string.Empty, true);
            bool bContinue = false;
            DataTable dret = new DataTable("DeviceSymbol2");
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceSymbol2 @projectid";
                    if (!existsymb)
                    {
                        cmd.CommandText += ";EXECUTE GetDeviceWithoutSymbol @projectid";
                    }
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    dret = ds.Tables[0];
                    if (!existsymb)
                    {
                        DataTable temp = ds.Tables[1];
                        if (temp.Rows.Count > 0)
                        {
                            foreach (DataRow tempr in temp.Rows)
                            {
                                dret.Rows.Add(tempr.ItemArray);
                            }
                        }
                    }
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);
            return dret;
        }

        /// <summary>
        /// 获取表Device中所有父设备的相关信息
        /// </summary>
        /// <returns>
        /// <value>DataTable < = [dbi1].[dbo].[GetParentDeviceInfo]</value>
        /// </returns>
        public DataTable GetParentDeviceInfo()
        {
            bool bContinue = false;
            DataTable retInfo = new DataTable("ParentDeviceInfo");
            do
            {
                try
                {
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDeviceInfo @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(retInfo);
                    DataTable functionText = GetTableBySQL2("SELECT Device.parent_device_id, Device_PartNumber.partnumber,"
                        + "Device_PartNumber.mainpartnoflag, V_DeviceFunctionText.VALUE FROM Device "
                        + "LEFT OUTER JOIN V_DeviceFunctionText ON Device.id = V_DeviceFunctionText.device_id "
                        + "LEFT OUTER JOIN Device_PartNumber ON Device.id = Device_PartNumber.device_id where Device.project_id=" + m_projectId);
                    DataRow[] frows = null;
                    foreach (DataRow tempRow in retInfo.Rows)
                    {
                        frows = functionText.Select("parent_device_id=" + tempRow["id"].ToString() + " and VALUE is not null");
                        if (frows != null && frows.Length >= 1)
                        {
                            tempRow["FunctionText"] = frows[0]["VALUE"];
                        }

                        frows = functionText.Select("parent_device_id=" + tempRow["id"].ToString() + " and mainpartnoflag=1");
                        if (frows != null && frows.Length >= 1)
                        {
                            tempRow["PartNo"] = frows[0]["partnumber"];
                        }
                    }
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            }
            while (bContinue);

            return retInfo;
        }   

        public DataTable GetDeviceInfo(string currdrawingmode,string ins,string loc, string deviceid,bool isterminal,bool iscase)
        {
            DataTable dret = new DataTable("DeviceInfo");
            bool bContinue = false;
            do
            {
                try
                {
                    int iterm = 0;
                    if (isterminal)
                    {
                        iterm = 1;
                    }
                    if (bContinue || _Conn.State == ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDeviceInfo @ins,@loc,@devid,@drawingmode,@isterminal,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new SqlParameter("@devid", deviceid));
                    cmd.Parameters.Add(new SqlParameter("@drawingmode", currdrawingmode));
                    cmd.Parameters.Add(new SqlParameter("@isterminal", iterm));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));

                    da.Fill(dret);
                    SetModeAndMultipleColumns(currdrawingmode, ref dret);
                    bContinue = false;
                }
                catch (SqlException err)
                {
                    if (CheckConn(err))
                    {
                        bContinue = true;
                    }
                }
            } while (bContinue);

            return dret;
        }
        #endregion
    }
}
