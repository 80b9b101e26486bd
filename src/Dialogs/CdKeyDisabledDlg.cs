/*
 * Dialog whose layout comes entirely from the designer partial.
 */
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
    public partial class CdKeyDisabledDlg : Form
    {
        public CdKeyDisabledDlg()
        {
            InitializeComponent();
        }
    }
}
