using System;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
	public class ScanningSettings : AtlasSettingsControl
	{

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._scanPatternCombo = new PelteMex.WinControls.DvComboBox();
			this._numPassesCombo = new PelteMex.WinControls.DvComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this._scanSpeedSlider = new System.Windows.Forms.TrackBar();
			this._curScanSpeedLabel = new System.Windows.Forms.Label();
			this._zoomCheck = new System.Windows.Forms.CheckBox();
			this._colors = new System.Windows.Forms.ColorDialog();
			this.label3 = new System.Windows.Forms.Label();
			this._scanTypeCombo = new PelteMex.WinControls.DvComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this._scanMenuLayoutCombo = new PelteMex.WinControls.DvComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this._postPassCombo = new PelteMex.WinControls.DvComboBox();
			this._ffGridLbl = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this._ffGridSpinner = new PelteMex.WinControls.ImmediateNumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this._scanSpeedSlider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._ffGridSpinner)).BeginInit();
			this.SuspendLayout();
			// 
			// _scanPatternCombo
			// 
			this._scanPatternCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._scanPatternCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._scanPatternCombo.FormattingEnabled = true;
			this._scanPatternCombo.Location = new System.Drawing.Point(136, 120);
			this._scanPatternCombo.Name = "_scanPatternCombo";
			this._scanPatternCombo.SelectedItemValue = null;
			this._scanPatternCombo.Size = new System.Drawing.Size(163, 21);
			this._scanPatternCombo.TabIndex = 1;
			this._scanPatternCombo.SelectedIndexChanged += new System.EventHandler(this._scanPatternCombo_SelectedIndexChanged);
			// 
			// _numPassesCombo
			// 
			this._numPassesCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._numPassesCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._numPassesCombo.FormattingEnabled = true;
			this._numPassesCombo.Location = new System.Drawing.Point(136, 166);
			this._numPassesCombo.Name = "_numPassesCombo";
			this._numPassesCombo.SelectedItemValue = null;
			this._numPassesCombo.Size = new System.Drawing.Size(163, 21);
			this._numPassesCombo.TabIndex = 2;
			this._numPassesCombo.SelectedIndexChanged += new System.EventHandler(this._numPassesCombo_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(7, 124);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(123, 15);
			this.label1.TabIndex = 4;
			this.label1.Text = "Scan Pattern:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(4, 169);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 17);
			this.label2.TabIndex = 5;
			this.label2.Text = "Number of Passes:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(41, 69);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(89, 17);
			this.label5.TabIndex = 9;
			this.label5.Text = "Scan Speed:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _scanSpeedSlider
			// 
			this._scanSpeedSlider.LargeChange = 1;
			this._scanSpeedSlider.Location = new System.Drawing.Point(136, 54);
			this._scanSpeedSlider.Maximum = 300;
			this._scanSpeedSlider.Name = "_scanSpeedSlider";
			this._scanSpeedSlider.Size = new System.Drawing.Size(289, 45);
			this._scanSpeedSlider.TabIndex = 0;
			this._scanSpeedSlider.TickFrequency = 10;
			// 
			// _curScanSpeedLabel
			// 
			this._curScanSpeedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._curScanSpeedLabel.AutoSize = true;
			this._curScanSpeedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._curScanSpeedLabel.Location = new System.Drawing.Point(430, 60);
			this._curScanSpeedLabel.Name = "_curScanSpeedLabel";
			this._curScanSpeedLabel.Size = new System.Drawing.Size(29, 13);
			this._curScanSpeedLabel.TabIndex = 11;
			this._curScanSpeedLabel.Text = "label";
			this._curScanSpeedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _zoomCheck
			// 
			this._zoomCheck.AutoSize = true;
			this._zoomCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._zoomCheck.Location = new System.Drawing.Point(305, 124);
			this._zoomCheck.Name = "_zoomCheck";
			this._zoomCheck.Size = new System.Drawing.Size(53, 17);
			this._zoomCheck.TabIndex = 3;
			this._zoomCheck.Text = "Zoom";
			this._zoomCheck.UseVisualStyleBackColor = true;
			this._zoomCheck.CheckedChanged += new System.EventHandler(this._zoomCheck_CheckedChanged);
			// 
			// _colors
			// 
			this._colors.FullOpen = true;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(7, 17);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(123, 15);
			this.label3.TabIndex = 13;
			this.label3.Text = "Scan Type:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _scanTypeCombo
			// 
			this._scanTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._scanTypeCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._scanTypeCombo.FormattingEnabled = true;
			this._scanTypeCombo.Location = new System.Drawing.Point(136, 13);
			this._scanTypeCombo.Name = "_scanTypeCombo";
			this._scanTypeCombo.SelectedItemValue = null;
			this._scanTypeCombo.Size = new System.Drawing.Size(163, 21);
			this._scanTypeCombo.TabIndex = 12;
			this._scanTypeCombo.SelectedIndexChanged += new System.EventHandler(this._scanTypeCombo_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(2, 199);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(128, 17);
			this.label4.TabIndex = 15;
			this.label4.Text = "Show:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _scanMenuLayoutCombo
			// 
			this._scanMenuLayoutCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._scanMenuLayoutCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._scanMenuLayoutCombo.FormattingEnabled = true;
			this._scanMenuLayoutCombo.Location = new System.Drawing.Point(136, 196);
			this._scanMenuLayoutCombo.Name = "_scanMenuLayoutCombo";
			this._scanMenuLayoutCombo.SelectedItemValue = null;
			this._scanMenuLayoutCombo.Size = new System.Drawing.Size(163, 21);
			this._scanMenuLayoutCombo.TabIndex = 14;
			this._scanMenuLayoutCombo.SelectedIndexChanged += new System.EventHandler(this._scanMenuLayoutCombo_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(305, 171);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(35, 13);
			this.label6.TabIndex = 16;
			this.label6.Text = "Then:";
			// 
			// _postPassCombo
			// 
			this._postPassCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._postPassCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._postPassCombo.FormattingEnabled = true;
			this._postPassCombo.Location = new System.Drawing.Point(346, 165);
			this._postPassCombo.Name = "_postPassCombo";
			this._postPassCombo.SelectedItemValue = null;
			this._postPassCombo.Size = new System.Drawing.Size(106, 21);
			this._postPassCombo.TabIndex = 17;
			this._postPassCombo.SelectedIndexChanged += new System.EventHandler(this._postPassCombo_SelectedIndexChanged);
			// 
			// _ffGridLbl
			// 
			this._ffGridLbl.Location = new System.Drawing.Point(188, 245);
			this._ffGridLbl.Name = "_ffGridLbl";
			this._ffGridLbl.Size = new System.Drawing.Size(68, 18);
			this._ffGridLbl.TabIndex = 20;
			this._ffGridLbl.Text = "label5";
			this._ffGridLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(30, 235);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(102, 35);
			this.label7.TabIndex = 19;
			this.label7.Text = "Freeform Target Grid Size:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _ffGridSpinner
			// 
			this._ffGridSpinner.Location = new System.Drawing.Point(136, 243);
			this._ffGridSpinner.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
			this._ffGridSpinner.Name = "_ffGridSpinner";
			this._ffGridSpinner.Size = new System.Drawing.Size(51, 20);
			this._ffGridSpinner.TabIndex = 18;
			this._ffGridSpinner.ValueChanged += new System.EventHandler(this._ffGridSpinner_ValueChanged);
			// 
			// ScanningSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this._ffGridLbl);
			this.Controls.Add(this.label7);
			this.Controls.Add(this._ffGridSpinner);
			this.Controls.Add(this._postPassCombo);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label4);
			this.Controls.Add(this._scanMenuLayoutCombo);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._scanTypeCombo);
			this.Controls.Add(this._curScanSpeedLabel);
			this.Controls.Add(this._zoomCheck);
			this.Controls.Add(this._scanSpeedSlider);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._numPassesCombo);
			this.Controls.Add(this._scanPatternCombo);
			this.Name = "ScanningSettings";
			this.Size = new System.Drawing.Size(480, 447);
			((System.ComponentModel.ISupportInitialize)(this._scanSpeedSlider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._ffGridSpinner)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		PelteMex.Core.UnitType _curUnit;
		private System.ComponentModel.IContainer components;
		PelteMex.WinControls.DvComboBox _scanPatternCombo;
		PelteMex.WinControls.DvComboBox _numPassesCombo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TrackBar _scanSpeedSlider;
		private System.Windows.Forms.Label _curScanSpeedLabel;
		private System.Windows.Forms.CheckBox _zoomCheck;
		private System.Windows.Forms.ColorDialog _colors;
		private System.Windows.Forms.Label label3;
		PelteMex.WinControls.DvComboBox _scanTypeCombo;
		private System.Windows.Forms.Label label4;
		PelteMex.WinControls.DvComboBox _scanMenuLayoutCombo;
		private System.Windows.Forms.Label label6;
		PelteMex.WinControls.DvComboBox _postPassCombo;
		private System.Windows.Forms.Label _ffGridLbl;
		private System.Windows.Forms.Label label7;
		PelteMex.WinControls.ImmediateNumericUpDown _ffGridSpinner;

		// Set the combo box options.
		private PelteMex.WinControls.DvComboBoxItem[] _scanPatternOptions = new PelteMex.WinControls.DvComboBoxItem[] {
			new PelteMex.WinControls.DvComboBoxItem("Row/Column", PelteMex.Atom.InputMethodScanning.ScanPattern.RowColumn),
			new PelteMex.WinControls.DvComboBoxItem("Column/Row", PelteMex.Atom.InputMethodScanning.ScanPattern.ColumnRow),
			new PelteMex.WinControls.DvComboBoxItem("Linear", PelteMex.Atom.InputMethodScanning.ScanPattern.Linear) };
		private PelteMex.WinControls.DvComboBoxItem[] _scanPassesOptions = new PelteMex.WinControls.DvComboBoxItem[] {
					new PelteMex.WinControls.DvComboBoxItem("Infinite", 0),
					new PelteMex.WinControls.DvComboBoxItem("One", 1),
					new PelteMex.WinControls.DvComboBoxItem("Two", 2),
					new PelteMex.WinControls.DvComboBoxItem("Three", 3),
					new PelteMex.WinControls.DvComboBoxItem("Four", 4) };
		private PelteMex.WinControls.DvComboBoxItem[] _postPassOptions = new PelteMex.WinControls.DvComboBoxItem[] {
			new PelteMex.WinControls.DvComboBoxItem("Back One Level", PelteMex.Atom.InputMethodScanning.ScanAction.Up),
			new PelteMex.WinControls.DvComboBoxItem("Reset", PelteMex.Atom.InputMethodScanning.ScanAction.Reset)};
		private PelteMex.WinControls.DvComboBoxItem[] _scanTypeOptions = new PelteMex.WinControls.DvComboBoxItem[] {
			new PelteMex.WinControls.DvComboBoxItem("Autoscan", PelteMex.Atom.InputMethodScanning.ScanType.Autoscan),
			new PelteMex.WinControls.DvComboBoxItem("2 Switch", PelteMex.Atom.InputMethodScanning.ScanType.TwoSwitch)};
		private PelteMex.WinControls.DvComboBoxItem[] _scanMenuLayoutOptions = new PelteMex.WinControls.DvComboBoxItem[] {
			new PelteMex.WinControls.DvComboBoxItem("None", PelteMex.Atom.InputMethodScanning.ScanMenuLayout.None),
			new PelteMex.WinControls.DvComboBoxItem("Back Button", PelteMex.Atom.InputMethodScanning.ScanMenuLayout.Up),
			new PelteMex.WinControls.DvComboBoxItem("Reset Button", PelteMex.Atom.InputMethodScanning.ScanMenuLayout.Reset),
			new PelteMex.WinControls.DvComboBoxItem("Both", PelteMex.Atom.InputMethodScanning.ScanMenuLayout.Both)};

		public ScanningSettings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			ParentDepency = true;

			_scanSpeedSlider.ValueChanged += new EventHandler(_scanSpeedSlider_ValueChanged);
		}

		protected override void OnLoadSettings()
		{
			_curUnit = Owner.AppManager.SettingsCache.UnitType;
			_zoomCheck.Checked = LWData.LWDataManager.Settings.GetBoolean("ScanningZoom", false);

			PelteMex.Atom.InputMethodScanning.ScanType scanType = (PelteMex.Atom.InputMethodScanning.ScanType) LWDataManager.Settings.GetInteger( "ScanType", 0 );
			int i = 0;
			foreach (PelteMex.WinControls.DvComboBoxItem item in _scanTypeOptions)
			{
				PelteMex.Atom.InputMethodScanning.ScanType type = (PelteMex.Atom.InputMethodScanning.ScanType) item.Value;
				int index = _scanTypeCombo.AddItem(item);
				if (type == scanType)
					i = index;
			}
			_scanTypeCombo.SelectedIndex = i;

			PelteMex.Atom.InputMethodScanning.ScanPattern scanPattern = (PelteMex.Atom.InputMethodScanning.ScanPattern) LWDataManager.Settings.GetInteger( "ScanningPattern", 0 );
			i = 0;
			foreach (PelteMex.WinControls.DvComboBoxItem item in _scanPatternOptions)
			{
				PelteMex.Atom.InputMethodScanning.ScanPattern pattern = (PelteMex.Atom.InputMethodScanning.ScanPattern) item.Value;
				int index = _scanPatternCombo.AddItem(item);
				if (pattern == scanPattern)
					i = index;
			}
			_scanPatternCombo.SelectedIndex = i;

			int numPasses = LWDataManager.Settings.GetInteger("ScanningNumPasses", 2);
			i = 0;
			foreach (PelteMex.WinControls.DvComboBoxItem item in _scanPassesOptions)
			{
				int passes = (int)item.Value;
				int index = _numPassesCombo.AddItem(item);
				if (passes == numPasses)
					i = index;
			}
			_numPassesCombo.SelectedIndex = i;

			PelteMex.Atom.InputMethodScanning.ScanMenuLayout layout = (PelteMex.Atom.InputMethodScanning.ScanMenuLayout)LWDataManager.Settings.GetInteger("ScanningMenuLayout", (int)PelteMex.Atom.InputMethodScanning.ScanMenuLayout.Up);
			i = 0;
			foreach (PelteMex.WinControls.DvComboBoxItem item in _scanMenuLayoutOptions)
			{
				PelteMex.Atom.InputMethodScanning.ScanMenuLayout t = (PelteMex.Atom.InputMethodScanning.ScanMenuLayout) item.Value;
				int index = _scanMenuLayoutCombo.AddItem(item);
				if (t == layout)
					i = index;
			}
			_scanMenuLayoutCombo.SelectedIndex = i;

			PelteMex.Atom.InputMethodScanning.ScanAction passAction =
				(PelteMex.Atom.InputMethodScanning.ScanAction) LWDataManager.Settings.GetInteger("ScanningPostPassAction", (int) PelteMex.Atom.InputMethodScanning.ScanAction.Up);
			i = 0;
			foreach ( PelteMex.WinControls.DvComboBoxItem item in _postPassOptions )
			{
				PelteMex.Atom.InputMethodScanning.ScanAction t = (PelteMex.Atom.InputMethodScanning.ScanAction) item.Value;
				int index = _postPassCombo.AddItem(item);
				if (t == passAction)
					i = index;
			}
			_postPassCombo.SelectedIndex = i;


			i = LWDataManager.Settings.GetInteger("ScanningSpeedMSec", 1500) / 100;
			if (i < _scanSpeedSlider.Minimum || i > _scanSpeedSlider.Maximum)
				i = 15;
			_scanSpeedSlider.Value = i;
			_scanSpeedSlider_ValueChanged(this, new EventArgs());

			SetupSpinCtrl(_ffGridSpinner, 10, 500, Owner.AppManager.SettingsCache.FreeformDropGridSize);
			SetSpinCtrlUnit(_ffGridSpinner, _ffGridLbl, PelteMex.Core.UnitType.Points, _curUnit);

			OnScanTypeChanged(scanType);
		}

		protected override void OnSaveSettings()
		{
			LWData.LWDataManager.Settings.SetBoolean("ScanningZoom", _zoomCheck.Checked);

			PelteMex.Atom.InputMethodScanning.ScanType scanType = (PelteMex.Atom.InputMethodScanning.ScanType) ((_scanTypeCombo.SelectedItem as PelteMex.WinControls.DvComboBoxItem).Value);
			LWDataManager.Settings.SetInteger("ScanType", (int)scanType);

			PelteMex.Atom.InputMethodScanning.ScanPattern scanPattern = (PelteMex.Atom.InputMethodScanning.ScanPattern) ((_scanPatternCombo.SelectedItem as PelteMex.WinControls.DvComboBoxItem).Value);
			LWDataManager.Settings.SetInteger("ScanningPattern", (int)scanPattern);

			PelteMex.Atom.InputMethodScanning.ScanMenuLayout layout = (PelteMex.Atom.InputMethodScanning.ScanMenuLayout) ((_scanMenuLayoutCombo.SelectedItem as PelteMex.WinControls.DvComboBoxItem).Value);
			LWDataManager.Settings.SetInteger("ScanningMenuLayout", (int)layout);

			int numPasses = (int)((_numPassesCombo.SelectedItem as PelteMex.WinControls.DvComboBoxItem).Value);
			LWDataManager.Settings.SetInteger("ScanningNumPasses", numPasses);

			PelteMex.Atom.InputMethodScanning.ScanAction passAction = (PelteMex.Atom.InputMethodScanning.ScanAction)((_postPassCombo.SelectedItem as PelteMex.WinControls.DvComboBoxItem).Value);
			LWDataManager.Settings.SetInteger("ScanningPostPassAction", (int)passAction);

			LWDataManager.Settings.SetInteger("ScanningSpeedMSec", _scanSpeedSlider.Value * 100);

			Owner.AppManager.SettingsCache.FreeformDropGridSize = (int) (GetSpinCtrlVal(_ffGridSpinner, _curUnit, PelteMex.Core.UnitType.Points) + 0.5);
		}

		private void OnScanTypeChanged(PelteMex.Atom.InputMethodScanning.ScanType newScanType)
		{
			bool check = true;
			switch( newScanType )
			{
				case PelteMex.Atom.InputMethodScanning.ScanType.Autoscan:
					check = true;
					break;
				default:
					check = false;
					break;
			}
			_curScanSpeedLabel.Enabled = check;
			_scanSpeedSlider.Enabled = check;
		}

		#region Events

		private void _scanSpeedSlider_ValueChanged(object sender, EventArgs e)
		{
			MarkDirty();

			// Update the UI label.
			float secsPerStep = (float) _scanSpeedSlider.Value / 10f;
			string curSpeed = String.Format("({0:F1} Sec)", secsPerStep);
			_curScanSpeedLabel.Text = curSpeed;
		}

		private void _scanTypeCombo_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			PelteMex.WinControls.DvComboBoxItem item = _scanTypeCombo.SelectedItem as PelteMex.WinControls.DvComboBoxItem;
			OnScanTypeChanged( (PelteMex.Atom.InputMethodScanning.ScanType) item.Value );

			MarkDirty();
		}

		private void _scanPatternCombo_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			MarkDirty();
		}

		private void _numPassesCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MarkDirty();
		}

		private void _switch1Combo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MarkDirty();
		}

		private void _zoomCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			MarkDirty();
		}

		private void _upALevelCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			MarkDirty();
		}

		private void _scanMenuLayoutCombo_SelectedIndexChanged( object sender, EventArgs e )
		{
			MarkDirty();
		}

		private void _postPassCombo_SelectedIndexChanged( object sender, EventArgs e )
		{
			MarkDirty();
		}

		private void _ffGridSpinner_ValueChanged( object sender, System.EventArgs e )
		{
			MarkDirty();
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
