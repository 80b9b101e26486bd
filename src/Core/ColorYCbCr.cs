using System;
using System.Drawing;

namespace PelteMex.Core
{
	/// <summary>
	/// ColorYCbCr will store the Y, Cb, Cr values of a color
	/// Y = Luma
	/// Cb = Blue Saturation
	/// Cr = Red Saturation
	/// See:
	/// http://en.wikipedia.org/wiki/YCbCr
	/// </summary>
	public class ColorYCbCr
	{
		/// <summary>
		/// The luma component
		/// </summary>
		public float Y;

		/// <summary>
		/// The blue saturation component
		/// </summary>
		public float Cb;

		/// <summary>
		/// The red saturation component
		/// </summary>
		public float Cr;

		/// <summary>
		/// The alpha component of the image
		/// </summary>
		public int A;

		/// <summary>
		/// Create a ColorYCbCr from a System.Drawing.Color
		/// </summary>
		/// <param name="color">The color</param>
		public ColorYCbCr(System.Drawing.Color color)
		{
			float r = color.R;
			float g = color.G;
			float b = color.B;

			// Y is offset into 16..235 and Cb and Cr are centered on 128, so pure black maps to Y
			// 16, Cb 128, Cr 128.
			Y = 0.2570000F * r + 0.504000F * g + 0.098000F * b + 16;
			Cb = -0.1480F * r - 0.29100F * g + 0.438000F * b + 128;
			Cr = 0.4390000F * r - 0.36800F * g - 0.071000F * b + 128;

			A = color.A;
		}

		/// <summary>
		/// Convert a ColorYCbCr into a System.Drawing.Color
		/// </summary>
		/// <returns>The System.Drawing.Color</returns>
		public Color ToColor()
		{
			// Removes the 128 chroma bias and the 16 luma bias added by the constructor before
			// inverting the matrix.
			float crOffset = Cr - 128f;
			float cbOffset = Cb - 128f;
			float lumaScaled = 1.164f * (Y - 16f);

			// Adding 0.5 before the cast rounds to the nearest integer; results are not clamped,
			// so out-of-range components make Color.FromArgb throw.
			int red = (int)(lumaScaled + 1.596f * crOffset + 0.5f);
			int green = (int)(lumaScaled - 0.813f * crOffset - 0.391f * cbOffset + 0.5f);
			int blue = (int)(lumaScaled + 2.018f * cbOffset + 0.5f);

			return Color.FromArgb(A, red, green, blue);
		}
	}
}
