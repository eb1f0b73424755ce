using System.Collections.Generic;
using System.Data;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// The DataTable shapes of the project database: for each ECTTYPE_ENUM name the columns of its
    /// Create&lt;name&gt; view, read once per database and handed out as empty copies.
    /// </summary>
    public class CreateTableStru
    {
        private static readonly Dictionary<IDBProject, CreateTableStru> s_instances = new Dictionary<IDBProject, CreateTableStru>();

        /// <summary>
        /// Database tables whose ECTTYPE_ENUM name differs from the table name.
        /// </summary>
        private static readonly Dictionary<string, string> s_mapNames = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "PartNumber", "PartNo" },
            { "Device_PartNumber", "DevicePartNo" },
        };

        private readonly IDBProject m_db;
        private readonly Dictionary<string, DataTable> m_tables = new Dictionary<string, DataTable>();

        private CreateTableStru(IDBProject db)
        {
            m_db = db;
        }

        public static CreateTableStru GetInstance(IDBProject db)
        {
            lock (s_instances)
            {
                CreateTableStru instance;
                if (!s_instances.TryGetValue(db, out instance))
                {
                    instance = new CreateTableStru(db);
                    s_instances[db] = instance;
                }
                return instance;
            }
        }

        public static string GetMapName(string table)
        {
            string mapName;
            return s_mapNames.TryGetValue(table, out mapName) ? mapName : table;
        }

        public DataTable GetCreateTable(string mapName)
        {
            DataTable shape;
            if (!m_tables.TryGetValue(mapName, out shape))
            {
                shape = m_db.GetTableBySQL2("SELECT * FROM Create" + mapName + " WHERE 1 = 0");
                m_tables[mapName] = shape;
            }
            DataTable table = shape.Clone();
            table.TableName = mapName;
            return table;
        }
    }
}
