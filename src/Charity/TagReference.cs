/*
 * Pairs a tagged object with the kind of reference it is and, optionally, the tag that produced
 * it. The single-argument constructor works out the kind from the object's runtime type, while the
 * other two take the kind from the caller.
 */
using System;

namespace Charity
{
	public class TagReference
	{
		public object TaggedObject { get; set; }
		public TagReferenceType ReferenceType { get; set; }
		public Tag ActualTag { get; set; }

		public Token TaggedToken { get { return TaggedObject as Token; } }

		public TagReference(object taggedObject)
		{
			TaggedObject = taggedObject;
			// Symbol is tested before Sense and Lexeme, so an object matching more than one gets
			// the first match; anything else becomes Unknown.
			if (taggedObject is Symbol)
				ReferenceType = TagReferenceType.Symbol;
			else if (taggedObject is Sense)
				ReferenceType = TagReferenceType.Sense;
			else if (taggedObject is Lexeme)
				ReferenceType = TagReferenceType.Lemma;
			else
				ReferenceType = TagReferenceType.Unknown;
			ActualTag = null;
		}

		public TagReference(object taggedObject, TagReferenceType tagReferenceType)
		{
			TaggedObject = taggedObject;
			ReferenceType = tagReferenceType;
			ActualTag = null;
		}

		public TagReference(object taggedObject, TagReferenceType tagReferenceType, Tag actualTag)
		{
			TaggedObject = taggedObject;
			ReferenceType = tagReferenceType;
			// ActualTag is kept only when the tag is compound; a null or non-compound tag leaves
			// it null.
			if (actualTag != null && actualTag.IsCompound)
				ActualTag = actualTag;
			else
				ActualTag = null;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return TaggedObject.ToString();
		}
	}
}
