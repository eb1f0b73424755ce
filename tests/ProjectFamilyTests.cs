/*
 * Checks that DBDevice lookups of device families and symbols prefer a project's own rows in
 * DevInfo and BlkInfo over the catalog's, and do so only for that project.
 * OpenProjectWithOwnCopies builds such a project: its RELAY family is rewritten, and it holds its
 * own COIL of another date and an exact copy of the catalog's NO_CONTACT. A second, bare project
 * answers from the catalog. Rows are written with plain SQL through ProjectDatabase, so the
 * library sees them only by reading the database.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRISATIX.ECAD.DAL;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class ProjectFamilyTests
    {
        /// <summary>
        /// The project's RELAY has four symbol references. Its NO contact is wired on 43 and 44
        /// where the catalog's uses 13 and 14, and it has a Pilot contact that the catalog's family
        /// lacks.
        /// </summary>
        private const string ProjectRelay = "<deviceFamily name=\"RELAY\" version=\"1.0\" type=\"std\"><descs><desc order=\"1\" name=\"Description\" phraseid=\"\">Project relay</desc></descs><xref name=\"\" symbolName=\"\" abs=\"false\" ip=\" \"/>"
            + "<symbolRef name=\"Coil\" desc=\"Coil\"><choice name=\"Coil\" symbolName=\"COIL\" number=\"\"><xcp name=\"A1\" potgrp=\"\"/><xcp name=\"A2\" potgrp=\"\"/></choice></symbolRef>"
            + "<symbolRef name=\"NO\" desc=\"Normally open\"><choice name=\"NO\" symbolName=\"NO_CONTACT\" number=\"1\"><xcp name=\"43\" potgrp=\"1\"/><xcp name=\"44\" potgrp=\"1\"/></choice></symbolRef>"
            + "<symbolRef name=\"NC\" desc=\"Normally closed\"><choice name=\"NC\" symbolName=\"NC_CONTACT\" number=\"2\"><xcp name=\"21\" potgrp=\"2\"/><xcp name=\"22\" potgrp=\"2\"/></choice></symbolRef>"
            + "<symbolRef name=\"Pilot\" desc=\"Pilot contact\"><choice name=\"Pilot\" symbolName=\"PILOT_CONTACT\" number=\"3\"><xcp name=\"31\" potgrp=\"3\"/><xcp name=\"32\" potgrp=\"3\"/></choice></symbolRef></deviceFamily>";

        /// <summary>
        /// Writes into the project database from outside the library, as another program would.
        /// </summary>
        private static void Write(string sql, params object[] values)
        {
            // Names the values @p0, @p1 and so on for ProjectDatabase.Execute, which takes name
            // and value pairs: Write(sql, "a", 5) runs sql with @p0 = "a" and @p1 = 5.
            ProjectDatabase.Execute(sql, values.SelectMany((value, i) => new[] { "p" + i, value }).ToArray());
        }

        /// <summary>
        /// A project that took the catalog's families and then changed its relay, and holds its own
        /// coil symbol of another date and a copy of the catalog's contact.
        /// </summary>
        private static SqlServerProject OpenProjectWithOwnCopies(DBDevice catalog, out int projectId)
        {
            SqlServerProject db = ProjectDatabase.Open(out projectId);
            // Three devices of two families; RELAY appears twice, yet the project gets two DevInfo
            // rows, as the count in the first test shows.
            catalog.UpdateFamilies(new Dictionary<int, string> { { 1, "RELAY" }, { 2, "MOTOR_3PH" }, { 3, "RELAY" } }, projectId, db);
            // devSymName lists the family's symbols between semicolons; adding PILOT_CONTACT here
            // is what puts that symbol in a family in this project only.
            Write("update DevInfo set devDesc = @p0, devFamilyXML = @p1, devSymName = @p2 where devFamily = 'RELAY' and project_id = @p3",
                "Project relay", ProjectRelay, ";COIL;NO_CONTACT;NC_CONTACT;PILOT_CONTACT;", projectId);
            Write("insert into BlkInfo(blkname, blkdesc, type, blkSymXML, project_id) values(@p0, @p1, 'Schematic', @p2, @p3)",
                "COIL", "Project coil", "<symbol name=\"COIL\" type=\"Schematic\" date=\"2025-06-01 08:00:00\"/>", projectId);
            // Copying the catalog's own XML makes this copy equal to the catalog's, so unlike COIL
            // it is not reported as different.
            Write("insert into BlkInfo(blkname, blkdesc, type, blkSymXML, project_id) values(@p0, @p1, 'Schematic', @p2, @p3)",
                "NO_CONTACT", "Normally open contact", catalog.GetSymbolXml2("NO_CONTACT"), projectId);
            return db;
        }

        [Fact]
        public void ProjectCopiesComeBeforeTheCatalogsFamiliesAndSymbols()
        {
            DBDevice catalog = CatalogTests.OpenCatalog();
            int projectId, otherId;
            SqlServerProject db = OpenProjectWithOwnCopies(catalog, out projectId);
            Assert.Equal(2, db.GetTableBySQL2("select devFamily from DevInfo where project_id=" + projectId).Rows.Count);
            // A second project with no copies; lookups under its id answer from the catalog.
            ProjectDatabase.Open(out otherId);

            Assert.Equal("Project relay", catalog.GetFamilyDescription("RELAY", projectId, db));
            Assert.Equal("Control relay", catalog.GetFamilyDescription("RELAY", otherId, db));
            DataRow family = Assert.Single(catalog.GetDeviceFamily("COIL", projectId, db).Rows.Cast<DataRow>());
            Assert.Equal("Project relay", family["Description"]);
            Assert.Equal("RELAY", catalog.GetDeviceFamily(new[] { "COIL", "PILOT_CONTACT" }, projectId, db).Rows[0]["Name"]);
            // In the bare project PILOT_CONTACT is in no family, so no family takes both symbols
            // and the result is null.
            Assert.Null(catalog.GetDeviceFamily(new[] { "COIL", "PILOT_CONTACT" }, otherId, db));
            Assert.True(catalog.HasDeviceFamily("PILOT_CONTACT", projectId, db));
            Assert.False(catalog.HasDeviceFamily("PILOT_CONTACT", otherId, db));
            Assert.True(catalog.HasDeviceFamily("MOTOR", otherId, db));
            Assert.Equal("Project relay", catalog.GetDeviceFamilyXml("RELAY", projectId, db).SelectSingleNode("descs/desc").InnerText);
            Assert.Equal("Control relay", catalog.GetDeviceFamilyXml("RELAY", otherId, db).SelectSingleNode("descs/desc").InnerText);
            Assert.True(catalog.HasFamily("RELAY", "PILOT_CONTACT", projectId, db));
            Assert.False(catalog.HasFamily("RELAY", "PILOT_CONTACT", otherId, db));
            Assert.True(catalog.HasFamily("RELAY", "COIL", otherId, db));
            Assert.True(catalog.HasFamily("MOTOR_3PH", otherId, db));
            Assert.Equal(new[] { "43", "44" }, catalog.GetCPInFamily2("RELAY", "NO", projectId, db));
            Assert.Equal(new[] { "13", "14" }, catalog.GetCPInFamily2("RELAY", "NO", otherId, db));

            // COIL comes from the project's copy, while MOTOR, of which the project has no copy,
            // falls back to the catalog's description.
            Assert.Contains("2025-06-01", catalog.GetSymbolXml("COIL", projectId, db).OuterXml);
            Assert.Contains("2024-01-15", catalog.GetSymbolXml2("COIL", otherId, db));
            Assert.Equal("Project coil", catalog.GetSymbolDesc("COIL", db, projectId));
            Assert.Equal("Three-phase motor", catalog.GetSymbolDesc("MOTOR", db, projectId));

            // Device id 0 with the family name; the project's component list includes the pilot
            // contact added to its RELAY.
            DataTable components = catalog.GetDeviceComponent(0, projectId, "RELAY", "", db);
            Assert.Contains("PILOT_CONTACT", components.Rows.Cast<DataRow>().Select(r => r["Symbol"].ToString()));
            Assert.DoesNotContain("PILOT_CONTACT", catalog.GetDeviceComponent(0, otherId, "RELAY", "", db).Rows.Cast<DataRow>().Select(r => r["Symbol"].ToString()));
            // The batch overload keys its result by device id, here 0.
            Dictionary<int, DataTable> byDevice = catalog.GetDeviceComponent(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, "MOTOR_3PH") }, otherId, new List<string> { "" }, db);
            Assert.Equal("MOTOR", byDevice[0].Rows[0]["Symbol"]);
            Assert.Equal(components.Rows.Count, catalog.GetDeviceComponent("", "", "K1", projectId, "RELAY", "", db).Rows.Count);
            // ProjectDatabase.Open calls Dialogs.Answer, which clears Shown, so this covers only
            // the message boxes raised since the second project was opened.
            Assert.Empty(Dialogs.Shown);
        }

        /// <summary>
        /// A device with an empty family string is still resolved through its symbols, while a
        /// device of family NONE gets an empty table; each keeps its own key in the result.
        /// </summary>
        [Fact]
        public void DevicesWithoutAFamilyOrSymbolsKeepTheirPlaceInABatch()
        {
            DBDevice catalog = CatalogTests.OpenCatalog();
            DrawnProject p = DrawnProject.Build();
            int terminal = (int)ProjectDatabase.Execute("SELECT device_id FROM Symbol WHERE id = @s", "s", p.TerminalSymbols[0]);
            // Family NONE and no symbols of its own.
            int bare = p.Insert("Device", "name", "2", "parent_device_id", p.K1, "devicefamily", "NONE", "type", "coil");

            Dictionary<int, DataTable> components = catalog.GetDeviceComponent(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(terminal, ""),
                new KeyValuePair<int, string>(bare, "NONE") }, p.ProjectId, new List<string> { "", "" }, p.Db);
            Assert.Contains("TERM", components[terminal].Rows.Cast<DataRow>().Select(r => r["Symbol"]));
            Assert.Empty(components[bare].Rows);
            // The terminal asked alone gives the same answer as in the batch.
            components = catalog.GetDeviceComponent(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(terminal, "") }, p.ProjectId, new List<string> { "" }, p.Db);
            Assert.Contains("TERM", components[terminal].Rows.Cast<DataRow>().Select(r => r["Symbol"]));
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void ChangedProjectCopiesAreListedAgainstTheCatalog()
        {
            DBDevice catalog = CatalogTests.OpenCatalog();
            int projectId;
            SqlServerProject db = OpenProjectWithOwnCopies(catalog, out projectId);

            DataTable families = catalog.GetDiffFamilyInfo(projectId, db);
            // The changed RELAY is listed twice, once as old and once as new, in that order.
            Assert.Equal(new[] { "old", "new" }, families.Rows.Cast<DataRow>().Select(r => r["diff"].ToString()));
            Assert.All(families.Rows.Cast<DataRow>(), r => Assert.Equal("RELAY", r["devFamily"]));
            // COIL differs by its date, while NO_CONTACT is an identical copy and MOTOR has no
            // project copy, so neither of those counts as different.
            Assert.True(catalog.IsSymbolDiff("COIL", projectId, db));
            Assert.False(catalog.IsSymbolDiff("NO_CONTACT", projectId, db));
            Assert.False(catalog.IsSymbolDiff("MOTOR", projectId, db));
            DataRow symbol = Assert.Single(catalog.GetDiffSymbolInfo(projectId, db).Rows.Cast<DataRow>());
            Assert.Equal("COIL", symbol["name"]);
            // The catalog column ends with IEC, the templatename that ProjectDatabase.Open gives
            // every test project.
            Assert.EndsWith("IEC", symbol["catalog"].ToString());
        }

        /// <summary>
        /// For names found in neither the project nor the catalog, XML lookups give null,
        /// descriptions an empty string, tables no rows, and checks false.
        /// </summary>
        [Fact]
        public void SymbolOrFamilyInNeitherHasNothing()
        {
            DBDevice catalog = CatalogTests.OpenCatalog();
            int projectId;
            SqlServerProject db = OpenProjectWithOwnCopies(catalog, out projectId);

            Assert.Null(catalog.GetSymbolXml("NO_SUCH_SYMBOL", projectId, db));
            Assert.Null(catalog.GetSymbolXml2("NO_SUCH_SYMBOL", projectId, db));
            Assert.Equal(string.Empty, catalog.GetSymbolDesc("NO_SUCH_SYMBOL", db, projectId));
            Assert.False(catalog.HasDeviceFamily("NO_SUCH_SYMBOL", projectId, db));
            Assert.Empty(catalog.GetDeviceFamily("NO_SUCH_SYMBOL", projectId, db).Rows);
            Assert.Null(catalog.GetDeviceFamilyXml("NO_SUCH_FAMILY", projectId, db));
            Assert.False(catalog.HasFamily("NO_SUCH_FAMILY", projectId, db));
            Assert.Empty(catalog.GetCPInFamily2("NO_SUCH_FAMILY", "NO", projectId, db));
            Assert.Equal(string.Empty, catalog.GetFamilyDescription("NO_SUCH_FAMILY", projectId, db));
            Assert.Empty(Dialogs.Shown);
        }
    }
}
