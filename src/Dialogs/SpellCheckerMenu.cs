/*
 * A modal dialog for one word that spell checking flagged. InitializeDialog copies the current
 * sentence of the source message window into an embedded message window, colors the word red and
 * fills a list with suggestions and their symbol images. Replace works in one of two ways, chosen
 * by _editedSentence. If the sentence is unedited, it inserts the selected suggestion into the
 * source window as a symbol button or as text. If the sentence was edited, it swaps the whole
 * source sentence for the edited markup. The first text change marks the sentence as edited and
 * locks Ignore, Add to Dictionary and the list, and Undo Edit unlocks them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProjectSys;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;


namespace PelteMex.Dialogs
{
	/// <summary>
	/// Spell checker scrach-pad.
	/// </summary>
	public class SpellCheckerMenu : WindowsDialogFormWrapper, ISpellCheckDialog
	{
		public SpellCheckerMenu()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Call this once, after construction and before showing the dialog. _mainWindow and _word
		/// must be assigned before InitMessageWindow and InitSuggestions read them. When showStop
		/// is false, the Cancel button is hidden.
		/// </summary>
		public void InitializeDialog(MainWindow targetMainWnd, MessageWindow msgWnd, string badWord,
									 string badSentence, bool showStop, bool suppressSyms,
									 List<string> suggestions)
		{
			_mainWindow = targetMainWnd;
			_msgWnd = msgWnd;
			_word = badWord;
			_startSentence = badSentence;
			_suppressSyms = suppressSyms;
			if (!showStop)
			{
				_cancelBtn.Visible = false;
			}
			Text = "Suggestions For '" + _word + "'";

			InitMessageWindow();
			InitSuggestions(suggestions);
			_mainWindow.DiscoverTextFocus();
		}

		private void InitMessageWindow()
		{
			_msgWndControl.Init(_mainWindow.AppMngr);
			_msgWndControl.MessageWindow.ClearAfterSpeech = false;
			_msgWndControl.MessageWindow.EditMode = MessageWindowEditMode.MessageWindow;
			ResetMessageWindowText();
			// The handler is attached only after the initial text is set and colored, so no
			// TextChanged raised during that setup reaches MessageWindow_TextChanged.
			_msgWndControl.MessageWindow.TextChanged += new MessageWindow.TextChangeHandler(MessageWindow_TextChanged);
		}

		private void SetMessageWindowText(string text)
		{
			_msgWndControl.MessageWindow.Clear();
			_msgWndControl.MessageWindow.InsertText(text);
		}

		private void ResetMessageWindowText()
		{
			// Prefers the source window's current sentence markup; a null or empty result falls
			// back to showing just the flagged word.
			string markup = _msgWnd.CurrentSentenceMarkup();
			if (((markup != null)) && (markup.Length > 0))
			{
				SetMessageWindowText(markup);
			}
			else
			{
				SetMessageWindowText(_word);
			}

			ColorizeMisspelledWord();
		}

		/// <summary>
		/// Searches the whole content for word and returns whether it was found. On success, end is
		/// moved one position on with NextPosition before the caller uses it as the end of a
		/// selection.
		/// </summary>
		private static bool PutTextPositionsAroundWord(MessageWindow which, string word,
													   out TextPosition start, out TextPosition end)
		{
			TextContent textC = which.TextContent;
			bool found = textC.Find(word, true, textC.StartPositionOf(), textC.EndPositionOf(), out start, out end);
			if (found)
			{
				end = textC.NextPosition(end);
			}
			return found;
		}

		private void ColorizeMisspelledWord()
		{
			TextPosition start;
			TextPosition end;
			// Only the first occurrence is colored. The selection is cleared afterwards, so the
			// red color stays but no highlighted selection is left.
			if (PutTextPositionsAroundWord(_msgWndControl.MessageWindow, _word, out start, out end))
			{
				_msgWndControl.MessageWindow.Select(start, end);
				_msgWndControl.MessageWindow.SetSelectedTextColor(MISSPELLED_WORD_COLOR);
				_msgWndControl.MessageWindow.ClearSelection();
			}
		}

		/// <summary>
		/// Each suggestion gets a list item whose Tag holds its SymbolReference, or null. Replace
		/// reads that Tag later to decide between a symbol button and plain text.
		/// </summary>
		private void InitSuggestions(List<string> suggestions)
		{
			_suggestionsList.SuspendLayout();

			_suggestionsList.SmallImageList = new ImageList();
			_suggestionsList.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
			_suggestionsList.SmallImageList.ImageSize = new System.Drawing.Size(50, 50);
			_suggestionsList.MultiSelect = false;
			_suggestionsList.MouseDoubleClick +=
				new System.Windows.Forms.MouseEventHandler(_suggestionsList_MouseDoubleClick);

			_suggestionsList.SizeChanged += new EventHandler(_suggestionsList_SizeChanged);
			// Called once directly so the single column fits the list before any resize happens.
			_suggestionsList_SizeChanged(this, EventArgs.Empty);

			// For camelcasing words, it's only the first letter that might be uppercased.
			bool firstLetterUpper;
			if ((_word == null) || (_word.Length == 0))
			{
				firstLetterUpper = false;
			}
			else
			{
				// For example, "Teh" gives true, so a suggestion "the" is shown as "The" and "ice
				// cream" as "Ice Cream"; an empty or null word never changes case.
				firstLetterUpper = Char.IsUpper(_word[0]);
			}

			if (suggestions != null)
			{
				foreach (string suggestion in suggestions)
				{
					// -1 means the item shows no image when no symbol or bitmap exists for the
					// suggestion.
					int imageIndex = -1;
					SymbolReference symRef = LWDataManager.GetBestSymbolRef(suggestion, _mainWindow.MediaManager);
					Image bitmap = null;
					if (symRef != null)
					{
						bitmap = symRef.GetLibraryBitmap(_suggestionsList.SmallImageList.ImageSize.Width,
														 _suggestionsList.SmallImageList.ImageSize.Height);
					}

					if (bitmap != null)
					{
						_suggestionsList.SmallImageList.Images.Add(bitmap);
						// The image just added sits at the last index; with 3 images already
						// present, this is 3.
						imageIndex = _suggestionsList.SmallImageList.Images.Count - 1;
					}

					// Keep original word capitalization. If the user entered a camel-cased word
					// we need to capitalize all the words, not just the first one. Where ToUpper would
					// capitalize everything, ToTitleCase would capitalize the first letter of each word.
					string correctedSuggestion = (firstLetterUpper)
													 ?
														 System.Globalization.CultureInfo.CurrentCulture.TextInfo.
															 ToTitleCase(suggestion)
													 : suggestion;

					ListViewItem itemView = _suggestionsList.Items.Add(correctedSuggestion, imageIndex);
					if (itemView != null)
					{
						itemView.Tag = symRef;
					}
				}
				// Preselecting the first item lets Replace, which is also the AcceptButton, act on
				// Enter without a click.
				if (_suggestionsList.Items.Count > 0)
				{
					_suggestionsList.Items[0].Selected = true;
				}
			}
			_suggestionsList.ResumeLayout(true);
		}

		/// <summary>
		/// Returns the shown text, which may be title-cased, and the Tag symbol. Both are null when
		/// nothing is selected.
		/// </summary>
		private string CurrentSuggestion(out SymbolReference symbolRef)
		{
			ListView.SelectedListViewItemCollection selected = _suggestionsList.SelectedItems;
			if ((selected == null) || (selected.Count == 0))
			{
				symbolRef = null;
				return null;
			}

			symbolRef = (SymbolReference) selected[0].Tag;
			return selected[0].Text;
		}

		private void _suggestionsList_SizeChanged(object sender, EventArgs e)
		{
			// Stretch single column to fill complete list width.
			if (_suggestionsList.Columns.Count > 0)
			{
				// For example, a client width of 339 minus the horizontal margin gives the column
				// width.
				_suggestionsList.Columns[0].Width = _suggestionsList.ClientSize.Width - _suggestionsList.Margin.Horizontal;
			}
		}

		private void _suggestionsList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			_replaceBtn_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// On the unedited path, nothing happens and the dialog stays open when no suggestion is
		/// selected. A symbol button is inserted only when symbols aren't suppressed, a symbol
		/// exists and DoSymbolButtonTextInsertion returns true; otherwise plain text is inserted.
		/// </summary>
		private void _replaceBtn_Click(object sender, EventArgs e)
		{
			if (!_editedSentence)
			{
				SymbolReference symRef;
				string replacement = CurrentSuggestion(out symRef);
				if (replacement != null)
				{
					// Restore symbol buttons if they existed.
					if ((!_suppressSyms) && (symRef != null) &&
						(_mainWindow.DoSymbolButtonTextInsertion(true, replacement)))
					{
						_msgWnd.InsertButton(replacement, symRef, null, null);
					}
					else
					{
						_msgWnd.DoInsertText(replacement, true);
					}
					_msgWnd.SmartAddSpace();

					DialogResult = DialogResult.OK;
				}
			}
			else
			{
				// The edited path replaces the whole source sentence with the embedded window's
				// document markup, then adds a space as the other path does.
				_msgWnd.DeleteSentence();
				string s = _msgWndControl.MessageWindow.GetText(GetTextType.DocumentMarkup, true, true, true);
				_msgWnd.InsertText(s);
				_msgWnd.SmartAddSpace();

				DialogResult = DialogResult.OK;
			}
		}

		private void _ignoreBtn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void _addToDictBtn_Click(object sender, EventArgs e)
		{
			// The dialog result is set first, and the word is then stored as a noun.
			DialogResult = DialogResult.OK;

			LWDataManager.LanguageManager.AddSimpleParteme(_word, PartOfSpeech.Noun);
		}

		private void _speakWordBtn_Click(object sender, EventArgs e)
		{
			SymbolReference symRef;
			// Speaks the selected suggestion; with no selection, null is passed as the text.
			_mainWindow.AppMngr.ProcessAndSpeakText(null, CurrentSuggestion(out symRef), true, false);
		}

		private void _speakSentenceBtn_Click(object sender, EventArgs e)
		{
			_msgWndControl.MessageWindow.SpeakAll(null);
		}

		private void _cancelBtn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Leaves edit mode, re-enables the controls and reloads the original sentence, which also
		/// recolors the word.
		/// </summary>
		private void _cancelEdit_Click(object sender, EventArgs e)
		{
			if (_editedSentence)
			{
				_editedSentence = false;
				_cancelEditBtn.Visible = false;
				_ignoreBtn.Enabled = true;
				_addToDictBtn.Enabled = true;
				_suggestionsList.Enabled = true;

				ResetMessageWindowText();
			}
		}

		/// <summary>
		/// Only the first change after entering the dialog or after Undo Edit switches to edit
		/// mode; later changes find _editedSentence already true.
		/// </summary>
		private void MessageWindow_TextChanged(object sender)
		{
			if (_inliningSuggestion)
			{
				return;
			}

			if (!_editedSentence)
			{
				_editedSentence = true;
				_cancelEditBtn.Visible = true;
				_ignoreBtn.Enabled = false;
				_addToDictBtn.Enabled = false;
				_suggestionsList.Enabled = false;

				// Colors might have been changed, so reset them all now.
				_msgWndControl.MessageWindow.SelectAll();
				_msgWndControl.MessageWindow.SetSelectedTextColor(Color.Black);
				_msgWndControl.MessageWindow.ClearSelection();
			}
		}

		#region Member Variables

		private Color MISSPELLED_WORD_COLOR = Color.Red;
		private Color SUGGESTED_WORD_COLOR = Color.Blue;

		private MainWindow _mainWindow;
		private MessageWindow _msgWnd;
		private string _word;
		private string _startSentence;
		private bool _suppressSyms;
		/// <summary>
		/// True while the embedded sentence holds user edits; it selects the Replace path and the
		/// lock on the other controls.
		/// </summary>
		private bool _editedSentence;
		private bool _inliningSuggestion;

		#endregion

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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._replaceBtn = new System.Windows.Forms.Button();
			this._ignoreBtn = new System.Windows.Forms.Button();
			this._addToDictBtn = new System.Windows.Forms.Button();
			this._suggestionsList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this._msgWndControl = new PelteMex.Dialogs.MessageWindowControl();
			this._cancelBtn = new System.Windows.Forms.Button();
			this._cancelEditBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																	   | System.Windows.Forms.AnchorStyles.Right);
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Not in Dictionary:";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																	   | System.Windows.Forms.AnchorStyles.Right);
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(13, 206);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(68, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Suggestions:";
			// 
			// _replaceBtn
			// 
			this._replaceBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._replaceBtn.Location = new System.Drawing.Point(376, 24);
			this._replaceBtn.Name = "_replaceBtn";
			this._replaceBtn.Size = new System.Drawing.Size(111, 23);
			this._replaceBtn.TabIndex = 0;
			this._replaceBtn.Text = "Replace";
			this._replaceBtn.UseVisualStyleBackColor = true;
			this._replaceBtn.Click += new System.EventHandler(this._replaceBtn_Click);
			// 
			// _ignoreBtn
			// 
			this._ignoreBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._ignoreBtn.Location = new System.Drawing.Point(376, 53);
			this._ignoreBtn.Name = "_ignoreBtn";
			this._ignoreBtn.Size = new System.Drawing.Size(111, 23);
			this._ignoreBtn.TabIndex = 1;
			this._ignoreBtn.Text = "Ignore";
			this._ignoreBtn.UseVisualStyleBackColor = true;
			this._ignoreBtn.Click += new System.EventHandler(this._ignoreBtn_Click);
			// 
			// _addToDictBtn
			// 
			this._addToDictBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._addToDictBtn.Location = new System.Drawing.Point(376, 82);
			this._addToDictBtn.Name = "_addToDictBtn";
			this._addToDictBtn.Size = new System.Drawing.Size(111, 23);
			this._addToDictBtn.TabIndex = 2;
			this._addToDictBtn.Text = "Add to Dictionary";
			this._addToDictBtn.UseVisualStyleBackColor = true;
			this._addToDictBtn.Click += new System.EventHandler(this._addToDictBtn_Click);
			// 
			// _suggestionsList
			// 
			this._suggestionsList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																				 | System.Windows.Forms.AnchorStyles.Right);
			this._suggestionsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
			this._suggestionsList.FullRowSelect = true;
			this._suggestionsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._suggestionsList.HideSelection = false;
			this._suggestionsList.Location = new System.Drawing.Point(12, 222);
			this._suggestionsList.MultiSelect = false;
			this._suggestionsList.Name = "_suggestionsList";
			this._suggestionsList.Size = new System.Drawing.Size(339, 166);
			this._suggestionsList.TabIndex = 4;
			this._suggestionsList.UseCompatibleStateImageBehavior = false;
			this._suggestionsList.View = System.Windows.Forms.View.Details;
			// 
			// _msgWndControl
			// 
			this._msgWndControl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																			  | System.Windows.Forms.AnchorStyles.Right;
			this._msgWndControl.Location = new System.Drawing.Point(12, 24);
			this._msgWndControl.Name = "_msgWndControl";
			this._msgWndControl.Size = new System.Drawing.Size(339, 132);
			this._msgWndControl.TabIndex = 6;
			// 
			// _cancelBtn
			// 
			this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelBtn.Location = new System.Drawing.Point(376, 365);
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.Size = new System.Drawing.Size(111, 23);
			this._cancelBtn.TabIndex = 5;
			this._cancelBtn.Text = "Cancel";
			this._cancelBtn.UseVisualStyleBackColor = true;
			this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
			// 
			// _cancelEditBtn
			// 
			this._cancelEditBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._cancelEditBtn.Location = new System.Drawing.Point(376, 111);
			this._cancelEditBtn.Name = "_cancelEditBtn";
			this._cancelEditBtn.Size = new System.Drawing.Size(111, 23);
			this._cancelEditBtn.TabIndex = 3;
			this._cancelEditBtn.Text = "Undo Edit";
			this._cancelEditBtn.UseVisualStyleBackColor = true;
			this._cancelEditBtn.Visible = false;
			this._cancelEditBtn.Click += new System.EventHandler(this._cancelEdit_Click);
			// 
			// SpellCheckerMenu
			// 
			this.AcceptButton = this._replaceBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelBtn;
			this.ClientSize = new System.Drawing.Size(509, 422);
			this.Controls.Add(this._cancelEditBtn);
			this.Controls.Add(this._cancelBtn);
			this.Controls.Add(this._msgWndControl);
			this.Controls.Add(this._suggestionsList);
			this.Controls.Add(this._addToDictBtn);
			this.Controls.Add(this._ignoreBtn);
			this.Controls.Add(this._replaceBtn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpellCheckerMenu";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SpellChecker";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Button _cancelBtn;
		private Button _cancelEditBtn;

		private Container components = null;
		private Label label1;
		private Label label2;
		private Button _replaceBtn;
		private Button _ignoreBtn;
		private Button _addToDictBtn;
		private ListView _suggestionsList;
		private MessageWindowControl _msgWndControl;
		private ColumnHeader columnHeader1;
	}
}
