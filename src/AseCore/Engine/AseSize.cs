/*
 * Holds a width and height as doubles. Load and ToString read and write them as two numbers
 * through ParseNumbers and FormatNumbers, and the value converts to System.Drawing.Size by
 * rounding.
 */
using System;
using System.Drawing;
using System.Xml.XPath;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A width and height. Saved as "width,height".
	/// </summary>
	[ActionAttr(null, "Size_this_DescriptionKey", ActionCategory.SizePosition)]
	public class AseSize : AseSizePosType
	{
		private double _width, _height;

		public AseSize()
		{
		}

		public AseSize(double width, double height)
		{
			_width = width;
			_height = height;
		}

		public override double Width { get { return _width; } set { _width = value; } }
		public override double Height { get { return _height; } set { _height = value; } }

		public static explicit operator Size(AseSize size)
		{
			// Each value is rounded halves to even: 10.5 becomes 10 and 11.5 becomes 12.
			return new Size((int)Math.Round(size._width), (int)Math.Round(size._height));
		}

		public override bool CanConvertToType(Type destType)
		{
			return destType == typeof(Size) || base.CanConvertToType(destType);
		}

		public override object ConvertToType(Type destType)
		{
			return destType == typeof(Size) ? (Size)this : base.ConvertToType(destType);
		}

		public override AseType Clone() { return new AseSize(_width, _height); }

		public override bool Load(XPathNavigator node, string valStr)
		{
			double[] v = ParseNumbers(valStr, 2);
			// The size is left unchanged when the text does not give two numbers.
			if (v == null)
				return false;
			_width = v[0]; _height = v[1];
			return true;
		}

		public override string ToString() { return FormatNumbers(_width, _height); }
	}
}
