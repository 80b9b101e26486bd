/*
 * Registers three system-group scroll bar subclasses: a default one that adds nothing to
 * ThemedScrollBar, a plain slider and a ticked slider. BaseSlider supplies the track and thumb
 * parts for both sliders. The track part stores the rectangle it was drawn into in TrackBarRect,
 * and the thumb part reads it, so the thumb hooks see the current track only if the track was
 * drawn first. Each Draw calls virtual before and after hooks. The plain slider uses them to fill
 * the track up to the thumb's center, and the ticked slider uses them to draw tick lines under the
 * track and an inner ring on the thumb.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesScrollBarClass : ThemeScrollBarClass
	{
		internal enum ScrollBarSubClassId
		{
			Default = 0,
			Slider_Plain,
			Slider_Ticked
		};

		public SystemPagesScrollBarClass(Theme theme)
			: base(theme, null)
		{
			// All three ids share group System and index 0 and differ only by the enum value 0, 1
			// or 2.
			AddSubClass(new ScrollBarDefault(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)ScrollBarSubClassId.Default)));
			AddSubClass(new SliderPlain(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)ScrollBarSubClassId.Slider_Plain)));
			AddSubClass(new SliderTicked(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)ScrollBarSubClassId.Slider_Ticked)));
		}

		class ScrollBarDefault : ThemedScrollBar
		{
			public ScrollBarDefault(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Default ScrollBar", id)
			{
			}
		}

		class BaseSlider : ThemedScrollBar
		{
			/// <summary>
			/// The track part constructor copies this value into its prop, so changing the field
			/// later does not change that copied int. The plain slider's thumb reads the field
			/// itself at draw time to inset the track.
			/// </summary>
			public int TrackBarBorderWidth = 5;

			public BaseSlider(ThemeClass themeClass, string name, ThemeSubClassId id)
				: base(themeClass, name, id)
			{
			}

			#region Properties
			/// <summary>
			/// Stays an empty Rectangle until the track part has drawn once.
			/// </summary>
			public Rectangle TrackBarRect { get; set; }
			#endregion

			#region Implementation of ThemeSubClass
			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				Rectangle rTrack = rect;
				// The preview draws only the track, in the middle half of the height; no thumb is
				// drawn.
				rTrack.Y += rTrack.Height / 4;
				rTrack.Height /= 2;
				_parts[(int)Part.TrackBarTrack].Draw(dc, rTrack, ControlState.Normal);
			}

			protected override ThemePart CreatePart(ThemedScrollBar.Part part)
			{
				switch (part)
				{
					case Part.TrackBarTrack:
						return new BaseTrackBarTrackPart(this);
					case Part.TrackBarThumb:
						return new BaseTrackBarThumbPart(this);
					default:
						// Every other part comes from ThemedScrollBar's own CreatePart.
						return base.CreatePart(part);
				}
			}

			protected class BaseTrackBarTrackPart : ThemePart
			{
				public BaseTrackBarTrackPart(ThemeSubClass subClass)
					: base(subClass, "TrackBarTrackPart")
				{
					// The cast requires the owning subclass to be a BaseSlider, which holds for
					// both sliders here.
					_prop.BorderWidth = ((BaseSlider)_subClass).TrackBarBorderWidth;
					_prop.BorderColor = Color.FromArgb(0xFF, 0x66, 0x66, 0x66);
					_prop.BgColor = Color.FromArgb(0xFF, 0x38, 0x38, 0x38);
					_prop.BgGradient = ThemeGradient.None;
				}

				protected virtual void OnBeforeDrawTrack(AtomDC dc, Rectangle rectTrack, ThemeProp props, ControlState state)
				{
				}

				protected virtual void OnAfterDrawTrack(AtomDC dc, Rectangle rectTrack, ThemeProp props, ControlState state)
				{
				}

				/// <summary>
				/// Order: before hook, track body, after hook, then the rect is stored for the
				/// thumb part to read.
				/// </summary>
				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					OnBeforeDrawTrack(dc, rect, props, state);

					int borderWidth = _prop.GetBorderWidth(props);
					Brush trackBrush = ThemeHelper.CreateBrush(rect, _prop.GetBgGradient(props), ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);

					ThemeHelper.DrawShape(dc.Graphics, rect, 6, trackBrush, borderPen);

					OnAfterDrawTrack(dc, rect, props, state);

					((BaseSlider)_subClass).TrackBarRect = rect;
				}

				public override int GetPartWidth() { return 22; }
				public override int GetPartHeight() { return 22; }
			}

			protected class BaseTrackBarThumbPart : ThemePart
			{
				public BaseTrackBarThumbPart(ThemeSubClass subClass)
					: base(subClass, "TrackBarThumbPart")
				{
					_prop.BorderWidth = 1;
					_prop.BorderColor = Color.FromArgb(0xFF, 0x20, 0x20, 0x20);
					_prop.BgColor = Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
					_prop.BgGradientColor = Color.FromArgb(0xFF, 0x20, 0x20, 0x20);
					_prop.BgGradient = ThemeGradient.Down;
				}

				protected Rectangle RectToThumbRect(Rectangle rect)
				{
					// Centers a square with sides of GetPartWidth on rect and ignores rect's size.
					// For example, rect (100,0,40,40) with width 28 gives cx 120, cy 20 and a
					// thumb at (106,6,28,28).
					int cx = rect.X + rect.Width / 2;
					int cy = rect.Y + rect.Height / 2;
					int width = GetPartWidth();

					return new Rectangle(cx - width / 2, cy - width / 2, width, width);
				}

				protected virtual void OnBeforeDrawThumb(AtomDC dc, Rectangle rTrack, Rectangle rThumb, ThemeProp props, ControlState state)
				{
				}

				protected virtual void OnAfterDrawThumb(AtomDC dc, Rectangle rTrack, Rectangle rThumb, ThemeProp props, ControlState state)
				{
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					Rectangle rThumb = RectToThumbRect(rect);
					// This is the rect from the last track Draw, or an empty one if the track has
					// not been drawn.
					Rectangle rTrack = ((BaseSlider)_subClass).TrackBarRect;

					OnBeforeDrawThumb(dc, rTrack, rThumb, props, state);

					Brush thumbBrush = ThemeHelper.CreateBrush(rThumb, _prop.GetBgGradient(props), ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));
					dc.Graphics.FillEllipse(thumbBrush, rThumb);

					int borderWidth = _prop.GetBorderWidth(props);
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);
					dc.Graphics.DrawEllipse(borderPen, rThumb);

					// A second, smaller circle is drawn with the same brush and pen; a width of 28
					// gives an inset of 7.
					int inset = rThumb.Width / 4;
					Rectangle rInner = ThemeHelper.InsetRect(rThumb, inset);

					dc.Graphics.FillEllipse(thumbBrush, rInner);
					dc.Graphics.DrawEllipse(borderPen, rInner);

					OnAfterDrawThumb(dc, rTrack, rThumb, props, state);
				}

				public override int GetPartWidth() { return 28; }
				public override int GetPartHeight() { return 28; }
			}
			#endregion
		}

		class SliderPlain : BaseSlider
		{
			public SliderPlain(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Slider", id)
			{
			}

			protected override ThemePart CreatePart(ThemedScrollBar.Part part)
			{
				if (part == Part.TrackBarThumb)
				{
					return new MyTrackBarThumbPart(this);
				}
				return base.CreatePart(part);
			}

			protected class MyTrackBarThumbPart : BaseTrackBarThumbPart
			{
				private ThemeProp _activeProp;

				public MyTrackBarThumbPart(ThemeSubClass subClass)
					: base(subClass)
				{
					// A separate prop holds the active fill colors. Its getters are called with
					// null rather than the caller's props.
					_activeProp = new ThemeProp(_theme, null);
					_activeProp.BorderWidth = 1;
					_activeProp.BorderColor = Color.FromArgb(0xFF, 0x00, 0x3F, 0xCF);
					_activeProp.BgColor = Color.FromArgb(0xFF, 0x00, 0x80, 0xCF);
					_activeProp.BgGradientColor = Color.FromArgb(0xFF, 0x00, 0x3F, 0xCF);
					_activeProp.BgGradient = ThemeGradient.Down;
				}

				protected override void OnBeforeDrawThumb(AtomDC dc, Rectangle rTrack, Rectangle rThumb, ThemeProp props, ControlState state)
				{
					// Get inset rect to fill.
					int borderWidth = ((BaseSlider)_subClass).TrackBarBorderWidth;
					Rectangle rIn = rTrack;
					rIn.Inflate(-borderWidth, -borderWidth);
					// The track counts as horizontal only when it is wider than tall. For example,
					// track (0,0,200,22) with border 5 gives rIn (5,5,190,12). A thumb at X 86
					// with width 28 has its center at 100, so the fill width becomes 95.
					if (rTrack.Width > rTrack.Height)
					{
						// If the thumb starts at or before the inner left edge, the filled span is
						// empty and nothing is drawn.
						if (rThumb.X <= rIn.X)
						{
							// Selection is empty, no need to draw. 
							return;
						}
						// Trim the right to the thumb's center.
						int rCenter = rThumb.X + rThumb.Width / 2;
						rIn.Width = rCenter - rIn.X;
					}
					else // Vertical track.
					{
						// A vertical track fills from the thumb's center down to the inner bottom.
						// With rIn from Y 5 to 195 and a thumb at Y 86 with height 28, the fill
						// gets Y 100 and height 95.
						if (rThumb.Bottom >= rIn.Bottom)
						{
							// Selection is empty, no need to draw.
							return;
						}
						// Trim the top to the thumb's center.
						int rCenter = rThumb.Y + rThumb.Height / 2;
						rIn.Height = rIn.Bottom - rCenter;
						rIn.Y = rCenter;
					}
					// The variable is reused, now holding the active prop's border width for the
					// fill outline.
					borderWidth = _activeProp.GetBorderWidth(null);

					// Fill the rect.
					Brush thumbBrush = ThemeHelper.CreateBrush(rIn, _activeProp.GetBgGradient(null), ThemeHelper.StateColor(_activeProp.GetBgColor(null), state), _activeProp.GetBgGradientColor(null));
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_activeProp.GetBorderColor(null), state), borderWidth, ThemeLineStyle.Solid);
					// Runs before the thumb is painted, so the thumb covers the fill's end at its
					// center.
					ThemeHelper.DrawShape(dc.Graphics, rIn, 4, thumbBrush, borderPen);
				}
			}
		}

		class SliderTicked : BaseSlider
		{
			public SliderTicked(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Slider with ticks", id)
			{
			}

			protected override ThemePart CreatePart(ThemedScrollBar.Part part)
			{
				switch (part)
				{
					case Part.TrackBarTrack:
						{
							return new MyTrackBarTrackPart(this);
						}
					case Part.TrackBarThumb:
						{
							return new MyTrackBarThumbPart(this);
						}
					default:
						return base.CreatePart(part);
				}
			}

			protected class MyTrackBarTrackPart : BaseTrackBarTrackPart
			{
				public MyTrackBarTrackPart(ThemeSubClass subClass)
					: base(subClass)
				{
				}

				#region Overrides of BaseTrackBarTrackPart
				protected override void OnBeforeDrawTrack(AtomDC dc, Rectangle rTrack, ThemeProp props, ControlState state)
				{
					// Ticks are drawn before the track body, and the track is painted after them
					// over the same rect.
					Pen tickPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), 1, ThemeLineStyle.Solid);

					int tickSize, tickCount, halfTick, halfTickTail;
					// Tick spacing equals the track height, and the count uses integer division.
					// For example, 200x22 gives 9 ticks at x = 11, 33, ..., 187, each reaching 7
					// pixels above and below the track.
					if (rTrack.Width > rTrack.Height)	// Horizontal
					{
						tickSize = rTrack.Height;
						tickCount = rTrack.Width / tickSize;
						halfTick = tickSize / 2;
						halfTickTail = rTrack.Height / 3;
						for (int i = 0; i < tickCount; i++)
						{
							int x = rTrack.X + i * tickSize + halfTick;
							dc.Graphics.DrawLine(tickPen, x, rTrack.Y - halfTickTail, x, rTrack.Bottom + halfTickTail);
						}
					}
					else
					{
						// A vertical track spaces ticks by its width, and each tail reaches half
						// the width, not a third as in the horizontal case.
						tickSize = rTrack.Width;
						tickCount = rTrack.Height / tickSize;
						halfTick = tickSize / 2;
						halfTickTail = rTrack.Width / 2;
						for (int i = 0; i < tickCount; i++)
						{
							int y = rTrack.Y + i * tickSize + halfTick;
							dc.Graphics.DrawLine(tickPen, rTrack.X - halfTickTail, y, rTrack.Right + halfTickTail, y);
						}
					}
				}
				#endregion
			}

			protected class MyTrackBarThumbPart : BaseTrackBarThumbPart
			{
				private ThemeProp _activeProp;

				public MyTrackBarThumbPart(ThemeSubClass subClass)
					: base(subClass)
				{
					_activeProp = new ThemeProp(_theme, null);
					_activeProp.BorderWidth = 1;
					_activeProp.BorderColor = Color.FromArgb(0xFF, 0x00, 0x3F, 0xCF);
					_activeProp.BgColor = Color.FromArgb(0xFF, 0x00, 0x80, 0xCF);
					_activeProp.BgGradientColor = Color.FromArgb(0xFF, 0x00, 0x3F, 0xCF);
					_activeProp.BgGradient = ThemeGradient.Down;
				}

				protected override void OnAfterDrawThumb(AtomDC dc, Rectangle rTrack, Rectangle rThumb, ThemeProp props, ControlState state)
				{
					// Draw the inner.
					Brush thumbBrush = ThemeHelper.CreateBrush(rThumb, _prop.GetBgGradient(_activeProp), ThemeHelper.StateColor(_prop.GetBgColor(_activeProp), state), _prop.GetBgGradientColor(_activeProp));
					int borderWidth = _prop.GetBorderWidth(_activeProp);
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(_activeProp), state), borderWidth, ThemeLineStyle.Solid);
					int inset = rThumb.Width / 4;
					Rectangle rInner = ThemeHelper.InsetRect(rThumb, inset);
					dc.Graphics.FillEllipse(thumbBrush, rInner);
					dc.Graphics.DrawEllipse(borderPen, rInner);
				}
			}
		}
	}
}
