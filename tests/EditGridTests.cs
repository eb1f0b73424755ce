/*
 * Checks the edit grids of SqlServerProject against the DrawnProject fixture, after adding one
 * field and one page link to it. For each grid it checks which rows come back, in what order, and
 * how SeqNo numbers them.
 */
using System.Data;
using BRISATIX.ECAD.DAL;
using Xunit;
using static BRISATIX.ECAD.DAL.Tests.TerminalTests;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class EditGridTests
    {
        [Fact]
        public void EditGridsListTheProjectsObjectsNumbered()
        {
            DrawnProject p = DrawnProject.Build();
            SqlServerProject db = p.Db;
            p.Insert("Field", "name", "Drive", "page_id", p.Page1);
            // Adds a page link for signal START on the coil's connection point A1, with symbol and
            // device ids left at 0.
            ProjectDatabase.Execute("INSERT INTO PageLink (symbolcp_id, symbol_id, device_id, parent_device_id, group_name, page_id, project_id) "
                + "VALUES (@cp, @symbol, 0, @pdev, 'START', @page, @project)", "cp", p.KA1, "symbol", 0, "pdev", p.K1, "page", p.Page1, "project", p.ProjectId);

            DataTable terminals = db.GetEditTerminal();
            // Terminal 10 lies on page 2, yet it still sorts after 1 and 2 and gets SeqNo 3.
            Assert.Equal(new object[] { "1", "2", "10" }, Column(terminals, "terminalno"));
            Assert.Equal(new object[] { 1, 2, 3 }, Column(terminals, "SeqNo"));
            Assert.Empty(db.GetEditPlugs().Rows);
            // The CAB1 devices, in name order, come before the FIELD devices M1 and W1.
            Assert.Equal(new object[] { "K1", "PLC1", "X1", "M1", "W1" }, Column(db.GetEditDeviceID(), "name"));
            Assert.Equal("Drive", ((DataRow)Assert.Single(db.GetEditField().Rows))["name"]);
            Assert.Equal("START", ((DataRow)Assert.Single(db.GetEditSignal().Rows))["signal"]);
            Assert.Equal(new object[] { "101", "102" }, Column(db.GetEditWireNumber(), "name"));
            Assert.Equal(new object[] { "K1", "W1" }, Column(db.GetEditPartNo(), "deviceid"));
            // There is one row for each line; Line2's wire 102 has no line link, so its wire
            // number is null.
            Assert.Equal(new object[] { "101", System.DBNull.Value }, Column(db.GetEditLine(), "wireno"));
            Assert.Empty(db.GetEditPageHeader().Columns);

            DataRow cable = (DataRow)Assert.Single(db.GetEditCable().Rows);
            // The cable row joins the Length description, the installation and name of its page,
            // the line number and the handle.
            Assert.Equal(new object[] { "W1", "25 m", "PLANT", "1", "4", "C1", 1 },
                new[] { cable["deviceid"], cable["Length"], cable["page_installation"], cable["page"], cable["line_no"], cable["handle"], cable["SeqNo"] });

            DataTable texts = db.GetEditSymbolText();
            // The prompt from the block XML replaces AddressText_001; the function text keeps its
            // attribute name.
            Assert.Equal(new object[] { "Input address", "PLCFunctionText_001" }, Column(texts, "ATTRIBUTE"));
            Assert.Equal(new object[] { 1, 2 }, Column(texts, "SeqNo"));
            // None of these reads opened a message box.
            Assert.Empty(Dialogs.Shown);
        }
    }
}
