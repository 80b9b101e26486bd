/*
 * Defines three kinds of screen objects: a button shaped by a polygon, a hot spot built on that
 * button, and a titled group box. The shape is kept in a VertexArray, which holds parallel point
 * and path-type arrays. Every change to those arrays rebuilds the array's bounding box and its
 * closed GraphicsPath. FreeformButton scales that path into its own box to get a fill path, a
 * child clipping region and a hit-test region. It rebuilds all three whenever its vertices, border
 * width or transform change. Both the button and the group box save to XML elements and load back
 * from them, passing the inner element to the base class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;
using PelteMex.Themes;
using PelteMex.Core;
using PelteMex.WinControls;
using PelteMex.LWData;
using PelteMex.Native;

namespace PelteMex.Atom
{
	/* freeformButton.cs*/
	public class FreeformButton : Button
	{
		/// <summary>
		/// Element name written by Save and returned by XmlNode_ObjectProp; FreeformHotspot.Load
		/// looks for a child element with this same name.
		/// </summary>
		public static string XmlNode_Object = "freeformButton";
		private readonly string _currentVersion = "1.0";

		/// <summary>
		/// Null until SetVerticies or LoadVertexList supplies one; SetClipRegion does nothing while
		/// it is null.
		/// </summary>
		protected VertexArray _vertexArray = null;
		/// <summary>
		/// Built from the vertex path scaled to the bounding box size, with no offset. It is used
		/// by ContainsLocalPoint, IntersectsWithScreenRect and SetPostDrawClipping.
		/// </summary>
		protected Region        _hitTestRegion;
		/// <summary>
		/// Same shape as _graphicsPath; SetChildClipping uses it so children are clipped to the
		/// polygon instead of the rectangle.
		/// </summary>
		protected Region        _childClipRegion;
		/// <summary>
		/// Vertex path mapped into the border-adjusted local rectangle; DrawBody fills it and
		/// DrawFreeformBorder strokes it.
		/// </summary>
		protected System.Drawing.Drawing2D.GraphicsPath _graphicsPath;

		public override string FriendlyObjectName { get { return "Freeform Button"; } }
		public override string XmlNode_ObjectProp { get { return XmlNode_Object; } }

		/// <summary>
		/// Hides the base property so that each width change also rebuilds the clip shapes.
		/// SetClipRegion derives its inset rectangle from BorderWidth.
		/// </summary>
		public new ThemeIntRef BorderWidth
		{
			get { return _propHelper.BorderWidth; }
			set
			{
				base.BorderWidth = value;
				SetClipRegion();
			}
		}

		public VertexArray VertexArray
		{
			get { return _vertexArray; }
		}

		public FreeformButton(MainWindow mainWindow) : base(mainWindow)
		{
			_centerUsageCount = true;
		}

		/// <summary>
		/// Chains to the one-argument constructor and stores only the rectangle as the bounding
		/// box.
		/// </summary>
		public FreeformButton(MainWindow mainWindow, Color bodyColor, Color borderColor, int borderThickness, System.Drawing.Rectangle rect) : this(mainWindow)
		{
			_boundingBox = rect;
		}

		public FreeformButton(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			Load(node, bDisplay);
		}

		/// <summary>
		/// Takes the caller's array by reference instead of copying it, then rebuilds the fill path
		/// and regions from it.
		/// </summary>
		public void SetVerticies(VertexArray vertList)
		{
			_vertexArray = vertList;
			SetClipRegion();
		}

		/// <summary>
		/// Scans the direct child elements, with case-insensitive name checks: vertexList feeds
		/// LoadVertexList and the base element name goes to base.Load. SetClipRegion runs only
		/// after the loop because it needs both the vertices and the box and border width that
		/// base.Load restores. Returns true in every case.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			// Let's look through all the child nodes.
			XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
			while (iterator.MoveNext())
			{
				if (String.Compare(iterator.Current.Name, "vertexList", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					LoadVertexList(iterator);
				else if (String.Compare(iterator.Current.Name, base.XmlNode_ObjectProp, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					base.Load(iterator.Current, bDisplay);
			}
			SetClipRegion();
			return true;
		}

		/// <summary>
		/// Writes freeformButton(version, name), then the base content, then an optional
		/// vertexList(count) holding one vertex(X, Y, type) per point. Numbers use the invariant
		/// culture, so 0.5 is always written as "0.5" and LoadVertexList can parse it on any
		/// locale.
		/// </summary>
		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(FreeformButton.XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);
			base.Save(outputWriter);

			if (_vertexArray != null) {
				outputWriter.WriteStartElement("vertexList");
				outputWriter.WriteAttributeString("count", _vertexArray.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));

				for (int i = 0; i < _vertexArray.Length; ++i) {
					outputWriter.WriteStartElement("vertex");
					outputWriter.WriteAttributeString("X", _vertexArray[i].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
					outputWriter.WriteAttributeString("Y", _vertexArray[i].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
					outputWriter.WriteAttributeString(XmlAttr_Type, _vertexArray.TypeAt(i).ToString());
					outputWriter.WriteEndElement();
				}
				outputWriter.WriteEndElement();
			}
			outputWriter.WriteEndElement();
		}

		/// <summary>
		/// A source that is not a FreeformButton leaves this object untouched, and the base copy is
		/// skipped too. The vertex array, regions and path are cloned, so later edits to one button
		/// do not reach the other.
		/// </summary>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			FreeformButton srcBtn = sourceAtom as FreeformButton;
			if (srcBtn == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
			if (srcBtn._vertexArray != null && srcBtn._vertexArray.Length > 0)
				_vertexArray = (VertexArray)srcBtn._vertexArray.Clone();
			if (srcBtn._childClipRegion != null)
				_childClipRegion = srcBtn._childClipRegion.Clone();
			if (srcBtn._hitTestRegion != null)
				_hitTestRegion = srcBtn._hitTestRegion.Clone();
			if (srcBtn._graphicsPath != null)
				_graphicsPath = (System.Drawing.Drawing2D.GraphicsPath)srcBtn._graphicsPath.Clone();
		}

		protected override bool SetChildClipping(AtomDC dc)
		{
			return dc.SetClientSpace(_localMatrix, _childClipRegion);
		}

		protected override void OnDraw(AtomDC dc)
		{
			DrawBody(dc);
		}

		/// <summary>
		/// The border is drawn after the children so it stays on top of them. GetState and SetState
		/// bracket the clipping change, so the base call sees the state it had before. Hot spots
		/// skip the border.
		/// </summary>
		protected override void PostDrawChildren(AtomDC dc)
		{
			if (this as FreeformHotspot == null) {
				AtomDcState dcState = dc.GetState();
				SetClipping(dc);
				DrawFreeformBorder(dc);
				dc.SetState(dcState);
			}
			base.PostDrawChildren(dc);
		}

		protected override void SetPostDrawClipping(AtomDC dc)
		{
			dc.SetClientSpace(_localMatrix, _hitTestRegion);
		}

		/// <summary>
		/// The vertex path is treated as a unit shape: scaling by the rectangle's size and moving
		/// by its corner maps vertex (0.5, 1) in a rectangle at (100, 50) sized 40x20 to (120, 70).
		/// </summary>
		private System.Drawing.Drawing2D.GraphicsPath GetHighlightPath(Rectangle rect)
		{
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
			matrix.Translate(rect.X, rect.Y);
			matrix.Scale(rect.Width, rect.Height);
			System.Drawing.Drawing2D.GraphicsPath path = (System.Drawing.Drawing2D.GraphicsPath)this.VertexArray.GraphicsPath.Clone();
			path.Transform(matrix);
			return path;
		}

		protected override void DrawOutlineHighlight(Graphics g, HighlightInfo highlightInfo)
		{
			System.Drawing.Drawing2D.GraphicsPath path = GetHighlightPath(highlightInfo.ScreenBounds);
			ThemeHelper.DrawBorder(g, path, highlightInfo.OutlinePen);
			path.Dispose();
		}

		protected override void DrawOverlayHighlight(Graphics g, HighlightInfo highlightInfo)
		{
			System.Drawing.Drawing2D.GraphicsPath path = GetHighlightPath(highlightInfo.ScreenBounds);
			g.FillPath(highlightInfo.OverlayBrush, path);
			path.Dispose();
		}

		/// <summary>
		/// Builds a region from the highlight path, converts it to a GDI region handle and inverts
		/// those pixels directly on the graphics surface's device context. The device context is
		/// released and the handle deleted before the path is disposed.
		/// </summary>
		protected override void DrawInvertHighlight(Graphics g, HighlightInfo highlightInfo)
		{
			System.Drawing.Drawing2D.GraphicsPath path = GetHighlightPath(highlightInfo.ScreenBounds);
			Region region = new Region(path);
			if (region == null)
				return;

			IntPtr rgnHandle = region.GetHrgn(g);
			IntPtr gphSurfaceHandle = g.GetHdc();
			GDI.InvertRgn(gphSurfaceHandle, rgnHandle);
			g.ReleaseHdc(gphSurfaceHandle);
			GDI.DeleteObject(rgnHandle);

			path.Dispose();
		}

		/// <summary>
		/// While selected, hit testing defers to the base test. Otherwise only points inside the
		/// polygon region count.
		/// </summary>
		public override bool ContainsLocalPoint(Point point)
		{
			if (this.Selected)
				return base.ContainsLocalPoint(point);
			return _hitTestRegion.IsVisible(point);
		}

		/// <summary>
		/// Works on a clone, so the stored hit region keeps its local coordinates. The clone is
		/// mapped by _screenMatrix and then intersected with the screen rectangle.
		/// </summary>
		public override bool IntersectsWithScreenRect(Rectangle rect)
		{
			Region region = _hitTestRegion.Clone();
			region.Transform(_screenMatrix);
			region.Intersect(rect);
			return (!region.IsEmpty(Graphics));
		}

		protected void DrawBody(AtomDC dc)
		{
			// Fills only when the background or the gradient color has some opacity; with both
			// fully transparent, nothing is painted.
			if (BgColor.CurVal.A > 0 || BgGradientColor.CurVal.A > 0) {
				Color bgColor = ThemeHelper.StateColor(BgColor, _state);
				dc.Graphics.FillPath(ThemeHelper.CreateBrush(LocalRect, BgGradient.CurVal, bgColor, BgGradientColor.CurVal), _graphicsPath);
			}
		}

		protected void DrawFreeformBorder(AtomDC dc)
		{
			// Outside Use mode, a transparent body with no visible border would leave nothing on
			// screen, so a gray 2-pixel dash-dot outline is drawn instead and the method returns.
			if (Mode != ApplicationMode.Use && (Color)this.BgColor == Color.Transparent)
				if ((Color)this.BorderColor == Color.Transparent || this.BorderWidth == 0) {
					System.Drawing.Pen dashPen = new System.Drawing.Pen(Color.Gray);
					dashPen.Width = 2;
					dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
					DrawFreeformBorder(dc.Graphics, dashPen);
					dashPen.Dispose();
					return;
				}

			// The themed pen goes to the overload below, which returns at once when no pen is
			// produced.
			DrawFreeformBorder(dc.Graphics, ThemeHelper.CreatePen(this.BorderColor, this.BorderWidth, this.BorderStyle));
		}

		protected void DrawFreeformBorder(Graphics g, System.Drawing.Pen pen)
		{
			if (pen == null)
				return;
			ThemeHelper.DrawBorder(g, _graphicsPath, pen);
		}

		/// <summary>
		/// Every transform type rebuilds the regions here, before the base class handles the
		/// change.
		/// </summary>
		public override void OnTransformChanged(AtomTransformType type)
		{
			SetClipRegion();
			base.OnTransformChanged(type);
		}

		/// <summary>
		/// Uses the same unit shape twice. The fill path and child clip are scaled into the
		/// rectangle that AdjustBorderRect derives from LocalRect and BorderWidth, where (1, 1)
		/// lands at (x + w, y + h). The hit region is scaled by the bounding box size alone, so (1,
		/// 1) lands at (Width, Height) from the origin. New Matrix objects keep the two transforms
		/// apart.
		/// </summary>
		private void SetClipRegion()
		{
			if (_vertexArray == null)
				return;

			int x, y, w, h;
			ThemeHelper.AdjustBorderRect(LocalRect, this.BorderWidth, out x, out y, out w, out h);

			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
			matrix.Translate(x, y);
			matrix.Scale(w, h);

			// updated to use the vertex array graphics path instead of rolling its own
			_graphicsPath = (System.Drawing.Drawing2D.GraphicsPath) _vertexArray.GraphicsPath.Clone();
			_graphicsPath.Transform(matrix);
			_childClipRegion = new Region(_graphicsPath);

			System.Drawing.Drawing2D.GraphicsPath hitPath = (System.Drawing.Drawing2D.GraphicsPath) _vertexArray.GraphicsPath.Clone();
			matrix = new System.Drawing.Drawing2D.Matrix();
			matrix.Scale(_boundingBox.Width, _boundingBox.Height);
			hitPath.Transform(matrix);
			_hitTestRegion = new Region(hitPath);
		}

		private void LoadVertexList(XPathNodeIterator nodeIter)
		{
			// A missing or unreadable count becomes 0, which stops the loop below before any
			// vertex is read.
			int count = TextConverter.Int(nodeIter.Current.GetAttribute("count", String.Empty), 0);
			List<VertexArrayItem> vertLst = new List<VertexArrayItem>();
			float x, y;
			System.Drawing.Drawing2D.PathPointType type;

			XPathNodeIterator iter = nodeIter.Current.SelectChildren(XPathNodeType.Element);
			int i = 0;
			// The index i counts every child element, not only vertex elements. So with count 3, a
			// non-vertex element among the first three children leaves just two vertices.
			while (iter.MoveNext())
			{
				if (i >= count)
					break;
				if (String.Compare(iter.Current.Name, "vertex", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
					x = TextConverter.Float(iter.Current.GetAttribute("X", String.Empty), 0);
					y = TextConverter.Float(iter.Current.GetAttribute("Y", String.Empty), 0);
					// Each loaded vertex gets PathPointType.Line.
					type = System.Drawing.Drawing2D.PathPointType.Line;
					vertLst.Add(new VertexArrayItem(x, y, type));
				}
				++i;
			}
			// An existing array is refilled in place through SetArray, which rebuilds its bounds
			// and path.
			if (_vertexArray == null)
				_vertexArray = new VertexArray();
			_vertexArray.SetArray(vertLst);
		}
	}

	/// <summary>
	/// Uses the freeform shape only to hit test and outline while editing. Its body is not filled
	/// in Use mode, and PostDrawChildren skips its border.
	/// </summary>
	public class FreeformHotspot : FreeformButton
	{
		public override string FriendlyObjectName { get { return "Freeform Hot Spot"; } }

		/// <summary>
		/// Returns the fixed list below, not the button's property list, so the property pane
		/// offers only these entries.
		/// </summary>
		public override System.Collections.IEnumerator GetPropertyEnumerator()
		{
			return _properties.GetEnumerator();
		}

		private readonly string _currentVersion = "1.0";

		private PropertyPaneProperty[]  _properties = new PropertyPaneProperty[] {
														new PropertyPaneProperty("Disabled", 15),
														new PropertyPaneProperty("Scannable", 59),
														new PropertyPaneProperty("Name", 16),
														new PropertyPaneProperty("Events", 17),
														new PropertyPaneProperty("AudioCue", 1000),
														new PropertyPaneProperty("HorizontalAlignment", 57),
														new PropertyPaneProperty("VerticalAlignment", 58),
		};

		/// <summary>
		/// Starts with transparent colors, zero thickness and an empty rectangle, then restricts
		/// capabilities in Init.
		/// </summary>
		public FreeformHotspot(MainWindow mainWindow) : base(mainWindow, System.Drawing.Color.Transparent, System.Drawing.Color.Transparent, 0, new Rectangle())
		{
			Init();
		}

		/// <summary>
		/// Calls Init after the base constructor has run Load, so loaded data cannot change the
		/// capability set.
		/// </summary>
		public FreeformHotspot(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : base(mainWindow, node, bDisplay)
		{
			Init();
		}

		private void Init()
		{
			this.Capabilities = Capability.Selectable | Capability.Editable | Capability.Modifiable | Capability.Movable | Capability.Saveable | Capability.Sizable;
		}

		/// <summary>
		/// Replaces the button's body fill. Outside Use mode it draws an interleaved two-color
		/// outline along the polygon; in Use mode it draws nothing.
		/// </summary>
		protected override void OnDraw(AtomDC dc)
		{
			if (Mode != ApplicationMode.Use)
				ThemeHelper.DrawInterleaveBorder(dc.Graphics, this._graphicsPath, Hotspot.INTERLEAVE_LINE_WIDTH, Hotspot.INTERLEAVE_COLOR1, Hotspot.INTERLEAVE_COLOR2);
		}

		/// <summary>
		/// Expects a wrapper element whose freeformButton child holds the button data. Any other
		/// child is ignored, and the version is read but does not change the result.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			//Let's take version.
			String version = node.GetAttribute("version", String.Empty);

			// Let's look through all the child nodes.
			XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
			while (iterator.MoveNext()) {
				if (String.Compare(iterator.Current.Name, "freeformButton", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
					// This is the new freeformButton structure introduced in v1.6
					base.Load(iterator.Current, bDisplay);
				}
			}
			return true;
		}

		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement("FreeformHotspot");//This node is needed to keep backward compatibility with Recorder 1
			outputWriter.WriteAttributeString("version", _currentVersion);
			// The base Save writes the nested freeformButton element that Load looks for, so Save
			// and Load stay paired.
			base.Save(outputWriter);
			outputWriter.WriteEndElement();
		}

		/// <summary>
		/// Non-hot-spot sources are rejected here, before FreeformButton's own type check runs.
		/// </summary>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			FreeformHotspot srcHotspot = sourceAtom as FreeformHotspot;
			if (srcHotspot == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
		}
	}
}


/*vertexarray.cs*/
namespace PelteMex.Atom
{
  /// <summary>
  /// One vertex and its GDI+ path point type. VertexArray.SetArray copies these into its parallel
  /// arrays.
  /// </summary>
  public class VertexArrayItem
  {
    public float X;
    public float Y;
    public System.Drawing.Drawing2D.PathPointType Type;

    public VertexArrayItem(float x, float y, System.Drawing.Drawing2D.PathPointType type)
    {
      X = x;
      Y = y;
      Type = type;
    }
  }


  /// <summary>
  /// Keeps _verticies and _pathPointTypes at equal length; SetArray throws when they differ. Each
  /// mutator builds new arrays or edits in place, then refreshes _boundingBox and _graphicsPath
  /// through Update, so readers always see a path that matches the points.
  /// </summary>
  public class VertexArray : ICloneable
  {
    /// <summary>
    /// Vertices closer than this to the line through their neighbours are dropped by Reduce.
    /// </summary>
    const float _minReductionDistance = 0.5f;

    private PointF[] _verticies;                      //vertex list
    private byte[] _pathPointTypes;                   //types of vertex
    private RectangleF _boundingBox;                  //bounding box of verticies
    private System.Drawing.Drawing2D.GraphicsPath _graphicsPath;   //path of vetices with 'type's

    public PointF[] Verticies { get { return _verticies; } }
    public byte[] PathPointTypes { get { return _pathPointTypes; } }
    /// <summary>
    /// Treats a null vertex list as empty, so the Add and Remove guards work on a new instance.
    /// </summary>
    public int Length { get { return (_verticies == null) ? 0 : _verticies.Length; } }
    public RectangleF BoundingBox { get { return _boundingBox; } }
    public System.Drawing.Drawing2D.GraphicsPath GraphicsPath { get { return _graphicsPath; } }

    /// <summary>
    /// The setter goes through SetVertex, so writing one point also rebuilds the bounds and path.
    /// </summary>
    public PointF this[int i]
    {
      get { return _verticies[i]; }
      set { SetVertex(i, value); }
    }

    public VertexArray()
    {
    }

    /// <summary>
    /// Copies both arrays, so the clone and the source can be edited without affecting each other.
    /// </summary>
    public object Clone()
    {
      VertexArray clone = new VertexArray();
      clone.SetArray((PointF[])_verticies.Clone(), (byte[])_pathPointTypes.Clone());
      return clone;
    }

    /// <summary>
    /// Keeps references to the given arrays rather than copying them; callers pass arrays they no
    /// longer touch.
    /// </summary>
    public void SetArray(PointF[] newArray, byte[] newPointTypes)
    {
      if (newArray.Length != newPointTypes.Length)
        throw new Exception("point and point type count mismatch in SetArray");
      _verticies = newArray;
      _pathPointTypes = newPointTypes;
      Update();
    }

    public void SetArray(List<VertexArrayItem> vertList)
    {
      int count = vertList.Count;
      PointF[] verticies = new PointF[count];
      byte[] vertexTypes = new byte[count];
      VertexArrayItem item;
      for (int i = 0; i < count; ++i) {
        item = vertList[i];
        verticies[i] = new PointF(item.X, item.Y);
        vertexTypes[i] = (byte)item.Type;
      }
      SetArray(verticies, vertexTypes);
    }

    /// <summary>
    /// Writes the point in place and keeps the existing type at that index.
    /// </summary>
    public void SetVertex(int index, PointF point)
    {
      _verticies.SetValue(point, index);
      Update();
    }
 
    public void SetVertex(int index, PointF point, System.Drawing.Drawing2D.PathPointType type)
    {
      _verticies.SetValue(point, index);
      _pathPointTypes.SetValue((byte)type, index);
      Update();
    }

    /// <summary>
    /// An out-of-range index is clamped, not rejected: with 3 vertices, Remove(7) removes index 2
    /// and Remove(-1) removes index 0. Indices before the removed one copy straight across; later
    /// ones shift down by one, so [A, B, C] with index 1 becomes [A, C].
    /// </summary>
    public void Remove(int index)
    {
      if (Length <= 0)
        return;
      if (index < 0)
        index = 0;
      if (index >= Length)
        index = Length - 1;

      PointF[] newVerticies = new PointF[Length - 1];
      byte[] newPointTypes = new byte[Length - 1];
      for (int i = 0; i < (Length - 1); ++i) {
        newVerticies.SetValue(_verticies[i + ((i < index) ? 0 : 1)], i);
        newPointTypes.SetValue(_pathPointTypes[i + ((i < index) ? 0 : 1)], i);
      }
      SetArray(newVerticies, newPointTypes);
    }

    public void Add(PointF point)
    {
      Add(point, System.Drawing.Drawing2D.PathPointType.Line);
    }

    public void Add(PointF point, System.Drawing.Drawing2D.PathPointType type)
    {
      // The first vertex always gets type 0 (PathPointType.Start), whatever type was passed, so
      // the path begins a figure there.
      if (Length <= 0) {
        PointF[] newVerticies = new PointF[1];
        byte[] newPointTypes = new byte[1];
        newVerticies.SetValue(point, 0);
        newPointTypes.SetValue((byte)0, 0);
        SetArray(newVerticies, newPointTypes);
      }
      else
        InsertVertexAfter(Length - 1, point, type);
    }

    /// <summary>
    /// A negative index inserts at the front, and an index at or past the end appends through Add.
    /// Otherwise the point lands at index + 1: [A, B, C] with index 0 becomes [A, P, B, C].
    /// </summary>
    public void InsertVertexAfter(int index, PointF point, System.Drawing.Drawing2D.PathPointType type)
    {
      if (index < 0) {
        InsertVertexBefore(0, point, type);
        return;
      }
      if (Length == 0 || index >= Length) {
        Add(point, type);
        return;
      }

      PointF[] newVerticies = new PointF[Length + 1];
      byte[] newPointTypes = new byte[Length + 1];
      int i;

      for (i = 0; i <= index; ++i) {
        newVerticies.SetValue(_verticies[i], i);
        newPointTypes.SetValue(_pathPointTypes[i], i);
      }
      newVerticies.SetValue(point, index + 1);
      newPointTypes.SetValue((byte)type, index + 1);
      for (i = index + 1; i < Length; ++i) {
        newVerticies.SetValue(_verticies[i], i + 1);
        newPointTypes.SetValue(_pathPointTypes[i], i + 1);
      }
      SetArray(newVerticies, newPointTypes);
    }

    /// <summary>
    /// Puts the point at index and shifts the rest up, so [A, B, C] with index 1 becomes [A, P, B,
    /// C]. An index equal to Length takes the general path and appends; only indices beyond it go
    /// through Add.
    /// </summary>
    public void InsertVertexBefore(int index, PointF point, System.Drawing.Drawing2D.PathPointType type)
    {
      if (index < 0) {
        InsertVertexBefore(0, point, type);
        return;
      }
      if (Length == 0 || index > Length) {
        Add(point, type);
        return;
      }

      PointF[] newVerticies = new PointF[Length + 1];
      byte[] newPointTypes = new byte[Length + 1];
      int i;

      for (i = 0; i < index; ++i) {
        newVerticies.SetValue(_verticies[i], i);
        newPointTypes.SetValue(_pathPointTypes[i], i);
      }
      newVerticies.SetValue(point, index);
      newPointTypes.SetValue((byte)type, index);
      for (i = index; i < Length; ++i) {
        newVerticies.SetValue(_verticies[i], i + 1);
        newPointTypes.SetValue(_pathPointTypes[i], i + 1);
      }
      SetArray(newVerticies, newPointTypes);
    }

    /// <summary>
    /// ReduceVerticies calls Update itself only when it drops points; this call covers the case
    /// where nothing is dropped.
    /// </summary>
    public void Reduce()
    {
      ReduceVerticies(_minReductionDistance);
      Update();
    }

    /// <summary>
    /// Moves the bounding box's corner to the origin and divides by its size, so a box at (10, 20)
    /// sized 40x10 maps vertex (30, 25) to (0.5, 0.5). The points change in place, so the path is
    /// rebuilt directly.
    /// </summary>
    public void Normalize()
    {
      float xOff = -_boundingBox.X;
      float yOff = -_boundingBox.Y;
      float xScale = 1.0f / _boundingBox.Width;
      float yScale = 1.0f / _boundingBox.Height;

      for (int i = 0; i < _verticies.Length; ++i) {
        _verticies[i].X = (_verticies[i].X + xOff) * xScale;
        _verticies[i].Y = (_verticies[i].Y + yOff) * yScale;
      }
      _boundingBox.X = _boundingBox.Y = 0;

      // no need to recalculate the bounding box; update the path directly
      UpdateGraphicsPath();
    }

    private void Update()
    {
      CalculateBoundingRect();
      UpdateGraphicsPath();
    }

    private void UpdateGraphicsPath()
    {
      // The path is rebuilt from the current arrays on every change. CloseAllFigures joins the
      // last vertex back to the first, so every outline is closed.
      // GDI+ refuses to build a path from no points, so an empty array gives an empty path.
      _graphicsPath = (Length == 0) ? new System.Drawing.Drawing2D.GraphicsPath() :
        new System.Drawing.Drawing2D.GraphicsPath(_verticies, _pathPointTypes);
      // Joins the last vertex back to the first, so every outline is closed.
      _graphicsPath.CloseAllFigures();
    }

    internal System.Drawing.Drawing2D.PathPointType TypeAt(int i)
    {
      return (System.Drawing.Drawing2D.PathPointType) _pathPointTypes[i];
    }

    /// <summary>
    /// With no vertices the box is empty; otherwise it seeds the min and max values from element 0.
    /// </summary>
    private void CalculateBoundingRect()
    {
      if (Length == 0) {
        _boundingBox = RectangleF.Empty;
        return;
      }
      float minX, maxX;
      minX = maxX = _verticies[0].X;
      float minY, maxY;
      minY = maxY = _verticies[0].Y;
      PointF point;
      // Worked case: points (1, 2), (4, -1), (3, 5) give min (1, -1) and max (4, 5), so a box at
      // (1, -1) sized 3x6.
      for (int i = 0; i < _verticies.Length; ++i) {
        point = _verticies[i];
        if (point.X < minX)
          minX = point.X;
        if (point.X > maxX)
          maxX = point.X;
        if (point.Y < minY)
          minY = point.Y;
        if (point.Y > maxY)
          maxY = point.Y;
      }
      _boundingBox = RectangleF.FromLTRB(minX, minY, maxX, maxY);
    }

    /// <summary>
    /// Projects the point onto the segment. u is where the foot of the perpendicular falls, from 0
    /// at p1 to 1 at p2, and it is clamped to the nearer end outside that range. For point (1, 1)
    /// and segment (0, 0)-(2, 0): num 2, denom 4, u 0.5, nearest point (1, 0), distance 1.
    /// </summary>
    private float GetDistanceFromPointToSegment(PointF pointF, PointF p1, PointF p2)
    {
      float px = pointF.X - p1.X;
      float py = pointF.Y - p1.Y;

      float vx = p2.X - p1.X;
      float vy = p2.Y - p1.Y;

      // A segment of zero length would make denom zero, so it falls back to the distance from p1.
      if (vx == 0 && vy == 0)
        return GetDistanceBetweenPoints(pointF, p1);
      
      float num = px * vx + py * vy;
      float denom = vx * vx + vy * vy;
      float u = num / denom;

      float luX, luY;

      // Find the least distant X, Y
      if (u < 0) {
        luX = p1.X;
        luY = p1.Y;
      }
      else if (u > 1) {
        luX = p2.X;
        luY = p2.Y;
      }
      else {
        luX = p1.X + u * vx;
        luY = p1.Y + u * vy;
      }

      return GetDistanceBetweenPoints(pointF, new PointF(luX, luY));
    }

    private float GetDistanceBetweenPoints(PointF p1, PointF p2)
    {
      return (float)System.Math.Sqrt(
                    (p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
    }

    /// <summary>
    /// Treats the vertices as a closed ring. Index 0's previous neighbour is the last vertex, and
    /// the last vertex's next neighbour is index 0. If every point is flagged, the result is an
    /// empty array.
    /// </summary>
    private void ReduceVerticies(float minDistance)
    {
      if (minDistance < 0)
        minDistance = 0;

      int count = _verticies.Length;
      int i, j, reducedCount, p1Index, p2Index;
      PointF curPoint;
      bool[] reductionFlags = new bool[count];
      reducedCount = 0;

      // Flag all the points that are close.
      for (i = 0; i < count; ++i) {
        curPoint = _verticies[i];
        // p1Index is fixed before the inner loop. In a run of flagged points, each later point is
        // measured against the last kept point before the run, not against a removed one.
        p1Index = (i == 0) ? (count - 1) : (i - 1);
        // Worked case: ring (0,0), (1,0), (2,0), (2,2), (0,2). At i = 1, the point (1,0) lies 0
        // from segment (0,0)-(2,0), so it is flagged. At i = 2, the point (2,0) lies about 1.41
        // from (0,0)-(2,2), so the run stops. Four vertices remain.
        while (i < count) {
          p2Index = (i >= count - 1) ? 0 : (i + 1);

          if (GetDistanceFromPointToSegment(_verticies[i], _verticies[p1Index], _verticies[p2Index]) >= minDistance)
            break;

          reductionFlags[i] = true;
          ++reducedCount;
          ++i;
        }
      }

      // Create new point and type lists with the close points removed.
      if (reducedCount > 0) {
        // Copies only the unflagged points and their types, in their original order.
        int newCount = count - reducedCount;
        PointF[] newVerticies = new PointF[newCount];
        byte[] newPointTypes = new byte[newCount];
        for (i = 0, j = 0; i < count; ++i) {
          if (!reductionFlags[i]) {
            newVerticies[j] = _verticies[i];
            newPointTypes[j] = _pathPointTypes[i];
            ++j;
          }
        }
        SetArray(newVerticies, newPointTypes);
      }
    }
  }
}


/*groupBox.cs*/
namespace PelteMex.Atom
{
	/// <summary>
	/// Holds a title string and draws it through the theme property helper. It can accept child
	/// objects, and it saves and loads in the same element layout as the other objects here.
	/// </summary>
	public class GroupBox : AtomOpen
	{
		public static string XmlNode_Object = "GroupBox";
		private readonly string _currentVersion = "1.0";

		private string          _titleText;
		private Rectangle       _titleRect;
		private SolidBrush      _textBrush;
		/// <summary>
		/// NoWrap and NoClip keep the title on one line and let it extend past its layout
		/// rectangle.
		/// </summary>
		private StringFormat    _stringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);

		private bool            _disposed = false;


		public GroupBox(MainWindow mainWindow) : base(mainWindow) 
		{
			// This set has no Selectable flag, while FreeformHotspot's set does.
			this.Capabilities = Capability.Editable | Capability.Modifiable | Capability.AcceptChildren | Capability.Movable | Capability.Saveable | Capability.Sizable;
			Text = string.Empty;
			CalcRects();
		}

		public GroupBox(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : this(mainWindow)
		{
			Load(node, bDisplay);
		}

		public override string FriendlyObjectName { get { return "Group Box"; } }
		public override string XmlNode_ObjectProp { get { return XmlNode_Object; } }

		/// <summary>
		/// The base class applies the transform first; the title rectangle is recomputed only when
		/// the change includes a size change.
		/// </summary>
		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);
			if ((type & AtomTransformType.Size) != 0)
				CalcRects();
		}

		/// <summary>
		/// The title area is the whole bounding box.
		/// </summary>
		private void CalcRects()
		{
			_titleRect = this.BoundingBox;
		}

		/// <summary>
		/// Gets the label's text area.
		/// </summary>
		private Rectangle TitleRect
		{
			get { return _titleRect; }
		}

		/// <summary>
		/// Setting the text recomputes the title area and requests a redraw. Load, SetText and
		/// copying by the public setter all go through here.
		/// </summary>
		public string Text
		{
			get { return _titleText; }
			set
			{
				_titleText = value;
				CalcRects();
				Invalidate();
			}
		}

		/// <summary>
		/// Yields entries in a fixed order. Power-user-only entries are inserted only when
		/// LWDataManager.IsPowerUser is true, and the group properties come between the client
		/// margin and the alignment entries.
		/// </summary>
		public override System.Collections.IEnumerator GetPropertyEnumerator()
		{
			yield return new PropertyPaneProperty("Text", 0);
			yield return new PropertyPaneProperty("SubClassId", 5);
			yield return new PropertyPaneProperty("Hidden", 14);
			yield return new PropertyPaneProperty("Disabled", 15);
			yield return new PropertyPaneProperty(XmlNode_Locked, 20);
			if (LWDataManager.IsPowerUser) {
				yield return new PropertyPaneProperty(XmlNode_Scannable, 59);
				yield return new PropertyPaneProperty("GroupScanType", 1000);
				yield return new PropertyPaneProperty("RowColAudioCue", 1000);
			}
			yield return new PropertyPaneProperty("Name", 16);
			yield return new PropertyPaneProperty("Events", 17);
			if (LWDataManager.IsPowerUser)
				yield return new PropertyPaneProperty(XmlNode_DataBinding, 1000);

			yield return new PropertyPaneProperty(XmlNode_ClientMargin, 63);

			foreach (PropertyPaneProperty prop in GetGroupProps())
				yield return prop;

			yield return new PropertyPaneProperty("HorizontalAlignment", 57);
			yield return new PropertyPaneProperty("VerticalAlignment", 58);

			if (LWDataManager.IsPowerUser) {
				yield return new PropertyPaneProperty("HostOverrideSwipeStyle", 1000);
				yield return new PropertyPaneProperty("HostOverrideScrollVisibility", 1000);
				yield return new PropertyPaneProperty("HostOverrideScrollSize", 1000);
				yield return new PropertyPaneProperty("Scrollable", 1000);
				yield return new PropertyPaneProperty("SwipeStyle", 1000);
				yield return new PropertyPaneProperty("ScrollVisibility", 1000);
			}
		}

		public override Theme.Class ClassType
		{
			get { return Theme.Class.Groupbox; }
		}


		/// <summary>
		/// Reads the Text child's value attribute and passes the base element to base.Load. The
		/// title is applied through Text after the loop, so the rectangle and redraw update once.
		/// Without a Text child, the title stays as it was before loading.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			//Let's take version.
			String version = node.GetAttribute("version", string.Empty);
			String atomName = node.GetAttribute(XmlNode_Name, string.Empty);

			// Let's look through all the child nodes.
			XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
			while (iterator.MoveNext())
			{
				if (String.Compare(iterator.Current.Name, XmlAttr_Text, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					_titleText = iterator.Current.GetAttribute(XmlAttr_Value, string.Empty);
				else if (String.Compare(iterator.Current.Name, base.XmlNode_ObjectProp, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					base.Load(iterator.Current, bDisplay);
			}
			Text = _titleText;
			return true;
		}

		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement(XmlNode_Object);
			writer.WriteAttributeString("version", _currentVersion);
			writer.WriteAttributeString(XmlNode_Name, Name);
			Atom.WriteXmlValue(writer, XmlAttr_Text, Text);
			base.Save(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The body and the text use the same state: Disabled when the box is not enabled, Normal
		/// otherwise.
		/// </summary>
		protected override void OnDraw(AtomDC dc)
		{
			Rectangle bb = LocalRect;
			_propHelper.Draw(dc, bb, Enabled ? ControlState.Normal : ControlState.Disabled);
			// draw the text even if it's empty because style set styling based off of the text
			_propHelper.DrawText(dc, bb, Enabled ? ControlState.Normal : ControlState.Disabled, _titleText);
		}

		/// <summary>
		/// Returns the title for every request type; the formatting, code and speech flags have no
		/// effect.
		/// </summary>
		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			return Text;
		}

		public override void SetText(string text, bool isUserText, SymbolateType symbolateType)
		{
			Text = text;
		}

		/// <summary>
		/// Copies the title field directly before the base copy, without recomputing the rectangle
		/// or invalidating.
		/// </summary>
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			GroupBox srcGroup = sourceAtom as GroupBox;
			if (srcGroup == null)
				return;

			_titleText = srcGroup._titleText;
			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
		}

		/// <summary>
		/// The base class is disposed first. The brush and string format are released only on the
		/// first explicit dispose, and the flag is set on every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!_disposed) {
				if (disposing) {
					if (_textBrush != null) {
						_textBrush.Dispose();
						_textBrush = null;
					}
					if (_stringFormat != null) {
						_stringFormat.Dispose();
						_stringFormat = null;
					}
				}
			}
			_disposed = true;
		}
	}
}
