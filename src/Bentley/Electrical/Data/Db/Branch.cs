/*
 * Carries one row joining cp1_id and cp2_id within project_id. group_index, potential_id, isforce,
 * page_id, wirenotext_id and wireproperty_id are Int32? and may be null; id, both cp ids and
 * project_id are always set.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class Branch : IElectricalDbType
    {
        public Int32 id { get; set; }
        public Int32? group_index { get; set; }
        public Int32? potential_id { get; set; }
        public Int32 cp1_id { get; set; }
        public Int32 cp2_id { get; set; }
        public Int32? isforce { get; set; }
        public Int32? page_id { get; set; }
        public Int32 project_id { get; set; }
        public Int32? wirenotext_id { get; set; }
        public Int32? wireproperty_id { get; set; }
    }
}
