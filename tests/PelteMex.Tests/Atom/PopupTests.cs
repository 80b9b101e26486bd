using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Interfaces;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// The program's own message box, shown over the page as a modal popup that waits for its answer.
	/// </summary>
	[Collection("Started program")]
	public class PopupTests
	{
		[Fact]
		public void TheMessageBoxWaitsOverThePageForTheAnswerClicked()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				app.Window.Mode = ApplicationMode.Use;
				bool shown = false;
				// Reaches the window as a posted message, which only the popup's own wait dispatches.
				app.Window.BeginInvoke((System.Action)(() =>
				{
					AtomMessageBox box = (AtomMessageBox)app.Main.TopPage;
					shown = box.Modal;
					foreach (PelteMex.Atom.Atom child in box.Children)
						if (child is Button && ((Button)child).Text == "No")
							app.Click(child);
				}));
				Assert.Equal(DialogReturn.No, AtomMessageBox.AskYesNo(app.Main, "Keep the changes?"));
				Assert.True(shown);
				Assert.Equal("Home", app.Main.TopPage.Name);
			}
		}
	}
}
