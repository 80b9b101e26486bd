/*
 * A marker chunk that holds a speech style, converts it to and from markup tags, and shows it as a
 * colored, labeled box. EncodeMarkup writes one tag per set property followed by {:speechStyle},
 * DecodeMarkup reads those tags back into a new style, and EncodeDisableStyle writes the matching
 * end tags. GetMarkedUpText returns nothing, so the style's tags come only from GetMarkup with
 * includeSpeech set or from GetSpeakingText. A null _text marks the cached label and size as
 * stale.
 */
using System.Drawing;
using System.Collections.Generic;

using PelteMex.LWData;
using PelteMex.Core;

namespace PelteMex.Atom {
	public class SpeechStyleChunk : ContentChunk {
		private const int _maxPointSize = 10;
		private const float _labelOffX = 2;
		private const float _labelOffY = 2;

		private string _text;
		private float _cachedWd, _cachedHgt;
		private Color _color;
		private bool _disposed;

		public override SpeechStyle TheSpeechStyle {
			get { return base.TheSpeechStyle; }
			set {
				// Changing the style invalidates the cache, so the next measurement picks up the
				// new label and color.
				base.TheSpeechStyle = value;
				InvalidateDisplayCache();
			}
		}

		public static string EncodeMarkup(SpeechStyle style) {
			string markup = "";
			if (style == null) {
				return markup;
			}

			// Tags come in a fixed order: voice, speed, pitch, volume, spell, emphasis, context. A
			// style with only speed 150 and emphasis gives {:speed=150}{:emph}{:speechStyle}.
			if (style.HasVoice && style.Voice != null && style.Voice.Length > 0) {
				markup += "{:voice='" + style.Voice + "'}";
			}
			if (style.HasSpeed) {
				markup += "{:speed=" + style.Speed + "}";
			}
			if (style.HasPitch) {
				markup += "{:pitch=" + style.Pitch + "}";
			}
			if (style.HasVolume) {
				markup += "{:volume=" + style.Volume + "}";
			}
			if (style.HasSpell) {
				markup += "{:spell}";
			}
			if (style.HasEmphasis) {
				markup += "{:emph}";
			}
			if (style.HasContextType && style.ContextType != MPIContextType.None) {
				markup += "{:context=" + style.ContextType.ToString() + "}";
			}
			// The closing {:speechStyle} is added only when some tag was written, so a null or
			// empty style encodes as an empty string.
			if (markup.Length > 0) {
				markup += "{:speechStyle}";
			}
			return markup;
		}

		public static SpeechStyle DecodeMarkup(string markup) {
			SpeechStyle style = new SpeechStyle();

			// The loop stops only when one of the ref calls leaves markup null, and a null input
			// returns a default style.
			while (markup != null) {
				TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.AnyTag, true, ref markup);
				if (markup != null) {
					TextMarkupTag tag = TextMarkupTag.ParseOne(ref markup);
					// Tags outside these cases, including the closing {:speechStyle}, are skipped,
					// while spell and emphasis only set their flags.
					switch (tag.TagType) {
						case TextMarkupTagType.Voice:
							style.HasVoice = true;
							style.Voice = tag.StringValue;
							break;
						case TextMarkupTagType.Volume:
							style.HasVolume = true;
							style.Volume = tag.IntValue;
							break;
						case TextMarkupTagType.Speed:
							style.HasSpeed = true;
							style.Speed = tag.IntValue;
							break;
						case TextMarkupTagType.Pitch:
							style.HasPitch = true;
							style.Pitch = tag.IntValue;
							break;
						case TextMarkupTagType.Emph:
							style.HasEmphasis = true;
							break;
						case TextMarkupTagType.Spell:
							style.HasSpell = true;
							break;
						case TextMarkupTagType.Context:
							style.HasContextType = true;
							style.ContextType = tag.MPIContextValue;
							break;
					}
				}
			}
			return style;
		}

		public static string EncodeDisableStyle(SpeechStyle style) {
			string markup = "";
			if (style != null) {
				// Uses the same conditions and order as EncodeMarkup, so each enabled tag gets its
				// matching end tag, and no closing marker is added.
				if (style.HasVoice && style.Voice != null && style.Voice.Length > 0) {
					markup += "{:voiceEnd}";
				}
				if (style.HasSpeed) {
					markup += "{:speedEnd}";
				}
				if (style.HasPitch) {
					markup += "{:pitchEnd}";
				}
				if (style.HasVolume) {
					markup += "{:volumeEnd}";
				}
				if (style.HasSpell) {
					markup += "{:spell-}";
				}
				if (style.HasEmphasis) {
					markup += "{:emph-}";
				}
				if (style.HasContextType && style.ContextType != MPIContextType.None) {
					markup += "{:contextEnd}";
				}
			}
			return markup;
		}

		#region Constructors and Factories
		public SpeechStyleChunk(TextLine line, TextFormatting format, SpeechStyle style) :
						base(line, format, style) {
			InvalidateDisplayCache();
		}
		#endregion

		private void InvalidateDisplayCache() {
			_text = null;
		}

		public override ContentChunk DeepCopyOf() {
			return new SpeechStyleChunk(_parentTextLine, new TextFormatting(_format), SpeechStyle.Copy(_speechStyle));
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

		/// <summary>
		/// This is always empty, and GetMarkup is the method here that returns the style's tags for
		/// markup.
		/// </summary>
		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2) {
			return "";
		}

		public string GetMarkup(TextFormatting prevFormat, bool includeFormatting, bool includeSpeech) {
			string markup = "";

			if (includeFormatting) {
				markup += _format.GetMarkup(prevFormat);
			}

			if (includeSpeech) {
				markup += EncodeMarkup(_speechStyle);
			}
			return markup;
		}

		public override string GetText(int pos1, int pos2) {
			return "";
		}

		public override string GetSpeakingText(int pos1, int pos2) {
			return EncodeMarkup(_speechStyle);
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, List<TextHighlightRange> highlights) {
			// Uses the cached size and ignores wd, so the chunk must have been measured first.
			wd = _cachedWd;
			float hgt = _cachedHgt;

			dc.Graphics.FillRectangle(new SolidBrush(GetAdjustedColor(_color)), x, y, wd, hgt);
			dc.Graphics.DrawRectangle(new Pen(GetAdjustedColor(Color.Black)), x, y, wd, hgt);

			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);

			Font font = GrabFont();
			if (_text != null) {
				DrawString(dc, _text, font, GetAdjustedColor(Color.Black), x + _labelOffX, y + _labelOffY);
			}
			DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y, _text, 0, -1, font);
		}

		private void CacheDisplay() {
			// Without a style there is no label, and a fixed 20 by 20 beige box is used instead.
			if (_speechStyle == null) {
				_text = null;
				_color = Color.Beige;
				_cachedWd = 20.0f;
				_cachedHgt = 20.0f;
				return;
			}

			_text = _speechStyle.DisplayString(2);
			_color = _speechStyle.DisplayColor();

			float wd, hgt, descent;

			// Measures with the format's own font from GrabFont, then pads by 2 on each side, so a
			// label 60 by 14 gives a 64 by 18 box.
			MeasureDisplayString(OwnerDC, _text, GrabFont(), out wd, out hgt, out descent);
			// Add some fudge factors
			_cachedWd = wd + _labelOffX * 2;	// All those thin characters add up....
			_cachedHgt = hgt + _labelOffY * 2;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (!_disposed) {
				_disposed = true;
			}
		}

		private Font GrabFont() {
			return _format.Font;
		}
	}
}
