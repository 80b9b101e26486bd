/*
 * Shows a plain list of text items in a drop-down. Each item can carry a tag and its own click
 * callback. A mouse-up or Return on the list closes the drop-down, runs the item's Clicked
 * callback, and then raises Selected with the item's text and tag. Closed is raised only when the
 * drop-down closes for a reason other than Close(), such as the user clicking away. Size limits
 * are applied to both the list and the drop-down.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using PelteMex.Atom;

namespace PelteMex.Dialogs
{
	public class StringPickerPopup
	{
		protected class ListItem
		{
			public string Text;
			public object Tag;
			/// <summary>
			/// This callback runs before the popup-wide Selected event.
			/// </summary>
			public EventHandler Clicked;

			public ListItem(string text)
			{
				Text = text;
			}

			public ListItem(string text, object tag)
				: this(text)
			{
				Tag = tag;
			}
			
			public ListItem(string text, object tag, EventHandler clicked)
				: this(text, tag)
			{
				Clicked = clicked;
			}

			/// <summary>
			/// The list box displays each item through ToString, so Text is what appears in the
			/// list.
			/// </summary>
			public override string ToString()
			{
				return Text;
			}
		}

		protected class PickerListBox : ListBox
		{
			public delegate void SelectedEventHandler(ListItem item);
			public event SelectedEventHandler Selected;

			protected override void OnMouseUp(MouseEventArgs e)
			{
				SelectCurItem();
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				if(e.KeyCode == Keys.Return)
				{
					SelectCurItem();
					e.SuppressKeyPress = true;
				}
				
				base.OnKeyDown(e);
			}

			private void SelectCurItem()
			{
				if (Selected == null || SelectedItems.Count <= 0)
					return;

				// Items added through Add are always ListItem, so the cast gives the selected
				// item.
				Selected(SelectedItem as ListItem);
			}
		}

		private ToolStripDropDown _popup;
		private ToolStripControlHost _controlHost;
		private PickerListBox _list;

		public delegate void SelectedEventHandler(string text, object tag);
		public delegate void ClosedEventHandler(object sender, ToolStripDropDownClosedEventArgs e);

		public event SelectedEventHandler Selected;
		public event ClosedEventHandler Closed;

		/// <summary>
		/// The setter applies the limit to both the list and the drop-down so they stay the same.
		/// The getter reads the drop-down's value.
		/// </summary>
		public Size MinimumSize
		{
			get{return _popup.MinimumSize;}
			set
			{
				_list.MinimumSize = value;
				_popup.MinimumSize = value;
			}
		}
		public Size MaximumSize
		{
			get{return _popup.MaximumSize;}
			set
			{
				_list.MaximumSize = value;
				_popup.MaximumSize = value;
			}
		}

		public StringPickerPopup()
		{
			_list = new PickerListBox();
			_list.BorderStyle = BorderStyle.None;
			// Each row gets 10 extra pixels of height.
			_list.ItemHeight += 10;
			_list.Selected += new PickerListBox.SelectedEventHandler(_list_Selected);
		
			_popup = new ToolStripDropDown();
			_popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
			_popup.Margin = new Padding();
		
			_controlHost = new ToolStripControlHost(_list);
			_controlHost.Margin = new Padding();
			// The host sizes itself to fit the list.
			_controlHost.AutoSize = true;
			_popup.Items.Add(_controlHost);
		}

		public void Clear()
		{
			_list.Items.Clear();
		}
		
		public void Add(string text)
		{
			_list.Items.Add(new ListItem(text));
		}

		public void Add(string text, object tag)
		{
			_list.Items.Add(new ListItem(text, tag));
		}
		
		public void Add(string text, object tag, EventHandler clicked)
		{
			_list.Items.Add(new ListItem(text, tag, clicked));
		}

		public void Show(Control control, int x, int y)
		{
			// The list is shown again here because Close hides it.
			_list.Show();
			_popup.Show(control, x, y);
			_list.Focus();
		}

		public void Show(int x, int y)
		{
			_list.Show();
			_popup.Show(x, y);
			_list.Focus();
		}

		public void Close()
		{
			_popup.Close();
			_list.Hide();
		}

		private void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			 // On a click-away the list is hidden too, so both ways of closing leave it hidden.
			 if (e.CloseReason != ToolStripDropDownCloseReason.CloseCalled)
			 {
				 _list.Hide();

				 if (Closed != null)
					 Closed(sender, e); 
			 }
		}
		
		private void _list_Selected(ListItem item)
		{
			// A selected entry that is not a ListItem arrives as null and is ignored.
			if (item == null)
				return;

			// The drop-down closes before the callbacks run, so they see it closed.
			Close();

			if(item.Clicked != null)
				item.Clicked(this, new EventArgs());

			if (Selected != null)
				Selected(item.Text, item.Tag);
		}
	}
}
