/*
 * Shows a boolean property as a No/Yes selection list: null and false map to No, true to Yes, and
 * the chosen item maps back to a bool.
 */
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public class GenericBoolPropertyEditor : GenericSelectionPropertyEditor
	{
		protected override void AddItems(PropertyCollection propertyCollection)
		{
			Items.Add(GenericBoolYesNo.No);
			Items.Add(GenericBoolYesNo.Yes);
		}

		protected override object InValue(object val)
		{ 
			if(val == null)
				return GenericBoolYesNo.No;
			else if ((bool) val)
			{
				return GenericBoolYesNo.Yes;
			}
			else
			{
				return GenericBoolYesNo.No;
			}
			
		}

		protected override object OutValue(object val)
		{			
			return (((GenericBoolYesNo) val) == GenericBoolYesNo.Yes);
		}
	}
}
