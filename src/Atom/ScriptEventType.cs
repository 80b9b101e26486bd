using System;

namespace PelteMex.Atom
{
	/// <summary>
    /// Flags indicating what events to send to a script belonging to an object.
	/// </summary>
	[Flags]
	public enum ScriptEventType
	{
		/// <summary>
		/// Each event owns one bit, so an owner's supported events form one mask, for example
		/// PageOpen | PageClose gives 12.
		/// </summary>
		None			= 0,
		Selected		= 1 << 0,	// view selected, via navigation
		Scanned			= 1 << 1,	// view got focus, via navigation
		PageOpen		= 1 << 2,	// page has been loaded and is about to be displayed
		PageClose		= 1 << 3,	// page is being unloaded for a new page view
		DragStart		= 1 << 4,	// drag operation started
		DragEnter		= 1 << 5,	// drag operation entered target
		DragLeave		= 1 << 6,	// drag operation left target
		DragDrop		= 1 << 7,	// drag operation completed
		DragCancel		= 1 << 8,	// drag operation aborted		
		TargetStart		= 1 << 9,	// target scan operation started
		TargetEnter		= 1 << 10,	// target scan operation entered target
		TargetLeave		= 1 << 11,	// target scan operation left target
		TargetAdd		= 1 << 12,	// target scan operation added target
		TargetRemove	= 1 << 13,	// target scan operation removed target
		TargetCancel	= 1 << 14,	// target scan operation aborted
		RightSelected	= 1 << 15,	// alternate navigation selection
		Highlighted		= 1 << 16,	// mouse entered view
		Design			= 1 << 17,  // View edited with editor
		OnPageGenerated	= Design,	// the design script, run when pages are generated
		ProjectClose	= 1 << 18,	// Owning project is closing
		ActivityOpen    = 1 << 19,  // Page belongs to an activity which is about to be launched
		ActivityClose   = 1 << 20,  // Page belongs to an activity which is closing
        WordListArrival = 1 << 21,  // Word list updated
        Reconfigure     = 1 << 22,  // An configuration element in the project is changing
        Configure       = 1 << 23,  // An configuration element in the project has changed
        Scroll          = 1 << 24,  // An atom has scrolled
        /// <summary>
        /// Uses bit 25; 32-bit int leaves bits 26 to 30 free before the sign bit.
        /// </summary>
        Localize        = 1 << 25,  // Project language localized
		User			= 1 << 26,	// an event a script raises by its name; Normal is the same
		Normal			= User,
	}
}
