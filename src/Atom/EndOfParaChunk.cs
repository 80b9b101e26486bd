/*
 * Marks the end of a paragraph with a zero-width chunk that holds no text and draws nothing. It
 * contributes only a line height and its formatting to markup. The height is measured from a
 * single character in the current font and cached until TextFormat is set again.
 */
using System.Collections.Generic;
using PelteMex.WinControls;
using PelteMex.Core;

namespace PelteMex.Atom
{
	//***********************End of paragraph chunks**********************//
	public class EndOfParaChunk : ContentChunk
	{
		public override TextFormatting TextFormat
		{
			get { return base.TextFormat; }
			set
			{
				base.TextFormat = value;
				// A negative value marks the cache as stale, so the next GetHeight measures again
				// with the new font.
				_cachedHeight	= -1;
			}
		}

		float _cachedHeight;
		float _cachedDescent;

		public EndOfParaChunk(TextLine line, TextFormatting format, SpeechStyle style)
			: base(line, format, style) {
				_cachedHeight	= -1;
		}

		public override ContentChunk DeepCopyOf()
		{
			return new EndOfParaChunk(_parentTextLine, new TextFormatting(_format), PelteMex.Core.SpeechStyle.Copy(_speechStyle));
		}
		public override float GetWidth()
		{
			return 0;
		}
		public override float GetHeight(out float descent)
		{
			AtomDC dc				= this.OwnerDC;
			if (dc == null)
			{
				descent				= 0;
				return 0;
			}

			// Measured only once per format; without a device context, 0 is returned and nothing
			// is cached.
			if (_cachedHeight < 0)
				_cachedHeight		= MeasureDisplayStringHeight(dc, "$", _format.FontDescr, out _cachedDescent);

			descent					= _cachedDescent;
			return _cachedHeight;
		}

		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2)
		{
			// Formatting is emitted so that a format change at the paragraph end survives in the
			// markup.
			if (includeFormatting)
				return _format.GetMarkup(prevFormat);

			return "";
		}
		public override string GetText(int pos1, int pos2)
		{
			return "";	// end of line characters do not actually reside in text boxes
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights)
		{
		}
	}
}
