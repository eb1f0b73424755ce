// Stand-in for SQL Server used for tests and the example: one client session — runs T-SQL batches,
// procedures, transactions and bulk loads against a SQLite file per database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    enum Flow { Normal, Break, Continue, Return }

    sealed class Variable { public string Name; public SqlType Type; public object Value; public string Table; }

    sealed class Frame
    {
        public Dictionary<string, Variable> Vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        public long? ScopeIdentity; public object ReturnValue; public List<string> TempTables = new List<string>();
        public bool InProc; public string ProcName; public int Depth;
    }

    sealed class ParamDef { public string Name; public SqlType Type; public string TypeName; public List<Tok> Default; public bool Output; }

    sealed class ProcDef
    {
        public string Name; public List<ParamDef> Params = new List<ParamDef>(); public List<Stmt> Body; public bool IsFunction; public SqlType Returns; public string Definition;
    }

    /// <summary>An argument of a procedure call.</summary>
    public sealed class Arg { public string Name; public object Value; public bool Output; public bool IsDefault; public SqlType ClientType; public string OutVar; }

    sealed class ColDef
    {
        public string Name; public SqlType Type; public bool Nullable = true, Identity; public long Seed = 1, Incr = 1;
        public string Default; public string Computed; public long DefaultId;
    }
    sealed class TableDef
    {
        public string Name; public bool Temp; public long Id; public List<ColDef> Cols = new List<ColDef>();
        public List<string> Pk; public string PkName; public List<KeyValuePair<string, List<string>>> Uniques = new List<KeyValuePair<string, List<string>>>();
        public List<string[]> Checks = new List<string[]>(); // name, expr, column
        public List<string[]> Fks = new List<string[]>();    // name, text
        public ColDef Col(string n) { return Cols.FirstOrDefault(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase)); }
    }

    public sealed partial class Session : ITranslateContext
    {
        [ThreadStatic] public static Session Current;
        static long txCounter = 1;

        public SqliteConnection Db; public string DbName; public string LoginName; public string LoginDb;
        public TdsWriter W = new TdsWriter();
        public int TranCount; byte[] txDescriptor;
        long? lastIdentity; long rowCount; int lastError; bool noCount; bool fmtOnly;
        Frame frame = new Frame();
        List<SqliteParameter> pending = new List<SqliteParameter>();
        List<List<ResultSet>> capture = new List<List<ResultSet>>();
        SqlError caught;
        int tableCounter;
        readonly Dictionary<string, ProcDef> procCache = new Dictionary<string, ProcDef>(StringComparer.OrdinalIgnoreCase);
        public BulkTarget Bulk;
        public List<SqlError> Errors = new List<SqlError>();
        public string BatchText;

        public string CurrentDb { get { return DbName; } }
        public string Login { get { return LoginName; } }

        // ------------------------------------------------------------ databases
        public void Open(string db)
        {
            string path = Server.DbPath(db);
            if (!File.Exists(path)) throw new SqlError(911, 16, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            if (Db != null) { if (TranCount > 0) { try { Exec("ROLLBACK"); } catch { } TranCount = 0; } Db.Close(); Db.Dispose(); }
            Db = new SqliteConnection("Data Source=" + path + ";Pooling=False;Version=3;Journal Mode=WAL");
            Db.Open();
            DbName = Server.DbDisplayName(db);
            Exec("PRAGMA busy_timeout=5000");
            Server.InitCatalog(Db);
            Catalog.CreateTempViews(this);
            procCache.Clear();
            OpenLinkedServers();
        }

        public void Exec(string sql, params object[] args)
        {
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@a" + i, args[i] ?? DBNull.Value));
                c.ExecuteNonQuery();
            }
        }
        public object Scalar(string sql, params object[] args)
        {
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@a" + i, args[i] ?? DBNull.Value));
                var r = c.ExecuteScalar();
                return r is DBNull ? null : r;
            }
        }
        public List<object[]> Rows(string sql, params object[] args)
        {
            var l = new List<object[]>();
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@a" + i, args[i] ?? DBNull.Value));
                using (var r = c.ExecuteReader())
                    while (r.Read()) { var row = new object[r.FieldCount]; for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i); l.Add(row); }
            }
            return l;
        }

        public void Reset(bool keepTransaction = false)
        {
            if (TranCount > 0 && !keepTransaction) { try { Exec("ROLLBACK"); } catch { } TranCount = 0; txDescriptor = null; }
            foreach (var r in Rows("SELECT name FROM temp.__tobjects WHERE type='U'")) { try { Exec("DROP TABLE temp." + Q((string)r[0])); } catch { } }
            Exec("DELETE FROM temp.__tobjects"); Exec("DELETE FROM temp.__tcolumns");
            frame = new Frame(); noCount = false; fmtOnly = false; lastIdentity = null;
            if (!string.Equals(DbName, LoginDb, StringComparison.OrdinalIgnoreCase) && Server.DbExists(LoginDb)) Open(LoginDb);
            else OpenLinkedServers();
        }

        static string Q(string n) { return "\"" + n.Replace("\"", "\"\"") + "\""; }

        // ------------------------------------------------------------ ITranslateContext
        public string Var(string name)
        {
            Variable v = FindVar(name);
            if (v == null) throw new SqlError(137, 15, "Must declare the scalar variable \"" + name + "\".");
            if (v.Table != null) return Q(v.Table);
            string p = "@p" + pending.Count;
            pending.Add(new SqliteParameter(p, Conv.ToStore(v.Value) ?? DBNull.Value));
            return p;
        }
        Variable FindVar(string name) { Variable v; return frame.Vars.TryGetValue(name, out v) ? v : null; }
        public string SysVar(string n)
        {
            switch (n)
            {
                case "IDENTITY": return lastIdentity == null ? "NULL" : lastIdentity.ToString();
                case "SCOPE_IDENTITY": return frame.ScopeIdentity == null ? "NULL" : frame.ScopeIdentity.ToString();
                case "ROWCOUNT": return rowCount.ToString();
                case "TRANCOUNT": return TranCount.ToString();
                case "ERROR": return lastError.ToString();
                case "VERSION": return "'" + Server.VersionString.Replace("'", "''") + "'";
                // @@SPID is fixed at 51 for every session in this stub, whereas SQL Server gives
                // each session its own id.
                case "SPID": return "51";
                case "SERVERNAME": return "'STANDIN'";
                case "SERVICENAME": return "'MSSQLSERVER'";
                case "FETCH_STATUS": return "-1";
                case "LANGUAGE": return "'us_english'";
                case "DATEFIRST": return "7";
                case "NESTLEVEL": return frame.Depth.ToString();
                case "MAX_PRECISION": return "38";
                // @@PROCID and @@OPTIONS always give 0 here, even inside a procedure or after SET
                // options change. SQL Server returns the object id of the running module and a
                // bitmask of the session's current SET options.
                case "PROCID": return "0";
                case "OPTIONS": return "0";
                case "LOCK_TIMEOUT": return "-1";
                case "TEXTSIZE": return "2147483647";
            }
            throw new SqlError(137, 15, "Must declare the scalar variable \"@@" + n + "\".");
        }
        public string ErrorInfo(string fn)
        {
            if (caught == null) return "NULL";
            switch (fn)
            {
                case "ERROR_MESSAGE": return "'" + caught.Message.Replace("'", "''") + "'";
                case "ERROR_NUMBER": return caught.Number.ToString();
                case "ERROR_SEVERITY": return caught.Class.ToString();
                case "ERROR_STATE": return caught.State.ToString();
                case "ERROR_LINE": return caught.Line.ToString();
                default: return caught.Proc == null ? "NULL" : "'" + caught.Proc + "'";
            }
        }
        public long? ObjectId(string name)
        {
            string n = name.Trim();
            bool temp = n.StartsWith("tempdb", StringComparison.OrdinalIgnoreCase) || LastPart(n).StartsWith("#");
            n = LastPart(n);
            object r = temp ? Scalar("SELECT object_id FROM temp.__tobjects WHERE name=@a0 AND type NOT IN ('TT')", n)
                            : Scalar("SELECT object_id FROM main.__objects WHERE name=@a0 AND type NOT IN ('TT') AND parent_object_id=0", n)
                              ?? Scalar("SELECT object_id FROM main.__objects WHERE name=@a0 AND type NOT IN ('TT')", n);
            return r == null ? (long?)null : Convert.ToInt64(r);
        }
        public long? TypeId(string name)
        {
            var r = Scalar("SELECT user_type_id FROM \"sys.types\" WHERE name=@a0", LastPart(name));
            return r == null ? (long?)null : Convert.ToInt64(r);
        }
        public bool IsUdf(string name) { return Scalar("SELECT 1 FROM main.__objects WHERE name=@a0 AND type='FN'", name) != null; }
        public object ObjectProperty(long id, string prop)
        {
            var t = (string)Scalar("SELECT type FROM \"__allobj\" WHERE object_id=@a0", id);
            if (t == null) return null;
            switch ((prop ?? "").ToLowerInvariant())
            {
                case "isusertable": return t == "U" ? 1L : 0L;
                case "isview": return t == "V" ? 1L : 0L;
                case "isprocedure": return t == "P" ? 1L : 0L;
                case "isscalarfunction": return t == "FN" ? 1L : 0L;
                case "istable": return t == "U" ? 1L : 0L;
            }
            // A property name not listed above gives 0 in this stub. SQL Server returns NULL for a
            // property it does not recognize, and answers many more properties than the five
            // handled here.
            return 0L;
        }
        public object ColLength(string table, string col)
        {
            var id = ObjectId(table); if (id == null) return null;
            var r = Rows("SELECT type_name, length FROM main.__columns WHERE object_id=@a0 AND name=@a1", id, col);
            if (r.Count == 0) return null;
            var t = SqlType.Parse((string)r[0][0]); long len = Convert.ToInt64(r[0][1]);
            return Catalog.MaxLength(t.Name, len);
        }
        public static string LastPart(string n)
        {
            var parts = n.Split('.');
            return parts[parts.Length - 1].Trim('[', ']', '"', ' ');
        }
        public static string LevelType(string s)
        {
            if (s == null) return null;
            s = s.Trim().ToUpperInvariant();
            return s == "USER" ? "SCHEMA" : s;
        }

        // ------------------------------------------------------------ batches
        /// <summary>Runs a batch of T-SQL; errors are written to the token stream.</summary>
        public void ExecBatch(string sql)
        {
            Current = this;
            frame = new Frame();
            try
            {
                if (sql.TrimStart().StartsWith("insert bulk", StringComparison.OrdinalIgnoreCase)) { Bulk = BulkTarget.Parse(this, sql); W.Done(0xFD, 0, 0); return; }
                BatchText = sql;
                var stmts = Parser.ParseBatch(sql);
                Run(stmts);
            }
            catch (SqlError e) { WriteError(e, 0xFD); }
            catch (Exception e) { WriteError(Map(e), 0xFD); }
            finally { DropFrameTables(frame); }
        }

        void WriteError(SqlError e, int doneTok)
        {
            lastError = e.Number;
            Errors.Add(e);
            W.Message(true, e.Number, e.State, e.Class, e.Message, e.Proc, e.Line);
            W.Done(doneTok, 0x02, 0);
        }

        public static SqlError Map(Exception e)
        {
            if (e is SqlError) return (SqlError)e;
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) return Map(e.InnerException);
            string m = e.Message ?? "";
            var inner = e.InnerException as SqlError;
            if (inner != null) return inner;
            int nl = m.IndexOf("\r\n"); string msg = m;
            if (m.Contains("UNIQUE constraint failed") || m.Contains("PRIMARY KEY"))
                return new SqlError(2627, 14, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key (" + Tail(m) + ").");
            if (m.Contains("NOT NULL constraint failed"))
            {
                string col = Tail(m); int dot = col.IndexOf('.');
                return new SqlError(515, 16, "Cannot insert the value NULL into column '" + (dot >= 0 ? col.Substring(dot + 1) : col) + "', table '" + (dot >= 0 ? col.Substring(0, dot) : "") + "'; column does not allow nulls. INSERT fails.");
            }
            if (m.Contains("CHECK constraint failed") || m.Contains("FOREIGN KEY constraint failed"))
                return new SqlError(547, 16, "The statement conflicted with a CHECK or FOREIGN KEY constraint (" + Tail(m) + ").");
            if (m.Contains("no such table")) return new SqlError(208, 16, "Invalid object name '" + Tail(m) + "'.");
            if (m.Contains("no such column")) return new SqlError(207, 16, "Invalid column name '" + Tail(m) + "'.");
            if (m.Contains("no such function")) return new SqlError(195, 15, "'" + Tail(m) + "' is not a recognized built-in function name.");
            if (m.Contains("syntax error") || m.Contains("incomplete input")) return new SqlError(102, 15, "Incorrect syntax (" + m.Replace("\r\n", " ") + ").");
            if (m.Contains("database is locked") || m.Contains("busy")) return new SqlError(1205, 13, "Transaction was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.");
            if (m.Contains("already exists")) return new SqlError(2714, 16, "There is already an object named '" + Tail(m) + "' in the database.");
            if (m.Contains("ambiguous column")) return new SqlError(209, 16, "Ambiguous column name '" + Tail(m) + "'.");
            return new SqlError(50000, 16, m.Replace("\r\n", " "));
        }
        static string Tail(string m)
        {
            int i = m.LastIndexOf(": ");
            string s = i >= 0 ? m.Substring(i + 2) : m;
            return s.Trim().Trim('\'', '"');
        }

        void DropFrameTables(Frame f)
        {
            foreach (var t in f.TempTables)
            {
                try { Exec("DROP TABLE IF EXISTS temp." + Q(t)); Exec("DELETE FROM temp.__tcolumns WHERE object_id IN (SELECT object_id FROM temp.__tobjects WHERE name=@a0)", t); Exec("DELETE FROM temp.__tobjects WHERE name=@a0", t); } catch { }
            }
            f.TempTables.Clear();
        }

        int DoneTok { get { return frame.InProc ? 0xFF : 0xFD; } }

        Flow Run(List<Stmt> stmts)
        {
            foreach (var s in stmts)
            {
                if (dry)
                {
                    try { Run(s); }
                    catch (Exception e) { var m = Map(e); Problems.Add((frame.ProcName ?? "?") + " line " + (m.Line > 1 ? m.Line : s.Line) + ": Msg " + m.Number + ": " + m.Message); }
                    continue;
                }
                var f = Run(s);
                if (f != Flow.Normal) return f;
            }
            return Flow.Normal;
        }

        Flow Run(Stmt s)
        {
            if (s is BlockStmt) return Run(((BlockStmt)s).Body);
            if (dry && s is IfStmt) { var i2 = (IfStmt)s; Cond(i2.Cond); Run(new List<Stmt> { i2.Then }); if (i2.Else != null) Run(new List<Stmt> { i2.Else }); return Flow.Normal; }
            if (dry && s is WhileStmt) { var w2 = (WhileStmt)s; Cond(w2.Cond); Run(new List<Stmt> { w2.Body }); return Flow.Normal; }
            if (dry && s is TryStmt) { Run(((TryStmt)s).Try.Body); Run(((TryStmt)s).Catch.Body); return Flow.Normal; }
            if (s is IfStmt)
            {
                var i = (IfStmt)s;
                if (Cond(i.Cond)) return Run(i.Then);
                return i.Else != null ? Run(i.Else) : Flow.Normal;
            }
            if (s is WhileStmt)
            {
                var w = (WhileStmt)s; int guard = 0;
                while (Cond(w.Cond))
                {
                    // A WHILE loop that runs more than 10,000,000 times stops with error 50000
                    // here. SQL Server puts no such cap on loop iterations.
                    if (++guard > 10000000) throw new SqlError(50000, 16, "WHILE loop runs too long.");
                    var f = Run(w.Body);
                    if (f == Flow.Break) break;
                    if (f == Flow.Return) return f;
                }
                return Flow.Normal;
            }
            if (s is TryStmt)
            {
                var t = (TryStmt)s;
                tryDepth++;
                try { var fl = Run(t.Try.Body); tryDepth--; return fl; }
                catch (Exception e)
                {
                    var err = Map(e);
                    tryDepth--;
                    caught = err;
                    var f = Run(t.Catch.Body);
                    return f;
                }
            }
            var ss = (SimpleStmt)s;
            if (dry) { var k0 = ss.Kw; if (k0 == "RAISERROR" || k0 == "THROW" || k0 == "PRINT" || k0 == "USE" || k0 == "BEGIN" || k0 == "COMMIT" || k0 == "ROLLBACK" || k0 == "SAVE" || k0 == "RETURN" && ss.T.Count == 1 || k0 == "BREAK" || k0 == "CONTINUE") return Flow.Normal;
                if ((k0 == "CREATE" || k0 == "ALTER" || k0 == "TRUNCATE") && !ss.T.Any(x => x.S.StartsWith("#")) || k0 == "DROP") return Flow.Normal; }
            try { return ExecSimple(ss); }
            catch (SqlError e) { if (e.Line <= 1) e.Line = ss.Line; if (e.Proc == null && frame.InProc) e.Proc = frame.ProcName; throw; }
            catch (SqliteException e) { var m = Map(e); m.Line = ss.Line; if (frame.InProc) m.Proc = frame.ProcName; throw m; }
        }

        bool Cond(List<Tok> cond)
        {
            var v = Eval(new List<Tok> { new Tok(TK.Ident, "CASE"), new Tok(TK.Ident, "WHEN") }.Concat(cond).Concat(new[] { new Tok(TK.Ident, "THEN"), new Tok(TK.Num, "1"), new Tok(TK.Ident, "ELSE"), new Tok(TK.Num, "0"), new Tok(TK.Ident, "END") }).ToList());
            return Conv.ToLong(v) == 1;
        }

        /// <summary>Evaluates an expression (through SQLite unless it is a literal or variable).</summary>
        public object Eval(List<Tok> e)
        {
            if (e.Count == 1)
            {
                var t = e[0];
                if (t.K == TK.Str) return t.S;
                if (t.K == TK.Num) { long l; if (long.TryParse(t.S, out l)) return l; return double.Parse(t.S, System.Globalization.CultureInfo.InvariantCulture); }
                if (t.Is("NULL")) return null;
                if (t.K == TK.Var && !t.S.StartsWith("@@")) { var v = FindVar(t.S); if (v != null && v.Table == null) return Conv.ToStore(v.Value); }
            }
            pending = new List<SqliteParameter>();
            var tr = new Translator(this);
            string sql = "SELECT " + tr.Translate(e);
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                foreach (var p in pending) c.Parameters.Add(p);
                try
                {
                    using (var r = c.ExecuteReader())
                    {
                        if (!r.Read()) return null;
                        return r.IsDBNull(0) ? null : r.GetValue(0);
                    }
                }
                catch (SqliteException ex) { throw Map(ex); }
            }
        }

        void SetVar(string name, object value)
        {
            var v = FindVar(name);
            if (v == null) throw new SqlError(137, 15, "Must declare the scalar variable \"" + name + "\".");
            v.Value = v.Type == null ? Conv.ToStore(value) : Conv.Coerce(Conv.ToStore(value), v.Type);
        }

        // ------------------------------------------------------------ queries
        public ResultSet Query(string sql, List<SelItem> items, List<SqliteParameter> ps)
        {
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                foreach (var p in ps) c.Parameters.Add(p);
                try
                {
                    using (var r = c.ExecuteReader())
                        return Catalog.ReadResult(r, items);
                }
                catch (SqliteException ex) { throw Map(ex); }
            }
        }

        int NonQuery(string sql, List<SqliteParameter> ps)
        {
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                foreach (var p in ps) c.Parameters.Add(p);
                if (dry) c.CommandText = "EXPLAIN " + sql;
                try { return c.ExecuteNonQuery(); }
                catch (SqliteException ex) { throw Map(ex); }
            }
        }

        public void SendResult(ResultSet rs)
        {
            rowCount = rs.Rows.Count;
            if (dry) return;
            if (capture.Count > 0) { capture[capture.Count - 1].Add(rs); return; }
            var cols = rs.Columns.Select(c => new TdsColumn { Name = c.Name, Type = TdsWriter.WireType(c.Type), Identity = c.Identity }).ToList();
            W.ColMetadata(cols);
            if (!fmtOnly) foreach (var row in rs.Rows) W.Row(cols, row);
            W.Done(DoneTok, 0x10, fmtOnly ? 0 : rs.Rows.Count);
        }

        void DoneCount(long n)
        {
            rowCount = n;
            if (capture.Count > 0) return;
            W.Done(DoneTok, noCount ? 0 : 0x10, n, 0xC3);
        }

        // ------------------------------------------------------------ simple statements
        Flow ExecSimple(SimpleStmt s)
        {
            var t = s.T;
            if (t.Count == 0) return Flow.Normal;
            string kw = s.Kw;
            // The procedure-name-without-EXEC form is taken for any statement that starts with a
            // non-keyword identifier, not only for the first statement of a batch as SQL Server
            // requires.
            if (t[0].K == TK.Ident && !IsKeywordStart(kw) && s.T.Count >= 1 && (t.Count == 1 || t[1].K != TK.Op))
            {
                // a batch may start with a procedure name without EXEC
                return ExecProcStatement(t, 0);
            }
            switch (kw)
            {
                case "SELECT": ExecSelect(t); return Flow.Normal;
                case "WITH": RunDml(t, true); return Flow.Normal;
                case "INSERT": ExecInsert(t); return Flow.Normal;
                case "UPDATE": ExecUpdate(t); return Flow.Normal;
                case "DELETE": ExecDelete(t); return Flow.Normal;
                case "DECLARE": ExecDeclare(t); return Flow.Normal;
                case "SET": ExecSet(t); return Flow.Normal;
                case "RETURN":
                    if (t.Count > 1) frame.ReturnValue = Eval(t.GetRange(1, t.Count - 1));
                    return Flow.Return;
                case "BREAK": return Flow.Break;
                case "CONTINUE": return Flow.Continue;
                case "EXEC": case "EXECUTE": return ExecProcStatement(t, 1);
                case "PRINT":
                    // PRINT output is dropped while results are captured for INSERT ... EXEC. SQL
                    // Server still sends those messages to the client.
                    if (capture.Count == 0) W.Message(false, 0, 1, 0, Conv.ToStr(Eval(t.GetRange(1, t.Count - 1))) ?? "", frame.ProcName, s.Line);
                    return Flow.Normal;
                case "RAISERROR": RaisError(t); return Flow.Normal;
                case "THROW":
                    {
                        if (t.Count == 1) { if (caught != null) throw caught; throw new SqlError(10704, 16, "THROW without parameters must be inside a CATCH block."); }
                        var args = TokUtil.SplitCommas(t.GetRange(1, t.Count - 1));
                        throw new SqlError((int)Conv.ToLong(Eval(args[0])), 16, Conv.ToStr(Eval(args[1]))) { State = (int)Conv.ToLong(Eval(args[2])) };
                    }
                case "BEGIN": BeginTran(); return Flow.Normal;
                case "COMMIT": Commit(); return Flow.Normal;
                case "ROLLBACK":
                    {
                        int k = 1;
                        if (k < t.Count && (t[k].Is("TRAN") || t[k].Is("TRANSACTION") || t[k].Is("WORK"))) k++;
                        if (k < t.Count && savepoints.Contains(t[k].S)) { Exec("ROLLBACK TO " + Q("sp_" + t[k].S)); return Flow.Normal; }
                        Rollback(); return Flow.Normal;
                    }
                case "SAVE":
                    {
                        string n = t[t.Count - 1].S; savepoints.Add(n);
                        if (TranCount > 0) Exec("SAVEPOINT " + Q("sp_" + n));
                        return Flow.Normal;
                    }
                case "CREATE": case "ALTER": case "DROP": case "TRUNCATE":
                    if (fmtOnly) return Flow.Normal;
                    Ddl(t); return Flow.Normal;
                case "USE":
                    {
                        int k = 1; string db = TokUtil.ReadName(t, ref k, out _);
                        if (!Server.DbExists(db)) throw new SqlError(911, 16, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
                        Open(db);
                        if (capture.Count == 0) { W.EnvChange(1, DbName, ""); W.Message(false, 5701, 2, 0, "Changed database context to '" + DbName + "'.", null, s.Line); }
                        return Flow.Normal;
                    }
                // These statements are accepted and do nothing in this stub. No permissions
                // change, no checkpoint is taken, and WAITFOR DELAY returns at once instead of
                // pausing as it does in SQL Server.
                case "GRANT": case "DENY": case "REVOKE": case "CHECKPOINT": case "WAITFOR": return Flow.Normal;
                case "DBCC": Dbcc(t); return Flow.Normal;
                // GOTO, MERGE and the cursor statements fail with error 50000 here, while SQL
                // Server runs them.
                case "GOTO": throw new SqlError(50000, 16, "GOTO is not supported by this server.");
                case "MERGE": throw new SqlError(50000, 16, "MERGE is not supported by this server.");
                case "OPEN": case "FETCH": case "CLOSE": case "DEALLOCATE": throw new SqlError(50000, 16, "Cursors are not supported by this server.");
            }
            throw new SqlError(102, 15, "Incorrect syntax near '" + t[0].S + "'.");
        }
        readonly HashSet<string> savepoints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        static bool IsKeywordStart(string kw)
        {
            switch (kw)
            {
                case "SELECT": case "WITH": case "INSERT": case "UPDATE": case "DELETE": case "DECLARE": case "SET": case "RETURN": case "BREAK": case "CONTINUE":
                case "EXEC": case "EXECUTE": case "PRINT": case "RAISERROR": case "THROW": case "BEGIN": case "COMMIT": case "ROLLBACK": case "SAVE": case "CREATE":
                case "ALTER": case "DROP": case "TRUNCATE": case "USE": case "GRANT": case "DENY": case "REVOKE": case "CHECKPOINT": case "WAITFOR": case "DBCC":
                case "GOTO": case "MERGE": case "OPEN": case "FETCH": case "CLOSE": case "DEALLOCATE": return true;
            }
            return false;
        }

        void RaisError(List<Tok> t)
        {
            int k = 1;
            List<Tok> inner;
            if (t[k].K == TK.LP) { int c = TokUtil.Close(t, k); inner = t.GetRange(k + 1, c - k - 1); }
            else inner = t.GetRange(k, t.Count - k);
            var args = TokUtil.SplitCommas(inner);
            object m = Eval(args[0]);
            int sev = args.Count > 1 ? (int)Conv.ToLong(Eval(args[1])) : 16;
            int state = args.Count > 2 ? (int)Conv.ToLong(Eval(args[2])) : 1;
            int number = 50000; string msg;
            if (m is long) { number = (int)(long)m; msg = "Error " + number + "."; }
            else msg = Conv.ToStr(m) ?? "";
            var vals = args.Skip(3).Select(a => Eval(a)).ToList();
            // Printf consumes width, precision and flag characters but ignores them, and prints
            // every d, s, i, u, x, X and o specifier as the plain text of the value. So '%5d' with
            // 42 gives "42" here, where SQL Server pads it to "   42" (and %x gives hex there). A
            // missing value prints as nothing, and a null value prints as "(null)".
            msg = Printf(msg, vals);
            lastError = number;
            var err = new SqlError(number, sev, msg) { State = state, Proc = frame.ProcName };
            if (sev <= 10) { if (capture.Count == 0) W.Message(false, number, state, sev, msg, frame.ProcName, t[0].Line); return; }
            if (insideTry()) throw err;
            err.Line = t[0].Line;
            W.Message(true, number, state, sev, msg, frame.ProcName, t[0].Line);
            if (sev >= 20) throw err;
        }
        bool insideTry() { return tryDepth > 0; }
        int tryDepth;
        public bool dry; public List<string> Problems = new List<string>();

        static string Printf(string fmt, List<object> vals)
        {
            var sb = new StringBuilder(); int vi = 0;
            for (int i = 0; i < fmt.Length; i++)
            {
                if (fmt[i] == '%' && i + 1 < fmt.Length)
                {
                    int j = i + 1;
                    while (j < fmt.Length && "-+ #0123456789.lhI".IndexOf(fmt[j]) >= 0) j++;
                    if (j < fmt.Length && "dsiuxXo".IndexOf(fmt[j]) >= 0) { sb.Append(vi < vals.Count ? Conv.ToStr(vals[vi++]) ?? "(null)" : ""); i = j; continue; }
                    if (fmt[i + 1] == '%') { sb.Append('%'); i++; continue; }
                }
                sb.Append(fmt[i]);
            }
            return sb.ToString();
        }

        void Dbcc(List<Tok> t)
        {
            // Only DBCC CHECKIDENT with a third argument acts, and it writes that value straight
            // into sqlite_sequence for the table. Every other DBCC command, and CHECKIDENT without
            // a new value, does nothing and sends no message. SQL Server would report the current
            // identity value for those.
            if (t.Count > 1 && t[1].Is("CHECKIDENT") && t.Count > 2 && t[2].K == TK.LP)
            {
                var args = TokUtil.SplitCommas(t.GetRange(3, TokUtil.Close(t, 2) - 3));
                string table = LastPart(Conv.ToStr(Eval(args[0])));
                if (args.Count > 2) { long v = Conv.ToLong(Eval(args[2])); Exec("DELETE FROM sqlite_sequence WHERE name=@a0", table); Exec("INSERT INTO sqlite_sequence(name, seq) VALUES(@a0,@a1)", table, v); }
            }
        }

        // ---- SELECT
        static readonly HashSet<string> SelEnd = new HashSet<string> { "FROM", "WHERE", "GROUP", "ORDER", "UNION", "HAVING", "INTO", "OPTION", "EXCEPT", "INTERSECT" };

        void ExecSelect(List<Tok> t)
        {
            // item boundaries of the top-level select list
            int k = 1;
            if (k < t.Count && (t[k].Is("DISTINCT") || t[k].Is("ALL"))) k++;
            if (k < t.Count && t[k].Is("TOP")) { k = t[k + 1].K == TK.LP ? TokUtil.Close(t, k + 1) + 1 : k + 2; if (k < t.Count && t[k].Is("PERCENT")) k++; }
            bool assign = k + 1 < t.Count && t[k].K == TK.Var && !t[k].S.StartsWith("@@") && t[k + 1].K == TK.Op && (t[k + 1].S == "=" || t[k + 1].S.Length == 2 && t[k + 1].S[1] == '=');
            int intoIdx = -1;
            {
                int d = 0;
                for (int m = 1; m < t.Count; m++)
                {
                    if (t[m].K == TK.LP) d++; else if (t[m].K == TK.RP) d--;
                    else if (d == 0 && t[m].Is("INTO")) { intoIdx = m; break; }
                    else if (d == 0 && t[m].Is("FROM")) break;
                }
            }
            if (assign)
            {
                var toks = new List<Tok>(t); var targets = new List<KeyValuePair<string, string>>();
                int d = 0; bool itemStart = true;
                for (int m = k; m < toks.Count; m++)
                {
                    var x = toks[m];
                    if (x.K == TK.LP) d++; else if (x.K == TK.RP) d--;
                    if (d == 0 && x.K == TK.Ident && SelEnd.Contains(x.U)) break;
                    if (itemStart && d == 0 && x.K == TK.Var && m + 1 < toks.Count && toks[m + 1].K == TK.Op && (toks[m + 1].S == "=" || toks[m + 1].S.EndsWith("=")))
                    {
                        targets.Add(new KeyValuePair<string, string>(x.S, toks[m + 1].S));
                        toks.RemoveRange(m, 2); m--; itemStart = false; continue;
                    }
                    itemStart = d == 0 && x.K == TK.Comma;
                }
                pending = new List<SqliteParameter>();
                var tr = new Translator(this);
                string sql = tr.Translate(toks);
                var rs = Query(sql, null, pending);
                rowCount = rs.Rows.Count;
                if (rs.Rows.Count > 0)
                {
                    var row = rs.Rows[rs.Rows.Count - 1];
                    for (int i = 0; i < targets.Count && i < row.Length; i++)
                    {
                        object v = row[i];
                        string op = targets[i].Value;
                        if (op != "=")
                        {
                            var cur = Conv.ToStore(FindVar(targets[i].Key)?.Value);
                            v = Compound(cur, op, v);
                        }
                        SetVar(targets[i].Key, v);
                    }
                }
                return;
            }
            if (intoIdx > 0)
            {
                int k2 = intoIdx + 1; string target = TokUtil.ReadName(t, ref k2, out _);
                var toks = new List<Tok>(t); toks.RemoveRange(intoIdx, k2 - intoIdx);
                pending = new List<SqliteParameter>();
                var tr = new Translator(this);
                var rs = Query(tr.Translate(toks), tr.Items, pending);
                var def = new TableDef { Name = target, Temp = target.StartsWith("#") };
                foreach (var c in rs.Columns) def.Cols.Add(new ColDef { Name = c.Name, Type = c.Type, Identity = c.Identity });
                Catalog.CreateTable(this, def);
                InsertRows(def.Name, def.Temp, rs.Columns.Select(c => c.Name).ToList(), rs.Rows, true);
                DoneCount(rs.Rows.Count);
                return;
            }
            pending = new List<SqliteParameter>();
            var tr2 = new Translator(this);
            string q = tr2.Translate(t);
            if (Server.Verbose) Console.Error.WriteLine("  sqlite> " + q);
            var res = Query(q, tr2.Items, pending);
            SendResult(res);
        }

        static object Compound(object cur, string op, object v)
        {
            if (cur == null || v == null) return null;
            switch (op)
            {
                case "+=": return new FAdd().Invoke(new[] { cur, v });
                case "-=": return cur is long && v is long ? (object)((long)cur - (long)v) : Conv.ToDouble(cur) - Conv.ToDouble(v);
                case "*=": return cur is long && v is long ? (object)((long)cur * (long)v) : Conv.ToDouble(cur) * Conv.ToDouble(v);
                case "/=": return cur is long && v is long ? (object)((long)cur / (long)v) : Conv.ToDouble(cur) / Conv.ToDouble(v);
            }
            return v;
        }

        /// <summary>Inserts rows (store values) into a table by column names.</summary>
        public int InsertRows(string table, bool temp, List<string> cols, List<object[]> rows, bool keepIdentity)
        {
            if (rows.Count == 0 || dry) return 0;
            var def = Catalog.LoadTable(this, table, temp);
            var use = new List<int>();
            for (int i = 0; i < cols.Count; i++)
            {
                var cd = def?.Col(cols[i]);
                if (cd != null && cd.Identity && !keepIdentity) continue;
                if (cd != null && cd.Computed != null) continue;
                use.Add(i);
            }
            string sql = "INSERT INTO " + (temp ? "temp." : "main.") + Q(def?.Name ?? table) + "(" + string.Join(",", use.Select(i => Q(cols[i]))) + ") VALUES (" + string.Join(",", use.Select(i => "@c" + i)) + ")";
            if (use.Count == 0) sql = "INSERT INTO " + (temp ? "temp." : "main.") + Q(def?.Name ?? table) + " DEFAULT VALUES";
            int n = 0;
            using (var c = Db.CreateCommand())
            {
                c.CommandText = sql;
                foreach (var row in rows)
                {
                    c.Parameters.Clear();
                    foreach (var i in use)
                    {
                        object v = row[i];
                        var cd = def?.Col(cols[i]);
                        if (v is DefaultMarker) v = null;
                        v = Conv.ToStore(v);
                        if (cd != null && v != null) v = Conv.Coerce(v, cd.Type);
                        c.Parameters.Add(new SqliteParameter("@c" + i, v ?? DBNull.Value));
                    }
                    try { n += c.ExecuteNonQuery(); }
                    catch (SqliteException ex) { throw Map(ex); }
                }
            }
            if (def != null && def.Cols.Any(x => x.Identity)) NoteIdentity();
            return n;
        }

        /// <summary>@@IDENTITY and SCOPE_IDENTITY() take the id of the row just inserted.</summary>
        void NoteIdentity()
        {
            lastIdentity = Convert.ToInt64(Scalar("SELECT last_insert_rowid()"));
            frame.ScopeIdentity = lastIdentity;
        }

        // ---- INSERT / UPDATE / DELETE
        void ExecInsert(List<Tok> t)
        {
            if (fmtOnly) return;
            int k = 1;
            // INSERT TOP is rejected with error 50000 here, although SQL Server supports it.
            // DELETE TOP is rejected the same way in ExecDelete.
            if (k < t.Count && t[k].Is("TOP")) throw new SqlError(50000, 16, "INSERT TOP is not supported by this server.");
            var toks = new List<Tok>(t);
            if (!toks[1].Is("INTO")) toks.Insert(1, new Tok(TK.Ident, "INTO"));
            k = 2;
            string target = TokUtil.ReadName(toks, ref k, out _);
            List<string> cols = null;
            if (k < toks.Count && toks[k].K == TK.LP)
            {
                int c = TokUtil.Close(toks, k);
                cols = TokUtil.SplitCommas(toks.GetRange(k + 1, c - k - 1)).Select(x => x.Last().S).ToList();
                k = c + 1;
            }
            bool temp; string real = ResolveTable(target, out temp);
            if (k < toks.Count && (toks[k].Is("EXEC") || toks[k].Is("EXECUTE")))
            {
                capture.Add(new List<ResultSet>());
                List<ResultSet> got;
                try { ExecProcStatement(toks, k + 1); }
                finally { got = capture[capture.Count - 1]; capture.RemoveAt(capture.Count - 1); }
                var def = Catalog.LoadTable(this, real, temp);
                var names = cols ?? def.Cols.Where(c => !c.Identity).Select(c => c.Name).ToList();
                int total = 0;
                foreach (var rs in got) total += InsertRows(real, temp, names, rs.Rows, false);
                DoneCount(total);
                return;
            }
            string returning = null;
            if (k < toks.Count && toks[k].Is("OUTPUT"))
            {
                // OUTPUT inserted.column [AS alias], ... becomes SQLite's RETURNING, one row per inserted row
                int end = k + 1;
                while (end < toks.Count && !(toks[end].Is("SELECT") || toks[end].Is("VALUES") || toks[end].Is("DEFAULT"))) end++;
                var items = new List<string>();
                foreach (var item in TokUtil.SplitCommas(toks.GetRange(k + 1, end - k - 1)))
                {
                    // Only plain inserted.column items, with an optional AS alias, are accepted.
                    // SQL Server also allows expressions, inserted.*, deleted columns in other
                    // statements, and OUTPUT ... INTO a table; here those all fail with error
                    // 50000.
                    if (item.Count < 3 || !item[0].Is("inserted") || item[1].K != TK.Dot || (item.Count != 3 && !(item.Count == 5 && item[3].Is("AS"))))
                        throw new SqlError(50000, 16, "Only OUTPUT inserted.column [AS alias] is supported by this server.");
                    items.Add(Q(item[2].S) + " AS " + Q(item[item.Count - 1].S));
                }
                returning = " RETURNING " + string.Join(", ", items);
                toks.RemoveRange(k, end - k);
            }
            if (k < toks.Count && toks[k].Is("VALUES")) ConvertToIntegerColumns(toks, k + 1, cols, Catalog.LoadTable(this, real, temp));
            pending = new List<SqliteParameter>();
            var tr = new Translator(this);
            string sql = tr.Translate(toks);
            if (returning != null && !dry)
            {
                var rs = Query(sql + returning, null, pending);
                if (rs.Rows.Count > 0 && Catalog.HasIdentity(this, real, temp)) NoteIdentity();
                SendResult(rs);
                return;
            }
            if (Server.Verbose) Console.Error.WriteLine("  sqlite> " + sql);
            int n = NonQuery(sql, pending);
            if (n > 0 && Catalog.HasIdentity(this, real, temp)) NoteIdentity();
            DoneCount(n);
        }

        /// <summary>
        /// INSERT ... VALUES converts each value for an integer column to the column's type, as SQL
        /// Server does (text that is no number fails with error 245): the rows from VALUES at k on
        /// get CONVERT(type, value) around such values.
        /// </summary>
        static void ConvertToIntegerColumns(List<Tok> toks, int k, List<string> cols, TableDef def)
        {
            if (def == null) return;
            var names = cols ?? def.Cols.Where(c => !c.Identity && c.Computed == null).Select(c => c.Name).ToList();
            while (k < toks.Count && toks[k].K == TK.LP)
            {
                int close = TokUtil.Close(toks, k);
                var items = TokUtil.SplitCommas(toks.GetRange(k + 1, close - k - 1));
                var row = new List<Tok>();
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0) row.Add(new Tok(TK.Comma, ","));
                    var cd = i < names.Count ? def.Col(names[i]) : null;
                    bool convert = cd != null && cd.Type.IsInteger && !(items[i].Count == 1 && items[i][0].Is("DEFAULT"));
                    if (convert) row.AddRange(new[] { new Tok(TK.Ident, "CONVERT"), new Tok(TK.LP, "("), new Tok(TK.Ident, cd.Type.Name), new Tok(TK.Comma, ",") });
                    row.AddRange(items[i]);
                    if (convert) row.Add(new Tok(TK.RP, ")"));
                }
                toks.RemoveRange(k + 1, close - k - 1);
                toks.InsertRange(k + 1, row);
                k = TokUtil.Close(toks, k) + 1;
                if (k < toks.Count && toks[k].K == TK.Comma) k++;
            }
        }

        /// <summary>Maps a T-SQL table name (#temp, @tablevar, dbo.X) to the SQLite table.</summary>
        string ResolveTable(string name, out bool temp)
        {
            temp = false;
            if (name.StartsWith("@"))
            {
                var v = FindVar(name);
                if (v == null || v.Table == null) throw new SqlError(1087, 15, "Must declare the table variable \"" + name + "\".");
                temp = true; return v.Table;
            }
            if (name.StartsWith("#")) { temp = true; return name; }
            return name;
        }

        sealed class TableRef { public string Name, Alias; public int NameIdx, NameEnd; }

        static List<TableRef> FromRefs(List<Tok> t, int from, int end)
        {
            var r = new List<TableRef>(); int d = 0;
            for (int i = from; i < end; i++)
            {
                var x = t[i];
                if (x.K == TK.LP) { d++; continue; }
                if (x.K == TK.RP) { d--; continue; }
                bool start = (i == from) || (x.K != TK.Comma && (t[i - 1].Is("JOIN") || t[i - 1].K == TK.Comma || t[i - 1].Is("FROM") || (t[i - 1].K == TK.LP && (i < 2 || !t[i - 2].IsName))));
                if (i == from) continue;
                if (start && (x.IsName || x.K == TK.Var) && !x.Is("SELECT"))
                {
                    int k = i; var tr = new TableRef { NameIdx = i };
                    tr.Name = TokUtil.ReadName(t, ref k, out _);
                    tr.NameEnd = k;
                    if (k < end && t[k].Is("AS")) k++;
                    if (k < end && t[k].IsName && !IsJoinKw(t[k])) { tr.Alias = t[k].S; }
                    r.Add(tr);
                }
            }
            return r;
        }
        static bool IsJoinKw(Tok k)
        {
            if (k.K != TK.Ident) return false;
            switch (k.U) { case "INNER": case "LEFT": case "RIGHT": case "FULL": case "CROSS": case "JOIN": case "ON": case "WHERE": case "OUTER": case "GROUP": case "ORDER": case "WITH": case "OPTION": case "UNION": return true; }
            return false;
        }

        void ExecUpdate(List<Tok> t)
        {
            if (fmtOnly) return;
            var toks = new List<Tok>(t);
            int k = 1;
            // The TOP clause of an UPDATE is removed, so every row matching the WHERE clause is
            // updated. SQL Server updates at most the given number of rows.
            if (toks[k].Is("TOP")) toks.RemoveRange(k, toks[k + 1].K == TK.LP ? TokUtil.Close(toks, k + 1) - k + 1 : 2);
            string target = TokUtil.ReadName(toks, ref k, out _);
            int setIdx = TokUtil.IndexOfKw(toks, "SET", k);
            int fromIdx = TokUtil.IndexOfKw(toks, "FROM", setIdx);
            int whereIdx = TokUtil.IndexOfKw(toks, "WHERE", fromIdx > 0 ? fromIdx : setIdx);
            // strip qualifiers on SET targets
            int setEnd = fromIdx > 0 ? fromIdx : whereIdx > 0 ? whereIdx : toks.Count;
            var assigns = TokUtil.SplitCommas(toks.GetRange(setIdx + 1, setEnd - setIdx - 1));
            var newAssign = new List<Tok>();
            var varAssigns = new List<KeyValuePair<string, List<Tok>>>();
            foreach (var a in assigns)
            {
                int eq = a.FindIndex(x => x.K == TK.Op && (x.S == "=" || x.S == "+=" || x.S == "-=" || x.S == "*=" || x.S == "/="));
                if (eq < 0) throw new SqlError(102, 15, "Incorrect syntax near 'SET'.");
                // SET @var = ... inside an UPDATE fails here with error 50000. SQL Server allows
                // assigning variables, and columns and variables together, in the SET list.
                if (a[0].K == TK.Var) throw new SqlError(50000, 16, "Assigning variables in UPDATE is not supported by this server.");
                var col = a[eq - 1];
                var rhs = a.GetRange(eq + 1, a.Count - eq - 1);
                if (newAssign.Count > 0) newAssign.Add(new Tok(TK.Comma, ","));
                newAssign.Add(col); newAssign.Add(new Tok(TK.Op, "="));
                if (a[eq].S != "=")
                {
                    newAssign.Add(col); newAssign.Add(new Tok(TK.Op, a[eq].S.Substring(0, 1)));
                    newAssign.Add(new Tok(TK.LP, "(")); newAssign.AddRange(rhs); newAssign.Add(new Tok(TK.RP, ")"));
                }
                else newAssign.AddRange(rhs);
            }
            bool temp; string real = ResolveTable(target, out temp);
            List<Tok> outT = new List<Tok> { toks[0] };
            if (fromIdx < 0)
            {
                outT.Add(new Tok(target.StartsWith("@") ? TK.Var : TK.QIdent, target.StartsWith("@") ? target : real));
                outT.Add(toks[setIdx]); outT.AddRange(newAssign);
                if (whereIdx > 0) outT.AddRange(toks.GetRange(whereIdx, toks.Count - whereIdx));
            }
            else
            {
                int fromEnd = whereIdx > 0 ? whereIdx : toks.Count;
                var fromPart = toks.GetRange(fromIdx, fromEnd - fromIdx);
                var refs = FromRefs(fromPart, 0, fromPart.Count);
                var me = refs.FirstOrDefault(r => string.Equals(r.Alias, target, StringComparison.OrdinalIgnoreCase))
                      ?? refs.FirstOrDefault(r => r.Alias == null && string.Equals(r.Name, target, StringComparison.OrdinalIgnoreCase));
                string realTable = real, joinAlias;
                if (me == null) throw new SqlError(4104, 16, "The multi-part identifier \"" + target + "\" could not be bound.");
                var fp = new List<Tok>(fromPart);
                if (me.Alias != null)
                {
                    realTable = ResolveTable(me.Name, out temp);
                    joinAlias = me.Alias;
                }
                else
                {
                    joinAlias = "__u";
                    // rename the table in FROM and its qualified references
                    for (int i = 0; i < fp.Count - 1; i++)
                        if (i != me.NameIdx && fp[i].IsName && string.Equals(fp[i].S, target, StringComparison.OrdinalIgnoreCase) && fp[i + 1].K == TK.Dot && (i == 0 || fp[i - 1].K != TK.Dot))
                            fp[i] = new Tok(TK.Ident, "__u");
                    fp.Insert(me.NameEnd, new Tok(TK.Ident, "__u"));
                    fp.Insert(me.NameEnd, new Tok(TK.Ident, "AS"));
                }
                Func<Tok> tgt = () => target.StartsWith("@") ? new Tok(TK.Var, target) : new Tok(TK.QIdent, realTable);
                Func<string, List<Tok>> rowidOf = (n) => new List<Tok> { n.StartsWith("@") ? new Tok(TK.Var, n) : new Tok(TK.QIdent, n), new Tok(TK.Dot, "."), new Tok(TK.Ident, "rowid") };
                var whereToks = whereIdx > 0 ? toks.GetRange(whereIdx + 1, toks.Count - whereIdx - 1) : null;
                var fromBody = fp.GetRange(1, fp.Count - 1); // without FROM
                outT.Add(tgt()); outT.Add(toks[setIdx]);
                bool firstSet = true;
                foreach (var a in TokUtil.SplitCommas(newAssign))
                {
                    if (!firstSet) outT.Add(new Tok(TK.Comma, ","));
                    firstSet = false;
                    int eq = a.FindIndex(x => x.IsOp("="));
                    outT.Add(a[eq - 1]); outT.Add(new Tok(TK.Op, "="));
                    outT.Add(new Tok(TK.LP, "(")); outT.Add(new Tok(TK.Ident, "SELECT"));
                    outT.AddRange(a.GetRange(eq + 1, a.Count - eq - 1));
                    outT.Add(new Tok(TK.Ident, "FROM")); outT.AddRange(fromBody);
                    outT.Add(new Tok(TK.Ident, "WHERE"));
                    outT.AddRange(rowidOf(joinAlias)); outT.Add(new Tok(TK.Op, "=")); outT.AddRange(rowidOf(target.StartsWith("@") ? target : realTable));
                    if (whereToks != null) { outT.Add(new Tok(TK.Ident, "AND")); outT.Add(new Tok(TK.LP, "(")); outT.AddRange(whereToks); outT.Add(new Tok(TK.RP, ")")); }
                    outT.Add(new Tok(TK.Ident, "LIMIT")); outT.Add(new Tok(TK.Num, "1"));
                    outT.Add(new Tok(TK.RP, ")"));
                }
                outT.Add(new Tok(TK.Ident, "WHERE"));
                outT.AddRange(rowidOf(target.StartsWith("@") ? target : realTable));
                outT.Add(new Tok(TK.Ident, "IN")); outT.Add(new Tok(TK.LP, "(")); outT.Add(new Tok(TK.Ident, "SELECT"));
                outT.AddRange(rowidOf(joinAlias)); outT.Add(new Tok(TK.Ident, "FROM")); outT.AddRange(fromBody);
                if (whereToks != null) { outT.Add(new Tok(TK.Ident, "WHERE")); outT.AddRange(whereToks); }
                outT.Add(new Tok(TK.RP, ")"));
            }
            pending = new List<SqliteParameter>();
            string sql = new Translator(this).Translate(outT);
            if (Server.Verbose) Console.Error.WriteLine("  sqlite> " + sql);
            DoneCount(NonQuery(sql, pending));
        }

        void ExecDelete(List<Tok> t)
        {
            if (fmtOnly) return;
            var toks = new List<Tok>(t);
            int k = 1;
            if (toks[k].Is("TOP")) throw new SqlError(50000, 16, "DELETE TOP is not supported by this server.");
            if (toks[k].Is("FROM")) k++;
            string target = TokUtil.ReadName(toks, ref k, out _);
            int fromIdx = TokUtil.IndexOfKw(toks, "FROM", k);
            bool temp; string real;
            List<Tok> outT;
            if (fromIdx < 0)
            {
                real = ResolveTable(target, out temp);
                outT = new List<Tok> { toks[0], new Tok(TK.Ident, "FROM"), target.StartsWith("@") ? new Tok(TK.Var, target) : new Tok(TK.QIdent, real) };
                int whereIdx = TokUtil.IndexOfKw(toks, "WHERE", k);
                if (k < toks.Count && toks[k].IsName && !toks[k].Is("WHERE")) throw new SqlError(102, 15, "Incorrect syntax near '" + toks[k].S + "'.");
                if (whereIdx > 0) outT.AddRange(toks.GetRange(whereIdx, toks.Count - whereIdx));
            }
            else
            {
                var rest = toks.GetRange(fromIdx, toks.Count - fromIdx);
                var refs = FromRefs(rest, 0, rest.Count);
                var me = refs.FirstOrDefault(r => string.Equals(r.Alias, target, StringComparison.OrdinalIgnoreCase))
                      ?? refs.FirstOrDefault(r => string.Equals(r.Name, target, StringComparison.OrdinalIgnoreCase));
                if (me == null) throw new SqlError(4104, 16, "The multi-part identifier \"" + target + "\" could not be bound.");
                real = ResolveTable(me.Name, out temp);
                string alias = me.Alias ?? me.Name;
                outT = new List<Tok> { toks[0], new Tok(TK.Ident, "FROM"), me.Name.StartsWith("@") ? new Tok(TK.Var, me.Name) : new Tok(TK.QIdent, real),
                    new Tok(TK.Ident, "WHERE"), new Tok(TK.Ident, "rowid"), new Tok(TK.Ident, "IN"), new Tok(TK.LP, "("), new Tok(TK.Ident, "SELECT"),
                    alias.StartsWith("@") ? new Tok(TK.Var, alias) : new Tok(TK.QIdent, alias), new Tok(TK.Dot, "."), new Tok(TK.Ident, "rowid") };
                outT.AddRange(rest);
                outT.Add(new Tok(TK.RP, ")"));
            }
            pending = new List<SqliteParameter>();
            string sql = new Translator(this).Translate(outT);
            if (Server.Verbose) Console.Error.WriteLine("  sqlite> " + sql);
            DoneCount(NonQuery(sql, pending));
        }

        void RunDml(List<Tok> t, bool mayReturnRows)
        {
            pending = new List<SqliteParameter>();
            var tr = new Translator(this);
            string sql = tr.Translate(t);
            bool rows = TokUtil.IndexOfKw(t, "INSERT") < 0 && TokUtil.IndexOfKw(t, "UPDATE") < 0 && TokUtil.IndexOfKw(t, "DELETE") < 0;
            if (rows) SendResult(Query(sql, tr.Items, pending));
            else DoneCount(NonQuery(sql, pending));
        }

        // ---- DECLARE / SET
        void ExecDeclare(List<Tok> t)
        {
            foreach (var item in TokUtil.SplitCommas(t.GetRange(1, t.Count - 1)))
            {
                if (item.Count == 0) continue;
                if (item[0].K != TK.Var) throw new SqlError(50000, 16, "Cursors are not supported by this server.");
                string name = item[0].S; int k = 1;
                if (k < item.Count && item[k].Is("AS")) k++;
                if (k < item.Count && item[k].Is("TABLE"))
                {
                    var def = Catalog.ParseTableBody(this, item, k + 1);
                    def.Name = "@" + name.TrimStart('@') + "#" + (++tableCounter); def.Temp = true;
                    Catalog.CreateTable(this, def);
                    frame.TempTables.Add(def.Name);
                    frame.Vars[name] = new Variable { Name = name, Table = def.Name };
                    continue;
                }
                int eq = item.FindIndex(x => x.IsOp("="));
                var typeToks = item.GetRange(k, (eq < 0 ? item.Count : eq) - k);
                string typeText = string.Concat(typeToks.Select(x => x.K == TK.Dot ? "." : x.S));
                var tt = Catalog.TableType(this, LastPart(typeText));
                if (tt != null)
                {
                    tt.Name = "@" + name.TrimStart('@') + "#" + (++tableCounter); tt.Temp = true;
                    Catalog.CreateTable(this, tt);
                    frame.TempTables.Add(tt.Name);
                    frame.Vars[name] = new Variable { Name = name, Table = tt.Name };
                    continue;
                }
                var v = new Variable { Name = name, Type = SqlType.Parse(typeText) };
                frame.Vars[name] = v;
                if (eq > 0) SetVar(name, Eval(item.GetRange(eq + 1, item.Count - eq - 1)));
            }
        }

        void ExecSet(List<Tok> t)
        {
            if (t.Count > 2 && t[1].K == TK.Var && t[2].K == TK.Op)
            {
                string op = t[2].S;
                var val = Eval(t.GetRange(3, t.Count - 3));
                if (op != "=") val = Compound(Conv.ToStore(FindVar(t[1].S)?.Value), op, val);
                SetVar(t[1].S, val);
                return;
            }
            string opt = t.Count > 1 ? t[1].U : "";
            string on = t.Count > 0 ? t[t.Count - 1].U : "";
            // Only NOCOUNT and FMTONLY change anything. Any other SET option, such as ANSI_NULLS,
            // XACT_ABORT or DATEFIRST, is accepted and ignored. SQL Server applies those options,
            // so here @@DATEFIRST stays 7 and behaviour does not change after them.
            if (opt == "NOCOUNT") noCount = on == "ON";
            else if (opt == "FMTONLY") fmtOnly = on == "ON";
        }
    }
}
