/*
 * Collects a product id, product URL and SKU GUID for the project held by an MpsManager, then
 * writes them into that project. The constructor fills the fields from the manager, and
 * _okBtn_Click checks them and closes the dialog only when all three are valid. Publish(atlas) is
 * meant to run after that and passes the checked values to the static Publish. That method stamps
 * the owner, saves the root project and may add a root project record. The path-based overload
 * does the same work without the dialog and copies the file to the market-project extension.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PelteMex.Atlas;
using DataManager;
using ProjectSys;
using PelteMex.Core;


namespace PelteMex.DesignerCore.Dialogs
{
    public partial class PublishStandalone : Form
    {
        private MpsManager _projectMngr;
        /// <summary>
        /// Set by the constructor and overwritten by _okBtn_Click. Publish(atlas) reads it along
        /// with _productSku, which stays Guid.Empty until OK succeeds.
        /// </summary>
        private int _prodId;
        private Guid _productSku;

        public PublishStandalone(MpsManager projectMngr)
        {
            InitializeComponent();
            _projectMngr = projectMngr;

            _prodId = _projectMngr.ProductId;
            // A zero or negative stored id leaves the box empty, so the user has to type one.
            if (_prodId > 0)
                ProductId_TextBox.Text = _prodId.ToString();

            ProductUrl_TextBox.Text = _projectMngr.ProductUrl;
            SKU_textBox.Text = _projectMngr.ProjectSku;
        }

        private void _okBtn_Click(object sender, EventArgs e)
        {
            ProductId_TextBox.Text = ProductId_TextBox.Text.Trim();
            if (string.IsNullOrEmpty(ProductId_TextBox.Text))
            {
                MessageBox.Show("Error: Product Id is a required field.", "Missing Data");
                return;
            }

            // TryParse writes _prodId even when it fails, so rejected text leaves it at 0.
            if (Int32.TryParse(ProductId_TextBox.Text, out _prodId) == false)
            {
                MessageBox.Show("Product Id must be a valid integer.", "Error");
                return;
            }

            if (_prodId <= 0)
            {
                MessageBox.Show("Product Id must be greater than zero.", "Error");
                return;
            }

            ProductUrl_TextBox.Text = ProductUrl_TextBox.Text.Trim();
            if (string.IsNullOrEmpty(ProductUrl_TextBox.Text))
            {
                MessageBox.Show("Error: Product Url is a required field.", "Missing Data");
                return;
            }

            SKU_textBox.Text = SKU_textBox.Text.Trim();
            if (string.IsNullOrEmpty(SKU_textBox.Text))
            {
                MessageBox.Show("Error: SKU is a required field.", "Missing Data");
                return;
            }
            else
            {
                try
                {
                    // The Guid constructor throws on text that is not a GUID. The catch shows the
                    // message and leaves DialogResult unset, so the dialog stays open.
                    _productSku = new Guid(SKU_textBox.Text);
                    DialogResult = DialogResult.OK;
                }
                catch (Exception exx)
                {
                    MessageBox.Show("Error creating GUID: " + exx.Message, "Error");
                }
            }
        }
        public void Publish(PelteMex.Atlas.Atlas atlas)
        {
            Publish(_projectMngr, _prodId, ProductUrl_TextBox.Text, _productSku);

            // If the project file's extension differs from the market-project default, a copy is
            // saved under the same name with that extension.
            string ext = FileExtensionManager.GetFileInfo(FileType.MarketProject).DefaultExtension;
            string newPubPath = Path.ChangeExtension(_projectMngr.FileName, ext);
            if (newPubPath != _projectMngr.FileName)
            {
                atlas.SaveProjectAs(false, newPubPath);
            }
        }
        public static bool Publish(MpsManager projectMngr, int prodId, string prodUrl, Guid prodGuid)
        {
            // The owner stamp and the product fields change only the manager, and the Save on the
            // next lines writes them.
            projectMngr.StampProjectOwner(PelteMex.Atlas.Atlas.PelteMexOwnerGuid, prodGuid);
            projectMngr.ProductId = prodId;
            projectMngr.ProductUrl = prodUrl;
            projectMngr.RootProject.Save();

            CreateDummyFirstProject(projectMngr);
            return true;
        }
        public static bool Publish(string path, int? prodId, string prodUrl, Guid? prodGuid)
        {
            MpsManager projectMngr = new MpsManager();
            if (projectMngr.Open(path) == false)
                return false;

            // A null or negative id falls back to the stored one. Zero is passed through as it is.
            if (prodId == null || prodId < 0)
                prodId = projectMngr.ProductId;
            if (string.IsNullOrEmpty(prodUrl))
                prodUrl = projectMngr.ProductUrl;
            if (prodGuid == null)
                prodGuid = new Guid(projectMngr.ProjectSku);

            bool retval = Publish(projectMngr, prodId.Value, prodUrl, prodGuid.Value);
            projectMngr.Close();
            if (!retval)
                return false;

            string ext = FileExtensionManager.GetFileInfo(FileType.MarketProject).DefaultExtension;
            string newPubPath = Path.ChangeExtension(projectMngr.FileName, ext);
            // The opened file is copied over any existing target. A failed copy returns false even
            // though the project has already been saved.
            if (newPubPath != projectMngr.FileName)
                try
                {
                    File.Copy(path, newPubPath, true);
                }
                catch { return false; }

            return true;
        }
        private static void CreateDummyFirstProject(MpsManager projectMngr)
        {
            DataFolder root = projectMngr.RootFolder;
            int count = 0;
            // Counts the root folder records whose type is Project. A new MpsRootProject is
            // inserted only when exactly one is found, for example one project and two other
            // records.
            foreach (DataRecord rec in root)
            {
                if (rec.ObjectTypeID == (int)PelteMex.Atlas.Atlas.MPS_ProjectTypes.Project)
                    count++;
            }

            if (count == 1)
            {
                MpsProject rootProject = new MpsRootProject();
                root.Insert(rootProject, null);
            }
        }

        /// <summary>
        /// Closing is handled by the button's DialogResult.Cancel, which is set in
        /// InitializeComponent.
        /// </summary>
        private void _cancelBtn_Click(object sender, EventArgs e)
        {
        }
    }
}
