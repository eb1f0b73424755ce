/*
 * Entry kind; ShowError casts it to int, where Warning (1) selects the warning icon.
 */
namespace BRISATIX.ECAD.DAL
{
    public enum EnumLogInfoType
    {
        Error = 0,
        Warning = 1
    }
}
