// Stand-in for SQL Server used for tests and the example: command line, TCP listener, TDS login and
// message loop, database files, logins, and start-up scripts.
//   mono SqlServerStandIn.exe --port N --user NAME --password PW --data DIR [--database DB] [--script FILE ...] [--verbose]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Server
    {
        public static string DataDir, User, Password;
        public static bool Verbose;
        public const string ProductVersion = "13.0.4001.0";
        public static readonly string VersionString = "SQL Server stand-in " + ProductVersion + " (SQLite storage) - test server for the data-access layer";
        static readonly object sync = new object();
        static Dictionary<string, string[]> logins; // name -> password, default db

        public static string Property(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "productversion": return ProductVersion;
                case "productlevel": return "SP1";
                case "edition": return "Developer Edition (64-bit)";
                case "engineedition": return "3";
                // Server and machine name are a fixed value here, whereas SQL Server reports the
                // name of the host it runs on.
                case "servername": case "machinename": return "STANDIN";
                case "instancename": return null;
                case "collation": return "SQL_Latin1_General_CP1_CI_AS";
                case "isintegratedsecurityonly": return "0";
            }
            return null;
        }

        public static string DbPath(string name) { return Path.Combine(DataDir, name.Trim().ToLowerInvariant() + ".sqlite"); }
        public static bool DbExists(string name) { return !string.IsNullOrEmpty(name) && File.Exists(DbPath(name)); }
        public static string DbDisplayName(string name)
        {
            var f = DbPath(name) + ".name";
            return File.Exists(f) ? File.ReadAllText(f).Trim() : name;
        }
        public static IEnumerable<string> Databases()
        {
            return Directory.GetFiles(DataDir, "*.sqlite").Select(f => DbDisplayName(Path.GetFileNameWithoutExtension(f))).OrderBy(x => x);
        }
        public static void CreateDb(string name)
        {
            lock (sync)
            {
                using (var c = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + DbPath(name) + ";Pooling=False;Version=3;Journal Mode=WAL"))
                {
                    c.Open();
                    InitCatalog(c);
                }
                File.WriteAllText(DbPath(name) + ".name", name);
            }
        }
        public static void DropDb(string name)
        {
            lock (sync) foreach (var f in new[] { "", ".name", "-wal", "-shm", "-journal" }) if (File.Exists(DbPath(name) + f)) File.Delete(DbPath(name) + f);
        }
        public static void InitCatalog(Mono.Data.Sqlite.SqliteConnection c)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = Catalog.MainTables;
                cmd.ExecuteNonQuery();
                cmd.CommandText = "SELECT count(*) FROM __principals";
                if (Convert.ToInt64(cmd.ExecuteScalar()) == 0)
                {
                    cmd.CommandText = "INSERT INTO __principals VALUES(0,'public','R',NULL,NULL); INSERT INTO __principals VALUES(1,'dbo','S',X'01','dbo'); INSERT INTO __principals VALUES(2,'guest','S',X'00','guest');"
                        + "INSERT INTO __principals VALUES(16384,'db_owner','R',X'01050000000000090400000000000000000000000000000000400000',NULL); INSERT INTO __rolemembers VALUES(16384,1);"
                        + "INSERT INTO sqlite_sequence(name, seq) SELECT '__objects', 100000 WHERE NOT EXISTS (SELECT 1 FROM sqlite_sequence WHERE name='__objects');";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        static string LoginFile { get { return Path.Combine(DataDir, "logins.txt"); } }
        static void LoadLogins()
        {
            if (logins != null) return;
            logins = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(LoginFile))
                foreach (var l in File.ReadAllLines(LoginFile)) { var p = l.Split('\t'); if (p.Length >= 3) logins[p[0]] = new[] { p[1], p[2] }; }
        }
        /// <summary>
        /// Logins are kept as tab-separated lines of name, password and default database in a text
        /// file, with the password as given; SQL Server instead stores a password hash in its own
        /// system catalog.
        /// </summary>
        static void SaveLogins() { File.WriteAllLines(LoginFile, logins.Select(k => k.Key + "\t" + k.Value[0] + "\t" + k.Value[1])); }
        public static Dictionary<string, string> Logins()
        {
            lock (sync)
            {
                LoadLogins();
                var d = logins.ToDictionary(k => k.Key, k => k.Value[1], StringComparer.OrdinalIgnoreCase);
                d[User] = "master";
                return d;
            }
        }
        public static void AddLogin(string n, string pw, string db) { lock (sync) { LoadLogins(); logins[n] = new[] { pw, db }; SaveLogins(); } }
        public static bool DropLogin(string n) { lock (sync) { LoadLogins(); bool r = logins.Remove(n); SaveLogins(); return r; } }
        public static void SetLoginDb(string n, string db) { lock (sync) { LoadLogins(); if (logins.ContainsKey(n)) { logins[n][1] = db; SaveLogins(); } } }
        public static void SetLoginPassword(string n, string pw) { lock (sync) { LoadLogins(); if (logins.ContainsKey(n)) { logins[n][0] = pw; SaveLogins(); } } }
        public static bool CheckLogin(string n, string pw)
        {
            if (string.Equals(n, User, StringComparison.OrdinalIgnoreCase)) return pw == Password;
            lock (sync) { LoadLogins(); string[] v; return logins.TryGetValue(n, out v) && v[0] == pw; }
        }
    }

    static class Program
    {
        static int Main(string[] argv)
        {
            bool check = false; int port = 0; var scripts = new List<KeyValuePair<string, string>>(); string db = "master";
            for (int i = 0; i < argv.Length; i++)
            {
                string a = argv[i];
                string next = i + 1 < argv.Length ? argv[i + 1] : null;
                switch (a)
                {
                    case "--port": port = int.Parse(next); i++; break;
                    case "--user": Server.User = next; i++; break;
                    case "--password": Server.Password = next; i++; break;
                    case "--data": Server.DataDir = next; i++; break;
                    case "--database": db = next; i++; break;
                    case "--script": scripts.Add(new KeyValuePair<string, string>(db, next)); i++; break;
                    case "--verbose": Server.Verbose = true; break;
                    case "--check": check = true; break;
                    default: Console.Error.WriteLine("unknown argument " + a); return 2;
                }
            }
            if (port == 0 || Server.User == null || Server.Password == null || Server.DataDir == null)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe --port N --user NAME --password PW --data DIR [--database DB] [--script FILE ...] [--verbose]");
                return 2;
            }
            Directory.CreateDirectory(Server.DataDir);
            F.RegisterAll();
            if (!Server.DbExists("master")) Server.CreateDb("master");
            if (!Server.DbExists("tempdb")) Server.CreateDb("tempdb");
            int failures = 0;
            foreach (var s in scripts) failures += RunScript(s.Key, s.Value, check);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.Out.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port + (failures > 0 ? " (" + failures + " script errors)" : ""));
            Console.Out.Flush();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                var th = new Thread(() => Serve(client)) { IsBackground = true };
                th.Start();
            }
        }

        /// <summary>Runs a script file (batches split on GO) starting in database db; returns the number of failed batches.</summary>
        static int RunScript(string db, string file, bool check)
        {
            if (!Server.DbExists(db)) Server.CreateDb(db);
            var s = new Session { LoginName = Server.User, LoginDb = db };
            s.Open(db);
            int n = 0, failed = 0;
            foreach (var batch in Lexer.SplitGo(File.ReadAllText(file)))
            {
                n++;
                if (batch.Trim().Length == 0) continue;
                s.Errors.Clear();
                s.ExecBatch(batch);
                s.W = new TdsWriter();
                if (s.Errors.Count > 0)
                {
                    failed++;
                    string first = batch.Trim().Split('\n').FirstOrDefault(l => l.Trim().Length > 0 && !l.Trim().StartsWith("--")) ?? "";
                    foreach (var e in s.Errors)
                        Console.Error.WriteLine(file + ": batch " + n + " (" + first.Trim() + "): Msg " + e.Number + ", line " + e.Line + ": " + e.Message);
                }
            }
            if (s.TranCount > 0) s.Exec("COMMIT");
            if (check)
            {
                var probs = s.CheckModules();
                foreach (var p in probs) Console.Error.WriteLine("check: " + p);
                Console.Error.WriteLine(file + ": check of procedures, functions and views: " + probs.Count + " problems");
            }
            s.Db.Close();
            Console.Error.WriteLine(file + ": " + n + " batches, " + failed + " failed");
            return failed;
        }

        static byte[] ReadExact(Stream s, int n)
        {
            var b = new byte[n]; int off = 0;
            while (off < n) { int r = s.Read(b, off, n - off); if (r <= 0) throw new EndOfStreamException(); off += r; }
            return b;
        }

        /// <summary>Reads one TDS message (all packets up to end-of-message).</summary>
        static byte[] ReadMessage(Stream s, out byte type, out byte status)
        {
            var ms = new MemoryStream(); type = 0; status = 0; bool first = true;
            while (true)
            {
                var h = ReadExact(s, 8);
                if (first) { type = h[0]; status = h[1]; first = false; }
                int len = (h[2] << 8) | h[3];
                var body = ReadExact(s, len - 8);
                ms.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) break;
            }
            return ms.ToArray();
        }

        static void Serve(TcpClient client)
        {
            var session = new Session();
            try
            {
                client.NoDelay = true;
                var stream = client.GetStream();
                int packetSize = 4096;
                bool loggedIn = false;
                while (true)
                {
                    byte type, status;
                    byte[] msg;
                    try { msg = ReadMessage(stream, out type, out status); }
                    catch (IOException) { break; }
                    var w = session.W;
                    if (Server.Verbose) Console.Error.WriteLine("[msg] type 0x" + type.ToString("X2") + " status " + status + " len " + msg.Length);
                    if (type == 0x12) { Prelogin(w); w.Send(stream, packetSize); continue; }
                    if (type == 0x10)
                    {
                        int ps;
                        loggedIn = Login(session, msg, w, out ps);
                        w.Send(stream, packetSize);
                        if (!loggedIn) break;
                        packetSize = ps;
                        continue;
                    }
                    if (!loggedIn) break;
                    // An attention packet is answered at once with a DONE token carrying the
                    // attention flag. Each earlier request has already run to the end before the
                    // next message is read, so nothing is cancelled here, whereas SQL Server stops
                    // the request in progress before it acknowledges.
                    if (type == 0x06) { w.Done(0xFD, 0x20, 0); w.Finish(0xFD); w.Send(stream, packetSize); continue; }
                    if ((status & 0x08) != 0 || (status & 0x10) != 0) { try { session.Reset((status & 0x10) != 0); } catch (Exception e) { Console.Error.WriteLine("reset: " + e.Message); } }
                    var r = new TdsReader(msg);
                    switch (type)
                    {
                        case 0x01:
                            {
                                int hl = msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
                                if (hl < 4 || hl > msg.Length) hl = 0;
                                string sql = Encoding.Unicode.GetString(msg, hl, msg.Length - hl);
                                if (Server.Verbose) Console.Error.WriteLine("[batch] " + (sql.Length > 400 ? sql.Substring(0, 400) + "..." : sql));
                                session.ExecBatch(sql);
                                w.Finish(0xFD);
                                break;
                            }
                        case 0x03: session.Rpc(r); w.Finish(0xFE); break;
                        case 0x0E: session.TransactionRequest(r); w.Finish(0xFD); break;
                        case 0x07: session.BulkLoad(r); w.Finish(0xFD); break;
                        default:
                            w.Message(true, 50000, 1, 16, "Unsupported TDS message type 0x" + type.ToString("X2"), null, 1);
                            w.Done(0xFD, 0x02, 0); w.Finish(0xFD); break;
                    }
                    w.Send(stream, packetSize);
                }
            }
            catch (Exception e) { Console.Error.WriteLine("connection error: " + e); }
            finally
            {
                try { if (session.Db != null) { if (session.TranCount > 0) session.Exec("ROLLBACK"); session.Db.Close(); } } catch { }
                client.Close();
            }
        }

        static void Prelogin(TdsWriter w)
        {
            // options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            var opts = new List<KeyValuePair<byte, byte[]>> {
                new KeyValuePair<byte, byte[]>(0, new byte[] { 13, 0, 0x0F, 0xA1, 0, 0 }),
                new KeyValuePair<byte, byte[]>(1, new byte[] { 2 }),
                new KeyValuePair<byte, byte[]>(2, new byte[] { 0 }),
                new KeyValuePair<byte, byte[]>(3, new byte[0]),
                new KeyValuePair<byte, byte[]>(4, new byte[] { 0 }) };
            int off = opts.Count * 5 + 1;
            foreach (var o in opts) { w.U8(o.Key); w.U8(off >> 8); w.U8(off & 0xFF); w.U8(0); w.U8(o.Value.Length); off += o.Value.Length; }
            w.U8(0xFF);
            foreach (var o in opts) w.Bytes(o.Value);
        }

        static bool Login(Session s, byte[] m, TdsWriter w, out int packetSize)
        {
            packetSize = BitConverter.ToInt32(m, 8);
            if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
            Func<int, string> field = (pos) =>
            {
                int o = BitConverter.ToUInt16(m, pos), n = BitConverter.ToUInt16(m, pos + 2);
                return n == 0 ? "" : Encoding.Unicode.GetString(m, o, n * 2);
            };
            string user = field(40), db = field(68);
            int po = BitConverter.ToUInt16(m, 44), pn = BitConverter.ToUInt16(m, 46);
            var pb = new byte[pn * 2];
            for (int i = 0; i < pb.Length; i++) { byte b = (byte)(m[po + i] ^ 0xA5); pb[i] = (byte)((b << 4) | (b >> 4)); }
            string pw = Encoding.Unicode.GetString(pb);
            if (!Server.CheckLogin(user, pw))
            {
                w.Message(true, 18456, 1, 14, "Login failed for user '" + user + "'.", null, 1);
                w.Done(0xFD, 0x02, 0); w.Finish(0xFD);
                return false;
            }
            if (string.IsNullOrEmpty(db)) { string d; db = Server.Logins().TryGetValue(user, out d) ? d : "master"; }
            if (!Server.DbExists(db))
            {
                w.Message(true, 4060, 1, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed.", null, 1);
                w.Message(true, 18456, 1, 14, "Login failed for user '" + user + "'.", null, 1);
                w.Done(0xFD, 0x02, 0); w.Finish(0xFD);
                return false;
            }
            s.LoginName = user; s.LoginDb = db;
            Session.Current = s;
            s.Open(db);
            w.EnvChange(1, s.DbName, "master");
            w.Message(false, 5701, 2, 0, "Changed database context to '" + s.DbName + "'.", null, 1);
            w.EnvChangeBin(7, TdsWriter.Collation, null);
            w.EnvChange(2, "us_english", "");
            w.EnvChange(4, packetSize.ToString(), "4096");
            w.LoginAck("SQL Server stand-in", new byte[] { 13, 0, 0x0F, 0xA1 });
            w.Done(0xFD, 0, 0); w.Finish(0xFD);
            return true;
        }
    }
}
