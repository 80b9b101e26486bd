using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace Charity
{
	// This just bundles a text label with its language.
	// Therefore, we can have items like: "en-US" : "horse (noun)"
	//                                    "aro-US" : "dubby (nuun)"
	public class TextInLanguage
	{
		public string IsoLanguageName { get; set; }
		public string CompositeLabel { get; set; }

		public TextInLanguage(string isoLanguageName, string compositeLabel)
		{
			this.IsoLanguageName = isoLanguageName;
			this.CompositeLabel = compositeLabel;
		}

		// Called by ConceptBoss loading to add a bunch of "labels" for just one language.
		// It's just convenient, that's all, it's not really required.
		public void AddLabel(string label)
		{
			// Trim first so that whitespace-only input counts as empty and no blank segment enters
			// the "@@@"-joined list.
			label = label.Trim();
			if (label.Length == 0)
			{
				return;
			}

			if (string.IsNullOrEmpty(this.CompositeLabel))
			{
				this.CompositeLabel = label;
				return;
			}

			// For convenience in tags, it's possible that this method will be called multiple times
			// that may be overkill, so just add them if that's the case.
			// NOTE: This could cause forward compatibility problems, if for whatever reason, we wanted
			// to let duplicates in the list, but we generally don't.  If it becomes a problem,
			// we could use a specialized token flag.
			if (!this.CompositeLabel.Contains(label))
			{
				this.CompositeLabel = string.Format("{0}@@@{1}", this.CompositeLabel, label);
				return;
			}

			// We need to check each individual label to make sure that we're not adding a duplicate.
			// So we have to split and compare.
			int foundLabelIndex = System.Array.IndexOf<string>(this.CompositeLabel.Split(new string[] { "@@@" }, System.StringSplitOptions.RemoveEmptyEntries), label);
			if (foundLabelIndex >= 0)
			{
				return;
			}
			this.CompositeLabel = string.Format("{0}@@@{1}", this.CompositeLabel, label);
		}

		/// <summary>
		/// Exact-language match wins, then the fallback language. A null or empty list, or no match
		/// for either language, always gives "" and never null.
		/// </summary>
		public static string GetLabel(List<TextInLanguage> FullNameList, string isoLanguageName,
										string fallbackIsoLanguageName)
		{
			if ((FullNameList == null) || (FullNameList.Count == 0))
			{
				return "";
			}


			foreach (TextInLanguage text in FullNameList)
			{
				if (text.IsoLanguageName == isoLanguageName)
				{
					return text.CompositeLabel;
				}
			}

			if (string.IsNullOrEmpty(fallbackIsoLanguageName))
			{
				return "";
			}

			foreach (TextInLanguage text in FullNameList)
			{
				if (text.IsoLanguageName == fallbackIsoLanguageName)
				{
					return text.CompositeLabel;
				}
			}

			return "";
		}

		// This is here only because Pro terminology uses the Label tag instead of Value...
		public void SaveToCharityXML(XmlWriter xw)
		{
			xw.WriteStartElement("Tag");
			xw.WriteAttributeString("Name", string.Format("Legacy:Label\\{0}", this.IsoLanguageName));
			xw.WriteAttributeString("Value", this.CompositeLabel);
			xw.WriteEndElement();
		}

		public void SaveToXML(XmlWriter xw)
		{
			xw.WriteStartElement("Name");
			xw.WriteAttributeString("Language", this.IsoLanguageName);
			xw.WriteAttributeString("Label", this.CompositeLabel);
			xw.WriteEndElement();
		}

		public static TextInLanguage LoadFromXML(XmlNode node)
		{
			// These placeholder values survive whenever the node lacks a Language or Label
			// attribute.
			TextInLanguage text = new TextInLanguage("en-US", "test");
			foreach (XmlAttribute att in node.Attributes)
			{
				switch (att.Name)
				{
					case "Language":
						text.IsoLanguageName = att.Value;
						break;
					case "Label":
						text.CompositeLabel = att.Value;
						break;
					default:
						break;
				}
			}
			return text;
		}

		/// <summary>
		/// Order is label first, then language. LoadFromBinary reads in that same order, so change
		/// both together. The version is not used to select a layout.
		/// </summary>
		public void SaveToBinary(BinaryWriter bw, int version)
		{
			// LABEL
			bw.Write(this.CompositeLabel);
			// LANGUAGE
			bw.Write(this.IsoLanguageName);
		}

		public void LoadFromBinary(BinaryReader br, int version)
		{
			this.CompositeLabel = br.ReadString();
			this.IsoLanguageName = br.ReadString();
		}
	}
}
