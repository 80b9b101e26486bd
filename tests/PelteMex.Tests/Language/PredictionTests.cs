/*
 * Tests word prediction and tagging built from small corpora written to temp folders.
 * Lexicon.CreateDatabase turns a corpus of one token a line into word data, and
 * CreateClassDatabase builds tag classes from the same corpus and a word lexicon. PredictBoss then
 * predicts from a text prefix, finds a word's likeliest tag and keeps user words. Each test makes
 * its own random folder, so runs don't share files.
 */
using System.IO;
using PelteMex.Prediction;
using Xunit;

namespace PelteMex.Tests.Language
{
	[Collection("Started program")]
	public class PredictionTests
	{
		// A word data file made by the program's own writer from a corpus of one token a line.
		static string MakeWordData(string folder)
		{
			string corpus = Path.Combine(folder, "corpus.txt");
			var tokens = new System.Collections.Generic.List<string>();
			for (int i = 0; i < 20; i++)
				tokens.AddRange(new[] { "I", "want", "to", "eat", "cake", ".", "I", "want", "to", "drink", "milk", "." });
			tokens.AddRange(new[] { "we", "like", "to", "eat", "." });
			File.WriteAllLines(corpus, tokens);
			var lexicon = new Lexicon("Global Lexicon");
			lexicon.CreateDatabase(corpus, 3);
			string wordPath = Path.Combine(folder, "Prediction.wnga");
			lexicon.SaveToASCII(wordPath, true);
			return wordPath;
		}

		[Fact]
		public void PredictsWordsFromContextAndPrefix()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			var boss = new PredictBoss();
			boss.InitializeBasicPrediction(MakeWordData(folder));

			var list = boss.GetPredictionList("I want to d");
			Assert.Equal("drink", list[0]);
			Assert.All(list, w => Assert.StartsWith("d", w.ToLower()));
			Assert.Contains("eat", boss.GetPredictionList("I want to "));
		}
	
		[Fact]
		public void CompoundWordTakesTheTagsOfItsSecondWord()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			string corpus = Path.Combine(folder, "tagged.txt");
			// Lines are a word, a tab and a tag. "door" gets JJB and "step" gets NN, so the
			// compound's expected tag can only have come from "step".
			File.WriteAllLines(corpus, new[] { "door\tJJB", "step\tNN", ".\tYF" });
			var words = new Lexicon("Global Lexicon");
			words.CreateDatabase(corpus, 1);
			var classes = new Lexicon("Class Lexicon");
			// The class database is built from the word lexicon, so the word lexicon has to be
			// filled first.
			classes.CreateClassDatabase(corpus, 1, words, 0);
			var morph = new Morph { WordLexicon = words, ClassLexicon = classes };
			var item = new LexItem("doorstep", 1) { ConditionalPile = new ListPile() };

			// "doorstep" is not in the corpus. ClassifyWord still classifies it, and its
			// ConditionalPile must then hold the NN class node.
			Assert.True(morph.ClassifyWord("doorstep", item, false));
			Assert.True(item.ConditionalPile.HasNode(classes.GetItem("NN")));
		}

		[Fact]
		public void TheMostLikelyTagOfASingleWordIsItsCommonestTag()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			string corpus = Path.Combine(folder, "tagged.txt");
			// "walk" is tagged NN once and VB twice, so VB is the commonest tag, by 2 to 1.
			File.WriteAllLines(corpus, new[] { "walk\tNN", "walk\tVB", "walk\tVB", "stop\tYF" });
			var boss = new PredictBoss { ClassLexicon = new Lexicon("Class Lexicon") };
			boss.WordLexiconList.Add(new Lexicon("Global Lexicon"));
			// WordLexicon is filled after the lexicon is added to WordLexiconList, and before the
			// class database that reads from it is built.
			boss.WordLexicon.CreateDatabase(corpus, 1);
			boss.ClassLexicon.CreateClassDatabase(corpus, 2, boss.WordLexicon, 0);

			Assert.Equal("VB", boss.GetMostLikelyTag("walk").Text);
		}

		[Fact]
		public void UserWordsAreSavedBesideTheWordDataAndCanBeDeleted()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			string wordPath = MakeWordData(folder);
			var boss = new PredictBoss();
			boss.InitializeBasicPrediction(wordPath);
			Assert.DoesNotContain("zebra", boss.GetPredictionList("I want to z"));

			// "Zebra" is accepted and is predicted in lower case, while a phrase containing spaces
			// is refused.
			Assert.True(boss.AddUserWord("Zebra", 100, 0));
			Assert.False(boss.AddUserWord("not a word", 100, 0));
			Assert.Contains("zebra", boss.GetPredictionList("I want to z"));

			// A second PredictBoss loading the same word file sees the user word with its
			// frequency of 100, so user words were saved on disk beside that file.
			var reopened = new PredictBoss();
			reopened.InitializeBasicPrediction(wordPath);
			Assert.Equal(100, reopened.GetUserWordFrequency("zebra"));
			Assert.Contains("zebra", reopened.GetPredictionList("I want to z"));

			// The deletion is saved as well: a third instance no longer predicts the word.
			reopened.DeleteUserWord("zebra");
			var third = new PredictBoss();
			third.InitializeBasicPrediction(wordPath);
			Assert.DoesNotContain("zebra", third.GetPredictionList("I want to z"));
		}
	}
}
