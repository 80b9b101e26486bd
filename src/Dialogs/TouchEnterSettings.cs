/*
 * Lets the user set the hold and release times for touch entry with two sliders whose millisecond
 * values are read from and written to LWDataManager.Settings. The constructor attaches both
 * ValueChanged handlers once the designer has built the controls. OnLoadSettings copies the stored
 * values into the sliders and runs both handlers, which mark the page dirty and rewrite the
 * seconds labels. OnSaveSettings writes the slider values back under the same keys.
 */
using System;
using System.Windows.Forms;
using PelteMex.LWData;

namespace PelteMex.Dialogs {
	/// <summary>
	/// Hold and release times for touch entry, in milliseconds from 0 to 5000 on the sliders,
	/// stored under TouchEnterHoldTime and TouchEnterReleaseTime.
	/// </summary>
	public class TouchEnterSettings : AtlasSettingsControl {
		public TouchEnterSettings() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ParentDepency = true;

			// Register event handlers
			_holdSlider.ValueChanged += new EventHandler( this._holdSlider_ValueChanged );
			// Both handlers are attached here, after InitializeComponent, so designer setup never
			// reaches them.
			_releaseSlider.ValueChanged += new EventHandler( this._releaseSlider_ValueChanged );
		}

		protected override void OnLoadSettings() {
			// A stored value outside 0..5000 makes the TrackBar Value setter throw.
			_holdSlider.Value = LWDataManager.Settings.GetInteger( "TouchEnterHoldTime", 0 );
			// Setting a value equal to the current one raises no ValueChanged, so the label is
			// refreshed here; otherwise it keeps its designer text.
			_holdSlider_ValueChanged( this, new EventArgs() );

			// A missing key falls back to 0, the slider minimum, so a first load shows both
			// sliders at zero.
			_releaseSlider.Value = LWDataManager.Settings.GetInteger( "TouchEnterReleaseTime", 0 );
			_releaseSlider_ValueChanged( this, new EventArgs() );
		}

		protected override void OnSaveSettings() {
			// Values are stored as raw milliseconds, the same units OnLoadSettings reads back.
			LWDataManager.Settings.SetInteger( "TouchEnterHoldTime", _holdSlider.Value );
			LWDataManager.Settings.SetInteger( "TouchEnterReleaseTime", _releaseSlider.Value );
		}

		private void _releaseSlider_ValueChanged( object sender, System.EventArgs e ) {
			MarkDirty();

			// Milliseconds shown as seconds with one decimal, e.g. 1500 becomes "(1.5 Sec)".
			float value = (float)_releaseSlider.Value / 1000;
			// The format uses the current culture, so 4321 ms shows as "(4.3 Sec)", or with a
			// comma as the decimal separator in some cultures.
			string strValue = String.Format( "({0:F1} Sec)", value );
			_releaseTimeLabel.Text = strValue;
		}

		private void _holdSlider_ValueChanged( object sender, System.EventArgs e ) {
			MarkDirty();

			float value = (float)_holdSlider.Value / 1000;
			string strValue = String.Format( "({0:F1} Sec)", value );
			_holdTimeLabel.Text = strValue;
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
			this._holdLabel = new System.Windows.Forms.Label();
			this._releaseLabel = new System.Windows.Forms.Label();
			this._holdTimeLabel = new System.Windows.Forms.Label();
			this._releaseTimeLabel = new System.Windows.Forms.Label();
			this._holdSlider = new System.Windows.Forms.TrackBar();
			this._releaseSlider = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this._holdSlider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._releaseSlider)).BeginInit();
			this.SuspendLayout();
			// 
			// _holdLabel
			// 
			this._holdLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._holdLabel.Location = new System.Drawing.Point(7, 12);
			this._holdLabel.Name = "_holdLabel";
			this._holdLabel.Size = new System.Drawing.Size(90, 18);
			this._holdLabel.TabIndex = 2;
			this._holdLabel.Text = "Hold Time:";
			this._holdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _releaseLabel
			// 
			this._releaseLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._releaseLabel.Location = new System.Drawing.Point(4, 77);
			this._releaseLabel.Name = "_releaseLabel";
			this._releaseLabel.Size = new System.Drawing.Size(99, 17);
			this._releaseLabel.TabIndex = 3;
			this._releaseLabel.Text = "Release Time:";
			this._releaseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _holdTimeLabel
			// 
			this._holdTimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this._holdTimeLabel.AutoSize = true;
			this._holdTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this._holdTimeLabel.Location = new System.Drawing.Point(219, 43);
			this._holdTimeLabel.Name = "_holdTimeLabel";
			this._holdTimeLabel.Size = new System.Drawing.Size(35, 13);
			this._holdTimeLabel.TabIndex = 7;
			this._holdTimeLabel.Text = "label2";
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
			this._releaseTimeLabel.TabIndex = 8;
			this._releaseTimeLabel.Text = "label2";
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
			// _releaseSlider
			// 
			this._releaseSlider.LargeChange = 100;
			this._releaseSlider.Location = new System.Drawing.Point(103, 61);
			this._releaseSlider.Maximum = 5000;
			this._releaseSlider.Name = "_releaseSlider";
			this._releaseSlider.Size = new System.Drawing.Size(301, 45);
			this._releaseSlider.SmallChange = 100;
			this._releaseSlider.TabIndex = 1;
			this._releaseSlider.TickFrequency = 100;
			this._releaseSlider.TickStyle = System.Windows.Forms.TickStyle.Both;
			// 
			// TouchEnterSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._releaseTimeLabel);
			this.Controls.Add(this._holdTimeLabel);
			this.Controls.Add(this._releaseSlider);
			this.Controls.Add(this._holdSlider);
			this.Controls.Add(this._releaseLabel);
			this.Controls.Add(this._holdLabel);
			this.Name = "TouchEnterSettings";
			this.Size = new System.Drawing.Size(458, 398);
			((System.ComponentModel.ISupportInitialize)(this._holdSlider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._releaseSlider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _holdLabel;
		private System.Windows.Forms.Label _releaseLabel;
		private System.Windows.Forms.Label _holdTimeLabel;
		private System.Windows.Forms.Label _releaseTimeLabel;
		private System.Windows.Forms.TrackBar _holdSlider;
		private System.Windows.Forms.TrackBar _releaseSlider;
		#endregion
	}
}
