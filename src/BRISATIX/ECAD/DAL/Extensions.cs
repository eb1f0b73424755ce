using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;


namespace BRISATIX.ECAD.DAL
{
    public static class Extensions
    {
        public static void SetAllowNull(this DataColumn col, bool bAllowNull)
        {
            // A null column is ignored. GetAllowNull has no such check and needs a non-null
            // column.
            if (col == null)
                return;

            if (col.ExtendedProperties.Contains("AllowNull"))
            {
                col.ExtendedProperties["AllowNull"] = bAllowNull;
            }
            else
            {
                col.ExtendedProperties.Add("AllowNull", bAllowNull);
            }
        }

        public static bool GetAllowNull(this DataColumn col)
        {
            if (col.ExtendedProperties.Contains("AllowNull"))
            {
                bool val = false;
                // The stored value goes through ToString and bool.TryParse, so a bool or a
                // "True"/"false" string both work. Anything else reads as false, as does a column
                // without the property.
                bool.TryParse(col.ExtendedProperties["AllowNull"].ToString(), out val);
                return val;
            }
            else
                return false;
        }

        public static void SetModifiedColumn(this DataTable table, DataColumn col)
        {
            if (table == null || col == null)
                return;
            string tagName = "ModifiedColumns";
            List<string> list = null;
            if (table.ExtendedProperties.Contains(tagName))
            {
                list = table.ExtendedProperties[tagName] as List<string>;
            }
            else
            {
                list = new List<string>();
                // The list is stored on the table before being filled, so later calls add to the
                // same instance.
                table.ExtendedProperties[tagName] = list;
            }
            // Names are compared ignoring case, so "Name" and "NAME" are recorded once. The first
            // spelling added is kept.
            if (!list.Contains(col.ColumnName,StringComparer.OrdinalIgnoreCase))
                list.Add(col.ColumnName);
        }

        public static List<string> GetModifiedColumns(this DataTable table)
        {
            if (table == null)
                return null;
            string tagName = "ModifiedColumns";
            List<string> list = null;
            if (table.ExtendedProperties.Contains(tagName))
            {
                list = table.ExtendedProperties[tagName] as List<string>;
            }
            else 
            {
                // A table with no modified columns gets a fresh empty list that is not stored on
                // the table, so adding to it has no effect. A null table returns null.
                list = new List<string>();
            }
            return list;
        }

        public static void RenameColumn(this DataTable table, string name , string newName)
        {
            if (table == null)
                return;
            try
            {
                // A missing old name does nothing. Exceptions from the rename, such as a duplicate
                // new name, are swallowed, so the column silently keeps its old name.
                if (table.Columns.Contains(name))
                {
                    table.Columns[name].ColumnName = newName;
                }
            }
            catch(Exception ) 
            {
            }
        }

    }


    public class LoginDb
    {
        /// <summary>
        /// Returns false when the user cancels. passwordError is empty on the first prompt and
        /// holds the last failure message after that. password is filled in by the handler.
        /// </summary>
        public delegate bool UserPasswordDelegate(string server, string userName, string passwordError, ref string password);
        public delegate bool ValidateLoginDelegate(string server, string userName, string password);

        public static UserPasswordDelegate GetUserPassword; // called when a valid password or can't be found for a server/userName


        // This delegate is used to return true if the server/userName/password is valid
        // If this is NULL, the login is accepted without validation.

        public ValidateLoginDelegate ValidateLogin;

        public bool HandleGetUserPassword { get; set; }
        public bool HandleValidateLogin { get; set; }

        private Logins m_db; // the XML logins database
        private string m_dbFile; // the filename of the XML login file
        private EncryptionManager m_mgr;

        public LoginDb()
        {
            // Get the thumbprint of the EncryptionManager
            string da = Bentley.DgnPlatformNET.ConfigurationManager.GetVariable("ELEC_CERTIFICATE_THUMBPRINT");

            m_mgr = new EncryptionManager(da);
            // Both flags start on, so GetLogin prompts and validates by default. SetPassword turns
            // them off only for its own lookup.
            HandleGetUserPassword = true; // always ask for a user password
            HandleValidateLogin = true;

            // Build the file name of the XML logins DB
            string LocalUserAppData = Bentley.DgnPlatformNET.ConfigurationManager.GetVariable("_USTN_LOCALUSERAPPDATAPATH");
            m_dbFile = System.IO.Path.Combine(LocalUserAppData, "logins.xml");
            // A fallback login from the db settings is written only when the logins file does not
            // exist yet. When PdmOn is "1" and both user name and password are non-empty, it is
            // encrypted, added and saved, so later runs load it from the file.
            if (!Load(m_dbFile))
            {
                // no db file, create a blank one and we'll try to load the settings
                m_db = new Logins();
                string da1 = "", server = "", userName = "", password = "", catalogPath = "", PdmOn = "", localDbPath = "";
                DbSettingsLoader.ReadDbSettings(ref da1, ref server, ref userName, ref password, ref catalogPath, ref PdmOn, ref localDbPath);

                if (PdmOn == "1" && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                {
                    Login login = new Login();
                    login.User = userName;
                    login.Password = m_mgr.Encrypt(password);
                    login.Server = server;
                    AddLogin(login);
                    Save();
                }
            }
        }


        private bool Load(string dbfile)
        {
            if (System.IO.File.Exists(dbfile))
            {
                // Open and read the XML file
                System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(Logins));
                // The file is read whole into m_db, replacing the list. A malformed file throws
                // out of the constructor.
                System.IO.StreamReader reader = new System.IO.StreamReader(dbfile);
                m_db = (Logins)xmlser.Deserialize(reader);
                reader.Close();
                reader.Dispose();

                return true;
            }
            return false;
        }

        /// <summary>
        /// saves the DB file
        /// </summary>
        public void Save()
        {
            // Save the modification file
            System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(Logins));
            // StreamWriter overwrites the whole file with the current list. Logins added or
            // changed only in memory are lost unless this runs.
            System.IO.StreamWriter writer = new System.IO.StreamWriter(m_dbFile);
            xmlser.Serialize(writer, m_db);
            writer.Close();
            writer.Dispose();

        }

        public Login GetLogin(string server, string userName)
        {
            bool userCanceled = false;
            return GetLogin(server, userName, ref userCanceled);
        }

        /// <summary>
        /// return TRUE if the specified userName is in the database
        /// </summary>
        /// <param name="server"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool DoesUserExist(string server, string userName)
        {
            if (server == null || string.IsNullOrEmpty(userName))
                return false;
            // Server and user are both matched ignoring case. Only the first match is used if
            // duplicates exist.
            Login login = (from lg in this.m_db.LoginList where lg.Server.Equals(server, StringComparison.OrdinalIgnoreCase) && lg.User.Equals(userName, StringComparison.OrdinalIgnoreCase) select lg).FirstOrDefault();
            if (login != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the Login information from the database file. First tries to return the userName/server from the database. If nothing
        /// is found in the database, then it will ask the user for the information (via GetUserPassword).
        /// </summary>
        /// <param name="server">desired server</param> 
        /// <param name="userName">desired userName</param>
        /// <param name="userCanceled">if user canceles dialog box </param>
        /// <returns></returns>
        public Login GetLogin(string server, string userName, ref bool userCanceled)
        {
            userCanceled = false;

            // make sure we at least have a server and userName. (Password can be null)
            if (server == null || string.IsNullOrEmpty(userName))
                return null;

            Login login = (from lg in this.m_db.LoginList where lg.Server.Equals(server, StringComparison.OrdinalIgnoreCase) && lg.User.Equals(userName, StringComparison.OrdinalIgnoreCase) select lg).FirstOrDefault();
            // Prompting is skipped when prompting is turned off or no handler is set, so the loop
            // below never runs and a missing or rejected stored login yields null.
            bool cancel = (!HandleGetUserPassword || GetUserPassword == null) ? true : false;
            // A stored login that fails validation is dropped, so the user is prompted again
            // instead of using the stale password.
            if ((login != null) && HandleValidateLogin && ValidateLogin != null)
            {
                // validate the login (and password in the database)
                if (!ValidateLogin(server, userName, m_mgr.Decrypt(login.Password)))
                {
                    login = null;
                }
            }
            string pwd = string.Empty;
            string passwordError = string.Empty;
            // Repeats until a login is built or the handler returns false. While validation is on,
            // a rejected password sets passwordError, which goes to the next prompt, and asks
            // again. A login built here is not added to the list or saved; the caller must do
            // that.
            while ((login == null) && (!cancel))
            {
                // can't find the data (or password is invalid) in the local XML db
                // so call the handler to get the data
                cancel = userCanceled = !GetUserPassword(server, userName, passwordError, ref pwd);
                if (!cancel)
                {
                    if ((HandleValidateLogin) && (ValidateLogin != null))
                    {
                        // validate the login (and password in the database)
                        if (ValidateLogin(server, userName, pwd))
                        {
                            login = NewLogin();
                            login.Server = server;
                            login.User = userName;
                            // encrypt the password
                            login.Password = m_mgr.Encrypt(pwd);

                        }
                        else
                        {
                            passwordError = MsgBox.ID2Msg_Localization("Login_Invalid_Password");
                        }
                    }
                    else
                    {
                        login = NewLogin();
                        login.Server = server;
                        login.User = userName;
                        login.Password = m_mgr.Encrypt(pwd);
                    }
                }
            }
            return login;

        }

        /// <summary>
        /// Sets a new password in the XML database
        /// </summary>
        /// <param name="server"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void SetPassword(string server, string userName, string password)
        {
            Login login = null;
            // turn off the password prompt and the validation check
            bool savedGetUserPassword = HandleGetUserPassword;
            bool savedValidateLogin = HandleValidateLogin;
            try
            {
                // Both flags are forced off so GetLogin only looks in the list, with no prompt and
                // no validation. The finally block restores them even if the lookup throws.
                HandleGetUserPassword = false; // don't ask for a password
                HandleValidateLogin = false; // don't validate
                login = GetLogin(server, userName);
            }
            finally
            {
                HandleGetUserPassword = savedGetUserPassword; // restore the setting
                HandleValidateLogin = savedValidateLogin; // restore the setting
            }
            if (login == null)
            {
                login = NewLogin();
                login.Server = server;
                login.User = userName;
                // The password is stored as given, with no encryption, unlike the logins built in
                // GetLogin. Nothing is saved to disk; call Save() afterwards.
                login.Password = password;
                AddLogin(login);
            }
            else
            {
                login.Password = password;
            }

        }

        ///<summary>
        ///  returns a new blank login
        /// </summary>
        public Login NewLogin()
        {
            return new Login();
        }

        /// <summary>
        /// Adds a login record to list, but does not Save() the XML file
        /// </summary>
        /// <param name="login"></param>
        public void AddLogin(Login login)
        {
            m_db.LoginList.Add(login);
        }
    }


    public class Logins
    {
        /// <summary>
        /// The list is serialized as the root content of logins.xml. Password holds the encrypted
        /// text for logins built through GetLogin.
        /// </summary>
        public List<Login> LoginList = new List<Login>();
    }
    /// <summary>
    /// This class holds the login username and encrypted password
    /// </summary>
    public class Login
    {
        // the server
        public string Server;

        public string User;

        public string Password;
    }

    /// <summary>
    /// Represents a PDM project
    /// </summary>
    public class ProjectDb
    {
        protected int m_projectId;

        internal ProjectDb()
        {

        }

        /// <summary>
        /// returns the project id
        /// </summary>
        public int ProjectId
        {
            get { return m_projectId; }
            protected set { m_projectId = value; }
        }
    }

    public class DBService
    {
        public DBService(string ApplicationPath) { }
    }
}
