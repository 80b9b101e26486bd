/*
 * Modal editor for one column's name, description, value type and constraint. The full column list
 * is used only to check that the name is unique. Nothing is written to the column until OK passes
 * every check. Setting DialogResult to None keeps the dialog open after a failed check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Win32;

using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
	public partial class DataColumnProperties : Form
	{
		#region constructor(s)
		public DataColumnProperties()
		{
			InitializeComponent();
			_name.KeyPress += new KeyPressEventHandler(_name_KeyPress);
		}

		/// <summary>
		/// A column whose type is still None starts as Text with the type list enabled; a column
		/// that already has a type keeps it locked. SetConstraint reads _column, so the fields are
		/// set first.
		/// </summary>
		public DataColumnProperties(List<AseTableColumn> columns, AseTableColumn column, MpsProject project) : this()
		{
			_project = project;
			_columns = columns;
			_column = column;

			if (_column.Name != null)
				_name.Text = _column.Name;
			if (_column.Description != null)
				_description.Text = _column.Description;

			if (column.ValueType == AseValueType.None)
				column.ValueType = AseValueType.Text;
			else
				_typeList.Enabled = false;
			_typeList.AddTypeItems(column.ValueType);

			SetConstraint();
		}
		#endregion constructor(s)

		#region UI Methods
		private void _okButton_Click(object sender, EventArgs e)
		{
			// OK always applies the dialog's values: description, constraint and pasted-name
			// changes are not tracked as edits, so pressing OK counts as one.
			_didEdit = true;
			if (!_didEdit)
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			
			string name = _name.Text.Trim();
			string msg = "";
			// Checks run in order: name rules, then the constraint, then a case-insensitive
			// duplicate test. The duplicate test skips this column by reference, so renaming "Age"
			// to "AGE" on the same column passes.
			if (!NameValidator.NameIsValid(NameValidator.Type.Object, _name.Text, "Column", out msg))
			{
				MessageBox.Show(msg, "Error");
				DialogResult = DialogResult.None;
				return;
			}

			if (!_constraintEditor.ValidateConstraint())
			{
				DialogResult = DialogResult.None;
				return;
			}
			foreach (AseTableColumn column in _columns)
			{
				if (column != _column && string.Equals(column.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					MessageBox.Show("Can not have duplicate column names", "Error");
					DialogResult = DialogResult.None;
					return;
				}
			}

			_column.Name = name;
			_column.Description = _description.Text;
			_column.ValueType = _typeList.GetCurType();
			_constraintEditor.GetConstraint(_column.Constraint);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void _name_KeyPress(object sender, KeyPressEventArgs e)
		{
			_didEdit = true;
			// Keys the validator rejects are marked handled and never reach the text box.
			if (!NameValidator.KeyPressValid(NameValidator.Type.Object, e.KeyChar))
			{
				e.Handled = true;
			}
		}

		private void _typeList_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetConstraint();			
		}
		#endregion UI Methods

		#region implement helpers
		/// <summary>
		/// Rebuilds the constraint editor for the chosen type, then resizes while keeping the space
		/// from the OK button's top to the bottom. With height 323 and OK at 290 that space is 33,
		/// so an editor ending at 280 gives 280 + 10 + 33 = 323.
		/// </summary>
		private void SetConstraint()
		{
			AseValueType type = _typeList.GetCurType();
			_constraintEditor.SetConstraint(_project, type, _column.Constraint);
			ClientSize = new System.Drawing.Size(ClientSize.Width, _constraintEditor.Bottom + 10 + (ClientSize.Height - _okButton.Top));
		}
		#endregion implement helpers


		#region Data members

		private class TypeItem
		{
			public string Name;
			public AseValueType Type;
			public TypeItem(AseValueType type) : this(type.ToString(), type)
			{
			}
			public TypeItem(string name, AseValueType type)
			{
				Name = name;
				Type = type;
			}
			public override string ToString()
			{
				return Name;
			}
		}
		private ProjectSys.MpsProject _project;
		private List<AseTableColumn> _columns;
		private AseTableColumn _column;
		private bool _didEdit;
		
		#endregion Data members
	}
}
