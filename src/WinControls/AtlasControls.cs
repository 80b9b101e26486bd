/*
 * Builds gradient brushes for custom-drawn controls from system colors. Every method ends in
 * Core.Common.GlassGradientBrush, passing two colors, the rectangle and a fixed set of four
 * numbers chosen per look.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PelteMex.WinControls
{
	public class AtlasControls
	{
		/// <summary>
		/// These are static and writable, so changing them alters every later SelectionBrush and
		/// MenuGradientBrush result.
		/// </summary>
		public static Color HighlightBg = SystemColors.Window;
		public static Color HighlightFg = SystemColors.Highlight;

		public static Brush ControlGradientBrush( Rectangle rect )
		{
			return GlassGradientBrush( SystemColors.ControlLight, SystemColors.ControlDark, rect );
		}

		public static Brush ControlGradientHighlightBrush( Rectangle rect )
		{
			return GlassGradientHighlightBrush( SystemColors.ControlLight, SystemColors.ControlDark, rect );
		}

		/// <summary>
		/// Checks in this order: hot with selected or checked, then hot alone, then selected or
		/// checked alone, then neither. Only the last case uses Control and ControlDark instead of
		/// the highlight colors. isSelected and isChecked act alike, and the last number is 0.3 in
		/// every case.
		/// </summary>
		public static Brush SelectionBrush( Rectangle rect, bool isHot, bool isSelected, bool isChecked )
		{
			Brush brush = null;
			float finishLocation = 0.3f;
			if( isHot )
			{
				if( isSelected || isChecked )
					brush = Core.Common.GlassGradientBrush( HighlightBg, HighlightFg, rect, 0.4f, .6f, .8f, finishLocation );
				else
					brush = Core.Common.GlassGradientBrush( HighlightBg, HighlightFg, rect, .1f, .2f, .4f, finishLocation );
			}
			else if( isSelected || isChecked )
			{
				brush = Core.Common.GlassGradientBrush( HighlightBg, HighlightFg, rect, .3f, .4f, .7f, finishLocation );
			}
			else
			{
				brush = Core.Common.GlassGradientBrush( SystemColors.Control, SystemColors.ControlDark, rect, .0f, .2f,.5f, finishLocation );
			}
			return brush;
		}

		public static Brush MenuGradientBrush( Rectangle rect )
		{
			return Core.Common.GlassGradientBrush( HighlightBg, HighlightFg, rect, .1f, .3f, .6f, .6f );
		}

		public static Brush GlassGradientBrush( Color color1, Color color2, Rectangle rect )
		{
			return Core.Common.GlassGradientBrush( color1, color2, rect, .1f, .2f, .6f, .6f );
		}

		public static Brush GlassGradientHighlightBrush( Color color1, Color color2, Rectangle rect )
		{
			// This differs from GlassGradientBrush only in its third number, 0.4 instead of 0.6.
			return Core.Common.GlassGradientBrush( color1, color2, rect, .1f, .2f, .4f, .6f);
		}
	}
}
