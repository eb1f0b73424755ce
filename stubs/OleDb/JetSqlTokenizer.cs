// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file splits Jet (and
// T-SQL) text into tokens for the translation to SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace System.Data.OleDb
{
    internal enum JetTokenKind { Space, Word, Quoted, String, Number, Param, Date, Op, Open, Close, Comma, Semicolon, Dot }

    internal sealed class JetToken
    {
        public JetTokenKind Kind;
        public string Text;

        public JetToken(JetTokenKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        /// <summary>The name of a word or of a quoted identifier, without its quotes.</summary>
        public string Name
        {
            get
            {
                if (Kind == JetTokenKind.Quoted)
                {
                    string inner = Text.Substring(1, Text.Length - 2);
                    return Text[0] == '"' ? inner.Replace("\"\"", "\"") : inner;
                }
                return Text;
            }
        }

        /// <summary>The value of a string literal, without its quotes.</summary>
        public string StringValue
        {
            get { return Text.Substring(1, Text.Length - 2).Replace("''", "'"); }
        }

        public bool IsIdent { get { return Kind == JetTokenKind.Word || Kind == JetTokenKind.Quoted; } }

        public bool Is(string word)
        {
            return Kind == JetTokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsOp(string op)
        {
            return Kind == JetTokenKind.Op && Text == op;
        }

        public override string ToString()
        {
            return Text;
        }

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public static string Literal(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }

    internal static class JetSqlTokenizer
    {
        /// <summary>
        /// Splits SQL text into tokens. In Jet mode a double-quoted text is a string literal and
        /// #...# a date literal; otherwise a double-quoted text is an identifier.
        /// </summary>
        public static List<JetToken> Tokenize(string sql, bool jet)
        {
            List<JetToken> tokens = new List<JetToken>();
            int i = 0;
            int n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    tokens.Add(new JetToken(JetTokenKind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '\'')
                {
                    i = ReadQuoted(sql, i, '\'');
                    tokens.Add(new JetToken(JetTokenKind.String, sql.Substring(start, i - start)));
                }
                else if (c == '"')
                {
                    i = ReadQuoted(sql, i, '"');
                    string text = sql.Substring(start, i - start);
                    if (jet)
                    {
                        string value = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                        tokens.Add(new JetToken(JetTokenKind.String, JetToken.Literal(value)));
                    }
                    else
                    {
                        tokens.Add(new JetToken(JetTokenKind.Quoted, text));
                    }
                }
                else if (c == '[')
                {
                    int close = sql.IndexOf(']', i + 1);
                    i = close < 0 ? n : close + 1;
                    tokens.Add(new JetToken(JetTokenKind.Quoted, sql.Substring(start, i - start)));
                }
                else if (c == '`')
                {
                    int close = sql.IndexOf('`', i + 1);
                    i = close < 0 ? n : close + 1;
                    string inner = sql.Substring(start + 1, Math.Max(0, i - start - 2));
                    tokens.Add(new JetToken(JetTokenKind.Quoted, "[" + inner + "]"));
                }
                else if (c == '#' && jet && TryReadDate(sql, i, out int end))
                {
                    i = end;
                    tokens.Add(new JetToken(JetTokenKind.Date, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1]) && !PrecededByName(tokens)))
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n &&
                        (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '+' || sql[i + 1] == '-') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(sql[i])) i++;
                    }
                    tokens.Add(new JetToken(JetTokenKind.Number, sql.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c > 127)
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '@' || (sql[i] > 127 && !char.IsWhiteSpace(sql[i])))) i++;
                    tokens.Add(new JetToken(JetTokenKind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    i++;
                    JetTokenKind kind = JetTokenKind.Op;
                    string text = c.ToString();
                    switch (c)
                    {
                        case '(': kind = JetTokenKind.Open; break;
                        case ')': kind = JetTokenKind.Close; break;
                        case ',': kind = JetTokenKind.Comma; break;
                        case ';': kind = JetTokenKind.Semicolon; break;
                        case '.': kind = JetTokenKind.Dot; break;
                        case '?': kind = JetTokenKind.Param; break;
                        default:
                            if (i < n)
                            {
                                string two = sql.Substring(start, 2);
                                if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||" || two == "==")
                                {
                                    i++;
                                    text = two;
                                }
                            }
                            break;
                    }
                    tokens.Add(new JetToken(kind, text));
                }
            }
            return tokens;
        }

        private static bool PrecededByName(List<JetToken> tokens)
        {
            if (tokens.Count == 0) return false;
            JetToken last = tokens[tokens.Count - 1];
            return last.Kind == JetTokenKind.Word || last.Kind == JetTokenKind.Quoted || last.Kind == JetTokenKind.Close;
        }

        private static int ReadQuoted(string sql, int i, char quote)
        {
            i++;
            while (i < sql.Length)
            {
                if (sql[i] == quote)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == quote)
                    {
                        i += 2;
                        continue;
                    }
                    return i + 1;
                }
                i++;
            }
            // An unclosed quote runs to the end of the text without an error here, while Jet
            // rejects such a statement with a syntax error.
            return sql.Length;
        }

        private static bool TryReadDate(string sql, int i, out int end)
        {
            end = i;
            int close = sql.IndexOf('#', i + 1);
            if (close < 0 || close - i > 40) return false;
            DateTime value;
            if (!TryParseJetDate(sql.Substring(i + 1, close - i - 1), out value)) return false;
            end = close + 1;
            return true;
        }

        /// <summary>Reads the text of a Jet #date# literal (US order, or ISO).</summary>
        public static bool TryParseJetDate(string text, out DateTime value)
        {
            string[] formats = {
                "M/d/yyyy", "M/d/yyyy H:m", "M/d/yyyy H:m:s", "M/d/yyyy h:m tt", "M/d/yyyy h:m:s tt",
                "yyyy-M-d", "yyyy-M-d H:m", "yyyy-M-d H:m:s", "yyyy/M/d", "yyyy/M/d H:m:s", "M-d-yyyy",
                "H:m", "H:m:s", "h:m tt", "h:m:s tt", "M/d/yy" };
            return DateTime.TryParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value)
                || DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value);
        }

        public static int NextSig(List<JetToken> tokens, int i)
        {
            for (int j = i + 1; j < tokens.Count; j++)
            {
                if (tokens[j].Kind != JetTokenKind.Space) return j;
            }
            return -1;
        }

        public static int PrevSig(List<JetToken> tokens, int i)
        {
            for (int j = i - 1; j >= 0; j--)
            {
                if (tokens[j].Kind != JetTokenKind.Space) return j;
            }
            return -1;
        }

        /// <summary>The index of the parenthesis that closes the one at open, or -1.</summary>
        public static int MatchClose(List<JetToken> tokens, int open)
        {
            int depth = 0;
            for (int j = open; j < tokens.Count; j++)
            {
                if (tokens[j].Kind == JetTokenKind.Open) depth++;
                else if (tokens[j].Kind == JetTokenKind.Close)
                {
                    depth--;
                    if (depth == 0) return j;
                }
            }
            return -1;
        }

        /// <summary>Splits tokens[from, to) at the commas outside parentheses.</summary>
        public static List<List<JetToken>> SplitTopLevel(List<JetToken> tokens, int from, int to)
        {
            List<List<JetToken>> parts = new List<List<JetToken>>();
            List<JetToken> current = new List<JetToken>();
            int depth = 0;
            for (int j = from; j < to; j++)
            {
                JetToken t = tokens[j];
                if (t.Kind == JetTokenKind.Open) depth++;
                else if (t.Kind == JetTokenKind.Close) depth--;
                if (t.Kind == JetTokenKind.Comma && depth == 0)
                {
                    parts.Add(current);
                    current = new List<JetToken>();
                    continue;
                }
                current.Add(t);
            }
            parts.Add(current);
            return parts;
        }

        public static List<JetToken> Trim(List<JetToken> tokens)
        {
            int a = 0;
            int b = tokens.Count;
            while (a < b && tokens[a].Kind == JetTokenKind.Space) a++;
            while (b > a && (tokens[b - 1].Kind == JetTokenKind.Space || tokens[b - 1].Kind == JetTokenKind.Semicolon)) b--;
            return tokens.GetRange(a, b - a);
        }

        public static string Join(IEnumerable<JetToken> tokens)
        {
            StringBuilder sb = new StringBuilder();
            foreach (JetToken t in tokens) sb.Append(t.Text);
            return sb.ToString();
        }

        /// <summary>Replaces each ? outside literals with @p1, @p2, ... and returns how many there were.</summary>
        public static int NumberParameters(List<JetToken> tokens)
        {
            int count = 0;
            foreach (JetToken t in tokens)
            {
                if (t.Kind == JetTokenKind.Param)
                {
                    count++;
                    t.Kind = JetTokenKind.Word;
                    t.Text = "@p" + count.ToString(CultureInfo.InvariantCulture);
                }
            }
            return count;
        }
    }
}
