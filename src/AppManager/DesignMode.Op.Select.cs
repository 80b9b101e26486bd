using System.Collections.Generic;
using System.Windows.Forms;

using PelteMex.Atom;

namespace PelteMex.AppManager
{
	using Atom = PelteMex.Atom.Atom;

	/// <summary>
	/// Design mode operation to select the contents of every compound atom that
	/// is currently selected.
	/// </summary>
	public class SelectContentsOp : Op
	{
		public override string Name { get { return "Select Contents"; } }

		public SelectContentsOp(DesignMode owner) : base(owner)
		{
		}

		public override OpResult Execute()
		{
			if (_owner == null)
				return OpResult.Cancel;

			DesignSelectionList selection = _owner.SelectionList;

			// Compound atoms are gathered first and only then are their children added, so the
			// loop never walks a selection that SelectionAdd is changing underneath it.
			List<AtomOpen> atomList = new List<AtomOpen>();
			foreach (DesignSelection selected in selection)
			{
				AtomOpen atomOpen = selected.Atom as AtomOpen;
				if (atomOpen != null)
					atomList.Add(atomOpen);
			}

			// A compound atom with no children adds nothing, and an empty selection still ends in
			// a single change notice.
			foreach (AtomOpen parent in atomList)
			{
				foreach (Atom child in parent.Children)
				{
					_owner.SelectionAdd(child, true, false, true);
				}
			}

			// One notice after all the adds lets listeners react once rather than once per child.
			_owner.SelectionChangeNotify();

			// Make no atom changes
			return OpResult.DoneEdit;
		}
	}
	#region Op:Select Parent

	/// <summary>
	/// Design mode operation to select the parent of every atom that is
	/// currently selected. Does not select the parent if the atom is
	/// the page, since it has no parent object.
	/// </summary>
	public class SelectParentOp : Op
	{
		public override string Name { get { return "Select Parent"; } }

		public SelectParentOp(DesignMode owner) : base(owner)
		{
		}

		public override OpResult Execute()
		{
			if (_owner == null)
				return OpResult.Cancel;

			DesignSelectionList selection = _owner.SelectionList;
			// Only the first selected atom is looked at; a page, or an atom with no parent, leaves
			// the selection as it was.
			if (selection != null && selection.Count > 0 &&
			        selection[0].Atom != null &&
			        !(selection[0].Atom is Page) && 
					selection[0].Atom.Parent != null)
			{
				_owner.SelectionAdd(selection[0].Atom.Parent, false, true, true);
			}
			// Make no atom changes
			return OpResult.DoneEdit;
		}
	}
	#endregion
}
