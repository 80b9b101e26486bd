/*
 * Checks, without a running program, how FileExtensionManager tells file kinds apart by extension
 * and builds dialog filters. It also checks that ContentPropertyList writes its properties to XML
 * and reads them back unchanged.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// The file kinds behind the open and save dialogs, and the properties a page file carries.
	/// </summary>
	public class ContentFilesTests
	{
		[Fact]
		public void FileTypesMatchTheirExtensionsInAnyCase()
		{
			Assert.True(FileExtensionManager.IsFileType(FileType.Text, @"C:\notes\Letter.TXT"));
			// Only the last extension counts, so .txt.bak is not text. An empty name is no image.
			Assert.False(FileExtensionManager.IsFileType(FileType.Text, "letter.txt.bak"));
			Assert.False(FileExtensionManager.IsFileType(FileType.Image, ""));
			Assert.True(FileExtensionManager.IsFileType(FileType.All, "anything.xyz"));
			Assert.Equal(".bpf", FileExtensionManager.GetDefaultExtension(FileType.Project));
			Assert.Equal("Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
				FileExtensionManager.GetWinFileDlgFilter(FileType.Text, true));
		}

		[Fact]
		public void PagePropertiesSurviveSaveAndLoad()
		{
			ContentPropertyList props = new ContentPropertyList();
			props[ContentPropertyList.Type.Description] = "Breakfast <words> & \"symbols\"";
			// A null and an empty category are given on purpose. After the round trip only the two
			// real names remain, in their order.
			props.SetCategories(new[] { @"Food\Fruit", null, "", "Daily" });

			StringBuilder sb = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(sb))
				props.Save(writer);
			// Reads the written XML back and moves to its first child, the element Save wrote,
			// which is where Load starts.
			XPathNavigator node = new XPathDocument(new StringReader(sb.ToString())).CreateNavigator();
			node.MoveToFirstChild();

			ContentPropertyList loaded = new ContentPropertyList();
			loaded.Load(node);
			Assert.Equal("Breakfast <words> & \"symbols\"", loaded[ContentPropertyList.Type.Description]);
			Assert.Equal(new[] { @"Food\Fruit", "Daily" }, loaded.GetCategories());
			// A property never set loads as an empty string, not null.
			Assert.Equal("", loaded[ContentPropertyList.Type.Author]);
			Assert.Empty(new ContentPropertyList().GetCategories());
		}
	}
}
