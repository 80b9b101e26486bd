/*
 * Settings page with two check boxes for word prediction: whether symbols appear with predictions,
 * and whether a word is predicted only once. Both values are read from and written to the owner's
 * AppManager.SettingsCache under the keys PredictSymbols and PredictOnlyOnce, and a change to
 * either box marks the page dirty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
    public class PredictionSettings : AtlasSettingsControl
    {
        public PredictionSettings()
        {
            this.InitializeComponent();
        }

        protected override void OnLoadSettings()
        {
            base.OnLoadSettings();

            // GetSetting returns an object that is cast to bool, with true and false passed
            // alongside the keys as their defaults.
            this._predictSymbolsChk.Checked = (bool)this.Owner.AppManager.SettingsCache.GetSetting("PredictSymbols", true);
            this._predictOnceChk.Checked = (bool)this.Owner.AppManager.SettingsCache.GetSetting("PredictOnlyOnce", false);
        }

        protected override void OnSaveSettings()
        {
            base.OnSaveSettings();

            // Checked states are stored as bools, matching the casts on load.
            this.Owner.AppManager.SettingsCache.SetSetting("PredictSymbols", this._predictSymbolsChk.Checked);
            this.Owner.AppManager.SettingsCache.SetSetting("PredictOnlyOnce", this._predictOnceChk.Checked);
        }

        /// <summary>
        /// Also runs when load sets Checked to a different value, since CheckedChanged fires on any
        /// change.
        /// </summary>
        private void _predictSymbolsChk_CheckedChanged(object sender, EventArgs e)
        {
            this.MarkDirty();
        }

        private void _predictOnceChk_CheckedChanged(object sender, EventArgs e)
        {
            this.MarkDirty();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region " Windows Form Designer generated code "

        private Container components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._predictSymbolsChk = new System.Windows.Forms.CheckBox();
            this._predictOnceChk = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _predictSymbolsChk
            // 
            this._predictSymbolsChk.AutoSize = true;
            this._predictSymbolsChk.Location = new System.Drawing.Point(15, 3);
            this._predictSymbolsChk.Name = "_predictSymbolsChk";
            this._predictSymbolsChk.Size = new System.Drawing.Size(172, 17);
            this._predictSymbolsChk.TabIndex = 0;
            this._predictSymbolsChk.Text = "Show Symbols with Predictions";
            this._predictSymbolsChk.UseVisualStyleBackColor = true;
            this._predictSymbolsChk.CheckedChanged += new System.EventHandler(this._predictSymbolsChk_CheckedChanged);
            // 
            // _predictOnceChk
            // 
            this._predictOnceChk.AutoSize = true;
            this._predictOnceChk.Location = new System.Drawing.Point(15, 26);
            this._predictOnceChk.Name = "_predictOnceChk";
            this._predictOnceChk.Size = new System.Drawing.Size(146, 17);
            this._predictOnceChk.TabIndex = 1;
            this._predictOnceChk.Text = "Predict Words Only Once";
            this._predictOnceChk.UseVisualStyleBackColor = true;
            this._predictOnceChk.CheckedChanged += new System.EventHandler(this._predictOnceChk_CheckedChanged);
            // 
            // PredictionSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._predictOnceChk);
            this.Controls.Add(this._predictSymbolsChk);
            this.Name = "PredictionSettings";
            this.Size = new System.Drawing.Size(295, 216);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CheckBox _predictSymbolsChk;
        private CheckBox _predictOnceChk;
    }
}
