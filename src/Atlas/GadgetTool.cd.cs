/*
 * Builds the gadget browser control. The atlas reference, gadget project cache, history stack and
 * drag cursor are created before InitializeComponent. The list view settings and handlers come
 * after it, because _searchTB and _searchResultList exist only once InitializeComponent has run.
 * The two context menu items act on CurrentItem, the single selected list item, which is null when
 * nothing or more than one item is selected, and EditGadget and DeleteGadget return early on null.
 */
using System;
using System.Windows.Forms;
using System.Web;
using PelteMex.AppManager;
using PelteMex.LWData;
using PelteMex.Core;
using PelteMex.Interfaces;
using System.Drawing;
using PelteMex.WinControls;
using DataManager;
using ProjectSys;

namespace PelteMex.Atlas
{
    public partial class GadgetTool : UserControl, IDesignToolProvider
    {
        #region Constructor

        public GadgetTool(Atlas atlas)
        {
            _atlas = atlas;
            // The cache gets two labels from the atlas string table, taken at indices 21 and 18 in
            // that order.
            string[] resultTypes = new string[2];
            resultTypes[0] = _atlas.AppStrings[21];
            resultTypes[1] = _atlas.AppStrings[18];
            _gadgetCache = new ProjectCache(
                ProjectFileType.Gadget, resultTypes, true, false);

            _searchStack = new HistoryStack();
            // StackChanged keeps the back button's enabled state in step with the history, and
            // PostNavigate reloads the list after Back or Forward.
            _searchStack.StackChanged +=
                new HistoryStack.StackChangedEvent(_searchStack_StackChanged);
            _searchStack.PostNavigate +=
                new HistoryStack.PostNavigateEvent(_searchStack_PostNavigate);
            _dragCursor = new CustomCursor();

            // Must run before any use of _searchTB or _searchResultList, since it creates them.
            InitializeComponent();
            _searchTB.SetBackgroundImage(DesignerCore.Properties.Resources.sym_tool_search_bkg);

            // Initialize the context menu and its items
            _contextMenu = new ContextMenuStrip();

            _contextMenu.Items.Add("Edit...", null, OnEditGadget);
            _contextMenu.Items.Add("Delete...", null, OnDeleteGadget);

            _searchResultList.ListView.SearchType = SearchType.Gadgets;
            _searchResultList.ListView.BorderStyle = BorderStyle.None;
            _searchResultList.ListView.MultiSelect = false;
            _searchResultList.ListView.ItemFont = 
                new Font(DefaultFont, FontStyle.Bold);
            _searchResultList.ListView.View = View.Tile;
            // This fixed spacing holds only until the first resize, because OnSizeChanged replaces
            // it with the list's current width.
            _searchResultList.ListView.ColumnSpacing = 200;
            _searchResultList.ListView.LargeImgSize = new Size(40, 40);
            _searchResultList.ListView.MinLineHeight = 50;


            // Hook up event handlers
            _searchResultList.ListView.ItemSelectionChanged +=
                new DvListViewItemSelectionChangedEventHandler(
                    ListView_ItemSelectionChanged);
            _searchResultList.ListView.MouseDoubleClick +=
                new MouseEventHandler(ListView_MouseDoubleClick);
            _searchResultList.ListView.MouseDown +=
                new MouseEventHandler(ListView_MouseDown);
            _searchResultList.ListView.MouseMove +=
                new MouseEventHandler(ListView_MouseMove);
            _searchResultList.ListView.KeyDown +=
                new KeyEventHandler(ListView_KeyDown);
            _searchResultList.ListView.QueryContinueDrag +=
                new QueryContinueDragEventHandler(
                    ListView_QueryContinueDrag);
            _searchResultList.ListView.GiveFeedback +=
                new GiveFeedbackEventHandler(ListView_GiveFeedback);
            // ItemDrag, together with AllowDrag below, is what starts a drag of the selected
            // gadget onto the drawing page.
            _searchResultList.ListView.ItemDrag += 
                new ItemDragEventHandler(ListView_ItemDrag);
            _searchResultList.ListView.AllowDrag = true;
        }
        #endregion

        #region Context Menu Handlers

        void OnDeleteGadget(object sender, EventArgs e)
        {
            DeleteGadget(CurrentItem);
        }

        void OnEditGadget(object sender, EventArgs e)
        {
            EditGadget(CurrentItem);
        }

        #endregion
    }
}
