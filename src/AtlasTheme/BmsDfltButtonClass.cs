/*
 * Defines a button class with six user subclasses that share one drawing routine and differ only
 * in name and outline shape: rectangle, three rounded rectangles, circle and capsule. Each
 * subclass gives itself a white fill, a black border and a width of 2 in its constructor. The
 * shared Draw passes those props to a helper along with the caller's props and the control state.
 */
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class BmsDfltButtonClass : ThemeButtonClass
	{
		public BmsDfltButtonClass( Theme theme ) : base( theme, null )
		{
			_supportsStyleSet = true;

			// Ids run from 0 to 5 in the user group under 100, in the same order as DfltButton1 to
			// DfltButton6, so the order of these calls fixes which id each shape gets.
			AddSubClass(new DfltButton1( this, new ThemeSubClassId(
			  ThemeSubClassGroup.User, 100, 0 )));
			AddSubClass( new DfltButton2( this, new ThemeSubClassId(
				 ThemeSubClassGroup.User, 100, 1 )));
			AddSubClass( new DfltButton3( this, new ThemeSubClassId(
				 ThemeSubClassGroup.User, 100, 2 )));
			AddSubClass( new DfltButton4( this, new ThemeSubClassId(
				 ThemeSubClassGroup.User, 100, 3 )));
			AddSubClass( new DfltButton5( this, new ThemeSubClassId(
				 ThemeSubClassGroup.User, 100, 4 )));
			AddSubClass( new DfltButton6( this, new ThemeSubClassId(
				 ThemeSubClassGroup.User, 100, 5 )));
		}

		/// <summary>
		/// Common base that keeps no state beyond _prop and leaves all drawing to ThemeHelper.
		/// </summary>
		class DfltButton : ThemedButton
		{
			public DfltButton( ThemeClass themeClass, string name, ThemeSubClassId id )
				: base( themeClass, name, id )
			{
			}


			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				// This subclass's own _prop and the caller's props both go to the helper with the
				// state, so how the two combine is decided there.
				ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
			}
		}

		class DfltButton1 : DfltButton
		{
			public DfltButton1( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Rectangle Button", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0 );
				_prop.BorderWidth = 2;
				// Shape is the only setting that varies between the six subclasses.
				_prop.Shape = ShapeType.Rectangle;
			}
		}

		class DfltButton2 : DfltButton
		{
			public DfltButton2( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Rounded Button 1", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0 );
				_prop.BorderWidth = 2;
				_prop.Shape = ShapeType.RoundedRect1;
			}
		}

		class DfltButton3 : DfltButton
		{
			public DfltButton3( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Rounded Button 2", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0 );
				_prop.BorderWidth = 2;
				_prop.Shape = ShapeType.RoundedRect2;
			}
		}

		class DfltButton4 : DfltButton
		{
			public DfltButton4( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Rounded Button 3", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0 );
				_prop.BorderWidth = 2;
				_prop.Shape = ShapeType.RoundedRect3;
			}
		}

		class DfltButton5 : DfltButton
		{
			public DfltButton5( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Circle Button", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0 );
				_prop.BorderWidth = 2;
				_prop.Shape = ShapeType.Circle;
			}
		}

		class DfltButton6 : DfltButton
		{
			public DfltButton6( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Capsule Button", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0 );
				_prop.BorderColor = new ThemeColorRef( Color.Black, 0 );
				_prop.BorderWidth = 2;
				_prop.Shape = ShapeType.Capsule;
			}
		}
	}
}
