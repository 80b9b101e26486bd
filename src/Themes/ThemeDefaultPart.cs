/*
 * Provides a placeholder part named "UnknownPart", attachable to a subclass or directly to a
 * class. Drawing it always paints the unknown-shape marker, ignoring props and state.
 */
using System.Drawing;
using PelteMex.Core;

namespace PelteMex.Themes
{
	#region ThemeDefaultPart class

	internal class ThemeDefaultPart : ThemePart
	{
		internal ThemeDefaultPart(ThemeSubClass subClass) : base(subClass, "UnknownPart") { }
		internal ThemeDefaultPart(ThemeClass themeClass) : base(themeClass, "UnknownPart") { }

		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, PelteMex.Core.ControlState state)
		{
			ThemeHelper.DrawUnknownShape(dc.Graphics, rect);
		}
	}

	#endregion

}
