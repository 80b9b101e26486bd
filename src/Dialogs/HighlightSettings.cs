/*
 * Edits the text-to-speech highlight type, two range highlight styles and their two colors,
 * copying them from the settings cache on load and back on save. The three combos are filled from
 * the enum types and selected by enum value. The colors are held in fields, shown on the color
 * buttons and changed through one shared picker. Every combo change outside loading marks the
 * panel dirty and calls SetInterface, which enables each color button only while its style is not
 * None. A color change marks the panel dirty only when the new color differs from the old one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Panel for text-to-speech highlight type, the two range styles and their colors.
    /// </summary>
    public class HighlightSettings : AtlasSettingsControl
    {
        /// <summary>
        /// One picker is shared by both color buttons and keeps its last color between uses.
        /// </summary>
        private ColorPicker _colors = null;
        /// <summary>
        /// Working copies of the two colors; the buttons only preview them, and OnSaveSettings
        /// writes these fields, not the button previews, to the cache.
        /// </summary>
        private Color _highlightColor1;
        private Color _highlightColor2;
        private System.ComponentModel.IContainer components;
        private ColorButton _highlightColorBtn2;
        private ColorButton _highlightColorBtn1;
        private DvComboBox _highlightStyle2Combo;
        private DvComboBox _highlightStyle1Combo;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private DvComboBox _highlightTypeCombo;

        public HighlightSettings()
        {

            InitializeComponent();

            _colors = new ColorPicker();
        }

        protected override void OnLoadSettings()
        {
            // Items are only added on load, which the base class runs once, so they don't pile up.
            _highlightTypeCombo.AddComboItems(typeof(TTSHighlightType));
            _highlightStyle1Combo.AddComboItems(typeof(TTSRangeHighlightType));
            _highlightStyle2Combo.AddComboItems(typeof(TTSRangeHighlightType));

            // The selected index is the enum value converted to int, so combo order must follow
            // the enum's numeric values starting at 0.
            _highlightTypeCombo.SelectedIndex = Convert.ToInt32(Owner.AppManager.SettingsCache.TextHighlightType);
            _highlightStyle1Combo.SelectedIndex = Convert.ToInt32(Owner.AppManager.SettingsCache.TextHighlightStyle1);
            _highlightStyle2Combo.SelectedIndex = Convert.ToInt32(Owner.AppManager.SettingsCache.TextHighlightStyle2);
            // Copying into fields keeps picker edits out of the cache until save.
            _highlightColor1 = Owner.AppManager.SettingsCache.TextHighlightColor1;
            _highlightColor2 = Owner.AppManager.SettingsCache.TextHighlightColor2;
            // Previews start from the cached colors, replacing the color set in
            // InitializeComponent.
            _highlightColorBtn1.PreviewColor = _highlightColor1;
            _highlightColorBtn2.PreviewColor = _highlightColor2;

            // Set interface state
            SetInterface();
        }

        protected override void OnSaveSettings()
        {
            // SelectedItemValue is cast straight back to the enum, so it must hold that enum type.
            Owner.AppManager.SettingsCache.TextHighlightType =
                (TTSHighlightType)_highlightTypeCombo.SelectedItemValue;
            Owner.AppManager.SettingsCache.TextHighlightStyle1 =
                (TTSRangeHighlightType)_highlightStyle1Combo.SelectedItemValue;
            Owner.AppManager.SettingsCache.TextHighlightStyle2 =
                (TTSRangeHighlightType)_highlightStyle2Combo.SelectedItemValue;
            // Colors are saved even when their button is disabled, so a color chosen earlier
            // survives switching a style to None and back.
            Owner.AppManager.SettingsCache.TextHighlightColor1 = _highlightColor1;
            Owner.AppManager.SettingsCache.TextHighlightColor2 = _highlightColor2;
        }

        private void SetInterface()
        {
            // Until all three combos have a selection, the color buttons stay in their current
            // state.
            if ((_highlightTypeCombo.SelectedItem == null) ||
                (_highlightStyle1Combo.SelectedItem == null) ||
                (_highlightStyle2Combo.SelectedItem == null))
                return;

             // A color only matters while its style is something other than None, so the button is
             // disabled for None.
             _highlightColorBtn1.Enabled = !((TTSRangeHighlightType)_highlightStyle1Combo.SelectedItemValue == TTSRangeHighlightType.None);
             // For example, with style 1 set to a visible style and style 2 set to None, button 1
             // is enabled and button 2 is disabled.
             _highlightColorBtn2.Enabled = !((TTSRangeHighlightType)_highlightStyle2Combo.SelectedItemValue == TTSRangeHighlightType.None);

        }
        #region Event handlers

        private void _highlightTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Load sets the indexes itself and calls SetInterface afterwards, so events raised
            // during load are ignored.
            if (Loading)
                return;

            // After a user change, SetInterface brings the color buttons in line with the new
            // selections at once.
            MarkDirty();

            SetInterface();
        }

        /// <summary>
        /// This follows the same pattern as the type combo: skip during load, mark dirty, then
        /// refresh the color buttons.
        /// </summary>
        private void _highlightStyle1Combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Loading)
                return;

            MarkDirty();

            SetInterface();
        }

        /// <summary>
        /// Style 2 drives the enabled state of the second color button through SetInterface.
        /// </summary>
        private void _highlightStyle2Combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Loading)
                return;

            MarkDirty();

            SetInterface();
        }

        private void _highlightColorBtn1_Click(object sender, EventArgs e)
        {
            // The picker is shared, so it is seeded with this button's color first; otherwise it
            // would open on whatever color it last held.
            _colors.Color = _highlightColor1;
            _colors.ShowDialog();
            // Only a real color change marks the panel dirty; closing the picker with the same
            // color changes nothing.
            if (_highlightColor1 != _colors.Color)
            {
                // Dirty is marked before the field changes, and the preview is updated so the
                // button shows the chosen color.
                MarkDirty();
                _highlightColor1 = _colors.Color;
                _highlightColorBtn1.PreviewColor = _highlightColor1;
            }
        }

        private void _highlightColorBtn2_Click(object sender, EventArgs e)
        {
            // This follows the same flow as the first button, seeded with the second color.
            _colors.Color = _highlightColor2;
            _colors.ShowDialog();
            if (_highlightColor2 != _colors.Color)
            {
                MarkDirty();
                _highlightColor2 = _colors.Color;
                _highlightColorBtn2.PreviewColor = _highlightColor2;
            }
        }

        #endregion Event handlers

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose; the base control is disposed in
            // either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._highlightColorBtn2 = new PelteMex.WinControls.ColorButton();
            this._highlightColorBtn1 = new PelteMex.WinControls.ColorButton();
            this._highlightStyle2Combo = new PelteMex.WinControls.DvComboBox();
            this._highlightStyle1Combo = new PelteMex.WinControls.DvComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._highlightTypeCombo = new PelteMex.WinControls.DvComboBox();
            this.SuspendLayout();
            // 
            // _highlightColorBtn2
            // 
            this._highlightColorBtn2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._highlightColorBtn2.Location = new System.Drawing.Point(309, 66);
            this._highlightColorBtn2.Name = "_highlightColorBtn2";
            this._highlightColorBtn2.PreviewColor = System.Drawing.Color.FromArgb(0, 0, 255);
            this._highlightColorBtn2.Size = new System.Drawing.Size(21, 21);
            this._highlightColorBtn2.TabIndex = 4;
            this._highlightColorBtn2.TabStop = false;
            this._highlightColorBtn2.UseVisualStyleBackColor = true;
            this._highlightColorBtn2.Click += new System.EventHandler(this._highlightColorBtn2_Click);
            // 
            // _highlightColorBtn1
            // 
            this._highlightColorBtn1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._highlightColorBtn1.Location = new System.Drawing.Point(309, 36);
            this._highlightColorBtn1.Name = "_highlightColorBtn1";
            this._highlightColorBtn1.PreviewColor = System.Drawing.Color.FromArgb(0, 0, 255);
            this._highlightColorBtn1.Size = new System.Drawing.Size(21, 21);
            this._highlightColorBtn1.TabIndex = 2;
            this._highlightColorBtn1.TabStop = false;
            this._highlightColorBtn1.UseVisualStyleBackColor = true;
            this._highlightColorBtn1.Click += new System.EventHandler(this._highlightColorBtn1_Click);
            // 
            // _highlightStyle2Combo
            // 
            this._highlightStyle2Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._highlightStyle2Combo.FormattingEnabled = true;
            this._highlightStyle2Combo.Location = new System.Drawing.Point(126, 65);
            this._highlightStyle2Combo.Name = "_highlightStyle2Combo";
            this._highlightStyle2Combo.Size = new System.Drawing.Size(176, 21);
            this._highlightStyle2Combo.TabIndex = 3;
            this._highlightStyle2Combo.SelectedIndexChanged += new System.EventHandler(this._highlightStyle2Combo_SelectedIndexChanged);
            // 
            // _highlightStyle1Combo
            // 
            this._highlightStyle1Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._highlightStyle1Combo.FormattingEnabled = true;
            this._highlightStyle1Combo.Location = new System.Drawing.Point(126, 35);
            this._highlightStyle1Combo.Name = "_highlightStyle1Combo";
            this._highlightStyle1Combo.Size = new System.Drawing.Size(177, 21);
            this._highlightStyle1Combo.TabIndex = 1;
            this._highlightStyle1Combo.SelectedIndexChanged += new System.EventHandler(this._highlightStyle1Combo_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 68);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(114, 17);
            this.label6.TabIndex = 29;
            this.label6.Text = "Highlight Style 2:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 39);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(114, 17);
            this.label5.TabIndex = 28;
            this.label5.Text = "Highlight Style 1:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(117, 17);
            this.label4.TabIndex = 27;
            this.label4.Text = "Highlight Type:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _highlightTypeCombo
            // 
            this._highlightTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._highlightTypeCombo.FormattingEnabled = true;
            this._highlightTypeCombo.Location = new System.Drawing.Point(126, 6);
            this._highlightTypeCombo.Name = "_highlightTypeCombo";
            this._highlightTypeCombo.Size = new System.Drawing.Size(177, 21);
            this._highlightTypeCombo.TabIndex = 0;
            this._highlightTypeCombo.SelectedIndexChanged += new System.EventHandler(this._highlightTypeCombo_SelectedIndexChanged);
            // 
            // HighlightSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._highlightColorBtn2);
            this.Controls.Add(this._highlightColorBtn1);
            this.Controls.Add(this._highlightStyle2Combo);
            this.Controls.Add(this._highlightStyle1Combo);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._highlightTypeCombo);
            this.Name = "HighlightSettings";
            this.Size = new System.Drawing.Size(406, 291);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
