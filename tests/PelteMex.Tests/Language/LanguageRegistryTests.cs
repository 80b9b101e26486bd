/*
 * Checks the language registry in CultureBoss and a TagManager file of nested tags. The registry
 * hands back one Language object whichever key finds it, and builds data paths from the current
 * language when it is given null. The tag test builds a root, Animals, Dogs chain and tags a file
 * name under Dogs. It then reads the chain back through a second TagManager opened on the same
 * file after Close.
 */
using System.IO;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Language
{
	[Collection("Started program")]
	public class LanguageRegistryTests
	{
		[Fact]
		public void LanguagesAreFoundByIsoNameEnglishNameAndId()
		{
			string folder = LanguageData.Folder;
			// The region-qualified name "es-MX" resolves to Spanish, and the English-name and ID
			// lookups return that very object, as Assert.Same requires.
			PelteMex.LWData.Language spanish = CultureBoss.GetLanguageFromISOLanguageName("es-MX");
			Assert.Equal("Spanish", spanish.EnglishName);
			Assert.Same(spanish, CultureBoss.GetLanguageFromEnglishLanguageName("Spanish"));
			Assert.Same(spanish, CultureBoss.GetLanguageFromLanguageID(LanguageID.Spanish));
			Assert.Equal(TitanLanguageID.Spanish, spanish.TitanID);
			// The current language is en-US, which has an inflector; Spanish has none.
			Assert.Equal("en-US", CultureBoss.CurrentLanguage.ISOName);
			Assert.True(CultureBoss.CurrentLanguage.HasInflector);
			Assert.False(spanish.HasInflector);
			// A null language means the current one: the path is the application path plus
			// "English", and the spelling file is Spelling.Data inside it.
			Assert.Equal(Path.Combine(LWDataManager.ApplicationPath, "English"), CultureBoss.GetLanguagePath(null));
			Assert.Equal(Path.Combine(CultureBoss.GetLanguagePath(null), "Spelling.Data"), CultureBoss.GetSpellingPath(null));
		}

		[Fact]
		public void TagTreesAreSavedAndReadBack()
		{
			string path = Path.Combine(LanguageData.Folder, Path.GetRandomFileName() + ".tags");
			var tags = new TagManager();
			// Open with a root label gives a tree whose root is found by that label, and each new
			// tag hangs under the record passed as its parent.
			Assert.True(tags.Open(path, "root"));
			TagRecord animals = tags.AddNewTagRecord("Animals", tags.GetTagRecord("root"));
			TagRecord dogs = tags.AddNewTagRecord("Dogs", animals);
			Assert.True(tags.Add(dogs.Id, TagRefType.FileTag, "rex.png"));
			object[] files;
			// GetTaggedOfType returns true with the items for a type that has some, and false for
			// a type with nothing tagged.
			Assert.True(tags.GetTaggedOfType(dogs.Id, TagRefType.FileTag, out files));
			Assert.Equal(new object[] { "rex.png" }, files);
			Assert.False(tags.GetTaggedOfType(dogs.Id, TagRefType.PageTag, out files));
			// PathFromTag and TagFromPath undo each other: the path built for Dogs leads back to
			// the same record.
			Assert.Equal(dogs, tags.TagFromPath(tags.PathFromTag(dogs), false));
			Assert.True(tags.Close());

			var reopened = new TagManager();
			Assert.True(reopened.Open(path, "root"));
			// After reopening, labels looked up level by level from the root reach the saved Dogs
			// tag, and its id maps back to its label.
			TagRecord found = reopened.GetTagRecordInParentByLabel(reopened.GetTagRecordInParentByLabel(reopened.GetTagRecord("root"), "Animals"), "Dogs");
			Assert.NotNull(found);
			Assert.Equal("Dogs", reopened.LabelForId(found.Id));
		}
	}
}
