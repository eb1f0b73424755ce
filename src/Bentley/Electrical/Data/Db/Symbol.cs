/*
 * Represents one placed symbol row: its kind, name and subtype, position on a page, optional links
 * to a device and field, drawing handle, terminal data and an optional placement transform.
 */
namespace Bentley.Electrical.Data.Db
{
    public class Symbol : IElectricalDbType
    {
        public int id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string subtype { get; set; }
        
       
        public double x { get; set; }
        public double y { get; set; }
        public int page_id { get; set; }
        public string corename { get; set; }
      
        /// <summary>
        /// Nullable, so a symbol need not link to a device or field.
        /// </summary>
        public int? device_id { get; set; }
        public int? field_id { get; set; }
        public string pagecolumn { get; set; }
        public string zone { get; set; }
        public string line_no { get; set; }
        public string drawingmode { get; set; }
      
        public string handle { get; set; }
        public string terminalno { get; set; }
        public string tmlno_anum { get; set; }
        /// <summary>
        /// Scale, mirror and angle are all nullable, so a row may store no transform.
        /// </summary>
        public double? scalex { get; set; }
        public double? scaley { get; set; }
        public int? mirror { get; set; }
        public double? angle { get; set; }
        public int? blkinfo_id { get; set; }
        /// <summary>
        /// A plain int, so it always holds a value, zero by default.
        /// </summary>
        public int saveflag { get; set; }
        public string balloongroup { get; set; }

        public int project_id { get; set; }
    }
}
