// Stand-in for SQL Server used for tests and the example: T-SQL tokenizer, statement parser and the
// translation of T-SQL expressions and queries into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public enum TK { Ident, QIdent, Str, Num, Var, Op, LP, RP, Comma, Semi, Dot, Bin }

    public sealed class Tok
    {
        public TK K; public string S; public int Line; public int Pos = -1;
        public Tok(TK k, string s, int line = 0) { K = k; S = s; Line = line; }
        public string U { get { return K == TK.Ident ? S.ToUpperInvariant() : null; } }
        public bool Is(string kw) { return K == TK.Ident && string.Equals(S, kw, StringComparison.OrdinalIgnoreCase); }
        public bool IsOp(string op) { return K == TK.Op && S == op; }
        public bool IsName { get { return K == TK.Ident || K == TK.QIdent; } }
        public override string ToString() { return S; }
    }

    public static class Lexer
    {
        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>(); int i = 0, line = 1, n = s.Length, lastStart = 0;
            while (i < n)
            {
                if (r.Count > 0 && r[r.Count - 1].Pos < 0) r[r.Count - 1].Pos = lastStart;
                lastStart = i;
                char c = s[i];
                if (c == '\n') { line++; i++; continue; }
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                        else { if (s[i] == '\n') line++; i++; }
                    }
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    // The N prefix is skipped here, so a string token keeps no mark of whether it
                    // was written as N'...' or '...'; SQL Server types the first as nvarchar and
                    // the second as varchar.
                    if (c != '\'') i++;
                    i++; var sb = new StringBuilder();
                    while (i < n)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        if (s[i] == '\n') line++;
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok(TK.Str, sb.ToString(), line)); continue;
                }
                // Double-quoted text always lexes as an identifier in this stub, whatever the
                // QUOTED_IDENTIFIER setting; SQL Server reads "..." as a string literal when
                // QUOTED_IDENTIFIER is OFF.
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"'; i++; var sb = new StringBuilder();
                    while (i < n)
                    {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok(TK.QIdent, sb.ToString(), line)); continue;
                }
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    int st = i; i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    r.Add(new Tok(TK.Bin, s.Substring(st + 2, i - st - 2), line)); continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    r.Add(new Tok(TK.Num, s.Substring(st, i - st), line)); continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#' || c == '@' || c == '$')
                {
                    int st = i; i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    string w = s.Substring(st, i - st);
                    r.Add(new Tok(c == '@' ? TK.Var : TK.Ident, w, line)); continue;
                }
                switch (c)
                {
                    case '(': r.Add(new Tok(TK.LP, "(", line)); i++; continue;
                    case ')': r.Add(new Tok(TK.RP, ")", line)); i++; continue;
                    case ',': r.Add(new Tok(TK.Comma, ",", line)); i++; continue;
                    case ';': r.Add(new Tok(TK.Semi, ";", line)); i++; continue;
                    case '.': r.Add(new Tok(TK.Dot, ".", line)); i++; continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "+=" || two == "-=" || two == "*=" || two == "/=" || two == "::" || two == "%=" || two == "|=" || two == "&=")
                { r.Add(new Tok(TK.Op, two, line)); i += 2; continue; }
                r.Add(new Tok(TK.Op, c.ToString(), line)); i++;
            }
            if (r.Count > 0 && r[r.Count - 1].Pos < 0) r[r.Count - 1].Pos = lastStart;
            return r;
        }

        /// <summary>Splits a script on lines holding only GO.</summary>
        public static List<string> SplitGo(string script)
        {
            var res = new List<string>(); var sb = new StringBuilder();
            foreach (var raw in script.Replace("\r\n", "\n").Split('\n'))
            {
                string t = raw.Trim();
                // A separator line of the form "GO n" ends the batch once and ignores the count;
                // sqlcmd and SSMS run the preceding batch n times.
                if (t.Equals("GO", StringComparison.OrdinalIgnoreCase) || (t.StartsWith("GO ", StringComparison.OrdinalIgnoreCase) && t.Substring(3).Trim().All(char.IsDigit)))
                { res.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(raw).Append('\n');
            }
            if (sb.ToString().Trim().Length > 0) res.Add(sb.ToString());
            return res;
        }
    }

    // ---------------- statements ----------------
    public abstract class Stmt { public int Line; }
    public sealed class BlockStmt : Stmt { public List<Stmt> Body = new List<Stmt>(); }
    public sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
    public sealed class WhileStmt : Stmt { public List<Tok> Cond; public Stmt Body; }
    public sealed class TryStmt : Stmt { public BlockStmt Try = new BlockStmt(), Catch = new BlockStmt(); }
    public sealed class SimpleStmt : Stmt
    {
        public List<Tok> T;
        public string Kw { get { return T.Count > 0 ? (T[0].U ?? "") : ""; } }
        public string Kw2 { get { return T.Count > 1 ? (T[1].U ?? "") : ""; } }
    }

    public sealed class Parser
    {
        static readonly HashSet<string> StmtKw = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SELECT","INSERT","UPDATE","DELETE","DECLARE","SET","IF","ELSE","BEGIN","END","WHILE","RETURN","EXEC","EXECUTE",
            "PRINT","RAISERROR","THROW","CREATE","ALTER","DROP","USE","TRUNCATE","COMMIT","ROLLBACK","BREAK","CONTINUE","GOTO",
            "GRANT","DENY","REVOKE","MERGE","DBCC","CHECKPOINT","WAITFOR" };
        readonly List<Tok> t; int i;
        public Parser(List<Tok> toks) { t = toks; }

        public static List<Stmt> ParseBatch(string sql)
        {
            var p = new Parser(Lexer.Lex(sql));
            var list = new List<Stmt>();
            while (p.i < p.t.Count)
            {
                var s = p.ParseOne();
                if (s != null) list.Add(s);
                else if (p.i < p.t.Count && (p.t[p.i].Is("END") || p.t[p.i].Is("ELSE")))
                    throw new SqlError(156, 15, "Incorrect syntax near the keyword '" + p.t[p.i].S + "'.");
            }
            return list;
        }

        public static List<Stmt> ParseTokens(List<Tok> toks)
        {
            var p = new Parser(toks); var list = new List<Stmt>();
            while (p.i < p.t.Count) { var s = p.ParseOne(); if (s != null) list.Add(s); else if (p.i < p.t.Count && (p.t[p.i].Is("END") || p.t[p.i].Is("ELSE"))) throw new SqlError(156, 15, "Incorrect syntax near the keyword '" + p.t[p.i].S + "'."); }
            return list;
        }

        bool At(int k, string kw) { return k < t.Count && t[k].Is(kw); }

        Stmt ParseOne()
        {
            if (i >= t.Count) return null;
            var tok = t[i];
            if (tok.K == TK.Semi) { i++; return null; }
            string u = tok.U ?? "";
            int line = tok.Line;
            if (u == "END" || u == "ELSE") return null;
            if (u == "BEGIN")
            {
                if (At(i + 1, "TRAN") || At(i + 1, "TRANSACTION") || At(i + 1, "DISTRIBUTED"))
                {
                    int st = i; i++;
                    if (At(i, "DISTRIBUTED")) i++;
                    i++;
                    if (i < t.Count && (t[i].K == TK.Var || (t[i].K == TK.Ident && !StmtKw.Contains(t[i].S)) || t[i].K == TK.QIdent)) i++;
                    return new SimpleStmt { T = t.GetRange(st, i - st), Line = line };
                }
                if (At(i + 1, "TRY"))
                {
                    i += 2; var ts = new TryStmt { Line = line };
                    while (i < t.Count && !(At(i, "END") && At(i + 1, "TRY"))) { var s = ParseOne(); if (s != null) ts.Try.Body.Add(s); else if (i < t.Count && t[i].K != TK.Semi && !At(i, "END")) throw Syntax(); }
                    i += 2;
                    while (i < t.Count && t[i].K == TK.Semi) i++;
                    if (!(At(i, "BEGIN") && At(i + 1, "CATCH"))) throw Syntax();
                    i += 2;
                    while (i < t.Count && !(At(i, "END") && At(i + 1, "CATCH"))) { var s = ParseOne(); if (s != null) ts.Catch.Body.Add(s); else if (i < t.Count && t[i].K != TK.Semi && !At(i, "END")) throw Syntax(); }
                    i += 2;
                    return ts;
                }
                i++;
                var b = new BlockStmt { Line = line };
                while (i < t.Count && !t[i].Is("END"))
                {
                    var s = ParseOne();
                    if (s != null) b.Body.Add(s);
                    else if (i < t.Count && t[i].Is("ELSE")) throw Syntax();
                }
                if (i >= t.Count) throw new SqlError(102, 15, "Incorrect syntax near 'BEGIN': missing END.");
                i++;
                return b;
            }
            if (u == "IF" || u == "WHILE")
            {
                i++;
                int st = i, depth = 0, caseDepth = 0;
                while (i < t.Count)
                {
                    if (t[i].K == TK.LP) depth++;
                    else if (t[i].K == TK.RP) depth--;
                    else if (depth == 0 && t[i].Is("CASE")) caseDepth++;
                    else if (depth == 0 && caseDepth > 0 && t[i].Is("END")) caseDepth--;
                    else if (depth == 0 && caseDepth == 0 && t[i].K == TK.Ident && StmtKw.Contains(t[i].S) && i > st && t[i - 1].K != TK.Dot) break;
                    i++;
                }
                var cond = t.GetRange(st, i - st);
                var body = ParseNonEmpty();
                if (u == "WHILE") return new WhileStmt { Cond = cond, Body = body, Line = line };
                var ifs = new IfStmt { Cond = cond, Then = body, Line = line };
                int save = i;
                while (i < t.Count && t[i].K == TK.Semi) i++;
                if (At(i, "ELSE")) { i++; ifs.Else = ParseNonEmpty(); }
                else i = save;
                return ifs;
            }
            if ((u == "CREATE" || u == "ALTER") && IsModule(i + 1))
            {
                var s = new SimpleStmt { T = t.GetRange(i, t.Count - i), Line = line };
                i = t.Count; return s;
            }
            return Generic();
        }

        bool IsModule(int k)
        {
            if (At(k, "OR") && At(k + 1, "ALTER")) k += 2;
            return At(k, "PROCEDURE") || At(k, "PROC") || At(k, "FUNCTION") || At(k, "TRIGGER");
        }

        Stmt ParseNonEmpty()
        {
            while (i < t.Count && t[i].K == TK.Semi) i++;
            var s = ParseOne();
            if (s == null) throw Syntax();
            return s;
        }

        SqlError Syntax()
        {
            string near = i < t.Count ? t[i].S : "end of batch";
            return new SqlError(102, 15, "Incorrect syntax near '" + near + "'.");
        }

        Stmt Generic()
        {
            int st = i; string first = t[i].U ?? "";
            int line = t[i].Line;
            bool isAlterTable = first == "ALTER" && At(i + 1, "TABLE");
            bool isGrant = first == "GRANT" || first == "DENY" || first == "REVOKE";
            bool seenSet = false, seenSelectOrValues = false, seenMain = false;
            int depth = 0, caseDepth = 0;
            i++;
            if (first == "RETURN" && i < t.Count && t[i].K == TK.Ident && StmtKw.Contains(t[i].S)) return new SimpleStmt { T = t.GetRange(st, 1), Line = line };
            while (i < t.Count)
            {
                var k = t[i];
                if (k.K == TK.LP) depth++;
                else if (k.K == TK.RP) { depth--; if (depth < 0) throw Syntax(); }
                else if (depth == 0 && k.K == TK.Semi) { i++; break; }
                else if (k.K == TK.Ident && depth == 0)
                {
                    string w = k.U;
                    bool afterDot = i > 0 && t[i - 1].K == TK.Dot;
                    if (w == "CASE") caseDepth++;
                    else if (w == "END" && caseDepth > 0) caseDepth--;
                    else if (caseDepth == 0 && !afterDot && StmtKw.Contains(w))
                    {
                        string prev = t[i - 1].U ?? "";
                        bool allowed = false;
                        if (isGrant) allowed = w != "END" && w != "ELSE" && !(i >= st + 3 && t[i - 2].Is("TO"));
                        else if (w == "SELECT" && (prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || prev == "AS" || prev == "FOR")) allowed = true;
                        else if ((w == "SELECT" || w == "EXEC" || w == "EXECUTE") && first == "INSERT" && !seenSelectOrValues) { allowed = true; seenSelectOrValues = true; }
                        else if (w == "SET" && first == "UPDATE" && !seenSet) { allowed = true; seenSet = true; }
                        else if ((w == "DELETE" || w == "UPDATE") && prev == "ON" && first != "SET") allowed = true;
                        else if (isAlterTable && (w == "ALTER" || w == "DROP") && (At(i + 1, "COLUMN") || At(i + 1, "CONSTRAINT") || t[i + 1].IsName)) allowed = true;
                        else if (first == "WITH" && !seenMain && (w == "SELECT" || w == "INSERT" || w == "UPDATE" || w == "DELETE")) { allowed = true; seenMain = w != "SELECT" || true; }
                        else if (first == "SET" && w == "SET") allowed = false;
                        if (!allowed) break;
                    }
                    if (w == "VALUES" && first == "INSERT") seenSelectOrValues = true;
                }
                i++;
            }
            int end = i;
            while (end > st && t[end - 1].K == TK.Semi) end--;
            return new SimpleStmt { T = t.GetRange(st, end - st), Line = line };
        }
    }

    // ---------------- token helpers ----------------
    public static class TokUtil
    {
        /// <summary>Index of the matching closing parenthesis of the LP at index i.</summary>
        public static int Close(List<Tok> t, int i)
        {
            int d = 0;
            for (int k = i; k < t.Count; k++)
            {
                if (t[k].K == TK.LP) d++;
                else if (t[k].K == TK.RP) { d--; if (d == 0) return k; }
            }
            throw new SqlError(102, 15, "Incorrect syntax: missing ')'.");
        }
        /// <summary>Splits on depth-0 commas.</summary>
        public static List<List<Tok>> SplitCommas(List<Tok> t)
        {
            var r = new List<List<Tok>>(); var cur = new List<Tok>(); int d = 0;
            foreach (var k in t)
            {
                if (k.K == TK.LP) d++; else if (k.K == TK.RP) d--;
                if (k.K == TK.Comma && d == 0) { r.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(k);
            }
            if (cur.Count > 0 || r.Count > 0) r.Add(cur);
            return r;
        }
        public static int IndexOfKw(List<Tok> t, string kw, int from = 0)
        {
            int d = 0;
            for (int k = from; k < t.Count; k++)
            {
                if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--;
                else if (d == 0 && t[k].Is(kw)) return k;
            }
            return -1;
        }
        /// <summary>Reads a possibly multi-part object name starting at i; returns the last part and advances i.</summary>
        public static string ReadName(List<Tok> t, ref int i, out string dbPart)
        {
            var parts = new List<string>(); dbPart = null;
            while (i < t.Count)
            {
                if (t[i].IsName) { parts.Add(t[i].S); i++; }
                else if (t[i].K == TK.Var) { parts.Add(t[i].S); i++; }
                else parts.Add("");
                if (i < t.Count && t[i].K == TK.Dot) { i++; continue; }
                break;
            }
            if (parts.Count >= 3) dbPart = parts[parts.Count - 3];
            return parts.Count == 0 ? "" : parts[parts.Count - 1];
        }
        public static string Text(List<Tok> t, int from = 0, int to = -1)
        {
            if (to < 0) to = t.Count;
            var sb = new StringBuilder();
            for (int k = from; k < to; k++)
            {
                var x = t[k];
                if (sb.Length > 0 && !(x.K == TK.Dot || x.K == TK.RP || x.K == TK.Comma || (k > 0 && (t[k - 1].K == TK.Dot || t[k - 1].K == TK.LP)) || (x.K == TK.LP && k > 0 && t[k - 1].IsName))) sb.Append(' ');
                sb.Append(Render(x));
            }
            return sb.ToString();
        }
        public static string Render(Tok x)
        {
            switch (x.K)
            {
                // Every string token is rendered as a Unicode N'...' literal, even one that was a
                // plain '...' in the source, so the rendered text can differ in type from what SQL
                // Server would have parsed.
                case TK.Str: return "N'" + x.S.Replace("'", "''") + "'";
                case TK.QIdent: return "[" + x.S.Replace("]", "]]") + "]";
                case TK.Bin: return "0x" + x.S;
                default: return x.S;
            }
        }
    }
}
