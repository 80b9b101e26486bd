/*
 * Groups the atom snapshots taken for one undo step so they are restored or released together.
 * Restore replays each UndoItem in the order added, with display. Dispose frees every snapshot and
 * drops the list, after which the frame cannot be used.
 */
using System.Collections.Generic;

using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.AppManager
{
	public class UndoFrame: HistoryStackItem
	{
		#region Declarations
		List<UndoItem> _undoList;
        #endregion

        #region Public Functions

        public UndoFrame()
            : this(null)
		{
		}

        public UndoFrame(string name)
            : base(name)
        {
            _undoList = new List<UndoItem>();
        }
		public void Add(Atom.Atom atom)
		{
            _undoList.Add(new UndoItem(atom));
		}

        public override void Restore()
        {
            for (int i = 0; i < _undoList.Count; ++i)
            {
                _undoList[i].RestorePage(true);
            }
        }

        public override void Dispose()
        {
            if (_undoList != null)
            {
                for (int i = 0; i < _undoList.Count; ++i)
                {
                    _undoList[i].Dispose();
                }
                _undoList.Clear();
                _undoList = null;
            }
        }

        #endregion
	}

}
