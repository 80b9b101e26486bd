/*
 * Builds an in-memory index of project files found under a set of directories and serves it to the
 * search system. Each file is opened with MpsManager and wrapped in a ProjectCacheRecord. That
 * record is filed in a flat all-projects folder and in a folder tree built from its category
 * paths. The build runs either on the calling thread or on a CacheBuilder worker, and search and
 * browse calls do nothing until IsLoaded reports it done. Rebuild, GetProjectExtension and
 * AddProject(record, pages) are virtual, so subclasses can change which files are read and where
 * records go.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PelteMex.Interfaces;
using PelteMex.Core;
using ProjectSys;

namespace PelteMex.LWData
{
	public class ProjectCache : ISearchable, IDisposable
	{
		private DataManager.DataFolder	_rootFolder;		// folder structure -> projects
		private DataManager.DataFolder	_allProjectsFolder;	// flat list of all projects
		private DataManager.DataFolder	_recentProjectsFolder;	// flat list of recently used projects
		/// <summary>
		/// Searches start here; Rebuild sets it to the category tree and SetSearchRoot can change
		/// it.
		/// </summary>
		private DataManager.DataFolder	_searchRoot;
		private CacheBuilder			_cacheBuilder;

		private string[]				_projectDirs;
		private ProjectFileType			_projType;
		/// <summary>
		/// Set only when the constructor registered a provider, so Dispose unregisters just that
		/// one time.
		/// </summary>
		private bool					_unregisterSearch;
		private bool					_disposed = false;


		#region Properties
		public DataManager.DataFolder RootFolder		{ get { return _rootFolder; } }
		public DataManager.DataFolder AllProjectsFolder	{ get { return _allProjectsFolder; } }
		public DataManager.DataFolder RecentProjectsFolder	{ get { return _recentProjectsFolder; } }
		public DataManager.DataFolder SearchRoot		{ get { return _searchRoot; } }
		#endregion


		public ProjectCache(ProjectFileType projType, string[] projectDirs, bool registerForSearch, bool async)
		{
			_projType = projType;
			_projectDirs = projectDirs;
			if (registerForSearch)
			{
				// Dispose later removes this provider by its search type alone.
				SearchHelper.RegisterAvailableSearchProvider(new SearchProvider(this, SearchTypeFromProjectType(projType), ""));
				_unregisterSearch = true;
			}
			// The build starts inside the base constructor, so a synchronous build runs subclass
			// overrides before the subclass constructor body.
			Rebuild(async);
		}

		~ProjectCache()
		{
			Dispose(false);
		}


		public bool IsLoaded()
		{
			// With no worker, the build ran synchronously in Rebuild and is already complete.
			if (_cacheBuilder == null)
				return true;
			return _cacheBuilder.Finished;
		}

		public void WaitForLoad()
		{
			while (!IsLoaded())
			{
				// Polls once a second and blocks the calling thread until the worker reports
				// Finished.
				System.Threading.Thread.Sleep(1000);
			}
		}

		public void Rebuild(bool async)
		{
			// Any build in progress is aborted and dropped before a new one starts.
			if (_cacheBuilder != null)
			{
				_cacheBuilder.Abort();
				_cacheBuilder = null;
			}

			if (async)
			{
				_cacheBuilder = new CacheBuilder(this);
				_cacheBuilder.Start();
			}
			else
				Rebuild();
		}

		public void SetSearchRoot(DataManager.DataFolder folder)
		{
			if (!IsLoaded())
				return;

			// Null or the all-projects folder selects the all-projects folder. Any other folder,
			// the recent folder included, becomes the search root as given.
			if ((folder == null) || (folder == _allProjectsFolder))
			{
				_searchRoot = _allProjectsFolder;
				return;
			}
			else if (folder == _recentProjectsFolder)
			{
				_searchRoot = _recentProjectsFolder;
			}

			_searchRoot = folder;
		}

		public ProjectCacheRecord AddProject(string project)
		{
			// do MPS-specific version of caching
			MpsManager mpsManager = new MpsManager();
			// Returns null for a file that MpsManager cannot open for reading.
			if (!mpsManager.Open(project, FileAccess.Read))
				return null;

			// The friendly name is the file name without extension, for example Letters for
			// C:\Docs\Letters.ext. The properties are a clone taken from the root project before
			// the manager is closed.
			ProjectCacheRecord projectRef = new ProjectCacheRecord(project, Path.GetFileNameWithoutExtension(project), mpsManager.RootProject.Properties.Clone());
			int numPages = mpsManager.GetTotalNumPages();
			mpsManager.Close();
			// Goes through the virtual overload so that subclasses receive the page count.
			AddProject(projectRef, numPages);
			return projectRef;
		}

		#region Virtuals
		protected virtual bool Rebuild()
		{
			// With no directories configured, nothing is rebuilt and the previous folders stay as
			// they were.
			if ((_projectDirs == null) || (_projectDirs.Length == 0))
				return false;

			_rootFolder = new DataManager.DataFolder("Root");
			string allFolderName;
			if (_projType == ProjectFileType.ProjectTemplate)
				allFolderName = "All Templates";
			else if (_projType == ProjectFileType.Gadget)
				allFolderName = "All Gadgets";
			else
				allFolderName = "All Projects";
			_allProjectsFolder = new DataManager.DataFolder(allFolderName);
			_recentProjectsFolder = new DataManager.DataFolder("Recent");
			// After a rebuild, searches start from the category tree rather than the flat list.
			_searchRoot = _rootFolder;

			// Missing directories are skipped. Each existing one is scanned together with all its
			// subdirectories.
			foreach (string dir in _projectDirs)
			{
				if (Directory.Exists(dir))
					AddProjects(dir, true);
			}
			return true;
		}

		protected virtual void AddProject(ProjectCacheRecord projRec, int numPages)
		{
			AddProject(projRec, _allProjectsFolder, _rootFolder);
		}

		protected void AddProject(ProjectCacheRecord projRec, DataManager.DataFolder allProjectsFolder, DataManager.DataFolder rootFolder)
		{
			if ((projRec == null) || (allProjectsFolder == null) || (rootFolder == null))
				return;

			// The record goes into the flat folder once. In the tree it goes in once per category,
			// or at the tree root if it has no categories.
			string[] categories = projRec.PropertyList.GetCategories();
			allProjectsFolder.Add(projRec);
			if ((categories == null) || (categories.Length == 0))
				rootFolder.Add(projRec);
			else
			{
				for (int i = 0; i < categories.Length; i++)
				{
					// Each category is a path split on the platform directory separator. With
					// backslash, Letters\Formal files the record under Letters then Formal,
					// creating either folder if it does not exist.
					string[] folders = categories[i].Split(new char[]{Path.DirectorySeparatorChar});
					if ((folders == null) || (folders.Length == 0))
						continue;

					DataManager.DataFolder currFolder = rootFolder;
					foreach (string folder in folders)
					{
						DataManager.DataFolder tmpFolder = currFolder.GetFolder(folder);
						if (tmpFolder != null)
							currFolder = tmpFolder;
						else
						{
							tmpFolder = new DataManager.DataFolder(folder);
							currFolder.Add(tmpFolder);
							currFolder = tmpFolder;
						}
					}

					if (currFolder != null)
						currFolder.Add(projRec);
				}
			}
		}

		protected virtual string GetProjectExtension()
		{
			// Project is the fallback for any unlisted type, and FileExtensionManager supplies the
			// extension itself.
			FileType ft = FileType.Project;
			if (_projType == ProjectFileType.Project)
				ft = FileType.Project;
			else if (_projType == ProjectFileType.ProjectTemplate)
				ft = FileType.ProjectTemplate;
            else if (_projType == ProjectFileType.Gadget)
				ft = FileType.Gadget;
			return FileExtensionManager.GetDefaultExtension(ft);
		}
		#endregion

		#region ISearchable Members

		public TagRefType GetTagRefType()
		{
			return TagRefType.ProjectTag;
		}

		public object GetRootDirectory()
		{
			if ((!IsLoaded()) || (_searchRoot == null))
				return null;
			return _searchRoot;
		}

		public void GetMatches(List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			if ((!IsLoaded()) || (_searchRoot == null))
				return;
			GetMatches(_searchRoot, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
		}

		public void GetDirectories(List<SearchResult> resultList, object startDir, bool getFiles, bool recurseFiles, Comparison<SearchResult> CompareResults)
		{
			if (!IsLoaded())
				return;

			DataManager.DataFolder startFolder = startDir as DataManager.DataFolder;
			if (startFolder == null)
			{
				startFolder = _searchRoot;
				if (startFolder == null)
					return;
			}

			foreach (DataManager.DataRecord tmpRecord in startFolder)
			{
				// Folders are always listed, but their contents are entered only when getFiles and
				// recurseFiles are both set. Other records are listed only with getFiles, and only
				// if they are ProjectCacheRecords.
				if (tmpRecord.IsFolder)
				{
					AddFolder(resultList, tmpRecord, CompareResults);
					if (getFiles && recurseFiles)
						GetDirectories(resultList, tmpRecord, getFiles, recurseFiles, CompareResults);
				}
				else if (getFiles)
				{
					ProjectCacheRecord projRec = tmpRecord as ProjectCacheRecord;
					if (projRec != null)
						AddProject(resultList, projRec, CompareResults);
				}
			}
		}
		#endregion

		private void AddProjects(string directory, bool recurse)
		{
			if (string.IsNullOrEmpty(directory))
				return;

			AddProjects(directory);
			if (!recurse)
				return;

			// Depth-first: a directory's own files are added before those of any subdirectory.
			string[] subDirs = Directory.GetDirectories(directory);
			foreach (string tmpDir in subDirs)
				AddProjects(tmpDir, recurse);
		}

		private void AddProjects(string directory)
		{
			if (string.IsNullOrEmpty(directory))
				return;
			string projExt = GetProjectExtension();
			if (string.IsNullOrEmpty(projExt))
				return;
			// Turns the extension into a file pattern, for example .abc becomes *.abc for
			// Directory.GetFiles.
			projExt = projExt.Insert(0, "*");
			string[] projects = Directory.GetFiles(directory, projExt);
			if ((projects == null) || (projects.Length == 0))
				return;

			foreach (string tmpProject in projects)
				AddProject(tmpProject);
		}

		private void AddProject(System.Collections.Generic.List<SearchResult> resultList, ProjectCacheRecord projRec, Comparison<SearchResult> CompareResults)
		{
			// Projects are shown by friendly name with duplicate checking on, and folders by
			// record name with it off.
			AddResult(resultList, projRec, projRec.FriendlyName, false, true, CompareResults);
		}

		private void AddFolder(List<SearchResult> resultList, DataManager.DataRecord record, Comparison<SearchResult> CompareResults)
		{
			AddResult(resultList, record, record.Name, true, false, CompareResults);
		}

		private void AddResult(List<SearchResult> resultList, DataManager.DataRecord record, string bestName, bool isFolder, bool checkDups, Comparison<SearchResult> CompareResults)
		{
			SearchResult tmpResult = new SearchResult(record, isFolder ? SearchResultType.Folder : SearchResultType.Project);
			tmpResult.ResultOrigin = ResultOriginEnum.CurrentTagMatch;
			tmpResult.BestString = bestName;
			tmpResult.ID = record.RecordID.ToString();
			SearchHelper.AddResult(resultList, tmpResult, checkDups, CompareResults);
		}

		private void GetMatches(DataManager.DataFolder folder, List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			if (folder == null)
				return;

			foreach (DataManager.DataRecord tmpRecord in folder)
			{
				string lcaseName = tmpRecord.Name.ToLower();

				// Records are told apart by runtime type. Projects are only tested, while folders
				// are tested and then searched recursively.
				if (tmpRecord is ProjectCacheRecord)
					TryAddResult(tmpRecord, SearchResultType.Project, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
				else if (tmpRecord is DataManager.DataFolder)
				{
					TryAddResult(tmpRecord, SearchResultType.Folder, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
					GetMatches((DataManager.DataFolder)tmpRecord, resultList, searchEntry, IsSearchMatch, ScoreText, CompareResults);
				}
			}
		}

		private void TryAddResult(DataManager.DataRecord record, SearchResultType type, List<SearchResult> resultList, SearchEntry searchEntry, IsSearchMatchDelegate IsSearchMatch, ScoreTextDelegate ScoreText, Comparison<SearchResult> CompareResults)
		{
			if (record == null)
				return;

			string lcaseName = record.Name.ToLower();
			bool isMatch = false;
			ProjectCacheRecord projRec = record as ProjectCacheRecord;
			string bestName = record.Name;
			if (projRec == null)
				isMatch = IsSearchMatch(lcaseName, searchEntry);
			else
			{
				// Projects match on their lowercased name and properties and are shown by friendly
				// name. Other records match on name alone and are shown by it.
				isMatch = SearchHelper.IsFolderRecordMatch(lcaseName, projRec.PropertyList, searchEntry, IsSearchMatch);
				bestName = projRec.FriendlyName;
			}

			if (isMatch)
			{
				SearchResult tmpResult = new SearchResult(record, type);
				tmpResult.ResultOrigin = ResultOriginEnum.NameMatch;
				tmpResult.BestString = bestName;
				tmpResult.MatchScore = ScoreText(lcaseName, record.Name, searchEntry.SearchTerm, searchEntry.LiteralSearchTerm);
				SearchHelper.AddResult(resultList, tmpResult, type == SearchResultType.Folder, CompareResults);
			}
		}

		private SearchType SearchTypeFromProjectType(ProjectFileType type)
		{
			switch (type)
			{
				case ProjectFileType.Gadget:
					return SearchType.Gadget;
				case ProjectFileType.ProjectTemplate:
					return SearchType.ProjectTemplate;
				case ProjectFileType.Project:
					return SearchType.Project;
				// Any unlisted type maps to Project, as GetProjectExtension does.
				default:
					return SearchType.Project;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Guarded so that a second Dispose, or the finalizer after Dispose, does nothing.
			if (!_disposed)
			{
				// The worker and the search registration are handled only on an explicit Dispose,
				// not from the finalizer.
				if (disposing)
				{
					if (_cacheBuilder != null)
					{
						_cacheBuilder.Abort();
						_cacheBuilder = null;
					}

					if (_unregisterSearch)
					{
						SearchHelper.UnRegisterAvailableSearchProvider(SearchTypeFromProjectType(_projType));
						_unregisterSearch = false;
					}
				}
				_disposed = true;
			}
		}

		#endregion

		public void AddRecentProjects(RecentFileList recentTemplates)
		{
			// Blocks until any background build has finished before the recent folder is touched.
			WaitForLoad();
			if (_recentProjectsFolder == null)
				_recentProjectsFolder = new DataManager.DataFolder("Recent");
			// Each file is opened like a scanned project but added only to the recent folder, not
			// the flat list or the tree. Files that cannot be opened are skipped.
			foreach (string recent in recentTemplates)
			{
				// do MPS-specific version of caching
				MpsManager mpsManager = new MpsManager();
				if (!mpsManager.Open(recent, FileAccess.Read))
					continue;

				ProjectCacheRecord projectRef = new ProjectCacheRecord(recent, Path.GetFileNameWithoutExtension(recent), mpsManager.RootProject.Properties.Clone());
				int numPages = mpsManager.GetTotalNumPages();
				mpsManager.Close();

				_recentProjectsFolder.Add(projectRef);
			}
		}


		public void AddBlankProject()
		{
			ContentPropertyList propList = new ContentPropertyList();
			ProjectCacheRecord projRec = new ProjectCacheRecord("Blank", "Blank", propList);
			// Bypasses the virtual overload. AddProject returns at once if the folders have not
			// been built yet.
			AddProject(projRec, _allProjectsFolder, _rootFolder);
		}




		/// <summary>
		/// Runs the virtual Rebuild on its own thread; IsLoaded reads its Finished flag to tell
		/// when the build is done.
		/// </summary>
		private class CacheBuilder : Worker
		{
			private ProjectCache	_projCache;

			public CacheBuilder(ProjectCache projCache): base(System.Threading.ThreadPriority.Normal)
			{
				_projCache = projCache;
			}

			protected override void DoWork()
			{
				_projCache.Rebuild();
				base.DoWork();
			}
		}
	}
}
