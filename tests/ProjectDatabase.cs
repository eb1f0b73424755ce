using System;
using System.Data;
using System.Data.SqlClient;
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
        /// Inserts a row from outside the library, as drawing data the tests need, and returns its id.
        /// </summary>
        public static int Insert(string table, params object[] columnsAndValues)
        {
            using (SqlConnection connection = new SqlConnection("Data Source=" + Server + ";Initial Catalog=" + Name + ";User ID=" + User + ";Password=" + Password))
            using (SqlCommand command = new SqlCommand())
            {
                string columns = "", values = "";
                for (int i = 0; i < columnsAndValues.Length; i += 2)
                {
                    columns += (i == 0 ? "" : ", ") + columnsAndValues[i];
                    values += (i == 0 ? "" : ", ") + "@p" + i;
                    command.Parameters.AddWithValue("@p" + i, columnsAndValues[i + 1] ?? DBNull.Value);
                }
                command.Connection = connection;
                command.CommandText = "INSERT INTO " + table + " (" + columns + ") VALUES (" + values + "); SELECT SCOPE_IDENTITY()";
                connection.Open();
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Sets (or with null drops) an extended property of table Project, from outside the library,
        /// as the database scripts write them.
        /// </summary>
        public static void SetProperty(string name, string value)
        {
            string target = ", @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'";
            using (SqlConnection connection = new SqlConnection("Data Source=" + Server + ";Initial Catalog=" + Name + ";User ID=" + User + ";Password=" + Password))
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
