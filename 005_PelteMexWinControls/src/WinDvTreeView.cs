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
    }
}
