using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;

using PelteMex.Atom;
using Atom = PelteMex.Atom.Atom;

namespace PelteMex.AppManager
{

/// <summary>
/// This op creates an array of Atoms by dragging.  It can be
/// either rectangular or circular.  If &lt;Shift&gt; is pressed while dragging,
/// the array will not allow any intersections.  The spacing can be
/// adjusted by pressing + or -.
/// </summary>
/// <seealso cref="UiOp">UiOp</seealso>
public class UiArrayOp : UiSelectionOp
{
    protected int   _circularObjsMin = 3;
    protected int   _circularObjsMax = 12;

    public static int SpraySpacingX {
        get { return _spacingX; }
        set
        {
            if (value < 0)
                value = 0;
            if (value > 300)
                value = 300;
            _spacingX = value;
        }
    }
	
    public static int SpraySpacingY {
        get { return _spacingY; }
        set
        {
            if (value < 0)
                value = 0;
            if (value > 300)
                value = 300;
            _spacingY = value;
        }
    }

    protected const int _spacingMin = 0;
    protected const int _spacingMax = 50;
    protected const int _minDragDelta = 5;
    
    protected Type   _type;
    protected bool   _selected;
    
    protected PelteMex.Atom.Atom _atom;
    protected Rectangle _atomRect;          // Rect in screen coords
    protected Point     _atomOrigCenter;    // In screen coords
    protected Point     _atomOrigPoint;     // In page coords
    protected Bitmap    _atomBitmap;

    protected Rectangle _parentRect;
    protected Rectangle _clientRect;
    protected Point     _parentOfs;
    protected Point     _intersectOfs;

    protected List<ArrayItem> _items = new List<ArrayItem>();
    protected Font      _font;
    
    protected int   _curRows;
    protected int   _curCols;
    protected bool  _noIntersections;
    protected float _snapAngle;
    protected bool  _ctrlState;
    
    protected Point _startPoint;
    protected bool  _dragging;

    protected static int _spacingX = 10;
    protected static int _spacingY = 10;
    protected static int _circularObjs = 6;

    /// <summary>
    /// The type of array we are pasting.
    /// </summary>
    public enum Type
    {
        Rectangular,
        Circular
    }

    /// <summary>
    /// Creates a spray op of the given array type.
    /// </summary>
    /// <param name="owner">DesignMode object</param>
    /// <param name="type">Type of array to create</param>
    public UiArrayOp(DesignMode owner, Type type)
    : base(owner, false)
    {
        _type     = type;
        _selected = false;
        _dragging = false;

        UpdateShiftState(false);

        // Set the status text
        if (_type == Type.Rectangular) {
            _owner.SetStatusText("Drag array of objects.  <Shift> to exclude intersections.  <+/-> to change spacing.", StatusTextType.StatusHelp);
        }
        else if (_type == Type.Circular) {
            _owner.SetStatusText("Drag array of objects.  <Shift> to exclude intersections.  <+/-> to change number of copies.  <Ctrl> any angle.", StatusTextType.StatusHelp);
        }
    }

    public override string Name
    {
        get
        {
            if (_type == Type.Circular)
                return "Circular Spray";
                
            return "Spray";
        }
    }

    /// <summary>
    /// Render the op.
    /// </summary>
    public override void OnDraw(Graphics g)
    {
        if (!_selected) {
            base.OnDraw(g);
        }
        
        ImageAttributes atts = UiOp.GhostImageAttributes();

        StringFormat fmt = new StringFormat();
        fmt.Alignment = StringAlignment.Center;
        fmt.LineAlignment = StringAlignment.Center;

        for (int i = 0; i < _items.Count; i++) 
        {
            ArrayItem item = _items[i];

            Rectangle rect = 
                new Rectangle(item.Point.X, item.Point.Y,
                              _atomBitmap.Width, _atomBitmap.Height);

            g.DrawImage(_atomBitmap, rect, 0, 0, _atomBitmap.Width, _atomBitmap.Height,
                        GraphicsUnit.Pixel, atts);

            // Invalid
            if (item.Intersects) 
            {
                // Overlapping positions are darkened and badged with a "!" marker. They only
                // appear here when Shift is not held.
                g.FillRectangle(new SolidBrush(Color.FromArgb(128, 0, 0, 0)), rect);

                Rectangle ellipseRect = rect;
                ellipseRect.X -= 1;
                ellipseRect.Y -= 1;
                ellipseRect.Width  = 18;
                ellipseRect.Height = 18;

                g.FillEllipse(Brushes.White, ellipseRect);

                if (_font == null)
                    _font = new Font("Arial", 12f, FontStyle.Bold);

                g.DrawString("!", _font, Brushes.Red, ellipseRect, fmt);

                ellipseRect.X -= 1; ellipseRect.Y -= 1;
                ellipseRect.Width  += 1;
                ellipseRect.Height += 1;

                g.DrawEllipse(Pens.Black, ellipseRect);
            }
        }
    }

    public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
    {
        if (_curAtom != null &&
            !(_curAtom is PelteMex.Atom.Page)) 
        {
            _startPoint = _owner.PageToScreen(e.Location);
            StartDrag(_curAtom);
        }

        return OpResult.Continue;
    }

    public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
    {
        if (!_selected)
            return base.OnMouseMove(e, ref newOp);

        Point pt = _owner.PageToScreen(e.Location);

        if (!_dragging) 
        {
            // The array starts only after the pointer moves more than _minDragDelta pixels on
            // either axis, so a plain click places nothing.
            if (Math.Abs(pt.X - _startPoint.X) > _minDragDelta ||
                Math.Abs(pt.Y - _startPoint.Y) > _minDragDelta) 
            {
                _dragging = true;
                if (_type == Type.Circular) {
                    // A circular spray moves the original itself, so the selection is cleared once
                    // the drag begins and the selection frame doesn't follow the old position.
                    _owner.SelectionsRemoveAll(true);
                }
            }
        }

        if (_dragging) 
        {
            _curPoint = pt;
            CalculatePositions(pt, false);
        }

        return OpResult.Continue;
    }

    public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
    {
        // Just go back for now
        if (_items.Count <= 0) {
            // Releasing with no copies computed, such as a click without a drag, ends the op and
            // adds nothing; a circular original already moved goes back.
            Cancel(OpCancelReason.ObjectInvalid);
            return OpResult.Cancel;
        }

        DoDone();

        return OpResult.DoneEdit;
    }
    
    public override OpResult OnKeyPress(KeyPressEventArgs e, ref Op newOp)
    {
        if (!_selected || !_dragging) {
            return OpResult.Continue;
        }
    
        int delta = 0;
        
        if (e.KeyChar == '+' || e.KeyChar == '=') {
            delta = 1;
        }
        else if (e.KeyChar == '-' || e.KeyChar == '_') {
            delta = -1;
        }
        
        if (delta != 0) 
        {
            if (_type == Type.Rectangular)  {
                // Key changes keep spacing within 0 to _spacingMax (50). The SpraySpacing setters
                // allow up to 300.
                if (_spacingX + delta >= 0 && _spacingX + delta <= _spacingMax)
                    _spacingX += delta;
                
                if (_spacingY + delta >= 0 && _spacingY + delta <= _spacingMax)
                    _spacingY += delta;
            }
            else if (_type == Type.Circular) {
                // The number of copies stays within _circularObjsMin to _circularObjsMax, which is
                // 3 to 12 by default.
                if (_circularObjs + delta >= _circularObjsMin && _circularObjs + delta <= _circularObjsMax) {
                    _circularObjs += delta;
                }
                
                if (_type == UiArrayOp.Type.Circular) {
                    CalcSnapAngle();
                }
            }

            CalculatePositions(_curPoint, true);
        }

        return OpResult.Continue;
    }

    public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
    {
        if (e.KeyCode == Keys.Escape) {
            Cancel(OpCancelReason.EscapePressed);
            return OpResult.Cancel;
        }
        
        if (!_selected || !_dragging) {
            return OpResult.Continue;
        }
        
        UpdateShiftState(true);
    
        return OpResult.Continue;
    }

    public override OpResult OnKeyUp(KeyEventArgs e, ref Op newOp)
    {
        if (!_selected || !_dragging) {
            return OpResult.Continue;
        }
        
        UpdateShiftState(true);
        
        return OpResult.Continue;
    }

    override public void Cancel(OpCancelReason reason)
    {
        // When no items were computed and no circular drag began, the original was never moved,
        // so there is nothing to restore.
        if (_items.Count <= 0 && !(_type == Type.Circular && _dragging)) {
            return;
        }
        
        if (_type == Type.Circular) 
        {
            // A circular spray moves the original onto the circle as the first position, so
            // cancelling puts it back at its saved page location.
            Rectangle rect = _atom.BoundingBox;
            rect.X = _atomOrigPoint.X;
            rect.Y = _atomOrigPoint.Y;
            _atom.BoundingBox = rect;
            
            if (_dragging) {
                _owner.SelectionAdd(_atom, false, true);
            }
        }
        
        _atom.Parent.Invalidate();
    }

// Protected Methods ==========================================================
    protected void UpdateShiftState(bool doResize)
    {
        bool newState = 
            (Control.ModifierKeys & Keys.Shift) == 0 ? false : true;
        bool newCtrlState = 
            (Control.ModifierKeys & Keys.Control) == 0 ? false : true;

        // Repositioning happens only when Shift or Ctrl actually changes, so repeated key-down
        // events don't rebuild the array.
        if (newState != _shiftState || newCtrlState != _ctrlState) 
        {
            _shiftState = newState;
            _ctrlState = newCtrlState;
            if (doResize) {
                CalculatePositions(_curPoint, true);
            }
        }
    }

    protected void StartDrag(PelteMex.Atom.Atom atom)
    {
        if (atom == null) {
            return;
        }
        
        // Attempt to select the Atom
		// Select original Atom so that the user doesn't think they are
        // dragging a copy.
        DesignSelection selection = _owner.SelectionAdd(atom, false, true);
        // Setup happens only when the atom could be selected. If it can't, _selected stays false
        // and mouse moves fall through to the base selection op.
        if (selection == null || selection.Atom == null) {
            return;
        }

        _selected = true;

        // Save as member variables
        _atom = atom;
        _atomRect = _atom.ScreenRect;
        // The center in screen coordinates is the pivot for a circular spray.
        _atomOrigCenter = new Point(_atomRect.X + (_atomRect.Width / 2), _atomRect.Y + (_atomRect.Height / 2));
        _atomOrigPoint = _atom.BoundingBox.Location;
        // The ghost bitmap is captured once at the page scale and drawn for every item in OnDraw.
        _atomBitmap = _atom.CreateBitmap(_atom.PageOf().Scale);

        _parentRect = _atom.Parent.ScreenRect;
        _clientRect = _parentRect;
        
        // The parent's ClientRect X and Y act as insets on each side, so twice that amount comes
        // off the width and height.
        _clientRect.X += atom.Parent.ClientRect.X;
        _clientRect.Y += atom.Parent.ClientRect.Y;
        _clientRect.Width -= atom.Parent.ClientRect.X * 2;
        _clientRect.Height -= atom.Parent.ClientRect.Y * 2;

        _curRows    = 0;
        _curCols    = 0;

        // To avoid problems with non-freeform containers
        if (_type == Type.Circular &&
            atom.Parent != null && atom.Parent.LayoutType == AtomLayoutType.Fill) {
            _type = Type.Rectangular;
        }
        if (_type == Type.Circular) {
            CalcSnapAngle();
        }
        
        if (_atom.Parent != null)
        {
            Point parentLoc = _atom.Parent.ClientRect.Location;
            // The parent's client origin is mapped to screen coordinates and later used to turn
            // screen positions into the parent-relative BoundingBox.
            PelteMex.Atom.Atom.MapPoint(_atom.Parent, false, null, false, ref parentLoc);
            _parentOfs = parentLoc;
        }
        if (_atom.Parent != null && _atom.Parent.Parent != null)
        {
            Point intersectLoc = _atom.Parent.Parent.ClientRect.Location;
            PelteMex.Atom.Atom.MapPoint(_atom.Parent.Parent, false, null, false, ref intersectLoc);
            _intersectOfs = intersectLoc;
        }
    }
    
    protected void CalcSnapAngle()
    {
        // Snap to the nearest 10 degrees
        _snapAngle = 10;
        _snapAngle = (float)(_snapAngle * (Math.PI / 180.0));
    }

    protected class ArrayItem
    {
        public Point Point;
        public bool Intersects;

        public ArrayItem(Point p, bool intersects)
        {
            Point = p;
            Intersects = intersects;
        }
    }

    protected void DoDone()
    {
        if (_items.Count <= 0) {
            return;
        }
        
        // The original is reselected after a circular spray cleared the selection at the start of
        // the drag.
        if (_type == Type.Circular) {
            _owner.SelectionAdd(_atom, false, true);
        }
        
        for (int i = 0; i < _items.Count; i++) 
        {
            // Each array position gets its own clone of the original, with a validated name.
            PelteMex.Atom.Atom newAtom = 
                (PelteMex.Atom.Atom)_atom.Clone();
            newAtom.ValidateName();

            _owner.AtomAdd(newAtom, _items[i].Point, _atom.Parent,
                           true, true, false);
        }

        _atom.Parent.Invalidate();

        _owner.MakeDirty(_atom);
        _owner.SelectionsUpdate();
        _owner.SelectionChangeNotify();
    }

    protected void CalculatePositions(Point p, bool force)
    {
        // The target point is clamped to the parent's client area, inset by the spacing, so the
        // array can't be dragged past the container's edges.
        if (p.X < _clientRect.X + _spacingX) {
            p.X = _clientRect.X + _spacingX;
        }
        else if (p.X >= _clientRect.Right - _spacingX) {
            p.X = _clientRect.Right - _spacingX;
        }

        if (p.Y < _clientRect.Y + _spacingY) {
            p.Y = _clientRect.Y + _spacingY;
        }
        else if (p.Y >= _clientRect.Bottom - _spacingY) {
            p.Y = _clientRect.Bottom - _spacingY;
        }

        int rows = 0, cols = 0;
        int startX = _atomRect.X;
        int startY = _atomRect.Y;
        
        if (_type == Type.Rectangular)
        {
            int incX = _atomRect.Width + _spacingX;
            int incY = _atomRect.Height + _spacingY;
            
            // A point within half a spacing above the original still counts as a single row, so
            // small upward jitter doesn't add a row.
            if (p.Y < _atomRect.Y - _spacingY / 2)
            {
                // Dragging above the original: the original row plus at least one row above it.
                // The offset of half the spacing moves each new-row threshold to the middle of the
                // gap. For example, with height 40 and spacing 10, incY is 50, and a point 60
                // pixels above the top gives 2 + (60 - 5) / 50 = 3 rows.
                rows = 2 + (_atomRect.Y - (p.Y + _spacingY / 2)) / incY;
                // Shift the grid start upward so that the original row stays the last row and
                // keeps its exact screen position.
                startY = _atomRect.Y - ((rows - 1) * incY);
            }
            else if (p.Y < _atomRect.Y)
            {
                rows = 1;
            }
            else
            {
                // Dragging at or below the original. For example, with height 40 and spacing 10, a
                // point 95 pixels below the top gives 1 + (95 + 5) / 50 = 3 rows.
                rows = 1 + ((p.Y + _spacingY / 2) - _atomRect.Y) / incY;
            }
            
            if (p.X < _atomRect.X - _spacingX / 2)
            {
                // Same rule as for rows, mirrored on the X axis for columns left of the original.
                cols = 2 + (_atomRect.X - (p.X + _spacingX / 2)) / incX;
                startX = _atomRect.X - ((cols - 1) * incX);
            }
            else if (p.X < _atomRect.X)
            {
                cols = 1;
            }
            else
            {
                cols = 1 + ((p.X + _spacingX / 2) - _atomRect.X) / incX;
            }

            // Rebuilding the items and invalidating on every mouse move is skipped unless the grid
            // size changed. Key presses and modifier changes pass force, because spacing or the
            // Shift filter changes the result without changing rows or columns.
            if (!force && rows == _curRows && cols == _curCols) {
                return;
            }

            _curRows = rows;
            _curCols = cols;

            _items.Clear();
            int r = 0, c, x, y = startY;
            while (r < rows)
            {
                c = 0; x = startX;
                while (c < cols)
                {
                    // The cell at the original's own position is the original itself, so it is
                    // never added as a copy.
                    if (x != _atomRect.X || y != _atomRect.Y) 
                    {
                        bool intersects = 
                            _atom.Parent.HitTest(new Rectangle(x - _intersectOfs.X, y - _intersectOfs.Y, 
                                                               _atomRect.Width, _atomRect.Height),
                                                 Capability.HitTestIgnoreSelf | Capability.HitTestAllowHidden,
                                                 true, null) 
                                > 0 ? true : false;

                        // With Shift held, overlapping cells are dropped completely. Otherwise
                        // they are kept and flagged so OnDraw can mark them.
                        if (!(_shiftState && intersects)) {
                            _items.Add(new ArrayItem(new Point(x, y), intersects));
                        }
                    }
                    c ++; x += incX;
                }
                r ++; y += incY;
            }
        }
        else if (_type == Type.Circular)
        {
            // The distance from the original's center to the pointer sets the circle radius. The
            // first copy sits in the pointer's direction.
            int dx = p.X - _atomOrigCenter.X;
            int dy = p.Y - _atomOrigCenter.Y;
            int xOfs = _atomRect.Width / 2;
            int yOfs = _atomRect.Height / 2;

            // Calculate the distance and angle of the first point
            double d = Math.Sqrt(dx * dx + dy * dy);
            double angle = Math.Atan2(dy, dx);
            // The copies are spaced evenly around the full circle. For example, 6 objects are 60
            // degrees (about 1.047 rad) apart.
            double incAngle = (2 * Math.PI) / _circularObjs;

            if (!_ctrlState) {
                // Unless Ctrl is held, the angle is rounded toward zero to a multiple of
                // _snapAngle, which is 10 degrees in radians. For example, 0.30 rad becomes about
                // 0.1745. C# % keeps the sign, so negative angles round toward zero too.
                angle = angle - (angle % _snapAngle);
            }

            _items.Clear();
            for (int i = 0; i < _circularObjs; i ++)
            {
                // Use the original point for the first item
                int x = _atomOrigCenter.X + (int)(d * Math.Cos(angle)) - xOfs;
                int y = _atomOrigCenter.Y + (int)(d * Math.Sin(angle)) - yOfs;

                Rectangle validateRect = 
                    new Rectangle(x, y, _atomRect.Width, _atomRect.Height);
                // Each circle position is forced inside the parent's client area. The saved item
                // uses the validated position, while the first item uses the raw x and y.
                PelteMex.Atom.Atom.ValidateRect(ref validateRect, _clientRect);
                
                Rectangle shiftRect =
                    new Rectangle(validateRect.X - _intersectOfs.X, validateRect.Y - _intersectOfs.Y, 
                                  validateRect.Width, validateRect.Height);
                            
                // The angle is advanced before the continue below, so the first item doesn't stall
                // the sequence.
                angle += incAngle;
                        
                // The first position on the circle is taken by the original atom itself. Its
                // BoundingBox is moved there in parent-client coordinates instead of adding a
                // copy. Cancel restores it from _atomOrigPoint.
                if (i == 0) 
                {
                    Rectangle newRect = _atom.BoundingBox;
                    newRect.X = x - _parentOfs.X;
                    newRect.Y = y - _parentOfs.Y;
                    _atom.BoundingBox = newRect;
                    continue;
                }

                bool intersects = _atom.Parent.HitTest(shiftRect,
                                       Capability.HitTestIgnoreSelf | Capability.HitTestAllowHidden,
                                       true, (checkAtom) => {
                                            return checkAtom != _atom;
                                       })
                            > 0 ? true : false;

                if (!(_shiftState && intersects)) {
                    _items.Add(new ArrayItem(new Point(validateRect.X, validateRect.Y), intersects));
                }
            }
        }

        _atom.Parent.Invalidate();
    }
}

/// <summary>
/// This op allows creation of an Atom or group of Atoms by dragging 
/// on the design area
/// </summary>
public class UiAtomPlacementOp : UiOp
{
    protected const int _minSizeDelta = 3;

    protected ToolItem[]        _toolItemCollection = null;
    protected Point             _startPoint;
    protected bool              _placed;
    protected bool              _sizing;
    protected System.Drawing.Rectangle  _screenRect;
    
    protected IDesignToolProvider    _provider;
    private List<CenteringBin>  _bins;
    private List<CenteringItem> _items;
    private List<MoveOpItem>    _moveItems = null;
    
    protected Point             _mouseOfs;

    /// <summary>
    /// <see cref="Op"/> overrides.  These methods handle a combination
    /// of MouseDown/Move/Up events, and DragEnter/Over/Drop events.
    /// </summary>
    public UiAtomPlacementOp(DesignMode owner, 
                             IDesignToolProvider provider)
    : base(owner)
    {
        _provider      = provider;
        _placed        = false;
        _sizing        = false;

        _bins          = new List<CenteringBin>();
        _items         = new List<CenteringItem>();

        // Used for drag/drop case
        _moveItems     = null;

        // Update the owner's cursor to the new one
        _owner.CursorSet(provider.Cursor);
    }

    public override string Name
    {
        get
        {
            return "New Object";
        }
    }

    public override void OnDraw(Graphics g)
    {
        // In case of drag/drop
        if (_moveItems != null) {
            ImageAttributes atts = UiOp.GhostImageAttributes();
            foreach (MoveOpItem item in _moveItems) {
                item.Draw(g, atts);
            }
        }
    }

    public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
    {
        // Already placed, just ignore
        if (_placed) {
            return OpResult.Continue;
        }

        // This op ignores attempts at multi-select operations, as ctrl-clicks
        // are never intended to add an item to the current selections with this tool.
        _startPoint     = e.Location;
        _placed         = true;
        _owner.SelectionsRemoveAll(true);

        if (!StartPlacement(_startPoint.X, _startPoint.Y, true)) {
            return OpResult.Cancel;
        }
        
        // Show the sizing cursor
        _owner.CursorSet(Cursors.SizeNWSE);
        return OpResult.Continue;
    }

    public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
    {
        // It's a drag/drop so just return
        if (_moveItems != null) {
            return OpResult.Continue;
        }

        // Only initially size if we've moved past the threshold (otherwise, treat the 
        // MouseMove as being a part of a click).
        if (_placed && !_sizing)
        {
            // A move within _minSizeDelta pixels is treated as part of a click and places the tool
            // at its default size.
            if (Math.Abs(e.X - _startPoint.X) > _minSizeDelta || Math.Abs(e.Y - _startPoint.Y) > _minSizeDelta)
            {
                _sizing = true;
                foreach (ToolItem item in _toolItemCollection)
                {
                    if (_screenRect.IsEmpty)
                        _screenRect = item.TargetAtom.BoundingBox;
                    else
                        _screenRect = Rectangle.Union(item.TargetAtom.BoundingBox, _screenRect);
                }
                
                _owner.Invalidate(_owner.PageToScreen(_screenRect));

                foreach (ToolItem item in _toolItemCollection)
                {
    	            // Select the new Atom (so it is shown)
                    _owner.SelectionAdd(item.TargetAtom, true, false, true);
                }

                // Only send select on first expand, since the Op
                // isn't done yet (and might cancel).
                _owner.SelectionChangeNotify();
                
                // Clear the coordinate text so the status bar doesn't
                // display info for the selection being sized.
                _owner.SetCoordinateText(null);

                UiOp.BinSelections(_owner.SelectionList, _bins, _items);

                // While sizing, the start point is moved to the far corner of the placed group's
                // extents, so the drag size is measured from there. OnMouseUp subtracts the same
                // amount back.
                _startPoint.X += _bins[0].ExtentsRect.Width;
                _startPoint.Y += _bins[0].ExtentsRect.Height;

                return OpResult.Continue;
            }
        }
        
        if (_sizing) {
            DoSize(e.Location);
            _owner.SetCoordinateText(null);
        }

        return OpResult.Continue;
    }
    
    public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
    {
        // If this is drag/drop, mouse up means we are inserting the Atoms there
        if (_moveItems != null || !_placed) {
    		return OpResult.Cancel;
        }

        // Restore the cursor
        _owner.CursorSet(Cursors.Default);

        if (_sizing)
        {
            // Undo the corner offset added when sizing began, so _startPoint again matches the
            // placement origin.
            _startPoint.X -= _bins[0].ExtentsRect.Width;
            _startPoint.Y -= _bins[0].ExtentsRect.Height;
        }

        PelteMex.Atom.AtomOpen parent;

        foreach (ToolItem tool in _toolItemCollection)
        {
            // The target atom may be the same as the placement
            // atom. For example, ButtonTool just makes a Button, which
            // is then used as the target atom.
            // SymbolListTool, in contrast, creates a Button, with a Symbol child
            // and the Button is the atom for placement, while the Symbol
            // child is the targetAtom.
            PelteMex.Atom.Atom targetAtom = tool.TargetAtom;

            // ClientRect coordinates, not ScreenRect,
            // since we're about to reinsert this guy.
            Rectangle bounds = targetAtom.BoundingBox;
            
            Point hitPt = new Point(targetAtom.ScreenRect.X, targetAtom.ScreenRect.Y);

            // Prevent a parent from being selected if it is the original design Atom
            // that has spawned this tool, or if it is a child of that design atom.
            // Otherwise, the new Atom would simply get added back to the original design parent.
            // This case would be true if the initial design tool placement overlapped another child
            // of the original design Atom.
            PelteMex.Atom.Atom.AtomCallbackDelegate filterFunc = delegate(PelteMex.Atom.Atom checkAtom) 
            {
                foreach (ToolItem checkTool in _toolItemCollection) 
                {
                    if (checkTool.TargetAtom == checkAtom || 
                        checkAtom.HasAncestor(checkTool.TargetAtom, true)) 
                    {
                        return false;
                    }
                }
                return true;
            };
            
            parent = _owner.HitTestForParent(hitPt, Capability.None, targetAtom, filterFunc) as PelteMex.Atom.AtomOpen;

            bool handled = false;
            PelteMex.Atom.Button parentButton = parent as PelteMex.Atom.Button;
            // A SmartSym dropped onto a speech or group button is routed through
            // ButtonSymbolPlacementOp. That op decides whether to replace, add to, or cancel.
            if (parentButton != null && targetAtom.GetType() == typeof(PelteMex.Atom.SmartSym))
    		{
                if (parentButton.ButtonType == ButtonType.Standard || parentButton.ButtonType == ButtonType.Group)
                {
                    PelteMex.AtlasCore.AppManager.Ops.ButtonSymbolPlacementOp buttonSymbolOp = new PelteMex.AtlasCore.AppManager.Ops.ButtonSymbolPlacementOp(parentButton, (PelteMex.Atom.SmartSym)targetAtom, null);
                    PelteMex.AtlasCore.AppManager.Ops.ButtonPlacementOpResult   buttonSymbolResult = buttonSymbolOp.ExecuteOp();
                    
                    // Replace parent button
                    if (buttonSymbolResult == PelteMex.AtlasCore.AppManager.Ops.ButtonPlacementOpResult.Replace || 
                        buttonSymbolResult == PelteMex.AtlasCore.AppManager.Ops.ButtonPlacementOpResult.AddTo)
                    {
                        AtomInsertPos insertPos = parent.GetInsertPos(_owner.PageToScreen(bounds));
                        parent.InsertAtPos(targetAtom, insertPos, null);
                        
                        // Record a notification on the Button that it needs the symbol
                        targetAtom.ParentSubClassIdChanged();

                        // Select the parent, if it's a stack
                        if (parent.LayoutType == AtomLayoutType.Fill)
                        {
    	                // Select this guy so that the user doesn't think they are
                            // editing the original Atom		
                            _owner.SelectionAdd(parent, false, true);	
                        }
                    }
                    // Cancel this atom
                    else if (buttonSymbolResult == PelteMex.AtlasCore.AppManager.Ops.ButtonPlacementOpResult.Canceled)
                    {
                        // Get rid of the original
                        if (targetAtom.Parent != null)
                            targetAtom.Parent.RemoveChild(targetAtom);

                        return OpResult.Cancel;
                    }

                    handled = true;
                }
            }

            if (!handled && parent != null)
            {
                // ClientRect coordinates, not ScreenRect
                AtomInsertPos insertPos = parent.GetInsertPos(_owner.PageToScreen(bounds));
                parent.InsertAtPos(targetAtom, insertPos, null);
                
                // Record a notification on the Button that it needs the symbol.
                targetAtom.ParentSubClassIdChanged();
               
                // Select the parent, if it's a stack
                if (parent.LayoutType == AtomLayoutType.Fill)
                {
    	            // Select this guy so that the user doesn't think they are
                    // editing the original Atom		
                    _owner.SelectionAdd(parent, false, true);	
                }
            }

            targetAtom.AfterResize();
            
            // Ensure that this Atom has a valid name.
            targetAtom.ValidateName();

            AtomLayoutType parentLayout = AtomLayoutType.FreeForm;
            if (targetAtom.Parent != null)
                parentLayout = targetAtom.Parent.LayoutType;
            
            // In a Fill container the container is selected, because its layout controls the
            // child's bounds.
            _owner.SelectionAdd(parentLayout == AtomLayoutType.Fill ? targetAtom.Parent : targetAtom, true, false, true);

            _owner.MakeDirty(targetAtom);
        }

        _owner.SelectionsUpdate();
        _owner.SelectionChangeNotify();

        // Must be sure to clear, changing tool type won't do it.
        _owner.SetCoordinateText(null);
        
        return OpResult.DoneEdit;
    }

    override public OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
    {
        if (e.KeyCode == Keys.Escape) {
            Cancel(OpCancelReason.EscapePressed);
            return OpResult.Cancel;
        }

        return OpResult.Continue;
    }

    /// <summary>
    /// This op will support drag/drop.
    /// </summary>
    public override bool SupportDragDrop()
    {
        return true;
    }
    
    public override OpResult OnDragEnter(DragEventArgs e, ref Op newOp)
    {
        // If we already got one of these, just continue (no slow start)
        if (_moveItems != null) {
            return OpResult.Continue;
        }

        // Only design tools can be dropped here.
        if (!e.Data.GetDataPresent(typeof(DesignToolType))) {
            return OpResult.Cancel;
        }
        
        if (!StartPlacement(e.X, e.Y, false)) {
            return OpResult.Cancel;
        }
        
        // Create a new list of MoveOp's so we can draw them
        Point p = new Point(e.X, e.Y);
        _moveItems = new List<MoveOpItem>(_toolItemCollection.Length);
        foreach (ToolItem item in _toolItemCollection)
        {
            _moveItems.Add(new MoveOpItem(item.TargetAtom, _owner.PageToScreen(p), false, false, _owner));
        }

        // Ignore selections
        _owner.SelectionsShow(false);
        
        e.Effect = DragDropEffects.Copy;

        return OpResult.Continue;
    }
    
    public override OpResult OnDragOver(DragEventArgs e, ref Op newOp)
    {
        if (!e.Data.GetDataPresent(typeof(DesignToolType)) || 
            _toolItemCollection == null || _toolItemCollection.Length == 0)
        {
            return OpResult.Cancel;
        }
        
        Point p = new Point(e.X, e.Y);
        
        GetMousePoint(ref p);
        
        // Move the new Atoms to the new location
        foreach (MoveOpItem item in _moveItems)
        {
            item.Move(_owner.PageToScreen(p), false, null);
        }

        return OpResult.Continue;
    }
    
    public override OpResult OnDragDrop(DragEventArgs e, ref Op newOp)
    {
        if (!e.Data.GetDataPresent(typeof(DesignToolType)) || 
            _toolItemCollection == null || _toolItemCollection.Length == 0)
        {
            return OpResult.Cancel;
        }

        Point p = new Point(e.X, e.Y);
        
        GetMousePoint(ref p);
        
        // Remove previous selections
        _owner.SelectionsRemoveAll(false, false);
                
        // Move the Atoms to their final location
        foreach (MoveItem item in _moveItems)
        {
            if (item.EndMove(false, false)) {
                item.Atom.ValidateName();
                item.Atom.ParentSubClassIdChanged();
                _owner.MakeDirty(item.Atom);
                
                // Select this guy so that the user doesn't
                // think they are editing the original Atom
                _owner.SelectionAdd(item.CurParent.LayoutType == AtomLayoutType.Fill ? item.CurParent : item.Atom, true, false, true);
            }
        }

        _owner.SelectionChangeNotify();

        // Restore selections
        _owner.SelectionsShow(true);
        
        return OpResult.DoneEdit;
    }
    
    public override OpResult OnDragLeave(EventArgs e, ref Op newOp)
    {
        foreach (MoveOpItem item in _moveItems)
        {
            // Ensure our cancel callback doesn't remove it
            item.OrigParent = null;
            item.CancelMove(false);
        }

        // Get rid of our items - the client will call
        // OnDragDrop or OnDragCancel (depending on what happens)
        _moveItems = null;

        return OpResult.Continue;
    }
    
    override public void Cancel(OpCancelReason reason)
    {
        if (_toolItemCollection == null || _toolItemCollection.Length == 0) {
            return;
        }
        
        if (_moveItems != null) {
            foreach (MoveOpItem item in _moveItems) {
                item.CancelMove(false);
            }
        }
        else if (_placed) {
            _owner.CursorSet(Cursors.Default);

            if (_sizing) 
            {
                foreach(ToolItem item in _toolItemCollection)
                {
                    _owner.SelectionRemove(item.TargetAtom, false, true);
                }

                _owner.SelectionChangeNotify();
            }
            else {
                _owner.Invalidate(_owner.PageToScreen(_screenRect));
            }
        }

        // Get rid of the original, no matter what.
        foreach(ToolItem item in _toolItemCollection)
        {
            // If the atoms already got added, remove it
            item.TargetAtom.Parent = null;
            item.TargetAtom.Dispose();
        }

        // Must be sure to clear, changing tool type won't do it.
        _owner.SetCoordinateText(null);
    }

// Protected Methods ==========================================================

    private bool StartPlacement(int x, int y, bool normalizeItems)
    {
        // Get the tool atoms
        _toolItemCollection = _provider.GetToolAtoms();
        
        // If no tool atoms, we can't work
        if (_toolItemCollection == null || _toolItemCollection.Length == 0)
        {
            return false;
        }

        // Set the initial point
        _startPoint = new Point(x, y);

        // Save the initial mouse ofs so we can maintain it relative to the
        // original atoms.
        _mouseOfs   = _toolItemCollection[0].TargetAtom.ScreenRect.Location;
        if (_owner.DesignMngr.GridSnap)
        {
            int gridSize = _owner.DesignMngr.GridSize;
            int sizeDelta = gridSize / 2;
            // A grid-aligned offset from the first atom's position to the nearest grid line,
            // rounded half up. For example, with grid 10 and X = 37, this gives 40 - 37 = 3.
            _mouseOfs.X = ((_mouseOfs.X + sizeDelta) / gridSize) * gridSize - _mouseOfs.X;
            _mouseOfs.Y = ((_mouseOfs.Y + sizeDelta) / gridSize) * gridSize - _mouseOfs.Y;
        }

        int minX = 0, minY = 0;

        // Only a click placement shifts the group so that its most negative offset lands at the
        // pointer. A drag-drop keeps the raw offsets.
        if (normalizeItems)
        {
            // Need to 'normalize' position info from tools
            // This means set the bounds to the min x/y tool offset.
            foreach (ToolItem item in _toolItemCollection)
            {
                // If AtomOffset is zero, this will be fine
                int itemX = item.TargetAtom.BoundingBox.X + item.AtomOffset.X;
                int itemY = item.TargetAtom.BoundingBox.Y + item.AtomOffset.Y;
                
                // minX and minY start at 0, so only negative offsets shift the group. Positive
                // offsets leave it unchanged.
                if (itemX < minX)
                    minX = itemX;
                
                if (itemY < minY)
                    minY = itemY;
            }
        }

        foreach (ToolItem item in _toolItemCollection)
        {
            // Use the current value for the base of the Atom bounding box
            System.Drawing.Rectangle bounds = item.TargetAtom.BoundingBox;
            bounds.X = x + item.AtomOffset.X - minX;
            bounds.Y = y + item.AtomOffset.Y - minY;

            if (_owner.DesignMngr.GridSnap) 
            {
                // Grid snapping rounds toward zero. For example, with grid 10, X = 37 becomes 30.
                bounds.X -= bounds.X % _owner.DesignMngr.GridSize;
                bounds.Y -= bounds.Y % _owner.DesignMngr.GridSize;
            }

            // Set the Atom's location to the start position
            item.TargetAtom.BoundingBox = bounds;

            // Add it to the current page temporarily
            item.TargetAtom.Parent = _owner.Owner.MainWindow.CurrentPage;
        }

        return true;
    }
    
    private void GetMousePoint(ref Point p)
    {
        if (_owner.DesignMngr.GridSnap)
        {
            int gridSize = _owner.DesignMngr.GridSize;
            Point delta = new Point(p.X - _startPoint.X, p.Y - _startPoint.Y);
            // The movement from the start point snaps down to a whole number of grid cells, then
            // the saved grid offset is added. For example, with grid 10, a start of 100, p.X = 127
            // and offset 3, the result is 123.
            p.X -= delta.X % gridSize;
            p.Y -= delta.Y % gridSize;
            p.X += _mouseOfs.X;
            p.Y += _mouseOfs.Y;
        }
    }

    protected void DoSize(Point p)
    {
        if (_toolItemCollection == null || _toolItemCollection.Length == 0) {
            return;
        }

        Point size = new Point(p.X - _startPoint.X, p.Y - _startPoint.Y);
        if (_owner.DesignMngr.GridSnap) 
        {
            // The drag size snaps toward zero to whole grid cells.
            size.X -= size.X % _owner.DesignMngr.GridSize;
            size.Y -= size.Y % _owner.DesignMngr.GridSize;
        }

        bool noIntersections = 
            (Control.ModifierKeys & Keys.Shift) == 0 ? false : true;

        // Ctrl resizes each item on its own. Without it, the binned group resizes together. Shift
        // blocks overlaps in both modes.
        if ((Control.ModifierKeys & Keys.Control) != 0) {
            UiOp.FreeResizeCenteringItems(_items, size, ResizeMode.ResizeSE, noIntersections);
        }
        else
        {
            UiOp.GroupResizeCenteringItems(_bins, _items, size, ResizeMode.ResizeSE, noIntersections);
        }

        // Notify the selection that it has changed so it can be moved
        _owner.SelectionsUpdate();
    }    
}

/// <summary>
/// This op removes all children of the selection (if possible).
/// </summary>
public class ClearContentsOp : Op
{
    public override string Name { get { return "Clear Contents"; } }

    public ClearContentsOp(DesignMode owner)
    : base(owner)
    {
    }

    public override OpResult Execute()
    {
        if (_owner == null) {
            return OpResult.Cancel;
        }
        
        foreach (DesignSelection selection in _owner.SelectionList)
        {
            PelteMex.Atom.AtomOpen open = selection.Atom as PelteMex.Atom.AtomOpen;

            if (open != null) {
                // Only open containers have children to remove. Other selected atoms are skipped.
                open.RemoveChildren(true);
                open.Invalidate();
                _owner.MakeDirty(open);
            }
        }

        // Notify that some aspect of the selection changed shape
        _owner.SelectionChangeNotify();

        return OpResult.DoneEdit;
    }
}

}
