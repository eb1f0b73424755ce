// Stand-in for the application's document-management helpers. There is no document-management
// server here: catalog folders are the plain folders under a path, and a file is its own working copy.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BRISATIX.ECAD.API.ProjectWise
{
    public static class Utility
    {
        /// <summary>
        /// The catalog folders under a path.
        /// </summary>
        public static List<string> GetCatalogFolders(string path)
        {
            return Directory.Exists(path) ? Directory.GetDirectories(path).ToList() : new List<string>();
        }

        /// <summary>
        /// The local working copy of a document; a plain file is its own.
        /// </summary>
        public static string GetPwFile(string workingPath)
        {
            return workingPath;
        }
    }
}
