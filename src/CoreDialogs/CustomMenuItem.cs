using System;
using System.Drawing;
using PelteMex.WinControls;
using PelteMex.AppManager;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	///	Represents an individual custom menu item.
	/// </summary>
	public class CustomMenuItem : DvMenuItem
	{
		IProjectAtlas _atlas;
		// tool for this menu item
		DesignTool _tool;

		public DesignTool Tool { get { return _tool; } }

		/// <summary>
		/// Constructor used to create a custom menu item that allows dragging.
		/// </summary>
		/// <param name="text">Menu item's text label.</param>
		/// <param name="image">Menu item's image.</param>
		/// <param name="tool">Tool for this menu item.</param>
		/// <param name="selected">Selected event handler.</param>
		public CustomMenuItem(
			IProjectAtlas atlas,
			string text,
			Image image,
			DesignTool tool,
			EventHandler selected,
			DvMenuItemType type) : base (text, image, tool, type)
		{
			_atlas = atlas;
			_tool = tool;

			if (selected != null)
				this.Selected += selected;
		}

		/// <summary>
		/// Starting a drag also switches the atlas to this item's tool before its type is handed
		/// over as the drag payload.
		/// </summary>
		public override object GetDragObject()
		{
			if (_tool != null)
			{
				if (_atlas != null)
					_atlas.SetTool(_tool.Type, true);
				return _tool.Type;
			}
			else
				return null;
		}

		public override Image GetDragImage()
		{
            return null;
		}

		/// <summary>
		/// Width is three margins plus the image and the text measured in the system menu font.
		/// </summary>
		public override int GetWidth(Graphics g)
		{
			Size size = WinControl.MeasureText(g, this.Text, System.Drawing.SystemFonts.MenuFont);
			int width = this.Margin + this.ImageSize + this.Margin + size.Width + this.Margin;
			return width;
		}
        
    }
}
