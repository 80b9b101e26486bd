/*
 * Opens dialogs and toolbar items of the started program and drives them by their named controls,
 * then checks what reached the project file, the file system, the symbol library or the
 * notification list. The project comes from the ProjectFile base through _mngr and _file. Modal
 * dialogs are answered by handlers registered with Modal.WhenShown before the call that shows
 * them. Notification checks wait with ShellWindow.WaitFor, since the button and menu change only
 * as the main window's messages run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.AtlasCore.AppManager;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using Charity;
using PelteMex.Tests.Scripting;
using PelteMex.Tests.Shell;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.CoreDialogs
{
	/// <summary>
	/// Dialogs and buttons that need the application started, as the main window starts it.
	/// </summary>
	[Collection("Started program")]
	public class AppDialogTests : ProjectFile
	{
		/// <summary>
		/// The started program's app manager, shared by every test in the collection.
		/// </summary>
		private readonly AppMngr _appMngr = StartedProgram.AppMngr;
		/// <summary>
		/// Set only by the symbol browser test, so Dispose has its file to delete.
		/// </summary>
		private SymbolDataManager _library;

		public override void Dispose()
		{
			// a library made by a test is not left in the user's profile
			if (_library != null)
				File.Delete(_library.FileName);
			base.Dispose();
		}

		[Fact]
		public void VariablesAddedInTheEditorAreSavedToTheProjectWithTheirTypesAndValues()
		{
			MpsVariableStore store = _mngr.RootProject.VariableStore;
			// Two variables in OrderIndex order, so the grid lists score and then old.
			Assert.True(store.AddVariable(new MpsVariable("score", new AseSingleVar(3.0), MpsVarFlags.SaveToProject) { Type = AseValueType.Number, OrderIndex = 0 }));
			Assert.True(store.AddVariable(new MpsVariable("old", new AseSingleVar("x"), MpsVarFlags.None) { Type = AseValueType.Text, OrderIndex = 1 }));

			using (VariableEditor editor = new VariableEditor(_appMngr, store, null))
			{
				editor.Show();
				DataGridView grid = ShellWindow.Named<DataGridView>(editor, "_dataGrid");
				Assert.Equal(new object[] { "score", "old" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["_nameColumn"].Value));
				ToolStrip tools = ShellWindow.Named<ToolStrip>(editor, "_toolStrip");

				// Deleting the current row removes old; the row added next takes index 1 and its
				// name cell becomes current, as checked below.
				grid.CurrentCell = grid.Rows[1].Cells["_nameColumn"];
				tools.Items["_tsDeleteRowButton"].PerformClick();
				tools.Items["_tsAddRowButton"].PerformClick();
				DataGridViewRow row = grid.Rows[1];
				Assert.Same(row.Cells["_nameColumn"], grid.CurrentCell);
				grid.BeginEdit(false);
				grid.EditingControl.Text = "lives";
				grid.EndEdit();
				// The type cell is set directly, and the value through the custom cell's Text.
				row.Cells["_typeColumn"].Value = AseValueType.Number;
				((DvCustomImageCell)row.Cells["_valueColumn"]).Text = "5";
				Modal.Click(editor, "_doneButton");
			}
			// The manager is closed and the file opened again read-only with a fresh manager, so
			// the checks read what was saved: score kept, old gone, lives added with its type and
			// value.
			_mngr.Close();

			MpsManager mngr = new MpsManager();
			Assert.True(mngr.Open(_file, FileAccess.Read));
			MpsVariable[] vars = mngr.RootProject.VariableStore.ToArray();
			Assert.Equal(new[] { "score", "lives" }, vars.Select(v => v.Name));
			Assert.Equal(AseValueType.Number, vars[1].Type);
			Assert.Equal("5", vars[1].InitialValue.ToString());
			mngr.Close();
		}

		[Fact]
		public void ARowAddedAndNamedIsKeptWhenTheEditorCloses()
		{
			using (VariableEditor editor = new VariableEditor(_appMngr, _mngr.RootProject.VariableStore, null))
			{
				editor.Show();
				DataGridView grid = ShellWindow.Named<DataGridView>(editor, "_dataGrid");
				ShellWindow.Named<ToolStrip>(editor, "_toolStrip").Items["_tsAddRowButton"].PerformClick();
				// No cell is chosen first, since the added row's name cell is already current, and
				// Done keeps the edit that is still open.
				grid.BeginEdit(false);
				grid.EditingControl.Text = "lives";
				Modal.Click(editor, "_doneButton");
			}
			Assert.Equal(new[] { "lives" }, _mngr.RootProject.VariableStore.Select(v => v.Name));
		}

		[Fact]
		public void ASoundRecordedFromTheMicrophoneIsHandedOnAsItsFile()
		{
			// the folder recordings are saved in
			string folder = StartedProgram.Atlas.AppStrings[(int)AppString.UserRecordingsDir];
			// The choose dialog's handler registers the recorder's handler before clicking record,
			// so the recorder is answered as soon as it appears.
			Modal.WhenShown<ChooseSoundDlg>(choose =>
			{
				Modal.WhenShown<RecordAudioDlg>(record =>
				{
					Modal.Click(record, "_recordBtn");
					// About 300 ms of sound is recorded between record and stop.
					Thread.Sleep(300);
					Modal.Click(record, "_stopBtn");
					Modal.Click(record, "_okBtn");
				});
				Modal.Click(choose, "_recBtn");
			});
			string refName;
			Assert.Equal(DialogResult.OK, RecordAudioDlg.SelectFileOrRecord(_appMngr, null, out refName));
			Assert.Equal(Path.Combine(folder, "Recording.wma"), refName);
			// The recording must hold more than 44 bytes, and it is deleted so no file is left in
			// the recordings folder.
			Assert.True(new FileInfo(refName).Length > 44);
			File.Delete(refName);
		}

		[Fact]
		public void ASymbolFoundByItsLabelIsPickedInTheSymbolBrowser()
		{
			// a symbol of a user library, under a label no other symbol has
			string label = "lighthouse" + Guid.NewGuid().ToString("N").Substring(0, 6);
			LanguageBoss language = LWDataManager.LanguageManager;
			_library = language.AddUserLibrary(label + ".library", label, "Custom", "test");
			Symbol lighthouse = language.AddSymbol(_library, new Bitmap(4, 4), new List<string> { label },
				new List<TagCore> { TagBoss.Instance.GetTagCore("Generic:Custom") }, PartOfSpeech.Noun);
			using (OpenSymbolBrowser browser = new OpenSymbolBrowser(null, label))
			{
				Modal.WhenShown<OpenSymbolBrowser>(dlg =>
				{
					// the list offers None first, then what the search found
					dlg.SelectFirstNonBlank();
					Modal.Click(dlg, "_openBtn");
				});
				Assert.Equal(DialogResult.OK, browser.ShowDialog());
				// The chosen symbol and the one its reference resolves to must both be the object
				// added above.
				Assert.Same(lighthouse, browser.CurrentSymbol);
				Assert.Same(lighthouse, browser.CurrentSymbolRef.GetSymbol());
			}
		}

		[Fact]
		public void TheMainWindowsNotificationsButtonCountsTheAppsNotificationsAndListsThemToActOn()
		{
			// Every toolbar of the main window is searched, and exactly one notification button
			// must be found among them.
			CustomToolbarNotificationButton button = ShellWindow.All<WinDvToolbar>(StartedProgram.Atlas)
				.Select(bar => bar.Toolbar.FindItem(item => item is CustomToolbarNotificationButton, true)).OfType<CustomToolbarNotificationButton>().Single();
			NotificationItem acted = null;
			NotificationItem backup = _appMngr.NotificationMngr.AddNotification(NotificationType.Information, "Backup", "Saved " + _file, item => acted = item);
			// the count reaches the button through the window's messages
			ShellWindow.WaitFor(() => button.NotificationCount == _appMngr.NotificationMngr.Count);
			Assert.Equal(_appMngr.NotificationMngr.GetUnviewedCount(), button.UnviewedNotificationCount);

			// a click lists the notifications; choosing one runs its action
			typeof(DvToolbarItem).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
			DVNotificationMenu menu = ShellWindow.Field<DVNotificationMenu>(button, "_popupMenu");
			Assert.True(menu.Visible);
			// the drop-down takes the list's whole size
			Assert.Equal(new Size(DVNotificationMenu.MENU_WIDTH, menu.Height), menu.DropMenu.Items[0].Size);
			// The index is the notification's position in the manager's list, taken as its
			// position in the menu.
			menu.SelectItem(_appMngr.NotificationMngr.GetNotifications().ToList().IndexOf(backup));
			Assert.Same(backup, acted);
			// the strip at the list's foot lights under the pointer, to its left edge, and a click there dismisses them all
			ShellWindow.Raise(menu, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, menu.Height - 10, 0));
			Assert.True(ShellWindow.Field<bool>(menu, "_dismissHovered"));
			ShellWindow.Raise(menu, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, menu.Height - 10, 0));
			Assert.Equal(0, _appMngr.NotificationMngr.Count);
			menu.Close();
			ShellWindow.WaitFor(() => button.NotificationCount == 0);
		}

		[Fact]
		public void ANotificationRemovedOnAnotherThreadLeavesTheOpenListToTheWindowsThread()
		{
			CustomToolbarNotificationButton button = ShellWindow.All<WinDvToolbar>(StartedProgram.Atlas)
				.Select(bar => bar.Toolbar.FindItem(item => item is CustomToolbarNotificationButton, true)).OfType<CustomToolbarNotificationButton>().Single();
			NotificationItem saved = _appMngr.NotificationMngr.AddNotification(NotificationType.Information, "Backup", "Saved " + _file);
			typeof(DvToolbarItem).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
			DVNotificationMenu menu = ShellWindow.Field<DVNotificationMenu>(button, "_popupMenu");
			List<DvMenuItem> items = ShellWindow.Field<List<DvMenuItem>>(menu, "_items");
			int count = items.Count;

			// the list the menu draws changes on the window's thread alone, when its messages run
			Thread remover = new Thread(() => _appMngr.NotificationMngr.DismissNotification(saved));
			remover.Start();
			remover.Join();
			Assert.Equal(count, items.Count);
			ShellWindow.WaitFor(() => items.Count == count - 1);
			menu.Close();
		}
	}
}
