/*
 * A grid of watch expressions, each evaluated against a project context and an execution context,
 * with the result shown as text. Rows are bound to a sortable binding list of row records. Init
 * creates that list, and AddExpression creates it on first use. UpdateExpressions stores both
 * contexts and re-evaluates every row, while ending a cell edit re-evaluates only that row. Each
 * record keeps the raw result object as well as its text, so clicking a row whose result is an XML
 * node opens an XPath test dialog on that node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using PelteMex.AseCore.Engine;
using PelteMex.DesignerCore.Dialogs;
using PelteMex.Dialogs;

namespace PelteMex.DesignerCore
{
    internal class EvaluatorGridView : DataGridView
    {
        /// <summary>
        /// The binding item for one row. Expression and Value feed the two columns through
        /// DataPropertyName, and Object holds the raw result of the last evaluation.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private class EvaluatorRowRecord
        {
            public string Expression { get; set; }
            public string Value { get; set; }
            public object Object { get; set; }

            /// <summary>
            /// Hash of the displayed text, or 0 when the text is null. EvaluateRow compares a new
            /// result's hash against it to skip rows whose text has not changed.
            /// </summary>
            public int ValueHashCode
            {
                get
                {
                    if (Value != null)
                        return Value.GetHashCode();
                    return 0;
                }
            }
        }

        SortableBindingList<EvaluatorRowRecord> _expressionsSource;

        ProjectSys.MpsContext _projectContext;
        ProjectSys.MpsContext.MpsExecContext _evalContext;

        /// <summary>
        /// AutoGenerateColumns is off so only the two columns built in InitColumns appear. Users
        /// can delete rows, but new rows come only from AddExpression.
        /// </summary>
        public EvaluatorGridView()
            : base()
        {
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = true;
            this.AutoGenerateColumns = false;
            this.RowHeadersVisible = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            
            this.CellEndEdit += new DataGridViewCellEventHandler(EvaluatorGridView_CellEndEdit);
            this.CellContentClick += new DataGridViewCellEventHandler(EvaluatorGridView_CellContentClick);
        }

        /// <summary>
        /// Builds two sortable text columns that fill the grid's width. Value is read-only because
        /// each evaluation overwrites it.
        /// </summary>
        private void InitColumns()
        {
            ((ISupportInitialize)this).BeginInit();

            DataGridViewTextBoxColumn column;

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = "Expression";
            column.Name = "Expression";
            column.DataPropertyName = "Expression";
            column.SortMode = DataGridViewColumnSortMode.Automatic;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.ReadOnly = false;
            this.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.HeaderText = "Value";
            column.Name = "Value";
            column.DataPropertyName = "Value";
            column.SortMode = DataGridViewColumnSortMode.Automatic;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.ReadOnly = true;
            this.Columns.Add(column);

            ((ISupportInitialize)this).EndInit();
        }

        public ProjectSys.MpsContext ProjectContext
        {
            get
            {
                return _projectContext;
            }
        }

        public AseContext Context
        {
            get
            {
                return _evalContext;
            }
        }

        /// <summary>
        /// Columns are not built in design mode. Each call adds another pair of columns and swaps
        /// in a new, empty list, which drops the expressions already in the grid.
        /// </summary>
        public void Init()
        {
            if (!this.DesignMode)
                this.InitColumns();

            _expressionsSource = new SortableBindingList<EvaluatorRowRecord>();
            this.DataSource = _expressionsSource;
        }

        /// <summary>
        /// EndEdit commits any pending edit before the new record is added. A null expression
        /// becomes an empty string. The loop selects only the new row and opens its Expression cell
        /// for editing.
        /// </summary>
        public void AddExpression(string expression)
        {
            if (_expressionsSource == null) this.Init();
            this.EndEdit();

            EvaluatorRowRecord err = _expressionsSource.AddNew();
            err.Expression = expression==null ? "" : expression;
            err.Value = "";
            foreach (DataGridViewRow row in Rows)
            {
                row.Selected = row.DataBoundItem == err;
                if (row.Selected)
                {
                    this.CurrentCell = row.Cells[0];
                    this.BeginEdit(true);
                }
            }
        }

        /// <summary>
        /// CancelEdit drops any edit in progress. The selected records are collected first and
        /// removed afterwards, so SelectedRows is not read while the list is changing.
        /// </summary>
        public void RemoveSelectedExpressions()
        {
            this.CancelEdit();

            List<EvaluatorRowRecord> recordsToRemove = new List<EvaluatorRowRecord>();
            for(int i=0; i<this.SelectedRows.Count; i++)
            {
                recordsToRemove.Add(this.SelectedRows[i].DataBoundItem as EvaluatorRowRecord);
            }

            foreach(EvaluatorRowRecord erc in recordsToRemove)
            {
                _expressionsSource.Remove(erc);
            }
        }

        /// <summary>
        /// Evaluation needs both contexts to be non-null; otherwise every row shows &lt;No
        /// Context&gt;.
        /// </summary>
        public void UpdateExpressions(ProjectSys.MpsContext projectContext, ProjectSys.MpsContext.MpsExecContext evalContext)
        {
            _projectContext = projectContext;
            _evalContext = evalContext;
            EvaluateExpressions();
        }

        private void EvaluateExpressions()
        {
            foreach(DataGridViewRow row in Rows)
            {
                EvaluateRow(row, _evalContext);
            }
        }

        /// <summary>
        /// Index-based overload used by the end-of-edit handler.
        /// </summary>
        private void EvaluateRow(int index, AseContext context)
        {
            EvaluateRow(Rows[index], context);
        }

        /// <summary>
        /// Evaluates with the stored _projectContext and _evalContext and turns the result into
        /// text. Null becomes NULL, a string is wrapped in double quotes, an XML node is cut to 500
        /// characters, and anything else uses ToString.
        /// </summary>
        private void EvaluateRow(DataGridViewRow row, AseContext context)
        {
            EvaluatorRowRecord erc = row.DataBoundItem as EvaluatorRowRecord;
            if (erc == null)
                return;

            string newstr = null;

            if (_projectContext == null || _evalContext == null)
            {
                newstr = "<No Context>";
            } 
            else
            {
                // Evaluate the expression and format it for the UI.
                erc.Object = _projectContext.Evaluate(erc.Expression, _evalContext);

                if(erc.Object == null)
                {
                    newstr = "NULL";
                }
                else if (erc.Object is string)
                {
                    newstr = string.Format("\"{0}\"", ((string)erc.Object).ToString());
                }
                else if (erc.Object is AseXmlNode)
                {
                    // Example: a 1,200-character node keeps its first 500 characters, followed by
                    // [truncated].
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(((erc.Object as AseXmlNode)).ToString());
                    if(sb.Length > 500)
                    {
                        sb.Length = 500;
                        sb.Append("[truncated]");
                    }

                    newstr = sb.ToString();
                }
                else
                {
                    newstr = erc.Object.ToString();
                }
            }

            // Value is written and the row redisplayed through ResetItem only when the new text's
            // hash differs from the stored one. This skips redraws when the text is unchanged.
            if( (newstr==null ? 0 : newstr.GetHashCode()) != erc.ValueHashCode)
            {
                erc.Value = newstr;
                _expressionsSource.ResetItem(row.Index);
            }
        }

        /// <summary>
        /// Negative indexes come from header clicks. Only an AseXmlNode result opens the XPath
        /// dialog, which is modal and disposed when it closes.
        /// </summary>
        void EvaluatorGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            EvaluatorRowRecord erc = this.Rows[e.RowIndex].DataBoundItem as EvaluatorRowRecord;
            if (erc == null)
                return;

            if(erc.Object != null)
            {
                AseXmlNode axn = erc.Object as AseXmlNode;
                if(axn != null)
                {
                    using (XPathTestForm xpath = new XPathTestForm())
                    {
                        xpath.Init(axn, _evalContext);
                        xpath.ShowDialog(this);
                    }
                }
            }
        }

        /// <summary>
        /// Shows an edited expression's value as soon as editing ends, without waiting for the next
        /// UpdateExpressions.
        /// </summary>
        void EvaluatorGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.EvaluateRow(e.RowIndex, _evalContext);
        }
    }
}
