/*
 * Supplies checkbox and radio button drawing by mapping each frame and mark part to a part object
 * whose props come from the owning theme. Every part first calls GetCheckBrushAndPen, which turns
 * the props and the control state into a brush and pen, or into nulls; a null brush makes Draw
 * return without painting. The one subclass paints nothing itself and swaps its background part
 * for a transparent one.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.Themes;


namespace PelteMex.AtlasTheme
{
	public class BmsDfltStateControlClass : ThemeStateControlClass
	{
		public BmsDfltStateControlClass( Theme theme )
			: base( theme, null )
		{
			_supportsStyleSet = true;

			AddSubClass( new DfltStateControl( this, new ThemeSubClassId(
				ThemeSubClassGroup.System, 0, 0 ) ) );
		}

		/// <summary>
		/// Four part values get custom objects; any other part value goes to the base class.
		/// </summary>
		protected override ThemePart CreatePart( ThemeStateControlClass.Part part )
		{
			switch( part )
			{
				case ThemeStateControlClass.Part.CheckFrame:
					return new DfltCheckFramePart( this );
				case ThemeStateControlClass.Part.CheckCheck:
					return new DfltCheckCheckPart( this );
				case ThemeStateControlClass.Part.RadioFrame:
					return new DfltRadioFramePart( this );
				case ThemeStateControlClass.Part.RadioRadio:
					return new DfltRadioCheckPart( this );
				default:
					return base.CreatePart( part );
			}
		}

		class DfltStateControl : ThemedStateControl
		{
			public DfltStateControl( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Default Check Box", id )
			{
			}

			/// <summary>
			/// Only the Background part is replaced, with one that paints a transparent fill and
			/// border; every other part value gets null here.
			/// </summary>
			protected override ThemePart CreatePart( ThemeStateControlClass.Part part )
			{
				// get rid of the BG Color DRAWING for the CheckBox/CheckBoxPart class
				if( part == ThemeStateControlClass.Part.Background )
				{
					return new BackgroundPart( this );
				}

				return null;
			}


			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
			}


			class BackgroundPart : ThemePart
			{
				// Transparent color
				public BackgroundPart( ThemeSubClass subClass )
					: base( subClass, "BackgroundPart" )
				{
					_prop.BgColor = Color.Transparent;
					_prop.BorderColor = Color.Transparent;
				}
			}
		}

		/// <summary>
		/// Shared base of the four parts; each derived constructor replaces its props with an
		/// object taken from the theme.
		/// </summary>
		class DfltStatePart : ThemePart
		{
			public DfltStatePart( ThemeClass themeClass, string name )
				: base( themeClass, name )
			{
			}

			/// <summary>
			/// Frames are always drawn. A mark is drawn only in the five checked states listed
			/// here, and in any other state both outputs come back null so callers return early.
			/// Both the brush and the pen are new GDI objects on each call.
			/// </summary>
			public void GetCheckBrushAndPen( ControlState state, bool isFrame,
				Rectangle rect, out Brush bgBrush, out Pen borderPen )
			{
				if( isFrame == false && state != ControlState.PressedChecked &&
					state != ControlState.CheckedHot &&
					state != ControlState.DisabledChecked &&
					state != ControlState.SkippedChecked &&
					state != ControlState.SkippedDisabledChecked )
				{
					bgBrush = null;
					borderPen = null;
					return;
				}

				Color bgColor = (Color) _prop.BgColor;
				Color borderColor = (Color) _prop.BorderColor;
				ThemeGradient gradType = (ThemeGradient) _prop.BgGradient;
				// Both colors pass through StateColor with the control state before the brush and
				// pen are made from them.
				bgColor = ThemeHelper.StateColor( bgColor, state );
				borderColor = ThemeHelper.StateColor( borderColor, state );

				// No gradient gives a flat brush. Otherwise the helper builds a gradient across
				// rect from the state-adjusted fill color to the gradient color, which is not
				// state-adjusted.
				if( gradType == ThemeGradient.None )
				{
					bgBrush = new SolidBrush( bgColor );
				}
				else
				{
					bgBrush = ThemeHelper.CreateBrush( rect, gradType,
						bgColor, (Color) _prop.BgGradientColor );
				}

				borderPen = new Pen( borderColor, (int) _prop.BorderWidth );
			}
		}

		class DfltCheckFramePart : DfltStatePart
		{
			public DfltCheckFramePart( ThemeClass themeClass )
				: base( themeClass, "CheckFramePart" )
			{
				// The part uses the theme's CheckFrameProps in place of its own props, so the
				// frame look is set on the theme; the cast fails under any other theme type.
				_prop = ( (BmsDfltTheme) _theme ).CheckFrameProps;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props,
				ControlState state )
			{
				Brush bgBrush;
				Pen borderPen;
				// The corner radius comes from the theme rather than from the props.
				int round = ( (BmsDfltTheme) _theme ).CheckFrameRadius;
				GetCheckBrushAndPen( state, true, rect, out bgBrush, out borderPen );
				if( bgBrush == null )
					return;

				ThemeHelper.DrawShape( dc.Graphics, rect, round, bgBrush, borderPen );
			}

			public override int GetPartThickness()
			{
				// Thickness is the frame border width plus 3, so a border of 2 gives 5.
				return (int) ( (BmsDfltTheme) _theme ).CheckFrameProps.BorderWidth + 3;
			}
		}

		class DfltCheckCheckPart : DfltStatePart
		{
			public DfltCheckCheckPart( ThemeClass themeClass )
				: base( themeClass, "CheckCheckPart" )
			{
				_prop = ( (BmsDfltTheme) _theme ).CheckCheckProps;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props,
				ControlState state )
			{
				// The mark uses the theme's checkmark shape and is drawn only in checked states,
				// since other states yield a null brush.
				ThemeShape shape = _theme.Shapes[ShapeType.Checkmark];

				Brush bgBrush;
				Pen borderPen;
				GetCheckBrushAndPen( state, false, rect, out bgBrush, out borderPen );
				if( bgBrush == null )
					return;

				shape.Draw( dc, rect, bgBrush, borderPen );
			}
		}

		class DfltRadioFramePart : DfltStatePart
		{
			public DfltRadioFramePart( ThemeClass themeClass )
				: base( themeClass, "RadioFramePart" )
			{
				_prop = ( (BmsDfltTheme) _theme ).RadioFrameProps;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props,
				ControlState state )
			{
				Brush bgBrush;
				Pen borderPen;
				// The radio frame reads the same CheckFrameRadius as the checkbox frame and draws
				// it as a capsule path inside rect.
				int round = ( (BmsDfltTheme) _theme ).CheckFrameRadius;
				GetCheckBrushAndPen( state, true, rect, out bgBrush, out borderPen );
				if( bgBrush == null )
					return;

				GraphicsPath path = ThemeHelper.Capsule( rect, round );
				if( path == null )
					return;

				ThemeHelper.DrawShape( dc.Graphics, path, bgBrush, borderPen );
			}

			public override int GetPartThickness()
			{
				// Border width plus 5, so a border of 1 gives 6.
				return (int) ( (BmsDfltTheme) _theme ).RadioFrameProps.BorderWidth + 5;
			}
		}

		class DfltRadioCheckPart : DfltStatePart
		{
			/// <summary>
			/// Fixed value passed to Capsule where the radio frame passes its radius, so the dot's
			/// rounding does not follow the theme.
			/// </summary>
			const int BorderWidth = 1;

			public DfltRadioCheckPart( ThemeClass themeClass )
				: base( themeClass, "RadioCheckPart" )
			{
				_prop = ( (BmsDfltTheme) _theme ).RadioCheckProps;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props,
				ControlState state )
			{
				Brush bgBrush;
				Pen borderPen;
				GetCheckBrushAndPen( state, false, rect, out bgBrush, out borderPen );
				if( bgBrush == null )
					return;

				GraphicsPath path = ThemeHelper.Capsule( rect, BorderWidth );
				if( path == null )
					return;

				ThemeHelper.DrawShape( dc.Graphics, path, bgBrush, borderPen );
			}
		}
	}
}
