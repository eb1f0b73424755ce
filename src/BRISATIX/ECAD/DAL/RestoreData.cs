/*
 * Holds the connections and per-table request lists used to restore project data from a source
 * database into a target database. The source is an Access file reached through Proxy by
 * connection string and tracked by an integer handle. The target is a SQL Server connection with a
 * command and a data adapter built on it, either taken from the open project or built from
 * credentials. Callers run an Init method, then the Open methods, then the Close methods. Id,
 * validation, recalculation and XML-header-strip requests are queued in lists and cleared
 * together.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Windows.Forms;


using MDBProxy;

namespace BRISATIX.ECAD.DAL
{
    public partial class RestoreData
    {
        private int newprojectid;
        bool HasRaceData = false;
        bool HasPanduitData = false;
        bool HasBOMData = false;

        internal Delegate_FillTable FillTableHandler;

        internal Delegate_AddRefId AddRefIdHandler;

        internal Delegate_UpdateFkId UpdateFkIdHandler;

        internal Delegate_UpdateFieldControl UpdateFieldControlHandler;

        BulkInsert mBulkInsert;
        private bool m_hasConvertError = false;

        #region Protected Members
        private string prjShortProductName = string.Empty;
        /// <summary>
        /// Handle returned by Proxy.NewConnection_String; -1 means no source connection is held,
        /// and both OpenSourceConnection and CloseSourceConnection test for it.
        /// </summary>
        private int is_conn = -1;
        private string s_ConnStr = string.Empty;
        private string dbtype = "";

        /// <summary>
        /// Pairs of type and field name that need a new id; nothing is added while OperationMode is
        /// Update.
        /// </summary>
        private List<KeyValuePair<string, string>> mNewIdRequests = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Keyed by field, not type, and filled only by the three-argument AddNewIdRequest, so it
        /// can hold fewer entries than mNewIdRequests.
        /// </summary>
        private List<KeyValuePair<string, ValidateId>> mNewIdValidations = new List<KeyValuePair<string, ValidateId>>();

        private List<KeyValuePair<string, RecalculateFieldValue>> mFieldRecalculations = new List<KeyValuePair<string, RecalculateFieldValue>>();
        private List<string> mStripXmlHeaderRequests = new List<string>();

        private IDbConnection t_conn;
        private IDbCommand ICmd;
        private IDataAdapter Ida;
        private Hashtable m_htType_Hash = new Hashtable();

        #endregion Protected Members

        #region Public Methods

        /// <summary>
        /// Starts in Insert mode with InsertIdsAreReversed false; AttemptToUseExistingIdsOnInsert
        /// keeps its default of false.
        /// </summary>
        public RestoreData(string prjProductName)
        {
            prjShortProductName = prjProductName;
            this.OperationMode = OperationModes.Insert;
            this.InsertIdsAreReversed = false;
        }

        public OperationModes OperationMode { get; set; }

        public bool AttemptToUseExistingIdsOnInsert { get; set; }

        public bool InsertIdsAreReversed { get; set; }

        #endregion Public Methods

        #region Privated Methods

        /// <summary>
        /// Empties all four request lists at once so earlier requests are not applied again.
        /// </summary>
        private void ClearNewIdRequests()
        {
            mNewIdRequests.Clear();
            mNewIdValidations.Clear();
            mFieldRecalculations.Clear();
            mStripXmlHeaderRequests.Clear();
        }

        private void AddNewIdRequest(string type, string field)
        {
            // In Update mode the call returns without queuing anything.
            if (OperationModes.Update == this.OperationMode) return;
            mNewIdRequests.Add(new KeyValuePair<string, string>(type, field));
        }

        private void AddNewIdRequest(string type, string field, ValidateId condition)
        {
            // The same mode check means neither the id request nor its validation is recorded in
            // Update mode.
            if (OperationModes.Update == this.OperationMode) return;
            mNewIdRequests.Add(new KeyValuePair<string, string>(type, field));
            mNewIdValidations.Add(new KeyValuePair<string, ValidateId>(field, condition));
        }

        private void AddRecalculateFieldValueRequest(string field, RecalculateFieldValue operation)
        {
            // Recalculation requests are queued in every OperationMode, unlike id requests.
            mFieldRecalculations.Add(new KeyValuePair<string, RecalculateFieldValue>(field, operation));
        }

        private void AddStripXmlHeaderRequest(string field)
        {
            mStripXmlHeaderRequests.Add(field);
        }

        public void InitSourceConnect(string username, string password, string servername, string dbname, string databasetype, bool bIntegratedSecurity)
        {
            // Only an "ACCESS" type, in any letter case, builds a connection string, with
            // servername used as the file path; any other type leaves s_ConnStr as it was.
            if (databasetype.ToUpper() == "ACCESS")
            {
                s_ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source= " + servername;
            }
        }

        internal void InitTargetConnect()
        {
            // When the current database is a SqlServerProject, its existing SqlConnection is
            // reused; otherwise t_conn, ICmd, Ida and dbtype are left unchanged.
            if (Utility.s_db is SqlServerProject)
            {
                SqlServerProject project = Utility.s_db as SqlServerProject;
#pragma warning disable
                System.Data.SqlClient.SqlConnection conn = project.Connection;
                t_conn = conn;
                // The command starts with no text, and the adapter wraps this same command object,
                // so text set later on ICmd is what Ida selects.
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(null, conn);
                ICmd = cmd;
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
                Ida = da;
                dbtype = "SQL SERVER";
#pragma warning restore
            }
        }

        public void InitTargetConnect(string username, string password, string servername, string dbname, string databasetype, bool bIntegratedSecurity)
        {
            // Objects are built only for a "SQL SERVER" type, in any case; with integrated
            // security SSPI is used, otherwise the user id and password go into the connection
            // string.
            if (string.Compare(databasetype, "SQL SERVER", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (bIntegratedSecurity)
                {
                    System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(string.Format(@"data source = {0};initial catalog = {1};Integrated Security = SSPI", servername, dbname));
                    t_conn = conn;
                    System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(null, conn);
                    ICmd = cmd;
                    System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
                    Ida = da;
                }
                else
                {
                    System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(string.Format(@"data source = {0};initial catalog = {1};user id ={2};password ={3}", servername, dbname, username, password));
                    t_conn = conn;
                    System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(null, conn);
                    ICmd = cmd;
                    System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
                    Ida = da;
                }
            }
            // dbtype is set in upper case for every type, even when no connection was built.
            dbtype = databasetype.ToUpper();
        }

        public bool OpenSourceConnection()
        {
            // A new handle is requested only when none is held, so repeated calls reuse it; the
            // result says whether a handle exists.
            if (is_conn == -1)
                is_conn = Proxy.NewConnection_String(s_ConnStr);

            if (is_conn == -1)
                return false;
            else
                return true;
        }

        public bool OpenTargetConnection()
        {
            try
            {
                // Returns false when the connection is already open, so false means either already
                // open or failed; exceptions are logged through ErrorLog and reported as false.
                if (t_conn.State != System.Data.ConnectionState.Open)
                    t_conn.Open();
                else
                    return false;
                return true;
            }
            catch (Exception exc)
            {
                ErrorLog.ShowError(exc, 0, "DB_Restore_OpenTargetConnection");
                return false;
            }
        }

        public bool CloseSourceConnection()
        {
            if (is_conn != -1)
            {
                // Returns true whenever a handle was held and false when none was.
                Proxy.CloseConnection(ref is_conn);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CloseTargetConnection()
        {
            try
            {
                // Returns false when already closed; on an exception the error is logged and Close
                // is tried again outside the try, so a second exception reaches the caller.
                if (t_conn.State != System.Data.ConnectionState.Closed)
                    t_conn.Close();
                else
                    return false;
                return true;
            }
            catch (Exception exc)
            {
                ErrorLog.ShowError(exc, 0, "DB_Restore_CloseTargetConnection");
                t_conn.Close();
                return false;
            }
        }

        #endregion Privated Methods
    }
}
