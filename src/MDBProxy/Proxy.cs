using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace MDBProxy
{
    /// <summary>
    /// Access (.mdb) and other OLE DB sources reached through integer connection ids. An id of -1
    /// stands for no connection.
    /// </summary>
    public static class Proxy
    {
        private const string JetProvider = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";

        /// <summary>
        /// Opens an .mdb file. Returns -1 when it cannot be opened.
        /// </summary>
        public static int NewConnection_MDB(string mdbPath)
        {
            return NewConnection_String(JetProvider + mdbPath);
        }

        /// <summary>
        /// Opens an OLE DB connection string. Returns -1 when it cannot be opened.
        /// </summary>
        public static int NewConnection_String(string connectionString)
        {
            try
            {
                return ConnectionManager.GetInstance().Open(connectionString);
            }
            catch (Exception ex)
            {
                BRISATIX.ECAD.DAL.ErrorLog.Out("Proxy.NewConnection", ex.Message);
                return -1;
            }
        }

        public static void CloseConnection(ref int connectionId)
        {
            ConnectionManager.GetInstance().CloseConnection(connectionId);
            connectionId = -1;
        }

        public static void HangUpConnection(int connectionId)
        {
            ConnectionManager.GetInstance().HangUpConnection(connectionId);
        }

        /// <summary>
        /// Reopens a hung-up connection. Returns true when it was hung up, so the caller hangs it up again.
        /// </summary>
        public static bool ResumeConnection(int connectionId)
        {
            return ConnectionManager.GetInstance().ResumeConnection(connectionId);
        }

        public static string GetDataSource(int connectionId)
        {
            return ConnectionManager.GetInstance().Get(connectionId).DataSource;
        }

        public static void ExecuteSQL(int connectionId, string sql)
        {
            using (OleDbCommand command = new OleDbCommand(sql, ConnectionManager.GetInstance().Get(connectionId)))
            {
                command.ExecuteNonQuery();
            }
        }

        public static DataTable GetTable(int connectionId, string sql)
        {
            DataTable table = new DataTable();
            FillTable(connectionId, sql, ref table);
            return table;
        }

        /// <summary>
        /// The first row of a select, or null when there is none.
        /// </summary>
        public static DataRow GetRow(int connectionId, string sql)
        {
            DataTable table = GetTable(connectionId, sql);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        /// <summary>
        /// The first value of a select: null when there is no row, DBNull for a null value.
        /// </summary>
        public static object GetObject(int connectionId, string sql)
        {
            using (OleDbCommand command = new OleDbCommand(sql, ConnectionManager.GetInstance().Get(connectionId)))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Adds the rows of a select to the table, and the columns it lacks.
        /// </summary>
        public static void FillTable(int connectionId, string sql, ref DataTable table)
        {
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql, ConnectionManager.GetInstance().Get(connectionId)))
            {
                adapter.Fill(table);
            }
        }

        public static DataTable GetOleDbSchemaTable(int connectionId, Guid schema, object[] restrictions)
        {
            return ConnectionManager.GetInstance().Get(connectionId).GetOleDbSchemaTable(schema, restrictions);
        }

        public static void ExecuteSQLWow6432(int connectionId, string sql)
        {
            ExecuteSQL(connectionId, sql);
        }

        /// <summary>
        /// Runs an insert and returns the identity value it gave the new row.
        /// </summary>
        public static object InsertAndGetIdentityWow6432(int connectionId, string sql)
        {
            ExecuteSQL(connectionId, sql);
            return GetObject(connectionId, "SELECT @@IDENTITY");
        }

        /// <summary>
        /// Drops the stored procedures of the file; with Exclude, all but those named in procNames,
        /// separated by ';'.
        /// </summary>
        public static void DropProcWow6432(int connectionId, DropProcedureOption option, string procNames)
        {
            HashSet<string> named = new HashSet<string>(procNames.Split(';'), StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in GetOleDbSchemaTable(connectionId, OleDbSchemaGuid.Procedures, null).Rows)
            {
                string name = row["PROCEDURE_NAME"].ToString();
                if (!named.Contains(name))
                {
                    ExecuteSQL(connectionId, "DROP PROCEDURE [" + name + "]");
                }
            }
        }

        /// <summary>
        /// Drops the views and the linked tables of the file.
        /// </summary>
        public static void ClearViewsAndLinkTablesWow6432(int connectionId)
        {
            foreach (DataRow row in GetOleDbSchemaTable(connectionId, OleDbSchemaGuid.Views, null).Rows)
            {
                ExecuteSQL(connectionId, "DROP VIEW [" + row["TABLE_NAME"] + "]");
            }
            foreach (DataRow row in GetOleDbSchemaTable(connectionId, OleDbSchemaGuid.Tables, new object[] { null, null, null, "LINK" }).Rows)
            {
                ExecuteSQL(connectionId, "DROP TABLE [" + row["TABLE_NAME"] + "]");
            }
        }

        /// <summary>
        /// Links tables of other .mdb files into the file at mdbPath: each local name becomes a
        /// query over the remote table ("Jet OLEDB:Remote Table Name") of the linked file ("Jet
        /// OLEDB:Link Datasource"), or of the ODBC source its "Jet OLEDB:Link Provider String" names.
        /// </summary>
        public static void CreateLinkedExternalTable(string mdbPath, List<string> localTableNames, List<Dictionary<string, object>> linkProperties)
        {
            int connectionId = NewConnection_MDB(mdbPath);
            try
            {
                for (int i = 0; i < localTableNames.Count; i++)
                {
                    object provider;
                    string source = linkProperties[i].TryGetValue("Jet OLEDB:Link Provider String", out provider) && !string.IsNullOrEmpty((string)provider)
                        ? "'' [" + provider + "]" : "'" + linkProperties[i]["Jet OLEDB:Link Datasource"].ToString().Replace("'", "''") + "'";
                    ExecuteSQL(connectionId, string.Format("CREATE VIEW [{0}] AS SELECT * FROM [{1}] IN {2}", localTableNames[i],
                        linkProperties[i]["Jet OLEDB:Remote Table Name"], source));
                }
            }
            finally
            {
                CloseConnection(ref connectionId);
            }
        }

        /// <summary>
        /// Makes the aggregated catalog of the connection's file anew: registers each catalog in
        /// FileInfo (but for the template), links its BlkInfo, MacroInfo, TitleBlockInfo and DevInfo
        /// tables from its local copy, and creates the procedures that unite them.
        /// </summary>
        public static void CreateViewWow6432(int connectionId, List<string> catalogFiles, List<string> localFiles)
        {
            string mdbPath = GetDataSource(connectionId);
            string[] tables = { "BlkInfo", "MacroInfo", "TitleBlockInfo", "DevInfo" };
            string[] prefixes = { "sym", "mac", "tit", "dev" };
            string[] columns = {
                "blkName,anum,blkDesc,desc_id,type,date_modify,category,{0} AS FileInfo_id,blkSymXML",
                "mcrName,anum,mcrDesc,desc_id,date_modify,category,{0} AS FileInfo_id,mcrXML",
                "mcrName,anum,mcrDesc,desc_id,date_modify,category,{0} AS FileInfo_id,mcrXML",
                "devFamily,anum,devDesc,desc_id,date_modify,category,{0} AS FileInfo_id,devFamilyXML,devSymName" };
            List<string>[] selects = tables.Select(t => new List<string>()).ToArray();

            ClearViewsAndLinkTablesWow6432(connectionId);
            foreach (DataRow row in GetOleDbSchemaTable(connectionId, OleDbSchemaGuid.Procedures, null).Rows)
            {
                if (tables.Contains(row["PROCEDURE_NAME"].ToString(), StringComparer.OrdinalIgnoreCase))
                {
                    ExecuteSQL(connectionId, "DROP PROCEDURE [" + row["PROCEDURE_NAME"] + "]");
                }
            }
            ExecuteSQL(connectionId, "delete from FileInfo");
            for (int i = 0; i < catalogFiles.Count; i++)
            {
                string file = catalogFiles[i];
                string fileInfoId = "0";
                if (string.Compare(System.IO.Path.GetFileName(file.Replace('\\', '/')), "CatalogTemplate.mdb", true) != 0)
                {
                    fileInfoId = InsertAndGetIdentityWow6432(connectionId, string.Format("insert into fileinfo(filename,serialno,type) values('{0}',{1},'Symbol')",
                        file.Substring(0, file.LastIndexOf("\\")).Replace("'", "''"), i)).ToString();
                }

                List<string> names = prefixes.Select(p => p + i).ToList();
                List<Dictionary<string, object>> properties = tables.Select(t => new Dictionary<string, object>
                {
                    { "Jet OLEDB:Link Datasource", localFiles[i] },
                    { "Jet OLEDB:Remote Table Name", t },
                }).ToList();
                HangUpConnection(connectionId);
                CreateLinkedExternalTable(mdbPath, names, properties);
                ResumeConnection(connectionId);
                for (int t = 0; t < tables.Length; t++)
                {
                    selects[t].Add("select " + string.Format(columns[t], fileInfoId) + " from " + names[t]);
                }
            }
            for (int t = 0; t < tables.Length; t++)
            {
                if (selects[t].Count > 0)
                {
                    ExecuteSQL(connectionId, "create PROCEDURE " + tables[t] + " AS " + string.Join(" UNION ALL ", selects[t]));
                }
            }
        }
    }
}
