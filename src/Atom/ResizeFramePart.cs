/*
 * Pairs a handle rectangle of a resize frame with its part type, and maps that type to the
 * handle's fill color and mouse cursor.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.Atom
{
	public class ResizeFramePart
	{
		public RectangleF Rect;
		public ResizeFramePartType PartType;

		public ResizeFramePart(RectangleF r, ResizeFramePartType partType)
		{
			Rect = r;
			PartType = partType;
		}

		public Color FillColorOf
		{
			get
			{
				// Intermediate parts are filled gray; every other part type is white.
				if (PartType == ResizeFramePartType.Intermediate)
					return Color.Gray;
				return Color.White;
			}
		}

		public Cursor CursorOf
		{
			get
			{
				switch (PartType)
				{
					case ResizeFramePartType.UpperRight:
					case ResizeFramePartType.LowerLeft:
						return Cursors.SizeNESW;
					case ResizeFramePartType.UpperLeft:
					case ResizeFramePartType.LowerRight:
						return Cursors.SizeNWSE;
					case ResizeFramePartType.UpperMiddle:
					case ResizeFramePartType.LowerMiddle:
						return Cursors.SizeNS;
					case ResizeFramePartType.MiddleLeft:
					case ResizeFramePartType.MiddleRight:
						return Cursors.SizeWE;
				}
				// Part types not listed above, such as Intermediate, fall through to the text
				// I-beam cursor.
				return Cursors.IBeam;
			}
		}
	}
}
