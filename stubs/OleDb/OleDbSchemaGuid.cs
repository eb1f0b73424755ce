// Stand-in for the OLE DB provider: Mono leaves System.Data.OleDb unimplemented, so this
// replacement is compiled into the DAL on other systems than Windows. This file names the
// schema rowsets (the OLE DB DBSCHEMA_* identifiers) that GetOleDbSchemaTable takes.
namespace System.Data.OleDb
{
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Primary_Keys = new Guid("c8b5222e-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Procedures = new Guid("c8b52224-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Procedure_Parameters = new Guid("c8b522b8-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Procedure_Columns = new Guid("c1b5d23b-0d7a-11d0-9fd3-00aa0040f56b");
        public static readonly Guid Views = new Guid("c8b5222c-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Indexes = new Guid("c8b5221e-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Foreign_Keys = new Guid("c8b522c4-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Catalogs = new Guid("c8b52211-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Schemata = new Guid("c8b52225-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Provider_Types = new Guid("c8b5222c-5cf3-11ce-ade5-00aa0044773e");
        public static readonly Guid DbInfoLiterals = new Guid("c8b522dd-5cf3-11ce-ade5-00aa0044773d");
    }
}
