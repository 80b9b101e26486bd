/*
 * Hosts a DvTreeView inside a ControlHost and adds a selectable border, applied through the native
 * window styles when the handle is created.
 */
using System.Windows.Forms;
using PelteMex.WinControls;

namespace PelteMex.WinControls
{
    public class WinDvTreeView : ControlHost
    {
        private DvTreeView _tree;

        public DvTreeView Tree
        {
            get { return _tree; }
        }

        public WinDvTreeView()
        {
            // The tree receives this host when built, and only afterwards becomes the hosted
            // control.
            _tree = new DvTreeView(this);

            this.SetHostedControl(_tree);
        }

        private BorderStyle _borderStyle = BorderStyle.None;

        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                // CreateParams is read only when a handle is made, so an existing handle must be
                // recreated for the new border to show.
                if (IsHandleCreated)
                    RecreateHandle();
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                const int WS_BORDER = 0x00800000, WS_EX_CLIENTEDGE = 0x00000200;
                CreateParams cp = base.CreateParams;
                // FixedSingle sets a plain border and Fixed3D a sunken client edge; None leaves
                // the base parameters unchanged.
                if (_borderStyle == BorderStyle.FixedSingle)
                    cp.Style |= WS_BORDER;
                else if (_borderStyle == BorderStyle.Fixed3D)
                    cp.ExStyle |= WS_EX_CLIENTEDGE;
                return cp;
            }
        }
    }
}
