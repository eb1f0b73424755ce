/*
 * Sends DataTable contents to SQL Server stored procedures in batches to insert, update and delete
 * rows. BulkInsertSettings supplies the batch size, the timeout rate and the tables sent one row
 * at a time. The insert, typed-update and delete methods first shape the caller's table to the
 * matching user-defined table type through CheckInsertTableType, which reads a cached catalog of
 * table-type columns. The rows are then copied into a cloned batch table, and each full batch,
 * plus the remainder, goes to a private worker. The workers build a stored procedure command that
 * carries the batch as a table parameter, size its timeout from the row count, and run it through
 * ExecuteCommand. For any connection other than SqlConnection the batch methods return false
 * without touching the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Bentley.Electrical.Data.Db;
using System.Data.SqlClient;

namespace BRISATIX.ECAD.DAL
{
   /// <summary>
   /// Static settings shared by every BulkInsert instance and read each time a batch is built or
   /// sent.
   /// </summary>
   public static class BulkInsertSettings
   {
      /// <summary>
      /// Rows per batch. A batch is flushed once its count reaches this value, so any value of 1 or
      /// less sends each row alone.
      /// </summary>
      public static int BulkMaxRows { get; set; }
      /// <summary>
      /// Rows per second used to size command timeouts. A value of 0 or less leaves CommandTimeout
      /// at 0, which SqlCommand treats as no limit.
      /// </summary>
      public static int BulkTimeoutFactorRowsPerSecond { get; set; }
      /// <summary>
      /// Table enum names, matched case-insensitively. Inserts into these tables go one row per
      /// call, and if the insert procedure throws, a message box shows the failing row's values.
      /// </summary>
      public static List<string> DebugTables { get; set; }

      static BulkInsertSettings()
      {
         BulkMaxRows = 100000;
         BulkTimeoutFactorRowsPerSecond = 0;
         DebugTables = new List<string>();
      }
   }

   /// <summary>
   /// Holds one connection and optional progress callbacks. Its table-type cache is filled on first
   /// use and kept for the instance's life, so table types changed in the database afterwards are
   /// not seen.
   /// </summary>
   internal class BulkInsert
   {
      public DbType DatabaseType { get; private set; }
      /// <summary>
      /// Value that InsertTable writes into the project_id and ProjectID columns, so set it before
      /// inserting.
      /// </summary>
      public int ProjectId { get; set; }
      /// <summary>
      /// When set, insert batches that carry an id column go to the InsertR-prefixed procedure
      /// instead of the Insert one.
      /// </summary>
      internal bool ReverseInsert { get; set; }

      /// <summary>
      /// Catalog of table-type columns filled by LoadTableTypeCache; it stays null until first
      /// loaded.
      /// </summary>
      DataTable mdtTableTypes;
      IDbConnection mdbConnection;

      /// <summary>
      /// Optional callbacks; null ones are skipped. setProgressBar gets a 0 to 100 percentage after
      /// each batch, and updateFieldControlHandler picks the columns a typed update writes.
      /// </summary>
      Delegate_SetProgressBar setProgressBar;
      Delegate_SetProgressText setProgressText;
      Delegate_UpdateFieldControl updateFieldControlHandler;

      public BulkInsert(IDbConnection dbConnection)
         : this(dbConnection, null, null, null)
      {
      }

      /// <summary>
      /// The progress, text and field-control callbacks may be null. Only a SqlConnection selects
      /// SQL Server; any other connection counts as Access, for which the batch methods return
      /// false.
      /// </summary>
      public BulkInsert(IDbConnection dbConnection, 
                        Delegate_SetProgressBar spb,
                        Delegate_SetProgressText spt,
                        Delegate_UpdateFieldControl ufc)
      {
         if (dbConnection == null)
         {
            throw new ArgumentException("IDbConnection argument may not be null.");
         }

         setProgressBar = spb;
         setProgressText = spt;
         updateFieldControlHandler = ufc;

         DatabaseType = DbType.Access;
         if (dbConnection is SqlConnection)
         {
            DatabaseType = DbType.SQLServer;
         }

         mdbConnection = dbConnection;
      }

      void Initialize()
      {
      }

      /// <summary>
      /// Returns a text command bound to the connection, or null when not on SQL Server.
      /// </summary>
      IDbCommand PrepareQueryCommand(string sqlQuery)
      {
         if (DatabaseType == DbType.SQLServer)
         {
            return new SqlCommand(sqlQuery, mdbConnection as SqlConnection);            
         }

         return null;
      }

      IDbCommand PrepareStoredProcCommand(string procName, List<object> parameters)
      {
         if (parameters.Count % 2 != 0)
         {
            // count must be divisible by 2
            return null;
         }

         if (DatabaseType == DbType.SQLServer)
         {
            var cmd = new SqlCommand(procName, mdbConnection as SqlConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            for (int i = 0; i < parameters.Count; i += 2)
            {
               cmd.Parameters.Add(new SqlParameter(parameters[i].ToString(), parameters[i + 1]));
            }
            return cmd;
         }

         return null;
      }

      /// <summary>
      /// Fills a DataTable from the command's first result set through a SqlDataAdapter; the table
      /// is empty when the procedure returns no rows. A closed connection is opened and then closed
      /// again, while an open one is left open.
      /// </summary>
      DataTable ExecuteCommand(IDbCommand cmd)
      {
         if (DatabaseType == DbType.SQLServer)
         {
            bool closeConnectionAfterExecute = true;
            if (cmd.Connection.State != ConnectionState.Open)
            {
               cmd.Connection.Open();
            }
            else
            {
               closeConnectionAfterExecute = false;
            }

            SqlDataAdapter adapter = new SqlDataAdapter(cmd as SqlCommand);
            DataTable dt = new DataTable();
            adapter.Fill(dt);

            if (closeConnectionAfterExecute)
            {
               cmd.Connection.Close();
            }

            return dt;
         }

         return null;
      }

      /// <summary>
      /// Loads, once per instance, the columns of every user-defined table type, ordered by type
      /// name and then column position, so CheckInsertTableType can filter by type name without
      /// another query.
      /// </summary>
      void LoadTableTypeCache()
      {
         if (mdtTableTypes != null)
         {
            return;
         }

         Initialize();

         string sqlQuery = string.Empty;
         if (DatabaseType == DbType.SQLServer)
         {
            sqlQuery = @"SELECT tt.name as table_type_name, c.name as column_name, st.name as data_type, c.is_nullable, object_definition(c.default_object_id) as default_value FROM sys.table_types tt inner join sys.columns c on tt.type_table_object_id = c.object_id inner join sys.systypes st on c.system_type_id = st.xusertype ORDER BY tt.name, c.column_id";
            mdtTableTypes = ExecuteCommand(PrepareQueryCommand(sqlQuery));
         }
      }

      /// <summary>
      /// Makes dt fit the table type named by the enum member's name plus "TableType": missing
      /// columns are added, nullability is applied and the columns are reordered to the type's
      /// order, since a DataTable table parameter is matched to the type by position. dt is changed
      /// in place, and columns not in the type are kept after the type's columns.
      /// </summary>
      public void CheckInsertTableType(DataTable dt, TableNames tableType)
      {
         if (DatabaseType != DbType.SQLServer)
         {
            return;
         }

         LoadTableTypeCache();

         // An unknown type name selects no rows, which leaves dt's columns unchanged.
         DataRow[] rows = mdtTableTypes.Select(string.Format("table_type_name = '{0}'", Enum.GetName(typeof(TableNames), tableType) + "TableType"));

         string[] cols = new string[rows.Length];
         for (int i = 0; i < rows.Length; i++)
         {
            DataRow row = rows[i];

            string colName = row["column_name"].ToString();
            cols[i] = colName;
            if (!dt.Columns.Contains(colName))
            {
               System.Data.DataColumn column;

               // Maps the SQL type to the CLR type of the new column: tinyint becomes short, and
               // xml and unlisted types become string.
               switch (row["data_type"].ToString())
               {
                  case "nvarchar":
                     column = new System.Data.DataColumn(colName, typeof(string));
                     break;
                  case "bit":
                     column = new System.Data.DataColumn(colName, typeof(bool));
                     break;
                  case "int":
                     column = new System.Data.DataColumn(colName, typeof(int));
                     break;
                  case "float":
                     column = new System.Data.DataColumn(colName, typeof(double));
                     break;
                  case "datetime":
                     column = new System.Data.DataColumn(colName, typeof(DateTime));
                     break;
                  case "tinyint":
                     column = new System.Data.DataColumn(colName, typeof(short));
                     break;
                  case "uniqueidentifier":
                     column = new System.Data.DataColumn(colName, typeof(Guid));
                     break;
                  case "xml":
                     column = new System.Data.DataColumn(colName, typeof(string));
                     break;
                  default:
                     column = new System.Data.DataColumn(colName, typeof(string));
                     break;
               }

               if (row["default_value"] != null)
               {
                  // Catalog defaults look like ((0)), and the inner value is converted to the
                  // column type. For example, ((1)) on a bit column gives true and ((0)) on an int
                  // column gives 0. Values without double parentheses set no default.
                  System.Text.RegularExpressions.Regex reDefault = new System.Text.RegularExpressions.Regex(@"\(\((.*)\)\)");
                  string sDefaultValue = row["default_value"].ToString();
                  System.Text.RegularExpressions.Match sMatch = reDefault.Match(sDefaultValue);
                  if (sMatch.Success)
                  {
                     if (typeof(int) == column.DataType)
                     {
                        column.DefaultValue = Convert.ToInt32(sMatch.Groups[1].Value);
                     }
                     else if (typeof(double) == column.DataType)
                     {
                        column.DefaultValue = Convert.ToDouble(sMatch.Groups[1].Value);
                     }
                     else if (typeof(bool) == column.DataType)
                     {
                        column.DefaultValue = Convert.ToInt32(sMatch.Groups[1].Value) == 0 ? false : true;
                     }
                     else if (typeof(DateTime) == column.DataType)
                     {
                        column.DefaultValue = Convert.ToDateTime(sMatch.Groups[1].Value);
                     }
                     else if (typeof(Int16) == column.DataType)
                     {
                        column.DefaultValue = Convert.ToInt16(sMatch.Groups[1].Value);
                     }
                     else
                     {
                        column.DefaultValue = sMatch.Groups[0].Value;
                     }
                  }
               }

               dt.Columns.Add(column);
            }

            // Applies nullability to every column of the type, including columns dt already had.
            bool isNullable = bool.Parse(row["is_nullable"].ToString());
            if (dt.Columns.Contains(colName))
            {
               dt.Columns[colName].SetAllowNull(isNullable);
            }
         }

         // sort the columns to the correct order
         dt.SetColumnsOrder(cols);
      }

      /// <summary>
      /// Sends the two integer columns of the table in batches to the given update stored procedure.
      /// </summary>
      public bool UpdateTable(DataTable dt, string updateProc)
      {
         // Unlike the typed overload, this one skips CheckInsertTableType, so dt must already hold
         // exactly two int columns; the checks below throw otherwise.
         if (DatabaseType != DbType.SQLServer)
         {
            return false;
         }

         if (dt == null || dt.Rows.Count == 0)
         {
            return true;
         }

         if (dt == null)
         {
            throw new ArgumentException("dt may not be null");
         }

         if (dt.Columns.Count != 2)
         {
            throw new ArgumentException("dt must have two columns");
         }

         if (!dt.Columns[0].DataType.Equals(typeof(System.Int32)))
         {
            throw new ArgumentException("first column must be an integer");
         }

         if (!dt.Columns[1].DataType.Equals(typeof(System.Int32)))
         {
            throw new ArgumentException("second column must be an integer");
         }

         // The batch table reuses dt's schema with its columns renamed to id and value1. Rows are
         // copied by position, so dt's own column names do not matter.
         DataTable dtOneRecord = dt.Clone();
         dtOneRecord.Columns[0].ColumnName = "id";
         dtOneRecord.Columns[1].ColumnName = "value1";

          int insertedRowCount = 0;
          int currentRecord = 0;
          int totalRecord = dt.Rows.Count;
          foreach (DataRow row in dt.Rows)
          {
              currentRecord++;

              DataRow newRow = dtOneRecord.NewRow();
              newRow.ItemArray = row.ItemArray;
              dtOneRecord.Rows.Add(newRow);

              insertedRowCount++;
              // Flushes each full batch. For example, with BulkMaxRows 100000 and 250000 rows,
              // batches of 100000, 100000 and 50000 are sent and the progress bar gets 40, 80 and
              // 100. A failing batch ends the method with false, and earlier batches stay applied.
              if (insertedRowCount >= BulkInsertSettings.BulkMaxRows)
              {
                  if (!_UpdateTable(dtOneRecord, updateProc))
                      return false;

                  if (setProgressBar != null && totalRecord > 0)
                  {
                      setProgressBar(100 * currentRecord / totalRecord);
                  }

                  dtOneRecord.Clear();
                  insertedRowCount = 0;
              }
          }

          // Sends the remainder. When the row count is an exact multiple of BulkMaxRows, this call
          // carries zero rows.
          if (!_UpdateTable(dtOneRecord, updateProc))
              return false;

          if (setProgressBar != null && totalRecord > 0)
          {
              setProgressBar(100 * currentRecord / totalRecord);
          }

          return true;
      }

       /// <summary>
       /// Calls the update stored procedure with one batch of rows.
       /// </summary>
       bool _UpdateTable(DataTable dt, string updateProc)
       {
           Initialize();

           if (DatabaseType == DbType.SQLServer)
           {
               bool success = true;
               List<object> parameters = new List<object>();

               parameters.Add("@tbl");
               parameters.Add(dt);

               // The timeout is the row count divided by the rate, plus one, with a minimum of 30
               // seconds. With a rate of 1000, 45000 rows allow 46 seconds and 5000 rows allow 30.
               int cmdTimeout = 0; // indefinite timeout
               if (0 < BulkInsertSettings.BulkTimeoutFactorRowsPerSecond)
               {
                   cmdTimeout = (dt.Rows.Count / BulkInsertSettings.BulkTimeoutFactorRowsPerSecond) + 1;
                   if (cmdTimeout < 30)
                   {
                       cmdTimeout = 30; // minimum 30 sec
                   }
               }

               ErrorLog.OutDB(updateProc, "row count = " + dt.Rows.Count + " allowed timeout = " + cmdTimeout, true);

               var cmdUpdate = PrepareStoredProcCommand(updateProc, parameters);
               cmdUpdate.CommandTimeout = cmdTimeout;

               // Exceptions are logged through ErrorLog.ShowError and turned into false, unlike
               // the insert path, which rethrows.
               try
               {
                   ExecuteCommand(cmdUpdate);
               }
               catch (Exception ex)
               {
                   ErrorLog.ShowError(ex, 0, "UpdateTable");
                   success = false;
               }

               return success;
           }

           return false;
       }

      /// <summary>
      /// Inserts the records in batches. This method will also return the record IDs.
      /// </summary>
      public bool InsertTable(DataTable dt, TableNames tableType, out DataTable dtIds)
      {
         // dtIds stays null if nothing is sent; otherwise it collects, in batch order, the rows
         // each insert batch returns.
         dtIds = null;

         if (DatabaseType != DbType.SQLServer)
         {
            return false;
         }

         if (dt == null || dt.Rows.Count == 0)
         {
            return true;
         }

         // dt is shaped to the table type before its columns are checked, so project_id or
         // ProjectID columns added by the type are handled too.
         CheckInsertTableType(dt, tableType);
         var needProjectIdHandling = dt.Columns.Contains("project_id");
         var needProjectIdHandling2 = dt.Columns.Contains("ProjectID");

         Initialize();

         // Tables listed in DebugTables are sent one row per batch, so a failure points at a
         // single row; other tables use BulkMaxRows.
         int insertBulk = 1;
         string tableEnumName = Enum.GetName(typeof(TableNames), tableType);
         bool insertOneTableOneTime = BulkInsertSettings.DebugTables.Contains(tableEnumName, StringComparer.OrdinalIgnoreCase);
         if (!insertOneTableOneTime)
         {
             insertBulk = BulkInsertSettings.BulkMaxRows;
         }

         if (DatabaseType == DbType.SQLServer)
         {
            DataTable dtOneRecord = dt.Clone();
            DataRow newRow;
            int insertedRowCount = 0;
            int currentRecord = 0;
            int totalRecord = dt.Rows.Count;

            int projectId = 0;
            
            foreach (DataRow row in dt.Rows)
            {
               currentRecord++;

               // Rewrites the project id in dt's own rows. A missing or non-negative value becomes
               // ProjectId and a negative one becomes -ProjectId; with ProjectId 7, 12 becomes 7
               // and -3 becomes -7.
               if (needProjectIdHandling)
               {
                  projectId = 0;
                  if (!row.IsNull("project_id"))
                  {
                     projectId = (int)row["project_id"];
                  }
                  if (0 <= projectId)
                  {
                     row["project_id"] = ProjectId;
                  }
                  else
                  {
                     row["project_id"] = -ProjectId;
                  }
               }

               if (needProjectIdHandling2)
               {
                  projectId = 0;
                  if (!row.IsNull("ProjectId"))
                  {
                     projectId = (int)row["ProjectID"];
                  }
                  if (0 <= projectId)
                  {
                     row["ProjectID"] = ProjectId;
                  }
                  else
                  {
                     row["ProjectID"] = -ProjectId;
                  }
               }

               // Copying by ItemArray works because dtOneRecord is a clone with the same column
               // order.
               newRow = dtOneRecord.NewRow();
               newRow.ItemArray = row.ItemArray;
               dtOneRecord.Rows.Add(newRow);

               insertedRowCount++;
               if (insertedRowCount >= insertBulk)
               {
                  // A false result ends the method; rows from earlier batches stay inserted and
                  // their IDs stay in dtIds.
                  if (!_InsertTable(dtOneRecord, tableType, ref dtIds))
                     return false;
                  
                  if (setProgressBar != null && totalRecord > 0)
                  {
                     setProgressBar(100 * currentRecord / totalRecord);
                  }

                  dtOneRecord.Clear();
                  insertedRowCount = 0;
               }
            }

            if (!_InsertTable(dtOneRecord, tableType, ref dtIds))
               return false;

            if (setProgressBar != null && totalRecord > 0)
            {
               setProgressBar(100 * currentRecord / totalRecord);
            }

            return true;
         }

         return false;
      }

       /// <summary>
       /// Inserts one batch of records and appends the returned record IDs to dtIds.
       /// </summary>
       bool _InsertTable(DataTable dt, TableNames tableType, ref DataTable dtIds)
       {
           // Only a batch with an id column can be routed to the InsertR procedure.
           bool needIdHandling = dt.Columns.Contains("id");

           Initialize();

           string tableEnumName = Enum.GetName(typeof(TableNames), tableType);
           bool insertOneTableOneTime = BulkInsertSettings.DebugTables.Contains(tableEnumName, StringComparer.OrdinalIgnoreCase);

           if (DatabaseType == DbType.SQLServer)
           {
               List<object> parameters = new List<object>();

               parameters.Add("@inputTable");
               parameters.Add(dt);

               int cmdTimeout = 0; // indefinite timeout
               if (0 < BulkInsertSettings.BulkTimeoutFactorRowsPerSecond)
               {
                   cmdTimeout = (dt.Rows.Count / BulkInsertSettings.BulkTimeoutFactorRowsPerSecond) + 1;
                   if (cmdTimeout < 30)
                   {
                       cmdTimeout = 30; // minimum 30 sec
                   }
               }

               ErrorLog.OutDB(Enum.GetName(typeof(TableNames), tableType), "row count = " + dt.Rows.Count + " allowed timeout = " + cmdTimeout, true);

               // The procedure name is Insert, then the enum name, then Table; with ReverseInsert
               // and an id column, Insert becomes InsertR.
               string strInsertTable = "Insert" + tableEnumName + "Table";
               if (needIdHandling && ReverseInsert)
               {
                  strInsertTable = "InsertR" + tableEnumName + "Table";
               }

               var cmdInsert = PrepareStoredProcCommand(strInsertTable, parameters);
               cmdInsert.CommandTimeout = cmdTimeout;
               DataTable dtReturn = null;

               try
               {
                  dtReturn = ExecuteCommand(cmdInsert);
               }
               catch (Exception ex)
               {
                  // For debug tables the batch holds one row, so the message box lists that row's
                  // column names and values next to the error. In every case the exception is
                  // rethrown to the caller.
                  if (insertOneTableOneTime)
                  {
                     string strErrorInfo = string.Empty;
                     if (dt.Rows.Count > 0)
                     {
                        var arrayValues = dt.Rows[0].ItemArray;
                        if (arrayValues.Length == dt.Columns.Count)
                        {
                           StringBuilder sb = new StringBuilder();
                           for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
                           {
                              string sInfo = string.Format("{0} = {1}\n", dt.Columns[columnIndex].ColumnName, arrayValues[columnIndex].ToString());
                              sb.Append(sInfo);
                           }
                           strErrorInfo = sb.ToString();
                        }
                     }

                     MsgBox.Show(string.Format("{0}\n\nTable:{1}\n\nData:\n{2}\n\n", ex.Message, tableEnumName, strErrorInfo));
                  }
                  throw ex;
               }

               // The first batch fixes dtIds' schema from the procedure's result, and later
               // batches append their rows, so every batch must return the same columns.
               if (dtIds == null)
               {
                  dtIds = dtReturn.Clone();
               }
               foreach (DataRow newRow in dtReturn.Rows)
               {
                  var row = dtIds.NewRow();
                  row.ItemArray = newRow.ItemArray;
                  dtIds.Rows.Add(row);
               }

               return true;
           }

           return false;
       }

       public bool UpdateTable(DataTable dt, TableNames tableType, out DataTable dtIds)
       {
           dtIds = null;

           if (DatabaseType != DbType.SQLServer)
           {
               return false;
           }

           if (dt == null || dt.Rows.Count == 0)
           {
               return true;
           }

           // Sends the shaped table in BulkMaxRows batches like InsertTable but does not rewrite
           // project ids. A false batch result ends the method, and exceptions from ExecuteCommand
           // propagate.
           CheckInsertTableType(dt, tableType);

           Initialize();

           if (DatabaseType == DbType.SQLServer)
           {
               DataTable dtOneRecord = dt.Clone();
               DataRow newRow;
               int insertedRowCount = 0;
               int currentRecord = 0;
               int totalRecord = dt.Rows.Count;
              
               foreach (DataRow row in dt.Rows)
               {
                   currentRecord++;

                   newRow = dtOneRecord.NewRow();
                   newRow.ItemArray = row.ItemArray;
                   dtOneRecord.Rows.Add(newRow);

                   insertedRowCount++;
                   if (insertedRowCount >= BulkInsertSettings.BulkMaxRows)
                   {
                       if (!_UpdateTable(dtOneRecord, tableType, ref dtIds))
                           return false;

                       if (setProgressBar != null && totalRecord > 0)
                       {
                           setProgressBar(100 * currentRecord / totalRecord);
                       }

                       dtOneRecord.Clear();
                       insertedRowCount = 0;
                   }
               }

               if (!_UpdateTable(dtOneRecord, tableType, ref dtIds))
                   return false;

               if (setProgressBar != null && totalRecord > 0)
               {
                   setProgressBar(100 * currentRecord / totalRecord);
               }

               return true;
           }

           return false;
       }

       bool _UpdateTable(DataTable dt, TableNames tableType, ref DataTable dtIds)
       {
           if (dtIds != null)
           {
               dtIds.Clear();
           }

           Initialize();

           if (DatabaseType == DbType.SQLServer)
           {
               DataTable dtFieldNames = new DataTable();
               dtFieldNames.Columns.Add("Value", typeof(string));

               List<string> updateFields = null;
               // The handler may pick the columns to update for this table type. If it returns
               // false or is not set, every column except id, in any letter case, is updated.
               if (updateFieldControlHandler != null)
               {
                   if (!updateFieldControlHandler(tableType, out updateFields))
                   {
                       updateFields = null; // if error, set back to null
                   }
               }

               if (updateFields == null)
               {
                   updateFields = new List<string>();
                   foreach (DataColumn col in dt.Columns)
                   {
                       if (col.ColumnName.Equals("id", StringComparison.OrdinalIgnoreCase))
                           continue;

                       // Update all except for id.
                       updateFields.Add(col.ColumnName);
                   }
               }

               // The field list goes to the procedure as a one-column table named Value, one row
               // per field, passed as @fieldNameTable beside the data in @inputTable.
               foreach (string sField in updateFields)
               {
                   DataRow dr = dtFieldNames.NewRow();
                   dr[0] = sField;
                   dtFieldNames.Rows.Add(dr);
               }

               List<object> parameters = new List<object>();
               parameters.Add("@inputTable");
               parameters.Add(dt);
               parameters.Add("@fieldNameTable");
               parameters.Add(dtFieldNames);

               int cmdTimeout = 0; // indefinite timeout
               if (0 < BulkInsertSettings.BulkTimeoutFactorRowsPerSecond)
               {
                   cmdTimeout = (dt.Rows.Count / BulkInsertSettings.BulkTimeoutFactorRowsPerSecond) + 1;
                   if (cmdTimeout < 30)
                   {
                       cmdTimeout = 30; // minimum 30 sec
                   }
               }

               ErrorLog.OutDB(Enum.GetName(typeof(TableNames), tableType), "row count = " + dt.Rows.Count + " allowed timeout = " + cmdTimeout, true);

               // Calls Update, then the enum name, then Table. The result set is not read, and
               // errors propagate to the caller.
               var cmdUpdate = PrepareStoredProcCommand("Update" + Enum.GetName(typeof(TableNames), tableType) + "Table", parameters);
               cmdUpdate.CommandTimeout = cmdTimeout;

               ExecuteCommand(cmdUpdate);
               return true;
           }

           return false;
       }

       public bool DeleteTable(DataTable dt, TableNames tableType)
       {
           if (DatabaseType != DbType.SQLServer)
           {
               return false;
           }

           if (dt == null || dt.Rows.Count == 0)
           {
               return true;
           }

           // Without an id column nothing is deleted and false is returned.
           if (!dt.Columns.Contains("id"))
           {
               return false; // error
           }

           // Shapes dt to the shared ID table type, whatever the table being deleted.
           CheckInsertTableType(dt, TableNames.ID);

           Initialize();

           if (DatabaseType == DbType.SQLServer)
           {
               List<object> parameters = new List<object>();

               parameters.Add("@inputTable");
               parameters.Add(dt);

               // Calls Delete, then the enum name, then Table, with dt as @inputTable; exceptions
               // propagate.
               ExecuteCommand(PrepareStoredProcCommand("Delete" + Enum.GetName(typeof(TableNames), tableType) + "Table", parameters));
               return true;
           }

           return false;
       }
   }
}
