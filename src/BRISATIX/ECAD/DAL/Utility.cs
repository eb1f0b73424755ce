/*
 * Static helpers for the data layer: digit tests, a sort key that orders embedded numbers by
 * value, queries run through Proxy connection handles, SQL filter text, a local-path test,
 * recursive directory removal, the maximum-id lookup, nullable conversions, server name
 * normalization and XML text conversion. IsInteger and GetOrderStr build on IsNumber. GetMaxId
 * keeps a process-wide cache of check constraints in a private nested class and reloads it once it
 * is more than five minutes old, so calls within that time reuse one query's result.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Data.OleDb;
using System.Windows.Forms;
using System.ComponentModel;
using MDBProxy;

namespace BRISATIX.ECAD.DAL
{
    public class Utility
    {
        internal static IDBProject s_db = null;

        public Utility()
        {

        }

        #region Utility functions

        /// <summary>
        /// To check whether a string index char is number or not.
        /// </summary>
        /// <param name="s">s is the String to check</param>
        /// <param name="index">Index to the string s</param>
        /// <returns></returns>
        public static bool IsNumber( string s, int index )
        {
            // An index past the end gives false instead of throwing; a negative index still
            // throws. Only the ASCII digits 0 to 9 count.
            if ( s.Length <= index )
            {
                return false;
            }

            char ch = s[index];

            if ( ch >= '0' && ch <= '9' )
            {
                return true;
            }
            return false;
        }

        public static bool IsNumber( char ch )
        {
            return ch >= '0' && ch <= '9';
        }

        /// <summary>
        /// Accepts only strings made wholly of ASCII digits, so "-5" and "1.0" give false; a null
        /// string throws when its length is read.
        /// </summary>
        public static bool IsInteger( string str )
        {
            if ( str == "" )
                return false;

            for ( int i = 0; i < str.Length; i++ )
            {
                if ( !IsNumber( str, i ) )
                    return false;
            }

            return true;
        }

        public static DataTable GetTableBySQL( string SQLStatement, string connStr )
        {
            // Each call opens its own Proxy connection, identified by an integer handle, and
            // closes it before returning or rethrowing.
            int conn = Proxy.NewConnection_String( connStr );
            DataTable dt = new DataTable( "MyTable" );

            try
            {
                dt = Proxy.GetTable( conn, SQLStatement );
                Proxy.CloseConnection( ref conn );
                return dt;
            }
            catch
            {
                // On failure the connection is closed and the error is passed on to the caller.
                if ( conn != -1 )
                {
                    Proxy.CloseConnection( ref conn );
                }
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Errors are shown through ErrorLog and not rethrown, so the caller gets no sign that the
        /// statement failed.
        /// </summary>
        public static void ExecuteSQL( string connStr, string sql )
        {
            int conn = Proxy.NewConnection_String( connStr );
            try
            {
                Proxy.ExecuteSQL( conn, sql );
                if ( conn != -1 )
                {
                    Proxy.CloseConnection( ref conn );
                }
            }
            catch ( Exception err )
            {
                ErrorLog.ShowError( err, 0 );
                if ( conn != -1 )
                {
                    Proxy.CloseConnection( ref conn );
                }
            }
        }

        public static string GetPrimaryKey( string tablename, int connID )
        {
            string primaryKey = string.Empty;

            try
            {
                DataTable dt = new DataTable( "table" );
                // Reads the primary keys of every table and filters them here; only the first
                // matching row's column is returned, so a compound key yields one column, and a
                // table without a key, or any error, yields an empty string.
                dt = Proxy.GetOleDbSchemaTable( connID, OleDbSchemaGuid.Primary_Keys, null );

                if ( dt.Rows.Count > 0 )
                {
                    DataRow[] dr = dt.Select( "TABLE_NAME='" + tablename + "'" );
                    if ( dr.Length > 0 )
                    {
                        primaryKey = dr[0]["COLUMN_NAME"].ToString();
                    }
                }
                return primaryKey;
            }
            catch ( Exception err )
            {
                ErrorLog.ShowError( err, 0 );
                return primaryKey;
            }
        }

        /// <summary>
        /// Examples for field "f": null gives "f is null"; an empty string gives "(f = '' or f is
        /// null)", matching both; "a'b" gives "f = 'a''b'" with the quote doubled.
        /// </summary>
        public static string BuildStringCompareSqlFilter( string fieldname, string value )
        {
            if ( value == null )
                return String.Format( "{0} is null", fieldname );
            else if ( value == string.Empty )
                return String.Format( "({0} = '' or {0} is null)", fieldname );
            else
                return String.Format( "{0} = '{1}'", fieldname, value.Replace( "'", "''" ) );
        }

        /// <summary>
        /// UNC paths count as local when they start with this machine's host name or one of its IP
        /// addresses, paths under pw:\\ never do, and other paths are judged by the type of their
        /// drive.
        /// </summary>
        public static bool IsLocalPath( string path )
        {
            path = path.ToLower();
            if ( path.StartsWith( "\\\\" ) )
            {
                string hostName = Dns.GetHostName().ToLower();

                if ( path.StartsWith( "\\\\" + hostName ) )
                {
                    return true;
                }

                else
                {
                    // Get the addresses list
                    IPAddress[] addresses = Dns.GetHostEntry( hostName ).AddressList;

                    // Check if the path starts with any one of the elements
                    // of the addresses list
                    for ( int i = 0; i < addresses.Length; i++ )
                    {
                        if ( path.StartsWith( "\\\\" + addresses[i].ToString() ) )
                        {
                            return true;
                        }
                    }
                }
            }

            else if ( path.StartsWith( "pw:\\\\", StringComparison.OrdinalIgnoreCase ) )
                return false;

            else
            {
                // A path with no drive letter takes the drive of its root, as on systems without
                // drive letters; a relative path has no root, so it cannot be passed here.
                DriveInfo dr = new DriveInfo( path.IndexOf( ':' ) < 0 ? Path.GetPathRoot( path ) : path.Substring( 0, path.IndexOf( ':' ) ) );

                // Any drive type other than Network, such as fixed, removable or CD-ROM, counts as
                // local.
                if ( dr.DriveType != DriveType.Network )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a sort key in which digit runs compare by numeric value. Text runs become "$"
        /// plus the text and digit runs a two-digit length plus the digits, so "A12B3" gives
        /// "$A0212$B013"; "9" gives "019" and "10" gives "0210", and "019" sorts first as 9 comes
        /// before 10. Runs over 99 digits print a longer length. Empty returns empty, null returns
        /// null.
        /// </summary>
        public static string GetOrderStr( string orderstr )
        {
            string orderString = string.Empty;
            string tempString = string.Empty;

            bool isnumber = false;
            if ( orderstr == string.Empty )
            {
                return string.Empty;
            }
            if ( orderstr == null )
            {
                return null;
            }


            for ( int i = 0; i < orderstr.Length; i++ )
            {
                if ( i == 0 )
                {
                    if ( IsNumber( orderstr, i ) )
                    {
                        isnumber = true;
                    }
                    else
                    {
                        isnumber = false;
                    }
                    tempString = orderstr.Substring( i, 1 );
                }
                else
                {
                    // When the character kind changes, the finished run is written out and a new
                    // run starts with this character.
                    if ( ( IsNumber( orderstr, i ) ) != isnumber )
                    {
                        if ( isnumber )
                        {
                            orderString = orderString + tempString.Length.ToString( "00" ) + tempString;
                        }
                        else
                        {
                            orderString = orderString + "$" + tempString;
                        }
                        tempString = orderstr.Substring( i, 1 );
                    }
                    else
                    {
                        tempString = tempString + orderstr.Substring( i, 1 );
                    }
                    isnumber = IsNumber( orderstr, i );
                }

            }

            // The last run is never closed inside the loop, so it is written out here by the same
            // rule.
            if ( isnumber )
            {
                orderString = orderString + tempString.Length.ToString( "00" ) + tempString;
            }
            else
            {
                orderString = orderString + "$" + tempString;
            }
            return orderString;
        }

        /// <summary>
        /// Provide addtional control to remove directory
        /// </summary>
        /// <param name="di"></param>
        public static void DeleteDirectory( DirectoryInfo di )
        {
            // Files go first, then each subdirectory recursively; an exception stops the removal
            // and reaches the caller, and whatever was already deleted stays deleted.
            foreach ( FileInfo fi in di.GetFiles() )
            {
                fi.Delete();
            }

            foreach ( DirectoryInfo diChild in di.GetDirectories() )
            {
                DeleteDirectory( diChild );
            }

            di.Delete( true );
        }

        /// <summary>
        /// Holds a constraints table with the time it was last set; timeSet starts at
        /// DateTime.MinValue, so a fresh instance counts as expired.
        /// </summary>
        private class TableIdConstraint
        {
            private DataTable dtConstraints;

            public DataTable ConstraintsTable
            {
                get { return this.dtConstraints; }
                set
                {
                    this.dtConstraints = value;
                    this.timeSet = DateTime.Now;
                }
            }

            public bool IsExpired()
            {
                var time = DateTime.Now.Subtract(this.timeSet);
                // More than five minutes since the last set makes the next SQL Server call reload
                // the table.
                return time.TotalMinutes > 5;
            }

            private DateTime timeSet = DateTime.MinValue;
        }

        private static TableIdConstraint mcacheTableIdConstraint = new TableIdConstraint();

        public static int GetMaxId(bool isSqlServer, IDbCommand ICmd, string tableName, string idName)
        {
            if (isSqlServer)
            {
                if (mcacheTableIdConstraint.ConstraintsTable == null || mcacheTableIdConstraint.IsExpired())
                {
                    // One query loads every check constraint with its table and column names; the
                    // cached result then serves all tables and commands while fresh, whichever
                    // database ICmd points to.
                    ICmd.CommandText = "select a.definition as 'ConstraintValue', object_name(parent_object_id) as 'TableName', " +
                                       "b.name as 'Id' from sys.check_constraints a join sys.all_columns b " +
                                       "on a.parent_object_id = b.object_id and a.parent_column_id = b.column_id";
                    var reader = ICmd.ExecuteReader();
                    var constraints = new DataTable();
                    constraints.Load(reader);
                    mcacheTableIdConstraint.ConstraintsTable = constraints;
                }
                

                string constraintValue = null;

                var constraints1 = mcacheTableIdConstraint.ConstraintsTable.Select(string.Format("TableName = '{0}' and Id = '{1}'", tableName, idName));
                if (constraints1.Length > 0)
                {
                    constraintValue = constraints1[0]["ConstraintValue"].ToString();
                }

                if (constraintValue == null) constraintValue = string.Empty;

                // The constraint definition becomes the WHERE clause, so the maximum is taken only
                // over rows satisfying that column's check constraint; without one, the whole
                // table counts.
                if (constraintValue != string.Empty)
                    ICmd.CommandText = string.Format("select max({0}) from {1} where {2}", idName, tableName, constraintValue);
                else
                    ICmd.CommandText = string.Format("select max({0}) from {1}", idName, tableName);
            }
            else
            {
                // Otherwise the current value of the sequence named SEQ_ plus the table name is
                // read.
                ICmd.CommandText = string.Format("select SEQ_{0}.CURRVAL from dual", tableName);
            }
            // When max runs over no rows it returns DBNull, which Convert.ToInt32 rejects with an
            // exception.
            return Convert.ToInt32(ICmd.ExecuteScalar());
        }

        //This function will be the Microsoft Visual Basic 2005 Nullable conversion.
        /// <summary>
        ///Convert object to nullable value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Nullable<T> ToNullable<T>(object obj) where T : struct
        {
            //check this is a DBNull type object, if yes,return null,which means that this value wiil be null in database.
            if (obj == null || obj == System.DBNull.Value)
            {
                return (null);
            }

            if (typeof(T) == obj.GetType())
            {
                Nullable<T> result = (new Nullable<T>((T)obj));
                return (result);
            }

            // Example: for T = int, the string "42" goes through Int32Converter to 42, while a
            // long 5, which that converter does not accept, goes to Convert.ChangeType and gives
            // 5; a value neither path can convert throws.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            if (converter.CanConvertFrom(obj.GetType()) && converter.CanConvertTo(typeof(T)))
            {
                return new Nullable<T>((T)converter.ConvertFrom(obj));
            }
            else  
            {
                return new Nullable<T>((T)System.Convert.ChangeType(obj, typeof(T)));
            }
        }

        /// <summary>
        /// Convert Object to nullable string
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToNullableString(object obj)
        {
            // Both null and DBNull map to null, so database nulls read as C# null; anything else
            // goes through ToString.
            if (obj == null)
            {
                return (null);
            }
            if (System.DBNull.Value == obj)
            {
                return (null);
            }
            return (obj.ToString());
        }

        /// <summary>
        /// Replaces a leading "(local)" host with this machine's name and trims the instance part,
        /// so "(local)\ SQLEXPRESS " gives the machine name, a backslash and "SQLEXPRESS". Parts
        /// after a second backslash are dropped, a non-local host keeps its spaces, and null or
        /// empty comes back unchanged.
        /// </summary>
        public static string FormSQLServerName(string name)
        {
            if (name != null && name != String.Empty)
            {
                string[] parts = name.Split('\\');
                if (string.Compare(parts[0].Trim(), "(local)", true) == 0)
                {
                    parts[0] = System.Environment.MachineName;
                }

                if (parts.Length >= 2)
                {
                    return (parts[0] + "\\" + parts[1].Trim());
                }
                else
                {
                    return (parts[0]);
                }
            }
            else
            {
                return (name);
            }
        }

        /// <summary>
        /// Convert utf8Xml to unicodeXml
        /// </summary>
        /// <param name="utf8Xml"></param>
        /// <returns></returns>
        public static string GetUnicodeXmlFromUtf8Xml(string utf8Xml)
        {
            //Remove the encoding="Utf-8"
            string rcodestr = System.Text.RegularExpressions.Regex.Replace(utf8Xml, "encoding=\"[^\"]*\"", "");

            //Convert from Utf8 to Unicode
            byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(rcodestr);
            // The regex removes every encoding attribute, not only the declaration's. Converting
            // the UTF-8 bytes to UTF-16 and decoding them gives back the same text, lone
            // surrogates aside, so the result differs from the input only by the removed
            // attributes.
            byte[] unicodeBytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, utf8Bytes);
            return (System.Text.Encoding.Unicode.GetString(unicodeBytes));
        }

        #endregion
    }
}
