/*
 * Property editor controls for a symbol editor: pickers for a shape type, a brush type and a
 * color, plus a track bar that paints its own thumb and a lazily built brush table. Each picker
 * lays out fixed-size PickerItem cells in its constructor. Attach and RefreshValue read the
 * starting value from a PropertyCollection without raising an event. A user choice is reported
 * through OnPropertyValueChanged only when it differs from the held value, and _invalidateOnSelect
 * decides whether that report carries PropertyEditorChangeFlag.Refresh. BrushMngr supplies the
 * brush images that the brush picker measures and draws.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Native;
using PelteMex.WinControls;
using WinControls = PelteMex.WinControls;
using ZenreNix.SliderBar;

namespace SymbolEditor
{
  /// <summary>
  /// Grid picker holding one cell per ShapeType value, with FreeForm left out unless a subclass
  /// turns on AllowFreeForm.
  /// </summary>
  public class ShapePropertyEditor : SymEdPropertyEditor
  {
    /// <summary>
    /// Index of the single property this editor reads from and writes to the PropertyCollection.
    /// </summary>
    public const int ShapePropId = 0;

    protected class ShapeItem : PickerItem
    {
      public ShapeType Type;

      public ShapeItem(string name, Rectangle rect, ShapeType type)
        : base(name, rect)
      {
        Type = type;
      }

      /// <summary>
      /// Draws the shape in black inside the cell, shrunk by 2 pixels on each side so neighbouring
      /// shapes do not touch. The red selection border uses the unshrunk Rect so it frames the
      /// whole cell. The caller's smoothing mode is saved and put back so later drawing on the same
      /// Graphics is unaffected.
      /// </summary>
      public override void Draw(Graphics g, bool isCurItem)
      {
        SmoothingMode smoothMode = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.HighQuality;
        Rectangle rect = Rect;

        rect.Inflate(-2, -2);

        if (Type == ShapeType.Rectangle)
        {
          g.FillRectangle(Brushes.Black, rect.X, rect.Y, rect.Width, rect.Height);
        }
        else if (Type == ShapeType.RoundRect)
        {
          // Corner radius is a quarter of the shrunk height, so a 23-pixel-high cell gets a radius
          // of 5 (integer division).
          Util.FillRoundRect(g, rect.X, rect.Y, rect.Width-1, rect.Height-1, rect.Height/4, Color.Black);
        }
        else if (Type == ShapeType.Ellipse)
        {
          g.FillEllipse(Brushes.Black, rect.X, rect.Y, rect.Width-1, rect.Height-1);
        }
        else if (Type == ShapeType.FreeForm)
        {
          // The freeform icon is stretched from its full pixel size to fill the shrunk cell.
          g.DrawImage(Properties.Resources.freeform, rect, new Rectangle(0, 0, 
            Properties.Resources.freeform.Width, Properties.Resources.freeform.Height), 
            GraphicsUnit.Pixel);
        }

        if (isCurItem)
          g.DrawRectangle(Pens.Red, Rect.X, Rect.Y, Rect.Width-1, Rect.Height-1);

        g.SmoothingMode = smoothMode;
      }
    }

    private ShapeType _curValue;
    /// <summary>
    /// When true, a user selection is reported with the Refresh flag instead of None; only read
    /// inside SelectValue, so subclasses may set it after the base constructor has run.
    /// </summary>
    protected bool _invalidateOnSelect = false;

    /// <summary>
    /// Called from the base constructor; C# dispatches virtual calls to the derived override even
    /// during base construction, so an override must return a constant and not rely on fields set
    /// in a derived constructor.
    /// </summary>
    protected virtual bool AllowFreeForm { get { return false; } }

    /// <summary>
    /// Lays out 27-pixel cells with 2-pixel gaps left to right and wraps when a cell would pass
    /// _controlW. With a _controlW of 100, cells start at x = 0, 29 and 58; the next at 87 would
    /// end at 114, so it moves to a new row at y = 29. Height starts at one row (29) and grows by
    /// 29 per wrap.
    /// </summary>
    public ShapePropertyEditor()
    {
      int size = 27;
      int margin = 2;

      int x = 0;
      int y = 0;
      int height = 0;

      Rectangle rect = new Rectangle(x, y, size, size);
      height += (size + margin);

      foreach (ShapeType s in Enum.GetValues(typeof(ShapeType)))
      {
        if (s == ShapeType.FreeForm && !AllowFreeForm)
          continue;

        // The wrap test runs before the add, so a cell is never placed past the right edge unless
        // it is the first in its row.
        if (rect.Right > _controlW)
        {
          rect.X = x;
          rect.Y += size + margin;
          height += size + margin;
        }

        _items.Add(new ShapeItem(Enum.GetName(typeof(ShapeType), s), rect, s));
        rect.X += size + margin;
      }

      this.Size = new Size(_controlW, height);
    }

    public override Control Attach(PropertyCollection propertyCollection, string displayName)
    {
      SetCurValue(propertyCollection);
      return this;
    }
    public override void RefreshValue(PropertyCollection propertyCollection)
    {
      SetCurValue(propertyCollection);
    }
    public override Size SetControlSize(int availableWidth)
    {
      return this.Size;
    }
    /// <summary>
    /// Drives the red border in ShapeItem.Draw: only the cell whose Type equals _curValue counts as
    /// selected.
    /// </summary>
    protected override bool IsSelectedItem(PickerItem item)
    {
      return ((ShapeItem)item).Type == _curValue;
    }
    protected override void OnItemSelected(PickerItem item)
    {
      SelectValue(((ShapeItem)item).Type);
    }
    protected override void OnItemChanged(PickerItem item)
    {
    }
    /// <summary>
    /// Ignores a click on the already selected shape, so no duplicate change notification is sent.
    /// </summary>
    private void SelectValue(ShapeType type)
    {
      if (type != _curValue)
      {
        _curValue = type;
        SetControlValue(_curValue);
        this.OnPropertyValueChanged(this, ShapePropId, _curValue, 
          (_invalidateOnSelect ? PropertyEditorChangeFlag.Refresh : 
          PropertyEditorChangeFlag.None));
      }
    }
    /// <summary>
    /// Loads the stored value without notifying; a missing (null) value falls back to Rectangle. A
    /// non-null value must be a boxed ShapeType or the cast throws.
    /// </summary>
    private void SetCurValue(PropertyCollection propertyCollection)
    {
      ShapeType value = ShapeType.Rectangle;

      object propValue = propertyCollection.CurrentValue(ShapePropId);

      if (propValue != null)
        value = (ShapeType)propValue;

      _curValue = value;
      SetControlValue(_curValue);
    }
    private void SetControlValue(ShapeType type)
    {
    }
  }
  /// <summary>
  /// Shape picker whose selections are reported with the Refresh flag.
  /// </summary>
  public class InvalidatingShapePropertyEditor : ShapePropertyEditor
  {
    public InvalidatingShapePropertyEditor()
    {
      _invalidateOnSelect = true;
    }
  }
  /// <summary>
  /// Refreshing shape picker that also offers the FreeForm cell.
  /// </summary>
  public class InvalidatingFreeformShapePropertyEditor : InvalidatingShapePropertyEditor
  {
    protected override bool AllowFreeForm { get { return true; } }    

    public InvalidatingFreeformShapePropertyEditor() { }
  }
  /// <summary>
  /// Grid picker with one cell per BrushMngr.Type below MAX_BRUSH_TYPE, each showing that brush's
  /// image.
  /// </summary>
  public class BrushPropertyEditor : SymEdPropertyEditor
  {
    public const int BrushPropId = 0;

    protected class BrushItem : PickerItem
    {
      public BrushMngr.Type Type;
      Rectangle _displayRect;

      public BrushItem(string name, Rectangle rect, Rectangle displayRect, BrushMngr.Type type)
        : base(name, rect)
      {
        _displayRect = displayRect;
        Type = type;
      }

      /// <summary>
      /// The brush image is drawn into the cell inset by one pixel on each side, using image
      /// attributes built from black; the red border marks the current brush.
      /// </summary>
      public override void Draw(Graphics g, bool isCurItem)
      {
        ImgBrush brush = BrushMngr.GetBrush(Type);
        System.Drawing.Imaging.ImageAttributes attr = Util.CreateImgAttr(System.Drawing.Color.Black);

        Util.DrawImage(g, brush.Image, Rect.X + 1, Rect.Y + 1, Rect.Width - 2, Rect.Height - 2, true, false, attr);

        if (isCurItem)
          g.DrawRectangle(Pens.Red, Rect.X, Rect.Y, Rect.Width - 1, Rect.Height - 1);
      }
    }

    private BrushMngr.Type _curValue;
    bool _invalidateOnSelect = false;

    /// <summary>
    /// Same 27-pixel, 2-pixel-gap wrapping layout as the shape picker, with a display size worked
    /// out for every brush image.
    /// </summary>
    public BrushPropertyEditor()
    {
      int size = 27;
      int margin = 2;

      int x = 0;
      int y = 0;
      int height = 0;

      Rectangle rect = new Rectangle(x, y, size, size);
      height += (size + margin);


      // Determine the min/max image - ratios are scaled to the -button- size
      int minImg = Int32.MaxValue;
      int maxImg = 0;

      // Collects the smallest and largest dimension over both width and height of every brush;
      // with the table in BrushMngr this gives minImg = 1 and maxImg = 40.
      for (int s = 0; s < (int)BrushMngr.Type.MAX_BRUSH_TYPE; s++)
      {
        ImgBrush curBrush = BrushMngr.GetBrush((BrushMngr.Type)s);
        if (curBrush.Width < minImg)
          minImg = curBrush.Width;
        if (curBrush.Height < minImg)
          minImg = curBrush.Height;
        if (curBrush.Width > maxImg)
          maxImg = curBrush.Width;
        if (curBrush.Height > maxImg)
          maxImg = curBrush.Height;
      }
      // Maps the range minImg..maxImg onto minImg..size. With 1 and 40 and size 27 the factor is
      // 26 / 39, about 0.667.
      float imgScale = (size - (float)minImg) / (maxImg - (float)minImg);

      for (int s = 0; s < (int)BrushMngr.Type.MAX_BRUSH_TYPE; s++)
      {
        if (rect.Right > _controlW)
        {
          rect.X = x;
          rect.Y += size + margin;
          height += size + margin;
        }

        ImgBrush curBrush = BrushMngr.GetBrush((BrushMngr.Type)s);
        // Uses the larger side of the brush. Traced with the numbers above: 40 maps to 27 (the
        // full cell), 20 maps to 13 and 10 maps to 7 after truncation.
        int displayWidth = (int)((Math.Max(curBrush.Width, curBrush.Height) - minImg) * imgScale + minImg);

        // Centers the square in the cell; a display width of 7 in a 27-pixel cell is offset by 10
        // on both axes.
        Rectangle displayRect = new Rectangle(rect.X + (rect.Width - displayWidth) / 2, rect.Y + (rect.Height - displayWidth) / 2, displayWidth, displayWidth);

        _items.Add(new BrushItem(curBrush.Name, rect, displayRect, (BrushMngr.Type)s));

        rect.X += size + margin;
      }

      this.Size = new Size(_controlW, height);
    }

    public override Control Attach(PropertyCollection propertyCollection, string displayName)
    {
      SetCurValue(propertyCollection);
      return this;
    }
    public override void RefreshValue(PropertyCollection propertyCollection)
    {
      SetCurValue(propertyCollection);
    }
    public override Size SetControlSize(int availableWidth)
    {
      return this.Size;
    }
    protected override bool IsSelectedItem(PickerItem item)
    {
      return ((BrushItem)item).Type == _curValue;
    }
    protected override void OnItemSelected(PickerItem item)
    {
      SelectValue(((BrushItem)item).Type);
    }
    protected override void OnItemChanged(PickerItem item)
    {
    }
    private void SelectValue(BrushMngr.Type type)
    {
      if (type != _curValue)
      {
        _curValue = type;
        SetControlValue(_curValue);
        this.OnPropertyValueChanged(this, BrushPropId, _curValue,
          (_invalidateOnSelect ? PropertyEditorChangeFlag.Refresh : PropertyEditorChangeFlag.None));
      }
    }
    /// <summary>
    /// Loads the stored brush without notifying. When the value is null, MAX_BRUSH_TYPE is used; no
    /// cell has that type, so no cell is drawn as selected.
    /// </summary>
    private void SetCurValue(PropertyCollection propertyCollection)
    {
      BrushMngr.Type value = BrushMngr.Type.MAX_BRUSH_TYPE;

      object propValue = propertyCollection.CurrentValue(BrushPropId);

      if (propValue != null)
        value = (BrushMngr.Type)propValue;

      _curValue = value;
      SetControlValue(_curValue);
    }
    private void SetControlValue(BrushMngr.Type type)
    {
    }
  }
  /// <summary>
  /// Color picker built from a fixed palette, four RGBA sliders, a preview swatch, a text readout
  /// and an eyedropper that picks colors from the screen.
  /// </summary>
  public class ColorPropertyEditor : SymEdPropertyEditor
  {
    public const int ColorPropId = 0;

    protected class ColorItem : PickerItem
    {
      public Color Color;

      public ColorItem(string name, Rectangle rect, Color color)
        : base(name, rect)
      {
        Color = color;
      }

      /// <summary>
      /// Fills the cell with its color and outlines it in light gray; the selection state is not
      /// shown here.
      /// </summary>
      public override void Draw(Graphics g, bool isCurItem)
      {
        Pen pen = new Pen(Color.FromArgb(255, 197, 197, 197));

        g.FillRectangle(new SolidBrush(Color), Rect);
        g.DrawRectangle(pen, Rect);
      }

      /// <summary>
      /// Hover feedback: a red outer and white inner outline, or a plain redraw when the highlight
      /// is removed.
      /// </summary>
      public override void Highlight(Graphics g, bool highlight, bool isCurItem)
      {
        if (highlight)
        {
          Rectangle rect = this.Rect;

          g.DrawRectangle(new Pen(Color.Red), rect);
          rect.Inflate(-1, -1);
          g.DrawRectangle(new Pen(Color.White), rect);
        }
        else
          Draw(g, isCurItem);
      }
    }

    /// <summary>
    /// Button that cannot take focus, so pressing it leaves keyboard focus where it was.
    /// </summary>
    private class NoFocusButton : Button
    {
      public NoFocusButton()
      {
        SetStyle(ControlStyles.Selectable, false);
      }
    }

    bool _invalidateOnSelect = false;

    Color _curValue;

    /// <summary>
    /// Tiled checkerboard painted under the preview color so transparency is visible.
    /// </summary>
    TextureBrush _previewBkgBrush;

    ZenreNix.SliderBar.MACTrackBar _rSlider;
    ZenreNix.SliderBar.MACTrackBar _gSlider;
    ZenreNix.SliderBar.MACTrackBar _bSlider;
    ZenreNix.SliderBar.MACTrackBar _aSlider;

    Label _rLabel;
    Label _gLabel;
    Label _bLabel;
    Label _aLabel;

    Label _rgbaLabel;

    Button _eyeDropperBtn;
    /// <summary>
    /// Color held when the eyedropper started; restored while the cursor is outside
    /// _eyeDropperBounds.
    /// </summary>
    Color _eyeDropperClr;
    /// <summary>
    /// Bounds of the top-level ancestor, compared against the cursor's screen position.
    /// </summary>
    Rectangle _eyeDropperBounds;
    
    CustomCursor _eyeDropperCursor;
    /// <summary>
    /// True from the eyedropper click until the next mouse press; it reroutes mouse moves and
    /// presses.
    /// </summary>
    bool _inEyeDropper;

    Rectangle _previewRect;

    /// <summary>
    /// Builds everything top to bottom and sums the height: the basic row (10) and 13 shade rows
    /// (130) give 140, then a 2 margin, four 20-pixel sliders (80), another 2, the 37-pixel preview
    /// row and a final 2, for a 160 by 263 control.
    /// </summary>
    public ColorPropertyEditor()
    {
      int margin = 2;

      // Create clear pattern bkg
      {
        // One 16 by 16 tile of four 8-pixel squares, white and light gray alternating.
        Bitmap bitmap = new Bitmap(16, 16);
        
        Graphics graphics = Graphics.FromImage(bitmap);
        
        graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, 8, 8));
        graphics.FillRectangle(Brushes.LightGray, new Rectangle(8, 0, 8, 8));
        graphics.FillRectangle(Brushes.LightGray, new Rectangle(0, 8, 8, 8));
        graphics.FillRectangle(Brushes.White, new Rectangle(8, 8, 8, 8));
        
        graphics.Dispose();

        _previewBkgBrush = new TextureBrush(bitmap);
      }
      
      // Create color items
      { 
        int size = 10;
        
        int x = 0;
        int y = 0;
        int height = 0;

        // Sixteen 10-pixel cells per row; every row below holds exactly 16 cells, so no wrapping
        // is needed.
        int width = size * 16;

        Rectangle rect = new Rectangle(x, y, size, size);

        Color[] colors = new Color[]
        {
          Color.Black,
          Color.DarkRed,
          Color.DarkGreen,
          Color.FromArgb(128, 128, 0),
          Color.DarkBlue,
          Color.DarkMagenta,
          Color.DarkCyan,
          Color.FromArgb(192, 192, 192),
          Color.Gray,
          Color.Red,
          Color.Green,
          Color.Yellow,
          Color.Blue,
          Color.Magenta,
          Color.Cyan,
          Color.White
        };

        rect.X = x;

        for (int s = 0; s < colors.Length; s++)
        {
          _items.Add(new ColorItem(ColorString(colors[s]), rect, colors[s]));
          rect.X += size;
        }
        rect.Y += size;
        height += size;

        Color[] moreColors = new Color[]
        {
          Color.FromArgb(128, 128, 128),
          Color.FromArgb(255, 0, 0),
          Color.FromArgb(255, 128, 0),
          Color.FromArgb(255, 255, 0),
          Color.FromArgb(128, 255, 0),
          Color.FromArgb(0, 255, 0),
          Color.FromArgb(0, 255, 128),
          Color.FromArgb(0, 255, 255),
          Color.FromArgb(0, 128, 255),
          Color.FromArgb(0, 0, 255),
          Color.FromArgb(128, 0, 255),
          Color.FromArgb(255, 0, 255),
          Color.FromArgb(255, 0, 128)
        };

        // Each base color becomes a row of 16: seven darker shades, the color itself, then eight
        // lighter shades, all sharing its hue and saturation.
        for (int s = 0; s < moreColors.Length; s++)
        {
          ColorHSL hsl = new ColorHSL(moreColors[s]);
          float baseLum = hsl.L;

          rect.X = x;
          // Darker shades use lightness baseLum times 1/8 up to 7/8, skipping black; for a base
          // lightness of 0.5 that is 0.0625 through 0.4375.
          float stepSize = baseLum / 8;
          float lumSize = stepSize;
          for (int m = 0; m < 7; m++)
          {
            hsl.L = lumSize;
            lumSize += stepSize;
            Color brighterColor = hsl.ToColor();
            _items.Add(new ColorItem(ColorString(brighterColor), rect, brighterColor));
            rect.X += size;
          }

          _items.Add(new ColorItem(ColorString(moreColors[s]), rect, moreColors[s]));
          rect.X += size;

          // Lighter shades step a ninth of the remaining way to 1 and stop after eight, skipping
          // white; from 0.5 they run 0.556 through 0.944.
          stepSize = (1 - baseLum) / 9;
          lumSize = baseLum + stepSize;
          for (int m = 0; m < 8; m++)
          {
            hsl.L = lumSize;
            lumSize += stepSize;
            Color brighterColor = hsl.ToColor();
            _items.Add(new ColorItem(ColorString(brighterColor), rect, brighterColor));
            rect.X += size;
          }
          rect.Y += size;
          height += size;
        }
        height += margin;

        // Each slider row is 160 wide: a 135-pixel slider and a 25-pixel value label.
        int sliderHeight = 20;

        CreateSlider(out _rSlider, out _rLabel, 0, height, width, sliderHeight, Color.Red);
        _rSlider.Scroll += new EventHandler(slider_Scroll);
        height += sliderHeight;

        CreateSlider(out _gSlider, out _gLabel, 0, height, width, sliderHeight, Color.Green);
        _gSlider.Scroll += new EventHandler(slider_Scroll);
        height += sliderHeight;

        CreateSlider(out _bSlider, out _bLabel, 0, height, width, sliderHeight, Color.Blue);
        _bSlider.Scroll += new EventHandler(slider_Scroll);
        height += sliderHeight;

        CreateSlider(out _aSlider, out _aLabel, 0, height, width, sliderHeight, Color.Gray);
        _aSlider.Scroll += new EventHandler(slider_Scroll);
        height += sliderHeight;
        height += margin;

        // The square preview starts 2 pixels from the left; the RGBA readout sits right of it and
        // the eyedropper button is a 37-pixel square 2 pixels inside the right edge.
        int previewHeight = 37;
        _previewRect = new Rectangle(2, height, previewHeight, previewHeight);
        height += previewHeight;

        _rgbaLabel = new Label();
        _rgbaLabel.TextAlign = ContentAlignment.TopLeft;
        _rgbaLabel.BackColor = SymEdPropertyEditor.BgColor;
        _rgbaLabel.Font = new Font(Font.FontFamily, 6.0f);
        _rgbaLabel.Parent = this;
        _rgbaLabel.Bounds = new Rectangle(_previewRect.Right + margin, _previewRect.Y, 40, _previewRect.Height);

        _eyeDropperBtn = new NoFocusButton();
        _eyeDropperBtn.Bounds = new Rectangle(width - (_previewRect.Height + margin), _previewRect.Y, _previewRect.Height, _previewRect.Height);
        _eyeDropperBtn.Click += new EventHandler(_eyeDropper_Click);
        _eyeDropperBtn.Image = Properties.Resources.eyedropper;
        _eyeDropperBtn.Parent = this;

        _eyeDropperCursor = new CustomCursor();
        _eyeDropperCursor.Create(Properties.Resources.eyedropper, 1, 16);

        height += margin;

        this.Size = new Size(width, height);
      }
    }

    /// <summary>
    /// Enters eyedropper mode. The top-level ancestor's Bounds are used because a top-level
    /// window's Bounds are in screen coordinates, the same space as Cursor.Position. Capturing the
    /// mouse keeps move and press messages coming to this control when the cursor is outside it.
    /// </summary>
    private void _eyeDropper_Click(object sender, EventArgs e)
    {
      Control screenCt = null;
      for (Control control = this.Parent; control != null; control = control.Parent)
        screenCt = control;
      _eyeDropperBounds = screenCt == null ? Rectangle.Empty : screenCt.Bounds;

      _inEyeDropper = true;
      _eyeDropperClr = _curValue;
      this.Cursor = _eyeDropperCursor.Cursor;
      Capture = true;
    }
    /// <summary>
    /// In eyedropper mode the press ends the mode, releases capture and keeps the color under the
    /// cursor, or reverts to the saved color if the cursor is outside the window.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (!_inEyeDropper)
      {
        base.OnMouseDown(e);
        return;
      }

      _inEyeDropper = false;
      Capture = false;
      this.Cursor = Cursors.Arrow;

      Point screenPt = Cursor.Position;
      if (_eyeDropperBounds.Contains(screenPt))
        SelectValue(Util.GetColorAt(Cursor.Position));
      else
        SelectValue(_eyeDropperClr);
    }
    /// <summary>
    /// Gives a live preview while the eyedropper is active; each move with a new color sends a
    /// change notification, and leaving the window reverts to the saved color.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!_inEyeDropper)
      {
        base.OnMouseMove(e);
        return;
      }

      Point screenPt = Cursor.Position;
      if (_eyeDropperBounds.Contains(screenPt))
        SelectValue(Util.GetColorAt(Cursor.Position));
      else
        SelectValue(_eyeDropperClr);
    }

    public override Control Attach(PropertyCollection propertyCollection, string displayName)
    {
      SetCurValue(propertyCollection);
      return this;
    }
    public override void RefreshValue(PropertyCollection propertyCollection)
    {
      SetCurValue(propertyCollection);
    }
    public override Size SetControlSize(int availableWidth)
    {
      return this.Size;
    }
    /// <summary>
    /// Palette cells carry only RGB meaning; the current alpha slider value is kept so picking a
    /// swatch does not reset transparency.
    /// </summary>
    protected override void OnItemSelected(PickerItem item)
    {
      SelectValue(Color.FromArgb(_aSlider.Value, ((ColorItem)item).Color));
    }
    protected override void OnItemChanged(PickerItem item)
    {
    }
    /// <summary>
    /// Draws the preview after the base paint: a black 1-pixel frame, then the checkerboard and the
    /// current color inside it, inset by 2.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      Rectangle rect = _previewRect;

      e.Graphics.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);

      rect.Inflate(-2, -2);

      e.Graphics.FillRectangle(_previewBkgBrush, rect);
      e.Graphics.FillRectangle(new SolidBrush(_curValue), rect);
    }
    /// <summary>
    /// Any slider move rebuilds the color from all four sliders.
    /// </summary>
    private void slider_Scroll(object sender, EventArgs e)
    {
      SelectValue(Color.FromArgb(_aSlider.Value, _rSlider.Value, _gSlider.Value, _bSlider.Value));
    }
    private string ColorString(Color color)
    {
      return string.Format("R={0} G={1} B={2}", 
        color.R, color.G, color.B);
    }
    /// <summary>
    /// System.Drawing.Color equality also compares whether a color is named, so a named palette
    /// color and the same ARGB built from the sliders count as different and still send a
    /// notification.
    /// </summary>
    private void SelectValue(Color color)
    {
      if (color != _curValue)
      {
        _curValue = color;
        SetControlValue(_curValue);
        this.OnPropertyValueChanged(this, ColorPropId, _curValue,
          (_invalidateOnSelect ? PropertyEditorChangeFlag.Refresh : PropertyEditorChangeFlag.None));
      }
    }
    /// <summary>
    /// Loads the stored color without notifying, falling back to white when the value is null.
    /// </summary>
    private void SetCurValue(PropertyCollection propertyCollection)
    {
      Color value = Color.White;

      object propValue = propertyCollection.CurrentValue(ColorPropId);

      if (propValue != null)
        value = (Color)propValue;

      _curValue = value;
      SetControlValue(_curValue);
    }
    /// <summary>
    /// Pushes each channel (0 to 255, matching the slider range) into its slider and label, and
    /// writes the four-line readout.
    /// </summary>
    private void SetControlValue(Color color)
    {
      _rSlider.Value = color.R;
      _rLabel.Text = color.R.ToString();
      _gSlider.Value = color.G;
      _gLabel.Text = color.G.ToString();
      _bSlider.Value = color.B;
      _bLabel.Text = color.B.ToString();
      _aSlider.Value = color.A;
      _aLabel.Text = color.A.ToString();

      _rgbaLabel.Text = string.Format("R: {0}\nG: {1}\nB: {2}\nA: {3}", _curValue.R, _curValue.G, _curValue.B, _curValue.A);
    }

    /// <summary>
    /// Places a 0 to 255 slider and its value label in one row; the tracker is half the row height,
    /// 10 by 10 for a 20-pixel row.
    /// </summary>
    private void CreateSlider(out MACTrackBar slider, out Label label, int x, int y, int width, int height, Color color)
    {
      int labelWidth = 25;
      int sliderWidth = width - labelWidth;

      slider = new MACTrackBar();
      slider.AutoSize = false;
      slider.Orientation = System.Windows.Forms.Orientation.Horizontal;
      slider.BorderStyle = ZenreNix.SliderBar.MACBorderStyle.None;
      slider.TextTickStyle = System.Windows.Forms.TickStyle.None;
      slider.TickStyle = System.Windows.Forms.TickStyle.None;
      slider.TrackerColor = color;
      slider.TrackerSize = new System.Drawing.Size(height / 2, height / 2);
      slider.Minimum = 0;
      slider.Maximum = 255;
      slider.SmallChange = 1;
      slider.LargeChange = 16;
      slider.Parent = this;
      slider.Bounds = new System.Drawing.Rectangle(x, y, sliderWidth, height);
      slider.Selectable = false;

      label = new Label();
      label.TextAlign = ContentAlignment.MiddleLeft;
      label.BackColor = SymEdPropertyEditor.BgColor;
      label.Font = new Font(Font.FontFamily, 8.0f);
      label.Parent = this;
      label.Bounds = new Rectangle(x + sliderWidth, y, labelWidth, height);
    }
  }
  /// <summary>
  /// Track bar that lets the native control draw the track and then paints its own thumb with a
  /// colored dot.
  /// </summary>
  public class ColorTrackBar : TrackBar
  {
    public Color Color { get; set; }

    public ColorTrackBar()
    {
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }
    /// <summary>
    /// Turns user painting off and calls Refresh so the native control paints itself, reads the
    /// thumb rectangle with TBM_GETTHUMBRECT, draws a button over it, then turns user painting back
    /// on.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      SetStyle(ControlStyles.UserPaint, false);
      Refresh();

      NativeMethods.RECT r = new NativeMethods.RECT();
      NativeMethods.SendMessage(Handle, NativeMethods.TBM_GETTHUMBRECT, IntPtr.Zero, ref r);
      Rectangle rect = new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);

      ControlPaint.DrawButton(e.Graphics, rect, ButtonState.Normal);

      // Determine inner ellipse
      int dim = Math.Min(rect.Width, rect.Height) - 4;
      rect.X += (rect.Width - dim) / 2;
      rect.Y += (rect.Height - dim) / 2;
      rect.Width = dim;
      rect.Height = dim;

      rect.X--;
      rect.Y--;
      rect.Width++;
      rect.Height++;

      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      e.Graphics.FillEllipse(new SolidBrush(Color), rect);
      e.Graphics.SmoothingMode = SmoothingMode.None;

      SetStyle(ControlStyles.UserPaint, true);
    }
  }
  /// <summary>
  /// Static table of brush images indexed by Type.
  /// </summary>
  public class BrushMngr
  {
    /// <summary>
    /// Values run 0 to 9; MAX_BRUSH_TYPE is the count, not a brush, and passing it to GetBrush
    /// indexes past the list and throws.
    /// </summary>
    public enum Type
    {
      Point = 0,
      Square_5,
      Square_10,
      Square_20,
      Square_40,
      Round_5,
      Round_10,
      Round_15,
      Round_20,
      Round_40,
      MAX_BRUSH_TYPE,
    }

    static List<ImgBrush> _brushes;

    /// <summary>
    /// Builds the table on first use, then returns the brush at the enum's integer position.
    /// </summary>
    public static ImgBrush GetBrush(Type type)
    {
      if (_brushes == null)
        CreateBrushes();
      return _brushes[(int)type];
    }
    /// <summary>
    /// Returns at once if the table already exists. The Add order must match the Type order, since
    /// GetBrush looks brushes up by position.
    /// </summary>
    public static void CreateBrushes()
    {
      if (_brushes != null)
        return;

      _brushes = new List<ImgBrush>((int)Type.MAX_BRUSH_TYPE);

      _brushes.Add(new ImgBrush("Point",    ImgBrush.Shape.Square,  1,  1, 0.0f));
      _brushes.Add(new ImgBrush("Square 5", ImgBrush.Shape.Square,  5,  5, 0.0f));
      _brushes.Add(new ImgBrush("Square 10",ImgBrush.Shape.Square, 10, 10, 0.0f));
      _brushes.Add(new ImgBrush("Square 20",ImgBrush.Shape.Square, 20, 20, 0.0f));
      _brushes.Add(new ImgBrush("Square 40",ImgBrush.Shape.Square, 40, 40, 0.0f));
      _brushes.Add(new ImgBrush("Round 5",  ImgBrush.Shape.Round,   5,  5, 0.0f));
      _brushes.Add(new ImgBrush("Round 10", ImgBrush.Shape.Round,  10, 10, 0.0f));
      _brushes.Add(new ImgBrush("Round 15", ImgBrush.Shape.Round,  15, 15, 0.0f));
      _brushes.Add(new ImgBrush("Round 20", ImgBrush.Shape.Round,  20, 20, 0.0f));
      _brushes.Add(new ImgBrush("Round 40", ImgBrush.Shape.Round,  40, 40, 0.0f));
    }
  }
}
