/*
 * Edit operation that fills the owner's current selection; it returns Cancel when there is no
 * owner and reports an edit otherwise.
 */
using System.Windows.Forms;

namespace PelteMex.AppManager
{
	/// <summary>Fill</summary>
	public class FillOp : Op
	{
		public FillOp(DesignMode owner) : base(owner)
		{
		}
		
		public override string Name {get{return "Fill";}}
		
		public override OpResult Execute()
		{
			if ( _owner == null )
				return OpResult.Cancel;

            _owner.SelectionFill();
			
			return OpResult.DoneEdit;
		}

	}
		
}
