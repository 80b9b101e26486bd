/*
 * Exposes page, popup, activity, project and navigation operations as static script actions, each
 * taking an AtomContext and mostly forwarding to its MainWindow or ProjectContext. The class also
 * wraps a single Page as an atom reference, built directly or through CreateFromAtom. The
 * text-substitution actions open a separate design-mode MainWindow over the target folder's data
 * manager and walk the folder tree recursively. That walk rewrites macro scripts and the action
 * text of pages not already open in the caller's window. Listing actions return table or list
 * variables built row by row from the project records, variables or history stacks.
 */
using System;
using System.Drawing;
using System.Reflection;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.Core;
using ProjectSys;
using PelteMex.AppManager;

namespace PelteMex.AseAtom
{
	// -------------------------------------------------------------------
	// AtomPageRef

	[ActionAttr(null, "this_DescriptionKey", ActionCategory.PagePopup)]
	public class AtomPageRef : AtomRef
	{
		/// <summary>
		/// Wraps a page, handing it to the base reference and also keeping it in the typed _page
		/// field so page-specific code needs no cast.
		/// </summary>
		public AtomPageRef(Page page)
			: base(page)
		{
			_page = page;
		}

		/// <summary>
		/// Returns null rather than throwing when the atom is not a Page, so callers can test
		/// whether any atom is a page with one call.
		/// </summary>
		public static AtomPageRef CreateFromAtom(Atom.Atom atom)
		{
			Page page = atom as Page;
			if (page == null)
				return null;
			return new AtomPageRef(page);
		}

		// ------------------------------------------

		private static void StopAllOtherScripts(AtomContext context)
		{
			// Stops every script known to the project context; OpenPage and OpenActivity call this
			// before navigating, so running scripts end before the page or activity changes.
			context.MainWindow.ProjectContext.StopAll(context);
		}

		private static void PopupOpen(AtomContext context,
									  string pagePath, Point offset, HorizontalJust hJust,
									  VerticalJust vJust, bool modal, Color overlayColor)
		{
			// Shared body of every OpenPopup overload; each overload only chooses the offset, the
			// justification, the modal flag and the overlay colour.
			context.MainWindow.PopupOpen(pagePath, offset,
				hJust, vJust, modal, overlayColor);
		}

		/// <summary>
		/// Opens a page by record ID on the thread that owns the application's Windows form.
		/// Control.Invoke blocks until the lambda has run there, so the captured local holds the
		/// opened page once Invoke returns.
		/// </summary>
		private static Page PageOpen(MainWindow mainWnd, int recordID)
		{
			Page page = null;
			mainWnd.AppMngr.AppUI.GetWindowsForm().Invoke(
				new System.Windows.Forms.MethodInvoker(() =>
				{
					page = mainWnd.PageOpen(recordID);
				}));
			return page;
		}

		/// <summary>
		/// Recursive worker for the public SubstituteActionText actions. mainWnd is the temporary
		/// window that opens pages, while realMainWnd is the caller's window, used only to skip
		/// pages it already has open.
		/// </summary>
		private static void SubstituteActionText(MainWindow mainWnd, MainWindow realMainWnd, 
			MpsFolder folder, string toMatch, string toReplace, bool recurse)
		{
			// Macro rewriting applies to pages, folders and main activities alike, but never to an
			// item named DesignModeTemplates (any letter case).
			if (folder.ObjectTypeID == Constants.MPS_OBJTYPE_PAGE ||
				folder.ObjectTypeID == Constants.MPS_OBJTYPE_FOLDER ||
				folder.ObjectTypeID == Constants.MPS_OBJTYPE_MAINACTIVITY)
			{

				if (!String.Equals(folder.Name, "DesignModeTemplates",
					StringComparison.OrdinalIgnoreCase))
				{
					MpsMacro[] macros = folder.GetMacros(false, false);
					foreach (MpsMacro macro in macros)
					{
						// Only macros whose script contains toMatch are rewritten and saved, so
						// unchanged macros are not written back. String.Replace swaps every
						// occurrence; for example "Go(A); Go(A)" with A to B becomes "Go(B);
						// Go(B)".
						String macroScript = macro.Script;
						if (macroScript.Contains(toMatch))
						{
							macro.Script = macroScript.Replace(toMatch, toReplace);
							macro.Save();
						}
					}
				}
			}

			// A page is a leaf: its action text is substituted but it is not recursed into. A page
			// named DesignModeTemplates still reaches this step, because only the macro step above
			// checks the name.
			if (folder.ObjectTypeID == Constants.MPS_OBJTYPE_PAGE)
			{
				MpsPage page = (MpsPage)folder;
				// Pages already open in the caller's window are left out of action-text
				// substitution, although their macros were rewritten above.
				if (!realMainWnd.IsPageOpen(page.RecordID))
				{
					using (Page pg = PageOpen(mainWnd, page.RecordID))
					{
						// The page is saved only when SubstituteActionText reports a change, and
						// is flagged dirty first.
						if (pg.SubstituteActionText(toMatch, toReplace))
						{
							pg.IsDirty = true;
							pg.Save();
						}

						// Detaches the page from its parent before the using block disposes it.
						pg.Parent = null;
					}
				}
			}
			else if (recurse)
			{
				// Recursion only descends through folders and main activities, never into an item
				// named DesignModeTemplates, and only visits children of the three handled types;
				// any other child type is ignored.
				if (folder.ObjectTypeID == Constants.MPS_OBJTYPE_FOLDER ||
					folder.ObjectTypeID == Constants.MPS_OBJTYPE_MAINACTIVITY)
				{

					if (!String.Equals(folder.Name, "DesignModeTemplates",
						StringComparison.OrdinalIgnoreCase))
					{
						// iterate the contents of the folder
						for (int i = 0; i < folder.Count; i++)
						{
							if (folder[i].ObjectTypeID == Constants.MPS_OBJTYPE_FOLDER ||
								folder[i].ObjectTypeID == Constants.MPS_OBJTYPE_MAINACTIVITY ||
								folder[i].ObjectTypeID == Constants.MPS_OBJTYPE_PAGE)
							{

								SubstituteActionText(mainWnd, realMainWnd, (MpsFolder)folder[i],
									toMatch, toReplace, recurse);
							}
						}
					}
				}
			}
		}

		// ------------------------------------------

		/// <summary>
		/// Saves the changes made on the current page, as a page does when it closes.
		/// </summary>
		[ActionAttr(null, "SaveChanges_DescriptionKey")]
		public static bool SaveChanges(AtomContext context)
		{
			Page page = context.MainWindow.CurrentPage;
			// Returns false with no save when there is no current page; otherwise it returns
			// whatever Page.Save reports.
			return page != null && page.Save();
		}

		[ActionAttr(ActionFlags.Default, "OpenPage_DescriptionKey")]
		public static void OpenPage(AtomContext context,
			[ActionParam(ActionParamType.Page, "OpenPage_pageName_desc")] String pageName)
		{
			StopAllOtherScripts(context);

			context.MainWindow.PageOpen(pageName);
		}

		[ActionAttr(ActionFlags.PowerUser, "RenamePageOrFolder_DescriptionKey")]
		public static void RenamePageOrFolder(AtomContext context,
			[ActionParam(ActionParamType.Expression, "RenamePageOrFolder_currentName_desc")] String currentName,
			[ActionParam(ActionParamType.Expression, "RenamePageOrFolder_newName_desc")] String newName)
		{
			// Rejects, without any error, a new name holding a forward or back slash or equal to
			// "." or "..", so a rename cannot carry a path. An unknown currentName is likewise
			// ignored.
			if (newName.IndexOf('\\') >= 0 || newName.IndexOf('/') >= 0 ||
				newName.Equals(".") || newName.Equals(".."))
				return;

			MpsFolder folder = context.MainWindow.ProjectContext.GetFolderRelative(currentName);
			if (folder != null)
				folder.Rename(newName);
		}

		[ActionAttr(ActionFlags.PowerUser, "SubstituteActionText_DescriptionKey")]
		public static void SubstituteActionText(AtomContext context,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_pageOrFolder_desc")] String pageOrFolder,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_toMatch_desc")] String toMatch,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_toReplace_desc")] String toReplace)
		{
			// Nothing happens when the path does not resolve or the folder has no data manager.
			MpsFolder folder = context.MainWindow.ProjectContext.GetFolderRelative(pageOrFolder);
			if (folder != null && folder.DataManager != null)
			{

				// Builds a separate project context over the folder's own data manager, cast with
				// as to MpsManager, sharing the application's script engine; the third argument is
				// null.
				MpsContext foreignContext = new MpsContext(
					folder.DataManager as MpsManager, context.MainWindow.AppMngr.ScriptEngine,
					null);

				// The temporary window runs in design mode and opens the pages rewritten during
				// the walk, apart from the caller's window.
				BasicMainWndHost contextHost = new BasicMainWndHost(
					ApplicationMode.Design);
				MainWindow foreignMainWnd = new MainWindow(context.MainWindow.AppMngr,
					foreignContext, contextHost);

				// Always recursive; the five-argument overload below lets the caller choose.
				SubstituteActionText(foreignMainWnd, context.MainWindow, folder,
					toMatch, toReplace, true);

				// Disposed right after the walk, so pages it opened do not outlive this call.
				foreignMainWnd.Dispose();
			}
		}

		[ActionAttr(ActionFlags.PowerUser, "SubstituteActionText4_DescriptionKey")]
		public static void SubstituteActionText(AtomContext context,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_pageOrFolder_desc")] String pageOrFolder,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_toMatch_desc")] String toMatch,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_toReplace_desc")] String toReplace,
			[ActionParam(ActionParamType.Bool, "SubstituteActionText_recurse_desc")] bool recurse)
		{
			// Same steps as the four-argument overload, except that recurse is passed through
			// instead of being fixed at true.
			MpsFolder folder = context.MainWindow.ProjectContext.GetFolderRelative(pageOrFolder);
			if (folder != null && folder.DataManager != null)
			{

				MpsContext foreignContext = new MpsContext(
					folder.DataManager as MpsManager, context.MainWindow.AppMngr.ScriptEngine,
					null);

				BasicMainWndHost contextHost = new BasicMainWndHost(
					ApplicationMode.Design);
				MainWindow foreignMainWnd = new MainWindow(context.MainWindow.AppMngr,
					foreignContext, contextHost);

				SubstituteActionText(foreignMainWnd, context.MainWindow, folder,
					toMatch, toReplace, recurse);

				foreignMainWnd.Dispose();
			}
		}

		[ActionAttr(ActionFlags.PowerUser, "SubstituteMacroText_DescriptionKey")]
		public static void SubstituteMacroText(AtomContext context,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_pageOrFolder_desc")] String pageOrFolder,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_macroName_desc")] String macroName,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_toMatch_desc")] String toMatch,
			[ActionParam(ActionParamType.Expression, "SubstituteActionText_toReplace_desc")] String toReplace)
		{
			// Rewrites one named macro on a single page, folder or main activity; unlike
			// SubstituteActionText it never recurses, never touches page action text and does not
			// skip DesignModeTemplates.
			MpsFolder folder = context.MainWindow.ProjectContext.GetFolderRelative(pageOrFolder);
			if (folder != null)
			{
				if (folder.ObjectTypeID == Constants.MPS_OBJTYPE_PAGE ||
					folder.ObjectTypeID == Constants.MPS_OBJTYPE_FOLDER ||
					folder.ObjectTypeID == Constants.MPS_OBJTYPE_MAINACTIVITY)
				{

					MpsMacro macro = folder.GetMacro(macroName);
					if (macro != null)
					{
						String macroScript = macro.Script;
						if (macroScript.Contains(toMatch))
						{
							macro.Script = macroScript.Replace(toMatch, toReplace);
							macro.Save();
						}
					}
				}
			}
		}

		[ActionAttr(ActionFlags.Default, "ResetPage0_DescriptionKey")]
		public static void ResetPage(AtomContext context)
		{
			// Resets the current page with false as its only argument, then calls Invalidate on
			// the main window.
			context.MainWindow.ResetCurrentPage(false);
			context.MainWindow.Invalidate();
		}

		[ActionAttr(ActionFlags.Default, "ResetPage2_DescriptionKey")]
		public static void ResetPage(AtomContext context,
			[ActionParam(ActionParamType.Page, "ResetPage2_pageName_desc")] String pageName,
			[ActionParam(ActionParamType.Bool, "ResetPage2_resetSavedVars_desc")] bool resetSavedVars)
		{
			// Resets the named page, optionally including its saved variables, then calls
			// Invalidate as the one-argument overload does.
			context.MainWindow.ResetPage(pageName, resetSavedVars);
			context.MainWindow.Invalidate();
		}

		[ActionAttr(null, "OpenPopup1_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName)
		{
			// The overloads without a position pass an empty Point with Center justification on
			// both axes.
			PopupOpen(context, pageName, new Point(), HorizontalJust.Center,
				VerticalJust.Center, false, Atom.Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(null, "OpenPopup2_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName,
			[ActionParam(ActionParamType.Bool, "OpenPopup_openExclusively_desc")] bool openExclusively)
		{
			PopupOpen(context, pageName, new Point(), HorizontalJust.Center,
				VerticalJust.Center, openExclusively, Atom.Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(null, "OpenPopup3_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName,
			[ActionParam("OpenPopup_xPos_desc")] int xPos,
			[ActionParam("OpenPopup_yPos_desc")] int yPos)
		{
			// The overloads taking xPos and yPos pair that Point with Left and Top justification,
			// unlike the offset overloads where the caller picks the justification.
			PopupOpen(context, pageName, new Point(xPos, yPos), HorizontalJust.Left,
				VerticalJust.Top, false, Atom.Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(null, "OpenPopup4_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName,
			[ActionParam(ActionParamType.Bool, "OpenPopup_openExclusively_desc")] bool openExclusively,
			[ActionParam("OpenPopup_xPos_desc")] int xPos,
			[ActionParam("OpenPopup_yPos_desc")] int yPos)
		{
			PopupOpen(context, pageName, new Point(xPos, yPos), HorizontalJust.Left,
				VerticalJust.Top, openExclusively, Atom.Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(null, "OpenPopup5_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName,
			[ActionParam("OpenPopup_xOffset_desc")] int xOffset,
			[ActionParam("OpenPopup_yOffset_desc")] int yOffset,
			[ActionParam(ActionParamType.Enum, "OpenPopup_hJust_desc")] HorizontalJust hJust,
			[ActionParam(ActionParamType.Enum, "OpenPopup_vJust_desc")] VerticalJust vJust)
		{
			PopupOpen(context, pageName, new Point(xOffset, yOffset), hJust, vJust,
				false, Atom.Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(null, "OpenPopup6_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName,
			[ActionParam(ActionParamType.Bool, "OpenPopup_openExclusively_desc")] bool openExclusively,
			[ActionParam("OpenPopup_xOffset_desc")] int xOffset,
			[ActionParam("OpenPopup_yOffset_desc")] int yOffset,
			[ActionParam(ActionParamType.Enum, "OpenPopup_hJust_desc")] HorizontalJust hJust,
			[ActionParam(ActionParamType.Enum, "OpenPopup_vJust_desc")] VerticalJust vJust)
		{
			PopupOpen(context, pageName, new Point(xOffset, yOffset), hJust, vJust,
				openExclusively, Atom.Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(null, "OpenPopup7_DescriptionKey")]
		public static void OpenPopup(AtomContext context,
			[ActionParam(ActionParamType.Popup, "OpenPopup_pageName_desc")] String pageName,
			[ActionParam(ActionParamType.Bool, "OpenPopup_openExclusively_desc")] bool openExclusively,
			[ActionParam(ActionParamType.Color, "OpenPopup_overlayColor_desc")] AseColor overlayColor,
			[ActionParam("OpenPopup_xOffset_desc")] int xOffset,
			[ActionParam("OpenPopup_yOffset_desc")] int yOffset,
			[ActionParam(ActionParamType.Enum, "OpenPopup_hJust_desc")] HorizontalJust hJust,
			[ActionParam(ActionParamType.Enum, "OpenPopup_vJust_desc")] VerticalJust vJust)
		{
			// Only this overload lets the script choose the overlay colour; it unwraps the
			// AseColor into its System.Drawing colour.
			PopupOpen(context, pageName, new Point(xOffset, yOffset), hJust, vJust,
				openExclusively, overlayColor._color);
		}

		[ActionAttr(null, "OpenActivity_DescriptionKey")]
		public static void OpenActivity(AtomContext context,
			[ActionParam(ActionParamType.Activity, "OpenActivity_activityName_desc")] String activityName)
		{
			StopAllOtherScripts(context);

			// Like OpenPage, stops all scripts before the activity is opened.
			context.MainWindow.ProjectOpen(activityName);
		}

		[ActionAttr(null, "ResetActivity1_DescriptionKey")]
		public static void ResetActivity(AtomContext context,
			[ActionParam(ActionParamType.Activity, "ResetActivity1_activityName_desc")] String activityName)
		{
			// The one-argument form resets sub-activities but keeps saved variables, matching the
			// three-argument form called with true and false.
			context.MainWindow.ProjectReset(activityName, true, false);
		}

		[ActionAttr(null, "ResetActivity3_DescriptionKey")]
		public static void ResetActivity(AtomContext context,
			[ActionParam(ActionParamType.Activity, "ResetActivity3_activityName_desc")] String activityName,
			[ActionParam(ActionParamType.Bool, "ResetActivity3_resetSubActivities_desc")] bool resetSubActivities,
			[ActionParam(ActionParamType.Bool, "ResetActivity3_resetSavedVars_desc")] bool resetSavedVars)
		{
			context.MainWindow.ProjectReset(activityName, resetSubActivities, resetSavedVars);
		}

		/// <summary>
		/// Selects which records GetActivityContents lists.
		/// </summary>
		public enum ActivityContentsType
		{
			Page,
			Folder,
			All
		}


		[ActionAttr(null, "GetActivityContents_DescriptionKey")]
		public static AseTableVar GetActivityContents(AtomContext context,
			[ActionParam(ActionParamType.Activity, "GetActivityContents_activityName_desc")] String activityName,
			[ActionParam(ActionParamType.Enum, "GetActivityContents_contentType_desc")] ActivityContentsType contentType)
		{
			// The table always has the Name and Type columns, so an unknown activity yields an
			// empty table instead of null.
			AseTableVar tablevar = new AseTableVar();
			tablevar.AddColumn("Name");
			tablevar.AddColumn("Type");

			MpsProject project = context.MainWindow.ProjectContext.GetProjectRelative(activityName);
			if (project != null)
			{
				foreach (DataManager.DataRecord r in project)
				{
					// Page keeps only page records and Folder only folder records; All keeps every
					// record of any type, because both All tests stand alone in the or-chain.
					if ((r.ObjectTypeID == Constants.MPS_OBJTYPE_PAGE &&
								contentType == ActivityContentsType.Page) ||
							(contentType == ActivityContentsType.All ||
							(r.ObjectTypeID == Constants.MPS_OBJTYPE_FOLDER &&
								contentType == ActivityContentsType.Folder ||
							contentType == ActivityContentsType.All)))
					{

						// Records with a null or empty name are skipped, whichever type they are.
						if (!String.IsNullOrEmpty(r.Name))
						{
							var row = new System.Collections.Generic.List<String>(2);
							row.Add(r.Name);
							// Any record that is not a page is labelled "Folder", which includes
							// other record types let through by All.
							row.Add((r.ObjectTypeID == Constants.MPS_OBJTYPE_PAGE) ? "Page" : "Folder");
							tablevar.AddRow(null, row);
						}
					}
				}
			}

			return tablevar;
		}

		[ActionAttr(null, "GetActivityVariables_DescriptionKey")]
		public static AseTableVar GetActivityVariables(AtomContext context,
			[ActionParam(ActionParamType.Activity, "GetActivityVariables_activityName_desc")] String activityName,
			[ActionParam(ActionParamType.Bool, "GetActivityVariables_setupOnly_desc")] bool setupOnly)
		{
			// Three columns, Name, Value and Prompt, are always present; a missing folder or one
			// without variables gives an empty table.
			AseTableVar tablevar = new AseTableVar();
			tablevar.AddColumn("Name");
			tablevar.AddColumn("Value");
			tablevar.AddColumn("Prompt");

			MpsFolder folder = context.MainWindow.ProjectContext.GetFolderRelative(activityName);
			if (folder != null)
			{
				if (folder.HasVariables)
				{
					foreach (MpsVariable v in folder.VariableStore)
					{
						// With setupOnly false every variable is listed; with it true only
						// variables carrying the Setup flag, so the inner setupOnly test changes
						// nothing.
						if (!setupOnly || (setupOnly &&
							v.HasFlag(MpsVarFlags.Setup)))
						{
							var row = new System.Collections.Generic.List<Object>(3);
							row.Add(v.Name);
							// Rows hold objects, so the current value goes in as its own type and
							// is not turned into a string.
							row.Add(v.CurrentValue);
							row.Add(v.Prompt);
							tablevar.AddRow(null, row);
						}
					}
				}
			}

			return tablevar;
		}

		[ActionAttr(null, "ResetProject0_DescriptionKey")]
		public static void ResetProject(AtomContext context)
		{
			// Resets the project at the path made of a single backslash, resetting sub-activities
			// but keeping saved variables.
			context.MainWindow.ProjectReset("\\", true, false);
		}

		[ActionAttr(null, "ResetProject2_DescriptionKey")]
		public static void ResetProject(AtomContext context,
			[ActionParam(ActionParamType.Bool, "ResetProject2_resetSubActivities_desc")] bool resetSubActivities,
			[ActionParam(ActionParamType.Bool, "ResetProject2_resetSavedVars_desc")] bool resetSavedVars)
		{
			context.MainWindow.ProjectReset("\\", resetSubActivities, resetSavedVars);
		}

		[ActionAttr(null, "SetProjectComplete_DescriptionKey")]
		public static void SetProjectComplete(AtomContext context)
		{
		}

		[ActionAttr(null, "ClosePopup_DescriptionKey")]
		public static void ClosePopup(AtomContext context)
		{
			// A calling object whose atom sits on a page opened as a popup closes that page; in
			// every other case the main window's own ClosePopup runs.
			if (context.ThisObject != null && context.ThisObject._atom != null)
			{
				Page page = context.ThisObject._atom.PageOf();
				if (page != null && page.OpenAsPopup)
				{
					page.Close();
					return;
				}
			}

			context.MainWindow.ClosePopup();
		}

		[ActionAttr(null, "CloseAllPopups_DescriptionKey")]
		public static void CloseAllPopups(AtomContext context)
		{
			context.MainWindow.CloseAllPopups();
		}

		[ActionAttr(null, "SavePage_DescriptionKey")]
		public static void SavePage(AtomContext context)
		{
			Page page = null;

			// Prefers the page holding the calling object and falls back to the main window's top
			// page when there is none.
			if (context.ThisObject != null && context.ThisObject._atom != null)
				page = context.ThisObject._atom.PageOf();
			if (page == null)
				page = context.MainWindow.TopPage;

			if (page != null)
			{
				// The page is flagged dirty before saving, whether or not anything changed.
				// Prediction reset and the UI notice follow only when a page was found.
				page.IsDirty = true;
				page.Save();
				context.MainWindow.ResetPrediction();

				context.MainWindow.AppMngr.AppUI.PageUpdated(page.PageId,
					true);
			}
		}

		[ActionAttr(null, "SaveAll_DescriptionKey")]
		public static void SaveAll(AtomContext context)
		{
			// Each open page is flagged dirty, saved and reported to the UI one at a time;
			// prediction is reset once after the loop instead of per page.
			foreach (Page page in context.MainWindow.GetOpenPages())
			{
				page.IsDirty = true;
				page.Save();

				context.MainWindow.AppMngr.AppUI.PageUpdated(page.PageId,
					true);
			}

			context.MainWindow.ResetPrediction();
		}

		[ActionAttr(null, "ForwardPage_DescriptionKey")]
		public static void ForwardPage(AtomContext context)
		{
			context.MainWindow.GoForwardPage();
		}

		[ActionAttr(null, "BackPage_DescriptionKey")]
		public static void BackPage(AtomContext context)
		{
			context.MainWindow.GoBackPage();
		}

		[ActionAttr(null, "HasForwardPage_DescriptionKey")]
		public static bool HasForwardPage(AtomContext context)
		{
			return context.MainWindow.HasPageForward();
		}

		[ActionAttr(null, "HasBackPage_DescriptionKey")]
		public static bool HasBackPage(AtomContext context)
		{
			return context.MainWindow.HasPageBack();
		}

		[ActionAttr(null, "GetBackPages_DescriptionKey")]
		public static AseListVar GetBackPages(AtomContext context)
		{
			HistoryStackItem[] backpages = context.MainWindow.ProjectContext.GetBackPages();
			// Returns null, not an empty list, when the history is missing or empty.
			if (backpages == null || backpages.Length == 0)
				return null;

			AseListVar pathVar = new AseListVar();
			// The list is 1-based: three history items fill elements 1, 2 and 3 with page paths.
			// Each item must be an MpsContext.PageStackItem, since the cast throws
			// InvalidCastException otherwise.
			for (int i = 0; i < backpages.Length; i++)
			{
				MpsContext.PageStackItem item = (MpsContext.PageStackItem)backpages[i];
				pathVar.SetElement(i + 1,
					context.MainWindow.ProjectContext.GetPagePath(item.PageId));
			}

			return pathVar;
		}

		[ActionAttr(null, "GetForwardPages_DescriptionKey")]
		public static AseListVar GetForwardPages(AtomContext context)
		{
			// Same null rule and 1-based layout as GetBackPages, read from the forward stack.
			HistoryStackItem[] fwdpages = context.MainWindow.ProjectContext.GetForwardPages();
			if (fwdpages == null || fwdpages.Length == 0)
				return null;

			AseListVar pathVar = new AseListVar();
			for (int i = 0; i < fwdpages.Length; i++)
			{
				MpsContext.PageStackItem item = (MpsContext.PageStackItem)fwdpages[i];
				pathVar.SetElement(i + 1,
					context.MainWindow.ProjectContext.GetPagePath(item.PageId));
			}

			return pathVar;
		}

		[ActionAttr(null, "NextPage_DescriptionKey")]
		public static void NextPage(AtomContext context)
		{
			context.MainWindow.NextPage();
		}

		[ActionAttr(null, "HasNextPage_DescriptionKey")]
		public static bool HasNextPage(AtomContext context)
		{
			return context.MainWindow.HasNextPage();
		}

		[ActionAttr(null, "PreviousPage_DescriptionKey")]
		public static void PreviousPage(AtomContext context)
		{
			context.MainWindow.PreviousPage();
		}

		[ActionAttr(null, "HasPreviousPage_DescriptionKey")]
		public static bool HasPreviousPage(AtomContext context)
		{
			return context.MainWindow.HasPreviousPage();
		}

		[ActionAttr(null, "FirstPage_DescriptionKey")]
		public static void FirstPage(AtomContext context)
		{
			context.MainWindow.FirstPage();
		}

		[ActionAttr(null, "LastPage_DescriptionKey")]
		public static void LastPage(AtomContext context)
		{
			context.MainWindow.LastPage();
		}

		[ActionAttr(null, "GetCurrentPage_DescriptionKey")]
		public static AtomPageRef GetCurrentPage(AtomContext context)
		{
			// Wraps whatever CurrentPage returns, with no null check.
			Page page = context.MainWindow.CurrentPage;
			return new AtomPageRef(page);
		}

		[ActionAttr(null, "GetCurrentPagePath_DescriptionKey")]
		public static String GetCurrentPagePath(AtomContext context)
		{
			Page page = context.MainWindow.CurrentPage;
			// Calls GetFullPath on CurrentPage directly, so it relies on a current page being
			// present.
			return page.GetFullPath();
		}

		[ActionAttr(null, "GetTopPage_DescriptionKey")]
		public static AtomPageRef GetTopPage(AtomContext context)
		{
			// Wraps the main window's top page, with no null check, as GetCurrentPage does.
			Page page = context.MainWindow.TopPage;
			return new AtomPageRef(page);
		}

		// ------------------------------------------

		public Page _page;
	};
}
