-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Catalogs/ANSI-IEEE/Catalog.mdb: the catalog of the ANSI-IEEE mode (one symbol, family, macro and
-- title block), laid out as Catalogs/IEC/Catalog.mdb.

-- The tables are those of the catalog template.
.read Config/CatalogTemplate.mdb.sql

BEGIN;

INSERT INTO BlkInfo (blkName, anum, blkDesc, desc_id, type, date_modify, category, blkSymXML) VALUES
('CR_COIL', '$CR_COIL', 'Control relay coil', '', 'Schematic', '2024-01-15 09:30:00', 'Symbols;Relays;',
 '<symbol name="CR_COIL" type="Schematic" date="2024-01-15 09:30:00" mark="0" prefix="IN"><text name="DeviceID1" ip="-6 4"><value default="CR" hidden="0"/></text><text name="CrossReference" ip="0 -12"/><cp name="cp1" ip="-5 0"><text><value default="A1" hidden="0"/></text></cp><cp name="cp2" ip="5 0"><text><value default="A2" hidden="0"/></text></cp></symbol>');

INSERT INTO DevInfo (devFamily, anum, devDesc, desc_id, devSymName, date_modify, category, devFamilyXML) VALUES
('CR', '$CR', 'Control relay', '', ';CR_COIL;', '2024-01-20 10:00:00', 'Families;',
 '<deviceFamily name="CR" version="1.0" type="std"><descs><desc order="1" name="Description" phraseid="">Control relay</desc></descs><xref name="" symbolName="" abs="false" ip=" "/><symbolRef name="Coil" desc="Coil"><choice name="Coil" symbolName="CR_COIL" number=""><xcp name="A1" potgrp=""/><xcp name="A2" potgrp=""/></choice></symbolRef></deviceFamily>');

INSERT INTO MacroInfo (mcrName, anum, mcrDesc, desc_id, date_modify, category, mcrXML) VALUES
('RUNG', '$RUNG', 'Ladder rung', '', '2024-02-01 08:00:00', 'Macros;',
 '<Macro name="RUNG"><symbol name="CR_COIL" x="100" y="0" tag="CR1"/></Macro>');

INSERT INTO TitleBlockInfo (mcrName, anum, mcrDesc, desc_id, date_modify, category, mcrXML) VALUES
('TB_B', '$TB_B', 'Title block B size', '', '2024-02-10 12:00:00', 'TitleBlocks;',
 '<TB name="TB_B" width="17" height="11"><text name="Title" handle="" x="12" y="1"/></TB>');

COMMIT;
