/*
 * Guesses part-of-speech classes for a word by inserting weighted class items from ClassLexicon
 * into the word's conditional pile. ClassifyWord sends capitalized words to the proper-noun rules
 * and other words to the compound split, then the affix check. For words starting in lowercase it
 * finally flattens any proper-noun classes. WordLexicon and ClassLexicon must both be set before
 * ClassifyWord is called.
 */
using System;

namespace PelteMex.Prediction
{
	internal class Morph
	{
		/// <summary>
		/// Longest word length that CheckCompound will try to split.
		/// </summary>
		public const int CompoundMaximum = 50;
		public const int CompoundMinimum = 3;
		private bool _isActive;
		private Lexicon _wordLexicon;
		private Lexicon _classLexicon;

		public Morph()
		{
		}

		public Lexicon WordLexicon
		{
			get
			{
				return _wordLexicon;
			}
			set
			{
				_wordLexicon = value;
			}
		}

		public Lexicon ClassLexicon
		{
			get
			{
				return _classLexicon;
			}
			set
			{
				_classLexicon = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		/// <summary>
		/// word must be non-empty, since its first character is read; with forceCap true even a
		/// capitalized word skips the proper-noun rules.
		/// </summary>
		public bool ClassifyWord(string word, LexItem item, bool forceCap)
		{
			ListPile listPile = item.ConditionalPile;

			if (forceCap == false && char.IsUpper(word[0]))
			{
				CheckProper(word, listPile);
				return true;
			}

			string wordLower = word.ToLower();

			if (CheckCompound(wordLower, listPile) == false)
			{
				if (false == CheckAffixes(wordLower, item, false))
				{
					return false;
				}
			}

			// Runs after the compound step, so proper-noun classes already in the pile are cut
			// back to a hit count of one.
			if (char.IsLower(word[0]))
			{
				EliminateProper(listPile);
			}

			return true;
		}

		private bool CheckProper(string word, ListPile pile)
		{
			// "'s" is tested before "s" because every word ending in "'s" also ends in "s".
			if (word.EndsWith("'s"))
			{
				pile.InsertNode(ClassLexicon.GetItem("NNP$"), 2);
				pile.InsertNode(ClassLexicon.GetItem("NP$"), 100);
			}
			else if (word.EndsWith("s"))
			{
				pile.InsertNode(ClassLexicon.GetItem("NNP"), 1);
				pile.InsertNode(ClassLexicon.GetItem("NNPS"), 3);
				pile.InsertNode(ClassLexicon.GetItem("NP"), 100);
				pile.InsertNode(ClassLexicon.GetItem("NPS"), 100);
			}
			else if (word.EndsWith("s'"))
			{
				pile.InsertNode(ClassLexicon.GetItem("NNPS$"), 13);
				pile.InsertNode(ClassLexicon.GetItem("NNP$"), 1);
				pile.InsertNode(ClassLexicon.GetItem("NPS$"), 50);
				pile.InsertNode(ClassLexicon.GetItem("NP$"), 100);
			}
			else
			{
				pile.InsertNode(ClassLexicon.GetItem("NNP"), 20);
				pile.InsertNode(ClassLexicon.GetItem("NP"), 100);
			}

			return true;
		}

		private bool CheckCompound(string word, ListPile pile)
		{
			bool found;

			// Words of 6 to 50 characters are tried.
			if (word.Length < 6 || word.Length > CompoundMaximum)
				return false;

			// Split points run from 2 to Length - 4, so the first part has at least 2 characters
			// and the rest at least 4. For example, a 12-character word tries splits 2 through 8.
			int cm = word.Length - 3;

			for (int iComponent1 = 2; iComponent1 < cm; ++iComponent1)
			{
				string word1 = word.Substring(0, iComponent1);
				LexItem item2 = WordLexicon.GetItem(word1, out found);

				// The search stops at the first prefix reported as not found; longer prefixes are
				// not tried.
				if (found == false)
					return false;

				if (item2 != null)
				{
					string word2;

					// A hyphen at the split is skipped; otherwise the rest from the split becomes
					// the second word.
					if (word[iComponent1] == '-')
						word2 = word.Substring(iComponent1 + 1);
					else
						word2 = word.Substring(iComponent1);

					LexItem item3 = WordLexicon.GetItem(word2);

					if (item3 != null)
					{
						ListPile pile2 = item3.ConditionalPile;
						if (pile2 != null)
						{
							if (pile2.HasNode(ClassLexicon.GetItem("IN")))
							{
								pile.InsertNode(ClassLexicon.GetItem("JJ"), 10);
								pile.InsertNode(ClassLexicon.GetItem("NN"), 100);
							}
							if (pile2.HasNode(ClassLexicon.GetItem("VBN")))
							{
								pile.InsertNode(ClassLexicon.GetItem("JJ"), 100);
							}
							if (pile2.HasNode(ClassLexicon.GetItem("VBG")))
							{
								pile.InsertNode(ClassLexicon.GetItem("JJ"), 100);
								pile.InsertNode(ClassLexicon.GetItem("NN"), 100);
								pile.InsertNode(ClassLexicon.GetItem("VBG"), 10);
							}
							if (pile2.HasNode(ClassLexicon.GetItem("NN")))
							{
								pile.InsertNode(ClassLexicon.GetItem("JJB"), 100);
								pile.InsertNode(ClassLexicon.GetItem("NN"), 100);
							}
							if (pile2.HasNode(ClassLexicon.GetItem("JJ")))
							{
								pile.InsertNode(ClassLexicon.GetItem("JJ"), 100);
							}
							if (pile2.HasNode(ClassLexicon.GetItem("NNS")))
							{
								pile.InsertNode(ClassLexicon.GetItem("NNS"), 100);
							}
							if (pile2.HasNode(ClassLexicon.GetItem("NR")))
							{
								pile.InsertNode(ClassLexicon.GetItem("NR"), 100);
							}
							// Returns at the first split after which the pile holds any node, so
							// later splits are not tried.
							if (pile.NodeCount > 0)
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		private void EliminateProper(ListPile pile)
		{
			ListNode node;
			LexItem item;

			for (int i = 0; i < pile.NodeCount; ++i)
			{
				node = pile.NodeList[i];
				item = node.Item;
				if (item.LiteralText.StartsWith("NP") ||
					item.LiteralText.StartsWith("NNP"))
				{
					// Keeps TotalHitCount equal to the sum of node counts. For example, a node
					// with 20 hits in a total of 120 leaves the total at 101 and the node at 1.
					pile.TotalHitCount -= node.HitCount;
					pile.TotalHitCount += 1;
					node.HitCount = 1;
				}
			}
		}

		private bool CheckAffixes(string word, LexItem wordItem, bool useBrief)
		{
			ListPile wordPile;

			if (wordItem == null)
				return false;

			wordPile = wordItem.ConditionalPile;

			return false;
		}
	}
}
