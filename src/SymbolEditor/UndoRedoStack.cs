/*
 * Undo history for the editor: each UndoItem snapshots the properties of the draw stack's current
 * layer when created, and Restore puts that snapshot back on that same layer.
 */
using PelteMex.Core;
using PelteMex.WinControls;

namespace SymbolEditor
{
	public class UndoRedoStack : HistoryStack
	{
		public UndoRedoStack() :
			base(20)
		{
		}
	}

	public class UndoItem : HistoryStackItem
	{
		#region Instance data
		DrawStack _drawStack;
		Layer _layer;
		public LayerProps _props;
		#endregion

		#region Construction
		public UndoItem(string name, DrawStack drawStack) :
			base(name)
		{
			_drawStack = drawStack;
			_layer = _drawStack.CurLayer;
			_props = _layer.GetLayerProps();
		}
		#endregion

		#region Public methods
		public override void Restore()
		{
			_layer.SetLayerProps(_props);
		}

		public override void Dispose()
		{
			if (_props != null)
			{
				// The snapshot's image is freed when the item is disposed.
				_props.Image.Dispose();
				_props.Image = null;
			}
		}
		#endregion
	}
}
