using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace MDBProxy
{
    /// <summary>
    /// The OLE DB connections of the process, each under an integer id. A connection can be hung
    /// up (closed, so its file is free) and resumed under the same id.
    /// </summary>
    public class ConnectionManager
    {
        private static readonly ConnectionManager s_instance = new ConnectionManager();

        private readonly Dictionary<int, OleDbConnection> m_connections = new Dictionary<int, OleDbConnection>();
        private int m_lastId = -1;

        public static ConnectionManager GetInstance()
        {
            return s_instance;
        }

        internal int Open(string connectionString)
        {
            OleDbConnection connection = new OleDbConnection(connectionString);
            connection.Open();
            lock (m_connections)
            {
                m_connections[++m_lastId] = connection;
                return m_lastId;
            }
        }

        /// <summary>
        /// The open connection of an id, resumed if it was hung up.
        /// </summary>
        internal OleDbConnection Get(int connectionId)
        {
            OleDbConnection connection;
            lock (m_connections)
            {
                if (!m_connections.TryGetValue(connectionId, out connection))
                {
                    throw new ArgumentException("No connection has the id " + connectionId + ".", "connectionId");
                }
            }
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
            return connection;
        }

        public bool IsConnectionIdExist(int connectionId)
        {
            lock (m_connections)
            {
                return m_connections.ContainsKey(connectionId);
            }
        }

        public void CloseConnection(int connectionId)
        {
            OleDbConnection connection;
            lock (m_connections)
            {
                if (!m_connections.TryGetValue(connectionId, out connection))
                {
                    return;
                }
                m_connections.Remove(connectionId);
            }
            connection.Dispose();
        }

        /// <summary>
        /// Closes every connection to the data source of the given one, that one included.
        /// </summary>
        public void CloseAllConnection(int connectionId)
        {
            List<int> ids;
            lock (m_connections)
            {
                OleDbConnection connection;
                if (!m_connections.TryGetValue(connectionId, out connection))
                {
                    return;
                }
                ids = m_connections.Where(c => string.Compare(c.Value.DataSource, connection.DataSource, true) == 0).Select(c => c.Key).ToList();
            }
            ids.ForEach(CloseConnection);
        }

        public void HangUpConnection(int connectionId)
        {
            OleDbConnection connection;
            lock (m_connections)
            {
                m_connections.TryGetValue(connectionId, out connection);
            }
            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Reopens a hung-up connection. Returns true when it was hung up.
        /// </summary>
        public bool ResumeConnection(int connectionId)
        {
            OleDbConnection connection;
            lock (m_connections)
            {
                m_connections.TryGetValue(connectionId, out connection);
            }
            if (connection == null || connection.State != ConnectionState.Closed)
            {
                return false;
            }
            connection.Open();
            return true;
        }
    }
}
