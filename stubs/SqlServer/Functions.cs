// Stand-in for SQL Server used for tests and the example: T-SQL built-in functions that SQLite lacks,
// registered as SQLite user functions.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class F
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public static bool Null(object o) { return o == null || o is DBNull; }
        public static bool IsNum(object o) { return o is long || o is double || o is int; }
        public static string S(object o) { return Null(o) ? null : Conv.ToStr(o); }
        public static void RegisterAll()
        {
            foreach (var t in typeof(F).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(SqliteFunction)) && t.GetCustomAttributes(typeof(SqliteFunctionAttribute), false).Length > 0)
                    SqliteFunction.RegisterFunction(t);
        }
        public static DateTime? D(object o) { if (Null(o)) return null; var s = o as string; if (s != null && s.Trim() == "") return new DateTime(1900, 1, 1); return Conv.ToDate(o); }
        public static string DS(DateTime d) { return d.ToString(Conv.DateFormat, Inv); }
        public static string Part(object p)
        {
            string s = (S(p) ?? "").Trim().ToLowerInvariant();
            switch (s)
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "dd": case "d": case "day": return "day";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
            }
            return s;
        }
        public static object Throw(Exception e) { throw e; }
    }

    [SqliteFunction(Name = "tsql_add", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FAdd : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (F.Null(a[0]) || F.Null(a[1])) return null;
            bool s0 = a[0] is string, s1 = a[1] is string;
            if (s0 && s1) return (string)a[0] + (string)a[1];
            if (!s0 && !s1)
            {
                if (a[0] is byte[] || a[1] is byte[]) return Conv.ToStr(a[0]) + Conv.ToStr(a[1]);
                if (a[0] is long && a[1] is long) return (long)a[0] + (long)a[1];
                return Conv.ToDouble(a[0]) + Conv.ToDouble(a[1]);
            }
            // string + number: the number decides, as in T-SQL (the string is converted)
            var str = (string)(s0 ? a[0] : a[1]); var num = s0 ? a[1] : a[0];
            double d;
            // A string in the date format plus a number gives that date moved by that many days in
            // this stub. SQL Server instead converts the string to int, so the same addition fails
            // there with error 245.
            if (DateTime.TryParseExact(str, Conv.DateFormat, F.Inv, DateTimeStyles.None, out var dt)) return F.DS(dt.AddDays(Conv.ToDouble(num)));
            if (double.TryParse(str.Trim(), NumberStyles.Float, F.Inv, out d))
            {
                if (num is long && (long.TryParse(str.Trim(), out var l))) return l + (long)num;
                // A non-integer numeric string added to an integer gives a double here: '1.5' + 1
                // returns 2.5. SQL Server fails converting '1.5' to int.
                return d + Conv.ToDouble(num);
            }
            throw new SqlError(245, 16, "Conversion failed when converting the nvarchar value '" + str + "' to data type int.");
        }
    }

    [SqliteFunction(Name = "tsql_len", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FLen : SqliteFunction { public override object Invoke(object[] a) { var s = F.S(a[0]); return s == null ? null : (object)(long)s.TrimEnd(' ').Length; } }

    [SqliteFunction(Name = "tsql_datalength", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FDataLength : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return null; if (a[0] is byte[]) return (long)((byte[])a[0]).Length; if (a[0] is string) return (long)((string)a[0]).Length * 2; return 8L; } }

    [SqliteFunction(Name = "tsql_charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FCharIndex : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            string f = F.S(a[0]), s = F.S(a[1]);
            if (f == null || s == null) return null;
            int start = a.Length > 2 && !F.Null(a[2]) ? (int)Math.Max(1, Conv.ToLong(a[2])) : 1;
            if (start > s.Length) return 0L;
            return (long)(s.IndexOf(f, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }
    }

    [SqliteFunction(Name = "tsql_patindex", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FPatIndex : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            string p = F.S(a[0]), s = F.S(a[1]);
            if (p == null || s == null) return null;
            var rx = "^" + System.Text.RegularExpressions.Regex.Escape(p).Replace("%", ".*").Replace("_", ".").Replace("\\[", "[");
            var m = System.Text.RegularExpressions.Regex.Match(s, rx.TrimStart('^').TrimStart('.', '*').Length == rx.Length - 1 ? rx : rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Without a leading % this returns only 1 or 0, and the pattern is not anchored at its
            // end: 'ab' against 'abc' gives 1, where SQL Server gives 0. With a leading %, the
            // stub trims the % signs and searches for the rest literally, so _ and [] are not
            // wildcards, unlike SQL Server.
            if (!p.StartsWith("%")) return m.Success ? 1L : 0L;
            string core = p.Trim('%');
            int i = s.IndexOf(core, StringComparison.OrdinalIgnoreCase);
            return (long)(i + 1);
        }
    }

    /// <summary>
    /// A negative length gives an empty string in this stub. SQL Server raises an invalid-length
    /// error for LEFT and for RIGHT below.
    /// </summary>
    [SqliteFunction(Name = "tsql_left", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FLeft : SqliteFunction { public override object Invoke(object[] a) { var s = F.S(a[0]); if (s == null || F.Null(a[1])) return null; int n = (int)Conv.ToLong(a[1]); return s.Substring(0, Math.Max(0, Math.Min(n, s.Length))); } }

    [SqliteFunction(Name = "tsql_right", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FRight : SqliteFunction { public override object Invoke(object[] a) { var s = F.S(a[0]); if (s == null || F.Null(a[1])) return null; int n = Math.Max(0, Math.Min((int)Conv.ToLong(a[1]), s.Length)); return s.Substring(s.Length - n); } }

    [SqliteFunction(Name = "tsql_getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class FGetDate : SqliteFunction { public override object Invoke(object[] a) { return F.DS(DateTime.Now); } }

    [SqliteFunction(Name = "tsql_newid", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class FNewId : SqliteFunction { public override object Invoke(object[] a) { return Guid.NewGuid().ToString().ToUpperInvariant(); } }

    [SqliteFunction(Name = "tsql_dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FDateAdd : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var d = F.D(a[2]); if (d == null || F.Null(a[1])) return null;
            // The count keeps its fraction for week, day, hour, minute, second and millisecond, so
            // 1.5 days adds 36 hours. SQL Server's DATEADD truncates the number to an integer
            // first.
            double n = Conv.ToDouble(a[1]); var v = d.Value;
            switch (F.Part(a[0]))
            {
                case "year": v = v.AddYears((int)n); break;
                case "quarter": v = v.AddMonths(3 * (int)n); break;
                case "month": v = v.AddMonths((int)n); break;
                case "week": v = v.AddDays(7 * n); break;
                case "hour": v = v.AddHours(n); break;
                case "minute": v = v.AddMinutes(n); break;
                case "second": v = v.AddSeconds(n); break;
                case "millisecond": v = v.AddMilliseconds(n); break;
                default: v = v.AddDays(n); break;
            }
            return F.DS(v);
        }
    }

    [SqliteFunction(Name = "tsql_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FDateDiff : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var x = F.D(a[1]); var y = F.D(a[2]); if (x == null || y == null) return null;
            DateTime d1 = x.Value, d2 = y.Value;
            switch (F.Part(a[0]))
            {
                case "year": return (long)(d2.Year - d1.Year);
                case "quarter": return (long)((d2.Year * 12 + d2.Month - 1) / 3 - (d1.Year * 12 + d1.Month - 1) / 3);
                case "month": return (long)(d2.Year * 12 + d2.Month - d1.Year * 12 - d1.Month);
                // Weeks, minutes and seconds are counted as whole elapsed units here. SQL Server
                // counts boundaries crossed instead: DATEDIFF(minute, '10:00:59', '10:01:00') is 1
                // in SQL Server and 0 in this stub.
                case "week": return (long)Math.Floor((d2.Date - d1.Date).TotalDays / 7);
                case "hour": return (long)Math.Floor((new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, 0, 0) - new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0)).TotalHours);
                case "minute": return (long)Math.Floor((d2 - d1).TotalMinutes);
                case "second": return (long)Math.Floor((d2 - d1).TotalSeconds);
                case "millisecond": return (long)(d2 - d1).TotalMilliseconds;
                default: return (long)(d2.Date - d1.Date).TotalDays;
            }
        }
    }

    [SqliteFunction(Name = "tsql_datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FDatePart : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var x = F.D(a[1]); if (x == null) return null; var d = x.Value;
            switch (F.Part(a[0]))
            {
                case "year": return (long)d.Year;
                case "quarter": return (long)((d.Month - 1) / 3 + 1);
                case "month": return (long)d.Month;
                case "dayofyear": return (long)d.DayOfYear;
                case "week": return (long)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                // Sunday is always 1 in this stub. In SQL Server the weekday number follows the
                // session's SET DATEFIRST setting.
                case "weekday": return (long)d.DayOfWeek + 1;
                case "hour": return (long)d.Hour;
                case "minute": return (long)d.Minute;
                case "second": return (long)d.Second;
                case "millisecond": return (long)d.Millisecond;
                default: return (long)d.Day;
            }
        }
    }

    [SqliteFunction(Name = "tsql_ceiling", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FCeiling : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return null; if (a[0] is long) return a[0]; return Math.Ceiling(Conv.ToDouble(a[0])); } }
    [SqliteFunction(Name = "tsql_floor", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FFloor : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return null; if (a[0] is long) return a[0]; return Math.Floor(Conv.ToDouble(a[0])); } }
    [SqliteFunction(Name = "tsql_power", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FPower : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0]) || F.Null(a[1])) return null; var r = Math.Pow(Conv.ToDouble(a[0]), Conv.ToDouble(a[1])); if (a[0] is long) return (long)r; return r; } }
    /// <summary>
    /// A negative argument gives NaN here, and LOG of zero gives negative infinity. SQL Server
    /// raises an invalid floating point operation error for both.
    /// </summary>
    [SqliteFunction(Name = "tsql_sqrt", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FSqrt : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return null; return Math.Sqrt(Conv.ToDouble(a[0])); } }
    [SqliteFunction(Name = "tsql_log", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FLog : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return null; return a.Length > 1 ? Math.Log(Conv.ToDouble(a[0]), Conv.ToDouble(a[1])) : Math.Log(Conv.ToDouble(a[0])); } }

    /// <summary>
    /// A negative count gives an empty string here, where SQL Server's REPLICATE returns NULL.
    /// </summary>
    [SqliteFunction(Name = "tsql_replicate", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FReplicate : SqliteFunction { public override object Invoke(object[] a) { var s = F.S(a[0]); if (s == null || F.Null(a[1])) return null; var sb = new StringBuilder(); for (long i = 0; i < Conv.ToLong(a[1]); i++) sb.Append(s); return sb.ToString(); } }
    [SqliteFunction(Name = "tsql_reverse", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FReverse : SqliteFunction { public override object Invoke(object[] a) { var s = F.S(a[0]); if (s == null) return null; var c = s.ToCharArray(); Array.Reverse(c); return new string(c); } }
    [SqliteFunction(Name = "tsql_str", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FStr : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (F.Null(a[0])) return null;
            int len = a.Length > 1 ? (int)Conv.ToLong(a[1]) : 10, dec = a.Length > 2 ? (int)Conv.ToLong(a[2]) : 0;
            var s = Math.Round(Conv.ToDouble(a[0]), dec, MidpointRounding.AwayFromZero).ToString("F" + dec, F.Inv);
            return s.Length > len ? new string('*', len) : s.PadLeft(len);
        }
    }
    [SqliteFunction(Name = "tsql_stuff", Arguments = 4, FuncType = FunctionType.Scalar)]
    public class FStuff : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var s = F.S(a[0]); if (s == null) return null;
            int st = (int)Conv.ToLong(a[1]) - 1, n = (int)Conv.ToLong(a[2]);
            // A start of one past the length is accepted, so STUFF('abc', 4, 0, 'x') gives 'abcx'.
            // SQL Server returns NULL when the start exceeds the string's length.
            if (st < 0 || st > s.Length) return null;
            n = Math.Min(n, s.Length - st);
            return s.Substring(0, st) + (F.S(a[3]) ?? "") + s.Substring(st + n);
        }
    }
    [SqliteFunction(Name = "tsql_isnumeric", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FIsNumeric : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return 0L; if (F.IsNum(a[0])) return 1L; double d; return double.TryParse(F.S(a[0]), NumberStyles.Float, F.Inv, out d) ? 1L : 0L; } }
    [SqliteFunction(Name = "tsql_isdate", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FIsDate : SqliteFunction { public override object Invoke(object[] a) { if (F.Null(a[0])) return 0L; DateTime d; return DateTime.TryParse(F.S(a[0]), F.Inv, DateTimeStyles.None, out d) ? 1L : 0L; } }
    [SqliteFunction(Name = "tsql_quotename", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FQuoteName : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var s = F.S(a[0]); if (s == null) return null;
            string q = a.Length > 1 ? F.S(a[1]) : "[";
            if (q == "'") return "'" + s.Replace("'", "''") + "'";
            if (q == "\"") return "\"" + s.Replace("\"", "\"\"") + "\"";
            // Any quote character other than ' and " falls back to brackets here. SQL Server
            // returns NULL for characters it does not accept, and it returns NULL for input longer
            // than 128 characters, which this stub does not check.
            return "[" + s.Replace("]", "]]") + "]";
        }
    }

    [SqliteFunction(Name = "tsql_lvl", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class FLvl : SqliteFunction { public override object Invoke(object[] a) { return Session.LevelType(F.S(a[0])); } }

    [SqliteFunction(Name = "tsql_convert", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FConvert : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var t = SqlType.Parse(F.S(a[0]));
            object v = a[1];
            if (F.Null(v)) return null;
            long style = a.Length > 2 && !F.Null(a[2]) ? Conv.ToLong(a[2]) : -1;
            if (SqlType.IsString(t.Name) && t.Name != "xml")
            {
                string s;
                var str = v as string;
                DateTime dt;
                if (style >= 0 && str != null && DateTime.TryParse(str, F.Inv, DateTimeStyles.None, out dt)) s = DateStyle(dt, style);
                else if (v is double) { double d = (double)v; s = d == Math.Floor(d) && Math.Abs(d) < 1e15 ? d.ToString("0", F.Inv) : d.ToString("G15", F.Inv); }
                else s = Conv.ToStr(v);
                int len = t.Length == 1 && !F.S(a[0]).Contains("(") ? 30 : t.Length;
                if (len > 0 && s.Length > len) s = s.Substring(0, len);
                return s;
            }
            if (t.IsInteger || t.Name == "bit")
            {
                if (v is string)
                {
                    string s = ((string)v).Trim();
                    long l;
                    if (s.Length == 0) return 0L; // as SQL Server converts an empty string
                    if (long.TryParse(s, NumberStyles.Integer, F.Inv, out l)) return t.Name == "bit" ? (l != 0 ? 1L : 0L) : l;
                    if (t.Name == "bit") return Conv.ToLong(s) != 0 ? 1L : 0L;
                    throw new SqlError(245, 16, "Conversion failed when converting the nvarchar value '" + s + "' to data type " + t.Name + ".");
                }
                if (v is double) { long l = (long)Math.Truncate((double)v); return t.Name == "bit" ? (l != 0 ? 1L : 0L) : l; }
                if (v is long) return t.Name == "bit" ? ((long)v != 0 ? 1L : 0L) : v;
                return Conv.ToLong(v);
            }
            if (t.Name == "float" || t.Name == "real") return Conv.ToDouble(v);
            if (t.Name == "decimal" || t.Name == "numeric" || t.Name == "money" || t.Name == "smallmoney")
            {
                // Only the scale is applied here. Precision is never checked, so a value too large
                // for decimal(5,2) passes, where SQL Server raises an arithmetic overflow error.
                double d = Math.Round(Conv.ToDouble(v), t.Scale, MidpointRounding.AwayFromZero);
                if (t.Scale == 0) return (long)d;
                return d;
            }
            if (t.IsDate)
            {
                var d = v is string && ((string)v).Trim() == "" ? new DateTime(1900, 1, 1) : Conv.ToDate(v);
                if (v is string && (style == 103 || style == 104 || style == 105))
                    d = DateTime.ParseExact(((string)v).Trim().Substring(0, Math.Min(10, ((string)v).Trim().Length)), style == 103 ? "dd/MM/yyyy" : style == 104 ? "dd.MM.yyyy" : "dd-MM-yyyy", F.Inv);
                if (t.Name == "date") d = d.Date;
                return F.DS(d);
            }
            if (t.Name == "uniqueidentifier") return Conv.ToGuid(v).ToString().ToUpperInvariant();
            if (SqlType.IsBinary(t.Name)) return v is byte[] ? v : Encoding.Unicode.GetBytes(Conv.ToStr(v));
            return v;
        }
        static string DateStyle(DateTime d, long style)
        {
            switch (style)
            {
                case 101: return d.ToString("MM/dd/yyyy", F.Inv);
                case 102: return d.ToString("yyyy.MM.dd", F.Inv);
                case 103: return d.ToString("dd/MM/yyyy", F.Inv);
                case 104: return d.ToString("dd.MM.yyyy", F.Inv);
                case 105: return d.ToString("dd-MM-yyyy", F.Inv);
                case 108: return d.ToString("HH:mm:ss", F.Inv);
                case 110: return d.ToString("MM-dd-yyyy", F.Inv);
                case 111: return d.ToString("yyyy/MM/dd", F.Inv);
                case 112: return d.ToString("yyyyMMdd", F.Inv);
                case 120: case 20: return d.ToString("yyyy-MM-dd HH:mm:ss", F.Inv);
                case 121: case 21: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", F.Inv);
                case 126: case 127: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", F.Inv);
                case 23: return d.ToString("yyyy-MM-dd", F.Inv);
                default: return d.ToString("MMM d yyyy h:mmtt", F.Inv);
            }
        }
    }

    [SqliteFunction(Name = "tsql_object_id", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FObjectId : SqliteFunction { public override object Invoke(object[] a) { var s = F.S(a[0]); if (s == null) return null; return Session.Current.ObjectId(s); } }

    [SqliteFunction(Name = "tsql_objectproperty", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FObjectProperty : SqliteFunction { public override object Invoke(object[] a) { return Session.Current.ObjectProperty(F.Null(a[0]) ? 0 : Conv.ToLong(a[0]), F.S(a[1])); } }

    [SqliteFunction(Name = "tsql_col_length", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FColLength : SqliteFunction { public override object Invoke(object[] a) { return Session.Current.ColLength(F.S(a[0]), F.S(a[1])); } }

    [SqliteFunction(Name = "tsql_udf", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class FUdf : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            return Session.Current.CallUdf(F.S(a[0]), a.Skip(1).Select(x => F.Null(x) ? null : x).ToArray());
        }
    }

    static class XmlF
    {
        public static XmlDocument Doc(object v)
        {
            var s = F.S(v); if (s == null) return null;
            var d = new XmlDocument();
            try { d.LoadXml("<__r>" + System.Text.RegularExpressions.Regex.Replace(s, @"^\s*<\?xml[^>]*\?>", "") + "</__r>"); }
            catch (XmlException e) { throw new SqlError(9400, 16, "XML parsing: " + e.Message); }
            return d;
        }
        public static string Path(object p)
        {
            var s = (F.S(p) ?? "").Trim();
            if (s.StartsWith("/")) return "/__r" + s;
            if (s.StartsWith("(")) return s.Replace("(/", "(/__r/").Insert(1, s.StartsWith("(/") ? "" : "/__r/");
            return "/__r/" + s;
        }
    }

    [SqliteFunction(Name = "tsql_xml_value", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FXmlValue : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var d = XmlF.Doc(a[0]); if (d == null) return null;
            var n = d.SelectSingleNode(XmlF.Path(a[1]));
            if (n == null) return null;
            var conv = new FConvert();
            return conv.Invoke(new object[] { a[2], n.InnerText });
        }
    }

    /// <summary>x.nodes('path'): the matched nodes' XML as a JSON array, for a join over json_each.</summary>
    [SqliteFunction(Name = "tsql_xml_nodes", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FXmlNodes : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var d = XmlF.Doc(a[0]); if (d == null || F.Null(a[1])) return null;
            return "[" + string.Join(",", d.SelectNodes(XmlF.Path(a[1])).Cast<XmlNode>().Select(n =>
                "\"" + System.Text.RegularExpressions.Regex.Replace(n.OuterXml, @"[\x00-\x1f""\\]", m => "\\u" + ((int)m.Value[0]).ToString("x4")) + "\"")) + "]";
        }
    }

    /// <summary>T.c.value('path','type') on a row of x.nodes(): the path is taken from that node.</summary>
    [SqliteFunction(Name = "tsql_xml_node_value", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class FXmlNodeValue : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            var n = XmlF.Doc(a[0]).DocumentElement.FirstChild.SelectSingleNode(F.S(a[1]));
            return n == null ? null : new FConvert().Invoke(new object[] { a[2], n.InnerText });
        }
    }

    [SqliteFunction(Name = "tsql_xml_exist", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FXmlExist : SqliteFunction
    {
        public override object Invoke(object[] a) { var d = XmlF.Doc(a[0]); if (d == null) return null; return d.SelectNodes(XmlF.Path(a[1])).Count > 0 ? 1L : 0L; }
    }

    [SqliteFunction(Name = "tsql_xml_query", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FXmlQuery : SqliteFunction
    {
        /// <summary>The FLWOR subset: for $v in path [where cond] return &lt;tag attr="{expr}" ... /&gt;.</summary>
        static string Flwor(XmlDocument d, string q)
        {
            var m = System.Text.RegularExpressions.Regex.Match(q, @"^\s*for\s+\$(\w+)\s+in\s+(.+?)\s+(?:where\s+(.+?)\s+)?return\s+<(\w+)((?:\s+[\w:]+\s*=\s*""[^""]*"")*)\s*/>\s*$", System.Text.RegularExpressions.RegexOptions.Singleline);
            if (!m.Success) throw new SqlError(2389, 16, "This XQuery expression is not supported by this server.");
            string v = "$" + m.Groups[1].Value;
            Func<string, string> rel = e => e.Replace(v, ".");
            var attrs = System.Text.RegularExpressions.Regex.Matches(m.Groups[5].Value, @"([\w:]+)\s*=\s*""([^""]*)""");
            var sb = new StringBuilder();
            foreach (XmlNode n in d.SelectNodes(XmlF.Path(m.Groups[2].Value)))
            {
                var nav = n.CreateNavigator();
                if (m.Groups[3].Success && !Convert.ToBoolean(nav.Evaluate("boolean(" + rel(m.Groups[3].Value) + ")"))) continue;
                sb.Append('<').Append(m.Groups[4].Value);
                foreach (System.Text.RegularExpressions.Match a in attrs)
                {
                    string val = System.Text.RegularExpressions.Regex.Replace(a.Groups[2].Value, @"\{(.*?)\}", x => Convert.ToString(nav.Evaluate("string(" + rel(x.Groups[1].Value) + ")"), F.Inv));
                    sb.Append(' ').Append(a.Groups[1].Value).Append("=\"").Append(System.Security.SecurityElement.Escape(val)).Append('"');
                }
                sb.Append(" />");
            }
            return sb.ToString();
        }

        public override object Invoke(object[] a)
        {
            var d = XmlF.Doc(a[0]); if (d == null) return null;
            string q = F.S(a[1]) ?? "";
            if (q.TrimStart().StartsWith("for ", StringComparison.OrdinalIgnoreCase)) return Flwor(d, q);
            var sb = new StringBuilder();
            foreach (XmlNode n in d.SelectNodes(XmlF.Path(q))) sb.Append(n.OuterXml);
            return sb.ToString();
        }
    }
}
