/*
 * A project cache for template files that also keeps a second index of templates with exactly one
 * page. That index has its own flat folder and category tree, filled alongside the main ones. Both
 * are recreated at the start of each rebuild.
 */
using ProjectSys;
using PelteMex.Core;

namespace PelteMex.LWData
{
	public class TemplateCache : ProjectCache
	{
		private DataManager.DataFolder		_pageTmplRootFolder;	// in #pages order -> template folders -> template structure
		private DataManager.DataFolder		_pageTmplAllFolder;		// flat list of all pages
		

		public DataManager.DataFolder PageTemplateRoot	{ get { return _pageTmplRootFolder; } }
		public DataManager.DataFolder PageTemplateAll	{ get { return _pageTmplAllFolder; } }


		public TemplateCache(string[] projectDirs, bool registerForSearch, bool async): base(ProjectFileType.ProjectTemplate, projectDirs, registerForSearch, async)
		{
		}

		protected override bool Rebuild()
		{
			// Created before base.Rebuild scans, because scanning adds single-page templates to
			// them.
			_pageTmplRootFolder = new DataManager.DataFolder("Page Template Root");
			_pageTmplAllFolder = new DataManager.DataFolder("All Page Templates");

			return base.Rebuild();
		}

		protected override void AddProject(ProjectCacheRecord projRec, int numPages)
		{
			// Flags records whose file name matches the sample template file type.
			if (FileExtensionManager.IsFileType(FileType.SampleProjectTemplate, projRec.Name))
				projRec.IsSample = true;

			base.AddProject(projRec, numPages);

			if (numPages != 1)
				return;

			AddProject(projRec, _pageTmplAllFolder, _pageTmplRootFolder);
		}

		protected override string GetProjectExtension()
		{
			// A wildcard pattern: the base code prefixes *, and ? matches any one character in
			// Directory.GetFiles.
			return "." + @"b?tf";
		}
	}
}
