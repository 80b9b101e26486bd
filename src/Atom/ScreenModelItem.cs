/*
 * Describes one screen region tied to an atom, with flags that combine to mark it as a group,
 * selectable, draggable or a target. The shorter constructors set the identifier to 0 and the
 * audio cue to null, and every constructor sets the highlight override to Default.
 */
using System.Drawing;

namespace PelteMex.Atom
{
	public class ScreenModelItem
	{
		[System.Flags]
		public enum ItemFlags
		{
			None = 0x00,
			IsGroup = 0x01,
			IsSelectable = 0x02,
			IsDraggable = 0x04,
			IsTarget = 0x08
		};

		public ItemFlags Flags { get; set; }

		public Atom TargetAtom { get; set; }

		public Rectangle BoundingBox { get; set; }

		public int Identifier { get; set; }

		public string AudioCue { get; set; }

		public bool Highlighted { get; set; }

		public HighlightStyle HighlightStyleOverride { get; set; }

		/// <summary>
		/// Takes the atom's ScreenRect at construction as a Rectangle value; later moves of the
		/// atom do not update it.
		/// </summary>
		public ScreenModelItem(Atom atom, ItemFlags flags) 
			: this(atom, atom.ScreenRect, 0, null, flags)
		{

		}
		public ScreenModelItem(Atom atom, Rectangle rect, ItemFlags flags)
			: this(atom, rect, 0, null, flags)
		{

		}
		public ScreenModelItem(Atom atom, Rectangle rect, int id, string audioCue, ItemFlags flags)
		{
			TargetAtom = atom;
			BoundingBox = rect;
			Identifier = id;
			AudioCue = audioCue;
			Flags = flags;
			HighlightStyleOverride = HighlightStyle.Default;
		}
	}
}
