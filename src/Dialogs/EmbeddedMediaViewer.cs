/*
 * A Windows Forms dialog that browses the media cache held by an MpsMediaCacheManager, with
 * folders in a tree on the left and each folder's media records in a detail list on the right.
 * Each list row keeps its MediaDataRecord in Tag, and set_rec_data fills the row's seven cells
 * from that record. Context menus on tree nodes and list rows lead to export_files, sync_files and
 * copy_text. Each of these takes a flag: true works on the selected tree node, and false works on
 * the selected list rows. After syncing, rows are refilled and UpdateStatus recounts the files and
 * bytes shown in the status strip.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Text;
using ProjectSys;
using DataManager;
using PelteMex.Core;

namespace PelteMex.Dialogs
{
	public class EmbeddedMediaViewer : System.Windows.Forms.Form
	{
		/// <summary>
		/// Source of the folder records that fill the tree. It is set only by the constructor that
		/// takes a manager and may be null.
		/// </summary>
		private ProjectSys.MpsMediaCacheManager _mngr;
		private System.Windows.Forms.ToolTip _toolTip;

		/// <summary>
		/// Orders list rows by one column at a time. Clicking the same column again reverses the
		/// order, and clicking a new column restarts at ascending.
		/// </summary>
		private class LvSorter : IComparer
		{
			ListView _listView;
			int _column;
			/// <summary>
			/// _column starts at 0 (Name), so rows first sort by name, ascending.
			/// </summary>
			SortOrder _order = SortOrder.Ascending;

			public LvSorter( ListView listView )
			{
				_listView = listView;
				_listView.SetSortIcon( _column, _order );
			}

			public void SetColumn( int column )
			{
				// Same column: flip the direction. New column: clear the old column's icon, then
				// switch to the new column in ascending order.
				if ( column == _column ) {
					if ( _order == SortOrder.Ascending ) 
						_order = SortOrder.Descending;
					else 
						_order = SortOrder.Ascending;
				}
				else {
					_listView.SetSortIcon( _column, SortOrder.None );
					_column = column;
					_order = SortOrder.Ascending;
				}
				_listView.SetSortIcon( _column, _order );
			}

			public int Compare( object x, object y )
			{
				ListViewItem itemX = x as ListViewItem;
				ListViewItem itemY = y as ListViewItem;
				string stringX = itemX.SubItems[_column].Text;
				string stringY = itemY.SubItems[_column].Text;

				// Columns 0 and 1 (Name, File) compare as text. Every other column holds numbers
				// written by set_rec_data and is parsed first, so "100" sorts after "20", where a
				// text compare would put it before. For descending order the operands are swapped
				// instead of negating the result.
				if ( _column <= 1 ) {
					if ( _order == SortOrder.Ascending ) 
						return stringX.CompareTo( stringY );
					return stringY.CompareTo( stringX );
				}
				else {
					int intX = int.Parse( stringX );
					int intY = int.Parse( stringY );
					if ( _order == SortOrder.Ascending ) 
						return intX.CompareTo( intY );
					return intY.CompareTo( intX );
				}
			}
		}


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.TreeView _treeView;
		private System.Windows.Forms.ListView _listView;
		private System.Windows.Forms.ColumnHeader _Name;
		private System.Windows.Forms.ColumnHeader _File;
		private System.Windows.Forms.ColumnHeader _Size;
		private System.Windows.Forms.ColumnHeader _SubFiles;
		private System.Windows.Forms.ColumnHeader _References;
		private System.Windows.Forms.ColumnHeader _CheckSum;
		private System.Windows.Forms.ColumnHeader _Offset;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel _statusText;

		public EmbeddedMediaViewer()
		{
			// Required designer method
			InitializeComponent();
		}

		/// <summary>
		/// Builds the tree: a root "All" node with a null Tag, and one child for each
		/// MpsMediaCacheFolder the manager enumerates. Records of any other type are skipped, and a
		/// null manager leaves only the root.
		/// </summary>
		public EmbeddedMediaViewer( MpsMediaCacheManager mngr ) : this()
		{
			_mngr = mngr;

			_toolTip = new System.Windows.Forms.ToolTip();
			_toolTip.InitialDelay = 0;

			// The sorter is installed before any rows exist. Every later Sort call, and every
			// column click, goes through it.
			_listView.ListViewItemSorter = new LvSorter( _listView );

			TreeNode rootNode = new TreeNode("All");
			// A null Tag marks the root. The folder-scope actions use it to mean "apply to every
			// child folder", and treeView_AfterSelect shows an empty list for it.
			rootNode.Tag = null;
			_treeView.Nodes.Add( rootNode );

			if ( _mngr != null ) {
				foreach ( DataRecord record in _mngr ) {
					MpsMediaCacheFolder folder = record as MpsMediaCacheFolder;
					if ( folder != null ) {
						TreeNode childNode = new TreeNode( folder.Name );
						childNode.Tag = folder;
						rootNode.Nodes.Add( childNode );
					}
				}
			}

			_treeView.ExpandAll();
		}

		private void _treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// The type comes from the clicked node, and the menu handlers act on
			// _treeView.SelectedNode, so a right click selects the clicked node first.
			FileType fileType = GetFolderType( e.Node );
			if ( e.Button == MouseButtons.Right ) {
				_treeView.SelectedNode = e.Node;
				ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add( "Export Folder...", null, new EventHandler(ExportFolder_Click) );
				// WMF folders get no sync entry, which matches sync_folder refusing them.
				if ( fileType != FileType.Wmf )
					menu.Items.Add( "Sync Folder...", null, new EventHandler(SyncFolder_Click) );
				menu.Items.Add( "Copy Text", null, new EventHandler(CopyFolderText_Click) );
				menu.Show( Control.MousePosition );
			}
		}

		private void ExportFolder_Click(object sender, EventArgs e)
		{
			export_files( true );
		}

		private void SyncFolder_Click(object sender, EventArgs e)
		{
			sync_files( true );
		}

		private void CopyFolderText_Click(object sender, EventArgs e)
		{
			copy_text( true );
		}

		/// <summary>
		/// Rebuilds the list for the newly selected node, adding only MediaDataRecord entries, then
		/// re-sorts and refreshes the status line.
		/// </summary>
		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			_listView.Items.Clear();
			MpsMediaCacheFolder folder = e.Node.Tag as MpsMediaCacheFolder;
			if ( folder == null )
				return;
			foreach ( DataRecord record in folder ) {
				MediaDataRecord dataRec = record as MediaDataRecord;
				if ( dataRec != null ) {
					ListViewItem item = new ListViewItem();
					// A new ListViewItem starts with one sub-item, which holds the item's own
					// text. Six more make indices 0 to 6, which set_rec_data writes to directly.
					for ( int i = 0; i < 6; i++ )
						item.SubItems.Add("");
					set_rec_data( item, dataRec );
					_listView.Items.Add( item );
				}
			}
			_listView.Sort();
			UpdateStatus();
		}

		/// <summary>
		/// Totals the streams and bytes over every row. A record whose AltStreams is null counts as
		/// "not found" rather than as files. Example: two records with streams of 100 bytes, and of
		/// 200 and 300 bytes, give "3 Items   600 bytes".
		/// </summary>
		private void UpdateStatus()
		{
			int numFiles = 0;
			int numBytes = 0;
			int numNotFound = 0;
			foreach ( ListViewItem item in _listView.Items ) {
				MediaDataRecord dataRec = item.Tag as MediaDataRecord;
				if ( dataRec != null ) {
					if ( dataRec.AltStreams != null ) {
						foreach ( DataRecord.AltStream stream in dataRec.AltStreams ) {
							numFiles++;
							numBytes += stream.DataLength;
						}
					}
					else
						numNotFound++;
				}
			}
			if ( numNotFound > 0 )
				_statusText.Text = "NOTE: " + numNotFound + " null items found. " + numFiles + ( numFiles==1?" Item   " : " Items   " ) + numBytes + " bytes";
			else
				_statusText.Text = numFiles + ( numFiles==1?" Item   " : " Items   " ) + numBytes + " bytes";
		}

		/// <summary>
		/// Writes one row in column order: name, file, reference count, stream count, total stream
		/// bytes, the first stream's location, and checksum. A record with no streams shows 0 for
		/// offset and size.
		/// </summary>
		private void set_rec_data( ListViewItem item, MediaDataRecord dataRec )
		{
			int numStreams = dataRec.AltStreamCount;
			int offset = 0;
			int numBytes = 0;
			if ( numStreams > 0 ) {
				offset = dataRec.AltStreams[0].DataLocation;
				foreach ( DataRecord.AltStream stream in dataRec.AltStreams )
					numBytes += stream.DataLength;
			}

			item.Tag = dataRec;
			item.Text = dataRec.Name;
			item.SubItems[1].Text = dataRec.MediaName;
			item.SubItems[2].Text = dataRec.GetNumReferences().ToString();
			item.SubItems[3].Text = numStreams.ToString();
			item.SubItems[4].Text = numBytes.ToString();
			item.SubItems[5].Text = offset.ToString();
			item.SubItems[6].Text = dataRec.CheckSum.ToString();
		}

		/// <summary>
		/// A left click on the References cell pops up a list of the ids that reference the record.
		/// Its first entry, "-- Close --", has no handler, so clicking it only closes the menu. A
		/// right click builds a file menu: one selected row allows Change, and several selected
		/// rows use the plural labels. WMF folders offer no sync or change entries.
		/// </summary>
		private void _listView_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left ) {
				ListViewHitTestInfo info = _listView.HitTest( e.Location );
				if ( info.SubItem == info.Item.SubItems[2] ) {
					MediaDataRecord dataRec = info.Item.Tag as MediaDataRecord;
					if ( dataRec != null && dataRec.GetNumReferences() > 0 ) {
						ContextMenuStrip menu = new ContextMenuStrip();
						menu.Items.Add("  -- Close --  ");
						foreach ( string refId in dataRec.EnumRefIds() )
							menu.Items.Add( refId );
						menu.Show( Control.MousePosition );
						return;
					}
				}
			}
			else if ( e.Button == MouseButtons.Right ) {
				// A null node makes GetFolderType use the tree's selected node, which is the
				// folder whose rows are on show.
				bool isWmf = GetFolderType(null) == FileType.Wmf;
				ContextMenuStrip menu = new ContextMenuStrip();
				if ( _listView.SelectedItems.Count == 1 ) {
					menu.Items.Add( "Export File...", null, new EventHandler(ExportFiles_Click) );
					if ( !isWmf ) {
						menu.Items.Add( "Change File...", null, new EventHandler(UpdateFile_Click) );
						menu.Items.Add( "Sync File...", null, new EventHandler(SyncFiles_Click) );
					}
				}
				else {
					menu.Items.Add( "Export Files...", null, new EventHandler(ExportFiles_Click) );
					if ( !isWmf )
						menu.Items.Add( "Sync Files...", null, new EventHandler(SyncFiles_Click) );
				}
				menu.Items.Add( "Copy Text", null, new EventHandler(CopyFileText_Click) );
				menu.Show( Control.MousePosition );
			}
		}

		private void ExportFiles_Click(object sender, EventArgs e)
		{
			export_files( false );
		}

		/// <summary>
		/// Re-embeds one record from a file the user chooses, starting at its current media name.
		/// The row and status are refreshed only if ReEmbedFile reports success.
		/// </summary>
		private void UpdateFile_Click(object sender, EventArgs e)
		{
			MediaDataRecord dataRec = _listView.SelectedItems[0].Tag as MediaDataRecord;
			if ( dataRec != null ) {
				string fileName = GetFileName( dataRec.MediaName, false );
				if ( !string.IsNullOrEmpty(fileName) ) {
					this.Cursor = Cursors.WaitCursor;
					if ( dataRec.ReEmbedFile( fileName ) ) {
						set_rec_data( _listView.SelectedItems[0], dataRec );
						UpdateStatus();
					}
					this.Cursor = Cursors.Default;
				}
			}
		}

		private void SyncFiles_Click(object sender, EventArgs e)
		{
			sync_files( false );
		}

		private void CopyFileText_Click(object sender, EventArgs e)
		{
			copy_text( false );
		}

		/// <summary>
		/// Shows a hand cursor over the References column to show that those cells open the
		/// reference menu on click. The count check avoids indexing a row that has fewer than three
		/// cells.
		/// </summary>
		private void _listView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListViewHitTestInfo info = _listView.HitTest( e.Location );
			if ( info.Item != null && info.Item.SubItems.Count >= 3 && info.SubItem == info.Item.SubItems[2] )
				System.Windows.Forms.Cursor.Current = Cursors.Hand;
			else
				System.Windows.Forms.Cursor.Current = Cursors.Default;
		}

		private void _listView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			((LvSorter)_listView.ListViewItemSorter).SetColumn( e.Column );
			_listView.Sort();
		}

		/// <summary>
		/// In save mode this shows a save dialog with an overwrite prompt. Otherwise it shows an
		/// open dialog that requires an existing file. Either way it returns null when the user
		/// cancels.
		/// </summary>
		private string GetFileName( string fileName, bool save )
		{
			if ( save ) {
				SaveFileDialog saveFile = new SaveFileDialog();
				saveFile.RestoreDirectory = true;
				saveFile.OverwritePrompt = true;
				saveFile.FileName = fileName;
				if ( saveFile.ShowDialog() == DialogResult.OK )
					return saveFile.FileName;
			}
			else {
				OpenFileDialog openFile = new OpenFileDialog();
				openFile.FileName = Path.GetFileName( fileName );
				openFile.InitialDirectory = Path.GetFullPath( fileName );
				openFile.CheckFileExists = true;
				if ( openFile.ShowDialog() == DialogResult.OK )
					return openFile.FileName;
			}
			return null;
		}

		private string GetPath()
		{
			FolderBrowserDialog folderDialog = new FolderBrowserDialog();
			folderDialog.Description = "Select output folder";
			if ( folderDialog.ShowDialog() != DialogResult.OK )
				return null;
			// The trailing backslash lets callers append a file or folder name directly.
			return folderDialog.SelectedPath + "\\";
		}

        /// <summary>
        /// With a null node, the current tree selection is used. The root or any non-folder node
        /// gives FileType.Unknown.
        /// </summary>
        private FileType GetFolderType(TreeNode node)
        {
            if (node == null)
                node = _treeView.SelectedNode;
            if (node != null)
            {
                MpsMediaCacheFolder folder = node.Tag as MpsMediaCacheFolder;
                if (folder != null)
                    return folder.FileType;
            }

            return FileType.Unknown;
        }

		private string FolderExtension( TreeNode node )
		{
			if ( GetFolderType(node) == FileType.Wmf )
				return ".wmf";
			return null;
		}

		private void export_record( TreeNode node, MediaDataRecord dataRec, string fileName )
		{
			if ( dataRec == null )
				return;

			// A name without an extension gets one only for WMF folders, because FolderExtension
			// returns null for every other type.
			if ( string.IsNullOrEmpty( Path.GetExtension(fileName) ) ) {
				string ext = FolderExtension( node );
				if ( !string.IsNullOrEmpty(ext) )
					fileName += ext;
			}

			// The first stream is written to the name itself, and later streams get "(i)" appended
			// after the extension. Example: three streams with "pic.wmf" write pic.wmf, pic.wmf(1)
			// and pic.wmf(2).
			if ( dataRec.AltStreamCount > 0 ) {
				int i = 0;
				foreach ( DataRecord.AltStream stream in dataRec.AltStreams ) {
					string file = ( i<1 )? fileName : fileName + "(" + i.ToString() + ")";
					stream.Export( file );
					i++;
				}
			}
		}

		/// <summary>
		/// Exports every media record of the node's folder into toPath, each named by the file part
		/// of its MediaName. Nodes without a folder tag do nothing.
		/// </summary>
		private void export_folder( TreeNode node, string toPath )
		{
			if ( node == null )
				return;
			MpsMediaCacheFolder folder = node.Tag as MpsMediaCacheFolder;
			if ( folder == null )
				return;

			foreach ( DataRecord record in folder ) {
				MediaDataRecord dataRec = record as MediaDataRecord;
				if ( dataRec != null )
					export_record( node, dataRec, toPath + Path.GetFileName(dataRec.MediaName) );
			}
		}

		/// <summary>
		/// Re-embeds each record of a non-WMF folder from its own source by passing null to
		/// ReEmbedFile. The media name of each failure is appended to sb as one line.
		/// </summary>
		private void sync_folder( TreeNode node, StringBuilder sb )
		{
			if ( node == null || GetFolderType(node) == FileType.Wmf )
				return;
			MpsMediaCacheFolder folder = node.Tag as MpsMediaCacheFolder;
			if ( folder == null )
				return;

			foreach ( DataRecord record in folder ) {
				MediaDataRecord dataRec = record as MediaDataRecord;
				if ( dataRec != null && !dataRec.ReEmbedFile(null) )
					sb.AppendLine( dataRec.MediaName );
			}
		}

		/// <summary>
		/// Folder scope syncs the selected folder, or every child folder when the root is selected,
		/// then refills every visible row because their records may have changed. File scope syncs
		/// only the selected rows and refills the ones that succeeded. Failures are collected and
		/// shown in one error box after the cursor is restored.
		/// </summary>
		private void sync_files( bool syncFolder )
		{
			this.Cursor = Cursors.WaitCursor;
		
			StringBuilder sb = new StringBuilder( 1024 );

			if ( syncFolder ) {
				TreeNode selectedNode = _treeView.SelectedNode;
				if ( selectedNode != null ) {
					if ( selectedNode.Tag is MpsMediaCacheFolder ) {
						sync_folder( selectedNode, sb );
					}
					else {
						foreach ( TreeNode node in selectedNode.Nodes ) {
							sync_folder( node, sb );
						}
					}
				}
				foreach ( ListViewItem item in _listView.Items ) {
					set_rec_data( item, (item.Tag as MediaDataRecord) );
				}
			}
			else {
				foreach ( ListViewItem item in _listView.SelectedItems ) {
					MediaDataRecord dataRec = item.Tag as MediaDataRecord;
					if ( dataRec != null ) {
						if ( dataRec.ReEmbedFile(null) )
							set_rec_data( item, dataRec );
						else
							sb.AppendLine( dataRec.MediaName );
					}
				}
			}

			UpdateStatus();

			this.Cursor = Cursors.Default;

			if ( sb.Length > 0 )
				MessageBox.Show( sb.ToString(), "The following files did not sync", MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		/// <summary>
		/// Folder scope asks for an output folder once. When the root is selected, it creates one
		/// subfolder per child node, named by the node text. File scope uses a save dialog for a
		/// single row and a folder picker for several. Passing the tree selection lets
		/// export_record add the folder's extension.
		/// </summary>
		private void export_files( bool exportFolder )
		{
			this.Cursor = Cursors.WaitCursor;

			if ( exportFolder ) {
				TreeNode selectedNode = _treeView.SelectedNode;
				if ( selectedNode != null ) {
					string path = GetPath();
					if ( !string.IsNullOrEmpty( path ) ) {
						if ( selectedNode.Tag is MpsMediaCacheFolder ) {
							export_folder( selectedNode, path );
						}
						else {
							foreach ( TreeNode node in selectedNode.Nodes ) {
								string subPath = path + node.Text + "\\";
								Directory.CreateDirectory( subPath );
								export_folder( node, subPath );
							}
						}
					}
				}
			}
			else {
				int n = _listView.SelectedItems.Count;
				if ( n == 1 ) {
					MediaDataRecord dataRec = _listView.SelectedItems[0].Tag as MediaDataRecord;
					if ( dataRec != null ) {
						string fileName = GetFileName( Path.GetFileName( dataRec.MediaName ), true );
						if ( !string.IsNullOrEmpty( fileName ) ) {
							export_record( _treeView.SelectedNode, dataRec, fileName );
						}
					}
				}
				else if ( n > 1 ) {
					string path = GetPath();
					if ( !string.IsNullOrEmpty( path ) ) {
						foreach ( ListViewItem item in _listView.SelectedItems ) {
							MediaDataRecord dataRec = item.Tag as MediaDataRecord;
							if ( dataRec != null ) {
								export_record( _treeView.SelectedNode, dataRec, path + Path.GetFileName( dataRec.MediaName ) );
							}
						}
					}
				}
			}

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Appends one tab-separated line with the same seven values, in the same order, as the
		/// list columns, so pasted text lines up with what the list shows.
		/// </summary>
		private void copy_record_text( MediaDataRecord dataRec, StringBuilder sb )
		{
			int numStreams = dataRec.AltStreamCount;
			int offset = 0;
			int numBytes = 0;
			if ( numStreams > 0 ) {
				offset = dataRec.AltStreams[0].DataLocation;
				foreach ( DataRecord.AltStream stream in dataRec.AltStreams )
					numBytes += stream.DataLength;
			}

			sb.AppendFormat( "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", dataRec.Name, dataRec.MediaName, dataRec.GetNumReferences().ToString(), 
							numStreams.ToString(), numBytes.ToString(), offset.ToString(), dataRec.CheckSum.ToString() );
			sb.AppendLine();
		}

		/// <summary>
		/// Writes the folder's node text as a heading line, then one line per media record.
		/// </summary>
		private void copy_folder_text( TreeNode node, StringBuilder sb )
		{
			if ( node == null )
				return;
			MpsMediaCacheFolder folder = node.Tag as MpsMediaCacheFolder;
			if ( folder == null )
				return;

			sb.AppendLine( node.Text );
			foreach ( DataRecord record in folder ) {
				MediaDataRecord dataRec = record as MediaDataRecord;
				if ( dataRec != null )
					copy_record_text( dataRec, sb );
			}
		}

		/// <summary>
		/// Collects either the selected folder (or every folder, under the root) or the selected
		/// rows. The clipboard is set only when something was collected, so an empty selection
		/// leaves it unchanged.
		/// </summary>
		private void copy_text( bool copyFolder )
		{
			this.Cursor = Cursors.WaitCursor;
		
			StringBuilder sb = new StringBuilder( 2048 );

			if ( copyFolder ) {
				TreeNode selectedNode = _treeView.SelectedNode;
				if ( selectedNode != null ) {
					if ( selectedNode.Tag is MpsMediaCacheFolder ) {
						copy_folder_text( selectedNode, sb );
					}
					else {
						foreach ( TreeNode node in selectedNode.Nodes ) {
							copy_folder_text( node, sb );
						}
					}
				}
			}
			else {
				foreach ( ListViewItem item in _listView.SelectedItems ) {
					MediaDataRecord dataRec = item.Tag as MediaDataRecord;
					if ( dataRec != null ) {
						copy_record_text( dataRec, sb );
					}
				}
			}

			if ( sb.Length > 0 )
				Clipboard.SetText( sb.ToString(), TextDataFormat.Text );

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this._treeView = new System.Windows.Forms.TreeView();
            this._listView = new System.Windows.Forms.ListView();
            this._Name = new System.Windows.Forms.ColumnHeader();
            this._File = new System.Windows.Forms.ColumnHeader();
            this._References = new System.Windows.Forms.ColumnHeader();
            this._SubFiles = new System.Windows.Forms.ColumnHeader();
            this._Size = new System.Windows.Forms.ColumnHeader();
            this._Offset = new System.Windows.Forms.ColumnHeader();
            this._CheckSum = new System.Windows.Forms.ColumnHeader();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this._statusText = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this._treeView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this._listView);
            this.splitContainer.Size = new System.Drawing.Size(1018, 532);
            this.splitContainer.SplitterDistance = 203;
            this.splitContainer.TabIndex = 0;
            // 
            // _treeView
            // 
            this._treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treeView.HideSelection = false;
            this._treeView.Location = new System.Drawing.Point(0, 0);
            this._treeView.Name = "_treeView";
            this._treeView.Size = new System.Drawing.Size(203, 532);
            this._treeView.TabIndex = 0;
            this._treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this._treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._treeView_NodeMouseClick);
            // 
            // _listView
            // 
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._Name,
            this._File,
            this._References,
            this._SubFiles,
            this._Size,
            this._Offset,
            this._CheckSum});
            this._listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._listView.FullRowSelect = true;
            this._listView.GridLines = true;
            this._listView.HideSelection = false;
            this._listView.Location = new System.Drawing.Point(0, 0);
            this._listView.Name = "_listView";
            this._listView.Size = new System.Drawing.Size(811, 532);
            this._listView.TabIndex = 0;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this._listView_MouseClick);
            this._listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._listView_ColumnClick);
            this._listView.MouseMove += new System.Windows.Forms.MouseEventHandler(this._listView_MouseMove);
            // 
            // _Name
            // 
            this._Name.Text = "Name";
            this._Name.Width = 120;
            // 
            // _File
            // 
            this._File.Text = "File";
            this._File.Width = 300;
            // 
            // _References
            // 
            this._References.Text = "References";
            this._References.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._References.Width = 70;
            // 
            // _SubFiles
            // 
            this._SubFiles.Text = "SubFiles";
            this._SubFiles.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _Size
            // 
            this._Size.Text = "Size";
            this._Size.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._Size.Width = 80;
            // 
            // _Offset
            // 
            this._Offset.Text = "Offset";
            this._Offset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._Offset.Width = 80;
            // 
            // _CheckSum
            // 
            this._CheckSum.Text = "CheckSum";
            this._CheckSum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._CheckSum.Width = 80;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._statusText});
            this.statusStrip1.Location = new System.Drawing.Point(0, 532);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1018, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // _statusText
            // 
            this._statusText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._statusText.Name = "_statusText";
            this._statusText.Size = new System.Drawing.Size(0, 17);
            this._statusText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EmbeddedMediaViewer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1018, 554);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.statusStrip1);
            this.Name = "EmbeddedMediaViewer";
            this.Text = "EmbeddedMediaViewer";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
