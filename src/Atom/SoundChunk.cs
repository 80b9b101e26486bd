/*
 * An inline chunk for a named sound that shows the sound id in square brackets and speaks and
 * serializes it as a {:sound='…'} tag. Measuring and drawing use the bracketed text in the
 * format's color. The SoundId setter keeps that display text in step with the id, and the
 * constructor goes through the setter.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;

using PelteMex.LWData;
using PelteMex.Core;

namespace PelteMex.Atom {
	public class SoundChunk : ContentChunk {
		private string _soundId;
		private string _text;
		private SolidBrush _drawBrush;
		private bool _disposed;

		public string SoundId {
			// Short name identifying the sound
			get { return _soundId; }
			// Derives the display text: an id of bell gives [bell], while null or empty gives
			// [Unknown sound].
			set {
				_soundId = value;
				if (String.IsNullOrEmpty(_soundId)) {
					_text = "[Unknown sound]";
				}
				else {
					_text = "[" + _soundId + "]";
				}
			}
		}

		public static string EncodeMarkup(string soundId) {
			// Each backslash is doubled before the id goes inside the quotes, so a\b is written as
			// a\\b.
			string s = soundId.Replace("\\", "\\\\");
			return "{:sound='" + s + "'}";
		}

		private StringBuilder _markedUpTextBuilder = new StringBuilder();

		public SoundChunk(TextLine line, TextFormatting format, SpeechStyle style, string soundId)
					: base(line, format, style) {
			// This sets the property rather than the field, so _text is filled before any
			// measuring.
			SoundId = soundId;
		}

		public override ContentChunk DeepCopyOf() {
			// The copy gets its display text rebuilt from the id by the constructor.
			return new SoundChunk(_parentTextLine, new TextFormatting(_format), SpeechStyle.Copy(_speechStyle), _soundId);
		}

		public override float GetWidth() {
			AtomDC dc = OwnerDC;
			if (dc == null)
				return 0;
			return MeasureDisplayStringWidth(dc, _text, MakeFont());
		}

		public override float GetHeight(out float descent) {
			AtomDC dc = OwnerDC;
			if (dc == null) {
				descent = 0;
				return 0;
			}
			return MeasureDisplayStringHeight(dc, _text, MakeFont(), out descent);
		}


		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2) {
			_markedUpTextBuilder.Length = 0;
			if (includeFormatting) {
				_markedUpTextBuilder.Append(_format.GetMarkup(prevFormat));
			}

			_markedUpTextBuilder.Append(EncodeMarkup(_soundId));
			return _markedUpTextBuilder.ToString();
		}

		public override string GetText(int pos1, int pos2) {
			return _text;
		}

		public override string GetSpeakingText(int pos1, int pos2) {
			// Speech gets the sound tag, not the bracketed display text that GetText returns, and
			// the shared builder is reset first.
			_markedUpTextBuilder.Length = 0;
			_markedUpTextBuilder.Append(EncodeMarkup(_soundId));
			return _markedUpTextBuilder.ToString();
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights) {
			DrawBackground(dc, x, y, ref _drawBrush);
			Font font = MakeFont();
			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);
			DrawString(dc, _text, font, GetAdjustedColor(_format.TheColor), x, y);
			// Passes 0 and -1 as the character range, as the slot chunk does.
			DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y, _text, 0, -1, font);
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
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
