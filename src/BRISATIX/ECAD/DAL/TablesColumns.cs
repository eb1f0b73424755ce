using System.Collections.Generic;
using System.Data;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// The column maps of the project database's tables, read once per table from the database in
    /// Utility.s_db.
    /// </summary>
    public static class TablesColumns
    {
        private static readonly Dictionary<string, TableColumn> s_maps = new Dictionary<string, TableColumn>(System.StringComparer.OrdinalIgnoreCase);

        public static TableColumn getTableAttMaps(string table)
        {
            TableColumn map;
            if (!s_maps.TryGetValue(table, out map))
            {
                DataTable columns = Utility.s_db.GetTableBySQL2("SELECT * FROM [" + table + "] WHERE 1 = 0");
                map = new TableColumn(columns.Columns);
                s_maps[table] = map;
            }
            return map;
        }
    }
}
