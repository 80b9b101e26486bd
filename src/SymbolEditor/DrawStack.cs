/*
 * Keeps a list of same-size layers plus a scratch work layer, and paints them into a Graphics
 * under a scale-then-offset transform. Selecting a layer flattens the layers below it into one
 * composite and those above into another, so Draw makes at most three layer draws. An edit goes
 * into the work layer: WorkLayerStart clears it, WorkLayerDraw previews it and WorkLayerEnd paints
 * it onto the current layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace SymbolEditor
{
	public class DrawStack
	{
		private Rectangle		_bounds;
		private RectangleF	_screenBounds;
		private float				_scale;
		private PointF			_offset;
		private Matrix			_xform;
		private TextureBrush	_bkgBrush;
		private SolidBrush		_bkgColorBrush;
		private List<Layer>		_layers;
		private Layer				_preLayer;
		private Layer				_postLayer;
		private Layer				_curLayer;
		private Layer				_workLayer;
		private bool				_preValid;
		private bool				_postValid;

		public Rectangle		Bounds		{	get { return _bounds; }				set { _bounds = value; }	}
		public RectangleF		ScreenBounds {	get { return _screenBounds; }	}
		public float				Scale		{	get { return _scale; }					set { _scale = value; UpdateTransform(); }	}
		public PointF			Offset		{	get { return _offset; }				set { _offset = value; UpdateTransform(); }	}

		public Layer			CurLayer		{	get { return _curLayer; }	}
		public Matrix			Transform	{	get { return _xform; }		}

		public Color			BkgColor		{	get { return _bkgColorBrush.Color;	}	set { _bkgColorBrush = new SolidBrush(value); }	}

		public Point ScreenToImage(Point p)
		{
			// The int cast truncates toward zero; with scale 4 and offset 10, screen x 19 gives 9
			// / 4 = 2.25, so image x 2.
			return new Point((int) ((p.X - _offset.X) / _scale), (int) ((p.Y - _offset.Y) / _scale));
		}

		public Rectangle ScreenToImage(Rectangle rect)
		{
			Point pt0 = new Point((int) ((rect.X - _offset.X) / _scale), (int) ((rect.Y - _offset.Y) / _scale));
			// The right and bottom edges round to nearest instead: with scale 4 and offset 0, a
			// Right of 10 gives 2.5 + 0.5, so 3.
			Point pt1 = new Point((int)((rect.Right - _offset.X) / _scale + 0.5f), (int)((rect.Bottom - _offset.Y) / _scale + 0.5f));
			return Rectangle.FromLTRB(pt0.X, pt0.Y, pt1.X, pt1.Y);
		}

		public Point ImageToScreen(Point p)
		{
			return new Point((int) (p.X * _scale + _offset.X), (int) (p.Y * _scale + _offset.Y));
		}

		public Rectangle ImageToScreen(Rectangle rect)
		{
			Point pt0 = new Point((int)(rect.X * _scale + _offset.X), (int)(rect.Y * _scale + _offset.Y));
			Point pt1 = new Point((int)(rect.Right * _scale + _offset.X), (int)(rect.Bottom * _scale + _offset.Y));
			return Rectangle.FromLTRB(pt0.X, pt0.Y, pt1.X, pt1.Y);
		}

		public Point QuantizeScreenPoint(Point p)
		{
			// Snaps to the screen position of the nearest image pixel: with scale 4 and offset 10,
			// x 17 gives 1.75 + 0.5, so pixel 2, then 2 * 4 + 10 = 18.
			return new Point
				(
				  (int)((int)((p.X - _offset.X) / _scale + 0.5f) * _scale + _offset.X),
				  (int)((int)((p.Y - _offset.Y) / _scale + 0.5f) * _scale + _offset.Y)
				);
		}

		public DrawStack(int width, int height)
		{
			_bounds	= new Rectangle(0, 0, width, height);
			_scale	= 1;
			_offset	= new PointF(0, 0);
			// The identity matrix already matches scale 1 and offset 0, but ScreenBounds stays
			// empty until Scale, Offset or SetTransform runs UpdateTransform.
			_xform	= new Matrix();

			// Fully transparent, so Draw skips the solid fill and shows only the checkerboard.
			_bkgColorBrush = new SolidBrush(Color.FromArgb(0));

			_layers	= new List<Layer>(10);
			_curLayer = new Layer(Bounds.Width, Bounds.Height);
			_layers.Add(_curLayer);

			_workLayer = new Layer(Bounds.Width, Bounds.Height);

			// A 16x16 tile of four 8-pixel squares, tiled behind the image in the editor.
			Bitmap bmp = new Bitmap(16, 16);
			Graphics g = Graphics.FromImage(bmp);
			g.FillRectangle(Brushes.White,			new Rectangle(0, 0, 8, 8));
			g.FillRectangle(Brushes.LightGray,		new Rectangle(8, 0, 8, 8));
			g.FillRectangle(Brushes.LightGray,		new Rectangle(0, 8, 8, 8));
			g.FillRectangle(Brushes.White,			new Rectangle(8, 8, 8, 8));
			g.Dispose();

			_bkgBrush = new TextureBrush(bmp, WrapMode.Tile);
		}

		public Layer WorkLayerStart()
		{
			return WorkLayerStart(Color.FromArgb(0));
		}

		public Layer WorkLayerStart(Color color)
		{
			_workLayer.Clear(color);
			return _workLayer;
		}

		public void WorkLayerDraw(Graphics g, ImageAttributes attr)
		{
			if (_curLayer == null)
				return;

			// The caller's transform is put back afterwards, so g is left as it was found.
			Matrix wo = g.Transform;
			g.Transform = _xform;

			Rectangle rect = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
			g.DrawImage(_workLayer.Bitmap, rect, 0, 0, Bounds.Width, Bounds.Height, GraphicsUnit.Pixel, attr);

			g.Transform = wo;
		}

		public void WorkLayerEnd(ImageAttributes attr)
		{
			// The work layer is not cleared here; the next WorkLayerStart clears it.
			_curLayer.PaintImage(_workLayer.Bitmap, 0, 0, attr);
		}

		public void SetTransform(PointF offset, float scale)
		{
			_offset = offset;
			_scale = scale;
			UpdateTransform();
		}

		public Layer SelectLayer(int index)
		{
			// ElementAt throws on an out-of-range index, so this check only catches a null entry.
			Layer layer = _layers.ElementAt(index);
			if (layer != null)
			{
				_curLayer = layer;
				if (index <= 0)
					_preValid = false;
				else
				{
					if (_preLayer == null)
						_preLayer = new Layer(Bounds.Width, Bounds.Height);
					// Merges the layers below the selection. With four layers and index 1, the pre
					// composite is layer 0 and the post composite is layers 2 and 3. Both are
					// built only here.
					BuildComposite(_preLayer, 0, index);
					_preValid = true;
				}
				if (index >= _layers.Count - 1)
					_postValid = false;
				else
				{
					if (_postLayer == null)
						_postLayer = new Layer(Bounds.Width, Bounds.Height);
					BuildComposite(_postLayer, index + 1, _layers.Count - (index + 1));
					_postValid = true;
				}
			}
			return layer;
		}

		public void Draw(Graphics g, bool inEditor)
		{
			Matrix	org = g.Transform;
			if (inEditor)
			{
				// The checkerboard is drawn only if the background colour is not opaque. The solid
				// colour is drawn only if it is not fully transparent. Both are in screen space,
				// drawn before the layer transform is set.
				if (_bkgColorBrush.Color.A < 255)
					g.FillRectangle(_bkgBrush, _offset.X, _offset.Y, _bounds.Width * _scale, _bounds.Height * _scale);

				if (_bkgColorBrush.Color.A > 0)
					g.FillRectangle(_bkgColorBrush, _offset.X, _offset.Y, _bounds.Width * _scale, _bounds.Height * _scale);

				g.Transform = _xform;
			}

			if (_preValid)
				_preLayer.Draw(g);
			_curLayer.Draw(g);
			if (_postValid)
				_postLayer.Draw(g);

			g.Transform = org;
		}

		private void UpdateTransform()
		{
			_xform.Reset();
			// Append order scales first and then translates, so p maps to p * scale + offset, as
			// in ImageToScreen.
			_xform.Scale(_scale, _scale, MatrixOrder.Append);
			_xform.Translate(_offset.X, _offset.Y, MatrixOrder.Append);

			_bkgBrush.ResetTransform();
			// The tile is only translated, never scaled, so the squares stay 8 screen pixels at
			// any zoom.
			_bkgBrush.TranslateTransform(_offset.X, _offset.Y);

			PointF[] points = new PointF[2];
			points[0] = new PointF(0, 0);
			// Uses the last pixel's corner: with width 100, scale 2 and offset 0, the right edge
			// is 198.
			points[1] = new PointF(_bounds.Width - 1, _bounds.Height - 1);

			_xform.TransformPoints(points);
			_screenBounds = RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y);
		}

		private void BuildComposite(Layer layer, int index, int count)
		{
			layer.Clear();
			for (int i = 0; i < count; i++)
			{
				// Layers are painted in list order, each with its own Opacity, so later layers
				// land on top.
				layer.PaintImage(_layers[index + i].Bitmap, 0, 0, _layers[index + i].Opacity);
			}
		}
	}
}
