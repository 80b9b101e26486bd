/*
 * Extends the basic symbol settings panel by showing its symbol-browser, vocabulary-browser and
 * import buttons and supplying their actions. The symbol browser first offers to save unsaved
 * settings. Import reads one or more legacy library files into a named library. When that library
 * did not exist before, the panel's library list is rebuilt and the panel is marked dirty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PelteMex.Dialogs;
using PelteMex.AppManager;
using PelteMex.Interfaces;
using PelteMex.WinControls;
using PelteMex.LWData;
using PelteMex.TitanConverter;

namespace PelteMex.DesignerCore.Dialogs
{
	public class SymbolSettings : BasicSymbolSettings
	{
		AppMngr _appMngr;

		public SymbolSettings(AppMngr appMgr)
			:base(appMgr)
		{
			_symBrowserBtn.Visible = true;
			_dictBrowswerBtn.Visible = true;
			this.importButton.Visible = true;
			_appMngr = appMgr;
		}


		protected override void _symBrowserBtn_Click(object sender, EventArgs e)
		{
			// If the user has made changes, remind him about them and ask if he wants to save
			// his changes before continuing.
			
			if (base.IsDirty)
			{
				// Saving and marking clean happen only on Yes; on No the browser still opens and
				// the unsaved changes stay pending.
				if (System.Windows.Forms.MessageBox.Show("You have made changes to the symbol settings.  Do you wish to apply and save these changes before browsing the symbols?",
				"Symbol Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					this.OnSaveSettings();
					this.MarkClean();
				}
			}

			PelteMex.Dialogs.Browser b = new PelteMex.Dialogs.Browser(SearchType.Symbol, _appMngr);
			b.ShowDialog();
		}


		protected override void _dictBrowswerBtn_Click(object sender, EventArgs e)
		{
			// The vocabulary browser is opened without an application manager, unlike the symbol
			// browser.
			PelteMex.Dialogs.Browser b = new PelteMex.Dialogs.Browser(SearchType.Vocabulary, null);
			b.ShowDialog();
		}

		protected override void importButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog openDialog = new OpenFileDialog();
			openDialog.Title = "Select Evnelia PC2 Library File";
			openDialog.Filter = "Evnelia PC2 Library File (*.pc2)|*.pc2";
			// Starts in the legacy program's bitmap folder read from the registry, falling back to
			// the user's Personal folder when that directory does not exist.
			openDialog.InitialDirectory = AtlasPort.GetTitanFolderFromRegistry(TitanFolderEnum.BMP);
			if (!System.IO.Directory.Exists(openDialog.InitialDirectory))
			{
				openDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			openDialog.Multiselect = true;

			if (openDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			List<string> fileList = new List<string>(openDialog.FileNames);
			if (fileList.Count == 0)
			{
				return;
			}

			// Only the first selected path is checked against the known commercial library names;
			// answering No cancels the whole import.
			if (fileList[0].Contains("MJ Symbols") || fileList[0].Contains("MJ Symbols - Additional"))
			{
				if (MessageBox.Show("It looks like you're trying to import a commercial symbol library from Evnelia.  We recommend that you contact Tobii Peltemex to see if an equivalent library explicitly designed for Evnelia Studio is available.  Such a library will include information that will improve symbol search functionality.\r\n\r\nDo you still wish to import this library?", "Evnelia PC2 Library Import", MessageBoxButtons.YesNo) == DialogResult.No)
				{
					return;
				}
			}

			SymbolLibraryChooser chooser = new SymbolLibraryChooser("My Symbols");
			if (chooser.ShowDialog() == DialogResult.Cancel)
			{
				return;
			}

			string libraryPackageName = chooser.LibraryName;

			// Looked up before importing: a null result means the chosen name had no library yet,
			// so the import creates one.
			SymbolDataManager dsm = LWDataManager.LanguageManager.GetSymbolManager(libraryPackageName);

			Cursor.Current = Cursors.WaitCursor;
			foreach (string file in fileList)
			{
				// Every selected file goes into the same library package; the wait cursor covers
				// the whole loop.
				LWDataManager.LanguageManager.ImportLegacyLibrary(file, libraryPackageName, true);
			}
			Cursor.Current = Cursors.Default;

			if (dsm == null)
			{
				// A new library was created, so the library list is out-of-date.
				List<SymbolDataManager> availableLibraries = LWDataManager.LanguageManager.GetLibraryList(true);
				availableLibraries.Sort(delegate(SymbolDataManager manager1, SymbolDataManager manager2)
				{
					return String.Compare(manager1.LibraryName, manager2.LibraryName);
				});
				// the checks the panel shows stay on the libraries it shows
				Dictionary<string, bool> shown = new Dictionary<string, bool>();
				// Saves the current check state per tag so the rebuild keeps the user's unsaved
				// choices.
				foreach (ListViewItem row in libraryListView.Items)
					shown[(string)row.Tag] = row.Checked;
				libraryListView.Items.Clear();
				foreach (SymbolDataManager dsmManager in availableLibraries)
				{
					ListViewItem libraryRow = new ListViewItem();
					// the composite name, as BasicSymbolSettings' own rows hold it for OnSaveSettings
					libraryRow.Tag = dsmManager.CompositeNameList[0];
					libraryRow.Text = dsmManager.LibraryName;
					bool check;
					// A row that was already shown keeps its check, for example an active library
					// the user unchecked stays unchecked; a row that is new to the list takes its
					// library's IsActive state.
					libraryRow.Checked = shown.TryGetValue((string)libraryRow.Tag, out check) ? check : dsmManager.IsActive;
					libraryRow.ForeColor = libraryRow.Checked ? System.Drawing.Color.Black : System.Drawing.Color.Gray;
					libraryListView.Items.Add(libraryRow);
				}
				// Marks the panel dirty so the rebuilt list, including the new library, is treated
				// as an unsaved change.
				MarkDirty();
			}
		}
	}
}
