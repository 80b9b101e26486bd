/*
 * Enumerations for design operations, design tools, tool groups, application UI modes, alignment
 * choices and application string keys; three of them end in a MAX member that equals the number of
 * values before it.
 */
using System.Resources;

namespace PelteMex.AppManager
{
	// design mode operation types
	public enum DesignOpType {
		/// <summary>
		/// MAX_DESIGN_OP gets the value 12, because the twelve operations from Selection upward are
		/// numbered 0 to 11.
		/// </summary>
		Selection, DynamicSelection, RectArray, CircArray, Marquee, Move, Resize, GenericPlacement, FreeformCreation, Zoom, Pan, ScanOrder, MAX_DESIGN_OP
	}

	// constants
	public enum DesignToolType {
		Selector,
		DynamicSelector,
		Button,
		GroupButton,
		WordPrediction,
		TargetButton,
		PhrasePrediction,
		HotSpot,
		FreeformButton,
		FreeformHotSpot,
		RectArray,
		CircArray,
		Line,
		Label,
		SymbolateButton,
		MessageWindow,
		ScanOrder,
		Pan,
		Zoom,
		Advanced,
		Video,
		GroupBox,
		SearchBox,
		CheckBox,
		RadioButton,
		TextBox,
		TabView,
		Symbol,
		VocabularyListBox,
		ListView,
		Slider,
		ComboBox,
		DropDownButtonList,
		MultipleChoiceQuestion,
		SymbolTool,
		Gadget,
		/// <summary>
		/// These aliases add no new values: AddButton is 34, the same as SymbolTool, and GadgetTool
		/// is 35, the same as Gadget.
		/// </summary>
		AddButton = SymbolTool,
		GadgetTool = Gadget,
		/// <summary>
		/// Numbering continues from GadgetTool (35), so this is 36, the count of distinct tools.
		/// </summary>
		MAX_DESIGN_TOOL
	}

	public enum DesignToolGroupType {
		Toolbar,
		Browser,
		StyleSet,
		List,
		Components
	}

	public enum AppUIMode {
		None,
		Startup,
		Design,
		Preview,
		RunWindowed,
		RunFullscreen
	}

	public enum AlignmentType {
		Left,
		Right,
		HCenter,
		Top,
		Bottom,
		VCenter,
		Center,
		Grid,
		GridSize,
		GridSizeAndPos
	}

	public enum AppString {
		Company,
		FullAppTitle,
		AppTitle,
		AppTitleShared,
		ConnectAppTitle,
		ConnectDirTitle,
		ConnectProcName,
		ConnectExeName,
		GadgetsDirTitle,
		ProjectsDirTitle,
		TemplatesDirTitle,
		MediaDirTitle,
		RecentProjTemplatesKey,
		RecentPageTemplatesKey,
		RecentProjectsKey,
		DefaultUserDataDir,
		UserTemplatesDir,
		UserProjectsDir,
		UserGadgetsDir,
		DefaultSharedDataDir,
		SharedTemplatesDir,
		SharedGadgetsDir,
		VersionNumber,
		SoundsDirTitle,
		UserRecordingsDir,
		TextFilesDirTitle,
		UserTextFilesDir,
		OnlineHelpURL,
		SharedSoundsDir,
		CopywriteNotice,
		HelpFileUri,
		SoftwareGuide,
		RecordingsDirTitle,
		VideosDirTitle,
		SharedVideosDir,
		DocumentationDirTitle,
		SharedDocsDir,
		StandaloneDirTitle,
		StandaloneDir,
		ProductVersionNumber,
		ProductName,
		/// <summary>
		/// This is 41; new keys placed before it raise the count.
		/// </summary>
		MAX_AppStrings
	}
}
