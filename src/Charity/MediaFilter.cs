/*
 * Holds four independent groups of criteria, for senses, symbols, partemes and lexemes, and tests
 * a token of each kind against its own group. Each group has an optional ID range, an optional ID
 * list and a list of tag Filters. The Add methods route a new FilterRule to one group by token
 * type, and GetFilter decides from the grab mode whether the rule joins an existing Filter or
 * starts a new one. Each PassAll flag is a shortcut that stays true until its group gains a range,
 * list or filter, and ResetPassAllFlags recomputes all four from current state. MostRecentFilter
 * and MostRecentFilterRule record the last addition so wrappers can set extra rule fields.
 */
using System;
using System.Collections.Generic;

namespace Charity {
	public class MediaFilter {
		public List<Filter> SenseFilterList { get; set; }
		public List<Filter> SymbolFilterList { get; set; }
		public List<Filter> PartemeFilterList { get; set; }
		public List<Filter> LexemeFilterList { get; set; }

		public Filter MostRecentFilter { get; set; }
		public FilterRule MostRecentFilterRule { get; set; }

		public int LowSenseID { get; set; }
		public int HighSenseID { get; set; }
		public List<int> SenseIDList { get; set; }

		public int LowSymbolID { get; set; }
		public int HighSymbolID { get; set; }
		public List<int> SymbolIDList { get; set; }

		public int LowPartemeID { get; set; }
		public int HighPartemeID { get; set; }
		public List<int> PartemeIDList { get; set; }

		public int LowLexemeID { get; set; }
		public int HighLexemeID { get; set; }
		public List<int> LexemeIDList { get; set; }

		public bool PassAllSymbols { get; set; }
		public bool PassAllSenses { get; set; }
		public bool PassAllPartemes { get; set; }
		public bool PassAllLexemes { get; set; }

		// if true the ignore the parteme/lexeme list and just rely on the symbol filter
		public bool IsRudimentary {
			get {
				// Only SymbolFilterList is inspected; an empty list counts as rudimentary.
				if (SymbolFilterList.Count == 0)
					return true;

				foreach (Filter filter in SymbolFilterList) {
					if (!filter.IsRudimentary)
						return false;
				}

				return true;
			}
		}

		// ************************************** Construction ****************************************

		public MediaFilter() {
			SymbolFilterList = new List<Filter>();
			SenseFilterList = new List<Filter>();
			PartemeFilterList = new List<Filter>();
			LexemeFilterList = new List<Filter>();
		}

		// ************************************** Tags ****************************************

		public List<String> GetTagNameList() {
			// Names come in group order sense, symbol, parteme, lexeme, with no duplicates
			// removed.
			List<String> tagNameList = new List<String>();

			foreach (Filter filter in SenseFilterList) {
				tagNameList.AddRange(filter.GetTagNameList());
			}

			foreach (Filter filter in SymbolFilterList) {
				tagNameList.AddRange(filter.GetTagNameList());
			}

			foreach (Filter filter in PartemeFilterList) {
				tagNameList.AddRange(filter.GetTagNameList());
			}

			foreach (Filter filter in LexemeFilterList) {
				tagNameList.AddRange(filter.GetTagNameList());
			}

			return tagNameList;
		}

		// ************************************** Filter Management ****************************************

		public void ClearAll() {
			SenseFilterList.Clear();
			SymbolFilterList.Clear();
			PartemeFilterList.Clear();
			LexemeFilterList.Clear();

			LowSenseID = HighSenseID = 0;
			LowSymbolID = HighSymbolID = 0;
			LowPartemeID = HighPartemeID = 0;
			LowLexemeID = HighLexemeID = 0;
			SenseIDList = SymbolIDList = PartemeIDList = LexemeIDList = null;

			// Nothing is left to test, so every group passes all, matching what ResetPassAllFlags
			// would compute.
			PassAllSymbols = PassAllSenses = PassAllPartemes = PassAllLexemes = true;

			MostRecentFilter = null;
			MostRecentFilterRule = null;
		}

		/// <summary>
		/// A group stops passing all if either range bound is positive, it has any filter, or its
		/// ID list is non-null. Negative bounds do not count. A non-null but empty list counts too,
		/// and its Pass method then rejects every ID.
		/// </summary>
		public void ResetPassAllFlags() {
			PassAllSymbols = PassAllSenses = PassAllPartemes = PassAllLexemes = true;

			if ((LowSenseID > 0) || (HighSenseID > 0)) {
				PassAllSenses = false;
			} else if (SenseFilterList.Count > 0) {
				PassAllSenses = false;
			} else if (SenseIDList != null) {
				PassAllSenses = false;
			}

			if ((LowSymbolID > 0) || (HighSymbolID > 0)) {
				PassAllSymbols = false;
			} else if (SymbolFilterList.Count > 0) {
				PassAllSymbols = false;
			} else if (SymbolIDList != null) {
				PassAllSymbols = false;
			}

			if ((LowPartemeID > 0) || (HighPartemeID > 0)) {
				PassAllPartemes = false;
			} else if (PartemeFilterList.Count > 0) {
				PassAllPartemes = false;
			} else if (PartemeIDList != null) {
				PassAllPartemes = false;
			}

			if ((LowLexemeID > 0) || (HighLexemeID > 0)) {
				PassAllLexemes = false;
			} else if (LexemeFilterList.Count > 0) {
				PassAllLexemes = false;
			} else if (LexemeIDList != null) {
				PassAllLexemes = false;
			}
		}

		// because of the filterGrab setting, we may add it to a filter that already has another filter rule or we may add this as a
		// new filter
		public Filter AddFilterRule(FilterRule filterRule, FilterTypeEnum filterType, FilterGrabEnum filterGrab, TokenTypeEnum tokenType, bool isNegated, bool isInclusive) {
			List<Filter> targetFilterList = null;

			if (tokenType == TokenTypeEnum.Symbol)
				targetFilterList = SymbolFilterList;
			else if (tokenType == TokenTypeEnum.Sense)
				targetFilterList = SenseFilterList;
			else if (tokenType == TokenTypeEnum.Parteme)
				targetFilterList = PartemeFilterList;
			else if (tokenType == TokenTypeEnum.Lexeme)
				targetFilterList = LexemeFilterList;
			else if (tokenType == TokenTypeEnum.Unknown)
				targetFilterList = SenseFilterList;

			Filter filter = GetFilter(targetFilterList, filterRule, filterGrab);

			MostRecentFilterRule = filterRule;
			MostRecentFilter = filter;

			ResetPassAllFlags();

			return filter;
		}

		public Filter AddTag(TagCore tagCore, FilterTypeEnum filterType, FilterGrabEnum filterGrab, TokenTypeEnum tokenType, bool isNegated, bool isInclusive) {
			FilterRule filterRule = new FilterRule(tagCore, null);
			// The inclusive flag becomes PassMissingTags on the new rule.
			filterRule.PassMissingTags = isInclusive;
			filterRule.IsNegated = isNegated;
			filterRule.FilterType = filterType;

			List<Filter> targetFilterList;

			if (tokenType == TokenTypeEnum.Symbol)
				targetFilterList = SymbolFilterList;
			else if (tokenType == TokenTypeEnum.Sense)
				targetFilterList = SenseFilterList;
			else if (tokenType == TokenTypeEnum.Parteme)
				targetFilterList = PartemeFilterList;
			else if (tokenType == TokenTypeEnum.Lexeme)
				targetFilterList = LexemeFilterList;
			else if (tokenType == TokenTypeEnum.Unknown) {
				// With no explicit token type, sense-focused tag classes go to the sense list and
				// all others to the symbol list, so parteme and lexeme lists are reached only by
				// naming that type.
				if (tagCore.TagClass.HasFocus(TagFocusEnum.Sense))
					targetFilterList = SenseFilterList;
				else
					targetFilterList = SymbolFilterList;
			} else
				throw new NotImplementedException();

			Filter filter = GetFilter(targetFilterList, filterRule, filterGrab);
			// The owning filter is known only after GetFilter, which may return an existing filter
			// rather than a new one.
			filterRule.ParentFilter = filter;

			MostRecentFilterRule = filterRule;
			MostRecentFilter = filter;

			// Recomputed so the group that received the rule stops passing everything.
			ResetPassAllFlags();

			return filter;
		}

		public Filter AddTag(TagCore tagCore, FilterTypeEnum filterType, FilterGrabEnum filterGrab, TokenTypeEnum tokenType) {
			return AddTag(tagCore, filterType, filterGrab, tokenType, false, false);
		}


		public Filter AddTag(string compositeName, FilterTypeEnum filterType, FilterGrabEnum filterGrab, TokenTypeEnum tokenType, bool isNegated, bool isInclusive) {
			TagCore tagCore = TagBoss.Instance.GetTagCore(compositeName);
			// An unknown composite name adds nothing and returns null, and MostRecentFilterRule
			// still holds the previous rule.
			if (tagCore != null)
				return AddTag(tagCore, filterType, filterGrab, tokenType, isNegated, isInclusive);
			return null;
		}


		public Filter AddTag(string compositeName, FilterTypeEnum filterType, FilterGrabEnum filterGrab, TokenTypeEnum tokenType) {
			return AddTag(compositeName, filterType, filterGrab, tokenType, false, false);
		}

		public Filter AddFamilyTag(string compositeName) {
			// These helpers default to the RecentTagClass grab and the Unknown token type, so the
			// tag class focus picks the list.
			return AddTag(compositeName, FilterTypeEnum.FamilyTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
		}

		public Filter AddFamilyTag(string compositeName, TokenTypeEnum tokenType) {
			return AddTag(compositeName, FilterTypeEnum.FamilyTag, FilterGrabEnum.RecentTagClass, tokenType);
		}

		public Filter AddFamilyTag(string compositeName, FilterGrabEnum filterGrab, TokenTypeEnum tokenType) {
			return AddTag(compositeName, FilterTypeEnum.FamilyTag, filterGrab, tokenType);
		}

		public Filter AddExactTag(string compositeName) {
			return AddTag(compositeName, FilterTypeEnum.ExactTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
		}

		public Filter AddExactTag(string compositeName, TokenTypeEnum tokenType) {
			return AddTag(compositeName, FilterTypeEnum.ExactTag, FilterGrabEnum.RecentTagClass, tokenType);
		}

		public Filter AddMembershipTag(string compositeName, float membershipThreshold) {
			Filter filter = AddTag(compositeName, FilterTypeEnum.MembershipTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
			if (filter != null)
				MostRecentFilterRule.MembershipThreshold = membershipThreshold;
			return filter;
		}

		public Filter AddValueTag(string compositeName, string value) {
			Filter filter = AddTag(compositeName, FilterTypeEnum.ValueTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
			if (filter != null)
				MostRecentFilterRule.Value = value;
			return filter;
		}

		public Filter AddTag(TagCore tagCore) {
			return AddTag(tagCore, FilterTypeEnum.ExactTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
		}

		public Filter AddFamilyTag(TagCore tagCore) {
			return AddTag(tagCore, FilterTypeEnum.FamilyTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
		}

		public Filter AddExactTag(TagCore tagCore) {
			return AddTag(tagCore, FilterTypeEnum.ExactTag, FilterGrabEnum.RecentTagClass, TokenTypeEnum.Unknown);
		}

		/// <summary>
		/// An empty list or the New grab always makes a new filter. Recent appends to the last
		/// filter. RecentTagType joins the first filter whose TagType matches the rule's tag class
		/// type. Any other grab joins the first filter with the same TagClass. For example, with F1
		/// (type A, class X) and F2 (type A, class Y), a class Y rule joins F2 under RecentTagClass
		/// but F1 under RecentTagType. A rule without a TagCore, or with no match, gets a new
		/// filter.
		/// </summary>
		public Filter GetFilter(List<Filter> filterList, FilterRule filterRule, FilterGrabEnum filterGrab) {
			Filter filter = null;

			if ((filterList.Count == 0) || (filterGrab == FilterGrabEnum.New)) {
				filter = new Filter(filterRule);
				filterList.Add(filter);
				return filter;
			}

			if (filterGrab == FilterGrabEnum.Recent) {
				filter = filterList[filterList.Count - 1];
				filter.AddFilterRule(filterRule);
				return filter;
			}

			if (filterRule.TagCore != null) {
				TagCore newTagCore = filterRule.TagCore;

				foreach (Filter thisFilter in filterList) {
					if (newTagCore.TagClass.TagType == thisFilter.TagType) {
						if ((filterGrab == FilterGrabEnum.RecentTagType) || (newTagCore.TagClass == thisFilter.TagClass)) {
							thisFilter.AddFilterRule(filterRule);
							return thisFilter;
						}
					}
				}
			}

			filter = new Filter(filterRule);
			filterList.Add(filter);
			return filter;
		}

		// ************************************** Id Filters ****************************************

		public void SetSenseIDRange(int lowSenseID, int highSenseID) {
			// Range setters only ever clear the pass-all flag; a (0,0) call leaves it as it was.
			LowSenseID = lowSenseID;
			HighSenseID = highSenseID;
			if ((LowSenseID > 0) || (HighSenseID > 0))
				PassAllSenses = false;
		}

		public void SetSymbolIDRange(int lowSymbolID, int highSymbolID) {
			LowSymbolID = lowSymbolID;
			HighSymbolID = highSymbolID;
			if ((LowSymbolID > 0) || (HighSymbolID > 0))
				PassAllSymbols = false;
		}

		public void SetPartemeIDRange(int lowPartemeID, int highPartemeID) {
			LowPartemeID = lowPartemeID;
			HighPartemeID = highPartemeID;
			if ((LowPartemeID > 0) || (HighPartemeID > 0))
				PassAllPartemes = false;
		}

		public void SetLexemeIDRange(int lowLexemeID, int highLexemeID) {
			LowLexemeID = lowLexemeID;
			HighLexemeID = highLexemeID;
			if ((LowLexemeID > 0) || (HighLexemeID > 0))
				PassAllLexemes = false;
		}

		public void SetSenseIDList(List<int> senseIDList) {
			// The list is stored by reference, so later changes to it affect filtering; null means
			// no list.
			SenseIDList = senseIDList;
			if (senseIDList != null)
				PassAllSenses = false;
		}

		public void SetSymbolIDList(List<int> symbolIDList) {
			SymbolIDList = symbolIDList;
			if (symbolIDList != null)
				PassAllSymbols = false;
		}

		public void SetPartemeIDList(List<int> partemeIDList) {
			PartemeIDList = partemeIDList;
			if (partemeIDList != null)
				PassAllPartemes = false;
		}

		public void SetLexemeIDList(List<int> lexemeIDList) {
			LexemeIDList = lexemeIDList;
			if (lexemeIDList != null)
				PassAllLexemes = false;
		}

		/// <summary>
		/// Tag filters are kept. The final recompute restores pass-all for groups left with no
		/// filters, which the range setters alone cannot do.
		/// </summary>
		public void ResetIDFilters() {
			SetSenseIDRange(0, 0);
			SenseIDList = null;
			SetSymbolIDRange(0, 0);
			SymbolIDList = null;
			SetPartemeIDRange(0, 0);
			PartemeIDList = null;
			SetLexemeIDRange(0, 0);
			LexemeIDList = null;

			ResetPassAllFlags();
		}

		// ************************************** Token and Tag Filters ****************************************

		public bool PassesSenseFilter(Sense sense) {
			// Checks run in order: shortcut, range, ID list, then tag filters, and every stage
			// must pass. The range applies only when LowSenseID is nonzero, with both bounds
			// inclusive: with 10 to 20, ID 20 passes and 21 fails.
			if (PassAllSenses)
				return true;

			if (LowSenseID != 0) {
				if ((sense.ID < LowSenseID) || (sense.ID > HighSenseID))
					return false;
			}

			if (SenseIDList != null) {
				if (!SenseIDList.Contains(sense.ID))
					return false;
			}

			if (SenseFilterList.Count == 0)
				return true;

			// All filters must pass, so one failing filter rejects the sense.
			foreach (Filter filter in SenseFilterList) {
				if (!filter.PassesFilter(sense)) {
					return false;
				}
			}

			return true;
		}

		public bool PassesSymbolFilter(Symbol symbol) {
			// Same order of checks as the sense version, applied to the symbol criteria.
			if (PassAllSymbols)
				return true;

			if (LowSymbolID != 0) {
				if ((symbol.ID < LowSymbolID) || (symbol.ID > HighSymbolID))
					return false;
			}

			if (SymbolIDList != null) {
				if (!SymbolIDList.Contains(symbol.ID))
					return false;
			}

			if (SymbolFilterList.Count == 0)
				return true;

			foreach (Filter filter in SymbolFilterList) {
				if (!filter.PassesFilter(symbol)) {
					return false;
				}
			}

			return true;
		}

		public bool PassesPartemeFilter(Parteme parteme) {
			// Same order of checks as the sense version, applied to the parteme criteria.
			if (PassAllPartemes)
				return true;

			if (LowPartemeID != 0) {
				if ((parteme.ID < LowPartemeID) || (parteme.ID > HighPartemeID))
					return false;
			}
			if (PartemeIDList != null) {
				if (!PartemeIDList.Contains(parteme.ID))
					return false;
			}

			if (PartemeFilterList.Count == 0)
				return true;

			foreach (Filter filter in PartemeFilterList) {
				if (!filter.PassesFilter(parteme)) {
					return false;
				}
			}

			return true;
		}

		public bool PassesLexemeFilter(Lexeme lexeme) {
			// Same order of checks as the sense version, applied to the lexeme criteria.
			if (PassAllLexemes)
				return true;

			if (LowLexemeID != 0) {
				if ((lexeme.ID < LowLexemeID) || (lexeme.ID > HighLexemeID))
					return false;
			}
			if (LexemeIDList != null) {
				if (!LexemeIDList.Contains(lexeme.ID))
					return false;
			}

			if (LexemeFilterList.Count == 0)
				return true;

			foreach (Filter filter in LexemeFilterList) {
				if (!filter.PassesFilter(lexeme)) {
					return false;
				}
			}

			return true;
		}

		public void AddSimpleFilterList(List<string> simplePassList) {
			// Each name is added as a family tag with the default grab and token type. Names
			// TagBoss cannot resolve are skipped, since AddTag returns null for them.
			if ((simplePassList == null) || (simplePassList.Count == 0))
				return;

			foreach (string simpleTag in simplePassList) {
				AddFamilyTag(simpleTag);
			}
		}
	}
}
