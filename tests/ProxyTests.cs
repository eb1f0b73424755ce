/*
 * Runs MDBProxy's static Proxy calls against a copy of Device.mdb from the Config folder of the
 * common data path. xUnit builds a new instance for each test, so each test gets its own copy and
 * connection id from the constructor. Dispose closes that connection and then deletes the copy.
 */
using System;
using System.Data;
using System.IO;
using MDBProxy;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class ProxyTests : IDisposable
    {
        private readonly string m_file = Path.Combine(Path.GetTempPath(), "proxy" + Guid.NewGuid().ToString("N") + ".mdb");
        private int m_id;

        public ProxyTests()
        {
            File.Copy(Path.Combine(BaseUtility.ApplicationConfiguration.GetCommonDataPath(), "Config", "Device.mdb"), m_file);
            m_id = Proxy.NewConnection_MDB(m_file);
        }

        public void Dispose()
        {
            Proxy.CloseConnection(ref m_id);
            File.Delete(m_file);
        }

        [Fact]
        public void ReadsWhatItWritesAndTellsNoRowFromANullValue()
        {
            Proxy.ExecuteSQL(m_id, "insert into FileInfo(filename, serialno, type) values('a', 1, 'Symbol')");
            object firstId = Proxy.GetObject(m_id, "select id from FileInfo where serialno = 1");
            // The returned identity must be one above the id read for the first insert.
            object secondId = Proxy.InsertAndGetIdentityWow6432(m_id, "insert into FileInfo(filename, serialno, type) values('b', 2, 'Symbol')");
            Assert.Equal(Convert.ToInt32(firstId) + 1, Convert.ToInt32(secondId));

            Assert.Equal(2, Proxy.GetTable(m_id, "select * from FileInfo").Rows.Count);
            Assert.Equal("b", Proxy.GetRow(m_id, "select filename from FileInfo where serialno = 2")["filename"]);
            // A query with no row gives null from both GetRow and GetObject. By contrast, max over
            // no rows gives one row holding DBNull.Value, so callers can tell the two cases apart.
            Assert.Null(Proxy.GetRow(m_id, "select filename from FileInfo where serialno = 3"));
            Assert.Null(Proxy.GetObject(m_id, "select filename from FileInfo where serialno = 3"));
            Assert.Equal(DBNull.Value, Proxy.GetObject(m_id, "select max(serialno) from FileInfo where serialno > 5"));

            DataTable table = Proxy.GetTable(m_id, "select filename from FileInfo where serialno = 1");
            // FillTable adds its rows, and the serialno column the table lacks, to the table
            // passed by reference, giving two rows.
            Proxy.FillTable(m_id, "select filename, serialno from FileInfo where serialno = 2", ref table);
            Assert.Equal(2, table.Rows.Count);
            Assert.True(table.Columns.Contains("serialno"));
            Assert.Equal(m_file, Proxy.GetDataSource(m_id));
        }

        [Fact]
        public void HungUpConnectionResumesUnderItsIdAndAClosedIdIsGone()
        {
            Assert.False(Proxy.ResumeConnection(m_id));
            // Resume fails on a connection that was never hung up and succeeds after
            // HangUpConnection, under the same id.
            Proxy.HangUpConnection(m_id);
            Assert.True(Proxy.ResumeConnection(m_id));
            Assert.NotNull(Proxy.GetTable(m_id, "select * from FileInfo"));

            int id = Proxy.NewConnection_MDB(m_file);
            // CloseConnection sets the id it is given to -1. The manager no longer knows that id,
            // and GetTable rejects it with ArgumentException.
            Proxy.CloseConnection(ref id);
            Assert.Equal(-1, id);
            Assert.False(ConnectionManager.GetInstance().IsConnectionIdExist(id));
            Assert.Throws<ArgumentException>(() => Proxy.GetTable(id, "select * from FileInfo"));
        }

        [Fact]
        public void MissingFileGivesNoConnectionAndBadSqlThrows()
        {
            // A missing file gives -1 instead of an exception.
            Assert.Equal(-1, Proxy.NewConnection_MDB(m_file + ".missing"));
            Assert.ThrowsAny<Exception>(() => Proxy.ExecuteSQL(m_id, "select * from NoSuchTable"));
        }
    }
}
