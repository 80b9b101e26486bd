using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.LWData;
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

			TabControl tabs = new TabControl() { Dock = DockStyle.Fill };
			tabs.TabPages.Add("Symbols");
			tabs.TabPages.Add("Gadgets");
			tabs.TabPages[0].Controls.Add(_symbolTool);
			tabs.TabPages[1].Controls.Add(_gadgetTool);
			_toolPanel.Controls.Add(tabs);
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
