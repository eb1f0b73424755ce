-- Parts_Data/SQL_ANSI-IEEE_parts.sql: the parts of the ANSI-IEEE mode. DBDevice.CreatePartsDatabase runs it with SQLCMD
-- in the project database, once CheckPartsDatabase has found the parts_database table of SQL_CreateDB.sql.
-- It holds the same parts as Databases/ANSI-IEEE_parts_database.mdb, which ships empty, so it inserts none.
SET NOCOUNT ON;
