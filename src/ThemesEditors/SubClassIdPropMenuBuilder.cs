/*
 * Builds the drop-down for choosing a theme sub-class id: a picker over the given groups and, when
 * a group in _subGroups has sub-groups in the class, one Additional Styles submenu run by a nested
 * builder of the same type. Selections from either level overwrite the SubClassId of the held
 * reference, report it and close the menu; the nested builder's close does nothing because its
 * host is a ThemePropMenuItem.
 */
using System.Windows.Forms;

using PelteMex.ThemeEditors;

using PelteMex.Themes;


namespace PelteMex.ThemesEditors
{
    public class SubClassIdPropMenuBuilder : ThemePropMenuBuilder
    {
        public SubClassIdPropMenuBuilder(int Id, object value, ThemeSubClassGroup[] groups, ThemeSubClassGroup[] subGroups)
                : base(Id)
        {
            if (value != null)
            {
                _newVal = (ThemeSubClassIdRef)value;
            }
            _groups = groups;
            _subGroups = subGroups;
        }

        public SubClassIdPropMenuBuilder(int Id, object value, Theme theme, Theme.Class classType, ThemeSubClassGroup[] groups, ThemeSubClassGroup[] subGroups)
                : base(Id)
        {
            if (value != null)
            {
                _newVal = (ThemeSubClassIdRef)value;
            }
            else
            {
                // With no value, the reference is built from the given theme and class with a new
                // sub-class id.
                _newVal = new ThemeSubClassIdRef(theme, classType, new ThemeSubClassId());
            }
            _groups = groups;
            _subGroups = subGroups;
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            ThemeClass themeClass = _newVal.Theme.Classes[_newVal.ClassType];
            // If the theme has no class for this type, the menu gets no items at all.
            if (themeClass == null)
                return;

            ThemeSubClassPickerToolStripItem picker = new ThemeSubClassPickerToolStripItem(menu.CreateGraphics(), _newVal.Theme, _newVal.Theme.Classes[_newVal.ClassType], _groups);
            picker.ItemSelected += new ThemeSubClassPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);

            menu.Items.Add(picker);

            if (_subGroups != null)
            {
                foreach (ThemeSubClassGroup group in _subGroups)
                {
                    if (themeClass.Groups[group].SubGroups.Count > 0)
                    {
                        // The nested builder takes _subGroups as its groups and null sub-groups,
                        // so nesting stops after one level; the return keeps it to a single
                        // Additional Styles item even when several groups qualify.
                        ThemePropMenuItem item = new ThemePropMenuItem("Additional Styles", null, new SubClassIdPropMenuBuilder(0, _newVal, _subGroups, null));
                        item.ItemSelected += new ThemePropMenuItem.ItemSelectedEvent(subItem_ItemSelected);
                        menu.Items.Add(item);
                        return;
                    }
                }
            }
        }

        private void subItem_ItemSelected(int Id, object value)
        {
            // Only the SubClassId is taken from the submenu's reported reference; the theme and
            // class stay as held here.
            _newVal.SubClassId = ((ThemeSubClassIdRef)value).SubClassId;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private void picker_ItemSelected(ThemeSubClassId id)
        {
            _newVal.SubClassId = id;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private ThemeSubClassIdRef _newVal;
        private ThemeSubClassGroup[] _groups;
        private ThemeSubClassGroup[] _subGroups;
    }
}
