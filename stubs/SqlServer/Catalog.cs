// Stand-in for SQL Server used for tests and the example: object metadata (tables, columns, types,
// constraints, modules, extended properties), DDL, catalog views and result typing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Catalog
    {
        static string Q(string n) { return "\"" + n.Replace("\"", "\"\"") + "\""; }
        static string L(string s) { return s == null ? "NULL" : "'" + s.Replace("'", "''") + "'"; }

        public const string MainTables = @"
CREATE TABLE IF NOT EXISTS __objects(object_id INTEGER PRIMARY KEY AUTOINCREMENT, name t_nvarchar(128) COLLATE NOCASE, type t_nvarchar(2), parent_object_id t_int DEFAULT 0, parent_column_id t_int DEFAULT 0, definition t_nvarchar(-1), create_date t_datetime, modify_date t_datetime);
CREATE TABLE IF NOT EXISTS __columns(object_id t_int, column_id t_int, name t_nvarchar(128) COLLATE NOCASE, type_name t_nvarchar(128), length t_int, precision t_tinyint, scale t_tinyint, is_nullable t_bit, is_identity t_bit, seed t_bigint, incr t_bigint, default_object_id t_int DEFAULT 0, default_definition t_nvarchar(-1), computed t_nvarchar(-1));
CREATE TABLE IF NOT EXISTS __extprops(class t_tinyint, major_id t_int, minor_id t_int, name t_nvarchar(128) COLLATE NOCASE, value t_nvarchar(-1), level0type t_nvarchar(128) COLLATE NOCASE, level0name t_nvarchar(128) COLLATE NOCASE, level1type t_nvarchar(128) COLLATE NOCASE, level1name t_nvarchar(128) COLLATE NOCASE, level2type t_nvarchar(128) COLLATE NOCASE, level2name t_nvarchar(128) COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS __principals(principal_id INTEGER PRIMARY KEY, name t_nvarchar(128) COLLATE NOCASE, type t_nvarchar(1), sid t_varbinary(85), default_schema_name t_nvarchar(128));
CREATE TABLE IF NOT EXISTS __rolemembers(role_principal_id t_int, member_principal_id t_int);
";
        public static readonly string[][] Types = {
            new[]{"image","34","16"}, new[]{"text","35","16"}, new[]{"uniqueidentifier","36","16"}, new[]{"date","40","3"}, new[]{"time","41","5"},
            new[]{"datetime2","42","8"}, new[]{"datetimeoffset","43","10"}, new[]{"tinyint","48","1"}, new[]{"smallint","52","2"}, new[]{"int","56","4"},
            new[]{"smalldatetime","58","4"}, new[]{"real","59","4"}, new[]{"money","60","8"}, new[]{"datetime","61","8"}, new[]{"float","62","8"},
            new[]{"sql_variant","98","8016"}, new[]{"ntext","99","16"}, new[]{"bit","104","1"}, new[]{"decimal","106","17"}, new[]{"numeric","108","17"},
            new[]{"smallmoney","122","4"}, new[]{"bigint","127","8"}, new[]{"varbinary","165","8000"}, new[]{"varchar","167","8000"}, new[]{"binary","173","8000"},
            new[]{"char","175","8000"}, new[]{"timestamp","189","8"}, new[]{"nvarchar","231","8000"}, new[]{"nchar","239","8000"}, new[]{"xml","241","-1"},
            new[]{"sysname","231","256"} };
        public static int TypeId(string name) { foreach (var t in Types) if (t[0] == name) return int.Parse(t[1]); return 231; }
        public static long MaxLength(string type, long len)
        {
            if (len < 0) return -1;
            if (type == "nvarchar" || type == "nchar") return len * 2;
            if (type == "varchar" || type == "char" || type == "varbinary" || type == "binary") return len;
            foreach (var t in Types) if (t[0] == type) return long.Parse(t[2]);
            return 8;
        }

        public static void CreateTempViews(Session s)
        {
            var sb = new StringBuilder();
            sb.Append(@"
CREATE TEMP TABLE IF NOT EXISTS __tobjects(object_id t_int PRIMARY KEY, name t_nvarchar(128) COLLATE NOCASE, type t_nvarchar(2), parent_object_id t_int DEFAULT 0, parent_column_id t_int DEFAULT 0, definition t_nvarchar(-1), create_date t_datetime, modify_date t_datetime);
CREATE TEMP TABLE IF NOT EXISTS __tcolumns(object_id t_int, column_id t_int, name t_nvarchar(128) COLLATE NOCASE, type_name t_nvarchar(128), length t_int, precision t_tinyint, scale t_tinyint, is_nullable t_bit, is_identity t_bit, seed t_bigint, incr t_bigint, default_object_id t_int DEFAULT 0, default_definition t_nvarchar(-1), computed t_nvarchar(-1));
CREATE TEMP TABLE IF NOT EXISTS __types(name t_nvarchar(128) COLLATE NOCASE, system_type_id t_tinyint, user_type_id t_int, max_length t_smallint);
CREATE TEMP TABLE IF NOT EXISTS __dbs(name t_nvarchar(128) COLLATE NOCASE, database_id t_int, filename t_nvarchar(260));
CREATE TEMP TABLE IF NOT EXISTS __logins(name t_nvarchar(128) COLLATE NOCASE, principal_id t_int, default_database_name t_nvarchar(128));
DELETE FROM __types;
");
            foreach (var t in Types) sb.Append("INSERT INTO __types VALUES(" + L(t[0]) + "," + (t[0] == "sysname" ? "231" : t[1]) + "," + (t[0] == "sysname" ? "256" : t[1]) + "," + t[2] + ");\n");
            string db = L(s.DbName);
            string typeDesc = "CASE o.type WHEN 'U' THEN 'USER_TABLE' WHEN 'V' THEN 'VIEW' WHEN 'P' THEN 'SQL_STORED_PROCEDURE' WHEN 'FN' THEN 'SQL_SCALAR_FUNCTION' WHEN 'PK' THEN 'PRIMARY_KEY_CONSTRAINT' WHEN 'UQ' THEN 'UNIQUE_CONSTRAINT' WHEN 'C' THEN 'CHECK_CONSTRAINT' WHEN 'D' THEN 'DEFAULT_CONSTRAINT' WHEN 'F' THEN 'FOREIGN_KEY_CONSTRAINT' WHEN 'TT' THEN 'TYPE_TABLE' ELSE o.type END";
            // Every object is reported in schema_id 1 (dbo) with is_ms_shipped 0. SQL Server
            // reports each object's actual schema.
            string objCols = "o.name AS name, o.object_id AS object_id, NULL AS principal_id, 1 AS schema_id, o.parent_object_id AS parent_object_id, o.type AS type, " + typeDesc + " AS type_desc, o.create_date AS create_date, o.modify_date AS modify_date, 0 AS is_ms_shipped, 0 AS is_published, 0 AS is_schema_published";
            // Every string column reports SQL_Latin1_General_CP1_CI_AS. ParseTableBody skips
            // COLLATE clauses, whereas SQL Server keeps and reports each column's own collation.
            string colCols = "c.object_id AS object_id, c.name AS name, c.column_id AS column_id, ty.system_type_id AS system_type_id, ty.user_type_id AS user_type_id, "
                + "(CASE WHEN c.length < 0 THEN -1 WHEN c.type_name IN ('nvarchar','nchar') THEN c.length*2 WHEN c.type_name IN ('varchar','char','varbinary','binary') THEN c.length ELSE ty.max_length END) AS max_length, "
                + "c.precision AS precision, c.scale AS scale, CASE WHEN c.type_name IN ('nvarchar','nchar','varchar','char','ntext','text') THEN 'SQL_Latin1_General_CP1_CI_AS' END AS collation_name, c.is_nullable AS is_nullable, c.is_identity AS is_identity, CASE WHEN c.computed IS NULL THEN 0 ELSE 1 END AS is_computed, c.default_object_id AS default_object_id, 0 AS rule_object_id, 0 AS is_rowguidcol, 0 AS is_sparse";
            // The catalog here is fixed in several ways. sys.schemas lists only dbo, sys and
            // INFORMATION_SCHEMA. Every database shows ONLINE at compatibility level 130, and
            // sysfiles always shows size 1024. INFORMATION_SCHEMA.COLUMNS gives DATETIME_PRECISION
            // 3 for smalldatetime, where SQL Server gives 0, and NULL for datetime2.
            sb.Append(@"
DROP VIEW IF EXISTS __allobj; CREATE TEMP VIEW __allobj AS SELECT object_id, name, type, parent_object_id, definition FROM main.__objects UNION ALL SELECT object_id, name, type, parent_object_id, definition FROM temp.__tobjects;
DROP VIEW IF EXISTS __objnames; CREATE TEMP VIEW __objnames AS SELECT object_id AS __oid, name AS __oname, definition AS __odef FROM __allobj;
DROP VIEW IF EXISTS ""sys.objects""; CREATE TEMP VIEW ""sys.objects"" AS SELECT " + objCols + @" FROM main.__objects o WHERE o.type <> 'TT';
DROP VIEW IF EXISTS ""sys.all_objects""; CREATE TEMP VIEW ""sys.all_objects"" AS SELECT * FROM ""sys.objects"";
DROP VIEW IF EXISTS ""sys.tables""; CREATE TEMP VIEW ""sys.tables"" AS SELECT * FROM ""sys.objects"" WHERE type = 'U';
DROP VIEW IF EXISTS ""sys.views""; CREATE TEMP VIEW ""sys.views"" AS SELECT * FROM ""sys.objects"" WHERE type = 'V';
DROP VIEW IF EXISTS ""sys.procedures""; CREATE TEMP VIEW ""sys.procedures"" AS SELECT * FROM ""sys.objects"" WHERE type = 'P';
DROP VIEW IF EXISTS ""sys.sql_modules""; CREATE TEMP VIEW ""sys.sql_modules"" AS SELECT object_id, definition, 1 AS uses_ansi_nulls, 1 AS uses_quoted_identifier FROM main.__objects WHERE type IN ('P','V','FN','TR');
DROP VIEW IF EXISTS ""sys.all_sql_modules""; CREATE TEMP VIEW ""sys.all_sql_modules"" AS SELECT * FROM ""sys.sql_modules"";
DROP VIEW IF EXISTS ""sys.check_constraints""; CREATE TEMP VIEW ""sys.check_constraints"" AS SELECT " + objCols + @", o.parent_column_id AS parent_column_id, o.definition AS definition, 0 AS is_disabled, 0 AS is_not_trusted, 0 AS is_system_named FROM main.__objects o WHERE o.type = 'C';
DROP VIEW IF EXISTS ""sys.default_constraints""; CREATE TEMP VIEW ""sys.default_constraints"" AS SELECT " + objCols + @", o.parent_column_id AS parent_column_id, o.definition AS definition, 0 AS is_system_named FROM main.__objects o WHERE o.type = 'D';
DROP VIEW IF EXISTS ""sys.key_constraints""; CREATE TEMP VIEW ""sys.key_constraints"" AS SELECT " + objCols + @" FROM main.__objects o WHERE o.type IN ('PK','UQ');
DROP VIEW IF EXISTS ""sys.foreign_keys""; CREATE TEMP VIEW ""sys.foreign_keys"" AS SELECT " + objCols + @" FROM main.__objects o WHERE o.type = 'F';
DROP VIEW IF EXISTS ""sys.columns""; CREATE TEMP VIEW ""sys.columns"" AS SELECT " + colCols + @" FROM main.__columns c LEFT JOIN __types ty ON ty.name = c.type_name;
DROP VIEW IF EXISTS ""sys.all_columns""; CREATE TEMP VIEW ""sys.all_columns"" AS SELECT * FROM ""sys.columns"";
DROP VIEW IF EXISTS ""tempdb.syscolumns""; CREATE TEMP VIEW ""tempdb.syscolumns"" AS SELECT " + colCols + @" FROM temp.__tcolumns c LEFT JOIN __types ty ON ty.name = c.type_name;
DROP VIEW IF EXISTS ""sys.types""; CREATE TEMP VIEW ""sys.types"" AS SELECT name, system_type_id, user_type_id, 4 AS schema_id, NULL AS principal_id, max_length, 0 AS precision, 0 AS scale, NULL AS collation_name, 1 AS is_nullable, 0 AS is_user_defined, 0 AS is_assembly_type, 0 AS default_object_id, 0 AS rule_object_id, 0 AS is_table_type FROM __types
   UNION ALL SELECT name, 243, object_id, 1, NULL, -1, 0, 0, NULL, 0, 1, 0, 0, 0, 1 FROM main.__objects WHERE type = 'TT';
DROP VIEW IF EXISTS ""sys.table_types""; CREATE TEMP VIEW ""sys.table_types"" AS SELECT name, 243 AS system_type_id, object_id AS user_type_id, 1 AS schema_id, -1 AS max_length, 1 AS is_user_defined, 1 AS is_table_type, object_id AS type_table_object_id FROM main.__objects WHERE type = 'TT';
DROP VIEW IF EXISTS ""sys.systypes""; CREATE TEMP VIEW ""sys.systypes"" AS SELECT name, system_type_id AS xtype, 0 AS status, user_type_id AS xusertype, max_length AS length, 0 AS xprec, 0 AS xscale, 0 AS tdefault, 0 AS domain, 1 AS uid, 0 AS reserved, NULL AS collationid, 0 AS usertype, 0 AS variable, 1 AS allownulls, system_type_id AS type, NULL AS printfmt, 0 AS prec, 0 AS scale, NULL AS collation FROM ""sys.types"";
DROP VIEW IF EXISTS systypes; CREATE TEMP VIEW systypes AS SELECT * FROM ""sys.systypes"";
DROP VIEW IF EXISTS ""sys.schemas""; CREATE TEMP VIEW ""sys.schemas"" AS SELECT 'dbo' AS name, 1 AS schema_id, 1 AS principal_id UNION ALL SELECT 'sys', 4, 4 UNION ALL SELECT 'INFORMATION_SCHEMA', 3, 3;
DROP VIEW IF EXISTS ""sys.extended_properties""; CREATE TEMP VIEW ""sys.extended_properties"" AS SELECT class, CASE class WHEN 0 THEN 'DATABASE' ELSE 'OBJECT_OR_COLUMN' END AS class_desc, major_id, minor_id, name, value FROM main.__extprops;
DROP VIEW IF EXISTS __xprops; CREATE TEMP VIEW __xprops AS SELECT coalesce(nullif(level2type,''), nullif(level1type,''), nullif(level0type,'')) AS objtype, coalesce(nullif(level2name,''), nullif(level1name,''), nullif(level0name,'')) AS objname, name, value, level0type, level0name, level1type, level1name, level2type, level2name FROM main.__extprops;
DROP VIEW IF EXISTS ""sys.database_principals""; CREATE TEMP VIEW ""sys.database_principals"" AS SELECT name, principal_id, type, CASE type WHEN 'R' THEN 'DATABASE_ROLE' ELSE 'SQL_USER' END AS type_desc, default_schema_name, sid, 0 AS is_fixed_role FROM main.__principals;
DROP VIEW IF EXISTS ""sys.database_role_members""; CREATE TEMP VIEW ""sys.database_role_members"" AS SELECT role_principal_id, member_principal_id FROM main.__rolemembers;
DROP VIEW IF EXISTS sysusers; CREATE TEMP VIEW sysusers AS SELECT principal_id AS uid, name, sid FROM main.__principals;
DROP VIEW IF EXISTS ""sys.databases""; CREATE TEMP VIEW ""sys.databases"" AS SELECT name, database_id, 0 AS state, 'ONLINE' AS state_desc, 'SQL_Latin1_General_CP1_CI_AS' AS collation_name, 130 AS compatibility_level FROM __dbs;
DROP VIEW IF EXISTS sysdatabases; CREATE TEMP VIEW sysdatabases AS SELECT name, database_id AS dbid, filename FROM __dbs;
DROP VIEW IF EXISTS ""sys.sql_logins""; CREATE TEMP VIEW ""sys.sql_logins"" AS SELECT name, principal_id, 'S' AS type, 'SQL_LOGIN' AS type_desc, default_database_name, 0 AS is_disabled FROM __logins;
DROP VIEW IF EXISTS ""sys.server_principals""; CREATE TEMP VIEW ""sys.server_principals"" AS SELECT * FROM ""sys.sql_logins"";
DROP VIEW IF EXISTS syslogins; CREATE TEMP VIEW syslogins AS SELECT name, default_database_name AS dbname FROM __logins;
DROP VIEW IF EXISTS sysobjects; CREATE TEMP VIEW sysobjects AS SELECT name, object_id AS id, type AS xtype, 1 AS uid, parent_object_id AS parent_obj, 0 AS status, 0 AS category, create_date AS crdate, type AS type FROM main.__objects WHERE type <> 'TT';
DROP VIEW IF EXISTS ""tempdb.sysobjects""; CREATE TEMP VIEW ""tempdb.sysobjects"" AS SELECT name, object_id AS id, type AS xtype, 1 AS uid, parent_object_id AS parent_obj, 0 AS status, create_date AS crdate, type AS type, object_id AS object_id FROM temp.__tobjects;
DROP VIEW IF EXISTS syscolumns; CREATE TEMP VIEW syscolumns AS SELECT c.name AS name, c.object_id AS id, c.column_id AS colid, ty.system_type_id AS xtype, ty.user_type_id AS xusertype, c.length AS length, c.precision AS prec, c.scale AS scale, c.is_nullable AS isnullable, CASE WHEN c.computed IS NULL THEN 0 ELSE 1 END AS iscomputed FROM main.__columns c LEFT JOIN __types ty ON ty.name = c.type_name;
DROP VIEW IF EXISTS sysfiles; CREATE TEMP VIEW sysfiles AS SELECT 1 AS fileid, 1 AS groupid, 1024 AS size, " + db + @" AS name, " + L(Server.DbPath(s.DbName)) + @" AS filename;
DROP VIEW IF EXISTS ""INFORMATION_SCHEMA.TABLES""; CREATE TEMP VIEW ""INFORMATION_SCHEMA.TABLES"" AS SELECT " + db + @" AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'U' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM main.__objects WHERE type IN ('U','V');
DROP VIEW IF EXISTS ""INFORMATION_SCHEMA.VIEWS""; CREATE TEMP VIEW ""INFORMATION_SCHEMA.VIEWS"" AS SELECT " + db + @" AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, definition AS VIEW_DEFINITION, 'NONE' AS CHECK_OPTION, 'NO' AS IS_UPDATABLE FROM main.__objects WHERE type = 'V';
DROP VIEW IF EXISTS ""INFORMATION_SCHEMA.ROUTINES""; CREATE TEMP VIEW ""INFORMATION_SCHEMA.ROUTINES"" AS SELECT " + db + @" AS SPECIFIC_CATALOG, 'dbo' AS SPECIFIC_SCHEMA, name AS SPECIFIC_NAME, " + db + @" AS ROUTINE_CATALOG, 'dbo' AS ROUTINE_SCHEMA, name AS ROUTINE_NAME, CASE type WHEN 'P' THEN 'PROCEDURE' ELSE 'FUNCTION' END AS ROUTINE_TYPE, definition AS ROUTINE_DEFINITION, create_date AS CREATED, modify_date AS LAST_ALTERED FROM main.__objects WHERE type IN ('P','FN');
DROP VIEW IF EXISTS ""INFORMATION_SCHEMA.COLUMNS""; CREATE TEMP VIEW ""INFORMATION_SCHEMA.COLUMNS"" AS SELECT " + db + @" AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, o.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.column_id AS ORDINAL_POSITION, c.default_definition AS COLUMN_DEFAULT, CASE c.is_nullable WHEN 1 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE, c.type_name AS DATA_TYPE,
   CASE WHEN c.type_name IN ('nvarchar','nchar','varchar','char','varbinary','binary') THEN c.length WHEN c.type_name IN ('ntext','text','xml','image') THEN -1 END AS CHARACTER_MAXIMUM_LENGTH,
   CASE WHEN c.type_name IN ('nvarchar','nchar') AND c.length > 0 THEN c.length*2 WHEN c.type_name IN ('varchar','char') THEN c.length END AS CHARACTER_OCTET_LENGTH,
   CASE c.type_name WHEN 'int' THEN 10 WHEN 'bigint' THEN 19 WHEN 'smallint' THEN 5 WHEN 'tinyint' THEN 3 WHEN 'float' THEN 53 WHEN 'real' THEN 24 WHEN 'decimal' THEN c.precision WHEN 'numeric' THEN c.precision WHEN 'money' THEN 19 END AS NUMERIC_PRECISION,
   CASE WHEN c.type_name IN ('int','bigint','smallint','tinyint','decimal','numeric','money') THEN c.scale END AS NUMERIC_SCALE,
   CASE WHEN c.type_name IN ('datetime','smalldatetime') THEN 3 END AS DATETIME_PRECISION,
   CASE WHEN c.type_name IN ('nvarchar','nchar','varchar','char','ntext','text') THEN 'SQL_Latin1_General_CP1_CI_AS' END AS COLLATION_NAME
   FROM main.__columns c JOIN main.__objects o ON o.object_id = c.object_id WHERE o.type IN ('U','V');
");
            using (var c = s.Db.CreateCommand()) { c.CommandText = sb.ToString(); c.ExecuteNonQuery(); }
            RefreshServerLists(s);
        }

        public static void RefreshServerLists(Session s)
        {
            s.Exec("DELETE FROM __dbs"); s.Exec("DELETE FROM __logins");
            // Database ids are renumbered from 1 in Server.Databases order on each refresh, and
            // login ids from 256. A database's id can therefore change when another database is
            // added or removed, unlike SQL Server's stable ids.
            int id = 1;
            foreach (var d in Server.Databases()) s.Exec("INSERT INTO __dbs VALUES(@a0,@a1,@a2)", d, id++, Server.DbPath(d));
            id = 256;
            foreach (var l in Server.Logins()) s.Exec("INSERT INTO __logins VALUES(@a0,@a1,@a2)", l.Key, id++, l.Value);
        }

        // ------------------------------------------------------------ result typing
        public static ResultSet ReadResult(SqliteDataReader r, List<SelItem> items)
        {
            var rs = new ResultSet();
            int n = r.FieldCount;
            var decl = new string[n];
            for (int i = 0; i < n; i++)
            {
                string name = r.GetName(i);
                try { decl[i] = r.GetDataTypeName(i); } catch { decl[i] = ""; }
                if (items != null && items.Count == n && !items.Any(x => x.Star))
                {
                    var it = items[i];
                    if (it.Alias != null) name = it.Alias;
                    else if (!it.ColumnRef) name = "";
                }
                rs.Columns.Add(new TdsColumn { Name = name });
            }
            while (r.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                rs.Rows.Add(row);
            }
            for (int i = 0; i < n; i++)
            {
                var col = rs.Columns[i];
                string d = decl[i] ?? "";
                string hint = items != null && items.Count == n && !items.Any(x => x.Star) ? items[i].TypeHint : null;
                SqlType t = null;
                // SQL Server types a result column by its expression. Here the type comes, in
                // order, from the SQLite declared type, the select item's hint, or the values
                // themselves. A rowid alias (declared INTEGER) is typed int and flagged as
                // identity.
                if (d.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)) { t = new SqlType { Name = "int" }; col.Identity = true; }
                else if (d.StartsWith("t_", StringComparison.OrdinalIgnoreCase)) t = SqlType.Parse(d);
                else if (hint != null) t = SqlType.Parse(hint);
                if (t == null) t = Infer(rs.Rows, i);
                // An int column holding a long such as 3000000000 is widened to bigint. SQL Server
                // would raise an overflow instead.
                if (t.Name == "int" && rs.Rows.Any(x => x[i] is long && ((long)x[i] > int.MaxValue || (long)x[i] < int.MinValue))) t.Name = "bigint";
                if (SqlType.IsString(t.Name) && t.Length > 0)
                {
                    int max = 0;
                    foreach (var row in rs.Rows) { var s = row[i] as string; if (s != null && s.Length > max) max = s.Length; }
                    // Values longer than the declared length widen the column rather than raising
                    // an error. For example, nvarchar(50) holding 60 characters becomes
                    // nvarchar(4000), and holding 5000 characters becomes nvarchar(max).
                    if (max > t.Length) t.Length = max > 4000 ? -1 : 4000;
                }
                col.Type = t;
                for (int k = 0; k < rs.Rows.Count; k++)
                {
                    // When a date, uniqueidentifier, integer or bit value fails to convert, the
                    // whole column becomes nvarchar(max). Setting k to -1 restarts the loop so
                    // that every row is coerced again. SQL Server would raise a conversion error
                    // instead.
                    try { rs.Rows[k][i] = Conv.Coerce(rs.Rows[k][i], t); }
                    catch (SqlError) { if (t.IsDate || t.Name == "uniqueidentifier" || t.IsInteger || t.Name == "bit") { col.Type = t = new SqlType { Name = "nvarchar", Length = -1 }; k = -1; } else throw; }
                }
            }
            return rs;
        }

        static SqlType Infer(List<object[]> rows, int i)
        {
            bool anyDouble = false, anyString = false, anyBlob = false; int maxLen = 0;
            foreach (var row in rows)
            {
                var v = row[i];
                if (v == null) continue;
                if (v is long || v is int || v is bool) { }
                else if (v is double || v is decimal || v is float) anyDouble = true;
                else if (v is byte[]) anyBlob = true;
                else { anyString = true; var s = Conv.ToStr(v); if (s.Length > maxLen) maxLen = s.Length; }
            }
            // Any string value turns the column into nvarchar, even when it is mixed with numbers,
            // where SQL Server's type precedence would favour the numeric type. A column of only
            // NULLs, or one with no rows, becomes int.
            if (anyString) return new SqlType { Name = "nvarchar", Length = maxLen > 4000 ? -1 : 4000 };
            if (anyBlob) return new SqlType { Name = "varbinary", Length = -1 };
            if (anyDouble) return new SqlType { Name = "float" };
            return new SqlType { Name = "int" };
        }

        // ------------------------------------------------------------ tables
        /// <summary>Parses "( column definitions and constraints )" starting at the LP at index k.</summary>
        public static TableDef ParseTableBody(Session s, List<Tok> t, int k)
        {
            if (k >= t.Count || t[k].K != TK.LP) throw new SqlError(102, 15, "Incorrect syntax near '" + (k < t.Count ? t[k].S : "") + "'.");
            int close = TokUtil.Close(t, k);
            var def = new TableDef();
            foreach (var item in TokUtil.SplitCommas(t.GetRange(k + 1, close - k - 1)))
            {
                if (item.Count == 0) continue;
                int i = 0; string cname = null;
                if (item[0].Is("CONSTRAINT")) { cname = item[1].S; i = 2; }
                if (item[i].Is("PRIMARY") || item[i].Is("UNIQUE") || item[i].Is("CHECK") || item[i].Is("FOREIGN") || (item[i].Is("INDEX")))
                {
                    AddConstraint(def, item, i, cname, null);
                    continue;
                }
                var col = new ColDef { Name = item[0].S };
                i = 1;
                if (i < item.Count && item[i].Is("AS"))
                {
                    // A computed column is typed sql_variant and PERSISTED is dropped. SQL Server
                    // derives the type from the expression instead.
                    col.Computed = TokUtil.Text(item, i + 1).Replace(" PERSISTED", "");
                    col.Type = new SqlType { Name = "sql_variant" };
                    def.Cols.Add(col); continue;
                }
                // type
                var typeSb = new StringBuilder();
                while (i < item.Count && (item[i].IsName || item[i].K == TK.Dot) && !IsColAttr(item[i])) { typeSb.Append(item[i].K == TK.Dot ? "." : item[i].S); i++; }
                if (i < item.Count && item[i].K == TK.LP) { int c = TokUtil.Close(item, i); typeSb.Append("(" + string.Join(",", TokUtil.SplitCommas(item.GetRange(i + 1, c - i - 1)).Select(x => TokUtil.Text(x))) + ")"); i = c + 1; }
                col.Type = SqlType.Parse(typeSb.ToString());
                while (i < item.Count)
                {
                    var x = item[i];
                    if (x.Is("IDENTITY"))
                    {
                        col.Identity = true; col.Nullable = false; i++;
                        if (i < item.Count && item[i].K == TK.LP) { int c = TokUtil.Close(item, i); var a = TokUtil.SplitCommas(item.GetRange(i + 1, c - i - 1)); if (a.Count == 2) { col.Seed = Conv.ToLong(a[0][0].S); col.Incr = Conv.ToLong(a[1][0].S); } i = c + 1; }
                    }
                    else if (x.Is("NOT") && i + 1 < item.Count && item[i + 1].Is("NULL")) { col.Nullable = false; i += 2; }
                    else if (x.Is("NULL")) { i++; }
                    else if (x.Is("CONSTRAINT")) { cname = item[i + 1].S; i += 2; }
                    else if (x.Is("DEFAULT"))
                    {
                        i++; int st = i;
                        if (i < item.Count && item[i].K == TK.LP) i = TokUtil.Close(item, i) + 1;
                        else { if (i < item.Count && item[i].IsOp("-")) i++; i++; if (i < item.Count && item[i].K == TK.LP) i = TokUtil.Close(item, i) + 1; }
                        col.Default = DefaultText(item.GetRange(st, i - st));
                        cname = null;
                    }
                    else if (x.Is("PRIMARY") || x.Is("UNIQUE") || x.Is("CHECK") || x.Is("REFERENCES") || x.Is("FOREIGN"))
                    {
                        int end = AddConstraint(def, item, i, cname, col.Name); i = end; cname = null;
                    }
                    else if (x.Is("COLLATE")) i += 2;
                    else if (x.Is("WITH") && i + 1 < item.Count && item[i + 1].K == TK.LP) i = TokUtil.Close(item, i + 1) + 1;
                    else i++; // ROWGUIDCOL, SPARSE, CLUSTERED, ...
                }
                def.Cols.Add(col);
            }
            return def;
        }
        static bool IsColAttr(Tok t)
        {
            if (t.K != TK.Ident) return false;
            switch (t.U) { case "IDENTITY": case "NOT": case "NULL": case "CONSTRAINT": case "DEFAULT": case "PRIMARY": case "UNIQUE": case "CHECK": case "REFERENCES": case "COLLATE": case "FOREIGN": case "ROWGUIDCOL": case "SPARSE": case "WITH": case "VARYING": return true; }
            return false;
        }

        static string DefaultText(List<Tok> e)
        {
            var x = e;
            while (x.Count >= 2 && x[0].K == TK.LP && TokUtil.Close(x, 0) == x.Count - 1) x = x.GetRange(1, x.Count - 2);
            string txt = TokUtil.Text(x);
            if (x.Count == 1 && x[0].K == TK.Num || x.Count == 2 && x[0].IsOp("-") && x[1].K == TK.Num) return "((" + txt.Replace(" ", "") + "))";
            return "(" + txt + ")";
        }

        /// <summary>Adds a table or column constraint starting at i; returns the index after it.</summary>
        static int AddConstraint(TableDef def, List<Tok> t, int i, string name, string col)
        {
            var x = t[i];
            Func<int, KeyValuePair<List<string>, int>> cols = (k) =>
            {
                while (k < t.Count && t[k].K != TK.LP) k++;
                if (k >= t.Count) return new KeyValuePair<List<string>, int>(col == null ? new List<string>() : new List<string> { col }, k);
                int c = TokUtil.Close(t, k);
                var l = TokUtil.SplitCommas(t.GetRange(k + 1, c - k - 1)).Select(p => p[0].S).ToList();
                return new KeyValuePair<List<string>, int>(l, c + 1);
            };
            if (x.Is("PRIMARY") || x.Is("UNIQUE"))
            {
                int k = i + (x.Is("PRIMARY") ? 2 : 1);
                while (k < t.Count && (t[k].Is("CLUSTERED") || t[k].Is("NONCLUSTERED"))) k++;
                List<string> l; int end;
                if (k < t.Count && t[k].K == TK.LP) { var r = cols(k); l = r.Key; end = r.Value; }
                else { l = new List<string> { col }; end = k; }
                while (end < t.Count && (t[end].Is("WITH") || t[end].Is("ON") || t[end].K == TK.LP || t[end].IsName && end > 0 && t[end - 1].Is("ON")))
                {
                    if (t[end].K == TK.LP) end = TokUtil.Close(t, end) + 1; else end++;
                }
                // Unnamed keys are named "PK__" plus the table name, or "UQ__" plus the table and
                // column names. The hex suffix SQL Server appends to system names is left off, and
                // the same holds for DF__ defaults.
                if (x.Is("PRIMARY")) { def.Pk = l; def.PkName = name ?? ("PK__" + def.Name); }
                else def.Uniques.Add(new KeyValuePair<string, List<string>>(name ?? ("UQ__" + def.Name + "__" + string.Join("_", l)), l));
                return end;
            }
            if (x.Is("CHECK"))
            {
                int k = i + 1;
                while (k < t.Count && t[k].K != TK.LP) k++;
                int c = TokUtil.Close(t, k);
                string expr = "(" + TokUtil.Text(t, k + 1, c) + ")";
                string ccol = col;
                def.Checks.Add(new[] { name ?? ("CK__" + def.Name + "__" + (def.Checks.Count + 1)), expr, ccol });
                return c + 1;
            }
            if (x.Is("FOREIGN") || x.Is("REFERENCES"))
            {
                int k = i;
                int end = t.Count;
                // A foreign key is kept only as text in the metadata. SqliteDdl emits no
                // REFERENCES clause, so references are not enforced, unlike SQL Server.
                def.Fks.Add(new[] { name ?? ("FK__" + def.Name + "__" + (def.Fks.Count + 1)), TokUtil.Text(t, i, end) });
                return end;
            }
            // Inline INDEX definitions are skipped and no index is created, whereas SQL Server
            // creates them.
            if (x.Is("INDEX")) return t.Count;
            return i + 1;
        }

        public static string SqliteDdl(Session s, TableDef def, string name)
        {
            var parts = new List<string>();
            var ident = def.Cols.FirstOrDefault(c => c.Identity);
            var tr = new Translator(s);
            foreach (var c in def.Cols)
            {
                if (c == ident) { parts.Add(Q(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
                string d = Q(c.Name) + " " + c.Type.SqliteDecl();
                if (c.Computed != null) { d = Q(c.Name) + " t_sql_variant"; parts.Add(d); continue; }
                // NOCASE approximates the case-insensitive collation but folds only ASCII letters.
                // For example, 'É' and 'é' compare as different here.
                if (SqlType.IsString(c.Type.Name) || c.Type.Name == "uniqueidentifier") d += " COLLATE NOCASE";
                if (!c.Nullable) d += " NOT NULL";
                if (c.Default != null) d += " DEFAULT (" + tr.Translate(Lexer.Lex(c.Default)) + ")";
                parts.Add(d);
            }
            // PRIMARY KEY does not mark its columns NOT NULL here, and SQLite accepts NULL in
            // non-INTEGER key columns and in UNIQUE columns. SQL Server rejects NULL in primary
            // key columns.
            if (def.Pk != null && def.Pk.Count > 0 && !(ident != null && def.Pk.Count == 1 && string.Equals(def.Pk[0], ident.Name, StringComparison.OrdinalIgnoreCase)))
                parts.Add((ident != null ? "UNIQUE" : "PRIMARY KEY") + " (" + string.Join(",", def.Pk.Select(Q)) + ")");
            foreach (var u in def.Uniques) parts.Add("UNIQUE (" + string.Join(",", u.Value.Select(Q)) + ")");
            foreach (var ck in def.Checks) parts.Add("CONSTRAINT " + Q(ck[0]) + " CHECK (" + tr.Translate(Lexer.Lex(ck[1])) + ")");
            return "CREATE " + (def.Temp ? "TEMP " : "") + "TABLE " + (def.Temp ? "temp." : "main.") + Q(name) + " (" + string.Join(", ", parts) + ")";
        }

        static string Now() { return DateTime.Now.ToString(Conv.DateFormat); }

        /// <summary>Creates a table (or a temp table) and records its metadata.</summary>
        public static void CreateTable(Session s, TableDef def, string objType = "U")
        {
            string objs = def.Temp ? "temp.__tobjects" : "main.__objects", cols = def.Temp ? "temp.__tcolumns" : "main.__columns";
            if (s.Scalar("SELECT 1 FROM " + objs + " WHERE name=@a0 AND type IN ('U','V','P','FN','TT') AND parent_object_id=0", def.Name) != null && objType != "TT")
                throw new SqlError(2714, 16, "There is already an object named '" + def.Name + "' in the database.");
            if (objType == "TT" && s.Scalar("SELECT 1 FROM main.__objects WHERE name=@a0 AND type='TT'", def.Name) != null)
                throw new SqlError(219, 16, "The type '" + def.Name + "' already exists, or you do not have permission to create it.");
            if (objType == "U")
            {
                s.Exec(SqliteDdl(s, def, def.Name));
                var ident = def.Cols.FirstOrDefault(c => c.Identity);
                // Only the seed takes effect, through sqlite_sequence. For example, seed 100
                // stores 99, so the first row gets 100. The increment is stored in metadata but
                // AUTOINCREMENT always steps by 1, so IDENTITY(1,10) still yields 1, 2, 3.
                if (ident != null && ident.Seed != 1)
                    s.Exec("INSERT INTO " + (def.Temp ? "temp." : "main.") + "sqlite_sequence(name, seq) VALUES(@a0, @a1)", def.Name, ident.Seed - 1);
            }
            long id;
            if (def.Temp)
            {
                id = Convert.ToInt64(s.Scalar("SELECT coalesce(max(object_id), -1000000000) + 1 FROM temp.__tobjects"));
                s.Exec("INSERT INTO temp.__tobjects(object_id, name, type, create_date, modify_date) VALUES(@a0,@a1,@a2,@a3,@a3)", id, def.Name, objType, Now());
            }
            else
            {
                s.Exec("INSERT INTO main.__objects(name, type, create_date, modify_date) VALUES(@a0,@a1,@a2,@a2)", def.Name, objType, Now());
                id = Convert.ToInt64(s.Scalar("SELECT last_insert_rowid()"));
            }
            def.Id = id;
            SaveColumnsAndConstraints(s, def, objs, cols);
        }

        static void SaveColumnsAndConstraints(Session s, TableDef def, string objs, string cols)
        {
            long id = def.Id;
            int cid = 0;
            foreach (var c in def.Cols)
            {
                cid++;
                long did = 0;
                if (c.Default != null)
                {
                    did = AddObj(s, objs, "DF__" + def.Name + "__" + c.Name, "D", id, cid, c.Default);
                }
                // Every integer type records precision 10. SQL Server reports 19 for bigint, 5 for
                // smallint and 3 for tinyint.
                s.Exec("INSERT INTO " + cols + "(object_id, column_id, name, type_name, length, precision, scale, is_nullable, is_identity, seed, incr, default_object_id, default_definition, computed) VALUES(@a0,@a1,@a2,@a3,@a4,@a5,@a6,@a7,@a8,@a9,@a10,@a11,@a12,@a13)",
                    id, cid, c.Name, c.Type.Name, c.Type.Length, c.Type.IsInteger ? 10 : c.Type.Name == "float" ? 53 : (int)c.Type.Precision, (int)c.Type.Scale, c.Nullable ? 1 : 0, c.Identity ? 1 : 0, c.Seed, c.Incr, did, c.Default, c.Computed);
            }
            if (def.Pk != null) AddObj(s, objs, def.PkName ?? ("PK__" + def.Name), "PK", id, 0, string.Join(",", def.Pk));
            foreach (var u in def.Uniques) AddObj(s, objs, u.Key, "UQ", id, 0, string.Join(",", u.Value));
            foreach (var ck in def.Checks)
            {
                int pc = 0;
                if (ck[2] != null) { var cc = def.Cols.FindIndex(x => string.Equals(x.Name, ck[2], StringComparison.OrdinalIgnoreCase)); pc = cc + 1; }
                else
                {
                    // A table-level CHECK that names exactly one column gets that column's id as
                    // parent_column_id. SQL Server reports 0 for table-level checks.
                    var used = def.Cols.Select((x, k) => new { x, k }).Where(p => Lexer.Lex(ck[1]).Any(tk => tk.IsName && string.Equals(tk.S, p.x.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (used.Count == 1) pc = used[0].k + 1;
                }
                AddObj(s, objs, ck[0], "C", id, pc, ck[1]);
            }
            foreach (var fk in def.Fks) AddObj(s, objs, fk[0], "F", id, 0, fk[1]);
        }

        static long AddObj(Session s, string objs, string name, string type, long parent, int pcol, string def)
        {
            if (objs.StartsWith("temp"))
            {
                long id = Convert.ToInt64(s.Scalar("SELECT coalesce(max(object_id), -1000000000) + 1 FROM temp.__tobjects"));
                s.Exec("INSERT INTO temp.__tobjects(object_id, name, type, parent_object_id, parent_column_id, definition, create_date) VALUES(@a0,@a1,@a2,@a3,@a4,@a5,@a6)", id, name, type, parent, pcol, def, Now());
                return id;
            }
            s.Exec("INSERT INTO main.__objects(name, type, parent_object_id, parent_column_id, definition, create_date, modify_date) VALUES(@a0,@a1,@a2,@a3,@a4,@a5,@a5)", name, type, parent, pcol, def, Now());
            return Convert.ToInt64(s.Scalar("SELECT last_insert_rowid()"));
        }

        /// <summary>Loads a table (or table type) definition from the metadata; null if unknown.</summary>
        public static TableDef LoadTable(Session s, string name, bool temp, string type = "U")
        {
            string objs = temp ? "temp.__tobjects" : "main.__objects", cols = temp ? "temp.__tcolumns" : "main.__columns";
            var o = s.Rows("SELECT object_id, name FROM " + objs + " WHERE name=@a0 AND type=@a1", name, type);
            if (o.Count == 0) return null;
            var def = new TableDef { Id = Convert.ToInt64(o[0][0]), Name = (string)o[0][1], Temp = temp };
            foreach (var r in s.Rows("SELECT name, type_name, length, precision, scale, is_nullable, is_identity, seed, incr, default_definition, computed, default_object_id FROM " + cols + " WHERE object_id=@a0 ORDER BY column_id", def.Id))
            {
                var t = new SqlType { Name = (string)r[1], Length = Convert.ToInt32(r[2] ?? 0), Precision = (byte)Convert.ToInt32(r[3] ?? 0), Scale = (byte)Convert.ToInt32(r[4] ?? 0) };
                def.Cols.Add(new ColDef { Name = (string)r[0], Type = t, Nullable = Convert.ToInt64(r[5]) != 0, Identity = Convert.ToInt64(r[6]) != 0, Seed = Convert.ToInt64(r[7] ?? 1L), Incr = Convert.ToInt64(r[8] ?? 1L), Default = (string)r[9], Computed = (string)r[10], DefaultId = Convert.ToInt64(r[11] ?? 0L) });
            }
            foreach (var r in s.Rows("SELECT name, type, definition, parent_column_id FROM " + objs + " WHERE parent_object_id=@a0 AND type IN ('PK','UQ','C','F')", def.Id))
            {
                string n = (string)r[0], ty = (string)r[1], d = (string)r[2];
                if (ty == "PK") { def.Pk = d.Split(',').ToList(); def.PkName = n; }
                else if (ty == "UQ") def.Uniques.Add(new KeyValuePair<string, List<string>>(n, d.Split(',').ToList()));
                else if (ty == "C") { long pc = Convert.ToInt64(r[3] ?? 0L); def.Checks.Add(new[] { n, d, pc > 0 && pc <= def.Cols.Count ? def.Cols[(int)pc - 1].Name : null }); }
                else def.Fks.Add(new[] { n, d });
            }
            return def;
        }

        public static TableDef TableType(Session s, string name) { return LoadTable(s, name, false, "TT"); }

        public static bool HasIdentity(Session s, string name, bool temp)
        {
            string objs = temp ? "temp.__tobjects" : "main.__objects", cols = temp ? "temp.__tcolumns" : "main.__columns";
            return s.Scalar("SELECT 1 FROM " + cols + " c JOIN " + objs + " o ON o.object_id=c.object_id WHERE o.name=@a0 AND o.type='U' AND c.is_identity=1", name) != null;
        }

        /// <summary>Re-creates a table after a change of its definition, keeping rows and object id.</summary>
        public static void Rebuild(Session s, TableDef def)
        {
            string objs = def.Temp ? "temp.__tobjects" : "main.__objects", cols = def.Temp ? "temp.__tcolumns" : "main.__columns";
            string schema = def.Temp ? "temp." : "main.";
            var oldCols = s.Rows("PRAGMA " + schema + "table_info(" + Q(def.Name) + ")").Select(r => (string)r[1]).ToList();
            string tmp = "__rebuild_" + def.Name;
            s.Exec("DROP TABLE IF EXISTS " + schema + Q(tmp));
            s.Exec(SqliteDdl(s, def, tmp));
            var common = def.Cols.Where(c => c.Computed == null && oldCols.Any(o => string.Equals(o, c.Name, StringComparison.OrdinalIgnoreCase))).Select(c => Q(c.Name)).ToList();
            if (common.Count > 0) s.Exec("INSERT INTO " + schema + Q(tmp) + "(" + string.Join(",", common) + ") SELECT " + string.Join(",", common) + " FROM " + schema + Q(def.Name));
            s.Exec("PRAGMA legacy_alter_table=ON");
            try
            {
                s.Exec("DROP TABLE " + schema + Q(def.Name));
                s.Exec("ALTER TABLE " + schema + Q(tmp) + " RENAME TO " + Q(def.Name));
            }
            finally { s.Exec("PRAGMA legacy_alter_table=OFF"); }
            s.Exec("DELETE FROM " + cols + " WHERE object_id=@a0", def.Id);
            // Constraint and default rows are deleted and added again, so they get new object ids.
            // modify_date of the table is left unchanged, unlike SQL Server after ALTER TABLE.
            s.Exec("DELETE FROM " + objs + " WHERE parent_object_id=@a0 AND type IN ('PK','UQ','C','F','D')", def.Id);
            SaveColumnsAndConstraints(s, def, objs, cols);
        }

        public static void DropObject(Session s, long id, bool temp)
        {
            string objs = temp ? "temp.__tobjects" : "main.__objects", cols = temp ? "temp.__tcolumns" : "main.__columns";
            s.Exec("DELETE FROM " + cols + " WHERE object_id=@a0", id);
            s.Exec("DELETE FROM " + objs + " WHERE parent_object_id=@a0 OR object_id=@a0", id);
            if (!temp) s.Exec("DELETE FROM main.__extprops WHERE major_id=@a0", id);
        }
    }
}
