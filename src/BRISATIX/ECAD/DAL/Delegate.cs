using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Data;
using Bentley.Electrical.Data.Db;

namespace BRISATIX.ECAD.DAL
{
    #region Delegates

    #region Delegates for synchronization

    /// <summary>Defines a delegate function for displaying progress of the synchronization process. </summary>
    /// <param name="strText">Text to be displayed</param>
    public delegate void Delegate_SetProgressText(string strText);

    /// <summary>Delegate function that sets the progress bar to the percentage value passed in. </summary>
    /// <param name="prog">Progress percentage</param>
    [ComVisible(false)]
	public delegate void Delegate_SetProgressBar(int prog);

	#endregion
	#region Delegates for cache

	/// <summary>Used for caching tables from the database to an ADO DataSet.
	/// </summary>
	/// <param name="tableName">Name of table to be added to the collection</param>
	/// <param name="dt">Data table, will modify to include data from the database.</param>
	/// <returns>True = caching happened ok, false = caching failed.</returns>
    internal delegate bool Delegate_FillTable(TableNames tableName, ref DataTable dt);

    /// <summary>
    /// Returns whether the call succeeded, and gives the field names for the table through the out
    /// list.
    /// </summary>
    internal delegate bool Delegate_UpdateFieldControl(TableNames tableName, out List<string> fields);

    /// <summary>
    /// Sets columnName on the given row to newValue; the row is passed by ref so the callee may
    /// replace it.
    /// </summary>
    internal delegate void Delegate_UpdateFkId(TableNames tableName, int pkID, ref DataRow dataRow, string columnName, int newValue);

    /// <summary>
    /// Records a mapping from an old id to a new id for the given table.
    /// </summary>
    internal delegate void Delegate_AddRefId(TableNames tableName, int oldId, int newId);
	#endregion
    #region Progress delegates

    /// <summary>
    /// Takes a progress value as an int, like Delegate_SetProgressBar.
    /// </summary>
    public delegate void Dgt1(int prog);
    /// <summary>
    /// Kept out of COM, like Delegate_SetProgressBar; Dgt1 has no such attribute.
    /// </summary>
    [ComVisible(false)]
    public delegate void Dgt3(int prog);

    #endregion
    #endregion

}
