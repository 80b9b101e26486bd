/*
 * Addresses a subclass by group, subgroup key and subclass key. The all-zero default is what
 * ThemeClass.Draw passes when no style is given.
 */
using PelteMex.Core;

namespace PelteMex.Themes
{
	#region ThemeSubClassId struct

	public struct ThemeSubClassId
	{
		public ThemeSubClassGroup Group;
		public int SubGroupId;
		public int SubClassId;

		public ThemeSubClassId(ThemeSubClassGroup group, int subGroupId, int subClassId)
		{
			Group = group;
			SubGroupId = subGroupId;
			SubClassId = subClassId;
		}
	}

	#endregion
}
