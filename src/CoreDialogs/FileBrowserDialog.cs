using System;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Interfaces;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// The system's file browser: picks a file to open or to save, several files, or a folder,
	/// through the Windows file dialogs.
	/// </summary>
	public class FileBrowserDialog : IFileBrowserDialog
	{
		private CommonDialog _dialog;
		private FileExtInfo[] _filterList;
		private string[] _current;

		public void InitializeDialog(FilePickerOperation op, string startDir, FileExtInfo[] filterList, string startFile, string title)
		{
			_filterList = filterList ?? new FileExtInfo[0];
			if (op == FilePickerOperation.OpenDir)
			{
				_dialog = new FolderBrowserDialog() { SelectedPath = startDir, Description = title };
				return;
			}

			FileDialog dialog = op == FilePickerOperation.SaveFile ? new SaveFileDialog() :
				new OpenFileDialog() { Multiselect = op == FilePickerOperation.OpenMultiple };
			dialog.InitialDirectory = startDir;
			dialog.FileName = startFile;
			dialog.Title = title;
			dialog.Filter = String.Join("|", Array.ConvertAll(_filterList, info => info.DialogFilter));
			_dialog = dialog;
		}

		public DialogReturn ShowDlg()
		{
			DialogResult result = _dialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				FolderBrowserDialog folder = _dialog as FolderBrowserDialog;
				_current = folder != null ? new string[] { folder.SelectedPath } : ((FileDialog)_dialog).FileNames;
			}
			// The cast maps by numeric value, as WindowsDialogFormWrapper's does.
			return (DialogReturn)result;
		}

		/// <summary>
		/// The paths picked, null until the dialog is closed with OK.
		/// </summary>
		public string[] Current
		{
			get { return _current; }
		}

		/// <summary>
		/// The file type chosen in the dialog's filter list; null for a folder or no types.
		/// </summary>
		public FileExtInfo Filter
		{
			get
			{
				FileDialog dialog = _dialog as FileDialog;
				if (dialog == null || _filterList.Length == 0)
					return null;
				return _filterList[Math.Min(Math.Max(dialog.FilterIndex, 1), _filterList.Length) - 1];
			}
		}

		public ProductType AppliesToProductType
		{
			get { return ProductType.Atlas; }
		}

		public void Dispose()
		{
			if (_dialog != null)
				_dialog.Dispose();
		}
	}
}
