using System;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Engine;
using PelteMex.AtlasCore;
using PelteMex.Atom;
namespace PelteMex.AseAtom {
	// Refs to an atom object passed to an AtomContext, these methods will show
	// up in the drag and drop action editor.
	[ActionAttr(null, "this_DescriptionKey", ActionCategory.GroupBox)]
	class AtomGroupBoxRef : AtomRef {
        public GroupBox _groupBoxAtom; 	// local typed copy of _atom;

		// Constructor from a generic atom, takes it over.
		public AtomGroupBoxRef(GroupBox groupBox) : base(groupBox) {
			_groupBoxAtom = groupBox;
		} // end constructor

		// Returns a new instance of this ref, only if you pass it an atom of the correct type.
		public static AtomGroupBoxRef CreateFromAtom(Atom.Atom atom) {
			GroupBox groupBoxAtom = atom as GroupBox;
			if (groupBoxAtom == null) {
				return null;
			} // end if
			return new AtomGroupBoxRef(groupBoxAtom);
		} // end CreateFromAtom()

		// This action doesn't show up in the code editor because its type is scripted.
		[ActionAttr(ActionFlags.LH, "NewGroupBoxDescription")]
		public static AtomGroupBoxRef NewGroupBox(AtomContext context, String name, AseRectangle rect) {
			// The group box is named and sized before being added, so the page receives it
			// complete.
			GroupBox groupBoxAtom = new GroupBox(context.MainWindow);
			groupBoxAtom.BoundingBox = (System.Drawing.Rectangle)rect;
			groupBoxAtom.Name = name;
			AddAtomToCurrentPage(context, groupBoxAtom);
			return new AtomGroupBoxRef(groupBoxAtom);
		} // end NewGroupBox()

	} // end class
} // end namespace
