// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is the data
// adapter; filling and updating are the ADO.NET base class's, over OleDbCommand.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : DbDataAdapter, IDbDataAdapter, ICloneable
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString));
        }

        private OleDbDataAdapter(OleDbDataAdapter from)
            : base(from)
        {
        }

        public new OleDbCommand SelectCommand
        {
            get { return (OleDbCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }

        public new OleDbCommand InsertCommand
        {
            get { return (OleDbCommand)base.InsertCommand; }
            set { base.InsertCommand = value; }
        }

        public new OleDbCommand UpdateCommand
        {
            get { return (OleDbCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }

        public new OleDbCommand DeleteCommand
        {
            get { return (OleDbCommand)base.DeleteCommand; }
            set { base.DeleteCommand = value; }
        }

        /// <summary>Raised before each row is sent by Update; the command builder hooks it.</summary>
        internal event EventHandler<RowUpdatingEventArgs> RowUpdatingHook;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            EventHandler<RowUpdatingEventArgs> handler = RowUpdatingHook;
            if (handler != null) handler(this, value);
            base.OnRowUpdating(value);
        }

        object ICloneable.Clone()
        {
            return new OleDbDataAdapter(this);
        }
    }
}
