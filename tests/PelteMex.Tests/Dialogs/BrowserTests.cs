using System.Linq;
using System.Windows.Forms;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.Interfaces;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	[Collection("Started program")]
	public class BrowserTests
	{
		[Fact]
		public void BrowserWindowOpensTheDictionaryAndSymbolManagers()
		{
			SettingsTests.OpenData();
			using (Browser dictionary = new Browser(SearchType.Vocabulary, null))
			using (Browser symbols = new Browser(SearchType.Symbol, null))
			{
				Assert.Equal("Dictionary Manager", dictionary.Text);
				Assert.Equal("Symbol Manager", symbols.Text);
				Assert.IsType<DictionaryBrowser>(dictionary.Controls.OfType<BrowserCtrlBase>().Single());
				Assert.IsType<SymbolBrowser>(symbols.Controls.OfType<BrowserCtrlBase>().Single());

				symbols.Show();   // loading goes to the top: the symbol categories
				Assert.True(symbols.Controls.OfType<BrowserCtrlBase>().Single().LvItems.Count > 0);
			}
		}
	}
}
