/*
 * Tests LinkTab, which makes tables of an Access file readable as views on the test SQL Server
 * database. The constructor writes a small .mdb with Cable and Terminal tables, and Dispose
 * deletes it. A random suffix is shared by the file name and the view names, so runs do not clash
 * on the server. Select queries the server directly through SqlClient and flattens rows into
 * strings for short assertions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using MDBProxy;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class LinkTableTests : IDisposable
    {
        private readonly string m_file;
        /// <summary>
        /// The first eight hex digits of a Guid are enough to keep names apart within a run.
        /// </summary>
        private readonly string m_suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string m_connection = ProjectDatabase.ConnectionString;

        public LinkTableTests()
        {
            m_file = AccessFile.Create(Path.Combine(Path.GetTempPath(), "linked" + m_suffix + ".mdb"),
                "create table Cable (id counter primary key, tag text(50), cores integer)",
                "insert into Cable (tag, cores) values ('W1', 3)",
                "insert into Cable (tag, cores) values ('W2', 5)",
                "create table Terminal (strip text(50), terminal text(50))",
                "insert into Terminal values ('X1', '1')",
                "insert into Terminal values ('X1', '2')",
                "insert into Terminal values ('X2', 'PE')");
            Dialogs.Answer();
        }

        public void Dispose()
        {
            File.Delete(m_file);
        }

        /// <summary>
        /// The target connection and the linked server, given as provider and file, must both be
        /// set before CreateLinkTable is called.
        /// </summary>
        private LinkTab NewLink()
        {
            LinkTab link = new LinkTab();
            link.SetTargetSQLConnection(m_connection);
            link.SetLinkedServer("Microsoft.Jet.OLEDB.4.0", m_file);
            return link;
        }

        private string[] Select(string sql)
        {
            using (SqlConnection connection = new SqlConnection(m_connection))
            using (SqlDataAdapter adapter = new SqlDataAdapter(sql, connection))
            {
                DataTable table = new DataTable();
                adapter.Fill(table);
                // Each row becomes its values joined by "|". Tag W1 with 3 cores reads as "W1|3".
                return table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
            }
        }

        [Fact]
        public void TablesOfAnAccessFileAreReadThroughViewsOnTheLinkedServer()
        {
            LinkTab link = NewLink();

            link.CreateLinkTable("Cable", "LinkedCable" + m_suffix);
            link.CreateLinkTable("Terminal", "LinkedTerminal" + m_suffix);

            Assert.Empty(Dialogs.Shown);
            Assert.Equal(new[] { "W1|3", "W2|5" }, Select("SELECT tag, cores FROM [LinkedCable" + m_suffix + "] ORDER BY id"));
            Assert.Equal(new[] { "X1|1", "X1|2", "X2|PE" }, Select("SELECT * FROM [LinkedTerminal" + m_suffix + "] ORDER BY strip, terminal"));
            int id = Proxy.NewConnection_MDB(m_file);
            // The row is deleted in the Access file itself. The view then shows only W2, so it
            // reads the file live rather than a copy.
            Proxy.ExecuteSQL(id, "delete from Cable where tag = 'W1'");
            Proxy.CloseConnection(ref id);
            Assert.Equal(new[] { "W2|5" }, Select("SELECT tag, cores FROM [LinkedCable" + m_suffix + "]"));
        }

        [Fact]
        public void LinkingATableTheFileLacksShowsTheErrorAndMakesNoView()
        {
            NewLink().CreateLinkTable("Wire", "LinkedWire" + m_suffix);

            // The failure shows exactly one dialog naming the missing table. sys.views then proves
            // no view was left behind.
            Assert.Contains("does not contain the table \"Wire\"", Assert.Single(Dialogs.Shown));
            Assert.Empty(Select("SELECT name FROM sys.views WHERE name = 'LinkedWire" + m_suffix + "'"));
        }
    }
}
