namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// What a queued change does to its row.
    /// </summary>
    public enum DBOperatingAction
    {
        Delete = -1,
        Update = 0,
        Insert = 1
    }
}
