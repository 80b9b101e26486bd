/*
 * Edits one script variable's save type, value constraint and Project Setup settings. The data
 * constructor copies the flags, prompt and constraint into the controls, shows the table options
 * panel only for LIST and TABLE variables, and shrinks the setup group and the form to fit. On OK
 * the constraint editor validates first, and only then are the prompt, constraint and flags
 * written back into the same ScriptVarData object, so Cancel or a failed validation leaves it
 * untouched. EnableSetup and SetTypeHelp keep the setup controls and the type help text in step
 * with the checkbox and the save type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ProjectSys;
using PelteMex;
using PelteMex.AseCore.Ast;
using PelteMex.Core;
using PelteMex.CoreDialogs;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Dialog for a script variable's save type, constraint and Project Setup options, writing them
    /// into the ScriptVarData on OK.
    /// </summary>
    public class ScriptVariableEditorAdv : System.Windows.Forms.Form
    {
        private System.Windows.Forms.CheckBox _isSetup;
        private System.Windows.Forms.CheckBox _allowAddRemove;
        private System.Windows.Forms.Label _promptTitle;
        private System.Windows.Forms.TextBox _prompt;
        private System.Windows.Forms.GroupBox _setupGroup;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Panel _tableOptionsPanel;
        private System.Windows.Forms.ComboBox _saveType;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label _typeHelp;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Values match the order of items added to _saveType, so SelectedIndex casts straight to
        /// this enum.
        /// </summary>
        private enum Savetype
        {
            Normal,
            SaveToProject,
        }
        private System.Windows.Forms.TableLayoutPanel _mainLayoutPanel;

        private ProjectSys.MpsProject _enumProject;
        private AseValueType _varType;
        private ScriptVarData _varData;
        private ScriptVariableConstraintEditor _constraintEditor;

        public ScriptVariableEditorAdv()
        {
            InitializeComponent();

            ToolTip toolTip = new System.Windows.Forms.ToolTip();
            toolTip.SetToolTip(_isSetup, "Show this variable in the Project Setup screen");
            toolTip.SetToolTip(_prompt, "Prompt to show for this variable in Project Setup");
            toolTip.SetToolTip(_allowAddRemove, "Allow items in this list/table to be added or removed in Project Setup");
        }
        public ScriptVariableEditorAdv(ProjectSys.MpsProject enumProject, AseValueType type, ScriptVarData data) : this()
        {
            _enumProject = enumProject;
            _varType = type;
            // A null data gets a new ScriptVarData, so later code never checks _varData for null.
            _varData = (data != null) ? data : new ScriptVarData(null);

            Panel constraintOptionsPanel = null;

            // Lists every optional per-type panel; the loop below hides each one that is not
            // chosen, so a new panel must be added here to be hidden.
            Panel[] panels = new Panel[] { _tableOptionsPanel };

            // The constraint panel is placed at the first panel's designer position; with none
            // shown, the group is cut off at that top edge.
            Rectangle panelRect = panels[0].Bounds;

            // The editor gets the variable's own constraint object, and GetConstraint on OK writes
            // back into that same object.
            _constraintEditor.SetConstraint(enumProject, _varType, _varData.Constraint);

            // Only LIST and TABLE pick a panel; any other type leaves constraintOptionsPanel null
            // and takes the else branch.
            switch (_varType)
            {
                case AseValueType.LIST:
                case AseValueType.TABLE:
                    constraintOptionsPanel = _tableOptionsPanel;
                    break;
            }

            if (constraintOptionsPanel != null)
            {
                panelRect.Size = constraintOptionsPanel.Size;
                // Keeps the first panel's position but takes the chosen panel's own size.
                constraintOptionsPanel.Bounds = panelRect;
                // Group height is the panel's bottom plus a 10 pixel margin; with the designer
                // layout, 95 + 15 + 10 gives 120.
                _setupGroup.Height = panelRect.Bottom + 10;
            }
            else
                _setupGroup.Height = panelRect.Top;

            // Form height fits the layout panel, a 5 pixel gap, the OK button and a 10 pixel
            // margin below it.
            this.ClientSize = new Size(this.ClientSize.Width,
                                       _mainLayoutPanel.Bottom + 5 + _okButton.Height + 10);

            foreach (Panel p in panels)
            {
                if (p != constraintOptionsPanel)
                    p.Visible = false;
            }

            // Items must be added in Savetype order for the index casts here and in SetTypeHelp.
            _saveType.Items.Add("Normal");
            _saveType.Items.Add("Save To Project");
            // Setting SelectedIndex raises SelectedIndexChanged, which fills the help text through
            // SetTypeHelp.
            if (_varData.HasFlag(MpsVarFlags.SaveMask))
                _saveType.SelectedIndex = (int)Savetype.SaveToProject;
            else
                _saveType.SelectedIndex = (int)Savetype.Normal;
            _isSetup.Checked = _varData.HasFlag(MpsVarFlags.SetupMask);
            _prompt.Text = _varData.Prompt;
            _allowAddRemove.Checked = _varData.HasFlag(MpsVarFlags.AllowAddRemove);
            // Sets the initial enabled state, because the Click handler runs only on user clicks.
            EnableSetup();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Null only when the parameterless constructor was used, since the data constructor
            // always assigns it.
            if (_varData == null)
                return;

            // Setting DialogResult to None keeps the dialog open so the user can correct the
            // constraint.
            if (!_constraintEditor.ValidateConstraint())
            {
                this.DialogResult = DialogResult.None;
                return;
            }

            // Nothing is written until validation passes, so a rejected constraint leaves the data
            // as it was.
            _varData.Prompt = _prompt.Text;

            _constraintEditor.GetConstraint(_varData.Constraint);

            // These clear only the bits inside SetupMask and SaveMask, keeping all other flags;
            // the setup and save bits are then set again only when chosen.
            _varData.Flags &= ~MpsVarFlags.SetupMask;
            _varData.Flags &= ~MpsVarFlags.SaveMask;
            // AllowAddRemove is set or cleared explicitly here rather than relying on the mask
            // clears above.
            if (_allowAddRemove.Checked)
                _varData.Flags |= MpsVarFlags.AllowAddRemove;
            else
                _varData.Flags &= ~MpsVarFlags.AllowAddRemove;
            // These are only set, never cleared here; clearing relies on the SetupMask and
            // SaveMask clears above.
            if (_isSetup.Checked)
                _varData.Flags |= MpsVarFlags.IsSetup;
            if (_saveType.SelectedIndex == (int)Savetype.SaveToProject)
                _varData.Flags |= MpsVarFlags.SaveToProject;
        }

        #region Event handlers 


        private void _isSetup_Click(object sender, EventArgs e)
        {
            EnableSetup();
        }

        private void _saveType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTypeHelp();
        }
        #endregion

        /// <summary>
        /// Prompt and table options apply only when the variable is shown in Project Setup.
        /// </summary>
        private void EnableSetup()
        {
            // Disabling _tableOptionsPanel also disables the Allow Add/Remove checkbox inside it,
            // yet the OK handler still reads that checkbox and the prompt while they are disabled.
            bool enable = _isSetup.Checked;
            _promptTitle.Enabled = enable;
            _prompt.Enabled = enable;
            _tableOptionsPanel.Enabled = enable;
        }

        /// <summary>
        /// An index outside the enum, including -1 with no selection, leaves the help text
        /// unchanged.
        /// </summary>
        private void SetTypeHelp()
        {
            switch (_saveType.SelectedIndex)
            {
                case (int)Savetype.Normal:
                    _typeHelp.Text = "Variable can be read and written to in play mode, but is not saved on exit.";
                    break;
                case (int)Savetype.SaveToProject:
                    _typeHelp.Text = "Variable can be read and written to in play mode, and is saved to the project file on exit.";
                    break;
            }
        }



        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base form release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._isSetup = new System.Windows.Forms.CheckBox();
            this._allowAddRemove = new System.Windows.Forms.CheckBox();
            this._promptTitle = new System.Windows.Forms.Label();
            this._prompt = new System.Windows.Forms.TextBox();
            this._setupGroup = new System.Windows.Forms.GroupBox();
            this._tableOptionsPanel = new System.Windows.Forms.Panel();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._saveType = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._typeHelp = new System.Windows.Forms.Label();
            this._mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._constraintEditor = new PelteMex.CoreDialogs.ScriptVariableConstraintEditor();
            this._setupGroup.SuspendLayout();
            this._tableOptionsPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this._mainLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _isSetup
            // 
            this._isSetup.AutoSize = true;
            this._isSetup.Location = new System.Drawing.Point(2, 30);
            this._isSetup.Name = "_isSetup";
            this._isSetup.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this._isSetup.Size = new System.Drawing.Size(146, 17);
            this._isSetup.TabIndex = 0;
            this._isSetup.Text = "Show in Project Setup";
            this._isSetup.UseVisualStyleBackColor = true;
            this._isSetup.Click += new System.EventHandler(this._isSetup_Click);
            // 
            // _allowAddRemove
            // 
            this._allowAddRemove.AutoSize = true;
            this._allowAddRemove.Location = new System.Drawing.Point(0, 0);
            this._allowAddRemove.Name = "_allowAddRemove";
            this._allowAddRemove.Size = new System.Drawing.Size(118, 17);
            this._allowAddRemove.TabIndex = 0;
            this._allowAddRemove.Text = "Allow Add/Remove";
            this._allowAddRemove.UseVisualStyleBackColor = true;
            // 
            // _promptTitle
            // 
            this._promptTitle.Location = new System.Drawing.Point(15, 60);
            this._promptTitle.Name = "_promptTitle";
            this._promptTitle.Size = new System.Drawing.Size(55, 23);
            this._promptTitle.TabIndex = 1;
            this._promptTitle.Text = "Prompt:";
            this._promptTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _prompt
            // 
            this._prompt.Location = new System.Drawing.Point(70, 60);
            this._prompt.Name = "_prompt";
            this._prompt.Size = new System.Drawing.Size(240, 20);
            this._prompt.TabIndex = 2;
            // 
            // _setupGroup
            // 
            this._setupGroup.Controls.Add(this._tableOptionsPanel);
            this._setupGroup.Controls.Add(this._prompt);
            this._setupGroup.Controls.Add(this._isSetup);
            this._setupGroup.Controls.Add(this._promptTitle);
            this._setupGroup.Location = new System.Drawing.Point(3, 143);
            this._setupGroup.Name = "_setupGroup";
            this._setupGroup.Padding = new System.Windows.Forms.Padding(0);
            this._setupGroup.Size = new System.Drawing.Size(320, 120);
            this._setupGroup.TabIndex = 3;
            this._setupGroup.TabStop = false;
            this._setupGroup.Text = "Project Setup Options";
            // 
            // _tableOptionsPanel
            // 
            this._tableOptionsPanel.Controls.Add(this._allowAddRemove);
            this._tableOptionsPanel.Location = new System.Drawing.Point(15, 95);
            this._tableOptionsPanel.Name = "_tableOptionsPanel";
            this._tableOptionsPanel.Size = new System.Drawing.Size(295, 15);
            this._tableOptionsPanel.TabIndex = 13;
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(257, 282);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 25);
            this._cancelButton.TabIndex = 5;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            this._okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Location = new System.Drawing.Point(177, 282);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 25);
            this._okButton.TabIndex = 4;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _saveType
            // 
            this._saveType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._saveType.FormattingEnabled = true;
            this._saveType.Location = new System.Drawing.Point(15, 25);
            this._saveType.Name = "_saveType";
            this._saveType.Size = new System.Drawing.Size(120, 21);
            this._saveType.TabIndex = 6;
            this._saveType.SelectedIndexChanged += new System.EventHandler(this._saveType_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._saveType);
            this.groupBox1.Controls.Add(this._typeHelp);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(0);
            this.groupBox1.Size = new System.Drawing.Size(320, 60);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Type";
            // 
            // _typeHelp
            // 
            this._typeHelp.Location = new System.Drawing.Point(145, 10);
            this._typeHelp.Name = "_typeHelp";
            this._typeHelp.Size = new System.Drawing.Size(170, 45);
            this._typeHelp.TabIndex = 1;
            this._typeHelp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _mainLayoutPanel
            // 
            this._mainLayoutPanel.AutoSize = true;
            this._mainLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._mainLayoutPanel.ColumnCount = 1;
            this._mainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._mainLayoutPanel.Controls.Add(this._setupGroup, 0, 2);
            this._mainLayoutPanel.Controls.Add(this.groupBox1, 0, 0);
            this._mainLayoutPanel.Controls.Add(this._constraintEditor, 0, 1);
            this._mainLayoutPanel.Location = new System.Drawing.Point(5, 5);
            this._mainLayoutPanel.Name = "_mainLayoutPanel";
            this._mainLayoutPanel.RowCount = 3;
            this._mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this._mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._mainLayoutPanel.Size = new System.Drawing.Size(326, 266);
            this._mainLayoutPanel.TabIndex = 16;
            // 
            // _constraintEditor
            // 
            this._constraintEditor.Location = new System.Drawing.Point(3, 73);
            this._constraintEditor.Name = "_constraintEditor";
            this._constraintEditor.Size = new System.Drawing.Size(320, 64);
            this._constraintEditor.TabIndex = 8;
            // 
            // ScriptVariableEditorAdv
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(341, 313);
            this.Controls.Add(this._mainLayoutPanel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScriptVariableEditorAdv";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Variable Properties";
            this._setupGroup.ResumeLayout(false);
            this._setupGroup.PerformLayout();
            this._tableOptionsPanel.ResumeLayout(false);
            this._tableOptionsPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this._mainLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
