/*
 * Models a sense as a Token that links to Symbol and Lexeme objects kept in arrays, along with an
 * optional description and tags. Links can be made two-sided: AddSymbol and AddLexeme can ask the
 * other object to record this sense too, and removal is delegated to the symbol, the lexeme or
 * LocalLemmaBoss. The static SenseBoss switches decide whether links are read, written, or merged
 * by ID. The XML and versioned binary readers fill the arrays with new objects carrying only IDs,
 * which AddSymbol and AddLexeme overwrite by ID when the read switches are on. Further methods
 * rebuild lexemes from edited labels, cut a sense's links with optional redirection to a proxy,
 * and derive labels from linked senses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using PelteMex.LWData;

namespace Charity
{
	/// <summary>
	/// Symbols and Lexemes are null when nothing is linked, and the Count and Default properties
	/// read null as zero or none; additions grow an array by one element per call.
	/// </summary>
	public class Sense : Token, IComparable<Sense>
  {
    #region Public Fields and Properties

    public Symbol[] Symbols { get; set; }
    public Lexeme[] Lexemes { get; set; }
    public string Description { get; set; }

    #endregion

    #region Property Shortcuts

    public int SymbolCount
    {
      get
      {
        if (Symbols != null)
          return Symbols.Length;
        return 0;
      }
    }
    public Symbol DefaultSymbol
    {
      get
      {
        if (Symbols != null && Symbols.Length > 0)
          return Symbols[0];
        return null;
      }
    }
    /// <summary>
    /// Returns the first viable symbol in array order, which need not be DefaultSymbol, or null
    /// when none is viable; DefaultViableLexeme works the same way for lexemes.
    /// </summary>
    public Symbol DefaultViableSymbol
    {
      get
      {
        if (SymbolCount == 0)
          return null;

        foreach (Symbol s in Symbols)
        {
          if (s.IsViable)
            return s;
        }
        return null;
      }
    }

    public int LexemeCount
    {
      get
      {
        if (Lexemes != null)
          return Lexemes.Length;
        return 0;
      }
    }
    public Lexeme DefaultLexeme
    {
      get
      {
        if (Lexemes != null && Lexemes.Length > 0)
          return Lexemes[0];
        return null;
      }
    }
    public Lexeme DefaultViableLexeme
    {
      get
      {
        if (LexemeCount == 0)
          return null;

        foreach (Lexeme l in Lexemes)
        {
          if (l.IsViable)
            return l;
        }
        return null;
      }
    }
    public bool HasDescription
    {
      get
      {
        if (string.IsNullOrEmpty(this.Description))
          return false;
        return true;
      }
    }

    #endregion

    #region Constructors

    public Sense(Int32 id)
    {
      ID = id;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Orders by ID alone, so two senses with the same ID compare equal; the argument must not be
    /// null because its ID is read directly.
    /// </summary>
    public int CompareTo(Sense sense)
    {
      if (this.ID < sense.ID)
        return -1;
      else if (this.ID > sense.ID)
        return 1;
      else
        return 0;
    }

    /// <summary>
    /// With UseReadLexemes on, an existing entry with the same ID, such as an ID-only object from
    /// loading, is overwritten in place and nothing is appended. Otherwise the lexeme is skipped
    /// only if HasLexeme already finds it, and is appended when it doesn't.
    /// </summary>
    public void AddLexeme(Lexeme lexeme, bool ensureReciprocity)
    {
      if (lexeme == null)
        return;

      if (ensureReciprocity && !lexeme.HasSense(this))
        lexeme.AddSense(this, false);

      if (SenseBoss.UseReadLexemes)
      {
        if (this.ReplaceLexemeByID(lexeme))
          return;
      }
      else if (this.HasLexeme(lexeme))
        return;

      if (Lexemes == null)
      {
        Lexemes = new Lexeme[1];
        Lexemes[0] = lexeme;
      }
      else
      {
        // Growth copies into a new array one longer and keeps earlier order; two lexemes become
        // three, with the new one at index 2.
        Lexeme[] temp = Lexemes;
        Lexemes = new Lexeme[temp.Length + 1];
        Array.Copy(temp, 0, Lexemes, 0, temp.Length);
        Lexemes[Lexemes.Length - 1] = lexeme;
      }
    }

    /// <summary>
    /// Follows the same steps as AddLexeme: ID replacement under UseReadSymbols, a duplicate check
    /// otherwise, then the array grows by one.
    /// </summary>
    public void AddSymbol(Symbol symbol, bool ensureReciprocity)
    {
      if (symbol == null)
        return;

      // The need for this arises when loading symbols from an OBF
      if (ensureReciprocity && !symbol.HasSense(this))
        symbol.AddSense(this, false);

      if (SenseBoss.UseReadSymbols)
      {
        if (this.ReplaceSymbolByID(symbol))
          return;
      }
      else if (this.HasSymbol(symbol))
        return;

      if (Symbols == null)
      {
        Symbols = new Symbol[1];
        Symbols[0] = symbol;
      }
      else
      {
        Symbol[] temp = Symbols;
        Symbols = new Symbol[temp.Length + 1];
        Array.Copy(temp, 0, Symbols, 0, temp.Length);
        Symbols[Symbols.Length - 1] = symbol;
      }
    }

    /// <summary>
    /// Moves symbol to the front and keeps the others' relative order, so [A,B,C] with C becomes
    /// [C,A,B]. A symbol already first or not present (index 0 or -1) leaves the array untouched.
    /// </summary>
    public void SetDefaultSymbol(Symbol symbol)
    {
      if (this.SymbolCount == 0)
        return;

      List<Symbol> symbolList = new List<Symbol>(Symbols);
      int index = symbolList.IndexOf(symbol);
      if (index > 0)
      {
        symbolList.RemoveAt(index);
        symbolList.Insert(0, symbol);
        Symbols = symbolList.ToArray();
      }
    }

    public void SetDefaultLexeme(Lexeme lexeme)
    {
      if (this.LexemeCount == 0)
        return;

      List<Lexeme> lexemeList = new List<Lexeme>(Lexemes);
      int index = lexemeList.IndexOf(lexeme);
      if (index > 0)
      {
        lexemeList.RemoveAt(index);
        lexemeList.Insert(0, lexeme);
        Lexemes = lexemeList.ToArray();
      }
    }

    public override string ToString()
    {
      // The ID is zero-padded to at least five digits, so 42 gives "00042" followed by the label;
      // longer IDs print in full.
      return string.Format("{0:00000} {1}", ID, this.SafetyLabel);
    }

    public void SaveToXML(XmlWriter xw)
    {
      // XmlWriter needs attributes written before any child content, so Description, Symbols and
      // Lexemes are written as attributes ahead of the Tags child element.
      xw.WriteStartElement("Sense");
      this.SaveCommonToXML(xw);

      if (Description != null && Description.Length > 0)
        xw.WriteAttributeString("Description", Description);

      int firstID;

      if (SenseBoss.UseWriteSymbols && SymbolCount > 0)
      {

        // Only flagged symbol IDs are joined with commas, so flagged 5 and 9 give "5,9"; if none
        // is flagged, the attribute is left out.
        if (Token.SaveFlaggedOnly)
        {
          string s1 = null;
          foreach (Symbol symbol in Symbols)
          {
            if (symbol.IsFlagged)
            {
              if (s1 == null)
                s1 = symbol.ID.ToString();
              else
                s1 = string.Format("{0},{1}", s1, symbol.ID);
            }
          }
          if (s1 != null)
            xw.WriteAttributeString("Symbols", s1.ToString());
        }
        else
        {
          // The full list starts from Symbols[0], which exists because SymbolCount > 0 was checked
          // above.
          firstID = Symbols[0].ID;
          string s1 = firstID.ToString();
          for (int i = 1; i < Symbols.Length; i++)
          {
            s1 = string.Format("{0},{1}", s1, Symbols[i].ID);
          }
          xw.WriteAttributeString("Symbols", s1.ToString());
        }
      }
      // Lexeme IDs are always written in full; SaveFlaggedOnly is not consulted here.
      if (SenseBoss.UseWriteLexemes && LexemeCount > 0)
      {
        firstID = Lexemes[0].ID;
        string s2 = firstID.ToString();
        for (int i = 1; i < Lexemes.Length; i++)
        {
          s2 = string.Format("{0},{1}", s2, Lexemes[i].ID);
        }
        xw.WriteAttributeString("Lexemes", s2.ToString());
      }
      
      if (TagCount > 0)
      {
        xw.WriteStartElement("Tags");
        TagBoss.SaveTagsToXML(xw, Tags);
        xw.WriteEndElement();
      }

      xw.WriteEndElement(); 
    }

    /// <summary>
    /// The reader must sit on a Sense start element. IDs from the Symbols and Lexemes attributes
    /// and from child Symbol and Lexeme elements accumulate in the same lists, as new objects
    /// holding only the ID; when a read switch is off, those IDs are ignored.
    /// </summary>
    public static Sense LoadFromXML(XmlTextReader xr)
    {
      Sense sense = new Sense(0);

      List<Symbol> symbolList = null;
      if (SenseBoss.UseReadSymbols)
        symbolList = new List<Symbol>();

      List<Lexeme> lexemeList = null;
      if (SenseBoss.UseReadLexemes)
        lexemeList = new List<Lexeme>();

      string[] tmpArray;

      while (xr.MoveToNextAttribute())
        switch (xr.Name)
        {
          case "ID":
            sense.ID = Convert.ToInt32(xr.Value);
            break;

          case "Label":
            sense.SafetyLabel = xr.Value;
            break;

          case "Flags":
            // Flags from the file are OR'd into the flags the new sense already has rather than
            // replacing them.
            sense.Flags |= (TokenFlagsEnum)Convert.ToUInt32(xr.Value);
            break;

          case "Description":
            sense.Description = xr.Value;
            break;

          case "Symbols":
            if (SenseBoss.UseReadSymbols)
            {
              // Each comma-separated piece goes through Convert.ToInt32, so "5,9" gives two
              // symbols, while an empty or non-numeric piece throws a FormatException.
              tmpArray = xr.Value.Split(',');
              for (int i = 0; i < tmpArray.Length; i++)
              {
                Symbol symbol = new Symbol(Convert.ToInt32(tmpArray[i]));
                symbolList.Add(symbol);
              }
            }
            break;

          case "Lexemes":
            if (SenseBoss.UseReadLexemes)
            {
              tmpArray = xr.Value.Split(',');
              for (int i = 0; i < tmpArray.Length; i++)
              {
                Lexeme lexeme = new Lexeme(Convert.ToInt32(tmpArray[i]));
                lexemeList.Add(lexeme);
              }
            }
            break;
        }

      // at <Symbol> and <Lexeme> XML subelement level
      xr.MoveToElement();
      bool done = xr.IsEmptyElement;
      // The loop ends at the first EndElement it reads, so Symbol and Lexeme children are expected
      // to be empty elements.
      while (!done && xr.Read())
      {
        switch (xr.NodeType)
        {
          // Starting item
          case XmlNodeType.Element:
          {
            switch (xr.Name)
            {
              case "GenericTags":
              case "Tags":
                {
                  sense.Tags = TagBoss.Instance.LoadTagsFromXML(xr, TagTypeEnum.Generic);
                  break;
                }

              // child symbol of this sense
              case "Symbol":
              {
                if (SenseBoss.UseReadSymbols)
                {
                  while (xr.MoveToNextAttribute())
                  {
                    switch (xr.Name)
                    {
                      case "ID":
                      {
                        Symbol s = new Symbol(Convert.ToInt32(xr.Value));
                        symbolList.Add(s);
                        break;
                      }
                    }
                  }
                }
                break;
              }

              // child lexeme of this sense
              case "Lexeme":
              {
                if (SenseBoss.UseReadLexemes)
                {
                  while (xr.MoveToNextAttribute())
                  {
                    switch (xr.Name)
                    {
                      case "ID":
                      {
                        Lexeme s = new Lexeme(Convert.ToInt32(xr.Value));
                        lexemeList.Add(s);
                        break;
                      }
                    }
                  }
                }
                break;
              }

              default:
                break;
            }
            break;
          }

          // Ending item
          case XmlNodeType.EndElement:
          {
            done = true;
            break;
          }
        }
      }

      // Arrays are set only when something was read, so a sense with no ID lists keeps Symbols and
      // Lexemes null.
      if (SenseBoss.UseReadSymbols && symbolList.Count > 0)
        sense.Symbols = symbolList.ToArray();

      if (SenseBoss.UseReadLexemes && lexemeList.Count > 0)
        sense.Lexemes = lexemeList.ToArray();

      return sense;
    }

    /// <summary>
    /// LoadFromBinary reads this layout in the same order: common token data; from version 4, a
    /// bool and, if true, the description; for versions 4 and 5, one Int32 first-symbol ID or -1;
    /// an Int16 symbol count and Int32 IDs; from version 6, an Int16 lexeme count and IDs; then the
    /// tags.
    /// </summary>
    public void SaveToBinary(BinaryWriter bw, int version)
    {
      this.SaveCommonToBinary(bw, version);

      if (version >= 4)
      {
        if (Description != null && Description.Length > 0)
        {
          bw.Write(true);
          bw.Write(Description);
        }
        else
        {
          bw.Write(false);
        }
        if (version < 6)
        {
          if (SymbolCount > 0)
            bw.Write(Symbols[0].ID);
          else
            bw.Write(-1);
        }          
      }

      if (SenseBoss.UseWriteSymbols)
      {
        int count = this.SymbolCount;
        // When only flagged symbols are saved, the count is recomputed so the header matches the
        // IDs written; three symbols with one flagged write 1 and then a single ID. In an
        // unchecked context, the Int16 cast wraps counts above 32767.
        if (Token.SaveFlaggedOnly && count > 0)
        {
          count = 0;
          foreach (Symbol symbol in Symbols)
          {
            if (symbol.IsFlagged)
              count++;
          }
        }
        bw.Write((Int16)count);
        if (count > 0)
        {
          foreach (Symbol symbol in Symbols)
          {
            if (!Token.SaveFlaggedOnly || symbol.IsFlagged)
              bw.Write(symbol.ID);
          }
        }
      }
      else
      {
        // A zero count is still written when symbols are not saved, which keeps the field that the
        // reader always expects.
        bw.Write((Int16)0);
      }

      if (version >= 6)
      {
        if (SenseBoss.UseWriteLexemes)
        {
          int count = this.LexemeCount;
          if (Token.SaveFlaggedOnly && count > 0)
          {
            count = 0;
            foreach (Lexeme lexeme in Lexemes)
            {
              if (lexeme.IsFlagged)
                count++;
            }
          }
          bw.Write((Int16)count);
          if (count > 0)
          {
            foreach (Lexeme lexeme in Lexemes)
            {
              if (!Token.SaveFlaggedOnly || lexeme.IsFlagged)
                bw.Write(lexeme.ID);
            }
          }
        }
        else
        {
          bw.Write((Int16)0);
        }
      }

      TagBoss.SaveTagsToBinary(bw, version, Tags);
    }


    public void LoadFromBinary(BinaryReader br, int version)
    {
      this.LoadCommonFromBinary(br, version);

      if (version >= 4)
      {
        if (br.ReadBoolean())
        {
          Description = br.ReadString();
        }
        if (version < 6)
          br.ReadInt32();
      }

      // The count is read whatever the switch, and unwanted IDs are consumed so later fields stay
      // aligned. Kept IDs become new Symbol objects marked IsPlaceholder, and a zero count yields
      // an empty array rather than null.
      Int16 symbolCount = br.ReadInt16();
      if (SenseBoss.UseReadSymbols)
      {
        Symbols = new Symbol[symbolCount];
        for (int i = 0; i < symbolCount; i++)
        {
          Symbols[i] = new Symbol(br.ReadInt32());
          Symbols[i].IsPlaceholder = true; 
        }
      }
      else
      {
        for (int i = 0; i < symbolCount; i++)
        {
          br.ReadInt32();
        }
      }

      if (version >= 6)
      {
        Int16 lexemeCount = br.ReadInt16();
        if (SenseBoss.UseReadLexemes)
        {
          Lexemes = new Lexeme[lexemeCount];
          for (int i = 0; i < lexemeCount; i++)
          {
            Lexemes[i] = new Lexeme(br.ReadInt32());
            Lexemes[i].IsPlaceholder = true;
          }
        }
        else
        {
          for (int i = 0; i < lexemeCount; i++)
          {
            br.ReadInt32();
          }
        }
      }

      Tags = TagBoss.Instance.LoadTagsFromBinary(br, version);
    }

    // This is analogous to the import of a lexeme placeholder into an OBF.
    // It merges certain unmerged fields of the sense placeholder into the 
    // sense of the OBF.
    public void ImportNewSenseInfo(Sense sense,
      List<Tag> tagExclusionList, List<Tag> tagInclusionList)
    {
      // Only the Token-level merge happens here; Description and the symbol and lexeme arrays are
      // not touched.
      this.ImportNewTokenInfo(sense, tagExclusionList, tagInclusionList);
    }


    /// <summary>
    /// Symbols is not edited in this method; the change depends on Symbol.RemoveSense, which is
    /// called with true.
    /// </summary>
    public void RemoveSymbol(Symbol symbol)
    {
      symbol.RemoveSense(this, true);
    }

    public void RemoveLexeme(Lexeme lexeme)
    {
      lexeme.RemoveSense(this, true);
    }

    // this can be used by the lexeme when it's parteme is deleted.
    public void RemoveLexemeReference(Lexeme lexeme)
    {
      // Edits only this side of the link. List.Remove drops just the first match, and removing the
      // last lexeme leaves an empty array rather than null.
      if (this.LexemeCount == 0)
        return;
      List<Lexeme> lexemeList = new List<Lexeme>(Lexemes);
      lexemeList.Remove(lexeme);
      Lexemes = lexemeList.ToArray();
    }

    /// <summary>
    /// Overwrites only the first entry whose ID matches; this is how ID-only objects from loading
    /// are swapped for full ones. Returns false when none matches or the array is empty.
    /// </summary>
    public bool ReplaceSymbolByID(Symbol targetSymbol)
    {
      if (SymbolCount == 0)
        return false;

      for (int i = 0; i < Symbols.Length; i++)
      {
        if (Symbols[i].ID == targetSymbol.ID)
        {
          Symbols[i] = targetSymbol;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Compares entries with ==, whereas HasSymbolByID matches on ID alone.
    /// </summary>
    public bool HasSymbol(Symbol targetSymbol)
    {
      if (SymbolCount == 0)
        return false;

      foreach (Symbol symbol in this.Symbols)
      {
        if (symbol == targetSymbol)
          return true;
      }
      return false;
    }

    public bool HasSymbolByID(Int32 targetSymbolID)
    {
      if (SymbolCount == 0)
        return false;

      foreach (Symbol symbol in this.Symbols)
      {
        if (symbol.ID == targetSymbolID)
          return true;
      }
      return false;
    }

    public bool ReplaceLexemeByID(Lexeme targetLexeme)
    {
      if (LexemeCount == 0)
        return false;

      for (int i = 0; i < Lexemes.Length; i++)
      {
        if (Lexemes[i].ID == targetLexeme.ID)
        {
          Lexemes[i] = targetLexeme;
          return true;
        }
      }
      return false;
    }

    public bool HasLexeme(Lexeme targetLexeme)
    {
      if (LexemeCount == 0)
        return false;

      foreach (Lexeme lexeme in this.Lexemes)
      {
        if (lexeme == targetLexeme)
          return true;
      }
      return false;
    }

    /// <summary>
    /// True when any linked lexeme has targetParteme as its ParentParteme.
    /// </summary>
    public bool HasParteme(Parteme targetParteme)
    {
      if (LexemeCount == 0)
        return false;

      foreach (Lexeme lexeme in this.Lexemes)
      {
        if (lexeme.ParentParteme == targetParteme)
          return true;
      }
      return false;
    }

    public bool HasLexemeByID(Int32 targetLexemeID)
    {
      if (LexemeCount == 0)
        return false;

      foreach (Lexeme lexeme in this.Lexemes)
      {
        if (lexeme.ID == targetLexemeID)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Drops all symbol and lexeme links. Then, when UseReciprocalLinks is set, it takes each Link
    /// tag whose linked sense exists and builds the mirror tag that sense would hold. Without a
    /// proxy, the mirror is removed. With a proxy and an existing mirror, the mirror is pointed at
    /// proxySense's ID, unless the linked sense already has a tag matching the proxy version, in
    /// which case RemoveExactTag is called with that proxy version.
    /// </summary>
    public void Isolate(Sense proxySense)
    {
      this.RemoveAllSymbols();
      this.RemoveAllLexemes();

      if (UseReciprocalLinks)
      {
        TagClass linkTagClass = TagBoss.Instance.GetTagClass("Link");
        List<Tag> linkTagList = this.GetTagListFromTagClass(linkTagClass);
        foreach (Tag linkTag in linkTagList)
        {
          Sense linkedSense = LocalSenseBoss.GetSense(linkTag.LinkID);
          if (linkedSense != null)
          {
            Tag reciprocalTag = LinkTag.CreateReciprocalTag(linkTag, this);
            if (proxySense != null)
            {
              Tag reciprocalExTag = linkedSense.GetTagFromExactTag(reciprocalTag);
              if (reciprocalExTag != null)
              {
                reciprocalTag.LinkID = proxySense.ID;
                // This is part of the ugliness with the link identification problem.
                // The virtual link tags created on the fly by a sense must compare
                // as equal to the actual link tags so that they can be found by tag
                // searches, considering that in general we really can't know the IDs
                // of both linked senses when deciding which is virginal.
                if (linkedSense.GetTagFromExactTag(reciprocalTag) != null)
                  linkedSense.RemoveExactTag(reciprocalTag);
                else
                  reciprocalExTag.LinkID = proxySense.ID;
              }
            }
            else
            {
              linkedSense.RemoveExactTag(reciprocalTag);
            }
          }
        }
      }
    }

    /// <summary>
    /// foreach walks the original array instance, so it is unaffected if Symbols is reassigned
    /// during the calls; the array is nulled only after every symbol has been handled.
    /// </summary>
    public void RemoveAllSymbols()
    {
      if (SymbolCount == 0)
        return;

      foreach (Symbol symbol in Symbols)
      {
        symbol.RemoveSense(this, false);
      }
      Symbols = null;
    }

    public void RemoveAllLexemes()
    {
      if (LexemeCount == 0)
        return;

      foreach (Lexeme lexeme in Lexemes)
      {
        // Each lexeme is removed through LocalLemmaBoss rather than just unlinked from this sense.
        LocalLemmaBoss.RemoveLexeme(lexeme, false);
      }
      Lexemes = null;
    }

    /// <summary>
    /// The copy keeps the ID, and it gets ID-only symbol and lexeme objects only when the matching
    /// read switches are on.
    /// </summary>
    public Sense MakeCopy()
    {
      Sense sense = new Sense(ID);
      sense.CopyFromSense(this, SenseBoss.UseReadSymbols, SenseBoss.UseReadLexemes);
      return sense;
    }

    /// <summary>
    /// Links are rebuilt as new IsPlaceholder objects holding the source IDs, so the copy shares no
    /// Symbol or Lexeme objects with sourceSense; an empty source array or a false flag gives null.
    /// </summary>
    public void CopyFromSense(Sense sourceSense, bool copySymbols, bool copyLexemes)
    {
      this.CopyFromToken(sourceSense);

      this.Description = sourceSense.Description;

      if (sourceSense.SymbolCount == 0 || !copySymbols)
        this.Symbols = null;
      else
      {
        this.Symbols = new Symbol[sourceSense.Symbols.Length];
        for (int i = 0; i < sourceSense.Symbols.Length; i++)
        {
          this.Symbols[i] = new Symbol(sourceSense.Symbols[i].ID);
          this.Symbols[i].IsPlaceholder = true;
        }
      }

      if (sourceSense.LexemeCount == 0 || !copyLexemes)
        this.Lexemes = null;
      else
      {
        this.Lexemes = new Lexeme[sourceSense.Lexemes.Length];
        for (int i = 0; i < sourceSense.Lexemes.Length; i++)
        {
          this.Lexemes[i] = new Lexeme(sourceSense.Lexemes[i].ID);
          this.Lexemes[i].IsPlaceholder = true;
        }
      }
    }

    /// <summary>
    /// None gives an empty string. Succinct gives the labels, the ID and any description on
    /// separate lines, such as "cat | feline\r\n42". Any other mode appends the tag summary.
    /// </summary>
    public string GetTooltipText(ToolTipEnum mode)
    {
      if (mode == ToolTipEnum.None)
        return "";

      string tip = string.Format("{0}\r\n{1}", GetLabels(" | "), ID.ToString());

      if (this.HasDescription)
        tip = string.Format("{0}\r\n{1}",tip, Description);

      if (mode == ToolTipEnum.Succinct)
        return tip;

      // add the categories (not yet linked to explicit database references
      // in order to preserve processing speed).
      tip = string.Format("{0}\r\n{1}", tip, TagBoss.GetTagSummary(this, false, true));

      return tip;
    }

    // Take a new set of labels (and optional POS tag) and update the sense and lexeme collections accordingly.
    public void UpdateLabelsAndPOS(List<string> newLabelList, TagCore newPOSTagCore)
    {
      // Adds the POS tag only if the sense lacks that tag core. Nothing beyond these tag and label
      // updates happens when the lemma store is empty or when neither the POS tag nor the labels
      // changed.
      bool posTagHasChanged = false;
      if (newPOSTagCore != null && !this.HasTagCore(newPOSTagCore))
      {
        posTagHasChanged = true;
        this.AddTag(newPOSTagCore);
      }

      // Labels are compared as one ordinal string, so any reordering or case change counts as a
      // change; ["cat","feline"] becomes "cat@@@feline", and an empty list becomes "".
      string newLabels = newLabelList.Count == 0 ? "" : string.Join("@@@", newLabelList.ToArray());
      string oldLabels = GetLabels("@@@");
      bool labelsHaveChanged = false;
      if (string.CompareOrdinal(oldLabels, newLabels) != 0)
      {
        labelsHaveChanged = true;
        SetLabels(newLabels);
      }

      if (LocalLemmaBoss.LexemeCount == 0)
        return;

      if (!posTagHasChanged && !labelsHaveChanged)
        return;

      // The array is rebuilt at the size of the new labels. Without a POS change, each old lexeme
      // whose lemma is in newLabelList keeps that slot and the others are removed. Old "cat" and
      // "kitty" with new ["feline","cat"] keep cat at 1, remove kitty and later create feline at
      // 0. A POS change removes every old lexeme, so all are recreated.
      Lexeme[] oldLexemes = this.Lexemes;

      if (newLabelList.Count > 0)
        this.Lexemes = new Lexeme[newLabelList.Count];
      else
        this.Lexemes = null;

      if (oldLexemes != null && oldLexemes.Length > 0)
      {
        foreach (Lexeme oldLexeme in oldLexemes)
        {
          if (posTagHasChanged)
            LocalLemmaBoss.RemoveLexeme(oldLexeme, false);
          else
          {
            int index = newLabelList.IndexOf(oldLexeme.Lemma);
            // If two old lexemes share a lemma, the second finds its slot taken and is removed.
            if (index >= 0 && this.Lexemes[index] == null)
            {
              this.Lexemes[index] = oldLexeme;
            }
            else if (!posTagHasChanged)
              LocalLemmaBoss.RemoveLexeme(oldLexeme, false);
          }
        }
      }

      // create new lexemes for the new labels
      if (newLabelList.Count > 0)
      {
        PartOfSpeech pos = PartOfSpeech.Unknown;

        // must get this from the tag, by mapping it from the en name, then to the localized name
        Tag posTag = GetTagFromTagClass("POS");
        if (posTag != null)
          pos = CultureBoss.MapPOSTagNameToEnumeration(posTag.TagCore.FullName);

        for (int i = 0; i < newLabelList.Count; i++)
        {
          if (this.Lexemes[i] == null)
          {
            // Each new lexeme is linked back to this sense and marked along with its parent
            // parteme.
            Lexeme newLexeme = LocalLemmaBoss.AddLexeme(newLabelList[i], pos);
            this.Lexemes[i] = newLexeme;
            newLexeme.AddSense(this, false);
            newLexeme.SetFlag(TokenFlagsEnum.Marked, true);
            newLexeme.ParentParteme.SetFlag(TokenFlagsEnum.Marked, true);
          }
        }
      }
    }

    /// <summary>
    /// Returns the first linked sense found in the order SymbolOf, PluralOf, TenseOf, or null. The
    /// cast throws if a linked token is not a Sense.
    /// </summary>
    public Sense GetSuperSense()
    {
      Sense linkedSense = null;

      linkedSense = (Sense)GetLinkedToken(TagRelationEnum.SymbolOf);
      if (linkedSense != null)
        return linkedSense;

      linkedSense = (Sense)GetLinkedToken(TagRelationEnum.PluralOf);
      if (linkedSense != null)
        return linkedSense;

      linkedSense = (Sense)GetLinkedToken(TagRelationEnum.TenseOf);
      if (linkedSense != null)
        return linkedSense;

      return null;
    }

    // This is a non-synchronizing mutator to support the feature
    // which generates labels from symbols.
    public void SupplementLabelList(List<string> labelList, string isoLanguageName)
    {
      // Appends only labels not already present, using case-sensitive Contains, and keeps
      // labelList's existing order.
      List<string> arcLabelList = GetLexemeLabelList(isoLanguageName);
      foreach (string s in arcLabelList)
      {
        if (!labelList.Contains(s))
          labelList.Add(s);
      }
    }

    /// <summary>
    /// Follows the same order, and uses the same casts, as GetSuperSense.
    /// </summary>
    public Sense GetDerivativeLinkedSense()
    {
      Sense linkedSense = null;

      linkedSense = (Sense)GetLinkedToken(TagRelationEnum.SymbolOf);
      if (linkedSense != null)
        return linkedSense;

      linkedSense = (Sense)GetLinkedToken(TagRelationEnum.PluralOf);
      if (linkedSense != null)
        return linkedSense;

      linkedSense = (Sense)GetLinkedToken(TagRelationEnum.TenseOf);
      if (linkedSense != null)
        return linkedSense;

      return null;
    }

    /// <summary>
    /// Uses this sense's own lemmas when it has lexemes. Otherwise it borrows from a linked sense:
    /// SymbolOf returns that sense's list recursively, PluralOf inflects each lemma from NN to NNS,
    /// and TenseOf inflects from VB to VBG, dropping empty results. With no such link, the list is
    /// empty.
    /// </summary>
    public List<string> GetLexemeLabelList(string isoLanguageName)
    {
      List<string> labelList = new List<string>();

      if (LexemeCount > 0)
      {
        foreach (Lexeme lexeme in this.Lexemes)
        {
          labelList.Add(lexeme.Lemma);
        }
        return labelList;
      }

      Sense linkedSense = null;

      // `as` yields null for a non-Sense token, so the code falls through to the next relation
      // instead of throwing.
      linkedSense = GetLinkedToken(TagRelationEnum.SymbolOf) as Sense;
      if (linkedSense != null)
        return linkedSense.GetLexemeLabelList(isoLanguageName);

      linkedSense = GetLinkedToken(TagRelationEnum.PluralOf) as Sense;
      if (linkedSense != null)
      {
        if (linkedSense.LexemeCount > 0)
        {
          foreach (Lexeme lexeme in linkedSense.Lexemes)
          {
            string newLemma = LocalLemmaBoss.InflectRoot(lexeme.Lemma, "NN", "NNS");
            if (!string.IsNullOrEmpty(newLemma))
              labelList.Add(newLemma);
          }
        }
        return labelList;
      }

      linkedSense = GetLinkedToken(TagRelationEnum.TenseOf) as Sense;
      if (linkedSense != null)
      {
        if (linkedSense.LexemeCount > 0)
        {
          foreach (Lexeme lexeme in linkedSense.Lexemes)
          {
            string newLemma = LocalLemmaBoss.InflectRoot(lexeme.Lemma, "VB", "VBG");
            if (!string.IsNullOrEmpty(newLemma))
              labelList.Add(newLemma);
          }
        }
        return labelList;
      }

      return labelList;
    }
    #endregion
  }
}
