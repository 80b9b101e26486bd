using System;
using System.IO;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.CoreDialogs
{
	/// <summary>
	/// A new project file, open, in a folder of its own that is removed after each test.
	/// </summary>
	public abstract class ProjectFile : IDisposable
	{
		protected readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N"))).FullName;
		protected readonly string _file;
		protected readonly MpsManager _mngr = new MpsManager();

		protected ProjectFile()
		{
			_file = Path.Combine(_dir, "Story.bpf");
			Assert.True(_mngr.Open(_file));
		}

		public virtual void Dispose()
		{
			_mngr.Close();
			Directory.Delete(_dir, true);
		}
	}
}
