/*
 * Carries one pairing of node1_id with node2_id, plus an optional movetype and the project_id; it
 * has no id property of its own.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class Parent_Child : IElectricalDbType
    {
        public Int32 node1_id { get; set; }
        public Int32 node2_id { get; set; }
        public Int32? movetype { get; set; }
        public Int32 project_id { get; set; }
    }
}
