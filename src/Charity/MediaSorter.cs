/*
 * Keeps an ordered list of sort rules and turns it into a comparison between two search results,
 * along with helpers that pick one tag out of a tag array and rank two tags against each other.
 * Callers build the list with the Add methods, which append a rule or reuse a matching one and
 * return it. They may then reorder or reverse the list, call ScoreResults on the result list, and
 * finally sort with CompareResults as the comparer. ScoreResults writes precomputed integers into
 * Score1 and Score2 for at most two rules and marks those rules through ScoreIndex. CompareResults
 * reads those scores first and runs the per-type comparison only for the other rules or on a tie.
 * When every rule ties, the symbol ID decides, so two distinct results never compare equal.
 */
using System;
using System.Collections.Generic;

namespace Charity
{
    /// <summary>
    /// The mutable state is the rule list, SearchTerm, and the ScoreIndex and
    /// CompareVigorouslyOnTie values that ScoreResults writes onto the rules. Each result's Score1
    /// and Score2 belong to whichever rule holds ScoreIndex 1 or 2. Because that link lives on the
    /// rule, moving a scored rule within the list keeps its score attached to it.
    /// </summary>
    public class MediaSorter
    {
        // instance construct

        public MediaSorter()
        {
            // The list starts empty so the Add methods can append without checking for null. The
            // setter can replace it. If the list is ever set to null, every method that loops over
            // it or reads Count throws.
            SortRuleList = new List<SortRule>();
        }

        /// <summary>
        /// Callers may also add to or reorder this list directly. Rules added that way follow the
        /// same comparison logic as rules added through the Add methods.
        /// </summary>
        public List<SortRule> SortRuleList { get; set; }
        /// <summary>
        /// ScoreResults writes this only when it is given a SearchBoss. Otherwise it keeps whatever
        /// value it already had.
        /// </summary>
        public string SearchTerm { get; set; }

        // instance method

        public void ClearAll()
        {
            // This removes every rule but leaves Score1 and Score2 on existing results untouched.
            // With an empty list, CompareResults goes straight to the symbol fallback, and
            // ScoreResults returns without doing anything.
            SortRuleList.Clear();
        }
        /// <summary>
        /// Unlike ClearAll, this keeps every rule and only calls Reset on each one. ScoreResults
        /// calls it before handing out new score slots.
        /// </summary>
        public void ResetAll()
        {
            foreach (SortRule sortRule in this.SortRuleList)
            {
                sortRule.Reset();
            }
        }
        /// <summary>
        /// These sort types read MatchScore or BestString, so the caller has to compute them before
        /// sorting.
        /// </summary>
        public bool NeedMatchScoreOrLabel()
        {
            foreach (SortRule sortRule in this.SortRuleList)
            {
                // The method returns true at the first rule that needs the data and false for an
                // empty list. MatchPerfect, MatchScore and MatchClass all read MatchScore in
                // CompareResults. Alphabetic reads BestString.
                if (sortRule.SortType == SortTypeEnum.MatchPerfect || sortRule.SortType == SortTypeEnum.MatchScore || sortRule.SortType == SortTypeEnum.MatchClass || sortRule.SortType == SortTypeEnum.Alphabetic)
                    return true;
            }
            return false;
        }
        public SortRule AddSortTag(string compositeName)
        {
            // This always asks for an exact rule. If the name resolves to a TagClass, a TagClass
            // rule is produced instead.
            return this.AddSortTag(compositeName, false);
        }
        public SortRule AddSortExactTag(string compositeName) // synonymous with addSortTag, added for semantic clarity
        {
            // This behaves exactly like AddSortTag(compositeName), and passes useFamily as false.
            return this.AddSortTag(compositeName, false);
        }
        public SortRule AddSortFamilyTag(string compositeName)
        {
            // A family rule is requested here. It still becomes a TagClass rule for a class, or an
            // exact rule when the core has no ChildList.
            return this.AddSortTag(compositeName, true);
        }
        /// <summary>
        /// Returns null when the composite name does not resolve to a TagCore, and then no rule is
        /// added.
        /// </summary>
        public SortRule AddSortTag(string compositeName, bool useFamily)
        {
            // The name is resolved through the shared TagBoss instance. An unknown name gives
            // null, and the list then stays unchanged.
            TagCore tagCore = TagBoss.Instance.GetTagCore(compositeName);
            if (tagCore != null)
                return this.AddSortTag(tagCore, useFamily);
            return null;
        }
        /// <summary>
        /// A TagClass always becomes a class rule. A family rule falls back to an exact rule when
        /// the core has no children.
        /// </summary>
        public SortRule AddSortTag(TagCore tagCore, bool useFamily)
        {
            // The as-cast tests whether this core is a TagClass. That decides the rule type before
            // useFamily is even looked at.
            if (tagCore as TagClass != null)
            {
                // The useFamily flag is ignored on this path. Later, CompareResults and
                // ScoreResults cast the TagCore of a TagClass rule back to TagClass.
                this.SortRuleList.Add(new SortRule(tagCore, SortTypeEnum.TagClass));
            }
            else
            {
                // Only a null ChildList counts as having no children. A non-null but empty
                // ChildList still produces a FamilyTagCore rule.
                if (useFamily && tagCore.ChildList == null)
                    useFamily = false;
                if (useFamily)
                {
                    this.SortRuleList.Add(new SortRule(tagCore, SortTypeEnum.FamilyTagCore));
                }
                else
                {
                    this.SortRuleList.Add(new SortRule(tagCore, SortTypeEnum.ExactTagCore));
                }
            }
            // The rule just appended is always the last element, so it is returned for the caller
            // to adjust, for example by setting IsReversed or TagFocus.
            return this.SortRuleList[this.SortRuleList.Count - 1];
        }
        public SortRule AddSortType(SortTypeEnum sortType)
        {
            // This constructor carries no tag. Tag-based types added this way would have no
            // TagCore, and CompareResults and ScoreResults read sortRule.TagCore.TagClass for
            // those types. So this fits types such as SymbolID, Rating or MatchScore.
            this.SortRuleList.Add(new SortRule(sortType));
            return this.SortRuleList[this.SortRuleList.Count - 1];
        }
        /// <summary>
        /// Reuses an existing rule of the same type whose Tag matches exactly, so repeated calls do
        /// not stack duplicate rules. This assumes every rule of that type carries a Tag.
        /// </summary>
        public SortRule AddSortTypeIfNovel(SortTypeEnum sortType, Tag tag)
        {
            foreach (SortRule sortRule in this.SortRuleList)
            {
                // The rule's Tag is checked with IsExactMatch rather than by reference, so a
                // different Tag instance that matches exactly still reuses the existing rule.
                if (sortRule.SortType == sortType && sortRule.Tag.IsExactMatch(tag))
                    return sortRule;
            }
            // This point is reached only when no rule of this type matches the tag. The new rule
            // is built from the Tag, not a TagCore, which is what ExactTag rules read as
            // sortRule.Tag.
            this.SortRuleList.Add(new SortRule(tag, sortType));

            return this.SortRuleList[this.SortRuleList.Count - 1];
        }
        public SortRule AddSortTypeIfNovel(SortTypeEnum sortType, TagCore tagCore)
        {
            foreach (SortRule sortRule in this.SortRuleList)
            {
                // The TagCore is compared with ==. A rule of the same type built around another
                // core is not reused.
                if (sortRule.SortType == sortType && sortRule.TagCore == tagCore)
                    return sortRule;
            }
            // No matching rule was found, so a rule built from the TagCore is appended and
            // returned.
            this.SortRuleList.Add(new SortRule(tagCore, sortType));

            return this.SortRuleList[this.SortRuleList.Count - 1];
        }
        public void AddSortRule(SortRule sortRule)
        {
            // The rule is appended as given, with no duplicate check and no change to its flags.
            this.SortRuleList.Add(sortRule);
        }
        public SortRule AddReversedSortType(SortTypeEnum sortType)
        {
            SortRule sortRule = this.AddSortType(sortType);
            // Only this rule is reversed. Rules already in the list keep their direction, and
            // ReverseSort would flip this one back.
            sortRule.IsReversed = true;
            return sortRule;
        }
        /// <summary>
        /// Picks the tag with the lowest TagCore.Index, optionally restricted to one TagType.
        /// Returns null when nothing qualifies. A single-tag array takes a shortcut without
        /// comparing indexes.
        /// </summary>
        public Tag GetBestTag(Tag[] tags, TagTypeEnum tagType)
        {
            if (tags == null || tags.Length == 0)
                return null;
            // The single-tag shortcut skips the index comparison but still applies the type
            // filter. A lone tag of the wrong type yields null.
            if (tags.Length == 1)
            {
                // For example, one Library tag asked for with TagTypeEnum.Any or
                // TagTypeEnum.Library is returned. Asked for with any other type, the result is
                // null.
                if (tagType == TagTypeEnum.Any || tagType == tags[0].TagCore.TagClass.TagType)
                    return tags[0];
                else
                    return null;
            }

            // This sentinel is larger than any index expected here, so the first qualifying tag
            // always replaces it.
            int lowestIndex = 1000000000;
            Tag bestTag = null;

            // The comparison is strict, so among tags with equal indexes the earliest in the array
            // wins. For indexes 5, 2, 2 the tag at position 1 is returned.
            foreach (Tag tag in tags)
            {
                if (tag.TagCore.Index < lowestIndex)
                {
                    // A lower-indexed tag of the wrong type is skipped without changing
                    // lowestIndex. A qualifying tag later in the array can therefore still win.
                    if (tagType == TagTypeEnum.Any || tagType == tag.TagCore.TagClass.TagType)
                    {
                        bestTag = tag;
                        lowestIndex = tag.TagCore.Index;
                    }
                }
            }
            return bestTag;
        }
        /// <summary>
        /// This overload has no type filter, so every tag competes on index alone.
        /// </summary>
        public Tag GetBestTag(Tag[] tags)
        {
            if (tags == null || tags.Length == 0)
                return null;
            // A single tag is returned without reading its TagCore.
            if (tags.Length == 1)
                return tags[0];

            int lowestIndex = 1000000000;
            Tag bestTag = null;

            foreach (Tag tag in tags)
            {
                // The strict comparison again keeps the first of several equal indexes.
                if (tag.TagCore.Index < lowestIndex)
                {
                    bestTag = tag;
                    lowestIndex = tag.TagCore.Index;
                }
            }
            return bestTag;
        }
        /// <summary>
        /// Same lowest-index rule, but only tags of exactly targetTagClass count. Returns null if
        /// none match.
        /// </summary>
        public Tag GetBestMatchingTag(Tag[] tags, TagClass targetTagClass)
        {
            if (tags == null || tags.Length == 0)
                return null;
            if (tags.Length == 1)
            {
                // A lone tag of another class falls through to the final return null.
                if (tags[0].TagCore.TagClass == targetTagClass)
                    return tags[0];
            }
            else
            {
                int lowestIndex = 1000000000;
                Tag bestTag = null;

                foreach (Tag tag in tags)
                {
                    // Class identity is checked with ==. A tag whose class merely shares a type
                    // with the target does not count.
                    if (tag.TagCore.TagClass == targetTagClass)
                    {
                        // Among the tags of the target class, the lowest index wins, and the
                        // earliest one wins a tie. For indexes 9, 4, 4 the tag at position 1 is
                        // chosen.
                        if (tag.TagCore.Index < lowestIndex)
                        {
                            bestTag = tag;
                            lowestIndex = tag.TagCore.Index;
                        }
                    }
                }
                // This is null when no tag of the target class is present.
                return bestTag;
            }
            return null;
        }
        /// <summary>
        /// Returns the first tag of the class whose Style equals targetStyle under ordinal
        /// comparison. Array order decides which one wins, not the index.
        /// </summary>
        public Tag GetMatchingStyleTag(Tag[] tags, TagClass targetTagClass, string targetStyle)
        {
            if (tags == null || tags.Length == 0)
                return null;
            if (tags.Length == 1)
            {
                // string.CompareOrdinal counts two null strings as equal. A null Style therefore
                // matches a null targetStyle.
                if (tags[0].TagCore.TagClass == targetTagClass && string.CompareOrdinal(tags[0].TagCore.Style, targetStyle) == 0)
                    return tags[0];
            }
            else
            {
                foreach (Tag tag in tags)
                {
                    // The method returns the first hit in array order without looking at the
                    // others, unlike the index-based helpers above.
                    if (tag.TagCore.TagClass == targetTagClass && string.CompareOrdinal(tag.TagCore.Style, targetStyle) == 0)
                    {
                        return tag;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A tag matches if it is the target itself, or if any of its parents lies in the target's
        /// family. The first matching tag in array order is returned.
        /// </summary>
        public Tag GetMatchingFamilyTag(Tag[] tags, TagCore targetTagCore)
        {
            if (tags == null || tags.Length == 0)
                return null;
            if (tags.Length == 1)
            {
                TagCore tagCore = tags[0].TagCore;
                // A tag is matched first by TagCore identity with the target.
                if (tagCore == targetTagCore)
                    return tags[0];
                // A tag without parents can match only by identity, so it is skipped here.
                if (tagCore.HasParent)
                {
                    // With several parents every one is checked. Otherwise only DefaultParent is
                    // checked.
                    if (tagCore.ParentList.Count > 1)
                    {
                        for (int i = 0; i < tagCore.ParentList.Count; i++)
                        {
                            // The test runs on each parent, not on the tag itself. A tag matches
                            // when any of its parents IsDescendantOf the target.
                            if (tagCore.ParentList[i].IsDescendantOf(targetTagCore))
                                return tags[0];
                        }
                    }
                    else if (tagCore.DefaultParent.IsDescendantOf(targetTagCore))
                    {
                        return tags[0];
                    }
                }
            }
            else
            {
                // The multi-tag branch applies the same identity and parent tests to each tag in
                // turn and stops at the first match.
                foreach (Tag tag in tags)
                {
                    TagCore tagCore = tag.TagCore;
                    if (tagCore == targetTagCore)
                        return tag;
                    if (tagCore.HasParent)
                    {
                        if (tagCore.ParentList.Count > 1)
                        {
                            for (int i = 0; i < tagCore.ParentList.Count; i++)
                            {
                                if (tagCore.ParentList[i].IsDescendantOf(targetTagCore))
                                    return tag;
                            }
                        }
                        else if (tagCore.DefaultParent.IsDescendantOf(targetTagCore))
                        {
                            return tag;
                        }
                    }
                }
            }
            // The result is null when no tag is the target and no tag's parent lies in its family.
            return null;
        }
        /// <summary>
        /// Present tags sort before null ones, and a lower index comes first. When both have the
        /// same index and the class supports membership, the higher Membership comes first.
        /// </summary>
        public static int CompareTagsByIndex(Tag tag1, Tag tag2)
        {
            // A negative result puts tag1 first. Callers look only at the sign.
            if (tag1 != null)
            {
                if (tag2 == null)
                {
                    return -1;
                }
                else if (tag1.TagCore.Index < tag2.TagCore.Index)
                {
                    return -1;
                }
                else if (tag1.TagCore.Index > tag2.TagCore.Index)
                {
                    return 1;
                }
                else if (tag1.TagCore.TagClass.SupportsMembership)
                {
                    // For example, memberships of 5 and 2 give -1, so the tag with membership 5
                    // ranks first.
                    if (tag1.Membership > tag2.Membership)
                        return -1;
                    else if (tag1.Membership < tag2.Membership)
                        return 1;
                    else
                        return 0;
                }
            }
            else if (tag2 != null)
            {
                return 1;
            }
            // Both tags null, or equal indexes in a class without membership, give 0. The calling
            // rule then has not decided.
            return 0;
        }
        /// <summary>
        /// Returns -1 when only tag1 exists and 1 when only tag2 exists. Otherwise it returns 0.
        /// </summary>
        public static int CompareTagsByExistence(Tag tag1, Tag tag2)
        {
            // Only presence counts here. Two present tags tie however much their index or value
            // differs.
            if (tag1 == null)
            {
                if (tag2 != null)
                    return 1;
            }
            else if (tag2 == null)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// A null tag sorts last, and among present tags a higher Membership comes first.
        /// SupportsMembership is not checked here. For example, memberships of 1 and 4 give 1, so
        /// tag2 comes first.
        /// </summary>
        public static int CompareTagsByMembership(Tag tag1, Tag tag2)
        {
            if (tag1 != null)
            {
                if (tag2 == null)
                {
                    return -1;
                }
                else if (tag1.Membership > tag2.Membership)
                {
                    return -1;
                }
                else if (tag1.Membership < tag2.Membership)
                {
                    return 1;
                }
                // Equal memberships tie, which leaves the choice to the next rule.
                return 0;
            }
            else if (tag2 != null)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// A null tag sorts last, and a ValueTag sorts before a non-value tag. Two values use
        /// culture-sensitive string.Compare.
        /// </summary>
        public int CompareTagsByAlphabeticValue(Tag tag1, Tag tag2)
        {
            if (tag1 != null)
            {
                if (tag2 == null)
                {
                    return -1;
                }
                else if (tag1.TagCore.TagClass.SupportsValue)
                {
                    if (tag1 as ValueTag != null)
                    {
                        if (tag2 as ValueTag != null)
                            return string.Compare(tag1.Value, tag2.Value);
                        return -1;
                    }
                    else if (tag2 as ValueTag != null)
                        return 1;
                }
            }
            else if (tag2 != null)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Convert.ToInt32 throws on a Value that is not numeric. A larger number ranks first.
        /// </summary>
        public static int CompareTagsByNumericValue(Tag tag1, Tag tag2)
        {
            // The null and ValueTag ordering matches CompareTagsByAlphabeticValue, but the values
            // are ranked as integers, with the larger first.
            if (tag1 != null)
            {
                if (tag2 == null)
                {
                    return -1;
                }
                else if (tag1.TagCore.TagClass.SupportsValue)
                {
                    if (tag1 as ValueTag != null)
                    {
                        if (tag2 as ValueTag != null)
                        {
                            // Convert.ToInt32 turns a null value into 0 rather than throwing.
                            int num1 = Convert.ToInt32(tag1.Value);
                            int num2 = Convert.ToInt32(tag2.Value);
                            // The numeric order differs from the alphabetic order. For example,
                            // "12" against "9" gives 12 > 9, so this returns -1 and tag1 comes
                            // first, whereas a string comparison would put "12" first only by its
                            // character order.
                            if (num1 > num2)
                                return -1;
                            else if (num2 > num1)
                                return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (tag2 as ValueTag != null)
                    {
                        return 1;
                    }
                }
            }
            else if (tag2 != null)
            {
                return 1;
            }
            // Equal numbers, both tags null, or a class without values all give 0.
            return 0;
        }
        /// <summary>
        /// A null tag sorts last, and a RelationTag sorts before a non-relation tag. Two
        /// RelationTags are ranked by their TagRelation value as an integer, with the larger first.
        /// This applies only when tag1's class supports relations.
        /// </summary>
        public static int CompareTagsByRelation(Tag tag1, Tag tag2)
        {
            if (tag1 != null)
            {
                if (tag2 == null)
                {
                    return -1;
                }
                else if (tag1.TagCore.TagClass.SupportsRelation)
                {
                    if (tag1 as RelationTag != null)
                    {
                        if (tag2 as RelationTag != null)
                        {
                            // The enum is cast to its underlying integer. The declaration order of
                            // the TagRelation values therefore decides the ranking.
                            int num1 = (int)tag1.TagRelation;
                            int num2 = (int)tag2.TagRelation;
                            if (num1 > num2)
                                return -1;
                            else if (num2 > num1)
                                return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (tag2 as RelationTag != null)
                    {
                        return 1;
                    }
                }
            }
            else if (tag2 != null)
            {
                return 1;
            }
            // Equal relations, or two non-relation tags, give 0.
            return 0;
        }
        /// <summary>
        /// Only LinkTag pairs are compared, by relation and then LinkID, both in descending order.
        /// A non-link tag1 falls back to checking tag2 as a RelationTag.
        /// </summary>
        public static int CompareTagsByToken(Tag tag1, Tag tag2)
        {
            if (tag1 != null)
            {
                if (tag2 == null)
                {
                    return -1;
                }
                else if (tag1.TagCore.TagClass.SupportsRelation)
                {
                    // The LinkTag test comes first. A RelationTag that is not a LinkTag falls to
                    // the branch below.
                    if (tag1 as LinkTag != null)
                    {
                        if (tag2 as LinkTag != null)
                        {
                            int num1 = (int)tag1.TagRelation;
                            int num2 = (int)tag2.TagRelation;
                            if (num1 > num2)
                                return -1;
                            else if (num2 > num1)
                                return 1;
                            else
                            {
                                // If the relations are equal, the larger LinkID ranks first. For
                                // LinkIDs of 10 and 3 this gives -1.
                                if (tag1.LinkID > tag2.LinkID)
                                    return -1;
                                else if (tag2.LinkID > tag1.LinkID)
                                    return 1;
                            }
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (tag2 as RelationTag != null)
                    {
                        return 1;
                    }
                }
            }
            else if (tag2 != null)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Compares two results rule by rule in list order, and the first rule that tells them
        /// apart decides. A rule returns its LessThan or GreaterThan values, so a reversed rule
        /// flips only its own direction. The Origin rule returns raw -1 and 1 and ignores reversal.
        /// </summary>
        public int CompareResults(SearchResult result1, SearchResult result2)
        {
            // Identical references compare equal at once. This is the only path that returns 0,
            // because every later fallback always decides one way or the other.
            if (result1 != result2)
            {
                // The two local symbols are read once because several rules and the final fallback
                // all need them.
                Symbol locSym1 = result1.LocalSymbol;
                Symbol locSym2 = result2.LocalSymbol;
                // Without rules, comparison goes straight to the symbol fallback at the end.
                if (this.SortRuleList.Count > 0)
                {
                    SortRule sortRule;
                    for (int ruleIndex = 0; ruleIndex < this.SortRuleList.Count; ruleIndex++)
                    {
                        // Rules are tried in list order. Earlier rules dominate, and a later rule
                        // is consulted only while every earlier one has tied.
                        sortRule = this.SortRuleList[ruleIndex];
                        // A precomputed score stands in for this rule. On a tie the rule is
                        // skipped unless CompareVigorouslyOnTie asks for the full comparison below
                        // as a tie-breaker.
                        if (sortRule.ScoreIndex != 0)
                        {
                            // ScoreIndex 1 maps to Score1, and any other nonzero value maps to
                            // Score2, matching the two slots filled by ScoreResults.
                            if (sortRule.ScoreIndex == 1)
                            {
                                if (result1.Score1 < result2.Score1)
                                    return sortRule.LessThan;
                                else if (result1.Score1 > result2.Score1)
                                    return sortRule.GreaterThan;
                            }
                            else
                            {
                                if (result1.Score2 < result2.Score2)
                                    return sortRule.LessThan;
                                else if (result1.Score2 > result2.Score2)
                                    return sortRule.GreaterThan;
                            }
                            // For example, two results that both carry Score1 16777215, meaning
                            // neither had the tag, tie on the score. For a TagClassPlus rule,
                            // which has CompareVigorouslyOnTie set, they then fall into the switch
                            // below for a full comparison.
                            if (sortRule.CompareVigorouslyOnTie == false)
                                continue;
                        }
                        // Every case returns only when it tells the results apart. A break means
                        // this rule tied, and the loop moves to the next rule.
                        switch (sortRule.SortType)
                        {
                            case SortTypeEnum.Alphabetic:
                                // A result with no BestString sorts after one that has it.
                                // BestString.CompareTo uses culture-sensitive comparison.
                                if (result1.BestString == null)
                                {
                                    if (result2.BestString != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.BestString == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    // Only the sign of CompareTo is used, and it is mapped to the
                                    // rule's LessThan or GreaterThan.
                                    int num1 = result1.BestString.CompareTo(result2.BestString);
                                    if (num1 != 0)
                                    {
                                        if (num1 < 0)
                                            return sortRule.LessThan;
                                        else
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.Source:
                                // The lower SearchSource gets LessThan. An equal source leaves the
                                // decision to the next rule.
                                if (result1.SearchSource < result2.SearchSource)
                                    return sortRule.LessThan;
                                else if (result1.SearchSource > result2.SearchSource)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.SenseID:
                                // In every ID rule below, a missing entity sorts after a present
                                // one, and two missing entities fall through to the next rule.
                                if (result1.LocalSense == null)
                                {
                                    if (result2.LocalSense != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.LocalSense == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    // With both senses present, the lower ID gets LessThan. Equal
                                    // IDs break to the next rule.
                                    if (result1.LocalSense.ID < result2.LocalSense.ID)
                                        return sortRule.LessThan;
                                    else if (result1.LocalSense.ID > result2.LocalSense.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.SymbolID:
                                // This uses the local symbols captured at the top. A missing
                                // symbol gets GreaterThan against a present one.
                                if (locSym1 == null)
                                {
                                    if (locSym2 != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (locSym2 == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    if (locSym1.ID < locSym2.ID)
                                        return sortRule.LessThan;
                                    else if (locSym1.ID > locSym2.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.PartemeID:
                                // This needs each present LocalLexeme to have a ParentParteme,
                                // because the parteme's ID is read without a check.
                                if (result1.LocalLexeme == null)
                                {
                                    if (result2.LocalLexeme != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.LocalLexeme == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    // Two lexemes of the same parteme have equal IDs here, so they
                                    // tie and go to the next rule.
                                    if (result1.LocalLexeme.ParentParteme.ID < result2.LocalLexeme.ParentParteme.ID)
                                        return sortRule.LessThan;
                                    else if (result1.LocalLexeme.ParentParteme.ID > result2.LocalLexeme.ParentParteme.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.LexemeID:
                                if (result1.LocalLexeme == null)
                                {
                                    if (result2.LocalLexeme != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.LocalLexeme == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    // The lexeme's own ID is compared, not its parteme's.
                                    if (result1.LocalLexeme.ID < result2.LocalLexeme.ID)
                                        return sortRule.LessThan;
                                    else if (result1.LocalLexeme.ID > result2.LocalLexeme.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.SenseSymbolID:
                                {
                                    // This rule assumes both results have a LocalSense. Only
                                    // DefaultSymbol is null-checked.
                                    Sense sense1 = result1.LocalSense;
                                    Sense sense2 = result2.LocalSense;
                                    // A sense whose DefaultSymbol is missing gets GreaterThan
                                    // against one that has it. Two missing symbols tie.
                                    if (sense1.DefaultSymbol != null)
                                    {
                                        if (sense2.DefaultSymbol != null)
                                        {
                                            if (sense1.DefaultSymbol.ID < sense2.DefaultSymbol.ID)
                                                return sortRule.LessThan;
                                            else if (sense1.DefaultSymbol.ID > sense2.DefaultSymbol.ID)
                                                return sortRule.GreaterThan;
                                        }
                                        else
                                        {
                                            return sortRule.LessThan;
                                        }
                                    }
                                    else if (sense2.DefaultSymbol != null)
                                    {
                                        return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.SymbolSenseID:
                                // Both locSym1 and locSym2 must be non-null here. Only their
                                // DefaultSense is checked.
                                if (locSym1.DefaultSense != null)
                                {
                                    if (locSym2.DefaultSense != null)
                                    {
                                        if (locSym1.DefaultSense.ID < locSym2.DefaultSense.ID)
                                            return sortRule.LessThan;
                                        else if (locSym1.DefaultSense.ID > locSym2.DefaultSense.ID)
                                            return sortRule.GreaterThan;
                                    }
                                    else
                                    {
                                        return sortRule.LessThan;
                                    }
                                }
                                else if (locSym2.DefaultSense != null)
                                {
                                    return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.PartemeLexemeID:
                                {
                                    // Both results must have a LocalLexeme whose parteme has a
                                    // DefaultLexeme. Nothing here checks for null.
                                    Lexeme lexeme1 = result1.LocalLexeme.ParentParteme.DefaultLexeme;
                                    Lexeme lexeme2 = result2.LocalLexeme.ParentParteme.DefaultLexeme;
                                    // The lower ID of each parteme's default lexeme gets LessThan.
                                    // Results whose partemes share a default lexeme tie.
                                    if (lexeme1.ID < lexeme2.ID)
                                        return sortRule.LessThan;
                                    else if (lexeme1.ID > lexeme2.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.LexemePartemeID:
                                {
                                    // Neither LocalLexeme nor ParentParteme is checked for null
                                    // here, so both results must have them.
                                    Parteme parteme1 = result1.LocalLexeme.ParentParteme;
                                    Parteme parteme2 = result2.LocalLexeme.ParentParteme;
                                    if (parteme1.ID < parteme2.ID)
                                        return sortRule.LessThan;
                                    else if (parteme1.ID > parteme2.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.SensePartemeID:
                                {
                                    // LocalSense is read without a check, so both results need a
                                    // sense. Only DefaultLexeme is null-checked.
                                    Sense sense1 = result1.LocalSense;
                                    Sense sense2 = result2.LocalSense;
                                    if (sense1.DefaultLexeme == null)
                                    {
                                        if (sense2.DefaultLexeme != null)
                                            return sortRule.GreaterThan;
                                    }
                                    else
                                    {
                                        if (sense2.DefaultLexeme == null)
                                        {
                                            return sortRule.LessThan;
                                        }
                                        // The parteme of each sense's default lexeme is compared
                                        // by ID, with the lower ID getting LessThan.
                                        Parteme parteme1 = sense1.DefaultLexeme.ParentParteme;
                                        Parteme parteme2 = sense2.DefaultLexeme.ParentParteme;
                                        if (parteme1.ID < parteme2.ID)
                                            return sortRule.LessThan;
                                        else if (parteme1.ID > parteme2.ID)
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.PartemeSenseID:
                                if (result1.LocalLexeme == null)
                                {
                                    if (result2.LocalLexeme != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.LocalLexeme == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    Lexeme lexeme1 = result1.LocalLexeme.ParentParteme.DefaultLexeme;
                                    Lexeme lexeme2 = result2.LocalLexeme.ParentParteme.DefaultLexeme;
                                    // This also needs a DefaultSense on each parteme's default
                                    // lexeme. Only LocalLexeme is null-checked.
                                    if (lexeme1.DefaultSense.ID < lexeme2.DefaultSense.ID)
                                        return sortRule.LessThan;
                                    else if (lexeme1.DefaultSense.ID > lexeme2.DefaultSense.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.LexemeSenseID:
                                // The missing-lexeme ordering matches LexemeID. The comparison
                                // then uses each lexeme's DefaultSense ID, which must not be null.
                                if (result1.LocalLexeme == null)
                                {
                                    if (result2.LocalLexeme != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.LocalLexeme == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    if (result1.LocalLexeme.DefaultSense.ID < result2.LocalLexeme.DefaultSense.ID)
                                        return sortRule.LessThan;
                                    else if (result1.LocalLexeme.DefaultSense.ID > result2.LocalLexeme.DefaultSense.ID)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.SenseLexemeID:
                                {
                                    // Both results need a LocalSense. A missing DefaultLexeme
                                    // sorts after a present one.
                                    Sense sense1 = result1.LocalSense;
                                    Sense sense2 = result2.LocalSense;
                                    if (sense1.DefaultLexeme == null)
                                    {
                                        if (sense2.DefaultLexeme != null)
                                            return sortRule.GreaterThan;
                                    }
                                    else
                                    {
                                        if (sense2.DefaultLexeme == null)
                                        {
                                            return sortRule.LessThan;
                                        }
                                        Lexeme lexeme1 = sense1.DefaultLexeme;
                                        Lexeme lexeme2 = sense2.DefaultLexeme;
                                        // The lower ID of the default lexeme gets LessThan. Senses
                                        // that share a default lexeme tie.
                                        if (lexeme1.ID < lexeme2.ID)
                                            return sortRule.LessThan;
                                        else if (lexeme1.ID > lexeme2.ID)
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.SymbolInSenseOrder:
                                // The order only makes sense within one shared sense. Otherwise it
                                // falls through to the next rule.
                                if (result1.LocalSense != null && result1.LocalSense == result2.LocalSense) // a sense must be specified, and in our context both results have to have the same sense.
                                {
                                    // Array.IndexOf gives -1 for a symbol that is not in Symbols.
                                    // Symbols must not be null, because Array.IndexOf throws on a
                                    // null array.
                                    int result1Index = Array.IndexOf(result1.LocalSense.Symbols, locSym1);
                                    int result2Index = Array.IndexOf(result2.LocalSense.Symbols, locSym2);
                                    // A symbol that is found in the sense's Symbols comes before
                                    // one that is not. Two found symbols with the same index
                                    // return GreaterThan rather than a tie.
                                    if (result1Index >= 0)
                                    {
                                        // For example, with Symbols A, B, C, a result holding C
                                        // has index 2 and one holding A has index 0. Since 2 is
                                        // not below 0, result1 gets GreaterThan and the A result
                                        // goes first.
                                        if (result2Index < 0)
                                            return sortRule.LessThan;
                                        else if (result1Index < result2Index)
                                            return sortRule.LessThan;
                                        return sortRule.GreaterThan;
                                    }
                                    else if (result2Index >= 0)
                                    {
                                        return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.CapitalizationAgreement:
                                // Results that agree on capitalization tie on this rule. A result
                                // without a mismatch gets LessThan against one with a mismatch.
                                if (result1.HasCapitalizationMismatch != result2.HasCapitalizationMismatch)
                                {
                                    if (result1.HasCapitalizationMismatch == false)
                                        return sortRule.LessThan;
                                    else
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.LexemeInPartemeOrder:
                                // This rule only applies to different lexemes of the same parteme.
                                // Higher frequency wins first, then position in Lexemes.
                                if (result1.LocalLexeme != null && result2.LocalLexeme != null && result1.LocalLexeme != result2.LocalLexeme && result1.LocalLexeme.ParentParteme == result2.LocalLexeme.ParentParteme) // a lexeme must be specified for both results, and the lexemes must be different, but from the same parteme
                                {
                                    Lexeme lexeme1 = result1.LocalLexeme;
                                    Lexeme lexeme2 = result2.LocalLexeme;

                                    if (lexeme1.Frequency > lexeme2.Frequency) // the most frequently used lexeme comes first.
                                        return sortRule.LessThan;
                                    else if (lexeme1.Frequency < lexeme2.Frequency)
                                        return sortRule.GreaterThan;

                                    // Position in the parteme's Lexemes list decides only when the
                                    // frequencies are equal. For example, at equal frequency,
                                    // indexes 0 and 2 give result1 LessThan.
                                    int result1Index = Array.IndexOf(lexeme1.ParentParteme.Lexemes, lexeme1);
                                    int result2Index = Array.IndexOf(lexeme2.ParentParteme.Lexemes, lexeme2);
                                    if (result1Index >= 0)
                                    {
                                        if (result2Index < 0)
                                            return sortRule.LessThan;
                                        else if (result1Index < result2Index)
                                            return sortRule.LessThan;
                                        return sortRule.GreaterThan;
                                    }
                                    else if (result2Index >= 0)
                                    {
                                        return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.PartemeInLemmaOrder:
                                // Both results need a lexeme for this rule to apply. Otherwise it
                                // ties and the next rule decides.
                                if (result1.LocalLexeme != null && result2.LocalLexeme != null)
                                {
                                    Parteme parteme1 = result1.LocalLexeme.ParentParteme;
                                    Parteme parteme2 = result2.LocalLexeme.ParentParteme;
                                    // This applies only to different partemes that share a
                                    // SafetyLabel. A higher frequency goes first.
                                    if (parteme1 != parteme2 && string.CompareOrdinal(parteme1.SafetyLabel, parteme2.SafetyLabel) == 0)
                                    {
                                        if (parteme1.Frequency > parteme2.Frequency) // the most frequently used parteme comes first.
                                            return sortRule.LessThan;
                                        else if (parteme1.Frequency < parteme2.Frequency)
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            // A higher parteme frequency gets LessThan. Two results from the same
                            // parteme have equal frequency and tie.
                            case SortTypeEnum.PartemeFrequency:
                                // Unlike PartemeID, a missing lexeme here makes the rule tie
                                // instead of pushing that result last.
                                if (result1.LocalLexeme != null && result2.LocalLexeme != null)
                                {
                                    Parteme parteme1 = result1.LocalLexeme.ParentParteme;
                                    Parteme parteme2 = result2.LocalLexeme.ParentParteme;
                                    if (parteme1.Frequency > parteme2.Frequency)
                                        return sortRule.LessThan;
                                    else if (parteme1.Frequency < parteme2.Frequency)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.LexemeFrequency:
                                if (result1.LocalLexeme != null && result2.LocalLexeme != null)
                                {
                                    Parteme parteme1 = result1.LocalLexeme.ParentParteme;
                                    Parteme parteme2 = result2.LocalLexeme.ParentParteme;
                                    // Within one parteme, lexemes are ranked by frequency and then
                                    // by position. Across partemes, each parteme's raw frequency
                                    // for its own lexeme is compared instead.
                                    if (parteme1 == parteme2)
                                    {
                                        Lexeme lexeme1 = result1.LocalLexeme;
                                        Lexeme lexeme2 = result2.LocalLexeme;

                                        // the most frequently used lexeme comes first.
                                        if (lexeme1.Frequency > lexeme2.Frequency)
                                            return sortRule.LessThan;
                                        else if (lexeme1.Frequency < lexeme2.Frequency)
                                            return sortRule.GreaterThan;

                                        // Position in Lexemes breaks a frequency tie within the
                                        // same parteme, using the same rule as
                                        // LexemeInPartemeOrder.
                                        int result1Index = Array.IndexOf(lexeme1.ParentParteme.Lexemes, lexeme1);
                                        int result2Index = Array.IndexOf(lexeme2.ParentParteme.Lexemes, lexeme2);
                                        if (result1Index >= 0)
                                        {
                                            if (result2Index < 0)
                                                return sortRule.LessThan;
                                            else if (result1Index < result2Index)
                                                return sortRule.LessThan;
                                            return sortRule.GreaterThan;
                                        }
                                        else if (result2Index >= 0)
                                        {
                                            return sortRule.GreaterThan;
                                        }
                                    }
                                    else
                                    {
                                        // GetRawLexemeFrequency is asked for each result's own
                                        // lexeme, and the higher value gets LessThan. Equal values
                                        // tie.
                                        int frequency1 = parteme1.GetRawLexemeFrequency(result1.LocalLexeme);
                                        int frequency2 = parteme2.GetRawLexemeFrequency(result2.LocalLexeme);
                                        if (frequency1 > frequency2)
                                            return sortRule.LessThan;
                                        else if (frequency1 < frequency2)
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            // This needs a LocalSense on both results. A larger SymbolCount ranks
                            // first, as with every count rule below.
                            case SortTypeEnum.SymbolCount:
                                if (result1.LocalSense.SymbolCount > result2.LocalSense.SymbolCount)
                                    return sortRule.LessThan;
                                else if (result1.LocalSense.SymbolCount < result2.LocalSense.SymbolCount)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.SymbolTagCount:
                                // Both results must have a LocalSymbol, because TagCount is read
                                // without a check.
                                if (locSym1.TagCount > locSym2.TagCount)
                                    return sortRule.LessThan;
                                else if (locSym1.TagCount < locSym2.TagCount)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.SenseCount:
                                // This counts senses on the local symbol, which must not be null
                                // for either result. The symbol with more senses gets LessThan.
                                if (locSym1.SenseCount > locSym2.SenseCount)
                                    return sortRule.LessThan;
                                else if (locSym1.SenseCount < locSym2.SenseCount)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.PartemeLexemeCount:
                                {
                                    // A missing lexeme counts as zero, so it ranks after any
                                    // parteme that has lexemes.
                                    int count1 = (result1.LocalLexeme == null) ? 0 : result1.LocalLexeme.ParentParteme.LexemeCount;
                                    int count2 = (result2.LocalLexeme == null) ? 0 : result2.LocalLexeme.ParentParteme.LexemeCount;
                                    if (count1 > count2)
                                        return sortRule.LessThan;
                                    else if (count1 < count2)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.SenseLexemeCount:
                                {
                                    Sense sense1 = result1.LocalSense;
                                    Sense sense2 = result2.LocalSense;
                                    // For example, a sense with 3 lexemes against a missing sense
                                    // compares 3 with 0, so result1 gets LessThan.
                                    int count1 = (sense1 == null) ? 0 : sense1.LexemeCount;
                                    int count2 = (sense2 == null) ? 0 : sense2.LexemeCount;
                                    if (count1 > count2)
                                        return sortRule.LessThan;
                                    else if (count1 < count2)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.SenseTagCount:
                                // Both results need a LocalSense. The sense with more tags gets
                                // LessThan.
                                if (result1.LocalSense.TagCount > result2.LocalSense.TagCount)
                                    return sortRule.LessThan;
                                else if (result1.LocalSense.TagCount < result2.LocalSense.TagCount)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.SenseDescription:
                                {
                                    // Both senses must be present. A missing Description sorts
                                    // after a present one, and two present descriptions are
                                    // compared with culture-sensitive CompareTo.
                                    Sense sense1 = result1.LocalSense;
                                    Sense sense2 = result2.LocalSense;
                                    if (sense1.Description != null)
                                    {
                                        if (sense2.Description != null)
                                        {
                                            int i = sense1.Description.CompareTo(sense2.Description);
                                            if (i != 0)
                                            {
                                                if (i < 0)
                                                    return sortRule.LessThan;
                                                else
                                                    return sortRule.GreaterThan;
                                            }
                                        }
                                        else
                                        {
                                            return sortRule.LessThan;
                                        }
                                    }
                                    else if (sense2.Description != null)
                                    {
                                        return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.Rating:
                                // The higher Rating gets LessThan, so higher-rated results lead
                                // before reversal.
                                if (result1.Rating > result2.Rating)
                                    return sortRule.LessThan;
                                else if (result1.Rating < result2.Rating)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.MatchScore:
                                // The higher MatchScore gets LessThan. The caller must fill
                                // MatchScore first, which NeedMatchScoreOrLabel reports.
                                if (result1.MatchScore > result2.MatchScore)
                                    return sortRule.LessThan;
                                else if (result1.MatchScore < result2.MatchScore)
                                    return sortRule.GreaterThan;
                                break;
                            case SortTypeEnum.MatchPerfect:
                                // Only scores above 4.8 count as perfect. Two results at or below
                                // 4.8 are left to later rules, however their scores differ.
                                if (result1.MatchScore > 4.8)
                                {
                                    // For example, 4.9 against 3.0 gives result1 LessThan. 4.0
                                    // against 4.9 goes to the else-if branch and gives
                                    // GreaterThan. A score of exactly 4.8 is not perfect here,
                                    // although MatchClass places it in its top band.
                                    if (result1.MatchScore > result2.MatchScore)
                                        return sortRule.LessThan;
                                    else if (result1.MatchScore < result2.MatchScore)
                                        return sortRule.GreaterThan;
                                }
                                else if (result2.MatchScore > 4.8)
                                {
                                    return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.MatchClass:
                                // This buckets MatchScore into bands of at least 4.8, 4 to 4.8, 3
                                // to 4, and below 3. A higher band wins, and results within the
                                // same band tie. For example, 4.9 beats 4.5, but 4.5 and 4.1 tie.
                                if (result1.MatchScore >= 4.8)
                                {
                                    // If both scores are at least 4.8, nothing returns here, so
                                    // they tie within the top band.
                                    if (result2.MatchScore < 4.8)
                                        return sortRule.LessThan;
                                }
                                else if (result1.MatchScore >= 4d)
                                {
                                    if (result2.MatchScore < 4d)
                                        return sortRule.LessThan;
                                    // A middle-band result1 loses only to a top-band result2. A
                                    // result2 in the same band ties.
                                    if (result2.MatchScore >= 4.8)
                                        return sortRule.GreaterThan;
                                }
                                else if (result1.MatchScore >= 3d)
                                {
                                    if (result2.MatchScore < 3d)
                                        return sortRule.LessThan;
                                    if (result2.MatchScore >= 4d)
                                        return sortRule.GreaterThan;
                                }
                                else if (result2.MatchScore >= 3d)
                                {
                                    // Here result1 is below 3. It loses to any result2 of 3 or
                                    // more, and ties with another score below 3.
                                    return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.Library:
                                {
                                    // Both results need a LocalSymbol, because their Tags are read
                                    // without a null check.
                                    Tag symTag1 = GetBestTag(locSym1.Tags, TagTypeEnum.Library);
                                    Tag symTag2 = GetBestTag(locSym2.Tags, TagTypeEnum.Library);

                                    // CompareTagsByIndex puts a symbol with a Library tag ahead of
                                    // one without. Between two Library tags, the lower index wins,
                                    // and for equal indexes the higher membership wins where the
                                    // class supports it.
                                    int i = CompareTagsByIndex(symTag1, symTag2);
                                    if (i != 0)
                                    {
                                        if (i < 0)
                                            return sortRule.LessThan;
                                        else
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.PartemePOS:
                                if (result1.LocalLexeme == null)
                                {
                                    if (result2.LocalLexeme != null)
                                        return sortRule.GreaterThan;
                                }
                                else
                                {
                                    if (result2.LocalLexeme == null)
                                    {
                                        return sortRule.LessThan;
                                    }
                                    // The sign of the difference between the two POS values
                                    // decides. For example, POS values 2 and 5 give -3, so result1
                                    // gets LessThan. Equal POS values tie.
                                    int diff = (int)result1.LocalLexeme.ParentParteme.POS - (int)result2.LocalLexeme.ParentParteme.POS;
                                    if (diff < 0)
                                        return sortRule.LessThan;
                                    else if (diff > 0)
                                        return sortRule.GreaterThan;
                                }
                                break;
                            case SortTypeEnum.TagClass:
                            case SortTypeEnum.TagClassPlus:
                                {
                                    Tag tag1 = null;
                                    Tag tag2 = null;
                                    // tagType is read but not used. Evaluating it still requires
                                    // the rule's TagCore to have a TagClass.
                                    TagTypeEnum tagType = sortRule.TagCore.TagClass.TagType;
                                    // If locSym1 is missing, both results are read from their
                                    // senses, even when locSym2 exists. Both LocalSense values
                                    // must then be present, because they are not null-checked.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym1 == null)
                                    {
                                        // The cast assumes the TagCore of a TagClass rule is
                                        // itself a TagClass, as AddSortTag sets it up.
                                        tag1 = this.GetBestMatchingTag(result1.LocalSense.Tags, (TagClass)sortRule.TagCore);
                                        tag2 = this.GetBestMatchingTag(result2.LocalSense.Tags, (TagClass)sortRule.TagCore);
                                    }
                                    else
                                    {
                                        tag1 = this.GetBestMatchingTag(locSym1.Tags, (TagClass)sortRule.TagCore);
                                        // If locSym2 is missing, tag2 stays null, so result2 ranks
                                        // after any result1 that has a tag of the class.
                                        if(locSym2 != null)
                                            tag2 = this.GetBestMatchingTag(locSym2.Tags, (TagClass)sortRule.TagCore);
                                    }

                                    // Presence comes first and then the lower index. A result with
                                    // no tag of this class sorts after one that has such a tag.
                                    int i = CompareTagsByIndex(tag1, tag2);
                                    if (i != 0)
                                    {
                                        if (i < 0)
                                            return sortRule.LessThan;
                                        else
                                            return sortRule.GreaterThan;
                                    }

                                    // When the indexes tie, the Plus variant compares the tag
                                    // payload. Values are compared as text, membership with the
                                    // higher value first, and relations with the higher enum value
                                    // first.
                                    if (sortRule.SortType == SortTypeEnum.TagClassPlus && tag1 != null)
                                    {
                                        if (tag1 as ValueTag != null)
                                        {
                                            i = this.CompareTagsByAlphabeticValue(tag1, tag2);
                                        }
                                        else if (tag1 as MembershipTag != null || tag2 as MembershipTag != null)
                                        {
                                            i = CompareTagsByMembership(tag1, tag2);
                                        }
                                        else if (tag1 as RelationTag != null)
                                        {
                                            i = CompareTagsByRelation(tag1, tag2);
                                        }

                                        if (i != 0)
                                        {
                                            if (i < 0)
                                                return sortRule.LessThan;
                                            else
                                                return sortRule.GreaterThan;
                                        }
                                    }
                                }
                                break;
                            case SortTypeEnum.ExactTag:
                                {
                                    Tag tag1 = null;
                                    Tag tag2 = null;
                                    // The focus choice follows the TagClass rule, but here each
                                    // LocalSense is null-checked, so a missing sense just leaves
                                    // its tag null.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym1 == null)
                                    {
                                        if (result1.LocalSense != null)
                                            tag1 = TagBoss.GetExactTagFromTag(result1.LocalSense.Tags, sortRule.Tag);
                                        if (result2.LocalSense != null)
                                            tag2 = TagBoss.GetExactTagFromTag(result2.LocalSense.Tags, sortRule.Tag);
                                    }
                                    else
                                    {
                                        // In this branch locSym1 is known to be non-null. Only
                                        // locSym2 can still be missing, and then it counts as
                                        // having no tag.
                                        tag1 = TagBoss.GetExactTagFromTag(locSym1.Tags, sortRule.Tag);
                                        if(locSym2 != null)
                                            tag2 = TagBoss.GetExactTagFromTag(locSym2.Tags, sortRule.Tag);
                                    }

                                    // Only presence of the exact tag counts. Two results that both
                                    // carry it tie here, whatever their values.
                                    int i = CompareTagsByExistence(tag1, tag2);
                                    if (i != 0)
                                    {
                                        if (i < 0)
                                            return sortRule.LessThan;
                                        else
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.ExactTagCore:
                            case SortTypeEnum.ExactTagCorePlus:
                            case SortTypeEnum.AlphabeticValue:
                            case SortTypeEnum.NumericValue:
                            case SortTypeEnum.Membership:
                            case SortTypeEnum.Relation:
                                {
                                    Tag tag1 = null;
                                    Tag tag2 = null;
                                    // Reading this requires the rule's TagCore and its TagClass to
                                    // be non-null, even though the tag lookups below use only
                                    // sortRule.TagCore.
                                    TagTypeEnum tagType = sortRule.TagCore.TagClass.TagType;
                                    // Tags are found with GetTagFromTagCore, which matches on the
                                    // rule's TagCore rather than a full Tag as in the ExactTag
                                    // case.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym1 == null)
                                    {
                                        if (result1.LocalSense != null)
                                            tag1 = TagBoss.GetTagFromTagCore(result1.LocalSense.Tags, sortRule.TagCore);
                                        if (result2.LocalSense != null)
                                            tag2 = TagBoss.GetTagFromTagCore(result2.LocalSense.Tags, sortRule.TagCore);
                                    }
                                    else
                                    {
                                        tag1 = TagBoss.GetTagFromTagCore(locSym1.Tags, sortRule.TagCore);
                                        if(locSym2 != null)
                                            tag2 = TagBoss.GetTagFromTagCore(locSym2.Tags, sortRule.TagCore);
                                    }

                                    // i starts at 0, so the check at the end decides nothing
                                    // unless one of the branches below changes it.
                                    int i = 0;

                                    // Plain ExactTagCore cares only about whether the tag is
                                    // present. A result that carries the tag comes first.
                                    if (sortRule.SortType == SortTypeEnum.ExactTagCore)
                                    {
                                        i = CompareTagsByExistence(tag1, tag2);
                                    }
                                    else if (sortRule.SortType == SortTypeEnum.ExactTagCorePlus)
                                    {
                                        // ExactTagCorePlus returns at once when only one result
                                        // has the tag. Only two present tags go on to the payload
                                        // comparison.
                                        i = CompareTagsByExistence(tag1, tag2);
                                        if (i != 0)
                                        {
                                            if (i < 0)
                                                return sortRule.LessThan;
                                            else
                                                return sortRule.GreaterThan;
                                        }
                                        if (tag1 != null)
                                        {
                                            if (tag1 as ValueTag != null)
                                            {
                                                // A ValueTag is compared as text, so "12" and "9"
                                                // follow string order here. The NumericValue rule
                                                // compares the numbers instead.
                                                i = this.CompareTagsByAlphabeticValue(tag1, tag2);
                                            }
                                            else if (tag1 as MembershipTag != null || tag2 as MembershipTag != null)
                                            {
                                                i = CompareTagsByMembership(tag1, tag2);
                                            }
                                            else if (tag1 as RelationTag != null)
                                            {
                                                i = CompareTagsByRelation(tag1, tag2);
                                            }
                                        }
                                    }
                                    else if (sortRule.SortType == SortTypeEnum.Membership)
                                    {
                                        // Membership, AlphabeticValue, NumericValue and Relation
                                        // each use their own comparer directly. Every one of those
                                        // comparers puts a null tag last.
                                        i = CompareTagsByMembership(tag1, tag2);
                                    }
                                    else if (sortRule.SortType == SortTypeEnum.AlphabeticValue)
                                    {
                                        i = this.CompareTagsByAlphabeticValue(tag1, tag2);
                                    }
                                    else if (sortRule.SortType == SortTypeEnum.NumericValue)
                                    {
                                        // This throws if either tag's Value is not a numeric
                                        // string.
                                        i = CompareTagsByNumericValue(tag1, tag2);
                                    }
                                    else if (sortRule.SortType == SortTypeEnum.Relation)
                                    {
                                        i = CompareTagsByRelation(tag1, tag2);
                                    }

                                    // For plain ExactTagCore, i carries the existence result. For
                                    // the Plus variant it carries the payload comparison, because
                                    // the existence tie has already been handled.
                                    if (i != 0)
                                    {
                                        if (i < 0)
                                            return sortRule.LessThan;
                                        else
                                            return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.FamilyTagCore:
                            case SortTypeEnum.FamilyTagCorePlus:
                                {
                                    Tag tag1 = null;
                                    Tag tag2 = null;
                                    TagTypeEnum tagType = sortRule.TagCore.TagClass.TagType;
                                    // Each result's family tag is looked up in its sense or its
                                    // symbol, with the same fallback to senses that the exact-core
                                    // case uses.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym1 == null)
                                    {
                                        if (result1.LocalSense != null)
                                            tag1 = this.GetMatchingFamilyTag(result1.LocalSense.Tags, sortRule.TagCore);
                                        if (result2.LocalSense != null)
                                            tag2 = this.GetMatchingFamilyTag(result2.LocalSense.Tags, sortRule.TagCore);
                                    }
                                    else
                                    {
                                        tag1 = this.GetMatchingFamilyTag(locSym1.Tags, sortRule.TagCore);
                                        if(locSym2 != null)
                                            tag2 = this.GetMatchingFamilyTag(locSym2.Tags, sortRule.TagCore);
                                    }

                                    // GetMatchingFamilyTag returns the first match in array order,
                                    // not the lowest index. The index compared here is that of
                                    // whichever family tag came first in each array.
                                    int i = CompareTagsByIndex(tag1, tag2);
                                    if (i != 0)
                                    {
                                        if (i < 0)
                                            return sortRule.LessThan;
                                        else
                                            return sortRule.GreaterThan;
                                    }

                                    // On an index tie, the FamilyTagCorePlus variant compares the
                                    // payload, in the same way as TagClassPlus.
                                    if (sortRule.SortType == SortTypeEnum.FamilyTagCorePlus && tag1 != null)
                                    {
                                        if (tag1 as ValueTag != null)
                                        {
                                            i = this.CompareTagsByAlphabeticValue(tag1, tag2);
                                        }
                                        else if (tag1 as MembershipTag != null || tag2 as MembershipTag != null)
                                        {
                                            i = CompareTagsByMembership(tag1, tag2);
                                        }
                                        else if (tag1 as RelationTag != null)
                                        {
                                            i = CompareTagsByRelation(tag1, tag2);
                                        }

                                        if (i != 0)
                                        {
                                            if (i < 0)
                                                return sortRule.LessThan;
                                            else
                                                return sortRule.GreaterThan;
                                        }
                                    }
                                }
                                break;
                            case SortTypeEnum.TagClassStyle:
                                {
                                    // Only symbol tags are searched, whatever the rule's TagFocus.
                                    // The rule's TagCore must be a TagClass for the cast, and
                                    // Style comes from the rule.
                                    Tag bestTag1 = (locSym1 == null) ? null : this.GetMatchingStyleTag(locSym1.Tags, (TagClass)sortRule.TagCore, sortRule.Style);
                                    Tag bestTag2 = (locSym2 == null) ? null : this.GetMatchingStyleTag(locSym2.Tags, (TagClass)sortRule.TagCore, sortRule.Style);
                                    // Presence of a tag with the wanted style is all that counts.
                                    // Two results that both have one, or both lack one, tie.
                                    if (bestTag1 != null)
                                    {
                                        if (bestTag2 == null)
                                            return sortRule.LessThan;
                                    }
                                    else if (bestTag2 != null)
                                    {
                                        return sortRule.GreaterThan;
                                    }
                                }
                                break;
                            case SortTypeEnum.Origin:
                                // The lower ResultOrigin comes first.
                                if (result1.ResultOrigin < result2.ResultOrigin)
                                    return -1;
                                else if (result1.ResultOrigin > result2.ResultOrigin)
                                    return 1;
                                break;
                            // A sort type without a case here compares nothing, and the next rule
                            // decides.
                            default:
                                break;
                        }
                    }
                }
                // When every rule ties, results without a symbol come first, and the rest are
                // ordered by symbol ID. The two null-symbol results are split by hash code, which
                // is not a stable order between runs and can overflow on subtraction.
                if (locSym1 == null)
                {
                    if (locSym2 != null)
                    {
                        // In this fallback a result without a symbol comes first, which is the
                        // opposite of the ID rules above, where a missing entity sorts last.
                        return -1;
                    }
                    return result1.GetHashCode() - result2.GetHashCode();
                }
                else if (locSym2 == null)
                {
                    // A result with a symbol sorts after a result without one.
                    return 1;
                }
                else
                {
                    // Equal IDs still return 1, so this comparer never reports a tie between
                    // distinct results.
                    if (result1.LocalSymbol.ID < result2.LocalSymbol.ID)
                        return -1;
                    return 1;
                }
            }
            else
            {
                // Only the identical reference reaches this branch.
                return 0;
            }
        }
        /// <summary>
        /// Precomputes integer scores for at most the first two rules that need a tag or ID lookup,
        /// so CompareResults can compare plain ints instead of repeating that lookup on every
        /// comparison. Rules whose type is in the exclusion list below never get a score and are
        /// always compared directly. Scanning stops as soon as the second score is assigned, so any
        /// later scorable rules are compared directly too.
        /// </summary>
        public void ScoreResults(List<SearchResult> resultList, SearchBoss searchBoss)
        {
            // With no rules there is nothing to score, and the ScoreIndex values left from an
            // earlier call are also not reset here.
            if (this.SortRuleList.Count == 0)
                return;

            // Every ScoreIndex must go back to zero before scores are handed out again, because
            // CompareResults reads a nonzero ScoreIndex as "Score1 or Score2 already holds this
            // rule's value".
            this.ResetAll();

            // Without a SearchBoss, SearchTerm keeps its previous value.
            if (searchBoss != null)
                this.SearchTerm = searchBoss.CurrentSearchTerm;

            // These locals are overwritten for each result. num is reset to the default before
            // every lookup.
            Symbol locSym;
            Sense locSense;
            Lexeme locLex;
            Tag bestTag;
            int num;

            // Only two score slots exist on a result (Score1 and Score2), so scoreIndex runs from
            // 1 to 2 and the loop returns once it reaches 3.
            int scoreIndex = 1;
            // Score slots go to the first two rules that pass the filter, in list order. For
            // example, with MatchScore, TagClass, Rating, ExactTagCore and Membership, TagClass
            // gets slot 1 and ExactTagCore gets slot 2. Membership is then compared directly.
            foreach (SortRule sortRule in this.SortRuleList)
            {
                // These sort types are either cheap to compare directly or need both results side
                // by side, such as sense order, lexeme order, match class or capitalization, so
                // they get no precomputed score.
                if (sortRule.SortType != SortTypeEnum.SenseID && sortRule.SortType != SortTypeEnum.SymbolID && sortRule.SortType != SortTypeEnum.PartemeID && sortRule.SortType != SortTypeEnum.LexemeID
                    && sortRule.SortType != SortTypeEnum.Alphabetic && sortRule.SortType != SortTypeEnum.MatchScore && sortRule.SortType != SortTypeEnum.MatchPerfect && sortRule.SortType != SortTypeEnum.MatchClass && sortRule.SortType != SortTypeEnum.Source
                    && sortRule.SortType != SortTypeEnum.Rating && sortRule.SortType != SortTypeEnum.SenseCount && sortRule.SortType != SortTypeEnum.SymbolCount && sortRule.SortType != SortTypeEnum.SenseLexemeCount && sortRule.SortType != SortTypeEnum.PartemeLexemeCount
                    && sortRule.SortType != SortTypeEnum.SenseTagCount && sortRule.SortType != SortTypeEnum.SymbolTagCount && sortRule.SortType != SortTypeEnum.SenseDescription
                    && sortRule.SortType != SortTypeEnum.Origin && sortRule.SortType != SortTypeEnum.CapitalizationAgreement && sortRule.SortType != SortTypeEnum.SymbolInSenseOrder && sortRule.SortType != SortTypeEnum.LexemeInPartemeOrder
                    && sortRule.SortType != SortTypeEnum.PartemeInLemmaOrder && sortRule.SortType != SortTypeEnum.PartemeFrequency && sortRule.SortType != SortTypeEnum.LexemeFrequency && sortRule.SortType != SortTypeEnum.TagClassStyle)
                {
                    // Every result in the list gets a value for this rule's slot. A result that
                    // was not in this list keeps whatever Score1 or Score2 it already had.
                    foreach (SearchResult result in resultList)
                    {
                        locSense = result.LocalSense;
                        locSym = result.LocalSymbol;
                        locLex = result.LocalLexeme;
                        // This default sits above every real index score, so a result with no
                        // matching tag sorts after one that has a tag, because lower scores come
                        // first. Rules that fall through without a lookup keep this value for
                        // every result.
                        num = 16777215;
                        bestTag = null;

                        switch (sortRule.SortType)
                        {
                            case SortTypeEnum.SenseSymbolID:
                                // A missing default symbol gets 99999999, which is larger than the
                                // 16777215 default, so such results land at the very end.
                                if (locSense != null && locSense.DefaultSymbol != null)
                                    num = locSense.DefaultSymbol.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.SymbolSenseID:
                                if (locSym != null && locSym.DefaultSense != null)
                                    num = locSym.DefaultSense.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.PartemeSenseID:
                                // When locLex is present, this reads its ParentParteme and
                                // DefaultLexeme without checks, so both must exist. Only the final
                                // DefaultSense is tested.
                                if (locLex != null && locLex.ParentParteme.DefaultLexeme.DefaultSense != null)
                                    num = locLex.ParentParteme.DefaultLexeme.DefaultSense.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.LexemeSenseID:
                                if (locLex != null && locLex.DefaultSense != null)
                                    num = locLex.DefaultSense.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.SenseLexemeID:
                                if (locSense != null && locSense.DefaultLexeme != null)
                                    num = locSense.DefaultLexeme.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.SensePartemeID:
                                if (locSense != null && locSense.DefaultLexeme != null)
                                    num = locSense.DefaultLexeme.ParentParteme.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.PartemeLexemeID:
                                // This needs a non-null ParentParteme on any present lexeme. A
                                // parteme without a DefaultLexeme scores 99999999.
                                if (locLex != null && locLex.ParentParteme.DefaultLexeme != null)
                                    num = locLex.ParentParteme.DefaultLexeme.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.LexemePartemeID:
                                // A missing lexeme or parteme scores 99999999. Otherwise the
                                // parteme ID itself is the score, so a lower ID sorts first.
                                if (locLex != null && locLex.ParentParteme != null)
                                    num = locLex.ParentParteme.ID;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.Library:
                                // This dereferences locSym without a null check, so a Library rule
                                // that gets scored requires every result to carry a LocalSymbol.
                                bestTag = GetBestTag(locSym.Tags, TagTypeEnum.Library);
                                break;
                            case SortTypeEnum.PartemePOS:
                                // The POS enum's integer value is the score. A result without a
                                // lexeme scores 99999999 and sorts after every POS.
                                if (locLex != null)
                                    num = (int)locLex.ParentParteme.POS;
                                else
                                    num = 99999999;
                                break;
                            case SortTypeEnum.TagClass:
                            case SortTypeEnum.TagClassPlus:
                                // A result built around a specific tag gets no best tag and keeps
                                // the default score. Its place among the others then depends only
                                // on later rules.
                                if (result.LocalTag != null)
                                {
                                    bestTag = null;
                                }
                                else
                                {
                                    TagTypeEnum tagType = sortRule.TagCore.TagClass.TagType;
                                    // Sense focus is used, or the symbol is missing, so the
                                    // sense's tags are searched. In that case locSense must not be
                                    // null.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym == null)
                                        bestTag = this.GetBestMatchingTag(locSense.Tags, (TagClass)sortRule.TagCore);
                                    else
                                        bestTag = this.GetBestMatchingTag(locSym.Tags, (TagClass)sortRule.TagCore);
                                }
                                break;
                            case SortTypeEnum.ExactTag:
                                // As with the class case, a result with a LocalTag keeps the
                                // default score. Otherwise locSense must be present when the sense
                                // is searched, because it is not null-checked here.
                                if (result.LocalTag != null)
                                {
                                    bestTag = null;
                                }
                                else
                                {
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym == null)
                                        bestTag = TagBoss.GetExactTagFromTag(locSense.Tags, sortRule.Tag);
                                    else
                                        bestTag = TagBoss.GetExactTagFromTag(locSym.Tags, sortRule.Tag);
                                }
                                break;
                            case SortTypeEnum.ExactTagCore:
                            case SortTypeEnum.ExactTagCorePlus:
                            case SortTypeEnum.AlphabeticValue:
                            case SortTypeEnum.NumericValue:
                            case SortTypeEnum.Membership:
                            case SortTypeEnum.Relation:
                                // For every value-bearing type in this group, the score holds only
                                // the tag's RawIndexScore. The value itself is compared again in
                                // CompareResults on a tie.
                                if (result.LocalTag != null)
                                {
                                    bestTag = null;
                                }
                                else
                                {
                                    TagTypeEnum tagType = sortRule.TagCore.TagClass.TagType;
                                    // The lookup uses the same choice of sense or symbol as the
                                    // comparison path, but locSense is not null-checked here.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense || locSym == null)
                                        bestTag = TagBoss.GetTagFromTagCore(locSense.Tags, sortRule.TagCore);
                                    else
                                        bestTag = TagBoss.GetTagFromTagCore(locSym.Tags, sortRule.TagCore);
                                }
                                break;
                            case SortTypeEnum.FamilyTagCore:
                            case SortTypeEnum.FamilyTagCorePlus:
                                if (result.LocalTag != null)
                                {
                                    bestTag = null;
                                }
                                else
                                {
                                    TagTypeEnum tagType = sortRule.TagCore.TagClass.TagType;
                                    // Unlike the other tag cases, this one has no fallback from a
                                    // missing symbol to the sense. Symbol focus therefore requires
                                    // a LocalSymbol, and only the Generic focus handles null on
                                    // both sides.
                                    if (sortRule.TagFocus == TagFocusEnum.Sense)
                                        bestTag = GetMatchingFamilyTag(locSense.Tags, sortRule.TagCore);
                                    else if (sortRule.TagFocus == TagFocusEnum.Symbol)
                                        bestTag = GetMatchingFamilyTag(locSym.Tags, sortRule.TagCore);
                                    else if (sortRule.TagFocus == TagFocusEnum.Generic)
                                    {
                                        if (locSense != null)
                                            bestTag = GetMatchingFamilyTag(locSense.Tags, sortRule.TagCore);
                                        else if (locSym != null)
                                            bestTag = GetMatchingFamilyTag(locSym.Tags, sortRule.TagCore);
                                        else
                                            bestTag = null;
                                    }
                                }
                                // If the focus is none of Sense, Symbol or Generic, bestTag stays
                                // null and the result keeps the default score.
                                break;
                            default:
                                break;
                        }
                        // Without a tag, num keeps the default or the ID chosen above. ID-based
                        // cases never set bestTag, so their ID stays as the score.
                        if (bestTag != null)
                        {
                            // The tag's own RawIndexScore replaces the default, so tags with a
                            // lower index rank earlier.
                            num = bestTag.RawIndexScore;
                        }
                        // For example, with slot 1, a result whose tag has RawIndexScore 12 gets
                        // Score1 12, and one without the tag gets 16777215. CompareResults then
                        // ranks the first ahead.
                        if (scoreIndex == 1)
                        {
                            result.Score1 = num;
                        }
                        else
                        {
                            result.Score2 = num;
                        }
                    }

                    // scoreIndex is set only after every result has been scored. A rule with a
                    // nonzero ScoreIndex but stale scores would give a wrong order.
                    sortRule.ScoreIndex = scoreIndex++;
                    // The "Plus" and value-based rules need a second pass when scores tie, because
                    // the score holds only the tag index. Membership, values and relations are
                    // compared again in CompareResults.
                    if (sortRule.SortType == SortTypeEnum.TagClassPlus || sortRule.SortType == SortTypeEnum.ExactTag || sortRule.SortType == SortTypeEnum.ExactTagCorePlus || sortRule.SortType == SortTypeEnum.FamilyTagCorePlus || sortRule.SortType == SortTypeEnum.Membership || sortRule.SortType == SortTypeEnum.AlphabeticValue || sortRule.SortType == SortTypeEnum.NumericValue || sortRule.SortType == SortTypeEnum.Relation)
                    {
                        // ExactTag is flagged here even though its direct comparison checks only
                        // presence. On a score tie it re-checks whether each result has the exact
                        // tag.
                        sortRule.CompareVigorouslyOnTie = true;
                    }
                    else
                    {
                        // Other scored rules, such as TagClass or ExactTagCore, trust the score
                        // completely and skip the switch on a tie.
                        sortRule.CompareVigorouslyOnTie = false;
                    }
                    // Once two scores are assigned, the remaining rules keep ScoreIndex 0 and are
                    // evaluated in full on every comparison.
                    if (scoreIndex == 3)
                        return;
                }
            }
        }

        /// <summary>
        /// An empty rule list reports SymbolID, which matches the symbol-ID fallback in
        /// CompareResults.
        /// </summary>
        public SortTypeEnum GetPrimarySortType()
        {
            // When there are no rules, SymbolID is reported, because that is the order the final
            // fallback in CompareResults produces.
            if (this.SortRuleList.Count == 0)
                return SortTypeEnum.SymbolID;
            else
                return this.SortRuleList[0].SortType;
        }

        /// <summary>
        /// Each rule's IsReversed is toggled independently. Calling this twice restores every rule,
        /// and a rule already reversed becomes unreversed.
        /// </summary>
        public void ReverseSort()
        {
            foreach (SortRule rule in this.SortRuleList)
            {
                // The Origin case in CompareResults returns raw -1 and 1, so toggling has no
                // effect on Origin rules.
                rule.IsReversed = !rule.IsReversed;
            }
        }

        /// <summary>
        /// Moves the first rule that matches both type and TagCore to the front and keeps the
        /// relative order of the rest. If nothing matches, the list is left unchanged.
        /// </summary>
        public void PrioritizeSortRule(SortTypeEnum primarySortType, TagCore primaryTagCore)
        {
            // Rules without a tag carry a null TagCore. To promote one of them, pass null as
            // primaryTagCore, because the match uses ==.
            SortRule primaryRule = null;

            // knock the rule to first place
            foreach (SortRule rule in this.SortRuleList)
            {
                // Only the first rule that matches both the type and the TagCore is taken, so a
                // later duplicate stays in its place.
                if (rule.SortType == primarySortType && rule.TagCore == primaryTagCore)
                {
                    primaryRule = rule;
                    break;
                }
            }

            // if it isn't already there ...
            if (primaryRule == null)
                return;

            // ... push it
            this.SortRuleList.Remove(primaryRule);
            // Remove drops the first occurrence, which is the rule found above, and Insert puts it
            // at index 0. A rule already first ends up where it was.
            this.SortRuleList.Insert(0, primaryRule);
        }
    }
}
