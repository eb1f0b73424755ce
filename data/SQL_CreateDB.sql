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
    isforce, refid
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
