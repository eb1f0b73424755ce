using System;
using System.Linq;
using Bentley.Electrical.Data.FileAccess;


using Bentley.Electrical.Data.Db;
namespace Bentley.Electrical.Data
{
    /// <summary>
    /// All Electrical data objects are created and accessed through this class.  Calling these APIs must always occur within the UndoLevel of the transaction that is being used to create the DataObject.  Attempts to use the data APIs without this context will result in unexpected behavior.
    /// 
    /// Best practice is to obtain one set of data APIs from this class using the BeginTransaction method below and then to use those methods until the transaction completes.  Use the Commit or Rollback level of the transaction to close the transaction and invalidate the data API references.
    /// 
    /// </summary>
    /// 
    public static class ElectricalDb
    {
        /// <summary>
        /// Delegate to access the ECAD application settings.
        /// </summary>
        public static Delegate_SystemSettings SystemSettingsHandler;
        /// <summary>
        /// Every factory property returns the same ElectricalDbContext instance, so all factories
        /// share one context and its state for the life of the process.
        /// </summary>
        public static Bentley.Electrical.Data.Db.IProjectFactory ProjectFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPageFactory PageFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPageFormatFactory PageFormatFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IParentDeviceFactory ParentDeviceFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IDeviceFactory DeviceFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.ISymbolFactory SymbolFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.ISymbolCPFactory SymbolCPFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.ISymbolAttributeFactory SymbolAttributeFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IDrawingSetFactory DrawingSetFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.ILogicalLineFactory LogicalLineFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IBranchFactory BranchFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IInstallationFactory InstallationFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.ILocationFactory LocationFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IWireNoTextFactory WireNoTextFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IWirePropertyFactory WirePropertyFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IForceConnectionFactory ForceConnectionFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPotentialFactory PotentialFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPotentialGroupIndexFactory PotentialGroupIndexFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPartNumberFactory PartNumberFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.ITempPotentialFactory TempPotentialFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPageBranchFactory PageBranchFactory { get { return s_dbContext; } }
        public static Bentley.Electrical.Data.Db.IPageLinkFactory PageLinkFactory { get { return s_dbContext; } }
        
        /// <summary>
        /// Created once when the type is first used and never replaced, so the factory properties
        /// above never return null.
        /// </summary>
        private static Bentley.Electrical.Data.Db.ElectricalDbContext s_dbContext = new Bentley.Electrical.Data.Db.ElectricalDbContext();

        /// <summary>
        /// Clears the whole Database Cache.
        /// </summary>
        public static void ClearCache()
        {
            // Clears every table held by the shared DbCache singleton, not only those of the
            // current project.
            Db.DbCache.GetInstance().ClearCache(); 
        }

        /// <summary>
        /// Clears the Database Cache of one table.
        /// </summary>
        /// <param name="tableName"></param>
        internal static void ClearCache(TableNames tableName)
        {
            // Clears only the given table; entries cached for other tables stay in place.
            Db.DbCache.GetInstance().ClearCache(tableName);
        }

        /// <summary>
        /// Returns defaultValue when no handler is set, when the handler returns null, or when the
        /// value's text does not parse as an int. For example "25" gives 25, while "25.0" or "abc"
        /// gives defaultValue.
        /// </summary>
        internal static int GetIntSystemSetting(string propertyName, int defaultValue)
        {

            if (SystemSettingsHandler != null)
            {
                int value;
                object setting = SystemSettingsHandler(propertyName);
                // ToString lets the handler return either a boxed int or a string; both go through
                // the same parse.
                if (setting != null && int.TryParse(setting.ToString(), out value))
                    return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Starts a transaction.  Used only for testing.
        /// </summary>
        public static void BeginTransaction()
        {
            // All three test transaction calls go through the same Utility.s_db object, so Begin,
            // Commit and Rollback must be paired on that one object.
            BRISATIX.ECAD.DAL.Utility.s_db.TransactionBegin();
        }
        /// <summary>
        /// Commits the current transaction.  Used only for testing.
        /// </summary>
        public static void CommitTransaction()
        {
            BRISATIX.ECAD.DAL.Utility.s_db.TransactionCommit();
        }
        /// <summary>
        /// Rollsback the current transaction.  Used only for testing.
        /// </summary>
        public static void RollbackTransaction()
        {
            BRISATIX.ECAD.DAL.Utility.s_db.TransactionRollBack();
        }
       

    }
}
