using System.Xml;

namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Converter of the elements of a tag file from one format version to the next.
    /// </summary>
    public interface XmlConversionHandler
    {
        /// <summary>Converts the element (its name and attributes) in place.</summary>
        void Convert(XmlElement element);
    }
}
