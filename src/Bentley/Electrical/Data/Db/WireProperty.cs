/*
 * Holds one wire property record of a project database table as plain settable properties: two
 * integers, id and project_id, and string values, with no logic of its own.
 */
using System;

namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// Row shape for a wire property record: the values given to the wires of one kind.
    /// </summary>
    public class WireProperty : IElectricalDbType
    {
        public Int32 id { get; set; }
        public string gauge { get; set; }
        public string color { get; set; }
        /// <summary>
        /// Voltage and line current are strings like the other values, so any number in them is
        /// held as text.
        /// </summary>
        public string voltage { get; set; }
        public string linecurrent { get; set; }
        public string lineuse { get; set; }
        public string type { get; set; }
        public string partnumber { get; set; }
        public string user1 { get; set; }
        public string user2 { get; set; }
        public string user3 { get; set; }
        public string user4 { get; set; }
        public string user5 { get; set; }
        public string user6 { get; set; }
        public string user7 { get; set; }
        public string user8 { get; set; }
        public string user9 { get; set; }
        public string user10 { get; set; }
        /// <summary>
        /// TableColumn maps both project_id and projectid to a database column named project_id.
        /// </summary>
        public Int32 project_id { get; set; }
    }
}
