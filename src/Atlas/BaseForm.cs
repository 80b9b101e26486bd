/*
 * Base window whose derived forms call SetAllContolsFont to apply the dashboard font to their
 * controls.
 */
using System.Windows.Forms;

namespace PelteMex.Atlas
{
    public partial class BaseForm : Form
    {
        public BaseForm()
        {
            InitializeComponent();
        }

        protected void SetAllContolsFont()
        {
            DesignerCore.Dashboard.DashboardHelper.SetAllControlsFont(this.Controls);
        }
    }
}
