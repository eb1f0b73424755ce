// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is the command:
// on a Jet connection its text is translated from Jet SQL and run on SQLite (JetSession); on a
// SQL Server connection it runs through SqlClient with each ? made a named parameter @p1, @p2...
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : DbCommand, ICloneable
    {
        private string m_text = string.Empty;
        private int m_timeout = 30;
        private CommandType m_type = CommandType.Text;
        private OleDbConnection m_connection;
        private OleDbTransaction m_transaction;
        private readonly OleDbParameterCollection m_parameters = new OleDbParameterCollection();
        private UpdateRowSource m_updatedRowSource = UpdateRowSource.Both;
        private bool m_designTimeVisible = true;

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            m_connection = connection;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
            : this(cmdText, connection)
        {
            m_transaction = transaction;
        }

        public override string CommandText
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public override int CommandTimeout
        {
            get { return m_timeout; }
            set
            {
                if (value < 0) throw new ArgumentException("Invalid CommandTimeout value " + value + "; the value must be >= 0.");
                m_timeout = value;
            }
        }

        public override CommandType CommandType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public new OleDbConnection Connection
        {
            get { return m_connection; }
            set { m_connection = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return m_connection; }
            set { m_connection = (OleDbConnection)value; }
        }

        public new OleDbParameterCollection Parameters
        {
            get { return m_parameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return m_parameters; }
        }

        public new OleDbTransaction Transaction
        {
            get { return m_transaction; }
            set { m_transaction = value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return m_transaction; }
            set { m_transaction = (OleDbTransaction)value; }
        }

        public override bool DesignTimeVisible
        {
            get { return m_designTimeVisible; }
            set { m_designTimeVisible = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return m_updatedRowSource; }
            set { m_updatedRowSource = value; }
        }

        /// <summary>
        /// Does nothing in this stub, unlike the .NET OLE DB provider, whose Cancel asks the data
        /// source to stop a command that is still running.
        /// </summary>
        public override void Cancel()
        {
        }

        public new OleDbParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        /// <summary>
        /// Does nothing in this stub, unlike the .NET OLE DB provider, whose Prepare prepares the
        /// command at the data source and throws when the connection is not open.
        /// </summary>
        public override void Prepare()
        {
        }

        public void ResetCommandTimeout()
        {
            m_timeout = 30;
        }

        private OleDbConnection OpenConnection()
        {
            if (m_connection == null) throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            if (m_connection.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");
            if (string.IsNullOrEmpty(m_text)) throw new InvalidOperationException("ExecuteReader: CommandText property has not been initialized");
            return m_connection;
        }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            OleDbConnection connection = OpenConnection();
            try
            {
                if (connection.IsJet)
                {
                    int affected;
                    connection.Jet.ReaderCommand = null;
                    DbDataReader inner = connection.Jet.Run(this, true, behavior, out affected);
                    OleDbDataReader reader = new OleDbDataReader(inner, true, connection, (behavior & CommandBehavior.CloseConnection) != 0);
                    reader.Owned = connection.Jet.ReaderCommand;
                    connection.Jet.ReaderCommand = null;
                    return reader;
                }
                if (connection.Excel != null)
                {
                    return new OleDbDataReader(connection.Excel.Select(m_text).CreateDataReader(), false, connection, (behavior & CommandBehavior.CloseConnection) != 0);
                }
                SqlCommand sql = ToSqlCommand(connection);
                SqlDataReader sqlReader = sql.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                OleDbDataReader result = new OleDbDataReader(sqlReader, false, connection, (behavior & CommandBehavior.CloseConnection) != 0);
                result.Owned = sql;
                return result;
            }
            catch (DbException ex)
            {
                if (ex is OleDbException) throw;
                throw new OleDbException(ex.Message, ex);
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            OleDbConnection connection = OpenConnection();
            try
            {
                if (connection.IsJet)
                {
                    int affected;
                    connection.Jet.Run(this, false, CommandBehavior.Default, out affected);
                    return affected;
                }
                using (SqlCommand sql = ToSqlCommand(connection))
                {
                    int result = sql.ExecuteNonQuery();
                    CopyOutputs(sql);
                    return result;
                }
            }
            catch (DbException ex)
            {
                if (ex is OleDbException) throw;
                throw new OleDbException(ex.Message, ex);
            }
        }

        /// <summary>The first column of the first row; null when there is no row.</summary>
        public override object ExecuteScalar()
        {
            using (OleDbDataReader reader = ExecuteReader())
            {
                if (reader.FieldCount > 0 && reader.Read())
                {
                    return reader.GetValue(0);
                }
                return null;
            }
        }

        private SqlCommand ToSqlCommand(OleDbConnection connection)
        {
            SqlCommand sql = new SqlCommand();
            sql.Connection = connection.Sql;
            // When the command has no transaction of its own, this stub borrows the connection's
            // current one. The .NET OLE DB provider does not: running a command without its
            // Transaction set, on a connection with a pending local transaction, throws an
            // InvalidOperationException.
            OleDbTransaction transaction = m_transaction ?? connection.CurrentTransaction;
            if (transaction != null) sql.Transaction = (SqlTransaction)transaction.Inner;
            sql.CommandTimeout = m_timeout;
            sql.CommandType = m_type;
            if (m_type == CommandType.Text)
            {
                List<JetToken> tokens = JetSqlTokenizer.Tokenize(m_text, false);
                JetSqlTokenizer.NumberParameters(tokens);
                sql.CommandText = JetSqlTokenizer.Join(tokens);
            }
            else
            {
                sql.CommandText = m_text;
            }
            for (int i = 0; i < m_parameters.Count; i++)
            {
                OleDbParameter p = m_parameters[i];
                string name = m_type == CommandType.StoredProcedure && p.ParameterName.StartsWith("@", StringComparison.Ordinal)
                    ? p.ParameterName
                    : "@p" + (i + 1).ToString(CultureInfo.InvariantCulture);
                SqlParameter s = new SqlParameter(name, p.Value ?? DBNull.Value);
                s.Direction = p.Direction;
                if (p.Size > 0) s.Size = p.Size;
                if (p.Value == null || p.Value is DBNull || p.Direction != ParameterDirection.Input) s.DbType = p.DbType;
                sql.Parameters.Add(s);
            }
            return sql;
        }

        private void CopyOutputs(SqlCommand sql)
        {
            for (int i = 0; i < m_parameters.Count && i < sql.Parameters.Count; i++)
            {
                if (m_parameters[i].Direction != ParameterDirection.Input)
                {
                    m_parameters[i].Value = sql.Parameters[i].Value;
                }
            }
        }

        public OleDbCommand Clone()
        {
            OleDbCommand clone = new OleDbCommand(m_text, m_connection, m_transaction);
            clone.m_type = m_type;
            clone.m_timeout = m_timeout;
            clone.m_updatedRowSource = m_updatedRowSource;
            foreach (OleDbParameter p in m_parameters) clone.m_parameters.Add((OleDbParameter)p.Clone());
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
