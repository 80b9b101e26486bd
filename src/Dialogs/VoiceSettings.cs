/*
 * Lets the user pick a text-to-speech voice and speaking rate, try them on sample text, and keep
 * them in settings. OnLoadSettings fills the voice list from Core.TextToSpeech.Instance,
 * preselects the stored voice, then sets the rate slider and its label. OnSaveSettings pushes both
 * values into the application's SoundManager and into LWDataManager.Settings. The combo's
 * SelectedIndexChanged and the slider's Scroll handlers mark the page dirty, and the test button
 * speaks the sample text through the shared SoundManager.
 */
using System;
using System.Windows.Forms;
using PelteMex.LWData;
using PelteMex.WinControls;

namespace PelteMex.Dialogs {
	/// <summary>
	/// Text-to-speech voice and rate, stored under SpeechVoice and SpeechRate.
	/// </summary>
	public class VoiceSettings : AtlasSettingsControl {
		public VoiceSettings() {
			// Required in all constructors
			InitializeComponent();
		}

		protected override void OnLoadSettings() {
			string selectedVoice = LWDataManager.Settings.GetString( "SpeechVoice", "" );
			// If the stored voice is not found, the first entry is preselected.
			int nSelectedIndex = 0;
			// With no voices the loop does not run, the combo stays empty and no index is set.
			for ( int i = 0; i < Core.TextToSpeech.Instance.NumVoices(); i++ ) {
				string voice = Core.TextToSpeech.Instance.NthVoice( i );
				// Voices with no name are not listed.
				if ( voice != null ) {
					_voiceCombo.Items.Add( voice );
					if ( voice == selectedVoice ) {
						// IndexOf returns the first match, so when two voices share the stored
						// name the earlier one is preselected.
						nSelectedIndex = _voiceCombo.Items.IndexOf( voice );
					}
				}
			}

			if ( _voiceCombo.Items.Count > 0 ) {
				// Moving from no selection to this index raises SelectedIndexChanged, so loading
				// marks the page dirty.
				_voiceCombo.SelectedIndex = nSelectedIndex;
			}

			// The slider spans -10 to 10 (Minimum -10, default Maximum 10); a stored value outside
			// that throws.
			_rateSlider.Value = LWDataManager.Settings.GetInteger( "SpeechRate", 0 );
			// Scroll fires only when the user moves the slider, so the rate label is set here by
			// hand.
			_rateSlider_Scroll( this, new EventArgs());
		}

		protected override void OnSaveSettings() {
			// Saving also applies the voice and rate to the running sound manager, not only to the
			// stored settings.
			Owner.AppManager.SoundManager.TTSRate = _rateSlider.Value;
			// With no voice listed SelectedItem is null, and the cast passes null on as the voice.
			Owner.AppManager.SoundManager.TTSVoice = (string)_voiceCombo.SelectedItem;

			LWDataManager.Settings.SetInteger( "SpeechRate", _rateSlider.Value );
			LWDataManager.Settings.SetString( "SpeechVoice", (string)_voiceCombo.SelectedItem );
		}

		private void _voiceCombo_SelectedIndexChanged(object sender, System.EventArgs e) {
			MarkDirty();
		}

		private void _rateSlider_Scroll(object sender, System.EventArgs e) {
			MarkDirty();
			// The label shows the raw slider value, for example "-3".
			_rateLbl.Text = _rateSlider.Value.ToString();
		}

		private void _testSpeechBtn_Click(object sender, System.EventArgs e) {
			Core.SoundManager soundMgr = Owner.AppManager.SoundManager;

			// The shared sound manager's voice and rate are swapped in for the sample and put back
			// after Speak returns, so testing does not change the voice in use.
			string voice = soundMgr.TTSVoice;
			int rate = soundMgr.TTSRate;

			soundMgr.TTSVoice = ( string ) this._voiceCombo.SelectedItem;
			soundMgr.TTSRate = this._rateSlider.Value;

			soundMgr.Speak( this._sampleTxt.Text, false );

			// No try/finally surrounds Speak, so an exception there leaves the sample voice and
			// rate on the shared manager.
			soundMgr.TTSVoice = voice;
			soundMgr.TTSRate = rate;
		}


		#region Code to handle clean up

		protected override void Dispose( bool disposing ) {
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent() {
			this._voiceCombo = new PelteMex.WinControls.DvComboBox();
			this._rateSlider = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._rateLbl = new System.Windows.Forms.Label();
			this._sampleTxt = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this._testSpeechBtn = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._rateSlider)).BeginInit();
			this.SuspendLayout();
			// 
			// _voiceCombo
			// 
			this._voiceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._voiceCombo.FormattingEnabled = true;
			this._voiceCombo.Location = new System.Drawing.Point(57, 1);
			this._voiceCombo.Name = "_voiceCombo";
			this._voiceCombo.Size = new System.Drawing.Size(243, 21);
			this._voiceCombo.TabIndex = 0;
			this._voiceCombo.SelectedIndexChanged += new System.EventHandler(this._voiceCombo_SelectedIndexChanged);
			// 
			// _rateSlider
			// 
			this._rateSlider.LargeChange = 1;
			this._rateSlider.Location = new System.Drawing.Point(57, 39);
			this._rateSlider.Minimum = -10;
			this._rateSlider.Name = "_rateSlider";
			this._rateSlider.Size = new System.Drawing.Size(247, 45);
			this._rateSlider.TabIndex = 1;
			this._rateSlider.Scroll += new System.EventHandler(this._rateSlider_Scroll);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(4, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(37, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Voice:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label2.Location = new System.Drawing.Point(4, 39);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(33, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Rate:";
			// 
			// _rateLbl
			// 
			this._rateLbl.AutoSize = true;
			this._rateLbl.Location = new System.Drawing.Point(175, 76);
			this._rateLbl.Name = "_rateLbl";
			this._rateLbl.Size = new System.Drawing.Size(45, 13);
			this._rateLbl.TabIndex = 6;
			this._rateLbl.Text = "_rateLbl";
			// 
			// _sampleTxt
			// 
			this._sampleTxt.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this._sampleTxt.Location = new System.Drawing.Point(99, 103);
			this._sampleTxt.Name = "_sampleTxt";
			this._sampleTxt.Size = new System.Drawing.Size(237, 20);
			this._sampleTxt.TabIndex = 2;
			this._sampleTxt.Text = "This is how the voice currently sounds.";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(4, 103);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(71, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "Test Speech:";
			// 
			// _testSpeechBtn
			// 
			this._testSpeechBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this._testSpeechBtn.Location = new System.Drawing.Point(7, 135);
			this._testSpeechBtn.Name = "_testSpeechBtn";
			this._testSpeechBtn.Size = new System.Drawing.Size(88, 23);
			this._testSpeechBtn.TabIndex = 3;
			this._testSpeechBtn.Text = "Test Voice";
			this._testSpeechBtn.UseVisualStyleBackColor = true;
			this._testSpeechBtn.Click += new System.EventHandler(this._testSpeechBtn_Click);
			// 
			// VoiceSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._testSpeechBtn);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._sampleTxt);
			this.Controls.Add(this._rateLbl);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._rateSlider);
			this.Controls.Add(this._voiceCombo);
			this.Name = "VoiceSettings";
			this.Size = new System.Drawing.Size(458, 399);
			((System.ComponentModel.ISupportInitialize)(this._rateSlider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private DvComboBox _voiceCombo;
		private System.Windows.Forms.TrackBar _rateSlider;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label _rateLbl;
		private System.Windows.Forms.TextBox _sampleTxt;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button _testSpeechBtn;

	}
}
