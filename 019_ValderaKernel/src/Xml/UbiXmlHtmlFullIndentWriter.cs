using System.IO;
using System.Text;

namespace Valdera.Kernel.Xml
{
    /// <summary>
    /// An HTML writer that, indented, puts every element and text on a line of its own.
    /// </summary>
    public class UbiXmlHtmlFullIndentWriter : UbiXmlHtmlWriter
    {
        public UbiXmlHtmlFullIndentWriter(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
        }

        protected override bool FullIndent
        {
            get { return true; }
        }
    }
}
