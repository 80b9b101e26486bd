/*
 * Builds a fixed table of design tools, one per DesignToolType value, and fills it from an XML
 * config file in the application folder. It then links tools to their groups and parent tools,
 * reads the user's design preferences from LWDataManager.DesignSettings, and converts any legacy
 * .dvc component files into gadgets. Load runs once from the constructor in that order: config
 * first, then parent links, then preferences, then legacy conversion. Every tool atom is built by
 * reflection against one hidden MainWindow. The clipboard list owns its atoms and disposes them
 * when cleared, and SaveUserSettings writes the preferences back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml.XPath;

using PelteMex.Atom;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.AppManager
{
	public class DesignManager
	{
		#region Classes

		/// <summary>
		/// Data read from one legacy .dvc file. LoadLegacyComponent fills it element by element,
		/// and LoadLegacyComponents passes its Atom, Description and Author on to the new gadget.
		/// </summary>
		public class LegacyDesignComponent : DesignToolBase
		{
			public string Author { get; set; }
			public DateTime DateCreated { get; set; }
			public string FilePath { get; set; }
			public Image Image { get; set; }

			public LegacyDesignComponent()
			{
			}
			/// <summary>
			/// Sets every property except FilePath and Image.
			/// </summary>
			public LegacyDesignComponent(string name, string desc, string author, DateTime created, Atom.Atom atom)
			{
				Name = name;
				Description = desc;
				Author = author;
				DateCreated = created;
				Atom = atom;
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Combined with LWDataManager.ApplicationPath in Load to locate the tool config.
		/// </summary>
		private const string DesignConfigFile = "DesignMode.config";

		/// <summary>
		/// Element names are matched case-insensitively through string.Equals, but attribute names
		/// passed to XPathNavigator.GetAttribute must match exactly. The settings keys are used as
		/// given.
		/// </summary>
		private const string keyDesignMode = "DesignMode";
		private const string keyUserPrefs = "UserPrefs";
		private const string keyToolGroups = "ToolGroups";
		private const string keyTool = "Tool";
		private const string keyselectionType = "selectionType";
		private const string keyCurrentTool = "currentTool";
		private const string keyDefaultTool = "defaultTool";
		private const string keyRevertToSelectorTool = "revertToSelectorTool";
		private const string keyGridVisible = "gridVisible";
		private const string keyGridSnap = "gridSnap";
		private const string keyGridSize = "gridSize";
		private const string keySpraySpacingX = "spraySpacingX";
		private const string keySpraySpacingY = "spraySpacingY";
		private const string keyGroup = "group";
		private const string keyParent = "parent";
		private const string keyOp = "op";
		private const string keyName = "name";
		private const string keyDescription = "description";
		private const string keyIcon = "icon";
		private const string keyRepeatable = "repeatable";
		private const string keyDraggable = "draggable";
		private const string keyIsPowerUser = "isPowerUser";
		private const string keyDefault = "default";
		private const string keyAtomChanged = "atomChanged";
		private const string keyToolAtom = "ToolAtom";
		private const string keyClass = "class";
		private const string keyKey = "key";
		private const string keyValue = "value";
		private const string keyHighlight = "highlight";
		private const string keyType = "type";
		private const string keyVersion = "version";
		private const string keyAddToContentPane = "addtocontentpane";
		private const string keyAuthor = "author";
		private const string keyDateCreated = "dateCreated";

		#endregion

		#region Member data

		/// <summary>
		/// Indexed by (int)DesignToolType. The constructor adds one entry per value below
		/// MAX_DESIGN_TOOL, and LoadTool and CreateToolBitmap index it directly.
		/// </summary>
		protected List<DesignTool> _toolList;
		protected List<DesignToolGroup> _toolGroupList;
		protected List<ClipboardItem> _clipboardList;
		protected DesignToolType _defaultTool;

		private AppMngr _appMngr;
		/// <summary>
		/// Hidden window with a NullMainWndHost. LoadToolAtom passes it to every tool and legacy
		/// atom's constructor.
		/// </summary>
		private MainWindow _toolMainWnd;
		protected SelectionType _selectionType;

		public MainWindow ToolMainWnd
		{
			get { return _toolMainWnd; }
		}

		public List<DesignTool> ToolList
		{
			get { return _toolList; }
		}

		public List<DesignToolGroup> ToolGroupList
		{
			get { return _toolGroupList; }
		}

		public DesignToolType DefaultTool
		{
			get { return _defaultTool; }
			set { _defaultTool = value; }
		}

		public SelectionType SelectionType
		{
			get { return _selectionType; }
		}

		public bool RevertToSelectorTool { get; set; }

		public List<ClipboardItem> ClipboardList
		{
			get { return _clipboardList; }
		}

		public AtomStyle ClipboardStyle { get; set; }

		#region Legacy User pref settings

		/// <summary>
		/// Backing values that LoadPrefsFromSettings fills and SaveUserSettings persists.
		/// </summary>
		protected bool _gridVisible { get; set; }
		protected bool _gridSnap { get; set; }
		protected int _gridSize { get; set; }

		/// <summary>
		/// The setter redraws every open window so the grid change shows at once.
		/// </summary>
		public bool GridVisible
		{
			get { return _gridVisible; }
			set
			{
				_gridVisible = value;
				if (_appMngr.AppUI.OpenWindows != null)
				{
					foreach (AppWindow window in _appMngr.AppUI.OpenWindows)
					{
						window.MainWindow.Invalidate();
					}
				}
			}
		}

		public bool GridSnap
		{
			get { return _gridSnap; }
			set { _gridSnap = value; }
		}

		/// <summary>
		/// Clamped to 1..300 in the setter: 0 becomes 1 and 500 becomes 300. The clamp applies only
		/// here, because LoadPrefsFromSettings assigns _gridSize directly.
		/// </summary>
		public int GridSize
		{
			get
			{
				return _gridSize;
			}

			set
			{
				if (value < 1)
				{
					value = 1;
				}
				if (value > 300)
				{
					value = 300;
				}
				_gridSize = value;
				if (_appMngr.AppUI.OpenWindows != null)
				{
					foreach (AppWindow window in _appMngr.AppUI.OpenWindows)
					{
						window.MainWindow.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Stored through UiArrayOp rather than in a field of this class, so the spray operation
		/// reads the same value.
		/// </summary>
		public int SprayToolSpacingX
		{
			get { return UiArrayOp.SpraySpacingX; }
			set { UiArrayOp.SpraySpacingX = value; }
		}

		public int SprayToolSpacingY
		{
			get { return UiArrayOp.SpraySpacingY; }
			set { UiArrayOp.SpraySpacingY = value; }
		}

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// _appMngr and all three lists must be set before Load runs, because Load fills _toolList
		/// by index and LoadLegacyComponents reads _appMngr.
		/// </summary>
		public DesignManager(AppMngr appMngr)
		{
			_toolMainWnd = new MainWindow(appMngr, null, new NullMainWndHost(appMngr.AppUI.GetWindowsForm()));

			_selectionType = SelectionType.Crossing;
			RevertToSelectorTool = true;
			_appMngr = appMngr;
			_defaultTool = DesignToolType.Selector;
			_toolList = new List<DesignTool>();
			_toolGroupList = new List<DesignToolGroup>();
			_clipboardList = new List<ClipboardItem>();

			// Entry i gets Type (DesignToolType)i, so _toolList[(int)type].Type equals type for
			// every value below MAX_DESIGN_TOOL.
			for (int i = 0; i < (int)DesignToolType.MAX_DESIGN_TOOL; i++)
			{
				_toolList.Add(new DesignTool());
				_toolList[i].Type = (DesignToolType)i;
			}

			Load();
		}

		public static int CopyPasteOffset = 10;

		#endregion

		#region Public functions

		/// <summary>
		/// Renders the tool's atom, so the config must have supplied a ToolAtom for that type.
		/// </summary>
		public Bitmap CreateToolBitmap(DesignToolType type)
		{
			return _toolList[(int)type].Atom.CreateBitmap();
		}

		/// <summary>
		/// True whenever at least one item is held.
		/// </summary>
		public bool ClipboardCanPaste()
		{
			if (_clipboardList.Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Disposes each item's atom before emptying the list, because the list owns those atoms.
		/// </summary>
		public void ClipboardClear()
		{
			for (int i = 0; i < _clipboardList.Count; i++)
			{
				_clipboardList[i].Atom.Dispose();
			}
			_clipboardList.Clear();
		}

		/// <summary>
		/// Removes and disposes only the items whose atom belongs to mainWnd. It walks backward so
		/// a removal does not shift an unvisited item, and a null window removes nothing.
		/// </summary>
		public void ClipboardClear(MainWindow mainWnd)
		{
			if (mainWnd == null)
			{
				return;
			}
			for (int i = _clipboardList.Count - 1; i >= 0; i--)
			{
				if (_clipboardList[i].Atom.MainWindow == mainWnd)
				{
					_clipboardList[i].Atom.Dispose();
					_clipboardList.Remove(_clipboardList[i]);
				}
			}
		}

		#endregion

		#region Protected functions

		#region Config file loading

		/// <summary>
		/// Re-running this on an existing instance appends groups again and adds duplicate
		/// children, because nothing is reset first.
		/// </summary>
		public void Load()
		{
			string filePath = Path.Combine(LWDataManager.ApplicationPath, DesignConfigFile);
			LoadConfigFile(filePath);

			//Once groups and tools are loaded, do some set up for them
			foreach (DesignTool tool in _toolList)
			{
				// A power-user tool is hidden from other users by dropping its group. It also
				// skips parent linking.
				if (tool.IsPowerUser && !LWDataManager.IsPowerUser)
				{
					//only power users see hidden power-user tools
					tool.Group = null;
				}
				else if (!string.IsNullOrEmpty(tool.ParentName))
				{
					// The parent is found by comparing ParentName, case-insensitively, with the
					// enum name of each tool type. For example, "selector" matches the Selector
					// tool. An unknown name leaves Parent null and adds no child.
					tool.Parent = _toolList.Find(searchTool =>
					{
						if (string.Equals(searchTool.Type.ToString(), tool.ParentName, StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
						return false;
					});
					if (tool.Parent != null)
					{
						if (tool.Parent.Children == null)
						{
							tool.Parent.Children = new List<DesignTool>();
						}
						tool.Parent.Children.Add(tool);
					}
				}
			}

			LoadPrefsFromSettings();

			LoadLegacyComponents();

		}

		/// <summary>
		/// Any exception, such as a missing file, bad XML or an unparseable value in LoadGroups or
		/// LoadTool, is swallowed. It returns false, and whatever loaded before the failure stays.
		/// Load ignores the result.
		/// </summary>
		private bool LoadConfigFile(string fileName)
		{
			try
			{
				XPathDocument xmlDoc = new XPathDocument(fileName);
				XPathNavigator nav = xmlDoc.CreateNavigator();

				Load(nav.SelectSingleNode(keyDesignMode));

				return true;
			}
			catch
			{
				return false;
			}
		
		}

		/// <summary>
		/// Handles ToolGroups and Tool children in document order. A tool's group is looked up when
		/// its Tool element is read, so groups listed after that tool are not found.
		/// </summary>
		protected void Load(IXPathNavigable nodeNavigable)
		{
			if (nodeNavigable == null)
			{
				return;
			}
			XPathNavigator nav = nodeNavigable.CreateNavigator();
			XPathNodeIterator children = nav.SelectChildren(XPathNodeType.Element);
			string version = nav.GetAttribute(keyVersion, string.Empty);
			while (children.MoveNext())
			{
				XPathNavigator child = children.Current;
				string childName = child.Name;
				if (string.Equals(childName, keyToolGroups, StringComparison.OrdinalIgnoreCase))
				{
					LoadGroups(child);
				}
				else if (string.Equals(childName, keyTool, StringComparison.OrdinalIgnoreCase))
				{
					LoadTool(child);
				}
			}
		}
		
		/// <summary>
		/// Scans the personal templates and personal content folders. Each file whose extension is
		/// exactly "dvc" (case-sensitive) becomes a gadget in the templates folder, and the
		/// original is deleted only if CreateGadget succeeds.
		/// </summary>
		protected void LoadLegacyComponents()
		{
			string[] directories =
			{
				_appMngr.AppUI.AppStrings[(int)ProjectSys.StringId.PERSONAL_TEMPLATES_PATH],
				_appMngr.AppUI.AppStrings[(int) ProjectSys.StringId.PERSONAL_CONTENT_PATH]
			};
			foreach (string directory in directories)
			{
				foreach (string filename in Directory.GetFiles(directory))
				{
					string extension = Path.GetExtension(filename);
					if (!string.IsNullOrEmpty(extension))
					{
						extension = extension.TrimStart('.');
						if (string.Compare(extension, "dvc") == 0)
						{
							// A null stream means the file is not compressed, so it is read as
							// plain XML instead.
							FileStream fs = XmlHelper.GetCompressedFileStream(filename);
							GZipStream gzFile = null;
							XPathDocument xmlDoc = null;
							try
							{
								if (fs != null)
								{
									gzFile = new GZipStream(fs, CompressionMode.Decompress);
									xmlDoc = new XPathDocument(gzFile);
								}
								else
								{
									xmlDoc = new XPathDocument(filename);
								}
							}
							catch
							{
								// A read failure leaves the whole method, so the remaining files
								// in both folders are not processed.
								return;
							}
							XPathNavigator navigator = xmlDoc.CreateNavigator();
							LegacyDesignComponent legacyComp = LoadLegacyComponent(navigator.SelectSingleNode("Component"));
							legacyComp.FilePath = filename;
							if (fs != null)
							{
								gzFile.Close();
								fs.Close();
							}
							// Drops the last four characters (".dvc") to get the base name, then
							// asks for an unused gadget file name in the templates folder. An
							// empty result skips this file.
							string newFilename = Utilities.GetUniqueFileName(filename.Substring(0, filename.Length - 4),
								FileExtensionManager.GetDefaultExtension(FileType.Gadget),
								_appMngr.AppUI.AppStrings[(int)ProjectSys.StringId.PERSONAL_TEMPLATES_PATH]);
							if (string.IsNullOrEmpty(newFilename))
							{
								continue;
							}
							NewGadgetData nd = new NewGadgetData();
							nd.Properties = new ContentPropertyList();
							nd.Properties[ContentPropertyList.Type.Description] = legacyComp.Description;
							nd.Properties[ContentPropertyList.Type.CreatedBy] = legacyComp.Author;
							nd.Properties[ContentPropertyList.Type.CreatedWith] = _appMngr.HostProduct.ToString();
							nd.Properties[ContentPropertyList.Type.Target] = _appMngr.Product.ToString();
							nd.Atom = legacyComp.Atom;
							nd.DestFilename = newFilename;
							if (MpsGadget.CreateGadget(nd))
							{
								try
								{
									// A delete failure is ignored, so the .dvc file stays and is
									// converted again on the next load.
									File.Delete(filename);
								}
								catch (Exception)
								{
									//trap any error
								}
							}
						}
					}
				}
			}				
		}

		/// <summary>
		/// Reads the value attribute of the name, description, author and dateCreated elements.
		/// componentType goes through LoadToolAtom, and unknown elements are ignored.
		/// </summary>
		protected LegacyDesignComponent LoadLegacyComponent(IXPathNavigable nodeNavigable)
		{
			XPathNodeIterator children = nodeNavigable.CreateNavigator().SelectChildren(XPathNodeType.Element);
			LegacyDesignComponent legacyComp = new LegacyDesignComponent();
			while (children.MoveNext())
			{
				XPathNavigator child = children.Current;
				string childName = child.Name;
				if (string.Equals(childName, keyName, StringComparison.OrdinalIgnoreCase))
				{
					legacyComp.Name = child.GetAttribute(keyValue, string.Empty);
				}
				else if (string.Equals(childName, keyDescription, StringComparison.OrdinalIgnoreCase))
				{
					legacyComp.Description = child.GetAttribute(keyValue, string.Empty);
				}
				else if (string.Equals(childName, keyAuthor, StringComparison.OrdinalIgnoreCase))
				{
					legacyComp.Author = child.GetAttribute(keyValue, string.Empty);
				}
				else if (string.Equals(childName, keyDateCreated, StringComparison.OrdinalIgnoreCase))
				{
					// An empty or malformed value leaves DateCreated at its default.
					DateTime created;
					if (DateTime.TryParse(child.GetAttribute(keyValue, string.Empty), out created))
					{
						legacyComp.DateCreated = created;
					}
				}
				else if (string.Equals(childName, "componentType", StringComparison.OrdinalIgnoreCase))
				{
					LoadToolAtom(child, legacyComp);
				}
			}
			if (legacyComp.Atom != null)
			{
				// The preview image is made only when LoadToolAtom managed to build an atom.
				legacyComp.Image = legacyComp.Atom.CreateBitmap(true, new PointF(1, 1));
			}
			return legacyComp;
		}

		/// <summary>
		/// Stored names must match an enum name exactly for Enum.IsDefined. For example, "crossing"
		/// is not defined and falls back to Crossing.
		/// </summary>
		protected void LoadPrefsFromSettings()
		{
			string strValue = LWDataManager.DesignSettings.GetString(keyselectionType, "Crossing");
			if (Enum.IsDefined(typeof(SelectionType), strValue))
			{
				_selectionType = (SelectionType)Enum.Parse(typeof(SelectionType), strValue);
			}
			else
			{
				_selectionType = SelectionType.Crossing;
			}
			strValue = LWDataManager.DesignSettings.GetString(keyDefaultTool, "Selector");
			if (Enum.IsDefined(typeof(DesignToolType), strValue))
			{
				_defaultTool = (DesignToolType)Enum.Parse(typeof(DesignToolType), strValue);
			}
			else
			{
				_defaultTool = DesignToolType.Selector;
			}
			this.RevertToSelectorTool = LWDataManager.DesignSettings.GetBoolean(keyRevertToSelectorTool, true);

			_gridVisible = LWDataManager.DesignSettings.GetBoolean(keyGridVisible, false);
			_gridSnap = LWDataManager.DesignSettings.GetBoolean(keyGridSnap, false);
			_gridSize = LWDataManager.DesignSettings.GetInteger(keyGridSize, 5);
			UiArrayOp.SpraySpacingX = LWDataManager.DesignSettings.GetInteger(keySpraySpacingX, 5);
			UiArrayOp.SpraySpacingY = LWDataManager.DesignSettings.GetInteger(keySpraySpacingY, 5);
		}

		/// <summary>
		/// Each group element needs a type attribute naming a DesignToolGroupType and an
		/// addtocontentpane attribute of "true" or "false". Otherwise Parse throws, and
		/// LoadConfigFile stops loading.
		/// </summary>
		protected void LoadGroups(IXPathNavigable nodeNavigable)
		{
			XPathNodeIterator children = nodeNavigable.CreateNavigator().SelectChildren(XPathNodeType.Element);
			while (children.MoveNext())
			{
				XPathNavigator child = children.Current;
				if (string.Equals(child.Name, keyGroup, StringComparison.OrdinalIgnoreCase))
				{
					_toolGroupList.Add(new DesignToolGroup
						((DesignToolGroupType)Enum.Parse(typeof(DesignToolGroupType), child.GetAttribute(keyType, string.Empty)),
						child.GetAttribute(keyValue, string.Empty),
						child.GetAttribute(keyIcon, string.Empty),
						Boolean.Parse(child.GetAttribute(keyAddToContentPane, string.Empty))));
				}
			}
		}

		/// <summary>
		/// Before the first MoveNext, the iterator's Current is the Tool element itself, so the
		/// tool type comes from that element's own value attribute.
		/// </summary>
		protected void LoadTool(IXPathNavigable nodeNavigable)
		{
			XPathNodeIterator children = nodeNavigable.CreateNavigator().SelectChildren(XPathNodeType.Element);
			DesignToolType index = (DesignToolType)Enum.Parse(typeof(DesignToolType), children.Current.GetAttribute(keyValue, string.Empty));
			// Types outside Selector..MAX_DESIGN_TOOL-1 are ignored rather than indexing past the
			// table.
			if (index < DesignToolType.Selector || index >= DesignToolType.MAX_DESIGN_TOOL)
			{
				return;
			}
			DesignTool tool = _toolList[(int)index];
			while (children.MoveNext())
			{
				XPathNavigator child = children.Current;
				string childName = child.Name;
				// Every child element keeps its data in a value attribute. The icon element also
				// carries a highlight attribute.
				string valStr = child.GetAttribute(keyValue, string.Empty);
				if (string.Equals(childName, keyOp, StringComparison.OrdinalIgnoreCase))
				{
					tool.OpType = (DesignOpType)Enum.Parse(typeof(DesignOpType), valStr);
				}
				else if (string.Equals(childName, keyName, StringComparison.OrdinalIgnoreCase))
				{
					tool.Name = valStr;
				}
				else if (string.Equals(childName, keyDescription, StringComparison.OrdinalIgnoreCase))
				{
					tool.Description = valStr;
				}
				else if (string.Equals(childName, keyIcon, StringComparison.OrdinalIgnoreCase))
				{
					tool.Icon = valStr;
					tool.HighLightIcon = child.GetAttribute(keyHighlight, string.Empty);
				}
				else if (string.Equals(childName, keyRepeatable, StringComparison.OrdinalIgnoreCase))
				{
					// bool.Parse accepts only "true" or "false" in any letter case, so any other
					// value throws and ends config loading.
					tool.IsRepeatable = bool.Parse(valStr);
				}
				else if (string.Equals(childName, keyDraggable, StringComparison.OrdinalIgnoreCase))
				{
					tool.IsDraggable = bool.Parse(valStr);
				}
				else if (string.Equals(childName, keyIsPowerUser, StringComparison.OrdinalIgnoreCase))
				{
					tool.IsPowerUser = bool.Parse(valStr);
				}
				else if (string.Equals(childName, keyDefault, StringComparison.OrdinalIgnoreCase))
				{
					tool.IsDefaultTool = bool.Parse(valStr);
				}
				else if (string.Equals(childName, keyGroup, StringComparison.OrdinalIgnoreCase))
				{
					// Matched by group name, case-insensitively. A name with no loaded group sets
					// Group to null.
					tool.Group = _toolGroupList.Find(group =>
					{
						if (string.Equals(group.Name, valStr, StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
						return false;
					});
				}
				else if (string.Equals(childName, keyParent, StringComparison.OrdinalIgnoreCase))
				{
					// Only the name is stored here. Load resolves it to a tool after the whole
					// file is read, because the parent may appear later.
					tool.ParentName = valStr;
				}
				else if (string.Equals(childName, keyToolAtom, StringComparison.OrdinalIgnoreCase))
				{
					LoadToolAtom(child, tool);
				}
			}
		}

		/// <summary>
		/// The class attribute is a type name for Type.GetType, and the key attribute names the
		/// child element that holds the atom's data. The atom is built with that type's MainWindow
		/// constructor, public or not, and then loads itself from that child. An empty class or
		/// key, a missing child, an unknown type or a missing constructor leaves Atom unchanged.
		/// </summary>
		protected void LoadToolAtom(IXPathNavigable nodeNavigable, DesignToolBase tool)
		{
			XPathNavigator nav = nodeNavigable.CreateNavigator();
			tool.Class = nav.GetAttribute(keyClass, string.Empty);
			tool.Key = nav.GetAttribute(keyKey, string.Empty);
			if (tool.Class.Length == 0 || tool.Key.Length == 0)
			{
				return;
			}
			XPathNavigator atomNav = nav.SelectSingleNode(tool.Key);
			if (atomNav == null)
			{
				return;
			}
			Type atomType = Type.GetType(tool.Class);
			if (atomType != null)
			{
				ConstructorInfo info;
				info = atomType.GetConstructor(
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
					null,
					new Type[] { typeof(MainWindow) },
					null);
				if (info != null)
				{
					tool.Atom = (Atom.Atom)info.Invoke(new object[] { _toolMainWnd });
					tool.Atom.Load(atomNav, false);
				}
			}
		}

		#endregion

		#region Config and user settings saving

		/// <summary>
		/// Does nothing when no settings store is present.
		/// </summary>
		public void SaveUserSettings()
		{
			if (LWDataManager.DesignSettings == null)
			{
				return;
			}
			LWDataManager.DesignSettings.SetString(keyselectionType, _selectionType.ToString());
			// DynamicSelector is never saved as the default. It is stored as Selector, and the
			// in-memory default changes to Selector too.
			if (_defaultTool == DesignToolType.DynamicSelector)
			{
				_defaultTool = DesignToolType.Selector;
			}
			LWDataManager.DesignSettings.SetString(keyDefaultTool, _defaultTool.ToString());
			LWDataManager.DesignSettings.SetBoolean(keyRevertToSelectorTool, this.RevertToSelectorTool);

			LWDataManager.DesignSettings.SetBoolean(keyGridVisible, _gridVisible);
			LWDataManager.DesignSettings.SetBoolean(keyGridSnap, _gridSnap);
			LWDataManager.DesignSettings.SetInteger(keyGridSize, _gridSize);
			LWDataManager.DesignSettings.SetInteger(keySpraySpacingX, UiArrayOp.SpraySpacingX);
			LWDataManager.DesignSettings.SetInteger(keySpraySpacingY, UiArrayOp.SpraySpacingY);
		}

		#endregion
		#endregion

	}
}
