/*
 * Draws a graduated ruler strip in a Windows Forms control, with tick marks and numeric labels in
 * the unit chosen by ScaleMode. RecalcScaleAndSpacing turns that unit, Dpi and ZoomFactor into a
 * units-per-pixel scale and picks a set of tick intervals. DrawControl renders the background,
 * ticks, labels and border into a cached bitmap. That bitmap is rebuilt only after
 * RecalcScaleAndSpacing, a color, font or border setter, or Refresh clears it. Each paint copies
 * the bitmap and, when mouse tracking is on, draws a position line over it, so mouse movement only
 * invalidates without redrawing the ticks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PelteMex.Core;

namespace PelteMex
{
	/// <summary>
	/// A ruler is a control that simulates a graduated ruler on the scree
	/// for measuring items drawn on the screen.  Does not do actual coordinate
	/// mapping - only visual ruler marks.  Actually does a fair amount of that,
	/// but could and maybe should handle it all.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Ruler),"Ruler.bmp")]
	public class Ruler : UserControl
	{
		/// <summary>
		/// Carries the new unit to ScaleModeChanged handlers; the ScaleMode setter creates it after
		/// the scale has been recalculated.
		/// </summary>
		public class ScaleModeChangedEventArgs : EventArgs
		{
			public UnitType Mode;
			public ScaleModeChangedEventArgs(UnitType Mode)
			{
				this.Mode = Mode;
			}
		}
		public delegate void ScaleModeChangedEvent(object sender, ScaleModeChangedEventArgs e);
		public event ScaleModeChangedEvent ScaleModeChanged;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Cached picture of everything except the tracking line; setting it to null makes the next
		/// DrawControl rebuild it.
		/// </summary>
		private Bitmap _Bitmap;
		/// <summary>
		/// Candidate tick sets for decimal units. Each row lists intervals in ruler units from the
		/// widest, which is labeled, to the finest. Rows run from fine to coarse, so
		/// RecalcScaleAndSpacing can take the first that fits the current scale.
		/// </summary>
		static float [][] tenthsSpacing = {
											  new float [] { 1.0f, 0.5f, 0.1f },
											  new float [] { 2.0f, 1.0f, 0.2f },
											  new float [] { 5.0f, 1.0f },
											  new float [] { 10.0f, 5.0f, 1.0f },
											  new float [] { 20.0f, 10.0f, 2.0f },
											  new float [] { 50.0f, 10.0f },
											  new float [] { 100.0f, 50.0f, 10.0f },
											  new float [] { 200.0f, 100.0f, 20.0f },
											  new float [] { 500.0f, 100.0f },
											  new float [] { 1000.0f, 500.0f, 100.0f }
										  };
		// binary scale based on inches
		static float [][] binarySpacing = {
											  new float [] { 1.0f, 0.5f, 0.25f, 0.125f, 0.0625f },
											  new float [] { 1.0f, 0.5f, 0.25f, 0.125f },
											  new float [] { 1.0f, 0.5f, 0.25f },
											  new float [] { 2.0f, 1.0f, 0.2f },
											  new float [] { 5.0f, 1.0f },
											  new float [] { 10.0f, 5.0f, 1.0f },
											  new float [] { 20.0f, 10.0f, 2.0f },
											  new float [] { 50.0f, 10.0f },
											  new float [] { 100.0f, 50.0f, 10.0f },
											  new float [] { 200.0f, 100.0f, 20.0f },
											  new float [] { 500.0f, 100.0f },
											  new float [] { 1000.0f, 500.0f, 100.0f }
										  };
		/// <summary>
		/// Ruler units per screen pixel, 1/(zoom × pixels per unit); dividing a distance in units
		/// by it gives pixels.
		/// </summary>
		float _realScale;
		/// <summary>
		/// Row chosen from one of the spacing tables; index 0 is the labeled interval and is drawn
		/// longest.
		/// </summary>
		float [] tickSpacing;
		bool _bMouseTrackingOn;

		/// <summary>
		/// Pixel position of the tracking line along the ruler's axis, set by OnMouseMove or
		/// UpdateTrackLine.
		/// </summary>
		int _iMousePosition;
		RulerOrientation _Orientation;
		double _StartValue;
		UnitType _ScaleMode;
		float _zoomFactor;
		float _Dpi;
		private SolidBrush _foreColorBrush;
		private Pen _foreColorPen;
		private Color _foreHighlightColor;
		private Pen _foreHighlightColorPen;
		private SolidBrush _foreHighlightColorBrush;
		Border3DStyle _i3DBorderStyle = Border3DStyle.Etched;
		Color _backGradientColor = Color.White;
		Color _mouseTrackColor;
		Pen _mouseTrackColorPen;

		/// <summary>
		/// Fields are set before RecalcScaleAndSpacing so the first scale is 96 dpi inches at 100%.
		/// The color setters that follow create the pens and brushes that Line, DrawValue and the
		/// tracking line use. BackColor goes straight to the base property because the cache is
		/// still empty.
		/// </summary>
		public Ruler()
		{
			_ScaleMode = UnitType.Inches;
			_zoomFactor = 1.0F;
			_Dpi = 96.0F;
			_StartValue = 0;
			RecalcScaleAndSpacing ();

			base.BackColor = Color.White;
			this.ForeColor = Color.Black;
			this.ForeHightlightColor = SystemColors.ControlLight;
			this.MouseTrackColor = SystemColors.ControlDark;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Name = "RulerControl";
			this.SetStyle (ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// Update the mouse pointer position indicator line.
		/// </summary>
		/// <param name="e"></param>
		public bool UpdateTrackLine (System.Windows.Forms.MouseEventArgs e)
		{
			// When tracking is off, nothing is stored or repainted, and false tells the caller the
			// event was ignored.
			if (_bMouseTrackingOn == false) {
				return false;
			}
			int MousePosition = (_Orientation == RulerOrientation.Horizontal) ? e.X : e.Y;
			// The axis coordinate is multiplied by ZoomFactor, and StartValue in pixels
			// (StartValue/_realScale) is subtracted. Example: 96 dpi inches, zoom 1, StartValue 1
			// and a mouse at 150 give 150 − 96 = 54.
			this._iMousePosition = (int)(MousePosition * _zoomFactor - (StartValue / _realScale));
			Invalidate();
			return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Methods and Events

		/// <summary>
		/// Ruler Control is being resized.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// After a resize the old bitmap is the wrong size; RecalcScaleAndSpacing also clears
			// the cache.
			RecalcScaleAndSpacing ();
			Invalidate();
		}

		/// <summary>
		/// Refresh the control to make sure we really repaint.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			// base.Refresh paints with the existing bitmap; clearing it and invalidating again
			// makes a second paint rebuild it from the current settings.
			_Bitmap = null;
			Invalidate();
		}

		/// <summary>
		/// Don't do anything on the background encase the control is aware of being
		/// in the background.  This would keep that from gittering.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Paint the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DrawControl (e.Graphics);
		}

		/// <summary>
		/// Mouse moved over control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Stores the raw client coordinate on every move, even with tracking off; the line is
			// drawn only when MouseTrackingOn is true.
			this._iMousePosition = (_Orientation == RulerOrientation.Horizontal) ? e.X : e.Y;
			Invalidate();
			base.OnMouseMove(e);
		}

		/// <summary>
		/// The Scale Mode has been changed.
		/// </summary>
		/// <param name="e"></param>
		protected void OnScaleModeChanged(ScaleModeChangedEventArgs e)
		{
			if (ScaleModeChanged != null) {
				ScaleModeChanged (this, e);
			}
		}

		// Properties

		/// <summary>
		/// What magnification level should we show.  0.25 = 25%.
		/// Defaults to 100%.
		/// </summary>
		public float ZoomFactor
		{
			get
			{
				return _zoomFactor;
			}
			set
			{
				// Changing zoom, Dpi or StartValue clears the cached bitmap through
				// RecalcScaleAndSpacing, so ticks are redrawn at the new scale.
				_zoomFactor = value;
				RecalcScaleAndSpacing ();
				Invalidate ();
			}
		}

		/// <summary>
		/// Resolution of sceen.  Doesn't include zoom factor.
		/// </summary>
		public float Dpi
		{
			get
			{
				return _Dpi;
			}
			set
			{
				_Dpi = value;
				RecalcScaleAndSpacing ();
				Invalidate();
			}
		}

		/// <summary>
		/// Ruler orientation
		/// </summary>
		[	
		Category("Ruler"),
		Description("Horizontal or vertical layout")
		]
		public RulerOrientation Orientation
		{
			get
			{
				return _Orientation;
			}
			set
			{
				_Orientation = value;
			}
		}

		/// <summary>
		/// Shoud we track the mouse?..
		/// </summary>
		[	
		Category("Ruler"),
		Description("TRUE if a line is displayed to track the current position of the mouse and events are generated as the mouse moves.")
		]
		public bool MouseTrackingOn
		{
			get
			{
				return _bMouseTrackingOn;
			}
			set
			{
				_bMouseTrackingOn = value;
				// Only invalidates, because the tracking line is drawn over the cached bitmap and
				// the ticks need no rebuild.
				Invalidate();
			}
		}

		/// <summary>
		/// Start offset of the ruler in ruler units.  Useful for creaping ruler effect.
		/// </summary>
		[	
		Category("Ruler"),
		Description("A value from which the ruler marking should be shown.  Default is zero.")
		]
		public double StartValue
		{
			get
			{
				return _StartValue;
			}
			set
			{
				_StartValue = value;
				RecalcScaleAndSpacing ();
				Invalidate();
			}
		}

		/// <summary>
		/// What value to use for the smallest division on the ruler.
		/// </summary>
		[
		Category("Ruler"),
		Description("The scale to use")
		]
		public UnitType ScaleMode
		{
			get
			{
				return _ScaleMode;
			}
			set
			{
				// Setting the current mode again returns here, so ScaleModeChanged fires only for
				// an actual change.
				if (value == _ScaleMode) {
					return;
				}
				_ScaleMode = value;

				RecalcScaleAndSpacing ();
				Invalidate ();
				// The event is raised after the new spacing is in place, so handlers that read the
				// control see the new scale.
				ScaleModeChangedEventArgs e = new ScaleModeChangedEventArgs (value);
				OnScaleModeChanged (e);
			}
		}

		/// <summary>
		/// Set the font color for the scale.
		/// </summary>
		[
		Description("The font used to display the division number")
		]
		public override Font Font {
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				_Bitmap = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Ruler foreground color.
		/// </summary>
		[
		DefaultValue(typeof(Color), "ControlDarkDark"),
		Description("The color used to lines and numbers on the ruler")
		]
		public override Color ForeColor {
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				// Old GDI objects are disposed before they are replaced; Line and DrawValue read
				// these fields on every bitmap rebuild.
				if (_foreColorBrush != null) {
					_foreColorBrush.Dispose ();
				}
				if (_foreColorPen != null) {
					_foreColorPen.Dispose ();
				}
				_foreColorBrush = new SolidBrush (ForeColor);
				_foreColorPen = new Pen (ForeColor);
				_Bitmap = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Ruler accent color
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "ControlLight"),
		Description("The accent color used for lines on the ruler")
		]
		public Color ForeHightlightColor {
			get
			{
				return _foreHighlightColor;
			}
			set
			{
				_foreHighlightColor = value;
				if (_foreHighlightColorBrush != null) {
					_foreHighlightColorBrush.Dispose ();
				}
				if (_foreHighlightColorPen != null) {
					_foreHighlightColorPen.Dispose ();
				}
				_foreHighlightColorBrush = new SolidBrush (_foreHighlightColor);
				_foreHighlightColorPen = new Pen (_foreHighlightColor);
				_Bitmap = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Ruler BackColor.
		/// </summary>
		[DefaultValue(typeof(Color), "White"),
		Description("The color used to paint the background of the ruler")
		]
		public override Color BackColor {
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				_Bitmap = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Ruler BackGradientColor.
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "White"),
		Description("The color used to paint the background gradient of the ruler")
		]
		public Color BackGradientColor {
			get
			{
				return _backGradientColor;
			}
			set
			{
				this._backGradientColor = value;
				_Bitmap = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Ruler mouse tracking color.
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "Black"),
		Description("The color used for mouse tracking on the ruler")
		]
		public Color MouseTrackColor {
			get
			{
				return _mouseTrackColor;
			}
			set
			{
				_mouseTrackColor = value;
				// Changing the track color only repaints; this pen is used after the cached bitmap
				// is copied.
				if (_mouseTrackColorPen != null) {
					_mouseTrackColorPen.Dispose ();
				}
				_mouseTrackColorPen = new Pen (_mouseTrackColor);
				Invalidate();
			}
		}

		/// <summary>
		/// Border Style
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(typeof(Border3DStyle), "Etched"),
		Description("The border style use the Windows.Forms.Border3DStyle type")
		]
		public Border3DStyle Border3DStyle {
			get
			{
				return this._i3DBorderStyle;
			}
			set
			{
				this._i3DBorderStyle = value;
				_Bitmap = null;
				Invalidate();
			}
		}

		// Support functions

		private void RecalcScaleAndSpacing ()
		{
			// Clearing the cache first means each caller's following Invalidate redraws the ticks
			// with the new spacing.
			_Bitmap = null;
			float ConvertScale = 1;
			// ConvertScale is screen pixels per unit at 100% zoom; a UnitType not listed here
			// keeps 1, like pixels.
			switch (_ScaleMode) {
				case UnitType.Points:
					ConvertScale = _Dpi/72F;
					break;
				case UnitType.Pixels:
					ConvertScale = 1;
					break;
				case UnitType.Centimeters:
					ConvertScale = _Dpi/2.54F;
					break;
				case UnitType.Inches:
					ConvertScale = _Dpi;
					break;
				case UnitType.Millimeters:
					ConvertScale = _Dpi/25.4F;
					break;
			}
			// Example: centimeters at 96 dpi and zoom 1 give ConvertScale ≈ 37.8 and _realScale ≈
			// 0.0265 cm per pixel.
			_realScale = 1/(_zoomFactor*ConvertScale);
			float [][] ValidSpacing;
			if (_ScaleMode == UnitType.Inches) {
				ValidSpacing = binarySpacing;
			} else {
				ValidSpacing = tenthsSpacing;
			}
			this.tickSpacing = null;
			// Takes the first row whose widest interval spans more than 40 pixels and whose finest
			// spans more than 2. In the centimeter example, {1,0.5,0.1} fails at 37.8 pixels,
			// while {2,1,0.2} gives 75.6 and 7.6 pixels and is chosen. Inches at 96 dpi pick the
			// first binary row, with 96 and 6 pixels.
			foreach (float [] TestTickSpacing in ValidSpacing) {
				float smallest = TestTickSpacing [0]/_realScale;
				float largest = TestTickSpacing [TestTickSpacing.Length - 1]/_realScale;
				if (smallest > 40 && largest > 2) {
					this.tickSpacing = TestTickSpacing;
					break;
				}
			}
			// When no row fits, the last row of the table, which has the widest intervals, is
			// used.
			if (this.tickSpacing == null) {
				tickSpacing = ValidSpacing [ValidSpacing.Length - 1];  // take smalled
			}
		}

		// Painting Methods

		private void DrawControl (Graphics graphics)
		{
			Graphics	bmgraphics = null;
			// The bitmap is rebuilt only when it has been cleared and the control has a positive
			// size. A zero-size control skips to the copy step, which returns without drawing.
			if ((_Bitmap == null) && (this.Width > 0) && (this.Height > 0)) {
				_Bitmap = new Bitmap(this.Width, this.Height);
				bmgraphics = Graphics.FromImage (_Bitmap);
				try {
					Rectangle r = new Rectangle (0,0,_Bitmap.Width, _Bitmap.Height);

					// The gradient runs across the ruler's thickness, not along its length.
					if (BackColor != this.BackGradientColor) {
						System.Drawing.Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(r, BackColor, BackGradientColor, _Orientation == RulerOrientation.Vertical ? System.Drawing.Drawing2D.LinearGradientMode.Horizontal : System.Drawing.Drawing2D.LinearGradientMode.Vertical);
						bmgraphics.FillRectangle (b, r);
					} else {
						bmgraphics.FillRectangle (new SolidBrush(BackColor), 0, 0, _Bitmap.Width,_Bitmap.Height);
					}
	
					// Levels are drawn from the finest (last index) down to index 0, so longer
					// ticks are drawn over shorter ones at shared positions.
					for (int i = tickSpacing.Length-1; i >= 0; i--) {
						float height = getTickHeight (i, tickSpacing.Length, _Orientation == RulerOrientation.Vertical ? _Bitmap.Width : _Bitmap.Height);

						// Index of the first multiple of the interval at or after StartValue. For
						// example, StartValue 1.3 with interval 1 gives 2, drawn at (2 −
						// 1.3)/_realScale, which is 67.2 pixels at 96 dpi inches.
						int startIndex = (int)System.Math.Ceiling (StartValue/tickSpacing [i]);

						for (;;++startIndex) {
							float offset = (startIndex * tickSpacing [i] - (float)StartValue)/_realScale;
							// Skips ticks that would fall before the start of the ruler.
							if (offset < 0) continue;

							// Only the widest interval is labeled, with its value truncated to an
							// integer.
							if (i == 0) {
								DrawValue (bmgraphics, (int)(startIndex * tickSpacing [i]), offset);
							}
 
							if (_Orientation == RulerOrientation.Vertical) {
								// Stops once a tick lies past the far edge; each tick is drawn
								// from the bottom or right edge inward by its length.
								if (offset > _Bitmap.Height) break;
								Line (bmgraphics, _Bitmap.Width-1, offset, _Bitmap.Width-height-1, offset);
							} else {
								if (offset > _Bitmap.Width) break;
								Line (bmgraphics, offset, _Bitmap.Height -1, offset, _Bitmap.Height - height -1);
							}
						}
					}
					if (_i3DBorderStyle != Border3DStyle.Flat)
						ControlPaint.DrawBorder3D(bmgraphics, this.ClientRectangle, _i3DBorderStyle);
				}
				catch (Exception) 
				{
				}
				finally {
					// The bitmap Graphics is disposed even after a drawing error. Errors are
					// swallowed, so the cache keeps whatever was drawn before the error.
					bmgraphics.Dispose ();
				}
			}

			// Paint the _Bitmap object, which is a picture of the drawn _Control

			bmgraphics = graphics;
			if (_Bitmap == null) {
				return;
			}
			try {
				// Drawn unscaled at the origin because the bitmap was created at the control's
				// size.
				bmgraphics.DrawImageUnscaled (_Bitmap, 0, 0);
				if (_bMouseTrackingOn == true) {
					int borderOffset = 0;
					// These border styles take two pixels per side, so the tracking line is inset
					// to stay inside the border.
					if (_i3DBorderStyle==Border3DStyle.Sunken ||
						_i3DBorderStyle==Border3DStyle.Bump ||
						_i3DBorderStyle==Border3DStyle.Etched ||
						_i3DBorderStyle==Border3DStyle.Raised)
						borderOffset = 2;
					if (this._Orientation == RulerOrientation.Vertical)
                        bmgraphics.DrawLine(_mouseTrackColorPen,borderOffset,_iMousePosition,this.Width-(borderOffset+1),_iMousePosition);
					else
                        bmgraphics.DrawLine(_mouseTrackColorPen,_iMousePosition,borderOffset,_iMousePosition,this.Height-(borderOffset+1));
				}
			}
			catch (Exception) 
			{
			}
		}
		private void Line (Graphics g, float x1, float y1, float x2, float y2)
		{
			// Draws the tick in ForeColor; when the highlight color differs, a second line is
			// drawn one pixel further along the ruler's axis as an accent.
			g.DrawLine (this._foreColorPen, x1, y1, x2, y2);
			if (this.ForeHightlightColor != this.ForeColor) {
				if (_Orientation == RulerOrientation.Horizontal) {
					g.DrawLine (this._foreHighlightColorPen, x1+1, y1, x2+1, y2);
				} else {
					g.DrawLine (this._foreHighlightColorPen, x1, y1+1, x2, y2+1);
				}
			}
		}

		private float getTickHeight (int i, int nTicks, int height)
		{
			// Returns the tick length across the ruler for level i of nTicks. Level 0 spans the
			// full thickness, and a two-level row gives its fine ticks a third. Otherwise the
			// length is height/(i+1) − 1, so at 24 pixels a three-level row gets 24, 11 and 7.
			if (i == 0) {
				return height;
			}
			if (nTicks == 2) {
				return ((float)height)/3 - 1;
			}
			return ((float)height)/(i+1) - 1;
		}

		private void DrawValue (Graphics g, int value, float pos)
		{
			StringFormat sf = new StringFormat (StringFormatFlags.MeasureTrailingSpaces);
			if (_Orientation == RulerOrientation.Vertical) {
				sf.FormatFlags |= StringFormatFlags.DirectionVertical;
			}
			// The label is measured so that it ends at the tick: to the left of it on a horizontal
			// ruler, above it on a vertical one.
			SizeF sizeValue = g.MeasureString (value.ToString(), Font, 1000, sf);
			PointF loc;
			if (_Orientation == RulerOrientation.Horizontal) {
				// A label that would start before the ruler edge, or whose tick is past the far
				// edge, is skipped, so a label at position 0 is never drawn.
				if (pos - sizeValue.Width < 0) {
					return;
				}
				if (pos > this.Width) {
					return;
				}
				loc = new PointF (pos - sizeValue.Width, 1);
			} else {
				if (pos - sizeValue.Height < 0) {
					return;
				}
				if (pos > this.Height) {
					return;
				}
				loc = new PointF (-3, pos - sizeValue.Height);
			}
			// The highlight copy is drawn first, offset one pixel right and down, so the ForeColor
			// text sits on top of it.
			if (this.ForeHightlightColor != this.ForeColor) {
				g.DrawString (value.ToString(), Font, this._foreHighlightColorBrush, loc.X+1, loc.Y+1, sf);
			}
			g.DrawString (value.ToString(), Font, this._foreColorBrush, loc, sf);
		}
		
	}
}
