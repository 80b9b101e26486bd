using System;
using System.Drawing;
using System.Collections.Generic;
using PelteMex.Core;

namespace PelteMex.Atom
{
	/// <summary>
	/// EqualityComparer for FontDescr
	/// </summary>
	public class FontDescrEqualityComparer : IEqualityComparer<FontDescr>
	{ 
		public FontDescrEqualityComparer() { }
		public bool Equals(FontDescr x, FontDescr y)
		{
			// Null never equals anything, not even another null.
			if (x == null || y == null)
				return false;
			if (x.PtSize != y.PtSize)
				return false;
			if (x.Style != y.Style)
				return false;
			return x.Name == y.Name;
		}
		public int GetHashCode(FontDescr obj)
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// TextChunk is a simple text location marker which allows us to break the text into
	/// sub-pieces for positioning in TextLl
	/// </summary>
	public class TextChunk : ContentChunk
	{
		#region MEMBERS
		protected string _text;

		protected float _cachedWd;
		protected float _cachedHgt;
		protected float _cachedDescent;

		// Created lazily in the Draw method to use to draw the highlight background.  Keep the same
		// one each repaint to avoid reallocating.
		private SolidBrush _drawBrush = null;
		#endregion
		#region CONSTRUCTION
		/// <summary>
		/// SplitAt relies on this order: index 0 is space and index 1 is tab.
		/// </summary>
		protected static char[] whitespace = { ' ', '\t' };	// NOTE: hitting ret will split API

		public TextChunk (TextLine line, TextFormatting format, SpeechStyle style, string txt) : base (line, format, style)
		{
			// A null label becomes empty, so Length is always safe.
			if (txt == null) _text = string.Empty;
			else _text = txt;

			InvalidateSizeCache();
		}
		public override ContentChunk DeepCopyOf () {
			return new TextChunk(_parentTextLine, new TextFormatting (_format), SpeechStyle.Copy (_speechStyle), _text);
		}
		#endregion
		#region PROPERTIES
		public string Text {
			get { return _text; }
			set { _text = value; InvalidateSizeCache(); }
		}
		public override TextFormatting TextFormat {
			get {
				return base.TextFormat;
			}
			set {
				base.TextFormat = value;
				InvalidateSizeCache ();
			}
		}
		#endregion

		#region METHODS added here
		/// <summary>
		/// Text to show--replace characters with asterisk if this is a password text box.
		/// </summary>
		private string DisplayText
		{
			get
			{
				// Asterisks of the same length keep widths and caret positions in step with the
				// real text.
				if(OwningTextContent.IsPassword)
				{
					if(_text == null || _text.Length == 0)
						return string.Empty;
					int	len = _text.Length;
					return (len == 0 ? "" : new string('*', len));
				}
				else
					return _text;
			}
		}
		#endregion
		#region OVERRIDES of ContentChunk

		/// <summary>
		/// Return the width of this chunk text in pixels.
		/// </summary>
		public override float GetWidth()
		{
			// -1 means not measured. With no context, 0 is returned without caching, so a later
			// call measures again.
			if (_cachedWd < 0)
			{
				AtomDC	dc = OwnerDC;
				if (dc == null)
					return 0;
				/* measure piecewise so spaces are properly recognized */
				_cachedWd = MeasureDisplayStringWidth(dc, DisplayText, _format.FontDescr);
			}
			return _cachedWd;
		}

		/// <summary>
		/// Return the height of this chunk text in pixels.
		/// </summary>
		public override float GetHeight(out float descent)
		{
			if (_cachedHgt < 0)
			{
				AtomDC	dc = OwnerDC;
				if (dc == null) {
					descent = 0;
					return 0;
				}
				/* measure piecewise so spaces are properly recognized */
				_cachedHgt = MeasureDisplayStringHeight(dc, DisplayText, _format.FontDescr, out _cachedDescent);
			}
			descent = _cachedDescent;
			return _cachedHgt;
		}
		public override bool CanSplit()
		{
			// A single character cannot be split.
			return Text.Length > 1;
		}
		public override int LastIndex()
		{
			// An empty text still reports 0, never -1.
			return (Text.Length == 0 ? 0 : Text.Length - 1);
		}
		/// <summary>
		/// Maximum width, if set >= 0, is the largest width the returned chunk can 
		/// have: when x < 0 then it's irrelevant (and returned chunk is null if whole
		/// chunk string doesn't end with a whitespace, since split will fail) and we're
		/// only looking for a space; when x = 0 then only whitespaces are accepted;
		/// and finally when x > 0 then a null return will mean that whole chunk wouldn't
		/// fit (and so is discarded), which occurs when the shortest txt string is still
		/// wider.
		/// </summary>
		/// <remarks>Splits at rightmost whitespace found in string; if none,
		/// then this chunk not split into 2, so returns null (presumably we're using
		/// a finite length pixel array instead of breaking natural space).  If at least
		/// two whitespaces found, then finds last one that's leftmost and returns all
		/// txt after that new index (including whitespace).
		/// </remarks>
		/// <param name="wd">Maximum width for the new chunk</param>
		/// <returns></returns>
		public override ContentChunk SplitAt(float maxWd)
		{
			/* if no owning workspace, then can't do anything */
			AtomDC	dc = OwnerDC;
			if (dc == null)
				return null;	

			string	disString = DisplayText;

			/* a lone whitespace can't be split */
			int	lastIdxWhitespace = Text.LastIndexOfAny(whitespace);
			// A chunk that is just one whitespace cannot be split.
			if (lastIdxWhitespace == 0 && disString.Length == 1)
				return null;

			/* find rightmost whitespace, keeping track of last, which works if maxWd == -1 */
			lastIdxWhitespace = -1;
			int splitAt = -1;
			for (int iC = 0; iC < disString.Length; iC++)
			{
				int i = iC + 1;
				// Tabs count as break points only when maxWd is positive; spaces always do.
				if (disString[iC] == whitespace[0] ||
				    (disString[iC] == whitespace[1] && maxWd > 0.0))
				{
					String	hTxt =  disString.Substring(0, i);
					float	wd = MeasureDisplayStringWidth(dc, hTxt, _format.FontDescr);

					// An exact fit splits at this space; overshooting falls back to the previous
					// space. Example: max 50 and prefix widths 30 then 60 split after the first
					// space.
					if (wd == maxWd)
					{
						splitAt = iC;
						break;
					}
					else if (wd > maxWd)
					{
						splitAt = lastIdxWhitespace;
						break;
					}
					else
						lastIdxWhitespace = iC;
				}
			}

			/* means we couldn't split between words */
			if (splitAt < 0)
				splitAt = lastIdxWhitespace;	// last chance to fit words
			if (splitAt < 0)
				return null;

			/* return remainder following whitespace + 1 */
			TextPosition pos = new TextPosition(this, splitAt + 1);
			return SplitAt(pos);
		}
		/// <summary>
		/// Split off remainder beyond wd and return it, which won't be null.
		/// </summary>
		internal ContentChunk SplitAtExact (float wd)
		{
			/* if no owning workspace, then can't do anything */
			AtomDC	dc = OwnerDC;
			if (dc == null)
				return null;

			string	disString = DisplayText;

			/* loop to find last character fitting wd */
			int splitAt = disString.Length - 1;
			// The loop stops at 0, so the first character is always kept even when it is wider
			// than wd.
			for (; splitAt > 0; splitAt--) {
				string	sub = disString.Substring (0, splitAt + 1);
				float local = MeasureDisplayStringWidth (dc, sub, _format.FontDescr);
				if (local <= wd)
					break;
			}
			TextPosition pos = new TextPosition (this, splitAt + 1);
			return SplitAt (pos);
		}
		/// <summary>
		/// Split current text-chunk at given character index and return the split piece
		/// </summary>
		public override ContentChunk SplitAt(TextPosition pos)
		{
			int splitAt = pos.InChunkIdx;
			string precedingBeforeUpdated;
			string remainderTxt;

			/* chunk isn't split: add to new chunk anyways; return valid pointer
			 * so we can keep splitting lines
			 */
			if(splitAt < 0)
			{
				ContentChunk	newChunk = NewChunkFromSplit (_parentTextLine, _format, _speechStyle, _text);
				_text = string.Empty;

				/* markers belong at chunk start: to preserve order, change this one to be
				 * first position in new chunk; clear old marker pointer */
				if(MarkerName != null)
				{
					newChunk.MarkerName = MarkerName;
					newChunk.MarkerIndex = MarkerIndex;
					MarkerName = null;
				}
				InvalidateSizeCache ();	// invalidate our own cached fitting lengths
				return newChunk;
			}
			else if(splitAt >= _text.Length)
			{
				/* not having any text on right isn't a problem for the caller */
				return NewChunkFromSplit (_parentTextLine, _format, _speechStyle, null);
			}

			precedingBeforeUpdated = _text.Substring(0, splitAt);
			remainderTxt = _text.Substring (splitAt);

			/* do actual chunk splitting */
			ContentChunk newChunk2 = NewChunkFromSplit (_parentTextLine, _format, _speechStyle,
				remainderTxt);
			_text = precedingBeforeUpdated;	// truncate current chunk string

			/* split marker, if any, across both new chunks, or simply reassign */
			if(MarkerName != null && MarkerIndex >= splitAt)
			{
				/* assign old marker to new chunk */
				newChunk2.MarkerName = MarkerName;
				newChunk2.MarkerIndex = MarkerIndex - splitAt;
				MarkerName = null;
			}

			InvalidateSizeCache ();	// invalidate our own cached fitting lengths
			return newChunk2;
		}
		/// <summary>
		/// Virtual method, to be overridden by derived classes, to return new content chunk
		/// from surplus after split has taken place.
		/// </summary>
		protected virtual ContentChunk NewChunkFromSplit (TextLine line, TextFormatting format,
			SpeechStyle	style, string text)
		{
			return new TextChunk (line, format, style, text);
		}
		public override char CharacterAt(int idx)
		{
			// Out-of-range indices give '\0' rather than throwing.
			if (idx < 0 || idx >= _text.Length)
				return '\0';
			return _text[idx];
		}
		/// <summary>
		/// Does a binary search to find the index in the chunk that is nearest the given
		/// X coordinate in the control.  Test pixel width passed x as half-toggle.  For
		/// strings longer than 1 characters where x is match or past the edge, special case
		/// applies so boundary results could conceivably be testing x >= some width.
		/// </summary>
		/// <param name="x">Left edge of Left-aligned text chunk, or right edge
		/// of right-aligned chunk.</param>
		public override int IndexFromX(float x)
		{
			AtomDC	dc = OwnerDC;
			if (dc == null)
				return 0;

			// Clicks left of the chunk map to 0, clicks past its width to the last index.
			if (x < 0)
				return 0;
			else if (x > GetWidth())
				return _text.Length - 1;

			string disString = DisplayText;
			int	leftIdx = 0;
			int	rightIdx = disString.Length - 1;
			int middleIdx = 0;	
			float	middleWd = 0;
			bool	isAfter = false;

			/* narrow search */
			while(leftIdx <= rightIdx)
			{
				// Binary search over prefix widths; prefix k ends at the left edge of character k.
				middleIdx = (leftIdx + rightIdx) / 2;
				
				float wd = MeasureDisplayStringWidth(dc, disString.Substring(0, middleIdx),
					_format.FontDescr);
				middleWd = wd;
				if(wd == x)
				{
					isAfter = false;
					break;
				}
				else if(wd > x)
				{
					isAfter = false;
					rightIdx = middleIdx - 1;
				}
				else
				{
					isAfter = true;
					leftIdx = middleIdx + 1;
				}
			}
			/* catch left, right ends */
			if(isAfter)
			{
				if(middleIdx < disString.Length - 1)
				{
					/* incr middleIdx if greater representation end, for later caret pos. */
					if((int)MeasureDisplayStringWidth(dc, disString.Substring(0,
						middleIdx + 1), _format.FontDescr) - x < x - middleWd)
					{
						middleIdx++;
					}
				}
				else
					middleIdx++;
			}
			else
			{
				if(middleIdx > 0)
				{
					/* decr middleIdx if lesser representation end, for later caret pos. */
					int fromLeft = (int)MeasureDisplayStringWidth(dc, disString.Substring(0,
						middleIdx - 1), _format.FontDescr);
					if (x - fromLeft < middleWd - x)
					{
						middleIdx--;
					}
				}
			}
			return middleIdx;
		}
		/// <summary>
		/// For the given character index, measure the pixel width on-screen from TextChunk
		/// left-edge.  Return the left-edge of that character.
		/// </summary>
		public override float XFromIndex(int idx)
		{
			// Indices at or past the end give the full width, the right edge for the caret.
			if (idx <= 0) return 0;
			else if (idx >= _text.Length)
				return GetWidth();

			AtomDC	dc = OwnerDC;
			if (dc == null)
				return 0;
			return MeasureDisplayStringWidth(dc, DisplayText.Substring(0, idx), _format.FontDescr);
		}

		/// <summary>
		/// Return the marked up text from this chunk, belonging alone or in a string of like chunks.
		/// </summary>
		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting,
			int pos1, int pos2)
		{
			string	txt = GetText(pos1, pos2);
			if (txt == null)
				return null;
			txt = TextContent.ConvertRawText (txt);

			if (!includeFormatting)
				return txt;
			else
				return _format.GetMarkup(prevFormat) + txt;
		}
		public override string GetText(int pos1, int pos2)
		{
			// Negative positions default to the whole text, so (-1, -1) returns everything.
			if (pos1 < 0)
				pos1 = 0;
			if (pos2 < 0)
				pos2 = _text.Length - 1;

			// Bad ranges give null, and GetMarkedUpText passes that null through.
			if (pos1 > pos2)
				return null;
			if (pos1 < 0  || pos1 >= _text.Length || pos2 < 0 || pos2 >= _text.Length)
				return null;

			/* check if we cover whole string */
			if (pos1 == 0 && pos2 == _text.Length - 1)
				return _text;
			
			return _text.Substring(pos1, pos2 + 1 - pos1);
		}
		public override string GetSpeakingText(int pos1, int pos2)
		{
			return TextContent.ConvertRawText (GetText (pos1, pos2));
		}

		/// <summary>
		/// Draw chunk at given x,y position on-screen, within maximum if wd is set to != 0.
		/// </summary>
		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights)
		{
			// Order matters: background first, then before-content highlights, the text, and
			// after-content highlights on top.
			DrawBackground(dc, x, y);
			Font	font = MakeFont();
			string	disString = DisplayText;

			DrawTextHighlights (HighlightDrawTime.BeforeContent, dc, x, y, highlights, font, disString);
			DrawString(dc, disString, font, MakeTextColor(), x, y);
			DrawTextHighlights (HighlightDrawTime.AfterContent, dc, x, y, highlights, font, disString);
		}

		public virtual void DrawBackground(AtomDC dc, float x, float y)
		{
			if (_format.BackgroundColor.A == 0)
				return;

			float	left, right;
			/* test against whole button overlaps since left and right overhang text bounds
			 * so as not to disallow highlights
			 */
			GetFullHighlightExtent (dc, "" /*hTxt*/, null,
				0 /*ctIdx1*/, LastIndex() /*ctIdx2*/, TTSRangeHighlightType.WholeChunk, out left, out right);

			float descent;
			float h = GetHeight(out descent);

			dc.Graphics.FillRectangle(new SolidBrush(GetAdjustedColor (_format.BackgroundColor)),
				x + left, y, right - left, h);
		}

		internal void DrawTextHighlights (HighlightDrawTime drawTime, AtomDC dc, float x, float y,
			List<TextHighlightRange> highlights, Font font, string txt)
		{
			if (highlights != null)
			{
				for (int iH = 0; iH < highlights.Count; iH++)
				{
					int	selStart, selEnd;
					TextHighlightRange	hRange = highlights[iH];
					if (hRange.IntersectsChunk (drawTime, this, out selStart, out selEnd))
					{
						// Clamp so a selection end past the display text cannot overrun Substring.
						int hTxtLen = Math.Min (selEnd + 1, txt.Length);
						float	left, right;

						/* affects sym buttons (overriding method), or else test if we're full cover */
						if (!GetFullHighlightExtent (dc, txt, font,
								selStart, selEnd, hRange.highlightType,
								out left, out right))
						{
							left = selStart > 0 ?
								MeasureDisplayStringWidth(dc, txt.Substring(0, Math.Min(selStart, txt.Length)), font) : 0;
							right = MeasureDisplayStringWidth(dc, txt.Substring(0, hTxtLen), font);
						}

						float	fullWd;
						GetHeight (out fullWd);
						hRange.Draw (dc, x + left, y, right - left /*width of highlight area*/,
							_cachedHgt, txt, selStart, selEnd - selStart + 1, font);
					}
				}
			}
		}

		/// <summary>
		/// Determine if the range between the given indicies within the given text chunk  
		/// intersects the full width of either text or symbol, and if so adjust the limits 
		/// accordingly.  For full text chunks, just use this chunk boundaries.
		/// </summary>
		protected virtual bool GetFullHighlightExtent (AtomDC dc, string txt, Font font,
			int startSel, int endSel, TTSRangeHighlightType hType, out float left, out float right)
		{
			/* default behavior for contained text chunks: test for first or last char, and
			 * if different left or right limit pieces, then test fails (return false); or if
			 * we're checking for whole word highlight then check qualifies (return true)
			 */
			if (startSel != 0 || endSel != LastIndex ())
			{
				left = right = 0;
				return false;
			}

			left = 0;
			right = GetWidth ();
			return true;
		}

		protected virtual Color MakeTextColor ()
		{
			return GetAdjustedColor (_format.TheColor);
		}
		/// <summary>
		/// Draw chunk text from the given x,y position on-screen starting at 
		/// specified character index.
		/// </summary>
		internal override void DrawFrom(AtomDC dc, float x, float y, float wd, int idx)
		{
			if(idx < _text.Length)
			{
				string	formattedText = DisplayText;

				if(_format.BackgroundColor.A != 0)
				{
					/* need to clear partial background */
					float	right = GetWidth(); // end of text chunk, full width

					/* eat up back parts of text from right to get in same relative pos */
					if(idx > 0)
					{
						right -= (int)MeasureDisplayStringWidth(dc,
							formattedText.Substring(idx), _format.FontDescr);
					}

					// Create the brush if we haven't yet, or update its color if our
					// background color has changed.
					if (_drawBrush == null || _drawBrush.Color != _format.BackgroundColor)
					{
						if (_drawBrush == null)
							_drawBrush = new SolidBrush (_format.BackgroundColor);
						else
							_drawBrush.Color = _format.BackgroundColor;
					}

					float height;
					/* draw relevant background block */
					dc.Graphics.FillRectangle(_drawBrush, x, y,
						right /*width*/,  GetHeight (out height));
				}

				DrawString(dc, formattedText.Substring(idx), _format.Font, _format.TheColor, x, y);
			}
		}

		/// <summary>
		/// Insert some plain text in this TextChunk.  Invalidate height and width caches so 
		/// they'll be recalculated for new display limits.  This should only be called if the 
		/// current chunk is set to be formatted exactly like the intended insert text.
		/// NOTE: due to special rules about tab chars, make sure we're not inserting non-plain
		/// text!!!
		/// </summary>
		/// <param name="plainText">String of raw text, which is destined to be a single chunk</param>
		/// <param name="pos">Point of insertion (only chunk member is used: this TextChunk)</param>
		public virtual TextPosition InsertText(string plainText, TextPosition pos)
		{
			TextPosition	retPos = new TextPosition(pos);

			// Inserts only strictly inside the text; at or past the end nothing changes, so
			// AppendText handles additions at the end.
			if(pos.InChunkIdx < 0 || pos.InChunkIdx >= _text.Length)
				return retPos;

			_text = _text.Insert(pos.InChunkIdx, plainText);
			int lenAdd = plainText.Length;
			// A marker at or after the insertion point shifts right to stay on the same letter.
			if(MarkerName != null && pos.InChunkIdx <= MarkerIndex)
			{
				MarkerIndex += lenAdd;
			}
			retPos.InChunkIdx += lenAdd;
			InvalidateSizeCache();
			return retPos;
		}

		/// <summary>
		/// Trim text between two indicies (returning rest of chunk); return the new
		/// position, which will lie still on this chunk.  Note that we're not responsi-
		/// ble for splitting chunks or handling cross-chunk boundaries; just for trim-
		/// ming out text in an individual block.
		/// </summary>
		public override void DeleteText (int pos1, int pos2)
		{
			// Invalid or reversed ranges are ignored.
			if (pos1 > pos2 || pos1 < 0 
				 || pos1 >= _text.Length || pos2 < 0 ||	pos2 >= _text.Length)
			{
				return;
			}
			/* remove all text from this chunk: leave text container empty */
			if (pos1 == 0 && pos2 == _text.Length - 1)
			{
				_text = "";
			}
			else
			{
				_text = _text.Remove(pos1, pos2 + 1 - pos1);
			}
			/* adjust marker index back so it'll stay on same letter */
			if(MarkerName != null)
			{
				// Example: deleting 2..4 moves a marker at 6 to 3; a marker inside the deleted
				// range moves to pos1.
				if(MarkerIndex > pos2)
					MarkerIndex -= (pos2 + 1 - pos1);
				else if(MarkerIndex >= pos1)
					MarkerIndex = pos1;
			}
			InvalidateSizeCache ();	// invalidate our own cached fitting lengths
		}
		/***********
		 * method
		 * Append(plainText)
		 * Calls: nothing
		 * Purpose:
		 *	- add new text
		 * Logic/Design:
		 *	.
		 ***********/
		internal virtual void AppendText(string plainText)
		{
			// Appending invalidates the size cache like every other text change.
			_text += plainText;
			InvalidateSizeCache ();
		}

		internal bool StartsWithSpace()
		{
			if(_text.Length > 0)
			{
				char lead = _text[0];
				for(int i=0; i<whitespace.Length; i++)
				{
					if(whitespace[i] == lead)
						return true;
				}
			}
			return false;
		}
		internal bool EndsWithSpace()
		{
			if(_text.Length > 0)
			{
				char lead = _text[_text.Length-1];
				for(int i=0; i<whitespace.Length; i++)
				{
					if(whitespace[i] == lead)
						return true;
				}
			}
			return false;
		}
		#endregion

		#region PRIVATE/PROTECTED METHODS
		/***********
		 * method
		 * InvalidateSizeCache()
		 * Calls: nothing
		 * Purpose:
		 *	- force remeasuring by resetting cached sizes
		 * Logic/Design:
		 *	.
		 ***********/
		private void InvalidateSizeCache()
		{
			// -1 marks width and height as unmeasured; descent is refreshed together with the
			// height.
			_cachedHgt = _cachedWd = -1f;
		}
		#endregion

		#region DISPOSE

		bool	_disposed = false;
		protected override void Dispose (bool disposing)
		{
			// The base class is disposed first; the flag guards against a second call.
			base.Dispose (disposing);

			if (!_disposed) {
				if (disposing) {
					if (_drawBrush != null) {
						_drawBrush.Dispose ();
						_drawBrush = null;
					}
				}
				_disposed = true;
			}
		}
		#endregion
	}
}
