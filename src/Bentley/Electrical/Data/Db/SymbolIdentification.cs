/*
 * Groups the text parts that identify a symbol; unlike the other records here, it has no id or
 * project key.
 */
namespace Bentley.Electrical.Data.Db
{
    public class SymbolIdentification
    {
        public string InstallationName { get; set; }
        public string LocationName { get; set; }
        public string DeviceTag { get; set; }
        public string TerminalNumber { get; set; }
        public string FamilyName { get; set; }
    }
}
