/*
 * Tests the symbol library of the store opened by the started program. Symbols are added to new
 * user libraries and then stored, searched, matched to text and reloaded. AddSymbol makes a fresh
 * library on every call, so each test uses library names of its own, since all of them share one
 * store. LanguageData.Reopen closes and reopens that store, which shows what was written to disk.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Charity;
using PelteMex.LWData;
using SearchEntry = PelteMex.LWData.SearchEntry;
using SearchResult = PelteMex.LWData.SearchResult;
using Xunit;

namespace PelteMex.Tests.Language
{
	[Collection("Started program")]
	public class SymbolLibraryTests
	{
		// A symbol added to a new user library of the opened data store, as the symbol browser adds one.
		static Symbol AddSymbol(string libraryName, Image image, params string[] labels)
		{
			LanguageBoss language = LWDataManager.LanguageManager;
			SymbolDataManager library = language.AddUserLibrary(libraryName + ".library", libraryName, "Custom", "test");
			Assert.Same(library, language.GetSymbolManager(libraryName));
			return language.AddSymbol(library, image, labels.ToList(),
				new List<TagCore> { TagBoss.Instance.GetTagCore("Generic:Custom") }, PartOfSpeech.Noun);
		}

		[Fact]
		public void SymbolsAddedToAUserLibraryKeepTheirImageAndLabels()
		{
			string folder = LanguageData.Folder;
			LanguageBoss language = LWDataManager.LanguageManager;
			var image = new Bitmap(8, 6);
			// A single red pixel at (2,3) in an 8 by 6 image lets the test check that the stored
			// image keeps both its size and its pixels.
			image.SetPixel(2, 3, Color.Red);
			Symbol symbol = AddSymbol("Animals", image, "dog", "puppy");
			SymbolDataManager library = language.GetSymbolManager("Animals");

			Assert.Equal("dog", symbol.GetBestLabel("en-US"));
			Assert.Same(library, language.GetSymbolManagerFromSymbol(symbol));
			Bitmap stored = (Bitmap)language.GetImage(symbol.ID.ToString());
			Assert.Equal(new Size(8, 6), stored.Size);
			Assert.Equal(Color.Red.ToArgb(), stored.GetPixel(2, 3).ToArgb());
			// The symbol has one image only, so asking for index 5 gives null, and so does an id
			// that is not in the store.
			Assert.Null(language.GetImage(symbol.ID.ToString(), 5));
			Assert.Null(language.GetImage("999999"));

			// Closed and opened again, as switching users does, each user library keeps its symbols.
			Symbol cow = AddSymbol("Farm", new Bitmap(3, 3), "cow");
			LanguageData.Reopen();
			language = LWDataManager.LanguageManager;
			Symbol kept = language.GetSymbol(symbol.ID.ToString());
			Assert.Equal("dog", kept.GetBestLabel("en-US"));
			Assert.Equal("Animals", language.GetSymbolManagerFromSymbol(kept).LibraryName);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)language.GetImage(symbol.ID.ToString())).GetPixel(2, 3).ToArgb());
			Assert.Equal("cow", language.GetSymbol(cow.ID.ToString()).GetBestLabel("en-US"));
		}
	
		[Fact]
		public void SymbolSearchFindsLabelsAnywhereAndVocabularySearchFindsWords()
		{
			string folder = LanguageData.Folder;
			Symbol symbol = AddSymbol("Vehicles", new Bitmap(4, 4), "fire engine", "truck");
			var search = new SearchHelper(PelteMex.Interfaces.SearchType.Symbol);
			// The symbol search matches "engine" inside the label "fire engine", not only at its
			// start, and an unmatched text gives an empty list.
			List<SearchResult> found = search.DoSearch(new SearchEntry("engine"), SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults);
			Assert.Contains(found, r => r.ID == symbol.ID.ToString());
			Assert.Empty(search.DoSearch(new SearchEntry("zzyzx"), SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults));

			var words = new SearchHelper(PelteMex.Interfaces.SearchType.Vocabulary);
			// The vocabulary search matches the prefix "truc" against the word "truck".
			found = words.DoSearch(new SearchEntry("truc"), SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults);
			Assert.Contains(found, r => r.BestString == "truck");
		}

		[Fact]
		public void TextIsSymbolatedWithTheSymbolOfTheWordOrItsRoot()
		{
			string folder = LanguageData.Folder;
			Symbol symbol = AddSymbol("Birds", new Bitmap(5, 7), "parrot");
			// Symbol references are identified by "SYM:" followed by the symbol ID.
			string id = "SYM:" + symbol.ID;
			SymbolReference best = LWDataManager.GetBestSymbolRef("parrot", null);
			Assert.Equal(id, best.Identifier);
			Assert.Equal(new Size(5, 7), best.NativeImage.Size);
			// "Parrots." is capitalised, plural and punctuated, yet it still resolves to the
			// symbol of the root "parrot".
			Assert.Equal(id, LWDataManager.GetBestSymbolRef("Parrots.", SymbolateWordType.All, null, null).Identifier);
			List<SymbolReference> choices = LWDataManager.GetSymbolRefListForSymbolate("parrot", null, null);
			Assert.Equal(id, choices[0].Identifier);
			// The symbol offered first is the parrot symbol, and the list ends with a blank
			// symbol.
			Assert.True(choices.Last().HasBlankSymbol);
			Assert.Null(LWDataManager.GetBestSymbolRef("zzyzx", null));
		}

		[Fact]
		public void TheMonoImageOfASymbolWithTwoColourFramesIsItsMonoFrame()
		{
			string folder = LanguageData.Folder;
			LanguageBoss language = LWDataManager.LanguageManager;
			SymbolDataManager library = language.AddUserLibrary("Flags.library", "Flags", "Custom", "test");
			var mono = new Bitmap(4, 4);
			mono.SetPixel(1, 1, Color.Black);
			// Three frames are given: two colour frames and then the mono one, which has a black
			// pixel at (1,1).
			Symbol flag = language.AddSymbol(library, new List<string> { "flag" }, null, new List<TagCore>(),
				new List<object> { new Bitmap(4, 4), new Bitmap(4, 4), mono }, PartOfSpeech.Noun);
			// The last frame is the mono one, as the legacy import marks its mono frame.
			library.GetSymbolRecord(flag.ID.ToString()).MonoFrameCount = 1;
			// With MonoFrameCount set to 1, MonoOnly picks that last frame, which is shown by the
			// black pixel.
			Assert.Equal(Color.Black.ToArgb(), ((Bitmap)library.GetImage(flag.ID.ToString(), ColorPreferenceEnum.MonoOnly)).GetPixel(1, 1).ToArgb());
		}

		[Fact]
		public void AUserLibraryHoldingARecordWhoseSymbolIsGoneStillSavesItsSymbols()
		{
			string folder = LanguageData.Folder;
			Symbol owl = AddSymbol("Nocturnal", new Bitmap(3, 3), "owl");
			// Record "999999" has no symbol behind it. The reopen then shows that the library
			// still saved "owl" alongside it.
			LWDataManager.LanguageManager.GetSymbolManager("Nocturnal").AddSymbolRecord(new SymbolDataRecord("999999"));
			LanguageData.Reopen();
			Assert.Equal("owl", LWDataManager.LanguageManager.GetSymbol(owl.ID.ToString()).GetBestLabel("en-US"));
		}
	}
}
