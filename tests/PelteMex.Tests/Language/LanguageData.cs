using System.IO;
using PelteMex.LWData;

namespace PelteMex.Tests.Language
{
	/// <summary>
	/// A shared data folder as the program reads it: one folder a language, holding the English
	/// inflection rules the lexicon, inflector and spell checker use.
	/// </summary>
	static class LanguageData
	{
		static string _folder;

		public const string EnglishInflector =
			"# English inflections: NEW, source and target parts of speech, inflection, reversible\n" +
			"NEW\tNN\tNNS\tYES\tYES\n-Cy\t-Cies\n-s\t-ses\n-x\t-xes\n-ch\t-ches\n-sh\t-shes\n-\t-s\n" +
			"NEW\tVB\tVBZ\tYES\tYES\n-Cy\t-Cies\n-s\t-ses\n-x\t-xes\n-ch\t-ches\n-sh\t-shes\n-\t-s\n" +
			"NEW\tVB\tVBD\tYES\tYES\n-e\t-ed\n-Cy\t-Cied\n-\t-ed\n" +
			"NEW\tVB\tVBG\tYES\tYES\n-Ce\t-Cing\n-\t-ing\n" +
			"NEW\tJJ\tJJR\tYES\tYES\n-e\t-er\n-Cy\t-Cier\n-\t-er\n" +
			"NEW\tJJ\tJJS\tYES\tYES\n-e\t-est\n-Cy\t-Ciest\n-\t-est\n" +
			"NEW\tNNS\tNN\tNO\tNO\n-Cies\t-Cy\n-ses\t-s\n-xes\t-x\n-ches\t-ch\n-shes\t-sh\n-s\t-\n" +
			"NEW\tVBZ\tVB\tNO\tNO\n-Cies\t-Cy\n-ses\t-s\n-xes\t-x\n-ches\t-ch\n-shes\t-sh\n-s\t-\n" +
			"NEW\tVBD\tVB\tNO\tNO\n-Cied\t-Cy\n-ed\t-\n-ed\t-e\n" +
			"NEW\tVBG\tVB\tNO\tNO\n-ing\t-\n-Cing\t-Ce\n" +
			"NEW\tJJR\tJJ\tNO\tNO\n-Cier\t-Cy\n-er\t-\n-er\t-e\n" +
			"NEW\tJJS\tJJ\tNO\tNO\n-Ciest\t-Cy\n-est\t-\n-est\t-e\n" +
			"NEW\tNN\tNNV\tNO\tYES\n-\t-\n" +
			"NEW\tNNV\tNNSV\tYES\tYES\n-\t-s\n";

		/// <summary>
		/// Points CultureBoss at a fresh shared folder and user folder, once for all tests.
		/// </summary>
		public static string Folder
		{
			get
			{
				if (_folder != null) return _folder;
				_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
				string english = Directory.CreateDirectory(Path.Combine(Path.Combine(_folder, "Shared"), "English")).FullName;
				File.WriteAllText(Path.Combine(english, "Inflector.Data"), EnglishInflector);
				Directory.CreateDirectory(Path.Combine(_folder, "User"));
				CultureBoss.SetCapabilities(Path.Combine(_folder, "Shared"), Path.Combine(_folder, "User"));
				CultureBoss.Initialize(LanguageID.English);
				return _folder;
			}
		}
	}
}
