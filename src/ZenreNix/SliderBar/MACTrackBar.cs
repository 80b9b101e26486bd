using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZenreNix.SliderBar
{
	/// <summary>
	/// A track bar drawn by itself: a thin track and a round tracker in TrackerColor. Dragging or
	/// clicking the track, the arrow keys (SmallChange) and Page Up/Down (LargeChange) move Value
	/// and raise Scroll; setting Value from code does not. The border and tick styles are kept for
	/// the callers, which set them to None; no border or ticks are drawn.
	/// </summary>
	public class MACTrackBar : Control
	{
		int _minimum = 0;
		int _maximum = 10;
		int _value = 0;
		Orientation _orientation = Orientation.Horizontal;
		Size _trackerSize = new Size(10, 10);
		Color _trackerColor = Color.DarkGray;

		public event EventHandler Scroll;

		public int SmallChange { get; set; } = 1;
		public int LargeChange { get; set; } = 5;
		public MACBorderStyle BorderStyle { get; set; }
		public TickStyle TickStyle { get; set; }
		public TickStyle TextTickStyle { get; set; }

		public MACTrackBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public int Minimum
		{
			get { return _minimum; }
			set { _minimum = value; if (_maximum < value) _maximum = value; if (_value < value) _value = value; Invalidate(); }
		}

		public int Maximum
		{
			get { return _maximum; }
			set { _maximum = value; if (_minimum > value) _minimum = value; if (_value > value) _value = value; Invalidate(); }
		}

		public int Value
		{
			get { return _value; }
			set
			{
				if (value < _minimum || value > _maximum)
					throw new ArgumentOutOfRangeException("Value", value, "Value must lie between Minimum and Maximum.");
				_value = value;
				Invalidate();
			}
		}

		public Orientation Orientation
		{
			get { return _orientation; }
			set { _orientation = value; Invalidate(); }
		}

		public Size TrackerSize
		{
			get { return _trackerSize; }
			set { _trackerSize = value; Invalidate(); }
		}

		public Color TrackerColor
		{
			get { return _trackerColor; }
			set { _trackerColor = value; Invalidate(); }
		}

		/// <summary>
		/// False keeps the focus where it was when the bar is clicked.
		/// </summary>
		public bool Selectable
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}

		bool Horizontal { get { return _orientation == Orientation.Horizontal; } }

		/// <summary>
		/// Length of the track the tracker's centre travels along, in pixels.
		/// </summary>
		int TravelLength
		{
			get { return Math.Max(0, Horizontal ? Width - _trackerSize.Width : Height - _trackerSize.Height); }
		}

		/// <summary>
		/// The tracker's rectangle for the current Value: Minimum at the left (or bottom) end.
		/// </summary>
		public Rectangle TrackerRect
		{
			get
			{
				int range = _maximum - _minimum;
				int pos = range == 0 ? 0 : (int)((long)(_value - _minimum) * TravelLength / range);
				if (Horizontal)
					return new Rectangle(pos, (Height - _trackerSize.Height) / 2, _trackerSize.Width, _trackerSize.Height);
				return new Rectangle((Width - _trackerSize.Width) / 2, Height - _trackerSize.Height - pos, _trackerSize.Width, _trackerSize.Height);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (Brush back = new SolidBrush(BackColor))
				g.FillRectangle(back, ClientRectangle);

			Rectangle track = Horizontal
				? new Rectangle(_trackerSize.Width / 2, Height / 2 - 2, TravelLength, 4)
				: new Rectangle(Width / 2 - 2, _trackerSize.Height / 2, 4, TravelLength);
			ControlPaint.DrawBorder3D(g, track, Border3DStyle.Sunken);

			SmoothingMode mode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			Rectangle tracker = TrackerRect;
			tracker.Width -= 1;
			tracker.Height -= 1;
			using (Brush brush = new SolidBrush(_trackerColor))
				g.FillEllipse(brush, tracker);
			g.DrawEllipse(SystemPens.ControlDarkDark, tracker);
			g.SmoothingMode = mode;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				if (Selectable)
					Focus();
				Capture = true;
				ScrollTo(ValueAt(e.Location));
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (Capture && (e.Button & MouseButtons.Left) != 0)
				ScrollTo(ValueAt(e.Location));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Capture = false;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.KeyCode)
			{
				case Keys.Left: case Keys.Down: ScrollTo(_value - SmallChange); break;
				case Keys.Right: case Keys.Up: ScrollTo(_value + SmallChange); break;
				case Keys.PageDown: ScrollTo(_value - LargeChange); break;
				case Keys.PageUp: ScrollTo(_value + LargeChange); break;
				case Keys.Home: ScrollTo(_minimum); break;
				case Keys.End: ScrollTo(_maximum); break;
				default: return;
			}
			e.Handled = true;
		}

		/// <summary>
		/// The value whose tracker centre lies nearest the point.
		/// </summary>
		int ValueAt(Point p)
		{
			int travel = TravelLength;
			if (travel == 0)
				return _minimum;
			int pos = Horizontal ? p.X - _trackerSize.Width / 2 : Height - _trackerSize.Height / 2 - p.Y;
			return _minimum + (int)Math.Round((double)pos * (_maximum - _minimum) / travel);
		}

		/// <summary>
		/// A move made by the user: clamped to the range, and Scroll is raised when Value changes.
		/// </summary>
		void ScrollTo(int value)
		{
			value = Math.Max(_minimum, Math.Min(_maximum, value));
			if (value == _value)
				return;
			Value = value;
			if (Scroll != null)
				Scroll(this, EventArgs.Empty);
		}
	}
}
