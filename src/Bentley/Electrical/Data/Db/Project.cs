/*
 * Describes one project row: its identity, name, template, creator, path, version and guid, with a
 * creation date.
 */
using System;

namespace Bentley.Electrical.Data.Db
{
    public class Project : IElectricalDbType
    {
        public int id { get; set; }
        public string name { get; set; }
        public string anum { get; set; }
        public string templatename { get; set; }
        public string username { get; set; }
        public DateTime date_create { get; set; }
        public string version { get; set; }
        public string prjpath { get; set; }
        public string guid { get; set; }
        /// <summary>
        /// Unlike date_create, these timestamps and the lock flag are nullable, so a row may lack
        /// them.
        /// </summary>
        public DateTime? ModifyTime { get; set; }
        public DateTime? ConnectionBuildTime { get; set; }
        public int? isLock { get; set; }
    }
}
