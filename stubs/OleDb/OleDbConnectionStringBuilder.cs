// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file parses OLE DB
// connection strings (Provider, Data Source, Extended Properties, ...).
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder()
        {
        }

        public OleDbConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString ?? string.Empty;
        }

        public string Provider
        {
            get { return Get("Provider"); }
            set { this["Provider"] = value; }
        }

        public string DataSource
        {
            get { return Get("Data Source"); }
            set { this["Data Source"] = value; }
        }

        public string FileName
        {
            get { return Get("File Name"); }
            set { this["File Name"] = value; }
        }

        public bool PersistSecurityInfo
        {
            get { return string.Equals(Get("Persist Security Info"), "true", StringComparison.OrdinalIgnoreCase); }
            set { this["Persist Security Info"] = value; }
        }

        public int OleDbServices
        {
            get
            {
                int value;
                return int.TryParse(Get("OLE DB Services"), out value) ? value : -13;
            }
            set { this["OLE DB Services"] = value; }
        }

        private string Get(string key)
        {
            object value;
            return TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }
    }
}
