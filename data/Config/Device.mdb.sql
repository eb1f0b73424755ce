-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Config/Device.mdb: the aggregated catalog. The code copies it to the user's folder, and on start
-- (DBDevice.CheckCatalogs, through MDBProxy.Proxy.CreateViewWow6432) empties FileInfo, drops the
-- procedures but GetSymbolPath, GetMacroPath and GetTitleBlockPath, registers each catalog folder of
-- the setup XML in FileInfo, links the BlkInfo, MacroInfo, TitleBlockInfo and DevInfo tables of
-- its Catalog.mdb as sym<i>, mac<i>, tit<i>, dev<i>, and makes the procedures BlkInfo, DevInfo,
-- MacroInfo and TitleBlockInfo the UNION ALL of them. As shipped, FileInfo is empty (so that first
-- start rebuilds) and the four unions have no members and no rows.
--
-- Saved queries (Jet's views and procedures) are rows of MSysJetQueries, which the OLE DB stand-in
-- reads: Kind is VIEW or PROCEDURE, Params the parameter list of CREATE PROCEDURE name (Params),
-- Body the query in Jet SQL.

BEGIN;

CREATE TABLE FileInfo (
    id           INTEGER PRIMARY KEY AUTOINCREMENT,
    filename     VARCHAR(255) COLLATE NOCASE,
    serialno     INTEGER,
    type         VARCHAR(50) COLLATE NOCASE,
    date_modify  DATETIME
);

CREATE TABLE MSysJetQueries (
    Name         VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    Kind         VARCHAR(20) NOT NULL,
    Params       TEXT,
    Body         TEXT NOT NULL,
    DateCreated  DATETIME,
    DateModified DATETIME
);

INSERT INTO MSysJetQueries (Name, Kind, Params, Body, DateCreated, DateModified) VALUES
('BlkInfo', 'PROCEDURE', NULL,
 'SELECT '''' AS blkName, '''' AS anum, '''' AS blkDesc, '''' AS desc_id, '''' AS type, NULL AS date_modify, '''' AS category, 0 AS FileInfo_id, '''' AS blkSymXML FROM FileInfo WHERE 1=0',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('DevInfo', 'PROCEDURE', NULL,
 'SELECT '''' AS devFamily, '''' AS anum, '''' AS devDesc, '''' AS desc_id, NULL AS date_modify, '''' AS category, 0 AS FileInfo_id, '''' AS devFamilyXML, '''' AS devSymName FROM FileInfo WHERE 1=0',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('MacroInfo', 'PROCEDURE', NULL,
 'SELECT '''' AS mcrName, '''' AS anum, '''' AS mcrDesc, '''' AS desc_id, NULL AS date_modify, '''' AS category, 0 AS FileInfo_id, '''' AS mcrXML FROM FileInfo WHERE 1=0',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('TitleBlockInfo', 'PROCEDURE', NULL,
 'SELECT '''' AS mcrName, '''' AS anum, '''' AS mcrDesc, '''' AS desc_id, NULL AS date_modify, '''' AS category, 0 AS FileInfo_id, '''' AS mcrXML FROM FileInfo WHERE 1=0',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('GetSymbolPath', 'PROCEDURE', 'SymbolName Text(255)',
 'SELECT FileInfo.filename AS [path] FROM BlkInfo INNER JOIN FileInfo ON BlkInfo.FileInfo_id = FileInfo.Id WHERE BlkInfo.blkName = SymbolName ORDER BY FileInfo.serialno',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('GetMacroPath', 'PROCEDURE', 'MacroName Text(255)',
 'SELECT FileInfo.filename AS [path] FROM FileInfo INNER JOIN MacroInfo ON FileInfo.Id = MacroInfo.FileInfo_id WHERE MacroInfo.mcrName = MacroName ORDER BY FileInfo.serialno',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('GetTitleBlockPath', 'PROCEDURE', 'TitleBlockName Text(255)',
 'SELECT FileInfo.filename AS [path] FROM FileInfo INNER JOIN TitleBlockInfo ON FileInfo.Id = TitleBlockInfo.FileInfo_id WHERE TitleBlockInfo.mcrName = TitleBlockName ORDER BY FileInfo.serialno',
 '2024-01-01 00:00:00', '2024-01-01 00:00:00');

COMMIT;
