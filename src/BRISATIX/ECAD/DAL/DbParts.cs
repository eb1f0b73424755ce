using System.Collections.Generic;
using System.Linq;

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
    /// <summary>
    /// The field names of a parts database. A field's internal name is its database name with
    /// underscores in place of spaces.
    /// </summary>
    public class DBParts
    {
        private readonly List<string> m_dbNames;

        public DBParts(IEnumerable<string> dbNames)
        {
            m_dbNames = new List<string>(dbNames);
        }

        /// <summary>
        /// Returns the database name of the field, or null when the parts database has no such field.
        /// </summary>
        public string GetDbNameFromInternalName(string internalName)
        {
            return m_dbNames.FirstOrDefault(name => string.Compare(name.Replace(' ', '_'), internalName, true) == 0);
        }
    }
}
