-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Config/ReportTemplate.mdb: the reports database of a project. ConvertReport.ConvertReportData
-- copies it to <project folder>\Reports.mdb, links the project tables of the SQL Server database
-- (Branch1, Device1, ...), the parts database, the phrases and the catalog, and makes per-project
-- views of the links under the plain table names (Branch, Device, ...). The queries below read
-- those views; the Rep_ tables and PAGE_FORMAT are what the reports print, filled by position.
--
-- Saved queries (Jet's views and procedures) are rows of MSysJetQueries, which the OLE DB stand-in
-- reads: Kind is VIEW or PROCEDURE, Params the parameter list of CREATE PROCEDURE name (Params),
-- Body the query in Jet SQL.

BEGIN;

CREATE TABLE PAGE_FORMAT (
    NAME         VARCHAR(255) COLLATE NOCASE,
    DESCR        VARCHAR(255) COLLATE NOCASE,
    X_MIN        DOUBLE,
    Y_MIN        DOUBLE,
    X_MAX        DOUBLE,
    Y_MAX        DOUBLE,
    LINENO_MACRO VARCHAR(255) COLLATE NOCASE
);

-- PLC addresses, and the device connected to each address's connection point.
CREATE TABLE Rep_PLCList (
    Installation    VARCHAR(255) COLLATE NOCASE,
    Location        VARCHAR(255) COLLATE NOCASE,
    DeviceID        VARCHAR(255) COLLATE NOCASE,
    DrawingSet      VARCHAR(255) COLLATE NOCASE,
    Page            VARCHAR(255) COLLATE NOCASE,
    Line_no         VARCHAR(255) COLLATE NOCASE,
    Address         VARCHAR(255) COLLATE NOCASE,
    FunctionText    VARCHAR(255) COLLATE NOCASE,
    CP              VARCHAR(255) COLLATE NOCASE,
    To_Installation VARCHAR(255) COLLATE NOCASE,
    To_Location     VARCHAR(255) COLLATE NOCASE,
    To_DeviceID     VARCHAR(255) COLLATE NOCASE,
    To_CP           VARCHAR(255) COLLATE NOCASE
);

-- Cables, with the devices at both ends of the line the cable symbol sits on.
CREATE TABLE Rep_cablelist (
    Installation      VARCHAR(255) COLLATE NOCASE,
    Location          VARCHAR(255) COLLATE NOCASE,
    DeviceID          VARCHAR(255) COLLATE NOCASE,
    CableType         VARCHAR(255) COLLATE NOCASE,
    Description       VARCHAR(255) COLLATE NOCASE,
    Length            VARCHAR(255) COLLATE NOCASE,
    Gauge             VARCHAR(255) COLLATE NOCASE,
    Quantity          VARCHAR(255) COLLATE NOCASE,
    PartNumber        VARCHAR(255) COLLATE NOCASE,
    Used              VARCHAR(255) COLLATE NOCASE,
    From_Installation VARCHAR(255) COLLATE NOCASE,
    From_Location     VARCHAR(255) COLLATE NOCASE,
    From_DeviceID     VARCHAR(255) COLLATE NOCASE,
    To_Installation   VARCHAR(255) COLLATE NOCASE,
    To_Location       VARCHAR(255) COLLATE NOCASE,
    To_DeviceID       VARCHAR(255) COLLATE NOCASE
);

-- Cable cores (the connection points of cable symbols) and the devices they run between.
CREATE TABLE Rep_FieldWire (
    Installation      VARCHAR(255) COLLATE NOCASE,
    Location          VARCHAR(255) COLLATE NOCASE,
    DeviceID          VARCHAR(255) COLLATE NOCASE,
    CableType         VARCHAR(255) COLLATE NOCASE,
    Description       VARCHAR(255) COLLATE NOCASE,
    Length            VARCHAR(255) COLLATE NOCASE,
    Gauge             VARCHAR(255) COLLATE NOCASE,
    Family            VARCHAR(255) COLLATE NOCASE,
    PartNumber        VARCHAR(255) COLLATE NOCASE,
    Wire              VARCHAR(255) COLLATE NOCASE,
    From_Installation VARCHAR(255) COLLATE NOCASE,
    From_Location     VARCHAR(255) COLLATE NOCASE,
    From_DeviceID     VARCHAR(255) COLLATE NOCASE,
    To_Installation   VARCHAR(255) COLLATE NOCASE,
    To_Location       VARCHAR(255) COLLATE NOCASE,
    To_DeviceID       VARCHAR(255) COLLATE NOCASE
);

-- Terminal and plug connection points, their jumper and the device wired to them.
CREATE TABLE Rep_Terminals (
    Installation    VARCHAR(255) COLLATE NOCASE,
    Location        VARCHAR(255) COLLATE NOCASE,
    TerminalStrip   VARCHAR(255) COLLATE NOCASE,
    TerminalNo      VARCHAR(255) COLLATE NOCASE,
    Jumper          VARCHAR(255) COLLATE NOCASE,
    DrawingSet      VARCHAR(255) COLLATE NOCASE,
    Page            VARCHAR(255) COLLATE NOCASE,
    Line_no         VARCHAR(255) COLLATE NOCASE,
    CP              VARCHAR(255) COLLATE NOCASE,
    To_Installation VARCHAR(255) COLLATE NOCASE,
    To_Location     VARCHAR(255) COLLATE NOCASE,
    To_DeviceID     VARCHAR(255) COLLATE NOCASE
);

CREATE TABLE MSysJetQueries (
    Name         VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    Kind         VARCHAR(20) NOT NULL,
    Params       TEXT,
    Body         TEXT NOT NULL,
    DateCreated  DATETIME,
    DateModified DATETIME
);

-- temp_FromToByCPID: where a connection point is (installation, location, device).
-- temp_plc: each address of a PLC symbol (attribute AddressText_nnn) at the symbol's connection
-- point numbered nnn, with the function text of the same number (PLCFunctionText_nnn).
INSERT INTO MSysJetQueries (Name, Kind, Params, Body, DateCreated, DateModified) VALUES
('temp_FromToByCPID', 'VIEW', NULL,
 'SELECT SymbolCP.id AS cpid, Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceID, SymbolCP.name AS CP FROM ((((SymbolCP INNER JOIN Symbol ON SymbolCP.symbol_id = Symbol.id) INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) LEFT JOIN Installation ON ParentDevice.installation_id = Installation.id) LEFT JOIN Location ON ParentDevice.location_id = Location.id',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('temp_plc', 'VIEW', NULL,
 'SELECT SymbolCP.id AS cpid, Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceID, DrawingSet.name AS DrawingSet, Page.name AS Page, Symbol.line_no AS Line_no, Address.value AS address, FuncText.value AS functiontext, SymbolCP.name AS CP FROM ((((((((SymbolCP INNER JOIN Symbol ON SymbolCP.symbol_id = Symbol.id) INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) LEFT JOIN Installation ON ParentDevice.installation_id = Installation.id) LEFT JOIN Location ON ParentDevice.location_id = Location.id) INNER JOIN Page ON Symbol.page_id = Page.id) LEFT JOIN DrawingSet ON Page.document_id = DrawingSet.id) INNER JOIN SymbolAttribute AS Address ON (Address.symbol_id = Symbol.id AND Val(Mid(Address.name, 13)) = Val(SymbolCP.name))) LEFT JOIN SymbolAttribute AS FuncText ON (FuncText.symbol_id = Symbol.id AND FuncText.name = ''PLCFunctionText'' & Mid(Address.name, 12)) WHERE Symbol.type = ''plc'' AND Address.type = ''AddressText''',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00');

COMMIT;
