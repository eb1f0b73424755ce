// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is one command
// parameter; OLE DB binds parameters by position to the ? marks of the command text.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbParameter : DbParameter, ICloneable
    {
        private string m_name = string.Empty;
        private object m_value;
        private OleDbType m_type = OleDbType.VarWChar;
        private bool m_typeSet;
        private ParameterDirection m_direction = ParameterDirection.Input;
        private int m_size;
        private string m_sourceColumn = string.Empty;
        private DataRowVersion m_sourceVersion = DataRowVersion.Current;

        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }

        public OleDbParameter(string name, OleDbType dataType, int size)
            : this(name, dataType)
        {
            m_size = size;
        }

        public OleDbParameter(string name, OleDbType dataType, int size, string srcColumn)
            : this(name, dataType, size)
        {
            SourceColumn = srcColumn;
        }

        public OleDbType OleDbType
        {
            get { return m_typeSet ? m_type : Infer(m_value); }
            set { m_type = value; m_typeSet = true; }
        }

        public override DbType DbType
        {
            get
            {
                switch (OleDbType)
                {
                    case OleDbType.SmallInt: return DbType.Int16;
                    case OleDbType.Integer: return DbType.Int32;
                    case OleDbType.BigInt: return DbType.Int64;
                    case OleDbType.UnsignedTinyInt: return DbType.Byte;
                    case OleDbType.Single: return DbType.Single;
                    case OleDbType.Double: return DbType.Double;
                    case OleDbType.Currency: return DbType.Currency;
                    case OleDbType.Decimal:
                    case OleDbType.Numeric: return DbType.Decimal;
                    case OleDbType.Date:
                    case OleDbType.DBDate:
                    case OleDbType.DBTimeStamp: return DbType.DateTime;
                    case OleDbType.Boolean: return DbType.Boolean;
                    case OleDbType.Guid: return DbType.Guid;
                    case OleDbType.Binary:
                    case OleDbType.VarBinary:
                    case OleDbType.LongVarBinary: return DbType.Binary;
                    case OleDbType.Char:
                    case OleDbType.VarChar:
                    case OleDbType.LongVarChar: return DbType.AnsiString;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int16: OleDbType = OleDbType.SmallInt; break;
                    case DbType.Int32: OleDbType = OleDbType.Integer; break;
                    case DbType.Int64: OleDbType = OleDbType.BigInt; break;
                    case DbType.Byte: OleDbType = OleDbType.UnsignedTinyInt; break;
                    case DbType.Single: OleDbType = OleDbType.Single; break;
                    case DbType.Double: OleDbType = OleDbType.Double; break;
                    case DbType.Currency: OleDbType = OleDbType.Currency; break;
                    case DbType.Decimal: OleDbType = OleDbType.Decimal; break;
                    // The real provider maps DbType.Date to DBDate, DbType.DateTime to DBTimeStamp
                    // and DbType.Time to DBTime. Here Date and DateTime both become
                    // OleDbType.Date. Time, like UInt32, Object and the other unlisted DbTypes,
                    // becomes VarWChar rather than its own OLE DB code.
                    case DbType.Date:
                    case DbType.DateTime: OleDbType = OleDbType.Date; break;
                    case DbType.Boolean: OleDbType = OleDbType.Boolean; break;
                    case DbType.Guid: OleDbType = OleDbType.Guid; break;
                    case DbType.Binary: OleDbType = OleDbType.VarBinary; break;
                    case DbType.AnsiString: OleDbType = OleDbType.VarChar; break;
                    default: OleDbType = OleDbType.VarWChar; break;
                }
            }
        }

        /// <summary>
        /// Values with no case here fall to VarWChar, whereas the real provider gives them their
        /// own codes. Examples are TimeSpan (DBTime), sbyte (TinyInt) and the unsigned integers.
        /// </summary>
        private static OleDbType Infer(object value)
        {
            if (value == null || value is DBNull) return OleDbType.Empty;
            if (value is int) return OleDbType.Integer;
            if (value is short) return OleDbType.SmallInt;
            if (value is long) return OleDbType.BigInt;
            if (value is byte) return OleDbType.UnsignedTinyInt;
            if (value is double) return OleDbType.Double;
            if (value is float) return OleDbType.Single;
            if (value is decimal) return OleDbType.Decimal;
            if (value is DateTime) return OleDbType.DBTimeStamp;
            if (value is bool) return OleDbType.Boolean;
            if (value is Guid) return OleDbType.Guid;
            if (value is byte[]) return OleDbType.VarBinary;
            return OleDbType.VarWChar;
        }

        public override void ResetDbType()
        {
            m_typeSet = false;
        }

        public void ResetOleDbType()
        {
            m_typeSet = false;
        }

        public override ParameterDirection Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return m_name; }
            set { m_name = value ?? string.Empty; }
        }

        public override int Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public override byte Precision { get; set; }

        public override byte Scale { get; set; }

        public override string SourceColumn
        {
            get { return m_sourceColumn; }
            set { m_sourceColumn = value ?? string.Empty; }
        }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion
        {
            get { return m_sourceVersion; }
            set { m_sourceVersion = value; }
        }

        public override object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public object Clone()
        {
            OleDbParameter p = (OleDbParameter)MemberwiseClone();
            return p;
        }

        public override string ToString()
        {
            return ParameterName;
        }
    }
}
