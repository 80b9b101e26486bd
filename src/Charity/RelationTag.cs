/*
 * Defines a tag that pairs a TagCore with one relation kind, plus static rules about relations.
 * Instances report the Relation flavor whatever their relation, build a display name from the
 * core's composite name and the relation, and copy themselves by reusing the same core and
 * relation. Three stateless helpers support relation checks: one tests a relation against a
 * relation class, one tests it against a token type, and one maps it to the relation seen from the
 * other end of the link.
 */
namespace Charity
{
    public class RelationTag : Tag
    {
        /// <summary>
        /// Backing store for TagRelation. GetExtendedName reads this field directly when the
        /// composite name is empty and uses the property otherwise; the two agree unless a subclass
        /// overrides TagRelation.
        /// </summary>
        protected TagRelationEnum _tagRelation;

        public override TagRelationEnum TagRelation
        {
            get { return _tagRelation; }
            set { _tagRelation = value; }
        }

        /// <summary>
        /// Fixed to Relation for every instance. There is no setter, so the flavor cannot drift
        /// from the class.
        /// </summary>
        public override TagFlavorEnum TagFlavor
        {
            get { return TagFlavorEnum.Relation; }
        }

        /// <summary>
        /// The relation is assigned through the overridable TagRelation property, which in this
        /// class writes it to _tagRelation.
        /// </summary>
        public RelationTag(TagCore tagCore, TagRelationEnum tagRelation)
        {
            this.TagCore = tagCore;
            this.TagRelation = tagRelation;
        }

        /// <summary>
        /// The composite name is limited by limitTagCore and nameType. For example, a composite
        /// name of "animal" with KindOf gives "animal (KindOf)". An empty composite name gives just
        /// "KindOf", with no empty parentheses.
        /// </summary>
        public override string GetExtendedName(TagCore limitTagCore, TagNameTypeEnum nameType)
        {
            string compositeName = this.TagCore.GetCompositeName(limitTagCore, nameType);
            if (compositeName.Length == 0)
                return string.Format("{0}", _tagRelation);
            return string.Format("{0} ({1})", compositeName, this.TagRelation);
        }

        /// <summary>
        /// The copy reuses the same TagCore value and relation and builds no new core, which is
        /// what distinguishes it as a reference copy.
        /// </summary>
        public override Tag CreateReferenceCopy()
        {
            return new RelationTag(this.TagCore, this.TagRelation);
        }


        /// <summary>
        /// Categorical excludes the symbol-variant, synonym-style and inflection relations; every
        /// class other than Categorical accepts all relations.
        /// </summary>
        static public bool IsRelationCompatibleWithRelationClass(TagRelationEnum tagRelation, TagRelationClassEnum tagRelationClass)
        {
            // Any is tested first, so it accepts every relation before the Categorical list is
            // reached.
            if (tagRelationClass == TagRelationClassEnum.Any)
                return true;

            // Example: KindOf and HasMeasure hit the listed cases and return true, while Synonym,
            // PluralOf, TenseOf and every variant relation fall to default and return false.
            if (tagRelationClass == TagRelationClassEnum.Categorical)
            {
                switch (tagRelation)
                {
                    case TagRelationEnum.None:
                    case TagRelationEnum.Unknown:
                    case TagRelationEnum.KindOf:
                    case TagRelationEnum.SymbolOf:
                    case TagRelationEnum.PartOf:
                    case TagRelationEnum.InstanceOf:
                    case TagRelationEnum.MemberOf:
                    case TagRelationEnum.DoneBy:
                    case TagRelationEnum.DoneIn:
                    case TagRelationEnum.UsedBy:
                    case TagRelationEnum.UsedIn:
                    case TagRelationEnum.FoundIn:
                    case TagRelationEnum.RelatedTo:
                    case TagRelationEnum.AttributeOf:
                    case TagRelationEnum.MeasureOf:
                    case TagRelationEnum.Is:
                    case TagRelationEnum.HasKind:
                    case TagRelationEnum.HasSymbol:
                    case TagRelationEnum.HasPart:
                    case TagRelationEnum.HasInstance:
                    case TagRelationEnum.HasMember:
                    case TagRelationEnum.Does:
                    case TagRelationEnum.HasDoneIn:
                    case TagRelationEnum.Uses:
                    case TagRelationEnum.HasUsedIn:
                    case TagRelationEnum.HasFoundIn:
                    case TagRelationEnum.HasAttribute:
                    case TagRelationEnum.HasMeasure:
                        return true;
                    default:
                        return false;
                }
            }

            // Reached for every class that is neither Any nor Categorical.
            return true;
        }

        static public bool IsRelationCompatibleWithToken(TagRelationEnum tagRelation, TokenTypeEnum tokenType)
        {
            // None and Unknown fit any token. Relations between meanings need a sense token and
            // variant relations a symbol token; Unknown token types pass both. Relations not
            // listed here are accepted for any token.
            switch (tagRelation)
            {
                case TagRelationEnum.None:
                case TagRelationEnum.Unknown:
                    return true;
                // Sense Relations:
                case TagRelationEnum.KindOf:
                case TagRelationEnum.SymbolOf:
                case TagRelationEnum.PartOf:
                case TagRelationEnum.InstanceOf:
                case TagRelationEnum.MemberOf:
                case TagRelationEnum.DoneBy:
                case TagRelationEnum.DoneIn:
                case TagRelationEnum.UsedBy:
                case TagRelationEnum.UsedIn:
                case TagRelationEnum.FoundIn:
                case TagRelationEnum.RelatedTo:
                case TagRelationEnum.SimilarTo:
                case TagRelationEnum.SeeAlso:
                case TagRelationEnum.PluralOf:
                case TagRelationEnum.SingularOf:
                case TagRelationEnum.Synonym:
                case TagRelationEnum.Antonym:
                case TagRelationEnum.Pertainym:
                case TagRelationEnum.AttributeOf:
                case TagRelationEnum.MeasureOf:
                case TagRelationEnum.Is:
                case TagRelationEnum.HasKind:
                case TagRelationEnum.HasSymbol:
                case TagRelationEnum.HasPart:
                case TagRelationEnum.HasInstance:
                case TagRelationEnum.HasMember:
                case TagRelationEnum.Does:
                case TagRelationEnum.HasDoneIn:
                case TagRelationEnum.Uses:
                case TagRelationEnum.HasUsedIn:
                case TagRelationEnum.HasFoundIn:
                case TagRelationEnum.HasAttribute:
                case TagRelationEnum.HasMeasure:
                case TagRelationEnum.TenseOf:
                case TagRelationEnum.InfinitiveOf:
                    // Example: PartOf with a Symbol token returns false, and with a Sense or
                    // Unknown token returns true.
                    return tokenType == TokenTypeEnum.Sense || tokenType == TokenTypeEnum.Unknown;
                case TagRelationEnum.TetheredTo:
                case TagRelationEnum.FormVariant:
                case TagRelationEnum.SkinVariant:
                case TagRelationEnum.GenderVariant:
                case TagRelationEnum.AgeVariant:
                case TagRelationEnum.CultureVariant:
                case TagRelationEnum.LanguageVariant:
                case TagRelationEnum.LibraryVariant:
                case TagRelationEnum.Duplicate:
                    // Example: Duplicate with a Sense token returns false, and with a Symbol or
                    // Unknown token returns true.
                    return tokenType == TokenTypeEnum.Symbol || tokenType == TokenTypeEnum.Unknown;
            }
            return true;
        }

        /// <summary>
        /// Gives the relation seen from the other side, for example KindOf gives HasKind and back.
        /// Symmetric relations return themselves. Any relation without a listed pair gives Unknown,
        /// so a new relation must be added here to keep links two-way.
        /// </summary>
        static public TagRelationEnum GetReciprocalTagRelation(TagRelationEnum tagRelation)
        {
            // Each listed pair maps both ways, so applying this twice returns the starting
            // relation; for example, KindOf gives HasKind, which gives KindOf. Both members of
            // every pair fall in the same token group and on the same side of the Categorical
            // list. So a reciprocal passes the same compatibility checks as the relation it came
            // from.
            switch (tagRelation)
            {
                case TagRelationEnum.None:
                case TagRelationEnum.Unknown:
                    // None and Unknown map to themselves, so an unset relation stays unset on the
                    // other side.
                    return tagRelation;

                    // These can be their own reciprocal (well, they already are), or derived from their antonym:

                case TagRelationEnum.RelatedTo:
                case TagRelationEnum.SimilarTo:
                case TagRelationEnum.SeeAlso:
                case TagRelationEnum.Synonym:
                // Antonym returns itself: if A is the opposite of B, B is the opposite of A.
                case TagRelationEnum.Antonym:
                case TagRelationEnum.Pertainym:
                case TagRelationEnum.Is:
                    return tagRelation;

                // Variant, tether and duplicate links read the same from either end, so each
                // returns itself. All of them are in the symbol-token group.
                case TagRelationEnum.TetheredTo:
                case TagRelationEnum.FormVariant:
                case TagRelationEnum.SkinVariant:
                case TagRelationEnum.GenderVariant:
                case TagRelationEnum.AgeVariant:
                case TagRelationEnum.CultureVariant:
                case TagRelationEnum.LanguageVariant:
                case TagRelationEnum.LibraryVariant:
                case TagRelationEnum.Duplicate:
                    return tagRelation;

                case TagRelationEnum.KindOf:
                    return TagRelationEnum.HasKind;

                case TagRelationEnum.HasKind:
                    return TagRelationEnum.KindOf;

                case TagRelationEnum.PartOf:
                    return TagRelationEnum.HasPart;

                case TagRelationEnum.HasPart:
                    return TagRelationEnum.PartOf;

                case TagRelationEnum.InstanceOf:
                    return TagRelationEnum.HasInstance;

                case TagRelationEnum.HasInstance:
                    return TagRelationEnum.InstanceOf;

                // SymbolOf and its reciprocal HasSymbol are both in the Categorical list.
                case TagRelationEnum.SymbolOf:
                    return TagRelationEnum.HasSymbol;

                case TagRelationEnum.HasSymbol:
                    return TagRelationEnum.SymbolOf;

                // Plural/singular and tense/infinitive are sense-token pairs that are outside the
                // Categorical list.
                case TagRelationEnum.PluralOf:
                    return TagRelationEnum.SingularOf;

                case TagRelationEnum.SingularOf:
                    return TagRelationEnum.PluralOf;

                case TagRelationEnum.TenseOf:
                    return TagRelationEnum.InfinitiveOf;

                case TagRelationEnum.InfinitiveOf:
                    return TagRelationEnum.TenseOf;

                case TagRelationEnum.MemberOf:
                    return TagRelationEnum.HasMember;

                case TagRelationEnum.HasMember:
                    return TagRelationEnum.MemberOf;

                case TagRelationEnum.DoneBy:
                    return TagRelationEnum.Does;

                case TagRelationEnum.Does:
                    return TagRelationEnum.DoneBy;

                case TagRelationEnum.DoneIn:
                    return TagRelationEnum.HasDoneIn;

                case TagRelationEnum.HasDoneIn:
                    return TagRelationEnum.DoneIn;

                case TagRelationEnum.UsedBy:
                    return TagRelationEnum.Uses;

                case TagRelationEnum.Uses:
                    return TagRelationEnum.UsedBy;

                case TagRelationEnum.UsedIn:
                    return TagRelationEnum.HasUsedIn;

                case TagRelationEnum.HasUsedIn:
                    return TagRelationEnum.UsedIn;

                case TagRelationEnum.FoundIn:
                    return TagRelationEnum.HasFoundIn;

                case TagRelationEnum.HasFoundIn:
                    return TagRelationEnum.FoundIn;

                case TagRelationEnum.AttributeOf:
                    return TagRelationEnum.HasAttribute;

                case TagRelationEnum.HasAttribute:
                    return TagRelationEnum.AttributeOf;

                case TagRelationEnum.MeasureOf:
                    return TagRelationEnum.HasMeasure;

                case TagRelationEnum.HasMeasure:
                    return TagRelationEnum.MeasureOf;
            }

            // The Unknown fallback passes IsRelationCompatibleWithToken for any token type and
            // passes the Categorical class check. An unpaired relation therefore yields a
            // reciprocal that those checks do not reject.
            return TagRelationEnum.Unknown;
        }
    }
}
