// Stand-in for SQL Server used for tests and the example: DDL, stored procedures and functions,
// system procedures, transactions, RPC requests and bulk load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed partial class Session
    {
        static string Now() { return DateTime.Now.ToString(Conv.DateFormat); }

        // ------------------------------------------------------------ DDL
        void Ddl(List<Tok> t)
        {
            string kw = t[0].U; int k = 1;
            if (kw == "TRUNCATE")
            {
                k = 2; string n = TokUtil.ReadName(t, ref k, out _); bool temp; string real = ResolveTable(n, out temp);
                if (Catalog.LoadTable(this, real, temp) == null) throw new SqlError(4701, 16, "Cannot find the object \"" + n + "\" because it does not exist or you do not have permissions.");
                Exec("DELETE FROM " + (temp ? "temp." : "main.") + Q(real));
                try { Exec("DELETE FROM " + (temp ? "temp." : "main.") + "sqlite_sequence WHERE name=@a0", real); } catch (SqliteException) { }
                return;
            }
            bool orAlter = false;
            if (t[k].Is("OR") && t[k + 1].Is("ALTER")) { orAlter = true; k += 2; }
            string what = t[k].U;
            if (kw == "CREATE" && (what == "UNIQUE" || what == "CLUSTERED" || what == "NONCLUSTERED" || what == "INDEX")) { CreateIndex(t, k); return; }
            k++;
            if (what == "PROCEDURE" || what == "PROC" || what == "FUNCTION" || what == "TRIGGER")
            {
                // Any CREATE or ALTER TRIGGER is rejected with error 50000 in this stub, unlike
                // SQL Server, which creates and changes triggers.
                if (what == "TRIGGER") throw new SqlError(50000, 16, "Triggers are not supported by this server.");
                var def = ParseModule(t);
                if (BatchText != null && t[0].Pos >= 0 && t[0].Pos + 6 <= BatchText.Length && BatchText.Substring(t[0].Pos, 6).Equals(t[0].S, StringComparison.OrdinalIgnoreCase)) def.Definition = BatchText.Substring(t[0].Pos).TrimEnd();
                string type = def.IsFunction ? "FN" : "P";
                var existing = Scalar("SELECT object_id FROM main.__objects WHERE name=@a0 AND type=@a1", def.Name, type);
                if (kw == "CREATE" && !orAlter && existing != null) throw new SqlError(2714, 16, "There is already an object named '" + def.Name + "' in the database.");
                if (kw == "ALTER" && !orAlter && existing == null) throw new SqlError(208, 16, "Invalid object name '" + def.Name + "'.");
                if (existing != null) Exec("UPDATE main.__objects SET definition=@a0, modify_date=@a1 WHERE object_id=@a2", def.Definition, Now(), existing);
                else
                {
                    if (Scalar("SELECT 1 FROM main.__objects WHERE name=@a0 AND type IN ('U','V','P','FN') AND parent_object_id=0", def.Name) != null)
                        throw new SqlError(2714, 16, "There is already an object named '" + def.Name + "' in the database.");
                    Exec("INSERT INTO main.__objects(name, type, definition, create_date, modify_date) VALUES(@a0,@a1,@a2,@a3,@a3)", def.Name, type, def.Definition, Now());
                }
                procCache.Remove(def.Name + "|" + type);
                return;
            }
            switch (kw + " " + what)
            {
                case "CREATE TABLE":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        var def = Catalog.ParseTableBody(this, t, k);
                        def.Name = name; def.Temp = name.StartsWith("#");
                        Catalog.CreateTable(this, def);
                        return;
                    }
                case "CREATE VIEW": case "ALTER VIEW":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        List<string> cols = null;
                        if (t[k].K == TK.LP) { int c = TokUtil.Close(t, k); cols = TokUtil.SplitCommas(t.GetRange(k + 1, c - k - 1)).Select(x => x[0].S).ToList(); k = c + 1; }
                        while (!t[k].Is("AS")) k++;
                        var body = t.GetRange(k + 1, t.Count - k - 1);
                        pending = new List<SqliteParameter>();
                        NamesLinkedTable = false;
                        string sql = new Translator(this).Translate(body);
                        var existing = Scalar("SELECT object_id FROM main.__objects WHERE name=@a0 AND type='V'", name);
                        if (kw == "CREATE" && existing != null && !orAlter) throw new SqlError(2714, 16, "There is already an object named '" + name + "' in the database.");
                        if (existing != null) { Exec("DROP VIEW IF EXISTS main." + Q(name)); Catalog.DropObject(this, Convert.ToInt64(existing), false); }
                        else if (Scalar("SELECT 1 FROM main.__objects WHERE name=@a0 AND parent_object_id=0", name) != null) throw new SqlError(2714, 16, "There is already an object named '" + name + "' in the database.");
                        // A view that reads a linked server's table is made as a temporary view of
                        // this session only, unlike SQL Server, where a view is a persistent
                        // object of the database; OpenLinkedServers makes it anew for each session
                        // from the definition kept in __objects.
                        Exec("CREATE " + (NamesLinkedTable ? "TEMP VIEW " : "VIEW main.") + Q(name) + (cols != null ? "(" + string.Join(",", cols.Select(Q)) + ")" : "") + " AS " + sql);
                        Exec("INSERT INTO main.__objects(name, type, definition, create_date, modify_date) VALUES(@a0,'V',@a1,@a2,@a2)", name, TokUtil.Text(t), Now());
                        long id = Convert.ToInt64(Scalar("SELECT last_insert_rowid()"));
                        // columns of the view, for the catalog views
                        try
                        {
                            var rs = Query("SELECT * FROM main." + Q(name) + " LIMIT 0", null, new List<SqliteParameter>());
                            int cid = 0;
                            foreach (var c in rs.Columns)
                                Exec("INSERT INTO main.__columns(object_id, column_id, name, type_name, length, precision, scale, is_nullable, is_identity) VALUES(@a0,@a1,@a2,@a3,@a4,0,0,1,0)", id, ++cid, c.Name, c.Type.Name, c.Type.Length);
                        }
                        catch (SqlError) { }
                        return;
                    }
                case "CREATE TYPE":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        // CREATE TYPE ... FROM, an alias data type, is rejected here, unlike SQL
                        // Server, which creates it; only table types are kept, under object type
                        // TT.
                        if (t[k].Is("FROM")) throw new SqlError(50000, 16, "Alias data types are not supported by this server.");
                        if (!(t[k].Is("AS") && t[k + 1].Is("TABLE"))) throw new SqlError(102, 15, "Incorrect syntax near 'TYPE'.");
                        var def = Catalog.ParseTableBody(this, t, k + 2);
                        def.Name = name;
                        Catalog.CreateTable(this, def, "TT");
                        return;
                    }
                case "CREATE DATABASE":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        if (Server.DbExists(name)) throw new SqlError(1801, 16, "Database '" + name + "' already exists. Choose a different database name.");
                        Server.CreateDb(name);
                        Catalog.RefreshServerLists(this);
                        return;
                    }
                case "DROP DATABASE":
                    {
                        if (t[k].Is("IF") && t[k + 1].Is("EXISTS")) k += 2;
                        string name = TokUtil.ReadName(t, ref k, out _);
                        if (!Server.DbExists(name)) throw new SqlError(3701, 11, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
                        // Only the database this session is using is refused here; SQL Server also
                        // refuses with error 3702 when another connection has the database in use.
                        if (string.Equals(name, DbName, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, 16, "Cannot drop database \"" + name + "\" because it is currently in use.");
                        Server.DropDb(name);
                        Catalog.RefreshServerLists(this);
                        return;
                    }
                case "CREATE LOGIN":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        int p = t.FindIndex(x => x.Is("PASSWORD")); string pw = p > 0 ? t[p + 2].S : "";
                        int d = t.FindIndex(x => x.Is("DEFAULT_DATABASE")); string db = d > 0 ? t[d + 2].S : "master";
                        Server.AddLogin(name, pw, db); Catalog.RefreshServerLists(this);
                        return;
                    }
                case "ALTER LOGIN":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        // ALTER LOGIN here applies only DEFAULT_DATABASE and PASSWORD; other
                        // options such as ENABLE, DISABLE or NAME are accepted and ignored, unlike
                        // SQL Server.
                        int d = t.FindIndex(x => x.Is("DEFAULT_DATABASE")); if (d > 0) Server.SetLoginDb(name, t[d + 2].S);
                        int p = t.FindIndex(x => x.Is("PASSWORD")); if (p > 0) Server.SetLoginPassword(name, t[p + 2].S);
                        Catalog.RefreshServerLists(this);
                        return;
                    }
                case "DROP LOGIN":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        if (!Server.DropLogin(name)) throw new SqlError(15151, 16, "Cannot drop the login '" + name + "', because it does not exist or you do not have permission.");
                        Catalog.RefreshServerLists(this);
                        return;
                    }
                case "CREATE USER":
                    {
                        string name = TokUtil.ReadName(t, ref k, out _);
                        // FOR LOGIN and other options are ignored, and AddUser ignores its login
                        // argument, whereas SQL Server maps the new database user to its login.
                        AddUser(name, null);
                        return;
                    }
                case "ALTER ROLE":
                    {
                        string role = TokUtil.ReadName(t, ref k, out _);
                        // Only ADD MEMBER has an effect; DROP MEMBER and WITH NAME are accepted
                        // and ignored in this stub, unlike SQL Server.
                        if (t[k].Is("ADD") && t[k + 1].Is("MEMBER")) { k += 2; AddRoleMember(role, TokUtil.ReadName(t, ref k, out _)); }
                        return;
                    }
                // These statements return with no effect and no error in this stub, whereas SQL
                // Server creates, changes or drops the schema, role, user, owner or database
                // setting.
                case "CREATE SCHEMA": case "CREATE ROLE": case "ALTER DATABASE": case "ALTER AUTHORIZATION": case "ALTER SCHEMA": case "DROP USER": case "DROP SCHEMA": case "DROP ROLE":
                    return;
                case "ALTER TABLE": AlterTable(t, k); return;
                case "ALTER PROCEDURE": case "ALTER PROC": case "ALTER FUNCTION": return;
            }
            if (kw == "DROP")
            {
                bool ifExists = false;
                if (t[k].Is("IF") && t[k + 1].Is("EXISTS")) { ifExists = true; k += 2; }
                if (what == "INDEX")
                {
                    foreach (var item in TokUtil.SplitCommas(t.GetRange(k, t.Count - k)))
                    {
                        int j = 0; var parts = new List<string>();
                        string idx = TokUtil.ReadName(item, ref j, out _);
                        string table = null;
                        if (j < item.Count && item[j].Is("ON")) { j++; table = TokUtil.ReadName(item, ref j, out _); }
                        else { var all = item.Where(x => x.IsName).Select(x => x.S).ToList(); if (all.Count >= 2) { table = all[all.Count - 2]; idx = all[all.Count - 1]; } }
                        // The index is always dropped with IF EXISTS, so a missing index gives no
                        // error here, whereas SQL Server raises error 3701 for it unless IF EXISTS
                        // was given.
                        Exec("DROP INDEX IF EXISTS " + Q((table ?? "") + "_" + idx));
                    }
                    return;
                }
                string type = what == "TABLE" ? "U" : what == "VIEW" ? "V" : what == "PROCEDURE" || what == "PROC" ? "P" : what == "FUNCTION" ? "FN" : what == "TYPE" ? "TT" : what == "TRIGGER" ? "TR" : null;
                // Only TABLE, VIEW, PROC, PROCEDURE, FUNCTION, TYPE and TRIGGER can be dropped
                // here; DROP SEQUENCE, DROP SYNONYM and other kinds end in syntax error 102,
                // unlike SQL Server.
                if (type == null) throw new SqlError(102, 15, "Incorrect syntax near '" + t[k - 1].S + "'.");
                foreach (var item in TokUtil.SplitCommas(t.GetRange(k, t.Count - k)))
                {
                    int j = 0; string name = TokUtil.ReadName(item, ref j, out _);
                    bool temp = name.StartsWith("#") || item.Any(x => x.Is("tempdb"));
                    string objs = temp ? "temp.__tobjects" : "main.__objects";
                    var id = Scalar("SELECT object_id FROM " + objs + " WHERE name=@a0 AND type=@a1", name, type);
                    if (id == null)
                    {
                        if (ifExists) continue;
                        string noun = what == "PROC" ? "procedure" : what.ToLowerInvariant();
                        throw new SqlError(3701, 11, "Cannot drop the " + noun + " '" + name + "', because it does not exist or you do not have permission.");
                    }
                    if (type == "U") Exec("DROP TABLE " + (temp ? "temp." : "main.") + Q(name));
                    if (type == "V") Exec("DROP VIEW main." + Q(name));
                    Catalog.DropObject(this, Convert.ToInt64(id), temp);
                    procCache.Remove(name + "|" + type);
                }
                return;
            }
            throw new SqlError(102, 15, "Incorrect syntax near '" + t[k - 1].S + "'.");
        }

        void CreateIndex(List<Tok> t, int k)
        {
            bool unique = false;
            while (!t[k].Is("INDEX")) { if (t[k].Is("UNIQUE")) unique = true; k++; }
            k++;
            string idx = TokUtil.ReadName(t, ref k, out _);
            if (!t[k].Is("ON")) throw new SqlError(102, 15, "Incorrect syntax near '" + t[k].S + "'.");
            k++;
            string table = TokUtil.ReadName(t, ref k, out _);
            bool temp; string real = ResolveTable(table, out temp);
            int c = TokUtil.Close(t, k);
            // Only column names and DESC are kept; CLUSTERED, INCLUDE columns, a WHERE filter and
            // WITH options are ignored here, whereas SQL Server applies them.
            var cols = TokUtil.SplitCommas(t.GetRange(k + 1, c - k - 1)).Select(x => Q(x[0].S) + (x.Count > 1 && x[1].Is("DESC") ? " DESC" : "")).ToList();
            Exec("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + (temp ? "temp." : "main.") + Q(real + "_" + idx) + " ON " + Q(real) + "(" + string.Join(",", cols) + ")");
        }

        void AlterTable(List<Tok> t, int k)
        {
            string name = TokUtil.ReadName(t, ref k, out _);
            bool temp; string real = ResolveTable(name, out temp);
            var def = Catalog.LoadTable(this, real, temp);
            if (def == null) throw new SqlError(4902, 16, "Cannot find the object \"" + name + "\" because it does not exist or you do not have permissions.");
            if (t[k].Is("WITH") && (t[k + 1].Is("CHECK") || t[k + 1].Is("NOCHECK"))) k += 2;
            // ALTER TABLE ... CHECK or NOCHECK CONSTRAINT returns without effect, so constraints
            // are never disabled or enabled again in this stub, unlike SQL Server.
            if ((t[k].Is("CHECK") || t[k].Is("NOCHECK")) && t[k + 1].Is("CONSTRAINT")) return;
            if (t[k].Is("ADD"))
            {
                k++;
                var items = TokUtil.SplitCommas(t.GetRange(k, t.Count - k));
                foreach (var item in items)
                {
                    int i = 0; string cname = null;
                    if (item[0].Is("CONSTRAINT")) { cname = item[1].S; i = 2; }
                    if (item[i].Is("DEFAULT"))
                    {
                        int f = item.FindIndex(x => x.Is("FOR"));
                        var col = def.Col(item[f + 1].S);
                        if (col == null) throw new SqlError(1752, 16, "Column '" + item[f + 1].S + "' in table '" + name + "' is invalid for creating a default constraint.");
                        var e = item.GetRange(i + 1, f - i - 1);
                        while (e.Count >= 2 && e[0].K == TK.LP && TokUtil.Close(e, 0) == e.Count - 1) e = e.GetRange(1, e.Count - 2);
                        string txt = TokUtil.Text(e);
                        col.Default = e.Count == 1 && e[0].K == TK.Num ? "((" + txt + "))" : "(" + txt + ")";
                        continue;
                    }
                    if (item[i].Is("PRIMARY") || item[i].Is("UNIQUE") || item[i].Is("CHECK") || item[i].Is("FOREIGN"))
                    {
                        var wrap = new List<Tok> { new Tok(TK.LP, "(") }; wrap.AddRange(item); wrap.Add(new Tok(TK.RP, ")"));
                        var tmp = Catalog.ParseTableBody(this, wrap, 0);
                        if (tmp.Pk != null) { def.Pk = tmp.Pk; def.PkName = tmp.PkName.Replace("PK__", "PK__" + def.Name); }
                        def.Uniques.AddRange(tmp.Uniques); def.Checks.AddRange(tmp.Checks); def.Fks.AddRange(tmp.Fks);
                        continue;
                    }
                    var w2 = new List<Tok> { new Tok(TK.LP, "(") }; w2.AddRange(item); w2.Add(new Tok(TK.RP, ")"));
                    var cd = Catalog.ParseTableBody(this, w2, 0);
                    foreach (var c in cd.Cols)
                    {
                        if (def.Col(c.Name) != null) throw new SqlError(2705, 16, "Column names in each table must be unique. Column name '" + c.Name + "' in table '" + name + "' is specified more than once.");
                        def.Cols.Add(c);
                    }
                    def.Checks.AddRange(cd.Checks); def.Uniques.AddRange(cd.Uniques); if (cd.Pk != null) def.Pk = cd.Pk;
                }
                Catalog.Rebuild(this, def);
                return;
            }
            if (t[k].Is("ALTER") && t[k + 1].Is("COLUMN"))
            {
                k += 2;
                var w2 = new List<Tok> { new Tok(TK.LP, "(") }; w2.AddRange(t.GetRange(k, t.Count - k)); w2.Add(new Tok(TK.RP, ")"));
                var cd = Catalog.ParseTableBody(this, w2, 0).Cols[0];
                var col = def.Col(cd.Name);
                if (col == null) throw new SqlError(4924, 16, "ALTER TABLE ALTER COLUMN failed because column '" + cd.Name + "' does not exist in table '" + name + "'.");
                col.Type = cd.Type; col.Nullable = cd.Nullable;
                Catalog.Rebuild(this, def);
                return;
            }
            if (t[k].Is("DROP"))
            {
                k++;
                if (t[k].Is("COLUMN"))
                {
                    k++;
                    foreach (var item in TokUtil.SplitCommas(t.GetRange(k, t.Count - k)))
                    {
                        var n = item.Last().S; var col = def.Col(n);
                        if (col == null) throw new SqlError(4924, 16, "ALTER TABLE DROP COLUMN failed because column '" + n + "' does not exist in table '" + name + "'.");
                        def.Cols.Remove(col);
                    }
                }
                else
                {
                    if (t[k].Is("CONSTRAINT")) k++;
                    if (t[k].Is("IF") && t[k + 1].Is("EXISTS")) k += 2;
                    foreach (var item in TokUtil.SplitCommas(t.GetRange(k, t.Count - k)))
                    {
                        string n = item.Last().S;
                        if (string.Equals(def.PkName, n, StringComparison.OrdinalIgnoreCase)) def.Pk = null;
                        def.Uniques.RemoveAll(u => string.Equals(u.Key, n, StringComparison.OrdinalIgnoreCase));
                        def.Checks.RemoveAll(c => string.Equals(c[0], n, StringComparison.OrdinalIgnoreCase));
                        def.Fks.RemoveAll(c => string.Equals(c[0], n, StringComparison.OrdinalIgnoreCase));
                        foreach (var c in def.Cols) if (c.Default != null && (string.Equals("DF__" + def.Name + "__" + c.Name, n, StringComparison.OrdinalIgnoreCase) || Scalar("SELECT 1 FROM " + (temp ? "temp.__tobjects" : "main.__objects") + " WHERE object_id=@a0 AND name=@a1", c.DefaultId, n) != null)) c.Default = null;
                    }
                }
                Catalog.Rebuild(this, def);
                return;
            }
            throw new SqlError(102, 15, "Incorrect syntax near '" + t[k].S + "'.");
        }

        // ------------------------------------------------------------ modules
        ProcDef ParseModule(List<Tok> t)
        {
            int k = 1;
            if (t[k].Is("OR")) k += 2;
            bool fn = t[k].Is("FUNCTION"); k++;
            var def = new ProcDef { IsFunction = fn };
            def.Name = TokUtil.ReadName(t, ref k, out _);
            if (k < t.Count && t[k].K == TK.Semi) k += 2;
            int pstart = k, pend;
            if (k < t.Count && t[k].K == TK.LP && (fn || (k + 1 < t.Count && (t[k + 1].K == TK.Var || t[k + 1].K == TK.RP))))
            {
                pend = TokUtil.Close(t, k);
                def.Params = ParseParams(t.GetRange(k + 1, pend - k - 1));
                k = pend + 1;
            }
            else
            {
                int m = k;
                while (m < t.Count && !(t[m].Is("AS") && t[m - 1].K != TK.Var && !t[m - 1].Is("EXECUTE")) && !(t[m].Is("WITH") && (m == k || t[m - 1].K != TK.Var))) m++;
                def.Params = ParseParams(t.GetRange(k, m - k));
                k = m;
            }
            if (fn)
            {
                if (!t[k].Is("RETURNS")) throw new SqlError(102, 15, "Incorrect syntax near '" + t[k].S + "'.");
                k++;
                // Table-valued functions, inline or multi-statement, are rejected in this stub,
                // while SQL Server supports them; only scalar functions are kept.
                if (t[k].Is("TABLE") || t[k].K == TK.Var) throw new SqlError(50000, 16, "Table-valued functions are not supported by this server.");
                var ts = new System.Text.StringBuilder();
                ts.Append(t[k].S); k++;
                if (k < t.Count && t[k].K == TK.LP) { int c = TokUtil.Close(t, k); ts.Append("(" + TokUtil.Text(t, k + 1, c).Replace(" ", "") + ")"); k = c + 1; }
                def.Returns = SqlType.Parse(ts.ToString());
            }
            if (t[k].Is("WITH"))
            {
                k++;
                while (k < t.Count && !(t[k].Is("AS") && !t[k - 1].Is("EXECUTE"))) k++;
            }
            if (!t[k].Is("AS")) throw new SqlError(102, 15, "Incorrect syntax near '" + t[k].S + "'.");
            k++;
            def.Body = Parser.ParseTokens(t.GetRange(k, t.Count - k));
            def.Definition = TokUtil.Text(t);
            return def;
        }

        List<ParamDef> ParseParams(List<Tok> t)
        {
            var r = new List<ParamDef>();
            foreach (var item in TokUtil.SplitCommas(t))
            {
                if (item.Count == 0) continue;
                var p = new ParamDef { Name = item[0].S };
                int i = 1;
                if (i < item.Count && item[i].Is("AS")) i++;
                var ts = new System.Text.StringBuilder();
                while (i < item.Count && (item[i].IsName || item[i].K == TK.Dot) && !item[i].Is("OUTPUT") && !item[i].Is("OUT") && !item[i].Is("READONLY") && !item[i].Is("VARYING")) { ts.Append(item[i].K == TK.Dot ? "." : item[i].S); i++; }
                if (i < item.Count && item[i].K == TK.LP) { int c = TokUtil.Close(item, i); ts.Append("(" + TokUtil.Text(item, i + 1, c).Replace(" ", "") + ")"); i = c + 1; }
                p.TypeName = LastPart(ts.ToString());
                p.Type = SqlType.Parse(ts.ToString());
                for (; i < item.Count; i++)
                {
                    if (item[i].IsOp("="))
                    {
                        int j = i + 1;
                        while (j < item.Count && !(item[j].Is("OUTPUT") || item[j].Is("OUT") || item[j].Is("READONLY"))) j++;
                        p.Default = item.GetRange(i + 1, j - i - 1);
                        i = j - 1;
                    }
                    else if (item[i].Is("OUTPUT") || item[i].Is("OUT")) p.Output = true;
                }
                r.Add(p);
            }
            return r;
        }

        ProcDef GetModule(string name, string type)
        {
            var r = Rows("SELECT definition, modify_date FROM main.__objects WHERE name=@a0 AND type=@a1", name, type);
            if (r.Count == 0) return null;
            string key = name + "|" + type;
            ProcDef def;
            if (procCache.TryGetValue(key, out def) && def.Definition == (string)r[0][0]) return def;
            def = ParseModule(Lexer.Lex((string)r[0][0]));
            def.Definition = (string)r[0][0];
            procCache[key] = def;
            return def;
        }

        /// <summary>Runs a user procedure or function; output values are written back into args.</summary>
        object CallModule(ProcDef def, List<Arg> args)
        {
            bool savedNoCount = noCount;
            try { return CallModule2(def, args); }
            finally { noCount = savedNoCount; }
        }

        object CallModule2(ProcDef def, List<Arg> args)
        {
            var f = new Frame { InProc = true, ProcName = def.Name, Depth = frame.Depth + 1 };
            if (f.Depth > 32) throw new SqlError(217, 16, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
            var bound = new Arg[def.Params.Count];
            int pos = 0;
            foreach (var a in args)
            {
                if (a.Name == null || a.Name == "")
                {
                    if (pos >= def.Params.Count) throw new SqlError(8144, 16, "Procedure or function " + def.Name + " has too many arguments specified.");
                    bound[pos++] = a;
                }
                else
                {
                    string n = a.Name.StartsWith("@") ? a.Name : "@" + a.Name;
                    int idx = def.Params.FindIndex(p => string.Equals(p.Name, n, StringComparison.OrdinalIgnoreCase));
                    if (idx < 0) throw new SqlError(8145, 16, n + " is not a parameter for procedure " + def.Name + ".");
                    bound[idx] = a;
                }
            }
            var old = frame;
            try
            {
                for (int i = 0; i < def.Params.Count; i++)
                {
                    var p = def.Params[i]; var a = bound[i];
                    var tt = p.Type.Name == "table" || !Catalog.Types.Any(x => x[0] == p.Type.Name) ? Catalog.TableType(this, p.TypeName) : null;
                    if (tt != null)
                    {
                        tt.Name = p.Name + "#" + (++tableCounter); tt.Temp = true;
                        frame = old;
                        Catalog.CreateTable(this, tt);
                        f.TempTables.Add(tt.Name);
                        f.Vars[p.Name] = new Variable { Name = p.Name, Table = tt.Name };
                        var rs = a == null ? null : a.Value as ResultSet;
                        if (rs != null && rs.Rows.Count > 0)
                            InsertRows(tt.Name, true, tt.Cols.Take(rs.Columns.Count).Select(c => c.Name).ToList(), rs.Rows, true);
                        continue;
                    }
                    object v;
                    if (a != null && !a.IsDefault) v = a.Value;
                    else if (p.Default != null) { frame = old; v = Eval(p.Default); }
                    else if (a != null && a.Output && !a.IsDefault) v = null;
                    else throw new SqlError(201, 16, (def.IsFunction ? "Function" : "Procedure or function") + " '" + def.Name + "' expects parameter '" + p.Name + "', which was not supplied.");
                    f.Vars[p.Name] = new Variable { Name = p.Name, Type = p.Type, Value = v == null ? null : Conv.Coerce(Conv.ToStore(v), p.Type) };
                }
                frame = f;
                Run(def.Body);
                for (int i = 0; i < def.Params.Count; i++)
                    if (def.Params[i].Output && bound[i] != null && bound[i].Output) bound[i].Value = f.Vars[def.Params[i].Name].Value;
                if (def.IsFunction) return f.ReturnValue == null ? null : Conv.Coerce(Conv.ToStore(f.ReturnValue), def.Returns);
                return f.ReturnValue == null ? 0L : Conv.ToLong(f.ReturnValue);
            }
            finally
            {
                frame = f;
                DropFrameTables(f);
                frame = old;
            }
        }

        public object CallUdf(string name, object[] args)
        {
            var def = GetModule(LastPart(name), "FN");
            if (def == null) throw new SqlError(4121, 16, "Cannot find either column \"dbo\" or the user-defined function or aggregate \"dbo." + name + "\", or the name is ambiguous.");
            var saved = pending;
            try { return CallModule(def, args.Select(a => new Arg { Value = a }).ToList()); }
            finally { pending = saved; }
        }

        Flow ExecProcStatement(List<Tok> t, int k)
        {
            string retVar = null;
            if (k + 1 < t.Count && t[k].K == TK.Var && t[k + 1].IsOp("=")) { retVar = t[k].S; k += 2; }
            if (t[k].K == TK.LP)
            {
                int c = TokUtil.Close(t, k);
                string sql = Conv.ToStr(Eval(t.GetRange(k + 1, c - k - 1)));
                var old = frame;
                frame = new Frame { InProc = old.InProc, ProcName = old.ProcName, Depth = old.Depth + 1 };
                string savedText = BatchText; BatchText = sql;
                try { Run(Parser.ParseBatch(sql)); }
                finally { DropFrameTables(frame); frame = old; BatchText = savedText; }
                return Flow.Normal;
            }
            string name;
            if (t[k].K == TK.Var) { name = Conv.ToStr(Eval(new List<Tok> { t[k] })); k++; }
            else name = TokUtil.ReadName(t, ref k, out _);
            var args = new List<Arg>();
            if (k < t.Count)
                foreach (var a0 in TokUtil.SplitCommas(t.GetRange(k, t.Count - k)))
                {
                    var a = a0; var arg = new Arg();
                    if (a.Count >= 2 && a[0].K == TK.Var && a[1].IsOp("=")) { arg.Name = a[0].S; a = a.GetRange(2, a.Count - 2); }
                    if (a.Count > 0 && (a.Last().Is("OUTPUT") || a.Last().Is("OUT"))) { arg.Output = true; a = a.GetRange(0, a.Count - 1); }
                    if (a.Count == 1 && a[0].Is("DEFAULT")) arg.IsDefault = true;
                    else if (a.Count == 1 && a[0].K == TK.Ident && !a[0].Is("NULL")) arg.Value = a[0].S;
                    else if (a.Count == 1 && a[0].K == TK.Var && FindVar(a[0].S) != null && FindVar(a[0].S).Table != null)
                    {
                        var v = FindVar(a[0].S);
                        arg.Value = Query("SELECT * FROM temp." + Q(v.Table), null, new List<SqliteParameter>());
                    }
                    else arg.Value = Eval(a);
                    if (arg.Output && a.Count == 1 && a[0].K == TK.Var) arg.OutVar = a[0].S;
                    args.Add(arg);
                }
            object ret = CallByName(name, args);
            foreach (var a in args) if (a.OutVar != null) SetVar(a.OutVar, a.Value);
            if (retVar != null) SetVar(retVar, ret);
            return Flow.Normal;
        }

        static object ArgVal(List<Arg> args, int pos, string name)
        {
            var a = args.FirstOrDefault(x => x.Name != null && string.Equals(x.Name.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
            if (a != null) return a.Value;
            var unnamed = args.Where(x => string.IsNullOrEmpty(x.Name)).ToList();
            return pos < unnamed.Count && !(args.Count > pos && args[pos].Name != null && args[pos].Name != "") ? unnamed[pos].Value : null;
        }

        /// <summary>Calls a system or user procedure; returns the return value.</summary>
        public object CallByName(string fullName, List<Arg> args)
        {
            string name = LastPart(fullName);
            if (dry)
            {
                if (!name.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) && GetModule(name, "P") == null) throw new SqlError(2812, 16, "Could not find stored procedure '" + name + "'.");
                return 0L;
            }
            switch (name.ToLowerInvariant())
            {
                case "sp_executesql":
                    {
                        string sql = Conv.ToStr(args.Count > 0 ? args[0].Value : null) ?? "";
                        string decl = args.Count > 1 ? Conv.ToStr(args[1].Value) : null;
                        var ps = string.IsNullOrWhiteSpace(decl) ? new List<ParamDef>() : ParseParams(Lexer.Lex(decl));
                        var def = new ProcDef { Name = null, Params = ps, Body = Parser.ParseBatch(sql) };
                        var rest = args.Skip(2).ToList();
                        var f = frame;
                        CallModule(def, rest);
                        return 0L;
                    }
                case "sp_addextendedproperty": case "sp_updateextendedproperty": case "sp_dropextendedproperty":
                    {
                        string pn = Conv.ToStr(ArgVal(args, 0, "name"));
                        int off = name.ToLowerInvariant() == "sp_dropextendedproperty" ? 1 : 2;
                        object val = off == 2 ? ArgVal(args, 1, "value") : null;
                        var lv = new string[6];
                        string[] lnames = { "level0type", "level0name", "level1type", "level1name", "level2type", "level2name" };
                        for (int i = 0; i < 6; i++) lv[i] = Conv.ToStr(ArgVal(args, off + i, lnames[i]));
                        for (int i = 0; i < 6; i += 2) lv[i] = LevelType(lv[i]);
                        long major = 0, minor = 0; int cls = 0;
                        if (!string.IsNullOrEmpty(lv[3]))
                        {
                            var id = ObjectId(lv[3]);
                            if (id == null) throw new SqlError(15135, 16, "Object is invalid. Extended properties are not permitted on '" + lv[1] + "." + lv[3] + "', or the object does not exist.");
                            major = id.Value; cls = 1;
                            if (!string.IsNullOrEmpty(lv[5]) && lv[4] == "COLUMN")
                                minor = Convert.ToInt64(Scalar("SELECT column_id FROM main.__columns WHERE object_id=@a0 AND name=@a1", major, lv[5]) ?? 0L);
                        }
                        string where = "name=@a0 AND ifnull(level0type,'')=ifnull(@a1,'') AND ifnull(level0name,'')=ifnull(@a2,'') AND ifnull(level1type,'')=ifnull(@a3,'') AND ifnull(level1name,'')=ifnull(@a4,'') AND ifnull(level2type,'')=ifnull(@a5,'') AND ifnull(level2name,'')=ifnull(@a6,'')";
                        bool exists = Scalar("SELECT 1 FROM main.__extprops WHERE " + where, pn, lv[0], lv[1], lv[2], lv[3], lv[4], lv[5]) != null;
                        string op = name.ToLowerInvariant();
                        if (op == "sp_addextendedproperty")
                        {
                            if (exists) throw new SqlError(15233, 16, "Property cannot be added. Property '" + pn + "' already exists for '" + (lv[1] ?? "") + "." + (lv[3] ?? "") + "'.");
                            Exec("INSERT INTO main.__extprops VALUES(@a0,@a1,@a2,@a3,@a4,@a5,@a6,@a7,@a8,@a9,@a10)", cls, major, minor, pn, Conv.ToStore(val), lv[0], lv[1], lv[2], lv[3], lv[4], lv[5]);
                        }
                        else
                        {
                            if (!exists) throw new SqlError(15217, 16, "Property cannot be updated or deleted. Property '" + pn + "' does not exist for '" + (lv[1] ?? "") + "." + (lv[3] ?? "") + "'.");
                            if (op == "sp_updateextendedproperty") Exec("UPDATE main.__extprops SET value=@a7 WHERE " + where, pn, lv[0], lv[1], lv[2], lv[3], lv[4], lv[5], Conv.ToStore(val));
                            else Exec("DELETE FROM main.__extprops WHERE " + where, pn, lv[0], lv[1], lv[2], lv[3], lv[4], lv[5]);
                        }
                        return 0L;
                    }
                case "sp_tablecollations": case "sp_tablecollations_90": case "sp_tablecollations_100":
                    {
                        string tn = LastPart(Conv.ToStr(args[0].Value) ?? "");
                        bool temp = tn.StartsWith("#");
                        var def = Catalog.LoadTable(this, tn, temp);
                        var rs = new ResultSet();
                        rs.Columns.Add(new TdsColumn { Name = "colid", Type = new SqlType { Name = "int" } });
                        rs.Columns.Add(new TdsColumn { Name = "name", Type = new SqlType { Name = "nvarchar", Length = 128 } });
                        rs.Columns.Add(new TdsColumn { Name = "tds_collation", Type = new SqlType { Name = "varbinary", Length = 5 } });
                        rs.Columns.Add(new TdsColumn { Name = "collation", Type = new SqlType { Name = "nvarchar", Length = 128 } });
                        if (def != null)
                            for (int i = 0; i < def.Cols.Count; i++)
                            {
                                bool str = SqlType.IsString(def.Cols[i].Type.Name) && def.Cols[i].Type.Name != "xml";
                                // Every string column except xml is reported with
                                // SQL_Latin1_General_CP1_CI_AS, whatever collation it was declared
                                // with; SQL Server reports each column's own collation.
                                rs.Rows.Add(new object[] { (long)(i + 1), def.Cols[i].Name, str ? TdsWriter.Collation : null, str ? "SQL_Latin1_General_CP1_CI_AS" : null });
                            }
                        SendResult(rs);
                        return 0L;
                    }
                case "sp_addlogin":
                    {
                        string ln = Conv.ToStr(ArgVal(args, 0, "loginame")), pw = Conv.ToStr(ArgVal(args, 1, "passwd")), db = Conv.ToStr(ArgVal(args, 2, "defdb")) ?? "master";
                        if (Server.Logins().ContainsKey(ln)) throw new SqlError(15025, 16, "The server principal '" + ln + "' already exists.");
                        Server.AddLogin(ln, pw ?? "", db); Catalog.RefreshServerLists(this); return 0L;
                    }
                case "sp_droplogin":
                    // A login that does not exist is ignored and 0 returned, while SQL Server's
                    // sp_droplogin raises an error for it.
                    Server.DropLogin(Conv.ToStr(ArgVal(args, 0, "loginame"))); Catalog.RefreshServerLists(this); return 0L;
                case "sp_adduser": case "sp_grantdbaccess":
                    {
                        string ln = Conv.ToStr(ArgVal(args, 0, "loginame"));
                        // The user gets no link to the login, since AddUser ignores its login
                        // argument; SQL Server's sp_adduser and sp_grantdbaccess map the database
                        // user to that login.
                        string un = Conv.ToStr(ArgVal(args, 1, name.ToLowerInvariant() == "sp_adduser" ? "name_in_db" : "name_in_db")) ?? ln;
                        AddUser(un, null);
                        string role = name.ToLowerInvariant() == "sp_adduser" ? Conv.ToStr(ArgVal(args, 2, "grpname")) : null;
                        if (!string.IsNullOrEmpty(role)) AddRoleMember(role, un);
                        return 0L;
                    }
                case "sp_addrolemember":
                    AddRoleMember(Conv.ToStr(ArgVal(args, 0, "rolename")), Conv.ToStr(ArgVal(args, 1, "membername"))); return 0L;
                case "sp_addlinkedserver": case "sp_dropserver":
                    return LinkedServerProc(name.ToLowerInvariant(), args);
                // These procedures return 0 and change nothing here; in SQL Server sp_configure
                // changes server options, sp_getapplock takes an application lock,
                // sp_releaseapplock frees it and sp_addlinkedsrvlogin maps logins for a linked
                // server.
                case "sp_addlinkedsrvlogin": case "sp_configure": case "sp_serveroption": case "sp_getapplock": case "sp_releaseapplock": case "sp_changedbowner": case "sp_dboption": case "sp_defaultdb":
                    return 0L;
                case "sp_reset_connection": Reset(); return 0L;
            }
            var p = GetModule(name, "P");
            if (p == null) throw new SqlError(2812, 16, "Could not find stored procedure '" + name + "'.");
            return CallModule(p, args);
        }

        void AddUser(string name, string login)
        {
            // A name that already exists returns quietly, unlike CREATE USER in SQL Server, which
            // fails with error 15023.
            if (Scalar("SELECT 1 FROM main.__principals WHERE name=@a0", name) != null) return;
            Exec("INSERT INTO main.__principals(name, type, default_schema_name) VALUES(@a0,'S','dbo')", name);
        }
        void AddRoleMember(string role, string member)
        {
            var r = Scalar("SELECT principal_id FROM main.__principals WHERE name=@a0", role);
            var m = Scalar("SELECT principal_id FROM main.__principals WHERE name=@a0", member);
            if (r == null || m == null) throw new SqlError(15410, 11, "User or role '" + (m == null ? member : role) + "' does not exist in this database.");
            Exec("INSERT INTO main.__rolemembers VALUES(@a0,@a1)", r, m);
        }

        /// <summary>Translates and prepares every statement of every procedure, function and view; returns the problems found.</summary>
        public List<string> CheckModules()
        {
            Current = this;
            Problems.Clear();
            foreach (var r in Rows("SELECT name FROM main.__objects WHERE type='V' ORDER BY object_id"))
            {
                try { Query("SELECT * FROM main." + Q((string)r[0]) + " LIMIT 0", null, new List<SqliteParameter>()); }
                catch (Exception e) { Problems.Add("view " + r[0] + ": " + Map(e).Message); }
            }
            foreach (var r in Rows("SELECT name, type FROM main.__objects WHERE type IN ('P','FN') ORDER BY object_id"))
            {
                string name = (string)r[0];
                ProcDef def;
                try { def = GetModule(name, (string)r[1]); }
                catch (Exception e) { Problems.Add(name + ": " + Map(e).Message); continue; }
                var f = new Frame { InProc = true, ProcName = name, Depth = 1 };
                var old = frame; var oldW = W;
                W = new TdsWriter();
                try
                {
                    frame = f;
                    foreach (var p in def.Params)
                    {
                        var tt = !Catalog.Types.Any(x => x[0] == p.Type.Name) ? Catalog.TableType(this, p.TypeName) : null;
                        if (tt != null) { tt.Name = p.Name + "#" + (++tableCounter); tt.Temp = true; Catalog.CreateTable(this, tt); f.TempTables.Add(tt.Name); f.Vars[p.Name] = new Variable { Name = p.Name, Table = tt.Name }; }
                        else f.Vars[p.Name] = new Variable { Name = p.Name, Type = p.Type };
                    }
                    dry = true;
                    Run(def.Body);
                }
                catch (Exception e) { Problems.Add(name + ": " + Map(e).Message); }
                finally
                {
                    dry = false;
                    DropFrameTables(f);
                    foreach (var t in Rows("SELECT name FROM temp.__tobjects WHERE type='U'")) { try { Exec("DROP TABLE temp." + Q((string)t[0])); } catch { } }
                    Exec("DELETE FROM temp.__tobjects"); Exec("DELETE FROM temp.__tcolumns");
                    frame = old; W = oldW;
                }
            }
            return Problems;
        }

        // ------------------------------------------------------------ transactions
        void BeginTran()
        {
            if (dry) return;
            if (TranCount == 0)
            {
                Exec("BEGIN");
                txDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref txCounter));
                W.EnvChangeBin(8, txDescriptor, null);
            }
            TranCount++;
        }
        void Commit()
        {
            if (TranCount == 0) throw new SqlError(3902, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount--;
            if (TranCount == 0)
            {
                Exec("COMMIT"); savepoints.Clear();
                W.EnvChangeBin(9, null, txDescriptor); txDescriptor = null;
            }
        }
        void Rollback()
        {
            if (TranCount == 0) throw new SqlError(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            Exec("ROLLBACK"); TranCount = 0; savepoints.Clear();
            W.EnvChangeBin(10, null, txDescriptor); txDescriptor = null;
        }

        static void SkipAllHeaders(TdsReader r)
        {
            if (r.Buf.Length >= 4) { int len = BitConverter.ToInt32(r.Buf, 0); if (len >= 4 && len <= r.Buf.Length) r.Pos = len; }
        }

        public void TransactionRequest(TdsReader r)
        {
            Current = this;
            try
            {
                SkipAllHeaders(r);
                int type = r.U16();
                switch (type)
                {
                    case 5: r.U8(); r.BVarChar(); BeginTran(); break;
                    case 7: { r.BVarChar(); int fl = r.Eof ? 0 : r.U8(); Commit(); if ((fl & 1) != 0) { r.U8(); r.BVarChar(); BeginTran(); } break; }
                    case 8:
                        {
                            string n = r.BVarChar(); int fl = r.Eof ? 0 : r.U8();
                            if (n != "" && savepoints.Contains(n)) Exec("ROLLBACK TO " + Q("sp_" + n));
                            else Rollback();
                            if ((fl & 1) != 0) { r.U8(); r.BVarChar(); BeginTran(); }
                            break;
                        }
                    case 9: { string n = r.BVarChar(); savepoints.Add(n); Exec("SAVEPOINT " + Q("sp_" + n)); break; }
                    // Only begin, commit, rollback and save requests are handled; other
                    // transaction manager requests, distributed ones among them, fail with error
                    // 8506 in this stub, unlike SQL Server.
                    default: throw new SqlError(8506, 16, "Distributed transactions are not supported by this server.");
                }
                W.Done(0xFD, 0, 0);
            }
            catch (Exception e) { WriteError(Map(e), 0xFD); }
        }

        // ------------------------------------------------------------ RPC
        public void Rpc(TdsReader r)
        {
            Current = this;
            SkipAllHeaders(r);
            while (!r.Eof)
            {
                string name;
                var args = new List<Arg>();
                try
                {
                    int nl = r.U16();
                    if (nl == 0xFFFF)
                    {
                        int id = r.U16();
                        name = id == 10 ? "sp_executesql" : id == 13 ? "sp_prepexec" : id == 12 ? "sp_execute" : id == 11 ? "sp_prepare" : id == 15 ? "sp_unprepare" : "sp_proc" + id;
                    }
                    else name = r.UStr(nl);
                    r.U16();
                    while (!r.Eof && r.Buf[r.Pos] != 0x80 && r.Buf[r.Pos] != 0xFF && r.Buf[r.Pos] != 0xFE)
                    {
                        string pn = r.BVarChar(); byte st = r.U8();
                        var ty = r.ReadTypeInfo();
                        var v = r.ReadValue(ty);
                        args.Add(new Arg { Name = pn == "" ? null : pn, Value = v, Output = (st & 1) != 0, IsDefault = (st & 2) != 0, ClientType = ty });
                    }
                }
                catch (Exception e) { WriteError(Map(e), 0xFE); return; }
                if (!r.Eof) r.U8();
                frame = new Frame { InProc = true };
                try
                {
                    if (Server.Verbose) Console.Error.WriteLine("[rpc] " + name + " " + string.Join(", ", args.Select(a => a.Name + "=" + (a.Value is string && ((string)a.Value).Length > 200 ? ((string)a.Value).Substring(0, 200) : Conv.ToStr(a.Value is ResultSet ? "(table)" : a.Value)))));
                    // sp_prepexec and sp_execute are refused with error 50000 here, unlike SQL
                    // Server, which runs prepared statements; sp_prepare and sp_unprepare have no
                    // case of their own in CallByName and so end in error 2812 unless a user
                    // procedure has that name.
                    if (name.Equals("sp_prepexec", StringComparison.OrdinalIgnoreCase) || name.Equals("sp_execute", StringComparison.OrdinalIgnoreCase))
                        throw new SqlError(50000, 16, "Prepared statements are not supported by this server.");
                    var ret = CallByName(name, args);
                    W.ReturnStatus((int)Conv.ToLong(ret));
                    for (int i = 0; i < args.Count; i++)
                    {
                        var a = args[i];
                        if (!a.Output) continue;
                        var wt = a.ClientType;
                        if (wt.TdsType == 0x1F) wt = TdsWriter.WireType(new SqlType { Name = "int" });
                        if (wt.TdsType == 0x23 || wt.TdsType == 0x63 || wt.TdsType == 0x22 || wt.TdsType == 0xA7 || wt.TdsType == 0xAF) wt = TdsWriter.WireType(new SqlType { Name = wt.TdsType == 0x22 ? "varbinary" : "nvarchar", Length = -1 });
                        object v = a.Value;
                        if (v != null && (wt.TdsType == 0x6F || wt.TdsType == 0x3D)) v = Conv.ToDate(v);
                        W.ReturnValue(i, a.Name ?? "", wt, v);
                    }
                    W.Done(0xFE, 0, 0);
                }
                catch (Exception e) { WriteError(Map(e), 0xFE); }
                finally { DropFrameTables(frame); frame = new Frame(); }
            }
        }

        // ------------------------------------------------------------ bulk load
        public void BulkLoad(TdsReader r)
        {
            Current = this;
            try
            {
                if (Bulk == null) throw new SqlError(4807, 16, "The bulk data stream was sent without a preceding INSERT BULK statement.");
                var b = Bulk; Bulk = null;
                var cols = new List<TdsColumn>(); var rows = new List<object[]>();
                while (!r.Eof)
                {
                    byte tok = r.U8();
                    if (tok == 0x81)
                    {
                        int n = r.U16(); cols.Clear();
                        for (int i = 0; i < n; i++)
                        {
                            r.U32(); r.U16();
                            var ty = r.ReadTypeInfo();
                            if (ty.TdsType == 0x23 || ty.TdsType == 0x63 || ty.TdsType == 0x22) { int parts = r.U8(); for (int p = 0; p < parts; p++) r.UsVarChar(); }
                            cols.Add(new TdsColumn { Type = ty, Name = r.BVarChar() });
                        }
                    }
                    else if (tok == 0xD1)
                    {
                        var row = new object[cols.Count];
                        for (int i = 0; i < cols.Count; i++) row[i] = r.ReadValue(cols[i].Type, true);
                        rows.Add(row);
                    }
                    else if (tok == 0xFD || tok == 0xFE || tok == 0xFF) break;
                    else throw new SqlError(4815, 16, "Received an invalid column length from the bcp client (token 0x" + tok.ToString("X2") + ").");
                }
                var names = cols.Select((c, i) => string.IsNullOrEmpty(c.Name) && i < b.Columns.Count ? b.Columns[i] : c.Name).ToList();
                int count = InsertRows(b.Table, b.Temp, names, rows, b.KeepIdentity);
                W.Done(0xFD, 0x10, count);
            }
            catch (Exception e) { WriteError(Map(e), 0xFD); }
        }
    }

    public sealed class BulkTarget
    {
        public string Table; public bool Temp; public List<string> Columns = new List<string>(); public bool KeepIdentity;
        public static BulkTarget Parse(Session s, string sql)
        {
            var t = Lexer.Lex(sql);
            int k = 2;
            var b = new BulkTarget();
            b.Table = TokUtil.ReadName(t, ref k, out _);
            b.Temp = b.Table.StartsWith("#");
            if (Catalog.LoadTable(s, b.Table, b.Temp) == null) throw new SqlError(208, 16, "Invalid object name '" + b.Table + "'.");
            if (k < t.Count && t[k].K == TK.LP)
            {
                int c = TokUtil.Close(t, k);
                b.Columns = TokUtil.SplitCommas(t.GetRange(k + 1, c - k - 1)).Select(x => x[0].S).ToList();
                k = c + 1;
            }
            // Only the KEEP_IDENTITY hint is read; other INSERT BULK hints such as
            // CHECK_CONSTRAINTS, FIRE_TRIGGERS or TABLOCK are ignored in this stub, while SQL
            // Server honors them.
            b.KeepIdentity = t.Skip(k).Any(x => x.Is("KEEP_IDENTITY"));
            return b;
        }
    }
}
