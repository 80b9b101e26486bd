/*
 * Holds a colour value for scripts. NewColor builds one from a name or hex text, or from red,
 * green and blue values that are rounded and clamped. Parse reads the same text forms that Load
 * accepts, and ToString writes a name when the colour has one or #AARRGGBB otherwise. The value
 * converts to System.Drawing.Color explicitly or through ConvertToType.
 */
using System;
using System.Drawing;
using System.Xml.XPath;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A colour. Saved as its name when it has one, otherwise as #AARRGGBB.
	/// </summary>
	[ActionAttr(null, "Color_this_DescriptionKey", ActionCategory.Color)]
	public class AseColor : AseType
	{
		public Color _color;

		public AseColor()
		{
			// Black when no colour is given.
			_color = System.Drawing.Color.Black;
		}

		public AseColor(Color color)
		{
			_color = color;
		}

		[ActionAttr(null, "NewColor1_DescriptionKey")]
		public static AseColor NewColor([ActionParam(ActionParamType.Color, "NewColor1_color_desc")] string colorName)
		{
			Color? color = Parse(colorName);
			if (color == null)
				throw new Ast.AseScriptException("Unknown colour " + colorName, null);
			return new AseColor(color.Value);
		}

		[ActionAttr(null, "NewColor3_DescriptionKey")]
		public static AseColor NewColor([ActionParam("NewColor3_red_desc")] double red, [ActionParam("NewColor3_green_desc")] double green,
			[ActionParam("NewColor3_blue_desc")] double blue)
		{
			// Each part is rounded and kept within 0 to 255, with alpha always 255: 300 becomes
			// 255, -5 becomes 0, and 127.5 rounds to 128.
			return new AseColor(System.Drawing.Color.FromArgb(Clamp(red), Clamp(green), Clamp(blue)));
		}

		public static explicit operator Color(AseColor color)
		{
			return color._color;
		}

		public override bool CanConvertToType(Type destType)
		{
			return destType == typeof(Color) || base.CanConvertToType(destType);
		}

		public override object ConvertToType(Type destType)
		{
			return destType == typeof(Color) ? _color : base.ConvertToType(destType);
		}

		public override AseType Clone() { return new AseColor(_color); }

		public override bool Load(XPathNavigator node, string valStr)
		{
			Color? color = Parse(valStr);
			if (color == null)
				return false;
			_color = color.Value;
			return true;
		}

		public override string ToString()
		{
			if (_color.IsNamedColor)
				return _color.Name;
			// Alpha comes first: red with alpha 128 gives #80FF0000.
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", _color.A, _color.R, _color.G, _color.B);
		}

		/// <summary>
		/// A colour from a name ("Red") or #RRGGBB / #AARRGGBB; null when the text is neither.
		/// </summary>
		public static Color? Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			text = text.Trim();
			if (text.StartsWith("#"))
			{
				uint argb;
				string hex = text.Substring(1);
				// Only six or eight hex digits are accepted; "#" alone or "#FFF" gives null.
				if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out argb))
					return null;
				if (hex.Length == 6)
					argb |= 0xFF000000;
				// Values above int.MaxValue must wrap into a negative int, which FromArgb reads
				// back as the same bits.
				return System.Drawing.Color.FromArgb(unchecked((int)argb));
			}
			Color named = System.Drawing.Color.FromName(text);
			// FromName gives a colour for any text, so only known colour names are accepted.
			return named.IsKnownColor ? named : null;
		}

		private static int Clamp(double value)
		{
			return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
		}
	}
}
