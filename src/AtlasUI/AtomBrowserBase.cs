/*
 * Shows a 700 by 500 popup whose atoms come from an inline XML page, then adds a result list below
 * the search box and wires the buttons and the list selection to it. The constructor must run
 * Initialize first, because Initialize fills the atom fields that the event hookups use. A caller
 * then runs InitializeDialog to set the search type and start the first search. Each later search
 * replaces the contents of the same SearchResultList through DoSearch. That includes a search from
 * the search button, OK on a browser, folder or tag result, or a touch when touch-to-open is on.
 */
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.WinControls;
using SearchResult = PelteMex.LWData.SearchResult;

namespace PelteMex.AtlasUI
{
	/// <summary>
	/// A system popup that browses what a search type offers: its folders, tags and items, or the
	/// matches of a search term typed in its search box. Folders and tags open into the list; the
	/// item chosen when OK is pressed is read by the subclass through GetCurSearchItem.
	/// </summary>
	public class AtomBrowserBase : SystemDialogPopupWrapper
	{
		/// <summary>
		/// The atom list view with a search result list inside.
		/// </summary>
		private class ResultListView : AtomListView
		{
			/// <summary>
			/// Passes the main window through unchanged; only the list it builds differs from a
			/// plain AtomListView.
			/// </summary>
			public ResultListView(MainWindow mainWindow) : base(mainWindow) { }

			/// <summary>
			/// Supplies the inner list, so this view's ListView is a SearchResultList; the
			/// ResultList cast depends on this override.
			/// </summary>
			protected override DvListView Factory()
			{
				return new SearchResultList(this);
			}
		}

		/// <summary>
		/// Protected so subclasses can reach the selection, but its ListView is always the
		/// SearchResultList built by ResultListView.Factory, so replacing it would break
		/// ResultList.
		/// </summary>
		protected AtomListView _itemList;
		/// <summary>
		/// Set on each InitializeDialog call and read on every selection change; it is false until
		/// InitializeDialog runs, so touching a folder or tag does not open it before then.
		/// </summary>
		private bool _touchToOpen;

		/// <summary>
		/// These five atoms are null until Initialize has loaded the layout and looked them up by
		/// unique id.
		/// </summary>
		private PelteMex.Atom.Label _titleLabel;
		private PelteMex.Atom.TextBox _searchBox;
		private PelteMex.Atom.Button _searchBtn;
		private PelteMex.Atom.Button _okBtn;
		private PelteMex.Atom.Button _cancelBtn;

		public AtomBrowserBase(MainWindow mainWindow, bool display)
			: base(mainWindow)
		{
			// Must come before the event hookups below: _searchBtn, _okBtn and _cancelBtn are only
			// assigned inside Initialize, so subscribing first would dereference null.
			Initialize(display);

			// Added after the layout is loaded, so the list becomes a child next to the atoms from
			// the XML page.
			_itemList = new ResultListView(mainWindow);
			// Sits in the gap between the page atoms. The search box ends at 40 + 40 = 80, so Y 90
			// leaves 10 pixels. The bottom edge is 90 + 345 = 435, 5 pixels above the OK and
			// Cancel buttons at Y 440. The right edge is 10 + 680 = 690, which lines up with the
			// search button's right edge at 590 + 100.
			_itemList.BoundingBox = new Rectangle(10, 90, 680, 345);
			AddChild(_itemList);

			// Selection changes drive touch-to-open; the handler also sees deselections and
			// filters them out.
			_itemList.ListView.ItemSelectionChanged += new DvListViewItemSelectionChangedEventHandler(_itemList_ItemSelectionChanged);
			_searchBtn.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_searchBtn_OnButtonSelect);
			_okBtn.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_okBtn_OnButtonSelect);
			_cancelBtn.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_cancelBtn_OnButtonSelect);
		}

		private SearchResultList ResultList
		{
			// The cast holds because ResultListView.Factory creates a SearchResultList; a
			// different factory would make this throw InvalidCastException.
			get { return (SearchResultList)_itemList.ListView; }
		}

		/// <summary>
		/// Shows the top of the search type, or the matches of initialSearch when one is given.
		/// touchToOpen opens a folder or tag as soon as it is touched; otherwise OK opens it.
		/// </summary>
		public void InitializeDialog(string title, string initialSearch, SearchType searchType,
			bool touchToOpen, bool multiSelect, bool showNoneItem)
		{
			// The flags are set before CustomizeForSearchType so a subclass override sees the
			// final search type and selection mode. They are also set before Search so the first
			// listing uses them.
			_titleLabel.SetText(title);
			_touchToOpen = touchToOpen;
			ResultList.SearchType = searchType;
			ResultList.MultiSelect = multiSelect;
			ResultList.ShowNoneItem = showNoneItem;
			CustomizeForSearchType();

			// The box is filled only for a non-empty term, but Search still runs either way. With
			// null or "" it lists the top level of the search type; with "cat" the box shows "cat"
			// and the list holds the matches for "cat".
			if (!string.IsNullOrEmpty(initialSearch))
				_searchBox.SetText(initialSearch, true, SymbolateType.OnTop);
			Search(initialSearch);
		}

		/// <summary>
		/// Lets a subclass set up the list for its kind of item before the first search.
		/// </summary>
		protected virtual void CustomizeForSearchType()
		{
		}

		/// <summary>
		/// The one selected result, or null when none or several are selected.
		/// </summary>
		protected SearchResult GetCurSearchItem()
		{
			// Zero selected and two or more selected both give null, so with multiSelect on a
			// subclass only gets an item when exactly one row is chosen.
			if (_itemList.ListView.SelectedItems.Count != 1)
				return null;
			// The as cast yields null rather than throwing when a row's Tag is not a SearchResult.
			return _itemList.ListView.SelectedItems[0].Tag as SearchResult;
		}

		private void Search(string term)
		{
			// An empty or null term becomes a TopLevel entry, so clearing the box and pressing
			// Search returns to the start of the search type; any other text becomes a term
			// search.
			ResultList.DoSearch(string.IsNullOrEmpty(term) ? new SearchEntry(SearchEntryType.TopLevel) : new SearchEntry(term));
		}

		/// <summary>
		/// Lists what a browser, folder or tag result holds; false for any other result.
		/// </summary>
		private bool Open(SearchResult result)
		{
			// Null comes from no selection, several selections, or a row without a SearchResult
			// tag; returning false lets the OK handler close the dialog instead.
			if (result == null)
				return false;

			// A browser result carries its provider as ResultObject and is searched through that
			// provider; the cast throws if ResultObject is some other type.
			if (result.ResultType == SearchResultType.Browser)
				ResultList.DoSearch(new SearchEntry((SearchProvider)result.ResultObject));
			else if (result.ResultType == SearchResultType.Folder || result.ResultType == SearchResultType.Tag)
				ResultList.DoSearch(new SearchEntry(result.ResultObject, result.ResultType == SearchResultType.Folder, false));
			else
				return false;
			// True means the list now shows new contents, which tells the OK handler to keep the
			// dialog open.
			return true;
		}

		private void _itemList_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
		{
			// Only a newly selected row is opened; deselections are ignored. Open's result is
			// dropped here, so touching a plain item just leaves it selected for OK.
			if (_touchToOpen && e.IsSelected)
				Open(e.Item.Tag as SearchResult);
		}

		private void _searchBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			// Reads the box as plain text on every press; an empty box lists the top level again
			// rather than searching for nothing.
			Search(_searchBox.GetText(GetTextType.PlainText, false, false, false));
		}

		private void _okBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			// OK on a browser, folder or tag descends into it and leaves the dialog open. For any
			// other selection, or none, the dialog closes with Ok. In that case GetCurSearchItem
			// may return null to the subclass, for example when several rows were selected.
			if (!Open(GetCurSearchItem()))
				Close(DialogReturn.Ok);
		}

		private void _cancelBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			// Closes with Cancel whatever is selected; the subclass can tell this apart from OK by
			// the dialog return value.
			Close(DialogReturn.Cancel);
		}

		/// <summary>
		/// Loads the page layout and looks up the atoms it contains
		/// </summary>
		public void Initialize(bool display)
		{
			// The whole page is parsed from the string below on every call, so the atoms come from
			// this text rather than from a file.
			System.Xml.XmlDocument pageDocument = new System.Xml.XmlDocument();
			pageDocument.LoadXml("<atomwrapper class=\"PelteMex.Atom.Page\" key=\"page\"><page version=\"1.0\" name=\"AtomBrowserBase\"><stretchbackgroundimg value=\"false\"/><themeID value=\"4117ceaa-81c" +
					"0-4638-9640-1a5f2ea24770\"/><atomOpen version=\"1.0\"><layout value=\"FreeForm\"/><dyninsert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/><gri" +
					"dcols value=\"1\"/><gridmargin value=\"0\"/><gridinsert value=\"ShiftRight\"/><gridvisible value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name=\"At" +
					"omBrowserBase\" parent=\"\" type=\"PelteMex.Atom.Page\"><boundingBox X=\"0\" Y=\"0\" Width=\"700\" Height=\"500\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"" +
					"/></ThemeProp><uniqueId value=\"fccf91e9-9be8-4e8f-830f-47b0d99138e5\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"" +
					"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><textCue/><events version=\"1.0\"/></atom><children><l" +
					"abel version=\"1.0\" name=\"titleLabel\"><text value=\"{:vjust=center}{:p just=left indent=0 linelead=1 paralead=1}{:face=\\'Verdana\\'}{:ptSz=18}{:color=255,255,255,255}" +
					"Label Text\"/><autoGrowLabel value=\"None\"/><symbolate value=\"False\"/><SelectionType value=\"None\"/><symbolateLocation value=\"OnTop\"/><symbolateHeight value=\"50\"/" +
					"><symbolateWhat value=\"All\"/><symbolateWords value=\"\"/><symbolateSameWidth value=\"False\"/><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"titleLabel\" pare" +
					"nt=\"StringListPicker\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"10\" Y=\"2\" Width=\"536\" Height=\"30\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/><" +
					"/ThemeProp><uniqueId value=\"d79ef03f-5103-4775-9aa9-6ba189d18363\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><" +
					"groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><textCue/><events version=\"1.0\"/></atom></atomClosed></" +
					"label><TextBox version=\"1.0\" name=\"searchBox\"><permittedCharacters value=\"\"/><messageWindow version=\"1.0\" name=\"searchBox\"><defaultFormat><face value=\"Verdana\"" +
					"/><ptSz value=\"12\"/><style value=\"Regular\"/><textColor value=\"#FF000000\"/><backgroundColor value=\"#00FFFFFF\"/></defaultFormat><bkgColor value=\"#FFFFFFFF\"/><resp" +
					"onseType value=\"MoveCursor\"/><isPassword value=\"False\"/><saveInUseMode value=\"False\"/><saveUserText value=\"False\"/><symbolateLocation value=\"OnTop\"/><symbolateH" +
					"eight value=\"50\"/><symbolateWhat value=\"All\"/><symbolateWords value=\"\"/><symbolateSameWidth value=\"False\"/><msgWndMode value=\"NoSymbols\"/><editMode value=\"Play" +
					"Mode\"/><spellMode value=\"None\"/><scrollMode value=\"Scroll\"/><hjust value=\"Left\"/><vjust value=\"Top\"/><atomOpen version=\"1.0\"><layout value=\"FreeForm\"/><dynin" +
					"sert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/><gridcols value=\"1\"/><gridmargin value=\"0\"/><gridinsert value=\"ShiftRight\"/><gridvisib" +
					"le value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name=\"searchBox\" parent=\"AtomBrowserBase\" type=\"PelteMex.Atom.TextBox\"><boundingBox X=\"10\"" +
					" Y=\"40\" Width=\"570\" Height=\"40\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/></ThemeProp><uniqueId value=\"3d569e00-e04d-45d6-af2e-c88cfa33ce2a\"/><Vis" +
					"ible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget v" +
					"alue=\"False\"/><GridLoc value=\"0;0\"/><audioCue version=\"1.0\"><text>search</text></audioCue><textCue/><events version=\"1.0\"/></atom><children/></atomOpen></messageW" +
					"indow></TextBox><button version=\"1.0\" name=\"searchBtn\"><clipcontent value=\"Fit\"/><buttonType value=\"Standard\"/><selectable value=\"True\"/><atomOpen version=\"1.0" +
					"\"><layout value=\"Fill\"/><dyninsert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/><gridcols value=\"1\"/><gridmargin value=\"0\"/><gridinsert" +
					" value=\"ShiftRight\"/><gridvisible value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name=\"searchBtn\" parent=\"StringListPicker\" type=\"PelteMex.A" +
					"tom.Button\"><boundingBox X=\"590\" Y=\"35\" Width=\"100\" Height=\"50\"/><ThemeProp><Id Group=\"System\" Subgroup=\"2\" Id=\"1\"/></ThemeProp><uniqueId value=\"18c2f1cd-" +
					"89ae-4e34-897a-092e0615fecf\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default\"/><Mova" +
					"bleType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><audioCue version=\"1.0\"><text>Search</text></audioCue><textCue/><events version=\"1.0\"/></at" +
					"om><children><SmartSym version=\"1.0\" name=\"\"><useFrame value=\"True\"/><symlayout value=\"LabelOnlyCenter\"/><hjust value=\"Center\"/><vjust value=\"Center\"/><Select" +
					"ionType value=\"None\"/><atomOpen version=\"1.0\"><layout value=\"FreeForm\"/><dyninsert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/><gridcol" +
					"s value=\"1\"/><gridmargin value=\"0\"/><gridinsert value=\"ShiftRight\"/><gridvisible value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name=\"\" par" +
					"ent=\"searchBtn\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/></Them" +
					"eProp><uniqueId value=\"9040a4cb-3667-4f36-9eb4-ffef00b3bb9c\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><group" +
					"ScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><textCue/></atom><children><label version=\"1.0\" name=\"btnLa" +
					"belSearch\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}Search\"/><autoGrowLabel value=\"None\"/><symbolate value=\"False\"/><Selectio" +
					"nType value=\"None\"/><symbolateLocation value=\"OnTop\"/><symbolateHeight value=\"50\"/><symbolateWhat value=\"All\"/><symbolateWords value=\"\"/><symbolateSameWidth val" +
					"ue=\"False\"/><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"btnLabelSearch\" parent=\"\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\"" +
					" Height=\"48\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/></ThemeProp><uniqueId value=\"90d992ad-8ef7-4c16-9dda-2c0dd7d9f263\"/><Visible value=\"True\"/><E" +
					"nabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLo" +
					"c value=\"0;0\"/><textCue/></atom></atomClosed></label></children></atomOpen></SmartSym></children></atomOpen></button><button version=\"1.0\" name=\"okBtn\"><clipcontent" +
					" value=\"Fit\"/><buttonType value=\"Standard\"/><selectable value=\"True\"/><atomOpen version=\"1.0\"><layout value=\"Fill\"/><dyninsert value=\"DesignOnly\"/><arrangetyp" +
					"e value=\"Row\"/><gridrows value=\"1\"/><gridcols value=\"1\"/><gridmargin value=\"0\"/><gridinsert value=\"ShiftRight\"/><gridvisible value=\"DesignOnly\"/><gridsnap val" +
					"ue=\"Fill\"/><atom version=\"1.0\" name=\"okBtn\" parent=\"StringListPicker\" type=\"PelteMex.Atom.Button\"><boundingBox X=\"490\" Y=\"440\" Width=\"100\" Height=\"50\"/>" +
					"<ThemeProp><Id Group=\"System\" Subgroup=\"2\" Id=\"1\"/></ThemeProp><uniqueId value=\"f920f3f2-94bc-4d1b-847c-615fcb89057e\"/><Visible value=\"True\"/><Enabled value=\"T" +
					"rue\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/" +
					"><audioCue version=\"1.0\"><text>OK</text></audioCue><textCue/><events version=\"1.0\"/></atom><children><SmartSym version=\"1.0\" name=\"\"><useFrame value=\"True\"/><sy" +
					"mlayout value=\"LabelOnlyCenter\"/><hjust value=\"Center\"/><vjust value=\"Center\"/><SelectionType value=\"None\"/><atomOpen version=\"1.0\"><layout value=\"FreeForm\"/>" +
					"<dyninsert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/><gridcols value=\"1\"/><gridmargin value=\"0\"/><gridinsert value=\"ShiftRight\"/><gri" +
					"dvisible value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name=\"\" parent=\"okBtn\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Wid" +
					"th=\"98\" Height=\"48\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/></ThemeProp><uniqueId value=\"6e09390b-5fa1-491f-b76e-cec9c6ae01be\"/><Visible value=\"T" +
					"rue\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"" +
					"/><GridLoc value=\"0;0\"/><textCue/></atom><children><label version=\"1.0\" name=\"btnLabelOK\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=" +
					"1}{:b}OK\"/><autoGrowLabel value=\"None\"/><symbolate value=\"False\"/><SelectionType value=\"None\"/><symbolateLocation value=\"OnTop\"/><symbolateHeight value=\"50\"/><" +
					"symbolateWhat value=\"All\"/><symbolateWords value=\"\"/><symbolateSameWidth value=\"False\"/><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"btnLabelOK\" parent" +
					"=\"\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/></ThemeProp><uniqueId" +
					" value=\"cd226fca-4748-4bcf-97a7-94fe24587dd0\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=" +
					"\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><textCue/></atom></atomClosed></label></children></atomOpen></SmartSym></chil" +
					"dren></atomOpen></button><button version=\"1.0\" name=\"cancelBtn\"><clipcontent value=\"Fit\"/><buttonType value=\"Standard\"/><selectable value=\"True\"/><atomOpen vers" +
					"ion=\"1.0\"><layout value=\"Fill\"/><dyninsert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/><gridcols value=\"1\"/><gridmargin value=\"0\"/><g" +
					"ridinsert value=\"ShiftRight\"/><gridvisible value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name=\"cancelBtn\" parent=\"StringListPicker\" type=\"P" +
					"elteMex.Atom.Button\"><boundingBox X=\"590\" Y=\"440\" Width=\"100\" Height=\"50\"/><ThemeProp><Id Group=\"System\" Subgroup=\"2\" Id=\"3\"/></ThemeProp><uniqueId value=\"" +
					"3e173529-f35b-4c61-8bae-ebcf1d819f8f\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default" +
					"\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><audioCue version=\"1.0\"><text>Cancel</text></audioCue><textCue/><events version=\"1." +
					"0\"/></atom><children><SmartSym version=\"1.0\" name=\"\"><useFrame value=\"True\"/><symlayout value=\"LabelOnlyCenter\"/><hjust value=\"Center\"/><vjust value=\"Center\"" +
					"/><SelectionType value=\"None\"/><atomOpen version=\"1.0\"><layout value=\"FreeForm\"/><dyninsert value=\"DesignOnly\"/><arrangetype value=\"Row\"/><gridrows value=\"1\"/" +
					"><gridcols value=\"1\"/><gridmargin value=\"0\"/><gridinsert value=\"ShiftRight\"/><gridvisible value=\"DesignOnly\"/><gridsnap value=\"Fill\"/><atom version=\"1.0\" name" +
					"=\"\" parent=\"cancelBtn\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"" +
					"/></ThemeProp><uniqueId value=\"9d7e88f6-9409-43aa-b8fd-a77f547b31a1\"/><Visible value=\"True\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"" +
					"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/><GridLoc value=\"0;0\"/><textCue/></atom><children><label version=\"1.0\" name" +
					"=\"btnLabelCancel\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}Cancel\"/><autoGrowLabel value=\"None\"/><symbolate value=\"False\"/><" +
					"SelectionType value=\"None\"/><symbolateLocation value=\"OnTop\"/><symbolateHeight value=\"50\"/><symbolateWhat value=\"All\"/><symbolateWords value=\"\"/><symbolateSameW" +
					"idth value=\"False\"/><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"btnLabelCancel\" parent=\"\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Widt" +
					"h=\"98\" Height=\"48\"/><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\"/></ThemeProp><uniqueId value=\"60d16404-c21b-4a9a-8e6b-fdb6b73b9ed2\"/><Visible value=\"Tr" +
					"ue\"/><Enabled value=\"True\"/><Locked value=\"False\"/><scanOrder value=\"-1\"/><groupScanType value=\"Default\"/><MovableType value=\"None\"/><IsTarget value=\"False\"/" +
					"><GridLoc value=\"0;0\"/><textCue/></atom></atomClosed></label></children></atomOpen></SmartSym></children></atomOpen></button></children></atomOpen></page></atomwrapper>");
			// Creates the page and its child atoms from the parsed layout; display is passed
			// straight through from the constructor.
			Load(pageDocument.DocumentElement.CreateNavigator(), display);

			// Each id here must equal a uniqueId attribute in the layout string above. Changing an
			// id in one place without the other breaks the lookup. The casts throw if the atom
			// found has a different type.
			_titleLabel = (PelteMex.Atom.Label)FindUniqueId("d79ef03f-5103-4775-9aa9-6ba189d18363");
			_searchBox = (PelteMex.Atom.TextBox)FindUniqueId("3d569e00-e04d-45d6-af2e-c88cfa33ce2a");
			_searchBtn = (PelteMex.Atom.Button)FindUniqueId("18c2f1cd-89ae-4e34-897a-092e0615fecf");
			_okBtn = (PelteMex.Atom.Button)FindUniqueId("f920f3f2-94bc-4d1b-847c-615fcb89057e");
			_cancelBtn = (PelteMex.Atom.Button)FindUniqueId("3e173529-f35b-4c61-8bae-ebcf1d819f8f");
		}
	}
}
