/*
 * Runs an interactive resize drag over the current selection, measured from the construction point
 * to the latest mouse position. The constructor bins the selection once with UiOp.BinSelections
 * and keeps those bins and items for the whole drag. Each mouse move, and each Shift or Ctrl
 * change during the drag, calls DoResize, which turns the mouse offset into either a per-item or a
 * grouped resize. Mouse up finalizes atoms and re-lays out auto-arranging parents, while Escape
 * calls Cancel, which repeats the resize with a zero offset.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
    public class UiResizeOp : UiOp
    {
        protected ResizeMode _resizeMode;
        protected Point _startPoint;        // Where mouse went down
        protected Point _curPoint;          // Last known mouse position
        /// <summary>
        /// Becomes true on the first mouse move; Cancel and modifier changes redo a resize only
        /// after that.
        /// </summary>
        protected bool _resizing;

        /// <summary>
        /// The Shift and Ctrl states are cached so a resize is redone only when one of them
        /// actually changes.
        /// </summary>
        protected bool _shiftState;         // Shift   state 
        protected bool _ctrlState;          // Control state

        private List<CenteringBin> _bins;
        private List<CenteringItem> _items;

        public UiResizeOp(DesignMode owner, ResizeMode mode, System.Drawing.Point p) : base(owner) 
        {
            _resizeMode = mode;
            _startPoint = p;
            _resizing = false;

            // Captures the modifier state at drag start without resizing, since no move has
            // happened yet.
            UpdateShiftState(false);

            _bins = new List<CenteringBin>();
            _items = new List<CenteringItem>();
            // Built once here and reused by every DoResize call and by FinalizeItems.
            UiOp.BinSelections(_owner.SelectionList, _bins, _items);
            
            if ( _owner.SelectionList.Count > 1 )
            {
                _owner.SetStatusText("Drag to resize objects.  <Shift> to resize proportionally.  <Ctrl> to resize individually.", StatusTextType.StatusHelp);
            }
            else
            {
                _owner.SetStatusText("Drag to resize object.  <Shift> to resize proportionally.", StatusTextType.StatusHelp);
            }
        }

        public override string Name { get { return "Resize"; } }

        public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
        {
            _resizing = true;

            // Check for a no-movement condition
            bool isOnFirstPoint = (e.Y == _startPoint.Y || e.X == _startPoint.X) || _owner.DesignMngr.GridSnap;

            // force is set when either coordinate equals the start point or grid snap is on, so a
            // zero offset on a straight or snapped drag is still applied.
            DoResize(e.Location, isOnFirstPoint);

            return OpResult.Continue;
        }

        public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
        {
            _owner.MakeSelectionsDirty();

            // Atoms get AfterResize before their parents re-lay out children, and the selections
            // are refreshed last.
            FinalizeItems();

            return OpResult.DoneEdit;
        }

        private void FinalizeItems()
        {
            // Give each atom a chance to do something after the resize
            foreach (CenteringItem curItem in _items)
            {
                if(curItem.Atom != null)
                {
                    curItem.Atom.AfterResize();
                }
            }

            // Give each parent a chance to re-layout their children
            foreach (CenteringBin curBin in _bins)
            {
                // Only auto-arranging parents are asked to lay out their children again.
                if (curBin.Parent != null && curBin.Parent.IsAutoArrange())
                {
                    curBin.Parent.LayoutChildren();
                }
            }

            _owner.SelectionsUpdate();
        }

        public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape undoes the drag through Cancel before reporting Cancel.
                Cancel(OpCancelReason.EscapePressed);

                return OpResult.Cancel;
            }

            // Any other key press may toggle Shift or Ctrl, so the resize is redone in the new
            // mode at the last mouse point.
            UpdateShiftState(true);

            return OpResult.Continue;
        }

        public override OpResult OnKeyUp(KeyEventArgs e, ref Op newOp)
        {
            UpdateShiftState(true);

            return OpResult.Continue;
        }
        
        public override void Cancel(OpCancelReason reason)
        {
            if (_resizing)
            {
                // Reset to the start point
                DoResize(_startPoint, true);
            }
        }

        protected void UpdateShiftState(bool doResize)
        {
            // Control.ModifierKeys reads the current keyboard state rather than the event's keys,
            // so the same check serves both key down and key up.
            bool shiftState = ((Control.ModifierKeys & Keys.Shift) != 0) ? true : false;
            bool ctrlState = ((Control.ModifierKeys & Keys.Control) != 0) ? true : false;

            if (shiftState != _shiftState ||
                ctrlState != _ctrlState)
            {
                _shiftState = shiftState;
                _ctrlState = ctrlState;

                if (doResize && _resizing)
                {
                    DoResize(_curPoint, true);
                }
            }
        }

        protected void DoResize(Point p, bool force)
        {
            _curPoint = p;

            // The offset is measured from the mouse-down point rather than from the previous move,
            // so it is cumulative over the whole drag.
            Point offset = new Point(_curPoint.X - _startPoint.X, _curPoint.Y - _startPoint.Y);

            // Grid-snap the point...
            if (_owner.DesignMngr.GridSnap)
            {
                // Subtracting the remainder snaps toward zero to a multiple of GridSize; for
                // example, an offset of 23 with grid 10 becomes 20, and -23 becomes -20.
                offset.X -= offset.X % _owner.DesignMngr.GridSize;
                offset.Y -= offset.Y % _owner.DesignMngr.GridSize;
            }

            // A zero offset is skipped unless the caller forces it.
            if (offset.X == 0 && offset.Y == 0 && !force)
            {
                return;
            }

            // Ctrl key = Free resize (No group)
            if (_ctrlState)
            {
                // With Ctrl each item is resized on its own; otherwise the bins are resized as
                // groups, and Shift is passed through in both cases.
                DoFreeResize(offset);
            }
            else
            {
                DoGroupResize(offset);
            }

            // Tell all the clipboards to update themselves.
            _owner.SelectionsUpdate();

            _owner.SetCoordinateText(null);
        }

        protected void DoFreeResize(Point offset)
        {
            FreeResizeCenteringItems(_items, offset, _resizeMode, _shiftState);
        }

        protected void DoGroupResize(Point offset)
        {
            GroupResizeCenteringItems(_bins, _items, offset, _resizeMode, _shiftState);
        }
    }

}
