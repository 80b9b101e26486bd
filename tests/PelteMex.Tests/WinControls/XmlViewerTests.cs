/*
 * Process(true) rewrites Text as one element per line, indented two spaces per level, and keeps
 * entities, attributes and empty elements intact. Input with an unclosed element throws
 * XmlException.
 */
using System.Xml;
using PelteMex.WinControls.Xml;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class XmlViewerTests
	{
		[Fact]
		public void ProcessShowsTheXmlIndentedOneElementALine()
		{
			using (XMLViewer viewer = new XMLViewer())
			{
				viewer.Text = "<page name=\"Food {1}\"><cell>fish &amp; chips</cell><empty/></page>";
				viewer.Process(true);
				Assert.Equal(new[] { "<page name=\"Food {1}\">", "  <cell>fish &amp; chips</cell>", "  <empty/>", "</page>" },
					viewer.Text.TrimEnd('\n').Split('\n'));

				viewer.Text = "<page>";
				Assert.Throws<XmlException>(() => viewer.Process(true));
			}
		}
	}
}
