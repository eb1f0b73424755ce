-- This script is the .mdb file named below, kept as SQL: the build makes the file (an SQLite
-- database, which the OLE DB stand-in in stubs/OleDb opens as a Jet file) with
--     sqlite3 -bail <file>.mdb < <file>.mdb.sql
-- on a file that does not exist yet.
--
-- Databases/Multi_Language_UI.mdb: the language database the setup XML names (LanguageDatabase),
-- read by DBModeLanguage: the drawing modes, the attribute definitions, the phrases in each display
-- language and the dialog texts per mode. It is in the form the schema upgrade of DBModeLanguage
-- leaves a database in, so opening it changes nothing but what the upgrade adds of its own.

BEGIN;
-- The drawing modes: inner (fixed) name, display name, and the parts-database field of the
-- mode's symbol.
CREATE TABLE Mode (
    id              INTEGER PRIMARY KEY AUTOINCREMENT,
    Mode_Inner_Name VARCHAR(255) COLLATE NOCASE,
    Mode_Name       VARCHAR(255) COLLATE NOCASE,
    Part_Field_Name VARCHAR(255) COLLATE NOCASE
);
INSERT INTO Mode (Mode_Inner_Name, Mode_Name, Part_Field_Name) VALUES
    ('Schematic Mode', 'Schematic Mode', 'Schematic_Symbol'),
    ('Panel Layout Mode', 'Panel Layout Mode', 'Layout_Symbol'),
    ('Wiring Diagram Mode', 'Wiring Diagram Mode', 'Wire_Diagram_Symbol'),
    ('Hydraulic Mode', 'Hydraulic Mode', 'Hydraulic_Symbol'),
    ('Pneumatic Mode', 'Pneumatic Mode', 'Pneumatic_Symbol'),
    ('Single Line Mode', 'Single Line Mode', 'Single_Line_Symbol'),
    ('Graphical Plan Mode', 'Graphical Plan Mode', 'Graphical_Plan_Symbol'),
    ('3D Layout Mode', '3D Layout Mode', 'Layout_Symbol'),
    ('Documentation Mode', 'Documentation Mode', 'Layout_Symbol');

-- The attributes a symbol may carry: who supplies the value (ask: user, system, default), whether
-- it is unique, its default, the tag it is written to, unit, abbreviation and an example.
CREATE TABLE Attributes (
    ID                             VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    att_Name                       VARCHAR(255) COLLATE NOCASE,
    ask                            VARCHAR(50) COLLATE NOCASE,
    unique_attr                    VARCHAR(50) COLLATE NOCASE,
    default_attr                   VARCHAR(255) COLLATE NOCASE,
    tag                            VARCHAR(255) COLLATE NOCASE,
    unit                           VARCHAR(255) COLLATE NOCASE,
    abbr                           VARCHAR(255) COLLATE NOCASE,
    example                        VARCHAR(255) COLLATE NOCASE,
    SharedValueOverTerminalStripID VARCHAR(255) COLLATE NOCASE
);
INSERT INTO Attributes (ID, att_Name, ask, unique_attr, default_attr, tag, unit, abbr, example, SharedValueOverTerminalStripID) VALUES
    ('DeviceID', 'Device ID', 'user', '-1', '', 'DeviceID', '', 'ID', 'K1', '0'),
    ('PartNumber', 'Part Number', 'system', '0', '', 'PartNumber', '', 'PN', '3RT2016', '0'),
    ('Description1', 'Description 1', 'user', '0', '', 'Description1', '', 'D1', 'Motor contactor', '0'),
    ('Voltage', 'Voltage', 'default', '0', '24', 'Voltage', 'V', 'U', '230', '0'),
    ('TerminalNumber', 'Terminal Number', 'user', '0', '', 'TerminalNumber', '', 'TN', '1', '0'),
    ('CrossReference', 'Cross Reference', 'system', '0', '', 'CrossReference', '', 'XR', '', '0'),
    ('TAG Associate', 'TAG Associate', 'user', '-1', '', 'TAG Associate', '', '', '', '0'),
    ('CoreTag', 'Core Tag', 'system', '0', '', 'CoreTag', '', '', '', '0');

-- The phrases: a phrase number, its sort key (ANUM) and one column per display language.
CREATE TABLE Phrases (
    Phrase     VARCHAR(255) NOT NULL PRIMARY KEY COLLATE NOCASE,
    ANUM       VARCHAR(255) COLLATE NOCASE,
    English    VARCHAR(255) COLLATE NOCASE,
    German     VARCHAR(255) COLLATE NOCASE,
    French     VARCHAR(255) COLLATE NOCASE,
    Portuguese VARCHAR(255) COLLATE NOCASE
);
INSERT INTO Phrases (Phrase, ANUM, English, German, French, Portuguese) VALUES
    ('1', '011', 'Motor', 'Motor', 'Moteur', 'Motor'),
    ('2', '012', 'Pump', 'Pumpe', 'Pompe', 'Bomba'),
    ('3', '013', 'Valve', 'Ventil', 'Vanne', 'Válvula'),
    ('10', '0210', 'Emergency stop', 'Not-Halt', 'Arrêt d''urgence', 'Parada de emergência');

-- The dialogs whose texts differ per mode, and those texts.
CREATE TABLE Dialog_Localization (
    ID         INTEGER PRIMARY KEY AUTOINCREMENT,
    DialogName TEXT COLLATE NOCASE,
    Caption    TEXT COLLATE NOCASE
);
INSERT INTO Dialog_Localization (DialogName, Caption) VALUES
    ('Bentley.Electrical.UI.SchematicElement.DInsertSymbol', 'Insert Symbol(s)'),
    ('Bentley.Electrical.UI.Terminal.DCableManager', 'Cable Manager');
CREATE TABLE DialogText (
    ID          INTEGER PRIMARY KEY AUTOINCREMENT,
    DialogID    INTEGER,
    Tag         TEXT COLLATE NOCASE,
    ModeID      INTEGER,
    DisplayText TEXT COLLATE NOCASE,
    [Time]      DATETIME
);
INSERT INTO DialogText (DialogID, Tag, ModeID, DisplayText) VALUES
    (1, 'lblSymbol', 1, 'Schematic symbol'),
    (1, 'lblSymbol', 2, 'Panel symbol'),
    (2, 'lblCable', 1, 'Cable');

-- The menu files of the application.
CREATE TABLE Menu (
    MenuFile VARCHAR(255) COLLATE NOCASE
);
COMMIT;
