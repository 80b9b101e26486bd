/*
 * Shows a settings page where the user edits interface options and writes them back when saved.
 * OnLoadSettings reads values from the application's settings cache and design manager into combo
 * boxes, check boxes and two spinners. It then converts the spinners from pixels into the saved
 * display unit. _curUnit is the state shared across the class: it always names the unit the
 * spinners currently show. The unit combo's handler updates it and reconverts both spinners, and
 * OnSaveSettings converts the spinner values back to pixels. Every change handler marks the page
 * dirty only when Loading is false, so filling the controls is not counted as a user edit.
 */
using System;
using System.ComponentModel;
using PelteMex.Core;
using PelteMex.Atlas;

namespace PelteMex.Dialogs
{
	public class InterfaceSettings : AtlasSettingsControl
	{
		public InterfaceSettings()
		{
            InitializeComponent();
        }

		#region AtlasSettingsControl Members

        protected override void OnLoadSettings()
        {
            // _curUnit is set before the combo is filled, so when selecting the saved unit fires
            // _unitCombo_SelectedIndexChanged, prevUnit and the new unit are equal.
            _curUnit = Owner.AppManager.SettingsCache.UnitType;
            // Enum.GetValues yields every UnitType value, and each one is added as the item
            // itself, so the unit handler can cast SelectedItem straight back to UnitType; if no
            // value equals the saved unit, the combo is left with no selection.
            foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
            {
                int index = _unitCombo.Items.Add(type);
                if (type == _curUnit)
                    _unitCombo.SelectedIndex = index;
            }
            // The stored value is cast straight to AppStartupAction, so the setting must hold that
            // enum type; OpenConnect is the default when none is saved.
            Atlas.Atlas.AppStartupAction startupAction = (Atlas.Atlas.AppStartupAction) Owner.AppManager.SettingsCache.GetSetting("AppStartAction", Atlas.Atlas.AppStartupAction.OpenConnect);
            // Each AddItem pairs the shown text with its enum value, and OnSaveSettings reads that
            // value back through SelectedItemValue rather than through the text or the index.
            _onStartupCombo.AddItem("Open Dashboard", Atlas.Atlas.AppStartupAction.OpenConnect);
            _onStartupCombo.AddItem("Open Last Project", Atlas.Atlas.AppStartupAction.OpenLastProject);
            _onStartupCombo.AddItem("Open Designer", Atlas.Atlas.AppStartupAction.OpenDesigner);
            // Selecting by the enum's integer value only works while the three AddItem calls stay
            // in the same order as the enum's numeric values; reordering them selects the wrong
            // entry.
            _onStartupCombo.SelectedIndex = (int) startupAction;

            _hoverStateCheck.Checked = Owner.AppManager.SettingsCache.ShowHoverState;
            _scaleCheck.Checked = Owner.AppManager.SettingsCache.ScalePagesToFit;
            _showPageTabs.Checked = Owner.AppManager.SettingsCache.ShowPageTabControl;
            // Grid visibility and snapping come from DesignManager rather than the settings cache,
            // and OnSaveSettings writes them back to the same place.
            _showGridChk.Checked = Owner.AppManager.DesignManager.GridVisible;
            _snapGridChk.Checked = Owner.AppManager.DesignManager.GridSnap;
            _showRulersChk.Checked = Owner.AppManager.SettingsCache.ShowRulers;

            // Grid spacing ranges from 1 to 300 while spray spacing may be 0, so spray spacing can
            // be turned off but grid size cannot.
            SetupSpinCtrl(_gridSpaceSpinner, 1, 300, Owner.AppManager.DesignManager.GridSize);
            SetupSpinCtrl(_spraySpinner, 0, 360, Owner.AppManager.DesignManager.SprayToolSpacingX);

            // SetupSpinCtrl is given pixel values from DesignManager, so the spinners are
            // converted from Pixel into the saved display unit once, after both are set up.
            SetSpinnerUnit(UnitType.Pixels, _curUnit);
        }

        protected override void OnSaveSettings()
        {
            // The value is cast to AppStartupAction before it is stored, so the setting holds the
            // enum type that OnLoadSettings casts back when it reads it.
            Owner.AppManager.SettingsCache.SetSetting("AppStartAction", (Atlas.Atlas.AppStartupAction) _onStartupCombo.SelectedItemValue);
            Owner.AppManager.SettingsCache.ShowHoverState = _hoverStateCheck.Checked;
            // The saved unit is _curUnit rather than the combo, because the unit handler keeps the
            // two equal and _curUnit is also the unit the spinners are read in below.
            Owner.AppManager.SettingsCache.UnitType = _curUnit;
            Owner.AppManager.SettingsCache.ScalePagesToFit = _scaleCheck.Checked;
            Owner.AppManager.SettingsCache.ShowPageTabControl = _showPageTabs.Checked;

            // Unlike the other options, these two flags go straight to DesignManager, matching
            // where OnLoadSettings read them.
            Owner.AppManager.DesignManager.GridVisible = _showGridChk.Checked;
            Owner.AppManager.DesignManager.GridSnap = _snapGridChk.Checked;
            Owner.AppManager.SettingsCache.ShowRulers = _showRulersChk.Checked;

            // The spinner holds the value in the display unit, so it is converted back to pixels
            // and rounded half up, e.g. 12.6 px becomes 13 and 12.4 px becomes 12.
            int sprayVal = (int) (GetSpinCtrlVal(_spraySpinner, _curUnit, UnitType.Pixels) + .5);
            Owner.AppManager.DesignManager.SprayToolSpacingX = sprayVal;
            // Spray spacing is one setting in the UI, so X and Y always get the same value.
            Owner.AppManager.DesignManager.SprayToolSpacingY = sprayVal;

            // Grid size is saved in pixels, rounded like spray spacing; the spinner minimum of 1
            // keeps it from being zero.
            Owner.AppManager.DesignManager.GridSize = (int) (GetSpinCtrlVal(_gridSpaceSpinner, _curUnit, UnitType.Pixels) + .5);
        }

        /// <summary>
        /// Disposal of the components container only happens on explicit disposal; the null check
        /// covers a page whose container was never created.
        /// </summary>
        protected override void Dispose(bool disposing)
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

        /// <summary>
        /// BeginInit and EndInit wrap the spinner setup so that Minimum, Maximum and Value are
        /// applied together. SuspendLayout and ResumeLayout hold back layout until all controls are
        /// added. Each control's change event is wired here to its handler, so a control left out
        /// of this method never marks the page dirty.
        /// </summary>
        private void InitializeComponent()
        {
            this._unitCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._hoverStateCheck = new System.Windows.Forms.CheckBox();
            this._scaleCheck = new System.Windows.Forms.CheckBox();
            this._showPageTabs = new System.Windows.Forms.CheckBox();
            this._showGridChk = new System.Windows.Forms.CheckBox();
            this._snapGridChk = new System.Windows.Forms.CheckBox();
            this._showRulersChk = new System.Windows.Forms.CheckBox();
            this._spraySpinner = new PelteMex.WinControls.ImmediateNumericUpDown();
            this._gridSpaceSpinner = new PelteMex.WinControls.ImmediateNumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._spraySpaceLbl = new System.Windows.Forms.Label();
            this._gridSpaceLbl = new System.Windows.Forms.Label();
            this._onStartupCombo = new PelteMex.WinControls.DvComboBox();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._spraySpinner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridSpaceSpinner)).BeginInit();
            this.SuspendLayout();
            // 
            // _unitCombo
            // 
            this._unitCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._unitCombo.FormattingEnabled = true;
            this._unitCombo.Location = new System.Drawing.Point(115, 33);
            this._unitCombo.Name = "_unitCombo";
            this._unitCombo.Size = new System.Drawing.Size(146, 21);
            this._unitCombo.TabIndex = 2;
            this._unitCombo.SelectedIndexChanged += new System.EventHandler(this._unitCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(106, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Display Units:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _hoverStateCheck
            // 
            this._hoverStateCheck.AutoSize = true;
            this._hoverStateCheck.Location = new System.Drawing.Point(182, 185);
            this._hoverStateCheck.Name = "_hoverStateCheck";
            this._hoverStateCheck.Size = new System.Drawing.Size(109, 17);
            this._hoverStateCheck.TabIndex = 10;
            this._hoverStateCheck.Text = "Show hover state";
            this._hoverStateCheck.UseVisualStyleBackColor = true;
            this._hoverStateCheck.CheckedChanged += new System.EventHandler(this._hoverStateCheck_CheckedChanged);
            // 
            // _scaleCheck
            // 
            this._scaleCheck.AutoSize = true;
            this._scaleCheck.Location = new System.Drawing.Point(6, 185);
            this._scaleCheck.Name = "_scaleCheck";
            this._scaleCheck.Size = new System.Drawing.Size(127, 17);
            this._scaleCheck.TabIndex = 6;
            this._scaleCheck.Text = "Scale pages on open";
            this._scaleCheck.UseVisualStyleBackColor = true;
            this._scaleCheck.CheckedChanged += new System.EventHandler(this._scaleCheck_CheckedChanged);
            // 
            // _showPageTabs
            // 
            this._showPageTabs.AutoSize = true;
            this._showPageTabs.Location = new System.Drawing.Point(6, 160);
            this._showPageTabs.Name = "_showPageTabs";
            this._showPageTabs.Size = new System.Drawing.Size(135, 17);
            this._showPageTabs.TabIndex = 5;
            this._showPageTabs.Text = "Open pages using tabs";
            this._showPageTabs.UseVisualStyleBackColor = true;
            this._showPageTabs.CheckedChanged += new System.EventHandler(this._showPageTabs_CheckedChanged);
            // 
            // _showGridChk
            // 
            this._showGridChk.AutoSize = true;
            this._showGridChk.Location = new System.Drawing.Point(182, 137);
            this._showGridChk.Name = "_showGridChk";
            this._showGridChk.Size = new System.Drawing.Size(73, 17);
            this._showGridChk.TabIndex = 7;
            this._showGridChk.Text = "Show grid";
            this._showGridChk.UseVisualStyleBackColor = true;
            this._showGridChk.CheckedChanged += new System.EventHandler(this._showGridChk_CheckedChanged);
            // 
            // _snapGridChk
            // 
            this._snapGridChk.AutoSize = true;
            this._snapGridChk.Location = new System.Drawing.Point(6, 137);
            this._snapGridChk.Name = "_snapGridChk";
            this._snapGridChk.Size = new System.Drawing.Size(83, 17);
            this._snapGridChk.TabIndex = 8;
            this._snapGridChk.Text = "Snap to grid";
            this._snapGridChk.UseVisualStyleBackColor = true;
            this._snapGridChk.CheckedChanged += new System.EventHandler(this._snapGridChk_CheckedChanged);
            // 
            // _showRulersChk
            // 
            this._showRulersChk.AutoSize = true;
            this._showRulersChk.Location = new System.Drawing.Point(182, 160);
            this._showRulersChk.Name = "_showRulersChk";
            this._showRulersChk.Size = new System.Drawing.Size(81, 17);
            this._showRulersChk.TabIndex = 9;
            this._showRulersChk.Text = "Show rulers";
            this._showRulersChk.UseVisualStyleBackColor = true;
            this._showRulersChk.CheckedChanged += new System.EventHandler(this._showRulersChk_CheckedChanged);
            // 
            // _spraySpinner
            // 
            this._spraySpinner.Location = new System.Drawing.Point(116, 61);
            this._spraySpinner.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this._spraySpinner.Name = "_spraySpinner";
            this._spraySpinner.Size = new System.Drawing.Size(51, 20);
            this._spraySpinner.TabIndex = 3;
            this._spraySpinner.ValueChanged += new System.EventHandler(this._spraySpinner_ValueChanged);
            // 
            // _gridSpaceSpinner
            // 
            this._gridSpaceSpinner.Location = new System.Drawing.Point(115, 88);
            this._gridSpaceSpinner.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this._gridSpaceSpinner.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._gridSpaceSpinner.Name = "_gridSpaceSpinner";
            this._gridSpaceSpinner.Size = new System.Drawing.Size(51, 20);
            this._gridSpaceSpinner.TabIndex = 4;
            this._gridSpaceSpinner.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._gridSpaceSpinner.ValueChanged += new System.EventHandler(this._gridSpaceSpinner_ValueChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(112, 18);
            this.label3.TabIndex = 14;
            this.label3.Text = "Spray Spacing:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(0, 90);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(109, 18);
            this.label4.TabIndex = 15;
            this.label4.Text = "Grid Spacing:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _spraySpaceLbl
            // 
            this._spraySpaceLbl.Location = new System.Drawing.Point(168, 63);
            this._spraySpaceLbl.Name = "_spraySpaceLbl";
            this._spraySpaceLbl.Size = new System.Drawing.Size(68, 18);
            this._spraySpaceLbl.TabIndex = 16;
            this._spraySpaceLbl.Text = "label5";
            this._spraySpaceLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _gridSpaceLbl
            // 
            this._gridSpaceLbl.Location = new System.Drawing.Point(168, 90);
            this._gridSpaceLbl.Name = "_gridSpaceLbl";
            this._gridSpaceLbl.Size = new System.Drawing.Size(68, 18);
            this._gridSpaceLbl.TabIndex = 17;
            this._gridSpaceLbl.Text = "label6";
            this._gridSpaceLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _onStartupCombo
            // 
            this._onStartupCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._onStartupCombo.FormattingEnabled = true;
            this._onStartupCombo.Location = new System.Drawing.Point(115, 6);
            this._onStartupCombo.Name = "_onStartupCombo";
            this._onStartupCombo.SelectedItemValue = null;
            this._onStartupCombo.Size = new System.Drawing.Size(146, 21);
            this._onStartupCombo.TabIndex = 0;
            this._onStartupCombo.SelectedIndexChanged += new System.EventHandler(this._onStartupCombo_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(110, 20);
            this.label5.TabIndex = 18;
            this.label5.Text = "On Startup:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InterfaceSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._onStartupCombo);
            this.Controls.Add(this.label5);
            this.Controls.Add(this._gridSpaceLbl);
            this.Controls.Add(this._spraySpaceLbl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._gridSpaceSpinner);
            this.Controls.Add(this._spraySpinner);
            this.Controls.Add(this._showRulersChk);
            this.Controls.Add(this._snapGridChk);
            this.Controls.Add(this._showGridChk);
            this.Controls.Add(this._showPageTabs);
            this.Controls.Add(this._scaleCheck);
            this.Controls.Add(this._hoverStateCheck);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._unitCombo);
            this.Name = "InterfaceSettings";
            this.Size = new System.Drawing.Size(377, 367);
            ((System.ComponentModel.ISupportInitialize)(this._spraySpinner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridSpaceSpinner)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        /// <summary>
        /// Converts both spinners and their unit labels from prevUnit to newUnit; callers must pass
        /// the unit the spinners currently show.
        /// </summary>
        private void SetSpinnerUnit(UnitType prevUnit, UnitType newUnit)
        {
            // Both spinners get the same prevUnit and newUnit pair, so they always show the same
            // unit, and the order of these two calls does not affect the result.
            SetSpinCtrlUnit(_gridSpaceSpinner, _gridSpaceLbl, prevUnit, newUnit);
            SetSpinCtrlUnit(_spraySpinner, _spraySpaceLbl, prevUnit, newUnit);
        }

		#endregion

        /// <summary>
        /// The handler runs during OnLoadSettings as well as on user changes, which is why it both
        /// checks Loading and tolerates prevUnit equal to the new unit.
        /// </summary>
        private void _unitCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes raised while Loading come from filling the controls, not from the user, so
            // they must not mark the page modified.
            if (!Loading)
                MarkDirty();
            // The previous unit must be read before _curUnit is overwritten, or the spinner values
            // would be converted from the wrong unit.
            UnitType prevUnit = _curUnit;
            // SelectedItem is the boxed UnitType added in OnLoadSettings, so the cast holds as
            // long as the combo is filled only there.
            _curUnit = (UnitType) _unitCombo.SelectedItem;
            // Suppose the user switches from Pixels to another unit: prevUnit is Pixels and
            // _curUnit is the new unit, so the spinners hold pixel values and are converted into
            // the new one.
            SetSpinnerUnit(prevUnit, _curUnit);
        }

        /// <summary>
        /// This and the handlers below follow the same rule: a change marks the page dirty unless
        /// it comes from loading.
        /// </summary>
        private void _hoverStateCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _projectStart_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _scaleCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _runModeScaleCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _showPageTabs_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _displayQCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _showGridChk_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _snapGridChk_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _showRulersChk_CheckedChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _spraySpinner_ValueChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _gridSpaceSpinner_ValueChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _printMarginSpinner_ValueChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private void _onStartupCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!Loading)
                MarkDirty();
        }

        private System.Windows.Forms.ComboBox _unitCombo;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// _curUnit is set in OnLoadSettings, replaced on each unit selection and saved in
        /// OnSaveSettings; it must match what the spinners show, or GetSpinCtrlVal converts from
        /// the wrong unit.
        /// </summary>
        private PelteMex.Core.UnitType _curUnit;
        private System.Windows.Forms.CheckBox _hoverStateCheck;
        private System.Windows.Forms.CheckBox _scaleCheck;
        private System.Windows.Forms.CheckBox _showPageTabs;
        private System.Windows.Forms.CheckBox _showGridChk;
        private System.Windows.Forms.CheckBox _snapGridChk;
        private System.Windows.Forms.CheckBox _showRulersChk;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The spinners hold values in the current display unit, not in pixels; pixels exist only
        /// at load and save time.
        /// </summary>
        private PelteMex.WinControls.ImmediateNumericUpDown _spraySpinner;
        private PelteMex.WinControls.ImmediateNumericUpDown _gridSpaceSpinner;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label _spraySpaceLbl;
        private System.Windows.Forms.Label _gridSpaceLbl;
        private PelteMex.WinControls.DvComboBox _onStartupCombo;
        private System.Windows.Forms.Label label5;
    }
}
