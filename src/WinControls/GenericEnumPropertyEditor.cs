/*
 * Fills the selection list with one entry per member of the property collection's enum Type, and
 * maps between enum values and DvComboBoxItem entries.
 */
using System;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
    public class GenericEnumPropertyEditor : GenericSelectionPropertyEditor
    {
        protected override void AddItems(PropertyCollection propertyCollection)
        {
            Array values = Enum.GetValues(propertyCollection.Type);
            string[] names = Enum.GetNames(propertyCollection.Type);
            // GetValues and GetNames list the members in the same order, so each index pairs a
            // display name with its value.
            for (int index = 0; index < names.Length; index++)
            {
                AddItem(TextConverter.DeCamelCase(names[index]), values.GetValue(index));
            }
        }

        protected override object InValue(object val)
        {
	        foreach (DvComboBoxItem item in this.Items)
	        {
	            if (Object.Equals(item.Value, val))
	                return item;
	        }
	        // A value that matches no item selects the first item.
	        return Items[0];		
        }

        protected override object OutValue(object val)
        {
            DvComboBoxItem item = val as DvComboBoxItem;
            if (item == null)
            {
                return val;
            }
            else
            {
                return item.Value;
            }
        }
    }
}
