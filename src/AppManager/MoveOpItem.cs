using System.Drawing;
using System.Drawing.Imaging;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
	using Atom = PelteMex.Atom.Atom;

	/*
	* Abstracts the hit-testing and placeholder functionality from the move op
	* Raw pointer handling is not done here
	*/
	/// <summary> Represents MoveOpItems which is ued for the design mode </summary>
	public class MoveOpItem : MoveItem
	{
		public DesignSelection		ReparentFrame;		//< highlight to show which container we are moving into
		protected bool				_reParenting;	
		private	DesignMode			_owner;

		/// <summary></summary>
		/// <param name="isCopy">// true means doing a copy</param>
		/// <param name="inEligibleParent">// true if in an acceptable parent container</param>
		public MoveOpItem(Atom atom, Point dragPos, bool isCopy, bool inEligibleParent, DesignMode owner) :
			base(atom, dragPos, ApplicationMode.Design, isCopy, inEligibleParent, owner)
		{
			_owner = owner;
			// The reparent frame is only drawn while _reParenting is set.
			ReparentFrame = new DesignSelection(SelectionFrame.Style.Pointer, null);
		}

		public void OnChildTransformChanged(Atom child, AtomTransformType type)
		{
			// Important to update this before we assign a new parent
			// Can't do entire DesignSelection.Update since that does Atom.Parent = null!
			if (ReparentFrame != null) {
				ReparentFrame.Update(child.MainWindow);
			}
		}

		#pragma warning disable 0109
		public override void Draw(Graphics g, ImageAttributes attr)
		#pragma warning restore 0109
		{
			base.Draw(g, attr);
			if (_reParenting) {
				ReparentFrame.Draw(g);
			}
		}

		protected override void Clear()
		{

			base.Clear();
			if (_reParenting) {
				ReparentFrame.Invalidate(_atom.MainWindow);
			}
		}

		/// <summary> a subclass may do some drawing stuff </summary>
		protected override void EnterParent(AtomOpen newParent)
		{
			// Top-level containers never get a reparent highlight.
			if (newParent == null || newParent.HasCapability(Capability.TopLevel)) {
				return;
			}
			_reParenting = true;
			ReparentFrame.Set(newParent);
			ReparentFrame.Invalidate(_atom.MainWindow);
		}

		/// <summary> a subclass may do some drawing stuff </summary>
		protected override void LeaveParent(AtomOpen oldParent)
		{
			if (_reParenting) {
				// The old frame area is invalidated before the flag is cleared, so the highlight
				// gets erased.
				ReparentFrame.Invalidate(_atom.MainWindow);
			}
			_reParenting = false;
		}
	}
}
