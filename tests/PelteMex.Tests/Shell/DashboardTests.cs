/*
 * Tests Dashboard shell parts that need no online services: building the local activity list from
 * a folder tree, and running a call on a form's thread through SafeInvoke. Files are written under
 * the test directory, and RecentList supplies a fixed recent-file list, so the test decides which
 * activity counts as recent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PelteMex.Atlas;
using PelteMex.Core;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Shell
{
	public class DashboardTests : ShellTest
	{
		/// <summary>
		/// A recent-file list held in memory with capacity 10. It returns the items it was given,
		/// and saving does nothing.
		/// </summary>
		private class RecentList : RecentFileList
		{
			private readonly string[] _items;
			public RecentList(params string[] items) : base(10) { _items = items; Load(); }
			protected override string[] LoadItems() { return _items; }
			protected override void SaveItems(string[] items) { }
		}

		/// <summary>
		/// Creates an empty file under the test directory, with any missing folders, and returns
		/// its full path.
		/// </summary>
		private string Touch(params string[] parts)
		{
			string file = Path.Combine(_dir, Path.Combine(parts));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "");
			return file;
		}

		[Fact]
		public void LocalListingNestsFoldersAndMarksRecentActivities()
		{
			string top = Touch("Top.bpf");
			string inner = Touch("Stories", "Inner.bpf");
			string deep = Touch("Stories", "Old", "Deep.bpf");
			Touch("Stories", "notes.txt");
			Touch("Songs", "Tune.bpf");

			var folders = new List<Folder>();
			var activities = new List<Activity>();
			// notes.txt is not a .bpf file, so five files give four activities. Top-level folders
			// get parent id 0, and a nested folder takes the id of the folder above it.
			new Atlas.ActivityList(null, new RecentList(inner)).LoadLocal(folders, activities, _dir, "root");

			Folder stories = folders.Single(f => f.Name == "Stories");
			Folder old = folders.Single(f => f.Name == "Old");
			Assert.Equal(0, stories.ParentFolderID);
			Assert.Equal(stories.ID, old.ParentFolderID);
			Assert.Equal("Stories", old.ParentFolderName);
			Assert.Equal(4, activities.Count);
			Assert.Equal(0, activities.Single(a => a.FullName == top).ParentFolderID);
			Assert.Equal(stories.ID, activities.Single(a => a.FullName == inner).ParentFolderID);
			Assert.Equal(old.ID, activities.Single(a => a.FullName == deep).ParentFolderID);
			Assert.Equal(new[] { "Inner" }, activities.Where(a => a.IsRecent).Select(a => a.Name));
			Assert.All(activities, a => Assert.Equal(ActivityState.LocalOnly, a.State));
		}

		[Fact]
		public void SafeInvokeRunsOnTheWindowThreadAndSkipsAClosedWindow()
		{
			using (Form form = new Form())
			{
				form.Show();
				int uiThread = Thread.CurrentThread.ManagedThreadId;
				int ranOn = 0;
				Thread worker = new Thread(() => form.SafeInvoke(() => ranOn = Thread.CurrentThread.ManagedThreadId));
				worker.Start();
				ShellWindow.WaitFor(() => !worker.IsAlive);
				Assert.Equal(uiThread, ranOn);

				// Once the form is disposed, SafeInvoke must return without running the action and
				// without throwing.
				form.Dispose();
				bool ran = false;
				form.SafeInvoke(() => ran = true);
				Assert.False(ran);
			}
		}
	}
}
