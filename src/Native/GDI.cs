using System;
using System.Runtime.InteropServices;

namespace PelteMex.Native
{
	/// <summary>
	/// The gdi32 and user32 drawing calls that invert an area on a device context, for the invert
	/// highlight, and free the GDI objects made for them.
	/// </summary>
	public static class GDI
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public RECT(int x, int y, int width, int height)
			{
				Left = x;
				Top = y;
				Right = x + width;
				Bottom = y + height;
			}
		}

		[DllImport("user32.dll")]
		public static extern bool InvertRect(IntPtr hdc, ref RECT rect);

		[DllImport("gdi32.dll")]
		public static extern bool InvertRgn(IntPtr hdc, IntPtr hrgn);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
	}
}
