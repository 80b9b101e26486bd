/*
 * A numeric editor limited to 0 through 1000. Attach wraps it in a GenericPropertyEditor host, so
 * the pane receives the labelled host rather than the editor itself, and both sizing calls forward
 * to that host.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls
{
    public class GenericIntPropertyEditor : NumericPropertyEditor, IGenericPropertyEditor
    {
        protected GenericPropertyEditor _hostEditor;

        protected override int TextBoxWidth
        {
            get
            {
                return 100;
            }
        }
        #region IPropertyPaneEditor members

        /// <summary>
        /// The host is built after base.Attach, sized LabelWidth plus this editor's width; for
        /// example, a 100-wide editor gives a 185-wide host.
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

        public GenericIntPropertyEditor()
        {
            Minimum = 0;
            Maximum = 1000;
        }

        #region IGenericPropertyEditor members

        public Size GetControlSize(int availableWidth, out int labelWidth)
        {
            // Attach must run first, because it creates _hostEditor.
            return _hostEditor.GetControlSize(availableWidth, out labelWidth);
        }

        public void SetControlSize(int maxLabelWidth, int availableWidth)
        {
            _hostEditor.SetControlSize(maxLabelWidth, availableWidth);
        }
        #endregion

        protected override object GetValue(decimal value)
        {
            return (int)_curValue;
        }
    }
}
