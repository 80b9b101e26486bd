/*
 * Writes template project files to disk and checks how TemplateCache files them and how the
 * project-template search finds them. MakeTemplate writes each file through MpsManager, using the
 * extension for its file type, an optional category and a page count. The cache sorts the files
 * into an all-projects folder, category folders and a page-template folder. SearchHelper then
 * queries them by name, category or description. Unlike the other language tests, this class joins
 * no collection and keeps its files under the system temp folder.
 */
using System.IO;
using System.Linq;
using DataManager;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Language
{
	public class ProjectCatalogueTests
	{
		/// <summary>
		/// The root project is saved with its category before pages are added, and Close comes
		/// last. The page count decides filing: a one-page template is listed as a page template,
		/// and a two-page one is not.
		/// </summary>
		static void MakeTemplate(string folder, string name, FileType type, string category, int pages)
		{
			var manager = new MpsManager();
			Assert.True(manager.Open(Path.Combine(folder, name + FileExtensionManager.GetDefaultExtension(type))));
			if (category != null)
				manager.RootProject.Properties.SetCategories(new[] { category });
			manager.RootProject.Save();
			for (int i = 0; i < pages; i++)
				manager.RootProject.Add(new MpsPage("Page " + i));
			manager.Close();
		}

		[Fact]
		public void TemplatesAreFiledUnderTheirCategoriesAndOnePageTemplatesAsPageTemplates()
		{
			string user = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			string shared = Directory.CreateDirectory(Path.Combine(user, "Shared")).FullName;
			// Path.Combine makes the category "Food" then "Fruit", filed as nested category
			// folders. The two Story files differ only in type, one being a sample, and Notes.bpf
			// is an empty file that the cache must not list.
			MakeTemplate(user, "Fruit Quiz", FileType.Template, Path.Combine("Food", "Fruit"), 1);
			MakeTemplate(shared, "Story", FileType.CategorizedTemplate, null, 2);
			MakeTemplate(shared, "Story", FileType.CategorizedTemplateSample, null, 2);
			File.WriteAllText(Path.Combine(shared, "Notes.bpf"), "");

			// The folder list includes one that does not exist, which the cache must pass over.
			// The Shared files are found only through the user folder, so the cache looks into its
			// subfolders.
			var templates = new TemplateCache(new[] { user, Path.Combine(user, "Missing") }, true, false);
			Assert.Equal(new[] { "Fruit Quiz", "Story", "Story" }, templates.AllProjectsFolder.FileCollection.Cast<ProjectCacheRecord>().Select(r => r.FriendlyName).OrderBy(n => n));
			Assert.Single(templates.AllProjectsFolder.FileCollection.Cast<ProjectCacheRecord>(), r => r.IsSample);
			DataFolder fruit = templates.RootFolder.GetFolder("Food").GetFolder("Fruit");
			// Fruit Quiz, with one page, is the only entry under Food/Fruit and the only one in
			// the page-template folder.
			Assert.Equal("Fruit Quiz", ((ProjectCacheRecord)fruit.FileCollection.Single()).FriendlyName);
			Assert.Equal("Fruit Quiz", ((ProjectCacheRecord)templates.PageTemplateAll.FileCollection.Single()).FriendlyName);

			// The search for "fruit" finds Fruit Quiz, which is named and categorised with that
			// word, and not Story, which has neither.
			var results = new SearchHelper(PelteMex.Interfaces.SearchType.ProjectTemplate).DoSearch(new SearchEntry("fruit"),
				SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults);
			Assert.Contains(results, r => r.BestString == "Fruit Quiz");
			Assert.DoesNotContain(results, r => r.BestString == "Story");

			// a wildcard search matches a description written with capitals
			var pets = new MpsManager();
			// Pets is written after the cache was built, and Rebuild(false) comes before the
			// search that must find it by its description.
			Assert.True(pets.Open(Path.Combine(user, "Pets" + FileExtensionManager.GetDefaultExtension(FileType.Template))));
			pets.RootProject.Properties[ContentPropertyList.Type.Description] = "Dogs and Cats";
			pets.RootProject.Save();
			pets.Close();
			templates.Rebuild(false);
			Assert.Contains(new SearchHelper(PelteMex.Interfaces.SearchType.ProjectTemplate).DoSearch(new SearchEntry("dog*"),
				SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults), r => r.BestString == "Pets");
		}
	}
}
