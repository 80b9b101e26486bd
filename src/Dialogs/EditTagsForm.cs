/*
 * A modal dialog that lets the user build a list of tags in a single-column list view, with add,
 * edit and remove buttons and OK/Cancel results. The constructor chosen sets the mode: plain
 * strings, or TagCore mode, where each row's Tag holds a TagCore or, when no match is found, the
 * entered text. Add and edit prompt through TagRequestList, trim the input and compare it to
 * existing rows ordinally. After the dialog closes, callers read TagList for the row texts and
 * ObjectList for the row Tag values, both in display order.
 */
using System;
using System.Windows.Forms;
using Charity;
using System.Collections.Generic;

namespace PelteMex.Dialogs
{
	public class EditTagsForm : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ListView _tagListView;
		private ColumnHeader columnHeader1;
		private Button _addTagButton;
		private Button _editTagButton;
		private Button _removeTagButton;
		private Button _okButton;
		private Button _cancelButton;
		/// <summary>
		/// Only the TagCore-list constructor sets this, and it decides which prompt and which Tag
		/// assignment the add and edit handlers use.
		/// </summary>
		private bool _useTagCores = false;

		/// <summary>
		/// Builds a new list from each row's Tag; in string mode no Tag is ever assigned, so every
		/// entry is null.
		/// </summary>
		public List<object> ObjectList
		{
			get
			{
				List<object> objectList = new List<object>();
				for (int i = 0; i < _tagListView.Items.Count; i++)
				{
					objectList.Add(_tagListView.Items[i].Tag);
				}
				return objectList;
			}
		}

		public List<string> TagList
		{
			get
			{
				List<string> tagList = new List<string>();
				for (int i = 0; i < _tagListView.Items.Count; i++)
				{
					tagList.Add(_tagListView.Items[i].Text);
				}
				return tagList;
			}
		}

		public EditTagsForm()
		{
			InitializeComponent();

			// Sizes the one column from the list's client width, so it runs when the designer
			// layout is already in place.
			_tagListView.Columns[0].Width = _tagListView.ClientSize.Width - 30;
		}

		public EditTagsForm(string[] startTags) : this()
		{
			// A null or empty array leaves the list exactly as InitializeComponent built it.
			if (startTags == null || startTags.Length == 0)
			{
				return;
			}
			_tagListView.Items.Clear();
			_tagListView.BeginUpdate();
			foreach (string tag in startTags)
			{
				_tagListView.Items.Add(tag);
			}
			_tagListView.EndUpdate();
		}

		public EditTagsForm(List<TagCore> tagCoreList) : this()
		{
			// Set before the empty check, so a null or empty list still opens the dialog in
			// TagCore mode.
			_useTagCores = true;
			if (tagCoreList == null || tagCoreList.Count == 0)
			{
				return;
			}
			_tagListView.Items.Clear();
			_tagListView.BeginUpdate();
			foreach (TagCore tagCore in tagCoreList)
			{
				// The row shows the full name, while the TagCore itself is kept in Tag for
				// ObjectList.
				ListViewItem listViewItem = _tagListView.Items.Add(tagCore.GetFullName());
				listViewItem.Tag = tagCore;
			}
			_tagListView.EndUpdate();
		}

		/// <summary>
		/// Linear, case-sensitive ordinal search that returns the first row with exactly this text,
		/// or null for no match or an empty list.
		/// </summary>
		ListViewItem GetListViewItemFromText(ListView listView, string text)
		{
			if (listView.Items.Count == 0)
			{
				return null;
			}
			foreach (ListViewItem item in listView.Items)
			{
				if (string.CompareOrdinal(item.Text, text) == 0)
				{
					return item;
				}
			}
			return null;
		}

		private void _addTagButton_Click(object sender, EventArgs e)
		{
			if (_useTagCores)
			{
				string newTagText;
				TagRequestList tagRequestList = new TagRequestList();
				if (!tagRequestList.GetTagFromTagClass("Add New Tag", null, TagBoss.Instance.GenericTagClass, out newTagText))
				{
					return;
				}
				newTagText = newTagText.Trim();
				if (newTagText.Length == 0)
				{
					return;
				}
				// In this mode a duplicate is ignored with no feedback, unlike string mode, which
				// selects the existing row.
				if (GetListViewItemFromText(_tagListView, newTagText) != null)
				{
					return;
				}
				ListViewItem newTagItem = _tagListView.Items.Add(newTagText);
				// A descendant of the generic tag class with this text is stored as a TagCore;
				// otherwise the plain string is stored, so ObjectList can hold both types.
				TagCore selectedTag = TagBoss.Instance.GenericTagClass.GetDescendant(newTagText);
				if (selectedTag != null)
				{
					newTagItem.Tag = selectedTag;	
				}
				else
				{
					newTagItem.Tag = newTagText;
				}
			}
			else
			{
				string newTagText;
				TagRequestList tagRequestList = new TagRequestList();
				if (!tagRequestList.GetTag("Add New Tag", null, out newTagText))
				{
					return;
				}
				newTagText = newTagText.Trim();
				if (newTagText.Length == 0)
				{
					return;
				}
				for (int i = 0; i < _tagListView.Items.Count; i++)
				{
					// A matching row is selected rather than added; the earlier selection is not
					// cleared first, so it joins whatever was already selected.
					if (newTagText.Equals(_tagListView.Items[i].Text, StringComparison.Ordinal))
					{
						_tagListView.Items[i].Selected = true;
						return;
					}
				}
				// Clears the old selection so that only the new row ends up selected.
				_tagListView.SelectedItems.Clear();
				_tagListView.Items.Add(newTagText).Selected = true;
			}
		}

		private void _editTagButton_Click(object sender, EventArgs e)
		{
			// Only the first selected row is edited, even when more than one is selected.
			if (_tagListView.SelectedItems.Count <= 0)
			{
				return;
			}
			
			if (_useTagCores)
			{
				string newTagText;
				TagRequestList tagRequestList = new TagRequestList();
				if (!tagRequestList.GetTagFromTagClass("Edit Tag", _tagListView.SelectedItems[0].Text, TagBoss.Instance.GenericTagClass, out newTagText))
				{
					return;
				}
				newTagText = newTagText.Trim();
				if (newTagText.Length == 0)
				{
					// Entering blank text deletes the row being edited.
					_tagListView.SelectedItems[0].Remove();
					return;
				}
				ListViewItem duplicateCheck = GetListViewItemFromText(_tagListView, newTagText);
				if (duplicateCheck != null)
				{
					// A match with a different row removes the edited row, leaving the existing
					// one in its place; a match with itself changes nothing.
					if (duplicateCheck != _tagListView.SelectedItems[0])
					{
						_tagListView.SelectedItems[0].Remove();
					}
					return;
				}
				ListViewItem listViewItem = _tagListView.SelectedItems[0];
				listViewItem.Text = newTagText;
				// Same lookup as in add, so Tag keeps in step with the new Text.
				TagCore selectedTag = TagBoss.Instance.GenericTagClass.GetDescendant(newTagText);
				if (selectedTag != null)
				{
					listViewItem.Tag = selectedTag;
				}
				else
				{
					listViewItem.Tag = newTagText;
				}
			}
			else
			{
				string newTagText;
				TagRequestList tagRequestList = new TagRequestList();
				if (!tagRequestList.GetTag("Edit Tag", _tagListView.SelectedItems[0].Text, out newTagText))
				{
					return;
				}
				newTagText = newTagText.Trim();
				if (newTagText.Length == 0)
				{
					_tagListView.SelectedItems[0].Remove();
					return;
				}
				for (int i = 0; i < _tagListView.Items.Count; i++)
				{
					if (newTagText.Equals(_tagListView.Items[i].Text, StringComparison.Ordinal))
					{
						if (_tagListView.Items[i] != _tagListView.SelectedItems[0])
						{
							_tagListView.SelectedItems[0].Remove();
						}
						return;
					}
				}
				// In string mode only the text changes.
				_tagListView.SelectedItems[0].Text = newTagText;
			}
		}

		private void _removeTagButton_Click(object sender, EventArgs e)
		{
			int selItemCount = _tagListView.SelectedItems.Count;
			if (selItemCount == 0)
			{
				return;
			}
			string verifyText = null;
			if (selItemCount > 1)
			{
				verifyText = System.String.Format("Are you sure you want to remove these {0} tags?", selItemCount); 
			}
			else
			{
				verifyText = "Are you sure you want to remove this tag?";
			}
			// Only Yes continues; No and Cancel both leave the list as it was.
			if (MessageBox.Show(verifyText, "Verify Remove", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
			{
				return;
			}
			foreach (object oItem in _tagListView.SelectedItems)
			{
				ListViewItem selItem = (ListViewItem)oItem;
				selItem.Remove();
			}
		}

		private void _tagListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Edit needs exactly one selected row, remove needs at least one.
			_editTagButton.Enabled = (_tagListView.SelectedItems.Count == 1);
			_removeTagButton.Enabled = (_tagListView.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._tagListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this._addTagButton = new System.Windows.Forms.Button();
			this._editTagButton = new System.Windows.Forms.Button();
			this._removeTagButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _tagListView
			// 
			this._tagListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this._tagListView.Location = new System.Drawing.Point(12, 12);
			this._tagListView.Name = "_tagListView";
			this._tagListView.Size = new System.Drawing.Size(239, 214);
			this._tagListView.TabIndex = 0;
			this._tagListView.UseCompatibleStateImageBehavior = false;
			this._tagListView.View = System.Windows.Forms.View.Details;
			this._tagListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this._tagListView_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Tags";
			// 
			// _addTagButton
			// 
			this._addTagButton.Location = new System.Drawing.Point(257, 35);
			this._addTagButton.Name = "_addTagButton";
			this._addTagButton.Size = new System.Drawing.Size(75, 23);
			this._addTagButton.TabIndex = 1;
			this._addTagButton.Text = "Add...";
			this._addTagButton.UseVisualStyleBackColor = true;
			this._addTagButton.Click += new System.EventHandler(this._addTagButton_Click);
			// 
			// _editTagButton
			// 
			this._editTagButton.Location = new System.Drawing.Point(257, 64);
			this._editTagButton.Name = "_editTagButton";
			this._editTagButton.Size = new System.Drawing.Size(75, 23);
			this._editTagButton.TabIndex = 2;
			this._editTagButton.Text = "Edit...";
			this._editTagButton.UseVisualStyleBackColor = true;
			this._editTagButton.Click += new System.EventHandler(this._editTagButton_Click);
			// 
			// _removeTagButton
			// 
			this._removeTagButton.Location = new System.Drawing.Point(257, 93);
			this._removeTagButton.Name = "_removeTagButton";
			this._removeTagButton.Size = new System.Drawing.Size(75, 23);
			this._removeTagButton.TabIndex = 3;
			this._removeTagButton.Text = "Remove...";
			this._removeTagButton.UseVisualStyleBackColor = true;
			this._removeTagButton.Click += new System.EventHandler(this._removeTagButton_Click);
			// 
			// _okButton
			// 
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(175, 241);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(75, 23);
			this._okButton.TabIndex = 4;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Location = new System.Drawing.Point(256, 241);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(75, 23);
			this._cancelButton.TabIndex = 5;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// EditTagsForm
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new System.Drawing.Size(338, 276);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._removeTagButton);
			this.Controls.Add(this._editTagButton);
			this.Controls.Add(this._addTagButton);
			this.Controls.Add(this._tagListView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditTagsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Tags";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
