/*
 * Draws theme backgrounds as shapes and clips a control's client content to the same outlines.
 * ThemeShape.Factory maps each ShapeType to a new shape object, ThemeShapeLoader runs it over
 * every enum value, and ShapeGroups sorts the types into named groups. A shape resolves its brush
 * and pen from theme properties and hands an outline to ThemeHelper. The base class draws the
 * plain rectangle, ThemeRoundedRectShape and CapsuleShapeObj get their paths from ThemeHelper, and
 * ThemePathShape subclasses stretch a table of unit-square steps over the border-adjusted rect.
 * GetRect tells callers how far content must sit inside or outside each outline.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using PelteMex.Core;

namespace PelteMex.Themes
{
	#region Shape Groups
	public class ShapeGroup
	{
		public String Name;
		public ShapeType[] Shapes;

		public ShapeGroup(String name, ShapeType[] shapes)
		{
			this.Name = name;
			this.Shapes = shapes;
		}
	}

	/// <summary>
	/// Lists the same 24 shape types that Factory has cases for, each exactly once, in the order
	/// they are grouped here.
	/// </summary>
	public static class ShapeGroups
	{
		public static ShapeGroup[] Groups = new ShapeGroup[] {
			new ShapeGroup("Rectangles ", new ShapeType[]	{  ShapeType.Rectangle, ShapeType.RoundedRect1, ShapeType.RoundedRect2, ShapeType.RoundedRect3, 
									    ShapeType.RoundedRect4, ShapeType.RectangleChiseledEdge }),
			new ShapeGroup("Geometric Shapes", new ShapeType[] {  ShapeType.Circle, ShapeType.Capsule, ShapeType.Triangle, ShapeType.Hexagon, ShapeType.Octagon }),
			new ShapeGroup("Callouts and Accents", new ShapeType[] {  ShapeType.Explosion, ShapeType.SpeechBubble, ShapeType.Cloud  }),
			new ShapeGroup("Arrows", new ShapeType[] {  ShapeType.LeftArrow, ShapeType.RightArrow, ShapeType.UpArrow, ShapeType.DownArrow }),
			new ShapeGroup("Extra Shapes", new ShapeType[] {  ShapeType.Folder, ShapeType.Folder2, ShapeType.Checkmark, 
									  ShapeType.Frame1, ShapeType.Frame2, ShapeType.Frame3 }),
	     };
	};
	#endregion

	#region ThemeShapeData
	/////////////////////////////////////////////////////////////////////////////
	public struct ThemeShapeData
	{
		/// <summary>
		/// Cmd sets figure boundaries. Start opens a new figure before this row's element is added,
		/// and Close closes the figure after it.
		/// </summary>
		public ShapeCmd Cmd;
		public ShapeElement Element;
		/// <summary>
		/// X, Y, Width and Height are in unit-square space (0 to 1), and CreatePath scales them to
		/// the shape's rect. For a Line row they are read as a start point (X, Y) and an end point
		/// (Width, Height), not as a size.
		/// </summary>
		public float X;
		public float Y;
		public float Width;
		public float Height;
		/// <summary>
		/// Angles are in degrees and are read only for Arc rows. Line rows pass zero.
		/// </summary>
		public float StartAng;
		public float SweepAng;
		
		/////////////////////////////////////////////////////////////////////
		public ThemeShapeData(ShapeCmd cmd, ShapeElement element, float x, float y, float width, float height, float startAng, float sweepAng)
		{
			Cmd = cmd;
			Element = element;
			X = x;
			Y = y;
			Width = width;
			Height = height;
			StartAng = startAng;
			SweepAng = sweepAng;
		}
	}
	#endregion

	#region ThemeShapeLoader
	/////////////////////////////////////////////////////////////////////////////
	public class ThemeShapeLoader
	{
		/////////////////////////////////////////////////////////////////////
		public static void LoadShapes(List<ThemeShape> list)
		{	
			// Factory returns null for any enum value that has no case, and that null is added as
			// is, so the list can hold null entries.
			foreach (ShapeType value in Enum.GetValues(typeof(ShapeType)))
			{
				list.Add(ThemeShape.Factory(value));
			}		
		}				
	}
	#endregion

	#region ThemeShape
	/// <summary>
	/// Base shape that draws the plain rectangle. Subclasses override the brush-and-pen Draw to
	/// change the outline, and GetRect or SetClientClipping to change where content is placed.
	/// </summary>
	public class ThemeShape
	{

		public static ThemeShape Factory(ShapeType type)
		{
			// Each call builds a new object, so shapes from separate calls share no state.
			switch (type)
			{
				case ShapeType.Rectangle:				 return new RectangleShapeObj();
				case ShapeType.RoundedRect1:			 return new RoundedRect1ShapeObj();  
				case ShapeType.RoundedRect2:			 return new RoundedRect2ShapeObj();  
				case ShapeType.RoundedRect3:			 return new RoundedRect3ShapeObj(); 
				case ShapeType.RoundedRect4:			 return new RoundedRect4ShapeObj();
				case ShapeType.Folder:				 return new FolderShapeObj();
				case ShapeType.Triangle:			 return new TriangleShapeObj();
				case ShapeType.Hexagon:				 return new HexagonShapeObj();
				case ShapeType.Octagon:				 return new OctagonShapeObj();				
				case ShapeType.Explosion:			 return new Explosion1ShapeObj();
				case ShapeType.SpeechBubble:			 return new SpeechBubbleShapeObj();
				case ShapeType.Cloud:				 return new CloudShapeObj();
				case ShapeType.LeftArrow:			 return new LeftArrowShapeObj();
				case ShapeType.RightArrow:			 return new RightArrowShapeObj();
				case ShapeType.UpArrow:				 return new UpArrowShapeObj();
				case ShapeType.DownArrow:			 return new DownArrowShapeObj();
				case ShapeType.Circle:				 return new CircleShapeObj();
				case ShapeType.Capsule:				 return new CapsuleShapeObj();
				case ShapeType.RectangleChiseledEdge: 		 return new RectangleChiseledEdgeObj();
				case ShapeType.Checkmark:			 return new CheckmarkShapeObj();
				case ShapeType.Frame1:				 return new Frame1ShapeObj();
				case ShapeType.Frame2:				 return new Frame2ShapeObj();
				case ShapeType.Frame3:				 return new Frame3ShapeObj();
				case ShapeType.Folder2:				 return new FolderShape2Obj();
				default:					 return null;
			}
		}

		/////////////////////////////////////////////////////////////////////
		public virtual String Name { get { return "Unknown"; }}
	  
		/////////////////////////////////////////////////////////////////////
		public ThemeShape()
		{}

		/////////////////////////////////////////////////////////////////////
		public virtual void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
		{
			// The base shape passes the rect itself to ThemeHelper.DrawShape, with no path and no
			// border adjustment.
			ThemeHelper.DrawShape(dc.Graphics, rect, bgBrush, borderPen);
		}
		
		
		/////////////////////////////////////////////////////////////////////
		public virtual void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state)
		{
			Brush bgBrush = null;
			Pen borderPen = null;
			
			// Resolves the fill and border for the control state from props and overrideProps,
			// then calls the virtual brush-and-pen Draw. A subclass that overrides only that
			// overload therefore still draws its own outline on this path.
			ThemeHelper.GetBrushAndPen(rect, props, overrideProps, state, out bgBrush, out borderPen);
			
			Draw(dc, rect, bgBrush, borderPen);
		}
		
		/////////////////////////////////////////////////////////////////////
		public virtual void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state)
		{
			// Subclasses override this to change the rect or shape parameters for a preview only,
			// then fall back to Draw.
			Draw(dc, rect, props, overrideProps, state);
		}
		
		/////////////////////////////////////////////////////////////////////
		public virtual bool SetClientClipping(AtomDC dc, Matrix transform, Size clipSize, int clipMargin, ThemeClipContent clipContent, ThemeProp props, ThemeProp overrideProps)
		{
			// The clip area starts at the origin, so the translation below places content inside
			// the clip area rather than in control coordinates.
			Rectangle rect = new Rectangle(0, 0, clipSize.Width, clipSize.Height);

			// Fit shrinks the area to the client rect from the virtual GetRect, so a subclass's
			// larger insets apply here too. Fill keeps the full size.
			if (clipContent == ThemeClipContent.Fit)
				rect = GetRect(ThemeRect.Client, rect, props.GetBorderWidth(overrideProps));
				
			// Example with Fill: clipSize 100x50 and clipMargin 4 give rect (4, 4, 92, 42), so
			// content is shifted by 4,4 and clipped to 92x42.
			rect.Inflate(-clipMargin, -clipMargin);
			clipSize = rect.Size;
			// Matrix is a reference type, so this translation also changes the caller's transform.
			transform.Translate(rect.X, rect.Y);
				
			return ThemeHelper.DoSetClientClipping(dc, transform, clipSize, props, overrideProps);
		}
		
		/////////////////////////////////////////////////////////////////////
		public virtual Rectangle GetRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth)
		{
			// Client insets the rect by the border width and Window grows it by the same amount.
			// Any other ThemeRect returns the rect unchanged.
			if (rectType == ThemeRect.Client)
				return ThemeHelper.InsetRect(rect, borderWidth);
			else if (rectType == ThemeRect.Window)
				return ThemeHelper.InsetRect(rect, -borderWidth);
			return rect;
		}

		/////////////////////////////////////////////////////////////////////
		protected Rectangle ScaledRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth, Single leftPerc, Single rightPerc, Single topPerc, Single bottomPerc)
		{
			// Each side's offset is the border width plus a share of the rect's width or height,
			// and the casts below truncate it. Example: width 200, height 50, border 2 and 0.15 on
			// every side give 32 on left and right, and 9 on top and bottom (2 + 7.5 = 9.5,
			// truncated).
			Single leftOffset = borderWidth + rect.Width * leftPerc;
			Single rightOffset = borderWidth + rect.Width * rightPerc;
			Single topOffset = borderWidth + rect.Height * topPerc;
			Single bottomOffset = borderWidth + rect.Height * bottomPerc;

			if (rectType == ThemeRect.Client)
				return ThemeHelper.InsetRect(rect, (Int32)leftOffset, (Int32)rightOffset, (Int32)topOffset, (Int32)bottomOffset);
			else if (rectType == ThemeRect.Window)
				return ThemeHelper.InsetRect(rect, (Int32)(-leftOffset), (Int32)(-rightOffset), (Int32)(-topOffset), (Int32)(-bottomOffset));

			return rect;

		}	
		
	}
	#endregion

	#region ThemeRoundedRectShape
	/////////////////////////////////////////////////////////////////////////////
	public class ThemeRoundedRectShape : ThemeShape
	{
		//// DATA MEMBERS ////
		private Int32 _radius;
		
		/////////////////////////////////////////////////////////////////////
		public ThemeRoundedRectShape(Int32 radius)
		{
			// The radius is fixed per subclass (6, 12, 25 or 36 in the subclasses below) and is
			// read by Draw, SetClientClipping and GetRect.
			_radius = radius;
		}
		
		/////////////////////////////////////////////////////////////////////
		public override void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
		{
			// Border width is the pen width truncated to an integer, or 0 when there is no pen. It
			// is passed to RoundRect along with the radius.
			Int32 borderWidth = 0;
			if (borderPen != null)
				borderWidth = (Int32)borderPen.Width;
			GraphicsPath path = ThemeHelper.RoundRect(rect, _radius, borderWidth);
			ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
		}
		
		/////////////////////////////////////////////////////////////////////
		public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state)
		{
			// The preview draws with half the radius by integer division, so 25 becomes 12. The
			// field holds the halved value only while Draw runs and is restored afterwards.
			Int32 saveRadius = _radius;
			_radius /= 2;
			Draw(dc, rect, props, overrideProps, state);
			_radius = saveRadius;
		}

		/////////////////////////////////////////////////////////////////////
		public override bool SetClientClipping(AtomDC dc, Matrix transform, Size clipSize, int clipMargin, ThemeClipContent clipContent, ThemeProp props, ThemeProp overrideProps)
		{
			// Fill clips to the rounded outline itself, built from the inflated rect and the
			// theme's border width. Fit goes through the base class, which insets using this
			// class's GetRect.
			if (clipContent == ThemeClipContent.Fill)
			{
				Rectangle rect = new Rectangle(0, 0, clipSize.Width, clipSize.Height);
				rect.Inflate(-clipMargin, -clipMargin);
				GraphicsPath path = ThemeHelper.RoundRect(rect, _radius, props.GetBorderWidth(overrideProps));
				return ThemeHelper.DoSetClientClipping(dc, transform, path, props, overrideProps);
			}
			return base.SetClientClipping(dc, transform, clipSize, clipMargin, clipContent, props, overrideProps);
		}
		/////////////////////////////////////////////////////////////////////
		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth)
		{
			// Content keeps clear of the corners by half the radius unless the border is wider.
			// Example: radius 25 with border 2 gives max(12, 2) = 12, and radius 6 with border 4
			// gives 4.
			Int32 offset = Math.Max(_radius / 2, borderWidth);
			if (rectType == ThemeRect.Client)
				return ThemeHelper.InsetRect(rect, offset);
			else if (rectType == ThemeRect.Window)
				return ThemeHelper.InsetRect(rect, -offset);
			return rect;
		}
	}
	#endregion
	
	#region ThemePathShape
	/////////////////////////////////////////////////////////////////////////////
	public class ThemePathShape : ThemeShape
	{
		//// DATA MEMBERS ////
		protected ThemeShapeData[] _data;
		
		/////////////////////////////////////////////////////////////////////
		protected virtual void InitShapeData()
		{
		}
		
		/////////////////////////////////////////////////////////////////////
		public ThemePathShape()
		{
			// The virtual InitShapeData runs from this base constructor, so a subclass override
			// fills _data before that subclass's own constructor body runs. Without an override,
			// _data stays null.
			InitShapeData();
		}
		
		/////////////////////////////////////////////////////////////////////
		public override void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
		{
			Int32 borderWidth = 0;
			if (borderPen != null)
				borderWidth = (Int32)borderPen.Width;
				
			// The path is rebuilt on every draw from the current rect and the border width, which
			// is truncated from the pen width.
			ThemeHelper.DrawShape(dc.Graphics, CreatePath(rect, borderWidth), bgBrush, borderPen);
		}

		/////////////////////////////////////////////////////////////////////
		public override bool SetClientClipping(AtomDC dc, Matrix transform, Size clipSize, int clipMargin, ThemeClipContent clipContent, ThemeProp props, ThemeProp overrideProps)
		{
			// Fill clips to this shape's own path, built anew on each call from the inflated rect
			// and the theme's border width.
			if (clipContent == ThemeClipContent.Fill)
			{
				Rectangle rect = new Rectangle(0, 0, clipSize.Width, clipSize.Height);
				rect.Inflate(-clipMargin, -clipMargin);
				return ThemeHelper.DoSetClientClipping(dc, transform, CreatePath(rect, props.GetBorderWidth(overrideProps)), props, overrideProps);
			}
			return base.SetClientClipping(dc, transform, clipSize, clipMargin, clipContent, props, overrideProps);
		}
		
		/////////////////////////////////////////////////////////////////////
		protected virtual GraphicsPath CreatePath(Rectangle rect, Int32 borderWidth)
		{
			// Subclasses can override this to build their path another way. The default walks the
			// shape's own _data table.
			return CreatePath(_data, rect, borderWidth);
		}
		
		/////////////////////////////////////////////////////////////////////
		protected GraphicsPath CreatePath(ThemeShapeData[] data, Rectangle rect, Int32 borderWidth)
		{
			// ThemeHelper.AdjustBorderRect supplies the origin and size that the unit-square path
			// is mapped onto.
			Int32 maskWidth, maskHeight, maskX, maskY;

			// Calculate advanced dimensions
			
			ThemeHelper.AdjustBorderRect(rect, borderWidth, out maskX, out maskY, out maskWidth, out maskHeight);

			// Add shapes to the path
			GraphicsPath path = new GraphicsPath(FillMode.Winding);
			// Rows run in table order. Lines and arcs join to the previous element in the same
			// figure, so the row order defines the outline.
			for (int i = 0; i < data.Length; ++i)
			{
				// StartFigure is called before the element is added, so a Start row's element
				// begins the new figure.
				if (data[i].Cmd == ShapeCmd.Start)
					path.StartFigure();

				if (data[i].Element == ShapeElement.Line)
				{
					path.AddLine(data[i].X, data[i].Y, data[i].Width, data[i].Height);
				}
				else if (data[i].Element == ShapeElement.Arc)
				{
					path.AddArc(data[i].X, data[i].Y, data[i].Width, data[i].Height, 
									data[i].StartAng, data[i].SweepAng);
				}
				else if (data[i].Element == ShapeElement.Ellipse)
				{
					path.AddEllipse(data[i].X, data[i].Y, data[i].Width, data[i].Height);
				}
				
				// Close is checked after adding, so a Close row's element is the last one in its
				// figure.
				if (data[i].Cmd == ShapeCmd.Close)
					path.CloseFigure();
			}
		
			// Translate and then Scale, in the default prepend order, scale points first and shift
			// them second. Unit point (0, 0) lands at (maskX, maskY), and (1, 1) at (maskX +
			// maskWidth, maskY + maskHeight).
			Matrix mx = new Matrix();
			mx.Translate(maskX, maskY);
			mx.Scale(maskWidth, maskHeight);

			path.Transform(mx);
						
			return path;
		}
	}
	#endregion
	
	#region Finished Shape Objects
	/////////////////////////////////////////////////////////////////////
	public class RectangleShapeObj : ThemeShape 
	{
		public override String Name { get { return "Rectangle"; }}
		public RectangleShapeObj() {}

	}
	
	/////////////////////////////////////////////////////////////////////
	public class RoundedRect1ShapeObj : ThemeRoundedRectShape 
	{
		public override String Name { get { return "Rounded Rectangle 1"; }}
		public RoundedRect1ShapeObj() : base(6) {}		
	}
	
	/////////////////////////////////////////////////////////////////////
	public class RoundedRect2ShapeObj : ThemeRoundedRectShape 
	{
		public override String Name { get { return "Rounded Rectangle 2"; }}
		public RoundedRect2ShapeObj() : base(12) {}		
	}
	
	/////////////////////////////////////////////////////////////////////
	public class RoundedRect3ShapeObj : ThemeRoundedRectShape 
	{
		public override String Name { get { return "Rounded Rectangle 3"; }}
		public RoundedRect3ShapeObj() : base(25) {}		
	}
	
	/////////////////////////////////////////////////////////////////////
	public class RoundedRect4ShapeObj : ThemeRoundedRectShape 
	{
		public override String Name { get { return "Rounded Rectangle 4"; }}
		public RoundedRect4ShapeObj() : base(36) {}		
	}
		
	/////////////////////////////////////////////////////////////////////
	public class CircleShapeObj : ThemePathShape 
	{
		public override String Name { get { return "Circle"; }}

		/////////////////////////////////////////////////////////////////////
		protected override void InitShapeData()
		{
			// One full 360-degree arc over the whole unit square, starting at 180 degrees, which
			// is the left side.
			_data = new ThemeShapeData[]
			{
				new ThemeShapeData(ShapeCmd.Start, ShapeElement.Arc, 0F, 0F, 1F, 1F, 180F, 360F)
			};
		}

		/////////////////////////////////////////////////////////////////////
		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth)
		{
			// Each side is inset by the border plus 15% of the rect's width or height.
			return ScaledRect(rectType, rect, borderWidth, .15f, .15f, .15f, .15f);
		}
	}
	
	/////////////////////////////////////////////////////////////////////
	public class CapsuleShapeObj : ThemeShape 
	{
		public override String Name { get { return "Capsule"; }}
		
		/////////////////////////////////////////////////////////////////////
		public CapsuleShapeObj()
		{
		}

		/////////////////////////////////////////////////////////////////////
		public override void Draw(AtomDC dc, Rectangle rect, Brush bgBrush, Pen borderPen)
		{
			Int32 borderWidth = 0;
			if (borderPen != null)
				borderWidth = (Int32)borderPen.Width;
			// ThemeHelper.Capsule can return null, and then nothing is drawn.
			GraphicsPath path = ThemeHelper.Capsule(rect, borderWidth);
			if (path == null)
				return;

			ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
		}

		/////////////////////////////////////////////////////////////////////
		public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ThemeProp overrideProps, ControlState state)
		{
			// The preview caps the height at two thirds of the width and centres it vertically.
			// Example: 90x100 gives minDimension 60, so Y moves down by 20 and the height becomes
			// 60. A rect that is already flatter is left alone.
			Int32 minDimension = rect.Width * 2 / 3;
			if (rect.Height > minDimension)
			{
				rect.Y += (rect.Height - minDimension) / 2;
				rect.Height = minDimension;
			}
			Draw(dc, rect, props, overrideProps, state);
		}
		
		/////////////////////////////////////////////////////////////////////
		public override bool SetClientClipping(AtomDC dc, Matrix transform, Size clipSize, int clipMargin, ThemeClipContent clipContent, ThemeProp props, ThemeProp overrideProps)
		{
			if (clipContent == ThemeClipContent.Fill)
			{
				Rectangle rect = new Rectangle(0, 0, clipSize.Width, clipSize.Height);
				rect.Inflate(-clipMargin, -clipMargin);
				GraphicsPath path = ThemeHelper.Capsule(rect, props.GetBorderWidth(overrideProps));
				// Without a capsule path no clip is set and false is returned, in line with Draw's
				// early return.
				if (path == null)
					return false;
				return ThemeHelper.DoSetClientClipping(dc, transform, path, props, overrideProps);
			}
			return base.SetClientClipping(dc, transform, clipSize, clipMargin, clipContent, props, overrideProps);
		}
		
		/////////////////////////////////////////////////////////////////////
		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth)
		{
			return ScaledRect(rectType, rect, borderWidth, .15f, .15f, .15f, .15f);
		}
		
	}

	/////////////////////////////////////////////////////////////////////
	public class OctagonShapeObj : ThemePathShape 
	{
		public override String Name { get { return "Octagon"; }}

		/////////////////////////////////////////////////////////////////////
		protected override void InitShapeData()
		{
			// Four lines form the four axis-aligned sides. The diagonal corners come from the path
			// joining each line's end to the next line's start, and Close joins the last line back
			// to the first.
			_data = new ThemeShapeData[] 
			{
				new ThemeShapeData(ShapeCmd.Start, ShapeElement.Line, 1F - .7071F, 0F, .7071F, 0F, 0F, 0F),
				new ThemeShapeData(ShapeCmd.None, ShapeElement.Line, 1F, 1F - .7071F, 1F, .7071F, 0F, 0F),
				new ThemeShapeData(ShapeCmd.None, ShapeElement.Line, .7071F, 1F, 1F - .7071F, 1F, 0F, 0F),
				new ThemeShapeData(ShapeCmd.Close, ShapeElement.Line, 0F, .7071F, 0F, 1F - .7071F, 0F, 0F),
			};
		}
		
		/////////////////////////////////////////////////////////////////////
		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth)
		{
			return ScaledRect(rectType, rect, borderWidth, .15f, .15f, .15f, .15f);
		}
	}

	/////////////////////////////////////////////////////////////////////
	public class LeftArrowShapeObj : ThemePathShape 
	{
		public override String Name { get { return "Left Arrow"; }}
		
		/////////////////////////////////////////////////////////////////////
		protected override void InitShapeData()
		{
			// The tip is at (0, 0.5). The head spans x from 0 to 0.43, and the shaft runs from
			// 0.43 to 1 between y 0.25 and 0.75. The last line returns to the tip.
			_data = new ThemeShapeData[] 
			{
				new ThemeShapeData(ShapeCmd.Start, ShapeElement.Line, 0F, .5F, .43F, 0F, 0F, 0F),
				new ThemeShapeData(ShapeCmd.None, ShapeElement.Line, .43F, .25F, 1F, .25F, 0F, 0F),
				new ThemeShapeData(ShapeCmd.None, ShapeElement.Line, 1F, .75F, .43F, .75F, 0F, 0F),
				new ThemeShapeData(ShapeCmd.None, ShapeElement.Line, .43F, 1F, 0F, .5F, 0F, 0F),
			};
		}
		
		/////////////////////////////////////////////////////////////////////
		public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, Int32 borderWidth)
		{
			// Content stays off the arrow head with a 25% left inset and no extra right inset,
			// plus 25% at top and bottom.
			return ScaledRect(rectType, rect, borderWidth, .25f, 0F, .25f, .25f);
		}
	}
	#endregion
}
