using System;
using System.IO;
using System.Xml;

namespace Charity
{
    public class TagClass : TagCore
    {
        //Tag type indicates what kind of thing a tag is, but what things a token is used for a loosly (all 4 token flavors are language information)
        //A truth tag is an informational tag that never joins other rule types
        //A choice aggregates other tags that may be chosen in certain ways.
        //An abstraction processor combines several tags to create a new abstraction tag.
        public TagTypeEnum TagType { get; set; }

        //TagFocus nails down the universe where the tag lives.
        //Tag slot rule parts only allow zero or more especified TagTypes to populate them.
        public TagFocusEnum TagFocus { get; set; }

        //Does the tag have a built in value?
        public bool SupportsValue { get; set; }

        //Does the tag have a built in relation?
        public bool SupportsRelation { get; set; }

        //Does the tag have a built in link?
        public bool SupportsLink { get; set; }

        //Does the tag act as a membership class?
        public bool SupportsMembership { get; set; }

        //Are the branches noninstance semsig branches assignable?
        public bool AreBranchesAssignable { get; set; }

        //The relation class of this tag, used when it supports a relation.
        public TagRelationClassEnum TagRelationClass { get; set; }

        //Does this tag use a tag to reference something.
        public bool UsesReferences { get; set; }

        //Does this tag support value, relation, link or membership?
        public bool SupportsCompound
        {
            // True when at least one of the four support flags is set.
            get { return SupportsValue | SupportsRelation | SupportsLink | SupportsMembership; }
        }

        //Constructor
        public TagClass()
        {
            // A tag class is its own core and its own class, so code reaching TagCore or TagClass
            // from any tag gets a usable value here.
            this.TagCore = this;
            this.TagClass = this;

            SupportsMembership = false;
            SupportsValue = false;
            SupportsRelation = false;
            SupportsLink = false;
            IsExclusive = false;
            AreBranchesAssignable = false;
        }

        public bool HasFocus(TagFocusEnum targetTagFocus)
        {
            //Here we test to see if the targetTagFocus bit is in the TagFocus for this tag.
            if ((this.TagFocus & targetTagFocus) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks a backslash-separated path, adding one nested tag per part under the previous one,
        /// and returns the deepest tag. Only the last part uses leafTagCore when one is given.
        /// </summary>
        public TagCore AddCompositeTag(string headlessCompositeTagName, TagCore leafTagCore)
        {
            TagCore newTag = null;
            // A name with no backslash yields one part, so a single child is added directly under
            // this tag.
            string[] tagParts = headlessCompositeTagName.Split('\\');
            TagCore parentTag = this;

            for (int i = 0; i < tagParts.Length; ++i)
            {
                string partialName = tagParts[i];

                if (leafTagCore != null && i == tagParts.Length - 1)
                {
                    // The leaf is named with its class name, a colon and the whole path, so
                    // "A\B\C" under a leaf class "L" gives "L:A\B\C" rather than "C".
                    string realName = string.Format("{0}:{1}", leafTagCore.TagClass.Name, headlessCompositeTagName);
                    newTag = parentTag.AddTagCore(leafTagCore, realName);
                }
                else
                {
                    newTag = parentTag.AddTagCore(partialName);
                }

                // Each new tag becomes the parent of the next part, which builds the nesting.
                parentTag = newTag;
            }

            return newTag;
        }

        public TagCore AddCompositeTag(string headlessCompositeTagName)
        {
            return this.AddCompositeTag(headlessCompositeTagName, null);
        }

        /// <summary>
        /// Field order here must match LoadFromBinary exactly, since the stream carries no field
        /// names.
        /// </summary>
        public override void SaveToBinary(BinaryWriter bw, int version)
        {
            bw.Write(FullName);
            bw.Write((int)TagFocus);
            bw.Write((int)TagType);
            bw.Write(SupportsValue);
            bw.Write(SupportsRelation);
            // The relation class is written only when a relation is supported, so readers must
            // test the same flag before reading it.
            if(SupportsRelation)
            {
                bw.Write((int)TagRelationClass);
            }
            bw.Write(SupportsLink);
            bw.Write(SupportsMembership);
            bw.Write(UsesReferences);
            bw.Write(AreBranchesAssignable);

            SaveGutsToBinary(bw, version);
        }

        public override void LoadFromBinary(BinaryReader br, int version)
        {
            FullName = br.ReadString();
            TagFocus = (TagFocusEnum)br.ReadInt32();
            TagType = (TagTypeEnum)br.ReadInt32();
            SupportsValue = br.ReadBoolean();
            SupportsRelation = br.ReadBoolean();
            // The relation class is read only when SupportsRelation was just read as true,
            // mirroring SaveToBinary; reading it unconditionally would shift every later field.
            if (SupportsRelation)
            {
                TagRelationClass = (TagRelationClassEnum)br.ReadInt32();
            }
            SupportsLink = br.ReadBoolean();
            SupportsMembership = br.ReadBoolean();
            UsesReferences = br.ReadBoolean();
            AreBranchesAssignable = br.ReadBoolean();

            LoadGutsFromBinary(br, version);

            //We can't call AddTagCore on ourself because that will call back to 
            //the concrete version of CreateTagCore causing us to blow out.
            TagBoss.Instance.AddTagCore(this.TagCore);
        }

        public void SaveToXML(XmlWriter xw)
        {
            xw.WriteStartElement("TagClass");
            xw.WriteAttributeString("CompositeName", GetCompositeName());
            xw.WriteAttributeString("Focus", TagFocus.ToString());
            xw.WriteAttributeString("Type", TagType.ToString());
            if (SupportsValue)
            {
                xw.WriteAttributeString("Value", SupportsValue.ToString());
            }
            if(SupportsRelation)
            {
                xw.WriteAttributeString("Relation", SupportsRelation.ToString());
                xw.WriteAttributeString("RelationClass", TagRelationClass.ToString());
            }
            if(SupportsLink)
            {
                xw.WriteAttributeString("Link", SupportsLink.ToString());
            }
            if(SupportsMembership)
            {
                xw.WriteAttributeString("Membership", SupportsMembership.ToString());
            }
            if(UsesReferences)
            {
                xw.WriteAttributeString("UsesReferences", UsesReferences.ToString());
            }

            SaveGutsToXML(xw);

            // Attributes must be written before any child element, so this stays ahead of the
            // names and children below.
            xw.WriteAttributeString("AreBranchesAssignable", this.AreBranchesAssignable.ToString());

            //Write out the names
            if (FullNameList != null && FullNameList.Count > 0)
            {
                foreach (TextInLanguage fullname in FullNameList)
                {
                    fullname.SaveToXML(xw);
                }

            }

            //Write out the children
            if (this.ChildCount > 0)
            {
                foreach (TagCore tagCore in ChildList)
                {
                    tagCore.SaveToXML(xw, this, null);
                }

            }

            //<TagClass>
            xw.WriteEndElement();
        }

        static public void LoadFromXML(XmlNode node)
        {
            // The tag is created through the boss by its composite name before any attribute is
            // applied, so the flags below land on that instance.
            TagClass tagClass = (TagClass)TagBoss.Instance.CreateTagCore(node.Attributes["CompositeName"].Value, TagTypeEnum.Generic);

            foreach (XmlAttribute xmlAttribute in node.Attributes)
            {
                switch (xmlAttribute.Name)
                {
                    case "Focus":
                        tagClass.TagFocus = (TagFocusEnum)Enum.Parse(typeof(TagFocusEnum), xmlAttribute.Value);
                        break;
                    case "Type":
                        tagClass.TagType = (TagTypeEnum)Enum.Parse(typeof(TagTypeEnum), xmlAttribute.Value);
                        break;
                    case "Value":
                        tagClass.SupportsValue = Convert.ToBoolean(xmlAttribute.Value);
                        break;
                    case "Relation":
                        tagClass.SupportsRelation = Convert.ToBoolean(xmlAttribute.Value);
                        break;
                    case "RelationClass":
                        tagClass.TagRelationClass = (TagRelationClassEnum)Enum.Parse(typeof(TagRelationClassEnum), xmlAttribute.Value);
                        break;
                    // "Token" is read the same as "Link", so either attribute sets SupportsLink.
                    case "Token":
                    case "Link":
                        tagClass.SupportsLink = Convert.ToBoolean(xmlAttribute.Value);
                        break;
                    case "Membership":
                        tagClass.SupportsMembership = Convert.ToBoolean(xmlAttribute.Value);
                        break;
                    case "AreBranchesAssignable":
                        tagClass.AreBranchesAssignable = Convert.ToBoolean(xmlAttribute.Value);
                        break;
                    case "UsesReferences":
                        tagClass.UsesReferences = Convert.ToBoolean(xmlAttribute.Value);
                        break;
                    case "CompositeName":
                        // already got this as an arg to the boss
                        break;
                    // Attributes not named above are handed to the base loader.
                    default:
                        tagClass.LoadGutsFromXML(xmlAttribute);
                        break;
                }
            }

            // Only direct "Name" children are read; names in nested tags are left to their own
            // loaders.
            foreach (XmlNode fullNameNode in node.SelectNodes("Name"))
            {
                TextInLanguage textInLanguage = TextInLanguage.LoadFromXML(fullNameNode);
                tagClass.AddFullName(textInLanguage);
            }

            //Get the whole nest of this tag and all subtags
            foreach (XmlNode tagNode in node.SelectNodes("TagCore"))
            {
                TagCore.LoadFromXML(tagNode);
            }
        }
    }
}
