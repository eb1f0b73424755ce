// Stand-in for SQL Server's linked servers over a Jet (.mdb) data source: sp_addlinkedserver and
// sp_dropserver keep the instance's linked servers in linkedservers.txt of the data folder, and
// sys.servers lists them. A statement that names Server...Table attaches the server's .mdb file (an
// SQLite file, as the OLE DB stand-in keeps it) to the session under the server's name; a view over
// such a table is kept as a temporary view of each session, made anew when a session opens the
// database, so that it reads the file's table as it is now.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SqlServerStandIn
{
    public sealed partial class Session
    {
        static readonly object linkSync = new object();
        readonly HashSet<string> attachedLinks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Set when a translation named a table of a linked server.</summary>
        public bool NamesLinkedTable;

        static string LinkFile { get { return Path.Combine(Server.DataDir, "linkedservers.txt"); } }

        /// <summary>The linked servers: name -> product, provider, data source.</summary>
        static Dictionary<string, string[]> LinkedServers()
        {
            var d = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            lock (linkSync)
                if (File.Exists(LinkFile))
                    foreach (var l in File.ReadAllLines(LinkFile)) { var p = l.Split('\t'); d[p[0]] = p.Skip(1).ToArray(); }
            return d;
        }

        /// <summary>sp_addlinkedserver @server, @srvproduct, @provider, @datasrc; sp_dropserver @server.</summary>
        object LinkedServerProc(string proc, List<Arg> args)
        {
            string name = Conv.ToStr(ArgVal(args, 0, "server"));
            lock (linkSync)
            {
                var d = LinkedServers();
                if (proc == "sp_addlinkedserver")
                {
                    if (d.ContainsKey(name)) throw new SqlError(15028, 16, "The server '" + name + "' already exists.");
                    d[name] = new[] { "srvproduct", "provider", "datasrc" }.Select((a, i) => Conv.ToStr(ArgVal(args, i + 1, a)) ?? "").ToArray();
                }
                else
                {
                    if (!d.Remove(name)) throw new SqlError(15015, 16, "The server '" + name + "' does not exist. Use sp_helpserver to show available servers.");
                    if (attachedLinks.Remove(name)) Exec("DETACH DATABASE " + Q(name));
                }
                File.WriteAllLines(LinkFile, d.Select(k => k.Key + "\t" + string.Join("\t", k.Value)));
            }
            ListServers();
            return 0L;
        }

        /// <summary>
        /// Whether name is a linked server; if so its file is attached and must hold the table.
        /// </summary>
        public bool UseLinkedServer(string name, string table)
        {
            string[] server;
            if (!LinkedServers().TryGetValue(name, out server)) return false;
            if (!attachedLinks.Contains(name))
            {
                string path = File.Exists(server[2]) ? server[2] : server[2].Replace('\\', '/');
                if (!File.Exists(path))
                    throw new SqlError(7303, 16, "Cannot initialize the data source object of OLE DB provider \"" + server[1] + "\" for linked server \"" + name + "\".");
                Exec("ATTACH DATABASE @a0 AS " + Q(name), path);
                attachedLinks.Add(name);
            }
            if (Scalar("SELECT 1 FROM " + Q(name) + ".sqlite_master WHERE type IN ('table','view') AND name=@a0 COLLATE NOCASE", table) == null)
                throw new SqlError(7314, 16, "The OLE DB provider \"" + server[1] + "\" for linked server \"" + name + "\" does not contain the table \"" + table
                    + "\". The table either does not exist or the current user does not have permissions on that table.");
            NamesLinkedTable = true;
            return true;
        }

        /// <summary>
        /// Lists the servers in sys.servers and makes the views over linked tables anew, with the
        /// servers' files as they are now; run when the session opens a database or is reset.
        /// </summary>
        void OpenLinkedServers()
        {
            foreach (var name in Rows("SELECT name FROM pragma_database_list").Select(r => (string)r[0]).Where(attachedLinks.Contains).ToList()) Exec("DETACH DATABASE " + Q(name));
            attachedLinks.Clear();
            Exec("CREATE TEMP TABLE IF NOT EXISTS __servers(server_id t_int, name t_nvarchar(128) COLLATE NOCASE, product t_nvarchar(128), provider t_nvarchar(128), data_source t_nvarchar(4000), is_linked t_bit)");
            Exec("CREATE TEMP VIEW IF NOT EXISTS \"sys.servers\" AS SELECT * FROM __servers");
            ListServers();
            var current = Current;
            Current = this;
            try
            {
                foreach (var v in Rows("SELECT name, definition FROM main.__objects WHERE type='V' AND name NOT IN (SELECT name FROM main.sqlite_master WHERE type='view')"))
                {
                    var t = Lexer.Lex((string)v[1]);
                    int k = t.FindIndex(x => x.Is("AS"));
                    pending = new List<Mono.Data.Sqlite.SqliteParameter>();
                    try { Exec("CREATE TEMP VIEW IF NOT EXISTS " + Q((string)v[0]) + " AS " + new Translator(this).Translate(t.GetRange(k + 1, t.Count - k - 1))); }
                    catch (SqlError) { }
                }
            }
            finally { Current = current; }
        }

        void ListServers()
        {
            Exec("DELETE FROM __servers");
            Exec("INSERT INTO __servers VALUES(0,@a0,'SQL Server','SQLNCLI',@a0,0)", Server.Property("servername"));
            int id = 1;
            foreach (var s in LinkedServers()) Exec("INSERT INTO __servers VALUES(@a0,@a1,@a2,@a3,@a4,1)", id++, s.Key, s.Value[0], s.Value[1], s.Value[2]);
        }
    }
}
