using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteMex.Prediction
{
	/// <summary>
	/// MultiModel represents a class of models that are comprised of one or more
	/// SingleModels, usually used to mix models of different types. 
	/// </summary>
	public class MultiModel : Model
	{
		#region Properties
		/// <summary>
		/// Get the number of components in this model.
		/// </summary>
		public int ModelCount
		{
			get { return ModelList.Count; }
		}
		/// <summary>
		/// Accessor and maintainer of list of Models that comprise this MultiModel.
		/// </summary>
		public List<Model> ModelList { get; set; }
		/// <summary>
		/// Flag that, if true, indicates that trigram adjustment should be used. Trigram
		/// adjustment just means attempting to make meaningful use of unigram and bigram
		/// data when used along with trigram data, since those data are most often sparse
		/// in comparision.
		/// </summary>
		public bool UseTrigramAdjustment { get; set; }
		#endregion
		/// <summary>
		/// Constructor for a named MultiModel.
		/// </summary>
		/// <param name="name">Name of this MultiModel.</param>
		public MultiModel(string name)
			: base(name)
		{
			// Create the populated list of models
			ModelList = new List<Model>();
		}
		/// <summary>
		/// Add a Model to the list of Models that comprise this one.
		/// </summary>
		/// <param name="model">Model to be appended to the list.</param>
		public void AddModel(Model model)
		{
			if (model == null)
				return;

			ModelList.Add(model);
			model.ParentModel = this;
			model.MasterModel = MasterModel;
		}
		///<summary>
		/// Method to generate a list of items for this Model. When being called from a
		/// context where we are not attempting to reduce it to a single probability, a
		/// directItem will be supplied.
		///</summary>
		public override bool GenerateList(LexItem directItem, Validator validator)
		{
			int validCount = 0;
			// dropMax starts equal to DropDepthNone and is never changed here, so every active
			// model is generated.
			int dropMax = DropDepthNone;
			Model model1 = null;
			double weightSum = 0.0;
			bool useDirectItem = false;
			// Set category to value that indicates whether we can reduce the List from a given Model to a single
			// probability.
			if (directItem != null)
				useDirectItem = true;

			// No model instances should be valid until we have completemodel_ created our final list
			IsValid = false;

			// A direct item means a single probability for that item is computed instead of a
			// blended list.
			bool useProbabilityList = useDirectItem;

			// If we are converting classes to words, just calculate the tagging anyway.
			if (InitialElementType == ModelElementEnum.Class)
			{
				// Class input always needs a full class list to map to words, so the
				// single-probability path is turned off.
				useProbabilityList = false;
				TagWords();
			}

			// Move through the list of Model instances that comprise this MultiModel. For each, dependent on
			// its validity for a specific Context supplied earlier.
			foreach (Model m in ModelList)
			{
				// This model isn't active, so skip it.
				if (!m.IsActive)
				{
					m.IsValid = false;
				}
				else
				{
					// If we have a maxDrop context, eliminate all candidates that don't have a maxDrop of maxDrop.
					if (dropMax == DropDepthNone || m.DropDepth == dropMax)
					{
						// Operate on the context and generate a list for the Model.
						m.GenerateList(directItem, validator);
					}
					else
					{
						m.IsValid = false;
					}
					// If it passes all of the context and max drop tests, add in its weight value to the weightSum count.
					if (m.IsValid)
					{
						weightSum += m.AdjustedWeight;
						model1 = m;
						++validCount;
					}
				}
			}

			// Reset because child models may reassign the lexicon while generating.
			InitialBest.LocalLexicon = InitialLexicon;

			// No valid models for the current context.
			if (validCount == 0)
			{
				// Depending on the usage, we have different ranges for what we expect in terms of
				// correctness.
				if (useProbabilityList)
				{
					Probability = 0.0;
				}
				else
				{
					// No valid children gives an empty list and leaves IsValid false.
					InitialBest.Reset();
				}
			}
			// Only one valid Model, so its list of words can just be copied to our output list.
			else if (validCount == 1)
			{
				IsValid = true;
				// just copy the one probability we have to compare
				if (useProbabilityList)
				{
					Probability = model1.Probability;
				}
				else
				{
					// With one valid model its output is copied directly, and weights are not
					// applied.
					InitialBest.Copy(model1.FinalBest, true);
				}
			}
			// If there are multiple input models that are valid, we need to do weight adjustment.
			else
			{
				IsValid = true;
				if (weightSum > 0.0)
				{
					// weightSum becomes a reciprocal so weights normalise; for weights 2 and 3
					// each gets 0.4 and 0.6.
					weightSum = 1.0 / weightSum;
				}
				else
				{
					// All weights zero gives equal shares, e.g. 1/3 each for three models.
					weightSum = 1.0 / validCount;
				}

				foreach (Model m in ModelList)
				{
					// Inactive and invalid models get an effective weight too, but later steps use
					// only valid ones.
					m.EffectiveWeight = m.AdjustedWeight * weightSum;
				}

				if (UseTrigramAdjustment)
				{
					// May overwrite the normalised weights just set, and only for a unigram,
					// bigram, trigram layout.
					SetTrigramAdjustmentWeights();
				}

				// Now, sum all probabilities, proportionally to their weights, and store
				// the results in a Probability object.
				if (useProbabilityList)
				{
					Probability = 0.0;
					foreach (Model m in ModelList)
					{
						if (m.IsValid)
						{
							Probability += m.Probability * m.EffectiveWeight;
						}
					}
				}
				// Or, store the results in our List object.
				else
				{
					List<Best> sublists = new List<Best>(validCount);

					foreach (Model m in ModelList)
					{
						if (m.IsValid)
						{
							sublists.Add(m.FinalBest);
							// The blend reads the weight from each sublist, so it must be stored
							// before Blend is called.
							m.FinalBest.Weight = m.EffectiveWeight;
						}
					}
					InitialBest.Reset();
					InitialBest.Blend(sublists);
				}
			}

			// Create a probability list out of a tagged character, since we can't directly map characters
			// to tagged characters (in other words, tags might apply differently depending on context.)
			if (HasMixedElementTypes)
			{
				if (UseWordToCharacterConversion)
				{
					ConvertWordsToCharacters(validator, true);
				}
				else if (UseClassToWordConversion)
				{
					if (useProbabilityList)
					{
						if (DirectElementType == ModelElementEnum.Class)
						{
							// Needs directItem to be non-null; class-to-word with a direct item
							// only reaches here because useProbabilityList stays false for class
							// input.
							Probability = (double)InitialBest.GetProbability(directItem.ID);
						}
						else
						{
							Tagger tagger = StaticTagger;
							if (LocalContext.CharacterCount > 0 || validator != null)
							{
								Probability = tagger.GetProbability(directItem, InitialBest, LocalContext.CharacterContext, validator);
							}
							else
							{
								Probability = tagger.GetProbability(directItem, InitialBest, LocalContext.CharacterContext, null);
							}
						}
					}
					else
					{
						ConvertClassesToWords(validator);
					}
				}
				else
				{
					throw new Exception("Illegal mixed element types");
				}
			}
			return IsValid;
		}
		/// <summary>
		/// Method that trigram uses to adjust the weightings for combining unigram,
		/// bigram and trigram models to make best use of the sparse data available
		/// in trigram modles.
		/// </summary>
		/// <returns></returns>
		public bool SetTrigramAdjustmentWeights()
		{
			// Only the first three children are read, and only unigram, bigram and trigram ngram
			// models in that order qualify.
			if (ModelCount < 3)
				return false;
			SingleModel unigram = ModelList[0] as SingleModel;
			SingleModel bigram = ModelList[1] as SingleModel;
			SingleModel trigram = ModelList[2] as SingleModel;
			if (unigram == null || bigram == null || trigram == null)
				return false;
			if ((unigram.ModelType != ModelTypeEnum.NGram) ||
				(bigram.ModelType != ModelTypeEnum.NGram) ||
				(trigram.ModelType != ModelTypeEnum.NGram))
				return false;
			if (unigram.Depth != 1 ||
				bigram.Depth != 2 ||
				trigram.Depth != 3)
				return false;

			// Starts at 1 plus the raw weights of valid models; e.g. three valid models of weight
			// 1 give 4, so trigram with rich data gets 0.7/4 = 0.175.
			double adjust = 1.0;

			for (int i = 0; i < ModelCount; ++i)
			{
				if (ModelList[i].IsValid)
				{
					adjust += ModelList[i].Weight;
				}
			}

			// Without a valid bigram only unigram is reweighted; higher models keep their
			// normalised weights.
			if (!bigram.IsValid)
			{
				unigram.EffectiveWeight = 1.0 / adjust;
			}
			else if (!trigram.IsValid)
			{
				// Plentiful bigram data, over 100 items or 1000 hits, moves nearly all weight off
				// unigram.
				if (bigram.FinalBest.RawItemCount > 100 || bigram.FinalBest.RawHitCount > 1000)
				{
					unigram.EffectiveWeight = 0.01 / adjust;
					bigram.EffectiveWeight = 0.99 / adjust;
				}
				else
				{
					unigram.EffectiveWeight = 0.3 / adjust;
					bigram.EffectiveWeight = 0.7 / adjust;
				}
			}
			else
			{
				if (trigram.FinalBest.RawItemCount > 50 ||
					trigram.FinalBest.RawHitCount > 500)
				{
					unigram.EffectiveWeight = 0.01 / adjust;
					bigram.EffectiveWeight = 0.29 / adjust;
					trigram.EffectiveWeight = 0.7 / adjust;
				}
				else if (bigram.FinalBest.RawItemCount > 100 ||
					bigram.FinalBest.RawHitCount > 1000)
				{
					unigram.EffectiveWeight = 0.01 / adjust;
					bigram.EffectiveWeight = 0.49 / adjust;
					trigram.EffectiveWeight = 0.5 / adjust;
				}
				else
				{
					unigram.EffectiveWeight = 0.1 / adjust;
					bigram.EffectiveWeight = 0.4 / adjust;
					trigram.EffectiveWeight = 0.5 / adjust;
				}
			}
			return true;
		}
		// Prepare the final output for a deeper level of
		// Model.
		public override void PrepareFinal(Lexicon lexicon)
		{
			// Pre-load all of the recency lexicons with the wordLexicon.
			foreach (Model mi in ModelList)
			{
				SingleModel single = mi as SingleModel;
				if (single != null)
				{
					// Recency models predict from their own recency word lexicon, so it replaces
					// whatever lexicon would be supplied.
					if (single.ModelType == ModelTypeEnum.Recency)
					{
						// we use a ptr to the local recency obj here to avoid having to cast
						// later since local recency is of derived type
						single.InitialLexicon = single.LocalRecency.WordLexicon;
						single.FinalLexicon = single.LocalRecency.WordLexicon;
					}
				}
			}

			// Set up the chaining of models from wrapper back to derived models. i.e., the quotes
			// model needs to know what the final output of each of the other models is going to be
			// so it can set itself up properly.
			if (FinalElementType == ModelElementEnum.None)
				FinalElementType = InitialElementType;
			foreach (Model mi in ModelList)
			{
				if (mi is MultiModel)
				{
					// A nested MultiModel gets this model's input type as its output type; leaf
					// models get it as their input type.
					mi.FinalElementType = InitialElementType;
				}
				else
				{
					mi.InitialElementType = InitialElementType;
				}
				mi.PrepareFinal(lexicon);
			}

			// Cleared after the children are set up so base.PrepareFinal takes the supplied
			// lexicon for the word input.
			if (UseWordToCharacterConversion)
				InitialLexicon = null;

			base.PrepareFinal(lexicon);
		}
		/// <summary>
		/// Method to convert the InitialList of a MultiModel containing words into
		/// a FinalList containing characters. Useful if we have done most of our
		/// work from a point of view of using space to disambiguate words, and now want
		/// to disambiguate on character the remainder of the way.
		/// </summary>
		///<param name = "useNormalization" >
		/// Indicates whether we sum probabilities in the final list and then renormalize
		/// them all back to sum to 1 at the end.
		///</param>
		/// <returns></returns>
		public void ConvertWordsToCharacters(Validator validator, bool useNormalization)
		{
			char ch;
			double probabilitySum = 0.0;

			FinalBest.Reset();

			// If the input for conversion in an initial word list, we want to end up with a character list
			// that represents the particular character in each word that immediately follows the context.
			foreach (BestEntry e in InitialBest.EntryList)
			{
				probabilitySum += e.Probability;
				LexItem item = InitialBest.GetItem(e);
				// A word no longer than the typed context contributes a space, meaning the word is
				// complete.
				if (item.Text.Length <= LocalContext.CharacterCount)
				{
					ch = ' ';
				}
				else
				{
					// For each word, find the next character in line after the context, and stuff it in the appropriate
					// position in our final character list.
					ch = item.Text[LocalContext.CharacterCount];
				}
				// Words sharing the next character add their probabilities into one character
				// entry.
				FinalBest.InsertIDAdditively(ch, e.Probability);
			}
			// If we are doing weight adjustment, we need to sum the probabilities, and then
			// renormalize the models so that they sum to 1 again, as a final step.
			if (useNormalization && probabilitySum > 0.0)
			{
				// Scales by 1/sum; entries totalling 0.8 are multiplied by 1.25 to sum to 1.
				FinalBest.CorrectProbabilities(1.0 / probabilitySum);
			}
		}

		/// <summary>
		/// Method to convert the InitialList of a MultiModel containing classes into
		/// a FinalList containing words.
		/// </summary>
		/// <returns></returns>
		public void ConvertClassesToWords(Validator validator)
		{
			Tagger tagger = StaticTagger;
			tagger.ConvertClasses(FinalBest, InitialBest, null, validator);
		}
		/// <summary>
		/// Method to tag input words as part of speech for use with predicting classes.
		/// </summary>
		public void TagWords()
		{
			Tagger tagger = StaticTagger;
			if (tagger.IsValid)
				return;

			// Get the last 500 words in the string before this character.
			LexItem[] itemArray = LocalContext.GetWordItems(500);
			// Get the POS tags to which we will map these words.
			tagger.AssignTags(itemArray);
			tagger.IsValid = true;
			// And, for debugging purposes, output them.
			if (tagger.UseTagger && LocalContext.CharacterCount == 0)
			{
				tagger.OutputTags();
			}
		}
		/// <summary>
		/// Recursively set the final predictor data to reflect a drop limit. For example,
		/// if we have a situation where we have unigram, bigram and trigram models configured,
		/// we can send in a depth limit to, for example, use just unigram and bigram without
		/// having to redo the entire analysis from scratch.
		/// </summary>
		/// <param name="depthLimit">Number of context items to be used for matching</param>
		/// <returns>true if any enabled models at this level or below</returns>
		public bool SetDepthLimit(int depthLimit)
		{
			bool someEnabled = false;
			foreach (Model m in ModelList)
			{
				if (m is SingleModel)
				{
					// Leaf models stay active only if their depth is within the limit; a depth
					// limit of 2 keeps unigram and bigram.
					m.IsActive = (((SingleModel)m).Depth <= depthLimit);
				}
				else
				{
					// A nested MultiModel is active if any model below it is still active.
					m.IsActive = ((MultiModel)m).SetDepthLimit(depthLimit);
				}
				if (m.IsActive)
					someEnabled = true;
			}
			return someEnabled;
		}

		public delegate bool IsModelRelevant(Model model);
		/// <summary>
		/// Recursively enable all models contained in this model (and this model, if
		/// appropriate) that match an external criteria. For example, this can be
		/// used to disable all precog models.
		/// </summary>
		/// <param name="enable">True to enable, false to disable</param>
		/// <param name="isModelRelevant">Test function that returns true if the model is to be enabled/disabled</param>
		/// <returns></returns>
		public int RecursivelyEnable(bool enable, IsModelRelevant isModelRelevant)
		{
			int altered = 0;
			if (ModelCount == 0)
				return altered;

			foreach (Model m in ModelList)
			{
				if (m is MultiModel)
				{
					// Children are processed before the container itself is tested, so a matching
					// container is counted along with its matching children.
					altered += ((MultiModel)m).RecursivelyEnable(enable, isModelRelevant);
				}
				if (isModelRelevant(m))
				{
					m.IsActive = enable;
					altered++;
				}
			}
			return altered;
		}
	}
}
