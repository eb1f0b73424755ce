/*
 * Writes one motor device family XML into its own temporary folder and checks that two readers,
 * FamilyInfo and Family, read its fields, save a change under a new name and read the change back.
 * xUnit makes a new instance for each test, so each test gets its own folder: the constructor
 * creates it and Dispose deletes it with its contents.
 */
using System;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL.FileAccess;
using Bentley.Electrical.Data.FileAccess;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class FamilyFileTests : IDisposable
    {
        private const string MotorFamily =
            "<deviceFamily name=\"Motor\" type=\"std\" version=\"4.0\">" +
            "<descs><desc order=\"1\" name=\"Description_001\" phraseid=\"7\">Motor</desc>" +
            "<desc order=\"4\" name=\"PartNumber\" phraseid=\"\">M-100</desc></descs>" +
            "<xref name=\"\" symbolName=\"MOTOR_X\" abs=\"false\" ip=\"1 2\" />" +
            "<symbolRef name=\"coil\" desc=\"Coil\"><choice name=\"main\" symbolName=\"COIL1\" number=\"1\">" +
            "<xcp name=\"A1\" potgrp=\"\" /></choice></symbolRef></deviceFamily>";

        /// <summary>
        /// A GUID in the folder name keeps runs apart from any folder left behind.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "families" + Guid.NewGuid().ToString("N"));

        public FamilyFileTests()
        {
            Directory.CreateDirectory(m_folder);
            File.WriteAllText(Path.Combine(m_folder, "Motor.xml"), MotorFamily);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void FamilyInfoReadsChangesSavesAndReadsBack()
        {
            FamilyInfo family = new FamilyInfo(m_folder, "Motor.xml");
            Assert.Equal("Motor", family.Name);
            Assert.Equal("std", family.FamilyType);
            Assert.Equal("7", family.Desc_001.PhraseId);
            Assert.Equal("M-100", family.PartNumber.Text);

            family.Desc_001.Text = "Pump motor";
            // Saves as Pump.xml in the same folder; the reread shows that the name follows the new
            // file and that the xref and the coil choice are kept.
            family.SaveFamilyXML(m_folder, "Pump");

            FamilyInfo reread = new FamilyInfo(m_folder, "Pump.xml");
            Assert.Equal("Pump", reread.Name);
            Assert.Equal("Pump motor", reread.Desc_001.Text);
            Assert.Equal("M-100", reread.PartNumber.Text);
            Assert.Equal("MOTOR_X", reread.CoreTags.Single().Xref.SymbolName);
            Assert.Equal("COIL1", reread.CoreTags.Single().Roles.Single().RoleItems.Single().SymbolName);
        }

        [Fact]
        public void FamilyReadsChangesSavesAndReadsBack()
        {
            Family family = new Family(Path.Combine(m_folder, "Motor.xml"));
            // The family's type std reads as FamilyType.Standard.
            Assert.Equal(FamilyType.Standard, family.Type);
            Assert.Equal("Motor", family.DescList["Description_001"].Value);

            family.Name = "Pump";
            family.DescList["PartNumber"].Value = "P-200";
            family.Save(Path.Combine(m_folder, "Pump.xml"));

            Family reread = new Family(Path.Combine(m_folder, "Pump.xml"));
            Assert.Equal("Pump", reread.Name);
            Assert.Equal("P-200", reread.DescList["PartNumber"].Value);
            // Role coil in the fixture has the desc Coil, which GetRoleDesc returns for
            // coil.alt.1.
            Assert.Equal("Coil", reread.GetRoleDesc(string.Empty, "coil.alt.1"));

            // Removing one desc leaves the others reachable by their names.
            reread.DescList.Remove(reread.DescList["Description_001"]);
            Assert.Equal("P-200", reread.DescList["PartNumber"].Value);
        }
    }
}
