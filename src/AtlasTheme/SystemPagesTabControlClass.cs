/*
 * Draws tab controls in a modal look and a page look, registered as system sub-classes 0 and 1 to
 * match TabControlSubClassId. BaseTabControl holds three property sets: one for tabs, one for the
 * selected tab, and one for the area around the tabs. It also creates the part objects that read
 * these sets back through their _subClass reference when drawing. The two derived controls differ
 * only in their colours, tab metrics and, for the modal look, the strip behind the tabs. Drawing
 * the preview temporarily sets the OverrideBorder fields, which the parts check before using their
 * normal border width and radius.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesTabControlClass : ThemeTabControlClass
	{
		internal enum TabControlSubClassId
		{
			Modal = 0,
			Page   = 1,
		}

		public SystemPagesTabControlClass(Theme theme) : base( theme, null )
		{
			AddSubClass( new ModalTabControl( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 0 ) ) );
			AddSubClass( new PageTabControl( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 1 ) ) );
		}

		private class BaseTabControl : ThemedTabControl
		{
			/// <summary>
			/// TabProps styles tabs that are not selected. TabSelectProps styles the selected tab.
			/// TabBackgroundProps is read by BackgroundPart.
			/// </summary>
			public ThemeProp TabProps;
			public ThemeProp TabSelectProps;
			public ThemeProp TabBackgroundProps;

			public int TabRadius;
			/// <summary>
			/// A value of -1 means no override; any value &gt;= 0 replaces the normal radius or
			/// border width in BackgroundPart and MiddlePart.
			/// </summary>
			public int OverrideBorderRadius = -1;
			public int OverrideBorderWidth = -1;
 
			public BaseTabControl( ThemeClass themeClass, string name, ThemeSubClassId id ) : base( themeClass, name, id )
			{
				// These objects must exist before SetTabProps runs, because derived overrides
				// write into them. The derived constructors have empty bodies, so calling a
				// virtual method here is enough to set them up.
				TabProps = new ThemeProp( _theme, null );
				TabSelectProps = new ThemeProp( _theme, null );
				TabBackgroundProps = new ThemeProp( _theme, null );

				SetTabProps();
			}

			/// <summary>
			/// Derived overrides call this first and then set their own tab styles.
			/// </summary>
			protected virtual void SetTabProps()
			{
				_prop.BgColor = new ThemeColorRef( Color.White );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( null, null, 0 );
				_prop.BorderWidth = 0;
				_prop.Shape = ShapeType.RoundedRect1;
				TabRadius = 5;
			}


			/// <summary>
			/// Tab size comes from the preview height: a 48 px preview gives tabs 12 px tall and 16
			/// px wide. The part below them fills the remaining 36 px.
			/// </summary>
			public override void DrawPreview( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				int tabHeight = rect.Height / 4;
				int tabWidth = rect.Height / 3;

				// Set before the parts draw and reset to -1 afterwards. Without the reset, later
				// full-size drawing would keep the thin preview border and small radius.
				OverrideBorderWidth = 1;
				OverrideBorderRadius = 2;

				_parts[0].Draw( dc,
								new Rectangle(
									rect.X,
									rect.Y + tabHeight,
									rect.Width,
									rect.Height - tabHeight) );

				// Three tabs are drawn side by side. The first is given ControlState.Focus so it
				// draws with the selected style.
				_parts[3].Draw( dc,
								new Rectangle(
									rect.X,
									rect.Y,
									tabWidth,
									tabHeight),
									ControlState.Focus );
		

				_parts[3].Draw( dc,
								new Rectangle(
									rect.X + tabWidth,
									rect.Y,
									tabWidth,
									tabHeight) );

				_parts[3].Draw( dc,
								new Rectangle(
									rect.X + tabWidth * 2,
									rect.Y,
									tabWidth,
									tabHeight) );

				OverrideBorderWidth = -1;
				OverrideBorderRadius = -1;
			}

			public override Rectangle GetRect( ThemeRect rectType, Rectangle rect, ThemeProp props )
			{
				switch( rectType )
				{
					case ThemeRect.Client:
					{
						int cornerRadius = TabRadius;
						int borderWidth = (int)TabProps.BorderWidth;
						// Using the base radius 5 and border 0, this gives max(2, 0) = 2 px on
						// three sides and 3 px on the remaining one.
						int margin = Math.Max( cornerRadius / 2, borderWidth );
						return ThemeHelper.InsetRect( rect, margin, margin, 3, margin );
					}
				}

				return rect;
			}


			protected override ThemePart CreatePart( ThemedTabControl.Part part )
			{
				switch( part )
				{
					case ThemedTabControl.Part.Background:
						return new BackgroundPart( this );
						
					// Left, right and middle tabs all use MiddlePart, so end tabs look the same as
					// inner ones.
					case ThemedTabControl.Part.TabLeft:
						return new MiddlePart( this );

					case ThemedTabControl.Part.TabRight:
						return new MiddlePart( this );

					case ThemedTabControl.Part.TabMiddle:
						return new MiddlePart( this );

					case ThemedTabControl.Part.Body:
						return new BodyPart( this );

					case ThemedTabControl.Part.TabBackground:
						return new TabBackgroundPart( this );
				}
				
				// Any part not listed gets no drawing object.
				return null;
			}

			protected class BackgroundPart : TabControlBackgroundPart
			{
				public BackgroundPart( SystemPagesTabControlClass.BaseTabControl subClass ) : base( subClass ) { }

				public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
				{
					// Every part casts _subClass to BaseTabControl, so parts work only for
					// sub-classes derived from it.
					ThemeProp bgProp = ((BaseTabControl)_subClass).TabBackgroundProps;

					Brush bgBrush = ThemeHelper.CreateBrush(
											rect,
											(ThemeGradient)bgProp.BgGradient,
											ThemeHelper.StateColor((Color)bgProp.BgColor, state),
											((Color)bgProp.BgGradientColor)
										);

					// The preview override wins when it is >= 0. Otherwise the radius is TabRadius
					// and the border is TabBackgroundProps' width.
					int radius = ((BaseTabControl)_subClass).OverrideBorderRadius >= 0 ? ((BaseTabControl)_subClass).OverrideBorderRadius :  ((BaseTabControl)_subClass).TabRadius;
					int border = ((BaseTabControl)_subClass).OverrideBorderWidth >= 0 ? ((BaseTabControl)_subClass).OverrideBorderWidth :  (int)bgProp.BorderWidth;

					// Only the bottom corners are rounded, so this area meets the tab row with a
					// straight top edge.
					ThemeHelper.DrawShape(
									dc.Graphics,
									rect,
									ThemeHelper.RoundRectLocation.Bottom,
									radius,
									bgBrush,
									ThemeHelper.CreatePen(ThemeHelper.StateColor((Color)bgProp.BorderColor, state), border, ThemeLineStyle.Solid)
								);
				}
			}

			protected class BodyPart : TabControlBodyPart
			{
				public BodyPart( SystemPagesTabControlClass.BaseTabControl subClass ) : base( subClass ) { }
				
 				/// <summary>
 				/// Intentionally paints nothing, leaving the body to the background and the
 				/// content.
 				/// </summary>
 				public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
				{
				}
			}


			protected class TabBackgroundPart : TabControlTabBackgroundPart
			{
				public TabBackgroundPart( SystemPagesTabControlClass.BaseTabControl subClass ) : base( subClass )
				{
				}

				public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
				{
					// A fixed dark grey fill that ignores props and state.
					Color bgColor = Color.FromArgb( 255, 64, 64, 64 );
					Brush bgBrush = ThemeHelper.CreateBrush( rect, ThemeGradient.None, bgColor, bgColor );
					dc.Graphics.FillRectangle( bgBrush, rect );
				}
			}

			protected class MiddlePart : TabControlTabMiddlePart
			{
				public MiddlePart( SystemPagesTabControlClass.BaseTabControl subClass ) : base( subClass ) { }

				public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
				{
					ThemeProp myProps;
					// Only Focus alone, or Focus together with Mouse, counts as selected. Any
					// other state combination uses the normal tab style.
					if( state == ControlState.Focus || state == (ControlState.Focus | ControlState.Mouse ) )
						myProps = ((BaseTabControl)_subClass).TabSelectProps;
					else
						myProps = ((BaseTabControl)_subClass).TabProps;

					int border = ((BaseTabControl)_subClass).OverrideBorderWidth >= 0 ? ((BaseTabControl)_subClass).OverrideBorderWidth :  (int)myProps.BorderWidth;
					int radius = ((BaseTabControl)_subClass).OverrideBorderRadius >= 0 ? ((BaseTabControl)_subClass).OverrideBorderRadius :  ((BaseTabControl)_subClass).TabRadius;

					// Rectangle is a struct, so only this local copy shrinks. The tab is drawn one
					// pixel shorter than the rect it was given.
					rect.Height -= 1;

					Brush bgBrush = ThemeHelper.CreateBrush(
											rect,
											(ThemeGradient)myProps.BgGradient,
											ThemeHelper.StateColor((Color)myProps.BgColor, state),
											(Color)myProps.BgGradientColor
										);

					// Only the top corners are rounded. The pen's line style comes from the chosen
					// property set, unlike BackgroundPart, which always uses a solid line.
					ThemeHelper.DrawShape(
									dc.Graphics,
									rect,
									ThemeHelper.RoundRectLocation.Top,
									radius,
									bgBrush,
									ThemeHelper.CreatePen( ThemeHelper.StateColor((Color)myProps.BorderColor, state), border, (ThemeLineStyle)myProps.BorderStyle )
								);
				}
			}



		}


		private class ModalTabControl : BaseTabControl
		{
			public ModalTabControl( ThemeClass themeClass, ThemeSubClassId id ) : base( themeClass, "Modal Tab Control", id )
			{
			}

			/// <summary>
			/// Metrics that are not listed here come from the base class.
			/// </summary>
			public override int GetTabMetric( ThemedTabControl.TabMetrics metric )
			{
				switch( metric )
				{
					case ThemedTabControl.TabMetrics.FirstTabInset:
						return 12;

					case ThemedTabControl.TabMetrics.TabSpacing:
						return 5;

					case ThemedTabControl.TabMetrics.TabHeadroom:
						return 9;
				}

				return base.GetTabMetric( metric );
			}

			protected override void SetTabProps()
			{
				base.SetTabProps();

				_prop.Shape = ShapeType.RoundedRect1;

				// Tabs that are not selected fade from light to dark grey; the selected tab is
				// plain white.
				TabProps.BgColor = new ThemeColorRef( Color.FromArgb( 255, 204, 204, 204 ) );
				TabProps.BgGradient = ThemeGradient.Down;
				TabProps.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 68, 68, 68 ) );
				TabProps.BorderColor = (ThemeColorRef) Color.Transparent;
				TabProps.BorderWidth = 0;
				TabProps.FontSize = 16;
				TabProps.FontColor = (ThemeColorRef) Color.Gray;
				TabProps.FontBgColor = (ThemeColorRef) Color.Transparent;
				TabProps.FontStyle = new ThemeEnumRef<FontStyle>( null, FontStyle.Regular );

				TabSelectProps.BgColor = (ThemeColorRef) Color.White;
				TabSelectProps.BgGradient = ThemeGradient.None;
				TabSelectProps.BorderColor = (ThemeColorRef) Color.Transparent;
				TabSelectProps.BorderWidth = 0;
				TabSelectProps.FontSize = 16;
				TabSelectProps.FontColor = (ThemeColorRef) Color.FromArgb( 255, 45, 45, 45 );
				TabSelectProps.FontBgColor = (ThemeColorRef) Color.Transparent;
				TabSelectProps.FontStyle = new ThemeEnumRef<FontStyle>( null, FontStyle.Regular );

				TabBackgroundProps.BgColor = (ThemeColorRef) Color.White;
				TabBackgroundProps.BgGradient = ThemeGradient.Down;
				TabBackgroundProps.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 213, 213, 213 ) );
				TabBackgroundProps.BorderColor = (ThemeColorRef) Color.Transparent;
				TabBackgroundProps.BorderWidth = 0;
			}


			/// <summary>
			/// Only the strip behind the tabs is replaced; every other part comes from
			/// BaseTabControl.
			/// </summary>
			protected override ThemePart CreatePart( ThemedTabControl.Part part )
			{
				if( part == ThemedTabControl.Part.TabBackground )
					return new ModalTabBackgroundPart( this );
				else
					return base.CreatePart( part );
			}

			protected class ModalTabBackgroundPart : BaseTabControl.TabBackgroundPart
			{
				public ModalTabBackgroundPart( SystemPagesTabControlClass.BaseTabControl subClass ) : base( subClass )
				{
				}

				public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
				{
					Color bgColor = Color.FromArgb( 255, 64, 64, 64 );
					Brush bgBrush = ThemeHelper.CreateBrush( rect, ThemeGradient.None, bgColor, bgColor );

					// Unlike the base strip, this one is filled with top corners of radius 6,
					// using a zero-width pen in the fill colour.
					int borderRadius = 6;
					int borderWidth = 0;
					ThemeHelper.DrawShape(
									dc.Graphics,
									rect,
									ThemeHelper.RoundRectLocation.Top,
									borderRadius,
									bgBrush,
									ThemeHelper.CreatePen( bgColor, borderWidth, ThemeLineStyle.Solid )
								);
				}
			}
		}

		private class PageTabControl : BaseTabControl
		{
			public PageTabControl( ThemeClass themeClass, ThemeSubClassId id ) : base( themeClass, "Page Tab Control", id )
			{
			}


			public override int GetTabMetric( ThemedTabControl.TabMetrics metric )
			{
				switch( metric )
				{
					case ThemedTabControl.TabMetrics.FirstTabInset:
						// Starts the first tab 130 px in, compared with 12 px for the modal look.
						return 130;

					case ThemedTabControl.TabMetrics.TabSpacing:
						return 5;

					case ThemedTabControl.TabMetrics.TabHeadroom:
						return 9;
				}

				return base.GetTabMetric( metric );
			}

			protected override void SetTabProps()
			{
				base.SetTabProps();

				TabProps.BgColor = new ThemeColorRef( Color.FromArgb( 255, 152, 152, 152 ) );
				TabProps.BgGradient = ThemeGradient.Down;
				TabProps.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 124, 124, 124 ) );
				TabProps.BorderColor = (ThemeColorRef) Color.Transparent;
				TabProps.BorderWidth = 0;
				TabProps.FontSize = 16;
				TabProps.FontColor = (ThemeColorRef) Color.Gray;
				TabProps.FontBgColor = (ThemeColorRef) Color.Transparent;
				TabProps.FontStyle = new ThemeEnumRef<FontStyle>( null, FontStyle.Regular );

				// The selected tab and TabBackgroundProps use the same grey (198), so the selected
				// tab matches the area BackgroundPart paints.
				TabSelectProps.BgColor = new ThemeColorRef( Color.FromArgb( 255, 198, 198, 198 ) );
				TabSelectProps.BgGradient = ThemeGradient.None;
				TabSelectProps.BorderColor = (ThemeColorRef) Color.Transparent;
				TabSelectProps.BorderWidth = 0;
				TabSelectProps.FontSize = 16;
				TabSelectProps.FontColor = (ThemeColorRef) Color.FromArgb( 255, 45, 45, 45 );
				TabSelectProps.FontBgColor = (ThemeColorRef) Color.Transparent;
				TabSelectProps.FontStyle = new ThemeEnumRef<FontStyle>( null, FontStyle.Regular );

				TabBackgroundProps.BgColor = new ThemeColorRef( Color.FromArgb( 255, 198, 198, 198 ) );
				TabBackgroundProps.BgGradient = ThemeGradient.None;
				TabBackgroundProps.BorderColor = (ThemeColorRef) Color.Transparent;
				TabBackgroundProps.BorderWidth = 0;
			}

		}
	}
}
