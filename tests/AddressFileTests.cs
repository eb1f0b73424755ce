/*
 * Tests AddressFile. A new name starts from the default lines and logo. The lines, position and
 * logo name that are set and saved come back in a later instance, even after an unchanged instance
 * saves in between. A .dgn file placed in the address folder appears among the listed logo files.
 */
using System;
using System.IO;
using BRISATIX.ECAD.DAL.FileAccess;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class AddressFileTests
    {
        [Fact]
        public void NewFileStartsFromDefaultAndKeepsItsLinesAcrossSaves()
        {
            // A GUID in the name makes the file new on each run; the file is deleted at the end.
            string name = "Address" + Guid.NewGuid().ToString("N");
            AddressFile file = new AddressFile(name);
            Assert.Equal(new[] { "Company", "Street 1", "Town" }, file.Content);
            Assert.Equal("Empty", file.LogoFileName);

            file.Content = new[] { "Works", "Road 2" };
            file.X = 10;
            file.Y = 20;
            // The logo name holds a comma and a space, and the reread checks that it comes back
            // whole.
            file.LogoFileName = "logo, small.dgn";
            file.Save();
            // An instance that is loaded and saved unchanged must keep what the first instance
            // saved.
            new AddressFile(name).Save();

            AddressFile reread = new AddressFile(name);
            Assert.Equal(new[] { "Works", "Road 2" }, reread.Content);
            Assert.Equal(10, reread.X);
            Assert.Equal(20, reread.Y);
            Assert.Equal("logo, small.dgn", reread.LogoFileName);
            // The saved file is the name plus .txt in DirectoryPath.
            File.Delete(Path.Combine(reread.DirectoryPath, name + ".txt"));
        }

        [Fact]
        public void LogoFilesAreTheDrawingFilesOfTheFolder()
        {
            AddressFile file = new AddressFile("Default");
            string logo = Path.Combine(file.DirectoryPath, "Logo" + Guid.NewGuid().ToString("N") + ".dgn");
            // An empty file is enough to be listed, and the finally removes it even when the
            // assertion fails.
            File.WriteAllText(logo, string.Empty);
            try
            {
                Assert.Contains(logo, file.GetAllLogoFile());
            }
            finally
            {
                File.Delete(logo);
            }
        }
    }
}
