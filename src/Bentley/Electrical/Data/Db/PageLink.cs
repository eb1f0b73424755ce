/*
 * Plain database row that ties a symbol cp, symbol and device to a parent device, page and
 * project, with optional cable symbol, wirenotext, target cp and page potential references plus a
 * layer and group name.
 */
namespace Bentley.Electrical.Data.Db
{
    public class PageLink : IElectricalDbType
    {
        public int symbolcp_id { get; set; }
        public int symbol_id { get; set; }
        public int device_id { get; set; }
        public int parent_device_id { get; set; }
        public int type { get; set; }
        public string group_name { get; set; }
        public int? cable_symbol_id { get; set; }
        public int? wirenotext_id { get; set; }
        public string layer { get; set; }
        public int? targetcp_id { get; set; }
        public int? pagepotential_id { get; set; }
        public int page_id { get; set; }
        public int project_id { get; set; }
    }
}
