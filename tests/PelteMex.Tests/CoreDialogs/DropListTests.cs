/*
 * Drives the variable constraint editor's drop list inside a shown form. Picking the <new...>
 * entry opens a new-list dialog, which the Type helper fills in. The test then checks that both
 * the constraint and the root project from _mngr hold the new list.
 */
using System.Linq;
using System.Windows.Forms;
using PelteMex.AseCore.Ast;
using PelteMex.CoreDialogs;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.CoreDialogs
{
	public class DropListTests : ProjectFile
	{
		/// <summary>
		/// Fills the dialog's only TextBox with the list name and adds one grid row per value: the
		/// value first, then its upper-case form. For example, "blue" becomes the row ("blue",
		/// "BLUE"), which the LocalizedText assertion reads back.
		/// </summary>
		private static void Type(ScriptNewEnumEditor dlg, string name, params string[] values)
		{
			dlg.Controls.OfType<TextBox>().Single().Text = name;
			DataGridView grid = dlg.Controls.OfType<DataGridView>().Single();
			foreach (string value in values)
				grid.Rows.Add(value, value.ToUpper());
		}

		[Fact]
		public void ADropListMadeFromAVariablesConstraintJoinsTheProjectAndTheConstraint()
		{
			MpsRootProject root = _mngr.RootProject;
			AseEnum sizes = new AseEnum { Name = "Sizes" };
			sizes.Add("s", "Small");
			Assert.True(root.AddEnum(sizes));
			AseVarConstraint constraint = new AseVarConstraint();

			using (Form form = new Form())
			{
				ScriptVariableConstraintEditor editor = new ScriptVariableConstraintEditor();
				form.Controls.Add(editor);
				form.Show();
				editor.SetConstraint(root, AseValueType.DropList, constraint);
				ScriptEnumComboBox dropList = (ScriptEnumComboBox)editor.Controls.Find("_dropList", true)[0];
				// The two items are the project's one enum, Sizes, and the <new...> entry.
				Assert.Equal(2, dropList.Items.Count);

				// choosing <new...> asks for the new list
				Modal.WhenShown<ScriptNewEnumEditor>(dlg =>
				{
					Type(dlg, "Colours", "red", "blue");
					dlg.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
				});
				// The WhenShown handler is registered before this line because setting
				// SelectedIndex to <new...> is what opens the dialog. FindIndex matches items by
				// their ToString text.
				dropList.SelectedIndex = dropList.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "<new...>");
				Assert.True(editor.ValidateConstraint());
				// Copies the editor's choice into the constraint object, which the assertions
				// below read after the form is gone.
				editor.GetConstraint(constraint);
			}

			Assert.Equal(AseVarConstraintType.Enum, constraint.Type);
			Assert.Equal("Colours", constraint.EnumName);
			AseEnum colours = root.GetEnum("Colours");
			Assert.Equal(new[] { "red", "blue" }, colours.Select(v => v.ValueText));
			Assert.Equal("BLUE", colours[1].LocalizedText);
		}
	}
}
