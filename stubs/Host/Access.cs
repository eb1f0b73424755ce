// Stand-in for the Access automation type library: the interfaces and values the data layer
// uses. Access itself is not on this machine, so nothing implements them here.
namespace Access
{
    public enum AcDataTransferType
    {
        acImport = 0
    }

    public enum AcObjectType
    {
        acTable = 0,
        acQuery = 1,
        acReport = 3,
        acModule = 5
    }

    public enum AcQuitOption
    {
        acQuitPrompt = 0,
        acQuitSaveAll = 1
    }

    public interface DoCmd
    {
        void TransferDatabase(AcDataTransferType transferType, string databaseType, string databaseName, AcObjectType objectType, string source, string destination);
    }

    public interface Application
    {
        bool Visible { get; set; }
        DoCmd DoCmd { get; }
        void Quit(AcQuitOption option);
        void CloseCurrentDatabase();
    }
}
