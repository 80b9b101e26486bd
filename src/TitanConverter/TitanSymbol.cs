using System.Collections.Generic;
using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// One symbol of a legacy PC2 library: its labels, one entry a legacy language in
	/// TitanLanguageID order (several labels in one entry are separated by carriage returns), the
	/// library categories it sits in, and its colour and mono images.
	/// </summary>
	public class TitanSymbol
	{
		public List<string> LabelList { get; set; }

		public List<int> CategoryIndexList { get; set; }

		public TitanSymbolHelper ColorSymbolHelper { get; set; }

		public TitanSymbolHelper MonoSymbolHelper { get; set; }

		public TitanSymbol()
		{
			LabelList = new List<string>();
			CategoryIndexList = new List<int>();
		}

		public void Read(BinaryReader br, short version)
		{
			int labelCount = br.ReadInt32();
			for (int i = 0; i < labelCount; i++)
			{
				LabelList.Add(TitanHelper.ReadString(br));
			}

			int categoryCount = br.ReadInt32();
			for (int i = 0; i < categoryCount; i++)
			{
				CategoryIndexList.Add(br.ReadInt32());
			}

			ColorSymbolHelper = ReadSymbolHelper(br);
			MonoSymbolHelper = ReadSymbolHelper(br);
		}

		private static TitanSymbolHelper ReadSymbolHelper(BinaryReader br)
		{
			TitanSymbolHelper helper = new TitanSymbolHelper();
			helper.Type = (SymbolHelperType)br.ReadByte();
			helper.Buffer = TitanHelper.ReadStringData(br);
			return helper;
		}
	}
}
