using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using static BRISATIX.ECAD.DAL.Utility;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        #region   设置UUID的属性信息
       //设置设备symbol信息,如果成功的话返回true,如果失败的话返回false
        public Boolean setUUIDSymbol(Guid uuid,int symbolID)
        {
            try
            {
                // The shared command is reused by other calls, so parameters left from an earlier
                // call must be cleared first, or the procedure receives extra arguments and fails.
                cmd.Parameters.Clear();
                cmd.CommandText = "UpdateUUIDSymbol";
                cmd.Parameters.Add(new SqlParameter("@symbolid", symbolID));
                // The uuid is passed as its string form, so the procedure compares it as text
                // rather than as a uniqueidentifier.
                cmd.Parameters.Add(new SqlParameter("@uuid", uuid.ToString()));
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (SqlException e)
            {
                // Only SqlException is caught and reported; any other exception reaches the caller
                // instead of turning into false.
                ErrorLog.ShowError(e, 2);
                return false;
            }
        }
        //设置电缆wireprop信息,如果成功的话返回true,如果失败的话返回false
        public Boolean setUUIDWireProperty(Guid uuid,int wirePropID)
        {
            try
            {
                // Cleared for the same reason as in setUUIDSymbol: the command object is shared
                // across calls.
                cmd.Parameters.Clear();
                cmd.CommandText = "UpdateUUIDWireProperty";
                cmd.Parameters.Add(new SqlParameter("@wirePropID", wirePropID));
                cmd.Parameters.Add(new SqlParameter("@uuid", uuid.ToString()));
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (SqlException e)
            {
                // As above, only SqlException becomes false; other failures propagate.
                ErrorLog.ShowError(e, 2);
                return false;
            }
        }

        #endregion


        //根据device参数信息，给设备赋参数
        public void CreateDeviceByPara(int parentdeviceid, string mode, string subid, string type, string role, string corename, string family, int symbolID, string terminalno, string subtype, List<DataTable> lsDatatables,int saveflag)
        {   
            //lsDatatables，绘制的时候会用到。
           
            DataSet results = null;
            // Every argument, numbers included, is sent as a string, and the names and values are
            // matched by position, so both arrays must keep the same order and length.
            results = ExecuteProcedure<string>("CreateDeviceByPara", new string[] { "parentdeviceid", "mode", "subid", "type", "role", "corename", "family", "projectid", "symbolid", "terminalno", "subtype", "saveflag" },
                                                             new string[] { parentdeviceid.ToString(), mode, subid, type, role, corename, family, ProjectId.ToString(), symbolID.ToString(), terminalno, subtype, saveflag.ToString()});
            // A null result or a null list means nothing is collected; the caller passes a list
            // only when it needs the returned tables for drawing.
            if (results != null && lsDatatables!=null)
            {
                for (int i = 0; i < results.Tables.Count; i++)
                {
                    // Tables are appended in the order the procedure returns them, after whatever
                    // the list already holds.
                    lsDatatables.Add(results.Tables[i]);
                }
            }
        }

        #region   需要释放的缓存和使用的全局变量

        /// <summary>
        /// The caches below are static, so they are shared by every project instance in the process
        /// and outlive any one connection.
        /// </summary>
        private static bool usingCache = false;

        //Performance: cache for avoiding round-trips in PV and ENI
        private static Dictionary<string, DataTable> s_cache_GetSymbolFromDevice = new Dictionary<string, DataTable>();

        //Performance: cache for avoiding round-trips in PC
        private static Dictionary<string, DataTable> s_cache_GetTableBySQL2 = new Dictionary<string, DataTable>();

        //Performance: cache for avoiding round-trips in PV and ENI
        private static Dictionary<string, DataTable> s_cache_GetFieldFromPage = new Dictionary<string, DataTable>();

        //Performance: cache for avoiding round-trips
        private static Dictionary<string, DataRow> s_cache_GetSymbolByHandle = new Dictionary<string, DataRow>();

        //Performance: cache for avoiding round-trips
        private static Dictionary<string, DataRow> s_cache_GetSymbolById = new Dictionary<string, DataRow>();

        //Performance: cache for avoiding round-trips
        private static Dictionary<string, DataRow> s_cache_GetRowBySQL = new Dictionary<string, DataRow>();

        //Performance: cache for avoiding round-trips
        private static Dictionary<string, DataRow> s_cache_GetParentDeviceById = new Dictionary<string, DataRow>();

        #endregion
    }



    /// <summary>
    /// Validation class for SQL database connection using password and user name.
    /// </summary>
    public class SQLLoginValidator
    {
        /// <summary>
        /// Holds either a SqlConnectionStringBuilder or an OleDbConnectionStringBuilder, chosen by
        /// the constructor; the properties below work on it through the common base type.
        /// </summary>
        private System.Data.Common.DbConnectionStringBuilder m_connectionStringBuilder;

        //If we are using new connection string builder which is available from .Net Framework 2.0, 
        //then when user just select encryption password checkbox, but doesn't say which the password is, then logon problem happens. 
        //Because connection string builder doesn't allow null string as password(empty string is allowed). It keeps the old password.  
        //We must check if the password we want to save is null.

        /// <summary>
        /// ConnectionString the new encrypted connection string after login verification.
        /// </summary>
        public string ConnectionString
        {
            // Reflects every change made through the setters, so it returns the string with the
            // server, user and password applied.
            get { return this.m_connectionStringBuilder.ConnectionString; }
        }

        /// <summary>
        /// The user name in the connection string.
        /// </summary>
        public string UserName
        {
            get
            {
                // Each getter returns an empty string instead of failing when the key is absent.
                if (this.m_connectionStringBuilder.ContainsKey("User Id"))
                {
                    return (this.m_connectionStringBuilder["User Id"].ToString());
                }
                else
                {
                    return (String.Empty);
                }
            }
            set { this.m_connectionStringBuilder["User Id"] = value; }
        }

        /// <summary>
        /// The data source in the connection string.
        /// </summary>
        public string Server
        {
            get
            {
                if (this.m_connectionStringBuilder.ContainsKey("Data Source"))
                {
                    return (this.m_connectionStringBuilder["Data Source"].ToString());
                }
                else
                {
                    return (String.Empty);
                }
            }
            set { this.m_connectionStringBuilder["Data Source"] = value; }
        }

        /// <summary>
        /// The password in the connection string.
        /// </summary>
        public string Password
        {
            get
            {
                if (this.m_connectionStringBuilder.ContainsKey("Password"))
                {
                    return (this.m_connectionStringBuilder["Password"].ToString());
                }
                else
                {
                    return (String.Empty);
                }
            }
            set { this.m_connectionStringBuilder["Password"] = value; }
        }

        /// <summary>
        /// The single sin on value in the connection string.
        /// </summary>
        public bool IntegratedSecurity
        {
            get
            {
                if (this.m_connectionStringBuilder.ContainsKey("Integrated Security"))
                {
                    // A SQL builder stores this as a boolean that prints as "True", while an OLE
                    // DB builder keeps the raw text, so all common spellings are accepted.
                    string ssos = this.m_connectionStringBuilder["Integrated Security"].ToString();
                    if (ssos.Equals("true", System.StringComparison.OrdinalIgnoreCase)
                        || ssos.Equals("1")
                        || ssos.Equals("SSPI", System.StringComparison.OrdinalIgnoreCase))
                    {
                        return (true);
                    }
                }
                return false;
            }
            set
            {
                //SqlConnectionStringBuilder.IntegratedSecurity is boolean
                //OleDbConnectionStringBuilder.IntegratedSecurity is string
                if (this.m_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder)
                {
                    ((System.Data.SqlClient.SqlConnectionStringBuilder)this.m_connectionStringBuilder).IntegratedSecurity = value;
                }
                else
                {
                    // For OLE DB, false removes the key outright rather than storing a false
                    // value.
                    if (value)
                    {
                        this.m_connectionStringBuilder["Integrated Security"] = "SSPI";
                    }
                    else
                    {
                        if (this.m_connectionStringBuilder.ContainsKey("Integrated Security"))
                        {
                            this.m_connectionStringBuilder.Remove("Integrated Security");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The database name in the connection string.
        /// </summary>
        public string InitialCatalog
        {
            get
            {
                if (this.m_connectionStringBuilder.ContainsKey("Initial Catalog"))
                {
                    return (this.m_connectionStringBuilder["Initial Catalog"].ToString());
                }
                else
                {
                    return (String.Empty);
                }
            }
            set { this.m_connectionStringBuilder["Initial Catalog"] = value; }
        }

        /// <summary>
        /// Constructor using connection string.
        /// </summary>
        /// <param name="connectionString">The connection string to parse unsecurely.</param>
        public SQLLoginValidator(string connectionString)
        {
            // A string naming the SQLOLEDB provider, in any case, is parsed as OLE DB; everything
            // else goes to the SqlClient builder, which rejects keywords it does not know.
            if (connectionString.ToUpper().Contains("SQLOLEDB"))
            {
                this.m_connectionStringBuilder = new System.Data.OleDb.OleDbConnectionStringBuilder(connectionString);
            }
            else
            {
                //Default connection string builder, both Sql connection and Oracle connection can use this connection string builder.
                this.m_connectionStringBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            }
        }

        /// <summary>
        /// Returns an appropriate Connection depending on the Builder object used.
        /// </summary>
        /// <returns>
        /// Connection Object based on the Builder Object. Null if 
        /// the builder type is not recognized.
        /// </returns>
        private System.Data.IDbConnection Connection
        {
            get
            {
                // The connection type must follow the builder type, because each builder only
                // produces strings its own provider understands.
                if (this.m_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder)
                {
                    System.Data.IDbConnection connection = new System.Data.SqlClient.SqlConnection(this.ConnectionString);
                    return (connection);
                }
                else if (this.m_connectionStringBuilder is System.Data.OleDb.OleDbConnectionStringBuilder)
                {
                    System.Data.IDbConnection connection = new System.Data.OleDb.OleDbConnection(this.ConnectionString);
                    return (connection);
                }
                else
                {
                    // Only reached if the builder is neither known type; ValidateLogin treats this
                    // as a failed login.
                    System.Data.IDbConnection connection = null;
                    return (connection);
                }
            }
        }

        /// <summary>
        /// Allow passing credentials for SQL Server authentication.
        /// </summary>
        /// <param name="server">The server name or IP address.</param>
        /// <param name="userName">The login name.</param>
        /// <param name="password">The password.</param>
        /// <returns>True if validation is successful, false if validation fails.</returns>
        public bool ValidateLogin(string server, string userName, string password)
        {
            bool success = true;

            // These setters change the stored connection string, so the new server and credentials
            // stay in ConnectionString after the check, whether it passes or not.
            this.Server = server;
            this.UserName = userName;
            this.Password = password;

            System.Data.IDbConnection connection = this.Connection;
            if (connection != null)
            {
                using (connection)
                {
                    try
                    {
                        // Opening is the whole test: any exception, from a wrong password to an
                        // unreachable server, counts as a failed login.
                        connection.Open();
                        connection.Close();
                    }
                    catch (System.Exception)
                    {
                        success = false;
                    }
                    finally
                    {
                        // The using block disposes the connection again; a second Dispose on an
                        // ADO.NET connection does nothing.
                        connection.Dispose();
                    }
                }
            }
            else
            {
                return (false);
            }
            return (success);
        }

        /// <summary>
        /// Apply the password to the connectionString. Uses ConnectionStringBuilder.
        /// </summary>
        /// <param name="connectionString">The connection string to parse unsecurely.</param>
        /// <returns>The new connection string after applying the password.</returns>
        public static string ApplyPassword(string connectionString)
        {
            // Looks up a saved login for the server and user already in the connection string;
            // without one, the string is returned as it came in.
            LoginDb loginDb = new LoginDb();
            SQLLoginValidator validator = new SQLLoginValidator(connectionString);
            // Saved passwords are encrypted with the certificate named by the
            // ELEC_CERTIFICATE_THUMBPRINT configuration variable, so that variable must be set for
            // decryption to succeed.
            EncryptionManager encMgr = new EncryptionManager( Bentley.DgnPlatformNET.ConfigurationManager.GetVariable("ELEC_CERTIFICATE_THUMBPRINT"));
            // LoginDb is given the validator's check as its delegate, so it can test credentials
            // against the same server.
            loginDb.ValidateLogin = new LoginDb.ValidateLoginDelegate(validator.ValidateLogin);
            Login login = loginDb.GetLogin(validator.Server, validator.UserName);
            if (login != null)
            {
                // The decrypted password goes only into the connection string; the stored login
                // keeps its encrypted form.
                validator.Password = encMgr.Decrypt(login.Password);
                loginDb.SetPassword(login.Server, login.User, login.Password);
                loginDb.Save();
            }
            return (validator.ConnectionString);
        }

    }

}
