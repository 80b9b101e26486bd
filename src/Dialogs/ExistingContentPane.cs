/*
 * Pane for picking an existing content file. The text box holds the path and refuses keys that the
 * path validator rejects; Browse fills it from an open file dialog filtered to switch
 * configuration files and starting in the atlas's classic content folder. FileChanged is raised
 * when the dialog closes, whether or not a file was chosen.
 */
using System;
using System.Windows.Forms;
using PelteMex.Atlas;
using PelteMex.Core;

namespace PelteMex.Dialogs
{
    public partial class ExistingContentPane : UserControl
    {
        private PelteMex.Atlas.Atlas _atlas;
        public string FileName
        {
            get { return _fileTB.Text; }
        }

        public event EventHandler FileChanged;

        /// <summary>
        /// Leaves the atlas unset and creates no controls; callers outside the class have to use
        /// the atlas constructor.
        /// </summary>
        private ExistingContentPane()
        {
        }

        public ExistingContentPane(PelteMex.Atlas.Atlas atlas)
        {
            _atlas = atlas;
            InitializeComponent();
        }

        public void GetFile()
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.RestoreDirectory = true;
            fileDlg.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.SwitchConfiguration);
            fileDlg.InitialDirectory = _atlas.AppStrings[AtlasMessageIds.PathClassicContentFiles];
            if (fileDlg.ShowDialog() != DialogResult.OK)
            {
                if (FileChanged != null)
                    FileChanged(this, new EventArgs());
                return;
            }

            _fileTB.Text = fileDlg.FileName;
            _fileTB.Select(_fileTB.Text.Length, 0);
            _fileTB.Focus();
            if (FileChanged != null)
                FileChanged(this, new EventArgs());
        }

        private void _browseBtn_Click(object sender, EventArgs e)
        {
            GetFile();
        }

        private void _fileTB_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A rejected key is marked handled, so it never reaches the text box.
            if (!NameValidator.KeyPressValid(NameValidator.Type.Path, e.KeyChar))
                e.Handled = true;
        }
    }
}
