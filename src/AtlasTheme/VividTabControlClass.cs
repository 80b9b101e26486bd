using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	/// <summary>
	/// A tab control class that contains a tab control that uses a fancy
	/// footprint-style active tab that juts into the body.
	/// </summary>
	public class VividTabControlClass : ThemeTabControlClass
	{
		#region Constructor

		/// <summary>
		/// Construct a class that contains a single tab control that draws a
		/// fancy shaped active tab.
		/// </summary>
		public VividTabControlClass(Theme theme) : base(theme, null)
		{
			// Sub-classes 0 and 1 are the same fancy style in two colour sets; sub-class 2 is the
			// plain style. Their ids are sub-classes 0, 1 and 2 of the System group's sub-group 0.
			FancyTabControl af = new FancyTabControl(this, new
				ThemeSubClassId(ThemeSubClassGroup.System, 0, 0));
			af.OuterBorderColor = Color.FromArgb(148, Color.Black);
			af.InnerBorderColor = Color.White;
			af.ActiveTabColor = Color.FromArgb(255, 255, 255, 20);
			af.ActiveTabGradientColor = Color.FromArgb(255, 255, 255, 20);
			af.InactiveTabColor = Color.FromArgb(255, 255, 205, 20);
			af.HighlightColor = Color.FromArgb(255, 255, 200, 0);
			this.AddSubClass(af);

			af = new FancyTabControl(this, new ThemeSubClassId(
				ThemeSubClassGroup.System, 0, 1));
			af.OuterBorderColor = Color.FromArgb(148, Color.Black);
			af.InnerBorderColor = Color.White;
			af.ActiveTabColor = Color.FromArgb(255, 90, 205, 255);
			af.ActiveTabGradientColor = Color.FromArgb(255, 90, 205, 255);
			af.InactiveTabColor = Color.FromArgb(255, 0, 160, 255);
			af.HighlightColor = Color.FromArgb(255, 5, 155, 215);
			this.AddSubClass(af);

			PlainTabControl pf = new PlainTabControl(this, new
				ThemeSubClassId(ThemeSubClassGroup.System, 0, 2));
			this.AddSubClass(pf);
		}

		#endregion

		#region Fancy tab control

		/// <summary>
		/// Represents a themed tab control that draws footprint-shaped tabs.
		/// </summary>
		private class FancyTabControl : ThemedTabControl
		{
			/// <summary>
			/// Fill color of the border surrounding the tabs and body.
			/// </summary>
			public Color OuterBorderColor { get; set; }

			/// <summary>
			/// Fill color of the border between the active tab and the body.
			/// </summary>
			public Color InnerBorderColor { get; set; }

			/// <summary>
			/// Fill color of the active tab.
			/// </summary>
			public Color ActiveTabColor { get; set; }

			/// <summary>
			/// End color of the gradient between the regular <see cref=
			/// "ActiveTabColor"/> and the body of the tab.
			/// </summary>
			public Color ActiveTabGradientColor { get; set; }

			/// <summary>
			/// Fill color of inactive tabs.
			/// </summary>
			public Color InactiveTabColor { get; set; }

			/// <summary>
			/// Color of the highlight around the border.
			/// </summary>
			public Color HighlightColor { get; set; }

			/// <summary>
			/// An override for the border radius.
			/// </summary>
			public int OverrideBorderRadius = -1;

			/// <summary>
			/// An override for the tab border width.
			/// </summary>
			public int OverrideBorderWidth = -1;

			/// <summary>
			/// Construct a tab control.
			/// </summary>
			public FancyTabControl(ThemeClass themeClass, ThemeSubClassId id) :
				base(themeClass, "Default Tab Control", id)
			{
				// The cast requires the owning theme to be a VividTheme; any other theme throws
				// here.
				_prop = ((VividTheme)_theme).FancyTabProps;
			}

			/// <summary>
			/// Constructor for derived versions.
			/// </summary>
			protected FancyTabControl(ThemeClass themeClass, string name, ThemeSubClassId id) :
				base(themeClass, name, id)
			{
				_prop = ((VividTheme)_theme).FancyTabProps;
			}

			#region Standard tab control methods

			/// <summary>
			/// Gets integer tab metrics relating to size.
			/// </summary>
			public override int GetTabMetric(TabMetrics metric)
			{
				switch(metric)
				{
					case TabMetrics.ActiveTabHeightDiff:
						return 0;	// no height difference between active and inactive
					case TabMetrics.ActiveTabBodyOverlap:
						// The active tab overlaps the body by the full fancy border width, which
						// reaches the inner fill below the border.
						return (int)((VividTheme)_theme).FancyTabProps.BorderWidth;	// overlap even a stronger border
					case TabMetrics.FirstTabInset:
						return 60;	// fancy ones are a bit more inset
					case TabMetrics.TabSpacing:
						return 2;
					default:
						return 0;
				}
			}

			/// <summary>
			/// Get the rect within a tab.
			/// </summary>
			/// <param name="tabRect">The entire area covered by the tab.</param>
			/// <param name="isActive">Whether the tab is the active tab.</param>
			/// <returns>The client rect of the tab.</returns>
			public override System.Drawing.Rectangle GetTabClientRect(Rectangle tabRect, bool isActive)
			{
				int borderRadius = (OverrideBorderRadius >= 0) ? OverrideBorderRadius :
					((VividTheme)_theme).TabRadius;
				int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
					((VividTheme)_theme).FancyBorderWidth;
				int contentVertOffset = GetTabMetric(TabMetrics.ActiveTabBodyOverlap);

				// The content is inset by the larger of half the radius and the border width, plus
				// 5 pixels of padding. With radius 12 and width 10 this gives max(6, 10) + 5 = 15.
				// Only the active tab is also inset at the bottom, by the body overlap.
				int insetX = Math.Max(borderRadius / 2, borderWidth) + 5;
				int insetY = insetX;
				return ThemeHelper.InsetRect(tabRect, insetX, insetY, insetX,
					isActive ? contentVertOffset : 0);
			}

			/// <summary>
			/// Get the rect within a tab to be used for performing scans.
			/// </summary>
			/// <param name="tabRect">The entire area covered by the tab.</param>
			/// <param name="isActive">Whether the tab is the active tab.</param>
			/// <returns>The scanning rect within the tab.</returns>
			public override System.Drawing.Rectangle GetTabScanningRect(Rectangle tabRect,
				bool isActive)
			{
				if (isActive) return tabRect;	// already accounts for overlap

				// non-active tab doesn't overlap the body
				int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
					((VividTheme)_theme).FancyBorderWidth;
				// An inactive tab stops at the body's top, so its scan area is extended down by
				// the border width to include the border beneath it.
				tabRect.Height += borderWidth;
				return tabRect;
			}

			/// <summary>
			/// Draws a preview of this tab control before the resource it's
			/// used by has ever been saved. This allows the visual tools to
			/// draw a nice-looking preview before saving settings.
			/// </summary>
			/// <param name="dc">The AtomDC to draw upon.</param>
			/// <param name="rect">The client rect of the tab control.</param>
			/// <param name="props">The settings that the resource doesn't know
			/// about yet.</param>
			/// <param name="state">The current control state.</param>
			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props,
				ControlState state)
			{
				// calculate sizes
				int tabHeight = rect.Height / 4;
				int tabWidth = rect.Height / 3;

				// override border width and radius for non-fancy anywhere preview tab
				OverrideBorderWidth = 1;
				OverrideBorderRadius = 2;

				// construct data for drawing
				Rectangle bodyRect = new Rectangle(rect.X, rect.Y + tabHeight,
					rect.Width, rect.Height - tabHeight);
				Rectangle[] tabRects = new Rectangle[]
				{
					new Rectangle(rect.X, rect.Y, tabWidth, tabHeight),
					new Rectangle(rect.X + tabWidth, rect.Y, tabWidth, tabHeight),
					new Rectangle(rect.X + tabWidth * 2, rect.Y, tabWidth, tabHeight)
				};

				// draw without parts
				DrawWithoutParts(dc, props, bodyRect, tabRects, 0);

				// restore override markers
				OverrideBorderWidth = -1;
				OverrideBorderRadius = -1;
			}

			/// <summary>
			/// A function to xform various rects used by the tab control.
			/// </summary>
			/// <param name="rectType">The type of rect to get.</param>
			/// <param name="rect">The original rect of the control.</param>
			/// <param name="props">Class properties.</param>
			/// <returns>The real rect including borders.</returns>
			public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
			{
				if (rectType == ThemeRect.Client)
				{
					int borderRadius = (OverrideBorderRadius >= 0) ? OverrideBorderRadius :
						((VividTheme)_theme).TabRadius;
					int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
						((VividTheme)_theme).FancyBorderWidth;
					int activeTab = GetTabMetric(TabMetrics.ActiveTabBodyOverlap);

					// The right-hand argument is the top inset. It is at least the active tab
					// overlap, so the content stays clear of the tab's joint with the body.
					int inset = Math.Max(borderRadius / 2, borderWidth);
					return ThemeHelper.InsetRect(rect, inset, inset,
						Math.Max(inset, activeTab), inset);
				}
				else return rect;
			}

			/// <summary>
			/// Create a tab control part.
			/// </summary>
			protected override ThemePart CreatePart(Part part)
			{
				// no parts
				return null;
			}

			/// <summary>
			/// Overload to hook theme manager class to drawing process.
			/// </summary>
			/// <returns>True if parts are used, or false to draw without
			/// parts.</returns>
			public override bool UsesPartsToDraw { get { return false; } }

			/// <summary>
			/// Actually does the tab control drawing, when there are no parts
			/// for the theme manager class to use to draw itself.
			/// </summary>
			/// <param name="dc">The AtomDC to draw onto.</param>
			/// <param name="props">Theme properties.</param>
			/// <param name="bodyRect">The rect of the body, including active
			/// tab.</param>
			/// <param name="tabRects">An array containing the rect of each
			/// tab.</param>
			/// <param name="activeTabIndex">The index of the active tab.
			/// </param>
			public override void DrawWithoutParts(AtomDC dc, ThemeProp props,
				Rectangle bodyRect, Rectangle[] tabRects, int activeTabIndex)
			{
				VividTheme theme = (VividTheme)_theme;

				int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
					theme.FancyBorderWidth;
				// The total border width is split into up to three bands: the highlight band takes
				// the first 6 pixels, the inner border up to 2 more, and the outer border the
				// rest. For a width of 10 this gives thinner 6, middler 2 and thicker 2; a width
				// of 4 gives 4, 0 and 0, so there is no outer or inner band at all.
				int borderThinner = Math.Max(Math.Min(borderWidth, 6), 0);
				int borderMiddler = Math.Max(Math.Min(2, borderWidth - borderThinner), 0);
				int borderThicker = Math.Max(borderWidth - (borderThinner + borderMiddler), 0);

				int borderRadius = (OverrideBorderRadius >= 0) ? OverrideBorderRadius :
					theme.TabRadius;

				// Each inset band shrinks the corner radius so the nested outlines stay roughly
				// concentric. With radius 12, thicker 2 and middler 2, the outer radius is 12 - 2
				// = 10 and the middle radius is 10 - 1 = 9.
				int borderRadiusOuter = borderRadius - (borderThicker + borderMiddler) / 2;
				int borderRadiusMiddle = borderRadiusOuter - borderMiddler / 2;

				dc.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				// get the footprint of the body and all tabs
				GraphicsPath path = CreateFootprint(bodyRect, tabRects, activeTabIndex,
					borderRadius, 0);

				// draw the border around the entire control
				ThemeHelper.DrawShape(dc.Graphics, path,
					new SolidBrush(OuterBorderColor), null);

				// draw the border around the body
				Rectangle body = ThemeHelper.InsetRect(bodyRect, borderThicker);
				// The active tab is inset by the same band as the body. This keeps the inner
				// border outline continuous across the tab and the body.
				Rectangle activeTab = ThemeHelper.InsetRect(tabRects[activeTabIndex], borderThicker);
				path = CreateFootprint(body, new Rectangle[] { activeTab }, 0,
					borderRadiusOuter, 0);
				ThemeHelper.DrawShape(dc.Graphics, path,
					new SolidBrush(InnerBorderColor), null);

				body = ThemeHelper.InsetRect(body, borderMiddler);
				activeTab = ThemeHelper.InsetRect(activeTab, borderMiddler);

				// draw the active tab with a gradient reaching into the body
				Rectangle upperBody = body;
				// The gradient region covers the top 37.5% of the body plus one corner radius,
				// capped at the body height. Its lower edge therefore sits below the point where
				// the lower fill starts.
				upperBody.Height = (int)(upperBody.Height * 0.375f);
				upperBody.Height += borderRadiusMiddle;
				if (upperBody.Height > body.Height) upperBody.Height = body.Height;
				path = CreateFootprint(upperBody, new Rectangle[] { activeTab }, 0,
					borderRadiusMiddle, 0);
				ThemeHelper.DrawShape(dc.Graphics, path,
					ThemeHelper.CreateBrush(Rectangle.Round(path.GetBounds()),
					ThemeGradient.Down, ActiveTabColor, ActiveTabGradientColor),
					null);

				// draw the fill of the body below the active tab
				Rectangle lowerBody = body;
				// The lower fill starts at 32.5% of the body height, slightly above the end of the
				// gradient region, so the two shapes overlap and no gap shows. For a body 200
				// high, the gradient covers 75 + radius pixels and the lower fill starts at 65.
				// The lower fill is drawn second, so it paints over that overlap.
				int lowerOffset = (int)(0.325f * lowerBody.Height);
				lowerBody.Y += lowerOffset;
				lowerBody.Height -= lowerOffset;
				// A ratio of 0.9259259 puts the left end of the curve at about 7.4% of the
				// region's height below its top; for a height of 270 that is 20 pixels.
				path = CreateBottomBodyRegion(lowerBody, borderRadiusMiddle, 0.9259259f);
				ThemeHelper.DrawShape(dc.Graphics, path, new SolidBrush(InactiveTabColor),
					ThemeHelper.CreatePen(Color.Transparent, 1,
					ThemeLineStyle.Solid));

				// draw the fill of each inactive tab
				for(int itab = 0; itab < tabRects.Length; ++itab)
				{
					if (itab == activeTabIndex) continue;

					// draw the tab outer border
					Rectangle ptab = ThemeHelper.InsetRect(tabRects[itab], borderThicker,
						borderThicker, borderThicker, 0);
					// The inactive tab shape is stretched below its own rect by the outer band
					// plus one pixel. This lets it cover the seam against the body border that was
					// already drawn.
					ptab.Height += borderThicker + 1;
					path = ThemeHelper.TabShape(ptab, borderRadiusOuter, 0);
					ThemeHelper.DrawShape(dc.Graphics, path,
						new SolidBrush(InnerBorderColor), null);

					// draw the tab fill
					ptab.Height -= 1;
					ptab = ThemeHelper.InsetRect(ptab, borderMiddler, borderMiddler,
						borderMiddler, 0);
					ptab.Height += borderMiddler + 1;
					path = ThemeHelper.TabShape(ptab, borderRadiusMiddle, 0);
					ThemeHelper.DrawShape(dc.Graphics, path, new SolidBrush(InactiveTabColor), null);
				}

				// highlighting
				int hasBorderWidth = borderThicker + borderMiddler + borderThinner / 2;
				int hasBorderRadius = borderRadiusMiddle - borderThinner / 2;

				Rectangle innerHasBody = ThemeHelper.InsetRect(bodyRect, hasBorderWidth);
				Rectangle innerHasTab = ThemeHelper.InsetRect(tabRects[activeTabIndex], hasBorderWidth);

				GraphicsPath[] paths = CreateHighlights(innerHasBody,
					innerHasTab, hasBorderRadius, borderThinner);

				Pen highlightPen = ThemeHelper.CreatePen(this.HighlightColor, borderThinner, ThemeLineStyle.Solid);
				highlightPen.StartCap = LineCap.Round;
				highlightPen.EndCap = LineCap.Round;
				// With inset alignment, the stroke is drawn inside each path. Round caps soften
				// the open ends of the two highlight lines.
				highlightPen.Alignment = PenAlignment.Inset;
				for (int i = 0; i < paths.Length; ++i)
				{
					ThemeHelper.DrawShape(dc.Graphics, paths[i], null, highlightPen);
				}
			}

			#endregion
		}

		#region Fancy tab shapes
		/// <summary>
		/// Create a footprint path.
		/// </summary>
		/// <remarks>
		/// The footprint shape is kind of like this for one tab on the left, to
		/// be used for the tab and body together with the given padding.
		/// <code>
		///  \/\
		/// /    \
		/// |    |
		/// |    |
		/// |    |
		/// |____|
		/// BBBBBB
		/// paadddd
		/// (the "p" represents an inset border in this case)
		/// </code>
		/// The "\" and "/" pieces are parabola curves that span over a 45
		/// degree angle difference (slope of 1).
		/// </remarks>
		/// <param name="bodyRect">The rect of the body region.</param>
		/// <param name="tabRects">An array of rects of each tab region.</param>
		/// <param name="activeTabIndex">The index of the active tab.</param>
		/// <param name="borderRadius">The border radius around corners.</param>
		/// <returns>The footprint shape.</returns>
		public static GraphicsPath CreateFootprint(Rectangle bodyRect,
			Rectangle[] tabRects, int activeTabIndex, int borderRadius, int borderWidth)
		{
			// The radius is clamped to a third of the smaller body side, with a minimum of 1. This
			// keeps opposite corner arcs from overlapping on small bodies. For example, a 30x90
			// body limits the radius to 10.
			int maximumRadius = Math.Min(bodyRect.Width / 3, bodyRect.Height / 3);
			if (maximumRadius < 1) maximumRadius = 1;

			if (borderRadius > maximumRadius)
			{
				borderRadius = maximumRadius;
			}
			int left, top, width, height;
			ThemeHelper.AdjustBorderRect(bodyRect, borderWidth, out left, out top, out width, out height);

			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			int doubleBorderRadius = borderRadius * 2;

			// top left corner
			path.AddArc(left, top, doubleBorderRadius, doubleBorderRadius, 180, 90);
			PointF lastPoint = new PointF(left + borderRadius, top);

			for(int iTab = 0; iTab < tabRects.Length; ++iTab)
			{
				Rectangle tab = tabRects[iTab];
				// Each tab is stretched or shrunk so that its bottom lands exactly on the body's
				// top edge, which keeps the outline joined to the body.
				if (tab.Bottom != top) tab.Height += top - tab.Bottom;

				// top right corner
				GraphicsPath tabShape = ThemeHelper.TabShape(tab, borderRadius, borderWidth);
				RectangleF tabBounds = tabShape.GetBounds();

				// The outline runs along the body top to the left edge of the tab, traces the tab
				// shape, and then drops back to the body top at the tab's right edge. The next
				// tab, or the top right corner, continues from that point.
				path.AddLine(lastPoint.X, lastPoint.Y,
					tabBounds.X, top);
				path.AddPath(tabShape, true);

				// This line closes the tab's right side down to the body top, so the next segment
				// starts from a known point.
				path.AddLine(tabBounds.Right, tabBounds.Bottom, tabBounds.Right, top);
				lastPoint = new PointF(tabBounds.Right, top);
			}

			// top right corner
			path.AddArc(left + width - doubleBorderRadius, top, doubleBorderRadius,
				doubleBorderRadius, 270, 90);

			// bottom right corner
			path.AddArc(left + width - doubleBorderRadius, top + height -
				doubleBorderRadius, doubleBorderRadius, doubleBorderRadius, 0, 90);
			// bottom left corner
			path.AddArc(left, top + height - doubleBorderRadius, doubleBorderRadius,
				doubleBorderRadius, 90, 90);

			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// Create a pair of paths that outline the top and left sides
		/// respectively of a footprint shape.
		/// </summary>
		public static GraphicsPath[] CreateHighlights(Rectangle bodyRect, Rectangle activeTabRect,
			int borderRadius, int borderWidth)
		{
			// Element 0 traces the left side and top of the body, then climbs and crosses the
			// active tab; element 1 is the part of the body top to the right of the tab. The gap
			// of borderWidth after the tab's right edge keeps the two strokes' caps from meeting.
			GraphicsPath[] ret = new GraphicsPath[2]; // returned array

			int maximumRadius = Math.Min(bodyRect.Width / 3, bodyRect.Height / 3);
			if (maximumRadius < 1) maximumRadius = 1;
			if (borderRadius > maximumRadius)
			{
				borderRadius = maximumRadius;
			}

			int doubleRadius = borderRadius * 2;

			// Highlighted path
			ret[0] = new GraphicsPath();
			ret[0].AddLine(bodyRect.Left, bodyRect.Bottom, bodyRect.Left, bodyRect.Top + borderRadius);
			ret[0].AddArc(bodyRect.Left, bodyRect.Top, doubleRadius, doubleRadius, 180, 90);
			ret[0].AddLine(bodyRect.Left + borderRadius, bodyRect.Top, activeTabRect.Left, bodyRect.Top);
			ret[0].AddLine(activeTabRect.Left, bodyRect.Top, activeTabRect.Left, activeTabRect.Top + borderRadius);
			ret[0].AddArc(activeTabRect.Left, activeTabRect.Top, doubleRadius, doubleRadius, 180, 90);
			ret[0].AddLine(activeTabRect.Left + borderRadius, activeTabRect.Top, activeTabRect.Right, activeTabRect.Top);

			// Unhighlighted path
			ret[1] = new GraphicsPath();
			ret[1].AddLine(activeTabRect.Right + borderWidth, bodyRect.Top, bodyRect.Right, bodyRect.Top);

			return ret;
		}

		/// <summary>
		/// Create the shape of the bottom of the body underneath the selected
		/// tab area.
		/// </summary>
		/// <param name="rect">The rect of the control.</param>
		/// <param name="borderRadius">The border radius of the corners of
		/// the body that meet the tabs.</param>
		/// <param name="leftToRightHeightRatio">The left to right ratio for
		/// the top body control shape (eg. a ratio of 0.5 has the left corner
		/// height being twice the right corner height).</param>
		/// <returns>The shape of the active tab fill.</returns>
		public static GraphicsPath CreateBottomBodyRegion(Rectangle rect, int borderRadius, float leftToRightHeightRatio)
		{
			int doubleRadius = 2 * borderRadius;

			// control point setup for the left side shape below the selected tab
			float leftUpperHeight = rect.Height * (1 - leftToRightHeightRatio);

			// vector math on integer coords uses floats to be accurate
			float left = rect.Left;
			float right = rect.Right;
			float mid = rect.Y + (int)leftUpperHeight;
			float top = rect.Top;
			float bottom = rect.Bottom;
			float middleHeight = mid - top;

			// The two Bezier control points sit a quarter and three quarters of the way across,
			// and both are above the rect's top. This pulls the curve upward into a bulge before
			// it meets the top right point.
			float hypotenuse = (right - left) / 4;

			PointF[] points = new PointF[]
			{
				new PointF(left, mid),
				new PointF(left + hypotenuse, rect.Y - 1.75f * middleHeight),
				new PointF(left + 3 * hypotenuse, rect.Y - 1 * middleHeight),
				new PointF(right, top)
			};

			// left-hand side curve
			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			// The left side runs from just above the bottom left arc up to the curve's start; the
			// arcs then close the bottom. There are no square corners at the top because the curve
			// ends exactly at the top right point.
			path.AddLine(left, bottom - doubleRadius, left, mid);
			path.AddBezier(points[0], points[1], points[2], points[3]);

			// corners
			path.AddArc(right - doubleRadius, bottom - doubleRadius, doubleRadius, doubleRadius, 0, 90);
			path.AddArc(left, bottom - doubleRadius, doubleRadius, doubleRadius, 90, 90);
			path.CloseFigure();

			return path;
		}


		#endregion


		#endregion

		#region Plain tab control

		/// <summary>
		/// Represents a themed tab control that doesn't use fancy shapes and
		/// is fully functional when used as a full background.
		/// </summary>
		private class PlainTabControl : ThemedTabControl
		{
			/// <summary>
			/// Fill color of the border surrounding the tabs and body.
			/// </summary>
			public Color OuterBorderColor { get; set; }

			/// <summary>
			/// Fill color of the border between the active tab and the body.
			/// </summary>
			public Color InnerBorderColor { get; set; }

			/// <summary>
			/// Fill color of the active tab.
			/// </summary>
			public Color ActiveTabColor { get; set; }

			/// <summary>
			/// Fill color of inactive tabs.
			/// </summary>
			public Color InactiveTabColor { get; set; }

			/// <summary>
			/// The width of the outer border.
			/// </summary>
			public int OuterBorderWidth { get; set; }

			/// <summary>
			/// The width of the inner border.
			/// </summary>
			public int InnerBorderWidth { get; set; }

			/// <summary>
			/// The total border width of this plain tab control.
			/// </summary>
			public int TotalBorderWidth { get { return InnerBorderWidth + OuterBorderWidth; } }

			/// <summary>
			/// The border radius on the corners of the tab control body.
			/// </summary>
			public int BorderRadius { get; set; }


			/// <summary>
			/// An override for the border radius.
			/// </summary>
			public int OverrideBorderRadius = -1;

			/// <summary>
			/// An override for the tab border width.
			/// </summary>
			public int OverrideBorderWidth = -1;

			/// <summary>
			/// Construct a tab control.
			/// </summary>
			public PlainTabControl(ThemeClass themeClass, ThemeSubClassId id) :
				base(themeClass, "Plain Tab Control", id)
			{
				// The plain style shares the fancy tab properties, but its own colours, widths and
				// radius are fixed here.
				_prop = ((VividTheme)_theme).FancyTabProps;

				OuterBorderColor = Color.FromArgb(255, 110, 110, 110);
				InnerBorderColor = Color.White;
				ActiveTabColor = Color.FromArgb(255, 134, 170, 220);
				InactiveTabColor = Color.FromArgb(255, 120, 155, 200);

				OuterBorderWidth = 1;
				InnerBorderWidth = 3;
				BorderRadius = 5;
			}

			#region Standard tab control methods

			/// <summary>
			/// Gets integer tab metrics relating to size.
			/// </summary>
			public override int GetTabMetric(TabMetrics metric)
			{
				switch(metric)
				{
					case TabMetrics.ActiveTabHeightDiff:
						return 0;	// no height difference between active and inactive
					case TabMetrics.ActiveTabBodyOverlap:
						return (int)((VividTheme)_theme).FancyTabProps.BorderWidth;	// overlap even a stronger border
					case TabMetrics.FirstTabInset:
						return 10;	
					case TabMetrics.TabSpacing:
						return 2;
					default:
						return 0;
				}
			}

			/// <summary>
			/// Get the rect within a tab.
			/// </summary>
			/// <param name="tabRect">The entire area covered by the tab.</param>
			/// <param name="isActive">Whether the tab is the active tab.</param>
			/// <returns>The client rect of the tab.</returns>
			public override System.Drawing.Rectangle GetTabClientRect(Rectangle tabRect, bool isActive)
			{
				// This uses the plain style's own radius and total border width rather than the
				// theme's fancy values.
				int borderRadius = (OverrideBorderRadius >= 0) ? OverrideBorderRadius : BorderRadius;
				int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
					TotalBorderWidth;
				int contentVertOffset = GetTabMetric(TabMetrics.ActiveTabBodyOverlap);

				int insetX = Math.Max(borderRadius / 2, borderWidth) + 5;
				int insetY = insetX;
				return ThemeHelper.InsetRect(tabRect, insetX, insetY, insetX,
					isActive ? contentVertOffset : 0);
			}

			/// <summary>
			/// Get the rect within a tab to be used for performing scans.
			/// </summary>
			/// <param name="tabRect">The entire area covered by the tab.</param>
			/// <param name="isActive">Whether the tab is the active tab.</param>
			/// <returns>The scanning rect within the tab.</returns>
			public override System.Drawing.Rectangle GetTabScanningRect(Rectangle tabRect,
				bool isActive)
			{
				if (isActive) return tabRect;	// already accounts for overlap

				// non-active tab doesn't overlap the body
				int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
					TotalBorderWidth;
				// The inactive tab is extended down by the plain border width so its scan area
				// reaches into the border below it.
				tabRect.Height += borderWidth;
				return tabRect;
			}

			/// <summary>
			/// Draws a preview of this tab control before the resource it's
			/// used by has ever been saved. This allows the visual tools to
			/// draw a nice-looking preview before saving settings.
			/// </summary>
			/// <param name="dc">The AtomDC to draw upon.</param>
			/// <param name="rect">The client rect of the tab control.</param>
			/// <param name="props">The settings that the resource doesn't know
			/// about yet.</param>
			/// <param name="state">The current control state.</param>
			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props,
				ControlState state)
			{
				// calculate sizes
				int tabHeight = rect.Height / 4;
				int tabWidth = rect.Height / 3;

				// override border width and radius for non-fancy anywhere preview tab
				OverrideBorderWidth = 1;
				OverrideBorderRadius = 2;

				// construct data for drawing
				Rectangle bodyRect = new Rectangle(rect.X, rect.Y + tabHeight,
					rect.Width, rect.Height - tabHeight);
				Rectangle[] tabRects = new Rectangle[]
				{
					new Rectangle(rect.X, rect.Y, tabWidth, tabHeight),
					new Rectangle(rect.X + tabWidth, rect.Y, tabWidth, tabHeight),
					new Rectangle(rect.X + tabWidth * 2, rect.Y, tabWidth, tabHeight)
				};

				// draw without parts
				DrawWithoutParts(dc, props, bodyRect, tabRects, 0);

				// restore override markers
				OverrideBorderWidth = -1;
				OverrideBorderRadius = -1;
			}

			/// <summary>
			/// A function to xform various rects used by the tab control.
			/// </summary>
			/// <param name="rectType">The type of rect to get.</param>
			/// <param name="rect">The original rect of the control.</param>
			/// <param name="props">Class properties.</param>
			/// <returns>The real rect including borders.</returns>
			public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
			{
				if (rectType == ThemeRect.Client)
				{
					int borderRadius = (OverrideBorderRadius >= 0) ? OverrideBorderRadius :
						((VividTheme)_theme).TabRadius;
					int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
						((VividTheme)_theme).FancyBorderWidth;
					int activeTab = GetTabMetric(TabMetrics.ActiveTabBodyOverlap);

					int inset = Math.Max(borderRadius / 2, borderWidth);
					return ThemeHelper.InsetRect(rect, inset, inset,
						Math.Max(inset, activeTab), inset);
				}
				else return rect;
			}

			/// <summary>
			/// Create a tab control part.
			/// </summary>
			protected override ThemePart CreatePart(Part part)
			{
				// no parts
				return null;
			}

			/// <summary>
			/// Overload to hook theme manager class to drawing process.
			/// </summary>
			/// <returns>True if parts are used, or false to draw without
			/// parts.</returns>
			public override bool UsesPartsToDraw { get { return false; } }

			/// <summary>
			/// Actually does the tab control drawing, when there are no parts
			/// for the theme manager class to use to draw itself.
			/// </summary>
			/// <param name="dc">The AtomDC to draw onto.</param>
			/// <param name="props">Theme properties.</param>
			/// <param name="bodyRect">The rect of the body, including active
			/// tab.</param>
			/// <param name="tabRects">An array containing the rect of each
			/// tab.</param>
			/// <param name="activeTabIndex">The index of the active tab.
			/// </param>
			public override void DrawWithoutParts(AtomDC dc, ThemeProp props,
				Rectangle bodyRect, Rectangle[] tabRects, int activeTabIndex)
			{
				VividTheme theme = (VividTheme)_theme;

				int borderWidth = (OverrideBorderWidth >= 0) ? OverrideBorderWidth :
					OuterBorderWidth + InnerBorderWidth;
				int borderThinner = Math.Min(InnerBorderWidth, borderWidth);
				int borderThicker = Math.Max(borderWidth - borderThinner, 0);

				int borderRadius = (OverrideBorderRadius >= 0) ? OverrideBorderRadius :
					BorderRadius;
				// The defaults give a width of 1 + 3 = 4, thinner 3 and thicker 1. The outer
				// radius is then 5 + 1 - 2 = 4 and the inner radius is 4 - 1 = 3.
				int borderRadiusOuter = borderRadius + 1 - (borderThicker + borderThinner) / 2;
				int borderRadiusInner = borderRadiusOuter - borderThinner / 2;

				dc.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				// get the footprint of the body and all tabs
				GraphicsPath path = CreateFootprint(bodyRect, tabRects, activeTabIndex,
					borderRadius, 0);

				// draw the border around the entire control
				ThemeHelper.DrawShape(dc.Graphics, path,
					new SolidBrush(OuterBorderColor), null);

				// draw the fill of each inactive tab
				Rectangle innerBodyRect, innerActiveRect;
				// Inactive tabs are drawn before the active border and fill. The active footprint
				// is painted afterwards and covers where their bases meet the body.
				for (int iTab = 0; iTab < tabRects.Length; ++iTab)
				{
					if (iTab == activeTabIndex) continue;

					// using the unmodified rect, draw the tab outer border
					Rectangle ptab = ThemeHelper.InsetRect(tabRects[iTab], borderThicker,
						borderThicker, borderThicker, 0);
					// Unlike the fancy style, the tab is not stretched downward here, because the
					// body outline drawn next covers the tab's base.
					path = ThemeHelper.TabShape(ptab, borderRadiusOuter, 0);
					ThemeHelper.DrawShape(dc.Graphics, path,
						new SolidBrush(InnerBorderColor), null);

					// draw the tab inner border
					path = ThemeHelper.TabShape(ThemeHelper.InsetRect(ptab,
					 borderThinner, borderThinner, borderThinner, 0),
					 borderRadiusInner, 0);
					ThemeHelper.DrawShape(dc.Graphics, path, new SolidBrush(InactiveTabColor), null);
				}

				// draw the border around the active tab and the body
				innerBodyRect = ThemeHelper.InsetRect(bodyRect, borderThicker);
				innerActiveRect = ThemeHelper.InsetRect(tabRects[activeTabIndex], borderThicker);
				path = CreateFootprint(innerBodyRect, new Rectangle[]{ innerActiveRect }, 0,
					borderRadiusOuter, 0);
				ThemeHelper.DrawShape(dc.Graphics, path,
					new SolidBrush(InnerBorderColor), null);

				// draw the fill of the active tab and body
				innerBodyRect = ThemeHelper.InsetRect(innerBodyRect, borderThinner);
				innerActiveRect = ThemeHelper.InsetRect(innerActiveRect, borderThinner);
				path = CreateFootprint(innerBodyRect, new Rectangle[]{ innerActiveRect },
					0, borderRadiusInner, 0);
				// A transparent one-pixel pen strokes the outline, while the fill uses the active
				// tab colour.
				ThemeHelper.DrawShape(dc.Graphics, path, new SolidBrush(ActiveTabColor),
					ThemeHelper.CreatePen(Color.Transparent, 1, ThemeLineStyle.Solid));
			}

			#endregion
		}


		#endregion
	}
}
