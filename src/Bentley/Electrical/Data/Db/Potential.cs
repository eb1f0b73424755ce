/*
 * Holds one potential record keyed by id and project_id, owning a list of wire number texts that
 * starts empty.
 */
using System.Collections.Generic;

namespace Bentley.Electrical.Data.Db
{
    /// <summary>
    /// 添加线路等功能时候用到并且是独立与其他表的
    /// </summary>
    public class Potential : IElectricalDbType
    {
        public Potential()
        {
            m_wireNoTexts = new List<WireNoText>();
        }
        public int id { get; set; }
        private List<WireNoText> m_wireNoTexts;
        /// <summary>
        /// Getter only, so callers change the list in place; it is never null, since only the
        /// constructor sets the field.
        /// </summary>
        public List<WireNoText> WireNoTexts
        {
            get
            {
                return m_wireNoTexts;
            }
        }
        public int project_id
        {
            get;
            set;
        }
    }
}
