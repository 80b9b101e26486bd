/*
 * XML round trip: Load reads from an XPath-navigable node and Save writes through an XmlWriter.
 */
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.Interfaces
{
    public interface IExportable 
    {
        void Load(IXPathNavigable node);
        void Save(XmlWriter xmlWriter);
    }
}
