/*
 * Describes one sort criterion: a sort type, optionally a tag core or tag, and a direction.
 * LessThan and GreaterThan are the results comparisons return, and IsReversed swaps them so the
 * same comparison code sorts the other way. TagFocus comes from the tag core's class, or is
 * Generic when there is no core.
 */
namespace Charity
{
    public class SortRule
    {
        protected bool _isReversed = false;
        /// <summary>
        /// Ascending by default; setting IsReversed keeps both fields in step.
        /// </summary>
        public int LessThan = -1;
        public int GreaterThan = 1;

        //---------INITIALIZE----------

        public SortRule(SortTypeEnum sortType) : this(null, sortType)
        {
        }

        public SortRule(TagCore tagCore, SortTypeEnum sortType)
        {
            this.TagCore = tagCore;
            this.SortType = sortType;
            if (tagCore != null)
                this.TagFocus = tagCore.TagClass.TagFocus;
            else
                this.TagFocus = TagFocusEnum.Generic;
        }

        /// <summary>
        /// The tag must not be null, because its core is read directly.
        /// </summary>
        public SortRule(Tag tag, SortTypeEnum sortType)
        {
            this.Tag = tag;
            this.TagCore = tag.TagCore;
            this.SortType = sortType;
            if (this.TagCore != null)
                this.TagFocus = this.TagCore.TagClass.TagFocus;
            else
                this.TagFocus = TagFocusEnum.Generic;
        }

        //--------PROPERTY---------

        public SortTypeEnum SortType { get; set; }
        public TagCore TagCore { get; set; }
        public Tag Tag { get; set; }
        public string Style { get; set; }

        /// <summary>
        /// ScoreIndex and CompareVigorouslyOnTie are working state that Reset clears; the sort type
        /// and direction are kept.
        /// </summary>
        public int ScoreIndex { get; set; } // when more than one score, this is the index being tested, set it to an arbitrary index to start things off
        public bool CompareVigorouslyOnTie { get; set; }
        public TagFocusEnum TagFocus { get; set; }

        public bool IsReversed
        {
            get
            {
                return _isReversed;
            }
            set
            {
                _isReversed = value;
                LessThan = _isReversed ? 1 : -1;
                GreaterThan = _isReversed ? -1 : 1;
            }
        }

        public void Reset()
        {
            this.ScoreIndex = 0;
            this.CompareVigorouslyOnTie = false;
        }

        public override string ToString()
        {
            switch (SortType)
            {
                case SortTypeEnum.ExactTagCore:
                case SortTypeEnum.ExactTagCorePlus:
                case SortTypeEnum.FamilyTagCore:
                case SortTypeEnum.FamilyTagCorePlus:
                    // These sort types need a non-null TagCore to build their text.
                    return string.Format("{0} {1}", SortType, TagCore.GetCompositeName());
                case SortTypeEnum.TagClass:
                case SortTypeEnum.TagClassPlus:
                    return string.Format("{0} {1}", SortType, TagCore.TagClass.GetCompositeName());
                default:
                    return string.Format("{0}", SortType);
            }
        }
    }
}
