using System;

namespace Charity
{
	/// <summary>
	/// Contains the rules for filtering senses through a Filter.
	/// </summary>
	public class FilterRule
	{
		/// <summary>
		/// The criteria used to determine whether this FilterRule is passed..
		/// </summary>
		public FilterTypeEnum FilterType { get; set; }

		/// <summary>
		/// If we are matching a specific Tag, this is the TagCore we are matching against.
		/// </summary>
		public TagCore TagCore { get; set; }

		/// <summary>
		/// The TagType for this filter.
		/// </summary>
		public TagTypeEnum TagType { get; set; }

		/// <summary>
		/// The TagClass for this filter
		/// </summary>
		public TagClass TagClass { get; set; }

		/// <summary>
		/// If set to true, we will pass Senses that do NOT pass the current FilterType
		/// </summary>
		public bool IsNegated { get; set; }

		/// <summary>
		/// If set to true, we will pass the sense if it is simple missing all matching tags.
		/// </summary>
		public bool PassMissingTags { get; set; }

		/// <summary>
		/// The minumum amount of membership required for a MembershipTag.
		/// </summary>
		public float MembershipThreshold { get; set; }

		/// <summary>
		/// A value to match with the sense's Value Tag.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// The appropriate RelationType for RelationTag matching
		/// </summary>
		public TagRelationEnum TagRelation { get; set; }

		/// <summary>
		/// The Filter this rule belongs to.
		/// </summary>
		public Filter ParentFilter { get; set; }

		/// <summary>
		/// Returns true if this FilterRule is matching a specific TagCore
		/// </summary>
		public bool IsTagBased
		{
			get
			{
				return (this.TagCore != null);
			}
		}

		/// <summary>
		/// Returns the friendly name for this FilterRule
		/// </summary>
		public string Name
		{
			get
			{
				if (this.TagCore == null)
				{
					return "<Custom>";
				}
				else
				{
					return this.TagCore.GetCompositeName();
				}
			}
		}

		/// <summary>
		/// Only a plain, non-negated family match on a general tag counts as rudimentary; negation,
		/// other tag types, custom rules and the other filter types each rule it out.
		/// </summary>
		public virtual bool IsRudimentary
		{
			get
			{
				if (this.IsNegated) return false;

				if (this.TagType != TagTypeEnum.Generic)
				{
					return false;
				}
				if (!this.IsTagBased)
				{
					return false;
				}
				if (this.FilterType != FilterTypeEnum.FamilyTag)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Creates the default FilterRule.
		/// </summary>
		public FilterRule()
			: this(FilterTypeEnum.FamilyTag, null, null)
		{
		}

		/// <summary>
		/// Creates a FilterRule.
		/// </summary>
		/// <param name="filterType">The FilterType for this FilterRule.</param>
		/// <param name="tagCore">The TagCore this rule is matching against if any, else null.</param>
		/// <param name="parentFilter">The parent filter this rule belongs to.</param>
		public FilterRule(FilterTypeEnum filterType, TagCore tagCore, Filter parentFilter)
		{
			this.FilterType = filterType;
			this.TagCore = tagCore;
			this.ParentFilter = parentFilter;
			// "this" typed FilterRules wont have a TagCore
			if (tagCore != null)
			{
				// TagType is copied from the tag's class at construction, so changing TagCore
				// later leaves TagClass and TagType describing the old tag.
				this.TagClass = tagCore.TagClass;
				this.TagType = tagCore.TagClass.TagType;
			}
			else
			{
				this.TagClass = null;
				this.TagType = TagTypeEnum.None;
			}
			this.IsNegated = false;
			this.PassMissingTags = false;
		}
		/// <summary>
		/// Creates a tag matching versions of FilterRule
		/// </summary>
		/// <param name="tagCore">The TagCore this rule is matching against.</param>
		/// <param name="parentFilter">The parent filter this rule belongs to.</param>
		public FilterRule(TagCore tagCore, Filter parentFilter)
			: this(FilterTypeEnum.FamilyTag, tagCore, parentFilter)
		{
		}

		/// <summary>
		/// Determines whether a senses list of Tags matches with this FilterRule.
		/// </summary>
		/// <param name="tags">The list of Tags to match against.</param>
		/// <returns>Returns true if the rule validates with the sense, otherwise false.</returns>
		public bool PassesRule(Tag[] tags)
		{
			// No tags at all: an undefined-tag rule or a negated rule passes, as does a rule where
			// this rule or its parent filter allows missing tags. TagCore and ParentFilter must be
			// non-null here.
			if (tags == null || tags.Length == 0)
			{
				if (this.TagCore.IsUndefined|| this.IsNegated)
				{
					return true;
				}
				if (this.ParentFilter.PassMissingTags || this.PassMissingTags)
				{
					return true;
				}
				return false;
			}

      // An undefined TagCore acts as "no tag of this class": any tag sharing the rule's TagClass
      // fails the sense, and IsNegated is not consulted.
      if (this.TagCore.IsUndefined)
      {
        foreach (Tag tag in tags)
        {
          if (tag.TagCore.TagClass == this.TagClass)
          {
            return false;
          }
        }
        return true;
      }

			// A match returns this value at once, so a negated rule fails on the first matching
			// tag and a plain rule passes on it.
			bool defaultReturn = (!this.IsNegated);
			foreach (Tag tag in tags)
			{
				switch (this.FilterType)
				{
					case FilterTypeEnum.ExactTag:
						if (tag.TagCore == this.TagCore)
						{
							return defaultReturn;
						}
						break;
					case FilterTypeEnum.FamilyTag:
						if (tag.TagCore.IsDescendantOf(this.TagCore))
						{
							return defaultReturn;
						}
						break;
					// Relation types must also agree, and only RelationTag or LinkTag instances
					// can match; other tags with the same core are skipped.
					case FilterTypeEnum.ExactRelationTag:
						if (tag.TagCore == this.TagCore)
						{
							if (tag is RelationTag || tag is LinkTag)
							{
								if (tag.TagRelation == this.TagRelation)
								{
									return defaultReturn;
								}
							}
						}
						break;
					case FilterTypeEnum.FamilyRelationTag:
						if (tag.TagCore.IsDescendantOf(this.TagCore))
						{
							if (tag is RelationTag || tag is LinkTag)
							{
								if (tag.TagRelation == this.TagRelation)
								{
									return defaultReturn;
								}
							}
						}
						break;
					case FilterTypeEnum.MembershipTag:
						if (tag.TagCore == this.TagCore)
						{
							// Strictly greater, so a membership equal to the threshold fails even
							// though ToString shows ">=".
							if (tag.Membership > this.MembershipThreshold)
							{
								return defaultReturn;
							}
						}
						break;
					case FilterTypeEnum.ValueTag:
						if (tag.TagCore == this.TagCore)
						{
							ValueTag vTag = tag as ValueTag;
							if (vTag != null)
							{
								// Ordinal string equality; a null Value only matches a tag whose
								// value is also null.
								if (vTag.Value == this.Value)
								{
									return defaultReturn;
								}
							}
						}
						break;
				}
			}

			// Reached only when no tag matched, so a negated rule passes here.
			if (this.IsNegated)
			{
				return true;
			}
			// With missing tags allowed, the sense passes only if it has no tag at all from this
			// rule's class; a tag of the class that failed to match still fails the sense.
			if (this.ParentFilter.PassMissingTags || this.PassMissingTags)
			{
				foreach (Tag tag in tags)
				{
					if (tag.TagCore.TagClass == this.TagClass)
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the name of this FilterRule.
		/// </summary>
		/// <returns>The string representation of this FilterRule.</returns>
		public override string ToString()
		{
			string returnString;
			switch (this.FilterType)
			{
				case FilterTypeEnum.ExactTag:
					// Every case dereferences TagCore, so a custom rule with a null TagCore throws
					// here instead of reaching the default branch.
					returnString = this.TagCore.GetCompositeName();
					break;
				case FilterTypeEnum.FamilyTag:
					returnString = this.TagCore.GetCompositeName();
					break;
				case FilterTypeEnum.ExactRelationTag:
					returnString = String.Format("{0} ({1})", this.TagCore.GetCompositeName(), this.TagRelation);
					break;
				case FilterTypeEnum.FamilyRelationTag:
					returnString = String.Format("{0} ({1})", this.TagCore.GetCompositeName(), this.TagRelation);
					break;
				case FilterTypeEnum.MembershipTag:
					returnString = String.Format("{0} >= {1}", this.TagCore.GetCompositeName(), this.MembershipThreshold);
					break;
				case FilterTypeEnum.ValueTag:
					returnString = String.Format("{0} == {1}", this.TagCore.GetCompositeName(), this.Value);
					break;
				default:
					return "Unknown filter";
			}

			return returnString;
		}
	}
}
