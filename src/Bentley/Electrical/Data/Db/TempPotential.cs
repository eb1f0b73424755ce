
/*
 * Plain data record with an id, a project_id and nullable refid.
 */
namespace Bentley.Electrical.Data.Db
{
    public class TempPotential : IElectricalDbType
    {
        public int id { get; set; }
        public int project_id { get; set; }
        public int? refid { get; set; }
    }
}
