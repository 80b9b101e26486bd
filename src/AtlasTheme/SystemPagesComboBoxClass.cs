/*
 * Defines the look of a system-group combo box theme subclass: one background strip with a drop
 * button on its right end. The nested ComboBox overrides CreatePart to return its own background
 * and button parts, and both parts set their colors, border and shape in their constructors. The
 * background part leaves drawing to ThemeHelper.DrawThemeShape. The button part builds a downward
 * triangle path and fills and outlines it, so only the arrow is painted, not a button box.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesComboBoxClass : ThemeComboBoxClass
	{
		internal enum ComboBoxSubClassId
		{
			Default = 0
		};

		public SystemPagesComboBoxClass(Theme theme)
			: base(theme, null)
		{
			// Only one subclass is registered, with group System, index 0 and the Default id.
			AddSubClass(new ComboBox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)ComboBoxSubClassId.Default)));
		}

		class ComboBox : ThemedComboBox
		{
			public ComboBox(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Combo Box", id)
			{
			}

			#region Implementation of ThemeSubClass
			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				Rectangle rEdit = rect;
				// The edit strip is the middle half of the preview height: a rect at Y 0 with
				// height 40 gives Y 10 and height 20.
				rEdit.Y += rEdit.Height / 4;
				rEdit.Height /= 2;
				_parts[(int)Part.ComboBackground].Draw(dc, rEdit, ControlState.Normal);

				// The button is a square at the right end of the strip: Right 200 and height 20
				// give X 180 and width 20. Both parts are drawn in Normal state whatever state the
				// preview receives.
				rEdit.X = rEdit.Right - rEdit.Height;
				rEdit.Width = rEdit.Height;
				_parts[(int)Part.ComboButton].Draw(dc, rEdit, ControlState.Normal);
			}

			protected override ThemePart CreatePart(ThemedComboBox.Part part)
			{
				switch (part)
				{
					case Part.ComboBackground:
						return new MyBackgroundPart(this);
					case Part.ComboButton:
						return new MyButtonPart(this);
					default:
						// No part object is created here for any other part value.
						return null;
				}
			}

			protected class MyBackgroundPart : ComboBackgroundPart
			{
				public MyBackgroundPart(ThemeSubClass subClass)
					: base(subClass)
				{
					// The gradient runs downward from BgColor to BgGradientColor, and the border
					// uses the same color as the gradient's end.
					_prop.BgColor = Color.FromArgb(0xFF, 0xEC, 0xEC, 0xEC);
					_prop.BgGradient = ThemeGradient.Down;
					_prop.BgGradientColor = Color.FromArgb(0xFF, 0xC3, 0xC3, 0xC3);
					_prop.BorderColor = Color.FromArgb(0xFF, 0xC3, 0xC3, 0xC3);
					_prop.BorderWidth = 1;
					_prop.Shape = ShapeType.RoundedRect1;
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					ThemeHelper.DrawThemeShape(dc, rect, _prop, props, state);
				}
			}

			protected class MyButtonPart : ComboButtonPart
			{
				public MyButtonPart(ThemeSubClass subClass)
					: base(subClass)
				{
					_prop.BgColor = Color.FromArgb(0xFF, 0x66, 0x66, 0x66);
					_prop.BgGradient = ThemeGradient.None;
					_prop.BorderColor = Color.FromArgb(0xFF, 0x66, 0x66, 0x66);
					_prop.BorderWidth = 1;
					_prop.Shape = ShapeType.RoundedRect1;
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					Rectangle rInner = rect;
					// A negative Inflate shrinks each side, leaving the middle half of the width
					// and a fifth of the height: a 20x20 rect becomes X+5, Y+8, 10 wide and 4
					// high.
					rInner.Inflate(-rect.Width / 4, -rect.Height * 2 / 5);

					// Calculate the triangle.
					GraphicsPath path = new GraphicsPath();
					int right = rInner.Right;
					int left = rInner.X;
					int middle = (left + right) / 2;
					path.StartFigure();
					// The top edge runs left to right, the second line goes down to the bottom
					// middle, and CloseFigure joins back to the top left, giving a
					// downward-pointing triangle.
					path.AddLine(left, rInner.Y, right, rInner.Y);
					path.AddLine(right, rInner.Y, middle, rInner.Bottom);
					path.CloseFigure();

					// Use THIS brush/pen.
					Brush bt = ThemeHelper.CreateBrush(rInner, _prop.GetBgGradient(props), ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));
					int borderWidth = _prop.GetBorderWidth(props);
					// Fill and border colors go through StateColor with the real state, unlike the
					// preview, which always passes Normal.
					Pen pen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);

					ThemeHelper.DrawShape(dc.Graphics, path, bt, pen);
				}
			}
			#endregion
		}
	}
}
