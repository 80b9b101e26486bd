using PelteMex.LWData;
using PelteMex.Core;
using System.Drawing;
using System.Text;



namespace PelteMex.Atom
{
    /// <summary>
    /// Represents an image / icon / picture within a run of text
    /// </summary>
    public class ImageChunk : ContentChunk
    {
        private SymbolReference _symbolRef;           //contains the reference to our image
        private bool            _imageValid;          //indicates whether to recache our image
        private int             _imageMacroScaleX;    //scale factor for our cached image
        private int             _imageMacroScaleY;
        private int             _drawWd;              //our calculated drawing size
        private int             _drawHgt;
        private bool            _suppressDraw;        //if set, we don't draw our content...we draw when requested

        public SymbolReference SymbolRef
        {
            get { return _symbolRef; }
            set
            {
                _symbolRef   = value;
                _imageValid  = false;
            }
        }

        /// <summary>Constructor</summary>
        public ImageChunk(TextLine line, TextFormatting format, SpeechStyle style,
                          SymbolReference symbolRef, int wd, int hgt) : base(line, format, style)
        {
            _symbolRef = symbolRef;
            _drawWd    = wd;
            _drawHgt   = hgt;

            // Zero or negative sizes are normalised to -1 so every unset size has the same value,
            // and that -1 is what GetWidth, GetHeight and the markup report.
            if (_drawWd <= 0)
                _drawWd = -1;

            if (_drawHgt <= 0)
                _drawHgt = -1;
        }

        /// <summary>Constructor, simplified for when we don't have our symbol reference</summary>
        public ImageChunk(TextLine line, TextFormatting format, SpeechStyle style, string imageId, int wd, int hgt)
                      : this(line,format, style,
                          new SymbolReference(imageId, 0, 
                                              TextMarkupTag.GetMediaMngr(line)),  wd, hgt)
        {
        }

        /// <summary>
        /// Makes a deep copy of this thing
        /// </summary>
        override public ContentChunk DeepCopyOf()
        {
            // The symbol reference is cloned so the copy can recache its bitmap without touching
            // this chunk's; line, format and style are passed as they are.
            return new ImageChunk(_parentTextLine, _format, _speechStyle, _symbolRef.Clone(), _drawWd, _drawHgt);
        }

        /// <summary>
        /// Returns our pixel width
        /// </summary>            
        override public float GetWidth()
        {
            return _drawWd;
        }
    
        /// <summary>
        /// Returns our pixel height and the amount our image hangs below our baseline
        /// </summary>            
        override public float GetHeight(out float descent)
        {
            // Images sit on the baseline, so they never add descent to the line.
            descent = 0;
            return _drawHgt;
        }

        /// <summary>
        /// Returns our markup wrapper
        /// </summary> 
        public static string EncodeMarkup(SymbolReference symbolRef, int wd, int hgt)
        {
            string sRet = "{:imageRef='";;

            if (symbolRef != null)
            {
                sRet += TextContent.EmbeddableLabel(symbolRef.MarkupIdentifier);

                // A sense of 0 is left out of the markup, so it is the value assumed when the
                // attribute is absent.
                if (symbolRef.SenseId != 0)
                   sRet += "' sense='" + symbolRef.SenseId;
            }

            // Width and height are always written, including -1 for an unset size, so a round trip
            // keeps the size.
            sRet += "' width=" + wd.ToString() + " height=" + hgt.ToString() + "}";

            return sRet;
        }

        /// <summary>
        /// Returns our markup text
        /// </summary>            
        override public string GetMarkedUpText(TextFormatting format, bool includeFormatting, int pos1, int pos2)
        {
            return EncodeMarkup(_symbolRef, _drawWd, _drawHgt);
        }

        /// <summary>
        /// Returns our text content
        /// </summary>            
        override public string GetText(int pos1, int pos2)
        {
            // Images contribute no plain text, so text extraction skips them.
            return "";
        }

        /// <summary>
        /// Returns true if chunk can be resized
        /// </summary>            
        override public bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// Draws our image using the passed width/height
        /// </summary>            
        override public void DrawTo(AtomDC dc, RectangleF r)
        {
            SetCachedImage(dc);
            // Unlike Draw, this path ignores _imageValid and draws CurBitmap at the caller's
            // rectangle rather than at _drawWd x _drawHgt.
            DrawChunkImage(dc, _symbolRef.CurBitmap, r.X, r.Y, r.Width, r.Height);
        }

        /// <summary>
        /// Due to optimizations with our rtfEdit caching, we sometimes do not want to draw our image.
        /// We will defer drawing to the point whereby the popup is shown
        /// </summary>            
        override public void SuppressDraw(bool doSuppress) {

            _suppressDraw = doSuppress;
        }

        /// <summary>
        /// Scales our content to the passed width and height value
        /// </summary>            
        override public void Resize(float wd, float hgt)
        {
            // Rounds to the nearest pixel, e.g. 12.5 becomes 13; the cached bitmap is rebuilt at
            // the new size on the next draw.
            _drawWd = (int) (wd +.5f);
            _drawHgt = (int) (hgt +.5f);
            _imageValid = false;
        }

        /// <summary>
        /// Draws the chunk in the given size at the given position with the given dc
        /// </summary>
        override public void Draw(AtomDC dc, float x, float y, float wd, System.Collections.Generic.List<TextHighlightRange> highlights)
        {
            // Suppressed chunks draw nothing at all, not even highlights; the owner is expected to
            // draw them later when requested.
            if (_suppressDraw)
                return;

            DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);

            SetCachedImage(dc);

            if (_imageValid)
                DrawChunkImage(dc, _symbolRef.CurBitmap, x, y, _drawWd, _drawHgt);

            DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y);
        }

        /// <summary>
        /// Utility function to ensure we have a cached image at the appropriate size and magnification
        /// </summary>
        private void SetCachedImage(AtomDC dc)
        {
            int    scaleX, scaleY;

            // With no valid symbol nothing is cached and _imageValid stays as it was, so Draw
            // skips the image but still draws highlights.
            if (!SymbolReference.IsValid(_symbolRef))
                return;

            if (dc == null)
                dc = OwnerDC;

            OwningTextContent.Owner.GetOptimalImageScale(out scaleX, out scaleY, true);

            // Cache key is validity plus the display scale: a change of magnification rebuilds the
            // bitmap even when the symbol is unchanged, and setting SymbolRef clears validity to
            // force the same.
            if (!_imageValid || scaleX != _imageMacroScaleX || scaleY != _imageMacroScaleY)
            {
                // Bitmap is built at draw size times scale, e.g. 40x30 at scale 2x2 gives an 80x60
                // bitmap; with a -1 size the requested size is negative.
                _symbolRef.InitBitmap(_drawWd * scaleX, _drawHgt * scaleY, ImgSizeFlags.FillEntire, null);

                _imageValid        = true;
                _imageMacroScaleX  = scaleX;
                _imageMacroScaleY  = scaleY;
            }        
        }    
    }

    ///<summary> A one - stop - shopping way of injecting a data file (key label) label into an Atom
    /// For now we WILL show in an atom on atom for phonetti
    /// but we don't persist the key label in any case
    /// </summary>
    internal class KeyChunk : ContentChunk
    {
        private string _text;
        private bool _showKey;
        private System.Drawing.SolidBrush _drawBrush;

        private bool _disposed;
        #region Static Property 
        static public string EncodeMarkup()
        {
            string sRet = "";
            sRet += "{:keyboardKey" + "}"; 
            return sRet;           
        }
        #endregion

        /// <summary>Constructor</summary>  
        public KeyChunk(TextLine tLine, TextFormatting format, SpeechStyle style, bool showKey) : base(tLine, format, style)
        {
            _showKey = showKey;
            // Evaluated in the constructor so _text is never null before the first measure or
            // draw.
            Evaluate();
        }
        /// <summary>
        /// Indicates whether we are evaluatable
        /// </summary>
        override public bool CanEvaluate() { return true; }

        /// <summary>
        /// Prepares this chunk for drawing, sizing, hittesting, etc
        /// </summary>
        override public void Evaluate()
        {
            // In show-key mode a fixed placeholder is shown instead of looking up the real key
            // label.
            if (_showKey)
            {
                _text = "[key]";
                return;
            }

            // Every link of the owner chain may be missing while the chunk is being built, so any
            // gap gives an empty label rather than an exception.
            if (OwningTextContent != null && OwningTextContent.Owner != null && OwningTextContent.Owner.MainWindow != null && OwningTextContent.Owner.MainWindow.KeyboardManager != null)
            {
                Atom owner = OwningTextContent.Owner;
                _text = owner.MainWindow.KeyboardManager.GetKeyLabelFromAtom(owner);
            }
            else
                _text = "";
            // A null label from the keyboard manager is turned into an empty string so measuring
            // and drawing never see null.
            if (_text == null || _text.Length ==0)
                _text = "";
        }

        /// <summary>
        /// Makes a deep copy of this thing
        /// </summary>
        override public ContentChunk DeepCopyOf()
        {        
            // Format and speech style are copied so edits to the copy do not change this chunk.
            return new KeyChunk(_parentTextLine, new TextFormatting(_format), SpeechStyle.Copy(_speechStyle), _showKey);
        }

        /// <summary>
        /// Returns our pixel width
        /// </summary>            
        override public float GetWidth()
        {
            AtomDC dc = OwnerDC;
            // Without a device context there is nothing to measure against, so the chunk takes no
            // space.
            if (dc == null)
                return 0;

            return MeasureDisplayStringWidth(dc, _text, MakeFont());
        }

        /// <summary>
        /// Returns our pixel height and the amount our image hangs below our baseline
        /// </summary>            
        override public float GetHeight(out float descent)
        {
            AtomDC dc = OwnerDC;
            if (dc == null)
            {
                descent = 0;
                return 0;
            }

            return MeasureDisplayStringHeight(dc, _text, MakeFont(), out descent);
        }

        /// <summary>
        /// Returns false.  We shouldn't be hitable as a chunk (you can hit the parent)
        /// </summary>            
        override public bool IsSelectable()
        {
            return false;
        }

        /// <summary>
        /// Returns our markup text
        /// </summary>            
        override public string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2)
        {
            // Only the tag is written, never the label text, so the label is looked up again when
            // the markup is read back.
            string myMarkup = EncodeMarkup();

            if (!includeFormatting)
                return myMarkup;

            // Formatting markup is emitted relative to prevFormat, so it comes before the tag.
            return _format.GetMarkup(prevFormat) + myMarkup;
        }


        /// <summary>
        /// Returns our text content
        /// </summary>            
        override public string GetText(int pos1, int pos2)
        {
            return _text;
        }

        /// <summary>
        /// Draws the chunk in the given size at the given position with the given dc.
        /// Note that due to the normal horz justifications, these draws are given the correct x,
        /// but should draw from the left.
        /// </summary>
        override public void Draw(AtomDC dc, float x, float y, float wd, System.Collections.Generic.List<TextHighlightRange> highlights)
        {
            // The brush is reused and only recoloured when the background colour changes, rather
            // than created on each draw.
            if (_drawBrush == null || _drawBrush.Color != _format.BackgroundColor)
            {
                if (_drawBrush == null)
                    _drawBrush = new SolidBrush(_format.BackgroundColor);
                else
                    _drawBrush.Color = _format.BackgroundColor;
            }
            DrawBackground(dc, x, y, ref _drawBrush);

            DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);

            Font f = MakeFont();
            DrawString(dc, _text, f, GetAdjustedColor(_format.TheColor), x, y);

            // Text and font are passed so highlights can be placed over the drawn label; 0 to -1
            // covers the whole string.
            DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y, _text, 0, -1, f);
        }

        /// <summary>
        /// Disposes our fonts and brushes
        /// </summary>            
        override protected void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Guarded so repeated Dispose calls release the brush only once.
            if (!_disposed)
            {
                if (disposing && _drawBrush != null)
                {
                    _drawBrush.Dispose();
                    _drawBrush = null;
                }
                _disposed = true;
            }
        }
    }

    /// <summary>
    /// Utility class for storing paragraph formatting information
    /// </summary>
    public class ParaFormatting
    {
        /// <summary>
        /// Leadings are stored in the text's adjustment units, not pixels, and are written to
        /// markup as they are.
        /// </summary>
        private float            _lineLeading;    //units of Adjustment
        private float            _paraLeading;    //units of Adjustment
        private HorizontalJust   _hJust;
        private float            _indent;         //paraPix 
        private char             _bulletChar;     //0 = no bullet

        /// <summary>Gets/Sets our line leading</summary>
        public float LineLeading    { get { return _lineLeading; } set { _lineLeading = value; } }

        /// <summary>Gets/Sets our paragraph leading</summary>
        public float ParaLeading    { get { return _paraLeading; } set { _paraLeading = value; } }

        /// <summary>Gets/Sets our justification</summary>
        public HorizontalJust      HorzJust       { get { return _hJust; } set { _hJust = value; } }

        /// <summary>Gets/Sets our indent</summary>
        public float Indentation    { get { return _indent; } set { _indent = value; } }

        /// <summary>Gets/Sets our bullet char.  0=no bullet</summary>
        public char BulletChar      { get { return _bulletChar; } set { _bulletChar = value; } }

        /// <summary>Returns true iff we have a bullet char</summary>
        public bool HasBullet       { get { return _bulletChar != TextContent.NoBulletChar; } }  

        /// <summary>
        /// Constructor
        /// </summary>
        public ParaFormatting(float lineLead, float paraLead, HorizontalJust hJust, float indent)
        {
            _lineLeading = lineLead;
            _paraLeading = paraLead;
            _hJust       = hJust;
            _indent      = indent;
            // New paragraphs start with no bullet.
            _bulletChar  = TextContent.NoBulletChar;
        }

        /// <summary>Copy constructor</summary>
        public ParaFormatting(ParaFormatting otherOne)
        {
            _lineLeading = otherOne._lineLeading;
            _paraLeading = otherOne._paraLeading;
            _hJust       = otherOne._hJust;
            _indent      = otherOne._indent;
            _bulletChar  = otherOne._bulletChar;
        }

        /// <summary>
        /// Returns our paragraph markup
        /// </summary>
        public string GetParagraphMarker()
        {
            return "{:p"  + "}";
        }

        public string GetMarkup()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("{:p");    

            // Any justification other than left, center or right writes no just attribute.
            switch (_hJust)
            {
                case HorizontalJust.Left:
                    sb.Append(" just=left"); break;
                case HorizontalJust.Center:
                    sb.Append(" just=center"); break;
                case HorizontalJust.Right:
                    sb.Append(" just=right"); break;
            }

            // Floats are appended with the current culture's formatting, so the decimal separator
            // depends on the machine's locale.
            sb.Append(" indent=");    sb.Append(_indent);
            sb.Append(" linelead=");  sb.Append(_lineLeading);
            sb.Append(" paralead=");  sb.Append(_paraLeading);

            // The bullet is written as its numeric character code, and only when a bullet is set.
            if (HasBullet) { sb.Append(" bullet="); sb.Append((int)_bulletChar); }

            sb.Append("}");

            return sb.ToString();
        }


    }
}
