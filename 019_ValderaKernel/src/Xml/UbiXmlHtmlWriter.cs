using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Valdera.Kernel.Xml
{
    /// <summary>
    /// Writes an XML document as HTML: an element without content is closed by an end tag
    /// ("&lt;div&gt;&lt;/div&gt;"), except the void elements of HTML ("&lt;br /&gt;"); the XML
    /// declaration is written only when WriteXmlHeader is set (a page fragment sent as XML).
    /// </summary>
    public class UbiXmlHtmlWriter : XmlTextWriter
    {
        private static readonly HashSet<string> _voidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        private readonly Stack<Element> _elements = new Stack<Element>();
        private readonly Encoding _encoding;
        private Formatting _formatting;
        private bool _started;
        private bool _anyElement;

        public UbiXmlHtmlWriter(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
            _encoding = encoding;
        }

        /// <summary>
        /// True to write the XML declaration before the first element.
        /// </summary>
        public bool WriteXmlHeader { get; set; }

        /// <summary>
        /// Indented or not; a full indent writer indents every element itself.
        /// </summary>
        public new Formatting Formatting
        {
            get { return _formatting; }
            set
            {
                _formatting = value;
                base.Formatting = FullIndent ? Formatting.None : value;
            }
        }

        /// <summary>
        /// True when every element and text goes on a line of its own when indented, mixed
        /// content included.
        /// </summary>
        protected virtual bool FullIndent
        {
            get { return false; }
        }

        public override void WriteStartDocument()
        {
            if (WriteXmlHeader)
            {
                base.WriteStartDocument();
                _started = true;
            }
        }

        public override void WriteStartDocument(bool standalone)
        {
            WriteStartDocument();
        }

        /// <summary>
        /// The declaration a document holds is written only when WriteXmlHeader is set.
        /// </summary>
        public override void WriteProcessingInstruction(string name, string text)
        {
            if (name == "xml")
            {
                if (WriteXmlHeader && !_started)
                {
                    base.WriteProcessingInstruction(name, text);
                    _started = true;
                }
                return;
            }
            base.WriteProcessingInstruction(name, text);
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            if (WriteXmlHeader && !_started)
            {
                base.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + _encoding.WebName + "\"");
                _started = true;
            }
            if (_elements.Count > 0)
            {
                _elements.Peek().HasContent = true;
            }
            Indent();
            base.WriteStartElement(prefix, localName, ns);
            _elements.Push(new Element(localName));
            _anyElement = true;
        }

        /// <summary>
        /// Closes the element by an end tag, unless it is a void element.
        /// </summary>
        public override void WriteEndElement()
        {
            Element element = _elements.Count > 0 ? _elements.Peek() : null;
            if (element != null && _voidElements.Contains(element.Name))
            {
                _elements.Pop();
                base.WriteEndElement();
                return;
            }
            WriteFullEndElement();
        }

        public override void WriteFullEndElement()
        {
            Element element = _elements.Count > 0 ? _elements.Pop() : null;
            if (element != null && element.HasContent)
            {
                Indent();
            }
            base.WriteFullEndElement();
        }

        public override void WriteString(string text)
        {
            if (WriteState == WriteState.Attribute)
            {
                base.WriteString(text);
                return;
            }
            if (_elements.Count > 0)
            {
                _elements.Peek().HasContent = true;
            }
            Indent();
            base.WriteString(text);
        }

        /// <summary>
        /// A new line and two spaces a level, for a full indent writer that is indented (not
        /// before the first element).
        /// </summary>
        private void Indent()
        {
            if (FullIndent && _formatting == Formatting.Indented && _anyElement)
            {
                base.WriteWhitespace(Environment.NewLine + new string(' ', 2 * _elements.Count));
            }
        }

        private sealed class Element
        {
            public Element(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public bool HasContent { get; set; }
        }
    }
}
