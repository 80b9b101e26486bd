/*
 * Exposes a TabControl atom to scripted actions. Script tab numbers are 1-based doubles, and the
 * code turns them into the control's 0-based int indices by truncating and then subtracting one.
 * Each per-tab member fetches its tab through _tabControl.GetTab. For a missing tab it does
 * nothing or returns a fallback: null, false or LabelOnlyCenter. The setters for a tab's label,
 * symbol, layout or visibility invalidate the whole control after the change. NewTabControl
 * creates the control with one initial tab, and GetTab wraps a single tab in an AtomTabRef for
 * tab-level actions.
 */
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.LWData;
using Atom = PelteMex.Atom.Atom;
using JetBrains.Annotations;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAtom {
    [ActionAttr(ClassC = "this_DescriptionKey",
        Category = ActionCategory.TabControl)]
    public class AtomTabControlRef : AtomRef {
        #region members
        // renaming these class member variables to match their typical names
        // in other classes (Atom/Grid.cs, Atom/Pic.cs etc) seems to mess up
        // the query list
        public TabControl _tabControl;
        #endregion

        #region constructors

        /// <summary>
        /// Keeps the control in _tabControl for the tab members here, besides handing it to the
        /// base AtomRef.
        /// </summary>
        public AtomTabControlRef(TabControl tabControl) : base(tabControl) {
            _tabControl = tabControl;
        }
        #endregion
        #region aseatom object interface
        /// <summary>
        /// Returns null instead of throwing when the atom is null or not a TabControl.
        /// </summary>
        public static AtomTabControlRef CreateFromAtom(Atom.Atom atom) {
            var tabCtrl = atom as TabControl;
            if (tabCtrl == null) return null;
            return new AtomTabControlRef(tabCtrl);
        }
        #endregion
        #region private instance methods
        /// <summary>
        /// Resolves the TabControl behind context.ThisObject. The exact-type check plus
        /// IsSubclassOf accepts AtomTabControlRef and any derived type, and any other object, or no
        /// object, yields null. Being static, it reads from the context rather than from this
        /// instance's _tabControl.
        /// </summary>
        [Pure]
        private static TabControl TabCtrl(AtomContext context) {
            if (context.ThisObject == null) return null;
            var thisObjectType = context.ThisObject.GetType();
            if (thisObjectType == typeof(AtomTabControlRef)
                || thisObjectType.IsSubclassOf(typeof(AtomTabControlRef))) {
                return ((AtomTabControlRef)context.ThisObject)._tabControl;
            }
            return null;
        }

        #endregion

        #region object public actions - variables
        /// <summary>
        /// Script tab numbers start at 1. The getter adds one to the active 0-based index, and the
        /// setter truncates and then subtracts one, so setting 2.7 selects index 1, the second tab.
        /// </summary>
        public double CurrentTab {
            [Pure, ActionAttr(DescriptionC = "GetCurrentTab_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetCurrentTab_object_desc")]
            get {
                return _tabControl.GetActiveTabIndex() + 1;
            }
            [ActionAttr(
                DescriptionC = "SetCurrentTab_DescriptionKey"
            )]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetCurrentTab_object_desc")]
            [param: ActionParam(DescriptionC = "SetCurrentTab_value_desc")]
            set {
                _tabControl.SetActiveTab((int) value - 1);
            }
        }

        /// <summary>
        /// The setter truncates toward zero, so 120.9 becomes a width of 120. The getter returns
        /// the stored int widened to double.
        /// </summary>
        public double TabWidth {
            [Pure, ActionAttr(DescriptionC = "GetTabWidth_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetTabWidth_object_desc")]
            get {
                return _tabControl.TabWidth;
            }
            [ActionAttr(DescriptionC = "SetTabWidth_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetTabWidth_object_desc")]
            [param: ActionParam(DescriptionC = "SetTabWidth_value_desc")]
            set {
                _tabControl.TabWidth = (int) value;
            }
        }

        /// <summary>
        /// Uses the same truncating double-to-int conversion as TabWidth, so fractional heights are
        /// dropped.
        /// </summary>
        public double TabHeight {
            [Pure, ActionAttr(DescriptionC = "GetTabHeight_DescriptionKey")]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "GetTabHeight_object_desc")]
            get {
                return _tabControl.TabHeight;
            }
            [ActionAttr(
                DescriptionC = "SetTabHeight_DescriptionKey"
            )]
            [ActionParam(ParamType = ActionParamType.ScreenObject,
                DescriptionC = "SetTabHeight_object_desc")]
            [param: ActionParam(DescriptionC = "SetTabHeight_value_desc")]
            set {
                _tabControl.TabHeight = (int) value;
            }
        }
        #endregion
        #region object public actions - creation
        [ActionAttr(DescriptionC = "NewTabControl_DescriptionKey")]
        public static AtomTabControlRef NewTabControl(
            AtomContext context,
            [ActionParam(DescriptionC = "NewTabControl_name_desc")]
            string name,
            [ActionParam(DescriptionC = "NewTabControl_rect_desc")]
            AseRectangle rect
        ) {
            // The cast converts the script's AseRectangle into the System.Drawing.Rectangle that
            // the control is built with.
            var tabCtrl = new TabControl(context.MainWindow, (System.Drawing.Rectangle)rect);
            tabCtrl.Name = name;
            // add a tab and set the label to something more useful
            tabCtrl.TabPageCollection.Add("New Tab");
            // The first tab is added before AddAtomToCurrentPage receives the control, so the
            // control it receives already holds one tab labelled New Tab.
            AddAtomToCurrentPage(context, tabCtrl);
            return new AtomTabControlRef(tabCtrl);
        }
        #endregion
        #region object public actions - settings, maintenance

        [ActionAttr(DescriptionC = "AddTab_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "AddTab_object_desc")]
        public void AddTab(
            [ActionParam(DescriptionC = "SetTabLabel_label_desc",
                ParamType = ActionParamType.RichText)]
            string label
        ) {
            // Passes the label straight to TabPageCollection.Add. Unlike InsertTab, there is no
            // index to convert.
            _tabControl.TabPageCollection.Add(label);
        }

        [ActionAttr(DescriptionC = "InsertTab_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "InsertTab_object_desc")]
        public void InsertTab(
            [ActionParam(DescriptionC = "InsertTab_tabIndex_desc")]
            double tabIndex,
            [ActionParam(DescriptionC = "SetTabLabel_label_desc",
                ParamType = ActionParamType.RichText)]
            string label
        ) {
            // The 1-based tabIndex is truncated and lowered by one before Insert, so inserting at
            // 1 targets collection position 0 and inserting at 2.5 targets position 1.
            _tabControl.TabPageCollection.Insert((int) tabIndex - 1, label);
        }

        [ActionAttr(DescriptionC = "RemoveTab_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "RemoveTab_object_desc")]
        public void RemoveTab(
            [ActionParam(DescriptionC = "RemoveTab_tabIndex_desc")]
            double tabIndex
        ) {
                // Uses the same 1-based to 0-based conversion, so RemoveTab(3) removes collection
                // index 2. No GetTab lookup precedes the call, so whatever index results goes
                // straight to RemoveAt.
                _tabControl.TabPageCollection.RemoveAt((int) tabIndex - 1);
        }

        #endregion

        #region object public actions - tab manipulation
        [ActionAttr(DescriptionC = "GetTab_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetTab_object_desc")]
        public AtomTabRef GetTab(
            [ActionParam(DescriptionC = "GetTab_tabIndex_desc")]
            double tabIndex
        ) {
            // GetTab(1) looks up index 0. A null from the lookup becomes a null result rather than
            // an AtomTabRef around null.
            var tab = _tabControl.GetTab((int) tabIndex - 1);
            if (tab == null) return null;
            return new AtomTabRef(tab);
        }

        [ActionAttr(DescriptionC = "GetTabLabel_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetTabLabel_object_desc")]
        public string GetTabLabel(
            [ActionParam(DescriptionC = "GetTabLabel_tabIndex_desc")]
            double tabIndex
        ) {
            var tab = _tabControl.GetTab((int) tabIndex - 1);
            // The label is the text of the tab's SmartSymbol. A missing tab gives null.
            return tab != null ? tab.SmartSymbol.Text : null;
        }

        [ActionAttr(DescriptionC = "SetTabLabel_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetTabLabel_object_desc")]
        public void SetTabLabel(
            [ActionParam(DescriptionC = "SetTabLabel_tabIndex_desc")]
            double tabIndex,
            [ActionParam(DescriptionC = "SetTabLabel_label_desc",
                ParamType = ActionParamType.RichText)]
            string label
        ) {
            var tab = _tabControl.GetTab((int) tabIndex - 1);
            if (tab != null) {
                // The whole control is invalidated after the text changes, not just the tab.
                // Nothing happens for a missing tab.
                tab.SmartSymbol.Text = label;
                _tabControl.Invalidate();
            }
        }

        [ActionAttr(DescriptionC = "SetTabSymbol_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetTabSymbol_object_desc")]
        public void SetTabSymbol(
            [ActionParam(DescriptionC = "SetTabSymbol_tabIndex_desc")]
            double tabIndex,
            [ActionParam(DescriptionC = "SetTabSymbol_symId_desc",
                ParamType = ActionParamType.Symbol)]
            string symbolId
        ) {
            var tab = _tabControl.GetTab((int) tabIndex - 1);
            if (tab != null) {
                // The new SymbolReference is built from the id alone, without the media manager
                // that AtomSymbolRef.GetSymbolRef passes to its SymbolReference.
                tab.SmartSymbol.SymbolRef = new SymbolReference(symbolId);
                _tabControl.Invalidate();
            }
        }

        [ActionAttr(DescriptionC = "GetTabSymbol_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetTabSymbol_object_desc")]
        public string GetTabSymbol(
            [ActionParam(DescriptionC = "GetTabSymbol_tabIndex_desc")]
            double tabIndex
        ) {
            var tab = _tabControl.GetTab((int) tabIndex - 1);
            if (tab != null) {
                // Gives the identifier of the tab's current SymbolReference, or null when the tab
                // is missing or has no symbol reference.
                var symId = tab.SmartSymbol.SymbolRef;
                if (symId != null) {
                    return symId.Identifier;
                }
            }
            return null;
        }
        
        [ActionAttr(
            Flags = ActionFlags.PowerUser,
            DescriptionC = "SetTabSymbolLayout_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetTabSymbolLayout_object_desc")]
        public void SetTabSymbolLayout(
            [ActionParam(DescriptionC = "SetTabSymbolLayout_tabIndex_desc")]
            double tabIndex,
            [ActionParam(DescriptionC = "SetTabSymbolLayout_value_desc",
                ParamType = ActionParamType.Enum)]
            SmartSymLayout value) {
            var tab = _tabControl.GetTab((int) tabIndex - 1);
            if (tab != null && tab.SmartSymbol != null) {
                tab.SmartSymbol.SymbolLayout = value;
                _tabControl.Invalidate();
            }
        }

        [Pure, ActionAttr(
            Flags = ActionFlags.PowerUser,
            DescriptionC = "GetTabSymbolLayout_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetTabSymbolLayout_object_desc")]
        public SmartSymLayout GetTabSymbolLayout(
            [ActionParam(DescriptionC = "GetTabSymbolLayout_tabIndex_desc")]
            double tabIndex) {
            var tab = _tabControl.GetTab((int)tabIndex - 1);
            if (tab != null && tab.SmartSymbol != null) {
                return tab.SmartSymbol.SymbolLayout;
            }
            // Acts as the fallback when the tab or its SmartSymbol is missing, so callers always
            // get a layout value.
            return SmartSymLayout.LabelOnlyCenter;
        }

        [ActionAttr(
            Flags = ActionFlags.PowerUser,
            DescriptionC = "SetTabHidden_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "SetTabHidden_object_desc")]
        public void SetTabHidden(
            [ActionParam(DescriptionC = "SetTabHidden_tabIndex_desc")]
            double tabIndex,
            [ActionParam(DescriptionC = "SetTabHidden_value_desc",
                ParamType = ActionParamType.Bool)]
            bool value) {
            var tab = _tabControl.GetTab((int)tabIndex - 1);
            if (tab != null && tab.SmartSymbol != null) {
                // The action speaks of hiding, while the tab stores visibility, so the flag is
                // inverted: SetTabHidden(2, true) sets the second tab's TabVisible to false.
                tab.TabVisible = !value;
                _tabControl.Invalidate();
            }
        }

        [Pure, ActionAttr(
            Flags = ActionFlags.PowerUser,
            DescriptionC = "GetTabHidden_DescriptionKey")]
        [ActionParam(ParamType = ActionParamType.ScreenObject,
            DescriptionC = "GetTabHidden_object_desc")]
        public bool GetTabHidden(
            [ActionParam(DescriptionC = "GetTabHidden_tabIndex_desc")]
            double tabIndex) {
            var tab = _tabControl.GetTab((int)tabIndex - 1);
            // Inverts TabVisible the same way the setter does, and a missing tab reports false,
            // meaning not hidden.
            return tab != null && !tab.TabVisible;
        }

        #endregion
    }


}
