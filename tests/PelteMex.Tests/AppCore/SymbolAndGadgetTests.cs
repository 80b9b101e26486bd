using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Charity;
using PelteMex.AppManager;
using PelteMex.Atlas;
using PelteMex.Atom;
using PelteMex.LWData;
using PelteMex.Tests.Atom;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;
using Button = PelteMex.Atom.Button;

namespace PelteMex.Tests.AppCore
{
	/// <summary>
	/// The designer's symbol panel and gadgets in the started program: a symbol put on a button,
	/// and legacy components turned into gadgets when the program starts.
	/// </summary>
	[Collection("Started program")]
	public class SymbolAndGadgetTests
	{
		[Fact]
		public void ASymbolChosenInTheSymbolPanelGoesOntoTheBlankButton()
		{
			using (AtomApp app = new AtomApp())
			{
				// a symbol of the user's own library, added as the symbol browser adds one
				LanguageBoss language = LWDataManager.LanguageManager;
				SymbolDataManager library = language.AddUserLibrary("Fruit.library", "Fruit", "Custom", "test");
				language.AddSymbol(library, new Bitmap(6, 6), new List<string> { "kiwi" },
					new List<TagCore> { TagBoss.Instance.GetTagCore("Generic:Custom") }, PartOfSpeech.Noun);
				Button blank = new Button(app.Main, new Rectangle(10, 10, 100, 80));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", blank);
				Assert.True(blank.IsBlankButton());

				SymbolTool panel = PelteMex.Tests.SymbolEditor.EditorDriver.Find<SymbolTool>(app.Atlas);
				panel.Controls.Find("_searchTB", true)[0].Text = "kiwi";
				((System.Windows.Forms.Button)panel.Controls.Find("_searchBtn", true)[0]).PerformClick();
				DvListView list = ((WinSymToolListView)panel.Controls.Find("_searchResultList", true)[0]).ListView;
				Assert.Equal(1, list.SelectedItems.Count);
				// Enter on the chosen symbol does what a double click does
				list.OnKeyDown(new KeyEventArgs(Keys.Enter));

				Assert.False(blank.IsBlankButton());
				Assert.NotNull(blank.SymbolRef);
			}
		}

		[Fact]
		public void ALegacyComponentBecomesAGadgetWhenTheProgramStarts()
		{
			string templates = StartedProgram.Atlas.AppStrings[(int)AppString.UserTemplatesDir];
			string name = "Hello" + Guid.NewGuid().ToString("N");
			string dvc = Path.Combine(templates, name + ".dvc");
			string gadget = Path.Combine(templates, name + ".bpg");
			// a legacy component file is gzipped XML
			using (FileStream file = File.Create(dvc))
			using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
			using (StreamWriter writer = new StreamWriter(zip))
				writer.Write("<Component><name value=\"Hello\" /><description value=\"A greeting\" /><author value=\"Ann\" />"
					+ "<dateCreated value=\"2010-05-01\" /><componentType class=\"PelteMex.Atom.Button\" key=\"button\">"
					+ "<button name=\"Hello\"><atomOpen><atom name=\"Hello\"><boundingBox X=\"0\" Y=\"0\" Width=\"120\" Height=\"60\" /></atom></atomOpen></button>"
					+ "</componentType></Component>");

			PelteMex.Atlas.Atlas atlas = StartedProgram.Open(new string[0]);
			try
			{
				Assert.False(File.Exists(dvc));
				MpsManager gadgetFile = new MpsManager();
				Assert.True(gadgetFile.Open(gadget));
				try
				{
					ContentPropertyList props = gadgetFile.RootProject.Properties;
					Assert.Equal("A greeting", props[ContentPropertyList.Type.Description]);
					Assert.Equal("Ann", props[ContentPropertyList.Type.CreatedBy]);
					PelteMex.Atom.Atom button = gadgetFile.RootProject.FirstGadget().LoadGadget(atlas.AppMngr.DesignManager.ToolMainWnd);
					Assert.IsType<Button>(button);
					Assert.Equal(new Size(120, 60), button.BoundingBox.Size);
				}
				finally
				{
					gadgetFile.Close();
				}
			}
			finally
			{
				StartedProgram.Close(atlas);
				File.Delete(gadget);
			}
		}
	}
}
