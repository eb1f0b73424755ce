/*
 * Builds Access backups of one project for the tests. Write reads the project's own row and the
 * project's rows of each listed table from the SQL Server project database. It creates each table
 * in a fresh .mdb, with column types taken from the result, and inserts the rows as literal values
 * with their ids. Change then runs Jet statements on such a file, so a test can make it look like
 * another revision. Each method opens its own proxy connection on the file and closes it after its
 * statements.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL;
using MDBProxy;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// An Access backup of a project, as the application keeps backups and revisions: an .mdb file
    /// holding the project's row and its rows of the project tables, with their ids.
    /// </summary>
    internal static class AccessBackup
    {
        /// <summary>
        /// Tables copied after Project, each selected by its project_id column and created in the
        /// file in this order.
        /// </summary>
        public static readonly string[] Tables = { "Installation", "Location", "DrawingSet", "PageFormat", "Page", "Field", "ParentDevice",
            "ParentDeviceAttribute", "DevInfo", "BlkInfo", "Device", "Core", "Symbol", "SymbolCP", "SymbolAttribute", "SymbolPartNo", "SymbolBalloonGroup",
            "CrossRefSymbol", "WireProperty", "WireNoText", "Branch", "PageBranch", "LogicalLine", "PageLink", "ForceConnection",
            "ForceConnection_GroupIndex", "Parent_Child", "SingalPointCPs", "TerminalJumper", "Description", "PendingCommand", "PartNumber",
            "PartNumberData", "Device_PartNumber", "Device_ACKPartNumber", "Spare", "SL_AccessoryKit_Prj", "SL_SymbolEx", "RevProject", "RevPage",
            "RW_Branch2" };

        /// <summary>
        /// Returns the path of the new file in the temp folder; nothing here deletes it.
        /// </summary>
        public static string Write(SqlServerProject db, int projectId)
        {
            // A new GUID in N format (32 hex digits, no dashes) keeps the files of repeated or
            // parallel runs apart.
            string path = Path.Combine(Path.GetTempPath(), "backup" + Guid.NewGuid().ToString("N") + ".mdb");
            // The file exists, empty, before the proxy opens a connection on it, as
            // AccessFile.Create also does.
            File.WriteAllBytes(path, new byte[0]);
            // The proxy returns an integer handle, which every later ExecuteSQL and the close
            // take.
            int connection = Proxy.NewConnection_MDB(path);
            // The finally closes the handle even when a copy throws, and the partly written file
            // then stays at path.
            try
            {
                // The project row is selected by its own id, not by project_id, and is copied
                // before the other tables.
                Copy(db, connection, "Project", "SELECT * FROM Project WHERE id = " + projectId);
                foreach (string table in Tables)
                {
                    Copy(db, connection, table, "SELECT * FROM " + table + " WHERE project_id = " + projectId);
                }
            }
            finally
            {
                // The handle is passed by ref, so CloseConnection may change the variable.
                Proxy.CloseConnection(ref connection);
            }
            return path;
        }

        /// <summary>
        /// Runs Jet statements on a backup file, as another revision of the project leaves it.
        /// </summary>
        public static void Change(string path, params string[] statements)
        {
            int connection = Proxy.NewConnection_MDB(path);
            foreach (string statement in statements)
            {
                Proxy.ExecuteSQL(connection, statement);
            }
            Proxy.CloseConnection(ref connection);
        }

        /// <summary>
        /// Creates the Access table from the columns of the select's result, so an empty result
        /// still gives an empty table, and then inserts every row.
        /// </summary>
        private static void Copy(SqlServerProject db, int connection, string table, string select)
        {
            DataTable rows = db.GetTableBySQL2(select);
            // Types map as follows: the column named id becomes an auto-numbered primary key, int
            // becomes Long, double becomes Double, DateTime stays DateTime, and every other type
            // becomes Memo. E.g. the columns id:int, name:string and project_id:int give CREATE
            // TABLE Page ([id] COUNTER PRIMARY KEY, [name] Memo, [project_id] Long).
            Proxy.ExecuteSQL(connection, "CREATE TABLE " + table + " (" + string.Join(", ", rows.Columns.Cast<DataColumn>().Select(c => "[" + c.ColumnName + "] "
                + (c.ColumnName == "id" ? "COUNTER PRIMARY KEY" : c.DataType == typeof(int) ? "Long" : c.DataType == typeof(double) ? "Double"
                : c.DataType == typeof(DateTime) ? "DateTime" : "Memo"))) + ")");
            foreach (DataRow row in rows.Rows)
            {
                // Values go in column order with no column list, matching the created columns one
                // to one. DBNull becomes NULL, and strings are quoted with each ' doubled (O'Neil
                // → 'O''Neil'). Dates are quoted as yyyy-MM-dd HH:mm:ss, and numbers use the
                // invariant culture, so 1.5 keeps its dot. The id value is inserted too, so the
                // backup keeps the SQL Server ids.
                Proxy.ExecuteSQL(connection, "INSERT INTO " + table + " VALUES (" + string.Join(", ", row.ItemArray.Select(v => v is DBNull ? "NULL"
                    : v is string ? "'" + ((string)v).Replace("'", "''") + "'" : v is DateTime ? "'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'"
                    : Convert.ToString(v, CultureInfo.InvariantCulture))) + ")");
            }
        }
    }
}
