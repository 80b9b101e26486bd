/*
 * Serves as the base control for the theme pickers. Subclasses fill _items with positioned
 * PickerItem cells and _titles with heading bands, and this class paints them and tracks the cell
 * under the mouse. OnMouseMove hit-tests the cells, moves the highlight, shows the cell's name as
 * a tooltip and starts a 250 ms timer, whose tick calls OnItemChanged once. Releasing the mouse
 * over a cell calls OnItemSelected; both hooks are empty here and are overridden by subclasses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.ThemeEditors
{
	/// <summary>
	/// Summary description for ThemePicker.
	/// </summary>
	public class ThemePicker : Control
	{
		protected const int TitleHeight = 15;
		protected const int DfltWidth = 200;
		protected const int FrameSize = 40;
		protected const int LineHeight = 20;
		protected const int Margin = 4;
		protected ToolTip _toolTip;
		protected Timer _timer;
		protected List<PickerItem> _items;
		protected List<TitleItem> _titles;
		/// <summary>
		/// Index into _items of the highlighted cell, or -1 when there is none.
		/// </summary>
		protected int _curItem;



		/// <summary>
		/// This constructor leaves the lists unset, and because it is private it cannot be called
		/// from outside this class.
		/// </summary>
		private ThemePicker()
			: base()
		{
		}


		public ThemePicker(Theme theme)
			: base()
		{
			_items = new List<PickerItem>();
			_titles = new List<TitleItem>();
			_curItem = -1;
			_toolTip = new System.Windows.Forms.ToolTip();
			_timer = new Timer();
			_timer.Interval = 250;
			_timer.Tick += new EventHandler(timer_Tick);

			this.BackColor = System.Drawing.SystemColors.Menu;
			// Sets the tooltip to appear with no delay even while the form is inactive; no text is
			// assigned yet.
			ResetToolTip(true, false, null);
		}


		private void ResetToolTip(bool props, bool remove, string text)
		{
			if (_toolTip == null)
				return;

			if (props)
			{
				_toolTip.InitialDelay = 0;
				_toolTip.ReshowDelay = 0;
				_toolTip.ShowAlways = true;
			}

			if (remove)
			{
				_toolTip.RemoveAll();
				_toolTip.Hide(this);
			}

			if (!string.IsNullOrEmpty(text))
				_toolTip.SetToolTip(this, text);
		}


		private void timer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so the hover notification fires only once per hovered
			// cell.
			_timer.Stop();
			OnItemChanged();
		}


		protected virtual void OnItemSelected()
		{
		}

		protected virtual void OnItemChanged()
		{
		}



		#region Drawing

		protected Brush BgBrush
		{
			// A new brush is created on each call.
			get { return new SolidBrush(this.BackColor); }
		}

		protected void DrawTitle(Graphics g, string title, int y)
		{
			DrawTitle(g, title, new Rectangle(0, y, this.ClientRectangle.Width, TitleHeight));
		}

		protected void DrawTitle(Graphics g, string title, Rectangle rect)
		{
			LinearGradientBrush linGrBrush = new LinearGradientBrush(rect, SystemColors.MenuHighlight, this.BackColor, LinearGradientMode.Horizontal);

			g.FillRectangle(linGrBrush, rect);

			Rectangle rect2 = rect;
			rect2.X += 1;
			rect2.Y += 1;

			// The title text is drawn twice: first as a shadow offset one pixel down and right,
			// then in HighlightText. When MenuText and HighlightText are the same color, the
			// shadow uses Highlight instead so it still stands out.
			bool highlightText = (SystemColors.MenuText.ToArgb() == SystemColors.HighlightText.ToArgb());
			
			g.DrawString(title, SystemFonts.MenuFont, highlightText ? SystemBrushes.Highlight:SystemBrushes.MenuText, rect2);

			g.DrawString(title, SystemFonts.MenuFont, SystemBrushes.HighlightText, rect);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Titles are painted before the cells, so any cell that overlaps a title band draws on
			// top of it.
			foreach (TitleItem title in _titles)
			{
				DrawTitle(e.Graphics, title.Name, new Rectangle(0, title.Y, this.ClientRectangle.Width, TitleHeight));
			}

			foreach (PickerItem item in _items)
			{
				item.Draw(e.Graphics);
			}
		}
		#endregion


		protected override void OnMouseDown(MouseEventArgs e)
		{
 		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Selection happens on mouse release, and only when a cell is under the pointer.
			if (_curItem >= 0)
				OnItemSelected();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Find the new highlighted item.
			int highlight = -1;
			// The search is linear, so the first cell containing the point wins if rectangles
			// overlap.
			for (int i = 0; i < _items.Count; ++i)
			{
				if (_items[i].HitTest(e.X, e.Y))
				{
					highlight = i;
					break;
				}
			}

			// Highlights are repainted only when the hovered cell changes, using a temporary
			// Graphics object.
			if (highlight != _curItem)
			{
				Graphics g = CreateGraphics();
				// Unhighlight the current item.
				if (_curItem >= 0)
				{
					_timer.Stop();
					_items[_curItem].Highlight(g, false);
					ResetToolTip(false, true, null);
				}

				_curItem = highlight;

				// Highlight the new item.
				if (_curItem >= 0)
				{
					PickerItem oldItem = _items[_curItem];

					oldItem.Highlight(g, true);
					ResetToolTip(false, true, oldItem.Name);

					_timer.Start();
				}

				g.Dispose();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_toolTip.Hide(this);
			// The timer is not stopped here. A pending tick finds _curItem at -1, so the
			// subclasses' CurItem returns null and no event is raised.
			if (_curItem >= 0)
			{
				Graphics g = CreateGraphics();
				_items[_curItem].Highlight(g, false);
				_curItem = -1;
				g.Dispose();
			}
		}



		#region SubClasses
		protected class TitleItem
		{
			public int Y;
			public string Name;

			public TitleItem(int y, string name)
			{
				Y = y;
				Name = name;
			}
		}

		protected class PickerItem
		{
			public string Name;
			public Rectangle Rect;

			public PickerItem(string name, Rectangle rect)
			{
				// The display name, which is also the tooltip text, is passed through
				// TextConverter.DeCamelCase.
				Name = TextConverter.DeCamelCase(name);
				Rect = rect;
			}

			public bool HitTest(int x, int y)
			{
				return Rect.Contains(x, y);
			}

			public virtual void Draw(Graphics g)
			{
			}

			/// <summary>
			/// By default, highlighting repaints the background and then calls Draw; ColorItem
			/// overrides this behavior.
			/// </summary>
			public virtual void Highlight(Graphics g, bool highlight)
			{
				DrawBackground(g, highlight);
				Draw(g);
			}

			protected void DrawBackground(Graphics g, bool isHighlight)
			{
				if (isHighlight)
					DrawHighlightBackground(g);
				else
					g.FillRectangle(SystemBrushes.Menu, Rect);
			}

			protected void DrawHighlightBackground(Graphics g)
			{
				SolidBrush backBrush = new SolidBrush(Color.FromArgb(255, 239, 194));
				Pen borderPen = new Pen(Color.FromArgb(0, 0, 128), 1);

				g.FillRectangle(backBrush, Rect);
				// One pixel is subtracted from the width and height so the border's right and
				// bottom edges fall inside Rect.
				g.DrawRectangle(borderPen, Rect.X, Rect.Y, Rect.Width - 1, Rect.Height - 1);
			}
		}
		#endregion
	}
}
