/*
 * Holds an x,y point for scripts as two doubles. NewPosition builds one, and Load and ToString
 * read and write the two numbers through the base class's ParseNumbers and FormatNumbers. It
 * converts to System.Drawing.Point by rounding each coordinate.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A point on the page. Saved as "x,y".
	/// </summary>
	[ActionAttr(null, "Position_this_DescriptionKey", ActionCategory.SizePosition)]
	public class AsePosition : AseSizePosType
	{
		private double _x, _y;

		public AsePosition()
		{
		}

		public AsePosition(double x, double y)
		{
			_x = x;
			_y = y;
		}

		[ActionAttr(null, "NewPosition_DescriptionKey")]
		public static AsePosition NewPosition([ActionParam("NewPosition_x_desc")] double x, [ActionParam("NewPosition_y_desc")] double y)
		{
			return new AsePosition(x, y);
		}

		public override double Xpos { get { return _x; } set { _x = value; } }
		public override double Ypos { get { return _y; } set { _y = value; } }

		public static explicit operator Point(AsePosition pos)
		{
			// Math.Round rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
			return new Point((int)Math.Round(pos._x), (int)Math.Round(pos._y));
		}

		public override bool CanConvertToType(Type destType)
		{
			return destType == typeof(Point) || base.CanConvertToType(destType);
		}

		public override object ConvertToType(Type destType)
		{
			return destType == typeof(Point) ? (Point)this : base.ConvertToType(destType);
		}

		public override AseType Clone() { return new AsePosition(_x, _y); }

		public override bool Load(XPathNavigator node, string valStr)
		{
			double[] v = ParseNumbers(valStr, 2);
			// The position is left unchanged when the text does not give two numbers.
			if (v == null)
				return false;
			_x = v[0]; _y = v[1];
			return true;
		}

		public override string ToString() { return FormatNumbers(_x, _y); }
	}
}
