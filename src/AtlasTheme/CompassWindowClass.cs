/*
 * Registers three window looks for a compass page: a plain frame and two header variants drawn on
 * top of it. Each header subclass inherits the default window's part creation. Its DrawPart calls
 * the base first, then paints separator lines at fixed pixel offsets over the result.
 */
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	///<summary>Window class for an atlas Compass Page.</summary>
	public class CompassWindowClass:ThemeWindowClass
	{
		/// <summary>
		/// The subclass ids differ only in their last number (0, 1, 2), in the same order the
		/// subclasses are added.
		/// </summary>
		public CompassWindowClass(Theme theme): base(theme, null)
		{
			AddSubClass(new DfltWindow(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
    		AddSubClass(new HeaderWindow1(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 1)));
			AddSubClass(new HeaderWindow2(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 2)));
		}

		#region Default window subclass
		private class DfltWindow:ThemedWindow
		{
			public DfltWindow(ThemeClass themeClass, ThemeSubClassId id) : this(themeClass, "Default Page", id)
			{
			}

			/// <summary>
			/// The public constructor fixes the name, while this protected one lets the header
			/// subclasses pass their own page names.
			/// </summary>
			protected DfltWindow(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id)
			{
			}

			/// <summary>
			/// Ignores which part is requested and returns a new frame part on each call, so every
			/// part gets the same settings.
			/// </summary>
			protected override ThemePart CreatePart(Part part)
			{
				return new mainPart(this);
			}

			#region window parts

			#region main
			private class mainPart:ThemePart
			{
				public mainPart(ThemeSubClass subClass) : base(subClass, "Frame")
				{
					this._prop.BgColor = new ThemeColorRef(null, 0, 0);
					this._prop.BgGradient = ThemeGradient.None;
					this._prop.BorderColor = new ThemeColorRef(null, null, 0);
					this._prop.BorderWidth = 0;
					this._prop.Shape = ShapeType.Rectangle;
				}
			}
			#endregion
			#endregion
		}
		#endregion

		#region HeaderWindow1
		private class HeaderWindow1:DfltWindow
		{
			public HeaderWindow1(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Header1 Page", id)
			{
			}
			public override void DrawPart(AtomDC dc, int partIdx, Rectangle rect, ThemeProp props, ControlState state)
			{
				base.DrawPart(dc, partIdx, rect, props, state);

				Color c1 = Color.FromArgb(150, 150, 150);
				Color c2 = Color.FromArgb(221, 221, 221);
				Point pt1 = new Point(rect.X, rect.Y + 63);
				Point pt2 = new Point(rect.Right, rect.Y + 63);
				dc.Graphics.DrawLine(new Pen(c1, 1), pt1, pt2);
				dc.Graphics.DrawLine(new Pen(c2, 1), new Point(pt1.X, pt1.Y + 1), new Point(pt2.X, pt2.Y + 1));
			}
		}
		#endregion

		#region HeaderWindow2
		private class HeaderWindow2:DfltWindow
		{
			public HeaderWindow2(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Header2 Page", id)
			{
			}
			public override void DrawPart(AtomDC dc, int partIdx, Rectangle rect, ThemeProp props, ControlState state)
			{
				base.DrawPart(dc, partIdx, rect, props, state);

				//the shape is cut off at the bottom and the bottom border line is replaced with another color.
				Color c1, c2, c3;
				c1 = Color.FromArgb(153, 153, 153);
				c2 = Color.FromArgb(150, 150, 150);
				c3 = Color.FromArgb(221, 221, 221);

				// The height is fixed at 212 whatever rect.Height is, so on a shorter rect the
				// shape and the lines at offsets 212 and 213 fall outside it.
				Rectangle rect0 = new Rectangle(rect.X, rect.Y, rect.Width, 212);

				ThemeHelper.DrawShape(dc.Graphics, rect0, c1, Color.Transparent, 0, ThemeLineStyle.Solid);
				Point pt1 = new Point(rect.X, rect.Y + 212);
				Point pt2 = new Point(rect.Right, rect.Y + 212);
				dc.Graphics.DrawLine(new Pen(c2, 1), pt1, pt2);
				dc.Graphics.DrawLine(new Pen(c3, 1), new Point(pt1.X, pt1.Y + 1), new Point(pt2.X, pt2.Y + 1));
			}
		}
		#endregion
	}
}
