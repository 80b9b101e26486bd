using System;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A combo box of DvComboBoxItems: each entry shows its text and is selected or read by its
	/// value.
	/// </summary>
	public class DvComboBox : ComboBox
	{
		/// <summary>
		/// The value of the selected item, or null with no selection. Setting a value that no
		/// item holds, such as null, clears the selection.
		/// </summary>
		public object SelectedItemValue
		{
			get
			{
				DvComboBoxItem item = SelectedItem as DvComboBoxItem;
				return (item == null) ? null : item.Value;
			}
			set
			{
				for (int i = 0; i < Items.Count; i++)
				{
					DvComboBoxItem item = Items[i] as DvComboBoxItem;
					if (item != null && Object.Equals(item.Value, value))
					{
						SelectedIndex = i;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		/// <summary>
		/// Returns the index the item got, which differs from the order of adding when Sorted is
		/// set.
		/// </summary>
		public int AddItem(DvComboBoxItem item)
		{
			return Items.Add(item);
		}

		public int AddItem(string text, object value)
		{
			return AddItem(new DvComboBoxItem(text, value));
		}

		/// <summary>
		/// Adds every member of the enum in value order, shown de-camel-cased.
		/// </summary>
		public void AddComboItems(Type enumType)
		{
			Array values = Enum.GetValues(enumType);
			foreach (object value in values)
			{
				AddItem(TextConverter.DeCamelCase(Enum.GetName(enumType, value)), value);
			}
		}
	}
}
