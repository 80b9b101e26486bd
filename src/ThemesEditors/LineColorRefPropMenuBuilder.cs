/*
 * Builds the drop-down menu for a line's color property, with Thickness and Style submenus for the
 * width and style stored alongside it. Every color pick goes through SelectColor, which stores the
 * reference, reports it and closes the menu. A pick can come from a swatch, the default, no color
 * or the custom prompt. Width and style picks are reported using the ids saved in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.ThemeEditors;
using PelteMex.Themes;
using PelteMex.DesignerCore.ThemeEditors;

namespace PelteMex.ThemesEditors
{
	public class LineColorRefPropMenuBuilder : ThemePropMenuBuilder
	{
		private Theme _theme;
		private Theme.Class _classType;
		private ThemeColorPickerToolStripItem _picker = null;
		private ThemeColorRef _color;
		private int _widthId = 0;
		private ThemeIntRef _width;
		private int _styleId = 0;
		private ThemeEnumRef<ThemeLineStyle> _style;


		public LineColorRefPropMenuBuilder(ThemePropMenuValue clrVal, ThemePropMenuValue widthVal, ThemePropMenuValue styleVal, Theme theme, Theme.Class classType)
			: base(clrVal.Id)
		{
			_theme = theme;
			_classType = classType;

			// Missing values fall back to white, a width of 0 and the default line style.
			_color = (clrVal.Value == null) ? new ThemeColorRef(null, null, 0, Color.White) : (ThemeColorRef)clrVal.Value;

			_widthId = widthVal.Id;
			_width = (widthVal.Value == null) ? new ThemeIntRef(null, 0) : (ThemeIntRef)widthVal.Value;

			_styleId = styleVal.Id;
			_style = (styleVal.Value == null) ? new ThemeEnumRef<ThemeLineStyle>(null, default(ThemeLineStyle)) : (ThemeEnumRef<ThemeLineStyle>)styleVal.Value;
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
			// The submenus are built with id 0, and their selections are reported again here under
			// _widthId and _styleId.
			ThemePropMenuItem thnsMenuItem = new ThemePropMenuItem("Thickness", Resource.LineWeight, new LineWidthPropMenuBuilder(0, _width, _theme, _classType));
			thnsMenuItem.ItemSelected += new ThemePropMenuItem.ItemSelectedEvent(width_ItemSelected);
			menu.Items.Add(thnsMenuItem);

			ThemePropMenuItem styleMenuItem = new ThemePropMenuItem("Style", Resource.LineStyle, new LineStylePropMenuBuilder(0, _style, _theme, _classType));
			styleMenuItem.ItemSelected += new ThemePropMenuItem.ItemSelectedEvent(style_ItemSelected);
			menu.Items.Add(styleMenuItem);
		}


		private void width_ItemSelected(int Id, object value)
		{
			// Unlike the style handler, this handler leaves the menu open after reporting.
			_width = (ThemeIntRef)value;
			Console.WriteLine("Selected width: {0}", _width);
			OnItemSelected(_widthId, _width);
		}

		private void style_ItemSelected(int Id, object value)
		{
			_style = (ThemeEnumRef<ThemeLineStyle>)value;
			Console.WriteLine("Selected style: {0}", _style);
			OnItemSelected(_styleId, _style);
			CloseMenu();
		}


		private void picker_ItemSelected(ThemeColorRef colorRef, Color actualColor)
		{
			Console.WriteLine("Selected color {0}:{1}", colorRef, actualColor);
			SelectColor(colorRef, actualColor);
		}


		private void SelectColor(ThemeColorRef? colorRef, Color color)
		{
			// A null reference means the default color, so the stored reference is reset in place
			// rather than replaced.
			if (colorRef == null)
				_color.Reset();
			else
				_color = (ThemeColorRef)colorRef;

			// Only the color is reported, because a color pick leaves the width and style
			// unchanged.
			OnItemSelected(_color);
			CloseMenu();
		}

		private void OnDefaultColor(object sender, EventArgs e)
		{
			Console.WriteLine("Selected default color");
			SelectColor(null, _color.CurVal);
		}

		private void OnNoColor(object sender, EventArgs e)
		{
			Console.WriteLine("Selected no color");
			// Transparent becomes an explicit color reference through ThemeColorRef's conversion
			// from Color.
			SelectColor(Color.Transparent, Color.Transparent);
		}

		// Give the user a chance to pick a new custom color.
		private void OnMoreColors(object sender, EventArgs e)
		{
			Console.WriteLine("Selected more colors");

			Color color;
			// The custom-color prompt starts from the explicit color if one is set, and otherwise
			// from the current value. When GetCustomColor returns false, the menu closes and
			// nothing is reported.
			if (_color.Color != null)
				color = (Color)_color.Color;
			else
			{
				Color dfltColor = _color.CurVal;
				color = _color.CurVal;
			}

			if (GetCustomColor(ref color))
			{
				SelectColor(color, color);
			}
			else
				CloseMenu();
		}
	}
}
