/*
 * Gives the Atlas window theme class a single "Blank Window" subclass. Each part it is asked for
 * is a plain white rectangle with no gradient and no border.
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasWindowClass : ThemeWindowClass
	{
		public AtlasWindowClass(Theme theme) : base(theme, null)
		{
			// Blank Window
			AddSubClass(new BlankWindow(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class BlankWindow : ThemedWindow
		{
			/// <summary>
			/// The part argument is ignored, so every part requested is a new mainPart.
			/// </summary>
			protected override ThemePart CreatePart(Part part)
			{
				return new mainPart(this);
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="themeClass"></param>
			public BlankWindow(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Blank Window", id)
			{

			}

			private class mainPart : ThemePart
			{
				public mainPart(ThemeSubClass subClass) : base(subClass, "Frame")
				{
					// White fill, no gradient, a null border color with zero width, and a
					// rectangle shape.
					_prop.BgColor = new ThemeColorRef(Color.White);
					_prop.BgGradient = ThemeGradient.None;
					_prop.BorderColor = new ThemeColorRef(null);
					_prop.BorderWidth = 0;
					_prop.Shape = ShapeType.Rectangle;
				}
			}
		}
	}
}
