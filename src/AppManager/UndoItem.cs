/*
 * Snapshots one atom when constructed and can later copy that snapshot back into it.
 */
using System;

using PelteMex.Atom;

namespace PelteMex.AppManager
{
	public class UndoItem: IDisposable
	{
        #region Declarations
        Atom.Atom _atom;
        Atom.Atom _atomCopy;
        #endregion

        #region Private Functions
        private UndoItem()
        {

        }
        #endregion

        #region Public Functions
		public UndoItem(Atom.Atom atom)
		{
            _atom = atom;
            // The copy is taken now, so the item must be created before the atom is changed.
            _atomCopy = _atom.NewCopy();

        }


        public void RestorePage(bool bDisplay)
		{
            // Enabled state, scale and offset are taken from the live atom, so restoring content
            // leaves its current transform and enabled state in place.
            bool bEnabled = _atom.Enabled;
            System.Drawing.PointF pt = _atom.Scale;
            System.Drawing.Point p = _atom.Offset;
            _atom.Copy(_atomCopy);
            _atom.SetTransform(p, pt);
            _atom.Enabled = bEnabled;

            if (bDisplay)
            {
                _atom.OnActivate(true); // forces resync of layers
                _atom.Invalidate();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Frees only the snapshot and leaves the live atom alone.
        /// </summary>
        public void Dispose()
        {
            if (_atomCopy != null)
            {
                _atomCopy.Dispose();
                _atomCopy = null;
            }
        }

        #endregion
    }
}
