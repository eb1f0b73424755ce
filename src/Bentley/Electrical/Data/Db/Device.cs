/*
 * Carries one device row with its name, type, tag, parent_device_id and project_id. devinfo_id is
 * the only nullable integer, so it alone may be absent.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class Device : IElectricalDbType
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public Int32 parent_device_id { get; set; }
        public String devicefamily { get; set; }
        public String type { get; set; }
        public Int32? devinfo_id { get; set; }
        public String tag { get; set; }
        public Int32 project_id { get; set; }
    }
}
