/*
 * Opens small WinControls dialogs and answers them from code. Child finds a named control anywhere
 * inside, and Press sends a left mouse press to controls whose OnMouseDown is protected. Modal
 * requests are answered from their Shown event, which fires while GetText or GetInt waits.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.WinControls;
using ListEditor = PelteMex.WinControls.ListEditor.ListEditor;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class SmallDialogTests
	{
		private static T Child<T>(Control parent, string name) where T : Control
		{
			// Single fails the test when no control, or several, share the name.
			return (T)parent.Controls.Find(name, true).Single();
		}

		private static void Press(Control control, int x, int y)
		{
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		[Fact]
		public void ColorPickerTakesANamedColourOrAHueFromTheStrip()
		{
			using (ColorPicker picker = new ColorPicker { Color = Color.FromArgb(128, 10, 20, 30) })
			{
				picker.Show();
				Application.DoEvents();   // paints it: its colour sliders draw over the track bar
				Child<ComboBox>(picker, "_colorsCombo").SelectedItem = "Blue";
				// FromArgb of ToArgb keeps only the ARGB value, because Color equality also
				// compares names; picking Blue also sets alpha to 255 from the starting 128.
				Assert.Equal(Color.FromArgb(255, 0, 0, 255), Color.FromArgb(picker.Color.ToArgb()));

				// The strip runs through the hues from red at its left end.
				Press(Child<PictureBox>(picker, "_hue"), 0, 0);
				Assert.Equal(Color.FromArgb(255, 255, 0, 0), Color.FromArgb(picker.Color.ToArgb()));
			}
		}

		[Fact]
		public void StringRequestReturnsTheTrimmedEntryOnOk()
		{
			using (StringRequest request = new StringRequest())
			{
				request.Shown += (s, e) =>
				{
					Child<TextBox>(request, "_textBox").Text = "  Food page ";
					request.AcceptButton.PerformClick();
				};
				string text;
				Assert.True(request.GetText("Rename", "Name:", "Page 1", out text));
				Assert.Equal("Food page", text);
			}
		}

		[Fact]
		public void StringRequestCancelledReturnsNothingAndNumbersStayInRange()
		{
			string text;
			using (StringRequest request = new StringRequest())
			{
				request.Shown += (s, e) => request.CancelButton.PerformClick();
				Assert.False(request.GetText("Rename", "Name:", "Page 1", out text));
			}
			Assert.Null(text);

			// 15 starts above the range 1 to 10, and even a cancelled request leaves copies at 10.
			int copies = 15;
			using (StringRequest request = new StringRequest())
			{
				request.Shown += (s, e) => request.CancelButton.PerformClick();
				Assert.False(request.GetInt("Print", "Copies:", ref copies, 1, 10));
			}
			Assert.Equal(10, copies);
		}

		[Fact]
		public void ListEditorButtonsMoveAndDeleteTheSelectedRow()
		{
			using (Form form = new Form())
			{
				ListEditor editor = new ListEditor();
				form.Controls.Add(editor);
				form.Show();
				editor.Capabilities = ListEditor.Capability.CanAdd | ListEditor.Capability.CanRemove | ListEditor.Capability.CanMove;
				foreach (string name in new[] { "one", "two", "three" })
					editor.Items.Add(name);
				ToolStrip toolbar = Child<ToolStrip>(editor, "_toolStrip");
				// Sort is not among the capabilities, so its button is not available.
				Assert.False(toolbar.Items["_tsSortBtn"].Available);

				// Moving the last row, three, up swaps it with two; deleting then removes three
				// and leaves the selection on two, the row now at index 1.
				editor.Items[2].Selected = true;
				toolbar.Items["_tsMoveUpBtn"].PerformClick();
				Assert.Equal(new[] { "one", "three", "two" }, editor.Items.Cast<ListViewItem>().Select(item => item.Text));

				toolbar.Items["_tsDeleteBtn"].PerformClick();
				Assert.Equal(new[] { "one", "two" }, editor.Items.Cast<ListViewItem>().Select(item => item.Text));
				Assert.True(editor.Items[1].Selected);
				Assert.True(editor.DidEdit);
			}
		}
	}
}
