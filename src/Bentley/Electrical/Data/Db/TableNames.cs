/*
 * Declares the data-access contracts for objects such as branches, devices, pages, symbols and
 * wires: a filter option enum for cached reads, one factory interface per object kind, and
 * TableNames, which numbers the tables and other sources the data layer works with. The factories
 * declare lookups by id, handle, page, project or parent object, and some of them add, update or
 * delete. TableNames is the key taken by the DAL delegates for filling tables, updating field
 * control, updating foreign key ids and adding reference ids, so changing its values changes which
 * table any converted integer names.
 */
namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// Values 0 to 5 are explicit; None = 0 is also what an unassigned field or
    /// default(DbCacheFilterOption) holds.
    /// </summary>
    internal enum DbCacheFilterOption
    {
        None = 0,
        Project = 1,
        Page = 2,
        Id = 3,
        ConnectionPoint = 4,
        Custom = 5,
    }
    /// <summary>
    /// Branch access by id, wire id, project or potential, plus add, update and delete; AddBranch
    /// returns nothing, unlike AddLogicalLine and AddPageBranch, which return an int.
    /// </summary>
    public interface IBranchFactory
    {
        Branch GetBranchById(int id);
        Branch GetBranchByWireId(int wireId);
        System.Collections.Generic.List<Branch> GetBranchByProject(int projectId);
        System.Collections.Generic.List<Branch> GetBranchByPotential(int potentialId);
        System.Collections.Generic.List<Branch> GetBranchInPotentialByBranch(int branchId);
        void AddBranch(Branch branch);
        void UpdateBranch(Branch branch);
        void DeleteBranch(Branch branch);
    }
    /// <summary>
    /// Declares lookups only, with no add, update or delete. The project and parent-device lookups
    /// return IList while the page lookups return List, so a caller needing List-only methods such
    /// as AddRange gets them directly only from the page lookups.
    /// </summary>
    public interface IDeviceFactory
    {
        Device GetDeviceById(int id);
        Device GetDeviceBySymbol(int symbolId);
        System.Collections.Generic.IList<Device> GetDeviceByProject(int projectId);
        System.Collections.Generic.IList<Device> GetDeviceByParentDevice(int parentDeviceId);
        System.Collections.Generic.List<Device> GetDeviceByPage(int pageId);
        /// <summary>
        /// Batch form of GetDeviceByPage taking a list of page ids in one call; ISymbolFactory and
        /// ISymbolCPFactory declare the same ByPages pattern.
        /// </summary>
        System.Collections.Generic.List<Device> GetDeviceByPages(System.Collections.Generic.List<int> pageIds);
    }
    public interface IDrawingSetFactory
    {
        DrawingSet GetDrawingSetById(int id);
        System.Collections.Generic.List<DrawingSet> GetDrawingSetByProject(int projectId);
    }
    /// <summary>
    /// Force connections are addressed by a pair of connection point ids; besides the project list,
    /// the pair lookup, a yes/no test and a count, the only change declared is a delete.
    /// </summary>
    public interface IForceConnectionFactory
    {
        System.Collections.Generic.List<ForceConnection> GetForceConnectionByProject(int projectId);
        ForceConnection GetForceConnection(int cp1id, int cp2id);
        bool IsForceConnection(int cp1id, int cp2id);
        /// <summary>
        /// Takes no project argument, unlike GetForceConnectionByProject.
        /// </summary>
        int ForceConnectionCount();
        void DeleteForceConnection(ForceConnection ForceConnection);
    }
    /// <summary>
    /// An installation is found by id, by project, or by name, where the name lookup also needs a
    /// project id.
    /// </summary>
    public interface IInstallationFactory
    {
        Installation GetInstallationById(int id);
        Installation GetInstallationByName(string name, int projectId);
        System.Collections.Generic.List<Installation> GetInstallationByProject(int projectId);
    }
    /// <summary>
    /// GetLocationByInstallation takes the Installation object itself, whereas every other lookup
    /// in this file takes ids, handles or names.
    /// </summary>
    public interface ILocationFactory
    {
        Location GetLocationById(int id);
        System.Collections.Generic.List<Location> GetLocationByProject(int projectId);
        System.Collections.Generic.List<Location> GetLocationByInstallation(Installation installation);
    }
    /// <summary>
    /// Logical lines are read singly by id or by drawing handle, or in lists by id list, branch,
    /// potential, page or project, and written by add, update and delete.
    /// </summary>
    public interface ILogicalLineFactory
    {
        /// <summary>
        /// A handle is looked up together with a page id, as in ISymbolFactory.GetSymbolByHandle.
        /// </summary>
        LogicalLine GetLogicalLineByHandle(string lineHandle, int pageId);
        LogicalLine GetLogicalLineById(int id);
        System.Collections.Generic.List<LogicalLine> GetLogicalLineById(System.Collections.Generic.List<int> ids);
        System.Collections.Generic.List<LogicalLine> GetLogicalLineByBranch(int branchId);
        System.Collections.Generic.List<LogicalLine> GetLogicalLineByPotential(int potentialId);
        System.Collections.Generic.List<LogicalLine> GetLogicalLineByPage(int pageId);
        System.Collections.Generic.List<LogicalLine> GetLogicalLineByProject(int projectId);
        /// <summary>
        /// AddPageBranch is the only other add method in this file that returns an int.
        /// </summary>
        int AddLogicalLine(LogicalLine LogicalLine);
        void UpdateLogicalLine(LogicalLine LogicalLine);
        void DeleteLogicalLine(LogicalLine LogicalLine);
    }
    /// <summary>
    /// Page branches are read by project or page and changed by add, update and delete.
    /// </summary>
    public interface IPageBranchFactory
    {
        System.Collections.Generic.List<PageBranch> GetPageBranchByProject(int projectId);
        System.Collections.Generic.List<PageBranch> GetPageBranchByPage(int pageId);
        int AddPageBranch(PageBranch pageBranch);
        void UpdatePageBranch(PageBranch pageBranch);
        void DeletePageBranch(PageBranch pageBanch);
    }
    /// <summary>
    /// Read-only page lookups by id, project, drawing set, location or installation.
    /// </summary>
    public interface IPageFactory
    {
        Page GetPageById(int id);
        System.Collections.Generic.List<Page> GetPageByProject(int projectId);
        System.Collections.Generic.List<Page> GetPageByDrawingSet(int drawingSetId);
        System.Collections.Generic.List<Page> GetPageByLocation(int locationId);
        System.Collections.Generic.List<Page> GetPageByInstallation(int installationId);
    }
    /// <summary>
    /// One of four factories here whose project lookup returns IList instead of List; the others
    /// are IDeviceFactory, IParentDeviceFactory and ISymbolAttributeFactory.
    /// </summary>
    public interface IPageFormatFactory
    {
        System.Collections.Generic.IList<PageFormat> GetPageFormatByProject(int projectId);
        PageFormat GetPageFormatById(int id);
    }
    /// <summary>
    /// Page links can be listed by project and updated, but this interface declares no add or
    /// delete for them.
    /// </summary>
    public interface IPageLinkFactory
    {
        System.Collections.Generic.List<PageLink> GetPageLinkByProject(int projectId);
        void UpdatePageLink(PageLink pageLink);
    }
    public interface IParentDeviceFactory
    {
        ParentDevice GetParentDeviceById(int id);
        System.Collections.Generic.IList<ParentDevice> GetParentDeviceByProject(int projectId);
    }
    /// <summary>
    /// Takes no project id and returns bare int values rather than objects.
    /// </summary>
    public interface IPartNumberFactory
    {
        System.Collections.Generic.List<int> GetPartNumberSingleWireCps();
    }
    /// <summary>
    /// Lists a project's potentials through two separate queries, GetPotentialsByProject and
    /// GetNamedPotentialsByProject, and reads a single one by id.
    /// </summary>
    public interface IPotentialFactory
    {
        System.Collections.Generic.List<Potential> GetPotentialsByProject(int projectId);
        System.Collections.Generic.List<Potential> GetNamedPotentialsByProject(int projectId);
        Potential GetPotentialById(int potentialId);
    }
    /// <summary>
    /// Keeps two kinds of pair records for a project: force connection group indexes between two
    /// connection point ids, stored with a raceway flag, and parent-child links between two node
    /// ids, stored with a move type. Each delete comes as a two-id overload and a one-id overload,
    /// and only the two project lists return a value.
    /// </summary>
    public interface IPotentialGroupIndexFactory
    {
        System.Collections.Generic.List<ForceConnection_GroupIndex> GetForceConnectionGroupIndexForProject(int projectId);
        System.Collections.Generic.List<Parent_Child> GetParentChildForProject(int projectId);
        void AddForceConnectionGroupIndex(int cp1Id, int cp2Id, bool isRacewayResult, int projectId);
        void AddParentChild(int node1id, int node2id, int movetype, int projectId);
        void DeleteForceConnectionGroupIndex(int cp1id, int cp2id);
        void DeleteForceConnectionGroupIndex(int cp1id);
        void DeleteParentChild(int node1id, int node2id);
        void DeleteParentChild(int node1id);
    }
    /// <summary>
    /// GetProjects takes no filter; GetPartNumberSingleWireCps and GetPlugTypeSymbolCps are the
    /// only other list methods here without an argument.
    /// </summary>
    public interface IProjectFactory
    {
        Project GetProjectById(int id);
        System.Collections.Generic.List<Project> GetProjects();
    }
    /// <summary>
    /// Read-only: one attribute by id, or lists by project or by symbol, both returned as IList.
    /// </summary>
    public interface ISymbolAttributeFactory
    {
        SymbolAttribute GetSymbolAttributeById(int id);
        System.Collections.Generic.IList<SymbolAttribute> GetSymbolAttributeByProject(int projectId);
        System.Collections.Generic.IList<SymbolAttribute> GetSymbolAttributeBySymbol(int symbolId);
    }
    /// <summary>
    /// Besides read lookups for symbol connection points, it tests, lists, adds and deletes
    /// single-wire points of the type SingalPointCP, spelled as declared.
    /// </summary>
    public interface ISymbolCPFactory
    {
        SymbolCP GetSymbolCPById(int id);
        System.Collections.Generic.List<SymbolCP> GetSymbolCPByProject(int projectId);
        System.Collections.Generic.List<SymbolCP> GetSymbolCPBySymbol(int symbolId);
        System.Collections.Generic.List<SymbolCP> GetSymbolCPByPage(int pageId);
        System.Collections.Generic.List<SymbolCP> GetSymbolCPByPages(System.Collections.Generic.List<int> pageIds);
        bool IsSingleWireCP(int cpId);
        System.Collections.Generic.List<int> GetPlugTypeSymbolCps();
        /// <summary>
        /// Returns SingalPointCP objects, the same type that AddSingleWireCP and DeleteSingleWireCP
        /// take.
        /// </summary>
        System.Collections.Generic.List<SingalPointCP> GetSingleWireCPByProject(int projectId);
        void AddSingleWireCP(SingalPointCP singleWireCP);
        void DeleteSingleWireCP(SingalPointCP singleWireCP);
    }
    /// <summary>
    /// Symbols are read by id, by handle within a page, or in lists by project, parent device,
    /// device, page or page list; no write operation is declared.
    /// </summary>
    public interface ISymbolFactory
    {
        Symbol GetSymbolById(int id);
        Symbol GetSymbolByHandle(string symHandle, int pageId);
        System.Collections.Generic.List<Symbol> GetSymbolByProject(int projectId);
        System.Collections.Generic.List<Symbol> GetSymbolByParentDevice(int parentDeviceId);
        System.Collections.Generic.List<Symbol> GetSymbolByDevice(int deviceId);
        System.Collections.Generic.List<Symbol> GetSymbolByPage(int pageId);
        System.Collections.Generic.List<Symbol> GetSymbolByPages(System.Collections.Generic.List<int> pageIds);
        /// <summary>
        /// Returns a separate SymbolIdentification type for one symbol id rather than a Symbol.
        /// </summary>
        SymbolIdentification GetSymbolIdentification(int symbolId);
    }
    public interface ITempPotentialFactory
    {
        System.Collections.Generic.List<TempPotential> GetTempPotentialByProject(int projectId);
        int GetNextPotentialID();
    }
    /// <summary>
    /// Wire number texts are read by id, id list, potential, project or logical line, and written
    /// at three scopes: branch, potential or logical line. CountWireTag counts by the tag text
    /// alone, with no project id.
    /// </summary>
    public interface IWireNoTextFactory
    {
        WireNoText GetWireNoTextById(int id);
        WireNoText GetWireNoTextByPotentialId(int potentialId);
        System.Collections.Generic.List<WireNoText> GetWireNoTextById(System.Collections.Generic.List<int> ids);
        System.Collections.Generic.List<WireNoText> GetWireNoTextByProject(int projectId);
        System.Collections.Generic.List<WireNoText> GetWireNoTextByLogicalLine(int logicalLineId);
        System.Collections.Generic.List<WireNoText> GetWireNoTextByLogicalLine(System.Collections.Generic.List<int> logicalLineId);
        void SaveWireNoTextForBranch(WireNoText wnt, int branchId);
        /// <summary>
        /// Needs the branch id as well as the potential id, so both must be known when saving at
        /// potential scope.
        /// </summary>
        void SaveWireNoTextForPotential(WireNoText wnt, int branchId, int potentialId);
        void UpdateWireNoTextForLogicalLine(WireNoText wnt, int logicalLineId, bool isKeepBranchNo);
        int CountWireTag(string tag);
    }
    /// <summary>
    /// Wire properties are read by line id, potential id, own id or project, with list forms for
    /// the line and own id lookups but not the potential one; CopyWireProperty takes a WireProperty
    /// and returns one.
    /// </summary>
    public interface IWirePropertyFactory
    {
        WireProperty GetWirePropertyByLineId(int lineId);
        System.Collections.Generic.List<WireProperty> GetWirePropertyByLineId(System.Collections.Generic.List<int> lineIds);
        WireProperty GetWirePropertyByPotentialId(int potentialId);
        WireProperty GetWirePropertyById(int id);
        System.Collections.Generic.List<WireProperty> GetWirePropertyById(System.Collections.Generic.List<int> ids);
        System.Collections.Generic.List<WireProperty> GetWirePropertyByProject(int projectId);
        WireProperty CopyWireProperty(WireProperty wireProperty);
        void UpdateWireProperty(WireProperty wp);
        void DeleteWireProperty(WireProperty wp);
    }
    /// <summary>
    /// Values are explicit and contiguous from 0 to 188, so each member's integer is fixed by its
    /// written value and not by its position.
    /// </summary>
    internal enum TableNames
    {
        ActiveProject = 0,
        BlkInfo = 1,
        BMDocument = 2,
        BMData = 3,
        SAP_BM_Submit = 4,
        Branch = 5,
        cmd_role = 6,
        cmd_user = 7,
        cmds = 8,
        ConcurrencyResource = 9,
        Core = 10,
        /// <summary>
        /// CreateBlkInfo through CreateWireNoText, values 11 to 38, are 28 names matching
        /// ECTTYPE_ENUM's 28 members one for one, but the numbers differ: ECTTYPE_ENUM.Branch is
        /// 13, TableNames.CreateBranch is 12 and TableNames.Branch is 5, so a plain integer cast
        /// between the two enums picks a different member.
        /// </summary>
        CreateBlkInfo = 11,
        CreateBranch = 12,
        CreateCrossRefSymbol = 13,
        CreateDescription = 14,
        CreateDevice = 15,
        CreateDevicePartNo = 16,
        CreateDevInfo = 17,
        CreateDrawingSet = 18,
        CreateField = 19,
        CreateInstallation = 20,
        CreateLocation = 21,
        CreateLogicalLine = 22,
        CreatePage = 23,
        CreatePageBranch = 24,
        CreatePageFormat = 25,
        CreatePageLink = 26,
        CreateParentDevice = 27,
        CreateParentDeviceAttribute = 28,
        CreatePartNo = 29,
        CreatePartNumberData = 30,
        CreatePendingCommand = 31,
        CreateProject = 32,
        CreateSymbol = 33,
        CreateSymbolAttribute = 34,
        CreateSymbolCP = 35,
        CreateSymbolPartNo = 36,
        CreateTerminalJumper = 37,
        CreateWireNoText = 38,
        CrossRefSymbol = 39,
        Description = 40,
        Device = 41,
        Device_ACKPartNumber = 42,
        Device_PartNumber = 43,
        DevInfo = 44,
        DevPartNumberIncludeACK = 45,
        DrawingSet = 46,
        Field = 47,
        ForceConnection = 48,
        ForceConnection_GroupIndex = 49,
        GaugeTable = 50,
        GetCableLength = 51,
        GetCableUsed = 52,
        GetConnectionType = 53,
        GetDevice_Primarysymb = 54,
        GetDevice_SortSymb = 55,
        GetDeviceLeftJoinSymbol = 56,
        GetDimension = 57,
        GetFromToCPInfo = 58,
        GetInsLoc = 59,
        GetOneCableSymbol = 60,
        GetPartNoDimension = 61,
        GetPartNoQty = 62,
        GetRepDevPartNo = 63,
        GetRepDevPartNoIncludeACK = 64,
        ID = 65,
        Installation = 66,
        LCM_CustomAttribute = 67,
        LCM_CustomAttributeValue = 68,
        LCM_GraphicalObject = 69,
        LCM_ThematicLibrary = 70,
        LCM_ThematicSet = 71,
        LCM_V_AllElementsCA = 72,
        LCM_V_CustomAttribute = 73,
        LCM_V_CustomAttributeValue = 74,
        LCM_V_CustomAttributeValueList = 75,
        LCM_V_LogicalLineCA = 76,
        LCM_V_Page_Ex = 77,
        LCM_V_SymbolCA = 78,
        LCM_WorkOrder = 79,
        Location = 80,
        LogicalGroup = 81,
        LogicalGroupMember = 82,
        LogicalLine = 83,
        Page = 84,
        PageBranch = 85,
        PageFormat = 86,
        PageLink = 87,
        /// <summary>
        /// Named like the Parent_Child type returned by
        /// IPotentialGroupIndexFactory.GetParentChildForProject, just as ForceConnection_GroupIndex
        /// above matches its group index type.
        /// </summary>
        Parent_Child = 88,
        ParentDevice = 89,
        ParentDeviceAttribute = 90,
        part_ins_loc = 91,
        PartNumber = 92,
        PartNumberData = 93,
        parts_database = 94,
        PD_PathItem = 95,
        PD_WireItem = 96,
        PD_WirePath = 97,
        PD_WirePathPoints = 98,
        PendingCommand = 99,
        PLC_AddressText = 100,
        PLC_CPs = 101,
        PLC_FunctionText = 102,
        Project = 103,
        RevPage = 104,
        RevProject = 105,
        RW_AddedTermCP = 106,
        RW_AddedTermFullCP = 107,
        RW_Branch = 108,
        RW_Branch2 = 109,
        RW_Cable = 110,
        RW_CableReport = 111,
        RW_Connection = 112,
        RW_CP = 113,
        RW_CPWithDegree = 114,
        RW_CPWithRegion = 115,
        RW_Edge = 116,
        RW_ExitPoint = 117,
        RW_ForcedPath = 118,
        RW_FullCP = 119,
        RW_Group = 120,
        RW_GWay3 = 121,
        RW_Int_ExitPoint = 122,
        RW_Int_LinkWay = 123,
        RW_Int_Region = 124,
        RW_InternalCableReport = 125,
        RW_InternalEdgeReport = 126,
        RW_InternalFullSpareTermCP = 127,
        RW_InternalSpareTermCP = 128,
        RW_InternalWireReport = 129,
        RW_Linkway = 130,
        RW_PanduitInfo = 131,
        RW_PanduitInfo0 = 132,
        RW_PanduitInfo1 = 133,
        RW_PanduitInfo2 = 134,
        RW_PanduitInfo3 = 135,
        RW_PanelLayoutCP = 136,
        RW_Path = 137,
        RW_Path2 = 138,
        RW_Path2Info = 139,
        RW_PathHead = 140,
        RW_PathTail = 141,
        RW_PdWirePath = 142,
        RW_PdWirePathPoint = 143,
        RW_PreRegion = 144,
        RW_Region = 145,
        RW_SEL_Connection = 146,
        RW_SEL_CPNotInRegion = 147,
        RW_SEL_EmptyExitPoint = 148,
        RW_SEL_ExitPoint = 149,
        RW_SEL_ForcedPath = 150,
        RW_SEL_ForcedPath2 = 151,
        RW_SEL_InvalidExitPoint = 152,
        RW_SEL_LinkWay = 153,
        RW_SEL_PageWithoutRegion = 154,
        RW_SEL_PanelSpareTerminals = 155,
        RW_SEL_Path2ForBranch = 156,
        RW_SEL_PdWirePath = 157,
        RW_SEL_PdWirePathPoint = 158,
        RW_SEL_Reports = 159,
        RW_SEL_WirePathInfo1 = 160,
        RW_SEL_WirePathInfo2 = 161,
        RW_SinglePointCps = 162,
        RW_SymbolCpWithVoltage = 163,
        RW_TBPanelLayoutCp = 164,
        RW_TBSymbolCPWithVoltage = 165,
        RW_ValidBranch = 166,
        RW_Vertex = 167,
        RW_WireProp = 168,
        RW_WireReport = 169,
        /// <summary>
        /// Spelled like the SingalPointCP type that ISymbolCPFactory returns and accepts.
        /// </summary>
        SingalPointCPs = 170,
        SL_AccessoryKit = 171,
        SL_AccessoryKit_Prj = 172,
        SL_ConstructionDrawings = 173,
        SL_Parts = 174,
        SL_SymbolEx = 175,
        Spare = 176,
        Symbol = 177,
        SymbolAttribute = 178,
        SymbolBalloonGroup = 179,
        SymbolCP = 180,
        SymbolPartNo = 181,
        TempPotential = 182,
        TerminalJumper = 183,
        v_device_partnumber = 184,
        V_DeviceFunctionText = 185,
        V_DeviceTerminal = 186,
        WireNoText = 187,
        /// <summary>
        /// The highest value; a new member appended as 189 leaves every existing number unchanged,
        /// while one inserted earlier would need every later value renumbered to keep the sequence
        /// contiguous.
        /// </summary>
        WireProperty = 188,
    }
}
