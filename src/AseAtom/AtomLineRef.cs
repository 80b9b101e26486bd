using System;
using System.Drawing;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.AtlasCore;
using PelteMex.Themes;

namespace PelteMex.AseAtom {
	// Refs to an atom object passed to an AtomContext, these methods will show
	// up in the drag and drop action editor.
	[ActionAttr(null, "this_DescriptionKey", ActionCategory.Line)]
	public class AtomLineRef : AtomRef {
        public Line _line; 	// local typed copy of _atom;


		// Constructor from a generic atom, takes it over.
		public AtomLineRef(Line line) : base(line) {
			_line = line;
		} // end constructor

		// Returns a new instance of this ref, only if you pass it an atom of the correct type.
		public static AtomLineRef CreateFromAtom(Atom.Atom atom) {
			Line lineAtom = atom as Line;
			if (lineAtom == null) {
				return null;
			} // end if
			return new AtomLineRef(lineAtom);
		} // end CreateFromAtom()

		[ActionAttr(ActionFlags.LH, "NewLine1_DescriptionKey")]
		public static AtomLineRef NewLine(AtomContext context, [ActionParam("NewLine1_name_desc")]string name) {
			Line lineAtom = new Line(context.MainWindow);
			lineAtom.Name = name;
			AddAtomToCurrentPage(context, lineAtom);
			return new AtomLineRef(lineAtom);
		} // end NewLine()

		[ActionAttr(ActionFlags.LH|ActionFlags.Default, "NewLine3_DescriptionKey")]
		public static AtomLineRef NewLine(
			AtomContext context,
			[ActionParam("NewLine3_name_desc")]string name,
			[ActionParam("NewLine3_start_desc")]AsePosition start,
			[ActionParam("NewLine3_end_desc")]AsePosition end
		) {
			// Bad: we're going against the grain by converting the args to ints and using
			// a couple of private utility routines.  Trouble is, this is what the drag/drop
			// editor expects or I'd do it a little differently.
			int x1 = (int) (start.Xpos + 0.5);
			int y1 = (int) (start.Ypos + 0.5);
			int x2 = (int) (end.Xpos + 0.5);
			int y2 = (int) (end.Ypos + 0.5);
			return NewLine(context, name, x1, y1, x2, y2);
		} // end NewLine()

		[ActionAttr(ActionFlags.LH, "NewLine5_DescriptionKey")]
		public static AtomLineRef NewLine(
			AtomContext context,
			[ActionParam("NewLine5_name_desc")]string name,
			[ActionParam("NewLine5_x1_desc")]int x1,
			[ActionParam("NewLine5_y1_desc")]int y1,
			[ActionParam("NewLine5_x2_desc")]int x2,
			[ActionParam("NewLine5_y2_desc")]int y2
		) {
			Line lineAtom = new Line(context.MainWindow);
			lineAtom.Name = name;
			// The line's geometry is set before it is added to the page.
			SetLine(lineAtom, x1, y1, x2, y2);
			AddAtomToCurrentPage(context, lineAtom);
			return new AtomLineRef(lineAtom);
		} // end NewLine()

		[ActionAttr(true)]
		public override AseColor Color
		{
			get
			{
				// The border color is the line's color in scripts, in both directions.
				return new AseColor((System.Drawing.Color)_line.BorderColor);
			} // end get
			set
			{
				_line.BorderColor = (ThemeColorRef)value._color;
			} // end set
		} // end Color

		[ActionAttr(ActionFlags.Default, "MoveLine3_DescriptionKey")]
		[ActionParam(ActionParamType.ScreenObject, "MoveLine3_object_desc")]
		public void MoveLine(
			[ActionParam("MoveLine3_start_desc")]AsePosition start,
			[ActionParam("MoveLine3_end_desc")]AsePosition end
		) {
			// Bad: we're going against the grain by converting the args to ints and using
			// a couple of private utility routines.  Trouble is, this is what the drag/drop
			// editor expects or I'd do it a little differently.
			int x1 = (int) (start.Xpos + 0.5);
			int y1 = (int) (start.Ypos + 0.5);
			int x2 = (int) (end.Xpos + 0.5);
			int y2 = (int) (end.Ypos + 0.5);
			MoveLine(x1, y1, x2, y2);
		} // end MoveLine()

		[ActionAttr(null, "MoveLine5_DescriptionKey")]
		[ActionParam(ActionParamType.ScreenObject, "MoveLine5_object_desc")]
		public void MoveLine(
			[ActionParam("MoveLine5_x1_desc")]int x1,
			[ActionParam("MoveLine5_y1_desc")]int y1,
			[ActionParam("MoveLine5_x2_desc")]int x2,
			[ActionParam("MoveLine5_y2_desc")]int y2
		) {
			// The old area is invalidated before the geometry changes so the old line gets erased.
			if (_line != null) {
				// Tell atom to redraw; ScreenRefreshManager will queue the update for the old size of the line.
				_line.Invalidate();
			} // end if
			SetLine(_line, x1, y1, x2, y2);
		} // end MoveLine()


		// Sets the BoundingBox and SlopeDown properties of a line atom given the endpoints of the line.
		private static void SetLine(Line line, int x1, int y1, int x2, int y2) {
			if (line == null) {
				return;
			} // end if
			bool slopeDown;
			// A line is stored as a normalized box and a slope flag, since the box alone loses
			// which way the line runs.
			line.BoundingBox = ComputeBounds(x1, y1, x2, y2, out slopeDown);
			line.SlopeDown = slopeDown;
			line.Invalidate();
		} // end SetLine()

		// For input pair, makes rect, returns set in out parm.
		private static Rectangle ComputeBounds(int x1, int y1, int x2, int y2, out bool slopeDown) {
			if (x2 == x1) {
				// Vertical lines are counted as slope-down, which also stops a division by zero.
				slopeDown = true;
			} else {
				double slope = (y2 - y1) / ((double)(x2 - x1));
				// Horizontal lines have slope 0 and therefore count as slope-down.
				slopeDown = (slope >= 0); // watch out for horz lines with identical y values.
			} // end if
			// E.g. (10, 50) to (30, 20) gives box (10, 20, 20, 30) with slopeDown false.
			return new Rectangle(
				Math.Min(x1, x2),
				Math.Min(y2, y1),
				Math.Abs(x2 - x1),
				Math.Abs(y2 - y1));
		} // end ComputeBounds()

	} // end class
} // end namespace
