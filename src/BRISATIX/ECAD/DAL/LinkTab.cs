/*
 * Links a source table into a target SQL Server database through a linked server, then exposes it
 * there as a view. The two setters store the target connection string, provider and data source,
 * which CreateLinkTable reads, so both setters must be called first. CreateLinkTable recreates the
 * linked server, then creates the view.
 */
using System;
using System.Data.SqlClient;
using MDBProxy;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// 連結資料表
    /// </summary>
    public class LinkTab
    {
        /// <summary>
        /// Stays empty until SetTargetSQLConnection is called.
        /// </summary>
        string targetstr = string.Empty;
        string providerstr = string.Empty;
        string datasourcestr = string.Empty;

        public LinkTab()
        {
        }

        /// <summary>
        /// 目標連線
        /// </summary>
        /// <param name="TargetSQLConnStr"></param>
        public void SetTargetSQLConnection(string TargetSQLConnStr)
        {
            this.targetstr = TargetSQLConnStr;
        }

        public void SetLinkedServer(string provider, string datasource)
        {
            this.providerstr = provider;
            this.datasourcestr = datasource;
        }

        public void CreateLinkTable(string SourceTab, string TargetTab)
        {
            SqlConnection cn = new SqlConnection(targetstr);
            
            try
            {
                cn.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cn;
                
                // The linked server name is fixed, so one left by an earlier call is dropped first
                // and the server is added anew with this data source.
                cmd.CommandText = "IF EXISTS (SELECT * FROM sys.servers WHERE name = N'Rw_LinkServer') EXEC sp_dropserver N'Rw_LinkServer', 'droplogins'; " +
                    "EXEC sp_addlinkedserver @server = N'Rw_LinkServer'," + 
                    "@provider = @providerName," +
                    "@srvproduct = N'Rw_LinkServer'," +
                    "@datasrc = @dataSource";
                // A null value is sent as DBNull, so the parameter carries SQL NULL.
                cmd.Parameters.AddWithValue("@providerName", (object)providerstr ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@dataSource", (object)datasourcestr ?? DBNull.Value);
                cmd.ExecuteNonQuery();
                // Cleared so the view statement runs without the linked-server parameters.
                cmd.Parameters.Clear();

                // The three dots leave catalog and schema empty, so the linked server's defaults
                // pick them.
                cmd.CommandText = "CREATE VIEW " + QuoteIdentifier(TargetTab) + " AS SELECT * FROM Rw_LinkServer..." + QuoteIdentifier(SourceTab);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and not rethrown, so callers cannot detect
                // failure.
                MsgBox.Show(ex.Message, MsgBox.ID2Msg_Localization("Common_MSG002"), MsgBoxButtons.OK, MsgBoxIcon.Error);
            }
            finally
            {
                // Runs on both paths, so the connection is closed even after an error.
                cn.Close();
            }
        }

        /// <summary>
        /// Escapes each closing bracket by doubling it, e.g. "a]b" becomes "[a]]b]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
