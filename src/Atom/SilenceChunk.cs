/*
 * Represents a timed pause inside a line of text. On screen it draws a bracketed label giving the
 * pause length in seconds. In markup and speaking text it emits a silence tag carrying the
 * milliseconds, while in plain text it adds nothing. Width, height and drawing all measure the
 * same label in the chunk's font, and the background brush is released on disposal.
 */
namespace PelteMex.Atom
{
	using System.Collections.Generic;
	using System.Drawing;

	using PelteMex.Core;

	// ------------------------------------------------------------------
	public class SilenceChunk : ContentChunk
	{
		private int				_msecs;
		private string			_text;
		private SolidBrush		_drawBrush;
		private bool			_disposed;


		// ---- getters / setters
		public int Milliseconds
		{
			get { return _msecs; }
			set 
			{
				// Setting the value also rebuilds the display label, so the label always matches
				// the stored milliseconds.
				this._msecs = value;
				// Seconds with one decimal, so 1500 ms gives the label [Pause(1.5s)] and 2000 ms
				// gives [Pause(2.0s)].
				string strSecs = string.Format("{0:0.0}s)]", value/1000.0);
				_text = "[Pause(" + strSecs;
			}
		}

		
		// ------------------------------------------------------------------
		public static string EncodeMarkup(int msecs)
		{
			// For example, 1500 gives {:silence=1500}; both markup and speaking text use this tag.
			return "{:silence=" + msecs + "}";
		}


		// ------------------------------------------------------------------
		public SilenceChunk(TextLine line, TextFormatting format,
			PelteMex.Core.SpeechStyle style, int msecs) : base(line, format, style)
		{
			Milliseconds = msecs;
		}


		// ------------------------------------------------------------------
		public override ContentChunk DeepCopyOf()
		{
			// The format and speech style are copied so the new chunk does not share them, and it
			// stays on the same parent line.
			return new SilenceChunk(_parentTextLine, new TextFormatting(_format),
				PelteMex.Core.SpeechStyle.Copy(_speechStyle), _msecs);
		}


		// ------------------------------------------------------------------
		public override float GetWidth()
		{
			AtomDC dc = this.OwnerDC;

			// Without an owner DC the chunk measures as zero width, and height does the same.
			return dc != null ? ContentChunk.MeasureDisplayStringWidth(dc,
				_text, MakeFont()) : 0;
		}


		// ------------------------------------------------------------------
		public override float GetHeight(out float descent)
		{
			AtomDC dc = this.OwnerDC;

			if (dc == null)
			{
				descent = 0.0f;
				return 0.0f;
			}

			return ContentChunk.MeasureDisplayStringHeight(dc,
				_text, MakeFont(), out descent);
		}


		// ------------------------------------------------------------------
		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting,
			int pos1, int pos2)
		{
			string markupText = "";

			// Format markup is added only when asked for and is relative to prevFormat; the
			// silence tag always follows.
			if (includeFormatting)
				markupText += _format.GetMarkup(prevFormat);

			return markupText+SilenceChunk.EncodeMarkup(_msecs);
		}


		// ------------------------------------------------------------------
		public override string GetText(int pos1, int pos2)
		{
			// Plain text skips the pause, so GetMatchPositions counts this chunk as zero
			// characters.
			return "";
		}


		// ------------------------------------------------------------------
		public override string GetSpeakingText(int pos1, int pos2)
		{
			return SilenceChunk.EncodeMarkup(_msecs);
		}


		// ------------------------------------------------------------------
		public override void Draw(AtomDC dc, float x, float y, float wd,
			List<TextHighlightRange> highlights)
		{
			// The background, highlights behind, the label, then highlights over the whole label
			// are drawn in that order.
			DrawBackground(dc, x, y, ref _drawBrush);

			Font font = MakeFont();
			
			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);
			ContentChunk.DrawString(dc, _text, font,
				GetAdjustedColor(_format.TheColor), x, y);
			DrawHighlights(HighlightDrawTime.AfterContent, dc,
				highlights, x, y, _text, 0, -1, font);
		}


		// ------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			// The base chunk is disposed first; the brush is released only on an explicit Dispose.
			base.Dispose(disposing);

			if (!_disposed)
			{
				if (disposing)
				{
					if (_drawBrush != null)
					{
						_drawBrush.Dispose();
						_drawBrush = null;
					}
				}
				_disposed = true;
			}
		}
	}
}
