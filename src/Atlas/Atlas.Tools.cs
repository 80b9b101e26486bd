using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The designer's side panels: symbols and gadgets to drag onto the page. Each is the provider
	/// of its design tool.
	/// </summary>
	public partial class Atlas
	{
		private SymbolTool _symbolTool;
		private GadgetTool _gadgetTool;

		partial void InitTools()
		{
			_symbolTool = new SymbolTool(this) { Dock = DockStyle.Fill };
			_gadgetTool = new GadgetTool(this) { Dock = DockStyle.Fill };
			_gadgetCache = _gadgetTool.GadgetCache;
			_appMngr.DesignManager.ToolList[(int)DesignToolType.AddButton].Provider = _symbolTool;
			_appMngr.DesignManager.ToolList[(int)DesignToolType.GadgetTool].Provider = _gadgetTool;

			// the auxiliary tool bar below the panels: its outlook-style button shows its panel
			WinDvToolbar auxBar = new WinDvToolbar() { Dock = DockStyle.Bottom, Height = 56 };
			DvToolbarGroup panelButtons = new DvToolbarGroup() { Orientation = Orientation.Vertical, MinimumSize = new Size(_toolPanel.Width, 0) };
			auxBar.Toolbar.Add(panelButtons);
			foreach (Control panel in new Control[] { _symbolTool, _gadgetTool })
			{
				bool symbols = panel == _symbolTool;
				OutlookToolbarButton btn = new OutlookToolbarButton(symbols ? "Symbols" : "Gadgets", symbols ? PelteMex.DesignerCore.Properties.Resources.Symbol32 : null,
					_toolPanel.Width, 28, 16, 16, false, symbols ? "Find a symbol and add it as a button" : "Place a saved gadget on the page") { CheckType = DvToolbarItem.CheckStateType.Radio, Checked = symbols };
				btn.Click += delegate { _symbolTool.Visible = symbols; _gadgetTool.Visible = !symbols; };
				panelButtons.Add(btn);
				_toolPanel.Controls.Add(panel);
			}
			_gadgetTool.Visible = false;
			_toolPanel.Controls.Add(auxBar);
		}

		partial void ToolChanged(DesignToolType prevTool, DesignToolType newTool)
		{
			_symbolTool.OnToolChanged(prevTool, newTool);
			_gadgetTool.OnToolChanged(prevTool, newTool);
		}

		/// <summary>Saves a design object as a new gadget in the user's gadgets and shows it in the gadget panel.</summary>
		partial void CreateGadget(Atom.Atom atom)
		{
			NewGadgetData data = new NewGadgetData();
			data.Atom = atom;
			data.Properties = new ContentPropertyList();
			data.Properties[ContentPropertyList.Type.CreatedWith] = _appMngr.HostProduct.ToString();
			data.Properties[ContentPropertyList.Type.Target] = _product.ToString();
			data.DestFilename = Utilities.GetUniqueFileName(string.IsNullOrEmpty(atom.Name) ? "Gadget" : atom.Name,
				FileExtensionManager.GetDefaultExtension(FileType.Gadget), _appStrings[(int)AppString.UserGadgetsDir]);
			if (MpsGadget.CreateGadget(data))
				_gadgetTool.OnGadgetAdded(data.DestFilename);
		}
	}
}
