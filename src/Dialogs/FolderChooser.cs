/*
 * Dialog that shows the category tag hierarchy as a tree with check boxes and hands back the
 * chosen tags as TagCore objects. The constructor builds the whole tree once, recursively, from
 * the children of the category tag class's root tag. Each node's Tag holds its TagCore and uses
 * the one image chosen by search type. Search passes the typed text to a SearchHelper and selects
 * the first tag result that has a node in the tree. After the dialog closes, callers read
 * SelectedTagCore or call GetCheckedTagCoreList.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.Interfaces;
using Charity;
using PelteMex.LWData;
using SearchEntry = PelteMex.LWData.SearchEntry;
using SearchResult = PelteMex.LWData.SearchResult;
using SearchResultType = PelteMex.LWData.SearchResultType;

namespace PelteMex.Dialogs
{
    public partial class FolderChooser : Form
    {

        #region members

        /// <summary>
        /// Built in the constructor for the same search type that picks the title and icon.
        /// </summary>
        private SearchHelper _searchHelper = null;
        private SearchType _searchType;

        #endregion

        #region Props
        public bool UseCheckBoxes
        {
            get { return _folderTreeView.CheckBoxes; }
            set { _folderTreeView.CheckBoxes = value; }
        }
        public Charity.TagCore SelectedTagCore
        {
            get
            {
                if (_folderTreeView.SelectedNode == null)
                    return null;

                // Every node's Tag is set to a TagCore in AddChildren, so this cast holds for any
                // node built here.
                return (Charity.TagCore)_folderTreeView.SelectedNode.Tag;
            }
        }

        #endregion

        #region Construction

        public FolderChooser(SearchType searchType)
        {
            InitializeComponent();
            // Replaces the designer's 24-bit 16×16 image list settings before the icon is added;
            // the single image at index 0 is used for every node.
            _folderTreeView.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            _folderTreeView.ImageList.ImageSize = new Size(20, 20);
            _searchType = searchType;
            // Page searches get the folder title and icon, and any other type gets the category
            // ones; in both cases the tree is built from the category tags.
            if (_searchType == SearchType.Page)
            {
                this.Text = "Choose Folders";
                _folderTreeView.ImageList.Images.Add(PelteMex.DesignerCore.Properties.Resources.Folder32);
            }
            else
            {
                this.Text = "Choose Categories";
                _folderTreeView.ImageList.Images.Add(PelteMex.DesignerCore.Properties.Resources.Catagory32);
            }
            _searchHelper = new SearchHelper(searchType);
            PopulateTagTree();
        }

        #endregion

        public void SetFormTitle(string title)
        {
            Text = title;
        }

        /// <summary>
        /// Hide the search items. Typically you don't want to hide the search if the 
        /// dialog is titled "Choose Folders".
        /// </summary>
        public void HideSearch()
        {
            label1.Enabled = false;
            label1.Hide();
            _searchTextBox.Enabled = false;
            _searchTextBox.Hide();
            _searchButton.Enabled = false;
            _searchButton.Hide();
        }

        public void ShowSearch()
        {
            label1.Enabled = true;
            label1.Show();
            _searchTextBox.Enabled = true;
            _searchTextBox.Show();
            _searchButton.Enabled = true;
            _searchButton.Show();
        }

        private void _searchButton_Click(object sender, EventArgs e)
        {
            string inputString = _searchTextBox.Text;
            if (string.IsNullOrEmpty(inputString))
                return;
            
            this.Cursor = Cursors.WaitCursor;

            SearchEntry searchEntry = new SearchEntry(inputString, false, true);

            // The helper is given the match, score and compare delegates; the loop below takes the
            // results in the order they are returned.
            List<SearchResult> searchResultList = _searchHelper.GetSearchMatches(searchEntry,
                SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults);

            if (searchResultList != null && searchResultList.Count > 0)
            {
                // find first result of the type we wanted that is a tag
                foreach (SearchResult result in searchResultList)
                {
                    // Non-tag results, and tags that have no node in the tree, are skipped. The
                    // loop stops at the first tag it finds, and if none is found the selection
                    // stays as it was.
                    if (result.ResultType == SearchResultType.Tag)
                    {
                        // find this node in the tree and select it - not worrying about expanding the tree here
                        TreeNode node = this.FindNodeByTag(this._folderTreeView.Nodes, result.ResultObject as TagCore);
                        if (node != null)
                        {
                            this._folderTreeView.SelectedNode = node;
                            this._folderTreeView.Focus();
                            break;
                        }
                    }
                }
            }
            this.Cursor = Cursors.Default;
        }

        private TreeNode FindNodeByTag(TreeNodeCollection nodeCollection, TagCore tagCore)
        {
            if (nodeCollection == null)
                return null;

            foreach (TreeNode node in nodeCollection)
            {
                // Tags are compared by reference. A node at the current level is checked before
                // its descendants are searched, so the search is depth first in node order.
                if (tagCore == node.Tag as TagCore)
                    return node;

                else
                {
                    TreeNode foundNode = FindNodeByTag(node.Nodes, tagCore);
                    if (foundNode != null)
                        return foundNode;
                }
            }
            return null;
        }

        private void AddChildren(TreeNode parentNode, TagCore parentTagCore)
        {
            // Recursion stops at tags that have no children.
            if (parentTagCore.ChildCount == 0)
                return;

            foreach (TagCore childTagCore in parentTagCore.ChildList)
            {
                // The name is taken in the current language, with the default language passed as a
                // second choice; the same text is used as the node's key and its label.
                string tagName = childTagCore.GetFullName(
                    CultureBoss.CurrentLanguage.ISOName, CultureBoss.DefaultLanguage.ISOName);
                
                TreeNode childNode = null;
                // A null parent adds top-level nodes; that is how PopulateTagTree starts from the
                // root tag without adding a node for the root itself.
                if (parentNode == null)
                {
                    childNode = _folderTreeView.Nodes.Add(tagName, tagName, 0);
                }
                else
                {
                    childNode = parentNode.Nodes.Add(tagName, tagName, 0);
                }
                childNode.SelectedImageIndex = 0;
                childNode.Tag = childTagCore;

                AddChildren(childNode, childTagCore);
            }
        }

        private void PopulateTagTree()
        {
            _folderTreeView.Nodes.Clear();
            // Updates are suspended while the tree is filled, so the control redraws once at
            // EndUpdate.
            _folderTreeView.BeginUpdate();

            Charity.TagClass tagClass = Charity.TagBoss.Instance.CategoryTagClass;

            AddChildren(null, tagClass.TagCore);

            _folderTreeView.EndUpdate();
        }

        /// <summary>
        /// Walks the whole tree with each parent before its children, so the list is in tree order
        /// and is empty when nothing is checked; a child is included by its own check state,
        /// whatever its parent's state is.
        /// </summary>
        public List<TagCore> GetCheckedTagCoreList()
        {
            List<TagCore> tagCoreList = new List<TagCore>();
            this.UpdateCheckedTagCoreList(this._folderTreeView.Nodes, tagCoreList);
            return tagCoreList;
        }

        private void UpdateCheckedTagCoreList(TreeNodeCollection nodeCollection, List<TagCore> tagCoreList)
        {
            foreach (TreeNode node in nodeCollection)
            {
                if (node.Checked)
                    tagCoreList.Add((TagCore)node.Tag);

                UpdateCheckedTagCoreList(node.Nodes, tagCoreList);
            }
        }
    }
}
