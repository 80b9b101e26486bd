using System.Drawing;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Interfaces;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// The program's own message box, shown over the page as a popup.
	/// </summary>
	[Collection("Started program")]
	public class PopupTests
	{
		[Fact]
		public void TheMessageBoxHandsBackTheAnswerClickedAndCloses()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				app.Window.Mode = ApplicationMode.Use;
				AtomMessageBox box = new AtomMessageBox(app.Main, "Keep the changes?", "Yes", DialogReturn.Yes,
					"No", DialogReturn.No, null, DialogReturn.None);
				Assert.True(box.ShowPopup(true, Color.Black, Point.Empty, HorizontalJust.Center, VerticalJust.Center));
				Assert.Same(box, app.Main.TopPage);

				Button no = null;
				foreach (PelteMex.Atom.Atom child in box.Children)
					if (child is Button && ((Button)child).Text == "No")
						no = (Button)child;
				app.Click(no);
				Assert.Equal(DialogReturn.No, box.DialogReturn);
				Assert.Equal("Home", app.Main.TopPage.Name);
			}
		}
	}
}
