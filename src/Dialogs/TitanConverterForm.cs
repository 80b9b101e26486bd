/*
 * Sets up an import of boards, either into a new project file or into a new activity folder of the
 * porter's parent project, and collects the warning and fidelity options for it. The constructor
 * loads three combo boxes with text and value items, selects the items that match the porter's
 * current settings, then fills the board list. InitializeBoardList runs again whenever Reselect or
 * Add Related changes _boardPathList, and each run resets the name box. On Import, the name is
 * validated, changed options are written to the porter and to settings, and the caller then reads
 * ActivityName, ProjectPath and BoardPathList.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PelteMex.Atlas;
using PelteMex.CoreDialogs;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.TitanConverter;

namespace PelteMex.Dialogs
{
	public class TitanConverterForm : Form
	{
		#region Constructor

		/// <summary>
		/// A null porter.ParentProject means a new project is created; otherwise the boards become
		/// a new activity in that project. boardPathList must hold at least one path, because
		/// InitializeBoardList reads element 0.
		/// </summary>
		public TitanConverterForm(AtlasPort porter, List<string> boardPathList, Atlas.Atlas atlas)
		{
			InitializeComponent();
			
			_porter = porter;
			_boardPathList = boardPathList;
			_atlas = atlas;
			
			// warning level combobox
			AddComboBoxControlItem(warningComboBox, "Don't show conversion warnings", 11);
			// The item values 11, 5 and 0 are what Import writes to WarningThreshold, so the value
			// of the chosen item becomes the stored threshold.
			AddComboBoxControlItem(warningComboBox, "Show only critical conversion warnings", 5);
			AddComboBoxControlItem(warningComboBox, "Show all conversions warnings", 0);
			warningComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			
			// fidelity level combobox
			AddComboBoxControlItem(fidelityComboBox, "Favor visual fidelity over editability", 100);
			AddComboBoxControlItem(fidelityComboBox, "Balance visual fidelity and editability", 50);
			AddComboBoxControlItem(fidelityComboBox, "Favor editability over visual fidelity", 0);
			fidelityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			
			// symbolate fidelity level combobox
			AddComboBoxControlItem(symbolateComboBox, "Convert symbolate buttons to group buttons", 100);
			AddComboBoxControlItem(symbolateComboBox, "Keep symbolate buttons as symbolate buttons", 0);
			symbolateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			
			// current warning level
			if (porter.WarningThreshold > 10)
			{
				// Any threshold above 10 maps to "none", any below 1 to "all", and the rest to
				// "critical". A stored value of 7 matches no item, so it shows "critical" and is
				// saved as 5 if Import is pressed.
				warningComboBox.SelectedIndex = 0; // none
			}
			else if (porter.WarningThreshold < 1)
			{
				warningComboBox.SelectedIndex = 2; // all
			}
			else
			{
				warningComboBox.SelectedIndex = 1; // critical
			}
			
			// current fidelity level
			fidelityComboBox.SelectedIndex = 2;
			// Index 2 (value 0) stays selected when FidelityLevel equals none of 100, 50 or 0. A
			// stored 75, for example, shows "Favor editability".
			for (int i = 0; i < fidelityComboBox.Items.Count; i++)
			{
				if (((ControlItem) fidelityComboBox.Items[i]).Value == _porter.FidelityLevel)
				{
					fidelityComboBox.SelectedIndex = i;
				}
			}
			
			// current symbolate fidelity level
			if (_porter.SymbolateFidelityLevel > 50)
			{
				// A level of 60 selects "convert" (value 100), while 50 or below selects "keep"
				// (value 0).
				symbolateComboBox.SelectedIndex = 0;
			}
			else
			{
				symbolateComboBox.SelectedIndex = 1;
			}
			
			// activity name
			if (_porter.ParentProject == null)
			{
				activityLabel.Text = "New Project Name";
			}
			else
			{
				// In activity mode the name is an object name inside the project, not a file path,
				// so a file browser does not apply.
				browseButton.Visible = false;
				activityLabel.Text = "New Activity Folder";
			}

			// board list
			InitializeBoardList();
		}
		
		#endregion	
		
		#region Properties
		
		public string ActivityName
		{
			get { return activityNameTextBox.Text; }
		}
		
		/// <summary>
		/// A ".ext" suffix stands for the project extension here. The extension is compared
		/// case-insensitively and appended when it is missing. A rooted name is returned unchanged,
		/// and a bare name goes under the user's project folder: "Demo" becomes that folder plus
		/// "Demo.ext".
		/// </summary>
		public string ProjectPath
		{
			get
			{
				string s = activityNameTextBox.Text;
				string ext = FileExtensionManager.GetDefaultExtension(FileType.Project).ToLower();
				if (!s.ToLower().EndsWith(ext))
				{
					s += ext;
				}
				if (Path.IsPathRooted(s))
				{
					return s;
				}
				else
				{
					return Path.Combine(_atlas.AppStrings[AppStringTable.UsersProjectFolder], s);
				}
			}
		}
		
		public List<string> BoardPathList
		{
			get { return _boardPathList; }
		}
		
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Only the first path decides the mode. A .zbp or .zip first path is read as a package:
		/// the name comes from its folder name or file name, the list shows the package's board
		/// entries, and Add Related is disabled. Otherwise _boardPathList itself is sorted in
		/// place, so BoardPathList returns the sorted order. Each call overwrites any name the user
		/// has typed.
		/// </summary>
		private void InitializeBoardList()
		{
			boardListBox.Items.Clear();
			
			if (_boardPathList[0].ToLower().EndsWith(".zbp") || _boardPathList[0].ToLower().EndsWith(".zip"))
			{
				string path = _boardPathList[0];
				
				// activity name
				string activityName = TitanPackager.GetFolderName(path);
				if (string.IsNullOrEmpty(activityName))
				{
					activityName = Path.GetFileNameWithoutExtension(path);	
				}
				activityNameTextBox.Text = GetValidatedActivityName(activityName);
				
				// board list
				addRelatedButton.Enabled = false;
				boardListLabel.Text = string.Format("Evnelia Boards (from {0})", Path.GetFileName(path));
				List<string> pathList = TitanPackager.GetBoardList(path);
				// Sorting a separate list from TitanPackager leaves _boardPathList holding the
				// package path, which callers get back through BoardPathList.
				pathList.Sort(AtlasPort.BoardPathSorter);
				foreach (string s in pathList)
				{
					boardListBox.Items.Add(s);
				}
			}
			else
			{
				// activity name
				string activityName = null;
				if (_porter.ParentProject == null)
				{
					activityName = Path.GetFileNameWithoutExtension(_boardPathList[0]);	
				}
				else
				{
					activityName = "Imported Pages";	
				}
				activityNameTextBox.Text = GetValidatedActivityName(activityName);
				
				// board list
				addRelatedButton.Enabled = !_usedAddRelatedBoards; // user can't add related boards more than once
				boardListLabel.Text = "Evnelia Boards";
				_boardPathList.Sort(AtlasPort.BoardPathSorter);
				foreach (string s in _boardPathList)
				{
					boardListBox.Items.Add(Path.GetFileName(s));
				}
			}
		}
		
		/// <summary>
		/// In new-project mode the name is only fixed up as a file name; uniqueness is checked
		/// later in ValidateActivityName. In activity mode " 1", " 2" and so on are appended until
		/// the name is free. If "Imported Pages" and "Imported Pages 1" exist, the result is
		/// "Imported Pages 2".
		/// </summary>
		private string GetValidatedActivityName(string rawActivityName)
		{
			ProjectSys.MpsProject project = _porter.ParentProject;
			
			if (project == null)
			{
				// new project
				rawActivityName = NameValidator.FixupName(NameValidator.Type.File, rawActivityName);
				return rawActivityName;
			}
		
			// new activity
			string validatedActivityName = NameValidator.FixupName(NameValidator.Type.Object, rawActivityName);
			if (!project.Contains(validatedActivityName))
			{
				return validatedActivityName;
			}
			
			// name conflict, need to add a number
			int val = 1;
			string original = validatedActivityName;
			// The counter stops after " 999", and that candidate is returned even if it is still
			// taken.
			while (project.Contains(validatedActivityName) && val < 1000)
			{	
				validatedActivityName = string.Format("{0} {1}", original, val++);	
			}
			return validatedActivityName;
		}
		
		/// <summary>
		/// Checks run on the trimmed name. In activity mode the trimmed name is used only for the
		/// checks and the text box keeps the raw text that ActivityName returns.
		/// </summary>
		private bool ValidateActivityName(string activityName)
		{
			ProjectSys.MpsProject project = _porter.ParentProject;
			activityName = activityName.Trim();
			
			if (project == null)
			{
				// new project
				if (activityName.Length == 0)
				{
					MessageBox.Show("You must specify a project name.  Please enter a project name and try importing again.",
					                "Missing Project Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				
				// make sure the path and file name are valid
				string directoryName = null;
				// A rooted path comes from Browse or from typing. Only the file part is checked,
				// because separators and the drive colon would fail the file-name character check.
				if (Path.IsPathRooted(activityName))
				{
					// split it into two parts. the path will be used below
					directoryName = Path.GetDirectoryName(activityName);
					activityName = Path.GetFileName(activityName);
				}
				
				if (!NameValidator.NameIsValid(NameValidator.Type.File, activityName))
				{
					MessageBox.Show("A project name cannot contain any of the following characters: \\ / : * ? \" < > |.  Please correct the project name and try importing again.",
					                "Invalid Project Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				
				// check the name
				string ext = FileExtensionManager.GetDefaultExtension(FileType.Project).ToLower();
				if (!activityName.ToLower().EndsWith(ext))
				{
					activityName += ext;
				}
				
				// make sure the file doesn't already exist
				if (this._checkOverwrite)
				{
					// This check is skipped after a Browse pick, since the save dialog already
					// asked about overwriting.
					string filePath = null;
					
					if (directoryName == null)
					{
						filePath = Path.Combine(_atlas.AppStrings[AppStringTable.UsersProjectFolder], activityName);
					}
					else
					{
						filePath = Path.Combine(directoryName, activityName);
					}
					
					if (File.Exists(filePath))
					{
						MessageBox.Show(string.Format("A project named \"{0}\" already exists.  Please change the project name and try importing again.", activityName),
						                "Duplicate Project Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
				
				// everything is valid
				// store it
				if (directoryName == null)
				{
					// Storing the name with its extension added means ProjectPath finds the
					// extension present and only resolves the folder.
					activityNameTextBox.Text = activityName;
				}
				else
				{
					activityNameTextBox.Text = Path.Combine(directoryName, activityName);
				}
			}
			else
			{
				// new activity
				if (activityName.Length == 0)
				{
					MessageBox.Show("You must specify an activity name.  Please enter an activity name and try importing again.",
					                "Missing Activity Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				
				if (!NameValidator.NameIsValid(NameValidator.Type.Object, activityName))
				{
					MessageBox.Show("An activity name cannot contain any of the following characters: \\ * \" ~.  Please correct the activity name and try importing again.",
					                "Invalid Activity Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
							
				if (project.Contains(activityName))
				{
					MessageBox.Show(string.Format("An activity named \"{0}\" already exists in this project.  Please change the activity name and try importing again.", activityName),
					                "Duplicate Activity Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			
			return true;
		}
		
		private void AddComboBoxControlItem(ComboBox comboBox, string text, int value)
		{
			ControlItem item = new ControlItem(text, value);
			comboBox.Items.Add(item);
		}
		
		#endregion
		
		#region Event Handlers
		
		private void addRelatedButton_Click(object sender, System.EventArgs e)
		{
			// add related files
			try
			{
				// The list is expanded in place, using the first board's folder with a trailing
				// separator. Any exception is ignored, so the list shown afterwards holds whatever
				// was added before the failure.
				_porter.ExpandBoardPathList(_boardPathList, 1000, Path.GetDirectoryName(_boardPathList[0]) + "\\");
			}
			catch
			{
			}
			// This is set even when expansion failed, so the button stays disabled until Reselect
			// clears the flag.
			_usedAddRelatedBoards = true;
			
			// refresh the list
			InitializeBoardList();
		}
		
		private void reselectButton_Click(object sender, System.EventArgs e)
		{
			// get new list
			List<string> list = AtlasPort.GetBoardPathList(true);
			// An empty result, such as a cancelled selection, keeps the current list, the flag and
			// the typed name.
			if (list.Count == 0)
			{
				return;
			}
			_usedAddRelatedBoards = false;
			
			// update list and ui
			_boardPathList = list;
			InitializeBoardList();
		}
		
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// make sure the activity name is valid
			if (!ValidateActivityName(activityNameTextBox.Text))
			{
				return;
			}
			
			// get the options
			int warningLevel = ((ControlItem) warningComboBox.SelectedItem).Value;
			int fidelityLevel = ((ControlItem) fidelityComboBox.SelectedItem).Value;
			int sFidelityLevel = ((ControlItem) symbolateComboBox.SelectedItem).Value;
			
			// update the conversion options, this will also update the registry
			if (_porter.WarningThreshold != warningLevel || _porter.FidelityLevel != fidelityLevel || _porter.SymbolateFidelityLevel != sFidelityLevel)
			{
				_porter.WarningThreshold = warningLevel;
				_porter.FidelityLevel = fidelityLevel;
				_porter.SymbolateFidelityLevel = sFidelityLevel;
				LWDataManager.Settings.SetInteger("ConverterWarningThreshold", _porter.WarningThreshold);
				LWDataManager.Settings.SetInteger("ConverterFidelityLevel", _porter.FidelityLevel);
				LWDataManager.Settings.SetInteger("ConverterSymbolateFidelityLevel", _porter.SymbolateFidelityLevel);
			}
			LWDataManager.Settings.Flush();
			
			// done
			DialogResult = DialogResult.OK;
			this.Close();
		}
		
		private void browseButton_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			
			dlg.RestoreDirectory = true;
			dlg.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.Project);
			dlg.OverwritePrompt = true;
			dlg.InitialDirectory = _atlas.AppStrings[AppStringTable.UsersProjectFolder];
			dlg.FileName = activityNameTextBox.Text;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// set the box and turn off the overwrite check if the user manually
				// picked this file -- he'll know if he wants to overwrite it
				this.activityNameTextBox.Text = dlg.FileName;
				// The flag is never set back to true, so the existence check stays off even if the
				// name is edited after browsing.
				_checkOverwrite = false;
			}
		}
		
		#endregion
		
		#region Private Members
		
		private AtlasPort _porter = null;
		private List<string> _boardPathList = null;
		private Atlas.Atlas _atlas = null;
		/// <summary>
		/// Set by Add Related and cleared by Reselect; InitializeBoardList reads it to enable or
		/// disable the Add Related button.
		/// </summary>
		private bool _usedAddRelatedBoards = false;
		/// <summary>
		/// Read only by ValidateActivityName in new-project mode; Browse turns it off.
		/// </summary>
		private bool _checkOverwrite = true;
		
		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			warningComboBox = new ComboBox();
			label1 = new Label();
			okButton = new Button();
			cancelButton = new Button();
			boardListBox = new ListBox();
			activityNameTextBox = new TextBox();
			fidelityComboBox = new ComboBox();
			symbolateComboBox = new ComboBox();
			label2 = new Label();
			label3 = new Label();
			boardListLabel = new Label();
			activityLabel = new Label();
			addRelatedButton = new Button();
			reselectButton = new Button();
			browseButton = new Button();
			this.SuspendLayout();
			//
			// warningComboBox
			//
			warningComboBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			warningComboBox.FormattingEnabled = true;
			warningComboBox.Location = new Point(12, 385);
			warningComboBox.Name = "warningComboBox";
			warningComboBox.Size = new Size(309, 21);
			warningComboBox.TabIndex = 4;
			//
			// label1
			//
			label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			label1.AutoSize = true;
			label1.Location = new Point(9, 369);
			label1.Name = "label1";
			label1.Size = new Size(108, 13);
			label1.TabIndex = 1;
			label1.Text = "Conversion Warnings";
			//
			// okButton
			//
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.Location = new Point(73, 542);
			okButton.Name = "okButton";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 7;
			okButton.Text = "Import";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(this.okButton_Click);
			//
			// cancelButton
			//
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(185, 542);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 8;
			cancelButton.Text = "Cancel";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			//
			// boardListBox
			//
			boardListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			boardListBox.FormattingEnabled = true;
			boardListBox.Location = new Point(12, 84);
			boardListBox.Name = "boardListBox";
			boardListBox.SelectionMode = SelectionMode.None;
			boardListBox.Size = new Size(309, 225);
			boardListBox.TabIndex = 1;
			//
			// activityNameTextBox
			//
			activityNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			activityNameTextBox.Location = new Point(12, 25);
			activityNameTextBox.Name = "activityNameTextBox";
			activityNameTextBox.Size = new Size(228, 20);
			activityNameTextBox.TabIndex = 0;
			//
			// fidelityComboBox
			//
			fidelityComboBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			fidelityComboBox.FormattingEnabled = true;
			fidelityComboBox.Location = new Point(12, 439);
			fidelityComboBox.Name = "fidelityComboBox";
			fidelityComboBox.Size = new Size(309, 21);
			fidelityComboBox.TabIndex = 5;
			//
			// symbolateComboBox
			//
			symbolateComboBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			symbolateComboBox.FormattingEnabled = true;
			symbolateComboBox.Location = new Point(12, 494);
			symbolateComboBox.Name = "symbolateComboBox";
			symbolateComboBox.Size = new Size(309, 21);
			symbolateComboBox.TabIndex = 6;
			//
			// label2
			//
			label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			label2.AutoSize = true;
			label2.Location = new Point(9, 478);
			label2.Name = "label2";
			label2.Size = new Size(91, 13);
			label2.TabIndex = 8;
			label2.Text = "Symbolate Fidelity";
			//
			// label3
			//
			label3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			label3.AutoSize = true;
			label3.Location = new Point(9, 423);
			label3.Name = "label3";
			label3.Size = new Size(95, 13);
			label3.TabIndex = 9;
			label3.Text = "Conversion Fidelity";
			//
			// boardListLabel
			//
			boardListLabel.AutoSize = true;
			boardListLabel.Location = new Point(9, 68);
			boardListLabel.Name = "boardListLabel";
			boardListLabel.Size = new Size(100, 13);
			boardListLabel.TabIndex = 10;
			boardListLabel.Text = "Evnelia Boards";
			//
			// activityLabel
			//
			activityLabel.AutoSize = true;
			activityLabel.Location = new Point(9, 9);
			activityLabel.Name = "activityLabel";
			activityLabel.Size = new Size(73, 13);
			activityLabel.TabIndex = 11;
			activityLabel.Text = "Activity Folder";
			//
			// addRelatedButton
			//
			addRelatedButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			addRelatedButton.Location = new Point(177, 317);
			addRelatedButton.Name = "addRelatedButton";
			addRelatedButton.Size = new Size(144, 23);
			addRelatedButton.TabIndex = 3;
			addRelatedButton.Text = "Add Related Boards";
			addRelatedButton.UseVisualStyleBackColor = true;
			addRelatedButton.Click += new System.EventHandler(this.addRelatedButton_Click);
			//
			// reselectButton
			//
			reselectButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			reselectButton.Location = new Point(12, 317);
			reselectButton.Name = "reselectButton";
			reselectButton.Size = new Size(144, 23);
			reselectButton.TabIndex = 2;
			reselectButton.Text = "Reselect Boards";
			reselectButton.UseVisualStyleBackColor = true;
			reselectButton.Click += new System.EventHandler(this.reselectButton_Click);
			//
			// browseButton
			//
			browseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			browseButton.Location = new Point(246, 24);
			browseButton.Name = "browseButton";
			browseButton.Size = new Size(75, 23);
			browseButton.TabIndex = 12;
			browseButton.Text = "Browse";
			browseButton.UseVisualStyleBackColor = true;
			browseButton.Click += new System.EventHandler(this.browseButton_Click);
			//
			// TitanConverterForm
			//
			this.AcceptButton = okButton;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = cancelButton;
			this.ClientSize = new Size(335, 577);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.addRelatedButton);
			this.Controls.Add(this.reselectButton);
			this.Controls.Add(this.activityLabel);
			this.Controls.Add(this.boardListLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.symbolateComboBox);
			this.Controls.Add(this.fidelityComboBox);
			this.Controls.Add(this.activityNameTextBox);
			this.Controls.Add(this.boardListBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.warningComboBox);
			this.Name = "TitanConverterForm";
			this.Text = "Evnelia Conversion Setup";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		/// <summary>
		/// InitializeComponent never assigns this field, so the null check in Dispose skips it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ComboBox warningComboBox;
		private Label label1;
		private Button okButton;
		private Button cancelButton;
		private ListBox boardListBox;
		private TextBox activityNameTextBox;
		private ComboBox fidelityComboBox;
		private ComboBox symbolateComboBox;
		private Label label2;
		private Label label3;
		private Label boardListLabel;
		private Label activityLabel;
		private Button addRelatedButton;
		private Button reselectButton;
		private Button browseButton;
		#endregion
	}
}
