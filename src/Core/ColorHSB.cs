/*
 * Converts colors between RGB and hue, saturation and brightness, carrying alpha through
 * unchanged. The constructor derives hue from whichever channel is largest, and ToColor reverses
 * it by picking one of six 60-degree hue sectors.
 */
using System;

using System.Drawing;

namespace PelteMex.Core
{
	public class ColorHSB
	{
		public float H; // 0 to 360 - The degree describing the angle on the color circle.
		public float S; // 0 to 1 - "Purity" of the color - 0 = grey, 1 = pure color.
		public float B; // 0 to 1 - Brightness - 0 = black, 1 = normal
		public int A;   // 0 into 255 - Opacity - 0 = invisible, 255 = visible

		public ColorHSB(float h, float s, float b, int a)
		{
			H = h;
			S = s;
			B = b;
			A = a;
		}

		public ColorHSB(Color color)
		{
			float r = color.R;
			float g = color.G;
			float b = color.B;

			float max = Math.Max(r, g);
			max = Math.Max(max, b);

			float min = Math.Min(r, g);
			min = Math.Min(min, b);

			float delta = max - min;
			H = 0.0f;
			if (max != min)
			{
				// Hue is measured in degrees from the largest channel; for (255, 0, 128) red is
				// max, delta is 255 and H = 60/255 * (0 - 128), about -30.1.
				float s = 60 / delta;
				if (r == max)
				{
					H = s * (g - b) % 360.0f;
				}
				else if (g == max)
				{
					H = s * (b - r) + 120.0f;
				}
				else
				{
					H = s * (r - g) + 240.0f;
				}
			}

			// Negative hues wrap into range, so -30.1 becomes 329.9.
			if (H < 0.0f)
			{
				H += 360.0f;
			}
			else if (H == 360.0f)
			{
				H = 0.0f;
			}

			// Black has max 0, so saturation is set to 0 rather than dividing by zero.
			S = max == 0.0f ? 0.0f : delta / max;
			B = max / 255.0f;
			A = color.A;
		}

		public Color ToColor()
		{
			// No color, i.e. grey.
			if (S <= 0.0f)
			{
				return Color.FromArgb(A, (int)(255.0f * B), (int)(255.0f * B), (int)(255.0f * B));
			}

			//Now handle pure colors
			float h = H / 60.0f;
			int s = (int)h;
			// The modulo maps a hue of 360 back to sector 0; for H = 90, h = 1.5, so this gives
			// sector 1 and fraction f = 0.5.
			int i = s % 6;
			float f = h - s;

			float p = B * (1.0f - S);
			float q = B * (1.0f - f * S);
			float t = B * (1.0f - (1.0f - f) * S);

			if (i == 0)
			{
				return Color.FromArgb(A, (int)(255.0f * B), (int)(255.0f * t), (int)(255.0f * p));
			}
			else if (i == 1)
			{
				return Color.FromArgb(A, (int)(255.0f * q), (int)(255.0f * B), (int)(255.0f * p));
			}
			else if (i == 2)
			{
				return Color.FromArgb(A, (int)(255.0f * p), (int)(255.0f * B), (int)(255.0f * t));
			}
			else if (i == 3)
			{
				return Color.FromArgb(A, (int)(255.0f * p), (int)(255.0f * q), (int)(255.0f * B));
			}
			else if (i == 4)
			{
				return Color.FromArgb(A, (int)(255.0f * t), (int)(255.0f * p), (int)(255.0f * B));
			}
			else
			{
				return Color.FromArgb(A, (int)(255.0f * B), (int)(255.0f * p), (int)(255.0f * q));
			}
		}
	}
} // namespace PelteMex.Core
