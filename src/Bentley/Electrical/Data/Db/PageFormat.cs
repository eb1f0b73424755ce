/*
 * Plain database row that pairs a named page format and its settings text with a project and an
 * optional refid.
 */
namespace Bentley.Electrical.Data.Db
{
    public class PageFormat : IElectricalDbType
    {
        public int id { get; set; }
        public string name { get; set; }
        public string settings { get; set; }
        public int project_id { get; set; }
        public int? refid { get; set; }
    }
}
