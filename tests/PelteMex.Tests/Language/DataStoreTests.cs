/*
 * Checks the data store that start-up opens, plus the file-backed stores it builds on: user
 * settings, per-page usage counts, and the definition and recording files a HeritageBoss reads.
 * Tests in the "Started program" collection run one at a time and all see the same static
 * LWDataManager state, so the first test checks what start-up left behind, not a fresh store. The
 * other tests write to their own files from NewFile. They then close each store and open it again
 * through a new instance, so every assertion checks what was read back from disk.
 */
using System.Drawing;
using System.IO;
using DataManager;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Language
{
	[Collection("Started program")]
	public class DataStoreTests
	{
		/// <summary>
		/// Returns a path named name inside a new, randomly named folder under LanguageData.Folder,
		/// so the file does not exist yet and no two tests write the same file; only the folder is
		/// created here, and the file is left to the store's Open.
		/// </summary>
		static string NewFile(string name)
		{
			return Path.Combine(Directory.CreateDirectory(Path.Combine(LanguageData.Folder, Path.GetRandomFileName())).FullName, name);
		}

		[Fact]
		public void OpeningMakesTheFirstUserFromTheDefaultUserAndLoadsTheSharedData()
		{
			string folder = LanguageData.Folder;
			Assert.Null(LanguageData.RecoveryMessage);
			// With only the default user, start-up makes First.User the current user, and its
			// folder sits two levels below the shared folder, as the nested Path.Combine spells
			// out.
			Assert.Equal("First.User", LWDataManager.CurrentUser);
			Assert.Equal(Path.Combine(Path.Combine(Path.Combine(folder, "CyviDex"), "Evnelia Studio"), "First.User"), LWDataManager.UserPath);
			// Both per-user files and the design settings file exist after start-up, so opening
			// created them for the first user.
			foreach (string name in new[] { "MeMeMe.Me", "Settings.Data" })
				Assert.True(File.Exists(Path.Combine(LWDataManager.UserPath, name)), name);
			Assert.True(File.Exists(Path.Combine(LWDataManager.DesignUserPath, "DesignSettings.Data")));

			Assert.IsType<HeritageBoss>(LWDataManager.DictionaryManager);
			// The trailing space leaves no prefix for the next word, so the context alone must
			// yield "eat".
			Assert.Contains("eat", LWDataManager.Predictor.GetPredictionList("I want to "));
			// the stock library and the lexicon the shipped language file holds
			Assert.Contains(LWDataManager.LanguageManager.GetLibraryList(true), library => library.IsReadOnly && library.SymbolCount > 0);
			Assert.True(LWDataManager.ActiveLemmaBoss.IsKnownWord("went"));
		}

		[Fact]
		public void UserSettingsAreCreatedSavedAndReadBack()
		{
			string path = NewFile("Settings.Data");
			var settings = new UserSettings();
			// Open on a missing path returns true and creates the file at once, before anything is
			// set, and GetString returns the default passed in for a key not yet written.
			Assert.True(settings.Open(path));
			Assert.True(File.Exists(path));
			Assert.Equal("English", settings.GetString("Line1Language", "English"));

			// These values are read back only through a second instance opened after Close, so the
			// assertions below check what reached the file.
			settings.SetString("Line1Language", "Spanish");
			settings.SetInteger("ScanRate", 1500);
			settings.SetBoolean("Prediction", false);
			settings.SetRectangle("Window", new Rectangle(1, 2, 300, 400));
			settings.Close();

			var reopened = new UserSettings();
			Assert.True(reopened.Open(path));
			// Keys match regardless of case: "line1language" finds the value stored under
			// "Line1Language", and the one-argument GetString needs no default for a key that
			// exists.
			Assert.Equal("Spanish", reopened.GetString("line1language"));
			Assert.Equal(1500, reopened.GetInteger("ScanRate", 0));
			Assert.False(reopened.GetBoolean("Prediction", true));
			Assert.Equal(new Rectangle(1, 2, 300, 400), reopened.GetRectangle("Window", Rectangle.Empty));
			// A key that was never written gives back the default passed in, 7 here.
			Assert.Equal(7, reopened.GetInteger("Missing", 7));
		}

		[Fact]
		public void UsageCountsAreKeptPerPageAndObject()
		{
			string path = NewFile("Usage.Counts");
			var usage = new UsageCounts();
			usage.Open(path);
			// Counts are keyed by page number and object name together, so two increments on page
			// 3 and one on page 4 for the same Button1 give 2 and 1, and a name never incremented
			// reads 0.
			usage.Increment(3, "Button1");
			usage.Increment(3, "Button1");
			usage.Increment(4, "Button1");
			usage.Close();

			var reopened = new UsageCounts();
			reopened.Open(path);
			Assert.Equal(2, reopened.GetCount(3, "Button1"));
			Assert.Equal(1, reopened.GetCount(4, "Button1"));
			Assert.Equal(0, reopened.GetCount(3, "Button2"));
		}

		[Fact]
		public void DefinitionsComeFromTheSourceTheSettingsNameAndRecordingsFromTheWordsPartOfSpeech()
		{
			string path = NewFile("Definitions.Data");
			// The definitions file holds one folder per source name, Child and Student. Each
			// folder has a "dog" record whose cluster has a lemma with one noun parteme carrying a
			// source-specific meaning, plus a "dogs" lemma with no partemes.
			var writer = new DefinitionManager();
			Assert.True(writer.Open(path));
			foreach (string source in new[] { "Child", "Student" })
			{
				var folder = new SortedDataFolder(source);
				writer.RootFolder.Add(folder);
				var record = new LemmaClusterDataRecord("dog");
				folder.Add(record);
				var cluster = new HeritageLemmaCluster();
				var lemma = new HeritageLemma("dog");
				var parteme = new HeritageParteme { CompositePOS = "Noun" };
				parteme.AddMeaning(new HeritageMeaning { Text = source + " meaning of dog" });
				lemma.AddParteme(parteme);
				cluster.AddLemma(lemma);
				cluster.AddLemma(new HeritageLemma("dogs"));
				Assert.True(record.SaveLemmaCluster(cluster));
			}
			writer.Close();

			string recordings = NewFile("Recordings.Data");
			// The recordings file holds a "Sorted" folder with one "record" record, whose cluster
			// keeps a noun take with a one-byte buffer and a verb take with a two-byte buffer, so
			// each lookup shows which take was picked.
			var recorder = new RecordingManager();
			Assert.True(recorder.Open(recordings));
			var words = new SortedDataFolder("Sorted");
			recorder.RootFolder.Add(words);
			var take = new RecordingClusterDataRecord("record");
			words.Add(take);
			var takes = new HeritageRecordingCluster();
			takes.AddRecording(new HeritageRecording { CompositePOS = "Noun", Word = "record", Buffer = new byte[] { 1 } });
			takes.AddRecording(new HeritageRecording { CompositePOS = "Verb", Word = "record", Buffer = new byte[] { 2, 2 } });
			Assert.True(take.SaveRecordingCluster(takes));
			recorder.Close();

			var dictionary = new HeritageBoss();
			// Initialize takes the definitions path first and the recordings path second.
			dictionary.Initialize(path, recordings);
			Assert.Equal(new byte[] { 2, 2 }, dictionary.GetRecordingBuffer("record", HeritagePOSEnum.Verb));
			// Asking for Verb picks the {2, 2} take. Asking for Any with a leading space still
			// finds "record" and returns the noun take, the first one saved.
			Assert.Equal(new byte[] { 1 }, dictionary.GetRecordingBuffer(" record", HeritagePOSEnum.Any));
			// "dog" has definitions but no recording.
			Assert.False(dictionary.HasRecording("dog", HeritagePOSEnum.Any));

			// Before any update, Default resolves to Child. After
			// UpdateDefaultHeritageSource(Student), the same call with " dog " padded by spaces
			// returns the Student meaning.
			Assert.Contains("Child meaning of dog", dictionary.GetBestDefinition("dog", HeritageSourceEnum.Default, HeritagePOSEnum.Any));
			dictionary.UpdateDefaultHeritageSource(HeritageSourceEnum.Student);
			Assert.Contains("Student meaning of dog", dictionary.GetBestDefinition(" dog ", HeritageSourceEnum.Default, HeritagePOSEnum.Any));
			Assert.True(dictionary.HasDefinition("dog", HeritageSourceEnum.Child, HeritagePOSEnum.Any));
			// the cluster's lemma without partemes is passed over
			Assert.Contains("Child meaning of dog", dictionary.GetFormattedDefinitions("dog", HeritageSourceEnum.Child, HeritagePOSEnum.Any));
			dictionary.Close();
		}
	}
}
