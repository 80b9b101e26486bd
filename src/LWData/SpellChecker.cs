/*
 * Decides whether a word is spelled acceptably and offers corrections. CheckWord accepts known
 * words, words with digits or non-word characters, and capitalised words that are known in lower
 * case. For compound forms it checks each hyphen part or the text before an apostrophe.
 * CheckWordAndSuggest first consults a misspelling table read from the current language's
 * tab-separated file, then asks LemmaBoss for neighbouring words at distance 1 and then 2.
 * UpdateLanguage reloads that table.
 */
using System;
using System.IO;
using Charity;
using System.Collections.Generic;
namespace PelteMex.LWData
{
	public class SpellChecker
	{
		private Dictionary<string, string> _misspellingDictionary;
		const int MaxSuggestionDistance = 2;
		public SpellChecker()
		{
			_misspellingDictionary = new Dictionary<string, string>(100);

			LoadMisspellings();
		}

		public void UpdateLanguage()
		{
			LoadMisspellings();
		}

		public void Close()
		{
			_misspellingDictionary = null;
		}

		/// <summary>
		/// Returns true for null or blank input. A hyphenated word passes only if every non-empty
		/// part passes, so "well-knwn" fails when "knwn" does. With an apostrophe, only the first
		/// part is checked, so "dog's" is judged as "dog".
		/// </summary>
		public bool CheckWord(LemmaBoss lemmaBoss, string word)
		{
			if (word == null)
			{
				return true;
			}

			// Leading and trailing spaces, hyphens and apostrophes are stripped, so "-word'" is
			// checked as "word".
			char[] trimChars = new char[] { ' ', '-', '\'' };
			word = word.Trim(trimChars);
			if (String.IsNullOrEmpty(word))
			{
				return true;
			}
			if (lemmaBoss.IsKnownWord(word))
			{
				return true;
			}
			if (IsNotReallyAWord(word))
			{
				return true;
			}
			if (Char.IsUpper(word[0]) && lemmaBoss.IsKnownWord(word.ToLower()))
			{
				return true;
			}

			if (word.Contains("-"))
			{
				//Check the parts
				string[] hyphenWords = word.Split('-');
				foreach (string hyphenWord in hyphenWords)
				{
					string trimmedWord = hyphenWord.Trim();
					if (trimmedWord != null && trimmedWord.Length > 0 && !CheckWord(lemmaBoss, trimmedWord))
					{
						return false;
					}
				}
				return true;
			}
			else if (word.Contains("'"))
			{
				//Check the first part
				string[] apostrophWords = word.Split('\'');
				return CheckWord(lemmaBoss, apostrophWords[0]);
			}
			return false;
		}

		private bool IsNotReallyAWord(string word)
		{
			for (int i = 0; i < word.Length; i++)
			{
				if (Char.IsDigit(word[i]) || !LWDataManager.IsWordCharacter(word[i]))
				{
					return true;
				}
			}
			return false;
		}

		public bool CheckWordAndSuggest(LemmaBoss lemmaBoss, string word, out List<string> suggestionList)
		{
			if (CheckWord(lemmaBoss, word))
			{
				suggestionList = null;
				return true;
			}

			// Only whitespace is trimmed here, unlike in CheckWord, so a table key must match the
			// word along with any hyphens or apostrophes it carries.
			word = word.Trim();

			string mispellingSuggestions;
			if (_misspellingDictionary.TryGetValue(word, out mispellingSuggestions) && mispellingSuggestions != null)
			{
				// A table value may hold several corrections separated by commas, and each is
				// trimmed into its own suggestion.
				string[] tempList = mispellingSuggestions.Split(',');
				suggestionList = new List<string>(tempList.Length);
				for (int i = 0; i < tempList.Length; i++)
				{
					suggestionList.Add(tempList[i].Trim());
				}
				return false;
			}

			// The nearest distance that yields anything wins. The lowercase form is tried only for
			// capitalised words, and inflected-form neighbours are merged in without duplicates.
			for (int suggestionDistance = 1; suggestionDistance <= MaxSuggestionDistance; suggestionDistance++)
			{
				for (int i = 0; i < 2; i++) //Try the word as typed, and then try the word all lowercase
				{
					string curWord = word;
					if (i == 1)
					{
						if (!Char.IsUpper(word[0]))
						{
							break; //Already checked as entered, no point looking at matches for the lowercase word
						}
						//Else, we've checked the word as given, time to look for suggestions to the all-lowercase version
						curWord = word.ToLower();

					}

					List<string> tempList = null;
					suggestionList = lemmaBoss.GetWordListFromNeighbors(curWord, suggestionDistance);
					tempList = lemmaBoss.GetInflectedWordListFromNeighbors(curWord, suggestionDistance);
					if (tempList.Count > 0)
					{
						foreach (string tempWord in tempList)
						{
							if (!suggestionList.Contains(tempWord))
							{
								suggestionList.Add(tempWord);
							}
						}
					}
					if (suggestionList.Count > 0)
					{
						return false;
					}
				}
			}
			suggestionList = null;
			return false;
		}

		private void LoadMisspellings()
		{
			// The dictionary is started afresh here, so after UpdateLanguage only entries from the
			// current language's file remain.
			_misspellingDictionary = new Dictionary<string, string>(100);
			string misspellingsPath = CultureBoss.GetSpellingPath(null);
			if (File.Exists(misspellingsPath))
			{
				// The reader detects the encoding from a byte order mark. Lines that do not split
				// into exactly two tab-separated parts, or that have an empty side, are skipped,
				// and a repeated misspelling keeps its last correction.
				StreamReader reader = new StreamReader(misspellingsPath, true);
				string currentLine;
				while ((currentLine = reader.ReadLine()) != null)
				{
					string[] parts = currentLine.Split('\t');
                    if (parts.Length == 2)
                    {
                        string misspelling = parts[0].Trim();
                        string correction = parts[1].Trim();
                        if (misspelling.Length > 0 && correction.Length > 0)
                        {
                            _misspellingDictionary[misspelling] = correction;
                        }
                    }
				}

				reader.Close();
			}
		}
	}
}
