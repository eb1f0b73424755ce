namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Values returned by IDBProject.GetDBType. SQL Server (1) is reached through a driver that
    /// assigns identity keys itself, which is what callers test ODBC for; Oracle (2) uses sequences.
    /// </summary>
    public enum DBType
    {
        Sybase = 0,
        ODBC = 1,
        Oracle = 2,
        Access = 3
    }
}
