namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// The button the user chose in a MsgBox.
    /// </summary>
    public enum MsgDialogResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Yes,
        No
    }
}
