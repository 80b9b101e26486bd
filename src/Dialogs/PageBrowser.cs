/*
 * Provides a page-browsing control: it fixes the search type to pages, keeps its view setting
 * under its own key, and builds context menus whose items depend on what is selected and on
 * whether the current location is a plain folder rather than an activity or a tag. Menu handlers
 * act either on CurrentItems or on the current folder location, and each successful change ends in
 * RefreshUI, which redraws and notifies the application. Paste reads _copyList and _copy, which
 * this class does not declare, and clears _copyList once it is done. Every name prompt goes
 * through GetNameString, which loops until the target folder accepts the name. Deletion first
 * checks, recursively, that no affected page is open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.DesignerCore.Properties;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using DataManager;
using ProjectSys;
using PelteMex.Atom;
using PelteMex.AppManager;
using System.Drawing.Imaging;
using PelteMex.WinControls;
using Resources = PelteMex.CoreDialogs.Resources;

namespace PelteMex.Dialogs
{
	public class PageBrowser : BrowserCtrlBase
	{
		/// <summary>
		/// Gives the base class no tag manager for folders; it gets null.
		/// </summary>
		public override TagManager FolderManager
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Load and save must use the same key, "PageBrowserView", so a saved view is found again.
		/// </summary>
		public override bool LoadViewSetting(out View view)
		{
			return base.LoadViewSetting("PageBrowserView", out view);
		}

		protected override void SaveViewSetting(View view)
		{
			base.SaveViewSetting("PageBrowserView", view);
		}

		public PageBrowser()
		{
			SetSearchType(SearchType.Page);
		}

		/// <summary>
		/// True only when the folder location is not an MpsProject (an activity) and no tag
		/// location is set. For example, browsing a tag gives false even if the folder location is
		/// a plain folder.
		/// </summary>
		protected bool InFolder()
		{
			return !(GetCurrentLocation(SearchEntryType.Folder) is MpsProject) && (GetCurrentLocation(SearchEntryType.Tag) == null);
		}

		protected override string ObjectName()
		{
			return "Page";
		}

		/// <summary>
		/// Background menu items are offered only in folder mode. Paste appears whenever _copyList
		/// is non-null, even if it is empty; Paste then simply returns.
		/// </summary>
		protected override void AddStaticTasks(ContextMenuStrip menu)
		{
			if (!InFolder())
				return;
			
			if (AppManager != null)
				menu.Items.Add("New Page", Resources.NewDocumentHS, new EventHandler(CreateNewPage));
			menu.Items.Add("New Folder", DesignerCore.Properties.Resources.NewFolderHS, new EventHandler(NewFolder));
			if (_copyList != null)
				menu.Items.Add("Paste", DesignerCore.Properties.Resources.PasteHS, new EventHandler(Paste));
		}

		/// <summary>
		/// Cut is offered only in folder mode, while Copy, Delete and Rename are always offered.
		/// </summary>
		protected override void AddSingleFolderTasks(ContextMenuStrip menu)
		{
			menu.Items.Add("Open", Resources.openHS, new EventHandler(OpenFolder));

			if (InFolder())
				menu.Items.Add("Cut", DesignerCore.Properties.Resources.CutHS, new EventHandler(Cut));
			menu.Items.Add("Copy", DesignerCore.Properties.Resources.CopyHS, new EventHandler(Copy));
			menu.Items.Add("Delete", DesignerCore.Properties.Resources.DeleteHS, new EventHandler(Delete));
			menu.Items.Add("Rename", DesignerCore.Properties.Resources.RenameFolderHS, new EventHandler(Rename));
		}

		protected override void AddSingleObjectTasks(ContextMenuStrip menu)
		{
			if (InFolder())
				menu.Items.Add("Cut", DesignerCore.Properties.Resources.CutHS, new EventHandler(Cut));
			menu.Items.Add("Copy", DesignerCore.Properties.Resources.CopyHS, new EventHandler(Copy));
			menu.Items.Add("Rename", DesignerCore.Properties.Resources.RenameFolderHS, new EventHandler(Rename));
			// Delete needs AppManager, because CheckDeletingPage refuses every page when there is
			// none.
			if (AppManager != null)
				menu.Items.Add("Delete", DesignerCore.Properties.Resources.DeleteHS, new EventHandler(Delete));

			menu.Items.Add("Save Screenshot", DesignerCore.Properties.Resources.InsertPictureHS, new EventHandler(SavePageScreenshot));
		}

        protected override void AddSingleTagTasks(ContextMenuStrip menu)
        {
            menu.Items.Add("Open", Resources.openHS, new EventHandler(OpenFolder));
        }

		protected override void AddMultipleObjectAndFolderTasks(ContextMenuStrip menu)
		{
			if (InFolder())
				menu.Items.Add("Cut", DesignerCore.Properties.Resources.CutHS, new EventHandler(Cut));
			menu.Items.Add("Copy", DesignerCore.Properties.Resources.CopyHS, new EventHandler(Copy));
			if (AppManager != null)
				menu.Items.Add("Delete", DesignerCore.Properties.Resources.DeleteHS, new EventHandler(Delete));
		}

		protected override void AddMultipleObjectTasks(ContextMenuStrip menu)
		{
			if (InFolder())
				menu.Items.Add("Cut", DesignerCore.Properties.Resources.CutHS, new EventHandler(Cut));
			menu.Items.Add("Copy", DesignerCore.Properties.Resources.CopyHS, new EventHandler(Copy));
			if (AppManager != null)
				menu.Items.Add("Delete", DesignerCore.Properties.Resources.DeleteHS, new EventHandler(Delete));
		}

		protected override void AddMultipleFolderTasks(ContextMenuStrip menu)
		{
			if (InFolder())
				menu.Items.Add("Cut", DesignerCore.Properties.Resources.CutHS, new EventHandler(Cut));
			menu.Items.Add("Copy", DesignerCore.Properties.Resources.CopyHS, new EventHandler(Copy));
			if (AppManager != null)
				menu.Items.Add("Delete", DesignerCore.Properties.Resources.DeleteHS, new EventHandler(Delete));
		}

		/// <summary>
		/// Outside folder mode the folder entries are built from the first selected item, so this
		/// expects CurrentItems to hold at least one entry.
		/// </summary>
		protected override void AddNavigationTasks(ContextMenuStrip menu)
		{
			if (!InFolder())
				AddFoldersToMenu(CurrentItems[0]);

			AddTagsToMenu(CurrentItems);
		}

		/// <summary>
		/// Creates an MpsProject, which is an activity, inside the current DataFolder. With ofChild
		/// true the name is checked among that folder's children, and the default name is built
		/// from the folder's own type label, e.g. "New User Folder".
		/// </summary>
		private void NewFolder(object sender, EventArgs e)
		{
			object folderObject = null;
			GetCurrentLocation(SearchEntryType.Folder, ref folderObject);

			if (folderObject == null)
				return;

			DataFolder folder = folderObject as DataFolder;
			if (folder == null)
				return;

			string nameString = GetNameString(folder, GetFriendlyName(folder), true);

			if (string.IsNullOrEmpty(nameString))
				return;

			MpsProject project = new MpsProject(nameString);
			folder.Add(project);

			RefreshUI();
		}

		/// <summary>
		/// With no selection, the target is the current folder location. With exactly one selected
		/// folder, the target is that folder.
		/// </summary>
		private void Paste(object sender, EventArgs e)
		{
			if (_copyList == null || _copyList.Count == 0)
				return;

			DataFolder folder = null;

			if (CurrentItems == null)
			{
				object folderObject = null;
				GetCurrentLocation(SearchEntryType.Folder, ref folderObject);

                if (folderObject == null)
                    return;

				folder = folderObject as DataFolder;

				if (folder == null)
					return;
			}
            else if ((CurrentItems.Length == 1) && (CurrentItems[0].ResultType == SearchResultType.Folder))
			{
                folder = CurrentItems[0].ResultObject as DataFolder;
			}

			// Entries whose object is not a DataRecord are skipped rather than stopping the paste.
			foreach (LWData.SearchResult result in _copyList)
			{
				DataRecord rec = result.ResultObject as DataRecord;

				if (rec == null)
					continue;

				// _copy chooses between duplicating the record and moving it out of its old
				// folder.
				if (_copy)
				{
					rec.CopyTo(folder);
				}
				else
				{
					rec.MoveTo(folder);
				}
			}

			// Clearing the list means the same items cannot be pasted twice, and the Paste menu
			// item disappears.
			_copyList = null;

			RefreshUI();
		}

		/// <summary>
		/// With ofChild false, the name is validated in the record's FirstParent, and the record's
		/// own ID is passed so it can be told apart from its siblings.
		/// </summary>
		private void Rename(object sender, EventArgs e)
		{
			if (CurrentItems == null || CurrentItems.Length != 1)
				return;

            DataRecord record = CurrentItems[0].ResultObject as DataRecord;
			if (record == null)
				return;

			string nameString = GetNameString(record, GetFriendlyName(record), false);

			if (string.IsNullOrEmpty(nameString))
				return;

			if (!record.Rename(nameString))
				return;

			RefreshUI();
		}

		private void Delete(object sender, EventArgs e)
		{
			// Both No and Cancel abort. The question is asked before the selection is checked.
			if (MessageBox.Show("Are you sure you want to delete the selected items?", "Delete Items",
				MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
				return;

			if (CurrentItems == null || CurrentItems.Length == 0)
				return;

			foreach (LWData.SearchResult result in CurrentItems)
			{
				DataRecord record = result.ResultObject as DataRecord;
				// An activity is deleted only if no page anywhere beneath it is open. An item that
				// is in use is reported and skipped, while the other items are still deleted.
				if (record.ObjectTypeID == (int) MpsObjectType.Project)
				{
					if (!CheckDeletingFolder((MpsProject)record))
					{
						MessageBox.Show("The activity \"" + record.Name +
										"\" is currently in use and will not be deleted", "Error"
										, MessageBoxButtons.OK);
						continue;
					}
				}
				else if (record.ObjectTypeID == (int) MpsObjectType.Page)
				{
					if (!CheckDeletingPage((MpsPage)record))
					{
						MessageBox.Show("The page \"" + record.Name +
										"\" is currently in use and will not be deleted", "Error"
										, MessageBoxButtons.OK);
						continue;
					}
				}
				record.Delete();
			}

			RefreshUI();
		}

		/// <summary>
		/// Needs an open main window, and the current folder location must be an activity
		/// (MpsProject), because pages are created there.
		/// </summary>
		private void CreateNewPage(object sender, EventArgs e)
		{
			if (AppManager == null)
				return;

			if (AppManager.AppUI.CurrentWindow == null)
				return;

			MainWindow window = AppManager.AppUI.CurrentWindow.MainWindow;

			if (window == null)
				return;

			object folderObject = null;
			GetCurrentLocation(SearchEntryType.Folder, ref folderObject);

			if (folderObject == null)
				return;

			MpsProject folder = folderObject as MpsProject;

			if (folder == null)
				return;

            // The name is checked among the activity's pages (ofChild true), which also offers a
            // unique default name.
            string nameString = GetNameString(folder, GetFriendlyName((int)MpsObjectType.Page), true);

			if (string.IsNullOrEmpty(nameString))
				return;

			NewPageData data = new NewPageData();
            // The user chooses the page size and an optional template page, LikePage. Any answer
            // but Yes cancels before anything is created.
            if (AppManager.AppUI.QueryNewPage(data, NewPageQueryType.StandardPageSelect) != QueryResult.Yes)
				return;

			NewPageProps data1 = new NewPageProps(folder, nameString, data.Size);

			Page.NewPage(window, data1, data.LikePage);

			RefreshUI();
		}

		/// <summary>
		/// Writes the page's stored thumbnail as a BMP. The thumbnail is loaded only after the user
		/// picks a file, and if it is null nothing is written.
		/// </summary>
		private void SavePageScreenshot(object sender, EventArgs e)
		{
			if (CurrentItems == null || CurrentItems.Length != 1)
				return;

            MpsPage page = CurrentItems[0].ResultObject as MpsPage;
			if (page == null)
				return;

			SaveFileDialog dialog = new SaveFileDialog();
			dialog.RestoreDirectory = true;
			dialog.Filter = @"Bitmap(*.bmp)|*.bmp";

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				System.Drawing.Image img = page.LoadThumbnail();
				if (img != null)
					img.Save(dialog.FileName, ImageFormat.Bmp);
			}
		}

		/// <summary>
		/// Redraws this control first, then tells the application that the project changed, when an
		/// AppManager exists.
		/// </summary>
		private void RefreshUI()
		{
			Refresh();
			if (AppManager != null)
				AppManager.AppUI.OnProjectChanged();
		}

		private string GetFriendlyName(DataRecord record)
		{
			if (record == null)
				return null;

			return GetFriendlyName(record.ObjectTypeID);
		}

		/// <summary>
		/// Maps a type ID to the label used in prompts and default names. Unknown IDs give null,
		/// which GetNameString replaces with "Item".
		/// </summary>
		private string GetFriendlyName(int objectTypeID)
		{
			switch (objectTypeID)
			{
				case (int)MpsObjectType.Page:
					return "Page";
				case (int)MpsObjectType.Project:
					return "Activity";
				case (int)MpsObjectType.Macro:
					return "Macro";
				case (int)MpsObjectType.RootProject:
					return "Project";
				case (int)MpsObjectType.SystemFolder:
					//  special case folders
					return "System Folder";
				case (int)MpsObjectType.Table:
					return "Table";
				case (int)MpsObjectType.Folder:
					//  special case folders
					return "User Folder";
				case (int)MpsObjectType.VariableStore:
					return "Variable";
			}

			return null;
		}

		/// <summary>
		/// If ofChild is true, record is the folder that will receive a new child, and the default
		/// is a unique "New &lt;label&gt;" from that folder. Otherwise record is being renamed, its
		/// FirstParent is the folder checked, and the default is this control's Text.
		/// </summary>
		private string GetNameString(DataRecord record, string friendlyName, bool ofChild)
		{
			DataManager.DataFolder folder;

			if (ofChild)
				folder = record as DataManager.DataFolder;
			else
				folder = record.FirstParent;

			if (folder == null)
				return null;

			if (friendlyName == null)
				friendlyName = "Item";

			string destString = null;
			string errString = null;
			int errStart = 0;

			// Repeats until ValidateName accepts the name. Each rejection shows the error and asks
			// again, and cancelling the prompt returns null.
			while (true)
			{
                var request = new StringRequest();

				if (
                    !request.GetText((friendlyName + " Name"), "Name",
									 (ofChild
									 ? folder.GenerateUniqueName("New " + friendlyName)
										  : Text), out destString))
					return null;

				//  check for uniqueness
				if (
					folder.ValidateName(destString, (ofChild) ? -1 : record.RecordID,
										friendlyName, -1, out errString, out errStart))
					break;

				MessageBox.Show(errString, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return destString;
		}

		/// <summary>
		/// Walks the activity's direct records, recursing into nested activities. It returns false
		/// as soon as any page is refused, and records of other types do not block deletion.
		/// </summary>
		private bool CheckDeletingFolder(MpsProject project)
		{
			foreach (DataRecord record in ((DataFolder)project))
			{
				if (record.ObjectTypeID == (int) MpsObjectType.Page)
				{
					if (!CheckDeletingPage((MpsPage) record))
						return false;
				}
				else if (record.ObjectTypeID == (int) MpsObjectType.Project)
				{
					if (!CheckDeletingFolder((MpsProject)record))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A page may be deleted only when an AppManager exists and reports that the page is not
		/// open.
		/// </summary>
		private bool CheckDeletingPage(MpsPage page)
		{
			if (AppManager == null)
				return false;

			if (AppManager.IsPageOpen(page.RecordID))
				return false;
			
			return true;
		}
	}
}
