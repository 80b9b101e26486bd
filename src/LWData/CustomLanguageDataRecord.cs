using System;
using System.Collections.Generic;
using System.IO;

using Charity;
using DataManager;

namespace PelteMex.LWData
{
  /// <summary>
  /// serializable containter for our custom language
  /// </summary>
  public class CustomLanguageDataRecord: DataRecord
  {
    /// <summary>
    /// only one version so far
    /// </summary>
    const byte _currentVersion = 1;

    /// <summary>
    /// type id
    /// </summary>
    public override int ObjectTypeID
    {
      get { return ((int)SymbolObjectType.CustomLanguageRecord); }
    }

    /// <summary>
    /// quick access to the folder so we can grab the language name etc.
    /// </summary>
    public SymbolDataFolder SymbolFolder { get { return ((SymbolDataFolder)ParentFolders[0]); } }

    /// <summary>
    /// public constructor since it is seralizable
    /// </summary>
    public CustomLanguageDataRecord()
      : base()
    {
    }

    /// <summary>
    /// explicit constructor - new name, construct them... there is only one of these
    /// records allow but this folder, thus it is not stored in a separate folder
    /// </summary>
    /// <param name="name"></param>
    public CustomLanguageDataRecord(string name) 
      : base(name)
    {
    }

    /// <summary>
    /// copy or clone both set the same object, thus they just call the base methods and
    /// is mainly to prevent cloning between categories
    /// </summary>
    /// <param name="sourceRecord"></param>
    /// <param name="useCopy"></param>
    /// <returns></returns>
    public override bool CopyOrClone(DataRecord sourceRecord, bool useCopy)
    {
      if (sourceRecord as CustomLanguageDataRecord == null)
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
    /// we save all the symbols in our most advanced format - the AltStream will contain the .DF format... not 
    /// sure who i am supposed to handle this - THIS IS LEGACY CODE... and should never need to change!
    /// This is a fully redundant path, we are not testing it in the manual the away saving has been tossed in favor of sydf
    /// </summary>
    /// <returns></returns>
    public bool SaveData(List<Symbol> symbolList)
    {
      // This format version is passed to every token's SaveToBinary and must match what LoadData
      // reads back.
      int version = Token.CurrentFileVersion;

      return (SaveSpecificAltStream(0, delegate(BinaryWriter bw, Object tag)
      {
        // Keys are turned off while serialising and the prior setting restored afterwards; an
        // exception in between leaves it off.
        bool oldVal = TagBoss.UseKeysForBinary;
        TagBoss.UseKeysForBinary = false;
        bw.Write(version);
        // Each symbol is followed by its default sense, a lexeme count, then a parteme and lexeme
        // pair per lexeme; LoadData reads this layout for version 10 and later.
        bw.Write(symbolList.Count);

        foreach (Symbol sym in symbolList)
        {
          Sense sense = sym.DefaultSense;

          sym.SaveToBinary(bw, version);
          sense.SaveToBinary(bw, version);
          bw.Write(sense.LexemeCount);
          if (sense.LexemeCount != 0)
          {
            foreach (Lexeme lexeme in sense.Lexemes)
            {
              Parteme parteme = lexeme.ParentParteme;
              // The parteme's lexeme links are detached only for the write and restored straight
              // after, so its record does not pull in other lexemes.
              Lexeme[] oldLexemeArray = parteme.Lexemes;
              parteme.Lexemes = null;

              //exploits the "false" that lets us save out each "pass only in shallow mode... 
              //as in save only the parteme, and save no links to senses."  the theory is, we'll
              //save out all the pieces and re attach them on the re-read, so restricting the
              //save on the parteme side fixes an infinite save/load loop problem.
              parteme.SaveToBinary(bw, version);
              parteme.Lexemes = oldLexemeArray;

              // The lexeme's sense links are detached the same way; the links are rebuilt when the
              // stream is read.
              Sense[] oldSenseArray = lexeme.Senses;
              lexeme.Senses = null;

              //exploits the "false" that lets us save out each "pass only in shallow mode...
              //same explination as the last time we did this
              lexeme.SaveToBinary(bw, version);
              lexeme.Senses = oldSenseArray;
            }
          }
        }

        TagBoss.UseKeysForBinary = oldVal;
        return (true);
      }, null, RecordCompressionEnum.ZipLib));
    }

    /// <summary>
    /// restores custom language data... if the ids match, then we don't do anything because 
    /// they are identical... if not we need to remap the symbols to their nwe id, which 
    /// forces the folder to be saved
    /// </summary>
    /// <returns></returns>
    public List<Symbol> LoadData()
    {
      AltStream stream = GetAltStream(0);

      if (stream == null)
        return (null);

      List<int[]> symbolRemapList = new List<int[]>();


      List<Symbol> symbolList = null;

      // read the system data
      stream.Load(delegate(BinaryReader br, Object tag)
      {
        // update the bosses...
        LanguageBoss lb = LWDataManager.LanguageManager;

        // let's do some of the calculations for custom symbols here - if the custom symbol 
        // has has the custom lanaguage inside a safty tag, it is easier to do the check here
        // than in the lower level stuff.  the void my load add any tag...
        TagCore library = TagBoss.Instance.GetTagCore(SymbolFolder.CompositeNameList[0]);

        if (library == null)
          library = TagBoss.Instance.CreateTagCore(SymbolFolder.CompositeNameList[0]);

        TagClass libraryTag = TagBoss.Instance.GetTagClass("Library");
        bool oldVal = TagBoss.UseKeysForBinary;
        TagBoss.UseKeysForBinary = false;
        SenseBoss oldSense = Token.LocalSenseBoss;
        Token.LocalSenseBoss = null;
        // This is switched off while loading and restored afterwards.
        bool oldRigorous = TagBoss.UseRigorousTagChecks;
        TagBoss.UseRigorousTagChecks = false;


        // leave this here for legacy format fun!
        int version = br.ReadInt32();

        // we need to remap the symbols, but we do that after all the data is read in à la the DF format
        int symbolCount = br.ReadInt32();
        symbolList = new List<Symbol>(symbolCount);
        for (int n = 0; n < symbolCount; n++)
        {
          Symbol symbol = new Symbol(0); // we rebuild it from the Partemes and lexemes
          symbol.LoadFromBinary(br, version);

          // now - check for the ids...
          if (lb.GlobalSymbolBoss.GetSymbol(symbol.ID) != null)
          {
            int old = symbol.ID;
            symbol.ID = lb.GlobalSymbolBoss.HighestCustomID + 1;
            symbolRemapList.Add(new int[] { old, symbol.ID });
            SymbolFolder.IsOutdated = true;
          }

          // what type of tag is this - we have a "*_Custom" which gives Charity the hint - now
          // we need set it's "home" so the .INO file is loaded correctly... legacy code asking for trouble!
          symbol.RemoveTagClass(libraryTag);
          symbol.AddTag(library);

          Sense sense = new Sense(0);
          sense.LoadFromBinary(br, version);

          // A clashing sense id is replaced but not recorded, since no record is named after the
          // sense.
          if (lb.GlobalSenseBoss.GetSense(sense.ID) != null)
          {
            sense.ID = lb.GlobalSenseBoss.HighestCustomID + 1;
            SymbolFolder.IsOutdated = true;
          }

          sense.AddReferences(TagReferenceType.Sense);

          // support new partemes...
          int lexemeCount = br.ReadInt32();

          // Version 10 and later store a parteme before each lexeme; older streams store one part
          // of speech followed by bare lexemes.
          if (version >= 10)
          {
            for(int i=0; i<lexemeCount; i++)
            {
              Parteme testParteme = new Parteme(0);
              testParteme.LoadFromBinary(br,version);
              Lexeme testLexeme = new Lexeme(0);
              testLexeme.LoadFromBinary(br, version);

              // An existing matching parteme only gains frequency; a new one takes its part of
              // speech, flags and irregular forms from the stream.
              Parteme test = lb.CurrentLemmaBoss.GetExactParteme(testParteme);
              Lexeme lex = lb.CurrentLemmaBoss.AddLexeme(testParteme.Word, testParteme.POS);
              lex.Frequency = testLexeme.Frequency;
              lex.Flags = testLexeme.Flags;
              lex.IsEditable = true;
              if(test == null)
              {//this is safe, i'm not sure if there's a better way to get the parteme
                test = lex.ParentParteme;
                test.POS = testParteme.POS;
                test.Flags = testParteme.Flags;
                test.Irregulars = testParteme.Irregulars;
                test.IsEditable = true;
                test.IsViable = true;
              }
              else
              {
                test.Frequency += lex.Frequency;
              }
              lex.AddSense(sense, false);
              // This relies on the loaded sense already holding a lexeme array of at least
              // lexemeCount entries.
              sense.Lexemes[i] = lex;  
            }
          }
          else if (lexemeCount > 0)
          {//old legacy file, doesn't have parteme info, just creates a lexeme with the corresponding inflection information.
            PartOfSpeech pos = (PartOfSpeech)br.ReadInt32();
            for (int l = 0; l < lexemeCount; l++)
            {
              Lexeme tempLexeme = new Lexeme(0);
              tempLexeme.LoadFromBinary(br, version);

              Lexeme lexeme = lb.CurrentLemmaBoss.AddLexeme(tempLexeme.SafetyLabel, pos);
              lexeme.Frequency = tempLexeme.Frequency;
              lexeme.Flags = tempLexeme.Flags;
              lexeme.AddSense(sense, false);
              sense.Lexemes[l] = lexeme;
              // A parteme is marked editable only when this lexeme is its first, so existing stock
              // partemes keep their flags.
              if (lexeme.ParentParteme.LexemeCount == 1)
              {
                lexeme.ParentParteme.IsEditable = true;
                lexeme.ParentParteme.IsViable = true;
              }
              lexeme.ParentParteme.Frequency += lexeme.Frequency;
            }
          }

          // Slot 0 is filled in place, so the loaded symbol and sense must already hold arrays of
          // length one or more.
          symbol.Senses[0] = sense;
          sense.Symbols[0] = symbol;

          // add the symbol to the global symbol boss, keeping the list sorted
          if (symbol.ID > lb.GlobalSymbolBoss.HighestID)
            lb.GlobalSymbolBoss.SymbolList.Add(symbol);
          else
          {
            lb.GlobalSymbolBoss.SymbolList.Add(symbol);
            lb.GlobalSymbolBoss.SymbolList.Sort();
          }

          // add the sense to the global sense boss, keeping the list sorted
          if (sense.ID > lb.GlobalSenseBoss.HighestID)
          {
            lb.GlobalSenseBoss.SenseList.Add(sense);
          }
          else
          {
            lb.GlobalSenseBoss.SenseList.Add(sense);
            lb.GlobalSenseBoss.SenseList.Sort();
          }
        }

        TagBoss.UseKeysForBinary = oldVal;
        Token.LocalSenseBoss = oldSense;
        TagBoss.UseRigorousTagChecks = oldRigorous;
        return (true);
      }, null);

      // now that we have read all the data, let's see if the hashes needs to be rebuilt... we wait until this point because the 
      // remap would have left us with dead symbols in the bosses,
      if (symbolRemapList.Count > 0)
      {
        // The remaps are applied in reverse order; a record is renamed only if one carries the old
        // id.
        for (int n = (symbolRemapList.Count - 1); n >= 0; n--)
        {
          int from = symbolRemapList[n][0];
          int to = symbolRemapList[n][1];

          // rename the record to the remapped symbol id
          SymbolDataRecord record = (SymbolDataRecord)SymbolFolder.GetRecord(from.ToString());
          if (record != null)
            record.Rename(to.ToString());
        }
      }

      // all done
      return (symbolList);
    }
  }
}
