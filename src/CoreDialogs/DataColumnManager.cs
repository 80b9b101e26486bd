/*
 * Dialog for adding, editing, deleting and reordering a table's columns, working directly on the
 * caller's column list. Each row keeps its AseTableColumn in Tag, and rows stay in the same order
 * as the list, so a row index is also a list index. Adding and editing go through
 * DataColumnProperties. OK returns OK only if some change was made, and Cancel otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Win32;

using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
	public partial class DataColumnManager : Form
	{
		#region Constructor(s)
		public DataColumnManager()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The list is kept by reference and changed in place; the dialog result only reports
		/// whether anything changed.
		/// </summary>
		public DataColumnManager(List<AseTableColumn> columnList, MpsProject project) : this()
		{
			_columnList = columnList;
			_project = project;

			foreach (AseTableColumn column in _columnList)
			{
				AddItem(-1, column);
			}
		}
		#endregion Constructor(s)


		#region Implementation helpers
		/// <summary>
		/// A negative index appends the row. Subitems follow the Name, Type, Description order that
		/// the edit handler updates by index.
		/// </summary>
		private ListViewItem AddItem(int itemIdx, AseTableColumn column)
		{
			ListViewItem item;
			if (itemIdx >= 0)
			{
				item = _itemList.Items.Insert(itemIdx, column.Name);
			}
			else
			{
				item = _itemList.Items.Add(column.Name);
			}
			item.Tag = column;
			item.SubItems.Add(column.ValueType.ToString());
			item.SubItems.Add(column.Description);
			return item;
		}

		/// <summary>
		/// Only the first selected row counts. With nothing selected it returns null and sets
		/// itemIdx to -1.
		/// </summary>
		private AseTableColumn CurItem(out int itemIdx)
		{
			itemIdx = -1;
			if (_itemList.SelectedIndices.Count <= 0)
				return null;

			itemIdx = _itemList.SelectedIndices[0];
			return _itemList.Items[itemIdx].Tag as AseTableColumn;
		}
		#endregion Implementation helpers

		#region UI methods
		private void _addButton_Click(object sender, EventArgs e)
		{
			AseTableColumn column = new AseTableColumn();

			// The new column joins the list only on OK. The list is passed so the properties
			// dialog can reject duplicate names.
			DataColumnProperties dlg = new DataColumnProperties(_columnList, column, _project);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				_columnList.Add(column);
				AddItem(-1, column).Selected = true;
				_didEdit = true;
			}
		}
		
		private void _editButton_Click(object sender, EventArgs e)
		{
			int itemIdx;
			AseTableColumn column = CurItem(out itemIdx);
			if (column == null)
				return;

			// The properties dialog writes into the column itself, so only the row texts need
			// refreshing.
			DataColumnProperties dlg = new DataColumnProperties(_columnList, column, _project);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				ListViewItem item = _itemList.Items[itemIdx];
				item.Text = column.Name;
				item.SubItems[1].Text = column.ValueType.ToString();
				item.SubItems[2].Text = column.Description;
				_didEdit = true;
			}
		}

		private void _removeButton_Click(object sender, EventArgs e)
		{
			int itemIdx;
			AseTableColumn column = CurItem(out itemIdx);
			if (column == null)
				return;

			string msg = "Delete column '" + column.Name + "?\n\nAll Data in this column will be lost!";
			// Only Yes deletes; No and Cancel both keep the column.
			if (MessageBox.Show(msg, "Delete column", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) != DialogResult.Yes)
				return;

			_itemList.Items.RemoveAt(itemIdx);
			if (_itemList.Items.Count > 0)
			{
				// Selection moves to the row that took the removed one's place, or to the new last
				// row: removing index 2 of three rows selects index 1.
				if (itemIdx >= _itemList.Items.Count)
					itemIdx = _itemList.Items.Count - 1;
				_itemList.Items[itemIdx].Selected = true;
			}

			_columnList.Remove(column);
			_didEdit = true;
		}

		private void _moveUpButton_Click(object sender, EventArgs e)
		{
			int itemIdx;
			AseTableColumn column = CurItem(out itemIdx);
			// This stops both on -1 (no selection) and on 0 (already first), so column is not null
			// below.
			if (itemIdx <= 0)
				return;

			// Row and list entry are removed and reinserted at the same index to keep them
			// aligned, so index 2 becomes 1 in both.
			_itemList.Items.RemoveAt(itemIdx);
			_columnList.RemoveAt(itemIdx);
			--itemIdx;
			AddItem(itemIdx, column).Selected = true;
			_columnList.Insert(itemIdx, column);
			_didEdit = true;
		}

		private void _moveDownButton_Click(object sender, EventArgs e)
		{
			int itemIdx;
			AseTableColumn column = CurItem(out itemIdx);
			if (itemIdx < 0 || itemIdx >= _itemList.Items.Count-1)
				return;

			_itemList.Items.RemoveAt(itemIdx);
			_columnList.RemoveAt(itemIdx);
			++itemIdx;
			AddItem(itemIdx, column).Selected = true;
			_columnList.Insert(itemIdx, column);
			_didEdit = true;
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			if (_didEdit)
				DialogResult = DialogResult.OK;
			else
				DialogResult = DialogResult.Cancel;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void _itemList_DoubleClick(object sender, EventArgs e)
		{
			_editButton_Click(sender, e);
		}
		#endregion UI methods


		#region Data members
		private MpsProject _project;
		private List<AseTableColumn> _columnList;
		private bool _didEdit;
		#endregion Data members
	}
}
