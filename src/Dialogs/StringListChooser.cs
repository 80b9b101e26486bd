/*
 * Three dialogs for picking or entering strings. StringListChooser fills a list box through its
 * constructors or InitializeDialog overloads, sets single or multiple selection and can preselect
 * values. Each selection change copies the first selected string to Current and all selected
 * strings to _allCurrent, which callers read after the dialog closes. StringRequestList asks for
 * one string in an autocompleting combo box and also lists the autocomplete entries; selecting an
 * entry fills the combo, and double-clicking accepts it. TagRequestList calls GetText with a
 * "Tag:" label and can build the autocomplete entries from a tag class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using ComboBox = System.Windows.Forms.ComboBox;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
	public class StringListChooser : WindowsDialogFormWrapper, IStringListPickerDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public StringListChooser()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public StringListChooser(string title, List<string> strings, bool allowMultiple)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitializeDialog(title, strings, allowMultiple);
		}

		public StringListChooser(string title, List<string> strings, string initVal, bool allowMultiple)
			: this(title, strings, allowMultiple)
		{
			if ((initVal != null) && (initVal.Length > 0))
			{
				List<string> temp = new List<string>(1);
				temp.Add(initVal);

				SelectThese(temp);
			}
		}

		public StringListChooser(string title, List<string> strings, List<string> initVals)
			: this(title, strings, true)
		{
			SelectThese(initVals);
		}

		/// <summary>
		/// Selects only the strings that appear both in the list and in initVals; values missing
		/// from the list are ignored. ResetCurrent runs even for null or empty input, so Current
		/// becomes null when nothing ends up selected.
		/// </summary>
		private void SelectThese(List<string> initVals)
		{
			if ((initVals != null) && (initVals.Count > 0))
			{
				// Find any in the current initVals that appear in the strings and select them
				List<string> needToSelect = new List<string>();
				foreach (string item in _stringListBox.Items)
				{
					if (initVals.Contains(item))
					{
						needToSelect.Add(item);
					}
				}
				foreach (string itemToSelect in needToSelect)
				{
					_stringListBox.SelectedItems.Add(itemToSelect);
				}
			}
			ResetCurrent();
		}

		private void _stringListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			ResetCurrent();
		}

		/// <summary>
		/// Refreshes the result before closing with OK, so the double-clicked selection is what the
		/// caller reads.
		/// </summary>
		private void _stringListBox_DoubleClick(object sender, EventArgs e)
		{
			ResetCurrent();
			DialogResult = DialogResult.OK;
		}

		private void ResetCurrent()
		{
			_allCurrent.Clear();
			// Current is null with no selection. Before any selection change it holds the "" set
			// by InitializeDialog.
			if (_stringListBox.SelectedItems.Count == 0)
			{
				Current = null;
				return;
			}

			// With multiple selection, Current is the first entry of SelectedItems and _allCurrent
			// holds every selected string.
			Current = _stringListBox.SelectedItems[0] as string;
			foreach (string s in _stringListBox.SelectedItems)
			{
				_allCurrent.Add(s);
			}
		}

		public void SetListFontSize(int ptSz)
		{
		}

		/// <summary>
		/// The list is filled before the handlers are attached. The designer sets SelectionMode to
		/// None, so nothing can be selected until this line sets One or MultiExtended.
		/// </summary>
		public void InitializeDialog(string title, List<string> items, bool allowMultiple)
		{
			Text = title;
			foreach (string item in items)
			{
				_stringListBox.Items.Add(item);
			}
			_stringListBox.SelectedIndexChanged += new EventHandler(_stringListView_SelectedIndexChanged);
			_stringListBox.DoubleClick += new EventHandler(_stringListBox_DoubleClick);
			_stringListBox.SelectionMode = (allowMultiple) ? SelectionMode.MultiExtended : SelectionMode.One;
			_allCurrent = new List<string>();
			// Clears the results, so a caller reading AllCurrent before any selection gets an
			// empty list.
			Current = "";
		}

		public void InitializeDialog(string title, List<string> items, string current, bool allowMultiple)
		{
			InitializeDialog(title, items, allowMultiple);
			if ((current != null) && (current.Length > 0))
			{
				List<string> temp = new List<string>(1);
				temp.Add(current);

				SelectThese(temp);
			}
		}

		public void InitializeDialog(string title, List<string> items, List<string> initVals)
		{
			InitializeDialog(title, items, true);

			SelectThese(initVals);
		}

		public string CurrentValue
		{
			get { return Current; }
		}

		public List<string> AllCurrent
		{
			get { return _allCurrent; }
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
			this._cancelBtn = new System.Windows.Forms.Button();
			this._okBtn = new System.Windows.Forms.Button();
			this._stringListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// _cancelBtn
			// 
			this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelBtn.Location = new System.Drawing.Point(349, 406);
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.Size = new System.Drawing.Size(75, 23);
			this._cancelBtn.TabIndex = 2;
			this._cancelBtn.Text = "Cancel";
			this._cancelBtn.UseVisualStyleBackColor = true;
			// 
			// _okBtn
			// 
			this._okBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okBtn.Location = new System.Drawing.Point(271, 406);
			this._okBtn.Name = "_okBtn";
			this._okBtn.Size = new System.Drawing.Size(75, 23);
			this._okBtn.TabIndex = 1;
			this._okBtn.Text = "OK";
			this._okBtn.UseVisualStyleBackColor = true;
			// 
			// _stringListBox
			// 
			this._stringListBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
																				 | System.Windows.Forms.AnchorStyles.Left)
																				| System.Windows.Forms.AnchorStyles.Right);
			this._stringListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular,
															   System.Drawing.GraphicsUnit.Point, 0);
			this._stringListBox.FormattingEnabled = true;
			this._stringListBox.ItemHeight = 16;
			this._stringListBox.Location = new System.Drawing.Point(1, 1);
			this._stringListBox.Name = "_stringListBox";
			this._stringListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this._stringListBox.Size = new System.Drawing.Size(432, 388);
			this._stringListBox.TabIndex = 0;
			// 
			// StringListChooser
			// 
			this.AcceptButton = this._okBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelBtn;
			this.ClientSize = new System.Drawing.Size(434, 439);
			this.Controls.Add(this._stringListBox);
			this.Controls.Add(this._cancelBtn);
			this.Controls.Add(this._okBtn);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StringListChooser";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "StringListChooser";
			this.ResumeLayout(false);
		}

		#endregion

		private Button _cancelBtn;
		private Button _okBtn;
		public string Current;
		public List<string> _allCurrent;
		private ListBox _stringListBox;
	}

	public class StringRequestList : Form
	{
		private System.ComponentModel.IContainer components;

		public StringRequestList()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Fits the column to the list; for example, a width of 353 gives 328.
			_list.Columns[0].Width = _list.Width - 25;
		}

		/// <summary>
		/// Shows the dialog modally. On any result but OK it returns false with text null. On OK it
		/// returns true with the combo text, or "" if that text is null, and also keeps the text in
		/// RequestString.
		/// </summary>
		public bool GetText(string title, string textTitle, string input,
							AutoCompleteStringCollection autoCompleteCollection, out string text)
		{
			_comboBox.AutoCompleteCustomSource = autoCompleteCollection;

			if (autoCompleteCollection != null)
			{
				foreach (string t in autoCompleteCollection)
				{
					_list.Items.Add(t);
				}
			}

			// Titles and the initial text are set after the list is filled; the initial text is
			// selected so typing replaces it.
			SetTitles(title, textTitle, input);

			if (ShowDialog() != DialogResult.OK)
			{
				text = null;
				return false;
			}

			_requestString = _comboBox.Text;
			text = _requestString;

			if (text == null) text = "";

			return true;
		}

		private void SetTitles(string title, string textTitle, string text)
		{
			Text = title;
			_textLabel.Text = textTitle;
			_comboBox.Text = text;
			_comboBox.SelectAll();
		}

		/// <summary>
		/// Copies the first selected item into the combo, then closes with OK.
		/// </summary>
		private void _list_DoubleClick(object sender, EventArgs e)
		{
			ListViewItem item = _list.SelectedItems[0];
			_comboBox.Text = item.Text;
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void _list_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Deselection events are ignored, so the combo keeps its text until another item is
			// selected.
			if (!e.IsSelected)
			{
				return;
			}

			_comboBox.Text = e.Item.Text;
		}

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

		private void InitializeComponent()
		{
			this._comboBox = new System.Windows.Forms.ComboBox();
			this._textLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this._list = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// _comboBox
			// 
			this._comboBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._comboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this._comboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this._comboBox.FormattingEnabled = true;
			this._comboBox.Location = new System.Drawing.Point(99, 300);
			this._comboBox.Name = "_comboBox";
			this._comboBox.Size = new System.Drawing.Size(266, 21);
			this._comboBox.TabIndex = 1;
			// 
			// _textLabel
			// 
			this._textLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this._textLabel.Location = new System.Drawing.Point(4, 303);
			this._textLabel.Name = "_textLabel";
			this._textLabel.Size = new System.Drawing.Size(89, 17);
			this._textLabel.TabIndex = 1;
			this._textLabel.Text = "String";
			this._textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(209, 341);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(290, 341);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// _list
			// 
			this._list.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.columnHeader1});
			this._list.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._list.Location = new System.Drawing.Point(12, 12);
			this._list.MultiSelect = false;
			this._list.Name = "_list";
			this._list.Size = new System.Drawing.Size(353, 282);
			this._list.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._list.TabIndex = 0;
			this._list.UseCompatibleStateImageBehavior = false;
			this._list.View = System.Windows.Forms.View.Details;
			this._list.DoubleClick += new System.EventHandler(this._list_DoubleClick);
			this._list.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this._list_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 1000;
			// 
			// StringRequestList
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 371);
			this.Controls.Add(this._list);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this._textLabel);
			this.Controls.Add(this._comboBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StringRequestList";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter String";
			this.ResumeLayout(false);
		}

		#region Member Variables

		private string _requestString;

		#endregion

		public string RequestString
		{
			get { return _requestString; }
		}

		private ComboBox _comboBox;
		private Label _textLabel;
		private Button okButton;
		private Button cancelButton;
		private ListView _list;
		private ColumnHeader columnHeader1;
	}

	public class TagRequestList : StringRequestList
	{
		public TagRequestList()
		{
		}

		public bool GetTag(string title, string input, out string tag)
		{
			return GetText(title, "Tag:", input, null, out tag);
		}

		/// <summary>
		/// Collects each distinct tag full name in the class for autocomplete; duplicate names are
		/// skipped through Contains.
		/// </summary>
		public bool GetTagFromTagClass(string title, string input, Charity.TagClass tagClass, out string tag)
		{
			AutoCompleteStringCollection tagNames = new AutoCompleteStringCollection();
			foreach (Charity.TagCore tagCore in tagClass.GetTagCoreList())
			{
				tagCore.GetFullName(CultureBoss.CurrentLanguage.ISOName,
									CultureBoss.DefaultLanguage.ISOName);

				if (tagNames.Contains(tagCore.FullName))
					continue;

				tagNames.Add(tagCore.FullName);
			}

			return GetText(title, "Tag:", input, tagNames, out tag);
		}
	}
}
