/*
 * Stores one named attribute of a symbol, linked to it by symbol_id and to its project.
 */
namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// 符号属性
    /// </summary>
    public class SymbolAttribute : IElectricalDbType
    {
        public int id { get; set; }
        public string name { get; set; }
        public int symbol_id { get; set; }
        /// <summary>
        /// 类型常量
        /// </summary>
        public string type { get; set; }
        public string value { get; set; }
        public string lanno { get; set; }
        public string subType { get; set; }
        /// <summary>
        /// A byte rather than a bool, so it can hold any value from 0 to 255.
        /// </summary>
        public byte visible { get; set; }
        public int project_id { get; set; }
    }
}
