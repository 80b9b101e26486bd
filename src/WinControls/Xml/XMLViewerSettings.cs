using System.Drawing;

namespace PelteMex.WinControls.Xml
{
	/// <summary>
	/// The colours XMLViewer shows each part of the XML in.
	/// </summary>
	public class XMLViewerSettings
	{
		public const int ElementID = 1;
		public const int AttributeKeyID = 2;
		public const int AttributeValueID = 3;
		public const int ValueID = 4;
		public const int TagID = 5;

		public Color Element { get; set; }
		public Color AttributeKey { get; set; }
		public Color AttributeValue { get; set; }
		public Color Value { get; set; }
		/// <summary>
		/// The angle brackets, slashes and equals signs.
		/// </summary>
		public Color Tag { get; set; }

		public XMLViewerSettings()
		{
			Element = Color.DarkRed;
			AttributeKey = Color.Red;
			AttributeValue = Color.Blue;
			Value = Color.Black;
			Tag = Color.Blue;
		}

		/// <summary>
		/// The RTF colour table; the colours take the numbers of the ID constants.
		/// </summary>
		public string ToRtfFormatString()
		{
			return "{\\colortbl ;" + RtfColor(Element) + RtfColor(AttributeKey) + RtfColor(AttributeValue)
				+ RtfColor(Value) + RtfColor(Tag) + "}";
		}

		private static string RtfColor(Color c)
		{
			return string.Format("\\red{0}\\green{1}\\blue{2};", c.R, c.G, c.B);
		}
	}
}
