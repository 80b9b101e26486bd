using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Shows the tags as a comma-separated line and edits them in EditTagsForm.
	/// </summary>
	public class TagListPropertyEditor : PropertyPaneDropdownEditor
	{
		public TagListPropertyEditor()
		{
            DropDownStyle = PropertyDropDown.Style.Button;

            SizeForContent(150, 15);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (_propCollection == null)
				return;

			// make sure there's only one selected item
			if (value == null && (_propCollection.Default == null || _propCollection.Default.Count != 1))
				return;

			// get the current values of all selected items, if any
			List<string> lstTags = value as List<string>;

			// put together the string display value for the property editor
            string display;
			if (lstTags == null || lstTags.Count == 0)
			{
				// Example: tags "a" and "b" display as "a, b"; no tags display as "(None)".
				display = "(None)";
			}
			else
			{
				display = lstTags[0];
				
				for (int i = 1; i < lstTags.Count; i++)
				{
					display += (", " + lstTags[i]);
				}
			}

            g.DrawString(display, SystemFonts.DefaultFont, Brushes.Black, bounds);
		}

		protected override void OnShowDropdown(bool show, Point p)
		{
			// get the current values of all tags, if any
			List<string> lstTags = _curVal as List<string>;

			EditTagsForm f = new EditTagsForm(lstTags == null ? null : lstTags.ToArray());
			if (f.ShowDialog() == DialogResult.OK)
			{
				// An empty tag list is stored as null, so null is the only value that means no
				// tags.
				if (f.TagList != null && f.TagList.Count > 0)
				{
					SetValue(f.TagList);
				}
				else
				{
					SetValue(null);
				}
			}
		}
	}
}
