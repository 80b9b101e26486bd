using PelteMex.WinControls;
using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.LWData;

namespace PelteMex.Atom
{
    #region SearchBox
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class ThorSearchBox : AtomOpen
    {
        /// <summary>
        /// Element name written by Save and returned as XmlNode_ObjectProp.
        /// </summary>
        public static String XmlNode_Object = "SearchBox";
        
        #region Instance Data
        /// <summary>
        /// Set by the GridRows/GridColumns setters and consumed in OnUpdateLayout to re-place the
        /// templates once.
        /// </summary>
        private bool _gridChange;
        private bool _showFolders;
        private AtomScrollType _scrollOrientation;
        private FillOrder _fillOrder;
        private FolderOrder _folderOrder;
        /// <summary>
        /// Index 0 is the result template, index 1 the folder template; every method relies on this
        /// fixed order.
        /// </summary>
        private ResultButton[] _tmplBtns;
        private bool _syncLoad;
        private String _source;
        #endregion

        #region XML Strings
        private static String XmlNode_SearchSource = "searchSource";
        private static String XmlNode_FillOrder = "fillOrder";
        private static String XmlNode_FolderOrder = "folderOrder";
        private static String XmlNode_ShowFolders = "showFolders";
        private static String XmlNode_ResultTemplate = "resultTemplate";
        private static String XmlNode_FolderTemplate = "folderTemplate";
        private static String XmlNode_SyncLoad = "syncLoad";

        /// <summary>
        /// Written as the version attribute by Save; Load does not read it.
        /// </summary>
        private static readonly string _currentVersion = "1.0";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainWindow">The window this Atom belongs to</param>
        public ThorSearchBox(MainWindow mainWindow) :
            base(mainWindow)
        {
            _gridChange = false;
            _scrollOrientation = AtomScrollType.Vertical;
            _fillOrder = FillOrder.RowCol;
            _folderOrder = FolderOrder.Beginning;
            _showFolders = true;
            // Both templates are created here so later code can index them without null checks.
            _tmplBtns = new ResultButton[2];
            _syncLoad = false;
            _source = null;

            _tmplBtns[0] = new ResultButton(mainWindow);
            _tmplBtns[1] = new ResultButton(mainWindow);

            // Would not be modified if Grid3x3 button was clicked from modal buttons
            LayoutType = AtomLayoutType.Grid;
            GridInsert = AtomGridInsertType.ShiftRight;
            ArrangeBy = AtomArrangeType.Row;
            GridSnap = AtomGridSnapType.Fill;

            // AtomObject properties.
            Capabilities = Capability.Editable | Capability.Modifiable | Capability.Movable |
                Capability.Saveable | Capability.Swappable | Capability.Sizable;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainWindow">The window this Atom belongs to</param>
        /// <param name="node"></param>
        /// <param name="bDisplay">True if we plan to display this atom, otherwise false.</param>
        public ThorSearchBox(MainWindow mainWindow, XPathNavigator node, bool bDisplay)
            : this(mainWindow)
        {
            Load(node, bDisplay);
        }

        /// <summary>
        /// Button template
        /// </summary>
        public Button ButtonTemplate
        {
            get { return _tmplBtns[0]; }
        }

        /// <summary>
        /// Folder template
        /// </summary>
        public Button FolderTemplate
        {
            get { return _tmplBtns[1]; }
        }

        /// <summary>
        /// Name of the type of this atom in a human-readable/localizable form
        /// </summary>
        public override string FriendlyObjectName
        {
            get { return "Search Box"; }
        }

        /// <summary>
        /// XmlNode_ObjectProp
        /// </summary>
        public override string XmlNode_ObjectProp
        {
            get { return XmlNode_Object; }
        }

        /// <summary>
        /// Atom events that this Atom has script in case the user wants to add their own
        /// script.
        /// </summary>
        public override ScriptEventType SupportedEventTypes
        {
            get
            {
                ScriptEventType stype = base.SupportedEventTypes;
                if (LWDataManager.IsPowerUser)
                    stype |= ScriptEventType.Scroll;
                return stype;
            }
        }
        /// <summary>
        /// Class type for theme shopping
        /// </summary>
        public override Theme.Class ClassType
        {
            get { return Theme.Class.Button; }
        }
        #endregion Instance Methods

        #region Persistence

        /// <summary>
        /// Load Atom Information
        /// </summary>
        /// <param name="node">Node in XML document</param>
        /// <param name="bDisplay"></param>
        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            // Unknown child elements are skipped, and missing ones leave the constructor defaults
            // in place.
            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext())
            {
                XPathNavigator propNode = iter.Current;
                String nodeName = propNode.Name;
                String value = propNode.GetAttribute(XmlAttr_Value, String.Empty);
                // The base class's own element is delegated back to base.Load.
                if (String.Equals(nodeName, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    base.Load(propNode, bDisplay);
                }
                else if (String.Equals(nodeName, XmlNode_SearchSource, StringComparison.OrdinalIgnoreCase))
                {
                    _source = value;
                }
                else if (String.Equals(nodeName, XmlNode_FillOrder, StringComparison.OrdinalIgnoreCase))
                {
                    // Unparseable values fall back to the same defaults the constructor sets.
                    _fillOrder = (FillOrder)TextConverter.Enum(typeof(FillOrder), value, FillOrder.RowCol);
                }
                else if (String.Equals(nodeName, XmlNode_FolderOrder, StringComparison.OrdinalIgnoreCase))
                {
                    _folderOrder = (FolderOrder)TextConverter.Enum(typeof(FolderOrder), value, FolderOrder.Beginning);
                }
                else if (String.Equals(nodeName, XmlNode_ShowFolders, StringComparison.OrdinalIgnoreCase))
                {
                    _showFolders = TextConverter.Bool(value, true);
                }
                else if (String.Equals(nodeName, XmlNode_ResultTemplate, StringComparison.OrdinalIgnoreCase))
                {
                    // The template's Button element sits nested inside the resultTemplate wrapper
                    // written by Save.
                    _tmplBtns[0].Load(propNode.SelectSingleNode(Button.XmlNode_Object), bDisplay);
                }
                else if (String.Equals(nodeName, XmlNode_FolderTemplate, StringComparison.OrdinalIgnoreCase))
                {
                    _tmplBtns[1].Load(propNode.SelectSingleNode(Button.XmlNode_Object), bDisplay);
                }
                else if (String.Equals(nodeName, XmlNode_SyncLoad, StringComparison.OrdinalIgnoreCase))
                {
                    _syncLoad = TextConverter.Bool(value, false);
                }
            }

            // Always reports success; bad values are absorbed by the defaults above.
            return true;
        }

        /// <summary>
        /// Save atom information to an xml document.
        /// </summary>
        /// <param name="writer">Xml writer pointed at the destination xml file.</param>
        public override void Save(XmlWriter writer)
        {
            // Child order here is not required by Load, which matches elements by name in any
            // order.
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString("version", _currentVersion);
            writer.WriteAttributeString(XmlNode_Name, Name);

            Atom.WriteXmlValue(writer, XmlNode_FillOrder, _fillOrder.ToString());
            Atom.WriteXmlValue(writer, XmlNode_FolderOrder, _folderOrder.ToString());
            Atom.WriteXmlValue(writer, XmlNode_ShowFolders, _showFolders.ToString());
            
            // A null source is omitted, so reloading leaves _source null rather than empty.
            if (_source != null)
            {
                writer.WriteStartElement(XmlNode_SearchSource);
                writer.WriteAttributeString(XmlAttr_Value, _source);
                writer.WriteEndElement();
            }

            writer.WriteStartElement(XmlNode_ResultTemplate);
            _tmplBtns[0].Save(writer);
            writer.WriteEndElement();

            writer.WriteStartElement(XmlNode_FolderTemplate);
            _tmplBtns[1].Save(writer);
            writer.WriteEndElement();

            Atom.WriteXmlValue(writer, XmlNode_SyncLoad, _syncLoad.ToString());

            // The base properties are written inside this element, which is how Load finds them as
            // a child node.
            base.Save(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Get atom property enumerator.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator GetPropertyEnumerator()
        {
            // Property pane entries for the search box; the ones under IsPowerUser appear only for
            // power users.
            yield return (new PropertyPaneProperty("GridRows", 30));
            yield return (new PropertyPaneProperty("GridColumns", 31));
            yield return (new PropertyPaneProperty("GridInsert", 33));
            yield return (new PropertyPaneProperty("GridSnap", 34));
            yield return (new PropertyPaneProperty("GridVisible", 35));
            yield return (new PropertyPaneProperty("GridMargin", 32));
            yield return (new PropertyPaneProperty("SubClassId", 5));
			yield return (new PropertyPaneProperty("Shape", 6));
            yield return (new PropertyPaneProperty("BkgImage", 52));
			yield return (new PropertyPaneProperty("BkgImagePressed", 53));
			yield return (new PropertyPaneProperty("BkgImageHot", 54));
			yield return (new PropertyPaneProperty("BkgImageWrap", 55));
            yield return (new PropertyPaneProperty("BgColor", 7));
            yield return (new PropertyPaneProperty("BgGradient", 8));
            yield return (new PropertyPaneProperty("BgGradientColor", 9));
            yield return (new PropertyPaneProperty("BorderColor", 10));
            yield return (new PropertyPaneProperty("BorderWidth", 11));
            yield return (new PropertyPaneProperty("BorderStyle", 12));
            yield return (new PropertyPaneProperty("Hidden", 14));
            yield return (new PropertyPaneProperty("Disabled", 15));
            yield return (new PropertyPaneProperty("Selectable", 46));
            yield return (new PropertyPaneProperty(XmlNode_Locked, 20));
			yield return new PropertyPaneProperty(XmlNode_Scannable, 59);
            yield return (new PropertyPaneProperty("Name", 16));
            yield return (new PropertyPaneProperty("Events", 17));
            yield return (new PropertyPaneProperty("AudioCue", 1000));
            yield return (new PropertyPaneProperty("DragType", 50));
            yield return (new PropertyPaneProperty("HorizontalAlignment", 57));
            yield return (new PropertyPaneProperty("VerticalAlignment", 58));
			yield return new PropertyPaneProperty(Atom.XmlNode_ClientMargin, 63);
            yield return (new PropertyPaneProperty("FillOrder", 1000));
            yield return (new PropertyPaneProperty("FolderOrder", 1000));
            yield return (new PropertyPaneProperty("ShowFolders", 1000));
            yield return (new PropertyPaneProperty("SearchSource", 1000));
            if (LWDataManager.IsPowerUser)
            {
                yield return (new PropertyPaneProperty("GroupScanType", 1000));
                yield return (new PropertyPaneProperty("HostOverrideSwipeStyle", 1000));
                yield return (new PropertyPaneProperty("HostOverrideScrollVisibility", 1000));
                yield return (new PropertyPaneProperty("HostOverrideScrollSize", 1000));
                yield return (new PropertyPaneProperty("Scrollable", 1000));
                yield return (new PropertyPaneProperty("SwipeStyle", 1000));
                yield return (new PropertyPaneProperty("ScrollVisibility", 1000));
                yield return (new PropertyPaneProperty("SyncLoad", 1000));
            }
        }

        #endregion Persistence

        #region Public

        /// <summary>
        /// Grid rows.  AtomGridView will call this when we've been added to a notebook.
        /// </summary>
        public override int GridRows
        {
            // Flag the change before applying it so the next layout pass re-inserts the templates
            // into the resized grid.
            set
            {
                _gridChange = true;
                base.GridRows = value;
            }

            get
            {
                return base.GridRows;
            }
        }

        /// <summary>
        /// Grid columns.  AtomGridView will call this when we've been added to a notebook.
        /// </summary>
        public override int GridColumns
        {
            set
            {
                _gridChange = true;
                base.GridColumns = value;
            }

            get
            {
                return base.GridColumns;
            }
        }

        /// <summary>
        /// Activate/inactivate the atom based on its current visible state.
        /// </summary>
        /// <param name="bActivate">Flag if we are activating or inactivating the atom</param>
        public override void OnActivate(bool bActivate)
        {
            base.OnActivate(bActivate);
        }

        #endregion

        #region Virtual

        /// <summary>
        /// Check to see if a child is valid.
        /// </summary>
        /// <param name="child">The child trying to be added to the ThorSearchBox</param>
        /// <param name="type">the type of the child</param>
        /// <returns>true if the child is added, false otherwise</returns>
        protected override bool CanAddChild(Atom child, Type type)
        {
            // No children can be added by users; the templates are placed through InsertAtPos in
            // LayoutForMode instead.
            return false;
        }

        /// <summary>
        /// FillOrder.  Not yet supported
        /// </summary>
        public FillOrder FillOrder
        {
            get { return _fillOrder; }
            set
            {
                if (_fillOrder != value)
                {
                    _fillOrder = value;
                    // Layout is redone only on an actual change, avoiding redundant template
                    // insertion.
                    LayoutForMode();
                }
            }
        }

        /// <summary>
        /// FolderOrder.  Not yet supported
        /// </summary>
        public FolderOrder FolderOrder
        {
            get { return _folderOrder; }
            set
            {
                if (_folderOrder != value)
                {
                    _folderOrder = value;
                    LayoutForMode();
                }
            }
        }
        
        /// <summary>
        /// ShowFolders
        /// </summary>
        public bool ShowFolders
        {
            get { return _showFolders; }
            set
            {
                if (_showFolders != value)
                {
                    _showFolders = value;

                    // Remove cached folder and result templates
                    RemoveChild(_tmplBtns[0]);
                    RemoveChild(_tmplBtns[1]);

                    LayoutForMode();
                }
            }
        }

        /// <summary>
        /// SyncLoad
        /// </summary>
        public bool SyncLoad
        {
            get { return _syncLoad; }
            set { _syncLoad = value; }
        }

        /// <summary>
        /// Which topic form to query
        /// </summary>
        public String SearchSource
        {
            get { return _source; }
            set { _source = value; }
        }

        #endregion Virtual

        /// <summary>
        /// DrawSearchBox on a device context.
        /// </summary>
        /// <param name="dc">A device context.</param>
        protected override void OnDraw(AtomDC dc)
        {
            ControlState id = ControlState.Normal;
            if (!this.Enabled)
                id = ControlState.Disabled;

            // The background image is used only when it has an image for the current state;
            // otherwise the property helper draws the plain fill.
            if (_bkgImage != null && _bkgImage.HasStateImage(id))
            {
                DrawBkgImage(dc, id);
            }
            else
            {
                _propHelper.Draw(dc, LocalRect, id);
            }
        }

        /// <summary>
        /// Handle actual size recalc.
        /// </summary>
        protected override void OnUpdateLayout()
        {
            // Templates are made movable only for the base layout pass, because the grid view
            // refuses to move atoms that are not movable; they are locked again straight after.
            EnableTemplateMove(true);
            base.OnUpdateLayout();
            EnableTemplateMove(false);
            
            // Runs after the base layout so the templates are placed using the updated grid size.
            if (_gridChange)
            {
                _gridChange = false;
                LayoutForMode();
            }
        }

        /// <summary>
        /// Parent
        /// </summary>
        protected override void OnSetParent()
        {
            base.OnSetParent();
            // Templates are laid out only while designing; at runtime nothing is inserted on
            // parenting.
            if (Mode == ApplicationMode.Design)
            {
                LayoutForMode();
            }
        }

        /// <summary>
        /// Copy the contents of one Atom into another. Do not change the parent
        /// and id of the copy.
        /// </summary>
        /// <param name="sourceAtom">The atom being copied</param>
        /// <param name="isCopy">if this is a copy as opposed to a clone</param>
        /// <param name="fullCopy">Do a full copy if true (used in cloning child atoms).</param>
        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            // A source of another type is ignored completely, including the base copy.
            ThorSearchBox srcSrchBox = sourceAtom as ThorSearchBox;
            if (srcSrchBox == null)
                return;

            _showFolders = srcSrchBox._showFolders;
            _scrollOrientation = srcSrchBox._scrollOrientation;
            _fillOrder = srcSrchBox._fillOrder;
            _folderOrder = srcSrchBox._folderOrder;
            _source = srcSrchBox._source;

            // Templates are copied into this box's own instances rather than shared, keeping the
            // per-instance template array.
            _tmplBtns[0].Copy(srcSrchBox._tmplBtns[0]);
            _tmplBtns[1].Copy(srcSrchBox._tmplBtns[1]);

            _syncLoad = srcSrchBox._syncLoad;

            base.CopyOrClone(sourceAtom, isCopy, fullCopy);
        }

        /// <summary>
        /// Verify that a search query exists for the given query type
        /// </summary>
        /// <returns>True if a query exists</returns>
        private bool ExecuteSearchQuery()
        {
             
            return false;
        }

        /// <summary>
        /// Get results from WordList
        /// </summary>
        /// <returns></returns>
        private bool QueryWordList()
        {
            return false;
        }

        /// <summary>
        /// Get results from TalkTopics
        /// </summary>
        /// <returns></returns>
        private bool QueryTalkTopic()
        {
            return false;
        }

        /// <summary>
        /// Remove any cached search results
        /// </summary>
        private void ClearSearchResults()
        {
            // Argument false passed to RemoveChildren, whose meaning is not shown here.
            RemoveChildren(false);
        }

        /// <summary>
        /// LayoutForMode
        /// </summary>
        private void LayoutForMode()
        {
            // Design mode shows the templates so authors can style them; runtime mode runs the
            // search instead.
            if (Mode == ApplicationMode.Design)
            {
                // The result template always goes in the top-left cell.
                AtomInsertPos pos = new AtomInsertPos(0, 0);
                // Always showing result button
                InsertAtPos(_tmplBtns[0], pos, null);
                if (_showFolders)
                {
                    // if space, show result and folder on first row
                    if (GridColumns > 1)
                        pos.X = 1;
                    else
                    {
                        pos.X = 0;
                        pos.Y = 1;
                    }
                    InsertAtPos(_tmplBtns[1], pos, null);
                }
            }
            else if (Mode == ApplicationMode.Use)
            {
                // The return value is ignored.
                ExecuteSearchQuery();
            }
        }

        /// <summary>
        /// Enable a template for move
        /// Gridview won't let moves happen if the Atom isn't a child of the ThorSearchBox.
        /// For this reason, template moves must only occur at specific points (i.e. layout)
        /// </summary>
        /// <param name="enable">enable or disable template</param>
        private void EnableTemplateMove(bool enable)
        {
            if (enable)
            {
                _tmplBtns[0].AddCapabilities(Capability.Movable);
                _tmplBtns[1].AddCapabilities(Capability.Movable);
            }
            else
            {
                _tmplBtns[0].RemoveCapabilities(Capability.Movable);
                _tmplBtns[1].RemoveCapabilities(Capability.Movable);
            }
        }
    }
    #endregion Class
}
