/*
 * Keeps a tag hierarchy in memory, keyed by tag id, where each TagRecord holds parent and child id
 * lists, per-language labels, a source kind and references to tagged objects. TagManager owns the
 * dictionary. Open creates the root record, and the file overload then reads records one at a time
 * through a Tokenizer; Close writes each record back and drops the dictionary. Links are stored on
 * both sides, but the text format stores only parents, and loading rebuilds each parent's child
 * list, creating a placeholder parent when a child is read before it. Paths are backslash-joined
 * label chains below the root, resolved by TagFromPath and built by PathFromTag, and the search
 * helpers turn matching records and their references into SearchResult entries.
 */
namespace PelteMex.LWData {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    using System.Windows.Forms;
    using PelteMex.Interfaces;
    using System.Xml;
    using System.Xml.XPath;

    #region TagRecord Definition

    /// <summary>
    /// Node of the tag tree. Links to other records are kept as id strings rather than object
    /// references, so resolving a parent or child always goes through TagManager.GetTagRecord.
    /// Lookups such as GetChildNamed and GetDirectories skip an id whose record is missing.
    /// </summary>
    public class TagRecord : IExportable {
        string _id; // id of tag
        List<string> _parentTags;  // id's of parent's (hopefully only one most of the time)
        List<string> _childTags; // id's of child's. empty for most leaves.
        List<TagReference> _references;  // the things that reference this tag, can be of various types
        /// <summary>
        /// SetLabelForLanguage replaces an existing entry for a language instead of adding a second
        /// one, so through that method each LanguageID appears at most once.
        /// </summary>
        List<LabelInLanguage> _languageLabels;
        /// <summary>
        /// The constructor sets this to UserGenerated; any other value makes ReadOnly true.
        /// </summary>
        TagSourceEnum _tagSource;

        public string Id {
            get {
                return(_id);
            }
            set {
                _id = value;
            }
        }

        public List<string> Parents {
            get {
                return(_parentTags);
            }
        }

        public List<string> Children {
            get {
                return(_childTags);
            }
        }

        public List<TagReference> References {
            get {
                return (_references);
            }
        }

        public List<LabelInLanguage> Labels {
            get {
                return(_languageLabels);
            }
        }

        public bool HasChildren {
            get {
                if (_childTags == null || _childTags.Count == 0) {
                    return(false);
                }
                return(true);
            }
        }

        /// <summary>
        /// Scans the child ids in order and returns the id of the first existing child whose
        /// current-language label equals name, ignoring case. Returns null when no child matches.
        /// Child ids with no record in tagManager are skipped.
        /// </summary>
        public string GetChildNamed(string name, TagManager tagManager) {
            foreach (string tagChildId in _childTags) {
                TagRecord tagRecord = tagManager.GetTagRecord(tagChildId);
                if (tagRecord != null) {
                    if (tagRecord.LabelForLanguage(CultureBoss.CurrentLanguageID).Equals(name, StringComparison.OrdinalIgnoreCase)) {
                        return (tagRecord.Id);
                    }
                }
            }
            return (null);
        }

        public TagSourceEnum TagSource {
            get {
                return (_tagSource);
            }
            set {
                _tagSource = value;
            }
        }

        /// <summary>
        /// Every source other than UserGenerated counts as read-only, so Core records such as the
        /// root and the imported records created by TagManager.Open are read-only.
        /// </summary>
        public bool ReadOnly {
            get {
                return (_tagSource != TagSourceEnum.UserGenerated);
            }
        }

        public bool IsCore {
            get {
                return (_tagSource == TagSourceEnum.Core );
            }
        }

        /// <summary>
        /// A null list is replaced by a new empty one, so Parents and Children are never null. A
        /// non-null list is stored as given, not copied, so the caller and this record share it and
        /// a change made through either one shows in both.
        /// </summary>
        public TagRecord(string id, List<string> parents, List<string> children) {
            _id = id;
            if (parents == null) {
                _parentTags = new List<string>();
            } else {
                _parentTags = parents;
            }

            if (children == null) {
                _childTags = new List<string>();
            } else {
                _childTags = children;
            }

            _references = new List<TagReference>();
            _languageLabels = new List<LabelInLanguage>(); 
            _tagSource = TagSourceEnum.UserGenerated;
        }

        public bool HasParent(string tagId) {
            return (_parentTags.Contains(tagId));
        }

        public bool HasChild(string tagId) {
            return (_childTags.Contains(tagId));
        }


        /// <summary>
        /// Adds the id only when it is absent, so repeated calls keep a single entry. This updates
        /// only this record. Callers such as Load and TagManager.AddNewTagRecord add the matching
        /// child link on the other record themselves.
        /// </summary>
        public void AddParent(string tagId) {
            if (!HasParent(tagId)) {
                _parentTags.Add(tagId);
            }
        }

        /// <summary>
        /// List.Remove drops the first occurrence and does nothing when the id is absent.
        /// </summary>
        public void RemoveParent(string tagId) {
            _parentTags.Remove(tagId);
        }

        public void AddChild(string tagId) {
            if (!HasChild(tagId)) {
                _childTags.Add(tagId);
            }
        }

        public void RemoveChild(string tagId) {
            _childTags.Remove(tagId);
        }

        /// <summary>
        /// Falls back in a fixed order: the label for langId, then the English label, then the Id.
        /// For example, a record with no labels returns its Id for any language after at most one
        /// recursive call. Null comes back only when a stored label is itself null.
        /// </summary>
        public string LabelForLanguage(LanguageID langId) {
            foreach (LabelInLanguage labelSpec in _languageLabels) {
                if (labelSpec.LangId == langId) {
                    return(labelSpec.Label);
                }
            }
            if (langId == LanguageID.English) {
                return(Id);
            } else {
                return(LabelForLanguage(LanguageID.English));
            }
        }

        /// <summary>
        /// Updates the existing entry for lang in place; otherwise appends a new entry.
        /// </summary>
        public void SetLabelForLanguage(LanguageID lang, string label) {
            foreach (LabelInLanguage labelSpec in _languageLabels) {
                if (labelSpec.LangId == lang) {
                    labelSpec.Label = label;
                    return;
                }
            }
            _languageLabels.Add(new LabelInLanguage(lang, label));
        }

        /// <summary>
        /// Reads one record body from the text format written by Save. The tokenizer must sit just
        /// after the record's id string, which LoadOneTag has already consumed. The body is a
        /// series of keyword sections, each ending with a Period, and a lone Period closes the
        /// record. Returns false on an unexpected token, leaving whatever was read so far applied.
        /// </summary>
        internal bool Load(Tokenizer tokenizer, TagManager mgr) {
            for (TokenType token = tokenizer.GetToken(); token != TokenType.Period; ) { 
                if (token != TokenType.Atom) {
                    return(false); // bad format
                }
                string keyword = tokenizer.Token;
                switch (keyword) {
                    case "Parents": {
                        // Reads parent id strings until the section's Period. The comma between
                        // entries is optional, so both separated and unseparated lists load.
                        for (token = tokenizer.GetToken(); token != TokenType.Period; ) {
                            if (token != TokenType.String) {
                                return (false); // bad format
                            }
                            string parentId = tokenizer.Token;

                            AddParent(parentId);

                            // we must make sure that our parents also know about us.
                            TagRecord parentRecord;
                            if (!mgr.HasTagRecord(parentId)) {
                                // the parent doesn't exist just yet, but we need to create it so that
                                // when it's loaded, this kid-tag will show up as a child.
                                mgr.AddTagRecord(parentId);
                            }
                            parentRecord = mgr.GetTagRecord(parentId);
                            if (parentRecord != null) {
                                // Links the parent back to this record. This is how child lists
                                // are rebuilt, because Save never writes Children.
                                parentRecord.AddChild(_id);
                            }

                            token = tokenizer.GetToken();
                            if (token == TokenType.Comma) {
                                token = tokenizer.GetToken(); // skip the comma
                            }
                        }
                        break;
                    }
                    case "Labels": {
                        for (token = tokenizer.GetToken(); token != TokenType.Period; ) {
                            LanguageID langId;
                            // The conditions run in text order because each GetToken call advances
                            // the stream: a language atom, a colon, then the label string. A
                            // language name that is not a LanguageID name fails the whole record.
                            if (token != TokenType.Atom ||
                                (langId = LanguageFromString(tokenizer.Token)) == LanguageID.BadLanguage ||
                                tokenizer.GetToken() != TokenType.Colon ||
                                tokenizer.GetToken() != TokenType.String) {
                                return (false);
                            }
                       
                            SetLabelForLanguage(langId, tokenizer.Token);
                            token = tokenizer.GetToken();
                            if (token == TokenType.Comma) {
                                token = tokenizer.GetToken(); // skip the comma
                            }
                        }
                        break;
                    }
                    case "Source": {
                        // Reads the source name. A name that is neither of the two checked
                        // literals goes to Enum.Parse, which throws ArgumentException for a name
                        // TagSourceEnum does not define.
                        token = tokenizer.GetToken();
                        if (string.CompareOrdinal(tokenizer.Token, "UserGenerated") == 0) {
                            this.TagSource = TagSourceEnum.UserGenerated;
                        } else if (string.CompareOrdinal(tokenizer.Token, "Core") == 0) {
                            this.TagSource = TagSourceEnum.Core;
                        } else {
                            this.TagSource = (TagSourceEnum)Enum.Parse(typeof(TagSourceEnum), tokenizer.Token);
                        }
                        // Consumes the section's closing Period so that the GetToken after the
                        // switch reads the next keyword.
                        token = tokenizer.GetToken();
                        break;
                    }                        
                }
                // Reads the next keyword or the record's closing Period. An unrecognised keyword
                // falls through the switch, and only that one token is consumed.
                token = tokenizer.GetToken();
            }
            return(true);
        }

        /// <summary>
        /// Writes the id as a string, then a Parents section and a Labels section only when they
        /// are non-empty, then Source always, then the record's closing period and a blank line.
        /// Children and References are not written. Children come back on load from each child's
        /// own Parents section.
        /// </summary>
        internal bool Save(Tokenizer tokenizer) {
            tokenizer.WriteAsString(_id);
            tokenizer.NewLine();

            if (_parentTags.Count > 0) {
                tokenizer.Write("  Parents  ");
                bool first = true;
                foreach (string parentTag in _parentTags) {
                    if (!first) {
                        tokenizer.Write(", ");
                    } else {
                        first = true;
                    }
                    tokenizer.WriteAsString(parentTag);
                }
                tokenizer.Write(".");
                tokenizer.NewLine();
            }

            if (_languageLabels.Count > 0) {
                tokenizer.Write("  Labels   ");
                bool first = true;
                foreach (LabelInLanguage langLabel in _languageLabels) {
                    if (!first) {
                        tokenizer.Write(", ");
                    } else {
                        first = true;
                    }
                    // Writes the enum name, which LanguageFromString maps back to the same
                    // LanguageID when loading.
                    tokenizer.Write(StringFromLanguage(langLabel.LangId));
                    tokenizer.Write(":");
                    tokenizer.WriteAsString(langLabel.Label);
                }
                tokenizer.Write(".");
                tokenizer.NewLine();
            }
            tokenizer.Write("  Source   ");
            // The enum name is what the Source case in Load reads back.
            tokenizer.Write(_tagSource.ToString());
            tokenizer.Write(".");
            tokenizer.NewLine();
            tokenizer.Write(".");
            tokenizer.NewLine(); tokenizer.NewLine();
            return(true);
        }

        /// <summary>
        /// Enum.IsDefined is checked before Enum.Parse, so an unknown name yields BadLanguage
        /// instead of an exception. The name match is case-sensitive.
        /// </summary>
        private LanguageID LanguageFromString(string str) {
            if (!Enum.IsDefined(typeof(LanguageID), str)) {
                return (LanguageID.BadLanguage);
            } else {
                return ((LanguageID)Enum.Parse(typeof(LanguageID), str));
            }
        }

        private string StringFromLanguage(LanguageID languageId) {
            return (System.Enum.GetName(typeof(LanguageID), languageId));
        }

        /// <summary>
        /// TagObject and tobj are compared as object, which means by reference. Two equal but
        /// distinct strings or boxed values therefore do not match.
        /// </summary>
        public bool HasTag(TagRefType ttype, object tobj) {
            foreach (TagReference tref in References) {
                if (tref.TagType == ttype && tref.TagObject == tobj) {
                    return(true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Makes two passes: one counts the references of ttype, the other fills an array of
        /// exactly that size in list order. For example, references of types X, Y, X queried for X
        /// give a two-element array. With no match it returns false and leaves tagged unchanged.
        /// </summary>
        public bool GetTaggedOfType(TagRefType ttype, ref object [] tagged) {
            int count = 0;
            foreach (TagReference tref in References) {
                if (tref.TagType == ttype) {
                    count++;
                }
            }
            if (count == 0) {
                return (false);
            } 
            tagged = new object [count];
            int i = 0;
            foreach (TagReference tref in References) {
                if (tref.TagType == ttype) {
                    tagged[i++] = tref.TagObject;
                }
            }
            return (true);
        }

        /// <summary>
        /// Always returns true, with an empty array when there are no references. The array is new,
        /// but its elements are the same TagReference objects held in References.
        /// </summary>
        public bool GetTagged(ref TagReference [] tagged) {
            tagged = new TagReference [References.Count];
            int i = 0;
            foreach (TagReference tref in References) {
                tagged[i++] = tref;
            }
            return (true);
        }

        public bool HasReferenceType(TagRefType ttype) {
            if (References == null || References.Count == 0) {
                return (false);
            }

            foreach (TagReference tref in References) {
                if (tref.TagType == ttype) {
                    return (true);
                }
            }
            return (false);
        }

        // Load and Save for tag category editing
        public void Load(IXPathNavigable TagRecordNode){
            XPathNavigator nav = TagRecordNode.CreateNavigator();
            this._id = nav.GetAttribute("id", String.Empty);

            XPathNodeIterator iter = nav.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext()) {
                if (String.Equals(iter.Current.Name, "labels", StringComparison.Ordinal)) {
                    Int32 l = Convert.ToInt32(iter.Current.GetAttribute("length", String.Empty));
                    XPathNodeIterator iterLabelNode = iter.Current.SelectChildren(XPathNodeType.Element);
                    while (iterLabelNode.MoveNext()) {
                        this.SetLabelForLanguage((LanguageID)Enum.Parse(typeof(LanguageID), iterLabelNode.Current.Name), iterLabelNode.Current.Value);
                    }
                }
                else if (String.Equals(iter.Current.Name, "parents", StringComparison.Ordinal)) {
                    Int32 l = Convert.ToInt32(iter.Current.GetAttribute("length", String.Empty));
                    XPathNodeIterator iterParentNode = iter.Current.SelectChildren(XPathNodeType.Element);
                    while (iterParentNode.MoveNext()) {
                        AddParent(iterParentNode.Current.Value);
                    }
                }
                else if (String.Equals(iter.Current.Name, "children", StringComparison.Ordinal)) {
                    Int32 l = Convert.ToInt32(iter.Current.GetAttribute("length", String.Empty));
                    XPathNodeIterator iterChildNode = iter.Current.SelectChildren(XPathNodeType.Element);
                    while (iterChildNode.MoveNext()) {
                        AddChild(iterChildNode.Current.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a tagRecord element with an id attribute. The parents, children and labels groups
        /// are written only when non-empty, each with a length attribute holding its count. Each
        /// label becomes an element named after its LanguageID. Source and References are not
        /// written.
        /// </summary>
        public void Save(XmlWriter xmlWriter){
            xmlWriter.WriteStartElement("tagRecord");
            xmlWriter.WriteAttributeString("id", this._id);
            if (this.Parents.Count > 0) {
                xmlWriter.WriteStartElement("parents");
                xmlWriter.WriteAttributeString("length", this.Parents.Count.ToString());
                for (Int32 i = 0; i < this.Parents.Count; i++) {
                    xmlWriter.WriteElementString("parent", Parents[i].ToString());
                }
                xmlWriter.WriteEndElement();
            }

            if (this.Children.Count > 0) {
                xmlWriter.WriteStartElement("children");
                xmlWriter.WriteAttributeString("length", this.Children.Count.ToString());
                for (Int32 i = 0; i < this.Children.Count; i++) {
                    xmlWriter.WriteElementString("child", Children[i].ToString());
                }
                xmlWriter.WriteEndElement();
            }
            if (this.Labels.Count > 0) {
                xmlWriter.WriteStartElement("labels");
                xmlWriter.WriteAttributeString("length", this.Labels.Count.ToString());
                for (Int32 i = 0; i < this.Labels.Count; i++) {
                    xmlWriter.WriteElementString(this.Labels[i].LangId.ToString(), this.Labels[i].Label);
                }
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
        }
    }
    
    #endregion

    /// <summary>
    /// Holds every TagRecord by id and implements the tree operations on top of them. A session
    /// runs from Open, through lookups and edits, to Close. After Close the dictionary is null, so
    /// any later call that touches it throws NullReferenceException.
    /// </summary>
    public class TagManager {
        Dictionary<string, TagRecord> tags;
        /// <summary>
        /// Set only by the file overload of Open. Close writes the file only when this is set.
        /// </summary>
        string _fileName;
        /// <summary>
        /// Id of the root record. Parentless records read from the file are attached under it.
        /// </summary>
        string _rootGuid;

        #region properties

        /// <summary>
        /// Null when no root id was given to Open or when no record has that id.
        /// </summary>
        public TagRecord Root {
            get {
                if (_rootGuid == null || _rootGuid.Length <= 0) {
                    return(null);
                }
                return(GetTagRecord(_rootGuid));
            }
        }

        #endregion

        #region creation/destruction

        public TagManager() {
            tags = new Dictionary<string, TagRecord>();
        }

        /// <summary>
        /// Creates the root record as a Core record labelled "Root" in the current language. With a
        /// null rootGuid nothing is created, Root stays null, and loaded tags are not attached to
        /// any root.
        /// </summary>
        public bool Open(string rootGuid) {
            _rootGuid = rootGuid;
            if (_rootGuid != null) {
                TagRecord rootTreeRecord = new TagRecord(_rootGuid, null, null);
                rootTreeRecord.SetLabelForLanguage(CultureBoss.CurrentLanguageID, "Root");
                rootTreeRecord.TagSource = TagSourceEnum.Core;
                // Dictionary.Add throws ArgumentException when the id is already present, for
                // example on a second Open with the same root id.
                tags.Add(_rootGuid, rootTreeRecord);

                TagRecord catRecord;

                // The root id is compared case-insensitively through ToLower. For one fixed root
                // id the "Imported" record is skipped, and the file overload of Open instead adds
                // a different fixed-id record after loading.
                if (!rootGuid.ToString().ToLower().Equals("1c0b77a6-4a57-480c-8d55-0ffcfe4096eb")) {
                    if (!tags.TryGetValue("Imported", out catRecord)) {
                        TagRecord importedRecord = new TagRecord("Imported", null, null);
                        importedRecord.SetLabelForLanguage(CultureBoss.CurrentLanguageID, "Imported");
                        importedRecord.TagSource = TagSourceEnum.Core;
                        tags.Add("Imported", importedRecord);
                    }
                }
            }
            return (true);
        }

        public bool Open(string fname, string rootGuid) {
            _fileName = fname;
            FileStream fstream = null;
            BinaryReader bs = null;

            // lets open the file.
            Open(rootGuid);
            try {
                if (!File.Exists(fname)) {
                    // A missing file is created empty with read/write access and then read like
                    // any other file.
                    fstream = new FileStream(fname, FileMode.CreateNew, FileAccess.ReadWrite);
                } else {
                    fstream = new FileStream(fname, FileMode.Open, FileAccess.Read);
                }
                bs = new BinaryReader(fstream, Encoding.Unicode);
                Tokenizer tokenizer = new Tokenizer(bs);
                // Each call loads one record and returns false at the end of the tokens. Bad data
                // makes LoadOneTag throw UserSettingException, which is not caught here, because
                // only IOException is, so it reaches the caller.
                while (LoadOneTag(tokenizer)) {
                }
                bs.Close();
                fstream.Close();
                tokenizer = null;

                // For this one root id, makes sure a Core record with a fixed id labelled
                // "Imported Symbols" exists. A copy from the file is relabelled only when its
                // label is empty or equals its own id, which is what LabelForLanguage returns when
                // neither the current language nor English has a label. A record created here has
                // no parents and is not a child of Root.
                if (rootGuid != null && rootGuid.ToString().ToLower().Equals("1c0b77a6-4a57-480c-8d55-0ffcfe4096eb")) {
                    TagRecord catRecord;

                    if (!tags.TryGetValue("2372d66c-b357-478f-92ae-08bcdfc5da45", out catRecord)) {
                        TagRecord importedRecord = new TagRecord("2372d66c-b357-478f-92ae-08bcdfc5da45", null, null);
                        importedRecord.SetLabelForLanguage(CultureBoss.CurrentLanguageID, "Imported Symbols");
                        importedRecord.TagSource = TagSourceEnum.Core;
                        tags.Add("2372d66c-b357-478f-92ae-08bcdfc5da45", importedRecord);
                    } else {
                        String label = catRecord.LabelForLanguage(CultureBoss.CurrentLanguageID);
                        if (String.IsNullOrEmpty(label) || label.ToLower().Equals("2372d66c-b357-478f-92ae-08bcdfc5da45")) {
                            catRecord.SetLabelForLanguage(CultureBoss.CurrentLanguageID, "Imported Symbols");
                            catRecord.TagSource = TagSourceEnum.Core;
                        }
                    }
                }
                return(true);
            } catch (IOException) {
                if (bs != null) {
                    bs.Close();
                }
                if (fstream != null) {
                    fstream.Close();
                }
                return (false);
            }      
        }

        /// <summary>
        /// Reads one record: its id string, then its body through TagRecord.Load. Returns false
        /// only when the tokens run out; any other token where an id should be, or a body Load
        /// rejects, throws UserSettingException with the tokenizer's line number.
        /// </summary>
        bool LoadOneTag(Tokenizer tokenizer) {
            TokenType token;

            if ((token = tokenizer.GetToken()) != TokenType.String) {
                if (token == TokenType.NoMoreTokens) {
                    return (false);
                }
                System.IO.FileInfo finfo = new FileInfo(_fileName);
                throw new UserSettingException(tokenizer.LineNumber, "Bad tag data in tag file :" + finfo.Name);
            }

            string tagId = tokenizer.Token;
            TagRecord tagRecord;
            // The record may already exist, either as a placeholder created when a child listed it
            // as a parent or as the root from Open. Reusing it keeps the child links gathered so
            // far.
            if (!tags.TryGetValue(tagId, out tagRecord)) {
                tagRecord = new TagRecord(tagId, null, null);
                tags.Add(tagId, tagRecord);
            }
            if (!tagRecord.Load(tokenizer, this)) {
                FileInfo finfo = new FileInfo(_fileName);
                throw new UserSettingException(tokenizer.LineNumber, "Bad tag data in file : " + finfo.Name);
            }
            // A record whose body names no parents is hung under Root. The root itself is excluded
            // by reference. A placeholder parent that never gets its own entry in the file never
            // passes through here and stays parentless.
            if (tagRecord.Parents == null || tagRecord.Parents.Count <= 0) {
                TagRecord rootRecord = Root;
                if (rootRecord != null && tagRecord != rootRecord) {
                    rootRecord.AddChild(tagRecord.Id);
                    tagRecord.AddParent(_rootGuid);
                }
            }
            return (true);
        }

        /// <summary>
        /// Rewrites the whole file when one was opened, then drops the dictionary. On IOException
        /// it returns false before tags is cleared, so the data stays in memory.
        /// </summary>
        public bool Close() {
            try {
                if (_fileName != null && tags != null) {
                    // FileMode.Create truncates an existing file, so the previous contents are
                    // replaced rather than merged.
                    FileStream fstream = new FileStream(_fileName, FileMode.Create, FileAccess.ReadWrite);
                    BinaryWriter bw = new BinaryWriter(fstream, Encoding.Unicode);
                    Tokenizer tokenizer = new Tokenizer(bw);
                    tokenizer.WriteUnicodeID();
            
                    foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> keyValuePair in tags) {
                        keyValuePair.Value.Save(tokenizer);
                    }
                    bw.Close();
                    fstream.Close();
                }
                // Cleared even when no file was opened, so the manager is unusable after any Close
                // that reaches this line.
                tags = null;
                return(true);
            } catch (IOException) {
                return(false);
            }
        }
        #endregion
        #region tag/image pair management

        /// <summary>
        /// Adds the reference without checking for duplicates, so repeated calls store repeated
        /// entries. A record created here has no parents and is not linked under Root.
        /// </summary>
        public bool AddQuickly(string tagID, TagRefType ttype, object tobj) {
            TagRecord tagRec;
            if (!tags.TryGetValue(tagID, out tagRec)) {
                tagRec = new TagRecord(tagID, null, null);
                tags.Add(tagID, tagRec);
            }
            TagReference tref = new TagReference(ttype, tobj);
            tagRec.References.Add(tref);
            return (true);
        }

        /// <summary>
        /// Like AddQuickly, but it skips the add when an entry with the same type and the same
        /// object reference exists. Returns true in both cases.
        /// </summary>
        public bool Add(string tagID, TagRefType ttype, object tobj) {
            TagRecord tagRec;
            if (!tags.TryGetValue(tagID, out tagRec)) {
                tagRec = new TagRecord(tagID, null, null);
                tags.Add(tagID, tagRec);
            }
            foreach (TagReference tref in tagRec.References) {
                if (tref.TagType == ttype && tref.TagObject == tobj) {
                    return (true); // already in there!
                }
            }
            TagReference tagRef = new TagReference(ttype, tobj);
            tagRec.References.Add(tagRef);
            return (true);
        }

        /// <summary>
        /// Removes only the first matching entry. Returns false when the tag is unknown or no entry
        /// matches; matching uses type plus reference equality.
        /// </summary>
        public bool Remove(string tag, TagRefType ttype, object tobj) {
            TagRecord tagRec;
            if (!tags.TryGetValue(tag, out tagRec)) {
                return(false);
            }
            for (int i = 0; i < tagRec.References.Count; i++) { 
                if (tagRec.References[i].TagType == ttype && tagRec.References[i].TagObject == tobj) {
                    tagRec.References.RemoveAt(i);
                    return (true);
                }
            }
            return(false);
        }

        #endregion

        #region tag mechanics

        /// <summary>
        /// Answers false at once for an unknown tag or a record with no references before asking
        /// the record.
        /// </summary>
        public bool HasTag(string tag, TagRefType ttype, object tobj) {
            TagRecord tagRec;

            if (!tags.TryGetValue(tag, out tagRec) || tagRec.References == null || tagRec.References.Count == 0) {
                return (false);
            }
            return (tagRec.HasTag(ttype, tobj));
        }

        /// <summary>
        /// tagged is null whenever false is returned, whether the tag is unknown or has no
        /// references of ttype.
        /// </summary>
        public bool GetTaggedOfType(string tag, TagRefType ttype, out object [] tagged) {
            tagged = null;

            TagRecord tagRec;
            if (!tags.TryGetValue(tag, out tagRec) || tagRec.References == null || tagRec.References.Count == 0) {
                return(false);
            }
            return (tagRec.GetTaggedOfType(ttype, ref tagged));
        }

        public bool GetTagged(string tag, out TagReference [] tagged) {
            tagged = null;

            TagRecord tagRec;
            if (!tags.TryGetValue(tag, out tagRec) || tagRec.References == null || tagRec.References.Count == 0) {
                return (false);
            }
            return (tagRec.GetTagged(ref tagged));
        }

        /// <summary>
        /// Keys come out in dictionary enumeration order, and every key is included. Returns false
        /// only when the dictionary is empty.
        /// </summary>
        public bool GetTags(out string [] outTags) {
            outTags = null;
            int count = tags.Count;
            if (count == 0) {
                return (false);
            }
            outTags = new string [count];
            int i = 0;
            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> keyValuePair in tags) {
                outTags[i++] = keyValuePair.Key;
            }
            return(true);
        }

        /// <summary>
        /// Collects each non-empty key whose record holds at least one reference of tagType. Always
        /// returns true, possibly with an empty collection.
        /// </summary>
        public bool GetTagsOfType(TagRefType tagType, out AutoCompleteStringCollection collection) {
            collection = new AutoCompleteStringCollection();
            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> keyValuePair in tags) {
                if (keyValuePair.Key != null && keyValuePair.Key.Length > 0) {
                    List<TagReference> tagReferenceList = keyValuePair.Value.References;
                    bool add = false;
                    foreach (TagReference tagReference in tagReferenceList) {
                        if (tagReference.TagType == tagType) {
                            add = true;
                            break;
                        }
                    }
                    if (add) {
                        collection.Add(keyValuePair.Key);
                    }
                }
            }

            return(true);
        }

        /// <summary>
        /// Skips empty keys and sorts with the default string comparer, which is culture-sensitive.
        /// Returns false only for an empty dictionary; the list can still be empty when every key
        /// is empty.
        /// </summary>
        public bool GetTags(out List<string> outTags) {
            outTags = null;
            int count = tags.Count;
            if (count == 0) {
                return (false);
            }
            outTags = new List<string>(count);
            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> keyValuePair in tags) {
                if (keyValuePair.Key != null && keyValuePair.Key.Length > 0) {
                    outTags.Add(keyValuePair.Key);
                }
            }
            outTags.Sort();
            return (true);
        }

        public bool GetTags(out AutoCompleteStringCollection collection) {
            collection = new AutoCompleteStringCollection();
            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> keyValuePair in tags) {
                if (keyValuePair.Key != null && keyValuePair.Key.Length > 0) {
                    collection.Add(keyValuePair.Key);
                }
            }

            return (true);
        }

        /// <summary>
        /// Get-or-create by id; the out flag of the overload is discarded.
        /// </summary>
        public TagRecord AddTagRecord(string id) {
            bool temp;
            return (AddTagRecord(id, out temp));
        }

        /// <summary>
        /// added is true only when a new parentless record was created. An existing record is
        /// returned unchanged.
        /// </summary>
        public TagRecord AddTagRecord(string id, out bool added) {
            TagRecord tr;
            if (!tags.TryGetValue(id, out tr)) {
                tr = new TagRecord(id, null, null);
                tags.Add(id, tr);
                added = true;
            } else {
                added = false;
            }
            return(tr);
        }

        /// <summary>
        /// When the id already exists, the existing record is returned and newTagRecord is not
        /// stored. Comparing the result with the argument tells the caller which happened.
        /// </summary>
        public TagRecord AddTagRecord(TagRecord newTagRecord) {
            TagRecord tr;
            if (!tags.TryGetValue(newTagRecord.Id, out tr)) {
                tags.Add(newTagRecord.Id, newTagRecord);
                return (newTagRecord);
            } 
            return (tr);
        }

        /// <summary>
        /// Creates a record with a new GUID id and the given current-language label. Returns null
        /// instead of adding when the label would duplicate a sibling, compared ignoring case.
        /// </summary>
        public TagRecord AddNewTagRecord(string label, TagRecord parentRecord) {
            string tagId = System.Guid.NewGuid().ToString();
            TagRecord newTagRecord = new TagRecord(tagId, null, null);
            newTagRecord.SetLabelForLanguage(CultureBoss.CurrentLanguageID, label);
            // With no parent, any parentless record with the same label blocks the add, including
            // the root, whose label is "Root". The new record is stored without a parent, so it is
            // not a child of Root.
            if (parentRecord == null) {
                // make sure that this isn't already a top-level record
                foreach (TagRecord tagRecord in tags.Values) {
                    if (label.Equals(tagRecord.LabelForLanguage(CultureBoss.CurrentLanguageID), StringComparison.OrdinalIgnoreCase)) {
                        if (tagRecord.Parents == null || tagRecord.Parents.Count <= 0) {
                            // its already a top-level record
                            return (null);
                        }
                    }
                }
                
                tags.Add(tagId, newTagRecord);
                return (newTagRecord);
            }
            TagRecord alreadyThere = GetTagRecordInParentByLabel(parentRecord, newTagRecord.LabelForLanguage(CultureBoss.CurrentLanguageID));
            if (alreadyThere != null) {
                return (null);
            }
            // Both sides of the link are set before the record enters the dictionary.
            parentRecord.AddChild(newTagRecord.Id);
            newTagRecord.AddParent(parentRecord.Id);
            tags.Add(newTagRecord.Id, newTagRecord);
            return (newTagRecord);
        }

        /// <summary>
        /// Returns the first existing child of parentRecord whose current-language label equals
        /// label, ignoring case, or null. Throws on a null parent, so callers such as TagFromPath
        /// need a non-null starting record.
        /// </summary>
        public TagRecord GetTagRecordInParentByLabel(TagRecord parentRecord, string label) {
            if (parentRecord == null) {
                throw new Exception("Must pass a parent record for our search.");
            }

            foreach (string tagChildId in parentRecord.Children) {
                TagRecord tagRecord = GetTagRecord(tagChildId);
                if (tagRecord == null) {
                    continue;
                }
                if (label.Equals(tagRecord.LabelForLanguage(CultureBoss.CurrentLanguageID), StringComparison.OrdinalIgnoreCase)) {
                    return (tagRecord);
                }
            }

            return (null);
        }

        /// <summary>
        /// Unlinks the record from each parent and child, then removes it. Children stay in the
        /// dictionary; one whose only parent was this record ends up parentless and is not
        /// reattached to Root. The record's references are dropped with it. An unknown id does
        /// nothing.
        /// </summary>
        public void RemoveTagRecord(string id) {
            TagRecord tr;
            if (!tags.TryGetValue(id, out tr)) {
                return;
            }
            // remove us from our parents
            foreach (string parentTagId in tr.Parents) {
                TagRecord parentTagRec;
                if (tags.TryGetValue(parentTagId, out parentTagRec)) {
                    parentTagRec.RemoveChild(id);
                }
            }

            // remove us from our children
            foreach (string childTagId in tr.Children) {
                TagRecord childTagRec;
                if (tags.TryGetValue(childTagId, out childTagRec)) {
                    childTagRec.RemoveParent(id);
                }
            }
            tags.Remove(id);
        }

        public bool HasTagRecord(string id) {
            return(tags.ContainsKey(id));
        }

        public TagRecord GetTagRecord(string id){
            // Dictionary.TryGetValue throws ArgumentNullException on a null key, so null is
            // answered here as "not found".
            if (id == null) {
                return (null);
            }
            TagRecord tr;
            if (!tags.TryGetValue(id, out tr)) {
                return (null);
            }
            return (tr);
        }

        /// <summary>
        /// Null for an unknown id; otherwise the label with LabelForLanguage's fallbacks.
        /// </summary>
        public string LabelForId(string id) {
            TagRecord tr = GetTagRecord(id);
            if (tr == null) {
                return (null);
            }
            return (tr.LabelForLanguage(CultureBoss.CurrentLanguageID));
        }

        #endregion

        #region tag matching

        /// <summary>
        /// Each label is lowercased and then compared exactly, so searchTerm must already be
        /// lowercase. For example, label "Animals" becomes "animals", which "animals" matches but
        /// "Animals" does not. A null searchTerm matches every record.
        /// </summary>
        public List<TagRecord> GetMatchingNamedTagRecordList(string searchTerm) {
            List<TagRecord> matchingTagList = new List<TagRecord>();
            
            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> tagKeyValuePair in tags) {
                string tagLabel = tagKeyValuePair.Value.LabelForLanguage(CultureBoss.CurrentLanguageID);
                if (tagLabel == null) {
                    tagLabel = tagKeyValuePair.Value.Id.ToLower();
                } else {
                    tagLabel = tagLabel.ToLower();
                }

                if (searchTerm == null || tagLabel.Equals(searchTerm)) {
                    matchingTagList.Add(tagKeyValuePair.Value);
                }
            }
            return (matchingTagList);
        }

        /// <summary>
        /// Labels are lowercased the same way before the delegate decides; a null label falls back
        /// to the lowercased id.
        /// </summary>
        public List<TagRecord> GetMatchingTagRecordList(IsSearchMatchDelegate IsSearchMatch, SearchEntry searchEntry) {
            List<TagRecord> matchingTagList = new List<TagRecord>();

            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> tagKeyValuePair in tags) {
                string tagLabel = tagKeyValuePair.Value.LabelForLanguage(CultureBoss.CurrentLanguageID);
                if (tagLabel == null) {
                    tagLabel = tagKeyValuePair.Value.Id.ToLower();
                } else {
                    tagLabel = tagLabel.ToLower();
                }

                if (IsSearchMatch(tagLabel, searchEntry)) {
                    matchingTagList.Add(tagKeyValuePair.Value);
                }
            }
            return (matchingTagList);
        }

        /// <summary>
        /// Matches against the ids used as keys, not labels, with the culture-sensitive and
        /// case-sensitive StartsWith. max of zero or less means no limit; otherwise the scan stops
        /// once max ids are collected, for example after the third match when max is 3. An empty or
        /// null stem returns false with null matches.
        /// </summary>
        public bool TagsFromStem(string stem, int max, out List<string> matches) {
            if (stem == null || stem.Length == 0) {
                matches = null;
                return(false);
            }
            matches = new List<string>();
            foreach (System.Collections.Generic.KeyValuePair<string, TagRecord> keyValuePair in tags) {
                if (keyValuePair.Key.StartsWith(stem)) {
                    matches.Add(keyValuePair.Value.Id);
                    if (max > 0 && matches.Count >= max) {
                        return (true);
                    }
                }
            }
            return (true);
        }

        #endregion

        #region path utilities

        /// <summary>
        /// Gathers the siblings, either the children of parentRecord or every parentless record
        /// when it is null, and changes currentName through Utilities.GetUniqueNameCandidate until
        /// no sibling has that label, ignoring case.
        /// </summary>
        public string GetUniqueChildTagRecordLabel(TagRecord parentRecord, string currentName) {
            List<TagRecord> childTagList = new List<TagRecord>();

            if (parentRecord == null){
                foreach (TagRecord tagRecord in tags.Values) {
                    if (tagRecord.Parents == null || tagRecord.Parents.Count == 0) {
                        // it's a top-level tag
                        childTagList.Add(tagRecord);
                    }
                }
            } else {
                foreach (string tagRecordId in parentRecord.Children) {
                    TagRecord tagRecord = GetTagRecord(tagRecordId);
                    if (tagRecord != null) {
                        childTagList.Add(tagRecord);
                    }
                }
            }
            bool tryAgain = true;
            // A candidate produced while checking a later sibling can equal an earlier sibling's
            // label, so the whole list is scanned again until a pass changes nothing.
            while (tryAgain) {
                tryAgain = false;
                foreach (TagRecord tagRecord in childTagList) {
                    while(currentName.Equals(tagRecord.LabelForLanguage(CultureBoss.CurrentLanguageID), StringComparison.OrdinalIgnoreCase)){
                        tryAgain = true;
                        currentName = Utilities.GetUniqueNameCandidate(currentName);
                    }
                }
            }
            return (currentName);
        }

        /// <summary>
        /// Makes currentLabel unique among the children of every parent of tagRecord. A parentless
        /// record gets its label back unchanged.
        /// </summary>
        public string GetUniqueTagRecordLabel(TagRecord tagRecord, string currentLabel) {
            if (tagRecord.Parents == null || tagRecord.Parents.Count <= 0) {
                return (currentLabel);
            }
            bool tryAgain = true;
            // Renaming to fit one parent can collide under a parent already checked, so all
            // parents are checked again until the label stops changing.
            while (tryAgain) {
                tryAgain = false;
                foreach (string parentId in tagRecord.Parents) {
                    TagRecord parentRecord = GetTagRecord(parentId);
                    if (parentRecord != null){
                        string candidateLabel = GetUniqueChildTagRecordLabel(parentRecord, currentLabel);
                        if (!currentLabel.Equals(candidateLabel, StringComparison.OrdinalIgnoreCase)) {
                            currentLabel = candidateLabel;
                            tryAgain = true;
                        }
                    }
                }
            }
            return (currentLabel);
        }
        /// <summary>
        /// Get the tag node identified by the "path". The path is just the consecative
        /// tag labels, separated by '\' characters. Label matching is NON case-sensitive.
        /// </summary>
        /// <param name="path">the full path to the tag, identified by labels for each tag.</param>
        /// <returns>the tag identified by the path, or null, if it isn't there</returns>
        public TagRecord TagFromPath(string path, bool createIfMissing) {
            if (path == null) {
                return(null);
            }

            // Empty segments are dropped, so "\A\\B\" resolves like "A\B". A path of only
            // separators returns null.
            string [] pathElements = path.Split(new Char [] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
            if (pathElements.Length == 0) {
                return (null);
            }
            // start the search from the root of the tree.
            TagRecord prevRecord = Root;
            TagRecord tr = prevRecord;
            for (int i = 0; i < pathElements.Length; i++) {
                tr = GetTagRecordInParentByLabel(prevRecord, pathElements[i]);
                if (tr == null) {
                    if (createIfMissing) {
                        tr = AddNewTagRecord(pathElements[i], prevRecord);
                    } else {
                        return(null);
                    }
                }
                prevRecord = tr;
            }
            return (prevRecord);
        }

        /// <summary>
        /// Builds the path from tag up to the root through first parents. For Root to A to B this
        /// gives "A\B\", without the root's label and with a trailing backslash that TagFromPath
        /// ignores, so TagFromPath turns the result back into the same record. Returns an empty
        /// string for the root itself or when the chain does not reach it.
        /// </summary>
        public string PathFromTag(TagRecord tag) {
            if (tag == null || Root == null) {
                return(null);
            }
            return (PathFromBottomTagToTopTag(tag, GetTagRecord(_rootGuid), true));            
        }

        /// <summary>
        /// Follows only the first parent at each step. Returns null only for a null bottomTag, and
        /// an empty string when a parent id has no record or the chain reaches a parentless record
        /// other than topTag.
        /// </summary>
        internal string PathFromBottomTagToTopTag(TagRecord bottomTag, TagRecord topTag, bool includeTopTag) {
            if (bottomTag == null) {
                return (null);
            }

            StringBuilder path = new StringBuilder(1024);
            List<string> labelList = new List<string>();
            LanguageID lang = CultureBoss.CurrentLanguageID;
            bool hitTop = false;

            // Example with Root to A to B and bottomTag B: the first pass adds "B" and moves to A;
            // the second adds "A", moves to Root and sets hitTop; the loop then stops, leaving
            // labelList as "B", "A".
            while (bottomTag != null && bottomTag.Id != topTag.Id) {
                labelList.Add(bottomTag.LabelForLanguage(lang));
                if (bottomTag.Parents == null || bottomTag.Parents.Count <= 0) {
                    // we hit the top
                    break;
                }
                else {
                    // the first parent is taken when there is more than one
                    bottomTag = GetTagRecord(bottomTag.Parents[0]);
                    if (bottomTag == null) {
                        return (string.Empty);
                    }
                    if (bottomTag.Id.Equals(topTag.Id)) {
                        hitTop = true;
                    }
                }
            }

            // hitTop stays false when bottomTag is topTag itself, because the loop never runs, or
            // when the chain ends elsewhere.
            if (!hitTop) {
                return(string.Empty);
            }

            // labelList holds labels from the bottom tag upward, so it is walked backwards to
            // build the path from top to bottom. The last index is left out when includeTopTag is false.
            for (int i = labelList.Count - (includeTopTag ? 1 : 2); i >= 0; i--) {
                // With labelList "B", "A", includeTopTag true gives "A\B\" and false gives "B\". A
                // direct child of topTag with false yields an empty string, because the loop
                // starts at index -1.
                path.Append(labelList[i]);
                path.Append('\\');
            }
            return (path.ToString());
        }

        #endregion

        #region search utilities

        /// <summary>
        /// Turns each record accepted by IsSearchMatch into a SpeculativeTagMatch result named by
        /// its label, or its id when the label is null. The result is scored by ScoreText from the
        /// lowercased and original names and the search terms, then inserted through
        /// SearchHelper.AddResult with CompareResults.
        /// </summary>
        public void SearchTags(List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults, SearchResultType resultType) {

            List<TagRecord> trList = GetMatchingTagRecordList(IsSearchMatch, searchEntry);
            if (trList != null && trList.Count > 0) {
                foreach (TagRecord tag in trList) {
                    SearchResult newResult = new SearchResult(tag, resultType);
                    newResult.ResultOrigin = ResultOriginEnum.SpeculativeTagMatch;
                    newResult.BestString = tag.LabelForLanguage(CultureBoss.CurrentLanguageID);
                    newResult.ID = tag.Id;
                    if (newResult.BestString == null) {
                        newResult.BestString = tag.Id;
                    }
                    newResult.MatchScore = ScoreText(newResult.BestString.ToLower(), newResult.BestString, searchEntry.SearchTerm, searchEntry.LiteralSearchTerm); 
                    SearchHelper.AddResult(resultList, newResult, false, CompareResults);
                }
            }
        }

        /// <summary>
        /// Lists each existing child of directory, or of Root when directory is null, as a Folder
        /// result. When getReferences is set, it also adds the tagged objects of resultType's tag
        /// type, descending into subfolders when recurseReferences is set. Nothing is added when
        /// both directory and Root are null.
        /// </summary>
        public void GetDirectories(List<SearchResult> resultList, TagRecord directory, Comparison<SearchResult> CompareResults, bool getReferences, bool recurseReferences, SearchResultType resultType) {
            if (directory == null) {
                directory = Root;
                if (directory == null) {
                    return;
                }
            }
            if (directory.HasChildren) {
                foreach (string tagId in directory.Children) {
                    TagRecord tr = GetTagRecord(tagId);
                    if (tr != null) {
                        SearchResult newResult = new SearchResult(tr, SearchResultType.Folder);
                        newResult.ResultOrigin = ResultOriginEnum.CurrentTagMatch;
                        newResult.BestString = tr.LabelForLanguage(CultureBoss.CurrentLanguageID);
                        if (newResult.BestString == null) {
                            newResult.BestString = tr.Id;
                        }
                        newResult.ID = tr.Id;
                        SearchHelper.AddResult(resultList, newResult, false, CompareResults);
                    }
                }
            }
            if (getReferences) {
                GetDirectoryReferences(resultList, directory, CompareResults, recurseReferences, resultType);
            }
        }

        /// <summary>
        /// Adds one result per reference whose type matches
        /// SearchHelper.TagTypeFromSearchType(resultType), named by the object's ToString. With
        /// recurse set it then visits each existing child depth-first, so the references of a whole
        /// subtree are gathered.
        /// </summary>
        void GetDirectoryReferences(List<SearchResult> resultList, TagRecord catRecord, Comparison<SearchResult> CompareResults, bool recurse, SearchResultType resultType) {
            if (catRecord.References != null) {
                foreach (TagReference tr in catRecord.References) {
                    if (tr.TagType == SearchHelper.TagTypeFromSearchType(resultType)) {
                        object obj = tr.TagObject;
                        SearchResult newResult = new SearchResult(obj, resultType);
                        newResult.ResultOrigin = ResultOriginEnum.CurrentTagMatch;
                        newResult.BestString = obj.ToString();
                        SearchHelper.AddResult(resultList, newResult, true, CompareResults);
                    }
                }
            }
            if (!recurse) {
                return;
            }

            foreach (string tagId in catRecord.Children) {
                TagRecord tr = GetTagRecord(tagId);
                if (tr != null) {
                    GetDirectoryReferences(resultList, tr, CompareResults, recurse, resultType);
                }
            }
        }
        #endregion
    }
}
