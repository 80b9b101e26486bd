/*
 * Holds a pane entry's grouping, order and editor type, and orders descriptors by Group, then
 * SubGroup, then Index; PropertyGroupDescriptor pairs a group number with a name.
 */
using System;

namespace PelteMex.WinControls
{
	public class PropertyGroupDescriptor
	{
		public const int GenericGroupId = int.MaxValue;

		public string Name;
		public int Group;
		public PropertyGroupDescriptor(int group, string name)
		{
			Group = group;
			Name = name;
		}
	}

	public class PropertyDescriptor
	{
		public int Group;
		public int SubGroup;
		public int Index;
		public string DisplayName;
		public Type EditorType;
		public int ParentPropertyType;
		public int SubEditorId;

		public PropertyConstraint Constraint;

		public PropertyDescriptor(int group, int subGroup, int index, string displayName, Type editorType, int parentPropertyType, int subEditorId, PropertyConstraint constraint)
		{
			Group = group;
			SubGroup = subGroup;
			Index = index;
			DisplayName = displayName;
			EditorType = editorType;
			ParentPropertyType = parentPropertyType;
			SubEditorId = subEditorId;
			Constraint = constraint;
		}	
			
		public bool HasConstraint(PropertyConstraint constraint)
		{
			// True when any flag in the argument is also set in Constraint, so a combined argument
			// matches if one of its flags is present.
			if ((this.Constraint & constraint) != 0)
                        return true;

			return false;
		}

		//Comparer
		public static int Compare(PropertyDescriptor item1, PropertyDescriptor item2)
		{
			// A null descriptor sorts before any non-null one; two nulls are equal.
			if (item1 == null) {
				if (item2 == null) {
					return 0;
				} else {
					return -1;
				}
			}
			else if (item2 == null) {
				return 1;
			}

			// Group decides first; SubGroup and Index only break ties, so Group 1 with Index 9
			// sorts before Group 2 with Index 0.
			if (item1.Group < item2.Group)
				return -1;
			else if (item1.Group > item2.Group)
				return 1;

			if (item1.SubGroup < item2.SubGroup)
				return -1;
			else if (item1.SubGroup > item2.SubGroup)
				return 1;

			if (item1.Index < item2.Index)
				return -1;
			else if (item1.Index > item2.Index)
				return 1;

			return 0;
		}
	}
}
