/*
 * An in-memory RecentFileList stores its items in a field instead of lasting storage, so that Add,
 * limits and Load can be checked directly.
 */
using System.IO;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class RecentFileListTests
	{
		class MemoryRecentFileList : RecentFileList
		{
			public string[] Stored;
			public MemoryRecentFileList(int max) : base(max) { }
			protected override string[] LoadItems() { return Stored; }
			protected override void SaveItems(string[] items) { Stored = items; }
		}

		[Fact]
		public void KeepsTheNewestFirstUpToItsLimitAndDropsMissingFiles()
		{
			string a = Path.GetTempFileName(), b = Path.GetTempFileName(), c = Path.GetTempFileName();
			MemoryRecentFileList recent = new MemoryRecentFileList(2);
			recent.Add(a, false);
			recent.Add(b, false);
			// Adding a name already in the list moves it to the front instead of keeping two
			// copies.
			recent.Add(a, false);
			Assert.Equal(new[] { a, b }, new[] { recent[0], recent[1] });

			recent.Add(c, true);
			// With a limit of 2, adding c drops b, the oldest name, leaving {c, a}.
			Assert.Equal(new[] { c, a }, recent.Stored);

			File.Delete(c);
			// Load reads the stored names back and drops c, because its file was deleted.
			recent.Load();
			Assert.Equal(1, recent.Count);
			Assert.Equal(a, recent[0]);
			File.Delete(a);
			File.Delete(b);
		}
	}
}
