// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is the
// connection: a Jet or ACE provider string opens its Data Source path as an SQLite file
// (JetSession), or with Extended Properties 'Excel ...' a workbook (ExcelWorkbook); a SQLOLEDB
// (or SQLNCLI, MSOLEDBSQL) string hands on to System.Data.SqlClient. Other providers, and the text
// and other ISAM drivers (Extended Properties), are not supported.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection, ICloneable
    {
        private enum Backend { None, Jet, SqlServer }

        private string m_connectionString = string.Empty;
        private ConnectionState m_state = ConnectionState.Closed;
        private JetSession m_jet;
        private ExcelWorkbook m_excel;
        private SqlConnection m_sql;
        private OleDbTransaction m_transaction;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return m_connectionString; }
            set
            {
                if (m_state != ConnectionState.Closed) throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                m_connectionString = value ?? string.Empty;
            }
        }

        private OleDbConnectionStringBuilder Builder
        {
            get { return new OleDbConnectionStringBuilder(m_connectionString); }
        }

        private string Get(string key)
        {
            object value;
            return Builder.TryGetValue(key, out value) && value != null ? value.ToString().Trim() : string.Empty;
        }

        public string Provider
        {
            get { return Get("Provider"); }
        }

        /// <summary>The Data Source of the connection string: the file of a Jet connection, the server of a SQL Server one.</summary>
        public override string DataSource
        {
            get { return Get("Data Source").Trim('"'); }
        }

        public override string Database
        {
            get { return m_sql != null ? m_sql.Database : Get("Initial Catalog"); }
        }

        public override int ConnectionTimeout
        {
            get
            {
                int value;
                return int.TryParse(Get("Connect Timeout"), out value) ? value : 15;
            }
        }

        public override string ServerVersion
        {
            get
            {
                if (m_state != ConnectionState.Open) throw new InvalidOperationException("Invalid operation. The connection is closed.");
                // Jet and Excel connections report this fixed string here, where the .NET class
                // asks the provider for its version.
                return m_sql != null ? m_sql.ServerVersion : "04.00.0000";
            }
        }

        public override ConnectionState State
        {
            get { return m_state; }
        }

        private Backend Kind
        {
            get
            {
                string provider = Provider.ToUpperInvariant();
                if (provider.Length == 0) throw new ArgumentException("An OLE DB Provider was not specified in the ConnectionString.  An example would be, 'Provider=SQLOLEDB;'.");
                if (provider.StartsWith("MICROSOFT.JET.OLEDB") || provider.StartsWith("MICROSOFT.ACE.OLEDB")) return Backend.Jet;
                if (provider.StartsWith("SQLOLEDB") || provider.StartsWith("SQLNCLI") || provider.StartsWith("MSOLEDBSQL")) return Backend.SqlServer;
                // Only the Jet, ACE and three SQL Server providers are recognised here, and any
                // other gets this error even when Windows has it registered; the .NET class hands
                // the string to whatever provider is installed.
                throw new InvalidOperationException("The '" + Provider + "' provider is not registered on the local machine.");
            }
        }

        internal bool IsJet { get { return m_jet != null; } }

        internal JetSession Jet { get { return m_jet; } }

        internal ExcelWorkbook Excel { get { return m_excel; } }

        internal SqlConnection Sql { get { return m_sql; } }

        internal OleDbTransaction CurrentTransaction { get { return m_transaction; } }

        public override void Open()
        {
            if (m_state == ConnectionState.Open) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            Backend kind = Kind;
            string extended = Get("Extended Properties");
            if (kind == Backend.Jet && extended.StartsWith("Excel", StringComparison.OrdinalIgnoreCase))
            {
                m_excel = new ExcelWorkbook(DataSource, extended);
            }
            else if (kind == Backend.Jet)
            {
                if (extended.Length > 0)
                {
                    throw new OleDbException("The Extended Properties '" + extended + "' (spreadsheet, text and other ISAM files) are not supported by this OLE DB stand-in.", -2147467259);
                }
                string mode = Get("Mode");
                JetSession session = new JetSession(DataSource, mode.IndexOf("Read", StringComparison.OrdinalIgnoreCase) >= 0 && mode.IndexOf("Write", StringComparison.OrdinalIgnoreCase) < 0);
                try
                {
                    session.Open();
                }
                catch (OleDbException)
                {
                    session.Close();
                    throw;
                }
                catch (DbException ex)
                {
                    session.Close();
                    throw new OleDbException(ex.Message, ex);
                }
                m_jet = session;
            }
            else
            {
                SqlConnection sql = new SqlConnection(ToSqlClient());
                try
                {
                    sql.Open();
                }
                catch (SqlException ex)
                {
                    sql.Dispose();
                    throw new OleDbException(ex.Message, ex);
                }
                m_sql = sql;
            }
            m_state = ConnectionState.Open;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        /// <summary>The SqlClient form of a SQLOLEDB connection string.</summary>
        private string ToSqlClient()
        {
            SqlConnectionStringBuilder sql = new SqlConnectionStringBuilder();
            // Only the keys in this switch reach SqlClient, so Provider and any other option are
            // dropped. A Connect Timeout that is not a whole number makes int.Parse throw
            // FormatException during Open.
            foreach (KeyValuePair<string, string> pair in Pairs())
            {
                string key = pair.Key.ToLowerInvariant();
                string value = pair.Value;
                switch (key)
                {
                    case "data source":
                    case "server":
                    case "address":
                    case "addr":
                        sql.DataSource = value;
                        break;
                    case "initial catalog":
                    case "database":
                        sql.InitialCatalog = value;
                        break;
                    case "user id":
                    case "uid":
                        sql.UserID = value;
                        break;
                    case "password":
                    case "pwd":
                        sql.Password = value;
                        break;
                    case "integrated security":
                    case "trusted_connection":
                        sql.IntegratedSecurity = value.Equals("SSPI", StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase);
                        break;
                    case "connect timeout":
                    case "connection timeout":
                        sql.ConnectTimeout = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "persist security info":
                        sql.PersistSecurityInfo = value.Equals("true", StringComparison.OrdinalIgnoreCase);
                        break;
                    case "application name":
                        sql.ApplicationName = value;
                        break;
                    case "workstation id":
                        sql.WorkstationID = value;
                        break;
                }
            }
            return sql.ConnectionString;
        }

        private IEnumerable<KeyValuePair<string, string>> Pairs()
        {
            OleDbConnectionStringBuilder b = Builder;
            foreach (string key in b.Keys)
            {
                yield return new KeyValuePair<string, string>(key, Convert.ToString(b[key], CultureInfo.InvariantCulture).Trim());
            }
        }

        public override void Close()
        {
            if (m_state == ConnectionState.Closed) return;
            m_transaction = null;
            m_excel = null;
            if (m_jet != null)
            {
                m_jet.Close();
                m_jet = null;
            }
            if (m_sql != null)
            {
                m_sql.Close();
                m_sql.Dispose();
                m_sql = null;
            }
            m_state = ConnectionState.Closed;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string value)
        {
            if (m_sql == null) throw new NotSupportedException("ChangeDatabase is not supported on a Jet connection.");
            m_sql.ChangeDatabase(value);
        }

        public new OleDbTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.Unspecified);
        }

        public new OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            CheckOpen();
            if (m_transaction != null) throw new InvalidOperationException("OleDbConnection does not support parallel transactions.");
            DbTransaction inner;
            if (m_jet != null)
            {
                inner = m_jet.Begin(isolationLevel);
            }
            else
            {
                inner = isolationLevel == IsolationLevel.Unspecified ? m_sql.BeginTransaction() : m_sql.BeginTransaction(isolationLevel);
            }
            m_transaction = new OleDbTransaction(this, inner, isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel);
            return m_transaction;
        }

        internal void EndTransaction(OleDbTransaction transaction)
        {
            if (m_transaction == transaction) m_transaction = null;
            if (m_jet != null) m_jet.Transaction = null;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand(null, this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        internal void CheckOpen()
        {
            if (m_state != ConnectionState.Open) throw new InvalidOperationException("The connection is closed. An open connection is required.");
        }

        /// <summary>
        /// A schema rowset: Tables, Columns, Primary_Keys, Procedures, Views or Indexes. The
        /// restrictions are catalog, schema, name, and then type (Tables) or column (Columns).
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            CheckOpen();
            try
            {
                if (m_jet != null) return JetSchemaRowsets.Get(m_jet, schema, restrictions);
                if (m_excel != null) return m_excel.GetSchema(schema, restrictions);
                return SqlServerSchema(schema, restrictions);
            }
            catch (DbException ex)
            {
                if (ex is OleDbException) throw;
                throw new OleDbException(ex.Message, ex);
            }
        }

        private DataTable SqlServerSchema(Guid schema, object[] restrictions)
        {
            string sql;
            if (schema == OleDbSchemaGuid.Tables)
            {
                sql = "SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, CASE TABLE_TYPE WHEN 'BASE TABLE' THEN 'TABLE' ELSE TABLE_TYPE END AS TABLE_TYPE FROM INFORMATION_SCHEMA.TABLES ORDER BY TABLE_NAME";
            }
            else if (schema == OleDbSchemaGuid.Columns)
            {
                // This Columns rowset carries only these columns, with DATA_TYPE turned into OLE
                // DB type codes by name. The provider's own rowset has more, such as COLUMN_FLAGS
                // and NUMERIC_PRECISION.
                sql = "SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, CAST(ORDINAL_POSITION AS bigint) AS ORDINAL_POSITION, COLUMN_DEFAULT, " +
                      "CAST(CASE IS_NULLABLE WHEN 'YES' THEN 1 ELSE 0 END AS bit) AS IS_NULLABLE, CASE DATA_TYPE WHEN 'int' THEN 3 WHEN 'smallint' THEN 2 " +
                      "WHEN 'tinyint' THEN 17 WHEN 'bigint' THEN 20 WHEN 'bit' THEN 11 WHEN 'float' THEN 5 WHEN 'real' THEN 4 WHEN 'money' THEN 6 " +
                      "WHEN 'decimal' THEN 131 WHEN 'numeric' THEN 131 WHEN 'datetime' THEN 135 WHEN 'uniqueidentifier' THEN 72 WHEN 'varbinary' THEN 128 " +
                      "WHEN 'image' THEN 128 WHEN 'char' THEN 129 WHEN 'varchar' THEN 129 ELSE 130 END AS DATA_TYPE, " +
                      "CAST(CHARACTER_MAXIMUM_LENGTH AS bigint) AS CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS ORDER BY TABLE_NAME, ORDINAL_POSITION";
            }
            else if (schema == OleDbSchemaGuid.Procedures)
            {
                sql = "SELECT ROUTINE_CATALOG AS PROCEDURE_CATALOG, ROUTINE_SCHEMA AS PROCEDURE_SCHEMA, ROUTINE_NAME AS PROCEDURE_NAME FROM INFORMATION_SCHEMA.ROUTINES ORDER BY ROUTINE_NAME";
            }
            else if (schema == OleDbSchemaGuid.Views)
            {
                sql = "SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS ORDER BY TABLE_NAME";
            }
            else
            {
                // On a SQL Server connection, Primary_Keys, Indexes and every rowset other than
                // these four end here in an ArgumentException; through the .NET class, SQLOLEDB
                // returns them.
                throw new ArgumentException("The schema rowset " + schema.ToString() + " is not supported by this OLE DB stand-in.", "schema");
            }
            DataTable table = new DataTable();
            using (SqlCommand cmd = new SqlCommand(sql, m_sql, m_transaction == null ? null : (SqlTransaction)m_transaction.Inner))
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
            {
                adapter.Fill(table);
            }
            string[] names = { "TABLE_NAME", "TABLE_NAME", "TABLE_NAME", "TABLE_TYPE" };
            if (schema == OleDbSchemaGuid.Columns) names = new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME" };
            else if (schema == OleDbSchemaGuid.Procedures) names = new[] { "PROCEDURE_CATALOG", "PROCEDURE_SCHEMA", "PROCEDURE_NAME" };
            else names = new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" };
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                for (int r = 0; r < names.Length; r++)
                {
                    if (table.Columns.Contains(names[r]) && !JetSchemaRowsets.Match(restrictions, r, Convert.ToString(table.Rows[i][names[r]], CultureInfo.InvariantCulture)))
                    {
                        table.Rows.RemoveAt(i);
                        break;
                    }
                }
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>Nothing is pooled here; the method is kept for callers that release the pool.</summary>
        public static void ReleaseObjectPool()
        {
        }

        /// <summary>
        /// Empty here, so State stays as Open and Close last set it; the .NET method asks the
        /// provider and updates State, for example to Closed after the link is lost.
        /// </summary>
        public void ResetState()
        {
        }

        public object Clone()
        {
            return new OleDbConnection(m_connectionString);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
