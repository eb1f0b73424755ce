// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file maps declared
// column types of the SQLite file to the .NET types and OLE DB type codes Jet would report, and
// converts stored values to them.
using System;
using System.Globalization;
using System.Text;

namespace System.Data.OleDb
{
    internal static class JetTypes
    {
        /// <summary>The .NET type Jet gives a column of this declared type; null when unknown.</summary>
        public static Type ClrType(string declared)
        {
            if (string.IsNullOrEmpty(declared)) return null;
            string d = declared.ToUpperInvariant();
            int paren = d.IndexOf('(');
            if (paren >= 0) d = d.Substring(0, paren);
            d = d.Trim();
            if (d == "NULL") return null;
            if (d.Contains("BINARY") || d.Contains("BLOB") || d == "IMAGE" || d == "OLEOBJECT" || d == "GENERAL") return typeof(byte[]);
            if (d.Contains("CHAR") || d.Contains("TEXT") || d == "MEMO" || d == "NOTE" || d == "STRING" || d == "ALPHANUMERIC" || d == "CLOB") return typeof(string);
            if (d == "BIGINT" || d == "INTEGER8") return typeof(long);
            if (d == "SMALLINT" || d == "SHORT" || d == "INTEGER2") return typeof(short);
            if (d == "TINYINT" || d == "BYTE" || d == "INTEGER1") return typeof(byte);
            if (d.Contains("INT") || d == "LONG" || d == "COUNTER" || d == "AUTOINCREMENT") return typeof(int);
            if (d == "BIT" || d == "YESNO" || d == "LOGICAL" || d == "LOGICAL1" || d == "BOOLEAN" || d == "BOOL") return typeof(bool);
            if (d == "SINGLE" || d == "FLOAT4" || d == "IEEESINGLE") return typeof(float);
            if (d.Contains("DOUB") || d.Contains("FLOA") || d == "REAL" || d == "NUMBER" || d == "IEEEDOUBLE") return typeof(double);
            if (d == "CURRENCY" || d == "MONEY" || d.StartsWith("DECIMAL") || d.StartsWith("NUMERIC") || d == "DEC") return typeof(decimal);
            if (d.Contains("DATE") || d.Contains("TIME")) return typeof(DateTime);
            if (d == "GUID" || d == "UNIQUEIDENTIFIER") return typeof(Guid);
            return null;
        }

        /// <summary>The OLE DB type code (the DATA_TYPE of the Columns rowset) of a declared type.</summary>
        public static int OleDbTypeCode(string declared)
        {
            Type t = ClrType(declared);
            if (t == null || t == typeof(string)) return (int)OleDbType.WChar;
            if (t == typeof(int)) return (int)OleDbType.Integer;
            if (t == typeof(short)) return (int)OleDbType.SmallInt;
            if (t == typeof(byte)) return (int)OleDbType.UnsignedTinyInt;
            if (t == typeof(long)) return (int)OleDbType.BigInt;
            if (t == typeof(bool)) return (int)OleDbType.Boolean;
            if (t == typeof(float)) return (int)OleDbType.Single;
            if (t == typeof(double)) return (int)OleDbType.Double;
            if (t == typeof(decimal))
            {
                string d = declared.ToUpperInvariant();
                return d.StartsWith("CURRENCY") || d.StartsWith("MONEY") ? (int)OleDbType.Currency : (int)OleDbType.Numeric;
            }
            if (t == typeof(DateTime)) return (int)OleDbType.Date;
            if (t == typeof(Guid)) return (int)OleDbType.Guid;
            if (t == typeof(byte[])) return (int)OleDbType.Binary;
            return (int)OleDbType.WChar;
        }

        /// <summary>The CHARACTER_MAXIMUM_LENGTH of a text column; 0 for memo; null for other types.</summary>
        public static long? MaxLength(string declared)
        {
            if (ClrType(declared) != typeof(string) && !string.IsNullOrEmpty(declared)) return null;
            if (string.IsNullOrEmpty(declared)) return 255;
            string d = declared.ToUpperInvariant();
            int paren = d.IndexOf('(');
            if (paren >= 0)
            {
                string inner = d.Substring(paren + 1).TrimEnd(')', ' ').Split(',')[0].Trim();
                long n;
                if (long.TryParse(inner, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
            }
            d = d.Trim();
            if (d == "TEXT" || d == "MEMO" || d == "NOTE" || d == "LONGTEXT" || d == "LONGCHAR" || d == "NTEXT" || d == "CLOB") return 0;
            return 255;
        }

        /// <summary>The type of a column with no declared type, from a value it holds.</summary>
        public static Type FromValue(object value)
        {
            if (value == null || value is DBNull) return typeof(string);
            if (value is long)
            {
                long l = (long)value;
                return l >= int.MinValue && l <= int.MaxValue ? typeof(int) : typeof(long);
            }
            return value.GetType();
        }

        /// <summary>Converts a stored value to the column's type; a value that does not convert is null.</summary>
        public static object Convert(object value, Type target)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (target == null || target == typeof(object) || value.GetType() == target) return value;
            try
            {
                if (target == typeof(string))
                {
                    if (value is byte[]) return Encoding.UTF8.GetString((byte[])value);
                    if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                    if (value is DateTime) return ((DateTime)value).ToString(CultureInfo.CurrentCulture);
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                if (target == typeof(DateTime))
                {
                    if (value is string) return ParseDate((string)value);
                    if (value is double) return DateTime.FromOADate((double)value);
                    if (value is long) return DateTime.FromOADate((long)value);
                    return System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                }
                if (target == typeof(bool))
                {
                    if (value is string)
                    {
                        string s = ((string)value).Trim();
                        bool b;
                        if (bool.TryParse(s, out b)) return b;
                        if (s.Equals("yes", StringComparison.OrdinalIgnoreCase) || s.Equals("on", StringComparison.OrdinalIgnoreCase)) return true;
                        if (s.Equals("no", StringComparison.OrdinalIgnoreCase) || s.Equals("off", StringComparison.OrdinalIgnoreCase)) return false;
                        double n;
                        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n)) return n != 0;
                        return DBNull.Value;
                    }
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                }
                if (target == typeof(Guid))
                {
                    if (value is byte[]) return new Guid((byte[])value);
                    return new Guid(value.ToString());
                }
                if (target == typeof(byte[]))
                {
                    if (value is string) return Encoding.UTF8.GetBytes((string)value);
                    return DBNull.Value;
                }
                if (value is string)
                {
                    string s = ((string)value).Trim();
                    if (s.Length == 0) return DBNull.Value;
                    double n;
                    if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n) &&
                        !double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out n))
                    {
                        return DBNull.Value;
                    }
                    value = n;
                }
                if (value is DateTime) value = ((DateTime)value).ToOADate();
                if (target == typeof(int) || target == typeof(short) || target == typeof(byte) || target == typeof(long))
                {
                    if (value is double) value = Math.Round((double)value, MidpointRounding.ToEven);
                    if (target == typeof(int))
                    {
                        long l = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                        if (l < int.MinValue || l > int.MaxValue) return DBNull.Value;
                    }
                }
                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return DBNull.Value;
            }
        }

        /// <summary>Reads a date stored as text: ISO form, or the current culture's form the code writes.</summary>
        public static object ParseDate(string s)
        {
            DateTime d;
            string[] iso = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-dd HH:mm" };
            if (DateTime.TryParseExact(s.Trim(), iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            double oa;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out oa)) return DateTime.FromOADate(oa);
            return DBNull.Value;
        }

        /// <summary>The value bound to a SQLite parameter for an OLE DB parameter value.</summary>
        public static object ToStorage(object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (value is bool) return (bool)value ? -1L : 0L;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
            if (value is Guid) return ((Guid)value).ToString("B");
            if (value is Enum) return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is decimal) return (double)(decimal)value;
            if (value is float) return (double)(float)value;
            if (value is char) return value.ToString();
            if (value is TimeSpan) return ((TimeSpan)value).ToString();
            if (value is int || value is short || value is byte || value is sbyte || value is ushort || value is uint) return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            return value;
        }
    }
}
