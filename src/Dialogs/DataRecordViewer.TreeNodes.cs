#region Using Directives

using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.WinControls;
using DataManager;

#endregion //Using Directives

namespace PelteMex.Dialogs
{
	public partial class DataRecordViewer : Form
	{
		private class DataTreeNode : PelteMex.WinControls.DvStandardTreeNode
		{
		#region Properties
			public virtual DataRecordType RecordType { get { return DataRecordType.None; } }
			protected DataFolder GetParentFolder()
			{
				DataRecordTreeNode node = Parent as DataRecordTreeNode;
				if (node != null)
					return node.Record as DataFolder;
				return null;
			}
			protected DataRecord GetPrevRecord()
			{
				// Walks back over siblings that are not record nodes, such as a stream folder, to
				// find the record this one now follows; returns null when it is first.
				for (PelteMex.WinControls.DvTreeNode treeNode = Prev; treeNode != null; treeNode = treeNode.Prev)
				{
					var node = treeNode as DataRecordTreeNode;
					if (node != null)
						return node.Record;
				}
				return null;
			}
		#endregion //Properties
		#region CTs
			public DataTreeNode(string text)
				: base(text)
			{
			}
		#endregion //CTs
		#region Methods
			public virtual string GetDataString()
			{
				return null;
			}
			public virtual string GetContentsString()
			{
				return null;
			}
			protected virtual void BuildContextMenu(ContextMenuStrip menu)
			{
			}
			public override void OnMouseUp(int x,int y,MouseButtons buttons)
			{
				if (buttons == MouseButtons.Right)
					ShowContextMenu();
				else
					base.OnMouseUp(x,y,buttons);
			}
			public void ShowContextMenu()
			{
				// build the context menu
				ContextMenuStrip menu = new ContextMenuStrip();
				BuildContextMenu(menu);
				// Nodes that add no items show no menu and never call BeginUpdate.
				if (menu.Items.Count > 0)
				{
					// block tree updating while the menu is open
					Tree.BeginUpdate();
					menu.Closed += menu_Closed;

					// show the menu
					menu.Show(Control.MousePosition);
				}
			}
			private void menu_Closed(object sender,ToolStripDropDownClosedEventArgs e)
			{
				// allow the tree to update again
				Tree.EndUpdate();
			}

			#region HexDump
			protected string HexDump(byte[] bytes,int bytesPerLine)
			{
				// A null array gives a marker string instead of an empty dump; an empty array
				// yields an empty string.
				if (bytes == null) return "<null>";
				int bytesLength = bytes.Length;

				char[] hexChars = "0123456789ABCDEF".ToCharArray();

				int firstHexColumn =  8   // 8 characters for the address
									+ 3;  // 3 spaces

				// With 16 bytes per line: 11 + 48 + 1 + 2 = 62, so the ASCII column starts at 62
				// and a line is 62 + 16 + 2 = 80 characters.
				int firstCharColumn = firstHexColumn
									+ bytesPerLine * 3       // - 2 digit for the hexadecimal value and 1 space
						   +  (bytesPerLine - 1) / 8 // - 1 extra space every 8 characters from the 9th
						   + 2;                      // - 2 extra spaces

				int lineLength = firstCharColumn
							   + bytesPerLine           // - characters to show the ascii value
							   + Environment.NewLine.Length; // Carriage return and line feed (should normally be 2)

				// Every line is cut from this one template, so positions not overwritten keep
				// their spaces and the trailing newline is never touched.
				char[] line = (new string(' ',lineLength - 2) + Environment.NewLine).ToCharArray();
				// Rounds up so a partial last line is counted; 10240 bytes at 16 per line gives
				// 640 lines.
				int expectedLines = (bytesLength + bytesPerLine - 1) / bytesPerLine;
				StringBuilder result = new StringBuilder(expectedLines * lineLength);

				for (int i = 0;i < bytesLength;i += bytesPerLine)
				{
					// The offset fills eight hex digits by taking 4 bits at a time, so any
					// non-negative int offset fits the address field.
					line[0] = hexChars[(i >> 28) & 0xF];
					line[1] = hexChars[(i >> 24) & 0xF];
					line[2] = hexChars[(i >> 20) & 0xF];
					line[3] = hexChars[(i >> 16) & 0xF];
					line[4] = hexChars[(i >> 12) & 0xF];
					line[5] = hexChars[(i >>  8) & 0xF];
					line[6] = hexChars[(i >>  4) & 0xF];
					line[7] = hexChars[(i >>  0) & 0xF];

					int hexColumn = firstHexColumn;
					int charColumn = firstCharColumn;

					for (int j = 0;j < bytesPerLine;j++)
					{
						// One extra gap is added before byte 8, 16 and so on, matching the
						// (bytesPerLine - 1) / 8 extra columns reserved above.
						if (j > 0 && (j & 7) == 0) hexColumn++;
						// On the last, partial line the remaining cells are blanked, because the
						// shared template still holds bytes from the previous line.
						if (i + j >= bytesLength)
						{
							line[hexColumn]   = ' ';
							line[hexColumn+1] = ' ';
							line[charColumn]  = ' ';
						}
						else
						{
							byte b = bytes[i + j];
							line[hexColumn]   = hexChars[(b >> 4) & 0xF];
							line[hexColumn+1] = hexChars[(b >> 0) & 0xF];
							// Control bytes below 32 are shown as a dot so they cannot break the
							// text layout; every other byte is cast straight to a char.
							line[charColumn]  = (b < 32 ? '·' : (char)b);
						}
						hexColumn += 3;
						charColumn++;
					}
					result.Append(line);
				}
				return result.ToString();
			}
			#endregion
		#endregion //Methods
		}

		private class DataRecordTreeNode : DataTreeNode
		{
		#region Properties
			public DataRecord Record { get; private set; }
			public override DataRecordType RecordType { get { return (Record == null) ? DataRecordType.None : Record.RecordType; } }
			public override bool CanAddChildren { get { return RecordType == DataRecordType.Folder; } }
		#endregion //Properties
		#region CTs
			public DataRecordTreeNode(string text,DataRecord record)
				: base(text)
			{
				Record = record;
			}
		#endregion //CTs
		#region Methods
			public override string GetDataString()
			{
				int numStreams = (Record.AltStreams != null) ? Record.AltStreams.Count : 0;
				if (Record.IsFolder)
				{
					return String.Format("Folder:\nName: \"{0}\"\nID: {1}\nSize: {2}\nLocation: {3}\nStreams: {4}",
										 Record.Name,Record.RecordID,Record.RecordSize,Record.RecordLocation,numStreams);
				}
				else
				{
					bool isShortcut = Record.IsShortcut(GetParentFolder());
					return String.Format("File: \nName\"{0}\"\nID: {1}\nShortCut: {2}\nSize: {3}\nLocation: {4}\nStreams: {5}",
										 Record.Name,Record.RecordID,(isShortcut ? "Yes" : "No"),Record.RecordSize,Record.RecordLocation,numStreams);
				}
			}
			public override void OnDrop(DvTreeNode onNode)
			{
				// The base drop must run first, because the parent and previous sibling are read
				// from the node's new position in the tree.
				base.OnDrop(onNode);

				DataFolder parent = GetParentFolder();
				if (parent == null)
					return;
				// Only a change of parent needs MoveTo; a drop within the same folder only
				// reorders.
				if (Record.FirstParent != parent)
					Record.MoveTo(parent);
				// A null previous record means the record is placed first in the folder.
				parent.SetOrderOf(Record,GetPrevRecord());
			}
			/// <summary>
			/// Only folders get statistics; for a plain record the contents pane stays empty.
			/// </summary>
			protected void CalcStats(Stats stats)
			{
				if (!Record.IsFolder)
					return;
				CalcStats(Record as DataFolder,stats);
			}
			private void CalcStats(DataFolder parentFolder,Stats stats)
			{
				foreach (DataRecord record in parentFolder)
				{
					stats.NumRecords++;
					stats.TotRecordSize += record.RecordSize;

					var streams = record.AltStreams;
					// Object type 1030 counts as a page: stream 0 is added to its size and stream
					// 1 to the thumbnail total.
					if (record.ObjectTypeID == 1030)
					{
						stats.NumPages++;
						stats.TotPageSize += record.RecordSize;
						if (streams != null)
						{
							if (streams.Count > 0)
								stats.TotPageSize += streams[0].RecordSize;
							if (streams.Count > 1)
								stats.TotPageThumbnailSize += streams[1].RecordSize;
						}
					}
					else
					if (record.ObjectTypeID == 1032)
					{
						stats.NumMacros++;
						stats.TotMacroSize += record.RecordSize;
						if (streams != null && streams.Count > 0)
							stats.TotMacroSize += streams[0].RecordSize;
					}
					// All streams are also counted in the stream totals, so page and macro streams
					// are counted twice across the figures.
					if (streams != null && streams.Count > 0)
					{
						foreach (DataRecord.AltStream stream in streams)
						{
							stats.NumStreams++;
							stats.TotStreamSize += stream.RecordSize;
						}
					}
					// Recursion covers the whole subtree; the folder itself is not counted, only
					// its contents.
					if (record.IsFolder)
						CalcStats(record as DataFolder,stats);
				}
			}
			public override string GetContentsString()
			{
				Stats stats = new Stats();
				CalcStats(stats);

				StringBuilder text = new StringBuilder(1024);
				text.AppendFormat("NumRecords: {0}\r\n"           ,stats.NumRecords);
				text.AppendFormat("TotRecordSize: {0}\r\n"        ,stats.TotRecordSize);
				text.AppendFormat("NumStreams: {0}\r\n"           ,stats.NumStreams);
				text.AppendFormat("TotStreamSize: {0}\r\n"        ,stats.TotStreamSize);
				text.AppendFormat("NumPages: {0}\r\n"             ,stats.NumPages);
				text.AppendFormat("TotPageSize: {0}\r\n"          ,stats.TotPageSize);
				text.AppendFormat("TotPageThumbnailSize: {0}\r\n" ,stats.TotPageThumbnailSize);
				text.AppendFormat("NumMacros: {0}\r\n"            ,stats.NumMacros);
				text.AppendFormat("TotMacroSize: {0}\r\n"         ,stats.TotMacroSize);
				return text.ToString();
			}

			protected class Stats
			{
				/// <summary>
				/// The totals are int, so sums above int.MaxValue wrap around without any error.
				/// </summary>
				public int NumRecords,TotRecordSize;
				public int NumStreams,TotStreamSize;
				public int NumPages,TotPageSize,TotPageThumbnailSize;
				public int NumMacros,TotMacroSize;
			}
		#endregion //Methods
		}

		private class DataStreamFolderTreeNode : DataTreeNode
		{
		#region Properties
			public override bool CanAddChildren { get { return true; } }
		#endregion //Properties
		#region CTs
			public DataStreamFolderTreeNode(string text)
				: base(text)
			{
			}
		#endregion //CTs
		#region DXDRag N Drop Methods
			public override bool CanDrag() { return false; }
			/// <summary>
			/// Only stream nodes may be dropped into a stream folder; the cast assumes every
			/// dragged node is a DataTreeNode.
			/// </summary>
			public override bool CanAcceptDrop(PelteMex.WinControls.DvTreeNode dropNode,PelteMex.WinControls.DvTreeNode onNode,PelteMex.WinControls.DvTreeView.SelectionEdge dropEdge) { return ((DataTreeNode)dropNode).RecordType == DataManager.DataRecordType.Stream; }
		#endregion //DXDRag N Drop Methods
		}

		private class DataStreamTreeNode : DataTreeNode
		{
		#region Properties
			public DataManager.DataRecord.AltStream Stream { get; private set; }
			public override DataManager.DataRecordType RecordType { get { return DataManager.DataRecordType.Stream; } }
			public override bool CanAddChildren { get { return false; } }
		#endregion //Properties
		#region CTs
			public DataStreamTreeNode(string text,DataManager.DataRecord.AltStream stream)
				: base(text)
			{
				Stream = stream;
			}
		#endregion //CTs
		#region Methods
			public override string GetDataString()
			{
				int numStreams = (Stream.AltStreams != null) ? Stream.AltStreams.Count : 0;
				return String.Format("Stream: \nID: {0}\nSize: {1}\nLocation: {2}\nData Length: {3}\nData Location: {4}\nStreams: {5}",
									 Stream.RecordID,Stream.RecordSize,Stream.RecordLocation,Stream.DataLength,Stream.DataLocation,numStreams);
			}
			public override string GetContentsString()
			{
				string rtrn = null;
				// rtrn stays null if Load never calls the delegate, which leaves the contents pane
				// blank.
				Stream.Load(delegate(BinaryReader reader,object tag)
														{
															int length = (int)reader.BaseStream.Length;
															// The preview is capped at 10240 bytes, 640 hex
															// lines, so large streams do not flood the text box.
															if (length > 10240) length = 10240;
															byte[] bytes = reader.ReadBytes(length);
															rtrn = HexDump(bytes,16);
															return true;
														},null);
				return rtrn;
			}
			protected override void BuildContextMenu(ContextMenuStrip menu)
			{
				menu.Items.Add("Save to File...",null,SaveToFile_Click);
			}
			protected void SaveToFile_Click(object sender,EventArgs e)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.RestoreDirectory = true;
				dialog.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.All);
				dialog.OverwritePrompt = true;
					if (dialog.ShowDialog() != DialogResult.OK)
						return;

				StreamWriter writer = new StreamWriter(dialog.FileName,false/*Append*/,new UTF8Encoding(false));
				Stream.Load(delegate(BinaryReader reader,object tag)
															{
																// Copies from the reader's current position to the
																// end, writing raw bytes through BaseStream so the
																// UTF8 writer adds no encoding.
																int length = (int)(reader.BaseStream.Length - reader.BaseStream.Position);
																int bytesRead = 0;
																byte[] bytes = reader.ReadBytes(length);
																writer.BaseStream.Write(bytes,bytesRead,length);
																writer.Flush();
																return true;
															},null);
				writer.Close();
			}
		#endregion //Methods
		}
	}
}
