/*
 * Supplies the check box and radio button look by replacing four class-level parts: check frame,
 * check mark, radio frame and radio dot. Each part takes its property set from the CompassTheme,
 * so the theme must be a CompassTheme or the casts throw. All four build their brush and pen
 * through the shared DfltStatePart.GetCheckBrushAndPen, which gives frames a brush in every state
 * but gives the inner marks one only in selected or pressed states. The registered subclass paints
 * nothing itself and leaves only a transparent background part.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class CompassStateControlClass : ThemeStateControlClass
	{
		/// <summary>
		/// CompassStateControlClass constructor
		/// </summary>
		public CompassStateControlClass(Theme theme) : base(theme, null)
		{
			_supportsStyleSet = true;

			AddSubClass(new DfltStateControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		/// <summary>
		/// Only the four frame and mark parts are replaced here; any other part id is built by the
		/// base class.
		/// </summary>
		protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
		{
			switch (part)
			{
                case ThemeStateControlClass.Part.CheckFrame:
                    return new DfltCheckFramePart(this);
                case ThemeStateControlClass.Part.CheckCheck:
                    return new DfltCheckCheckPart(this);
                case ThemeStateControlClass.Part.RadioFrame:
                    return new DfltRadioFramePart(this);
                case ThemeStateControlClass.Part.RadioRadio:
                    return new DfltRadioCheckPart(this);
                default:
					return base.CreatePart(part);
			}
		}

		#region DfltCheckBox Class Definition

		/// <summary>
		/// Its Draw body is empty and CreatePart yields only a background part, so what appears on
		/// screen comes from the class-level parts.
		/// </summary>
		private class DfltStateControl : ThemedStateControl
		{
            public DfltStateControl(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Check Box", id)
            {
			}

			/// <summary>
			/// Every part other than Background comes back as null.
			/// </summary>
			protected override ThemePart CreatePart(Part part)
			{
				switch (part)
				{
					case Part.Background:
						return new BackgroundPart(this);
					default:
						return null;
				}
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
			}

			#region BackgroundPart Class Definition

			private class BackgroundPart : ThemePart
			{
				public BackgroundPart(ThemeSubClass subClass)
					: base(subClass, "BackgroundPart")
				{
					// Both fill and border are transparent, so the background part adds nothing
					// visible.
					_prop.BgColor = (ThemeColorRef)Color.Transparent;
					_prop.BorderColor = (ThemeColorRef)Color.Transparent;
				}
			}
			#endregion
		}

		/// <summary>
		/// Common base of the four frame and mark parts; it holds no drawing code of its own, only
		/// the brush and pen helper.
		/// </summary>
		private class DfltStatePart : ThemePart
		{
			public DfltStatePart(ThemeClass themeClass, string name)
				: base(themeClass, name)
			{
			}

            /// <summary>
            /// Frames (isFrame true) always get a brush and pen. An inner mark gets them only in
            /// Selected, SelectHot, SelectDown or Down; in any other state both outputs are null
            /// and the callers skip drawing. Otherwise both colours are adjusted for the state by
            /// ThemeHelper.StateColor, and the fill is solid when the gradient is None or a
            /// gradient brush spanning rect otherwise.
            /// </summary>
            public void GetCheckBrushAndPen(ControlState state, bool isFrame, Rectangle rect, out Brush bgBrush, out Pen borderPen)
			{
                if ((isFrame == false) && (state != ControlState.Selected) && (state != ControlState.SelectHot) && (state != ControlState.SelectDown) && (state != ControlState.Down))
				{
					bgBrush = null;
					borderPen = null;
					return;
				}

				Color bgColor = (Color) _prop.BgColor;
				Color borderColor = (Color) _prop.BorderColor;
				ThemeGradient gradType = (ThemeGradient) _prop.BgGradient;


                bgColor = ThemeHelper.StateColor(bgColor, state);
                borderColor = ThemeHelper.StateColor(borderColor, state);

				if (gradType == ThemeGradient.None)
				{
					bgBrush = new SolidBrush( bgColor );
				}
				else
				{
                    bgBrush = ThemeHelper.CreateBrush(rect, gradType, bgColor,
						(Color) _prop.BgGradientColor);
                }
                // Pen width is the property's border width converted to int.
                borderPen = new Pen(borderColor, (int)_prop.BorderWidth);
			}
        }

        #endregion
        #region CheckFramePart Class Definition

        private class DfltCheckFramePart : DfltStatePart
        {
            public DfltCheckFramePart(ThemeClass themeClass)
                : base(themeClass, "CheckFramePart")
			{
                // Replaces the part's property set with the theme's check-frame properties, which
                // GetCheckBrushAndPen then reads.
                _prop = ((CompassTheme)_theme).CheckFrameProps;
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
                Brush bgBrush;
                Pen borderPen;
                int radius = ((CompassTheme)_theme).CheckFrameRadius;

                // isFrame is true, so a brush is always produced and the frame is drawn in every
                // state.
                GetCheckBrushAndPen(state, true, rect, out bgBrush, out borderPen);

                if (bgBrush != null)
                {
                    ThemeHelper.DrawShape(dc.Graphics, rect, radius, bgBrush, borderPen);
                }
            }

            public override int GetPartThickness()
            {
                // Thickness is the frame's border width plus 3, e.g. a width of 1 gives 4.
                return (int)((CompassTheme)_theme).CheckFrameProps.BorderWidth + 3;
            }
        }
        #endregion
        #region CheckCheckPart Class Definition

        private class DfltCheckCheckPart : DfltStatePart
        {
            public DfltCheckCheckPart(ThemeClass themeClass)
                : base(themeClass, "CheckCheckPart")
			{
                _prop = ((CompassTheme)_theme).CheckCheckProps;
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The check mark's outline comes from the theme's shape table; only its brush and
				// pen come from this part.
				ThemeShape shape = _theme.Shapes[ShapeType.Checkmark];
                Brush bgBrush;
                Pen borderPen;

                GetCheckBrushAndPen(state, false, rect, out bgBrush, out borderPen);

				if (bgBrush != null)
				{
					shape.Draw(dc, rect, bgBrush, borderPen);
				}
			}
        }
        #endregion
        #region RadioFramePart Class Definition

        private class DfltRadioFramePart : DfltStatePart
        {
            public DfltRadioFramePart(ThemeClass themeClass)
                : base(themeClass, "RadioFramePart")
            {
                _prop = ((CompassTheme)_theme).RadioFrameProps;
            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                Brush bgBrush;
                Pen borderPen;
                // The radio frame reuses the check frame's radius rather than one of its own.
                int radius = ((CompassTheme)_theme).CheckFrameRadius;

                GetCheckBrushAndPen(state, true, rect, out bgBrush, out borderPen);

                if (bgBrush != null)
                {
                    // draw the outer edge
                    GraphicsPath path = ThemeHelper.Capsule(rect, radius);
                    // When Capsule yields no path, nothing is drawn.
                    if (path == null)
                    {
                        return;
                    }

                    ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
                }
            }

            public override int GetPartThickness()
            {
                // Border width plus 5, e.g. a width of 1 gives 6, two more than the check frame.
                return (int)((CompassTheme)_theme).RadioFrameProps.BorderWidth + 5;
            }
        }
        #endregion
        #region RadioCheckPart Class Definition

        private class DfltRadioCheckPart : DfltStatePart
        {
            /// <summary>
            /// Used as the radius passed to Capsule, not as the pen width; the pen width comes from
            /// the radio-dot properties.
            /// </summary>
            private const int BorderWidth = 1;

            public DfltRadioCheckPart(ThemeClass themeClass)
                : base(themeClass, "RadioCheckPart")
            {
                _prop = ((CompassTheme)_theme).RadioCheckProps;
            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                Brush bgBrush;
                Pen borderPen;

                // isFrame is false, so the dot appears only in selected or pressed states.
                GetCheckBrushAndPen(state, false, rect, out bgBrush, out borderPen);

                if (bgBrush != null)
                {
                    // draw the outer edge
                    GraphicsPath path = ThemeHelper.Capsule(rect, BorderWidth);
                    if (path == null)
                    {
                        return;
                    }

                    ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
                }
            }
        }
        #endregion
    }
}
