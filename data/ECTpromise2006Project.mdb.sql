-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- ECTpromise2006Project.mdb: the template of an Access project file, shipped beside the library
-- (AccessProject.CreateProjectDB copies it to <projectPath>\<projectName>.mdb). It holds the
-- tables whose empty row shape the typed layer asks for (AccessProject.CreateDataTable runs the
-- saved query Create<table>), and Page, whose names AccessProject.exist looks up. Columns are those
-- of the SQL Server project database (data/SQL_CreateDB.sql).

BEGIN;

CREATE TABLE Page (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(255) COLLATE NOCASE, installation_id INTEGER, location_id INTEGER,
    document_id INTEGER NOT NULL, pageMode VARCHAR(50), fileName VARCHAR(255), date_created DATETIME NOT NULL,
    pageFormat_id INTEGER NOT NULL, titleblock TEXT, scale DOUBLE, username VARCHAR(255), state VARCHAR(50),
    date_modify DATETIME NOT NULL, drawingFile_id INTEGER, [mod] INTEGER DEFAULT 0, project_id INTEGER NOT NULL
);
CREATE TABLE Branch (
    id INTEGER PRIMARY KEY AUTOINCREMENT, group_index INTEGER, potential_id INTEGER, cp1_id INTEGER NOT NULL,
    cp2_id INTEGER NOT NULL, isforce INTEGER DEFAULT 0, page_id INTEGER, wirenotext_id INTEGER, wireproperty_id INTEGER,
    ingroup_index INTEGER, project_id INTEGER NOT NULL
);
CREATE TABLE LogicalLine (
    id INTEGER PRIMARY KEY AUTOINCREMENT, x1 DOUBLE NOT NULL DEFAULT 0, y1 DOUBLE NOT NULL DEFAULT 0,
    x2 DOUBLE NOT NULL DEFAULT 0, y2 DOUBLE NOT NULL DEFAULT 0, page_id INTEGER NOT NULL, potential_id INTEGER,
    branch_id INTEGER, PagePotential_id INTEGER, PageBranch_id INTEGER, wireproperty_id INTEGER, cable_id INTEGER,
    type VARCHAR(50), drawingmode VARCHAR(50), style VARCHAR(50), color INTEGER, handle VARCHAR(50),
    bias INTEGER NOT NULL DEFAULT 0, layer VARCHAR(255), rightabout BIT NOT NULL DEFAULT 0, saveflag INTEGER DEFAULT 0,
    project_id INTEGER NOT NULL
);
CREATE TABLE PageLink (
    symbolcp_id INTEGER NOT NULL, symbol_id INTEGER NOT NULL, device_id INTEGER NOT NULL, parent_device_id INTEGER NOT NULL,
    type INTEGER NOT NULL DEFAULT 0, group_name VARCHAR(50), cable_symbol_id INTEGER, wirenotext_id INTEGER,
    layer VARCHAR(50), targetcp_id INTEGER, pagepotential_id INTEGER, page_id INTEGER, project_id INTEGER NOT NULL
);
CREATE TABLE PageBranch (
    id INTEGER PRIMARY KEY AUTOINCREMENT, PagePotential_id INTEGER, page_id INTEGER, cp1_id INTEGER NOT NULL,
    cp2_id INTEGER NOT NULL, group_index INTEGER, isforce INTEGER DEFAULT 0, refid INTEGER, project_id INTEGER NOT NULL
);

-- Saved queries (see Config/Device.mdb.sql): each Create<table> gives the table's columns and no rows.
CREATE TABLE MSysJetQueries (
    Name         VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    Kind         VARCHAR(20) NOT NULL,
    Params       TEXT,
    Body         TEXT NOT NULL,
    DateCreated  DATETIME,
    DateModified DATETIME
);
INSERT INTO MSysJetQueries (Name, Kind, Params, Body, DateCreated, DateModified) VALUES
('CreateBranch', 'PROCEDURE', NULL, 'SELECT * FROM Branch WHERE 1=0', '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('CreateLogicalLine', 'PROCEDURE', NULL, 'SELECT * FROM LogicalLine WHERE 1=0', '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('CreatePageLink', 'PROCEDURE', NULL, 'SELECT * FROM PageLink WHERE 1=0', '2024-01-01 00:00:00', '2024-01-01 00:00:00'),
('CreatePageBranch', 'PROCEDURE', NULL, 'SELECT * FROM PageBranch WHERE 1=0', '2024-01-01 00:00:00', '2024-01-01 00:00:00');

COMMIT;
