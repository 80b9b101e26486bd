using PelteMex.LWData;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace Charity
{
	/// <summary>
	/// Base for Symbol, Sense, Lexeme and Parteme. State is an ID, a label, a bit-flag set and a
	/// tag array that may be null.
	/// </summary>
	public class Token
	{
		public const int CurrentFileVersion = 11;
		public static bool SaveFlaggedOnly { get; set; }
		public static bool UseReciprocalLinks = true;

		public int ID { get; set; }
		public string SafetyLabel { get; set; }
		public TokenFlagsEnum Flags { get; set; }
		public Tag[] Tags { get; set; }

		public static SenseBoss LocalSenseBoss { get; set; }
		public static SymbolBoss LocalSymbolBoss { get; set; }
		public static LemmaBoss LocalLemmaBoss { get; set; }

		public TokenTypeEnum Type
		{
			get
			{
				// Symbol is tested first, so a subclass of several of these types reports the
				// first match.
				if (this is Symbol)
				{
					return TokenTypeEnum.Symbol;
				}
				else if (this is Sense)
				{
					return TokenTypeEnum.Sense;
				}
				else if (this is Lexeme)
				{
					return TokenTypeEnum.Lexeme;
				}
				else if (this is Parteme)
				{
					return TokenTypeEnum.Parteme;
				}

				return TokenTypeEnum.Unknown;
			}
		}

		public string Identifier
		{
			get
			{
				return this.ID.ToString();
			}
		}

		// Active tokens are those that can becoming Flagged in response to an
		// other tokens being Flagged.  Presently only happens to the Actives of Senses.
		public bool IsActive
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.Active) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.Active;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.Active;
				}
			}
		}

		// Disabled tokens can be linked to, but cannot be selected in Core Vocabulary.
		public bool IsDisabled
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.Disabled) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.Disabled;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.Disabled;
				}
			}
		}


		// Outdated tokens are still there and functioning, they are just not desirable.
		// They are either replaced, and contain instructions about the replacement, or
		// they have no replacement, but there are restrictions about how we might want to use them.
		public bool IsOutdated
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.Outdated) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.Outdated;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.Outdated;
				}
			}
		}

		// This is a flag that can be used to remember and restore a token through a nasty routine.
		// Original use was Liberty Log export.
		public bool IsMarked
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.Marked) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.Marked;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.Marked;
				}
			}
		}

		// Flagged tokens are used in a word list.
		public bool IsFlagged
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.Flagged) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.Flagged;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.Flagged;
				}
			}
		}

		// Viable tokens are either used in a word list or in a Boss2 for a single row.
		public bool IsViable
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.Viable) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.Viable;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.Viable;
				}
			}
		}

		// HasCapital is usually for Lexemes, when we need to know how to call it.
		public bool HasCapital
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.HasCapital) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.HasCapital;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.HasCapital;
				}
			}
		}


		// IsNormalized is usually for Lexemes, when we need to lookup and ignore character case.
		public bool IsNormalized
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.IsNormalized) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.IsNormalized;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.IsNormalized;
				}
			}
		}

		public bool IsEditable
		{
			get
			{
				return (this.Flags & TokenFlagsEnum.IsEditable) != 0;
			}
			set
			{
				if (value)
				{
					this.Flags |= TokenFlagsEnum.IsEditable;
				}
				else
				{
					this.Flags &= ~TokenFlagsEnum.IsEditable;
				}
			}
		}

		public bool IsPlaceholder
		{
			get
			{
				return (Flags & TokenFlagsEnum.Placeholder) != 0;
			}
			set
			{
				if (value)
				{
					Flags |= TokenFlagsEnum.Placeholder;
				}
				else
				{
					Flags &= ~TokenFlagsEnum.Placeholder;
				}
			}
		}

		public bool IsSearchable
		{
			get
			{
				// Unlike the other flag tests, this needs every bit of Searchable set, which
				// matters only if that enum value combines several bits.
				return (Flags & TokenFlagsEnum.Searchable) == TokenFlagsEnum.Searchable;
			}
		}

		public bool HasTags
		{
			get
			{
				if ((Tags == null) || (Tags.Length == 0))
				{
					return false;
				}
				return true;
			}
		}

		public int TagCount
		{
			get
			{
				if (Tags != null)
				{
					return Tags.Length;
				}
				return 0;
			}
		}     

		public Token()
		{
			// New tokens start with only Searchable set. Loaders OR stored flags into this, so it
			// stays set after a load.
			Flags = TokenFlagsEnum.Searchable;
		}

		// This is public only because I need it in Symbol, where I don't want the cross-reference routines.
		public bool GetFlag(TokenFlagsEnum tokenFlag)
		{
			return (Flags & tokenFlag) != 0;
		}

		// This might be unused, because almost everything is accessible thru "Is" properties.
		// I might want to protect this later, because it doesn't have the cross-references.
		public void SetFlag(TokenFlagsEnum tokenFlag, bool setFlag)
		{
			if (setFlag)
			{
				Flags |= tokenFlag;
			}
			else
			{
				Flags &= ~tokenFlag;
			}
		}

		public void CopyFromToken(Token sourceToken)
		{
			Token destination = this;
			destination.SafetyLabel = sourceToken.SafetyLabel;
			destination.Flags = sourceToken.Flags;
			CopyTagsFromToken(sourceToken);
		}

		/// <summary>
		/// Deep copy: each ValueTag, MembershipTag, RelationTag and LinkTag is rebuilt, so editing
		/// the copy leaves the source unchanged. Any other tag kind keeps the shared reference from
		/// Array.Copy.
		/// </summary>
		public void CopyTagsFromToken(Token sourceToken)
		{
			Token destination = this;
			// Zero source tags leaves the destination null, not an empty array.
			if (sourceToken.TagCount == 0)
			{
				destination.Tags = null;
				return;
			}
			destination.Tags = new Tag[sourceToken.Tags.Length];
			System.Array.Copy(sourceToken.Tags, destination.Tags, sourceToken.Tags.Length);

			for (int tag = 0; tag < sourceToken.Tags.Length; tag++)
			{
				Tag sourceTag = sourceToken.Tags[tag];
				if (sourceTag is ValueTag)
				{
					// Rebuilding a ValueTag also runs its constructor, which may add the value to
					// the tag core's dictionary again.
					destination.Tags[tag] = new ValueTag(sourceTag.TagCore, sourceTag.Value);
				}
				else if (sourceTag is MembershipTag)
				{
					destination.Tags[tag] = new MembershipTag(sourceTag.TagCore, sourceTag.Membership);
				}
				else if (sourceTag is RelationTag)
				{
					destination.Tags[tag] = new RelationTag(sourceTag.TagCore, sourceTag.TagRelation);
				}
				else if (sourceTag is LinkTag)
				{
					destination.Tags[tag] = new LinkTag(sourceTag.TagCore, sourceTag.LinkID, sourceTag.TagRelation);
				}
			}




		}

		// This is called whenever new tags are loaded into a Token that is in memory and referenced by other tokens.
		// Unfortunately, this doesn't currently deal with the issue of markup tags in labels. Because we set all
		// tokens to Outdated when we load a new design, any tokens still referring to this token would be out of date.
		// This is a bit complex because afterwards all of the referenced tokens will be out of date as well.
		// We need to implement a recursively controlled way to discover outdated tokens.
		public void AddReferences(TagReferenceType tagReferenceType)
		{
			if (!TagBoss.UseReferences)
			{
				return;
			}

			if (this.TagCount == 0)
			{
				return;
			}

			foreach (Tag tag in this.Tags)
			{
				if (tag.TagCore.TagClass.UsesReferences)
				{
					tag.TagCore.AddReference(tagReferenceType, this, tag, false);
				}
			}
		}

		public void RemoveReferences(TagReferenceType tagReferenceType)
		{
			// If this Boss1 doesn't keep references, that's OK.
			if (!TagBoss.UseReferences)
			{
				return;
			}

			if (this.TagCount == 0)
			{
				return;
			}

			foreach (Tag tag in this.Tags)
			{
				if (tag.TagCore.TagClass.UsesReferences)
				{
					tag.TagCore.RemoveReference(tagReferenceType, this, tag);
				}
			}
		}

		// This method will remove an existing tag and replace it with a replacement.
		// It is basically a manual method of getting whatever identical existing tag,
		// and calling the standard instance method that performs the replacement.
		// If there is no matching tag, this function does nothing and returns "false".
		// Typically, after calling this function, calling code would SaveChanged().
		public bool ReplaceLiteralTag(Tag existingTag, Tag newTag)
		{
			return TagBoss.ReplaceLiteralTag(this.Tags, existingTag, newTag);
		}

		// This method can be used to update a value tag when some properties of the value tag aren't present in the CharityEdit.
		// Specifically, we need this in ConceptBoss, because we need to make sure the parentized dictionary is represented.
		public bool UpdateExactTag(Tag existingTag, Tag newTag)
		{
			return TagBoss.UpdateExactTag(this.Tags, existingTag, newTag);
		}

		/// <summary>
		/// Tags is replaced by the array TagBoss returns, so earlier references to the old array no
		/// longer see this token's tags.
		/// </summary>
		public void AddTag(Tag tag)
		{
			Tag[] tagList = this.Tags;

			// The two exclusive cases are handled differently in TagBoss.
			// Only one tag from a given Tag Class can be in a tag list at a time.
			if (tag.TagCore.TagClass.IsExclusive)
			{
				tagList = TagBoss.AddClassExclusiveTag(tagList, tag);
			}
			// Only one tag from a given Tag Core can be in a tag list at a time.
			// But if there is a tag from the same Family, it will be removed.
			// This occurs with tags that are default children of an exclusive tagcore.
			else if ((tag.TagCore.DefaultParent != null) && (tag.TagCore.DefaultParent.IsExclusive))
			{
				tagList = TagBoss.AddParentExclusiveTag(tagList, tag);
			}
			else if (tag.TagCore.IsExclusive)
			{
				tagList = TagBoss.AddSelfExclusiveTag(tagList, tag);
			}
			else
			{
				tagList = TagBoss.AddTag(tagList, tag);
			}
			this.Tags = tagList;
		}

		public void RemoveExactTag(Tag tag)
		{
			this.Tags = TagBoss.RemoveExactTag(this.Tags, tag);
		}

		public void RemoveLiteralTag(Tag tag)
		{
			this.Tags = TagBoss.RemoveLiteralTag(this.Tags, tag);
		}

		public void RemoveTagCore(Tag tag)
		{
			this.Tags = TagBoss.RemoveTagCore(this.Tags, tag.TagCore);
		}

		public void RemoveTagCoreFamily(Tag tag)
		{
			this.Tags = TagBoss.RemoveTagCoreFamily(this.Tags, tag.TagCore);
		}

		public void RemoveTagClass(TagClass tagClass)
		{
			this.Tags = TagBoss.RemoveTagClass(this.Tags, tagClass);
		}

		public bool HasExactTag(Tag tag)
		{
			Tag instanceTag = GetTagFromExactTag(tag);
			if (instanceTag != null)
			{
				return true;
			}
			return false;
		}

		// This function can be used to evaluate an entire tag, including its values.
		// It will return the token instance of the tag, whose properties can then be updated.
		// Typically this method will be used to update a bookmark value.
		public Tag GetTagFromExactTag(Tag tag)
		{
			return TagBoss.GetExactTagFromTag(this.Tags, tag);
		}

		public Tag GetTagFromTagCore(string compositeName)
		{
			return GetTagFromTagCore(TagBoss.Instance.GetTagCore(compositeName));
		}
		// This function is the most commonly used.  It can be used (for instance) to determine if
		// a token is a "Verb" or it can be used in conjunction with Value tags to get the value
		// associated with that tag core, like "Color" or "Meaning"
		// If the tag isn't there, the function will return null, which should probably be checked
		// frequently by calling functions, if not all of them.
		public Tag GetTagFromTagCore(TagCore tagCore)
		{
			return TagBoss.GetTagFromTagCore(this.Tags, tagCore);
		}

		public Tag GetTagFromTagClass(string compositeName)
		{
			return this.GetTagFromTagClass(TagBoss.Instance.GetTagClass(compositeName));
		}

		public Tag GetTagFromTagClass(TagClass tagClass)
		{
			return TagBoss.GetTagFromTagClass(this.Tags, tagClass);
		}

		public List<Tag> GetTagListFromTagCore(string compositeName)
		{
			return GetTagListFromTagCore(TagBoss.Instance.GetTagCore(compositeName));
		}

		// Be careful, this function will NOT find Membership tags or Relation tags in the hierarchy!
		// This function will find only direct tags who's core is precisely what you asked for, which
		// may be the core of a Membership or Relation tag.  Ancestors that are Membership tags are
		// different, because you have to decide when you ask, how specific you want to get about exactly
		// which tags you need.  This means that you must precisely indicate the membership you are
		// looking for, or the relation you are looking for.
		// You might think that you could simply supply a token tag core of "Semantic Category",
		// and that would return all of the semantic categories a particular token was a member of, but
		// this is not the case.  If you want to use one of the hierarchy functions, such as IsDescendantOf,
		// then you HAVE to supply the Membership tag instead.  It might seem a lot easier to just be able
		// to specify requesting an ancestor tag core and expecting it to search for all of the members of
		// that ancestor, but I can't think of a way to do that because the tags are exclusive inside.  You
		// have to supply a child to the membership call because otherwise the Membership cannot be
		// instantiated.  In Instend you could supply the TagCore of a Membership that had no children, and
		// then the system would respond by searching all of the children of that Membership container.
		// One way of avoiding this issue would be to come up with a UseURI flag.
		// For instance, if you wanted to get a list of instances of a tagcore URI of "Class:Token:Word:Part of Speech"
		// where anything that was a member of the Verb, Interrogative or Auxilary sets would be considered if 
		// UseURI was false, you could then comb thru the returned instances and find out if any were Memberships
		// and THEN pull up all of their children, but you would have to do that yourself.  I don't think it's
		// appropriate for that functionality to be built in to the library itself.  On the other hand, it would
		// be kind of nice to have a variant of IsDescendantOf that could somehow specify drilling into all of the
		// memberships of a single tag core.
		// I think what the world needs is an IsDescendantNameOf routine that accepts a TagClass instead of a TagCore!
		// In fact, after having thought deeply about this, what the world needs is a completely different way
		// of dealing with these concepts.  Tags need a way of accessing their parents by name instead of by
		// object reference.  There needs to be a routine that can traverse the heirarchy to find the first
		// instance of some ancestor, or in the case of IsDescendantNameOf to determine whether a tag has the
		// named ancestor as an ancestor.  This means that I can call IsDescendantNameOf for the following
		// values and get true for children of Verb, Noun, Interrogative, and Auxilary.
		public List<Tag> GetTagListFromTagCore(TagCore tagCore)
		{
			return TagBoss.GetTagListFromTagCore(this.Tags, tagCore);
		}

		public List<Tag> GetTagListFromTagCoreAncestor(string compositeName)
		{
			return GetTagListFromTagCoreAncestor(TagBoss.Instance.GetTagCore(compositeName));
		}

		public List<Tag> GetTagListFromTagCoreAncestor(TagCore tagCore)
		{
			return TagBoss.GetTagListFromTagCoreAncestor(this.Tags, tagCore);
		}

		public List<Tag> GetTagListFromTagClass(string compositeName)
		{
			return this.GetTagListFromTagClass(TagBoss.Instance.GetTagClass(compositeName));
		}

		public List<Tag> GetTagListFromTagClass(TagClass tagClass)
		{
			return TagBoss.GetTagListFromTagClass(this.Tags, tagClass);
		}

		public List<Tag> GetTagListFromTagType(TagTypeEnum tagType)
		{
			return TagBoss.GetTagListFromTagType(this.Tags, tagType);
		}


		public List<Tag> GetTagListFromExactTag(Tag tag)
		{
			return TagBoss.GetExactTagListFromTag(this.Tags, tag);
		}

		public bool HasTagCore(string compositeName)
		{
			return HasTagCore(TagBoss.Instance.GetTagCore(compositeName));
		}

		public bool HasTagCore(TagCore tagCore)
		{
			Tag instanceTag = TagBoss.GetTagFromTagCore(this.Tags, tagCore);
			if (instanceTag != null)
			{
				return true;
			}
			return false;
		}

		public bool HasTagCoreFamily(string compositeName)
		{
			return HasTagCoreFamily(TagBoss.Instance.GetTagCore(compositeName));
		}

		public bool HasTagCoreFamily(TagCore tagCore)
		{
			Tag instanceTag = TagBoss.GetTagFromTagCoreFamily(this.Tags, tagCore);
			if (instanceTag != null)
			{
				return true;
			}
			return false;
		}

		public bool HasTagCore(List<TagCore> tagCoreList)
		{
			foreach (TagCore tagCore in tagCoreList)
			{
				Tag instanceTag = TagBoss.GetTagFromTagCore(this.Tags, tagCore);
				if (instanceTag != null)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasTagCoreFamily(List<TagCore> tagCoreList)
		{
			foreach (TagCore tagCore in tagCoreList)
			{
				Tag instanceTag = TagBoss.GetTagFromTagCoreFamily(this.Tags, tagCore);
				if (instanceTag != null)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasTagClass(string compositeName)
		{
			return this.HasTagClass(TagBoss.Instance.GetTagClass(compositeName));
		}

		public bool HasTagClass(TagClass tagClass)
		{
			Tag instanceTag = TagBoss.GetTagFromTagClass(this.Tags, tagClass);
			if (instanceTag != null)
			{
				return true;
			}
			return false;
		}


		// This function will create and add a link tag to the target token.  If ensureReciprocity
		// is set, it will also create and add the reciprocal tag to the target token.
		public LinkTag AddLinkTag(Token targetToken, TagRelationEnum tagRelation, bool ensureReciprocity)
		{
			// Create a new tag with the revolutionary link tagcore and relation.
			TagCore linkTagCore = TagBoss.Instance.GetTagCore("Link");
			// The link stores only the target's ID, so the target must already have its final ID.
			LinkTag linkTag = new LinkTag(linkTagCore, targetToken.ID, tagRelation);

			// Add it to the current token. If there is already an existing identical one, it will be silently ignored.
			this.AddTag(linkTag);

			// If a decision has been made to make the relationship reciprocal, create a reciprocal tag.
			if (ensureReciprocity)
			{
				// The reciprocal points back to this ID with the mirrored relation from
				// RelationTag.GetReciprocalTagRelation.
				LinkTag reciprocalTag = new LinkTag(linkTagCore, this.ID, RelationTag.GetReciprocalTagRelation(tagRelation));

				// Very important, in this instance we call targetToken.AddTag instead of this.AddTag
				// because nothing changes to "this" token, and it's important for the outdate logic to have
				// the correct token.
				targetToken.AddTag(reciprocalTag);
			}

			// Return the link tag, in case the calling code wants to do something with it.
			return linkTag;
		}

		// This function will remove an exact tag child
		public void RemoveExactReciprocalTag(Tag tag, Token targetToken)
		{
			// Start out by creating a duplicate "reciprocal" tag of the presumed-to-be original tag
			Tag reciprocalTag = LinkTag.CreateReciprocalTag(tag, targetToken);

			// Remove the reciprocal link tag from the "other" token
			this.RemoveExactTag(reciprocalTag);
		}

		// This function adds an exact tag clone with a reciprocated link.
		public Tag AddReciprocalTag(Tag originalTag, Token targetToken)
		{
			// Start out by creating a duplicate "reciprocal" tag of the presumed-to-be original tag
			LinkTag reciprocalTag = LinkTag.CreateReciprocalTag(originalTag, targetToken);

			// Try to find an existing tag on the destination. This is neccessary because
			// the ReciprocalTags tagcore is exclusive.
			Tag existingTag = this.GetTagFromExactTag(reciprocalTag);
			if (existingTag == null)
			{
				// Add the exact, reciprocal link tag to the "other" token
				this.AddTag(reciprocalTag);
				return reciprocalTag;
			}
			// Or return the existing tag if one exists.
			return existingTag;
		}


		// This function checks to see if two tokens are related
		public static bool AreTokensRelated(Token token1, Token token2, TagRelationEnum tagRelation)
		{
			// Start out by creating a duplicate "reciprocal" tag of the presumed-to-be original tag
			LinkTag linkTag = new LinkTag(TagBoss.Instance.LinkTagCore, token2.ID, tagRelation);

			// Try to find an existing tag on the token
			if (token1.GetTagFromExactTag(linkTag) != null)
			{
				return true;
			}

			// Try to find an existing reciprocal tag on the token
			linkTag = new LinkTag(TagBoss.Instance.LinkTagCore, token1.ID, RelationTag.GetReciprocalTagRelation(tagRelation));
			if (token2.GetTagFromExactTag(linkTag) != null)
			{
				return true;
			}
			return false;
		}

		// This function checks and sees if the token links to another relevant token, probably
		// matched by a correct type.  If one such link should exist, and doesn't, this function
		// breaks, but that should never happen in a properly maintained database.
		public Token GetLinkedToken(TagRelationEnum tagRelation)
		{
			// The ID -1 is only a search key; the instance found supplies the real LinkID. The
			// target is resolved through the boss matching this token's own type.
			LinkTag linkTag = new LinkTag(TagBoss.Instance.LinkTagCore, -1, tagRelation);
			Tag linkTagInstance = GetTagFromExactTag(linkTag);
			if (linkTagInstance == null)
			{
				return null;
			}
			if (this is Symbol)
			{
				return LocalSymbolBoss.GetSymbol(linkTagInstance.LinkID);
			}
			else if (this is Sense)
			{
				return LocalSenseBoss.GetSense(linkTagInstance.LinkID);
			}
			else if (this is Parteme)
			{
				return LocalLemmaBoss.GetParteme(linkTagInstance.LinkID);
			}
			else if (this is Lexeme)
			{
				return LocalLemmaBoss.GetLexeme(linkTagInstance.LinkID);
			}
			return null;
		}

		// For the purposes of the Slam-Bang routines, which run offline and replace big parts of the
		// source database for the next update to the field, it's important to import information about
		// tokens that are already there.  One important piece is has to be able to get the tags and
		// merge them, and return a merged list that does not contain duplicates.
		// the exclusion list is so that we can remove Symbols and Senses from lexemes, since they are
		// always coming from TTT, while English stuff is stable.
		public void ImportNewTokenInfo(Token token, List<Tag> tagExclusionList, List<Tag> tagInclusionList)
		{
			// Simple verbose flag
			bool debug = false;

			// A source with no tags returns here before the SafetyLabel update below, so its label
			// is never taken.
			if (!token.HasTags)
			{
				return;
			}
			// Update SafetyLabel, ONLY if it's the default "ID" label.
			if (SafetyLabel == ID.ToString())
			{
				SafetyLabel = token.SafetyLabel;
			}
			foreach (Tag tag in token.Tags)
			{
				// Check the exclusion list. We try to exclude this tag if its the same tag class as any tag in the Exclusion List
				if (tagExclusionList != null)
				{
					bool isExcluded = false;
					foreach (Tag exclusionTag in tagExclusionList)
					{
						if (exclusionTag.TagCore.TagClass == tag.TagCore.TagClass)
						{
							isExcluded = true;
							break;
						}
					}
					if (isExcluded)
					{
						continue;
					}
				}

				// Check the inclusion list. We try to exclude this tag if it is NOT a child of any tag in the Inclusion List
				if (tagInclusionList != null)
				{
					// With an inclusion list, a tag is kept only when it descends from at least
					// one listed tag core. An empty list drops every tag.
					bool isIncluded = true;
					foreach (Tag inclusionTag in tagInclusionList)
					{
						if (tag.TagCore.IsDescendantOf(inclusionTag.TagCore))
						{
							// Break out of one iteration if this one is a descendant
							isIncluded = false;
							break;
						}
					}

					// If we tried to find inclusion tags and weren't able to find one that we were a descendant of, don't include.
					if (isIncluded)
					{
						continue;
					}
				}


				// Get out of the loop if the tag is some tag with the exact identity to the current tag (or its children)
				if (this.HasExactTag(tag))
				{
					continue;
				}

				// With debug on, tags whose class already appears on this token are reported
				// instead of added; with debug off, every tag that gets here is added.
				if (debug && this.GetTagListFromTagClass(tag.TagCore.TagClass).Count > 0)
				{
					System.Console.WriteLine("Excluding {0}: {1}", ID, tag.GetExtendedName());
				}
				else
				{
					// It's safe to add it to the total list now
					this.AddTag(tag);
				}
			}

		}

		public TagCore GetLabelTagCore(string isoLanguageName)
		{
			string tagCoreName = null;
			// LONG TERM NOTE: We have to differentiate this strategy from what is needed for Pro terms,
			// which use the simple Label tag system.  Pro terms might be able to be thought of as 
			// "legacy" label functionality but it might not always be appropriate to think of them that way,
			// and indeed there are differences in what we need.  For instance, we have no ability to get
			// a full list of Pro terms if they are each stored separately.  So "Legacy:Label" is convenient
			// since it lets us abstract the concept, while allowing us to differentiate where we need it.
			if (this is Sense)
			{
				tagCoreName = string.Format("Label:{0}", isoLanguageName);
			}
			else
			{
				tagCoreName = string.Format("Legacy:Label\\{0}", isoLanguageName);
			}
			return TagBoss.Instance.GetTagCore(tagCoreName);
		}

		// This is the format that ETPickTermDialog expects it, with the labels separated by tabs.
		public string GetLabels(string separator)
		{
			return GetLabels(separator, CultureBoss.ActiveLanguage.ISOName);
		}

		public string GetLabels(string separator, string isoLanguageName)
		{
			// Ordinarily, @@@ is more appropriate, but that's for Core Vocabulary only.
			return (GetCompositeLabel(isoLanguageName).Replace("@@@", separator));
		}

		public string GetCompositeLabel()
		{
			return GetCompositeLabel(CultureBoss.ActiveLanguage.ISOName);
		}

		// Return a single, composite label separated by the Core Vocabulary analogue to a term separator.
		public string GetCompositeLabel(string isoLanguageName)
		{
			// LONG TERM NOTE: We have to differentiate this strategy from what is needed for Pro terms,
			// which use the simple Label tag system.  Pro terms might be able to be thought of as 
			// "legacy" label functionality but it might not always be appropriate to think of them that way,
			// and indeed there are differences in what we need.  For instance, we have no ability to get
			// a full list of Pro terms if they are each stored separately.  So "Legacy:Label" is convenient
			// since it lets us abstract the concept, while allowing us to differentiate where we need it.
			// We have two naming conventions and two tag systems needed.  We need the composite tag
			// system for Core Vocabulary, where relational reasoning is required because Label may contain
			// whole tags inside itself (what the heck??!), or would be if we were using that feature.
			// For Pro terms, since Label/@Concept and Label/@Secondary are simply what they are and are
			// not related to anything else, we can use the simple Label tag system.  Now in the future
			// maybe we actually WILL unify the existing Charity terms and the fresh Sense terms into
			// the same array, in which case we may do away with the simple tag system, because we'll still
			// have some concepts, like Tense, Gender, and Person that are based on a single value tag
			// not wrapped up in other user information.
			TagCore compositeLabelTagCore = GetLabelTagCore(isoLanguageName);
			if (compositeLabelTagCore == null)
			{
				return "";
			}
			// Get the real tag from ourselves (but remember that the reference tag won't have any values)
			Tag compositeLabelTag = TagBoss.GetTagFromTagCore(Tags, compositeLabelTagCore);

			if (compositeLabelTag == null)
			{
				return "";
			}

			// Return the actual value
			return compositeLabelTag.Value;
		}

		public List<string> GetLabelList()
		{
			return GetLabelList(CultureBoss.ActiveLanguage.ISOName);
		}

		public List<string> GetLabelList(string isoLanguageName)
		{
			// Get the composite label
			string compositeLabel = this.GetCompositeLabel(isoLanguageName);
			if (string.IsNullOrEmpty(compositeLabel))
			{
				return new List<string>();
			}
			return new List<string>((compositeLabel.Split(new string[] { "@@@" }, System.StringSplitOptions.RemoveEmptyEntries)));
		}

		public void SetLabels(string labels)
		{
			SetLabels(labels, CultureBoss.ActiveLanguage.ISOName);
		}

		public void SetLabels(string labels, string isoLanguageName)
		{
			TagCore compositeLabelTagCore = GetLabelTagCore(isoLanguageName);
			if (compositeLabelTagCore == null)
			{
				return;
			}

			// Get the real tag from ourselves (but remember that the reference tag won't have any values)
			Tag compositeLabelTag = TagBoss.GetTagFromTagCore(this.Tags, compositeLabelTagCore);

			// If there is no existing tag, that means that we have to create it.
			// This isn't automatic because we don't want to just add a new tag for everytime we might be setting the
			// value for the language for the tag.
			if (compositeLabelTag == null)
			{
				compositeLabelTag = new ValueTag(compositeLabelTagCore, labels);
				AddTag(compositeLabelTag);
				return;
			}

			// Store the composite label
			compositeLabelTag.Value = labels;
		}

		// Instead of setting labels, add to labels in the current culture
		public void AddLabels(string addedLabels)
		{
			AddLabels(addedLabels, CultureBoss.ActiveLanguage.ISOName);
		}

		public void AddLabels(string addedLabels, string isoLanguageName)
		{
			// If we were given no labels to add, we don't have to do anything
			if (addedLabels.Length == 0)
			{
				return;
			}

			// now get the composite labels we have
			string existingLabels = this.GetLabels("\t", isoLanguageName);

			// If there are none, we don't have to do any further checking, we just add them
			if (existingLabels.Length == 0)
			{
				this.SetLabels(addedLabels, isoLanguageName);
				return;
			}

			// Separate the labels
			string[] oldLabelList = existingLabels.Split(new char[] { '\t' });
			string[] newLabelList = addedLabels.Split(new char[] { '\t' });

			// Create a list, and add everything over from the old labels
			List<string> totalLabelList = new List<string>(oldLabelList);

			// Go thru the new labels, and add them in to the composite label
			foreach (string newLabel in newLabelList)
			{
				bool alreadyExists = false;
				// Find out which of the new ones are already there
				foreach (string existingLabel in totalLabelList)
				{
					// Ordinal, case-sensitive compare: "Horse" and "horse" are both kept.
					if (string.CompareOrdinal(existingLabel, newLabel) == 0)
					{
						alreadyExists = true;
						break;
					}
				}

				// If we didn't already have this label, add it to the list
				if (!alreadyExists)
				{
					totalLabelList.Add(newLabel);
				}
			}

			// Example: existing "a@@@b" plus "b\tc" gives "a@@@b@@@c".
			string compositeLabel = string.Join("@@@", totalLabelList.ToArray());

			this.SetLabels(compositeLabel, isoLanguageName);
		}


		// Actual methods for reading and writing the technical details for this class.

		public void SaveCommonToXML(XmlWriter xw)
		{
			xw.WriteAttributeString("ID", this.ID.ToString());
			if (this.SafetyLabel != null)
			{
				xw.WriteAttributeString("Label", this.SafetyLabel);
			}
			// The low 8 bits are dropped on both save paths, so those flags never persist. For
			// example, flags 0x0101 save as 0x0100.
			uint flags = (uint)this.Flags & 0xFFFFFF00;
			if (flags != 0)
			{
				xw.WriteAttributeString("Flags", flags.ToString());
			}
		}

		public bool LoadCommonFromXML(XmlTextReader xr)
		{
			switch (xr.Name)
			{
				case "ID":
					this.ID = System.Convert.ToInt32(xr.Value);
					break;
				case "Label":
					this.SafetyLabel = xr.Value;
					break;
				case "Flags":
					// The loaded value is ORed in rather than assigned, so the default Searchable
					// and any flags set earlier survive the load.
					this.Flags |= (TokenFlagsEnum)System.Convert.ToUInt32(xr.Value);
					break;
				default:
					return false;
			}
			return true;
		}

		public void SaveCommonToBinary(BinaryWriter bw, int version)
		{
			// TOKEN_ID
			bw.Write(this.ID);
			// TOKEN_SAFETY
			bw.Write(this.SafetyLabel != null ? this.SafetyLabel : "");
			// TOKEN_FLAGS
			uint flags = (uint)this.Flags & 0xFFFFFF00;
			bw.Write(flags);
		}

		public void LoadCommonFromBinary(BinaryReader br, int version)
		{
			// TOKEN_ID
			this.ID = br.ReadInt32();
			// TOKEN_SAFETY
			this.SafetyLabel = br.ReadString();
			// Binary stores a null label as "", so an empty label reads back as null to match.
			if (this.SafetyLabel.Length == 0)
			{
				this.SafetyLabel = null;
			}
			// TOKEN_FLAGS
			this.Flags |= (TokenFlagsEnum)br.ReadUInt32();
		}

		/// <summary>
		/// Gathers tags of one class across tokens, keeping only the first tag seen per tag core.
		/// Null or empty input gives an empty list.
		/// </summary>
		public static List<Tag> GetAmalgamatedTagList(Token[] tokens, TagClass tagClass)
		{
			// This will be the returned list.
			List<Tag> tagList = new List<Tag>();

			if ((tokens == null) || (tokens.Length == 0))
			{
				return tagList;
			}

			// Iterate over the whole title list.  We know that there has to be at least one.
			foreach (Token token in tokens)
			{
				// Get a list of tags of the desired tag class
				List<Tag> addTagList = token.GetTagListFromTagClass(tagClass);
				foreach (Tag tag in addTagList)
				{
					bool foundTag = false;
					foreach (Tag existingTag in tagList)
					{
						if (tag.TagCore == existingTag.TagCore)
						{
							foundTag = true;
							break;
						}
					}
					if (!foundTag)
					{
						tagList.Add(tag);
					}
				}
			}
			return tagList;
		}
	}
}
