// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file rewrites Jet SQL
// into the SQLite dialect: expressions, TOP, functions, literals, SELECT INTO and table DDL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.Data.OleDb
{
    internal static class JetSqlTranslator
    {
        /// <summary>Jet functions and the SQLite functions (built in, or registered by JetFunctions) that stand for them.</summary>
        private static readonly Dictionary<string, string> s_functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "NOW", "jet_now" }, { "DATE", "jet_date" }, { "TIME", "jet_time" }, { "NZ", "jet_nz" }, { "IIF", "jet_iif" },
            { "UCASE", "upper" }, { "LCASE", "lower" }, { "MID", "jet_mid" }, { "LEN", "length" }, { "INSTR", "jet_instr" },
            { "CSTR", "jet_cstr" }, { "VAL", "jet_val" }, { "ISNULL", "jet_isnull" }, { "LEFT", "jet_left" },
            { "RIGHT", "jet_right" }, { "FORMAT", "jet_format" }, { "CINT", "jet_cint" }, { "CLNG", "jet_cint" },
            { "CDBL", "jet_cdbl" }, { "CSNG", "jet_cdbl" }, { "CDATE", "jet_cdate" }, { "CBOOL", "jet_cbool" },
            { "INT", "jet_int" }, { "FIX", "jet_fix" }, { "SGN", "sign" }, { "CHR", "char" }, { "CHRW", "char" },
            { "ASC", "unicode" }, { "ASCW", "unicode" }, { "SPACE", "jet_space" }, { "YEAR", "jet_year" }, { "MONTH", "jet_month" },
            { "DAY", "jet_day" }, { "HOUR", "jet_hour" }, { "MINUTE", "jet_minute" }, { "SECOND", "jet_second" },
            { "STRCOMP", "jet_strcomp" }, { "STR", "jet_cstr" }, { "TRIM", "trim" }, { "LTRIM", "ltrim" }, { "RTRIM", "rtrim" },
        };

        private static readonly HashSet<string> s_textTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "TEXT", "CHAR", "VARCHAR", "NVARCHAR", "NCHAR", "CHARACTER", "MEMO", "LONGTEXT", "LONGCHAR", "NOTE", "NTEXT",
            "STRING", "ALPHANUMERIC", "CLOB", "VARYING"
        };

        private static readonly HashSet<string> s_constraintWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOT", "NULL", "PRIMARY", "UNIQUE", "DEFAULT", "CONSTRAINT", "REFERENCES", "CHECK", "COLLATE", "IDENTITY",
            "WITH", "AUTOINCREMENT"
        };

        /// <summary>
        /// Rewrites an expression-level statement (SELECT, INSERT, UPDATE, DELETE) in place.
        /// attach maps an external database path (IN 'path') to the schema name it is attached as.
        /// </summary>
        public static void TranslateGeneral(List<JetToken> t, Func<string, string> attach)
        {
            Stack<bool> selectStack = new Stack<bool>();
            bool inSelectList = false;
            for (int i = 0; i < t.Count; i++)
            {
                JetToken tok = t[i];
                switch (tok.Kind)
                {
                    case JetTokenKind.Open:
                        selectStack.Push(inSelectList);
                        inSelectList = false;
                        break;
                    case JetTokenKind.Close:
                        inSelectList = selectStack.Count > 0 ? selectStack.Pop() : false;
                        break;
                    case JetTokenKind.Date:
                        {
                            DateTime d;
                            JetSqlTokenizer.TryParseJetDate(tok.Text.Substring(1, tok.Text.Length - 2), out d);
                            tok.Kind = JetTokenKind.String;
                            tok.Text = "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                        }
                        break;
                    case JetTokenKind.Op:
                        if (tok.Text == "&") tok.Text = "||";
                        break;
                    case JetTokenKind.Quoted:
                        {
                            string name = tok.Name;
                            int prev = JetSqlTokenizer.PrevSig(t, i);
                            int next = JetSqlTokenizer.NextSig(t, i);
                            bool qualified = (prev >= 0 && t[prev].Kind == JetTokenKind.Dot) || (next >= 0 && t[next].Kind == JetTokenKind.Dot);
                            int dot = name.IndexOf('.');
                            if (dot > 0 && dot < name.Length - 1 && !qualified && name.IndexOf('.', dot + 1) < 0)
                            {
                                // [Table.column]: Jet reads it as the column, and names the result column "Table.column".
                                string text = JetToken.Quote(name.Substring(0, dot)) + "." + JetToken.Quote(name.Substring(dot + 1));
                                if (inSelectList && (next < 0 || t[next].Kind == JetTokenKind.Comma || t[next].Is("FROM")))
                                {
                                    text += " AS " + JetToken.Quote(name);
                                }
                                tok.Text = text;
                            }
                            else
                            {
                                tok.Text = JetToken.Quote(name);
                            }
                        }
                        break;
                    case JetTokenKind.Word:
                        i = TranslateWord(t, i, ref inSelectList, attach);
                        break;
                }
            }
        }

        private static int TranslateWord(List<JetToken> t, int i, ref bool inSelectList, Func<string, string> attach)
        {
            JetToken tok = t[i];
            int next = JetSqlTokenizer.NextSig(t, i);
            int prev = JetSqlTokenizer.PrevSig(t, i);
            bool afterDot = prev >= 0 && t[prev].Kind == JetTokenKind.Dot;
            if (afterDot)
            {
                // Table.column as a whole select item: Jet names the result column after the column.
                if (inSelectList && (next < 0 || t[next].Kind == JetTokenKind.Comma || t[next].Is("FROM")))
                {
                    tok.Text = tok.Text + " AS " + JetToken.Quote(tok.Text);
                }
                return i;
            }
            if (tok.Is("SELECT"))
            {
                inSelectList = true;
                int j = next;
                if (j >= 0 && t[j].Is("DISTINCTROW"))
                {
                    t[j].Text = "DISTINCT";
                }
                if (j >= 0 && (t[j].Is("DISTINCT") || t[j].Is("ALL")))
                {
                    j = JetSqlTokenizer.NextSig(t, j);
                }
                if (j >= 0 && t[j].Is("TOP"))
                {
                    int k = JetSqlTokenizer.NextSig(t, j);
                    if (k < 0 || t[k].Kind != JetTokenKind.Number)
                    {
                        throw new OleDbException("Syntax error: TOP must be followed by a number.");
                    }
                    int last = k;
                    int percent = JetSqlTokenizer.NextSig(t, k);
                    if (percent >= 0 && t[percent].Is("PERCENT"))
                    {
                        throw new OleDbException("TOP n PERCENT is not supported by this OLE DB stand-in.");
                    }
                    int end = FindSelectEnd(t, last + 1);
                    t.Insert(end, new JetToken(JetTokenKind.Word, " LIMIT " + t[k].Text + " "));
                    t.RemoveRange(j, last - j + 1);
                }
                return i;
            }
            if (tok.Is("FROM"))
            {
                inSelectList = false;
                return i;
            }
            if (tok.Is("DISTINCTROW"))
            {
                tok.Text = "DISTINCT";
                return i;
            }
            if (next >= 0 && t[next].Kind == JetTokenKind.Open)
            {
                string mapped;
                if (s_functions.TryGetValue(tok.Text, out mapped))
                {
                    tok.Text = mapped;
                }
                return i;
            }
            if (tok.Is("TRUE"))
            {
                tok.Text = "-1";
                return i;
            }
            if (tok.Is("FALSE"))
            {
                tok.Text = "0";
                return i;
            }
            if (string.Equals(tok.Text, "@@IDENTITY", StringComparison.OrdinalIgnoreCase))
            {
                tok.Text = "last_insert_rowid()";
                return i;
            }
            if (tok.Is("DELETE") && next >= 0)
            {
                // DELETE * FROM t, DELETE t.* FROM t
                if (t[next].IsOp("*"))
                {
                    t.RemoveAt(next);
                }
                else if (t[next].IsIdent)
                {
                    int dot = JetSqlTokenizer.NextSig(t, next);
                    int star = dot >= 0 ? JetSqlTokenizer.NextSig(t, dot) : -1;
                    int from = star >= 0 ? JetSqlTokenizer.NextSig(t, star) : -1;
                    if (dot >= 0 && t[dot].Kind == JetTokenKind.Dot && star >= 0 && t[star].IsOp("*") && from >= 0 && t[from].Is("FROM"))
                    {
                        t.RemoveRange(next, star - next + 1);
                    }
                }
                return i;
            }
            if (tok.Is("IN") && next >= 0 && t[next].Kind == JetTokenKind.String && prev >= 0 && t[prev].IsIdent)
            {
                // table IN 'path' (or IN '' [;DATABASE=path]): a table of another database file.
                string path = t[next].StringValue;
                int last = next;
                int bracket = JetSqlTokenizer.NextSig(t, next);
                if (path.Length == 0 && bracket >= 0 && t[bracket].Kind == JetTokenKind.Quoted)
                {
                    string connect = t[bracket].Name;
                    int db = connect.IndexOf("DATABASE=", StringComparison.OrdinalIgnoreCase);
                    if (db < 0)
                    {
                        throw new OleDbException("External data sources other than database files are not supported by this OLE DB stand-in: " + connect);
                    }
                    path = connect.Substring(db + 9).Split(';')[0];
                    last = bracket;
                }
                string schema = attach(path);
                t[prev].Text = schema + "." + JetToken.Quote(t[prev].Name);
                t[prev].Kind = JetTokenKind.Word;
                t.RemoveRange(i, last - i + 1);
                return i - 1;
            }
            return i;
        }

        /// <summary>Where a LIMIT for the SELECT whose list starts at start must go.</summary>
        private static int FindSelectEnd(List<JetToken> t, int start)
        {
            int depth = 0;
            for (int j = start; j < t.Count; j++)
            {
                JetToken tok = t[j];
                if (tok.Kind == JetTokenKind.Open) depth++;
                else if (tok.Kind == JetTokenKind.Close)
                {
                    if (depth == 0) return j;
                    depth--;
                }
                else if (depth == 0 && (tok.Kind == JetTokenKind.Semicolon || tok.Is("UNION")))
                {
                    return j;
                }
            }
            return t.Count;
        }

        /// <summary>SELECT list INTO newtable FROM ... becomes CREATE TABLE newtable AS SELECT list FROM ...</summary>
        public static void TranslateSelectInto(List<JetToken> t)
        {
            int first = JetSqlTokenizer.NextSig(t, -1);
            if (first < 0 || !t[first].Is("SELECT")) return;
            int depth = 0;
            for (int j = first + 1; j < t.Count; j++)
            {
                JetToken tok = t[j];
                if (tok.Kind == JetTokenKind.Open) depth++;
                else if (tok.Kind == JetTokenKind.Close) depth--;
                else if (depth == 0 && tok.Is("FROM")) return;
                else if (depth == 0 && tok.Is("INTO"))
                {
                    int name = JetSqlTokenizer.NextSig(t, j);
                    if (name < 0 || !t[name].IsIdent) return;
                    string target = t[name].Kind == JetTokenKind.Quoted && t[name].Text.StartsWith("\"") ? t[name].Text : JetToken.Quote(t[name].Name);
                    t.RemoveRange(j, name - j + 1);
                    t.Insert(0, new JetToken(JetTokenKind.Word, "CREATE TABLE " + target + " AS "));
                    return;
                }
            }
        }

        /// <summary>Rewrites CREATE TABLE: autonumber columns, Jet-only options, case-insensitive text.</summary>
        public static string TranslateCreateTable(List<JetToken> t)
        {
            int open = t.FindIndex(x => x.Kind == JetTokenKind.Open);
            if (open < 0) return JetSqlTokenizer.Join(t);
            int close = JetSqlTokenizer.MatchClose(t, open);
            if (close < 0) throw new OleDbException("Syntax error in CREATE TABLE statement.");
            string head = JetSqlTokenizer.Join(QuoteNames(t.GetRange(0, open)));
            List<List<JetToken>> defs = JetSqlTokenizer.SplitTopLevel(t, open + 1, close);
            List<string> columns = new List<string>();
            List<string> constraints = new List<string>();
            string identity = null;
            foreach (List<JetToken> raw in defs)
            {
                List<JetToken> def = JetSqlTokenizer.Trim(raw);
                if (def.Count == 0) continue;
                string firstWord = def[0].Kind == JetTokenKind.Word ? def[0].Text.ToUpperInvariant() : string.Empty;
                if (firstWord == "CONSTRAINT" || firstWord == "PRIMARY" || firstWord == "UNIQUE" || firstWord == "FOREIGN" || firstWord == "CHECK")
                {
                    constraints.Add(JetSqlTokenizer.Join(QuoteNames(def)));
                    continue;
                }
                bool isIdentity;
                List<string> uniques = new List<string>();
                columns.Add(TranslateColumnDef(def, false, out isIdentity, uniques));
                if (isIdentity) identity = def[0].Name;
            }
            if (identity != null)
            {
                // The autonumber column is the rowid key already; a table key on it alone goes.
                constraints.RemoveAll(c =>
                {
                    List<JetToken> ct = JetSqlTokenizer.Tokenize(c, false);
                    int pk = ct.FindIndex(x => x.Is("PRIMARY"));
                    if (pk < 0) return false;
                    List<JetToken> names = ct.Skip(pk).Where(x => x.IsIdent && !x.Is("PRIMARY") && !x.Is("KEY")).ToList();
                    return names.Count == 1 && string.Equals(names[0].Name, identity, StringComparison.OrdinalIgnoreCase);
                });
            }
            string tail = JetSqlTokenizer.Join(t.GetRange(close + 1, t.Count - close - 1)).Trim().TrimEnd(';');
            return head + "(" + string.Join(", ", columns.Concat(constraints)) + ")" + (tail.Length > 0 ? " " + tail : string.Empty);
        }

        /// <summary>
        /// Rewrites one column definition. For ALTER TABLE ADD COLUMN (forAdd) the constraints SQLite
        /// cannot add are dropped (PRIMARY KEY, UNIQUE: returned in uniques; NOT NULL without a default).
        /// </summary>
        public static string TranslateColumnDef(List<JetToken> def, bool forAdd, out bool identity, List<string> uniques)
        {
            identity = false;
            def = JetSqlTokenizer.Trim(def);
            string name = JetToken.Quote(def[0].Name);
            int i = 1;
            List<string> typeWords = new List<string>();
            string typeArgs = string.Empty;
            while (i < def.Count)
            {
                JetToken tok = def[i];
                if (tok.Kind == JetTokenKind.Space) { i++; continue; }
                if (tok.Kind == JetTokenKind.Word && !s_constraintWords.Contains(tok.Text) && typeArgs.Length == 0)
                {
                    typeWords.Add(tok.Text);
                    i++;
                    continue;
                }
                if (tok.Kind == JetTokenKind.Open && typeWords.Count > 0 && typeArgs.Length == 0)
                {
                    int close = JetSqlTokenizer.MatchClose(def, i);
                    if (close < 0) close = def.Count - 1;
                    typeArgs = JetSqlTokenizer.Join(def.GetRange(i, close - i + 1)).Replace(" ", string.Empty);
                    i = close + 1;
                    continue;
                }
                break;
            }
            string typeName = string.Join(" ", typeWords);
            string upper = typeName.ToUpperInvariant();
            if (upper == "COUNTER" || upper == "AUTOINCREMENT" || upper == "AUTOINCREMENT COUNTER")
            {
                identity = true;
            }
            // The constraints: tokens from i on, in groups.
            List<string> parts = new List<string>();
            bool hasDefault = false;
            bool hasCollate = false;
            bool notNull = false;
            while (i < def.Count)
            {
                JetToken tok = def[i];
                if (tok.Kind == JetTokenKind.Space) { i++; continue; }
                int next = JetSqlTokenizer.NextSig(def, i);
                if (tok.Is("IDENTITY") || tok.Is("AUTOINCREMENT"))
                {
                    identity = true;
                    i = next >= 0 && def[next].Kind == JetTokenKind.Open ? JetSqlTokenizer.MatchClose(def, next) + 1 : i + 1;
                    continue;
                }
                if (tok.Is("WITH"))
                {
                    // WITH COMPRESSION / WITH COMP
                    i = next >= 0 ? next + 1 : i + 1;
                    continue;
                }
                if (tok.Is("PRIMARY"))
                {
                    i = next >= 0 && def[next].Is("KEY") ? next + 1 : i + 1;
                    parts.Add("PRIMARY KEY");
                    continue;
                }
                if (tok.Is("NOT") && next >= 0 && def[next].Is("NULL"))
                {
                    notNull = true;
                    parts.Add("NOT NULL");
                    i = next + 1;
                    continue;
                }
                if (tok.Is("DEFAULT") && next >= 0)
                {
                    hasDefault = true;
                    int end = next + 1;
                    JetToken value = def[next];
                    string text;
                    if (value.Kind == JetTokenKind.Word && JetSqlTokenizer.NextSig(def, next) >= 0 && def[JetSqlTokenizer.NextSig(def, next)].Kind == JetTokenKind.Open)
                    {
                        int open = JetSqlTokenizer.NextSig(def, next);
                        int close = JetSqlTokenizer.MatchClose(def, open);
                        List<JetToken> expr = def.GetRange(next, close - next + 1).Select(x => new JetToken(x.Kind, x.Text)).ToList();
                        TranslateGeneral(expr, p => { throw new OleDbException("IN 'path' is not allowed in a default value."); });
                        text = "(" + JetSqlTokenizer.Join(expr) + ")";
                        end = close + 1;
                    }
                    else if (value.Is("TRUE")) text = "-1";
                    else if (value.Is("FALSE")) text = "0";
                    else if (value.IsOp("-") && JetSqlTokenizer.NextSig(def, next) >= 0)
                    {
                        int num = JetSqlTokenizer.NextSig(def, next);
                        text = "-" + def[num].Text;
                        end = num + 1;
                    }
                    else if (value.Kind == JetTokenKind.Date)
                    {
                        List<JetToken> expr = new List<JetToken> { new JetToken(value.Kind, value.Text) };
                        TranslateGeneral(expr, p => p);
                        text = expr[0].Text;
                    }
                    else text = value.Text;
                    parts.Add("DEFAULT " + text);
                    i = end;
                    continue;
                }
                if (tok.Is("COLLATE")) hasCollate = true;
                if (tok.Is("UNIQUE") && forAdd)
                {
                    uniques.Add(def[0].Name);
                    i++;
                    continue;
                }
                parts.Add(tok.Kind == JetTokenKind.Quoted ? JetToken.Quote(tok.Name) : tok.Text);
                i++;
            }
            if (identity)
            {
                parts.RemoveAll(p => p == "PRIMARY KEY" || p.Equals("UNIQUE", StringComparison.OrdinalIgnoreCase));
                return forAdd ? name + " INTEGER" : name + " INTEGER PRIMARY KEY AUTOINCREMENT" + (parts.Count > 0 ? " " + string.Join(" ", parts) : string.Empty);
            }
            if (forAdd)
            {
                if (parts.Remove("PRIMARY KEY")) uniques.Add(def[0].Name);
                if (notNull && !hasDefault) parts.Remove("NOT NULL");
            }
            string type = typeName.Length == 0 ? string.Empty : " " + typeName + typeArgs;
            bool isText = typeWords.Count > 0 && s_textTypes.Contains(typeWords[0]);
            if (isText && !hasCollate)
            {
                parts.Add("COLLATE NOCASE");
            }
            return name + type + (parts.Count > 0 ? " " + string.Join(" ", parts) : string.Empty);
        }

        /// <summary>Quotes bracketed names the SQLite way; the rest stays.</summary>
        public static List<JetToken> QuoteNames(List<JetToken> t)
        {
            foreach (JetToken tok in t)
            {
                if (tok.Kind == JetTokenKind.Quoted) tok.Text = JetToken.Quote(tok.Name);
            }
            return t;
        }
    }
}
