/*
 * Button sets for MsgBox.Show; AbortRetry also shows an Ignore button.
 */
namespace BRISATIX.ECAD.DAL
{
    public enum MsgBoxButtons
    {
        OK,
        YesNo,
        RetryCancel,
        AbortRetry
    }
}
