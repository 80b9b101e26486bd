/*
 * Runs top-level list generation for a multi-model. A validator, or LocalValidator when none is
 * passed, gates the run before the base generation and checks FinalBest after it. The final list
 * is then re-sorted by the configured keys. The constructor sets this object as its own
 * MasterModel and makes Probability/None the default sort, which SortList treats as needing no
 * work.
 */
using System;

namespace PelteMex.Prediction
{
	public class MasterModel : MultiModel
	{
		protected Validator _localValidator;
		protected BestSortEnum _primarySort;
		protected BestSortEnum _secondarySort;
		protected int _sortLimit;

		// The local validator supports the "default" choices produced by normal prediction.
		public int SortLimit { get { return this._sortLimit; } set { this._sortLimit = value; } }
		public BestSortEnum PrimarySort { get { return _primarySort; } set { _primarySort = value; } }
		public BestSortEnum SecondarySort { get { return _secondarySort; } set { _secondarySort = value; } }
		public Validator LocalValidator { get { return _localValidator; } set { _localValidator = value; } }

		public MasterModel(string name)
			: base(name)
		{
			this.MasterModel = this;
			this.PrimarySort = BestSortEnum.Probability;  // "Days[10,4,4,2,1]", "<all day=1>", "birds#[25, 18, 7, 5, 2, 1]"
			this.SecondarySort = BestSortEnum.None;

		}

		public override void PrepareFinal(Lexicon lexicon)
		{
			base.PrepareFinal(lexicon);
		}

		public override bool GenerateList(LexItem directItem, Validator validator)
		{
			// IsValid is cleared first, so each early return reports false through it as well as
			// through the return value.
			this.IsValid = false;
			if (validator == null)
			{
				validator = this.LocalValidator;
			}
			if ((validator != null) && (validator.IsValidInitially() == false))
			{
				return false;
			}
			base.GenerateList(directItem, validator);
			
			// With a direct item, terminal validation and sorting are skipped, and whatever
			// IsValid the base left is returned.
			if (directItem != null)
			{
				// this will probably never happen.
				return this.IsValid;
			}
			// Terminal validation sees FinalBest before SortList runs, so it judges the list in
			// its unsorted order.
			if ((validator != null) && (validator.IsValidTerminally(this.FinalBest) == false))
			{
				this.IsValid = false;
				return false;
			}
			this.SortList();
			return this.IsValid;
		}

		public void SortList()
		{
			if ((this.PrimarySort == BestSortEnum.Probability) && (this.SecondarySort == BestSortEnum.None))
			{
				return;  // functional, but should be unnecessary.
			}

			this.FinalBest.Sort(this.PrimarySort, this.SecondarySort, this.SortLimit);
		}

		public void GeneratePhrases()  // LOA-7338.
		{
		}

		public bool Regenerate()
		{
			return false;
		}
	}
}
