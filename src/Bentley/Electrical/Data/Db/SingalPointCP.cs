/*
 * Ties a connection point id to a project, with no id of its own.
 */
namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// 单点接线桥接线数据库
    /// </summary>
    public class SingalPointCP : IElectricalDbType
{
       
        public int cp_id { get; set; }
        public int project_id { get; set; }
    }
}
