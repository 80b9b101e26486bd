using System.Drawing;
using PelteMex.Atom;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// Rich text with symbols over words, in labels and in the message window.
	/// </summary>
	[Collection("Atom app")]
	public class TextTests
	{
		[Fact]
		public void ALabelKeepsItsStylesAndSymbolWordsThroughThePageFile()
		{
			using (AtomApp app = new AtomApp())
			{
				Label label = new Label(app.Main, "", app.Main.GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Top, new Rectangle(10, 10, 300, 100));
				label.SetMarkupText("I like {:b}red{:b-} {{and} {:button label='apples' symbol=''}", SymbolateType.Never);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", label);
				app.Main.PageCloseAll(false, false);

				Label loaded = Assert.IsType<Label>(app.Main.PageOpen("Home").Children[0]);
				Assert.Equal("I like red {and} apples", loaded.GetText(GetTextType.Plain, false, false, false));
				string markup = loaded.GetText(GetTextType.TextMarkup, true, false, false);
				Assert.Contains("{:b}red{:b-}", markup);
				Assert.Contains("{:button label='apples' symbol=''}", markup);
				Assert.Contains("{{and}", markup);
			}
		}
	}
}
