/*
 * Holds the standard XML namespace URIs and the xmlns prefix as compile-time constants.
 */
namespace PelteMex.Core
{
    /// <summary>
    /// Well known XML namespace URIs and prefixes.
    /// </summary>
    public static class XmlNamespaces
    {
        public const string Xml = "http://www.w3.org/XML/1998/namespace";
        /// <summary>
        /// The reserved namespace for xmlns attributes themselves, which is different from the Xml
        /// namespace above.
        /// </summary>
        public const string XmlNs = "http://www.w3.org/2000/xmlns/";
        public const string XmlNsPrefix = "xmlns";
        public const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        public const string Xsd = "http://www.w3.org/2001/XMLSchema";
    }
}
