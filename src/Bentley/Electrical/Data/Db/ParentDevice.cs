/*
 * Carries one parent device row. Unlike Location, installation_id and location_id are required
 * Int32 here, and ismanual and saveflag are plain Int32 values, not Boolean.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class ParentDevice : IElectricalDbType
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public String anum { get; set; }
        public Int32 ismanual { get; set; }
        public Int32 installation_id { get; set; }
        public Int32 location_id { get; set; }
        public String userflag { get; set; }
        public Int32 project_id { get; set; }
        public Int32 saveflag { get; set; }
    }
}
