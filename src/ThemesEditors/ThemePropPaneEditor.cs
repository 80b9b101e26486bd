/*
 * Provides drop-down property-pane editors for theme properties, each showing a small preview of
 * the value and a menu of choices. Attach on the base editor records the theme and class type of
 * the edited objects. Each time the drop-down opens, the base editor builds a fresh menu and lets
 * a subclass fill it through AddMenuItems, usually by handing the work to a menu builder with the
 * editor as host. The builder reports a choice through OnItemSelected, which stores it with
 * SetValue, and closes the menu through CloseMenu; Escape and the menu hiding also close the
 * drop-down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.WinControls;
using PelteMex.Themes;

namespace PelteMex.ThemesEditors
{
	/// <summary>
	/// Top-level, auto-sized drop-down used as the editor's menu.
	/// </summary>
	public class PropPaneDropDownMenu : ToolStripDropDownMenu
	{
		public PropPaneDropDownMenu()
		{
			TopLevel = true;
			AutoSize = true;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape is turned into a KeyDown event, which the editor handles by closing the
			// drop-down; returning true means the base handler is not called for this key.
			if (keyData == Keys.Escape)
			{
				OnKeyDown(new KeyEventArgs(keyData));
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}
	}

	/// <summary>
	/// Implements the base class for all property pane editors used in the theme editor.
	/// In the base implementation, the editor displays a drop-down menu when clicked, but does not
	/// support editing of the value directly (TextBox).
	/// </summary>
	public class ThemePropPaneEditor : PropertyPaneDropdownEditor, IThemePropMenuHost
	{
		/// <summary>
		/// Replaced with a new menu each time the drop-down opens.
		/// </summary>
		private PropPaneDropDownMenu _menu;
		/// <summary>
		/// Theme of the last themeable owner found by InitValue; it stays null when none of the
		/// edited objects is themeable.
		/// </summary>
		protected Theme ds;
		/// <summary>
		/// Class type shared by every edited themeable object, or All when they differ or none was
		/// found.
		/// </summary>
		protected Theme.Class _classType = Theme.Class.All;

		public ThemePropPaneEditor()
		{
			AllowResize = false;
		}

		/// <summary>
		/// Hook for subclasses to fill the menu, called from CreateMenu with the current value,
		/// theme and class type; the base version adds nothing.
		/// </summary>
		protected virtual void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
		}

		#region Overrides

		public override Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			// Theme and class type are reset before attaching so that values from a previously
			// attached property set do not carry into InitValue.
			ds = null;
			_classType = Theme.Class.All;
			Control c = base.Attach(propertyCollection, displayName);

			InitValue(propertyCollection);
			return c;
		}

		#endregion

		#region IThemePropMenuHost Members

		public void CloseMenu()
		{
			ShowDropdown(false);
		}

		/// <summary>
		/// Called by menu builders when an item is picked; Id selects which property in the
		/// collection receives the value.
		/// </summary>
		public void OnItemSelected(int Id, object value)
		{
			SetValue(Id, value);
		}

		#endregion

		#region Overrides

		protected override void OnShowDropdown(bool show, Point p)
		{
			if (show)
			{
				// A new menu is built on every open, so its items reflect the current value, theme
				// and class type.
				CreateMenu();
				_menu.Show(this, p);
			}
			else
				_menu.Hide();
		}

		#endregion

		#region Private methods

		private void CreateMenu()
		{
			// Handlers are attached before AddMenuItems runs, so Escape and hiding work for
			// whatever items a subclass adds.
			_menu = new PropPaneDropDownMenu();
			_menu.KeyDown += new KeyEventHandler(menu_KeyDown);
			_menu.VisibleChanged += new EventHandler(_menu_VisibleChanged);
			AddMenuItems(_menu, _curVal, ds, _classType);
		}

		private void InitValue(PropertyCollection propertyCollection)
		{
			_propCollection = propertyCollection;
			foreach(KeyValuePair<int, PropertyInstanceList> kvp in propertyCollection)
			{
				PropertyInstanceList item = kvp.Value;
				// The current value is taken from the first list, and only while _curVal is still
				// null.
				if (_curVal == null)
					_curVal = item.CurrentValue;

				foreach(PropertyInstance it in item)
				{
					IThemeable th = it.Owner as IThemeable;
					if (th!=null)
					{
						ds = th.Theme;
						// The first specific class type replaces All, and a different one later
						// sets All again and leaves the inner loop. For example, owners of class A
						// and A keep A, while A then B give All. The break leaves only the inner
						// loop, so a later list can set a class again.
						if (th.ClassType != _classType)
						{
							if (_classType  == Theme.Class.All)
								_classType = th.ClassType;
							else
							{
								_classType = Theme.Class.All;
								break;
							}
						}
					}
				}
			}
		}
	
		#endregion

		#region Event handlers

		private void _menu_VisibleChanged(object sender, EventArgs e)
		{
			// When the menu becomes hidden, the editor's drop-down is closed to match.
			if (!_menu.Visible)
				ShowDropdown(false);
		}

		private void menu_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Escape)
				CloseMenu();
		}

		#endregion
	}

	public class SubClassIdPropPaneEditor : ThemePropPaneEditor
	{
		private SubClassIdPropMenuBuilder _menu;
		public SubClassIdPropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(40, 40);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;
			// The value must be a ThemeSubClassIdRef; if it has no sub-class, nothing is drawn.
			ThemeSubClassIdRef r = (ThemeSubClassIdRef)value;
			if (r.SubClass == null)
				return;
			// The preview is rendered into an off-screen AtomDC of the cell's size at origin 0,0,
			// then copied into a Bitmap and drawn into the bounds; both are disposed afterwards.
			PelteMex.Core.AtomDC db = new PelteMex.Core.AtomDC();
			db.Create(g, bounds.Size);
			r.SubClass.DrawPreview(db, new Rectangle(0, 0, bounds.Width, bounds.Height), null, PelteMex.Core.ControlState.Normal);
			Bitmap bmp = new Bitmap(db.GetBitmap());
			g.DrawImage(bmp, bounds);
			bmp.Dispose();
			db.Dispose();
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			ThemeSubClassGroup[] groups = null;
			ThemeSubClassGroup[] subGroups = null;
			// When the theme defines this class type, its edit groups fill the menu; otherwise the
			// Generic group with System sub-groups is used.
			ThemeClass cl = theme.Classes[classType];

			// If this is a class type (only happen with background theme style in toolbar maker now)
			if (cl != null)
			{
				groups = cl.EditGroups;
				subGroups = cl.EditSubGroups;
			}
			else
			{
				groups = new ThemeSubClassGroup[] {ThemeSubClassGroup.Generic};
				subGroups = new ThemeSubClassGroup[] {ThemeSubClassGroup.System};
			}

			_menu = new SubClassIdPropMenuBuilder(0, value, theme, classType, groups, subGroups);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	public class ColorRefPropPaneEditor : ThemePropPaneEditor 
	{
ColorRefPropMenuBuilder _menu;
		public ColorRefPropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(16, 16);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;
			ThemeColorRef r = (ThemeColorRef)value;
			// Previews the current color, passing black, a width of 1 and the solid style to
			// ThemeHelper.DrawShape.
			ThemeHelper.DrawShape(g, bounds, r.CurVal, Color.Black, 1, ThemeLineStyle.Solid);
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			_menu = new ColorRefPropMenuBuilder(0, value, theme, classType);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	public class ShapePropPaneEditor : ThemePropPaneEditor 
	{
ShapePropMenuBuilder _menu;
		Theme _theme;

		public ShapePropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(16, 16);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			// Always draws the same shape icon, whatever the value.
			g.DrawImage(global::PelteMex.DesignerCore.ThemeEditors.Resource.Shape, bounds);
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			_theme = theme;
			_menu = new ShapePropMenuBuilder(0, value, theme, classType);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	public class GradientPropPaneEditor : ThemePropPaneEditor 
	{
		GradientPropMenuBuilder _menu;

		public GradientPropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(16, 16);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;
			ThemeEnumRef<ThemeGradient> r = ((ThemeEnumRef<ThemeGradient>)value);
			// The value holds only a gradient kind, so the preview uses fixed blue and white, the
			// same colors passed to the menu builder.
			ThemeHelper.DrawShape(g, bounds, 0, ThemeHelper.CreateBrush(bounds, r.CurVal, Color.Blue, Color.White), ThemeHelper.CreatePen(Color.Black, 1, ThemeLineStyle.Solid));
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			_menu = new GradientPropMenuBuilder(0, value, Color.Blue, Color.White, theme, classType);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	public class LineStylePropPaneEditor : ThemePropPaneEditor 
	{
LineStylePropMenuBuilder _menu;
		public LineStylePropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(16, 16);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;
			ThemeEnumRef<ThemeLineStyle> r = ((ThemeEnumRef<ThemeLineStyle>)value);
			const int width = 3;
			Pen pen = ThemeHelper.CreatePen(Color.Black, width, (ThemeLineStyle)r);
			// Draws a 3-pixel black line in the chosen style across the vertical center; bounds at
			// Y 0 with height 16 put the line at 8.
			int centerH = bounds.Y + bounds.Height / 2;
			g.DrawLine(pen, bounds.X + 1, centerH, bounds.Right - 1, centerH);
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			_menu = new LineStylePropMenuBuilder(0, value, theme, classType);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	public class LineWidthPropPaneEditor : ThemePropPaneEditor 
	{
LineWidthPropMenuBuilder _menu;
		public LineWidthPropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(16, 16);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;
			ThemeIntRef r = ((ThemeIntRef)value);
			// The pen width is the integer the value converts to.
			Pen pen = ThemeHelper.CreatePen(Color.Black, (int)r, ThemeLineStyle.Solid);
			int centerH = bounds.Y + bounds.Height / 2;
			g.DrawLine(pen, bounds.X + 1, centerH, bounds.Right - 1, centerH);
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			_menu = new LineWidthPropMenuBuilder(0, value, theme, classType);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	/// <summary>
	/// Custom implementation of the button layout property pane editor.
	/// </summary>
	public class ButtonLayoutPropPaneEditor : ThemePropPaneEditor
	{
ButtonLayoutPropMenuBuilder _menu;
		public ButtonLayoutPropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SizeForContent(30, 30);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;
			PelteMex.Atom.SmartSymLayout layoutType = (PelteMex.Atom.SmartSymLayout)value;
			// If the picker has no image for the layout, the cell is left blank.
			Image image = ThemeEditors.ButtonLayoutPicker.ButtonLayoutImage(layoutType);
			if (image != null)
				g.DrawImage(image, bounds);
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			_menu = new ButtonLayoutPropMenuBuilder(0, value);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}

	/// <summary>
	/// Custom implementation of the color ref with gradient property "PropertyPaneDropdownEditor".
	/// </summary>
	public class FillColorRefPropPaneEditor : ThemePropPaneEditor
	{
FillColorRefPropMenuBuilder _menu;
		/// <summary>
		/// Ids of the three properties this editor edits together; AddMenuItems reads each current
		/// value from the property collection by these ids and gives them to the builder with the
		/// values.
		/// </summary>
		public const int ColorPropId = 0;
		public const int GradientPropId = 1;
		public const int GradientClrPropId = 2;

		public FillColorRefPropPaneEditor()
		{
			DropDownStyle = PropertyDropDown.Style.Button;
			SupportIncrementalUpdate = true;
			SizeForContent(16, 16);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			// Draw the same image as in the toolbox its kind of a default image
			g.DrawImage(global::PelteMex.DesignerCore.ThemeEditors.Resource.FillColor, bounds);

			// A 4-pixel strip of the current color is painted along the bottom of the icon.
			if (value != null)
			{
				ThemeColorRef ClrRef = (ThemeColorRef)value;
				// Add the Current color in the bottom of the image same as in Word.
				g.FillRectangle(new SolidBrush(ClrRef.CurVal), new Rectangle(bounds.X, bounds.Bottom - 4, bounds.Width, 4));
			}
		}


		#region FillColorRefPropPaneEditor specifics

		private object CurrentValue(int Id)
		{
			return _propCollection.CurrentValue(Id);
		}

		#endregion

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
		{
			// This builder gets three values, the color, gradient and gradient color, each tagged
			// with its id, rather than a single value.
			_menu = new FillColorRefPropMenuBuilder(new ThemePropMenuValue(ColorPropId, _propCollection.CurrentValue(ColorPropId)), 
											new ThemePropMenuValue(GradientPropId, _propCollection.CurrentValue(GradientPropId)), 
											new ThemePropMenuValue(GradientClrPropId, _propCollection.CurrentValue(GradientClrPropId)), 
											theme, classType);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}
}
