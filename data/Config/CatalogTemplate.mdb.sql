-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Config/CatalogTemplate.mdb: the empty catalog the aggregated catalog falls back on when no
-- catalog folder of the setup XML exists, and the pattern of a new catalog.

BEGIN;
-- Tables of a catalog file (BlkInfo: symbols, DevInfo: device families, MacroInfo: macros,
-- TitleBlockInfo: title blocks, changelog: edits, read by the shared-catalog cache). Text compares
-- without regard to case, as Jet's does; dates are kept as 'yyyy-MM-dd HH:mm:ss' text.
CREATE TABLE BlkInfo (
    blkName      VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    anum         VARCHAR(255) COLLATE NOCASE,
    blkDesc      VARCHAR(255) COLLATE NOCASE,
    desc_id      VARCHAR(255) COLLATE NOCASE,
    type         VARCHAR(50) COLLATE NOCASE,
    date_modify  DATETIME,
    category     VARCHAR(255) COLLATE NOCASE,
    blkSymXML    TEXT COLLATE NOCASE
);
CREATE TABLE DevInfo (
    devFamily    VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    anum         VARCHAR(255) COLLATE NOCASE,
    devDesc      VARCHAR(255) COLLATE NOCASE,
    desc_id      VARCHAR(255) COLLATE NOCASE,
    devSymName   TEXT COLLATE NOCASE,
    date_modify  DATETIME,
    category     VARCHAR(255) COLLATE NOCASE,
    devFamilyXML TEXT COLLATE NOCASE
);
CREATE TABLE MacroInfo (
    mcrName      VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    anum         VARCHAR(255) COLLATE NOCASE,
    mcrDesc      VARCHAR(255) COLLATE NOCASE,
    desc_id      VARCHAR(255) COLLATE NOCASE,
    date_modify  DATETIME,
    category     VARCHAR(255) COLLATE NOCASE,
    mcrXML       TEXT COLLATE NOCASE
);
CREATE TABLE TitleBlockInfo (
    mcrName      VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    anum         VARCHAR(255) COLLATE NOCASE,
    mcrDesc      VARCHAR(255) COLLATE NOCASE,
    desc_id      VARCHAR(255) COLLATE NOCASE,
    date_modify  DATETIME,
    category     VARCHAR(255) COLLATE NOCASE,
    mcrXML       TEXT COLLATE NOCASE
);
CREATE TABLE changelog (
    id           INTEGER PRIMARY KEY AUTOINCREMENT,
    objecttype   VARCHAR(50) NOT NULL COLLATE NOCASE,
    objectname   VARCHAR(255) NOT NULL COLLATE NOCASE,
    act          VARCHAR(50) NOT NULL COLLATE NOCASE,
    changetime   DATETIME NOT NULL
);
COMMIT;
