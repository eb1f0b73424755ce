namespace BRISATIX.ECAD.DAL
{
    #region ENUM Definition

    /// <summary>Database type to establish connections.
    /// </summary>
    public enum DbType
    {
        /// <summary>
        /// Explicit values fix each database kind's integer, so reordering does not change stored
        /// settings.
        /// </summary>
        SQLServer = 0,
        Oracle = 1,
        Access = 2,
    }
    #endregion

    #region Catalog Definition

    /// <summary>
    /// No explicit values, so members count up from Insert = 0; inserting a member renumbers all
    /// later ones.
    /// </summary>
    public enum CatalogActionType
    {
        Insert,
        Update,
        Delete,
        Other,
        Ignore
    }

    /// <summary>
    /// Numbering is implicit from Symbol = 0, so member order fixes each integer value.
    /// </summary>
    public enum CatalogObjectType
    {
        Symbol,
        Family,
        Macro,
        TitleBlock,
        Other,
        Ignore
    }
    #endregion
}
