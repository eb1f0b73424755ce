/*
 * Writes project-structure rows (projects, drawing sets, fields, installations, locations, logical
 * lines, pages and devices) to SQL Server, one stored procedure call per row. Each Save method
 * takes a DataRow and an action code. It picks the Add, Update or Delete procedure, fills the
 * shared cmd with parameters from the row and, for Add, reads the new key back from the @newid
 * output parameter. Every method runs inside the same retry loop: it reopens the connection with
 * OpenConnection(m_projectId) when the connection is closed or a retry is pending, and CheckConn
 * decides whether a failed attempt is repeated. Installation, location and page saves also clear
 * the matching ElectricalDb cache after each attempt, and page updates can be skipped when the
 * values match the last update sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BaseUtility;
using Bentley.Electrical.Data;
using System.Data.Common;
using Bentley.General;
using System.Data.SqlClient;

namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject :ProjectDb, IDBProject
    {

        #region 接口方法
        /// <summary>
        /// Runs AddProject, UpdateProject or DeleteProject for one project row. It returns the new
        /// project id for Add, and 0 for Update, Delete or an unknown actionId. The call sits in a
        /// do-while loop, so after a retryable SqlException the whole call is replayed on a
        /// reopened connection with freshly built parameters.
        /// </summary>
        public int SaveProject(System.Data.DataRow projectRow, int actionId)
        {
            // The log entry is written before the connection is checked, so it appears even when
            // opening the connection fails.
            ErrorLog.OutDB("SaveProject", "actionId=" + actionId, true);

            // Stays 0 unless an Add completes; both return paths hand this value back.
            int result = 0;
            // Set to true only in the catch block when CheckConn approves a retry. It forces
            // OpenConnection on the next pass whatever _Conn reports, and it is the loop's
            // continue condition.
            bool isNewConn = false;
            do
            {
                try
                {
                    // On the first pass an open shared connection is reused; a closed one is
                    // reopened for the current m_projectId.
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // actionId is compared with the integer values of
                    // SQLServerDB.OperatorDB.Action.
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            cmd.CommandText = "AddProject";
                            // cmd is a shared command, so its parameter collection still holds the
                            // previous call's parameters until it is cleared here.
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", projectRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@templatename", projectRow["templatename"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@username", projectRow["username"]));
                            // The cast requires datecreate to hold a DateTime. A DBNull there
                            // throws InvalidCastException, which the SqlException handler does not
                            // catch, so it leaves the method.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@datecreate", (DateTime)projectRow["datecreate"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@version", projectRow["version"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@prjpath", projectRow["prjpath"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@guid", projectRow["guid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@islock", projectRow["isLock"]));
                            // After ExecuteNonQuery this output parameter holds the id the
                            // procedure assigned. The (int) cast further down needs the procedure
                            // to set it to a non-null integer.
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            // A SqlException raised here goes to the catch with result still 0.
                            cmd.ExecuteNonQuery();
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            cmd.CommandText = "UpdateProject";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", projectRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@templatename", projectRow["templatename"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@username", projectRow["username"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@datecreate", (DateTime)projectRow["datecreate"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@version", projectRow["version"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@prjpath", projectRow["prjpath"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@guid", projectRow["guid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@islock", projectRow["isLock"]));
                            // UpdateProject identifies the project by the row's own id column,
                            // while the child entities below pass m_projectId as @projectid.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", projectRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeleteProject";
                            cmd.Parameters.Clear();
                            // Delete needs only the project id; no other columns are read from the
                            // row.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", projectRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        // Any other actionId sends nothing to the database and returns 0.
                        default:
                            break;
                    }
                    // Reaching this point means the call succeeded. The flag is cleared and the
                    // return below ends the loop.
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // CheckConn rethrows every error that is not a lost connection or a deadlock.
                    // When it declines a retry (a deadlock the user aborts), the flag is cleared,
                    // even after an earlier retry, and the loop ends on the while test. In that
                    // case the caller gets result as it stood, 0 for a failed Add.
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                // Only the successful path reaches this return; a failure leaves the try through
                // the catch and its continue.
                return result;
            } while (isNewConn);
            return result;
        }
        public int SaveDrawingSet(System.Data.DataRow fileRow, int actionId)
        {
            ErrorLog.OutDB("SaveDrawingSet", "actionId=" + actionId, true);

            int result = 0;
            bool isNewConn = false;

            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            cmd.CommandText = "AddDrawingSet";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", fileRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@serialno", fileRow["serialno"]));
                            // The row does not need a project column, because @projectid is taken
                            // from the instance's current project.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            cmd.CommandText = "UpdateDrawingSet";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", fileRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@serialno", fileRow["serialno"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            // @fileid carries the drawing set's own id and selects the row
                            // UpdateDrawingSet changes.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@fileid", fileRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeleteDrawingSet";
                            cmd.Parameters.Clear();
                            // Delete passes the row id under @documentid, not @fileid as Update
                            // does; each name has to match its own procedure's parameter.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@documentid", fileRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        default:
                            break;
                    }
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // The flag is reset on every failure and set again only when CheckConn
                    // approves another attempt, so consecutive failures are judged one at a time.
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                return result;
            } while (isNewConn);
            // Reached only after a declined retry. result is still 0 here, because it is assigned
            // only after a successful Add.
            return result;
        }
        /// <summary>
        /// Saves one field rectangle row: its corners x1,y1 and x2,y2, its parent field, page,
        /// installation and location references and its two drawing handles, together with the
        /// instance's saveflag and m_projectId. Add returns the new field id; Update and Delete
        /// return 0.
        /// </summary>
        public int SaveField(System.Data.DataRow fieldRow, int actionId)
        {
            ErrorLog.OutDB("SaveField", "actionId=" + actionId, true);

            int result = 0;
            bool isNewConn = false;
            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            cmd.CommandText = "AddField";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", fieldRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x1", fieldRow["x1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y1", fieldRow["y1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x2", fieldRow["x2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y2", fieldRow["y2"]));
                            // The row column parentfieldid is sent as @parentid, the same way in
                            // Add and Update.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parentid", fieldRow["parentfieldid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", fieldRow["pageid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@installationid", fieldRow["installationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locationid", fieldRow["locationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@handle", fieldRow["handle"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@texthandle", fieldRow["texthandle"]));
                            // saveflag comes from instance state rather than the row, so rows
                            // saved one after another carry the same flag unless it is changed
                            // between calls.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The new field id is returned to the caller; the catch never reaches
                            // this assignment.
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            cmd.CommandText = "UpdateField";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", fieldRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x1", fieldRow["x1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y1", fieldRow["y1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x2", fieldRow["x2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y2", fieldRow["y2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parentid", fieldRow["parentfieldid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", fieldRow["pageid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@installationid", fieldRow["installationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locationid", fieldRow["locationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@handle", fieldRow["handle"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@texthandle", fieldRow["texthandle"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            // @fieldid comes last and selects the field row the update applies to;
                            // all other listed columns are rewritten from the row.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@fieldid", fieldRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeleteField";
                            cmd.Parameters.Clear();
                            // Delete reads only the row's id column.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@fieldid", fieldRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        default:
                            break;
                    }
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                return result;
            } while (isNewConn);
            return result;
        }
        /// <summary>
        /// Adds, renames or deletes an installation within m_projectId and returns the new id for
        /// Add. Unlike the methods above, it clears ElectricalDb's Installation cache in a finally
        /// block. The cache is therefore dropped after every attempt: a success, a retry, or a
        /// failure with an exception that leaves the method.
        /// </summary>
        public int SaveInstallation(System.Data.DataRow installationRow, int actionId)
        {
            ErrorLog.OutDB("SaveInstallation", "actionId=" + actionId, true);

            int result = 0;
            bool isNewConn = false;
            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            // Here Clear comes before CommandText. The order does not matter as
                            // long as both happen before ExecuteNonQuery.
                            cmd.Parameters.Clear();
                            cmd.CommandText = "AddInstallation";
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", installationRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            // The new installation id is read before the finally block runs, so
                            // the cache is cleared after the id is known.
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            cmd.CommandText = "UpdateInstallation";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", installationRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            // @insid is the installation's own id; UpdateInstallation uses it to
                            // find the row.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@insid", installationRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeleteInstallation";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@insid", installationRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        default:
                            break;
                    }
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                finally
                {
                    // A finally block also runs when continue or return leaves the try. A retried
                    // save therefore clears the cache once per attempt.
                    ElectricalDb.ClearCache(Bentley.Electrical.Data.Db.TableNames.Installation);
                }
                return result;
            } while (isNewConn);
            return result;
        }
        /// <summary>
        /// Same shape as SaveInstallation, for locations. Each location is tied to an installation
        /// through its installationid column. The Location cache is cleared in finally after each
        /// attempt, and Add returns the new location id.
        /// </summary>
        public int SaveLocation(System.Data.DataRow locationRow, int actionId)
        {
            ErrorLog.OutDB("SaveLocation", "actionId=" + actionId, true);

            int result = 0;
            bool isNewConn = false;
            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            cmd.Parameters.Clear();
                            cmd.CommandText = "AddLocation";
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", locationRow["name"]));
                            // Add names the installation parameter @insid, while UpdateLocation
                            // expects @installationid. Both come from the row's installationid
                            // column, and each must match its own procedure's parameter name.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@insid", locationRow["installationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            cmd.CommandText = "UpdateLocation";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", locationRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@installationid", locationRow["installationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            // @locid is the location's own id and selects the row to update.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", locationRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeleteLocation";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", locationRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        default:
                            break;
                    }
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                finally
                {
                    // Clearing here also covers the default branch, so even an unknown actionId
                    // drops the Location cache.
                    ElectricalDb.ClearCache(Bentley.Electrical.Data.Db.TableNames.Location);
                }
                return result;
            } while (isNewConn);
            return result;
        }
        public int SaveLogicalLine(System.Data.DataRow lineRow, int actionId)
        {
            ErrorLog.OutDB("SaveLogicalLine", "actionId=" + actionId, true);

            int result = 0;
            bool isNewConn = false;
            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            cmd.CommandText = "AddLogicalLine";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x1", lineRow["x1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y1", lineRow["y1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x2", lineRow["x2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y2", lineRow["y2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", lineRow["pageid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@potentialid", lineRow["potentialid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@branchid", lineRow["branchid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cableid", lineRow["cableid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type", lineRow["type"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@drawingmode", lineRow["drawingmode"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@style", lineRow["style"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@color", lineRow["color"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@handle", lineRow["handle"]));
                            // As in SaveField, @saveflag comes from the instance, not from
                            // lineRow.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@bias", lineRow["bias"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@layer", lineRow["layer"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            cmd.CommandText = "UpdateLogicalLine";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x1", lineRow["x1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y1", lineRow["y1"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@x2", lineRow["x2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@y2", lineRow["y2"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", lineRow["pageid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@potentialid", lineRow["potentialid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@branchid", lineRow["branchid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cableid", lineRow["cableid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type", lineRow["type"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@drawingmode", lineRow["drawingmode"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@style", lineRow["style"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@color", lineRow["color"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@handle", lineRow["handle"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@saveflag", saveflag));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@bias", lineRow["bias"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@layer", lineRow["layer"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            // @logicallineid selects the line to update and is read from the row's
                            // id column.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@logicallineid", lineRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeleteLogicalLine";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@logicallineid", lineRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        default:
                            break;
                    }
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                return result;
            } while (isNewConn);
            return result;
        }
        /// <summary>
        /// Turns SavePage's skip of unchanged updates on or off. Turning it off does not empty the
        /// cached row, so turning it back on compares against whatever SavePage stored last.
        /// </summary>
        public void SetCheckLastRowForUpdatepage(bool needCheck)
        {
            m_checkLastRowForUpdate = needCheck;
        }
        /// <summary>
        /// Saves a page row. Add and Delete behave like the other Save methods, but Update can skip
        /// the database call: when the check is on and a cached row exists, the row is compared
        /// column by column with the values of the last update sent. updateTitleBlock is passed to
        /// UpdatePage as 1 or 0 and is not used by Add or Delete. The Page cache is cleared after
        /// every attempt.
        /// </summary>
        public int SavePage(System.Data.DataRow pageRow, bool updateTitleBlock, int actionId)
        {
            ErrorLog.OutDB("SavePage", "actionId=" + actionId, true);

            int result = 0;
            bool isNewConn = false;
            // Declared outside the loop, but each Update pass sets it before reading it.
            bool needUpdate = false;
            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    switch (actionId)
                    {
                        case (int)SQLServerDB.OperatorDB.Action.Add:
                            cmd.CommandText = "AddPage";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", pageRow["name"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@insid", pageRow["installationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", pageRow["locationid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@documentid", pageRow["documentid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageMode", pageRow["pageMode"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@filename", pageRow["filename"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@datecreated", pageRow["datecreated"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageFormatid", pageRow["pageFormatid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@titleblock", pageRow["titleblock"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@scale", pageRow["scale"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@username", pageRow["username"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@state", pageRow["state"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@datemodify", pageRow["datemodify"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@drawingfileid", pageRow["drawingfileid"]));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                            SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                            cmd.Parameters.Add(newId);
                            newId.Direction = System.Data.ParameterDirection.Output;
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            result = (int)newId.Value;
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Update:
                            // These 15 columns are both compared and cached. They include id, so a
                            // row for a different page counts as changed. A column sent to
                            // UpdatePage but missing from this list would not by itself trigger an
                            // update.
                            List<string> fieldList = new List<string>() { "name", "installationid", "locationid", "documentid", "pageMode", "filename", "datecreated", "pageFormatid", "titleblock", "scale", "username", "state", "datemodify", "drawingfileid", "id" };
                            // With the check off, or no cached row yet, needUpdate is set to true
                            // and the update always runs.
                            if (m_checkLastRowForUpdate && m_lastRowCacheForUpdatePage != null)
                            {
                                foreach (var fieldName in fieldList)
                                {
                                    // Equals compares the boxed values, so two equal ints match
                                    // and DBNull matches DBNull. The loop stops at the first
                                    // differing column. Example: the same page with only state
                                    // changed from 1 to 2 sets needUpdate at state, the twelfth
                                    // column, and the update runs.
                                    needUpdate = !m_lastRowCacheForUpdatePage[fieldName].Equals(pageRow[fieldName]);
                                    if (needUpdate)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                needUpdate = true;
                            }
                            // When every column matched, no command is sent, the cache stays as it
                            // is and the method returns 0.
                            if (needUpdate)
                            {
                                cmd.CommandText = "UpdatePage";
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", pageRow["name"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@insid", pageRow["installationid"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@locid", pageRow["locationid"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@documentid", pageRow["documentid"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageMode", pageRow["pageMode"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@filename", pageRow["filename"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@datecreated", pageRow["datecreated"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageFormatid", pageRow["pageFormatid"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@titleblock", pageRow["titleblock"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@scale", pageRow["scale"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@username", pageRow["username"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@state", pageRow["state"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@datemodify", pageRow["datemodify"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@drawingfileid", pageRow["drawingfileid"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pageRow["id"]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@updatetitleblock", updateTitleBlock ? 1 : 0));
                                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                                cmd.ExecuteNonQuery();
                                // The cache is refreshed only after ExecuteNonQuery returns. A
                                // failed update keeps the old values, so a retry compares against
                                // them, finds the same difference and sends the update again.
                                if (m_lastRowCacheForUpdatePage == null)
                                {
                                    m_lastRowCacheForUpdatePage = new Dictionary<string, object>();
                                }
                                else
                                {
                                    m_lastRowCacheForUpdatePage.Clear();
                                }
                                foreach (var fieldName in fieldList)
                                {
                                    // Stores the values just sent, keyed by column name, as the
                                    // baseline for the next comparison.
                                    m_lastRowCacheForUpdatePage[fieldName] = pageRow[fieldName];
                                }
                            }
                            break;
                        case (int)SQLServerDB.OperatorDB.Action.Delete:
                            cmd.CommandText = "DeletePage";
                            cmd.Parameters.Clear();
                            // Deleting a page leaves m_lastRowCacheForUpdatePage as it was.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pageid", pageRow["id"]));
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.ExecuteNonQuery();
                            break;
                        default:
                            break;
                    }
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                    continue;
                }
                finally
                {
                    // Runs even when an update was skipped, so every attempt that enters the try
                    // clears the Page cache.
                    ElectricalDb.ClearCache(Bentley.Electrical.Data.Db.TableNames.Page);
                }
                return result;
            } while (isNewConn);
            return result;
        }
        
        /// <summary>
        /// Inserts one device through AddDevice_P_SymbolID and returns the new device id. It sends
        /// the row's name, parent device, family, type, device info and tag, plus a symbol id,
        /// terminal number and subtype passed separately. There is no action switch and no return
        /// inside the loop: a success clears isNewConn and leaves the loop through the while test.
        /// </summary>
        public int CreateDeviceWithSymbolID(System.Data.DataRow deviceRow, int symbolID, string terminalno,string subtype)
        {
            ErrorLog.OutDB("CreateDeviceWithSymbolID", "symbolID=" + symbolID, true);

            bool isNewConn = false;
            // Starts at -1 rather than 0, so a declined retry returns -1, while a success returns
            // the id read from @newid.
            int result = -1;
            do
            {
                try
                {
                    if (isNewConn || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.CommandText = "AddDevice_P_SymbolID";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@name", deviceRow["name"]));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parentdeviceid", deviceRow["parentdeviceid"]));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@devicefamily", deviceRow["devicefamily"]));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type", deviceRow["type"]));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@devinfoid", deviceRow["devinfoid"]));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@saveflag", saveflag));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@tag", deviceRow["tag"]));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@projectid", m_projectId));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@symbolid", symbolID));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@terminalno", terminalno));
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@subtype", subtype));
                    SqlParameter newId = new System.Data.SqlClient.SqlParameter("@newid", System.Data.SqlDbType.Int);
                    cmd.Parameters.Add(newId);
                    newId.Direction = System.Data.ParameterDirection.Output;
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    result = (int)newId.Value;
                    // With no return inside the try, clearing the flag here is what ends the loop
                    // after a success.
                    isNewConn = false;
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // There is no continue here. Control falls out of the catch to the while test,
                    // which repeats the insert only when CheckConn approved a retry.
                    isNewConn = false;
                    if (CheckConn(ex))
                    {
                        isNewConn = true;
                    }
                }
            } while (isNewConn);
            // Holds either the new device id or -1, the start value when the insert never
            // completed.
            return result;
        }
        #endregion
    }
}
