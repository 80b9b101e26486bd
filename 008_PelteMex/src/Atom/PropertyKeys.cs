namespace PelteMex.Atom
{
	// Keys that page objects give their properties in the design property pane. A key the pane
	// has a descriptor for gets that descriptor's editor; any other key gets an editor chosen by the
	// property's value type. -1 (None, Default) names no descriptor.

	/// <summary>
	/// Property-pane keys of check boxes and hotspots.
	/// </summary>
	public static class PropertyDescId
	{
		public const int TextStr = 0;
		public const int RteStr = 1;
		public const int SymbolStr = 2;
		public const int FontStr = 3;
		public const int TextColorStr = 4;
		public const int TextBgColorStr = 5;
		public const int LayoutStr = 6;
		public const int HorzJustStr = 7;
		public const int VertJustStr = 8;
		public const int CheckedSymbolStr = 9;
		public const int UncheckedSymbolStr = 10;
		public const int SubClassIdStr = 11;
		public const int ShapeStr = 12;
		public const int BgColorStr = 13;
		public const int BgGradientStr = 14;
		public const int BgGradientColorStr = 15;
		public const int BorderColorStr = 16;
		public const int BorderWidthStr = 17;
		public const int BorderStyleStr = 18;
		public const int HiddenStr = 19;
		public const int DisabledStr = 20;
		public const int SelectableStr = 21;
		public const int LockedStr = 22;
		public const int ScannableStr = 23;
		public const int None = -1;
		public const int NameStr = 24;
		public const int EventStr = 25;
		public const int CheckBoxTypeStr = 26;
		public const int HAlignStr = 27;
		public const int VAlignStr = 28;
	}

	/// <summary>
	/// Property-pane keys of the multiple-choice question.
	/// </summary>
	public static class PropertyId
	{
		public const int ButtonStyle = 0;
		public const int ButtonStyleShape = 1;
		public const int ButtonStyleBgColor = 2;
		public const int ButtonStyleBgGradient = 3;
		public const int ButtonStyleBgGradientColor = 4;
		public const int ButtonStyleBorderColor = 5;
		public const int ButtonStyleBorderWidth = 6;
		public const int ButtonStyleBorderStyle = 7;
		public const int Hidden = 8;
		public const int Disabled = 9;
		public const int Selectable = 10;
		public const int Locked = 11;
		public const int Name = 12;
		public const int Events = 13;
		public const int AudioCue = 14;
		public const int Count = 15;
		public const int CheckboxSymbolLayout = 16;
		public const int MultichoiceQuestionLayout = 17;
		public const int MultichoiceQuestionAnswerOrientation = 18;
		public const int MultichoiceQuestionAnswerImageSize = 19;
		public const int MultichoiceQuestionAnswersVisible = 20;
		public const int MultichoiceQuestionRandomOrder = 21;
		public const int Text = 22;
		public const int TextMarkup = 23;
		public const int HorzTextJust = 24;
		public const int VertTextJust = 25;
		public const int Font = 26;
		public const int TextColor = 27;
		public const int TextBackgroundColor = 28;
	}

	/// <summary>
	/// Property-pane keys of video and list view objects.
	/// </summary>
	public static class PropertyType
	{
		public const int Hidden = 0;
		public const int Disabled = 1;
		public const int Selectable = 2;
		public const int Scannable = 3;
		public const int Locked = 4;
		public const int Name = 5;
		public const int AtomEvents = 6;
		public const int FileId = 7;
		public const int ImageFileId = 8;
		public const int Custom = 9;
		public const int PositionHorizontalAlignment = 10;
		public const int PositionVerticalAlignment = 11;
		public const int HorizontalAlignment = 12;
		public const int VerticalAlignment = 13;
	}

	/// <summary>
	/// Property-pane keys of labels.
	/// </summary>
	public static class BasicProperty
	{
		public const int Text = 0;
		public const int RichTextEditorMarkedUpText = 1;
		public const int HorzJust = 2;
		public const int VertJust = 3;
		public const int Font = 4;
		public const int TextColor = 5;
		public const int TextBackgroundColor = 6;
		public const int Hidden = 7;
		public const int Disabled = 8;
		public const int Locked = 9;
		public const int Name = 10;
		public const int Events = 11;
		public const int Default = -1;
		public const int DragType = 12;
		public const int Symbolate = 13;
		public const int SymbolateProps = 14;
		public const int LineLeading = 15;
		public const int HorizontalAlignment = 16;
		public const int VerticalAlignment = 17;
	}

	/// <summary>
	/// Property-pane keys of scroll bars.
	/// </summary>
	public static class PropertyItem
	{
		public const int SubclassID = 0;
		public const int Hidden = 1;
		public const int Disabled = 2;
		public const int Locked = 3;
		public const int Name = 4;
		public const int Tag = 5;
		public const int HorizontalAlignment = 6;
		public const int VerticalAlignment = 7;
	}

	/// <summary>
	/// Property-pane keys of search boxes.
	/// </summary>
	public static class DisplayGroup
	{
		public const int Basic = 0;
		public const int State = 1;
		public const int Security = 2;
		public const int Identity = 3;
		public const int Actions = 4;
		public const int TextControl = 5;
		public const int Hidden = 6;
	}
}
