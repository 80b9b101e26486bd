/*
 * An inline chunk for a named slot that shows the slot's value underlined in the slot color and
 * writes itself back as a {:slot='…' value='…'} tag. Width and height are measured from the value
 * text, and only when the chunk has an owner DC. Draw paints the background, then the highlights
 * behind, then the value string, then the highlights over it.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Text;

using PelteMex.LWData;
using PelteMex.Core;

namespace PelteMex.Atom {
	public class SlotChunk : ContentChunk {
		private string _slotName;
		private string _value;
		/// <summary>
		/// The constructor sets this to blue, and DeepCopyOf does not pass it on, so a copy is blue
		/// again.
		/// </summary>
		private Color _slotColor;
		/// <summary>
		/// This is passed by ref to DrawBackground, so it holds whatever brush that call leaves
		/// there until Dispose releases it.
		/// </summary>
		private SolidBrush _drawBrush;
		private bool _disposed;

		public string SlotName {
			get { return _slotName; }
			set { _slotName = value; }
		}

		public string Value {
			get { return _value; }
			set { _value = value; }
		}

		public Color SlotColor {
			get { return _slotColor; }
			set { _slotColor = value; }
		}

		public static string EncodeMarkup(string slotName, string value) {
			return "{:slot='" + TextContent.EmbeddableLabel(slotName) + "' value='" + TextContent.EmbeddableLabel(value) + "'}";
		}

		private StringBuilder _markedUpTextBuilder = new StringBuilder();

		public SlotChunk(TextLine line, TextFormatting format, SpeechStyle style, string slotname, string slotvalue) :
						base(line, format, style) {
			_slotName = slotname;
			_value = slotvalue;
			_slotColor = Color.Blue;
		}

		public override ContentChunk DeepCopyOf() {
			return new SlotChunk(_parentTextLine, new TextFormatting(_format), SpeechStyle.Copy(_speechStyle), _slotName, _value);
		}

		public override float GetWidth() {
			AtomDC dc = OwnerDC;
			// Without an owner DC there is nothing to measure against, so the chunk reports zero
			// width and height.
			if (dc == null)
				return 0;
			return MeasureDisplayStringWidth(dc, _value, MakeFont());
		}

		public override float GetHeight(out float descent) {
			AtomDC dc = OwnerDC;
			if (dc == null) {
				descent = 0;
				return 0;
			}
			return MeasureDisplayStringHeight(dc, _value, MakeFont(), out descent);
		}

		public override bool IsSelectable() {
			return true;
		}

		/// <summary>
		/// The position range is ignored, and the slot is always written whole, after any
		/// formatting change relative to prevFormat.
		/// </summary>
		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2) {
			_markedUpTextBuilder.Length = 0;

			if (includeFormatting) {
				_markedUpTextBuilder.Append(_format.GetMarkup(prevFormat));
			}

			_markedUpTextBuilder.Append(EncodeMarkup(_slotName, _value));
			return _markedUpTextBuilder.ToString();
		}

		/// <summary>
		/// Plain text and spoken text are both just the value, never the tag.
		/// </summary>
		public override string GetText(int pos1, int pos2) {
			return _value;
		}

		public override string GetSpeakingText(int pos1, int pos2) {
			return _value;
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights) {
			DrawBackground(dc, x, y, ref _drawBrush);
			Font font = MakeFont();
			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);
			DrawString(dc, _value, font, GetAdjustedColor(_slotColor), x, y);
			DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y, _value, 0, -1, font);
		}

		/// <summary>
		/// Adds Underline to the format's style while keeping its other bits, so Bold becomes
		/// Bold|Underline and Regular becomes Underline alone.
		/// </summary>
		private Font MakeFont(out FontDescr descr) {
			FontStyle style = _format.FontDescr.Style;
			if (style == FontStyle.Regular) {
				style = FontStyle.Underline;
			}
			else {
				style |= FontStyle.Underline;
			}
			descr = new FontDescr(_format.FontDescr.Name, _format.FontDescr.PtSize, style);
			return descr.GetFont();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			// The flag makes repeat calls do nothing, and managed resources are released only when
			// disposing is true.
			if (!_disposed) {
				if (disposing) {
					if (_drawBrush != null) {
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
