/*
 * Checks that DBDevice's GetPLCAddressInfoByFile turns a text file, or the first sheet of a
 * workbook, into a table of PLC addresses. Each row is joined with bars, so one string per row
 * covers all five columns.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace BRISATIX.ECAD.DAL.Tests
{
    public class PlcAddressTests
    {
        /// <summary>
        /// Workbooks are looked for in a Workbooks folder under the test run's base directory.
        /// </summary>
        private static string Workbook(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workbooks", name);
        }

        /// <summary>
        /// Flattens every row into its values joined by bars, so a whole table compares as one
        /// string array.
        /// </summary>
        private static string[] Rows(DataTable addresses)
        {
            return addresses.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void AddressesAndTextsAreReadFromTheColumnsATextFileNames()
        {
            string file = Path.Combine(Path.GetTempPath(), "plc" + Guid.NewGuid().ToString("N") + ".txt");
            // The first two lines give the columns. The expected rows show the address as the five
            // characters from column 1 up to 6, and the text as the twenty from column 7 up to 27,
            // so the long text ends at "of th". The blank line gives no row.
            File.WriteAllLines(file, new[] { "1 6", "7 27", "I0.00 Start button", "", "I0.01 Stop button", "Q0.00 Main contactor of the pump motor" });
            try
            {
                DataTable addresses = DBDevice.GetInstance().GetPLCAddressInfoByFile(file);

                Assert.Equal(new[] { "I0.00|Start button|||", "I0.01|Stop button|||", "Q0.00|Main contactor of th|||" }, Rows(addresses));
                File.WriteAllLines(file, new[] { "1 6", "7 27" });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AddressesComeFromTheFirstSheetOfAWorkbook()
        {
            Dialogs.Answer();

            DataTable addresses = DBDevice.GetInstance().GetPLCAddressInfoByFile(Workbook("PlcAddresses.xls"));

            Assert.Equal(new[] { "I0.0|Start button|PLANT|CAB1|S1", "I0.1|Stop button|PLANT|CAB1|S2", "100|Tank level|PLANT|TANK|B1" }, Rows(addresses));
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void EmptyFirstSheetGivesNoAddresses()
        {
            Dialogs.Answer();

            DataTable addresses = DBDevice.GetInstance().GetPLCAddressInfoByFile(Workbook("PlcEmptySheet.xls"));

            Assert.Empty(addresses.Rows);
            Assert.Empty(Dialogs.Shown);
        }
    }
}
