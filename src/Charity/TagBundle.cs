/*
 * Pairs an existing tag with a new tag in one settable holder.
 */
namespace Charity
{
	public class TagBundle
	{
		public Tag NewTag { get; set; }
		public Tag ExistingTag { get; set; }

		/// <summary>
		/// Takes the existing tag first, the reverse of the property order above.
		/// </summary>
		public TagBundle(Tag existingTag, Tag newTag) {
			ExistingTag = existingTag;
			NewTag = newTag;
		}
	}
}
