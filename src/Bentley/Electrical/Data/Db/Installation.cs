/*
 * Carries one installation row. IsEnclosure is a nullable Boolean, so an unset value differs from
 * false, and EnclosureAlias is a string that may be null.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class Installation : IElectricalDbType
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public String anum { get; set; }
        public Boolean? IsEnclosure { get; set; }
        public String EnclosureAlias { get; set; }
        public Int32 project_id { get; set; }
    }
}
