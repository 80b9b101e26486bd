using System;
using System.IO;
using System.Collections.Generic;
using Charity;
using PelteMex.Core;
using PelteMex.Prediction;

namespace PelteMex.LWData
{
	internal class WordCandidate
	{
		public string Word;
		public bool IsOpen;
		public bool IsUnknown;
		public bool IsCapitalized;

		public WordCandidate(string word, bool isOpen, bool isUnknown, bool isCap)
		{
			Word = word;
			IsOpen = isOpen;
			IsUnknown = isUnknown;
			IsCapitalized = isCap;
		}
	}

	internal class PhraseCandidate
	{
		public string Phrase;
		public int Count;
		public bool IsProper;

		public PhraseCandidate(string phrase, int count, bool isProper)
		{
			Phrase = phrase;
			Count  = count;
			IsProper = isProper;
		}
	}


	/// <summary>
	/// Suggests words and phrases for a vocabulary from free text, using lemma lookup for part of
	/// speech and prediction hit counts for commonness.
	/// </summary>
	public class PhraseFinder
	{
		// words or phrases more than X% of the vocabulary would be considered not open class
		// this isn't a pure % of the vocabulary, since largers vocabularies could have word lists
		// with proportionately more low frequency words
		const int _openClassThreshold = 100;	

		private Dictionary<string, PhraseCandidate>	_phraseDictionary;
		private LemmaBoss							_lemmaBoss;
		private int									_maxPhraseSize;
		private PredictBoss							_predictor;

		// List of common abbreviations ending in periods: see
		// http://www.sttmedia.com/Blog/Punctuation/Abbreviations.htm
		private static string[] _commonAbbreviations =
		{
			"A", "A.B", "A.D", "A.M", "abbr", "alt", "Assn", "Aug", "Ave",
			"b", "B", "B.A", "B.C", "B.S", "c", "Capt", "cent", "co", "Col",
			"Comdr", "Corp", "Cpl", "d", "D", "D.C", "Dec", "dept", "dist", "div", "Dr",
			"e", "ed", "est", "et al", "Feb", "fl", "gal", "Gen", "Gov", "grad",
			"Hon", "i", "i.e", "in", "inc", "Inst", "Jan", "Jr", "lat", "Lib", "long", "Lt",
			"Ltd", "M", "M.D", "Mme", "Mr", "Mrs", "Msgr", "mt", "mts", "Mus", "N", "no", "Nov",
			"Oct", "Op", "oz", "pl", "pop", "pt", "pub", "qt", "R", "R.N", "Rev", "rev",
			"S", "Sept", "Ser", "Sgt", "Sr", "St", "U", "U.S", "uninc", "Univ", "vol", "vs", "wt"
		};


		public PhraseFinder(LemmaBoss lemmaBoss, PredictBoss predictor)
		{
			_phraseDictionary = new Dictionary<string, PhraseCandidate>();
			_lemmaBoss = lemmaBoss;
			_predictor = predictor;
		}


		/// <summary>
		/// A word is kept if open class or unknown, once each. Phrases are kept when proper or seen
		/// more than once. The phrase table is cleared after each call.
		/// </summary>
		public List<string> FindWordsAndPhrases(string text, int maxPhraseSize, bool sort)
		{
			List<WordCandidate> sentence;
			List<string> dictionaryCandidates = new List<string>();
			_maxPhraseSize = maxPhraseSize;

			while (GetSentence(ref text, out sentence))
			{
				if (sentence != null)
				{
					foreach (WordCandidate w in sentence)
					{
						if ((w.IsOpen || w.IsUnknown) && !dictionaryCandidates.Contains(w.Word))
						{
							dictionaryCandidates.Add(w.Word);
						}
					}
					AddPhrasesFromSentence(sentence);
				}
			}
			GetSuggestedPhrases(ref dictionaryCandidates);
			_phraseDictionary.Clear();
			if (sort)
				dictionaryCandidates.Sort();
			return dictionaryCandidates;
		}


		public List<string> FindFromTextFile(string filename, int maxPhraseSize)
		{
			if (!File.Exists(filename))
				return null;

			// The true argument turns on byte order mark detection for the file encoding.
			System.IO.StreamReader sr = new System.IO.StreamReader(filename, true);
			string text = sr.ReadToEnd();
			sr.Close();
			return FindWordsAndPhrases(text, maxPhraseSize, true);
		}


		/// <summary>
		/// Strips off the first sentence-ish string from text
		/// returns it in sentence, also strips off trailing punctuation
		/// </summary>
		/// <param name="text">source text to remove sentence from</param>
		/// <param name="sentence"></param>
		/// <returns>true if there are more sentences in text</returns>		
		private bool GetSentence(ref string text, out List<WordCandidate> sentence)
		{
			if (string.IsNullOrEmpty(text))
			{
				sentence = null;
				return false;
			}

			sentence = new List<WordCandidate>();
			int i = 0;
			int startWordIdx = -1;
			for (; i < text.Length; i++)
			{				
				// Word characters extend the current word; end-of-sentence characters end a
				// sentence unless the word before is a listed abbreviation.
				if (LWDataManager.IsWordCharacter(text[i]))
				{
					if (startWordIdx < 0)
						startWordIdx = i;
				}
				else if (LWDataManager.IsEndSentenceCharacter(text[i]))
				{
					// is this break character at the start of
					// a word, ie. a symbol character?
					if (startWordIdx < 0)
						break;

					// if its one of the common abbreviations, just skip it
					if (IsCommonAbbreviation(text.Substring(startWordIdx, i - startWordIdx)))
						continue;

					// its the end of a sentence.  move past it and
					// stop looping
					break;
				}
				else if (startWordIdx >= 0)
				{
					// we're past the start of a word, end it
					string word = text.Substring(startWordIdx, i - startWordIdx);
					this.AddWordToSentence(sentence, word);
					startWordIdx = -1;
				}
			}
			// add the last word in the text if we didn't encounter
			// an ending sentence character
			if (startWordIdx >= 0)
			{
				string word = text.Substring(startWordIdx, i - startWordIdx);
				this.AddWordToSentence(sentence, word);
			}

			// if we reached the end of the text, then we're done:
			// return true we found a sentence, false otherwise.  also set text to null
			if (i == text.Length)
			{
				text = null;
				return ( sentence.Count > 0 );
			}

			// jump over the end punctuation
			text = text.Substring(++i);
			
			return true;
		}


		private static bool IsCommonAbbreviation(string str)
		{
			// if its a single letter, then its an abbreviation
			if (str.Length == 1 && char.IsLetter(str[0]))
				return true;

			for (int i = 0; i < _commonAbbreviations.Length; ++i)
			{
				if (str == _commonAbbreviations[i])
					return true;
			}
			return false;
		}


		private void AddWordToSentence(List<WordCandidate> sentence, string word)
		{
			// skip any word which doesn't have a letter in it
			if (!HasAnyLetters(word))
				return;

			List<Parteme>	rootPartemeList;
			bool			isUnknown, isOpen, isCap;
			int				highestWordFrequency = 0;

			// Unknown words are never open class, but phrase building still treats them as worth
			// keeping.
			isUnknown = !FindWordRoots(word, out rootPartemeList);
			if (isUnknown)
				isOpen = false;
			else
			{
				isOpen = false;

				// see if any of this word's roots appear to belong to an open class
				foreach (Parteme parteme in rootPartemeList)
				{
					// A closed-class root makes the whole word closed, whatever roots were seen
					// before it.
					if (parteme.POS == PartOfSpeech.Auxiliary ||
						parteme.POS == PartOfSpeech.Conjunction ||
						parteme.POS == PartOfSpeech.Pronoun)
					{
						isOpen = false;
						break;
					}
					if (parteme.POS == PartOfSpeech.Noun ||
						parteme.POS == PartOfSpeech.Adjective ||
						parteme.POS == PartOfSpeech.Verb)
					{
						isOpen = true;
						LexItem li = _predictor.WordLexicon.GetItem(parteme.Lemma);
						if (li != null && li.HitCount > highestWordFrequency)
							highestWordFrequency = li.HitCount;
					}
				}
			}
			// check the vocabulary size, and if it exceeds a certain
			// threshold of the overall vocabulary, don't consider it open class
			// (the overall concept here being to not support phrases that
			// consist entirely of very common words)
			if (isOpen && highestWordFrequency > _openClassThreshold)
				isOpen = false;

			isCap = false;
			// uppercase can only qualify a word as an open class, if its not the
			// first word in the sentence
			if (char.IsUpper(word[0]))
			{
				if (sentence.Count > 0)
					isCap = true;
				else
				{
					// see if the first word has a words form that is uppercase
					string lowerWord = word.ToLower();
					bool upperLetterFound = false;
					rootPartemeList = _lemmaBoss.GetRootPartemeList(lowerWord, false);
					if (rootPartemeList.Count == 0)
						isCap = true;
					else
					{
						foreach (Parteme tmpPar in rootPartemeList)
						{
							if (char.IsUpper(tmpPar.Lemma[0]))
							{
								upperLetterFound = true;
								break;
							}
						}
					}
					if (upperLetterFound)
						isCap = true;
				}
			}

			sentence.Add(new WordCandidate(word, isOpen, isUnknown, isCap));
		}


		private bool FindWordRoots(string word, out List<Parteme> rootPartemeList)
		{
			rootPartemeList = _lemmaBoss.GetRootPartemeList(word, false);
			if (rootPartemeList.Count > 0)
				return true;

			// if there was no root found, and the word was uppercase, then
			// try to find it as a lower case word
			if (char.IsUpper(word[0]))
			{
				rootPartemeList = _lemmaBoss.GetRootPartemeList(word.ToLower(), false);
				if (rootPartemeList.Count > 0)
					return true;
			}
			return false;
		}


		private bool HasAnyLetters(string word)
		{
			for (int i = 0; i < word.Length; ++i)
			{
				if (char.IsLetter(word[i]))
					return true;
			}
			return false;
		}


		/// <summary>
		/// Builds every run of two up to _maxPhraseSize words starting at each word. E.g. with size
		/// 3, "big red ball" gives "big red", "big red ball", "red ball".
		/// </summary>
		private void AddPhrasesFromSentence(List<WordCandidate> sentence)
		{
			for (int startWordIdx = 0; startWordIdx < sentence.Count; ++startWordIdx)
			{
				string phrase = sentence[startWordIdx].Word;
				bool  isProper = sentence[startWordIdx].IsCapitalized;
				bool isOpen = sentence[startWordIdx].IsOpen || sentence[startWordIdx].IsUnknown;
				for (int endWordIdx = startWordIdx + 1; endWordIdx < sentence.Count &&
					endWordIdx - startWordIdx < _maxPhraseSize; ++endWordIdx)
				{
					phrase += " " + sentence[endWordIdx].Word;
					if (!sentence[endWordIdx].IsCapitalized)
						isProper = false;
					if (sentence[endWordIdx].IsOpen || sentence[endWordIdx].IsUnknown)
						isOpen = true;
					// A phrase qualifies if every word is capitalised (proper) or any word is open
					// or unknown.
					if (isProper || isOpen)
						AddToCandidatePhrases(phrase, isProper);
				}
			}
		}


		private void AddToCandidatePhrases(string phrase, bool isProper)
		{
			PhraseCandidate pc;
			// The proper flag is taken from the first time a phrase is seen.
			if (_phraseDictionary.TryGetValue(phrase, out pc))
			{
				++pc.Count;
				return;
			}
			_phraseDictionary.Add(phrase, new PhraseCandidate(phrase, 1, isProper));
		}


		private void GetSuggestedPhrases(ref List<string> candidates)
		{
			foreach (KeyValuePair<string, PhraseCandidate> kvp in _phraseDictionary)
			{
				if (kvp.Value.IsProper || kvp.Value.Count > 1)
					candidates.Add(kvp.Value.Phrase);
			}
		}
	}
}
