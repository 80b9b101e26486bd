using System.Collections.Generic;
using PelteMex.Core;

namespace PelteMex.Atom
{
	/// <summary>
	/// A content chunk representing a tab stop.
	/// </summary>
	public class TabChunk : ContentChunk
	{
		#region CONSTRUCTION
		public static string EncodeMarkup()
		{
			return "{:t}";
		}

		public TabChunk (TextLine line, TextFormatting format, SpeechStyle style) : base (line, format, style)
		{}
		public override ContentChunk DeepCopyOf () {
			return new TabChunk(_parentTextLine, new TextFormatting (_format), SpeechStyle.Copy (_speechStyle));
		}
		#endregion
		#region OVERRIDES

		/// <summary>
		/// Tab width is 0; the layout of the surrounding text supplies the actual gap.
		/// </summary>
		public override float GetWidth()
		{
			/* tab stop has no explicit width; we depend on alignments of surrounding
			 * text to work out. */
			return 0;
		}
		public override float GetHeight(out float descent)
		{
			/* min height for normal font */
			AtomDC	dc = OwnerDC;

			// A sample glyph gives the normal line height for the font, so a line holding only a
			// tab still has height.
			if (dc != null)
				return MeasureDisplayStringHeight (dc, "$", _format.FontDescr, out descent);

			// With no drawing context, report no size rather than failing.
			descent = 0;
			return 0;
		}
		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2)
		{
			if (includeFormatting)
				return _format.GetMarkup(prevFormat) + "{:t}";
			else
				return "{:t}";
		}
		public override string GetText(int pos1, int pos2)
		{
			// Always a single tab, whatever range is asked for.
			return "\t";
		}

		/// <summary>
		/// Draw the highlights only; tab is supposed to be blank space, as in a group box.
		/// </summary>
		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights)
		{
			// Nothing is drawn but highlights, so a selected tab still shows.
			DrawHighlights (HighlightDrawTime.All, dc, highlights, x, y);
		}

		#endregion
	}
}
