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
	/// Erases a shape.
	/// </summary>
	class EraseShapeTool : ShapeTool
	{
		#region Public properties
		/// <summary>
		/// Erase transparency value; 0-255.
		/// </summary>
		public byte Strength
		{
			// The erase alpha passed to EraseShape; 255 is what the marquee uses for a full cut or
			// delete.
			get { return _strength; }
			set { _strength = value; }
		}
		#endregion

		#region Construction
		public EraseShapeTool(IToolOwner owner) :
			base(owner)
		{
		}
		#endregion

		#region ITool Members
		public override ToolType Type
		{
			get { return ToolType.ShapeErase; }
		}
		public override bool HasAbsoluteCoords
		{
			get { return true; }
		}
		public override void Draw(Graphics g)
		{
			// Only an outline is drawn during the drag; the layer is not touched until the marquee
			// ends.
			DrawShape(g, _drawRect, Pens.Black);
		}
		protected override void OnMarqueeEnd(Point p, Layer layer)
		{
			// Screen and layer coordinates differ when zoomed, so the rectangle is mapped before
			// erasing.
			Rectangle rect = _owner.ScreenToLayer(_drawRect);
			// A click with no drag leaves no shape to erase (nor to make a mask of).
			if (rect.Width <= 0 || rect.Height <= 0)
				return;
			EraseShape(layer, rect, _strength);
			// The undo point is set after the erase so that it captures the erased state.
			_owner.SetUndoPoint("Erase Shape");
		}
		public override string FriendlyObjectName
		{
			get { return "Erase Shape Tool"; }
		}
		public override IEnumerator GetPropertyEnumerator()
		{
			//Shape
			yield return new PropertyPaneProperty("Shape", 3);
			//Radius/Point Count
			if (_shape == ShapeType.RoundRect)
				yield return new PropertyPaneProperty("Radius", 5);
		}
		#endregion
	}
}
