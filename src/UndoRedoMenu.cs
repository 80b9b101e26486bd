using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex
{
	public class UndoRedoMenu : ToolStripDropDown
	{
		int selectedIdx = -1;
		bool itemClicked;

		public bool IsRedo = false;

		public delegate void ItemHighlightedEvent( int idx );
		public event ItemHighlightedEvent ItemHighlighted;
		protected virtual void OnItemHighlighted(int idx)
		{
			if( ItemHighlighted != null ) ItemHighlighted( idx );
		}

		public int SelectedIndex
		{
			get { return selectedIdx; }
		}

		/// <summary>
		/// This returns the Items index of the row under the cursor, with every row taken to be as
		/// tall as the first displayed item plus its margins. For example, with 20-pixel rows, no
		/// margins and no scrolling, a cursor at y = 45 gives row 2. A result of -2 means the cursor is
		/// below the last row, in the footer.
		/// </summary>
		private int CurIdx()
		{
			Point p = this.PointToClient( new Point( Cursor.Position.X, Cursor.Position.Y ) );
			ToolStripItem item = this.DisplayedItems[0];
			int baseIndex = this.Items.IndexOf( item );
			int itemSpacing = item.Height + item.Margin.Top + item.Margin.Bottom;
			int result = p.Y / itemSpacing;
			if( result >= this.DisplayedItems.Count )
				result = -2;
			return result < 0 ? result : result + baseIndex;
		}

		protected override void WndProc(ref Message m)
		{
			switch( m.Msg )
			{
				// Mouse moves are handled here and never passed on, so the base class does not
				// apply its own item highlighting.
				case 0x0200: // WM_MOUSEMOVE
					{
						int newSelectedIdx = CurIdx();
						if( newSelectedIdx != selectedIdx )
						{
							selectedIdx = newSelectedIdx;
							this.Invalidate();
							OnItemHighlighted( selectedIdx );
						}
					}
					return;

				case 0x0202: // WM_LBUTTONUP
					{
						int mouseIdx = CurIdx();
						// A release on the footer row closes the menu without choosing anything.
						if( mouseIdx == -2 )
						{
							this.Hide();
						}
						else if( mouseIdx >= 0 )
						{
							itemClicked = true;
							// The index is used directly in Items, as CurIdx already counts from
							// item 0.
							this.OnItemClicked( new ToolStripItemClickedEventArgs( this.Items[mouseIdx] ) );
						}
					}
					return;
			}

			// Process all other (ie. Windows) messages
			base.WndProc( ref m );
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Once an item has been clicked, the highlight stays on it while the menu closes.
			if( itemClicked )
				return;
			// The value -2 clears the highlight, and the footer then reads "Cancel".
			selectedIdx = -2;
			this.Invalidate();
			OnItemHighlighted( selectedIdx );
		}

		protected override void OnOpening(System.ComponentModel.CancelEventArgs e)
		{
			itemClicked = false;
			selectedIdx = -1;

			int maxWidth = 0;
			if( this.DisplayedItems.Count > 0 )
			{
				for( int idx = 0; idx < this.DisplayedItems.Count; idx++ )
				{
					ToolStripItem item = this.DisplayedItems[ idx ];
					if( item.Width > maxWidth )
						maxWidth = item.Width;
				}
				// Pad narrow menus out to at least 100 pixels.
				int extraWidth = 100 - maxWidth;
				if( extraWidth < 0 )
					extraWidth = 0;
				// The bottom padding reserves room for the footer, which is one item's height plus
				// 4 pixels. The right padding widens the menu to at least 100 pixels.
				this.Padding = new Padding( 5, 0, extraWidth+2, this.Items[0].Height + 4 );

			}
			base.OnOpening( e );
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			int baseIndex = this.Items.IndexOf( this.DisplayedItems[ 0 ] );
			Rectangle rect;
			Brush brush = SystemBrushes.Highlight;
			StringFormat fmt = new StringFormat();
			fmt.LineAlignment = StringAlignment.Center;
			for( int idx = 0; idx < this.DisplayedItems.Count; idx++ )
			{
				ToolStripItem item = this.DisplayedItems[ idx ];
				// Every item up to the hovered one is highlighted, because undoing step N also
				// undoes every step above it.
				if( idx + baseIndex <= selectedIdx )
				{
					rect = new Rectangle( 2, item.Bounds.Y, this.Width-4, item.Bounds.Height );
					e.Graphics.FillRectangle( brush, rect );
					e.Graphics.DrawString( item.Text, Control.DefaultFont, SystemBrushes.HighlightText, item.Bounds, fmt );
				}
				else
				{
					e.Graphics.DrawString( item.Text, Control.DefaultFont, SystemBrushes.MenuText, item.Bounds, fmt );
				}
			}

			// Draw the bottom section.
			rect = new Rectangle( 0, this.Height - this.Padding.Bottom, this.Width, this.Padding.Bottom );
			e.Graphics.FillRectangle( SystemBrushes.ControlLight, rect );
			e.Graphics.DrawLine( SystemPens.ControlDarkDark, rect.X, rect.Y, rect.Width, rect.Y );
			rect.Y += 2;
			rect.Height -= 4;
			// With selectedIdx 2 the footer reads "Undo 3 Actions". With selectedIdx 0 it reads
			// "Undo 1 Action", and a negative value shows "Cancel".
			e.Graphics.DrawString( selectedIdx >= 0 ? ( IsRedo ? "Redo" : "Undo" ) + " " + ( selectedIdx + 1 ) + 
				" Action" + ( selectedIdx > 0 ? "s" : "" ) : "Cancel",
				Control.DefaultFont, SystemBrushes.MenuText, rect, fmt );
		}
	}
}
