namespace MDBProxy
{
    /// <summary>
    /// Which stored procedures Proxy.DropProcWow6432 drops: with Exclude, all but the named ones.
    /// </summary>
    public enum DropProcedureOption
    {
        Exclude
    }
}
