/*
 * Carries the same cp1_id, cp2_id, IsRacewayResult and project_id values as ForceConnection, but
 * without line_id or cable_id.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class ForceConnection_GroupIndex : IElectricalDbType
    {
        public Int32 id { get; set; }
        public Int32 cp1_id { get; set; }
        public Int32 cp2_id { get; set; }
        public Int32 IsRacewayResult { get; set; }
        public Int32 project_id { get; set; }
    }
}
