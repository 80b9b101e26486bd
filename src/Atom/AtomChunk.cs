/*
 * Embeds an atom inline in a text line, so that it flows with the text like a character. The
 * constructor detaches the atom from free placement: it loses its Movable and Sizable
 * capabilities, sits at the origin with no parent, and gets the given owner. The string
 * constructor parses the atom from XML markup, reaching the main window through the line's
 * paragraph, content and owner. Width and height come from the atom's bounding box. Saved markup
 * holds the whole atom as single-line XML, and Draw places the atom at the chunk position before
 * drawing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PelteMex.Core;

namespace PelteMex.Atom
{
	public class AtomChunk : ContentChunk
	{
		private Atom _atom;
		public Atom Atom
		{
			get { return _atom; }
		}

		public AtomChunk(TextLine line, TextFormatting format, PelteMex.Core.SpeechStyle style, Atom atom, Atom owner) 
			: base(line, format, style)
		{
			_atom = atom;
			// The text layout decides where the atom goes, because Draw moves it on every paint,
			// so it must not be dragged or resized on its own.
			_atom.RemoveCapabilities(Capability.Movable | Capability.Sizable);
			_atom.Position	= new System.Drawing.Point(0, 0);
			_atom.Parent	= null;
			_atom.Owner		= owner;
		}
		public AtomChunk (TextLine line, TextFormatting format, PelteMex.Core.SpeechStyle style, string atomStr, Atom owner) 
			: this(line, format, style, MakeAtomFromString(atomStr, line), owner) 
		{
		}

		private static Atom MakeAtomFromString(string str, TextLine line)
		{
			// LoadOneAtom needs the main window, so a break anywhere in the owner chain returns
			// null instead of loading.
			if (line == null || line.OwningParagraph == null || line.OwningParagraph.OwningContent == null ||
				line.OwningParagraph.OwningContent.Owner == null || line.OwningParagraph.OwningContent.Owner.MainWindow == null)
				return null;

			using (StringReader sr = new StringReader(str))
			{
				System.Xml.XPath.XPathDocument doc = new System.Xml.XPath.XPathDocument(sr);
				System.Xml.XPath.XPathNodeIterator iter = doc.CreateNavigator().SelectChildren(System.Xml.XPath.XPathNodeType.Element);
				// Moves to the first element under the document root, and that element is the atom
				// that gets loaded.
				iter.MoveNext();

				return AtomOpen.LoadOneAtom(iter.Current, line.OwningParagraph.OwningContent.Owner.MainWindow, true);
			}
		}

		public override ContentChunk DeepCopyOf()
		{
			// The atom is cloned so the copy does not share it, while the line, format and style
			// references are passed on unchanged.
			return new AtomChunk(_parentTextLine, _format, _speechStyle, (Atom) _atom.Clone(), _atom.Owner);
		}
		public override float GetWidth()
		{
			return _atom.BoundingBox.Width;
		}
		public override float GetHeight(out float descent)
		{
			int atomHeight				= _atom.BoundingBox.Height;
			// Without a device context the descent cannot be measured, so it is reported as 0.
			AtomDC dc				= this.OwnerDC;
			if (dc == null)
			{
				descent = 0;
				return atomHeight;
			}

			float measureDescent;
			float measureHeight	= MeasureDisplayStringHeight(dc, "Samply", _format.FontDescr, out measureDescent);

			// Scales the font's descent-to-height ratio to the atom's height; for example, atom
			// height 40 with a font height of 20 and descent of 5 gives a descent of 10.
			descent					= _atom.BoundingBox.Height * measureDescent / measureHeight;
			return atomHeight;
		}


		public override string GetMarkedUpText(TextFormatting format, bool includeFormatting, int pos1, int pos2)
		{
			// The format and the position range are ignored, so the whole atom is always encoded.
			return AtomChunk.EncodeMarkup(_atom);
		}

		public static string EncodeMarkup(Atom atom)
		{
			return "{:atom='" + ContentChunk.EscapeQuotes(AtomChunk.GetAtomString(atom)) + "'}";
		}

		public override string GetSpeakingText(int pos1, int pos2)
		{
			string text = _atom.ChunkText;
			// Empty chunk text yields an empty string, so the atom contributes nothing to speech.
			return (string.IsNullOrEmpty(text)) ? "" : "{:atom='" + text + "'}";
		}

		private static string GetAtomString(Atom atom)
		{
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "  ";

			System.Text.StringBuilder sb = new StringBuilder();
			using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(sb, settings))
			{
				xmlWriter.WriteStartDocument();
				atom.Save(xmlWriter);
				xmlWriter.WriteEndDocument();
			}
			// Removing CRLF pairs keeps the indented XML on one line inside the markup, although
			// the indentation spaces stay.
			return sb.ToString().Replace("\r\n", "");
		}
		public override string GetText(int pos1, int pos2)
		{
			return _atom.ChunkText;
		}

		public override void Draw(AtomDC dc, float x, float y, float wd, System.Collections.Generic.List<TextHighlightRange> highlights)
		{
			if (OwningTextContent == null || OwningTextContent.Owner == null)
				return; // nothing to draw

			System.Drawing.PointF loc = new System.Drawing.PointF(x, y); // atom locations are kept whole. Draw float location here.
			DrawHighlights(HighlightDrawTime.BeforeContent, dc, highlights, x, y);

			// Rounds to whole pixels by adding 0.5 and truncating; for example, x = 10.6 becomes
			// 11. Highlights are drawn both before and after the atom.
			_atom.JustMoveXY((int) (loc.X + 0.5f), (int) (loc.Y + 0.5f));
			_atom.Draw(dc);

			DrawHighlights(HighlightDrawTime.AfterContent, dc, highlights, x, y);

		}
	}
}
