/*
 * Draws a top-aligned tab control from six parts: the whole-control background, the left-edge,
 * right-edge and middle tab pieces, the body panel and a tab-background part that paints nothing.
 * The constructor fills _partList in Part order, with ThemeDefaultPart replacing any null from
 * CreatePart, so a Part value can index the list directly; Draw paints only index 0. Subclasses
 * tune layout through GetTabMetric, GetTabClientRect and GetTabScanningRect, and UsesPartsToDraw
 * with DrawWithoutParts offers a path that takes the body rect, every tab rect and the active tab
 * index at once.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemedTabControl : ThemeSubClass
	{
		/// <summary>
		/// Returns one part per enum value. Overrides can replace single parts, and a null result
		/// becomes a ThemeDefaultPart.
		/// </summary>
		protected virtual ThemePart CreatePart(ThemedTabControl.Part part)
		{
			switch (part)
			{
			case ThemedTabControl.Part.Background:
				return new ThemedTabControl.TabControlBackgroundPart(this);
			case ThemedTabControl.Part.TabLeft:
				return new ThemedTabControl.TabControlTabLeftPart(this);
			case ThemedTabControl.Part.TabRight:
				return new ThemedTabControl.TabControlTabRightPart(this);
			case ThemedTabControl.Part.TabMiddle:
				return new ThemedTabControl.TabControlTabMiddlePart(this);
			case ThemedTabControl.Part.Body:
				return new ThemedTabControl.TabControlBodyPart(this);
			case ThemedTabControl.Part.TabBackground:
				return new ThemedTabControl.TabControlTabBackgroundPart(this);
			default:
				return null;
			}
		}

		protected ThemedTabControl(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id)
		{
			// This order must match the Part enum because list indexes stand for Part values; for
			// example, index 0 is the Background that Draw paints.
			this.AddPart(ThemedTabControl.Part.Background);
			this.AddPart(ThemedTabControl.Part.TabLeft);
			this.AddPart(ThemedTabControl.Part.TabRight);
			this.AddPart(ThemedTabControl.Part.TabMiddle);
			this.AddPart(ThemedTabControl.Part.Body);
			this.AddPart(ThemedTabControl.Part.TabBackground);
		}

		private void AddPart(ThemedTabControl.Part part)
		{
			ThemePart themePart = this.CreatePart(part);
			this._partList.Add((themePart == null) ? new ThemeDefaultPart(this) : themePart);
		}

		/// <summary>
		/// Only FirstTabInset (2) and ActiveTabHeightDiff (1) are non-zero here; TabSpacing,
		/// ActiveTabBodyOverlap and TabHeadroom fall to the default of 0.
		/// </summary>
		public virtual int GetTabMetric(ThemedTabControl.TabMetrics metric)
		{
			switch (metric)
			{
			case ThemedTabControl.TabMetrics.FirstTabInset:
				return 2;
			case ThemedTabControl.TabMetrics.ActiveTabHeightDiff:
				return 1;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Inflating by (-5, -10) moves each side inward, 5 horizontally and 10 vertically. A tab
		/// at 0,0 sized 80x30 gives 5,10 sized 70x10, and a tab 20 pixels tall or less ends with a
		/// zero or negative height.
		/// </summary>
		public virtual Rectangle GetTabClientRect(Rectangle tabRect, bool isActive)
		{
			Rectangle result = tabRect;
			result.Inflate(-5, -10);
			return result;
		}

		/// <summary>
		/// The base returns the tab rect unchanged, so the scanning area equals the drawn tab.
		/// </summary>
		public virtual Rectangle GetTabScanningRect(Rectangle tabRect, bool isActive)
		{
			return tabRect;
		}

		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
		{
			this._partList[0].Draw(dc, rect, state);
		}

		/// <summary>
		/// Always true in this base class, whose DrawWithoutParts has an empty body.
		/// </summary>
		public virtual bool UsesPartsToDraw
		{
			get
			{
				return true;
			}
		}

		public virtual void DrawWithoutParts(AtomDC dc, ThemeProp props, Rectangle bodyRect, Rectangle[] tabRects, int activeTabIndex)
		{
		}

		protected class TabControlBackgroundPart : ThemePart
		{
			public TabControlBackgroundPart(ThemeSubClass subClass) : base(subClass, "TabControlBackground")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// With visual styles this draws the tab pane element; the classic fallback is a
				// raised button face over the whole rect.
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(VisualStyleElement.Tab.Pane.Normal);
					visualStyleRenderer.DrawBackground(dc.Graphics, rect);
					return;
				}
				ControlPaint.DrawButton(dc.Graphics, rect, ButtonState.Normal);
			}
		}

		protected class TabControlBodyPart : ThemePart
		{
			public TabControlBodyPart(ThemeSubClass subClass) : base(subClass, "TabControlPanel")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// Same scheme as the background part, but with the tab body element.
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(VisualStyleElement.Tab.Body.Normal);
					visualStyleRenderer.DrawBackground(dc.Graphics, rect);
					return;
				}
				ControlPaint.DrawButton(dc.Graphics, rect, ButtonState.Normal);
			}
		}

		protected class TabControlTabBackgroundPart : ThemePart
		{
			public TabControlTabBackgroundPart(ThemeSubClass subClass) : base(subClass, "TabControlTabBackground")
			{
			}

			/// <summary>
			/// Draws nothing in either rendering mode.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
			}
		}

		protected class TabControlTabLeftPart : ThemePart
		{
			public TabControlTabLeftPart(ThemeSubClass subClass) : base(subClass, "TabControlTabLeft")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					// Starts as Normal so that states not listed keep a valid element; Focused
					// maps to Hot.
					VisualStyleElement visualStyleElement = VisualStyleElement.Tab.TopTabItemLeftEdge.Normal;
					if (state == ControlState.Pressed)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemLeftEdge.Pressed;
					}
					else if (state == ControlState.Default)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemLeftEdge.Normal;
					}
					else if (state == ControlState.Focused)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemLeftEdge.Hot;
					}
					else if (state == ControlState.Disabled)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemLeftEdge.Disabled;
					}
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
					visualStyleRenderer.DrawBackground(dc.Graphics, rect);
					return;
				}
				// The classic tab fills the inside, draws a highlight up the left side, round the
				// top-left corner and across the top, then a dark outline and an inner shadow on
				// the right. No bottom line is drawn, which leaves the tab open towards the body.
				// For a rect at 0,0 sized 60x20, the fill is 1,1 sized 58x19, the highlight runs
				// (0,19)-(0,2)-(2,0)-(57,0), the dark line (58,1)-(59,2)-(59,19) and the shadow
				// (58,2)-(58,19).
				Rectangle rectangle = rect;
				dc.Graphics.FillRectangle(SystemBrushes.Control, rectangle.X + 1, rectangle.Y + 1, rectangle.Width - 2, rectangle.Height - 1);
				dc.Graphics.DrawLines(SystemPens.ControlLightLight, new Point[]
				{
					new Point(rectangle.X, rectangle.Bottom - 1),
					new Point(rectangle.X, rectangle.Y + 2),
					new Point(rectangle.X + 2, rectangle.Y),
					new Point(rectangle.Right - 3, rectangle.Y)
				});
				dc.Graphics.DrawLines(SystemPens.ControlDarkDark, new Point[]
				{
					new Point(rectangle.Right - 2, rectangle.Y + 1),
					new Point(rectangle.Right - 1, rectangle.Y + 2),
					new Point(rectangle.Right - 1, rectangle.Bottom - 1)
				});
				dc.Graphics.DrawLine(SystemPens.ControlDark, new Point(rectangle.Right - 2, rectangle.Y + 2), new Point(rectangle.Right - 2, rectangle.Bottom - 1));
			}
		}

		protected class TabControlTabRightPart : ThemePart
		{
			public TabControlTabRightPart(ThemeSubClass subClass) : base(subClass, "TabControlTabRight")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					// Same state mapping as the left edge, using the right-edge element.
					VisualStyleElement visualStyleElement = VisualStyleElement.Tab.TopTabItemRightEdge.Normal;
					if (state == ControlState.Pressed)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemRightEdge.Pressed;
					}
					else if (state == ControlState.Default)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemRightEdge.Normal;
					}
					else if (state == ControlState.Focused)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemRightEdge.Hot;
					}
					else if (state == ControlState.Disabled)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItemRightEdge.Disabled;
					}
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
					visualStyleRenderer.DrawBackground(dc.Graphics, rect);
					return;
				}
				// The classic fallback draws the same shape as the left edge part, with nothing
				// specific to the right edge.
				Rectangle rectangle = rect;
				dc.Graphics.FillRectangle(SystemBrushes.Control, rectangle.X + 1, rectangle.Y + 1, rectangle.Width - 2, rectangle.Height - 1);
				dc.Graphics.DrawLines(SystemPens.ControlLightLight, new Point[]
				{
					new Point(rectangle.X, rectangle.Bottom - 1),
					new Point(rectangle.X, rectangle.Y + 2),
					new Point(rectangle.X + 2, rectangle.Y),
					new Point(rectangle.Right - 3, rectangle.Y)
				});
				dc.Graphics.DrawLines(SystemPens.ControlDarkDark, new Point[]
				{
					new Point(rectangle.Right - 2, rectangle.Y + 1),
					new Point(rectangle.Right - 1, rectangle.Y + 2),
					new Point(rectangle.Right - 1, rectangle.Bottom - 1)
				});
				dc.Graphics.DrawLine(SystemPens.ControlDark, new Point(rectangle.Right - 2, rectangle.Y + 2), new Point(rectangle.Right - 2, rectangle.Bottom - 1));
			}
		}

		protected class TabControlTabMiddlePart : ThemePart
		{
			public TabControlTabMiddlePart(ThemeSubClass subClass) : base(subClass, "TabControlTabMiddle")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					// Same state mapping again, with the plain top tab item element.
					VisualStyleElement visualStyleElement = VisualStyleElement.Tab.TopTabItem.Normal;
					if (state == ControlState.Pressed)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItem.Pressed;
					}
					else if (state == ControlState.Default)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItem.Normal;
					}
					else if (state == ControlState.Focused)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItem.Hot;
					}
					else if (state == ControlState.Disabled)
					{
						visualStyleElement = VisualStyleElement.Tab.TopTabItem.Disabled;
					}
					VisualStyleRenderer visualStyleRenderer = new VisualStyleRenderer(visualStyleElement);
					visualStyleRenderer.DrawBackground(dc.Graphics, rect);
					return;
				}
				// The classic drawing is identical to that of the edge parts.
				Rectangle rectangle = rect;
				dc.Graphics.FillRectangle(SystemBrushes.Control, rectangle.X + 1, rectangle.Y + 1, rectangle.Width - 2, rectangle.Height - 1);
				dc.Graphics.DrawLines(SystemPens.ControlLightLight, new Point[]
				{
					new Point(rectangle.X, rectangle.Bottom - 1),
					new Point(rectangle.X, rectangle.Y + 2),
					new Point(rectangle.X + 2, rectangle.Y),
					new Point(rectangle.Right - 3, rectangle.Y)
				});
				dc.Graphics.DrawLines(SystemPens.ControlDarkDark, new Point[]
				{
					new Point(rectangle.Right - 2, rectangle.Y + 1),
					new Point(rectangle.Right - 1, rectangle.Y + 2),
					new Point(rectangle.Right - 1, rectangle.Bottom - 1)
				});
				dc.Graphics.DrawLine(SystemPens.ControlDark, new Point(rectangle.Right - 2, rectangle.Y + 2), new Point(rectangle.Right - 2, rectangle.Bottom - 1));
			}
		}

		/// <summary>
		/// These values double as _partList indexes, so reordering them changes which part Draw and
		/// index lookups reach.
		/// </summary>
		public enum Part
		{
			Background,
			TabLeft,
			TabRight,
			TabMiddle,
			Body,
			TabBackground
		}

		/// <summary>
		/// Keys for GetTabMetric. Overrides decide the values for the three keys that the base
		/// leaves at 0.
		/// </summary>
		public enum TabMetrics
		{
			FirstTabInset,
			TabSpacing,
			ActiveTabHeightDiff,
			ActiveTabBodyOverlap,
			TabHeadroom
		}
	}
}
