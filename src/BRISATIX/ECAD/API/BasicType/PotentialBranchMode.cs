/*
 * Chooses between potential mode, valued 0, and branch mode, valued 1.
 */
namespace BRISATIX.ECAD.API.BasicType
{
	public enum PotentialBranchMode
	{
		PotentialMode = 0,
		BranchMode = 1
	}
}
