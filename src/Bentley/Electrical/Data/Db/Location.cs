/*
 * Carries one location row with the same IsEnclosure and EnclosureAlias fields as Installation,
 * plus an optional installation_id and the required project_id.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class Location : IElectricalDbType
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public String anum { get; set; }
        public Int32? installation_id { get; set; }
        public Boolean? IsEnclosure { get; set; }
        public String EnclosureAlias { get; set; }
        public Int32 project_id { get; set; }
    }
}
