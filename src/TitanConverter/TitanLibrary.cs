using System;
using System.Collections.Generic;
using System.IO;
using PelteMex.LWData;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// A legacy PC2 symbol library, read with the board file's conventions: a version, the
	/// category names, then the symbols.
	/// </summary>
	public class TitanLibrary
	{
		public List<string> CategoryList { get; set; }

		public List<TitanSymbol> TitanSymbolList { get; set; }

		public TitanLibrary()
		{
			CategoryList = new List<string>();
			TitanSymbolList = new List<TitanSymbol>();
		}

		public void LoadLibrary(string path)
		{
			using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
			{
				short version = br.ReadInt16();

				int categoryCount = br.ReadInt32();
				for (int i = 0; i < categoryCount; i++)
				{
					CategoryList.Add(TitanHelper.ReadString(br));
				}

				int symbolCount = br.ReadInt32();
				for (int i = 0; i < symbolCount; i++)
				{
					TitanSymbol titanSymbol = new TitanSymbol();
					titanSymbol.Read(br, version);
					TitanSymbolList.Add(titanSymbol);
				}
			}
		}

		/// <summary>
		/// The names of the library categories the symbol sits in; an index outside the table is
		/// skipped.
		/// </summary>
		public List<string> GetCategoryList(TitanSymbol titanSymbol)
		{
			List<string> categoryList = new List<string>();
			foreach (int index in titanSymbol.CategoryIndexList)
			{
				if (index >= 0 && index < CategoryList.Count)
				{
					categoryList.Add(CategoryList[index]);
				}
			}
			return categoryList;
		}

		/// <summary>
		/// The ISO name of the language a label entry belongs to, or null for a legacy language
		/// the program does not know.
		/// </summary>
		public string GetIsoLanguageNameFromIndex(int index)
		{
			foreach (Language language in CultureBoss.GetLanguageList())
			{
				if ((int)language.TitanID == index)
				{
					return language.ISOName;
				}
			}
			return null;
		}
	}
}
