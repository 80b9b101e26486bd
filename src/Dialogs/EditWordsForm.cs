/*
 * A modal dialog for editing a list of words in a single-column list view, with add, edit and
 * remove buttons and buttons that load or save the list as a text file of one word per line. Add
 * and edit prompt through StringRequest and reject a word equal to an existing one once both are
 * lower-cased with the invariant culture, showing a message instead. After each change
 * EnableButtons resets the button states from the selection and item count. Callers read WordList
 * for the rows after the dialog closes.
 */
using System;
using System.Windows.Forms;
using PelteMex;
using PelteMex.Core;
using PelteMex.WinControls;
using System.Collections.Generic;

namespace PelteMex.Dialogs
{
	public class EditWordsForm : Form
	{
		#region Data Members 

		private System.ComponentModel.IContainer components;
		private Button	cancelButton;
		private Button	okButton;
		private Button	wordRemove;
		private Button	wordEdit;
		private Button	wordAdd;
		private ListView wordList;
		private ColumnHeader columnHeader1;
		private Button loadWordList;
		private Button saveWordList;

		/// <summary>
		/// Builds a fresh copy of the row texts in display order.
		/// </summary>
		public List<string> WordList
		{
			get
			{
				List<string> newWordList = new List<string>();
				for (int i = 0; i < wordList.Items.Count; i++)
				{
					newWordList.Add(wordList.Items[i].Text);
				}
				return newWordList;
			}
		}

		/// <summary>
		/// A null list gives an empty dialog, and EnableButtons then leaves edit, remove and save
		/// disabled.
		/// </summary>
		public EditWordsForm(List<string> stringList)
		{
			InitializeComponent();
			if (stringList != null)
			{
				foreach (string s in stringList)
				{
					wordList.Items.Add(s);
				}
			}
			EnableButtons();
		}




		#endregion // Construction
		#region Implementation 


		private void wordAdd_Click(object sender, System.EventArgs e)
		{
			StringRequest	req = new StringRequest();
			string text;

			if(!req.GetText("Enter Word", "Word", "", out text))
				return;
			
			// Only null or empty text is rejected; the text is not trimmed, so " cat" and "cat"
			// count as different words.
			if(text == null || text == "")
				return;

			// verify that the phrase doesn't already exist
			for(int i = 0; i < wordList.Items.Count; i++)
			{
				// The check ignores case, so "Cat" blocks "cat".
				if(wordList.Items[i].Text.ToLowerInvariant() == text.ToLowerInvariant())
				{
					MessageBox.Show("The word '" + text + "' is already in the list.");
					return;
				}
			}
			AddNewWord(text);

		}

		/// <summary>
		/// Appends the word, selects it and scrolls to it; rows that were already selected stay
		/// selected.
		/// </summary>
		private void AddNewWord(string newWord)
		{
			ListViewItem item = wordList.Items.Add(newWord);
			item.Selected = true;
			item.EnsureVisible();
			wordList.Invalidate();
			EnableButtons();
		}

		private void EnableButtons()
		{
			wordEdit.Enabled = (wordList.SelectedItems.Count == 1);
			wordRemove.Enabled = (wordList.SelectedItems.Count > 0);
			saveWordList.Enabled = wordList.Items.Count > 0;
			// Every button refresh also moves focus back to the list.
			wordList.Focus();
		}

		private void wordEdit_Click(object sender, System.EventArgs e)
		{
			if(wordList.SelectedItems.Count < 1)
				return;

			StringRequest	req = new StringRequest();
			string			newDesc;

			if(!req.GetText("Enter Word", "Word", wordList.SelectedItems[0].Text, out newDesc))
				return;
			
			// The unchanged-text check is case-sensitive: editing "cat" to "Cat" passes it, then
			// the loop below matches the row itself and reports "Cat" as already in the list.
			if(newDesc == null || newDesc == "" || newDesc == wordList.SelectedItems[0].Text)
				return;

			// verify that the phrase doesn't already exist
			for(int i = 0; i < wordList.Items.Count; i++)
			{
				if(wordList.Items[i].Text.ToLowerInvariant() == newDesc.ToLowerInvariant())
				{
					MessageBox.Show("The word '" + newDesc + "' is already in the list.");
					return;
				}
			}
			// Editing is a remove followed by an add, so the edited word moves to the end of the
			// list and becomes selected.
			wordList.SelectedItems[0].Remove();
			AddNewWord(newDesc);
		}

		private void wordRemove_Click(object sender, System.EventArgs e)
		{
			int selItemCount = wordList.SelectedItems.Count;
			if (selItemCount > 0)
			{
				// One selected row asks "Remove word?", three ask "Remove 3 words?"; only Yes
				// removes them.
				if (MessageBox.Show((selItemCount > 1 ? "Remove " + selItemCount + " words?" : "Remove word?"), "Verify Remove", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					foreach (ListViewItem selItem in wordList.SelectedItems)
					{
						selItem.Remove();
					}
				}
			}
			EnableButtons();
		}

		private void wordList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			EnableButtons();
		}

		private void loadWordList_Click(object sender, EventArgs e)
		{
			OpenFileDialog openDlg = new OpenFileDialog();

			openDlg.RestoreDirectory = true;
			// The filter comes from FileExtensionManager for the LinguisticFile type.
			openDlg.Filter = PelteMex.Core.FileExtensionManager.GetWinFileDlgFilter(PelteMex.Core.FileType.LinguisticFile);
			openDlg.InitialDirectory = GetWordListPath();
			if (openDlg.ShowDialog() == DialogResult.OK)
			{
				// A null result, from a missing file or a read error, keeps the current rows and
				// shows an error; a list replaces every row.
				List<string> loadedWordList = LoadWordList(openDlg.FileName);
				if (loadedWordList != null)
				{
					wordList.Items.Clear();
					// Loaded lines are not checked for duplicates or blank entries.
					foreach (string s in loadedWordList)
					{
						wordList.Items.Add(s);
					}
					wordList.Invalidate();
				}
				else
				{
					MessageBox.Show("An error was encountered loading the word list.", "Error");
				}
				EnableButtons();
			}
		}

		private void saveWordList_Click(object sender, EventArgs e)
		{
			// With no words the save button does nothing and no file dialog opens.
			List<string> newWordList = this.WordList;
			if (newWordList == null || newWordList.Count == 0)
			{
				return;
			}
			SaveFileDialog saveDlg = new SaveFileDialog();
			saveDlg.AddExtension = true;
			saveDlg.DefaultExt = PelteMex.Core.FileExtensionManager.GetDefaultExtension(PelteMex.Core.FileType.LinguisticFile);
			saveDlg.Filter = PelteMex.Core.FileExtensionManager.GetWinFileDlgFilter(PelteMex.Core.FileType.LinguisticFile);

			saveDlg.OverwritePrompt = true;
			saveDlg.RestoreDirectory = true;
			saveDlg.InitialDirectory = GetWordListPath();
            // Saving stops here if the initial directory reads back as null.
            if (saveDlg.InitialDirectory == null)
            {
                return;
            }
			if (saveDlg.ShowDialog() == DialogResult.OK)
			{
				System.IO.StreamWriter fileWriter = null;
				try
				{
					// Overwrites the chosen file as UTF-16 (Encoding.Unicode), which LoadWordList
					// reads back by detecting the byte order mark.
					fileWriter = new System.IO.StreamWriter(saveDlg.FileName, false, System.Text.Encoding.Unicode);
					if (fileWriter == null)
					{
						MessageBox.Show("An error was encountered saving the word list.", "Error");
						return;
					}
					foreach (string s in newWordList)
					{
						fileWriter.WriteLine(s);
					}
				}
				catch (System.IO.IOException)
				{
					// Any IO or access error shows the same message; the finally block closes the
					// writer either way.
					MessageBox.Show("An error was encountered saving the word list.", "Error");
				}
				catch (UnauthorizedAccessException)
				{
					MessageBox.Show("An error was encountered saving the word list.", "Error");
				}
				finally
				{
					if (fileWriter != null)
					{
						fileWriter.Close();
					}
				}
			}
			EnableButtons();
		}

		/// <summary>
		/// Returns null when the file does not exist or reading throws an IOException; otherwise
		/// every line is trimmed and kept, blank lines included.
		/// </summary>
		List<string> LoadWordList(string fileName)
		{
			if (!System.IO.File.Exists(fileName))
			{
				return null;
			}
			List<string> newWordList = new List<string>();

			System.IO.StreamReader fileReader = null;
			try
			{
				fileReader = new System.IO.StreamReader(fileName, true);

				string currentLine;
				while ((currentLine = fileReader.ReadLine()) != null)
				{
					newWordList.Add(currentLine.Trim());
				}
				return newWordList;
			}
			catch (System.IO.IOException)
			{
			}
			finally
			{
				if (fileReader != null)
				{
					fileReader.Close();
				}
			}
			return null;
		}

		string GetWordListPath()
		{
			// Starts in the user's Personal folder; if that comes back empty, the first logical
			// drive is used, and if there are no drives the empty value is returned.
			string rootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (string.IsNullOrEmpty(rootPath) == true)
			{
				// get a root from the logical drives
				string[] logicalDrives = Environment.GetLogicalDrives();
				if (logicalDrives.Length > 0)
				{
					rootPath = logicalDrives[0];
				}
			}
            return rootPath;
		}
		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.wordRemove = new System.Windows.Forms.Button();
			this.wordEdit = new System.Windows.Forms.Button();
			this.wordAdd = new System.Windows.Forms.Button();
			this.wordList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.loadWordList = new System.Windows.Forms.Button();
			this.saveWordList = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(256, 241);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(175, 241);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// wordRemove
			// 
			this.wordRemove.Location = new System.Drawing.Point(257, 93);
			this.wordRemove.Name = "wordRemove";
			this.wordRemove.Size = new System.Drawing.Size(75, 23);
			this.wordRemove.TabIndex = 3;
			this.wordRemove.Text = "Remove...";
			this.wordRemove.UseVisualStyleBackColor = true;
			this.wordRemove.Click += new System.EventHandler(this.wordRemove_Click);
			// 
			// wordEdit
			// 
			this.wordEdit.Location = new System.Drawing.Point(257, 64);
			this.wordEdit.Name = "wordEdit";
			this.wordEdit.Size = new System.Drawing.Size(75, 23);
			this.wordEdit.TabIndex = 2;
			this.wordEdit.Text = "Edit...";
			this.wordEdit.UseVisualStyleBackColor = true;
			this.wordEdit.Click += new System.EventHandler(this.wordEdit_Click);
			// 
			// wordAdd
			// 
			this.wordAdd.Location = new System.Drawing.Point(257, 35);
			this.wordAdd.Name = "wordAdd";
			this.wordAdd.Size = new System.Drawing.Size(75, 23);
			this.wordAdd.TabIndex = 1;
			this.wordAdd.Text = "Add...";
			this.wordAdd.UseVisualStyleBackColor = true;
			this.wordAdd.Click += new System.EventHandler(this.wordAdd_Click);
			// 
			// wordList
			// 
			this.wordList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.wordList.Location = new System.Drawing.Point(12, 12);
			this.wordList.Name = "wordList";
			this.wordList.Size = new System.Drawing.Size(239, 214);
			this.wordList.TabIndex = 0;
			this.wordList.UseCompatibleStateImageBehavior = false;
			this.wordList.View = System.Windows.Forms.View.Details;
			this.wordList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.wordList_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Words";
			this.columnHeader1.Width = 222;
			// 
			// loadWordList
			// 
			this.loadWordList.Location = new System.Drawing.Point(257, 175);
			this.loadWordList.Name = "loadWordList";
			this.loadWordList.Size = new System.Drawing.Size(75, 23);
			this.loadWordList.TabIndex = 4;
			this.loadWordList.Text = "Load Words";
			this.loadWordList.UseVisualStyleBackColor = true;
			this.loadWordList.Click += new System.EventHandler(this.loadWordList_Click);
			// 
			// saveWordList
			// 
			this.saveWordList.Location = new System.Drawing.Point(257, 203);
			this.saveWordList.Name = "saveWordList";
			this.saveWordList.Size = new System.Drawing.Size(75, 23);
			this.saveWordList.TabIndex = 5;
			this.saveWordList.Text = "Save Words";
			this.saveWordList.UseVisualStyleBackColor = true;
			this.saveWordList.Click += new System.EventHandler(this.saveWordList_Click);
			// 
			// EditWordsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(339, 281);
			this.Controls.Add(this.saveWordList);
			this.Controls.Add(this.loadWordList);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.wordRemove);
			this.Controls.Add(this.wordEdit);
			this.Controls.Add(this.wordAdd);
			this.Controls.Add(this.wordList);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditWordsForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Words";
			this.ResumeLayout(false);

		}

		#endregion

	}
}
