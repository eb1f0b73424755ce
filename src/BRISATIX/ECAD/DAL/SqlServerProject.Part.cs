/*
 * Saves part-number master records and per-part usage rows for the current project by calling SQL
 * Server stored procedures, one DataRow per call. In both methods an action code chooses the
 * procedure: 1 adds, 0 updates and -1 deletes. The row's columns are copied into parameters on the
 * shared command, and the connection is reopened for m_projectId when it is closed. When a
 * SqlException makes CheckConn return true, the pass reopens the connection and runs again. Any
 * SqlException is caught and never rethrown. The usage-row method also hands back the id reported
 * by its add procedure.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// Adds, updates or deletes one part-number record for the current project, depending on
        /// actionId. Pass 1 to add, 0 to update or -1 to delete; any other value runs no command.
        /// With checkForAdd set, an add is skipped when the part number already exists. The row
        /// must carry every column read below. Balloon_No is the only optional column. A missing
        /// column makes the DataRow indexer throw ArgumentException, which is not caught here.
        /// </summary>
        public void SavePartNo2(DataRow partnoRow, int actionId, bool checkForAdd)
        {
            // Logs the call and its action code before any database work, so even calls that fail
            // or are skipped leave a trace.
            ErrorLog.OutDB("SavePartNo", "actionId=" + actionId, true);
            // reTry is set only by the catch block. It makes the do-while run the whole switch
            // again after a connection error that CheckConn accepts.
            bool reTry = false;
            do
            {
                try
                {
                    // The connection is reopened on a retry pass as well as when it is closed.
                    // After a connection failure its state may not read as Closed, so state alone
                    // would not trigger the reopen.
                    if (reTry || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    // All branches reuse the same cmd object. Each branch sets CommandText, clears
                    // the parameters and sets CommandType before executing, so nothing from an
                    // earlier call leaks into this one.
                    switch (actionId)
                    {
                        #region Add

                        // The add path is the only one wrapped in ErrorLog.Start/End timing calls.
                        case 1:
                            ErrorLog.Start("SavePartNo");

                            // Duplicate check for adds. The part number is embedded as a SQL
                            // literal, with each single quote doubled so the literal stays well
                            // formed; for example O'Neil becomes O''Neil. A non-null row means the
                            // part already exists in this project. The method then returns at once
                            // without inserting or retrying.
                            if (checkForAdd && GetRowBySQL("select part_number from Partnumber where project_id = " + m_projectId.ToString() + " and part_number='" + partnoRow["part_number"].ToString().Replace("'", "''") + "'") != null)
                                return;

                            // AddPartNo takes one parameter per part column, plus the project id
                            // added at the end. The parameter names below must match the
                            // procedure's declared names.
                            cmd.CommandText = "AddPartNo";
                            // Clearing is needed because cmd is shared: parameters from the
                            // previous call would otherwise stay and clash with the ones added
                            // here.
                            cmd.Parameters.Clear();
                            // Each value is passed as the raw column object, so DBNull in the row
                            // reaches the procedure as SQL NULL. The parameter type is inferred
                            // from the value's runtime type.
                            cmd.Parameters.Add(new SqlParameter("@part_number", partnoRow["part_number"]));
                            cmd.Parameters.Add(new SqlParameter("@equipment_number", partnoRow["Equipment_Number"]));
                            cmd.Parameters.Add(new SqlParameter("@isequipment", partnoRow["IsEquipment"]));
                            cmd.Parameters.Add(new SqlParameter("@Quantity_Per_Unit", partnoRow["Quantity_Per_Unit"]));
                            cmd.Parameters.Add(new SqlParameter("@Category", partnoRow["Category"]));
                            cmd.Parameters.Add(new SqlParameter("@Manufacturer", partnoRow["Manufacturer"]));
                            cmd.Parameters.Add(new SqlParameter("@URL", partnoRow["URL"]));
                            cmd.Parameters.Add(new SqlParameter("@Catalog_Number", partnoRow["Catalog_Number"]));
                            cmd.Parameters.Add(new SqlParameter("@Supplier", partnoRow["Supplier"]));
                            cmd.Parameters.Add(new SqlParameter("@Part_Type", partnoRow["Part_Type"]));
                            cmd.Parameters.Add(new SqlParameter("@Use_Unit", partnoRow["Use_Unit"]));
                            cmd.Parameters.Add(new SqlParameter("@Order_Unit", partnoRow["Order_Unit"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description1", partnoRow["Detailed_Description1"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description2", partnoRow["Detailed_Description2"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description3", partnoRow["Detailed_Description3"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description4", partnoRow["Detailed_Description4"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description5", partnoRow["Detailed_Description5"]));
                            cmd.Parameters.Add(new SqlParameter("@X", partnoRow["X"]));
                            cmd.Parameters.Add(new SqlParameter("@Y", partnoRow["Y"]));
                            cmd.Parameters.Add(new SqlParameter("@Z", partnoRow["Z"]));
                            cmd.Parameters.Add(new SqlParameter("@Weight", partnoRow["Weight"]));
                            cmd.Parameters.Add(new SqlParameter("@Power_Consumption", partnoRow["Power_Consumption"]));
                            cmd.Parameters.Add(new SqlParameter("@Diameter", partnoRow["Diameter"]));
                            cmd.Parameters.Add(new SqlParameter("@Location", partnoRow["Location"]));
                            cmd.Parameters.Add(new SqlParameter("@Selling_Price", partnoRow["Selling_Price"]));
                            cmd.Parameters.Add(new SqlParameter("@Buying_Price", partnoRow["Buying_Price"]));
                            cmd.Parameters.Add(new SqlParameter("@Discount", partnoRow["Discount"]));
                            cmd.Parameters.Add(new SqlParameter("@Assembly_Time", partnoRow["Assembly_Time"]));
                            cmd.Parameters.Add(new SqlParameter("@Wiring_Time", partnoRow["Wiring_Time"]));
                            // The row column is read as lowercase hour_cost while the parameter is
                            // @Hour_Cost. The row must expose a column that resolves under that
                            // name.
                            cmd.Parameters.Add(new SqlParameter("@Hour_Cost", partnoRow["hour_cost"]));
                            cmd.Parameters.Add(new SqlParameter("@Additional_Part", partnoRow["Additional_Part"]));
                            cmd.Parameters.Add(new SqlParameter("@Date_Created", partnoRow["Date_Created"]));
                            cmd.Parameters.Add(new SqlParameter("@Date_Modified", partnoRow["Date_Modified"]));
                            cmd.Parameters.Add(new SqlParameter("@Device_Family", partnoRow["Device_Family"]));
                            cmd.Parameters.Add(new SqlParameter("@Attribute_Text", partnoRow["Attribute_Text"]));
                            cmd.Parameters.Add(new SqlParameter("@Single_Wire_Connection", partnoRow["Single_Wire_Connection"]));
                            cmd.Parameters.Add(new SqlParameter("@Schematic_Symbol", partnoRow["Schematic_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Layout_Symbol", partnoRow["Layout_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Hydraulic_Symbol", partnoRow["Hydraulic_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Pneumatic_Symbol", partnoRow["Pneumatic_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Wire_Diagram_Symbol", partnoRow["Wire_Diagram_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Single_Line_Symbol", partnoRow["Single_Line_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Graphical_Plan_Symbol", partnoRow["Graphical_Plan_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Percent_Spare", partnoRow["Percent_Spare"]));
                            cmd.Parameters.Add(new SqlParameter("@Macro_List", partnoRow["Macro_List"]));
                            cmd.Parameters.Add(new SqlParameter("@Symbol_3D_Layout", partnoRow["Symbol_3D_Layout"]));
                            cmd.Parameters.Add(new SqlParameter("@Discipline", partnoRow["Discipline"]));
                            cmd.Parameters.Add(new SqlParameter("@Label_Prefix", partnoRow["Label_Prefix"]));
                            // Balloon_No is optional in the source table. When the column is
                            // absent, DBNull.Value is sent, so the procedure receives NULL instead
                            // of the indexer throwing.
                            cmd.Parameters.Add(new SqlParameter("@Balloon_No", partnoRow.Table.Columns.Contains("Balloon_No") ? partnoRow["Balloon_No"] : DBNull.Value));

                            // The forty-five userN columns and the five memoN columns that follow
                            // must all be present in the row. Each is copied unchanged into the
                            // parameter of the same name.
                            cmd.Parameters.Add(new SqlParameter("@user1", partnoRow["user1"]));
                            cmd.Parameters.Add(new SqlParameter("@user2", partnoRow["user2"]));
                            cmd.Parameters.Add(new SqlParameter("@user3", partnoRow["user3"]));
                            cmd.Parameters.Add(new SqlParameter("@user4", partnoRow["user4"]));
                            cmd.Parameters.Add(new SqlParameter("@user5", partnoRow["user5"]));
                            cmd.Parameters.Add(new SqlParameter("@user6", partnoRow["user6"]));
                            cmd.Parameters.Add(new SqlParameter("@user7", partnoRow["user7"]));
                            cmd.Parameters.Add(new SqlParameter("@user8", partnoRow["user8"]));
                            cmd.Parameters.Add(new SqlParameter("@user9", partnoRow["user9"]));
                            cmd.Parameters.Add(new SqlParameter("@user10", partnoRow["user10"]));
                            cmd.Parameters.Add(new SqlParameter("@user11", partnoRow["user11"]));
                            cmd.Parameters.Add(new SqlParameter("@user12", partnoRow["user12"]));
                            cmd.Parameters.Add(new SqlParameter("@user13", partnoRow["user13"]));
                            cmd.Parameters.Add(new SqlParameter("@user14", partnoRow["user14"]));
                            cmd.Parameters.Add(new SqlParameter("@user15", partnoRow["user15"]));
                            cmd.Parameters.Add(new SqlParameter("@user16", partnoRow["user16"]));
                            cmd.Parameters.Add(new SqlParameter("@user17", partnoRow["user17"]));
                            cmd.Parameters.Add(new SqlParameter("@user18", partnoRow["user18"]));
                            cmd.Parameters.Add(new SqlParameter("@user19", partnoRow["user19"]));
                            cmd.Parameters.Add(new SqlParameter("@user20", partnoRow["user20"]));
                            cmd.Parameters.Add(new SqlParameter("@user21", partnoRow["user21"]));
                            cmd.Parameters.Add(new SqlParameter("@user22", partnoRow["user22"]));
                            cmd.Parameters.Add(new SqlParameter("@user23", partnoRow["user23"]));
                            cmd.Parameters.Add(new SqlParameter("@user24", partnoRow["user24"]));
                            cmd.Parameters.Add(new SqlParameter("@user25", partnoRow["user25"]));
                            cmd.Parameters.Add(new SqlParameter("@user26", partnoRow["user26"]));
                            cmd.Parameters.Add(new SqlParameter("@user27", partnoRow["user27"]));
                            cmd.Parameters.Add(new SqlParameter("@user28", partnoRow["user28"]));
                            cmd.Parameters.Add(new SqlParameter("@user29", partnoRow["user29"]));
                            cmd.Parameters.Add(new SqlParameter("@user30", partnoRow["user30"]));
                            cmd.Parameters.Add(new SqlParameter("@user31", partnoRow["user31"]));
                            cmd.Parameters.Add(new SqlParameter("@user32", partnoRow["user32"]));
                            cmd.Parameters.Add(new SqlParameter("@user33", partnoRow["user33"]));
                            cmd.Parameters.Add(new SqlParameter("@user34", partnoRow["user34"]));
                            cmd.Parameters.Add(new SqlParameter("@user35", partnoRow["user35"]));
                            cmd.Parameters.Add(new SqlParameter("@user36", partnoRow["user36"]));
                            cmd.Parameters.Add(new SqlParameter("@user37", partnoRow["user37"]));
                            cmd.Parameters.Add(new SqlParameter("@user38", partnoRow["user38"]));
                            cmd.Parameters.Add(new SqlParameter("@user39", partnoRow["user39"]));
                            cmd.Parameters.Add(new SqlParameter("@user40", partnoRow["user40"]));
                            cmd.Parameters.Add(new SqlParameter("@user41", partnoRow["user41"]));
                            cmd.Parameters.Add(new SqlParameter("@user42", partnoRow["user42"]));
                            cmd.Parameters.Add(new SqlParameter("@user43", partnoRow["user43"]));
                            cmd.Parameters.Add(new SqlParameter("@user44", partnoRow["user44"]));
                            cmd.Parameters.Add(new SqlParameter("@user45", partnoRow["user45"]));
                            cmd.Parameters.Add(new SqlParameter("@memo1", partnoRow["memo1"]));
                            cmd.Parameters.Add(new SqlParameter("@memo2", partnoRow["memo2"]));
                            cmd.Parameters.Add(new SqlParameter("@memo3", partnoRow["memo3"]));
                            cmd.Parameters.Add(new SqlParameter("@memo4", partnoRow["memo4"]));
                            cmd.Parameters.Add(new SqlParameter("@memo5", partnoRow["memo5"]));
                            // The project id comes from the instance, not from the row, so a row
                            // is always saved into the project this object was opened for.
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // CommandType is set after the parameters and before ExecuteNonQuery.
                            // Each branch sets it again because the shared command may have been
                            // left as a text query, for example by the lookup used in the
                            // duplicate check.
                            cmd.CommandType = CommandType.StoredProcedure;
                            // The affected-row count is not read, so an add that inserts nothing
                            // is not reported to the caller.
                            cmd.ExecuteNonQuery();

                            // Reached only when the insert completed. An early return from the
                            // duplicate check or an exception skips this call.
                            ErrorLog.End("SavePartNo");
                            break;

                        #endregion

                        #region Update

                        // The update sends the same column set as the add. The part number and
                        // project id identify the record inside UpdatePartNo, so neither can be
                        // changed through this call.
                        case 0:
                            cmd.CommandText = "UpdatePartNo";
                            cmd.Parameters.Clear();
                            // The part number is read from the lowercase part_number column, the
                            // same one the add path and the duplicate check use.
                            cmd.Parameters.Add(new SqlParameter("@Part_Number", partnoRow["part_number"]));
                            cmd.Parameters.Add(new SqlParameter("@equipment_number", partnoRow["Equipment_Number"]));
                            cmd.Parameters.Add(new SqlParameter("@isequipment", partnoRow["IsEquipment"]));
                            cmd.Parameters.Add(new SqlParameter("@Quantity_Per_Unit", partnoRow["Quantity_Per_Unit"]));
                            cmd.Parameters.Add(new SqlParameter("@Category", partnoRow["Category"]));
                            cmd.Parameters.Add(new SqlParameter("@Manufacturer", partnoRow["Manufacturer"]));
                            cmd.Parameters.Add(new SqlParameter("@URL", partnoRow["URL"]));
                            cmd.Parameters.Add(new SqlParameter("@Catalog_Number", partnoRow["Catalog_Number"]));
                            cmd.Parameters.Add(new SqlParameter("@Supplier", partnoRow["Supplier"]));
                            cmd.Parameters.Add(new SqlParameter("@Part_Type", partnoRow["Part_Type"]));
                            cmd.Parameters.Add(new SqlParameter("@Use_Unit", partnoRow["Use_Unit"]));
                            cmd.Parameters.Add(new SqlParameter("@Order_Unit", partnoRow["Order_Unit"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description1", partnoRow["Detailed_Description1"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description2", partnoRow["Detailed_Description2"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description3", partnoRow["Detailed_Description3"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description4", partnoRow["Detailed_Description4"]));
                            cmd.Parameters.Add(new SqlParameter("@Detailed_Description5", partnoRow["Detailed_Description5"]));
                            cmd.Parameters.Add(new SqlParameter("@X", partnoRow["X"]));
                            cmd.Parameters.Add(new SqlParameter("@Y", partnoRow["Y"]));
                            cmd.Parameters.Add(new SqlParameter("@Z", partnoRow["Z"]));
                            cmd.Parameters.Add(new SqlParameter("@Weight", partnoRow["Weight"]));
                            cmd.Parameters.Add(new SqlParameter("@Power_Consumption", partnoRow["Power_Consumption"]));
                            cmd.Parameters.Add(new SqlParameter("@Diameter", partnoRow["Diameter"]));
                            cmd.Parameters.Add(new SqlParameter("@Location", partnoRow["Location"]));
                            cmd.Parameters.Add(new SqlParameter("@Selling_Price", partnoRow["Selling_Price"]));
                            cmd.Parameters.Add(new SqlParameter("@Buying_Price", partnoRow["Buying_Price"]));
                            cmd.Parameters.Add(new SqlParameter("@Discount", partnoRow["Discount"]));
                            cmd.Parameters.Add(new SqlParameter("@Assembly_Time", partnoRow["Assembly_Time"]));
                            cmd.Parameters.Add(new SqlParameter("@Wiring_Time", partnoRow["Wiring_Time"]));
                            cmd.Parameters.Add(new SqlParameter("@Hour_Cost", partnoRow["hour_cost"]));
                            cmd.Parameters.Add(new SqlParameter("@Additional_Part", partnoRow["Additional_Part"]));
                            cmd.Parameters.Add(new SqlParameter("@Date_Created", partnoRow["Date_Created"]));
                            cmd.Parameters.Add(new SqlParameter("@Date_Modified", partnoRow["Date_Modified"]));
                            cmd.Parameters.Add(new SqlParameter("@Device_Family", partnoRow["Device_Family"]));
                            cmd.Parameters.Add(new SqlParameter("@Attribute_Text", partnoRow["Attribute_Text"]));
                            cmd.Parameters.Add(new SqlParameter("@Single_Wire_Connection", partnoRow["Single_Wire_Connection"]));
                            cmd.Parameters.Add(new SqlParameter("@Schematic_Symbol", partnoRow["Schematic_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Layout_Symbol", partnoRow["Layout_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Hydraulic_Symbol", partnoRow["Hydraulic_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Pneumatic_Symbol", partnoRow["Pneumatic_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Wire_Diagram_Symbol", partnoRow["Wire_Diagram_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Single_Line_Symbol", partnoRow["Single_Line_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Graphical_Plan_Symbol", partnoRow["Graphical_Plan_Symbol"]));
                            cmd.Parameters.Add(new SqlParameter("@Percent_Spare", partnoRow["Percent_Spare"]));
                            cmd.Parameters.Add(new SqlParameter("@Macro_List", partnoRow["Macro_List"]));
                            cmd.Parameters.Add(new SqlParameter("@Symbol_3D_Layout", partnoRow["Symbol_3D_Layout"]));
                            cmd.Parameters.Add(new SqlParameter("@Discipline", partnoRow["Discipline"]));
                            cmd.Parameters.Add(new SqlParameter("@Label_Prefix", partnoRow["Label_Prefix"]));
                            // Same optional handling as on the add path: tables without Balloon_No
                            // send NULL.
                            cmd.Parameters.Add(new SqlParameter("@Balloon_No", partnoRow.Table.Columns.Contains("Balloon_No") ? partnoRow["Balloon_No"] : DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("@user1", partnoRow["user1"]));
                            cmd.Parameters.Add(new SqlParameter("@user2", partnoRow["user2"]));
                            cmd.Parameters.Add(new SqlParameter("@user3", partnoRow["user3"]));
                            cmd.Parameters.Add(new SqlParameter("@user4", partnoRow["user4"]));
                            cmd.Parameters.Add(new SqlParameter("@user5", partnoRow["user5"]));
                            cmd.Parameters.Add(new SqlParameter("@user6", partnoRow["user6"]));
                            cmd.Parameters.Add(new SqlParameter("@user7", partnoRow["user7"]));
                            cmd.Parameters.Add(new SqlParameter("@user8", partnoRow["user8"]));
                            cmd.Parameters.Add(new SqlParameter("@user9", partnoRow["user9"]));
                            cmd.Parameters.Add(new SqlParameter("@user10", partnoRow["user10"]));
                            cmd.Parameters.Add(new SqlParameter("@user11", partnoRow["user11"]));
                            cmd.Parameters.Add(new SqlParameter("@user12", partnoRow["user12"]));
                            cmd.Parameters.Add(new SqlParameter("@user13", partnoRow["user13"]));
                            cmd.Parameters.Add(new SqlParameter("@user14", partnoRow["user14"]));
                            cmd.Parameters.Add(new SqlParameter("@user15", partnoRow["user15"]));
                            cmd.Parameters.Add(new SqlParameter("@user16", partnoRow["user16"]));
                            cmd.Parameters.Add(new SqlParameter("@user17", partnoRow["user17"]));
                            cmd.Parameters.Add(new SqlParameter("@user18", partnoRow["user18"]));
                            cmd.Parameters.Add(new SqlParameter("@user19", partnoRow["user19"]));
                            cmd.Parameters.Add(new SqlParameter("@user20", partnoRow["user20"]));
                            cmd.Parameters.Add(new SqlParameter("@user21", partnoRow["user21"]));
                            cmd.Parameters.Add(new SqlParameter("@user22", partnoRow["user22"]));
                            cmd.Parameters.Add(new SqlParameter("@user23", partnoRow["user23"]));
                            cmd.Parameters.Add(new SqlParameter("@user24", partnoRow["user24"]));
                            cmd.Parameters.Add(new SqlParameter("@user25", partnoRow["user25"]));
                            cmd.Parameters.Add(new SqlParameter("@user26", partnoRow["user26"]));
                            cmd.Parameters.Add(new SqlParameter("@user27", partnoRow["user27"]));
                            cmd.Parameters.Add(new SqlParameter("@user28", partnoRow["user28"]));
                            cmd.Parameters.Add(new SqlParameter("@user29", partnoRow["user29"]));
                            cmd.Parameters.Add(new SqlParameter("@user30", partnoRow["user30"]));
                            cmd.Parameters.Add(new SqlParameter("@user31", partnoRow["user31"]));
                            cmd.Parameters.Add(new SqlParameter("@user32", partnoRow["user32"]));
                            cmd.Parameters.Add(new SqlParameter("@user33", partnoRow["user33"]));
                            cmd.Parameters.Add(new SqlParameter("@user34", partnoRow["user34"]));
                            cmd.Parameters.Add(new SqlParameter("@user35", partnoRow["user35"]));
                            cmd.Parameters.Add(new SqlParameter("@user36", partnoRow["user36"]));
                            cmd.Parameters.Add(new SqlParameter("@user37", partnoRow["user37"]));
                            cmd.Parameters.Add(new SqlParameter("@user38", partnoRow["user38"]));
                            cmd.Parameters.Add(new SqlParameter("@user39", partnoRow["user39"]));
                            cmd.Parameters.Add(new SqlParameter("@user40", partnoRow["user40"]));
                            cmd.Parameters.Add(new SqlParameter("@user41", partnoRow["user41"]));
                            cmd.Parameters.Add(new SqlParameter("@user42", partnoRow["user42"]));
                            cmd.Parameters.Add(new SqlParameter("@user43", partnoRow["user43"]));
                            cmd.Parameters.Add(new SqlParameter("@user44", partnoRow["user44"]));
                            cmd.Parameters.Add(new SqlParameter("@user45", partnoRow["user45"]));
                            cmd.Parameters.Add(new SqlParameter("@memo1", partnoRow["memo1"]));
                            cmd.Parameters.Add(new SqlParameter("@memo2", partnoRow["memo2"]));
                            cmd.Parameters.Add(new SqlParameter("@memo3", partnoRow["memo3"]));
                            cmd.Parameters.Add(new SqlParameter("@memo4", partnoRow["memo4"]));
                            cmd.Parameters.Add(new SqlParameter("@memo5", partnoRow["memo5"]));
                            // The project id scopes the update to this project's record for the
                            // part number.
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            cmd.CommandType = CommandType.StoredProcedure;
                            // No timing log surrounds the update, unlike the add.
                            cmd.ExecuteNonQuery();

                            break;

                        #endregion

                        #region Delete

                        // Delete passes the part number and the project. The part number's name has
                        // no @ prefix, unlike the other parameters in this file.
                        case -1:
                            // The delete needs only the part number and project id, so the many
                            // other columns of the row are not read and need not exist.
                            cmd.CommandText = "DeletePartNo";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("partNo", partnoRow["part_number"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();

                            break;

                        #endregion
                    }

                    // Clearing reTry after a finished switch ends the loop. This covers a success
                    // on a retry pass and an actionId that matched no case.
                    reTry = false;
                }
                catch (SqlException e)
                {
                    // Only SqlException is handled. When CheckConn accepts the error, the loop
                    // reopens the connection and runs the chosen action from the start. Otherwise
                    // the exception is swallowed and the caller sees no error.
                    if (CheckConn(e))
                        reTry = true;
                }
            } while (reTry);
        }

        /// <summary>
        /// Adds, updates or deletes one usage row of a part number, keyed by the id column. It uses
        /// the same action codes as SavePartNo2 (1 add, 0 update, -1 delete). It returns the new id
        /// after an add. After an update, a delete, an unknown action or a swallowed SqlException
        /// it returns 0.
        /// </summary>
        public int SavePartNumberData(DataRow partnodataRow, int actionId)
        {
            ErrorLog.OutDB("SavePartNumberData", "actionId=" + actionId, true);
            // newid stays 0 unless the add procedure returns a value. Callers that get 0 back did
            // not receive a new id.
            int newid = 0;
            bool reTry = false;
            do
            {
                try
                {
                    // The reconnect rule is the same as in SavePartNo2: reopen when a retry is
                    // pending or the connection is closed.
                    if (reTry || _Conn.State == ConnectionState.Closed)
                        OpenConnection(m_projectId);

                    // The part number comes from a column named partNumber here, not part_number
                    // as in the part master row. Each row shape needs its own column names.
                    switch (actionId)
                    {
                        #region Add

                        case 1:
                            // para is kept in a variable because its Value must be read back after
                            // execution to get the id assigned by the procedure.
                            SqlParameter para;

                            cmd.CommandText = "AddPartNumberData";
                            cmd.Parameters.Clear();
                            // Installation and location ids are read from installation_id and
                            // location_id and passed as @installationid and @locationid. The
                            // column and parameter names differ only by underscores.
                            cmd.Parameters.Add(new SqlParameter("@partNo", partnodataRow["partNumber"]));
                            cmd.Parameters.Add(new SqlParameter("@Percent_Spare", partnodataRow["Percent_Spare"]));
                            cmd.Parameters.Add(new SqlParameter("@Added_Spare", partnodataRow["Added_Spare"]));
                            cmd.Parameters.Add(new SqlParameter("@balloon", partnodataRow["balloon"]));
                            cmd.Parameters.Add(new SqlParameter("@installationid", partnodataRow["installation_id"]));
                            cmd.Parameters.Add(new SqlParameter("@locationid", partnodataRow["location_id"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The output parameter is typed as int so the procedure's value can be
                            // cast straight to int below.
                            para = new SqlParameter("@newid", SqlDbType.Int);
                            cmd.Parameters.Add(para);
                            // Setting the direction after adding the parameter to the collection
                            // still takes effect, because the collection holds the same object.
                            para.Direction = ParameterDirection.Output;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The cast requires the procedure to assign @newid. A DBNull value
                            // would make the unboxing cast throw InvalidCastException, which the
                            // SqlException handler does not catch. For example, a returned 57 is
                            // handed back to the caller as 57.
                            newid = (int)para.Value;
                            break;

                        #endregion

                        #region Update

                        // The update sends the same fields as the add, plus the row's id as
                        // @partnodataid, so the procedure can target that one row.
                        case 0:
                            cmd.CommandText = "UpdatePartNumberData";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SqlParameter("@partNo", partnodataRow["partNumber"]));
                            cmd.Parameters.Add(new SqlParameter("@Percent_Spare", partnodataRow["Percent_Spare"]));
                            cmd.Parameters.Add(new SqlParameter("@Added_Spare", partnodataRow["Added_Spare"]));
                            cmd.Parameters.Add(new SqlParameter("@balloon", partnodataRow["balloon"]));
                            cmd.Parameters.Add(new SqlParameter("@installationid", partnodataRow["installation_id"]));
                            cmd.Parameters.Add(new SqlParameter("@locationid", partnodataRow["location_id"]));
                            cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                            // The id column must be present and must hold the key of an existing
                            // row. Rows that were never added, and so have no id yet, cannot be
                            // updated this way.
                            cmd.Parameters.Add(new SqlParameter("@partnodataid", partnodataRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();

                            break;

                        #endregion

                        #region Delete

                        // Delete sends only the row id. The project id is not passed, so the id
                        // alone decides which row is removed.
                        case -1:
                            cmd.CommandText = "DeletePartNumberData";
                            cmd.Parameters.Clear();
                            // id must be the key returned earlier by the add path or loaded from
                            // the database.
                            cmd.Parameters.Add(new SqlParameter("@partnodataid", partnodataRow["id"]));
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;

                        #endregion
                    }

                    // Clearing reTry before returning keeps the result well defined if this exit
                    // is ever moved outside the try.
                    reTry = false;
                    // Returning from inside the try ends the loop on the first successful pass.
                    // The new id is returned for adds and 0 for every other action.
                    return newid;
                }
                catch (SqlException e)
                {
                    // On a connection error accepted by CheckConn, the pass runs again. For an
                    // add, this means AddPartNumberData is called again with the same values.
                    if (CheckConn(e))
                        reTry = true;
                }
            } while (reTry);

            // Reached only after a caught SqlException ended the loop. newid is still 0 then,
            // because the assignment after ExecuteNonQuery never ran.
            return newid;
        }
    }
}
