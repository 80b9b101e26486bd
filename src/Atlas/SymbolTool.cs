/*
 * Implements a symbol browser panel: it runs searches and category browsing against a result list,
 * previews the selected symbol with a label choice, and places that symbol onto selected buttons
 * or lets the user drag it. Every search goes through SetSearch, which records it on a history
 * stack and fills the list; back navigation replays a stored entry through
 * _searchStack_PostNavigate without recording it again. Selecting a symbol fills the preview,
 * which sets _curSymbolRef, and switches the atlas to the AddButton tool. GetToolAtoms later turns
 * _curSymbolRef and the chosen label into a SmartSym for placement. The _suppressToolChange flag
 * lets placement code clear the selection without resetting the tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System.ComponentModel;

using Charity;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using SearchEntry = PelteMex.LWData.SearchEntry;
using SearchResult = PelteMex.LWData.SearchResult;
using SearchResultType = PelteMex.LWData.SearchResultType;
using PelteMex.Atom;
using PelteMex.AppManager;
using PelteMex.AtlasCore.AppManager.Ops;
using PelteMex.Dialogs;
using PelteMex.WinControls;

namespace PelteMex.Atlas
{
	public class SymbolTool : UserControl, IDesignToolProvider
	{
		// Search state information
		protected SearchEntry _searchEntry;			// search criteria
		protected HistoryStack _searchStack;		// history stack
		/// <summary>
		/// Only created and disposed in this class.
		/// </summary>
		protected CustomCursor _dragCursor;			// dragging cursor

		protected SymbolPanel _symPanel;

		/// <summary>
		/// The atlas control that a cell belongs to. (should be set once at creation time)
		/// </summary>
		protected Atlas _atlas;

		/// <summary>
		/// Set only by UpdatePreview for a symbol result and cleared for anything else;
		/// GetToolAtoms returns null while it is null.
		/// </summary>
		protected SymbolReference _curSymbolRef;

		protected SymbolToolPopupPanel _resultsPopup;
		/// <summary>
		/// Where the result list sat before _moreBtn_Click moved it into the popup, so
		/// _resultsPopup_Closed can put it back.
		/// </summary>
		protected Rectangle _searchListBounds;
		/// <summary>
		/// Screen position when a symbol drag began; ListView_QueryContinueDrag measures cursor
		/// movement from here.
		/// </summary>
		protected Point _dragStart;

		/// <summary>
		/// Last result passed to UpdatePreview, used to ignore selection events that do not change
		/// the result.
		/// </summary>
		private SearchResult _curItem;

		/// <summary>
		/// Set by ListView_GiveFeedback when the current drop target accepts nothing, so a drop
		/// there is cancelled.
		/// </summary>
		private bool _cancelDragDrop;

		protected bool _suppressToolChange;	// flag for disabling cleanup when selecting from the list

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _backBtn;
		private System.Windows.Forms.Button _homeBtn;
		private BgImageTextBox _searchTB;
		private System.Windows.Forms.Label _moreLbl;
		private System.Windows.Forms.Button _moreBtn;
		private System.Windows.Forms.Button _searchBtn;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private WinSymToolListView _searchResultList;
		private System.Windows.Forms.GroupBox _previewGroup;
		private System.Windows.Forms.ComboBox _labelCombo;
		private System.Windows.Forms.Label _helpLbl;
		private System.Windows.Forms.CheckBox _includeLblCheck;
		private System.Windows.Forms.Label _labelTitle;
		private System.Windows.Forms.Label _catNameLbl;
		private System.Windows.Forms.Label ScaleBarLabel;
		private System.Windows.Forms.TrackBar IconSizeBar;
		private System.Windows.Forms.Button _symbolSettings;

		// Support class for the history stack
		protected class SearchStackItem : HistoryStackItem
		{
			private SearchEntry _entry;
			public SearchEntry SearchEntry { get { return _entry; } }

			private SearchStackItem()
			{
			}

			public SearchStackItem( SearchEntry entry )
			{
				_entry = entry;
			}
		}

		/// <summary>
		/// The stack handlers are attached before anything is pushed, and InitializeComponent must
		/// run before any child control is touched. The preview panel shares the list's drag
		/// handlers so symbols can be dragged from either. UpdatePreview(null) at the end shows the
		/// help text, which the designer leaves hidden.
		/// </summary>
		public SymbolTool(Atlas atlas)
		{
			_atlas = atlas;

			_searchStack = new HistoryStack( );
			_searchStack.StackChanged += _searchStack_StackChanged;
			_searchStack.PostNavigate += _searchStack_PostNavigate;

			_dragCursor = new CustomCursor();

			InitializeComponent( );

			_searchTB.SetBackgroundImage(DesignerCore.Properties.Resources.sym_tool_search_bkg);

			_symPanel = new SymbolPanel(_atlas.AppMngr);
			_symPanel.Location = new Point(32, 8);
			_symPanel.Size = new Size(126, 94);
			_symPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_symPanel.Visible = false;
			_symPanel.ItemDrag += ListView_ItemDrag;
			_symPanel.QueryContinueDrag += ListView_QueryContinueDrag;
			_symPanel.GiveFeedback += ListView_GiveFeedback;
			_previewGroup.Controls.Add( _symPanel );

			_searchResultList.ListView.SearchType = SearchType.SymbolsOnly;
			_searchResultList.ListView.BorderStyle = BorderStyle.None;
			_searchResultList.ListView.MultiSelect = false;
			_searchResultList.ListView.View = View.List;
			_searchResultList.ListView.SmallImgSize = new Size( 40, 40 );
			_searchResultList.ListView.ColumnSpacing = 50;
			_searchResultList.ListView.MinLineHeight = 50;
			_searchResultList.ListView.AllowDrag = true;
			_searchResultList.ListView.ItemSelectionChanged += ListView_ItemSelectionChanged;
			_searchResultList.ListView.MouseDoubleClick += ListView_MouseDoubleClick;
			_searchResultList.ListView.MouseMove += ListView_MouseMove;
			_searchResultList.ListView.KeyDown += ListView_KeyDown;
			_searchResultList.ListView.QueryContinueDrag += ListView_QueryContinueDrag;
			_searchResultList.ListView.GiveFeedback += ListView_GiveFeedback;
			_searchResultList.ListView.ItemDrag += ListView_ItemDrag;

			UpdatePreview( null );
		}

#region IDesignToolProvider Members
		/// <summary>
		/// ListView_ItemSelectionChanged selects AddButton when a symbol is picked; this is the
		/// other direction, dropping the single selected result when another tool takes over. With
		/// zero or several items selected nothing changes.
		/// </summary>
		public void OnToolChanged( DesignToolType prevTool, DesignToolType newTool )
		{
			if( newTool != DesignToolType.AddButton )
			{
				if( _searchResultList.ListView.SelectedItems.Count != 1 )
					return;
				_searchResultList.ListView.SelectedItems[0].Selected = false;
			}
		}
#endregion


		public void SetFocusOnSearchTB()
		{
			_searchTB.Focus();
		}

		/// <summary>
		/// Re-runs the current search without adding a history entry.
		/// </summary>
		public void RefreshView()
		{
			if( _searchEntry != null )
				SetSearch( _searchEntry, false );
		}

		protected void SetSearch( SearchEntry entry )
		{
			SetSearch( entry, true );
		}

		/// <summary>
		/// The search box is cleared every time; _searchStack_PostNavigate puts the term back only
		/// for text searches.
		/// </summary>
		protected void SetSearch( SearchEntry entry, bool addToStack )
		{
			_searchTB.Clear();

			_searchEntry = entry;

			if( addToStack )
				_searchStack.Add( new SearchStackItem( _searchEntry ) );

			PopulateItemList( );
		}

		/// <summary>
		/// Keeps the selection across the image rebuild by remembering the selected text and
		/// reselecting every item with that text, scrolling each into view.
		/// </summary>
		protected void RegenerateImages()
		{
            if (_searchEntry == null)
                return;

			DvListView.SelectedItemCollection selects = _searchResultList.ListView.SelectedItems;

			string name = null;
			if( selects.Count > 0 )
				name = selects[0].Text;

			_searchResultList.ListView.RegenerateImages();

			if( name != null )
			{
				for( int i = 0; i < _searchResultList.ListView.Items.Count; i++ )
				{
					if( _searchResultList.ListView.Items[i].Text == name )
					{
						_searchResultList.ListView.Items[i].Selected = true;
						_searchResultList.ListView.EnsureVisible( i );
					}
				}
			}
		}


		/// <summary>
		/// The More controls are enabled when the last result lies outside the visible area. For a
		/// text search whose first result is not a category, the first item is selected and focused
		/// so its preview appears at once. With no results the More controls keep their previous
		/// state.
		/// </summary>
		protected void PopulateItemList()
		{
			if (_searchEntry == null)
                return;

			_searchResultList.ListView.DoSearch(_searchEntry);

			if (_searchResultList.ListView.Items.Count > 0)
			{
				bool moreVisible = !_searchResultList.ListView.IsItemVisible(_searchResultList.ListView.Items[_searchResultList.ListView.Items.Count - 1]);
				_moreBtn.Enabled = moreVisible;
				_moreLbl.Enabled = moreVisible;

				if( _searchEntry.Type == SearchEntryType.Search )
				{
					SearchResult firstItem = GetSearchItem(_searchResultList.ListView.Items[0]);

					if( ( firstItem != null ) && ( firstItem.ResultType != SearchResultType.Category ) )
					{
						_searchResultList.Focus();

						_searchResultList.ListView.Items[0].Selected = true;
						_searchResultList.ListView.Items[0].Focused = true;
					}
				}

				if( _searchResultList.ListView.SelectedItems.Count == 0 )
					UpdatePreview( null );
			}
		}

		/// <summary>
		/// Only Category and Tag results whose object is a TagCore open; each pushes a new
		/// SearchEntry built from the tag, differing only in the second argument.
		/// </summary>
		protected void OpenFolder( SearchResult result )
		{
			if( result == null )
				return;

			if( ( result.ResultType != SearchResultType.Category ) &&
				( result.ResultType != SearchResultType.Tag ) )
			{
				return;
			}

			if( result.ResultObject is TagCore )
			{
				TagCore tag = result.ResultObject as TagCore;
				if( tag != null )
				{
					if( result.ResultType == SearchResultType.Category )
                        SetSearch( new SearchEntry( tag, true, false ) );
					else if( result.ResultType == SearchResultType.Tag )
                        SetSearch( new SearchEntry( tag, false, false ) );
				}
			}
		}

		/// <summary>
		/// For a symbol, the label combo lists the symbol's labels for the result's sense in the
		/// Line1 language, and the entry equal to BestString is selected; if several match, the
		/// last wins, and with none index 0 is used. An empty list disables the Include Label
		/// check. Any other result hides the symbol preview, shows the help text and clears
		/// _curSymbolRef.
		/// </summary>
		protected void UpdatePreview( SearchResult result )
		{
			if( ( result != null ) && ( result.ResultType == SearchResultType.Symbol ) )
			{
				_labelCombo.Items.Clear();
				_labelCombo.Enabled = _includeLblCheck.Checked;

				Symbol sym = result.ResultObject as Symbol;
                // Returns with the combo already cleared and the rest of the preview unchanged.
                if (sym == null)
                    return;

				List<string> labelList = sym.GetLabelList( result.ResultSense, CultureBoss.Line1Language.ISOName, true );

				if( labelList.Count > 0 )
				{
					int selIndex = 0;
					int curIndex = 0;
					foreach(string label in labelList)
					{
						if( string.Compare( label, result.BestString ) == 0 )
							selIndex = curIndex;

						_labelCombo.Items.Add(label);
						curIndex++;
					}

					_labelCombo.SelectedIndex = selIndex;
					_includeLblCheck.Enabled = true;
				}
				else
				{
					_labelCombo.Text = "";
					_includeLblCheck.Enabled = false;
				}

				_helpLbl.Visible = false;
				_catNameLbl.Visible = false;

				_curSymbolRef = new SymbolReference( sym, null, true );
				_symPanel.SetCurrentSymbol( sym, result.ResultSense );

				_symPanel.Visible = true;
				_labelTitle.Visible = true;
				_labelCombo.Visible = true;
				_includeLblCheck.Visible = true;
			}
			else
			{
				if( ( result != null ) && ( result.ResultType == SearchResultType.Category ) )
				{
					_catNameLbl.Text = result.BestString;
					_catNameLbl.Visible = true;
				}
				else
				{
					_catNameLbl.Visible = false;
				}

				_curSymbolRef = null;

				_symPanel.Visible = false;
				_symPanel.SetCurrentSymbol( null, null );
				_includeLblCheck.Visible = false;
				_labelTitle.Visible = false;
				_labelCombo.Visible = false;
				_helpLbl.Visible = true;
			}
		}

		/// <summary>
		/// Category and Tag results open as a new search. For a symbol, every selection that is not
		/// a button is removed, since only buttons receive the symbol; if no button remains, the
		/// next blank button is selected, and if there is none the old selection is restored and
		/// false returned. The symbol is then added to each selected AtomOpen, and one undo point
		/// is set for the last atom changed. Returns true whenever the selected item is a folder or
		/// the placement got past those checks.
		/// </summary>
		protected bool DoDefaultDoubleClick()
		{
			if( _searchResultList.ListView.SelectedItems.Count != 1 )
				return false;

			// If the tag is not a SearchResult, result is null and nothing is done.
			SearchResult result = _searchResultList.ListView.SelectedItems[0].Tag as SearchResult;
			if( result == null )
				return false;
			if( ( result.ResultType == SearchResultType.Category ) ||
				( result.ResultType == SearchResultType.Tag ) )
			{
				OpenFolder( result );
			}
			else if( result.ResultType == SearchResultType.Symbol )
			{
                if (_atlas.CurrentWindow == null)
					return false;

                DesignMode mode = _atlas.CurrentWindow.DesignModeHandler;

				// Deselect the grid (so we can't select any other object eg. Text boxes)
                List<Atom.Atom> prevSelAtoms = new List<Atom.Atom>();
				if( mode.SelectionList.Count > 0 )
				{
                    // Removals happen in a second loop over this copy so the selection list is not
                    // changed while being enumerated.
                    List<DesignSelection> selList = new List<DesignSelection>();
					foreach(DesignSelection dSel in mode.SelectionList)
					{
						if(!(dSel.Atom is Atom.Button))
                            selList.Add(dSel);
					}

					foreach(DesignSelection dSel in selList)
					{
						mode.SelectionRemove(dSel.Atom, true, true);
                        prevSelAtoms.Add(dSel.Atom);
					}
				}

				if( mode.SelectionList.Count == 0 )
				{
					// If there was a button selected, it must have been
					// deselected already, so just select the next one
					mode.SelectNextBlankButton(null);

					if( mode.SelectionList.Count == 0 )
					{
                        // restore the previous selection
						foreach( Atom.Atom atom in prevSelAtoms)
							mode.SelectionAdd( atom, true, true, true );

						return false;
					}
				}

				// Uncentred atoms: the offset is copied straight into each child's bounding box
				// below.
				ToolItem[] toolAtoms = GetToolAtoms(false);
				if( ( toolAtoms == null ) || ( toolAtoms.Length == 0 ) )
					return false;

				Atom.Atom[] buttonChildren = new Atom.Atom[toolAtoms.Length];
				bool[] areredundant = new bool[toolAtoms.Length];
				for( int i = 0; i < toolAtoms.Length; i++ )
				{
					ToolItem toolAtom = toolAtoms[i];
                    
					Atom.Atom child = toolAtom.TargetAtom;

					areredundant[i] = toolAtom.Replace;

					buttonChildren[i] = child;

					Rectangle rect = child.BoundingBox;
					rect.X = toolAtom.AtomOffset.X;
					rect.Y = toolAtom.AtomOffset.Y;

					child.BoundingBox = rect;
				}

                Atom.AtomOpen lastAtom = null;

				foreach( DesignSelection dSel in mode.SelectionList )
				{
                    AtomOpen atomOpen = dSel.Atom as AtomOpen;
                    if (atomOpen != null)
                    {
                        Atom.Button button = atomOpen as Atom.Button;
                        // A single SmartSym dropped on a blank or standard button goes through the
                        // placement operation first; Replace or AddTo places it, Canceled stops
                        // the whole loop, and any other result falls through to a plain add.
                        if ((button != null) && (buttonChildren.Length == 1) && (buttonChildren[0].GetType() == typeof(SmartSym)))
                        {
                            if (button.IsBlankButton() || (button.ButtonType == ButtonType.Standard))
                            {
                                ButtonPlacementOpResult opResult = new ButtonSymbolPlacementOp(button, (SmartSym)buttonChildren[0], null).ExecuteOp();
                                if ((opResult == ButtonPlacementOpResult.Replace) || (opResult == ButtonPlacementOpResult.AddTo))
                                {
                                    // The out argument updates _suppressToolChange from the
                                    // placement.
                                    atomOpen.AddAndPlaceChildren(buttonChildren, areredundant, out _suppressToolChange);

                                    atomOpen.Invalidate();
                                    lastAtom = atomOpen;
                                    continue;
                                }
                                else if (opResult == ButtonPlacementOpResult.Canceled)
                                {
                                    break;
                                }
                            }
                        }

                        atomOpen.AddAndPlaceChildren(buttonChildren, areredundant, out _suppressToolChange);

                        atomOpen.Invalidate();
                        lastAtom = atomOpen;
                    }
				}

                // Moves on to the next blank button so repeated double-clicks fill buttons in
                // sequence.
                mode.SelectNextBlankButton(null);

                if (lastAtom != null)
                    mode.SetUndoPoint("Symbol Tool", lastAtom);
			}
			return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The drag cursor is disposed whether or not disposing is true.
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			_dragCursor.Dispose();

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void _topBtn_Click( object sender, EventArgs e )
		{
			// go to top of category tree
			SetSearch( new SearchEntry( SearchEntryType.Top ) );
		}

		private void _forwardBtn_Click( object sender, EventArgs e )
		{
			_searchStack.Forward();
		}

		private void _backBtn_Click( object sender, EventArgs e )
		{
			_searchStack.Back();
		}

		/// <summary>
		/// Enter runs the same path as the search button.
		/// </summary>
		private void _searchBox_KeyDown( object sender, KeyEventArgs e )
		{
			// Search when pressing the "enter" key
			if( e.KeyValue == 13 /* enter */ )
			{
				_searchBtn_Click( this, new EventArgs() );
			}
		}

		private void _searchBtn_Click( object sender, EventArgs e )
		{
			// Surrounding spaces are trimmed, so "  cat " searches for "cat"; a blank box does
			// nothing.
			string text = _searchTB.Text.Trim();
			if( String.IsNullOrEmpty( text ) )
				return;

			SetSearch( new SearchEntry( text ) );
		}

		private void _symbolSettings_Click( object sender, EventArgs e )
		{
			// Opens the data management settings modally and repaints on OK.
			AtlasSettings settings = new AtlasSettings( _atlas.AppMngr, BasicAtlasSettings.AtlasSettingsControlType.DataManagement );
            if (settings.ShowDialog() == DialogResult.OK)
            {
                this.Refresh();
            }
		}

		/// <summary>
		/// Returns null unless exactly one item is selected.
		/// </summary>
		private DvListViewItem GetCurItem()
		{
			if( _searchResultList.ListView.SelectedItems.Count != 1 )
				return null;

			return _searchResultList.ListView.SelectedItems[0];
		}

		private SearchResult GetCurSearchItem()
		{
			return GetSearchItem( GetCurItem() );
		}

		private SearchResult GetSearchItem( DvListViewItem item )
		{
            if (item == null)
				return null;

			return item.Tag as SearchResult;
		}

        private void ListView_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
		{
			SearchResult sr = GetCurSearchItem();
            // Reference comparison, so repeated events for the same result are ignored.
            if (_curItem == sr)
				return;
            
            _curItem = sr;

			UpdatePreview( sr );

			// Set while placement code clears the selection, so the preview updates but the tool
			// stays as it is.
			if( _suppressToolChange )
				return;

			if( ( _curItem != null ) && ( _curItem.ResultType == SearchResultType.Symbol ) )
			{
				_atlas.SetTool( DesignToolType.AddButton );
			}
			else
			{
				_atlas.SetDefaultTool();
			}
		}

		private void ListView_KeyDown(object sender, KeyEventArgs e)
		{
			if( e.KeyValue == 13 /* enter */ )
			{
				DoDefaultDoubleClick();
			}
		}

		/// <summary>
		/// Unlike the Enter key path, a double-click always returns to the default tool afterwards.
		/// </summary>
		private void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			DoDefaultDoubleClick();
			_atlas.SetDefaultTool();
		}

        private void ListView_MouseMove(object sender, MouseEventArgs e)
		{
			// Tags and symbols show the move cursor; categories and empty space show the default.
			SearchResult item = GetSearchItem( _searchResultList.ListView.HitTest( e.Location ).Item );
            if ((item != null) && (item.ResultType != SearchResultType.Category))
                _searchResultList.Cursor = WinControl.MoveArrowCursor;
            else
                _searchResultList.Cursor = Cursors.Default;
		}

		private void BrowserCtrl_Load( object sender, EventArgs e )
		{
			// Cancels any running search when the hosting form closes.
			ParentForm.FormClosing += ParentForm_FormClosing;

			SetSearch( new SearchEntry( SearchEntryType.Top ) );
		}

		private void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			_searchResultList.ListView.CancelSearch( );
		}

		private void _searchStack_StackChanged()
		{
			_backBtn.Enabled = _searchStack.CanGoBack( );
		}

		private void _searchStack_PostNavigate()
		{
			// Restores the stored entry without pushing a new history item; the text box is
			// refilled only for text searches.
			SearchStackItem ssi = (SearchStackItem)_searchStack.CurrentItem;
            if (ssi == null)
				return;

			_searchEntry = ssi.SearchEntry;

            if ((_searchEntry != null) && (_searchEntry.Type == SearchEntryType.Search))
            {
                _searchTB.Text = _searchEntry.SearchTerm;
            }
            else
            {
                _searchTB.Clear();
            }

			PopulateItemList();
		}

		/// <summary>
		/// Designer layout. IconSizeBar and ScaleBarLabel start hidden, and the Include Label check
		/// is wired to Click rather than CheckedChanged.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SymbolTool ) );
			this._moreLbl = new System.Windows.Forms.Label();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this._previewGroup = new System.Windows.Forms.GroupBox();
			this._labelTitle = new System.Windows.Forms.Label();
			this._labelCombo = new System.Windows.Forms.ComboBox();
			this._helpLbl = new System.Windows.Forms.Label();
			this._includeLblCheck = new System.Windows.Forms.CheckBox();
			this._catNameLbl = new System.Windows.Forms.Label();
			this._searchTB = new BgImageTextBox();
			this.ScaleBarLabel = new System.Windows.Forms.Label();
			this.IconSizeBar = new System.Windows.Forms.TrackBar();
			this._searchResultList = new WinSymToolListView();
			this._symbolSettings = new System.Windows.Forms.Button();
			this._searchBtn = new System.Windows.Forms.Button();
			this._homeBtn = new System.Windows.Forms.Button();
			this._backBtn = new System.Windows.Forms.Button();
			this._moreBtn = new System.Windows.Forms.Button();
			this._previewGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)( this.IconSizeBar )).BeginInit();
			this.SuspendLayout();
			// 
			// _moreLbl
			// 
			this._moreLbl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._moreLbl.AutoSize = true;
			this._moreLbl.Location = new System.Drawing.Point( 142, 446 );
			this._moreLbl.Name = "_moreLbl";
			this._moreLbl.Size = new System.Drawing.Size( 31, 13 );
			this._moreLbl.TabIndex = 13;
			this._moreLbl.Text = "More";
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 48;
			// 
			// _previewGroup
			// 
			this._previewGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._previewGroup.Controls.Add( this._labelTitle );
			this._previewGroup.Controls.Add( this._labelCombo );
			this._previewGroup.Controls.Add( this._helpLbl );
			this._previewGroup.Controls.Add( this._includeLblCheck );
			this._previewGroup.Controls.Add( this._catNameLbl );
			this._previewGroup.Location = new System.Drawing.Point( 2, 21 );
			this._previewGroup.Name = "_previewGroup";
			this._previewGroup.Size = new System.Drawing.Size( 191, 131 );
			this._previewGroup.TabIndex = 4;
			this._previewGroup.TabStop = false;
			// 
			// _labelTitle
			// 
			this._labelTitle.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this._labelTitle.Location = new System.Drawing.Point( 1, 102 );
			this._labelTitle.Name = "_labelTitle";
			this._labelTitle.Size = new System.Drawing.Size( 47, 26 );
			this._labelTitle.TabIndex = 39;
			this._labelTitle.Text = "Include Label:";
			this._labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _labelCombo
			// 
			this._labelCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._labelCombo.FormattingEnabled = true;
			this._labelCombo.Location = new System.Drawing.Point( 50, 106 );
			this._labelCombo.Name = "_labelCombo";
			this._labelCombo.Size = new System.Drawing.Size( 100, 21 );
			this._labelCombo.TabIndex = 0;
			// 
			// _helpLbl
			// 
			this._helpLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._helpLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0 );
			this._helpLbl.Location = new System.Drawing.Point( 9, 37 );
			this._helpLbl.Name = "_helpLbl";
			this._helpLbl.Size = new System.Drawing.Size( 172, 56 );
			this._helpLbl.TabIndex = 37;
			this._helpLbl.Text = "Type into the Search text box or double-click a category to find a symbol.";
			this._helpLbl.Visible = false;
			// 
			// _includeLblCheck
			// 
			this._includeLblCheck.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._includeLblCheck.AutoSize = true;
			this._includeLblCheck.Checked = true;
			this._includeLblCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this._includeLblCheck.Location = new System.Drawing.Point( 156, 111 );
			this._includeLblCheck.Name = "_includeLblCheck";
			this._includeLblCheck.Size = new System.Drawing.Size( 15, 14 );
			this._includeLblCheck.TabIndex = 1;
			this._includeLblCheck.UseVisualStyleBackColor = true;
			this._includeLblCheck.Click += new System.EventHandler( this._includeLblCheck_CheckedChanged );
			// 
			// _catNameLbl
			// 
			this._catNameLbl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._catNameLbl.Location = new System.Drawing.Point( 5, 109 );
			this._catNameLbl.Name = "_catNameLbl";
			this._catNameLbl.Size = new System.Drawing.Size( 180, 20 );
			this._catNameLbl.TabIndex = 40;
			this._catNameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this._catNameLbl.Visible = false;
			// 
			// _searchTB
			// 
			this._searchTB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._searchTB.Location = new System.Drawing.Point( 52, 2 );
			this._searchTB.Name = "_searchTB";
			this._searchTB.Size = new System.Drawing.Size( 92, 20 );
			this._searchTB.TabIndex = 0;
			this._searchTB.KeyDown += new System.Windows.Forms.KeyEventHandler( this._searchBox_KeyDown );
			// 
			// ScaleBarLabel
			// 
			this.ScaleBarLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.ScaleBarLabel.AutoSize = true;
			this.ScaleBarLabel.Location = new System.Drawing.Point( 5, 446 );
			this.ScaleBarLabel.Name = "ScaleBarLabel";
			this.ScaleBarLabel.Size = new System.Drawing.Size( 27, 13 );
			this.ScaleBarLabel.TabIndex = 14;
			this.ScaleBarLabel.Text = "Size";
			this.ScaleBarLabel.Visible = false;
			// 
			// IconSizeBar
			// 
			this.IconSizeBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.IconSizeBar.BackColor = System.Drawing.SystemColors.Control;
			this.IconSizeBar.Location = new System.Drawing.Point( 38, 440 );
			this.IconSizeBar.Margin = new System.Windows.Forms.Padding( 2 );
			this.IconSizeBar.Minimum = 1;
			this.IconSizeBar.Name = "IconSizeBar";
			this.IconSizeBar.Size = new System.Drawing.Size( 92, 45 );
			this.IconSizeBar.TabIndex = 15;
			this.IconSizeBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.IconSizeBar.Value = 1;
			this.IconSizeBar.Visible = false;
			this.IconSizeBar.Scroll += new System.EventHandler( this.IconSizeBar_Scroll );
			// 
			// _searchResultList
			// 
			this._searchResultList.AllowDrop = true;
			this._searchResultList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._searchResultList.Location = new System.Drawing.Point( 0, 155 );
			this._searchResultList.Name = "_searchResultList";
			this._searchResultList.ScrollPosition = new System.Drawing.Point( 0, 0 );
			this._searchResultList.ScrollSize = new System.Drawing.Size( 17, 17 );
			this._searchResultList.Size = new System.Drawing.Size( 195, 287 );
			this._searchResultList.TabIndex = 5;
			// 
			// _symbolSettings
			// 
			this._symbolSettings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._symbolSettings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._symbolSettings.Image = DesignerCore.Properties.Resources.OptionsHS;
			this._symbolSettings.Location = new System.Drawing.Point( 170, 2 );
			this._symbolSettings.Name = "_symbolSettings";
			this._symbolSettings.Size = new System.Drawing.Size( 24, 25 );
			this._symbolSettings.TabIndex = 1;
			this._symbolSettings.UseVisualStyleBackColor = true;
			this._symbolSettings.Click += new System.EventHandler( this._symbolSettings_Click );
			// 
			// _searchBtn
			// 
			this._searchBtn.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._searchBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._searchBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "_searchBtn.Image" ) ) );
			this._searchBtn.Location = new System.Drawing.Point( 145, 2 );
			this._searchBtn.Name = "_searchBtn";
			this._searchBtn.Size = new System.Drawing.Size( 25, 25 );
			this._searchBtn.TabIndex = 1;
			this._searchBtn.UseVisualStyleBackColor = true;
			this._searchBtn.Click += new System.EventHandler( this._searchBtn_Click );
			// 
			// _homeBtn
			// 
			this._homeBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._homeBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "_homeBtn.Image" ) ) );
			this._homeBtn.Location = new System.Drawing.Point( 25, -1 );
			this._homeBtn.Name = "_homeBtn";
			this._homeBtn.Size = new System.Drawing.Size( 25, 25 );
			this._homeBtn.TabIndex = 3;
			this._homeBtn.UseVisualStyleBackColor = true;
			this._homeBtn.Click += new System.EventHandler( this._topBtn_Click );
			// 
			// _backBtn
			// 
			this._backBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._backBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "_backBtn.Image" ) ) );
			this._backBtn.Location = new System.Drawing.Point( 0, -1 );
			this._backBtn.Name = "_backBtn";
			this._backBtn.Size = new System.Drawing.Size( 25, 25 );
			this._backBtn.TabIndex = 2;
			this._backBtn.UseVisualStyleBackColor = true;
			this._backBtn.Click += new System.EventHandler( this._backBtn_Click );
			// 
			// _moreBtn
			// 
			this._moreBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._moreBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this._moreBtn.Image = ( (System.Drawing.Image)( resources.GetObject( "_moreBtn.Image" ) ) );
			this._moreBtn.Location = new System.Drawing.Point( 175, 442 );
			this._moreBtn.Name = "_moreBtn";
			this._moreBtn.Size = new System.Drawing.Size( 20, 20 );
			this._moreBtn.TabIndex = 6;
			this._moreBtn.UseVisualStyleBackColor = true;
			this._moreBtn.Click += new System.EventHandler( this._moreBtn_Click );
			// 
			// SymbolTool
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.Controls.Add( this.IconSizeBar );
			this.Controls.Add( this.ScaleBarLabel );
			this.Controls.Add( this._symbolSettings );
			this.Controls.Add( this._searchBtn );
			this.Controls.Add( this._searchTB );
			this.Controls.Add( this._homeBtn );
			this.Controls.Add( this._backBtn );
			this.Controls.Add( this._previewGroup );
			this.Controls.Add( this._searchResultList );
			this.Controls.Add( this._moreBtn );
			this.Controls.Add( this._moreLbl );
			this.Name = "SymbolTool";
			this.Size = new System.Drawing.Size( 195, 462 );
			this.Load += new System.EventHandler( this.BrowserCtrl_Load );
			this._previewGroup.ResumeLayout( false );
			this._previewGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)( this.IconSizeBar )).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion

		private void _includeLblCheck_CheckedChanged(object sender, EventArgs e)
		{
			_labelCombo.Enabled = _includeLblCheck.Checked;
		}

        /// <summary>
        /// Only left-button drags of a Symbol start; an item not given as a DvListViewItem falls
        /// back to the current selection. The tool type itself is the drag data, with Copy as the
        /// only effect.
        /// </summary>
        private void ListView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if( e.Button != MouseButtons.Left )
				return;

			DvListViewItem dItem = e.Item as DvListViewItem;
			if( dItem == null )
				dItem = GetCurItem();

			SearchResult item = GetSearchItem( dItem );

            if (item == null)
                return;

			if( !(item.ResultObject is Symbol) )
				return;

            _dragStart = Cursor.Position;
			if( item.ResultType != SearchResultType.Symbol )
				return;

            _atlas.SetTool(DesignToolType.AddButton);
            _searchResultList.ListView.DoDragDrop(DesignToolType.AddButton, DragDropEffects.Copy);
        }

		private void ListView_GiveFeedback( object sender, GiveFeedbackEventArgs e )
		{
			if( e.Effect == DragDropEffects.None )
			{
				_cancelDragDrop = true;
			}
			else
			{
				_cancelDragDrop = false;
			}
		}

		/// <summary>
		/// Escape, or a drop over a target that rejected the data, cancels the drag, closes the
		/// popup and resets the tool. While the popup is open it closes once the cursor moves over
		/// 25 pixels on either axis; moving 20 right and 20 down keeps it open, 30 right closes it.
		/// </summary>
		private void ListView_QueryContinueDrag( object sender, QueryContinueDragEventArgs e )
		{
			bool popupVisible = ( _resultsPopup != null ) && ( _resultsPopup.Visible );

			if( e.EscapePressed || 
				( ( e.Action == DragAction.Drop ) && _cancelDragDrop ) )
			{
				e.Action = DragAction.Cancel;
				if( popupVisible )
					_resultsPopup.Close( );

				_atlas.SetDefaultTool( );

				_cancelDragDrop = false;
			}
			else if( popupVisible )
			{
				// Close the search panel if the cursor has been moved an appreciable amount in any direction
				Point p = Cursor.Position;
				if( Math.Abs( p.X - _dragStart.X ) > 25 ||
					Math.Abs( p.Y - _dragStart.Y ) > 25 )
				{
					_resultsPopup.Close();
				}
			}
		}

		/// <summary>
		/// Moves the result list into a popup 800 pixels wide and 20 taller than the list, placed
		/// one pixel left and two up from its screen position. The old bounds are saved first
		/// because the list is removed from this control.
		/// </summary>
		private void _moreBtn_Click(object sender, EventArgs e)
		{
			// Suspend the listview painting to prevent odd flickering...
			_searchResultList.ListView.BeginUpdate();

			Point loc = PointToScreen( _searchResultList.Location );
			loc.X -= 1;
			loc.Y -= 2;

			Size resultSize = new Size( 800, _searchResultList.Size.Height + 20 );
			_searchListBounds = _searchResultList.Bounds;
			Controls.Remove( _searchResultList );

			Point btnPos = PointToScreen( _moreBtn.Location );
			_resultsPopup = new SymbolToolPopupPanel( _searchResultList, btnPos );
			_resultsPopup.Size = resultSize;
			_resultsPopup.Location = loc;
			_resultsPopup.Closed += _resultsPopup_Closed;

			_resultsPopup.Show( loc.X, loc.Y );

			_searchResultList.Focus();
			_searchResultList.ListView.ScrollPosition = new Point( 0, 0 );

			_searchResultList.ListView.EndUpdate();
		}

		/// <summary>
		/// Unhooks the handler, takes the list back from the popup and restores its saved size,
		/// location and anchors.
		/// </summary>
		private void _resultsPopup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			_searchResultList.ListView.BeginUpdate();

			_resultsPopup.Closed -= _resultsPopup_Closed;
			_resultsPopup.RemoveResultList();

			SuspendLayout();
			Controls.Add( _searchResultList );

			_searchResultList.Dock = DockStyle.None;
			_searchResultList.Size = _searchListBounds.Size;
			_searchResultList.Location = _searchListBounds.Location;
			_searchResultList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			_searchResultList.Focus();
			ResumeLayout();

			_searchResultList.ListView.EndUpdate();
		}
		
#region IDesignToolProvider Members

		/// <summary>
		/// Declared here with the same name as Control.Cursor, so callers using a SymbolTool or
		/// IDesignToolProvider reference get the placement cursor.
		/// </summary>
		public Cursor Cursor
		{
			get { return WinControl.SymbolPlacementCursor; }
		}

        public ToolItem[] GetToolAtoms()
		{
			return GetToolAtoms( true );
		}

		/// <summary>
		/// Builds one ToolItem holding a SmartSym on a 100x100 rectangle with a clone of
		/// _curSymbolRef, so each placement owns its own reference. The label is the combo text
		/// only while Include Label is checked, otherwise empty. When centring, the offset is minus
		/// half the atom's bounding box, e.g. (-50, -50) if the 100x100 size is kept.
		/// </summary>
		private ToolItem[] GetToolAtoms( bool center )
		{
			if( _curSymbolRef == null )
				return null;
			ToolItem[] toolAtoms = new ToolItem[1];

			toolAtoms[0] = new ToolItem();
			toolAtoms[0].TargetAtom = new SmartSym(_atlas.CurrentWindow.MainWindow, new Rectangle(0, 0, 100, 100),
				_curSymbolRef.Clone(), _includeLblCheck.Checked ? _labelCombo.Text : "", SmartSymLayout.BottomCenter,
				_atlas.AppMngr.DefaultTheme.DefaultTextFormatting);

            if (center)
            {
                toolAtoms[0].AtomOffset = new Point(-toolAtoms[0].TargetAtom.BoundingBox.Width / 2, -toolAtoms[0].TargetAtom.BoundingBox.Height / 2);
            }
			toolAtoms[0].TargetAtom.Name = toolAtoms[0].TargetAtom.FriendlyObjectName;
			toolAtoms[0].Replace = false;
			toolAtoms[0].TargetAtom.ValidateName();

			return toolAtoms;
		}

		/// <summary>
		/// Deselects with _suppressToolChange set so the selection handler leaves the current tool
		/// alone.
		/// </summary>
		public void ToolOpCompleted()
		{
			DvListViewItem dItem = GetCurItem( );
			if( dItem == null )
				return;

			_suppressToolChange = true;
			dItem.Selected = false;
			_suppressToolChange = false;
		}

		#endregion

        private void IconSizeBar_Scroll(object sender, EventArgs e)
        {
			int val = (sender as TrackBar).Value;

            // The scale grows by about 0.111 per step from roughly 1.0 at value 1; value 4 gives
            // about 1.333, so line height and spacing become 66 and images 53x53, the int cast
            // truncating.
            double val_percentref = (val * 0.1111111111111111) + 0.8888888888888888;
			_searchResultList.ListView.MinLineHeight = (int)(50.0 * val_percentref);
			_searchResultList.ListView.ColumnSpacing = (int)(50.0 * val_percentref);
			_searchResultList.ListView.SmallImgSize = new Size( (int)(40.0 * val_percentref),(int)(40.0 * val_percentref));
            RegenerateImages();
			this.Invalidate();
        }
    }
}
