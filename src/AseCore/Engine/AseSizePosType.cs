using System;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A value with a position and/or a size in page units: positions, sizes, rectangles and
	/// screen objects. Each type overrides the parts it has.
	/// </summary>
	[ActionAttr(null, "SizePos_this_DescriptionKey", ActionCategory.SizePosition)]
	public class AseSizePosType : AseType
	{
		public virtual double Xpos
		{
			[ActionAttr(null, "GetXpos_DescriptionKey")]
			get { throw NotSupported("position"); }
			[ActionAttr(null, "SetXpos_DescriptionKey")]
			set { throw NotSupported("position"); }
		}

		public virtual double Ypos
		{
			[ActionAttr(null, "GetYpos_DescriptionKey")]
			get { throw NotSupported("position"); }
			[ActionAttr(null, "SetYpos_DescriptionKey")]
			set { throw NotSupported("position"); }
		}

		public virtual double Width
		{
			[ActionAttr(null, "GetWidth_DescriptionKey")]
			get { throw NotSupported("size"); }
			[ActionAttr(null, "SetWidth_DescriptionKey")]
			set { throw NotSupported("size"); }
		}

		public virtual double Height
		{
			[ActionAttr(null, "GetHeight_DescriptionKey")]
			get { throw NotSupported("size"); }
			[ActionAttr(null, "SetHeight_DescriptionKey")]
			set { throw NotSupported("size"); }
		}

		/// <summary>
		/// Reads "n1,n2,..." (invariant culture) into count numbers; null when the text is not so.
		/// </summary>
		protected static double[] ParseNumbers(string text, int count)
		{
			if (text == null)
				return null;
			string[] parts = text.Split(',');
			if (parts.Length != count)
				return null;
			double[] values = new double[count];
			for (int i = 0; i < count; i++)
				if (!double.TryParse(parts[i].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out values[i]))
					return null;
			return values;
		}

		protected static string FormatNumbers(params double[] values)
		{
			string[] parts = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				parts[i] = values[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
			return string.Join(",", parts);
		}
	}
}
