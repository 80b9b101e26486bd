using System;
using System.Xml;
using System.Xml.XPath;

using System.Drawing;

using PelteMex;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	/// <summary>
	/// A straight line across its bounding box; the slope direction decides which corners it joins.
	/// </summary>
	public class Line : AtomClosed
	{	
		private const float VERTICAL_THRESHOLD		= 20.0f;	// lines whose height is greater than this are considered vertical
		private const float HORIZONTAL_THRESHOLD	= 0.026f;	// lines whose slope * VERTICAL_THRESHOLD is greater than this are considered horizontal
		private const int VERTICAL_LINE_THRESHOLD	= 10;		// lines whose width is less than this quantity pixels will be drawn vert
		private const int HORIZONTAL_LINE_THRESHOLD	= 10;		// lines whose height is less than this quantity pixels will be drawn horz
		private const int _PointCloseEnough			= 5;		// points within this many pixels of the line are regarded as being hit by the line

		/// <summary>
		/// True when the line runs from upper left to lower right, false for upper right to lower
		/// left.
		/// </summary>
		private bool _ULtoLR;

		public bool SlopeDown
		{
			get { return _ULtoLR; }
			set { _ULtoLR = value; }
		}

		//===============================================
		// Atom properties. 

		private readonly String _currentVersion = "1.0";

		public static String XmlNode_Object = "line";


		public override String XmlNode_ObjectProp => XmlNode_Object;

		public override String FriendlyObjectName => "Line";


		public override ThemeIntRef BorderWidth
		{
			get { return base.BorderWidth; }
			set
			{
				int curBorderWidth = _propHelper.BorderWidth.CurVal;
				base.BorderWidth = value;

				// Since the line is special case, we need to know if it is already drawn as
				// a special case direction (horizontal/vertical).  If it is, we don't want to 
				// change it on a change in BorderWidth.
				Rectangle r = _boundingBox;
				// A line already drawn as vertical or horizontal has its thin side equal to the
				// old border width; that side follows the new width so the line stays straight.
				if (curBorderWidth == _boundingBox.Width)	// if vertical, mod bounding horz
				{
					_boundingBox = new Rectangle(r.X, r.Y, _propHelper.BorderWidth.CurVal, r.Height);
				}
				else if (curBorderWidth == _boundingBox.Height)	// if horz, mod bounding vert
				{
					_boundingBox = new Rectangle(r.X, r.Y, r.Width, _propHelper.BorderWidth.CurVal);
				}

				_minimumSize = _propHelper.BorderWidth.CurVal;
			}
		}

		public Rectangle LiteralBoundingBox
		{
			set
			{
				BoundingBox = value;
			}
		}

		public override void ResizeBoundingBox(Rectangle rect)
		{
			Rectangle oldRect = BoundingBox;

			BoundingBox = rect;

			// Dragging one edge past the opposite edge mirrors the box on one axis, which reverses
			// the slope.
			if (NeedsToInvert(oldRect, BoundingBox))
				_ULtoLR = !_ULtoLR;
		}

		private bool NeedsToInvert(Rectangle oldRect, Rectangle newRect)
		{
			bool horzInvert = false;
			bool vertInvert = false;

			if (newRect.Left < oldRect.Left && newRect.Right == oldRect.Left)
				horzInvert = true;
			else if (newRect.Right > oldRect.Right && newRect.Left == oldRect.Right)
				horzInvert = true;

			if (newRect.Top < oldRect.Top && newRect.Bottom == oldRect.Top)
				vertInvert = true;
			else if (newRect.Bottom > oldRect.Bottom && newRect.Top == oldRect.Bottom)
				vertInvert = true;

			// Flipping on both axes, or neither, keeps the same diagonal, so only a flip on
			// exactly one axis inverts.
			return (horzInvert || vertInvert) && !(horzInvert == vertInvert);
		}


		public override bool ContainsLocalPoint(Point point)
		{
			// A box this thin is hard to hit, so the hit area is widened by 2 pixels on the left
			// and 3 on the right, 5 in all.
			if (_boundingBox.Width <= 2.5)
			{
				Rectangle adjustedBoundingBox = _boundingBox;
				adjustedBoundingBox.X -= 2;
				adjustedBoundingBox.Width += 5;
				return adjustedBoundingBox.Contains(point);
			}
			else if (_boundingBox.Height <= 2.5)
			{
				Rectangle adjustedBoundingBox = _boundingBox;
				adjustedBoundingBox.Y -= 2;
				adjustedBoundingBox.Height += 5;
				return adjustedBoundingBox.Contains(point);
			}		

			if (!base.ContainsLocalPoint(point))
				return false;

			// A selected line is hit anywhere in its box so it can be grabbed by its handles.
			if (Selected)
				return true;

			EndPoints(out Point p1, out Point p2);
			float lineY = YGivenLineX(p1, p2, point.X);

			// For a vertical line any Y inside the box is on the line.
			if (lineY == -1)	// vertical line
				lineY = point.Y;

			return Within(lineY, point.Y, _PointCloseEnough);
		}

		private bool Within(float v1, float v2, float dist)
		{
			return Math.Abs(v1 - v2) <= dist;
		}

		private float YGivenLineX(Point p1, Point p2, float x)
		{
			float m;

			// A result of -1 marks a vertical line for the caller.
			if (p2.X - p1.X == 0.0f) // vertical line
				return -1;

			// A horizontal line returns its own Y here.
			if (p2.Y - p1.Y == 0.0f)
				return p1.Y;

			// The cast to float keeps the slope from being cut to an integer, e.g. 3/4 gives 0.75
			// rather than 0.
			m = (p2.Y - p1.Y) / (float)(p2.X - p1.X);

			return p1.Y + m * (x - p1.X);
		}

		private PropertyPaneProperty [] _properties = new PropertyPaneProperty []
		{
			new PropertyPaneProperty("SubClassId", 5),

			new PropertyPaneProperty("Hidden",	14),
			new PropertyPaneProperty("Disabled",	15),
			new PropertyPaneProperty("Locked", 20),

			new PropertyPaneProperty("Name",	16),

			// border color, border width, border style
			new PropertyPaneProperty("BorderColor",	10),
			new PropertyPaneProperty("BorderWidth",	11),
			new PropertyPaneProperty("BorderStyle",	12),

			// This is the interface to access all aspects of script execution.
			new PropertyPaneProperty("Events",	17),

			// inner just (for user-visible graphic)
			new PropertyPaneProperty("HorizontalAlignment", 57),
			new PropertyPaneProperty("VerticalAlignment", 58)
		};

		public override System.Collections.IEnumerator GetPropertyEnumerator () => _properties.GetEnumerator ();

		public override Theme.Class ClassType => Theme.Class.Line;

		//===============================================
		// Construction, and Serialization
		//===============================================

		// The drag-start constructor.
		public Line(MainWindow mainWindow) : base(mainWindow)
		{
			Capabilities = Capability.Editable | Capability.Modifiable | Capability.Movable
							| Capability.Saveable | Capability.Sizable;	 // outline width and height

			_ULtoLR = true;
		}

		public Line(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			Load(node, bDisplay);
		}

		/// <summary>
		/// The ULtoLR child sets the slope and defaults to false when its value cannot be read; the
		/// base class's property child is passed to the base loader.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			XPathNodeIterator eChildren = node.SelectChildren(XPathNodeType.Element);
			while (eChildren.MoveNext())
			{
				String childName = eChildren.Current.Name;
				if (String.Equals(childName, "ULtoLR", StringComparison.OrdinalIgnoreCase)) 
				{
					_ULtoLR = TextConverter.Bool (eChildren.Current.GetAttribute(XmlAttr_Value, string.Empty), false);
				}
				else if (String.Equals(childName, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					base.Load(eChildren.Current, bDisplay);
				}
			}

			return true;
		}

		public override void Save(XmlWriter outputWriter)
		{
			// The ULtoLR child is written before the base properties inside the line element, the
			// layout Load reads back.
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString ("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);

			outputWriter.WriteStartElement("ULtoLR");
				outputWriter.WriteAttributeString(XmlAttr_Value, _ULtoLR.ToString());
			outputWriter.WriteEndElement();

			base.Save(outputWriter);

			outputWriter.WriteEndElement();
		}

		//===============================================
		// Cloning and copying
		//===============================================

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			Line line = sourceAtom as Line;

			// Copying from a non-Line does nothing, not even the base copy.
			if (line == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			_ULtoLR = line._ULtoLR;
		}

		//===============================================
		// Drawing
		//===============================================

		protected override void OnDraw(AtomDC dc)
		{
			EndPoints(out Point p1, out Point p2);
			ControlState borderState = Enabled ? ControlState.Normal : ControlState.Disabled;
			_propHelper.DrawLine(dc, p1, p2, borderState);
		}

		private void EndPoints(out Point p1, out Point p2)
		{
			Rectangle rect = LocalRect;

			p1 = new Point(_ULtoLR ? rect.Left : rect.Right, rect.Top);
			p2 = new Point(_ULtoLR ? rect.Right : rect.Left, rect.Bottom);

			bool isVertical = (rect.Width <= VERTICAL_LINE_THRESHOLD);
			bool isHorz = rect.Height <= HORIZONTAL_LINE_THRESHOLD;

			// A box thin on only one axis is drawn as a straight line through its middle; a box
			// thin on both axes keeps its diagonal.
			if ((isVertical || isHorz) && // If either is true, but not both
			    (isVertical != isHorz))
			{
				if (isVertical)
				{
					// For example a box at X 100 with width 8 draws a vertical line at X 104.
					p1.X = rect.X + rect.Width / 2;
					p2.X = p1.X;
				}
				else
				{
					p1.Y = rect.Y + rect.Height / 2;
					p2.Y = p1.Y;
				}
			}
		}
	}
}
