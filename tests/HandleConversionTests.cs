/*
 * Builds a small Access project file whose element handles are written in decimal, runs DBDevice's
 * conversions on it, and reads the tables back through MDBProxy to compare. xUnit creates a new
 * instance for each test, so each test gets its own file from the constructor, and Dispose deletes
 * it. The first test converts the whole file: decimal handles become hexadecimal, .DGN page names
 * become .DWG, and values that are not numbers, such as V or an empty string, stay as they are.
 * The second applies an XML table of old and new handles to the rows of one named page only.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using MDBProxy;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class HandleConversionTests : IDisposable
    {
        /// <summary>
        /// Path of the temporary .mdb, made unique per instance by a GUID in its name.
        /// </summary>
        private readonly string m_file;

        /// <summary>
        /// A project file of the other CAD format: two pages, symbols (a BOX among them) with their
        /// connection points, fields, wires, wire numbers, cross-references, descriptions and routing
        /// regions, all carrying decimal element handles.
        /// </summary>
        public HandleConversionTests()
        {
            m_file = AccessFile.Create(Path.Combine(Path.GetTempPath(), "project" + Guid.NewGuid().ToString("N") + ".mdb"),
                "create table Page (id counter primary key, fileName text(255), titleblock memo)",
                "insert into Page (fileName, titleblock) values ('P1.DGN', '<TB><Text handle=\"255\" /><Text handle=\"4096\" /><Text handle=\"\" /></TB>')",
                "insert into Page (fileName, titleblock) values ('P2.DGN', '')",
                "insert into Page (fileName, titleblock) values ('Owner''s.DGN', '<TB><Text handle=\"16\" value=\"Owner''s\" /></TB>')",
                "create table Symbol (id counter primary key, name text(255), handle text(50), balloongroup text(50))",
                "insert into Symbol (name, handle, balloongroup) values ('RELAY', '300', 'balloon400')",
                "insert into Symbol (name, handle, balloongroup) values ('BOX', '1000', '')",
                "insert into Symbol (name, handle, balloongroup) values ('MOTOR', 'V', 'balloon12')",
                "create table SymbolCP (id counter primary key, symbol_id integer, config text(50))",
                "insert into SymbolCP (symbol_id, config) values (2, '17')",
                "insert into SymbolCP (symbol_id, config) values (2, '18')",
                "insert into SymbolCP (symbol_id, config) values (2, 'V')",
                "insert into SymbolCP (symbol_id, config) values (1, '99')",
                "create table Field (id counter primary key, page_id integer, handle text(50), texthandle text(50))",
                "insert into Field (page_id, handle, texthandle) values (1, '10', '11')",
                "insert into Field (page_id, handle, texthandle) values (1, '255', '256')",
                "create table LogicalLine (id counter primary key, page_id integer, handle text(50))",
                "insert into LogicalLine (page_id, handle) values (1, '500')",
                "insert into LogicalLine (page_id, handle) values (1, 'V')",
                "insert into LogicalLine (page_id, handle) values (3, '500')",
                "create table WireNoText (id counter primary key, page_id integer, handle text(50))",
                "insert into WireNoText (page_id, handle) values (1, '600')",
                "insert into WireNoText (page_id, handle) values (1, '')",
                "insert into WireNoText (page_id, handle) values (1, 'V')",
                "create table CrossRefSymbol (id counter primary key, name text(50), subtype text(10), paras text(50), attname text(255), attvalue text(50))",
                "insert into CrossRefSymbol (name, subtype, paras, attname, attvalue) values ('XREF', '3', '4660', '16', '')",
                "insert into CrossRefSymbol (name, subtype, paras, attname, attvalue) values ('^Parent^', '1', '', '', '43981')",
                "insert into CrossRefSymbol (name, subtype, paras, attname, attvalue) values ('XREF', '1', '', '16;32', '')",
                "insert into CrossRefSymbol (name, subtype, paras, attname, attvalue) values ('XREF', '1', '', '16,32', '')",
                "insert into CrossRefSymbol (name, subtype, paras, attname, attvalue) values ('XREF', '1', '', '16;32,48', '')",
                "create table [description] (id counter primary key, name text(50), description text(255), type text(255))",
                "insert into [description] (name, description, type) values ('dev', '', '255')",
                "insert into [description] (name, description, type) values ('delxt', '16;32|K1', '')",
                "insert into [description] (name, description, type) values ('xatt', '', '16|32|Voltage')",
                "insert into [description] (name, description, type) values ('modifyxref', '48', '16|32')",
                "insert into [description] (name, description, type) values ('wireno', 'W1', '16|2')",
                "insert into [description] (name, description, type) values ('fldtxt', '64', '')",
                "insert into [description] (name, description, type) values ('reftext', '', '16|32|3')",
                "insert into [description] (name, description, type) values ('chart', '', '17')",
                "insert into [description] (name, description, type) values ('note', '99', '99')",
                "create table RW_Int_Region (id counter primary key, handle text(50))",
                "insert into RW_Int_Region (handle) values ('26')",
                "create table RW_Int_ExitPoint (id counter primary key, handle text(50), RegionId integer, PageId integer)",
                "insert into RW_Int_ExitPoint (handle, RegionId, PageId) values ('27', 1, 1)",
                "insert into RW_Int_ExitPoint (handle, RegionId, PageId) values ('28', -1, 1)");
        }

        public void Dispose()
        {
            File.Delete(m_file);
        }

        /// <summary>
        /// Runs a query on a connection of its own and gives one string per row with the columns
        /// joined by |, so a row holding A and B reads A|B; the connection is closed even when the
        /// query throws.
        /// </summary>
        private string[] Column(string sql)
        {
            int id = Proxy.NewConnection_MDB(m_file);
            try
            {
                return Proxy.GetTable(id, sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
            }
            finally
            {
                Proxy.CloseConnection(ref id);
            }
        }

        [Fact]
        public void ProjectHandlesBecomeHexadecimalAndPagesDrawingFiles()
        {
            Dialogs.Answer();

            // Converts every table of the file in place. The asserts below trace decimal to
            // hexadecimal: 255 becomes FF, 4096 becomes 1000, 300 becomes 12C, and the number
            // inside balloon400 becomes balloon190.
            DBDevice.GetInstance().ConvertMstDataToAutoCAD(m_file);

            // Handles inside the titleblock XML are converted too, an empty handle stays empty,
            // and the doubled quote in Owner''s.DGN is only the SQL escaping of one apostrophe.
            Assert.Equal(new[] { "P1.DWG|<TB><Text handle=\"FF\" /><Text handle=\"1000\" /><Text handle=\"\" /></TB>", "P2.DWG|",
                "Owner's.DWG|<TB><Text handle=\"10\" value=\"Owner's\" /></TB>" }, Column("select fileName, titleblock from Page order by id"));
            Assert.Equal(new[] { "12C|balloon190", "3E8|", "V|balloon12" }, Column("select handle, balloongroup from Symbol order by id"));
            // Only the configs of the BOX's connection points (symbol 2) are converted, 17 to 11
            // and 18 to 12; the RELAY's 99 stays.
            Assert.Equal(new[] { "11", "12", "V", "99" }, Column("select config from SymbolCP order by id"));
            Assert.Equal(new[] { "A|B", "FF|100" }, Column("select handle, texthandle from Field order by id"));
            Assert.Equal(new[] { "1F4", "V", "1F4" }, Column("select handle from LogicalLine order by id"));
            Assert.Equal(new[] { "258", "", "V" }, Column("select handle from WireNoText order by id"));
            // Cross-reference values are converted in whichever of paras, attname and attvalue
            // they sit. Lists split by ; or , are converted item by item, so 16;32,48 becomes
            // 10;20,30.
            Assert.Equal(new[] { "1234|10|", "||ABCD", "|10;20|", "|10,20|", "|10;20,30|" }, Column("select paras, attname, attvalue from CrossRefSymbol order by id"));
            // In description rows, which parts of description and type are converted depends on
            // the row's name. The K1 after | in delxt and the W1 of wireno stay, 16|32|Voltage
            // becomes 10|20|Voltage, and the row named note keeps 99 in both columns.
            Assert.Equal(new[] { "|FF", "10;20|K1|", "|10|20|Voltage", "30|10|20", "W1|10|2", "40|", "|10|20|3", "|11", "99|99" }, Column("select description, type from [description] order by id"));
            Assert.Equal(new[] { "1A" }, Column("select handle from RW_Int_Region"));
            // The exit point with RegionId -1 keeps its handle 28, while the one in region 1 has
            // 27 converted to 1B.
            Assert.Equal(new[] { "1B", "28" }, Column("select handle from RW_Int_ExitPoint order by id"));
            // Dialogs.Answer above cleared Shown, so this checks that the conversion raised no
            // message box.
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void HandlesOfOnePageAreRemappedAndAnUnknownPageIsLeftAlone()
        {
            // Each factor maps an old handle to a new one. The asserts below show the type 0, 24
            // and 20 factors applied to LogicalLine, Field and WireNoText handles, and the Field
            // texthandle 11 left unchanged.
            string remap = "<Root><factor type=\"0\" oldHandle=\"500\" newHandle=\"2A\" /><factor type=\"24\" oldHandle=\"10\" newHandle=\"2B\" />"
                + "<factor type=\"20\" oldHandle=\"600\" newHandle=\"2C\" /><factor type=\"7\" oldHandle=\"11\" newHandle=\"2D\" /></Root>";

            // P9.DGN matches no page, so nothing changes.
            DBDevice.GetInstance().ConvertMstDataToAutoCADofPage(m_file, "P9.DGN", remap);
            Assert.Equal(new[] { "500", "V", "500" }, Column("select handle from LogicalLine order by id"));

            // Only rows of page 1 are remapped: the LogicalLine with 500 on page 3 keeps it, as
            // does the Field 255, which has no factor.
            DBDevice.GetInstance().ConvertMstDataToAutoCADofPage(m_file, "P1.DGN", remap);

            Assert.Equal(new[] { "2A", "V", "500" }, Column("select handle from LogicalLine order by id"));
            Assert.Equal(new[] { "2B|11", "255|256" }, Column("select handle, texthandle from Field order by id"));
            Assert.Equal(new[] { "2C", "", "V" }, Column("select handle from WireNoText order by id"));

            // The page name with an apostrophe is matched too, and its LogicalLine 500 becomes 2A.
            DBDevice.GetInstance().ConvertMstDataToAutoCADofPage(m_file, "Owner's.DGN", remap);
            Assert.Equal(new[] { "2A", "V", "2A" }, Column("select handle from LogicalLine order by id"));
        }
    }
}
