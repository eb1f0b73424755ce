/*
 * Builds the drawn project with extra rows for the reports and runs
 * ConvertReport.ConvertReportData into a new temporary folder. It then reads the Reports.mdb
 * written there through Proxy. Each report table is compared as sorted, bar-joined rows, and the
 * folder is deleted afterwards.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BRISATIX.ECAD.DAL;
using MDBProxy;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class ReportDatabaseTests
    {
        /// <summary>
        /// Convert.ToString turns DBNull into an empty string. The ordinal sort puts capitals
        /// first, so BN and GY come before a and b, whatever order the table returns.
        /// </summary>
        private static string[] Rows(int connection, string sql)
        {
            return Proxy.GetTable(connection, sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => Convert.ToString(v))))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// The drawn project with what the reports read besides: the cable W1 on its line with core BN
        /// and its family, a cable W2 with a core and nothing else of its own, a jumper on X1, PLC pin
        /// 1 wired to K1:A1, and a page format without a size beside those of the pages.
        /// </summary>
        private static DrawnProject ReportedProject()
        {
            DrawnProject p = DrawnProject.Build();
            // Execute gives the first value of the first row, here the id of W1's symbol.
            int w1Symbol = (int)ProjectDatabase.Execute("SELECT id FROM Symbol WHERE device_id = @d", "d", p.W1Device);
            ProjectDatabase.Execute("UPDATE Symbol SET subtype = 'Conductor 1.alt.1' WHERE id = @id", "id", w1Symbol);
            p.Insert("SymbolCP", "name", "BN", "symbol_id", w1Symbol);
            // The family XML carries the cable type H07RN-F and the gauge 1.5 that the cable and
            // field wire reports show for W1.
            p.Insert("DevInfo", "devFamily", "CAB3", "devFamilyXML",
                "<deviceFamily><descs><desc name=\"Cable Type\"><![CDATA[H07RN-F]]></desc><desc name=\"Gauge\">1.5</desc></descs></deviceFamily>");
            // W2 takes the installation of X1 and the location of W1.
            int w2 = p.Insert("ParentDevice", "name", "W2", "anum", "$W02", "installation_id", p.Db.GetTableBySQL2("SELECT installation_id FROM ParentDevice WHERE id = " + p.X1).Rows[0][0],
                "location_id", p.Db.GetTableBySQL2("SELECT location_id FROM ParentDevice WHERE name = 'W1' AND project_id = " + p.ProjectId).Rows[0][0]);
            int w2Device = p.Insert("Device", "name", "1", "parent_device_id", w2, "devicefamily", "CAB9", "type", "cable");
            int w2Symbol = p.Insert("Symbol", "name", "CABLE", "type", "cable", "subtype", "Conductor 1.alt.1", "page_id", p.Page2, "device_id", w2Device, "x", 500.0, "y", 500.0);
            p.Insert("SymbolCP", "name", "GY", "symbol_id", w2Symbol);
            p.Insert("TerminalJumper", "name", "J1", "cp1_id", p.T[0, 0], "cp2_id", p.T[1, 1]);
            int pin = p.Insert("SymbolCP", "name", "1", "symbol_id", p.PlcSymbol);
            p.Insert("Branch", "potential_id", 9, "cp1_id", pin, "cp2_id", p.KA1, "page_id", p.Page2);
            // Execute binds by name, so the pairs can come in any order. Every page format of the
            // project gets the same A3 settings, with a 420 by 297 page and the LINENO line number
            // symbol.
            ProjectDatabase.Execute("UPDATE PageFormat SET settings = @s WHERE project_id = @p", "p", p.ProjectId, "s", "<PF size=\"A3\"><PageFormat><Description>A3 landscape</Description>"
                + "<PageSize x1=\"0\" y1=\"0\" x2=\"420\" y2=\"297\" /></PageFormat><Columns><Column><LineNumber symbolPath=\"LINENO\" /></Column></Columns></PF>");
            // This format has no PageSize, so its report row carries zeros and no line number
            // symbol.
            p.Insert("PageFormat", "name", "Blank", "settings", "<PF size=\"A4\"><PageFormat><Description>Blank</Description></PageFormat></PF>");
            return p;
        }

        [Fact]
        public void ReportsDatabaseLinksTheProjectPartsPhrasesAndCatalogAndFillsTheReportTables()
        {
            DrawnProject p = ReportedProject();
            string folder = Path.Combine(Path.GetTempPath(), "reports" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Reads the project from the tests' SQL Server database with its user and password,
            // and writes the report database into the folder.
            new ConvertReport().ConvertReportData(p.ProjectId, ProjectDatabase.User, ProjectDatabase.Password, ProjectDatabase.Server, ProjectDatabase.Name, "2", false, folder, false);

            int reports = Proxy.NewConnection_MDB(Path.Combine(folder, "Reports.mdb"));
            try
            {
                // These are the core names of terminal and cable symbols, grouped so each name
                // appears once: BN and GY from the cables, a and b from the terminals.
                Assert.Equal(new[] { "BN", "GY", "a", "b" }, Rows(reports, "select name from SymbolCP where symbol_id in (select id from Symbol where type in ('terminal', 'cable')) group by name"));
                Assert.Equal(p.ProjectId.ToString(), Rows(reports, "select id from Project0").Single());
                Assert.Empty(Rows(reports, "select * from parts_database"));
                Assert.NotEmpty(Rows(reports, "select Phrase from Phrases"));
                Assert.NotNull(Proxy.GetTable(reports, "select blkName from sym0 union all select devFamily from dev0 union all select mcrName from mac0 union all select mcrName from tit0"));

                // The two A3 rows are the same because the update above gave every format of the
                // project the same settings.
                Assert.Equal(new[] { "A3|A3 landscape|0|0|420|297|LINENO", "A3|A3 landscape|0|0|420|297|LINENO", "Blank|Blank|0|0|0|0|" }, Rows(reports, "select * from PAGE_FORMAT"));
                Assert.Equal(new[] { "PLANT|CAB1|PLC1|Schematics|2||I0.0|Pump on|1|PLANT|CAB1|K1|A1" }, Rows(reports, "select * from Rep_PLCList"));
                // W2 reports only installation, location and name, plus the 1 in the column where
                // W1 also has 1.
                Assert.Equal(new[] { "PLANT|FIELD|W1|H07RN-F||25 m|1.5|25|PN-CABLE|1|PLANT|CAB1|X1|PLANT|FIELD|M1", "PLANT|FIELD|W2|||||||1||||||" },
                    Rows(reports, "select * from Rep_cablelist"));
                Assert.Equal(new[] { "PLANT|FIELD|W1|H07RN-F|||1.5|CAB3|PN-CABLE|BN|PLANT|CAB1|X1|PLANT|FIELD|M1", "PLANT|FIELD|W2|||||CAB9||GY||||||" },
                    Rows(reports, "select * from Rep_FieldWire"));
                Assert.Equal(new[] { "PLANT|CAB1|X1|10||Schematics|2|3|a|||", "PLANT|CAB1|X1|10||Schematics|2|3|b|||", "PLANT|CAB1|X1|1|J1|Schematics|1|1|a|||",
                    "PLANT|CAB1|X1|1||Schematics|1|1|b|PLANT|FIELD|M1", "PLANT|CAB1|X1|2|J1|Schematics|1|2|b|||", "PLANT|CAB1|X1|2||Schematics|1|2|a|PLANT|CAB1|K1" }, Rows(reports, "select * from Rep_Terminals"));
            }
            finally
            {
                // The connection is closed before the folder holding Reports.mdb is deleted.
                Proxy.CloseConnection(ref reports);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RunAgainStartsFromAFreshCopyOfTheTemplate()
        {
            DrawnProject p = ReportedProject();
            string folder = Path.Combine(Path.GetTempPath(), "reports" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (int run = 0; run < 2; run++)
            {
                new ConvertReport().ConvertReportData(p.ProjectId, ProjectDatabase.User, ProjectDatabase.Password, ProjectDatabase.Server, ProjectDatabase.Name, "2", false, folder, false);
            }
            Assert.Empty(Dialogs.Shown);
            int reports = Proxy.NewConnection_MDB(Path.Combine(folder, "Reports.mdb"));
            // There are six rows, as after a single run, not twelve, so the second run does not
            // add to the first run's data.
            Assert.Equal(6, Rows(reports, "select * from Rep_Terminals").Length);
            Proxy.CloseConnection(ref reports);
            Directory.Delete(folder, true);
        }
    }
}
