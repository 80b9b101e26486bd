using System;
using System.Collections.Generic;

namespace PelteMex.CoreDialogs
{
    partial class ScriptVariableConstraintEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this._numberGroup = new System.Windows.Forms.GroupBox();
            this._maxValue = new System.Windows.Forms.NumericUpDown();
            this._limitValues = new System.Windows.Forms.CheckBox();
            this._showValuesAsList = new System.Windows.Forms.CheckBox();
            this._minValue = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this._dropListGroup = new System.Windows.Forms.GroupBox();
            this._dropList = new PelteMex.CoreDialogs.ScriptEnumComboBox();
            this._numberGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._maxValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._minValue)).BeginInit();
            this._dropListGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // _numberGroup
            // 
            this._numberGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._numberGroup.Controls.Add(this._maxValue);
            this._numberGroup.Controls.Add(this._limitValues);
            this._numberGroup.Controls.Add(this._showValuesAsList);
            this._numberGroup.Controls.Add(this._minValue);
            this._numberGroup.Controls.Add(this.label2);
            this._numberGroup.Location = new System.Drawing.Point(0, 65);
            this._numberGroup.Name = "_numberGroup";
            this._numberGroup.Padding = new System.Windows.Forms.Padding(0);
            this._numberGroup.Size = new System.Drawing.Size(300, 75);
            this._numberGroup.TabIndex = 10;
            this._numberGroup.TabStop = false;
            this._numberGroup.Text = "Numbers";
            // 
            // _maxValue
            // 
            this._maxValue.Location = new System.Drawing.Point(210, 25);
            this._maxValue.Name = "_maxValue";
            this._maxValue.Size = new System.Drawing.Size(60, 20);
            this._maxValue.TabIndex = 3;
            // 
            // _limitValues
            // 
            this._limitValues.AutoSize = true;
            this._limitValues.Location = new System.Drawing.Point(15, 25);
            this._limitValues.Name = "_limitValues";
            this._limitValues.Size = new System.Drawing.Size(82, 17);
            this._limitValues.TabIndex = 0;
            this._limitValues.Text = "Limit Values";
            this._limitValues.UseVisualStyleBackColor = true;
            this._limitValues.CheckedChanged += new System.EventHandler(this._limitValues_Click);
            // 
            // _showValuesAsList
            // 
            this._showValuesAsList.AutoSize = true;
            this._showValuesAsList.Location = new System.Drawing.Point(35, 50);
            this._showValuesAsList.Name = "_showValuesAsList";
            this._showValuesAsList.Size = new System.Drawing.Size(86, 17);
            this._showValuesAsList.TabIndex = 0;
            this._showValuesAsList.Text = "Show as List";
            this._showValuesAsList.UseVisualStyleBackColor = true;
            // 
            // _minValue
            // 
            this._minValue.Location = new System.Drawing.Point(110, 25);
            this._minValue.Name = "_minValue";
            this._minValue.Size = new System.Drawing.Size(60, 20);
            this._minValue.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(175, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "to";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _dropListGroup
            // 
            this._dropListGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._dropListGroup.Controls.Add(this._dropList);
            this._dropListGroup.Location = new System.Drawing.Point(0, 0);
            this._dropListGroup.Name = "_dropListGroup";
            this._dropListGroup.Padding = new System.Windows.Forms.Padding(0);
            this._dropListGroup.Size = new System.Drawing.Size(300, 60);
            this._dropListGroup.TabIndex = 9;
            this._dropListGroup.TabStop = false;
            this._dropListGroup.Text = "Drop List";
            // 
            // _dropList
            // 
            this._dropList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._dropList.FormattingEnabled = true;
            this._dropList.Location = new System.Drawing.Point(15, 25);
            this._dropList.Name = "_dropList";
            this._dropList.Size = new System.Drawing.Size(120, 21);
            this._dropList.TabIndex = 6;
            // 
            // ScriptVariableConstraintEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._numberGroup);
            this.Controls.Add(this._dropListGroup);
            this.Name = "ScriptVariableConstraintEditor";
            this.Size = new System.Drawing.Size(300, 150);
            this._numberGroup.ResumeLayout(false);
            this._numberGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._maxValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._minValue)).EndInit();
            this._dropListGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox _numberGroup;
        private System.Windows.Forms.NumericUpDown _maxValue;
        private System.Windows.Forms.CheckBox _limitValues;
        private System.Windows.Forms.CheckBox _showValuesAsList;
        private System.Windows.Forms.NumericUpDown _minValue;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox _dropListGroup;
        private ScriptEnumComboBox _dropList;
    }

}
