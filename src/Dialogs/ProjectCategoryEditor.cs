/*
 * Lets the user type a category and sub-category or pick them from the project cache's folders.
 * Initialize must run before the form is shown. It stores the cache and lists the top folders.
 * Setting the category text then fires the text-changed handler, which lists that category's
 * sub-folders and enables OK only for a non-blank category. The OK handler refuses names holding
 * the path separator, and both properties hand back trimmed text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DataManager;
using PelteMex.LWData;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Dialog that picks or types a category and an optional sub-category for a project. The
	/// choices offered are the category folders of the project cache; the caller reads Category
	/// and SubCategory after an OK result.
	/// </summary>
	public class ProjectCategoryEditor : Form
	{
		/// <summary>
		/// Null until Initialize runs; while it is null CategoryFolders yields nothing, so both
		/// lists stay empty.
		/// </summary>
		private ProjectCache _projectCache;

		private Label _categoryLabel;
		private Label _subCategoryLabel;
		private ComboBox _categoryCombo;
		private ComboBox _subCategoryCombo;
		private Button _okButton;
		private Button _cancelButton;

		public string Category { get { return _categoryCombo.Text.Trim(); } }

		public string SubCategory { get { return _subCategoryCombo.Text.Trim(); } }

		public ProjectCategoryEditor()
		{
			InitializeComponent();
		}

		public void Initialize(string category, string subCategory, ProjectCache projectCache, string title)
		{
			_projectCache = projectCache;
			Text = title;
			_categoryCombo.Items.Clear();
			foreach (DataFolder folder in CategoryFolders(null))
				_categoryCombo.Items.Add(folder.Name);
			// Assigned after the list is filled so that the change event finds the cache and
			// builds the sub-category list; a null category becomes empty, which leaves OK
			// disabled.
			_categoryCombo.Text = category ?? "";
			_subCategoryCombo.Text = subCategory ?? "";
		}

		/// <summary>
		/// The sub-folders of a category folder of the cache, or the top categories for a null
		/// name; none without a cache or for an unknown category.
		/// </summary>
		private System.Collections.Generic.IEnumerable<DataFolder> CategoryFolders(string category)
		{
			DataFolder folder = _projectCache != null ? _projectCache.RootFolder : null;
			if (folder != null && category != null)
				folder = folder.GetFolder(category);
			return folder != null ? folder.FolderCollection : new DataFolder[0];
		}

		private void _categoryCombo_TextChanged(object sender, EventArgs e)
		{
			// The typed sub-category is saved and put back so that rebuilding its list never loses
			// what the user entered.
			string sub = _subCategoryCombo.Text;
			_subCategoryCombo.Items.Clear();
			if (Category.Length > 0)
			{
				foreach (DataFolder folder in CategoryFolders(Category))
					_subCategoryCombo.Items.Add(folder.Name);
			}
			_subCategoryCombo.Text = sub;
			_okButton.Enabled = Category.Length > 0;
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			// The category and sub-category are stored as one path, so neither may hold the
			// path separator.
			if (Category.IndexOf(System.IO.Path.DirectorySeparatorChar) >= 0 ||
				SubCategory.IndexOf(System.IO.Path.DirectorySeparatorChar) >= 0)
			{
				MessageBox.Show("A category name cannot contain " + System.IO.Path.DirectorySeparatorChar + ".", "Invalid Category");
				// Overrides the OK button's own result so the form stays open; on Windows, where
				// the separator is a backslash, a category such as a\b is refused this way.
				DialogResult = DialogResult.None;
			}
		}

		private void InitializeComponent()
		{
			_categoryLabel = new Label();
			_subCategoryLabel = new Label();
			_categoryCombo = new ComboBox();
			_subCategoryCombo = new ComboBox();
			_okButton = new Button();
			_cancelButton = new Button();
			SuspendLayout();
			_categoryCombo.Name = "_categoryCombo";
			_subCategoryCombo.Name = "_subCategoryCombo";
			_okButton.Name = "_okButton";
			_cancelButton.Name = "_cancelButton";

			_categoryLabel.Text = "Category:";
			_categoryLabel.Location = new Point(12, 15);
			_categoryLabel.Size = new Size(90, 20);
			_categoryCombo.Location = new Point(105, 12);
			_categoryCombo.Size = new Size(200, 21);
			_categoryCombo.TextChanged += new EventHandler(_categoryCombo_TextChanged);

			_subCategoryLabel.Text = "Sub-category:";
			_subCategoryLabel.Location = new Point(12, 45);
			_subCategoryLabel.Size = new Size(90, 20);
			_subCategoryCombo.Location = new Point(105, 42);
			_subCategoryCombo.Size = new Size(200, 21);

			_okButton.Text = "OK";
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Enabled = false;
			_okButton.Location = new Point(149, 80);
			_okButton.Size = new Size(75, 23);
			_okButton.Click += new EventHandler(_okButton_Click);

			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Location = new Point(230, 80);
			_cancelButton.Size = new Size(75, 23);

			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			ClientSize = new Size(317, 115);
			Controls.AddRange(new Control[] { _categoryLabel, _categoryCombo, _subCategoryLabel, _subCategoryCombo, _okButton, _cancelButton });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}
}
