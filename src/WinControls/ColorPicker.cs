/*
 * A modal dialog that lets the user build an ARGB color from a hue strip, an intensity slider, an
 * opacity slider, three per-channel sliders and a list of named colors, with a preview drawn over
 * a checkerboard. The base channels live in _r, _g and _b, alpha in _a and the intensity setting
 * in _i, while _color holds the displayed result. SetColor loads a starting color and the Color
 * property reads the result back. Slider moves made by the user go through the Scroll handlers and
 * UpdateColor. While the form changes its own controls it sets _inInit, so the combo handler
 * ignores the selection changes that causes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PelteMex.Native;
namespace PelteMex.WinControls
{
    public partial class ColorPicker : System.Windows.Forms.Form
    {
        #region Constants

        /// <summary>
        /// First combo entry; SetComboText selects it whenever the color is edited by hand rather
        /// than picked by name.
        /// </summary>
        private const string CUSTOM_COLOR_TEXT = "(custom)";

        #endregion

        #region Private Members

        /// <summary>
        /// The color currently shown and returned: the base channels with the intensity offset
        /// applied, at alpha _a.
        /// </summary>
        private Color    _color = new Color();

        private TextureBrush    _previewBkgBrush = null;

        // high precision values
        private int _r;
        private int _g;
        private int _b;
        private int _a;
        /// <summary>
        /// Mirrors the intensity bar, 0 to 510, where 255 is neutral; CalcIntensityClr adds _i -
        /// 255 to each base channel.
        /// </summary>
        private int _i;

        /// <summary>
        /// The hue resource scaled to the _hue client size, so SetHue can use a mouse position
        /// directly as a pixel position.
        /// </summary>
        private Bitmap _hueImage = null;

        /// <summary>
        /// Starts true so nothing reacts during construction; the combo handler returns early while
        /// it is set.
        /// </summary>
        private bool _inInit = true;

		private System.Windows.Forms.PictureBox _preview;
		private System.Windows.Forms.PictureBox _hue;
		private System.Windows.Forms.Label _hueLabel;
		private System.Windows.Forms.Label _intensityLabel;
		private System.Windows.Forms.Label _opacityLabel;
		private System.Windows.Forms.TrackBar _intensity;
		private System.Windows.Forms.TrackBar _opacity;
		private PelteMex.WinControls.ColorTrackBar _red;
		private PelteMex.WinControls.ColorTrackBar _green;
		private PelteMex.WinControls.ColorTrackBar _blue;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.TextBox _redEdit;
        private System.Windows.Forms.TextBox _greenEdit;
        private System.Windows.Forms.TextBox _blueEdit;
        private System.Windows.Forms.TextBox _intensityText;
        private System.Windows.Forms.TextBox _opacityText;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox _colorsCombo;
        private System.Windows.Forms.Label label1;
                
        #endregion

        #region Public Properties

        public Color Color
        {
            get { return _color; }
            // Setting goes through SetColor so the sliders and text boxes follow; reading returns
            // _color as last computed.
            set { SetColor(value); }
        }

        #endregion

        #region Constructor

        public ColorPicker()
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // These colors fill the thumb ellipse that ColorTrackBar paints, tagging each bar with
            // its channel.
            _red.Color = Color.Red;
            _green.Color = Color.Green;
            _blue.Color = Color.Blue;

            // The custom entry takes index 0, so the named colors follow it in the list.
            _colorsCombo.Items.Add(CUSTOM_COLOR_TEXT);
            foreach (string colorName in ColorNameArray.Names)
            {
                _colorsCombo.Items.Add(colorName);
            }

            // setup hue image
            Rectangle hueImageRect = _hue.ClientRectangle;
            Image colorHueImage = Resources.color_hue;
            // Drawing the resource once at control size gives one pixel per client point, which
            // GetPixel in SetHue relies on.
            _hueImage = new Bitmap(hueImageRect.Width, hueImageRect.Height);
            Graphics hueGraphics = Graphics.FromImage(_hueImage);
            hueGraphics.DrawImage(colorHueImage, new Rectangle(0, 0, hueImageRect.Width, hueImageRect.Height));
            hueGraphics.Dispose();
            _hue.Image = _hueImage;

            // setup preview bkg bitmap
            Bitmap previewBkgBmp = new System.Drawing.Bitmap(16, 16);
            // A 16x16 tile of four 8x8 squares, white and light gray on the diagonals; tiled
            // behind the preview, it shows through a transparent color.
            Graphics previewBkgGraphics = Graphics.FromImage(previewBkgBmp);
            previewBkgGraphics.FillRectangle(Brushes.White, new Rectangle(0, 0, 8, 8));
            previewBkgGraphics.FillRectangle(Brushes.LightGray, new Rectangle(8, 0, 8, 8));
            previewBkgGraphics.FillRectangle(Brushes.LightGray, new Rectangle(0, 8, 8, 8));
            previewBkgGraphics.FillRectangle(Brushes.White, new Rectangle(8, 8, 8, 8));
            previewBkgGraphics.Dispose();
            _previewBkgBrush = new TextureBrush(previewBkgBmp, WrapMode.Tile);

            // From here on the combo handler may react to selections.
            _inInit = false;

        }

        #endregion

        #region Private Methods
 
        /// <summary>
        /// Loads a starting color: the channels and alpha come from it, intensity goes back to
        /// neutral 255, and then every slider and text box is brought in line.
        /// </summary>
        private void SetColor( Color color)
        {
            _inInit = true;

            _color = color;

            _r = _color.R;
            _g = _color.G;
            _b = _color.B;
            _a = _color.A;
            _i = 255;

            UpdateRbgSliders();

            // have to simulate setting these values back to the 
            // defaults when we just loaded the dialog - 
            // we need to do this so the edit boxes set to the 
            // correct values
            bool nofix = ( _opacity.Value == _a );
            _opacity.Value = _a;
            if (nofix)
            {
                _opacity_ValueChanged(this, EventArgs.Empty);
            }

            // Intensity 255 makes CalcIntensityClr apply a zero offset, which rebuilds _color from
            // _r, _g, _b and _a and repaints the preview.
            bool nofix2 = ( _intensity.Value == _i );
            _intensity.Value = _i;
            if (nofix2)
            {
                _intensity_ValueChanged(this, EventArgs.Empty);
            }

            _inInit = false;
        }

        /// <summary>
        /// Applies the intensity offset without changing the base channels, so the intensity bar
        /// can move back and forth around one color. Example: _r 200, _g 100, _b 0 with _i 355
        /// gives 300, 200, 100, clamped to 255, 200, 100; with _i 55 it gives 0, -100, -200,
        /// clamped to 0, 0, 0.
        /// </summary>
        private void CalcIntensityClr()
        {
            int newR = _r + (_i - 255);
            int newG = _g + (_i - 255);
            int newB = _b + (_i - 255);

            // keep in bounds
            if (newR > 255 ) 
            {
                newR = 255;
            }
            if (newR < 0) 
            {
                newR = 0;
            }

            if (newG > 255 ) 
            {
                newG = 255;
            }
            if (newG < 0) 
            {
                newG = 0;
            }

            if (newB > 255 ) 
            {
                newB = 255;
            }
            if (newB < 0) 
            {
                newB = 0;
            }

            _color = Color.FromArgb(_a, newR, newG, newB);

            // Setting Value in code raises ValueChanged, which only refreshes the percentage
            // boxes, and not Scroll, so _r, _g and _b stay as the base.
            _inInit = true;

            _red.Value = newR;
            _green.Value = newG;
            _blue.Value = newB;

            _inInit = false;

            _preview.Invalidate();
        }

        /// <summary>
        /// Rebuilds _color from the channels and alpha and resets intensity to neutral, so the
        /// color just set becomes the new base. A zero offset makes CalcIntensityClr yield the same
        /// color.
        /// </summary>
        private void UpdateColor()
        {
            _inInit = true;

            _color = Color.FromArgb(_a, _r, _g, _b);

            _i = 0xff;
            _intensity.Value = _i;

            UpdateRbgSliders();
            _preview.Invalidate();

            _inInit = false;
        }

        /// <summary>
        /// Pushes _r, _g and _b onto the channel bars. When a bar already holds its value no
        /// ValueChanged fires, so the handler is called directly to keep its percentage box
        /// current.
        /// </summary>
        private void UpdateRbgSliders()
        {
            _inInit = true;

            // have to do this so the edit boxes are set correctly
            bool nofix = ( _red.Value == _r );
            _red.Value = _r;
            if (nofix)
            {
                _red_ValueChanged(this, EventArgs.Empty);
            }

            bool nofix2 = ( _green.Value == _g );
            _green.Value = _g;
            if (nofix2)
            {
                _green_ValueChanged(this, EventArgs.Empty);
            }

            bool nofix3 = ( _blue.Value == _b );
            _blue.Value = _b;
            if (nofix3)
            {
                _blue_ValueChanged(this, EventArgs.Empty);
            }

            _inInit = false;
        }

		#endregion

		#region Events

        /// <summary>
        /// The checkerboard goes first, then the color at its own alpha, so a lower opacity lets
        /// more of the pattern show.
        /// </summary>
        private void _preview_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(_previewBkgBrush, _preview.ClientRectangle);
            e.Graphics.FillRectangle(new SolidBrush(_color), _preview.ClientRectangle);
        }       

        /// <summary>
        /// Takes the base channels from the hue image pixel, dropping that pixel's alpha, and then
        /// reapplies the current intensity offset.
        /// </summary>
        private void SetHue( int x, int y)
        {
            Color c = _hueImage.GetPixel(x,y);
 
            _r = c.R;
            _g = c.G;
            _b = c.B;
            CalcIntensityClr();
        }

		private void _hue_MouseDown(object sender, MouseEventArgs e)
		{
			// Capture keeps move events coming while the button is held, even outside the strip.
			_hue.Capture = true;
            SetHue(e.X, e.Y);
		}

		private void _hue_MouseMove(object sender, MouseEventArgs e)
		{
            if (_hue.Capture)
            {
                // Only x is clamped, and the sample is taken from row 0, so a drag anywhere
                // outside the strip still reads a pixel that exists.
                int x = e.X;

                if ( x < 0 )
                {
                    x = 0;
                }
                else if ( x >= _hueImage.Width)
                {
                    x = _hueImage.Width - 1;
                }
 
                SetHue(x, 0);
                SetComboText();
            }

		}

		private void _hue_MouseUp(object sender, MouseEventArgs e)
		{
            if (_hue.Capture)
            {
                _hue.Capture = false;
            }
		}

		private void _intensity_ValueChanged(object sender, EventArgs e)
		{
			// Shows the offset as a percentage of 255, from -100 to 100: a bar value of 510 gives
			// 100, 0 gives -100, and 383 gives about 50.
			_i = _intensity.Value;

            float i = ((_i - 0xff) * 100) / 255.0f;
            _intensityText.Text = string.Format("{0:F0}", i);

            CalcIntensityClr();
		}

		private void _opacity_ValueChanged(object sender, EventArgs e)
		{
			// The channels are read back from _color, so any intensity offset becomes part of the
			// base; the box shows alpha as a percentage, so 128 gives 50.
			_a = _opacity.Value;

            _r = _color.R;
            _g = _color.G;
            _b = _color.B;

            _color = Color.FromArgb(_a, _r, _g, _b);

            float o = (_a * 100) / 255.0f;
            _opacityText.Text = string.Format("{0:F0}", o);

            _preview.Invalidate();

            SetComboText();
		}

		private void _red_Scroll(object sender, EventArgs e)
		{
			// The other two channels come from _color, which already carries the intensity offset,
			// so UpdateColor makes that offset part of the base. Scroll fires only for user moves,
			// not for Value set in code.
			_r = _red.Value;
            _g = _color.G;
            _b = _color.B;

            UpdateColor();

            SetComboText();
		}

        /// <summary>
        /// Selects the custom entry with _inInit set, so the combo handler ignores any selection
        /// change this causes.
        /// </summary>
        void SetComboText()
        {
			_inInit = true;
            _colorsCombo.Text = CUSTOM_COLOR_TEXT;
            _inInit = false;
        }

		private void _green_Scroll(object sender, EventArgs e)
		{
			// Same as red: the other channels come from the displayed color, intensity included.
			_r = _color.R;
			_g = _green.Value;
			_b = _color.B;

			UpdateColor();

            SetComboText();
		}

		private void _blue_Scroll(object sender, EventArgs e)
		{
			// Same as red: the other channels come from the displayed color, intensity included.
			_r = _color.R;
			_g = _color.G;
            _b = _blue.Value;

			UpdateColor();

            SetComboText();
		}

		private void _red_ValueChanged(object sender, EventArgs e)
		{
            // Shows the channel as a percentage of 255, rounded by F0: 128 gives 50, and 255 gives
            // 100.
            float r = (_red.Value * 100) / 255.0f;
            _redEdit.Text = string.Format("{0:F0}", r);
		}

		private void _green_ValueChanged(object sender, EventArgs e)
		{
            float g = (_green.Value * 100) / 255.0f;
            _greenEdit.Text = string.Format("{0:F0}", g);
		}

		private void _blue_ValueChanged(object sender, EventArgs e)
		{
            float b = (_blue.Value * 100) / 255.0f;
            _blueEdit.Text = string.Format("{0:F0}", b);
		}

        private void _okButton_MouseClick(object sender, MouseEventArgs e)
        {
            // Sets OK explicitly before closing, matching the button's own DialogResult.
            this.DialogResult = DialogResult.OK ;
            this.Close();
        }

        private void _cancelButton_MouseClick(object sender, MouseEventArgs e)
        {
            // Closes with the Cancel result that the button's DialogResult supplies.
            this.Close();
        }

        private void _colorsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selections caused by the form's own updates are ignored; only a pick by the user
            // rebuilds the color.
            if ( _inInit )
            {
                return;
            }

            string selected = _colorsCombo.SelectedItem as string;
            if( selected == null )
            {
                return;
            }

            Color c = Color.FromName(selected);

            // Named colors are opaque, so opacity is forced to full before the color is rebuilt.
            // That comes first: the opacity handler reads the channels back from the old color.
            _a = 255;
            _opacity.Value = _a;
            _r = c.R;
            _g = c.G;
            _b = c.B;

            // UpdateColor makes the picked channels the new base and resets intensity to neutral.
            UpdateColor();
        }

        #endregion
    }
}
