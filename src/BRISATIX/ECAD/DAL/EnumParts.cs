/*
 * Declares enums for the data layer: the add, update or delete action, object kinds with explicit
 * codes 0 to 27, and the calls named in EDAL_CALL_PWAPI.
 */
using System;

namespace BRISATIX.ECAD.DAL
{
	#region ENUM Definition

	/// <summary>Action type used in the database
	/// </summary>
	public enum ActionType
	{
		atAdd = 0,
		atUpdate = 1,
		atDelete = 2
	}

    public enum ECTTYPE_ENUM
    {
        Device = 0,
        Symbol = 1,
        SymbolCP = 2,
        SymbolAttribute = 3,
        Page = 4,
        Installation = 5,
        Location = 6,
        Description = 7,
        PageFormat = 8,
        PartNo = 9,
        DevicePartNo = 10,
        DrawingSet = 11,
        LogicalLine = 12,
        Branch = 13,
        Field = 14,
        CrossRefSymbol = 15,
        Project = 16,
        WireNoText = 17,
        ParentDevice = 18,
        BlkInfo = 19,
        DevInfo = 20,
        TerminalJumper = 21,
        SymbolPartNo = 22,
        PartNumberData = 23,
        PageLink = 24,
		PageBranch = 25,
		ParentDeviceAttribute = 26,
		PendingCommand = 27,
	}

    /// <summary>
    /// Only IsPWAvailable is given a value; the rest follow as 1 to 8 in declaration order, so
    /// inserting a member renumbers every one after it.
    /// </summary>
    public enum EDAL_CALL_PWAPI
	{
		IsPWAvailable = 0,
		IsPWPath,
		FolderExists,
		CopyOut,
		GetWorkingFile,
		GetWorkingFolder,
		DocumentExists,
		IsCheckedOutToOtherUser,
		CheckOut

	}
	#endregion
}
