/*
 * Wires the word prediction engine together and exposes it to COM clients through
 * IPelteMexPredictBoss. InitializeBasicPrediction must run first. It loads the global lexicon and
 * an optional class lexicon, creates or loads the user lexicon, sets the static lexicon, context
 * and tagger fields that other types read, and builds a MasterModel from six weighted submodels.
 * Each DoPrediction pushes the caller's context into every lexicon's PredictContext and
 * regenerates WordModel.FinalBest, which the list methods turn into strings. User words are kept
 * in memory with calibrated hit counts and are stored on disk as 1 to 100 percentages, converted
 * by GetCalibratedHitCount and GetFractionalHitCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace PelteMex.Prediction
	{
	//====================================================
	//  Boss Interface : IPelteMexPredictBoss
	//====================================================
	public partial interface IPelteMexPredictBoss
		{
		/// <summary>
		/// These five members make up the COM surface. With ClassInterfaceType.None, COM clients
		/// reach PredictBoss only through this interface.
		/// </summary>
		void InitializeBasicPrediction(string wordPath, string classPath);
		void DoPrediction(string context);
		List<string> GetPredictionList(string context);
		System.Collections.Generic.List<string> GetSimplePredictionList(string context);
		List<string> RefillPredictionList();
		}

	//=============================================================
	//  Boss Object : PredictBoss 
	//=============================================================
	//===========================================================
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("b7892767-0541-3d89-87b0-1420c085aeb6")]
	public class PredictBoss : IPelteMexPredictBoss
		{
		public string UserLexiconPath { get; set; }
		public List<Lexicon> WordLexiconList { get; set; }
		/// <summary>
		/// After initialization, index 0 is the global lexicon, because it is added to the list
		/// first.
		/// </summary>
		public Lexicon WordLexicon { get { if (WordLexiconList.Count <= 0) return null; else return WordLexiconList[0]; } }
		public Lexicon ClassLexicon { get; set; }
		public Validator WordValidator { get; set; }
		public MasterModel WordModel { get; set; }
		public Context GlobalContext { get; set; }
		public Recency GlobalRecency { get; set; }
		/// <summary>
		/// Static, so every PredictBoss constructor resets the shared value to DemoteMismatch.
		/// </summary>
		public static CapHandlingEnum CapHandling { get; set; }

		//-----------------------------------------------------------
		//	Constructor PredictBoss
		//-----------------------------------------------------------
		//===========================================================
		public PredictBoss()
			{
			WordLexiconList = new List<Lexicon>();
			GlobalContext = new Context();
			CapHandling = CapHandlingEnum.DemoteMismatch;
			// An empty string lets RefillPredictionList run even before any DoPrediction call.
			_lastContext = "";
			}

		//-----------------------------------------------------------
		//	Function InitializeBasicPrediction
		//-----------------------------------------------------------
		//===========================================================
		public void InitializeBasicPrediction(string wordPath)
			{
			// Runs with no class lexicon, so no tagger is set up.
			InitializeBasicPrediction(wordPath, null);
			}

		//-----------------------------------------------------------
		//	Function InitializeBasicPrediction
		//-----------------------------------------------------------
		//===========================================================
		public void InitializeBasicPrediction(string wordPath, string classPath)
            {
			// Each call appends new lexicons to WordLexiconList without clearing it. The name
			// lookups below return the first match.
			Lexicon classLexicon = null;

			// Global Lexicon
			Lexicon globalLexicon = new Lexicon("Global Lexicon");
			WordLexiconList.Add(globalLexicon);

			// User Lexicon
			Lexicon userLexicon = new Lexicon("User Lexicon");
			WordLexiconList.Add(userLexicon);

			// Class Lexicon and Tagger
            if (!String.IsNullOrEmpty(classPath) && File.Exists(classPath))
                {
                // The class lexicon is loaded before the global one, and each points to the other
                // as its helper. The global Load is told whether a class lexicon exists.
                classLexicon = new Lexicon("Class Lexicon");
				ClassLexicon = classLexicon;
				classLexicon.Load(classPath, true);

                globalLexicon.HelperLexicon = classLexicon;
                classLexicon.HelperLexicon = globalLexicon;

                // Models with class input tag the word context through this tagger.
                Model.StaticTagger = new Tagger();
                Model.StaticTagger.WordLexicon = globalLexicon;
                Model.StaticTagger.ClassLexicon = classLexicon;
                }

			// Statics
			Node.StaticLexicon = globalLexicon;
			// Both static lexicon fields are assigned before globalLexicon.Load runs.
			Pile.StaticLexicon = globalLexicon;

			// Lexicons
			globalLexicon.Load(wordPath, true, classLexicon != null);
			// An empty word file still leaves a usable lexicon, with only its markers set up. The
			// parser then takes its language from the loaded lexicon.
			if (globalLexicon.ItemCount == 0) globalLexicon.InitializeMarkers();
			Parser.Instance.Language = globalLexicon.Language;
			Parser.Instance.Initialize();
			userLexicon.Language = globalLexicon.Language;

			// User Lexicon
			if (UserLexiconPath == null) UserLexiconPath = string.Format("{0}\\UserLexicon.lex", Path.GetDirectoryName(wordPath));
			// The default path is UserLexicon.lex in the directory of the word file. A missing
			// file gives an empty user lexicon with markers.
			if (File.Exists(UserLexiconPath)) LoadUserLexicon(userLexicon);
			else userLexicon.InitializeMarkers();

			// Validator
			WordValidator = new Validator();

			// TEXT MODEL
			globalLexicon.GeneratePrestoredBests(2, 500, 150, null);
			// The global lexicon shares GlobalContext, while the user lexicon gets its own
			// Context. Both are updated on each DoPrediction.
			globalLexicon.PredictContext = GlobalContext;
			globalLexicon.PredictContext.WordLexicon = globalLexicon;

			userLexicon.PredictContext = new Context();
			userLexicon.PredictContext.WordLexicon = userLexicon;

			// W/C (Word Costs)
			double wcm = 1;

			// Statics
			Model.StaticContext = GlobalContext;
			// The Model, Validator and BestEntry statics are shared by every instance, so a second
			// PredictBoss would replace them.
			Validator.StaticContext = GlobalContext;
			BestEntry.StaticLexicon = globalLexicon;

			// Unigram		
			SingleModel wordSingle = new SingleModel("Word Unigram");
			wordSingle.Depth = 1;
			wordSingle.Length = 50;
			// The word n-gram weights 0.1, 0.5 and 0.4 add up to 1. Only these three are scaled by
			// wcm; the recency and user models use fixed weights.
			wordSingle.Weight = 0.1 * wcm;
			wordSingle.InitialElementType = ModelElementEnum.Word;
			wordSingle.FinalElementType = ModelElementEnum.Word;
			wordSingle.DirectElementType = ModelElementEnum.Word;
			wordSingle.ModelType = ModelTypeEnum.NGram;
			wordSingle.ModelSource = ModelSourceEnum.Lexicon;
			wordSingle.DropDepth = 3;

			// Bigram		
			SingleModel wordDouble = new SingleModel("Word Bigram");
			wordDouble.Depth = 2;
			wordDouble.Length = 50;
			wordDouble.Weight = 0.5 * wcm;
			wordDouble.InitialElementType = ModelElementEnum.Word;
			wordDouble.FinalElementType = ModelElementEnum.Word;
			wordDouble.DirectElementType = ModelElementEnum.Word;
			wordDouble.ModelType = ModelTypeEnum.NGram;
			wordDouble.ModelSource = ModelSourceEnum.Lexicon;
			wordDouble.DropDepth = 3;

			// Trigram
			SingleModel wordTriple = new SingleModel("Word Trigram");
			wordTriple.Depth = 3;
			wordTriple.Length = 50;
			wordTriple.Weight = 0.4 * wcm;
			wordTriple.InitialElementType = ModelElementEnum.Word;
			wordTriple.FinalElementType = ModelElementEnum.Word;
			wordTriple.DirectElementType = ModelElementEnum.Word;
			wordTriple.ModelType = ModelTypeEnum.NGram;
			wordTriple.ModelSource = ModelSourceEnum.Lexicon;
			wordTriple.DropDepth = 3;

			// Recency
			GlobalRecency = new Recency();
			GlobalRecency.UseDedicatedLexicon = true;
			// Recency is built from the global lexicon. Its own dedicated lexicon is appended as
			// the third entry in WordLexiconList, so DoPrediction sets that lexicon's context too.
			GlobalRecency.GlobalLexicon = WordLexicon;
			GlobalRecency.Depth = 2;
			GlobalRecency.HistoryLimit = 500;
			GlobalRecency.ReadyCount = 25;
			GlobalRecency.Prepare();
			WordLexiconList.Add(GlobalRecency.WordLexicon);

			// Recency Unigram
			SingleModel recenceSingle = new SingleModel("Recency Unigram");
			recenceSingle.Depth = 1;
			recenceSingle.Length = 50;
			recenceSingle.Weight = 0.015;
			recenceSingle.InitialElementType = ModelElementEnum.Word;
			recenceSingle.FinalElementType = ModelElementEnum.Word;
			recenceSingle.DirectElementType = ModelElementEnum.Word;
			recenceSingle.ModelType = ModelTypeEnum.Recency;
			recenceSingle.LocalRecency = GlobalRecency;
			recenceSingle.ModelSource = ModelSourceEnum.Lexicon;
			recenceSingle.DropDepth = 3;

			// Recency Bigram
			SingleModel recenceDouble = new SingleModel("Recency Bigram");
			recenceDouble.Depth = 2;
			recenceDouble.Length = 50;
			// This equals 0.025. Together with 0.015, recency adds a small boost over the word
			// models.
			recenceDouble.Weight = 0.25 * 0.1;
			recenceDouble.InitialElementType = ModelElementEnum.Word;
			recenceDouble.FinalElementType = ModelElementEnum.Word;
			recenceDouble.DirectElementType = ModelElementEnum.Word;
			recenceDouble.ModelType = ModelTypeEnum.Recency;
			recenceDouble.LocalRecency = GlobalRecency;
			recenceDouble.ModelSource = ModelSourceEnum.Lexicon;
			recenceDouble.DropDepth = 3;

			// Local Unigram		
			SingleModel localSingle = new SingleModel("User Word Unigram");
			localSingle.Depth = 1;
			localSingle.Length = 50;
			localSingle.Weight = 0.1;
			localSingle.InitialElementType = ModelElementEnum.Word;
			localSingle.FinalElementType = ModelElementEnum.Word;
			localSingle.DirectElementType = ModelElementEnum.Word;
			localSingle.ModelType = ModelTypeEnum.NGram;
			localSingle.ModelSource = ModelSourceEnum.Lexicon;
			// This unigram draws its candidates only from the user lexicon. The user lexicon keeps
			// the global unigram as its reference model.
			localSingle.InitialLexicon = userLexicon;		// User Words
			localSingle.FinalLexicon = userLexicon;			// User Words
			userLexicon.ReferenceModel = wordSingle;

			// Master Unigram Word Model
			WordModel = new MasterModel("Trigram + User + Recency");
			WordModel.AddModel(wordSingle);
			WordModel.AddModel(wordDouble);
			WordModel.AddModel(wordTriple);
			
			WordModel.AddModel(recenceSingle);
			WordModel.AddModel(recenceDouble);
			
			WordModel.AddModel(localSingle);
			WordModel.Length = 50;
			WordModel.InitialElementType = ModelElementEnum.Word;
			WordModel.FinalElementType = ModelElementEnum.Word;
			WordModel.DirectElementType = ModelElementEnum.Word;
			WordModel.UseTrigramAdjustment = true;
			// The master combines all six submodels added above, in that order, into a final list
			// of 50, prepared against the global lexicon.
			WordModel.PrepareFinal(globalLexicon);
			}

		//-----------------------------------------------------------
		//	Function LoadUserLexicon
		//-----------------------------------------------------------
		//===========================================================
		public void LoadUserLexicon(Lexicon userLexicon)
			{
			userLexicon.LoadLexiconFromASCII(UserLexiconPath);
			// The file holds 1 to 100 percentages, and these are converted to hit counts sized to
			// the global lexicon.
			foreach (LexItem item in userLexicon.ItemList) item.HitCount = GetCalibratedHitCount(item.HitCount);
			}

		//-----------------------------------------------------------
		//	Function SaveUserLexicon
		//-----------------------------------------------------------
		//===========================================================
		public void SaveUserLexicon(Lexicon userLexicon)
			{
			// Converts counts to percentages for the file and then back again. The in-memory
			// lexicon keeps calibrated counts after saving.
			foreach (LexItem item in userLexicon.ItemList) item.HitCount = GetFractionalHitCount(item.HitCount);
			userLexicon.SaveLexiconToASCII(UserLexiconPath);
			foreach (LexItem item in userLexicon.ItemList) item.HitCount = GetCalibratedHitCount(item.HitCount);
			}

		//-----------------------------------------------------------
		//	Function DoPrediction
		//-----------------------------------------------------------
		//===========================================================
		private string _lastContext;

		public void DoPrediction(string context)
			{
			// The context is kept so that RefillPredictionList can predict again with it.
			_lastContext = context;
			foreach (var lexicon in WordLexiconList) 
				{
				lexicon.PredictContext.SetWordContext(context); 
				}
			// Recency updates only while it is switched on.
			if (GlobalRecency != null && GlobalRecency.IsActive) GlobalRecency.Update();
			// The tags of the last context no longer hold.
			if (Model.StaticTagger != null) Model.StaticTagger.IsValid = false;
			// Regenerates WordModel.FinalBest, which every list method below reads after this
			// call.
			WordModel.GenerateList(null, WordValidator);
			}

		//-----------------------------------------------------------
		//	Function GetPredictionArray
		//-----------------------------------------------------------
		//===========================================================
		public string[] GetPredictionArray(string context)
			{
			return GetPredictionList(context).ToArray();
			}

		//-----------------------------------------------------------
		//	Function GetPredictionList
		//-----------------------------------------------------------
		//===========================================================
		public List<string> GetPredictionList(string context)
			{
			DoPrediction(context);
			List<string> list = new List<string>();
			foreach (BestEntry best in WordModel.FinalBest)
                {
                // Each word is recased to match the literal characters typed. When the context
                // forces capitalization, the first letter is upper-cased as well.
                string text = best.Item.GetCapitalCorrectedText(GlobalContext.LiteralCharacterContext);
                if (GlobalContext.ForceCapitalization) text = String.Concat(Char.ToUpper(text[0]).ToString(), text.Substring(1));
                list.Add(text);
                }
			return list;
			}

		//-----------------------------------------------------------
		//	Function GetSimplePredictionList
		//-----------------------------------------------------------
		//===========================================================
		public List<string> GetSimplePredictionList(string context)
			{
			DoPrediction(context);
			List<string> list = new List<string>();
			// Unlike GetPredictionList, this applies no capitalization and returns the stored item
			// text.
			foreach (BestEntry best in WordModel.FinalBest) list.Add(best.Item.Text);
			return list;
			}

		//-----------------------------------------------------------
		//	Function RefillPredictionArray
		//-----------------------------------------------------------
		//===========================================================
		public string[] RefillPredictionArray()
			{
			return RefillPredictionList().ToArray();
			}

		//-----------------------------------------------------------
		//	Function RefillPredictionList
		//-----------------------------------------------------------
		//===========================================================
		public List<string> RefillPredictionList()
			{
			// Every word in the current list becomes an explicit exclusion, so the repeated
			// prediction offers new words. The exclusions stay until RemoveExcludedWords is
			// called.
			foreach (BestEntry best in WordModel.FinalBest) WordValidator.AddExplicitExclusion(best.Item.Text);
			return GetPredictionList(_lastContext);
			}

		//-----------------------------------------------------------
		//	Function RemoveExcludedWords
		//-----------------------------------------------------------
		//===========================================================
		public void RemoveExcludedWords()
			{
			WordValidator.RemoveAllExplicitExclusions();
			}

		//-----------------------------------------------------------
		//	Function AddExcludedWords
		//-----------------------------------------------------------
		//===========================================================
		public void AddExcludedWords(string[] excludedWords)
			{
			// A null or empty array does nothing.
			if (excludedWords == null || excludedWords.Length == 0) return;
			foreach (string text in excludedWords) WordValidator.AddExplicitExclusion(text);
			}

		//-----------------------------------------------------------
		//	Function EnableRecency
		//-----------------------------------------------------------
		//===========================================================
		public void EnableRecency(bool enableRecency)
			{
			// Without recency set up, nothing changes. Otherwise the update and the recency
			// submodels are switched together.
			if (GlobalRecency == null) return;
			GlobalRecency.IsActive = enableRecency;
			WordModel.RecursivelyEnable(enableRecency, delegate (Model model) { SingleModel sm = model as SingleModel; if (sm != null && sm.ModelType == ModelTypeEnum.Recency) return true; else return false; });
			}

		//-----------------------------------------------------------
		//	Function EnableContext
		//-----------------------------------------------------------
		//===========================================================
		public void EnableContext(bool enableContext)
			{
			// Affects only the n-gram models deeper than one, here the bigram and trigram. Both
			// unigrams stay as they are.
			WordModel.RecursivelyEnable(enableContext, delegate (Model model) { SingleModel sm = model as SingleModel; if (sm != null && sm.ModelType == ModelTypeEnum.NGram && sm.Depth > 1) return true; else return false; });
			}

		//---------------------------------------------------------------
		//	Function GetUserLexicon
		//---------------------------------------------------------------
		//===============================================================
		public Lexicon GetUserLexicon()
			{
			// Looks the lexicon up by name, so this returns null before initialization.
			return WordLexiconList.Find(delegate (Lexicon lexicon) { return lexicon.Name.CompareTo("User Lexicon") == 0; });
			}

		//---------------------------------------------------------------
		//	Function GetGlobalLexicon
		//---------------------------------------------------------------
		//===============================================================
		public Lexicon GetGlobalLexicon()
			{
			return WordLexiconList.Find(delegate (Lexicon lexicon) { return lexicon.Name.CompareTo("Global Lexicon") == 0; });
			}

		//---------------------------------------------------------------
		//	Function GetUserItem
		//---------------------------------------------------------------
		//===============================================================
		public LexItem GetUserItem(string word)
			{
			Lexicon lexicon = GetUserLexicon();
			if (lexicon == null) return null;
			// User items are stored and looked up in lower case.
			return lexicon.GetItem(word.ToLower());
			}

		//---------------------------------------------------------------
		//	Function GetFractionalHitCount
		//---------------------------------------------------------------
		//===============================================================
		public Dictionary<int, int> HitCountDictionary { get; set; }

		/// <summary>
		/// The reverse table is built once, on the first call, by calibrating 1 to 100 against the
		/// global lexicon's WordHitCount at that moment. A count found there returns its
		/// percentage, and any other count is returned unchanged.
		/// </summary>
		public int GetFractionalHitCount(int calibratedHitCount)
			{
			int percentage;
			if (HitCountDictionary == null)
				{
				HitCountDictionary = new Dictionary<int, int>();
				for (int i = 1; i <= 100; i++) HitCountDictionary.Add(GetCalibratedHitCount(i), i);
				}
			if (HitCountDictionary.TryGetValue(calibratedHitCount, out percentage)) return percentage;
			return calibratedHitCount;
			}

		//---------------------------------------------------------------
		//	Function GetCalibratedHitCount
		//---------------------------------------------------------------
		//===============================================================
		public int GetCalibratedHitCount(int fractionalHitCount)
			{
			// Values below 2 pass through, and values above 100 are capped. The count is 5% of the
			// global WordHitCount scaled by the cube of the percentage, and never less than the
			// percentage itself. For example, 50 with a WordHitCount of 1,000,000 gives 0.125 ×
			// 0.05 = 0.00625, which is 6250. A value of 100 gives 50,000.
			if (fractionalHitCount < 2) return fractionalHitCount;
			if (fractionalHitCount > 100) fractionalHitCount = 100;
			Lexicon lexicon = GetGlobalLexicon();
			double contribution = fractionalHitCount / 100.0;			// 0 to 1
			contribution = contribution * contribution * contribution;	// 0 to 1
			contribution = 0.05 * contribution;							// 0 to 5 %

			int hitCount = (int)((double)(lexicon.WordHitCount * contribution) + 0.5);
			if (hitCount < fractionalHitCount) hitCount = fractionalHitCount;
			return hitCount;
			}

		//---------------------------------------------------------------
		//	Function AddUserWordWithoutSaving
		//---------------------------------------------------------------
		//===============================================================
		public bool AddUserWordWithoutSaving(string word, int fractionalHitCount, int capitalType)
			{
			Lexicon lexicon = GetUserLexicon();
			if (lexicon == null) return false;

			// Word Hit Count
			if (word == null) return false;
			// The count is worked out before the word is trimmed or checked. It is used only if
			// the checks pass.
			int hitCount = GetCalibratedHitCount(fractionalHitCount);

			// Parse Text
			word = word.Trim();
			if (!Lexicon.IsViableWord(word)) return false;

			// An existing entry has its count and capital type replaced rather than added to.
			LexItem item = lexicon.GetItem(word.ToLower());
			if (item != null)
				{
				item.HitCount = hitCount;
				item.CapitalType = (CapitalTypeEnum)capitalType;
				}
			else
				{
				item = new LexItem(word.ToLower(), hitCount);
				item.CapitalType = (CapitalTypeEnum)capitalType;
				lexicon.InsertItem(item, false);
				}
			// Prestored bests are rebuilt only for the changed word.
			if (lexicon.HasPrestoredBests) lexicon.GeneratePrestoredBests(2, 500, 150, word.ToLower());
			return true;
			}

		//---------------------------------------------------------------
		//	Function SaveUserWords
		//---------------------------------------------------------------
		//===============================================================
		public void SaveUserWords()
			{
			Lexicon lexicon = GetUserLexicon();
			if (lexicon == null) return;
			SaveUserLexicon(lexicon);
			}

		//---------------------------------------------------------------
		//	Function AddUserWord
		//---------------------------------------------------------------
		//===============================================================
		public bool AddUserWord(string word, int fractionalHitCount, int capitalType)
			{
			// Saves only after a successful add, so a rejected word leaves the file untouched.
			if (!AddUserWordWithoutSaving(word, fractionalHitCount, capitalType)) return false;
			SaveUserWords();
			return true;
			}

		//---------------------------------------------------------------
		//	Function DeleteUserWord
		//---------------------------------------------------------------
		//===============================================================
		public void DeleteUserWord(string word)
			{
			Lexicon lexicon = GetUserLexicon();
			LexItem item = GetUserItem(word);
			// If the user lexicon is missing, GetUserItem returns null, so the method returns
			// before the lexicon is used.
			if (item == null) return;
			lexicon.RemoveItem(item);
			if (lexicon.HasPrestoredBests) lexicon.GeneratePrestoredBests(2, 500, 150, word.ToLower());
			SaveUserLexicon(lexicon);
			}

		//---------------------------------------------------------------
		//	Function AdjustUserWordFrequency
		//---------------------------------------------------------------
		//===============================================================
		public void AdjustUserWordFrequency(string word, int fractionalHitCount)
			{
			Lexicon lexicon = GetUserLexicon();
			LexItem item = GetUserItem(word);
			// As in DeleteUserWord, a missing item or lexicon ends the call before anything is
			// saved.
			if (item == null) return;
			item.HitCount = GetCalibratedHitCount(fractionalHitCount);
			if (lexicon.HasPrestoredBests) lexicon.GeneratePrestoredBests(2, 500, 150, word.ToLower());
			SaveUserLexicon(lexicon);
			}

		//---------------------------------------------------------------
		//	Function DeleteGlobalWord
		//---------------------------------------------------------------
		//===============================================================
		public void DeleteGlobalWord(string word)
			{
			DeleteGlobalWords(new string[] { word });
			}

		//---------------------------------------------------------------
		//	Function DeleteGlobalWords
		//---------------------------------------------------------------
		//===============================================================
		public void DeleteGlobalWords(string[] words)
			{
			if (words == null || words.Length == 0) return;
			Lexicon lexicon = GetGlobalLexicon();
			if (lexicon == null) return;
			foreach (string word in words)
				{
				LexItem item = lexicon.GetItem(word.ToLower());
				if (item != null)
					{
					// Global words are not removed. Their hit count is set to zero, and words not
					// found are skipped.
					item.HitCount = 0;
					}
				}
			if (lexicon.HasPrestoredBests)
				{
				// A single word rebuilds only its own bests, while several words rebuild them all.
				if (words.Length == 1) lexicon.GeneratePrestoredBests(2, 500, 150, words[0].ToLower());
				else lexicon.GeneratePrestoredBests(2, 500, 150, null);
				}
			}

		//---------------------------------------------------------------
		//	Function GetUserWordFrequency
		//---------------------------------------------------------------
		//===============================================================
		public int GetUserWordFrequency(string word)
			{
			LexItem item = GetUserItem(word);
			// Returns -1 for an unknown word. Otherwise the percentage, or the raw count when it
			// matches no percentage.
			if (item == null) return -1;
			return GetFractionalHitCount(item.HitCount);
			}

		//---------------------------------------------------------------
		//	Function GetUserWordCapitalType
		//---------------------------------------------------------------
		//===============================================================
		//SPECIAL CapitalTypeEnum
		//Lower, CapFirst, Upper, MixedCase, MixedStart, Undetermined, SpecificI
		public int GetUserWordCapitalType(string word)
			{
			LexItem item = GetUserItem(word);
			// An unknown word returns 6. A known word returns its CapitalTypeEnum value as an int.
			if (item == null) return 6;
			return (int)item.CapitalType;
			}

		//---------------------------------------------------------------
		//	Function GetMostLikelyTag
		//---------------------------------------------------------------
		//===============================================================
		public LexItem GetMostLikelyTag(string textContext)
			{
			// Tagging needs both lexicons, so without a class lexicon this returns null.
			if (WordLexicon == null || ClassLexicon == null) return null;
			if (String.IsNullOrEmpty(textContext)) return null;
			
			// Tagger
			Tagger tagger = new Tagger();
			tagger.Order = 3;
			tagger.WordLexicon = WordLexicon;
			tagger.ClassLexicon = ClassLexicon;
			tagger.DepthNeeded = 10;
			tagger.UseViterbi = true;
			
			// Context
			Context context = new Context();
			context.WordLexicon = WordLexicon;
			// A trailing space is added to the text before it is set as the class context. At most
			// 50 word items are then tagged.
			context.SetClassContext(textContext + " ");
			var items = context.GetWordItems(50);			
			tagger.AssignTags(items); 

			return tagger.GetMostLikelyTag(0);
			}
		}
	}
