using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	/// <summary>
	/// Windows group box theme class.
	/// </summary>
	public class AtlasGroupboxClass : ThemeGroupboxClass
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="theme"></param>
		public AtlasGroupboxClass(Theme theme) : base(theme, null)
		{
			// Window Group Box
			AddSubClass(new WinGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));

			// Hidden Group Box
			AddSubClass(new HiddenGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0)));
		}

		/// <summary>
		/// Windows group box sub class.
		/// </summary>
		private class WinGroupbox : ThemedGroupbox
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="themeClass"></param>
			public WinGroupbox(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Windows Group Box", id)
			{

			}
		}

		/// <summary>
		/// Hidden group box sub class.
		/// </summary>
		private class HiddenGroupbox : ThemedGroupbox
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="themeClass"></param>
			public HiddenGroupbox(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Hidden Group Box", id)
			{
			}

			/// <summary>
			/// Both drawing overrides are empty, so the hidden group box shows neither frame nor
			/// caption text, yet it can still group its children.
			/// </summary>
			public override void Draw(AtomDC dc, System.Drawing.Rectangle rect, ThemeProp props, ControlState state)
			{
			}

			public override void DrawText(AtomDC dc, System.Drawing.Rectangle rect, ThemeProp props, ControlState state, string text)
			{
			}
		}

	}
}
