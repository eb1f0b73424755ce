// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file gives SQLite the
// Jet expression functions the translated SQL calls (JetSqlTranslator maps Now() to jet_now()...).
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class JetFunctions
    {
        private static bool s_registered;

        public static void Register()
        {
            if (s_registered) return;
            s_registered = true;
            foreach (Type t in typeof(JetFunctions).GetNestedTypes(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            {
                if (typeof(SqliteFunction).IsAssignableFrom(t)) SqliteFunction.RegisterFunction(t);
            }
        }

        private static bool IsNull(object v) { return v == null || v is DBNull; }

        private static string Str(object v)
        {
            if (IsNull(v)) return null;
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A string that does not parse as a number gives null here, so CInt, CDbl, Int and Fix
        /// return Null for text like "abc", unlike Jet, which raises a type-mismatch error.
        /// </summary>
        private static double? Num(object v)
        {
            if (IsNull(v)) return null;
            if (v is string)
            {
                double d;
                if (double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                return null;
            }
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        private static DateTime? Date(object v)
        {
            if (IsNull(v)) return null;
            object d = v is string ? JetTypes.ParseDate((string)v) : JetTypes.Convert(v, typeof(DateTime));
            return d is DateTime ? (DateTime?)d : null;
        }

        private static string Iso(DateTime d)
        {
            return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static bool Truth(object v)
        {
            double? n = Num(v);
            return n.HasValue && n.Value != 0;
        }

        /// <summary>
        /// Now, Date and CDate here return text in the form yyyy-MM-dd HH:mm:ss rather than a
        /// Date/Time value, and Time returns HH:mm:ss text, unlike Jet, whose functions return
        /// Date/Time values.
        /// </summary>
        [SqliteFunction(Name = "jet_now", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class NowFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return Iso(DateTime.Now); }
        }

        [SqliteFunction(Name = "jet_date", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class DateFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return Iso(DateTime.Today); }
        }

        [SqliteFunction(Name = "jet_time", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class TimeFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture); }
        }

        [SqliteFunction(Name = "jet_nz", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class NzFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (!IsNull(args[0])) return args[0];
                return args.Length > 1 ? args[1] : (object)string.Empty;
            }
        }

        [SqliteFunction(Name = "jet_iif", Arguments = 3, FuncType = FunctionType.Scalar)]
        public sealed class IifFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return Truth(args[0]) ? args[1] : args[2]; }
        }

        [SqliteFunction(Name = "jet_mid", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class MidFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string s = Str(args[0]);
                if (s == null) return DBNull.Value;
                // A start below 1 is treated as 1 in this stub, unlike Jet, where Mid with a start
                // of 0 or less raises an invalid-argument error.
                int start = Math.Max(1, (int)(Num(args[1]) ?? 1)) - 1;
                if (start >= s.Length) return string.Empty;
                int len = args.Length > 2 && !IsNull(args[2]) ? (int)Num(args[2]).Value : s.Length - start;
                return s.Substring(start, Math.Max(0, Math.Min(len, s.Length - start)));
            }
        }

        [SqliteFunction(Name = "jet_left", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class LeftFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string s = Str(args[0]);
                if (s == null) return DBNull.Value;
                // A negative length is clamped to 0 here, unlike Jet, where Left with a negative
                // length raises an error.
                int n = (int)(Num(args[1]) ?? 0);
                return s.Substring(0, Math.Max(0, Math.Min(n, s.Length)));
            }
        }

        [SqliteFunction(Name = "jet_right", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class RightFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string s = Str(args[0]);
                if (s == null) return DBNull.Value;
                int n = Math.Max(0, Math.Min((int)(Num(args[1]) ?? 0), s.Length));
                return s.Substring(s.Length - n);
            }
        }

        /// <summary>InStr([start,] s1, s2): 1-based position, 0 when absent, case-insensitive.</summary>
        [SqliteFunction(Name = "jet_instr", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class InStrFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                int start = 1;
                int i = 0;
                // With four arguments the compare argument is ignored and the search stays
                // case-insensitive, unlike Jet, where a compare of 0 makes InStr case-sensitive.
                if (args.Length > 2)
                {
                    start = (int)(Num(args[0]) ?? 1);
                    i = 1;
                }
                string s1 = Str(args[i]);
                string s2 = Str(args[i + 1]);
                if (s1 == null || s2 == null) return DBNull.Value;
                if (start > s1.Length + 1) return 0L;
                return (long)(s1.IndexOf(s2, Math.Max(0, start - 1), StringComparison.OrdinalIgnoreCase) + 1);
            }
        }

        [SqliteFunction(Name = "jet_cstr", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class CStrFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return IsNull(args[0]) ? (object)DBNull.Value : Str(args[0]); }
        }

        /// <summary>Val(s): the number at the start of the text, 0 when there is none.</summary>
        [SqliteFunction(Name = "jet_val", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class ValFunction : SqliteFunction
        {
            /// <summary>
            /// Only spaces are stripped and the &amp;H and &amp;O prefixes are not read, unlike
            /// Jet's Val, which also skips tabs and line feeds and reads "&amp;HFF" as 255.
            /// </summary>
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0])) return DBNull.Value;
                if (!(args[0] is string)) return Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
                string s = ((string)args[0]).Replace(" ", string.Empty);
                int end = 0;
                double best = 0;
                for (end = 1; end <= s.Length; end++)
                {
                    double d;
                    if (double.TryParse(s.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) best = d;
                }
                return best;
            }
        }

        [SqliteFunction(Name = "jet_isnull", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class IsNullFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return IsNull(args[0]) ? -1L : 0L; }
        }

        /// <summary>
        /// No range check is made here, so a value like 40000 comes back as is, unlike Jet, where
        /// CInt outside -32768 to 32767 raises an overflow error.
        /// </summary>
        [SqliteFunction(Name = "jet_cint", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class CIntFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                double? n = Num(args[0]);
                return n.HasValue ? (object)(long)Math.Round(n.Value, MidpointRounding.ToEven) : DBNull.Value;
            }
        }

        [SqliteFunction(Name = "jet_cdbl", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class CDblFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                double? n = Num(args[0]);
                return n.HasValue ? (object)n.Value : DBNull.Value;
            }
        }

        /// <summary>
        /// Truth goes through Num, so CBool("True") gives 0 here, unlike Jet, where it gives True.
        /// </summary>
        [SqliteFunction(Name = "jet_cbool", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class CBoolFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return IsNull(args[0]) ? (object)DBNull.Value : (Truth(args[0]) ? -1L : 0L); }
        }

        [SqliteFunction(Name = "jet_cdate", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class CDateFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? d = Date(args[0]);
                return d.HasValue ? (object)Iso(d.Value) : DBNull.Value;
            }
        }

        [SqliteFunction(Name = "jet_int", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class IntFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                double? n = Num(args[0]);
                return n.HasValue ? (object)(long)Math.Floor(n.Value) : DBNull.Value;
            }
        }

        [SqliteFunction(Name = "jet_fix", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class FixFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                double? n = Num(args[0]);
                return n.HasValue ? (object)(long)Math.Truncate(n.Value) : DBNull.Value;
            }
        }

        [SqliteFunction(Name = "jet_space", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class SpaceFunction : SqliteFunction
        {
            public override object Invoke(object[] args) { return new string(' ', Math.Max(0, (int)(Num(args[0]) ?? 0))); }
        }

        [SqliteFunction(Name = "jet_strcomp", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class StrCompFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                bool binary = args.Length > 2 && (Num(args[2]) ?? 0) == 0;
                int c = string.Compare(Str(args[0]), Str(args[1]), binary ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                return (long)Math.Sign(c);
            }
        }

        private abstract class DatePartFunction : SqliteFunction
        {
            protected abstract int Part(DateTime d);

            public override object Invoke(object[] args)
            {
                DateTime? d = Date(args[0]);
                return d.HasValue ? (object)(long)Part(d.Value) : DBNull.Value;
            }
        }

        [SqliteFunction(Name = "jet_year", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class YearFunction : DatePartFunction { protected override int Part(DateTime d) { return d.Year; } }

        [SqliteFunction(Name = "jet_month", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class MonthFunction : DatePartFunction { protected override int Part(DateTime d) { return d.Month; } }

        [SqliteFunction(Name = "jet_day", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class DayFunction : DatePartFunction { protected override int Part(DateTime d) { return d.Day; } }

        [SqliteFunction(Name = "jet_hour", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class HourFunction : DatePartFunction { protected override int Part(DateTime d) { return d.Hour; } }

        [SqliteFunction(Name = "jet_minute", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class MinuteFunction : DatePartFunction { protected override int Part(DateTime d) { return d.Minute; } }

        [SqliteFunction(Name = "jet_second", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class SecondFunction : DatePartFunction { protected override int Part(DateTime d) { return d.Second; } }

        /// <summary>Format(value[, format]): dates with Jet's named and custom formats, numbers with .NET custom formats.</summary>
        [SqliteFunction(Name = "jet_format", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class FormatFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0])) return DBNull.Value;
                string format = args.Length > 1 ? Str(args[1]) : null;
                object value = args[0];
                DateTime? date = null;
                if (value is string)
                {
                    object d = JetTypes.ParseDate((string)value);
                    double ignored;
                    if (d is DateTime && !double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out ignored)) date = (DateTime)d;
                }
                if (date.HasValue)
                {
                    // Only these named formats are recognized; others Jet offers, such as Medium
                    // Date, Currency, Scientific or Yes/No, go on to the custom-pattern conversion
                    // here instead of their Jet output.
                    if (string.IsNullOrEmpty(format) || format.Equals("General Date", StringComparison.OrdinalIgnoreCase)) return date.Value.ToString("G", CultureInfo.CurrentCulture);
                    if (format.Equals("Short Date", StringComparison.OrdinalIgnoreCase)) return date.Value.ToString("d", CultureInfo.CurrentCulture);
                    if (format.Equals("Long Date", StringComparison.OrdinalIgnoreCase)) return date.Value.ToString("D", CultureInfo.CurrentCulture);
                    if (format.Equals("Short Time", StringComparison.OrdinalIgnoreCase)) return date.Value.ToString("HH:mm", CultureInfo.CurrentCulture);
                    if (format.Equals("Long Time", StringComparison.OrdinalIgnoreCase)) return date.Value.ToString("T", CultureInfo.CurrentCulture);
                    // Jet: m is month, n is minute; .NET: M is month, m is minute.
                    string net = format.Replace("m", "M").Replace("n", "m").Replace("N", "m");
                    return date.Value.ToString(net, CultureInfo.CurrentCulture);
                }
                double? n = Num(value);
                if (n.HasValue)
                {
                    if (string.IsNullOrEmpty(format) || format.Equals("General Number", StringComparison.OrdinalIgnoreCase)) return n.Value.ToString(CultureInfo.CurrentCulture);
                    if (format.Equals("Fixed", StringComparison.OrdinalIgnoreCase)) return n.Value.ToString("0.00", CultureInfo.CurrentCulture);
                    if (format.Equals("Standard", StringComparison.OrdinalIgnoreCase)) return n.Value.ToString("#,##0.00", CultureInfo.CurrentCulture);
                    if (format.Equals("Percent", StringComparison.OrdinalIgnoreCase)) return (n.Value * 100).ToString("0.00", CultureInfo.CurrentCulture) + "%";
                    return n.Value.ToString(format, CultureInfo.CurrentCulture);
                }
                return Str(value);
            }
        }
    }
}
