/*
 * Records one connection point of a symbol, linked by symbol_id and optionally to a page
 * potential, with coordinates, entity handle and stored configuration data.
 */
namespace Bentley.Electrical.Data.Db
{
    public class SymbolCP : IElectricalDbType
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Nullable, so a connection point may have no stored position.
        /// </summary>
        public double? x { get; set; }
        public double? y { get; set; }
        public string type { get; set; }
        public int symbol_id { get; set; }
        public string entHandle { get; set; }
        /// <summary>
        /// 1位接线路的配置文件名和后缀
        /// </summary>
        public string config { get; set; }

        public int? PagePotential_id { get; set; }
        /// <summary>
        /// 1位接线路保存的xmldata的数据内容
        /// </summary>
        public string xmldata { get; set; }
        public int project_id { get; set; }
    }
}
