/*
 * Builds the drop-down menu for a fill's color property, which also edits the gradient and
 * gradient color stored alongside it. Picking a color reports the new color together with a
 * gradient color derived from it, then closes the menu. The color can come from a swatch, the
 * default, no color or a custom choice. The Gradient and Gradient Color submenus each report their
 * own property using the id saved for it, and every report goes through the base builder's
 * OnItemSelected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.ThemeEditors;
using PelteMex.Themes;
using PelteMex.DesignerCore.ThemeEditors;
using PelteMex.Core;

namespace PelteMex.ThemesEditors
{
	public class FillColorRefPropMenuBuilder : ThemePropMenuBuilder
	{
		private Theme _theme;
		private Theme.Class _classType;
		private ThemeColorPickerToolStripItem _picker = null;
		private GradientPropMenuBuilder _gradPropMenu;
		private int _colorId = 0;
		private ThemeColorRef _color;
		private int _gradientId = 0;
		private ThemeEnumRef<ThemeGradient> _gradient;
		private int _gradientColorId = 0;
		private ThemeColorRef _gradientColor;


		public FillColorRefPropMenuBuilder(ThemePropMenuValue clrVal, ThemePropMenuValue gradVal, ThemePropMenuValue gradClrVal, Theme theme, Theme.Class classType)
			: base(clrVal.Id)
		{
			_theme = theme;
			_classType = classType;

			_colorId = clrVal.Id;
			// A missing value becomes a white color reference, and the same fallback applies to
			// the gradient color below.
			_color = (clrVal.Value == null) ? new ThemeColorRef(null, null, 0, Color.White) : (ThemeColorRef)clrVal.Value;

			_gradientId = gradVal.Id;
			_gradient = (gradVal.Value == null) ? new ThemeEnumRef<ThemeGradient>(null, default(ThemeGradient)) : (ThemeEnumRef<ThemeGradient>)gradVal.Value;

			_gradientColorId = gradClrVal.Id;
			_gradientColor = (gradClrVal.Value == null) ? new ThemeColorRef(null, null, 0, Color.White) : (ThemeColorRef)gradClrVal.Value;
		}


		protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
		{
			_picker = new ThemeColorPickerToolStripItem(_theme, true);
			_picker.ItemSelected += new ThemeColorPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
			menu.Items.Add(_picker);

			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add("Use Default Color", null, new EventHandler(OnDefaultColor));
			menu.Items.Add("No Color", null, new EventHandler(OnNoColor));
			menu.Items.Add("More Colors...", Resource.ColorHS, new EventHandler(OnMoreColors));

			menu.Items.Add(new ToolStripSeparator());
			// The gradient submenu is seeded with the current values of both fill colors.
			_gradPropMenu = new GradientPropMenuBuilder(_gradientId, _gradient, _color.CurVal, _gradientColor.CurVal, _theme, _classType);
			ThemePropMenuItem gradMenuItem = new ThemePropMenuItem("Gradient", Resource.EditBrightContrastHS, _gradPropMenu);
			gradMenuItem.ItemSelected += new ThemePropMenuItem.ItemSelectedEvent(gradient_ItemSelected);
			menu.Items.Add(gradMenuItem);

			ThemePropMenuItem gradClrMenuItem = new ThemePropMenuItem("Gradient Color", Resource.ColorHS, new ColorRefPropMenuBuilder(_gradientColorId, _gradientColor, _theme, _classType));
			gradClrMenuItem.ItemSelected += new ThemePropMenuItem.ItemSelectedEvent(gradientClr_ItemSelected);
			menu.Items.Add(gradClrMenuItem);
		}


		private void gradient_ItemSelected(int Id, object value)
		{
			_gradient = (ThemeEnumRef<ThemeGradient>)value;
			Console.WriteLine("Selected gradient: {0}", _gradient);
			OnItemSelected(_gradientId, _gradient);
			CloseMenu();
		}


		private void gradientClr_ItemSelected(int Id, object value)
		{
			_gradientColor = (ThemeColorRef)value;
			Console.WriteLine("Selected gradient color: {0}", _gradientColor);
			OnItemSelected(_gradientColorId, _gradientColor);
			CloseMenu();
		}


		private void picker_ItemSelected(ThemeColorRef colorRef, Color actualColor)
		{
			Console.WriteLine("Selected color {0}:{1}", colorRef, actualColor);
			SelectColor(colorRef, actualColor);
		}


		/// <summary>
		/// ThemeColorRef is a value type, so null here marks the default choice. On that path Reset
		/// is applied in place to both stored color fields.
		/// </summary>
		private void SelectColor(ThemeColorRef? colorRef, Color color)
		{
			if (colorRef == null)
			{
				_color.Reset();
				_gradientColor.Reset();
			}
			else
			{
				_color = (ThemeColorRef)colorRef;
				// The gradient color is the chosen color with its HSL lightness shifted by 0.4.
				// Lightness above 0.5 drops and anything else rises, so 0.7 becomes 0.3 and 0.2
				// becomes 0.6.
				ColorHSL clrHSL = new ColorHSL(color);
				if (clrHSL.L > 0.5)
					clrHSL.L -= 0.4F;
				else
					clrHSL.L += 0.4F;
				_gradientColor = clrHSL.ToColor();
			}

			// Both the color and the derived gradient color are reported before the menu closes.
			OnItemSelected(_color);
			OnItemSelected(_gradientColorId, _gradientColor);
			CloseMenu();
		}

		private void OnDefaultColor(object sender, EventArgs e)
		{
			SelectColor(null, _color.CurVal);
		}

		private void OnNoColor(object sender, EventArgs e)
		{
			// No color is stored as an explicit transparent reference, using ThemeColorRef's
			// conversion from Color, which is distinct from resetting to the default.
			SelectColor(Color.Transparent, Color.Transparent);
		}

		// Give the user a chance to pick a new custom color.
		private void OnMoreColors(object sender, EventArgs e)
		{
			Color color;
			// The custom-color prompt starts from the explicit color when one is set, and
			// otherwise from the current value.
			if (_color.Color != null)
				color = (Color)_color.Color;
			else
			{
				Color dfltColor = _color.CurVal;
				color = _color.CurVal;
			}

			// When GetCustomColor returns false, the menu closes and nothing is reported.
			if (GetCustomColor(ref color))
			{
				SelectColor(color, color);
			}
			else
				CloseMenu();
		}
	}
}
