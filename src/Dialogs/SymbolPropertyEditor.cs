/*
 * Property-pane editor for a symbol reference. It always paints a fixed symbol icon as its value.
 * Its dropdown button opens the OpenSymbol dialog on the current window's media manager and stores
 * the chosen reference on OK. The AppMngr is taken from the property collection's Tag in Attach,
 * so Attach must run before the dropdown is used.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

using PelteMex.WinControls;
using PelteMex.LWData;
using PelteMex.AppManager;
using PelteMex.DesignerCore.Properties;
using Resources = PelteMex.DesignerCore.Properties.Resources;

namespace PelteMex.Dialogs
{
    public class SymbolPropertyEditor : PropertyPaneDropdownEditor
	{
        private AppMngr _appMngr;

        public SymbolPropertyEditor()
        {
            AllowResize = false;
            DropDownStyle = PropertyDropDown.Style.Button;

            // A fixed 30x30 cell, matching the non-resizable setting above.
            SizeForContent(30, 30);
        }

        public override Control Attach(PropertyCollection propertyCollection, string displayName)
        {
            _appMngr = propertyCollection.Tag as AppMngr;
            return base.Attach(propertyCollection, displayName);
        }

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
            // The value is ignored; every symbol shows the same Symbol32 icon scaled to the
            // bounds.
            g.DrawImage(Resources.Symbol32, bounds);
		}

        protected override void OnShowDropdown(bool show, Point p)
        {
            SymbolReference sr = GetSymbolRef();
            OpenSymbol os = new OpenSymbol(_appMngr.AppUI.CurrentWindow.ProjectManager.MediaManager, sr);
            // The show and position arguments are not used; on any result other than OK the value
            // is left unchanged.
            if (os.ShowDialog() == DialogResult.OK)
            {
                SetValue(os.CurrentSymbolRef);
            }
        }

        /// <summary>
        /// Returns null unless exactly one property with exactly one instance holds a
        /// SymbolReference, so a multi-selection opens the dialog with null.
        /// </summary>
        private SymbolReference GetSymbolRef()
        {
            if (_propCollection.Count != 1)
                return null;
            PropertyInstanceList pInst = _propCollection[0];
            if (pInst == null || pInst.Count != 1)
                return null;
            object vObj = pInst[0].GetValue();
            if (vObj == null)
                return null;
            return vObj as SymbolReference;
        }
	}
}
