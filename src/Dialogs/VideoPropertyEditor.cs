using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Property editor showing a video file name, or "(None)", whose button opens the video file
	/// picker.
	/// </summary>
	public class VideoPropertyEditor : PropertyPaneDropdownEditor
	{
		public VideoPropertyEditor()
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
			// Tag is expected to carry the app manager; OnShowDropdown dereferences it without a
			// null check.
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
				// For a null value, text is drawn only when exactly one object is being edited.
				// With several selected, a null means mixed values, so the box stays blank.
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
			string path = CoreDialogs.FileSelector.SelectFile(FileType.Video, _appMngr.AppUI.CurrentWindow.ProjectManager.MediaManager, true, _appMngr.AppUI.AppStrings[AppStringTable.VideoSelectionFileDialogTitle]);
			// An empty path means the selection was cancelled, so the current value is kept.
			if (!String.IsNullOrEmpty(path))
			{	
			    this.SetValue(path);
			}
		}
		
		private PelteMex.AppManager.AppMngr _appMngr = null;
	}
}
