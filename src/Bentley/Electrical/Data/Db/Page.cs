/*
 * Carries one page row with document_id, pageFormat_id and project_id required, and
 * installation_id, Location_id, drawingFile_id and scale optional. date_created and date_modify
 * are non-nullable DateTime, so on a new instance they read as DateTime.MinValue rather than null.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.Common;
using BRISATIX.ECAD.DAL;
using Bentley.Electrical.Data;

namespace Bentley.Electrical.Data.Db
{
    public class Page : IElectricalDbType
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public Int32? installation_id { get; set; }
        public Int32? Location_id { get; set; }
        public Int32 document_id { get; set; }
        public String pageMode { get; set; }
        public String fileName { get; set; }
        public DateTime date_created { get; set; }
        public Int32 pageFormat_id { get; set; }
        public String titleblock { get; set; }
        public Double? scale { get; set; }
        public String username { get; set; }
        public String state { get; set; }
        public DateTime date_modify { get; set; }
        public Int32? drawingFile_id { get; set; }
        public Int32 project_id { get; set; }
    }
}
