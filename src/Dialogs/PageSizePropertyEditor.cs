/*
 * Grid size editor for page counts. It reuses its base's column and row editing with page tool
 * tips and wraps itself in a GenericPropertyEditor that handles the layout. Attach returns that
 * host instead of the editor, and both sizing calls are forwarded to it, so Attach has to run
 * before either of them.
 */
using System.Runtime;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.WinControls;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
    public class PageSizePropertyEditor : GridSizePropertyEditor, IGenericPropertyEditor
    {
        protected GenericPropertyEditor _hostEditor;

        public override Control Attach(PropertyCollection propertyCollection, string displayName)
        {
            Control c = base.Attach(propertyCollection, displayName);

            // because we don't use standard layout, create a host to handle it for us
            _hostEditor = new GenericPropertyEditor(new Size(85 + Width, Height));
            _hostEditor.SetControl(this, displayName);

            return _hostEditor;
        }

        public Size GetControlSize(int availableWidth, out int labelWidth)
        {
            return _hostEditor.GetControlSize(availableWidth, out labelWidth);
        }

        public void SetControlSize(int maxLabelWidth, int availableWidth)
        {
            _hostEditor.SetControlSize(maxLabelWidth, availableWidth);
        }
        #region Tool Tips

        protected override string ColToolTip
        {
            get { return "Number of Horizontal Pages"; }
        }
        protected override string RowToolTip
        {
            get { return "Number of Vertical Pages"; }
        }

        #endregion
    }
}
