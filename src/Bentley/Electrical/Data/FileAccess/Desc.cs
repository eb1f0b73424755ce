/*
 * Holds a description as a phrase id plus free text, both starting as empty strings. Setters store
 * any value, null included, and IsNull is true only when both values are null or empty.
 */
using System.IO;
using Bentley.Electrical.Data.Db;

namespace Bentley.Electrical.Data.FileAccess
{
    public class Desc
    {
        private string m_phraseId = string.Empty;
            private string m_text = string.Empty;
        public Desc()
        {
        }

        public bool IsNull
        {
            get
            {
                return string.IsNullOrEmpty(PhraseId) && string.IsNullOrEmpty(Text);
            }

        }
        public string PhraseId
        {
            get
            {
                return m_phraseId;
            }
            set
            {
                m_phraseId = value;
            }

        }
        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
            }

        }
    }
}
