/*
 * Lets the user pick a default recording device, test it by recording and playing back a short
 * clip, and save the choice as a setting. The constructor fills the device combo and creates the
 * recorder-player, which is tied to this control's window handle. Record, stop and play handlers
 * share that recorder and switch the buttons between idle, recording and playing states. Stop is
 * the common reset path: the playback-finished event, the timeout timer and a failed record start
 * all call it.
 */
using System;
using System.Windows.Forms;
using PelteMex.LWData;
using PelteMex.WinControls;

namespace PelteMex.Dialogs {
	public class SoundSettings : AtlasSettingsControl {
		public SoundSettings() {
			InitializeComponent();

			// LoadDeviceCombo fills the combo and returns the index to preselect. Setting
			// SelectedIndex raises SelectedIndexChanged, which marks the settings dirty.
			int default_device = CoreDialogs.RecordAudioDlg.LoadDeviceCombo( _deviceCombo );

			if ( _deviceCombo.Items.Count > 0 ) {
				try {
					_deviceCombo.SelectedIndex = default_device;
				}
				catch ( ArgumentOutOfRangeException ) {
				}
			} else {
				_recordBtn.Enabled = false;
				_stopBtn.Enabled = false;
				_playBtn.Enabled = false;
				return;
			}

			_recorderPlayer = new Core.AudioRecorderPlayer( this.Handle );
			_recorderPlayer.PlayCompleted += new Core.AudioRecorderPlayer.AudioRecorderPlayerEventHandler(_recorderPlayer_PlayCompleted);
		}

		/// <summary>
		/// Saves the selected device's moniker under "RecordAudioMoniker". With nothing selected,
		/// the stored value is left unchanged.
		/// </summary>
		protected override void OnSaveSettings() {
			DirectX.Capture.Filter filter = CurrentFilter;

			if ( filter != null ) {
				LWDataManager.Settings.SetString( "RecordAudioMoniker", filter.MonikerString );
			}
		}

		void _recorderPlayer_PlayCompleted() {
			_stopBtn_Click( this, new System.EventArgs() );
		}

		DateTime _recordStartTime;
		Core.AudioRecorderPlayer _recorderPlayer;

		/// <summary>
		/// Runs every 1000 ms while recording. A recording started at 10:00:00 is stopped by the
		/// first tick at or after 10:00:20.
		/// </summary>
		private void _recordTimeoutTimer_Tick(object sender, System.EventArgs e) {
			if ( ( DateTime.Now - _recordStartTime ).TotalSeconds >= 20 ) {
				_stopBtn_Click( this, System.EventArgs.Empty );
			}
		}

		private void _recordBtn_Click(object sender, System.EventArgs e) {
			DirectX.Capture.Filter filter = CurrentFilter;
			if ( filter != null ) {
				// On failure, the stop handler puts the buttons back in the idle state.
				if ( !( _recorderPlayer.Record( filter ) ) ) {
					MessageBox.Show( "Error starting recording.  Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					_stopBtn_Click( this, new System.EventArgs() );
					return;
				}
			}

			_recordStartTime = DateTime.Now;
			_recordTimeoutTimer.Enabled = true;
			_recordBtn.Enabled = false;
			_stopBtn.Enabled = true;
			_playBtn.Enabled = false;
			_deviceCombo.Enabled = false;
		}

		/// <summary>
		/// Null when nothing is selected, the item is not a DvComboBoxItem, or its Value is not a
		/// Filter.
		/// </summary>
		private DirectX.Capture.Filter CurrentFilter {
			get {
				DvComboBoxItem dvItem = _deviceCombo.SelectedItem as DvComboBoxItem;
				if ( dvItem != null )
					return dvItem.Value as DirectX.Capture.Filter;

				return null;
			}
		}

		private void _stopBtn_Click(object sender, System.EventArgs e) {
			// Both branches stop the recorder and reset the buttons. Play is re-enabled only when
			// a recorded file exists.
			if ( _recorderPlayer.IsRecording ) {
				_recordTimeoutTimer.Enabled = false;

				_recorderPlayer.Stop();

				_stopBtn.Enabled = false;
				_recordBtn.Enabled = true;
				_deviceCombo.Enabled = true;

				if ( !String.IsNullOrEmpty( _recorderPlayer.AudioFile ) ) {
					_playBtn.Enabled = true;
				}
			} else {
				_recorderPlayer.Stop();

				_stopBtn.Enabled = false;
				_recordBtn.Enabled = true;
				_deviceCombo.Enabled = true;

				if ( !String.IsNullOrEmpty( _recorderPlayer.AudioFile ) ) {
					_playBtn.Enabled = true;
				}
			}
		}

		private void _playBtn_Click(object sender, System.EventArgs e) {
			if ( String.IsNullOrEmpty( _recorderPlayer.AudioFile ) ) {
				return;
			}

			_playBtn.Enabled = false;
			_recordBtn.Enabled = false;
			// Stop stays enabled during playback so it can be cut short. PlayCompleted resets the
			// buttons when it finishes.
			_stopBtn.Enabled = true;


			_recorderPlayer.Play();
		}

		#region Combobox Dirty flag marking
		private void _deviceCombo_SelectedIndexChanged( object sender, System.EventArgs e ) {
			this.MarkDirty();
		}
		#endregion

		#region Dispose and InitializeComponent

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
				// Null when no device was found, so it is checked before disposing.
				if ( _recorderPlayer != null ) {
					_recorderPlayer.Dispose();
					_recorderPlayer = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundSettings));
			this.label1 = new System.Windows.Forms.Label();
			this._deviceCombo = new System.Windows.Forms.ComboBox();
			this._stopBtn = new System.Windows.Forms.Button();
			this._playBtn = new System.Windows.Forms.Button();
			this._recordBtn = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this._recordTimeoutTimer = new System.Windows.Forms.Timer(this.components);
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 36);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 13);
			this.label1.TabIndex = 12;
			this.label1.Text = "Recording Device:";
			// 
			// _deviceCombo
			// 
			this._deviceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._deviceCombo.FormattingEnabled = true;
			this._deviceCombo.Location = new System.Drawing.Point(113, 30);
			this._deviceCombo.Name = "_deviceCombo";
			this._deviceCombo.Size = new System.Drawing.Size(286, 21);
			this._deviceCombo.TabIndex = 11;
			this._deviceCombo.SelectedIndexChanged += new System.EventHandler(this._deviceCombo_SelectedIndexChanged);
			// 
			// _stopBtn
			// 
			this._stopBtn.Enabled = false;
			this._stopBtn.Image = ((System.Drawing.Image)(resources.GetObject("_stopBtn.Image")));
			this._stopBtn.Location = new System.Drawing.Point(163, 57);
			this._stopBtn.Name = "_stopBtn";
			this._stopBtn.Size = new System.Drawing.Size(44, 23);
			this._stopBtn.TabIndex = 9;
			this._stopBtn.UseVisualStyleBackColor = true;
			this._stopBtn.Click += new System.EventHandler(this._stopBtn_Click);
			// 
			// _playBtn
			// 
			this._playBtn.Enabled = false;
			this._playBtn.Image = ((System.Drawing.Image)(resources.GetObject("_playBtn.Image")));
			this._playBtn.Location = new System.Drawing.Point(113, 57);
			this._playBtn.Name = "_playBtn";
			this._playBtn.Size = new System.Drawing.Size(44, 23);
			this._playBtn.TabIndex = 8;
			this._playBtn.UseVisualStyleBackColor = true;
			this._playBtn.Click += new System.EventHandler(this._playBtn_Click);
			// 
			// _recordBtn
			// 
			this._recordBtn.Image = ((System.Drawing.Image)(resources.GetObject("_recordBtn.Image")));
			this._recordBtn.Location = new System.Drawing.Point(213, 57);
			this._recordBtn.Name = "_recordBtn";
			this._recordBtn.Size = new System.Drawing.Size(44, 23);
			this._recordBtn.TabIndex = 10;
			this._recordBtn.UseVisualStyleBackColor = true;
			this._recordBtn.Click += new System.EventHandler(this._recordBtn_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(15, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(68, 13);
			this.label2.TabIndex = 13;
			this.label2.Text = "Test Device:";
			// 
			// _recordTimeoutTimer
			// 
			this._recordTimeoutTimer.Interval = 1000;
			this._recordTimeoutTimer.Tick += new System.EventHandler(this._recordTimeoutTimer_Tick);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this._deviceCombo);
			this.groupBox1.Controls.Add(this._stopBtn);
			this.groupBox1.Controls.Add(this._playBtn);
			this.groupBox1.Controls.Add(this._recordBtn);
			this.groupBox1.Location = new System.Drawing.Point(12, 13);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(405, 93);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Select Default Recording Device";
			// 
			// SoundSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "SoundSettings";
			this.Size = new System.Drawing.Size(438, 227);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox _deviceCombo;
		private System.Windows.Forms.Button _stopBtn;
		private System.Windows.Forms.Button _playBtn;
		private System.Windows.Forms.Button _recordBtn;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Timer _recordTimeoutTimer;
		private System.Windows.Forms.GroupBox groupBox1;
		#endregion


	}
}
