/*
 * Lets the user turn symbol libraries on or off. The constructor shows one checkbox row per
 * distinct composite name across all libraries from GetLibraryList(true). A row is checked when
 * the saved settings lack that name or map it to true, and unchecked rows are shown in gray. Rows
 * can be reordered by drag and drop or by the Up and Down buttons, which the designer hides. OK
 * writes every row's name and checked state to UpdateLibrarySettings; Cancel closes without
 * saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Charity;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
	public class SymbolLibrarySettings : Form
	{
		/// <summary>
		/// Stays false until the list is first clicked, so only check changes made after that also
		/// move the selection.
		/// </summary>
		bool _inUse;
        private IContainer components;
        private Button okButton;
        private Button cancelButton;
        private Label label2;
        private ListView libraryListView;
        private Button libraryUpButton;
        private Button libraryDownButton;
        private ColumnHeader dummyColumnHeader;
        private Button checkAllButton;
        private Button UncheckAllButton;

		public SymbolLibrarySettings()
		{
			InitializeComponent();

			List<SymbolDataManager> libraries = LWDataManager.LanguageManager.GetLibraryList(true);
			Dictionary<string, bool> libSettings = LWDataManager.LanguageManager.GetLibrarySettings();

            // Go through the libraries and find all of the distinct names
            List<string> allNames = new List<string>();

			foreach (SymbolDataManager curLib in libraries)
			{
                foreach (string curName in curLib.CompositeNameList)
                {
                    // Only add names we haven't seen before
                    if(allNames.Contains(curName) == false)
                        allNames.Add(curName);
                    else
                        continue;   // Skip to next name
                    
                    // Create the list view item
					ListViewItem newItem = new ListViewItem();
                    // Tag keeps the raw composite name as the settings key; Text is a display
                    // form, e.g. "Library:Foo\Bar" becomes "Foo Bar".
                    newItem.Tag = curName;
                    newItem.Text = curName.Replace("Library:", "").Replace("\\", " ");

                    // Set checked
					if (!libSettings.ContainsKey(curName) || libSettings[curName])
					{
						// A name missing from the saved settings counts as enabled.
						newItem.Checked = true;
						newItem.ForeColor = Color.Black;
					}
					else
					{
						newItem.Checked = false;
						newItem.ForeColor = Color.Gray;
					}

					libraryListView.Items.Add(newItem);
				}
			}

			// The single headerless column is stretched to the client width so item text is not
			// clipped.
			libraryListView.Columns[0].Width = libraryListView.ClientRectangle.Width;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			Dictionary<string, bool> libSettings = new Dictionary<string, bool>();
			foreach (ListViewItem curItem in libraryListView.Items)
			{
				// Add would throw on a repeated key, but Tags are unique because the constructor
				// skips names already seen.
				libSettings.Add(curItem.Tag as string, curItem.Checked);
			}

			// Only the library dictionary is supplied; the other five arguments are passed as
			// null.
			LWDataManager.LanguageManager.UpdateLibrarySettings(libSettings, null, null, null, null, null);

			DialogResult = DialogResult.OK;
			Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void libraryUpButton_Click(object sender, EventArgs e)
		{
			// Does nothing without a selection; MultiSelect is off, so index 0 is the only
			// selected row.
			if (libraryListView.SelectedIndices.Count == 0)
			{
				return;
			}

			int indexPos = libraryListView.SelectedIndices[0];

			// If the library is already at the top, ignore
			if (indexPos == 0)
			{
				return;
			}

			// Get rid of screen updates while changing items, so that it doesn't flicker
			libraryListView.BeginUpdate();

			// Get the item being moved
			ListViewItem movingItem = libraryListView.Items[indexPos];

			// Remove the item from the list, and then reinsert it one position higher
			libraryListView.Items.RemoveAt(indexPos);
			// Swaps the row with the one above it, e.g. the row at index 3 moves to index 2.
			libraryListView.Items.Insert(indexPos - 1, movingItem);

			libraryListView.EndUpdate();
		}

		private void libraryDownButton_Click(object sender, EventArgs e)
		{
			if (libraryListView.SelectedIndices.Count == 0)
			{
				return;
			}

			int indexPos = libraryListView.SelectedIndices[0];

			// If the library is already at the bottom, ignore
			if (indexPos == libraryListView.Items.Count - 1)
			{
				return;
			}

			// Get rid of screen updates while changing items, so that it doesn't flicker
			libraryListView.BeginUpdate();

			// Get the item being moved
			ListViewItem movingItem = libraryListView.Items[indexPos];

			// Remove the item from the list, and then reinsert it one position lower
			libraryListView.Items.RemoveAt(indexPos);
			// After removal the list is one shorter, so inserting at index + 1 places the row
			// after its old neighbour, e.g. index 2 moves to index 3.
			libraryListView.Items.Insert(indexPos + 1, movingItem);

			libraryListView.EndUpdate();
		}

		/// <summary>
		/// Once the list is in use, a check change on an unselected row clears all selections and
		/// selects that row, then the row's color follows its checked state.
		/// </summary>
		private void libraryListView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// Favor the last one clicked for the selected item
			if (_inUse && e.Item.Selected == false)
			{
				foreach (ListViewItem tempItem in libraryListView.Items)
				{
					tempItem.Selected = false;
				}

				e.Item.Selected = true;
			}


			if (e.Item.Checked)
			{
				e.Item.ForeColor = Color.Black;
			}
			else
			{
				e.Item.ForeColor = Color.Gray;
			}
		}

		private void libraryListView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The drag payload is the ListViewItem itself; DragEnter and DragOver accept only that
			// type.
			libraryListView.DoDragDrop(e.Item, DragDropEffects.Move);
		}

		private void libraryListView_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(ListViewItem)))
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void libraryListView_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetData(typeof(ListViewItem)) == null)
			{
				e.Effect = DragDropEffects.None;
			}
			else
			{
				e.Effect = DragDropEffects.All;
			}
		}

		private void libraryListView_DragDrop(object sender, DragEventArgs e)
		{
			// GetData returns null when the payload holds no ListViewItem, which the next check
			// handles.
			ListViewItem dragItem = (ListViewItem)e.Data.GetData(typeof(ListViewItem));

			// Return if the item isn't a ListViewItem
			if (dragItem == null)
			{
				return;
			}

			Point pt = libraryListView.PointToClient(new Point(e.X, e.Y));

			// Determine the item you are dragging over. If the point was below
			// all the items, set the item to the last item 
			ListViewItem hoverItem = libraryListView.GetItemAt(pt.X, pt.Y);
			if (hoverItem == null)
			{
				// A drop below all rows targets the last row.
				hoverItem = libraryListView.Items[libraryListView.Items.Count - 1];
			}

			// Get the current index of the item dragging over and the item being moved
			int hoverIndex = libraryListView.Items.IndexOf(hoverItem);
			int dragIndex = libraryListView.Items.IndexOf(dragItem);

			// Place the item in the lower half of the list item and it will shift it down
			// a bit, since you really intended to drop it below that item
			if (pt.Y > hoverItem.Bounds.Y + (hoverItem.Bounds.Height / 2))
			{
				// Dropping on the lower half of a row means inserting after it.
				hoverIndex++;
			}

			// A drop onto its own upper half leaves the order unchanged.
			if (hoverIndex == dragIndex)
			{
				return;
			}

			// If you are moving the item down, decrement the insert index. Otherwise
			// once the item is removed, it will go one position under desired index.
			if (hoverIndex >= dragIndex)
			{
				// Compensates for the removal below: in A,B,C,D, dragging A onto C's lower half
				// gives 3, reduced to 2, so after removing A the insert yields B,C,A,D.
				hoverIndex--;
			}

			// Move the item
			libraryListView.Items.Remove(dragItem);
			libraryListView.Items.Insert(hoverIndex, dragItem);
		}

		private void libraryListView_Click(object sender, EventArgs e)
		{
			// Setting this means that the next time an item is changed,
			//  it will be selected and made visible
			_inUse = true;
		}

		/// <summary>
		/// Up and Down are enabled only for a single selected row, and not at the top or bottom
		/// edge respectively.
		/// </summary>
		private void libraryListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			int selIndex = -1;
			if (libraryListView.SelectedIndices.Count == 1)
			{
				selIndex = libraryListView.SelectedIndices[0];
			}

			// If the current library is at the top, disable
			libraryUpButton.Enabled = selIndex > 0;

			// If the current library is at the bottom, disable
			libraryDownButton.Enabled = selIndex >= 0 && selIndex < libraryListView.Items.Count - 1;
		}

		/// <summary>
		/// Each Checked change raises ItemChecked, which recolors the row and, once _inUse is set,
		/// selects it; the second loop then clears those selections.
		/// </summary>
		private void checkAllButton_Click(object sender, EventArgs e)
		{
			// Check them all
			foreach (ListViewItem curItem in libraryListView.Items)
			{
				curItem.Checked = true;
			}

			// Deselect them all
			foreach (ListViewItem curItem in libraryListView.Items)
			{
				curItem.Selected = false;
			}
		}

		private void UncheckAllButton_Click(object sender, EventArgs e)
		{
			// Uncheck them all
			foreach (ListViewItem curItem in libraryListView.Items)
			{
				curItem.Checked = false;
			}

			// Deselect them all
			foreach (ListViewItem curItem in libraryListView.Items)
			{
				curItem.Selected = false;
			}
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.libraryListView = new System.Windows.Forms.ListView();
            this.dummyColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.libraryUpButton = new System.Windows.Forms.Button();
            this.libraryDownButton = new System.Windows.Forms.Button();
            this.checkAllButton = new System.Windows.Forms.Button();
            this.UncheckAllButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(285, 224);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(285, 253);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Symbol Libraries";
            // 
            // libraryListView
            // 
            this.libraryListView.CheckBoxes = true;
            this.libraryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.dummyColumnHeader});
            this.libraryListView.FullRowSelect = true;
            this.libraryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.libraryListView.HideSelection = false;
            this.libraryListView.Location = new System.Drawing.Point(12, 18);
            this.libraryListView.MultiSelect = false;
            this.libraryListView.Name = "libraryListView";
            this.libraryListView.Size = new System.Drawing.Size(267, 258);
            this.libraryListView.TabIndex = 0;
            this.libraryListView.UseCompatibleStateImageBehavior = false;
            this.libraryListView.View = System.Windows.Forms.View.Details;
            this.libraryListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.libraryListView_ItemChecked);
            this.libraryListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.libraryListView_DragDrop);
            this.libraryListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.libraryListView_ItemSelectionChanged);
            this.libraryListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.libraryListView_DragEnter);
            this.libraryListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.libraryListView_ItemDrag);
            this.libraryListView.DragOver += new System.Windows.Forms.DragEventHandler(this.libraryListView_DragOver);
            this.libraryListView.Click += new System.EventHandler(this.libraryListView_Click);
            // 
            // dummyColumnHeader
            // 
            this.dummyColumnHeader.Width = 0;
            // 
            // libraryUpButton
            // 
            this.libraryUpButton.Enabled = false;
            this.libraryUpButton.Location = new System.Drawing.Point(285, 114);
            this.libraryUpButton.Name = "libraryUpButton";
            this.libraryUpButton.Size = new System.Drawing.Size(75, 23);
            this.libraryUpButton.TabIndex = 3;
            this.libraryUpButton.Text = "Up";
            this.libraryUpButton.UseVisualStyleBackColor = true;
            this.libraryUpButton.Visible = false;
            this.libraryUpButton.Click += new System.EventHandler(this.libraryUpButton_Click);
            // 
            // libraryDownButton
            // 
            this.libraryDownButton.Enabled = false;
            this.libraryDownButton.Location = new System.Drawing.Point(285, 143);
            this.libraryDownButton.Name = "libraryDownButton";
            this.libraryDownButton.Size = new System.Drawing.Size(75, 23);
            this.libraryDownButton.TabIndex = 4;
            this.libraryDownButton.Text = "Down";
            this.libraryDownButton.UseVisualStyleBackColor = true;
            this.libraryDownButton.Visible = false;
            this.libraryDownButton.Click += new System.EventHandler(this.libraryDownButton_Click);
            // 
            // checkAllButton
            // 
            this.checkAllButton.Location = new System.Drawing.Point(285, 18);
            this.checkAllButton.Name = "checkAllButton";
            this.checkAllButton.Size = new System.Drawing.Size(75, 23);
            this.checkAllButton.TabIndex = 1;
            this.checkAllButton.Text = "Check All";
            this.checkAllButton.UseVisualStyleBackColor = true;
            this.checkAllButton.Click += new System.EventHandler(this.checkAllButton_Click);
            // 
            // UncheckAllButton
            // 
            this.UncheckAllButton.Location = new System.Drawing.Point(285, 47);
            this.UncheckAllButton.Name = "UncheckAllButton";
            this.UncheckAllButton.Size = new System.Drawing.Size(75, 23);
            this.UncheckAllButton.TabIndex = 2;
            this.UncheckAllButton.Text = "Uncheck All";
            this.UncheckAllButton.UseVisualStyleBackColor = true;
            this.UncheckAllButton.Click += new System.EventHandler(this.UncheckAllButton_Click);
            // 
            // SymbolLibrarySettings
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(369, 289);
            this.Controls.Add(this.UncheckAllButton);
            this.Controls.Add(this.checkAllButton);
            this.Controls.Add(this.libraryDownButton);
            this.Controls.Add(this.libraryUpButton);
            this.Controls.Add(this.libraryListView);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymbolLibrarySettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Symbol Library Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
	}
}
