/*
 * MembershipTag is a Tag that carries a float membership value alongside its TagCore. The value
 * feeds both the tag's sort score and its display name, and a reference copy shares the same
 * TagCore.
 */
namespace Charity
{
    using System;

    public class MembershipTag : Tag
    {
        protected float _membership;

        public override int AdjustedIndexScore
        {
            get
            {
                // The core index sets the hundreds band and the offset orders tags within it, so
                // higher membership gives a lower score. For example, Index 3 with membership 0.75
                // gives 300 + (int)(0.25 * 99) = 300 + 24 = 324. A membership between 0 and 1
                // keeps the offset in 0..99, inside its band.
                return this.TagCore.Index * 100 + (int)((1.0f - this.Membership) * 99.0f);
            }
        }

        public override TagFlavorEnum TagFlavor
        {
            get { return TagFlavorEnum.Membership; }
        }

        public override float Membership
        {
            get { return _membership; }
            set { _membership = value; }
        }

        public MembershipTag(TagCore tagInfo, float membership)
        {
            this.TagCore = tagInfo;
            this.Membership = membership;
        }

        public override string GetExtendedName(TagCore limitTagCore, TagNameTypeEnum nameType)
        {
            string compositeName = this.TagCore.GetCompositeName(limitTagCore, nameType);
            // An empty composite name yields just the value, such as "0.50". Otherwise the result
            // is name=value, such as "size=0.50".
            if (compositeName.Length == 0)
                return string.Format("{0:F2}", _membership);
            return string.Format("{0}={1:F2}", compositeName, _membership);
        }

        public override Tag CreateReferenceCopy()
        {
            return new MembershipTag(this.TagCore, this.Membership);
        }

    }
}
