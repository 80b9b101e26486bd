/*
 * Registers a family of flat, rectangular button looks with the theme: the constructor builds one
 * nested subclass per look and hands each to AddSubClass under a User-group id. Every look derives
 * from BaseButton, whose Draw passes the look's stored properties, the caller's properties and the
 * control state to ThemeHelper.DrawThemeShape. The looks differ only in the colors their
 * constructors write into the inherited _prop before any drawing happens. All of them keep a zero
 * border width, a black border color and a rectangle shape.
 */
using System;
using System.Drawing;

using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class FlatButtonClass : ThemeButtonClass
	{
		public FlatButtonClass(Theme theme) : base(theme, null)
		{
            _supportsStyleSet = true;

			// The third id argument takes the SpecialSubClass members Default and User1 to User5;
			// the last look passes a literal 6 instead of an enum member, so its id is the raw
			// value 6 whatever the enum's members hold.
			AddSubClass(new DfltButton(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, (int)SpecialSubClass.Default)));
			AddSubClass(new FolderButton(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, (int)SpecialSubClass.User1)));
            AddSubClass(new ActionButton(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, (int)SpecialSubClass.User2)));
            AddSubClass(new HistoricalButton(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, (int)SpecialSubClass.User3)));
            AddSubClass(new TransparentButton(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, (int)SpecialSubClass.User4)));
            AddSubClass(new HighlightButton(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, (int)SpecialSubClass.User5)));
            AddSubClass(new ActionButton2(this, new ThemeSubClassId(ThemeSubClassGroup.User, 0, 6)));
		}

        /// <summary>
        /// Shared base for every look here. Draw goes through two virtual hooks, so a derived look
        /// can change the properties or the state per call without rewriting Draw.
        /// </summary>
        private class BaseButton : ThemedButton
        {
            public BaseButton(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id) { }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // get_props receives the look's own _prop, while props is the caller's set, so
                // both reach DrawThemeShape; with the default hooks both values pass through
                // unchanged.
                ThemeHelper.DrawThemeShape(dc, rect, get_props(_prop, state), props, get_state(state));
            }

            /// <summary>
            /// Returns the stored properties as they are; no look in this class overrides this hook
            /// or get_state.
            /// </summary>
            protected virtual ThemeProp get_props(ThemeProp prop, ControlState state)
            {
                return prop;
            }

            protected virtual ControlState get_state(ControlState state)
            {
                return state;
            }
        }

        private class DfltButton : BaseButton
        {
            /// <summary>
            /// Registered under SpecialSubClass.Default. Its font color is a ThemeColorRef with no
            /// literal color and 1 as the second argument, the same font reference used by the
            /// folder, transparent and second action looks.
            /// </summary>
            public DfltButton(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Default Button", id) 
            {
                _prop.BgColor = new ThemeColorRef(Color.FromArgb(0xEE, 0xEE, 0xEE), 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
                _prop.FontColor = new ThemeColorRef(null, 1);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
        private class FolderButton : BaseButton
        {
            public FolderButton(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Folder Button", id) 
            {
                _prop.BgColor = new ThemeColorRef(Color.FromArgb(0xFF, 0xCC, 0x33), 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
                _prop.FontColor = new ThemeColorRef(null, 1);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
        private class ActionButton : BaseButton
        {
            public ActionButton(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Action Button", id) 
            {
                // Unlike the other looks, its font color reference passes 3 as the second
                // argument, again with no literal color.
                _prop.BgColor = new ThemeColorRef(Color.FromArgb(0x33, 0x99, 0xFF), 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
                _prop.FontColor = new ThemeColorRef(null, 3);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
        private class HistoricalButton : BaseButton
        {
            public HistoricalButton(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Historical Button", id) 
            {
                _prop.BgColor = new ThemeColorRef(Color.FromArgb(0xCC, 0xCC, 0xCC), 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
                // Background, border and font all use literal colors here, so none of this look's
                // colors come through a null-color reference.
                _prop.FontColor = new ThemeColorRef(Color.FromArgb(0x66, 0x66, 0x66), 0);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
        private class TransparentButton : BaseButton
        {
            public TransparentButton(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Transparent Button", id) 
            {
                // A Color.Transparent background lets whatever lies underneath show through the
                // button's area.
                _prop.BgColor = new ThemeColorRef(Color.Transparent, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
                _prop.FontColor = new ThemeColorRef(null, 1);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
        private class HighlightButton : BaseButton
        {
            public HighlightButton(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Highlight Button", id) 
            {
                // Literal black background, with the same literal font color value as the
                // historical look.
                _prop.BgColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
				_prop.FontColor = new ThemeColorRef(Color.FromArgb(0x66, 0x66, 0x66), 0);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
        private class ActionButton2 : BaseButton
        {
            public ActionButton2(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Action Button 2", id)
            {
                // The only look whose background comes from a null-color reference (second
                // argument 2) instead of a literal color.
                _prop.BgColor = new ThemeColorRef(null, 2);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 0;
                _prop.FontColor = new ThemeColorRef(null, 1);
                _prop.Shape = ShapeType.Rectangle;
            }
        }
    }
}
