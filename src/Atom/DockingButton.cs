/*
 * Draws a triangular button pinned into one corner of its parent, or of the main window when it
 * has no parent. Changing DockedTo, or a size change reported through OnTransformChanged, runs
 * CalcRects. CalcRects moves the bounding box into the chosen corner and builds a three-point
 * outline whose right angle sits in that corner. ClientRect returns the quarter of the box nearest
 * the same corner. CopyOrClone takes the corner from the source before letting the base class copy
 * the rest.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.Atom
{
    public class DockingButton : FreeformButton
    {
        public enum DockLocation
        {
            UpperLeftCorner = 0,        // Upper Left corner
            UpperRightCorner = 1,       // Upper Right corner
            LowerLeftCorner = 2,        // Lower left corner
            LowerRightCorner = 3,       // Lower Right corner
        }

        /// <summary>
        /// The setter rebuilds the geometry at once, using the parent size and this button's Size
        /// at the moment of assignment.
        /// </summary>
        public DockLocation DockedTo
        {
            get { return _dockedTo; }
            set 
            { 
                _dockedTo = value;
                CalcRects();
            }
        }
        
        /// <summary>
        /// No outline is built here; the geometry first appears when DockedTo is assigned or a size
        /// change arrives, and until then the default corner is LowerRightCorner.
        /// </summary>
        public DockingButton(MainWindow mainWindow) : base(mainWindow)
        {
            Capabilities = Capability.Selectable | Capability.Modifiable | Capability.Swappable | Capability.SystemButton;
        }

       

        DockLocation _dockedTo = DockLocation.LowerRightCorner;

        public override void OnTransformChanged(AtomTransformType type)
        {
            base.OnTransformChanged(type);

            // Only the Size flag triggers a rebuild, so a move that leaves the size alone keeps
            // the current outline.
            if ((type & (AtomTransformType.Size)) != 0) // Size not position.
            {
                CalcRects();
            }
        }

        /// <summary>
        /// Only the box's width and height are used, so the result is in local coordinates, and the
        /// halves use integer division. Example: a 51x40 box docked LowerRightCorner gives (25, 20,
        /// 25, 20). LowerLeftCorner is handled by the default branch.
        /// </summary>
        public override Rectangle ClientRect
        {
            get 
            {   
                switch (DockedTo)
                { 
                    case DockLocation.UpperLeftCorner:
                        return new Rectangle( 0, 0, _boundingBox.Width/2, _boundingBox.Height/2);

                    case DockLocation.UpperRightCorner:
                        return new Rectangle(_boundingBox.Width / 2, 0, _boundingBox.Width / 2, _boundingBox.Height / 2);

                    case DockLocation.LowerRightCorner:                        
                        return new Rectangle(_boundingBox.Width / 2, _boundingBox.Height / 2, _boundingBox.Width / 2, _boundingBox.Height / 2);

                    default:
                        return new Rectangle(0, _boundingBox.Height / 2, _boundingBox.Width / 2, _boundingBox.Height / 2);
                }
            }
        }

        

        private void CalcRects()
        {
            // default our parent size calc
            Size parentSize;

            // Compute our parent size
            if (Parent != null)
            {
                // Supplies the corner positions: the button is placed against the right or bottom
                // edge of this size.
                parentSize = new Size(Parent.ClientRect.Width, Parent.ClientRect.Height);
            }
            else
            {
                parentSize = new Size(MainWindow.ClientRect.Width, MainWindow.ClientRect.Height);
            }

            List<VertexArrayItem> items = new List<VertexArrayItem>();
            Point  bHandle = new Point(0,0);
            Point tHandle = new Point(0, 0);
            Point  nbHandle = new Point(0,0);
            
            // compute the sub-rects - we always use a 90 degree axis aligned slice of the button as the client rect
            // so we can use the same vertex array
            switch (DockedTo)
            { 
                // Example for every case: bHandle is the docked corner, tHandle lies along the
                // horizontal edge and nbHandle along the vertical edge. A 40x40 button in an
                // 800x600 parent docked LowerRightCorner gets box (760,560,40,40) and points
                // (40,40), (0,40), (40,0).
                case DockLocation.UpperLeftCorner:
                    _boundingBox = new Rectangle(0, 0, Size.Width, Size.Height);
                    bHandle = new Point(0, 0);
                    tHandle = new Point(Size.Width, 0);
                    nbHandle = new Point(0, Size.Height);
                    break;

                case DockLocation.UpperRightCorner:
                    _boundingBox = new Rectangle(parentSize.Width - Size.Width, 0, Size.Width, Size.Height);
                    bHandle = new Point(Size.Width, 0);
                    tHandle = new Point(0, 0);
                    nbHandle = new Point(Size.Width, Size.Height);
                    break;

                case DockLocation.LowerRightCorner:
                    _boundingBox = new Rectangle(parentSize.Width - Size.Width,
                        parentSize.Height - Size.Height, Size.Width, Size.Height);
                    bHandle = new Point(Size.Width, Size.Height);
                    tHandle = new Point(0, Size.Height);
                    nbHandle = new Point(Size.Width, 0);
                    break;

                case DockLocation.LowerLeftCorner:
                    _boundingBox = new Rectangle(0, parentSize.Height - Size.Height, Size.Width, Size.Height);
                    bHandle = new Point(0, Size.Height);
                    tHandle = new Point(Size.Width, Size.Height);
                    nbHandle = new Point(0, 0);
                    break;
            }

            // The path starts and ends at bHandle, and CloseSubpath on the fourth point closes the
            // triangle.
            items.Add(new VertexArrayItem(bHandle.X, bHandle.Y, PathPointType.Start));
            items.Add(new VertexArrayItem(tHandle.X, tHandle.Y, PathPointType.Line));
            items.Add(new VertexArrayItem(nbHandle.X, nbHandle.Y, PathPointType.Line));
            items.Add(new VertexArrayItem(bHandle.X, bHandle.Y, PathPointType.Line | PathPointType.CloseSubpath));

            VertexArray va = new VertexArray();
            va.SetArray(items);
            // The vertex array is normalized before being handed to SetVerticies as the button's
            // shape.
            va.Normalize();
            SetVerticies(va);
        }
    
        
        // PSUEDO IDISPOSABLE PATTERN

        private bool _disposed = false;

        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
            // Only the flag is set here; all other cleanup is left to the base class.
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            DockingButton btn = sourceAtom as DockingButton;
            // When the source is not a DockingButton, nothing is copied, not even base state.
            if (btn == null)
            {
                return;
            }
            // The corner is assigned through the property, so CalcRects runs with this button's
            // current Size before base.CopyOrClone copies the remaining state.
            DockedTo = btn.DockedTo;
           
            base.CopyOrClone(sourceAtom, isCopy, fullCopy);
        }

    }
}
