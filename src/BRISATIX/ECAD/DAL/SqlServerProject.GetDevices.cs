/*
 * Reads devices, parent devices, drawing sets and symbols of the current project from SQL Server
 * by running named stored procedures through one shared command, and returns either the whole
 * result table or its first row. Each method that queries the database follows the same steps: log
 * the call, reopen the connection if it is closed or the last attempt failed, clear and refill the
 * command's parameters, fill a new table, and loop again only while CheckConn accepts the
 * SqlException that was thrown. GetParentDeviceById, GetSymbolByHandle, GetSymbolById and
 * GetSymbolFromDevice first look in per-method cache dictionaries when usingCache is set, and they
 * store fresh results there. GetDeviceByName3 and GetDevice3 can instead search Device and Symbol
 * tables supplied by the caller, without touching the database. Methods returning a DataRow give
 * null when nothing matches, and methods returning a DataTable give the table, which may be empty.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using Bentley.Electrical.CCIntegrationUtil;


namespace BRISATIX.ECAD.DAL
{
    public partial class SqlServerProject : ProjectDb, IDBProject
    {
        /// <summary>
        /// Convenience overload. It passes a null table to GetDeviceByName3, so the lookup always
        /// goes to the GetDeviceByName stored procedure rather than an in-memory search.
        /// </summary>
        public DataRow GetDeviceByName(int parentdeviceid, String name)
        {
            return GetDeviceByName3(parentdeviceid, name, null);
        }

        /// <summary>
        /// Finds one device by parent id and name. When dtDevice is given, the answer comes only
        /// from that table, and a miss returns null without querying the database. When dtDevice is
        /// null, the stored procedure runs and its first row, if any, is returned.
        /// </summary>
        public DataRow GetDeviceByName3(int parentdeviceid, String name, DataTable dtDevice)
        {
            // The arguments are logged before either path is chosen, so both the in-memory and the
            // database lookups leave a log entry.
            ErrorLog.OutDB("GetDeviceByName3",
                "parentdeviceid=" + parentdeviceid + "&name=" + name,
                true);

            // The in-memory path adds a projectid > 0 condition that the database call does not
            // send, so rows in the supplied table whose projectid is zero or negative never match
            // here.
            if (dtDevice != null)
            {
                // speed up
                String searchstring = String.Format("parentdeviceid={0} AND projectid > 0 AND name='{1}'", parentdeviceid, (name ?? "").Replace("'", "''"));

                DataRow[] drs = dtDevice.Select(searchstring);

                if (drs != null && drs.Length > 0)
                {
                    // When several rows match, the first in Select's result order is returned,
                    // with no further tie-breaking.
                    return drs[0];
                }
                else
                    return null;

            }

            // A fresh table on every call keeps rows from earlier calls out of this result.
            DataTable dt = new DataTable("Device");
            // iserror carries the outcome of the previous attempt into the next pass. It forces a
            // reconnect and decides whether the loop runs again.
            bool iserror = false;
            // The do-while always runs the query at least once and repeats only while the last
            // attempt ended in a connection error accepted by CheckConn.
            do
            {
                try
                {
                    // The connection is reopened for the project in m_projectId when it is found
                    // Closed or when the previous attempt failed. A connection that broke without
                    // reaching the Closed state is therefore still replaced before the retry.
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    // cmd is shared by every query method here. Its parameters from the previous
                    // call must be cleared first, or they would be sent again together with this
                    // call's parameters.
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The EXECUTE text passes the values positionally. The order of the
                    // placeholders, not the SqlParameter names, decides which procedure parameter
                    // receives each value, and each placeholder still needs a SqlParameter with
                    // the same name.
                    cmd.CommandText = "EXECUTE GetDeviceByName @parentdeviceid,@name";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    cmd.Parameters.Add(new SqlParameter("@name", name));
                    da.Fill(dt);
                    // Reset after a successful fill so the do-while ends.
                    iserror = false;
                }
                catch (SqlException e)
                {
                    // Only exceptions that CheckConn accepts cause a retry. Any other SqlException
                    // is caught and dropped, the loop ends, and the method goes on with whatever
                    // rows dt holds, so the caller normally sees null. Exceptions other than
                    // SqlException are not caught here and propagate to the caller.
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            // Only the first row is returned. It stays attached to dt, which is not kept anywhere
            // else once the method ends.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Looks up a device by four text keys plus the current project id through
        /// GetDeviceByName1. There is no in-memory variant, so every call reaches the database.
        /// Returns null when no row comes back.
        /// </summary>
        public DataRow GetDeviceByName2(String ins, String loc, String devid, String subid)
        {
            ErrorLog.OutDB("GetDeviceByName2",
                "ins=" + ins + "&loc=" + loc + "&devid=" + devid + "&subid=" + subid,
                true);

            DataTable dt = new DataTable("Device");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // @projectid is taken from m_projectId, the same project the connection is
                    // opened for, so the caller never supplies it.
                    cmd.CommandText = "EXECUTE GetDeviceByName1 @ins,@loc,@devid,@subid,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new SqlParameter("@devid", devid));
                    cmd.Parameters.Add(new SqlParameter("@subid", subid));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Returns every row the procedure gives for one parent device. It never returns null: the
        /// result is an empty table when there are no children.
        /// </summary>
        public DataTable GetDeviceFromParentDevice(int parentdeviceid)
        {
            ErrorLog.OutDB("GetDeviceFromParentDevice",
                "parentdeviceid=" + parentdeviceid,
                true);


            DataTable dt = new DataTable("Device");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The parent id is the only value sent. No project id is passed, so the parent
                    // id alone decides which devices come back.
                    cmd.CommandText = "EXECUTE GetDevice_P_parentdevice @parentdeviceid";

                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);
            // The table is also returned when a SqlException that was not retried ended the loop.
            // In that case it is normally empty, so callers cannot tell a failure from having no
            // children.
            return dt;
        }

        /// <summary>
        /// Lists the parent devices of the current project, sending m_projectId as the only
        /// argument.
        /// </summary>
        public DataTable GetParentDevice()
        {
            ErrorLog.OutDB("GetParentDevice", "", true);

            bool iserror = false;
            DataTable dt = new DataTable("ParentDevice");
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The result depends on m_projectId at the moment of the call, unlike the
                    // overloads that take ids, which send no project id.
                    cmd.CommandText = "EXECUTE GetParentDevice @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        /// <summary>
        /// Overload that filters parent devices by installation id. Unlike the parameterless
        /// overload, it sends no project id.
        /// </summary>
        public DataTable GetParentDevice(int installationid)
        {
            ErrorLog.OutDB("GetParentDevice", "installationid=" + installationid, true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;

            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDevice_P_insid @insid";
                    cmd.Parameters.Add(new SqlParameter("@insid", installationid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        /// <summary>
        /// Resolves a single parent device from installation, location and device names within the
        /// current project, returning the first row or null. It shares its name with three
        /// DataTable overloads, so the argument types decide which one runs and whether null can
        /// come back.
        /// </summary>
        public DataRow GetParentDevice(String insname, String locname, String devname)
        {
            ErrorLog.OutDB("GetParentDevice",
                "insname=" + insname + "&locname=" + locname + "&devname=" + devname,
                true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The procedure receives insname, locname, devname and the project id in that
                    // order.
                    cmd.CommandText = "EXECUTE GetParentDevice_P_3name @insname,@locname,@devname,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@insname", insname));
                    cmd.Parameters.Add(new SqlParameter("@locname", locname));
                    cmd.Parameters.Add(new SqlParameter("@devname", devname));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Takes the same three names and project id as the DataRow overload of GetParentDevice,
        /// but runs them through GetParentDevice_P_3name1 and returns the whole table, which is
        /// empty when nothing matches.
        /// </summary>
        public DataTable GetTempParentDevice(String insname, String locname, String devname)
        {
            ErrorLog.OutDB("GetTempParentDevice",
                "insname=" + insname + "&locname=" + locname + "&devname=" + devname,
                true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDevice_P_3name1 @insname,@locname,@devname,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@insname", insname));
                    cmd.Parameters.Add(new SqlParameter("@locname", locname));
                    cmd.Parameters.Add(new SqlParameter("@devname", devname));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        /// <summary>
        /// Parent devices filtered by both location id and installation id. The location id comes
        /// first in the EXECUTE text, matching the argument order.
        /// </summary>
        public DataTable GetParentDevice(int locationid, int installationid)
        {
            ErrorLog.OutDB("GetParentDevice", "locationid=" + locationid + "&installationid=" + installationid, true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDevice_P_locid_insid @locid,@insid";
                    cmd.Parameters.Add(new SqlParameter("@locid", locationid));
                    cmd.Parameters.Add(new SqlParameter("@insid", installationid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        /// <summary>
        /// Fetches one device by id through GetDevice_P_id. Returns null when no row has that id.
        /// </summary>
        public DataRow GetDeviceById(int devid)
        {
            ErrorLog.OutDB("GetDeviceById", "devid=" + devid, true);

            DataTable dt = new DataTable("Device");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevice_P_id @deviceid";
                    cmd.Parameters.Add(new SqlParameter("@deviceid", devid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Overload without caches. Passing null for both tables sends GetDevice3 straight to the
        /// GetDevice_P_symbol procedure.
        /// </summary>
        public DataRow GetDevice2(int parentdeviceid, String role, String corename, String mode, String subid)
        {
            return GetDevice3(parentdeviceid, role, corename, mode, subid, null, null);
        }

        /// <summary>
        /// Finds a device under a parent whose Symbol rows match the given mode, and also the role
        /// and core name when the device has a devicefamily. The search runs only in memory if both
        /// dtDevice and dtSymbol are supplied, and a miss then returns null. If either table is
        /// null the database procedure is used instead, so passing just one table gives no
        /// in-memory search.
        /// </summary>
        public DataRow GetDevice3(int parentdeviceid, String role, String corename, String mode, String subid, DataTable dtDevice, DataTable dtSymbol)
        {
            ErrorLog.OutDB("GetDevice3",
                "parentdeviceid=" + parentdeviceid + "&role=" + role + "&corename=" + corename + "&mode=" + mode + "&subid=" + subid,
                true);

            // if use cache, we can absolutely speed it up.
            if (dtDevice != null && dtSymbol != null)
            {
                //find Device
                String searchstring = String.Format("parentdeviceid={0} AND name='{1}'",
                    parentdeviceid, (subid ?? "").Replace("'", "''"));

                // Device candidates are the rows of this parent whose name equals subid. subid is
                // escaped and defaulted to empty in the same way as the name in GetDeviceByName3.
                DataRow[] rd = dtDevice.Select(searchstring);

                // The symbol filter uses only the mode and projectid > 0 and does not restrict by
                // device. The link between device and symbol is made by the id comparison in the
                // loops below.
                searchstring = String.Format("projectid > 0 AND drawingmode='{0}'",
                    (mode ?? "").Replace("'", "''"));

                DataRow[] rs = dtSymbol.Select(searchstring);


                // If either filter finds nothing, control skips the loops and returns null without
                // trying the database.
                if (rd != null && rs != null &&
                    rd.Length > 0 && rs.Length > 0)
                {
                    // finded is not reset between devices. Any device that sets it returns at
                    // once, though, so it is always false when the next device is checked.
                    bool finded = false;

                    for (int i = 0; i < rd.Length; i++)
                    {
                        // Devices with no devicefamily, either DBNull or empty text, match any
                        // selected symbol whose deviceid equals the device id. role and corename
                        // are ignored for them.
                        if (rd[i]["devicefamily"] == DBNull.Value ||
                            rd[i]["devicefamily"].ToString().Length == 0)
                        {
                            for (int j = 0; j < rs.Length; j++)
                            {
                                // Ids are compared as text, ignoring case. For example, a device
                                // row with id 7 and an empty devicefamily, together with a symbol
                                // row whose deviceid is 7 and whose drawingmode equals mode,
                                // returns that device row.
                                if (String.Compare(rd[i]["id"].ToString(), rs[j]["deviceid"].ToString(), true) == 0)
                                {
                                    finded = true;
                                    break;
                                }
                            }

                            if (finded == true)
                                return rd[i];
                        }
                        else
                            if (rd[i]["devicefamily"] != DBNull.Value &&
                                rd[i]["devicefamily"].ToString().Length > 0)
                            {
                                // A device with a devicefamily needs a selected symbol that
                                // matches on id and also has subtype equal to role and corename
                                // equal to corename, each compared ignoring case; for example,
                                // role Ab matches subtype AB.
                                for (int j = 0; j < rs.Length; j++)
                                {
                                    if (String.Compare(rd[i]["id"].ToString(), rs[j]["deviceid"].ToString(), true) == 0)
                                    {
                                        // ToString on a DBNull cell gives an empty string, never
                                        // null. String.Compare of a string with null is not zero,
                                        // so a null role or corename never matches on this path.
                                        if (String.Compare(rs[j]["subtype"].ToString(), role, true) == 0 &&
                                        String.Compare(rs[j]["corename"].ToString(), corename, true) == 0)
                                        {
                                            finded = true;
                                            break;
                                        }
                                    }
                                }

                                if (finded == true)
                                    return rd[i];
                            }
                    }
                }

                // Reached both when no device matched and when a filter found nothing. The
                // database is never used as a fallback once both tables were supplied.
                return null;
            }

            // Database path, taken when either table is missing. The five arguments go to
            // GetDevice_P_symbol in the order shown, and the first returned row, if any, is the
            // result.
            DataTable dt = new DataTable("Device");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevice_P_symbol @parentdeviceid,@role,@corename,@mode,@subid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    cmd.Parameters.Add(new SqlParameter("@role", role));
                    cmd.Parameters.Add(new SqlParameter("@corename", corename));
                    cmd.Parameters.Add(new SqlParameter("@mode", mode));
                    cmd.Parameters.Add(new SqlParameter("@subid", subid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Fetches one parent device by id. The result comes from s_cache_GetParentDeviceById when
        /// usingCache is set and a non-null entry exists.
        /// </summary>
        public DataRow GetParentDeviceById(int parentdeviceid)
        {
            ErrorLog.OutDB("GetParentDeviceById", "parentdeviceid=" + parentdeviceid, true);

            // The key joins the method name and the id, so keys from different lookups stay
            // distinct. For example, parentdeviceid 42 gives "GetParentDeviceById:
            // parentdeviceid=42".
            String key = "GetParentDeviceById: parentdeviceid=" + parentdeviceid;
            // When usingCache is false, the cache is neither read here nor written below, so every
            // call queries the database.
            if (usingCache && s_cache_GetParentDeviceById.ContainsKey(key))
            {
                DataRow dr = s_cache_GetParentDeviceById[key];
                // A null entry is treated as a miss, and the database is queried again.
                if (dr != null)
                    return dr;
            }

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDevice_P_id @parentdeviceid";
                    cmd.Parameters.Add(new SqlParameter("@parentdeviceid", parentdeviceid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            // Only rows that were found are cached. A miss is never stored, so repeated lookups of
            // a missing id always reach the database. The cached row is the same DataRow object
            // that is returned, so a caller's later edits to it are seen by every later cache hit.
            if (usingCache && dt.Rows.Count > 0)
            {
                s_cache_GetParentDeviceById[key] = dt.Rows[0];
            }

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }

            else
                return null;
        }

        /// <summary>
        /// Looks up a parent device by name within one location id. No project id is sent.
        /// </summary>
        public DataRow GetParentDeviceByName(String devicename, int locationid)
        {
            ErrorLog.OutDB("GetParentDeviceByName",
                "devicename=" + devicename + "&locationid=" + locationid,
                true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDevice_P_name @devicename,@locationid";
                    cmd.Parameters.Add(new SqlParameter("@devicename", devicename));
                    cmd.Parameters.Add(new SqlParameter("@locationid", locationid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Finds the device linked to a symbol id, returning the first row or null.
        /// </summary>
        public DataRow GetDeviceBySymbol(int symbolid)
        {
            ErrorLog.OutDB("GetDeviceBySymbol", "symbolid=" + symbolid, true);

            DataTable dt = new DataTable("Device");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDevice_P_symbolid @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Looks up the same symbol id, but returns the parent device through
        /// GetParentDevice_P_symbolid.
        /// </summary>
        public DataRow GetParentDeviceBySymbol(int symbolid)
        {
            ErrorLog.OutDB("GetParentDeviceBySymbol", "symbolid=" + symbolid, true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDevice_P_symbolid @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Returns a table that may hold several parent devices for the name in the current
        /// project, rather than a single row as GetParentDeviceByName does.
        /// </summary>
        public DataTable GetParentDeviceInName(string devicename)
        {
            ErrorLog.OutDB("GetParentDeviceInName",
                "devicename=" + devicename,
                true);

            DataTable dt = new DataTable("ParentDevice");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetParentDeviceInName @DeviceName,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@DeviceName", devicename));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        /// <summary>
        /// Lists the drawing sets of the current project. The table is empty, not null, when there
        /// are none.
        /// </summary>
        public DataTable GetDrawingSet()
        {
            ErrorLog.OutDB("GetDrawingSet", "", true);

            DataTable dt = new DataTable("DrawingSet");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDrawingSet @projectid";

                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);
            return dt;
        }

        /// <summary>
        /// Finds a drawing set by name within the current project, returning the first row or null.
        /// </summary>
        public DataRow GetDrawingSetByName(String name)
        {
            ErrorLog.OutDB("GetDrawingSetByName", "name=" + name, true);

            DataTable dt = new DataTable("DrawingSet");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDrawingSet_P_name @dsname,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@dsname", name));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Finds a drawing set by id alone. No project id is sent, unlike the lookup by name.
        /// </summary>
        public DataRow GetDrawingSetById(int DrawingSetid)
        {
            ErrorLog.OutDB("GetDrawingSetById", "DrawingSetid=" + DrawingSetid, true);

            DataTable dt = new DataTable("DrawingSet");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetDrawingSet_P_id @DrawingSetid";
                    cmd.Parameters.Add(new SqlParameter("@DrawingSetid", DrawingSetid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }


        /// <summary>
        /// Returns all symbols of the current project as one table, which is empty when there are
        /// none.
        /// </summary>
        public DataTable GetSymbol()
        {
            ErrorLog.OutDB("GetSymbol", "", true);

            DataTable dt = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbol @projectid";
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        public DataTable GetSymbolByType(String type)
        {
            ErrorLog.OutDB("GetSymbolByType", "type=" + type, true);

            DataTable dt = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbolByType @type,@projectid";
                    cmd.Parameters.Add(new SqlParameter("@type", type));
                    cmd.Parameters.Add(new SqlParameter("@projectid", m_projectId));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            return dt;
        }

        /// <summary>
        /// Finds a symbol by handle on one page. The cache key includes both values, so the same
        /// handle on two pages gets two separate entries.
        /// </summary>
        public DataRow GetSymbolByHandle(String handle, int pageid)
        {
            ErrorLog.OutDB("GetSymbolByHandle", "handle=" + handle + "&pageid=" + pageid, true);

            // For example, handle 1A on page 3 gives the key "GetSymbolByHandle:
            // handle=1A&pageid=3". A null handle is concatenated as empty text.
            String key = "GetSymbolByHandle: handle=" + handle + "&pageid=" + pageid;
            if (usingCache && s_cache_GetSymbolByHandle.ContainsKey(key))
            {
                DataRow dr = s_cache_GetSymbolByHandle[key];
                if (dr != null)
                    return dr;
            }

            DataTable dt = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbol_P_handle @handle,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@handle", handle));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            // As with the parent-device cache, only hits are stored, and the stored row is the
            // same object that is returned.
            if (usingCache && dt.Rows.Count > 0)
            {
                s_cache_GetSymbolByHandle[key] = dt.Rows[0];
            }

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }

            return null;
        }

        /// <summary>
        /// Finds a symbol by id, following the same cache rules as GetSymbolByHandle but keyed on
        /// the id alone.
        /// </summary>
        public DataRow GetSymbolById(int symbolid)
        {
            ErrorLog.OutDB("GetSymbolById", "symbolid=" + symbolid, true);

            String key = "GetSymbolById: symbolid=" + symbolid;
            if(usingCache && s_cache_GetSymbolById.ContainsKey(key))
            {
                DataRow dr = s_cache_GetSymbolById[key];
                if (dr != null)
                    return dr;
            }

            DataTable dt = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbol_P_id @symbolid";
                    cmd.Parameters.Add(new SqlParameter("@symbolid", symbolid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (usingCache && dt.Rows.Count > 0)
            {
                s_cache_GetSymbolById[key] = dt.Rows[0];
            }

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }

            return null;
        }

        /// <summary>
        /// Finds the symbol of a device addressed by installation, location, device name and subid,
        /// narrowed further by role, core name and page id.
        /// </summary>
        public DataRow GetSymbolByDevice2(String ins, String loc, String dev, String subid,
            String role, String coreName, int pageid)
        {
            ErrorLog.OutDB("GetSymbolByDevice", "dev=" + dev + "subid=" + subid, true);

            DataTable dt = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    // The EXECUTE text sets the order ins, loc, dev, subid, role, corename,
                    // pageid, which decides which procedure parameter each value reaches. coreName
                    // is sent as @corename.
                    cmd.CommandText = "EXECUTE GetSymbol_P_devicename2 @ins,@loc,@dev,@subid,@role,@corename,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new SqlParameter("@dev", dev));
                    cmd.Parameters.Add(new SqlParameter("@subid", subid));
                    cmd.Parameters.Add(new SqlParameter("@role", role));
                    cmd.Parameters.Add(new SqlParameter("@corename", coreName));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Performs the same lookup as GetSymbolByDevice2 without the core name, through
        /// GetSymbol_P_devicename.
        /// </summary>
        public DataRow GetSymbolByDevice(String ins, String loc, String dev, String subid, String role, int pageid)
        {
            ErrorLog.OutDB("GetSymbolByDevice", "dev=" + dev + "subid=" + subid, true);

            DataTable dt = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbol_P_devicename @ins,@loc,@dev,@subid,@role,@pageid";
                    cmd.Parameters.Add(new SqlParameter("@ins", ins));
                    cmd.Parameters.Add(new SqlParameter("@loc", loc));
                    cmd.Parameters.Add(new SqlParameter("@dev", dev));
                    cmd.Parameters.Add(new SqlParameter("@subid", subid));
                    cmd.Parameters.Add(new SqlParameter("@role", role));
                    cmd.Parameters.Add(new SqlParameter("@pageid", pageid));
                    da.Fill(dt);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Returns all symbols of one device, using the table cache when usingCache is set.
        /// </summary>
        public DataTable GetSymbolFromDevice(int deviceid)
        {
            ErrorLog.OutDB("GetSymbolFromDevice", "deviceid=" + deviceid, true);

            String key = "GetSymbolFromDevice: deviceid=" + deviceid;
            if (usingCache && s_cache_GetSymbolFromDevice.ContainsKey(key))
            {
                // Unlike the row caches, an entry is used only if it holds at least one row. A
                // cached empty table is ignored, and the query runs again.
                DataTable dt = s_cache_GetSymbolFromDevice[key];
                if (dt != null && dt.Rows.Count > 0)
                    return dt;
            }

            // A second name is needed because C# does not allow dt to be declared here while a dt
            // already exists in the nested cache block above.
            DataTable dt2 = new DataTable("Symbol");
            bool iserror = false;
            do
            {
                try
                {
                    if (iserror || _Conn.State == System.Data.ConnectionState.Closed)
                    {
                        OpenConnection(m_projectId);
                    }
                    cmd.Parameters.Clear();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "EXECUTE GetSymbol_P_deviceid @deviceid";
                    cmd.Parameters.Add(new SqlParameter("@deviceid", deviceid));
                    da.Fill(dt2);
                    iserror = false;
                }
                catch (SqlException e)
                {
                    if (CheckConn(e))
                    {
                        iserror = true;
                    }
                }

            } while (iserror == true);

            // The table is stored even when empty, but the row-count check on lookup means an
            // empty entry never serves a hit, and a later result overwrites it. The stored and
            // returned table are the same object, so a caller that changes its rows changes the
            // cached entry too.
            if (usingCache)
            {
                s_cache_GetSymbolFromDevice[key] = dt2;
            }

            return dt2;
        }
    }
}
