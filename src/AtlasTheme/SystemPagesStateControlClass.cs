/*
 * Builds the look of a state control for a theme as four variants: a default radio and checkbox
 * look, and three segments of a joined toggle row (left, middle and right). The outer constructor
 * registers each variant under a System subclass id built from the nested enum. Each variant swaps
 * in its own parts through CreatePart, and each part's Draw receives a rectangle, props and a
 * ControlState. The default variant picks its colors from the checked state. The toggle variants
 * share one Background part that gets a border path and, on hover, a shadow path from its
 * subclass, then hands the painting back to the owning control's DrawBorder and DrawShadow.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesStateControlClass : ThemeStateControlClass
	{
		/// <summary>
		/// The values become the last component of each ThemeSubClassId, so they must stay
		/// distinct. Default is 0 and the toggle segments follow as 1, 2 and 3.
		/// </summary>
		internal enum StateControlSubClassId
		{
			Default = 0,
			ToggleLeft,
			ToggleMiddle,
			ToggleRight
		};

		public SystemPagesStateControlClass(Theme theme)
			: base(theme, null)
		{
			// Every variant uses the System group, a middle component of 0 and its enum value, so
			// the enum value alone tells the four ids apart.
			AddSubClass(new DefaultStateControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)StateControlSubClassId.Default)));

			AddSubClass(new ToggleSetRadioLeftControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)StateControlSubClassId.ToggleLeft)));
			AddSubClass(new ToggleSetRadioMiddleControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)StateControlSubClassId.ToggleMiddle)));
			AddSubClass(new ToggleSetRadioRightControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)StateControlSubClassId.ToggleRight)));
		}

		/// <summary>
		/// The radio parts below cast their subclass back to this type to reach the unchecked
		/// props, so they must only be created by this subclass.
		/// </summary>
		class DefaultStateControl : ThemedStateControl
		{
			/// <summary>
			/// This grey circle style is shared by both radio parts for every state except Checked
			/// and Checked_Pressed.
			/// </summary>
			protected ThemeProp _uncheckProp;

            public DefaultStateControl(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default", id)
			{
				_uncheckProp = new ThemeProp(_theme, null);
				_uncheckProp.BorderColor = Color.FromArgb(0xFF,0xA4,0xA4,0xA4);
				_uncheckProp.BgColor = Color.FromArgb(0xFF,0xA4,0xA4,0xA4);
				_uncheckProp.BgGradient = ThemeGradient.None;
				_uncheckProp.Shape = ShapeType.Circle;
			}

			/// <summary>
			/// Only the four radio and check parts are replaced. Any other part falls through to
			/// the base implementation.
			/// </summary>
			protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
			{
				switch (part)
				{
					case ThemeStateControlClass.Part.RadioRadio:
						return new MyRadioRadioPart(this);
					case ThemeStateControlClass.Part.RadioFrame:
						return new MyRadioFramePart(this);
					case ThemeStateControlClass.Part.CheckCheck:
						return new MyCheckCheckPart(this);
					case ThemeStateControlClass.Part.CheckFrame:
						return new MyCheckFramePart(this);
				}
				return base.CreatePart(part);
			}

			protected class MyRadioRadioPart : ThemePart
			{
				public MyRadioRadioPart(ThemeSubClass subClass)
					: base(subClass, "RadioRadioPart")
				{
					_prop.BorderColor = Color.FromArgb(0xFF,0x15,0x5F,0x93);
					_prop.BgColor = Color.FromArgb(0xFF,0x70,0xBE,0xDA);
					_prop.BgGradientColor = Color.FromArgb(0xFF,0x15,0x5F,0x93);
					_prop.BgGradient = ThemeGradient.DownRight;
					_prop.Shape = ShapeType.Circle;
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					ThemeProp themeProp;
					// Checked states use this part's own blue gradient, and all other states use
					// the shared grey unchecked props.
					if (state == ControlState.Checked || state == ControlState.Checked_Pressed)
					{
						themeProp = _prop;
					}
					else
					{
						themeProp = ((DefaultStateControl)_subClass)._uncheckProp;
					}

					// The dot is inset by a fifth of the width, using integer math. For example, a
					// width of 16 gives 32 / 10 = 3, and a width of 4 gives 0, so the dot fills
					// the whole rect.
					int size = rect.Width * 2 / 10;
					Rectangle insetRect = ThemeHelper.InsetRect(rect, size);

					// The state-adjusted background color and gradient come from the chosen props,
					// with the caller's props passed through to the getters.
					Brush brush = ThemeHelper.CreateBrush(insetRect, themeProp.GetBgGradient(props), ThemeHelper.StateColor(themeProp.GetBgColor(props), state), themeProp.GetBgGradientColor(props));
					dc.Graphics.FillEllipse(brush, insetRect);
				}
			}

			protected class MyRadioFramePart : ThemePart
			{
				public MyRadioFramePart(ThemeSubClass subClass)
					: base(subClass, "RadioFramePart")
				{
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					ThemeProp themeProp;
					if (state == ControlState.Checked || state == ControlState.Checked_Pressed)
					{
						themeProp = _prop;
					}
					else
					{
						themeProp = ((DefaultStateControl)_subClass)._uncheckProp;
					}

					int borderWidth = themeProp.GetBorderWidth(props);
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(themeProp.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);

					// The outline is drawn on the full rect, so the inset dot from
					// MyRadioRadioPart sits inside it.
					dc.Graphics.DrawEllipse(borderPen, rect);
				}
			}

			/// <summary>
			/// Draws the checkmark glyph. It draws it only for the checked states, plain or
			/// pressed.
			/// </summary>
			protected class MyCheckCheckPart : ThemePart
			{
				public MyCheckCheckPart(ThemeSubClass subClass)
					: base(subClass, "CheckCheckPart")
				{
					_prop.BorderWidth = 0;
					_prop.BgColor = Color.Green;
					_prop.BgGradient = ThemeGradient.None;
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					if (state != ControlState.Checked &&
						state != ControlState.Checked_Pressed)
						return;

					// The inset is a sixth of the width and an eighth of the height. For example,
					// an 18 by 16 rect gives an inset of 3 by 2.
					Size size = new Size(rect.Width / 6, rect.Height / 8);
					Rectangle insetRect = ThemeHelper.InsetRect(rect, size);
					// The same outer-shadow adjustment is applied to the frame in
					// MyCheckFramePart, so the glyph stays lined up with the frame that was
					// shifted for its shadow.
					SystemPagesThemeHelper.AdjustForOuterShadow(ref insetRect);

					ThemeShape themeShape = _theme.Shapes[ShapeType.Checkmark];

					int borderWidth = _prop.GetBorderWidth(props);
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);
					Brush bgBrush = ThemeHelper.CreateBrush(rect, _prop.GetBgGradient(props), ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));
					themeShape.Draw(dc, insetRect, bgBrush, borderPen);
				}
			}

			protected class MyCheckFramePart : ThemePart
			{
				public MyCheckFramePart(ThemeSubClass subClass)
					: base(subClass, "CheckFramePart")
				{
					_prop.BorderWidth = 1;
					_prop.BorderColor = Color.Black;
					_prop.BgColor = Color.White;
					_prop.BgGradient = ThemeGradient.None;
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					ShapeType shape = ShapeType.Rectangle;
					Rectangle frame = rect;

					// The frame is shrunk for the outer shadow before drawing, so the shadow drawn
					// afterwards has room around it.
					SystemPagesThemeHelper.AdjustForOuterShadow(ref frame);

					int borderWidth = _prop.GetBorderWidth(props);
					Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);
					Brush bgBrush = ThemeHelper.CreateBrush(rect, _prop.GetBgGradient(props), ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));
					ThemeHelper.DrawShape(dc.Graphics, frame, (int)shape, bgBrush, borderPen);

					// The shadow is drawn last, using the same adjusted frame and shape, so it
					// lands on top of the already painted frame.
					SystemPagesThemeHelper.DrawOuterShadow(dc, frame, (int)shape);
				}
			}
		}

		/// <summary>
		/// This is the common base for the three toggle segments. It holds the fill and border
		/// styles, and it does the actual painting for the paths its Background parts supply.
		/// </summary>
		class BaseToggleSetStateControl : ThemedStateControl
		{
			/// <summary>
			/// These props give the darker flat fill used for hover and pressed states and for the
			/// shadow fill.
			/// </summary>
			public ThemeProp ToggleSetOnProps;
			/// <summary>
			/// These props give the light top-to-bottom gradient used for every other state.
			/// </summary>
			public ThemeProp ToggleSetOffProps;
			/// <summary>
			/// This is the corner radius in pixels. The left and right segments double it to get
			/// the bounding-box size that AddArc expects.
			/// </summary>
			public int ToggleSetRadius;

			public BaseToggleSetStateControl( ThemeClass themeClass, string name, ThemeSubClassId id )
				: base( themeClass, name, id )
			{
				ToggleSetOnProps = new ThemeProp(_theme, null);
				ToggleSetOffProps = new ThemeProp(_theme, null);

                // This call is virtual and runs inside the base constructor. A subclass override
                // therefore runs before that subclass's own constructor body, so it must not rely
                // on anything that body sets.
                SetToggleSetProps();
			}

            protected virtual void SetToggleSetProps()
            {
                ToggleSetOnProps.BgColor = new ThemeColorRef(Color.FromArgb(0xFF, 0xBC, 0xBC, 0xBC));
                ToggleSetOnProps.BgGradient = ThemeGradient.None;
                ToggleSetOnProps.BorderColor = new ThemeColorRef(Color.FromArgb(0xFF, 0x99, 0x99, 0x99));
                ToggleSetOnProps.BorderWidth = 1;

                ToggleSetOffProps.BgColor = new ThemeColorRef(Color.FromArgb(0xFF, 0xFD, 0xFD, 0xFD));
                ToggleSetOffProps.BgGradient = ThemeGradient.Down;
                ToggleSetOffProps.BgGradientColor = new ThemeColorRef(Color.FromArgb(0xFF, 0xE7, 0xE7, 0xE7));
                ToggleSetOffProps.BorderColor = new ThemeColorRef(Color.FromArgb(0xFF, 0x99, 0x99, 0x99));
                ToggleSetOffProps.BorderWidth = 1;

                ToggleSetRadius = 6;
            }

			public virtual void DrawBorder(AtomDC dc, Rectangle rect, GraphicsPath path, ThemeProp props, ControlState state)
			{
				ThemeProp borderProps;

				// The hover and pressed states use the darker "on" fill, and every other state
				// draws the light gradient. A checked segment comes here pressed, as Checkbox
				// draws a checked control's background.
				if (state == ControlState.MousemoveOver || state == ControlState.Pressed)
				{
					borderProps = ToggleSetOnProps;
				}
                else
                {
                    borderProps = ToggleSetOffProps;
                }


                // The background brush and the border pen both come from the same props chosen for
                // the state.
                Brush bgBrush = ThemeHelper.CreateBrush(rect, borderProps.GetBgGradient(props), ThemeHelper.StateColor(borderProps.GetBgColor(props), state), borderProps.GetBgGradientColor(props));

				int borderWidth = borderProps.GetBorderWidth(props);
				Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(borderProps.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);

                ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
			}

			public virtual void DrawShadow(AtomDC dc, Rectangle rect, GraphicsPath path, ThemeProp props, ControlState state)
			{
                // The state is forced to hover, so the shadow colors always get the hover state
                // treatment, whatever state the caller passed.
                state = ControlState.MousemoveOver;

				ThemeProp shadowProps = ToggleSetOnProps;

				Brush shadowBgBrush = ThemeHelper.CreateBrush(rect, shadowProps.GetBgGradient(props), ThemeHelper.StateColor(shadowProps.GetBgColor(props), state), shadowProps.GetBgGradientColor(props));
                // The shadow outline uses the helper's fixed shadow color and width rather than
                // any theme prop.
                Pen shadowBorderPen = ThemeHelper.CreatePen(SystemPagesThemeHelper.ShadowColor, SystemPagesThemeHelper.ShadowWidth, ThemeLineStyle.Solid);

                ThemeHelper.DrawShape(dc.Graphics, path, shadowBgBrush, shadowBorderPen);
			}

			/// <summary>
			/// The Background part is replaced; the other parts come from the base.
			/// </summary>
			protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
			{
				switch (part)
				{
					case ThemeStateControlClass.Part.Background:
						return new BaseBackgroundPart(this);
				}
				return base.CreatePart(part);
			}

			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
                // The caller's props and state are ignored. The preview always draws the
                // Background part in the Normal state, so CreatePart must have supplied a
                // Background part.
                _parts[(int)Part.Background].Draw(dc, rect, ControlState.Normal);
			}

            public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
            {
                // Only the client rect is shrunk for the inner shadow before the base computes it.
                // Every other rect type is returned unchanged.
                if (rectType == ThemeRect.Client)
                {
                    SystemPagesThemeHelper.AdjustForInnerShadow(ref rect);
                    return base.GetRect(rectType, rect, props);
                }
                else
                    return rect;
            }

			protected class BaseBackgroundPart : ThemePart
			{
				public BaseBackgroundPart(ThemeSubClass subClass)
					: base( subClass, "BackgroundPart" )
				{
					// The part's own colors are transparent, and the visible colors come from the
					// subclass's on and off props in DrawBorder.
					_prop.BgColor = Color.Transparent;
					_prop.BorderColor = Color.Transparent;
				}

				/// <summary>
				/// The base returns no path, so a plain BaseBackgroundPart paints nothing. The
				/// segment subclasses override this to give their outline.
				/// </summary>
				protected virtual GraphicsPath GetBorderPath(Rectangle rect, ThemeProp props)
				{
                    return null;
				}
                protected virtual GraphicsPath GetShadowPath(Rectangle rect, ThemeProp props)
                {
                    return null;
                }

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					// The border is painted first, and the hover shadow goes on top of it
					// afterwards.
					GraphicsPath path = GetBorderPath(rect, props);
					if (path != null)
					{
						((BaseToggleSetStateControl)_subClass).DrawBorder(dc, rect, path, props, state);
					}

					// The shadow path is built and drawn only while the pointer hovers over the
					// control.
					if (state == ControlState.MousemoveOver)
					{
                        path = GetShadowPath(rect, props);
						if (path != null)
						{
							((BaseToggleSetStateControl)_subClass).DrawShadow(dc, rect, path, props, state);
						}
					}
				}
			}

            /// <summary>
            /// This part draws nothing. It can stand in for a part that a variant should leave
            /// blank.
            /// </summary>
            protected class EmptyPart : ThemePart
            {
                public EmptyPart(ThemeSubClass subClass)
                    : base(subClass, "EmptyPart")
                {
                }

                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                }
            }
		}

		class ToggleSetRadioLeftControl : BaseToggleSetStateControl
		{
            public ToggleSetRadioLeftControl(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Toggle Set - left", id)
			{
			}

			/// <summary>
			/// Only the Background part gets the rounded-left shape. The base supplies everything
			/// else.
			/// </summary>
			protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
			{
				if (part == ThemeStateControlClass.Part.Background)
				{
					return new MyBackgroundPart(this);
				}

				return base.CreatePart(part);
			}

			protected class MyBackgroundPart : BaseToggleSetStateControl.BaseBackgroundPart
			{
				public MyBackgroundPart(ThemeSubClass subClass)
					: base(subClass)
				{
				}

				protected override GraphicsPath GetBorderPath(Rectangle rect, ThemeProp props)
				{
					int borderWidth = _prop.GetBorderWidth(props);
					// AddArc takes the ellipse's bounding size, so the default radius of 6 becomes
					// a 12-pixel box and gives 6-pixel rounded corners.
					int radius = ((BaseToggleSetStateControl)_subClass).ToggleSetRadius * 2;

					int x, y, w, h;
					ThemeHelper.AdjustBorderRect(rect, borderWidth, out x, out y, out w, out h);

					GraphicsPath path = new GraphicsPath();

					path.StartFigure();
					// The first arc is the bottom-left corner, sweeping from 90 to 180 degrees,
					// and the second is the top-left corner. GraphicsPath joins each segment to
					// the next one, which adds the top edge. CloseFigure then adds the bottom
					// edge, so the left side is rounded and the right side is square.
					path.AddArc(x, y + h - radius, radius, radius, 90f, 90f);
					path.AddArc(x, y, radius, radius, 180f, 90f);
					path.AddLine(x + w, y, x + w, y + h);
					path.CloseFigure();

                    return path;
				}

                protected override GraphicsPath GetShadowPath(Rectangle rect, ThemeProp props)
                {
                    int borderWidth = _prop.GetBorderWidth(props);
                    int radius = ((BaseToggleSetStateControl)_subClass).ToggleSetRadius * 2;

                    int x, y, w, h;
                    ThemeHelper.AdjustBorderRect(rect, borderWidth, out x, out y, out w, out h);

                    // The shadow is inset by half the shadow width on each side. For example, a
                    // ShadowWidth of 4 gives 2, so x and y move in by 2 and w and h shrink by 4.
                    int shadowWidth = SystemPagesThemeHelper.ShadowWidth / 2;
                    x += shadowWidth;
                    y += shadowWidth;
                    w -= shadowWidth * 2;
                    h -= shadowWidth * 2;

                    GraphicsPath path = new GraphicsPath();

                    path.StartFigure();
                    // This covers only 30 degrees of the bottom-left arc, then the full top-left
                    // corner and the top edge. The figure is left open, so it traces the left and
                    // top sides only.
                    path.AddArc(x, y + h - radius, radius, radius, 135f, 30f);
                    path.AddArc(x, y, radius, radius, 180f, 90f);
                    path.AddLine(x + radius, y, x + w, y);

                    return path;
                }
			}
		}

        class ToggleSetRadioMiddleControl : BaseToggleSetStateControl
        {
            public ToggleSetRadioMiddleControl(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Toggle Set - middle", id)
            {
            }

            /// <summary>
            /// The base values are kept and only the radius is cleared, because a middle segment
            /// has square corners on both sides.
            /// </summary>
            protected override void SetToggleSetProps()
            {
                base.SetToggleSetProps();
                ToggleSetRadius = 0;
            }

            protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
            {
                if (part == ThemeStateControlClass.Part.Background)
                {
                    return new MyBackgroundPart(this);
                }

                return base.CreatePart(part);
            }

            protected class MyBackgroundPart : BaseToggleSetStateControl.BaseBackgroundPart
            {
                public MyBackgroundPart(ThemeSubClass subClass)
                    : base(subClass)
                {
                }

                protected override GraphicsPath GetBorderPath(Rectangle rect, ThemeProp props)
                {
                    int borderWidth = _prop.GetBorderWidth(props);
                    int radius = ((BaseToggleSetStateControl)_subClass).ToggleSetRadius;

                    int x, y, w, h;
                    ThemeHelper.AdjustBorderRect(rect, borderWidth, out x, out y, out w, out h);

                    GraphicsPath path = new GraphicsPath();

                    path.StartFigure();
                    // The path traces the left, top and right edges, and CloseFigure adds the
                    // bottom edge to make a plain rectangle.
                    path.AddLine(x, y + h, x, y);
                    path.AddLine(x, y, x + w, y);
                    path.AddLine(x + w, y, x + w, y + h);
                    path.CloseFigure();

                    return path;
                }

                protected override GraphicsPath GetShadowPath(Rectangle rect, ThemeProp props)
                {
                    int borderWidth = _prop.GetBorderWidth(props);
                    int radius = ((BaseToggleSetStateControl)_subClass).ToggleSetRadius;

                    int x, y, w, h;
                    ThemeHelper.AdjustBorderRect(rect, borderWidth, out x, out y, out w, out h);

                    int shadowWidth = SystemPagesThemeHelper.ShadowWidth / 2;
                    x += shadowWidth;
                    y += shadowWidth;
                    w -= shadowWidth * 2;
                    h -= shadowWidth * 2;

                    GraphicsPath path = new GraphicsPath();

                    path.StartFigure();
                    // These are the same three edges as the border, but inset for the shadow and
                    // left open, with no bottom edge.
                    path.AddLine(x, y + h, x, y);
                    path.AddLine(x, y, x + w, y);
                    path.AddLine(x + w, y, x + w, y + h);

                    return path;
                }
            }
        }

		class ToggleSetRadioRightControl : BaseToggleSetStateControl
		{
            public ToggleSetRadioRightControl(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Toggle Set - right", id)
			{
			}

			protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
			{
				if (part == ThemeStateControlClass.Part.Background)
				{
					return new MyBackgroundPart(this);
				}

				return base.CreatePart(part);
			}

			protected class MyBackgroundPart : BaseToggleSetStateControl.BaseBackgroundPart
			{
				public MyBackgroundPart(ThemeSubClass subClass)
					: base(subClass)
				{
				}

				protected override GraphicsPath GetBorderPath(Rectangle rect, ThemeProp props)
				{
					int borderWidth = _prop.GetBorderWidth(props);
					int radius = ((BaseToggleSetStateControl)_subClass).ToggleSetRadius * 2;

					int x, y, w, h;
					ThemeHelper.AdjustBorderRect(rect, borderWidth, out x, out y, out w, out h);

					GraphicsPath path = new GraphicsPath();

					path.StartFigure();
					// The arcs form the top-right corner (270 to 360 degrees) and then the
					// bottom-right corner. The join to the left-edge line adds the bottom edge,
					// and CloseFigure adds the top edge.
					path.AddArc(x + w - radius, y, radius, radius, 270f, 90f);
					path.AddArc(x + w - radius, y + h - radius, radius, radius, 0f, 90f);
					path.AddLine(x, y + h, x, y);
					path.CloseFigure();

                    return path;
				}

				protected override GraphicsPath GetShadowPath(Rectangle rect, ThemeProp props)
				{
					int borderWidth = _prop.GetBorderWidth(props);
					int radius = ((BaseToggleSetStateControl)_subClass).ToggleSetRadius * 2;

					int x, y, w, h;
					ThemeHelper.AdjustBorderRect(rect, borderWidth, out x, out y, out w, out h);

                    int shadowWidth = SystemPagesThemeHelper.ShadowWidth / 2;
                    x += shadowWidth;
                    y += shadowWidth;
                    w -= shadowWidth * 2;
                    h -= shadowWidth * 2;

					GraphicsPath path = new GraphicsPath();

					path.StartFigure();
					// The shadow runs up the left edge and along the top, stopping where the
					// corner starts, then follows the first 45 degrees of the top-right arc. The
					// figure is left open.
					path.AddLine(x, y + h, x, y);
					path.AddLine(x, y, x + w - radius, y);
					path.AddArc(x + w - radius, y, radius, radius, 270f, 45f);

                    return path;
				}
			}
		}
	}
}
