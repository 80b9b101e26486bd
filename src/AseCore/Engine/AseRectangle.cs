/*
 * Holds a rectangle as x, y, width and height doubles. NewRectangle builds one, and Load and
 * ToString read and write the four numbers in that order through ParseNumbers and FormatNumbers.
 * It converts to System.Drawing.Rectangle by rounding each value on its own.
 */
using System;
using System.Drawing;
using System.Xml.XPath;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A rectangle on the page. Saved as "x,y,width,height".
	/// </summary>
	[ActionAttr(null, "Rectangle_this_DescriptionKey", ActionCategory.SizePosition)]
	public class AseRectangle : AseSizePosType
	{
		private double _x, _y, _width, _height;

		public AseRectangle()
		{
		}

		public AseRectangle(double x, double y, double width, double height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Takes a System.Drawing.Rectangle, whose whole numbers become doubles.
		/// </summary>
		public AseRectangle(Rectangle rect)
			: this(rect.X, rect.Y, rect.Width, rect.Height)
		{
		}

		[ActionAttr(null, "NewRectangle_DescriptionKey")]
		public static AseRectangle NewRectangle([ActionParam("NewRectangle_x_desc")] double x, [ActionParam("NewRectangle_y_desc")] double y,
			[ActionParam("NewRectangle_width_desc")] double width, [ActionParam("NewRectangle_height_desc")] double height)
		{
			return new AseRectangle(x, y, width, height);
		}

		public override double Xpos { get { return _x; } set { _x = value; } }
		public override double Ypos { get { return _y; } set { _y = value; } }
		public override double Width { get { return _width; } set { _width = value; } }
		public override double Height { get { return _height; } set { _height = value; } }

		/// <summary>
		/// Rounds to whole page units.
		/// </summary>
		public static explicit operator Rectangle(AseRectangle rect)
		{
			// Each value is rounded on its own, halves to even, so the edges can move: x 0.5 and
			// width 0.5 give x 0 and width 0, although the right edge was at 1.0.
			return new Rectangle((int)Math.Round(rect._x), (int)Math.Round(rect._y), (int)Math.Round(rect._width), (int)Math.Round(rect._height));
		}

		public override bool CanConvertToType(Type destType)
		{
			return destType == typeof(Rectangle) || base.CanConvertToType(destType);
		}

		public override object ConvertToType(Type destType)
		{
			return destType == typeof(Rectangle) ? (Rectangle)this : base.ConvertToType(destType);
		}

		public override AseType Clone() { return new AseRectangle(_x, _y, _width, _height); }

		public override bool Load(XPathNavigator node, string valStr)
		{
			double[] v = ParseNumbers(valStr, 4);
			// The rectangle is left unchanged when the text does not give four numbers.
			if (v == null)
				return false;
			_x = v[0]; _y = v[1]; _width = v[2]; _height = v[3];
			return true;
		}

		public override string ToString() { return FormatNumbers(_x, _y, _width, _height); }
	}
}
