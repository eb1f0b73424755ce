/*
 * Upgrades a project database reached through is_conn in place. UpdateField reads the OLE DB
 * schema catalog and, for each table or column that is absent, runs DDL through
 * MDBProxy.Proxy.ExecuteSQL, often followed by data moves into the new layout. Each step is gated
 * on a marker column or table name, so a database that already has it skips that step. The order
 * is fixed because later steps read what earlier ones add: for example, Device.tag feeds
 * Spare.terminalno, and the PageLink rows feed the PageLink page_id step. EscapeSql quotes values
 * spliced into SQL literals, HasRaceData, HasPanduitData and HasBOMData are raised when matching
 * tables exist, and one catch logs any failure.
 */
using System;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Xml;
using BaseUtility;

namespace BRISATIX.ECAD.DAL
{
    public partial class RestoreData
    {
        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each single quote, so
        /// it's becomes it''s; a null value gives an empty string, and DBNull gives whatever its
        /// ToString returns.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Runs every upgrade step from top to bottom on is_conn; it takes no input and returns
        /// nothing, so its result is the changed database plus the Has flags set near the
        /// table-list checks.
        /// </summary>
        private void UpdateField()
        {
            // A single try covers every step, so the first exception skips all the steps that
            // follow it.
            try
            {
                // SQLText is reused for every statement; each ExecuteSQL call sends the one
                // statement it holds at that moment.
                string SQLText = string.Empty;
                // tbl always holds the schema rowset fetched last, and several checks in a row
                // read the same fetch; a check only sees a change made after that fetch if the
                // rowset is fetched again.
                DataTable tbl = null;

                //update partnumber table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[]{ null, null,
                    "PARTNUMBER", null});
                // Unlike most checks, this one acts when the column is present (exactly one
                // match): it replaces Spare_Quantity with Percent_Spare, and once that is done a
                // later run finds no Spare_Quantity and skips.
                if (tbl.Select("column_name='Spare_Quantity'").Length == 1)
                {
                    SQLText = "ALTER TABLE PartNumber DROP COLUMN Spare_Quantity";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Percent_Spare Double NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // Nothing is copied from Spare_Quantity before it is dropped, so every
                    // existing PartNumber row starts with Percent_Spare 0.
                    SQLText = "update PartNumber set Percent_Spare = .0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //update device table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[]{ null, null,
                    "DEVICE", null});
                // The restriction array filters the Columns rowset to the DEVICE table; a count
                // other than one means serialno is absent, and it is then added as a nullable Int.
                if (tbl.Select("column_name='serialno'").Length != 1)
                {
                    SQLText = "ALTER TABLE Device ADD COLUMN serialno Int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                // This reads the same Device fetch as the serialno check, which is sound because
                // adding serialno does not change whether tag exists.
                if (tbl.Select("column_name='tag'").Length != 1)
                {                    
                    SQLText = "ALTER TABLE Device ADD COLUMN tag varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // Only SPARE devices get tag copied from name; the Spare table step later
                    // inserts device.tag as terminalno, so this copy has to run before it.
                    SQLText = "update device set tag = name where type='SPARE'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update device table.

                //get database schema information
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                //create PartNumberData table
                if (tbl.Select("table_name='PartNumberData'").Length !=1)
                { 
                    // PartNumberData is created with project_id already in it; Percent_Spare and
                    // Added_Spare are text here, not Double as in PartNumber.
                    SQLText = "CREATE TABLE PartNumberData(id Int NOT NULL PRIMARY KEY, PartNumber varchar(200) NOT NULL,Percent_Spare varchar(255) NOT NULL, Added_Spare varchar(255) NULl,balloon varchar(50) NULL,installation_id Int NOT NULL,location_id Int NOT NULL,project_id Int NOT NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //create WireProperty table
                if (tbl.Select("table_name='WireProperty'").Length != 1)
                {
                    // WireProperty carries the same wire property columns that the IsManual step
                    // adds to WireNoText, and it already has the SDW columns that later WireNoText
                    // steps add.
                    SQLText = "CREATE TABLE WireProperty(id Int NOT NULL PRIMARY KEY, lineuse varchar(255) NULL,gauge varchar(255) NULL,color varchar(255) NULL,type varchar(255) NULL,voltage varchar(255) NULL,linecurrent varchar(255) NULL,partnumber varchar(255) NULL,user1 varchar(255) NULL,user2 varchar(255) NULL,user3 varchar(255) NULL,user4 varchar(255) NULL,user5 varchar(255) NULL,user6 varchar(255) NULL,user7 varchar(255) NULL,user8 varchar(255) NULL,user9 varchar(255) NULL,user10 varchar(255) NULL,SDWLength varchar(50) NULL,SDWPath text NULL,SDWBranchLabel varchar(255) NULL,SDWPathHandles text NULL,project_id Int NOT NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);                
                }

                //update description table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[]{ null, null,
                    "Description" , null});
                // Description gains lanno only when it is absent; existing rows keep a null value.
                if (tbl.Select("column_name='lanno'").Length != 1)
                {
                    SQLText = "ALTER TABLE Description ADD COLUMN lanno varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update description table.

                //update Symbol table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "Symbol" , null});
                // Symbol.corename is added as nullable text; the Core table created next also has
                // a corename column.
                if (tbl.Select("column_name='corename'").Length != 1)
                {
                    SQLText = "ALTER TABLE Symbol ADD COLUMN corename varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update Symbol table.

                //create Core table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                // The table list is fetched again, so this check sees tables created by the
                // earlier steps; Core is created with no key and with nullable columns only.
                if (tbl.Select("table_name='Core'").Length != 1)
                {
                    SQLText = "CREATE TABLE Core(device_id int NULL, corename varchar(50) NULL,coretag varchar(50) NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //create core table.

                //create Device_ACKPartNumber table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                if (tbl.Select("table_name='Device_ACKPartNumber'").Length != 1)
                {
                    // Device_ACKPartNumber has an integer primary key id with no generated value,
                    // so whatever inserts rows must supply the ids.
                    SQLText = "CREATE TABLE Device_ACKPartNumber(id Int NOT NULL PRIMARY KEY, devicepartnumber_id int NULL, ack_name varchar(255) NULL, partnumber varchar(255) NULL, balloon varchar(255) NULL)";
                    
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //create Device_ACKPartNumber table.

                //create SymbolBalloonGroup table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                if (tbl.Select("table_name='SymbolBalloonGroup'").Length != 1)
                {
                    // SymbolBalloonGroup also needs ids supplied by its writers; symbol_id and
                    // page_id are nullable ints.
                    SQLText = "CREATE TABLE SymbolBalloonGroup(id Int NOT NULL PRIMARY KEY, symbol_id int NULL, page_id int NULL, modelHandle varchar(255) NULL, balloonGroup varchar(255) NULL)";

                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //create SymbolBalloonGroup table.

                //update SymbolAttribute table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "SymbolAttribute" , null});
                // Same pattern as the Description lanno step, applied to SymbolAttribute.
                if (tbl.Select("column_name='lanno'").Length != 1)
                {
                    SQLText = "ALTER TABLE SymbolAttribute ADD COLUMN lanno varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update SymbolAttribute table.

                //update Project table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[]{ null, null,
                    "Project" , null});
                // prjpath is limited to 100 characters; existing Project rows get null.
                if (tbl.Select("column_name='prjpath'").Length != 1)
                {
                    SQLText = "ALTER TABLE Project ADD COLUMN prjpath varchar(100) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update Project table.

                //update WireNoText table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "WireNoText" , null});
                // branchlabel is added as a 50-character nullable column when absent.
                if (tbl.Select("column_name='branchlabel'").Length != 1)
                {
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN branchlabel varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update WireNoText table

                //update PartNumber table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "PartNumber" , null});
                // Only X is tested; Y and Z are added with it, so a table that already has X gets
                // no Y or Z from this step.
                if (tbl.Select("column_name='X'").Length != 1)
                {
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN X Double NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Y Double NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Z Double NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update PartNumber table

                //update Project table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[]{ null, null,
                    "Project" , null});
                // guid is written in brackets in the ALTER statement, while the check compares the
                // bare name.
                if (tbl.Select("column_name='guid'").Length != 1)
                {
                    SQLText = "ALTER TABLE Project ADD COLUMN [guid] varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update Project table.

                //update WireNoText table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "WireNoText" , null});
                // After the earlier branchlabel step this fetch already lists branchlabel, so this
                // branch runs only if that earlier step did not add it.
                if (tbl.Select("column_name='branchlabel'").Length != 1)
                {
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN [branchlabel] varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update WireNoText table                

                //update PartNumber table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "PartNumber" , null});
                // Order_Unit is added together with Use_Unit but is not tested on its own.
                if (tbl.Select("column_name='Use_Unit'").Length != 1)
                {
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Use_Unit varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Order_Unit varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update PartNumber table.

                //update terminaljumper table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "TerminalJumper" , null});
                // isauto is the marker for the TerminalJumper change; adding it is followed by
                // filling every existing row.
                if (tbl.Select("column_name='isauto'").Length != 1)
                {
                    // The column is declared NOT NULL, and the next statement sets every existing
                    // row to 1.
                    SQLText = "ALTER TABLE TerminalJumper ADD COLUMN isauto Int NOT NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update TerminalJumper set isauto = 1";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);                    
                }
                //update terminaljumper table.


                //update PartNumber table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "PartNumber" , null});
                // Graphical_Plan_Symbol holds up to 128 characters, and existing parts get null.
                if (tbl.Select("column_name='Graphical_Plan_Symbol'").Length != 1)
                {
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Graphical_Plan_Symbol varchar(128) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn,SQLText);
                }
                //update PartNumber table.

                //update RevProject table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "RevProject" , null});
                // iscurrent is added as a nullable int with no fill, so every existing revision
                // row reads null.
                if (tbl.Select("column_name='iscurrent'").Length != 1)
                {
                    SQLText = "ALTER TABLE RevProject ADD COLUMN iscurrent int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //end update RevProject table 

                //update RevPage table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "RevPage" , null});
                // prjrevno is text up to 255 characters, not a number.
                if (tbl.Select("column_name='prjrevno'").Length != 1)
                {
                    SQLText = "ALTER TABLE RevPage ADD COLUMN prjrevno varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update RevPage table

                //update Device_PartNumber table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "Device_PartNumber" , null});
                // bomflag is stored as text, and existing Device_PartNumber rows get null.
                if (tbl.Select("column_name='bomflag'").Length != 1)
                {
                    SQLText = "ALTER TABLE Device_PartNumber ADD COLUMN bomflag varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //update Device_PartNumber table.

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "SymbolCP" , null});
                // The config column is the gate for the whole SymbolCP block: it creates config,
                // seeds it, then overrides it for terminal and plug connection points.
                if (tbl.Select("column_name='config'").Length != 1)
                {
                    SQLText = "ALTER TABLE SymbolCP ADD COLUMN config varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // Every row first copies terminalstriptext, so rows that the loop below does
                    // not touch keep that value.
                    SQLText = "update SymbolCP set config=terminalstriptext";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    DataTable dt = new DataTable();
                    // Only connection points whose owning Symbol has type terminal or plug are
                    // read; entHandle is selected but not used in the loop.
                    SQLText = @"SELECT SymbolCP.id, SymbolCP.name, SymbolCP.entHandle FROM Symbol INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id WHERE (Symbol.type='terminal') OR (Symbol.type='plug')";
                    dt = MDBProxy.Proxy.GetTable(is_conn,SQLText);
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["name"].ToString() == "I")
                        {
                            SQLText = string.Format("update SymbolCP set config='Left' where id={0}", dr["id"].ToString());
                            MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                        }
                        else if (dr["name"].ToString() == "E")
                        {
                            SQLText = string.Format("update SymbolCP set config='Right' where id={0}", dr["id"].ToString());
                            MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                        }
                        else if (dr["name"].ToString() == "J")
                        {
                            SQLText = string.Format("update SymbolCP set config='Jumper' where id={0}", dr["id"].ToString());
                            MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                        }
                    }
                }

                // One LogicalLine fetch serves both checks, which is sound because adding
                // PagePotential_id does not change whether wireproperty_id exists.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "LogicalLine", null });
                if (tbl.Select("column_name='PagePotential_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE LogicalLine ADD COLUMN PagePotential_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                if (tbl.Select("column_name='wireproperty_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE LogicalLine ADD COLUMN wireproperty_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "WireNoText", null });
                // IsManual is the gate for the whole WireNoText rework: it moves the old type
                // values into IsManual, rebuilds type as text and adds the wire property columns
                // filled from BranchProperty.
                if (tbl.Select("column_name='IsManual'").Length != 1)
                {
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN IsManual int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // The copy must happen before the drop that follows, or the old type values
                    // would be lost.
                    SQLText = "update WireNoText set [IsManual]=[type]";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // type has to be dropped before it can be added again with the same name as a
                    // 255-character text column.
                    SQLText = "ALTER TABLE WireNoText DROP COLUMN [type]";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE WireNoText ADD COLUMN lineuse varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN gauge varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN color varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    // The new type column is text and holds wire property data, not the manual
                    // flag now kept in IsManual.
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN [type] varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN voltage varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN linecurrent varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN partnumber varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user1 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user2 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user3 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user4 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user5 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user6 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user7 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user8 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user9 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN user10 varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    DataTable dt = new DataTable();
                    // The join goes from BranchProperty (matched on the branch's cp1_id) to
                    // Branch, then to LogicalLine by branch_id, then to WireNoText by
                    // logicalline_id; a WireNoText with no such chain is not listed and keeps
                    // nulls.
                    SQLText = @"SELECT WireNoText.id, BranchProperty.lineuse, BranchProperty.gauge, BranchProperty.color, BranchProperty.type, BranchProperty.voltage, BranchProperty.linecurrent, BranchProperty.partnumber, BranchProperty.user1,BranchProperty.user2,BranchProperty.user3,BranchProperty.user4,
                                                            BranchProperty.user5,BranchProperty.user6,BranchProperty.user7,BranchProperty.user8,BranchProperty.user9,BranchProperty.user10 FROM ((BranchProperty INNER JOIN Branch ON BranchProperty.cp_id = Branch.cp1_id) INNER JOIN LogicalLine ON Branch.id = LogicalLine.branch_id) INNER JOIN WireNoText ON LogicalLine.id = WireNoText.logicalline_id order by WireNoText.id";
                    dt=MDBProxy.Proxy.GetTable(is_conn, SQLText);                    
                    // Rows come ordered by WireNoText.id; if the joins give several rows for one
                    // id, each runs an update and the last one read stays.
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each property is passed through EscapeSql and placed in a quoted
                        // literal; id is inserted unquoted as a number, and a null property
                        // becomes an empty string, not NULL.
                        SQLText = string.Format(@"update WireNoText set lineuse='{0}',gauge='{1}',color='{2}',type='{3}',voltage='{4}',linecurrent='{5}',partnumber='{6}',user1='{7}',user2='{8}',user3='{9}',
                                                            user4='{10}',user5='{11}',user6='{12}',user7='{13}',user8='{14}',user9='{15}',user10='{16}' where id={17}",
                            EscapeSql(dr["lineuse"]),EscapeSql(dr["gauge"]),EscapeSql(dr["color"]),EscapeSql(dr["type"]),EscapeSql(dr["voltage"]),EscapeSql(dr["linecurrent"]),EscapeSql(dr["partnumber"]),EscapeSql(dr["user1"]),EscapeSql(dr["user2"]),EscapeSql(dr["user3"]),
                            EscapeSql(dr["user4"]),EscapeSql(dr["user5"]),EscapeSql(dr["user6"]),EscapeSql(dr["user7"]),EscapeSql(dr["user8"]),EscapeSql(dr["user9"]),EscapeSql(dr["user10"]),dr["id"].ToString());
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    }
                }
                
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "PartNumber", null });
                // Macro_List is added as 255-character text with no fill.
                if (tbl.Select("column_name='Macro_List'").Length != 1)
                {
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Macro_List varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "ParentDevice", null });
                // ismanual is added and then set to 0 for every existing ParentDevice row.
                if (tbl.Select("column_name='ismanual'").Length != 1)
                {
                    SQLText = "ALTER TABLE ParentDevice ADD COLUMN ismanual int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update ParentDevice set ismanual=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "WireNoText", null });
                // handle2 is added as 50-character text, and existing WireNoText rows get null.
                if (tbl.Select("column_name='handle2'").Length != 1)
                {
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN handle2 varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                // This table list is what the Has flag checks and the creation checks from
                // PageLink through ParentDeviceAttribute read; tables those steps create are not
                // in it.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                if (tbl.Select("table_name='RW_Int_Region'").Length == 1)
                {
                    // The Has flags are only ever set to true here, never back to false, so their
                    // prior values stay when a table is absent.
                    HasRaceData = true;
                }

                //check the database have Panduit data
                if (tbl.Select("table_name='PD_PathItem'").Length == 1)
                {
                    // The PD_PathItem test works the same way as the RW_Int_Region test.
                    HasPanduitData = true;
                }

                //check the database have BOM data.

                if (tbl.Select("table_name='BMDocument'").Length == 1)
                {
                    // A BMDocument table sets HasBOMData, and it has no other effect here.
                    HasBOMData = true;
                }
                // Everything up to the ForceConnection step is gated on PageLink being absent,
                // including the wirelink fixes, the BlkInfo and DevInfo cleanup and the XML
                // rewrites, so it all runs at most once for a database.
                if (tbl.Select("table_name='PageLink'").Length != 1)
                {                    
                    SQLText = @"CREATE TABLE PageLink ( 
                                                            symbolcp_id int NOT NULL, 
                                                            symbol_id int NOT NULL, 
                                                            device_id int NOT NULL, 
                                                            parent_device_id int NOT NULL, 
                                                            type int NOT NULL, 
                                                            group_name varchar(50) NULL, 
                                                            cable_symbol_id int NULL, 
                                                            wirenotext_id int NULL, 
                                                            layer varchar(50) NULL, 
                                                            targetcp_id int NULL, 
                                                            pagepotential_id int NULL, 
                                                            project_id int NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn,SQLText);

                    // Blank or null wirelinkgroup values become '1' first; the grouping loop
                    // passes this value to Convert.ToInt32, which throws on an empty string or
                    // DBNull.
                    SQLText = "update symbol set wirelinkgroup='1' where type='wirelink' and (wirelinkgroup='' or wirelinkgroup is null)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn,SQLText);

                    // These updates turn text wirelink subtypes into codes: Variable, Pair and
                    // ECTNULL become 0, Primary Star 2, Star 3, Multi-Reference 4 and Forced 5.
                    // The grouping below compares and sorts on these codes.
                    SQLText = "update symbol set subtype='0' where subtype='Variable' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update symbol set subtype='5' where subtype='Forced' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update symbol set subtype='0' where subtype='Pair' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update symbol set subtype='0' where subtype='ECTNULL' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update symbol set subtype='2' where subtype='Primary Star' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update symbol set subtype='3' where subtype='Star' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update symbol set subtype='4' where subtype='Multi-Reference' and type='wirelink'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    DataTable tmptbl = new DataTable();
                    // One row comes back per connection point of each wirelink symbol, sorted by
                    // parent device and then subtype, so the rows of one parent with the same
                    // subtype sit next to each other.
                    tmptbl =MDBProxy.Proxy.GetTable(is_conn,@"SELECT Device.parent_device_id, Device.id AS deviceid, Symbol.id AS symbolid,Symbol.subtype, Symbol.wirelinkgroup, SymbolCP.id AS symbolcpid FROM (Symbol INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id where Symbol.type='wirelink' order by Device.parent_device_id,Symbol.subtype");
                    bool flag1 = false;
                    bool flag2 = false;
                    int groupIndex = 0;

                    // Trace for one parent whose rows have subtypes 0,0,2,3,4 and wirelinkgroup 1:
                    // the groups come out as 1,1,2,2,3. The first row of a parent seeds the index,
                    // an equal subtype or a 2/3 pair keeps it, and any other change adds 1.
                    for (Int32 i = 0; i < tmptbl.Rows.Count; i++)
                    {
                        // The first row has no predecessor, so flag1 and flag2 keep their false
                        // starting values and that row seeds groupIndex.
                        if (i > 0)//parentdevice have the same device
                        {
                            // Parent ids and subtypes are compared as strings, so two null parent
                            // ids count as the same parent.
                            if (tmptbl.Rows[i]["parent_device_id"].ToString() == tmptbl.Rows[i - 1]["parent_device_id"].ToString())
                            {
                                flag1 = true;
                                // Subtypes 2 and 3 count as matching each other, so the rows of a
                                // Primary Star and its Star share one group.
                                if (tmptbl.Rows[i]["subtype"].ToString() == tmptbl.Rows[i - 1]["subtype"].ToString() || (tmptbl.Rows[i]["subtype"].ToString() == "2" && tmptbl.Rows[i - 1]["subtype"].ToString() == "3") || (tmptbl.Rows[i]["subtype"].ToString() == "3" && tmptbl.Rows[i - 1]["subtype"].ToString() == "2"))
                                {
                                    flag2 = true;
                                }
                                else
                                {
                                    flag2 = false;
                                }
                            }
                            else
                            {
                                flag1 = false;
                                flag2 = false;
                            }
                        }

                        if (flag1 == false)
                        {
                            // A new parent restarts numbering at that row's own wirelinkgroup, and
                            // a non-numeric value throws here and ends the upgrade through the
                            // catch.
                            groupIndex = Convert.ToInt32(tmptbl.Rows[i]["wirelinkgroup"]);
                        }

                        if (flag1 == true && flag2 == false)
                        {
                            // The index is only raised inside the same parent, when the subtype
                            // changes and the change is not a 2/3 pair.
                            groupIndex = groupIndex + 1;
                        }

                        // type receives the subtype code unquoted and group_name receives the
                        // index as quoted text; the other PageLink columns are left null.
                        SQLText = string.Format("insert into pagelink(symbolcp_id,symbol_id,device_id,parent_device_id,type,group_name) values({0},{1},{2},{3},{4},'{5}')", tmptbl.Rows[i]["symbolcpid"].ToString(), tmptbl.Rows[i]["symbolid"].ToString(), tmptbl.Rows[i]["deviceid"].ToString(), tmptbl.Rows[i]["parent_device_id"].ToString(), tmptbl.Rows[i]["subtype"], groupIndex.ToString());

                        MDBProxy.Proxy.ExecuteSQL(is_conn,SQLText);
                    }

                    // Reset clears the grouping rows before the variable is pointed at
                    // ForceWireLink data.
                    tmptbl.Reset();

                    // Each ForceWireLink row links two symbols, and both get the same group name
                    // built from the row's position.
                    tmptbl = MDBProxy.Proxy.GetTable(is_conn, @"select * from ForceWireLink");
                    for (Int32 i = 0; i < tmptbl.Rows.Count; i++)
                    {
                        // The first ForceWireLink row gives group_name '1' to every PageLink row
                        // of symb1_id and of symb2_id, the second row gives '2', and so on; these
                        // values replace the ones the loop above assigned.
                        SQLText = "update PageLink set group_name='" + Convert.ToString(i + 1) + "' where symbol_id=" + tmptbl.Rows[i]["symb1_id"].ToString();
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                        SQLText = "update PageLink set group_name='" + Convert.ToString(i + 1) + "' where symbol_id=" + tmptbl.Rows[i]["symb2_id"].ToString();
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    }

                    //delete the rec of the table BlkInfo when the rec of the table Symbol is not exist.
                    SQLText = @"delete from blkinfo where blkname not in(select DISTINCT name from symbol)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    //delete the rec of the table DevInfo when the rec of the table Device is not exist.
                    SQLText = @"delete from DevInfo where devFamily not in(select DISTINCT devicefamily from device)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    //update the xml of table DevInfo
                    tmptbl = new DataTable();
                    // Each DevInfo XML is loaded, changed and written back whole; LoadXml throws
                    // on empty or malformed text, and that ends the upgrade.
                    tmptbl =MDBProxy.Proxy.GetTable(is_conn, @"select devFamily, devFamilyXML from DevInfo");
                    foreach (DataRow tr in tmptbl.Rows)
                    {
                        XmlDocument xdoc = new XmlDocument();
                        xdoc.LoadXml(tr["devFamilyXML"].ToString());
                        // The root element must be deviceFamily and must carry a version
                        // attribute, which is set to 3.0.
                        xdoc.SelectSingleNode("deviceFamily").Attributes["version"].Value = "3.0";
                        foreach (XmlNode node in xdoc.SelectNodes("//deviceFamily/symbolRef/choice/xcp"))
                        {
                            // Every xcp under deviceFamily/symbolRef/choice must already have
                            // potgrp, whose value is emptied; an xcp without it throws.
                            node.Attributes["potgrp"].Value = "";
                        }
                        // Both the rewritten XML and the key have their quotes doubled before
                        // being placed in literals.
                        SQLText = string.Format(@"update DevInfo set devFamilyXML='{0}' where devFamily='{1}'",
                                        EscapeSql(xdoc.InnerXml),EscapeSql(tr["devFamily"]));
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    }

                    tmptbl.Reset();

                    //update the xml of table Blkinfo
                    tmptbl = new DataTable();
                    // BlkInfo XML is processed the same way: the root symbol element gets version
                    // 3.0, and terminal and plug blocks get extra cfg handling.
                    tmptbl = MDBProxy.Proxy.GetTable(is_conn, @"select blkName, type, blkSymXML from BlkInfo");
                    foreach (DataRow tr in tmptbl.Rows)
                    {
                        XmlDocument xdoc= new XmlDocument();
                        xdoc.LoadXml(tr["blkSymXML"].ToString());
                        xdoc.SelectSingleNode("symbol").Attributes["version"].Value = "3.0";
                        // Only blocks of type terminal or plug get cfg attributes; other types
                        // change only their version.
                        if (tr["type"].ToString() == "terminal" || tr["type"].ToString() == "plug")
                        {
                            foreach (XmlNode node in xdoc.SelectNodes("//symbol/cp/text/value"))
                            {
                                // A value node that already has cfg is left unchanged, so the
                                // mapping below fills only missing ones.
                                if (node.Attributes["cfg"] == null)
                                {
                                    XmlAttribute attr = xdoc.CreateAttribute("cfg");
                                    node.Attributes.Append(attr);

                                    XmlElement ele = (XmlElement)node;
                                    if (node.Attributes["default"].Value =="I")
                                    {
                                        ele.SetAttribute("cfg", "Left");
                                    }
                                    else if (node.Attributes["default"].Value == "J")
                                    {
                                        ele.SetAttribute("cfg", "Jumper");
                                    }
                                    else if (node.Attributes["default"].Value == "E")
                                    {
                                        ele.SetAttribute("cfg", "Right");
                                    }
                                    else
                                    {
                                        ele.SetAttribute("cfg", "");
                                    }
                                }
                            }
                        }
                        
                        // The XML has its quotes doubled inline, with the same effect as EscapeSql
                        // for a non-null string.
                        SQLText = string.Format("update BlkInfo set blkSymXML='{0}' where blkName='{1}'",
                                        xdoc.InnerXml.Replace("'","''"), EscapeSql(tr["blkName"]));
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    }
                }

                //create the Parent_Child table and ForceConnection table

                if (tbl.Select("table_name = 'ForceConnection'").Length != 1)
                {
                    // ForceConnection is created with IsRacewayResult already present, so the
                    // later IsRacewayResult step finds the column and does nothing on a database
                    // created here.
                    SQLText = @"CREATE TABLE ForceConnection (
                                                                    id int NOT NULL,
                                                                    cp1_id int NULL,
                                                                    cp2_id int NULL,
                                                                    line_id int NULL,
                                                                    cable_id int NULL,
                                                                    IsRacewayResult int NULL,
                                                                    project_id int NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }

                //create table ForceConnection_GroupIndex
                if (tbl.Select("table_name = 'ForceConnection_GroupIndex'").Length != 1)
                {
                    // ForceConnection_GroupIndex is created without IsRacewayResult; a later step
                    // adds it and sets it to 0.
                    SQLText = @"CREATE TABLE ForceConnection_GroupIndex (
                                                                        id int NOT NULL,
                                                                        cp1_id int NULL,
                                                                        cp2_id int NULL,
                                                                        project_id int NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }
                //create table ForceConnection_GroupIndex

                //create table Parent_Child
                if (tbl.Select("table_name = 'Parent_Child'").Length != 1)
                {
                    // Parent_Child is created without movetype, so the later movetype step always
                    // adds that column and sets it to 0.
                    SQLText = @"CREATE TABLE Parent_Child (
                                                                node1_id int NULL,
                                                                node2_id int NULL,
                                                                project_id int NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }
                //create table Parent_Child.

                //create table SingalPointCPs
                if (tbl.Select("table_name = 'SingalPointCPs'").Length != 1)
                {
                    // SingalPointCPs is the table name as the rest of the code uses it; it holds
                    // only cp_id and project_id.
                    SQLText = @"CREATE TABLE SingalPointCPs (
                                                                    cp_id int NULL,
                                                                    project_id int NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }
                //create table SingalPointCPs.

                //create table ParentDeviceAttribute
                if (tbl.Select("table_name = 'ParentDeviceAttribute'").Length != 1)
                {
                    // IDENTITY (1, 1) makes the database number ids from 1 up in steps of 1, so
                    // inserts can leave id out.
                    SQLText = @"CREATE TABLE ParentDeviceAttribute(
                                                                        id int IDENTITY (1, 1) NOT NULL,
                                                                        name varchar(255) NOT NULL,
                                                                        parentdevice_id int NOT NULL,
                                                                        [value] varchar(255) NULL,
                                                                        lanno varchar(255) NULL,
                                                                        project_id int NOT NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }


                //update RevProject
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null,
                    "RevProject" , null});
                // checked_date is the marker for three columns: checkedby and date_completed are
                // added with it even though they are not tested on their own.
                if (tbl.Select("column_name='checked_date'").Length != 1)
                {
                    SQLText = "ALTER TABLE RevProject ADD COLUMN checkedby varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE RevProject ADD COLUMN date_completed datetime NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE RevProject ADD COLUMN checked_date datetime NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // date_completed starts as a copy of date_modified for each existing revision,
                    // while checked_date stays null.
                    SQLText = "update RevProject set date_completed = date_modified";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //update table Branch
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Branch", null });
                // One Branch fetch serves all four checks; none of them adds a column that another
                // one tests.
                if (tbl.Select("column_name='isforce'").Length != 1)
                {
                    SQLText = "ALTER TABLE Branch ADD COLUMN isforce int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // isforce is set to 0 for every existing branch, while ingroup_index,
                    // wirenotext_id and wireproperty_id stay null.
                    SQLText = "update Branch set isforce = 0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }

                if (tbl.Select("column_name='ingroup_index'").Length != 1)
                {
                    SQLText = "ALTER TABLE Branch ADD COLUMN ingroup_index int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }

                if (tbl.Select("column_name='wirenotext_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE Branch ADD COLUMN wirenotext_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }

                if (tbl.Select("column_name='wireproperty_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE Branch ADD COLUMN wireproperty_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);    
                }

                //update LogicalLine
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "LogicalLine", null });
                if (tbl.Select("column_name = 'cable_id'").Length != 1)
                {
                    
                    // cable_id is added first, then filled for wires that a cable symbol sits on.
                    SQLText = "ALTER TABLE LogicalLine ADD COLUMN cable_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn,SQLText);

                    DataTable cables = new DataTable();

                    SQLText = "select id,x,y from symbol where type='cable'";
                    cables = MDBProxy.Proxy.GetTable(is_conn, SQLText);

                    DataTable wires = new DataTable();
                    // All LogicalLine rows are loaded once, and each cable then filters them in
                    // memory with DataTable.Select, not with a new query.
                    wires = MDBProxy.Proxy.GetTable(is_conn, "select id,x1,y1,x2,y2 from logicalline");
                    DataRow[] drs = null;
                    foreach (DataRow dr in cables.Rows)
                    {
                        // The range tests assume y1<=y2 and x1<=x2. Example: a cable at (10,5)
                        // matches a wire from (10,0) to (10,20). The coordinates are inserted as
                        // invariant-culture text. A cable without coordinates is skipped.
                        if (dr["x"] == DBNull.Value || dr["y"] == DBNull.Value) continue;
                        // The first clause matches a vertical wire at x1 that spans the cable's y,
                        // and the second matches a horizontal wire at y1 that spans the cable's x.
                        drs = wires.Select(string.Format("(x1={0} and y1<={1} and y2>={1}) or (x1<={0} and x2>={0} and y1={1})",Convert.ToString(dr["x"], CultureInfo.InvariantCulture),Convert.ToString(dr["y"], CultureInfo.InvariantCulture)));
                        // Only a cable on exactly one wire is linked; zero matches or several
                        // matches leave every wire's cable_id null for that cable.
                        if(drs != null && drs.Length==1)
                        {
                            SQLText = string.Format("update logicalline set cable_id={0} where id={1}",
                                        dr["id"].ToString(), drs[0]["id"].ToString());
                                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                        }                        
                    }
                }


                //update Parent_Child table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Parent_Child", null });
                // Every Parent_Child row gets movetype 0 when the column is new.
                if (tbl.Select("column_name = 'movetype'").Length != 1)
                {
                    SQLText = "ALTER TABLE Parent_Child ADD COLUMN movetype int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update Parent_Child set movetype=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //end update Parent_Child table

                //update the angle value. because some drawing misoperation caused the absmal data.
                SQLText = "update symbol set angle = 0 where angle <0.00001";
                MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                //update Pagelink table
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "PageLink", null });
                // page_id is added to PageLink and filled from the page of each row's symbol.
                if (tbl.Select("column_name = 'page_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE PageLink ADD COLUMN page_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    DataTable tbl1 = new DataTable();
                    SQLText = "SELECT PageLink.symbolcp_id, Symbol.page_id FROM PageLink INNER JOIN Symbol ON PageLink.symbol_id = Symbol.id";
                    tbl1 = MDBProxy.Proxy.GetTable(is_conn, SQLText);
                    // The update is keyed on symbolcp_id, so every PageLink row with that
                    // connection point gets the page of the symbol found in the join.
                    foreach (DataRow dr in tbl1.Rows)
                    {
                        SQLText = string.Format("update PageLink set page_id={0} where symbolcp_id={1}",
                                        dr["page_id"].ToString(), dr["symbolcp_id"].ToString());
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    }
                }
                //end update Pagelink table

                //update SymbolCP table.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "SymbolCP", null });
                // PagePotential_id is the marker; xmldata is added with it as a text column and is
                // not tested on its own.
                if (tbl.Select("column_name = 'PagePotential_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE SymbolCP ADD COLUMN PagePotential_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE SymbolCP ADD COLUMN xmldata text NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //end update SymbolCP table

                //update ForceConnection
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "ForceConnection", null });
                // On older ForceConnection tables the column is added and set to 0 for every row.
                if (tbl.Select("column_name = 'IsRacewayResult'").Length != 1)
                {
                    SQLText = "ALTER TABLE ForceConnection ADD COLUMN IsRacewayResult int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update ForceConnection set IsRacewayResult=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //update Wirenotext
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "WireNoText", null });
                // SDWLength is the marker; SDWPath and SDWBranchLabel are added only with it.
                if (tbl.Select("column_name = 'SDWLength'").Length != 1)
                {
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN SDWLength varchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE WireNoText ADD COLUMN SDWPath text NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE WireNoText ADD COLUMN SDWBranchLabel varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //end update wirenotext

                //add SDWPathHandles
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "WireNoText", null });
                // SDWPathHandles has its own check, so it is added even where the SDWLength step
                // has already run.
                if (tbl.Select("column_name = 'SDWPathHandles'").Length != 1)
                {
                    SQLText = "ALTER TABLE WireNoText ADD COLUMN SDWPathHandles text NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //end added SDWPathHandles

                //add table ForceConnection_GroupIndex's field IsRacewayResult
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, 
                    "ForceConnection_GroupIndex", null });
                // Existing ForceConnection_GroupIndex rows get IsRacewayResult 0 once the column
                // exists.
                if (tbl.Select("column_name = 'IsRacewayResult'").Length != 1)
                {
                    SQLText = "ALTER TABLE ForceConnection_GroupIndex ADD COLUMN IsRacewayResult int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update ForceConnection_GroupIndex set IsRacewayResult=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //end add

                //add blkinfo potential group
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, 
                    "BlkInfo", null });
                // potentialgroup starts at 0 for every BlkInfo row.
                if (tbl.Select("column_name = 'potentialgroup'").Length != 1)
                {
                    SQLText = "ALTER TABLE BlkInfo ADD COLUMN potentialgroup int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update BlkInfo set potentialgroup=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //add DevInfo potential group
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, 
                    "DevInfo", null });
                // Same step as for BlkInfo, applied to DevInfo.
                if (tbl.Select("column_name = 'potentialgroup'").Length != 1)
                {
                    SQLText = "ALTER TABLE DevInfo ADD COLUMN potentialgroup int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update DevInfo set potentialgroup=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //add Branch  page_id
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, 
                    "Branch", null });
                // Branch.page_id is added with no fill, so existing branches read null.
                if (tbl.Select("column_name = 'page_id'").Length != 1)
                {
                    SQLText = "ALTER TABLE Branch ADD COLUMN page_id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //add project islock
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, 
                    "Project", null });
                // Every existing project starts with islock 0.
                if (tbl.Select("column_name = 'islock'").Length != 1)
                {
                    SQLText = "ALTER TABLE Project ADD COLUMN islock int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update Project set islock=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                //create RW_Branch2
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, 
                    null, "TABLE" });
                // RW_Branch2 requires cp1_id and cp2_id, and the isPanelTerm columns default to 0
                // when an insert leaves them out.
                if (tbl.Select("table_name='RW_Branch2'").Length != 1)
                {
                    SQLText = @"CREATE TABLE RW_Branch2 (
                                    id int PRIMARY KEY NOT NULL ,
                                    group_index int NULL ,
                                    potential_id int NULL ,
                                    cp1_id int NOT NULL ,
                                    isPanelTerm1 int NOT NULL DEFAULT 0,
                                    cp2_id int NOT NULL ,
                                    isPanelTerm2 int NOT NULL DEFAULT 0,
                                    isforce int NULL ,
                                    branch_id int NULL
                            )";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //create table Spare
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, 
                    null, "TABLE" });
                // Creating Spare also moves data: SPARE devices become Spare rows, their T1 and T2
                // descriptions become targets, and those devices are retyped to terminal.
                if (tbl.Select("table_name='Spare'").Length != 1)
                {
                    SQLText = @"CREATE TABLE Spare (
                                    device_id int NOT NULL ,
                                    terminalno varchar(255) NULL ,
                                    terminalno_anum varchar(255) NULL ,
                                    corename varchar(50) null,
                                    subtype varchar(50) NULL ,
                                    target1 varchar(255) NULL,
                                    target2 varchar(255) NULL,
                                    t1id int null,
                                    t2id int null,
                                    t1jumpertype varchar(50) null,
                                    t2jumpertype varchar(50) null
                            )";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
              
                    // Each SPARE device gives one Spare row with terminalno taken from the tag
                    // filled earlier; this must run before SPARE devices are retyped below.
                    SQLText = "insert into spare (device_id,terminalno) select device.id, device.tag from device where type='SPARE'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // Only Device descriptions named T1 or T2 are read, and ownerid is taken to be
                    // the device id.
                    SQLText = "select name, description, ownerid from description where type='Device' and (name='T1' or name='T2')";
                    DataTable tbl1 = MDBProxy.Proxy.GetTable(is_conn, SQLText);
                    if (tbl1 != null)
                    {
                        foreach (DataRow tr in tbl1.Rows)
                        {
                            string fld = string.Empty;
                            // The query returns only T1 and T2, so anything other than T1 here is
                            // T2 and goes to target2.
                            if (tr["name"].ToString() == "T1")
                            {
                                fld = "target1";
                            }
                            else
                            {
                                fld = "target2";
                            }
                            // The description is quoted with EscapeSql, and a description whose
                            // owner has no Spare row updates nothing.
                            SQLText = string.Format("update spare set {0} = '{1}' where device_id = {2}", fld, EscapeSql(tr["description"]), tr["ownerid"].ToString());
                            
                            MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                           
                        }
                    }

                    // After this no device has type SPARE, so the Spare insert above would find
                    // nothing on a later run, and the table gate skips it anyway.
                    SQLText = "update device set type='terminal' where type = 'SPARE'";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    // All T1 and T2 Device descriptions are deleted, not only those of spare
                    // devices, and their text now lives in Spare.
                    SQLText = "delete from description where type='Device' and (name='T1' or name='T2')";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Spare", null });
                // A Spare table created above already has t1id, so only older Spare tables get
                // these four columns, with the jumper types as nvarchar.
                if (tbl.Select("column_name = 't1id'").Length != 1)
                {
                    SQLText = "ALTER TABLE Spare ADD COLUMN t1id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE Spare ADD COLUMN t2id int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE Spare ADD COLUMN t1jumpertype nvarchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE Spare ADD COLUMN t2jumpertype nvarchar(50) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "PartNumber", null });
                // Equipment_Number is the marker; IsEquipment is added with it and set to 0 for
                // every part.
                if (tbl.Select("column_name = 'Equipment_Number'").Length != 1)
                {
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Equipment_Number varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "ALTER TABLE PartNumber ADD COLUMN IsEquipment int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update PartNumber set IsEquipment=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Page", null });
                // mod is bracketed in the SQL and compared bare in the check, and existing pages
                // get 0.
                if (tbl.Select("column_name = 'mod'").Length != 1)
                {
                    SQLText = "ALTER TABLE Page ADD COLUMN [mod] int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update Page set [mod]=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Symbol", null });
                // Same mod step as for Page, applied to Symbol.
                if (tbl.Select("column_name = 'mod'").Length != 1)
                {
                    SQLText = "ALTER TABLE Symbol ADD COLUMN [mod] int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update Symbol set [mod]=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "CrossRefSymbol", null });
                // Same mod step as for Page, applied to CrossRefSymbol.
                if (tbl.Select("column_name = 'mod'").Length != 1)
                {
                    SQLText = "ALTER TABLE CrossRefSymbol ADD COLUMN [mod] int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);

                    SQLText = "update CrossRefSymbol set [mod]=0";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "PartNumber", null });
                // Symbol_3D_Layout is the marker for three new PartNumber columns, and existing
                // parts get null unless the copy below runs.
                if (tbl.Select("column_name = 'Symbol_3D_Layout'").Length != 1)
                {
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Symbol_3D_Layout varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Discipline varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE PartNumber ADD COLUMN Label_Prefix varchar(255) NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    // The copy from user1 through user3 runs only when both product-name values
                    // equal Substation and the PartNumber fetch, taken before these ALTERs, lists
                    // a user1 column.
                    if ((BaseUtility.ApplicationConfiguration.ShortProductName == "Substation") && (prjShortProductName == "Substation") && (tbl.Select("column_name = 'user1'").Length == 1)) //兼容以前的表结构，以便升级可用
                    {
                        SQLText = "update partnumber set Symbol_3D_Layout = user1, Discipline = user2, Label_Prefix = user3";
                        MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    }
                }

                // The table list is fetched again so that both SL checks see every table created
                // so far.
                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                //create SL_AccessoryKit_Prj table
                if (tbl.Select("table_name='SL_AccessoryKit_Prj'").Length != 1)
                {
                    SQLText = @"CREATE TABLE SL_AccessoryKit_Prj (
                                                                        ACK_name varchar(255) NOT NULL,
                                                                        Part_Number varchar(255) NOT NULL,
                                                                        Quantity Double NULL,
                                                                        Fixed_Variable varchar(255) NULL,
                                                                        Grouped_by varchar(255) NULL,
                                                                        Report varchar(255) NULL,
                                                                        Report_chapter varchar(255) NULL,
                                                                        Category varchar(255) NULL,
                                                                        Detailed_Description1 varchar(255) NULL,
                                                                        Detailed_Description2 varchar(255) NULL,
                                                                        Detailed_Description3 varchar(255) NULL,
                                                                        Detailed_Description4 varchar(255) NULL,
                                                                        Detailed_Description5 varchar(255) NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }
                //create SL_SymbolEx table
                if (tbl.Select("table_name='SL_SymbolEx'").Length != 1)
                {
                    // SL_SymbolEx requires all three columns and has no declared key, so ID values
                    // come from whatever inserts rows.
                    SQLText = @"CREATE TABLE SL_SymbolEx (
                                                                ID int NOT NULL,
                                                                Symbol_ID int NOT NULL,
                                                                IsCopyConstrDrwToPro int NOT NULL)";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Installation", null });
                if (tbl.Select("column_name = 'IsEnclosure'").Length != 1)
                {
                    // IsEnclosure is the marker; EnclosureAlias is added with it and both stay
                    // null.
                    SQLText = "ALTER TABLE Installation ADD COLUMN IsEnclosure int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE Installation ADD COLUMN EnclosureAlias varchar(255) NULL"; 
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                tbl = MDBProxy.Proxy.GetOleDbSchemaTable(is_conn, OleDbSchemaGuid.Columns, new object[] { null, null, "Location", null });
                if (tbl.Select("column_name = 'IsEnclosure'").Length != 1)
                {
                    // Same enclosure step as for Installation, applied to Location.
                    SQLText = "ALTER TABLE Location ADD COLUMN IsEnclosure int NULL";
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                    SQLText = "ALTER TABLE Location ADD COLUMN EnclosureAlias varchar(255) NULL"; 
                    MDBProxy.Proxy.ExecuteSQL(is_conn, SQLText);
                }

                // Each call passes one table name, and the list includes tables created earlier in
                // this method, so these calls come after those creation steps.
                AddProjectIdField("BlkInfo");
                AddProjectIdField("Branch");
                AddProjectIdField("Core");
                AddProjectIdField("CrossRefSymbol");
                AddProjectIdField("Description");
                AddProjectIdField("Device");
                AddProjectIdField("Device_ACKPartNumber");
                AddProjectIdField("Device_PartNumber");
                AddProjectIdField("DevInfo");
                AddProjectIdField("DrawingSet");
                AddProjectIdField("Field");
                AddProjectIdField("ForceConnection");
                AddProjectIdField("ForceConnection_GroupIndex");
                AddProjectIdField("Installation");
                AddProjectIdField("Location");
                AddProjectIdField("LogicalLine");
                AddProjectIdField("Page");
                AddProjectIdField("PageBranch");
                AddProjectIdField("PageFormat");
                AddProjectIdField("PageLink");
                AddProjectIdField("Parent_Child");
                AddProjectIdField("ParentDevice");
                AddProjectIdField("ParentDeviceAttribute");
                AddProjectIdField("PartNumber");
                AddProjectIdField("PartNumberData");
                AddProjectIdField("RevPage");
                AddProjectIdField("RevProject");
                AddProjectIdField("RW_Branch2");
                AddProjectIdField("RW_GWay3");
                AddProjectIdField("SingalPointCPs");
                AddProjectIdField("SL_AccessoryKit_Prj");
                AddProjectIdField("Spare");
                AddProjectIdField("Symbol");
                AddProjectIdField("SymbolAttribute");
                AddProjectIdField("SymbolBalloonGroup");
                AddProjectIdField("SymbolCP");
                AddProjectIdField("SymbolPartNo");
                AddProjectIdField("TerminalJumper");
                AddProjectIdField("WireNoText");
                AddProjectIdField("WireProperty");
                // The PD and RW_Int tables get a project column named ProjectID or ProjectId as
                // passed here, and these calls run whether or not the Has flags were set.
                AddIntNullField("PD_PathItem", "ProjectID");
                AddIntNullField("PD_WireItem", "ProjectID");
                AddIntNullField("PD_WirePath", "ProjectID");
                AddIntNullField("PD_WirePathPoints", "ProjectID");
                AddIntNullField("RW_Int_ExitPoint", "ProjectId");
                AddIntNullField("RW_Int_LinkWay", "ProjectId");
                AddIntNullField("RW_Int_Region", "ProjectId");
            }
            catch (Exception err)
            {
                // Statements that ran before the failure are not undone in this method, and the
                // steps after it are skipped; the error is logged under DB_Restore_UpdateField.
                ErrorLog.ShowError(err, EnumLogInfoType.Error, @"DB_Restore_UpdateField");
            }
        }
    }
}
