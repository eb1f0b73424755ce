/*
 * Carries one drawing set row: id, name, anum, an optional serialno and its project_id, the column
 * DbCache's Project filter matches on.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class DrawingSet : IElectricalDbType
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public String anum { get; set; }
        public Int32? serialno { get; set; }
        public Int32 project_id { get; set; }
    }
}
