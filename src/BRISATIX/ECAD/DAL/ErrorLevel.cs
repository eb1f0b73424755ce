/*
 * Error level; ShowError shows the warning icon only for Warning (1).
 */
namespace BRISATIX.ECAD.DAL
{
    public enum ErrorLevel
    {
        Error = 0,
        Warning = 1
    }
}
