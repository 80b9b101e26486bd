/*
 * An inline marker for a speech effect that writes itself as a {:speechEffect='…'} tag for both
 * markup and speech and contributes no plain text. It displays the effect name in a mint-cream box
 * with a black border. The box size is computed lazily, with a null _text meaning the cached size
 * is stale, and Draw uses that cached size.
 */
using System.Drawing;
using System.Collections.Generic;

using PelteMex.LWData;
using PelteMex.Core;

namespace PelteMex.Atom {
	public class SpeechEffectChunk : ContentChunk {
		private const int _maxPointSize = 12;
		private const float _labelOffX = 2;
		private const float _labelOffY = 2;

		private string _text;
		private float _cachedWd, _cachedHgt;
		private Color _color;
		private string _effect;
		private bool _disposed;
		private static Color _speechEffectColor = Color.MintCream;

		public string Effect {
			get { return _effect; }
			set {
				_effect = value;
				InvalidateDisplayCache();
			}
		}

		public static string EncodeMarkup(string effect) {
			// The effect name is inserted as is, without passing through EmbeddableLabel.
			return "{:speechEffect='" + effect + "'}";
		}

		public SpeechEffectChunk(TextLine line, TextFormatting format, SpeechStyle style, string effect) :
						base(line, format, style) {
			_effect = effect;
			InvalidateDisplayCache();
		}

		/// <summary>
		/// Clearing _text marks the cache stale, so the next GetWidth or GetHeight recomputes the
		/// label, color and size.
		/// </summary>
		private void InvalidateDisplayCache() {
			_text = null;
		}

		public override ContentChunk DeepCopyOf() {
			return new SpeechEffectChunk(_parentTextLine, new TextFormatting(_format), _speechStyle, _effect);
		}

		public override float GetWidth() {
			if (_text == null) CacheDisplay();
			return _cachedWd;
		}

		public override float GetHeight(out float descent) {
			if (_text == null) CacheDisplay();
			descent = 0;
			return _cachedHgt;
		}

		public override bool IsSelectable() {
			return true;
		}

		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2) {
			string markup = "";

			if (includeFormatting) {
				markup += _format.GetMarkup(prevFormat);
			}

			markup += EncodeMarkup(_effect);
			return markup;
		}

		public override string GetText(int pos1, int pos2) {
			return "";
		}

		public override string GetSpeakingText(int pos1, int pos2) {
			return EncodeMarkup(_effect);
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights) {
			// The wd argument is replaced by the cached width, and the cached sizes are read
			// without recomputing. The chunk must therefore have been measured since the last
			// invalidation.
			wd = _cachedWd;
			float hgt = _cachedHgt;

			dc.Graphics.FillRectangle(new SolidBrush(GetAdjustedColor(_color)), x, y, wd, hgt);
			dc.Graphics.DrawRectangle(new Pen(GetAdjustedColor(Color.Black)), x, y, wd, hgt);

			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);

			Font font = MakeFont();
			if (_text != null) {
				DrawString(dc, _text, font, GetAdjustedColor(Color.Black), x + _labelOffX, y + _labelOffY);
			}
			DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y, _text, 0, -1, font);
		}

		private void CacheDisplay() {
			_text = _effect;
			_color = _speechEffectColor;

			float wd, hgt, descent;

			Font font = MakeFont();
			// Pads the measured text by the label offset on each side, so text 40 wide and 12 high
			// gives a 44 by 16 box.
			MeasureDisplayString(OwnerDC, _text, font, out wd, out hgt, out descent);
			// Add some fudge factors
			_cachedWd = wd + _labelOffX * 2;
			_cachedHgt = hgt + _labelOffY * 2;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (!_disposed) {
				_disposed = true;
			}
		}
	}
}
