/*
 * Keeps abbreviation-to-expansion pairs in a ternary search tree dictionary that is loaded from a
 * tab-separated text file and saved back to it, and renders resized thumbnail bitmaps for search
 * results as a task. Enumerating Abbreviations yields only the keys, so Flush looks up each
 * expansion by key. BrowserThumbTask takes its inputs in the constructor, and DoTask fills Bitmap
 * by sending the result to a page, symbol or project loader. Every loader resizes through DoResize
 * to the requested width and height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Charity;
using PelteMex.Core;
using ProjectSys;

namespace PelteMex.LWData {
  #region - Abbreviations -
  //
  // Manage tst collection of abbreviation-expansions
  //

  #region - Abbreviations -
  public class Abbreviations : IEnumerable
    {
    /// <summary>
    /// Keys are unique: Add refuses an abbreviation that is already stored.
    /// </summary>
    private TstDictionary dict;       // keys are abbreviation strings
    private string filename;

    //
    // Construction
    //

    public Abbreviations()
      {
      dict = new TstDictionary(false);
      }

    //
    // Enumerator
    //

    public IEnumerator GetEnumerator()
      {
      return new AbbreviationEnum(dict);
      }

    //
    // Open/Close
    //

    public void Open(string fname)
      {
      // The name is kept even when the file does not exist, so a later Flush or Close creates the
      // file there.
      filename = fname;

      if (!File.Exists(fname))
        return;

      StreamReader st = null;

      try
        {
        // The second argument lets the reader detect the encoding from a byte order mark, so it
        // can read back the Unicode text that Flush writes.
        st = new StreamReader(fname, true);

        string line;
        while ((line=st.ReadLine()) != null)
          {
          string[] toks = line.Split('\t');
          // A line that is not exactly "abbr<TAB>expansion" is skipped, and reading goes on
          // with the next line.
          if (toks == null || toks.Length != 2)
            continue;

          string abbr = toks[0].Trim();
          string expn = toks[1].Trim();

          // If an abbreviation appears twice, Add throws ArgumentException. The IOException
          // handler does not catch it, so it leaves Open with the entries read so far still
          // stored.
          Add(abbr, expn);
          }
        }

      catch(IOException)
        {
        // A read failure empties the whole dictionary, including lines already added, so no
        // partial load is kept.
        dict.Clear();
        }

      finally
        {
        if (st != null)
          st.Close();
        }
      }

    public void Close()
      {
      Flush();
      dict = null;
      }

    public bool Flush()
      {
      StreamWriter sw = null;

      try
        {
        // Opening with append false rewrites the whole file, so abbreviations removed since Open
        // are gone from disk.
        sw = new StreamWriter(filename, false, Encoding.Unicode);

        if (sw == null)
          return false;

        // The enumeration yields keys through AbbreviationEnum, and the expansion is then fetched
        // with a separate lookup.
        foreach (string abbr in this)
          {
          string expn = GetExpansion(abbr);
          if (expn != null)
            sw.WriteLine(abbr + '\t' + expn);
          }

        return true;
        }

      catch (IOException)
        {
        return false;
        }

      finally
        {
        if (sw != null)
          sw.Close();
        }
      }

    //
    // Manage
    //

    #region - Add, Remove, Modify, Exists, GetExpansion -
    public void Add(string abbr, string expn)
      {
      if (dict.ContainsKey(abbr))
        throw (new ArgumentException("Abbreviation already exists"));

      dict.Add(abbr, expn);
      }

    public void Remove(string abbr)
      {
      if (!dict.ContainsKey(abbr))
        throw (new ArgumentException("Unknown abbreviation"));

      dict.Remove(abbr);
      }

    public void Modify(string abbr, string expn)
      {
      if (!dict.ContainsKey(abbr))
        throw (new ArgumentException("Unknown abbreviation"));

      // The replacement is done as a remove followed by an add, because Add rejects a key that is
      // already present.
      dict.Remove(abbr);
      dict.Add(abbr, expn);
      }

    public bool Exists(string abbr)
      {
      return dict.ContainsKey(abbr);
      }

    public string GetExpansion(string abbr)
      {
      TstDictionaryEntry ent = dict.Find(abbr);
      // Find can land on a node that only lies on the path of a longer key; IsKey false marks it,
      // and that is treated as a miss.
      if (ent == null || !ent.IsKey)
        return null;

      return (string) ent.Value;
      }
    #endregion

    }
    #endregion

  #region - AbbreviationEnum -
  public class AbbreviationEnum : IEnumerator
    {
    TstDictionaryEnumerator i;

    public AbbreviationEnum(TstDictionary dict)
      {
      i = dict.GetEnumerator();
      }

    public bool MoveNext()
      {
      return i.MoveNext();
      }

    public void Reset()
      {
      i.Reset();
      }

    public object Current
      {
      get
        {
        // Only the key is exposed, so foreach over Abbreviations gives abbreviation strings.
        return i.Current.Key;
        }
      }
    }
    #endregion

  #endregion - Abbreviations -

  #region "BrowserThumbTask"
  //
  // Microtask for building browser thumbnails
  //

  public class BrowserThumbTask : Task
    {
    Bitmap _bitmap;
    int    _listItemIdx;
    int    _imgW;
    int    _imgH;
    int    _id;
    SearchResult _result;

    public Bitmap Bitmap
      {
      get { return _bitmap; } 
      }

    public int ListItemIndex
      {
      get { return _listItemIdx; }
      }

    public int ID
      {
      get { return _id; }
      }

    public BrowserThumbTask(SearchResult result, int listItemIdx, int imgW, int imgH, int id) : base()
      {
      _listItemIdx = listItemIdx;
      _imgW = imgW;
      _imgH = imgH;
      _result = result;
      _id = id;
      }

    public override void DoTask()
      {
      // A forced symbol takes precedence over the result's own type.
      if (_result.ForceSymbol != null)
        {
        _bitmap = GetBitmapFromSymbol(_result.ForceSymbol);
        return;
        }

      // Result types not listed here leave _bitmap null.
      switch (_result.ResultType)
        {
        case SearchResultType.Page:
          _bitmap = GetBitmapFromPage(_result.ResultObject as MpsPage);
          break;

        case SearchResultType.Symbol:
          _bitmap = GetBitmapFromSymbol((Symbol) _result.ResultObject);
          break;
        
        case SearchResultType.Project:
          _bitmap = GetBitmapFromProject(_result.ResultObject as ProjectCacheRecord);
          break;
        }
      }

    private Bitmap GetBitmapFromProject(ProjectCacheRecord record)
      {
      if (record == null)
        return null;

      MpsManager mpsman = new MpsManager();
      if (!mpsman.Open(record.Name, FileAccess.Read))
        return null;

      Image img = mpsman.RootProject.LoadThumbnail();
      mpsman.Close();
      
      if (img == null)
        return null;

      Bitmap bm = DoResize(img);

      // Reads the perf-events flag from the record's property list, with false as the fallback.
      bool bHasPerfEvents = TextConverter.Bool(record.PropertyList[ContentPropertyList.Type.HasPerfEvents], false);

      // Unmarked thumbnails return here; badges are drawn only for sample projects or ones with
      // perf events.
      if (!record.IsSample && !bHasPerfEvents)
        return bm;
      if (bm == null)
        return null;

      // Watermarks to show sample provided the MPS
      // or to show it has associated performance events.

      Graphics g = Graphics.FromImage(bm);
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

      if (record.IsSample)
        {
        // The sample badge is a 16x16 circle at the top-left corner.
        DrawWaterMark(g, 'S', new Rectangle(0, 0, 16, 16), Brushes.ForestGreen);
        }

      if (bHasPerfEvents)
        {
        // The perf badge is placed at the top-right corner; for a 100-pixel-wide bitmap it starts
        // at x = 84.
        DrawWaterMark(g, 'P', new Rectangle(bm.Size.Width - 16, 0, 16, 16), Brushes.Red);
        }

      g.Dispose();

      return bm;
      }

    private Bitmap GetBitmapFromPage(MpsPage pageRec)
      {
      if (pageRec == null)
        return null;

      Image img = pageRec.LoadThumbnail();
      if (img == null)
        return null;

      return DoResize(img);
      }

    private Bitmap GetBitmapFromSymbol(Symbol symbol)
      {
      if (symbol == null || !symbol.IsActive)
        return null;

      string identifier = LWDataManager.LanguageManager.GetAdjustedIdentifier(symbol);
      Image img = LWDataManager.LanguageManager.GetImage(identifier);

      if (img == null)
        return null;

      return DoResize(img);
      }

    private void DrawWaterMark(Graphics g, char c, Rectangle rect, System.Drawing.Brush brush)
      {
      StringFormat frm = new StringFormat();
      frm.LineAlignment = StringAlignment.Center;
      frm.Alignment = StringAlignment.Center;
      Font font = new Font("Verdana", 12, FontStyle.Bold);
      // The circle is filled first, then the letter is centred in white, then a white outline is
      // drawn over it.
      g.FillEllipse(brush, rect);
      g.DrawString(c.ToString(), SystemFonts.DefaultFont, Brushes.White, rect, frm);
      g.DrawEllipse(Pens.White, rect);
      font.Dispose();
      }

    private Bitmap DoResize(Image srcImg)
      {
      // The image is scaled to fit _imgW by _imgH with its aspect ratio kept and centred in that
      // area.
      return Common.ResizeImage(srcImg, _imgW, _imgH, ImgSizeFlags.PreserveAspect | ImgSizeFlags.CenterImage);
      }
    }
  #endregion
}
