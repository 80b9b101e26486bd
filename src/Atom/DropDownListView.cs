using System.Collections.Generic;
using System.Windows.Forms;

namespace PelteMex.Atom
{
	/// <summary>
	/// List view shown as the drop-down part of a DropDown; it routes clicks and scanning back to
	/// its owner.
	/// </summary>
	public class DropDownListView : AtomListView
	{
		private DropDown _owner;

		public DropDownListView(MainWindow mainWindow, DropDown owner) : base(mainWindow)
		{
			_owner = owner;
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			// While modal, a press outside the list closes it and is not passed on.
			if (Modal)
			{
				if (!LocalRect.Contains(e.Location))
				{
					ModalEnd();
					return;
				}
			}

			base.OnMouseDown(e);
		}

		public override Atom AddToScreenModel(Atom target, List<ScreenModelItem> modelList, List<Atom> occludeList, Capability eCapabilities, ScreenModelFlags flags, Atom dragAtom)
		{
			// The owner is added after the base call so the owner's entries come after this list's
			// entries.
			var atom = base.AddToScreenModel(target, modelList, occludeList, eCapabilities, flags, dragAtom);
			OnAddToScreenModel(modelList, flags, true);
			return atom;
		}

		public override void OnAddToScreenModel(List<ScreenModelItem> modelList, ScreenModelFlags flags, bool isRootAtom)
		{
			base.OnAddToScreenModel(modelList, flags, isRootAtom);

			// We add the parent after this, so that any scanning order set up by the parent will arrive after its child atoms
			if (_owner != null)
			{
				_owner.AddSelfToScreenModel(modelList, flags, isRootAtom);
			}
		}
	}
}
