/*
 * Paints a shape in the chosen colour on a work layer as the user drags, then commits it to the
 * layer and sets an undo point.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;

namespace SymbolEditor
{
	/// <summary>
	/// Paints a shape.
	/// </summary>
	class PaintShapeTool : ShapeTool
	{
		#region Public members
		public Color Color
		{
			get { return _color; }
			// The shape is painted opaque; the full colour, alpha included, is what WorkLayerColor
			// reports to the owner.
			set { _color = value; _drawColor = Color.FromArgb(_color.R, _color.G, _color.B); }
		}
		#endregion

		#region Instance data
		Color _drawColor = _color;
		#endregion

		#region Construction
		public PaintShapeTool(IToolOwner owner) :
			base(owner)
		{
		}
		#endregion

		#region ITool Members
		public override ToolType Type
		{
			get { return ToolType.Shape; }
		}
		public override NeedsWorkLayer NeedsWorkLayer
		{
			get { return NeedsWorkLayer.Yes; }
		}
		public override Color WorkLayerColor
		{
			get { return _color; }
		}
		public override void OnSelected()
		{
			// Recomputed on selection so the opaque colour matches _color however that was last
			// set.
			_drawColor = Color.FromArgb(_color.R, _color.G, _color.B);
		}
		
		protected override void DrawShape(Layer layer)
		{
			// Cleared first so each redraw replaces the previous shape instead of stacking on it.
			layer.Clear();
			PaintShape(layer, _drawRect, _drawColor);
		}
		protected override void OnMarqueeEnd(Point p, Layer layer)
		{
			// Committed before the undo point is set.
			_owner.WorkLayerCommit();
			_owner.SetUndoPoint("Paint Shape");
		}
		public override string FriendlyObjectName
		{
			get { return "Shape Tool"; }
		}
		public override IEnumerator GetPropertyEnumerator()
		{
			//Color
			yield return new PropertyPaneProperty("Color", 0);
			//Shape
			yield return new PropertyPaneProperty("Shape", 3);
			//Radius/Point Count
			if (_shape == ShapeType.RoundRect)
				yield return new PropertyPaneProperty("Radius", 5);
		}
		#endregion
	}
}
