/*
 * Builds a ProjectCache over a new, empty temp folder and adds DataFolder categories to its root
 * by hand. It then checks what the category editor and the project browser offer from that cache.
 * The static import of SettingsTests supplies Child, which finds a named control anywhere below
 * the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataManager;
using PelteMex.Dialogs;
using PelteMex.LWData;
using ProjectSys;
using Xunit;
using static PelteMex.Tests.Dialogs.SettingsTests;

namespace PelteMex.Tests.Dialogs
{
	public class ProjectDialogTests
	{
		[Fact]
		public void CategoryEditorOffersTheCacheCategoriesAndTheirSubCategories()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			using (ProjectCache cache = new ProjectCache(ProjectFileType.Project, new[] { dir }, false, false))
			using (ProjectCategoryEditor editor = new ProjectCategoryEditor())
			{
				DataFolder food = new DataFolder("Food");
				food.Add(new DataFolder("Fruit"));
				cache.RootFolder.Add(food);
				cache.RootFolder.Add(new DataFolder("Music"));

				editor.Initialize(null, null, cache, "Add New Category");
				ComboBox category = Child<ComboBox>(editor, "_categoryCombo");
				ComboBox subCategory = Child<ComboBox>(editor, "_subCategoryCombo");
				// Only the root's direct folders are offered as categories; Fruit appears only
				// once Food is chosen.
				Assert.Equal(new[] { "Food", "Music" }, category.Items.Cast<string>());
				Assert.False(Child<Button>(editor, "_okButton").Enabled);

				// The padding spaces are trimmed: Category comes back as Food, and Food's
				// sub-category Fruit is still listed.
				category.Text = " Food ";
				Assert.Equal(new[] { "Fruit" }, subCategory.Items.Cast<string>());
				// A sub-category not in the list is accepted, and with both boxes filled, OK is
				// enabled.
				subCategory.Text = "Apples";
				Assert.True(Child<Button>(editor, "_okButton").Enabled);
				Assert.Equal("Food", editor.Category);
				Assert.Equal("Apples", editor.SubCategory);
			}
		}

		[Fact]
		public void ProjectBrowserListsTheCategoriesOfTheCacheItSearches()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			using (ProjectCache cache = new ProjectCache(ProjectFileType.Project, new[] { dir }, true, false))
			using (ProjectBrowser browser = new ProjectBrowser(ProjectFileType.Project))
			{
				// A template category, as the new project dialog opens one.
				DataFolder food = new DataFolder("Food");
				food.Add(new DataFolder("Fruit"));
				food.Add(new DataFolder("Drinks"));
				cache.RootFolder.Add(food);
				// With the search root set to Food, Home lists Food's two children rather than the
				// root's folders.
				cache.SetSearchRoot(food);
				browser.Home();
				Assert.Equal(2, browser.LvItems.Count);
				// The texts are sorted before comparing, so the list's own order is not part of
				// the test.
				Assert.Equal(new[] { "Drinks", "Fruit" }, new[] { browser.LvItems[0].Text, browser.LvItems[1].Text }.OrderBy(t => t));
			}
		}
	}
}
