/*
 * Tests the DataManager record store directly: folders and records, and alternate streams written
 * with each compression kind. It also covers path resolution, name checks, stream removal,
 * compaction and records placed in two folders. Tests that touch disk share one temporary file per
 * test instance, and Dispose deletes it. The two helpers write and read one string per stream; the
 * reader captures the string inside the load callback.
 */
using System;
using System.IO;
using DataManager;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	public class RecordStoreTests : IDisposable
	{
		private readonly string _file = Path.Combine(Path.GetTempPath(), "appcore-store-" + Guid.NewGuid().ToString("N") + ".dat");

		public void Dispose()
		{
			File.Delete(_file);
		}

		private static bool WriteText(DataRecord rec, int index, string text, RecordCompressionEnum compression)
		{
			// The callback writes the whole string with the writer it is handed and returns true;
			// its second argument is ignored.
			return rec.SaveSpecificAltStream(index, (w, t) => { w.Write(text); return true; }, null, compression);
		}

		private static string ReadText(DataRecord rec, int index)
		{
			string text = null;
			// text stays null if the load never invokes the callback.
			rec.GetAltStream(index).Load((r, t) => { text = r.ReadString(); return true; }, null);
			return text;
		}

		[Fact]
		public void StoreKeepsRecordsAndStreamsAcrossReopenAndCompaction()
		{
			var store = new DataManager.DataManager();
			Assert.True(store.Open(_file));
			var folder = new SortedDataFolder("Sub");
			store.RootFolder.Add(folder);
			var rec = new DataRecord("Rec");
			folder.Add(rec);
			// 20000 identical characters compress well, so the ZipLib stream stays under 2000
			// bytes. The uncompressed copy in "Gone" leaves 20000 bytes to reclaim later.
			string big = new string('x', 20000);
			Assert.True(WriteText(rec, 0, big, RecordCompressionEnum.ZipLib));
			Assert.True(WriteText(rec, 1, "dotnet", RecordCompressionEnum.DotNet));
			Assert.True(WriteText(rec, 2, "plain", RecordCompressionEnum.None));
			var gone = new DataRecord("Gone");
			folder.Add(gone);
			Assert.True(WriteText(gone, 0, big, RecordCompressionEnum.None));
			// compression keeps the large stream far below its own size
			Assert.True(rec.GetAltStream(0).RecordSize < 2000);
			store.Close();

			store = new DataManager.DataManager();
			Assert.True(store.Open(_file));
			// The lowercase "rec" finds "Rec", and later "/Sub/Rec" with forward slashes works
			// too.
			rec = store.GetRecord(@"\Sub\rec");
			Assert.NotNull(rec);
			Assert.Equal(3, rec.AltStreamCount);
			Assert.Equal(big, ReadText(rec, 0));
			Assert.Equal("dotnet", ReadText(rec, 1));
			Assert.Equal("plain", ReadText(rec, 2));

			// The length is taken before the delete. Afterwards the unused space exceeds 20000
			// bytes, and compaction shrinks the file by more than that.
			long before = new FileInfo(_file).Length;
			Assert.True(store.GetRecord(@"\Sub\Gone").Delete());
			Assert.True(store.GetUnusedSpace() > 20000);
			Assert.True(store.CompactFile(true));
			Assert.True(new FileInfo(_file).Length < before - 20000);
			Assert.Null(store.GetRecord(@"\Sub\Gone"));
			Assert.Equal("plain", ReadText(store.GetRecord("/Sub/Rec"), 2));
			store.Close();
		}

		[Fact]
		public void PathsGoFromTheDefaultFolderAndStepUpWithDots()
		{
			var a = new DataFolder("A");
			var b = new DataFolder("B");
			var page = new DataRecord("Page 1");
			var root = new DataFolder("Root");
			root.Add(a);
			a.Add(b);
			b.Add(page);

			Assert.Same(page, a.GetRecordRelative(@"B\Page 1"));
			Assert.Same(a, b.GetRecordRelative(".."));
			// The path goes up to A, back into B, "." stays put, and "page 1" matches "Page 1"
			// regardless of case.
			Assert.Same(page, b.GetRecordRelative(@"..\B\.\page 1"));
			// A leading backslash starts from the top folder, whose own name "Root" is not part of
			// any path.
			Assert.Same(page, b.GetRecordRelative(@"\A\B\Page 1"));
			// A path that continues below a record finds nothing.
			Assert.Null(a.GetRecordRelative(@"B\Page 1\More"));
			Assert.Equal(@"\A\B\Page 1", page.GetFullPathName());
			var c = new DataFolder("C");
			a.Add(c);
			// From C the path goes up one level to A, then down through B.
			Assert.Equal(@"..\B\Page 1", page.GetRelativePathName(c));
		}

		[Fact]
		public void NamesAreCheckedAndMadeUniqueWithinAFolder()
		{
			var folder = new DataFolder("F");
			folder.Add(new DataRecord("Page"));
			string msg;
			int pos;
			// The empty name fails, "a/b" fails with pos 1 pointing at the slash, and "page"
			// clashes with the existing "Page" regardless of case.
			Assert.False(folder.ValidateName("", -1, "Page", -1, out msg, out pos));
			Assert.False(folder.ValidateName("a/b", -1, "Page", -1, out msg, out pos));
			Assert.Equal(1, pos);
			Assert.False(folder.ValidateName("page", -1, "Page", -1, out msg, out pos));
			// Passing 5 in place of -1 makes the six-character name fail.
			Assert.False(folder.ValidateName("abcdef", -1, "Page", 5, out msg, out pos));
			Assert.True(folder.ValidateName("Other", -1, "Page", -1, out msg, out pos));
			// "Page" is taken, so a number is added, giving "Page 2"; a free name comes back
			// unchanged.
			Assert.Equal("Page 2", folder.GenerateUniqueName("Page"));
			Assert.Equal("New", folder.GenerateUniqueName("New"));
		}

		[Fact]
		public void RemovingAStreamMovesTheLaterOnesDownOnDisk()
		{
			var store = new DataManager.DataManager();
			Assert.True(store.Open(_file));
			var rec = new DataRecord("Rec");
			store.RootFolder.Add(rec);
			WriteText(rec, 0, "zero", RecordCompressionEnum.None);
			WriteText(rec, 1, "one", RecordCompressionEnum.None);
			WriteText(rec, 2, "two", RecordCompressionEnum.None);
			// Removing stream 0 shifts "one" and "two" down to indices 0 and 1, and reopening
			// shows the shift was written to disk.
			Assert.True(rec.RemoveAltStream(0));
			store.Close();

			store = new DataManager.DataManager();
			Assert.True(store.Open(_file));
			rec = store.GetRecord(@"\Rec");
			Assert.Equal(2, rec.AltStreamCount);
			Assert.Equal("one", ReadText(rec, 0));
			Assert.Equal("two", ReadText(rec, 1));
			store.Close();
		}

		[Fact]
		public void DeletingAFolderKeepsChildrenThatStandInAnotherFolder()
		{
			var store = new DataManager.DataManager();
			Assert.True(store.Open(_file));
			var doomed = new DataFolder("Doomed");
			var keep = new DataFolder("Keep");
			store.RootFolder.Add(doomed);
			store.RootFolder.Add(keep);
			var shared = new DataRecord("Shared");
			var only = new DataRecord("Only");
			doomed.Add(shared);
			doomed.Add(only);
			// Adding the record to a second folder makes it a shortcut there. Deleting "Doomed"
			// later keeps it under "Keep", while "Only" goes entirely.
			keep.Add(shared);
			Assert.True(shared.IsShortcut(keep));
			Assert.True(doomed.Delete());
			store.Close();

			store = new DataManager.DataManager();
			Assert.True(store.Open(_file));
			Assert.Null(store.GetRecord(@"\Doomed"));
			Assert.NotNull(store.GetRecord(@"\Keep\Shared"));
			Assert.Null(store.RootFolder.GetRecord("Only"));
			store.Close();
		}
	}
}
