/*
 * Declares the contract that editing tools use to call back into the control hosting them, and the
 * enums naming those tools and their choices. Through it a tool can invalidate regions, change the
 * cursor, take mouse capture, convert between screen and layer coordinates, switch tools and
 * record undo points.
 */
namespace SymbolEditor
{
    /// <summary>
    /// ToolType ties this contract to the tool enum below, as the argument to SelectTool and
    /// OnToolStatusChanged.
    /// </summary>
    public interface IToolOwner
    {
        void Invalidate(System.Drawing.Rectangle rect);
        void SetCursor(System.Windows.Forms.Cursor cursor);
        void SetCapture(bool capture);
        bool HasCapture();

        // Metrics, conversion
        System.Drawing.Rectangle GetLayerScreenBounds();
        System.Drawing.Rectangle ScreenToLayer(System.Drawing.Rectangle rect);
        float GetLayerScale();
        System.Drawing.Point QuantizePointToLayer(System.Drawing.Point p);

        // Tools
        void SelectTool(ToolType type);

        // Undo
        void WorkLayerCommit();
        void SetUndoPoint(string name);

        // General update of UI elements (e.g. undo/redo)
        void OnToolStatusChanged(ToolType type);
    }

    public enum FlipType
    {
        LeftRight,
        UpDown
    }

    public enum NeedsWorkLayer
    {
        No,
        Yes,
        Temp,
    }

    public enum RotateType
    {
        CW,
        CCW
    }

    // Shape drawing types
    public enum ShapeType 
    {
        Rectangle,
        RoundRect,
        Ellipse,
        FreeForm
    };

    public enum ToolPropertyGroup
    {
        Brush,
        Shape,
        Color,
        Settings
    }
    
    public enum ToolPropertyType
    {
        Color,
        Strength,
        Brush,
        Shape,
        FreeformShape,
        Radius,
        Continuous,
        Generic
    }
    
    public enum ToolType
    {
        Draw,
        Erase,
        Shape,
        ShapeErase,
        Fill,
        FillErase,
        Marquee,
        /// <summary>
        /// This is the last member, so its value equals the count of the tools before it (7), and
        /// it can size per-tool arrays or bound loops.
        /// </summary>
        MAX_TOOL_TYPE
    }
}
