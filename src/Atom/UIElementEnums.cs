namespace PelteMex.Atom
{
    public enum FilePickerOperation
    {
        OpenFile,
        OpenDir,
        OpenMultiple,
        SaveFile
    }

    public enum FolderOrder
    {
        Beginning,
        End
    };

	public enum MessageWindowEditMode
	{
		/// <summary>
		/// Explicit values, so any stored number keeps its meaning when members are added.
		/// </summary>
		PlayMode = 0,
		DesignMode = 1,
		PlayAndDesignMode = 2,
		EditMode = 3,
		PublishedValues = 4,
		MessageWindow = 5
	};

	public enum MessageWindowScrollMode
	{
		Scroll,
		Page
	};

	public enum MessageWindowSpellMode
	{
		None,
		Show,
		ShowAndSuggest  // used by Composer; do not remove
	};

	public enum SlotSortType
	{
		AsIs,
		Alphabetically,
		Frequency
	};

	public enum MsgWndResponse
	{
		Speak,
		MoveCursor,
		SpeakWord,
		ShowSymbol,
	};

	public enum MsgWndActionType
	{
		Clear,
		Delete,
		ClearSelection,
		SetSelection,
		ExtendSelection,
		InsertText,
		UndoRedo,
		Move,
		Refresh
	};

    public enum HighlightStyle
    {
        None, 

        // See screenshots for each of the visual appearance of each style above the 
        //      respective creation code for each style in the 
        //      Atom::CalculateHighlightRegions(AtomDC&, Rectangle&) function in Atom.cs

        Outline, // Outline style : the quaint 'click-able' rectangle UI
        Invert, // Invert style : the one that inverts the colors of the area of the atom
        Overlay, // Overlay style : symbol matrix toggles or word predictor toggles
        Zoom, // Zoom style : zooms selected atom
        Default = -1, // no override: the access method's own style
    }

	public enum OcclusionType
	{
		/// <summary>
		/// Values rise with how much of the atom is hidden, so a larger value means less visible.
		/// </summary>
		None = 0,	// Nothing obstructing the atom
		Partial = 1, // Atom partially obstructed, but visible
		Full = 2	 // Atom not visible at all
	};
}
