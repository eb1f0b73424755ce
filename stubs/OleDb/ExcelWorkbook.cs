// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is Jet's Excel
// driver (Extended Properties 'Excel 8.0;HDR=...;IMEX=...'): the workbook is read with the
// ExcelDataReader package. The Tables rowset lists the sheets as Jet does ('Name$', by name), and
// SELECT * FROM [Name$] gives a sheet's cells: the first row names the columns with HDR=YES (the
// default), with HDR=NO the columns are F1, F2, ...; a column's type is that of its first eight
// values, and with IMEX=1 a column of mixed types is read as text.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    internal sealed class ExcelWorkbook
    {
        private const int GuessRows = 8;
        private readonly Dictionary<string, List<object[]>> m_sheets = new Dictionary<string, List<object[]>>(StringComparer.OrdinalIgnoreCase);
        private readonly bool m_header = true;
        private readonly bool m_mixedAsText;

        public ExcelWorkbook(string path, string extendedProperties)
        {
            foreach (string part in extendedProperties.Split(';'))
            {
                string[] pair = part.Split('=');
                if (pair.Length != 2) continue;
                string key = pair[0].Trim().ToUpperInvariant(), value = pair[1].Trim();
                if (key == "HDR") m_header = !value.Equals("NO", StringComparison.OrdinalIgnoreCase);
                if (key == "IMEX") m_mixedAsText = value == "1";
            }
            string file = JetSession.LocalPath(path);
            if (!File.Exists(file)) throw new OleDbException("Could not find file '" + path + "'.", -2147467259);
            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
                {
                    do
                    {
                        List<object[]> rows = new List<object[]>();
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
                            rows.Add(row);
                        }
                        m_sheets[reader.Name] = rows;
                    }
                    while (reader.NextResult());
                }
            }
            catch (Exception ex) when (!(ex is IOException))
            {
                throw new OleDbException("External table is not in the expected format.", ex);
            }
        }

        public DataTable GetSchema(Guid schema, object[] restrictions)
        {
            // Only the Tables rowset is answered, and any other schema throws an
            // ArgumentException; Jet's Excel driver also serves other rowsets for a workbook, such
            // as Columns.
            if (schema != OleDbSchemaGuid.Tables) throw new ArgumentException("The schema rowset " + schema.ToString() + " is not supported for a workbook by this OLE DB stand-in.", "schema");
            DataTable table = new DataTable("Tables");
            foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }) table.Columns.Add(column, typeof(string));
            foreach (string sheet in m_sheets.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase))
            {
                string name = Regex.IsMatch(sheet, @"^\w+$") ? sheet + "$" : "'" + sheet.Replace("'", "''") + "$'";
                if (JetSchemaRowsets.Match(restrictions, 2, name) && JetSchemaRowsets.Match(restrictions, 3, "TABLE")) table.Rows.Add(null, null, name, "TABLE");
            }
            return table;
        }

        /// <summary>The rows of SELECT * FROM [Sheet$], the one statement a workbook answers.</summary>
        public DataTable Select(string sql)
        {
            Match match = Regex.Match(sql ?? string.Empty, @"^\s*select\s+\*\s+from\s+\[([^\]]+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
            // Any statement other than SELECT * FROM [Sheet$] throws here, whereas Jet's Excel
            // driver accepts general SQL against a sheet, such as column lists and WHERE clauses.
            if (!match.Success) throw new OleDbException("Only SELECT * FROM [Sheet$] is supported on a workbook by this OLE DB stand-in.", -2147467259);
            string name = match.Groups[1].Value.Trim('\'');
            List<object[]> rows;
            if (!name.EndsWith("$") || !m_sheets.TryGetValue(name.Substring(0, name.Length - 1).Replace("''", "'"), out rows))
            {
                throw new OleDbException("The Microsoft Jet database engine could not find the object '" + match.Groups[1].Value + "'.  Make sure the object exists and that you spell its name and the path name correctly.", -2147217865);
            }
            int width = Math.Max(1, rows.Count == 0 ? 0 : rows.Max(r => r.Length));
            List<object[]> data = m_header ? rows.Skip(1).ToList() : rows;
            DataTable table = new DataTable(name);
            for (int i = 0; i < width; i++)
            {
                string title = m_header && rows.Count > 0 && i < rows[0].Length ? Convert.ToString(rows[0][i], CultureInfo.InvariantCulture) : null;
                if (string.IsNullOrEmpty(title) || table.Columns.Contains(title)) title = "F" + (i + 1);
                List<Type> types = data.Take(GuessRows).Select(r => i < r.Length ? r[i] : null).Where(v => v != null).Select(v => v.GetType()).ToList();
                Type type = types.Count == 0 || (m_mixedAsText && types.Distinct().Count() > 1) ? typeof(string)
                    : types.GroupBy(t => t).OrderByDescending(g => g.Count()).First().Key;
                table.Columns.Add(title, type);
            }
            foreach (object[] row in data)
            {
                object[] values = new object[width];
                for (int i = 0; i < width; i++)
                {
                    object value = i < row.Length ? row[i] : null;
                    Type type = table.Columns[i].DataType;
                    values[i] = value == null ? DBNull.Value : value.GetType() == type ? value
                        : type == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture) : (object)DBNull.Value;
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
