namespace Charity {
    
    /// <summary>
    /// <see cref="TagHelper"/> is a class that encapsulates a <see cref="Tag"/>, along with a Type property
    /// about the tag, and a count for the number of times that it occurs in a set of tags.
    /// This may be used by various tools for sorting a collection of tags by their relative scores.
    /// </summary>
    public class TagHelper {
        
        public Tag Tag { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// The single-parameter-short constructor sets this to Normal.
        /// </summary>
        public TagHelperTypeEnum Type { get; set; }
        
        /// <summary>
        /// Count is stored as given; nothing here keeps it in step with how often the tag really
        /// occurs.
        /// </summary>
        public TagHelper(Tag tag, int count) {
            Tag = tag;
            Count = count;
            Type = TagHelperTypeEnum.Normal;
        }
        
        public TagHelper(Tag tag, int count, TagHelperTypeEnum type) {
            Tag = tag;
            Count = count;
            Type = type;
        }
        
    }
}
