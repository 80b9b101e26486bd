using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Tests.Start;
using PelteMex.Tests.Licensing;
using PelteMex.Tests.Shell;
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

		[Fact]
		public void ImportingAnImageFromTheSymbolTasksAddsASymbolTheLibraryFinds()
		{
			SettingsTests.OpenData();
			string image = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"))).FullName, "okapi.png");
			using (Bitmap bitmap = new Bitmap(32, 32))
				bitmap.Save(image, ImageFormat.Png);
			Assert.Null(LWDataManager.LanguageManager.GetExactSymbolRefList("okapi"));
			using (Browser symbols = new Browser(SearchType.Symbol, StartedProgram.AppMngr))
			{
				symbols.Show();
				LinkLabel import = ShellWindow.All<LinkLabel>(symbols).Single(l => l.Text == "Import Symbol...");
				// The user types the image's path into the file dialog and presses Open.
				Action<Form> pick = form =>
				{
					ShellWindow.All<ComboBox>(form).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = image;
					ShellWindow.All<Button>(form).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
				};
				using (DialogDriver driver = new DialogDriver(new Dictionary<string, Action<Form>> { ["DialogForm"] = pick }))
				{
					typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(import, new object[] { new LinkLabelLinkClickedEventArgs(import.Links[0]) });
					Assert.Equal(new[] { "DialogForm" }, driver.Seen);
				}
			}
			Assert.Single(LWDataManager.LanguageManager.GetExactSymbolRefList("okapi"));
		}
	}
}
