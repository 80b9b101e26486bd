/*
 * Shows three symbol and button options as check boxes, copying them from the shared settings
 * cache on load and back on save. Each check box change and the Clear Usage click marks the panel
 * dirty and sets _invalidate, and the click also sets _clearUsage. OnSaveSettings reads those two
 * flags after it writes the cache. It clears stored usage data when _clearUsage is set and
 * repaints the current page of the app window when _invalidate is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Panel for symbol animation and button usage options; usage clearing waits until OK.
    /// </summary>
    public class ButtonSettings : AtlasSettingsControl
    {
        /// <summary>
        /// InitializeComponent never assigns this container, so Dispose finds it null unless
        /// something else fills it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private CheckBox _animateChk;
        private CheckBox _recordUsageChk;
        private CheckBox _displayUsageChk;
        private Button _clearUsageBtn;
        private Label _usageClearedLbl;
        /// <summary>
        /// Clearing is held back until OnSaveSettings, so Cancel leaves usage data unchanged.
        /// </summary>
        private bool _clearUsage = false;
        /// <summary>
        /// Set by any change here, so the current page repaints after save.
        /// </summary>
        private bool _invalidate = false;

        /*-----------------------------------------------------------------------------*/
        public ButtonSettings()
        {
            InitializeComponent();
        }

        /*-----------------------------------------------------------------------------*/
        protected override void OnLoadSettings()
        {
            // Each check box mirrors one boolean of the settings cache.
            _animateChk.Checked = Owner.AppManager.SettingsCache.DoSymbolAnimation;
            _recordUsageChk.Checked = Owner.AppManager.SettingsCache.RecordButtonUsage;
            _displayUsageChk.Checked = Owner.AppManager.SettingsCache.DisplayButtonUsage;
        }

        /*-----------------------------------------------------------------------------*/
        protected override void OnSaveSettings()
        {
            // All three values are written back on every save, whether or not the user changed
            // them.
            Owner.AppManager.SettingsCache.DoSymbolAnimation = _animateChk.Checked;
            Owner.AppManager.SettingsCache.RecordButtonUsage = _recordUsageChk.Checked;
            Owner.AppManager.SettingsCache.DisplayButtonUsage = _displayUsageChk.Checked;

            // The clear requested by the button runs here, after the check box values are stored.
            if (_clearUsage)
                LWDataManager.Usage.Clear();

            // The page is repainted only when something on this panel changed, so an unchanged
            // save leaves it alone.
            if (_invalidate)
                InvalidateTopPage();
        }

        /*-----------------------------------------------------------------------------*/
        private void _animateChk_CheckedChanged(object sender, EventArgs e)
        {
            // Every handler on this panel takes the same two steps: flag the dialog as changed,
            // then request the repaint on save.
            MarkDirty();
            _invalidate = true;
        }

        /*-----------------------------------------------------------------------------*/
        private void _recordUsageChk_CheckedChanged(object sender, EventArgs e)
        {
            MarkDirty();
            _invalidate = true;
        }

        /*-----------------------------------------------------------------------------*/
        private void _displayUsageChk_CheckedChanged(object sender, EventArgs e)
        {
            MarkDirty();
            _invalidate = true;
        }

        /*-----------------------------------------------------------------------------*/
        private void _clearUsageBtn_Click(object sender, EventArgs e)
        {
            MarkDirty();
            // The label gives feedback at once, even though the data is only cleared in
            // OnSaveSettings.
            _usageClearedLbl.Visible = true;
            _clearUsage = true;
            _invalidate = true;
        }

        /*-----------------------------------------------------------------------------*/
        private void InvalidateTopPage()
        {
            // With no current window there is no page to repaint, so the call is skipped.
            AppWindow mainAppWindow = Owner.AppManager.AppUI.CurrentWindow;
            if (mainAppWindow != null)
                mainAppWindow.MainWindow.CurrentPage.Invalidate();
        }

        /*-----------------------------------------------------------------------------*/
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose (disposing true), not from
            // a finalizer, before the base control cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this._animateChk = new System.Windows.Forms.CheckBox();
            this._recordUsageChk = new System.Windows.Forms.CheckBox();
            this._displayUsageChk = new System.Windows.Forms.CheckBox();
            this._clearUsageBtn = new System.Windows.Forms.Button();
            this._usageClearedLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _animateChk
            // 
            this._animateChk.AutoSize = true;
            this._animateChk.Location = new System.Drawing.Point(15, 3);
            this._animateChk.Name = "_animateChk";
            this._animateChk.Size = new System.Drawing.Size(72, 17);
            this._animateChk.TabIndex = 0;
            this._animateChk.Text = "Animation";
            this._animateChk.UseVisualStyleBackColor = true;
            this._animateChk.CheckedChanged += new System.EventHandler(this._animateChk_CheckedChanged);
            // 
            // _recordUsageChk
            // 
            this._recordUsageChk.AutoSize = true;
            this._recordUsageChk.Location = new System.Drawing.Point(15, 26);
            this._recordUsageChk.Name = "_recordUsageChk";
            this._recordUsageChk.Size = new System.Drawing.Size(95, 17);
            this._recordUsageChk.TabIndex = 1;
            this._recordUsageChk.Text = "Record Usage";
            this._recordUsageChk.UseVisualStyleBackColor = true;
            this._recordUsageChk.CheckedChanged += new System.EventHandler(this._recordUsageChk_CheckedChanged);
            // 
            // _displayUsageChk
            // 
            this._displayUsageChk.AutoSize = true;
            this._displayUsageChk.Location = new System.Drawing.Point(16, 49);
            this._displayUsageChk.Name = "_displayUsageChk";
            this._displayUsageChk.Size = new System.Drawing.Size(94, 17);
            this._displayUsageChk.TabIndex = 2;
            this._displayUsageChk.Text = "Display Usage";
            this._displayUsageChk.UseVisualStyleBackColor = true;
            this._displayUsageChk.CheckedChanged += new System.EventHandler(this._displayUsageChk_CheckedChanged);
            // 
            // _clearUsageBtn
            // 
            this._clearUsageBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._clearUsageBtn.Location = new System.Drawing.Point(16, 76);
            this._clearUsageBtn.Name = "_clearUsageBtn";
            this._clearUsageBtn.Size = new System.Drawing.Size(88, 23);
            this._clearUsageBtn.TabIndex = 3;
            this._clearUsageBtn.Text = "Clear Usage";
            this._clearUsageBtn.UseVisualStyleBackColor = true;
            this._clearUsageBtn.Click += new System.EventHandler(this._clearUsageBtn_Click);
            // 
            // _usageClearedLbl
            // 
            this._usageClearedLbl.AutoSize = true;
            this._usageClearedLbl.Location = new System.Drawing.Point(13, 102);
            this._usageClearedLbl.Name = "_usageClearedLbl";
            this._usageClearedLbl.Size = new System.Drawing.Size(77, 13);
            this._usageClearedLbl.TabIndex = 4;
            this._usageClearedLbl.Text = "Usage Cleared";
            this._usageClearedLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._usageClearedLbl.Visible = false;
            // 
            // ButtonSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._usageClearedLbl);
            this.Controls.Add(this._clearUsageBtn);
            this.Controls.Add(this._displayUsageChk);
            this.Controls.Add(this._recordUsageChk);
            this.Controls.Add(this._animateChk);
            this.Name = "ButtonSettings";
            this.Size = new System.Drawing.Size(403, 367);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
