/*
 * Lets the user set the hold and release times for touch exit with two sliders whose millisecond
 * values are loaded from and saved to LWDataManager.Settings. OnLoadSettings copies the stored
 * values into the sliders and runs both ValueChanged handlers, which mark the page dirty and
 * rewrite the seconds labels. OnSaveSettings writes the slider values back under the same keys.
 * Apart from the key names and where the release handler is attached, its logic matches
 * TouchEnterSettings.
 */
using System;
using System.Windows.Forms;
using PelteMex.LWData;

namespace PelteMex.Dialogs {
	/// <summary>
	/// Hold and release times for touch exit, in milliseconds from 0 to 5000, stored under
	/// TouchExitHoldTime and TouchExitReleaseTime.
	/// </summary>
	public class TouchExitSettings : AtlasSettingsControl {
		/// <summary>
		/// The release slider's handler is attached in InitializeComponent; only the hold slider's
		/// is added here.
		/// </summary>
		public TouchExitSettings() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ParentDepency = true;

			// Register event handlers
			_holdSlider.ValueChanged += new EventHandler( this._holdSlider_ValueChanged );
		}

		protected override void OnLoadSettings() {
			// A stored value outside 0..5000 makes the TrackBar Value setter throw.
			_holdSlider.Value = LWDataManager.Settings.GetInteger( "TouchExitHoldTime", 0 );
			// Setting an unchanged value raises no ValueChanged, so each label is refreshed
			// explicitly.
			_holdSlider_ValueChanged( this, new EventArgs() );

			// A missing key falls back to 0, so a first load starts the slider and its label at
			// zero.
			_releaseSlider.Value = LWDataManager.Settings.GetInteger( "TouchExitReleaseTime", 0 );
			_releaseSlider_ValueChanged( this, new EventArgs() );
		}

		protected override void OnSaveSettings() {
			// Both values are plain millisecond integers, read back by OnLoadSettings under the
			// same keys.
			LWDataManager.Settings.SetInteger( "TouchExitHoldTime", _holdSlider.Value );
			LWDataManager.Settings.SetInteger( "TouchExitReleaseTime", _releaseSlider.Value );
		}

		/// <summary>
		/// Reached from user drags, from the Value setter in OnLoadSettings and from the explicit
		/// call after it, so loading also marks the page dirty.
		/// </summary>
		private void _holdSlider_ValueChanged( object sender, System.EventArgs e ) {
			MarkDirty();

			// For example, 2000 ms is shown as "(2.0 Sec)".
			float value = (float)_holdSlider.Value / 1000;
			// String.Format uses the current culture, so the decimal separator can be a comma.
			string strValue = String.Format( "({0:F1} Sec)", value );
			_holdTimeLabel.Text = strValue;
		}


		private void _releaseSlider_ValueChanged( object sender, System.EventArgs e ) {
			MarkDirty();

			float value = (float)_releaseSlider.Value / 1000;
			string strValue = String.Format( "({0:F1} Sec)", value );
			_releaseTimeLabel.Text = strValue;
		}

		#region Dispose and InitializeComponent

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose();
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
			this._holdTimeLabel = new System.Windows.Forms.Label();
			this._holdLabel = new System.Windows.Forms.Label();
			this._colors = new System.Windows.Forms.ColorDialog();
			this._holdSlider = new System.Windows.Forms.TrackBar();
			this._releaseTimeLabel = new System.Windows.Forms.Label();
			this._releaseSlider = new System.Windows.Forms.TrackBar();
			this._releaseLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this._holdSlider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._releaseSlider)).BeginInit();
			this.SuspendLayout();
			// 
			// _holdTimeLabel
			// 
			this._holdTimeLabel.AutoSize = true;
			this._holdTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._holdTimeLabel.Location = new System.Drawing.Point(219, 43);
			this._holdTimeLabel.Name = "_holdTimeLabel";
			this._holdTimeLabel.Size = new System.Drawing.Size(35, 13);
			this._holdTimeLabel.TabIndex = 16;
			this._holdTimeLabel.Text = "label2";
			// 
			// _holdLabel
			// 
			this._holdLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._holdLabel.Location = new System.Drawing.Point(7, 12);
			this._holdLabel.Name = "_holdLabel";
			this._holdLabel.Size = new System.Drawing.Size(90, 18);
			this._holdLabel.TabIndex = 11;
			this._holdLabel.Text = "Hold Time:";
			this._holdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _colors
			// 
			this._colors.FullOpen = true;
			// 
			// _holdSlider
			// 
			this._holdSlider.LargeChange = 100;
			this._holdSlider.Location = new System.Drawing.Point(103, -3);
			this._holdSlider.Maximum = 5000;
			this._holdSlider.Name = "_holdSlider";
			this._holdSlider.Size = new System.Drawing.Size(301, 45);
			this._holdSlider.SmallChange = 100;
			this._holdSlider.TabIndex = 0;
			this._holdSlider.TickFrequency = 100;
			this._holdSlider.TickStyle = System.Windows.Forms.TickStyle.Both;
			// 
			// _releaseTimeLabel
			// 
			this._releaseTimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this._releaseTimeLabel.AutoSize = true;
			this._releaseTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._releaseTimeLabel.Location = new System.Drawing.Point(219, 105);
			this._releaseTimeLabel.Name = "_releaseTimeLabel";
			this._releaseTimeLabel.Size = new System.Drawing.Size(35, 13);
			this._releaseTimeLabel.TabIndex = 19;
			this._releaseTimeLabel.Text = "label2";
			// 
			// _releaseSlider
			// 
			this._releaseSlider.LargeChange = 100;
			this._releaseSlider.Location = new System.Drawing.Point(103, 61);
			this._releaseSlider.Maximum = 5000;
			this._releaseSlider.Name = "_releaseSlider";
			this._releaseSlider.Size = new System.Drawing.Size(301, 45);
			this._releaseSlider.SmallChange = 100;
			this._releaseSlider.TabIndex = 17;
			this._releaseSlider.TickFrequency = 100;
			this._releaseSlider.TickStyle = System.Windows.Forms.TickStyle.Both;
			this._releaseSlider.ValueChanged += new System.EventHandler(this._releaseSlider_ValueChanged);
			// 
			// _releaseLabel
			// 
			this._releaseLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._releaseLabel.Location = new System.Drawing.Point(4, 77);
			this._releaseLabel.Name = "_releaseLabel";
			this._releaseLabel.Size = new System.Drawing.Size(99, 17);
			this._releaseLabel.TabIndex = 18;
			this._releaseLabel.Text = "Release Time:";
			this._releaseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TouchExitSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._releaseTimeLabel);
			this.Controls.Add(this._releaseSlider);
			this.Controls.Add(this._releaseLabel);
			this.Controls.Add(this._holdTimeLabel);
			this.Controls.Add(this._holdSlider);
			this.Controls.Add(this._holdLabel);
			this.Name = "TouchExitSettings";
			this.Size = new System.Drawing.Size(458, 399);
			((System.ComponentModel.ISupportInitialize)(this._holdSlider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._releaseSlider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _holdTimeLabel;
		private System.Windows.Forms.Label _holdLabel;
		private System.Windows.Forms.ColorDialog _colors;
		private System.Windows.Forms.TrackBar _holdSlider;
		private System.Windows.Forms.Label _releaseTimeLabel;
		private System.Windows.Forms.TrackBar _releaseSlider;
		private System.Windows.Forms.Label _releaseLabel;
		#endregion

	}
}
