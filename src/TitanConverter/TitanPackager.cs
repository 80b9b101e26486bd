using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Reads Titan board packages: zip archives (.zbp or .zip) holding boards, the media folders
	/// beside them ("name.mm") and other packages.
	/// </summary>
	public static class TitanPackager
	{
		/// <summary>
		/// The boards in a package, by their path inside it.
		/// </summary>
		public static List<string> GetBoardList(string packagePath)
		{
			List<string> boardList = new List<string>();
			using (ZipFile zipFile = new ZipFile(packagePath))
			{
				foreach (ZipEntry entry in zipFile)
				{
					if (GetPackageType(entry) == PackageTypeEnum.Boards)
					{
						boardList.Add(entry.Name);
					}
				}
			}
			return boardList;
		}

		/// <summary>
		/// The folder that holds everything in the package, or null when the package has more
		/// than one item at its top.
		/// </summary>
		public static string GetFolderName(string packagePath)
		{
			string folderName = null;
			using (ZipFile zipFile = new ZipFile(packagePath))
			{
				foreach (ZipEntry entry in zipFile)
				{
					string name = entry.Name.Replace('\\', '/');
					int divider = name.IndexOf('/');
					if (divider <= 0)
					{
						return null;
					}
					string topName = name.Substring(0, divider);
					if (folderName == null)
					{
						folderName = topName;
					}
					else if (folderName != topName)
					{
						return null;
					}
				}
			}
			return folderName;
		}

		/// <summary>
		/// Unpacks a package into the target folder, leaving out the base folder the package
		/// keeps everything in, and gives the paths of the boards unpacked.
		/// </summary>
		public static List<string> ExpandFile(string sourcePath, string targetFolderPath, string baseFolderName)
		{
			List<string> boardPathList = new List<string>();
			string basePrefix = string.IsNullOrEmpty(baseFolderName) ? null : baseFolderName + "/";
			using (ZipFile zipFile = new ZipFile(sourcePath))
			{
				foreach (ZipEntry entry in zipFile)
				{
					string name = entry.Name.Replace('\\', '/');
					if ((basePrefix != null) && name.StartsWith(basePrefix))
					{
						name = name.Substring(basePrefix.Length);
					}
					if (name.Length == 0)
					{
						continue;
					}
					string path = Path.Combine(targetFolderPath, name.Replace('/', Path.DirectorySeparatorChar));
					PackageTypeEnum packageType = GetPackageType(entry);
					if (packageType == PackageTypeEnum.Folder)
					{
						Directory.CreateDirectory(path);
						continue;
					}
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					using (Stream input = zipFile.GetInputStream(entry))
					using (FileStream output = File.Create(path))
					{
						input.CopyTo(output);
					}
					if (packageType == PackageTypeEnum.Boards)
					{
						boardPathList.Add(path);
					}
				}
			}
			return boardPathList;
		}

		private static PackageTypeEnum GetPackageType(ZipEntry entry)
		{
			if (entry.IsDirectory)
			{
				return PackageTypeEnum.Folder;
			}
			if (Path.GetExtension(entry.Name).ToLower() == ".bm2")
			{
				return PackageTypeEnum.Boards;
			}
			return PackageTypeEnum.Unknown;
		}
	}
}
