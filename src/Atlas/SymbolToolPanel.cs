/*
 * Provides a panel that fills with an optional result list above a bottom bar holding a Less
 * button, which calls the virtual Close; the base Close does nothing. SymbolToolPopupPanel wraps
 * itself in a ToolStripDropDown through a ToolStripControlHost. It shows that dropdown at a screen
 * point, lines the Less button up with a given screen X, closes the dropdown on Close and forwards
 * its Closed event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.WinControls;
using PelteMex.LWData;

namespace PelteMex.Atlas
{
	public partial class SymbolToolPanel : UserControl
	{
		public SymbolToolPanel() : this(null)
		{
		}

		Control _list;

		public SymbolToolPanel(Control list)
		{
			// The list is added before InitializeComponent adds the bottom-docked bar, so the
			// fill-docked list takes only the space above the bar.
			if (list != null)
			{
				_list = list;
				_list.Dock = DockStyle.Fill;
				this.Controls.Add(_list);
			}
			InitializeComponent();
		}

		public void RemoveResultList()
		{
			if (_list != null)
			{
				this.Controls.Remove(_list);
			}
			_list = null;
		}

        public virtual void Close()
        {
        }

		private void _lessBtn_Click(object sender, EventArgs e)
		{
			Close();
		}
	}

	public class SymbolToolPopupPanel : SymbolToolPanel
	{
		public delegate void ClosedEventHandler(object sender, ToolStripDropDownClosedEventArgs e);

		public event ClosedEventHandler Closed;

		protected ToolStripControlHost _controlHost;
		protected ToolStripDropDown _popup;

		public ToolStripDropDown DropMenu
		{
			get { return _popup; }
		}
		
		private Point _btnLoc;

		public SymbolToolPopupPanel(Control list, Point btnLoc) : base(list)
		{
			BorderStyle = BorderStyle.None;

			_btnLoc = btnLoc;
			
			_popup = new ToolStripDropDown();
			_popup.Margin = new Padding(0);
			_popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);

			_controlHost = new ToolStripControlHost(this);
			_controlHost.Margin = new Padding(0);			

			base.Visible = false;
			_controlHost.AutoSize = false;

			_popup.Items.Add(_controlHost);
		}

		public void Show(int x, int y)
		{
			base.Show();
			_popup.Show(x, y);

			// _btnLoc is a screen point, converted only after the popup opens so panel1's position
			// is current; only X moves, and the label sits just left of the button.
			Point lessPt = panel1.PointToClient(_btnLoc);
			
			_lessBtn.Location = new Point(lessPt.X, _lessBtn.Location.Y);
			_lessLbl.Location = new Point(lessPt.X - _lessLbl.Width, _lessLbl.Location.Y);
		}

		public override void Close()
		{
			_popup.Close();
		}

		void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// Forward event.
			if (Closed != null)
			{
				Closed(sender, e);
			}
		}
	}
}
