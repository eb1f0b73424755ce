/*
 * Icons for MsgBox.Show; Warn maps to the WinForms Warning icon.
 */
namespace BRISATIX.ECAD.DAL
{
    public enum MsgBoxIcon
    {
        None,
        Warn,
        Error
    }
}
