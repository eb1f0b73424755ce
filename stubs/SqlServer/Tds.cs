// Stand-in for SQL Server used for tests and the example: the TDS 7.x wire protocol (packets, login,
// requests, token stream) written from the [MS-TDS] documentation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Type of a column, parameter or value as the stand-in sends it to the client.</summary>
    public sealed class SqlType
    {
        public string Name = "int";   // T-SQL type name (lower case): int, bigint, smallint, tinyint, bit, float, real, nvarchar, varchar, nchar, char, ntext, text, datetime, date, uniqueidentifier, varbinary, binary, image, decimal, numeric, money, xml
        public int Length;             // characters / bytes; -1 = max
        public byte Precision = 18, Scale;
        public byte TdsType;           // type byte as received (for echoing output parameters); 0 = choose
        public int TdsLen;
        public string TvpTypeName;     // table type name for a table-valued parameter
        public List<TdsColumn> TvpColumns;

        public static SqlType Parse(string spec)
        {
            var t = new SqlType();
            spec = (spec ?? "").Trim().ToLowerInvariant().Replace("[", "").Replace("]", "");
            int p = spec.IndexOf('(');
            string name = p >= 0 ? spec.Substring(0, p).Trim() : spec;
            if (name.StartsWith("t_")) name = name.Substring(2);
            if (name.StartsWith("sys.")) name = name.Substring(4);
            if (name == "integer") name = "int";
            if (name == "sysname") { name = "nvarchar"; t.Length = 128; }
            if (name == "double precision" || name == "double") name = "float";
            // Any type name is accepted and kept as written, lower-cased and with brackets
            // removed; SQL Server instead rejects a type it cannot find.
            t.Name = name;
            if (p >= 0)
            {
                string args = spec.Substring(p + 1).TrimEnd(')', ' ');
                string[] a = args.Split(',');
                int n;
                if (a[0].Trim() == "max" || a[0].Trim() == "-1") t.Length = -1;
                else if (int.TryParse(a[0].Trim(), out n)) { t.Length = n; t.Precision = (byte)Math.Min(38, n); }
                if (a.Length > 1 && int.TryParse(a[1].Trim(), out n)) t.Scale = (byte)n;
                if (name == "float" || name == "datetime2" || name == "time") t.Length = 0;
            }
            else if (IsString(name) || IsBinary(name)) t.Length = (name == "ntext" || name == "text" || name == "image" || name == "xml") ? -1 : 1;
            if (name == "ntext" || name == "text" || name == "xml" || name == "image") t.Length = -1;
            if (name == "money" || name == "smallmoney") { t.Precision = 19; t.Scale = 4; }
            return t;
        }
        public static bool IsString(string n) { return n == "nvarchar" || n == "varchar" || n == "nchar" || n == "char" || n == "ntext" || n == "text" || n == "xml" || n == "sql_variant"; }
        public static bool IsBinary(string n) { return n == "varbinary" || n == "binary" || n == "image" || n == "timestamp" || n == "rowversion"; }
        public bool IsInteger { get { return Name == "int" || Name == "bigint" || Name == "smallint" || Name == "tinyint"; } }
        public bool IsDate { get { return Name == "datetime" || Name == "date" || Name == "smalldatetime" || Name == "datetime2" || Name == "datetimeoffset" || Name == "time"; } }
        public override string ToString()
        {
            if (IsString(Name) || IsBinary(Name)) return Name + "(" + (Length < 0 ? "max" : Length.ToString()) + ")";
            if (Name == "decimal" || Name == "numeric") return Name + "(" + Precision + "," + Scale + ")";
            return Name;
        }
        /// <summary>Declared type used in the SQLite table (prefix t_ keeps the SQLite driver from converting values).</summary>
        public string SqliteDecl()
        {
            string s = ToString().Replace("(max)", "(-1)");
            return "t_" + s;
        }
    }

    public sealed class TdsColumn
    {
        public string Name;
        public SqlType Type;
        public bool Nullable = true, Identity, IsDefault;
    }

    public sealed class ResultSet
    {
        public List<TdsColumn> Columns = new List<TdsColumn>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>Reads a TDS message body.</summary>
    public sealed class TdsReader
    {
        public byte[] Buf; public int Pos;
        public TdsReader(byte[] b) { Buf = b; }
        public bool Eof { get { return Pos >= Buf.Length; } }
        public byte U8() { return Buf[Pos++]; }
        public ushort U16() { ushort v = BitConverter.ToUInt16(Buf, Pos); Pos += 2; return v; }
        public int I32() { int v = BitConverter.ToInt32(Buf, Pos); Pos += 4; return v; }
        public uint U32() { uint v = BitConverter.ToUInt32(Buf, Pos); Pos += 4; return v; }
        public long I64() { long v = BitConverter.ToInt64(Buf, Pos); Pos += 8; return v; }
        public ulong U64() { ulong v = BitConverter.ToUInt64(Buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(Buf, Pos, b, 0, n); Pos += n; return b; }
        public string UStr(int chars) { string s = Encoding.Unicode.GetString(Buf, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() { return UStr(U8()); }
        public string UsVarChar() { return UStr(U16()); }

        /// <summary>TYPE_INFO of a column or parameter.</summary>
        public SqlType ReadTypeInfo()
        {
            var t = new SqlType();
            byte tt = U8(); t.TdsType = tt;
            switch (tt)
            {
                case 0x1F: t.Name = "int"; break; // NULLTYPE
                case 0x30: t.Name = "tinyint"; t.TdsLen = 1; break;
                case 0x32: t.Name = "bit"; t.TdsLen = 1; break;
                case 0x34: t.Name = "smallint"; t.TdsLen = 2; break;
                case 0x38: t.Name = "int"; t.TdsLen = 4; break;
                case 0x3A: t.Name = "smalldatetime"; t.TdsLen = 4; break;
                case 0x3B: t.Name = "real"; t.TdsLen = 4; break;
                case 0x3C: t.Name = "money"; t.TdsLen = 8; break;
                case 0x3D: t.Name = "datetime"; t.TdsLen = 8; break;
                case 0x3E: t.Name = "float"; t.TdsLen = 8; break;
                case 0x7A: t.Name = "smallmoney"; t.TdsLen = 4; break;
                case 0x7F: t.Name = "bigint"; t.TdsLen = 8; break;
                case 0x24: t.Name = "uniqueidentifier"; t.TdsLen = U8(); break;
                case 0x26: t.TdsLen = U8(); t.Name = t.TdsLen == 1 ? "tinyint" : t.TdsLen == 2 ? "smallint" : t.TdsLen == 8 ? "bigint" : "int"; break;
                case 0x68: t.Name = "bit"; t.TdsLen = U8(); break;
                case 0x6D: t.TdsLen = U8(); t.Name = t.TdsLen == 4 ? "real" : "float"; break;
                case 0x6E: t.TdsLen = U8(); t.Name = t.TdsLen == 4 ? "smallmoney" : "money"; break;
                case 0x6F: t.TdsLen = U8(); t.Name = t.TdsLen == 4 ? "smalldatetime" : "datetime"; break;
                case 0x6A: case 0x6C: case 0x37: case 0x3F:
                    t.Name = tt == 0x6C || tt == 0x3F ? "numeric" : "decimal"; t.TdsLen = U8(); t.Precision = U8(); t.Scale = U8(); break;
                case 0x28: t.Name = "date"; break;
                case 0x29: t.Name = "time"; t.Scale = U8(); break;
                case 0x2A: t.Name = "datetime2"; t.Scale = U8(); break;
                case 0x2B: t.Name = "datetimeoffset"; t.Scale = U8(); break;
                case 0xA5: case 0xAD: case 0x25: case 0x2D:
                    t.Name = tt == 0xAD || tt == 0x2D ? "binary" : "varbinary";
                    t.TdsLen = tt >= 0x80 ? U16() : U8(); t.Length = t.TdsLen == 0xFFFF ? -1 : t.TdsLen; break;
                case 0xA7: case 0xAF: case 0x27: case 0x2F:
                    t.Name = tt == 0xAF || tt == 0x2F ? "char" : "varchar";
                    t.TdsLen = tt >= 0x80 ? U16() : U8(); t.Length = t.TdsLen == 0xFFFF ? -1 : t.TdsLen;
                    if (tt >= 0x80) Pos += 5; break;
                case 0xE7: case 0xEF:
                    t.Name = tt == 0xEF ? "nchar" : "nvarchar"; t.TdsLen = U16(); t.Length = t.TdsLen == 0xFFFF ? -1 : t.TdsLen / 2; Pos += 5; break;
                case 0x23: case 0x63: case 0x22:
                    t.Name = tt == 0x23 ? "text" : tt == 0x63 ? "ntext" : "image"; t.TdsLen = I32(); t.Length = -1;
                    if (tt != 0x22) Pos += 5; break;
                case 0xF1:
                    t.Name = "xml"; t.Length = -1;
                    if (U8() != 0) { BVarChar(); BVarChar(); UsVarChar(); }
                    break;
                case 0x62: t.Name = "sql_variant"; t.TdsLen = I32(); break;
                case 0xF3:
                    {
                        t.Name = "table";
                        BVarChar(); BVarChar(); t.TvpTypeName = BVarChar();
                        ushort n = U16();
                        t.TvpColumns = new List<TdsColumn>();
                        if (n != 0xFFFF)
                            for (int i = 0; i < n; i++)
                            {
                                U32(); ushort fl = U16();
                                var c = new TdsColumn { Type = ReadTypeInfo(), IsDefault = (fl & 0x200) != 0 };
                                c.Name = BVarChar();
                                t.TvpColumns.Add(c);
                            }
                        for (; ; )
                        {
                            byte tok = U8();
                            if (tok == 0) break;
                            if (tok == 0x10) { int k = U16(); Pos += k * 3; }
                            else if (tok == 0x11) { int k = U16(); Pos += k * 2; }
                            else throw new TdsException("bad TVP metadata token");
                        }
                        break;
                    }
                default: throw new TdsException("unsupported TDS type 0x" + tt.ToString("X2"));
            }
            return t;
        }

        byte[] ReadPlp()
        {
            ulong total = U64();
            if (total == 0xFFFFFFFFFFFFFFFFUL) return null;
            var ms = new MemoryStream();
            for (; ; )
            {
                int n = I32();
                if (n == 0) break;
                ms.Write(Buf, Pos, n); Pos += n;
            }
            return ms.ToArray();
        }

        /// <summary>A value of the given type: null, long, double, decimal, string, byte[], DateTime, Guid, bool, or a ResultSet (TVP).</summary>
        public object ReadValue(SqlType t, bool inRow = false)
        {
            byte tt = t.TdsType;
            switch (tt)
            {
                case 0x1F: return null;
                case 0x30: return (long)U8();
                case 0x32: return U8() != 0;
                case 0x34: return (long)BitConverter.ToInt16(Bytes(2), 0);
                case 0x38: return (long)I32();
                case 0x7F: return I64();
                case 0x3B: return (double)BitConverter.ToSingle(Bytes(4), 0);
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);
                case 0x3C: return Money(8);
                case 0x7A: return Money(4);
                case 0x3D: return DateTimeV(8);
                case 0x3A: return DateTimeV(4);
            }
            if (tt == 0x24 || tt == 0x26 || tt == 0x68 || tt == 0x6D || tt == 0x6E || tt == 0x6F || tt == 0x6A || tt == 0x6C || tt == 0x37 || tt == 0x3F
                || tt == 0x28 || tt == 0x29 || tt == 0x2A || tt == 0x2B || tt == 0x25 || tt == 0x27 || tt == 0x2D || tt == 0x2F)
            {
                int n = U8();
                if (n == 0 && tt != 0x27 && tt != 0x25 && tt != 0x2F && tt != 0x2D) return null;
                if (n == 0) return null;
                switch (tt)
                {
                    case 0x24: return new Guid(Bytes(16));
                    case 0x26: return n == 1 ? (long)U8() : n == 2 ? (long)BitConverter.ToInt16(Bytes(2), 0) : n == 4 ? (long)I32() : I64();
                    case 0x68: return U8() != 0;
                    case 0x6D: return n == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                    case 0x6E: return Money(n);
                    case 0x6F: return DateTimeV(n);
                    case 0x28: return DateV(Bytes(3));
                    case 0x29: return TimeV(Bytes(n), t.Scale).ToString();
                    case 0x2A: { var b = Bytes(n); var tm = TimeV(b, t.Scale, n - 3); return DateV(new[] { b[n - 3], b[n - 2], b[n - 1] }).Add(tm); }
                    // The two bytes after the date, which hold the offset from UTC, are dropped
                    // and a plain DateTime is returned, so the offset is lost; SQL Server keeps it
                    // as part of the value.
                    case 0x2B: { var b = Bytes(n); var tm = TimeV(b, t.Scale, n - 5); return DateV(new[] { b[n - 5], b[n - 4], b[n - 3] }).Add(tm); }
                    case 0x25: case 0x2D: return Bytes(n);
                    // Single-byte strings are decoded with the process's default encoding, and the
                    // collation sent with the type is ignored; SQL Server uses the code page of
                    // that collation.
                    case 0x27: case 0x2F: return Encoding.Default.GetString(Bytes(n));
                    default:
                        {
                            byte sign = U8(); var mag = Bytes(n - 1);
                            var mb = new byte[16]; Array.Copy(mag, mb, Math.Min(16, mag.Length));
                            int lo = BitConverter.ToInt32(mb, 0), mid = BitConverter.ToInt32(mb, 4), hi = BitConverter.ToInt32(mb, 8);
                            return new decimal(lo, mid, hi, sign == 0, t.Scale);
                        }
                }
            }
            if (tt == 0xA5 || tt == 0xAD || tt == 0xA7 || tt == 0xAF || tt == 0xE7 || tt == 0xEF || tt == 0xF1)
            {
                byte[] data;
                if (tt == 0xF1 || t.TdsLen == 0xFFFF) data = ReadPlp();
                else { int n = U16(); if (n == 0xFFFF) return null; data = Bytes(n); }
                if (data == null) return null;
                if (tt == 0xA5 || tt == 0xAD) return data;
                if (tt == 0xA7 || tt == 0xAF) return Encoding.Default.GetString(data);
                return Encoding.Unicode.GetString(data);
            }
            if (tt == 0x23 || tt == 0x63 || tt == 0x22)
            {
                if (inRow)
                {
                    int pl = U8(); if (pl == 0) return null;
                    Pos += pl + 8;
                }
                int n = I32();
                if (n == -1) return null;
                var d = Bytes(n);
                if (tt == 0x22) return d;
                return tt == 0x63 ? Encoding.Unicode.GetString(d) : Encoding.Default.GetString(d);
            }
            if (tt == 0x62)
            {
                int n = I32(); if (n == 0) return null;
                // The bytes of a sql_variant value are skipped and null is returned whatever they
                // hold; SQL Server keeps the value.
                Pos += n; return null;
            }
            if (tt == 0xF3)
            {
                var rs = new ResultSet(); rs.Columns = t.TvpColumns;
                for (; ; )
                {
                    byte tok = U8();
                    if (tok == 0) break;
                    var row = new object[rs.Columns.Count];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = rs.Columns[i].IsDefault ? DefaultMarker.Value : ReadValue(rs.Columns[i].Type);
                    rs.Rows.Add(row);
                }
                return rs;
            }
            throw new TdsException("unsupported value type 0x" + tt.ToString("X2"));
        }

        decimal Money(int n)
        {
            long v = n == 4 ? I32() : ((long)I32() << 32) | U32();
            return v / 10000m;
        }
        DateTime DateTimeV(int n)
        {
            if (n == 4) { int days = U16(); int mins = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
            int d = I32(); uint t = U32();
            return new DateTime(1900, 1, 1).AddDays(d).AddMilliseconds(Math.Round(t * 10 / 3.0));
        }
        static DateTime DateV(byte[] b) { int days = b[0] | (b[1] << 8) | (b[2] << 16); return new DateTime(1, 1, 1).AddDays(days); }
        static TimeSpan TimeV(byte[] b, int scale, int len = -1)
        {
            if (len < 0) len = b.Length;
            long v = 0;
            for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[i];
            for (int i = scale; i < 7; i++) v *= 10;
            return new TimeSpan(v);
        }
    }

    public sealed class DefaultMarker { public static readonly DefaultMarker Value = new DefaultMarker(); }

    public sealed class TdsException : Exception { public TdsException(string m) : base(m) { } }

    /// <summary>Builds a token stream and sends it in packets.</summary>
    public sealed class TdsWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        int lastDoneStatusPos = -1;
        /// <summary>
        /// Every string column and parameter is described with this one collation, while SQL Server
        /// sends the collation of each column.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public long Length { get { return ms.Length; } }
        public void U8(int v) { ms.WriteByte((byte)v); }
        public void U16(int v) { ms.WriteByte((byte)v); ms.WriteByte((byte)(v >> 8)); }
        public void I32(int v) { var b = BitConverter.GetBytes(v); ms.Write(b, 0, 4); }
        public void I64(long v) { var b = BitConverter.GetBytes(v); ms.Write(b, 0, 8); }
        public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
        public void BVarChar(string s) { s = s ?? ""; U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s = s ?? ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void Done(int token, int status, long count, int curCmd = 0xC1)
        {
            U8(token); lastDoneStatusPos = (int)ms.Length; U16(status | 0x01); U16(curCmd); I64(count);
        }
        /// <summary>Clears the MORE bit of the last DONE so that it ends the response.</summary>
        public void Finish(int token)
        {
            if (lastDoneStatusPos < 0 || lastDoneStatusPos != ms.Length - 12) Done(token, 0, 0);
            var buf = ms.GetBuffer();
            buf[lastDoneStatusPos] = (byte)(buf[lastDoneStatusPos] & ~0x01);
        }

        public void EnvChange(int type, string newV, string oldV)
        {
            var body = new TdsWriter(); body.U8(type); body.BVarChar(newV); body.BVarChar(oldV);
            Token(0xE3, body);
        }
        public void EnvChangeBin(int type, byte[] newV, byte[] oldV)
        {
            var body = new TdsWriter(); body.U8(type);
            body.U8(newV == null ? 0 : newV.Length); if (newV != null) body.Bytes(newV);
            body.U8(oldV == null ? 0 : oldV.Length); if (oldV != null) body.Bytes(oldV);
            Token(0xE3, body);
        }
        void Token(int tok, TdsWriter body) { U8(tok); U16((int)body.ms.Length); Bytes(body.ms.ToArray()); }

        public void Message(bool error, int number, int state, int cls, string text, string proc, int line)
        {
            var body = new TdsWriter();
            // The server name is always STANDIN, whereas SQL Server sends its own instance name.
            body.I32(number); body.U8(state); body.U8(cls); body.UsVarChar(text); body.BVarChar("STANDIN"); body.BVarChar(proc ?? ""); body.I32(line);
            Token(error ? 0xAA : 0xAB, body);
        }

        public void LoginAck(string prog, byte[] version)
        {
            var body = new TdsWriter();
            // The version bytes sent here are the same for every client, whatever it asked for at
            // login; SQL Server answers with the version it agrees on with the client.
            body.U8(1); body.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); body.BVarChar(prog); body.Bytes(version);
            Token(0xAD, body);
        }

        public void ReturnStatus(int v) { U8(0x79); I32(v); }

        public void ReturnValue(int ordinal, string name, SqlType t, object v)
        {
            U8(0xAC); U16(ordinal); BVarChar(name); U8(1); I32(0); U16(1);
            TypeInfo(t); Value(t, v);
        }

        public void ColMetadata(List<TdsColumn> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (var c in cols)
            {
                // Every column is flagged nullable and TdsColumn.Nullable is never read, whereas
                // SQL Server marks NOT NULL columns as not nullable.
                I32(0); U16(0x01 | 0x08 | (c.Identity ? 0x10 : 0));
                TypeInfo(c.Type);
                BVarChar(c.Name ?? "");
            }
        }
        public void Row(List<TdsColumn> cols, object[] row)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, row[i]);
        }

        /// <summary>Normalizes a type to one of the wire types the stand-in sends.</summary>
        public static SqlType WireType(SqlType t)
        {
            var w = new SqlType { Name = t.Name, Length = t.Length, Precision = t.Precision, Scale = t.Scale };
            switch (t.Name)
            {
                case "int": case "bigint": case "smallint": case "tinyint": w.TdsType = 0x26; w.TdsLen = t.Name == "bigint" ? 8 : t.Name == "smallint" ? 2 : t.Name == "tinyint" ? 1 : 4; break;
                case "bit": w.TdsType = 0x68; w.TdsLen = 1; break;
                // A real column goes out as an 8-byte float, so the client sees float where SQL
                // Server would report real.
                case "float": case "real": w.Name = "float"; w.TdsType = 0x6D; w.TdsLen = 8; break;
                // All of these date types go out as 8-byte datetime, so the client sees datetime
                // for each, while SQL Server sends date, datetime2, datetimeoffset and
                // smalldatetime with their own types.
                case "datetime": case "smalldatetime": case "date": case "datetime2": case "datetimeoffset": w.Name = "datetime"; w.TdsType = 0x6F; w.TdsLen = 8; break;
                case "uniqueidentifier": w.TdsType = 0x24; w.TdsLen = 16; break;
                // Money and smallmoney go out as decimal, unlike SQL Server, which sends them with
                // the money types.
                case "decimal": case "numeric": case "money": case "smallmoney": w.Name = "decimal"; w.TdsType = 0x6A; w.TdsLen = 17; if (w.Precision == 0) w.Precision = 38; break;
                case "varbinary": case "binary": case "image": case "timestamp": case "rowversion":
                    w.Name = "varbinary"; w.TdsType = 0xA5; w.TdsLen = t.Length < 0 || t.Length > 8000 ? 0xFFFF : Math.Max(1, t.Length); break;
                default:
                    // Varchar, char, text, xml, time and any other name not matched above are sent
                    // as nvarchar; SQL Server keeps single-byte strings, xml and time as their own
                    // types.
                    w.Name = "nvarchar"; w.TdsType = 0xE7; w.TdsLen = t.Length < 0 || t.Length > 4000 || SqlType.IsString(t.Name) && t.Name.EndsWith("text") || t.Name == "xml" ? 0xFFFF : Math.Max(1, t.Length) * 2; break;
            }
            return w;
        }

        public void TypeInfo(SqlType w)
        {
            U8(w.TdsType);
            switch (w.TdsType)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E: U8(w.TdsLen); break;
                case 0x6A: case 0x6C: U8(17); U8(w.Precision); U8(w.Scale); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: U8(w.Scale); break;
                case 0xA5: case 0xAD: U16(w.TdsLen); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: U16(w.TdsLen); Bytes(Collation); break;
                case 0xF1: U8(0); break;
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x3B: case 0x3C: case 0x3D: case 0x3E: case 0x7A: case 0x7F: case 0x3A: break;
                default: throw new TdsException("cannot send type 0x" + w.TdsType.ToString("X2"));
            }
        }

        public void Value(SqlType w, object v)
        {
            if (v is DBNull) v = null;
            switch (w.TdsType)
            {
                case 0x26:
                    if (v == null) { U8(0); return; }
                    {
                        long l = Conv.ToLong(v);
                        U8(w.TdsLen);
                        if (w.TdsLen == 1) U8((int)l); else if (w.TdsLen == 2) U16((int)l); else if (w.TdsLen == 4) I32((int)l); else I64(l);
                    }
                    return;
                case 0x30: U8((int)Conv.ToLong(v)); return;
                case 0x34: U16((int)Conv.ToLong(v)); return;
                case 0x38: I32((int)Conv.ToLong(v)); return;
                case 0x7F: I64(Conv.ToLong(v)); return;
                case 0x68: if (v == null) { U8(0); return; } U8(1); U8(Conv.ToLong(v) != 0 ? 1 : 0); return;
                case 0x32: U8(Conv.ToLong(v) != 0 ? 1 : 0); return;
                case 0x6D:
                    if (v == null) { U8(0); return; }
                    if (w.TdsLen == 4) { U8(4); Bytes(BitConverter.GetBytes((float)Conv.ToDouble(v))); }
                    else { U8(8); Bytes(BitConverter.GetBytes(Conv.ToDouble(v))); }
                    return;
                case 0x3E: Bytes(BitConverter.GetBytes(Conv.ToDouble(v))); return;
                case 0x3B: Bytes(BitConverter.GetBytes((float)Conv.ToDouble(v))); return;
                case 0x6F: case 0x3D:
                    {
                        DateTime? d = v == null ? (DateTime?)null : Conv.ToDate(v);
                        if (w.TdsType == 0x6F) { if (d == null) { U8(0); return; } U8(8); }
                        var dd = d ?? new DateTime(1900, 1, 1);
                        if (w.TdsLen == 4 && w.TdsType == 0x6F) { }
                        int days = (int)(dd.Date - new DateTime(1900, 1, 1)).TotalDays;
                        uint ticks = (uint)Math.Round((dd - dd.Date).TotalMilliseconds * 0.3);
                        I32(days); I32((int)ticks);
                        return;
                    }
                case 0x24:
                    if (v == null) { U8(0); return; }
                    U8(16); Bytes(Conv.ToGuid(v).ToByteArray()); return;
                case 0x6A: case 0x6C:
                    {
                        if (v == null) { U8(0); return; }
                        decimal m = Math.Round(Conv.ToDecimal(v), w.Scale);
                        int[] bits = decimal.GetBits(m);
                        int sc = (bits[3] >> 16) & 0xFF;
                        // rescale to w.Scale
                        decimal unscaled = Math.Abs(m);
                        for (int i = 0; i < w.Scale; i++) unscaled *= 10;
                        unscaled = Math.Round(unscaled);
                        int[] ub = decimal.GetBits(unscaled);
                        U8(17); U8(m < 0 ? 0 : 1); I32(ub[0]); I32(ub[1]); I32(ub[2]); I32(0);
                        return;
                    }
                case 0x6E:
                    {
                        if (v == null) { U8(0); return; }
                        long l = (long)Math.Round(Conv.ToDecimal(v) * 10000m);
                        U8(8); I32((int)(l >> 32)); I32((int)l); return;
                    }
                case 0x3C: { long l = (long)Math.Round(Conv.ToDecimal(v) * 10000m); I32((int)(l >> 32)); I32((int)l); return; }
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xF1:
                    {
                        byte[] data = null;
                        if (v != null)
                        {
                            if (w.TdsType == 0xA5 || w.TdsType == 0xAD) data = v as byte[] ?? Encoding.Unicode.GetBytes(Conv.ToStr(v));
                            else if (w.TdsType == 0xA7 || w.TdsType == 0xAF) data = Encoding.Default.GetBytes(Conv.ToStr(v));
                            else data = Encoding.Unicode.GetBytes(Conv.ToStr(v));
                        }
                        if (w.TdsType == 0xF1 || w.TdsLen == 0xFFFF)
                        {
                            if (data == null) { I64(-1); return; }
                            I64(data.Length);
                            if (data.Length > 0) { I32(data.Length); Bytes(data); }
                            I32(0);
                            return;
                        }
                        if (data == null) { U16(0xFFFF); return; }
                        if (data.Length > w.TdsLen) Array.Resize(ref data, w.TdsLen);
                        U16(data.Length); Bytes(data); return;
                    }
            }
            throw new TdsException("cannot send value of type 0x" + w.TdsType.ToString("X2"));
        }

        public void Send(Stream s, int packetSize, byte type = 0x04)
        {
            var data = ms.ToArray();
            int max = packetSize - 8, off = 0; byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var hdr = new byte[] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, id++, 0 };
                s.Write(hdr, 0, 8); s.Write(data, off, n); off += n;
            } while (off < data.Length);
            s.Flush();
            ms.SetLength(0); lastDoneStatusPos = -1;
        }
    }

    /// <summary>Value conversions shared by the protocol and the engine.</summary>
    public static class Conv
    {
        static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        public static long ToLong(object v)
        {
            if (v == null || v is DBNull) return 0;
            if (v is long) return (long)v;
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is string)
            {
                string s = ((string)v).Trim(); long l; double d;
                if (long.TryParse(s, System.Globalization.NumberStyles.Integer, Inv, out l)) return l;
                // A decimal string such as '1.5' becomes 1 here, while SQL Server fails to convert
                // it to int; the words true and false below are accepted for every integer type,
                // whereas SQL Server takes them only for bit.
                if (double.TryParse(s, System.Globalization.NumberStyles.Float, Inv, out d)) return (long)d;
                if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return 1;
                if (string.Equals(s, "false", StringComparison.OrdinalIgnoreCase)) return 0;
                throw new SqlError(245, 16, "Conversion failed when converting the nvarchar value '" + s + "' to data type int.");
            }
            if (v is double) return (long)Math.Truncate((double)v);
            return Convert.ToInt64(v, Inv);
        }
        public static double ToDouble(object v)
        {
            if (v == null || v is DBNull) return 0;
            if (v is string)
            {
                double d;
                if (double.TryParse(((string)v).Trim(), System.Globalization.NumberStyles.Float, Inv, out d)) return d;
                throw new SqlError(8114, 16, "Error converting data type nvarchar to float.");
            }
            return Convert.ToDouble(v, Inv);
        }
        public static decimal ToDecimal(object v)
        {
            if (v is string) return decimal.Parse(((string)v).Trim(), System.Globalization.NumberStyles.Float, Inv);
            return Convert.ToDecimal(v, Inv);
        }
        public static string ToStr(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is string) return (string)v;
            if (v is double) return ((double)v).ToString("R", Inv);
            if (v is DateTime) return ((DateTime)v).ToString(DateFormat, Inv);
            if (v is Guid) return ((Guid)v).ToString().ToUpperInvariant();
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
            return Convert.ToString(v, Inv);
        }
        public static DateTime ToDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is string)
            {
                DateTime d;
                string s = ((string)v).Trim();
                if (s.Length == 0) return new DateTime(1900, 1, 1);
                if (DateTime.TryParse(s, Inv, System.Globalization.DateTimeStyles.None, out d)) return d;
                if (DateTime.TryParseExact(s, new[] { "yyyyMMdd", "yyyyMMdd HH:mm:ss", "MM/dd/yyyy HH:mm:ss" }, Inv, System.Globalization.DateTimeStyles.None, out d)) return d;
                throw new SqlError(241, 16, "Conversion failed when converting date and/or time from character string.");
            }
            if (v is long || v is double) return new DateTime(1900, 1, 1).AddDays(ToDouble(v));
            return Convert.ToDateTime(v, Inv);
        }
        public static Guid ToGuid(object v)
        {
            if (v is Guid) return (Guid)v;
            if (v is byte[] && ((byte[])v).Length == 16) return new Guid((byte[])v);
            Guid g;
            if (Guid.TryParse(ToStr(v), out g)) return g;
            throw new SqlError(8169, 16, "Conversion failed when converting from a character string to uniqueidentifier.");
        }
        /// <summary>Turns a client value into what is stored in SQLite.</summary>
        public static object ToStore(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is DateTime) return ((DateTime)v).ToString(DateFormat, Inv);
            if (v is Guid) return ((Guid)v).ToString().ToUpperInvariant();
            if (v is decimal) { decimal m = (decimal)v; if (m == Math.Truncate(m) && Math.Abs(m) < long.MaxValue) return (long)m; return (double)m; }
            if (v is int || v is short || v is byte) return Convert.ToInt64(v);
            if (v is float) return (double)(float)v;
            return v;
        }
        /// <summary>Converts a stored value to what a column of type t holds.</summary>
        public static object Coerce(object v, SqlType t)
        {
            if (v == null || v is DBNull) return null;
            switch (t.Name)
            {
                case "int": case "bigint": case "smallint": case "tinyint": case "bit":
                    if (v is double) return (long)Math.Truncate((double)v);
                    return ToLong(v);
                case "float": case "real": return ToDouble(v);
                case "decimal": case "numeric": case "money": case "smallmoney":
                    return v is string ? (object)ToDouble(v) : v is long ? v : Math.Round(ToDouble(v), t.Scale);
                case "datetime": case "smalldatetime": case "date": case "datetime2":
                    { var d = ToDate(v); if (t.Name == "date") d = d.Date; return d.ToString(DateFormat, Inv); }
                case "uniqueidentifier": return ToGuid(v).ToString().ToUpperInvariant();
                case "varbinary": case "binary": case "image": return v is byte[] ? v : (object)ToStr(v);
                default:
                    {
                        string s = ToStr(v);
                        if (t.Length > 0 && s.Length > t.Length && (t.Name.Contains("char"))) s = s.Substring(0, t.Length);
                        return s;
                    }
            }
        }
    }

    /// <summary>An error reported to the client with a SQL Server error number.</summary>
    public sealed class SqlError : Exception
    {
        public int Number, Class, State = 1; public string Proc; public int Line = 1;
        public SqlError(int number, int cls, string msg) : base(msg) { Number = number; Class = cls; }
    }
}
