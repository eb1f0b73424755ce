/*
 * Carries one line row on page_id with coordinates x1, y1, x2 and y2 as Double. It has optional
 * potential_id, branch_id, PagePotential_id, PageBranch_id, wireproperty_id, cable_id and color,
 * and string attributes such as type, style, handle and layer. bias, mod, rightabout and
 * project_id are required and have no nullable form.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class LogicalLine : IElectricalDbType
    {
        public Int32 id { get; set; }
        public Double x1 { get; set; }
        public Double y1 { get; set; }
        public Double x2 { get; set; }
        public Double y2 { get; set; }
        public Int32 page_id { get; set; }
        public Int32? potential_id { get; set; }
        public Int32? branch_id { get; set; }
        public Int32? PagePotential_id { get; set; }
        public Int32? PageBranch_id { get; set; }
        public Int32? wireproperty_id { get; set; }
        public Int32? cable_id { get; set; }
        public String type { get; set; }
        public String drawingmode { get; set; }
        public String style { get; set; }
        public Int32? color { get; set; }
        public String handle { get; set; }
        public Int32 bias { get; set; }
        public String layer { get; set; }
        public Int32 project_id { get; set; }
        public Int32 mod { get; set; }
        public Boolean rightabout { get; set; }
    }
}
