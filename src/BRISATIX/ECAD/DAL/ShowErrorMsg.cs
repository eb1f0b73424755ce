namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Whether ErrorLog.ShowError shows the error to the user or only logs it.
    /// </summary>
    public enum ShowErrorMsg
    {
        No,
        Yes
    }
}
