using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace PelteMex.WinControls.Xml
{
	/// <summary>
	/// A text box that shows its XML text indented, one element a line, in the colours of
	/// Settings. Process parses Text and redraws it; text that is not XML throws there.
	/// </summary>
	public class XMLViewer : RichTextBox
	{
		private const string Indent = "  ";

		public XMLViewerSettings Settings { get; set; }

		public XMLViewer()
		{
			Settings = new XMLViewerSettings();
		}

		public void Process(bool includeDeclaration)
		{
			XDocument doc = XDocument.Parse(Text, LoadOptions.None);
			StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0");
			rtf.Append(Settings.ToRtfFormatString());
			if (includeDeclaration && doc.Declaration != null)
				AppendColored(rtf, XMLViewerSettings.TagID, doc.Declaration.ToString()).Append("\\par ");
			foreach (XNode node in doc.Nodes())
				AppendNode(rtf, node, 0);
			rtf.Append("}");
			Rtf = rtf.ToString();
		}

		private void AppendNode(StringBuilder rtf, XNode node, int level)
		{
			string indent = new StringBuilder().Insert(0, Indent, level).ToString();
			XElement element = node as XElement;
			if (element == null)
			{
				XText text = node as XText;
				if (text != null)
					AppendEncoded(rtf, XMLViewerSettings.ValueID, indent + CharacterEncoder.Encode(text.Value));
				else
					AppendColored(rtf, XMLViewerSettings.ValueID, indent + node.ToString());
				rtf.Append("\\par ");
				return;
			}

			AppendColored(rtf, XMLViewerSettings.TagID, indent + "<");
			AppendColored(rtf, XMLViewerSettings.ElementID, element.Name.ToString());
			foreach (XAttribute attribute in element.Attributes())
			{
				AppendColored(rtf, XMLViewerSettings.AttributeKeyID, " " + attribute.Name);
				AppendColored(rtf, XMLViewerSettings.TagID, "=");
				AppendEncoded(rtf, XMLViewerSettings.AttributeValueID, "\"" + CharacterEncoder.Encode(attribute.Value) + "\"");
			}

			if (element.IsEmpty)
			{
				AppendColored(rtf, XMLViewerSettings.TagID, "/>").Append("\\par ");
				return;
			}

			// An element holding only text shows it between its tags on one line.
			bool textOnly = !element.HasElements;
			AppendColored(rtf, XMLViewerSettings.TagID, ">");
			if (textOnly)
				AppendEncoded(rtf, XMLViewerSettings.ValueID, CharacterEncoder.Encode(element.Value));
			else
			{
				rtf.Append("\\par ");
				foreach (XNode child in element.Nodes())
					AppendNode(rtf, child, level + 1);
				AppendColored(rtf, XMLViewerSettings.TagID, indent);
			}
			AppendColored(rtf, XMLViewerSettings.TagID, "</");
			AppendColored(rtf, XMLViewerSettings.ElementID, element.Name.ToString());
			AppendColored(rtf, XMLViewerSettings.TagID, ">").Append("\\par ");
		}

		/// <summary>
		/// RTF's own special characters are escaped, as CharacterEncoder does for values.
		/// </summary>
		private static StringBuilder AppendColored(StringBuilder rtf, int colorId, string text)
		{
			return AppendEncoded(rtf, colorId, text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}"));
		}

		/// <summary>
		/// Text whose RTF specials are escaped already; characters beyond ASCII go in as \u codes.
		/// </summary>
		private static StringBuilder AppendEncoded(StringBuilder rtf, int colorId, string text)
		{
			rtf.Append("\\cf").Append(colorId).Append(' ');
			foreach (char c in text)
			{
				if (c > 127)
					rtf.Append("\\u").Append((int)c).Append('?');
				else
					rtf.Append(c);
			}
			return rtf;
		}
	}
}
