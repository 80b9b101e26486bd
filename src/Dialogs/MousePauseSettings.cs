/*
 * Settings page where the user picks whether mouse selection works by pausing or by an external
 * switch, and how long a pause must last. On load it fills the combo box from the fixed option
 * table, selects the stored mode and sets the hold-time slider from stored milliseconds. On save
 * it writes the mode back, and writes the hold time only in pause mode. Moving the slider updates
 * a seconds readout and marks the page dirty, while switching modes enables or disables the
 * hold-time controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.LWData;
using PelteMex.WinControls;



namespace PelteMex.Dialogs
{
	public class MousePauseSettings : AtlasSettingsControl
	{
		private Container components;

		/// <summary>
		/// The order here sets the order of the combo entries, and each entry's SelectType becomes
		/// the item value that save and selection handling cast back to the enum.
		/// </summary>
		MousePauseSelectOption[] _mousePauseSelectOptions = { new MousePauseSelectOption(MousePauseSelectType.Pause, "Pause"),
															  new MousePauseSelectOption(MousePauseSelectType.ExternalSwitch, "Switch") };
		private System.Windows.Forms.Label _holdTimeLabel;
		private System.Windows.Forms.Label _holdLabel;
		private System.Windows.Forms.ColorDialog _colors;
		private System.Windows.Forms.TrackBar _holdSlider;
		private System.Windows.Forms.Label label2;
		private DvComboBox _selWithCombo;

		/// <summary>
		/// Pairs a mode with the text shown for it in the combo box.
		/// </summary>
		public struct MousePauseSelectOption
		{
			private MousePauseSelectType _type;
			private string _name;

			public MousePauseSelectType SelectType
			{
				get { return _type; }
				set { _type = value; }
			}

			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}

			public MousePauseSelectOption( MousePauseSelectType type, string name)
			{
				_type = type;
				_name = name;
			}
		}

		public MousePauseSettings()
		{
			InitializeComponent();
			ParentDepency = true;
			// Hooked after InitializeComponent, so the slider setup done there does not run the
			// handler.
			_holdSlider.ValueChanged += new System.EventHandler(_holdSlider_ValueChanged);
		}

		protected override void OnLoadSettings()
		{
			MousePauseSelectType type = (MousePauseSelectType)LWDataManager.Settings.GetInteger( "MousePauseSelectType", (int)MousePauseSelectType.Pause);			            

            // Stays 0 if the stored mode matches no option, so the first entry (Pause) is selected
            // in that case.
            int selIndex = 0;

            foreach (MousePauseSelectOption comboItem in _mousePauseSelectOptions)
            {
                int index = _selWithCombo.AddItem(comboItem.Name, comboItem.SelectType);

                if (comboItem.SelectType == type)
                {
                    selIndex = index;
                }
            }

            _selWithCombo.SelectedIndex = selIndex;

			_holdSlider.Value = LWDataManager.Settings.GetInteger( "MousePauseHoldTime" , 1500 );
			
			// Called directly because ValueChanged fires only on a change: a stored 0 equals the
			// slider's starting value, and the label would then keep its designer text.
			_holdSlider_ValueChanged(this, new EventArgs() );
		}

		
		/// <summary>
		/// Called to save the settings properties
		/// </summary>
		protected override void OnSaveSettings()
		{
            DvComboBoxItem selItem = _selWithCombo.SelectedItem as DvComboBoxItem;
            MousePauseSelectType type = (MousePauseSelectType)(selItem.Value);
			LWDataManager.Settings.SetInteger("MousePauseSelectType", (int)type );
			// In ExternalSwitch mode the hold time is not written, so the previously stored value
			// stays.
			if( type == MousePauseSelectType.Pause )
				LWDataManager.Settings.SetInteger("MousePauseHoldTime", _holdSlider.Value );
		}


		private void _holdSlider_ValueChanged(object sender, EventArgs e)
		{
			MarkDirty();

			// The slider holds milliseconds from 0 to 5000, so 1500 becomes 1.5 and shows as "(1.5
			// Sec)".
			float value = _holdSlider.Value/1000.0f;
			string display = string.Format("({0:F1} Sec)", value );
			_holdTimeLabel.Text = display;

		}

        private void _selWithCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            DvComboBoxItem selItem = _selWithCombo.SelectedItem as DvComboBoxItem;
            MousePauseSelectType type = (MousePauseSelectType)(selItem.Value);

            bool visControlSettings = true;
            // The hold time applies only to pause mode, so its controls are greyed out for the
            // external switch.
            if (type == MousePauseSelectType.ExternalSwitch)
            {
                visControlSettings = false;
            }

            _holdLabel.Enabled = visControlSettings;
            _holdSlider.Enabled = visControlSettings;
            _holdTimeLabel.Enabled = visControlSettings;

            MarkDirty();
        }
	

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._holdTimeLabel = new System.Windows.Forms.Label();
            this._holdLabel = new System.Windows.Forms.Label();
            this._colors = new System.Windows.Forms.ColorDialog();
            this._holdSlider = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this._selWithCombo = new PelteMex.WinControls.DvComboBox();
            (( System.ComponentModel.ISupportInitialize )( this._holdSlider ) ).BeginInit();
            this.SuspendLayout();
            // 
            // _holdTimeLabel
            // 
            this._holdTimeLabel.AutoSize = true;
            this._holdTimeLabel.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this._holdTimeLabel.Location = new System.Drawing.Point( 198, 88 );
            this._holdTimeLabel.Name = "_holdTimeLabel";
            this._holdTimeLabel.Size = new System.Drawing.Size( 35, 13 );
            this._holdTimeLabel.TabIndex = 4;
            this._holdTimeLabel.Text = "label2";
            this._holdTimeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _holdLabel
            // 
            this._holdLabel.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this._holdLabel.Location = new System.Drawing.Point( 2, 52 );
            this._holdLabel.Name = "_holdLabel";
            this._holdLabel.Size = new System.Drawing.Size( 87, 17 );
            this._holdLabel.TabIndex = 3;
            this._holdLabel.Text = "Pause Time:";
            this._holdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _colors
            // 
            this._colors.FullOpen = true;
            // 
            // _holdSlider
            // 
            this._holdSlider.LargeChange = 100;
            this._holdSlider.Location = new System.Drawing.Point( 84, 36 );
            this._holdSlider.Maximum = 5000;
            this._holdSlider.Name = "_holdSlider";
            this._holdSlider.Size = new System.Drawing.Size( 301, 45 );
            this._holdSlider.SmallChange = 100;
            this._holdSlider.TabIndex = 1;
            this._holdSlider.TickFrequency = 100;
            this._holdSlider.TickStyle = System.Windows.Forms.TickStyle.Both;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point( 4, 7 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 83, 17 );
            this.label2.TabIndex = 2;
            this.label2.Text = "Select With:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _selWithCombo
            // 
            this._selWithCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._selWithCombo.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
            this._selWithCombo.FormattingEnabled = true;
            this._selWithCombo.Location = new System.Drawing.Point( 92, 3 );
            this._selWithCombo.Name = "_selWithCombo";
            this._selWithCombo.Size = new System.Drawing.Size( 138, 21 );
            this._selWithCombo.TabIndex = 0;
            this._selWithCombo.SelectedIndexChanged += new System.EventHandler( this._selWithCombo_SelectedIndexChanged );
            // 
            // MousePauseSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add( this._holdTimeLabel );
            this.Controls.Add( this._selWithCombo );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this._holdSlider );
            this.Controls.Add( this._holdLabel );
            this.Name = "MousePauseSettings";
            this.Size = new System.Drawing.Size( 458, 399 );
            (( System.ComponentModel.ISupportInitialize )( this._holdSlider ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

		}
		#endregion

	
	}
}
