/*
 * Registers six button styles and draws all of them through one shared path. Each style is a
 * DfltButton subclass whose constructor fills the inherited _prop. When a button is drawn,
 * DfltButton.Draw passes that stored _prop, together with the caller's props and control state, to
 * ThemeHelper.DrawThemeShape. Only the values in _prop and the display name tell the styles apart.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.LWData;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	/// <summary>
	/// Six button shapes, one subclass each. They sit in User group 100 at indexes 0 to 5.
	/// </summary>
	public class VividButtonClass : ThemeButtonClass
	{
		public VividButtonClass(Theme theme) : base(theme, null)
		{
            // Lets these buttons take their colours from a style set.
            _supportsStyleSet = true;

            // The index is part of the id, so inserting a shape shifts the ids of later shapes.
            AddSubClass(new DfltButton1(this, new ThemeSubClassId(ThemeSubClassGroup.User, 100, 0)));

            // Each later call repeats this pattern with the next index, so the ids 0 to 5 follow
            // the order of DfltButton1 to DfltButton6.
            AddSubClass(new DfltButton2(this, new ThemeSubClassId(ThemeSubClassGroup.User, 100, 1)));

            AddSubClass(new DfltButton3(this, new ThemeSubClassId(ThemeSubClassGroup.User, 100, 2)));

            AddSubClass(new DfltButton4(this, new ThemeSubClassId(ThemeSubClassGroup.User, 100, 3)));

            AddSubClass(new DfltButton5(this, new ThemeSubClassId(ThemeSubClassGroup.User, 100, 4)));

            AddSubClass(new DfltButton6(this, new ThemeSubClassId(ThemeSubClassGroup.User, 100, 5)));
		}

        /// <summary>
        /// Shared drawing for all shapes. DrawThemeShape combines this subclass's _prop with the
        /// props passed in.
        /// </summary>
        class DfltButton : ThemedButton
        {
            /// <summary>
            /// Leaves _prop untouched. The base constructor runs before each derived constructor
            /// body, so the derived bodies write _prop after the base has finished its own setup.
            /// </summary>
            public DfltButton(ThemeClass themeClass, string name, ThemeSubClassId id) :
                base(themeClass, name, id)
            {
            }

            /// <summary>
            /// Keeps no state of its own, so any change here alters every shape at once.
            /// </summary>
            public override void Draw(AtomDC dc, System.Drawing.Rectangle rect, ThemeProp props, ControlState state)
            {
                ThemeHelper.DrawThemeShape(dc, rect, _prop, props, state);
            }
        }

        /// <summary>
        /// The subclasses differ only in name and Shape. All have a white fill and a black 2 pixel
        /// border.
        /// </summary>
        class DfltButton1 : DfltButton
        {
            public DfltButton1(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Rectangle Button", id)
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 2;
                // Shape is the one prop that changes between DfltButton1 and DfltButton6. The
                // fill, border colour and border width lines are repeated in each constructor, so
                // a change to those defaults has to be made six times.
                _prop.Shape = ShapeType.Rectangle;
            }
        }

        class DfltButton2 : DfltButton
        {
            public DfltButton2(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Rounded Button 1", id)
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 2;
                // RoundedRect1, RoundedRect2 and RoundedRect3 are three separate ShapeType values,
                // each behind its own subclass and id index.
                _prop.Shape = ShapeType.RoundedRect1;
            }
        }

        class DfltButton3 : DfltButton
        {
            public DfltButton3(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Rounded Button 2", id)
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 2;
                _prop.Shape = ShapeType.RoundedRect2;
            }
        }

        class DfltButton4 : DfltButton
        {
            public DfltButton4(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Rounded Button 3", id)
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 2;
                _prop.Shape = ShapeType.RoundedRect3;
            }
        }

        class DfltButton5 : DfltButton
        {
            public DfltButton5(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Circle Button", id)
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 2;
                // Circle sits at index 4, between the rounded shapes and Capsule.
                _prop.Shape = ShapeType.Circle;
            }
        }

        class DfltButton6 : DfltButton
        {
            public DfltButton6(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Capsule Button", id)
            {
                _prop.BgColor = new ThemeColorRef(Color.White, 0);
                _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                _prop.BorderWidth = 2;
                // Capsule at index 5 is the last subclass registered, so a new shape appended
                // after it would take index 6 without moving any existing id.
                _prop.Shape = ShapeType.Capsule;
            }
        }
	}
}
