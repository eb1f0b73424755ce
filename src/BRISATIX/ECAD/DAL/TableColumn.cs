using System.Collections.Generic;
using System.Data;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Maps the column names of a DataTable to those of a database table. DataTable columns drop
    /// the underscores of the database names (pageid for page_id); a name the table lacks maps to
    /// itself.
    /// </summary>
    public class TableColumn
    {
        private readonly Dictionary<string, string> m_names = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public TableColumn(DataColumnCollection tableColumns)
        {
            foreach (DataColumn column in tableColumns)
            {
                m_names[column.ColumnName] = column.ColumnName;
                string key = column.ColumnName.Replace("_", string.Empty);
                if (!m_names.ContainsKey(key))
                {
                    m_names[key] = column.ColumnName;
                }
            }
        }

        public string this[string column]
        {
            get
            {
                string name;
                return m_names.TryGetValue(column, out name) ? name : column;
            }
        }

        /// <summary>
        /// Adds to excludeColsLower, in lower case, each source column whose database column is
        /// not in the create structure.
        /// </summary>
        public void GetExcludeColumns(DataColumnCollection src, DataColumnCollection create, ref List<string> excludeColsLower)
        {
            if (excludeColsLower == null)
            {
                excludeColsLower = new List<string>();
            }
            foreach (DataColumn column in src)
            {
                string lower = column.ColumnName.ToLower();
                if (!create.Contains(column.ColumnName) && !create.Contains(this[column.ColumnName]) && !excludeColsLower.Contains(lower))
                {
                    excludeColsLower.Add(lower);
                }
            }
        }
    }
}
