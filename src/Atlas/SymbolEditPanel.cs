/*
 * Hosts a single symbol atom in an embedded, borderless panel that highlights on hover and raises
 * ItemDrag while the left button is held, and draws symbol search results as swatch tiles.
 * SymbolPanel works with its nested SymPanelMainWindow: the panel's mouse handlers set the
 * window's Hot flag, and the window then draws a hot swatch and insets its client area by the
 * swatch border. SymbolToolListView paints each item's swatch, centered icon and, for categories,
 * up to three outlined words, and WinSymToolListView wraps that list in a ControlHost.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.WinControls;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Dialogs;
using PelteMex.Atom;
using PelteMex.CoreDialogs;
using ProjectSys;
using PelteMex.Atlas;

namespace PelteMex.Atlas
{
	public class SymbolPanel : PelteMex.AppManager.MainWndHost
	{
		public event ItemDragEventHandler ItemDrag;

		/// <summary>
		/// Set only by a left-button press and cleared by any button release; while it is set, each
		/// move over a visible symbol raises ItemDrag again, so handlers see repeated events during
		/// one drag.
		/// </summary>
		private bool _mouseDown = false;

		private SmartSym _smartSym;

		/// <summary>
		/// Write-only; it writes straight to the hosted atom's text, which SetCurrentSymbol may
		/// also overwrite.
		/// </summary>
		public string LabelText
		{
			set 
			{
				_smartSym.Text = value;
			}
		}

		/// <summary>
		/// Reads and writes the hosted atom's layout: any layout other than SymbolOnly counts as
		/// showing the label, and turning it on always picks BottomCenter.
		/// </summary>
		public bool ShowLabel
		{
			get
			{
				if (((SmartSym)Atom).SymbolLayout != SmartSymLayout.SymbolOnly)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			set
			{
				if (value)
				{
					((SmartSym)Atom).SymbolLayout = SmartSymLayout.BottomCenter;
				}
				else
				{
					((SmartSym)Atom).SymbolLayout = SmartSymLayout.SymbolOnly;
				}
			}
		}

		public SymbolPanel(AppMngr appMngr) 
            : base(appMngr, null, null, 0, 0, 0, 0, 
            FormBorderStyle.None, "")
		{
			// Modeless and not top-level, so the panel can sit inside another control as a child.
			DialogMode = MainWindowDialogRetrievalMode.Modeless;
			TopLevel = false;
			Visible = true;
            // Starts with an empty rectangle, no symbol reference and the symbol-only layout;
            // SetCurrentSymbol fills it in later.
            SmartSym symAtom = new SmartSym(MainWindow, new Rectangle(), (SymbolReference)null, null, SmartSymLayout.SymbolOnly);

			_smartSym = symAtom;
			SetHostedAtom(symAtom);
		}


		public void SetCurrentSymbol(Charity.Symbol symbol, Charity.Sense sense)
		{
			// A null symbol only hides the atom, leaving its previous reference and text in place.
			if (symbol == null)
			{
				_smartSym.Visible = false;
				return;
			}

			_smartSym.SymbolRef = new SymbolReference(symbol, sense, true);
			// The label changes only when a line-one language is set and the symbol has a label
			// for it; otherwise the earlier text remains.
			if (CultureBoss.Line1Language != null)
			{
				if (symbol.HasAnyLabels(sense, CultureBoss.Line1Language.ISOName, true))
				{
					_smartSym.Text = symbol.GetBestLabel(sense, CultureBoss.Line1Language.ISOName, false);
				}
			}

			_smartSym.Visible = true;
		}

		protected override MainWindow AllocMainWindow(MpsContext projContext)
		{
			// Supplies the nested window type whose Hot flag the mouse handlers below toggle.
			return new SymPanelMainWindow(_appMngr, projContext, this);
		}

		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
		{
			// Escape cancels any drag that is not already cancelled, before the base handler runs.
			if ((qcdevent.Action != DragAction.Cancel) && (qcdevent.EscapePressed == true))
			{
				qcdevent.Action = DragAction.Cancel;
			}

			base.OnQueryContinueDrag(qcdevent);
		}

		class SymPanelMainWindow : MainWindow
		{
			public SymPanelMainWindow(AppMngr appMngr, MpsContext projContext, IMainWindowHost host)
				: base(appMngr, projContext, host)
			{ }

			protected override void OnDraw(AtomDC dc)
			{
				// While hot, the swatch replaces the normal drawing entirely, and the returned
				// border size is not needed here.
				if (Hot)
				{
					Size border;
					GadgetToolListView.DrawBackgroundSwatch(dc.Graphics, BoundingBox, ListViewItemStates.Hot, false, out border);
				}
				else
				{
					base.OnDraw(dc);
				}
			}

			public bool Hot
			{
				get;
				set;
			}

			public override Rectangle ClientRect
			{
				// Insets by the swatch border on every side so content stays inside the frame; for
				// example, a 3x3 border on a 100x80 window gives (3, 3, 94, 74).
				get
				{
					Size border = GadgetToolListView.SwatchBorderSize;
					return new Rectangle(border.Width, border.Height, Size.Width - border.Width * 2, Size.Height - border.Height * 2);
				}
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			SymPanelMainWindow wnd = _mainWindow as SymPanelMainWindow;
			// Only a visible symbol gets the hot highlight and the move cursor; an empty panel
			// shows the default cursor.
			if (_smartSym.Visible)
			{
				if (wnd != null)
				{
					wnd.Hot = true;
					Invalidate();
				}

				Cursor = PelteMex.WinControls.WinControl.MoveArrowCursor;
			}
			else
			{
				Cursor = System.Windows.Forms.Cursors.Default;
			}

			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			SymPanelMainWindow wnd = _mainWindow as SymPanelMainWindow;
			// Clears the highlight whether or not the symbol is visible.
			if (wnd != null)
			{
				wnd.Hot = false;
				Invalidate();
			}

			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				_mouseDown = true;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_mouseDown = false;
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// No drag event is raised for a hidden symbol or when there are no subscribers.
			if (_smartSym.Visible && _mouseDown && (ItemDrag != null))
			{
				ItemDrag(this, new ItemDragEventArgs(e.Button));
			}
		

			base.OnMouseMove(e);
		}
	}

	public class SymbolToolListView : SearchResultList
	{
		public SymbolToolListView(PelteMex.WinControls.IControlHost host) : base(host)
        { }

		private void DrawOutlineText(Graphics g, string text, Font font, Color textColor, Color outlineColor, StringFormat format, Rectangle rect)
		{
			// Draws the text four times in the outline color, each copy one pixel off diagonally,
			// then once in the text color, which must come last so it sits over the outline.
			Rectangle outlineRect = rect;
			outlineRect.X -= 1;
			outlineRect.Y -= 1;
			DvListView.DrawText(g, text, outlineRect, font, outlineColor, format);
			outlineRect = rect;
			outlineRect.X += 1;
			outlineRect.Y -= 1;
			DvListView.DrawText(g, text, outlineRect, font, outlineColor, format);
			outlineRect = rect;
			outlineRect.X -= 1;
			outlineRect.Y += 1;
			DvListView.DrawText(g, text, outlineRect, font, outlineColor, format);
			outlineRect = rect;
			outlineRect.X += 1;
			outlineRect.Y += 1;
			DvListView.DrawText(g, text, outlineRect, font, outlineColor, format);
			DvListView.DrawText(g, text, rect, font, textColor, format);
		}

		protected override void DoDrawListItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			Rectangle fullRc = rc;

            Size border;
            // The swatch is drawn first, and fullRc, shrunk by the swatch border, becomes the area
            // for category text.
            GadgetToolListView.DrawBackgroundSwatch(g, rc, state, item.Selected, out border);

			fullRc.Inflate(-border.Width, -border.Height);

			if (item.DvListView.SmallImageList != null)
			{
				// The image size always comes from the view's small image list, even when the item
				// brings its own list.
				int cx = item.DvListView.SmallImageList.ImageSize.Width;
				int cy = item.DvListView.SmallImageList.ImageSize.Height;

				if (item.ImageIndex >= 0)
				{
					DvImageList il = null;
					// The item's own image list wins and the view's list is the fallback; the
					// index is then checked against the chosen list's count.
					if (item.ImageList != null)
					{
						il = item.ImageList;
					}
					else if (item.DvListView.SmallImageList != null)
					{
						il = item.DvListView.SmallImageList;
					}

					if ((il != null) && 
						((item.ImageIndex >= 0) && (item.ImageIndex < il.Images.Count)))
					{
						// Centers the icon in the unscaled rectangle and then scales the result;
						// for example, rc 0,0,64,64 with a 32x32 icon gives 16,16,32,32 before
						// scaling.
						Rectangle destRect = new Rectangle(rc.X + (rc.Width - cx) / 2, 
															rc.Y + (rc.Height - cy) / 2, cx, cy);
						destRect = WinControl.GetScaledRect(destRect, scale);
						il.Draw(g, destRect.X, destRect.Y, destRect.Width, destRect.Height, item.ImageIndex);
					}
				}

				cx += 4;
				rc.X += cx;
				rc.Width -= cx + 4;
			}
			else
			{
				rc.Width -= 8;
			}

			Color backcolor;
			if (item.Selected == true)
			{
				backcolor = _SelectBgColor;
			}
			else
			{
				backcolor = item.BackColor;
			}

			if (backcolor != this._BackColor)
			{
				new SolidBrush(backcolor);
			}
			Font font;
			if (item.Font != null)
			{
				// The font size is multiplied by scale to match the scaled rectangles.
				font = new Font(item.Font.FontFamily,
										item.Font.Size * scale,
										item.Font.Style);
			}
			else
			{
				font = new Font(_Font.FontFamily,
										_Font.Size * scale,
										_Font.Style);
			}

			Color foreColor = item.ForeColor;

			rc = WinControl.GetScaledRect(rc, scale);

			SearchResult sr = item.Tag as SearchResult;
			// Only category and subcategory results get text drawn here.
			if (sr != null && (sr.ResultType == SearchResultType.Category || sr.ResultType == SearchResultType.SubCategory))
			{
				StringFormat drawFormat = new StringFormat();
				drawFormat.Alignment = StringAlignment.Center;
				drawFormat.LineAlignment = StringAlignment.Center;
				drawFormat.FormatFlags = StringFormatFlags.NoWrap;

				// Each space-separated word gets its own line and at most three are drawn, so
				// "Food and Drink Items" shows "Food", "and", "Drink".
				string[] parts = item.Text.Split(' ');

				if (parts != null && parts.Length > 0)
				{
					int lines = 3;
                    
					if (parts.Length < lines)
					{
						lines = parts.Length;
					}

					string[] flippedParts = new string[lines];

					for (int c = 0; c < lines; c++)
					{
						flippedParts[c] = parts[c];
					}

                    int lineHeight = 12;

                    Rectangle textRc = fullRc;
                    textRc.Height = lineHeight;

                    // Centers the block of 12-pixel lines in fullRc; for example, three lines in a
                    // 60-pixel area start (60-36)/2 = 12 pixels down.
                    textRc.Y = fullRc.Y + (fullRc.Height-(lines*lineHeight))/2;
                    foreach (string str in flippedParts)
                    {
                        DrawOutlineText(g, str, font, Color.Black, Color.White, drawFormat, textRc);
                        textRc.Y += lineHeight;
                    }
                }
			}
        }
	}

	public class WinSymToolListView : ControlHost
	{
		protected SymbolToolListView _listView;
		public SymbolToolListView ListView
		{
			get { return _listView; }
		}

		public WinSymToolListView() 
			: base()
		{
			// The control hosts its own list view, and double buffering cuts flicker when the
			// tiles repaint.
			_listView = new SymbolToolListView(this);
			_listView.DoubleBuffered = true;
			SetHostedControl(_listView);
		}
	}
}
