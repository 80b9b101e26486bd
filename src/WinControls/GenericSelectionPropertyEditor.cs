/*
 * Wraps the combo-box selection editor in a GenericPropertyEditor host, so the pane receives a
 * labelled row. The combo is 100 wide, and both sizing calls forward to the host.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    public class GenericSelectionPropertyEditor : SelectionPropertyEditor, IGenericPropertyEditor
    {
        protected GenericPropertyEditor _hostEditor;

        protected override int ComboWidth
        {
            get
            {
                return 100;
            }
        }

        #region IPropertyPaneEditor members

        /// <summary>
        /// base.Attach runs first so the items and current value are set before the host,
        /// LabelWidth plus this control's width, is built around it.
        /// </summary>
        public override Control Attach(PropertyCollection propertyCollection, string displayName)
        {
            // let base do it's thing
            base.Attach(propertyCollection, displayName);

            // host this editor next to a label
            _hostEditor = new GenericPropertyEditor(new Size(GenericPropertyEditor.LabelWidth + Width, Height));
            _hostEditor.SetControl(this, displayName);

            // return the host
            return _hostEditor;
        }

        #endregion

        #region IGenericPropertyEditor members

        /// <summary>
        /// Attach must run first, because it creates _hostEditor.
        /// </summary>
        public Size GetControlSize(int availableWidth, out int labelWidth)
        {
            return _hostEditor.GetControlSize(availableWidth, out labelWidth);
        }

        public void SetControlSize(int maxLabelWidth, int availableWidth)
        {
            _hostEditor.SetControlSize(maxLabelWidth, availableWidth);
        }
        #endregion
    }
}
