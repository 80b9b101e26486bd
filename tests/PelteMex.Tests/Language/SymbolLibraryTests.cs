using System.Collections.Generic;
using System.Drawing;
using Charity;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Language
{
	[Collection("Language")]
	public class SymbolLibraryTests
	{
		[Fact]
		public void SymbolsAddedToAUserLibraryKeepTheirImageAndLabels()
		{
			string folder = LanguageData.Folder;
			LanguageBoss language = LWDataManager.LanguageManager;
			SymbolDataManager library = language.AddUserLibrary("Animals.library", "Animals", "Custom", "test");
			Assert.Same(library, language.GetSymbolManager("Animals"));

			var image = new Bitmap(8, 6);
			image.SetPixel(2, 3, Color.Red);
			Symbol symbol = language.AddSymbol(library, image, new List<string> { "dog", "puppy" },
				new List<TagCore> { TagBoss.Instance.GetTagCore("Generic:Custom") }, PartOfSpeech.Noun);

			Assert.Equal("dog", symbol.GetBestLabel("en-US"));
			Assert.Same(library, language.GetSymbolManagerFromSymbol(symbol));
			Bitmap stored = (Bitmap)language.GetImage(symbol.ID.ToString());
			Assert.Equal(new Size(8, 6), stored.Size);
			Assert.Equal(Color.Red.ToArgb(), stored.GetPixel(2, 3).ToArgb());
			Assert.Null(language.GetImage(symbol.ID.ToString(), 5));
			Assert.Null(language.GetImage("999999"));
		}
	}
}
