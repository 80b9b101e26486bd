/*
 * Abstract base for every piece of content on a text line. It holds the owning line, formatting,
 * speech style and marker data, and reaches the text content and its device context by walking
 * line, paragraph and content. Subclasses supply width, height, marked-up text, plain text and
 * drawing, while the base returns fixed "nothing here" answers for splitting, editing, resizing
 * and indexing. Shared static helpers measure and draw strings with GDI+ under one unwrapped
 * typographic format. The FontDescr overloads retry once after rebuilding the font when a
 * measurement comes back as the error marker.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

using PelteMex.Core;


namespace PelteMex.Atom
{
	//This class represents a content element of a textbox.
	//e.g. a piece of text
	public abstract class ContentChunk : IDisposable
	{
		protected TextLine				_parentTextLine;
		protected TextFormatting		_format;
		protected PelteMex.Core.SpeechStyle	_speechStyle;
		protected string				_markerName;
		protected int					_markerIndex;

		public string MarkerName
		{
			get { return _markerName; }
			set { _markerName = value; }
		}

		public int MarkerIndex
		{
			get { return _markerIndex; }
			set { _markerIndex = value; }
		}

		public TextLine OwningLine
		{
			get { return _parentTextLine; }
			set { _parentTextLine = value; }
		}

		/// <summary>
		/// Returns null if the line, its paragraph or the paragraph's content is missing, so a
		/// detached chunk gets null here. OwnerDC, IsChunkEnabled and GetAdjustedColor handle that
		/// null.
		/// </summary>
		public TextContent OwningTextContent
		{
			get 
			{ 
				return (OwningLine == null || OwningLine.OwningParagraph == null) ? null :
					OwningLine.OwningParagraph.OwningContent;
			}
		}

		public virtual TextFormatting TextFormat
		{
			get { return _format; }
			set { _format = value; }
		}

		/// <summary>
		/// Null while the chunk has no owning content. The subclass GetHeight methods shown treat a
		/// null DC as having no font to measure with.
		/// </summary>
		public AtomDC OwnerDC
		{
			get
			{
				TextContent tc = OwningTextContent;
				return tc == null ? null : tc.DC;
			}
		}

		public virtual SpeechStyle TheSpeechStyle
		{
			get { return _speechStyle; }
			set { _speechStyle = value; }
		}

		/// <summary>
		/// Being private, this blocks parameterless construction, so every subclass must chain to
		/// the constructor that takes a line, format and style.
		/// </summary>
		private ContentChunk() { }

		public ContentChunk(TextLine line, TextFormatting format, SpeechStyle style)
		{
			_parentTextLine	= line;
			_format			= format;
			_speechStyle	= style;
		}

		/// <summary>
		/// Shorthand for callers that need only the height. The descent is thrown away.
		/// </summary>
		public float GetHeight() { float a; return GetHeight(out a) ;}

		/// <summary>
		/// Selectable means clickable content, such as an image.
		/// </summary>
		public virtual bool IsSelectable() { return false; }			//e.i. clickable content, like an StImage

		public virtual bool CanSplit() { return false; }
		/// <summary>
		/// Defaults to the general split answer, so a subclass overrides this only when splitting
		/// for a format change differs from other splits.
		/// </summary>
		public virtual bool CanSplitForFormat() { return this.CanSplit(); }
		public virtual bool CanEvaluate() { return false; }
		public virtual void Evaluate() {}
		public virtual int LastIndex() { return 0; }

		public abstract ContentChunk DeepCopyOf();
		
		/// <summary>
		/// Both split overloads return null by default, which matches CanSplit returning false.
		/// </summary>
		public virtual ContentChunk SplitAt(float maxWd) { return null; }
		public virtual ContentChunk SplitAt(TextPosition pos) { return null; }
		public virtual bool IsEndSentenceChunk() { return false; }
		
		public virtual bool Resymbolate(bool refetchSymbol) { return false; }

		/// <summary>
		/// Content with no characters reports character 0, index 0 and x offset 0 for every
		/// position.
		/// </summary>
		public virtual char CharacterAt(int idx) { return (char) 0; }
		public virtual int IndexFromX(float x) { return 0; }
		public virtual float XFromIndex(int idx) { return 0; }
		public virtual void DeleteText(int startIdx, int endIdx) {}
		public virtual bool CanResize() { return false; }
		public virtual void DrawTo(AtomDC dc, RectangleF r) {}
		public virtual void Resize(float wd, float hgt) {}
		public virtual void SuppressDraw(bool doSuppress) {}


		public abstract float GetWidth();
		public abstract float GetHeight(out float descent);

		public abstract string GetMarkedUpText(TextFormatting format, bool includeFormatting, int pos1, int pos2);

		public abstract string GetText(int pos1, int pos2);

		//Draws the chunk
		//x and y are upper left
		public abstract void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights);

		/// <summary>
		/// Speech reads the plain text unless a subclass supplies its own spoken form.
		/// </summary>
		public virtual string GetSpeakingText(int pos1, int pos2) { return GetText(pos1, pos2); }


		/// <summary>
		/// A chunk with no owning content or owner counts as enabled.
		/// </summary>
		public bool IsChunkEnabled()
		{
			return OwningTextContent == null || OwningTextContent.Owner == null || OwningTextContent.Owner.Enabled;
		}

		/// <summary>
		/// With no owner to adjust against, the color is returned unchanged.
		/// </summary>
		public Color GetAdjustedColor(Color color)
		{
			return (OwningTextContent == null || OwningTextContent.Owner == null) ? 
				color : OwningTextContent.Owner.GetAdjustedColor(color);
		}

		public virtual void DrawBackground(AtomDC dc, float x, float y, ref SolidBrush drawBrush)
		{
			// A fully transparent background skips the fill.
			if (_format.BackgroundColor.A == 0)
				return;

			// The caller's brush is created only when null and recolored only when its ARGB
			// differs. It goes back through ref so the same brush can serve the next chunk.
			Color adjColor	= GetAdjustedColor(_format.BackgroundColor);
			if (drawBrush == null)
				drawBrush = new SolidBrush(adjColor);
			else if (drawBrush.Color.ToArgb() != adjColor.ToArgb())
				drawBrush.Color	= adjColor;

			float d;
			dc.Graphics.FillRectangle(drawBrush, x, y, this.GetWidth(), this.GetHeight(out d));
		}

		internal void DrawHighlights (HighlightDrawTime drawTime, AtomDC dc, List<TextHighlightRange> highlights, float x, float y)
		{
			DrawHighlights(drawTime, dc, highlights, x, y, null, 0, 0, null);
		}

		/// <summary>
		/// The text, index, length and font are handed unchanged to each highlight's Draw. The
		/// short overload passes null, 0, 0 and null for them.
		/// </summary>
		internal void DrawHighlights (HighlightDrawTime drawTime, AtomDC dc, List<TextHighlightRange> highlights, float x, float y, string text, int idx, int len, Font font)
		{
			if (highlights == null)
				return;

			foreach (TextHighlightRange highlight in highlights)
			{
				int startIndex, ptsToDraw;
				if (highlight.IntersectsChunk(drawTime, this, out startIndex, out ptsToDraw))
				{
					float txtHeight;
					// Each highlight covers the chunk's full width and height.
					highlight.Draw(dc, x, y, this.GetWidth(), this.GetHeight(out txtHeight), text, idx, len, font);
				}
			}
		}

		/// <summary>
		/// Uses the shared TextContent highlight color and disposes the brush on each call.
		/// </summary>
		public static void HighlightRectangle(AtomDC dc, float x, float y, float width, float height)
		{
			SolidBrush brush = new SolidBrush(TextContent.HighlightColor);
			dc.Graphics.FillRectangle(brush, new RectangleF(x, y, width, height));
			brush.Dispose();
		}

		protected Font MakeFont()
		{
			FontDescr descr;
			return this.MakeFont(out descr);
		}
		/// <summary>
		/// Builds a new FontDescr from the format's name, size and style instead of using the
		/// format's own descriptor object.
		/// </summary>
		protected Font MakeFont(out FontDescr descr)
		{
			descr = new FontDescr(_format.FontDescr.Name, _format.FontDescr.PtSize, 
				_format.FontDescr.Style);
			return descr.GetFont();
		}

		//Generic measurements functions
		private const float FontDimensionError = 10000;

		/// <summary>
		/// The Font overloads do no retry. A measuring failure reaches the caller as 10000 in every
		/// output.
		/// </summary>
		public static float MeasureDisplayStringWidth(AtomDC dc, string text, Font font)
		{
			float wd, hgt, descent;
			ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);
			return wd;
		}

		public static float MeasureDisplayStringWidth(AtomDC dc, string text, FontDescr descr)
		{
			float wd, hgt, descent;
			Font font = descr.GetFont();

			ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);

			// When the marker is seen, the cached font is rebuilt and measured once more. A second
			// failure returns the marker.
			if (wd == FontDimensionError && descent == FontDimensionError)
			{
				descr.ResetFont();
				font = descr.GetFont();
				ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);
			}
			return wd;
		}

		public static float MeasureDisplayStringHeight(AtomDC dc, string text, Font font, out float descent)
		{
			float wd, hgt;
			ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);
			return hgt;
		}

		public static float MeasureDisplayStringHeight(AtomDC dc, string text, FontDescr descr, out float descent)
		{
			float wd, hgt;
			Font font = descr.GetFont();
			ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);
			if (wd == FontDimensionError && descent == FontDimensionError)
			{
				descr.ResetFont();
				font = descr.GetFont();
				ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);
			}
			return hgt;
		}

		/// <summary>
		/// Same one-time rebuild-and-remeasure as the width and height overloads, but all three
		/// values are returned.
		/// </summary>
		public static void MeasureDisplayString(AtomDC dc, string text, FontDescr descr,
								out float wd, out float hgt, out float descent)
		{
			ContentChunk.MeasureDisplayString(dc, text, descr.GetFont(), out wd, out hgt, out descent);
			if (wd == FontDimensionError && descent == FontDimensionError)
			{
				descr.ResetFont();
				Font font = descr.GetFont();
				ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out descent);
			}
		}

		public static void MeasureDisplayString(AtomDC dc, string text, Font font,
											out float wd, out float hgt, out float descent)
		{
			// All outputs are zeroed first, so every early return below reports zero.
			descent = wd = hgt = 0;
			// Null or empty text, or no device context, measures as zero in every dimension.
			if (dc == null || text == null || text.Length == 0)
				return;

			TextRenderingHint rendHint	= dc.Graphics.TextRenderingHint;
			// Measuring uses antialiasing, the same as DrawString, so that widths match what is
			// drawn.
			dc.Graphics.TextRenderingHint 
										= TextRenderingHint.AntiAlias;

			// A single range covering the whole string yields one region, whose bounds are the
			// string's box.
			CharacterRange[] ranges		= { new CharacterRange(0, text.Length) };
			// The format is adjusted here with trailing spaces measured and no wrapping, so a line
			// of spaces still has a width.
			StringFormat wideSf			= StringFormat.GenericTypographic;
			wideSf.LineAlignment		= StringAlignment.Near;
			wideSf.Alignment			= StringAlignment.Near;
			wideSf.Trimming				= StringTrimming.None;
			wideSf.FormatFlags			=
										  StringFormatFlags.MeasureTrailingSpaces |
										  StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			wideSf.SetMeasurableCharacterRanges(ranges);

			Region[] stringRegion		= null;
			// Each side of the layout box equals FontDimensionError, so the number that marks a
			// failure is also the size of the measuring area.
			RectangleF bogusRect		= new RectangleF(0,0,FontDimensionError, FontDimensionError);
			try
			{
				stringRegion				= dc.Graphics.MeasureCharacterRanges(text, font, bogusRect, wideSf);
			}
			catch (ArgumentException)
			{
				// Width and descent are the values the FontDescr overloads test to detect this
				// failure.
				descent = hgt = wd = FontDimensionError;
				return;
			}
			// A null result leaves every output at the zero set above.
			if (stringRegion == null)
				return;


			// Only index 0 is read because exactly one range was registered.
			RectangleF rect				= stringRegion[0].GetBounds(dc.Graphics);

			// Regular-style metrics are used whatever the font's actual style is.
			float c						= font.FontFamily.GetCellDescent(FontStyle.Regular);
			// The descent comes from font metrics in em units, scaled to the font size. For
			// example, size 12, cell descent 434 and em height 2048 give about 2.54.
			descent						= font.Size * c / font.FontFamily.GetEmHeight(FontStyle.Regular);
			// The hint is restored only on this path. The early returns above leave antialiasing
			// switched on.
			dc.Graphics.TextRenderingHint
										= rendHint;

			// Width and height come from the measured glyph region, but the descent comes from
			// font metrics, so the two may not agree exactly.
			wd							= rect.Width;
			hgt							= rect.Height;
		}

		/// <summary>
		/// Puts a backslash before single and double quotes so that the value fits inside the
		/// quoted markup. A null string throws.
		/// </summary>
		protected static string EscapeQuotes(string code)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < code.Length; i++)
			{
				if (code[i] == '\"' || code[i] == '\'')
					sb.Append('\\');
				sb.Append(code[i]);
			}
			return sb.ToString();
		}

		protected void DrawChunkImage(AtomDC dc, Image image, float x, float y, float wd, float hgt)
		{
			Graphics graphics = dc.Graphics;
			if (image == null)
				return;

			if (this.IsChunkEnabled())
			{
				// Use nearest neighbor scaling if possible. It looks better
				if (graphics.InterpolationMode != InterpolationMode.NearestNeighbor)
				{
					// Nearest-neighbour scaling is used for this draw only, then the caller's mode
					// is restored.
					InterpolationMode mode	= graphics.InterpolationMode;
					graphics.InterpolationMode
										= InterpolationMode.NearestNeighbor;
					graphics.DrawImage(image, x, y, wd, hgt);
					graphics.InterpolationMode = mode;
				}
				else
					graphics.DrawImage(image, x, y, wd, hgt);
			}
			else
			{
				// Disabled chunks draw through Atom.DrawDisabledImage, with the float rectangle
				// rounded to whole pixels, so x 10.4 becomes 10.
				Atom.DrawDisabledImage(dc, image, Rectangle.Round(new RectangleF(x, y, wd, hgt)));
			}
		}

		public static void DrawString(AtomDC dc, string text, FontDescr descr, Color txtColor, float x, float y)
		{
			ContentChunk.DrawString(dc, text, descr.GetFont(), txtColor, x, y);
		}

		public static void DrawString(AtomDC dc, string text, Font font, Color txtColor, float x, float y)
		{
            float dummy1, wd, hgt;

			// Null or empty text, or no device context, draws nothing.
			if (dc == null || string.IsNullOrEmpty(text))
				return;

			// The layout rectangle takes the measured size, and NoClip keeps glyph overhang
			// visible.
			ContentChunk.MeasureDisplayString(dc, text, font, out wd, out hgt, out dummy1);

			SolidBrush txtBrush =  new SolidBrush(txtColor);

			StringFormat sf		= StringFormat.GenericTypographic;
			sf.Alignment		= StringAlignment.Near;
			sf.LineAlignment	= StringAlignment.Near;
			sf.Trimming			= StringTrimming.None;
			sf.FormatFlags		=
								  StringFormatFlags.MeasureTrailingSpaces |
								  StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

			TextRenderingHint origHint	= dc.Graphics.TextRenderingHint;
			dc.Graphics.TextRenderingHint 
										= TextRenderingHint.AntiAlias;
			try
			{
				// An ArgumentException from GDI+ is swallowed, so that string is simply not drawn.
				// The finally block restores the hint and disposes the brush on both paths.
				dc.Graphics.DrawString(text, font, txtBrush, new RectangleF(x, y, wd, hgt), sf);
			}
			catch (ArgumentException)
			{
			}
			finally
			{
				dc.Graphics.TextRenderingHint = origHint;
				txtBrush.Dispose();
			}
		}

		//**********Methods that control chunky scrolling
		internal virtual void DrawFrom(AtomDC dc, float x, float y, float wd, int idx)
		{
			// By default the start index is ignored, and the whole chunk is drawn with no
			// highlights.
			this.Draw(dc, x, y, wd, null);
		}

		#region IDisposable Members

		~ContentChunk()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only sets the flag, so calling it again has no effect. The finalizer reaches it with
		/// disposing set to false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				_disposed	= true;
			}
		}

		bool _disposed;
		#endregion
	}
}
