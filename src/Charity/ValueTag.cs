using System;
using System.ComponentModel;

namespace Charity
{
	public class ValueTag : Tag
	{
		protected string _value;
		[Browsable(false)]
		public override bool IsOutdated { get; set; }

		public override string Value
		{
			get
			{
				return (this._value);
			}
			set
			{
				this._value = value;
			}
		}

		[Browsable(false)]
		public override TagFlavorEnum TagFlavor
		{
			get
			{
				return TagFlavorEnum.Value;
			}
		}

		public ValueTag(TagCore tagCore, string value)
		{
			this.TagCore = tagCore;
			this.Value = value;

			// When you create one of these, if the tagcore specifies add it to the dictionary, add it.
			// NOTE: This allows for a POSSIBLE parentized value, which we don't use yet.
			if ((tagCore.UseValueDictionary) && (!tagCore.IsLegacyLabel))
			{
				tagCore.AddValueToDictionary(value);
			}
		}

		public override string GetExtendedName(TagCore limitTagCore, TagNameTypeEnum nameType)
		{
			string tagCoreText = this.TagCore.GetCompositeName(limitTagCore, nameType);
			// An empty core name yields just the value; otherwise the result is "name=value".
			if (tagCoreText.Length == 0)
			{
				return String.Format("{0}", this._value);
			}
			else
			{
				return String.Format("{0}={1}", tagCoreText, this._value);
			}
		}

		// This method exists so that we can clone the tag, outdated it and then update.
		public override Tag CreateReferenceCopy()
		{
			return new ValueTag(this.TagCore, this.Value);
		}
	}
}
