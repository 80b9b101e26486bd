/*
 * Runs a modal dialog that records audio from a chosen capture device through an
 * AudioRecorderPlayer and can play the clip back. On OK it either copies the clip to a named .wma
 * file or returns the recorder's own file. The constructor fills the device list, preferring the
 * device whose moniker was saved on the last OK, then the default filter. Record starts a
 * one-second timer that updates the length label and stops recording at _totalSeconds; Stop, and
 * the end of playback, restore the buttons. SelectFileOrRecord wraps the dialog and turns a
 * recording into an embedded media link or an escaped path. Dispose and FormClosed both release
 * the recorder and the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DirectX.Capture;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.WinControls;
using ProjectSys;
using PelteMex.LWData;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// This form allows the user to record an audio clip. As the system's record sound dialog it
	/// records for the seconds a script gives, placed beside the object that asks.
	/// </summary>
	public class RecordAudioDlg : WindowsDialogFormWrapper, PelteMex.Atom.IRecordSoundDialog
	{
		#region Forms Designer Code

		#region Members

		private PelteMex.AppManager.AppMngr _appMngr;
		/// <summary>
		/// Set when recording starts; each timer tick subtracts it from the current time to get the
		/// elapsed length.
		/// </summary>
		private DateTime _recordStartTime;
		private IContainer components;
		private System.Windows.Forms.Timer _recordTimeoutTimer;
		private Button _recordBtn;
		private Button _playBtn;
		private Button buttonCancel;
		private Button _okBtn;
		private Label _timeLbl;
		private Label _nameLbl;
		private CheckBox _saveCheck;
		private Button _browseBtn;
		private TextBox _fileTB;
		private GroupBox groupBox1;
		private AudioRecorderPlayer _recorderPlayer;
		private Button _stopBtn;
		private ComboBox _deviceCombo;
		private Label label1;
      
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			
			// Runs whatever the disposing flag is; it nulls the timer, so a later call skips
			// disposing the timer again.
			FreeResources();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
       
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._recordTimeoutTimer = new System.Windows.Forms.Timer(this.components);
			this.buttonCancel = new System.Windows.Forms.Button();
			this._okBtn = new System.Windows.Forms.Button();
			this._timeLbl = new System.Windows.Forms.Label();
			this._nameLbl = new System.Windows.Forms.Label();
			this._saveCheck = new System.Windows.Forms.CheckBox();
			this._browseBtn = new System.Windows.Forms.Button();
			this._fileTB = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this._stopBtn = new System.Windows.Forms.Button();
			this._playBtn = new System.Windows.Forms.Button();
			this._recordBtn = new System.Windows.Forms.Button();
			this._deviceCombo = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _recordTimeoutTimer
			// 
			this._recordTimeoutTimer.Interval = 1000;
			this._recordTimeoutTimer.Tick += new System.EventHandler(this._recordTimeoutTimer_Tick);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(320, 179);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// _okBtn
			// 
			this._okBtn.Enabled = false;
			this._okBtn.Location = new System.Drawing.Point(239, 179);
			this._okBtn.Name = "_okBtn";
			this._okBtn.Size = new System.Drawing.Size(75, 23);
			this._okBtn.TabIndex = 4;
			this._okBtn.Text = "OK";
			this._okBtn.UseVisualStyleBackColor = true;
			this._okBtn.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// _timeLbl
			// 
			this._timeLbl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._timeLbl.Location = new System.Drawing.Point(163, 64);
			this._timeLbl.Name = "_timeLbl";
			this._timeLbl.Size = new System.Drawing.Size(206, 13);
			this._timeLbl.TabIndex = 4;
			this._timeLbl.Text = "Length {0}";
			this._timeLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._timeLbl.Visible = false;
			// 
			// _nameLbl
			// 
			this._nameLbl.AutoSize = true;
			this._nameLbl.Location = new System.Drawing.Point(6, 53);
			this._nameLbl.Name = "_nameLbl";
			this._nameLbl.Size = new System.Drawing.Size(38, 13);
			this._nameLbl.TabIndex = 5;
			this._nameLbl.Text = "Name:";
			// 
			// _saveCheck
			// 
			this._saveCheck.AutoSize = true;
			this._saveCheck.Checked = true;
			this._saveCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this._saveCheck.Location = new System.Drawing.Point(9, 17);
			this._saveCheck.Name = "_saveCheck";
			this._saveCheck.Size = new System.Drawing.Size(115, 17);
			this._saveCheck.TabIndex = 0;
			this._saveCheck.Text = "Save for Later Use";
			this._saveCheck.UseVisualStyleBackColor = true;
			this._saveCheck.CheckedChanged += new System.EventHandler(this._saveCheck_CheckedChanged);
			// 
			// _browseBtn
			// 
			this._browseBtn.Location = new System.Drawing.Point(303, 48);
			this._browseBtn.Name = "_browseBtn";
			this._browseBtn.Size = new System.Drawing.Size(75, 23);
			this._browseBtn.TabIndex = 2;
			this._browseBtn.Text = "Browse...";
			this._browseBtn.UseVisualStyleBackColor = true;
			this._browseBtn.Click += new System.EventHandler(this._browseBtn_Click);
			// 
			// _fileTB
			// 
			this._fileTB.Location = new System.Drawing.Point(50, 50);
			this._fileTB.Name = "_fileTB";
			this._fileTB.Size = new System.Drawing.Size(247, 20);
			this._fileTB.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this._nameLbl);
			this.groupBox1.Controls.Add(this._fileTB);
			this.groupBox1.Controls.Add(this._browseBtn);
			this.groupBox1.Controls.Add(this._saveCheck);
			this.groupBox1.Location = new System.Drawing.Point(10, 88);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(386, 79);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// _stopBtn
			// 
			this._stopBtn.Enabled = false;
			this._stopBtn.Image = global::PelteMex.CoreDialogs.Resources.StopHS;
			this._stopBtn.Location = new System.Drawing.Point(60, 59);
			this._stopBtn.Name = "_stopBtn";
			this._stopBtn.Size = new System.Drawing.Size(44, 23);
			this._stopBtn.TabIndex = 1;
			this._stopBtn.UseVisualStyleBackColor = true;
			this._stopBtn.Click += new System.EventHandler(this._stopBtn_Click);
			// 
			// _playBtn
			// 
			this._playBtn.Enabled = false;
			this._playBtn.Image = global::PelteMex.CoreDialogs.Resources.FormRunHS;
			this._playBtn.Location = new System.Drawing.Point(10, 59);
			this._playBtn.Name = "_playBtn";
			this._playBtn.Size = new System.Drawing.Size(44, 23);
			this._playBtn.TabIndex = 0;
			this._playBtn.UseVisualStyleBackColor = true;
			this._playBtn.Click += new System.EventHandler(this.buttonPreview_Click);
			// 
			// _recordBtn
			// 
			this._recordBtn.Image = global::PelteMex.CoreDialogs.Resources.RecordHS;
			this._recordBtn.Location = new System.Drawing.Point(110, 59);
			this._recordBtn.Name = "_recordBtn";
			this._recordBtn.Size = new System.Drawing.Size(44, 23);
			this._recordBtn.TabIndex = 2;
			this._recordBtn.UseVisualStyleBackColor = true;
			this._recordBtn.Click += new System.EventHandler(this.buttonRecord_Click);
			// 
			// _deviceCombo
			// 
			this._deviceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._deviceCombo.FormattingEnabled = true;
			this._deviceCombo.Location = new System.Drawing.Point(110, 12);
			this._deviceCombo.Name = "_deviceCombo";
			this._deviceCombo.Size = new System.Drawing.Size(286, 21);
			this._deviceCombo.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Recording Device:";
			// 
			// RecordAudioDlg
			// 
			this.AcceptButton = this._okBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(408, 208);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._deviceCombo);
			this.Controls.Add(this._stopBtn);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this._timeLbl);
			this.Controls.Add(this._okBtn);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this._playBtn);
			this.Controls.Add(this._recordBtn);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RecordAudioDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Record Audio";
			this.Shown += new System.EventHandler(this.RecordAudioDlg_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RecordAudioDlg_FormClosed);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#endregion

		#region Member

		private string _finalFile;
		/// <summary>
		/// Recording cap in seconds; InitializeDialog replaces the default of 60.
		/// </summary>
		private double _totalSeconds = 60;

		#endregion

		#region Constructor

		/// <summary>
		/// Both properties return the same path, which stays null until OK succeeds.
		/// </summary>
		public string Recording { get { return _finalFile; } }

		public string AudioFileName { get { return _finalFile; } }

		/// <summary>
		/// Asks whether to pick a file or record one. Returns OK only when a non-empty reference
		/// name was produced.
		/// </summary>
		public static DialogResult SelectFileOrRecord(AppMngr appMngr, MpsMediaCacheManager mediaManager, out string refName)
		{
         DialogResult retVal = DialogResult.Cancel;

         refName = null;

         ChooseSoundDlg dlg = new ChooseSoundDlg();

         if (dlg.ShowDialog() == DialogResult.OK)
         {
            if(dlg.FromFile)
            {
               refName = FileSelector.SelectFile(FileType.Sound, mediaManager, true, appMngr.AppUI.AppStrings[28]);

               if(!string.IsNullOrEmpty(refName)) { retVal = DialogResult.OK; }
            }
            else
            {
               using (RecordAudioDlg cDlg = new RecordAudioDlg(appMngr))
               {
                  if (cDlg.ShowDialog() == DialogResult.OK)
                  {
                     string recording = cDlg.Recording;

                     if (!string.IsNullOrEmpty(recording))
                     {
                        if (mediaManager != null)
                        {
                           string linkName = "Recording";
                           // GetTempPath ends in a backslash, so one is appended before comparing.
                           // For a clip at C:\Temp\r.wma with temp path C:\Temp\, the names match
                           // and the link is named "Recording"; in any other folder the link name
                           // is null.
                           string actualDir = Path.GetDirectoryName(recording) + "\\";
                           string tempDir = Path.GetTempPath();
                           if (string.Compare(actualDir, tempDir) != 0) 
                              linkName = null;

                           refName = mediaManager.CreateEmbeddedLink(recording, linkName);
                        }
                        else
                        {
                           // With no media manager, the raw path comes back with each backslash
                           // doubled, e.g. C:\a\r.wma becomes C:\\a\\r.wma.
                           refName = recording.Replace(@"\", @"\\");
                        }

                        retVal = DialogResult.OK;
                     }
                  }
               }
            }
         }

         return retVal;
		}

		/// <summary>
		/// The recorder and default file name are set up only when at least one device was listed.
		/// Otherwise _recorderPlayer stays null and the Shown handler closes the dialog.
		/// </summary>
		public RecordAudioDlg(AppMngr appMngr)
		{
			InitializeComponent();

			_appMngr = appMngr;

         int index = LoadDeviceCombo(_deviceCombo);

         if(_deviceCombo.Items.Count > 0)
         {
            // An index the combo rejects is ignored, which leaves no device selected.
            try { _deviceCombo.SelectedIndex = index; }
            catch(System.ArgumentOutOfRangeException) { }

			   // Reading Handle creates the dialog's window handle, which the recorder is bound
			   // to.
			   _recorderPlayer = new AudioRecorderPlayer(this.Handle);
			   _recorderPlayer.PlayCompleted += new AudioRecorderPlayer.AudioRecorderPlayerEventHandler(_recorderPlayer_PlayCompleted);

				string baseFolder = appMngr.AppUI.AppStrings[24];
			   // Only the unique name without extension is shown; OK adds the extension and folder
			   // back when they are missing.
			   string filename = PelteMex.LWData.Utilities.GetUniqueFileName("Recording", ".wma", baseFolder);
			   _fileTB.Text = Path.GetFileNameWithoutExtension(filename);
         }
		}

		/// <summary>
		/// The record sound dialog as the system dialog factory makes it, for the window's app.
		/// </summary>
		public RecordAudioDlg(PelteMex.Atom.MainWindow mainWindow, bool display) : this(mainWindow.AppMngr)
		{
		}

		/// <summary>
		/// Called before the dialog is shown to set the cap and whether Stop is visible.
		/// </summary>
		public void InitializeDialog(double totalSeconds, bool hideStopButton)
		{
			_totalSeconds = totalSeconds;
			_stopBtn.Visible = !hideStopButton;
		}

		/// <summary>
		/// Shows the dialog justified against the target on the desktop and moved by offset.
		/// </summary>
		public PelteMex.Interfaces.DialogReturn ShowDialog(PelteMex.Atom.Atom target, Point offset, HorizontalJust horizontalJust, VerticalJust verticalJust)
		{
			if (target != null)
			{
				Rectangle at = target.ScreenRect;
				// ScreenRect is treated as relative to the host's client area and converted to
				// screen coordinates.
				at.Location = target.MainWindow.MainWindowHost.PointToScreen(at.Location);
				// Example: a target at X=100 that is 200 wide and a dialog 400 wide give Center
				// 100+(200-400)/2 = 0 and Right 300-400 = -100; the offset is added afterwards.
				int x = horizontalJust == HorizontalJust.Right ? at.Right - Width : horizontalJust == HorizontalJust.Center ? at.X + (at.Width - Width) / 2 : at.X;
				int y = verticalJust == VerticalJust.Bottom ? at.Bottom - Height : verticalJust == VerticalJust.Center ? at.Y + (at.Height - Height) / 2 : at.Y;
				StartPosition = FormStartPosition.Manual;
				Location = new Point(x + offset.X, y + offset.Y);
			}
			return ShowDlg();
		}

		/// <summary>
		/// The end of playback runs the same path as pressing Stop.
		/// </summary>
		void _recorderPlayer_PlayCompleted()
		{
			_stopBtn_Click(this, new EventArgs());
		}

      #endregion

      #region Device Support

      /// <summary>
      /// Fills the combo and returns the index to select. Returns -1, leaving the combo empty, when
      /// device enumeration throws or yields nothing.
      /// </summary>
      public static int LoadDeviceCombo(ComboBox deviceCombo)
      {
         FilterCollection filterCollection = null;
         try
         {
            DirectX.Capture.AudioCapture.RefreshAudioDevices();
            filterCollection = DirectX.Capture.AudioCapture.AudioInputDevices;
         }
         catch
         {
            filterCollection = null;
         }
         if (filterCollection == null) { return -1; }

         Filter current = null;
         int currentIndex = 0;

         string configMoniker = LWDataManager.Settings.GetString("RecordAudioMoniker");

         Filter defFilter = AudioInputRecorder.GetDefaultFilter(filterCollection);

         int defIndex = 0;

         if(filterCollection != null)
         {
            foreach (Filter filter in filterCollection)
            {
               // Every device is added, but one with an empty name is never matched against the
               // saved moniker or the default.
               int index = deviceCombo.Items.Add(new DvComboBoxItem(filter.Name, filter));
               if(string.IsNullOrEmpty(filter.Name)) { continue; }

               if(filter.MonikerString == configMoniker)
               {
                  current = filter;
                  currentIndex = index;
               }

               if(filter == defFilter) { defIndex = index; }
            }
         }

         // Falls back to the default device. Example: if the saved moniker matches the third
         // entry, the result is 2; with no match and the default second, it is 1.
         if(current == null) { current = defFilter; currentIndex = defIndex; }
         // With no default, a lone device is chosen at index 0.
         if(current == null && filterCollection.Count == 1) { current = filterCollection[0]; currentIndex = 0; }

         return currentIndex;
      }

      protected override void OnShown(EventArgs e)
      {
         base.OnShown (e);

         // base.OnShown raises Shown, whose handler reports the missing device and closes; this
         // line makes the modal result Cancel.
         if(_deviceCombo.Items.Count == 0) { this.DialogResult = DialogResult.Cancel; }
      }
		#endregion

		#region Button Events

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string fileName = _fileTB.Text;
				
			if (_saveCheck.Checked && !String.IsNullOrEmpty(_fileTB.Text))
			{
				if (!Path.HasExtension(fileName))
				{
					// A bare name such as "clip" becomes "clip.wma".
					fileName = Path.ChangeExtension(fileName, "wma");
				}

				if (string.IsNullOrEmpty(Path.GetDirectoryName(fileName)))
				{
					// A name without a folder goes into the AppStrings[24] folder; a full path
					// from Browse keeps its own folder.
					fileName = Path.Combine(_appMngr.AppUI.AppStrings[24], fileName);
				}

            // check for valid path: the folder is the save folder or one chosen by browsing, so
            // the file name is what the user typed
            string msg;
            if (!NameValidator.NameIsValid(NameValidator.Type.File, Path.GetFileName(fileName), "Location", out msg))
            {
               MessageBox.Show(msg, "Error");
               // Setting None keeps the dialog open so the name can be corrected.
               this.DialogResult = DialogResult.None;
               return;
            }

            // get the full path
            fileName = Path.GetFullPath(fileName);

				if (File.Exists(fileName))
				{
					if (MessageBox.Show(fileName + " already exists.\n  Do you want to replace it?", "Error", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					{
						this.DialogResult = DialogResult.None;
						return;
					}

					// it's easier to just delete it than to check if we have write permissions
					try
					{
						// File.Copy below does not overwrite, so an existing target must be
						// removed first.
						File.Delete(fileName);
					}
					catch
					{
						MessageBox.Show("Error replacing file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}

				try
				{
					// The recorder's own file is copied, not moved, to the chosen path.
					File.Copy(_recorderPlayer.AudioFile, fileName);
				}
				catch
				{
					MessageBox.Show("Error creating file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				_finalFile = fileName;
			}
			else
			{
				_finalFile = _recorderPlayer.AudioFile;
			}

			Filter filter = CurrentFilter;

         if(filter != null)
         {
            // Saves the device moniker so LoadDeviceCombo preselects this device next time.
            LWDataManager.Settings.SetString("RecordAudioMoniker", filter.MonikerString);
         }

			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		///<summary>
		///Plays the preview of sound.
		///</summary>
		private void buttonPreview_Click(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(_recorderPlayer.AudioFile)) { return; }

			_playBtn.Enabled = false;
			_recordBtn.Enabled = false;
			_stopBtn.Enabled = true;

			_recorderPlayer.Play();
		}

		/// <summary>
		/// Only when recording was running does Stop halt the timer, hide the length and enable OK;
		/// the player is stopped in both cases. The name fields come back only if saving is
		/// checked.
		/// </summary>
		private void _stopBtn_Click(object sender, EventArgs e)
		{
			if (_recorderPlayer.IsRecording)
			{
				_recordTimeoutTimer.Enabled = false;
				_timeLbl.Visible = false;
				_okBtn.Enabled = true;
			}

			_recorderPlayer.Stop();

			_stopBtn.Enabled = false;
			_recordBtn.Enabled = true;
         _deviceCombo.Enabled = true;

			if (!String.IsNullOrEmpty(_recorderPlayer.AudioFile)) { _playBtn.Enabled = true; }

			_saveCheck.Enabled = true;

			if (_saveCheck.Checked)
			{
				_browseBtn.Enabled = true;
				_fileTB.Enabled = true;
				_nameLbl.Enabled = true;
			}
		}

      /// <summary>
      /// Null when no device entry is selected.
      /// </summary>
      Filter CurrentFilter
      {
         get
         {
            DvComboBoxItem selection = _deviceCombo.SelectedItem as DvComboBoxItem;
            if(selection != null)
            {
               return selection.Value as Filter;
            }

            return null;
         }
      }

		private void buttonRecord_Click(object sender, EventArgs e)
		{
         Filter current = CurrentFilter;

         if(current != null)
         {
            // If recording fails to start, the error is shown and the stop handler restores the
            // idle buttons.
            if (!_recorderPlayer.Record(current))
            {
               MessageBox.Show("Error starting recording.  Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               _stopBtn_Click(this, new EventArgs());
               return;
            }
         }

			// The timer fires every 1000 ms, and the start time is recorded for measuring the
			// elapsed length.
			_recordTimeoutTimer.Enabled = true;
			_recordStartTime = DateTime.Now;
			_timeLbl.Text = string.Format("Length: {0} sec", 0);
			_timeLbl.Visible = true;
			_recordBtn.Enabled = false;
			_stopBtn.Enabled = true;
			_playBtn.Enabled = false;
			_okBtn.Enabled = false;

         // The save options and device choice stay locked until Stop re-enables them.
         _browseBtn.Enabled = false;
			_saveCheck.Enabled = false;
			_fileTB.Enabled = false;
			_nameLbl.Enabled = false;
         _deviceCombo.Enabled = false;
		}

		private void _recordTimeoutTimer_Tick(object sender, EventArgs e)
		{
			TimeSpan diff = DateTime.Now - _recordStartTime;
			// Recording stops automatically after 60 seconds, or the seconds a script gave; the
			// timer ticks once a second, so a clip may run up to about a second longer.
			if (diff.TotalSeconds >= _totalSeconds)
			{
				_stopBtn_Click(this, EventArgs.Empty);
			}
			else
			{
				// Whole seconds only: 12.7 seconds elapsed shows as 12.
				_timeLbl.Text = string.Format("Length: {0} sec", (int)diff.TotalSeconds);
			}
		}

		private void _browseBtn_Click(object sender, EventArgs e)
		{
			SaveFileDialog fileDlg = new SaveFileDialog();

			fileDlg.RestoreDirectory = true;
			fileDlg.Filter = "Windows Media Audio(*.wma)|*.wma";
			// No overwrite prompt here because OK asks before replacing an existing file.
			fileDlg.OverwritePrompt = false;
			fileDlg.InitialDirectory = _appMngr.AppUI.AppStrings[24];

			if (fileDlg.ShowDialog() != DialogResult.OK) { return; }

			_fileTB.Text = fileDlg.FileName;
		}

		private void RecordAudioDlg_FormClosed(object sender, FormClosedEventArgs e)
		{
			FreeResources();
		}
		#endregion

		#region Control Events

		private void _saveCheck_CheckedChanged(object sender, EventArgs e)
		{
			bool check = _saveCheck.Checked;

			_fileTB.Enabled = check;
			_browseBtn.Enabled = check;
			_nameLbl.Enabled = check;
		}

		private void RecordAudioDlg_Shown(object sender, EventArgs e)
		{
         if(_deviceCombo.Items.Count <= 0)
         {
            MessageBox.Show("No recording devices are installed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			   Close();
         }
		}

      #endregion

		#region Helper Function

		private void FreeResources()
		{
			if (_recorderPlayer != null) 
			{
				_recorderPlayer.Dispose();
			}

			if (_recordTimeoutTimer != null)
			{
				_recordTimeoutTimer.Dispose();
				_recordTimeoutTimer = null;
			}
		}
		#endregion
	}
}
