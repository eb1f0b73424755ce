// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is a local
// transaction over the SQLite or SQL Server connection underneath.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbTransaction : DbTransaction
    {
        private readonly OleDbConnection m_connection;
        private readonly IsolationLevel m_level;
        private DbTransaction m_inner;

        internal OleDbTransaction(OleDbConnection connection, DbTransaction inner, IsolationLevel level)
        {
            m_connection = connection;
            m_inner = inner;
            m_level = level;
        }

        internal DbTransaction Inner { get { return m_inner; } }

        public new OleDbConnection Connection { get { return m_inner == null ? null : m_connection; } }

        protected override DbConnection DbConnection { get { return Connection; } }

        public override IsolationLevel IsolationLevel { get { return m_level; } }

        public override void Commit()
        {
            if (m_inner == null) throw new InvalidOperationException("This OleDbTransaction has completed; it is no longer usable.");
            try
            {
                m_inner.Commit();
            }
            catch (DbException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
            finally
            {
                Done();
            }
        }

        public override void Rollback()
        {
            if (m_inner == null) throw new InvalidOperationException("This OleDbTransaction has completed; it is no longer usable.");
            try
            {
                // Unlike Commit, errors from the underlying transaction pass through here as they
                // are. The real provider would raise OleDbException.
                m_inner.Rollback();
            }
            finally
            {
                Done();
            }
        }

        private void Done()
        {
            m_inner.Dispose();
            m_inner = null;
            m_connection.EndTransaction(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_inner != null && m_connection.State == ConnectionState.Open)
            {
                Rollback();
            }
            base.Dispose(disposing);
        }
    }
}
