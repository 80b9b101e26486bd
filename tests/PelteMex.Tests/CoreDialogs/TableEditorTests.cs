/*
 * Opens the table editor on an in-memory table or list and edits rows through the grid and tool
 * strip as a user would. It then checks that the save button writes the edits back into the
 * variable passed in. Number cells are DvCustomImageCell objects whose Text carries the value, so
 * they are set through Text rather than through the grid's edit control.
 */
using System.Windows.Forms;
using PelteMex.AseCore.Ast;
using PelteMex.CoreDialogs;
using PelteMex.Tests.Shell;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.CoreDialogs
{
	public class TableEditorTests
	{
		[Fact]
		public void RowsAddedInTheEditorAreSavedIntoTheTableUnderItsColumns()
		{
			AseTableVar table = new AseTableVar();
			table.AddColumns(new[] { new AseTableColumn("Name", null, AseValueType.Text, new AseVarConstraint(), 100),
				new AseTableColumn("Age", null, AseValueType.Number, new AseVarConstraint(), 60) });
			// Row values follow the column order: Name, then Age.
			table.AddRow(null, new object[] { "Al", 30.0 });

			using (TableEditor editor = new TableEditor(null, null, null, table, MpsVarFlags.None, false, null))
			{
				editor.Show();
				DataGridView grid = ShellWindow.Named<DataGridView>(editor, "_dataGrid");
				Assert.Equal(2, grid.Columns.Count);
				Assert.Equal("Al", grid.Rows[0].Cells[0].Value);
				// The number 30.0 is shown as the text "30".
				Assert.Equal("30", ((DvCustomImageCell)grid.Rows[0].Cells[1]).Text);

				ShellWindow.Named<ToolStrip>(editor, "_toolStrip").Items["_tsAddRowButton"].PerformClick();
				// the new row's first cell is current and takes what is typed
				Assert.Same(grid.Rows[1].Cells[0], grid.CurrentCell);
				// BeginEdit opens the editing control on the current cell, and EndEdit commits its
				// text to that cell.
				grid.BeginEdit(false);
				grid.EditingControl.Text = "Bo";
				grid.EndEdit();
				((DvCustomImageCell)grid.Rows[1].Cells[1]).Text = "7";
				Modal.Click(editor, "_saveButton");
				Assert.Equal(DialogResult.OK, editor.DialogResult);
			}

			// GetElement numbers rows from 1, so the saved rows are 1 and 2. The Age typed as "7"
			// comes back as the number 7.0.
			Assert.Equal(2, table.Count);
			Assert.Equal("Al", table.GetElement(1, "Name").ToString());
			Assert.Equal("Bo", table.GetElement(2, "Name").ToString());
			Assert.Equal(7.0, table.GetElement(2, "Age"));
		}

		[Fact]
		public void AListGivenItsTypeInTheListSetupTakesValuesOfThatType()
		{
			AseListVar list = new AseListVar();
			using (TableEditor editor = new TableEditor(null, null, null, list, new AseVarConstraint(), MpsVarFlags.None, false, null))
			{
				editor.Show();
				// a list of no type yet is offered Text first
				Modal.WhenShown<ListTypeEditor>(setup => Modal.Click(setup, "_okButton"));
				ToolStrip tools = ShellWindow.Named<ToolStrip>(editor, "_toolStrip");
				tools.Items["_tsPropertiesButton"].PerformClick();
				tools.Items["_tsAddRowButton"].PerformClick();
				DataGridView grid = ShellWindow.Named<DataGridView>(editor, "_dataGrid");
				grid.BeginEdit(false);
				grid.EditingControl.Text = "cow";
				grid.EndEdit();
				Modal.Click(editor, "_saveButton");
			}

			Assert.Equal(AseValueType.Text, list.ValueType);
			// The list's first element is at index 1.
			Assert.Equal("cow", list.GetElement(1).ToString());
		}
	}
}
