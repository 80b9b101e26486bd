using System;
using System.Text;

namespace Charity
{

    /// <summary>
    /// Base class for a tag attached to files. A tag refers to a shared <see cref="TagCore"/>,
    /// and derived classes may add further information such as a value, a relation, a link or a membership.
    /// </summary>
    public abstract class Tag {

        /// <summary>
        /// The tag core that this tag refers to.
        /// </summary>
        public TagCore TagCore { get; set; }

        /// <summary>
        /// Creates a <see cref="Tag"/> subclass referencing the same tag as this one.
        /// This includes all the based on all info i.e. both stored in the database
        /// as well as in the <see cref="Tag"/> instance.
        /// </summary>
        /// <returns>A new <see cref="Tag"/> instance referencing the respective tag core on this one,
        /// and transferring any info from this tag.</returns>
        abstract public Tag CreateReferenceCopy();

        /// <summary>
        /// May be overridden by derived classes.
        /// </summary>
        virtual public bool IsOutdated { get { return false; } set { } }

        /// <summary>
        /// The name of this tag.
        /// </summary>
        public string TagName {
            // Delegates to the core, so this throws if TagCore has not been assigned.
            get {
                return TagCore.GetExtendedName();
            }
        }

        public int RawIndexScore {
            get {
                return TagCore.Index;
            }
        }

        /// <summary>
        /// Scales the core index by 100, so a raw index of 3 becomes 300; overrides may refine the
        /// score within that range.
        /// </summary>
        virtual public int AdjustedIndexScore {
            get {
                return TagCore.Index * 100;
            }
        }

        virtual public float Membership {
            get {
                return 1;
            }
            // The base tag has a fixed membership of 1, and only a subclass that overrides this
            // setter can store another degree.
            set {
                throw new Exception("Cannot set membership of non-MembershipTag tag");
            }
        }

        virtual public string Value {
            get {
                return "";
            }
            set {
                throw new Exception("Cannot set value of non-ValueTag tag");
            }
        }

        /// <summary>
        /// To be overridden by derived classed, to return the type of relation
        /// between the member and the member's father.
        /// </summary>
        virtual public TagRelationEnum TagRelation {
            get {
                return TagRelationEnum.Unknown;
            }
            set {
                throw new Exception("Cannot set relation of non-RelationTag tag");
            }
        }

        virtual public int LinkID {
            // A negative link ID also acts as a wildcard in IsExactMatch.
            get {   // tags that are not really links, have a -1 as their link ID
                return -1;
            }
            set {
                throw new Exception("Cannot set link ID of non-LinkTag tag");
            }
        }

        /// <summary>
        /// To be overridden by derived classes.
        /// </summary>
        virtual public TagFlavorEnum TagFlavor { get { return TagFlavorEnum.Normal; } }


        /// <summary>
        /// A tag is compound if it is one of the decorated kind, and not
        /// just the conventional plain kind.
        /// </summary>
        public bool IsCompound {
            get {
                // Any flavor other than Normal counts as compound, so a new flavor is treated as
                // compound without changes here.
                if (TagFlavor != TagFlavorEnum.Normal) return true;
                return false;
            }
        }

        /// <summary>
        /// Get the simple name to use for the tag.
        /// </summary>
        public string GetSimpleName() {
            return GetExtendedName(TagCore.DefaultParent,  TagNameTypeEnum.Full);
        }

        public string GetExtendedName() {
            return GetExtendedName(null, TagNameTypeEnum.Full);
        }

        /// <summary>
        /// Return the name of the member
        /// </summary>
        virtual public string GetExtendedName(TagCore limitTagCore, TagNameTypeEnum nameType) {
            // A trailing asterisk marks a core with more than one parent, so the name shown is
            // only one of its paths.
            if (TagCore.ParentCount > 1) return TagCore.GetCompositeName(limitTagCore, nameType) + "*";
            return TagCore.GetCompositeName(limitTagCore, nameType);
        }

        public string GetContextualExtendedName(TagCore parentTagCore) {
            return GetContextualExtendedName(parentTagCore, null, TagNameTypeEnum.Full);
        }

        virtual public string GetContextualExtendedName(TagCore parentTagCore, TagCore limitTagCore, TagNameTypeEnum nameType) {

            // Throws if parentTagCore is null; the parent path is built before the parent count is
            // checked.
            string parentPath = parentTagCore.GetCompositeName(nameType);    
            // With several parents, the name is the given parent's path plus the core's own name,
            // and the limit core is ignored.
            if (TagCore.ParentCount > 1) return string.Format("{0}\\{1}*", parentPath, TagCore.Name);
            return TagCore.GetCompositeName(limitTagCore, nameType);
        }

        public static string GetTagsDescription(Tag[] tags) {

            // Null and empty arrays both give the same placeholder text.
            if (tags == null || tags.Length == 0) return "<empty>";
            bool firstTag = true;
            StringBuilder tagSB = new StringBuilder();
            foreach (Tag t in tags) {
                // Tags without a core are skipped, so an array holding only such tags gives an
                // empty string, not the placeholder.
                if (t.TagCore != null) {
                    if (firstTag) {
                        tagSB.Append(t.TagName);
                        firstTag = false;
                    }
                    else {
                        // for subsequent tags, give a formatted output
                        tagSB.AppendFormat(", {0}", t.TagName);
                    }
                }
            }
            return tagSB.ToString();

        }

        /// <summary>
        /// Throws if tag is null; cores are compared by reference, so two cores with equal names
        /// still differ.
        /// </summary>
        public bool IsExactMatch(Tag tag) {

            if (TagCore != tag.TagCore) return false;
            // Only the flavor of the argument is checked, so a Normal argument matches any tag on
            // the same core, while the reverse order may not.
            if (tag.TagFlavor == TagFlavorEnum.Normal) return true;
            // Membership is compared as an exact float, so values that differ slightly in rounding
            // do not match.
            if (Value != tag.Value || TagRelation != tag.TagRelation
                // for equality in links, if a negative ID is passed, consider equal, otherwise, need exact match
                || (LinkID != tag.LinkID && tag.LinkID >= 0) || Membership != tag.Membership) return false;
            return true;
            

        }

    }




}
