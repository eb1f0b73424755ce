// Stand-in for SQL Server used for tests and the example: rewrites T-SQL queries and expressions as
// SQLite SQL (names, literals, variables as parameters, built-in functions, TOP, string +).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns a T-SQL token list into SQLite text in stages: a pre-pass drops or rewrites tokens,
    /// Build nests them by parentheses, and Seq flattens each level into values, operators,
    /// keywords and commas, resolving names and calls through Call and ITranslateContext. Rewrite
    /// then folds CASE blocks, reads the select lists into Items and turns + between values into
    /// tsql_add, and Render joins the result. Translate first records the T.c names of nodes()
    /// aliases so that a later .value on them reads the current node.
    /// </summary>
    public interface ITranslateContext
    {
        /// <summary>SQLite text for a variable: a bound parameter, or the table of a table variable.</summary>
        string Var(string name);
        string SysVar(string name);
        string CurrentDb { get; }
        string Login { get; }
        long? ObjectId(string name);
        long? TypeId(string name);
        bool IsUdf(string name);
        string ErrorInfo(string fn);
    }

    public sealed class SelItem { public string Alias; public bool Star, ColumnRef; public string TypeHint; }

    public sealed class Translator
    {
        sealed class Node { public Tok T; public List<Node> Kids; }
        sealed class O
        {
            public string S; public char Kind; // v = value/term element, o = arithmetic operator, k = keyword/other, c = comma
            public string Upper; public string TypeHint; public bool ColumnRef; public string Name; public bool Star; public bool IsVar;
        }

        static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SELECT","FROM","WHERE","AND","OR","NOT","AS","ON","JOIN","INNER","LEFT","RIGHT","OUTER","FULL","CROSS","WHEN","THEN","ELSE",
            "END","CASE","IS","LIKE","IN","BETWEEN","EXISTS","ORDER","BY","GROUP","HAVING","UNION","ALL","DISTINCT","TOP","ASC","DESC",
            "SET","VALUES","INTO","INSERT","UPDATE","DELETE","ESCAPE","COLLATE","OVER","PARTITION","EXCEPT","INTERSECT","PERCENT","WITH",
            "DEFAULT","ANY","SOME","APPLY","LIMIT","CREATE","TABLE","VIEW","PRIMARY","KEY","REFERENCES","CHECK","UNIQUE",
            "FOREIGN","CONSTRAINT","IDENTITY","CURRENT" };

        readonly ITranslateContext ctx;
        public List<SelItem> Items;      // select list of the first top-level SELECT
        readonly HashSet<string> nodeCols = new HashSet<string>(StringComparer.OrdinalIgnoreCase); // the T.c of x.nodes('path') AS T(c)
        public Translator(ITranslateContext c) { ctx = c; }

        public string Translate(List<Tok> toks)
        {
            var pre = PrePass(toks);
            for (int k = 0; k + 1 < pre.Count; k++)
                if (pre[k].Is("NODES") && pre[k + 1].K == TK.LP)
                {
                    int c = TokUtil.Close(pre, k + 1);
                    if (c + 4 < pre.Count && pre[c + 1].Is("AS")) nodeCols.Add(pre[c + 2].S + "." + pre[c + 4].S);
                }
            int idx = 0;
            var tree = Build(pre, ref idx, false);
            var outList = Seq(tree, true);
            return Render(outList);
        }

        /// <summary>Translates a standalone expression.</summary>
        public string Expr(List<Tok> toks) { return Translate(toks); }

        static List<Tok> PrePass(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                var k = t[i];
                if (k.IsOp("::")) continue;
                if (k.IsOp("!<")) { r.Add(new Tok(TK.Op, ">=", k.Line)); continue; }
                if (k.IsOp("!>")) { r.Add(new Tok(TK.Op, "<=", k.Line)); continue; }
                // table hints: WITH (NOLOCK, ...) or (NOLOCK) after a table name
                if (k.K == TK.LP && i + 1 < t.Count && IsHint(t[i + 1]) && (r.Count > 0 && (r[r.Count - 1].IsName || r[r.Count - 1].Is("WITH"))))
                {
                    // Table hints such as NOLOCK or INDEX are dropped here and have no effect,
                    // while SQL Server applies the locking or index choice they name.
                    int c = TokUtil.Close(t, i);
                    if (r[r.Count - 1].Is("WITH")) r.RemoveAt(r.Count - 1);
                    i = c; continue;
                }
                // Every COLLATE clause becomes COLLATE NOCASE, and the named collation is skipped.
                // A case-sensitive collation that SQL Server would honour therefore compares ASCII
                // letters case-insensitively here.
                if (k.Is("COLLATE") && i + 1 < t.Count) { r.Add(new Tok(TK.Ident, "COLLATE", k.Line)); r.Add(new Tok(TK.Ident, "NOCASE", k.Line)); i++; continue; }
                r.Add(k);
            }
            return r;
        }
        static bool IsHint(Tok k)
        {
            if (k.K != TK.Ident) return false;
            switch (k.U) { case "NOLOCK": case "ROWLOCK": case "UPDLOCK": case "HOLDLOCK": case "READPAST": case "TABLOCK": case "TABLOCKX": case "XLOCK": case "PAGLOCK": case "NOWAIT": case "READUNCOMMITTED": case "READCOMMITTED": case "SERIALIZABLE": case "REPEATABLEREAD": case "INDEX": case "FORCESEEK": return true; }
            return false;
        }

        static List<Node> Build(List<Tok> t, ref int i, bool inner)
        {
            var r = new List<Node>();
            while (i < t.Count)
            {
                var k = t[i];
                if (k.K == TK.LP) { i++; var kids = Build(t, ref i, true); r.Add(new Node { T = k, Kids = kids }); continue; }
                if (k.K == TK.RP) { if (inner) { i++; return r; } throw new SqlError(102, 15, "Incorrect syntax near ')'."); }
                r.Add(new Node { T = k }); i++;
            }
            if (inner) throw new SqlError(102, 15, "Incorrect syntax: missing ')'.");
            return r;
        }

        static string Q(string name) { return "`" + name.Replace("`", "``") + "`"; }
        static string Lit(string s) { return s == null ? "NULL" : "'" + s.Replace("'", "''") + "'"; }

        List<O> Seq(List<Node> nodes, bool top)
        {
            var o = new List<O>();
            for (int i = 0; i < nodes.Count; i++)
            {
                var n = nodes[i];
                if (n.Kids != null) { o.Add(new O { S = "(" + Render(Seq(n.Kids, false)) + ")", Kind = 'v' }); continue; }
                var t = n.T;
                switch (t.K)
                {
                    case TK.Str: o.Add(new O { S = Lit(t.S), Kind = 'v' }); continue;
                    case TK.Num: o.Add(new O { S = t.S, Kind = 'v' }); continue;
                    case TK.Bin: o.Add(new O { S = "X'" + (t.S.Length % 2 == 1 ? "0" : "") + t.S + "'", Kind = 'v' }); continue;
                    case TK.Comma: o.Add(new O { S = ",", Kind = 'c' }); continue;
                    case TK.Semi: o.Add(new O { S = ";", Kind = 'k' }); continue;
                    case TK.Op:
                        o.Add(new O { S = t.S, Kind = (t.S == "+" || t.S == "-" || t.S == "*" || t.S == "/" || t.S == "%") ? 'o' : 'k' }); continue;
                    case TK.Var:
                        if (t.S.StartsWith("@@")) o.Add(new O { S = ctx.SysVar(t.S.Substring(2).ToUpperInvariant()), Kind = 'v' });
                        else o.Add(new O { S = ctx.Var(t.S), Kind = 'v', IsVar = true, Name = t.S });
                        continue;
                    case TK.Dot:
                        o.Add(new O { S = ".", Kind = 'k' }); continue;
                }
                // names, keywords, function calls
                if (t.K == TK.Ident && Reserved.Contains(t.S) && !(i + 1 < nodes.Count && nodes[i + 1].T != null && nodes[i + 1].T.K == TK.Dot))
                {
                    string u = t.U;
                    if (u == "CURRENT_TIMESTAMP") { o.Add(new O { S = "tsql_getdate()", Kind = 'v', TypeHint = "datetime" }); continue; }
                    o.Add(new O { S = u, Kind = 'k', Upper = u });
                    continue;
                }
                if (t.K == TK.Ident && (t.U == "NULL")) { o.Add(new O { S = "NULL", Kind = 'v' }); continue; }
                // USER, CURRENT_USER and SESSION_USER always give 'dbo' here, while SQL Server
                // gives the name of the current database user. SYSTEM_USER gives the context's
                // login.
                if (t.K == TK.Ident && (t.U == "CURRENT_USER" || t.U == "SYSTEM_USER" || t.U == "SESSION_USER" || t.U == "USER") && !(i + 1 < nodes.Count && nodes[i + 1].Kids != null))
                { o.Add(new O { S = Lit(t.U == "SYSTEM_USER" ? ctx.Login : "dbo"), Kind = 'v' }); continue; }
                if (t.K == TK.Ident && t.U == "CURRENT_TIMESTAMP") { o.Add(new O { S = "tsql_getdate()", Kind = 'v', TypeHint = "datetime" }); continue; }
                // multi-part name
                var parts = new List<Tok>(); int j = i;
                bool star = false;
                parts.Add(t); j++;
                while (j < nodes.Count && nodes[j].T != null && nodes[j].T.K == TK.Dot)
                {
                    j++;
                    if (j < nodes.Count && nodes[j].T != null && nodes[j].T.IsName) { parts.Add(nodes[j].T); j++; }
                    else if (j < nodes.Count && nodes[j].T != null && nodes[j].T.IsOp("*")) { star = true; j++; break; }
                    else if (j < nodes.Count && nodes[j].T != null && nodes[j].T.K == TK.Dot) parts.Add(null);
                    else break;
                }
                if (parts.Count == 0) { o.Add(new O { S = t.S, Kind = 'k' }); continue; }
                int nameStart = i;
                i = j - 1;
                var names = parts.Select(p => p == null ? "" : p.S).ToList();
                if (star)
                {
                    o.Add(new O { S = string.Join(".", ResolveName(names, false).Select(Q)) + ".*", Kind = 'v', Star = true }); continue;
                }
                int before = nameStart - 1;
                bool tablePos = before >= 0 && nodes[before].T != null && (nodes[before].T.Is("INTO") || nodes[before].T.Is("TABLE") || nodes[before].T.Is("UPDATE") || nodes[before].T.Is("REFERENCES"));
                bool call = !tablePos && i + 1 < nodes.Count && nodes[i + 1].Kids != null && parts.Last() != null && parts.Last().K == TK.Ident && !parts.Last().S.StartsWith("#");
                if (call)
                {
                    var args = nodes[i + 1].Kids; i++;
                    o.Add(Call(names, args));
                    // CROSS APPLY x.nodes('path') AS T(c): a join over the matched nodes, one row each
                    if (names.Count >= 2 && names.Last().ToUpperInvariant() == "NODES")
                    {
                        o[o.Count - 2] = new O { S = "JOIN", Kind = 'k', Upper = "JOIN" };
                        o.Add(new O { S = "AS " + Q(nodes[i + 2].T.S), Kind = 'k' }); i += 3;
                    }
                    continue;
                }
                var res = ResolveName(names, false);
                var ob = new O { S = string.Join(".", res.Select(Q)), Kind = 'v', ColumnRef = true, Name = res.Last() };
                o.Add(ob);
            }
            Rewrite(o, top);
            return o;
        }

        List<string> ResolveName(List<string> p, bool _)
        {
            p = p.Where((x, k) => true).ToList();
            if (p.Count == 1)
            {
                string l = p[0].ToLowerInvariant();
                if (l == "sysobjects" || l == "syscolumns" || l == "systypes" || l == "sysfiles" || l == "sysusers" || l == "sysdatabases" || l == "sysindexes") return new List<string> { l };
                return p;
            }
            string first = p[0].ToLowerInvariant();
            if (p.Count >= 4) return Session.Current != null && Session.Current.UseLinkedServer(p[0], p[p.Count - 1]) ? new List<string> { p[0], p[p.Count - 1] } : new List<string> { p[p.Count - 1] };
            if (p.Count == 3)
            {
                string mid = p[1].ToLowerInvariant(), last = p[2];
                if (first == "tempdb")
                {
                    if (last.StartsWith("#")) return new List<string> { last };
                    if (last.ToLowerInvariant() == "sysobjects" || (mid == "sys" && last.ToLowerInvariant() == "objects")) return new List<string> { "tempdb.sysobjects" };
                    if (mid == "sys" && (last.ToLowerInvariant() == "columns")) return new List<string> { "tempdb.syscolumns" };
                }
                if (mid == "sys") return new List<string> { "sys." + last.ToLowerInvariant() };
                if (mid.ToUpperInvariant() == "INFORMATION_SCHEMA") return new List<string> { "INFORMATION_SCHEMA." + last.ToUpperInvariant() };
                // The database part is dropped, so db.dbo.obj and db..obj both name obj in the one
                // SQLite database. SQL Server would read the object from the named database.
                if (mid == "dbo" || mid == "") return new List<string> { last };
                if (first == "dbo") return new List<string> { p[1], p[2] };
                return new List<string> { p[1], p[2] };
            }
            // two parts
            if (first == "dbo" || first == "") return new List<string> { p[1] };
            if (first == "sys") return new List<string> { "sys." + p[1].ToLowerInvariant() };
            if (first == "information_schema") return new List<string> { "INFORMATION_SCHEMA." + p[1].ToUpperInvariant() };
            return p;
        }

        static List<List<Node>> SplitArgs(List<Node> args)
        {
            var r = new List<List<Node>>(); var cur = new List<Node>();
            foreach (var a in args)
            {
                if (a.T != null && a.T.K == TK.Comma) { r.Add(cur); cur = new List<Node>(); continue; }
                cur.Add(a);
            }
            if (cur.Count > 0 || r.Count > 0) r.Add(cur);
            return r;
        }
        string ArgText(List<Node> a) { return Render(Seq(a, false)); }
        static string NodeText(List<Node> a)
        {
            var sb = new StringBuilder();
            foreach (var n in a)
            {
                if (sb.Length > 0) sb.Append(' ');
                if (n.Kids != null) sb.Append("(").Append(NodeText(n.Kids)).Append(")");
                else sb.Append(n.T.K == TK.QIdent ? n.T.S : n.T.S);
            }
            return sb.ToString();
        }
        static string LitArg(List<Node> a)
        {
            if (a.Count == 1 && a[0].T != null && a[0].T.K == TK.Str) return a[0].T.S;
            return null;
        }

        O Call(List<string> names, List<Node> argNodes)
        {
            string fn = names.Last();
            string u = fn.ToUpperInvariant();
            var args = SplitArgs(argNodes);
            Func<string, O> V = s => new O { S = s, Kind = 'v' };
            // xml data type methods: column.value('path','type')
            if (names.Count >= 2 && (u == "VALUE" || u == "EXIST" || u == "QUERY" || u == "NODES"))
            {
                var target = ResolveName(names.Take(names.Count - 1).ToList(), false);
                string col = string.Join(".", target.Select(Q));
                if (u == "VALUE" && nodeCols.Contains(string.Join(".", target)))
                    return new O { S = "tsql_xml_node_value(" + Q(target[0]) + ".value," + ArgText(args[0]) + "," + ArgText(args[1]) + ")", Kind = 'v', TypeHint = LitArg(args[1]) };
                if (u == "VALUE") return new O { S = "tsql_xml_value(" + col + "," + ArgText(args[0]) + "," + ArgText(args[1]) + ")", Kind = 'v', TypeHint = LitArg(args[1]) };
                if (u == "EXIST") return V("tsql_xml_exist(" + col + "," + ArgText(args[0]) + ")");
                if (u == "QUERY") return new O { S = "tsql_xml_query(" + col + "," + ArgText(args[0]) + ")", Kind = 'v', TypeHint = "xml" };
                // sql:variable("@v") in the path stands for the variable's value as an XPath string
                var parts = System.Text.RegularExpressions.Regex.Split(LitArg(args[0]), @"sql:variable\(""(@\w+)""\)");
                return V("json_each(tsql_xml_nodes(" + col + "," + string.Join(" || ", parts.Select((p, k) => k % 2 == 0 ? Lit(p) : "'\"' || " + ctx.Var(p) + " || '\"'")) + "))");
            }
            if (names.Count >= 2 && !(names.Count == 2 && names[0].ToLowerInvariant() == "sys"))
            {
                // schema-qualified: a user-defined scalar function
                return V("tsql_udf(" + Lit(fn) + (args.Count > 0 && args[0].Count > 0 ? "," + string.Join(",", args.Select(ArgText)) : "") + ")");
            }
            string all = args.Count == 1 && args[0].Count == 0 ? "" : string.Join(",", args.Select(ArgText));
            switch (u)
            {
                case "CAST":
                    {
                        int asIdx = argNodes.FindLastIndex(n => n.T != null && n.T.Is("AS"));
                        if (asIdx < 0) throw new SqlError(102, 15, "Incorrect syntax near 'CAST'.");
                        string type = NodeText(argNodes.Skip(asIdx + 1).ToList()).Replace(" ", "");
                        return new O { S = "tsql_convert(" + Lit(type) + "," + ArgText(argNodes.Take(asIdx).ToList()) + ")", Kind = 'v', TypeHint = type };
                    }
                case "CONVERT": case "TRY_CONVERT":
                    {
                        string type = NodeText(args[0]).Replace(" ", "");
                        return new O { S = "tsql_convert(" + Lit(type) + "," + ArgText(args[1]) + (args.Count > 2 ? "," + ArgText(args[2]) : "") + ")", Kind = 'v', TypeHint = type };
                    }
                case "ISNULL": return V("ifnull(" + all + ")");
                case "LEN": return V("tsql_len(" + all + ")");
                case "DATALENGTH": return V("tsql_datalength(" + all + ")");
                case "SUBSTRING": return V("substr(" + all + ")");
                case "CHARINDEX": return V("tsql_charindex(" + all + ")");
                case "PATINDEX": return V("tsql_patindex(" + all + ")");
                case "LEFT": return V("tsql_left(" + all + ")");
                case "RIGHT": return V("tsql_right(" + all + ")");
                // GETUTCDATE and SYSUTCDATETIME give the same tsql_getdate() as GETDATE here,
                // whereas SQL Server returns the current UTC time for them.
                case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "SYSUTCDATETIME": return new O { S = "tsql_getdate()", Kind = 'v', TypeHint = "datetime" };
                case "NEWID": return new O { S = "tsql_newid()", Kind = 'v', TypeHint = "uniqueidentifier" };
                case "DATEADD": return new O { S = "tsql_dateadd(" + Lit(NodeText(args[0])) + "," + ArgText(args[1]) + "," + ArgText(args[2]) + ")", Kind = 'v', TypeHint = "datetime" };
                case "DATEDIFF": return V("tsql_datediff(" + Lit(NodeText(args[0])) + "," + ArgText(args[1]) + "," + ArgText(args[2]) + ")");
                case "DATEPART": return V("tsql_datepart(" + Lit(NodeText(args[0])) + "," + ArgText(args[1]) + ")");
                // DATENAME gives the same value as DATEPART, cast to text, so DATENAME(month, d)
                // yields a month number here where SQL Server yields the month's name.
                case "DATENAME": return V("CAST(tsql_datepart(" + Lit(NodeText(args[0])) + "," + ArgText(args[1]) + ") AS TEXT)");
                case "YEAR": case "MONTH": case "DAY": return V("tsql_datepart(" + Lit(u) + "," + all + ")");
                case "CEILING": return V("tsql_ceiling(" + all + ")");
                case "FLOOR": return V("tsql_floor(" + all + ")");
                case "POWER": return V("tsql_power(" + all + ")");
                case "SQRT": return V("tsql_sqrt(" + all + ")");
                case "LOG": return V("tsql_log(" + all + ")");
                case "SPACE": return V("tsql_replicate(' '," + all + ")");
                case "REPLICATE": return V("tsql_replicate(" + all + ")");
                case "REVERSE": return V("tsql_reverse(" + all + ")");
                case "STR": return V("tsql_str(" + all + ")");
                case "STUFF": return V("tsql_stuff(" + all + ")");
                case "ISNUMERIC": return V("tsql_isnumeric(" + all + ")");
                case "ISDATE": return V("tsql_isdate(" + all + ")");
                case "QUOTENAME": return V("tsql_quotename(" + all + ")");
                case "CHAR": case "NCHAR": return V("char(" + all + ")");
                case "ASCII": case "UNICODE": return V("unicode(" + all + ")");
                case "COUNT_BIG": return V("count(" + (all == "" ? "*" : all) + ")");
                case "COUNT": return V("count(" + (argNodes.Count == 1 && argNodes[0].T != null && argNodes[0].T.IsOp("*") ? "*" : all) + ")");
                case "IIF": return V("iif(" + all + ")");
                case "NULLIF": case "COALESCE": case "ABS": case "ROUND": case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "REPLACE": case "SIGN":
                case "MIN": case "MAX": case "SUM": case "AVG": case "ROW_NUMBER": case "RANK": case "DENSE_RANK": case "TRIM":
                    return V(u + "(" + all + ")");
                // DB_NAME ignores any argument and always gives the current database name. SQL
                // Server returns the name of the database whose id is passed.
                case "DB_NAME": return V(Lit(ctx.CurrentDb));
                // DB_ID is a fixed 5 for any database, named or current, unlike SQL Server, which
                // returns that database's own id.
                case "DB_ID": return V("5");
                // SCHEMA_NAME and SCHEMA_ID ignore their argument and give fixed 'dbo' and 1. SQL
                // Server looks up the schema that is passed.
                case "SCHEMA_NAME": return V("'dbo'");
                case "SCHEMA_ID": return V("1");
                // USER_NAME is fixed at 'dbo', USER_ID at 1, and SUSER_SNAME and SUSER_NAME give
                // the context's login, all ignoring any argument. SQL Server looks up the given id
                // or name.
                case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "USER_ID": return V(u == "USER_ID" ? "1" : Lit(u == "USER_NAME" ? "dbo" : ctx.Login));
                // HOST_NAME and APP_NAME are empty strings here, while SQL Server gives the
                // workstation and application names that the session's client supplied.
                case "HOST_NAME": case "APP_NAME": return V("''");
                case "SERVERPROPERTY": return V(Lit(Server.Property(LitArg(args[0]) ?? "")));
                case "SCOPE_IDENTITY": return V(ctx.SysVar("SCOPE_IDENTITY"));
                case "IDENT_CURRENT": return V("(SELECT seq FROM sqlite_sequence WHERE name = " + ArgText(args[0]) + " COLLATE NOCASE)");
                case "OBJECT_ID":
                    {
                        string l = LitArg(args[0]);
                        if (l != null) { var id = ctx.ObjectId(l); return V(id == null ? "NULL" : id.ToString()); }
                        return V("tsql_object_id(" + ArgText(args[0]) + ")");
                    }
                case "TYPE_ID":
                    {
                        string l = LitArg(args[0]); var id = l == null ? null : ctx.TypeId(l);
                        return V(id == null ? "NULL" : id.ToString());
                    }
                case "OBJECT_NAME": return V("(SELECT \"__oname\" FROM \"__objnames\" WHERE \"__oid\" = (" + ArgText(args[0]) + "))");
                case "OBJECT_DEFINITION": return V("(SELECT \"__odef\" FROM \"__objnames\" WHERE \"__oid\" = (" + ArgText(args[0]) + "))");
                case "OBJECTPROPERTY": return V("tsql_objectproperty(" + all + ")");
                case "COL_LENGTH": return V("tsql_col_length(" + all + ")");
                case "ERROR_MESSAGE": case "ERROR_NUMBER": case "ERROR_SEVERITY": case "ERROR_STATE": case "ERROR_LINE": case "ERROR_PROCEDURE":
                    return V(ctx.ErrorInfo(u));
                case "FN_LISTEXTENDEDPROPERTY":
                    {
                        var a = args.Select(x => x.Count == 1 && x[0].T != null && (x[0].T.Is("DEFAULT") || x[0].T.Is("NULL")) ? null : x).ToList();
                        var conds = new List<string>();
                        string[] cols = { "name", "level0type", "level0name", "level1type", "level1name", "level2type", "level2name" };
                        for (int k = 0; k < a.Count && k < 7; k++)
                            if (a[k] != null) conds.Add(k % 2 == 1 ? "upper(" + cols[k] + ") = tsql_lvl(" + ArgText(a[k]) + ")" : cols[k] + " = " + ArgText(a[k]) + " COLLATE NOCASE");
                        for (int k = a.Count; k < 7; k++) { }
                        // the level that is not given lists objects of that level: a given level-1 name with no level-2 type means the object itself
                        if (a.Count >= 6 && a[5] == null) conds.Add("ifnull(level2type,'') = ''");
                        if (a.Count >= 4 && a[3] == null) conds.Add("ifnull(level1type,'') = ''");
                        return V("(SELECT objtype, objname, name, value FROM \"__xprops\"" + (conds.Count > 0 ? " WHERE " + string.Join(" AND ", conds) : "") + ")");
                    }
                // FN_MY_PERMISSIONS ignores its securable and class arguments and always returns
                // the same two database permissions. SQL Server lists the caller's effective
                // permissions on the given securable.
                case "FN_MY_PERMISSIONS":
                    return V("(SELECT 'database' AS entity_name, '' AS subentity_name, 'CREATE DATABASE' AS permission_name UNION ALL SELECT 'database', '', 'CONTROL')");
            }
            if (ctx.IsUdf(fn))
                return V("tsql_udf(" + Lit(fn) + (all.Length > 0 ? "," + all : "") + ")");
            return V(fn + "(" + all + ")");
        }

        // ---- structural rewrites on one level ----
        void Rewrite(List<O> o, bool top)
        {
            CollapseCase(o);
            SelectLists(o, top);
            Plus(o);
        }

        void CollapseCase(List<O> o)
        {
            for (int i = o.Count - 1; i >= 0; i--)
            {
                if (o[i].Kind != 'k' || o[i].Upper != "CASE") continue;
                int d = 0, j = i;
                for (; j < o.Count; j++)
                {
                    if (o[j].Kind == 'k' && o[j].Upper == "CASE") d++;
                    else if (o[j].Kind == 'k' && o[j].Upper == "END") { d--; if (d == 0) break; }
                }
                if (j >= o.Count) throw new SqlError(102, 15, "Incorrect syntax near 'CASE'.");
                var inner = o.GetRange(i + 1, j - i - 1);
                Plus(inner);
                var s = "CASE " + Render(inner) + " END";
                o.RemoveRange(i, j - i + 1);
                o.Insert(i, new O { S = s, Kind = 'v' });
            }
        }

        static readonly HashSet<string> ListEnd = new HashSet<string> { "FROM", "INTO", "WHERE", "GROUP", "ORDER", "UNION", "HAVING", "EXCEPT", "INTERSECT", ";" };

        void SelectLists(List<O> o, bool top)
        {
            bool first = true;
            for (int i = 0; i < o.Count; i++)
            {
                if (!(o[i].Kind == 'k' && o[i].Upper == "SELECT")) continue;
                int k = i + 1;
                if (k < o.Count && o[k].Kind == 'k' && (o[k].Upper == "DISTINCT" || o[k].Upper == "ALL")) k++;
                string limit = null;
                if (k < o.Count && o[k].Kind == 'k' && o[k].Upper == "TOP")
                {
                    limit = o[k + 1].S; int cnt = 2;
                    // TOP n PERCENT becomes LIMIT n, a count of n rows rather than n percent of
                    // the rows as in SQL Server. WITH TIES is dropped, so rows tied with the last
                    // one are not added.
                    if (k + 2 < o.Count && o[k + 2].Upper == "PERCENT") cnt++;
                    if (k + cnt + 1 < o.Count && o[k + cnt].Upper == "WITH" && o[k + cnt + 1].S.ToUpperInvariant() == "`TIES`") cnt += 2;
                    o.RemoveRange(k, cnt);
                }
                // items
                var items = new List<SelItem>();
                int st = k;
                for (int m = k; m <= o.Count; m++)
                {
                    bool end = m == o.Count || (o[m].Kind == 'k' && ListEnd.Contains(o[m].Upper ?? o[m].S));
                    if (end || o[m].Kind == 'c')
                    {
                        // alias = expr
                        if (m - st >= 3 && o[st].Kind == 'v' && o[st].ColumnRef && !o[st].S.Contains(".") && o[st + 1].S == "=")
                        {
                            var alias = o[st];
                            o.RemoveRange(st, 2); m -= 2;
                            o.Insert(m, new O { S = "AS", Kind = 'k', Upper = "AS" });
                            o.Insert(m + 1, new O { S = alias.S, Kind = 'v' });
                            m += 2;
                            items.Add(new SelItem { Alias = alias.Name });
                            o[st].Name = null;
                        }
                        else items.Add(Describe(o, st, m));
                        if (end) break;
                        st = m + 1;
                    }
                }
                if (first && top) Items = items;
                first = false;
                if (limit != null)
                {
                    int endIdx = o.Count;
                    o.Insert(endIdx, new O { S = "LIMIT " + limit, Kind = 'k', Upper = "LIMIT" });
                }
            }
        }

        static SelItem Describe(List<O> o, int st, int en)
        {
            int n = en - st;
            if (n <= 0) return new SelItem();
            if (n == 1 && o[st].Star) return new SelItem { Star = true };
            if (n == 1 && o[st].Kind == 'o' && o[st].S == "*") return new SelItem { Star = true };
            if (n == 1 && o[st].ColumnRef) return new SelItem { ColumnRef = true, Alias = o[st].Name };
            if (n == 1) return new SelItem { TypeHint = o[st].TypeHint };
            // alias forms: expr AS name / expr name / expr 'name'
            var last = o[en - 1];
            bool hasAs = o[en - 2].Kind == 'k' && o[en - 2].Upper == "AS";
            if (hasAs || (last.Kind == 'v' && (last.ColumnRef || last.S.StartsWith("'")) && !last.S.Contains(".") && o[en - 2].Kind != 'o' && o[en - 2].Kind != 'k'))
            {
                string alias = last.ColumnRef ? last.Name : last.S.Trim('\'');
                if (last.S.StartsWith("'")) { last.S = Q(alias); }
                int exprLen = hasAs ? n - 2 : n - 1;
                return new SelItem { Alias = alias, TypeHint = exprLen == 1 ? o[st].TypeHint : null, ColumnRef = exprLen == 1 && o[st].ColumnRef };
            }
            return new SelItem();
        }

        static void Plus(List<O> o)
        {
            int i = 0;
            while (i < o.Count)
            {
                if (o[i].Kind != 'v' && o[i].Kind != 'o') { i++; continue; }
                int st = i;
                while (i < o.Count && (o[i].Kind == 'v' || o[i].Kind == 'o') && !(i > st && o[i].Kind == 'v' && o[i - 1].Kind == 'v')) i++;
                int en = i;
                bool hasPlus = false;
                for (int k = st + 1; k < en; k++) if (o[k].S == "+" && o[k - 1].Kind == 'v') hasPlus = true;
                if (!hasPlus) continue;
                // split into terms at binary + and -
                var terms = new List<string>(); var ops = new List<string>(); var cur = new List<O>();
                for (int k = st; k < en; k++)
                {
                    if (o[k].Kind == 'o' && (o[k].S == "+" || o[k].S == "-") && cur.Count > 0 && cur[cur.Count - 1].Kind == 'v')
                    { terms.Add(Render(cur)); ops.Add(o[k].S); cur = new List<O>(); }
                    else cur.Add(o[k]);
                }
                terms.Add(Render(cur));
                string expr = terms[0];
                for (int k = 0; k < ops.Count; k++)
                    expr = ops[k] == "+" ? "tsql_add(" + expr + ", " + terms[k + 1] + ")" : "(" + expr + " - " + terms[k + 1] + ")";
                o.RemoveRange(st, en - st);
                o.Insert(st, new O { S = expr, Kind = 'v' });
                i = st + 1;
            }
        }

        static string Render(List<O> o)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < o.Count; i++)
            {
                if (i > 0 && o[i].S != "." && o[i - 1].S != "." && o[i].Kind != 'c') sb.Append(' ');
                sb.Append(o[i].S);
            }
            return sb.ToString();
        }
    }
}
