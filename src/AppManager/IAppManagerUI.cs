using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Interfaces;
using PelteMex.Core;
using ProjectSys;
using PelteMex.LWData;

// UI prompt for things that are specific to OS/device but not atom/app related


namespace PelteMex.AppManager
{
	// data structures
	public enum NewPageQueryType
	{
		DefaultBlankPage,
		StandardPageSelect,
		TemplatePageSelect
	}

	public enum RepositionType
	{
		HCenter,
		VCenter,
		Center,
		Width,
		Height,
		Size,

		SwapContents,
		SwapPositions,
		AlphabetizeContents,
		AlphabetizePositions,
		ShuffleContents,
		ShufflePositions,
		BringToFront,
		SendToBack,
		BringForward,
		SendBackward,
		FillInParent,

		Gridify,
		GridifyInParent,
	}

	public enum SelectionType
	{
		Window,
		Crossing
	}

	public enum SpacingType
	{
		// select the new spacing
		HorzSame,
		HorzInc,
		HorzDec,
		HorzRemove,

		VertSame,
		VertInc,
		VertDec,
		VertRemove,
	}

	public enum StatusTextType
	{
		StatusHelp,
		StatusSelections,
		StatusCoords
	}

	/// <summary>
	/// Host-side UI contract that the app manager calls for prompts, dialogs and change
	/// notifications.
	/// </summary>
	public interface IAppManagerUI
	{
		// Instance related properties (eg strings, dpi, windows)
		string[]		AppStrings							{ get; }
		float			DPI									{ get; }
		
		/// <summary>
		/// May differ from the focused window if another one was activated later.
		/// </summary>
		AppWindow		CurrentWindow						{ get; } // the app window most recently activated
		List<AppWindow>	OpenWindows							{ get; } // list of all active app windows

		// General Dialogs (eg save)
		QueryResult		QuerySavePage(Page page, bool allowCancel);

		// Miscellaneous Dialogs (eg symbol, new page dialogs)
		QueryResult		QueryPageName(Page page, bool saveAs, SavePageData data);
		/// <summary>
		/// The query type selects which page dialog is shown.
		/// </summary>
		QueryResult		QueryNewPage(NewPageData data, NewPageQueryType type);
		QueryResult		QuerySymbol(string symbolText, QuerySymbolData data);

		// Notification functions (eg OnOpenProject, OnSelectionListChanged etc)
		void			PageAdded(Page page, int projectID);
		void			PageUpdated(Page page);
		/// <summary>
		/// Overload keyed by ID for pages that are not loaded as objects; reloadPage requests a
		/// reload.
		/// </summary>
		void			PageUpdated(int pageId, bool reloadPage);
		void			SetStatusText(string statusText, StatusTextType type = StatusTextType.StatusHelp);

		// Action edit
		bool			EditActionScript(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts);
		/// <summary>
		/// Returns the chosen symbol reference; saveToProject defaults to false.
		/// </summary>
		SymbolReference EditSymbolImage(SymbolReference symRef, bool saveToProject = false);
		void			TryCreateGadget(Atom.Atom atom);

		// Interactive app UI methods
		Control			GetWindowsForm();
		bool			TryExitRun();
		void			ExitApp(bool alwaysExit);

		// project callbacks
		bool			OpenProjectDlg(out string filename);
		void			OnEnvironmentChanged(ProductType environment);

		// app notification callbacks
		void			OnSelectionListChanged(DesignMode mode, DesignSelectionList selectionList);
		void			OnCurrentToolChanged(DesignMode mode, DesignToolType prevTool, DesignToolType newTool);
		/// <summary>
		/// bStatus tells whether the window is in Edit or Run mode.
		/// </summary>
		void			OnEditStatusChanged(MainWindow mainWindow, bool bStatus);		// status is Edit or Run mode
		void			OnModeChanged(AppWindow appWindow, ApplicationMode oldMode, ApplicationMode newMode);
		void			OnUndoChanged(AppWindow appWindow);								// undo current has changed/cleared
		void			OnPropChanged();
		void			OnProjectChanged();												// modified, name, current page has changed

		/// <summary>
		/// Called once project initialization is finished, after OnOpenProject-style loading work.
		/// </summary>
		void			OnProjectSetup();												// end of initializing a saved or new project
		void			OnOpenProject(string projectName);

		bool			IsProjectDownloadable(string fileName);
		bool			IsProjectUploadable(string fileName);
		void			ShowPageTabs(bool show);
		void			ShowRulers(bool show);
		void			OnUnitTypeChanged(UnitType newUnitType);

		// when child somewhere else changed transform
		void			OnChildTransformChanged(AppWindow appWin, Atom.Atom child, AtomTransformType type);
		void			OnAppWinMouseMove(MouseEventArgs e);
		/// <summary>
		/// Generic lookup; T must implement IAtomSystemDialog.
		/// </summary>
		T GetSystemDialog<T>(MainWindow mainWindow) where T : IAtomSystemDialog;

		bool			CheckFileVersion(MpsManager _mpsProject);

		void			ToggleLoginText();
		void			ToggleLoginSpinner(bool bShow);
	}
}
