using PelteMex.Interfaces;
using PelteMex.Core;
using PelteMex.Atom;
using PelteMex.LWData;

namespace PelteMex.AtlasUI
{
	public class DefinitionDialog : SystemDialogPopupWrapper, IDefinitionDialog
	{
		private string _word;
		private HeritageSourceEnum _heritageSource;
		private HeritagePOSEnum _heritagePOS;

		private PelteMex.Atom.Button  _okButton;
		private PelteMex.Atom.SmartSym  _unknown_1;
		private PelteMex.Atom.Label  _unknown;
		private PelteMex.Atom.MessageWindow  _messageWindow;
		private PelteMex.Atom.Label  _btnLabel4;
		private PelteMex.Atom.Button  _sayWordButton;
		private PelteMex.Atom.SmartSym  _unknown_2;
		private PelteMex.Atom.Label  _unknown_3;
		private PelteMex.Atom.Button  _readDefinitionButton;
		private PelteMex.Atom.SmartSym  _unknown_4;
		private PelteMex.Atom.Label  _unknown_5;

		private static System.Resources.ResourceManager resourceMan = new System.Resources.ResourceManager("PelteMex.AtlasUI.DefinitionDialog", typeof(DefinitionDialog).Assembly);
		

		public DefinitionDialog(MainWindow mainWindow, bool display)
			: base(mainWindow)
		{		
			Initialize(display);
		}

		public void InitializeDialog(string definitions, string word, HeritageSourceEnum heritageSource, HeritagePOSEnum heritagePOS)
		{
			// Set delegates after grind
			_okButton.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_okButton_OnButtonSelect);
			_sayWordButton.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_sayWordButton_OnButtonSelect);
			_readDefinitionButton.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_readDefinitionButton_OnButtonSelect);
			
			// insert the definition 
			_messageWindow.InsertText(definitions);
			_messageWindow.MoveCursor(CursorMove.First);

			_word = word;
			_heritageSource = heritageSource;
			_heritagePOS = heritagePOS;
		}

		#region OK Button
		private void _okButton_OnButtonSelect(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			// Cancel any interrupted spoken text
			if(_messageWindow.MainWindow.AppMngr.SoundManager.IsPlaying())
				_messageWindow.MainWindow.AppMngr.SoundManager.Halt();

			Close(DialogReturn.OK);
		}
		#endregion

		#region Say Word Button
		private void _sayWordButton_OnButtonSelect(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			// Cancel any interrupted spoken text
			if(_messageWindow.MainWindow.AppMngr.SoundManager.IsPlaying())
				_messageWindow.MainWindow.AppMngr.SoundManager.Halt();

			
			byte[] recordedBuffer = LWDataManager.DictionaryManager.GetRecordingBuffer( _word, _heritagePOS);

			if ( recordedBuffer == null || recordedBuffer.Length == 0)
			{
				// Speak the word via TTS
				_messageWindow.MainWindow.AppMngr.SpeakText(_messageWindow.MainWindow.MediaManager, _word, null);
			}
			else
			{
				// Speak the word via pre-recorded audio
				_messageWindow.MainWindow.AppMngr.SoundManager.PlaySound(recordedBuffer, true);
			}
		}
		#endregion

		#region Read Definition Button
		private void _readDefinitionButton_OnButtonSelect(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			// Cancel any interrupted spoken text
			if(_messageWindow.MainWindow.AppMngr.SoundManager.IsPlaying())
				_messageWindow.MainWindow.AppMngr.SoundManager.Halt();
			_messageWindow.SpeakAll(null);
		}
		#endregion

		[System.Diagnostics.DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCode("PelteMex.VSAddin.Common.PageCodeGeneratorHelper", "2.0.0.0")]
		public void Initialize(bool display) {
			global::System.Xml.XmlDocument doc = new global::System.Xml.XmlDocument();
			doc.LoadXml("<atomwrapper class=\"PelteMex.Atom.Page\" key=\"page\"><page version=\"1.0\" name=\"DefinitionDialog\"><stretchbackgroundimg value=\"false\" /><properties version=\"1\"><prop name=\"Target\" value=\"Atlas\" /><prop name=\"CreatedWith\" value=\"Atlas\" /><prop name=\"CreatedAt\" value=\"8/2/2010 8:14:56 AM\" /><prop name=\"CreatedBy\" value=\"EXAMPLEDOM" +
					"\\designer\" /><prop name=\"ModifiedAt\" value=\"8/2/2010 8:16:26 AM\" /><prop name=\"ModifiedBy\" value=\"EXAMPLEDOM\\designer\" /><prop name=\"ModifiedWith\" value=\"Atlas\" /></properties><themeID value=\"4117ceaa-81c0-4638-9640-1a5f2ea24770\" /><atomOpen version=\"1.0\"><" +
					"layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /" +
					"><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"DefinitionDialog\" parent=\"\" type=\"PelteMex.Atom.Page\"><boundingBox X=\"0\" Y=\"0\" Width=\"625\" H" +
					"eight=\"600\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"18ce8fb9-8bb3-45b8-a3d2-898bc3a5f4c1\" /><Visible value=\"True\" /><Enabl" +
					"ed value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\"" +
					" /><textCue /><events version=\"1.0\" /></atom><children><button version=\"1.0\" name=\"okButton\"><clipcontent value=\"Fit\" /><buttonType value=\"Standard\" /><selectable value=\"True" +
					"\" /><atomOpen version=\"1.0\"><layout value=\"Fill\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=" +
					"\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"okButton\" parent=\"DefinitionDialog\" type=\"" +
					"PelteMex.Atom.Button\"><boundingBox X=\"515\" Y=\"540\" Width=\"100\" Height=\"50\" /><ThemeProp><Id Group=\"User\" Subgroup=\"3\" Id=\"8\" /><BgClr Idx=\"4\" SubIdx=\"1\" /><BgGradC" +
					"lr Color=\"#FFCDB12E\" /></ThemeProp><uniqueId value=\"7422af16-58c0-4126-a585-361d07aac497\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scan" +
					"Order value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>Close</te" +
					"xt></audioCue><textCue /><events version=\"1.0\" /></atom><children><SmartSym version=\"1.0\" name=\"unknown_1\"><useFrame value=\"True\" /><symlayout value=\"LabelOnlyCenter\" /><hjust" +
					" value=\"Center\" /><vjust value=\"Center\" /><SelectionType value=\"None\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype va" +
					"lue=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><" +
					"atom version=\"1.0\" name=\"unknown_1\" parent=\"okButton\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Su" +
					"bgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"cbc94e46-4758-4c80-984f-a0825823373e\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder v" +
					"alue=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom><children><label version=\"1.0\" n" +
					"ame=\"unknown\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}Close\" /><autoGrowLabel value=\"None\" /><symbolate value=\"False\" /><SelectionType value" +
					"=\"None\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><ato" +
					"mClosed version=\"1.0\"><atom version=\"1.0\" name=\"unknown\" parent=\"unknown_1\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id G" +
					"roup=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"6ca49d6b-e0ef-44b1-864a-0cc49269240e\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"Fa" +
					"lse\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom></atomClosed></l" +
					"abel></children></atomOpen></SmartSym></children></atomOpen></button><messageWindow version=\"1.0\" name=\"messageWindow\"><defaultFormat><face value=\"Arial\" /><ptSz value=\"12\" /><sty" +
					"le value=\"Regular\" /><textColor value=\"#FF000000\" /><backgroundColor value=\"#00FFFFFF\" /></defaultFormat><bkgColor value=\"#FFFFFFFF\" /><responseType value=\"Speak\" /><isPassw" +
					"ord value=\"False\" /><saveInUseMode value=\"False\" /><saveUserText value=\"False\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" />" +
					"<symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><msgWndMode value=\"NoSymbols\" /><editMode value=\"PlayMode\" /><spellMode value=\"None\" /><scrollMode value=\"Scr" +
					"oll\" /><hjust value=\"Left\" /><vjust value=\"Top\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows va" +
					"lue=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"" +
					"messageWindow\" parent=\"DefinitionDialog\" type=\"PelteMex.Atom.MessageWindow\"><boundingBox X=\"10\" Y=\"40\" Width=\"605\" Height=\"495\" /><ThemeProp><Id Group=\"System\" Subgroup=" +
					"\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"21299ad5-69e1-4158-9332-9cc745050a91\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-" +
					"1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>message window</text></audioCue><" +
					"textCue /><events version=\"1.0\" /></atom><children /></atomOpen></messageWindow><label version=\"1.0\" name=\"btnLabel4\"><text value=\"{:vjust=top}{:p just=left indent=0 linelead=1" +
					" paralead=1}{:ptSz=18}{:color=255,255,255,255}Definitions\" /><autoGrowLabel value=\"None\" /><symbolate value=\"False\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop" +
					"\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" n" +
					"ame=\"btnLabel4\" parent=\"DefinitionDialog\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"10\" Y=\"2\" Width=\"400\" Height=\"30\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" I" +
					"d=\"0\" /></ThemeProp><uniqueId value=\"c509f92c-2e99-496d-baa8-7f5d31a08104\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><" +
					"groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /><events version=\"1.0\" /></atom></atomClosed></label><butto" +
					"n version=\"1.0\" name=\"sayWordButton\"><clipcontent value=\"Fit\" /><buttonType value=\"Standard\" /><selectable value=\"True\" /><atomOpen version=\"1.0\"><layout value=\"Fill\" /><d" +
					"yninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible va" +
					"lue=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"sayWordButton\" parent=\"DefinitionDialog\" type=\"PelteMex.Atom.Button\"><boundingBox X=\"10\" Y=\"540\" Width=" +
					"\"100\" Height=\"50\" /><ThemeProp><Id Group=\"User\" Subgroup=\"3\" Id=\"8\" /><BgClr Idx=\"4\" SubIdx=\"1\" /><BgGradClr Color=\"#FFCDB12E\" /></ThemeProp><uniqueId value=\"42a" +
					"18b2e-c0a3-4db9-a3b4-25e809bd9804\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><M" +
					"ovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>Say Word</text></audioCue><textCue /><events version=\"1.0\" /></ato" +
					"m><children><SmartSym version=\"1.0\" name=\"unknown_2\"><useFrame value=\"True\" /><symlayout value=\"LabelOnlyCenter\" /><hjust value=\"Left\" /><vjust value=\"Top\" /><SelectionT" +
					"ype value=\"None\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\"" +
					" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"unknown_2\" parent=\"sayWordBu" +
					"tton\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"147" +
					"6b52d-2225-4798-9411-2aa1148dd677\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><Movabl" +
					"eType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /><events version=\"1.0\" /></atom><children><label version=\"1.0\" name=\"unknown_3\"><text value=\"" +
					"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}Say Word\" /><autoGrowLabel value=\"None\" /><symbolate value=\"False\" /><SelectionType value=\"None\" /><symbolateLoc" +
					"ation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><atomClosed version=\"1.0\"><ato" +
					"m version=\"1.0\" name=\"unknown_3\" parent=\"unknown_2\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0" +
					"\" Id=\"0\" /></ThemeProp><uniqueId value=\"d0af6db5-1240-4e31-b600-39244c8ced5d\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1" +
					"\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom></atomClosed></label></children></atomOpen><" +
					"/SmartSym></children></atomOpen></button><button version=\"1.0\" name=\"readDefinitionButton\"><clipcontent value=\"Fit\" /><buttonType value=\"Standard\" /><selectable value=\"True\" /><" +
					"atomOpen version=\"1.0\"><layout value=\"Fill\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" />" +
					"<gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"readDefinitionButton\" parent=\"DefinitionDialog\" type=\"" +
					"PelteMex.Atom.Button\"><boundingBox X=\"115\" Y=\"540\" Width=\"100\" Height=\"50\" /><ThemeProp><Id Group=\"User\" Subgroup=\"3\" Id=\"8\" /><BgClr Idx=\"4\" SubIdx=\"1\" /><BgGradC" +
					"lr Color=\"#FFCDB12E\" /></ThemeProp><uniqueId value=\"788d37ee-28b3-439c-9cc7-7505b0e0f2d3\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scan" +
					"Order value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>Read Defin" +
					"ition</text></audioCue><textCue /><events version=\"1.0\" /></atom><children><SmartSym version=\"1.0\" name=\"unknown_4\"><useFrame value=\"True\" /><symlayout value=\"LabelOnlyCenter" +
					"\" /><hjust value=\"Left\" /><vjust value=\"Top\" /><SelectionType value=\"None\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangety" +
					"pe value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\"" +
					" /><atom version=\"1.0\" name=\"unknown_4\" parent=\"readDefinitionButton\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=" +
					"\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"a5cdf981-8667-4060-b9bb-333d31ce0a3e\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\"" +
					" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom><children><label ve" +
					"rsion=\"1.0\" name=\"unknown_5\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}Read Definition\" /><autoGrowLabel value=\"None\" /><symbolate value=\"F" +
					"alse\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSame" +
					"Width value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"unknown_5\" parent=\"unknown_4\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" H" +
					"eight=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"0fa73b4d-6be6-4bd3-b813-8bbb90fc6dba\" /><Visible value=\"True\" /><Enabled v" +
					"alue=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /" +
					"><textCue /></atom></atomClosed></label></children></atomOpen></SmartSym></children></atomOpen></button>" +
					"</children></atomOpen></page></atomwrapper>");
			this.Load(doc.DocumentElement.CreateNavigator(), display);
			this._okButton = ((global::PelteMex.Atom.Button)(this.FindUniqueId("7422af16-58c0-4126-a585-361d07aac497")));
			this._unknown_1 = ((global::PelteMex.Atom.SmartSym)(this.FindUniqueId("cbc94e46-4758-4c80-984f-a0825823373e")));
			this._unknown = ((global::PelteMex.Atom.Label)(this.FindUniqueId("6ca49d6b-e0ef-44b1-864a-0cc49269240e")));
			this._messageWindow = ((global::PelteMex.Atom.MessageWindow)(this.FindUniqueId("21299ad5-69e1-4158-9332-9cc745050a91")));
			this._btnLabel4 = ((global::PelteMex.Atom.Label)(this.FindUniqueId("c509f92c-2e99-496d-baa8-7f5d31a08104")));
			this._sayWordButton = ((global::PelteMex.Atom.Button)(this.FindUniqueId("42a18b2e-c0a3-4db9-a3b4-25e809bd9804")));
			this._unknown_2 = ((global::PelteMex.Atom.SmartSym)(this.FindUniqueId("1476b52d-2225-4798-9411-2aa1148dd677")));
			this._unknown_3 = ((global::PelteMex.Atom.Label)(this.FindUniqueId("d0af6db5-1240-4e31-b600-39244c8ced5d")));
			this._readDefinitionButton = ((global::PelteMex.Atom.Button)(this.FindUniqueId("788d37ee-28b3-439c-9cc7-7505b0e0f2d3")));
			this._unknown_4 = ((global::PelteMex.Atom.SmartSym)(this.FindUniqueId("a5cdf981-8667-4060-b9bb-333d31ce0a3e")));
			this._unknown_5 = ((global::PelteMex.Atom.Label)(this.FindUniqueId("0fa73b4d-6be6-4bd3-b813-8bbb90fc6dba")));
		}
	}
}
