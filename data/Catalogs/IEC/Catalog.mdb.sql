-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Catalogs/IEC/Catalog.mdb: the catalog of the IEC mode. The setup XML names its folder
-- (Config/CatalogPaths/Path); the aggregated catalog (Config/Device.mdb) links its four tables.
-- Symbols (BlkInfo.blkSymXML) hold the symbol's date, texts and connection points; device families
-- (DevInfo.devFamilyXML) name the symbols of each role and their connection points (devSymName
-- lists the symbols, each between ';'); macros and title blocks hold their XML in mcrXML.

-- The tables are those of the catalog template.
.read Config/CatalogTemplate.mdb.sql

BEGIN;

INSERT INTO BlkInfo (blkName, anum, blkDesc, desc_id, type, date_modify, category, blkSymXML) VALUES
('COIL', '$COIL', 'Relay coil', '', 'Schematic', '2024-01-15 09:30:00', 'Symbols;Relays;',
 '<symbol name="COIL" type="Schematic" date="2024-01-15 09:30:00" mark="0" prefix="IN"><text name="DeviceID1" ip="-6 4"><value default="K" hidden="0"/></text><text name="CrossReference" ip="0 -12"/><cp name="cp1" ip="0 5"><text><value default="A1" hidden="0"/></text></cp><cp name="cp2" ip="0 -5"><text><value default="A2" hidden="0"/></text></cp></symbol>'),
('NO_CONTACT', '$NO_CONTACT', 'Normally open contact', '', 'Schematic', '2024-01-15 09:31:00', 'Symbols;Contacts;',
 '<symbol name="NO_CONTACT" type="Schematic" date="2024-01-15 09:31:00" mark="0" prefix="NO"><text name="DeviceID1" ip="-6 4"><value default="K" hidden="0"/></text><cp name="cp1" ip="0 5"><text><value default="13" hidden="0"/></text></cp><cp name="cp2" ip="0 -5"><text><value default="14" hidden="0"/></text></cp></symbol>'),
('NC_CONTACT', '$NC_CONTACT', 'Normally closed contact', '', 'Schematic', '2024-01-15 09:32:00', 'Symbols;Contacts;',
 '<symbol name="NC_CONTACT" type="Schematic" date="2024-01-15 09:32:00" mark="0" prefix="NC"><text name="DeviceID1" ip="-6 4"><value default="K" hidden="0"/></text><cp name="cp1" ip="0 5"><text><value default="21" hidden="0"/></text></cp><cp name="cp2" ip="0 -5"><text><value default="22" hidden="0"/></text></cp></symbol>'),
('MOTOR', '$MOTOR', 'Three-phase motor', '', 'Schematic', '2024-01-16 14:00:00', 'Symbols;Motors;',
 '<symbol name="MOTOR" type="Schematic" date="2024-01-16 14:00:00" mark="1" prefix="OUT"><text name="DeviceID1" ip="-8 6"><value default="M" hidden="0"/></text><cp name="cp1" ip="-4 8"><text><value default="U" hidden="0"/></text></cp><cp name="cp2" ip="0 8"><text><value default="V" hidden="0"/></text></cp><cp name="cp3" ip="4 8"><text><value default="W" hidden="0"/></text></cp></symbol>'),
('RELAY_PANEL', '$RELAY_PANEL', 'Relay footprint', '', 'Panel', '2024-01-16 14:10:00', 'Symbols;Relays;',
 '<symbol name="RELAY_PANEL" type="Panel" date="2024-01-16 14:10:00" mark="0" prefix="IN"><text name="DeviceID1" ip="-6 4"><value default="K" hidden="0"/></text></symbol>');

INSERT INTO DevInfo (devFamily, anum, devDesc, desc_id, devSymName, date_modify, category, devFamilyXML) VALUES
('RELAY', '$RELAY', 'Control relay', '', ';COIL;NO_CONTACT;NC_CONTACT;', '2024-01-20 10:00:00', 'Families;',
 '<deviceFamily name="RELAY" version="1.0" type="std"><descs><desc order="1" name="Description" phraseid="">Control relay</desc></descs><xref name="" symbolName="" abs="false" ip=" "/><symbolRef name="Coil" desc="Coil"><choice name="Coil" symbolName="COIL" number=""><xcp name="A1" potgrp=""/><xcp name="A2" potgrp=""/></choice></symbolRef><symbolRef name="NO" desc="Normally open"><choice name="NO" symbolName="NO_CONTACT" number="1"><xcp name="13" potgrp="1"/><xcp name="14" potgrp="1"/></choice></symbolRef><symbolRef name="NC" desc="Normally closed"><choice name="NC" symbolName="NC_CONTACT" number="2"><xcp name="21" potgrp="2"/><xcp name="22" potgrp="2"/></choice></symbolRef></deviceFamily>'),
('MOTOR_3PH', '$MOTOR_013$PH', 'Three-phase motor', '', ';MOTOR;', '2024-01-20 10:05:00', 'Families;',
 '<deviceFamily name="MOTOR_3PH" version="1.0" type="std"><descs><desc order="1" name="Description" phraseid="">Three-phase motor</desc></descs><xref name="" symbolName="" abs="false" ip=" "/><symbolRef name="Motor" desc="Motor"><choice name="Motor" symbolName="MOTOR" number=""><xcp name="U" potgrp="1"/><xcp name="V" potgrp="2"/><xcp name="W" potgrp="3"/></choice></symbolRef></deviceFamily>');

INSERT INTO MacroInfo (mcrName, anum, mcrDesc, desc_id, date_modify, category, mcrXML) VALUES
('MOTOR_STARTER', '$MOTOR_STARTER', 'Direct-on-line starter', '', '2024-02-01 08:00:00', 'Macros;',
 '<Macro name="MOTOR_STARTER"><symbol name="COIL" x="0" y="0" tag="K1"/><symbol name="NO_CONTACT" x="20" y="0" tag="K1"/><symbol name="MOTOR" x="40" y="0" tag="M1"/></Macro>'),
('SELF_HOLDING', '$SELF_HOLDING', 'Self-holding circuit', '', '2024-02-01 08:10:00', 'Macros;',
 '<Macro name="SELF_HOLDING"><symbol name="NO_CONTACT" x="0" y="0" tag="K1"/><symbol name="COIL" x="0" y="-20" tag="K1"/></Macro>');

INSERT INTO TitleBlockInfo (mcrName, anum, mcrDesc, desc_id, date_modify, category, mcrXML) VALUES
('TB_A3', '$TB_A013', 'Title block A3', '', '2024-02-10 12:00:00', 'TitleBlocks;',
 '<TB name="TB_A3" width="420" height="297"><text name="Title" handle="" x="300" y="20"/><text name="DrawingNo" handle="" x="380" y="10"/><text name="Date" handle="" x="300" y="10"/></TB>'),
('TB_A4', '$TB_A014', 'Title block A4', '', '2024-02-10 12:05:00', 'TitleBlocks;',
 '<TB name="TB_A4" width="297" height="210"><text name="Title" handle="" x="200" y="20"/><text name="DrawingNo" handle="" x="260" y="10"/><text name="Date" handle="" x="200" y="10"/></TB>');

COMMIT;
