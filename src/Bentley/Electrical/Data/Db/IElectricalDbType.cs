namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// Marks a class as the row shape of a table of the project database.
    /// </summary>
    public interface IElectricalDbType
    {
    }
}
