/*
 * Tests the language layer: a LemmaBoss loaded with a few lexemes, word inflection by
 * part-of-speech tags, spell checking with suggestions, and saving and reloading lemmas, senses,
 * symbols and filters. Most tests build their own LemmaBoss through MakeLemmas, so they don't
 * depend on one another's words. Reading LanguageData.Folder asserts that the started program is
 * up before any file is written there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Charity;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Language
{
	[Collection("Started program")]
	public class LexiconTests
	{
		/// <summary>
		/// Builds a fresh en-US LemmaBoss holding six lexemes, one of them a proper noun. The tests
		/// below count on exactly these six. The Folder read is only there for the assertion it
		/// makes.
		/// </summary>
		static LemmaBoss MakeLemmas()
		{
			string folder = LanguageData.Folder;
			var lemmas = new LemmaBoss("en-US");
			lemmas.AddLexeme("cat", PartOfSpeech.Noun);
			lemmas.AddLexeme("baby", PartOfSpeech.Noun);
			lemmas.AddLexeme("box", PartOfSpeech.Noun);
			lemmas.AddLexeme("walk", PartOfSpeech.Verb);
			lemmas.AddLexeme("happy", PartOfSpeech.Adjective);
			lemmas.AddLexeme("Paris", PartOfSpeech.ProperNoun);
			return lemmas;
		}

		[Fact]
		public void InflectsRootsByTheLanguageRules()
		{
			LemmaBoss lemmas = MakeLemmas();
			// The arguments are the root, its tag and the wanted tag, in Penn Treebank style, for
			// example NN to NNS. The results check regular plurals, y to ies, es after x, past
			// tense and superlatives.
			Assert.Equal("cats", lemmas.InflectRoot("cat", "NN", "NNS"));
			Assert.Equal("babies", lemmas.InflectRoot("baby", "NN", "NNS"));
			Assert.Equal("boxes", lemmas.InflectRoot("box", "NN", "NNS"));
			Assert.Equal("walked", lemmas.InflectRoot("walk", "VB", "VBD"));
			Assert.Equal("happiest", lemmas.InflectRoot("happy", "JJ", "JJS"));
			// "dog" was never added, so there is no root to inflect and the result is null, not a
			// guessed form.
			Assert.Null(lemmas.InflectRoot("dog", "NN", "NNS"));
		}

		[Fact]
		public void KnowsRootsAndTheirInflectedForms()
		{
			LemmaBoss lemmas = MakeLemmas();
			Assert.True(lemmas.IsKnownWord("cat"));
			// "babies" and "walked" are known only through inflection of the stored roots "baby"
			// and "walk".
			Assert.True(lemmas.IsKnownWord("babies"));
			Assert.True(lemmas.IsKnownWord("walked"));
			// "walked" comes only from the verb "walk", so asking for it as a noun fails.
			Assert.False(lemmas.IsKnownWord("walked", PartOfSpeech.Noun));
			Assert.False(lemmas.IsKnownWord("cta"));
		}

		[Fact]
		public void SpellCheckerAcceptsKnownWordsAndSuggestsNearOnes()
		{
			LemmaBoss lemmas = MakeLemmas();
			var checker = new SpellChecker();
			List<string> suggestions;

			// A capitalised form of a known word and a numeric ordinal are both accepted.
			Assert.True(checker.CheckWordAndSuggest(lemmas, "Cats", out suggestions));
			Assert.True(checker.CheckWordAndSuggest(lemmas, "3rd", out suggestions));
			// A hyphenated word is rejected when one of its parts is misspelt.
			Assert.False(checker.CheckWord(lemmas, "cat-dgo"));

			// Suggestions come from near spellings: "cta" is a swap of letters in "cat", and
			// "babys" gets the inflected form "babies".
			Assert.False(checker.CheckWordAndSuggest(lemmas, "cta", out suggestions));
			Assert.Contains("cat", suggestions);
			Assert.False(checker.CheckWordAndSuggest(lemmas, "babys", out suggestions));
			Assert.Contains("babies", suggestions);
			Assert.False(checker.CheckWordAndSuggest(lemmas, "xqzzv", out suggestions));
			// When nothing is near, suggestions is null rather than an empty list.
			Assert.Null(suggestions);
		}

		[Fact]
		public void SpellCheckingALanguageWithNoInflectorSuggestsItsWords()
		{
			// An es-ES LemmaBoss still spell-checks against its own word list, so "gado" gets the
			// stored "gato" as a suggestion.
			var lemmas = new LemmaBoss("es-ES");
			lemmas.AddLexeme("gato", PartOfSpeech.Noun);
			List<string> suggestions;
			Assert.False(new SpellChecker().CheckWordAndSuggest(lemmas, "gado", out suggestions));
			Assert.Contains("gato", suggestions);
		}

		[Fact]
		public void ARuleUndoingADoubledConsonantFindsTheRoot()
		{
			LemmaBoss lemmas = MakeLemmas();
			// The affix is added to the existing VBG to VB inflection, and afterwards matching
			// "running" against the inflections yields "run".
			lemmas.Inflector.InflectionList.Find(i => i.SourcePOS == "VBG" && i.TargetPOS == "VB").AddAffix(new Affix("VDDing", "VC"));
			Assert.Contains(lemmas.Inflector.GetMatchingInflectionList("running", null, null), i => i.MorphedWord == "run");
		}

		[Fact]
		public void LemmasSurviveSavingToXmlAndBinary()
		{
			LemmaBoss lemmas = MakeLemmas();
			string folder = LanguageData.Folder;
			string xml = Path.Combine(folder, "lemmas.xml");
			string binary = Path.Combine(folder, "lemmas.bin");
			// The same six lemmas are written once as XML and once as binary, and each file is
			// loaded into a new LemmaBoss.
			lemmas.SaveLemmasToXML(xml, 1);
			lemmas.SaveLemmasToBinary(binary, 1);

			foreach (string path in new[] { xml, binary })
			{
				var loaded = new LemmaBoss("en-US");
				// Token.LocalLemmaBoss is pointed at each new instance before that instance loads.
				Token.LocalLemmaBoss = loaded;
				loaded.LoadLemmas(path);
				Assert.Equal(6, loaded.GetPartemeList().Count);
				Assert.NotNull(loaded.GetExactParteme("Paris", PartOfSpeech.ProperNoun));
				// Lookups after loading keep case: "Paris" is found as a proper noun, and "paris"
				// is not.
				Assert.Null(loaded.GetExactParteme("paris", PartOfSpeech.ProperNoun));
				Assert.Equal("babies", loaded.InflectRoot("baby", "NN", "NNS"));
			}
		}

		[Fact]
		public void LemmasNamingASenseTheStoreLacksLoadAndSaveToBinaryAgain()
		{
			LemmaBoss lemmas = MakeLemmas();
			// int.MaxValue stands for a sense id the store doesn't have. The round trip below must
			// load and save again without failing.
			lemmas.GetExactParteme("cat", PartOfSpeech.Noun).Senses = new[] { new Sense(int.MaxValue) };
			string binary = Path.Combine(LanguageData.Folder, "lemmas.bin");
			lemmas.SaveLemmasToBinary(binary, 1);

			var loaded = new LemmaBoss("en-US");
			Token.LocalLemmaBoss = loaded;
			loaded.LoadLemmas(binary);
			loaded.SaveLemmasToBinary(binary, 1);
			// The unknown sense is dropped while loading, so "cat" comes back with no senses.
			Assert.Equal(0, loaded.GetExactParteme("cat", PartOfSpeech.Noun).SenseCount);
		}

		[Fact]
		public void SensesAndSymbolsWithoutTagsSurviveSavingToXml()
		{
			string folder = LanguageData.Folder;
			var senses = new SenseBoss();
			// SenseBoss numbers senses as they are added, so the two senses get the IDs 1 and 2
			// that are checked after the reload.
			senses.AddSense();
			senses.AddSense();
			var symbols = new SymbolBoss();
			symbols.AddSymbol(new Symbol(1) { SafetyLabel = "cat" });
			symbols.AddSymbol(new Symbol(2) { SafetyLabel = "dog" });
			// without tags each is written as an empty element
			string senseXml = Path.Combine(folder, "senses.xml");
			string symbolXml = Path.Combine(folder, "symbols.xml");
			senses.SaveSensesToXML(senseXml);
			symbols.SaveSymbolsToXML(symbolXml, 1);

			var loadedSenses = new SenseBoss();
			loadedSenses.LoadSensesFromXML(senseXml);
			Assert.Equal(new[] { 1, 2 }, loadedSenses.SenseList.Select(s => s.ID));
			var loadedSymbols = new SymbolBoss();
			loadedSymbols.LoadSymbolsFromXML(symbolXml);
			Assert.Equal(new[] { "cat", "dog" }, loadedSymbols.SymbolList.Select(s => s.SafetyLabel));
		}

		[Fact]
		public void FiltersOfMembershipAndExactRelationRulesSurviveSavingToXml()
		{
			Assert.NotNull(LanguageData.Folder);
			TagCore custom = TagBoss.Instance.GetTagCore("Generic:Custom");
			// One rule of each kind is tested: a membership rule with a 0.5 threshold and an exact
			// relation rule with PartOf.
			FilterRule membership = new FilterRule(FilterTypeEnum.MembershipTag, custom, null) { MembershipThreshold = 0.5f };
			FilterRule relation = new FilterRule(FilterTypeEnum.ExactRelationTag, custom, null) { TagRelation = TagRelationEnum.PartOf };
			foreach (FilterRule rule in new[] { membership, relation })
			{
				StringBuilder xml = new StringBuilder();
				// Each rule is wrapped in a Filter, written to a string and parsed back through an
				// XmlDocument. Its ToString text before and after must match.
				using (XmlWriter writer = XmlWriter.Create(xml))
					new Filter(rule).SaveToXML(writer);
				XmlDocument document = new XmlDocument();
				document.LoadXml(xml.ToString());
				Assert.Equal(rule.ToString(), Filter.LoadFromXML(document.DocumentElement).FilterRuleList[0].ToString());
			}
		}

		[Fact]
		public void AFilterMixingARelationRuleWithASenseIdRulePassesASenseOfThatRelation()
		{
			Assert.NotNull(LanguageData.Folder);
			TagCore custom = TagBoss.Instance.GetTagCore("Generic:Custom");
			var media = new MediaFilter();
			// The first AddTag, using FilterGrabEnum.New, creates the relation rule, and
			// MostRecentFilterRule is then given its PartOf relation. The second call adds a
			// SenseID rule with FilterGrabEnum.Recent.
			media.AddTag(custom, FilterTypeEnum.ExactRelationTag, FilterGrabEnum.New, TokenTypeEnum.Sense);
			media.MostRecentFilterRule.TagRelation = TagRelationEnum.PartOf;
			media.AddTag(custom, FilterTypeEnum.SenseID, FilterGrabEnum.Recent, TokenTypeEnum.Sense);
			// A sense carrying a PartOf relation tag on Generic:Custom must pass the mixed filter.
			Assert.True(media.PassesSenseFilter(new Sense(1) { Tags = new Tag[] { new RelationTag(custom, TagRelationEnum.PartOf) } }));
		}
	}
}
