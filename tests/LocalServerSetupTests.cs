using System;
using System.IO;
using System.Xml;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// Setting up a local SQL Server. The steps that connect to (local)\instance with Windows
    /// authentication and run SQLCMD cannot reach a server here (Mono's SqlClient has neither), so
    /// they are run as far as they go: to the failed connection and the missing SQLCMD.
    /// </summary>
    public class LocalServerSetupTests
    {
        [Fact]
        public void SetupXmlNamesTheNewDatabaseAndItsLogin()
        {
            string thumbprint = LoginTests.Thumbprint;

            DBDevice.WriteXMLSetting(@"PC1\SQLEXPRESS", "ECADParts", true);

            XmlNode format = BaseUtility.ApplicationConfiguration.SetupRootNode.SelectSingleNode("//Config[@name='ANSI-IEEE Default']/ProjectDbFormat");
            Assert.Equal("ECADParts", format.Attributes["dbname"].Value);
            Assert.Equal(@"PC1\SQLEXPRESS", format["SqlServer"].InnerText);
            Assert.Equal("ecaduser", format["SqlUser"].InnerText);
            Assert.Equal("<DB_PASSWORD>", new EncryptionManager(thumbprint).Decrypt(format["SqlPass"].InnerText));
            Assert.False(DBDevice.GetIsJICFormSetupFile());
        }

        [Fact]
        public void LocalInstanceIsNotReachedWithWindowsAuthentication()
        {
            Dialogs.Answer();
            string script = Path.Combine(Path.GetTempPath(), "create" + Guid.NewGuid().ToString("N") + ".sql");
            File.WriteAllText(script, "CREATE DATABASE [$ShortProductName$]");
            try
            {
                Assert.False(DBDevice.IsInstanceExistWithPermission("SQLEXPRESS"));
                Assert.False(DBDevice.IsDatabaseExist("SQLEXPRESS", "ECADParts"));
                DBDevice.CreatePartsDatabase("SQLEXPRESS", "ECADParts", true, Path.GetTempPath());
                Assert.Empty(Dialogs.Shown);

                DBDevice.CreateDatabase("SQLEXPRESS", "ECADParts", script);

                Assert.Equal("CREATE DATABASE [ECADParts]", File.ReadAllText(Path.Combine(Path.GetTempPath(), "tempsql.sql")));
                Assert.Equal(2, Dialogs.Shown.Count);
            }
            finally
            {
                File.Delete(script);
            }
        }
    }
}
