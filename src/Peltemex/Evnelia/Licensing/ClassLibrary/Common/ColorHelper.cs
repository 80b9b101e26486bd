using System;
using System.Drawing;

namespace Peltemex.Evnelia.Licensing.ClassLibrary.Common
{
    /// <summary>
    /// Colour blending for the video track bar's drawing. Each mix works on the red, green and blue
    /// channels apart and then lays the result over the base colour at an opacity of 0 to 100.
    /// </summary>
    public static class ColorHelper
    {
        public static Color CreateColorFromRGB(int red, int green, int blue)
        {
            return Color.FromArgb(Clamp(red), Clamp(green), Clamp(blue));
        }

        /// <summary>
        /// blendColor laid over baseColor: 0 gives baseColor, 100 gives blendColor.
        /// </summary>
        public static Color OpacityMix(Color blendColor, Color baseColor, int opacity)
        {
            return Mix(baseColor, blendColor, opacity, (b, l) => l);
        }

        public static Color SoftLightMix(Color baseColor, Color blendColor, int opacity)
        {
            return Mix(baseColor, blendColor, opacity, (b, l) => (1 - 2 * l) * b * b + 2 * l * b);
        }

        public static Color OverlayMix(Color baseColor, Color blendColor, int opacity)
        {
            return Mix(baseColor, blendColor, opacity, (b, l) => b < 0.5 ? 2 * b * l : 1 - 2 * (1 - b) * (1 - l));
        }

        private static Color Mix(Color baseColor, Color blendColor, int opacity, Func<double, double, double> blend)
        {
            Func<int, int, int> channel = (b, l) =>
            {
                double mixed = blend(b / 255.0, l / 255.0) * 255;
                return (int)Math.Round(b + (mixed - b) * opacity / 100.0);
            };
            return CreateColorFromRGB(channel(baseColor.R, blendColor.R), channel(baseColor.G, blendColor.G),
                channel(baseColor.B, blendColor.B));
        }

        private static int Clamp(int value)
        {
            return Math.Max(0, Math.Min(255, value));
        }
    }
}
