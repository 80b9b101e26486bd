using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Charity;
using DataManager;

namespace PelteMex.LWData
{
  /// <summary>
  /// A collection of symbols
  /// A Symbol/Sense/Lexeme is a core unit in our Lexical File - Lexeme is 
  /// everything needed for what we hand off to the SR engine.  Symbol is
  /// the visual identify for a sense + customized data... it can be the 
  /// same symbol in multiple cells and we need to account for any edits the
  /// (advanced) user makes.
  /// Symbols are top down - this folder houses the symbols, while the data
  /// records house the Senses/Lexemes
  /// Note: Because FavoritePartemeList uses a different Data Folder now, so
  /// do not attempt to save/load from that (dataFileName) again.
  /// </summary>
  public class SymbolDataFolder: SortedDataFolder
  {
    /// <summary>
    /// constant for the current version # for saving to the bin file
    /// </summary>
    const byte _currentVersion = 4;

    /// <summary>
    /// indicates if this is a symbol folder
    /// </summary>
    public override int ObjectTypeID
    {
      get { return ((int)SymbolObjectType.SymbolFolder); }
    }
    /// <summary>
    /// indicates if this lexicon is editable i.e. we can assume that the colors 
    /// of the foreground shouldn't be modified because the symbols shouldn't have real
    /// colors associated with them.  It also means we shouldn't need to manage the 
    /// custom language database since there is nothing custom in it.  Default to true 
    /// and force someone to change it.
    /// </summary>
    public bool IsReadOnly { get; set; }
    /// <summary>
    /// marks the library as outdated data, typically due to some form of corruption
    /// </summary>
    public bool IsOutdated { get; set; }
    /// <summary>
    /// Family Name of the grid sets associated with the folder... lets us know "which"
    /// set of libraries we use
    /// i.e. "Basic English"
    /// </summary>
    public string FamilyName { get; set; }

    /// <summary>
    /// Group Name of the individual language... can be "custom" or "localize grids"
    /// i.e. "Core Vocabulary"
    /// </summary>
    public string GroupName { get; set; }

    /// <summary>
    /// The name of the lexicon library
    /// i.e. "English_Testing"
    /// </summary>
    public string LibraryName { get; set; }
    /// <summary>
    /// The version number of the library
    /// i.e. 101 -- a string hash is made from this since the legacy data format can not
    /// be save along side in an int32
    /// </summary>
    public int LibraryVersion { get; set; }
    /// <summary>
    /// A tolken that can be considered "unique" for the library... it can be used to 
    /// determine if a library needs to be translated or converted into the language format
    /// </summary>
    public string LibraryStamp { get; set; }
    /// <summary>
    /// The Description of the sysmbol library... doesn't contribute to the language overall
    /// – it is pass along reference material
    /// </summary>
    public string LibraryDescription { get; set; }
    /// <summary>
    /// The composite tag names for all the symbols in this folder
    /// </summary>
    public List<string> CompositeNameList { get; set; }
    /// <summary>
    /// convenience rest for fetching the symbol datamanager
    /// </summary>
    public SymbolDataManager SymbolManager { get { return ((SymbolDataManager)DataManager); } }

    /// <summary>
    /// empty constructor - used for loading the data
    /// </summary>
    public SymbolDataFolder()
      : base()
    {
      // New folders start read-only; a version 3 or later stream overwrites this from the stored
      // flag, while older streams keep it.
      IsReadOnly = true;
      CompositeNameList = new List<string>();
      // Only the loading constructor sets this default, and only a version 4 or later stream
      // replaces it on read; the named constructor leaves GroupName null.
      GroupName = "\\"; // give us a default group name... can be changed with the localized grids stuff
    }

    /// <summary>
    /// constructor - set the name of the object, is it case sensitive
    /// </summary>
    /// <param name="name"></param>
    /// <param name="isCaseSensitive"></param>
    public SymbolDataFolder(string name, bool isCaseSensitive)
      : base(name, isCaseSensitive)
    {
      // The named constructor leaves IsReadOnly false and GroupName null, unlike the loading
      // constructor.
      CompositeNameList = new List<string>();
    }

    /// <summary>
    /// when closing the folder, we need to close the custom langauge as well
    /// </summary>
    public void Close()
    {
      SaveCustomLangueRecord();
    }

    /// <summary>
    /// saves the custom language data record... if it is missing we need to recreate it
    /// </summary>
    public void SaveCustomLangueRecord()
    {
      // build the list of symbols to save
      List<Charity.Symbol> symbolList = new List<Charity.Symbol>();
      CustomLanguageDataRecord rec;
      Charity.Symbol sym;
      foreach (DataRecord record in FileCollection)
      {
        SymbolDataRecord symbolRecord = record as SymbolDataRecord;

        if (symbolRecord != null)
        {
          // GetSymbol may return null for a record whose symbol is gone; the
          // NullReferenceException from SenseCount is caught below so one missing symbol does not
          // stop the save.
          sym = LWDataManager.LanguageManager.GetSymbol(symbolRecord.Name);
          try
          {
            // a symbol can end up with more than one sense (e.g. when the same symbol was picked
            // from another library in the Add Symbol window).  Saving the custom language data record
            // would then fail with "Sense count != 1: Symbols must have exactly 1 sense.", so such
            // combinations are rejected here.
            if (sym.SenseCount != 1 || sym.DefaultSense.SymbolCount != 1)
            {
              // This exception is not a NullReferenceException, so it escapes the catch and aborts
              // the whole save rather than skipping the symbol.
              throw new Exception("Illegal sense-symbol combination");
            }

            symbolList.Add(sym);
          }
          catch (NullReferenceException)
          {
            Console.WriteLine("Trouble finding symbol. Name: " + symbolRecord.Name);
          }
        }
      }

      // modify the record or create a new one
      rec = (CustomLanguageDataRecord)GetRecord("Language");
      // A record named "Language" is preferred over "CustomLanguage"; only when neither exists is
      // a new one created.
      if (rec == null)
        rec = (CustomLanguageDataRecord)GetRecord("CustomLanguage");
      if (rec == null)
      {
        rec = new CustomLanguageDataRecord("CustomLanguage");
        Add(rec); // across the manager
      }
      rec.SaveData(symbolList);
    }

    #region writting and reading

    /// <summary>
    /// writes the data out to the stream
    /// </summary>
    /// <param name="bw"></param>
    /// <returns></returns>
    public override bool WriteData(BinaryWriter bw)
    {
      if (!base.WriteData(bw))
        return (false);

      // Field order here must mirror ReadData exactly: version byte, read-only flag, family,
      // group, name, library version, stamp, description, then the count-prefixed composite names.
      bw.Write(_currentVersion);
      bw.Write(IsReadOnly);
      // BinaryWriter.Write(string) throws on null, so null and empty strings are both written as
      // an empty string.
      if (String.IsNullOrEmpty(FamilyName))
        bw.Write("");
      else
        bw.Write(FamilyName);
      if (String.IsNullOrEmpty(GroupName))
        bw.Write("");
      else
        bw.Write(GroupName);
      if (String.IsNullOrEmpty(LibraryName))
        bw.Write("");
      else
        bw.Write(LibraryName);
      bw.Write(LibraryVersion);
      if (String.IsNullOrEmpty(LibraryStamp))
        bw.Write("");
      else
        bw.Write(LibraryStamp);
      if (String.IsNullOrEmpty(LibraryDescription))
        bw.Write("");
      else
        bw.Write(LibraryDescription);
      // A count of zero is legal and reads back as an empty list.
      bw.Write(CompositeNameList.Count);
      foreach (string s in CompositeNameList)
        bw.Write(s);

      // handle legacy symbol names - but we could be saving an empty file
      if (String.IsNullOrEmpty(FamilyName))
        FamilyName = LibraryName;
      return (true);
    }

    /// <summary>
    /// reads the data out of the stream
    /// </summary>
    /// <param name="br"></param>
    /// <returns></returns>
    public override bool ReadData(BinaryReader br)
    {
      if (!base.ReadData(br))
        return (false);

      byte version = br.ReadByte();
      // Each field below was added in a later stream version; older streams skip it and keep the
      // constructor default. Version 1 has neither family, group nor read-only flag.
      if (version >= 3)
        IsReadOnly = br.ReadBoolean();
      if (version >= 2)
        FamilyName = br.ReadString();
      if (version >= 4)
        GroupName = br.ReadString();
      // These fields exist in every version, so they are read unconditionally.
      LibraryName = br.ReadString();
      LibraryVersion = br.ReadInt32();
      LibraryStamp = br.ReadString();
      LibraryDescription = br.ReadString();

      // recover the composite names list
      int count = br.ReadInt32();
      // A negative count from a damaged stream makes this constructor throw.
      CompositeNameList = new List<string>(count);
      for (int n = 0; n < count; n++)
        CompositeNameList.Add(br.ReadString());

      // we are done
      return (true);
    }
    #endregion

    // only for internal use by the DataManager itself
    // this attempts to recover against possible Fat file corruption that would result in
    // undefined symbols as found in some data files.


    internal void TryRecoverFromCorruption()
    {
      LanguageBoss lb = LWDataManager.LanguageManager;
      // The global tag and sense settings are changed for the whole recovery and restored at the
      // end; an exception before that leaves them altered. UseRigorousTagChecks is switched off
      // but never restored.
      bool oldVal = TagBoss.UseKeysForBinary;
      TagBoss.UseKeysForBinary = false;
      SenseBoss oldSense = Token.LocalSenseBoss;
      Token.LocalSenseBoss = null;
      TagBoss.UseRigorousTagChecks = false;
      List<string> fileCollection = new List<string>();
      List<SymbolDataRecord> missingRecords= new List<SymbolDataRecord>();

      foreach (DataRecord record in FileCollection)
      {
        SymbolDataRecord symbolRecord = record as SymbolDataRecord;
        if (symbolRecord == null)
          continue;
        // Records whose symbol no longer resolves are kept to be rebuilt; the names of the rest
        // mark which custom symbols are still backed by a record.
        if (lb.GetSymbol(symbolRecord.Name) == null)
          missingRecords.Add(symbolRecord);
        else
          fileCollection.Add(symbolRecord.Name);
      }

      // Cleanup runs before recovery, so symbols created for missing records are not removed as
      // unresolvable.
      CleanupUnresovableSymbols(fileCollection);

      if (missingRecords.Count > 0)
      {
        // Recovery renames records to new ids, so the name lookup is cleared first and rebuilt
        // only after every rename.
        ClearNameHash();
        foreach (SymbolDataRecord missingRecord in missingRecords)
          CreateSymbolFromRecord(missingRecord);
        RebuildNameHash();
      }

      TagBoss.UseKeysForBinary = oldVal;
      Token.LocalSenseBoss = oldSense;
      // IsOutdated is set by either cleanup or recreation; only then is the folder and its custom
      // language record written back.
      if (IsOutdated)
      {
        SaveAll(DataRecord.SaveRecurseType.All);
        SaveCustomLangueRecord();
      }
    }

    private void CreateSymbolFromRecord(SymbolDataRecord symbolRecord)
    {
      // CompositeNameList[0] is assumed to exist; an empty list throws here.
      TagCore library = TagBoss.Instance.GetTagCore(CompositeNameList[0]);
      if (library == null)
        library = TagBoss.Instance.CreateTagCore(CompositeNameList[0]);

      TagCore importCategory = TagBoss.Instance.CategoryTagClass.GetDescendant("Imported Symbols");
      if (importCategory == null)
        importCategory = TagBoss.Instance.CreateTagCore("Imported Symbols", TagTypeEnum.Category);

      TagCore customCategory = TagBoss.Instance.CategoryTagClass.GetDescendant("Custom");
      if (customCategory == null)
        customCategory = TagBoss.Instance.CreateTagCore("Custom", TagTypeEnum.Category);

      TagClass libraryTag = TagBoss.Instance.GetTagClass("Library");
      LanguageBoss lb = LWDataManager.LanguageManager;

      // The placeholder symbol takes the next free custom id, so recovering two records gives
      // consecutive ids, e.g. 1000005 and 1000006 after a highest of 1000004.
      Symbol symbol = new Symbol(0);
      symbol.ID = lb.GlobalSymbolBoss.HighestCustomID+1;

      symbol.RemoveTagClass(libraryTag);
      symbol.AddTag(library);

      Sense sense = new Sense(0);
      sense.ID = lb.GlobalSenseBoss.HighestCustomID+1;

      sense.AddReferences(TagReferenceType.Sense);

      // The word is derived from the new id, e.g. "Recovered:1000005", so each recovered symbol
      // gets a distinct noun.
      Lexeme lexeme = lb.CurrentLemmaBoss.AddLexeme("Recovered:"+symbol.ID, PartOfSpeech.Noun);
      lexeme.IsEditable = true;
      lexeme.IsViable = true;
      lexeme.Frequency = 10;

      sense.AddLexeme(lexeme, true);

      // A one-to-one symbol-sense link matches the rule SaveCustomLangueRecord enforces.
      symbol.Senses = new Sense[] { sense };
      sense.Symbols = new Symbol[] { symbol };

      sense.AddTag(customCategory);
      customCategory.AddReference(TagReferenceType.Sense, sense, customCategory, false);
      sense.AddTag(importCategory);
      importCategory.AddReference(TagReferenceType.Sense, sense, importCategory, false);

      // Appending keeps the list sorted only when the id is above the highest; otherwise the list
      // is re-sorted.
      if (symbol.ID > lb.GlobalSymbolBoss.HighestID)
        lb.GlobalSymbolBoss.SymbolList.Add(symbol);
      else
      {
        lb.GlobalSymbolBoss.SymbolList.Add(symbol);
        lb.GlobalSymbolBoss.SymbolList.Sort();
      }

      if (sense.ID > lb.GlobalSenseBoss.HighestID)
      {
        lb.GlobalSenseBoss.SenseList.Add(sense);
      }
      else
      {
        lb.GlobalSenseBoss.SenseList.Add(sense);
        lb.GlobalSenseBoss.SenseList.Sort();
      }

      // The record is named after the symbol id, which is how GetSymbol finds it on the next pass.
      symbolRecord.Rename(symbol.ID.ToString());
      IsOutdated = true;
    }

    private void CleanupUnresovableSymbols(List<string> recordNames)
    {
      LanguageBoss lb = LWDataManager.LanguageManager;
      // Only ids of 1000000 or more are checked for a backing record, in this or another user
      // library; ToList copies the matches so removal does not disturb the enumeration.
      foreach (Symbol s in lb.GlobalSymbolBoss.SymbolList.Where(s=>s.ID >= 1000000 && !recordNames.Contains(s.ID.ToString()) && lb.GetSymbolManagerFromSymbol(s) == null).ToList())
      {
        // The sense is captured before the symbol is removed so its lexemes, tag references and
        // the sense itself can be released afterwards.
        Sense unResolvedSense = s.DefaultSense;
        lb.GlobalSymbolBoss.RemoveSymbol(s);
        if (unResolvedSense.LexemeCount > 0)
        {
          foreach (Lexeme l in unResolvedSense.Lexemes)
            LWDataManager.LanguageManager.CurrentLemmaBoss.RemoveLexeme(l, false);
        }

        if (unResolvedSense.TagCount > 0)
        {
          foreach (Tag t in unResolvedSense.Tags)
            t.TagCore.RemoveReference(unResolvedSense, t);
        }

        LWDataManager.LanguageManager.GlobalSenseBoss.RemoveSense(unResolvedSense);
        IsOutdated = true;
      }
    }
  }
}
