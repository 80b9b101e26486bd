using System;

namespace PelteMex.AseAction
{
	/// <summary>
	/// One parameter of a class-described action: its name, its text, what it takes, and the
	/// kinds of item that may fill it (allowed) out of those offered (shown).
	/// </summary>
	class ParamInfo
	{
		public ParamInfo(string name, LangString text, ParamType paramType)
			: this(name, text, paramType, ItemType.All, ItemType.All)
		{
		}

		public ParamInfo(string name, LangString text, ParamType paramType, ItemType allowedItems, ItemType shownItems)
		{
			Name = name;
			Text = text;
			ParamType = paramType;
			AllowedItems = allowedItems;
			ShownItems = shownItems;
		}

		public string Name { get; private set; }
		public LangString Text { get; private set; }
		public ParamType ParamType { get; private set; }
		public ItemType AllowedItems { get; private set; }
		public ItemType ShownItems { get; private set; }
	}
}
