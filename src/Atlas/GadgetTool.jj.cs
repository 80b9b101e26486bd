/*
 * Implements the tool-provider side: the placement cursor, building the item to place from the
 * selected gadget file, and clearing the selection after a placement. GetToolAtoms opens the
 * selected file read-only, checks its version, and loads the first gadget into an atom. It returns
 * a one-element array, or null at any failed step. After a successful Open, the file manager is
 * closed on every return path.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ProjectSys;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.WinControls;
using PelteMex.DesignerCore.Properties;

namespace PelteMex.Atlas
{
    public partial class GadgetTool : UserControl, IDesignToolProvider
    {
        #region Tool Provider Members

        public Cursor Cursor
        {
            get { return WinControl.GadgetPlacementCursor; }
        }

        public ToolItem[] GetToolAtoms()
        {
            // Make sure we have a valid gadget
            ProjectCacheRecord curRecord = CurrentRecord;
            if (curRecord == null)
            {
                return null;
            }

            // Load the gadget
            MpsManager gadgetMngr = new MpsManager();
            if (!gadgetMngr.Open(curRecord.Name, FileAccess.Read))
            {
                return null;
            }

            if (!_atlas.CheckFileVersion(gadgetMngr))
            {
                gadgetMngr.Close();
                return null;
            }

            MpsGadget gadget = gadgetMngr.RootProject.FirstGadget();
            if (gadget == null)
            {
                gadgetMngr.Close();
                return null;
            }

            // Get the gadget atom
            Atom.Atom obj = gadget.LoadGadget(
                _atlas.AppMngr.DesignManager.ToolMainWnd);
            if (obj == null)
            {
                gadgetMngr.Close();
                return null;
            }

            // Set up the tool item
            ToolItem[] toolList = new ToolItem[1];
            toolList[0] = new ToolItem();
            Atom.Atom atom = toolList[0].TargetAtom = obj;

            // Set up the offsets
            atom.Position = new Point(0, 0);
            // Places the atom at the origin and offsets it by minus half its size, so it centres
            // on the cursor. An 80×40 box gives (-40,-20), and with integer division a width of 81
            // still gives -40.
            toolList[0].AtomOffset = new Point(
                -atom.BoundingBox.Width / 2, -atom.BoundingBox.Height / 2);
            toolList[0].Replace = false;

            // Validate atom name
            atom.ValidateName();

            // We can close the folder, now
            gadgetMngr.Close();

            return toolList;
        }
        #region Tool Operation Events

        public void ToolOpCompleted()
        {
            // Remove the selection, to avoid confusing the
            // user if they try and re-place the same gadget
            DvListViewItem item = CurrentItem;
            if (item != null)
            {
                // The flag keeps ItemSelectionChanged from resetting the tool while the selection
                // is cleared.
                _suppressToolChange = true;
                item.Selected = false;
                _suppressToolChange = false;
            }
        }

        #endregion


        #endregion
    }
}
