/*
 * Edits an AseSnippet's name and description in place through a modal dialog. The snippet
 * constructor fills the text boxes from non-null values. OK checks the trimmed name, writes both
 * fields back to the snippet and closes with OK, while Cancel closes without changing it.
 */
using System;
using System.Windows.Forms;
using PelteMex.AseActions;

namespace PelteMex.Dialogs;

public class SnippetProperties : System.Windows.Forms.Form
{
  AseSnippet   _snippet;

  System.ComponentModel.IContainer components;
  System.Windows.Forms.Button _cancelButton;
  System.Windows.Forms.Button _okButton;
  System.Windows.Forms.TextBox _description;
  System.Windows.Forms.Label label2;
  System.Windows.Forms.TextBox _name;
  System.Windows.Forms.Label label1;

  public SnippetProperties()
  {
    InitializeComponent();
  }

  public SnippetProperties(AseSnippet snippet) : this()
  {
    _snippet = snippet;
    if (_snippet.Name != null){ _name.Text = _snippet.Name; }
    if (_snippet.Description != null){ _description.Text = _snippet.Description; }
  }

  void _okButton_Click(object sender, System.EventArgs e)
  {
    string name = _name.Text.Trim();
    // A name made only of spaces, such as "   ", trims to length 0 and is rejected.
    if (name.Length <= 0)
    {
      MessageBox.Show("Enter a snippet name", "Error");
      // The OK button's own DialogResult is OK, so resetting it to None keeps the dialog open
      // after the error.
      DialogResult = DialogResult.None;
      return;
    }
    _snippet.Name = name;
    // The description is stored untrimmed and may be empty.
    _snippet.Description = _description.Text;

    DialogResult = DialogResult.OK;
    Close();
  }

  void _cancelButton_Click(object sender, System.EventArgs e)
  {
    Close();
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
    _cancelButton = new System.Windows.Forms.Button();
    _okButton = new System.Windows.Forms.Button();
    _description = new System.Windows.Forms.TextBox();
    label2 = new System.Windows.Forms.Label();
    _name = new System.Windows.Forms.TextBox();
    label1 = new System.Windows.Forms.Label();
    SuspendLayout();
    // 
    // _cancelButton
    // 
    _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    _cancelButton.Location = new System.Drawing.Point(340, 90);
    _cancelButton.Name = "_cancelButton";
    _cancelButton.Size = new System.Drawing.Size(75, 25);
    _cancelButton.TabIndex = 3;
    _cancelButton.Text = "Cancel";
    _cancelButton.UseVisualStyleBackColor = true;
    _cancelButton.Click += new System.EventHandler(_cancelButton_Click);
    // 
    // _okButton
    // 
    _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
    _okButton.Location = new System.Drawing.Point(260, 90);
    _okButton.Name = "_okButton";
    _okButton.Size = new System.Drawing.Size(75, 25);
    _okButton.TabIndex = 2;
    _okButton.Text = "OK";
    _okButton.UseVisualStyleBackColor = true;
    _okButton.Click += new System.EventHandler(_okButton_Click);
    // 
    // _description
    // 
    _description.Location = new System.Drawing.Point(80, 50);
    _description.Name = "_description";
    _description.Size = new System.Drawing.Size(335, 20);
    _description.TabIndex = 1;
    // 
    // label2
    // 
    label2.Location = new System.Drawing.Point(10, 50);
    label2.Name = "label2";
    label2.Size = new System.Drawing.Size(70, 35);
    label2.TabIndex = 9;
    label2.Text = "Description: (optional)";
    label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
    // 
    // _name
    // 
    _name.Location = new System.Drawing.Point(80, 15);
    _name.Name = "_name";
    _name.Size = new System.Drawing.Size(335, 20);
    _name.TabIndex = 0;
    // 
    // label1
    // 
    label1.Location = new System.Drawing.Point(10, 15);
    label1.Name = "label1";
    label1.Size = new System.Drawing.Size(70, 25);
    label1.TabIndex = 6;
    label1.Text = "Name:";
    label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
    // 
    // SnippetProperties
    // 
    AcceptButton = _okButton;
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
    CancelButton = _cancelButton;
    ClientSize = new System.Drawing.Size(424, 124);
    Controls.Add(_cancelButton);
    Controls.Add(_okButton);
    Controls.Add(_description);
    Controls.Add(label2);
    Controls.Add(_name);
    Controls.Add(label1);
    FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "SnippetProperties";
    ShowInTaskbar = false;
    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    Text = "Snippet Properties";
    ResumeLayout(false);
    PerformLayout();

  }
  #endregion
}
