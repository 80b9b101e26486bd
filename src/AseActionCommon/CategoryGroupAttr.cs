using System;

namespace PelteMex.AseActionCommon
{
	/// <summary>
	/// Gives a CategoryGroup value its display-name resource key.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class CategoryGroupAttr : Attribute
	{
		public CategoryGroupAttr(string nameKey)
		{
			NameKey = nameKey;
		}

		public string NameKey { get; private set; }
	}
}
