/*
 * Tree nodes for a project outline: MpsProjectTreeNode draws an activity row with a rounded,
 * shaded frame, an icon and an expand button, and MpsRootTreeNode is the top node bound to an open
 * MpsManager file. Draw measures the expand button into _btnSize, and the mouse handlers hit-test
 * against that size through InDropButton to toggle expansion or switch the hover state.
 * Context-menu clicks and outside callers both go through OnTask, which dispatches to page and
 * activity creation, printing, copy/paste, setup and action editing on the owner. Copy and paste
 * share state through _projectTree.InternalCopyRecId: Copy stores a record id, Paste looks that id
 * up through ProjectMngr, and the root clears it whenever the project file changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Core;
using PelteMex.WinControls;
using PelteMex.Atom;
using PelteMex.Themes;
using ProjectSys;
using DataManager;

namespace PelteMex.CoreDialogs 
{
	/****************************************************************************************/
	/*							MpsProjectTreeNode											*/
	/****************************************************************************************/
	public class MpsProjectTreeNode : MpsFolderTreeNode 
	{
		/// <summary>
		/// Record shown by this node and the target of imports, pastes, themes and new activities;
		/// the root subclass reassigns it when its file is rebuilt.
		/// </summary>
		protected	MpsProject			_project;
		/// <summary>
		/// Starts at 16x16; when visual styles are on, Draw replaces it with the theme's minimum
		/// part size, so the hit area in InDropButton follows the last drawn button.
		/// </summary>
		private Size					_btnSize;
		/// <summary>
		/// Only Normal and Hot are set here, from OnMouseMove; the value selects which ExplorerBar
		/// element GetExpandButtonElement returns.
		/// </summary>
		private	State					_btnState;

		public override string FriendlyName { get { return "Activity"; } }
		/// <summary>
		/// Activity nodes can be dragged; the root overrides this to false.
		/// </summary>
		public override bool CanDrag() 
		{
			return true;
		}
	
		/************************************************************************************/
		#region Constructor

		//----------------------------------------------------------------------------
		public MpsProjectTreeNode(IProjectAtlas owner, MpsProject project, ProjectTree projTree) 
			: this(owner, project, projTree, null)
		{
		}

		//----------------------------------------------------------------------------
		public MpsProjectTreeNode(IProjectAtlas owner, MpsProject project, ProjectTree projTree, string overrideText) 
			: base(owner, project,  projTree, overrideText) 
		{
			_project = project;
			// Activity rows are 38 pixels tall; the root uses 44.
			_lineHeight = 38;
			_expandedIcon = _contractedIcon = Resources.TreeFolder24;
			_btnState = State.Normal;
			_btnSize = new Size(16, 16);
		}

		#endregion

		/************************************************************************************/
		#region Class Implementation

		public override bool CanDrop(DvTreeNode onNode, DvTreeView.SelectionEdge dropEdge)
		{
			return base.CanDrop(onNode, dropEdge);
		}

		//----------------------------------------------------------------------------
		public override void OnMouseMove(int x, int y) 
		{
			// Only nodes with children draw a button, so hover tracking is skipped otherwise.
			if (NumChildren > 0)
			{
				State newState = _btnState;
				if (InDropButton(x, y))
					newState = State.Hot;
				else 
					newState = State.Normal;
				// Repaints only when the state actually changes, not on every mouse move.
				if (newState != _btnState)
				{
					_btnState = newState;
					InvalidateTree();
				}
			}
		}

		//----------------------------------------------------------------------------
		public override void OnMouseDown(int x, int y, MouseButtons buttons) 
		{
			// A click inside the button toggles expansion without changing the selection; a click
			// anywhere else selects the node.
			if (NumChildren > 0 && InDropButton(x, y))
				Expanded = !_expanded;
			else 
				Selected = true;
		}

		//----------------------------------------------------------------------------
		public override void OnMouseDoubleClick(int x, int y, MouseButtons buttons) 
		{
			// Double-clicks on the button area are swallowed so the base double-click action does
			// not also run; this check does not look at NumChildren.
			if (InDropButton(x, y))
				return;
			base.OnMouseDoubleClick(x, y, buttons);
		}

		//----------------------------------------------------------------------------
		public override void Draw(Graphics g, Rectangle rect, bool asDropTarget) 
		{
			Rectangle row = rect;
			bool isSelected = Selected;
			int iconIndent;
			
			// Highlighted when hot, when selected while the tree has focus or AlwaysShowSelection
			// is set, or while the node is a drop target.
			bool isBranchSelected = (_hotState || 
									(isSelected && 
									(Tree.HasFocus || _projectTree.AlwaysShowSelection))) || 
									asDropTarget;
            
			g.SmoothingMode = SmoothingMode.AntiAlias;
			
			// p1 is the lighter edge colour and p2 the darker one; they are combined into a
			// two-tone bottom edge.
			Pen p1 = new Pen(SystemColors.ControlDark);
			Pen p2 = new Pen(SystemColors.ControlDarkDark);

			// Arcs use a 10x10 bounding box, giving a 5-pixel rounded bottom-left corner.
			int radius = 5;		// for rounded corners
			int size = radius * 2;

			int leftIndentPos = rect.X;
			GraphicsPath gp;
			VisualStyleRenderer vsRenderer;
			bool isBranchNode, nullUserIcon;
			System.Drawing.Image userIcon;

			if (isBranchSelected) 
			{
				Brush selBrush = AtlasControls.SelectionBrush(rect, _hotState, Selected, asDropTarget);
				g.FillRectangle(selBrush, rect);
				g.DrawLine(SystemPens.ControlDark, rect.X, rect.Y, rect.Right, rect.Y);															// top
				g.DrawLine(SystemPens.ControlDark, rect.X + radius, rect.Bottom, rect.Right, rect.Bottom);										// bottom
			}
			else 
			{
				// Blend factors 0,1,0 at positions 0,0.3,1 run from BackColor at the top to
				// Control 30% of the way down and back to BackColor at the bottom; on a 38-pixel
				// row the peak falls near pixel 11.
				LinearGradientBrush selBrush = new LinearGradientBrush(rect, Tree.BackColor, SystemColors.Control, LinearGradientMode.Vertical);
				Blend colors = new Blend(3);
				colors.Positions = new float[] {0.0f, 0.3f, 1.0f};
				colors.Factors = new float[] {0.0f, 1.0f, 0.0f};
				selBrush.Blend = colors;
				g.FillRectangle(selBrush, rect);
			}
			
			// The left edge runs to the full bottom when the node is nested below level 1 and has
			// a next sibling or is expanded; otherwise it stops radius+1 (6) pixels short so the
			// rounded corner can close it.
			g.DrawLine(p1, leftIndentPos,
					   (IndentLevel > 1 && 
						 (Next != null || Expanded)) ? rect.Bottom : rect.Bottom - radius - 1, leftIndentPos, rect.Y);					// left

			g.DrawLine(p1, leftIndentPos, rect.Y, rect.Right, rect.Y);															// top

			// line from left to bottom, left-indent of node
			gp = new GraphicsPath();
			gp.StartFigure();
			// When expanded the bottom line only spans the indent column (ending at X + IndentSize
			// - 1); when collapsed it runs to the right edge. The arc from 90 to 180 degrees is
			// the bottom-left quarter.
			gp.AddLine(Expanded ? rect.X + Tree.IndentSize - 1 : rect.Right, rect.Bottom, leftIndentPos + radius, rect.Bottom); //bottom
			gp.AddArc(leftIndentPos, rect.Bottom - size, size, size, 90, 90);											//bottom corner
			g.DrawPath(p2, gp);

			// another line from left to bottom, left-indent of node, below the above line
			gp = new GraphicsPath();
			gp.StartFigure();
			// Same path shifted up one pixel in the lighter pen, giving the bottom edge its
			// doubled look.
			gp.AddLine(Expanded ? rect.X + Tree.IndentSize - 1 : rect.Right,
						rect.Bottom - 1,
						leftIndentPos + radius, rect.Bottom - 1);
			gp.AddArc(leftIndentPos, rect.Bottom - size - 1, size, size, 90, 90);										//bottom corner
			g.DrawPath(p1, gp);

			// Icon, button and text are laid out inside the row inset by IconMargin on every side.
			rect.Inflate(-IconMargin, -IconMargin);
			vsRenderer = null;

			// Without visual styles _btnSize keeps its previous value, which is 16x16 unless a
			// styled draw changed it.
			if (Application.RenderWithVisualStyles)
			{
				vsRenderer = new VisualStyleRenderer(GetExpandButtonElement(g));
				_btnSize = vsRenderer.GetPartSize(g, ThemeSizeType.Minimum);
			}

			// The root gets neither an icon indent nor an expand button.
			isBranchNode = !(this is MpsRootTreeNode);
			userIcon = CurrentIcon;

			nullUserIcon = userIcon == null;

			if (!nullUserIcon)
			{
				// The icon is pushed right by half the button width (8 pixels for a 16-pixel
				// button) so the button overlaps its left half.
				iconIndent = isBranchNode ? (_btnSize.Width/2) : 0;
				// Centres the icon vertically; for example a 24-pixel icon in a 30-pixel inset
				// height sits 3 pixels down.
				Rectangle imgRect = new Rectangle(rect.X + iconIndent, rect.Y + (rect.Height - userIcon.Height)/2, userIcon.Width, userIcon.Height);
				// The source rectangle equals the image size, so the icon is drawn 1:1 in pixels
				// without scaling.
				g.DrawImage(userIcon, imgRect, new Rectangle(0, 0, imgRect.Width, imgRect.Height), GraphicsUnit.Pixel);

				if (isBranchNode && NumChildren > 0)
				{
					// The button sits at the inset top-left corner, the same box InDropButton
					// tests, which matches only when mouse coordinates are relative to the row.
					Rectangle btnRect = new Rectangle(rect.Location, _btnSize);

					if (vsRenderer != null)
						vsRenderer.DrawBackground(g, btnRect);
					else 
					{
						g.FillEllipse(SystemBrushes.Window, btnRect);
						g.DrawEllipse(SystemPens.Control, btnRect);

						// Fallback triangle for a 16-pixel button: triPixel 8, height 5, left at
						// X+4, top at Y+(16-5)/2+1 = Y+6.
						int triPixel = btnRect.Width - 8;
						int heightPixel = (triPixel * 2)/3;
						leftIndentPos = btnRect.X + (btnRect.Width - triPixel)/2;
						int triTop = btnRect.Y + (btnRect.Height - heightPixel)/2 + 1;

						if (_expanded)// draw arrow-up
							g.FillPolygon(SystemBrushes.ControlDark, new Point[]
																	 {
																		new Point(leftIndentPos, triTop + heightPixel), 
																		new Point(leftIndentPos + triPixel/2, triTop),
																		new Point(leftIndentPos + triPixel, triTop + heightPixel) 
																	 });
						else // draw arrow-down
							g.FillPolygon(SystemBrushes.ControlDark, new Point[]
																	 {
																		new Point(leftIndentPos, triTop), 
																		new Point(leftIndentPos + triPixel, triTop),
																		new Point(leftIndentPos + triPixel/2, triTop + heightPixel) 
																	 });
					}
				}

				// Text begins after the icon, a margin and the icon indent.
				rect.X += (imgRect.Width + IconMargin + iconIndent);
				rect.Width -= (imgRect.Width + IconMargin + iconIndent);
			}

			// WordBreak lets long names wrap within the tall row; the highlight colour depends
			// only on selection, not focus.
			DrawText(g, _text, rect, 
					 Font, 
					 isSelected ? HighlightColor : TextColor, 
					 TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
			// The icon strip is given the original row, not the inset rectangle.
			DrawIcons(g, row);
		}


		//----------------------------------------------------------------------------
		public bool Import(DataRecord srcRec) 
		{
			// Returns true only after the import succeeds, the branch is rebuilt and the node is
			// expanded.
			if (_project == null || srcRec == null)
				return false;
			DataRecord newProjItem;
			if (!_project.Import(_owner.AppMngr, srcRec, null, out newProjItem))
				return false;
			RebuildBranch(true);
			Expanded = true;
			return true;
		}

		//----------------------------------------------------------------------------
		public void RebuildBranch(bool expand) 
		{
			// Replaces every child node with ones rebuilt from _project.
			Children.Clear();
			BuildTree(_project);
			Expanded = expand;
		}

		//----------------------------------------------------------------------------
		public void PasteCopiedRecord(MpsRecordTreeNode afterNode) 
		{
			DataRecord copiedRecord = null;
			// A copy id of zero or less means nothing is copied (the root sets -1); if the lookup
			// yields null nothing is pasted.
			if (_projectTree.InternalCopyRecId > 0)
				copiedRecord = _projectTree.ProjectMngr.GetRecord(_projectTree.InternalCopyRecId);
			if (copiedRecord == null)
				return;
			PasteRecord(copiedRecord, afterNode);
		}

		//----------------------------------------------------------------------------
		public void PasteRecord(DataRecord rec, MpsRecordTreeNode afterNode) 
		{
			if (rec == null)
				return;
			MpsPage pge = rec as MpsPage;
			// The page is saved through the owner first, so its stored record is current when it
			// is imported.
			if (pge != null)
				_owner.SavePage(pge.RecordID);
			
			// Pages are named by position, e.g. with 4 pages the copy is "Page 5"; other records
			// get their name plus " Copy". Import's return value is ignored and a null newRec is
			// the failure test.
			string name = pge != null ? "Page " + (_project.PageCount() + 1) : rec.Name + " Copy";
			DataRecord newRec;
			_project.Import(_owner.AppMngr, rec, name, out newRec);
			if (newRec == null)
				return;
			MpsRecordTreeNode node = MpsRecordTreeNode.Factory(_owner, newRec, _projectTree);
			if (node == null)
				return;
			// With no target the node goes after the last child and the stored order is untouched;
			// with a target the record order is also set to follow afterNode so tree and data
			// agree. A last child that is not a record node casts to null.
			if (afterNode == null)
				afterNode = Children.Last as MpsRecordTreeNode;
			else
				_project.SetOrderOf(newRec, afterNode.Record);
			Children.Insert(node, afterNode);
			// Builds the child branch from the new record, so a pasted folder shows its
			// contents at once. Non-folders pass null.
			node.BuildTree(newRec as DataFolder);
			node.Selected = true;
		}

		//----------------------------------------------------------------------------
		public override void OnTask(ProjectTask task) 
		{
			// Tasks not handled here fall through to the base class.
			if (task == ProjectTask.NewBlankPage)
				NewPage(false, null);
			else if (task == ProjectTask.NewPageFromTemplate)
				NewPage(true, null);
			else if (task == ProjectTask.NewBlankProject)
				NewActivity(false);
			else if (task == ProjectTask.NewProjectFromTemplate)
				NewActivity(true);
			else if (task == ProjectTask.Print)
				_owner.PrintProject(_project, false);
			else if (task == ProjectTask.PrintAll)
				_owner.PrintProject(_project, true);
			else if (task == ProjectTask.Copy)
				_projectTree.InternalCopyRecId = _project.RecordID;
			else if (task == ProjectTask.Paste)
				PasteCopiedRecord(null);
            else if (task == ProjectTask.Setup)
                _owner.ProjectSetup(false);
            else if (task == ProjectTask.EditActions)
            {
                // Only the default event is edited, and the project is saved only when the editor
                // returns true.
                ScriptEvent curEvent = _project.Events.Default;

                if (curEvent != null)
                {
                    List<IScriptEventOwner> evtOwners = new List<IScriptEventOwner>();
                    evtOwners.Add(_project);

                    if (_owner.AppMngr.AppUI.EditActionScript(evtOwners, curEvent, false))
                        _project.Save();
                }
            }
			else 
				base.OnTask(task);
		}

		//----------------------------------------------------------------------------
		public void NewPage(bool fromTemplate, MpsPageTreeNode afterNode) 
		{
			// The new page is placed after afterNode's page, or passed null to append; nothing is
			// added if the owner returns no page.
			Page newPage = _owner.NewPage(Record as MpsProject, afterNode != null ? afterNode.Page : null, true, fromTemplate);
			if (newPage == null)
				return;
			AddPageNode(newPage, afterNode);
		}

		//----------------------------------------------------------------------------
		public void NewActivity(bool fromTemplate) 
		{
			// With 2 sub-activities the proposed name is "Activity 3", then made unique within
			// this project.
			string newName = "Activity " + (_project.ProjectCount() + 1);
			string defaultName = _project.GenerateUniqueName(newName, false);
			NewProjectData newProj = _owner.NewProject(fromTemplate, true, defaultName);
			if (newProj == null)
				return;
			// The name chosen in the dialog is made unique again and becomes the new activity's
			// name.
			defaultName = _project.GenerateUniqueName(newProj.DestFilename, false);
			MpsProject newRecordRoot;
			DataRecord newProjItem;
			bool bBuildCopy = false;

			// With a source file the file's root project is imported as a child and tagged with
			// the source file name and version; otherwise an empty project is added.
			if (!string.IsNullOrEmpty(newProj.SrcFilename)) 
			{
				MpsManager mngr = new MpsManager();
				if (!mngr.Open(newProj.SrcFilename, FileAccess.Read))
					return;
				else if (!_owner.AppMngr.AppUI.CheckFileVersion(mngr))
				{
					// The opened manager is closed before returning when the version check fails.
					mngr.Close();
					return;
				}
				
				_project.Import(_owner.AppMngr, mngr.RootProject, defaultName, out newProjItem);
				newRecordRoot = newProjItem as MpsProject;
				if (newRecordRoot != null)
				{
					newRecordRoot.Properties[ContentPropertyList.Type.FromFile] = Path.GetFileName(newProj.SrcFilename);
					newRecordRoot.Properties[ContentPropertyList.Type.FromVersion] = mngr.RootProject.Properties[ContentPropertyList.Type.Version];
					newRecordRoot.Save();
				}

				mngr.Close();
				// Checked after Close, so the manager is closed whether or not the import produced
				// a project.
				if (newRecordRoot == null)
					return;
				bBuildCopy = true;
			}
			else 
			{
				newRecordRoot = new MpsProject(defaultName);
				_project.Add(newRecordRoot);
			}

			MpsProjectTreeNode newSubNode = new MpsProjectTreeNode(_owner, newRecordRoot, _projectTree);
			InsertNode(newSubNode, null, true);
			// Only an imported copy has content to build; a blank project has no children yet.
			if (bBuildCopy)
				newSubNode.BuildTree(newRecordRoot);
		}
		#endregion 

		/************************************************************************************/
		#region virtual functions

		//----------------------------------------------------------------------------
		protected override void BuildContextMenu(ContextMenuStrip menu) 
		{

			// The root offers project-level items, other nodes activity-level items; everything
			// below is shared.
			if (this is MpsRootTreeNode) 
			{
				menu.Items.Add("Project Setup...", null, new EventHandler(ProjectSetup_Click));
				menu.Items.Add("Project Properties...", null, new EventHandler(ProjectProperties_Click));
			}
			else 
			{
				menu.Items.Add("Activity Properties...", null, new EventHandler(ActivityProperties_Click));
				menu.Items.Add("Rename...", null, new EventHandler(Rename_Click));
				menu.Items.Add("Delete...", null, new EventHandler(Delete_Click));
				menu.Items.Add("Copy", null, new EventHandler(Copy_Click));
			}

			// Paste appears only when a copy id is set and CanPaste accepts it for this node.
			if (_projectTree.InternalCopyRecId > 0 && CanPaste(_projectTree.InternalCopyRecId))
				menu.Items.Add("Paste", null, new EventHandler(PastePage_Click));

			AddThemeMenuItems(menu);

			menu.Items.Add(new ToolStripSeparator());

			menu.Items.Add("Edit Shared Variables...", null, new EventHandler(EditVariables_Click));
			menu.Items.Add("Edit Macros...", null, new EventHandler(EditMacros_Click));
			menu.Items.Add("Edit Actions...", null, new EventHandler(EditActions_Click));

			menu.Items.Add(new ToolStripSeparator());

			ToolStripMenuItem item = new ToolStripMenuItem("New", null);
			item.DropDownItems.Add(new ToolStripMenuItem("Page...", null, new EventHandler(NewBlankPage_Click)));
			item.DropDownItems.Add(new ToolStripMenuItem("Page from Template...", null, new EventHandler(NewPageFromTemplate_Click)));
			item.DropDownItems.Add(new ToolStripSeparator());
			item.DropDownItems.Add(new ToolStripMenuItem("Activity...", null, new EventHandler(NewBlankProject_Click)));
			menu.Items.Add(item);

			ToolStripMenuItem importMenu = new ToolStripMenuItem("Import", null);
			importMenu.DropDownItems.Add("Import from another Project...", null, new EventHandler(ImportFromProject_Click));
			importMenu.DropDownItems.Add("Import From Evnelia...", null, new EventHandler(ImportFromEvnelia_Click));
			menu.Items.Add(importMenu);

			menu.Items.Add(new ToolStripSeparator());

			menu.Items.Add("Print Activity...", null, new EventHandler(PrintActivity_Click));
			menu.Items.Add("Print All Activities...", null, new EventHandler(PrintAllActivities_Click));

			menu.Items.Add(new ToolStripSeparator());

			menu.Items.Add("Expand All", null, new EventHandler(ExpandAll_Click));
		}
		
		//----------------------------------------------------------------------------
		private void AddThemeMenuItems(ContextMenuStrip menu) 
		{
			ToolStripMenuItem item = new ToolStripMenuItem("Set Theme", null);
			ToolStripMenuItem defTheme = new ToolStripMenuItem("Default Theme", null, new EventHandler(OnDefaultTheme_Click));
			// Each item's Tag holds the theme guid the click handler passes to SetTheme.
			defTheme.Tag = _project.DEFAULT_THEME_GUID;
			item.DropDownItems.Add(defTheme);

			// Check mark shows the project's current theme.
			if (_project.ThemeGuid == _project.DEFAULT_THEME_GUID)
				defTheme.Checked = true;

			foreach (KeyValuePair<Guid, Theme> theme in _owner.AppMngr.Themes) 
			{
				// Only user-accessible themes are listed.
				if (theme.Value.UserAccessible) 
				{
					ToolStripMenuItem themeItem = new ToolStripMenuItem(theme.Value.FriendlyName, null, new EventHandler(OnTheme_Click));
					item.DropDownItems.Add(themeItem);
					themeItem.Tag = theme.Value.UniqueID;
					if (_project.ThemeGuid == theme.Value.UniqueID)
						themeItem.Checked = true;
				}
			}
			menu.Items.Add(item);
		}

		//----------------------------------------------------------------------------
		private VisualStyleElement GetExpandButtonElement(Graphics g) 
		{
			VisualStyleElement element = null;

			// An expanded node shows the collapse glyph and a contracted node the expand glyph,
			// each in the current button state.
			if (_expanded) 
			{
				switch (_btnState) 
				{
					case State.Normal:
						element = VisualStyleElement.ExplorerBar.NormalGroupCollapse.Normal;
						break;

					case State.Pressed:
						element = VisualStyleElement.ExplorerBar.NormalGroupCollapse.Pressed;
						break;

					case State.Hot:
						element = VisualStyleElement.ExplorerBar.NormalGroupCollapse.Hot;
						break;
				}
			}
			else 
			{
				switch (_btnState) 
				{
					case State.Normal:
						element = VisualStyleElement.ExplorerBar.NormalGroupExpand.Normal;
						break;

					case State.Pressed:
						element = VisualStyleElement.ExplorerBar.NormalGroupExpand.Pressed;
						break;

					case State.Hot:
						element = VisualStyleElement.ExplorerBar.NormalGroupExpand.Hot;
						break;
				}
			}
			return element;
		}
		#endregion

		#region Event Handler Block

		//----------------------------------------------------------------------------
		private bool InDropButton(int x, int y) 
		{
			// Strict comparisons exclude the edges: with margin m and a 16-pixel button, x and y
			// from m+1 to m+15 count as inside.
			return ((x > IconMargin) && (x < (IconMargin + _btnSize.Width)) && 
				(y >  IconMargin) && (y < (IconMargin + _btnSize.Height)));
		}

		//----------------------------------------------------------------------------
		private void ActivityProperties_Click(object sender, EventArgs e) 
		{
			_owner.ActivityProperties(_project);
		}

		//----------------------------------------------------------------------------
		private void ProjectProperties_Click(object sender, EventArgs e) 
		{
			_owner.ProjectProperties();
		}

		//----------------------------------------------------------------------------
		private void OnDefaultTheme_Click(object sender, EventArgs e) 
		{
			SetTheme(_project.DEFAULT_THEME_GUID);
		}

		//----------------------------------------------------------------------------
		private void OnTheme_Click(object sender, EventArgs e) 
		{
			ToolStripItem item = sender as ToolStripItem;
			if (item == null)
				return;
			// Tag was set to the theme's UniqueID in AddThemeMenuItems, so it is unboxed as a
			// Guid.
			SetTheme((Guid)item.Tag);
		}

		//----------------------------------------------------------------------------
		private void SetTheme(Guid themeID) 
		{
			// The project stores the new theme first, then the owner is told so it can react.
			_project.SetThemeGuid(themeID);
			_owner.OnProjectThemeChanged(_project, themeID);
		}

		//----------------------------------------------------------------------------
		private void ProjectSetup_Click(object sender, EventArgs e) 
		{
			// Menu handlers route through OnTask so menu clicks and external tasks share one code
			// path.
			OnTask(ProjectTask.Setup);
		}

		//----------------------------------------------------------------------------
		private void NewBlankProject_Click(object sender, EventArgs e) 
		{
			OnTask(ProjectTask.NewBlankProject);
		}

		//----------------------------------------------------------------------------
		private void NewBlankPage_Click(object sender, EventArgs e) 
		{
			OnTask(ProjectTask.NewBlankPage);
		}

		//----------------------------------------------------------------------------
		private void NewPageFromTemplate_Click(object sender, EventArgs e) 
		{
			OnTask(ProjectTask.NewPageFromTemplate);
		}

		//----------------------------------------------------------------------------
		private void PrintActivity_Click(object sender, EventArgs e) 
		{
			OnTask(ProjectTask.Print);
		}

		//----------------------------------------------------------------------------
		private void PrintAllActivities_Click(object sender, EventArgs e) 
		{
			OnTask(ProjectTask.PrintAll);
		}

		//----------------------------------------------------------------------------
		private void PastePage_Click(object sender, EventArgs e) 
		{
			OnTask(ProjectTask.Paste);
		}

		//----------------------------------------------------------------------------
		private void ExpandAll_Click(object sender, EventArgs e) 
		{
			base.ExpandAll();
		}

		//----------------------------------------------------------------------------
		private void ImportPage_Click(object sender, EventArgs e) 
		{
			_owner.ImportPage(Record as MpsProject);
		}

		//----------------------------------------------------------------------------
		private void ImportPageFolders_Click(object sender, EventArgs e) 
		{
			_owner.ImportPageFolders(Record as MpsProject);
		}

		//----------------------------------------------------------------------------
		private void ImportFromEvnelia_Click(object sender, EventArgs e)
		{
			// Passes false and an empty string; the variant below passes true.
			_owner.ImportFromEvnelia(Record as MpsProject, this, false, string.Empty); 
		}

		//----------------------------------------------------------------------------
		private void ImportFromProject_Click(object sender, EventArgs e) 
		{
			_owner.ImportFromProject(this);
		}

		//----------------------------------------------------------------------------
		private void ImportLastFromEvnelia_Click(object sender, EventArgs e) 
		{
			_owner.ImportFromEvnelia(Record as MpsProject, this, true, string.Empty);
		}

		#endregion
	} //CLASS

	/****************************************************************************************/
	/*							MpsrootTreeNode												*/
	/****************************************************************************************/
	public class MpsRootTreeNode : MpsProjectTreeNode 
	{
		/// <summary>
		/// File manager whose RootProject backs this node.
		/// </summary>
		private MpsManager		_projectFile;
		public MpsManager ProjectFile { get { return _projectFile; } }
		public override string FriendlyName { get { return "Activity"; } }
		public override bool CanDrag() 
		{
			return false;
		}

		//----------------------------------------------------------------------------
		public MpsRootTreeNode(IProjectAtlas owner, MpsManager projectMngr, ProjectTree projTree) 
			: base(owner, projectMngr != null ? projectMngr.RootProject : null, projTree, projectMngr != null && projectMngr.RootProject != null 
			? Path.GetFileName(projectMngr.FileName) : "Project File") 
		{
			// The base constructor receives the file's root project and, when both manager and
			// root exist, the file name as text (e.g. "Lesson.mps"); otherwise "Project File".
			_projectFile = projectMngr;

			// Root text uses the dialog font 2 points larger, in a 44-pixel row.
			Font = new Font(SystemFonts.DialogFont.Name, SystemFonts.DialogFont.SizeInPoints + 2);
			_lineHeight = 44;
			_expandedIcon = _contractedIcon = Resources.project24;
		}

		public override void UpdateName()
		{
			// Prefers the tree's display name; otherwise the file name without extension, which
			// needs _projectFile to be set.
			Text = string.IsNullOrEmpty(_projectTree.ProjectDisplayName) ? Path.GetFileNameWithoutExtension(_projectFile.FileName) : _projectTree.ProjectDisplayName;
		}
		
		//----------------------------------------------------------------------------
		public void ProjectFileChanged() 
		{
			// Record ids from the previous file must not be pasted, so the copy id is cleared
			// before the name and branch are rebuilt.
			Record = _projectFile != null ? _projectFile.RootProject : null;
			_projectTree.InternalCopyRecId = -1;
			UpdateName();
			BuildTree();
		}

		//----------------------------------------------------------------------------
		protected override DataFolder GetParentFolder() 
		{
			// Items created under the root go into the file's root project.
			return _projectFile.RootProject;
		}

		//----------------------------------------------------------------------------
		private void BuildTree() 
		{
			Children.Clear();
			MpsRootProject root = _projectFile != null ? _projectFile.RootProject : null;
			// _project is reassigned so OnTask, paste and theme actions work on the new file's
			// root.
			_project = root;
			BuildTree(root);
			Expanded = true;
			InvalidateTree();
		}

		//----------------------------------------------------------------------------
		public override void OnSelected(bool newState) 
		{
			base.OnSelected(newState);
		}
	
		//----------------------------------------------------------------------------
		public override void OnMouseDown(int x, int y, MouseButtons buttons) 
		{
			// The root never toggles expansion on click; it only becomes selected.
			if (!Selected)
				Selected = true;
		}

		//----------------------------------------------------------------------------
		public override void OnMouseDoubleClick(int x, int y, MouseButtons buttons) 
		{
		}

	} //CLASS
} 
