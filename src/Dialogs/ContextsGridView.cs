/*
 * A grid that lists AseContext objects, one row per context, and marks the current debug context
 * with an arrow image and green text. Each context is wrapped in a private ContextRecord, and the
 * records are held in a sortable binding list used as the DataSource. Columns are built once in
 * code with no bound properties, so every cell value comes from the CellFormatting handler reading
 * the record's context. InitContexts rebuilds the list from scratch. UpdateContexts merges a new
 * set of contexts into the existing records, keeping those still present, adding new ones and
 * dropping the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;

namespace PelteMex.Dialogs
{
    public class ContextsGridView : DataGridView
    {
        /// <summary>
        /// Null until InitContexts receives a non-null list. ClearContexts, UpdateContexts and
        /// GetContextForRow all test it before use.
        /// </summary>
        private SortableBindingList<ContextRecord> _contextsSource;
        /// <summary>
        /// The current debug context, compared by reference in CellFormatting to choose the arrow
        /// and the green text.
        /// </summary>
        private AseContext _dbgContext;
        private Image _curContextIndicator;
        private Image _emptyImage;

        public ContextsGridView()
        {
            this.CellFormatting += new DataGridViewCellFormattingEventHandler(ContextsGridView_CellFormatting);

            // Load images...
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(ContextsGridView));
            _curContextIndicator = (System.Drawing.Image)(resources.GetObject("RightArrowHS"));
            // A blank 16 by 16 bitmap given to every non-current row, so those rows show empty
            // space in the image column rather than a default image.
            _emptyImage = new Bitmap(16, 16);

            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        /// <summary>
        /// Columns are built only on the first call. A null list leaves the grid unbound with
        /// _contextsSource null, so the next UpdateContexts call comes back here to rebuild.
        /// </summary>
        public void InitContexts(AseContextList contexts)
        {
            if (this.Columns.Count == 0)
                InitColumns();

            this.DataSource = null;

            _contextsSource = null;

            if (contexts != null)
            {
                List<ContextRecord> contextRecords = new List<ContextRecord>();

                foreach (AseContext ctx in contexts)
                {
                    ContextRecord r = new ContextRecord();
                    r.Context = ctx;
                    contextRecords.Add(r);
                }

                _contextsSource = new SortableBindingList<ContextRecord>(contextRecords);
                this.DataSource = _contextsSource;
            }

            this.Invalidate();
        }

        /// <summary>
        /// Empties the list in place; the binding list notifies the grid. The source stays
        /// non-null, so a later UpdateContexts merges into it instead of rebuilding.
        /// </summary>
        public void ClearContexts()
        {
            if (_contextsSource == null)
                return;

            _contextsSource.Clear();
        }

        /// <summary>
        /// On the first call, or after a null InitContexts, this only initialises the grid.
        /// Otherwise it merges by reference. For example, existing A,B updated with B,C keeps B,
        /// adds C and removes A.
        /// </summary>
        public void UpdateContexts(AseContextList contexts, AseContext curDbgContext)
        {
            if (_contextsSource == null)
            {
                InitContexts(contexts);
                _dbgContext = curDbgContext;
                return;
            }

            // Go through the list (we might add to it) and mark every item as not seen...
            foreach (ContextRecord r in _contextsSource)
            {
                // Every flag is cleared first, so any record not matched in the loop below stays
                // false and is removed afterwards.
                r.WasSeenDuringUpdate = false;
            }

            // Go through the list of contexts.  For each context find its record.  Mark it as seen...
            if (contexts != null)
            foreach (AseContext ctx in contexts)
            {
                // A linear scan by reference, so the merge costs the number of contexts times the
                // number of records.
                ContextRecord r = FindContextRecord(ctx);
                if (r == null)
                {
                    // Its a new context that we haven't seen before so make a new record...
                    r = new ContextRecord();
                    r.Context = ctx;
                    r.WasSeenDuringUpdate = true;
                    _contextsSource.Add(r);
                }
                else
                {
                    // We've already seen it, mark it as updated...
                    r.WasSeenDuringUpdate = true;
                    // This assigns the same object again, since FindContextRecord matched it by
                    // reference.
                    r.Context = ctx;
                }

                // ResetItem makes the grid format the row again, so a changed call depth or script
                // location inside the same context object appears even though the record did not
                // change.
                _contextsSource.ResetItem(_contextsSource.IndexOf(r));
            }

            // Go thought the record list.  Any item that has not been seen is now invalid.  Remove it...
            List<ContextRecord> callersToRemove = new List<ContextRecord>();
            // Stale records are gathered into a separate list because removing them while
            // enumerating _contextsSource would break the enumeration.
            foreach (ContextRecord r in _contextsSource)
            {
                if (!r.WasSeenDuringUpdate)
                    callersToRemove.Add(r);
            }

            foreach (ContextRecord r in callersToRemove)
            {
                _contextsSource.Remove(r);
            }
            
            // Stored after the merge; Invalidate then repaints so the marker and green text move
            // to the new current context.
            _dbgContext = curDbgContext;
            this.Invalidate();
        }

        /// <summary>
        /// Returns null for indexes past the list's end. It reads the row's bound item rather than
        /// indexing the list, because sorting can change the row order.
        /// </summary>
        public AseContext GetContextForRow(int rowIndex)
        {
            if (_contextsSource == null || rowIndex >= _contextsSource.Count)
                return null;

            return (this.Rows[rowIndex].DataBoundItem as ContextRecord).Context;
        }

        #region ACCESSORS

        // Removes column additions from the designer.  We don't the designer to add columns, we'll do it ourselves!
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public DataGridViewColumnCollection Columns
        {
            get { return base.Columns; }
        }

        #endregion ACCESSORS

        #region FUNCTIONS

        /// <summary>
        /// The column Name strings here must match those tested in the formatting handler.
        /// AutoGenerateColumns is off and no DataPropertyName is set, so the grid adds no columns
        /// of its own and all values are supplied by that handler.
        /// </summary>
        private void InitColumns()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.AutoGenerateColumns = false;

            DataGridViewImageColumn imgColumn = new DataGridViewImageColumn();
            imgColumn.HeaderText = "";
            imgColumn.Name = "Image";
            imgColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            imgColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;            
            this.Columns.Add(imgColumn);

            DataGridViewTextBoxColumn callerNameColumn = new DataGridViewTextBoxColumn();
            callerNameColumn.HeaderText = "Event";
            callerNameColumn.Name = "Context";
            callerNameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            callerNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Columns.Add(callerNameColumn);

            DataGridViewTextBoxColumn callDepthColumn = new DataGridViewTextBoxColumn();
            callDepthColumn.HeaderText = "Call Depth";
            callDepthColumn.Name = "CallDepth";
            callDepthColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            callDepthColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Columns.Add(callDepthColumn);

            DataGridViewTextBoxColumn scriptLocationColumn = new DataGridViewTextBoxColumn();
            scriptLocationColumn.HeaderText = "Script Location";
            scriptLocationColumn.Name = "ScriptLocation";
            scriptLocationColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            scriptLocationColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Columns.Add(scriptLocationColumn);

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        void ContextsGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The grid may ask for rows beyond the bound list, such as the new-row row; those rows
            // are skipped here.
            if (_contextsSource == null || e.RowIndex >= _contextsSource.Count)
                return;

            ContextRecord r = this.Rows[e.RowIndex].DataBoundItem as ContextRecord;
            if (r == null)
                return;

            if (this.Columns[e.ColumnIndex].Name == "Image")
            {
                // Request for the cell image...
                e.Value = r.Context == _dbgContext ? _curContextIndicator : _emptyImage;
                e.FormattingApplied = true;
                return;
            }
            else if (this.Columns[e.ColumnIndex].Name == "Context")
            {
                e.CellStyle.WrapMode = DataGridViewTriState.True;
                
                string contextText = r.Context.Description;
                if (string.IsNullOrEmpty(contextText))
                    contextText = "<Unknown task>";

                e.CellStyle.ForeColor = r.Context == _dbgContext ? Color.DarkGreen : SystemColors.WindowText;
                e.Value = contextText;
                e.FormattingApplied = true;
            }
            else if (this.Columns[e.ColumnIndex].Name == "CallDepth")
            {
                e.CellStyle.WrapMode = DataGridViewTriState.True;

                // Call depth is shown counting from one, so a depth of 0 displays as "1".
                e.Value = (r.Context.CallDepth + 1).ToString();
                e.FormattingApplied = true;
            }
            else if (this.Columns[e.ColumnIndex].Name == "ScriptLocation")
            {
                e.CellStyle.WrapMode = DataGridViewTriState.True;

                // A context with no current node leaves the location cell empty; the fallback name
                // is used only when a node exists.
                string scriptName = r.Context.CurrentNode == null ? null : r.Context.CurrentNode.ScriptNode.ScriptName;
                if (string.IsNullOrEmpty(scriptName))
                    scriptName = "<Unknown script>";

                e.Value = r.Context.CurrentNode == null ? "" : string.Format("{0}, Line {1}", scriptName, r.Context.CurrentNode.LineNumber + 1);
                e.FormattingApplied = true;
            }
        }

        #region Locate Context

        /// <summary>
        /// Returns the first record whose context is the same object, or null when there is none or
        /// no list exists yet.
        /// </summary>
        private ContextRecord FindContextRecord(AseContext context)
        {
            if (_contextsSource == null)
                return null;

            ContextRecord r = null;

            foreach (ContextRecord record in _contextsSource)
            {
                if (record.Context == context)
                {
                    r = record;
                    break;
                }
            }

            return r;
        }

        #endregion Locate Context

        #endregion FUNCTIONS   

        #region HELPER CLASSES

        /// <summary>
        /// Container for context info.
        /// </summary>
        private class ContextRecord
        {
            /// <summary>
            /// A record is matched to its context by reference, and the flag below is meaningful
            /// only during UpdateContexts.
            /// </summary>
            public AseContext Context;
            public bool WasSeenDuringUpdate;
        }
        #endregion HELPER CLASSES
    }
}
