/*
 * A symbol button chunk that also carries a slot name and a filler value, drawn in blue and
 * selectable. EncodeMarkup builds the {:slotButton} tag from loose arguments, including a height.
 * GetMarkedUpText builds it from the chunk's own fields. DeepCopyOf rebuilds the chunk with copied
 * formatting, speech style and symbol reference.
 */
using System.Drawing;

using PelteMex.LWData;
using PelteMex.Core;

namespace PelteMex.Atom {
	//
	// SlotButtonChunk class.   This is a wrapper around a button chunk that also sets a slot.
	//
	class SlotButtonChunk : SymButtonChunk {
		/// <summary>
		/// Slot and filler are set once by the constructor and exposed read-only, and DeepCopyOf
		/// passes them on unchanged.
		/// </summary>
		private string _slot;
		private string _filler;

		public string Slot {
			get { return _slot; }
		}

		public string Filler {
			get { return _filler; }
		}

		/// <summary>
		/// There is no height parameter, so the base always receives -1 as its last argument.
		/// </summary>
		public SlotButtonChunk(TextLine line, TextFormatting format, SpeechStyle style,
								string label, SymbolReference symbolRef, string slot, string filler) 
				: base(line, format, style, label, symbolRef, -1) {
			_slot = slot;
			_filler = filler;
		}

		public override ContentChunk DeepCopyOf() {
			// The symbol reference is cloned only when present, and the parent line is shared
			// rather than copied.
			return new SlotButtonChunk(_parentTextLine, new TextFormatting(_format), SpeechStyle.Copy(_speechStyle), _text, _symbolRef == null ? null : _symbolRef.Clone(), _slot, _filler);
		}

		public static string EncodeMarkup(string label, SymbolReference symbolRef, int height, string slot, string filler) {
			string markup;

			// There are three cases. No symbol gives an empty symbol attribute, a zero SenseId
			// gives the symbol identifier alone, and any other SenseId adds a sense attribute. For
			// height 20 and no symbol the result reads {:slotButton label='…' symbol='' height=20
			// slot='…' value='…'}.
			if (symbolRef == null) {
				markup = "{:slotButton label='" + TextContent.EmbeddableLabel(label) + "' symbol='" + "' height=" + height + " slot='" +
				         TextContent.EmbeddableLabel(slot) + "' value='" + TextContent.EmbeddableLabel(filler) + "'}";
			}
			else if (symbolRef.SenseId == 0) {
				markup = "{:slotButton label='" + TextContent.EmbeddableLabel(label) + "' symbol='" + TextContent.EmbeddableLabel(symbolRef.MarkupIdentifier) + "' height=" + height + " slot='" +
				         TextContent.EmbeddableLabel(slot) + "' value='" + TextContent.EmbeddableLabel(filler) + "'}";
			}
			else {
				markup = "{:slotButton label='" + TextContent.EmbeddableLabel(label) + "' symbol='" + TextContent.EmbeddableLabel(symbolRef.MarkupIdentifier) + "' sense='" + symbolRef.SenseId + "' height=" + height + " slot='" +
				         TextContent.EmbeddableLabel(slot) + "' value='" + TextContent.EmbeddableLabel(filler) + "'}";
			}
			return markup;
		}

		/// <summary>
		/// Like EncodeMarkup, this passes the label, slot and filler through EmbeddableLabel, but
		/// it emits no height attribute, so the two outputs can differ for the
		/// same button.
		/// </summary>
		public override string GetMarkedUpText(TextFormatting prevFormat, bool includeFormatting, int pos1, int pos2) {
			// The builder is reused across calls, so it is emptied first, and the returned string
			// is taken from it at the end.
			_markedUpTextBuilder.Length = 0;
			if (includeFormatting) {
				_markedUpTextBuilder.Append(_format.GetMarkup(prevFormat));
			}

			_markedUpTextBuilder.Append("{:slotButton label='");
			_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_text));
			_markedUpTextBuilder.Append("' symbol='");

			// The symbol attribute is always written, empty when there is no symbol, and the sense
			// attribute only for a nonzero SenseId. pos1 and pos2 are ignored, so the whole button
			// is always emitted.
			if (_symbolRef != null) {
				_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_symbolRef.MarkupIdentifier));
			}
			_markedUpTextBuilder.Append("'");

			if (_symbolRef != null) {
				if (_symbolRef.SenseId != 0) {
					_markedUpTextBuilder.Append(" sense='");
					_markedUpTextBuilder.Append(_symbolRef.SenseId);
					_markedUpTextBuilder.Append("'");
				}
			}

			_markedUpTextBuilder.Append(" slot='");
			_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_slot));
			_markedUpTextBuilder.Append("' value='");
			_markedUpTextBuilder.Append(TextContent.EmbeddableLabel(_filler));
			_markedUpTextBuilder.Append("'}");

			return _markedUpTextBuilder.ToString();
		}

		protected override Color MakeTextColor() {
			return Color.Blue;
		}

		public override bool IsSelectable() {
			return true;
		}
	}

}
