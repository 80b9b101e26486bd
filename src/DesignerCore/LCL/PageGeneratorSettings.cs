/*
 * Holds page-generator settings and per-template script settings, and reads or writes them as XML
 * with XmlSerializer. XmlSerializer cannot serialize Dictionary fields, so each dictionary is
 * marked XmlIgnore and is exposed instead as a DictionaryEntry array property. That property's
 * getter copies the dictionary out, and its setter refills the existing dictionary through
 * DictionaryHelper. The constructors create every dictionary up front, and those setters depend on
 * that during deserialization. LoadXml and SaveXml report failure as null or false rather than
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace PelteMex.DesignerCore.LCL
{
    /// <summary>
    /// Converts between a string-keyed dictionary and the DictionaryEntry array form that the XML
    /// properties expose.
    /// </summary>
    internal class DictionaryHelper<T> where T: class
    {
        /// <summary>
        /// Refills dict in place instead of creating a new one, so the owning object keeps its
        /// instance. Entries whose value is not a T are skipped, keys come from ToString, and a
        /// repeated key makes Add throw. For example, with T = PageTemplateSettings, entries {a: a
        /// template, b: "text"} leave only a.
        /// </summary>
        public static void ArrayToDictionary(System.Collections.DictionaryEntry[] array, System.Collections.Generic.Dictionary<string, T> dict)
        {
            dict.Clear();
            for (int i = 0; i < array.Length; i++)
            {
                T val = array[i].Value as T;
                if (val != null)
                {
                    dict.Add(array[i].Key.ToString(), val);
                }
            }
        }
        /// <summary>
        /// DictionaryEntry is a struct, so assigning Key and Value through the array index writes
        /// straight into the element. Entries come out in the dictionary's enumeration order.
        /// </summary>
        public static System.Collections.DictionaryEntry[] DictionaryToArray(System.Collections.Generic.Dictionary<string, T> dict)
        {
            DictionaryEntry[] array = new DictionaryEntry[dict.Count];
            int arrayNum = 0;
            foreach (KeyValuePair<string, T> kvp in dict)
            {
                array[arrayNum].Key = kvp.Key;
                array[arrayNum].Value = kvp.Value;
                arrayNum++;
            }
            return array;
        }
    }

    public class PageTemplateSettings
    {
        /// <summary>
        /// Written as the Version element on save. When a file is loaded, the serializer sets
        /// Version after construction, so the file's own value replaces this one.
        /// </summary>
        private const string CURRENT_VERSION = "1.0";

        private string _templatePath;
        private Dictionary<string, object> _scriptVariables;
        private string _version;

        public PageTemplateSettings()
        {
            _version = CURRENT_VERSION;
            // Must exist before deserialization, because the xml_ScriptVariables setter fills this
            // instance instead of assigning one.
            _scriptVariables = new Dictionary<string, object>();
        }

        #region Xml-related members
        [XmlIgnore]
        public Dictionary<string, object> ScriptVariables
        {
            get { return this._scriptVariables; }
            set { this._scriptVariables = value; }
        }

        public string Version { get => _version; set => _version = value; }
        public string TemplatePath { get => _templatePath; set => _templatePath = value; }

        /// <summary>
        /// Serialized as a TemplateScriptVariables element with one TemplateScriptVariable per
        /// entry. Its setter is what restores ScriptVariables on load.
        /// </summary>
        [XmlArray("TemplateScriptVariables"), XmlArrayItem("TemplateScriptVariable", typeof(DictionaryEntry))]
        public DictionaryEntry[] xml_ScriptVariables
        {
            get { return DictionaryHelper<Object>.DictionaryToArray(_scriptVariables); }
            set { DictionaryHelper<Object>.ArrayToDictionary(value, _scriptVariables); }
        }
        #endregion
    }

    public class PageGeneratorSettings
    {

        private const string CURRENT_VERSION = "1.1";
        private string _version;
        private string _hierarchyName;
        private string _dbConnectString;
        private string _dbProviderType;
        private string _outputDirectory;

        private string _targetCulture;
        private string _targetAgeRange;
        private string _targetZone;
        private string _targetSymbolSet;

        private bool _overwriteExistingPages;
        private bool _clearVocabLists;
        private string _pageNameSuffix;
        private bool _doVocabListsWithPages;

        private Dictionary<string, object> _globalScriptVariables;
        private Dictionary<string, PageTemplateSettings> _mapEleTypeToPageTemplate;
        private Dictionary<string, PageTemplateSettings> _mapEleNameToPageTemplate;
        private PageTemplateSettings _defaultTemplateSettings;

        /// <summary>
        /// A fresh instance overwrites existing pages, clears vocabulary lists and generates them
        /// with pages. These defaults survive a load only where the file lacks the matching
        /// element.
        /// </summary>
        public PageGeneratorSettings()
        {
            _version = CURRENT_VERSION;
            _globalScriptVariables = new Dictionary<string, object>();
            _mapEleTypeToPageTemplate = new Dictionary<string, PageTemplateSettings>();
            _mapEleNameToPageTemplate = new Dictionary<string, PageTemplateSettings>();
            _defaultTemplateSettings = new PageTemplateSettings();

            _overwriteExistingPages = true;
            _clearVocabLists = true;
            _doVocabListsWithPages = true;
        }

        #region Xml-related members
        public string Version { get => _version; set => _version = value; }
        public string HierarchyName { get => _hierarchyName; set => _hierarchyName = value; }
        public string OutputDirectory { get => _outputDirectory; set => _outputDirectory = value; }

        public string DbProviderType { get => _dbProviderType; set => _dbProviderType = value; }
        public string DbConnectString { get => _dbConnectString; set => _dbConnectString = value; }

        public string TargetCulture { get => _targetCulture; set => _targetCulture = value; }
        public string TargetAgeRange { get => _targetAgeRange; set => _targetAgeRange = value; }
        public string TargetZone { get => _targetZone; set => _targetZone = value; }
        public string TargetSymbolSet { get => _targetSymbolSet; set => _targetSymbolSet = value; }

        public bool OverwriteExistingPages { get => _overwriteExistingPages; set => _overwriteExistingPages = value; }
        public bool ClearVocabularyLists { get => _clearVocabLists; set => _clearVocabLists = value; }
        public bool GenerateVocabularyListsWithPages { get => _doVocabListsWithPages; set => _doVocabListsWithPages = value; }
        public string PageNameSuffix { get => _pageNameSuffix; set => _pageNameSuffix = value; }

        /// <summary>
        /// Ignored by the serializer; its contents travel through xml_GlobalScriptVariables
        /// instead. Because both read the same field, a dictionary assigned here is what gets
        /// saved.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, object> GlobalScriptVariables { get => _globalScriptVariables; set => _globalScriptVariables = value; }
        [XmlIgnore]
        public Dictionary<string, PageTemplateSettings> PageTemplatesSettingsByElementType { get => _mapEleTypeToPageTemplate; set => _mapEleTypeToPageTemplate = value; }
        [XmlIgnore]
        public Dictionary<string, PageTemplateSettings> PageTemplatesSettingsByElementName { get => _mapEleNameToPageTemplate; set => _mapEleNameToPageTemplate = value; }
        public PageTemplateSettings DefaultTemplateSettings { get => _defaultTemplateSettings; set => _defaultTemplateSettings = value; }

        /// <summary>
        /// Each map entry is written as a PageTemplateSettings element holding a DictionaryEntry
        /// whose value is typed object. That is why LoadXml and SaveXml pass PageTemplateSettings
        /// as an extra known type.
        /// </summary>
        [XmlArray("PageTemplatesSettingsByElementType"), XmlArrayItem("PageTemplateSettings", typeof(DictionaryEntry))]
        public DictionaryEntry[] xml_PageTemplatesByElementType {
            get { return DictionaryHelper<PageTemplateSettings>.DictionaryToArray(_mapEleTypeToPageTemplate); }
            set { DictionaryHelper<PageTemplateSettings>.ArrayToDictionary(value, _mapEleTypeToPageTemplate); }
        }

        [XmlArray("PageTemplatesSettingsByElementName"), XmlArrayItem("PageTemplateSettings", typeof(DictionaryEntry))]
        public DictionaryEntry[] xml_PageTemplatesByElementName {
            get { return DictionaryHelper<PageTemplateSettings>.DictionaryToArray(_mapEleNameToPageTemplate); }
            set { DictionaryHelper<PageTemplateSettings>.ArrayToDictionary(value, _mapEleNameToPageTemplate); }
        }

        [XmlArray("GlobalScriptVariables"), XmlArrayItem("GlobalScriptVariable", typeof(DictionaryEntry))]
        public DictionaryEntry[] xml_GlobalScriptVariables
        {
            get { return DictionaryHelper<Object>.DictionaryToArray(_globalScriptVariables); }
            set { DictionaryHelper<Object>.ArrayToDictionary(value, _globalScriptVariables); }
        }
        #endregion

        public static PageGeneratorSettings LoadXml(string filename)
        {
            try
            {
                // Registers PageTemplateSettings as an extra type, so object-typed DictionaryEntry
                // values of that type are recognised when read back.
                Type[] configlist = { typeof(PageTemplateSettings) };
                XmlSerializer serializer = new XmlSerializer(typeof(PageGeneratorSettings), configlist);

                // FileMode.Open throws if the file is missing. That error, and any parse error, is
                // swallowed, so callers only ever see null.
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Open))
                {
                    return serializer.Deserialize(fs) as PageGeneratorSettings;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static bool SaveXml(PageGeneratorSettings settings, string filename)
        {
            try
            {
                Type[] configlist = { typeof(PageTemplateSettings) };
                XmlSerializer serializer = new XmlSerializer(typeof(PageGeneratorSettings), configlist);

                // FileMode.Create replaces any existing file. Exceptions from opening or
                // serializing are swallowed and reported as false.
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Create))
                {
                    serializer.Serialize(fs, settings);
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

    }
}
