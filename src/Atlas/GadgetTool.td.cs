/*
 * Edits and deletes gadget files from list items and maps list items back to cache data. Both
 * gadget operations act only on items whose tag is a SearchResult holding a ProjectCacheRecord.
 * They update the visible list in place and set _refreshCacheOnNav, so the cache is rebuilt on the
 * next PopulateItemList. FolderOf walks the folder tree, checking a folder's files before its
 * subfolders, and returns the first folder directly holding a record with the same Name.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.LWData;
using PelteMex.WinControls;
using PelteMex.Core;
using DataManager;
using ProjectSys;

namespace PelteMex.Atlas
{
    public partial class GadgetTool : UserControl, IDesignToolProvider
    {
        #region UI

        #region Gadget Handling

        protected void EditGadget(DvListViewItem item)
        {
            if (item == null)
            {
                return;
            }

            ProjectCacheRecord gadgetFile = RecordFromItem(item);
            if (gadgetFile == null)
            {
                return;
            }

            // Edit the gadget
            Image gadgetIcon;
            // When this returns false, the item and the refresh flag are left untouched.
            if (!_atlas.EditGadget(gadgetFile, out gadgetIcon))
            {
                return;
            }

            if (gadgetIcon != null)
            {
                // Resize icon to the proper target size
                Size imgSize = _searchResultList.ListView.LargeImageList.ImageSize;
                // The icon is fitted to the list's image size, keeping its aspect ratio and
                // padding the rest. The new image is appended, not swapped in, so the image list
                // grows with each edit.
                Bitmap smallIcon = Common.ResizeImage(gadgetIcon,
                    imgSize.Width, imgSize.Height,
                    ImgSizeFlags.KeepAspectRatio | ImgSizeFlags.Pad);

                // Update the image list
                int imgIndex = _searchResultList.ListView.LargeImageList.Images.Add(smallIcon);
                item.ImageIndex = imgIndex;
            }

            // Update the item name
            item.SubItems[0].Text = gadgetFile.PropertyList[ContentPropertyList.Type.Title];

            // Reload on next navigation
            _refreshCacheOnNav = true;
        }

        protected void DeleteGadget(DvListViewItem item)
        {
            if (item == null)
            {
                return;
            }

            ProjectCacheRecord gadgetFile = RecordFromItem(item);
            if (gadgetFile == null)
            {
                return;
            }

            // Verify with the user
            if (MessageBox.Show("Are you sure you want to " +
                "delete the selected gadget?", "Delete Gadget?",
                MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
            {
                return;
            }

            // Try and delete the file
            if (File.Exists(gadgetFile.Name))
            {
                try
                {
                    File.Delete(gadgetFile.Name);
                }
                catch
                {
                    return;
                }

                // Remove from list, refresh cache and
                // pick an appropriate tool
                _searchResultList.ListView.Items.Remove(item);
                _refreshCacheOnNav = true;
                _atlas.SetDefaultTool();
            }
        }

        #endregion

        #region Helper Methods

        protected ProjectCacheRecord RecordFromItem(DvListViewItem item)
        {
            if (item == null)
            {
                return null;
            }

            SearchResult result = item.Tag as SearchResult;
            if (result != null)
            {
                return result.ResultObject as ProjectCacheRecord;
            }

            return null;
        }

        protected DataFolder FolderOf(ProjectCacheRecord gadgetToFind, 
            DataFolder rootFolder)
        {
            if ((gadgetToFind == null) || (rootFolder == null))
            {
                return null;
            }

            // Check gadgets
            foreach (DataRecord record in rootFolder.FileCollection)
            {
                ProjectCacheRecord item = record as ProjectCacheRecord;
                if ((item != null) &&
                   (string.Compare(item.Name, gadgetToFind.Name) == 0))
                {
                    return rootFolder;
                }
            }

            // Recursively check sub-folders
            foreach (DataFolder folder in rootFolder.FolderCollection)
            {
                // The first match in any subfolder, in collection order, ends the search.
                DataFolder subRes = FolderOf(gadgetToFind, folder);
                if (subRes != null)
                {
                    return subRes;
                }
            }

            return null;
        }

        protected SearchResult GetSearchItem(DvListViewItem item)
        {
            if (item == null)
            {
                return null;
            }

            // Null when the tag is not a SearchResult.
            return item.Tag as SearchResult;
        }

        #endregion
        #endregion
    }
}
