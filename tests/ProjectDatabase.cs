using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// The project database of the tests, reached as the application reaches it: through its
    /// database settings.
    /// </summary>
    internal static class ProjectDatabase
    {
        public static readonly string Server, Name, User, Password;

        static ProjectDatabase()
        {
            string thumbprint = "", connectType = "", strategy = "";
            DbSettingsLoader.ReadDbSettings(ref Name, ref Server, ref User, ref Password, ref thumbprint, ref connectType, ref strategy);
        }

        public static SqlServerProject Connect(string password = null)
        {
            Dialogs.Answer();
            return new SqlServerProject(Server, Name, User, password ?? Password, false);
        }

        /// <summary>
        /// Opens the database on a new project of its own.
        /// </summary>
        public static SqlServerProject Open(out int projectId)
        {
            SqlServerProject db = Connect();
            db.OpenConnection(0);
            DataRow project = db.CreateDataTable(ECTTYPE_ENUM.Project).NewRow();
            project["name"] = "Project " + Guid.NewGuid().ToString("N");
            project["templatename"] = "IEC";
            project["username"] = "tester";
            project["datecreate"] = DateTime.Now;
            project["version"] = DBDevice.DatabaseVersion;
            project["prjpath"] = string.Empty;
            project["guid"] = Guid.NewGuid().ToString();
            project["isLock"] = 0;
            projectId = db.SaveProject(project, (int)OperatorDB.Action.Add);
            db.SetProjectID(projectId);
            return db;
        }

        /// <summary>
        /// The connection string of the tests' database, for SQL run from outside the library.
        /// </summary>
        public static string ConnectionString
        {
            get { return "Data Source=" + Server + ";Initial Catalog=" + Name + ";User ID=" + User + ";Password=" + Password; }
        }

        /// <summary>
        /// Runs SQL from outside the library, as another program would, on a connection of its own,
        /// with the named values as parameters (name, value, name, value, ...); returns the first
        /// value of its result.
        /// </summary>
        public static object Execute(string sql, params object[] namesAndValues)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    command.Parameters.AddWithValue("@" + namesAndValues[i], namesAndValues[i + 1] ?? DBNull.Value);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Inserts a row from outside the library, as drawing data the tests need, and returns its id.
        /// </summary>
        public static int Insert(string table, params object[] columnsAndValues)
        {
            string[] columns = Enumerable.Range(0, columnsAndValues.Length / 2).Select(i => (string)columnsAndValues[2 * i]).ToArray();
            return Convert.ToInt32(Execute("INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES ("
                + string.Join(", ", columns.Select(c => "@" + c)) + "); SELECT SCOPE_IDENTITY()", columnsAndValues));
        }

        /// <summary>
        /// Sets (or with null drops) an extended property of table Project, from outside the library,
        /// as the database scripts write them.
        /// </summary>
        public static void SetProperty(string name, string value)
        {
            string target = ", @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'";
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand("IF EXISTS (SELECT value FROM ::fn_listextendedproperty (@name, 'user', 'dbo', 'table', 'project', default, default)) "
                + "EXEC sp_dropextendedproperty @name = @name" + target, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
                if (value != null)
                {
                    command.CommandText = "EXEC sp_addextendedproperty @name = @name, @value = @value" + target;
                    command.Parameters.AddWithValue("@value", value);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
