using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Design-time editor for a [Flags] enum property: a drop-down list with a check box for each
	/// single-bit member; the checked members are or-ed into the new value.
	/// </summary>
	public class EnumFlagTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = (provider == null) ? null :
				provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service == null || value == null || !value.GetType().IsEnum)
				return value;

			Type enumType = value.GetType();
			long current = Convert.ToInt64(value);
			CheckedListBox list = new CheckedListBox();
			list.CheckOnClick = true;
			list.BorderStyle = BorderStyle.None;
			foreach (object flag in Enum.GetValues(enumType))
			{
				long bits = Convert.ToInt64(flag);
				// Combined members such as All are left out; only single bits are offered.
				if (bits == 0 || (bits & (bits - 1)) != 0)
					continue;
				list.Items.Add(flag, (current & bits) != 0);
			}

			service.DropDownControl(list);

			long result = 0;
			foreach (object flag in list.CheckedItems)
				result |= Convert.ToInt64(flag);
			list.Dispose();
			return Enum.ToObject(enumType, result);
		}
	}
}
