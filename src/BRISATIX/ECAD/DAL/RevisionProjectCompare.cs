/*
 * Compares two revisions of a project, each held in an MDB database file, and returns the
 * differences as DataTables. The constructor only stores the two paths. OpenConnection opens a
 * Proxy connection handle to each file, the Compare methods query both handles, and
 * CloseConnection releases them, so the Compare methods need the handles that OpenConnection sets.
 * The first file is read as the old revision and the second as the new one: items found only in
 * the first are marked "R", items found only in the second are marked "A", and edits put the first
 * value in OldVal and the second in NewVal. When a Compare method throws, the error goes to
 * ErrorLog.ShowError and the method returns null instead of a table.
 */
using System;
using MDBProxy;
using System.Data;
using System.Data.OleDb;
using System.Data.Sql;
using System.Globalization;
using BaseUtility;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// One instance serves one pair of files; the two handles are shared by every query method
    /// below.
    /// </summary>
    public class RevisionProjectCompare
    {
        /// <summary>
        /// Proxy connection handles for the first and second revision. The code treats -1 as "not
        /// open", which is also the starting value.
        /// </summary>
        int iConn1 = -1, iConn2 = -1;
        /// <summary>
        /// Paths of the two database files. The Compare methods test them against empty to decide
        /// whether to run any queries.
        /// </summary>
        string f_db1 = string.Empty, f_db2 = string.Empty;

        /// <summary>
        /// Only records the paths; no file is touched until OpenConnection.
        /// </summary>
        public RevisionProjectCompare(string dbfile1, string dbfile2)
        {
            f_db1 = dbfile1;
            f_db2 = dbfile2;
        }

        /// <summary>
        /// Opens both connections only when neither is open yet, and returns true only if both
        /// handles differ from -1. A second call while both are open opens nothing and returns
        /// true. If just one handle is -1, nothing is opened and false is returned.
        /// </summary>
        public bool OpenConnection()
        {
            if ((iConn1 == -1) && (iConn2 == -1))
            {
                //open connection
               iConn1=Proxy.NewConnection_MDB(f_db1);
               iConn2=Proxy.NewConnection_MDB(f_db2);
            }
            // A failed open on either file gives false, and the handle that did open keeps its
            // value.
            if ((iConn1 == -1) || (iConn2 == -1))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Closes the pair only when both handles are open. The fields are passed by ref so
        /// Proxy.CloseConnection can write back to them. With either handle at -1, nothing is
        /// closed and false is returned.
        /// </summary>
        public bool CloseConnection()
        {
            if ((iConn1 != -1) && (iConn2 != -1))
            {
                //close connection
                Proxy.CloseConnection(ref iConn1);
                Proxy.CloseConnection(ref iConn2);
                return true;
            }
            else { return false; }
        }
        /// <summary>
        /// Reports wire connections found in only one revision. A connection is a wire number text
        /// together with the two connection points of its branch, and rows are matched by value,
        /// not by id.
        /// </summary>
        public DataTable CompareConnections()
        {
            try
            {
                // Every column is a string. Each _ANUM column holds Utility.GetOrderStr of the
                // text in its partner column.
                DataTable t = new DataTable("Connections");
                t.Columns.Add("DrawingSet", System.Type.GetType("System.String"));
                t.Columns.Add("DrawingSet_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Wire Number", System.Type.GetType("System.String"));
                t.Columns.Add("Wire Number_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("CP Text", System.Type.GetType("System.String"));
                t.Columns.Add("CP Text_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Add_Remove", System.Type.GetType("System.String"));
                t.Columns.Add("Page", System.Type.GetType("System.String"));
                t.Columns.Add("Page_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Line Number", System.Type.GetType("System.String"));
                t.Columns.Add("Zone", System.Type.GetType("System.String"));
                // The bare table is returned only when both paths are empty. With one path empty,
                // the queries below still run on both handles.
                if ((f_db1 == string.Empty) && (f_db2 == string.Empty))
                {
                    return t;
                }
                // One row per wire number text, joined through its logical line to its branch and
                // then to the branch's two connection points. Each row carries the name and x/y of
                // both points (CP1/x1/y1 and CP2/x2/y2) and their ids. The same query runs on both
                // revisions.
                DataTable dt_q1 = GetTableBySQL("SELECT WireNoText.tag, SymbolCP.id AS id1,SymbolCP.name AS CP1, SymbolCP.x AS x1, SymbolCP.y AS y1, SymbolCP_1.id AS id2,SymbolCP_1.name AS CP2, SymbolCP_1.x AS x2, SymbolCP_1.y AS y2  FROM (((WireNoText INNER JOIN LogicalLine ON WireNoText.logicalline_id = LogicalLine.id) INNER JOIN Branch ON LogicalLine.branch_id = Branch.id) INNER JOIN SymbolCP ON Branch.cp1_id = SymbolCP.id) INNER JOIN SymbolCP AS SymbolCP_1 ON Branch.cp2_id = SymbolCP_1.id", iConn1);
                DataTable dt_q2 = GetTableBySQL("SELECT WireNoText.tag, SymbolCP.id AS id1,SymbolCP.name AS CP1, SymbolCP.x AS x1, SymbolCP.y AS y1, SymbolCP_1.id AS id2,SymbolCP_1.name AS CP2, SymbolCP_1.x AS x2, SymbolCP_1.y AS y2 FROM (((WireNoText INNER JOIN LogicalLine ON WireNoText.logicalline_id = LogicalLine.id) INNER JOIN Branch ON LogicalLine.branch_id = Branch.id) INNER JOIN SymbolCP ON Branch.cp1_id = SymbolCP.id) INNER JOIN SymbolCP AS SymbolCP_1 ON Branch.cp2_id = SymbolCP_1.id", iConn2);

                // Reused for each unmatched row: dr_qq holds the symbol detail and dr_add the
                // report row.
                DataRow dr_add = null, dr_qq = null;
                foreach (DataRow dr in dt_q1.Rows)
                {
                    // Builds a DataTable.Select filter that matches a second-revision row with the
                    // same tag when either of its points sits at this row's first point, or its
                    // second point equals this row's second point. For tag W1, CP1 13 at (10,20)
                    // and CP2 14 at (30,20) it gives ((tag='W1' and CP1='13' and x1=10 and y1=20)
                    // or (tag='W1' and CP2='13' and x2=10 and y2=20) or (tag='W1' and CP2='14' and
                    // x2=30 and y2=20)). Invariant culture keeps the decimal point that the filter
                    // parser expects.
                    string s = string.Format("((tag='{0}' and CP1='{1}' and x1={2} and y1={3}) or (tag='{0}' and CP2='{1}' and x2={2} and y2={3}) or (tag='{0}' and CP2='{4}' and x2={5} and y2={6}))", SqlQuote(dr["tag"]), SqlQuote(dr["CP1"]), Convert.ToString(dr["x1"], CultureInfo.InvariantCulture), Convert.ToString(dr["y1"], CultureInfo.InvariantCulture), SqlQuote(dr["CP2"]), Convert.ToString(dr["x2"], CultureInfo.InvariantCulture), Convert.ToString(dr["y2"], CultureInfo.InvariantCulture));
                    // No match in the second revision means the connection is reported as removed.
                    if (dt_q2.Select(s).Length == 0)
                    {
                        // Details come from the first connection point (id1), read in the first
                        // revision: drawing set, device tag, CP name, page, line and zone. If the
                        // join finds nothing, EmptyDetailRow supplies the same column names with
                        // empty values, so the reads below still work.
                        dr_qq = GetRowBySQL("SELECT DrawingSet.name AS DrawingSet,ParentDevice.name AS DeviceTag, SymbolCP.name AS CP, Page.name AS Page, Symbol.line_no, [Symbol.zone] FROM ((((Symbol INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) INNER JOIN Page ON Symbol.page_id = Page.id) INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id WHERE SymbolCP.id=" + dr["id1"].ToString(), iConn1) ?? EmptyDetailRow();
                        dr_add = t.NewRow();
                        dr_add["Wire Number"] = dr["tag"];
                        // Wire number comes straight from the wire text row; every other field
                        // comes from the detail row.
                        dr_add["Wire Number_ANUM"] = Utility.GetOrderStr(dr["tag"].ToString());
                        dr_add["DrawingSet"] = dr_qq["DrawingSet"].ToString();
                        dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr_qq["DrawingSet"].ToString());
                        dr_add["DeviceTag"] = dr_qq["DeviceTag"].ToString();
                        dr_add["DeviceTag_ANUM"] = Utility.GetOrderStr(dr_qq["DeviceTag"].ToString());
                        dr_add["CP Text"] = dr_qq["CP"].ToString();
                        dr_add["CP Text_ANUM"] = Utility.GetOrderStr(dr_qq["CP"].ToString());
                        dr_add["Add_Remove"] = "R";
                        dr_add["Page"] = dr_qq["Page"].ToString();
                        dr_add["Page_ANUM"] = Utility.GetOrderStr(dr_qq["Page"].ToString());
                        dr_add["Line Number"] = dr_qq["line_no"].ToString();
                        // The bracketed [Symbol.zone] in the query is read here under the column
                        // name Symbol.zone, the same name EmptyDetailRow creates.
                        dr_add["Zone"] = dr_qq["Symbol.zone"].ToString();
                        t.Rows.Add(dr_add);
                    }
                }
                // Mirror pass: each second-revision connection with no match in the first revision
                // is reported as added.
                foreach (DataRow dr in dt_q2.Rows)
                {
                    // Same filter shape as the first pass, built from the second revision's row
                    // and run against the first revision's rows.
                    string s = string.Format("((tag='{0}' and CP1='{1}' and x1={2} and y1={3}) or (tag='{0}' and CP2='{1}' and x2={2} and y2={3}) or (tag='{0}' and CP2='{4}' and x2={5} and y2={6}))", SqlQuote(dr["tag"]), SqlQuote(dr["CP1"]), Convert.ToString(dr["x1"], CultureInfo.InvariantCulture), Convert.ToString(dr["y1"], CultureInfo.InvariantCulture), SqlQuote(dr["CP2"]), Convert.ToString(dr["x2"], CultureInfo.InvariantCulture), Convert.ToString(dr["y2"], CultureInfo.InvariantCulture));
                    if (dt_q1.Select(s).Length == 0)
                    {
                        // Detail lookup uses the second revision's handle because the id1 value
                        // came from that file.
                        dr_qq = GetRowBySQL("SELECT DrawingSet.name AS DrawingSet,ParentDevice.name AS DeviceTag, SymbolCP.name AS CP, Page.name AS Page, Symbol.line_no, [Symbol.zone] FROM ((((Symbol INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) INNER JOIN Page ON Symbol.page_id = Page.id) INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id WHERE SymbolCP.id=" + dr["id1"].ToString(), iConn2) ?? EmptyDetailRow();
                        dr_add = t.NewRow();
                        dr_add["Wire Number"] = dr["tag"];
                        dr_add["Wire Number_ANUM"] = Utility.GetOrderStr(dr["tag"].ToString());
                        dr_add["DrawingSet"] = dr_qq["DrawingSet"].ToString();
                        dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr_qq["DrawingSet"].ToString());
                        dr_add["DeviceTag"] = dr_qq["DeviceTag"].ToString();
                        dr_add["DeviceTag_ANUM"] = Utility.GetOrderStr(dr_qq["DeviceTag"].ToString());
                        dr_add["CP Text"] = dr_qq["CP"].ToString();
                        dr_add["CP Text_ANUM"] = Utility.GetOrderStr(dr_qq["CP"].ToString());
                        dr_add["Add_Remove"] = "A";
                        dr_add["Page"] = dr_qq["Page"].ToString();
                        dr_add["Page_ANUM"] = Utility.GetOrderStr(dr_qq["Page"].ToString());
                        dr_add["Line Number"] = dr_qq["line_no"].ToString();
                        dr_add["Zone"] = dr_qq["Symbol.zone"].ToString();
                        t.Rows.Add(dr_add);
                    }
                }
                // Removed rows come first, then added rows, each group in the order the queries
                // returned them.
                return t;
            }
            catch (Exception ex)
            {
                // Any exception is shown and null is returned rather than a partial table, so
                // callers must test for null.
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }



        /// <summary>
        /// Reports devices present in only one revision. A device is identified by installation,
        /// location and device tag together, never by its id.
        /// </summary>
        public DataTable CompareDeviceIDs()
        {
            try
            {
                DataTable t = new DataTable("DeviceIDs");
                t.Columns.Add("DrawingSet", System.Type.GetType("System.String"));
                t.Columns.Add("DrawingSet_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Installation", System.Type.GetType("System.String"));
                t.Columns.Add("Installation_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Location", System.Type.GetType("System.String"));
                t.Columns.Add("Location_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Add_Remove", System.Type.GetType("System.String"));
                t.Columns.Add("Page", System.Type.GetType("System.String"));
                t.Columns.Add("Page_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Line Number", System.Type.GetType("System.String"));
                t.Columns.Add("Part Numbers", System.Type.GetType("System.String"));
                // Unlike CompareConnections, this method needs both paths non-empty; otherwise it
                // returns the table with no rows.
                if ((f_db1 != string.Empty) && (f_db2 != string.Empty))
                {
                    DataRow dr_q = null;
                    // ParentDevice.id is kept only for the drawing lookup below and plays no part
                    // in the match. The inner joins leave out devices without an installation or
                    // location.
                    DataTable dt_q1 = GetTableBySQL("SELECT Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceTag, ParentDevice.id FROM Location INNER JOIN (Installation INNER JOIN ParentDevice ON Installation.id = ParentDevice.installation_id) ON Location.id = ParentDevice.location_id", iConn1);
                    DataTable dt_q2 = GetTableBySQL("SELECT Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceTag, ParentDevice.id FROM Location INNER JOIN (Installation INNER JOIN ParentDevice ON Installation.id = ParentDevice.installation_id) ON Location.id = ParentDevice.location_id", iConn2);
                    foreach (DataRow dr_1 in dt_q1.Rows)
                    {
                        // Values pass through SqlQuote so that a tag such as K'1 becomes 'K''1' in
                        // the filter. For installation A, location B and tag K1 the filter is
                        // Installation='A' and Location='B' and DeviceTag='K1'.
                        if (dt_q2.Select("Installation='" + SqlQuote(dr_1["Installation"]) + "' and Location='" + SqlQuote(dr_1["Location"]) + "' and DeviceTag='" + SqlQuote(dr_1["DeviceTag"]) + "'").Length == 0)
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["Installation"] = dr_1["Installation"].ToString();
                            dr_add["Installation_ANUM"] = Utility.GetOrderStr(dr_1["Installation"].ToString());
                            dr_add["Location"] = dr_1["Location"].ToString();
                            dr_add["Location_ANUM"] = Utility.GetOrderStr(dr_1["Location"].ToString());
                            dr_add["DeviceTag"] = dr_1["DeviceTag"].ToString();
                            dr_add["DeviceTag_ANUM"] = Utility.GetOrderStr(dr_1["DeviceTag"].ToString());
                            dr_add["Add_Remove"] = "R";
                            // All part numbers of the device in the first revision, joined with
                            // ';'.
                            dr_add["Part Numbers"] = GetPartNumberByDeviceID(dr_1["DeviceTag"].ToString(), dr_1["Location"].ToString(), iConn1);
                            // Takes the first schematic-mode symbol of any device under this
                            // parent device to place it on a drawing. Which symbol comes first
                            // depends on the row order the database returns.
                            dr_q = GetRowBySQL("SELECT DrawingSet.name AS ds, Page.name, Symbol.line_no FROM ((Symbol INNER JOIN Page ON Symbol.page_id = Page.id) INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id WHERE (Symbol.drawingmode='Schematic Mode') AND (Device.parent_device_id=" + dr_1["id"].ToString() + ")", iConn1);
                            // A device with no such symbol still gets a row, but its drawing set,
                            // page and line columns stay empty.
                            if (dr_q != null)
                            {
                                dr_add["DrawingSet"] = dr_q["ds"];
                                dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr_q["ds"].ToString());
                                dr_add["Page"] = dr_q["name"];
                                dr_add["Page_ANUM"] = Utility.GetOrderStr(dr_q["name"].ToString());
                                dr_add["Line Number"] = dr_q["line_no"];
                            }
                            t.Rows.Add(dr_add);
                        }
                    }
                    // Mirror pass for devices found only in the second revision. Their part
                    // numbers and drawing position are read from the second file.
                    foreach (DataRow dr_2 in dt_q2.Rows)
                    {
                        if (dt_q1.Select("Installation='" + SqlQuote(dr_2["Installation"]) + "' and Location='" + SqlQuote(dr_2["Location"]) + "' and DeviceTag='" + SqlQuote(dr_2["DeviceTag"]) + "'").Length == 0)
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["Installation"] = dr_2["Installation"].ToString();
                            dr_add["Installation_ANUM"] = Utility.GetOrderStr(dr_2["Installation"].ToString());
                            dr_add["Location"] = dr_2["Location"].ToString();
                            dr_add["Location_ANUM"] = Utility.GetOrderStr(dr_2["Location"].ToString());
                            dr_add["DeviceTag"] = dr_2["DeviceTag"].ToString();
                            dr_add["DeviceTag_ANUM"] = Utility.GetOrderStr(dr_2["DeviceTag"].ToString());
                            dr_add["Add_Remove"] = "A";
                            dr_add["Part Numbers"] = GetPartNumberByDeviceID(dr_2["DeviceTag"].ToString(), dr_2["Location"].ToString(), iConn2);
                            dr_q = GetRowBySQL("SELECT DrawingSet.name AS ds, Page.name, Symbol.line_no FROM ((Symbol INNER JOIN Page ON Symbol.page_id = Page.id) INNER JOIN Device ON Symbol.device_id = Device.id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id WHERE (Symbol.drawingmode='Schematic Mode') AND (Device.parent_device_id=" + dr_2["id"].ToString() + ")", iConn2);
                            if (dr_q != null)
                            {
                                dr_add["DrawingSet"] = dr_q["ds"];
                                dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr_q["ds"].ToString());
                                dr_add["Page"] = dr_q["name"];
                                dr_add["Page_ANUM"] = Utility.GetOrderStr(dr_q["name"].ToString());
                                dr_add["Line Number"] = dr_q["line_no"];
                            }
                            t.Rows.Add(dr_add);
                        }
                    }
                }
                return t;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }
        /// <summary>
        /// Lists part numbers whose total quantity differs between revisions. The first pass walks
        /// the first revision's PartNumber catalog. The second pass adds parts that only the second
        /// revision's catalog holds.
        /// </summary>
        public DataTable ComparePurchaseOrder()
        {
            try
            {
                DataTable t = new DataTable("Purchase_Order");
                t.Columns.Add("Part Number", System.Type.GetType("System.String"));
                t.Columns.Add("Quantity Added", System.Type.GetType("System.String"));
                t.Columns.Add("Quantity Removed", System.Type.GetType("System.String"));
                t.Columns.Add("Manufacturer", System.Type.GetType("System.String"));
                t.Columns.Add("Description", System.Type.GetType("System.String"));
                if ((f_db1 != string.Empty) && (f_db2 != string.Empty))
                {
                    // Category is exposed under the alias Description.
                    DataTable dt_q = GetTableBySQL("select Part_Number,Manufacturer,Category AS Description from PartNumber", iConn1);
                    // The counts are reset for each part, so a missing sum counts as zero.
                    int int_dif = 0, int_q1 = 0, int_q2 = 0;
                    object obj_q;
                    foreach (DataRow dr in dt_q.Rows)
                    {
                        int_q1 = 0;
                        int_q2 = 0;
                        DataRow dr_add = t.NewRow();
                        dr_add["Part Number"] = dr["Part_Number"].ToString();
                        dr_add["Manufacturer"] = dr["Manufacturer"].ToString();
                        dr_add["Description"] = dr["Description"].ToString();
                        // SUM over no matching rows yields NULL, which arrives as DBNull and
                        // leaves the count at 0.
                        obj_q = GetObjectBySQL("select sum(quantity) from device_partnumber where partnumber='" + SqlQuote(dr["Part_Number"]) + "'", iConn1);
                        if (obj_q != DBNull.Value)
                        {
                            int_q1 = Convert.ToInt32(obj_q);
                        }
                        obj_q = GetObjectBySQL("select sum(quantity) from device_partnumber where partnumber='" + SqlQuote(dr["Part_Number"]) + "'", iConn2);
                        if (obj_q != DBNull.Value)
                        {
                            int_q2 = Convert.ToInt32(obj_q);
                        }
                        // When both sums are zero this block is skipped, and the part is still
                        // added with both quantity columns empty.
                        if ((int_q1 != 0) || (int_q2 != 0))
                        {
                            // The difference is old minus new. For example, 5 then 3 gives 2 in
                            // Quantity Removed, and 3 then 5 gives -2, shown as 2 in Quantity
                            // Added.
                            int_dif = int_q1 - int_q2;
                            if (int_dif == 0)
                            {
                                // Equal non-zero totals: the detached row is dropped and the part
                                // is not listed.
                                continue;
                            }
                            else
                            {
                                if (int_dif > 0)
                                {
                                    dr_add["Quantity Removed"] = Math.Abs(int_dif).ToString();
                                }
                                if (int_dif < 0)
                                {
                                    dr_add["Quantity Added"] = Math.Abs(int_dif).ToString();
                                }
                            }
                        }
                        t.Rows.Add(dr_add);
                    }
                    // Clears the first catalog before the variable is pointed at the second
                    // revision's catalog.
                    dt_q.Reset();
                    dt_q = GetTableBySQL("select Part_Number,Manufacturer,Category AS Description from PartNumber", iConn2);
                    foreach (DataRow dr in dt_q.Rows)
                    {
                        // Only parts absent from the first revision's catalog are handled here, so
                        // a part in both catalogs is not listed twice.
                        if (Convert.ToInt32(GetObjectBySQL("select count(part_number) from partnumber where part_number='" + SqlQuote(dr["Part_Number"]) + "'", iConn1)) == 0)
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["Part Number"] = dr["Part_Number"].ToString();
                            dr_add["Manufacturer"] = dr["Manufacturer"].ToString();
                            dr_add["Description"] = dr["Description"].ToString();
                            obj_q = GetObjectBySQL("select sum(quantity) from device_partnumber where partnumber='" + SqlQuote(dr["Part_Number"]) + "'", iConn2);
                            // The whole second-revision total counts as added. A NULL sum prints
                            // as an empty string.
                            dr_add["Quantity Added"] = obj_q.ToString();
                            t.Rows.Add(dr_add);
                        }

                    }
                }
                return t;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }

        /// <summary>
        /// Same two passes and quantity rules as ComparePurchaseOrder, plus price and time columns.
        /// The result table carries the same name, Purchase_Order.
        /// </summary>
        public DataTable CompareJobCosting()
        {
            try
            {
                DataTable t = new DataTable("Purchase_Order");
                t.Columns.Add("Part Number", System.Type.GetType("System.String"));
                t.Columns.Add("Quantity Added", System.Type.GetType("System.String"));
                t.Columns.Add("Quantity Removed", System.Type.GetType("System.String"));
                t.Columns.Add("Manufacturer", System.Type.GetType("System.String"));
                t.Columns.Add("Description", System.Type.GetType("System.String"));
                t.Columns.Add("Selling Price", System.Type.GetType("System.String"));
                t.Columns.Add("Buying Price", System.Type.GetType("System.String"));
                t.Columns.Add("Assembly Time", System.Type.GetType("System.String"));
                t.Columns.Add("Wiring Time", System.Type.GetType("System.String"));
                t.Columns.Add("Hour Cost", System.Type.GetType("System.String"));
                if ((f_db1 != string.Empty) && (f_db2 != string.Empty))
                {
                    // Price and time values are copied as text from the catalog of the revision
                    // being walked: the first revision here, the second in the later pass.
                    DataTable dt_q = GetTableBySQL("select Part_Number,Manufacturer,Category AS Description,Selling_Price,Buying_Price,Assembly_Time,Wiring_Time,Hour_Cost from PartNumber", iConn1);
                    int int_dif = 0, int_q1 = 0, int_q2 = 0;
                    object obj_q;
                    foreach (DataRow dr in dt_q.Rows)
                    {
                        int_q1 = 0;
                        int_q2 = 0;
                        DataRow dr_add = t.NewRow();
                        dr_add["Part Number"] = dr["Part_Number"].ToString();
                        dr_add["Manufacturer"] = dr["Manufacturer"].ToString();
                        dr_add["Description"] = dr["Description"].ToString();
                        dr_add["Selling Price"] = dr["Selling_Price"].ToString();
                        dr_add["Buying Price"] = dr["Buying_Price"].ToString();
                        dr_add["Assembly Time"] = dr["Assembly_Time"].ToString();
                        dr_add["Wiring Time"] = dr["Wiring_Time"].ToString();
                        dr_add["Hour Cost"] = dr["Hour_Cost"].ToString();
                        obj_q = GetObjectBySQL("select sum(quantity) from device_partnumber where partnumber='" + SqlQuote(dr["Part_Number"]) + "'", iConn1);
                        if (obj_q != DBNull.Value)
                        {
                            int_q1 = Convert.ToInt32(obj_q);
                        }
                        obj_q = GetObjectBySQL("select sum(quantity) from device_partnumber where partnumber='" + SqlQuote(dr["Part_Number"]) + "'", iConn2);
                        if (obj_q != DBNull.Value)
                        {
                            int_q2 = Convert.ToInt32(obj_q);
                        }
                        // A part unused in both revisions is still added with empty quantities,
                        // and equal non-zero totals skip the part.
                        if ((int_q1 != 0) || (int_q2 != 0))
                        {
                            int_dif = int_q1 - int_q2;
                            if (int_dif == 0)
                            {
                                continue;
                            }
                            else
                            {
                                if (int_dif > 0)
                                {
                                    dr_add["Quantity Removed"] = Math.Abs(int_dif).ToString();
                                }
                                if (int_dif < 0)
                                {
                                    dr_add["Quantity Added"] = Math.Abs(int_dif).ToString();
                                }
                            }
                        }
                        t.Rows.Add(dr_add);
                    }
                    dt_q.Reset();
                    // Second pass: parts found only in the second catalog, with that catalog's
                    // prices and times.
                    dt_q = GetTableBySQL("select Part_Number,Manufacturer,Category AS Description,Selling_Price,Buying_Price,Assembly_Time,Wiring_Time,Hour_Cost from PartNumber", iConn2);
                    foreach (DataRow dr in dt_q.Rows)
                    {
                        if (Convert.ToInt32(GetObjectBySQL("select count(part_number) from partnumber where part_number='" + SqlQuote(dr["Part_Number"]) + "'", iConn1)) == 0)
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["Part Number"] = dr["Part_Number"].ToString();
                            dr_add["Manufacturer"] = dr["Manufacturer"].ToString();
                            dr_add["Description"] = dr["Description"].ToString();
                            dr_add["Selling Price"] = dr["Selling_Price"].ToString();
                            dr_add["Buying Price"] = dr["Buying_Price"].ToString();
                            dr_add["Assembly Time"] = dr["Assembly_Time"].ToString();
                            dr_add["Wiring Time"] = dr["Wiring_Time"].ToString();
                            dr_add["Hour Cost"] = dr["Hour_Cost"].ToString();
                            obj_q = GetObjectBySQL("select sum(quantity) from device_partnumber where partnumber='" + SqlQuote(dr["Part_Number"]) + "'", iConn2);
                            // The full second-revision sum is shown as added, since the part has
                            // no first-revision catalog entry.
                            dr_add["Quantity Added"] = obj_q.ToString();
                            t.Rows.Add(dr_add);
                        }

                    }
                }
                return t;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }
        /// <summary>
        /// Reports per-symbol value changes of up to four kinds, each switched on by its flag, all
        /// in one table with the kind in Type. Symbols are taken from the first revision only and
        /// matched in the second by handle, so symbols that exist only in the second revision are
        /// never examined.
        /// </summary>
        public DataTable CompareSymbolEdits(bool symbolText, bool partNo, bool cpText, bool devType)
        {
            try
            {
                DataTable t = new DataTable("SymbolEdits");
                t.Columns.Add("DrawingSet", System.Type.GetType("System.String"));
                t.Columns.Add("DrawingSet_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Installation", typeof(string));
                t.Columns.Add("Installation_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Location", System.Type.GetType("System.String"));
                t.Columns.Add("Location_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Page", System.Type.GetType("System.String"));
                t.Columns.Add("Page_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("LineNo", System.Type.GetType("System.String"));
                t.Columns.Add("SymbolName", System.Type.GetType("System.String"));
                t.Columns.Add("SymbolName_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Type", System.Type.GetType("System.String"));
                t.Columns.Add("OldVal", System.Type.GetType("System.String"));
                t.Columns.Add("NewVal", System.Type.GetType("System.String"));
                // As in CompareConnections, only two empty paths return the bare table early.
                if ((f_db1 == string.Empty) && (f_db2 == string.Empty))
                {
                    return t;
                }
                // Lists every first-revision symbol with its device tag, installation, location,
                // page and drawing set. All joins are inner, so a symbol lacking any of these is
                // left out of all four checks.
                DataTable dtSymbol_q1 = GetTableBySQL("SELECT DrawingSet.name AS DrawingSet,Installation.name AS Installation, Location.name AS Location, ParentDevice.name AS DeviceTag, Page.name AS Page,  Symbol.id, Symbol.handle, Symbol.line_no, Symbol.name  FROM (Location INNER JOIN (Installation INNER JOIN (Page INNER JOIN ((ParentDevice INNER JOIN Device ON ParentDevice.id = Device.parent_device_id) INNER JOIN Symbol ON Device.id = Symbol.device_id) ON Page.id = Symbol.page_id) ON Installation.id = ParentDevice.installation_id) ON Location.id = ParentDevice.location_id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id", iConn1);

                DataTable dt_q1, dt_q2;
                // Attribute check: two queries per symbol, one for each revision.
                if (symbolText)
                {
                    foreach (DataRow dr in dtSymbol_q1.Rows)
                    {
                        // Name/value pairs of the symbol's attributes, found by handle.
                        dt_q1 = GetTableBySQL("SELECT SymbolAttribute.name, SymbolAttribute.value FROM Symbol INNER JOIN SymbolAttribute ON Symbol.id = SymbolAttribute.symbol_id WHERE Symbol.handle='" + SqlQuote(dr["handle"]) + "'", iConn1);
                        dt_q2 = GetTableBySQL("SELECT SymbolAttribute.name, SymbolAttribute.value FROM Symbol INNER JOIN SymbolAttribute ON Symbol.id = SymbolAttribute.symbol_id WHERE Symbol.handle='" + SqlQuote(dr["handle"]) + "'", iConn2);
                        foreach (DataRow dr1 in dt_q1.Rows)
                        {
                            // An attribute is compared only when exactly one attribute of that
                            // name exists in the second revision, so a missing or repeated name
                            // produces no row.
                            DataRow[] dr11 = dt_q2.Select("name='" + SqlQuote(dr1["name"]) + "'");
                            if (dr11.Length == 1)
                            {
                                // Index 1 is the value column, since the SELECT lists name and
                                // then value.
                                if (dr11[0][1].ToString() != dr1["value"].ToString())
                                {
                                    DataRow dr_add = t.NewRow();
                                    dr_add["DrawingSet"] = dr["DrawingSet"].ToString();
                                    dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr["DrawingSet"].ToString());
                                    dr_add["Installation"] = dr["Installation"].ToString();
                                    dr_add["Installation_ANUM"] = Utility.GetOrderStr(dr["Installation"].ToString());
                                    dr_add["Location"] = dr["Location"].ToString();
                                    dr_add["Location_ANUM"] = Utility.GetOrderStr(dr["Location"].ToString());
                                    dr_add["DeviceTag"] = dr["DeviceTag"].ToString();
                                    dr_add["DeviceTag_ANUM"] = Utility.GetOrderStr(dr["DeviceTag"].ToString());
                                    dr_add["Page"] = dr["Page"].ToString();
                                    dr_add["Page_ANUM"] = Utility.GetOrderStr(dr["Page"].ToString());
                                    dr_add["LineNo"] = dr["line_no"].ToString();
                                    dr_add["SymbolName"] = dr["name"].ToString();
                                    dr_add["SymbolName_ANUM"] = Utility.GetOrderStr(dr["name"].ToString());
                                    // Type holds the attribute name, so each changed attribute
                                    // becomes its own row.
                                    dr_add["Type"] = dr1["name"].ToString();
                                    dr_add["OldVal"] = dr1["value"].ToString();
                                    dr_add["NewVal"] = dr11[0][1].ToString();
                                    t.Rows.Add(dr_add);
                                }
                            }
                        }
                    }
                }
                //part no
                if (partNo)
                {
                    // Part number check: the joined part number strings of the symbol's device,
                    // found by tag and location, are compared between revisions. A change is
                    // reported only when both strings are non-empty. Each symbol of a device
                    // repeats the check, so a device with three symbols gives three rows.
                    foreach (DataRow dr in dtSymbol_q1.Rows)
                    {
                        string strOldVal, strNewVal;
                        strOldVal = GetPartNumberByDeviceID(dr["DeviceTag"].ToString(), dr["Location"].ToString(), iConn1);
                        strNewVal = GetPartNumberByDeviceID(dr["DeviceTag"].ToString(), dr["Location"].ToString(), iConn2);
                        if ((strOldVal != strNewVal) && (strOldVal.Length > 0) && (strNewVal.Length > 0))
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["DrawingSet"] = dr["DrawingSet"].ToString();
                            dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr["DrawingSet"].ToString());
                            dr_add["Installation"] = dr["Installation"].ToString();
                            dr_add["Installation_ANUM"] = Utility.GetOrderStr(dr["Installation"].ToString());
                            dr_add["Location"] = dr["Location"].ToString();
                            dr_add["Location_ANUM"] = Utility.GetOrderStr(dr["Location"].ToString());
                            dr_add["DeviceTag"] = dr["DeviceTag"].ToString();
                            dr_add["DeviceTag_ANUM"] = Utility.GetOrderStr(dr["DeviceTag"].ToString());
                            dr_add["Page"] = dr["Page"].ToString();
                            dr_add["Page_ANUM"] = Utility.GetOrderStr(dr["Page"].ToString());
                            dr_add["LineNo"] = dr["line_no"].ToString();
                            dr_add["SymbolName"] = dr["name"].ToString();
                            dr_add["SymbolName_ANUM"] = Utility.GetOrderStr(dr["name"].ToString());
                            dr_add["Type"] = "PartNumber";
                            dr_add["OldVal"] = strOldVal;
                            dr_add["NewVal"] = strNewVal;
                            t.Rows.Add(dr_add);
                        }
                    }
                }
                //cp text
                if (cpText)
                {
                    // Connection point check: points are matched by entHandle within the same
                    // symbol handle, and their names are compared.
                    foreach (DataRow drSymbol in dtSymbol_q1.Rows)
                    {
                        dt_q1 = GetTableBySQL("SELECT SymbolCP.name, SymbolCP.entHandle FROM Symbol INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.handle='" + SqlQuote(drSymbol["handle"]) + "'", iConn1);
                        dt_q2 = GetTableBySQL("SELECT SymbolCP.name, SymbolCP.entHandle FROM Symbol INNER JOIN SymbolCP ON Symbol.id = SymbolCP.symbol_id WHERE Symbol.handle='" + SqlQuote(drSymbol["handle"]) + "'", iConn2);
                        // Skips the symbol when either query returned no table.
                        if ((dt_q1 != null) && (dt_q2 != null))
                        {
                            foreach (DataRow dr1 in dt_q1.Rows)
                            {
                                DataRow[] dr11 = dt_q2.Select("entHandle='" + dr1["entHandle"].ToString() + "'");
                                if (dr11.Length == 1)
                                {
                                    // Index 0 is the name column, since the SELECT lists name and
                                    // then entHandle.
                                    if (dr11[0][0].ToString() != dr1["name"].ToString())
                                    {
                                        // Rows from this check and the device family check leave
                                        // the _ANUM columns unset.
                                        DataRow dr_add = t.NewRow();
                                        dr_add["DrawingSet"] = drSymbol["DrawingSet"].ToString();
                                        dr_add["Installation"] = drSymbol["Installation"].ToString();
                                        dr_add["Location"] = drSymbol["Location"].ToString();
                                        dr_add["DeviceTag"] = drSymbol["DeviceTag"].ToString();
                                        dr_add["Page"] = drSymbol["Page"].ToString();
                                        dr_add["LineNo"] = drSymbol["line_no"].ToString();
                                        dr_add["Type"] = "CPText";
                                        dr_add["SymbolName"] = drSymbol["name"].ToString();
                                        dr_add["OldVal"] = dr1["name"].ToString();
                                        dr_add["NewVal"] = dr11[0][0].ToString();
                                        t.Rows.Add(dr_add);
                                    }
                                }
                            }
                        }
                    }
                }
                //device family
                if (devType)
                {
                    // Device family check, done once per symbol found in the first revision.
                    foreach (DataRow dr in dtSymbol_q1.Rows)
                    {
                        string strOldVal, strNewVal;
                        // The first device family of the symbol's device is read in each revision.
                        // A handle missing from the second revision gives no value (null) and no row.
                        strOldVal = GetObjectBySQL("SELECT Device.devicefamily FROM Symbol INNER JOIN Device ON Symbol.device_id = Device.id where Symbol.handle='" + SqlQuote(dr["handle"]) + "'", iConn1).ToString();
                        // Convert.ToString turns the missing value into an empty string, which the
                        // Length test below rejects.
                        strNewVal = Convert.ToString(GetObjectBySQL("SELECT Device.devicefamily FROM Symbol INNER JOIN Device ON Symbol.device_id = Device.id where Symbol.handle='" + SqlQuote(dr["handle"]) + "'", iConn2));
                        // An empty value on either side suppresses the row, as in the part number
                        // check.
                        if ((strOldVal != strNewVal) && (strOldVal.Length > 0) && (strNewVal.Length > 0))
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["DrawingSet"] = dr["DrawingSet"].ToString();
                            dr_add["Installation"] = dr["Installation"].ToString();
                            dr_add["Location"] = dr["Location"].ToString();
                            dr_add["DeviceTag"] = dr["DeviceTag"].ToString();
                            dr_add["Page"] = dr["Page"].ToString();
                            dr_add["LineNo"] = dr["line_no"].ToString();
                            dr_add["SymbolName"] = dr["name"].ToString();
                            dr_add["Type"] = "DeviceFamily";
                            dr_add["OldVal"] = strOldVal;
                            dr_add["NewVal"] = strNewVal;
                            t.Rows.Add(dr_add);
                        }
                    }
                }
                return t;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }
        /// <summary>
        /// Reports symbols added, removed or moved to a different device tag, matched by handle
        /// across revisions.
        /// </summary>
        public DataTable CompareSymbol()
        {
            try
            {
                DataTable t = new DataTable("Symbol_Compare");
                t.Columns.Add("DrawingSet", System.Type.GetType("System.String"));
                t.Columns.Add("DrawingSet_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Page", System.Type.GetType("System.String"));
                t.Columns.Add("Page_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Line Number", System.Type.GetType("System.String"));
                t.Columns.Add("Zone", System.Type.GetType("System.String"));
                t.Columns.Add("Add_Remove", System.Type.GetType("System.String"));
                t.Columns.Add("Symbol1", System.Type.GetType("System.String"));
                t.Columns.Add("Symbol1_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("Symbol2", System.Type.GetType("System.String"));
                t.Columns.Add("Symbol2_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag1", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag1_ANUM", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag2", System.Type.GetType("System.String"));
                t.Columns.Add("DeviceTag2_ANUM", System.Type.GetType("System.String"));
                if ((f_db1 != string.Empty) && (f_db2 != string.Empty))
                {
                    // Every non-cross symbol of the first revision. The RIGHT JOIN keeps symbols
                    // without a device and the LEFT JOIN keeps those without a parent device, so
                    // DeviceTag may be empty, while page and drawing set are still required. A
                    // symbol whose type is NULL also fails the <> test and is left out.
                    DataTable dt_q1 = GetTableBySQL("SELECT DrawingSet.name AS DrawingSet,Page.name AS Page, Symbol.line_no, [Symbol.zone], Symbol.name AS Symbol_name, ParentDevice.name AS DeviceTag, Symbol.handle FROM ((Page INNER JOIN (Device RIGHT JOIN Symbol ON Device.id = Symbol.device_id) ON Page.id = Symbol.page_id) LEFT JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id WHERE Symbol.type<>'cross'", iConn1);
                    foreach (DataRow dr1 in dt_q1.Rows)
                    {
                        // Location columns are filled before the branch, so both outcomes share
                        // them.
                        DataRow dr_add = t.NewRow();
                        dr_add["DrawingSet"] = dr1["DrawingSet"].ToString();
                        dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr1["DrawingSet"].ToString());
                        dr_add["Page"] = dr1["Page"].ToString();
                        dr_add["Page_ANUM"] = Utility.GetOrderStr(dr1["Page"].ToString());
                        dr_add["Line Number"] = dr1["line_no"].ToString();
                        dr_add["Zone"] = dr1["Symbol.zone"].ToString();
                        // The existence test counts any symbol with this handle in the second
                        // revision, whatever its type.
                        if (Convert.ToInt32(GetObjectBySQL("select count(id) from symbol where handle='" + SqlQuote(dr1["handle"]) + "'", iConn2)) == 0)
                        {
                            dr_add["Add_Remove"] = "R";
                            dr_add["Symbol1"] = dr1["Symbol_name"].ToString();
                            dr_add["Symbol1_ANUM"] = Utility.GetOrderStr(dr1["Symbol_name"].ToString());
                            dr_add["DeviceTag1"] = dr1["DeviceTag"].ToString();
                            dr_add["DeviceTag1_ANUM"] = Utility.GetOrderStr(dr1["DeviceTag"].ToString());
                            t.Rows.Add(dr_add);
                        }
                        else
                        {
                            // The handle exists in the second revision, and the outer joins keep
                            // that symbol even without a device, so this lookup finds a row.
                            DataRow dr_q = GetRowBySQL("SELECT ParentDevice.name AS DeviceTag FROM (Device RIGHT JOIN Symbol ON Device.id = Symbol.device_id) LEFT JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id where Symbol.handle='" + SqlQuote(dr1["handle"]) + "'", iConn2);
                            // Only a changed device tag produces a row. That row has no Add_Remove
                            // value, repeats the first revision's symbol name in both Symbol
                            // columns, and puts the old tag in DeviceTag1 and the new one in
                            // DeviceTag2.
                            if (dr_q["DeviceTag"].ToString() != dr1["DeviceTag"].ToString())
                            {
                                dr_add["Symbol1"] = dr1["Symbol_name"].ToString();
                                dr_add["Symbol1_ANUM"] = Utility.GetOrderStr(dr1["Symbol_name"].ToString());
                                dr_add["DeviceTag1"] = dr1["DeviceTag"].ToString();
                                dr_add["DeviceTag1_ANUM"] = Utility.GetOrderStr(dr1["DeviceTag"].ToString());
                                dr_add["Symbol2"] = dr1["Symbol_name"].ToString();
                                dr_add["Symbol2_ANUM"] = Utility.GetOrderStr(dr1["Symbol_name"].ToString());
                                dr_add["DeviceTag2"] = dr_q["DeviceTag"].ToString();
                                dr_add["DeviceTag2_ANUM"] = Utility.GetOrderStr(dr_q["DeviceTag"].ToString());
                                t.Rows.Add(dr_add);
                            }
                        }
                    }
                    // Clears the first list before the variable is pointed at the second
                    // revision's symbols.
                    dt_q1.Reset();
                    dt_q1 = GetTableBySQL("SELECT DrawingSet.name AS DrawingSet,Page.name AS Page, Symbol.line_no, [Symbol.zone], Symbol.name AS Symbol_name, ParentDevice.name AS DeviceTag, Symbol.handle FROM ((Page INNER JOIN (Device RIGHT JOIN Symbol ON Device.id = Symbol.device_id) ON Page.id = Symbol.page_id) LEFT JOIN ParentDevice ON Device.parent_device_id = ParentDevice.id) INNER JOIN DrawingSet ON Page.document_id = DrawingSet.id WHERE Symbol.type<>'cross'", iConn2);
                    foreach (DataRow dr1 in dt_q1.Rows)
                    {
                        // Only symbols whose handle is missing from the first revision are added
                        // here. Changed tags were already reported in the first pass.
                        if (Convert.ToInt32(GetObjectBySQL("select count(id) from symbol where handle='" + SqlQuote(dr1["handle"]) + "'", iConn1)) == 0)
                        {
                            DataRow dr_add = t.NewRow();
                            dr_add["DrawingSet"] = dr1["DrawingSet"].ToString();
                            dr_add["DrawingSet_ANUM"] = Utility.GetOrderStr(dr1["DrawingSet"].ToString());
                            dr_add["Page"] = dr1["Page"].ToString();
                            dr_add["Page_ANUM"] = Utility.GetOrderStr(dr1["Page"].ToString());
                            dr_add["Line Number"] = dr1["line_no"].ToString();
                            dr_add["Zone"] = dr1["Symbol.zone"].ToString();
                            dr_add["Add_Remove"] = "A";
                            dr_add["Symbol2"] = dr1["Symbol_name"].ToString();
                            dr_add["Symbol2_ANUM"] = Utility.GetOrderStr(dr1["Symbol_name"].ToString());
                            dr_add["DeviceTag2"] = dr1["DeviceTag"].ToString();
                            dr_add["DeviceTag2_ANUM"] = Utility.GetOrderStr(dr1["DeviceTag"].ToString());
                            t.Rows.Add(dr_add);
                        }
                    }
                }
                return t;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }
        /// <summary>
        /// Passes the query to Proxy.GetTable on the given handle and returns that table.
        /// </summary>
        private DataTable GetTableBySQL(string SQLStatement, int iConn)
        {
            DataTable dt = new DataTable("MyTable");
            return Proxy.GetTable(iConn, SQLStatement);
        }
        /// <summary>
        /// Returns the first row of the result, or null when there are no rows. Callers either test
        /// for null or pair the call with ??.
        /// </summary>
        private DataRow GetRowBySQL(string SQLStatement, int iConn)
        {
            DataTable dt = new DataTable("MyTable");
            dt = Proxy.GetTable(iConn, SQLStatement);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }
        /// <summary>
        /// Passes the query to Proxy.GetObject. Callers treat a DBNull result as no value.
        /// </summary>
        private object GetObjectBySQL(string SQLStatement, int iConn)
        {
            return Proxy.GetObject(iConn, SQLStatement);
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside quotes in SQL or in a DataTable.Select
        /// filter: O'Neil becomes O''Neil. Null gives an empty string, and DBNull.Value also gives
        /// an empty string through ToString.
        /// </summary>
        private static string SqlQuote(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// A detached row with the connection detail columns, all empty.
        /// </summary>
        private static DataRow EmptyDetailRow()
        {
            // Column names mirror the aliases of the connection detail query, including the
            // literal Symbol.zone. A new row of string columns with no default holds DBNull, so
            // each ToString read returns an empty string.
            DataTable dt = new DataTable("MyTable");
            foreach (string col in new string[] { "DrawingSet", "DeviceTag", "CP", "Page", "line_no", "Symbol.zone" })
            {
                dt.Columns.Add(col, typeof(string));
            }
            return dt.NewRow();
        }
        /// <summary>
        /// Joins all part numbers of the devices under the parent device with this tag at this
        /// location, separated by ';'. For example, P1 and P2 build "P1;P2;", and the Substring
        /// drops the final ';' to leave "P1;P2". No rows gives an empty string.
        /// </summary>
        private string GetPartNumberByDeviceID(string DeviceTag, string loc, int iConn)
        {
            string ret_val = string.Empty;
            DataTable dt_q = new DataTable("MyTable");
            // The same tag at another location counts as a different device, so both the tag and
            // the location name are required in the filter.
            dt_q = Proxy.GetTable(iConn, "SELECT Device_Partnumber.partnumber FROM Location INNER JOIN (ParentDevice INNER JOIN (Device INNER JOIN Device_Partnumber ON Device.id = Device_Partnumber.device_id) ON ParentDevice.id = Device.parent_device_id) ON Location.id = ParentDevice.location_id where ParentDevice.name='" + SqlQuote(DeviceTag) + "' and Location.name='" + SqlQuote(loc) + "'");
            if (dt_q.Rows.Count > 0)
            {
                foreach (DataRow dr in dt_q.Rows)
                {
                    ret_val = ret_val + dr["partnumber"].ToString() + ";";
                }
                // Safe to cut one character here because the loop has run at least once, so
                // ret_val ends with ';'.
                ret_val = ret_val.Substring(0, ret_val.Length - 1);
                return ret_val;
            }
            return ret_val;
        }
    }
}
