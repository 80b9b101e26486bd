/*
 * Fills word-prediction buttons on the main window with suggestions for the text typed so far.
 * FindButtons must run first: it walks the enabled, visible atom tree, collects word-predictor
 * buttons in reading order (top to bottom, then left to right) and groups phrase buttons that
 * share a tag set. Predict then asks the shared predictor for a list, skips entries the context
 * already ends with, and fills any buttons left over with dictionary lemmas that extend the last
 * typed word. With the PredictOnlyOnce setting on, a record of words already shown persists
 * between calls, is reset when the context changes, and is consulted by the word validator.
 */
using Charity;
using PelteMex.LWData;
using PelteMex.Prediction;
using ProjectSys;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace PelteMex.Atom
{
	public class Predictor : IDisposable
	{
		/// <summary>
		/// Vertical tolerance in pixels: buttons whose Y values differ by at most this much are
		/// treated as one row when ordering.
		/// </summary>
		private const int ButtonGraceY = 3;
		private const int MaxPhraseWords = 4;

		public bool DoPrediction { get; set; }
		private List<Button> _predictionButtonList;
		private List<Button> _phrasePredictionButtonList;
		private List<List<Button>> _phraseTagGroupingList;
		/// <summary>
		/// Lowercased words already shown, used only as a set (the values are ignored) while
		/// PredictOnlyOnce is on.
		/// </summary>
		private Dictionary<string, int> _previousPredictionDictionary;
		private Dictionary<string, int> _previousPhrasePredictionDictionary;
		private bool _predictionSuspended;
		/// <summary>
		/// Lowercased context from the previous Predict call, compared with the new context to
		/// decide which history to reset.
		/// </summary>
		private string _lastContext;

        private static bool DoSymbolPrediction 
		{ 
			get 
			{ 
				return LWDataManager.Settings.GetBoolean("PredictSymbols", true);
			} 
		}

		private static bool PredictOnlyOnce
		{
			get
			{
				return LWDataManager.Settings.GetBoolean("PredictOnlyOnce", false);
			}
		}

		public Predictor()
		{
			_predictionButtonList = new List<Button>();
			_phrasePredictionButtonList = new List<Button>();
			_previousPredictionDictionary = new Dictionary<string, int>();
			_previousPhrasePredictionDictionary = new Dictionary<string, int>();
			_phraseTagGroupingList = new List<List<Button>>();
			_predictionSuspended = false;
			_lastContext = "";
			// The validator hook is attached only if the setting is on when the object is built;
			// changing the setting later does not add or remove it.
			if (LWDataManager.Predictor != null && PredictOnlyOnce)
			{
				LWDataManager.Predictor.WordValidator.OnSimpleValidation += 
					new SimpleValidationDelegate(ValidatePredictOnlyOnce);
			}
		}

	#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~Predictor()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			
			// The handler is removed whether or not it was attached, and removing a delegate that
			// is not present leaves the event unchanged.
			if (LWDataManager.Predictor != null && 
				LWDataManager.Predictor.WordValidator != null &&
				LWDataManager.Predictor.WordValidator.OnSimpleValidation != null)
			{
				LWDataManager.Predictor.WordValidator.OnSimpleValidation -=
					new SimpleValidationDelegate(ValidatePredictOnlyOnce);
			}
		}

		#endregion

		/// <summary>
		/// Returns false for a word already shown, so the validator can reject it.
		/// </summary>
		public bool ValidatePredictOnlyOnce(string lowerWord)
		{
			return !_previousPredictionDictionary.ContainsKey(lowerWord);
		}
		
		public void FindButtons(MainWindow mainW)
		{
			_predictionButtonList.Clear();
			_phrasePredictionButtonList.Clear();
			_phraseTagGroupingList.Clear();
			RecurForButtons(mainW);
			BuildPhraseTagGrouping();
		}

		/// <summary>
		/// Each phrase button joins the first group whose first member has the same tag set, or
		/// else starts a new group, so groups keep the order of the phrase button list.
		/// </summary>
		private void BuildPhraseTagGrouping()
		{
			if (_phrasePredictionButtonList != null && _phrasePredictionButtonList.Count > 0)
			{
				foreach (Button button in _phrasePredictionButtonList)
				{
					List<Button> group = FindPhraseTagGroup(button);
					if (group != null)
					{
						group.Add(button);
					}
					else
					{
						AddPhraseTagGroup(button);
					}
				}
			}
		}

		private void AddPhraseTagGroup(Button button)
		{
			List<Button> newGroup = new List<Button>(1);
			newGroup.Add(button);
			_phraseTagGroupingList.Add(newGroup);
		}

		private List<Button> FindPhraseTagGroup(Button button)
		{
			foreach (List<Button> group in _phraseTagGroupingList)
			{
				if (group.Count > 0 && SameTags(button, group[0]))
				{
					return group;
				}
			}
			return null;
		}

		/// <summary>
		/// Tag lists match when both are null, or when their counts are equal and every tag of the
		/// first list occurs in the second; order does not matter, so {"food","drink"} matches
		/// {"drink","food"}.
		/// </summary>
		private bool SameTags(Button button1, Button button2)
		{
			if (button1.PredictionTags == null || button2.PredictionTags == null)
				return button1.PredictionTags == button2.PredictionTags;
			if (button1.PredictionTags.Count != button2.PredictionTags.Count)
				return false;
			foreach (String tag1 in button1.PredictionTags)
			{
				bool foundMatch = false;
				foreach (String tag2 in button2.PredictionTags)
				{
					if (tag1 == tag2)
					{
						foundMatch = true;
						break;
					}
				}
				if (!foundMatch)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Disabled or hidden atoms end the walk for their whole subtree, and a button's children
		/// are searched only when it is a group button.
		/// </summary>
		private void RecurForButtons(Atom atom)
		{
			if (!atom.Enabled || !atom.Visible)
				return;

			Button button = atom as Button;
			if(button != null)
			{
				if (button.ButtonType == ButtonType.WordPredictor)
					AddToPredictors(button);
				if (button.ButtonType != ButtonType.Group)
					return;
			}

			if (atom.HasChildren)
			{
				ReadOnlyCollection<Atom> atoms = ((AtomOpen)atom).Children;
				for (int i = 0; i < atoms.Count; i++)
				{
					RecurForButtons(atoms[i]);
				}
			}
		}
		
		/// <summary>
		/// Insertion sort: the new button goes before the first button it sorts ahead of, or else
		/// at the end, which keeps the list in reading order; j always equals i here.
		/// </summary>
		private void AddToPredictors(Button newButton)
		{
			int j = 0;
			bool added = false;
			for (int i = 0; i < _predictionButtonList.Count; i++)
			{
				if (CompareButtonRects(newButton.BoundingBox, _predictionButtonList[i].BoundingBox) < 0)
				{
					_predictionButtonList.Insert(j, newButton);
					added = true;
					break;
				}
				j++;
			}
			if (!added)
				_predictionButtonList.Add(newButton);
		}
		
		private void AddToPhrasePredictors(Button newButton)
		{
			int j = 0;
			bool added = false;
			for (int i = 0; i < _phrasePredictionButtonList.Count; i++)
			{
				if (CompareButtonRects(newButton.BoundingBox, _phrasePredictionButtonList[i].BoundingBox) < 0)
				{
					_phrasePredictionButtonList.Insert(j, newButton);
					added = true;
					break;
				}
				j++;
			}
			if (!added)
				_phrasePredictionButtonList.Add(newButton);
		}
		
		/// <summary>
		/// Example with a grace of 3: Y 10 against 12 gives diffY -2, inside the grace, so X
		/// decides; Y 10 against 20 gives -10, so r1 sorts first whatever its X.
		/// </summary>
		private static int CompareButtonRects(Rectangle r1, Rectangle r2)
		{
			int diffY = r1.Y - r2.Y;
			// is r1 "less than" r2?
			if (diffY < 0 && diffY < -ButtonGraceY)
				return -1;
			// is r1 "greater than" r2?
			if (diffY > ButtonGraceY)
				return 1;
			// r1 and r2 are about the same y; compare the x coordinate.
			return r1.X - r2.X;
		}
		
		/// <summary>
		/// Forgets both the word history and the phrase history, so every suggestion may be shown
		/// again.
		/// </summary>
		public void ClearPrevious()
		{
			if (_previousPredictionDictionary != null)
				_previousPredictionDictionary.Clear();
			if (_previousPhrasePredictionDictionary != null)
				_previousPhrasePredictionDictionary.Clear();
		}

		private void ClearPreviousWords()
		{
			if (_previousPredictionDictionary != null)
				_previousPredictionDictionary.Clear();
		}
		
		/// <summary>
		/// When prediction is off, suspended, or there are no buttons, every button is blanked.
		/// Otherwise the predictor's list fills the buttons in order, and if the list runs out,
		/// lemmas from the active lemma store fill the rest.
		/// </summary>
		public void Predict(string originalContext, MpsMediaCacheManager mediaManager)
		{
			if (!DoPrediction || _predictionSuspended || ((_predictionButtonList == null || _predictionButtonList.Count == 0) &&
				(_phrasePredictionButtonList == null || _phrasePredictionButtonList.Count == 0)))
			{
				ClearAllPredictors();
				return;
			}
			// Lowercased once for the history checks and the ending checks; the predictor and the
			// stem lookup still receive the original casing.
			string context = originalContext.ToLower();
			if(_predictionButtonList != null && _predictionButtonList.Count > 0)
			{
				if (PredictOnlyOnce)
				{
					// Example: after "i li", typing "i lik" keeps the history; "i like " has an
					// empty last word, but the whole text still extends "i li", so only the word
					// history is cleared; "i want" clears both histories.
					if (IsDifferentContext(context))
					{
						if (IsDifferentPhraseContext(context))
						{
							ClearPrevious();
						}
						else
						{
							ClearPreviousWords();
						}
					}
					_lastContext = context;
				}

				List<string> predictionList = LWDataManager.Predictor.GetPredictionList(originalContext);
				int index = 0;
				// Stays -1 when every button got a prediction; otherwise it holds the first button
				// the predictor list could not fill.
				int lastFullyUsedPredictor = -1;
				for(int i = 0; i < _predictionButtonList.Count; i++)
				{
					string prediction;
					if (GetNextPrediction(predictionList, context, ref index, out prediction))
					{
						SymbolReference symRef = null;
						if (DoSymbolPrediction)
						{
							symRef = LWDataManager.GetBestSymbolRef(prediction, mediaManager);
						}											
						_predictionButtonList[i].SetContent(symRef, prediction);
					}
					else
					{
						lastFullyUsedPredictor = i;
						break;
					}
				}
				if(lastFullyUsedPredictor >= 0)
				{
					// get more words from the dictionary.
					List<Parteme> fullPartemeList = null;
					int partemeIndex = -1;
					string current = originalContext;
					if (!String.IsNullOrEmpty(originalContext))
					{
						char[] trimChars = new char[] { ' ', '\t' };
						// Only the text after the last space or tab serves as the stem, e.g. "i
						// wa" gives "wa".
						int lastWordIndex = originalContext.LastIndexOfAny(trimChars);
						current = (lastWordIndex < 0) ? originalContext : originalContext.Substring(lastWordIndex + 1);
						
						fullPartemeList = GetMatchingPartemeList(current);
						if (fullPartemeList.Count > 0) partemeIndex = 0;
					}
					for(int i = lastFullyUsedPredictor; i < _predictionButtonList.Count; i++)
					{
						// With no stem, no matches, or all matches used, the button is blanked.
						if (partemeIndex < 0 || partemeIndex >= fullPartemeList.Count)
						{
							_predictionButtonList[i].SetContent(null, null);
						}
						else
						{
							string thisOne = fullPartemeList[partemeIndex++].Lemma;
							if (!String.IsNullOrEmpty(current))
							{
								// A lemma found in the other case is rewritten to begin with the
								// typed text: for the stem "wa", "Want" becomes "wa" + "nt",
								// giving "want".
								if (!thisOne.StartsWith(current))
								{
									thisOne = current + thisOne.Substring(current.Length);
								}
							}
							// make sure we don't end up with the same word in two places
							bool alreadyThere = false;
							for (int j = 0; j < i; j++)
							{
								if (_predictionButtonList[j].Text == thisOne)
								{
									alreadyThere = true;
									break;
								}
							}
							if (alreadyThere)
							{
								// On a duplicate the loop stays on this button, and because
								// partemeIndex has already advanced, the next lemma is tried.
								i--;
							}
							else
							{
								if (PredictOnlyOnce)
								{
									_previousPredictionDictionary.Add(thisOne.ToLower(), 0);
								}
								SymbolReference symRef = null;
								if (DoSymbolPrediction)
								{
									symRef = LWDataManager.GetBestSymbolRef(thisOne, null);
								}											
								_predictionButtonList[i].SetContent(symRef, thisOne);
							}
						}
					}
				}
			}
		}
		
		private void ClearAllPredictors()
		{
			if (_predictionButtonList != null)
			{
				for (int i = 0; i < _predictionButtonList.Count; i++)
				{
					_predictionButtonList[i].SetContent(null, null);
				}
			}
			if (_phrasePredictionButtonList != null)
			{
				for (int i = 0; i < _phrasePredictionButtonList.Count; i++)
				{
					_phrasePredictionButtonList[i].SetContent(null, null);
				}
			}

		}
		
		/// <summary>
		/// Looks up inexact matches for the last word, returning an empty list for stems under two
		/// characters. It adds the matches for the other capitalisation ("Ca" also looks up "ca",
		/// and "ca" looks up "Ca"). It then keeps only lemmas longer than the stem that are not
		/// phrases, sentences, songs or functions, and, under PredictOnlyOnce, that have not been
		/// shown yet.
		/// </summary>
		private List<Parteme> GetMatchingPartemeList(string fullStem)
		{
			List<Parteme> matchingPartemeList = new List<Parteme>();
			char[] trimChars = new char[] {' ', '\t'};
			int lastWordIndex = fullStem.LastIndexOfAny(trimChars);
			string stem = (lastWordIndex < 0) ? fullStem : fullStem.Substring(lastWordIndex + 1);
			// if the stem is 0 or 1 characters long, don't look it up
            if (stem.Length <= 1)
                return matchingPartemeList;

            matchingPartemeList =
                LWDataManager.ActiveLemmaBoss.GetInexactPartemeListFromStem(stem);
			if(char.IsUpper(stem[0]))
			{
				// add the all-lowercase words
			    string newStem = stem.ToLower();
				matchingPartemeList = AddOtherCaseMatches(matchingPartemeList, newStem);
			}
			else
			{
				string newStem = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(stem);
				matchingPartemeList = AddOtherCaseMatches(matchingPartemeList, newStem);
			}
			
			List<Parteme> finalKindsOfWords = new List<Parteme>();
			foreach(Parteme par in matchingPartemeList)
			{
				if(par.Lemma.Length > stem.Length)
				{
					if (PredictOnlyOnce)
					{
						if (_previousPredictionDictionary.ContainsKey(par.Lemma.ToLower()))
						{
							continue;
						}
					}
					if(par.POS != PartOfSpeech.Phrase && 
						par.POS != PartOfSpeech.Sentence && 
						par.POS != PartOfSpeech.Song && 
						par.POS != PartOfSpeech.Function)
					{
						finalKindsOfWords.Add(par);
					}
				}
			}

			return finalKindsOfWords;
		}

		/// <summary>
		/// When the first lookup found nothing, the new list replaces it; otherwise the new matches
		/// are appended to the first list in place.
		/// </summary>
		private List<Parteme> AddOtherCaseMatches(List<Parteme> matchingPartemeList, string newStem)
		{
		    List<Parteme> newWords =
		        LWDataManager.ActiveLemmaBoss.GetInexactPartemeListFromStem(newStem);
		    if (newWords.Count > 0)
		    {
		        if (matchingPartemeList == null || matchingPartemeList.Count == 0)
		        {
		            matchingPartemeList = newWords;
		        }
		        else if (newWords != null && newWords.Count > 0)
		        {
		            matchingPartemeList.AddRange(newWords);
		        }
		    }
		    return matchingPartemeList;
		}

		private void GetNWordsIndex(string context, int nwords, out int index)
		{
			index = context.Length;
			if (!SkipToWordBeginning(context, ref index, false))
			{
				index = -1;
				return;
			}
			for (int i = 1; i < nwords; i++)
			{
				if (!SkipToWordBeginning(context, ref index, true))
				{
					index = -1;
					return;
				}
			}
		}

		private static bool SkipToWordBeginning(string context, ref int index, bool skipNonword)
		{
			if (index <= 0)
				return false;
			index--;
			if(skipNonword)
				while(!LWDataManager.IsWordCharacter(context[index]))
				    if(--index < 0)
				        return false;
			while(index >= 0 && LWDataManager.IsWordCharacter(context[index]))
				index--;
			index++;
			return true;
		}

		/// <summary>
		/// An empty new last word (the context is empty or ends in a non-word character) always
		/// counts as different, and an empty previous word never does; otherwise the contexts
		/// differ unless the new word extends the old one, so "lik" after "li" is the same.
		/// </summary>
		private bool IsDifferentContext(string newContext)
		{
			string lastNewWord = GetLastWord(newContext);
			string lastContextWord = GetLastWord(_lastContext);
			if (lastNewWord.Length == 0)
				return true;
			if (lastContextWord.Length == 0)
				return false;
			return !lastNewWord.StartsWith(lastContextWord);
		}

		/// <summary>
		/// Same rule applied to the whole context: the new text counts as the same only when it
		/// begins with the previous text.
		/// </summary>
		private bool IsDifferentPhraseContext(string newContext)
		{
			if (newContext.Length == 0)
				return true;
			if (_lastContext.Length == 0)
				return false;
			return !newContext.StartsWith(_lastContext);
		}
		
		/// <summary>
		/// Scans back over word characters and returns the trailing run: "i like" gives "like",
		/// while "i like " gives an empty string.
		/// </summary>
		private static string GetLastWord(string context)
		{
			if (context == null)
				return String.Empty;
			int endWord;
			for (endWord = context.Length - 1; endWord >= 0; endWord--)
			{
				if (!LWDataManager.IsWordCharacter(context[endWord]))
					break;
			}
			endWord++;
			if (endWord == context.Length)
				return String.Empty;
			return context.Substring(endWord);
		}

		/// <summary>
		/// Advances index past entries the context already ends with (ignoring case) and, under
		/// PredictOnlyOnce, past entries already shown, recording each word it returns. Example:
		/// the context "i want" skips the prediction "want". A null list yields nothing.
		/// </summary>
		private bool GetNextPrediction(List<string> predictionList, string context, ref int index, out string label)
		{
			if (predictionList == null)
			{
				label = null;
				return false;
			}
			while (index < predictionList.Count)
			{
				label = predictionList[index++];
                string labelLower = label.ToLower();
                if (!context.EndsWith(labelLower, true, CultureInfo.CurrentCulture))
				{
					if (!PredictOnlyOnce)
						return true;
					if (!_previousPredictionDictionary.ContainsKey(labelLower))
					{
						_previousPredictionDictionary.Add(labelLower, 0);
						return true;
					}
				}
			}
			label = null;
			return false;
		}

		/// <summary>
		/// While suspended, Predict blanks every button instead of predicting.
		/// </summary>
		internal void SuspendPrediction()
		{
			_predictionSuspended = true;
		}
		internal void ResumePrediction()
		{
			_predictionSuspended = false;
		}
	}
}
