/*
 * Registers one window subclass, "Default Page", under system group id 0, 0. It replaces part
 * creation so that every window part is a single kind of frame part. That part has a flat
 * background and a plain rectangle shape with no border width.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.LWData;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class VividWindowClass : ThemeWindowClass
	{
		public VividWindowClass(Theme theme) : base(theme, null)
		{
            AddSubClass(new DfltWindow(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}
        class DfltWindow : ThemedWindow
        {
            /// <summary>
            /// The part argument is ignored: whichever part is asked for, a new mainPart is
            /// returned, so all parts get the same "Frame" settings.
            /// </summary>
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new mainPart(this);
            }

            public DfltWindow(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Default Page", id)
            {
            }

            class mainPart : ThemePart
            {
                public mainPart(ThemeSubClass subClass) :
                    base(subClass, "Frame")
                {
                    _prop.BgColor = new ThemeColorRef(null, 0);
                    _prop.BgGradient = ThemeGradient.None;
                    _prop.BorderColor = new ThemeColorRef(null);
                    // A border color reference with no index is set, but width 0 means the frame
                    // is drawn without a visible border.
                    _prop.BorderWidth = 0;
                    _prop.Shape = ShapeType.Rectangle;
                }
            }
        }
	}
}
