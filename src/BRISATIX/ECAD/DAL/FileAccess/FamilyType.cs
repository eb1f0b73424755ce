namespace BRISATIX.ECAD.DAL.FileAccess
{
    /// <summary>
    /// Kind of a device family; a Compound family holds several cores.
    /// </summary>
    public enum FamilyType
    {
        Standard,
        Compound,
        Cable,
        TerminalOrPinPlug
    }
}
