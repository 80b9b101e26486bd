using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.WinControls;
using PelteMex.DesignerCore.Dialogs;

namespace PelteMex.Dialogs
{
/// <summary>
/// Property editor whose button opens a frame selector for the selected video and stores the
/// captured frame as a linked image path.
/// </summary>
public class VideoFramePropertyEditor : PropertyPaneDropdownEditor
{
	public VideoFramePropertyEditor()
	{
		this.DropDownStyle = PropertyDropDown.Style.Button;
		this.SizeForContent(150, 15);
	}

	/// <summary>
	/// Attach this editor to the PropertyCollection to be edited.  This also establishes
	/// the width of the editor and name portions of the control.
	/// </summary>
	public override Control Attach(PropertyCollection propertyCollection, string displayName)
	{
		_appMngr = propertyCollection.Tag as PelteMex.AppManager.AppMngr;
		return base.Attach(propertyCollection, displayName);
	}

	protected override void PaintValue(Graphics g, Rectangle bounds, object value)
	{
		if (_propCollection == null)
		{
			return;
		}
			
		// if value is null and we don't have exactly one item selected, return
		if (value == null)
		{
			// Null is shown only for a single selection; a multi-selection with null means
			// differing values.
			PropertyInstanceList instances = _propCollection.Default;
				
			if (instances == null)
			{
				return;
			}

			if(instances.Count != 1)
			{
				return;
			}
		}

		string s = value as string;
		string printValue = String.IsNullOrEmpty(s) ? "(None)" : s;
		g.DrawString(printValue, System.Drawing.SystemFonts.DefaultFont, Brushes.Black, bounds);
	}
		
	protected override void OnShowDropdown(bool show, System.Drawing.Point p)
	{
		// find the video file
		string fileId = "";
		PropertyInstanceList instances = _propCollection.Default;
		if (instances != null)
		{
			Video video = instances[0].Owner as Video;
			if (video != null)
			{
				fileId = video.FileId;
			}
		}
		
		// display the select frame dialog
		VideoFrameSelector dlg = new VideoFrameSelector(_appMngr.AppUI.CurrentWindow.ProjectManager.MediaManager, fileId);
		if (dlg.ShowDialog() == DialogResult.OK)
		{
			this.Cursor = Cursors.WaitCursor;
			// The wait cursor covers the image creation. It is not restored if CreateLinkedImage
			// or SetValue throws.
			string path = _appMngr.AppUI.CurrentWindow.ProjectManager.MediaManager.CreateLinkedImage(dlg.FrameImage, "video_frame");
			this.SetValue(path);
			this.Cursor = Cursors.Default;
		}
	}
		
	private PelteMex.AppManager.AppMngr _appMngr = null;
}
}
