/*
 * Stores one wire number text row, linked by ids to an installation, location, page, logical line
 * and project, with two drawing handles.
 */
namespace Bentley.Electrical.Data.Db
{
    public class WireNoText : IElectricalDbType
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// An int rather than a bool, so any integer can be stored here.
        /// </summary>
        public int IsManual { get; set; }
        public string tag { get; set; }
        public string anum { get; set; }
        public string branchlabel { get; set; }
        public int installation_id { get; set; }
        public int location_id { get; set; }
        public int page_id { get; set; }
        public string handle { get; set; }
        public string handle2 { get; set; }
        public int logicalline_id { get; set; }
        public int project_id { get; set; }
    }
}
