using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.WinControls;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Wrapper IControlHost control for a DvToolbar
	/// </summary>
	public class WinDvToolbar : ControlHost
	{
		/// <summary>Inner Toolbar control</summary>
		public DvToolbar Toolbar { get { return this._toolBar; } }
        /// <summary>Construct default toolbar type</summary>
        public WinDvToolbar(): this(DvToolbarType.Normal){ }
        /// <summary>Construct toolbar type</summary>
        public WinDvToolbar(DvToolbarType type)
		{
			// The toolbar is created with this host as its owner, and the host is not selectable,
			// so clicking the toolbar does not take focus.
			this._toolBar = new DvToolbar(this, type);
			this.SetHostedControl(this._toolBar);
			this.SetStyle(ControlStyles.Selectable, false);
		}

		private DvToolbar _toolBar;
	}
}
