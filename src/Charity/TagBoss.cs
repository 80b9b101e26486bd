using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;

using PelteMex.LWData;

namespace Charity
{
	/// <summary>
	/// The <c>TagBoss</c> class provides a container for all tags and tag classes.
	/// </summary>
	/// <remarks>
	/// <para>
	/// By using the TagBoss class you are able to load and save a tag library 
	/// in either XML or binary format. It provides many functions for manipulating
	/// tags, tag classes, and lists of either. You can use the TagBoss class to
	/// create tags and tag classes as well.
	/// </para>
	/// </remarks>
	public class TagBoss
	{
		/// <summary>
		/// Use keys for XML? (faster, smaller, but not editable)
		/// </summary>
		public static bool UseKeysForXML = false;

		/// <summary>
		/// Use keys for binary? (faster, smaller, but not editable)
		/// </summary>
		public static bool UseKeysForBinary = true;

		/// <summary>
		/// Should we enforce Tag rules such as ensuring the Tag parents/classes match?
		/// </summary>
		public static bool UseRigorousTagChecks = true;

		/// <summary>
		/// The current file version
		/// </summary>
		public const int CurrentFileVersion = 2;
		
		/// <summary>
		/// The string to indicate an unknown tag
		/// </summary>
		public const string UnknownTagIndicator = "???";

		/// <summary>
		/// Separator character between tag classes and tags.
		/// </summary>
		public const char Separator = '\\';

		/// <summary>
		/// The dictionary of all composite names to all tag cores (contained and not).
		/// </summary>
		public Dictionary<string, TagCore> TagDictionary { get; set; } = null;

		/// <summary>
		/// Our TagCore lookup dictionary; used for quick lookups 
		/// Separate from the TagDictionary because we need to lookup
		/// foreign tags with English names.
		/// </summary>
		public Dictionary<int, TagCore> KeyDictionary { get; set; } = null;

		/// <summary>
		/// The list of all contained tag classes.
		/// </summary>
		public List<TagClass> TagClassList { get; set; } = null;

		/// <summary>
		/// Pointer to our Category tag class (for files)
		/// </summary>
		public TagClass CategoryTagClass { get; set; } = null;
		
		/// <summary>
		/// Pointer to our generic tag class (for uncategorized tags)
		/// </summary>
		public TagClass GenericTagClass { get; set; } = null;

		/// <summary>
        /// The link tag core
        /// </summary>
        public TagCore LinkTagCore { get; set; } = null;

		/// <summary>
		/// Force a constructor.
		/// </summary>
		private TagBoss()
		{
			TagDictionary = new Dictionary<string, TagCore>(151);
			KeyDictionary = new Dictionary<int, TagCore>(151);
			TagClassList = new List<TagClass>();
			// Setting this here overrides the static default of false, but only once the singleton
			// is built, which happens on first access to any static member of the class.
			UseReferences = true;
		}

		public static bool UseReferences { get; set; } = false;

		private static readonly TagBoss _instance = new TagBoss();
		/// <summary>
        /// Get our static instance.
        /// </summary>
        public static TagBoss Instance
        {
            get { return _instance; }
        }

		#region Access Dictionaries 

		/// <summary>
		/// Add a tag to the dictionary.
		/// </summary>
		/// <param name="tagCore">The <c>TagCore</c> to add</param>
		public void AddTagCore(TagCore tagCore)
		{
			string compositeName = tagCore.GetCompositeName();
			// Duplicate names keep the first registered core, and the later one is silently
			// ignored.
			if (!this.TagDictionary.ContainsKey(compositeName))
				this.TagDictionary.Add(compositeName, tagCore);
		}

		/// <summary>
		/// Add a tag to the dictionary.
		/// </summary>
		/// <param name="compositeName">The full composite name to add</param>
		/// <param name="tagCore">The <c>TagCore</c> to add</param>
		public void AddTagCore(string compositeName, TagCore tagCore)
		{
			if (!this.TagDictionary.ContainsKey(compositeName))
				this.TagDictionary.Add(compositeName, tagCore);
		}

		/// <summary>
		/// Returns true if the dictionary contains the composite tag name.
		/// </summary>
		/// <param name="compositeName">The full composite tag name</param>
		/// <returns>True if contains, false otherwise</returns>
		public bool HasTagCore(string compositeName)
		{
			return this.TagDictionary.ContainsKey(compositeName);
		}

		public TagClass GetTagClass(string compositeName)
		{
			TagCore tagCore = null;
			if (this.TagDictionary.TryGetValue(compositeName, out tagCore))
				return tagCore.TagClass;
			
			return null;
		}

		/// <summary>
		/// Retrieve the tag core that belongs to the composite name
		/// </summary>
		/// <param name="compositeName">The full composite tag name</param>
		/// <returns>The matching <c>TagCore</c> if any exists, null otherwise</returns>
		public TagCore GetTagCore(string compositeName)
		{
			TagCore tagCore = null;
			if (this.TagDictionary.TryGetValue(compositeName, out tagCore))
				return tagCore;
			
			return null;
		}

		/// <summary>
		/// Retrieve a list of all unique tag cores in the dictionary
		/// </summary>
		public List<TagCore> GetTagCoreList()
		{
			List<TagCore> tagCoreList = new List<TagCore>(TagDictionary.Count);
			foreach (KeyValuePair<string, TagCore> kvp in TagDictionary)
				if (kvp.Key == kvp.Value.GetCompositeName())
					tagCoreList.Add(kvp.Value);
			return tagCoreList;
		}

		/// <summary>
		/// Delete a tagCore from the dictionary.
		/// </summary>
		/// <param name="tagCore"></param>
		public void DeleteTagCore(TagCore tagCore)
		{
			// A tag still referenced by tagged objects cannot be removed. Because children are
			// deleted first, a referenced descendant also aborts the delete, leaving any earlier
			// siblings already removed.
			if (tagCore.ReferenceCount > 0)
				throw new Exception("Deleting tag with existing references...");

			if (tagCore.HasChildren)
			{
				//Note we copy this, because we're modifying it as we go
				foreach (TagCore child in new List<TagCore>(tagCore.ChildList))
					DeleteTagCore(child);
			}

			if (tagCore.HasParent)
			{
				foreach (TagCore parent in tagCore.ParentList)
					if (parent.ChildCount > 0)
						parent.ChildList.Remove(tagCore);
			}

			//Find and remove all composite names
			List<string> compositeNameList = new List<string>();
			// One core may be registered under several composite names, so every key pointing to
			// it is collected before any removal, since the dictionary cannot change during
			// enumeration.
			foreach (KeyValuePair<string, TagCore> kvp in TagDictionary)
				if (kvp.Value == tagCore)
					compositeNameList.Add(kvp.Key);

			foreach (string name in compositeNameList)
				TagDictionary.Remove(name);
		}

		#endregion

		#region Create TagClasses/TagCores

		/// <summary>
		/// Creates and adds a TagCore consisting of a TagClass and a leaf tag
		/// if necessary. Also does the same for any parents, iteratively.
		/// </summary>
		/// <param name="compositeTagName">The tag class and leaf tag i.e. Semantics:Nouns</param>
		/// <returns>The tagCore corresponding to the last item description</returns>
		public TagCore CreateTagCore(string compositeTagName)
		{
			return this.CreateTagCore(compositeTagName, TagTypeEnum.Generic);
		}

		/// <summary>
		/// Creates and adds a TagCore consisting of a TagClass and a leaf tag
		/// if necessary. Also does the same for any parents, iteratively.
		/// </summary>
		/// <param name="compositeTagName">The tag class and leaf tag i.e. Semantics:Nouns</param>
		/// <param name="tagType">Default type of the tag</param>
		/// <returns>The tagCore corresponding to the last item description</returns>
		public TagCore CreateTagCore(string compositeTagName, TagTypeEnum tagType)
		{
			return CreateTagCore(this.TagClassList, compositeTagName, tagType);
		}

		/// <summary>
		/// Creates and adds a TagCore consisting of a TagClass and a leaf tag
		/// if necessary. Also does the same for any parents, iteratively.
		/// </summary>
		/// <param name="compositeTagName">The tag class and leaf tag i.e. Semantics:Nouns</param>
		/// <param name="tagCore">The parent TagCore to add it to</param>
		/// <returns>The tagCore corresponding to the last item description</returns>
		public TagCore CreateTagCore(string compositeTagName, TagCore tagCore)
		{
			return CreateTagCore(compositeTagName, tagCore, TagTypeEnum.Generic);
		}

		/// <summary>
		/// Creates and adds a TagCore consisting of a TagClass and a leaf tag
		/// if necessary. Also does the same for any parents, iteratively.
		/// </summary>
		/// <param name="compositeTagName">The tag class and leaf tag i.e. Semantics:Nouns</param>
		/// <param name="tagCore">The parent TagCore to add it to</param>
		/// <param name="tagType">Default type of the tag</param>
		/// <returns>The tagCore corresponding to the last item description</returns>
		public TagCore CreateTagCore(string compositeTagName, TagCore tagCore, TagTypeEnum tagType)
		{
			return CreateTagCore(this.TagClassList, compositeTagName, tagCore, tagType);
		}

		/// <summary>
		/// Creates and adds a TagCore consisting of a TagClass and a leaf tag
		/// if necessary. Also does the same for any parents, iteratively.
		/// </summary>
		/// <param name="tagClassList">A list of tag classes</param>
		/// <param name="compositeTagName">The tag class and leaf tag i.e. Semantics:Nouns</param>
		/// <returns>The tagCore corresponding to the last item description</returns>
		public TagCore CreateTagCore(List<TagClass> tagClassList, string compositeTagName, TagTypeEnum defaultTagType)
		{
			return CreateTagCore(tagClassList, compositeTagName, null, defaultTagType);
		}

		/// <summary>
		/// Creates and adds a TagCore consisting of a TagClass and a leaf tag
		/// if necessary. Also does the same for any parents, iteratively.
		/// </summary>
		/// <param name="tagClassList">A list of tag classes</param>
		/// <param name="compositeTagName">The tag class and leaf tag i.e. Semantics:Nouns</param>
		/// <param name="tagCore">The parent core to add it to</param>
		/// <returns>The tagCore corresponding to the last item description</returns>
		public TagCore CreateTagCore(List<TagClass> tagClassList, string compositeTagName, TagCore tagCore, TagTypeEnum defaultTagType)
		{
			// Existing names return early, so repeated creation is idempotent and never duplicates
			// a class.
			if (HasTagCore(compositeTagName))
				return GetTagCore(compositeTagName);

			//Get our next class name, which is either just the compositeName or up until the next separator character
			int sepIndex = compositeTagName.IndexOf(':');
			// An index of 0, as in a leading ':', fails this test, so the whole string is used as
			// the class name.
			if (sepIndex > 0) 
				TagCore.TargetName = compositeTagName.Substring(0, sepIndex);
			else 
				TagCore.TargetName = compositeTagName;

			TagClass tagClass = tagClassList.Find(TagCore.MatchesTargetName);

			// A new class is always seeded with an undefined "Not Defined" child, so every class
			// has at least one child tag.
			if (tagClass == null)
			{
				tagClass = new TagClass();
				tagClass.Name = TagCore.TargetName;
				tagClass.TagType = defaultTagType;
				tagClass.TagFocus = TagFocusEnum.Symbol;  //Default focus
				tagClassList.Add(tagClass);
				this.AddTagCore(tagClass);
				
				//Always add a base tag with the same name as the tag class
				TagCore newTagCore = tagClass.AddTagCore("Not Defined");
				newTagCore.IsUndefined = true;
			}

			//Last tag
			if (sepIndex < 0)
				return tagClass;

			//Return the created composite child
			return tagClass.AddCompositeTag(compositeTagName.Substring(sepIndex + 1), tagCore);
		}

		/// <summary>
		/// Renumber the indices of all tag classes and their tags, in order.
		/// </summary>
		public void ResetTagIndices()
		{
			int index = 0;
			foreach (TagClass tagClass in TagClassList)
				index = tagClass.SetIndex(index);
		}

		#endregion

		#region Array Manipulation

		/// <summary>
		/// This replaces an existing tag with an exact new tag. 
		/// </summary>
		/// <param name="tags">Existing tag array to work with</param>
		/// <param name="existingTag">The tag to replace</param>
		/// <param name="newTag">The new tag to add</param>
		/// <returns>True if the replace was successful</returns>
		public static bool ReplaceLiteralTag(Tag[] tags, Tag existingTag, Tag newTag)
		{
			if (tags == null || existingTag == null || newTag == null)
				return false;

			int index = Array.IndexOf(tags, existingTag);
			if (index < 0)
				return false;

			tags[index] = newTag;
			return true;
		}

		/// <summary>
		/// This replaces an existing tag core with a new tag core, while preserving
		/// any subclass data (such as link ID or membership value)
		/// </summary>
		/// <param name="tags">Existing tag array to work with</param>
		/// <param name="existingTag">The tag to replace</param>
		/// <param name="newTag">The new tag to add</param>
		/// <returns>True if the replace was successful</returns>
		public static bool UpdateExactTag(Tag[] tags, Tag existingTag, Tag newTag)
		{
			if (tags == null || existingTag == null || newTag == null)
				return false;

			Tag matchingTag = TagBoss.GetExactTagFromTag(tags, existingTag);

			if (matchingTag == null)
				return false;

			matchingTag.TagCore = newTag.TagCore;

			// The branch depends on the existing tag's subclass, so only the fields that subclass
			// carries are copied from newTag.
			if (matchingTag is RelationTag)
				matchingTag.TagRelation = newTag.TagRelation;
			else if (matchingTag is LinkTag)
			{
				matchingTag.TagRelation = newTag.TagRelation;
				matchingTag.LinkID = newTag.LinkID;
			}
			else if (matchingTag is ValueTag)
				matchingTag.Value = newTag.Value;
			else if (matchingTag is MembershipTag)
				matchingTag.Membership = newTag.Membership;
			
			return true;
		}

		/// <summary>
		/// Removes all the tags with unmarked TagCores. This happens as a matter of
		/// course during our recursive querying process.
		/// </summary>
		/// <param name="tags">The combined token tags</param>
		/// <returns>A new array with all unmarked tags removed, or null if none are left</returns>
		public static Tag[] RemoveUnmarkedTags(Tag[] tags)
		{
			if (tags == null)
				return null;

			List<Tag> tagList = new List<Tag>();
			foreach (Tag t in tags)
				if (t.TagCore.IsMarked)
					tagList.Add(t);

			if (tagList.Count == 0)
				return null;

			return tagList.ToArray();
		}

		/// <summary>
		/// Add the Tag into the array
		/// </summary>
		/// <param name="tags">Array to add tag to</param>
		/// <param name="tag">Tag to be added</param>
		/// <returns>An array of Tags</returns>
		public static Tag[] AddTag(Tag[] tags, Tag tag)
		{
			//Force an array
			if (tags == null)
			{
				tags = new Tag[1];
				tags[0] = tag;
				return tags;
			}

			//Skip over already existing tags
			for (int i = 0; i < tags.Length; i++)
				if (tags[i] == tag)
					return tags;

			//Append new tag
			Array.Resize(ref tags, tags.Length + 1);
			tags[tags.Length - 1] = tag;

			return tags;
		}

		/// <summary>
		/// Add the Tag into the array, which handles exclusivity among tag classes.
		/// </summary>
		/// <param name="tags">Array to add tag to</param>
		/// <param name="tag">Tag to be added</param>
		/// <returns>An array of Tags</returns>
		public static Tag[] AddClassExclusiveTag(Tag[] tags, Tag tag)
		{
			//Force an array
			if (tags == null)
			{
				tags = new Tag[1];
				tags[0] = tag;
				return tags;
			}

			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i] == tag)
					return tags;   //Look for exact dup

				// Only one tag per class is kept. The first same-class tag is replaced in place,
				// leaving the array length unchanged.
				if (tags[i].TagCore.TagClass == tag.TagCore.TagClass)
				{
					tags[i] = tag;  //We found one in the same class, so replace it
					return tags;
				}
			}

			//Append new tag
			Array.Resize(ref tags, tags.Length + 1);
			tags[tags.Length - 1] = tag;

			return tags;
		}

		/// <summary>
		/// Add the Tag into the array, which handles exclusivity among parents
		/// </summary>
		/// <param name="tags">Array to add tag to</param>
		/// <param name="tag">Tag to be added</param>
		/// <returns>An array of Tags</returns>
		public static Tag[] AddParentExclusiveTag(Tag[] tags, Tag tag)
		{
			//Force an array
			if (tags == null)
			{
				tags = new Tag[1];
				tags[0] = tag;
				return tags;
			}

			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i] == tag)
					return tags;   //Look for exact dup

				// Tags sharing a DefaultParent are mutually exclusive, so the first one found is
				// replaced.
				if (tags[i].TagCore.DefaultParent == tag.TagCore.DefaultParent)
				{
					tags[i] = tag;  //We found one with the same parent, so replace it
					return tags;
				}
			}

			//Append new tag
			Array.Resize(ref tags, tags.Length + 1);
			tags[tags.Length - 1] = tag;

			return tags;
		}

		/// <summary>
		/// Add the Tag into the array, which handles exclusivity among identical TagCores
		/// </summary>
		/// <param name="tags">Array to add tag to</param>
		/// <param name="tag">Tag to be added</param>
		/// <returns>An array of Tags</returns>
		public static Tag[] AddSelfExclusiveTag(Tag[] tags, Tag tag)
		{
			//Force an array
			if (tags == null)
			{
				tags = new Tag[1];
				tags[0] = tag;
				return tags;
			}

			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i] == tag)
					return tags;   //Look for exact dup

				if (tags[i].TagCore == tag.TagCore)
				{
					tags[i] = tag;  //We found one with the same tag core, so replace it
					return tags;
				}
			}

			//Append new tag
			Array.Resize(ref tags, tags.Length + 1);
			tags[tags.Length - 1] = tag;

			return tags;
		}

		/// <summary>
		/// Locate the tag that uses the specified tag core, and remove it from the list.
		/// </summary>
		/// <param name="tags">The list of tags to search</param>
		/// <param name="tagCore">The tag core to find and remove</param>
		/// <returns>The new set of tags</returns>
		public static Tag[] RemoveTagCore(Tag[] tags, TagCore tagCore)
		{
			if (tags == null || tags.Length == 0)
				return tags;

			List<Tag> tagList = new List<Tag>(tags.Length);

			for (int i = 0; i < tags.Length; i++)
				if (tags[i].TagCore != tagCore)
					tagList.Add(tags[i]);

			// When nothing matched, the original array instance is returned, so callers can test
			// for a change by reference.
			if (tagList.Count == tags.Length)
				return tags;

			if (tagList.Count == 0)
				return null;

			return tagList.ToArray();
		}

		/// <summary>
		/// Remove the core as well as any of its descendents
		/// </summary>
		/// <param name="tags">The list of tags to search</param>
		/// <param name="tagCore">The tag core to find the family of, and remove</param>
		/// <returns>The new set of tags</returns>
		public static Tag[] RemoveTagCoreFamily(Tag[] tags, TagCore tagCore)
		{
			if (tags == null || tags.Length == 0)
				return tags;

			List<Tag> tagList = new List<Tag>(tags.Length);

			for (int i = 0; i < tags.Length; i++)
				if (!tags[i].TagCore.IsDescendantOf(tagCore))
					tagList.Add(tags[i]);

			if (tagList.Count == tags.Length)
				return tags;

			if (tagList.Count == 0)
				return null;

			return tagList.ToArray();
		}

		/// <summary>
		/// Locate and remove the tag that matches, from the list.
		/// </summary>
		/// <param name="tags">The list of tags to search</param>
		/// <param name="tag">The tag to find and remove</param>
		/// <returns>The new set of tags</returns>
		public static Tag[] RemoveExactTag(Tag[] tags, Tag tag)
		{
			if (tags == null || tags.Length == 0)
				return tags;

			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i].IsExactMatch(tag))
				{
					// Removing the last tag yields null, matching the other removal helpers' empty
					// result.
					if (tags.Length == 1)
						return null;

					List<Tag> tagList = new List<Tag>(tags);
					tagList.RemoveAt(i);

					return tagList.ToArray();
				}
			}

			return tags;
		}

		/// <summary>
		/// Locate and remove the tag that matches, from the list.
		/// </summary>
		/// <param name="tags">The list of tags to search</param>
		/// <param name="tag">The tag to find and remove</param>
		/// <returns>The new set of tags</returns>
		public static Tag[] RemoveLiteralTag(Tag[] tags, Tag tag)
		{
			if (tags == null || tags.Length == 0)
				return tags;

			// Only the first reference-equal occurrence is removed, and an emptied array is
			// returned as empty, not null.
			int index = Array.IndexOf(tags, tag);
			if (index < 0)
				return tags;

			List<Tag> tagList = new List<Tag>(tags);
			tagList.RemoveAt(index);

			return tagList.ToArray();
		}

		/// <summary>
		/// Remove all tags of type tagClass
		/// </summary>
		/// <param name="tags">The list of tags to search</param>
		/// <param name="tagClass">The tag class to remove</param>
		/// <returns>The new set of tags</returns>
		public static Tag[] RemoveTagClass(Tag[] tags, TagClass tagClass)
		{
			if (tags == null || tags.Length == 0)
				return tags;

			List<Tag> tagList = new List<Tag>(tags.Length);

			for (int i = 0; i < tags.Length; i++)
				if (tags[i].TagCore.TagClass != tagClass)
					tagList.Add(tags[i]);

			if (tagList.Count == tags.Length)
				return tags;

			if (tagList.Count == 0)
				return null;

			return tagList.ToArray();
		}

		/// <summary>
		/// Get an array of Tags belonging to the tag type
		/// </summary>
		/// <param name="tags">Array to search</param>
		/// <param name="tagType">Tag type to search for</param>
		/// <returns>All tags matching the type</returns>
		public static List<Tag> GetTagListFromTagType(Tag[] tags, TagTypeEnum tagType)
		{
			List<Tag> tagList = new List<Tag>();

			if (tags == null)
				return tagList;

			//Accumulate all tags that are of the same type
			foreach (Tag t in tags)
				if (tagType == TagTypeEnum.Any || t.TagCore.TagClass.TagType == tagType)
					tagList.Add(t);

			return tagList;
		}

		/// <summary>
		/// Get an array of all TagClasses matching the specific tag type
		/// </summary>
		/// <param name="tagType">The tag type to test against</param>
		/// <returns>An array of tagClasses</returns>
		public List<TagClass> GetTagClassListFromTagType(TagTypeEnum tagType)
		{
			List<TagClass> resultList = new List<TagClass>();

			foreach (TagClass tagClass in TagClassList)
				if (tagClass.TagType == tagType || tagType == TagTypeEnum.Any)
					resultList.Add(tagClass);

			return resultList;
		}

		/// <summary>
		/// Get a list of tags that are descended from the specified ancestor.
		/// </summary>
		/// <param name="tags">The list of tags to evaluate</param>
		/// <param name="tagCoreAncestor">The potentially common ancestor of the tags</param>
		/// <returns>A list of descendent tags, or an empty list if none were persent</returns>
		public static List<Tag> GetTagListFromTagCoreAncestor(Tag[] tags, TagCore tagCoreAncestor)
		{
			List<Tag> resultList = new List<Tag>();

			if (tags == null)
				return resultList;

			foreach (Tag tag in tags)
				if (tag.TagCore.IsDescendantOf(tagCoreAncestor))
					resultList.Add(tag);

			return resultList;
		}

		/// <summary>
		/// Retrieve the tag with the matching tag class
		/// </summary>
		/// <param name="tags">The array of tags to search</param>
		/// <param name="targetTagClass">The tag class to search for</param>
		/// <returns>The tag with the matching tag class, or null</returns>
		public static Tag GetTagFromTagClass(Tag[] tags, TagClass targetTagClass)
		{
			if (tags == null || tags.Length == 0)
				return null;

			foreach (Tag tag in tags)
				if (tag.TagCore.TagClass == targetTagClass)
					return tag;

			return null;
		}

		/// <summary>
		/// Retrieve all tags matching the tag class
		/// </summary>
		/// <param name="tags">The array of tags to search</param>
		/// <param name="targetTagClass">The tag class to search for</param>
		/// <returns>A list of tags matching the tag class, or an empty list</returns>
		public static List<Tag> GetTagListFromTagClass(Tag[] tags, TagClass targetTagClass)
		{
			List<Tag> resultingList = new List<Tag>();

			if (tags == null || tags.Length == 0)
				return resultingList;

			foreach (Tag tag in tags)
				if (tag.TagCore.TagClass == targetTagClass)
					resultingList.Add(tag);

			return resultingList; 
		}

		/// <summary>
		/// Retrieve the tag with the matching tag core
		/// </summary>
		/// <param name="tags">The array of tags to search</param>
		/// <param name="targetTagCore">The tag core to search for</param>
		/// <returns>The tag with the matching tag core, or null</returns>
		public static Tag GetTagFromTagCore(Tag[] tags, TagCore targetTagCore)
		{
			if (tags == null || tags.Length == 0)
				return null;

			if (tags.Length == 1)
			{
				if (tags[0].TagCore == targetTagCore)
					return tags[0];

				return null; 
			}

			foreach (Tag tag in tags)
				if (tag.TagCore == targetTagCore)
					return tag;

			return null;
		}

		/// <summary>
		/// Retrieve a list of matching tags from a specific tag core
		/// </summary>
		/// <param name="tags">The array of tags to search</param>
		/// <param name="tagCore">The tag core to search for</param>
		/// <returns>A possibly empty list of tags</returns>
		public static List<Tag> GetTagListFromTagCore(Tag[] tags, TagCore tagCore)
		{
			List<Tag> tagList = new List<Tag>();

			if (tags == null)
				return tagList;

			foreach (Tag t in tags)
				if (t.TagCore == tagCore)
					tagList.Add(t);

			return tagList;
		}

		/// <summary>
		/// Determine whether the specific tag core, or any of its descendents
		/// occurs in the tag array.
		/// </summary>
		/// <param name="tags">Array of Tags to search</param>
		/// <param name="targetTagCore">Tag core to search for</param>
		/// <returns>The first matching tag, or null if none.</returns>
		public static Tag GetTagFromTagCoreFamily(Tag[] tags, TagCore targetTagCore)
		{
			if (tags == null || tags.Length == 0)
				return null;

			if (tags.Length == 1)
			{
				if (tags[0].TagCore.IsDescendantOf(targetTagCore))
					return tags[0];

				return null;
			}

			foreach (Tag tag in tags)
				if (tag.TagCore.IsDescendantOf(targetTagCore))
					return tag;

			return null;
		}

		/// <summary>
		/// Retrieve a list of tags that are descendants of the target tag core
		/// </summary>
		/// <param name="tags">A list of tags</param>
		/// <param name="tagCore">The potential ancestor</param>
		/// <returns>A list of true descendants, which may be empty.</returns>
		public static List<Tag> GetTagListFromTagCoreFamily(Tag[] tags, TagCore tagCore)
		{
			List<Tag> tagList = new List<Tag>();

			if (tags == null)
				return tagList;

			foreach (Tag t in tags)
				if (t.TagCore.IsDescendantOf(tagCore))
					tagList.Add(t);

			return tagList;
		}

		/// <summary>
		/// This searches the tag list, seeking a tag that exactly matches the 
		/// target tag parameters (including derived class information)
		/// </summary>
		/// <param name="tags">A list of tags to search through</param>
		/// <param name="targetTag">A tag with the matching parameters</param>
		/// <returns>The first tag with matching tag core, relation / membership, conditions, etc.</returns>
		public static Tag GetExactTagFromTag(Tag[] tags, Tag targetTag)
		{
			if (tags == null)
				return null;

			foreach (Tag tag in tags)
				if (tag.IsExactMatch(targetTag))
					return tag;

			return null;
		}

		/// <summary>
		/// Retrieves a list of tags that match the parameters of the target.
		/// </summary>
		/// <param name="tags">A list of tags to search through</param>
		/// <param name="targetTag">A tag with the matching parameters</param>
		/// <returns>A possibly empty list of matching tags</returns>
		public static List<Tag> GetExactTagListFromTag(Tag[] tags, Tag targetTag)
		{
			List<Tag> tagList = new List<Tag>();

			if (tags == null)
				return tagList;

			foreach (Tag t in tags)
				if (t.IsExactMatch(targetTag))
					tagList.Add(t);

			return tagList;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Save tag definitions to external xml file
		/// </summary>
		/// <param name="tagPath">The xml file path to save</param>
		public void SaveTagDefinitionsToXML(string tagPath)
		{
			// Create xml file, if it exists then it will be overwritten.
			XmlWriterSettings xws = new XmlWriterSettings();
			xws.Indent = true;
			xws.Encoding = Encoding.Unicode;
			XmlWriter xw = XmlWriter.Create(tagPath, xws);

			xw.WriteStartElement("Tags");

			//Category tag class
			List<TagClass> tempList = new List<TagClass>(TagClassList);
			// The classes are sorted by FullName on a copy, so the file order is stable while
			// TagClassList keeps its order.
			tempList.Sort(delegate(TagClass tagClass1, TagClass tagClass2) { return string.Compare(tagClass1.FullName, tagClass2.FullName); });

			foreach (TagClass tagClass in tempList)
				tagClass.SaveToXML(xw);

			xw.WriteEndElement();
			xw.Close();
		}

		/// <summary>
		/// Saves all tag classes and tag defintions to our binary file format.
		/// </summary>
		/// <param name="tagPath">Path to save to</param>
		/// <param name="version">Internal representation version number</param>
		public void SaveTagDefinitionsToBinary(string tagPath, int version)
		{
			FileStream fs = File.Create(tagPath);
			BinaryWriter bw = new BinaryWriter(fs);

			//Version
			if (version == 0)
				version = CurrentFileVersion;

			bw.Write(version);

			//Category tag class
			List<TagClass> tempList = new List<TagClass>(TagClassList);
			tempList.Sort(delegate(TagClass tagClass1, TagClass tagClass2) { return string.Compare(tagClass1.FullName, tagClass2.FullName); });

			//Note this includes the number of Tag Classes.
			bw.Write(tempList.Count);

			foreach (TagClass tagClass in tempList)
				tagClass.SaveToBinary(bw, version);

			bw.Close();
			fs.Close();
		}

		/// <summary>
		/// Load tag classes and tags from internal representation file
		/// </summary>
		/// <param name="tagPath">Path of file to load</param>
		public void LoadTagDefinitionsFromBinary(string tagPath)
		{
			FileStream fs = File.OpenRead(tagPath);
			BinaryReader br = new BinaryReader(fs);

			//Get file version
			int fileVersion = br.ReadInt32();
			int classCount = br.ReadInt32();

			//The tag class should have been built in when the dictionary is cleared
			if (classCount > 0)
				TagClassList = new List<TagClass>();

			for (int i = 0; i < classCount; i++)
			{
				TagClass tagClass = new TagClass();
				tagClass.LoadFromBinary(br, fileVersion);
				this.TagClassList.Add(tagClass);
			}

			br.Close();
			fs.Close();

			//Connect all of our parent references
			foreach (TagClass tagClass in TagClassList)
				tagClass.ExpandParentReferences();

			// Assign any special tag classes & core and force creation if necessary. 
			//This could be moved to a virtual TagBoss method.
			this.CategoryTagClass = GetTagClass("Cat");
			this.GenericTagClass = GetTagClass("Generic");
			LinkTagCore = GetTagCore("Link");
		}

		/// <summary>
		/// Load tag classes and tags from an XML file
		/// </summary>
		/// <param name="tagPath">Path of file to load</param>
		public void LoadTagDefinitionsFromXML(string tagPath)
		{
			if (!File.Exists(tagPath))
				return;

			XmlDocument xd = new XmlDocument();
			// With no resolver, external DTDs and entities in the file are not fetched.
			xd.XmlResolver = null;
			xd.Load(tagPath);

			foreach (XmlNode xn in xd.SelectNodes("Tags//TagClass"))
            {
				TagClass.LoadFromXML(xn);
            }

			// Assign any special tag classes & core and force creation if necessary. 
			//This could be moved to a virtual TagBoss method.
			this.CategoryTagClass = GetTagClass("Cat");
			this.GenericTagClass = GetTagClass("Generic");
			LinkTagCore = GetTagCore("Link");
		}

		/// <summary>
		/// Saves a list of tags to an XML container
		/// </summary>
		/// <param name="xw">XmlWriter</param>
		/// <param name="tags">List of tags to save</param>
		public static void SaveTagsToXML(XmlWriter xw, Tag[] tags)
		{
			foreach (Tag tag in tags)
				SaveTagToXML(xw, tag);
		}

		/// <summary>
		/// Saves a tag
		/// </summary>
		/// <param name="xw">XmlWriter</param>
		/// <param name="tag">Tag to save</param>
		public static void SaveTagToXML(XmlWriter xw, Tag tag)
		{
			xw.WriteStartElement("Tag");

			//Should we use keys?
			if (UseKeysForXML)
				xw.WriteAttributeString("Key", tag.TagCore.Index.ToString());
			else
				xw.WriteAttributeString("Name", tag.TagCore.GetCompositeName());
			
			if (tag is ValueTag)
			{
				if (!String.IsNullOrEmpty(tag.Value))
					xw.WriteAttributeString("Value", tag.Value.ToString());
			}
			else if (tag is RelationTag )
			{
				if (tag.TagRelation != TagRelationEnum.None)
					xw.WriteAttributeString("Relation", tag.TagRelation.ToString());
			}
			else if (tag is LinkTag)
			{
				xw.WriteAttributeString("Relation", tag.TagRelation.ToString());
				xw.WriteAttributeString("ID", tag.LinkID.ToString());
			}
			else if (tag is MembershipTag)
				xw.WriteAttributeString("Member", tag.Membership.ToString());

			xw.WriteEndElement();
		}

		/// <summary>
		/// Load a list of tags from an XML container
		/// </summary>
		/// <param name="xr">The XmlTextReader</param>
		/// <param name="tagType">The tag type for the tags loaded, if not specified in the list</param>
		/// <returns>A list of tags</returns>
		public Tag[] LoadTagsFromXML(XmlTextReader xr, TagTypeEnum tagType)
		{
			string tagValue = "";
			TagRelationEnum tagRelation = TagRelationEnum.None;
			float tagMembership = 0;
			int tagLinkID = 0;
		    
		    int defaultTagCapacity = 5;
		    List<TagClass> tagClassList = this.TagClassList;
		    List<Tag> resultList = new List<Tag>(defaultTagCapacity);

			// Get our attributes first
			while (xr.MoveToNextAttribute())
			{
				switch (xr.Name)
				{
					case "Count":
						// The count is parsed but discarded. Only the number of Tag elements
						// actually read decides the result size, and a non-numeric Count still
						// throws.
						Convert.ToInt32(xr.Value);
						break;
				}
			}

			while (xr.Read())
			{
				XmlNodeType nType = xr.NodeType;
				
				switch (nType)
				{
					case XmlNodeType.Element: // Tag Elements
					{
						string nodeName = xr.Name;
						switch (nodeName)
						{
							case "Tag":
							{
								Tag tag = null;
								TagCore tagCore = null;

								//Reset variables
								tagValue = "";
								tagRelation = TagRelationEnum.None;
								tagMembership = 0f;
								tagLinkID = 0;

								// Get our attributes first
								while (xr.MoveToNextAttribute())
								{
									switch (xr.Name)
									{
										case "Key":
										{
											tagCore = GetTagCoreByKey(Convert.ToInt32(xr.Value));
											if (tagCore == null)
												throw new Exception("Unknown Tag Key: " + xr.Value);

											// A plain TagCore is stored as the tag itself. It is
											// replaced below only when its class supports a
											// compound flavor.
											tag = tagCore;
											break;
										}
										case "Name":
										{
											// Loading by name creates any missing class or tag on
											// the fly, so an XML list can add tags to the library
											// as it is read.
											tagCore = CreateTagCore(tagClassList, xr.Value, tagType);
											tag = tagCore;
											break;
										}
										case "Value":
											tagValue = xr.Value;
											break;
										case "Relation":
											tagRelation = (TagRelationEnum)Enum.Parse(typeof(TagRelationEnum), xr.Value);
											break;
										case "ID":
											tagLinkID = Convert.ToInt32(xr.Value);
											break;
										case "Member":
											tagMembership = Convert.ToSingle(xr.Value);
											break;
									}
								}

								// The attribute order within a Tag element is not fixed, so the
								// compound tag is built only after every attribute is read. A Tag
								// element with neither a Key nor a Name attribute leaves tagCore
								// null and throws here.
								if (tagCore.TagClass.SupportsCompound)
								{
									if (tagCore.TagClass.SupportsValue)
										tag = new ValueTag(tagCore, tagValue);
									else if (tagCore.TagClass.SupportsRelation)
										tag = new RelationTag(tagCore, tagRelation);
									else if (tagCore.TagClass.SupportsLink)
										tag = new LinkTag(tagCore, tagLinkID, tagRelation);
									else if (tagCore.TagClass.SupportsMembership)
										tag = new MembershipTag(tagCore, tagMembership);
								}

								resultList.Add(tag);
								break;
							}
						}
						break;
					}

					// The first end element ends the list. This includes the container's own
					// closing tag, so the reader must be positioned on the container's start
					// element when this is called.
					case XmlNodeType.EndElement: // Tag Elements
						return resultList.ToArray();
					default:
						break;
				}
			}
			
			return resultList.ToArray();
		}

		/// <summary>
		/// Saves a list of tags to the Energy data format.
		/// </summary>
		/// <param name="bw">The BinaryWriter</param>
		/// <param name="version">The internal representation version</param>
		/// <param name="tags">The tags</param>
		public static void SaveTagsToBinary(System.IO.BinaryWriter bw, int version, Tag[] tags)
		{
			if (tags == null || tags.Length == 0)
			{
				bw.Write((Int16)0);
				return;
			}

			// The count and keys are written as Int16. A list with more than 32767 tags, or a tag
			// index above that, wraps and cannot be read back.
			bw.Write((Int16)tags.Length);

			foreach (Tag tag in tags)
			{
				if (TagBoss.UseKeysForBinary)
					bw.Write((Int16)tag.TagCore.Index);
				else
					bw.Write(tag.TagCore.GetCompositeName());

				// Write the tag value or relationship
				if (version >= 7)
				{
					if (tag is ValueTag)
					{
						bw.Write((byte)TagFlavorEnum.Value);
						bw.Write(tag.Value);
					}
					else if (tag is RelationTag )
					{
						bw.Write((byte)TagFlavorEnum.Relation);
						bw.Write((byte)tag.TagRelation);
					}
					else if (tag is LinkTag)
					{
						bw.Write((byte)TagFlavorEnum.Link);
						bw.Write((byte)tag.TagRelation);
						bw.Write(tag.LinkID);
					}
					else if (tag is MembershipTag)
					{
						bw.Write((byte)TagFlavorEnum.Membership);
						bw.Write(tag.Membership);
					}
					else
						bw.Write((byte)TagFlavorEnum.Normal);
				}
				else
				{
					if (tag is ValueTag)
						bw.Write(tag.Value);
					else if (tag is RelationTag )
						bw.Write(tag.TagRelation.ToString());
					else if (tag is LinkTag)
					{
						bw.Write(tag.TagRelation.ToString());
						bw.Write(tag.LinkID);
					}
					else if (tag is MembershipTag)
						bw.Write(tag.Membership);
				}
			}
		}

		/// <summary>
		/// Loads a list of tags from a BinaryReader
		/// </summary>
		/// <param name="br">The BinaryReader</param>
		/// <param name="version">The internal representation version</param>
		/// <returns>The list of tags</returns>
		public Tag[] LoadTagsFromBinary(BinaryReader br, int version)
		{
			Int16 tagCount = br.ReadInt16();
			if (tagCount == 0)
				return null;

			Tag[] tagList = new Tag[tagCount];

			for (int i = 0; i < tagCount; i++)
			{
				TagCore tagCore;
				if (TagBoss.UseKeysForBinary)
				{
					// Keys come from the key dictionary, not the tag dictionary. LoadKeys must
					// have run first, or unknown keys yield a null tagCore.
					int key = br.ReadInt16();
					tagCore = TagBoss.Instance.GetTagCoreByKey(key);
				}
				else
				{
					string compositeName = br.ReadString();
					tagCore = TagBoss.Instance.GetTagCore(compositeName);
					if (tagCore == null)
					{
						// An unknown name creates the tag and marks it editable, so binary lists
						// can introduce tags missing from the library.
						tagCore = TagBoss.Instance.CreateTagCore(compositeName);
						tagCore.IsEditable = true;
					}
				}

				if (version >= 7)
				{
					TagFlavorEnum flavor = (TagFlavorEnum)br.ReadByte();
					// An unrecognised flavor byte leaves this slot null, and the following payload
					// bytes, if any, are not consumed.
					if (flavor == TagFlavorEnum.Normal)
						tagList[i] = tagCore;
					else if (flavor == TagFlavorEnum.Value)
					{
						string tagValue = br.ReadString();
						tagList[i] = new ValueTag(tagCore, tagValue);
					}
					else if (flavor == TagFlavorEnum.Relation)
					{
						TagRelationEnum tagRelation = (TagRelationEnum)br.ReadByte();
						tagList[i] = new RelationTag(tagCore, tagRelation);
					}
					else if (flavor == TagFlavorEnum.Link)
					{
						TagRelationEnum tagRelation = (TagRelationEnum)br.ReadByte();
						int tagLinkID = br.ReadInt32();
						tagList[i] = new LinkTag(tagCore, tagLinkID, tagRelation);
					}
					else if (flavor == TagFlavorEnum.Membership)
					{
						float tagMembership = br.ReadSingle();
						tagList[i] = new MembershipTag(tagCore, tagMembership);
					}
				}
				else
				{
					// Pre-7 data checks the flags in this order: value, relation, link,
					// membership. A class with several flags therefore decodes as the first one
					// that matches, so the writer's type checks must yield the same choice.
					if (tagCore.TagClass.SupportsValue)
					{
						string tagValue = br.ReadString();
						tagList[i] = new ValueTag(tagCore, tagValue);
					}
					else if (tagCore.TagClass.SupportsRelation)
					{
						string tagRelationText = br.ReadString();
						TagRelationEnum tagRelation = (TagRelationEnum)Enum.Parse(typeof(TagRelationEnum), tagRelationText);
						tagList[i] = new RelationTag(tagCore, tagRelation);
					}
					else if (tagCore.TagClass.SupportsLink)
					{
						string tagRelationText = br.ReadString();
						TagRelationEnum tagRelation = (TagRelationEnum)Enum.Parse(typeof(TagRelationEnum), tagRelationText);
						int tagLinkID = br.ReadInt32();
						tagList[i] = new LinkTag(tagCore, tagLinkID, tagRelation);
					}
					else if (tagCore.TagClass.SupportsMembership)
					{
						float tagMembership = br.ReadSingle();
						tagList[i] = new MembershipTag(tagCore, tagMembership);
					}
					else
						tagList[i] = tagCore;
				}
			}

			return tagList;
		}

		/// <summary>
		/// Write a lookup element for every key in the tag dictionary
		/// </summary>
		/// <param name="xw">The XmlWriter</param>
		public void SaveKeysToXML(XmlWriter xw)
		{
			// Every dictionary entry is written, including alias names, so one index can appear
			// under several names.
			foreach (KeyValuePair<string, TagCore> kvp in TagDictionary)
			{
				xw.WriteStartElement("Lookup");
				xw.WriteAttributeString("Key", kvp.Value.Index.ToString());
				xw.WriteAttributeString("TagCore", kvp.Key);
				xw.WriteEndElement();
			}
		}

		/// <summary>
		/// Read a single lookup element and register its key
		/// </summary>
		/// <param name="xr">The XmlReader positioned on the lookup element</param>
		public void LoadKeyFromXML(XmlReader xr)
		{
			int key = -1;
			TagCore tagCore = null;

			// Get our attributes first
			while (xr.MoveToNextAttribute())
			{
				switch (xr.Name)
				{
					case "Key":
						key = Convert.ToInt32(xr.Value);
						break;
					case "TagCore":
						tagCore = Instance.GetTagCore(xr.Value);
						break;
				}
			}
			// Entries with a missing or negative key, or naming an unknown tag, are skipped
			// without error.
			if (key < 0 || tagCore == null)
				return;

			this.AddKey(key, tagCore);
		}

		/// <summary>
		/// Write every key in the tag dictionary
		/// </summary>
		/// <param name="bw">The BinaryWriter</param>
		/// <param name="version">The internal representation version</param>
		public void SaveKeysToBinary(System.IO.BinaryWriter bw, int version)
		{
			bw.Write(this.TagDictionary.Count);

			foreach (KeyValuePair<string, TagCore> kvp in this.TagDictionary)
			{
				bw.Write(kvp.Value.Index);
				bw.Write(kvp.Key);
			}
		}

		/// <summary>
		/// Read all keys and register them
		/// </summary>
		/// <param name="br">The BinaryReader</param>
		/// <param name="version">The internal representation version</param>
		public void LoadKeysFromBinary(System.IO.BinaryReader br, int version)
		{
			int length = br.ReadInt32();

			for (int i = 0; i < length; i++)
				LoadKeyFromBinary(br, version);
		}

		/// <summary>
		/// Read a single key and register it
		/// </summary>
		/// <param name="br">The BinaryReader</param>
		/// <param name="version">The internal representation version</param>
		public void LoadKeyFromBinary(System.IO.BinaryReader br, int version)
		{
			int key = br.ReadInt32();
			string compositeTagName = br.ReadString();
			TagCore tagCore = Instance.GetTagCore(compositeTagName);

			if (key < 0 || tagCore == null)
				return;

			this.AddKey(key, tagCore);
		}

		#endregion

		#region Key Dictionary Access

		/// <summary>
		/// Empty the keyDictionary
		/// </summary>
		public void ClearKeyDictionary()
		{
			this.KeyDictionary.Clear();
		}

		/// <summary>
		/// Add a key to our lookup dictionary
		/// </summary>
		/// <param name="key"></param>
		/// <param name="tagCore"></param>
		public void AddKey(int key, TagCore tagCore)
		{
			// The first core registered for a key wins, and later duplicates are ignored.
			if (!KeyDictionary.ContainsKey(key))
				this.KeyDictionary.Add(key, tagCore);
		}

		/// <summary>
		/// Retrieve the tag core registered under the key
		/// </summary>
		/// <param name="key">The lookup key</param>
		/// <returns>The matching <c>TagCore</c> if any exists, null otherwise</returns>
		public TagCore GetTagCoreByKey(int key)
		{
			TagCore tagCore = null;
			if (this.KeyDictionary.TryGetValue(key, out tagCore))
				return tagCore;

			return null;
		}

		#endregion

		#region Charity Wrappers

		// Tag Shortcuts

		/// <summary>
		/// Linked Token Tag
		/// </summary>
		public static TagClass GetLinkTagClass()
		{
			return TagBoss.Instance.GetTagClass("Link");
		}

		/// <summary>
		/// Linked Token Tag
		/// </summary>
		public static TagCore GetLinkTagCore()
		{
			return TagBoss.Instance.GetTagCore("Link");
		}

		/// <summary>
		/// Generate a short human-readable summary of the token's tags
		/// </summary>
		/// <param name="token"></param>
		public static string GetInterestingTagSummary(Token token)
		{
			return GetTagSummary(token, true, false);
		}

		/// <summary>
		/// Generate a short human-readable summary of the token's tags
		/// </summary>
		/// <param name="token">The token to summarize</param>
		/// <param name="skipUninterestingTags">Should we not bother with uninteresting tags?</param>
		/// <param name="reportIfEmpty">If there are no tags to report, should we indicate it?</param>
		/// <returns>A string summarizing the tags, which may be empty</returns>
		public static string GetTagSummary(Token token, bool skipUninterestingTags, bool reportIfEmpty)
		{
			if (token.Tags == null || token.Tags.Length == 0)
				if (reportIfEmpty)
					return "<no tags>";
				else
					return "";

			StringBuilder sb = new StringBuilder();

			bool startOfList = true;

			foreach (Tag tag in token.Tags)
			{
				// Skipped tags add no separator, so no blank lines appear between reported tags.
				if (skipUninterestingTags && !tag.TagCore.TagClass.IsInteresting)
					continue;

				if (startOfList)
					startOfList = false;
				else
					sb.Append("\r\n");

				sb.Append(tag.GetExtendedName());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Retrieve the siblings of the specified tag core.
		/// </summary>
		/// <param name="tagCore">The tag core to analyze</param>
		/// <param name="includeSelf">Should we include the tagcore itself, if matching?</param>
		/// <returns>A list of siblings. Note that it may be empty.</returns>
		public static List<TagCore> GetSiblingTagCoreList(TagCore tagCore, bool includeSelf)
		{
			List<TagCore> resultList = new List<TagCore>();

			// Classes are roots, so they have no siblings.
			if (tagCore is TagClass)
				return resultList;

			// With several parents a sibling can be reached twice, hence the Contains check. The
			// single-parent path needs none, but it assumes DefaultParent is not null.
			if (tagCore.ParentCount > 1)
			{
                // Multiple parents
                foreach (TagCore parentTagCore in tagCore.ParentList)
                {
                    foreach (TagCore siblingTagCore in parentTagCore.ChildList)
                    {
                        if (includeSelf || siblingTagCore != tagCore)
                            if (!resultList.Contains(siblingTagCore))
                                resultList.Add(siblingTagCore);
                    }
                }
			}
			else
			{
				// Single Parent
				foreach (TagCore siblingTagCore in tagCore.DefaultParent.ChildList)
				{
					if (includeSelf || siblingTagCore != tagCore)
						resultList.Add(siblingTagCore);
				}
			}
			
			return resultList;
		}

		/// <summary>
		/// Load full term definitions
		/// </summary>
		/// <param name="isoLanguageName">The language ISO</param>
		/// <param name="path">The path to the file to load; not an error if the file does not exist</param>
		public void LoadTagFullNames(string isoLanguageName, string path)
		{
			if (!File.Exists(path))
				return;

			Dictionary<string, TagCore> tagCoreDictionary = new Dictionary<string, TagCore>();
			// This re-indexes the cores by GUID in "D" form. Alias entries overwrite the same GUID
			// key with the same core.
			foreach (KeyValuePair<string, TagCore> kvp in this.TagDictionary)
				tagCoreDictionary[kvp.Value.GUID.ToString("D")] = kvp.Value;

			StreamReader sr = File.OpenText(path);
			string line;

			while ((line = sr.ReadLine()) != null)
			{
				// Skip empty lines or comments
				if (line.Length == 0 || line[0] == '#')
					continue;

				string[] split = line.Split('\t');
                TagCore tagCore;
				if (!tagCoreDictionary.TryGetValue(split[0], out tagCore))
					continue;

				// The lines are tab-separated with the GUID in column 0 and the name in column 3.
				// Fewer than 4 columns throws. One pair of surrounding quotes is stripped, so
				// "\"Dog\"" becomes "Dog".
				if (split[3].StartsWith("\"") && split[3].EndsWith("\""))
					tagCore.AddFullName(split[3].Substring(1, split[3].Length - 2), isoLanguageName);
				else
					tagCore.AddFullName(split[3], isoLanguageName);
			}

			sr.Close();
		}

		/// <summary>
		/// Analyze the tag dictionary for matching full names.
		/// </summary>
		/// <param name="IsSearchMatch">The match function</param>
		/// <param name="searchEntry">The pattern to match</param>
		/// <returns>A list of matching tag cores, which may be empty</returns>
		public List<TagCore> GetMatchingTagCoreList(IsSearchMatchDelegate IsSearchMatch, PelteMex.LWData.SearchEntry searchEntry)
		{
			List<TagCore> resultList = new List<TagCore>();

			foreach (KeyValuePair<string, TagCore> kvp in TagDictionary)
			{
				TagCore tagCore = kvp.Value;
				string fullName = tagCore.GetFullName(CultureBoss.SearchLanguage.ISOName);
				if (string.IsNullOrEmpty(fullName))
					continue;
	
				fullName = fullName.ToLower();

				if (IsSearchMatch(fullName, searchEntry))
					resultList.Add(tagCore);
			}

			return resultList;
		}

		/// <summary>
		/// Commonized internals of searching for Folder results
		/// </summary>
		/// <remarks>Of the Surge providers, only the Tags provider uses Types</remarks>
		/// <param name="resultList">The list to which we should add results</param>
		/// <param name="parentTagCore">The tagCore, which may be null, for which we should get references and/or children</param>
		/// <param name="compareResults">A sorting comparison method</param>
		/// <param name="includeReferences">Should we include references</param>
		/// <param name="recurseReferences">Should we include the child references of the specified tag core?</param>
		/// <param name="searchResultType">The type of result list to include</param>
		public void AddFoldersToResultList(List<PelteMex.LWData.SearchResult> resultList, TagCore parentTagCore, Comparison<PelteMex.LWData.SearchResult> compareResults, bool includeReferences, bool recurseReferences, PelteMex.LWData.SearchResultType searchResultType)
		{
			// A null start means browsing from the generic class. This fails if GenericTagClass
			// was never assigned.
			if (parentTagCore == null)
				parentTagCore = this.GenericTagClass;
				
			if (parentTagCore.HasChildren)
			{
				foreach (TagCore childTagCore in parentTagCore.ChildList)
				{
					PelteMex.LWData.SearchResult searchResult = new PelteMex.LWData.SearchResult(childTagCore, PelteMex.LWData.SearchResultType.Folder);
					searchResult.ResultOrigin = PelteMex.LWData.ResultOriginEnum.CurrentTagMatch;
					searchResult.BestString = childTagCore.GetFullName(CultureBoss.PrimaryLanguage.ISOName, CultureBoss.DefaultLanguage.ISOName);
					// The full name falls back to the core's default name when no localized name
					// exists in either the primary or the default language.
					if (searchResult.BestString == null)
						searchResult.BestString = childTagCore.FullName;
					searchResult.ID = childTagCore.GetCompositeName();

					SearchHelper.AddResult(resultList, searchResult, false, compareResults);
				}
			}

			if (includeReferences)
				AddFolderReferencesToResultList(resultList, parentTagCore, compareResults, recurseReferences, searchResultType);
		}

		/// <summary>
		/// Commonized internals of searching for Folder References results
		/// </summary>
		/// <remarks>Of the Surge providers, only the Tags provider uses Types</remarks>
		/// <param name="resultList">The list to which we should add results</param>
		/// <param name="parentTagCore">The tagCore for which we should get references and/or children</param>
		/// <param name="compareResults">A sorting comparison method</param>
		/// <param name="recurseReferences">Should we include the child references of the specified tag core?</param>
		/// <param name="searchResultType">The type of result list to include</param>
		public void AddFolderReferencesToResultList(List<PelteMex.LWData.SearchResult> resultList, TagCore parentTagCore, Comparison<PelteMex.LWData.SearchResult> compareResults, bool recurseReferences, PelteMex.LWData.SearchResultType searchResultType)
		{
			// Handle the references
			if (parentTagCore.HasReferences)
			{
				TagReferenceType referenceType = PelteMex.LWData.SearchHelper.ReferenceTypeFromSearchType(searchResultType);
				
				foreach (TagReference tagReference in parentTagCore.ReferenceList)
				{
					if (tagReference.ReferenceType == referenceType)
					{
						Token token = tagReference.TaggedObject as Token;

						// Only active tokens are listed, and other tagged object types are
						// skipped.
						if (token != null && token.IsActive)
						{
							PelteMex.LWData.SearchResult searchResult = new PelteMex.LWData.SearchResult(token, searchResultType);
							searchResult.ResultOrigin = PelteMex.LWData.ResultOriginEnum.CurrentTagMatch;
							searchResult.BestString = token.SafetyLabel;
							if (searchResult.BestString == null)
								searchResult.BestString = token.SafetyLabel;
							searchResult.ID = token.ID.ToString();

							SearchHelper.AddResult(resultList, searchResult, true, compareResults);
						}
					}
				}
			}
			
			// The recursion runs depth-first into children, adding references of the whole subtree
			// when requested.
			if (!recurseReferences || !parentTagCore.HasChildren)
				return;

			foreach (TagCore childTagCore in parentTagCore.ChildList)
				AddFolderReferencesToResultList(resultList, childTagCore, compareResults, recurseReferences, searchResultType);
		}

		#endregion

		#region Surge Methods

		/// <summary>
		/// Determine whether to use regular or categorized lookups.
		/// </summary>
		public TagReferenceType GetTagReferenceType()
		{
			return TagReferenceType.Unknown;
		}

		/// <summary>
		/// Get the root directory object (suitable for caching)
		/// </summary>
		public object GetRootDirectory()
		{
			return GetTagClass("Cat");
		}

		/// <summary>
		/// Get matching tokens from text pattern - used for Quick Search
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="searchEntry"></param>
		/// <param name="IsSearchMatch"></param>
		/// <param name="ScoreText"></param>
		/// <param name="CompareResults"></param>
		public void GetMatches(List<PelteMex.LWData.SearchResult> resultList, PelteMex.LWData.SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<PelteMex.LWData.SearchResult> CompareResults)
		{

		}

		/// <summary>
		/// Add the folders below the start directory to the result list
		/// </summary>
		/// <param name="startDir">Directory object representing a directory</param>
		/// <param name="resultList">The list to which we should add results</param>
		/// <param name="CompareResults">A sorting comparison method</param>
		/// <param name="getReferences">Should we include references</param>
		/// <param name="recurseReferences">Should we include the child references?</param>
		public void GetDirectories(object startDir, List<PelteMex.LWData.SearchResult> resultList, Comparison<PelteMex.LWData.SearchResult> CompareResults, bool getReferences, bool recurseReferences)
		{
			AddFoldersToResultList(resultList, startDir as TagCore, CompareResults, getReferences, recurseReferences, PelteMex.LWData.SearchResultType.Symbol);
		}

		#endregion
	}
}
