// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file builds the OLE DB
// schema rowsets (Tables, Columns, Primary_Keys, Procedures, Views, Indexes) of a Jet-style
// database from the SQLite catalog and the saved queries.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace System.Data.OleDb
{
    internal static class JetSchemaRowsets
    {
        private sealed class TableEntry
        {
            public string Name;
            public string Type;
            public string Definition;
            public DateTime? Created;
        }

        /// <summary>
        /// Only these six rowsets are served; others the Jet provider offers, such as Foreign_Keys,
        /// raise ArgumentException in this stub.
        /// </summary>
        public static DataTable Get(JetSession s, Guid schema, object[] restrictions)
        {
            if (schema == OleDbSchemaGuid.Tables) return Tables(s, restrictions);
            if (schema == OleDbSchemaGuid.Columns) return Columns(s, restrictions);
            if (schema == OleDbSchemaGuid.Primary_Keys) return PrimaryKeys(s, restrictions);
            if (schema == OleDbSchemaGuid.Procedures) return Procedures(s, restrictions);
            if (schema == OleDbSchemaGuid.Views) return Views(s, restrictions);
            if (schema == OleDbSchemaGuid.Indexes) return Indexes(s, restrictions);
            throw new ArgumentException("The schema rowset " + schema.ToString() + " is not supported by this OLE DB stand-in.", "schema");
        }

        /// <summary>Whether value passes restriction number i (null or missing means any).</summary>
        internal static bool Match(object[] restrictions, int i, string value)
        {
            if (restrictions == null || restrictions.Length <= i || restrictions[i] == null || restrictions[i] is DBNull) return true;
            return string.Equals(Convert.ToString(restrictions[i], CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase);
        }

        private static List<TableEntry> Entries(JetSession s)
        {
            List<TableEntry> list = new List<TableEntry>();
            foreach (object[] row in s.Query("SELECT name, type, sql FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' ORDER BY name"))
            {
                string name = Convert.ToString(row[0]);
                string type = Convert.ToString(row[1]) == "view" ? "VIEW" : (name.StartsWith("MSys", StringComparison.OrdinalIgnoreCase) ? "SYSTEM TABLE" : "TABLE");
                list.Add(new TableEntry { Name = name, Type = type, Definition = Convert.ToString(row[2]) });
            }
            foreach (JetSession.SavedQuery q in s.SavedQueries())
            {
                if (q.Kind != "VIEW") continue;
                list.Add(new TableEntry { Name = q.Name, Type = q.IsLink ? "LINK" : "VIEW", Definition = q.Body, Created = q.Created });
            }
            return list.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static DataTable NewTable(string name, params object[] columns)
        {
            DataTable table = new DataTable(name);
            table.Locale = CultureInfo.InvariantCulture;
            for (int i = 0; i < columns.Length; i += 2)
            {
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }
            return table;
        }

        private static object Db(object value)
        {
            return value ?? DBNull.Value;
        }

        public static DataTable Tables(JetSession s, object[] r)
        {
            DataTable t = NewTable("Tables", "TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string), "TABLE_NAME", typeof(string),
                "TABLE_TYPE", typeof(string), "TABLE_GUID", typeof(Guid), "DESCRIPTION", typeof(string), "TABLE_PROPID", typeof(long),
                "DATE_CREATED", typeof(DateTime), "DATE_MODIFIED", typeof(DateTime));
            foreach (TableEntry e in Entries(s))
            {
                if (!Match(r, 2, e.Name) || !Match(r, 3, e.Type)) continue;
                // DATE_CREATED and DATE_MODIFIED are null for every SQLite table and equal to the
                // creation date for saved queries, and TABLE_GUID and DESCRIPTION are always null,
                // unlike the Jet provider, which fills the dates for tables too and keeps modified
                // apart from created.
                t.Rows.Add(DBNull.Value, DBNull.Value, e.Name, e.Type, DBNull.Value, DBNull.Value, DBNull.Value, Db(e.Created), Db(e.Created));
            }
            return t;
        }

        public static DataTable Columns(JetSession s, object[] r)
        {
            DataTable t = NewTable("Columns", "TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string), "TABLE_NAME", typeof(string),
                "COLUMN_NAME", typeof(string), "COLUMN_GUID", typeof(Guid), "COLUMN_PROPID", typeof(long), "ORDINAL_POSITION", typeof(long),
                "COLUMN_HASDEFAULT", typeof(bool), "COLUMN_DEFAULT", typeof(string), "COLUMN_FLAGS", typeof(long), "IS_NULLABLE", typeof(bool),
                "DATA_TYPE", typeof(int), "TYPE_GUID", typeof(Guid), "CHARACTER_MAXIMUM_LENGTH", typeof(long), "CHARACTER_OCTET_LENGTH", typeof(long),
                "NUMERIC_PRECISION", typeof(int), "NUMERIC_SCALE", typeof(short), "DATETIME_PRECISION", typeof(long),
                "CHARACTER_SET_CATALOG", typeof(string), "CHARACTER_SET_SCHEMA", typeof(string), "CHARACTER_SET_NAME", typeof(string),
                "COLLATION_CATALOG", typeof(string), "COLLATION_SCHEMA", typeof(string), "COLLATION_NAME", typeof(string),
                "DOMAIN_CATALOG", typeof(string), "DOMAIN_SCHEMA", typeof(string), "DOMAIN_NAME", typeof(string), "DESCRIPTION", typeof(string));
            foreach (TableEntry e in Entries(s))
            {
                if (!Match(r, 2, e.Name)) continue;
                List<object[]> info;
                try
                {
                    info = s.Query("SELECT cid, name, type, \"notnull\", dflt_value, pk FROM pragma_table_info(@a1)", e.Name);
                }
                catch (Exception)
                {
                    continue; // a linked table whose file is missing has no columns
                }
                foreach (object[] c in info)
                {
                    string name = Convert.ToString(c[1]);
                    if (!Match(r, 3, name)) continue;
                    string declared = Convert.ToString(c[2]);
                    int dataType = JetTypes.OleDbTypeCode(declared);
                    long? length = dataType == (int)OleDbType.WChar ? JetTypes.MaxLength(declared) : null;
                    bool nullable = Convert.ToInt64(c[3]) == 0 && Convert.ToInt64(c[5]) == 0;
                    long flags = (nullable ? 0x20 | 0x40 : 0) | (length == 0 ? 0x80 : 0) | 0x04;
                    int? precision = null;
                    if (dataType == (int)OleDbType.Integer) precision = 10;
                    else if (dataType == (int)OleDbType.SmallInt) precision = 5;
                    else if (dataType == (int)OleDbType.Double) precision = 15;
                    else if (dataType == (int)OleDbType.Single) precision = 7;
                    else if (dataType == (int)OleDbType.Currency) precision = 19;
                    t.Rows.Add(DBNull.Value, DBNull.Value, e.Name, name, DBNull.Value, DBNull.Value, Convert.ToInt64(c[0]) + 1,
                        !(c[4] is DBNull), c[4] is DBNull ? (object)DBNull.Value : Convert.ToString(c[4]), flags, nullable,
                        dataType, DBNull.Value, Db(length), length.HasValue ? (object)(length.Value * 2) : DBNull.Value,
                        Db(precision), DBNull.Value, dataType == (int)OleDbType.Date ? (object)0L : DBNull.Value,
                        DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
                }
            }
            return t;
        }

        public static DataTable PrimaryKeys(JetSession s, object[] r)
        {
            DataTable t = NewTable("Primary_Keys", "TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string), "TABLE_NAME", typeof(string),
                "COLUMN_NAME", typeof(string), "COLUMN_GUID", typeof(Guid), "COLUMN_PROPID", typeof(long), "ORDINAL", typeof(long), "PK_NAME", typeof(string));
            foreach (TableEntry e in Entries(s))
            {
                if (e.Type != "TABLE" || !Match(r, 2, e.Name)) continue;
                foreach (object[] c in s.Query("SELECT name, pk FROM pragma_table_info(@a1) WHERE pk > 0 ORDER BY pk", e.Name))
                {
                    // PK_NAME is always the fixed name PrimaryKey here, whatever the key's index
                    // is called, unlike the Jet provider, which reports the actual index name.
                    t.Rows.Add(DBNull.Value, DBNull.Value, e.Name, Convert.ToString(c[0]), DBNull.Value, DBNull.Value, Convert.ToInt64(c[1]), "PrimaryKey");
                }
            }
            return t;
        }

        public static DataTable Procedures(JetSession s, object[] r)
        {
            DataTable t = NewTable("Procedures", "PROCEDURE_CATALOG", typeof(string), "PROCEDURE_SCHEMA", typeof(string), "PROCEDURE_NAME", typeof(string),
                "PROCEDURE_TYPE", typeof(short), "PROCEDURE_DEFINITION", typeof(string), "DESCRIPTION", typeof(string),
                "DATE_CREATED", typeof(DateTime), "DATE_MODIFIED", typeof(DateTime));
            foreach (JetSession.SavedQuery q in s.SavedQueries())
            {
                if (q.Kind != "PROCEDURE" || !Match(r, 2, q.Name)) continue;
                string definition = (string.IsNullOrEmpty(q.Params) ? string.Empty : "PARAMETERS " + q.Params + ";\r\n") + q.Body;
                t.Rows.Add(DBNull.Value, DBNull.Value, q.Name, (short)2, definition, DBNull.Value, Db(q.Created), Db(q.Created));
            }
            return t;
        }

        public static DataTable Views(JetSession s, object[] r)
        {
            DataTable t = NewTable("Views", "TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string), "TABLE_NAME", typeof(string),
                "VIEW_DEFINITION", typeof(string), "CHECK_OPTION", typeof(bool), "IS_UPDATABLE", typeof(bool), "DESCRIPTION", typeof(string),
                "DATE_CREATED", typeof(DateTime), "DATE_MODIFIED", typeof(DateTime));
            foreach (TableEntry e in Entries(s))
            {
                if (e.Type != "VIEW" || !Match(r, 2, e.Name)) continue;
                t.Rows.Add(DBNull.Value, DBNull.Value, e.Name, e.Definition, false, false, DBNull.Value, Db(e.Created), Db(e.Created));
            }
            return t;
        }

        public static DataTable Indexes(JetSession s, object[] r)
        {
            DataTable t = NewTable("Indexes", "TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string), "TABLE_NAME", typeof(string),
                "INDEX_CATALOG", typeof(string), "INDEX_SCHEMA", typeof(string), "INDEX_NAME", typeof(string), "PRIMARY_KEY", typeof(bool),
                "UNIQUE", typeof(bool), "CLUSTERED", typeof(bool), "TYPE", typeof(int), "FILL_FACTOR", typeof(int), "INITIAL_SIZE", typeof(int),
                "NULLS", typeof(int), "SORT_BOOKMARKS", typeof(bool), "AUTO_UPDATE", typeof(bool), "NULL_COLLATION", typeof(int),
                "ORDINAL_POSITION", typeof(long), "COLUMN_NAME", typeof(string), "COLUMN_GUID", typeof(Guid), "COLUMN_PROPID", typeof(long),
                "COLLATION", typeof(short), "CARDINALITY", typeof(decimal), "PAGES", typeof(int), "FILTER_CONDITION", typeof(string), "INTEGRATED", typeof(bool));
            foreach (TableEntry e in Entries(s))
            {
                if (e.Type != "TABLE" || !Match(r, 4, e.Name)) continue;
                foreach (object[] pk in s.Query("SELECT name, pk FROM pragma_table_info(@a1) WHERE pk > 0 ORDER BY pk", e.Name))
                {
                    if (!Match(r, 2, "PrimaryKey")) break;
                    // TYPE, FILL_FACTOR, INITIAL_SIZE, NULLS, AUTO_UPDATE and NULL_COLLATION are
                    // fixed values in this stub for every index, and restriction 3 (TYPE) is never
                    // checked, unlike the Jet provider, which reports each index's own settings
                    // and filters on that restriction.
                    t.Rows.Add(DBNull.Value, DBNull.Value, e.Name, DBNull.Value, DBNull.Value, "PrimaryKey", true, true, false, 1, 100, 4096,
                        1, false, true, 4, Convert.ToInt64(pk[1]), Convert.ToString(pk[0]), DBNull.Value, DBNull.Value, (short)1, DBNull.Value, DBNull.Value, DBNull.Value, false);
                }
                foreach (object[] idx in s.Query("SELECT name, \"unique\", origin FROM pragma_index_list(@a1)", e.Name))
                {
                    string name = Convert.ToString(idx[0]);
                    if (Convert.ToString(idx[2]) == "pk" || !Match(r, 2, name)) continue;
                    foreach (object[] col in s.Query("SELECT seqno, name FROM pragma_index_info(@a1) ORDER BY seqno", name))
                    {
                        t.Rows.Add(DBNull.Value, DBNull.Value, e.Name, DBNull.Value, DBNull.Value, name, false, Convert.ToInt64(idx[1]) != 0, false, 1, 100, 4096,
                            1, false, true, 4, Convert.ToInt64(col[0]) + 1, Convert.ToString(col[1]), DBNull.Value, DBNull.Value, (short)1, DBNull.Value, DBNull.Value, DBNull.Value, false);
                    }
                }
            }
            return t;
        }
    }
}
