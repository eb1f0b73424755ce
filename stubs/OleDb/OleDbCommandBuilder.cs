// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file builds the
// INSERT, UPDATE and DELETE commands of a data adapter from its single-table SELECT, with ?
// parameters, as the ADO.NET base class does.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder()
        {
            QuotePrefix = "[";
            QuoteSuffix = "]";
        }

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
            : this()
        {
            DataAdapter = adapter;
        }

        public new OleDbDataAdapter DataAdapter
        {
            get { return (OleDbDataAdapter)base.DataAdapter; }
            set { base.DataAdapter = value; }
        }

        public new OleDbCommand GetInsertCommand() { return (OleDbCommand)base.GetInsertCommand(); }

        public new OleDbCommand GetUpdateCommand() { return (OleDbCommand)base.GetUpdateCommand(); }

        public new OleDbCommand GetDeleteCommand() { return (OleDbCommand)base.GetDeleteCommand(); }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "p" + parameterOrdinal.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "?";
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            OleDbDataAdapter oleDb = (OleDbDataAdapter)adapter;
            // The base class calls this before it changes its adapter: with the old one to unhook,
            // then with the new one to hook.
            if (adapter == base.DataAdapter) oleDb.RowUpdatingHook -= OnRowUpdating;
            else oleDb.RowUpdatingHook += OnRowUpdating;
        }

        private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }
    }
}
