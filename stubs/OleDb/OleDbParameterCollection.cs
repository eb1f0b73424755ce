// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is the
// parameter list of a command, in the order the ? marks take them.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly List<OleDbParameter> m_items = new List<OleDbParameter>();
        private readonly object m_sync = new object();

        internal OleDbParameterCollection()
        {
        }

        public new OleDbParameter this[int index]
        {
            get { return m_items[index]; }
            set { m_items[index] = value; }
        }

        public new OleDbParameter this[string parameterName]
        {
            get
            {
                int i = IndexOf(parameterName);
                if (i < 0) throw new IndexOutOfRangeException("An OleDbParameter with ParameterName '" + parameterName + "' is not contained by this OleDbParameterCollection.");
                return m_items[i];
            }
            // An unknown name gives IndexOf -1, so List throws ArgumentOutOfRangeException. The
            // real collection throws IndexOutOfRangeException, as the getter above does.
            // RemoveAt(string) and SetParameter(string) behave the same way.
            set { m_items[IndexOf(parameterName)] = value; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            if (value == null) throw new ArgumentNullException("value");
            m_items.Add(value);
            return value;
        }

        public override int Add(object value)
        {
            Add(Cast(value));
            return m_items.Count - 1;
        }

        public OleDbParameter Add(string parameterName, object value)
        {
            return Add(new OleDbParameter(parameterName, value));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType)
        {
            return Add(new OleDbParameter(parameterName, oleDbType));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size)
        {
            return Add(new OleDbParameter(parameterName, oleDbType, size));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size, string sourceColumn)
        {
            return Add(new OleDbParameter(parameterName, oleDbType, size, sourceColumn));
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            return Add(new OleDbParameter(parameterName, value));
        }

        public override void AddRange(Array values)
        {
            foreach (object v in values) Add(v);
        }

        public void AddRange(OleDbParameter[] values)
        {
            foreach (OleDbParameter v in values) Add(v);
        }

        public override void Clear()
        {
            m_items.Clear();
        }

        public override bool Contains(object value)
        {
            return m_items.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)m_items).CopyTo(array, index);
        }

        public override int Count
        {
            get { return m_items.Count; }
        }

        public override IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        protected override DbParameter GetParameter(int index)
        {
            return m_items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return this[parameterName];
        }

        public override int IndexOf(object value)
        {
            return m_items.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            return m_items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            m_items.Insert(index, Cast(value));
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override void Remove(object value)
        {
            // Removing a parameter that is not in the list does nothing here, whereas the real
            // collection throws ArgumentException.
            m_items.Remove(Cast(value));
        }

        public override void RemoveAt(int index)
        {
            m_items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            m_items.RemoveAt(IndexOf(parameterName));
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            m_items[index] = Cast(value);
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            m_items[IndexOf(parameterName)] = Cast(value);
        }

        public override object SyncRoot
        {
            get { return m_sync; }
        }

        private static OleDbParameter Cast(object value)
        {
            OleDbParameter p = value as OleDbParameter;
            if (p == null) throw new InvalidCastException("The OleDbParameterCollection only accepts non-null OleDbParameter type objects.");
            return p;
        }
    }
}
