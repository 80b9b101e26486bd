/*
 * A Windows Forms dialog that shows a DataManager project as a tree of records and their alternate
 * streams, with a preview pane for the selected node. The default constructor runs
 * InitializeComponent first, because splitMain only exists after it, and then docks a tree control
 * into the left panel. The project constructor chains to it and fills the tree by recursing
 * through folders from the project's root folder. Selecting a node writes its data and contents
 * strings into the label and the read-only text box on the right.
 */
#region Using Directives
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using PelteMex.WinControls;
using PelteMex.Core;
using DataManager;
#endregion //Using Directives

namespace PelteMex.Dialogs
{
	public partial class DataRecordViewer : Form
	{
	#region Data Members
		PelteMex.WinControls.WinDvTreeView _treeControl;
		PelteMex.WinControls.DvTreeView _tree;

		DataManager.DataManager _project;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _properyText;
		private System.Windows.Forms.SplitContainer splitMain;
		private System.Windows.Forms.SplitContainer splitPreview;
		private System.Windows.Forms.TextBox _propertyContents;
	#endregion //Data Members
	#region CTs
		public DataRecordViewer()
		{
			InitializeComponent();


			_treeControl = new WinDvTreeView();
			_treeControl.Dock= DockStyle.Fill;
			this.splitMain.Panel1.Controls.Add(_treeControl);
			// Drag, drop and selection settings go on the inner tree that the docked control
			// exposes.
			_tree = _treeControl.Tree;

			_tree.AllowDrag = true;
			_tree.AllowDrop = true;

			_tree.AfterSelect += _tree_AfterSelect;
		}

		/// <summary>
		/// With a null project, CreateTree is skipped and the form opens with an empty tree.
		/// </summary>
		public DataRecordViewer(DataManager.DataManager project) :this()
		{
			_project = project;
			if (_project != null)
				CreateTree(_tree,_project);
		}
	#endregion //CTs
	#region TreeControl event handlers
		void _tree_AfterSelect(DvTreeNode node)
		{
			// Every node in this tree is a DataTreeNode, so the cast holds; a null string clears
			// the label.
			this._properyText.Text = ((DataTreeNode)node).GetDataString();
			this._propertyContents.Text = ((DataTreeNode)node).GetContentsString();
		}
	#endregion //TreeControl event handlers
	#region Tree Methods
		void CreateTree(DvTreeView projectTree,DataManager.DataManager projectFile)
		{
			// The root node is named after the project file, so it has no record ID suffix like
			// the nodes below it.
			DvTreeNode node = projectTree.Children.Add(new DataRecordTreeNode(projectFile.FileName,projectFile.RootFolder));
			CreateTree(node,projectFile.RootFolder);
			// ExpandAll runs once, after the whole tree is built, so every record and Streams
			// folder starts opened.
			projectTree.ExpandAll();
		}
		void CreateTree(DvTreeNode parentNode,DataFolder parentFolder)
		{

			foreach (DataRecord record in parentFolder)
			{
				// A record named "Notes" with ID 12 is labelled "Notes (R12)".
				DataTreeNode node = new DataRecordTreeNode(record.Name + " (R" + record.RecordID + ")",record);
				parentNode.Children.Add(node);

				DataRecord.AltStreamCollection streams = record.AltStreams;
				// A Streams folder is only created when the record has at least one stream, so
				// records without streams get no empty folder.
				if (streams != null && streams.Count > 0)
				{
					DataTreeNode streamNode = new DataStreamFolderTreeNode("Streams");
					node.Children.Add(streamNode);
					// Streams are numbered by their order in the collection, starting at 0; the
					// record ID is shown alongside it.
					int count = 0;
					foreach (DataRecord.AltStream stream in streams)
					{
						// count++ is a post-increment, so the first stream reads "Stream : 0" and
						// the second "Stream : 1".
						DataTreeNode arNode = new DataStreamTreeNode("Stream : " + (count++)+ "  (R" + stream.RecordID + ")",stream);
						streamNode.Children.Add(arNode);
					}
				}

				// Recursion happens after the streams are added, so a record's Streams folder is
				// placed before its child records.
				if (record.IsFolder)
					CreateTree(node,record as DataFolder);
			}
		}
		/// <summary>
		/// Writes the folder hierarchy to the console with one tab of indent per level; a null
		/// folder ends that branch.
		/// </summary>
		void PrintRecords(DataFolder folder,int level)
		{
			if (folder == null)
				return;
			string indent = new String('\t',level);
			foreach (DataRecord record in folder.GetContents(true))
				{
					// A record whose AltStreams is null is reported as having zero streams.
					int numStreams = (record.AltStreams == null) ? 0 : record.AltStreams.Count;
					// Book records are printed as folders too and recursed into; the as cast gives
					// null for any that are not DataFolder, and the null check then stops there.
					if (record.RecordType == DataRecordType.Folder || record.RecordType == DataRecordType.Book)
					{
						Console.WriteLine("{0}Folder: \"{1}\"  ID: {2}  Streams: {3}",indent,record.Name,record.RecordID,numStreams);
						PrintRecords(record as DataFolder,level + 1);
					}
					else
						Console.WriteLine("{0}File: \"{1}\"  ID: {2}  Size: {3}  Streams: {4}",indent,record.Name,record.RecordID,record.RecordSize,numStreams);
				}
		}
	#endregion //Tree Methods
	#region Disposal
		protected override void Dispose(bool disposing)
		{
			// The null check matters because InitializeComponent here does not assign components.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	#endregion //Disposal
		#region Windows Form Designer generated code
		/// <summary>
		/// splitMain's right panel holds splitPreview, split horizontally: the label is on top (184
		/// px) and the Courier New text box is below.
		/// </summary>
		private void InitializeComponent()
		{
			this._properyText = new System.Windows.Forms.Label();
			this.splitMain = new System.Windows.Forms.SplitContainer();
			this.splitPreview = new System.Windows.Forms.SplitContainer();
			this._propertyContents = new System.Windows.Forms.TextBox();
			this.splitMain.Panel2.SuspendLayout();
			this.splitMain.SuspendLayout();
			this.splitPreview.Panel1.SuspendLayout();
			this.splitPreview.Panel2.SuspendLayout();
			this.splitPreview.SuspendLayout();
			this.SuspendLayout();
			//
			//_properyText
			//
			this._properyText.Dock = System.Windows.Forms.DockStyle.Fill;
			this._properyText.Location = new System.Drawing.Point(0, 0);
			this._properyText.Name = "_properyText";
			this._properyText.Size = new System.Drawing.Size(668, 180);
			this._properyText.TabIndex = 1;
			this._properyText.Text = "label1";
			//
			//splitMain
			//
			this.splitMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitMain.Location = new System.Drawing.Point(0, 0);
			this.splitMain.Name = "splitMain";
			//
			//splitMain.Panel2
			//
			this.splitMain.Panel2.Controls.Add(this.splitPreview);
			this.splitMain.Size = new System.Drawing.Size(1014, 731);
			this.splitMain.SplitterDistance = 338;
			this.splitMain.TabIndex = 2;
			//
			//splitPreview
			//
			this.splitPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitPreview.Location = new System.Drawing.Point(0, 0);
			this.splitPreview.Name = "splitPreview";
			this.splitPreview.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			//splitPreview.Panel1
			//
			this.splitPreview.Panel1.Controls.Add(this._properyText);
			//
			//splitPreview.Panel2
			//
			this.splitPreview.Panel2.Controls.Add(this._propertyContents);
			this.splitPreview.Size = new System.Drawing.Size(672, 731);
			this.splitPreview.SplitterDistance = 184;
			this.splitPreview.TabIndex = 0;
			//
			//_propertyContents
			//
			this._propertyContents.Dock = System.Windows.Forms.DockStyle.Fill;
			this._propertyContents.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this._propertyContents.Location = new System.Drawing.Point(0, 0);
			this._propertyContents.Multiline = true;
			this._propertyContents.Name = "_propertyContents";
			this._propertyContents.ReadOnly = true;
			this._propertyContents.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._propertyContents.Size = new System.Drawing.Size(668, 539);
			this._propertyContents.TabIndex = 0;
			//
			//DataRecordViewer
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1014, 731);
			this.Controls.Add(this.splitMain);
			this.Name = "DataRecordViewer";
			this.Text = "DataRecordViewer";
			this.splitMain.Panel2.ResumeLayout(false);
			this.splitMain.ResumeLayout(false);
			this.splitPreview.Panel1.ResumeLayout(false);
			this.splitPreview.Panel2.ResumeLayout(false);
			this.splitPreview.Panel2.PerformLayout();
			this.splitPreview.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion //Windows Form Designer generated code
	}
}
