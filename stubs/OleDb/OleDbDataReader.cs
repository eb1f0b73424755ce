// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is the data
// reader. Over SQLite it gives each column the type Jet would (a declared int column is Int32,
// datetime is DateTime, yes/no is Boolean; a column without a declared type takes the type of its
// first value, a whole number as Int32), whatever form SQLite stored the value in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : DbDataReader
    {
        private DbDataReader m_inner;
        private readonly bool m_jet;
        private readonly OleDbConnection m_connection;
        private readonly bool m_closeConnection;
        private bool m_closed;
        private Type[] m_types;
        private string[] m_names;
        private object[] m_current;
        private object[] m_peeked;
        private bool m_hasPeek;
        private int m_recordsAffected = -1;

        /// <summary>The command underneath, disposed with the reader.</summary>
        internal IDisposable Owned;

        internal OleDbDataReader(DbDataReader inner, bool jet, OleDbConnection connection, bool closeConnection)
        {
            m_inner = inner;
            m_jet = jet;
            m_connection = connection;
            m_closeConnection = closeConnection;
            Init();
        }

        /// <summary>A value as SQLite holds it, whatever the declared type of its column claims.</summary>
        internal static object RawValue(DbDataReader r, int i)
        {
            if (r.IsDBNull(i)) return DBNull.Value;
            try
            {
                return r.GetValue(i);
            }
            catch (Exception)
            {
            }
            try { return r.GetString(i); } catch (Exception) { }
            try { return r.GetDouble(i); } catch (Exception) { }
            try { return r.GetInt64(i); } catch (Exception) { }
            return DBNull.Value;
        }

        private void Init()
        {
            m_current = null;
            m_hasPeek = false;
            int count = m_inner == null ? 0 : m_inner.FieldCount;
            m_types = new Type[count];
            m_names = new string[count];
            for (int i = 0; i < count; i++) m_names[i] = m_inner.GetName(i);
            if (!m_jet)
            {
                for (int i = 0; i < count; i++) m_types[i] = m_inner.GetFieldType(i);
                return;
            }
            bool unknown = false;
            for (int i = 0; i < count; i++)
            {
                string declared = null;
                try { declared = m_inner.GetDataTypeName(i); } catch (Exception) { }
                m_types[i] = JetTypes.ClrType(declared);
                if (m_types[i] == null) unknown = true;
            }
            if (unknown)
            {
                // The type of an expression column comes from its first value.
                m_hasPeek = m_inner.Read();
                if (m_hasPeek)
                {
                    m_peeked = new object[count];
                    for (int i = 0; i < count; i++) m_peeked[i] = RawValue(m_inner, i);
                }
                for (int i = 0; i < count; i++)
                {
                    if (m_types[i] == null) m_types[i] = m_hasPeek ? JetTypes.FromValue(m_peeked[i]) : typeof(string);
                }
            }
        }

        private object[] Convert(object[] raw)
        {
            object[] row = new object[raw.Length];
            for (int i = 0; i < raw.Length; i++) row[i] = JetTypes.Convert(raw[i], m_types[i]);
            return row;
        }

        public override bool Read()
        {
            if (m_closed) throw new InvalidOperationException("Invalid attempt to call Read when reader is closed.");
            if (m_inner == null) return false;
            if (!m_jet)
            {
                if (!m_inner.Read()) return false;
                m_current = new object[m_types.Length];
                m_inner.GetValues(m_current);
                return true;
            }
            if (m_hasPeek)
            {
                m_hasPeek = false;
                m_current = Convert(m_peeked);
                m_peeked = null;
                return true;
            }
            if (!m_inner.Read())
            {
                m_current = null;
                return false;
            }
            object[] raw = new object[m_types.Length];
            for (int i = 0; i < raw.Length; i++) raw[i] = RawValue(m_inner, i);
            m_current = Convert(raw);
            return true;
        }

        public override bool NextResult()
        {
            if (m_inner == null || !m_inner.NextResult()) return false;
            Init();
            return true;
        }

        private object[] Row
        {
            get
            {
                if (m_current == null) throw new InvalidOperationException("No data exists for the row/column.");
                return m_current;
            }
        }

        public override object GetValue(int ordinal) { return Row[ordinal]; }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, Row.Length);
            Array.Copy(Row, values, n);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return Row[ordinal] is DBNull; }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }

        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override int FieldCount { get { return m_types.Length; } }

        /// <summary>
        /// Equal to FieldCount here, so no column counts as hidden, whereas the .NET reader leaves
        /// out the hidden key columns that CommandBehavior.KeyInfo adds.
        /// </summary>
        public override int VisibleFieldCount { get { return m_types.Length; } }

        /// <summary>
        /// Fixed at 0 here; the .NET reader reports the nesting depth of chaptered rowsets.
        /// </summary>
        public override int Depth { get { return 0; } }

        public override bool HasRows { get { return m_hasPeek || (m_current != null) || (m_inner != null && m_inner.HasRows); } }

        public override bool IsClosed { get { return m_closed; } }

        public override int RecordsAffected { get { return m_inner == null ? m_recordsAffected : m_inner.RecordsAffected; } }

        public override string GetName(int ordinal) { return m_names[ordinal]; }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < m_names.Length; i++)
            {
                if (m_names[i] == name) return i;
            }
            for (int i = 0; i < m_names.Length; i++)
            {
                if (string.Equals(m_names[i], name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        public override Type GetFieldType(int ordinal) { return m_types[ordinal]; }

        public override string GetDataTypeName(int ordinal)
        {
            Type t = m_types[ordinal];
            if (t == typeof(int)) return "DBTYPE_I4";
            if (t == typeof(short)) return "DBTYPE_I2";
            if (t == typeof(byte)) return "DBTYPE_UI1";
            if (t == typeof(long)) return "DBTYPE_I8";
            if (t == typeof(double)) return "DBTYPE_R8";
            if (t == typeof(float)) return "DBTYPE_R4";
            if (t == typeof(decimal)) return "DBTYPE_NUMERIC";
            if (t == typeof(bool)) return "DBTYPE_BOOL";
            if (t == typeof(DateTime)) return "DBTYPE_DATE";
            if (t == typeof(Guid)) return "DBTYPE_GUID";
            if (t == typeof(byte[])) return "DBTYPE_BINARY";
            // Every type not matched above, char included, is reported as DBTYPE_WVARCHAR, where
            // the .NET reader names the provider's actual type, such as DBTYPE_VARCHAR for ANSI
            // text.
            return "DBTYPE_WVARCHAR";
        }

        public override DataTable GetSchemaTable()
        {
            if (m_inner == null) return null;
            DataTable schema = m_inner.GetSchemaTable();
            if (schema != null && m_jet && schema.Columns.Contains("DataType"))
            {
                for (int i = 0; i < schema.Rows.Count && i < m_types.Length; i++)
                {
                    schema.Rows[i]["DataType"] = m_types[i];
                }
            }
            return schema;
        }

        /// <summary>
        /// These getters convert with System.Convert, so GetInt64 on an Int32 column or GetBoolean
        /// on a number succeeds here. The .NET reader casts instead and throws InvalidCastException
        /// when the stored type differs.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return System.Convert.ToBoolean(Row[ordinal]); }

        public override byte GetByte(int ordinal) { return System.Convert.ToByte(Row[ordinal]); }

        public override char GetChar(int ordinal) { return System.Convert.ToChar(Row[ordinal]); }

        public override DateTime GetDateTime(int ordinal) { return System.Convert.ToDateTime(Row[ordinal]); }

        public override decimal GetDecimal(int ordinal) { return System.Convert.ToDecimal(Row[ordinal]); }

        public override double GetDouble(int ordinal) { return System.Convert.ToDouble(Row[ordinal]); }

        public override float GetFloat(int ordinal) { return System.Convert.ToSingle(Row[ordinal]); }

        public override Guid GetGuid(int ordinal)
        {
            object v = Row[ordinal];
            // A value that is not a Guid is parsed from its text here; the .NET reader throws
            // InvalidCastException instead.
            return v is Guid ? (Guid)v : new Guid(v.ToString());
        }

        public override short GetInt16(int ordinal) { return System.Convert.ToInt16(Row[ordinal]); }

        public override int GetInt32(int ordinal) { return System.Convert.ToInt32(Row[ordinal]); }

        public override long GetInt64(int ordinal) { return System.Convert.ToInt64(Row[ordinal]); }

        public override string GetString(int ordinal)
        {
            object v = Row[ordinal];
            if (v is DBNull) throw new InvalidCastException("Unable to cast object of type 'System.DBNull' to type 'System.String'.");
            return v as string ?? System.Convert.ToString(v);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            // A value that is not a byte array reads as empty here, where the .NET reader throws
            // InvalidCastException.
            byte[] data = Row[ordinal] as byte[] ?? new byte[0];
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(ordinal);
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            data.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this, m_closeConnection);
        }

        public override void Close()
        {
            if (m_closed) return;
            m_closed = true;
            if (m_inner != null)
            {
                m_inner.Close();
                m_recordsAffected = m_inner.RecordsAffected;
                m_inner.Dispose();
                m_inner = null;
            }
            if (Owned != null)
            {
                Owned.Dispose();
                Owned = null;
            }
            if (m_closeConnection && m_connection != null) m_connection.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
