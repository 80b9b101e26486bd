using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;

namespace PelteMex.Atom
{
	/// <summary>
	/// A kind of TextChunk that includes a symbol above or below the text.  Some characteristics:
	/// - The sym chunk may be part of a larger group of sym chunks, in which case the text may
	/// be centered above or below its symbol, and all the symbols will be the same width.  In
	/// that case the sym chunks are part of an ISymbolateAll object.
	/// - The sym chunk may instead be on its own or as part of another object operating
	/// independently (such as a SymbolButtonObj).  In that case the symbol will be the same size
	/// as the text in the chunk, essentially overlaid.
	/// This determination is based on the AtomSymbolatableSettings object that's either attached
	/// to the chunk or one in our background that's attached to a text content that's 
	/// attached to the owning ITextFormattable object to this chunk: only ISymbolateAll 
	/// implementations have these settings.
	/// </summary>
	public class SymButtonChunk : TextChunk
	{
		#region MEMBERS
		/// <summary>
		/// Symbol for this button; null or invalid means the chunk lays out and draws as text only.
		/// </summary>
		protected LWData.SymbolReference _symbolRef;

		/// <summary>
		/// Keep track of the validity of the cached image, and whether or not the drawing
		/// is scaled up
		/// </summary>
		bool _imageValid = false;
		/// <summary>
		/// The scaleY the cached image was loaded at; SetCachedImage reloads only when this
		/// differs.
		/// </summary>
		int _imageMacroScale = 0;

		/// <summary>
		/// Image width in unscaled pixels (loaded width divided by scaleX), so it compares directly
		/// with text widths.
		/// </summary>
		private float _cachedImageWidth = 0;

		protected StringBuilder _markedUpTextBuilder;
		#endregion

		#region INITIALIZATION
		/// <summary>
		/// Height used only when the owner is not IAtomSymbolatable; -1 means use the 40 px
		/// fallback.
		/// </summary>
		float _symbolateHeightDefault = -1;
		public SymButtonChunk (TextLine line, TextFormatting format, SpeechStyle style, string label,
			LWData.SymbolReference symbolRef, int symHgt)
			: base (line, format, style, label)
		{
			_symbolateHeightDefault = symHgt;
			_symbolRef = symbolRef;
			_markedUpTextBuilder = new StringBuilder ();
			// With no symbol given, look one up from the label now; the lookup only happens when
			// the owner is IAtomSymbolatable, otherwise _symbolRef stays null.
			if (_symbolRef == null) Resymbolate (true);
		}

		/// <summary>
		/// Initializes a new ::: when the symbol and speech text are directly defined:
		/// </summary>
		public SymButtonChunk( TextLine line, TextFormatting format, SpeechStyle style,
			string label, LWData.SymbolReference symbolRef, string soundFile, string speechText, int symHgt)
			: this (line, format, style, label, symbolRef, symHgt)
		{
			_soundFile = soundFile;
			_speechText = speechText;
		}

		public override ContentChunk DeepCopyOf () {
			// Passing -1 as the height means that, outside a symbolating owner, the copy uses the
			// 40 px fallback rather than this chunk's own default.
			return new SymButtonChunk (_parentTextLine, new TextFormatting (_format), SpeechStyle.Copy (_speechStyle), _text, _symbolRef == null ? null : _symbolRef.Clone (), _soundFile, _speechText, -1);
		}
		private string _soundFile;
		public string SoundFile {
			get { return _soundFile; }
			set { _soundFile = value; }
		}
		private string _speechText;
		public string SpeechText {
			get { return _speechText; }
			set { _speechText = value; }
		}
		#endregion

		#region PROPERTIES
		public bool HighlightSymbol {
			get; set;
		}

		public SymbolReference SymbolRef {
			get { return _symbolRef; }
			// A new symbol forces the next TryCacheImage or SetCachedImage call to reload the
			// bitmap.
			set { _symbolRef = value; _imageValid = false; }
		}
		#endregion

		#region METHODS added here
		/// <summary>
		/// Return the width (in pixels) needed to display our text and symbol.  We base
		/// this on the cached value of either of them.
		/// </summary>
		public float GetLocalWidth () {   // just our own width
			// Measured at 1x scale; with no valid symbol this is just the text width. Example:
			// text 30, image 48 gives 48.
			float wd = base.GetWidth ();
			if (!TryCacheImage (1, 1))
				return wd;
			return Math.Max (wd, _cachedImageWidth);
		}
		#endregion

		#region OVERRIDES of TextChunk

		/// <summary>
		/// Blank only when there is no valid symbol and the text is empty or all whitespace; blank
		/// chunks neither stretch to the group width nor get centered.
		/// </summary>
		private bool BlankSpace()
		{
			if(SymbolReference.IsValid(_symbolRef))
				return false;

			if (string.IsNullOrEmpty (_text))
				return true;

			for(int iC = 0; iC < _text.Length; iC++)
				if(!Char.IsWhiteSpace(_text[iC]))
					return false;
			return true;		
		}

		public override float GetWidth()	// the larger of symbol and text widths
		{
			float wd = GetLocalWidth ();

			if (BlankSpace ())
				return wd;

			// In a same-width group every button takes the widest button's width; otherwise this
			// is -1 and Max keeps the local width.
			float	symWidth = SymbolWidthFromOwner();

			return Math.Max (wd, symWidth);
		}
		public override float GetHeight(out float descent) {
			/* add SymbolateHgt to text height to get total height of sym button */
			float hgt = base.GetHeight (out descent);
			// Total height is text plus symbol. Descent grows by the symbol height only when the
			// symbol is below, so the baseline stays on the text. Example: text 20 with descent 4
			// and symbol 40 below gives height 60 and descent 44.
			float symHgt = SymbolHeightSetting ();
			float wd = hgt + symHgt;

			/* adjust descent */
			if (SymbolBelowText ())
				descent = descent + symHgt;
			return wd;
		}
		public override ContentChunk SplitAt(TextPosition pos)
		{
			// The new piece comes from NewChunkFromSplit already resymbolated; this half's label
			// has shrunk, so it needs a fresh symbol too.
			SymButtonChunk	ret = base.SplitAt (pos) as SymButtonChunk;

			/* make sure that resymboling will be done */
			if (ret != null)
				Resymbolate (true);
			return ret;
		}
		protected override ContentChunk NewChunkFromSplit(TextLine line, TextFormatting format,
			SpeechStyle	style, string text)
		{
			// The new piece starts with no symbol, so it gets one from its own text.
			SymButtonChunk	newChunk =
				new SymButtonChunk (line, format, style, text, null, -1);
			newChunk.Resymbolate (true);
			return newChunk;
		}
        public override bool IsEndSentenceChunk()
        {
            // Only the first character is tested; CharacterAt gives '\0' for an empty label, so an
            // empty button never ends a sentence.
            char first = CharacterAt(0);

            if (first.Equals('.') || first.Equals('?') || first.Equals('!'))
                return true;
            return false;
        }
		public override int LastIndex()
		{
			// Index 0 stays addressable even with an empty label, so the symbol itself can be hit
			// and selected.
			return Math.Max (base.LastIndex (), 0 /*include symbol*/);
		}
		public override int IndexFromX(float x)
		{
			// Hit-testing works in text coordinates, so remove the left overhang and centering
			// shift. This must mirror XFromIndex, which adds the same offset back.
			return base.IndexFromX (x - (SymbolOverhang() + CenteringOffset ()));
		}
		public override float XFromIndex(int idx)
		{
			return base.XFromIndex(idx) + SymbolOverhang() + CenteringOffset ();
		}
		#endregion
		#region OVERRIDES of ContentChunk
		/// <summary>
		/// Must produce the same label/symbol/sense layout as GetMarkedUpText, but without sound or
		/// speech. Example: label cat with sense 3 gives {:button label='cat' symbol='…'
		/// sense='3'}. A null symbol gives symbol=''.
		/// </summary>
		public static string EncodeMarkup(string label, SymbolReference symbolRef)
		{
			string	ret =
				"{:button label='" + TextContent.EmbeddableLabel(label) + "' symbol='";
			if (symbolRef != null) {
				ret += TextContent.EmbeddableLabel(symbolRef.MarkupIdentifier);
				if (symbolRef.SenseId != 0)
					ret += "' sense='" + symbolRef.SenseId;
			}
			ret += "'}";
			return ret;
		}
		public override string GetMarkedUpText(TextFormatting prevFormat,
			bool includeFormatting, int pos1, int pos2)
		{
			// The builder is reused between calls, so reset it before building.
			_markedUpTextBuilder.Length = 0;
			if (includeFormatting)
				_markedUpTextBuilder.Append(_format.GetMarkup(prevFormat));

			_markedUpTextBuilder.Append("{:button label='");
			_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_text));
			_markedUpTextBuilder.Append("' symbol='");
			if(_symbolRef != null)
				_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_symbolRef.MarkupIdentifier));
			_markedUpTextBuilder.Append("'");
			if (_symbolRef != null && _symbolRef.SenseId != 0) {
				_markedUpTextBuilder.Append(" sense='");
				_markedUpTextBuilder.Append(_symbolRef.SenseId);
				_markedUpTextBuilder.Append("'");
			}

			// A sound file takes precedence; only one of sound or speech is ever written.
			if (!string.IsNullOrEmpty(_soundFile)) {
				_markedUpTextBuilder.Append(" sound='");
				_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_soundFile));
				_markedUpTextBuilder.Append("'");
			}
			else if (!string.IsNullOrEmpty(_speechText)) {
				_markedUpTextBuilder.Append(" speech='");
				_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_speechText));
				_markedUpTextBuilder.Append("'");
			}

			_markedUpTextBuilder.Append("}");

			return _markedUpTextBuilder.ToString();
		}
		public override string GetText(int pos1, int pos2)
		{
			return base.GetText (pos1, pos2);
		}
		public override bool CanSplit()
		{
			return true;
		}
		public override bool CanSplitForFormat()
		{
			return false;
		}
		public override string GetSpeakingText(int pos1, int pos2)
		{
			if (!string.IsNullOrEmpty (_soundFile)) {
				// Backslashes are doubled because the path is embedded in sound markup. Example:
				// a\b.wav becomes a\\b.wav.
				string path = _soundFile.Replace ("\\", "\\\\");	// Escape any backslashes
				return "{:sound='" + path + "'}";
			}
			// Speech text is returned as typed, without the ConvertRawText step used for plain
			// text.
			if (!string.IsNullOrEmpty (_speechText))
					return _speechText;

			return GetText (pos1, pos2);
		}
		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights)
		{
			// With the symbol on top, the text is pushed down by the symbol height.
			float symY = SymbolBelowText() ? y : y + SymbolHeightSetting();
			float symX = SymbolBelowText() ? y + _cachedHgt : y;

			// Avoid cutting off TTS letters in the right-to-left case, where we can't see
			// the first letter even with highlighting on (since it was drawing a tiny bit
			// to the left of chunk).  Adding CenteringOffset has this effect.
			float	xOffset = CenteringOffset();
			// The text is shifted right by the symbol overhang and the group centering offset, so
			// it sits centered over a wider symbol or group slot.
			base.Draw(dc, x + SymbolOverhang() + xOffset, symY, wd, highlights);

			// We don't want to scale with global scale, as we do later in scaled DPI workspace,
			// so DPI dependent, so we need to use the custom DPI (10/15/2012)
			int scaleX, scaleY;
			// The image scale comes from the owner with custom DPI; SetCachedImage reloads only
			// when scaleY changes.
			OwningTextContent.Owner.GetOptimalImageScale(out scaleX, out scaleY, true);
			SetCachedImage(scaleX, scaleY);
			// _imageValid is set only after a valid symbol was loaded, so CurBitmap is drawn only
			// in that case.
			if(_imageValid)
				DrawSymbol(dc, _symbolRef.CurBitmap, x + SymbolUnderhang() + xOffset, symX);
			if(HighlightSymbol)
				InvertText(dc, x, symY, GetWidth());
		}

		public override void DrawBackground(AtomDC dc, float x, float y)
		{
			// A fully transparent background is skipped; nothing is filled.
			if (_format.BackgroundColor.A == 0)
				return;

			float	left, right;
			/* test against whole button overlaps since left and right overhang text bounds
			 * so as not to disallow highlights
			 */
			GetFullHighlightExtent (dc, "" /*hTxt*/, null,
				0 /*ctIdx1*/, LastIndex() /*ctIdx2*/, TTSRangeHighlightType.WholeChunk, out left, out right);

			// With the symbol on top, the fill starts a symbol height above y so it covers the
			// whole button.
			if(!SymbolBelowText())
				y -= SymbolHeightSetting();

			float descent;
			float h = GetHeight(out descent);

			dc.Graphics.FillRectangle(new SolidBrush(GetAdjustedColor (_format.BackgroundColor)),
				x + left, y, right - left, h);
		}
		/// <summary>
		/// Center text above symbol, if some amount of extended width has already been calced.
		/// NOTE: HACK for hit detection side effect--always calc before drawing!
		/// </summary>
		private float CenteringOffset()
		{
			float	wd = SymbolWidthFromOwner();
			// A width of 0 or less means the chunk is not in a same-width group, so there is
			// nothing to center against.
			if (wd <= 0 || BlankSpace ())
				return 0;	// unknown

			// We won't be using _cachedwd if we called SymbolWidthFromOwner,
			// so recalc.
			float	local = GetLocalWidth ();

			// Half the spare width goes on each side. Example: group width 80 and own width 50
			// give a 15 px offset.
			return (wd - local) / 2;
		}
		/// <summary>
		/// Determine if the range between the given indicies within the given text chunk  
		/// intersects the full width of either text or symbol, and if so adjust the limits 
		/// accordingly.  For symbol buttons, highlight range that corresponds to synthesis 
		/// should cover symbol button for all symbol text, until last character.
		/// </summary>
		protected override bool GetFullHighlightExtent (AtomDC dc, string txt, Font font,
			int startSel, int endSel, TTSRangeHighlightType hType, out float left, out float right)
		{
			// Returning false with zero extent makes the caller fall back to measuring the
			// characters.
			if (hType == TTSRangeHighlightType.PartialWord) {
				left = right = 0;
				return false;	// PartialWord means only nested TextAnimEffects participate
			}

			/* start by extending to include symbol, or extend selection to whole text */
			/* include half of symbol overhang in measured width */
			if (startSel > 0)	// contiguous with previous chunk
				left = MeasureDisplayStringWidth(dc, txt.Substring(0, startSel), font);
			else	// include region left of text
				left = -(SymbolOverhang() + CenteringOffset());

			// Reaching the last index extends to the full button width, converted back to text
			// coordinates.
			if (endSel == LastIndex ())	// contiguous with next chunk
				right = GetWidth () - (SymbolOverhang() + CenteringOffset ());
			else
				right = MeasureDisplayStringWidth(dc, txt.Substring(0, endSel+1) /*hTxt*/, font);

			return true;
		}

		#endregion

		#region PRIVATE/PROTECTED METHODS
		/// <summary>
		/// Draw symbol from given bitmap in given area
		/// </summary>
		private void DrawSymbol (AtomDC dc, Bitmap bmp, float x, float y)
		{
			if (bmp == null)
				return;

			// Since it's preloaded at the right scale, no need to scale by global scale factor
			// (10/15/2012)
			float	hgt = SymbolHeightSetting();
			// Drawn at the unscaled cached width and the setting height, so a bitmap loaded at a
			// larger scale is shrunk to fit.
			DrawChunkImage(dc, bmp, x, y, _cachedImageWidth, hgt);

			if (HighlightSymbol)
				HighlightRectangle (dc, x, y, bmp.Width, hgt);
		}
		/// <summary>
		/// Invert text to grab attention.
		/// </summary>
		/// <remarks>NB: We're passing in the true width, as returned by GetWidth, 
		/// and not the parameter (if any), but in this type of button, normally
		/// that should be the full width of the group anyway.</remarks>
		private void InvertText (AtomDC dc, float x, float y, float wd)
		{
			TextHighlightRange	hRange = new TextHighlightRange (
				TTSRangeHighlightType.WholeChunk, null, null, Color.Black);
			float	totHgt;

			GetHeight (out totHgt);
			hRange.Draw (dc, x, y, wd, _cachedHgt, ""
				/*not using txt or font */, 0, 0, null);
		}
		#endregion
		#region METHODS on TextChunk since this class has settable text
		/// <summary>
		/// Insert some plain text in this TextChunk, overriding the base version
		/// to make sure that we always resymbolate.
		/// </summary>
		public override TextPosition InsertText(string plainText, TextPosition pos)
		{
			TextPosition	newPos = base.InsertText(plainText, pos);
			// Any text change makes the label-derived symbol stale, so fetch it again.
			Resymbolate (true);
			return newPos;
		}
		internal override void AppendText (string plainText)
		{
			base.AppendText(plainText);
			Resymbolate (true);
		}

		public override void DeleteText (int pos1, int pos2)
		{
			base.DeleteText (pos1, pos2);
			Resymbolate (true);
		}
		#endregion
		#region METHODS added because this is a sym chunk

		#region CACHING
		/// <summary>
		/// Try to cache our image.  We only will do so if we need to (if our symbol image was
		/// invalidated), to avoid redoing the work.  Return whether we were successful
		/// </summary>
		bool TryCacheImage (int scaleX, int scaleY)
		{
			// Reloads only when invalid; a scale change alone is not handled here.
			if (!_imageValid)
				SetCachedImage (scaleX, scaleY);
			return _imageValid;
		}

		private void SetCachedImage (int scaleX, int scaleY)
		{
			// Only scaleY is compared, so a change in scaleX alone keeps the old image.
			if (_imageValid && scaleY == _imageMacroScale)
				return;		// don't need to invalidate

			// An invalid reference leaves _imageValid false, and every caller then ignores the
			// symbol.
			if (!SymbolReference.IsValid (_symbolRef))
				return;

			// Modified (10/23/2012) Since we have scaled, no point including global scale factor
			float	symHgt = SymbolHeightSetting();
			// The height is rounded before scaling. Example: 40.4 at scaleY 2 gives 80. The width
			// is divided back by scaleX, so 161 at scaleX 2 gives 80.
			Bitmap	tempBmp = _symbolRef.InitBitmap (-1,
				(int)(symHgt + .5f) * scaleY, ImgSizeFlags.ConstrainToProds, null);

			_imageValid = true;
			_imageMacroScale = scaleY;
			_cachedImageWidth = (tempBmp == null ? 0 : tempBmp.Width / scaleX);
		}
		#endregion

		#region SYMBOL SIZE AND POSITION
		/// <summary>
		/// Return the height of the containing sym text content, or if that doesn't exist 
		/// a default height.
		/// </summary>
		private float SymbolHeightSetting()
		{
			/* if AtomSettings aren't set */
			IAtomSymbolatable	settings;

			if(OwningTextContent == null || OwningTextContent.Owner == null ||
				(settings = OwningTextContent.Owner as IAtomSymbolatable) == null)
			{
				/* return default or value set in first constructor */
				if (_symbolateHeightDefault > 0)
					return _symbolateHeightDefault;

				// The fallback applies when there is no symbolating owner and no positive
				// constructor height.
				return 40f;
			}

			/* return specified value for buttons embedded in special controls */
			return settings.SymbolateHgt;
		}
		/// <summary>
		/// Is symbol at bottom of button (as opposed to top)?  Retrieve value from atom
		/// settings.
		/// </summary>
		private bool SymbolBelowText()
		{
			IAtomSymbolatable	settings;

			if(OwningTextContent == null || OwningTextContent.Owner == null ||
				(settings = OwningTextContent.Owner as IAtomSymbolatable) == null)
			{
				// Without symbolating settings, the symbol goes below the text.
				return true;	// default if not set
			}
			/* test = bottom value */
			return (settings.SymbolateLoc == SymbolateLocation.OnBottom);
		}
		/// <summary>
		/// Retrieve best cached width for symbol(s), obtained from off-screen
		/// calculation.  All sym buttons are sized equally, so each needs 
		/// full width value.
		/// </summary>
		private float SymbolWidthFromOwner()
		{
			if (OwningTextContent != null && OwningTextContent.Owner != null) {
				if (OwningTextContent.Owner is IAtomSymbolatable &&
					(OwningTextContent.Owner as IAtomSymbolatable).SymbolateAllSameWidth)
				{
					return OwningTextContent.GetWidestSymButtonWidth();
				}
			}
			return -1;
		}

		/// <summary>
		/// Portion of symbol which overhangs text on left (in pixels)
		/// </summary>
		private float SymbolOverhang()
		{
			// Half the amount by which the symbol is wider than the text. Example: image 48 and
			// text 30 give 9. At most one of overhang and underhang is non-zero.
			if(!TryCacheImage(1, 1))
				return 0;

			float	wd = _cachedImageWidth - _cachedWd;
			if(wd < 0)
				wd = 0;
			return wd / 2;		
		}

		/// <summary>
		/// Portion of symbol which underhangs text on left (in pixels)
		/// </summary>
		private float SymbolUnderhang()
		{
			if(!TryCacheImage(1, 1))
				return 0;
			// Half the amount by which the text is wider than the symbol; this centers the symbol
			// under or over the text.
			float	wd = _cachedWd - _cachedImageWidth;
			if(wd < 0)
				wd = 0;
			return wd / 2;
		}
		#endregion

		#region EVENTS
		/// <summary>
		/// Resymbolate (ensuring that the symbol is based on current preferences).
		/// Rebuild the symbol reference, and determine if it has changed.  If so, set
		/// ownership of the reference to any symbol cache in our containing document.
		/// </summary>
		public override bool Resymbolate (bool refetchSymbol)
		{
			IAtomSymbolatable	iAtomSym = null;
			if (OwningTextContent != null && OwningTextContent.Owner != null)
				iAtomSym = OwningTextContent.Owner as IAtomSymbolatable;

			if (refetchSymbol && iAtomSym != null) {
				// Only NormalMode passes the window's media manager to the lookup; other modes
				// look up without it.
				if (OwningTextContent.Owner.Mode == ApplicationMode.Use)
					_symbolRef = LWDataManager.GetBestSymbolRef (_text,
						iAtomSym.SymbolateWhat, iAtomSym.SymbolateWords,
						OwningTextContent.Owner.MainWindow.MediaManager);
				else
					_symbolRef = LWDataManager.GetBestSymbolRef (_text,
						iAtomSym.SymbolateWhat, iAtomSym.SymbolateWords, null);
			}
			// The image is always invalidated, even without a refetch, so scale or height changes
			// are picked up.
			_imageValid = false;

			if (iAtomSym != null)
				OwningTextContent.Owner.Invalidate ();
			return true;
		}
		#endregion
		#endregion

		#region DISPOSE
		bool _disposed = false;
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			// The base class is disposed first; the flag stops a second call from disposing the
			// symbol twice.
			if (!_disposed) {
				if (disposing) {
					if (_symbolRef != null) {
						_symbolRef.Dispose ();
						_symbolRef = null;
					}
					_markedUpTextBuilder.Length = 0;
				}
				_disposed = true;
			}
		}
		#endregion
	}
}
