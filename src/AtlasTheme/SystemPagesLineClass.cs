/*
 * Defines the line styles of the system pages theme: a main divider and a section divider, each
 * registered as a system-group subclass whose last id number comes from LineSubClassId. Both
 * derive from a shared base that fills the subclass's properties in its constructor and previews
 * itself as one horizontal line through the middle of the preview rectangle. Only the main divider
 * replaces the drawing. It paints a background-colored line one pixel beside a border-colored
 * line, and restores the Graphics state afterwards. The section divider changes only its
 * properties and keeps the inherited line drawing.
 */
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesLineClass : ThemeLineClass
	{
        internal enum LineSubClassId
        {
            MainDivider,
            SectionDivider
        }

		public SystemPagesLineClass(Theme theme) : base(theme, null)
		{
            AddSubClass(new MainDividerLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)LineSubClassId.MainDivider)));

            AddSubClass(new SectionDividerLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)LineSubClassId.SectionDivider)));
        }

        private abstract class BaseLine : ThemedLine
        {
            protected abstract void SetLineProps();

            public BaseLine(ThemeClass themeClass, string name, ThemeSubClassId id) :
                base(themeClass, name, id)
            {
                // This virtual call runs from the base constructor, so each override runs before
                // its own class's constructor body; overrides here only assign _prop values.
                SetLineProps();
            }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // Both end points sit at the vertical center; for a rect with Y 10 and Height 20
                // the line runs along y 20 from the left edge to the right edge.
                Point p1 = new Point(rect.X, rect.Y + rect.Height / 2);
                Point p2 = new Point(rect.Right, rect.Y + rect.Height / 2);
                DrawLine(dc, p1, p2, props, state);
            }
        }

        private class MainDividerLine : BaseLine
        {
            public MainDividerLine(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Main Divider Line", id)
            {
            }

            protected override void SetLineProps()
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);

                _prop.BorderColor = new ThemeColorRef(Color.FromArgb(255, 102, 102, 102));

                _prop.BorderWidth = 2;
            }

            public override void DrawLine(AtomDC dc, Point p1, Point p2, ThemeProp props, ControlState state)
            {
                // Both pens are 1 pixel wide and share the border style, so the doubled look comes
                // from drawing the background pen one pixel apart, not from a wider pen.
                Pen p = ThemeHelper.CreatePen(_prop.GetBorderColor(props), 1, _prop.GetBorderStyle(props));
                Pen bgPen = ThemeHelper.CreatePen(_prop.GetBgColor(props), 1, _prop.GetBorderStyle(props));

                SmoothingMode oldSmoothingMode = dc.Graphics.SmoothingMode;
                dc.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Vertical lines keep float.MaxValue and take the else branch. The division works
                // on ints before it becomes a float: dy 7 and dx 2 give 3, so that line is treated
                // as near-horizontal.
                float scope = float.MaxValue;
                if (p1.X != p2.X)
                {
                    scope = (p1.Y - p2.Y) / (p1.X - p2.X);
                }
                // Lines within a slope of 3 get the background line one pixel below. Steeper lines
                // get it one pixel to the right, so the light edge always sits beside the dark
                // line rather than along it.
                if (-3 <= scope  && scope <= 3)
                {
                    dc.Graphics.DrawLine(bgPen, p1.X, p1.Y + 1, p2.X, p2.Y + 1); 
                    dc.Graphics.DrawLine(p, p1.X, p1.Y, p2.X, p2.Y);
                }
                else
                {
                    dc.Graphics.DrawLine(bgPen, p1.X + 1, p1.Y, p2.X + 1, p2.Y);
                    dc.Graphics.DrawLine(p, p1.X, p1.Y, p2.X, p2.Y);
                }

                // Put back the caller's smoothing mode so later drawing on the shared Graphics is
                // not antialiased by this method.
                dc.Graphics.SmoothingMode = oldSmoothingMode;
            }
        }

        private class SectionDividerLine : BaseLine
        {
            public SectionDividerLine(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Section Divider Line", id)
            {
            }

            protected override void SetLineProps()
            {
                // Only the border color and width are set here; drawing goes through the inherited
                // DrawLine with these values.
                _prop.BorderColor = new ThemeColorRef(Color.FromArgb(255, 153, 153, 153));

                _prop.BorderWidth = 1;
            }
        }

    }
}
