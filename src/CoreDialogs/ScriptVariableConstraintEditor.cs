/*
 * Edits the constraint on a script variable through one of two panels: a drop-list picker, or a
 * numeric range with options to limit values and show them as a list. A caller loads an existing
 * constraint with SetConstraint, which shows only the matching panel and sizes the control to it.
 * The caller then calls ValidateConstraint before GetConstraint writes the edited settings back.
 * The stored _varType links these calls, so SetType or SetConstraint must run first; before that
 * it holds its default value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ProjectSys;
using PelteMex.AseCore.Ast;

namespace PelteMex.CoreDialogs
{
    public partial class ScriptVariableConstraintEditor : UserControl
    {
        /// <summary>
        /// Set by SetType; ValidateConstraint and GetConstraint branch on it, so it must match the
        /// panel being shown.
        /// </summary>
        private AseValueType _varType;

        public ScriptVariableConstraintEditor()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            ToolTip tips = new ToolTip();
            tips.SetToolTip(_limitValues, "Limit the range of numerical values allowed for the number variable");
            tips.SetToolTip(_minValue, "Minimum value allowed");
            tips.SetToolTip(_maxValue, "Maximum value allowed");
            tips.SetToolTip(_showValuesAsList, "Select the value from a drop down list");
            tips.SetToolTip(_dropList, "The Drop List used for this variable");

            // Both spinners share the range -100000 to 100000; SetConstraint assigns the
            // constraint's min and max straight to Value, which NumericUpDown rejects with an
            // exception when outside this range.
            _minValue.Minimum = -100000;
            _minValue.Maximum = 100000;
            _maxValue.Minimum = -100000;
            _maxValue.Maximum = 100000;
        }

        public void SetType(AseValueType type)
        {
            _varType = type;
            Control activectrl = null;
            switch (type)
            {
                case AseValueType.DropList:
                    activectrl = _dropListGroup;
                    break;
                case AseValueType.Number:
                    activectrl = _numberGroup;
                    break;
                default:
                    break;
            }

            // Only the chosen panel stays visible and is moved to the top, so the number group,
            // placed below the drop list by the designer, lands at the origin.
            foreach (Control ctrl in Controls)
            {
                if (ctrl == activectrl)
                {
                    ctrl.Visible = true;
                    ctrl.Location = new System.Drawing.Point(0, 0);
                }
                else
                {
                    ctrl.Visible = false;
                }
            }

            // The control's height follows the visible panel, for example 60 for the drop list or
            // 75 for numbers; any other type hides both panels and collapses the control to height
            // 0.
            if (activectrl != null)
            {
                Height = activectrl.Height;
            }
            else
            {
                Height = 0;
            }
        }

        public void SetConstraint(MpsProject enumProject, AseValueType type, AseVarConstraint constraint)
        {
            SetType(type);
            switch (type)
            {
                case AseValueType.DropList:
                    // Cleared before refilling so that repeated calls do not pile up entries.
                    _dropList.Items.Clear();
                    _dropList.AddEnumItems(enumProject, constraint.EnumName);
                    break;
                case AseValueType.Number:
                    // Limit Values is checked for both Numeric and NumericList, and Show as List
                    // only for NumericList; any other type leaves both unchecked while min and max
                    // are still loaded.
                    _limitValues.Checked = (constraint.Type == AseVarConstraintType.Numeric || constraint.Type == AseVarConstraintType.NumericList);
                    _showValuesAsList.Checked = (constraint.Type == AseVarConstraintType.NumericList);
                    _minValue.Value = constraint.MinValue;
                    _maxValue.Value = constraint.MaxValue;
                    // Called directly because CheckedChanged fires only when the checked state
                    // actually changes.
                    EnableValues();
                    break;
            }
        }

        public bool ValidateConstraint()
        {
            if (_varType == AseValueType.DropList)
            {
                if (_dropList.GetCurEnum() == null)
                {
                    MessageBox.Show(this, "Please select a drop list.", "Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
			else if (_varType == AseValueType.Number && _limitValues.Checked)
			{
                // Equal bounds such as 5 to 5 are rejected, so the maximum must exceed the minimum
                // by at least 1.
                if ((int)_minValue.Value >= (int)_maxValue.Value)
                {
					MessageBox.Show(this, "Maximum value must be greater than Minimum value", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return false;
				}
			}
            // Other types, and numbers without Limit Values, pass with no checks.
            return true;
        }

        public void GetConstraint(AseVarConstraint constraint)
        {
            if (constraint == null)
                return;

            if (_varType == AseValueType.DropList)
            {
                AseEnum en = _dropList.GetCurEnum();
                // With no drop list selected, the constraint is left as it was rather than
                // cleared.
                if (en != null)
                {
                    constraint.Type = AseVarConstraintType.Enum;
                    constraint.EnumName = en.Name;
                }
            }
            else if (_varType == AseValueType.Number)
            {
                constraint.MinValue = (int)_minValue.Value;
                constraint.MaxValue = (int)_maxValue.Value;

                // When Limit Values is unchecked the constraint type is cleared to None, though the
                // min and max above are always written.
                if (_limitValues.Checked)
                {
                    if (_showValuesAsList.Checked)
                        constraint.Type = AseVarConstraintType.NumericList;
                    else
                        constraint.Type = AseVarConstraintType.Numeric;
                }
                else
                {
                    constraint.Type = AseVarConstraintType.None;
                }
            }
            else
            {
                constraint.Type = AseVarConstraintType.None;
            }
        }

        /// <summary>
        /// Min, max and Show as List are editable only while Limit Values is checked.
        /// </summary>
        private void EnableValues()
        {
            bool enable = _limitValues.Checked;
            _minValue.Enabled = enable;
            _maxValue.Enabled = enable;
            _showValuesAsList.Enabled = enable;
        }

        /// <summary>
        /// Wired to CheckedChanged in the designer, so it also runs when the box is set from code.
        /// </summary>
        private void _limitValues_Click(object sender, EventArgs e)
        {
            EnableValues();
        }
    }
}
