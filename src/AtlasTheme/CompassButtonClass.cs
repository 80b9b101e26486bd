/*
 * Registers seven user-group button styles, each a nested subclass whose constructor only fills
 * the inherited property set with a fill colour, border colour, one-pixel border, font colour and
 * the RoundedRect1 shape. All of them draw through BaseButton, which hands those properties and
 * the control state to ThemeHelper.DrawThemeShape. The styles differ only in those colour values
 * and their display names.
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class CompassButtonClass : ThemeButtonClass
	{
		#region Construction

		/// <summary>
		/// CompassButtonClass constructor
		/// </summary>
		///
		public CompassButtonClass( Theme theme )
			: base( theme, null )
		{
			// The flag lives in the base class; CompassStateControlClass sets it the same way in
			// its constructor.
			_supportsStyleSet = true;

			// Every id shares the User group and first index 0; the last argument runs 0 to 6 in
			// registration order, which keeps the seven ids distinct.
			AddSubClass( new DfltButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 0 ) ) );
			AddSubClass( new ToolButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 1 ) ) );
			AddSubClass( new AccentButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 2 ) ) );
			AddSubClass( new PrimaryButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 3 ) ) );
			AddSubClass( new PositiveButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 4 ) ) );
			AddSubClass( new NegativeButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 5 ) ) );
			AddSubClass( new HotspotButton( this, new ThemeSubClassId( ThemeSubClassGroup.User, 0, 6 ) ) );
		}

		#endregion

		#region Default Button

		/// <summary>
		/// Shared drawing path for every button style; subclasses change only the property values
		/// set in their constructors.
		/// </summary>
		private class BaseButton : ThemedButton
		{
			public BaseButton( ThemeClass themeClass, string name, ThemeSubClassId id)
				: base( themeClass, name, id)
			{}
			#region ThemedButton Implementation

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
                // The subclass's own _prop is the style being drawn, and the caller's props go
                // along as a separate argument; both hooks sit in front of the call so a subclass
                // could swap the properties or state without rewriting Draw.
                ThemeHelper.DrawThemeShape(dc, rect, GetProps(_prop, state), props, GetState(state));
			}

            /// <summary>
            /// Returns its input unchanged; none of the styles here overrides it, so each draws
            /// with its constructor's values.
            /// </summary>
            protected virtual ThemeProp GetProps(ThemeProp prop, ControlState state)
            {
                return prop;
            }
            /// <summary>
            /// Returns the state unchanged; no style here overrides it.
            /// </summary>
            protected virtual ControlState GetState(ControlState state)
            {
                return state;
            }
			#endregion
		}

		private class DfltButton : BaseButton
		{
            public DfltButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Button", id)
			{
				// Fixed white fill with a black border.
				_prop.BgColor = new ThemeColorRef( Color.White, 0, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0, 0 );
				_prop.BorderWidth = 1;
				_prop.FontColor = new ThemeColorRef( null, 1, 0 );
				_prop.Shape = ShapeType.RoundedRect1;
			}
        }

		#endregion
		#region Tool Button

		private class ToolButton : BaseButton
		{
            public ToolButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Tool Button", id)
			{
                // FromArgb with three arguments gives an opaque dark grey fill, the only fixed
                // fill besides the default style's white.
                _prop.BgColor = new ThemeColorRef(Color.FromArgb(51, 51, 51), 0, 0);
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0, 0 );
				_prop.BorderWidth = 1;
                _prop.FontColor = new ThemeColorRef(null, 3, 0);
				_prop.Shape = ShapeType.RoundedRect1;
			}
		}

		#endregion
		#region Accent Button

		private class AccentButton : BaseButton
		{
            public AccentButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Accent Button", id)
			{
				// Passes null instead of a fixed Color; the Primary, Positive, Negative and
				// Hotspot styles follow the same form and differ only in the second argument.
				_prop.BgColor = new ThemeColorRef( null, 4, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0, 0 );
				_prop.BorderWidth = 1;
				_prop.FontColor = new ThemeColorRef( null, 1, 0 );
				_prop.Shape = ShapeType.RoundedRect1;
			}
        }

		#endregion
		#region Primary Button

		private class PrimaryButton : BaseButton
		{
            public PrimaryButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Primary Button", id)
			{
				_prop.BgColor = new ThemeColorRef( null, 5, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0, 0 );
				_prop.BorderWidth = 1;
                _prop.FontColor = new ThemeColorRef(null, 3, 0);
				_prop.Shape = ShapeType.RoundedRect1;
			}
		}

		#endregion
		#region Positive Button

		private class PositiveButton : BaseButton
		{
            public PositiveButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Positive Button", id)
			{
				_prop.BgColor = new ThemeColorRef( null, 7, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0, 0 );
				_prop.BorderWidth = 1;
                _prop.FontColor = new ThemeColorRef(null, 3, 0);
				_prop.Shape = ShapeType.RoundedRect1;
			}
		}

		#endregion
		#region Negative Button

		private class NegativeButton : BaseButton
		{
            public NegativeButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Negative Button", id)
			{
				_prop.BgColor = new ThemeColorRef( null, 8, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0, 0 );
				_prop.BorderWidth = 1;
                _prop.FontColor = new ThemeColorRef(null, 3, 0);
				_prop.Shape = ShapeType.RoundedRect1;
			}
		}

		#endregion
		#region Hotspot Button

		private class HotspotButton : BaseButton
		{
            public HotspotButton(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Hotspot Button", id)
			{
				_prop.BgColor = new ThemeColorRef( null, 9, 0 );
                // The only button style whose border is not black: an opaque mid-grey.
                _prop.BorderColor = new ThemeColorRef(Color.FromArgb(153, 153, 153), 0, 0);
				_prop.BorderWidth = 1;
				_prop.FontColor = new ThemeColorRef( null, 1, 0 );
				_prop.Shape = ShapeType.RoundedRect1;
			}
		}

		#endregion
	}
}
