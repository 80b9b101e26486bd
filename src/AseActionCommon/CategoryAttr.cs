using System;

namespace PelteMex.AseActionCommon
{
	/// <summary>
	/// Gives an ActionCategory value its display-name resource key and the group it is listed
	/// under.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class CategoryAttr : Attribute
	{
		public CategoryAttr(string nameKey, CategoryGroup group)
		{
			NameKey = nameKey;
			Group = group;
		}

		public string NameKey { get; private set; }
		public CategoryGroup Group { get; private set; }
	}
}
