using System;
using PelteMex.WinControls;
using System.Drawing;
using PelteMex.AppManager;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// A split toolbar button that can be reset to its default text, image and tool.
	/// </summary>
	public class CustomToolbarDropDownButton : CustomToolbarSplitButton
	{
		private Image defaultImage;
		private string defaultText;
		private DesignTool defaultTool;

		public CustomToolbarDropDownButton(IProjectAtlas atlas, string text, Image image, int width, int height,
										   int imageW, int imageH, DesignTool tool, bool hasBorder)
			: base(atlas, DvToolbarButtonType.SplitToggle, text, image, width, height, imageW, imageH, tool, hasBorder)
		{
			defaultImage = image;
			defaultText = text;
			defaultTool = tool;
		}

		/// <summary>
		/// Restores the values captured in the constructor and reselects the default tool.
		/// defaultTool is dereferenced, so a button built with a null tool fails here.
		/// </summary>
		public void ResetButton()
		{
			Text = defaultText;
			Image = defaultImage;
			Checked = false;

			_atlas.SetTool(defaultTool.Type, true);
		}
	}
}
