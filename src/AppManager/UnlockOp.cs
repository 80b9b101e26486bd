/*
 * Edit operation that clears the lock flag on every selected atom and marks each one dirty; it
 * returns Cancel when there is no owner.
 */
using System.Windows.Forms;

namespace PelteMex.AppManager
{
	/// <summary>Unlock</summary>
	public class UnlockOp : Op
	{
		public UnlockOp(DesignMode owner) : base(owner)
		{
		}
		
		public override string Name {get{return "Unlock";}}

		public override OpResult Execute()
		{
			if ( _owner == null )
				return OpResult.Cancel;

			// iterate over selected atoms and unlock them
			foreach ( DesignSelection ds in _owner.SelectionList )
			{
				ds.Atom.Locked = false;
				_owner.MakeDirty(ds.Atom);
			}
			
            return OpResult.DoneEdit;
		}

	}
}
