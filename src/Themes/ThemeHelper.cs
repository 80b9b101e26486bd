using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Atom;

namespace PelteMex.Themes {
	/// <summary>
	/// Helper methods for working with themes
	/// </summary>
	public class ThemeHelper {
		public enum RoundRectLocation {  All, Top, Bottom, Left, Right };

		/// <summary>
		/// Create a pen for the given border style parameters
		/// </summary>
		/// <param name="color"></param>
		/// <param name="width"></param>
		/// <param name="style"></param>
		/// <returns></returns>
		public static Pen CreatePen(Color color, int width, ThemeLineStyle style) {
			Pen pen = new Pen(color, width);
			if (style == ThemeLineStyle.Solid) {
				pen.DashStyle = DashStyle.Solid;
			}
			else if (style == ThemeLineStyle.Round) {
				pen.DashStyle = DashStyle.Solid;
				pen.EndCap = pen.StartCap = LineCap.Round;
			}
			else if (style == ThemeLineStyle.SquareDot) {
				pen.DashStyle = DashStyle.Dot;
			}
			else if (style == ThemeLineStyle.SquareDash) {
				pen.DashStyle = DashStyle.Dash;
			}
			else if (style == ThemeLineStyle.SquareDashDot) {
				pen.DashStyle = DashStyle.DashDot;
			}
			else {
				if (style == ThemeLineStyle.RoundDot) {
					pen.DashStyle = DashStyle.Dot;
				}
				else if (style == ThemeLineStyle.RoundDash) {
					pen.DashStyle = DashStyle.Dash;
				}
				else if (style == ThemeLineStyle.RoundDashDot) {
					pen.DashStyle = DashStyle.DashDot;
				}
				pen.DashCap = DashCap.Round;
			}
			pen.LineJoin = LineJoin.Miter;
			return pen;
		}

		/// <summary>
		/// Create a brush for the given rectangle
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="grad"></param>
		/// <param name="color1"></param>
		/// <param name="color2"></param>
		/// <returns></returns>
		public static Brush CreateBrush(Rectangle rect, ThemeGradient grad, Color color1, Color color2) {
			// Returns null for an empty rect or for two fully transparent colours, so callers must
			// allow for a null brush.
			if (rect.Width <= 0 || rect.Height <= 0)
				return null;
				
			if (color1.A == 0 && color2.A == 0)
				return null;
				
			LinearGradientMode gradMode = LinearGradientMode.Horizontal;
			bool grad2Start = false;
			float gradBellShape = 0.0f;

			// With no gradient only color1 is used.
			if (grad == ThemeGradient.None) return new SolidBrush(color1);

			else if (grad == ThemeGradient.Left) {
				gradMode = LinearGradientMode.Horizontal;
				// grad2Start swaps the colours so the gradient starts from color2. That is how
				// Left, Up and the other "toward" directions reverse the built-in
				// LinearGradientMode directions.
				grad2Start = true;
			}
			else if (grad == ThemeGradient.Up) {
				gradMode = LinearGradientMode.Vertical;
				grad2Start = true;
			}
			else if (grad == ThemeGradient.Down) {
				gradMode = LinearGradientMode.Vertical;
			}

			else if (grad == ThemeGradient.UpLeft) {
				gradMode = LinearGradientMode.ForwardDiagonal;
				grad2Start = true;
			}
			else if (grad == ThemeGradient.UpRight) {
				gradMode = LinearGradientMode.BackwardDiagonal;
				grad2Start = true;
			}

			else if (grad == ThemeGradient.DownLeft) gradMode = LinearGradientMode.BackwardDiagonal;
			else if (grad == ThemeGradient.DownRight) gradMode = LinearGradientMode.ForwardDiagonal;

			else if (grad == ThemeGradient.HorizontalOut) {
				gradMode = LinearGradientMode.Horizontal;
				grad2Start = true;
				// A sigma bell focus of 0.5 puts the end colour in the middle and returns to the
				// start colour at both edges. The In and Out variants differ only in which colour
				// is at the centre.
				gradBellShape = 0.5f;
			}
			else if (grad == ThemeGradient.HorizontalIn) {
				gradMode = LinearGradientMode.Horizontal;
				gradBellShape = 0.5f;
			}

			else if (grad == ThemeGradient.VerticalOut) {
				gradMode = LinearGradientMode.Vertical;
				grad2Start = true;
				gradBellShape = 0.5f;
			}
			else if (grad == ThemeGradient.VerticalIn) {
				gradMode = LinearGradientMode.Vertical;
				gradBellShape = 0.5f;
			}
			
			else if (grad == ThemeGradient.CircleIn || grad == ThemeGradient.CircleOut) {
				// The radius is half the diagonal, so the ellipse is a circle that circumscribes
				// the rect and the whole rect lies inside the gradient path.
				float x = rect.Width / 2.0f;
				float y = rect.Height / 2.0f;
				
				double dRad = Math.Sqrt(x * x + y * y);
				float radius = (float)dRad;
				float cx = rect.X + x;
				float cy = rect.Y + y;

				GraphicsPath path = new GraphicsPath();
				path.AddEllipse(cx - radius, cy - radius, radius * 2, radius * 2);
				
				PathGradientBrush brush = new PathGradientBrush(path);
				brush.CenterPoint = new PointF(cx, cy);
				// Tile wrap fills any area outside the path instead of leaving it unpainted.
				brush.WrapMode = WrapMode.Tile;

				if (grad == ThemeGradient.CircleIn) {
					brush.CenterColor = color2;
					brush.SurroundColors = new Color[] { color1 };
				} else {
					brush.CenterColor = color1;
					brush.SurroundColors = new Color[] { color2 };					
				}
				return brush;
			}
			
			else if (grad == ThemeGradient.Glass) {
				// grad2Start is still false at this point, so Glass always runs from color1 at the
				// top to color2 at the bottom.
				gradMode = LinearGradientMode.Vertical;
				LinearGradientBrush gbrush = new LinearGradientBrush(rect, grad2Start ? color2 : color1, grad2Start ? color1 : color2, gradMode);
				Blend blend = new Blend(4);
				// The repeated 0.4 position makes a hard step. The top 40% fades from 20% toward
				// color2 back to pure color1, then the colour jumps to color2 and blends back to
				// color1 at the bottom.
				blend.Positions = new float[] { 0.0f, 0.4f, 0.4f, 1.0f  };
				blend.Factors = new float[] { 0.2f, 0.0f, 1.0f, 0.0f  };
				gbrush.Blend = blend;
				return gbrush;
			}

			// Every remaining linear direction ends here. A grad value that matches no branch gets
			// a horizontal color1-to-color2 gradient.
			LinearGradientBrush brush2 = new LinearGradientBrush(rect, grad2Start ? color2 : color1, grad2Start ? color1 : color2, gradMode);
			if (gradBellShape > 0) brush2.SetSigmaBellShape(gradBellShape);
			return brush2;
		}

		/// <summary>
		/// Get the pen and the brush for the given ThemeProp
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <param name="state"></param>
		/// <param name="brush"></param>
		/// <param name="pen"></param>
		public static void GetBrushAndPen(Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state,
				out Brush brush, out Pen pen) {
			brush = null;
			pen = null;

			// Use defaults if null props
			if (props == null) {
				pen = new Pen(Color.Black);
				brush = new SolidBrush(Color.White);
				return;
			}
			
			Color bgColor = props.GetBgColor(overrideProps);
			bgColor = StateColor(bgColor, state);

			int borderWidth = props.GetBorderWidth(overrideProps);
			Color borderColor = props.GetBorderColor(overrideProps);
			borderColor = StateColor(borderColor, state);
			// A zero-width or transparent border still gets a transparent pen, so pen is never
			// null once props is set. DrawShape then skips drawing it.
			if (borderWidth > 0 && borderColor != Color.Transparent)
				pen = CreatePen(borderColor, borderWidth, props.GetBorderStyle(overrideProps));
			else pen = new Pen(Color.Transparent);

			ThemeGradient grad = props.GetBgGradient(overrideProps);
			// A gradient brush can still be null when CreateBrush rejects an empty rect or two
			// transparent colours.
			if (grad != ThemeGradient.None) {
				Color grad2Color = props.GetBgGradientColor(overrideProps);
				brush = CreateBrush(rect, grad, bgColor, grad2Color);
			}
			else if (bgColor != Color.Transparent) brush = new SolidBrush(bgColor);
		}

		/// <summary>
		/// Get the brush for the given theme prop
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <param name="state"></param>
		/// <param name="brush"></param>
		public static void GetBrush(Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state, out Brush brush) {
			brush = null;

			// Use defaults if null props
			if (props == null) {
				brush = new SolidBrush(Color.White);
				return;
			}
			
			Color bgColor = props.GetBgColor(overrideProps);
			bgColor = StateColor(bgColor, state);

			ThemeGradient grad = props.GetBgGradient(overrideProps);
			if (grad != ThemeGradient.None) {
				Color grad2Color = props.GetBgGradientColor(overrideProps);
				brush = CreateBrush(rect, grad, bgColor, grad2Color);
			}
			else if (bgColor != Color.Transparent) brush = new SolidBrush(bgColor);
		}

		/// <summary>
		/// Draw the line around an assumed rect
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		/// <param name="pen"></param>
		public static void DrawBorder(Graphics g, Rectangle rect, Pen pen){
			if (g == null || pen == null) return;

			// Pen.Width is a float, so the cast truncates: a width of 2.7 is treated as 2 for the
			// inset and anti-alias checks.
			int borderWidth = (int)pen.Width;

            // Centre the stroke inside rect: GDI+ draws a pen centred on the line, so shift by
            // half the width. Width 3 gives an offset of 1 and a shrink of 3; width 2 gives an
            // offset of 1 and a shrink of 3, because even widths gain one extra pixel.
            int xOfs = borderWidth / 2;
			int widthOfs = borderWidth;
			// Unlike AdjustBorderRect, a width of 0 also lands here, so a zero-width pen shrinks
			// the rect by 1.
			if (borderWidth % 2 == 0) widthOfs++;

			int x = rect.X + xOfs;
			int y = rect.Y + xOfs;
			int width = rect.Width - widthOfs;
			int height = rect.Height - widthOfs;

			// The old mode is put back only when it was changed, so one-pixel borders keep
			// whatever mode the caller set.
			SmoothingMode oldMode = g.SmoothingMode;

			// Anti-alias wider borders
			if (borderWidth > 1) g.SmoothingMode = SmoothingMode.AntiAlias;

			g.DrawRectangle(pen, x, y, width, height);

			if (borderWidth > 1) g.SmoothingMode = oldMode;
		}

		/// <summary>
		/// Draw the line around a given path
		/// </summary>
		/// <param name="g"></param>
		/// <param name="path"></param>
		/// <param name="pen"></param>
		public static void DrawBorder(Graphics g, GraphicsPath path, Pen pen){
			SmoothingMode oldMode = g.SmoothingMode;

			int borderWidth = (int)pen.Width;
			// Anti-alias wider borders
			if (borderWidth > 1) g.SmoothingMode = SmoothingMode.AntiAlias;

			g.DrawPath(pen, path);
			
			if (borderWidth > 1) g.SmoothingMode = oldMode;
		}

		public static void DrawGradient(Graphics g, Rectangle rect, ThemeGradient grad, Color color1, Color color2) {
			
			Brush gBrush = CreateBrush(rect, grad, color1, color2);
			if (gBrush != null) g.FillRectangle(gBrush, rect);
		}

		public static void DrawInterleaveBorder(Graphics g, Rectangle rect, int borderWidth, Color primary, Color secondary) {
			int x, y, width, height;
			AdjustBorderRect(rect, borderWidth, out x, out y, out width, out height);
			Rectangle adjRect = new Rectangle(x, y, width, height);
		
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(adjRect);
			DrawInterleaveBorder(g, path, borderWidth, primary, secondary);
		}

		public static void DrawInterleaveBorder(Graphics g, GraphicsPath path, int borderWidth, Color primary, Color secondary) {
			Pen primPen = new Pen(primary, borderWidth);
			Pen secPen = new Pen(secondary, borderWidth);
			secPen.DashStyle = DashStyle.Dash;
			secPen.DashPattern = new float[] { 3.0f, 3.0f  };
			DrawBorder(g, path, primPen);
			DrawBorder(g, path, secPen);
		}

		public static void DrawHiddenBorder(Graphics g, Rectangle rect) {
			ControlPaint.DrawFocusRectangle(g, rect);
		}

		public static void DrawHiddenRect(Graphics g, Rectangle rect) {
			bool bFlip = false;
			int hashSpace = 5;

			Pen pen = new Pen(Color.Black);
			int height = rect.Height;
			// k runs from rect.X to rect.X + width + height, so the hatch range does not depend
			// on X. Each line slants left by the rect height.
			for (int k = rect.X;k < rect.X + rect.Width + height ;k += hashSpace) {
				g.DrawLine(pen, new Point(k, rect.Y), new Point(k - height, rect.Bottom));
				// bFlip is never set, so the cross-hatch lines are not drawn.
				if (bFlip) g.DrawLine(pen, new Point(k, rect.Bottom), new Point(k - height, rect.Y));
			}
			pen.Dispose();
		}

		/// <summary>
		/// Simple draw shape utility method
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		/// <param name="bgColor"></param>
		/// <param name="borderColor"></param>
		/// <param name="borderWidth"></param>
		/// <param name="borderStyle"></param>
		public static void DrawShape(Graphics g, Rectangle rect, Color bgColor, Color borderColor, int borderWidth, 
				ThemeLineStyle borderStyle) {
			Pen pen2 = CreatePen(borderColor, borderWidth, borderStyle);
			DrawShape(g, rect, new SolidBrush(bgColor), pen2);
		}

		/// <summary>
		/// Simple draw shape utility method
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		/// <param name="borderRadius"></param>
		/// <param name="bgBrush"></param>
		/// <param name="borderPen"></param>
		public static void DrawShape(Graphics g, Rectangle rect, int borderRadius, Brush bgBrush, Pen borderPen) {
			DrawShape(g, rect, RoundRectLocation.All, borderRadius, bgBrush, borderPen);
		}

		public static void DrawShape(Graphics g, Rectangle rect, RoundRectLocation whichRadius, int borderRadius, Brush bgBrush, Pen borderPen) {
			// Clamp the radius to half of each side so the corner arcs cannot overlap. RoundRect
			// later tightens this to a third.
			if (borderRadius > rect.Width / 2) borderRadius = rect.Width / 2;
			if (borderRadius > rect.Height / 2) borderRadius = rect.Height / 2;
			
			// A radius of 0 or less uses the plain rectangle path, which insets its border through
			// DrawBorder.
			if (borderRadius > 0) {
				// The truncated pen width is passed so the path is inset the same way DrawBorder
				// insets rectangles.
				GraphicsPath path = ThemeHelper.RoundRect(rect, whichRadius, borderRadius, (int)borderPen.Width);
				DrawShape(g, path, bgBrush, borderPen);
			}
			else {
				DrawShape(g, rect, bgBrush, borderPen);
			}
		}

		/// <summary>
		/// Simple draw shape utility method
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		/// <param name="bgBrush"></param>
		/// <param name="borderPen"></param>
		public static void DrawShape(Graphics g, Rectangle rect, Brush bgBrush, Pen borderPen) {
			if (bgBrush != null) g.FillRectangle(bgBrush, rect);
			
			// Transparent pens from GetBrushAndPen are skipped here instead of being stroked
			// invisibly.
			if (borderPen != null && borderPen.Width > 0  && borderPen.Color != Color.Transparent)
				DrawBorder(g, rect, borderPen);
		}

		/// <summary>
		/// Simple draw shape utility method
		/// </summary>
		/// <param name="g"></param>
		/// <param name="path"></param>
		/// <param name="bgBrush"></param>
		/// <param name="borderPen"></param>
		public static void DrawShape(Graphics g, GraphicsPath path, Brush bgBrush, Pen borderPen) {
			if (bgBrush != null) g.FillPath(bgBrush, path);
			
			if (borderPen != null && borderPen.Width > 0  && borderPen.Color != Color.Transparent) 
				DrawBorder(g, path, borderPen);
		}
		
		/// <summary>
		/// Draw a shape using the given theme, rect, theme props, and control state
		/// </summary>
		/// <param name="dc"></param>
		/// <param name="rect"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <param name="state"></param>
		public static void DrawThemeShape(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, 
				ControlState state) {
			DrawThemeShape(dc, rect, props, overrideProps, state, false);
		}

		/// <summary>
		/// Draw a shape as a preview using the given theme, rect, theme props, and control state
		/// </summary>
		/// <param name="dc"></param>
		/// <param name="rect"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <param name="state"></param>
		public static void DrawThemeShapePreview(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, 
				ControlState state) {
			DrawThemeShape(dc, rect, props, overrideProps, state, true);
		}

		private static void DrawThemeShape(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, 
				ControlState state, bool preview) {
			if (props == null) return;

			ShapeType shape = props.GetShape(overrideProps);
			ThemeShape themeShape = null;
			// Shapes[shape] decides whether the theme's own shape renderer replaces the generic
			// fill and border below.
			if (props.Theme != null) themeShape = props.Theme.Shapes[shape];
			if (themeShape != null) {
				if (preview)
					themeShape.DrawPreview(dc, rect, props, overrideProps, state);
				else
					themeShape.Draw(dc, rect, props, overrideProps, state);
				return;
			}

			// Fallback to standard shape properties if theme shape not found

			Color bgColor = props.GetBgColor(overrideProps);
			bgColor = StateColor(bgColor, state);

			int borderWidth = props.GetBorderWidth(overrideProps);
			// The border pen is always created here, even for width 0; DrawShape then skips a
			// zero-width pen.
			Pen pen = CreatePen(StateColor(props.GetBorderColor(overrideProps), state), borderWidth, 
				props.GetBorderStyle(overrideProps));

			Brush brush = null;
			ThemeGradient grad = props.GetBgGradient(overrideProps);
			if (grad != ThemeGradient.None) {
				Color grad2Color = props.GetBgGradientColor(overrideProps);
				brush = CreateBrush(rect, grad, bgColor, grad2Color);
			}
			else {
				// Unlike GetBrush, this fallback fills with a transparent solid brush rather than
				// leaving the brush null.
				brush = new SolidBrush(bgColor);
			}

			DrawShape(dc.Graphics, rect, brush, pen);
		}
	
		/// <summary>
		/// Draw a shape from a given GraphicsPath
		/// </summary>
		/// <param name="dc"></param>
		/// <param name="path"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <param name="state"></param>
		public static void DrawThemeShape(AtomDC dc, GraphicsPath path, ThemeProp props, ThemeProp overrideProps, 
				ControlState state) {
			if (props == null) return;

			Color bgColor = props.GetBgColor(overrideProps);
			bgColor = StateColor(bgColor, state);

			int borderWidth = props.GetBorderWidth(overrideProps);
			Pen pen = CreatePen(StateColor(props.GetBorderColor(overrideProps), state), borderWidth, 
				props.GetBorderStyle(overrideProps));

			Brush brush = null;
			ThemeGradient grad = props.GetBgGradient(overrideProps);
			if (grad != ThemeGradient.None) {
				Color grad2Color = props.GetBgGradientColor(overrideProps);
				// The gradient is fitted to the path's bounding box, rounded to whole pixels.
				brush = CreateBrush(Rectangle.Round(path.GetBounds()), grad, bgColor, grad2Color);
			}
			else {
				brush = new SolidBrush(bgColor);
			}

			DrawShape(dc.Graphics, path, brush, pen);
		}
	
		/// <summary>
		/// Draw text using the given theme, rect, theme props, and control state
		/// </summary>
		/// <param name="dc"></param>
		/// <param name="text"></param>
		/// <param name="rect"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <param name="state"></param>
		/// <param name="format"></param>
		public static void DrawThemeText(AtomDC dc, string text, Rectangle rect, ThemeProp props, ThemeProp overrideProps, 
				ControlState state, StringFormat format) {
			if (props == null) return;

			Color fontColor = props.GetFontColor(overrideProps);
			fontColor = StateColor(fontColor, state);

			int fontSize = props.GetFontSize(overrideProps);
			string fontFamily = props.GetFontFamily(overrideProps);
			FontStyle fontStyle = props.GetFontStyle(overrideProps);
			dc.Graphics.DrawString(text, SystemFontManager.GetFont(fontFamily, fontSize, fontStyle),
				new SolidBrush(fontColor), rect, format);
		}

		/// <summary>
		/// Get a specified rectangle based on the given theme and props
		/// </summary>
		/// <param name="rectType"></param>
		/// <param name="rect"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <returns></returns>
		public static Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props, ThemeProp overrideProps) {
			if (props == null) return rect;

			ShapeType shape = props.GetShape(overrideProps);
			ThemeShape themeShape = null;
			if (props.Theme != null) themeShape = props.Theme.Shapes[shape];
			int borderWidth = props.GetBorderWidth(overrideProps);
			if (themeShape != null) {
				return themeShape.GetRect(rectType, rect, borderWidth);
			}
			// Without a theme shape, the content area is inset by the full border width on every
			// side. A width of 2 on a 100x50 rect gives 96x46 at offset 2.
			return new Rectangle(rect.X + borderWidth, rect.Y + borderWidth, rect.Width - 2 * borderWidth,
				rect.Height - 2 * borderWidth);
		}

		/// <summary>
		/// Set the clipping region for drawing the client area of a themed control
		/// </summary>
		/// <param name="dc"></param>
		/// <param name="transform"></param>
		/// <param name="clipSize"></param>
		/// <param name="clipMargin"></param>
		/// <param name="clipContent"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <returns></returns>
		public static bool SetClientClipping(AtomDC dc, Matrix transform, Size clipSize, int clipMargin, ThemeClipContent clipContent,
				ThemeProp props, ThemeProp overrideProps) {
			if (props == null) return false;

			ShapeType shape = props.GetShape(overrideProps);
			ThemeShape themeShape = null;
			if (props.Theme != null) themeShape = props.Theme.Shapes[shape];
			if (themeShape == null)
				return dc.SetClientSpace(transform, new Rectangle(clipMargin, clipMargin, clipSize.Width, clipSize.Height));
	
			return themeShape.SetClientClipping(dc, transform, clipSize, clipMargin, clipContent, props, overrideProps);
		}

		/// <summary>
		/// Default clipping behavior
		/// </summary>
		/// <param name="dc"></param>
		/// <param name="transform"></param>
		/// <param name="clipSize"></param>
		/// <param name="props"></param>
		/// <param name="overrideProps"></param>
		/// <returns></returns>
		public static bool DoSetClientClipping(AtomDC dc, Matrix transform, Size clipSize, ThemeProp props, ThemeProp overrideProps) {
			return dc.SetClientSpace(transform, new Rectangle(0, 0, clipSize.Width, clipSize.Height));
		}

		public static bool DoSetClientClipping(AtomDC dc, Matrix transform, GraphicsPath path, ThemeProp props, ThemeProp overrideProps) {
			// SetClientSpace receives the region only for the duration of the call; the region is
			// disposed right after.
			Region clipRegion = new Region(path);
			bool bRet = dc.SetClientSpace(transform, clipRegion);
			clipRegion.Dispose();
			return bRet;
		}

		/// <summary>
		/// Utility method to inset a rect by an offset
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="nOfsVal"></param>
		/// <returns></returns>
		public static Rectangle InsetRect(Rectangle rect, int nOfsVal) {
			// Negative offsets grow the rect outward. Any offset larger than half a side gives a
			// negative width or height.
			if (nOfsVal == 0) return rect;

			return new Rectangle(rect.X + nOfsVal, rect.Y + nOfsVal, rect.Width - 2 * nOfsVal, rect.Height - 2 * nOfsVal);
		}

		/// <summary>
		/// Utility method to inset a rect by an offset
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="sz"></param>
		/// <returns></returns>
		public static Rectangle InsetRect(Rectangle rect, Size sz) {
			return new Rectangle(rect.X + sz.Width, rect.Y + sz.Height, rect.Width - 2 * sz.Width, rect.Height - 2 * sz.Height);
		}

		/// <summary>
		/// Utility method to inset a rect by an offset
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <param name="top"></param>
		/// <param name="bottom"></param>
		/// <returns></returns>
		public static Rectangle InsetRect(Rectangle rect, int left, int right, int top, int bottom) {
			return new Rectangle(rect.X + left, rect.Y + top, rect.Width - (left + right), rect.Height - (top + bottom));
		}

		/// <summary>
		/// Draw an unknown shape
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rect"></param>
		public static void DrawUnknownShape(Graphics g, Rectangle rect) {
			DrawShape(g, rect, Brushes.White, Pens.Black);
			g.DrawLine(Pens.Red, new Point(rect.X + 1, rect.Y + 1), new Point(rect.Right - 2, rect.Bottom - 2));
			g.DrawLine(Pens.Red, new Point(rect.Right - 2, rect.Y + 1), new Point(rect.X + 1, rect.Bottom - 2));
		}

		public static void DrawDefaultText(Graphics g, Rectangle rect, string text) {
			Font f = SystemFonts.DefaultFont;
			// The returned font is discarded; the text itself is drawn with
			// SystemFonts.DefaultFont.
			SystemFontManager.GetFont(f.FontFamily.Name, f.Size, f.Style);

			g.DrawString(text, SystemFonts.DefaultFont, SystemBrushes.ControlText, rect);
		}

		/// <summary>
		/// Get a modified color based on a given control state
		/// </summary>
		/// <param name="color"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public static Color StateColor(Color color, ControlState state) 
		{
			// Fully transparent colours are returned as they are, so states never make an
			// invisible fill or border visible.
			if (state == ControlState.Normal || state == ControlState.Disabled || color.A == 0)
				return color;

			if (state == ControlState.Focused || state == ControlState.DisabledFocused) 
			{
				ColorHSL hsl = new ColorHSL(color);
				// Focus darkens by 0.1 lightness, but colours already near black are lightened
				// instead, so the change always shows.
				if (hsl.L > .1f) 
					hsl.L -= .1f;
				else
					hsl.L += .1f;
				color = hsl.ToColor();
			}
			else if (state == ControlState.Over || state == ControlState.DisabledOver) 
			{
				ColorHSL hsl = new ColorHSL(color);
				// Hover is the mirror of focus: it lightens by 0.1 unless the colour is already
				// near white, in which case it darkens.
				if (hsl.L < .9f)
					hsl.L += .1f;
				else
					hsl.L -= .1f;
				color = hsl.ToColor();
			}
			else if (state == ControlState.On || state == ControlState.DisabledOn) 
			{
				// Mixes the colour with white in the ratio 1:lFactor. With 4, a channel of 0
				// becomes (0+1020)/5 = 204 and 255 stays 255. Alpha is kept.
				int lFactor = 4; // the higher the number, the more effect; anything above 2 gets pretty bright
				color = Color.FromArgb(color.A, 
					(color.R + (lFactor * 255)) / (lFactor + 1), 
					(color.G + (lFactor * 255)) / (lFactor + 1),
					(color.B + (lFactor * 255)) / (lFactor + 1));
			}
			else 
			{
				// Any state not handled above falls through to greyscale: each channel is set to
				// the HSL lightness scaled to 0..255.
				ColorHSL hsl = new ColorHSL(color);
				int l = (int)(hsl.L * 255);
				color = Color.FromArgb(hsl.A, l, l, l);
			}
			return color;
		}

		/// <summary>
		/// Create a path for a tab shaped rect
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="radius"></param>
		/// <param name="borderWidth"></param>
		/// <returns></returns>
		public static GraphicsPath TabShape(Rectangle rect, int radius, int borderWidth) {

			// Can't be more than 1/3 the width or height of the rect + border
			int maxOuterRadius = Math.Min(rect.Width / 3, rect.Height / 3);
			// Keep the radius at least 1 so tiny rects still get a valid arc size. For a 2x2 rect
			// the third would be 0.
			if (maxOuterRadius < 1) maxOuterRadius = 1;
			if (radius > maxOuterRadius) radius = maxOuterRadius;

			int x, y, width, height;
			AdjustBorderRect(rect, borderWidth, out x, out y, out width, out height);
			
			GraphicsPath path = new GraphicsPath();
			int dRadius = radius * 2;
			// The figure is left open at the bottom, so the tab joins its content without a
			// baseline. Stroke the path; do not fill it expecting a closed edge.
			path.AddLine(x, y + height, x, y + dRadius);
			path.AddArc(x, y, dRadius, dRadius, 180, 90);
			path.AddArc(x + width - dRadius, y, dRadius, dRadius, 270, 90);
			path.AddLine(x + width, y + dRadius, x + width, y + height);

			return path;
		}

		/// <summary>
		/// Create a path for a round rect
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="radius"></param>
		/// <param name="borderWidth"></param>
		/// <returns></returns>
		public static GraphicsPath RoundRect(Rectangle rect, int radius, int borderWidth) {
			return RoundRect(rect, RoundRectLocation.All, radius, borderWidth);
		}

		/// <summary>
		/// Create a path for a round rect
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="radius"></param>
		/// <param name="borderWidth"></param>
		/// <returns></returns>
		public static GraphicsPath RoundRect(Rectangle rect, RoundRectLocation where, int radius, int borderWidth) {
			
			// Can't be more than 1/3 the width or height of the rect + border
			int maxOuterRadius = Math.Min(rect.Width / 3, rect.Height / 3);
			// Corners are limited to a third of the smaller side of the outer rect. A 30x90 rect
			// allows at most radius 10, an arc box of 20.
			if (maxOuterRadius < 1) maxOuterRadius = 1;
			if (radius > maxOuterRadius) radius = maxOuterRadius;
			
			int x, y, width, height;
			AdjustBorderRect(rect, borderWidth, out x, out y, out width, out height);

			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			int dRadius = radius * 2;

			if (where == RoundRectLocation.All) {
				// The arcs run clockwise from the top-left, and CloseFigure adds the straight
				// edges between them.
				path.AddArc(x, y, dRadius, dRadius, 180, 90);
				path.AddArc(x + width - dRadius, y, dRadius, dRadius, 270, 90);
				path.AddArc(x + width - dRadius, y + height - dRadius, dRadius, dRadius, 0, 90);
				path.AddArc(x, y + height - dRadius, dRadius, dRadius, 90, 90);
			}
			else if (where == RoundRectLocation.Top) {
				path.AddArc(x, y, dRadius, dRadius, 180, 90);
				path.AddArc(x + width - dRadius, y, dRadius, dRadius, 270, 90);
				// Each one-sided variant draws its square corners as lines in the same clockwise
				// order, so the figure stays simple for filling.
				path.AddLine(x + width, y + height, x, y + height);
				path.AddLine(x, y + height, x, y + dRadius);
			}
			else if (where == RoundRectLocation.Bottom) {
				path.AddLine(x, y + height - dRadius, x, y);
				path.AddLine(x, y, x + width, y);
				path.AddArc(x + width - dRadius, y + height - dRadius, dRadius, dRadius, 0, 90);
				path.AddArc(x, y + height - dRadius, dRadius, dRadius, 90, 90);
			}
			else if (where == RoundRectLocation.Left) {
				path.AddArc(x, y + height - dRadius, dRadius, dRadius, 90, 90);
				path.AddArc(x, y, dRadius, dRadius, 180, 90);
				path.AddLine(x + width, y, x + width, y + height);
				path.AddLine(x + width, y + height, x + dRadius, y + height);
			}
			else if (where == RoundRectLocation.Right) {
				path.AddArc(x + width - dRadius, y, dRadius, dRadius, 270, 90);
				path.AddArc(x + width - dRadius, y + height - dRadius, dRadius, dRadius, 0, 90);
				path.AddLine(x, y + height, x, y);
				path.AddLine(x, y, x + width - dRadius, y);
			}

			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// Create a path for a rounded rect highlight
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="where"></param>
		/// <param name="radius"></param>
		/// <param name="borderWidth"></param>
		/// <returns></returns>
		public static GraphicsPath RectHighlight(Rectangle rect, RoundRectLocation where, int radius, int borderWidth) {
		
			// Can't be more than 1/3 the width or height of the rect + border
			int maxOuterRadius = Math.Min(rect.Width / 3, rect.Height / 3);
			if (maxOuterRadius < 1) maxOuterRadius = 1;
			if (radius > maxOuterRadius) radius = maxOuterRadius;
			
			int x, y, width, height;
			AdjustBorderRect(rect, borderWidth, out x, out y, out width, out height);

			GraphicsPath path = new GraphicsPath();
			int dRadius = radius * 2;

			// Only the left and top edges are traced, as an open stroke. The All and Top cases
			// round only the top-left corner.
			if (where == RoundRectLocation.All || where == RoundRectLocation.Top) {
				path.AddLine(x, y + height, x, y + dRadius);
				path.AddArc(x, y, dRadius, dRadius, 180, 90);
				path.AddLine(x + dRadius, y, x + width, y);
			}
			else {
				path.AddLine(x, y + height, x, y);
				path.AddLine(x, y, x + width, y);
			}

			return path;
		}

		/// <summary>
		/// Create a capsule path for the given rect
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		public static GraphicsPath Capsule(Rectangle rect, int borderWidth) {
			int x, y, width, height;
			AdjustBorderRect(rect, borderWidth, out x, out y, out width, out height);
			
			// A border as wide as the rect leaves no interior, and callers then get null instead
			// of a path.
			if (width <= 0 || height <= 0) return null;

			// The arc diameter is the shorter inner side, so the two ends are full semicircles.
			int dRadius = width > height ? height : width;

			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			// The orientation is chosen on the outer rect, while the arc sizes use the inset
			// sizes. Both are reduced by the same amount, so the result agrees.
			if (rect.Width > rect.Height) {
				path.AddArc(x, y, dRadius, dRadius, 90, 180);
				path.AddArc(x + width - dRadius, y, dRadius, dRadius, 270, 180);
			}
			else {
				path.AddArc(x, y, dRadius, dRadius, 180, 180);
				path.AddArc(x, y + height - dRadius, dRadius, dRadius, 0, 180);
			}
			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// Adjust a rectangle used for drawing borders.  This ensures that pixels aren't cut in half
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="borderWidth"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public static void AdjustBorderRect(Rectangle rect, int borderWidth, out int x, out int y, out int width, out int height) {
            // Half the border goes on each side of the stroke centre. For odd widths the integer
            // division leaves the extra pixel inside; even widths shrink by one more pixel. Width
            // 4 gives an offset of 2 and a shrink of 5; width 3 gives an offset of 1 and a shrink
            // of 3; width 0 leaves the rect unchanged.
            int xOfs = borderWidth / 2;
			int widthOfs = borderWidth;
			if (borderWidth != 0 && borderWidth % 2 == 0) widthOfs++;

			x = rect.X + xOfs;
			y = rect.Y + xOfs;
			width = rect.Width - widthOfs;
			height = rect.Height - widthOfs;
		}

		/// <summary>
		/// Return the formatting for a given prop
		/// </summary>
		/// <param name="theme"></param>
		/// <param name="prop"></param>
		/// <param name="overrideProps"></param>
		/// <returns></returns>
		public static TextFormatting GetTextFormatting(Theme theme, ThemeProp prop, ThemeProp overrideProps) {
			// theme is only used when both props are null; the other paths never touch it.
			if (prop == null && overrideProps == null)
				return theme.DefaultTextFormatting;
			// When only overrides are given, they are promoted to the base prop so each getter
			// reads them with no second layer.
			if (prop == null && overrideProps != null) {
				prop = overrideProps;
				overrideProps = null;
			}

			string fontFamily = prop.GetFontFamily(overrideProps);
			int fontSize = prop.GetFontSize(overrideProps);
			FontStyle fontStyle = prop.GetFontStyle(overrideProps);
			FontDescr fd = new FontDescr(fontFamily, fontSize, fontStyle);
			Color foreColor = prop.GetFontColor(overrideProps);
			Color backColor = prop.GetFontBgColor(overrideProps);
			return new TextFormatting(fd, foreColor, backColor);
		}
	}
}
