/*
 * Lists the project's drop lists and lets the user add, edit or delete them. New and Edit open
 * ScriptNewEnumEditor on an AseEnum and then write it into VariableStore.Enums under its name.
 * Delete removes that key after a Yes. Each change sets DidEdit and calls FillList, which rebuilds
 * the list, reselects the changed enum and updates the buttons, so Edit and Delete are enabled
 * only while an item is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AseCore.Ast;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Manages the drop lists (enums) of a project: new, edit and delete. Changes go into the
	/// project's variable store and are saved by the caller, which DidEdit tells of them.
	/// </summary>
	public class ScriptEnumEditor : Form
	{
		private MpsProject _project;
		private ListBox _list;
		private Button _editButton;
		private Button _deleteButton;

		public bool DidEdit { get; private set; }

		public ScriptEnumEditor(MpsProject project)
		{
			_project = project;
			InitializeComponent();
			FillList(null);
		}

		/// <summary>
		/// An enum is selected only if it is the same object as select; with null or no match
		/// nothing is selected, which leaves Edit and Delete disabled.
		/// </summary>
		private void FillList(AseEnum select)
		{
			_list.Items.Clear();
			foreach (AseEnum aseEnum in _project.GetEnums(false, true, true))
			{
				int idx = _list.Items.Add(new ControlItem(aseEnum.Name, aseEnum));
				if (aseEnum == select)
					_list.SelectedIndex = idx;
			}
			UpdateButtons();
		}

		private AseEnum CurrentEnum
		{
			// Each item's Tag holds its AseEnum.
			get { return (_list.SelectedItem != null) ? (AseEnum)((ControlItem)_list.SelectedItem).Tag : null; }
		}

		private void UpdateButtons()
		{
			_editButton.Enabled = _deleteButton.Enabled = CurrentEnum != null;
		}

		private void OnNew(object sender, EventArgs e)
		{
			AseEnum aseEnum = new AseEnum();
			using (ScriptNewEnumEditor dlg = new ScriptNewEnumEditor(_project, aseEnum))
			{
				// On Cancel the new enum is dropped and nothing reaches the store.
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
			}
			_project.VariableStore.Enums[aseEnum.Name] = aseEnum;
			DidEdit = true;
			FillList(aseEnum);
		}

		private void OnEdit(object sender, EventArgs e)
		{
			AseEnum aseEnum = CurrentEnum;
			// A double-click on the list with nothing selected also lands here.
			if (aseEnum == null)
				return;
			// Taken before the dialog, since OK may change Name.
			string oldName = aseEnum.Name;
			using (ScriptNewEnumEditor dlg = new ScriptNewEnumEditor(_project, aseEnum))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
			}
			// The store is keyed by name, so a renamed enum moves to its new key.
			_project.VariableStore.Enums.Remove(oldName);
			_project.VariableStore.Enums[aseEnum.Name] = aseEnum;
			DidEdit = true;
			FillList(aseEnum);
		}

		private void OnDelete(object sender, EventArgs e)
		{
			AseEnum aseEnum = CurrentEnum;
			if (aseEnum == null)
				return;
			if (MessageBox.Show(this, "Delete the drop list '" + aseEnum.Name + "'?", "Delete Drop List",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			// The enum's current name is its key in the store.
			_project.VariableStore.Enums.Remove(aseEnum.Name);
			DidEdit = true;
			FillList(null);
		}

		/// <summary>
		/// Close is both the accept and the cancel button and always returns OK, so callers learn
		/// of changes from DidEdit, not from the dialog result.
		/// </summary>
		private void InitializeComponent()
		{
			_list = new ListBox();
			_list.Location = new Point(10, 10);
			_list.Size = new Size(220, 210);
			_list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_list.SelectedIndexChanged += delegate { UpdateButtons(); };
			_list.DoubleClick += OnEdit;
			Button newButton = MakeButton("New...", 10, OnNew);
			_editButton = MakeButton("Edit...", 40, OnEdit);
			_deleteButton = MakeButton("Delete", 70, OnDelete);
			Button closeButton = MakeButton("Close", 195, null);
			closeButton.DialogResult = DialogResult.OK;
			closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { _list, newButton, _editButton, _deleteButton, closeButton });
			AcceptButton = closeButton;
			CancelButton = closeButton;
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(325, 230);
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Drop Lists";
		}

		/// <summary>
		/// Buttons stack in one column at x 240, with y as the top; a null click adds no handler,
		/// as for Close, whose DialogResult alone ends the dialog.
		/// </summary>
		private Button MakeButton(string text, int y, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.Location = new Point(240, y);
			button.Size = new Size(75, 25);
			button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			if (click != null)
				button.Click += click;
			return button;
		}
	}
}
