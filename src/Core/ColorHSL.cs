using System;
using System.Drawing;

namespace PelteMex.Core
{
	/// <summary>
	/// ColorHSL will store the Hue, Saturation, and Lightness values
	/// See:
	/// http://www.cis.rit.edu/mcsl/research/1995.php
	/// http://en.wikipedia.org/wiki/Hsl_color_space
	/// http://en.wikipedia.org/wiki/Color_space
	/// </summary>
	public class ColorHSL
	{
		/// <summary>
		/// The hue of the color
		/// </summary>
		public float H; // 0 *>*> 360

		/// <summary>
		/// The saturation of the color
		/// </summary>
		public float S; // 0 *>*> 1 (0 The white point, 0.5 the Macbeth point and 1 the Maxwell point)

		/// <summary>
		/// The lightness of the color
		/// </summary>
		public float L; // 0 *>*> 1

		/// <summary>
		/// The alpha of the color
		/// </summary>
		public int A; // 0 *>*> 255 Alpha (opaque or transparency) or 0...100

		/// <summary>
		/// Create an ColorHSL object based on another ColorHSL
		/// </summary>
		/// <param name="color">The ColorHSL object to get the data from</param>
		public ColorHSL(ColorHSL color)
		{
			H = color.H;
			S = color.S;
			L = color.L;
			A = color.A;
		}

		/// <summary>
		/// Create a ColorHSL from a System.Drawing.Color
		/// </summary>
		/// <param name="color">The color</param>
		public ColorHSL(System.Drawing.Color color)
		{
			// Channels are read as floats so the hue, lightness and saturation arithmetic below
			// works in fractions rather than truncating integers.
			float R = color.R;
			float G = color.G;
			float B = color.B;

			float Max = Math.Max(R, G);
			Max = Math.Max(Max, B);

			float Min = Math.Min(R, G);
			Min = Math.Min(Min, B);

			float diff = Max - Min;

			float sum = Max + Min;

			H = 0;
			if (Max != Min)
			{
				// Scales a channel difference to degrees; safe only because Max != Min guarantees
				// diff is nonzero.
				float mul = (60 / diff);
				if (R == Max)
					H = mul * (G - B) % 360;
				else if (G == Max)
					H = mul * (B - R) + 120;
				else
					H = mul * (R - G) + 240;

			}

			// The red branch can produce a negative hue when B > G, so it is wrapped into the 0 to
			// 360 range.
			if (H < 0)
				H = H + 360;
			else if (H == 360)
				H = 0;

			// Lightness is the midpoint of the extreme channels scaled to 0..1, e.g. Max 200 and
			// Min 100 give 150 / 255, about 0.59.
			L = sum / 2 / 255;

			// Normally there is a formula to calculate the saturation "depending on the lightness". You could do the same too with max and min, but I don't care because this formula looks much better to me.
			// The minimum of Max and Min, minus the overlaping part, all divided by half of the whole pallete would be the same anyways
			if (diff == 0)
				S = 0;
			else if (L <= 0.5)
				S = diff / sum; // diff / (Max + Min)
			else
				S = diff / (2 * 255 - sum); // diff / (2 - Max - Min)

			A = color.A;
		}

		/// <summary>
		/// Convert a ColorHSL into a System.Drawing.Color
		/// </summary>
		/// <returns>The System.Drawing.Color</returns>        
		public System.Drawing.Color ToColor()
		{
			// Zero saturation means no hue, so all three channels equal the lightness, e.g. L 0.5
			// gives 127.
			if (S <= 0)
			{
				// If this is a gray color then just do it
				return Color.FromArgb(A, (int)(255 * L), (int)(255 * L), (int)(255 * L));
			}
			// If we are here then this IS NOT a gray color - it has a hue, saturation, and lum
			float onethird = 1.0F / 3.0F;
			float twothird = 2.0F / 3.0F;
			float oneSix = 1.0F / 6.0F;
			// temp2 and temp1 are the upper and lower channel bounds; each channel is placed
			// between them by its hue offset.
			float temp2 = (L < 0.5) ? L * (1 + S) : L + (S - L * S);
			float temp1 = 2 * L - temp2;
			float newh = H / 360;

			// Red, green and blue sample the hue at +1/3, 0 and -1/3 of the color wheel
			// respectively.
			float[] floats = new float[3] { newh + onethird, newh, newh - onethird };

			for (int i = 0; i < 3; i++)
			{
				// Wraps each shifted hue back into 0..1 before the piecewise ramp is applied.
				if (floats[i] < 0) floats[i]++;
				else if (floats[i] > 1) floats[i]--;

				if (floats[i] < oneSix)
					floats[i] = temp1 + (temp2 - temp1) * 6 * floats[i];
				else if (floats[i] < 0.5)
					floats[i] = temp2;
				else if (floats[i] < twothird)
					floats[i] = temp1 + (temp2 - temp1) * 6 * (twothird - floats[i]);
				else
					floats[i] = temp1;
			}

			// Values are truncated rather than rounded, so a round trip through this class can
			// lose one unit per channel.
			return Color.FromArgb(A, (int)(255 * floats[0]), (int)(255 * floats[1]), (int)(255 * floats[2]));
		}
	}
}
