/*
 * Starts the library against a SQL Server project database and exercises it. It prints the
 * library's message boxes to the console, reads the connection settings, opens the database, adds
 * a project row, then reads the projects back twice: once by SQL and once through ProjectFactory.
 * It returns 1 when the database cannot be opened and 0 otherwise.
 */
using System;
using System.Data;
using BRISATIX.ECAD.DAL;
using BRISATIX.ECAD.SQLServerDB;
using Bentley.Electrical.Data;
using Bentley.Electrical.Data.Db;

namespace StartUp
{
    /// <summary>
    /// What the application does at start: reads its database settings, opens the project database,
    /// adds a project, and reads the projects back through the library.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // The application's UI answers the library's message boxes; here they are printed.
            MsgBox.ShowMessage = (text, caption, buttons, icon) =>
            {
                Console.WriteLine("[" + caption + "] " + text);
                // Every prompt gets OK, so a YesNo question, which callers test for Yes, is never
                // answered Yes.
                return MsgDialogResult.OK;
            };

            // Ref arguments must be assigned before the call; ReadDbSettings then fills them.
            string dbName = "", server = "", user = "", password = "", thumbprint = "", connectType = "", strategy = "";
            DbSettingsLoader.ReadDbSettings(ref dbName, ref server, ref user, ref password, ref thumbprint, ref connectType, ref strategy);
            SqlServerProject db = new SqlServerProject(server, dbName, user, password, false);
            // The || short-circuits, so OpenConnection runs only after validate succeeds.
            if (!db.validate() || !db.OpenConnection(0))
            {
                Console.WriteLine("The project database " + dbName + " on " + server + " cannot be opened.");
                return 1;
            }

            // NewRow returns a row not yet added to the table; each column set below must exist in
            // the Project shape, or the indexer throws.
            DataRow project = db.CreateDataTable(ECTTYPE_ENUM.Project).NewRow();
            // The HHmmss suffix keeps names of separate runs apart: at 14:03:07 this gives
            // "Example plant 140307".
            project["name"] = "Example plant " + DateTime.Now.ToString("HHmmss");
            project["templatename"] = "IEC";
            project["username"] = Environment.UserName;
            project["datecreate"] = DateTime.Now;
            project["version"] = DBDevice.DatabaseVersion;
            project["prjpath"] = string.Empty;
            project["guid"] = Guid.NewGuid().ToString();
            project["isLock"] = 0;
            int id = db.SaveProject(project, (int)OperatorDB.Action.Add);
            // The id returned by SaveProject becomes the current project before UpdateProjectTime
            // runs.
            db.SetProjectID(id);
            db.UpdateProjectTime();

            Console.WriteLine("Projects (GetTableBySQL2):");
            foreach (DataRow row in db.GetTableBySQL2("SELECT id, name, username FROM Project ORDER BY id").Rows)
            {
                Console.WriteLine("  " + row["id"] + "  " + row["name"] + "  " + row["username"]);
            }
            // A second read path, through ProjectFactory, shows the version and modify time of the
            // row just saved.
            Project added = ElectricalDb.ProjectFactory.GetProjectById(id);
            Console.WriteLine("Added (ProjectFactory): " + added.id + "  " + added.name + "  version " + added.version + "  modified " + added.ModifyTime);
            db.CloseConnection();
            return 0;
        }
    }
}
