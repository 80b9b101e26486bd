/*
 * Lists script events in a two-column view and lets the user add, edit and delete them through
 * ScriptEventProperties, changing the caller's list as it goes. Each row's Tag holds its
 * ScriptEvent, so CurItem maps the selection back to the object that the edit and remove handlers
 * act on. Events whose Type is not Normal get the lock image, and edit and remove refuse them.
 * EventExists checks after the properties dialog closes keep names unique within the list. The
 * handlers rely on the three-argument constructor having set the owner and event lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Edits the caller's event list in place. A delete is also applied to every owner immediately,
	/// not when OK is pressed.
	/// </summary>
	public class ScriptEventManager : Form
	{
		private AppMngr _appMngr;
		/// <summary>
		/// Owners whose Events collections receive each delete; their count also picks the wording
		/// of the delete prompt.
		/// </summary>
		private List<IScriptEventOwner> _editEventOwners;
		/// <summary>
		/// The caller's own list, shared by reference, so adds and removes here change it directly.
		/// </summary>
		private List<ScriptEvent> _eventList;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button _editButton;
		private System.Windows.Forms.Button _removeButton;
		private System.Windows.Forms.Button _addButton;
		private System.Windows.Forms.ListView _itemList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button _okButton;

		public ScriptEventManager()
		{
			InitializeComponent();
		}

		public ScriptEventManager(AppMngr appMngr,
			List<IScriptEventOwner> eventOwnerList,
			List<ScriptEvent> eventList) : this()
		{
			_appMngr = appMngr;
			_editEventOwners = eventOwnerList;
			_eventList = eventList;

			// The image list is built here rather than in the designer, with 24x24 images.
			_itemList.SmallImageList = new ImageList();
			_itemList.SmallImageList.ImageSize = new Size(24, 24);
			// Image index 0 is the lock shown for non-Normal (system) events.
			_itemList.SmallImageList.Images.Add(PelteMex.DesignerCore.Properties.Resources.Lock24);

			foreach (ScriptEvent curEvent in _eventList)
			{
				// Appending in list order keeps row order and list order the same.
				AddEvent(-1, curEvent);
			}
		}

		/// <summary>
		/// A non-negative itemIdx inserts at that row, and -1 appends. The description subitem is
		/// always added, even if empty, so SubItems[1] exists when editing.
		/// </summary>
		private void AddEvent(int itemIdx, ScriptEvent theEvent)
		{
			ListViewItem item;
			if (itemIdx >= 0)
			{
				item = _itemList.Items.Insert(itemIdx, theEvent.Name);
			}
			else
			{
				item = _itemList.Items.Add(theEvent.Name);
			}

			item.Tag = theEvent;

			if (theEvent.Type != ScriptEventType.Normal)
			{
				item.ImageIndex = 0;
			}

			string desc = theEvent.Description;
			// Null maps to an empty string, so the row shows a blank description.
			item.SubItems.Add(desc != null && desc.Length > 0 ? desc : "");

		}

		/// <summary>
		/// Returns the first selected event and its row. Returns null and -1 when nothing is
		/// selected.
		/// </summary>
		private ScriptEvent CurItem(out int itemIdx)
		{
			itemIdx = -1;
			if (_itemList.SelectedIndices.Count <= 0)
			{
				return null;
			}

			// Only the first selected row is used, even if several are selected.
			itemIdx = _itemList.SelectedIndices[0];
			return _itemList.Items[itemIdx].Tag as ScriptEvent;
		}

		/// <summary>
		/// Exact, case-sensitive name match. A null list counts as containing no events.
		/// </summary>
		private bool EventExists(string name, List<ScriptEvent> eventList)
		{
			if (eventList != null)
			{
				foreach (ScriptEvent curEvent in eventList)
				{
					// String == is ordinal, so "Start" and "start" are different names.
					if (curEvent.Name == name)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void _addButton_Click(object sender, EventArgs e)
		{
			// The event starts with an empty name. Cancelling or leaving the name empty adds
			// nothing.
			ScriptEvent newEvent = new ScriptEvent("", null);
			ScriptEventProperties ed = new ScriptEventProperties(newEvent);
			ed.Text = "Event Properties";

			// The properties dialog writes the name into newEvent before it returns, so the name
			// is read only after ShowDialog.
			if (ed.ShowDialog() == DialogResult.OK &&
				!String.IsNullOrEmpty(newEvent.Name))
			{
				// On a duplicate the new event is dropped, and neither the list nor the view
				// changes.
				if (EventExists(newEvent.Name, _eventList))
				{
					MessageBox.Show("An event by that name already exists.", "Error");
					return;
				}

				// The event goes into the list and then a row is appended, so both orders stay the
				// same.
				_eventList.Add(newEvent);
				AddEvent(-1, newEvent);
			}
		}

		private void _editButton_Click(object sender, EventArgs e)
		{
			int itemIdx;
			ScriptEvent theEvent = CurItem(out itemIdx);
			if (theEvent == null)
			{
				return;
			}
			if (theEvent.Type != ScriptEventType.Normal)
			{
				MessageBox.Show("You cannot edit a system event.",
					"Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// The properties dialog writes into the event itself, so the old name is kept to
			// restore it on a clash.
			string oldName = theEvent.Name;

			ScriptEventProperties ed = new ScriptEventProperties(theEvent);
			ed.Text = "Event Properties";
			if (ed.ShowDialog() == DialogResult.OK)
			{
				// The dialog already wrote the new name into the event, so the check leaves it out.
				List<ScriptEvent> otherEvents = new List<ScriptEvent>(_eventList);
				otherEvents.Remove(theEvent);
				// An unchanged name skips the check. For example, renaming "Start" to "Stop" when
				// "Stop" exists puts "Start" back, while the description the dialog wrote stays.
				if (theEvent.Name != oldName &&
					EventExists(theEvent.Name, otherEvents))
				{
					MessageBox.Show("An event by that name already exists.", "Error");
					theEvent.Name = oldName;
					return;
				}
				// itemIdx was read before the modal dialog opened, and the view cannot change
				// while it is open, so the row is still the same.
				ListViewItem item = _itemList.Items[itemIdx];
				item.Text = theEvent.Name;
				string desc = theEvent.Description;
				// SubItems[1] exists because AddEvent always adds the description subitem.
				item.SubItems[1].Text = desc != null && desc.Length > 0 ? desc : "";
			}
		}

		private void _removeButton_Click(object sender, EventArgs e)
		{
			int itemIdx;
			ScriptEvent theEvent = CurItem(out itemIdx);
			if (theEvent == null)
			{
				return;
			}
			if (theEvent.Type != ScriptEventType.Normal)
			{
				MessageBox.Show("You cannot delete a system event.", 
					"Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			string msg;
			// With 3 owners the prompt reads "from all 3 objects".
			if (_editEventOwners.Count > 1)
			{
				msg = "Delete event '" + theEvent.Name + "' from all " + _editEventOwners.Count.ToString() + " objects?";
			}
			else
			{
				msg = "Delete event '" + theEvent.Name + "'?";
			}

			// Both No and Cancel abort the delete.
			if (MessageBox.Show(msg, "Delete event", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
			{
				return;
			}

			// Selects the row that moved into the removed slot, or the new last row. For example,
			// removing row 2 of 3 selects row 1.
			_itemList.Items.RemoveAt(itemIdx);
			if (_itemList.Items.Count > 0)
			{
				if (itemIdx >= _itemList.Items.Count)
				{
					itemIdx = _itemList.Items.Count - 1;
				}
				_itemList.Items[itemIdx].Selected = true;
			}

			// The event is removed from the caller's list as well as from the view.
			_eventList.Remove(theEvent);

			// Each owner deletes the event by name. Every owner is assumed to be an Atom.
			foreach (IScriptEventOwner eventOwner in _editEventOwners)
			{
				((PelteMex.Atom.Atom)eventOwner).Events.Delete(theEvent.Name);
			}
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			// Sets OK explicitly before closing, so the caller sees OK after ShowDialog.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void _snippetList_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking a row works like the edit button.
			_editButton_Click(sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The list is anchored on all four sides so it grows with the form, while the edit buttons
		/// stay at the top right and OK stays at the bottom right.
		/// </summary>
		private void InitializeComponent()
		{
			this._editButton = new System.Windows.Forms.Button();
			this._removeButton = new System.Windows.Forms.Button();
			this._addButton = new System.Windows.Forms.Button();
			this._itemList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this._okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _editButton
			// 
			this._editButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._editButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this._editButton.Image = PelteMex.CoreDialogs.Resources.PropertiesHS;
			this._editButton.Location = new System.Drawing.Point(445, 60);
			this._editButton.Name = "_editButton";
			this._editButton.Size = new System.Drawing.Size(35, 25);
			this._editButton.TabIndex = 2;
			this._editButton.UseVisualStyleBackColor = true;
			this._editButton.Click += new System.EventHandler(this._editButton_Click);
			// 
			// _removeButton
			// 
			this._removeButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._removeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this._removeButton.Image = PelteMex.CoreDialogs.Resources.Delete_red;
			this._removeButton.Location = new System.Drawing.Point(445, 85);
			this._removeButton.Name = "_removeButton";
			this._removeButton.Size = new System.Drawing.Size(35, 25);
			this._removeButton.TabIndex = 3;
			this._removeButton.UseVisualStyleBackColor = true;
			this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
			// 
			// _addButton
			// 
			this._addButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._addButton.Image = PelteMex.CoreDialogs.Resources.Add;
			this._addButton.Location = new System.Drawing.Point(445, 35);
			this._addButton.Name = "_addButton";
			this._addButton.Size = new System.Drawing.Size(35, 25);
			this._addButton.TabIndex = 1;
			this._addButton.UseVisualStyleBackColor = true;
			this._addButton.Click += new System.EventHandler(this._addButton_Click);
			// 
			// _itemList
			// 
			this._itemList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this._itemList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2});
			this._itemList.FullRowSelect = true;
			this._itemList.GridLines = true;
			this._itemList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._itemList.HideSelection = false;
			this._itemList.Location = new System.Drawing.Point(10, 5);
			this._itemList.Name = "_itemList";
			this._itemList.Size = new System.Drawing.Size(430, 255);
			this._itemList.TabIndex = 0;
			this._itemList.UseCompatibleStateImageBehavior = false;
			this._itemList.View = System.Windows.Forms.View.Details;
			this._itemList.DoubleClick += new System.EventHandler(this._snippetList_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 103;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Description";
			this.columnHeader2.Width = 323;
			// 
			// _okButton
			// 
			this._okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(405, 275);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(75, 25);
			this._okButton.TabIndex = 4;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// ScriptEventManager
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(487, 307);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._editButton);
			this.Controls.Add(this._removeButton);
			this.Controls.Add(this._addButton);
			this.Controls.Add(this._itemList);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScriptEventManager";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Event Manager";
			this.ResumeLayout(false);
		}
	}
}
