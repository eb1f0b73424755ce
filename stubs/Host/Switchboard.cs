// Stand-in for the CAD host's standard file locations: the user's application data folder.
using System;
using System.IO;

namespace Bentley.General
{
    public class StandardFileLocations
    {
        public string UserApplicationDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ECAD"); }
        }
    }

    public static class Switchboard
    {
        private static readonly StandardFileLocations s_locations = new StandardFileLocations();

        public static StandardFileLocations StandardFileLocations
        {
            get { return s_locations; }
        }
    }
}
