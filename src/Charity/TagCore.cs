using PelteMex.LWData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;


namespace Charity
{
	/// <summary>
	/// The core addressable tag object.  
	/// </summary>
	/// <overview>
	/// The TagCore object has an unified internal structure that is used in the session as a fast access, in-memory construct.  
	/// While loading, all parent and child relationship data is initially represented by shells, which are filled in once the 
	/// original declaration as loaded.  TagCore data may be saved and loaded from binary files, or from XML files.
	/// </overview> 
	public class TagCore : Tag, IComparable<TagCore>
	{
		/// <summary>
		/// Shared by MatchesTargetName, which has the predicate shape List.Find needs. Callers set
		/// it right before Find, so concurrent lookups on different threads would overwrite each
		/// other's target.
		/// </summary>
		public static string TargetName;
        
		/// <summary>
		/// The WordLibrary temporary GUID
		/// </summary>
		public Guid GUID { get; set; }

		/// <summary>
		/// The full name
		/// </summary>
		public string FullName { get; set; }

		public string ShortName { get; set; }
		public string BriefName { get; set; }

		/// <summary>
		/// The description
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// The tag class
		/// </summary>
		public TagClass TagClass { get; set; }

		/// <summary>
		/// The parent list
		/// </summary>
		public List<TagCore> ParentList { get; set; }

		/// <summary>
		/// The reference list
		/// </summary>
		public List<TagReference> ReferenceList { get; set; }

		/// <summary>
		/// The child list
		/// </summary>
		public List<TagCore> ChildList { get; set; }

		/// <summary>
		/// Indicates order of tagcore after sorting.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// The is marked
		/// </summary>
		public bool IsMarked { get; set; }

		/// <summary>
		/// Gets or sets whether the is undefined.
		/// </summary>
		public bool IsUndefined { get; set; }

		/// <summary>
		/// Gets or sets whether the is negated.
		/// </summary>
		public bool IsNegated { get; set; }

		/// <summary>
		/// Indicates if this branch should not be displayed in a tree view (may not be useful).
		/// </summary>
		public bool IsHidden { get; set; }

		public bool IsExclusive { get; set; }

		/// <summary>
		/// Indicates if create new tagged objects have this tagcore defaulted in.
		/// </summary>
		public bool IsFlagged { get; set; }

		public bool IsInteresting { get; set; }
		public bool IsEditable { get; set; }

		public int HitCount { get; set; }
        public int HelperCount { get; set; }
		public bool UseValueDictionary { get; set; }
		public Dictionary<string, int> ValueDictionary { get; set; }
		public string DefaultValue { get; set; }
		public TagRelationEnum DefaultRelation { get; set; }
		public List<TextInLanguage> FullNameList { get; set; }
        public string Style { get; set; }

		public static TagNameTypeEnum StaticNameType { get; set; }

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		public string Identifier
		{
			// A non-empty GUID wins; without one the identifier falls back to FullName, so two
			// unsaved tags with the same name share an identifier.
			get
			{
				if (GUID != Guid.Empty)
				{
					return GUID.ToString("D");
				}
				else
				{
					return FullName;
				}
			}
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get { return FullName; } set { FullName = value; } }

		/// <summary>
		/// Gets the name to display in the user interface.
		/// </summary>
		public string DisplayName { get { if (BriefName == null || BriefName.Length == 0) return FullName; return BriefName; } }
        
		/// <summary>
		/// Gets the default parent.
		/// </summary>
		public TagCore DefaultParent
		{
			get
			{
				// The first parent is the default parent. Composite names, hiding, interest and
				// hit counts all follow this one link, and the binary format stores only the other
				// parents by name.
				if (ParentList == null || ParentList.Count == 0)
					return null;
				return ParentList[0];
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has parent.
		/// </summary>
		/// <value><c>true</c> if this instance has parent; otherwise, <c>false</c>.</value>
		public bool HasParent { get { if (ParentList != null && ParentList.Count > 0) return true; return false; } }

		/// <summary>
		/// Gets a value indicating whether this instance has single parent.
		/// </summary>
		/// <value><c>true</c> if this instance has single parent; otherwise, <c>false</c>.</value>
		public bool HasSingleParent { get { if (ParentList == null || ParentList.Count != 1) return false; return true; } }

		/// <summary>
		/// Gets the parent count.
		/// </summary>
		/// <value>The parent count.</value>
		public int ParentCount { get { if (ParentList == null) return 0; return ParentList.Count; } }

		/// <summary>
		/// Gets a value indicating whether this instance has children.
		/// </summary>
		/// <value><c>true</c> if this instance has children; otherwise, <c>false</c>.</value>
		public bool HasChildren { get { if (ChildList != null && ChildList.Count > 0) return true; return false; } }

		/// <summary>
		/// Gets the child count.
		/// </summary>
		/// <value>The child count.</value>
		public int ChildCount { get { if (ChildList == null) return 0; return ChildList.Count; } }

		/// <summary>
		/// Gets the name of the class.
		/// </summary>
		/// <value>The name of the class.</value>
		public string ClassName { get { return TagClass.Name; } }

		/// <summary>
		/// Gets a value indicating whether this instance has references.
		/// </summary>
		/// <value><c>true</c> if this instance has references; otherwise, <c>false</c>.</value>
		public bool HasReferences { get { if (ReferenceList != null && ReferenceList.Count > 0) return true; return false; } }

		/// <summary>
		/// Gets the reference count.
		/// </summary>
		/// <value>The reference count.</value>
		public int ReferenceCount { get { if (ReferenceList == null) return 0; return ReferenceList.Count; } }

		/// <summary>
		/// Gets a value indicating whether this instance is leaf.
		/// </summary>
		/// <value><c>true</c> if this instance is leaf; otherwise, <c>false</c>.</value>
		public bool IsLeaf
		{
			get
			{
				// A tag is a leaf exactly when it is not a branch, so a lone undefined child
				// still leaves it a leaf.
				if (ChildList == null)
					return true;
				if (IsBranch)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is branch.
		/// </summary>
		/// <value><c>true</c> if this instance is branch; otherwise, <c>false</c>.</value>
		public bool IsBranch
		{
			get
			{
				if (ChildList == null || ChildList.Count == 0)
					return false;

				// A lone undefined child does not make a branch. A tag whose only child is
				// undefined stays assignable and is not walked into by the list builders.
				if (ChildList.Count == 1 && ChildList[0].IsUndefined)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is assignable.
		/// </summary>
		/// <value><c>true</c> if this instance is assignable; otherwise, <c>false</c>.</value>
		public bool IsAssignable
		{
			get
			{
				if (IsEffectivelyHidden)
					return false;

				if (IsUndefined)
					return false;

				// Branches are assignable only when their class allows it; a TagClass that is a
				// branch is never assignable, whatever that setting says.
				if (!TagClass.AreBranchesAssignable && IsBranch)
					return false;

				if (this is TagClass && IsBranch)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is hidden.
		/// </summary>
		/// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
		public bool IsEffectivelyHidden
		{
			get
			{
				// Hiding is inherited along the default parent only. A tag is hidden if it, its
				// class, or any default ancestor is hidden, even when other parents are visible.
				if (IsHidden || TagClass.IsHidden)
					return true;

				if (DefaultParent != null)
					return DefaultParent.IsEffectivelyHidden;

				return false;
			}
		}

        public bool IsEffectivelyInteresting
        {
            get
            {
                // Interest is inherited the same way as hiding: from the tag, its class, or any
                // default ancestor.
                if (IsInteresting || TagClass.IsInteresting)
                    return true;

                if (DefaultParent != null)
                    return DefaultParent.IsEffectivelyInteresting;

                return false;
            }
        }

		/// <summary>
		/// Gets a value indicating whether this instance is category.
		/// </summary>
		/// <value><c>true</c> if this instance is category; otherwise, <c>false</c>.</value>
		public bool IsCategory { get { if (TagClass != TagBoss.Instance.CategoryTagClass) return false; return true; } }

		/// <summary>
		/// Gets a value indicating whether this instance is legacy label.
		/// </summary>
		/// <value><c>true</c> if this instance is label; otherwise, <c>false</c>.</value>
		public bool IsLegacyLabel { get { if (GetCompositeName().StartsWith("Legacy:Label")) return true; return false; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="TagCore"/> class.
		/// </summary>
		public TagCore()
		{
			// The base Tag points at its own core. CreateReferenceCopy returns this link, and
			// Dispose clears it.
			TagCore = this;
		}

		/// <summary>
		/// Handles dereferencing of this tagcore.
		/// </summary>
		public void Dispose()
		{
			TagCore = null;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return GetCompositeName();
		}

		/// <summary>
		/// Sets the indices of all descendants.
		/// </summary>
		/// <param name="index">The index.</param>
		public int SetIndex(int index)
		{
			// Pre-order numbering. The tag takes the current index, and each child subtree
			// continues from where the last one ended. For example, a root at 0 with two leaf
			// children gives 0, 1, 2 and returns 3.
			Index = index++;
			if (HasChildren)
			{
				//Though arbitrary, we're going to order based on the defaults first, and then the non-defaults
				foreach (TagCore tagCore in ChildList)
				{
					// A multi-parented child is numbered only under its default parent, so each
					// tag gets exactly one index.
					if (tagCore.ParentCount > 1)
					{
						if (this == tagCore.DefaultParent)
							index = tagCore.SetIndex(index);
					}
					else
					{
						index = tagCore.SetIndex(index);
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Gets the full name.
		/// </summary>
		/// <returns></returns>
		public string GetFullName()
		{
			return GetFullName(CultureBoss.CurrentLanguage.ISOName, CultureBoss.DefaultLanguage.ISOName);
		}

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <returns></returns>
        public string GetFullName(string isoLanguageName)
        {
            return GetFullName(isoLanguageName, "");
        }

        /// <summary>
        /// Gets the full name given language.
        /// </summary>
        /// <param name="isoLanguageName">Name of the iso language.</param>
        /// <param name="fallbackIsoLanguageName">Name of the fallback iso language.</param>
        /// <returns></returns>
        public string GetFullName(string isoLanguageName, string fallbackIsoLanguageName)
		{
			// Without translations, only a request that names "en-US" as the current or fallback
			// language gets FullName. Any other request gets an empty string.
			if (FullNameList == null || FullNameList.Count == 0)
				return (isoLanguageName == "en-US" || fallbackIsoLanguageName == "en-US") ? FullName : "";

			// FullName is taken to be the en-US text, so the translation list is never searched
			// for that language.
			if (isoLanguageName == "en-US")
				return FullName;

			string languageLabel = TextInLanguage.GetLabel(FullNameList, isoLanguageName, fallbackIsoLanguageName);
			if (string.IsNullOrEmpty(languageLabel) && fallbackIsoLanguageName == "en-US")
				return FullName;

			return languageLabel;
		}

		/// <summary>
		/// Mathes the target name.
		/// </summary>
		/// <param name="tagCore">The tag core.</param>
		/// <returns></returns>
		public static bool MatchesTargetName(TagCore tagCore)
		{
			if (string.Compare(tagCore.Name, TargetName, true) == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Changes the hit count.
		/// </summary>
		/// <param name="delta">The delta.</param>
		public void ChangeHitCount(int delta)
		{
			TagCore tagCore = this;
			// The delta is applied to this tag and to every default ancestor. Each count is
			// clamped at zero, so removing more hits than were added cannot make a count negative.
			while (tagCore != null)
			{
				tagCore.HitCount += delta;
				if (tagCore.HitCount < 0)
					tagCore.HitCount = 0;
				tagCore = tagCore.DefaultParent;
			}
		}

		/// <summary>
		/// Adds the tag core.
		/// </summary>
		/// <param name="tagName">Name of the tag.</param>
		/// <returns></returns>
		public TagCore AddTagCore(string tagName)
		{
			TagCore tagCore = null;

			if (ChildList == null)
			{
				ChildList = new List<TagCore>(0);
			}
			else
			{
				// The match is case-insensitive, through MatchesTargetName, and assigning
				// TargetName is what feeds the predicate. A new list is empty, so the lookup is
				// skipped there.
				TargetName = tagName;
				tagCore = ChildList.Find(TagCore.MatchesTargetName);
			}

			if (tagCore == null)
			{
				tagCore = new TagCore();
				tagCore.Name = tagName;
				tagCore.TagClass = TagClass;

				if (tagCore.ParentList == null)
					tagCore.ParentList = new List<TagCore>();

				tagCore.ParentList.Add(this);
				ChildList.Add(tagCore);
				// Children are kept sorted by CompareTo after every insert. Name-based walks and
				// saved output rely on this order.
				ChildList.Sort();

				TagBoss.Instance.AddTagCore(tagCore);
			}

			// The hit count rises whether the child was just created or already existed, so
			// repeated adds keep counting uses.
			tagCore.HitCount++;

			return tagCore;
		}

		/// <summary>
		/// Adds the tag core.
		/// </summary>
		/// <param name="tagCore">The tag core.</param>
		/// <param name="compositeTagName">Name of the composite tag.</param>
		/// <returns></returns>
		public TagCore AddTagCore(TagCore tagCore, string compositeTagName)
		{
			if (ChildList == null)
			{
				ChildList = new List<TagCore>(0);
			}
			else
			{
				// A child already present is returned as is, without adding a parent link or
				// raising its hit count.
				if (ChildList.Contains(tagCore))
				{
					return tagCore;
				}
			}

			if (tagCore.ParentList == null)
				tagCore.ParentList = new List<TagCore>();

			// The new parent is appended after any existing ones, so an existing default parent
			// stays first. For a tag with no parents, this tag becomes the default.
			tagCore.ParentList.Add(this);
			ChildList.Add(tagCore);
			ChildList.Sort();

			if (string.IsNullOrEmpty(compositeTagName))
				compositeTagName = tagCore.GetCompositeName();
			// The tag is registered under the composite name given, which lets a multi-parented
			// tag be found by a path through a parent other than its default.
			TagBoss.Instance.AddTagCore(compositeTagName, tagCore);

			tagCore.HitCount++;

			return tagCore;
		}

		/// <summary>
		/// Removes the immediate child tag core.
		/// </summary>
		/// <param name="tagCore">The tag core.</param>
		/// <returns></returns>
		public bool RemoveTagCore(TagCore tagCore)
		{
			if (ChildCount == 0)
				return false;

			// Only this tag's child list changes; the child's ParentList still holds this tag.
			return ChildList.Remove(tagCore);
		}

		/// <summary>
		/// Gets the complete name from the top to the current core.
		/// </summary>
		/// <returns></returns>
		public string GetCompositeName()
		{
			return GetCompositeName(null, TagNameTypeEnum.Full);
		}

		/// <summary>
		/// Gets the complete name from the top to the current core with the given name type.
		/// </summary>
		/// <param name="nameType">Type of the name.</param>
		/// <returns></returns>
		public string GetCompositeName(TagNameTypeEnum nameType)
		{
			return GetCompositeName(null, nameType);
		}

		/// <summary>
		/// Gets the complete name from the top to the current core.
		/// </summary>
		/// <param name="limitTagCore">The limit tag core.</param>
		/// <returns></returns>
		public string GetCompositeName(TagCore limitTagCore)
		{
			return GetCompositeName(limitTagCore, TagNameTypeEnum.Full);
		}

		/// <summary>
		/// Gets the complete name from the top to the limit or current core with the given name type.
		/// <param name="limitTagCore">The limit tag core.</param>
		/// <param name="nameType">Type of the name.</param>
		/// </summary>
		/// <returns></returns>
		public string GetCompositeName(TagCore limitTagCore, TagNameTypeEnum nameType)
		{
			// The limit itself is excluded from the path. Asking a tag for its name relative to
			// itself gives an empty string.
			if (this == limitTagCore)
				return "";
			// A TagClass is a root, so its name is the whole path.
			if (this is TagClass)
				return GetNameByType(nameType);

			List<TagCore> path = new List<TagCore>(5);

			TagCore parentTagCore = DefaultParent;
			// With a limit and several parents, the first parent that lies under the limit is
			// used, so the path reaches the limit instead of climbing the default chain. Higher
			// up, only default parents are followed.
			if (limitTagCore != null && ParentCount > 1)
			{
				foreach (TagCore parent in ParentList)
				{
					if (parent.IsDescendantOf(limitTagCore))
					{
						parentTagCore = parent;
						break;
					}
				}
			}

			TagCore tagCore = this;
			while (tagCore != null && tagCore != limitTagCore)
			{
				path.Add(tagCore);
				tagCore = parentTagCore;
				if (tagCore != null)
					parentTagCore = tagCore.DefaultParent;
			}

			// An empty path cannot happen here; this check is only a guard.
			if (path.Count == 0)
				return "";
			if (path.Count == 1)
				return path[0].GetNameByType(nameType);

			path.Reverse();
			StringBuilder name = new StringBuilder(64);
			name.Append(path[0].GetNameByType(nameType));
			// A class root is joined by a colon and deeper levels by backslashes. For example, a
			// class "Word" with tags "Noun" and "Proper" gives "Word:Noun\Proper".
			if (path[0] is TagClass)
				name.Append(":");
			else
				name.Append('\\');
			name.Append(path[1].GetNameByType(nameType));

			for (int i = 2; i < path.Count; i++)
			{
				name.Append('\\');
				name.Append(path[i].GetNameByType(nameType));
			}

			return name.ToString();
		}

		public int CompareTo(TagCore tagCore)
		{
			// Sort rules: equal names compare as 0. The placeholder name "???" and undefined tags
			// sort after ordinary names, and an undefined "???" sorts last of all. Other names use
			// the culture-sensitive, case-sensitive string order.
			if (Name.Equals(tagCore.Name))
				return 0;
			if (Name.Equals("???"))
			{
				if (tagCore.IsUndefined)
					return -1;
				return 1;
			}
			if (tagCore.Name.Equals("???"))
			{
				if (IsUndefined)
					return 1;
				return -1;
			}
			if (IsUndefined)
				return 1;
			if (tagCore.IsUndefined)
				return -1;

			return string.Compare(Name, tagCore.Name);
		}

		/// <summary>
		/// Determines whether this instance is descendant of the specified tag core.
		/// </summary>
		/// <param name="filterTagCore">The filter tag core.</param>
		/// <returns>
		///   <c>true</c> if this instance is descendant of the specified tag core; otherwise, <c>false</c>.
		/// </returns>
		public bool IsDescendantOf(TagCore filterTagCore)
		{
			TagCore tagCore = this;
			while (tagCore != null)
			{
				if (tagCore == filterTagCore)
					return true;

				// A tag with at most one parent is followed upward in a loop. At a tag with
				// several parents, the search recurses into every parent, so any path upward
				// counts, not just the default one.
				if (tagCore.ParentCount < 2)
				{
					tagCore = tagCore.DefaultParent;
				}
				else
				{
					for (int i = 0; i < tagCore.ParentList.Count; i++)
					{
						if (tagCore.ParentList[i].IsDescendantOf(filterTagCore))
						{
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether this instance is ancestor of the specified tag core.
		/// </summary>
		/// <param name="filterTagCore">The filter tag core.</param>
		/// <returns>
		///   <c>true</c> if this instance is ancestor of the specified tag core; otherwise, <c>false</c>.
		/// </returns>
		public bool IsAncestorOf(TagCore filterTagCore)
		{
			return filterTagCore.IsDescendantOf(this);
		}

		/// <summary>
		/// Gets the list of assignable tag core descendants including itself.
		/// </summary>
		/// <returns></returns>
		public List<TagCore> GetAssignableTagCoreList()
		{
			List<TagCore> tagCoreList = new List<TagCore>();
			ConstructAssignableTagCoreList(tagCoreList);
			return tagCoreList;
		}

		/// <summary>
		/// Constructs the list of assignable tag core descendants including itself.
		/// </summary>
		/// <param name="tagCoreList">The tag core list.</param>
		public void ConstructAssignableTagCoreList(List<TagCore> tagCoreList)
		{
			if (IsAssignable)
				tagCoreList.Add(this);

			// Only branches are walked, so children under a lone undefined child are not reached.
			// The count in GetAssignableTagCoreCount walks every child instead, so the two can
			// differ.
			if (IsBranch)
			{
				foreach (TagCore tagCore in ChildList)
				{
					tagCore.ConstructAssignableTagCoreList(tagCoreList);
				}
			}
		}

		/// <summary>
		/// Gets the assignable tag core count.
		/// </summary>
		/// <returns></returns>
		public int GetAssignableTagCoreCount()
		{
			int count = IsAssignable ? 1 : 0;
			if (ChildList == null || ChildList.Count == 0)
				return count;

			// Multi-parented tags are reached once under each parent, so they are counted more
			// than once.
			foreach (TagCore tagCore in ChildList)
			{
				count += tagCore.GetAssignableTagCoreCount();
			}

			return count;
		}

		/// <summary>
		/// Gets the tag core list.
		/// </summary>
		/// <returns></returns>
		public List<TagCore> GetTagCoreList()
		{
			List<TagCore> tagCoreList = new List<TagCore>();
			ConstructTagCoreList(tagCoreList);
			return tagCoreList;
		}

		/// <summary>
		/// Constructs the list of tag core descendants including itself.
		/// </summary>
		/// <param name="tagCoreList">The tag core list.</param>
		public void ConstructTagCoreList(List<TagCore> tagCoreList)
		{
			tagCoreList.Add(this);

			if (IsBranch)
			{
				// Multi-parented descendants appear once per parent, and this list is not
				// deduplicated.
				foreach (TagCore tagCore in ChildList)
				{
					tagCore.ConstructTagCoreList(tagCoreList);
				}
			}
		}

		/// <summary>
		/// Gets the depth of the tag core tree or the maximum generation count of descendants.
		/// </summary>
		/// <returns></returns>
		public int GetDepth()
		{
			return GetDepth(0);
		}

		/// <summary>
		/// Gets the depth of the tag core tree or the maximum generation count of descendants.
		/// </summary>
		/// <param name="currentDepth">The current depth.</param>
		/// <returns></returns>
		public int GetDepth(int currentDepth)
		{
			int maxDepth = currentDepth;
			if (ChildList == null || ChildList.Count == 0)
				return maxDepth;

			foreach (TagCore tagCore in ChildList)
			{
				// The depth is measured in generations below this tag: a leaf gives 0, and a tag
				// with only leaf children gives 1.
				int depth = tagCore.GetDepth(currentDepth + 1);
				if (depth > maxDepth)
					maxDepth = depth;
			}

			return maxDepth;
		}

		/// <summary>
		/// Adds the value to dictionary.
		/// </summary>
		/// <param name="value">The value.</param>
		public void AddValueToDictionary(string value)
		{
			// Values are counted only when dictionary use is enabled; otherwise the call is
			// ignored.
			if (!UseValueDictionary)
				return;

			if (ValueDictionary == null)
				ValueDictionary = new Dictionary<string, int>();

			int count;
			if (ValueDictionary.TryGetValue(value, out count))
				ValueDictionary[value] = count + 1;
			else
				ValueDictionary[value] = 1;
		}

		/// <summary>
		/// Gets the name of the tag by type.
		/// </summary>
		/// <returns></returns>
		public string GetNameByType(TagNameTypeEnum nameType)
		{
			// Static stands for the name type chosen for the whole process through StaticNameType.
			if (nameType == TagNameTypeEnum.Static)
				nameType = StaticNameType;

			switch (nameType)
			{
				case TagNameTypeEnum.Full:
					return FullName;
				case TagNameTypeEnum.Short:
					return ShortName == null ? FullName : ShortName;
				case TagNameTypeEnum.Series5:
					// Series5 names put a fixed prefix before FullName with spaces removed. For
					// example, "Proper Noun" becomes "AtlasProperNoun".
					return "Atlas" + FullName.Replace(" ", "");
				case TagNameTypeEnum.Series8:
				default:
					// Series8 and any unknown type fall back from BriefName to ShortName to
					// FullName.
					return BriefName == null ? (ShortName == null ? FullName : ShortName) : BriefName;
			}
		}

		/// <summary>
		/// Sets the temporary unique identifier.
		/// </summary>
		public void SetGuid()
		{
			GUID = Guid.NewGuid();
		}

		#region AddFullName

		public void AddFullName(string compositeLabel, string isoLanguageName)
		{
			AddFullName(new TextInLanguage(isoLanguageName, compositeLabel));
		}

		public void AddFullName(TextInLanguage textInLanguage)
		{
			if (FullNameList == null)
				FullNameList = new List<TextInLanguage>();

			// Each language has at most one entry. A second name in the same language replaces the
			// label instead of being added.
			foreach (TextInLanguage compareText in FullNameList)
			{
				if (compareText.IsoLanguageName == textInLanguage.IsoLanguageName)
				{
					compareText.CompositeLabel = textInLanguage.CompositeLabel;
					return;
				}
			}

			FullNameList.Add(textInLanguage);
		}

		#endregion AddFullName

		public override Tag CreateReferenceCopy()
		{
			return TagCore;
		}

		#region Save and Load to Binary

		public void SaveGutsToBinary(BinaryWriter bw, int version)
		{
			// The field order and the version >= 2 flag must stay the same as in
			// LoadGutsFromBinary, which reads the fields back in exactly this order. Null strings
			// are written as empty and read back as null.
			bw.Write(GUID == Guid.Empty ? "" : GUID.ToString("D"));
			bw.Write(string.IsNullOrEmpty(ShortName) ? "" : ShortName);
			bw.Write(string.IsNullOrEmpty(BriefName) ? "" : BriefName);
			bw.Write(IsExclusive);
			bw.Write(IsHidden);
			if (version >= 2)
				bw.Write(IsEditable);
			bw.Write(string.IsNullOrEmpty(Description) ? "" : Description);
			bw.Write((int)DefaultRelation);
			bw.Write(UseValueDictionary);
			bw.Write(string.IsNullOrEmpty(DefaultValue) ? "" : DefaultValue);

			int fullNameCount = 0;
			if (FullNameList != null && FullNameList.Count > 0)
				fullNameCount = FullNameList.Count;
			bw.Write(fullNameCount);
			if (fullNameCount > 0)
			{
				foreach (TextInLanguage fullName in FullNameList)
				{
					fullName.SaveToBinary(bw, 1);
				}
			}

			int parentCount = 0;
			// Only the extra parents are saved, by composite name. The default parent is implied
			// by where the tag sits in the stream.
			if (ParentCount > 1)
				parentCount = ParentCount - 1;
			bw.Write(parentCount);
			for (int i = 0; i < parentCount; i++)
			{
				bw.Write(ParentList[i + 1].GetCompositeName());
			}

			int childCount = 0;
			if (ChildCount > 0)
			{
				foreach (TagCore tagCore in ChildList)
				{
					// The count leaves out undefined children. SaveToBinary writes nothing for
					// those, so the count matches the records that follow.
					if (tagCore.DefaultParent == this && !tagCore.IsUndefined)
						childCount++;
				}
			}
			bw.Write(childCount);
			if (ChildList != null)
			{
				foreach (TagCore tagCore in ChildList)
				{
					// A child is written only under its default parent. Under its other parents it
					// is rebuilt from the names saved above, which keeps shared subtrees from
					// being written twice.
					if (tagCore.DefaultParent == this)
						tagCore.SaveToBinary(bw, version);
				}
			}
		}

		public virtual void SaveToBinary(BinaryWriter bw, int version)
		{
			if (IsUndefined)
				return;

			bw.Write(FullName);

			SaveGutsToBinary(bw, version);
		}

		public void LoadGutsFromBinary(BinaryReader br, int version)
		{
			// The flag marks the tag as loaded but not yet linked. ExpandParentReferences clears
			// it and follows only flagged children.
			IsFlagged = true;
			string guidStr = br.ReadString();
			if (guidStr.Length > 0)
				GUID = new Guid(guidStr);

			ShortName = br.ReadString();
			if (ShortName.Length == 0)
				ShortName = null;
			BriefName = br.ReadString();
			if (BriefName.Length == 0)
				BriefName = null;
			IsExclusive = br.ReadBoolean();
			IsHidden = br.ReadBoolean();
			if (version >= 2)
				IsEditable = br.ReadBoolean();
			Description = br.ReadString();
			if (Description.Length == 0)
				Description = null;
			DefaultRelation = (TagRelationEnum)br.ReadInt32();
			UseValueDictionary = br.ReadBoolean();
			DefaultValue = br.ReadString();
			if (DefaultValue.Length == 0)
				DefaultValue = null;

			int fullNameCount = br.ReadInt32();
			if (fullNameCount > 0)
				FullNameList = new List<TextInLanguage>();
			for (int i = 0; i < fullNameCount; i++)
			{
				TextInLanguage fullName = new TextInLanguage("", "");
				fullName.LoadFromBinary(br, 1);
				FullNameList.Add(fullName);
			}

			int parentCount = br.ReadInt32();
			for (int i = 0; i < parentCount; i++)
			{
				// Extra parents are placeholder shells that hold just a name and are marked. They
				// are resolved only after the whole tree is loaded, since they may come later in
				// the stream. ParentList must already hold the default parent here.
				TagCore tagCore = new TagCore();
				tagCore.FullName = br.ReadString();
				tagCore.IsMarked = true;
				ParentList.Add(tagCore);
			}

			int childCount = br.ReadInt32();
			if (childCount > 0)
				ChildList = new List<TagCore>();
			for (int i = 0; i < childCount; i++)
			{
				TagCore tagCore = new TagCore();
				tagCore.TagClass = TagClass;
				// The default parent is set before the child loads, so its extra-parent shells are
				// appended after it and the child is registered under a path that goes through
				// this tag.
				tagCore.ParentList = new List<TagCore>();
				tagCore.ParentList.Add(this);
				tagCore.LoadFromBinary(br, version);
				ChildList.Add(tagCore);
				TagBoss.Instance.AddTagCore(tagCore);
			}
		}

		/// <summary>
		/// Expands the parent references after full load.
		/// </summary>
		public void ExpandParentReferences()
		{
			IsFlagged = false;

			if (ParentCount > 1)
			{
				// Index 0 is the default parent, which is real, so it is skipped. Marked entries
				// are shells that get swapped for the registered tag with that name, and this tag
				// is also linked into that parent's children.
				for (int i = 1; i < ParentList.Count; i++)
				{
					if (ParentList[i].IsMarked)
					{
						string parentName = ParentList[i].FullName;
						TagCore parent = TagBoss.Instance.GetTagCore(parentName);
						ParentList[i] = parent;
						if (parent != null)
						{
							string compositeName = string.Format("{0}\\{1}", parent.GetCompositeName(), FullName);
							TagBoss.Instance.AddTagCore(compositeName, this);
							if (parent.ChildCount == 0)
								parent.ChildList = new List<TagCore>();
							parent.ChildList.Add(this);
							parent.ChildList.Sort();
						}
						else
						{
							// A shell name that is not registered aborts the load. ParentList[i]
							// was already set to null before this point.
							throw new Exception("Missing parent reference");
						}
					}
				}
			}

			if (ChildCount > 0)
			{
				foreach (TagCore tagCore in ChildList)
				{
					if (tagCore.IsFlagged)
						tagCore.ExpandParentReferences();
				}
			}
		}

		/// <summary>
		/// Loads the tagcore from the binary file.
		/// </summary>
		/// <param name="br">The br.</param>
		public virtual void LoadFromBinary(BinaryReader br, int version)
		{
			FullName = br.ReadString();

			LoadGutsFromBinary(br, version);
		}

		#endregion Save and Load to Binary

		#region Save and Load to XML

		public virtual void SaveToXML(XmlWriter xw, TagCore parentTagCore, TagCore grandparentTagCore)
		{
			if (IsUndefined)
				return;

			xw.WriteStartElement("TagCore");

			// There are three cases. A child reached through a non-default parent is written as a
			// Ref to its real path plus this alias path. A child whose default grandparent differs
			// from the walk is also written as a Ref. Otherwise only its own composite name is
			// written.
			if (DefaultParent != parentTagCore)  //Reference to multi-parented tagcore
			{
				xw.WriteAttributeString("Ref", GetCompositeName());
				xw.WriteAttributeString("CompositeName", string.Format("{0}\\{1}", parentTagCore.GetCompositeName(), FullName));
			}
			else
			{
				if (DefaultParent.DefaultParent != grandparentTagCore)  //Reference to non-descendant tagcore
				{
					xw.WriteAttributeString("Ref", GetCompositeName());
					if (grandparentTagCore is TagClass)
						xw.WriteAttributeString("CompositeName", string.Format("{0}:{1}\\{2}", grandparentTagCore.FullName, parentTagCore.FullName, FullName));
					else
						xw.WriteAttributeString("CompositeName", string.Format("{0}\\{1}\\{2}", grandparentTagCore.GetCompositeName(), parentTagCore.FullName, FullName));
				}
				else
				{
					xw.WriteAttributeString("CompositeName", GetCompositeName());
				}
			}
			SaveGutsToXML(xw);


			if (FullNameList != null && FullNameList.Count > 0)
			{
				foreach (TextInLanguage label in FullNameList)
				{
					label.SaveToXML(xw);
				}
			}

			// The element is closed before the children are written. Children are saved as
			// siblings, not nested elements, and each carries its full path.
			xw.WriteEndElement();

			if (ChildList != null)
			{
				foreach (TagCore tagCore in ChildList)
				{
					// Every child is visited, including ones under a non-default parent. The check
					// at the top of the method turns those into Ref entries.
					tagCore.SaveToXML(xw, this, parentTagCore);
				}
			}
		}

		public void SaveGutsToXML(XmlWriter xw)
		{
			if (GUID != Guid.Empty)
			{
				xw.WriteAttributeString("GUID", GUID.ToString("D"));
			}

			if (ShortName != null && ShortName.Length > 0)
			{
				xw.WriteAttributeString("ShortName", ShortName);
			}

			if (BriefName != null && BriefName.Length > 0)
			{
				xw.WriteAttributeString("BriefName", BriefName);
			}

			if (IsExclusive)
			{
				xw.WriteAttributeString("IsExclusive", IsExclusive.ToString());
			}

			if (IsHidden)
			{
				xw.WriteAttributeString("IsHidden", IsHidden.ToString());
			}

			if (Description != null && Description.Length > 0)
			{
				xw.WriteAttributeString("Description", Description);
			}

			if (DefaultRelation != TagRelationEnum.None)
			{
				xw.WriteAttributeString("DefaultRelation", DefaultRelation.ToString());
			}

			if (UseValueDictionary)
			{
				xw.WriteAttributeString("UseValueDictionary", UseValueDictionary.ToString());
			}

			if (!string.IsNullOrEmpty(DefaultValue))
			{
				xw.WriteAttributeString("DefaultValue", DefaultValue);
			}
		}

		public static void LoadFromXML(XmlNode node)
		{
			string refAttributeValue = null;
			TagCore tagCore = null;

			// Order matters. Ref must appear before CompositeName, and CompositeName must come
			// before any other attribute, since those are applied to the tag it creates.
			foreach (XmlAttribute attribute in node.Attributes)
			{
				switch (attribute.Name)
				{
					case "Ref":
						refAttributeValue = attribute.Value;
						break;
					case "CompositeName":
						if (refAttributeValue != null)
						{
							// With a Ref, the tag is created or found at its real path and then
							// registered again under the CompositeName alias.
							tagCore = TagBoss.Instance.CreateTagCore(refAttributeValue, TagTypeEnum.Generic);
							TagBoss.Instance.CreateTagCore(attribute.Value, tagCore, TagTypeEnum.Generic);
						}
						else
						{
							tagCore = TagBoss.Instance.CreateTagCore(attribute.Value, TagTypeEnum.Generic);
						}
						break;
					default:
						tagCore.LoadGutsFromXML(attribute);
						break;
				}
			}

			foreach (XmlNode childNode in node.SelectNodes("Name"))
			{
				tagCore.AddFullName(TextInLanguage.LoadFromXML(childNode));
			}

			// This reads nested TagCore elements. SaveToXML writes children as siblings, so those
			// are read by whatever code walks the sibling nodes.
			foreach (XmlNode childNode in node.SelectNodes("TagCore"))
			{
				LoadFromXML(childNode);
			}
		}

		public void LoadGutsFromXML(XmlAttribute attribute)
		{
			switch (attribute.Name)
			{
				case "GUID":
					GUID = new Guid(attribute.Value);
					break;
				case "FullName":
					FullName = attribute.Value;
					break;
				case "ShortName":
					ShortName = attribute.Value;
					break;
				case "BriefName":
					BriefName = attribute.Value;
					break;
				case "IsHidden":
					IsHidden = Convert.ToBoolean(attribute.Value);
					break;
				case "IsExclusive":
					IsExclusive = Convert.ToBoolean(attribute.Value);
					break;
				case "Description":
					Description = attribute.Value;
					break;
				case "DefaultRelation":
					DefaultRelation = (TagRelationEnum)Enum.Parse(typeof(TagRelationEnum), attribute.Value);
					break;
				case "UseValueDictionary":
					UseValueDictionary = Convert.ToBoolean(attribute.Value);
					break;
				case "DefaultValue":
					DefaultValue = attribute.Value;
					break;
				default:
					// Unknown attributes fail the load instead of being ignored.
					throw new Exception(string.Format("Unknown tag core attribute: {0}=\"{1}\"", attribute.Name, attribute.Value));
			}
		}

		#endregion Save and Load to XML

		#region Reference Functions

		/// <summary>
		/// Determines whether [has tagged object of type] [the specified reference type].
		/// </summary>
		/// <param name="referenceType">Type of the reference.</param>
		/// <returns>
		///   <c>true</c> if [has tagged object of type] [the specified reference type]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasTaggedObjectOfType(TagReferenceType referenceType)
		{
			if (ReferenceCount == 0)
				return false;

			foreach (TagReference tagReference in ReferenceList)
			{
				if (tagReference.ReferenceType == referenceType)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether [has tagged object] [the specified reference type].
		/// </summary>
		/// <param name="referenceType">Type of the reference.</param>
		/// <param name="taggedObject">The tagged object.</param>
		/// <returns>
		///   <c>true</c> if [has tagged object] [the specified reference type]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasTaggedObject(TagReferenceType referenceType, object taggedObject)
		{
			if (ReferenceCount == 0)
				return false;

			foreach (TagReference tagReference in ReferenceList)
			{
				if (tagReference.ReferenceType == referenceType && tagReference.TaggedObject == taggedObject)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the tagged object list of all types.
		/// </summary>
		/// <returns></returns>
		public object[] GetTaggedObjects()
		{
			if (ReferenceCount == 0)
				return null;

			// This returns the TagReference entries themselves, not their tagged objects, while
			// GetTaggedObjectsOfType returns the objects.
			object[] taggedObjectArray = ReferenceList.ToArray();

			return taggedObjectArray;
		}

		/// <summary>
		/// Gets the tagged object list of given type.
		/// </summary>
		/// <param name="referenceType">Type of the reference.</param>
		/// <returns></returns>
		public object[] GetTaggedObjectsOfType(TagReferenceType referenceType)
		{
			if (ReferenceCount == 0)
				return null;

			int referenceCount = 0;
			foreach (TagReference tagReference in ReferenceList)
			{
				if (tagReference.ReferenceType == referenceType)
					referenceCount++;
			}

			// No match gives null rather than an empty array, the same as when there are no
			// references.
			if (referenceCount == 0)
				return null;

			object[] taggedObjectArray = new object[referenceCount];
			int referenceIndex = 0;
			foreach (TagReference tagReference in ReferenceList)
			{
				if (tagReference.ReferenceType == referenceType)
					taggedObjectArray[referenceIndex++] = tagReference.TaggedObject;
			}
			return taggedObjectArray;
		}

		/// <summary>
		/// Adds the reference.
		/// </summary>
		/// <param name="token">The tagged token.</param>
		/// <param name="actualTag">The actual tag.</param>
		/// <param name="checkForDuplicates">if set to <c>true</c> [check for duplicates].</param>
		public TagReference AddReference(Token token, Tag actualTag, bool checkForDuplicates = false)
		{
			// Parteme and Lexeme both map to Lemma. Anything not recognised is stored as Unknown.
			if (token is Sense)
				return AddReference(TagReferenceType.Sense, token, actualTag, checkForDuplicates);
			if (token is Symbol)
				return AddReference(TagReferenceType.Symbol, token, actualTag, checkForDuplicates);
			if (token is Parteme)
				return AddReference(TagReferenceType.Lemma, token, actualTag, checkForDuplicates);
			if (token is Lexeme)
				return AddReference(TagReferenceType.Lemma, token, actualTag, checkForDuplicates);
			return AddReference(TagReferenceType.Unknown, token, actualTag, checkForDuplicates);
		}

		/// <summary>
		/// Adds the reference.
		/// </summary>
		/// <param name="taggedObject">The tagged object.</param>
		/// <returns></returns>
		public TagReference AddReference(TagReferenceType referenceType, object taggedObject, Tag actualTag, bool checkForDuplicates = false)
		{
			return AddReference(new TagReference(taggedObject, referenceType, actualTag), checkForDuplicates);
		}

		/// <summary>
		/// Adds the reference.
		/// </summary>
		/// <param name="newTagReference">The new tag reference.</param>
		/// <param name="checkForDuplicates">if set to <c>true</c> [check for duplicates].</param>
		/// <returns></returns>
		public TagReference AddReference(TagReference newTagReference, bool checkForDuplicates)
		{
			// Classes that don't use references refuse all adds and return null.
			if (!TagClass.UsesReferences)
				return null;

			if (ReferenceList == null)
			{
				ReferenceList = new List<TagReference>();
				// A new list has nothing to duplicate, so the scan is skipped.
				checkForDuplicates = false;
			}
			if (checkForDuplicates)
			{
				foreach (TagReference tagReference in ReferenceList)
				{
					// Duplicates are found by object identity and reference type. When one exists,
					// that earlier entry is returned instead of the new one.
					if (tagReference.TaggedObject == newTagReference.TaggedObject && tagReference.ReferenceType == newTagReference.ReferenceType)
						return tagReference;
				}
			}
			ReferenceList.Add(newTagReference);
			return newTagReference;
		}

		/// <summary>
		/// Removes the reference.
		/// </summary>
		/// <param name="token"></param>
		/// <param name="actualTag"></param>
		/// <returns></returns>
		public bool RemoveReference(Token token, Tag actualTag)
		{
			if (token is Sense)
				return RemoveReference(TagReferenceType.Sense, token, actualTag);
			if (token is Symbol)
				return RemoveReference(TagReferenceType.Symbol, token, actualTag);
			if (token is Parteme)
				return RemoveReference(TagReferenceType.Lemma, token, actualTag);
			if (token is Lexeme)
				return RemoveReference(TagReferenceType.Lemma, token, actualTag);
			return RemoveReference(TagReferenceType.Unknown, token, actualTag);
		}

		/// <summary>
		/// Removes the reference.
		/// </summary>
		/// <param name="referenceType"></param>
		/// <param name="taggedObject"></param>
		/// <param name="actualTag"></param>
		/// <returns></returns>
		public bool RemoveReference(TagReferenceType referenceType, object taggedObject, Tag actualTag)
		{
			if (ReferenceCount == 0)
				return false;

			for (int referenceIndex = 0; referenceIndex < ReferenceList.Count; referenceIndex++)
			{
				// actualTag plays no part in matching. Only the first entry with the same object
				// and type is removed.
				if (ReferenceList[referenceIndex].TaggedObject == taggedObject && ReferenceList[referenceIndex].ReferenceType == referenceType)
				{
					ReferenceList.RemoveAt(referenceIndex);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes the reference.
		/// </summary>
		/// <param name="targetTagReference">The target tag reference.</param>
		/// <returns></returns>
		public bool RemoveReference(TagReference targetTagReference)
		{
			return RemoveReference(targetTagReference.ReferenceType, targetTagReference.TaggedObject, targetTagReference.ActualTag);
		}

		#endregion Reference Functions

		#region Descendant Tree Functions

		/// <summary>
		/// Gets the descendant.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public TagCore GetDescendant(string name)
		{
			if (ChildCount == 0)
				return null;

			foreach (TagCore tagCore in ChildList)
			{
				if (string.Compare(tagCore.Name, name, true) == 0)
					return tagCore;
			}

			foreach (TagCore tagCore in ChildList)
			{
				TagCore descendantTagCore = tagCore.GetDescendant(name);
				if (descendantTagCore != null)
					return descendantTagCore;
			}
			return null;
		}

		#endregion Descendant Tree Functions
	}
}
