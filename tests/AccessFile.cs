/*
 * Makes a new Access file for tests: it writes an empty file at the given path, replacing any file
 * there, opens a proxy connection on it, runs each Jet statement in order and closes the
 * connection in a finally before returning the path.
 */
using System.IO;
using MDBProxy;

namespace BRISATIX.ECAD.DAL.Tests
{
    internal static class AccessFile
    {
        /// <summary>
        /// A new Access file made with the given Jet statements.
        /// </summary>
        public static string Create(string file, params string[] statements)
        {
            File.WriteAllBytes(file, new byte[0]);
            int id = Proxy.NewConnection_MDB(file);
            try
            {
                foreach (string sql in statements)
                {
                    Proxy.ExecuteSQL(id, sql);
                }
            }
            finally
            {
                Proxy.CloseConnection(ref id);
            }
            return file;
        }
    }
}
