/*
 * A tag that pairs a TagCore with a relation kind and the numeric ID of a linked token. A null
 * token stores -1, which means no link. GetExtendedName turns the relation and ID into display
 * text, adding the sense label when the relation suits senses. CreateReciprocalTag builds the
 * reverse link.
 */
using System;

namespace Charity {
	public class LinkTag : Tag {
		protected TagRelationEnum _tagRelation;
		protected int _linkID;

		public override TagRelationEnum TagRelation { get { return _tagRelation; } set { _tagRelation = value; } }
		public override int LinkID { get { return _linkID; } set { _linkID = value; } }
		public override TagFlavorEnum TagFlavor { get { return TagFlavorEnum.Link; } }


		public LinkTag(TagCore tagCore, int linkID, TagRelationEnum tagRelation) {
			TagCore = tagCore;
			LinkID = linkID;
			TagRelation = tagRelation;
		}

		public LinkTag(TagCore tagCore, Token linkToken, TagRelationEnum tagRelation) {
			TagCore = tagCore;

			if (linkToken == null)
				LinkID = -1;
			else
				LinkID = linkToken.ID;
			TagRelation = tagRelation;
		}

		public override string GetExtendedName(TagCore limitTagCore, TagNameTypeEnum nameType) {
			// Negative IDs show " ???" except -1, which the next check blanks; a plain ID 7 gives
			// " 7", so an empty composite name yields e.g. "Parent 7".
			string linkStr = (LinkID < 0) ? " ???" : " " + LinkID.ToString();

			if (LinkID == -1)
				linkStr = "";
			else if ((LinkID >= 0) && RelationTag.IsRelationCompatibleWithToken(TagRelation, TokenTypeEnum.Sense)) {
				// The label is added only when the sense lookup succeeds; otherwise the bare ID
				// text stays.
				Sense sense = Token.LocalSenseBoss.GetSense(LinkID);
				if (sense != null)
					linkStr = String.Format(" {0}:{1}", LinkID, sense.SafetyLabel);
			}

			string cName = TagCore.GetCompositeName(limitTagCore, nameType);
			if (cName.Length == 0) {
				return String.Format("{0}{1}", TagRelation, linkStr);
			} else {
				return String.Format("{0} ({1}{2})", cName, TagRelation, linkStr);
			}
		}

		public override Tag CreateReferenceCopy() {
			return new LinkTag(TagCore, LinkID, TagRelation);
		}

		/// <summary>
		/// The new tag points at the given token's ID with the reciprocal relation, keeping the
		/// original TagCore; the original tag's LinkID is not used.
		/// </summary>
		public static LinkTag CreateReciprocalTag(Tag tag, Token token) {
			TagRelationEnum reciprocalRelation = RelationTag.GetReciprocalTagRelation(tag.TagRelation);
			return new LinkTag(tag.TagCore, token.ID, reciprocalRelation);
		}
	}
}
