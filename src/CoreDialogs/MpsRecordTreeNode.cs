using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex;
using PelteMex.WinControls;
using DataManager;
using ProjectSys;
namespace PelteMex.CoreDialogs
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Represents a node in the project tree for a data record.
	/// </summary>
	public class MpsRecordTreeNode : DvStandardTreeNode
	{
		/// <summary>
		/// The owning Atlas
		/// </summary>
		protected IProjectAtlas _owner;
		/// <summary>
		/// The tree that owns me.
		/// </summary>
		protected ProjectTree _projectTree;
		//---------------------------------------------------------
		//Properties

		/// <summary>
		/// The record the node represents
		/// </summary>
		public DataRecord Record
		{
			get; protected set;
		}
		/// <summary>
		/// The object type of the record represented by this node.
		/// </summary>
		public MpsObjectType ObjType
		{
			get { return (Record != null) ? (MpsObjectType)Record.ObjectTypeID : MpsObjectType.Unknown; }
		}
		/// <summary>
		/// Overridable accessor to get the user-friendly name of what the record this node represents.
		/// </summary>
		public virtual string FriendlyName
		{
			get { return "Item"; }
		}
		/// <summary>
		/// Returns the owning Atlas
		/// </summary>
		public IProjectAtlas Owner
		{
			get { return _owner; }
		}
		/// <summary>
		/// MPS: Returns the first macro file of the current node.
		/// </summary>
		public virtual MpsSystemFolder MacroStore
		{
			get { return null; }
		}
		//---------------------------------------------------------
		//construction
		public MpsRecordTreeNode(IProjectAtlas owner, DataRecord record, ProjectTree projTree, string overrideText) : base(string.IsNullOrEmpty(overrideText) ? record.Name : overrideText)
		{
			_projectTree = projTree;
			_owner = owner;
			Record = record;
			_highlightColor = DvTreeView.DefaultTextColor;

			IconMargin = 5;
		}

		public MpsRecordTreeNode(IProjectAtlas owner, DataRecord record, ProjectTree projTree) : this(owner, record, projTree, null)
		{
		}
		//---------------------------------------------------------
		/// <summary>
		/// Overridable method to update the node's text based on the name from its underlying record.
		/// </summary>
		public virtual void UpdateName()
		{
			if(Record != null) Text = Record.Name;
		}
		/// <summary>
		/// Overridable method to rename the underlying record.
		/// </summary>
		/// <returns>True on success.</returns>
		public virtual bool Rename()
		{
			// The name is asked for against the parent folder, so validation checks for clashes
			// among siblings. An empty or cancelled answer leaves the record and text unchanged.
			string value = GetNameString(null, false);
			if(string.IsNullOrEmpty(value)) return false;
			if(!Record.Rename(value)) return false;
			// The node text changes only after the record has accepted the new name.
			Text = value;
			return true;
		}
		/// <summary>
		/// Overridable method to delete the underlying record.
		/// </summary>
		/// <returns>True on success.</returns>
		public virtual bool Delete()
		{
			// Cancel and No both leave the record untouched; only Yes runs the delete steps.
			if(MessageBox.Show("Delete " + FriendlyName + " '" + Record.Name + "'?", "Confirm Delete",
				MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
			{
				// Order matters: services for this record, then for everything beneath it, are
				// shut down and their media references removed before the references are committed
				// and the record itself is deleted.
				ShutdownRecord(Record);
				// The cast yields null for a record that is not a folder, and
				// RecursiveValidateDelete returns at once on null, so a plain page or file skips
				// the recursive pass.
				RecursiveValidateDelete(Record as DataFolder);
				_projectTree.ProjectMngr.MediaManager.CommitReferences();
				Record.Delete();
				// Tree is read before Remove, because after Remove the node no longer belongs to a
				// tree and could not reach the view to invalidate it.
				DvTreeView tree = Tree;
				Remove();
				tree.Invalidate();
				return true;
			}
			return false;
		}
		//---------------------------------------------------------
		//Helpers
		/// <summary>
		/// Helper to determine whether a given record should be added as a node based on the tree's SetupOnly state.
		/// </summary>
		/// <param name="record">The record to evaluate</param>
		/// <returns>True if the record should be added.</returns>
		private bool ShouldAddNode(DataRecord record)
		{
			// Outside setup-only mode every record is shown. In setup-only mode, projects and
			// pages without setup variables are hidden. Projects pass true to HasSetupVariables
			// and pages pass false.
			if(!_projectTree.SetupOnly) return true;
			if(record is MpsProject && !(record as MpsProject).HasSetupVariables(true))
				return false;
			if(record is MpsPage && !(record as MpsPage).HasSetupVariables(false))
				return false;
			return true;
		}
		/// <summary>
		/// Actually builds the actually tree node from the given record and recursively down.
		/// </summary>
		/// <param name="folder">The next folder to process.</param>
		public void BuildTree(DataFolder folder)
		{
			if(folder != null)
			{
				foreach(DataRecord record in folder)
				{
					if(ShouldAddNode(record))
					{
						// Factory returns null for object types other than project and page, so
						// those records get no node and their children are not walked.
						MpsRecordTreeNode node = MpsRecordTreeNode.Factory(_owner, record, _projectTree);
						if(node != null)
						{
							Children.Add(node);
							// Only folder records are walked, depth first, so each child node is
							// built under its own parent.
							if(record.RecordType == DataRecordType.RootFolder || record.RecordType == DataRecordType.Folder)
								node.BuildTree((DataFolder)record);
						}
					}
				}
			}
		}
		/// <summary>
		/// Helper to add a page to this node.
		/// </summary>
		/// <param name="page">The page to add</param>
		/// <param name="afterNode">The node to add the new node after</param>
		/// <returns>The newly added node</returns>
		public MpsPageTreeNode AddPageNode(Atom.Page page, MpsRecordTreeNode afterNode)
		{
			if(page == null) return null;
			MpsPageTreeNode node = new MpsPageTreeNode(_owner, page.PageRecord, _projectTree);
			InsertNode(node, afterNode, false);
			return node;
		}
		/// <summary>
		/// Helper to insert a child node.  If afterNode is null, it will be appended at the end OR after the last page node.
		/// </summary>
		/// <param name="node">The node to insert</param>
		/// <param name="afterNode">The node to insert the new node after.</param>
		/// <param name="sysNode">Indicates whether this is a sys node, which should be inserted differently
		/// if afterNode is null.</param>
		protected void InsertNode(MpsRecordTreeNode node, MpsRecordTreeNode afterNode, bool sysNode)
		{
			if(node == null) return;
			if(afterNode	!= null) Children.Insert(node, afterNode);
			else if(!sysNode)
			{
				MpsRecordTreeNode slot = null;
				// Leaves slot at the last page child, so a new non-system node goes just after the
				// pages. If there are no page children, slot stays null and the insert uses the
				// null anchor.
				foreach(MpsRecordTreeNode n in Children)
					if(n.Record.ObjectTypeID == (int)MpsObjectType.Page) slot = n;
				Children.Insert(node, slot);
			}
			else Children.Add(node);
			node.Expanded = true;
			node.EnsureVisible();
		}
		/// <summary>
		/// Method to determine whether we can paste the current clipboard record to here.
		/// It checks if we are already within the record to move, in which case it cannot be done
		/// as it would create an infinite loop.
		/// </summary>
		/// <param name="recId">The id of the record to paste.</param>
		/// <returns>True if allowed.</returns>
		public bool CanPaste(int recId)
		{
			// Walks up from this node through its ancestors. Pasting is refused if the record is
			// this node or any ancestor, because a record cannot be moved inside itself.
			if(recId == Record.RecordID) return false;
			MpsRecordTreeNode parent = (Parent != null) ? Parent as MpsRecordTreeNode : null;
			if(parent == null) return true;
			return parent.CanPaste(recId);
		}
		//---------------------------------------------------------
		//public overrides
		public override bool CanDrop(DvTreeNode onNode, DvTreeView.SelectionEdge dropEdge)
		{
			if(!(onNode is MpsRecordTreeNode)) return false;
			return base.CanDrop(onNode, dropEdge);
		}
		public override bool OnAcceptDrop(DvTreeNode dropNode, out bool doInsert)
		{
			// Set before the early return so the out parameter is always assigned.
			doInsert = true;
			if(!VerifyDrop(dropNode)) return false;
			return base.OnAcceptDrop(dropNode, out doInsert);
		}
		public override void OnDrop(DvTreeNode onNode)
		{
			base.OnDrop(onNode);
			// The node has already been placed in the tree by the base call. The record is then
			// moved to match the node's new parent and position among its siblings.
			DataFolder parent = GetParentFolder();
			if(parent == null) return;
			// MoveTo is called only when the parent actually changes. A reorder inside the same
			// folder only updates the order.
			if(Record.FirstParent != parent)
				Record.MoveTo(parent);
			// A null previous record is passed when no earlier sibling is a record node.
			parent.SetOrderOf(Record, GetPrevRecord());
		}
		public override void DrawIndent(Graphics g, Rectangle lineRect, Rectangle indentRect)
		{
			Pen pen = new Pen(SystemColors.ControlDark);
			int xPos = lineRect.X + Tree.IndentSize;
			// Starts at 1 and stops below IndentLevel - 1, so a node at level 2 or lower draws no
			// guide lines. Each line sits one IndentSize to the right of the previous; at level 4
			// with IndentSize 16, lines fall at X+16 and X+32.
			for(int n = 1; n < IndentLevel - 1; ++n)
			{
				g.DrawLine(pen, xPos, lineRect.Y, xPos, lineRect.Bottom);
				xPos += Tree.IndentSize;
			}
		}
		public override void Draw(Graphics g, Rectangle rect, bool asDropTarget)
		{
			bool hiLite = Selected;
			// A node is highlighted while hot, while it is a drop target, or while selected, but
			// selection counts only when the tree has focus or the project tree always shows the
			// selection.
			bool highLight = (_hotState || (hiLite && (Tree.HasFocus || _projectTree.AlwaysShowSelection))) || asDropTarget;
			int radius = 5;
			int diameter = (radius << 1);
			//draw highlight if needed
			if(highLight)
			{
				Brush hBrush = AtlasControls.SelectionBrush(rect, _hotState, hiLite, asDropTarget);
				g.FillRectangle(hBrush, rect);
				//horizontal lines
				g.DrawLine(SystemPens.ControlDark, rect.X, rect.Y, rect.Right, rect.Y);
				// On the last sibling the bottom edge starts radius pixels in, leaving room for
				// the rounded corner drawn below.
				g.DrawLine(SystemPens.ControlDark, (Next != null) ? rect.X : rect.X + radius, rect.Bottom, rect.Right, rect.Bottom);
			}
			//rounded corner
			Pen linePen = new Pen(SystemColors.ControlDark);
			// The last sibling closes its branch with a rounded corner. Every other node draws a
			// straight vertical line down its left edge so that it joins the next sibling.
			if(Next == null)
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				//background part of the element
				Pen pen = new Pen(SystemColors.ControlDarkDark);
				GraphicsPath path = new GraphicsPath();
				path.StartFigure();
				Point l = new Point(rect.Right, rect.Bottom), r = new Point(rect.X + radius, rect.Bottom);
				path.AddLine(l, r);
				// Quarter arc from 90 to 180 degrees in a box of diameter 10 at the bottom-left,
				// which bends the bottom edge up into the left edge.
				path.AddArc(rect.X, rect.Bottom - diameter, diameter, diameter, 90, 90);
				g.DrawPath(pen, path);
				//drawing the connection point to the next node
				path = new GraphicsPath();
				path.StartFigure();
				// The second path is drawn one pixel higher in the lighter pen and carries on up
				// the left edge to the top, so the corner matches the straight lines on other
				// nodes.
				l.Y -= 1; r.Y -= 1;
				path.AddLine(l, r);
				path.AddArc(rect.X, rect.Bottom - diameter - 1, diameter, diameter, 90, 90);
				path.AddLine(rect.X, rect.Bottom - radius - 1, rect.X, rect.Y);
				g.DrawPath(linePen, path);
			}
			else g.DrawLine(linePen, rect.X, rect.Y, rect.X, rect.Bottom);
			//icons
			rect.Inflate(-IconMargin, -IconMargin);
			Image iconBm = CurrentIcon;
			if(iconBm != null)
			{
				Rectangle iconRect = new Rectangle(rect.X, rect.Y + (rect.Height - iconBm.Height) / 2, iconBm.Width, iconBm.Height);
				// The source rectangle is the full image at its own pixel size, so the icon is
				// drawn unscaled and centred vertically.
				g.DrawImage(iconBm, iconRect, new Rectangle(0, 0, iconRect.Width, iconRect.Height), GraphicsUnit.Pixel);
				rect.X += iconRect.Width + IconMargin;
				rect.Width -= iconRect.Width + IconMargin;
			}
			//text
			DrawText(g, _text, rect, Font, hiLite ? HighlightColor : TextColor, TextFormatFlags.WordBreak);
		}
		public override void OnMouseUp(int x, int y, MouseButtons buttons)
		{
			if(!_projectTree.DisableMenus && buttons == MouseButtons.Right) ShowContextMenu();
			else base.OnMouseUp(x, y, buttons);
		}
		/// <summary>
		/// Helper method to verify whether a node drag/droip will be allowed.
		/// </summary>
		/// <param name="dropNode">The node being dropped.</param>
		/// <returns>True if allowed.</returns>
		public bool VerifyDrop(DvTreeNode dropNode)
		{
			// Only plain folders accept drops; root folders and other records refuse them.
			if(Record.RecordType != DataRecordType.Folder) return false;
			DataFolder thisFolder = Record as DataFolder;
			// Names are checked against the folder's contents so that a drop cannot create a
			// duplicate name. The user is told the reason.
			if(thisFolder != null && thisFolder.Contains(dropNode.Text))
			{
				MessageBox.Show("Item with name '" + dropNode.Text + "' already exists in folder '" + Text + "'", "Error");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Helper to show a context menu.  This method asks self for the items to be added.
		/// </summary>
		public void ShowContextMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			BuildContextMenu(menu);
			if(menu.Items.Count	> 0)
			{
				// BeginUpdate here is paired with EndUpdate in menu_Closed. The pair is made only
				// when the menu has items, so an empty menu never leaves updates suspended.
				Tree.BeginUpdate();
				menu.Closed += new ToolStripDropDownClosedEventHandler(menu_Closed);
				menu.Show(Control.MousePosition);
			}
		}
		/// <summary>
		/// Event Handler called to finish drawing when context menu is closed.
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">not used</param>
		private void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			Tree.EndUpdate();
		}
		/// <summary>
		/// Overridable method to handle a task menu task.  Base method handles Delete.
		/// </summary>
		/// <param name="task">The task to handle.</param>
		public virtual void OnTask(ProjectTask task)
		{
			if(task == ProjectTask.Delete) Delete();
		}
		//---------------------------------------------------------
		//customization
		/// <summary>
		/// Overridable method to build a context menu.
		/// </summary>
		/// <param name="menu">The context menu to add to.  Base method does nothing.</param>
		protected virtual void BuildContextMenu(ContextMenuStrip menu)
		{
		}
		/// <summary>
		/// Overridable method to return the folder to use for insertion when shifting node, pasting, etc.
		/// </summary>
		/// <returns>The folder to use--base returns parent record folder.</returns>
		protected virtual DataFolder GetParentFolder()
		{
			MpsRecordTreeNode parent = Parent as MpsRecordTreeNode;
			return (parent != null) ? parent.Record as DataFolder : null;
		}
		//---------------------------------------------------------
		//useful functions
		/// <summary>
		/// Returns the record preceding in type to this node.
		/// </summary>
		/// <returns>The record of the sibling node preceding this one if it is a MpsRecordTreeNode, otherwise null.</returns>
		protected DataRecord GetPrevRecord()
		{
			for(DvTreeNode tn = Prev; tn != null; tn = tn.Prev)
				if(tn is MpsRecordTreeNode) return (tn as MpsRecordTreeNode).Record;
			return null;
		}
		/// <summary>
		/// Helper to ask the user for a valid record name.
		/// </summary>
		/// <param name="seedName">The initial name to offer; if empty, a default is used.</param>
		/// <param name="ofChild">Indicates whether the destination folder is THIS node (true) or the parent
		/// of this node (false).</param>
		/// <returns>The validated name, or null if cancelled.</returns>
		protected string GetNameString(string seedName, bool ofChild)
		{
			// If there is no folder to validate against, null is returned, which callers read as
			// cancelled.
			DataFolder parent = ofChild ? Record as DataFolder : GetParentFolder();
			if(parent == null) return null;
			string newName = null;
			if(string.IsNullOrEmpty(seedName))
				seedName = ofChild ? parent.GenerateUniqueName("New " + FriendlyName) : Text;
			// The dialog repeats until a valid name is given or the user cancels.
			while(true)
			{
				if(!new StringRequest().GetText(FriendlyName	+ " Name", "Name", seedName, out newName)) return null;
				string msg;
				int retCode;
				// On a rename, this record's own ID is passed so that its current name does not
				// count as a clash. A new child passes -1.
				if(parent.ValidateName(newName, ofChild ? -1 : Record.RecordID, FriendlyName, -1,
					out msg, out retCode)) break;
				MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return newName;
		}
		/// <summary>
		/// Helper to deal with services needed when a record will be deleted.
		/// </summary>
		/// <param name="record">The record being deleted.</param>
		private void ShutdownRecord(DataRecord record)
		{
			if(record == null) return;
			//cleanup some services
			if(record.ObjectTypeID == (int)MpsObjectType.Page)
			{
				// An open page editor is closed before its references go away.
				_owner.CloseTab(record.RecordID, false);	//close editor for page
				_projectTree.ProjectMngr.MediaManager.RemoveReferenceBranch((record as MpsPage).GetRefPath());
			}
			else if(record.ObjectTypeID == (int)MpsObjectType.MacroFile)
				_projectTree.ProjectMngr.MediaManager.RemoveReferenceBranch((record as MpsMacro).GetRefPath());
			else if(record.ObjectTypeID == (int)MpsObjectType.VariableStore)
				_projectTree.ProjectMngr.MediaManager.RemoveReferenceBranch((record as MpsVariableStore).GetRefPath());
		}
		/// <summary>
		/// Helper that deal with services needed when a collection of records will be deleted.
		/// </summary>
		/// <param name="folder">The folder to process.</param>
		private void RecursiveValidateDelete(DataFolder folder)
		{
			if(folder == null) return;
			foreach(DataRecord record in folder)
			{
				ShutdownRecord(record);
				if(record.RecordType == DataRecordType.RootFolder || record.RecordType == DataRecordType.Folder)
					RecursiveValidateDelete((DataFolder)record);
			}
		}
		//generic factory
		/// <summary>
		/// Factory to create a tree node from a given record.
		/// </summary>
		/// <param name="owner">The owning <see cref="IProjectAtlas"/>.</param>
		/// <param name="record">The record to represent in the tree.</param>
		/// <param name="projTree">Owning tree.</param>
		/// <returns>The newly created node.</returns>
		public static MpsRecordTreeNode Factory(IProjectAtlas owner, DataRecord record, ProjectTree projTree)
		{
			//try to create the node first based on the object type
			if(record == null) return null;
			switch((MpsObjectType)record.ObjectTypeID)
			{
				case MpsObjectType.Project:
					return new MpsProjectTreeNode(owner, record as MpsProject, projTree);
				case MpsObjectType.Page:
					return new MpsPageTreeNode(owner, record as MpsPage, projTree);
				default:
					return null;
			}
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Tree node representing a folder
	/// </summary>
	public class MpsFolderTreeNode : MpsRecordTreeNode
	{
		/// <summary>
		/// Returns the first macro file of the current node.
		/// </summary>
		public override MpsSystemFolder MacroStore
		{
			get { return (Record as MpsFolder)?.MacroStore; }
		}
		public MpsFolderTreeNode(IProjectAtlas owner, DataRecord record, ProjectTree projTree, string overrideText) : base(owner, record, projTree, overrideText)
		{
		}

		public MpsFolderTreeNode(IProjectAtlas owner, DataRecord record, ProjectTree projTree) : this(owner, record, projTree, null)
		{
		}
		//---------------------------------------------------------
		//overrides
		public override void Draw(Graphics g, Rectangle rect, bool asDropTarget)
		{
			base.Draw(g, rect, asDropTarget);
			DrawIcons(g, rect);
		}
		//---------------------------------------------------------
		public override void OnTask(ProjectTask task)
		{
			if(task == ProjectTask.EditVariables)
				_owner.EditVariables((Record as MpsFolder).VariableStore);
			else if(task == ProjectTask.EditMacros)
				_owner.EditMacros(Record as MpsFolder);
			else base.OnTask(task);
		}
		//---------------------------------------------------------
		//Helpers
		/// <summary>
		/// Helper method to draw the variable/macro icons.
		/// </summary>
		/// <param name="g">The graphics to draw onto.</param>
		/// <param name="rect">The initial client rect of this node.</param>
		protected void DrawIcons(Graphics g, Rectangle rect)
		{
			int x = rect.Right;
			int y = rect.Bottom;
			//var first
			Bitmap bm = Resources.variable;
			// Badges sit right-aligned along the bottom edge, with a 4-pixel gap: the variable
			// badge first, then the macro badge to its left. Space is kept for each badge even
			// when it is not drawn.
			x -= bm.Width + 4;
			if(HasVariables())
			{
				bool ok = false;
				// When the tree shows all variables, any variable qualifies; otherwise only setup
				// variables do, and only if that icon is turned on.
				if(_projectTree.HasIcon(ProjectTree.ItemIcons.AnyVariable)) ok = true;
				else if(_projectTree.HasIcon(ProjectTree.ItemIcons.SetupVariable) && HasSetupVariables()) ok = true;
				if(ok)
					g.DrawImage(bm, new Rectangle(x, y - bm.Height, bm.Width, bm.Height),
						new Rectangle(0, 0, bm.Width, bm.Height), GraphicsUnit.Pixel);
			}
			bm = Resources.Macro16;
			x -= bm.Width + 4;
			if(HasMacros() && _projectTree.HasIcon(ProjectTree.ItemIcons.Macro))
				g.DrawImage(bm, new Rectangle(x, y - bm.Height, bm.Width, bm.Height),
					new Rectangle(0, 0, bm.Width, bm.Height), GraphicsUnit.Pixel);
		}
		/// <summary>
		/// Helper method that checks whether the folder has variable(s) either at the parent or inherited
		/// </summary>
		/// <returns>True if has variables.</returns>
		protected bool HasVariables()
		{
			MpsFolder folder = Record as MpsFolder;
			return folder != null && folder.HasVariables;
		}
		/// <summary>
		/// Helper method that checks whether the folder has setup variable(s) either at the parent or inherited
		/// </summary>
		/// <returns>True if has variables.</returns>
		protected bool HasSetupVariables()
		{
			MpsFolder folder = Record as MpsFolder;
			return folder != null && folder.HasSetupVariables(false);
		}
		/// <summary>
		/// Helper method that checks whether the folder has macro(s) either at the parent or inherited
		/// </summary>
		/// <returns>True if has macros.</returns>
		protected bool HasMacros()
		{
			MpsFolder folder = Record as MpsFolder;
			return folder != null && folder.HasMacros;
		}
		//---------------------------------------------------------
		//event handlers
		protected void EditVariables_Click(object sender, EventArgs e)
		{
			OnTask(ProjectTask.EditVariables);
		}
		protected void EditMacros_Click(object sender, EventArgs e)
		{
			OnTask(ProjectTask.EditMacros);
		}
		protected void EditActions_Click(object sender, EventArgs e) { OnTask(ProjectTask.EditActions); }
		protected void Rename_Click(object sender, EventArgs e)
		{
			Rename();
		}
		protected void Delete_Click(object sender, EventArgs e)
		{
			OnTask(ProjectTask.Delete);
		}
		protected void Copy_Click(object sender, EventArgs e)
		{
			OnTask(ProjectTask.Copy);
		}
	}
}
