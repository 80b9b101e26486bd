/*
 * Shows an expression inline in text: either the code in brackets or the result of evaluating it
 * against the owning atom. Evaluate fills _text, and measuring, text retrieval and drawing all use
 * _text, while the saved markup keeps only the code. A background brush is cached between draws
 * and released on dispose.
 */
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using PelteMex.Core;

namespace PelteMex.Atom
{
	internal class CodeChunk : ContentChunk
	{
		string _code;
		string _text;

		Color _codeColor;
		bool _showCode;

		SolidBrush _drawBrush;

		bool _disposed;

		public string Code
		{
			get { return _code; }
			set { _code = value; }
		}

		public Color CodeColor
		{
			get { return _codeColor; }
			set { _codeColor = value; }
		}

		public static string EncodeMarkup(string code)
		{
			return "{:code='" + ContentChunk.EscapeQuotes(code)+ "'}";
		}

		private StringBuilder _markedUpTextBuilder = new StringBuilder();

		public CodeChunk (TextLine line, TextFormatting format, PelteMex.Core.SpeechStyle style, string code, bool showCode) 
			: base(line, format, style)
		{
			_code			= code;
			_codeColor		= Color.Red;
			_showCode		= showCode;

			// Evaluated at construction so _text is set before any measuring. If there is no
			// owning content with an owner yet, _text ends up empty.
			Evaluate();
		}

		public override bool CanEvaluate()
		{
			return true;
		}

		public override void Evaluate()
		{
			if (_showCode)
			{
				// For example, code x+1 shows as [x+1] and is never evaluated.
				_text = "[" + _code + "]";
				return;
			}

			try
			{
				Atom atom = null;
				if (OwningTextContent != null && OwningTextContent.Owner != null)
				{
					atom = OwningTextContent.Owner;
					// The main window evaluates the code with the owner atom as context. A null
					// result becomes empty text, and any exception shows as <Error>.
					object val = atom.MainWindow.EvaluateExpression(_code, atom);
					if (val == null)
						_text = null;
					else
						_text = val.ToString();
				}

				// Covers both a null result and the case with no owning content, where nothing was
				// evaluated.
				if (_text == null)
					_text = "";
			}
			catch
			{
				_text = "<Error>";
			}
		}

		public override ContentChunk DeepCopyOf()
		{
			// Format and speech style are copied, and the new chunk re-evaluates its code in the
			// constructor.
			return new CodeChunk(_parentTextLine, new TextFormatting(_format), PelteMex.Core.SpeechStyle.Copy(_speechStyle), _code, _showCode);
		}

		public override float GetWidth()
		{
			AtomDC dc	= this.OwnerDC;
			if (dc == null)
				return 0;

			// Without a device context the chunk has no measurable size and reports 0.
			return MeasureDisplayStringWidth(dc, _text, this.MakeFont());
		}
		public override float GetHeight(out float descent)
		{
			AtomDC dc	= this.OwnerDC;
			if (dc == null)
			{
				descent = 0;
				return 0;
			}

			return MeasureDisplayStringHeight(dc, _text, this.MakeFont(), out descent);
		}

		public override bool IsSelectable()
		{
			return false;
		}

		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2)
		{
			// The builder is reused across calls, so it is cleared first. Formatting markup is
			// relative to the previous format, and the code, not its result, is saved.
			_markedUpTextBuilder.Length = 0;
			if (includeFormatting)
				_markedUpTextBuilder.Append(_format.GetMarkup(prevFormat));

			_markedUpTextBuilder.Append(CodeChunk.EncodeMarkup(_code));

			return _markedUpTextBuilder.ToString();
		}
		public override string GetText(int pos1, int pos2)
		{
			return _text;
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights)
		{
			// A brush is created once and afterwards only recoloured when the background colour
			// changes.
			if (_drawBrush == null || _drawBrush.Color != _format.BackgroundColor)
				if (_drawBrush == null)
					_drawBrush = new SolidBrush(_format.BackgroundColor);
				else
					_drawBrush.Color = _format.BackgroundColor;

			DrawBackground(dc, x, y, ref _drawBrush);
			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);

			Font font = this.MakeFont();
			ContentChunk.DrawString(dc, _text, font, GetAdjustedColor(_format.TheColor), x, y);
			// Highlights are laid out over all of _text, from 0 to -1, with the same font used to
			// draw it.
			DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y, _text, 0, -1, font);
		}

		protected override void Dispose(bool disposing)
		{
			// The base is disposed first, and _disposed keeps the brush from being released twice.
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

					_markedUpTextBuilder.Length = 0;
				}
				_disposed = true;
			}
		}
	}
}
