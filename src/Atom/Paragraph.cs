/*
 * Holds one paragraph of editable content as an ordered list of wrapped text lines, each made of
 * chunks. In a well-formed paragraph the last line ends with an end-of-paragraph chunk that
 * carries the paragraph's trailing text format and speech style. Position-based edits, formatting
 * and text extraction resolve the line index in a position and forward the work to the lines: the
 * first line from the position to its end, any whole middle lines, then the last line up to the
 * end position. Wrapping uses the owning content's allowable line width: WrapFrom splits over-long
 * lines and pulls text up from the lines below, and RewrapAll first joins every line into one.
 * Drawing walks the lines, offsets each by justification and indentation, and stacks them by
 * height plus leading.
 */
namespace PelteMex.Atom
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using PelteMex.Core;

	// ------------------------------------------------------------------
	public class Paragraph : IDisposable
	{
		// ---- data members
		private TextContent		_textContent;		// parent content
		/// <summary>
		/// After either public constructor there is at least one line; TextFormat, SpeechStyle,
		/// EndPositionOf and GetEndChunk all read the final chunk of the last line here.
		/// </summary>
		private List<TextLine>	_lines;				// lines in this para
		/// <summary>
		/// Both constructors store a copy of the given format, but SetParaFormat stores the passed
		/// object itself, so that object is then shared with the caller.
		/// </summary>
		private ParaFormatting	_formatting;		// paragraph's formatting info
		/// <summary>
		/// Used with indentation in CalculateLineX to place justified lines; Resize sets it and
		/// rewraps.
		/// </summary>
		private float			_maxWidth;			// wrapping width
		private bool			_isPageBreak;		// paragraph is a page break?
		/// <summary>
		/// Guards Dispose(bool) so the lines are disposed at most once.
		/// </summary>
		private bool			_disposed;

		/// <summary>
		/// Only stored and returned here; nothing in this class's layout or drawing reads it.
		/// </summary>
		internal bool IsPageBreak
		{
			get { return _isPageBreak; }
			set { _isPageBreak = value; }
		}


		public float MaxWidth
		{
			get { return _maxWidth; }
			set { _maxWidth = value; }
		}


		public ParaFormatting Formatting
		{
			get { return _formatting; }
		}


		/// <summary>
		/// Returns the format of the last chunk of the last line, which is the end-of-paragraph
		/// chunk in a well-formed paragraph. It throws when there are no lines or the last line has
		/// no chunks.
		/// </summary>
		public TextFormatting TextFormat
		{
			get
			{
				if (Lines.Count == 0 || Lines[Lines.Count - 1].Chunks.Count == 0)
					throw new Exception("Bad paragraph in Paragraph.TextFormat");
				// Despite its name, this holds the chunk count of the last line, so nthLine - 1
				// indexes that line's final chunk.
				int nthLine = Lines[Lines.Count - 1].Chunks.Count;
				return Lines[Lines.Count - 1].NthChunk(nthLine - 1).TextFormat;
			}
		}


		/// <summary>
		/// Same lookup as TextFormat, but it returns the final chunk's speech style and throws in
		/// the same cases.
		/// </summary>
		public PelteMex.Core.SpeechStyle SpeechStyle
		{
			get
			{
				if (Lines.Count == 0 ||
					Lines[Lines.Count - 1].Chunks.Count == 0)
					throw new Exception("Bad paragraph in Paragraph.TextFormat");
				int nthLine = Lines[Lines.Count - 1].Chunks.Count;
				return Lines[Lines.Count - 1].NthChunk(nthLine - 1).TheSpeechStyle;
			}
		}

		
		public TextContent OwningContent
		{
			get { return _textContent; }
			set { _textContent = value; }
		}


		public List<TextLine> Lines
		{
			get { return _lines; }
		}


		// ------------------------------------------------------------------
		private Paragraph()
		{
		}


		// ------------------------------------------------------------------
		public Paragraph(TextContent content, float wd, ParaFormatting paraForm,
			TextFormatting textForm, PelteMex.Core.SpeechStyle speechStyle)

		{
			// A new paragraph starts with one line that holds only an end-of-paragraph chunk in
			// the given text format and speech style, so StartPositionOf, EndPositionOf and
			// TextFormat are valid before any text exists.
			_lines = new List<TextLine>();
			_lines.Add(new TextLine(this, null));
			_textContent = content;
			// The paragraph keeps its own copy, so later changes through Formatting do not reach
			// the caller's object.
			_formatting = new ParaFormatting(paraForm);
			_maxWidth = wd;
			TextLine line = _lines[0];
			line.Chunks.Add(new EndOfParaChunk(line, textForm, speechStyle));
		}


		// ------------------------------------------------------------------
		public Paragraph(Paragraph para, TextLine initLine)
		{
			// Starts a paragraph from an existing line, taking the source paragraph's content and
			// width and a copy of its format. No end-of-paragraph chunk is added and the
			// page-break flag is not carried over, because SplitAt moves the rest of the lines,
			// including the old end chunk, in afterwards.
			_lines = new List<TextLine>();
			_lines.Add(initLine);
			_textContent = para.OwningContent;
			_formatting = new ParaFormatting(para.Formatting);
			_maxWidth = para.MaxWidth;

			// The line is re-parented so that its later calls reach this paragraph and not the
			// source.
			initLine.OwningParagraph = this;
		}


		// ------------------------------------------------------------------
		// Make a copy of this para and all its children
		// ------------------------------------------------------------------
		public Paragraph DeepCopyOf()
		{
			// The constructor's starting line is thrown away at once because every line is
			// replaced by deep copies below. Reading TextFormat and SpeechStyle here throws if
			// this paragraph's last line has no chunks.
			Paragraph newPara = new Paragraph(_textContent, _maxWidth, _formatting,
				TextFormat, SpeechStyle);
			newPara.Lines.Clear();

			if (_lines != null)
			{
				for (int i = 0; i < _lines.Count; ++i)
				{
					TextLine lineCopy = _lines[i].DeepCopyOf();
					// Each copied line must point at the new paragraph, or edits made through it
					// would reach the original.
					lineCopy.OwningParagraph = newPara;
					newPara.Lines.Add(lineCopy);
				}
			}
			return newPara;
		}


		// ------------------------------------------------------------------
		// Insert text at a given position
		// ------------------------------------------------------------------
		public TextPosition InsertText(string text, TextPosition pos)
		{
			// A null position means the paragraph end from EndPositionOf. The paragraph only uses
			// the position to pick the line; the line handles the chunk and character offsets and
			// returns the resulting position.
			if (pos == null)
				pos = EndPositionOf();

			TextLine line = NthLine(pos.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.InsertText");

			return line.InsertText(text, pos);
		}


		// ------------------------------------------------------------------
		// Insert a chunk at a given position
		// ------------------------------------------------------------------
		internal TextPosition InsertChunk(ContentChunk chunk, TextPosition pos)
		{
			// Resolves the position the same way as InsertText, so a null position inserts before
			// the end chunk position.
			if (pos == null)
				pos = EndPositionOf();

			TextLine line = NthLine(pos.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.InsertChunk");

			return line.InsertChunk(chunk, pos);
		}


		// ------------------------------------------------------------------
		// function will delete including pos1 but not including pos2!
		// ------------------------------------------------------------------
		public void DeleteText(TextPosition pos1, TextPosition pos2)
		{
			// Null bounds widen the range to the whole paragraph, from StartPositionOf to
			// EndPositionOf.
			if (pos1 == null)
				pos1 = StartPositionOf();
			if (pos2 == null)
				pos2 = EndPositionOf();

			TextLine line = NthLine(pos1.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.DeleteText");

			if (pos1.LineIdx == pos2.LineIdx)
				line.DeleteText(pos1, pos2);
			else
			{
				// trim, start with pos2 line first
				TextLine line2 = NthLine(pos2.LineIdx);
				if (line2 == null)
					throw new ArgumentException("Bad position in Paragraph.DeletText");
				line.DeleteText(pos1, null);
				if (pos2.LineIdx-pos1.LineIdx > 1)
				{
					for (int nthLine = pos1.LineIdx+1; nthLine < pos2.LineIdx; ++nthLine)
						_lines[nthLine].Dispose();
					_lines.RemoveRange(pos1.LineIdx+1, pos2.LineIdx-(pos1.LineIdx+1));
				}
				line2.DeleteText(null, pos2);
			}
		}


		// ------------------------------------------------------------------
		public void SetTextFormat(TextPosition pos1, TextPosition pos2, TextFormatting format)
		{
			if (pos1 == null)
				pos1 = StartPositionOf();

			// When pos2 equals the position just before the paragraph end, it is widened to the
			// end itself, so formatting the last visible character also reaches the
			// end-of-paragraph chunk.
			if (pos2 == null || pos2 == _textContent.PrevPosition(EndPositionOf()))
				pos2 = EndPositionOf();

			TextLine line = NthLine(pos1.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.SetTextFormat");

			if (pos1.LineIdx == pos2.LineIdx)
				line.SetTextFormat(pos1, pos2, format);
			else
			{
				TextLine line2 = NthLine(pos2.LineIdx);
				if (line2 == null)
					throw new ArgumentException("Bad position in Paragraph.SetTextFormat");
				// Uses the same first, middle and last line split as DeleteText, but nothing is
				// removed; a null bound tells a line to go to its own edge.
				line.SetTextFormat(pos1, null, format);
				for (int nthLine = pos1.LineIdx+1; nthLine < pos2.LineIdx; ++nthLine)
					_lines[nthLine].SetTextFormat(null, null, format);
				line2.SetTextFormat(null, pos2, format);
			}
		}


		// ------------------------------------------------------------------
		public void SetSpeechStyle(TextPosition pos1, TextPosition pos2, PelteMex.Core.SpeechStyle style)
		{
			// Null bounds mean the paragraph start and end; unlike SetTextFormat, a pos2 just
			// before the end is not widened.
			if (pos1 == null)
				pos1 = StartPositionOf();
			if (pos2 == null)
				pos2 = EndPositionOf();

			TextLine line = NthLine(pos1.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.SetSpeechStyle");

			if (pos1.LineIdx == pos2.LineIdx)
				line.SetSpeechStyle(pos1, pos2, style);
			else
			{
				TextLine line2 = NthLine(pos2.LineIdx);
				if (line2 == null)
					throw new ArgumentException("Bad position in Paragraph.SetSpeechStyle");
				line.SetSpeechStyle(pos1, null, style);
				for (int nthLine = pos1.LineIdx+1; nthLine < pos2.LineIdx; ++nthLine)
					_lines[nthLine].SetSpeechStyle(null, null, style);
				line2.SetSpeechStyle(null, pos2, style);
			}
		}


		// ------------------------------------------------------------------
		public void ChangeTextFormatting(TextPosition pos1, TextPosition pos2, TextFormatChange changeType,
			string face, float sz, FontStyle style, Color clr)
		{
			if (pos1 == null)
				pos1 = StartPositionOf();

			// pos2 is widened to the end when the position after it is the paragraph end, so the
			// end-of-paragraph chunk is included. That check runs only when there is owning
			// content.
			if (pos2 == null)
				pos2 = EndPositionOf();
			else if (_textContent != null && _textContent.NextPosition(pos2) == EndPositionOf())
				pos2 = EndPositionOf();

			TextLine line = NthLine(pos1.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.SetTextFormat");

			if (pos1.LineIdx == pos2.LineIdx)
				line.ChangeTextFormatting(pos1, pos2, changeType, face, sz, style, clr);
			else
			{
				TextLine line2 = NthLine(pos2.LineIdx);
				if (line2 == null)
					throw new ArgumentException("Bad position in Paragraph.SetTextFormat");
				line.ChangeTextFormatting(pos1, null, changeType, face, sz, style, clr);
				for (int nthLine = pos1.LineIdx+1; nthLine < pos2.LineIdx; ++nthLine)
					_lines[nthLine].ChangeTextFormatting(null, null, changeType, face, sz, style, clr);
				line2.ChangeTextFormatting(null, pos2, changeType, face, sz, style, clr);
			}
		}


		// ------------------------------------------------------------------
		public void SetParaFormat(ParaFormatting format)
		{
			// don't call this to change justification -- causes wraps
			_formatting = format;
		}


		// ------------------------------------------------------------------
		public void SetBullet(bool doBullet, char bulletChar, out bool wrapped)
		{
			// wrapped reports whether changing the indent rewrapped any lines, and a NoBulletChar
			// request is treated as the default bullet. Turning on an existing bullet only swaps
			// the character. Adding or removing a bullet shifts the indentation by one horizontal
			// tab size, the space where DrawBullet draws it. Turning off a bullet that is not
			// there does nothing.
			wrapped = false;

			if (bulletChar == TextContent.NoBulletChar)
				bulletChar = TextContent.DefaultBulletCharacter;

			if (doBullet && _formatting.HasBullet)
				_formatting.BulletChar = bulletChar;
			else if (doBullet)
			{
				_formatting.BulletChar = bulletChar;
				wrapped = ChangeIndent(OwningContent.HorzTabSize);
			}
			else if (_formatting.HasBullet)
			{
				_formatting.BulletChar = TextContent.NoBulletChar;
				wrapped = ChangeIndent(-OwningContent.HorzTabSize);
			}
		}


		// ------------------------------------------------------------------
		private float MinLineWidth()
		{
			// Returns the smallest allowable width over all lines, or -1 when there are no lines;
			// the -1 start value means "no width seen yet".
			float wd = -1;

			foreach (TextLine line in _lines)
			{
				float lineWd = _textContent.AllowableLineWidth(line);
				if (wd < 0 || lineWd < wd)
					wd = lineWd;
			}

			return wd;
		}


		// ------------------------------------------------------------------
		// Returns true if lines were wrapped
		// ------------------------------------------------------------------
		public bool ChangeIndent(float delta)
		{
			// The new indentation is clamped at zero, so indent 10 with delta -36 becomes 0. If
			// the clamped value equals the current one, nothing is rewrapped and false is
			// returned.
			float newIdent = _formatting.Indentation + delta;
			if (newIdent < 0)
				newIdent = 0;

			if (newIdent == _formatting.Indentation)
				return false;

			_formatting.Indentation = newIdent;
			return WrapFrom(0);
		}


		// ------------------------------------------------------------------
		public char CharacterAt(TextPosition pos)
		{
			// A position outside the line list yields the null character instead of an exception.
			TextLine line = NthLine(pos.LineIdx);
			return line != null ? line.CharacterAt(pos) : (char)0;
		}


		// ------------------------------------------------------------------
		public TextFormatting TextFormatAt(TextPosition pos)
		{
			// A line index out of range gives null rather than throwing.
			TextLine line = NthLine(pos.LineIdx);
			return line != null ? line.TextFormatAt(pos) : null;
		}


		// ------------------------------------------------------------------
		public PelteMex.Core.SpeechStyle SpeechStyleAt(TextPosition pos)
		{
			// A line index out of range gives null rather than throwing.
			TextLine line = NthLine(pos.LineIdx);
			return line != null ? line.SpeechStyleAt(pos) : null;
		}


		// ------------------------------------------------------------------
		public string GetText(TextPosition pos1, TextPosition pos2)
		{
			TextFormatting outFormat;
			PelteMex.Core.SpeechStyle outStyle;
			// Asks for plain text with no previous format or style; the out values are discarded.
			return GetText(null, null, pos1, pos2, GetTextType.Plain, false, false, false, out outFormat, out outStyle);
		}


		// ------------------------------------------------------------------
		public string GetSpeakingText(TextPosition pos1, TextPosition pos2)
		{
			TextFormatting outFormat;
			PelteMex.Core.SpeechStyle outStyle;
			// Speaking text also includes content meant for speech output, such as the pause
			// markup from SilenceChunk, which plain text leaves out.
			return GetText(null, null, pos1, pos2, GetTextType.Speaking, false, false, false, out outFormat, out outStyle);
		}


		// ------------------------------------------------------------------
		public float Draw(AtomDC dc, RectangleF bounds, TextLine startLine, 
			TextLine endLine, List<TextHighlightRange> highlights)
		{
			// Draws the lines from startLine to endLine inclusive, where null means the first or
			// last line. It returns the y just below the last drawn line, or bounds.Y unchanged if
			// either line is not in this paragraph.
			int startLineIdx;
			if (startLine == null)
				startLineIdx = 0; // no begining to this paragraph draw
			else
				startLineIdx = _lines.IndexOf(startLine);
			
			int endLineIdx;
			if (endLine == null)
				endLineIdx = _lines.Count-1;
			else
				endLineIdx = _lines.IndexOf(endLine);
			
			if (startLineIdx < 0 || endLineIdx < 0)
				return bounds.Y;

			int paraIdx = _textContent.Paragraphs.IndexOf(this);

			RectangleF lineRect = bounds;
			for (int lno = startLineIdx; lno <= endLineIdx; ++lno)
			{
				// x is the bounds left edge plus the offset from CalculateLineX; only the
				// paragraph's first line gets the bullet, drawn in the format of that line's first
				// position.
				float horzOffset = CalculateLineX(_lines[lno]);
				lineRect.X = bounds.X+horzOffset;

				// if first line in para, draw bullet
				if (lno == 0 && Formatting.HasBullet)
					DrawBullet(dc, lineRect.X, lineRect.Y, Formatting.BulletChar, TextFormatAt(_lines[lno].StartPositionOf()));

				_lines[lno].Draw(dc, lineRect, highlights);
				lineRect.Y += _lines[lno].GetHeight();
				if (lno == _lines.Count-1)
					lineRect.Y += Formatting.ParaLeading;
				else
					lineRect.Y += Formatting.LineLeading;
			}

			return lineRect.Y;
		}

		
		// ------------------------------------------------------------------
		private void DrawBullet(AtomDC dc, float x, float y, char bulletChar, TextFormatting textFormatting)
		{
			// The bullet sits one tab size left of the line's x; if that would fall left of zero,
			// the bullet is skipped rather than clipped.
			x -= OwningContent.HorzTabSize;	// draw bullet in the hanging tab
			if (x < 0)
				return;

			string bulletString = "";
			bulletString += bulletChar.ToString();

			ContentChunk.DrawString(dc, bulletString, textFormatting.FontDescr,
				textFormatting.TheColor, x, y);
		}
		
		
		// ------------------------------------------------------------------
		public float CalculateLineX(TextLine textLine)
		{
			float minWidth;
			// Returns the justification shift within the width left after indentation, plus the
			// minWidth reported by AllowableLineWidth. For example, max width 400, indentation 40
			// and a centered line of width 200 give (360-200)/2 = 80 plus minWidth. Left and any
			// other justification give no shift, and a line wider than the space gives a negative
			// shift.
			float allowableWidth = _textContent.AllowableLineWidth(textLine, out minWidth);
			float lineWidth = textLine.GetWidth();
			float widthLeft = _maxWidth-Formatting.Indentation;
			float horzOffset;

			switch (Formatting.HorzJust)
			{
				case HorizontalJust.Center:
					horzOffset = (widthLeft-lineWidth)/2.0f;
					break;
				case HorizontalJust.Right:
					horzOffset = widthLeft-lineWidth;
					break;
				default:
					horzOffset = 0;
					break;
			}
			return horzOffset+minWidth;
		}
		
		
		// ------------------------------------------------------------------
		public TextLine GetFirstLine()
		{
			if (_lines.Count == 0)
				return null;
			return _lines[0];
		}


		// ------------------------------------------------------------------
		public TextLine GetLastLine()
		{
			if (_lines.Count == 0)
				return null;
			return _lines[_lines.Count-1];
		}


		// ------------------------------------------------------------------
		public TextLine NthLine(int nth)
		{
			// Returns null rather than throwing; public callers turn that null into an
			// ArgumentException.
			if (nth < 0 || nth >= _lines.Count)
				return null;

			return _lines[nth];
		}


		// ------------------------------------------------------------------
		// Get the paragraph as text from pos1 to pos2. If pos1 is null, start
		// with the first position. If pos2 is null, end with the last
		// position.
		//
		// If gettingMarkup is true, the text contains embedded formatting
		// markup. The routine assumes that the previous format is
		// textFormat, if textFormat is not null, and returns a format string
		// that can be used for previous format in the next call of this
		// function. If textFormat is null, a default format with the
		// text format of the first character is used. The control
		// characters are escaped.
		// ------------------------------------------------------------------
		public string GetText(TextFormatting prevFormat, PelteMex.Core.SpeechStyle prevStyle,
			TextPosition pos1, TextPosition pos2, GetTextType gtType, 
			bool includeFormatting, bool includeCode, bool includeSpeech, out TextFormatting outFormat,
			out PelteMex.Core.SpeechStyle outStyle)
		{
			// Null bounds mean the paragraph start and end, the same as the other range methods.
			if (pos1 == null)
				pos1 = StartPositionOf();
			if (pos2 == null)
				pos2 = EndPositionOf();

			TextLine line1 = NthLine(pos1.LineIdx);
			if (line1 == null)
				throw new ArgumentException("Bad position in Paragraph.GetTextHelper");

			// Set before branching, because the single-line path below hands it straight to
			// GetLineText, which assigns it in every case.
			outFormat = null;

			if (pos1.LineIdx == pos2.LineIdx)
				return GetLineText(line1, prevFormat, prevStyle, pos1, pos2, gtType, includeFormatting, includeCode, includeSpeech, out outFormat, out outStyle);

			TextLine line2 = NthLine(pos2.LineIdx);
			if (line2 == null)
				throw new ArgumentException("Bad position in Paragraph.GetTextHelper");

			// The first line is read from pos1 to its end, middle lines whole, and the last line
			// from its start to pos2. The format and style each line ends with become the previous
			// ones for the next line, so markup only records changes, and the out values end as
			// those of the last line.
			string strData = GetLineText(line1, prevFormat, prevStyle, pos1, null, gtType, includeFormatting, includeCode, includeSpeech, out outFormat, out outStyle);
			prevFormat = outFormat;
			prevStyle = outStyle;
			for (int nthLine = pos1.LineIdx+1; nthLine < pos2.LineIdx; ++nthLine)
			{
				strData += GetLineText(NthLine(nthLine), prevFormat, prevStyle, null, null, gtType, includeFormatting, includeCode, includeSpeech, out outFormat, out outStyle);
				prevFormat = outFormat;
				prevStyle = outStyle;
			}
			strData += GetLineText(line2, prevFormat, prevStyle, null, pos2, gtType, includeFormatting, includeCode, includeSpeech, out outFormat, out outStyle);
			return strData;
		}


		// ------------------------------------------------------------------
		// Prepend formatting to beginning of text if this line takes up the
		// complete paragraph!
		// ------------------------------------------------------------------
		private string GetLineText(TextLine line, TextFormatting prevFormat, PelteMex.Core.SpeechStyle prevStyle,
			TextPosition pos1, TextPosition pos2, GetTextType gtType, 
			bool includeFormatting, bool includeCode, bool includeSpeech, out TextFormatting outFormat,
			out PelteMex.Core.SpeechStyle outStyle)
		{
			// Only the markup types pass the formatting flags and previous format down to the
			// line. Plain returns bare text with null out values, and Speaking passes on only the
			// speech style. Any other type gives an empty string.
			switch (gtType)
			{
				case GetTextType.TextMarkup:
				case GetTextType.DocumentMarkup:
					return line.GetText(prevFormat, prevStyle, pos1, pos2, gtType,
						includeFormatting, includeCode, includeSpeech, out outFormat, out outStyle);
				case GetTextType.Plain:
					outFormat = null;
                    outStyle = null;
					return line.GetText(pos1, pos2);
				case GetTextType.Speaking:
					outFormat = null;
                    return line.GetSpeakingText(pos1, pos2, prevStyle, out outStyle);
			}
			outFormat = null;
            outStyle = null;
			return "";
		}

		
		// ------------------------------------------------------------------
		public TextPosition StartPositionOf()
		{
			if (Lines.Count == 0 || Lines[0].Chunks.Count == 0)
				return null;

			return new TextPosition(_textContent,
				_textContent.Paragraphs.IndexOf(this), 0, 0, 0);
		}


		// ------------------------------------------------------------------
		public TextPosition EndPositionOf()
		{
			// Points at the last chunk position of the last line as reported by GetLastChunkPos,
			// normally the end-of-paragraph chunk. It is null when there are no lines or the last
			// line is empty.
			if (Lines.Count == 0)
				return null;

			TextLine lastLine = _lines[_lines.Count-1];
			if (lastLine.Chunks.Count == 0)
				return null;

			int chunkIdx, CharIdx;
			lastLine.GetLastChunkPos(out chunkIdx, out CharIdx);
			return new TextPosition(_textContent,
				_textContent.Paragraphs.IndexOf(this), _lines.Count-1, chunkIdx, CharIdx);
		}
		

		// ------------------------------------------------------------------
		// The paragraph is split at pos, the character at pos is the first
		// one of the new para
		// ------------------------------------------------------------------
		public Paragraph SplitAt(TextPosition pos)
		{
			TextLine line = NthLine(pos.LineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.SplitAt");

			// Format and style are read before the split, so the new end-of-paragraph chunk on the
			// old line takes them from the character that moves into the new paragraph.
			TextFormatting textFormat = TextFormatAt(pos);
			PelteMex.Core.SpeechStyle speechStyle = SpeechStyleAt(pos);

			TextLine newLine = line.SplitAt(pos);
			line.AppendEndOfPara(textFormat, speechStyle);
			Paragraph newPara = new Paragraph(this, newLine);

			while (_lines.Count > pos.LineIdx+1)
			{
				TextLine ol = _lines[pos.LineIdx+1];
				ol.OwningParagraph = newPara;
				newPara.Lines.Add(ol);
				_lines.RemoveAt(pos.LineIdx+1);
			}

			return newPara;
		}
		

		// ------------------------------------------------------------------
		public void EmbedPositionMarker(TextPosition pos, string name)
		{
			// The marker is stored on the chunk object itself, as a name plus an in-chunk offset,
			// rather than as line and chunk indexes.
			ContentChunk chunk = ChunkAtPosition(pos);
			if (chunk == null)
				throw new ArgumentException("Bad position in Paragraph.ChunkAtPosition");

			chunk.MarkerName = name;
			chunk.MarkerIndex = pos.InChunkIdx;
		}
	

		// ------------------------------------------------------------------
		public TextPosition ExtractPositionMarker(string name)
		{
			// Takes the first chunk in line and chunk order that carries the name, then clears the
			// name so the marker can be extracted only once; MarkerIndex is left as it is.
			ContentChunk chunk = ChunkFromMarkerName(name);
			if (chunk == null)
				return null;

			TextPosition pos = new TextPosition(chunk, chunk.MarkerIndex);
			chunk.MarkerName = null;
			return pos;
		}


		// ------------------------------------------------------------------
		// Recompute all wrapping information etc. when paragraph space has
		// changed
		// ------------------------------------------------------------------
		public void Resize(float newWd)
		{
			_maxWidth = newWd;
			// A width change affects every line, so the whole paragraph is rebuilt rather than
			// rewrapped from a single line.
			RewrapAll();
		}


		// ------------------------------------------------------------------
		public void RewrapAll()
		{
			for (int i = 1; i < _lines.Count; ++i)
				_lines[0].AppendLine(_lines[i]);
			if (_lines.Count > 1)
				_lines.RemoveRange(1, _lines.Count-1);
			WrapFrom(0);
		}


		// ------------------------------------------------------------------
		public void Resymbolate(bool refetchSymbol)
		{
			int firstLineChanged = -1;
			for (int i = 0; i < _lines.Count; ++i)
			{
				// Every line is resymbolated, even after one reports a change; firstLineChanged
				// only records that some line changed, and any change triggers a full rewrap.
				if (_lines[i].Resymbolate(refetchSymbol) && firstLineChanged < 0)
					firstLineChanged = i;
			}

			if (firstLineChanged >= 0)
			{
				RewrapAll();
			}
		}


		// ------------------------------------------------------------------
		public bool WrapFrom(int lineIdx)
		{
			// Returns true if any line was joined, split or had text pulled up from below. NoWrap
			// on the owning content turns wrapping off completely.
			if (_textContent.NoWrap)
				return false;

			TextLine line = NthLine(lineIdx);
			if (line == null)
				throw new ArgumentException("Bad position in Paragraph.WrapFrom");

			// first try to merge current line with next text line if they will fit
			bool changed = TryJoinWithNext(lineIdx);

			// get new line width
			float width = line.GetWidth();
			// width normally carries the leftover width after a split onto the next pass. After a
			// pull-up step, the next line's width is measured fresh instead.
			bool lookForwardAndWrapUp = false;
			while (lineIdx < _lines.Count)
			{
				line = NthLine(lineIdx);
				if (line == null)
					break;

				// look forward and wrap up text if looking forward
				if (lookForwardAndWrapUp)
					width = line.GetWidth();

				float maxWidth = _textContent.AllowableLineWidth(line);

				// A line that is too wide and can be split has its tail cut off into a new line
				// right after it, and width minus the kept part estimates the new line's width.
				// For example, width 500 with max 400 and a kept part of 380 leaves 120, which is
				// checked on the next pass.
				if (width > maxWidth && line.CanSplit())
				{
					// line is too long, so split it, inserting a new chunk
					TextLine newLine = line.SplitAt(maxWidth);
					if (newLine == null)
						break;
					lineIdx++;
					_lines.Insert(lineIdx, newLine);
					width -= line.GetWidth();
					lookForwardAndWrapUp = false;
					changed = true;
				}
				else if (lineIdx == _lines.Count-1)
					break; // No more lines, so don't do anything
				else if (width < maxWidth)
				{
					// line fits, try to bring stuff up from line below
					float space = maxWidth-width;
					// The following line gives up as much text as fits in the free space. If that
					// empties it, it is removed, so the index step then lands on the line that
					// came after it.
					TextLine nextLine = _lines[lineIdx+1];
					// If line below is text, try to wrap text up
					TextLine reWrappedLine = nextLine.TryWrappingUp(space);
					lookForwardAndWrapUp = true;
					if (reWrappedLine != null) // Wrapped Text successfully
					{
						line.AppendLine(reWrappedLine);
						if (nextLine.Chunks.Count == 0) // removed stuff from next line, remove if empty
							_lines.RemoveAt(lineIdx+1);
						changed = true;
					}
					lineIdx++; // Get ready for next line
				}
				else
					lineIdx++;
			}

			return changed;
		}


		// ------------------------------------------------------------------
		// See if this text line and next one can be combined, if so, do it
		// ------------------------------------------------------------------
		private bool TryJoinWithNext(int idx)
		{
			// Joins a line with the next only when the line ends with a real text chunk, the next
			// starts with one, and there is no space on either side of the join, as with a word
			// broken across the two lines. The last line and lines with no chunks are never
			// joined.
			if (idx >= _lines.Count-1)
				return false; 
				// if last line, don't combine with next

			TextLine line1 = _lines[idx];
			TextLine line2 = _lines[idx+1];

			int chunkCount = line1.Chunks.Count;
			if (line1 == null || chunkCount == 0 || line2.Chunks.Count == 0 ||
				!TextContent.IsReallyTextChunk(line1.Chunks[chunkCount-1]) ||
				!TextContent.IsReallyTextChunk(line2.Chunks[0]))
				return false;

			TextChunk tChunk1 = (TextChunk) line1.Chunks[chunkCount-1];
			TextChunk tChunk2 = (TextChunk) line2.Chunks[0];

			if (tChunk1.EndsWithSpace() ||
				tChunk2.StartsWithSpace())
				return false;

			line1.AppendLine(line2);
			_lines.RemoveAt(idx+1);
			return true;
		}


		// ------------------------------------------------------------------
		private ContentChunk ChunkAtPosition(TextPosition pos)
		{
			TextLine line = NthLine(pos.LineIdx);
			// A line index out of range gives null, which EmbedPositionMarker turns into an
			// exception.
			return line != null ? line.NthChunk(pos.ChunkIdx) : null;
		}


		// ------------------------------------------------------------------
		private ContentChunk ChunkFromMarkerName(string name)
		{
			// Returns the first chunk with that marker name, searching in line and chunk order.
			for (int nthLine = 0; nthLine < Lines.Count; ++nthLine)
			{
				TextLine line = _lines[nthLine];
				for (int nthChunk = 0; nthChunk < line.Chunks.Count; ++nthChunk)
				{
					ContentChunk chunk = line.Chunks[nthChunk];
					if (chunk.MarkerName != null && chunk.MarkerName == name)
						return chunk;
				}
			}
			return null;
		}


		// ------------------------------------------------------------------
		internal void RemoveEndPara()	// event handling will prohibit call if
		{								// we are the last para!
			// Removes the final chunk only when it is an end-of-paragraph chunk; otherwise the
			// paragraph is left unchanged.
			if (_lines.Count > 0)
			{
				TextLine line = _lines[Lines.Count-1];
				if (line.Chunks.Count > 0 && line.Chunks[line.Chunks.Count-1] is EndOfParaChunk)
					line.Chunks.RemoveAt(line.Chunks.Count-1);
			}
		}


		// ------------------------------------------------------------------
		internal EndOfParaChunk GetEndChunk()
		{
			if (_lines.Count > 0)
			{
				TextLine line = _lines[Lines.Count-1];
				// The as-cast yields null when the final chunk is some other kind.
				if (line.Chunks.Count > 0)
					return line.Chunks[line.Chunks.Count-1] as EndOfParaChunk;
			}
			return null;
		}


		// ------------------------------------------------------------------
		internal void SetEndParaFormat(TextFormatting format, PelteMex.Core.SpeechStyle style)
		{
			EndOfParaChunk chunk = GetEndChunk();
			if (chunk != null)
			{
				// A null format keeps the existing one, but the style is assigned in every case,
				// even when it is null.
				if (format != null)
					chunk.TextFormat = format;
				chunk.TheSpeechStyle = style;
			}
		}


		// ------------------------------------------------------------------
		public int CharOffsetOf(TextPosition pos)
		{
			int idx = 0;
			for (int lineIdx = 0; lineIdx < _lines.Count; ++lineIdx)
			{
				TextLine tline = _lines[lineIdx];
				for (int chunkIdx = 0; chunkIdx < tline.Chunks.Count; ++chunkIdx)
				{
					if (lineIdx == pos.LineIdx && chunkIdx == pos.ChunkIdx)
						return idx + pos.InChunkIdx;
					idx += tline.Chunks[chunkIdx].LastIndex()+1;
				}
			}
			return idx;
		}


		// ------------------------------------------------------------------
		public TextPosition PositionFromOffset(int posOffset)
		{
			// The reverse of CharOffsetOf: the first chunk whose last index, counted from the
			// paragraph start, reaches the offset holds it. For example, offset 6 with chunks of
			// lengths 5 and 3 gives chunk 1, offset 1. An offset past the end returns null.
			int idx = 0;
			for (int lineIdx = 0; lineIdx < _lines.Count; ++lineIdx)
			{
				TextLine tline = _lines[lineIdx];
				for (int chunkIdx = 0; chunkIdx < tline.Chunks.Count; ++chunkIdx)
				{
					ContentChunk chunk = tline.Chunks[chunkIdx];
					if (idx + chunk.LastIndex() >= posOffset)
						return new TextPosition(_textContent,
							_textContent.Paragraphs.IndexOf(this), lineIdx, chunkIdx,
							posOffset - idx);
					idx += tline.Chunks[chunkIdx].LastIndex()+1;
				}
			}
			return null;
		}


		// ------------------------------------------------------------------
		internal bool IsEmpty()
		{
			// A single line that holds nothing, or only the end-of-paragraph chunk, counts as
			// empty; any second line makes the paragraph non-empty.
			if (_lines.Count == 0)
				return true;

			if (_lines.Count > 1)
				return false;

			TextLine line = _lines[0];
			if (line.Chunks.Count == 0 || (line.Chunks.Count == 1
				&& line.Chunks[0] is EndOfParaChunk))
				return true;

			return false;
		}


		// ------------------------------------------------------------------
		// Find and return next match as startMatch:endMatch inclusive positions
		// ------------------------------------------------------------------
		internal bool Find(string srchText, bool bMatchCase, TextPosition startPos, TextPosition endPos,
			out TextPosition startMatch, out TextPosition endMatch)
		{
			// Searches the plain text between the bounds. Without bMatchCase only the paragraph
			// text is lowercased, so srchText must already be lowercase to match. The string index
			// of the first match is then mapped back to chunk positions.
			if (startPos == null)
				startPos = this.StartPositionOf();
			if (endPos == null)
				endPos = this.EndPositionOf();

			string str = this.GetText(startPos, endPos);

			if (!bMatchCase)
				str = str.ToLower();

			int matchIdx = str.IndexOf(srchText);
			if (matchIdx < 0)
			{
				startMatch = null;
				endMatch = null;
				return false;
			}

			GetMatchPositions(startPos, matchIdx, srchText.Length, out startMatch, out endMatch);
			return true;
		}


		// ------------------------------------------------------------------
		// Given starting position and index and length, compute 
		// ------------------------------------------------------------------
		private void GetMatchPositions(TextPosition startPos, int idx, int len,
			out TextPosition startMatch, out TextPosition endMatch)
		{
			// Since changing chunks and only changing format not delimited by quotes,
			// some text chunks may be empty -- only contain formatting
			int startIdx = -startPos.InChunkIdx;
			// startIdx is the string index where the current chunk's text begins. Starting at
			// minus the in-chunk offset places the skipped start of the first chunk before index
			// 0. For example, a start at offset 3 of a 10-character chunk with match index 2 gives
			// -3+10 > 2, so the match starts at in-chunk index 2-(-3) = 5.
			startMatch = null;
			for (int nthLine = startPos.LineIdx; nthLine < _lines.Count; ++nthLine)
			{
				TextLine line = NthLine(nthLine);
				for (int nthChunk = (nthLine == startPos.LineIdx ? startPos.ChunkIdx : 0);
					nthChunk < line.Chunks.Count; ++nthChunk)
				{
					// Note: use false for speaking text, since GetText() is also so used,
					// to compute indexes!
					ContentChunk chunk = line.NthChunk(nthChunk);
					// Uses the same plain chunk text that GetText builds the search string from,
					// so indexes line up; a chunk with empty text adds nothing to startIdx.
					string chunkText = chunk.GetText(-1, -1);
					if (chunkText != null)
					{
						int chunkLen = chunkText.Length;
						// The start lies in the first chunk whose text runs past idx, and the end
						// in the first chunk that holds the last matched character, idx+len-1,
						// inclusive. A non-text chunk can only give offset 0.
						if (startMatch == null && startIdx+chunkLen > idx)
						{
							int startPosInChunkIdx;
							if (chunk is TextChunk)
								startPosInChunkIdx = idx-startIdx;
							else
								startPosInChunkIdx = 0; // non-text, can only be "zero"
							startMatch = new TextPosition(_textContent,
								_textContent.Paragraphs.IndexOf(this), nthLine, nthChunk, startPosInChunkIdx);
						}
						if (startIdx+chunkLen >= idx+len)
						{
							int endPosInChunkIdx;
							if (chunk is TextChunk)
								endPosInChunkIdx = (idx+(len-1))-startIdx;
							else
								endPosInChunkIdx = 0; // non-text, can only be "zero"
							endMatch = new TextPosition(_textContent,
								_textContent.Paragraphs.IndexOf(this), nthLine, nthChunk, endPosInChunkIdx);
							return;
						}
						startIdx += chunkLen;
					}
				}
			}
			// If the lines run out first, endMatch is null while startMatch may already be set.
			endMatch = null;
			return;
		}
			

		// ------------------------------------------------------------------
		~Paragraph()
		{
			// The finalizer only marks the paragraph disposed; the lines are disposed only through
			// Dispose().
			Dispose(false);
		}


		// ------------------------------------------------------------------
		public void Dispose()
		{
			Dispose(true);
            GC.SuppressFinalize(this);
		}


		// ------------------------------------------------------------------
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// Disposes each non-null line, then clears the list; setting Capacity to 0
					// also frees its storage.
					for (int lineNo = 0; lineNo < _lines.Count; ++lineNo)
					{
						if (_lines[lineNo] != null)
							_lines[lineNo].Dispose();
					}

					_lines.Clear();
					_lines.Capacity = 0;
				}
				_disposed = true;
			}
		}

		
		// ------------------------------------------------------------------
		// This function marks the end of a paragraph.
		//
		// This function appends an (empty) text chunk at the end, so that
		// the text formatting can use this run as user-definable to
		// change text font, etc.
		// ------------------------------------------------------------------
		internal void AppendEndPara(TextFormatting tf, PelteMex.Core.SpeechStyle style)
		{
			if (_lines == null || _lines.Count == 0)
			{
				if (_lines == null)
					_lines = new List<TextLine>();
				_lines.Add(new TextLine(this, ""));
			}

			_lines[0].AppendEndOfPara(tf, style);
		}
	}
}
