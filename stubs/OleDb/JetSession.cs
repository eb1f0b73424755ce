// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is one open
// Jet-style database: an SQLite file (the path of the connection's Data Source) reached through
// Mono.Data.Sqlite, with Jet's saved queries (views and procedures), linked tables (IN 'path')
// and DDL on top.
//
// Saved queries live in the table MSysJetQueries (Name, Kind 'VIEW'|'PROCEDURE', Params, Body in
// Jet SQL). Each one without parameters whose body is a SELECT is made a TEMP view of the same
// name on every connection, so other statements use it like a table, as Jet does. A view whose
// body is "SELECT * FROM t IN 'path'" is a linked table: the file is attached when the
// connection opens. Queries another connection makes or drops are taken up at the next statement.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class JetSession
    {
        public const string QueryTable = "MSysJetQueries";

        private readonly string m_path;
        private readonly bool m_readOnly;
        private SqliteConnection m_conn;
        private long m_dataVersion;
        private readonly Dictionary<string, string> m_attached = new Dictionary<string, string>(StringComparer.Ordinal);

        internal SqliteTransaction Transaction;

        /// <summary>The command of the last reader Run gave; the reader disposes it when it closes.</summary>
        internal SqliteCommand ReaderCommand;

        static JetSession()
        {
            JetFunctions.Register();
        }

        public JetSession(string path, bool readOnly)
        {
            m_path = path;
            m_readOnly = readOnly;
        }

        public SqliteConnection Connection { get { return m_conn; } }

        /// <summary>A path as this system knows it: backslashes become slashes where the given path does not exist.</summary>
        public static string LocalPath(string path)
        {
            path = (path ?? string.Empty).Trim().Trim('"');
            if (Path.DirectorySeparatorChar != '\\' && path.IndexOf('\\') >= 0 && !File.Exists(path))
            {
                path = path.Replace('\\', '/');
            }
            return path;
        }

        private static void CheckFile(string path, string shownPath)
        {
            if (!File.Exists(path))
            {
                throw new OleDbException("Could not find file '" + shownPath + "'.", -2147467259);
            }
            using (FileStream fs = new FileStream(path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                byte[] head = new byte[16];
                int n = fs.Read(head, 0, 16);
                if (n > 0 && (n < 16 || Encoding.ASCII.GetString(head, 0, 15) != "SQLite format 3"))
                {
                    throw new OleDbException("Unrecognized database format '" + shownPath + "'.", -2147467259);
                }
            }
        }

        public void Open()
        {
            string path = LocalPath(m_path);
            CheckFile(path, m_path);
            SqliteConnectionStringBuilder csb = new SqliteConnectionStringBuilder();
            csb.DataSource = Path.GetFullPath(path);
            csb.Version = 3;
            csb.FailIfMissing = true;
            csb.DefaultTimeout = 30;
            csb.BinaryGUID = false;
            csb.Pooling = false;
            if (m_readOnly) csb.ReadOnly = true;
            m_conn = new SqliteConnection(csb.ToString());
            m_conn.Open();
            // Jet lets a column or table go while saved queries still name it; they fail when run.
            Exec("PRAGMA legacy_alter_table=ON");
            m_attached.Clear();
            LoadSavedQueries();
            m_dataVersion = DataVersion();
        }

        public void Close()
        {
            if (Transaction != null)
            {
                try { Transaction.Rollback(); } catch (Exception) { }
                Transaction = null;
            }
            if (m_conn != null)
            {
                m_conn.Close();
                m_conn.Dispose();
                m_conn = null;
            }
            m_attached.Clear();
        }

        public SqliteTransaction Begin(IsolationLevel level)
        {
            if (Transaction != null)
            {
                throw new InvalidOperationException("OleDbConnection does not support parallel transactions.");
            }
            Transaction = m_conn.BeginTransaction();
            return Transaction;
        }

        // ------------------------------------------------------------------ plain SQLite access

        internal int Exec(string sql, params object[] args)
        {
            using (SqliteCommand c = NewCommand(sql, args))
            {
                return c.ExecuteNonQuery();
            }
        }

        internal List<object[]> Query(string sql, params object[] args)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand c = NewCommand(sql, args))
            using (SqliteDataReader r = c.ExecuteReader())
            {
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = OleDbDataReader.RawValue(r, i);
                    rows.Add(row);
                }
            }
            return rows;
        }

        private SqliteCommand NewCommand(string sql, object[] args)
        {
            SqliteCommand c = new SqliteCommand(sql, m_conn);
            c.Transaction = Transaction;
            for (int i = 0; i < args.Length; i++)
            {
                c.Parameters.Add(new SqliteParameter("@a" + (i + 1).ToString(CultureInfo.InvariantCulture), JetTypes.ToStorage(args[i])));
            }
            return c;
        }

        internal bool TableExists(string name)
        {
            return Query("SELECT 1 FROM sqlite_master WHERE type='table' AND name=@a1 COLLATE NOCASE", name).Count > 0;
        }

        // ------------------------------------------------------------------ attached files

        /// <summary>Attaches a database file named in IN 'path' (or a link) and returns its schema name.</summary>
        internal string Attach(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new OleDbException("Could not find file '" + path + "'.", -2147467259);
            string local = LocalPath(path);
            string full = Path.GetFullPath(local);
            string alias;
            if (m_attached.TryGetValue(full, out alias)) return alias;
            CheckFile(full, path);
            if (Transaction != null)
            {
                throw new OleDbException("Another database file (" + path + ") cannot be opened inside a transaction.");
            }
            alias = "jetdb" + (m_attached.Count + 1).ToString(CultureInfo.InvariantCulture);
            Exec("ATTACH DATABASE @a1 AS " + alias, full);
            m_attached[full] = alias;
            return alias;
        }

        // ------------------------------------------------------------------ saved queries

        internal sealed class SavedQuery
        {
            public string Name;
            public string Kind;
            public string Params;
            public string Body;
            public DateTime? Created;

            public List<string> ParamNames
            {
                get
                {
                    List<string> names = new List<string>();
                    if (!string.IsNullOrEmpty(Params))
                    {
                        List<JetToken> t = JetSqlTokenizer.Tokenize(Params, true);
                        foreach (List<JetToken> part in JetSqlTokenizer.SplitTopLevel(t, 0, t.Count))
                        {
                            List<JetToken> p = JetSqlTokenizer.Trim(part);
                            if (p.Count > 0 && p[0].IsIdent) names.Add(p[0].Name);
                        }
                    }
                    return names;
                }
            }

            public bool IsSelect
            {
                get
                {
                    foreach (JetToken t in JetSqlTokenizer.Tokenize(Body, true))
                    {
                        if (t.Kind == JetTokenKind.Space || t.Kind == JetTokenKind.Open) continue;
                        return t.Is("SELECT");
                    }
                    return false;
                }
            }

            /// <summary>SELECT * FROM t IN 'path': a linked table.</summary>
            public bool IsLink
            {
                get
                {
                    List<JetToken> t = JetSqlTokenizer.Tokenize(Body, true).Where(x => x.Kind != JetTokenKind.Space && x.Kind != JetTokenKind.Semicolon).ToList();
                    return t.Count >= 6 && t[0].Is("SELECT") && t[1].IsOp("*") && t[2].Is("FROM") && t[3].IsIdent && t[4].Is("IN") && t[5].Kind == JetTokenKind.String;
                }
            }
        }

        internal List<SavedQuery> SavedQueries()
        {
            List<SavedQuery> list = new List<SavedQuery>();
            if (!TableExists(QueryTable)) return list;
            foreach (object[] row in Query("SELECT Name, Kind, Params, Body, DateCreated FROM " + QueryTable + " ORDER BY Name"))
            {
                object created = JetTypes.Convert(row[4], typeof(DateTime));
                list.Add(new SavedQuery
                {
                    Name = Convert.ToString(row[0]),
                    Kind = Convert.ToString(row[1]).ToUpperInvariant(),
                    Params = row[2] is DBNull ? null : Convert.ToString(row[2]),
                    Body = Convert.ToString(row[3]),
                    Created = created is DateTime ? (DateTime?)created : null,
                });
            }
            return list;
        }

        internal SavedQuery FindQuery(string name)
        {
            return SavedQueries().FirstOrDefault(q => string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private void LoadSavedQueries()
        {
            foreach (SavedQuery q in SavedQueries())
            {
                try
                {
                    MakeTempView(q);
                }
                catch (Exception)
                {
                    // A query that does not compile now (a missing linked file, say) fails when used.
                }
            }
        }

        private long DataVersion()
        {
            return Convert.ToInt64(Query("PRAGMA data_version")[0][0], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes up the saved queries as they are now when another connection has changed the file
        /// since, as Jet sees a query another connection made or dropped at once.
        /// </summary>
        private void RefreshSavedQueries()
        {
            long version = DataVersion();
            if (version == m_dataVersion) return;
            m_dataVersion = version;
            foreach (object[] view in Query("SELECT name FROM sqlite_temp_master WHERE type='view'"))
            {
                Exec("DROP VIEW temp." + JetToken.Quote(Convert.ToString(view[0])));
            }
            LoadSavedQueries();
        }

        private void MakeTempView(SavedQuery q)
        {
            if (q.ParamNames.Count > 0 || !q.IsSelect || HasParametersClause(q.Body)) return;
            List<JetToken> t = JetSqlTokenizer.Tokenize(q.Body, true);
            JetSqlTranslator.TranslateGeneral(t, Attach);
            string body = JetSqlTokenizer.Join(JetSqlTokenizer.Trim(t));
            Exec("DROP VIEW IF EXISTS temp." + JetToken.Quote(q.Name));
            Exec("CREATE TEMP VIEW " + JetToken.Quote(q.Name) + " AS " + body);
        }

        private static bool HasParametersClause(string body)
        {
            foreach (JetToken t in JetSqlTokenizer.Tokenize(body, true))
            {
                if (t.Kind == JetTokenKind.Space) continue;
                return t.Is("PARAMETERS");
            }
            return false;
        }

        private void CreateQuery(List<JetToken> t, int kindIndex)
        {
            string kind = t[kindIndex].Is("VIEW") ? "VIEW" : "PROCEDURE";
            int nameIndex = JetSqlTokenizer.NextSig(t, kindIndex);
            if (nameIndex < 0 || !t[nameIndex].IsIdent) throw new OleDbException("Syntax error in CREATE " + kind + " statement.");
            string name = t[nameIndex].Name;
            int j = JetSqlTokenizer.NextSig(t, nameIndex);
            string parameters = null;
            if (j >= 0 && t[j].Kind == JetTokenKind.Open)
            {
                int close = JetSqlTokenizer.MatchClose(t, j);
                if (close < 0) throw new OleDbException("Syntax error in CREATE " + kind + " statement.");
                if (kind == "PROCEDURE") parameters = JetSqlTokenizer.Join(t.GetRange(j + 1, close - j - 1)).Trim();
                j = JetSqlTokenizer.NextSig(t, close);
            }
            if (j < 0 || !t[j].Is("AS")) throw new OleDbException("Syntax error in CREATE " + kind + " statement.");
            string body = JetSqlTokenizer.Join(JetSqlTokenizer.Trim(t.GetRange(j + 1, t.Count - j - 1)));
            if (body.Length == 0) throw new OleDbException("Syntax error in CREATE " + kind + " statement.");
            if (FindQuery(name) != null || TableExists(name))
            {
                throw new OleDbException("Table '" + name + "' already exists.");
            }
            Exec("CREATE TABLE IF NOT EXISTS " + QueryTable + " (Name VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE, Kind VARCHAR(20) NOT NULL, Params TEXT, Body TEXT NOT NULL, DateCreated DATETIME, DateModified DATETIME)");
            DateTime now = DateTime.Now;
            Exec("INSERT INTO " + QueryTable + " (Name, Kind, Params, Body, DateCreated, DateModified) VALUES (@a1, @a2, @a3, @a4, @a5, @a5)", name, kind, (object)parameters ?? DBNull.Value, body, now);
            SavedQuery q = new SavedQuery { Name = name, Kind = kind, Params = parameters, Body = body };
            if (q.ParamNames.Count == 0 && q.IsSelect)
            {
                try
                {
                    MakeTempView(q);
                }
                catch (Exception ex)
                {
                    // A query whose linked file is missing, or that SQLite cannot take, is not kept.
                    Exec("DELETE FROM " + QueryTable + " WHERE Name=@a1 COLLATE NOCASE", name);
                    if (ex is OleDbException) throw;
                    throw new OleDbException(ex.Message, ex);
                }
            }
        }

        private bool DropQuery(string name)
        {
            SavedQuery q = FindQuery(name);
            if (q == null) return false;
            Exec("DELETE FROM " + QueryTable + " WHERE Name=@a1 COLLATE NOCASE", name);
            Exec("DROP VIEW IF EXISTS temp." + JetToken.Quote(q.Name));
            return true;
        }

        // ------------------------------------------------------------------ statements

        /// <summary>
        /// Runs a command. Returns the SQLite reader of its result when wantReader (null for a
        /// statement without rows), else sets affected.
        /// </summary>
        public DbDataReader Run(OleDbCommand cmd, bool wantReader, CommandBehavior behavior, out int affected)
        {
            affected = 0;
            RefreshSavedQueries();
            List<object> values = cmd.Parameters.Cast<OleDbParameter>().Select(p => JetTypes.ToStorage(p.Value)).ToList();
            string text = cmd.CommandText ?? string.Empty;
            if (cmd.CommandType == CommandType.StoredProcedure)
            {
                return RunProcedure(text.Trim(), null, values, wantReader, behavior, out affected);
            }
            if (cmd.CommandType == CommandType.TableDirect)
            {
                text = "SELECT * FROM [" + text.Trim().Trim('[', ']') + "]";
            }
            List<JetToken> t = JetSqlTokenizer.Trim(JetSqlTokenizer.Tokenize(text, true));
            if (t.Count == 0) throw new InvalidOperationException("ExecuteReader: CommandText property has not been initialized");
            JetSqlTokenizer.NumberParameters(t);
            int w0 = JetSqlTokenizer.NextSig(t, -1);
            int w1 = JetSqlTokenizer.NextSig(t, w0);
            JetToken first = t[w0];
            JetToken second = w1 >= 0 ? t[w1] : new JetToken(JetTokenKind.Space, string.Empty);

            if (first.Is("CREATE"))
            {
                if (second.Is("VIEW") || second.Is("PROCEDURE") || second.Is("PROC") || second.Is("QUERY"))
                {
                    CreateQuery(t, w1);
                    return null;
                }
                if (second.Is("TABLE") || second.Is("TEMPORARY") || second.Is("TEMP"))
                {
                    Exec(JetSqlTranslator.TranslateCreateTable(t));
                    return null;
                }
                if (second.Is("INDEX") || second.Is("UNIQUE"))
                {
                    int with = t.FindIndex(x => x.Is("WITH"));
                    if (with > 0) t = t.GetRange(0, with);
                    Exec(JetSqlTokenizer.Join(JetSqlTranslator.QuoteNames(t)));
                    return null;
                }
            }
            if (first.Is("DROP") && w1 >= 0)
            {
                int n = JetSqlTokenizer.NextSig(t, w1);
                if (n < 0 || !t[n].IsIdent) throw new OleDbException("Syntax error in DROP statement.");
                string name = t[n].Name;
                if (second.Is("INDEX"))
                {
                    Exec("DROP INDEX " + JetToken.Quote(name));
                    return null;
                }
                if (DropQuery(name)) return null;
                if (second.Is("TABLE"))
                {
                    Exec("DROP TABLE " + JetToken.Quote(name));
                    return null;
                }
                if (second.Is("VIEW"))
                {
                    Exec("DROP VIEW " + JetToken.Quote(name));
                    return null;
                }
                throw new OleDbException("Cannot find the input table or query '" + name + "'.");
            }
            if (first.Is("ALTER") && second.Is("TABLE"))
            {
                AlterTable(t, w1);
                return null;
            }
            if (first.Is("EXEC") || first.Is("EXECUTE") || first.Is("CALL"))
            {
                int n = JetSqlTokenizer.NextSig(t, w0);
                if (n < 0 || !t[n].IsIdent) throw new OleDbException("Syntax error in EXECUTE statement.");
                List<List<JetToken>> args = new List<List<JetToken>>();
                int a = JetSqlTokenizer.NextSig(t, n);
                if (a >= 0)
                {
                    int from = a, to = t.Count;
                    if (t[a].Kind == JetTokenKind.Open && JetSqlTokenizer.MatchClose(t, a) == t.Count - 1)
                    {
                        from = a + 1;
                        to = t.Count - 1;
                    }
                    args = JetSqlTokenizer.SplitTopLevel(t, from, to).Select(JetSqlTokenizer.Trim).Where(x => x.Count > 0).ToList();
                }
                return RunProcedure(t[n].Name, args, values, wantReader, behavior, out affected);
            }
            if (first.Is("PARAMETERS"))
            {
                int semi = t.FindIndex(x => x.Kind == JetTokenKind.Semicolon);
                if (semi < 0) throw new OleDbException("Syntax error in PARAMETERS clause.");
                t = JetSqlTokenizer.Trim(t.GetRange(semi + 1, t.Count - semi - 1));
            }
            JetSqlTranslator.TranslateGeneral(t, Attach);
            JetSqlTranslator.TranslateSelectInto(t);
            return RunSql(JetSqlTokenizer.Join(t), values, wantReader, behavior, out affected);
        }

        private DbDataReader RunSql(string sql, List<object> values, bool wantReader, CommandBehavior behavior, out int affected)
        {
            affected = 0;
            SqliteCommand c = new SqliteCommand(sql, m_conn);
            c.Transaction = Transaction;
            for (int i = 0; i < values.Count; i++)
            {
                if (sql.IndexOf("@p" + (i + 1).ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal) >= 0)
                {
                    c.Parameters.Add(new SqliteParameter("@p" + (i + 1).ToString(CultureInfo.InvariantCulture), values[i]));
                }
            }
            if (wantReader)
            {
                ReaderCommand = c;
                return c.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
            }
            using (c)
            {
                affected = c.ExecuteNonQuery();
            }
            return null;
        }

        private DbDataReader RunProcedure(string name, List<List<JetToken>> args, List<object> values, bool wantReader, CommandBehavior behavior, out int affected)
        {
            name = name.Trim().Trim('[', ']');
            SavedQuery q = FindQuery(name);
            if (q == null)
            {
                bool exists = Query("SELECT 1 FROM sqlite_master WHERE type IN ('table','view') AND name=@a1 COLLATE NOCASE " +
                                    "UNION ALL SELECT 1 FROM sqlite_temp_master WHERE type='view' AND name=@a1 COLLATE NOCASE", name).Count > 0;
                if (!exists) throw new OleDbException("Cannot find the input table or query '" + name + "'.");
                return RunSql("SELECT * FROM " + JetToken.Quote(name), values, wantReader, behavior, out affected);
            }
            List<JetToken> body = JetSqlTokenizer.Trim(JetSqlTokenizer.Tokenize(q.Body, true));
            List<string> names = q.ParamNames;
            int firstSig = JetSqlTokenizer.NextSig(body, -1);
            if (firstSig >= 0 && body[firstSig].Is("PARAMETERS"))
            {
                int semi = body.FindIndex(x => x.Kind == JetTokenKind.Semicolon);
                if (semi < 0) throw new OleDbException("Syntax error in PARAMETERS clause.");
                List<JetToken> decl = body.GetRange(firstSig + 1, semi - firstSig - 1);
                foreach (List<JetToken> part in JetSqlTokenizer.SplitTopLevel(decl, 0, decl.Count))
                {
                    List<JetToken> p = JetSqlTokenizer.Trim(part);
                    if (p.Count > 0 && p[0].IsIdent) names.Add(p[0].Name);
                }
                body = JetSqlTokenizer.Trim(body.GetRange(semi + 1, body.Count - semi - 1));
            }
            if (body.Any(x => x.Kind == JetTokenKind.Param))
            {
                throw new OleDbException("A saved query with ? parameters is not supported by this OLE DB stand-in: " + name);
            }
            List<JetToken> result = new List<JetToken>();
            for (int i = 0; i < body.Count; i++)
            {
                JetToken tok = body[i];
                int k = tok.IsIdent ? names.FindIndex(p => string.Equals(p, tok.Name, StringComparison.OrdinalIgnoreCase)) : -1;
                int prev = JetSqlTokenizer.PrevSig(body, i);
                if (k >= 0 && !(prev >= 0 && body[prev].Kind == JetTokenKind.Dot))
                {
                    if (args == null)
                    {
                        result.Add(new JetToken(JetTokenKind.Word, k < values.Count ? "@p" + (k + 1).ToString(CultureInfo.InvariantCulture) : "NULL"));
                    }
                    else if (k < args.Count)
                    {
                        result.Add(new JetToken(JetTokenKind.Open, "("));
                        result.AddRange(args[k].Select(x => new JetToken(x.Kind, x.Text)));
                        result.Add(new JetToken(JetTokenKind.Close, ")"));
                    }
                    else
                    {
                        result.Add(new JetToken(JetTokenKind.Word, "NULL"));
                    }
                    continue;
                }
                result.Add(tok);
            }
            JetSqlTranslator.TranslateGeneral(result, Attach);
            JetSqlTranslator.TranslateSelectInto(result);
            return RunSql(JetSqlTokenizer.Join(result), values, wantReader, behavior, out affected);
        }

        // ------------------------------------------------------------------ ALTER TABLE

        private void AlterTable(List<JetToken> t, int tableWord)
        {
            int n = JetSqlTokenizer.NextSig(t, tableWord);
            if (n < 0 || !t[n].IsIdent) throw new OleDbException("Syntax error in ALTER TABLE statement.");
            string table = t[n].Name;
            int op = JetSqlTokenizer.NextSig(t, n);
            if (op < 0) throw new OleDbException("Syntax error in ALTER TABLE statement.");
            int rest = JetSqlTokenizer.NextSig(t, op);
            if (rest < 0) throw new OleDbException("Syntax error in ALTER TABLE statement.");
            string qt = JetToken.Quote(table);
            if (t[op].Is("ADD"))
            {
                if (t[rest].Is("CONSTRAINT") || t[rest].Is("PRIMARY") || t[rest].Is("UNIQUE") || t[rest].Is("FOREIGN"))
                {
                    string cname = t[rest].Is("CONSTRAINT") ? t[JetSqlTokenizer.NextSig(t, rest)].Name : table + "_key";
                    int open = t.FindIndex(rest, x => x.Kind == JetTokenKind.Open);
                    bool key = t.Skip(rest).TakeWhile(x => x.Kind != JetTokenKind.Open).Any(x => x.Is("PRIMARY") || x.Is("UNIQUE"));
                    if (open < 0 || !key) return; // foreign keys are not kept
                    int close = JetSqlTokenizer.MatchClose(t, open);
                    string cols = JetSqlTokenizer.Join(JetSqlTranslator.QuoteNames(t.GetRange(open, close - open + 1)));
                    Exec("CREATE UNIQUE INDEX " + JetToken.Quote(cname) + " ON " + qt + " " + cols);
                    return;
                }
                foreach (List<JetToken> raw in JetSqlTokenizer.SplitTopLevel(t, rest, t.Count))
                {
                    List<JetToken> def = JetSqlTokenizer.Trim(raw);
                    if (def.Count > 0 && def[0].Is("COLUMN")) def = JetSqlTokenizer.Trim(def.GetRange(1, def.Count - 1));
                    if (def.Count == 0) throw new OleDbException("Syntax error in ALTER TABLE statement.");
                    bool identity;
                    List<string> uniques = new List<string>();
                    string sql = JetSqlTranslator.TranslateColumnDef(def, true, out identity, uniques);
                    Exec("ALTER TABLE " + qt + " ADD COLUMN " + sql);
                    foreach (string u in uniques)
                    {
                        Exec("CREATE UNIQUE INDEX " + JetToken.Quote(table + "_" + u) + " ON " + qt + " (" + JetToken.Quote(u) + ")");
                    }
                }
                return;
            }
            if (t[op].Is("DROP"))
            {
                if (t[rest].Is("CONSTRAINT"))
                {
                    Exec("DROP INDEX IF EXISTS " + JetToken.Quote(t[JetSqlTokenizer.NextSig(t, rest)].Name));
                    return;
                }
                int from = t[rest].Is("COLUMN") ? JetSqlTokenizer.NextSig(t, rest) : rest;
                foreach (List<JetToken> raw in JetSqlTokenizer.SplitTopLevel(t, from, t.Count))
                {
                    List<JetToken> col = JetSqlTokenizer.Trim(raw);
                    if (col.Count > 0 && col[0].Is("COLUMN")) col = JetSqlTokenizer.Trim(col.GetRange(1, col.Count - 1));
                    if (col.Count == 0) throw new OleDbException("Syntax error in ALTER TABLE statement.");
                    DropIndexesOn(table, col[0].Name);
                    Exec("ALTER TABLE " + qt + " DROP COLUMN " + JetToken.Quote(col[0].Name));
                }
                return;
            }
            if (t[op].Is("ALTER"))
            {
                int c = t[rest].Is("COLUMN") ? JetSqlTokenizer.NextSig(t, rest) : rest;
                RebuildColumn(table, JetSqlTokenizer.Trim(t.GetRange(c, t.Count - c)));
                return;
            }
            throw new OleDbException("Syntax error in ALTER TABLE statement.");
        }

        /// <summary>Indexes on a column that is dropped go first, as Jet drops them with it.</summary>
        private void DropIndexesOn(string table, string column)
        {
            foreach (object[] idx in Query("SELECT name FROM sqlite_master WHERE type='index' AND tbl_name=@a1 COLLATE NOCASE AND sql IS NOT NULL", table))
            {
                string name = Convert.ToString(idx[0]);
                bool uses = Query("SELECT name FROM pragma_index_info(@a1)", name).Any(r => string.Equals(Convert.ToString(r[0]), column, StringComparison.OrdinalIgnoreCase));
                if (uses) Exec("DROP INDEX " + JetToken.Quote(name));
            }
        }

        /// <summary>ALTER COLUMN: SQLite has none, so the table is made again with the new column definition.</summary>
        private void RebuildColumn(string table, List<JetToken> newDef)
        {
            List<object[]> found = Query("SELECT name, sql FROM sqlite_master WHERE type='table' AND name=@a1 COLLATE NOCASE", table);
            if (found.Count == 0) throw new OleDbException("Cannot find table '" + table + "'.");
            string realName = Convert.ToString(found[0][0]);
            List<JetToken> t = JetSqlTokenizer.Tokenize(Convert.ToString(found[0][1]), false);
            int open = t.FindIndex(x => x.Kind == JetTokenKind.Open);
            int close = JetSqlTokenizer.MatchClose(t, open);
            List<string> defs = new List<string>();
            bool replaced = false;
            foreach (List<JetToken> raw in JetSqlTokenizer.SplitTopLevel(t, open + 1, close))
            {
                List<JetToken> def = JetSqlTokenizer.Trim(raw);
                if (def.Count > 0 && def[0].IsIdent && string.Equals(def[0].Name, newDef[0].Name, StringComparison.OrdinalIgnoreCase))
                {
                    bool identity;
                    string sql = JetSqlTranslator.TranslateColumnDef(newDef, false, out identity, new List<string>());
                    string old = JetSqlTokenizer.Join(def).ToUpperInvariant();
                    if (!identity && old.Contains("PRIMARY KEY") && !sql.ToUpperInvariant().Contains("PRIMARY KEY"))
                    {
                        sql += " PRIMARY KEY";
                    }
                    defs.Add(sql);
                    replaced = true;
                }
                else
                {
                    defs.Add(JetSqlTokenizer.Join(def));
                }
            }
            if (!replaced) throw new OleDbException("Cannot find field '" + newDef[0].Name + "' in table '" + table + "'.");
            List<object[]> indexes = Query("SELECT sql FROM sqlite_master WHERE type='index' AND tbl_name=@a1 AND sql IS NOT NULL", realName);
            Exec("SAVEPOINT jet_rebuild");
            try
            {
                Exec("CREATE TABLE \"__jet_rebuild\" (" + string.Join(", ", defs) + ")");
                Exec("INSERT INTO \"__jet_rebuild\" SELECT * FROM " + JetToken.Quote(realName));
                Exec("DROP TABLE " + JetToken.Quote(realName));
                Exec("ALTER TABLE \"__jet_rebuild\" RENAME TO " + JetToken.Quote(realName));
                foreach (object[] idx in indexes) Exec(Convert.ToString(idx[0]));
                Exec("RELEASE jet_rebuild");
            }
            catch
            {
                Exec("ROLLBACK TO jet_rebuild");
                Exec("RELEASE jet_rebuild");
                throw;
            }
        }
    }
}
