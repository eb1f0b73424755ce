/*
 * Plain database row for a page branch: two required cp ids, optional page, potential and group
 * links, a project id and an optional refid.
 */
namespace Bentley.Electrical.Data.Db
{
    public class PageBranch : IElectricalDbType
    {
        public int id { get; set; }
        public int? PagePotential_id { get; set; }
        public int? page_id { get; set; }
        public int cp1_id { get; set; }
        public int cp2_id { get; set; }
        public int? group_index { get; set; }
        public int? isforce { get; set; }
        public int project_id { get; set; }
        public int? refid { get; set; }
    }
}
