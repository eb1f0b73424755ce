// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file is the error
// the provider raises; the SQLite or SQL Server error it stands for is the inner exception.
using System.Data.Common;

namespace System.Data.OleDb
{
    [Serializable]
    public sealed class OleDbException : DbException
    {
        public OleDbException(string message)
            : base(message, -2147217900)
        {
        }

        public OleDbException(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        public OleDbException(string message, Exception inner)
            : base(message, inner)
        {
            HResult = -2147217900;
        }

        public override string Source
        {
            get { return "OleDb stand-in"; }
        }
    }
}
