/*
 * Declares the contract between a hosting control and the elements it hosts, plus scroll
 * directions, corner sides and tab button styles. The host exposes scrolling, invalidation, focus,
 * capture, coordinate mapping, cursor and drag and drop. Each hosted element gets a host
 * reference, bounds, an offset and a scroll position, and has drawing, focus, mouse, key and drag
 * events forwarded to its On methods.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    public enum ScrollDirection
    {
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// The members from Invalidate on, except ScrollSize, match Control members by signature, so a
    /// Control subclass satisfies them with the members it inherits.
    /// </summary>
    public interface IControlHost
    {
        System.Windows.Forms.Control WinControl { get; }
        Point ScrollPosition { get; set; }
        bool CanScroll( ScrollDirection dir );

        /// <summary>
        /// Takes the scroll bar's position, its range, its step and its page size.
        /// </summary>
        void SetHScroll(int nVal, int nMin, int nMax, int nIncrement, 
                        int nPageSize );

        void SetVScroll(int nVal, int nMin, int nMax, int nIncrement, 
                        int nPageSize );

        void EnableScroll( bool horizontal, bool vertival );
        /// <summary>
        /// Reports through out parameters which of the two scroll bars are enabled.
        /// </summary>
        void IsScrollEnabled( out bool horizontal, out bool vertival );
        void Invalidate();
        void Invalidate( System.Drawing.Rectangle rect );
        System.Drawing.Graphics CreateGraphics();
        System.Windows.Forms.Control.ControlCollection Controls { get; }
        System.Drawing.Rectangle Bounds { get; set; }
        bool Focus();
        bool Focused { get; }
        bool Capture { get; set; }
        System.Drawing.Point PointToClient( System.Drawing.Point p );
        System.Drawing.Point PointToScreen( System.Drawing.Point p );
        System.IAsyncResult BeginInvoke( System.Delegate method );
        System.Windows.Forms.Cursor Cursor { get; set; }
        System.Drawing.Size ScrollSize { get; set; }
        bool AllowDrop { get; set; }
        System.Windows.Forms.DragDropEffects DoDragDrop(Object data, System.Windows.Forms.DragDropEffects allowedEffects);
    }

    /// <summary>
    /// Each On method matches a Control event of the same name. OnMouseLeave takes no arguments,
    /// and OnDragLeave takes only an EventArgs.
    /// </summary>
    public interface IHostedControl
    {
        IControlHost ControlHost { get; set; }
        
        Rectangle BoundingBox { get; set; }
        void SetOffset( int ofsX, int ofsY );

        void OnEnabled( bool enabled );
        bool OnFocus( bool bFocus );
        /// <summary>
        /// Takes the drawing surface and an integer scale.
        /// </summary>
        void OnDraw( Graphics g, int scale );

        Point ScrollPosition { get; set; }

        // Mouse events
        void OnMouseEnter( MouseEventArgs e );
        void OnMouseDown( MouseEventArgs e );
        void OnMouseMove( MouseEventArgs e );
        void OnMouseUp( MouseEventArgs e );
        void OnMouseDoubleClick( MouseEventArgs e );
        void OnMouseWheel( MouseEventArgs e );
        void OnMouseLeave();

        // key events
        void OnKeyDown( KeyEventArgs e );
        void OnKeyUp( KeyEventArgs e );
        void OnKeyPress( KeyPressEventArgs e );

        // drag and drop events
        void OnDragEnter( DragEventArgs e );
        void OnDragOver( DragEventArgs e );
        void OnDragDrop( DragEventArgs e );
        void OnDragLeave( EventArgs e );
        void OnQueryContinueDrag( QueryContinueDragEventArgs e );
        void OnGiveFeedback( GiveFeedbackEventArgs e );
        DragDropEffects DoDragDrop(Object data, DragDropEffects allowedEffects);
    }

    public enum RoundRectLocation
    {
        All, Top, Bottom, Left, Right
    }

    public enum DvTabButtonStyle
    {
        Normal,
        Close,
        ContextMenu
    }
}
