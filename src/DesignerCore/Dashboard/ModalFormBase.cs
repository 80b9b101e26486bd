using PelteMex.Atlas;
using System.Windows.Forms;

namespace PelteMex.DesignerCore.Dashboard
{
    public class ModalFormBase : BaseForm
    {
        private ModalTransparency background;

        public ModalFormBase()
        {
            this.Parent = this.background;
        }

        /// <summary>
        /// Displays the form as a modal dialog box with the specified owner.
        /// </summary>
        /// <param name="owner">Any object that implements System.Windows.Forms.IWin32Window that represents the top-level window that owns this modal dialog box. </param>
        /// <returns>One of the System.Windows.Forms.DialogResult values.</returns>
        public DialogResult ShowModal(Form owner)
        {
            // A new ModalTransparency is built for every call. It is the window shown modally, and
            // its result is returned.
            this.background = new ModalTransparency(this);
            // Owned by the background, so this form stays above it.
            this.Owner = background;
            this.ShowInTaskbar = false;
            return this.background.ShowDialog(owner);
        }
    }
}
