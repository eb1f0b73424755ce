// Stand-in for the CAD host's configuration variables: each variable is read from the process
// environment, whatever the level.
using System;

namespace Bentley.DgnPlatformNET
{
    public enum ConfigurationVariableLevel
    {
        WorkSet
    }

    public static class ConfigurationManager
    {
        /// <summary>
        /// The variable's value, or an empty string when it is not defined.
        /// </summary>
        public static string GetVariable(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? string.Empty;
        }

        public static string GetVariable(string name, ConfigurationVariableLevel level)
        {
            return GetVariable(name);
        }
    }
}
