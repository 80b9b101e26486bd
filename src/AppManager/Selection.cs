using System.Security.Permissions;
using System.Collections.Generic;
using System.Drawing;

using PelteMex.Atom;
#if !DESIGN
#endif

namespace PelteMex.AppManager
{
	/// <summary>
	/// Selection frame that follows an atom
	/// </summary>
	public partial class DesignSelection : SelectionFrame
	{
		protected Atom.Atom _atom;

		public DesignSelection(Style style, Atom.Atom atom)
			: base(style, atom == null ? default(Rectangle) : atom.ScreenRect, atom != null && atom.HasCapability(Capability.TopLevel))
		{
			_atom = atom;
		}

		public Atom.Atom Atom
		{
			get
			{
				return _atom;
			}
		}

		public void Update(Atom.Atom displayAtom)
		{
			Update(displayAtom, _style);
		}

		public void Update(Atom.Atom displayAtom, Style style)
		{
			// Old display location
			Invalidate(displayAtom);

			// New display location
			Set(style, _atom == null ? default(Rectangle) : _atom.ScreenRect, _atom != null && _atom.HasCapability(Capability.TopLevel));

			// New Display Location
			Invalidate(displayAtom);
		}

		public void Set(Atom.Atom atom)
		{
			Set(_style, atom, atom != null && atom.HasCapability(Capability.TopLevel));
		}

		public void Set(Style style, Atom.Atom atom, bool inside)
		{
			_atom = atom;
			Set(style, atom == null ? default(Rectangle) : atom.ScreenRect, inside);
		}
	}

	/// <summary>
	/// A type-safe collection for working with DesignSelection objects
	/// </summary>
	public class DesignSelectionList : List<DesignSelection>
	{
		bool _hidden;

		public DesignSelection Add(SelectionFrame.Style style, Atom.Atom atom)
		{
			if (atom != null)
			{
				Add(new DesignSelection(style, atom));
				return this[Count - 1];
			}
			return null;
		}

		public bool Remove(Atom.Atom atom)
		{
			DesignSelection selection = Find(atom);
			if (selection != null)
				return Remove(selection);
			return false;
		}

		public void Show(Atom.Atom displayAtom, bool show)
		{
			_hidden = !show;
			Invalidate(displayAtom);
		}

		public bool Contains(Atom.Atom atom)
		{
			return Find(atom) != null;
		}

		public DesignSelection Find(Atom.Atom atom)
		{
			for (int i = 0; i < Count; ++i)
			{
				DesignSelection selection = this[i];
				if (selection.Atom == atom)
					return selection;
			}
			return null;
		}

		public DesignSelection HitTest(Point p, ref ResizeMode mode)
		{
			for (int i = 0; i < Count; ++i)
			{
				DesignSelection selection = this[i];
				if (selection.HitTest(p, ref mode))
					return selection;
			}
			return null;
		}

		/// <summary>
		/// Re-sync selection frames
		/// </summary>
		/// <param name="displayAtom"></param>
		public void Update(Atom.Atom displayAtom)
		{
			for (int i = 0; i < Count; ++i)
				this[i].Update(displayAtom);
		}

		public void Invalidate(Atom.Atom displayAtom)
		{
			for (int i = 0; i < Count; ++i)
				this[i].Invalidate(displayAtom);
		}

		public void Draw(Graphics g)
		{
			if (_hidden)
				return;
			for (int i = 0; i < Count; ++i)
			{
				if (this[i].Atom.VisibleSelection)
					this[i].Draw(g);
			}
		}

		public Atom.Atom[] ToAtomArray()
		{
			Atom.Atom[] array = new Atom.Atom[Count];
			for (int i = 0; i < Count; ++i)
			{
				array[i] = this[i].Atom;
			}
			return array;
		}
	}
}
