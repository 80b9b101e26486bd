/*
 * Loads, merges and saves a symbol language, made of one shared store each for symbols, senses and
 * lemmas plus a list of symbol library files, and answers image lookups and symbol, vocabulary and
 * folder searches over them. Initialize must run first. It links the three stores to each other
 * and to Token's static slots, reads tag definitions and the language block, opens read-only
 * libraries and then writable ones, merges stock records, applies the saved change file and
 * finally loads custom records. Every search goes through the one LocalSearchBoss, whose term,
 * type, language, filters and ResultList each call overwrites and reads back at once. User edits
 * are written to a change file by Close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.TitanConverter;
using PelteMex.Interfaces;
using Charity;

namespace PelteMex.LWData
{
    /// <summary>
    /// Owns the library managers and the language stores for the session, and acts as the
    /// ISearchable behind both the symbol and the vocabulary search providers registered in
    /// Initialize.
    /// </summary>
    public class LanguageBoss : ISearchable
    {
        /// <summary>
        /// Suffix that marks an identifier as asking for the monochrome frames of a symbol.
        /// GetAdjustedIdentifier appends it, IdentifierHasMonoMarker tests for it, and
        /// CleanIdentifier strips it again before any record lookup.
        /// </summary>
        public const string MonoMarker = ".BW";

        /// <summary>
        /// Folder scanned first by LoadSymbolData; its library files are opened with read access
        /// only and count as stock libraries.
        /// </summary>
        private string _symbolsFolderPath;
        /// <summary>
        /// Folder for writable libraries and for LanguageChanges.Data, which is read during
        /// Initialize and rewritten by Close.
        /// </summary>
        private string _userFolderPath;
        /// <summary>
        /// Filled by LoadSymbolData with read-only libraries first and writable ones after, then
        /// extended by AddUserLibrary. Lookups walk it in that order, so the first library holding
        /// an identifier wins.
        /// </summary>
        private List<SymbolDataManager> _symbolManagerList;
        /// <summary>
        /// Composite library names read from the language block header when its version is 9 or
        /// higher. IntegrateLanguageRecord compares a stock library's names against these to decide
        /// whether the library can be skipped.
        /// </summary>
        private List<string> _globalLibraryCompositeNameList;

        /// <summary>
        /// Fallback for the SymbolLibrarySettings value when it is missing or empty. Each entry
        /// separated by a bar is a one-character flag, a dash, then a composite library name.
        /// GetLibrarySettings reads a leading 1 as enabled, so every entry here starts out
        /// disabled.
        /// </summary>
        const string DefaultLibrarySettings = @"0-Library:PCS\Sexuality|0-Library:PCS\Country\Australia|0-Library:PCS\Country\Austria|0-Library:PCS\Country\Brazil|0-Library:PCS\Country\Canada|0-Library:PCS\Country\Chile|0-Library:PCS\Country\Czech Republic|0-Library:PCS\Country\Denmark|0-Library:PCS\Country\Finland|0-Library:PCS\Country\France|0-Library:PCS\Country\Germany|0-Library:PCS\Country\Hungary|0-Library:PCS\Country\India|0-Library:PCS\Country\Israel|0-Library:PCS\Country\Italy|0-Library:PCS\Country\Japan|0-Library:PCS\Country\Mexico|0-Library:PCS\Country\Netherlands|0-Library:PCS\Country\New Zealand|0-Library:PCS\Country\Poland|0-Library:PCS\Country\Scotland|0-Library:PCS\Country\South Africa|0-Library:PCS\Country\Spain|0-Library:PCS\Country\Sweden|0-Library:PCS\Country\UK|0-Library:PCS\Country\UK-Newcastle|0-Library:PCS\Safeguard|0-Library:Illustration\Aphasia Cohort|0-Library:Special\Gadget Illustrations|0-Library:Special\System Symbols";


        /// <summary>
        /// The extension is used both as the file search pattern ("*" plus the extension) and as
        /// the suffix of new and imported library file names.
        /// </summary>
        public LanguageBoss(string libraryExtension)
        {
            LibraryExtension = libraryExtension;
        }

        public string LibraryExtension { get; protected set; }

        /// <summary>
        /// These store references are replaced by Initialize and, for the lemma stores, by
        /// UpdateLanguage. Code that caches one of them must read it again after either call.
        /// </summary>
        public SymbolBoss GlobalSymbolBoss { get; set; }
        public SenseBoss GlobalSenseBoss { get; set; }
        public LemmaBoss CurrentLemmaBoss { get; set; }
        public LemmaBoss SearchLemmaBoss { get; set; }
        public LemmaBoss Line1LemmaBoss { get; set; }
        public LemmaBoss Line2LemmaBoss { get; set; }
        public SearchBoss LocalSearchBoss { get; set; }

        /// <summary>
        /// Both values are reloaded from settings by UpdateSymbolPreferences. MaturityFilter
        /// selects the warning tags that UpdateLibraryList adds to the static filter.
        /// </summary>
        public bool UseMonoFlag { get; set; }
        public MaturityFilterEnum MaturityFilter { get; set; }

        /// <summary>
        /// Another name for CurrentLemmaBoss, so it follows any reassignment that UpdateLanguage
        /// makes.
        /// </summary>
        public LemmaBoss ActiveLemmaBoss
        {
            get { return CurrentLemmaBoss; }
        }

        /// <summary>
        /// The order matters. Tags must exist before any token loads, and the stores must be linked
        /// before they load so that cross references resolve. Stock merging needs user libraries to
        /// be open, the change file must come after stock merging, and custom data must come last
        /// so that its edits win.
        /// </summary>
        public void Initialize(string basePath, string userPath)
        {
            // Both flags are fixed to true, so the run reads Tags.cbf and the single Language.cbf
            // block. The XML and separate-file branches are reached only if these locals are
            // changed.
            bool loadBinary = true;
            bool useSenseBlock = true;

            // One provider is registered per search type, with this instance behind both.
            // GetMatches, however, runs the symbol search for any entry passed to it.
            SearchHelper.RegisterAvailableSearchProvider(new SearchProvider(this, PelteMex.Interfaces.SearchType.Symbol, "Symbol Manager"));
            SearchHelper.RegisterAvailableSearchProvider(new SearchProvider(this, PelteMex.Interfaces.SearchType.Vocabulary, "Vocabulary Manager"));


            // A new list is created here, so running Initialize a second time drops the managers
            // opened before without closing them.
            _symbolManagerList = new List<SymbolDataManager>();
            _symbolsFolderPath = basePath;
            _userFolderPath = userPath;

            string basePath2 = basePath;

            GlobalSymbolBoss = new SymbolBoss();
            GlobalSenseBoss = new SenseBoss();
            // The lemma store is built for the current language at this point. UpdateLanguage
            // later throws unless that language is en-US, which is also the store that
            // IntegrateLanguageRecord builds for stock records.
            CurrentLemmaBoss = new LemmaBoss(CultureBoss.CurrentLanguage.ISOName);

            // assign global bosses (they are still used in token loading for legacy objects)
            Token.LocalSenseBoss = GlobalSenseBoss;
            // Token keeps these as static fields that token loading uses to resolve references.
            // IntegrateLanguageRecord points them at temporary stores while it loads and then
            // restores these same three.
            Token.LocalSymbolBoss = GlobalSymbolBoss;
            Token.LocalLemmaBoss = CurrentLemmaBoss;

            // within language bosses, interconnections are established
            GlobalSymbolBoss.LocalSenseBoss = GlobalSenseBoss;
            // Each store holds references to the other two. The links are set before any loading
            // because the load and reciprocate calls below use them.
            GlobalSymbolBoss.LocalLemmaBoss = CurrentLemmaBoss;
            GlobalSenseBoss.LocalSymbolBoss = GlobalSymbolBoss;
            GlobalSenseBoss.LocalLemmaBoss = CurrentLemmaBoss;
            CurrentLemmaBoss.LocalSymbolBoss = GlobalSymbolBoss;
            CurrentLemmaBoss.LocalSenseBoss = GlobalSenseBoss;

            // search boss is a helper for the core language
            LocalSearchBoss = new SearchBoss(TokenTypeEnum.Symbol);
            // The search helper gets the same stores, so a search sees stock, user and custom data
            // once they have been merged into them.
            LocalSearchBoss.LocalSymbolBoss = GlobalSymbolBoss;
            LocalSearchBoss.LocalSenseBoss = GlobalSenseBoss;
            LocalSearchBoss.SearchLemmaBoss = CurrentLemmaBoss;
            LocalSearchBoss.SearchLanguage = CultureBoss.CurrentLanguage;

            // the tag definitions are universal, not language-specific
            if (loadBinary)
            {
                TagBoss.Instance.LoadTagDefinitionsFromBinary(Path.Combine(basePath2, "Tags.cbf"));
            }
            else
            {
                TagBoss.Instance.LoadTagDefinitionsFromXML(Path.Combine(basePath2, "Tags.xml"));
            }

            // The single-block path reads senses, symbols and lemmas from one stream in that
            // order, which must match the order that SaveLanguageToBinary writes.
            if (loadBinary && useSenseBlock)
            {
                string senseBlockPath = Path.Combine(basePath2, "Language.cbf");
                LoadLanguageFromBinary(senseBlockPath, 1);
            }
            else
            {
                string sensePath = Path.Combine(basePath2, loadBinary ? "Senses.cbf" : "Senses.xml");
                GlobalSenseBoss.LoadSenses(sensePath);

                string symbolPath = Path.Combine(basePath2, loadBinary ? "Symbols.cbf" : "Symbols.xml");
                GlobalSymbolBoss.LoadSymbols(symbolPath);

                string lemmaPath = Path.Combine(basePath2, loadBinary ? "Lemmas.cbf" : "Lemmas.xml");
                CurrentLemmaBoss.LoadLemmas(lemmaPath);
            }

            // With no symbols loaded, no library is opened and no stock or change data is applied.
            // UpdateSymbolPreferences still runs and, with an empty manager list,
            // UpdateLibraryList installs its filter that finds nothing.
            if (GlobalSymbolBoss.SymbolCount > 0)
            {
                // Links are made two-way before user data arrives, so the checks in
                // IntegrateLanguageRecord such as HasSymbolByID and HasLexemeByID see the full
                // stock graph.
                GlobalSymbolBoss.ReciprocateSymbolToSenseLinks();
                CurrentLemmaBoss.ReciprocateLexemeToSenseLinks();

                // user data is read from default symbol libraries
                // (Note: user data must be loaded before any changes)
                LoadSymbolData();

                // stock data is integrated into existing symbol database
                IntegrateStockSymbolData();            // intermediate step

                // References are refreshed after stock merging so that senses and symbols added by
                // IntegrateLanguageRecord are indexed before the change file adds tags and lexemes
                // to them.
                GlobalSenseBoss.UpdateReferences();
                GlobalSymbolBoss.UpdateReferences();

                // language changes have to be done between user data and custom symbol data
                // this finish the stock integration as well
                LoadLanguageChangesFromBinary(Path.Combine(_userFolderPath, "LanguageChanges.Data"));

                // custom symbol data is read in last so modifications to the stock data persist
                IntegrateCustomSymbolData();

                // Runs after every data layer is in place. It binds the current language to
                // CurrentLemmaBoss, loads the search and line languages, and throws unless the
                // current language is en-US.
                UpdateLanguage();
            }

            // Reads the ordering and maturity settings and builds the static library filter from
            // the managers opened above.
            UpdateSymbolPreferences();
        }

        /// <summary>
        /// Writes an int version, then the current time as text, then senses, symbols and lemmas
        /// through each store's own writer. The file is created or truncated at once, so a failure
        /// part way leaves a partial file.
        /// </summary>
        public void SaveLanguageToBinary(string languagePath, int version)
        {
            // save senses to stream
            FileStream mainStream = File.Create(languagePath);
            BinaryWriter mainWriter = new BinaryWriter(mainStream);
            mainWriter.Write(version);
            mainWriter.Write(DateTime.Now.ToString());

            GlobalSenseBoss.SaveSensesToBinary(mainWriter, version);
            GlobalSymbolBoss.SaveSymbolsToBinary(mainWriter, version);
            CurrentLemmaBoss.SaveLemmasToBinary(mainWriter, version);

            mainWriter.Close();
            mainStream.Close();
        }

        /// <summary>
        /// The header is an int version and a text stamp, which is read and discarded. From version
        /// 9 on it also holds ticks for a save time and a counted list of composite library names.
        /// The stores are always asked to read with version 1, whatever minimumVersion or the file
        /// version is.
        /// </summary>
        public void LoadLanguageFromBinary(string languagePath, int minimumVersion)
        {
            string dummy;

            FileStream mainStream = File.OpenRead(languagePath);
            BinaryReader mainReader = new BinaryReader(mainStream);
            int fileVersion = mainReader.ReadInt32();
            dummy = mainReader.ReadString();
            if (fileVersion >= 9)
            {
                // The save time is read only to move the stream forward; nothing uses it.
                DateTime lastSaveStamp = new DateTime(mainReader.ReadInt64());
                int globalLibraryCount = mainReader.ReadInt32();
                // Left unset for files older than version 9, so _globalLibraryCompositeNameList
                // stays null in that case.
                _globalLibraryCompositeNameList = new List<string>();
                for (int i = 0; i < globalLibraryCount; i++)
                {
                    _globalLibraryCompositeNameList.Add(mainReader.ReadString());
                }
            }
            GlobalSenseBoss.LoadSensesFromBinary(mainReader, 1);
            GlobalSymbolBoss.LoadSymbolsFromBinary(mainReader, 1);
            CurrentLemmaBoss.LoadLemmasFromBinary(mainReader, 1);
            mainReader.Close();
            mainStream.Close();
        }

        #region Folder Access

        /// <summary>
        /// Gathers distinct family names, with read-only libraries left out when includeReadOnly is
        /// false. Custom is moved to the front and System to the end, and then the saved
        /// SymbolOrderFamilies order is laid over that.
        /// </summary>
        public List<string> GetFamilyList(bool includeReadOnly)
        {
            List<string> familyList = new List<string>();

            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (includeReadOnly || !symbolManager.IsReadOnly)
                {
                    if (!familyList.Contains(symbolManager.FamilyName))
                        familyList.Add(symbolManager.FamilyName);
                }
            }

            // These moves set the default order only. A family named in the saved order is pulled
            // ahead of everything else by the loop below.
            if (familyList.Contains("Custom"))
            {
                familyList.Remove("Custom");
                familyList.Insert(0, "Custom");
            }
            if (familyList.Contains("System"))
            {
                familyList.Remove("System");
                familyList.Add("System");
            }

            // Example: families Custom, A and System with saved order "B@@@A". B is not present
            // and is skipped, A is taken first, and the rest keep their order, giving A, Custom,
            // System.
            List<string> sortedFamilyList = new List<string>();
            string settings = LWDataManager.Settings.GetString("SymbolOrderFamilies");
            if (!string.IsNullOrEmpty(settings))
            {
                string[] sortedGroups = settings.Split(new string[] { "@@@" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string group in sortedGroups)
                {
                    if (familyList.Contains(group))
                    {
                        sortedFamilyList.Add(group);
                        familyList.Remove(group);
                    }
                }
            }
            foreach (string unsortedGroup in familyList)
                sortedFamilyList.Add(unsortedGroup);

            return sortedFamilyList;
        }

        /// <summary>
        /// Returns a new list, so callers may change it without touching _symbolManagerList; the
        /// managers inside are the shared ones.
        /// </summary>
        public List<SymbolDataManager> GetLibraryList(bool includeReadOnly)
        {
            List<SymbolDataManager> libraryList = new List<SymbolDataManager>();

            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (includeReadOnly || !symbolManager.IsReadOnly)
                    libraryList.Add(symbolManager);
            }

            return libraryList;
        }

        /// <summary>
        /// Parses entries such as "1-Library:X" into the key Library:X with the value true. Any
        /// first character other than 1 means false, and the first two characters are always
        /// dropped. A name that repeats makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string,bool> GetLibrarySettings()
        {
            string settings = LWDataManager.Settings.GetString("SymbolLibrarySettings");
            if (settings == null)
                settings = string.Empty;

            Dictionary<string, bool> librarySettings = new Dictionary<string, bool>();
            // RemoveEmptyEntries means a value made only of bars falls back to the defaults, just
            // as a missing one does.
            string[] tokens = settings.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
                tokens = DefaultLibrarySettings.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string token in tokens)
                librarySettings.Add(token.Substring(2), token[0] == '1' ? true : false);
            return librarySettings;
        }

        /// <summary>
        /// Plain string equality, so the match is exact and case-sensitive. Returns null when no
        /// library has that name.
        /// </summary>
        public SymbolDataManager GetLibrary(string libraryName)
        {
            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (symbolManager.LibraryName == libraryName)
                    return symbolManager;
            }
            return null;
        }

        /// <summary>
        /// Stores the library switches in the same "flag-name" form that GetLibrarySettings reads,
        /// stores the family order only when one is given, saves the four preference tags, flushes,
        /// and then rebuilds the filters through UpdateSymbolPreferences.
        /// </summary>
        public void UpdateLibrarySettings(Dictionary<string, bool> libraryList, List<string> familyList, TagCore formTagCore, TagCore genderTagCore, TagCore skinTagCore, TagCore ageTagCore)
        {
            StringBuilder libraryCompositeNamesStringBuilder = new StringBuilder();
            bool first = true;
            // Entries are joined with a bar and no trailing separator. Example: {A: true, B:
            // false} becomes "1-A|0-B".
            foreach (KeyValuePair<string, bool> pair in libraryList)
            {
                if (!first)
                    libraryCompositeNamesStringBuilder.Append("|");
                libraryCompositeNamesStringBuilder.AppendFormat("{0}-{1}", pair.Value ? "1" : "0", pair.Key);
                first = false;
            }
            LWDataManager.Settings.SetString("SymbolLibrarySettings", libraryCompositeNamesStringBuilder.ToString());

            if (familyList != null)
            {
                string familySettings = string.Join("@@@", familyList.ToArray());
                LWDataManager.Settings.SetString("SymbolOrderFamilies", familySettings);
            }

            // A null tag core is stored as the X marker of its group, which
            // UpdateSymbolPreferences reads as no preference for that group.
            LWDataManager.Settings.SetString("SymbolOrderForm", formTagCore == null ? "Form:X" : formTagCore.GetCompositeName());
            LWDataManager.Settings.SetString("SymbolOrderGender", genderTagCore == null ? "Gender:X" : genderTagCore.GetCompositeName());
            LWDataManager.Settings.SetString("SymbolOrderSkin", skinTagCore == null ? "Skin:X" : skinTagCore.GetCompositeName());
            LWDataManager.Settings.SetString("SymbolOrderAge", ageTagCore == null ? "Age:X" : ageTagCore.GetCompositeName());
            LWDataManager.Settings.Flush();

            UpdateSymbolPreferences();
        }

        /// <summary>
        /// Builds the tertiary sort list in the fixed order form, gender, skin, age. A group is
        /// left out when its stored value is the X marker; the defaults used when nothing is stored
        /// are Person, Male, Light and Child. Maturity defaults to Mature.
        /// </summary>
        public void UpdateSymbolPreferences()
        {
            string tagName;
            List<string> tagNameList = new List<string>();

            tagName = LWDataManager.Settings.GetString("SymbolOrderForm", "Form:Person");
            if (tagName != "Form:X")
                tagNameList.Add(tagName);
            tagName = LWDataManager.Settings.GetString("SymbolOrderGender", "Gender:Male");
            if (tagName != "Gender:X")
                tagNameList.Add(tagName);
            tagName = LWDataManager.Settings.GetString("SymbolOrderSkin", "Skin:Light");
            if (tagName != "Skin:X")
                tagNameList.Add(tagName);
            tagName = LWDataManager.Settings.GetString("SymbolOrderAge", "Age:Child");
            if (tagName != "Age:X")
                tagNameList.Add(tagName);

            // These flags must be set before UpdateLibraryList, which reads MaturityFilter to
            // choose its warning tags.
            UseMonoFlag = LWDataManager.Settings.GetBoolean("SymbolUseMono", false);
            MaturityFilter = (MaturityFilterEnum)LWDataManager.Settings.GetInteger("SymbolMaturityFilter", (int)MaturityFilterEnum.Mature);

            LocalSearchBoss.TertiaryOrderList = tagNameList;

            UpdateLibraryList();
        }

        /// <summary>
        /// Rebuilds the static filter from scratch with the tag of every enabled library, then adds
        /// the maturity tags, applies the filter and restores the standard family sort.
        /// </summary>
        public void UpdateLibraryList()
        {
            LocalSearchBoss.StaticMediaFilter.ClearAll();
            List<TagCore> tagCoreList = new List<TagCore>();

            string educatedGuess = LWDataManager.Settings.GetString("SymbolLibrarySettings");
            // A library whose composite name is absent from the settings counts as enabled, so new
            // libraries show up until they are switched off.
            Dictionary<string, bool> librarySettings = GetLibrarySettings();
            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                foreach (string compositeName in symbolManager.CompositeNameList)
                {
                    // A missing tag core is created, so every library name gets a tag. Its Style
                    // is set to the family, which is what carries the family onto tokens tagged
                    // with it.
                    TagCore tagCore = TagBoss.Instance.GetTagCore(compositeName);
                    if (tagCore == null)
                        tagCore = TagBoss.Instance.CreateTagCore(compositeName);
                    tagCore.Style = symbolManager.FamilyName;

                    if (!librarySettings.ContainsKey(compositeName) || librarySettings[compositeName] == true)
                    {
                        // A tag with children is added as a family tag, so presumably its subtree
                        // matches; a leaf is added as an exact tag.
                        if (tagCore.HasChildren)
                        {
                            LocalSearchBoss.StaticMediaFilter.AddFamilyTag(tagCore);
                        }
                        else
                        {
                            LocalSearchBoss.StaticMediaFilter.AddExactTag(tagCore);
                        }
                        tagCoreList.Add(tagCore);
                    }
                }
            }
            // if no libraries are found, provide a valid filter to find nothing
            if (tagCoreList.Count == 0)
            {
                LocalSearchBoss.StaticMediaFilter.AddTag("Library", FilterTypeEnum.FamilyTag, FilterGrabEnum.New, TokenTypeEnum.Symbol, true, false);
            }

            // Explicit and Mature both add the Warning:Explicit symbol tag; Mature also adds
            // Warning:Mature on senses. Any other filter value adds neither.
            if (MaturityFilter == MaturityFilterEnum.Explicit || MaturityFilter == MaturityFilterEnum.Mature)
            {
                LocalSearchBoss.StaticMediaFilter.AddTag("Warning:Explicit", FilterTypeEnum.ExactTag, FilterGrabEnum.New, TokenTypeEnum.Symbol, true, false);
            }
            if (MaturityFilter == MaturityFilterEnum.Mature)
            {
                LocalSearchBoss.StaticMediaFilter.AddTag("Warning:Mature", Charity.FilterTypeEnum.ExactTag, Charity.FilterGrabEnum.New, TokenTypeEnum.Sense, true, false);
            }

            LocalSearchBoss.FilterTokensStatically();
            ResetStandardSort();
        }

        /// <summary>
        /// Sets the search sort to the family order taken from all libraries, read-only ones
        /// included. The parteme and sense searches below call it to undo their own sort.
        /// </summary>
        public void ResetStandardSort()
        {
            List<string> familyList = GetFamilyList(true);
            LocalSearchBoss.SetStandardSort(familyList);
        }

        /// <summary>
        /// Collects the distinct set of current, search and line languages into
        /// possibleLanguageList, which nothing reads afterwards. It then loads lemma stores and
        /// preferences for the search and line languages and points this class and LocalSearchBoss
        /// at them.
        /// </summary>
        public void UpdateLanguage()
        {
            // ensure the language objects are in accord with current user settings
            if (CultureBoss.CurrentLanguage.ISOName != "en-US")
            {
                throw new Exception("The program currently only supports en-US as primary language.");
            }

            List<Language> possibleLanguageList = new List<Language>();
            possibleLanguageList.Add(CultureBoss.CurrentLanguage);
            if (!possibleLanguageList.Contains(CultureBoss.SearchLanguage))
            {
                possibleLanguageList.Add(CultureBoss.SearchLanguage);
            }
            if (CultureBoss.Line1Language != null && !possibleLanguageList.Contains(CultureBoss.Line1Language))
            {
                possibleLanguageList.Add(CultureBoss.Line1Language);
            }
            if (CultureBoss.Line2Language != null && !possibleLanguageList.Contains(CultureBoss.Line2Language))
            {
                possibleLanguageList.Add(CultureBoss.Line2Language);
            }
            CultureBoss.CurrentLanguage.LemmaBoss = CurrentLemmaBoss;
            CultureBoss.CurrentLanguage.LoadSymbolatePrefs();

            Language searchLang = CultureBoss.SearchLanguage;
            // A search language with senses searches through the senses table, so the symbol
            // labels are cleared. Otherwise labels for that language are loaded, but only when
            // they differ from the language already set, which avoids a reload.
            if (searchLang.HasSenses)
            {
                // set table row access to special senses table when search language has senses
                GlobalSymbolBoss.SetSearchLabels(null, false, DictionaryStyleEnum.None);
            }
            else
            {
                // set table row access to match search language specifications
                if (GlobalSymbolBoss.SearchISOLanguageName != searchLang.ISOName)
                {
                    GlobalSymbolBoss.SetSearchLabels(searchLang.ISOName, false, DictionaryStyleEnum.Default);
                }
            }

            searchLang.LoadLemmaBoss();
            searchLang.LoadSymbolatePrefs();

            if (CultureBoss.Line1Language != null)
                CultureBoss.Line1Language.LoadLemmaBoss();
            if (CultureBoss.Line2Language != null)
                CultureBoss.Line2Language.LoadLemmaBoss();

            // The search and line stores may be separate from CurrentLemmaBoss. The line stores
            // stay null when no line language is set, so callers must check for null.
            CurrentLemmaBoss = CultureBoss.CurrentLanguage.LemmaBoss;
            SearchLemmaBoss = CultureBoss.SearchLanguage.LemmaBoss;
            Line1LemmaBoss = CultureBoss.Line1Language != null ? CultureBoss.Line1Language.LemmaBoss : null;
            Line2LemmaBoss = CultureBoss.Line2Language != null ? CultureBoss.Line2Language.LemmaBoss : null;

            LocalSearchBoss.SearchLanguage = CultureBoss.SearchLanguage;
            LocalSearchBoss.SearchLemmaBoss = CultureBoss.SearchLanguage.LemmaBoss;
        }

        /// <summary>
        /// Merges the StockLanguage record of each read-only library into the global stores, sorts
        /// lexemes, and then resolves the placeholders that the merge marked.
        /// </summary>
        public void IntegrateStockSymbolData()
        {

            // Libraries without a StockLanguage record, or whose record is of another type, are
            // skipped by the as cast and the null check.
            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (symbolManager.SymbolFolder.IsReadOnly)
                {
                    LanguageDataRecord languageRecord = symbolManager.SymbolFolder.GetRecord("StockLanguage") as LanguageDataRecord;
                    if (languageRecord != null)
                    {
                        IntegrateLanguageRecord(languageRecord);
                    }
                }
            }

            // final clean-up of stock data
            CurrentLemmaBoss.LexemeList.Sort();

            // Placeholder resolution runs only for stores that IntegrateLanguageRecord flagged,
            // and the elapsed tick count is written to the console.
            int clock = System.Environment.TickCount;
                if (GlobalSymbolBoss.HasPlaceholders)
                    GlobalSymbolBoss.ResolvePlaceholders(true);
                if (GlobalSenseBoss.HasPlaceholders)
                    GlobalSenseBoss.ResolvePlaceholders(true);
                if (CurrentLemmaBoss.HasPlaceholders)
                    CurrentLemmaBoss.ResolvePlaceholders(true);
            Console.WriteLine("Placeholder resolution: {0}", System.Environment.TickCount - clock);

        }

        /// <summary>
        /// Loads the custom language record of each writable library, trying the name Language
        /// first and then the legacy CustomLanguage. Recovery runs for every writable library,
        /// whether or not a record was found.
        /// </summary>
        public void IntegrateCustomSymbolData()
        {
            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (!symbolManager.SymbolFolder.IsReadOnly)
                {
                    CustomLanguageDataRecord languageRecord = symbolManager.SymbolFolder.GetRecord(@"Language") as CustomLanguageDataRecord;

                    // also support legacy records
                    if (languageRecord == null)
                        languageRecord = symbolManager.SymbolFolder.GetRecord(@"CustomLanguage") as CustomLanguageDataRecord;

                    if (languageRecord != null)
                    {
                        languageRecord.LoadData();
                    }
                    symbolManager.TryRecoverFromCorruption();
                }
            }
        }

        /// <summary>
        /// Opens read-only libraries from the symbols folder and writable ones from the user
        /// folder. Writable files whose folder family is User are deleted instead of opened. A
        /// default My Symbols library is created when no file of that name was found.
        /// </summary>
        public void LoadSymbolData()
        {
            bool userFolderFound = false;
            SymbolDataManager symbolManager = null;

            // Pass 0 scans the stock folder and pass 1 the user folder. An empty folder just moves
            // on to the next pass.
            for (int k = 0; k < 2; k++)
            {
                string baseFolder;
                string[] fileList;
                bool isReadOnly;

                if (k == 0)
                {
                    baseFolder = _symbolsFolderPath;
                    fileList = System.IO.Directory.GetFiles(baseFolder, "*" + LibraryExtension);
                    isReadOnly = true;
                }
                else
                {
                    baseFolder = _userFolderPath;
                    fileList = System.IO.Directory.GetFiles(baseFolder, "*" + LibraryExtension);
                    isReadOnly = false;
                }

                if (fileList == null || fileList.Length == 0)
                {
                    continue;
                }

                foreach (string fileName in fileList)
                {
                    // create a manager
                    symbolManager = new SymbolDataManager();
                    // Access depends on the folder being scanned, but the skip and delete tests
                    // below read the folder's own IsReadOnly flag instead.
                    symbolManager.Open(fileName, isReadOnly ? FileAccess.Read : FileAccess.ReadWrite);
                    if (symbolManager.SymbolFolder != null)
                    {
                        // Such a file is closed before it is deleted, because File.Delete cannot
                        // remove a file that the manager still holds open.
                        if (!symbolManager.SymbolFolder.IsReadOnly && symbolManager.SymbolFolder.FamilyName == "User")
                        {
                            symbolManager.Close();
                            File.Delete(fileName);
                        }
                        else
                        {
                            _symbolManagerList.Add(symbolManager);

                            // Writable libraries have their internal name and composite tag
                            // aligned with the file name; see UpdateUserLibrary.
                            if (!symbolManager.SymbolFolder.IsReadOnly)
                                UpdateUserLibrary(symbolManager, fileName);

                            // The file name is compared in lower case, so "My Symbols" followed by
                            // the extension in any letter case counts as the default library. That
                            // assumes the extension itself is lower case.
                            if (Path.GetFileName(fileName).ToLower() == "my symbols" + LibraryExtension)
                                userFolderFound = true;
                        }
                    }
                }
            }

            if (!userFolderFound)
                symbolManager = AddUserLibrary();

        }

        /// <summary>
        /// Merges one stock library's language record into the global stores. The record is loaded
        /// into fresh temporary stores, then its senses, symbols and partemes are added by ID or by
        /// lemma and part of speech. What already exists gains only missing links and tags; new
        /// items are appended and marked for placeholder resolution.
        /// </summary>
        public void IntegrateLanguageRecord(LanguageDataRecord languageRecord)
        {

            // Optimization:  if every library used in the language record is already present in the language bosses
            // then skip the module check entirely
            List<string> compositeNameList = languageRecord.SymbolFolder.SymbolManager.CompositeNameList;
            // The library is skipped when each of its composite names equals, or starts with, a
            // name saved in the language block. Example: the saved name Library:A matches
            // Library:A\B, so that library is treated as already present.
            bool allPresent = true;
            foreach (string foreignName in compositeNameList)
            {
                bool foundMatch = false;
                foreach (string localName in _globalLibraryCompositeNameList)
                {
                    if (localName == foreignName || foreignName.StartsWith(localName))
                    {
                        foundMatch = true;
                        break;
                    }
                }
                if (!foundMatch)
                {
                    allPresent = false;
                    break;
                }
            }
            if (allPresent)
                return;

            // These static temporary stores receive the record's data. They are cleared at the end
            // of this method, so the method cannot be run twice at the same time.
            LanguageDataRecord.LocalSymbolBoss = new SymbolBoss();
            LanguageDataRecord.LocalSenseBoss = new SenseBoss();
            LanguageDataRecord.LocalLemmaBoss = new LemmaBoss("en-US");

            // Token resolution is pointed at no symbol or sense store and at the temporary lemma
            // store while the record loads. The global stores are restored right after, before any
            // merging.
            Token.LocalSymbolBoss = null;
            Token.LocalSenseBoss = null;
            Token.LocalLemmaBoss = LanguageDataRecord.LocalLemmaBoss;
            languageRecord.LoadData();
            Token.LocalSymbolBoss = GlobalSymbolBoss;
            Token.LocalSenseBoss = GlobalSenseBoss;
            Token.LocalLemmaBoss = CurrentLemmaBoss;

            int clock = System.Environment.TickCount;

            bool newSenses = false;
            // Pass one looks each record sense up by ID. A missing sense is only flagged here, so
            // that nothing is added to the global list while it is still being searched.
            foreach (Sense symbolSense in LanguageDataRecord.LocalSenseBoss)
            {
                Sense sense = GlobalSenseBoss.GetSense(symbolSense.ID);

                // ignore "new" senses so as not to bother unmodified modules
                if (sense == null)
                {
                    // A flag is set on new senses; the second loop below uses it to pick them out
                    // and clears it again.
                    symbolSense.IsFlagged = true;
                    newSenses = true;
                    continue;
                }

                // Links the global sense lacks are added and the sense is marked, which flags the
                // store for the placeholder resolution run in IntegrateStockSymbolData.
                if (symbolSense.SymbolCount > 0)
                {
                    foreach (Symbol symbol in symbolSense.Symbols)
                    {
                        if (!sense.HasSymbolByID(symbol.ID))
                        {
                            sense.AddSymbol(symbol, false);
                            sense.IsMarked = true;
                            GlobalSenseBoss.HasPlaceholders = true;
                        }

                    }
                }
                if (symbolSense.LexemeCount > 0)
                {
                    foreach (Lexeme lexeme in symbolSense.Lexemes)
                    {
                        if (!sense.HasLexemeByID(lexeme.ID))
                        {
                            sense.AddLexeme(lexeme, false);
                            sense.IsMarked = true;
                            GlobalSenseBoss.HasPlaceholders = true;
                        }
                    }
                }
                // Tags are added only when an exact match is missing, and adding a tag does not
                // flag placeholders.
                if (symbolSense.HasTags)
                {
                    foreach (Tag tag in symbolSense.Tags)
                    {
                        if (!sense.HasExactTag(tag))
                        {
                            sense.AddTag(tag);
                        }
                    }
                }

            }
            // add any "new" senses
            if (newSenses)
            {
                // New senses are appended marked, and the list is re-sorted, which lets GetSense
                // keep working by ID.
                foreach (Sense symbolSense in LanguageDataRecord.LocalSenseBoss)
                {
                    if (symbolSense.IsFlagged)
                    {
                        GlobalSenseBoss.SenseList.Add(symbolSense);
                        symbolSense.IsMarked = true;
                        symbolSense.IsFlagged = false;
                    }
                }
                GlobalSenseBoss.HasPlaceholders = true;
                GlobalSenseBoss.SenseList.Sort();
            }

            newSenses = false;
            // The same two passes for symbols. The newSenses flag is reused here to mean that new
            // symbols were found.
            foreach (Symbol symbol in LanguageDataRecord.LocalSymbolBoss)
            {
                Symbol refSymbol = GlobalSymbolBoss.GetSymbol(symbol.ID);

                // ignore "new" symbols so as not to bother unmodified modules
                if (refSymbol == null)
                {
                    symbol.IsFlagged = true;
                    newSenses = true;
                    continue;
                }

                if (symbol.SenseCount > 0)
                {
                    foreach (Sense sense in symbol.Senses)
                    {
                        if (!refSymbol.HasSenseByID(sense.ID))
                        {
                            refSymbol.AddSense(sense, false);
                            refSymbol.IsMarked = true;
                            GlobalSymbolBoss.HasPlaceholders = true;
                        }
                    }
                }
                if (symbol.HasTags)
                {
                    foreach (Tag tag in symbol.Tags)
                    {
                        if (!refSymbol.HasExactTag(tag))
                        {
                            refSymbol.AddTag(tag);
                        }
                    }
                }
            }
            // add any "new" symbols
            if (newSenses)
            {
                foreach (Symbol symbol in LanguageDataRecord.LocalSymbolBoss)
                {
                    if (symbol.IsFlagged)
                    {
                        GlobalSymbolBoss.SymbolList.Add(symbol);
                        symbol.IsMarked = true;
                        symbol.IsFlagged = false;
                    }
                }
                GlobalSymbolBoss.HasPlaceholders = true;
                GlobalSymbolBoss.SymbolList.Sort();
            }

            // Lemmas are merged per parteme by lemma and part of speech, after the sense and
            // symbol passes.
            List<Parteme> partemeList = LanguageDataRecord.LocalLemmaBoss.GetPartemeList();
            
            // Second step is to examine all lemmas; new lemmas will be used to strip new information from each previously
            // existing lemma via sense comparisons.  Lexical differences will be reconciled by the sense comparisons;
            // the remainder are treated like new senses here.
            bool newParteme = false;
            foreach (Parteme parteme in partemeList)
            {
                // An exact lookup by lemma and part of speech means the same word under another
                // part of speech counts as a new parteme.
                Parteme refParteme = CurrentLemmaBoss.GetExactParteme(parteme.Lemma, parteme.POS);

                // ignore "new" senses so as not to bother unmodified modules
                // (reported sense statistics will be bogus because they are not immediately integrated)
                if (refParteme == null)
                {
                    parteme.IsFlagged = true;
                    newParteme = true;
                    continue;
                }

                // add all borrowed lexemes to the reference parteme; all but the most basic info
                // will be stripped by the reciprocal sense comparison run
                if (parteme.LexemeCount > 0)
                {
                    // A missing lexeme is added both to the lemma store and to the matching
                    // parteme. The parteme's lexemes are re-sorted only when something was added.
                    bool changedParteme = false;
                    foreach (Lexeme lexeme in parteme.Lexemes)
                    {
                        if (!refParteme.HasLexemeByID(lexeme.ID))
                        {
                            CurrentLemmaBoss.AddExistingLexeme(lexeme);
                            refParteme.AddLexeme(lexeme);
                            lexeme.IsMarked = true;
                            CurrentLemmaBoss.HasPlaceholders = true;
                            changedParteme = true;
                        }
                    }
                    if (changedParteme)
                        refParteme.SortLexemes();
                }
            }
            // add any "new" lemmas
            if (newParteme)
            {
                foreach (Parteme parteme in partemeList)
                {
                    if (parteme.IsFlagged)
                    {
                        // New partemes are added whole, and each of their lexemes is registered
                        // with the store and marked.
                        CurrentLemmaBoss.AddParteme(parteme);
                        parteme.IsFlagged = false;
                        if (parteme.LexemeCount > 0)
                        {
                            foreach (Lexeme lexeme in parteme.Lexemes)
                            {
                                CurrentLemmaBoss.AddExistingLexeme(lexeme);
                                lexeme.IsMarked = true;
                            }
                        }
                    }
                }
                CurrentLemmaBoss.HasPlaceholders = true;
                // we don't create placeholders for stock senses; they will be subsumed in chronological sense comparisons
                // if we add them here then modifications will spread among all symbols that share that sense
            }

            // Logs the library name, elapsed ticks, and the symbol, sense and lexeme counts of the
            // temporary stores.
            Console.WriteLine("Integrated {0}: {1} ({2} x {3} x {4})", languageRecord.SymbolFolder.LibraryName, System.Environment.TickCount - clock,
                LanguageDataRecord.LocalSymbolBoss.SymbolCount, LanguageDataRecord.LocalSenseBoss.SenseCount,
                LanguageDataRecord.LocalLemmaBoss.LexemeCount);

            // The temporary stores are released; the merged items now live in the global stores.
            LanguageDataRecord.LocalSymbolBoss = null;
            LanguageDataRecord.LocalSenseBoss = null;
            LanguageDataRecord.LocalLemmaBoss = null;
        }

        /// <summary>
        /// When the folder's name differs from the file name, the folder takes the file name, its
        /// composite names are replaced by one user tag, and the folder is renamed. Example: file
        /// Birds holding a folder named My Symbols becomes library Birds with the composite
        /// Library:User\Birds.
        /// </summary>
        public void UpdateUserLibrary(SymbolDataManager symbolManager, string path)
        {
            string libraryName = Path.GetFileNameWithoutExtension(path);
            // string.Compare with no options is culture-aware and case-sensitive, so a folder name
            // that differs only in case is still renamed.
            if (string.Compare(symbolManager.SymbolFolder.Name, libraryName) == 0)
                return;

            symbolManager.SymbolFolder.LibraryName = libraryName;
            symbolManager.SymbolFolder.CompositeNameList.Clear();
            string compositeName = string.Format("Library:User\\{0}", libraryName);
            symbolManager.SymbolFolder.CompositeNameList.Add(compositeName);
            symbolManager.SymbolFolder.Rename(libraryName);
        }

        public SymbolDataManager AddUserLibrary()
        {
            return AddUserLibrary("My Symbols" + LibraryExtension, "My Symbols", "Custom", "");
        }

        /// <summary>
        /// Builds a writable folder with version 1, a time stamp and one user composite name,
        /// creates its tag core with the family as Style, and adds the new manager to the end of
        /// the list. The file path is the user folder joined with fileName.
        /// </summary>
        public SymbolDataManager AddUserLibrary(string fileName, string libraryName, string familyName, string description)
        {
            string userFilePath = Path.Combine(_userFolderPath, fileName);
            SymbolDataManager newSymbolManager = new SymbolDataManager();
            newSymbolManager.Open(userFilePath);
            // Open is called here without an access mode, and what it does with a missing file
            // depends on SymbolDataManager.
            SymbolDataFolder symbolFolder = new SymbolDataFolder(libraryName, false);
            symbolFolder.IsReadOnly = false;
            symbolFolder.FamilyName = familyName;
            symbolFolder.LibraryName = libraryName;
            symbolFolder.LibraryVersion = 1;
            symbolFolder.LibraryStamp = DateTime.Now.ToString();
            symbolFolder.LibraryDescription = description;
            // the access to the tag core carries the associated composite name up the token chain
            // (hacky; obviously we will need to fix this)
            symbolFolder.CompositeNameList = new List<string>();
            symbolFolder.CompositeNameList.Add(string.Format("Library:User\\{0}", libraryName));
            TagCore customTagCore = TagBoss.Instance.CreateTagCore(symbolFolder.CompositeNameList[0]);
            customTagCore.Style = familyName;

            // The folder is set both as SymbolFolder and as a child of the root folder, creating
            // the root when Open left it null.
            newSymbolManager.SymbolFolder = symbolFolder;
            if (newSymbolManager.RootFolder == null)
            {
                newSymbolManager.RootFolder = new DataManager.DataFolder();
            }
            newSymbolManager.RootFolder.Add(symbolFolder);
            _symbolManagerList.Add(newSymbolManager);

            return newSymbolManager;
        }

        /// <summary>
        /// Ordinal and case-sensitive. Returns null for a null or empty name and when no library
        /// matches.
        /// </summary>
        public SymbolDataManager GetSymbolManager(string libraryName)
        {
            if (string.IsNullOrEmpty(libraryName))
                return null;

            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (string.CompareOrdinal(symbolManager.LibraryName, libraryName) == 0)
                    return symbolManager;
            }

            return null;
        }

        public SymbolDataManager GetSymbolManagerFromSymbol(Symbol symbol)
        {
            return GetSymbolManagerFromSymbol(symbol.ID.ToString());
        }

        /// <summary>
        /// The identifier is cleaned first, so a meta-tag prefix, a mono suffix or a SYM: prefix
        /// does not block the match. The first manager in list order that holds the record is
        /// returned.
        /// </summary>
        public SymbolDataManager GetSymbolManagerFromSymbol(string identifier)
        {
            identifier = CleanIdentifier(identifier);
            if (string.IsNullOrEmpty(identifier))
                return null;

            foreach (SymbolDataManager symbolManager in _symbolManagerList)
            {
                if (symbolManager.GetSymbolRecord(identifier) != null)
                    return symbolManager;
            }

            return null;
        }

        public SymbolDataRecord GetSymbolRecord(Symbol symbol)
        {
            return GetSymbolRecord(symbol.ID.ToString());
        }

        /// <summary>
        /// Checks every manager in list order and returns the first record found, or null when the
        /// list is not yet built or the cleaned identifier is empty.
        /// </summary>
        private SymbolDataRecord GetSymbolRecord(string identifier)
        {
            identifier = CleanIdentifier(identifier);
            if (string.IsNullOrEmpty(identifier))
                return null;

            if (_symbolManagerList != null)
            {
                foreach (SymbolDataManager symbolManager in _symbolManagerList)
                {
                    SymbolDataRecord symbolRecord = symbolManager.GetSymbolRecord(identifier);
                    if (symbolRecord != null)
                        return symbolRecord;
                }
            }

            return null;
        }

        public bool HasSymbolRecord(string identifier)
        {
            if (GetSymbolRecord(identifier) != null)
                return true;
            return false;
        }

        /// <summary>
        /// A mono identifier moves the index past the colour frames when the record has a mono
        /// image. Example: index 0 with MonoFrameOffset 2 loads stream 2, and returns null when
        /// AltStreamCount is 2 or less.
        /// </summary>
        public Image GetImage(string identifier, int index)
        {
            bool useMonoFlag = IdentifierHasMonoMarker(identifier);

            SymbolDataRecord dataRecord = GetSymbolRecord(identifier);
            if (dataRecord == null)
                return null;

            if (useMonoFlag && dataRecord.HasMonoImage)
                index = index + dataRecord.MonoFrameOffset;

            if (dataRecord.AltStreamCount <= index)
                return null;

            return dataRecord.LoadImage(index);
        }

        public Image GetImage(string identifier)
        {
            return GetImage(identifier, 0);
        }

        /// <summary>
        /// Chooses the frame range from the marker. Without a mono image the count is FrameCount
        /// from offset 0. With one, a mono identifier gets MonoFrameCount frames from
        /// MonoFrameOffset and a plain one gets ColorFrameCount frames from 0. Example: offset 2
        /// and a mono count of 2 load streams 2 and 3.
        /// </summary>
        public Image[] GetImages(string identifier)
        {
            bool useMonoFlag = IdentifierHasMonoMarker(identifier);

            SymbolDataRecord dataRecord = GetSymbolRecord(identifier);
            if (dataRecord == null || dataRecord.AltStreamCount == 0)
                return null;

            int frameCount = dataRecord.FrameCount;
            int offset = 0;
            if (dataRecord.HasMonoImage)
            {
                if (useMonoFlag)
                {
                    frameCount = dataRecord.MonoFrameCount;
                    offset = dataRecord.MonoFrameOffset;
                }
                else
                {
                    frameCount = dataRecord.ColorFrameCount;
                    offset = 0;
                }
            }

            Image[] images = new Image[frameCount];
            for (int k = 0; k < frameCount; k++)
            {
                images[k] = dataRecord.LoadImage(offset + k);
            }

            return images;
        }

        /// <summary>
        /// Copies the selected frame streams onto another record, using the same range rules as
        /// GetImages. It stops and returns false on the first stream the target refuses, and
        /// streams already added stay on the target.
        /// </summary>
        public bool AddImageStreamsToRecord(string identifier, DataManager.DataRecord record)
        {
            bool useMonoFlag = IdentifierHasMonoMarker(identifier);

            // The marker is read before the null check, so a null record returns false without any
            // lookup.
            if (record == null)
                return false;

            SymbolDataRecord dataRecord = GetSymbolRecord(identifier);
            if (dataRecord == null || dataRecord.AltStreamCount == 0)
                return false;

            int frameCount = dataRecord.FrameCount;
            int offset = 0;
            if (dataRecord.HasMonoImage)
            {
                if (useMonoFlag)
                {
                    frameCount = dataRecord.MonoFrameCount;
                    offset = dataRecord.MonoFrameOffset;
                }
                else
                {
                    frameCount = dataRecord.ColorFrameCount;
                    offset = 0;
                }
            }

            for (int k = 0; k < frameCount; k++)
            {
                if (record.AddAltStream(dataRecord.AltStreams[offset + k]) < 0)
                    return false;
            }

            return true;
        }

        public bool IdentifierHasMonoMarker(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return false;
            return identifier.EndsWith(MonoMarker);
        }

        /// <summary>
        /// Reads UseMonoFlag from LWDataManager.LanguageManager instead of this instance's own
        /// property, so the two can differ if they are separate objects.
        /// </summary>
        public string GetAdjustedIdentifier(Symbol symbol)
        {
            if (LWDataManager.LanguageManager.UseMonoFlag)
            {
                return symbol.ID.ToString() + MonoMarker;
            }
            else
                return symbol.ID.ToString();
        }

        /// <summary>
        /// Closes every library and then writes the change file. The change file is built from the
        /// in-memory stores, not from the libraries, so closing the libraries first does not affect
        /// it.
        /// </summary>
        public void Close()
        {
            foreach (SymbolDataManager libraryManager in _symbolManagerList)
            {
                libraryManager.Close();
            }
            SaveLanguageChangesToBinary(Path.Combine(_userFolderPath, "LanguageChanges.Data"), Token.CurrentFileVersion);

            CultureBoss.Close();
        }

        public void Flush()
        {
            CultureBoss.FlushAll();
        }

        /// <summary>
        /// File layout: version; editable category tag names; for each changed stock sense, its ID,
        /// tags and a short count of lexemes with lemma and frequency, ended by int 0; for each
        /// changed stock symbol, its ID and tags, ended by 0; then full records of editable senses,
        /// ended by 0. LoadLanguageChangesFromBinary reads the sections in this order.
        /// </summary>
        public void SaveLanguageChangesToBinary(string path, int version)
        {
            // Tags are written without keys here, and the setting is restored in finally whether
            // the write succeeds or not.
            bool useKeys = TagBoss.UseKeysForBinary;
            TagBoss.UseKeysForBinary = false;

            // save changes to stream
            FileStream mainStream = File.Create(path);
            BinaryWriter mainWriter = new BinaryWriter(mainStream);
            try
            {
                mainWriter.Write(version);

                // tag cores first; ensures tag refs are available during subsequent reads
                List<TagCore> categoryList = TagBoss.Instance.CategoryTagClass.GetTagCoreList();
                // Editable category tags are written first, so the loader can recreate them before
                // any tag in the later sections refers to them.
                List<TagCore> editableCategoryList = new List<TagCore>();
                foreach (TagCore tagCore in categoryList)
                {
                    if (tagCore.IsEditable)
                        editableCategoryList.Add(tagCore);
                }
                mainWriter.Write(editableCategoryList.Count);
                foreach (TagCore tagCore in editableCategoryList)
                    mainWriter.Write(tagCore.GetCompositeName());

                foreach (Sense sense in GlobalSenseBoss)
                {
                    // Only stock senses that are flagged outdated qualify. Relation tags are left
                    // out, and only editable lexemes are kept as added words.
                    if (sense.IsOutdated && !sense.IsEditable)
                    {

                        // candidate for a language change struct
                        List<Tag> tagList = new List<Tag>();
                        foreach (Tag tag in sense.GetTagListFromTagClass(TagBoss.Instance.CategoryTagClass))
                        {
                            if (!(tag is RelationTag))
                                tagList.Add(tag);
                        }
                        foreach (Tag tag in sense.GetTagListFromTagClass(TagBoss.Instance.GenericTagClass))
                        {
                            if (!(tag is RelationTag))
                                tagList.Add(tag);
                        }

                        List<Lexeme> lexemeList = new List<Lexeme>();
                        if (sense.LexemeCount > 0)
                        {
                            foreach (Lexeme lexeme in sense.Lexemes)
                            {
                                if (lexeme.IsEditable)
                                    lexemeList.Add(lexeme);
                            }
                        }

                        // A sense with no remaining tags or lexemes writes nothing, so the loader
                        // never meets an empty entry.
                        if (tagList.Count == 0 && lexemeList.Count == 0)
                            continue;

                        // save tags
                        mainWriter.Write(sense.ID);
                        // The sense ID written above doubles as the loop marker, and the loader
                        // stops at 0, so a sense with ID 0 cannot be stored here.
                        TagBoss.SaveTagsToBinary(mainWriter, Token.CurrentFileVersion, tagList.ToArray());

                        // save lexemes
                        mainWriter.Write((Int16)lexemeList.Count);
                        foreach (Lexeme lexeme in lexemeList)
                        {
                            mainWriter.Write(lexeme.Lemma);
                            mainWriter.Write(lexeme.Frequency);
                        }
                    }
                }
                // Int 0 ends the stock sense section. The symbol section follows with the same
                // terminator.
                mainWriter.Write(0);

                foreach (Symbol symbol in GlobalSymbolBoss)
                {
                    if (symbol.IsOutdated && !symbol.IsEditable)
                    {
                        // candidate for a language change struct
                        List<Tag> tagList = new List<Tag>();
                        // Only outdated Legacy:Label tags with a real value are kept; an empty
                        // value or "<default>" is dropped.
                        foreach (Tag tag in symbol.GetTagListFromTagClass("Legacy:Label"))
                        {
                            if (tag.IsOutdated && !string.IsNullOrEmpty(tag.Value) && tag.Value != "<default>")
                                tagList.Add(tag);
                        }

                        // A symbol with nothing to save has its outdated flag cleared here, so
                        // later saves skip it.
                        if (tagList.Count == 0)
                        {
                            symbol.IsOutdated = false;
                            continue;
                        }

                        // save tags
                        mainWriter.Write(symbol.ID);
                        TagBoss.SaveTagsToBinary(mainWriter, Token.CurrentFileVersion, tagList.ToArray());
                    }
                }
                mainWriter.Write(0);

                // Editable senses whose default symbol is missing or not editable are written in
                // full. Those whose default symbol is editable are left out of this file.
                foreach (Sense sense in GlobalSenseBoss)
                {
                    if (sense.IsEditable)
                    {
                        // if sense is not owned by an object with lemmas... the way this is written, it 
                        // has to be
                        if (sense.DefaultSymbol == null || !sense.DefaultSymbol.IsEditable)
                        {
                            // Lexemes are detached while the sense writes itself, so the record
                            // holds no lexeme links. They are put back at once, and the lexemes
                            // follow as parteme and lexeme pairs.
                            Lexeme[] cache = sense.Lexemes;
                            sense.Lexemes = null;
                            sense.SaveToBinary(mainWriter, version);
                            sense.Lexemes = cache;

                            // This int count is what the loader reads for version 11 and later;
                            // older files assumed exactly one pair.
                            mainWriter.Write(sense.LexemeCount);
                            if (sense.LexemeCount > 0)
                            {
                                foreach (Lexeme lexeme in sense.Lexemes)
                                {
                                    Parteme parteme = lexeme.ParentParteme;

                                    // The same detaching keeps the parteme record free of its
                                    // lexeme list and the lexeme record free of its senses, so the
                                    // graph is rebuilt on load instead of copied in.
                                    cache = parteme.Lexemes;
                                    parteme.Lexemes = null;
                                    parteme.SaveToBinary(mainWriter, version);
                                    parteme.Lexemes = cache;

                                    Sense[] senseCache = lexeme.Senses;
                                    lexeme.Senses = null;
                                    lexeme.SaveToBinary(mainWriter, version);
                                    lexeme.Senses = senseCache;
                                }
                            }
                        }
                    }
                }

                mainWriter.Write(0);
                return;
            }
            catch
            {
                // An exception ends the write quietly. The finally block still closes the file,
                // which keeps whatever was written before the failure.
                return;
            }
            finally
            {
                mainWriter.Close();
                mainStream.Close();
                TagBoss.UseKeysForBinary = useKeys;
            }
        }

        /// <summary>
        /// Reads the file written by SaveLanguageChangesToBinary and applies it to the global
        /// stores. A missing file does nothing. An exception stops reading, and changes applied
        /// before it remain.
        /// </summary>
        public void LoadLanguageChangesFromBinary(string path)
        {
            if (!File.Exists(path))
                return;

            // Keys are switched off to match the writer, and the previous value is restored in
            // finally. UseRigorousTagChecks is set false here and not restored by this method.
            bool useKeys = TagBoss.UseKeysForBinary;
            TagBoss.UseKeysForBinary = false;
            TagBoss.UseRigorousTagChecks = false;

            FileStream mainStream = File.OpenRead(path);
            BinaryReader mainReader = new BinaryReader(mainStream);
            try
            {
                int importVersion = mainReader.ReadInt32();

                int eventsLeft;
                Sense sense;
                Symbol symbol;

                // tag cores have to be read first so the references later in the stream work
                int count = mainReader.ReadInt32();
                // Tag cores are created when missing and marked editable before any tag list is
                // read, so that the tag references below resolve.
                for (int n = 0; n < count; n++)
                {
                    string name = mainReader.ReadString();
                    TagCore tagCore = TagBoss.Instance.GetTagCore(name);
                    if (tagCore == null)
                    {
                        tagCore = TagBoss.Instance.CreateTagCore(name);
                    }
                    tagCore.IsEditable = true;
                }

                // The first int of each entry is the sense ID; 0 ends the section.
                eventsLeft = mainReader.ReadInt32();
                while (eventsLeft != 0)
                {
                    sense = GlobalSenseBoss.GetSense(eventsLeft);

                    // The tags and lexemes are always read, even when the sense no longer exists,
                    // to keep the stream aligned for the next entry.
                    Tag[] tagList = TagBoss.Instance.LoadTagsFromBinary(mainReader, importVersion);

                    Int16 lexemeCount = mainReader.ReadInt16();
                    List<Lexeme> lexemeList = new List<Lexeme>();
                    for (int i = 0; i < lexemeCount; i++)
                    {
                        Lexeme newLexeme = new Lexeme(0);
                        newLexeme.SafetyLabel = mainReader.ReadString();
                        newLexeme.Frequency = mainReader.ReadInt32();
                        lexemeList.Add(newLexeme);
                    }

                    // The next ID is read before applying, so an unknown sense is skipped with the
                    // stream already in place.
                    eventsLeft = mainReader.ReadInt32();
                    if (sense != null)
                    {
                        sense.IsOutdated = true;
                        if (tagList != null)
                        {
                            foreach (Tag tag in tagList)
                            {
                                // A tag is added only when the sense lacks that tag core, and the
                                // core records the new reference.
                                if (!sense.HasTagCore(tag.TagCore))
                                {
                                    sense.AddTag(tag);
                                    tag.TagCore.AddReference(sense, tag);
                                }
                            }
                        }

                        // Saved lexemes are re-created under the part of speech of the sense's
                        // default lexeme. A sense without lexemes has no such part of speech, so
                        // its saved lexemes are dropped.
                        if (sense.LexemeCount != 0)
                        {
                            PartOfSpeech pos = sense.DefaultLexeme.ParentParteme.POS;

                            foreach (Lexeme lexeme in lexemeList)
                            {
                                Lexeme newLexeme = CurrentLemmaBoss.AddLexeme(lexeme.SafetyLabel, pos);
                                newLexeme.IsEditable = true;
                                newLexeme.IsOutdated = true;
                                newLexeme.Frequency = lexeme.Frequency;
                                sense.AddLexeme(newLexeme, true);
                            }
                        }
                    }
                }

                eventsLeft = mainReader.ReadInt32();
                while (eventsLeft != 0)
                {
                    symbol = GlobalSymbolBoss.GetSymbol(eventsLeft);

                    Tag[] tagList = TagBoss.Instance.LoadTagsFromBinary(mainReader, importVersion);

                    eventsLeft = mainReader.ReadInt32();
                    // Symbol tags are added without a duplicate check, each marked outdated so the
                    // next save writes them again.
                    if (symbol != null)
                    {
                        symbol.IsOutdated = true;
                        if (tagList != null && tagList.Length > 0)
                        {
                            foreach (Tag tag in tagList)
                            {
                                tag.IsOutdated = true;
                                symbol.AddTag(tag);
                            }
                        }
                    }
                }

                // Editable senses were added to the format at version 8, so older files end here.
                if (importVersion >= 8)
                {
                    eventsLeft = mainReader.ReadInt32();
                    while (eventsLeft != 0)
                    {
                        // The ID read as the loop marker also opens the sense record, so the
                        // stream steps back four bytes before Sense.LoadFromBinary reads it again.
                        mainReader.BaseStream.Seek(-4, SeekOrigin.Current);
                        Sense newSense = new Sense(eventsLeft);
                        newSense.LoadFromBinary(mainReader, importVersion);
                        newSense.IsEditable = true;   // provisionally

                        // Files before version 11 hold exactly one parteme and lexeme pair per
                        // sense.
                        int lexemeCount = 1;
                        if (importVersion >= 11)
                            lexemeCount = mainReader.ReadInt32();

                        // A sense is kept when it has tags, or when at least one of its pairs
                        // links it to a lexeme below.
                        bool isEnabled = false;
                        if (newSense.TagCount > 0)
                            isEnabled = true;
                        for (int i = 0; i < lexemeCount; i++)
                        {
                            Parteme parteme = new Parteme(0);
                            parteme.LoadFromBinary(mainReader, importVersion);
                            Lexeme lexeme = new Lexeme(0);
                            lexeme.LoadFromBinary(mainReader, importVersion);


                            // A word not yet in the store is created from the model. If the word
                            // already exists, the lexeme is added only when the sense has symbols,
                            // so a symbol-less sense does not add a second meaning to a stock
                            // word.
                            if (CurrentLemmaBoss.GetExactParteme(parteme) == null)
                            {
                                Parteme realParteme = CurrentLemmaBoss.AddPartemeFromModel(parteme);
                                Lexeme realLexeme = realParteme.DefaultLexeme;
                                realLexeme.Frequency = lexeme.Frequency;
                                realLexeme.Flags = lexeme.Flags;
                                realParteme.IsEditable = true;
                                realLexeme.IsEditable = true;

                                realLexeme.AddSense(newSense, true);
                                isEnabled = true;
                            }
                            else if (newSense.SymbolCount > 0)
                            {
                                Lexeme realLexeme = CurrentLemmaBoss.AddLexeme(parteme.Word, parteme.POS);
                                realLexeme.Frequency = lexeme.Frequency;
                                realLexeme.Flags = lexeme.Flags;
                                realLexeme.IsEditable = true;
                                realLexeme.AddSense(newSense, true);
                                isEnabled = true;
                            }
                        }

                        // A sense that is not kept is dropped without being added to any store.
                        if (isEnabled)
                        {
                            // A clash with a sense already present moves the new sense to the next
                            // custom ID. Example: with HighestCustomID 7000 it becomes 7001.
                            if (GlobalSenseBoss.GetSense(newSense.ID) != null)
                            {
                                newSense.ID = GlobalSenseBoss.HighestCustomID + 1;
                            }
                            
                            newSense.AddReferences(TagReferenceType.Sense);
                            GlobalSenseBoss.SenseList.Add(newSense);

                            // The saved symbol links are replaced by live ones. Each symbol still
                            // in the store gets the sense as well; with none left the sense keeps
                            // no symbol list.
                            if (newSense.SymbolCount > 0)
                            {
                                // ensure that only symbols in the current database are tied to this sense
                                List<Symbol> symbolList = new List<Symbol>();
                                foreach (Symbol refSymbol in newSense.Symbols)
                                {
                                    Symbol realSymbol = GlobalSymbolBoss.GetSymbol(refSymbol.ID);
                                    if (realSymbol != null)
                                    {
                                        symbolList.Add(realSymbol);

                                        // this is necessary for the custom symbols to be usable
                                        realSymbol.AddSense(newSense, false);
                                    }
                                }
                                if (symbolList.Count == 0)
                                {
                                    // we aren't implementing this sense until it has at least one live symbol linkage
                                    newSense.Symbols = null;
                                }
                                else
                                {
                                    newSense.Symbols = symbolList.ToArray();
                                }
                            }
                        }

                        // Reads the next record's ID, or the 0 that ends the file.
                        eventsLeft = mainReader.ReadInt32();
                    }
                }

            }
            catch
            {
                return;
            }
            finally
            {
                mainReader.Close();
                mainStream.Close();
                TagBoss.UseKeysForBinary = useKeys;
            }
        }

        public TagRefType GetTagRefType()
        {
            return TagRefType.SymbolTag;
        }

        /// <summary>
        /// Returns whatever TagBoss gives for the tag core named MJ, which GetDirectories and the
        /// caller then use as the browse root.
        /// </summary>
        public object GetRootDirectory()
        {
            return TagBoss.Instance.GetTagCore("MJ");
        }

        /// <summary>
        /// Runs a label-anywhere search for symbols through lemmas in the effective search
        /// language, first on terms and then on sentences, then converts each result. Symbolate
        /// preferences are switched on only for this search.
        /// </summary>
        private void GetSymbolMatches(List<SearchResult> resultList, SearchEntry searchEntry)
        {
            LocalSearchBoss.LiteralSearchType = Charity.SearchTypeEnum.LabelAnywhere;   
            LocalSearchBoss.LiteralSearchTerm = searchEntry.LiteralSearchTerm;
            LocalSearchBoss.SetSearchLanguage(CultureBoss.EffectiveSearchLanguage);
            LocalSearchBoss.UseSymbolatePreferences = true;

            LocalSearchBoss.DoTokenSearch(SearchMethodEnum.SymbolsViaLemmas, true, SearchSequenceEnum.TermThenSentence);

            LocalSearchBoss.UseSymbolatePreferences = false;

            // ResultList is rebuilt by the next search, so the results are copied out here at
            // once.
            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                SearchResult result = ConvertCharityResultToAtlasResult(charityResult, TokenTypeEnum.Symbol);
                if (result != null)
                    resultList.Add(result);
            }
        }

        /// <summary>
        /// Searches partemes through lemmas with the parteme sort and then restores the family sort
        /// before reading results. The sort changes only order, so reading ResultList after the
        /// reset still sees this search's results.
        /// </summary>
        public void GetPartemeMatches(List<SearchResult> resultList, SearchEntry searchEntry)
        {
            LocalSearchBoss.LiteralSearchType = Charity.SearchTypeEnum.LabelAnywhere;
            LocalSearchBoss.LiteralSearchTerm = searchEntry.LiteralSearchTerm;
            LocalSearchBoss.SetSearchLanguage(CultureBoss.EffectiveSearchLanguage);
            LocalSearchBoss.SetStandardPartemeSort();
            LocalSearchBoss.DoTokenSearch(SearchMethodEnum.PartemesViaLemmas, true, SearchSequenceEnum.TermOnly);
            ResetStandardSort();

            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                SearchResult result = ConvertCharityResultToAtlasResult(charityResult, TokenTypeEnum.Parteme);
                if (result != null)
                    resultList.Add(result);
            }

            // this should take place in SearchBoss ideally
            AdjustPartemeResults(resultList);
        }

        /// <summary>
        /// The delegates are not used; LocalSearchBoss does the matching, scoring and sorting, and
        /// only symbols are searched.
        /// </summary>
        public void GetMatches(List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
        {
            GetSymbolMatches(resultList, searchEntry);
        }

        /// <summary>
        /// A startDir that is not a TagCore becomes null through the as cast, which browses from
        /// the category tag class.
        /// </summary>
        public void GetDirectories(List<SearchResult> resultList, object startDir, bool getReferences, bool recurseReferences, Comparison<SearchResult> CompareResults)
        {
            GetFolderResults(TokenTypeEnum.Symbol, resultList, startDir as TagCore, getReferences, recurseReferences);
        }

        /// <summary>
        /// Browses the tag tree below the given core for tokens of the type. Parteme results then
        /// get part-of-speech labels when words repeat.
        /// </summary>
        public void GetFolderResults(TokenTypeEnum tokenType, List<SearchResult> resultList, TagCore parentTagCore, bool getReferences, bool recurseReferences)
        {
            if (parentTagCore == null)
                parentTagCore = TagBoss.Instance.CategoryTagClass;
            LocalSearchBoss.DoTokenBrowse(parentTagCore, tokenType, getReferences, true, recurseReferences);

            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                SearchResult result = ConvertCharityResultToAtlasResult(charityResult, tokenType);
                if (result != null)
                    resultList.Add(result);
            }
            
            if (tokenType == TokenTypeEnum.Parteme)
            {
                // this should take place in SearchBoss ideally
                AdjustPartemeResults(resultList);
            }
        }

        /// <summary>
        /// Expects results sorted so that equal lemmas sit next to each other. Each run of two or
        /// more equal lemmas has its display string set to the lemma followed by a readable part of
        /// speech. Example: run as a verb, run as a noun, then runner gives two labelled run
        /// entries and leaves runner unchanged.
        /// </summary>
        private void AdjustPartemeResults(List<SearchResult> resultList)
        {
            // add part of speech indicator in case of identical words with different parts of speech
            for (int k = 0; k < resultList.Count - 1; k++)
            {
                // A result without a lexeme, such as a tag folder, neither starts nor ends a run.
                Lexeme lexemeA = resultList[k].ResultLexeme;
                if (lexemeA != null)
                {
                    Lexeme lexemeB = resultList[k + 1].ResultLexeme;
                    if (lexemeB == null)
                        continue;
                    int compareValue = string.CompareOrdinal(lexemeA.Lemma, lexemeB.Lemma);
                    if (compareValue == 0)
                    {
                        // The inner loop labels the whole run at once; later k values inside the
                        // same run label it again with the same strings.
                        for (int i = k; i < resultList.Count; i++)
                        {
                            if (resultList[i].ResultLexeme == null || string.CompareOrdinal(lexemeA.Lemma, resultList[i].ResultLexeme.Lemma) != 0)
                                break;
                            resultList[i].BestString = string.Format("{0} ({1})", lexemeA.Lemma, CultureBoss.GetReadablePartOfSpeech(resultList[i].ResultParteme.POS));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Maps a search result to the application's result type. A tag becomes a folder when it
        /// matched as the current category and a tag entry otherwise. A token becomes a symbol or
        /// vocabulary entry by type. Any other type yields null, which callers skip.
        /// </summary>
        private SearchResult ConvertCharityResultToAtlasResult(Charity.SearchResult charityResult, TokenTypeEnum tokenType)
        {
            SearchResult result = null;
            if (charityResult.LocalTag != null)
            {
                TagCore tagCore = charityResult.LocalTag.TagCore;
                if (charityResult.ResultOrigin == Charity.ResultOriginEnum.CurrentCategoryMatch)
                {
                    result = new SearchResult(tagCore, SearchResultType.Folder);
                }
                else
                {
                    result = new SearchResult(tagCore, SearchResultType.Tag);
                }
                result.ResultOrigin = ResultOriginEnum.CurrentTagMatch;
                result.BestString = charityResult.BestString;
                result.ID = tagCore.GetCompositeName();
            }
            else
            {
                // Unknown is resolved from the result itself, with a symbol first and then a
                // lexeme. Results with neither stay Unknown and return null.
                if (tokenType == TokenTypeEnum.Unknown)
                {
                    // if the token type is adaptive
                    // this should go in the token browse code
                    if (charityResult.LocalSymbol != null)
                        tokenType = TokenTypeEnum.Symbol;
                    else if (charityResult.LocalLexeme != null)
                        tokenType = TokenTypeEnum.Parteme;
                }

                if (tokenType == TokenTypeEnum.Symbol)
                {
                    // The ID is the symbol ID in text, matching the identifiers that
                    // CleanIdentifier and GetSymbol accept.
                    result = new SearchResult(charityResult.LocalSymbol, SearchResultType.Symbol);
                    result.ResultSense = charityResult.LocalSense;
                    result.ResultLexeme = charityResult.LocalLexeme;
                    result.ResultOrigin = ResultOriginEnum.ContentMatch;
                    result.BestString = charityResult.BestString;
                    result.ID = charityResult.LocalSymbol.ID.ToString();
                    result.MatchScore = charityResult.MatchScore;
                }
                else if (tokenType == TokenTypeEnum.Parteme || tokenType == TokenTypeEnum.Lexeme)
                {
                    // note: we substitute parteme for lexeme and forcibly attach a symbol for the sense command
                    result = new SearchResult(charityResult.LocalLexeme, SearchResultType.Vocabulary);
                    // Vocabulary results keep the sense and carry the symbol as ForceSymbol; their
                    // ID is the lexeme ID.
                    result.ResultSense = charityResult.LocalSense;
                    result.ResultLexeme = charityResult.LocalLexeme;
                    result.ForceSymbol = charityResult.LocalSymbol;
                    result.ResultOrigin = ResultOriginEnum.ContentMatch;
                    result.BestString = charityResult.BestString;
                    result.ID = charityResult.LocalLexeme.ID.ToString();
                    result.MatchScore = charityResult.MatchScore;
                }
            }

            return result;
        }

        // Will be deprecated when we have multiple tag filters in SearchBoss
        public bool SetDynamicLibraryFilter(string superLibraryName)
        {
            // A null or empty name clears the dynamic filter and returns true. An unknown library
            // returns false. Otherwise the library's composite names are added as family tags
            // without clearing first, so callers clear the filter after their search.
            if (string.IsNullOrEmpty(superLibraryName))
            {
                LocalSearchBoss.DynamicMediaFilter.ClearAll();
            }
            else
            {
                SymbolDataManager symbolManager = GetLibrary(superLibraryName);
                if (symbolManager == null)
                    return false;

                foreach (string compositeName in symbolManager.CompositeNameList)
                {
                    LocalSearchBoss.DynamicMediaFilter.AddFamilyTag(compositeName);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first exact-label match in search order, or null when nothing matches.
        /// </summary>
        public SymbolReference GetExactSymbolRef(string label)
        {
            List<SymbolReference> symbolRefList = GetExactSymbolRefList(label);
            if (symbolRefList == null || symbolRefList.Count == 0)
                return null;
            return symbolRefList[0];
        }

        /// <summary>
        /// Searches exact labels for symbols through lemmas, terms only. Each result becomes a
        /// reference to its symbol and sense; null means no match, never an empty list.
        /// </summary>
        public List<SymbolReference> GetExactSymbolRefList(string label)
        {
            LocalSearchBoss.LiteralSearchTerm = label;
            LocalSearchBoss.LiteralSearchType = Charity.SearchTypeEnum.LabelExact;
            LocalSearchBoss.SetSearchLanguage(CultureBoss.EffectiveSearchLanguage);
            LocalSearchBoss.DoTokenSearch(SearchMethodEnum.SymbolsViaLemmas, false, SearchSequenceEnum.TermOnly);
            // The dynamic filter is cleared after the search, so one left by an earlier call still
            // applies during this one.
            LocalSearchBoss.DynamicMediaFilter.ClearAll();
            
            
            if (LocalSearchBoss.ResultList.Count == 0)
                return null;

            List<SymbolReference> symbolRefList = new List<SymbolReference>();
            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                symbolRefList.Add(new SymbolReference(charityResult.LocalSymbol, charityResult.LocalSense, true));
            }

            return symbolRefList;
        }

        /// <summary>
        /// Limits the search to a named library when one is given and returns null when that
        /// library does not exist. An exact match compares whole labels and a non-exact one matches
        /// whole words.
        /// </summary>
        public List<SymbolReference> GetSymbolRefListFromExactLabel(string label, bool exactMatch, string superLibraryName)
        {
            // tune query according to presence of symbol library name
            if (!SetDynamicLibraryFilter(superLibraryName))
                return null;

            LocalSearchBoss.LiteralSearchTerm = label;
            // if null - use active search language
            LocalSearchBoss.SetSearchLanguage(CultureBoss.EffectiveSearchLanguage);
            if (exactMatch)
                LocalSearchBoss.LiteralSearchType = SearchTypeEnum.LabelExact;
            else
                LocalSearchBoss.LiteralSearchType = SearchTypeEnum.WordExact;
            LocalSearchBoss.DoTokenSearch(SearchMethodEnum.SymbolsViaLemmas, false, SearchSequenceEnum.TermOnly);
            LocalSearchBoss.DynamicMediaFilter.ClearAll();

            if (LocalSearchBoss.ResultList.Count == 0)
                return null;

            List<SymbolReference> symbolRefList = new List<SymbolReference>();
            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                symbolRefList.Add(new SymbolReference(charityResult.LocalSymbol, charityResult.LocalSense, true));
            }

            return symbolRefList;
        }

        /// <summary>
        /// Browses the symbols tagged with a name inside an optional library. A name with a colon
        /// is read as a full composite name. Otherwise generic tags are tried and then category
        /// tags. Returns null when the tag or any result is missing.
        /// </summary>
        public List<Symbol> GetSymbolListFromTag(string tagName, string superLibraryName)
        {
            if (!SetDynamicLibraryFilter(superLibraryName))
                return null;

            TagCore symbolTagCore = null;
            if (tagName.Contains(":"))
                symbolTagCore = TagBoss.Instance.GetTagCore(tagName);
            else
            {
                symbolTagCore = TagBoss.Instance.GenericTagClass.GetDescendant(tagName);
                if (symbolTagCore == null)
                    symbolTagCore = TagBoss.Instance.CategoryTagClass.GetDescendant(tagName);
            }
            if (symbolTagCore == null)
                return null;

            // Clearing right after the browse keeps the library filter from leaking into later
            // searches.
            LocalSearchBoss.DoTokenBrowse(symbolTagCore, TokenTypeEnum.Symbol, true, false, true);
            LocalSearchBoss.DynamicMediaFilter.ClearAll();

            if (LocalSearchBoss.ResultList.Count == 0)
                return null;

            // process final symbol list in order
            List<Symbol> symbolList = new List<Symbol>();
            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                symbolList.Add(charityResult.LocalSymbol);
            }

            return symbolList;
        }

        /// <summary>
        /// Browses partemes under a tag with the sense sort, then restores the family sort. Returns
        /// an empty list, not null, when the tag is unknown, and keeps only lexeme results that are
        /// partemes.
        /// </summary>
        public List<Parteme> GetPartemeListFromTag(string tagName)
        {
            List<Parteme> partemeList = new List<Parteme>();

            TagCore partemeTagCore = null;
            if (tagName.Contains(":"))
                partemeTagCore = TagBoss.Instance.GetTagCore(tagName);
            else
            {
                partemeTagCore = TagBoss.Instance.GenericTagClass.GetDescendant(tagName);
                if (partemeTagCore == null)
                    partemeTagCore = TagBoss.Instance.CategoryTagClass.GetDescendant(tagName);
            }
            if (partemeTagCore == null)
                return partemeList;

            LocalSearchBoss.SetStandardSenseSort();
            LocalSearchBoss.DoTokenBrowse(partemeTagCore, TokenTypeEnum.Parteme, true, false, true);
            ResetStandardSort();

            // process final result list in order
            foreach (var charityResult in LocalSearchBoss.ResultList)
            {
                if (charityResult.LocalLexeme != null && charityResult.LocalLexeme is Parteme)
                {
                    partemeList.Add(charityResult.LocalLexeme as Parteme);
                }
            }

            return partemeList;
        }

        /// <summary>
        /// Strips decorations in a fixed order. Text after the first "::" is returned at once, so a
        /// mono marker after it is kept. Otherwise a trailing mono marker and then a leading SYM:
        /// are removed. Example: "SYM:123" with the marker becomes "123"; "a::123" becomes "123".
        /// </summary>
        public static string CleanIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return identifier;

            // cut off any meta-tags
            int metaTagSeparator = identifier.IndexOf("::");
            // A "::" at index 0 is not treated as a separator, so such a string falls through to
            // the other checks.
            if (metaTagSeparator > 0)
                return identifier.Substring(metaTagSeparator + 2);

            // cut off a trailing mono marker
            if (identifier.EndsWith(MonoMarker))
            {
                identifier = identifier.Substring(0, identifier.Length - MonoMarker.Length);
            }

            // cut off initial SYM: tag
            if (identifier.StartsWith("SYM:"))
                return identifier.Substring(4);
            
            return identifier;
        }

        /// <summary>
        /// After cleaning, only a positive integer, as judged by the parser, is looked up; anything
        /// else returns null.
        /// </summary>
        public Symbol GetSymbol(string identifier)
        {
            identifier = CleanIdentifier(identifier);

            if (PelteMex.Prediction.Parser.Instance.IsPositiveInteger(identifier))
            {
                int id = Convert.ToInt32(identifier);
                return GlobalSymbolBoss.GetSymbol(id);
            }

            return null;
        }

        /// <summary>
        /// Unlike GetSymbol, no cleaning or check is done, so a non-numeric identifier makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public Sense GetSense(string identifier)
        {
            int id = Convert.ToInt32(identifier);
            return GlobalSenseBoss.GetSense(id);
        }

        public Lexeme GetLexeme(string identifier)
        {
            int id = Convert.ToInt32(identifier);
            return CurrentLemmaBoss.GetLexeme(id);
        }

        public SymbolReference GetSymbolRef(string identifier)
        {
            return new SymbolReference(identifier);
        }

        /// <summary>
        /// Prefers the display name of the library that holds the symbol's record. Without a record
        /// it falls back to the Library tag, named relative to its tag class, and returns an empty
        /// string when neither exists.
        /// </summary>
        public string GetLibraryName(Charity.Symbol symbol)
        {
            if (symbol == null)
                return "";

            SymbolDataRecord symbolRecord = GetSymbolRecord(symbol);
            if (symbolRecord != null)
            {
                // The record's DataManager is cast with as, so this relies on records found
                // through these managers belonging to a SymbolDataManager.
                SymbolDataManager symbolManager = symbolRecord.DataManager as SymbolDataManager;
                return symbolManager.DisplayName;
            }
            else
            {
                Tag tag = symbol.GetTagFromTagClass("Library");
                if (tag != null)
                    return tag.TagCore.GetCompositeName(tag.TagCore.TagClass);
            }
            return "";
        }

        public bool HasSearchSenses()
        {
            if (CultureBoss.SearchLanguage.HasSenses)
            {
                return true;
            }
            return false;
        }
        public bool HasLine1Senses()
        {
            if (CultureBoss.Line1Language == null)
                return false;
            if (CultureBoss.Line1Language.HasSenses)
            {
                return true;
            }
            return false;
        }
        public bool HasLine2Senses()
        {
            if (CultureBoss.Line2Language == null)
                return false;
            if (CultureBoss.Line2Language.HasSenses)
            {
                return true;
            }
            return false;
        }

        public bool HasSearchInflector()
        {
            if (CultureBoss.SearchLanguage.HasInflector)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// New senses take the next ID above HighestCustomID and are created editable and viable.
        /// </summary>
        public Sense AddSimpleSense(string safetyLabel)
        {
            Sense newSense = new Sense(GlobalSenseBoss.HighestCustomID + 1);
            GlobalSenseBoss.AddSense(newSense);
            newSense.SafetyLabel = safetyLabel;
            newSense.IsEditable = true;
            newSense.IsViable = true;

            return newSense;
        }

        /// <summary>
        /// The model carries one Generic:Custom tag; AddParteme moves the model's tags onto the new
        /// sense.
        /// </summary>
        public Parteme AddSimpleParteme(string lemma, PartOfSpeech pos)
        {
            Parteme modelParteme = new Parteme(0);
            modelParteme.Word = lemma;
            modelParteme.POS = pos;
            modelParteme.Frequency = 1;
            modelParteme.Tags = new Tag[1];
            modelParteme.Tags[0] = TagBoss.Instance.GetTagCore("Generic:Custom");

            return AddParteme(modelParteme);
        }

        /// <summary>
        /// Builds a parteme from the model, creates one editable sense labelled with the word,
        /// links the default lexeme to it, and gives the sense the model's tag array, registering
        /// each tag with its core.
        /// </summary>
        public Parteme AddParteme(Parteme modelParteme)
        {
            if (modelParteme == null)
                return null;

            Parteme newParteme = CurrentLemmaBoss.AddPartemeFromModel(modelParteme);
            Lexeme lexeme = newParteme.DefaultLexeme;
            lexeme.IsEditable = true;
            newParteme.IsEditable = true;

            Sense newSense = new Sense(GlobalSenseBoss.HighestCustomID + 1);
            GlobalSenseBoss.AddSense(newSense);
            newSense.SafetyLabel = newParteme.Word;
            newSense.IsEditable = true;
            newSense.IsViable = true;

            lexeme.AddSense(newSense, true);

            // hacking in attributes from the model parteme
            newSense.Tags = modelParteme.Tags;
            // The sense now shares the model's tag array, so changes made to that array later show
            // on the sense too.
            foreach (Tag tag in newSense.Tags)
            {
                tag.TagCore.AddReference(newSense, tag, true);
            }

            return newParteme;
        }

        /// <summary>
        /// New symbol IDs follow the last symbol in the list when that symbol is editable, and
        /// HighestCustomID plus one otherwise. Example: HighestCustomID 5000 and an editable last
        /// symbol 5003 give 5004. Each new symbol gets one new editable sense.
        /// </summary>
        public Symbol AddBasicSymbol(string safetyLabel)
        {
            int candidateID = GlobalSymbolBoss.HighestCustomID + 1;
            Symbol lastSymbol = GlobalSymbolBoss.SymbolList[GlobalSymbolBoss.SymbolCount - 1];
            if (lastSymbol != null && lastSymbol.IsEditable)
                candidateID = lastSymbol.ID + 1;
            Symbol newSymbol = new Symbol(candidateID);
            newSymbol.SafetyLabel = safetyLabel;
            newSymbol.IsEditable = true;
            GlobalSymbolBoss.AddSymbol(newSymbol);

            Sense newSense = new Sense(GlobalSenseBoss.HighestCustomID + 1);
            GlobalSenseBoss.AddSense(newSense);
            newSense.SafetyLabel = safetyLabel;
            newSense.IsEditable = true;
            newSense.IsViable = true;

            newSymbol.AddSense(newSense, true);

            return newSymbol;
        }

        public Symbol AddSymbol(List<string> labelList, List<TagCore> tagCoreList, PartOfSpeech pos)
        {
            Symbol symbol = AddBasicSymbol(labelList[0]);
            Sense newSense = symbol.DefaultSense;
            
            if (CultureBoss.Line1Language.HasSenses)
            {
                foreach (string label in labelList)
                {
                    Lexeme newLexeme = CurrentLemmaBoss.AddLexeme(label, pos);
                    newLexeme.IsEditable = true;
                    newLexeme.IsViable = true;
                    newLexeme.Frequency = 10;
                    newSense.AddLexeme(newLexeme, true);
                    // A parteme with exactly one lexeme was just created by AddLexeme, so only a
                    // new parteme is made editable; an existing word stays as it was, apart from
                    // viability and frequency.
                    if (newLexeme.ParentParteme.LexemeCount == 1)
                        newLexeme.ParentParteme.IsEditable = true;
                    newLexeme.ParentParteme.IsViable = true;
                    newLexeme.ParentParteme.Frequency += newLexeme.Frequency;
                }
            }
            else
            {
                string labels = string.Join("@@@", labelList.ToArray());
                symbol.SetLabels(labels, CultureBoss.Line1Language.ISOName);
                if (CultureBoss.Line1Language == CultureBoss.SearchLanguage)
                {
                    symbol.SetSearchLabels(CultureBoss.SearchLanguage.ISOName, false);
                }
            }

            if (tagCoreList != null)
            {
                foreach (TagCore tagCore in tagCoreList)
                {
                    newSense.AddTag(tagCore);
                    tagCore.AddReference(TagReferenceType.Sense, newSense, tagCore);
                }
            }

            return symbol;
        }

        /// <summary>
        /// Tags the symbol with the library's first composite name, then stores the image as frame
        /// 0 in a new record keyed by the symbol ID, with no mono frames.
        /// </summary>
        public Symbol AddSymbol(SymbolDataManager symbolManager, Image image, List<string> labelList, List<TagCore> tagCoreList, PartOfSpeech pos)
        {
            Symbol symbol = AddSymbol(labelList, tagCoreList, pos);
            TagCore tagCore = TagBoss.Instance.GetTagCore(symbolManager.CompositeNameList[0]);
            if (tagCore != null)
                symbol.AddTag(tagCore);

            // save to datamanager
            SymbolDataRecord symbolRecord = new SymbolDataRecord(symbol.ID.ToString());
            symbolRecord.Width = image.Width;
            symbolRecord.Height = image.Height;
            symbolRecord.MonoFrameCount = 0;
            symbolManager.AddSymbolRecord(symbolRecord);
            symbolRecord.SaveImage(image, 0);

            return symbol;
        }

        /// <summary>
        /// Category tag cores go through the basic AddSymbol, and generic ones are added to the
        /// same sense here. Each raw image becomes frame k, either as an Image or as a file; a file
        /// name may end in gif@n to pick frame n of an animated gif.
        /// </summary>
        public Symbol AddSymbol(SymbolDataManager symbolManager, List<string> labelList, List<TagCore> genericTagCoreList, List<TagCore> categoryTagCoreList, List<object> rawImageList, PartOfSpeech pos)
        {
            Symbol symbol = AddSymbol(labelList, categoryTagCoreList, pos);
            Sense newSense = symbol.DefaultSense;

            if (genericTagCoreList != null)
            {
                foreach (TagCore tagCore in genericTagCoreList)
                {
                    newSense.AddTag(tagCore);
                    tagCore.AddReference(TagReferenceType.Sense, newSense, tagCore);
                }
            }

            // add root folder tag
            TagCore rootTagCore = TagBoss.Instance.GetTagCore(symbolManager.CompositeNameList[0]); // should be root name
            if (rootTagCore != null)
                symbol.AddTag(rootTagCore);

            // Marks the folder as outdated after the new symbol is tagged.
            symbolManager.SymbolFolder.IsOutdated = true;

            // save to datamanager
            SymbolDataRecord symbolRecord = new SymbolDataRecord(symbol.ID.ToString());
            for (int k = 0; k < rawImageList.Count; k++)
            {
                object rawImage = rawImageList[k];

                // The record is registered with the manager when frame 0 arrives. Its size comes
                // from that first image, and later frames add to the same record.
                if (rawImage is Image)
                {
                    Image image = rawImage as Image;
                    if (k == 0)
                    {
                        symbolRecord.Width = image.Width;
                        symbolRecord.Height = image.Height;
                        symbolRecord.MonoFrameCount = 0;
                        symbolManager.AddSymbolRecord(symbolRecord);
                    }
                    symbolRecord.SaveImage(image, k);
                }

                else if (rawImage is FileSystemInfo)
                {
                    string filename = (rawImage as FileSystemInfo).FullName;
                    // The extension is taken without its dot and in lower case. Example: "a.gif@3"
                    // gives "gif@3".
                    string extension = Path.GetExtension(filename).Substring(1).ToLower();

                    if (k == 0)
                    {
                        if (extension == "wmf")
                        {
                            symbolRecord.SymbolType = SymbolImageType.WMF;
                        }
                        else if (extension == "emf")
                        {
                            symbolRecord.SymbolType = SymbolImageType.EMF;
                        }
                        else if (extension == "png")
                        {
                            symbolRecord.SymbolType = SymbolImageType.PNG;
                        }
                        else if (extension == "jpg" || extension == "jpeg")
                        {
                            symbolRecord.SymbolType = SymbolImageType.JPG;
                        }
                        else if (extension == "gif")
                        {
                            symbolRecord.SymbolType = SymbolImageType.GIF;
                        }
                        else if (extension.StartsWith("gif"))
                        {
                            // A frame-qualified gif is stored as PNG. The file name drops the "@n"
                            // part: for "a.gif@3", length 7 minus 5 plus 3 keeps "a.gif".
                            symbolRecord.SymbolType = SymbolImageType.PNG;
                            filename = filename.Substring(0, filename.Length - extension.Length + 3);
                        }
                        else
                        {
                            symbolRecord.SymbolType = SymbolImageType.Unknown;
                        }
                        // The file is opened only to read its size for the record and is disposed
                        // at once; the stored data comes from the save calls below.
                        Image image = Common.SafeOpenImageFile(filename);
                        symbolRecord.Width = image.Width;
                        symbolRecord.Height = image.Height;
                        symbolRecord.MonoFrameCount = 0;
                        // need the image attributes for the metadata
                        image.Dispose();
                        symbolManager.AddSymbolRecord(symbolRecord);
                    }

                    // Frames after the first still carry "@n" in their name, so they are trimmed
                    // here. Frame 0 was already trimmed above.
                    if (extension.StartsWith("gif@"))
                    {
                        // single frames of an animated gif are addressed as "gif@<frame>"
                        int frame = Convert.ToInt32(extension.Substring(4));
                        if (k != 0)
                        {
                            filename = filename.Substring(0, filename.Length - extension.Length + 3);
                        }
                        // The file itself, as SafeOpenImageFile keeps only the first frame.
                        Image image = Image.FromFile(filename);
                        // The frame index is chosen in the image's own frame dimension, and that
                        // frame is what SaveImage writes.
                        FrameDimension dimension = Utilities.GetFrameDimension(image);
                        int frameCount = image.GetFrameCount(dimension);
                        image.SelectActiveFrame(dimension, frame);
                        symbolRecord.SaveImage(image, k);
                        image.Dispose();
                    }
                    else
                    {
                        // Other files are handed to the record by path.
                        symbolRecord.SaveImage(filename, k);
                    }
                }
            }

            return symbol;
        }

        /// <summary>
        /// Copies a legacy library into a writable library. The existing library is reused when
        /// asked for and found; otherwise a new one is created in the Custom family under a free
        /// name. Any exception ends the import silently, and symbols already added stay.
        /// </summary>
        public void ImportLegacyLibrary(string legacyPath, string libraryName, bool useExistingManagerIfPossible)
        {
            if (!File.Exists(legacyPath))
                return;
            try
            {
                // Without a name, the file name is used and a new library is always created.
                if (string.IsNullOrEmpty(libraryName))
                {
                    libraryName = Path.GetFileNameWithoutExtension(legacyPath);
                    useExistingManagerIfPossible = false;
                }

                SymbolDataManager symbolManager = null;
                if (useExistingManagerIfPossible)
                    symbolManager = GetSymbolManager(libraryName);
                if (symbolManager == null)
                {
                    string originalLibraryName = libraryName;
                    string libraryFileName = string.Format("{0}{1}", libraryName, LibraryExtension);
                    string libraryFilePath = Path.Combine(_userFolderPath, libraryFileName);
                    int postfix = 1;
                    // A numeric suffix is added until the file name is free. Example: when both
                    // Lib and "Lib 1" exist, the new library is "Lib 2".
                    while (File.Exists(libraryFilePath))
                    {
                        libraryName = string.Format("{0} {1}", originalLibraryName, postfix);
                        libraryFileName = string.Format("{0}{1}", libraryName, LibraryExtension);
                        libraryFilePath = Path.Combine(_userFolderPath, libraryFileName);
                        postfix++;
                    }

                    symbolManager = AddUserLibrary(libraryFileName, libraryName, "Custom", string.Format("Imported from {0}", Path.GetFileName(legacyPath)));
                }

                TitanLibrary titanLibrary = new TitanLibrary();
                titanLibrary.LoadLibrary(legacyPath);

                foreach (TitanSymbol titanSymbol in titanLibrary.TitanSymbolList)
                {
                    List<string> labelList = new List<string>();
                    // The first label holds the primary labels separated by carriage returns; a
                    // symbol without one is labelled "unknown".
                    if (titanSymbol.LabelList.Count > 0 && !string.IsNullOrEmpty(titanSymbol.LabelList[0]))
                    {
                        string[] labelSubList = titanSymbol.LabelList[0].Split('\r');
                        labelList.AddRange(labelSubList);
                    }
                    else
                    {
                        labelList.Add("unknown");
                    }

                    MemoryStream colorStream = null;
                    Image colorImage = null;
                    // A metafile image may also hand back its stream through the ref argument; a
                    // bitmap is read from a BMP buffer. Both are released after AddSymbol has
                    // stored the image.
                    if (titanSymbol.ColorSymbolHelper.Type == SymbolHelperType.TitanWMF)
                    {
                        colorImage = MetafileHelper.GetMetafileFromData(titanSymbol.ColorSymbolHelper.Buffer, ref colorStream);
                    }
                    else
                    {
                        colorStream = new MemoryStream(titanSymbol.ColorSymbolHelper.GetBmpBuffer());
                        colorImage = new Bitmap(colorStream);
                    }

                    // Every imported symbol is tagged Generic:Custom and Cat:Imported Symbols in
                    // addition to its own categories.
                    List<TagCore> genericTagCoreList = new List<TagCore>();
                    genericTagCoreList.Add(TagBoss.Instance.GetTagCore("Generic:Custom"));
                    genericTagCoreList.Add(TagBoss.Instance.GetTagCore("Cat:Imported Symbols"));

                    List<TagCore> categoryTagCoreList = new List<TagCore>();
                    foreach (string category in titanLibrary.GetCategoryList(titanSymbol))
                    {
                        // A legacy category becomes an editable tag below Generic:Custom, with
                        // "MJ:" turned into a path step. Example: "MJ:Food" gives
                        // "Generic:Custom\MJ\Food".
                        string tagString = string.Format("Generic:Custom\\{0}", category.Replace("MJ:", "MJ\\"));
                        TagCore newTagCore = TagBoss.Instance.CreateTagCore(tagString);
                        newTagCore.IsEditable = true;
                        categoryTagCoreList.Add(newTagCore);
                    }

                    // The call goes through the shared LanguageManager rather than this instance,
                    // and the import's category tags are passed in with the generic tags.
                    genericTagCoreList.AddRange(categoryTagCoreList);
                    // PartOfSpeech.Noun is used for every imported label.
                    Symbol newSymbol = LWDataManager.LanguageManager.AddSymbol(symbolManager, colorImage, labelList, genericTagCoreList, PartOfSpeech.Noun);
                    colorImage.Dispose();
                    if (colorStream != null)
                        colorStream.Close();

                    // add localized labels
                    for (int m = 1; m < titanSymbol.LabelList.Count; m++)
                    {
                        // Label slots from index 1 onward hold other languages, named through the
                        // legacy library's index, with carriage returns turned into the "@@@"
                        // separator.
                        if (!string.IsNullOrEmpty(titanSymbol.LabelList[m]))
                        {
                            string isoString = titanLibrary.GetIsoLanguageNameFromIndex(m);
                            newSymbol.AddLabels(titanSymbol.LabelList[m].Replace("\r", "@@@"), isoString);
                        }
                    }

                    // add MONO image
                    if (titanSymbol.MonoSymbolHelper != null && titanSymbol.MonoSymbolHelper.HasData)
                    {
                        // The mono image is added to the record that AddSymbol just created.
                        SymbolDataRecord symbolRecord = symbolManager.GetSymbolRecord(newSymbol.ID.ToString());
                        colorStream = null;
                        if (titanSymbol.MonoSymbolHelper.Type == SymbolHelperType.TitanWMF)
                        {
                            colorImage = MetafileHelper.GetMetafileFromData(titanSymbol.MonoSymbolHelper.Buffer, ref colorStream);
                        }
                        else
                        {
                            colorStream = new MemoryStream(titanSymbol.MonoSymbolHelper.GetBmpBuffer());
                            colorImage = new Bitmap(colorStream);
                        }

                        // The mono frame goes to stream 1, right after the single colour frame,
                        // with a count of 1.
                        symbolRecord.MonoFrameCount = 1;
                        symbolRecord.SaveImage(colorImage, 1);
                        colorImage.Dispose();
                        if (colorStream != null)
                            colorStream.Close();
                    }
                }
            }
            catch { }
        }

        #endregion
    }
}
