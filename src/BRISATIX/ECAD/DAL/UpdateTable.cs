/*
 * Flattens a set of source DataRows into a fixed-layout staging table whose columns are generic
 * typed slots, and records which mapped database column each slot carries. FillUpdateDataTable
 * sorts the source columns by data type into 1-based slot lists, drops excluded columns,
 * optionally moves the primary key into slot 1, and copies each row through SetRow. updateDTStruc
 * then turns each slot list into a semicolon-separated string of mapped names plus a count through
 * GetNames. Slot numbering is the shared contract: slot k of a type list fills column "intk",
 * "floatk" or "strk" and is the k-th name in the matching string.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using BRISATIX.ECAD.DAL;

namespace BRISATIX.ECAD.DAL
{
    public class UpdateTable
    {
        /// <summary>
        /// Type codes used both as keys of the per-type slot dictionaries and as the selector in
        /// SetRow; the value 3 is also written as a bare literal in several places below, so those
        /// must stay equal to dtString.
        /// </summary>
        const int dtInt = 0;
        const int dtFloat = 1;
        const int dtString = 3;

        public static DataTable NewUpdateTable()
        {
            // Each call builds a fresh table with 25 int, 16 double and 64 string columns. These
            // widths cap how many source columns of each kind one update can carry, because SetRow
            // addresses slots by column name and a slot past the last one has no column.
            return new DataTable()
            {
                Columns = 
                {
                    { "int1", typeof(int) },
                    { "int2", typeof(int) },
                    { "int3", typeof(int) },
                    { "int4", typeof(int) },
                    { "int5", typeof(int) },
                    { "int6", typeof(int) },
                    { "int7", typeof(int) },
                    { "int8", typeof(int) },
                    { "int9", typeof(int) },
                    { "int10", typeof(int) },
                    { "int11", typeof(int) },
                    { "int12", typeof(int) },
                    { "int13", typeof(int) },
                    { "int14", typeof(int) },
                    { "int15", typeof(int) },
                    { "int16", typeof(int) },
                    { "int17", typeof(int) },
                    { "int18", typeof(int) },
                    { "int19", typeof(int) },
                    { "int20", typeof(int) },
                    { "int21", typeof(int) },
                    { "int22", typeof(int) },
                    { "int23", typeof(int) },
                    { "int24", typeof(int) },
                    { "int25", typeof(int) },
                    { "float1", typeof(double) },
                    { "float2", typeof(double) },
                    { "float3", typeof(double) },
                    { "float4", typeof(double) },
                    { "float5", typeof(double) },
                    { "float6", typeof(double) },
                    { "float7", typeof(double) },
                    { "float8", typeof(double) },
                    { "float9", typeof(double) },
                    { "float10", typeof(double) },
                    { "float11", typeof(double) },
                    { "float12", typeof(double) },
                    { "float13", typeof(double) },
                    { "float14", typeof(double) },
                    { "float15", typeof(double) },
                    { "float16", typeof(double) },
                    { "str1", typeof(string) },
                    { "str2", typeof(string) },
                    { "str3", typeof(string) },
                    { "str4", typeof(string) },
                    { "str5", typeof(string) },
                    { "str6", typeof(string) },
                    { "str7", typeof(string) },
                    { "str8", typeof(string) },
                    { "str9", typeof(string) },
                    { "str10", typeof(string) },
                    { "str11", typeof(string) },
                    { "str12", typeof(string) },
                    { "str13", typeof(string) },
                    { "str14", typeof(string) },
                    { "str15", typeof(string) },
                    { "str16", typeof(string) },
                    { "str17", typeof(string) },
                    { "str18", typeof(string) },
                    { "str19", typeof(string) },
                    { "str20", typeof(string) },
                    { "str21", typeof(string) },
                    { "str22", typeof(string) },
                    { "str23", typeof(string) },
                    { "str24", typeof(string) },
                    { "str25", typeof(string) },
                    { "str26", typeof(string) },
                    { "str27", typeof(string) },
                    { "str28", typeof(string) },
                    { "str29", typeof(string) },
                    { "str30", typeof(string) },
                    { "str31", typeof(string) },
                    { "str32", typeof(string) },
                    { "str33", typeof(string) },
                    { "str34", typeof(string) },
                    { "str35", typeof(string) },
                    { "str36", typeof(string) },
                    { "str37", typeof(string) },
                    { "str38", typeof(string) },
                    { "str39", typeof(string) },
                    { "str40", typeof(string) },
                    { "str41", typeof(string) },
                    { "str42", typeof(string) },
                    { "str43", typeof(string) },
                    { "str44", typeof(string) },
                    { "str45", typeof(string) },
                    { "str46", typeof(string) },
                    { "str47", typeof(string) },
                    { "str48", typeof(string) },
                    { "str49", typeof(string) },
                    { "str50", typeof(string) },
                    { "str51", typeof(string) },
                    { "str52", typeof(string) },
                    { "str53", typeof(string) },
                    { "str54", typeof(string) },
                    { "str55", typeof(string) },
                    { "str56", typeof(string) },
                    { "str57", typeof(string) },
                    { "str58", typeof(string) },
                    { "str59", typeof(string) },
                    { "str60", typeof(string) },
                    { "str61", typeof(string) },
                    { "str62", typeof(string) },
                    { "str63", typeof(string) },
                    { "str64", typeof(string) }
                }
            };
        }

        /// <summary>
        /// Joins the mapped names of a 1-based slot list in slot order, each followed by a
        /// semicolon, and reports the count through cnt; two slots give a string like "a;b;" with
        /// cnt 2. A null list gives null and cnt 0.
        /// </summary>
        static string GetNames(TableColumn map, Dictionary<int, string> names, ref int cnt)
        {
            StringBuilder strColumns = new StringBuilder();
            cnt = 0;

            if (names == null)
                return null;

            // Reads key i + 1 for each position, so the keys must be exactly 1..Count, which the
            // per-type counters in FillUpdateDataTable ensure.
            for (int i = 0; i < names.Keys.Count; i++)
            {
                strColumns.Append(map[names[i + 1]]);
                strColumns.Append(";");
                cnt++;
            }
            return strColumns.ToString();
        }

        /// <summary>
        /// Copies one source row into the staging row, writing source column names[k] into slot k
        /// of the given type. String values have each single quote doubled, and a DBNull becomes an
        /// empty string through ToString.
        /// </summary>
        static void SetRow(DataRow drSrc, DataRow drDest, Dictionary<int, string> names, int type, int saveflag)
        {
            for (int i = 0; i < names.Keys.Count; i++)
            {
                if (type == dtInt)
                {
                    // A column named saveflag is not copied from the source; the caller's saveflag
                    // value is written into its int slot instead.
                    if (names[i + 1] == "saveflag")
                    {
                        drDest[string.Format("int{0}", i + 1)] = saveflag;
                        continue;
                    }
                    drDest[string.Format("int{0}", i + 1)] = drSrc[names[i + 1]];
                }
                else if (type == dtFloat)
                    drDest[string.Format("float{0}", i + 1)] = drSrc[names[i + 1]];
                else if (type == dtString)
                    drDest[string.Format("str{0}", i + 1)] = drSrc[names[i + 1]].ToString().Replace("'", "''");
                else
                    continue;
            }
        }

        /// <summary>
        /// Builds the staging table for the given rows and returns it with its slot-name strings,
        /// or null when there are no rows. forAdded marks inserts; for updates with a named key,
        /// the key column is moved to slot 1 of its type so it can be found at a fixed place.
        /// </summary>
        public static updateDTStruc FillUpdateDataTable(IDBProject dbProj, IEnumerable<DataRow> idr, string table, string primaryKeyName,
            List<string> excludeColsLower, bool isPrimaryKeyInt, bool forAdded, int saveflag)
        {
            // Lowercased once here so the later comparisons against mapped names use a single
            // casing; a null key name stays null and turns off the key reordering below.
            primaryKeyName = primaryKeyName == null ? primaryKeyName : primaryKeyName.ToLower();
            // An empty row set returns null before any map or table structure is loaded.
            if (idr.Count() <= 0) return null;
            TableColumn map = TablesColumns.getTableAttMaps(table);

            string mapName = CreateTableStru.GetMapName(table);            // table name in mapfile
            // The table structure from the map file is passed to GetExcludeColumns together with
            // the source columns; excludeColsLower goes by reference, so that call may replace the
            // caller's list.
            DataTable createTab = CreateTableStru.GetInstance(dbProj).GetCreateTable(mapName.ToLower());   // table structure in mapfile

            DataTable dt = NewUpdateTable();
            // Outer key is the type code, inner dictionary maps a 1-based slot number to a
            // lowercased source column name.
            Dictionary<int, Dictionary<int, string>> dicColumns = new Dictionary<int, Dictionary<int, string>>();
            // Counters start at 1 and rise only when a column is kept, so each type's slots stay
            // contiguous whatever columns are skipped.
            int in_nCnt = 1;
            int in_fCnt = 1;
            int in_sCnt = 1;

            /*  获得idr的列名（查询出来的列名） */
            DataColumnCollection colsSrcTab = idr.First().Table.Columns;

            /*  加载需要从更新中排除字段*/
            map.GetExcludeColumns(colsSrcTab, createTab.Columns, ref excludeColsLower);
            // The source columns are taken from the first row's table, so all rows are assumed to
            // share that schema.
            foreach (DataColumn c in colsSrcTab)
            {
                string column = c.ColumnName;       // 列名

                string sColumn = map[c.ColumnName];
                // Exclusion is checked against the lowercased source name, so the list must hold
                // lowercase names.
                if (excludeColsLower != null && excludeColsLower.Contains(column.ToLower())) continue;

                // For inserts with an integer key the key column is left out entirely, matched
                // case-insensitively on its mapped name.
                if (forAdded && isPrimaryKeyInt)
                {
                    if (string.Compare(sColumn, primaryKeyName, true) == 0)
                        continue;
                }

                // Int32 and Byte share the int slots; Guid and DateTime go into string slots via
                // ToString. Columns of any other type are dropped without notice.
                if (c.DataType.Name == "Int32" || c.DataType.Name == "Byte")
                {
                    if (!dicColumns.ContainsKey(dtInt))
                        dicColumns[dtInt] = new Dictionary<int, string>();
                    dicColumns[dtInt][in_nCnt] = column.ToLower();
                    in_nCnt++;
                }
                else if (c.DataType.Name == "Double")
                {
                    if (!dicColumns.ContainsKey(dtFloat))
                        dicColumns[dtFloat] = new Dictionary<int, string>();
                    dicColumns[dtFloat][in_fCnt] = column.ToLower();
                    in_fCnt++;
                }
                else if (c.DataType.Name == "String" || c.DataType.Name == "Guid" || c.DataType.Name == "DateTime")
                {
                    if (!dicColumns.ContainsKey(dtString))
                        dicColumns[3] = new Dictionary<int, string>();
                    dicColumns[dtString][in_sCnt] = column.ToLower();
                    in_sCnt++;
                }
            }

            //将主键放在第一位
            if (!forAdded && primaryKeyName != null)
            {
                // The key goes to the int list or the string list depending on isPrimaryKeyInt.
                // Example: int slots {1:a, 2:pk, 3:x} with pk mapping to the key become {1:pk,
                // 2:a, 3:x} by swapping slots 1 and 2. The lookup fails with an exception if that
                // type has no slots.
                if (isPrimaryKeyInt)
                {
                    if (map[dicColumns[dtInt][1]] != primaryKeyName)
                    {
                        // First throws InvalidOperationException when no slot maps to the key
                        // name; the comparison here is case-sensitive against the lowercased key.
                        int index = dicColumns[dtInt].Where(i => map[i.Value] == primaryKeyName).First().Key;
                        string tmp = dicColumns[dtInt][index];
                        dicColumns[dtInt][index] = dicColumns[dtInt][1];
                        dicColumns[dtInt][1] = tmp;
                    }
                }
                else
                {
                    if (map[dicColumns[dtString][1]] != primaryKeyName)
                    {
                        int index = dicColumns[dtString].Where(i => map[i.Value] == primaryKeyName).First().Key;
                        string tmp = dicColumns[dtString][index];
                        dicColumns[dtString][index] = dicColumns[dtString][1];
                        dicColumns[dtString][1] = tmp;
                    }
                }
            }

            // Each source row yields exactly one staging row, in the same order as idr.
            foreach (DataRow dr in idr)
            {
                DataRow drDest = dt.NewRow();
                if (dicColumns.ContainsKey(dtInt))
                    SetRow(dr, drDest, dicColumns[dtInt], dtInt, saveflag);

                // Only int slots can receive saveflag, so 0 is passed for the other types.
                if (dicColumns.ContainsKey(dtFloat))
                    SetRow(dr, drDest, dicColumns[dtFloat], dtFloat, 0);
                if (dicColumns.ContainsKey(3))
                    SetRow(dr, drDest, dicColumns[dtString], dtString, 0);
                dt.Rows.Add(drDest);
            }
            // The same dicColumns that drove the row copy also produces the name strings, keeping
            // slot order and name order aligned.
            return new updateDTStruc(map, dt, dicColumns);
        }

        /// <summary>
        /// Result bundle: the staging table plus, for each type, the semicolon-terminated mapped
        /// names of the used slots and how many slots that is.
        /// </summary>
        public class updateDTStruc
        {
            public DataTable m_dt;
            /// <summary>
            /// Name strings stay empty and counts stay 0 for any type with no kept columns.
            /// </summary>
            public string m_nNames = "";
            public string m_fNames = "";
            public string m_sNames = "";

            public int m_nCnt;
            public int m_fCnt;
            public int m_sCnt;
            /// <summary>
            /// Counts are written straight into the fields through ref, so m_nCnt, m_fCnt and
            /// m_sCnt always match the number of names in the corresponding string.
            /// </summary>
            public updateDTStruc(TableColumn map, DataTable dt, Dictionary<int, Dictionary<int, string>> dicColumns)
            {
                if (dicColumns.ContainsKey(dtInt))
                    m_nNames = UpdateTable.GetNames(map, dicColumns[dtInt], ref m_nCnt);
                if (dicColumns.ContainsKey(dtFloat))
                    m_fNames = UpdateTable.GetNames(map, dicColumns[dtFloat], ref m_fCnt);
                if (dicColumns.ContainsKey(3))
                    m_sNames = UpdateTable.GetNames(map, dicColumns[dtString], ref m_sCnt);
                m_dt = dt;
            }
        }
    }
}
