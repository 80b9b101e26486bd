using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.Themes
{
	#region Classes Overridden in Theme

	public abstract class ThemeClass
	{
		protected Theme _theme;
		protected Type _objectType;
		protected string _name;
		protected bool _supportsStyleSet;

		protected List<Group> _groupList;
		protected GroupCollection _groups;
		protected DfltSubClass _dfltSubClass;

		/// <summary>
		/// Parts drawn by this class's subclasses.
		/// </summary>
		protected List<ThemePart> _partList;
		protected ThemeIndexCollection<ThemePart> _parts;

		public Theme Theme { get { return _theme; } }
		public Type ObjectType { get { return _objectType; } }
		public string Name { get { return _name; } }
		public bool SupportsStyleSet { get { return _supportsStyleSet; } }
		public GroupCollection Groups { get { return _groups; } }
		public ThemeIndexCollection<ThemePart> Parts { get { return _parts; } }

		public virtual ThemeSubClassGroup[] EditGroups
		{
			get { return new ThemeSubClassGroup[] { ThemeSubClassGroup.Generic, ThemeSubClassGroup.User, ThemeSubClassGroup.System }; }
		}

		public virtual ThemeSubClassGroup[] EditSubGroups { get { return null; } }

		private ThemeClass() { }
		public ThemeClass(Theme theme, Type objectType, string name)
		{
			_theme = theme;
			_objectType = objectType;
			_name = name;
			_groupList = new List<Group>();
			_groups = new GroupCollection(this);
			_dfltSubClass = new DfltSubClass(this, "", new ThemeSubClassId());
			_partList = new List<ThemePart>();
			_parts = new ThemeIndexCollection<ThemePart>(_partList);

			// Create one group for each subclass group
			foreach (ThemeSubClassGroup place in Enum.GetValues(typeof(ThemeSubClassGroup)))
				_groupList.Add(new Group(this));
		}

		public static string GetSubClassGroupName(ThemeSubClassGroup group)
		{
			switch (group)
			{
				case ThemeSubClassGroup.System: return "System Styles";
				case ThemeSubClassGroup.User: return "Object Styles";
				case ThemeSubClassGroup.Generic: return "Theme Styles";
			}

			return "Unknown";
		}

		internal void UpdateCurVal()
		{
			for (int i = 0; i < _groupList.Count; i++)
				_groupList[i].UpdateCurVal();
		}

		/// <summary>
		/// Draw a part of a ThemeClass with its default style and default state.
		/// </summary>
		/// <param name="dc">The dc for the drawing operation.</param>
		/// <param name="rect">The rectangle used to draw the control within the available space.</param>
		public void Draw(AtomDC dc, Rectangle rect)
		{
			DrawSubClass(new ThemeSubClassId(), dc, rect, ControlState.Normal);
		}

		/// <summary>
		/// Draw a part of a ThemeClass with its default style and specified state.
		/// </summary>
		/// <param name="dc">The dc for the drawing operation.</param>
		/// <param name="rect">The rectangle used to draw the control with the available space.</param>
		/// <param name="state">The ControlState, used determines how to draw parts.</param>
		public void Draw(AtomDC dc, Rectangle rect, ControlState state)
		{
			DrawSubClass(new ThemeSubClassId(), dc, rect, state);
		}

		/// <summary>
		/// Draw a part of a ThemeClass with its specified style and default state.
		/// </summary>
		/// <param name="id">The id of ThemeSubClass to use.</param>
		/// <param name="dc">The dc for the drawing operation.</param>
		/// <param name="rect">The rectangle used to draw the control with the available space.</param>
		public void DrawSubClass(ThemeSubClassId id, AtomDC dc, Rectangle rect)
		{
			DrawSubClass(id, dc, rect, ControlState.Normal);
		}

		/// <summary>
		/// Draw a part of a ThemeClass with its specified style and specified state.
		/// </summary>
		/// <param name="id">The id of ThemeSubClass to use.</param>
		/// <param name="dc">The dc for the drawing operation.</param>
		/// <param name="rect">The rectangle used to draw the control with the available space.</param>
		/// <param name="state">The ControlState, used determines how to draw parts.</param>
		public void DrawSubClass(ThemeSubClassId id, AtomDC dc, Rectangle rect, ControlState state)
		{
			// A null subclass draws the unknown-shape marker instead of throwing.
			ThemeSubClass subClass = GetSubClass(id);
			if (subClass == null)
				ThemeHelper.DrawUnknownShape(dc.Graphics, rect);
			else
				subClass.Draw(dc, rect, state);
		}

		/// <summary>
		/// Resolution falls back step by step: the requested group, then lower-numbered groups
		/// until one has sub-groups, then sub-group 0 and subclass 0, and finally the class
		/// default.
		/// </summary>
		public virtual ThemeSubClass GetSubClass(ThemeSubClassId id)
		{
			// Find the sub group
			int idx = (int)id.Group;
			Group grp = null;
			for (; idx >= 0; idx--)
			{
				grp = Groups[(ThemeSubClassGroup)idx];
				if (grp != null && grp.SubGroups.Count > 0)
					break;
			}

			// Try to find the sub class
			if (grp != null)
			{
				SubGroup subGrp = grp.SubGroups[id.SubGroupId];
				if (subGrp != null)
				{
					ThemeSubClass subClass = subGrp.SubClasses[id.SubClassId];
					if (subClass != null)
						return subClass;
				}
			}

			return _dfltSubClass;
		}

		protected void AddSubClass(ThemeSubClass subClass) { this.AddSubClass(subClass, false); }
		/// <summary>
		/// Sub-groups are created on demand; displayGroup applies only when this call creates the
		/// sub-group.
		/// </summary>
		protected void AddSubClass(ThemeSubClass subClass, bool displayGroup)
		{
			if (subClass == null)
				return;

			ThemeSubClassId id = subClass.Id;
			Group group = Groups[id.Group];
			if (group != null)
			{
				SubGroup subGroup;
				if (group.SubGroups.Exists(id.SubGroupId))
					subGroup = group.SubGroups[id.SubGroupId];
				else
				{
					subGroup = new SubGroup(group, displayGroup);
					group.SubGroups.Add(id.SubGroupId, subGroup);
				}

				if (subGroup != null)
				{
					if (subGroup.SubClasses.Exists(id.SubClassId))
						throw new ArgumentException("SubClass ID: '" + id.SubClassId + " already exists int Group: " + id.Group + " SubGroup: " + id.SubGroupId);

					subGroup.SubClasses.Add(id.SubClassId, subClass);
				}
			}
		}

		#region GroupCollection class

		public class GroupCollection
		{
			private ThemeClass _owner;

			private GroupCollection() { }
			internal GroupCollection(ThemeClass owner) { _owner = owner; }

			public int Count { get { return _owner._groupList.Count; } }

			public Group this[ThemeSubClassGroup group]
			{
				get
				{
					// Classes supporting style sets share one Generic group owned by the theme, so
					// subclasses added there are visible to all such classes.
					if (_owner._supportsStyleSet && group == ThemeSubClassGroup.Generic)
						return _owner._theme.SubClassGroup;

					int idx = (int)group;
					if (idx >= _owner._groupList.Count)
						return null;

					return _owner._groupList[idx];
				}
			}
		}

		#endregion

		#region Group Class

		public class Group
		{
			private ThemeClass _owner;

			protected Dictionary<int, SubGroup> _subGroupList;
			protected SubGroupCollection _subGroups;

			public SubGroupCollection SubGroups { get { return _subGroups; } }

			private Group() { }
			internal Group(ThemeClass owner)
			{
				_owner = owner;
				_subGroupList = new Dictionary<int, SubGroup>();
				_subGroups = new SubGroupCollection(this);
			}

			internal void UpdateCurVal()
			{
				foreach (KeyValuePair<int, SubGroup> kvp in _subGroupList)
					kvp.Value.UpdateCurVal();
			}

			public class SubGroupCollection
			{
				private Group _owner;

				private SubGroupCollection() { }
				internal SubGroupCollection(Group owner) { _owner = owner; }

				public int Count { get { return _owner._subGroupList.Count; } }

				public System.Collections.IEnumerator GetEnumerator()
				{
					 return _owner._subGroupList.Values.GetEnumerator();
				}

				public bool Exists(int subGroupId)
				{
					return _owner._subGroupList.ContainsKey(subGroupId);
				}

				public SubGroup this[int subGroupId]
				{
					get 
					{
						SubGroup subGroup;
						if (_owner._subGroupList.TryGetValue(subGroupId, out subGroup))
							return subGroup;

						// An unknown id falls back to id 0, so callers cannot tell a miss from a
						// real entry without calling Exists.
						if (_owner._subGroupList.TryGetValue(0, out subGroup))
							return subGroup;

						return null;
					}
				}

				internal void Add(int subGroupId, SubGroup subGroup)
				{
					_owner._subGroupList.Add(subGroupId, subGroup);
				}
			}
		}

		#endregion

		#region SubGroup Class

		public class SubGroup
		{
			private Group _owner;
			private Dictionary<int, ThemeSubClass> _subClassList;
			protected SubClassCollection _subClasses;
			protected bool _displayGroup;

			public SubClassCollection SubClasses { get { return _subClasses; } }
			public bool DisplayGroup { get { return _displayGroup; } }

			private SubGroup() { }
			internal SubGroup(Group owner) : this(owner, false) { }
			internal SubGroup(Group owner, bool displayGroup)
			{
				_owner = owner;
				_displayGroup = displayGroup;
				_subClassList = new Dictionary<int, ThemeSubClass>();
				_subClasses = new SubClassCollection(this);
			}

			internal void UpdateCurVal()
			{
				foreach (KeyValuePair<int, ThemeSubClass> kvp in _subClassList)
					kvp.Value.UpdateCurVal();
			}

			public class SubClassCollection
			{
				private SubGroup _owner;

				private SubClassCollection() { }
				internal SubClassCollection(SubGroup owner) { _owner = owner; }

				public int Count { get { return _owner._subClassList.Count; } }

				public System.Collections.IEnumerator GetEnumerator()
				{
					 return _owner._subClassList.Values.GetEnumerator();
				}

				public bool Exists(int subClassId)
				{
					return _owner._subClassList.ContainsKey(subClassId);
				}

				public ThemeSubClass this[int subClassId]
				{
					get 
					{
						ThemeSubClass subClass;
						if (_owner._subClassList.TryGetValue(subClassId, out subClass))
							return subClass;

						if (_owner._subClassList.TryGetValue(0, out subClass))
							return subClass;

						return null;
					}
				}

				internal void Add(int subClassId, ThemeSubClass subClass)
				{
					_owner._subClassList.Add(subClassId, subClass);
					// Registering also re-parents the subclass to this sub-group.
					subClass._owner = _owner;
				}
			}
		}

		#endregion

		public class DfltSubClass : ThemeSubClass
		{
			public DfltSubClass(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id) { }
		}
	}

	#endregion
}
