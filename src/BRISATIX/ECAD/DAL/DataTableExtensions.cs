/*
 * Moves the named columns to the front in the given order; a name the table lacks makes the
 * indexer return null and the call throw.
 */
using System.Data;

namespace BRISATIX.ECAD.DAL
{
    public static class DataTableExtensions
    {
        public static void SetColumnsOrder(this DataTable table, params string[] columnNames)
        {
            int columnIndex = 0;
            foreach (var columnName in columnNames)
            {
                table.Columns[columnName].SetOrdinal(columnIndex);
                columnIndex++;
            }
        }
    }
}
