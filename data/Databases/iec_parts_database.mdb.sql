-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Databases/iec_parts_database.mdb: the parts database of the IEC mode, which the reports database
-- links as parts_database (ConvertReport.ConvertReportData). Shipped empty.

BEGIN;

CREATE TABLE parts_database (
    id                    INTEGER PRIMARY KEY AUTOINCREMENT,
    Part_Number           VARCHAR(255) NOT NULL COLLATE NOCASE,
    Category              VARCHAR(255) COLLATE NOCASE,
    Manufacturer          VARCHAR(255) COLLATE NOCASE,
    Catalog_Number        VARCHAR(255) COLLATE NOCASE,
    Detailed_Description1 VARCHAR(255) COLLATE NOCASE
);

COMMIT;
