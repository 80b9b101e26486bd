/*
 * Carries one list view drag: whether it reorders items, the dragged ListViewItem and an attached
 * data object, all set at construction and read-only afterwards.
 */
using System;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
    public class DragDropInfo
    {
        bool _reorder = false;
        object _data = null;
        ListViewItem _listViewItem = null;

        public DragDropInfo(bool reorder, ListViewItem listViewItem, Object data)
        {
            _reorder = reorder;
            _listViewItem = listViewItem;
            _data = data;
        }
        public bool Reorder
        {
            get { return _reorder; }
        }
        public Object Data
        {
            get { return _data; }
        }
        public ListViewItem Item
        {
            get { return _listViewItem; }
        }
    }
}
