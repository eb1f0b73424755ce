/*
 * Tests saved SQL logins: LoginDb, SQLLoginValidator and EncryptionManager. The static constructor
 * makes a self-signed certificate with openssl, adds it with its private key to the current user's
 * My store through certmgr, and sets environment variables naming its thumbprint and the folder
 * for logins.xml. Thumbprint is internal so other test classes can encrypt and decrypt with the
 * same certificate. LoginDb.GetUserPassword is static and so shared between tests, which is why
 * the tests set it back to null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class LoginTests
    {
        internal static readonly string Thumbprint;
        private static readonly string UserFolder = Path.Combine(Path.GetTempPath(), "ecad-logins-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Makes a certificate of its own and puts it, with its private key, in the current user's
        /// store (under XDG_CONFIG_HOME, which test.sh points at a folder of the run's own); the
        /// host's configuration variables name it and the folder of logins.xml.
        /// </summary>
        static LoginTests()
        {
            Directory.CreateDirectory(UserFolder);
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=ecad-logins");
            Run("openssl", "pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:logins -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            Run("certmgr", "-add -c -p logins My cert.pfx");
            string fingerprint = Run("openssl", "x509 -in cert.pem -noout -fingerprint -sha1");
            // The openssl output looks like "SHA1 Fingerprint=AB:CD:…". The text after "=" with
            // its colons removed and trimmed gives "ABCD…".
            Thumbprint = fingerprint.Substring(fingerprint.IndexOf('=') + 1).Replace(":", string.Empty).Trim();
            Environment.SetEnvironmentVariable("ELEC_CERTIFICATE_THUMBPRINT", Thumbprint);
            Environment.SetEnvironmentVariable("_USTN_LOCALUSERAPPDATAPATH", UserFolder);
        }

        private static string Run(string program, string arguments)
        {
            // UseShellExecute must be false for the output to be redirected. All the files from
            // the calls land in UserFolder.
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { WorkingDirectory = UserFolder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                // The output is read to the end before WaitForExit, so a full pipe cannot block
                // the child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static string ConnectionString(string password = null)
        {
            // With no password, the Password key is left out entirely, and the saved login has to
            // supply it.
            return "Data Source=" + ProjectDatabase.Server + ";Initial Catalog=" + ProjectDatabase.Name + ";User ID=" + ProjectDatabase.User + (password == null ? string.Empty : ";Password=" + password);
        }

        [Fact]
        public void SavedLoginFillsItsPasswordIntoAConnectionString()
        {
            // Without logins.xml and without a prompt delegate, DoesUserExist still has to find
            // the user. The file it writes must not hold the clear password.
            File.Delete(Path.Combine(UserFolder, "logins.xml"));
            LoginDb.GetUserPassword = null;
            Assert.True(new LoginDb().DoesUserExist(ProjectDatabase.Server, ProjectDatabase.User));
            Assert.DoesNotContain(ProjectDatabase.Password, File.ReadAllText(Path.Combine(UserFolder, "logins.xml")));

            string connectionString = SQLLoginValidator.ApplyPassword(ConnectionString());
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
            }
            // The connection opened, and the builder reads the password that ApplyPassword put in.
            Assert.Equal(ProjectDatabase.Password, new SqlConnectionStringBuilder(connectionString).Password);
            Assert.True(new LoginDb().DoesUserExist(ProjectDatabase.Server, ProjectDatabase.User));
        }

        [Fact]
        public void RejectedPasswordIsAskedForAgainUntilTheUserCancels()
        {
            SQLLoginValidator validator = new SQLLoginValidator(ConnectionString());
            Assert.False(validator.ValidateLogin(ProjectDatabase.Server, ProjectDatabase.User, "wrong"));
            Assert.True(validator.ValidateLogin(ProjectDatabase.Server, ProjectDatabase.User, ProjectDatabase.Password));

            LoginDb logins = new LoginDb();
            // A stale encrypted password is stored, and the real validator is hooked in, so
            // GetLogin has to reject the stored password and prompt.
            logins.SetPassword(ProjectDatabase.Server, ProjectDatabase.User, new EncryptionManager(Thumbprint).Encrypt("stale"));
            logins.ValidateLogin = validator.ValidateLogin;
            Queue<string> answers = new Queue<string>(new[] { "wrong", ProjectDatabase.Password });
            List<string> errors = new List<string>();
            LoginDb.GetUserPassword = (string server, string user, string error, ref string password) =>
            {
                errors.Add(error);
                password = answers.Count > 0 ? answers.Dequeue() : null;
                return password != null;
            };
            // The first prompt comes with an empty error and gets "wrong". The second comes with
            // "Login_Invalid_Password" and gets the right password, which is then returned
            // encrypted.
            Login login = logins.GetLogin(ProjectDatabase.Server, ProjectDatabase.User);
            Assert.Equal(new[] { string.Empty, "Login_Invalid_Password" }, errors);
            Assert.Equal(ProjectDatabase.Password, new EncryptionManager(Thumbprint).Decrypt(login.Password));

            bool canceled = false;
            // The queue is empty now, so the delegate returns false with a null password. GetLogin
            // gives null and sets canceled.
            Assert.Null(logins.GetLogin(ProjectDatabase.Server, "nobody", ref canceled));
            Assert.True(canceled);
            LoginDb.GetUserPassword = null;
        }

        [Fact]
        public void ThumbprintWithoutCertificateIsRefused()
        {
            Assert.Throws<CryptographicException>(() => new EncryptionManager(new string('0', 40)));
        }
    }
}
