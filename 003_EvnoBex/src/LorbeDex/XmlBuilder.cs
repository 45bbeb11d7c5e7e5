using System;
using System.Text;

namespace LorbeDex
{
    /// <summary>
    /// Builds an XML message one element a line: the declaration, begin and end tags, and
    /// elements holding one text value. Values are escaped, so a value may itself be an XML
    /// document and comes back whole as the element's inner text.
    /// </summary>
    public class XmlBuilder : IDisposable
    {
        private StringBuilder m_Xml = new StringBuilder();

        public void XML_DECLARATION()
        {
            m_Xml.Append(MU.XML_HEADER);
        }

        public void XML_BEGIN_TAG(string tag)
        {
            m_Xml.Append('<').Append(tag).Append(">\n");
        }

        public void XML_END_TAG(string tag)
        {
            m_Xml.Append("</").Append(tag).Append(">\n");
        }

        public void XML_LINE(string tag, string value)
        {
            m_Xml.Append('<').Append(tag).Append('>');
            foreach (char c in value ?? string.Empty)
            {
                switch (c)
                {
                    case '&': m_Xml.Append("&amp;"); break;
                    case '<': m_Xml.Append("&lt;"); break;
                    case '>': m_Xml.Append("&gt;"); break;
                    default: m_Xml.Append(c); break;
                }
            }
            m_Xml.Append("</").Append(tag).Append(">\n");
        }

        public void XML_LINE(string tag, int value)
        {
            XML_LINE(tag, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public string ToXml()
        {
            return m_Xml.ToString();
        }

        public void Dispose()
        {
            m_Xml.Length = 0;
        }
    }
}
