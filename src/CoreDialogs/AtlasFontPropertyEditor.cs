using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.LWData;
using PelteMex.WinControls;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Font property editor for Atlas font control
	/// </summary>
	public class AtlasFontPropertyEditor : FontPropertyEditor
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AtlasFontPropertyEditor()
			:base()
		{
		}

		/// <summary>
		/// Add Font Family combo box items to the given combo box
		/// </summary>
		/// <param name="familyCombo">The Font Family combo box</param>
		protected override void AddFontFamilyItems(ComboBox familyCombo)
		{
            // Fills in cache order, so the combo order follows FontListCache.
            List<string> fonts = LWDataManager.FontListCache.FontNames;
            foreach (string font in fonts)
            {
                familyCombo.Items.Add(font);
            }
		}

		/// <summary>
		/// Add Font Size combo box items to the given combo box
		/// </summary>
		/// <param name="sizeCombo">The Font Size combo box</param>
		protected override void AddFontSizeItems(ComboBox sizeCombo)
		{
            // Items are added as float values, not strings, so readers of the combo get floats
            // back.
            List<float> fontSizes = LWDataManager.FontListCache.FontSizes;
            foreach (float size in fontSizes)
            {
                sizeCombo.Items.Add(size);
            }
		}
	}
}
