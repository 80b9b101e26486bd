/*
 * Builds a checkable tree of the open project's folders, pages, macros and other records, then
 * exports the checked part as a new project file. On Export the whole project file is copied to
 * the chosen path and the copy is opened in a fresh manager. The tree is then walked in step with
 * the copy's folders, deleting every unchecked record after dropping its media-cache reference
 * branches. Cached references are then committed and the file cleaned. The tree is built once in
 * the constructor and never rebuilt, so it mirrors the project as it stood when the dialog opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using PelteMex.Core;
using PelteMex.WinControls;
using ProjectSys;
using DataManager;
using PelteMex.Atlas;
using PelteMex.AppManager;
using PelteMex.DesignerCore;
using PelteMex.CoreDialogs;
using Resources = PelteMex.CoreDialogs.Resources;

namespace PelteMex.DesignerCore.Dialogs
{
	public class SubProjectExporter : Form
	{
		private Atlas.Atlas _atlas;
		private PelteMex.AppManager.AppMngr _appMngr;
		private ProjectSys.MpsManager _projectMngr;
		private PelteMex.WinControls.DvTreeView _tree;

		/// <summary>
		/// Width and height in pixels of the framed bitmap that replaces a page node's icon.
		/// </summary>
		const int THUMBNAIL_SIZE = 48;

		private System.ComponentModel.IContainer components;
		private Label label1;
		private TextBox _exportFile;
		private Button _browseButton;
		private Button _exportButton;
		private Label label2;
		private Button _doneButton;
		private LinkLabel _checkAllLink;
		private LinkLabel _uncheckAllLink;
		private WinDvTreeView _treeView;

		public SubProjectExporter(Atlas.Atlas atlas, AppMngr appMngr, MpsManager projectMngr)
		{
			InitializeComponent();

			_atlas = atlas;
			_appMngr = appMngr;
			_projectMngr = projectMngr;

			// The tree must be built and its root must exist before the constructor sets the
			// root's check state, because the check-all and check-none links and the export walk
			// all start from Children[0].
			_tree = _treeView.Tree;
			_tree.CheckBoxes = true;

			CreateTree(_tree, _projectMngr);
			_tree.Children[0].Checked = CheckState.Checked;
		}

		void _checkAllLink_Click(object sender, EventArgs e)
		{
			_tree.Children[0].Checked = CheckState.Checked;
		}

		void _uncheckAllLink_Click(object sender, EventArgs e)
		{
			_tree.Children[0].Checked = CheckState.Unchecked;
		}

		private void _browse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.FileName = _exportFile.Text;
			dlg.RestoreDirectory = true;
			dlg.InitialDirectory = String.IsNullOrEmpty(_exportFile.Text) ? "" : Path.GetFullPath(_exportFile.Text);
			dlg.CheckFileExists = false;
			dlg.Filter = Core.FileExtensionManager.GetWinFileDlgFilter(PelteMex.Core.FileType.ProjectXml);

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				_exportFile.Text = dlg.FileName;
			}
		}

		private void _export_Click(object sender, EventArgs e)
		{
			// The path is completed in three steps before anything is written: missing name,
			// missing extension, then missing directory.
			string path = _exportFile.Text;

			if (String.IsNullOrEmpty(path))
			{
				MessageBox.Show(this, "Enter an Export File Name", "Missing File Name", MessageBoxButtons.OK);
				return;
			}

			// Make sure the file has an extension.
			if (String.IsNullOrEmpty(Path.GetExtension(path)))
			{
				// For example, 'Demo' becomes 'Demo' plus the default ProjectXml extension; a path
				// that already has any extension is kept as it is.
				path = Path.ChangeExtension(path, Core.FileExtensionManager.GetDefaultExtension(FileType.ProjectXml));
			}

			// If the user didn't specify a path, default to the current Projects folder.
			if (String.IsNullOrEmpty(Path.GetDirectoryName(path)))
			{
				// A bare file name such as 'Demo.xml' has an empty directory part, so it is placed
				// in the user projects folder taken from the application strings.
				path = Path.Combine(_atlas.AppStrings[(int)AppString.UserProjectsDir], path);
			}

			// Make sure the file doesn't exist.  If it does, ask the user what to do.
			if (File.Exists(path) && MessageBox.Show(this, "Overwrite file '" + path + "'?", "Confirm Overwrite", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
			{
				return;
			}

			// Make a copy of the current project.
			Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				// The overwrite flag is needed because the user may just have agreed to replace an
				// existing file; any exception restores the cursor, shows an error and stops.
				System.IO.File.Copy(_projectMngr.FileName, path, true);
			}
			catch
			{
				Cursor = System.Windows.Forms.Cursors.Default;
				MessageBox.Show(this, "Error creating project '" + path + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				return;
			}

			// Open the new project.
			ProjectSys.MpsManager newMngr = new ProjectSys.MpsManager();
			// Every failure path resets the wait cursor before showing its message, since the
			// cursor was set before the copy.
			if (!newMngr.Open(path, FileAccess.ReadWrite, true))
			{
				Cursor = System.Windows.Forms.Cursors.Default;
				MessageBox.Show(this, "Error opening project '" + path + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				return;
			}

			// Delete the unchecked elements from the new project.
			RecursiveDeleteNode(_tree.Children[0], newMngr.MediaManager, newMngr.RootProject);

			// Commit all cached changes, or the new project will remember the references to the old project.
			newMngr.MediaManager.CommitReferences();

			// Runs only after the deletions and the commit, so it works on the already-pruned
			// copy.
			newMngr.CleanProjectFile(_appMngr, false, false, true, null);

			Cursor = System.Windows.Forms.Cursors.Default;
			MessageBox.Show(this, "Created project '" + path + "'", "Success", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// Walks the checkbox tree and the copied project side by side. It assumes each node's
		/// children come in the same order and number as GetContents(false) returns for the
		/// matching folder. The contents list is fetched before recursing, so deletions during the
		/// walk do not shift the indexes. Nodes that are checked or partly checked are kept, and
		/// only folders are descended into.
		/// </summary>
		private void RecursiveDeleteNode(DvTreeNode node, ProjectSys.MpsMediaCacheManager newMngr, DataRecord newRec)
		{
			if (node.Checked == CheckState.Unchecked)
			{
				// References are removed for the record and for everything under it before the
				// record itself is deleted.
				RecursiveRemoveRefs(newMngr, newRec);
				newRec.Delete();
			}
			else if (newRec.IsFolder)
			{
				List<DataRecord> listRec = ((DataFolder)newRec).GetContents(false);

				int i = 0;
				foreach (DvTreeNode child in node.Children)
				{
					RecursiveDeleteNode(child, newMngr, listRec[i++]);
				}
			}
		}

		/// <summary>
		/// Depth-first over a record and all its descendants, clearing references for each one; a
		/// null record ends that branch.
		/// </summary>
		private void RecursiveRemoveRefs(ProjectSys.MpsMediaCacheManager mngr, DataRecord record)
		{
			if (record == null)
			{
				return;
			}

			RemoveRecordRefs(mngr, record);

			if (!record.IsFolder)
			{
				return;
			}

			foreach (DataRecord sub in (DataFolder)record)
			{
				RecursiveRemoveRefs(mngr, sub);
			}
		}

		private void RemoveRecordRefs(ProjectSys.MpsMediaCacheManager mngr, DataRecord record)
		{
			if (record == null)
			{
				return;
			}

			// Only pages, macros and variable stores own a reference branch in the media cache;
			// any other record type is skipped.
			if (record.ObjectTypeID == (int)MpsObjectType.Page)
			{
				mngr.RemoveReferenceBranch(((MpsPage)record).GetRefPath());
			}
			else if (record.ObjectTypeID == (int)MpsObjectType.Macro)
			{
				mngr.RemoveReferenceBranch(((MpsMacro)record).GetRefPath());
			}
			else if (record.ObjectTypeID == (int)MpsObjectType.VariableStore)
			{
				mngr.RemoveReferenceBranch(((MpsVariableStore)record).GetRefPath());
			}
		}
		
		/// <summary>
		/// Construct a tree from the existing projectMngr tree.
		/// </summary>
		private void CreateTree(DvTreeView projectTree, MpsManager projectFile)
		{
			// Create the root node
			DvTreeNode rootNode = projectTree.Children.Add(new DataRecordTreeNode(projectFile.RootProject.Name, projectFile.RootProject));
			CreateTree(rootNode, (projectFile.RootProject));
			rootNode.Expanded = true; // Expand the root node
		}

		/// <summary>
		/// Create the tree beginning at a certain point
		/// </summary>
		private void CreateTree(DvTreeNode parentNode, DataFolder parentFolder)
		{
			// Nodes are created in folder enumeration order, which RecursiveDeleteNode later
			// relies on when it matches nodes to records by index.
			foreach (DataRecord record in parentFolder)
			{
				DataRecordTreeNode newNode = new DataRecordTreeNode(record.Name, record);

				// If we need to open this node. DO this when everything else is added 
				// or it'll get closed again
				bool expandNode = false;

				// Select the icon
				if (record.ObjectTypeID == (int)MpsObjectType.Page)
				{
					// Use the page thumbnail if there is one
					MpsPage p = record as MpsPage;
					if (p.HasThumbnail())
					{
						Image thumb = p.LoadThumbnail();

						if (thumb != null)
						{
							// Draw the thumbnail into a frame
							Bitmap newThumb = new Bitmap(THUMBNAIL_SIZE, THUMBNAIL_SIZE, PixelFormat.Format32bppArgb);
							Graphics g = Graphics.FromImage(newThumb);

							WinControl.DrawFramedImage(g, new WinControl.ImgFrame(Resources.PageFrame, new Padding(6, 6, 6, 6), new Padding(1, 1, 6, 6)),
								thumb, new Rectangle(0, 0, THUMBNAIL_SIZE, THUMBNAIL_SIZE), HorizontalJust.Center, VerticalJust.Center);
							g.Dispose();

							newNode.ContractedIcon = newNode.ExpandedIcon = newThumb;
						}
					}
				}
				else if (record.ObjectTypeID == (int)MpsObjectType.Macro)
				{
					newNode.ContractedIcon = Resources.Macro16;
				}
				else if (record.IsFolder)
				{
					// Only records that are neither pages nor macros can reach this branch, so a
					// folder that is also a page or macro is filled with children but not
					// auto-expanded.
					expandNode = true;
				}

				// Add the new node
				parentNode.Children.Add(newNode);

				if (record.IsFolder)
				{
					CreateTree(newNode, (DataFolder)record);
				}

				if (expandNode)
				{
					newNode.Expanded = true;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this._exportFile = new System.Windows.Forms.TextBox();
			this._browseButton = new System.Windows.Forms.Button();
			this._exportButton = new System.Windows.Forms.Button();
			this._treeView = new PelteMex.WinControls.WinDvTreeView();
			this.label2 = new System.Windows.Forms.Label();
			this._doneButton = new System.Windows.Forms.Button();
			this._checkAllLink = new System.Windows.Forms.LinkLabel();
			this._uncheckAllLink = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label1.Location = new System.Drawing.Point(5, 499);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(70, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Export File:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _exportFile
			// 
			this._exportFile.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this._exportFile.Location = new System.Drawing.Point(75, 500);
			this._exportFile.Name = "_exportFile";
			this._exportFile.Size = new System.Drawing.Size(225, 20);
			this._exportFile.TabIndex = 1;
			// 
			// _browseButton
			// 
			this._browseButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._browseButton.Location = new System.Drawing.Point(305, 500);
			this._browseButton.Name = "_browseButton";
			this._browseButton.Size = new System.Drawing.Size(75, 23);
			this._browseButton.TabIndex = 2;
			this._browseButton.Text = "Browse...";
			this._browseButton.UseVisualStyleBackColor = true;
			this._browseButton.Click += new System.EventHandler(this._browse_Click);
			// 
			// _exportButton
			// 
			this._exportButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._exportButton.Location = new System.Drawing.Point(122, 535);
			this._exportButton.Name = "_exportButton";
			this._exportButton.Size = new System.Drawing.Size(67, 23);
			this._exportButton.TabIndex = 3;
			this._exportButton.Text = "Export";
			this._exportButton.UseVisualStyleBackColor = true;
			this._exportButton.Click += new System.EventHandler(this._export_Click);
			// 
			// _treeView
			// 
			this._treeView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this._treeView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._treeView.Location = new System.Drawing.Point(5, 20);
			this._treeView.Name = "_treeView";
			this._treeView.ScrollPosition = new System.Drawing.Point(0, 0);
			this._treeView.ScrollSize = new System.Drawing.Size(17, 17);
			this._treeView.Size = new System.Drawing.Size(375, 470);
			this._treeView.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(5, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(145, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Select Items to Export";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _doneButton
			// 
			this._doneButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._doneButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._doneButton.Location = new System.Drawing.Point(197, 535);
			this._doneButton.Name = "_doneButton";
			this._doneButton.Size = new System.Drawing.Size(67, 23);
			this._doneButton.TabIndex = 4;
			this._doneButton.Text = "Done";
			this._doneButton.UseVisualStyleBackColor = true;
			// 
			// _checkAllLink
			// 
			this._checkAllLink.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._checkAllLink.AutoSize = true;
			this._checkAllLink.Location = new System.Drawing.Point(315, 5);
			this._checkAllLink.Name = "_checkAllLink";
			this._checkAllLink.Size = new System.Drawing.Size(18, 13);
			this._checkAllLink.TabIndex = 5;
			this._checkAllLink.TabStop = true;
			this._checkAllLink.Text = "All";
			this._checkAllLink.Click += new System.EventHandler(this._checkAllLink_Click);
			// 
			// _uncheckAllLink
			// 
			this._uncheckAllLink.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._uncheckAllLink.AutoSize = true;
			this._uncheckAllLink.Location = new System.Drawing.Point(345, 5);
			this._uncheckAllLink.Name = "_uncheckAllLink";
			this._uncheckAllLink.Size = new System.Drawing.Size(33, 13);
			this._uncheckAllLink.TabIndex = 5;
			this._uncheckAllLink.TabStop = true;
			this._uncheckAllLink.Text = "None";
			this._uncheckAllLink.Click += new System.EventHandler(this._uncheckAllLink_Click);
			// 
			// SubProjectExporter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(387, 571);
			this.Controls.Add(this._uncheckAllLink);
			this.Controls.Add(this._checkAllLink);
			this.Controls.Add(this._treeView);
			this.Controls.Add(this._doneButton);
			this.Controls.Add(this._exportButton);
			this.Controls.Add(this._browseButton);
			this.Controls.Add(this._exportFile);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(250, 250);
			this.Name = "SubProjectExporter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SubProject Exporter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Base node for this dialog's tree. It adds a right-click hook that builds a context menu
		/// on demand, plus helpers that find the parent folder and the nearest earlier sibling that
		/// carries a record.
		/// </summary>
		class DataTreeNode : DvStandardTreeNode
		{
			public virtual DataRecordType RecordType { get { return DataRecordType.None; } }

			public DataTreeNode(string text)
				: base(text)
			{
			}

			protected DataFolder GetParentFolder()
			{
				DataRecordTreeNode recordNode = Parent as DataRecordTreeNode;
				if (recordNode != null)
				{
					return recordNode.Record as DataFolder;
				}
				return null;
			}

			/// <summary>
			/// Walks backwards through siblings, skipping any node that is not a
			/// DataRecordTreeNode; returns null if there is none.
			/// </summary>
			protected DataRecord GetPrevRecord()
			{
				for (DvTreeNode node = Prev; node != null; node = node.Prev)
				{
					DataRecordTreeNode dtn = node as DataRecordTreeNode;
					if (dtn != null)
					{
						return dtn.Record;
					}
				}
				return null;
			}

			protected virtual void BuildContextMenu(ContextMenuStrip menu)
			{
			}

			public override void OnMouseUp(int x, int y, MouseButtons buttons)
			{
				if (buttons == MouseButtons.Right)
				{
					ShowContextMenu();
				}
				else
				{
					base.OnMouseUp(x, y, buttons);
				}
			}

			/// <summary>
			/// The menu is shown only when BuildContextMenu added items. BeginUpdate is paired with
			/// EndUpdate in the Closed handler, so tree redraws stay suspended while the menu is
			/// open.
			/// </summary>
			public void ShowContextMenu()
			{
				ContextMenuStrip menu = new ContextMenuStrip();
				this.BuildContextMenu(menu);

				if (menu.Items.Count > 0)
				{
					Tree.BeginUpdate();
					menu.Closed += new ToolStripDropDownClosedEventHandler(menu_Closed);
					menu.Show(System.Windows.Forms.Control.MousePosition);
				}
			}

			void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
			{
				Tree.EndUpdate();
			}
		}

		/// <summary>
		/// Links a tree node to its data record; RecordType reports None when Record is null, so
		/// such a node cannot take children.
		/// </summary>
		class DataRecordTreeNode : DataTreeNode
		{
			public DataRecord Record { get; private set; }

			public override DataRecordType RecordType
			{
				get { return Record == null ? DataRecordType.None : Record.RecordType; }
			}

			public override bool CanAddChildren
			{
				get { return RecordType == DataRecordType.Folder; }
			}

			public DataRecordTreeNode(string text, DataRecord record)
				: base(text)
			{
				this.Record = record;
			}
		}
	}
}
