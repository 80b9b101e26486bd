using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.CoreDialogs;
using PelteMex.WinControls;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The designer's tool bar: the file commands, then a button for each design tool of the tool
	/// bar's groups in DesignMode.config, a split button for a tool with child tools. A button
	/// chooses its tool, and the checked button follows the current tool.
	/// </summary>
	public partial class Atlas
	{
		private DvToolbarGroup _toolButtons;

		private void BuildToolbar()
		{
			WinDvToolbar toolBar = new WinDvToolbar() { Dock = DockStyle.Top, Height = 28 };
			toolBar.Toolbar.MinDragSize = SystemInformation.DragSize.Width;

			// the File tool bar: New Project, Open Project and Save Page, the first commands of the File menu
			DvToolbarGroup fileButtons = new DvToolbarGroup();
			Image[] fileImages = { PelteMex.DesignerCore.Properties.Resources.NewDocumentHS, PelteMex.DesignerCore.Properties.Resources.openHS,
				PelteMex.DesignerCore.Properties.Resources.SaveFormDesignHS };
			for (int i = 0; i < fileImages.Length; i++)
			{
				ToolStripItem command = _fileMenu.DropDownItems[i];
				CustomFileButton btn = new CustomFileButton(this, command.Text.Replace("&", ""), fileImages[i], null, 24, 24, 16, 16);
				btn.Click += delegate { command.PerformClick(); };
				fileButtons.Add(btn);
			}
			toolBar.Toolbar.Add(fileButtons);
			toolBar.Toolbar.Add(_toolButtons = new DvToolbarGroup());
			foreach (DesignTool tool in _appMngr.DesignManager.ToolList)
			{
				if (tool.Group == null || tool.Group.Type != DesignToolGroupType.Toolbar || tool.Parent != null)
					continue;
				CustomToolbarButton btn;
				if (tool.Children == null)
					btn = new CustomToolbarButton(this, tool.Name, ToolImage(tool), 24, 24, 16, 16, tool);
				else
				{
					// the split button starts on the parent tool and offers it with its children
					CustomToolbarDropDownButton split = new CustomToolbarDropDownButton(this, tool.Name, ToolImage(tool), 36, 24, 16, 16, tool, true);
					List<ToolDropdownItem> items = new List<ToolDropdownItem>();
					foreach (DesignTool t in new[] { tool }.Concat(tool.Children))
						items.Add(new ToolDropdownItem(t.Name, ToolImage(t), t.IsDraggable, t));
					split.SetDropdownItems(items.ToArray());
					btn = split;
				}
				btn.CheckType = DvToolbarItem.CheckStateType.Radio;
				btn.CanDrag = tool.IsDraggable;
				btn.Click += delegate { SetTool(btn.Tool.Type); };
				_toolButtons.Add(btn);
			}
			Controls.Add(toolBar);
			// below the menu bar
			Controls.SetChildIndex(toolBar, Controls.GetChildIndex(_menu));
		}

		/// <summary>The picture of the tool's object where it makes one, else its icon in the designer's resources.</summary>
		private Image ToolImage(DesignTool tool)
		{
			if (tool.Atom != null)
				return _appMngr.DesignManager.CreateToolBitmap(tool.Type);
			return string.IsNullOrEmpty(tool.Icon) ? null : PelteMex.AtlasCore.AppManager.Resources.ResourceManager.GetObject(tool.Icon) as Image;
		}

		/// <summary>Checks the tool's button, or picks the tool on the split button that offers it.</summary>
		private void SetToolButton(DesignToolType toolType)
		{
			DesignTool tool = _appMngr.DesignManager.ToolList[(int)toolType];
			foreach (CustomToolbarButton btn in _toolButtons)
			{
				CustomToolbarSplitButton split = btn as CustomToolbarSplitButton;
				if (split != null ? split.SelectItem(tool) : btn.Tool == tool)
				{
					btn.Checked = true;
					return;
				}
			}
			_toolButtons.UnCheckAll();
		}
	}
}
