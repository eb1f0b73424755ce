/*
 * Carries one row linking cp1_id and cp2_id through line_id, with an optional cable_id and a
 * required Int32 IsRacewayResult, scoped by project_id.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class ForceConnection : IElectricalDbType
    {
        public Int32 id { get; set; }
        public Int32 cp1_id { get; set; }
        public Int32 cp2_id { get; set; }
        public Int32 line_id { get; set; }
        public Int32? cable_id { get; set; }
        public Int32 IsRacewayResult { get; set; }
        public Int32 project_id { get; set; }
    }
}
