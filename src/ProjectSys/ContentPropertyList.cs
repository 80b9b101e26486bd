/*
 * Keeps a record's descriptive properties as strings keyed by the Type enum, read and written
 * through an indexer where null removes an entry. Categories are packed into the single Categories
 * value, joined by semicolons. Load and Save move the entries to and from XML, naming each entry
 * by the enum member's text. A saved name that no longer matches a member is skipped on load.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace ProjectSys
{
    /// <summary>
    /// The descriptive properties of a project, page or other content record: who made it, when
    /// and with what, its description, tags, categories and flags. A property not set reads as an
    /// empty string. Saved as a "properties" element with one "prop" child a value.
    /// </summary>
    public class ContentPropertyList
    {
        /// <summary>
        /// Save writes member names, and Load matches them ignoring case, so these names form the
        /// saved format; the numeric values are never stored.
        /// </summary>
        public enum Type
        {
            Title,
            Description,
            Author,
            Keywords,
            Tags,
            Categories,
            Version,
            Target,
            Type,
            ContentType,
            DocType,
            AppName,
            HelpText,
            CreatedAt,
            CreatedBy,
            CreatedWith,
            CreatedFromFile,
            CreatedFromVersion,
            DateCreated,
            DateModified,
            ModifiedAt,
            ModifiedBy,
            ModifiedWith,
            ModifiedWithApp,
            FromFile,
            FromVersion,
            ProjectFileType,
            ProjectOpenType,
            ProjectOpenWhen,
            AccessNeed,
            NonAccessible,
            CustomPage,
            SuppressPage,
            SmallPageThumbnails,
            EmbedSymbols,
            HasPerfEvents,
            HasScore,
            HasCompletion,
            ProductId,
            ProductUrl,
            ProjectSku,
            ProjectOwner
        }

        private const string XmlNode_Properties = "properties";
        private const string XmlNode_Prop = "prop";
        private const char CategorySeparator = ';';

        /// <summary>
        /// Holds only the properties that have been set; a missing key is what the indexer reports
        /// as an empty string.
        /// </summary>
        private readonly Dictionary<Type, string> _values = new Dictionary<Type, string>();

        public string this[Type type]
        {
            get
            {
                string value;
                return _values.TryGetValue(type, out value) ? value : "";
            }
            set
            {
                // Assigning null removes the entry so it is not saved. Assigning an empty string
                // keeps the entry, and Save writes it with an empty value.
                if (value == null)
                    _values.Remove(type);
                else
                    _values[type] = value;
            }
        }

        public ContentPropertyList Clone()
        {
            // The copy gets its own dictionary with the same entries. Strings are immutable, so
            // later changes to either list don't reach the other.
            ContentPropertyList copy = new ContentPropertyList();
            foreach (KeyValuePair<Type, string> pair in _values)
                copy._values[pair.Key] = pair.Value;
            return copy;
        }

        /// <summary>
        /// Each category is a path such as "Food\Fruit"; empty ones are dropped.
        /// </summary>
        public string[] GetCategories()
        {
            // For example, "Food\Fruit;;Drinks" gives "Food\Fruit" and "Drinks".
            return this[Type.Categories].Split(new[] { CategorySeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetCategories(string[] categories)
        {
            List<string> kept = new List<string>();
            if (categories != null)
            {
                foreach (string category in categories)
                {
                    if (!string.IsNullOrEmpty(category))
                        kept.Add(category);
                }
            }
            // Null or all-empty input stores an empty string, not null, so the entry remains and
            // is still saved.
            this[Type.Categories] = string.Join(CategorySeparator.ToString(), kept.ToArray());
        }

        /// <summary>
        /// Reads the children of a "properties" element; unknown names are skipped.
        /// </summary>
        public void Load(XPathNavigator node)
        {
            XPathNodeIterator iter = node.SelectChildren(XmlNode_Prop, string.Empty);
            while (iter.MoveNext())
            {
                Type type;
                // Names match ignoring case. A later prop with the same name overwrites an earlier
                // one, and existing entries missing from the XML are kept.
                if (Enum.TryParse(iter.Current.GetAttribute("name", string.Empty), true, out type))
                    _values[type] = iter.Current.GetAttribute("value", string.Empty);
            }
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNode_Properties);
            // Entries are written in the dictionary's enumeration order, one prop element each.
            foreach (KeyValuePair<Type, string> pair in _values)
            {
                writer.WriteStartElement(XmlNode_Prop);
                writer.WriteAttributeString("name", pair.Key.ToString());
                writer.WriteAttributeString("value", pair.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
