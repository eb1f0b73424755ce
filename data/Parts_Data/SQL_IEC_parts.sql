-- Parts_Data/SQL_IEC_parts.sql: the parts of the IEC mode. DBDevice.CreatePartsDatabase runs it with SQLCMD
-- in the project database, once CheckPartsDatabase has found the parts_database table of SQL_CreateDB.sql.
-- It holds the same parts as Databases/iec_parts_database.mdb, which ships empty, so it inserts none.
SET NOCOUNT ON;
