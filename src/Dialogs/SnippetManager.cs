/*
 * A dialog that shows the action manager's snippet collection in a two-column list and lets the
 * user add, edit and delete snippets. The AppMngr constructor adds one row per snippet and stores
 * the snippet in the row's Tag, so the handlers reach it through the selected row. Add and remove
 * change the shared collection directly, and edit changes the snippet object itself, so the OK
 * button only sets the dialog result.
 */
using System;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseActions;
using PelteMex.CoreDialogs;

namespace PelteMex.Dialogs;

/// <summary>
/// Keeps the list rows in step with the action manager's snippet collection.
/// </summary>
public class SnippetManager : System.Windows.Forms.Form
{
  AppMngr _appMngr;
  AseActionManager _actionMngr;

  System.ComponentModel.IContainer components;
  System.Windows.Forms.Button _editButton;
  System.Windows.Forms.Button _removeButton;
  System.Windows.Forms.Button _addButton;
  System.Windows.Forms.ListView _snippetList;
  System.Windows.Forms.ColumnHeader columnHeader1;
  System.Windows.Forms.ColumnHeader columnHeader2;
  System.Windows.Forms.Button _okButton;

  /// <summary>
  /// Builds only the controls; the manager fields stay null until the AppMngr overload, which runs
  /// this first, sets them.
  /// </summary>
  public SnippetManager()
  {
    InitializeComponent();
  }

  public SnippetManager(AppMngr appMngr) : this()
  {
    _appMngr = appMngr;
    _actionMngr = _appMngr.ActionMngr;

    foreach(AseSnippet snippet in _actionMngr.Snippets)
    {
      // Passing -1 appends, so the rows keep the collection's order.
      AddItem(-1, snippet);
    }
  }

  /// <summary>
  /// A negative index appends. The description column is always added, even empty, so SubItems[1]
  /// exists when an edit refreshes the row.
  /// </summary>
  void AddItem(int itemIdx, AseSnippet snippet)
  {
    ListViewItem item;

    if (itemIdx >= 0)
    {
      item = _snippetList.Items.Insert(itemIdx, snippet.Name);
    } else
    {
      item = _snippetList.Items.Add(snippet.Name);
    }
    item.Tag = snippet;
    string desc = snippet.Description;
    
    item.SubItems.Add((desc != null && desc.Length > 0) ?  desc : "");
  }

  /// <summary>
  /// Returns null with itemIdx -1 when nothing is selected; otherwise the first selected row.
  /// </summary>
  AseSnippet CurItem(out int itemIdx)
  {
    itemIdx = -1;
    if (_snippetList.SelectedIndices.Count <= 0)
    {
      return null;
    }
    itemIdx = _snippetList.SelectedIndices[0];
    return _snippetList.Items[itemIdx].Tag as AseSnippet;
  }

  void _addButton_Click(object sender, System.EventArgs e)
  {
    AseSnippet snippet = new AseSnippet(null, null, "");
    SnippetProperties propsDlg = new SnippetProperties(snippet);
    if (propsDlg.ShowDialog() == DialogResult.OK)
    {
      // The snippet joins the collection before the script editor opens and stays there whatever
      // the editor returns.
      _actionMngr.Snippets.Add(snippet);

      using(ScriptEditor scriptEditDlg = new ScriptEditor(_appMngr, snippet))
      {
        scriptEditDlg.ShowDialog();
      }
      // The row is created only after the editor closes, so it shows the name and description the
      // editor left.
      AddItem(-1, snippet);
    }
  }

  void _editButton_Click(object sender, System.EventArgs e)
  {
    int itemIdx;
    AseSnippet snippet = CurItem(out itemIdx);
    if (snippet == null){ return; }

    using(ScriptEditor scriptEditDlg = new ScriptEditor(_appMngr, snippet))
    {
      scriptEditDlg.ShowDialog();
    }
    // itemIdx still points at the same row because the modal editor blocks input to this list
    // while it is open.
    ListViewItem item = _snippetList.Items[itemIdx];
    item.Text = snippet.Name;
    // A null description becomes an empty string, as in AddItem, so the two paths fill the column
    // the same way.
    item.SubItems[1].Text = (snippet.Description != null && snippet.Description.Length > 0) ?  snippet.Description : "";
  }

  void _removeButton_Click(object sender, System.EventArgs e)
  {
    int itemIdx;
    AseSnippet snippet = CurItem(out itemIdx);
    if (snippet == null){ return; }

    // Only Yes deletes; No and Cancel both leave the snippet in place.
    if (MessageBox.Show("Delete snippet '" + snippet.Name + "?", "Delete snippet", MessageBoxButtons.YesNoCancel) != DialogResult.Yes){ return; }

    // The row index comes from the list, so the row is removed by index and the collection entry
    // is removed by reference afterwards.
    _snippetList.Items.RemoveAt(itemIdx);
    // Keep a selection at the same index, or on the new last row: removing row 2 of 3 selects row
    // 1.
    if (_snippetList.Items.Count > 0)
    {
      if (itemIdx >= _snippetList.Items.Count){ itemIdx = _snippetList.Items.Count - 1; }
      _snippetList.Items[itemIdx].Selected = true;
    }

    // The snippet reference was read from the row's Tag before the row was removed, so it is still
    // available here.
    _actionMngr.Snippets.Remove(snippet);
  }

  void _okButton_Click(object sender, System.EventArgs e)
  {
    // The OK button's DialogResult is already OK in the designer; setting it here again keeps that
    // result when Close runs.
    DialogResult = DialogResult.OK;
    Close();
  }

  void _cancelButton_Click(object sender, System.EventArgs e)
  {
    Close();
  }

  void _snippetList_DoubleClick(object sender, System.EventArgs e)
  {
    // Reuses the edit path, so a double-click with no selected row does nothing.
    _editButton_Click(sender, e);
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
    if( disposing )
    {
      if (components != null) 
      {
        components.Dispose();
      }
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
    _editButton = new System.Windows.Forms.Button();
    _removeButton = new System.Windows.Forms.Button();
    _addButton = new System.Windows.Forms.Button();
    _snippetList = new System.Windows.Forms.ListView();
    columnHeader1 = new System.Windows.Forms.ColumnHeader();
    columnHeader2 = new System.Windows.Forms.ColumnHeader();
    _okButton = new System.Windows.Forms.Button();
    SuspendLayout();
    // 
    // _editButton
    // 
    _editButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
    _editButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
    _editButton.Image = Resources.PropertiesHS;
    _editButton.Location = new System.Drawing.Point(445, 60);
    _editButton.Name = "_editButton";
    _editButton.Size = new System.Drawing.Size(35, 25);
    _editButton.TabIndex = 2;
    _editButton.UseVisualStyleBackColor = true;
    _editButton.Click += new System.EventHandler(_editButton_Click);
    // 
    // _removeButton
    // 
    _removeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
    _removeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
    _removeButton.Image = Resources.Delete_red;
    _removeButton.Location = new System.Drawing.Point(445, 85);
    _removeButton.Name = "_removeButton";
    _removeButton.Size = new System.Drawing.Size(35, 25);
    _removeButton.TabIndex = 3;
    _removeButton.UseVisualStyleBackColor = true;
    _removeButton.Click += new System.EventHandler(_removeButton_Click);
    // 
    // _addButton
    // 
    _addButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
    _addButton.Image = Resources.Add;
    _addButton.Location = new System.Drawing.Point(445, 35);
    _addButton.Name = "_addButton";
    _addButton.Size = new System.Drawing.Size(35, 25);
    _addButton.TabIndex = 1;
    _addButton.UseVisualStyleBackColor = true;
    _addButton.Click += new System.EventHandler(_addButton_Click);
    // 
    // _snippetList
    // 
    _snippetList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
    _snippetList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1, columnHeader2 });
    _snippetList.FullRowSelect = true;
    _snippetList.GridLines = true;
    _snippetList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
    _snippetList.HideSelection = false;
    _snippetList.Location = new System.Drawing.Point(10, 5);
    _snippetList.Name = "_snippetList";
    _snippetList.Size = new System.Drawing.Size(430, 255);
    _snippetList.TabIndex = 0;
    _snippetList.UseCompatibleStateImageBehavior = false;
    _snippetList.View = System.Windows.Forms.View.Details;
    _snippetList.DoubleClick += new System.EventHandler(_snippetList_DoubleClick);
    // 
    // columnHeader1
    // 
    columnHeader1.Text = "Name";
    columnHeader1.Width = 103;
    // 
    // columnHeader2
    // 
    columnHeader2.Text = "Description";
    columnHeader2.Width = 323;
    // 
    // _okButton
    // 
    _okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
    _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
    _okButton.Location = new System.Drawing.Point(405, 275);
    _okButton.Name = "_okButton";
    _okButton.Size = new System.Drawing.Size(75, 25);
    _okButton.TabIndex = 4;
    _okButton.Text = "OK";
    _okButton.UseVisualStyleBackColor = true;
    _okButton.Click += new System.EventHandler(_okButton_Click);
    // 
    // SnippetManager
    // 
    AcceptButton = _okButton;
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
    ClientSize = new System.Drawing.Size(487, 307);
    Controls.Add(_okButton);
    Controls.Add(_editButton);
    Controls.Add(_removeButton);
    Controls.Add(_addButton);
    Controls.Add(_snippetList);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "SnippetManager";
    ShowIcon = false;
    ShowInTaskbar = false;
    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    Text = "Snippet Manager";
    ResumeLayout(false);

  }
  #endregion

}
