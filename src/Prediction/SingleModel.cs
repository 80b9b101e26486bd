/*
 * Answers a prediction request from one model, either by filling the FinalBest list with
 * candidates or, when a direct item is given, by computing that item's probability. GenerateList
 * picks the source by ModelType. N-grams and k-grams use the unigram lexicon or a context pile in
 * FinalLexicon, and the recency model uses the pile held by LocalRecency. Class models are
 * diverted to GenerateClass, which relies on the shared tagger. The resulting count decides
 * IsValid, which is also returned.
 */
using System;

namespace PelteMex.Prediction
{
	public class SingleModel : Model
	{
		protected ModelTypeEnum			_modelType;
		protected ModelSourceEnum		_modelSource;
		protected Recency				_localRecency;
		/// <summary>
		/// N-gram order for NGram and Recency models; KGram derives its order from the typed
		/// characters instead, and GenerateClass treats 1 as a request for a unigram list.
		/// </summary>
		protected int					_depth;

		public int							Depth			{ get { return _depth; } set { _depth = value; } }
		public Recency						LocalRecency	{ get { return _localRecency; } set { _localRecency = value; } }
		public ModelSourceEnum				ModelSource		{ get { return _modelSource; } set { _modelSource = value; } }
		public ModelTypeEnum				ModelType		{ get { return _modelType; } set { _modelType = value; } }

		//*******************************************************************************
		//****** Constructors *****
		public SingleModel(string name) : base (name)
		{
		}
		//*******************************************************************************
		public override bool GenerateList(LexItem directItem, PelteMex.Prediction.Validator validator)
		{
			// Set when a direct query is turned into full list generation for mixed element types;
			// the probability is then read back from FinalBest at the end.
			bool		gotBackoff = false;
			bool		isDirectQuery = false;
			int 		count = 0;
			IsValid = false;
			ListPile	pile = null;

			if (directItem != null)
				isDirectQuery = true;
			// FinalBest is only cleared for list generation; a plain direct query writes its
			// answer to Probability instead.
			if (!isDirectQuery)
				FinalBest.Reset();

			if (FinalLexicon == null)
				return false;

			FinalLexicon.ResetPileIndex(-1);

			if (validator != null)
				validator.SetLexicons(this);

			if (isDirectQuery)
				Probability = 0;

			// With mixed element types, a direct query is answered by generating the whole list
			// with the item's ID as focus, and InitialBest is given the number of typed
			// characters.
			if (HasMixedElementTypes)
			{
				if (isDirectQuery == true)
				{
					FinalBest.SetFocusID(directItem.ID);
					isDirectQuery = false;
					gotBackoff = true;
				}

				InitialBest.SetConversionID(LocalContext.CharacterCount);
			}
			// Class models return here before the ModelType switch, so a class model with an
			// Unknown type does not throw.
			if (InitialElementType == ModelElementEnum.Class)
				return GenerateClass(directItem, validator);

			int	ngramDepth;
			// A k-gram uses every typed character as context: three typed characters give depth 4,
			// which means three context items.
			if (ModelType == ModelTypeEnum.KGram)
				ngramDepth = LocalContext.CharacterCount+1;
			else
				ngramDepth = Depth;

			switch (ModelType)
			{
				case ModelTypeEnum.Unknown:
					throw new Exception("Unknown prediction type");
					
				case ModelTypeEnum.NGram:
				case ModelTypeEnum.KGram:
				{
					// A unigram has no preceding items; word queries are narrowed by the typed
					// characters, the ID range and the capital status, and a direct query's count
					// is the lexicon's total hit count.
					if (ngramDepth == 1)		// if 1-gram then query root lexicon
					{
						if (InitialElementType == ModelElementEnum.Character)
						{
							if (isDirectQuery)
							{
								Probability = FinalLexicon.GetProbability(directItem, null, validator);
								count = FinalLexicon.TotalHitCount;
							}
							else				// generate list from unigram lexicon
								count = FinalLexicon.GenerateList(FinalBest, null, validator);
						}
						else if (InitialElementType == ModelElementEnum.Word)
						{
							if (isDirectQuery)
							{
								Probability = FinalLexicon.GetProbability(directItem, LocalContext.CharacterContext, validator);
								count = FinalLexicon.TotalHitCount;
							}
							else				// generate list from unigram lexicon
								count = FinalLexicon.GenerateList(FinalBest, LocalContext.CharacterContext, validator, LocalContext.MinID, LocalContext.MaxID, false, LocalContext.CapStatus);
						}
					}
					else	// find appropriate node pile, index it
					{
						// Follows the last ngramDepth-1 context items to a node pile; a missing
						// context or pile leaves count at 0, so the model reports itself invalid.
						LexItem[] items = LocalContext.GetItems(InitialElementType, (ngramDepth-1));  // get context items
						if (items != null)
						{
							pile = FinalLexicon.GetPile(items);		// search lexicon for node pile
							if (pile != null)
							{
								// Character predictions use no ID range or capital filter, whereas
								// word predictions use the context's special ID range and capital
								// status.
								if (InitialElementType == ModelElementEnum.Character)
								{
									if (isDirectQuery)
									{
										Probability = pile.GetProbability(directItem, 0, 0, validator, ref count);
									}
									else
									{
										count = pile.GenerateList(FinalBest, 0, 0, validator, false, CapitalStatusEnum.Any);
									}
								}
								else
								{
									if (isDirectQuery)
									{
										Probability = pile.GetProbability(directItem, LocalContext.MinIDSpecial, LocalContext.MaxIDSpecial, validator, ref count);
									}
									else
										count = pile.GenerateList(FinalBest, LocalContext.MinIDSpecial, LocalContext.MaxIDSpecial, validator, false, LocalContext.CapStatus);
								}
							}
						}
					}
					break;
				}
				case ModelTypeEnum.Recency:
				{
					// Recency answers only once its history is ready and the context holds
					// ngramDepth-1 words, e.g. two for a trigram.
					if (LocalRecency == null || LocalRecency.IsReady == false || LocalContext.WordCount < ngramDepth-1)
						break;

					pile = LocalRecency.RecencyPile;
					if (pile != null)
					{
						// Depth 1 queries the root recency pile directly; deeper models walk it
						// with the context items, as the n-gram path does.
						if (ngramDepth > 1)
						{
							LexItem[] items = LocalContext.GetItems(InitialElementType, (ngramDepth-1));  // get context items
							pile = pile.GetPile(items);
							if (pile == null)
								break;
						}
						// Same query shape as n-gram words, except that list generation accepts
						// any capital status.
						if (isDirectQuery)
						{
							Probability = pile.GetProbability(directItem, LocalContext.MinIDSpecial, LocalContext.MaxIDSpecial, validator, ref count);
						}
						else
							count = pile.GenerateList(FinalBest, LocalContext.MinIDSpecial, LocalContext.MaxIDSpecial, validator, false, CapitalStatusEnum.Any);
					}
					break;
				}
			}
			// Reads the focused item's probability from the list just generated, then resets the
			// focus ID to 0.
			if (gotBackoff)							// re-establish original query item context
			{
				isDirectQuery = true;
				Probability = FinalBest.GetProbability(directItem.ID);
				FinalBest.SetFocusID(0);
			}
			// For a root-lexicon direct query, count is the lexicon's total hit count, so validity
			// does not depend on the item's own probability.
			IsValid = count > 0;
			return IsValid;
		}
		//*******************************************************************************
		public bool GenerateClass(LexItem directItem, PelteMex.Prediction.Validator validator)
		{
			// A class prediction the tagger already holds is reused as is; otherwise FinalBest is
			// rebuilt from the lexicon for unigrams or by the tagger for deeper models. A count of
			// 0 leaves IsValid as GenerateList set it, which is false.
			Tagger	tagger = StaticTagger;

			if (tagger.IsClassPredictionValid)
				IsValid = true;
			else
			{
				int	count = 0;
				
				FinalBest.Reset();
				if (Depth == 1)
					count = FinalLexicon.GenerateList(FinalBest, null, validator);
				else
					count = tagger.GenerateClassList(this, false);

				if (count > 0)
					IsValid = true;
			}
			return IsValid;
		}
		//*****************************************************************************************
		//********* Private Implentation Functions	***************************

		//*******************************************************************************
		private void LoadLexicion()
		{
		
		}
		//*******************************************************************************
		private void  LoadCharDatabase()
		{
		}

		//***********************************************************************************************
		private void LoadWordDatabase()
		{
		}

		//*********************************************************************************
		private void PrepareFinal()
		{

		}

		//*********************************************************************************
		private void Register()
		{

		}

		//*********************************************************************************
		private void Update()
		{
		}
	}
}
