using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Charity;
using DataManager;

namespace PelteMex.LWData
{
  /// <summary>
  /// this is the future of symbol data folders - it serializes the custom stuff
  /// (.ino, .sso, .sxo) into a single record within the folder... this one is named
  /// "Name"_Language
  /// </summary>
  public class LanguageDataRecord : DataRecord
  {

    #region Properties

    /// <summary>
    /// the local symbol boss we are fetching
    /// </summary>
    public static SymbolBoss LocalSymbolBoss { get; set; }

    /// <summary>
    /// the local sense boss we are fetching
    /// </summary>
    public static SenseBoss LocalSenseBoss { get; set; }
 
    /// <summary>
    /// the local lemma boss we are fetching
    /// </summary>
    public static LemmaBoss LocalLemmaBoss { get; set; }

    /// <summary>
    /// only one version so far
    /// </summary>
    const byte _currentVersion = 1;

    /// <summary>
    /// type id
    /// </summary>
    public override int ObjectTypeID
    {
      get { return ((int)SymbolObjectType.LanguageRecord); }
    }

    /// <summary>
    /// quick access to the folder so we can grab the language name etc.
    /// </summary>
    public SymbolDataFolder SymbolFolder { get { return ((SymbolDataFolder)ParentFolders[0]); } }

    #endregion

    #region constructors

    /// <summary>
    /// public constructor since it is seralizable
    /// </summary>
    public LanguageDataRecord()
      : base()
    {
    }

    /// <summary>
    /// explicit constructor - new name, construct them... there is only one of these
    /// records allow but this folder, thus it is not stored in a separate folder
    /// </summary>
    /// <param name="name"></param>
    public LanguageDataRecord(string name) 
      : base(name)
    {
    }
    #endregion

    #region methods

    /// <summary>
    /// copy or clone both set the same object, thus they just call the base methods and
    /// is mainly to prevent cloning between categories
    /// </summary>
    /// <param name="sourceRecord"></param>
    /// <param name="useCopy"></param>
    /// <returns></returns>
    public override bool CopyOrClone(DataRecord sourceRecord, bool useCopy)
    {
      if (sourceRecord as LanguageDataRecord == null)
        return (false);

      if (!base.CopyOrClone(sourceRecord, useCopy))
        return (false);

      return (true);
    }

    /// <summary>
    /// standard write method for external types - just calls the 
    /// internal types serialized write method
    /// </summary>
    /// <param name="br"></param>
    /// <returns></returns>
    public override bool ReadData(BinaryReader br)
    {
      if (!base.ReadData(br))
        return (false);

      // append
      byte version = br.ReadByte();

      // all done
      return (true);
    }

    /// <summary>
    /// standard write method for external types - just calls the 
    /// internal types serialized write method
    /// </summary>
    /// <param name="bw"></param>
    /// <returns></returns>
    public override bool WriteData(BinaryWriter bw)
    {
      if (!base.WriteData(bw))
        return (false);

      // append
      bw.Write(_currentVersion);

      // all done
      return (true);
    }

    ///<summary>
    /// we save all the symbols in our most advanced format - the AltStream will contain the .DF format
    /// that we commonly use these days, but the serialized data stream is the serialized, Sense, Symbol, and Lemma
    /// Bosses 
    /// </summary>
    /// <returns></returns>
    public bool SaveData()
    {
      int version = Token.CurrentFileVersion;

      return( SaveSpecificAltStream(0, delegate(BinaryWriter bw, Object tag)
      {
 
        // make sure we assoicate the flagged group tags with the sense
        List<TagCore> tagList = new List<TagCore>();
        foreach (string compositeName in SymbolFolder.CompositeNameList)
        {
          TagCore group = TagBoss.Instance.GetTagCore(compositeName);

          if (group != null) // it might not be there yet
            tagList.Add(group);
        }

        // we need to flag the tagcores... we can flag the sense here, which
        // should preserve all that info for us, but it can't be done if someone 
        // saves the lexicon when viewing a non-custom library
        foreach (Symbol sym in LocalSymbolBoss)
        {
          // Symbols in the folder's groups are flagged before saving and unflagged afterwards, so
          // the flagged-only save writes just this library's tokens.
          if(sym.HasTagCore(tagList))
            sym.FlagRelatedTokens(true);
        }

        // specialized for this serializer - no keys... no good!
        bool oldVal = TagBoss.UseKeysForBinary;
        TagBoss.UseKeysForBinary = false;
        // SaveFlaggedOnly is global, and an exception before it is reset leaves later saves
        // limited to flagged tokens.
        Token.SaveFlaggedOnly = true;
        
        // version
        bw.Write(version);

        // this data is computational... we don't use it and it adds a couple milsecs to 
        // the load time... from lexicon loader
        bw.Write(DateTime.Now.ToString());
        // With version fixed at 11 this block is always written; LoadData reads it back under the
        // same check.
        if (version >= 9)
        {
          List<string> compositeNameList = SymbolFolder.CompositeNameList;
          // this takes the place of the lexicon folder file--pipes the ticks over to the 
          // "other" version stamp on the DF file
          bw.Write(DateTime.Now.Ticks);
          if (compositeNameList == null || compositeNameList.Count == 0)
            bw.Write(0); // write a 0 for the count
          else
          {
            bw.Write(compositeNameList.Count);
            foreach (string entry in compositeNameList)
              bw.Write(entry);
          }
        }

        //the Sense boss will query the symbol boss for the library tag, and the LM boss will 
        //query the global sense boss to get the senses... so read and write to the correct ones
        LocalSenseBoss.SaveFlaggedSensesToBinary(bw, version);

        //the symbol bosses have library tags... the token's will have to query some seriously tricky stuff
        LocalSymbolBoss.SaveFlaggedSymbolsToBinary(bw, version);

        //these are the separated out lemmas; they have a library tag too... 
        //the wacky version of the LB_GetLemmaLinkFromTag is going to have to track down the local guy
        LocalLemmaBoss.SaveFlaggedLemmasToBinary(bw, version);

        // now that we are done saving - reset the key state
        TagBoss.UseKeysForBinary = oldVal;
        Token.SaveFlaggedOnly = false;

        // now clear the remaining tags
        foreach (Symbol sym in LocalSymbolBoss)
        {
          if (sym.HasTagCore(tagList))
            sym.FlagRelatedTokens(false);
        }

        return (true);
      }, null, RecordCompressionEnum.ZipLib));
    }

    /// <summary>
    /// restores custom language data into the local sense, symbol and lemma bosses
    /// </summary>
    /// <returns></returns>
    public void LoadData()
    {
      AltStream stream = GetAltStream(0);

      if (stream == null)
        return;

      // read the system data
      stream.Load(delegate(BinaryReader br, Object tag)
      {
        bool oldVal = TagBoss.UseKeysForBinary;
        TagBoss.UseKeysForBinary = false;


        int version = br.ReadInt32();

        // written for posterity - not that anyone can really use it!
        string timestamp = br.ReadString();

        // reading out this data in the same format that it's written!
        if (version >= 9)
        {
          // The ticks and composite names are read only to move past them; nothing keeps them.
          DateTime dateStamp = new DateTime(br.ReadInt64());
          
          int entryCount = br.ReadInt32();
          List<string> targetNameList = new List<string>();
          for (int n = 0; n < entryCount; n++)
            targetNameList.Add(br.ReadString());
        }



        //Local Sense Boss does the right stuff here - we are updating the local boss
        LocalSenseBoss.LoadSensesFromBinary(br, 1);

        // ditto for the symbols and lemmas
        LocalSymbolBoss.LoadSymbolsFromBinary(br, 1);
        LocalLemmaBoss.LoadLemmasFromBinary(br, 1);

        TagBoss.UseKeysForBinary = oldVal;
        Token.SaveFlaggedOnly = false;
        return (true);
      }, null);
    }
    #endregion
  }
}
