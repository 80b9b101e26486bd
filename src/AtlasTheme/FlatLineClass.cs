/*
 * Registers one "Line" subclass for the flat theme's line class; it overrides nothing, so all its
 * drawing and metrics come from ThemedLine.
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	/// <summary>
	/// Class representing the Default Line.
	/// </summary>
	public class FlatLineClass : ThemeLineClass
	{
		#region constructors
		public FlatLineClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new DfltLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}
		#endregion

		#region overridden classes
		private class DfltLine : ThemedLine
		{
			public DfltLine(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Line", id)
			{
			}
		}
		#endregion
	}
}
