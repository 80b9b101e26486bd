/*
 * Groups FilterRule objects into one rule that passes when any child passes or, when negated, only
 * when none do. AddFilterRule keeps summary fields in step with the children. FilterType becomes
 * Mixed once types differ, TagClass is cleared and TagType becomes Mixed when the children's tags
 * disagree, and IsSimple is cleared by any rule that is not a tag rule. PassesFilter uses that
 * flag to choose between the plain check and one that only evaluates tag rules. SaveToXML and
 * LoadFromXML write and read a single-rule filter as one FilterRule element.
 */
using System;
using System.Collections.Generic;

namespace Charity
{
    /// <summary>
    /// A Filter groups one or more filter rules of the filtering system.
    /// </summary>
    public class Filter : FilterRule
    {
        public List<FilterRule> FilterRuleList { get; set; }
        public bool IsSimple { get; set; }
        /// <summary>
        /// True only for a filter of exactly one rule that is itself rudimentary; an empty filter
        /// gives false.
        /// </summary>
        public override bool IsRudimentary
        {
            get
            {
                if (FilterRuleList.Count != 1)
                    return false;
                return FilterRuleList[0].IsRudimentary;
            }
        }

        /// <summary>
        /// constructor for Filter
        /// </summary>
        public Filter()
        {
            IsSimple = true;
            FilterRuleList = new List<FilterRule>();
        }
        /// <summary>
        /// Wraps a single rule. The filter takes the rule's type and, when the rule has a TagCore,
        /// its tag class and type, and becomes the rule's parent before the rule is added. Because
        /// FilterType already equals the rule's type, adding it does not make the filter Mixed.
        /// </summary>
        public Filter( FilterRule filterRule )
            : base(null, null)
        {
            IsSimple = true;

            FilterType = filterRule.FilterType;
            if (filterRule.TagCore != null)
            {
                TagClass = filterRule.TagClass;
                TagType = filterRule.TagType;
            }
            else
            {
                TagClass = null;
                TagType = TagTypeEnum.None;
            }
            filterRule.ParentFilter = this;

            FilterRuleList = new List<FilterRule>();

            AddFilterRule(filterRule);
        }

        /// <summary>
        /// Adds a filter rule to the Filter.FilterRuleList.
        /// </summary>
        /// <param name="filterRule">FilterRule to add</param>
        public void AddFilterRule(FilterRule filterRule)
        {
            // The first rule added does not change TagClass or TagType. From the second rule on, a
            // rule without a TagCore sets TagClass to null and TagType to None. Since None and
            // null are never replaced here, later rules leave them that way.
            if (FilterRuleList.Count > 0)
            {
                if (filterRule.TagCore != null)
                {
                    if (TagType != TagTypeEnum.None && TagType != filterRule.TagCore.TagClass.TagType)
                        TagType = TagTypeEnum.Mixed;
                    if (TagClass != filterRule.TagCore.TagClass)
                        TagClass = null;
                }
                else
                {
                    TagClass = null;
                    TagType = TagTypeEnum.None;
                }

            }

            // Any rule type outside the six tag types makes the filter non-simple for good;
            // nothing here sets IsSimple back to true.
            if ( filterRule.FilterType != FilterTypeEnum.FamilyTag
                && filterRule.FilterType != FilterTypeEnum.ExactTag
                && filterRule.FilterType != FilterTypeEnum.MembershipTag
                && filterRule.FilterType != FilterTypeEnum.ValueTag
                && filterRule.FilterType != FilterTypeEnum.ExactRelationTag
                && filterRule.FilterType != FilterTypeEnum.FamilyRelationTag )
                IsSimple = false;

            // Once Mixed, the filter stays Mixed for later rules of any single concrete type.
            if (FilterType != filterRule.FilterType)
                FilterType = FilterTypeEnum.Mixed;

            FilterRuleList.Add(filterRule);
        }

        /// <summary>
        /// Retrieve a list of tag names from all of the child FilterRule objects.
        /// </summary>
        /// <returns>A list of tag names.</returns>
        public List<string> GetTagNameList()
        {
            List<string> result = new List<string>();

            if ((FilterRuleList == null) || (FilterRuleList.Count == 0))
                return result;

            foreach (FilterRule rule in FilterRuleList)
                result.Add(rule.Name);
            return result;
        }

        /// <summary>
        /// Evaluates FilterRules for PelteMex Core Vocab.
        /// </summary>
        /// <param name="tags">Tags array to filter.</param>
        /// <returns>True if matched, false otherwise.</returns>
        public bool PassesSimpleFilter(Tag[] tags)
        {
            foreach (FilterRule filterRule in FilterRuleList)
                if (filterRule.PassesRule(tags))
                    return (IsNegated == false);

            if (IsNegated)
                return true;  // none of the rules in the negated filter passed, so let it pass.

            // We get here if the filter simply doesn't pass
            return false;
        }

        /// <summary>
        /// Evaluates FilterRules for PelteMex Core Vocab.
        /// </summary>
        /// <param name="token">Token to evaluate.</param>
        /// <returns>True if matched, false otherwise.</returns>
        public bool PassesFilter(Token token)
        {
            if (IsSimple)
                return PassesSimpleFilter(token.Tags);

            foreach (FilterRule filterRule in FilterRuleList)
            {
                switch (filterRule.FilterType)
                {
                    case FilterTypeEnum.ExactTag:
                    case FilterTypeEnum.FamilyTag:
                    case FilterTypeEnum.MembershipTag:
                    case FilterTypeEnum.ValueTag:
                    case FilterTypeEnum.ExactRelationTag:
                    case FilterTypeEnum.FamilyRelationTag:
                        if (filterRule.TagCore != null && filterRule.PassesRule(token.Tags))
                            return (IsNegated == false);
                        else
                            break;

                    case FilterTypeEnum.SenseID:
                    case FilterTypeEnum.SymbolID:
                        break;
                }
            }

            if (IsNegated)
                return true;  // none of the rules in the negated filter passed, so let it pass.

            // We get here if the filter simply doesn't pass
            return false;
        }

        #region Misc functions
        /// <summary>
        /// Mixes and matches all of the properties of this filter rule
        /// into a human-readable string.
        /// </summary>
        /// <returns>A human readable string representation of this rule.</returns>
        public override string ToString()
        {
            var firstRule = FilterRuleList[0];

            if (IsNegated || (!IsNegated && firstRule.IsNegated))
                return string.Format("not Tag {0}", firstRule.ToString());
            else
                return string.Format("Tag {0}", firstRule.ToString());
        }

        /// <summary>
        /// Builds new FilterRule objects parented to the copy and adds them directly to its list,
        /// bypassing AddFilterRule. The copy's summary fields are therefore taken from this filter
        /// as they stand rather than recomputed.
        /// </summary>
        public Filter CreateDeepCopy()
        {
            var newFilter = new Filter();

            newFilter.IsSimple = IsSimple;
            newFilter.FilterType = FilterType;
            newFilter.IsNegated = IsNegated;
            newFilter.PassMissingTags = PassMissingTags;
            newFilter.TagType = TagType;
            newFilter.TagClass = TagClass;

            foreach (var rule in FilterRuleList)
            {
                var newRule = new FilterRule(rule.FilterType, rule.TagCore, newFilter);
                newRule.IsNegated = rule.IsNegated;
                newRule.PassMissingTags = rule.PassMissingTags;
                newRule.TagType = rule.TagType;
                newRule.TagClass = rule.TagClass;

                newRule.MembershipThreshold = rule.MembershipThreshold;
                newRule.Value = rule.Value;
                newRule.TagRelation = rule.TagRelation;
                newFilter.FilterRuleList.Add(newRule);
            }
            return newFilter;
        }

        /// <summary>
        /// Writes one FilterRule element from the first rule only, using the filter's IsNegated,
        /// not the rule's. Each tag type adds TagCore by composite name, plus Value, Relation or
        /// Membership for its kind. Other types write just the two common attributes, and
        /// LoadFromXML then loads them as null.
        /// </summary>
        public void SaveToXML(System.Xml.XmlWriter xw)
        {
            //<FilterRule IsNegated="False" FilterType="FamilyTag" TagCore="Word.Language.Format"/>       

            xw.WriteStartElement("FilterRule");

            var rule = FilterRuleList[0];

            xw.WriteAttributeString("IsNegated", IsNegated.ToString());
            xw.WriteAttributeString("FilterType", rule.FilterType.ToString());
            if (rule.FilterType == FilterTypeEnum.FamilyTag || rule.FilterType == FilterTypeEnum.ExactTag)
            {
                xw.WriteAttributeString("TagCore", rule.TagCore.GetCompositeName());
            }
            else if (rule.FilterType == FilterTypeEnum.ValueTag)
            {
                xw.WriteAttributeString("TagCore", rule.TagCore.GetCompositeName());
                xw.WriteAttributeString("Value", rule.Value);
            }
            else if (rule.FilterType == FilterTypeEnum.ExactRelationTag || rule.FilterType == FilterTypeEnum.FamilyRelationTag)
            {
                xw.WriteAttributeString("TagCore", rule.TagCore.GetCompositeName());
                xw.WriteAttributeString("Relation", rule.TagRelation.ToString());
            }
            else if (rule.FilterType == FilterTypeEnum.MembershipTag)
            {
                xw.WriteAttributeString("TagCore", rule.TagCore.GetCompositeName());
                xw.WriteAttributeString("Membership", rule.MembershipThreshold.ToString());
            }

            xw.WriteEndElement();
        }

        /// <summary>
        /// Reverses SaveToXML: the type and negation are read first, and Enum.Parse throws if
        /// FilterType names no member. The TagCore name is resolved through TagBoss. The result is
        /// wrapped by the one-rule constructor, with negation set on the filter rather than on the
        /// rule.
        /// </summary>
        public static Filter LoadFromXML(System.Xml.XmlNode node)
        {
            FilterRule filterRule = null;
            Boolean isNegated = false;

            FilterTypeEnum filterType = (FilterTypeEnum)Enum.Parse(typeof(FilterTypeEnum), node.Attributes["FilterType"].Value);
            isNegated = Convert.ToBoolean(node.Attributes["IsNegated"].Value);

            switch (filterType)
            {
                case FilterTypeEnum.ExactTag:
                case FilterTypeEnum.FamilyTag:
                    filterRule = new FilterRule(filterType, TagBoss.Instance.GetTagCore(node.Attributes["TagCore"].Value), null);
                    break;
                case FilterTypeEnum.ValueTag:
                    filterRule = new FilterRule(filterType, TagBoss.Instance.GetTagCore(node.Attributes["TagCore"].Value), null);
                    filterRule.Value = node.Attributes["Value"].Value;
                    break;
                case FilterTypeEnum.ExactRelationTag:
                case FilterTypeEnum.FamilyRelationTag:
                    filterRule = new FilterRule(filterType, TagBoss.Instance.GetTagCore(node.Attributes["TagCore"].Value), null);
                    filterRule.TagRelation = (TagRelationEnum)Enum.Parse(typeof(TagRelationEnum), node.Attributes["Relation"].Value);
                    break;
                case FilterTypeEnum.MembershipTag:
                    filterRule = new FilterRule(filterType, TagBoss.Instance.GetTagCore(node.Attributes["TagCore"].Value), null);
                    filterRule.MembershipThreshold = Convert.ToSingle(node.Attributes["Membership"].Value);
                    break;
                default:
                    break;
            }

            // Filter types that are not handled load as null.
            if (filterRule == null)
                return null;

            Filter filter = new Filter(filterRule);
            filter.IsNegated = isNegated;
            filterRule.ParentFilter = filter;
            return filter;
        }
        #endregion
    }
}
