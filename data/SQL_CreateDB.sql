-- SQL_CreateDB.sql: creates, in the current database, the T-SQL objects of a project database:
-- tables, user-defined table types, views, the Version/ShortProductName extended properties on
-- table Project, functions and stored procedures. Batches are separated by GO.
-- Run it once in a new, empty database (sqlcmd/osql -d <database> -i SQL_CreateDB.sql).
-- Conventions: one database holds many projects; almost every table carries project_id, and a
-- negative project_id marks a row that was deleted temporarily (kept for undo until the page is
-- saved). saveflag marks rows written while the drawing was not yet saved.

SET QUOTED_IDENTIFIER ON
GO
SET ANSI_NULLS ON
GO

/* ======================================================================================
   1. Tables
   ====================================================================================== */

CREATE TABLE Project (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NOT NULL,
    anum nvarchar(255) NULL,
    templatename nvarchar(255) NULL,
    username nvarchar(255) NULL,
    date_create datetime NOT NULL,
    version nvarchar(50) NULL,
    prjpath nvarchar(255) NULL,
    guid nvarchar(50) NULL,
    ModifyTime datetime NULL,
    ConnectionBuildTime datetime NULL,
    isLock int NULL DEFAULT 0,
    branchlabel nvarchar(50) NULL
)
GO

CREATE TABLE DrawingSet (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    anum nvarchar(255) NULL,
    serialno int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE Installation (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    anum nvarchar(255) NULL,
    IsEnclosure bit NULL DEFAULT 0,
    EnclosureAlias nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE Location (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    anum nvarchar(255) NULL,
    installation_id int NULL,
    IsEnclosure bit NULL DEFAULT 0,
    EnclosureAlias nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PageFormat (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    settings xml NULL,
    refid int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE Page (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    installation_id int NULL,
    location_id int NULL,
    document_id int NOT NULL,
    pageMode nvarchar(50) NULL,
    fileName nvarchar(255) NULL,
    date_created datetime NOT NULL,
    pageFormat_id int NOT NULL,
    titleblock nvarchar(max) NULL,
    scale float NULL,
    username nvarchar(255) NULL,
    state nvarchar(50) NULL,
    date_modify datetime NOT NULL,
    drawingFile_id int NULL,
    [mod] int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE Field (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    x1 float NULL,
    y1 float NULL,
    x2 float NULL,
    y2 float NULL,
    page_id int NULL,
    parent_field_id int NULL,
    installation_id int NULL,
    location_id int NULL,
    handle nvarchar(50) NULL,
    texthandle nvarchar(50) NULL,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE ParentDevice (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    anum nvarchar(255) NULL,
    ismanual int NOT NULL DEFAULT 0,
    installation_id int NULL,
    location_id int NULL,
    userflag nvarchar(50) NULL,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE ParentDeviceAttribute (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NOT NULL,
    parentdevice_id int NOT NULL,
    value nvarchar(255) NULL,
    lanno nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE Device (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    parent_device_id int NOT NULL,
    devicefamily nvarchar(255) NULL,
    type nvarchar(50) NULL,
    devinfo_id int NULL,
    serialno int NULL,
    tag nvarchar(50) NULL,
    uuid uniqueidentifier NULL,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE DevInfo (
    id int IDENTITY(1,1) PRIMARY KEY,
    devFamily nvarchar(255) NOT NULL,
    devDesc nvarchar(255) NULL,
    devFamilyXML xml NULL,
    devSymName nvarchar(max) NULL,
    anum nvarchar(255) NULL,
    date_modify nvarchar(50) NULL,
    file_id int NULL,
    potentialgroup int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE BlkInfo (
    id int IDENTITY(1,1) PRIMARY KEY,
    blkname nvarchar(255) NOT NULL,
    anum nvarchar(255) NULL,
    blkdesc nvarchar(255) NULL,
    type nvarchar(50) NULL,
    blkSymXML xml NULL,
    date_modify nvarchar(50) NULL,
    drawingfile_id int NULL,
    potentialgroup int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE Core (
    device_id int NOT NULL,
    corename nvarchar(50) NULL,
    coretag nvarchar(50) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE Symbol (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    type nvarchar(50) NULL,
    subtype nvarchar(50) NULL,
    x float NOT NULL DEFAULT 0,
    y float NOT NULL DEFAULT 0,
    page_id int NOT NULL,
    corename nvarchar(50) NULL,
    device_id int NULL,
    field_id int NULL,
    pagecolumn nvarchar(50) NULL,
    zone nvarchar(50) NULL,
    line_no nvarchar(50) NULL,
    drawingmode nvarchar(50) NULL,
    handle nvarchar(50) NULL,
    terminalno nvarchar(255) NULL,
    tmlno_anum nvarchar(255) NULL,
    scalex float NULL,
    scaley float NULL,
    mirror int NULL,
    angle float NULL,
    blkinfo_id int NULL,
    balloongroup nvarchar(255) NULL,
    uuid uniqueidentifier NULL,
    saveflag int NULL DEFAULT 0,
    [mod] int NULL DEFAULT 0,
    wirelinkgroup nvarchar(50) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE SymbolCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    x float NULL,
    y float NULL,
    type nvarchar(50) NULL,
    symbol_id int NOT NULL,
    entHandle nvarchar(50) NULL,
    config nvarchar(50) NULL,
    PagePotential_id int NULL,
    xmldata nvarchar(max) NULL,
    terminalstriptext nvarchar(255) NULL,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE SymbolAttribute (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    symbol_id int NOT NULL,
    type nvarchar(50) NULL,
    value nvarchar(max) NULL,
    lanno nvarchar(50) NULL,
    subType nvarchar(50) NULL,
    visible tinyint NOT NULL DEFAULT 1,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE SymbolPartNo (
    id int IDENTITY(1,1) PRIMARY KEY,
    symbol_id int NOT NULL,
    partnumber nvarchar(255) NULL,
    quantity float NULL,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE SymbolBalloonGroup (
    id int IDENTITY(1,1) PRIMARY KEY,
    symbol_id int NULL,
    page_id int NULL,
    modelHandle nvarchar(255) NULL,
    balloonGroup nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE CrossRefSymbol (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    isabs int NULL,
    x float NULL,
    y float NULL,
    type nvarchar(50) NULL,
    subtype nvarchar(50) NULL,
    paras nvarchar(255) NULL,
    refsymbol_id int NULL,
    tosymbol_id int NULL,
    device_id int NULL,
    page_id int NULL,
    attname nvarchar(255) NULL,
    attvalue nvarchar(255) NULL,
    saveflag int NULL DEFAULT 0,
    [mod] int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE LogicalLine (
    id int IDENTITY(1,1) PRIMARY KEY,
    x1 float NOT NULL DEFAULT 0,
    y1 float NOT NULL DEFAULT 0,
    x2 float NOT NULL DEFAULT 0,
    y2 float NOT NULL DEFAULT 0,
    page_id int NOT NULL,
    potential_id int NULL,
    branch_id int NULL,
    PagePotential_id int NULL,
    PageBranch_id int NULL,
    wireproperty_id int NULL,
    cable_id int NULL,
    type nvarchar(50) NULL,
    drawingmode nvarchar(50) NULL,
    style nvarchar(50) NULL,
    color int NULL,
    handle nvarchar(50) NULL,
    bias int NOT NULL DEFAULT 0,
    layer nvarchar(255) NULL,
    rightabout bit NOT NULL DEFAULT 0,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE Branch (
    id int IDENTITY(1,1) PRIMARY KEY,
    group_index int NULL,
    potential_id int NULL,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    isforce int NULL DEFAULT 0,
    page_id int NULL,
    wirenotext_id int NULL,
    wireproperty_id int NULL,
    ingroup_index int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PageBranch (
    id int IDENTITY(1,1) PRIMARY KEY,
    PagePotential_id int NULL,
    page_id int NULL,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    group_index int NULL,
    isforce int NULL DEFAULT 0,
    refid int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE TempPotential (
    id int IDENTITY(1,1) PRIMARY KEY,
    refid int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE WireNoText (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    IsManual int NOT NULL DEFAULT 0,
    tag nvarchar(255) NULL,
    anum nvarchar(255) NULL,
    branchlabel nvarchar(50) NULL,
    installation_id int NULL,
    location_id int NULL,
    page_id int NULL,
    handle nvarchar(50) NULL,
    handle2 nvarchar(50) NULL,
    logicalline_id int NULL,
    lineuse nvarchar(255) NULL,
    gauge nvarchar(255) NULL,
    color nvarchar(255) NULL,
    type nvarchar(255) NULL,
    voltage nvarchar(255) NULL,
    linecurrent nvarchar(255) NULL,
    partnumber nvarchar(255) NULL,
    user1 nvarchar(255) NULL,
    user2 nvarchar(255) NULL,
    user3 nvarchar(255) NULL,
    user4 nvarchar(255) NULL,
    user5 nvarchar(255) NULL,
    user6 nvarchar(255) NULL,
    user7 nvarchar(255) NULL,
    user8 nvarchar(255) NULL,
    user9 nvarchar(255) NULL,
    user10 nvarchar(255) NULL,
    SDWLength nvarchar(50) NULL,
    SDWPath nvarchar(max) NULL,
    SDWBranchLabel nvarchar(255) NULL,
    SDWPathHandles nvarchar(max) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE WireProperty (
    id int IDENTITY(1,1) PRIMARY KEY,
    lineuse nvarchar(255) NULL,
    gauge nvarchar(255) NULL,
    color nvarchar(255) NULL,
    type nvarchar(255) NULL,
    voltage nvarchar(255) NULL,
    linecurrent nvarchar(255) NULL,
    partnumber nvarchar(255) NULL,
    user1 nvarchar(255) NULL,
    user2 nvarchar(255) NULL,
    user3 nvarchar(255) NULL,
    user4 nvarchar(255) NULL,
    user5 nvarchar(255) NULL,
    user6 nvarchar(255) NULL,
    user7 nvarchar(255) NULL,
    user8 nvarchar(255) NULL,
    user9 nvarchar(255) NULL,
    user10 nvarchar(255) NULL,
    SDWLength nvarchar(50) NULL,
    SDWPath nvarchar(max) NULL,
    SDWBranchLabel nvarchar(255) NULL,
    SDWPathHandles nvarchar(max) NULL,
    uuid uniqueidentifier NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PageLink (
    symbolcp_id int NOT NULL,
    symbol_id int NOT NULL,
    device_id int NOT NULL,
    parent_device_id int NOT NULL,
    type int NOT NULL DEFAULT 0,
    group_name nvarchar(50) NULL,
    cable_symbol_id int NULL,
    wirenotext_id int NULL,
    layer nvarchar(50) NULL,
    targetcp_id int NULL,
    pagepotential_id int NULL,
    page_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE ForceConnection (
    id int IDENTITY(1,1) PRIMARY KEY,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    line_id int NOT NULL DEFAULT 0,
    cable_id int NULL,
    IsRacewayResult int NOT NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE ForceConnection_GroupIndex (
    id int IDENTITY(1,1) PRIMARY KEY,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    IsRacewayResult int NOT NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE Parent_Child (
    node1_id int NOT NULL,
    node2_id int NOT NULL,
    movetype int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE SingalPointCPs (
    cp_id int NOT NULL PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE TerminalJumper (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    isauto int NOT NULL DEFAULT 1,
    project_id int NOT NULL
)
GO

CREATE TABLE Description (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    description nvarchar(max) NULL,
    lanno nvarchar(50) NULL,
    type nvarchar(255) NULL,
    ownerId int NULL,
    serialno int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PendingCommand (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    para1 nvarchar(max) NULL,
    para2 nvarchar(max) NULL,
    frompage_id int NULL,
    topage_id int NULL,
    project_id int NOT NULL
)
GO
CREATE TABLE PartNumber (
    part_number nvarchar(255) NOT NULL,
    Equipment_Number nvarchar(255) NULL,
    IsEquipment int NULL DEFAULT 0,
    Quantity_Per_Unit nvarchar(255) NULL,
    Category nvarchar(255) NULL,
    Manufacturer nvarchar(255) NULL,
    URL nvarchar(255) NULL,
    Catalog_Number nvarchar(255) NULL,
    Supplier nvarchar(255) NULL,
    Part_Type nvarchar(255) NULL,
    Use_Unit nvarchar(50) NULL,
    Order_Unit nvarchar(50) NULL,
    Detailed_Description1 nvarchar(255) NULL,
    Detailed_Description2 nvarchar(255) NULL,
    Detailed_Description3 nvarchar(255) NULL,
    Detailed_Description4 nvarchar(255) NULL,
    Detailed_Description5 nvarchar(255) NULL,
    X float NULL,
    Y float NULL,
    Z float NULL,
    Weight float NULL,
    Power_Consumption float NULL,
    Diameter float NULL,
    Location nvarchar(255) NULL,
    Selling_Price float NULL,
    Buying_Price float NULL,
    Discount float NULL,
    Assembly_Time float NULL,
    Wiring_Time float NULL,
    Hour_Cost float NULL,
    Additional_Part nvarchar(255) NULL,
    Date_Created datetime NULL,
    Date_Modified datetime NULL,
    Device_Family nvarchar(255) NULL,
    Attribute_Text nvarchar(255) NULL,
    Single_Wire_Connection nvarchar(255) NULL,
    Schematic_Symbol nvarchar(255) NULL,
    Layout_Symbol nvarchar(255) NULL,
    Hydraulic_Symbol nvarchar(255) NULL,
    Pneumatic_Symbol nvarchar(255) NULL,
    Wire_Diagram_Symbol nvarchar(255) NULL,
    Single_Line_Symbol nvarchar(255) NULL,
    Graphical_Plan_Symbol nvarchar(128) NULL,
    Percent_Spare float NULL,
    Macro_List nvarchar(255) NULL,
    Symbol_3D_Layout nvarchar(255) NULL,
    Discipline nvarchar(255) NULL,
    Label_Prefix nvarchar(255) NULL,
    Balloon_No nvarchar(255) NULL,
    user1 nvarchar(255) NULL,
    user2 nvarchar(255) NULL,
    user3 nvarchar(255) NULL,
    user4 nvarchar(255) NULL,
    user5 nvarchar(255) NULL,
    user6 nvarchar(255) NULL,
    user7 nvarchar(255) NULL,
    user8 nvarchar(255) NULL,
    user9 nvarchar(255) NULL,
    user10 nvarchar(255) NULL,
    user11 nvarchar(255) NULL,
    user12 nvarchar(255) NULL,
    user13 nvarchar(255) NULL,
    user14 nvarchar(255) NULL,
    user15 nvarchar(255) NULL,
    user16 nvarchar(255) NULL,
    user17 nvarchar(255) NULL,
    user18 nvarchar(255) NULL,
    user19 nvarchar(255) NULL,
    user20 nvarchar(255) NULL,
    user21 nvarchar(255) NULL,
    user22 nvarchar(255) NULL,
    user23 nvarchar(255) NULL,
    user24 nvarchar(255) NULL,
    user25 nvarchar(255) NULL,
    user26 nvarchar(255) NULL,
    user27 nvarchar(255) NULL,
    user28 nvarchar(255) NULL,
    user29 nvarchar(255) NULL,
    user30 nvarchar(255) NULL,
    user31 nvarchar(255) NULL,
    user32 nvarchar(255) NULL,
    user33 nvarchar(255) NULL,
    user34 nvarchar(255) NULL,
    user35 nvarchar(255) NULL,
    user36 nvarchar(255) NULL,
    user37 nvarchar(255) NULL,
    user38 nvarchar(255) NULL,
    user39 nvarchar(255) NULL,
    user40 nvarchar(255) NULL,
    user41 nvarchar(255) NULL,
    user42 nvarchar(255) NULL,
    user43 nvarchar(255) NULL,
    user44 nvarchar(255) NULL,
    user45 nvarchar(255) NULL,
    memo1 nvarchar(max) NULL,
    memo2 nvarchar(max) NULL,
    memo3 nvarchar(max) NULL,
    memo4 nvarchar(max) NULL,
    memo5 nvarchar(max) NULL,
    project_id int NOT NULL
)
GO

-- Parts catalogue on the server (same columns as PartNumber, without project_id).
CREATE TABLE parts_database (
    id int IDENTITY(1,1) PRIMARY KEY,
    Part_Number nvarchar(255) NOT NULL,
    Equipment_Number nvarchar(255) NULL,
    IsEquipment int NULL DEFAULT 0,
    Quantity_Per_Unit nvarchar(255) NULL,
    Category nvarchar(255) NULL,
    Manufacturer nvarchar(255) NULL,
    URL nvarchar(255) NULL,
    Catalog_Number nvarchar(255) NULL,
    Supplier nvarchar(255) NULL,
    Part_Type nvarchar(255) NULL,
    Use_Unit nvarchar(50) NULL,
    Order_Unit nvarchar(50) NULL,
    Detailed_Description1 nvarchar(255) NULL,
    Detailed_Description2 nvarchar(255) NULL,
    Detailed_Description3 nvarchar(255) NULL,
    Detailed_Description4 nvarchar(255) NULL,
    Detailed_Description5 nvarchar(255) NULL,
    X float NULL,
    Y float NULL,
    Z float NULL,
    Weight float NULL,
    Power_Consumption float NULL,
    Diameter float NULL,
    Location nvarchar(255) NULL,
    Selling_Price float NULL,
    Buying_Price float NULL,
    Discount float NULL,
    Assembly_Time float NULL,
    Wiring_Time float NULL,
    Hour_Cost float NULL,
    Additional_Part nvarchar(255) NULL,
    Date_Created datetime NULL,
    Date_Modified datetime NULL,
    Device_Family nvarchar(255) NULL,
    Attribute_Text nvarchar(255) NULL,
    Single_Wire_Connection nvarchar(255) NULL,
    Schematic_Symbol nvarchar(255) NULL,
    Layout_Symbol nvarchar(255) NULL,
    Hydraulic_Symbol nvarchar(255) NULL,
    Pneumatic_Symbol nvarchar(255) NULL,
    Wire_Diagram_Symbol nvarchar(255) NULL,
    Single_Line_Symbol nvarchar(255) NULL,
    Graphical_Plan_Symbol nvarchar(128) NULL,
    Percent_Spare float NULL,
    Macro_List nvarchar(255) NULL,
    Symbol_3D_Layout nvarchar(255) NULL,
    Discipline nvarchar(255) NULL,
    Label_Prefix nvarchar(255) NULL,
    Balloon_No nvarchar(255) NULL,
    user1 nvarchar(255) NULL,
    user2 nvarchar(255) NULL,
    user3 nvarchar(255) NULL,
    user4 nvarchar(255) NULL,
    user5 nvarchar(255) NULL,
    user6 nvarchar(255) NULL,
    user7 nvarchar(255) NULL,
    user8 nvarchar(255) NULL,
    user9 nvarchar(255) NULL,
    user10 nvarchar(255) NULL,
    user11 nvarchar(255) NULL,
    user12 nvarchar(255) NULL,
    user13 nvarchar(255) NULL,
    user14 nvarchar(255) NULL,
    user15 nvarchar(255) NULL,
    user16 nvarchar(255) NULL,
    user17 nvarchar(255) NULL,
    user18 nvarchar(255) NULL,
    user19 nvarchar(255) NULL,
    user20 nvarchar(255) NULL,
    user21 nvarchar(255) NULL,
    user22 nvarchar(255) NULL,
    user23 nvarchar(255) NULL,
    user24 nvarchar(255) NULL,
    user25 nvarchar(255) NULL,
    user26 nvarchar(255) NULL,
    user27 nvarchar(255) NULL,
    user28 nvarchar(255) NULL,
    user29 nvarchar(255) NULL,
    user30 nvarchar(255) NULL,
    user31 nvarchar(255) NULL,
    user32 nvarchar(255) NULL,
    user33 nvarchar(255) NULL,
    user34 nvarchar(255) NULL,
    user35 nvarchar(255) NULL,
    user36 nvarchar(255) NULL,
    user37 nvarchar(255) NULL,
    user38 nvarchar(255) NULL,
    user39 nvarchar(255) NULL,
    user40 nvarchar(255) NULL,
    user41 nvarchar(255) NULL,
    user42 nvarchar(255) NULL,
    user43 nvarchar(255) NULL,
    user44 nvarchar(255) NULL,
    user45 nvarchar(255) NULL,
    memo1 nvarchar(max) NULL,
    memo2 nvarchar(max) NULL,
    memo3 nvarchar(max) NULL,
    memo4 nvarchar(max) NULL,
    memo5 nvarchar(max) NULL
)
GO

CREATE TABLE Device_PartNumber (
    id int IDENTITY(1,1) PRIMARY KEY,
    device_id int NOT NULL,
    partnumber nvarchar(255) NULL,
    quantity float NULL,
    mainpartnoflag int NULL DEFAULT 0,
    balloon nvarchar(50) NULL,
    bomflag nvarchar(50) NULL,
    saveflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE Device_ACKPartNumber (
    id int IDENTITY(1,1) PRIMARY KEY,
    devicepartnumber_id int NOT NULL,
    ack_name nvarchar(255) NULL,
    partnumber nvarchar(255) NULL,
    balloon nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PartNumberData (
    id int IDENTITY(1,1) PRIMARY KEY,
    PartNumber nvarchar(200) NOT NULL,
    Percent_Spare nvarchar(255) NOT NULL DEFAULT '0',
    Added_Spare nvarchar(255) NULL,
    balloon nvarchar(50) NULL,
    installation_id int NOT NULL,
    location_id int NOT NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE Spare (
    device_id int NOT NULL,
    terminalno nvarchar(255) NULL,
    terminalno_anum nvarchar(255) NULL,
    corename nvarchar(50) NULL,
    subtype nvarchar(50) NULL,
    target1 nvarchar(255) NULL,
    target2 nvarchar(255) NULL,
    t1id int NULL,
    t2id int NULL,
    t1jumpertype nvarchar(50) NULL,
    t2jumpertype nvarchar(50) NULL,
    project_id int NOT NULL
)
GO

-- Accessory kits: SL_AccessoryKit is the catalogue (no project), SL_AccessoryKit_Prj its copy per project.
CREATE TABLE SL_AccessoryKit (
    id int IDENTITY(1,1) PRIMARY KEY,
    ACK_name nvarchar(255) NOT NULL,
    Part_Number nvarchar(255) NOT NULL,
    Quantity float NULL,
    Fixed_Variable nvarchar(255) NULL,
    Grouped_by nvarchar(255) NULL,
    Report nvarchar(255) NULL,
    Report_chapter nvarchar(255) NULL,
    Category nvarchar(255) NULL,
    Detailed_Description1 nvarchar(255) NULL,
    Detailed_Description2 nvarchar(255) NULL,
    Detailed_Description3 nvarchar(255) NULL,
    Detailed_Description4 nvarchar(255) NULL,
    Detailed_Description5 nvarchar(255) NULL
)
GO

CREATE TABLE SL_AccessoryKit_Prj (
    ACK_name nvarchar(255) NOT NULL,
    Part_Number nvarchar(255) NOT NULL,
    Quantity float NULL,
    Fixed_Variable nvarchar(255) NULL,
    Grouped_by nvarchar(255) NULL,
    Report nvarchar(255) NULL,
    Report_chapter nvarchar(255) NULL,
    Category nvarchar(255) NULL,
    Detailed_Description1 nvarchar(255) NULL,
    Detailed_Description2 nvarchar(255) NULL,
    Detailed_Description3 nvarchar(255) NULL,
    Detailed_Description4 nvarchar(255) NULL,
    Detailed_Description5 nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE SL_SymbolEx (
    ID int IDENTITY(1,1) PRIMARY KEY,
    Symbol_ID int NOT NULL,
    IsCopyConstrDrwToPro int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE SL_ConstructionDrawings (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    page_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE SL_Parts (
    id int IDENTITY(1,1) PRIMARY KEY,
    Part_Number nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE RevProject (
    id int IDENTITY(1,1) PRIMARY KEY,
    revno nvarchar(255) NULL,
    username nvarchar(255) NULL,
    checkedby nvarchar(255) NULL,
    checked_date datetime NULL,
    date_created datetime NULL,
    date_completed datetime NULL,
    date_modified datetime NULL,
    shortdesc nvarchar(255) NULL,
    longdesc nvarchar(max) NULL,
    removeflag int NULL DEFAULT 0,
    revfile nvarchar(255) NULL,
    iscurrent int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE RevPage (
    id int IDENTITY(1,1) PRIMARY KEY,
    revno nvarchar(255) NULL,
    username nvarchar(255) NULL,
    date_created datetime NULL,
    date_modified datetime NULL,
    shortdesc nvarchar(255) NULL,
    longdesc nvarchar(max) NULL,
    modifytype nvarchar(255) NULL,
    prjrevno nvarchar(255) NULL,
    page_id int NULL,
    oldpage_id int NULL,
    removeflag int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TABLE LogicalGroup (
    id int IDENTITY(1,1) PRIMARY KEY,
    Name nvarchar(255) NULL,
    GroupType nvarchar(255) NULL,
    UniqueName nvarchar(255) NULL,
    Container nvarchar(255) NULL,
    page_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE LogicalGroupMember (
    id int IDENTITY(1,1) PRIMARY KEY,
    Handle nvarchar(50) NULL,
    logicalgroup_id int NOT NULL,
    page_id int NULL,
    project_id int NOT NULL
)
GO

-- Multi-user command log and the operation log its old entries move to (ConvertMuiltiUserLog).
CREATE TABLE MuiltiUserLog (
    id int IDENTITY(1,1) PRIMARY KEY,
    operationcode int NOT NULL,
    objecttype nvarchar(50) NULL,
    object_id int NULL,
    page_id int NULL,
    username nvarchar(255) NULL,
    logtime datetime NULL,
    project_id int NULL
)
GO

CREATE TABLE Operation_Log (
    id int IDENTITY(1,1) PRIMARY KEY,
    operationcode int NOT NULL,
    objecttype nvarchar(50) NULL,
    object_id int NULL,
    page_id int NULL,
    username nvarchar(255) NULL,
    logtime datetime NULL,
    project_id int NULL
)
GO

-- Bill of materials documents.
CREATE TABLE BMDocument (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE BMData (
    id int IDENTITY(1,1) PRIMARY KEY,
    bmdocument_id int NULL,
    partnumber nvarchar(255) NULL,
    quantity float NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE SAP_BM_Submit (
    id int IDENTITY(1,1) PRIMARY KEY,
    bmdocument_id int NULL,
    submittime datetime NULL,
    project_id int NOT NULL
)
GO

-- Session, command permission and concurrency bookkeeping.
CREATE TABLE ActiveProject (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(255) NULL,
    machinename nvarchar(255) NULL,
    logintime datetime NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE cmd_role (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL
)
GO

CREATE TABLE cmd_user (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    cmd_role_id int NULL
)
GO

CREATE TABLE cmds (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    cmd_role_id int NULL
)
GO

CREATE TABLE ConcurrencyResource (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    username nvarchar(255) NULL,
    locktime datetime NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE GaugeTable (
    id int IDENTITY(1,1) PRIMARY KEY,
    gauge nvarchar(255) NULL,
    diameter float NULL
)
GO

CREATE TABLE part_ins_loc (
    id int IDENTITY(1,1) PRIMARY KEY,
    part_number nvarchar(255) NULL,
    installation_id int NULL,
    location_id int NULL,
    project_id int NOT NULL
)
GO

-- A plain list of ids (the name TableNames.ID; the table type IDTableType has the same shape).
CREATE TABLE ID (
    id int NOT NULL
)
GO

CREATE TABLE PLC_AddressText (
    id int IDENTITY(1,1) PRIMARY KEY,
    address nvarchar(255) NULL,
    text nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PLC_CPs (
    id int IDENTITY(1,1) PRIMARY KEY,
    cp_id int NULL,
    address nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE PLC_FunctionText (
    id int IDENTITY(1,1) PRIMARY KEY,
    address nvarchar(255) NULL,
    functiontext nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

-- Custom attributes and thematic sets.
CREATE TABLE LCM_CustomAttribute (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    datatype nvarchar(50) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE LCM_CustomAttributeValue (
    id int IDENTITY(1,1) PRIMARY KEY,
    customattribute_id int NOT NULL,
    graphicalobject_id int NOT NULL,
    value nvarchar(max) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE LCM_GraphicalObject (
    id int IDENTITY(1,1) PRIMARY KEY,
    objecttype nvarchar(50) NULL,
    object_id int NULL,
    page_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE LCM_ThematicLibrary (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE LCM_ThematicSet (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    thematiclibrary_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE LCM_WorkOrder (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

-- Raceway routing tables.
CREATE TABLE RW_Branch2 (
    id int IDENTITY(1,1) PRIMARY KEY,
    group_index int NULL,
    potential_id int NULL,
    cp1_id int NOT NULL,
    isPanelTerm1 int NOT NULL DEFAULT 0,
    cp2_id int NOT NULL,
    isPanelTerm2 int NOT NULL DEFAULT 0,
    isforce int NULL,
    branch_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Int_Region (
    id int IDENTITY(1,1) PRIMARY KEY,
    handle nvarchar(50) NULL,
    ProjectId int NULL
)
GO

CREATE TABLE RW_Int_ExitPoint (
    id int IDENTITY(1,1) PRIMARY KEY,
    handle nvarchar(50) NULL,
    RegionId int NULL,
    PageId int NULL,
    ProjectId int NULL
)
GO

CREATE TABLE RW_Int_LinkWay (
    id int IDENTITY(1,1) PRIMARY KEY,
    handle nvarchar(50) NULL,
    ProjectId int NULL
)
GO

-- Further raceway working tables (filled by the raceway routing; only id and project_id are fixed here).
CREATE TABLE RW_AddedTermCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_AddedTermFullCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Branch (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Cable (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_CableReport (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Connection (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_CP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_CPWithDegree (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_CPWithRegion (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Edge (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_ExitPoint (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_ForcedPath (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_FullCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Group (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_GWay3 (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_InternalCableReport (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_InternalEdgeReport (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_InternalFullSpareTermCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_InternalSpareTermCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_InternalWireReport (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Linkway (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PanduitInfo (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PanduitInfo0 (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PanduitInfo1 (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PanduitInfo2 (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PanduitInfo3 (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PanelLayoutCP (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Path (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Path2 (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Path2Info (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PathHead (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PathTail (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PdWirePath (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PdWirePathPoint (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_PreRegion (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Region (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_SinglePointCps (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_SymbolCpWithVoltage (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_TBPanelLayoutCp (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_TBSymbolCPWithVoltage (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_ValidBranch (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_Vertex (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_WireProp (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

CREATE TABLE RW_WireReport (
    id int IDENTITY(1,1) PRIMARY KEY,
    project_id int NOT NULL
)
GO

-- Wire path tables of the cable-duct add-on.
CREATE TABLE PD_PathItem (
    id int IDENTITY(1,1) PRIMARY KEY,
    ProjectID int NULL
)
GO

CREATE TABLE PD_WireItem (
    id int IDENTITY(1,1) PRIMARY KEY,
    ProjectID int NULL
)
GO

CREATE TABLE PD_WirePath (
    id int IDENTITY(1,1) PRIMARY KEY,
    ProjectID int NULL
)
GO

CREATE TABLE PD_WirePathPoints (
    id int IDENTITY(1,1) PRIMARY KEY,
    ProjectID int NULL
)
GO

/* ======================================================================================
   2. User-defined table types (table-valued parameters of the bulk procedures, BulkInsert.cs).
      <Table>TableType has the columns of table <Table>, in the same order.
   ====================================================================================== */

CREATE TYPE IDTableType AS TABLE (
    id int NOT NULL
)
GO

-- @fieldNameTable of Update<Table>Table: the names of the columns to update.
CREATE TYPE FieldNameTableType AS TABLE (
    Value nvarchar(255) NULL
)
GO

-- @tbl of the two-integer update procedures (BulkInsert.UpdateTable(dt, proc)).
CREATE TYPE IdValueTableType AS TABLE (
    id int NOT NULL,
    value1 int NULL
)
GO

CREATE TYPE PageLinkTableType AS TABLE (
    symbolcp_id int NOT NULL,
    symbol_id int NOT NULL,
    device_id int NOT NULL,
    parent_device_id int NOT NULL,
    type int NOT NULL DEFAULT 0,
    group_name nvarchar(50) NULL,
    cable_symbol_id int NULL,
    wirenotext_id int NULL,
    layer nvarchar(50) NULL,
    targetcp_id int NULL,
    pagepotential_id int NULL,
    page_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TYPE TerminalJumperTableType AS TABLE (
    id int NOT NULL,
    name nvarchar(255) NULL,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    isauto int NOT NULL DEFAULT 1,
    project_id int NOT NULL
)
GO

CREATE TYPE ForceConnectionTableType AS TABLE (
    id int NOT NULL,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    line_id int NOT NULL DEFAULT 0,
    cable_id int NULL,
    IsRacewayResult int NOT NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TYPE ForceConnection_GroupIndexTableType AS TABLE (
    id int NOT NULL,
    cp1_id int NOT NULL,
    cp2_id int NOT NULL,
    IsRacewayResult int NOT NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TYPE Parent_ChildTableType AS TABLE (
    node1_id int NOT NULL,
    node2_id int NOT NULL,
    movetype int NULL DEFAULT 0,
    project_id int NOT NULL
)
GO

CREATE TYPE SingalPointCPsTableType AS TABLE (
    cp_id int NOT NULL,
    project_id int NOT NULL
)
GO

CREATE TYPE DescriptionTableType AS TABLE (
    id int NOT NULL,
    name nvarchar(255) NULL,
    description nvarchar(max) NULL,
    lanno nvarchar(50) NULL,
    type nvarchar(255) NULL,
    ownerId int NULL,
    serialno int NULL,
    project_id int NOT NULL
)
GO

CREATE TYPE PendingCommandTableType AS TABLE (
    id int NOT NULL,
    name nvarchar(255) NULL,
    para1 nvarchar(max) NULL,
    para2 nvarchar(max) NULL,
    frompage_id int NULL,
    topage_id int NULL,
    project_id int NOT NULL
)
GO

CREATE TYPE SymbolBalloonGroupTableType AS TABLE (
    id int NOT NULL,
    symbol_id int NULL,
    page_id int NULL,
    modelHandle nvarchar(255) NULL,
    balloonGroup nvarchar(255) NULL,
    project_id int NOT NULL
)
GO

/* ======================================================================================
   3. Views
   ====================================================================================== */

-- Create<X>: the DataTable shape of object X as the Save<X> methods and procedures read it
-- (column names without underscores, as the procedure parameters); CreateDataTable reads them.
CREATE VIEW CreateProject AS
SELECT id, name, templatename, username, date_create AS datecreate, version, prjpath, guid, isLock
FROM Project
GO

CREATE VIEW CreateDrawingSet AS
SELECT id, name, serialno
FROM DrawingSet
GO

CREATE VIEW CreateInstallation AS
SELECT id, name
FROM Installation
GO

CREATE VIEW CreateLocation AS
SELECT id, name, installation_id AS installationid
FROM Location
GO

CREATE VIEW CreatePage AS
SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
    pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
    scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid
FROM Page
GO

CREATE VIEW CreatePageFormat AS
SELECT id, name, settings
FROM PageFormat
GO

CREATE VIEW CreateField AS
SELECT id, name, x1, y1, x2, y2, parent_field_id AS parentfieldid, page_id AS pageid,
    installation_id AS installationid, location_id AS locationid, handle, texthandle
FROM Field
GO

CREATE VIEW CreateParentDevice AS
SELECT id, name, ismanual, installation_id AS installationid, location_id AS locationid
FROM ParentDevice
GO

CREATE VIEW CreateParentDeviceAttribute AS
SELECT id, name, parentdevice_id AS parentdeviceid, value, lanno
FROM ParentDeviceAttribute
GO

CREATE VIEW CreateDevice AS
SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, tag
FROM Device
GO

CREATE VIEW CreateDevInfo AS
SELECT id, devFamily AS devfamily, devDesc AS devdesc, devFamilyXML AS devfamilyxml, devSymName AS devsymname,
    date_modify AS datemodify, file_id AS fileid
FROM DevInfo
GO

CREATE VIEW CreateBlkInfo AS
SELECT id, blkname, blkdesc, type, blkSymXML AS blksymxml, date_modify AS datemodify, drawingfile_id AS drawingfileid
FROM BlkInfo
GO

CREATE VIEW CreateSymbol AS
SELECT id, name, x, y, page_id AS pageid, device_id AS deviceid, field_id AS fieldid, pagecolumn, zone, line_no,
    drawingmode, subtype, corename, type, handle, terminalno, scalex, scaley, mirror, angle,
    blkinfo_id AS blkinfoid, balloongroup
FROM Symbol
GO

CREATE VIEW CreateSymbolCP AS
SELECT id, name, x, y, type, symbol_id AS symbolid, entHandle, config, xmldata
FROM SymbolCP
GO

CREATE VIEW CreateSymbolAttribute AS
SELECT id, name, symbol_id AS symbolid, type, value, lanno, subType AS subtype, visible
FROM SymbolAttribute
GO

CREATE VIEW CreateSymbolPartNo AS
SELECT id, symbol_id AS symbolid, partnumber, quantity
FROM SymbolPartNo
GO

CREATE VIEW CreateCrossRefSymbol AS
SELECT id, name, isabs, x, y, type, subtype, paras, refsymbol_id, tosymbol_id, device_id AS deviceid,
    page_id AS pageid, attname, attvalue
FROM CrossRefSymbol
GO

CREATE VIEW CreateLogicalLine AS
SELECT id, x1, y1, x2, y2, page_id AS pageid, potential_id AS potentialid, branch_id AS branchid,
    cable_id AS cableid, type, drawingmode, style, color, handle, bias, layer,
    CAST(NULL AS int) AS cp1id, CAST(NULL AS int) AS cp2id
FROM LogicalLine
GO

CREATE VIEW CreateBranch AS
SELECT id, group_index, potential_id AS potentialid, cp1_id AS cp1id, cp2_id AS cp2id, isforce, page_id AS pageid,
    project_id AS projectid
FROM Branch
GO

CREATE VIEW CreatePageBranch AS
SELECT id, PagePotential_id AS pagepotentialid, page_id AS pageid, cp1_id AS cp1id, cp2_id AS cp2id, group_index,
    isforce, refid, project_id AS projectid
FROM PageBranch
GO

CREATE VIEW CreatePageLink AS
SELECT symbolcp_id AS symbolcpid, symbol_id AS symbolid, device_id AS deviceid, parent_device_id AS parentdeviceid,
    type, group_name, cable_symbol_id AS cablesymbolid, wirenotext_id AS wirenotextid, layer,
    targetcp_id AS targetcpid, pagepotential_id AS pagepotentialid, page_id AS pageid, project_id AS projectid
FROM PageLink
GO

CREATE VIEW CreateWireNoText AS
SELECT id, name, IsManual AS ismanual, tag, branchlabel, installation_id AS installationid,
    location_id AS locationid, page_id AS pageid, handle, handle2, logicalline_id AS logicallineid,
    lineuse, gauge, color, type, voltage, linecurrent, partnumber,
    user1, user2, user3, user4, user5, user6, user7, user8, user9, user10
FROM WireNoText
GO

CREATE VIEW CreateTerminalJumper AS
SELECT id, name, cp1_id AS cp1id, cp2_id AS cp2id, isauto, project_id AS projectid
FROM TerminalJumper
GO

CREATE VIEW CreateDescription AS
SELECT id, name, description, lanno, type, ownerId AS ownerid, serialno
FROM Description
GO

CREATE VIEW CreatePendingCommand AS
SELECT id, name, para1, para2, frompage_id AS frompageid, topage_id AS topageid
FROM PendingCommand
GO

CREATE VIEW CreatePartNo AS
SELECT
    part_number, Equipment_Number, IsEquipment, Quantity_Per_Unit, Category, Manufacturer,
    URL, Catalog_Number, Supplier, Part_Type, Use_Unit, Order_Unit,
    Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, X,
    Y, Z, Weight, Power_Consumption, Diameter, Location,
    Selling_Price, Buying_Price, Discount, Assembly_Time, Wiring_Time, Hour_Cost,
    Additional_Part, Date_Created, Date_Modified, Device_Family, Attribute_Text, Single_Wire_Connection,
    Schematic_Symbol, Layout_Symbol, Hydraulic_Symbol, Pneumatic_Symbol, Wire_Diagram_Symbol, Single_Line_Symbol,
    Graphical_Plan_Symbol, Percent_Spare, Macro_List, Symbol_3D_Layout, Discipline, Label_Prefix,
    Balloon_No, user1, user2, user3, user4, user5,
    user6, user7, user8, user9, user10, user11,
    user12, user13, user14, user15, user16, user17,
    user18, user19, user20, user21, user22, user23,
    user24, user25, user26, user27, user28, user29,
    user30, user31, user32, user33, user34, user35,
    user36, user37, user38, user39, user40, user41,
    user42, user43, user44, user45, memo1, memo2,
    memo3, memo4, memo5
FROM PartNumber
GO

CREATE VIEW CreateDevicePartNo AS
SELECT id, device_id AS deviceid, partnumber, quantity, mainpartnoflag, balloon, bomflag
FROM Device_PartNumber
GO

CREATE VIEW CreatePartNumberData AS
SELECT id, PartNumber, Percent_Spare, Added_Spare, balloon, installation_id, location_id
FROM PartNumberData
GO

-- Other views named by TableNames.
-- PartNo and DevicePartNo carry the ECTTYPE_ENUM names, so exist(ECTTYPE_ENUM, name) can count them by name.
CREATE VIEW PartNo AS
SELECT part_number AS name,
    part_number, Equipment_Number, IsEquipment, Quantity_Per_Unit, Category, Manufacturer,
    URL, Catalog_Number, Supplier, Part_Type, Use_Unit, Order_Unit,
    Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, X,
    Y, Z, Weight, Power_Consumption, Diameter, Location,
    Selling_Price, Buying_Price, Discount, Assembly_Time, Wiring_Time, Hour_Cost,
    Additional_Part, Date_Created, Date_Modified, Device_Family, Attribute_Text, Single_Wire_Connection,
    Schematic_Symbol, Layout_Symbol, Hydraulic_Symbol, Pneumatic_Symbol, Wire_Diagram_Symbol, Single_Line_Symbol,
    Graphical_Plan_Symbol, Percent_Spare, Macro_List, Symbol_3D_Layout, Discipline, Label_Prefix,
    Balloon_No, user1, user2, user3, user4, user5,
    user6, user7, user8, user9, user10, user11,
    user12, user13, user14, user15, user16, user17,
    user18, user19, user20, user21, user22, user23,
    user24, user25, user26, user27, user28, user29,
    user30, user31, user32, user33, user34, user35,
    user36, user37, user38, user39, user40, user41,
    user42, user43, user44, user45, memo1, memo2,
    memo3, memo4, memo5,
    project_id
FROM PartNumber
GO

CREATE VIEW DevicePartNo AS
SELECT id, partnumber AS name, device_id, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id
FROM Device_PartNumber
GO

-- Function text of a device: the FunctionText attribute of its symbols.
CREATE VIEW V_DeviceFunctionText AS
SELECT Symbol.device_id, MAX(SymbolAttribute.value) AS VALUE
FROM Symbol INNER JOIN SymbolAttribute ON SymbolAttribute.symbol_id = Symbol.id
WHERE SymbolAttribute.name = N'FunctionText' AND Symbol.device_id IS NOT NULL AND Symbol.project_id > 0
GROUP BY Symbol.device_id
GO

CREATE VIEW V_DeviceTerminal AS
SELECT Device.id AS device_id, Device.parent_device_id, Device.name AS subid, Symbol.id AS symbol_id,
    Symbol.terminalno, Symbol.tmlno_anum, Symbol.page_id, Device.project_id
FROM Device INNER JOIN Symbol ON Symbol.device_id = Device.id
WHERE Symbol.type = 'terminal'
GO

CREATE VIEW v_device_partnumber AS
SELECT Device_PartNumber.id, Device_PartNumber.device_id, Device.parent_device_id, Device.name AS subid,
    Device_PartNumber.partnumber, Device_PartNumber.quantity, Device_PartNumber.mainpartnoflag,
    Device_PartNumber.balloon, Device_PartNumber.bomflag, Device_PartNumber.project_id
FROM Device_PartNumber INNER JOIN Device ON Device.id = Device_PartNumber.device_id
GO

-- Device part numbers plus the parts of their accessory kits.
CREATE VIEW DevPartNumberIncludeACK AS
SELECT Device_PartNumber.id, Device_PartNumber.device_id, Device_PartNumber.partnumber, Device_PartNumber.quantity,
    Device_PartNumber.balloon, CAST(NULL AS nvarchar(255)) AS ack_name, Device_PartNumber.project_id
FROM Device_PartNumber
UNION ALL
SELECT Device_PartNumber.id, Device_PartNumber.device_id, Device_ACKPartNumber.partnumber, Device_PartNumber.quantity,
    Device_ACKPartNumber.balloon, Device_ACKPartNumber.ack_name, Device_ACKPartNumber.project_id
FROM Device_ACKPartNumber INNER JOIN Device_PartNumber ON Device_PartNumber.id = Device_ACKPartNumber.devicepartnumber_id
GO

CREATE VIEW GetInsLoc AS
SELECT Location.id, Location.installation_id, Installation.name AS installation, Location.name AS location,
    Location.project_id
FROM Location LEFT OUTER JOIN Installation ON Installation.id = Location.installation_id
GO

CREATE VIEW GetDeviceLeftJoinSymbol AS
SELECT Device.id, Device.name, Device.parent_device_id, Device.devicefamily, Device.type, Device.tag,
    Symbol.id AS symbol_id, Symbol.page_id, Symbol.drawingmode, Symbol.subtype, Symbol.corename, Symbol.terminalno,
    Device.project_id
FROM Device LEFT OUTER JOIN Symbol ON Symbol.device_id = Device.id
GO

-- The first symbol of each device.
CREATE VIEW GetDevice_Primarysymb AS
SELECT Symbol.device_id, MIN(Symbol.id) AS symbol_id, Symbol.project_id
FROM Symbol
WHERE Symbol.device_id IS NOT NULL
GROUP BY Symbol.device_id, Symbol.project_id
GO

CREATE VIEW GetDevice_SortSymb AS
SELECT Symbol.device_id, Symbol.id AS symbol_id, Symbol.page_id, Page.name AS pagename, Symbol.line_no,
    Symbol.tmlno_anum, Symbol.project_id
FROM Symbol INNER JOIN Page ON Page.id = Symbol.page_id
WHERE Symbol.device_id IS NOT NULL
GO

CREATE VIEW GetConnectionType AS
SELECT SymbolCP.id, SymbolCP.name, SymbolCP.type, SymbolCP.config, Symbol.id AS symbol_id,
    Symbol.type AS symboltype, Symbol.subtype, SymbolCP.project_id
FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
GO

CREATE VIEW GetFromToCPInfo AS
SELECT SymbolCP.id AS cpid, Installation.name AS Installation, Location.name AS Location,
    ParentDevice.name AS DeviceID, SymbolCP.name AS CP, SymbolCP.project_id
FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
    INNER JOIN Device ON Device.id = Symbol.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
GO

-- One symbol per cable device.
CREATE VIEW GetOneCableSymbol AS
SELECT Device.id AS device_id, MIN(Symbol.id) AS symbol_id, Device.project_id
FROM Device INNER JOIN Symbol ON Symbol.device_id = Device.id
WHERE Device.type = 'cable'
GROUP BY Device.id, Device.project_id
GO

CREATE VIEW GetCableUsed AS
SELECT DISTINCT LogicalLine.cable_id, Symbol.device_id, LogicalLine.project_id
FROM LogicalLine INNER JOIN Symbol ON Symbol.id = LogicalLine.cable_id
GO

CREATE VIEW GetCableLength AS
SELECT LogicalLine.cable_id, Symbol.device_id, LogicalLine.id AS logicalline_id, WireNoText.SDWLength,
    LogicalLine.project_id
FROM LogicalLine INNER JOIN Symbol ON Symbol.id = LogicalLine.cable_id
    LEFT OUTER JOIN WireNoText ON WireNoText.logicalline_id = LogicalLine.id
GO

CREATE VIEW GetPartNoDimension AS
SELECT part_number, X, Y, Z, Weight, Diameter, project_id
FROM PartNumber
GO

CREATE VIEW GetDimension AS
SELECT Device_PartNumber.device_id, Device_PartNumber.partnumber, PartNumber.X, PartNumber.Y, PartNumber.Z,
    Device_PartNumber.project_id
FROM Device_PartNumber INNER JOIN PartNumber ON PartNumber.part_number = Device_PartNumber.partnumber
    AND PartNumber.project_id = Device_PartNumber.project_id
GO

CREATE VIEW GetPartNoQty AS
SELECT partnumber, SUM(quantity) AS quantity, project_id
FROM Device_PartNumber
GROUP BY partnumber, project_id
GO

CREATE VIEW GetRepDevPartNo AS
SELECT Device_PartNumber.id, Installation.name AS installation, Location.name AS location,
    ParentDevice.name AS tag, Device.name AS subid, Device_PartNumber.partnumber, Device_PartNumber.quantity,
    Device_PartNumber.balloon, Device_PartNumber.project_id
FROM Device_PartNumber INNER JOIN Device ON Device.id = Device_PartNumber.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
GO

CREATE VIEW GetRepDevPartNoIncludeACK AS
SELECT DevPartNumberIncludeACK.id, Installation.name AS installation, Location.name AS location,
    ParentDevice.name AS tag, Device.name AS subid, DevPartNumberIncludeACK.partnumber, DevPartNumberIncludeACK.quantity,
    DevPartNumberIncludeACK.balloon, DevPartNumberIncludeACK.ack_name, DevPartNumberIncludeACK.project_id
FROM DevPartNumberIncludeACK INNER JOIN Device ON Device.id = DevPartNumberIncludeACK.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
GO

CREATE VIEW LCM_V_CustomAttribute AS
SELECT id, name, datatype, project_id
FROM LCM_CustomAttribute
GO

CREATE VIEW LCM_V_CustomAttributeValue AS
SELECT LCM_CustomAttributeValue.id, LCM_CustomAttributeValue.customattribute_id, LCM_CustomAttribute.name,
    LCM_CustomAttributeValue.graphicalobject_id, LCM_CustomAttributeValue.value, LCM_CustomAttributeValue.project_id
FROM LCM_CustomAttributeValue INNER JOIN LCM_CustomAttribute ON LCM_CustomAttribute.id = LCM_CustomAttributeValue.customattribute_id
GO

CREATE VIEW LCM_V_CustomAttributeValueList AS
SELECT DISTINCT LCM_CustomAttributeValue.customattribute_id, LCM_CustomAttributeValue.value,
    LCM_CustomAttributeValue.project_id
FROM LCM_CustomAttributeValue
GO

CREATE VIEW LCM_V_AllElementsCA AS
SELECT LCM_GraphicalObject.id, LCM_GraphicalObject.objecttype, LCM_GraphicalObject.object_id,
    LCM_GraphicalObject.page_id, LCM_CustomAttribute.name, LCM_CustomAttributeValue.value, LCM_GraphicalObject.project_id
FROM LCM_GraphicalObject INNER JOIN LCM_CustomAttributeValue ON LCM_CustomAttributeValue.graphicalobject_id = LCM_GraphicalObject.id
    INNER JOIN LCM_CustomAttribute ON LCM_CustomAttribute.id = LCM_CustomAttributeValue.customattribute_id
GO

CREATE VIEW LCM_V_LogicalLineCA AS
SELECT LCM_V_AllElementsCA.id, LCM_V_AllElementsCA.object_id AS logicalline_id, LCM_V_AllElementsCA.page_id,
    LCM_V_AllElementsCA.name, LCM_V_AllElementsCA.value, LCM_V_AllElementsCA.project_id
FROM LCM_V_AllElementsCA
WHERE LCM_V_AllElementsCA.objecttype = 'LogicalLine'
GO

CREATE VIEW LCM_V_SymbolCA AS
SELECT LCM_V_AllElementsCA.id, LCM_V_AllElementsCA.object_id AS symbol_id, LCM_V_AllElementsCA.page_id,
    LCM_V_AllElementsCA.name, LCM_V_AllElementsCA.value, LCM_V_AllElementsCA.project_id
FROM LCM_V_AllElementsCA
WHERE LCM_V_AllElementsCA.objecttype = 'Symbol'
GO

CREATE VIEW LCM_V_Page_Ex AS
SELECT Page.id, Page.name, DrawingSet.name AS drawingset, Installation.name AS installation,
    Location.name AS location, Page.project_id
FROM Page LEFT OUTER JOIN DrawingSet ON DrawingSet.id = Page.document_id
    LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
    LEFT OUTER JOIN Location ON Location.id = Page.location_id
GO

-- Raceway selections (over the raceway working tables).
CREATE VIEW RW_SEL_Connection AS
SELECT id, project_id
FROM RW_Connection
GO

CREATE VIEW RW_SEL_CPNotInRegion AS
SELECT id, project_id
FROM RW_CP
GO

CREATE VIEW RW_SEL_EmptyExitPoint AS
SELECT id, project_id
FROM RW_ExitPoint
GO

CREATE VIEW RW_SEL_ExitPoint AS
SELECT id, project_id
FROM RW_ExitPoint
GO

CREATE VIEW RW_SEL_ForcedPath AS
SELECT id, project_id
FROM RW_ForcedPath
GO

CREATE VIEW RW_SEL_ForcedPath2 AS
SELECT id, project_id
FROM RW_ForcedPath
GO

CREATE VIEW RW_SEL_InvalidExitPoint AS
SELECT id, project_id
FROM RW_ExitPoint
GO

CREATE VIEW RW_SEL_LinkWay AS
SELECT id, project_id
FROM RW_Linkway
GO

CREATE VIEW RW_SEL_PanelSpareTerminals AS
SELECT id, project_id
FROM RW_InternalSpareTermCP
GO

CREATE VIEW RW_SEL_Path2ForBranch AS
SELECT id, project_id
FROM RW_Path2
GO

CREATE VIEW RW_SEL_PdWirePath AS
SELECT id, project_id
FROM RW_PdWirePath
GO

CREATE VIEW RW_SEL_PdWirePathPoint AS
SELECT id, project_id
FROM RW_PdWirePathPoint
GO

CREATE VIEW RW_SEL_Reports AS
SELECT id, project_id
FROM RW_WireReport
GO

CREATE VIEW RW_SEL_WirePathInfo1 AS
SELECT id, project_id
FROM RW_Path2Info
GO

CREATE VIEW RW_SEL_WirePathInfo2 AS
SELECT id, project_id
FROM RW_Path2Info
GO

CREATE VIEW RW_SEL_PageWithoutRegion AS
SELECT Page.id, Page.name, Page.project_id
FROM Page
GO

-- Row shapes of the symbol, connection-point, attribute, field and cross-reference readers: the
-- column names of the Create* tables, which the savers read back, with the save flag and project.
CREATE VIEW V_Symbol AS
SELECT id, name, x, y, page_id AS pageid, device_id AS deviceid, field_id AS fieldid, pagecolumn, zone, line_no,
    drawingmode, subtype, corename, type, handle, terminalno, scalex, scaley, mirror, angle,
    blkinfo_id AS blkinfoid, balloongroup, saveflag, project_id
FROM Symbol
GO

CREATE VIEW V_SymbolCP AS
SELECT id, name, x, y, type, symbol_id AS symbolid, entHandle, config, PagePotential_id AS pagepotentialid, xmldata,
    saveflag, project_id
FROM SymbolCP
GO

CREATE VIEW V_SymbolAttribute AS
SELECT id, name, symbol_id AS symbolid, type, value, lanno, subType AS subtype, visible, saveflag, project_id
FROM SymbolAttribute
GO

CREATE VIEW V_Field AS
SELECT id, name, x1, y1, x2, y2, parent_field_id AS parentfieldid, page_id AS pageid,
    installation_id AS installationid, location_id AS locationid, handle, texthandle, saveflag, project_id
FROM Field
GO

CREATE VIEW V_CrossRefSymbol AS
SELECT id, name, isabs, x, y, type, subtype, paras, refsymbol_id, tosymbol_id, device_id AS deviceid,
    page_id AS pageid, attname, attvalue, saveflag, project_id
FROM CrossRefSymbol
GO

-- Revision rows in the shape SaveRevProject and SaveRevPage send back.
CREATE VIEW V_RevProject AS
SELECT id, revno, username, checkedby, checked_date AS checkeddate, date_created AS datecreated,
    date_completed AS datecompleted, shortdesc, longdesc, removeflag, revfile, iscurrent, project_id AS projectid
FROM RevProject
GO

CREATE VIEW V_RevPage AS
SELECT id, revno, username, date_created AS datecreated, date_modified AS datemodified, shortdesc, longdesc,
    modifytype, prjrevno, page_id AS pageid, oldpage_id AS oldpageid, removeflag, project_id AS projectid
FROM RevPage
GO

-- Connection points of terminal and plug symbols with their terminal strip (parent device).
CREATE VIEW V_TerminalCP AS
SELECT ParentDevice.id AS parentdeviceid, ParentDevice.name AS tag, ParentDevice.anum, Device.id AS deviceid,
    Symbol.id AS symbolid, Symbol.type, Symbol.terminalno, Symbol.tmlno_anum, Symbol.page_id, Symbol.line_no,
    SymbolCP.id AS cpid, SymbolCP.name AS cpname, Symbol.project_id
FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    INNER JOIN SymbolCP ON SymbolCP.symbol_id = Symbol.id
WHERE Symbol.type IN ('terminal', 'plug')
GO

-- Terminal and plug symbols with their terminal strip, location and page.
CREATE VIEW V_TerminalSymbol AS
SELECT Symbol.id, Symbol.type, Symbol.drawingmode, Installation.name AS installation, Location.name AS location,
    ParentDevice.id AS parentdeviceid, ParentDevice.name AS tag, ParentDevice.anum, Device.id AS deviceid,
    Symbol.terminalno, Symbol.tmlno_anum, Symbol.page_id, Page.name AS page, Symbol.line_no, Symbol.project_id
FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    INNER JOIN Page ON Page.id = Symbol.page_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
WHERE Symbol.type IN ('terminal', 'plug')
GO

-- Each branch seen from both of its connection points: cp_id is one end, target_cp_id the other.
CREATE VIEW V_BranchEnd AS
SELECT id AS branch_id, cp1_id AS cp_id, cp2_id AS target_cp_id, potential_id, wirenotext_id, project_id FROM Branch
UNION ALL
SELECT id, cp2_id, cp1_id, potential_id, wirenotext_id, project_id FROM Branch
GO

-- Each branch with its wire number and the devices at its two ends (GetFromToCPInfo).
CREATE VIEW V_BranchFromTo AS
SELECT Branch.id AS branch_id, WireNoText.name AS WireNo, Source.Installation AS FromInstallation,
    Source.Location AS FromLocation, Source.DeviceID AS FromDeviceID, Source.CP AS FromCP,
    Target.Installation AS ToInstallation, Target.Location AS ToLocation, Target.DeviceID AS ToDeviceID,
    Target.CP AS ToCP, Branch.wireproperty_id, Branch.project_id
FROM Branch LEFT OUTER JOIN GetFromToCPInfo Source ON Source.cpid = Branch.cp1_id
    LEFT OUTER JOIN GetFromToCPInfo Target ON Target.cpid = Branch.cp2_id
    LEFT OUTER JOIN WireNoText ON WireNoText.id = Branch.wirenotext_id
GO

/* ======================================================================================
   4. Extended properties on table Project (read with ::fn_listextendedproperty)
   ====================================================================================== */

EXEC sp_addextendedproperty @name = N'Version', @value = N'10.0.09',
    @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'
GO
EXEC sp_addextendedproperty @name = N'ShortProductName', @value = N'ECAD',
    @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'
GO

/* ======================================================================================
   5. Functions
   ====================================================================================== */

-- Natural-sort key, the same as Utility.GetOrderStr: each digit run becomes its length in two
-- digits followed by the digits, each other run becomes '$' followed by the text
-- ('K10' -> '$K0210'). Keeps the anum columns that the client never writes.
CREATE FUNCTION dbo.fn_GetOrderStr (@s nvarchar(255))
RETURNS nvarchar(600)
AS
BEGIN
    DECLARE @result nvarchar(600)
    DECLARE @run nvarchar(255)
    DECLARE @i int
    DECLARE @n int
    DECLARE @ch nvarchar(1)
    DECLARE @isnum int
    DECLARE @chnum int
    IF @s IS NULL
        RETURN NULL
    SET @n = LEN(@s)
    IF @n = 0
        RETURN N''
    SET @result = N''
    SET @run = SUBSTRING(@s, 1, 1)
    SET @isnum = 0
    IF CHARINDEX(@run, N'0123456789') > 0
        SET @isnum = 1
    SET @i = 2
    WHILE @i <= @n
    BEGIN
        SET @ch = SUBSTRING(@s, @i, 1)
        SET @chnum = 0
        IF CHARINDEX(@ch, N'0123456789') > 0
            SET @chnum = 1
        IF @chnum <> @isnum
        BEGIN
            IF @isnum = 1
                SET @result = @result + CASE WHEN LEN(@run) < 10 THEN N'0' ELSE N'' END + CAST(LEN(@run) AS nvarchar(10)) + @run
            ELSE
                SET @result = @result + N'$' + @run
            SET @run = @ch
            SET @isnum = @chnum
        END
        ELSE
            SET @run = @run + @ch
        SET @i = @i + 1
    END
    IF @isnum = 1
        SET @result = @result + CASE WHEN LEN(@run) < 10 THEN N'0' ELSE N'' END + CAST(LEN(@run) AS nvarchar(10)) + @run
    ELSE
        SET @result = @result + N'$' + @run
    RETURN @result
END
GO

-- Hexadecimal handle text to decimal text ('1A' -> '26'); text that is not hexadecimal, or
-- longer than 15 digits, comes back unchanged. Used by UpdateDataProToMic.
CREATE FUNCTION dbo.fn_HexToDec (@hex nvarchar(50))
RETURNS nvarchar(50)
AS
BEGIN
    DECLARE @i int
    DECLARE @n int
    DECLARE @d int
    DECLARE @value bigint
    IF @hex IS NULL
        RETURN NULL
    SET @n = LEN(@hex)
    IF @n = 0 OR @n > 15
        RETURN @hex
    SET @value = 0
    SET @i = 1
    WHILE @i <= @n
    BEGIN
        SET @d = CHARINDEX(UPPER(SUBSTRING(@hex, @i, 1)), N'0123456789ABCDEF') - 1
        IF @d < 0
            RETURN @hex
        SET @value = @value * 16 + @d
        SET @i = @i + 1
    END
    RETURN CAST(@value AS nvarchar(50))
END
GO

-- 1 when the page has edits not yet saved with the drawing: rows of the page written with a
-- save flag, or rows deleted temporarily (negative project id); else 0.
CREATE FUNCTION dbo.fn_HasUnsavedFlagForModify (@projectid int, @pageid int)
RETURNS int
AS
BEGIN
    DECLARE @result int
    SET @result = 0
    IF EXISTS (SELECT id FROM Symbol WHERE page_id = @pageid
               AND ((project_id = @projectid AND saveflag <> 0) OR project_id = -@projectid))
        SET @result = 1
    ELSE IF EXISTS (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
                    WHERE Symbol.page_id = @pageid
                    AND ((SymbolCP.project_id = @projectid AND SymbolCP.saveflag <> 0) OR SymbolCP.project_id = -@projectid))
        SET @result = 1
    ELSE IF EXISTS (SELECT SymbolAttribute.id FROM SymbolAttribute INNER JOIN Symbol ON Symbol.id = SymbolAttribute.symbol_id
                    WHERE Symbol.page_id = @pageid
                    AND ((SymbolAttribute.project_id = @projectid AND SymbolAttribute.saveflag <> 0) OR SymbolAttribute.project_id = -@projectid))
        SET @result = 1
    ELSE IF EXISTS (SELECT id FROM LogicalLine WHERE page_id = @pageid
                    AND ((project_id = @projectid AND saveflag <> 0) OR project_id = -@projectid))
        SET @result = 1
    ELSE IF EXISTS (SELECT id FROM Field WHERE page_id = @pageid
                    AND ((project_id = @projectid AND saveflag <> 0) OR project_id = -@projectid))
        SET @result = 1
    ELSE IF EXISTS (SELECT id FROM CrossRefSymbol WHERE page_id = @pageid
                    AND ((project_id = @projectid AND saveflag <> 0) OR project_id = -@projectid))
        SET @result = 1
    ELSE IF EXISTS (SELECT id FROM WireNoText WHERE page_id = @pageid AND project_id = -@projectid)
        SET @result = 1
    RETURN @result
END
GO

-- The connection point names of a symbol, in id order, joined with ';' ('1;2').
CREATE FUNCTION dbo.fn_SymbolCPNames (@symbolid int)
RETURNS nvarchar(max)
AS
BEGIN
    DECLARE @result nvarchar(max)
    DECLARE @id int
    DECLARE @name nvarchar(255)
    SELECT @id = MIN(id) FROM SymbolCP WHERE symbol_id = @symbolid
    WHILE @id IS NOT NULL
    BEGIN
        SELECT @name = name FROM SymbolCP WHERE id = @id
        SET @result = CASE WHEN @result IS NULL THEN N'' ELSE @result + N';' END + COALESCE(@name, N'')
        SELECT @id = MIN(id) FROM SymbolCP WHERE symbol_id = @symbolid AND id > @id
    END
    RETURN @result
END
GO

/* ======================================================================================
   6. Stored procedures
   ====================================================================================== */

/* ---- Helpers --------------------------------------------------------------------------- */

-- Removes the drawing content of one page (symbols with their connection points, attributes
-- and part numbers, lines, wire numbers, fields, cross references, links, branches, groups).
-- @all = 1: every such row; @all = 0: only the rows deleted temporarily (project_id = -@projectid).
-- The page row itself and its descriptions stay.
CREATE PROCEDURE PurgePageRows
    @pageid int,
    @projectid int,
    @all int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SingalPointCPs
    WHERE (@all = 1 OR project_id = -@projectid)
      AND cp_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid)
    DELETE FROM TerminalJumper
    WHERE (@all = 1 OR project_id = -@projectid)
      AND (cp1_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid)
        OR cp2_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid))
    DELETE FROM Parent_Child
    WHERE (@all = 1 OR project_id = -@projectid)
      AND (node1_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid)
        OR node2_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid))
    DELETE FROM ForceConnection_GroupIndex
    WHERE (@all = 1 OR project_id = -@projectid)
      AND (cp1_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid)
        OR cp2_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid))
    DELETE FROM ForceConnection
    WHERE (@all = 1 OR project_id = -@projectid)
      AND (line_id IN (SELECT id FROM LogicalLine WHERE page_id = @pageid)
        OR cp1_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid)
        OR cp2_id IN (SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.page_id = @pageid))
    DELETE FROM PageLink
    WHERE (@all = 1 OR project_id = -@projectid)
      AND (page_id = @pageid OR symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid))
    DELETE FROM Branch WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM PageBranch WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM SymbolAttribute
    WHERE (@all = 1 OR project_id = -@projectid) AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    DELETE FROM SymbolPartNo
    WHERE (@all = 1 OR project_id = -@projectid) AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    DELETE FROM SymbolCP
    WHERE (@all = 1 OR project_id = -@projectid) AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    DELETE FROM SymbolBalloonGroup WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM CrossRefSymbol WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM WireNoText WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM LogicalLine WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM Field WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM LogicalGroupMember WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM LogicalGroup WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
    DELETE FROM Symbol WHERE (@all = 1 OR project_id = -@projectid) AND page_id = @pageid
END
GO

-- Sets the save flag of the page's rows back to 0 (the drawing has been saved).
CREATE PROCEDURE ClearPageSaveTag
    @pageid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolCP SET saveflag = 0
    WHERE project_id = @projectid AND saveflag <> 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    UPDATE SymbolAttribute SET saveflag = 0
    WHERE project_id = @projectid AND saveflag <> 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    UPDATE SymbolPartNo SET saveflag = 0
    WHERE project_id = @projectid AND saveflag <> 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    UPDATE Device SET saveflag = 0
    WHERE project_id = @projectid AND saveflag <> 0 AND id IN (SELECT device_id FROM Symbol WHERE page_id = @pageid)
    UPDATE Device_PartNumber SET saveflag = 0
    WHERE project_id = @projectid AND saveflag <> 0 AND device_id IN (SELECT device_id FROM Symbol WHERE page_id = @pageid)
    UPDATE ParentDevice SET saveflag = 0
    WHERE project_id = @projectid AND saveflag <> 0
      AND id IN (SELECT Device.parent_device_id FROM Device INNER JOIN Symbol ON Symbol.device_id = Device.id WHERE Symbol.page_id = @pageid)
    UPDATE Symbol SET saveflag = 0 WHERE project_id = @projectid AND saveflag <> 0 AND page_id = @pageid
    UPDATE LogicalLine SET saveflag = 0 WHERE project_id = @projectid AND saveflag <> 0 AND page_id = @pageid
    UPDATE Field SET saveflag = 0 WHERE project_id = @projectid AND saveflag <> 0 AND page_id = @pageid
    UPDATE CrossRefSymbol SET saveflag = 0 WHERE project_id = @projectid AND saveflag <> 0 AND page_id = @pageid
END
GO

-- Removes the page's temporarily deleted rows (the undo information) for good.
CREATE PROCEDURE Clear_UndoInfo
    @pageid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC PurgePageRows @pageid, @projectid, 0
END
GO

-- As Clear_UndoInfo; when the page is being opened (@isopen = 1) its save flags are reset too.
CREATE PROCEDURE ClearUndoInfo2
    @pageid int,
    @projectid int,
    @isopen int
AS
BEGIN
    SET NOCOUNT ON
    EXEC PurgePageRows @pageid, @projectid, 0
    IF @isopen = 1
        EXEC ClearPageSaveTag @pageid, @projectid
END
GO

-- Drops the unsaved state of the page: temporarily deleted rows come back and the save flags
-- are reset.
CREATE PROCEDURE ClearPageUnSaved
    @projectid int,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolCP SET project_id = @projectid
    WHERE project_id = -@projectid AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    UPDATE SymbolAttribute SET project_id = @projectid
    WHERE project_id = -@projectid AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    UPDATE SymbolPartNo SET project_id = @projectid
    WHERE project_id = -@projectid AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid)
    UPDATE Symbol SET project_id = @projectid WHERE project_id = -@projectid AND page_id = @pageid
    UPDATE LogicalLine SET project_id = @projectid WHERE project_id = -@projectid AND page_id = @pageid
    UPDATE WireNoText SET project_id = @projectid WHERE project_id = -@projectid AND page_id = @pageid
    UPDATE Field SET project_id = @projectid WHERE project_id = -@projectid AND page_id = @pageid
    UPDATE CrossRefSymbol SET project_id = @projectid WHERE project_id = -@projectid AND page_id = @pageid
    EXEC ClearPageSaveTag @pageid, @projectid
END
GO

-- Removes the drawing content of a page; the page itself stays.
CREATE PROCEDURE Clear_Page
    @pageid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC PurgePageRows @pageid, @projectid, 1
END
GO

-- Removes block definitions (BlkInfo) that no symbol of the project uses any more.
CREATE PROCEDURE Clear_BlkInfo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM BlkInfo
    WHERE project_id = @projectid
      AND id NOT IN (SELECT blkinfo_id FROM Symbol
                     WHERE blkinfo_id IS NOT NULL AND (project_id = @projectid OR project_id = -@projectid))
      AND blkname NOT IN (SELECT name FROM Symbol
                          WHERE name IS NOT NULL AND (project_id = @projectid OR project_id = -@projectid))
END
GO

-- Removes project part numbers (PartNumber) that nothing of the project refers to any more.
CREATE PROCEDURE Clear_PartNumber
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM PartNumber
    WHERE project_id = @projectid
      AND part_number NOT IN (SELECT partnumber FROM Device_PartNumber
                              WHERE partnumber IS NOT NULL AND (project_id = @projectid OR project_id = -@projectid))
      AND part_number NOT IN (SELECT partnumber FROM SymbolPartNo
                              WHERE partnumber IS NOT NULL AND (project_id = @projectid OR project_id = -@projectid))
      AND part_number NOT IN (SELECT partnumber FROM Device_ACKPartNumber
                              WHERE partnumber IS NOT NULL AND (project_id = @projectid OR project_id = -@projectid))
      AND part_number NOT IN (SELECT PartNumber FROM PartNumberData WHERE project_id = @projectid)
END
GO

/* ---- Pages ----------------------------------------------------------------------------- */

CREATE PROCEDURE AddPage
    @name nvarchar(255),
    @insid int,
    @locid int,
    @documentid int,
    @pageMode nvarchar(50),
    @filename nvarchar(255),
    @datecreated datetime,
    @pageFormatid int,
    @titleblock nvarchar(max),
    @scale float,
    @username nvarchar(255),
    @state nvarchar(50),
    @datemodify datetime,
    @drawingfileid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Page (name, installation_id, location_id, document_id, pageMode, fileName, date_created,
        pageFormat_id, titleblock, scale, username, state, date_modify, drawingFile_id, project_id)
    VALUES (@name, @insid, @locid, @documentid, @pageMode, @filename, COALESCE(@datecreated, GETDATE()),
        @pageFormatid, @titleblock, @scale, @username, @state, COALESCE(@datemodify, GETDATE()), @drawingfileid, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- @updatetitleblock = 0 keeps the stored title block; SavePageTable does not send it (default 1).
CREATE PROCEDURE UpdatePage
    @name nvarchar(255),
    @insid int,
    @locid int,
    @documentid int,
    @pageMode nvarchar(50),
    @filename nvarchar(255),
    @datecreated datetime,
    @pageFormatid int,
    @titleblock nvarchar(max),
    @scale float,
    @username nvarchar(255),
    @state nvarchar(50),
    @datemodify datetime,
    @drawingfileid int,
    @projectid int,
    @pageid int,
    @updatetitleblock int = 1
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Page SET name = @name, installation_id = @insid, location_id = @locid, document_id = @documentid,
        pageMode = @pageMode, fileName = @filename, date_created = COALESCE(@datecreated, date_created),
        pageFormat_id = @pageFormatid, scale = @scale, username = @username, state = @state,
        date_modify = COALESCE(@datemodify, GETDATE()), drawingFile_id = @drawingfileid
    WHERE id = @pageid
    IF @updatetitleblock <> 0
        UPDATE Page SET titleblock = @titleblock WHERE id = @pageid
END
GO

-- Deletes a page with its drawing content and its descriptions.
CREATE PROCEDURE DeletePage
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @projectid int
    SELECT @projectid = project_id FROM Page WHERE id = @pageid
    IF @projectid IS NULL
        RETURN 0
    EXEC PurgePageRows @pageid, @projectid, 1
    DELETE FROM Description WHERE type = 'Page' AND ownerId = @pageid
    DELETE FROM Description WHERE ownerId = -@pageid
    DELETE FROM Page WHERE id = @pageid
    RETURN 1
END
GO

-- Page rows in the DataTable shape of CreatePage (plus project_id).
CREATE PROCEDURE GetPage
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE project_id = @projectid
    ORDER BY id
END
GO

CREATE PROCEDURE GetPage_P_id
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE id = @pageid
END
GO

CREATE PROCEDURE GetPage_P_insid
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE installation_id = @insid AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetPage_P_insid_locid
    @insid int,
    @locid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE installation_id = @insid AND location_id = @locid AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetPage_P_documentid
    @documentid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE document_id = @documentid AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetPage_P_filename
    @filename nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid, titleblock,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE fileName = @filename AND project_id = @projectid
    ORDER BY id
END
GO

-- Page by drawing-set name and page name.
CREATE PROCEDURE GetPage_P_name
    @ds nvarchar(255),
    @name nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Page.id, Page.name, Page.installation_id AS installationid, Page.location_id AS locationid,
        Page.document_id AS documentid, Page.pageMode, Page.fileName AS filename, Page.date_created AS datecreated,
        Page.pageFormat_id AS pageFormatid, Page.titleblock, Page.scale, Page.username, Page.state,
        Page.date_modify AS datemodify, Page.drawingFile_id AS drawingfileid, Page.project_id
    FROM Page INNER JOIN DrawingSet ON DrawingSet.id = Page.document_id
    WHERE Page.project_id = @projectid AND DrawingSet.name = @ds AND Page.name = @name
    ORDER BY Page.id
END
GO

-- Page by installation, location, drawing-set and page name; an empty or NULL installation or
-- location name matches a page without one.
CREATE PROCEDURE GetPageByName
    @ins nvarchar(255),
    @loc nvarchar(255),
    @ds nvarchar(255),
    @page nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Page.id, Page.name, Page.installation_id AS installationid, Page.location_id AS locationid,
        Page.document_id AS documentid, Page.pageMode, Page.fileName AS filename, Page.date_created AS datecreated,
        Page.pageFormat_id AS pageFormatid, Page.titleblock, Page.scale, Page.username, Page.state,
        Page.date_modify AS datemodify, Page.drawingFile_id AS drawingfileid, Page.project_id
    FROM Page INNER JOIN DrawingSet ON DrawingSet.id = Page.document_id
        LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
    WHERE Page.project_id = @projectid AND DrawingSet.name = @ds AND Page.name = @page
      AND COALESCE(Installation.name, N'') = COALESCE(@ins, N'')
      AND COALESCE(Location.name, N'') = COALESCE(@loc, N'')
    ORDER BY Page.id
END
GO

-- Pages with the names of their installation, location, drawing set and page format.
CREATE PROCEDURE GetPageInfo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Page.id, Page.name, Page.installation_id AS installationid, Page.location_id AS locationid,
        Page.document_id AS documentid, Page.pageMode, Page.fileName AS filename, Page.date_created AS datecreated,
        Page.pageFormat_id AS pageFormatid, Page.scale, Page.username, Page.state,
        Page.date_modify AS datemodify, Page.drawingFile_id AS drawingfileid, Page.project_id,
        Installation.name AS installation, Location.name AS location, DrawingSet.name AS drawingset,
        PageFormat.name AS pageformat
    FROM Page LEFT OUTER JOIN DrawingSet ON DrawingSet.id = Page.document_id
        LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
        LEFT OUTER JOIN PageFormat ON PageFormat.id = Page.pageFormat_id
    WHERE Page.project_id = @projectid
    ORDER BY Installation.anum, Location.anum, DrawingSet.serialno, Page.name
END
GO

-- As GetPageInfo, with the title block, in drawing-set and page order.
CREATE PROCEDURE GetPageInfo1
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Page.id, Page.name, Page.installation_id AS installationid, Page.location_id AS locationid,
        Page.document_id AS documentid, Page.pageMode, Page.fileName AS filename, Page.date_created AS datecreated,
        Page.pageFormat_id AS pageFormatid, Page.titleblock, Page.scale, Page.username, Page.state,
        Page.date_modify AS datemodify, Page.drawingFile_id AS drawingfileid, Page.project_id,
        Installation.name AS installation, Location.name AS location, DrawingSet.name AS drawingset,
        PageFormat.name AS pageformat
    FROM Page LEFT OUTER JOIN DrawingSet ON DrawingSet.id = Page.document_id
        LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
        LEFT OUTER JOIN PageFormat ON PageFormat.id = Page.pageFormat_id
    WHERE Page.project_id = @projectid
    ORDER BY DrawingSet.serialno, DrawingSet.id, Page.id
END
GO

CREATE PROCEDURE GetPageInfoByid
    @pageid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Page.id, Page.name, Page.installation_id AS installationid, Page.location_id AS locationid,
        Page.document_id AS documentid, Page.pageMode, Page.fileName AS filename, Page.date_created AS datecreated,
        Page.pageFormat_id AS pageFormatid, Page.titleblock, Page.scale, Page.username, Page.state,
        Page.date_modify AS datemodify, Page.drawingFile_id AS drawingfileid, Page.project_id,
        Installation.name AS installation, Location.name AS location, DrawingSet.name AS drawingset,
        PageFormat.name AS pageformat
    FROM Page LEFT OUTER JOIN DrawingSet ON DrawingSet.id = Page.document_id
        LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
        LEFT OUTER JOIN PageFormat ON PageFormat.id = Page.pageFormat_id
    WHERE Page.id = @pageid AND Page.project_id = @projectid
END
GO

-- The next free page number (column pageno) among the pages of one installation, location
-- and drawing set, all given by name: the page count plus one, moved up past numbers in use.
CREATE PROCEDURE GetNextPageNo
    @sIns nvarchar(255),
    @sLoc nvarchar(255),
    @sDoc nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @n int
    SELECT @n = COUNT(*) + 1
    FROM Page INNER JOIN DrawingSet ON DrawingSet.id = Page.document_id
        LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
    WHERE Page.project_id = @projectid AND DrawingSet.name = @sDoc
      AND COALESCE(Installation.name, N'') = COALESCE(@sIns, N'')
      AND COALESCE(Location.name, N'') = COALESCE(@sLoc, N'')
    WHILE EXISTS (SELECT Page.id
                  FROM Page INNER JOIN DrawingSet ON DrawingSet.id = Page.document_id
                      LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
                      LEFT OUTER JOIN Location ON Location.id = Page.location_id
                  WHERE Page.project_id = @projectid AND DrawingSet.name = @sDoc
                    AND COALESCE(Installation.name, N'') = COALESCE(@sIns, N'')
                    AND COALESCE(Location.name, N'') = COALESCE(@sLoc, N'')
                    AND Page.name = CAST(@n AS nvarchar(20)))
        SET @n = @n + 1
    SELECT @n AS pageno
END
GO

-- The other pages that show devices placed on this page.
CREATE PROCEDURE GetOtherPageFromPage
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, location_id AS locationid, document_id AS documentid,
        pageMode, fileName AS filename, date_created AS datecreated, pageFormat_id AS pageFormatid,
        scale, username, state, date_modify AS datemodify, drawingFile_id AS drawingfileid, project_id
    FROM Page
    WHERE id <> @pageid AND project_id > 0
      AND id IN (SELECT page_id FROM Symbol
                 WHERE project_id > 0
                   AND device_id IN (SELECT device_id FROM Symbol WHERE page_id = @pageid AND device_id IS NOT NULL AND project_id > 0))
    ORDER BY id
END
GO

-- Every CAD element handle stored for the page, with the kind of row and its id.
CREATE PROCEDURE GetAllHandles
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT handle, 'Symbol' AS type, id FROM Symbol
    WHERE page_id = @pageid AND project_id > 0 AND handle IS NOT NULL
    UNION ALL
    SELECT handle, 'LogicalLine', id FROM LogicalLine
    WHERE page_id = @pageid AND project_id > 0 AND handle IS NOT NULL
    UNION ALL
    SELECT handle, 'Field', id FROM Field
    WHERE page_id = @pageid AND project_id > 0 AND handle IS NOT NULL
    UNION ALL
    SELECT texthandle, 'FieldText', id FROM Field
    WHERE page_id = @pageid AND project_id > 0 AND texthandle IS NOT NULL
    UNION ALL
    SELECT handle, 'WireNoText', id FROM WireNoText
    WHERE page_id = @pageid AND project_id > 0 AND handle IS NOT NULL
    UNION ALL
    SELECT handle2, 'WireNoText', id FROM WireNoText
    WHERE page_id = @pageid AND project_id > 0 AND handle2 IS NOT NULL
END
GO

-- Deletes temporarily (project_id negated, kept for undo) the element with this handle on the
-- page. @objType: 1 symbol (with its connection points, attributes, part numbers), 2 line
-- (with its wire-number texts), 3 field, 4 wire-number text, 0 nothing found. Returns the
-- number of rows marked.
CREATE PROCEDURE TempDeleteEntityOnpage
    @pageid int,
    @handle nvarchar(50),
    @objType int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @count int
    DECLARE @n int
    SET @objType = 0
    SET @count = 0
    IF EXISTS (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
    BEGIN
        SET @objType = 1
        SELECT @n = COUNT(*) FROM SymbolCP
        WHERE project_id > 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SET @count = @count + @n
        UPDATE SymbolCP SET project_id = -project_id
        WHERE project_id > 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SELECT @n = COUNT(*) FROM SymbolAttribute
        WHERE project_id > 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SET @count = @count + @n
        UPDATE SymbolAttribute SET project_id = -project_id
        WHERE project_id > 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SELECT @n = COUNT(*) FROM SymbolPartNo
        WHERE project_id > 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SET @count = @count + @n
        UPDATE SymbolPartNo SET project_id = -project_id
        WHERE project_id > 0 AND symbol_id IN (SELECT id FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SELECT @n = COUNT(*) FROM Symbol WHERE page_id = @pageid AND handle = @handle AND project_id > 0
        SET @count = @count + @n
        UPDATE Symbol SET project_id = -project_id WHERE page_id = @pageid AND handle = @handle AND project_id > 0
    END
    ELSE IF EXISTS (SELECT id FROM LogicalLine WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
    BEGIN
        SET @objType = 2
        SELECT @n = COUNT(*) FROM WireNoText
        WHERE project_id > 0 AND logicalline_id IN (SELECT id FROM LogicalLine WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SET @count = @count + @n
        UPDATE WireNoText SET project_id = -project_id
        WHERE project_id > 0 AND logicalline_id IN (SELECT id FROM LogicalLine WHERE page_id = @pageid AND handle = @handle AND project_id > 0)
        SELECT @n = COUNT(*) FROM LogicalLine WHERE page_id = @pageid AND handle = @handle AND project_id > 0
        SET @count = @count + @n
        UPDATE LogicalLine SET project_id = -project_id WHERE page_id = @pageid AND handle = @handle AND project_id > 0
    END
    ELSE IF EXISTS (SELECT id FROM Field WHERE page_id = @pageid AND (handle = @handle OR texthandle = @handle) AND project_id > 0)
    BEGIN
        SET @objType = 3
        SELECT @n = COUNT(*) FROM Field WHERE page_id = @pageid AND (handle = @handle OR texthandle = @handle) AND project_id > 0
        SET @count = @count + @n
        UPDATE Field SET project_id = -project_id
        WHERE page_id = @pageid AND (handle = @handle OR texthandle = @handle) AND project_id > 0
    END
    ELSE IF EXISTS (SELECT id FROM WireNoText WHERE page_id = @pageid AND (handle = @handle OR handle2 = @handle) AND project_id > 0)
    BEGIN
        SET @objType = 4
        SELECT @n = COUNT(*) FROM WireNoText WHERE page_id = @pageid AND (handle = @handle OR handle2 = @handle) AND project_id > 0
        SET @count = @count + @n
        UPDATE WireNoText SET project_id = -project_id
        WHERE page_id = @pageid AND (handle = @handle OR handle2 = @handle) AND project_id > 0
    END
    RETURN @count
END
GO

-- Copies the page's own descriptions (type 'Page') to another page, leaving names the target
-- already has.
CREATE PROCEDURE Copy_Page_Use
    @fromid int,
    @toid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Description (name, description, lanno, type, ownerId, serialno, project_id)
    SELECT name, description, lanno, type, @toid, serialno, @projectid
    FROM Description
    WHERE type = 'Page' AND ownerId = @fromid AND project_id = @projectid
      AND name NOT IN (SELECT name FROM Description
                       WHERE type = 'Page' AND ownerId = @toid AND project_id = @projectid AND name IS NOT NULL)
END
GO

-- Called when a page's drawing mode is initialised; nothing is stored for it here.
CREATE PROCEDURE DBInitRefreshDeviceID
    @pmode nvarchar(255),
    @targetmode nvarchar(255),
    @pageid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    RETURN 0
END
GO

/* ---- Page formats ---------------------------------------------------------------------- */

CREATE PROCEDURE AddPageFormat
    @name nvarchar(255),
    @settings xml,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PageFormat (name, settings, project_id) VALUES (@name, @settings, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdatePageFormat
    @name nvarchar(255),
    @settings xml,
    @projectid int,
    @pageformatid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PageFormat SET name = @name, settings = @settings WHERE id = @pageformatid
END
GO

CREATE PROCEDURE DeletePageFormat
    @pageformatid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Description WHERE type = 'PageFormat' AND ownerId = @pageformatid
    DELETE FROM PageFormat WHERE id = @pageformatid
END
GO

CREATE PROCEDURE GetPageFormat
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, settings, refid, project_id
    FROM PageFormat
    WHERE project_id = @projectid
    ORDER BY id
END
GO

CREATE PROCEDURE GetPageFormat_P_id
    @pageformatid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, settings, refid, project_id
    FROM PageFormat
    WHERE id = @pageformatid
END
GO

/* ---- Drawing sets ---------------------------------------------------------------------- */

CREATE PROCEDURE AddDrawingSet
    @name nvarchar(255),
    @serialno int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO DrawingSet (name, anum, serialno, project_id)
    VALUES (@name, dbo.fn_GetOrderStr(@name), @serialno, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateDrawingSet
    @name nvarchar(255),
    @serialno int,
    @projectid int,
    @fileid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE DrawingSet SET name = @name, anum = dbo.fn_GetOrderStr(@name), serialno = @serialno
    WHERE id = @fileid
END
GO

-- Deletes a drawing set with its pages (and their content) and its descriptions.
CREATE PROCEDURE DeleteDrawingSet
    @documentid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @pageid int
    SELECT @pageid = MIN(id) FROM Page WHERE document_id = @documentid
    WHILE @pageid IS NOT NULL
    BEGIN
        EXEC DeletePage @pageid
        SET @pageid = NULL
        SELECT @pageid = MIN(id) FROM Page WHERE document_id = @documentid
    END
    DELETE FROM Description WHERE type = 'DrawingSet' AND ownerId = @documentid
    DELETE FROM DrawingSet WHERE id = @documentid
END
GO

CREATE PROCEDURE GetDrawingSet
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, serialno, anum, project_id
    FROM DrawingSet
    WHERE project_id = @projectid
    ORDER BY serialno, id
END
GO

CREATE PROCEDURE GetDrawingSet_P_id
    @DrawingSetid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, serialno, anum, project_id
    FROM DrawingSet
    WHERE id = @DrawingSetid
END
GO

CREATE PROCEDURE GetDrawingSet_P_name
    @dsname nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, serialno, anum, project_id
    FROM DrawingSet
    WHERE name = @dsname AND project_id = @projectid
    ORDER BY id
END
GO

/* ---- Installations and locations ------------------------------------------------------- */

CREATE PROCEDURE AddInstallation
    @name nvarchar(255),
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Installation (name, anum, IsEnclosure, project_id)
    VALUES (@name, dbo.fn_GetOrderStr(@name), 0, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateInstallation
    @name nvarchar(255),
    @projectid int,
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Installation SET name = @name, anum = dbo.fn_GetOrderStr(@name) WHERE id = @insid
END
GO

-- Deletes an installation with its locations and the descriptions of both.
CREATE PROCEDURE DeleteInstallation
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Description
    WHERE type = 'Location' AND ownerId IN (SELECT id FROM Location WHERE installation_id = @insid)
    DELETE FROM Location WHERE installation_id = @insid
    DELETE FROM Description WHERE type = 'Installation' AND ownerId = @insid
    DELETE FROM Installation WHERE id = @insid
END
GO

CREATE PROCEDURE AddLocation
    @name nvarchar(255),
    @insid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Location (name, anum, installation_id, IsEnclosure, project_id)
    VALUES (@name, dbo.fn_GetOrderStr(@name), @insid, 0, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateLocation
    @name nvarchar(255),
    @installationid int,
    @projectid int,
    @locid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Location SET name = @name, anum = dbo.fn_GetOrderStr(@name), installation_id = @installationid
    WHERE id = @locid
END
GO

CREATE PROCEDURE DeleteLocation
    @locid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Description WHERE type = 'Location' AND ownerId = @locid
    DELETE FROM Location WHERE id = @locid
END
GO

-- Installation rows: id, name (the CreateInstallation shape) and the enclosure columns.
CREATE PROCEDURE GetInstallation
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Installation
    WHERE project_id = @projectid
    ORDER BY anum, id
END
GO

CREATE PROCEDURE GetInstallation_P_id
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Installation
    WHERE id = @insid
END
GO

CREATE PROCEDURE GetInstallation_P_name
    @insname nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Installation
    WHERE name = @insname AND project_id = @projectid
    ORDER BY id
END
GO

-- Location rows: id, name, installationid (the CreateLocation shape; SaveEnclosures filters on
-- installationid) and the enclosure columns.
CREATE PROCEDURE GetLocation
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Location
    WHERE project_id = @projectid
    ORDER BY anum, id
END
GO

CREATE PROCEDURE GetLocation_P_id
    @locationid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Location
    WHERE id = @locationid
END
GO

CREATE PROCEDURE GetLocation_P_insid
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Location
    WHERE installation_id = @insid
    ORDER BY anum, id
END
GO

CREATE PROCEDURE GetLocation_P_name
    @locname nvarchar(255),
    @insid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, installation_id AS installationid, anum, IsEnclosure, EnclosureAlias, project_id
    FROM Location
    WHERE name = @locname AND installation_id = @insid AND project_id = @projectid
    ORDER BY id
END
GO

-- Location by installation name and location name.
CREATE PROCEDURE GetLocationByName
    @ins nvarchar(255),
    @loc nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Location.id, Location.name, Location.installation_id AS installationid, Location.anum,
        Location.IsEnclosure, Location.EnclosureAlias, Location.project_id
    FROM Location INNER JOIN Installation ON Installation.id = Location.installation_id
    WHERE Installation.name = @ins AND Location.name = @loc AND Location.project_id = @projectid
    ORDER BY Location.id
END
GO

-- Installation and location of the device a connection point belongs to (the page's when the
-- symbol has no device): installationid, locationid, installation, location.
CREATE PROCEDURE GetInsLocBySymbolCP
    @symbolcpid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT COALESCE(ParentDevice.installation_id, Page.installation_id) AS installationid,
        COALESCE(ParentDevice.location_id, Page.location_id) AS locationid,
        Installation.name AS installation, Location.name AS location
    FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
        INNER JOIN Page ON Page.id = Symbol.page_id
        LEFT OUTER JOIN Device ON Device.id = Symbol.device_id
        LEFT OUTER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        LEFT OUTER JOIN Installation ON Installation.id = COALESCE(ParentDevice.installation_id, Page.installation_id)
        LEFT OUTER JOIN Location ON Location.id = COALESCE(ParentDevice.location_id, Page.location_id)
    WHERE SymbolCP.id = @symbolcpid
END
GO

-- Installation and location at a point of a page: the fields (boxes) containing the point,
-- smallest first, then the page's own installation and location.
CREATE PROCEDURE GetInsLocByXY
    @x float,
    @y float,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Field.installation_id AS installationid, Field.location_id AS locationid,
        Installation.name AS installation, Location.name AS location, Field.id AS fieldid,
        (Field.x2 - Field.x1) * (Field.x2 - Field.x1) + (Field.y2 - Field.y1) * (Field.y2 - Field.y1) AS boxsize
    FROM Field LEFT OUTER JOIN Installation ON Installation.id = Field.installation_id
        LEFT OUTER JOIN Location ON Location.id = Field.location_id
    WHERE Field.page_id = @pageid AND Field.project_id > 0
      AND (Field.installation_id IS NOT NULL OR Field.location_id IS NOT NULL)
      AND ((@x >= Field.x1 AND @x <= Field.x2) OR (@x >= Field.x2 AND @x <= Field.x1))
      AND ((@y >= Field.y1 AND @y <= Field.y2) OR (@y >= Field.y2 AND @y <= Field.y1))
    UNION ALL
    SELECT Page.installation_id, Page.location_id, Installation.name, Location.name, NULL, 1.0E300
    FROM Page LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
    WHERE Page.id = @pageid
    ORDER BY boxsize
END
GO

-- Fields (boxes) of a location on a page that contain the point.
CREATE PROCEDURE GetBoxFromPoint
    @pageid int,
    @locid int,
    @dx float,
    @dy float
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, x1, y1, x2, y2, parent_field_id AS parentfieldid, page_id AS pageid,
        installation_id AS installationid, location_id AS locationid, handle, texthandle, project_id
    FROM Field
    WHERE page_id = @pageid AND location_id = @locid AND project_id > 0
      AND ((@dx >= x1 AND @dx <= x2) OR (@dx >= x2 AND @dx <= x1))
      AND ((@dy >= y1 AND @dy <= y2) OR (@dy >= y2 AND @dy <= y1))
    ORDER BY (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1), id
END
GO

-- Fields (boxes) of a page that contain the point, smallest first.
CREATE PROCEDURE GetBoxFromPoint1
    @pageid int,
    @dx float,
    @dy float
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, x1, y1, x2, y2, parent_field_id AS parentfieldid, page_id AS pageid,
        installation_id AS installationid, location_id AS locationid, handle, texthandle, project_id
    FROM Field
    WHERE page_id = @pageid AND project_id > 0
      AND ((@dx >= x1 AND @dx <= x2) OR (@dx >= x2 AND @dx <= x1))
      AND ((@dy >= y1 AND @dy <= y2) OR (@dy >= y2 AND @dy <= y1))
    ORDER BY (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1), id
END
GO

/* ---- Symbols ---------------------------------------------------------------------------- */

-- SaveSymbolTable sends no @corename.
CREATE PROCEDURE AddSymbol
    @name nvarchar(255),
    @x float,
    @y float,
    @pageid int,
    @deviceid int,
    @fieldid int,
    @pagecolumn nvarchar(50),
    @zone nvarchar(50),
    @lineno nvarchar(50),
    @drawingmode nvarchar(50),
    @subtype nvarchar(50),
    @corename nvarchar(50) = NULL,
    @type nvarchar(50),
    @handle nvarchar(50),
    @terminalno nvarchar(255),
    @scalex float,
    @scaley float,
    @mirror int,
    @angle float,
    @blkinfoid int,
    @saveflag int,
    @balloongroup nvarchar(255),
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Symbol (name, x, y, page_id, device_id, field_id, pagecolumn, zone, line_no, drawingmode, subtype,
        corename, type, handle, terminalno, tmlno_anum, scalex, scaley, mirror, angle, blkinfo_id, saveflag,
        balloongroup, project_id)
    VALUES (@name, @x, @y, @pageid, @deviceid, @fieldid, @pagecolumn, @zone, @lineno, @drawingmode, @subtype,
        @corename, @type, @handle, @terminalno, dbo.fn_GetOrderStr(@terminalno), @scalex, @scaley, @mirror, @angle,
        @blkinfoid, @saveflag, @balloongroup, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- SaveSymbolTable sends no @corename: a NULL keeps the stored one.
CREATE PROCEDURE UpdateSymbol
    @name nvarchar(255),
    @x float,
    @y float,
    @pageid int,
    @deviceid int,
    @fieldid int,
    @pagecolumn nvarchar(50),
    @zone nvarchar(50),
    @lineno nvarchar(50),
    @drawingmode nvarchar(50),
    @subtype nvarchar(50),
    @corename nvarchar(50) = NULL,
    @type nvarchar(50),
    @handle nvarchar(50),
    @terminalno nvarchar(255),
    @scalex float,
    @scaley float,
    @mirror int,
    @angle float,
    @blkinfoid int,
    @saveflag int,
    @balloongroup nvarchar(255),
    @symbolid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Symbol SET name = @name, x = @x, y = @y, page_id = @pageid, device_id = @deviceid, field_id = @fieldid,
        pagecolumn = @pagecolumn, zone = @zone, line_no = @lineno, drawingmode = @drawingmode, subtype = @subtype,
        corename = COALESCE(@corename, corename), type = @type, handle = @handle, terminalno = @terminalno,
        tmlno_anum = dbo.fn_GetOrderStr(@terminalno), scalex = @scalex, scaley = @scaley, mirror = @mirror,
        angle = @angle, blkinfo_id = @blkinfoid, saveflag = @saveflag, balloongroup = @balloongroup
    WHERE id = @symbolid
END
GO

-- Deletes a symbol with its connection points, attributes and part numbers.
CREATE PROCEDURE DeleteSymbol
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SingalPointCPs WHERE cp_id IN (SELECT id FROM SymbolCP WHERE symbol_id = @symbolid)
    DELETE FROM SymbolCP WHERE symbol_id = @symbolid
    DELETE FROM SymbolAttribute WHERE symbol_id = @symbolid
    DELETE FROM SymbolPartNo WHERE symbol_id = @symbolid
    DELETE FROM Symbol WHERE id = @symbolid
END
GO

-- Clears what hangs on a symbol of a symbol template: its connection points, attributes, part
-- numbers and the cross references to it.
CREATE PROCEDURE ClearSymbolRelated
    @symbolid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC ClearUnSymbolRelated @symbolid, @projectid
    DELETE FROM CrossRefSymbol WHERE refsymbol_id = @symbolid AND (project_id = @projectid OR project_id = -@projectid)
END
GO

-- As ClearSymbolRelated, but the cross references (the contacts shown on the other side) stay.
CREATE PROCEDURE ClearUnSymbolRelated
    @symbolid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SingalPointCPs WHERE cp_id IN (SELECT id FROM SymbolCP WHERE symbol_id = @symbolid)
    DELETE FROM SymbolCP WHERE symbol_id = @symbolid AND (project_id = @projectid OR project_id = -@projectid)
    DELETE FROM SymbolAttribute WHERE symbol_id = @symbolid AND (project_id = @projectid OR project_id = -@projectid)
    DELETE FROM SymbolPartNo WHERE symbol_id = @symbolid AND (project_id = @projectid OR project_id = -@projectid)
END
GO

-- Symbol rows in the shape of V_Symbol; readers by a key other than the id leave out rows
-- deleted temporarily.
CREATE PROCEDURE GetSymbol
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolByType
    @type nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE type = @type AND project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_id
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE id = @symbolid
END
GO

CREATE PROCEDURE GetSymbol_P_handle
    @handle nvarchar(50),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE handle = @handle AND pageid = @pageid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE pageid = @pageid AND project_id > 0 ORDER BY id
END
GO

-- The flags of every symbol row of a page, those deleted temporarily included.
CREATE PROCEDURE GetSymbolInfo_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, handle, type, saveflag, [mod], project_id FROM Symbol WHERE page_id = @pageid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_fieldid
    @fieldid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE fieldid = @fieldid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_deviceid
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE deviceid = @deviceid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_parentdeviceid
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE deviceid IN (SELECT id FROM Device WHERE parent_device_id = @parentdeviceid) AND project_id > 0
    ORDER BY id
END
GO

-- The symbols of a parent device that are deleted temporarily.
CREATE PROCEDURE GetSymbol_P_parentdeviceid1
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE deviceid IN (SELECT id FROM Device WHERE parent_device_id = @parentdeviceid) AND project_id < 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_parentdeviceid2
    @parentdeviceid int,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE deviceid IN (SELECT id FROM Device WHERE parent_device_id = @parentdeviceid) AND pageid = @pageid
      AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_column
    @pagecolumn nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE pagecolumn = @pagecolumn AND project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_lineno
    @lineno nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE line_no = @lineno AND project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbol_P_column_lineno
    @pagecolumn nvarchar(50),
    @lineno nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol WHERE pagecolumn = @pagecolumn AND line_no = @lineno AND project_id = @projectid ORDER BY id
END
GO

-- The symbol of a device on a page, by installation, location, device tag, sub id (Device.name)
-- and role (subtype); an empty or NULL name matches a missing one.
CREATE PROCEDURE GetSymbol_P_devicename
    @ins nvarchar(255),
    @loc nvarchar(255),
    @dev nvarchar(255),
    @subid nvarchar(255),
    @role nvarchar(50),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC GetSymbol_P_devicename2 @ins, @loc, @dev, @subid, @role, NULL, @pageid
END
GO

-- As GetSymbol_P_devicename, with the core name; NULL for @corename takes any.
CREATE PROCEDURE GetSymbol_P_devicename2
    @ins nvarchar(255),
    @loc nvarchar(255),
    @dev nvarchar(255),
    @subid nvarchar(255),
    @role nvarchar(50),
    @corename nvarchar(50),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_Symbol.* FROM V_Symbol INNER JOIN Device ON Device.id = V_Symbol.deviceid
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE V_Symbol.pageid = @pageid AND V_Symbol.project_id > 0 AND ParentDevice.name = @dev
      AND COALESCE(Installation.name, N'') = COALESCE(@ins, N'')
      AND COALESCE(Location.name, N'') = COALESCE(@loc, N'')
      AND COALESCE(Device.name, N'') = COALESCE(@subid, N'')
      AND COALESCE(V_Symbol.subtype, N'') = COALESCE(@role, N'')
      AND (@corename IS NULL OR V_Symbol.corename = @corename)
    ORDER BY V_Symbol.id
END
GO

-- The symbols with a connection point at an end of the logical line.
CREATE PROCEDURE GetSymbolFromLine
    @lineid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE project_id = @projectid
      AND id IN (SELECT SymbolCP.symbol_id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
                     INNER JOIN LogicalLine ON LogicalLine.page_id = Symbol.page_id
                 WHERE LogicalLine.id = @lineid
                   AND ((SymbolCP.x = LogicalLine.x1 AND SymbolCP.y = LogicalLine.y1)
                     OR (SymbolCP.x = LogicalLine.x2 AND SymbolCP.y = LogicalLine.y2)))
    ORDER BY id
END
GO

-- The symbols whose insertion point or one of whose connection points lies in the box;
-- @pageid 0 searches every page.
CREATE PROCEDURE GetSymbolInnerBox
    @x1 float,
    @y1 float,
    @x2 float,
    @y2 float,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE (@pageid = 0 OR pageid = @pageid) AND project_id > 0
      AND ((((x >= @x1 AND x <= @x2) OR (x >= @x2 AND x <= @x1)) AND ((y >= @y1 AND y <= @y2) OR (y >= @y2 AND y <= @y1)))
        OR id IN (SELECT symbol_id FROM SymbolCP
                  WHERE ((x >= @x1 AND x <= @x2) OR (x >= @x2 AND x <= @x1))
                    AND ((y >= @y1 AND y <= @y2) OR (y >= @y2 AND y <= @y1))))
    ORDER BY id
END
GO

-- The symbols of a type on a page with a connection point on the (straight) line.
CREATE PROCEDURE GetSymbolOnLine
    @x1 float,
    @y1 float,
    @x2 float,
    @y2 float,
    @pageid int,
    @symtype nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE pageid = @pageid AND type = @symtype AND project_id > 0
      AND id IN (SELECT symbol_id FROM SymbolCP
                 WHERE ((x >= @x1 AND x <= @x2) OR (x >= @x2 AND x <= @x1))
                   AND ((y >= @y1 AND y <= @y2) OR (y >= @y2 AND y <= @y1))
                   AND ABS((@x2 - @x1) * (y - @y1) - (@y2 - @y1) * (x - @x1)) < 0.000001)
    ORDER BY id
END
GO

-- Wire-link (@type 0), cable (1) or both kinds (2) of symbols of a page.
CREATE PROCEDURE GetWiringCableSymbol
    @type int,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE pageid = @pageid AND project_id > 0
      AND ((type = 'wirelink' AND @type IN (0, 2)) OR (type = 'cable' AND @type IN (1, 2)))
    ORDER BY id
END
GO

-- The symbols of a page that cross references refer to.
CREATE PROCEDURE GetRefSymbolFromPage
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Symbol
    WHERE pageid = @pageid AND project_id > 0
      AND id IN (SELECT refsymbol_id FROM CrossRefSymbol WHERE refsymbol_id IS NOT NULL AND project_id > 0)
    ORDER BY id
END
GO

-- The symbol and connection point named @cptext of the device tagged @devtag in a location.
CREATE PROCEDURE GetSymbolForWireLinkXRef
    @locid int,
    @devtag nvarchar(255),
    @cptext nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_Symbol.*, SymbolCP.id AS symbolcpid, SymbolCP.name AS cpname
    FROM V_Symbol INNER JOIN SymbolCP ON SymbolCP.symbol_id = V_Symbol.id
        INNER JOIN Device ON Device.id = V_Symbol.deviceid
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    WHERE ParentDevice.location_id = @locid AND ParentDevice.name = @devtag AND SymbolCP.name = @cptext
      AND V_Symbol.project_id > 0
    ORDER BY V_Symbol.id
END
GO

-- The attributes named @attname of the symbols of a device (by tag, installation and location
-- names) on a page; @pageid 0 takes every page.
CREATE PROCEDURE GetSymAttInfoByDeviceID
    @ins nvarchar(255),
    @loc nvarchar(255),
    @deviceid nvarchar(255),
    @attname nvarchar(255),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_SymbolAttribute.*, Symbol.handle, Symbol.page_id AS pageid
    FROM V_SymbolAttribute INNER JOIN Symbol ON Symbol.id = V_SymbolAttribute.symbolid
        INNER JOIN Device ON Device.id = Symbol.device_id
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.name = @deviceid AND V_SymbolAttribute.name = @attname AND V_SymbolAttribute.project_id > 0
      AND COALESCE(Installation.name, N'') = COALESCE(@ins, N'')
      AND COALESCE(Location.name, N'') = COALESCE(@loc, N'')
      AND (@pageid = 0 OR Symbol.page_id = @pageid)
    ORDER BY V_SymbolAttribute.id
END
GO

/* ---- Symbol attributes ------------------------------------------------------------------ */

CREATE PROCEDURE AddSymbolAttribute
    @name nvarchar(255),
    @symbolid int,
    @type nvarchar(50),
    @value nvarchar(max),
    @lanno nvarchar(50),
    @subtype nvarchar(50),
    @visible tinyint,
    @saveflag int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SymbolAttribute (name, symbol_id, type, value, lanno, subType, visible, saveflag, project_id)
    VALUES (@name, @symbolid, @type, @value, @lanno, @subtype, COALESCE(@visible, 1), @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateSymbolAttribute
    @name nvarchar(255),
    @symbolid int,
    @type nvarchar(50),
    @value nvarchar(max),
    @lanno nvarchar(50),
    @subtype nvarchar(50),
    @visible tinyint,
    @saveflag int,
    @projectid int,
    @attributeid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolAttribute SET name = @name, symbol_id = @symbolid, type = @type, value = @value, lanno = @lanno,
        subType = @subtype, visible = COALESCE(@visible, visible), saveflag = @saveflag
    WHERE id = @attributeid
END
GO

CREATE PROCEDURE DeleteSymbolAttribute
    @symbolattributeid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SymbolAttribute WHERE id = @symbolattributeid
END
GO

CREATE PROCEDURE GetSymbolAttribute
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolAttribute WHERE project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolAttribute_P_id
    @attrid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolAttribute WHERE id = @attrid
END
GO

CREATE PROCEDURE GetSymbolAttribute_P_symbolid
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolAttribute WHERE symbolid = @symbolid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolAttribute_P_name
    @symbolid int,
    @name nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolAttribute WHERE symbolid = @symbolid AND name = @name AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolAttribute_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolAttribute
    WHERE symbolid IN (SELECT id FROM Symbol WHERE page_id = @pageid) AND project_id > 0
    ORDER BY id
END
GO

/* ---- Connection points ------------------------------------------------------------------ */

-- SaveSymbolCPTable sends no @xmldata.
CREATE PROCEDURE AddSymbolCP
    @name nvarchar(255),
    @x float,
    @y float,
    @type nvarchar(50),
    @symbolid int,
    @entHandle nvarchar(50),
    @config nvarchar(50),
    @saveflag int,
    @xmldata nvarchar(max) = NULL,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SymbolCP (name, x, y, type, symbol_id, entHandle, config, saveflag, xmldata, project_id)
    VALUES (@name, @x, @y, @type, @symbolid, @entHandle, @config, @saveflag, @xmldata, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- SaveSymbolCPTable sends no @xmldata: a NULL keeps the stored one.
CREATE PROCEDURE UpdateSymbolCP
    @name nvarchar(255),
    @x float,
    @y float,
    @type nvarchar(50),
    @symbolid int,
    @entHandle nvarchar(50),
    @config nvarchar(50),
    @saveflag int,
    @xmldata nvarchar(max) = NULL,
    @projectid int,
    @symbolcpid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolCP SET name = @name, x = @x, y = @y, type = @type, symbol_id = @symbolid, entHandle = @entHandle,
        config = @config, saveflag = @saveflag, xmldata = COALESCE(@xmldata, xmldata)
    WHERE id = @symbolcpid
END
GO

CREATE PROCEDURE DeleteSymbolCP
    @symbolcpid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SingalPointCPs WHERE cp_id = @symbolcpid
    DELETE FROM SymbolCP WHERE id = @symbolcpid
END
GO

CREATE PROCEDURE GetSymbolCP
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolCP WHERE project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolCP_P_symbolid
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolCP WHERE symbolid = @symbolid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolCP_P_deviceid
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolCP
    WHERE symbolid IN (SELECT id FROM Symbol WHERE device_id = @deviceid) AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolCP_P_parentdeviceid
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolCP
    WHERE symbolid IN (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                       WHERE Device.parent_device_id = @parentdeviceid)
      AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetSymbolCP_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolCP
    WHERE symbolid IN (SELECT id FROM Symbol WHERE page_id = @pageid) AND project_id > 0
    ORDER BY id
END
GO

-- The connection points of a page at a point.
CREATE PROCEDURE GetSymbolCP_P_xy
    @dx float,
    @dy float,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_SymbolCP
    WHERE symbolid IN (SELECT id FROM Symbol WHERE page_id = @pageid) AND project_id > 0
      AND ABS(x - @dx) < 0.000001 AND ABS(y - @dy) < 0.000001
    ORDER BY id
END
GO

-- As GetSymbolCP_P_xy, with the type and role of each point's symbol.
CREATE PROCEDURE GetSymbolCP_P_xy1
    @dx float,
    @dy float,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_SymbolCP.*, Symbol.type AS symboltype, Symbol.subtype AS symbolsubtype
    FROM V_SymbolCP INNER JOIN Symbol ON Symbol.id = V_SymbolCP.symbolid
    WHERE Symbol.page_id = @pageid AND V_SymbolCP.project_id > 0
      AND ABS(V_SymbolCP.x - @dx) < 0.000001 AND ABS(V_SymbolCP.y - @dy) < 0.000001
    ORDER BY V_SymbolCP.id
END
GO

-- The connection points of a page with the type of their symbol, ordered by that type.
CREATE PROCEDURE GetSymbolCPFromPageByType
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_SymbolCP.*, Symbol.type AS symboltype
    FROM V_SymbolCP INNER JOIN Symbol ON Symbol.id = V_SymbolCP.symbolid
    WHERE Symbol.page_id = @pageid AND V_SymbolCP.project_id > 0
    ORDER BY Symbol.type, V_SymbolCP.id
END
GO

-- The id of the connection point, of a symbol of type @type, that the logical line joins: one
-- of the points of its branch (@isbranch = 1), or one lying at an end of the line.
CREATE PROCEDURE GetSymbolCPFromLine
    @lineid int,
    @type nvarchar(50),
    @isbranch int
AS
BEGIN
    SET NOCOUNT ON
    SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
        INNER JOIN LogicalLine ON LogicalLine.page_id = Symbol.page_id
        LEFT OUTER JOIN Branch ON Branch.id = LogicalLine.branch_id
    WHERE LogicalLine.id = @lineid AND Symbol.type = @type AND SymbolCP.project_id > 0
      AND ((@isbranch = 1 AND SymbolCP.id IN (Branch.cp1_id, Branch.cp2_id))
        OR (@isbranch <> 1 AND ((SymbolCP.x = LogicalLine.x1 AND SymbolCP.y = LogicalLine.y1)
                             OR (SymbolCP.x = LogicalLine.x2 AND SymbolCP.y = LogicalLine.y2))))
    ORDER BY SymbolCP.id
END
GO

/* ---- Blocks ----------------------------------------------------------------------------- */

CREATE PROCEDURE AddBlkInfo
    @blkname nvarchar(255),
    @blkdesc nvarchar(255),
    @type nvarchar(50),
    @blksymxml xml,
    @datemodify nvarchar(50),
    @drawingfileid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO BlkInfo (blkname, anum, blkdesc, type, blkSymXML, date_modify, drawingfile_id, project_id)
    VALUES (@blkname, dbo.fn_GetOrderStr(@blkname), @blkdesc, @type, @blksymxml, @datemodify, @drawingfileid, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateBlkInfo
    @blkname nvarchar(255),
    @blkdesc nvarchar(255),
    @type nvarchar(50),
    @blksymxml xml,
    @datemodify nvarchar(50),
    @drawingfileid int,
    @projectid int,
    @blkinfoid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE BlkInfo SET blkname = @blkname, anum = dbo.fn_GetOrderStr(@blkname), blkdesc = @blkdesc, type = @type,
        blkSymXML = @blksymxml, date_modify = @datemodify, drawingfile_id = @drawingfileid
    WHERE id = @blkinfoid
END
GO

CREATE PROCEDURE DeleteBlkInfo
    @blkinfoid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM BlkInfo WHERE id = @blkinfoid
END
GO

CREATE PROCEDURE GetBlkInfo_P_name
    @name nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, blkname, blkdesc, type, blkSymXML AS blksymxml, date_modify AS datemodify,
        drawingfile_id AS drawingfileid, potentialgroup, project_id
    FROM BlkInfo
    WHERE blkname = @name AND project_id = @projectid
    ORDER BY id
END
GO

/* ---- Fields ----------------------------------------------------------------------------- */

CREATE PROCEDURE AddField
    @name nvarchar(255),
    @x1 float,
    @y1 float,
    @x2 float,
    @y2 float,
    @parentid int,
    @pageid int,
    @installationid int,
    @locationid int,
    @handle nvarchar(50),
    @texthandle nvarchar(50),
    @saveflag int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Field (name, x1, y1, x2, y2, parent_field_id, page_id, installation_id, location_id, handle, texthandle,
        saveflag, project_id)
    VALUES (@name, @x1, @y1, @x2, @y2, @parentid, @pageid, @installationid, @locationid, @handle, @texthandle,
        @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateField
    @name nvarchar(255),
    @x1 float,
    @y1 float,
    @x2 float,
    @y2 float,
    @parentid int,
    @pageid int,
    @installationid int,
    @locationid int,
    @handle nvarchar(50),
    @texthandle nvarchar(50),
    @saveflag int,
    @projectid int,
    @fieldid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Field SET name = @name, x1 = @x1, y1 = @y1, x2 = @x2, y2 = @y2, parent_field_id = @parentid,
        page_id = @pageid, installation_id = @installationid, location_id = @locationid, handle = @handle,
        texthandle = @texthandle, saveflag = @saveflag
    WHERE id = @fieldid
END
GO

CREATE PROCEDURE DeleteField
    @fieldid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Field WHERE id = @fieldid
END
GO

CREATE PROCEDURE GetField
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetField_P_id
    @fieldid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE id = @fieldid
END
GO

CREATE PROCEDURE GetField_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE pageid = @pageid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetField_P_ins
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE installationid = @insid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetField_P_loc
    @locid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE locationid = @locid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetField_P_handle
    @handle nvarchar(50),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE handle = @handle AND pageid = @pageid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetField_P_texthandle
    @handle nvarchar(50),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_Field WHERE texthandle = @handle AND pageid = @pageid AND project_id > 0 ORDER BY id
END
GO

/* ---- Cross references ------------------------------------------------------------------- */

CREATE PROCEDURE AddCrossRefSymbol
    @name nvarchar(255),
    @isabs int,
    @x float,
    @y float,
    @type nvarchar(50),
    @subtype nvarchar(50),
    @paras nvarchar(255),
    @refsymbid int,
    @tosymbid int,
    @deviceid int,
    @pageid int,
    @attname nvarchar(255),
    @attvalue nvarchar(255),
    @saveflag int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO CrossRefSymbol (name, isabs, x, y, type, subtype, paras, refsymbol_id, tosymbol_id, device_id, page_id,
        attname, attvalue, saveflag, project_id)
    VALUES (@name, @isabs, @x, @y, @type, @subtype, @paras, @refsymbid, @tosymbid, @deviceid, @pageid,
        @attname, @attvalue, @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateCrossRefSymbol
    @name nvarchar(255),
    @isabs int,
    @x float,
    @y float,
    @type nvarchar(50),
    @subtype nvarchar(50),
    @paras nvarchar(255),
    @refsymbid int,
    @tosymbid int,
    @deviceid int,
    @pageid int,
    @attname nvarchar(255),
    @attvalue nvarchar(255),
    @saveflag int,
    @refsymbolid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE CrossRefSymbol SET name = @name, isabs = @isabs, x = @x, y = @y, type = @type, subtype = @subtype,
        paras = @paras, refsymbol_id = @refsymbid, tosymbol_id = @tosymbid, device_id = @deviceid, page_id = @pageid,
        attname = @attname, attvalue = @attvalue, saveflag = @saveflag
    WHERE id = @refsymbolid
END
GO

CREATE PROCEDURE DeleteCrossRefSymbol
    @refsymbolid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM CrossRefSymbol WHERE id = @refsymbolid
END
GO

CREATE PROCEDURE GetCrossRefSymbol
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_CrossRefSymbol WHERE project_id = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetCrossRefSymbol_P_id
    @crossrefsymbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_CrossRefSymbol WHERE id = @crossrefsymbolid
END
GO

CREATE PROCEDURE GetCrossRefSymbol_P_name
    @symname nvarchar(255),
    @subtype nvarchar(50),
    @refsymbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_CrossRefSymbol
    WHERE name = @symname AND subtype = @subtype AND refsymbol_id = @refsymbolid AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetCrossRefSymbol_P_deviceid
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_CrossRefSymbol WHERE deviceid = @deviceid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetCrossRefSymbol_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_CrossRefSymbol WHERE pageid = @pageid AND project_id > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetCrossRefSymbol_P_subtype
    @pageid int,
    @subtype nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_CrossRefSymbol WHERE pageid = @pageid AND subtype = @subtype AND project_id > 0 ORDER BY id
END
GO

-- Deletes the installations and locations of the project that nothing refers to, with their
-- descriptions.
CREATE PROCEDURE ClearUnusedInsLoc
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Description
    WHERE type = 'Location' AND ownerId IN (
        SELECT id FROM Location
        WHERE project_id = @projectid
          AND id NOT IN (SELECT location_id FROM Page WHERE location_id IS NOT NULL)
          AND id NOT IN (SELECT location_id FROM ParentDevice WHERE location_id IS NOT NULL)
          AND id NOT IN (SELECT location_id FROM Field WHERE location_id IS NOT NULL)
          AND id NOT IN (SELECT location_id FROM WireNoText WHERE location_id IS NOT NULL)
          AND id NOT IN (SELECT location_id FROM PartNumberData))
    DELETE FROM Location
    WHERE project_id = @projectid
      AND id NOT IN (SELECT location_id FROM Page WHERE location_id IS NOT NULL)
      AND id NOT IN (SELECT location_id FROM ParentDevice WHERE location_id IS NOT NULL)
      AND id NOT IN (SELECT location_id FROM Field WHERE location_id IS NOT NULL)
      AND id NOT IN (SELECT location_id FROM WireNoText WHERE location_id IS NOT NULL)
      AND id NOT IN (SELECT location_id FROM PartNumberData)
    DELETE FROM Description
    WHERE type = 'Installation' AND ownerId IN (
        SELECT id FROM Installation
        WHERE project_id = @projectid
          AND id NOT IN (SELECT installation_id FROM Location WHERE installation_id IS NOT NULL)
          AND id NOT IN (SELECT installation_id FROM Page WHERE installation_id IS NOT NULL)
          AND id NOT IN (SELECT installation_id FROM ParentDevice WHERE installation_id IS NOT NULL)
          AND id NOT IN (SELECT installation_id FROM Field WHERE installation_id IS NOT NULL)
          AND id NOT IN (SELECT installation_id FROM WireNoText WHERE installation_id IS NOT NULL)
          AND id NOT IN (SELECT installation_id FROM PartNumberData))
    DELETE FROM Installation
    WHERE project_id = @projectid
      AND id NOT IN (SELECT installation_id FROM Location WHERE installation_id IS NOT NULL)
      AND id NOT IN (SELECT installation_id FROM Page WHERE installation_id IS NOT NULL)
      AND id NOT IN (SELECT installation_id FROM ParentDevice WHERE installation_id IS NOT NULL)
      AND id NOT IN (SELECT installation_id FROM Field WHERE installation_id IS NOT NULL)
      AND id NOT IN (SELECT installation_id FROM WireNoText WHERE installation_id IS NOT NULL)
      AND id NOT IN (SELECT installation_id FROM PartNumberData)
END
GO

-- Deletes the given location, installation and drawing set when nothing refers to them any
-- more; returns the number of rows deleted (0: nothing deleted).
CREATE PROCEDURE DeleteUnusedInsLoc
    @insid int,
    @locid int,
    @dsid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @count int
    SET @count = 0
    IF EXISTS (SELECT id FROM Location WHERE id = @locid)
       AND NOT EXISTS (SELECT id FROM Page WHERE location_id = @locid)
       AND NOT EXISTS (SELECT id FROM ParentDevice WHERE location_id = @locid)
       AND NOT EXISTS (SELECT id FROM Field WHERE location_id = @locid)
       AND NOT EXISTS (SELECT id FROM WireNoText WHERE location_id = @locid)
       AND NOT EXISTS (SELECT id FROM PartNumberData WHERE location_id = @locid)
    BEGIN
        DELETE FROM Description WHERE type = 'Location' AND ownerId = @locid
        DELETE FROM Location WHERE id = @locid
        SET @count = @count + 1
    END
    IF EXISTS (SELECT id FROM Installation WHERE id = @insid)
       AND NOT EXISTS (SELECT id FROM Location WHERE installation_id = @insid)
       AND NOT EXISTS (SELECT id FROM Page WHERE installation_id = @insid)
       AND NOT EXISTS (SELECT id FROM ParentDevice WHERE installation_id = @insid)
       AND NOT EXISTS (SELECT id FROM Field WHERE installation_id = @insid)
       AND NOT EXISTS (SELECT id FROM WireNoText WHERE installation_id = @insid)
       AND NOT EXISTS (SELECT id FROM PartNumberData WHERE installation_id = @insid)
    BEGIN
        DELETE FROM Description WHERE type = 'Installation' AND ownerId = @insid
        DELETE FROM Installation WHERE id = @insid
        SET @count = @count + 1
    END
    IF EXISTS (SELECT id FROM DrawingSet WHERE id = @dsid)
       AND NOT EXISTS (SELECT id FROM Page WHERE document_id = @dsid)
    BEGIN
        DELETE FROM Description WHERE type = 'DrawingSet' AND ownerId = @dsid
        DELETE FROM DrawingSet WHERE id = @dsid
        SET @count = @count + 1
    END
    RETURN @count
END
GO

/* ---- Descriptions ---------------------------------------------------------------------- */

CREATE PROCEDURE AddDescription
    @name nvarchar(255),
    @description nvarchar(max),
    @lanno nvarchar(50),
    @type nvarchar(255),
    @ownerId int,
    @serialno int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Description (name, description, lanno, type, ownerId, serialno, project_id)
    VALUES (@name, @description, @lanno, @type, @ownerId, @serialno, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateDescription
    @name nvarchar(255),
    @description nvarchar(max),
    @lanno nvarchar(50),
    @type nvarchar(255),
    @ownerId int,
    @serialno int,
    @projectid int,
    @descriptionid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Description SET name = @name, description = @description, lanno = @lanno, type = @type,
        ownerId = @ownerId, serialno = @serialno
    WHERE id = @descriptionid
END
GO

CREATE PROCEDURE DeleteDescription
    @descriptionid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Description WHERE id = @descriptionid
END
GO

-- Description rows in the CreateDescription shape (ownerid) plus project_id.
CREATE PROCEDURE GetDescription_P_id
    @descriptionid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, description, lanno, type, ownerId AS ownerid, serialno, project_id
    FROM Description
    WHERE id = @descriptionid
END
GO

CREATE PROCEDURE GetDescription_P_object
    @type nvarchar(255),
    @ownerid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, description, lanno, type, ownerId AS ownerid, serialno, project_id
    FROM Description
    WHERE type = @type AND ownerId = @ownerid
    ORDER BY serialno, id
END
GO

CREATE PROCEDURE GetDescription_P_object1
    @name nvarchar(255),
    @type nvarchar(255),
    @ownerid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, description, lanno, type, ownerId AS ownerid, serialno, project_id
    FROM Description
    WHERE name = @name AND type = @type AND ownerId = @ownerid
    ORDER BY id
END
GO

-- The descriptions of the project itself (type 'Project').
CREATE PROCEDURE GetProjectDescription
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, description, lanno, type, ownerId AS ownerid, serialno, project_id
    FROM Description
    WHERE type = 'Project' AND project_id = @projectid
    ORDER BY serialno, id
END
GO

/* ---- Parent devices, devices, attributes, device families, cores -------------------------- */

CREATE PROCEDURE AddParentDevice
    @name nvarchar(255),
    @ismanual int,
    @insid int,
    @locid int,
    @saveflag int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO ParentDevice (name, anum, ismanual, installation_id, location_id, saveflag, project_id)
    VALUES (@name, dbo.fn_GetOrderStr(@name), @ismanual, @insid, @locid, @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateParentDevice
    @name nvarchar(255),
    @ismanual int,
    @insid int,
    @locid int,
    @saveflag int,
    @projectid int,
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE ParentDevice SET name = @name, anum = dbo.fn_GetOrderStr(@name), ismanual = @ismanual,
        installation_id = @insid, location_id = @locid, saveflag = @saveflag
    WHERE id = @parentdeviceid
END
GO

-- Deletes a device with its part numbers (and their accessory-kit parts), cores and spare rows.
CREATE PROCEDURE DeleteDevice
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Device_ACKPartNumber
    WHERE devicepartnumber_id IN (SELECT id FROM Device_PartNumber WHERE device_id = @deviceid)
    DELETE FROM Device_PartNumber WHERE device_id = @deviceid
    DELETE FROM Core WHERE device_id = @deviceid
    DELETE FROM Spare WHERE device_id = @deviceid
    DELETE FROM Device WHERE id = @deviceid
END
GO

-- Deletes a parent device with its devices (as DeleteDevice) and its attributes.
CREATE PROCEDURE DeleteParentDevice
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Device_ACKPartNumber
    WHERE devicepartnumber_id IN (SELECT Device_PartNumber.id FROM Device_PartNumber
                                  INNER JOIN Device ON Device.id = Device_PartNumber.device_id
                                  WHERE Device.parent_device_id = @parentdeviceid)
    DELETE FROM Device_PartNumber WHERE device_id IN (SELECT id FROM Device WHERE parent_device_id = @parentdeviceid)
    DELETE FROM Core WHERE device_id IN (SELECT id FROM Device WHERE parent_device_id = @parentdeviceid)
    DELETE FROM Spare WHERE device_id IN (SELECT id FROM Device WHERE parent_device_id = @parentdeviceid)
    DELETE FROM Device WHERE parent_device_id = @parentdeviceid
    DELETE FROM ParentDeviceAttribute WHERE parentdevice_id = @parentdeviceid
    DELETE FROM ParentDevice WHERE id = @parentdeviceid
END
GO

-- Parent devices of the project (their devices all without symbols, and not entered by hand)
-- go, as DeleteParentDevice does.
CREATE PROCEDURE ClearSpecifiedParentDevice
    @projectid int,
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT id FROM ParentDevice WHERE id = @parentdeviceid AND project_id = @projectid AND ismanual = 0)
       AND NOT EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                       WHERE Device.parent_device_id = @parentdeviceid)
        EXEC DeleteParentDevice @parentdeviceid
END
GO

CREATE PROCEDURE ClearUnusedParentDevice
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @id int
    SELECT @id = MIN(id) FROM ParentDevice WHERE project_id = @projectid
    WHILE @id IS NOT NULL
    BEGIN
        EXEC ClearSpecifiedParentDevice @projectid, @id
        SELECT @id = MIN(id) FROM ParentDevice WHERE project_id = @projectid AND id > @id
    END
END
GO

-- Parent device rows: id, name (the CreateParentDevice shape), anum, the names of installation
-- and location.
CREATE PROCEDURE GetParentDevice
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, ParentDevice.anum, ParentDevice.ismanual,
        ParentDevice.installation_id AS installationid, ParentDevice.location_id AS locationid, ParentDevice.userflag,
        Installation.name AS installation, Location.name AS location, ParentDevice.saveflag, ParentDevice.project_id
    FROM ParentDevice
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.project_id = @projectid
    ORDER BY ParentDevice.anum, ParentDevice.id
END
GO

CREATE PROCEDURE GetParentDevice_P_id
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, ParentDevice.anum, ParentDevice.ismanual,
        ParentDevice.installation_id AS installationid, ParentDevice.location_id AS locationid, ParentDevice.userflag,
        Installation.name AS installation, Location.name AS location, ParentDevice.saveflag, ParentDevice.project_id
    FROM ParentDevice
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.id = @parentdeviceid
END
GO

CREATE PROCEDURE GetParentDevice_P_insid
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, userflag, saveflag, project_id
    FROM ParentDevice
    WHERE installation_id = @insid AND project_id > 0
    ORDER BY anum, id
END
GO

CREATE PROCEDURE GetParentDevice_P_locid_insid
    @locid int,
    @insid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, userflag, saveflag, project_id
    FROM ParentDevice
    WHERE location_id = @locid AND installation_id = @insid AND project_id > 0
    ORDER BY anum, id
END
GO

CREATE PROCEDURE GetParentDevice_P_name
    @devicename nvarchar(255),
    @locationid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, userflag, saveflag, project_id
    FROM ParentDevice
    WHERE name = @devicename AND location_id = @locationid AND project_id > 0
    ORDER BY id
END
GO

-- The parent device named by installation, location and tag (an empty name matches none set).
CREATE PROCEDURE GetParentDevice_P_3name
    @insname nvarchar(255),
    @locname nvarchar(255),
    @devname nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, ParentDevice.anum, ParentDevice.ismanual,
        ParentDevice.installation_id AS installationid, ParentDevice.location_id AS locationid, ParentDevice.userflag,
        ParentDevice.saveflag, ParentDevice.project_id
    FROM ParentDevice
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.project_id = @projectid AND ParentDevice.name = @devname
      AND ISNULL(Installation.name, N'') = ISNULL(@insname, N'') AND ISNULL(Location.name, N'') = ISNULL(@locname, N'')
    ORDER BY ParentDevice.id
END
GO

-- The same among the temporarily deleted parent devices (project_id = -@projectid).
CREATE PROCEDURE GetParentDevice_P_3name1
    @insname nvarchar(255),
    @locname nvarchar(255),
    @devname nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @deleted int
    SET @deleted = -@projectid
    EXEC GetParentDevice_P_3name @insname, @locname, @devname, @deleted
END
GO

-- The parent devices of the project with this tag, in every installation and location.
CREATE PROCEDURE GetParentDeviceInName
    @DeviceName nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, ParentDevice.anum, ParentDevice.ismanual,
        ParentDevice.installation_id AS installationid, ParentDevice.location_id AS locationid, ParentDevice.userflag,
        Installation.name AS installation, Location.name AS location, ParentDevice.saveflag, ParentDevice.project_id
    FROM ParentDevice
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.project_id = @projectid AND ParentDevice.name = @DeviceName
    ORDER BY Installation.anum, Location.anum, ParentDevice.id
END
GO

-- Parent devices with installation and location names; the caller fills FunctionText and PartNo.
CREATE PROCEDURE GetParentDeviceInfo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, Installation.name AS installation, Location.name AS location, ParentDevice.name,
        ParentDevice.anum, ParentDevice.ismanual, CAST(NULL AS nvarchar(255)) AS FunctionText,
        CAST(NULL AS nvarchar(255)) AS PartNo
    FROM ParentDevice
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.project_id = @projectid
    ORDER BY Installation.anum, Location.anum, ParentDevice.anum, ParentDevice.id
END
GO

-- Parent devices of the project whose tag starts with @preStr, highest first; with @issymbol = 1
-- only those with a placed symbol.
CREATE PROCEDURE GetSortedPDevName
    @preStr nvarchar(255),
    @projectid int,
    @issymbol int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, project_id
    FROM ParentDevice
    WHERE project_id = @projectid AND name LIKE @preStr + N'%'
      AND (@issymbol = 0 OR EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                                    WHERE Device.parent_device_id = ParentDevice.id AND Symbol.project_id > 0))
    ORDER BY anum DESC
END
GO

CREATE PROCEDURE GetSortedPDevNameInLoc
    @preStr nvarchar(255),
    @locid int,
    @issymbol int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, project_id
    FROM ParentDevice
    WHERE location_id = @locid AND project_id > 0 AND name LIKE @preStr + N'%'
      AND (@issymbol = 0 OR EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                                    WHERE Device.parent_device_id = ParentDevice.id AND Symbol.project_id > 0))
    ORDER BY anum DESC
END
GO

CREATE PROCEDURE GetSortedPDevNameInIns
    @preStr nvarchar(255),
    @insid int,
    @issymbol int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, project_id
    FROM ParentDevice
    WHERE installation_id = @insid AND project_id > 0 AND name LIKE @preStr + N'%'
      AND (@issymbol = 0 OR EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                                    WHERE Device.parent_device_id = ParentDevice.id AND Symbol.project_id > 0))
    ORDER BY anum DESC
END
GO

CREATE PROCEDURE AddParentDeviceAttribute
    @name nvarchar(255),
    @parentdeviceid int,
    @value nvarchar(255),
    @lanno nvarchar(255),
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO ParentDeviceAttribute (name, parentdevice_id, value, lanno, project_id)
    VALUES (@name, @parentdeviceid, @value, @lanno, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateParentDeviceAttribute
    @name nvarchar(255),
    @parentdeviceid int,
    @value nvarchar(255),
    @lanno nvarchar(255),
    @projectid int,
    @parentdeviceattrid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE ParentDeviceAttribute SET name = @name, parentdevice_id = @parentdeviceid, value = @value, lanno = @lanno
    WHERE id = @parentdeviceattrid
END
GO

CREATE PROCEDURE DeleteParentDeviceAttribute
    @parentdeviceattrid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM ParentDeviceAttribute WHERE id = @parentdeviceattrid
END
GO

CREATE PROCEDURE GetParentDeviceAttribute_P_id
    @parentdeviceattrid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parentdevice_id AS parentdeviceid, value, lanno, project_id
    FROM ParentDeviceAttribute WHERE id = @parentdeviceattrid
END
GO

CREATE PROCEDURE GetParentDeviceAttribute_P_name
    @parentdeviceid int,
    @name nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parentdevice_id AS parentdeviceid, value, lanno, project_id
    FROM ParentDeviceAttribute WHERE parentdevice_id = @parentdeviceid AND name = @name
    ORDER BY id
END
GO

CREATE PROCEDURE GetParentDeviceAttribute_P_parentdeviceid
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parentdevice_id AS parentdeviceid, value, lanno, project_id
    FROM ParentDeviceAttribute WHERE parentdevice_id = @parentdeviceid
    ORDER BY id
END
GO

-- The attributes of a parent device; @isdev = 1: @devid is one of its devices.
CREATE PROCEDURE GetSyncParentDeviceAtt
    @devid int,
    @isdev int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parentdevice_id AS parentdeviceid, value, lanno, project_id
    FROM ParentDeviceAttribute
    WHERE parentdevice_id = CASE WHEN @isdev = 1 THEN (SELECT parent_device_id FROM Device WHERE id = @devid) ELSE @devid END
    ORDER BY id
END
GO

CREATE PROCEDURE AddDevice
    @name nvarchar(255),
    @parentdeviceid int,
    @devicefamily nvarchar(255),
    @type nvarchar(50),
    @devinfoid int,
    @saveflag int,
    @tag nvarchar(50),
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Device (name, parent_device_id, devicefamily, type, devinfo_id, tag, saveflag, project_id)
    VALUES (@name, @parentdeviceid, @devicefamily, @type, @devinfoid, @tag, @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- AddDevice, and the symbol @symbolid becomes the device's, with its terminal number and role.
CREATE PROCEDURE AddDevice_P_SymbolID
    @name nvarchar(255),
    @parentdeviceid int,
    @devicefamily nvarchar(255),
    @type nvarchar(50),
    @devinfoid int,
    @saveflag int,
    @tag nvarchar(50),
    @projectid int,
    @symbolid int,
    @terminalno nvarchar(255),
    @subtype nvarchar(50),
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    EXEC AddDevice @name, @parentdeviceid, @devicefamily, @type, @devinfoid, @saveflag, @tag, @projectid, @newid OUTPUT
    UPDATE Symbol SET device_id = @newid, terminalno = @terminalno, subtype = @subtype WHERE id = @symbolid
END
GO

CREATE PROCEDURE UpdateDevice
    @name nvarchar(255),
    @parentdeviceid int,
    @devicefamily nvarchar(255),
    @type nvarchar(50),
    @devinfoid int,
    @saveflag int,
    @tag nvarchar(50),
    @deviceid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Device SET name = @name, parent_device_id = @parentdeviceid, devicefamily = @devicefamily, type = @type,
        devinfo_id = @devinfoid, saveflag = @saveflag, tag = @tag
    WHERE id = @deviceid
END
GO

CREATE PROCEDURE UpdateUUIDDevice
    @deviceid int,
    @uuid nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Device SET uuid = @uuid WHERE id = @deviceid
END
GO

-- @checkuserflag 0 only checks, 1 deletes the device temporarily (project_id = -@projectid).
-- Returns 1 when the device has no placed symbol left (it can go), else 0.
CREATE PROCEDURE TempDeleteDevice
    @checkuserflag int,
    @deviceid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT id FROM Device WHERE id = @deviceid AND project_id = @projectid)
       OR EXISTS (SELECT id FROM Symbol WHERE device_id = @deviceid AND project_id = @projectid)
        RETURN 0
    IF @checkuserflag = 1
    BEGIN
        UPDATE Device_PartNumber SET project_id = -@projectid WHERE device_id = @deviceid AND project_id = @projectid
        UPDATE Device SET project_id = -@projectid WHERE id = @deviceid
    END
    RETURN 1
END
GO

-- Device rows: the CreateDevice shape, with projectid (in-memory lookups filter on it).
CREATE PROCEDURE GetDevice
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, serialno, tag,
        uuid, saveflag, project_id AS projectid
    FROM Device WHERE project_id = @projectid
    ORDER BY parent_device_id, id
END
GO

CREATE PROCEDURE GetDevice_P_id
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, serialno, tag,
        uuid, saveflag, project_id AS projectid
    FROM Device WHERE id = @deviceid
END
GO

CREATE PROCEDURE GetDevice_P_parentdevice
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, serialno, tag,
        uuid, saveflag, project_id AS projectid
    FROM Device WHERE parent_device_id = @parentdeviceid AND project_id > 0
    ORDER BY id
END
GO

CREATE PROCEDURE GetDeviceByName
    @parentdeviceid int,
    @name nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, serialno, tag,
        uuid, saveflag, project_id AS projectid
    FROM Device WHERE parent_device_id = @parentdeviceid AND name = @name AND project_id > 0
    ORDER BY id
END
GO

-- The device named by installation, location, tag and sub-id.
CREATE PROCEDURE GetDeviceByName1
    @ins nvarchar(255),
    @loc nvarchar(255),
    @devid nvarchar(255),
    @subid nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id, Device.name, Device.parent_device_id AS parentdeviceid, Device.devicefamily, Device.type,
        Device.devinfo_id AS devinfoid, Device.serialno, Device.tag, Device.uuid, Device.saveflag, Device.project_id AS projectid
    FROM Device
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE Device.project_id = @projectid AND ParentDevice.name = @devid AND ISNULL(Device.name, N'') = ISNULL(@subid, N'')
      AND ISNULL(Installation.name, N'') = ISNULL(@ins, N'') AND ISNULL(Location.name, N'') = ISNULL(@loc, N'')
    ORDER BY Device.id
END
GO

CREATE PROCEDURE GetDeviceByType
    @type nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, serialno, tag,
        uuid, saveflag, project_id AS projectid
    FROM Device WHERE type = @type AND project_id = @projectid
    ORDER BY id
END
GO

-- The devices of a parent device named by installation, location and tag, with the drawing
-- modes and the multiple flag for the caller to fill; @isterminal = 1: terminal devices only.
CREATE PROCEDURE GetDeviceInfo
    @ins nvarchar(255),
    @loc nvarchar(255),
    @devid nvarchar(255),
    @drawingmode nvarchar(255),
    @isterminal int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id AS deviceid, Device.name AS subid, Device.devicefamily, Device.type, Device.tag,
        Device.parent_device_id AS parentdeviceid, CAST(NULL AS nvarchar(255)) AS drawingmode, CAST(NULL AS nvarchar(10)) AS multiple
    FROM Device
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE Device.project_id = @projectid AND ParentDevice.name = @devid
      AND ISNULL(Installation.name, N'') = ISNULL(@ins, N'') AND ISNULL(Location.name, N'') = ISNULL(@loc, N'')
      AND (@isterminal = 0 OR Device.type = 'terminal')
    ORDER BY Device.id
END
GO

-- Devices with their parent device and placed symbols; @groupBySubID = 1: the first symbol of
-- each device only. GetDeviceWithoutSymbol gives the devices without symbols in the same columns.
CREATE PROCEDURE GetDeviceSymbol
    @projectid int,
    @groupBySubID int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id AS parentdeviceid, Installation.name AS installation, Location.name AS location,
        ParentDevice.name AS devicename, Device.id AS deviceid, Device.name AS subid, Device.devicefamily, Device.type,
        Symbol.id AS symbolid, Symbol.drawingmode, Symbol.subtype, Symbol.corename, Symbol.terminalno, Symbol.page_id AS pageid
    FROM Device
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    INNER JOIN Symbol ON Symbol.device_id = Device.id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE Device.project_id = @projectid AND Symbol.project_id = @projectid
      AND (@groupBySubID = 0 OR Symbol.id = (SELECT MIN(S.id) FROM Symbol S WHERE S.device_id = Device.id AND S.project_id = @projectid))
    ORDER BY ParentDevice.anum, Device.id, Symbol.id
END
GO

CREATE PROCEDURE GetDeviceSymbol2
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC GetDeviceSymbol @projectid, 0
END
GO

CREATE PROCEDURE GetDeviceWithoutSymbol
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id AS parentdeviceid, Installation.name AS installation, Location.name AS location,
        ParentDevice.name AS devicename, Device.id AS deviceid, Device.name AS subid, Device.devicefamily, Device.type,
        CAST(NULL AS int) AS symbolid, CAST(NULL AS nvarchar(50)) AS drawingmode, CAST(NULL AS nvarchar(50)) AS subtype,
        CAST(NULL AS nvarchar(50)) AS corename, CAST(NULL AS nvarchar(255)) AS terminalno, CAST(NULL AS int) AS pageid
    FROM Device
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
    LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE Device.project_id = @projectid
      AND NOT EXISTS (SELECT id FROM Symbol WHERE Symbol.device_id = Device.id AND Symbol.project_id = @projectid)
    ORDER BY ParentDevice.anum, Device.id
END
GO

-- Devices of the project without placed symbols, with their parent device.
CREATE PROCEDURE GetDeviceInfoWithoutSymbol
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC GetDeviceWithoutSymbol @projectid
END
GO

CREATE PROCEDURE GetDevice_P_symbolid
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id, Device.name, Device.parent_device_id AS parentdeviceid, Device.devicefamily, Device.type,
        Device.devinfo_id AS devinfoid, Device.serialno, Device.tag, Device.uuid, Device.saveflag, Device.project_id AS projectid
    FROM Device INNER JOIN Symbol ON Symbol.device_id = Device.id
    WHERE Symbol.id = @symbolid
END
GO

CREATE PROCEDURE GetParentDevice_P_symbolid
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, ParentDevice.anum, ParentDevice.ismanual,
        ParentDevice.installation_id AS installationid, ParentDevice.location_id AS locationid, ParentDevice.userflag,
        ParentDevice.saveflag, ParentDevice.project_id
    FROM ParentDevice
    INNER JOIN Device ON Device.parent_device_id = ParentDevice.id
    INNER JOIN Symbol ON Symbol.device_id = Device.id
    WHERE Symbol.id = @symbolid
END
GO

-- The device of a connection point, with its parent device.
CREATE PROCEDURE GetDeviceIDByCP
    @cpid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id AS deviceid, Device.name AS subid, ParentDevice.id AS parentdeviceid, ParentDevice.name,
        Symbol.id AS symbolid
    FROM SymbolCP
    INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
    INNER JOIN Device ON Device.id = Symbol.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    WHERE SymbolCP.id = @cpid
END
GO

-- Where a device is placed: its symbols with their pages.
CREATE PROCEDURE GetDeviceUsage
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Symbol.id AS symbolid, Symbol.name, Symbol.type, Symbol.subtype, Symbol.drawingmode, Symbol.terminalno,
        Symbol.page_id AS pageid, Page.name AS pagename
    FROM Symbol INNER JOIN Page ON Page.id = Symbol.page_id
    WHERE Symbol.device_id = @deviceid AND Symbol.project_id > 0
    ORDER BY Page.id, Symbol.id
END
GO

-- The device of the parent device named @subid that has a symbol in drawing mode @mode; a device
-- with a family needs the symbol's role and core name to match as well.
CREATE PROCEDURE GetDevice_P_symbol
    @parentdeviceid int,
    @role nvarchar(50),
    @corename nvarchar(50),
    @mode nvarchar(50),
    @subid nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id, Device.name, Device.parent_device_id AS parentdeviceid, Device.devicefamily, Device.type,
        Device.devinfo_id AS devinfoid, Device.serialno, Device.tag, Device.uuid, Device.saveflag, Device.project_id AS projectid
    FROM Device
    WHERE Device.parent_device_id = @parentdeviceid AND Device.name = @subid
      AND EXISTS (SELECT id FROM Symbol WHERE Symbol.device_id = Device.id AND Symbol.project_id > 0 AND Symbol.drawingmode = @mode
                  AND (ISNULL(Device.devicefamily, N'') = N'' OR (Symbol.subtype = @role AND Symbol.corename = @corename)))
    ORDER BY Device.id
END
GO

CREATE PROCEDURE AddDevInfo
    @devfamily nvarchar(255),
    @devdesc nvarchar(255),
    @devfamilyxml xml,
    @devsymname nvarchar(max),
    @datemodify nvarchar(50),
    @fileid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO DevInfo (devFamily, devDesc, devFamilyXML, devSymName, anum, date_modify, file_id, project_id)
    VALUES (@devfamily, @devdesc, @devfamilyxml, @devsymname, dbo.fn_GetOrderStr(@devfamily), @datemodify, @fileid, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- A family is named once per project, so the update is keyed by name and project.
CREATE PROCEDURE UpdateDevInfo
    @devfamily nvarchar(255),
    @devdesc nvarchar(255),
    @devfamilyxml xml,
    @devsymname nvarchar(max),
    @datemodify nvarchar(50),
    @fileid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE DevInfo SET devDesc = @devdesc, devFamilyXML = @devfamilyxml, devSymName = @devsymname,
        date_modify = @datemodify, file_id = @fileid
    WHERE devFamily = @devfamily AND project_id = @projectid
END
GO

CREATE PROCEDURE DeleteDevInfo
    @devinfoid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Device SET devinfo_id = NULL WHERE devinfo_id = @devinfoid
    DELETE FROM DevInfo WHERE id = @devinfoid
END
GO

-- Device family rows: the CreateDevInfo shape.
CREATE PROCEDURE GetDevInfo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, devFamily AS devfamily, devDesc AS devdesc, devFamilyXML AS devfamilyxml, devSymName AS devsymname,
        date_modify AS datemodify, file_id AS fileid, anum, potentialgroup, project_id
    FROM DevInfo WHERE project_id = @projectid
    ORDER BY anum, id
END
GO

CREATE PROCEDURE GetDevInfoByName
    @devname nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, devFamily AS devfamily, devDesc AS devdesc, devFamilyXML AS devfamilyxml, devSymName AS devsymname,
        date_modify AS datemodify, file_id AS fileid, anum, potentialgroup, project_id
    FROM DevInfo WHERE devFamily = @devname AND project_id = @projectid
END
GO

-- Sets the tag of a core of a (cable) device; a core without a row gets one.
CREATE PROCEDURE SetCoreTag
    @DeviceId int,
    @CoreName nvarchar(50),
    @CoreTag nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT device_id FROM Core WHERE device_id = @DeviceId AND corename = @CoreName)
        UPDATE Core SET coretag = @CoreTag WHERE device_id = @DeviceId AND corename = @CoreName
    ELSE
        INSERT INTO Core (device_id, corename, coretag, project_id)
        SELECT id, @CoreName, @CoreTag, project_id FROM Device WHERE id = @DeviceId
END
GO

-- The symbols in drawing mode @drawingmode of the device of symbol @symbolid.
CREATE PROCEDURE GetDeviceSymbol_P_symbolid
    @symbolid int,
    @drawingmode nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Symbol.id AS symbolid, Symbol.name, Symbol.type, Symbol.subtype, Symbol.corename, Symbol.terminalno,
        Symbol.drawingmode, Symbol.page_id AS pageid, Symbol.handle, Symbol.device_id AS deviceid
    FROM Symbol
    WHERE Symbol.device_id = (SELECT device_id FROM Symbol WHERE id = @symbolid)
      AND Symbol.drawingmode = @drawingmode AND Symbol.project_id = @projectid
    ORDER BY Symbol.id
END
GO

-- The symbols of every parent device, by parent device and drawing mode (the caller looks for
-- parent devices with two symbols in one mode).
CREATE PROCEDURE GetParentDeviceSymbol
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.parent_device_id AS parentdeviceid, ParentDevice.name AS devicename, Symbol.drawingmode,
        Symbol.id AS symbolid, Symbol.name, Symbol.subtype, Symbol.page_id AS pageid, Device.id AS deviceid
    FROM Symbol
    INNER JOIN Device ON Device.id = Symbol.device_id
    INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    WHERE Symbol.project_id = @projectid
    ORDER BY Device.parent_device_id, Symbol.drawingmode, Symbol.id
END
GO

-- Parent devices of a location with a symbol of that name.
CREATE PROCEDURE GetParentDeviceBySymbloc
    @symbolname nvarchar(255),
    @locid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, project_id
    FROM ParentDevice
    WHERE location_id = @locid AND project_id > 0
      AND EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                  WHERE Device.parent_device_id = ParentDevice.id AND Symbol.name = @symbolname AND Symbol.project_id > 0)
    ORDER BY anum, id
END
GO

-- Parent devices with a symbol on the page (in the line @lineno), tag starting with @preStr, highest first.
CREATE PROCEDURE GetSortedPDevNameInLine
    @preStr nvarchar(255),
    @pageid int,
    @lineno nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, anum, ismanual, installation_id AS installationid, location_id AS locationid, project_id
    FROM ParentDevice
    WHERE name LIKE @preStr + N'%' AND project_id > 0
      AND EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                  WHERE Device.parent_device_id = ParentDevice.id AND Symbol.page_id = @pageid
                    AND (@lineno IS NULL OR Symbol.line_no = @lineno) AND Symbol.project_id > 0)
    ORDER BY anum DESC
END
GO

CREATE PROCEDURE GetSortedPDevNameInPage
    @preStr nvarchar(255),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    EXEC GetSortedPDevNameInLine @preStr, @pageid, NULL
END
GO

-- The devices of a parent device with their symbols, from which the caller builds the next sub-id.
CREATE PROCEDURE GetSymDevForBuildNextSubID
    @pdevid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id AS deviceid, Device.name AS subid, Device.devicefamily, Device.type, Symbol.id AS symbolid,
        Symbol.drawingmode, Symbol.subtype, Symbol.corename
    FROM Device LEFT OUTER JOIN Symbol ON Symbol.device_id = Device.id AND Symbol.project_id > 0
    WHERE Device.parent_device_id = @pdevid AND Device.project_id > 0
    ORDER BY Device.id, Symbol.id
END
GO

-- The attributes of the symbols of a device (@isdev = 1) or of every device of its parent device.
CREATE PROCEDURE GetSyncSymAtt
    @devid int,
    @isdev int
AS
BEGIN
    SET NOCOUNT ON
    SELECT SymbolAttribute.id, SymbolAttribute.name, SymbolAttribute.value, SymbolAttribute.lanno, SymbolAttribute.symbol_id AS symbolid,
        Symbol.handle, Symbol.page_id AS pageid, Symbol.terminalno, Symbol.device_id AS deviceid
    FROM SymbolAttribute
    INNER JOIN Symbol ON Symbol.id = SymbolAttribute.symbol_id
    INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE SymbolAttribute.project_id > 0
      AND (Device.id = @devid OR (@isdev = 0 AND Device.parent_device_id = (SELECT parent_device_id FROM Device WHERE id = @devid)))
    ORDER BY Symbol.id, SymbolAttribute.id
END
GO

-- Gives the attribute @attname (language @lanno) the value @attval on the symbols GetSyncSymAtt
-- covers (with @terminalno, only those with that terminal number) and returns the symbols changed.
CREATE PROCEDURE SyncUpdateSymAtt
    @devid int,
    @attname nvarchar(255),
    @attval nvarchar(max),
    @lanno nvarchar(50),
    @isdev int,
    @terminalno nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolAttribute SET value = @attval
    WHERE name = @attname AND ISNULL(lanno, N'') = ISNULL(@lanno, N'') AND project_id > 0
      AND symbol_id IN (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                        WHERE (@terminalno IS NULL OR Symbol.terminalno = @terminalno)
                          AND (Device.id = @devid OR (@isdev = 0 AND Device.parent_device_id = (SELECT parent_device_id FROM Device WHERE id = @devid))))
    SELECT DISTINCT Symbol.id, Symbol.handle, Symbol.page_id AS pageid
    FROM Symbol INNER JOIN SymbolAttribute ON SymbolAttribute.symbol_id = Symbol.id
    INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE SymbolAttribute.name = @attname AND ISNULL(SymbolAttribute.lanno, N'') = ISNULL(@lanno, N'') AND SymbolAttribute.project_id > 0
      AND (@terminalno IS NULL OR Symbol.terminalno = @terminalno)
      AND (Device.id = @devid OR (@isdev = 0 AND Device.parent_device_id = (SELECT parent_device_id FROM Device WHERE id = @devid)))
END
GO

-- Symbol @symbolid moves from device @olddevid to @newdevid; the new device takes the old one's
-- family where it has none.
CREATE PROCEDURE TransferDevInfoForSymbol
    @olddevid int,
    @newdevid int,
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Device SET devicefamily = (SELECT devicefamily FROM Device WHERE id = @olddevid),
        devinfo_id = (SELECT devinfo_id FROM Device WHERE id = @olddevid)
    WHERE id = @newdevid AND ISNULL(devicefamily, N'') = N''
    UPDATE Symbol SET device_id = @newdevid WHERE id = @symbolid AND device_id = @olddevid
END
GO

-- Gives symbol @symbolid the device @subid of the parent device (of family @family), adding the
-- device when there is none, and returns the device and the symbol for drawing.
CREATE PROCEDURE CreateDeviceByPara
    @parentdeviceid int,
    @mode nvarchar(50),
    @subid nvarchar(255),
    @type nvarchar(50),
    @role nvarchar(50),
    @corename nvarchar(50),
    @family nvarchar(255),
    @projectid int,
    @symbolid int,
    @terminalno nvarchar(255),
    @subtype nvarchar(50),
    @saveflag int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @deviceid int
    SELECT @deviceid = MIN(id) FROM Device
    WHERE parent_device_id = @parentdeviceid AND name = @subid AND project_id = @projectid
      AND ISNULL(devicefamily, N'') = ISNULL(@family, N'')
    IF @deviceid IS NULL
    BEGIN
        INSERT INTO Device (name, parent_device_id, devicefamily, type, devinfo_id, saveflag, project_id)
        VALUES (@subid, @parentdeviceid, @family, @type,
            (SELECT MIN(id) FROM DevInfo WHERE devFamily = @family AND project_id = @projectid), @saveflag, @projectid)
        SET @deviceid = SCOPE_IDENTITY()
    END
    UPDATE Symbol SET device_id = @deviceid, drawingmode = ISNULL(@mode, drawingmode), corename = @corename,
        terminalno = @terminalno, subtype = ISNULL(@subtype, @role)
    WHERE id = @symbolid
    SELECT id, name, parent_device_id AS parentdeviceid, devicefamily, type, devinfo_id AS devinfoid, tag, project_id AS projectid
    FROM Device WHERE id = @deviceid
    SELECT id, name, type, subtype, corename, terminalno, drawingmode, page_id AS pageid, device_id AS deviceid, handle
    FROM Symbol WHERE id = @symbolid
END
GO

/* ---- Part numbers, device part numbers, spares, accessory kits ---------------------------- */

-- The project's copy of a part of the parts database; one row per part number and project.
CREATE PROCEDURE AddPartNo
    @part_number nvarchar(255), @Equipment_Number nvarchar(255), @IsEquipment int,
    @Quantity_Per_Unit nvarchar(255), @Category nvarchar(255), @Manufacturer nvarchar(255),
    @URL nvarchar(255), @Catalog_Number nvarchar(255), @Supplier nvarchar(255), @Part_Type nvarchar(255),
    @Use_Unit nvarchar(50), @Order_Unit nvarchar(50), @Detailed_Description1 nvarchar(255),
    @Detailed_Description2 nvarchar(255), @Detailed_Description3 nvarchar(255),
    @Detailed_Description4 nvarchar(255), @Detailed_Description5 nvarchar(255), @X float, @Y float, @Z float,
    @Weight float, @Power_Consumption float, @Diameter float, @Location nvarchar(255), @Selling_Price float,
    @Buying_Price float, @Discount float, @Assembly_Time float, @Wiring_Time float, @Hour_Cost float,
    @Additional_Part nvarchar(255), @Date_Created datetime, @Date_Modified datetime,
    @Device_Family nvarchar(255), @Attribute_Text nvarchar(255), @Single_Wire_Connection nvarchar(255),
    @Schematic_Symbol nvarchar(255), @Layout_Symbol nvarchar(255), @Hydraulic_Symbol nvarchar(255),
    @Pneumatic_Symbol nvarchar(255), @Wire_Diagram_Symbol nvarchar(255), @Single_Line_Symbol nvarchar(255),
    @Graphical_Plan_Symbol nvarchar(128), @Percent_Spare float, @Macro_List nvarchar(255),
    @Symbol_3D_Layout nvarchar(255), @Discipline nvarchar(255), @Label_Prefix nvarchar(255),
    @Balloon_No nvarchar(255), @user1 nvarchar(255), @user2 nvarchar(255), @user3 nvarchar(255),
    @user4 nvarchar(255), @user5 nvarchar(255), @user6 nvarchar(255), @user7 nvarchar(255),
    @user8 nvarchar(255), @user9 nvarchar(255), @user10 nvarchar(255), @user11 nvarchar(255),
    @user12 nvarchar(255), @user13 nvarchar(255), @user14 nvarchar(255), @user15 nvarchar(255),
    @user16 nvarchar(255), @user17 nvarchar(255), @user18 nvarchar(255), @user19 nvarchar(255),
    @user20 nvarchar(255), @user21 nvarchar(255), @user22 nvarchar(255), @user23 nvarchar(255),
    @user24 nvarchar(255), @user25 nvarchar(255), @user26 nvarchar(255), @user27 nvarchar(255),
    @user28 nvarchar(255), @user29 nvarchar(255), @user30 nvarchar(255), @user31 nvarchar(255),
    @user32 nvarchar(255), @user33 nvarchar(255), @user34 nvarchar(255), @user35 nvarchar(255),
    @user36 nvarchar(255), @user37 nvarchar(255), @user38 nvarchar(255), @user39 nvarchar(255),
    @user40 nvarchar(255), @user41 nvarchar(255), @user42 nvarchar(255), @user43 nvarchar(255),
    @user44 nvarchar(255), @user45 nvarchar(255), @memo1 nvarchar(max), @memo2 nvarchar(max),
    @memo3 nvarchar(max), @memo4 nvarchar(max), @memo5 nvarchar(max), @projectid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PartNumber (
        part_number, Equipment_Number, IsEquipment, Quantity_Per_Unit, Category, Manufacturer, URL,
        Catalog_Number, Supplier, Part_Type, Use_Unit, Order_Unit, Detailed_Description1,
        Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, X, Y, Z,
        Weight, Power_Consumption, Diameter, Location, Selling_Price, Buying_Price, Discount, Assembly_Time,
        Wiring_Time, Hour_Cost, Additional_Part, Date_Created, Date_Modified, Device_Family, Attribute_Text,
        Single_Wire_Connection, Schematic_Symbol, Layout_Symbol, Hydraulic_Symbol, Pneumatic_Symbol,
        Wire_Diagram_Symbol, Single_Line_Symbol, Graphical_Plan_Symbol, Percent_Spare, Macro_List,
        Symbol_3D_Layout, Discipline, Label_Prefix, Balloon_No, user1, user2, user3, user4, user5, user6,
        user7, user8, user9, user10, user11, user12, user13, user14, user15, user16, user17, user18, user19,
        user20, user21, user22, user23, user24, user25, user26, user27, user28, user29, user30, user31,
        user32, user33, user34, user35, user36, user37, user38, user39, user40, user41, user42, user43,
        user44, user45, memo1, memo2, memo3, memo4, memo5,
        project_id)
    VALUES (
        @part_number, @Equipment_Number, @IsEquipment, @Quantity_Per_Unit, @Category, @Manufacturer, @URL,
        @Catalog_Number, @Supplier, @Part_Type, @Use_Unit, @Order_Unit, @Detailed_Description1,
        @Detailed_Description2, @Detailed_Description3, @Detailed_Description4, @Detailed_Description5, @X,
        @Y, @Z, @Weight, @Power_Consumption, @Diameter, @Location, @Selling_Price, @Buying_Price, @Discount,
        @Assembly_Time, @Wiring_Time, @Hour_Cost, @Additional_Part, @Date_Created, @Date_Modified,
        @Device_Family, @Attribute_Text, @Single_Wire_Connection, @Schematic_Symbol, @Layout_Symbol,
        @Hydraulic_Symbol, @Pneumatic_Symbol, @Wire_Diagram_Symbol, @Single_Line_Symbol,
        @Graphical_Plan_Symbol, @Percent_Spare, @Macro_List, @Symbol_3D_Layout, @Discipline, @Label_Prefix,
        @Balloon_No, @user1, @user2, @user3, @user4, @user5, @user6, @user7, @user8, @user9, @user10,
        @user11, @user12, @user13, @user14, @user15, @user16, @user17, @user18, @user19, @user20, @user21,
        @user22, @user23, @user24, @user25, @user26, @user27, @user28, @user29, @user30, @user31, @user32,
        @user33, @user34, @user35, @user36, @user37, @user38, @user39, @user40, @user41, @user42, @user43,
        @user44, @user45, @memo1, @memo2, @memo3, @memo4, @memo5,
        @projectid)
END
GO

CREATE PROCEDURE UpdatePartNo
    @Part_Number nvarchar(255), @Equipment_Number nvarchar(255), @IsEquipment int,
    @Quantity_Per_Unit nvarchar(255), @Category nvarchar(255), @Manufacturer nvarchar(255),
    @URL nvarchar(255), @Catalog_Number nvarchar(255), @Supplier nvarchar(255), @Part_Type nvarchar(255),
    @Use_Unit nvarchar(50), @Order_Unit nvarchar(50), @Detailed_Description1 nvarchar(255),
    @Detailed_Description2 nvarchar(255), @Detailed_Description3 nvarchar(255),
    @Detailed_Description4 nvarchar(255), @Detailed_Description5 nvarchar(255), @X float, @Y float, @Z float,
    @Weight float, @Power_Consumption float, @Diameter float, @Location nvarchar(255), @Selling_Price float,
    @Buying_Price float, @Discount float, @Assembly_Time float, @Wiring_Time float, @Hour_Cost float,
    @Additional_Part nvarchar(255), @Date_Created datetime, @Date_Modified datetime,
    @Device_Family nvarchar(255), @Attribute_Text nvarchar(255), @Single_Wire_Connection nvarchar(255),
    @Schematic_Symbol nvarchar(255), @Layout_Symbol nvarchar(255), @Hydraulic_Symbol nvarchar(255),
    @Pneumatic_Symbol nvarchar(255), @Wire_Diagram_Symbol nvarchar(255), @Single_Line_Symbol nvarchar(255),
    @Graphical_Plan_Symbol nvarchar(128), @Percent_Spare float, @Macro_List nvarchar(255),
    @Symbol_3D_Layout nvarchar(255), @Discipline nvarchar(255), @Label_Prefix nvarchar(255),
    @Balloon_No nvarchar(255), @user1 nvarchar(255), @user2 nvarchar(255), @user3 nvarchar(255),
    @user4 nvarchar(255), @user5 nvarchar(255), @user6 nvarchar(255), @user7 nvarchar(255),
    @user8 nvarchar(255), @user9 nvarchar(255), @user10 nvarchar(255), @user11 nvarchar(255),
    @user12 nvarchar(255), @user13 nvarchar(255), @user14 nvarchar(255), @user15 nvarchar(255),
    @user16 nvarchar(255), @user17 nvarchar(255), @user18 nvarchar(255), @user19 nvarchar(255),
    @user20 nvarchar(255), @user21 nvarchar(255), @user22 nvarchar(255), @user23 nvarchar(255),
    @user24 nvarchar(255), @user25 nvarchar(255), @user26 nvarchar(255), @user27 nvarchar(255),
    @user28 nvarchar(255), @user29 nvarchar(255), @user30 nvarchar(255), @user31 nvarchar(255),
    @user32 nvarchar(255), @user33 nvarchar(255), @user34 nvarchar(255), @user35 nvarchar(255),
    @user36 nvarchar(255), @user37 nvarchar(255), @user38 nvarchar(255), @user39 nvarchar(255),
    @user40 nvarchar(255), @user41 nvarchar(255), @user42 nvarchar(255), @user43 nvarchar(255),
    @user44 nvarchar(255), @user45 nvarchar(255), @memo1 nvarchar(max), @memo2 nvarchar(max),
    @memo3 nvarchar(max), @memo4 nvarchar(max), @memo5 nvarchar(max), @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PartNumber SET
        Equipment_Number = @Equipment_Number, IsEquipment = @IsEquipment,
        Quantity_Per_Unit = @Quantity_Per_Unit, Category = @Category, Manufacturer = @Manufacturer,
        URL = @URL, Catalog_Number = @Catalog_Number, Supplier = @Supplier, Part_Type = @Part_Type,
        Use_Unit = @Use_Unit, Order_Unit = @Order_Unit, Detailed_Description1 = @Detailed_Description1,
        Detailed_Description2 = @Detailed_Description2, Detailed_Description3 = @Detailed_Description3,
        Detailed_Description4 = @Detailed_Description4, Detailed_Description5 = @Detailed_Description5,
        X = @X, Y = @Y, Z = @Z, Weight = @Weight, Power_Consumption = @Power_Consumption,
        Diameter = @Diameter, Location = @Location, Selling_Price = @Selling_Price,
        Buying_Price = @Buying_Price, Discount = @Discount, Assembly_Time = @Assembly_Time,
        Wiring_Time = @Wiring_Time, Hour_Cost = @Hour_Cost, Additional_Part = @Additional_Part,
        Date_Created = @Date_Created, Date_Modified = @Date_Modified, Device_Family = @Device_Family,
        Attribute_Text = @Attribute_Text, Single_Wire_Connection = @Single_Wire_Connection,
        Schematic_Symbol = @Schematic_Symbol, Layout_Symbol = @Layout_Symbol,
        Hydraulic_Symbol = @Hydraulic_Symbol, Pneumatic_Symbol = @Pneumatic_Symbol,
        Wire_Diagram_Symbol = @Wire_Diagram_Symbol, Single_Line_Symbol = @Single_Line_Symbol,
        Graphical_Plan_Symbol = @Graphical_Plan_Symbol, Percent_Spare = @Percent_Spare,
        Macro_List = @Macro_List, Symbol_3D_Layout = @Symbol_3D_Layout, Discipline = @Discipline,
        Label_Prefix = @Label_Prefix, Balloon_No = @Balloon_No, user1 = @user1, user2 = @user2,
        user3 = @user3, user4 = @user4, user5 = @user5, user6 = @user6, user7 = @user7, user8 = @user8,
        user9 = @user9, user10 = @user10, user11 = @user11, user12 = @user12, user13 = @user13,
        user14 = @user14, user15 = @user15, user16 = @user16, user17 = @user17, user18 = @user18,
        user19 = @user19, user20 = @user20, user21 = @user21, user22 = @user22, user23 = @user23,
        user24 = @user24, user25 = @user25, user26 = @user26, user27 = @user27, user28 = @user28,
        user29 = @user29, user30 = @user30, user31 = @user31, user32 = @user32, user33 = @user33,
        user34 = @user34, user35 = @user35, user36 = @user36, user37 = @user37, user38 = @user38,
        user39 = @user39, user40 = @user40, user41 = @user41, user42 = @user42, user43 = @user43,
        user44 = @user44, user45 = @user45, memo1 = @memo1, memo2 = @memo2, memo3 = @memo3, memo4 = @memo4,
        memo5 = @memo5
    WHERE part_number = @Part_Number AND project_id = @projectid
END
GO

CREATE PROCEDURE DeletePartNo
    @partNo nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM PartNumber WHERE part_number = @partNo AND project_id = @projectid
END
GO

-- Part rows (the CreatePartNo shape), with projectid (in-memory lookups filter on it).
CREATE PROCEDURE GetPartNo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT PartNumber.*, project_id AS projectid FROM PartNumber WHERE project_id = @projectid ORDER BY part_number
END
GO

CREATE PROCEDURE GetPartNo_P_partno
    @partno nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM PartNumber WHERE part_number = @partno AND project_id = @projectid
END
GO

-- Spare settings of a part in one installation and location.
CREATE PROCEDURE AddPartNumberData
    @partNo nvarchar(200),
    @Percent_Spare nvarchar(255),
    @Added_Spare nvarchar(255),
    @balloon nvarchar(50),
    @installationid int,
    @locationid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PartNumberData (PartNumber, Percent_Spare, Added_Spare, balloon, installation_id, location_id, project_id)
    VALUES (@partNo, @Percent_Spare, @Added_Spare, @balloon, @installationid, @locationid, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdatePartNumberData
    @partNo nvarchar(200),
    @Percent_Spare nvarchar(255),
    @Added_Spare nvarchar(255),
    @balloon nvarchar(50),
    @installationid int,
    @locationid int,
    @projectid int,
    @partnodataid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PartNumberData SET PartNumber = @partNo, Percent_Spare = @Percent_Spare, Added_Spare = @Added_Spare,
        balloon = @balloon, installation_id = @installationid, location_id = @locationid
    WHERE id = @partnodataid
END
GO

CREATE PROCEDURE DeletePartNumberData
    @partnodataid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM PartNumberData WHERE id = @partnodataid
END
GO

-- Part spare settings of the project with the installation and location names.
CREATE PROCEDURE GetPartNumberData
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT PartNumberData.id, PartNumberData.PartNumber, PartNumberData.Percent_Spare, PartNumberData.Added_Spare,
        PartNumberData.balloon, PartNumberData.installation_id, PartNumberData.location_id,
        Installation.name AS installation, Location.name AS location, PartNumberData.project_id
    FROM PartNumberData
    LEFT OUTER JOIN Installation ON Installation.id = PartNumberData.installation_id
    LEFT OUTER JOIN Location ON Location.id = PartNumberData.location_id
    WHERE PartNumberData.project_id = @projectid
    ORDER BY PartNumberData.PartNumber, PartNumberData.id
END
GO

-- The parts that get spares: a spare percentage or added spares in an installation and location,
-- with the number of that part the devices there use.
CREATE PROCEDURE GetSparePartNumber
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT PartNumberData.id, PartNumberData.PartNumber, PartNumberData.Percent_Spare, PartNumberData.Added_Spare,
        PartNumberData.balloon, PartNumberData.installation_id, PartNumberData.location_id,
        (SELECT SUM(Device_PartNumber.quantity) FROM Device_PartNumber
         INNER JOIN Device ON Device.id = Device_PartNumber.device_id
         INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
         WHERE Device_PartNumber.partnumber = PartNumberData.PartNumber AND Device_PartNumber.project_id = @projectid
           AND ParentDevice.installation_id = PartNumberData.installation_id
           AND ParentDevice.location_id = PartNumberData.location_id) AS quantity
    FROM PartNumberData
    WHERE PartNumberData.project_id = @projectid
      AND (PartNumberData.Percent_Spare <> '0' OR ISNULL(PartNumberData.Added_Spare, '') NOT IN ('', '0'))
    ORDER BY PartNumberData.PartNumber, PartNumberData.id
END
GO

CREATE PROCEDURE AddDevicePartNumber
    @deviceid int,
    @partNo nvarchar(255),
    @quantity float,
    @mainpartnoflag int,
    @saveflag int,
    @balloon nvarchar(50),
    @bomflag nvarchar(50) = NULL,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Device_PartNumber (device_id, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id)
    VALUES (@deviceid, @partNo, @quantity, @mainpartnoflag, @balloon, @bomflag, @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- Without @bomflag (the table saver sends none) the row keeps its flag.
CREATE PROCEDURE UpdateDevicePartNumber
    @deviceid int,
    @partno nvarchar(255),
    @quantity float,
    @mainpartnoflag int,
    @saveflag int,
    @balloon nvarchar(50),
    @bomflag nvarchar(50) = NULL,
    @projectid int,
    @devicepartnoid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Device_PartNumber SET device_id = @deviceid, partnumber = @partno, quantity = @quantity,
        mainpartnoflag = @mainpartnoflag, saveflag = @saveflag, balloon = @balloon, bomflag = ISNULL(@bomflag, bomflag)
    WHERE id = @devicepartnoid
END
GO

CREATE PROCEDURE DeleteDevicePartNumber
    @devicepartnumberid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Device_ACKPartNumber WHERE devicepartnumber_id = @devicepartnumberid
    DELETE FROM Device_PartNumber WHERE id = @devicepartnumberid
END
GO

CREATE PROCEDURE DeleteDevicePartNoByBomFlag
    @bomflag nvarchar(50),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Device_ACKPartNumber WHERE devicepartnumber_id IN
        (SELECT id FROM Device_PartNumber WHERE bomflag = @bomflag AND project_id = @projectid)
    DELETE FROM Device_PartNumber WHERE bomflag = @bomflag AND project_id = @projectid
END
GO

-- @bomflags: several flags separated by commas.
CREATE PROCEDURE DeleteDevicePartNoByBomFlags
    @bomflags nvarchar(max),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Device_ACKPartNumber WHERE devicepartnumber_id IN
        (SELECT id FROM Device_PartNumber WHERE project_id = @projectid AND N',' + @bomflags + N',' LIKE N'%,' + bomflag + N',%')
    DELETE FROM Device_PartNumber WHERE project_id = @projectid AND N',' + @bomflags + N',' LIKE N'%,' + bomflag + N',%'
END
GO

-- Device part number rows: the CreateDevicePartNo shape.
CREATE PROCEDURE GetDevicePartNo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, device_id AS deviceid, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id
    FROM Device_PartNumber WHERE project_id = @projectid
    ORDER BY device_id, id
END
GO

CREATE PROCEDURE GetDevicePartNo_P_id
    @devicePartnoid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, device_id AS deviceid, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id
    FROM Device_PartNumber WHERE id = @devicePartnoid
END
GO

CREATE PROCEDURE GetDevicePartNo_P_deviceid
    @deviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, device_id AS deviceid, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id
    FROM Device_PartNumber WHERE device_id = @deviceid AND project_id > 0
    ORDER BY mainpartnoflag DESC, id
END
GO

-- The part numbers of the device of a symbol.
CREATE PROCEDURE GetDevicePartNo_P_symbolid
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device_PartNumber.id, Device_PartNumber.device_id AS deviceid, Device_PartNumber.partnumber, Device_PartNumber.quantity,
        Device_PartNumber.mainpartnoflag, Device_PartNumber.balloon, Device_PartNumber.bomflag, Device_PartNumber.saveflag,
        Device_PartNumber.project_id
    FROM Device_PartNumber INNER JOIN Symbol ON Symbol.device_id = Device_PartNumber.device_id
    WHERE Symbol.id = @symbolid AND Device_PartNumber.project_id > 0
    ORDER BY Device_PartNumber.mainpartnoflag DESC, Device_PartNumber.id
END
GO

-- The part numbers of the devices placed on a page.
CREATE PROCEDURE GetDevicePartNo_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, device_id AS deviceid, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id
    FROM Device_PartNumber
    WHERE project_id > 0 AND device_id IN (SELECT device_id FROM Symbol WHERE page_id = @pageid AND project_id > 0)
    ORDER BY device_id, id
END
GO

-- A part of an accessory kit of the catalogue.
CREATE PROCEDURE AddAccessoryKit
    @Part_Number nvarchar(255),
    @ACK_name nvarchar(255),
    @Quantity float,
    @Fixed_Variable nvarchar(255),
    @Grouped_by nvarchar(255),
    @Report nvarchar(255),
    @Report_chapter nvarchar(255),
    @Category nvarchar(255),
    @Detailed_Description1 nvarchar(255),
    @Detailed_Description2 nvarchar(255),
    @Detailed_Description3 nvarchar(255),
    @Detailed_Description4 nvarchar(255),
    @Detailed_Description5 nvarchar(255),
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SL_AccessoryKit (ACK_name, Part_Number, Quantity, Fixed_Variable, Grouped_by, Report, Report_chapter, Category,
        Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5)
    VALUES (@ACK_name, @Part_Number, @Quantity, @Fixed_Variable, @Grouped_by, @Report, @Report_chapter, @Category,
        @Detailed_Description1, @Detailed_Description2, @Detailed_Description3, @Detailed_Description4, @Detailed_Description5)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE AddSymbolPartNo
    @symbolid int,
    @partnumber nvarchar(255),
    @quantity float,
    @saveflag int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SymbolPartNo (symbol_id, partnumber, quantity, saveflag, project_id)
    VALUES (@symbolid, @partnumber, @quantity, @saveflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateSymbolPartNo
    @symbolid int,
    @partnumber nvarchar(255),
    @quantity float,
    @saveflag int,
    @projectid int,
    @symbolpartnoid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolPartNo SET symbol_id = @symbolid, partnumber = @partnumber, quantity = @quantity, saveflag = @saveflag
    WHERE id = @symbolpartnoid
END
GO

CREATE PROCEDURE DeleteSymbolPartNo
    @symbolpartnoid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SymbolPartNo WHERE id = @symbolpartnoid
END
GO

/* ---- Project ------------------------------------------------------------------------- */

CREATE PROCEDURE AddProject
    @name nvarchar(255),
    @templatename nvarchar(255),
    @username nvarchar(255),
    @datecreate datetime,
    @version nvarchar(50),
    @prjpath nvarchar(255),
    @guid nvarchar(50),
    @islock int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Project (name, anum, templatename, username, date_create, version, prjpath, guid, isLock)
    VALUES (@name, dbo.fn_GetOrderStr(@name), @templatename, @username, COALESCE(@datecreate, GETDATE()), @version,
        @prjpath, @guid, COALESCE(@islock, 0))
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateProject
    @name nvarchar(255),
    @templatename nvarchar(255),
    @username nvarchar(255),
    @datecreate datetime,
    @version nvarchar(50),
    @prjpath nvarchar(255),
    @guid nvarchar(50),
    @islock int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Project SET name = @name, anum = dbo.fn_GetOrderStr(@name), templatename = @templatename,
        username = @username, date_create = COALESCE(@datecreate, date_create), version = @version,
        prjpath = @prjpath, guid = @guid, isLock = @islock
    WHERE id = @projectid
END
GO

-- Deletes a project: every row of the project in every table (also its temporarily deleted
-- rows), then the project row.
CREATE PROCEDURE DeleteProject
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM DrawingSet WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Installation WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Location WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PageFormat WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Page WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Field WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM ParentDevice WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM ParentDeviceAttribute WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Device WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM DevInfo WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM BlkInfo WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Core WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Symbol WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SymbolCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SymbolAttribute WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SymbolPartNo WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SymbolBalloonGroup WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM CrossRefSymbol WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LogicalLine WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Branch WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PageBranch WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM TempPotential WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM WireNoText WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM WireProperty WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PageLink WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM ForceConnection WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM ForceConnection_GroupIndex WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Parent_Child WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SingalPointCPs WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM TerminalJumper WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Description WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PendingCommand WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PartNumber WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Device_PartNumber WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Device_ACKPartNumber WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PartNumberData WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Spare WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SL_AccessoryKit_Prj WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SL_SymbolEx WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SL_ConstructionDrawings WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SL_Parts WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RevProject WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RevPage WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LogicalGroup WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LogicalGroupMember WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM MuiltiUserLog WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM Operation_Log WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM BMDocument WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM BMData WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM SAP_BM_Submit WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM ActiveProject WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM ConcurrencyResource WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM part_ins_loc WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PLC_AddressText WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PLC_CPs WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM PLC_FunctionText WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LCM_CustomAttribute WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LCM_CustomAttributeValue WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LCM_GraphicalObject WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LCM_ThematicLibrary WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LCM_ThematicSet WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM LCM_WorkOrder WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Branch2 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_AddedTermCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_AddedTermFullCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Branch WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Cable WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_CableReport WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Connection WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_CP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_CPWithDegree WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_CPWithRegion WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Edge WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_ExitPoint WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_ForcedPath WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_FullCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Group WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_GWay3 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_InternalCableReport WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_InternalEdgeReport WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_InternalFullSpareTermCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_InternalSpareTermCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_InternalWireReport WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Linkway WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PanduitInfo WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PanduitInfo0 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PanduitInfo1 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PanduitInfo2 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PanduitInfo3 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PanelLayoutCP WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Path WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Path2 WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Path2Info WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PathHead WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PathTail WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PdWirePath WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PdWirePathPoint WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_PreRegion WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Region WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_SinglePointCps WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_SymbolCpWithVoltage WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_TBPanelLayoutCp WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_TBSymbolCPWithVoltage WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_ValidBranch WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Vertex WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_WireProp WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_WireReport WHERE project_id = @projectid OR project_id = -@projectid
    DELETE FROM RW_Int_Region WHERE ProjectId = @projectid OR ProjectId = -@projectid
    DELETE FROM RW_Int_ExitPoint WHERE ProjectId = @projectid OR ProjectId = -@projectid
    DELETE FROM RW_Int_LinkWay WHERE ProjectId = @projectid OR ProjectId = -@projectid
    DELETE FROM PD_PathItem WHERE ProjectID = @projectid OR ProjectID = -@projectid
    DELETE FROM PD_WireItem WHERE ProjectID = @projectid OR ProjectID = -@projectid
    DELETE FROM PD_WirePath WHERE ProjectID = @projectid OR ProjectID = -@projectid
    DELETE FROM PD_WirePathPoints WHERE ProjectID = @projectid OR ProjectID = -@projectid
    DELETE FROM Project WHERE id = @projectid
END
GO

-- Cleans a project up: removes for good the rows deleted temporarily (project_id =
-- -@projectid) in every table, then block definitions and part numbers nothing uses.
CREATE PROCEDURE Clear_Project
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM DrawingSet WHERE project_id = -@projectid
    DELETE FROM Installation WHERE project_id = -@projectid
    DELETE FROM Location WHERE project_id = -@projectid
    DELETE FROM PageFormat WHERE project_id = -@projectid
    DELETE FROM Page WHERE project_id = -@projectid
    DELETE FROM Field WHERE project_id = -@projectid
    DELETE FROM ParentDevice WHERE project_id = -@projectid
    DELETE FROM ParentDeviceAttribute WHERE project_id = -@projectid
    DELETE FROM Device WHERE project_id = -@projectid
    DELETE FROM DevInfo WHERE project_id = -@projectid
    DELETE FROM BlkInfo WHERE project_id = -@projectid
    DELETE FROM Core WHERE project_id = -@projectid
    DELETE FROM Symbol WHERE project_id = -@projectid
    DELETE FROM SymbolCP WHERE project_id = -@projectid
    DELETE FROM SymbolAttribute WHERE project_id = -@projectid
    DELETE FROM SymbolPartNo WHERE project_id = -@projectid
    DELETE FROM SymbolBalloonGroup WHERE project_id = -@projectid
    DELETE FROM CrossRefSymbol WHERE project_id = -@projectid
    DELETE FROM LogicalLine WHERE project_id = -@projectid
    DELETE FROM Branch WHERE project_id = -@projectid
    DELETE FROM PageBranch WHERE project_id = -@projectid
    DELETE FROM TempPotential WHERE project_id = -@projectid
    DELETE FROM WireNoText WHERE project_id = -@projectid
    DELETE FROM WireProperty WHERE project_id = -@projectid
    DELETE FROM PageLink WHERE project_id = -@projectid
    DELETE FROM ForceConnection WHERE project_id = -@projectid
    DELETE FROM ForceConnection_GroupIndex WHERE project_id = -@projectid
    DELETE FROM Parent_Child WHERE project_id = -@projectid
    DELETE FROM SingalPointCPs WHERE project_id = -@projectid
    DELETE FROM TerminalJumper WHERE project_id = -@projectid
    DELETE FROM Description WHERE project_id = -@projectid
    DELETE FROM PendingCommand WHERE project_id = -@projectid
    DELETE FROM PartNumber WHERE project_id = -@projectid
    DELETE FROM Device_PartNumber WHERE project_id = -@projectid
    DELETE FROM Device_ACKPartNumber WHERE project_id = -@projectid
    DELETE FROM PartNumberData WHERE project_id = -@projectid
    DELETE FROM Spare WHERE project_id = -@projectid
    DELETE FROM SL_AccessoryKit_Prj WHERE project_id = -@projectid
    DELETE FROM SL_SymbolEx WHERE project_id = -@projectid
    DELETE FROM SL_ConstructionDrawings WHERE project_id = -@projectid
    DELETE FROM SL_Parts WHERE project_id = -@projectid
    DELETE FROM RevProject WHERE project_id = -@projectid
    DELETE FROM RevPage WHERE project_id = -@projectid
    DELETE FROM LogicalGroup WHERE project_id = -@projectid
    DELETE FROM LogicalGroupMember WHERE project_id = -@projectid
    DELETE FROM MuiltiUserLog WHERE project_id = -@projectid
    DELETE FROM Operation_Log WHERE project_id = -@projectid
    DELETE FROM BMDocument WHERE project_id = -@projectid
    DELETE FROM BMData WHERE project_id = -@projectid
    DELETE FROM SAP_BM_Submit WHERE project_id = -@projectid
    DELETE FROM ActiveProject WHERE project_id = -@projectid
    DELETE FROM ConcurrencyResource WHERE project_id = -@projectid
    DELETE FROM part_ins_loc WHERE project_id = -@projectid
    DELETE FROM PLC_AddressText WHERE project_id = -@projectid
    DELETE FROM PLC_CPs WHERE project_id = -@projectid
    DELETE FROM PLC_FunctionText WHERE project_id = -@projectid
    DELETE FROM LCM_CustomAttribute WHERE project_id = -@projectid
    DELETE FROM LCM_CustomAttributeValue WHERE project_id = -@projectid
    DELETE FROM LCM_GraphicalObject WHERE project_id = -@projectid
    DELETE FROM LCM_ThematicLibrary WHERE project_id = -@projectid
    DELETE FROM LCM_ThematicSet WHERE project_id = -@projectid
    DELETE FROM LCM_WorkOrder WHERE project_id = -@projectid
    DELETE FROM RW_Branch2 WHERE project_id = -@projectid
    DELETE FROM RW_AddedTermCP WHERE project_id = -@projectid
    DELETE FROM RW_AddedTermFullCP WHERE project_id = -@projectid
    DELETE FROM RW_Branch WHERE project_id = -@projectid
    DELETE FROM RW_Cable WHERE project_id = -@projectid
    DELETE FROM RW_CableReport WHERE project_id = -@projectid
    DELETE FROM RW_Connection WHERE project_id = -@projectid
    DELETE FROM RW_CP WHERE project_id = -@projectid
    DELETE FROM RW_CPWithDegree WHERE project_id = -@projectid
    DELETE FROM RW_CPWithRegion WHERE project_id = -@projectid
    DELETE FROM RW_Edge WHERE project_id = -@projectid
    DELETE FROM RW_ExitPoint WHERE project_id = -@projectid
    DELETE FROM RW_ForcedPath WHERE project_id = -@projectid
    DELETE FROM RW_FullCP WHERE project_id = -@projectid
    DELETE FROM RW_Group WHERE project_id = -@projectid
    DELETE FROM RW_GWay3 WHERE project_id = -@projectid
    DELETE FROM RW_InternalCableReport WHERE project_id = -@projectid
    DELETE FROM RW_InternalEdgeReport WHERE project_id = -@projectid
    DELETE FROM RW_InternalFullSpareTermCP WHERE project_id = -@projectid
    DELETE FROM RW_InternalSpareTermCP WHERE project_id = -@projectid
    DELETE FROM RW_InternalWireReport WHERE project_id = -@projectid
    DELETE FROM RW_Linkway WHERE project_id = -@projectid
    DELETE FROM RW_PanduitInfo WHERE project_id = -@projectid
    DELETE FROM RW_PanduitInfo0 WHERE project_id = -@projectid
    DELETE FROM RW_PanduitInfo1 WHERE project_id = -@projectid
    DELETE FROM RW_PanduitInfo2 WHERE project_id = -@projectid
    DELETE FROM RW_PanduitInfo3 WHERE project_id = -@projectid
    DELETE FROM RW_PanelLayoutCP WHERE project_id = -@projectid
    DELETE FROM RW_Path WHERE project_id = -@projectid
    DELETE FROM RW_Path2 WHERE project_id = -@projectid
    DELETE FROM RW_Path2Info WHERE project_id = -@projectid
    DELETE FROM RW_PathHead WHERE project_id = -@projectid
    DELETE FROM RW_PathTail WHERE project_id = -@projectid
    DELETE FROM RW_PdWirePath WHERE project_id = -@projectid
    DELETE FROM RW_PdWirePathPoint WHERE project_id = -@projectid
    DELETE FROM RW_PreRegion WHERE project_id = -@projectid
    DELETE FROM RW_Region WHERE project_id = -@projectid
    DELETE FROM RW_SinglePointCps WHERE project_id = -@projectid
    DELETE FROM RW_SymbolCpWithVoltage WHERE project_id = -@projectid
    DELETE FROM RW_TBPanelLayoutCp WHERE project_id = -@projectid
    DELETE FROM RW_TBSymbolCPWithVoltage WHERE project_id = -@projectid
    DELETE FROM RW_ValidBranch WHERE project_id = -@projectid
    DELETE FROM RW_Vertex WHERE project_id = -@projectid
    DELETE FROM RW_WireProp WHERE project_id = -@projectid
    DELETE FROM RW_WireReport WHERE project_id = -@projectid
    DELETE FROM RW_Int_Region WHERE ProjectId = -@projectid
    DELETE FROM RW_Int_ExitPoint WHERE ProjectId = -@projectid
    DELETE FROM RW_Int_LinkWay WHERE ProjectId = -@projectid
    DELETE FROM PD_PathItem WHERE ProjectID = -@projectid
    DELETE FROM PD_WireItem WHERE ProjectID = -@projectid
    DELETE FROM PD_WirePath WHERE ProjectID = -@projectid
    DELETE FROM PD_WirePathPoints WHERE ProjectID = -@projectid
    EXEC Clear_BlkInfo @projectid
    EXEC Clear_PartNumber @projectid
END
GO

-- Turns the CAD element handles of a project that were stored as hexadecimal text into
-- decimal text. The caller converts the title blocks, cross references, box connection points
-- and descriptions itself afterwards.
CREATE PROCEDURE UpdateDataProToMic
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Symbol SET handle = dbo.fn_HexToDec(handle)
    WHERE (project_id = @projectid OR project_id = -@projectid) AND handle IS NOT NULL
    UPDATE SymbolCP SET entHandle = dbo.fn_HexToDec(entHandle)
    WHERE (project_id = @projectid OR project_id = -@projectid) AND entHandle IS NOT NULL
    UPDATE LogicalLine SET handle = dbo.fn_HexToDec(handle)
    WHERE (project_id = @projectid OR project_id = -@projectid) AND handle IS NOT NULL
    UPDATE Field SET handle = dbo.fn_HexToDec(handle), texthandle = dbo.fn_HexToDec(texthandle)
    WHERE project_id = @projectid OR project_id = -@projectid
    UPDATE WireNoText SET handle = dbo.fn_HexToDec(handle), handle2 = dbo.fn_HexToDec(handle2)
    WHERE project_id = @projectid OR project_id = -@projectid
    UPDATE SymbolBalloonGroup SET modelHandle = dbo.fn_HexToDec(modelHandle)
    WHERE project_id = @projectid AND modelHandle IS NOT NULL
    UPDATE LogicalGroupMember SET Handle = dbo.fn_HexToDec(Handle)
    WHERE project_id = @projectid AND Handle IS NOT NULL
END
GO

-- Obsolete one-off conversion: writes a Spare row for every spare device (type 'SPARE') that
-- has none yet.
CREATE PROCEDURE ConvertSpareInfo
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Spare (device_id, terminalno, terminalno_anum, project_id)
    SELECT Device.id, Device.tag, dbo.fn_GetOrderStr(Device.tag), Device.project_id
    FROM Device
    WHERE Device.type = 'SPARE' AND Device.project_id > 0
      AND Device.id NOT IN (SELECT device_id FROM Spare)
END
GO

-- One-off conversion: moves the balloon group kept on Symbol.balloongroup into
-- SymbolBalloonGroup for symbols that have no row there yet.
CREATE PROCEDURE ConvertBalloonGroup
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SymbolBalloonGroup (symbol_id, page_id, modelHandle, balloonGroup, project_id)
    SELECT Symbol.id, Symbol.page_id, Symbol.handle, Symbol.balloongroup, Symbol.project_id
    FROM Symbol
    WHERE Symbol.balloongroup IS NOT NULL AND Symbol.balloongroup <> ''
      AND Symbol.id NOT IN (SELECT symbol_id FROM SymbolBalloonGroup WHERE symbol_id IS NOT NULL)
END
GO

-- Moves the multi-user log entries with an operation code above 300 to Operation_Log.
CREATE PROCEDURE ConvertMuiltiUserLog
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Operation_Log (operationcode, objecttype, object_id, page_id, username, logtime, project_id)
    SELECT operationcode, objecttype, object_id, page_id, username, logtime, project_id
    FROM MuiltiUserLog
    WHERE operationcode > 300
    DELETE FROM MuiltiUserLog WHERE operationcode > 300
END
GO

-- As ConvertMuiltiUserLog, for one project.
CREATE PROCEDURE ConvertMuiltiUserLogByPrj
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Operation_Log (operationcode, objecttype, object_id, page_id, username, logtime, project_id)
    SELECT operationcode, objecttype, object_id, page_id, username, logtime, project_id
    FROM MuiltiUserLog
    WHERE operationcode > 300 AND project_id = @projectid
    DELETE FROM MuiltiUserLog WHERE operationcode > 300 AND project_id = @projectid
END
GO

-- Deletes an object named by its table (Project, DrawingSet, Installation, Location, Page,
-- PageFormat, ParentDevice, Device) and the descriptions it owns.
CREATE PROCEDURE DeleteObjectAndDesc
    @objectname nvarchar(255),
    @objectid int
AS
BEGIN
    SET NOCOUNT ON
    IF @objectname = 'Project'
        EXEC DeleteProject @objectid
    ELSE IF @objectname = 'DrawingSet'
        EXEC DeleteDrawingSet @objectid
    ELSE IF @objectname = 'Installation'
        EXEC DeleteInstallation @objectid
    ELSE IF @objectname = 'Location'
        EXEC DeleteLocation @objectid
    ELSE IF @objectname = 'Page'
        EXEC DeletePage @objectid
    ELSE IF @objectname = 'PageFormat'
        EXEC DeletePageFormat @objectid
    ELSE IF @objectname = 'ParentDevice'
    BEGIN
        DELETE FROM ParentDeviceAttribute WHERE parentdevice_id = @objectid
        DELETE FROM ParentDevice WHERE id = @objectid
    END
    ELSE IF @objectname = 'Device'
        DELETE FROM Device WHERE id = @objectid
    DELETE FROM Description WHERE type = @objectname AND ownerId = @objectid
END
GO
-- Copies a project (Save As): a new Project row named @destProject_name with path
-- @destProject_path, and a copy of every row of the source project (not its temporarily
-- deleted rows) in the project tables, with all ids between them renumbered. The raceway
-- (@israceway = 1) and cable-duct (@panduitwire = 1) region tables are copied when asked;
-- their other working tables are rebuilt by the routing. Returns the new project id as the
-- first column of its result.
CREATE PROCEDURE CopyProject
    @srcProject_id int,
    @destProject_name nvarchar(255),
    @destProject_path nvarchar(255),
    @israceway int = 0,
    @panduitwire int = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @dst int
    DECLARE @old int
    DECLARE @new int
    CREATE TABLE #idmap (tbl nvarchar(64) NOT NULL, oldid int NOT NULL, newid int NOT NULL)

    INSERT INTO Project (name, anum, templatename, username, date_create, version, prjpath, guid, isLock, branchlabel)
    SELECT @destProject_name, dbo.fn_GetOrderStr(@destProject_name), templatename, username, GETDATE(), version,
        @destProject_path, CAST(NEWID() AS nvarchar(50)), 0, branchlabel
    FROM Project
    WHERE id = @srcProject_id
    SET @dst = SCOPE_IDENTITY()
    IF @dst IS NULL
    BEGIN
        DROP TABLE #idmap
        SELECT 0 AS newprojectid
        RETURN 0
    END
    -- DrawingSet
    SET @old = NULL
    SELECT @old = MIN(id) FROM DrawingSet WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO DrawingSet (name, anum, serialno, project_id)
        SELECT name, anum, serialno, @dst FROM DrawingSet WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('DrawingSet', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM DrawingSet WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Installation
    SET @old = NULL
    SELECT @old = MIN(id) FROM Installation WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Installation (name, anum, IsEnclosure, EnclosureAlias, project_id)
        SELECT name, anum, IsEnclosure, EnclosureAlias, @dst FROM Installation WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Installation', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Installation WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Location
    SET @old = NULL
    SELECT @old = MIN(id) FROM Location WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Location (name, anum, installation_id, IsEnclosure, EnclosureAlias, project_id)
        SELECT name, anum, installation_id, IsEnclosure, EnclosureAlias, @dst FROM Location WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Location', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Location WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- PageFormat
    SET @old = NULL
    SELECT @old = MIN(id) FROM PageFormat WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO PageFormat (name, settings, refid, project_id)
        SELECT name, settings, refid, @dst FROM PageFormat WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('PageFormat', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM PageFormat WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Page
    SET @old = NULL
    SELECT @old = MIN(id) FROM Page WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Page (name, installation_id, location_id, document_id, pageMode, fileName, date_created, pageFormat_id, titleblock, scale, username, state, date_modify, drawingFile_id, [mod], project_id)
        SELECT name, installation_id, location_id, document_id, pageMode, fileName, date_created, pageFormat_id, titleblock, scale, username, state, date_modify, drawingFile_id, [mod], @dst FROM Page WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Page', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Page WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Field
    SET @old = NULL
    SELECT @old = MIN(id) FROM Field WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Field (name, x1, y1, x2, y2, page_id, parent_field_id, installation_id, location_id, handle, texthandle, saveflag, project_id)
        SELECT name, x1, y1, x2, y2, page_id, parent_field_id, installation_id, location_id, handle, texthandle, saveflag, @dst FROM Field WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Field', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Field WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- ParentDevice
    SET @old = NULL
    SELECT @old = MIN(id) FROM ParentDevice WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO ParentDevice (name, anum, ismanual, installation_id, location_id, userflag, saveflag, project_id)
        SELECT name, anum, ismanual, installation_id, location_id, userflag, saveflag, @dst FROM ParentDevice WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('ParentDevice', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM ParentDevice WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- ParentDeviceAttribute
    SET @old = NULL
    SELECT @old = MIN(id) FROM ParentDeviceAttribute WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO ParentDeviceAttribute (name, parentdevice_id, value, lanno, project_id)
        SELECT name, parentdevice_id, value, lanno, @dst FROM ParentDeviceAttribute WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('ParentDeviceAttribute', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM ParentDeviceAttribute WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- DevInfo
    SET @old = NULL
    SELECT @old = MIN(id) FROM DevInfo WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO DevInfo (devFamily, devDesc, devFamilyXML, devSymName, anum, date_modify, file_id, potentialgroup, project_id)
        SELECT devFamily, devDesc, devFamilyXML, devSymName, anum, date_modify, file_id, potentialgroup, @dst FROM DevInfo WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('DevInfo', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM DevInfo WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- BlkInfo
    SET @old = NULL
    SELECT @old = MIN(id) FROM BlkInfo WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO BlkInfo (blkname, anum, blkdesc, type, blkSymXML, date_modify, drawingfile_id, potentialgroup, project_id)
        SELECT blkname, anum, blkdesc, type, blkSymXML, date_modify, drawingfile_id, potentialgroup, @dst FROM BlkInfo WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('BlkInfo', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM BlkInfo WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Device
    SET @old = NULL
    SELECT @old = MIN(id) FROM Device WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Device (name, parent_device_id, devicefamily, type, devinfo_id, serialno, tag, uuid, saveflag, project_id)
        SELECT name, parent_device_id, devicefamily, type, devinfo_id, serialno, tag, uuid, saveflag, @dst FROM Device WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Device', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Device WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Symbol
    SET @old = NULL
    SELECT @old = MIN(id) FROM Symbol WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Symbol (name, type, subtype, x, y, page_id, corename, device_id, field_id, pagecolumn, zone, line_no, drawingmode, handle, terminalno, tmlno_anum, scalex, scaley, mirror, angle, blkinfo_id, balloongroup, uuid, saveflag, [mod], wirelinkgroup, project_id)
        SELECT name, type, subtype, x, y, page_id, corename, device_id, field_id, pagecolumn, zone, line_no, drawingmode, handle, terminalno, tmlno_anum, scalex, scaley, mirror, angle, blkinfo_id, balloongroup, uuid, saveflag, [mod], wirelinkgroup, @dst FROM Symbol WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Symbol', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Symbol WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- SymbolCP
    SET @old = NULL
    SELECT @old = MIN(id) FROM SymbolCP WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO SymbolCP (name, x, y, type, symbol_id, entHandle, config, PagePotential_id, xmldata, terminalstriptext, saveflag, project_id)
        SELECT name, x, y, type, symbol_id, entHandle, config, PagePotential_id, xmldata, terminalstriptext, saveflag, @dst FROM SymbolCP WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('SymbolCP', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM SymbolCP WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- SymbolAttribute
    SET @old = NULL
    SELECT @old = MIN(id) FROM SymbolAttribute WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO SymbolAttribute (name, symbol_id, type, value, lanno, subType, visible, saveflag, project_id)
        SELECT name, symbol_id, type, value, lanno, subType, visible, saveflag, @dst FROM SymbolAttribute WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('SymbolAttribute', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM SymbolAttribute WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- SymbolPartNo
    SET @old = NULL
    SELECT @old = MIN(id) FROM SymbolPartNo WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO SymbolPartNo (symbol_id, partnumber, quantity, saveflag, project_id)
        SELECT symbol_id, partnumber, quantity, saveflag, @dst FROM SymbolPartNo WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('SymbolPartNo', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM SymbolPartNo WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- SymbolBalloonGroup
    SET @old = NULL
    SELECT @old = MIN(id) FROM SymbolBalloonGroup WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO SymbolBalloonGroup (symbol_id, page_id, modelHandle, balloonGroup, project_id)
        SELECT symbol_id, page_id, modelHandle, balloonGroup, @dst FROM SymbolBalloonGroup WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('SymbolBalloonGroup', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM SymbolBalloonGroup WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- CrossRefSymbol
    SET @old = NULL
    SELECT @old = MIN(id) FROM CrossRefSymbol WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO CrossRefSymbol (name, isabs, x, y, type, subtype, paras, refsymbol_id, tosymbol_id, device_id, page_id, attname, attvalue, saveflag, [mod], project_id)
        SELECT name, isabs, x, y, type, subtype, paras, refsymbol_id, tosymbol_id, device_id, page_id, attname, attvalue, saveflag, [mod], @dst FROM CrossRefSymbol WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('CrossRefSymbol', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM CrossRefSymbol WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- TempPotential
    SET @old = NULL
    SELECT @old = MIN(id) FROM TempPotential WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO TempPotential (refid, project_id)
        SELECT refid, @dst FROM TempPotential WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('TempPotential', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM TempPotential WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- WireProperty
    SET @old = NULL
    SELECT @old = MIN(id) FROM WireProperty WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO WireProperty (lineuse, gauge, color, type, voltage, linecurrent, partnumber, user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, SDWLength, SDWPath, SDWBranchLabel, SDWPathHandles, uuid, project_id)
        SELECT lineuse, gauge, color, type, voltage, linecurrent, partnumber, user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, SDWLength, SDWPath, SDWBranchLabel, SDWPathHandles, uuid, @dst FROM WireProperty WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('WireProperty', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM WireProperty WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- LogicalLine
    SET @old = NULL
    SELECT @old = MIN(id) FROM LogicalLine WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO LogicalLine (x1, y1, x2, y2, page_id, potential_id, branch_id, PagePotential_id, PageBranch_id, wireproperty_id, cable_id, type, drawingmode, style, color, handle, bias, layer, rightabout, saveflag, project_id)
        SELECT x1, y1, x2, y2, page_id, potential_id, branch_id, PagePotential_id, PageBranch_id, wireproperty_id, cable_id, type, drawingmode, style, color, handle, bias, layer, rightabout, saveflag, @dst FROM LogicalLine WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('LogicalLine', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM LogicalLine WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Branch
    SET @old = NULL
    SELECT @old = MIN(id) FROM Branch WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Branch (group_index, potential_id, cp1_id, cp2_id, isforce, page_id, wirenotext_id, wireproperty_id, ingroup_index, project_id)
        SELECT group_index, potential_id, cp1_id, cp2_id, isforce, page_id, wirenotext_id, wireproperty_id, ingroup_index, @dst FROM Branch WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Branch', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Branch WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- PageBranch
    SET @old = NULL
    SELECT @old = MIN(id) FROM PageBranch WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO PageBranch (PagePotential_id, page_id, cp1_id, cp2_id, group_index, isforce, refid, project_id)
        SELECT PagePotential_id, page_id, cp1_id, cp2_id, group_index, isforce, refid, @dst FROM PageBranch WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('PageBranch', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM PageBranch WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- WireNoText
    SET @old = NULL
    SELECT @old = MIN(id) FROM WireNoText WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO WireNoText (name, IsManual, tag, anum, branchlabel, installation_id, location_id, page_id, handle, handle2, logicalline_id, lineuse, gauge, color, type, voltage, linecurrent, partnumber, user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, SDWLength, SDWPath, SDWBranchLabel, SDWPathHandles, project_id)
        SELECT name, IsManual, tag, anum, branchlabel, installation_id, location_id, page_id, handle, handle2, logicalline_id, lineuse, gauge, color, type, voltage, linecurrent, partnumber, user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, SDWLength, SDWPath, SDWBranchLabel, SDWPathHandles, @dst FROM WireNoText WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('WireNoText', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM WireNoText WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- ForceConnection
    SET @old = NULL
    SELECT @old = MIN(id) FROM ForceConnection WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO ForceConnection (cp1_id, cp2_id, line_id, cable_id, IsRacewayResult, project_id)
        SELECT cp1_id, cp2_id, line_id, cable_id, IsRacewayResult, @dst FROM ForceConnection WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('ForceConnection', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM ForceConnection WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- ForceConnection_GroupIndex
    SET @old = NULL
    SELECT @old = MIN(id) FROM ForceConnection_GroupIndex WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO ForceConnection_GroupIndex (cp1_id, cp2_id, IsRacewayResult, project_id)
        SELECT cp1_id, cp2_id, IsRacewayResult, @dst FROM ForceConnection_GroupIndex WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('ForceConnection_GroupIndex', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM ForceConnection_GroupIndex WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- TerminalJumper
    SET @old = NULL
    SELECT @old = MIN(id) FROM TerminalJumper WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO TerminalJumper (name, cp1_id, cp2_id, isauto, project_id)
        SELECT name, cp1_id, cp2_id, isauto, @dst FROM TerminalJumper WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('TerminalJumper', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM TerminalJumper WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Description
    SET @old = NULL
    SELECT @old = MIN(id) FROM Description WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Description (name, description, lanno, type, ownerId, serialno, project_id)
        SELECT name, description, lanno, type, ownerId, serialno, @dst FROM Description WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Description', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Description WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- PendingCommand
    SET @old = NULL
    SELECT @old = MIN(id) FROM PendingCommand WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO PendingCommand (name, para1, para2, frompage_id, topage_id, project_id)
        SELECT name, para1, para2, frompage_id, topage_id, @dst FROM PendingCommand WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('PendingCommand', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM PendingCommand WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Device_PartNumber
    SET @old = NULL
    SELECT @old = MIN(id) FROM Device_PartNumber WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Device_PartNumber (device_id, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, project_id)
        SELECT device_id, partnumber, quantity, mainpartnoflag, balloon, bomflag, saveflag, @dst FROM Device_PartNumber WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Device_PartNumber', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Device_PartNumber WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- Device_ACKPartNumber
    SET @old = NULL
    SELECT @old = MIN(id) FROM Device_ACKPartNumber WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO Device_ACKPartNumber (devicepartnumber_id, ack_name, partnumber, balloon, project_id)
        SELECT devicepartnumber_id, ack_name, partnumber, balloon, @dst FROM Device_ACKPartNumber WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('Device_ACKPartNumber', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM Device_ACKPartNumber WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- PartNumberData
    SET @old = NULL
    SELECT @old = MIN(id) FROM PartNumberData WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO PartNumberData (PartNumber, Percent_Spare, Added_Spare, balloon, installation_id, location_id, project_id)
        SELECT PartNumber, Percent_Spare, Added_Spare, balloon, installation_id, location_id, @dst FROM PartNumberData WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('PartNumberData', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM PartNumberData WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- RevProject
    SET @old = NULL
    SELECT @old = MIN(id) FROM RevProject WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO RevProject (revno, username, checkedby, checked_date, date_created, date_completed, date_modified, shortdesc, longdesc, removeflag, revfile, iscurrent, project_id)
        SELECT revno, username, checkedby, checked_date, date_created, date_completed, date_modified, shortdesc, longdesc, removeflag, revfile, iscurrent, @dst FROM RevProject WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('RevProject', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM RevProject WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- RevPage
    SET @old = NULL
    SELECT @old = MIN(id) FROM RevPage WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO RevPage (revno, username, date_created, date_modified, shortdesc, longdesc, modifytype, prjrevno, page_id, oldpage_id, removeflag, project_id)
        SELECT revno, username, date_created, date_modified, shortdesc, longdesc, modifytype, prjrevno, page_id, oldpage_id, removeflag, @dst FROM RevPage WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('RevPage', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM RevPage WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- LogicalGroup
    SET @old = NULL
    SELECT @old = MIN(id) FROM LogicalGroup WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO LogicalGroup (Name, GroupType, UniqueName, Container, page_id, project_id)
        SELECT Name, GroupType, UniqueName, Container, page_id, @dst FROM LogicalGroup WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('LogicalGroup', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM LogicalGroup WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- LogicalGroupMember
    SET @old = NULL
    SELECT @old = MIN(id) FROM LogicalGroupMember WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO LogicalGroupMember (Handle, logicalgroup_id, page_id, project_id)
        SELECT Handle, logicalgroup_id, page_id, @dst FROM LogicalGroupMember WHERE id = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('LogicalGroupMember', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(id) FROM LogicalGroupMember WHERE project_id = @srcProject_id AND id > @old
        SET @old = @new
    END
    -- SL_SymbolEx
    SET @old = NULL
    SELECT @old = MIN(ID) FROM SL_SymbolEx WHERE project_id = @srcProject_id
    WHILE @old IS NOT NULL
    BEGIN
        INSERT INTO SL_SymbolEx (Symbol_ID, IsCopyConstrDrwToPro, project_id)
        SELECT Symbol_ID, IsCopyConstrDrwToPro, @dst FROM SL_SymbolEx WHERE ID = @old
        SET @new = SCOPE_IDENTITY()
        INSERT INTO #idmap (tbl, oldid, newid) VALUES ('SL_SymbolEx', @old, @new)
        SET @new = NULL
        SELECT @new = MIN(ID) FROM SL_SymbolEx WHERE project_id = @srcProject_id AND ID > @old
        SET @old = @new
    END
    -- Tables without an id
    INSERT INTO Core (device_id, corename, coretag, project_id)
    SELECT device_id, corename, coretag, @dst FROM Core WHERE project_id = @srcProject_id
    INSERT INTO PageLink (symbolcp_id, symbol_id, device_id, parent_device_id, type, group_name, cable_symbol_id, wirenotext_id, layer, targetcp_id, pagepotential_id, page_id, project_id)
    SELECT symbolcp_id, symbol_id, device_id, parent_device_id, type, group_name, cable_symbol_id, wirenotext_id, layer, targetcp_id, pagepotential_id, page_id, @dst FROM PageLink WHERE project_id = @srcProject_id
    INSERT INTO Parent_Child (node1_id, node2_id, movetype, project_id)
    SELECT node1_id, node2_id, movetype, @dst FROM Parent_Child WHERE project_id = @srcProject_id
    INSERT INTO SingalPointCPs (cp_id, project_id)
    SELECT cp_id, @dst FROM SingalPointCPs WHERE project_id = @srcProject_id
    INSERT INTO PartNumber (part_number, Equipment_Number, IsEquipment, Quantity_Per_Unit, Category, Manufacturer, URL, Catalog_Number, Supplier, Part_Type, Use_Unit, Order_Unit, Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, X, Y, Z, Weight, Power_Consumption, Diameter, Location, Selling_Price, Buying_Price, Discount, Assembly_Time, Wiring_Time, Hour_Cost, Additional_Part, Date_Created, Date_Modified, Device_Family, Attribute_Text, Single_Wire_Connection, Schematic_Symbol, Layout_Symbol, Hydraulic_Symbol, Pneumatic_Symbol, Wire_Diagram_Symbol, Single_Line_Symbol, Graphical_Plan_Symbol, Percent_Spare, Macro_List, Symbol_3D_Layout, Discipline, Label_Prefix, Balloon_No, user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, user11, user12, user13, user14, user15, user16, user17, user18, user19, user20, user21, user22, user23, user24, user25, user26, user27, user28, user29, user30, user31, user32, user33, user34, user35, user36, user37, user38, user39, user40, user41, user42, user43, user44, user45, memo1, memo2, memo3, memo4, memo5, project_id)
    SELECT part_number, Equipment_Number, IsEquipment, Quantity_Per_Unit, Category, Manufacturer, URL, Catalog_Number, Supplier, Part_Type, Use_Unit, Order_Unit, Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, X, Y, Z, Weight, Power_Consumption, Diameter, Location, Selling_Price, Buying_Price, Discount, Assembly_Time, Wiring_Time, Hour_Cost, Additional_Part, Date_Created, Date_Modified, Device_Family, Attribute_Text, Single_Wire_Connection, Schematic_Symbol, Layout_Symbol, Hydraulic_Symbol, Pneumatic_Symbol, Wire_Diagram_Symbol, Single_Line_Symbol, Graphical_Plan_Symbol, Percent_Spare, Macro_List, Symbol_3D_Layout, Discipline, Label_Prefix, Balloon_No, user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, user11, user12, user13, user14, user15, user16, user17, user18, user19, user20, user21, user22, user23, user24, user25, user26, user27, user28, user29, user30, user31, user32, user33, user34, user35, user36, user37, user38, user39, user40, user41, user42, user43, user44, user45, memo1, memo2, memo3, memo4, memo5, @dst FROM PartNumber WHERE project_id = @srcProject_id
    INSERT INTO Spare (device_id, terminalno, terminalno_anum, corename, subtype, target1, target2, t1id, t2id, t1jumpertype, t2jumpertype, project_id)
    SELECT device_id, terminalno, terminalno_anum, corename, subtype, target1, target2, t1id, t2id, t1jumpertype, t2jumpertype, @dst FROM Spare WHERE project_id = @srcProject_id
    INSERT INTO SL_AccessoryKit_Prj (ACK_name, Part_Number, Quantity, Fixed_Variable, Grouped_by, Report, Report_chapter, Category, Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, project_id)
    SELECT ACK_name, Part_Number, Quantity, Fixed_Variable, Grouped_by, Report, Report_chapter, Category, Detailed_Description1, Detailed_Description2, Detailed_Description3, Detailed_Description4, Detailed_Description5, @dst FROM SL_AccessoryKit_Prj WHERE project_id = @srcProject_id
    IF @israceway = 1
    BEGIN
        INSERT INTO RW_Int_Region (handle, ProjectId) SELECT handle, @dst FROM RW_Int_Region WHERE ProjectId = @srcProject_id
        INSERT INTO RW_Int_LinkWay (handle, ProjectId) SELECT handle, @dst FROM RW_Int_LinkWay WHERE ProjectId = @srcProject_id
    END
    IF @panduitwire = 1
    BEGIN
        INSERT INTO PD_WirePath (ProjectID) SELECT @dst FROM PD_WirePath WHERE ProjectID = @srcProject_id
    END

    -- Point the copied references at the copied rows.
    UPDATE Location SET installation_id = (SELECT newid FROM #idmap WHERE tbl = 'Installation' AND oldid = Location.installation_id)
    WHERE project_id = @dst AND installation_id IS NOT NULL
    UPDATE Page SET installation_id = (SELECT newid FROM #idmap WHERE tbl = 'Installation' AND oldid = Page.installation_id)
    WHERE project_id = @dst AND installation_id IS NOT NULL
    UPDATE Page SET location_id = (SELECT newid FROM #idmap WHERE tbl = 'Location' AND oldid = Page.location_id)
    WHERE project_id = @dst AND location_id IS NOT NULL
    UPDATE Page SET document_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'DrawingSet' AND oldid = Page.document_id), document_id)
    WHERE project_id = @dst AND document_id IS NOT NULL
    UPDATE Page SET pageFormat_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'PageFormat' AND oldid = Page.pageFormat_id), pageFormat_id)
    WHERE project_id = @dst AND pageFormat_id IS NOT NULL
    UPDATE Field SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = Field.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE Field SET parent_field_id = (SELECT newid FROM #idmap WHERE tbl = 'Field' AND oldid = Field.parent_field_id)
    WHERE project_id = @dst AND parent_field_id IS NOT NULL
    UPDATE Field SET installation_id = (SELECT newid FROM #idmap WHERE tbl = 'Installation' AND oldid = Field.installation_id)
    WHERE project_id = @dst AND installation_id IS NOT NULL
    UPDATE Field SET location_id = (SELECT newid FROM #idmap WHERE tbl = 'Location' AND oldid = Field.location_id)
    WHERE project_id = @dst AND location_id IS NOT NULL
    UPDATE ParentDevice SET installation_id = (SELECT newid FROM #idmap WHERE tbl = 'Installation' AND oldid = ParentDevice.installation_id)
    WHERE project_id = @dst AND installation_id IS NOT NULL
    UPDATE ParentDevice SET location_id = (SELECT newid FROM #idmap WHERE tbl = 'Location' AND oldid = ParentDevice.location_id)
    WHERE project_id = @dst AND location_id IS NOT NULL
    UPDATE ParentDeviceAttribute SET parentdevice_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'ParentDevice' AND oldid = ParentDeviceAttribute.parentdevice_id), parentdevice_id)
    WHERE project_id = @dst AND parentdevice_id IS NOT NULL
    UPDATE Device SET parent_device_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'ParentDevice' AND oldid = Device.parent_device_id), parent_device_id)
    WHERE project_id = @dst AND parent_device_id IS NOT NULL
    UPDATE Device SET devinfo_id = (SELECT newid FROM #idmap WHERE tbl = 'DevInfo' AND oldid = Device.devinfo_id)
    WHERE project_id = @dst AND devinfo_id IS NOT NULL
    UPDATE Symbol SET page_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = Symbol.page_id), page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE Symbol SET device_id = (SELECT newid FROM #idmap WHERE tbl = 'Device' AND oldid = Symbol.device_id)
    WHERE project_id = @dst AND device_id IS NOT NULL
    UPDATE Symbol SET field_id = (SELECT newid FROM #idmap WHERE tbl = 'Field' AND oldid = Symbol.field_id)
    WHERE project_id = @dst AND field_id IS NOT NULL
    UPDATE Symbol SET blkinfo_id = (SELECT newid FROM #idmap WHERE tbl = 'BlkInfo' AND oldid = Symbol.blkinfo_id)
    WHERE project_id = @dst AND blkinfo_id IS NOT NULL
    UPDATE SymbolCP SET symbol_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = SymbolCP.symbol_id), symbol_id)
    WHERE project_id = @dst AND symbol_id IS NOT NULL
    UPDATE SymbolAttribute SET symbol_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = SymbolAttribute.symbol_id), symbol_id)
    WHERE project_id = @dst AND symbol_id IS NOT NULL
    UPDATE SymbolPartNo SET symbol_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = SymbolPartNo.symbol_id), symbol_id)
    WHERE project_id = @dst AND symbol_id IS NOT NULL
    UPDATE SymbolBalloonGroup SET symbol_id = (SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = SymbolBalloonGroup.symbol_id)
    WHERE project_id = @dst AND symbol_id IS NOT NULL
    UPDATE SymbolBalloonGroup SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = SymbolBalloonGroup.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE CrossRefSymbol SET refsymbol_id = (SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = CrossRefSymbol.refsymbol_id)
    WHERE project_id = @dst AND refsymbol_id IS NOT NULL
    UPDATE CrossRefSymbol SET tosymbol_id = (SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = CrossRefSymbol.tosymbol_id)
    WHERE project_id = @dst AND tosymbol_id IS NOT NULL
    UPDATE CrossRefSymbol SET device_id = (SELECT newid FROM #idmap WHERE tbl = 'Device' AND oldid = CrossRefSymbol.device_id)
    WHERE project_id = @dst AND device_id IS NOT NULL
    UPDATE CrossRefSymbol SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = CrossRefSymbol.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE LogicalLine SET page_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = LogicalLine.page_id), page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE LogicalLine SET potential_id = (SELECT newid FROM #idmap WHERE tbl = 'TempPotential' AND oldid = LogicalLine.potential_id)
    WHERE project_id = @dst AND potential_id IS NOT NULL
    UPDATE LogicalLine SET branch_id = (SELECT newid FROM #idmap WHERE tbl = 'Branch' AND oldid = LogicalLine.branch_id)
    WHERE project_id = @dst AND branch_id IS NOT NULL
    UPDATE LogicalLine SET PageBranch_id = (SELECT newid FROM #idmap WHERE tbl = 'PageBranch' AND oldid = LogicalLine.PageBranch_id)
    WHERE project_id = @dst AND PageBranch_id IS NOT NULL
    UPDATE LogicalLine SET wireproperty_id = (SELECT newid FROM #idmap WHERE tbl = 'WireProperty' AND oldid = LogicalLine.wireproperty_id)
    WHERE project_id = @dst AND wireproperty_id IS NOT NULL
    UPDATE LogicalLine SET cable_id = (SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = LogicalLine.cable_id)
    WHERE project_id = @dst AND cable_id IS NOT NULL
    UPDATE Branch SET potential_id = (SELECT newid FROM #idmap WHERE tbl = 'TempPotential' AND oldid = Branch.potential_id)
    WHERE project_id = @dst AND potential_id IS NOT NULL
    UPDATE Branch SET cp1_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = Branch.cp1_id), cp1_id)
    WHERE project_id = @dst AND cp1_id IS NOT NULL
    UPDATE Branch SET cp2_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = Branch.cp2_id), cp2_id)
    WHERE project_id = @dst AND cp2_id IS NOT NULL
    UPDATE Branch SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = Branch.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE Branch SET wirenotext_id = (SELECT newid FROM #idmap WHERE tbl = 'WireNoText' AND oldid = Branch.wirenotext_id)
    WHERE project_id = @dst AND wirenotext_id IS NOT NULL
    UPDATE Branch SET wireproperty_id = (SELECT newid FROM #idmap WHERE tbl = 'WireProperty' AND oldid = Branch.wireproperty_id)
    WHERE project_id = @dst AND wireproperty_id IS NOT NULL
    UPDATE PageBranch SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = PageBranch.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE PageBranch SET cp1_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = PageBranch.cp1_id), cp1_id)
    WHERE project_id = @dst AND cp1_id IS NOT NULL
    UPDATE PageBranch SET cp2_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = PageBranch.cp2_id), cp2_id)
    WHERE project_id = @dst AND cp2_id IS NOT NULL
    UPDATE WireNoText SET installation_id = (SELECT newid FROM #idmap WHERE tbl = 'Installation' AND oldid = WireNoText.installation_id)
    WHERE project_id = @dst AND installation_id IS NOT NULL
    UPDATE WireNoText SET location_id = (SELECT newid FROM #idmap WHERE tbl = 'Location' AND oldid = WireNoText.location_id)
    WHERE project_id = @dst AND location_id IS NOT NULL
    UPDATE WireNoText SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = WireNoText.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE WireNoText SET logicalline_id = (SELECT newid FROM #idmap WHERE tbl = 'LogicalLine' AND oldid = WireNoText.logicalline_id)
    WHERE project_id = @dst AND logicalline_id IS NOT NULL
    UPDATE ForceConnection SET cp1_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = ForceConnection.cp1_id), cp1_id)
    WHERE project_id = @dst AND cp1_id IS NOT NULL
    UPDATE ForceConnection SET cp2_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = ForceConnection.cp2_id), cp2_id)
    WHERE project_id = @dst AND cp2_id IS NOT NULL
    UPDATE ForceConnection SET line_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'LogicalLine' AND oldid = ForceConnection.line_id), line_id)
    WHERE project_id = @dst AND line_id IS NOT NULL
    UPDATE ForceConnection SET cable_id = (SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = ForceConnection.cable_id)
    WHERE project_id = @dst AND cable_id IS NOT NULL
    UPDATE ForceConnection_GroupIndex SET cp1_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = ForceConnection_GroupIndex.cp1_id), cp1_id)
    WHERE project_id = @dst AND cp1_id IS NOT NULL
    UPDATE ForceConnection_GroupIndex SET cp2_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = ForceConnection_GroupIndex.cp2_id), cp2_id)
    WHERE project_id = @dst AND cp2_id IS NOT NULL
    UPDATE TerminalJumper SET cp1_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = TerminalJumper.cp1_id), cp1_id)
    WHERE project_id = @dst AND cp1_id IS NOT NULL
    UPDATE TerminalJumper SET cp2_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = TerminalJumper.cp2_id), cp2_id)
    WHERE project_id = @dst AND cp2_id IS NOT NULL
    UPDATE PendingCommand SET topage_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = PendingCommand.topage_id)
    WHERE project_id = @dst AND topage_id IS NOT NULL
    UPDATE Device_PartNumber SET device_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Device' AND oldid = Device_PartNumber.device_id), device_id)
    WHERE project_id = @dst AND device_id IS NOT NULL
    UPDATE Device_ACKPartNumber SET devicepartnumber_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Device_PartNumber' AND oldid = Device_ACKPartNumber.devicepartnumber_id), devicepartnumber_id)
    WHERE project_id = @dst AND devicepartnumber_id IS NOT NULL
    UPDATE PartNumberData SET installation_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Installation' AND oldid = PartNumberData.installation_id), installation_id)
    WHERE project_id = @dst AND installation_id IS NOT NULL
    UPDATE PartNumberData SET location_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Location' AND oldid = PartNumberData.location_id), location_id)
    WHERE project_id = @dst AND location_id IS NOT NULL
    UPDATE RevPage SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = RevPage.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE RevPage SET oldpage_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = RevPage.oldpage_id)
    WHERE project_id = @dst AND oldpage_id IS NOT NULL
    UPDATE LogicalGroup SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = LogicalGroup.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE LogicalGroupMember SET logicalgroup_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'LogicalGroup' AND oldid = LogicalGroupMember.logicalgroup_id), logicalgroup_id)
    WHERE project_id = @dst AND logicalgroup_id IS NOT NULL
    UPDATE LogicalGroupMember SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = LogicalGroupMember.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE SL_SymbolEx SET Symbol_ID = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = SL_SymbolEx.Symbol_ID), Symbol_ID)
    WHERE project_id = @dst AND Symbol_ID IS NOT NULL
    UPDATE Core SET device_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Device' AND oldid = Core.device_id), device_id)
    WHERE project_id = @dst AND device_id IS NOT NULL
    UPDATE PageLink SET symbolcp_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = PageLink.symbolcp_id), symbolcp_id)
    WHERE project_id = @dst AND symbolcp_id IS NOT NULL
    UPDATE PageLink SET symbol_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = PageLink.symbol_id), symbol_id)
    WHERE project_id = @dst AND symbol_id IS NOT NULL
    UPDATE PageLink SET device_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Device' AND oldid = PageLink.device_id), device_id)
    WHERE project_id = @dst AND device_id IS NOT NULL
    UPDATE PageLink SET parent_device_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'ParentDevice' AND oldid = PageLink.parent_device_id), parent_device_id)
    WHERE project_id = @dst AND parent_device_id IS NOT NULL
    UPDATE PageLink SET cable_symbol_id = (SELECT newid FROM #idmap WHERE tbl = 'Symbol' AND oldid = PageLink.cable_symbol_id)
    WHERE project_id = @dst AND cable_symbol_id IS NOT NULL
    UPDATE PageLink SET wirenotext_id = (SELECT newid FROM #idmap WHERE tbl = 'WireNoText' AND oldid = PageLink.wirenotext_id)
    WHERE project_id = @dst AND wirenotext_id IS NOT NULL
    UPDATE PageLink SET targetcp_id = (SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = PageLink.targetcp_id)
    WHERE project_id = @dst AND targetcp_id IS NOT NULL
    UPDATE PageLink SET page_id = (SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = PageLink.page_id)
    WHERE project_id = @dst AND page_id IS NOT NULL
    UPDATE Parent_Child SET node1_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = Parent_Child.node1_id), node1_id)
    WHERE project_id = @dst AND node1_id IS NOT NULL
    UPDATE Parent_Child SET node2_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = Parent_Child.node2_id), node2_id)
    WHERE project_id = @dst AND node2_id IS NOT NULL
    UPDATE SingalPointCPs SET cp_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'SymbolCP' AND oldid = SingalPointCPs.cp_id), cp_id)
    WHERE project_id = @dst AND cp_id IS NOT NULL
    UPDATE Spare SET device_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Device' AND oldid = Spare.device_id), device_id)
    WHERE project_id = @dst AND device_id IS NOT NULL
    UPDATE PendingCommand SET frompage_id = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = PendingCommand.frompage_id), frompage_id)
    WHERE project_id = @dst AND frompage_id > 0
    UPDATE PendingCommand SET frompage_id = -COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = -PendingCommand.frompage_id), -frompage_id)
    WHERE project_id = @dst AND frompage_id < 0
    -- Descriptions: the owner table is named by type; a negative owner is a negated page id and
    -- a page id sits in serialno when the owner is not positive.
    UPDATE Description SET serialno = COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = Description.serialno), serialno)
    WHERE project_id = @dst AND ownerId <= 0 AND serialno > 0
    UPDATE Description SET ownerId = @dst WHERE project_id = @dst AND type = 'Project'
    UPDATE Description SET ownerId = -COALESCE((SELECT newid FROM #idmap WHERE tbl = 'Page' AND oldid = -Description.ownerId), -ownerId)
    WHERE project_id = @dst AND type <> 'Project' AND ownerId <= -1
    UPDATE Description SET ownerId = COALESCE((SELECT newid FROM #idmap WHERE tbl = Description.type AND oldid = Description.ownerId), ownerId)
    WHERE project_id = @dst AND type <> 'Project' AND ownerId > 0

    DROP TABLE #idmap
    SELECT @dst AS newprojectid
END
GO

/* ---- Bulk insert, update and delete (BulkInsert.cs) ---------------------------------- */

-- Insert<Table>Table adds the rows of @inputTable with new ids and returns the new ids in the
-- order of the rows; InsertR<Table>Table keeps the ids it is given and returns them.
-- Update<Table>Table sets, in the rows matched on id, only the columns named in @fieldNameTable.
-- Delete<Table>Table removes the rows whose ids are in @inputTable.

CREATE PROCEDURE InsertPageLinkTable
    @inputTable PageLinkTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PageLink (symbolcp_id, symbol_id, device_id, parent_device_id, type, group_name, cable_symbol_id,
        wirenotext_id, layer, targetcp_id, pagepotential_id, page_id, project_id)
    SELECT symbolcp_id, symbol_id, device_id, parent_device_id, type, group_name, cable_symbol_id,
        wirenotext_id, layer, targetcp_id, pagepotential_id, page_id, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertTerminalJumperTable
    @inputTable TerminalJumperTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO TerminalJumper (name, cp1_id, cp2_id, isauto, project_id)
    OUTPUT inserted.id
    SELECT name, cp1_id, cp2_id, isauto, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertRTerminalJumperTable
    @inputTable TerminalJumperTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    SET IDENTITY_INSERT TerminalJumper ON
    INSERT INTO TerminalJumper (id, name, cp1_id, cp2_id, isauto, project_id)
    OUTPUT inserted.id
    SELECT id, name, cp1_id, cp2_id, isauto, project_id
    FROM @inputTable
    SET IDENTITY_INSERT TerminalJumper OFF
END
GO

CREATE PROCEDURE UpdateTerminalJumperTable
    @inputTable TerminalJumperTableType READONLY,
    @fieldNameTable FieldNameTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    UPDATE TerminalJumper SET
        name = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'name') THEN i.name ELSE TerminalJumper.name END,
        cp1_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cp1_id') THEN i.cp1_id ELSE TerminalJumper.cp1_id END,
        cp2_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cp2_id') THEN i.cp2_id ELSE TerminalJumper.cp2_id END,
        isauto = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'isauto') THEN i.isauto ELSE TerminalJumper.isauto END,
        project_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'project_id') THEN i.project_id ELSE TerminalJumper.project_id END
    FROM TerminalJumper INNER JOIN @inputTable i ON i.id = TerminalJumper.id
END
GO

CREATE PROCEDURE DeleteTerminalJumperTable
    @inputTable IDTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM TerminalJumper WHERE id IN (SELECT id FROM @inputTable)
END
GO

CREATE PROCEDURE InsertForceConnectionTable
    @inputTable ForceConnectionTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO ForceConnection (cp1_id, cp2_id, line_id, cable_id, IsRacewayResult, project_id)
    OUTPUT inserted.id
    SELECT cp1_id, cp2_id, line_id, cable_id, IsRacewayResult, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertRForceConnectionTable
    @inputTable ForceConnectionTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    SET IDENTITY_INSERT ForceConnection ON
    INSERT INTO ForceConnection (id, cp1_id, cp2_id, line_id, cable_id, IsRacewayResult, project_id)
    OUTPUT inserted.id
    SELECT id, cp1_id, cp2_id, line_id, cable_id, IsRacewayResult, project_id
    FROM @inputTable
    SET IDENTITY_INSERT ForceConnection OFF
END
GO

CREATE PROCEDURE UpdateForceConnectionTable
    @inputTable ForceConnectionTableType READONLY,
    @fieldNameTable FieldNameTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    UPDATE ForceConnection SET
        cp1_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cp1_id') THEN i.cp1_id ELSE ForceConnection.cp1_id END,
        cp2_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cp2_id') THEN i.cp2_id ELSE ForceConnection.cp2_id END,
        line_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'line_id') THEN i.line_id ELSE ForceConnection.line_id END,
        cable_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cable_id') THEN i.cable_id ELSE ForceConnection.cable_id END,
        IsRacewayResult = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'IsRacewayResult') THEN i.IsRacewayResult ELSE ForceConnection.IsRacewayResult END,
        project_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'project_id') THEN i.project_id ELSE ForceConnection.project_id END
    FROM ForceConnection INNER JOIN @inputTable i ON i.id = ForceConnection.id
END
GO

CREATE PROCEDURE DeleteForceConnectionTable
    @inputTable IDTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM ForceConnection WHERE id IN (SELECT id FROM @inputTable)
END
GO

CREATE PROCEDURE InsertForceConnection_GroupIndexTable
    @inputTable ForceConnection_GroupIndexTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO ForceConnection_GroupIndex (cp1_id, cp2_id, IsRacewayResult, project_id)
    OUTPUT inserted.id
    SELECT cp1_id, cp2_id, IsRacewayResult, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertRForceConnection_GroupIndexTable
    @inputTable ForceConnection_GroupIndexTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    SET IDENTITY_INSERT ForceConnection_GroupIndex ON
    INSERT INTO ForceConnection_GroupIndex (id, cp1_id, cp2_id, IsRacewayResult, project_id)
    OUTPUT inserted.id
    SELECT id, cp1_id, cp2_id, IsRacewayResult, project_id
    FROM @inputTable
    SET IDENTITY_INSERT ForceConnection_GroupIndex OFF
END
GO

CREATE PROCEDURE UpdateForceConnection_GroupIndexTable
    @inputTable ForceConnection_GroupIndexTableType READONLY,
    @fieldNameTable FieldNameTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    UPDATE ForceConnection_GroupIndex SET
        cp1_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cp1_id') THEN i.cp1_id ELSE ForceConnection_GroupIndex.cp1_id END,
        cp2_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'cp2_id') THEN i.cp2_id ELSE ForceConnection_GroupIndex.cp2_id END,
        IsRacewayResult = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'IsRacewayResult') THEN i.IsRacewayResult ELSE ForceConnection_GroupIndex.IsRacewayResult END,
        project_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'project_id') THEN i.project_id ELSE ForceConnection_GroupIndex.project_id END
    FROM ForceConnection_GroupIndex INNER JOIN @inputTable i ON i.id = ForceConnection_GroupIndex.id
END
GO

CREATE PROCEDURE DeleteForceConnection_GroupIndexTable
    @inputTable IDTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM ForceConnection_GroupIndex WHERE id IN (SELECT id FROM @inputTable)
END
GO

CREATE PROCEDURE InsertParent_ChildTable
    @inputTable Parent_ChildTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Parent_Child (node1_id, node2_id, movetype, project_id)
    SELECT node1_id, node2_id, movetype, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertSingalPointCPsTable
    @inputTable SingalPointCPsTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SingalPointCPs (cp_id, project_id)
    SELECT cp_id, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertDescriptionTable
    @inputTable DescriptionTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Description (name, description, lanno, type, ownerId, serialno, project_id)
    OUTPUT inserted.id
    SELECT name, description, lanno, type, ownerId, serialno, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertRDescriptionTable
    @inputTable DescriptionTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    SET IDENTITY_INSERT Description ON
    INSERT INTO Description (id, name, description, lanno, type, ownerId, serialno, project_id)
    OUTPUT inserted.id
    SELECT id, name, description, lanno, type, ownerId, serialno, project_id
    FROM @inputTable
    SET IDENTITY_INSERT Description OFF
END
GO

CREATE PROCEDURE UpdateDescriptionTable
    @inputTable DescriptionTableType READONLY,
    @fieldNameTable FieldNameTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Description SET
        name = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'name') THEN i.name ELSE Description.name END,
        description = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'description') THEN i.description ELSE Description.description END,
        lanno = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'lanno') THEN i.lanno ELSE Description.lanno END,
        type = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'type') THEN i.type ELSE Description.type END,
        ownerId = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'ownerId') THEN i.ownerId ELSE Description.ownerId END,
        serialno = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'serialno') THEN i.serialno ELSE Description.serialno END,
        project_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'project_id') THEN i.project_id ELSE Description.project_id END
    FROM Description INNER JOIN @inputTable i ON i.id = Description.id
END
GO

CREATE PROCEDURE DeleteDescriptionTable
    @inputTable IDTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Description WHERE id IN (SELECT id FROM @inputTable)
END
GO

CREATE PROCEDURE InsertPendingCommandTable
    @inputTable PendingCommandTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PendingCommand (name, para1, para2, frompage_id, topage_id, project_id)
    OUTPUT inserted.id
    SELECT name, para1, para2, frompage_id, topage_id, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertRPendingCommandTable
    @inputTable PendingCommandTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    SET IDENTITY_INSERT PendingCommand ON
    INSERT INTO PendingCommand (id, name, para1, para2, frompage_id, topage_id, project_id)
    OUTPUT inserted.id
    SELECT id, name, para1, para2, frompage_id, topage_id, project_id
    FROM @inputTable
    SET IDENTITY_INSERT PendingCommand OFF
END
GO

CREATE PROCEDURE UpdatePendingCommandTable
    @inputTable PendingCommandTableType READONLY,
    @fieldNameTable FieldNameTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PendingCommand SET
        name = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'name') THEN i.name ELSE PendingCommand.name END,
        para1 = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'para1') THEN i.para1 ELSE PendingCommand.para1 END,
        para2 = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'para2') THEN i.para2 ELSE PendingCommand.para2 END,
        frompage_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'frompage_id') THEN i.frompage_id ELSE PendingCommand.frompage_id END,
        topage_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'topage_id') THEN i.topage_id ELSE PendingCommand.topage_id END,
        project_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'project_id') THEN i.project_id ELSE PendingCommand.project_id END
    FROM PendingCommand INNER JOIN @inputTable i ON i.id = PendingCommand.id
END
GO

CREATE PROCEDURE DeletePendingCommandTable
    @inputTable IDTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM PendingCommand WHERE id IN (SELECT id FROM @inputTable)
END
GO

CREATE PROCEDURE InsertSymbolBalloonGroupTable
    @inputTable SymbolBalloonGroupTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO SymbolBalloonGroup (symbol_id, page_id, modelHandle, balloonGroup, project_id)
    OUTPUT inserted.id
    SELECT symbol_id, page_id, modelHandle, balloonGroup, project_id
    FROM @inputTable
END
GO

CREATE PROCEDURE InsertRSymbolBalloonGroupTable
    @inputTable SymbolBalloonGroupTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    SET IDENTITY_INSERT SymbolBalloonGroup ON
    INSERT INTO SymbolBalloonGroup (id, symbol_id, page_id, modelHandle, balloonGroup, project_id)
    OUTPUT inserted.id
    SELECT id, symbol_id, page_id, modelHandle, balloonGroup, project_id
    FROM @inputTable
    SET IDENTITY_INSERT SymbolBalloonGroup OFF
END
GO

CREATE PROCEDURE UpdateSymbolBalloonGroupTable
    @inputTable SymbolBalloonGroupTableType READONLY,
    @fieldNameTable FieldNameTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    UPDATE SymbolBalloonGroup SET
        symbol_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'symbol_id') THEN i.symbol_id ELSE SymbolBalloonGroup.symbol_id END,
        page_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'page_id') THEN i.page_id ELSE SymbolBalloonGroup.page_id END,
        modelHandle = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'modelHandle') THEN i.modelHandle ELSE SymbolBalloonGroup.modelHandle END,
        balloonGroup = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'balloonGroup') THEN i.balloonGroup ELSE SymbolBalloonGroup.balloonGroup END,
        project_id = CASE WHEN EXISTS (SELECT * FROM @fieldNameTable WHERE Value = 'project_id') THEN i.project_id ELSE SymbolBalloonGroup.project_id END
    FROM SymbolBalloonGroup INNER JOIN @inputTable i ON i.id = SymbolBalloonGroup.id
END
GO

CREATE PROCEDURE DeleteSymbolBalloonGroupTable
    @inputTable IDTableType READONLY
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM SymbolBalloonGroup WHERE id IN (SELECT id FROM @inputTable)
END
GO

/* ---- Data exchange: UUIDs ---------------------------------------------------------------- */

CREATE PROCEDURE UpdateUUIDSymbol
    @symbolid int,
    @uuid nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Symbol SET uuid = @uuid WHERE id = @symbolid
END
GO

CREATE PROCEDURE UpdateUUIDWireProperty
    @wirePropID int,
    @uuid nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE WireProperty SET uuid = @uuid WHERE id = @wirePropID
END
GO

/* ---- Pending commands -------------------------------------------------------------------- */

CREATE PROCEDURE AddPendingCommand
    @name nvarchar(255),
    @para1 nvarchar(max),
    @para2 nvarchar(max),
    @frompageid int,
    @topageid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PendingCommand (name, para1, para2, frompage_id, topage_id, project_id)
    VALUES (@name, @para1, @para2, @frompageid, @topageid, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdatePendingCommand
    @name nvarchar(255),
    @para1 nvarchar(max),
    @para2 nvarchar(max),
    @frompageid int,
    @topageid int,
    @projectid int,
    @cmdid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PendingCommand SET name = @name, para1 = @para1, para2 = @para2, frompage_id = @frompageid,
        topage_id = @topageid, project_id = @projectid
    WHERE id = @cmdid
END
GO

CREATE PROCEDURE DeletePendingCommand
    @cmdid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM PendingCommand WHERE id = @cmdid
END
GO

/* ---- Multi-user command log: who did what to which object, when ------------------------ */

CREATE PROCEDURE SavePageCmdLog
    @operationcode int,
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MuiltiUserLog (operationcode, objecttype, object_id, page_id, username, logtime, project_id)
    VALUES (@operationcode, 'Page', @pageid, @pageid, SUSER_SNAME(), GETDATE(),
        (SELECT ABS(project_id) FROM Page WHERE id = @pageid))
END
GO

CREATE PROCEDURE SaveSymbolCmdLog
    @operationcode int,
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MuiltiUserLog (operationcode, objecttype, object_id, page_id, username, logtime, project_id)
    VALUES (@operationcode, 'Symbol', @symbolid, (SELECT page_id FROM Symbol WHERE id = @symbolid), SUSER_SNAME(), GETDATE(),
        (SELECT ABS(project_id) FROM Symbol WHERE id = @symbolid))
END
GO

CREATE PROCEDURE SaveCrossRefSymbolCmdLog
    @operationcode int,
    @crossrefsymbolid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MuiltiUserLog (operationcode, objecttype, object_id, page_id, username, logtime, project_id)
    VALUES (@operationcode, 'CrossRefSymbol', @crossrefsymbolid, (SELECT page_id FROM CrossRefSymbol WHERE id = @crossrefsymbolid),
        SUSER_SNAME(), GETDATE(), (SELECT ABS(project_id) FROM CrossRefSymbol WHERE id = @crossrefsymbolid))
END
GO

CREATE PROCEDURE SaveLogicalLineCmdLog
    @operationcode int,
    @LogicalLineid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MuiltiUserLog (operationcode, objecttype, object_id, page_id, username, logtime, project_id)
    VALUES (@operationcode, 'LogicalLine', @LogicalLineid, (SELECT page_id FROM LogicalLine WHERE id = @LogicalLineid),
        SUSER_SNAME(), GETDATE(), (SELECT ABS(project_id) FROM LogicalLine WHERE id = @LogicalLineid))
END
GO

/* ---- Temporary deletes (negative project_id, undone or purged with the page's undo info) -- */

-- @isdelete = 1 deletes the jumpers on the symbol's connection points temporarily; 0 brings them back.
CREATE PROCEDURE TempDeleteJumper
    @isdelete int,
    @symbolid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE TerminalJumper SET project_id = CASE WHEN @isdelete = 1 THEN -@projectid ELSE @projectid END
    WHERE project_id = CASE WHEN @isdelete = 1 THEN @projectid ELSE -@projectid END
      AND (cp1_id IN (SELECT id FROM SymbolCP WHERE symbol_id = @symbolid)
        OR cp2_id IN (SELECT id FROM SymbolCP WHERE symbol_id = @symbolid))
END
GO

/* ---- Revisions of the project and of its pages ------------------------------------------- */

CREATE PROCEDURE AddRevProject
    @revno nvarchar(255),
    @username nvarchar(255),
    @checkedby nvarchar(255),
    @checkeddate datetime,
    @datecreated datetime,
    @datecompleted datetime,
    @shortdesc nvarchar(255),
    @longdesc nvarchar(max),
    @removeflag int,
    @revfile nvarchar(255),
    @iscurrent int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO RevProject (revno, username, checkedby, checked_date, date_created, date_completed, shortdesc, longdesc,
        removeflag, revfile, iscurrent, project_id)
    VALUES (@revno, @username, @checkedby, @checkeddate, @datecreated, @datecompleted, @shortdesc, @longdesc,
        @removeflag, @revfile, @iscurrent, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateRevProject
    @revno nvarchar(255),
    @username nvarchar(255),
    @checkedby nvarchar(255),
    @checkeddate datetime,
    @datecreated datetime,
    @datecompleted datetime,
    @shortdesc nvarchar(255),
    @longdesc nvarchar(max),
    @removeflag int,
    @revfile nvarchar(255),
    @iscurrent int,
    @projectid int,
    @revprojectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE RevProject SET revno = @revno, username = @username, checkedby = @checkedby, checked_date = @checkeddate,
        date_created = @datecreated, date_completed = @datecompleted, shortdesc = @shortdesc, longdesc = @longdesc,
        removeflag = @removeflag, revfile = @revfile, iscurrent = @iscurrent, project_id = @projectid
    WHERE id = @revprojectid
END
GO

CREATE PROCEDURE DeleteRevProject
    @revprojectid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM RevProject WHERE id = @revprojectid
END
GO

CREATE PROCEDURE GetRevProject
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevProject
    WHERE projectid = @projectid
    ORDER BY id
END
GO

CREATE PROCEDURE GetRevProject_P_id
    @revprojectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevProject
    WHERE id = @revprojectid
END
GO

-- The revision marked current; the latest one when several are.
CREATE PROCEDURE GetCurrentRevProject
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevProject
    WHERE projectid = @projectid AND iscurrent = 1
    ORDER BY id DESC
END
GO

CREATE PROCEDURE AddRevPage
    @revno nvarchar(255),
    @username nvarchar(255),
    @datecreated datetime,
    @datemodified datetime,
    @shortdesc nvarchar(255),
    @longdesc nvarchar(max),
    @modifytype nvarchar(255),
    @prjrevno nvarchar(255),
    @pageid int,
    @oldpageid int,
    @removeflag int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO RevPage (revno, username, date_created, date_modified, shortdesc, longdesc, modifytype, prjrevno,
        page_id, oldpage_id, removeflag, project_id)
    VALUES (@revno, @username, @datecreated, @datemodified, @shortdesc, @longdesc, @modifytype, @prjrevno,
        @pageid, @oldpageid, @removeflag, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateRevPage
    @revno nvarchar(255),
    @username nvarchar(255),
    @datecreated datetime,
    @datemodified datetime,
    @shortdesc nvarchar(255),
    @longdesc nvarchar(max),
    @modifytype nvarchar(255),
    @prjrevno nvarchar(255),
    @pageid int,
    @oldpageid int,
    @removeflag int,
    @projectid int,
    @revpageid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE RevPage SET revno = @revno, username = @username, date_created = @datecreated, date_modified = @datemodified,
        shortdesc = @shortdesc, longdesc = @longdesc, modifytype = @modifytype, prjrevno = @prjrevno, page_id = @pageid,
        oldpage_id = @oldpageid, removeflag = @removeflag, project_id = @projectid
    WHERE id = @revpageid
END
GO

CREATE PROCEDURE DeleteRevPage
    @revpageid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM RevPage WHERE id = @revpageid
END
GO

CREATE PROCEDURE GetRevPage
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevPage
    WHERE projectid = @projectid
    ORDER BY id
END
GO

CREATE PROCEDURE GetRevPage_P_id
    @revpageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevPage
    WHERE id = @revpageid
END
GO

CREATE PROCEDURE GetRevPage_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevPage
    WHERE pageid = @pageid
    ORDER BY id
END
GO

CREATE PROCEDURE GetRevPage_P_prjrevno
    @prjrevno nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevPage
    WHERE prjrevno = @prjrevno AND projectid = @projectid
    ORDER BY id
END
GO

CREATE PROCEDURE GetRevPage_P_type
    @modifytype nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM V_RevPage
    WHERE modifytype = @modifytype AND projectid = @projectid
    ORDER BY id
END
GO

/* ---- Terminals, jumpers and PLC texts -------------------------------------------------- */

-- Terminal jumpers in the DataTable shape of CreateTerminalJumper.
CREATE PROCEDURE GetTerminalJumper
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, cp1_id AS cp1id, cp2_id AS cp2id, isauto, project_id AS projectid
    FROM TerminalJumper
    WHERE project_id = @projectid
    ORDER BY id
END
GO

CREATE PROCEDURE GetTerminalJumper_P_id
    @tjid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, name, cp1_id AS cp1id, cp2_id AS cp2id, isauto, project_id AS projectid
    FROM TerminalJumper
    WHERE id = @tjid
END
GO

-- AddTerminalJumper(name, cp1, cp2) sends neither @isauto (an automatic jumper, the column's
-- default) nor @newid.
CREATE PROCEDURE AddTerminalJumper
    @name nvarchar(255),
    @cp1id int,
    @cp2id int,
    @isauto int = 1,
    @projectid int,
    @newid int = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO TerminalJumper (name, cp1_id, cp2_id, isauto, project_id)
    VALUES (@name, @cp1id, @cp2id, COALESCE(@isauto, 1), @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateTerminalJumper
    @name nvarchar(255),
    @cp1id int,
    @cp2id int,
    @isauto int,
    @projectid int,
    @tjid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE TerminalJumper SET name = @name, cp1_id = @cp1id, cp2_id = @cp2id, isauto = @isauto, project_id = @projectid
    WHERE id = @tjid
END
GO

CREATE PROCEDURE DeleteTerminalJumper
    @tjid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM TerminalJumper WHERE id = @tjid
END
GO

-- The terminals of a terminal strip in terminal-number order.
CREATE PROCEDURE GetTerminalParentDevice2
    @ParentDeviceId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id AS deviceid, Symbol.id AS symbolid, Device.devicefamily AS Family, Device.serialno,
        Symbol.terminalno AS TerminalNo, Symbol.subtype AS role, Symbol.page_id AS pageid, Symbol.line_no
    FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE Device.parent_device_id = @ParentDeviceId AND Symbol.type IN ('terminal', 'plug') AND Symbol.project_id > 0
    ORDER BY Symbol.tmlno_anum, Symbol.id
END
GO

-- The terminals of a terminal strip with their role in the device family, connection point names
-- and potential. @type '1' leaves out the terminals already wired (a connection point on a branch).
CREATE PROCEDURE GetTerminalParentDevice
    @ParentDeviceId int,
    @type nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id AS deviceid, Symbol.id AS symbolid, Device.devicefamily AS Family, Device.serialno,
        Symbol.terminalno AS TerminalNo, dbo.fn_SymbolCPNames(Symbol.id) AS ConnectionPoint, Symbol.subtype AS role,
        (SELECT MIN(Branch.potential_id) FROM Branch INNER JOIN SymbolCP ON SymbolCP.id IN (Branch.cp1_id, Branch.cp2_id)
         WHERE SymbolCP.symbol_id = Symbol.id) AS Potential
    FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE Device.parent_device_id = @ParentDeviceId AND Symbol.type IN ('terminal', 'plug') AND Symbol.project_id > 0
      AND (COALESCE(@type, N'') <> N'1'
           OR NOT EXISTS (SELECT cp_id FROM V_BranchEnd INNER JOIN SymbolCP ON SymbolCP.id = V_BranchEnd.cp_id
                          WHERE SymbolCP.symbol_id = Symbol.id))
    ORDER BY Symbol.tmlno_anum, Symbol.id
END
GO

-- Where the connection points of a terminal strip lead: the other end of each branch.
CREATE PROCEDURE GetTerminalTargetInfo
    @ParentDeviceId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_TerminalCP.symbolid, V_TerminalCP.terminalno, V_TerminalCP.cpid, V_TerminalCP.cpname,
        V_BranchEnd.target_cp_id AS targetcpid, GetFromToCPInfo.Installation, GetFromToCPInfo.Location,
        GetFromToCPInfo.DeviceID, GetFromToCPInfo.CP
    FROM V_TerminalCP INNER JOIN V_BranchEnd ON V_BranchEnd.cp_id = V_TerminalCP.cpid
        INNER JOIN GetFromToCPInfo ON GetFromToCPInfo.cpid = V_BranchEnd.target_cp_id
    WHERE V_TerminalCP.parentdeviceid = @ParentDeviceId AND V_TerminalCP.project_id > 0
    ORDER BY V_TerminalCP.tmlno_anum, V_TerminalCP.cpid
END
GO

-- The wire numbers of the branches at the connection points of a terminal strip.
CREATE PROCEDURE GetTerminalWireNoByBranch
    @ParentDeviceId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT V_TerminalCP.symbolid, V_TerminalCP.cpid, WireNoText.name AS wireno
    FROM V_TerminalCP INNER JOIN V_BranchEnd ON V_BranchEnd.cp_id = V_TerminalCP.cpid
        INNER JOIN WireNoText ON WireNoText.id = V_BranchEnd.wirenotext_id
    WHERE V_TerminalCP.parentdeviceid = @ParentDeviceId AND V_TerminalCP.project_id > 0
END
GO

-- The wire numbers of the potentials at the connection points of a terminal strip.
CREATE PROCEDURE GetTerminalWireNoByPotential
    @ParentDeviceId int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT V_TerminalCP.symbolid, V_TerminalCP.cpid, V_BranchEnd.potential_id AS potential, WireNoText.name AS wireno
    FROM V_TerminalCP INNER JOIN V_BranchEnd ON V_BranchEnd.cp_id = V_TerminalCP.cpid
        INNER JOIN LogicalLine ON LogicalLine.potential_id = V_BranchEnd.potential_id
        INNER JOIN WireNoText ON WireNoText.logicalline_id = LogicalLine.id
    WHERE V_TerminalCP.parentdeviceid = @ParentDeviceId AND V_TerminalCP.project_id > 0 AND WireNoText.project_id > 0
END
GO

-- The parent devices that have terminal or plug symbols.
CREATE PROCEDURE GetTerminalPinPlugParentDevice
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, ParentDevice.installation_id AS installationid,
        ParentDevice.location_id AS locationid
    FROM ParentDevice
    WHERE ParentDevice.project_id = @projectid
      AND EXISTS (SELECT Symbol.id FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
                  WHERE Device.parent_device_id = ParentDevice.id AND Symbol.type IN ('terminal', 'plug') AND Symbol.project_id > 0)
    ORDER BY ParentDevice.anum
END
GO

-- The terminal numbers of a terminal strip, naturally sorted.
CREATE PROCEDURE GetSortedTerminalno
    @devid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Symbol.id AS symbolid, Symbol.terminalno
    FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE Device.parent_device_id = @devid AND Symbol.type = 'terminal' AND Symbol.project_id > 0
    ORDER BY Symbol.tmlno_anum, Symbol.id
END
GO

-- The terminal at an end of the logical line's branch.
CREATE PROCEDURE GetTerminalFromLine
    @lineid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT V_TerminalCP.symbolid, V_TerminalCP.terminalno, V_TerminalCP.cpid, V_TerminalCP.parentdeviceid, V_TerminalCP.tag AS name
    FROM LogicalLine INNER JOIN Branch ON Branch.id = LogicalLine.branch_id
        INNER JOIN V_TerminalCP ON V_TerminalCP.cpid IN (Branch.cp1_id, Branch.cp2_id)
    WHERE LogicalLine.id = @lineid AND V_TerminalCP.type = 'terminal'
END
GO

-- The device a connection point is wired to, other than the parent device @pdevid, with its
-- reference text built from the installation, location and device prefixes ('=P+C-K1:A1').
CREATE PROCEDURE GetTargetInforByCP
    @cpid int,
    @pdevid int,
    @preIns nvarchar(50),
    @preLoc nvarchar(50),
    @preDev nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT GetFromToCPInfo.cpid, GetFromToCPInfo.Installation, GetFromToCPInfo.Location, GetFromToCPInfo.DeviceID,
        GetFromToCPInfo.CP,
        COALESCE(@preIns, N'') + COALESCE(GetFromToCPInfo.Installation, N'') + COALESCE(@preLoc, N'')
        + COALESCE(GetFromToCPInfo.Location, N'') + COALESCE(@preDev, N'') + COALESCE(GetFromToCPInfo.DeviceID, N'')
        + N':' + COALESCE(GetFromToCPInfo.CP, N'') AS target
    FROM V_BranchEnd INNER JOIN GetFromToCPInfo ON GetFromToCPInfo.cpid = V_BranchEnd.target_cp_id
        INNER JOIN SymbolCP ON SymbolCP.id = V_BranchEnd.target_cp_id
        INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
        INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE V_BranchEnd.cp_id = @cpid AND Device.parent_device_id <> @pdevid AND V_BranchEnd.project_id > 0
    ORDER BY V_BranchEnd.branch_id
END
GO

-- Terminals placed in schematic drawings, and in the other (panel) drawings.
CREATE PROCEDURE GetSchematicTerminal
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, terminalno, page_id AS pageid, deviceid, parentdeviceid, tag
    FROM V_TerminalSymbol
    WHERE project_id = @projectid AND type = 'terminal' AND drawingmode = 'Schematic Mode'
    ORDER BY anum, tmlno_anum
END
GO

CREATE PROCEDURE GetPanelTerminal
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, terminalno, page_id AS pageid, deviceid, parentdeviceid, tag
    FROM V_TerminalSymbol
    WHERE project_id = @projectid AND type = 'terminal' AND COALESCE(drawingmode, N'') <> 'Schematic Mode'
    ORDER BY anum, tmlno_anum
END
GO

-- The function text of a PLC address: a PLC symbol of the device keeps the address in attribute
-- AddressText_NNN and its text in PLCFunctionText_NNN.
CREATE PROCEDURE GetPLCFunctionText
    @ins nvarchar(255),
    @loc nvarchar(255),
    @pdev nvarchar(255),
    @addvalue nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT FuncText.value AS functiontext
    FROM ParentDevice INNER JOIN Device ON Device.parent_device_id = ParentDevice.id
        INNER JOIN Symbol ON Symbol.device_id = Device.id
        INNER JOIN SymbolAttribute Address ON Address.symbol_id = Symbol.id
        INNER JOIN SymbolAttribute FuncText ON FuncText.symbol_id = Symbol.id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.project_id = @projectid AND ParentDevice.name = @pdev
      AND COALESCE(Installation.name, N'') = COALESCE(@ins, N'') AND COALESCE(Location.name, N'') = COALESCE(@loc, N'')
      AND Symbol.project_id > 0 AND Address.type = 'AddressText' AND Address.value = @addvalue
      AND FuncText.name = 'PLCFunctionText' + SUBSTRING(Address.name, 12, 10)
END
GO

/* ---- Reports --------------------------------------------------------------------------- */

-- The part numbers of the devices, with the catalog data kept in the project.
CREATE PROCEDURE rep_BillofMaterials
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT GetRepDevPartNo.installation, GetRepDevPartNo.location, GetRepDevPartNo.tag, GetRepDevPartNo.subid,
        GetRepDevPartNo.partnumber, GetRepDevPartNo.quantity, GetRepDevPartNo.balloon, PartNumber.Manufacturer,
        PartNumber.Catalog_Number, PartNumber.Detailed_Description1
    FROM GetRepDevPartNo LEFT OUTER JOIN PartNumber ON PartNumber.part_number = GetRepDevPartNo.partnumber
        AND PartNumber.project_id = GetRepDevPartNo.project_id
    WHERE GetRepDevPartNo.project_id = @projectid
    ORDER BY GetRepDevPartNo.installation, GetRepDevPartNo.location, GetRepDevPartNo.tag, GetRepDevPartNo.subid
END
GO

-- The quantity of each part number over all devices; IncludeACK adds the parts of the accessory kits.
CREATE PROCEDURE rep_QtyOfBOM
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT GetPartNoQty.partnumber, GetPartNoQty.quantity, PartNumber.Manufacturer, PartNumber.Catalog_Number,
        PartNumber.Detailed_Description1
    FROM GetPartNoQty LEFT OUTER JOIN PartNumber ON PartNumber.part_number = GetPartNoQty.partnumber
        AND PartNumber.project_id = GetPartNoQty.project_id
    WHERE GetPartNoQty.project_id = @projectid
    ORDER BY GetPartNoQty.partnumber
END
GO

CREATE PROCEDURE rep_QtyOfBOMIncludeACK
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DevPartNumberIncludeACK.partnumber, SUM(DevPartNumberIncludeACK.quantity) AS quantity,
        MAX(PartNumber.Manufacturer) AS Manufacturer, MAX(PartNumber.Catalog_Number) AS Catalog_Number,
        MAX(PartNumber.Detailed_Description1) AS Detailed_Description1
    FROM DevPartNumberIncludeACK LEFT OUTER JOIN PartNumber ON PartNumber.part_number = DevPartNumberIncludeACK.partnumber
        AND PartNumber.project_id = DevPartNumberIncludeACK.project_id
    WHERE DevPartNumberIncludeACK.project_id = @projectid
    GROUP BY DevPartNumberIncludeACK.partnumber
    ORDER BY DevPartNumberIncludeACK.partnumber
END
GO

-- One row per branch: its wire number and wire properties and the devices at both ends.
CREATE PROCEDURE rep_WireList
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT WireNo, FromInstallation, FromLocation, FromDeviceID, FromCP, ToInstallation, ToLocation, ToDeviceID, ToCP, WireProperty.gauge, WireProperty.color
    FROM V_BranchFromTo LEFT OUTER JOIN WireProperty ON WireProperty.id = V_BranchFromTo.wireproperty_id
    WHERE V_BranchFromTo.project_id = @projectid
    ORDER BY WireNo, branch_id
END
GO

-- The branches whose two ends lie in different locations (wires run in the field), with the
-- cable that carries them.
CREATE PROCEDURE rep_FieldWireList
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT WireNo, FromInstallation, FromLocation, FromDeviceID, FromCP, ToInstallation, ToLocation, ToDeviceID, ToCP,
        (SELECT MIN(ParentDevice.name) FROM LogicalLine INNER JOIN Symbol ON Symbol.id = LogicalLine.cable_id
            INNER JOIN Device ON Device.id = Symbol.device_id INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
         WHERE LogicalLine.branch_id = V_BranchFromTo.branch_id) AS CableID
    FROM V_BranchFromTo
    WHERE project_id = @projectid AND FromDeviceID IS NOT NULL AND ToDeviceID IS NOT NULL
      AND (COALESCE(FromInstallation, N'') <> COALESCE(ToInstallation, N'') OR COALESCE(FromLocation, N'') <> COALESCE(ToLocation, N''))
    ORDER BY WireNo, branch_id
END
GO

-- One row per cable device: its main part number and quantity, its Length description and the
-- number of its symbols.
CREATE PROCEDURE rep_CableList
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceID,
        Device.devicefamily AS Family, Device_PartNumber.partnumber AS PartNumber, Device_PartNumber.quantity AS Quantity,
        (SELECT MAX(description) FROM Description WHERE type = 'Device' AND name = 'Length' AND ownerId = Device.id) AS Length,
        (SELECT COUNT(id) FROM Symbol WHERE device_id = Device.id AND project_id > 0) AS Used
    FROM Device INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
        LEFT OUTER JOIN Device_PartNumber ON Device_PartNumber.device_id = Device.id AND Device_PartNumber.mainpartnoflag = 1
    WHERE Device.project_id = @projectid AND Device.type = 'cable'
    ORDER BY ParentDevice.anum, Device.id
END
GO

-- One row per cable and branch it carries: the core and the devices at both ends.
CREATE PROCEDURE rep_CableConnectionInfo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT ParentDevice.name AS CableID, Symbol.corename AS Core, V_BranchFromTo.WireNo,
        FromInstallation, FromLocation, FromDeviceID, FromCP, ToInstallation, ToLocation, ToDeviceID, ToCP
    FROM LogicalLine INNER JOIN Symbol ON Symbol.id = LogicalLine.cable_id
        INNER JOIN Device ON Device.id = Symbol.device_id
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        INNER JOIN V_BranchFromTo ON V_BranchFromTo.branch_id = LogicalLine.branch_id
    WHERE LogicalLine.project_id = @projectid
    ORDER BY CableID, Core
END
GO

-- One row per connection point of a terminal: where it is drawn, its jumper and the device it is
-- wired to.
CREATE PROCEDURE rep_TerminalStrips
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Installation.name AS Installation, Location.name AS Location, V_TerminalCP.tag AS TerminalStrip,
        V_TerminalCP.terminalno, (SELECT MIN(name) FROM TerminalJumper WHERE project_id > 0
            AND V_TerminalCP.cpid IN (cp1_id, cp2_id)) AS Jumper,
        DrawingSet.name AS DrawingSet, Page.name AS Page, V_TerminalCP.line_no, V_TerminalCP.cpname AS CP,
        Target.Installation AS TargetInstallation, Target.Location AS TargetLocation, Target.DeviceID AS TargetDeviceID,
        Target.CP AS TargetCP
    FROM V_TerminalCP INNER JOIN ParentDevice ON ParentDevice.id = V_TerminalCP.parentdeviceid
        INNER JOIN Page ON Page.id = V_TerminalCP.page_id
        INNER JOIN DrawingSet ON DrawingSet.id = Page.document_id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
        LEFT OUTER JOIN V_BranchEnd ON V_BranchEnd.cp_id = V_TerminalCP.cpid
        LEFT OUTER JOIN GetFromToCPInfo Target ON Target.cpid = V_BranchEnd.target_cp_id
    WHERE V_TerminalCP.project_id = @projectid AND V_TerminalCP.type = 'terminal'
    ORDER BY V_TerminalCP.anum, V_TerminalCP.tmlno_anum, V_TerminalCP.cpid
END
GO

-- The dimensions of the devices' part numbers.
CREATE PROCEDURE rep_DimensionList
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Installation.name AS installation, Location.name AS location, ParentDevice.name AS tag,
        GetDimension.partnumber, GetDimension.X, GetDimension.Y, GetDimension.Z
    FROM GetDimension INNER JOIN Device ON Device.id = GetDimension.device_id
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE GetDimension.project_id = @projectid
    ORDER BY ParentDevice.anum, GetDimension.partnumber
END
GO

-- The installation, location, device tag and name of a connection point.
CREATE PROCEDURE rep_GetFromToByCPID
    @cpid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Installation, Location, DeviceID, CP
    FROM GetFromToCPInfo
    WHERE cpid = @cpid
END
GO

-- A symbol with its device, located by the page it is drawn on rather than by a parent device.
CREATE PROCEDURE rep_DeviceWithoutParent
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Symbol.id AS symbolid, Installation.name AS Installation, Location.name AS Location, Page.name AS Page,
        Symbol.line_no, Symbol.name AS symbolname, Device.name AS subid, Device.devicefamily AS Family
    FROM Symbol INNER JOIN Page ON Page.id = Symbol.page_id
        LEFT OUTER JOIN Device ON Device.id = Symbol.device_id
        LEFT OUTER JOIN Installation ON Installation.id = Page.installation_id
        LEFT OUTER JOIN Location ON Location.id = Page.location_id
    WHERE Symbol.id = @symbolid
END
GO

/* ---- Edit grids (the bulk-edit tables; the client adds SeqNo) --------------------------- */

-- The texts of the symbols; the client puts the prompt of the symbol's block into ATTRIBUTE.
CREATE PROCEDURE GetEditSymbolText
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT SymbolAttribute.id, Symbol.id AS symbolid, Symbol.name AS symbolname, SymbolAttribute.name,
        CAST(NULL AS nvarchar(255)) AS ATTRIBUTE, SymbolAttribute.value, Page.name AS page
    FROM SymbolAttribute INNER JOIN Symbol ON Symbol.id = SymbolAttribute.symbol_id
        INNER JOIN Page ON Page.id = Symbol.page_id
    WHERE SymbolAttribute.project_id = @projectid
    ORDER BY Page.name, Symbol.id, SymbolAttribute.id
END
GO

CREATE PROCEDURE GetEditDeviceID
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, Installation.name AS installation, Location.name AS location, ParentDevice.name,
        ParentDevice.ismanual
    FROM ParentDevice LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE ParentDevice.project_id = @projectid
    ORDER BY Installation.anum, Location.anum, ParentDevice.anum
END
GO

CREATE PROCEDURE GetEditField
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Field.id, Field.name, Installation.name AS installation, Location.name AS location, Page.name AS page
    FROM Field INNER JOIN Page ON Page.id = Field.page_id
        LEFT OUTER JOIN Installation ON Installation.id = Field.installation_id
        LEFT OUTER JOIN Location ON Location.id = Field.location_id
    WHERE Field.project_id = @projectid
    ORDER BY Page.name, Field.id
END
GO

-- Terminal (GetEditTerminal) and plug (GetEditPlugs) symbols with their strip and page.
CREATE PROCEDURE GetEditTerminal
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, installation, location, tag AS deviceid, terminalno, page, line_no
    FROM V_TerminalSymbol
    WHERE project_id = @projectid AND type = 'terminal'
    ORDER BY anum, tmlno_anum, id
END
GO

CREATE PROCEDURE GetEditPlugs
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, installation, location, tag AS deviceid, terminalno, page, line_no
    FROM V_TerminalSymbol
    WHERE project_id = @projectid AND type = 'plug'
    ORDER BY anum, tmlno_anum, id
END
GO

-- The signals: the wire links (page links) with their group name and device.
CREATE PROCEDURE GetEditSignal
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT PageLink.symbolcp_id AS id, PageLink.group_name AS signal, ParentDevice.name AS deviceid,
        SymbolCP.name AS cp, Page.name AS page
    FROM PageLink INNER JOIN SymbolCP ON SymbolCP.id = PageLink.symbolcp_id
        INNER JOIN ParentDevice ON ParentDevice.id = PageLink.parent_device_id
        LEFT OUTER JOIN Page ON Page.id = PageLink.page_id
    WHERE PageLink.project_id = @projectid
    ORDER BY PageLink.group_name, Page.name
END
GO

-- The cable devices; the client fills the description columns and the page, line and handle of
-- a cable symbol.
CREATE PROCEDURE GetEditCable
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Device.id, Installation.name AS installation, Location.name AS location, ParentDevice.name AS deviceid,
        Device.devicefamily, CAST(NULL AS nvarchar(255)) AS Description_001, CAST(NULL AS nvarchar(255)) AS Description_002,
        CAST(NULL AS nvarchar(255)) AS Description_003, CAST(NULL AS nvarchar(255)) AS Gauge,
        CAST(NULL AS nvarchar(255)) AS CableType, CAST(NULL AS nvarchar(255)) AS Length,
        CAST(NULL AS nvarchar(255)) AS page_installation, CAST(NULL AS nvarchar(255)) AS page,
        CAST(NULL AS nvarchar(50)) AS line_no, CAST(NULL AS nvarchar(50)) AS pageid, CAST(NULL AS nvarchar(50)) AS handle
    FROM Device INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
        LEFT OUTER JOIN Installation ON Installation.id = ParentDevice.installation_id
        LEFT OUTER JOIN Location ON Location.id = ParentDevice.location_id
    WHERE Device.project_id = @projectid AND Device.type = 'cable'
    ORDER BY ParentDevice.anum, Device.id
END
GO

CREATE PROCEDURE GetEditWireNumber
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT WireNoText.id, WireNoText.name, Installation.name AS installation, Location.name AS location,
        Page.name AS page, WireNoText.lineuse, WireNoText.gauge, WireNoText.color
    FROM WireNoText LEFT OUTER JOIN Page ON Page.id = WireNoText.page_id
        LEFT OUTER JOIN Installation ON Installation.id = WireNoText.installation_id
        LEFT OUTER JOIN Location ON Location.id = WireNoText.location_id
    WHERE WireNoText.project_id = @projectid
    ORDER BY WireNoText.anum, WireNoText.id
END
GO

CREATE PROCEDURE GetEditPartNo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT id, installation, location, tag AS deviceid, subid, partnumber, quantity, balloon
    FROM GetRepDevPartNo
    WHERE project_id = @projectid
    ORDER BY installation, location, tag, subid
END
GO

-- The logical lines with their wire number and wire properties.
CREATE PROCEDURE GetEditLine
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT LogicalLine.id, Page.name AS page, WireNoText.name AS wireno, WireProperty.lineuse, WireProperty.gauge,
        WireProperty.color, WireProperty.type
    FROM LogicalLine INNER JOIN Page ON Page.id = LogicalLine.page_id
        LEFT OUTER JOIN WireNoText ON WireNoText.logicalline_id = LogicalLine.id
        LEFT OUTER JOIN WireProperty ON WireProperty.id = LogicalLine.wireproperty_id
    WHERE LogicalLine.project_id = @projectid
    ORDER BY Page.name, LogicalLine.id
END
GO

/* ---- Logical lines (wire segments) ------------------------------------------------------ */

-- SaveLogicalLineTable sends no @type; it is NULL then.
CREATE PROCEDURE AddLogicalLine
    @x1 float,
    @y1 float,
    @x2 float,
    @y2 float,
    @pageid int,
    @potentialid int,
    @branchid int,
    @cableid int,
    @type nvarchar(50) = NULL,
    @drawingmode nvarchar(50),
    @style nvarchar(50),
    @color int,
    @handle nvarchar(50),
    @saveflag int,
    @bias int,
    @layer nvarchar(255),
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO LogicalLine (x1, y1, x2, y2, page_id, potential_id, branch_id, cable_id, type, drawingmode, style,
        color, handle, saveflag, bias, layer, project_id)
    VALUES (@x1, @y1, @x2, @y2, @pageid, @potentialid, @branchid, @cableid, @type, @drawingmode, @style,
        @color, @handle, @saveflag, COALESCE(@bias, 0), @layer, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- Two callers: SaveLogicalLine sends @potentialid, @branchid and @type; SaveLogicalLineTable
-- sends @cp1id and @cp2id instead (a line stores no connection points). A parameter left out
-- is NULL and keeps the stored value.
CREATE PROCEDURE UpdateLogicalLine
    @x1 float,
    @y1 float,
    @x2 float,
    @y2 float,
    @pageid int,
    @cableid int,
    @drawingmode nvarchar(50),
    @style nvarchar(50),
    @color int,
    @handle nvarchar(50),
    @saveflag int,
    @bias int,
    @layer nvarchar(255),
    @projectid int,
    @logicallineid int,
    @potentialid int = NULL,
    @branchid int = NULL,
    @type nvarchar(50) = NULL,
    @cp1id int = NULL,
    @cp2id int = NULL
AS
BEGIN
    SET NOCOUNT ON
    UPDATE LogicalLine SET x1 = @x1, y1 = @y1, x2 = @x2, y2 = @y2, page_id = @pageid,
        potential_id = COALESCE(@potentialid, potential_id), branch_id = COALESCE(@branchid, branch_id),
        cable_id = @cableid, type = COALESCE(@type, type), drawingmode = @drawingmode, style = @style, color = @color,
        handle = @handle, saveflag = @saveflag, bias = COALESCE(@bias, bias), layer = @layer
    WHERE id = @logicallineid
END
GO

-- Deletes a line with its wire-number texts.
CREATE PROCEDURE DeleteLogicalLine
    @logicallineid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM WireNoText WHERE logicalline_id = @logicallineid
    DELETE FROM LogicalLine WHERE id = @logicallineid
END
GO

/* ---- Wire numbers ---------------------------------------------------------------------- */

-- anum is the natural-sort key of the tag.
CREATE PROCEDURE AddWireNoText
    @name nvarchar(255),
    @ismanual int,
    @tag nvarchar(255),
    @branchlabel nvarchar(50),
    @installationid int,
    @locationid int,
    @pageid int,
    @handle nvarchar(50),
    @handle2 nvarchar(50),
    @logicallineid int,
    @lineuse nvarchar(255),
    @gauge nvarchar(255),
    @color nvarchar(255),
    @type nvarchar(255),
    @voltage nvarchar(255),
    @linecurrent nvarchar(255),
    @partnumber nvarchar(255),
    @user1 nvarchar(255),
    @user2 nvarchar(255),
    @user3 nvarchar(255),
    @user4 nvarchar(255),
    @user5 nvarchar(255),
    @user6 nvarchar(255),
    @user7 nvarchar(255),
    @user8 nvarchar(255),
    @user9 nvarchar(255),
    @user10 nvarchar(255),
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO WireNoText (name, IsManual, tag, anum, branchlabel, installation_id, location_id, page_id, handle, handle2,
        logicalline_id, lineuse, gauge, color, type, voltage, linecurrent, partnumber,
        user1, user2, user3, user4, user5, user6, user7, user8, user9, user10, project_id)
    VALUES (@name, COALESCE(@ismanual, 0), @tag, dbo.fn_GetOrderStr(@tag), @branchlabel, @installationid, @locationid, @pageid,
        @handle, @handle2, @logicallineid, @lineuse, @gauge, @color, @type, @voltage, @linecurrent, @partnumber,
        @user1, @user2, @user3, @user4, @user5, @user6, @user7, @user8, @user9, @user10, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdateWireNoText
    @name nvarchar(255),
    @ismanual int,
    @tag nvarchar(255),
    @branchlabel nvarchar(50),
    @installationid int,
    @locationid int,
    @pageid int,
    @handle nvarchar(50),
    @handle2 nvarchar(50),
    @logicallineid int,
    @lineuse nvarchar(255),
    @gauge nvarchar(255),
    @color nvarchar(255),
    @type nvarchar(255),
    @voltage nvarchar(255),
    @linecurrent nvarchar(255),
    @partnumber nvarchar(255),
    @user1 nvarchar(255),
    @user2 nvarchar(255),
    @user3 nvarchar(255),
    @user4 nvarchar(255),
    @user5 nvarchar(255),
    @user6 nvarchar(255),
    @user7 nvarchar(255),
    @user8 nvarchar(255),
    @user9 nvarchar(255),
    @user10 nvarchar(255),
    @projectid int,
    @textid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE WireNoText SET name = @name, IsManual = COALESCE(@ismanual, 0), tag = @tag, anum = dbo.fn_GetOrderStr(@tag),
        branchlabel = @branchlabel, installation_id = @installationid, location_id = @locationid, page_id = @pageid,
        handle = @handle, handle2 = @handle2, logicalline_id = @logicallineid, lineuse = @lineuse, gauge = @gauge,
        color = @color, type = @type, voltage = @voltage, linecurrent = @linecurrent, partnumber = @partnumber,
        user1 = @user1, user2 = @user2, user3 = @user3, user4 = @user4, user5 = @user5, user6 = @user6, user7 = @user7,
        user8 = @user8, user9 = @user9, user10 = @user10
    WHERE id = @textid
END
GO

CREATE PROCEDURE DeleteWireNoText
    @textid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM WireNoText WHERE id = @textid
END
GO

-- The readers give wire-number rows in the DataTable shape of CreateWireNoText (plus project_id),
-- the shape SaveWireNoText takes back.
CREATE PROCEDURE GetWireNoText
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
    WHERE WireNoText.project_id = @projectid
    ORDER BY WireNoText.anum
END
GO

-- Wire numbers with the names of their page, installation and location.
CREATE PROCEDURE GetWireNoTextInfo
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT WireNoText.id, WireNoText.tag, WireNoText.branchlabel, WireNoText.IsManual AS ismanual,
        WireNoText.logicalline_id AS logicallineid, WireNoText.page_id AS pageid, Page.name AS page,
        Installation.name AS installation, Location.name AS location
    FROM WireNoText LEFT OUTER JOIN Page ON Page.id = WireNoText.page_id
        LEFT OUTER JOIN Installation ON Installation.id = WireNoText.installation_id
        LEFT OUTER JOIN Location ON Location.id = WireNoText.location_id
    WHERE WireNoText.project_id = @projectid
    ORDER BY WireNoText.anum
END
GO

CREATE PROCEDURE GetWireNoText_P_id
    @textid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
    WHERE WireNoText.id = @textid
END
GO

CREATE PROCEDURE GetWireNoText_P_lineid
    @lineid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
    WHERE WireNoText.logicalline_id = @lineid AND WireNoText.project_id > 0
    ORDER BY WireNoText.id
END
GO

-- The wire numbers of every line on the same branch (@isbranch = 1) or on the same potential
-- (@isbranch = 0) as the line.
CREATE PROCEDURE GetWireNoText_P_lineid1
    @lineid int,
    @isbranch int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
        INNER JOIN LogicalLine ON LogicalLine.id = WireNoText.logicalline_id
        INNER JOIN LogicalLine AS Line ON Line.id = @lineid
    WHERE WireNoText.project_id > 0
      AND (LogicalLine.id = @lineid
        OR (@isbranch = 1 AND LogicalLine.branch_id = Line.branch_id)
        OR (@isbranch = 0 AND LogicalLine.potential_id = Line.potential_id))
    ORDER BY WireNoText.id
END
GO

CREATE PROCEDURE GetWireNoText_P_pagepotid
    @pagepotentialid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
        INNER JOIN LogicalLine ON LogicalLine.id = WireNoText.logicalline_id
    WHERE LogicalLine.PagePotential_id = @pagepotentialid AND WireNoText.project_id > 0
    ORDER BY WireNoText.id
END
GO

-- The wire number whose text (handle) or second text (handle2) has this handle on the page.
CREATE PROCEDURE GetWireNoText_P_handle
    @handle nvarchar(50),
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
    WHERE WireNoText.page_id = @pageid AND (WireNoText.handle = @handle OR WireNoText.handle2 = @handle)
      AND WireNoText.project_id > 0
END
GO

CREATE PROCEDURE GetWireNoText_P_pageid
    @pageid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateWireNoText.*, WireNoText.project_id
    FROM CreateWireNoText INNER JOIN WireNoText ON WireNoText.id = CreateWireNoText.id
    WHERE WireNoText.page_id = @pageid AND WireNoText.project_id > 0
    ORDER BY WireNoText.anum
END
GO

-- The wire-number tags beginning with @textname on lines of the drawing mode, in natural order.
-- @isall = 1: numbered over all installations and locations (one row a tag); 0: one row a tag
-- in each installation and location.
CREATE PROCEDURE GetSortedWireNoText
    @textname nvarchar(255),
    @drawingmode nvarchar(50),
    @isall int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT WireNoText.tag, WireNoText.anum,
        CASE WHEN @isall = 1 THEN NULL ELSE WireNoText.installation_id END AS installationid,
        CASE WHEN @isall = 1 THEN NULL ELSE WireNoText.location_id END AS locationid
    FROM WireNoText INNER JOIN LogicalLine ON LogicalLine.id = WireNoText.logicalline_id
    WHERE WireNoText.project_id = @projectid AND WireNoText.tag LIKE @textname + '%'
      AND (LogicalLine.drawingmode = @drawingmode OR @drawingmode IS NULL)
    ORDER BY WireNoText.anum
END
GO

/* ---- Cables ---------------------------------------------------------------------------- */

-- The cable (cable symbol, its device and parent device) on the line, or else on another line
-- of the line's branch (@isbranch = 1) or potential (@isbranch = 0).
CREATE PROCEDURE GetCableFromLine
    @lineid int,
    @isbranch int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, Symbol.id AS symbolid, Symbol.corename, Symbol.device_id AS deviceid
    FROM LogicalLine INNER JOIN LogicalLine AS Line ON Line.id = @lineid
        INNER JOIN Symbol ON Symbol.id = LogicalLine.cable_id
        INNER JOIN Device ON Device.id = Symbol.device_id
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    WHERE LogicalLine.id = @lineid
       OR (@isbranch = 1 AND LogicalLine.branch_id = Line.branch_id)
       OR (@isbranch = 0 AND LogicalLine.potential_id = Line.potential_id)
    ORDER BY CASE WHEN LogicalLine.id = @lineid THEN 0 ELSE 1 END, LogicalLine.id
END
GO

CREATE PROCEDURE GetCableFromBranch
    @branchid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT ParentDevice.id, ParentDevice.name, Symbol.id AS symbolid, Symbol.corename, Symbol.device_id AS deviceid
    FROM LogicalLine INNER JOIN Symbol ON Symbol.id = LogicalLine.cable_id
        INNER JOIN Device ON Device.id = Symbol.device_id
        INNER JOIN ParentDevice ON ParentDevice.id = Device.parent_device_id
    WHERE LogicalLine.branch_id = @branchid
    ORDER BY LogicalLine.id
END
GO

/* ---- Page links (wire links across pages) ---------------------------------------------- */

CREATE PROCEDURE AddPageLink
    @symbolcpid int,
    @symbolid int,
    @deviceid int,
    @parentdeviceid int,
    @type int,
    @group_name nvarchar(50),
    @cablesymbolid int,
    @wirenotextid int,
    @layer nvarchar(50),
    @targetcpid int,
    @pagepotentialid int,
    @pageid int,
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PageLink (symbolcp_id, symbol_id, device_id, parent_device_id, type, group_name, cable_symbol_id,
        wirenotext_id, layer, targetcp_id, pagepotential_id, page_id, project_id)
    VALUES (@symbolcpid, @symbolid, @deviceid, @parentdeviceid, @type, @group_name, @cablesymbolid,
        @wirenotextid, @layer, @targetcpid, @pagepotentialid, @pageid, @projectid)
END
GO

-- A page link is keyed by its connection point.
CREATE PROCEDURE UpdatePageLink
    @symbolid int,
    @deviceid int,
    @parentdeviceid int,
    @type int,
    @group_name nvarchar(50),
    @cablesymbolid int,
    @wirenotextid int,
    @layer nvarchar(50),
    @targetcpid int,
    @pagepotentialid int,
    @pageid int,
    @projectid int,
    @symbolcpid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PageLink SET symbol_id = @symbolid, device_id = @deviceid, parent_device_id = @parentdeviceid, type = @type,
        group_name = @group_name, cable_symbol_id = @cablesymbolid, wirenotext_id = @wirenotextid, layer = @layer,
        targetcp_id = @targetcpid, pagepotential_id = @pagepotentialid, page_id = @pageid
    WHERE symbolcp_id = @symbolcpid AND project_id = @projectid
END
GO

CREATE PROCEDURE DeletePageLink
    @symbolcpid int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM PageLink WHERE symbolcp_id = @symbolcpid
END
GO

-- The readers give page-link rows in the DataTable shape of CreatePageLink.
CREATE PROCEDURE GetPageLink
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreatePageLink WHERE projectid = @projectid ORDER BY symbolcpid
END
GO

CREATE PROCEDURE GetPageLink_p_symbolid
    @symbolid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreatePageLink WHERE symbolid = @symbolid AND projectid > 0 ORDER BY symbolcpid
END
GO

CREATE PROCEDURE GetPageLink_p_potentialid
    @potentialid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreatePageLink WHERE pagepotentialid = @potentialid AND projectid > 0 ORDER BY symbolcpid
END
GO

CREATE PROCEDURE GetPageLink_p_parentdevice
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreatePageLink WHERE parentdeviceid = @parentdeviceid AND projectid > 0 ORDER BY symbolcpid
END
GO

CREATE PROCEDURE GetPageLink_p_symbolcpid
    @symbolcpid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreatePageLink WHERE symbolcpid = @symbolcpid AND projectid > 0
END
GO

-- The link groups (index = group name) of a wire-link device, with their link type.
CREATE PROCEDURE GetPageLinkIndex
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT group_name, type FROM PageLink
    WHERE parent_device_id = @parentdeviceid AND project_id > 0 AND group_name IS NOT NULL
    ORDER BY group_name
END
GO

-- Where the symbols of a wire-link device stand: symbol, handle and page.
CREATE PROCEDURE GetWireLinkUsage
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Symbol.id AS symbolid, Symbol.handle, Symbol.page_id AS pageid, Page.name AS page, Symbol.wirelinkgroup
    FROM Symbol INNER JOIN Device ON Device.id = Symbol.device_id
        INNER JOIN Page ON Page.id = Symbol.page_id
    WHERE Device.parent_device_id = @parentdeviceid AND Symbol.project_id > 0
    ORDER BY Symbol.page_id, Symbol.id
END
GO

-- Sets the link type and group of the project's page links from the session table
-- #UpdateSymbolPageLink(symid, type, groupname) that the caller has filled (symid: the link
-- symbol; type 0 pair, 2 star primary, 3 star secondary, 4 multi-reference).
CREATE PROCEDURE UpdateForceWireLink
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PageLink SET type = (SELECT MIN(type) FROM #UpdateSymbolPageLink WHERE symid = PageLink.symbol_id),
        group_name = (SELECT MIN(groupname) FROM #UpdateSymbolPageLink WHERE symid = PageLink.symbol_id)
    WHERE project_id = @projectid AND symbol_id IN (SELECT symid FROM #UpdateSymbolPageLink)
END
GO

/* ---- Potentials and branches ----------------------------------------------------------- */

-- Reserves a new potential id.
CREATE PROCEDURE AddTempPotential
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO TempPotential (project_id) VALUES (@projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- The connection points (xcp) of the project's device family @devicefamily, in the role (symbolRef)
-- that @subtype names, that stand in the same potential group as its connection point @enthandle.
CREATE PROCEDURE GetPotentialGroupByDev
    @devicefamily nvarchar(255),
    @subtype nvarchar(50),
    @enthandle nvarchar(255),
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT T.c.value('@name', 'nvarchar(255)') AS cpname, T.c.value('@potgrp', 'nvarchar(255)') AS potgrp
    FROM DevInfo CROSS APPLY devFamilyXML.nodes('deviceFamily/symbolRef/choice[@name = sql:variable("@subtype")]/xcp[@potgrp = ../xcp[@name = sql:variable("@enthandle")]/@potgrp]') AS T(c)
    WHERE devFamily = @devicefamily AND project_id = @projectid
END
GO

CREATE PROCEDURE AddBranch
    @groupindex int,
    @potentialid int,
    @cp1id int,
    @cp2id int,
    @isforce int,
    @pageid int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Branch (group_index, potential_id, cp1_id, cp2_id, isforce, page_id, project_id)
    VALUES (@groupindex, @potentialid, @cp1id, @cp2id, COALESCE(@isforce, 0), @pageid, @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

-- The page of a branch stays as added.
CREATE PROCEDURE UpdateBranch
    @groupindex int,
    @potentialid int,
    @cp1id int,
    @cp2id int,
    @isforce int,
    @projectid int,
    @branchid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Branch SET group_index = @groupindex, potential_id = @potentialid, cp1_id = @cp1id, cp2_id = @cp2id,
        isforce = COALESCE(@isforce, 0)
    WHERE id = @branchid
END
GO

-- Deletes a branch; its lines lose their branch.
CREATE PROCEDURE DeleteBranch
    @branchid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE LogicalLine SET branch_id = NULL WHERE branch_id = @branchid
    DELETE FROM Branch WHERE id = @branchid
END
GO

-- Deletes the branches that end at a connection point of the parent device's symbols.
CREATE PROCEDURE DeleteBranchByPDevID
    @parentdeviceid int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @cps TABLE (id int)
    INSERT INTO @cps (id)
    SELECT SymbolCP.id FROM SymbolCP INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
        INNER JOIN Device ON Device.id = Symbol.device_id
    WHERE Device.parent_device_id = @parentdeviceid
    UPDATE LogicalLine SET branch_id = NULL
    WHERE branch_id IN (SELECT id FROM Branch WHERE cp1_id IN (SELECT id FROM @cps) OR cp2_id IN (SELECT id FROM @cps))
    DELETE FROM Branch WHERE cp1_id IN (SELECT id FROM @cps) OR cp2_id IN (SELECT id FROM @cps)
END
GO

-- The readers give branch rows in the DataTable shape of CreateBranch.
CREATE PROCEDURE GetBranch
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreateBranch WHERE projectid = @projectid ORDER BY id
END
GO

CREATE PROCEDURE GetBranch_P_potentialid
    @potentialid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreateBranch WHERE potentialid = @potentialid AND projectid > 0 ORDER BY id
END
GO

CREATE PROCEDURE GetBranch_P_id
    @branchid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreateBranch WHERE id = @branchid
END
GO

-- The branches that end at the connection point.
CREATE PROCEDURE GetBranch_P_cpid
    @cpid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT * FROM CreateBranch WHERE (cp1id = @cpid OR cp2id = @cpid) AND projectid > 0 ORDER BY id
END
GO

-- The branch of the line.
CREATE PROCEDURE GetBranch_P_logicallineid
    @logicallineid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT CreateBranch.* FROM CreateBranch INNER JOIN LogicalLine ON LogicalLine.branch_id = CreateBranch.id
    WHERE LogicalLine.id = @logicallineid
END
GO

CREATE PROCEDURE AddPageBranch
    @pagepotentialid int,
    @pageid int,
    @cp1id int,
    @cp2id int,
    @groupindex int,
    @isforce int,
    @projectid int,
    @newid int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO PageBranch (PagePotential_id, page_id, cp1_id, cp2_id, group_index, isforce, project_id)
    VALUES (@pagepotentialid, @pageid, @cp1id, @cp2id, @groupindex, COALESCE(@isforce, 0), @projectid)
    SET @newid = SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE UpdatePageBranch
    @pagepotentialid int,
    @pageid int,
    @cp1id int,
    @cp2id int,
    @groupindex int,
    @isforce int,
    @projectid int,
    @pagebranchid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE PageBranch SET PagePotential_id = @pagepotentialid, page_id = @pageid, cp1_id = @cp1id, cp2_id = @cp2id,
        group_index = @groupindex, isforce = COALESCE(@isforce, 0)
    WHERE id = @pagebranchid
END
GO

-- Deletes a page branch; its lines lose it.
CREATE PROCEDURE DeletePageBranch
    @pagebranchid int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE LogicalLine SET PageBranch_id = NULL WHERE PageBranch_id = @pagebranchid
    DELETE FROM PageBranch WHERE id = @pagebranchid
END
GO

/* ---- Page-to-page wiring (RW_) --------------------------------------------------------- */

-- The project's pages that hold wire links to other pages.
CREATE PROCEDURE GetRW_Page
    @projectid int
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT Page.id, Page.name
    FROM Page INNER JOIN PageLink ON PageLink.page_id = Page.id
    WHERE Page.project_id = @projectid AND PageLink.targetcp_id IS NOT NULL
    ORDER BY Page.id
END
GO

-- The wire links that lead from one of the two pages to the other.
CREATE PROCEDURE GetRW_Way
    @projectid int,
    @page1id int,
    @page2id int
AS
BEGIN
    SET NOCOUNT ON
    SELECT PageLink.symbolcp_id AS symbolcpid, PageLink.targetcp_id AS targetcpid, PageLink.page_id AS pageid,
        Symbol.page_id AS targetpageid, PageLink.group_name, PageLink.type
    FROM PageLink INNER JOIN SymbolCP ON SymbolCP.id = PageLink.targetcp_id
        INNER JOIN Symbol ON Symbol.id = SymbolCP.symbol_id
    WHERE PageLink.project_id = @projectid
      AND ((PageLink.page_id = @page1id AND Symbol.page_id = @page2id) OR (PageLink.page_id = @page2id AND Symbol.page_id = @page1id))
    ORDER BY PageLink.symbolcp_id
END
GO

-- The branches that join a connection point on one of the two pages to one on the other.
CREATE PROCEDURE GetRW_Branch
    @projectid int,
    @page1id int,
    @page2id int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Branch.id, Branch.potential_id AS potentialid, Branch.cp1_id AS cp1id, Branch.cp2_id AS cp2id,
        Symbol1.page_id AS page1id, Symbol2.page_id AS page2id
    FROM Branch INNER JOIN SymbolCP AS CP1 ON CP1.id = Branch.cp1_id
        INNER JOIN Symbol AS Symbol1 ON Symbol1.id = CP1.symbol_id
        INNER JOIN SymbolCP AS CP2 ON CP2.id = Branch.cp2_id
        INNER JOIN Symbol AS Symbol2 ON Symbol2.id = CP2.symbol_id
    WHERE Branch.project_id = @projectid
      AND ((Symbol1.page_id = @page1id AND Symbol2.page_id = @page2id) OR (Symbol1.page_id = @page2id AND Symbol2.page_id = @page1id))
    ORDER BY Branch.id
END
GO
