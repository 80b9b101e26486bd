using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.DesignerCore.Dialogs;
using System.Reflection;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Implements a <see cref="DataGridView"/> that displays a list of AseVarRef types
    /// with their current string values.
    /// </summary>
    public class VariablesGridView : DataGridView
    {
        /// <summary>
        /// Holds the source for tracking variables.
        /// </summary>
        SortableBindingList<VariableRecord> _variablesSource = null;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public VariablesGridView()
        {
            // CellFormatting supplies the quoted, coloured text of the Value column, and
            // CellContentClick opens the XPath tester for XML values.
            this.CellFormatting += new DataGridViewCellFormattingEventHandler(VariablesGridView_CellFormatting);
            this.CellContentClick += new DataGridViewCellEventHandler(VariablesGridView_CellContentClick);
            // Rows come only from the bound list, so the user cannot add or delete them in the
            // grid.
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
        }

        /// <summary>
        /// Sets the grid to display a new list of variables.
        /// </summary>
        /// <param name="variables">The new variables.</param>
        public void InitVariables(IEnumerable<AseVarRef> variables)
        {
            // Columns are built once on the first call, and later calls reuse them.
            if (this.Columns.Count == 0)
            {
                this.InitColumns();
            }

            // A null argument leaves the grid unbound with _variablesSource null, which
            // ClearVariables and UpdateVariables treat as having no data.
            this.DataSource = null;
            _variablesSource = null;

            if (variables != null)
            {
                var records = new List<VariableRecord>();

                foreach (var varRef in variables)
                {
                    var record = new VariableRecord();
                    record.VarRef = varRef;
                    records.Add(record);
                }

                // Each new record compares its first value against an empty previous value, so
                // IsChanged is normally true and the row first shows in red.
                _variablesSource = new SortableBindingList<VariableRecord>(records);
                this.DataSource = _variablesSource;
            }

            this.Invalidate();
        }

        /// <summary>
        /// Clears all variables records from the display.
        /// </summary>
        public void ClearVariables()
        {
            // Nothing is bound, so there is nothing to clear.
            if (_variablesSource == null)
            {
                return;
            }

            // Since we support updates, we can't destroy the data source: just reinit it with an empty
            // set of variables.  If what we have now is not null, we know this will erase all of the existing
            // variables.
            this.InitVariables(null);
        }

        /// <summary>
        /// Updates the existing table with a current snapshot of variable values. Variables that
        /// are still valid will be updated, and variables that are no 
        /// longer present will be removed from the list.
        /// </summary>
        /// <param name="variables">The new variables.</param>
        public void UpdateVariables(IEnumerable<AseVarRef> variables)
        {
            if (_variablesSource == null)
            {
                // The first update after construction or a clear does a full init instead of a
                // merge.
                this.InitVariables(variables);
                return;
            }

            // Maintain an outer loop to add or update items in the list
            foreach (var varRec in _variablesSource)
            {
                // Mark-and-sweep: flags are cleared here and set for every name found in the new
                // snapshot, and records left unflagged are removed below.
                varRec.WasSeenDuringUpdate = false;
            }

            foreach (var varRef in variables)
            {
                // Records match by variable name, not by reference, so a renamed variable is
                // removed and added again as a new row.
                var varRec = this.FindVariableRecord(varRef);
                if (varRec == null)
                {
                    // Add a new record
                    varRec = new VariableRecord();
                    varRec.VarRef = varRef;
                    varRec.WasSeenDuringUpdate = true;
                    _variablesSource.Add(varRec);

                    // Scroll with the rows as they are added, to keep the list filled with the newest data.
                    if (this.RowCount - 1 >= 0)
                    {
                        // Keeps the newest row in view; the check above skips an empty grid, where
                        // RowCount - 1 is -1.
                        this.FirstDisplayedScrollingRowIndex = this.RowCount - 1;
                    }
                }
                else
                {
                    // Update the existing record
                    varRec.WasSeenDuringUpdate = true;
                    // Reassigning VarRef recomputes the display string and IsChanged, and only
                    // rows whose value changed are redrawn through ResetItem.
                    varRec.VarRef = varRef;
                    if (varRec.IsChanged)
                    {
                        _variablesSource.ResetItem(_variablesSource.IndexOf(varRec));
                    }
                }
            }

            // Perform the inner loop to remove any that are no longer valid
            var toDelete = new List<VariableRecord>();
            // Removals are collected first because removing from the list while enumerating it
            // would break the enumeration.
            foreach (var varRec in _variablesSource)
            {
                if (!varRec.WasSeenDuringUpdate)
                {
                    toDelete.Add(varRec);
                }
            }

            foreach (var varRec in toDelete)
            {
                _variablesSource.Remove(varRec);
            }
        }

        /// <summary>
        /// Finds the variable record associated with the specified variable reference.
        /// </summary>
        /// <param name="varRef">The variable reference.</param>
        /// <returns>The existing record, or null if none.</returns>
        private VariableRecord FindVariableRecord(AseVarRef varRef)
        {
            if (_variablesSource == null)
            {
                return null;
            }

            VariableRecord matched = null;
            foreach (var varRec in _variablesSource)
            {
                // The first record with a matching name wins when several share it.
                if (varRec.VarRef.Name == varRef.Name)
                {
                    // Hit!
                    matched = varRec;
                    break;
                }
            }

            return matched;
        }

        /// <summary>
        /// Gets the DataGridViewColumnCollection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewColumnCollection Columns
        {
            // Hidden from designer serialization so the form designer writes no columns;
            // InitColumns builds them at runtime.
            get
            {
                return base.Columns;
            }
        }

        /// <summary>
        /// Initializes all columns as needed.
        /// </summary>
        private void InitColumns()
        {
            ((ISupportInitialize)this).BeginInit();
            // Without this every public property of VariableRecord, such as the hash codes and
            // IsChanged, would get its own column.
            this.AutoGenerateColumns = false;

            var colName = new DataGridViewTextBoxColumn();
            colName.HeaderText = "Name";
            // Binds to VariableRecord.Name.
            colName.DataPropertyName = "Name";
            colName.Name = "Name";
            colName.SortMode = DataGridViewColumnSortMode.Automatic;
            colName.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Columns.Add(colName);

            var colValue = new DataGridViewTextBoxColumn();
            colValue.HeaderText = "Value";
            // VariableRecord has no Value property; the cell text is set in CellFormatting, which
            // finds this column by its Name "Value".
            colValue.DataPropertyName = "Value";
            colValue.Name = "Value";
            colValue.SortMode = DataGridViewColumnSortMode.Automatic;
            colValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Columns.Add(colValue);

            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Handles CellFormatting events for this VariablesGridView.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void VariablesGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells use index -1, and rows past the end of the bound list are skipped.
            if (e.RowIndex < 0 || e.ColumnIndex < 0
                || _variablesSource == null 
                || e.RowIndex >= _variablesSource.Count)
            {
                return;
            }

            var record = this.Rows[e.RowIndex].DataBoundItem as VariableRecord;
            if (record == null)
            {
                return;
            }

            // Customize the description for the value for display
            if (this.Columns[e.ColumnIndex].Name == "Value")
            {
                // Wrapping lets long values, such as XML of up to 511 characters, show in full in
                // the Fill column.
                e.CellStyle.WrapMode = DataGridViewTriState.True;
                string valueString;
                if (record.VarRef.Var != null
                    && record.VarRef.Var.Value is String)
                {
                    // Strings need to be quoted since they may contain whitespace
                    valueString = String.Format("\"{0}\"", record.VarRefString);
                }
                else
                {
                    valueString = record.VarRefString;
                }
                
                // Red marks a value that differed from the previous one when VarRef was last set.
                e.CellStyle.ForeColor = record.IsChanged ? Color.Red : SystemColors.WindowText;
                e.Value = valueString;
                // Tells the grid that e.Value is final, so it applies no formatting of its own.
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Handles CellContentClick events for this VariablesGridView.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void VariablesGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || _variablesSource == null || e.RowIndex >= _variablesSource.Count)
            {
                return;
            }

            var record = this.Rows[e.RowIndex].DataBoundItem as VariableRecord;
            if (record == null)
            {
                return;
            }

            // Offer a way to test XPath expressions 
            if (this.Columns[e.ColumnIndex].Name == "Value" 
                && record.VarRef != null
                && record.VarRef.Var != null 
                && record.VarRef.Var.Value is AseXmlNode)
            {
                // The tester is modal, and the using block disposes it because ShowDialog does
                // not.
                var valueNode = record.VarRef.Var.Value as AseXmlNode;
                using (var xpathForm = new XPathTestForm())
                {
                    xpathForm.Init(valueNode, null);
                    xpathForm.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Implements a variable record that this control is able to display.
        /// </summary>
        [Obfuscation(Exclude = true)]
        class VariableRecord
        {
            /// <summary>
            /// Variable reference.
            /// </summary>
            private AseVarRef _varRef;

            /// <summary>
            /// Gets or sets the var ref; setting it re-evaluates the display string.
            /// </summary>        
            public AseVarRef VarRef
            {
                get
                {
                    return _varRef;
                }

                set
                {
                    _varRef = value;
                    // Each branch builds a display string, compares its hash with the hash of the
                    // stored string, and replaces the stored string only when they differ.
                    if (this.VarRef == null)
                    {
                        // A null reference is shown as the text "NULL".
                        string valueString = "NULL";
                        this.CurrentValueHashCode = valueString.GetHashCode();
                        // With no stored string yet, the previous hash counts as 0.
                        this.PreviousValueHashCode = this.VarRefString == null ? 0 : this.VarRefString.GetHashCode();
                        this.IsChanged = this.CurrentValueHashCode != this.PreviousValueHashCode;
                        if (this.IsChanged)
                        {
                            this.VarRefString = valueString;
                        }
                    }
                    else if (this.VarRef.Var != null && this.VarRef.Var.Value is AseXmlNode)
                    {
                        // Concat a truncation so the string stays to a reasonable length in the viewer
                        var builder = new System.Text.StringBuilder(
                            (this.VarRef.Var.Value as AseXmlNode).ToString());
                        // Example: a 1200-character XML string becomes its first 500 characters
                        // plus "[truncated]", 511 characters in all, and change detection sees
                        // only that text.
                        if (builder.Length > 500)
                        {
                            builder.Length = 500;
                            builder.Append("[truncated]");
                        }
                        string valueString = builder.ToString();
                        this.CurrentValueHashCode = valueString.GetHashCode();
                        this.PreviousValueHashCode = this.VarRefString == null ? 0 : this.VarRefString.GetHashCode();
                        this.IsChanged = this.CurrentValueHashCode != this.PreviousValueHashCode;
                        if (this.IsChanged)
                        {
                            this.VarRefString = valueString;
                        }
                    }
                    else
                    {
                        // Values that are not XML use the reference's own string form.
                        string valueString = this.VarRef.VarString;
                        this.CurrentValueHashCode = valueString.GetHashCode();
                        this.PreviousValueHashCode = this.VarRefString == null ? 0 : this.VarRefString.GetHashCode();
                        this.IsChanged = this.CurrentValueHashCode != this.PreviousValueHashCode;
                        if (this.IsChanged)
                        {
                            this.VarRefString = valueString;
                        }
                    }
                }
            }

            /// <summary>
            /// The string description for the variable reference's value.
            /// </summary>
            public string VarRefString
            {
                get;
                private set;
            }

            /// <summary>
            /// Holds the hashcode of the current string value for quicker change detection.
            /// </summary>
            public int CurrentValueHashCode 
            { 
                get; 
                private set; 
            }

            /// <summary>
            /// Holds the hashcode of the last string value for quicker change detection.
            /// </summary>
            public int PreviousValueHashCode 
            { 
                get; 
                private set; 
            }

            /// <summary>
            /// Gets a value indicating whether the value is changed or not.
            /// </summary>
            public bool IsChanged
            {
                get;
                private set;
            }

            /// <summary>
            /// Indicates whether this record was seen during the last update or not.
            /// </summary>
            public bool WasSeenDuringUpdate;

            /// <summary>
            /// Gets the variable reference's name.
            /// </summary>
            public string Name
            {
                get
                {
                    if (this.VarRef != null)
                    {
                        return this.VarRef.Name;
                    }

                    // Null when there is no reference, which sorts and displays as an empty name.
                    return null;
                }
            }
        }
	}
}
