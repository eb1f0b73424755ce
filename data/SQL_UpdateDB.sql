-- SQL_UpdateDB.sql: upgrades an older project database (T-SQL) to version 10.0.09, the
-- DatabaseVersion the application expects. Run in the project database, batches separated by
-- GO (osql/sqlcmd -d <database> -i SQL_UpdateDB.sql). Every step checks first, so the script
-- can run again on a database that is already up to date:
--   1. adds the columns that later versions added to existing tables,
--   2. sets the Version extended property of table Project to 10.0.09 (and ShortProductName
--      where it is missing).

SET QUOTED_IDENTIFIER ON
GO
SET ANSI_NULLS ON
GO

/* 1. Columns added by later versions */
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'prjpath')
    ALTER TABLE Project ADD prjpath nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'guid')
    ALTER TABLE Project ADD guid nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'ModifyTime')
    ALTER TABLE Project ADD ModifyTime datetime NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'ConnectionBuildTime')
    ALTER TABLE Project ADD ConnectionBuildTime datetime NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'isLock')
    ALTER TABLE Project ADD isLock int NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'branchlabel')
    ALTER TABLE Project ADD branchlabel nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Project') AND name = N'anum')
    ALTER TABLE Project ADD anum nvarchar(255) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'DrawingSet') AND name = N'anum')
    ALTER TABLE DrawingSet ADD anum nvarchar(255) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Installation') AND name = N'anum')
    ALTER TABLE Installation ADD anum nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Installation') AND name = N'IsEnclosure')
    ALTER TABLE Installation ADD IsEnclosure bit NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Installation') AND name = N'EnclosureAlias')
    ALTER TABLE Installation ADD EnclosureAlias nvarchar(255) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Location') AND name = N'anum')
    ALTER TABLE Location ADD anum nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Location') AND name = N'IsEnclosure')
    ALTER TABLE Location ADD IsEnclosure bit NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Location') AND name = N'EnclosureAlias')
    ALTER TABLE Location ADD EnclosureAlias nvarchar(255) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PageFormat') AND name = N'refid')
    ALTER TABLE PageFormat ADD refid int NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Page') AND name = N'mod')
    ALTER TABLE Page ADD [mod] int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'ParentDevice') AND name = N'ismanual')
    ALTER TABLE ParentDevice ADD ismanual int NOT NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'ParentDevice') AND name = N'userflag')
    ALTER TABLE ParentDevice ADD userflag nvarchar(50) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = N'serialno')
    ALTER TABLE Device ADD serialno int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = N'tag')
    ALTER TABLE Device ADD tag nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = N'uuid')
    ALTER TABLE Device ADD uuid uniqueidentifier NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'DevInfo') AND name = N'potentialgroup')
    ALTER TABLE DevInfo ADD potentialgroup int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'BlkInfo') AND name = N'potentialgroup')
    ALTER TABLE BlkInfo ADD potentialgroup int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Symbol') AND name = N'corename')
    ALTER TABLE Symbol ADD corename nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Symbol') AND name = N'balloongroup')
    ALTER TABLE Symbol ADD balloongroup nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Symbol') AND name = N'uuid')
    ALTER TABLE Symbol ADD uuid uniqueidentifier NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Symbol') AND name = N'mod')
    ALTER TABLE Symbol ADD [mod] int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'SymbolCP') AND name = N'config')
    ALTER TABLE SymbolCP ADD config nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'SymbolCP') AND name = N'PagePotential_id')
    ALTER TABLE SymbolCP ADD PagePotential_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'SymbolCP') AND name = N'xmldata')
    ALTER TABLE SymbolCP ADD xmldata nvarchar(max) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'SymbolAttribute') AND name = N'lanno')
    ALTER TABLE SymbolAttribute ADD lanno nvarchar(50) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'CrossRefSymbol') AND name = N'mod')
    ALTER TABLE CrossRefSymbol ADD [mod] int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'LogicalLine') AND name = N'PagePotential_id')
    ALTER TABLE LogicalLine ADD PagePotential_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'LogicalLine') AND name = N'PageBranch_id')
    ALTER TABLE LogicalLine ADD PageBranch_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'LogicalLine') AND name = N'wireproperty_id')
    ALTER TABLE LogicalLine ADD wireproperty_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'LogicalLine') AND name = N'cable_id')
    ALTER TABLE LogicalLine ADD cable_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'LogicalLine') AND name = N'rightabout')
    ALTER TABLE LogicalLine ADD rightabout bit NOT NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Branch') AND name = N'isforce')
    ALTER TABLE Branch ADD isforce int NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Branch') AND name = N'page_id')
    ALTER TABLE Branch ADD page_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Branch') AND name = N'wirenotext_id')
    ALTER TABLE Branch ADD wirenotext_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Branch') AND name = N'wireproperty_id')
    ALTER TABLE Branch ADD wireproperty_id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Branch') AND name = N'ingroup_index')
    ALTER TABLE Branch ADD ingroup_index int NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'IsManual')
    ALTER TABLE WireNoText ADD IsManual int NOT NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'branchlabel')
    ALTER TABLE WireNoText ADD branchlabel nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'handle2')
    ALTER TABLE WireNoText ADD handle2 nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'SDWLength')
    ALTER TABLE WireNoText ADD SDWLength nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'SDWPath')
    ALTER TABLE WireNoText ADD SDWPath nvarchar(max) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'SDWBranchLabel')
    ALTER TABLE WireNoText ADD SDWBranchLabel nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireNoText') AND name = N'SDWPathHandles')
    ALTER TABLE WireNoText ADD SDWPathHandles nvarchar(max) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'WireProperty') AND name = N'uuid')
    ALTER TABLE WireProperty ADD uuid uniqueidentifier NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PageLink') AND name = N'page_id')
    ALTER TABLE PageLink ADD page_id int NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'ForceConnection') AND name = N'IsRacewayResult')
    ALTER TABLE ForceConnection ADD IsRacewayResult int NOT NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'ForceConnection_GroupIndex') AND name = N'IsRacewayResult')
    ALTER TABLE ForceConnection_GroupIndex ADD IsRacewayResult int NOT NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Parent_Child') AND name = N'movetype')
    ALTER TABLE Parent_Child ADD movetype int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'TerminalJumper') AND name = N'isauto')
    ALTER TABLE TerminalJumper ADD isauto int NOT NULL DEFAULT 1
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Description') AND name = N'lanno')
    ALTER TABLE Description ADD lanno nvarchar(50) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Device_PartNumber') AND name = N'bomflag')
    ALTER TABLE Device_PartNumber ADD bomflag nvarchar(50) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Equipment_Number')
    ALTER TABLE PartNumber ADD Equipment_Number nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'IsEquipment')
    ALTER TABLE PartNumber ADD IsEquipment int NULL DEFAULT 0
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Use_Unit')
    ALTER TABLE PartNumber ADD Use_Unit nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Order_Unit')
    ALTER TABLE PartNumber ADD Order_Unit nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'X')
    ALTER TABLE PartNumber ADD X float NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Y')
    ALTER TABLE PartNumber ADD Y float NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Z')
    ALTER TABLE PartNumber ADD Z float NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Graphical_Plan_Symbol')
    ALTER TABLE PartNumber ADD Graphical_Plan_Symbol nvarchar(128) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Percent_Spare')
    ALTER TABLE PartNumber ADD Percent_Spare float NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Macro_List')
    ALTER TABLE PartNumber ADD Macro_List nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Symbol_3D_Layout')
    ALTER TABLE PartNumber ADD Symbol_3D_Layout nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Discipline')
    ALTER TABLE PartNumber ADD Discipline nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Label_Prefix')
    ALTER TABLE PartNumber ADD Label_Prefix nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'PartNumber') AND name = N'Balloon_No')
    ALTER TABLE PartNumber ADD Balloon_No nvarchar(255) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Spare') AND name = N't1id')
    ALTER TABLE Spare ADD t1id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Spare') AND name = N't2id')
    ALTER TABLE Spare ADD t2id int NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Spare') AND name = N't1jumpertype')
    ALTER TABLE Spare ADD t1jumpertype nvarchar(50) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'Spare') AND name = N't2jumpertype')
    ALTER TABLE Spare ADD t2jumpertype nvarchar(50) NULL
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'RevProject') AND name = N'checkedby')
    ALTER TABLE RevProject ADD checkedby nvarchar(255) NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'RevProject') AND name = N'checked_date')
    ALTER TABLE RevProject ADD checked_date datetime NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'RevProject') AND name = N'date_completed')
    ALTER TABLE RevProject ADD date_completed datetime NULL
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'RevProject') AND name = N'iscurrent')
    ALTER TABLE RevProject ADD iscurrent int NULL DEFAULT 0
GO
IF NOT EXISTS (SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(N'RevPage') AND name = N'prjrevno')
    ALTER TABLE RevPage ADD prjrevno nvarchar(255) NULL
GO

/* 2. Extended properties */

IF EXISTS (SELECT value FROM ::fn_listextendedproperty('Version', 'user', 'dbo', 'table', 'project', default, default))
    EXEC sp_updateextendedproperty @name = N'Version', @value = N'10.0.09',
        @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'
ELSE
    EXEC sp_addextendedproperty @name = N'Version', @value = N'10.0.09',
        @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'
GO
IF NOT EXISTS (SELECT value FROM ::fn_listextendedproperty('ShortProductName', 'user', 'dbo', 'table', 'project', default, default))
    EXEC sp_addextendedproperty @name = N'ShortProductName', @value = N'ECAD',
        @level0type = N'user', @level0name = N'dbo', @level1type = N'table', @level1name = N'project'
GO
