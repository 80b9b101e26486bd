using System;

namespace PelteMex.AtlasUI
{
	/// <summary>
	/// This class implements a popup menu box that allows users to enter a string.
	/// The UI consists of a text box, populated with an optional initial value, where the
	/// user can enter in some text.  There are also two buttons, "OK" and "cancel".
	/// If the user presses the cancel button...the string picker returns a string value of
	/// null.  If the user presses the OK button, the string picker returns the text (which could
	/// be an empty string).
	/// </summary>
	public class StringPicker : SystemDialogPopupWrapper, Atom.IStringPicker, Atom.INumberPicker
	{
		/// <summary>
		/// Using the backing variable given by the Interface will cause problems since we are relying on 
		/// on atom functionality that causes that property to be nulled out (disposed)
		/// </summary>
		private string _text;

		// Atoms found on the page after it is loaded
		private PelteMex.Atom.TextBox _textBox;
		private PelteMex.Atom.Button _okBtn;
		private PelteMex.Atom.SmartSym _unknown;
		private PelteMex.Atom.Label _btnLabelOK;
		private PelteMex.Atom.Button _cancelBtn;
		private PelteMex.Atom.SmartSym _unknown_1;
		private PelteMex.Atom.Label _btnLabelCancel;
		private PelteMex.Atom.Label _label;

		private static System.Resources.ResourceManager resourceMan = new System.Resources.ResourceManager("PelteMex.AtlasUI.StringPicker", typeof(StringPicker).Assembly);
		
		/// <summary>
		/// Ctor supplied by the interface
		/// </summary>
		public StringPicker(PelteMex.Atom.MainWindow mainWindow, bool display)
			: base(mainWindow)
		{
			// Defined in designer initialize below
			Initialize(display);

			// Set button scan settings, can't do it from designer since autoselect isn't exposed from the smartSym (why we have to add the InputItems manually).
			// Tried setting those up in designer and they weren't piped thru properly.  
			this._okBtn.AddCapabilities(Atom.Capability.AutoSelect);
			this._cancelBtn.AddCapabilities(Atom.Capability.AutoSelect);

			// hook up event handlers
			this._okBtn.OnButtonSelect += new Atom.Button.OnButtonSelectHandler(_okBtn_OnButtonSelect);
			this._cancelBtn.OnButtonSelect += new Atom.Button.OnButtonSelectHandler(_cancelBtn_OnButtonSelect);
		}

		/// <summary>
		/// Called when the cancel button is pressed on the system dialog
		/// </summary>
		private void _cancelBtn_OnButtonSelect(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			Close(PelteMex.Interfaces.DialogReturn.Cancel);
		}

		/// <summary>
		/// Called when the OK button is pressed on the system dialog
		/// </summary>
		private void _okBtn_OnButtonSelect(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			_text = this._textBox.GetText(Atom.GetTextType.PlainText, false, false, false);
			Close(PelteMex.Interfaces.DialogReturn.OK);
		}

		#region IStringPicker Members

		/// <summary>
		/// Allows the caller to specify some basic string picker features
		/// </summary>
		/// <param name="prompt">The prompting text to let the user know what is being picked</param>
		/// <param name="seed">Seed text...initial value in the text box</param>
		/// <param name="numeric">Optionally limits the key set to only contain numbers (and decimals)</param>
		public void InitializeDialog(string prompt, string seed, bool numeric)
		{
			if(!String.IsNullOrEmpty(prompt))
				this._label.SetText(prompt, true, PelteMex.Atom.SymbolateType.OnTop);

			// Set initial text to be contained in the text box
			if(!String.IsNullOrEmpty(seed))
				this._textBox.SetText(seed, true, PelteMex.Atom.SymbolateType.OnTop);

			// Permit only numbers if requested
			if(numeric)
				this._textBox.PermittedCharacters = ".-1234567890";
		}

		/// <summary>
		/// Returns the text that the user has input.
		/// </summary>
		public string Text
		{get{return _text;}}

		#endregion

		#region INumberPicker Members

		private int _initial;
		private int? _min;
		private int? _max;

		/// <summary>
		/// Asks for a whole number in the numeric text box, seeded with the initial value.
		/// </summary>
		public void InitializeDialog(int initial_val, int? min, int? max)
		{
			_initial = initial_val;
			_min = min;
			_max = max;
			InitializeDialog(null, initial_val.ToString(), true);
		}

		/// <summary>
		/// The number typed, kept within min and max; the initial value where no whole number was typed.
		/// </summary>
		public int IntResult
		{
			get
			{
				int value;
				if (!int.TryParse(_text, out value))
					value = _initial;
				if (_min.HasValue && value < _min.Value)
					value = _min.Value;
				if (_max.HasValue && value > _max.Value)
					value = _max.Value;
				return value;
			}
		}

		#endregion

		#region Designer generated code

		/// <summary>
		/// Loads the page layout and looks up the atoms it contains
		/// </summary>
		[System.CodeDom.Compiler.GeneratedCode("PelteMex.VSAddin.Common.PageCodeGeneratorHelper", "2.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		public void Initialize(bool display)
		{
			System.Xml.XmlDocument pageDocument = new System.Xml.XmlDocument();
			pageDocument.LoadXml("<atomwrapper class=\"PelteMex.Atom.Page\" key=\"page\"><page version=\"1.0\" name=\"StringPicker\"><stretchbackgroundimg value=\"false\" /><themeID value=\"4117ceaa-81c0-4638-9640-1a5f2ea24770\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"StringPicker\" parent=\"\" type=\"PelteMex.Atom.Page\"><boundingBox X=\"0\" Y=\"0\" Width=\"420\" Height=\"200\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"4be228ee-6fe2-4368-b641-859e5537d0da\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /><events version=\"1.0\" /></atom><children><TextBox version=\"1.0\" name=\"textBox\"><permittedCharacters value=\"\" /><messageWindow version=\"1.0\" name=\"textBox\"><defaultFormat><face value=\"Verdana\" /><ptSz value=\"12\" /><style value=\"Regular\" /><textColor value=\"#FF000000\" /><backgroundColor value=\"#00FFFFFF\" /></defaultFormat><bkgColor value=\"#FFFFFFFF\" /><responseType value=\"MoveCursor\" /><isPassword value=\"False\" /><saveInUseMode value=\"False\" /><saveUserText value=\"False\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><msgWndMode value=\"NoSymbols\" /><editMode value=\"PlayMode\" /><spellMode value=\"None\" /><scrollMode value=\"Scroll\" /><hjust value=\"Left\" /><vjust value=\"Top\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"textBox\" parent=\"StringPicker\" type=\"PelteMex.Atom.TextBox\"><boundingBox X=\"75\" Y=\"67\" Width=\"270\" Height=\"35\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"5030471e-7c6d-46d0-ab90-06b2c0333e0d\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>enter text</text></audioCue><textCue /><events version=\"1.0\" /></atom><children /></atomOpen></messageWindow></TextBox><button version=\"1.0\" name=\"okBtn\"><clipcontent value=\"Fit\" /><buttonType value=\"Standard\" /><selectable value=\"True\" /><atomOpen version=\"1.0\"><layout value=\"Fill\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"okBtn\" parent=\"StringPicker\" type=\"PelteMex.Atom.Button\"><boundingBox X=\"105\" Y=\"125\" Width=\"100\" Height=\"50\" /><ThemeProp><Id Group=\"System\" Subgroup=\"2\" Id=\"1\" /></ThemeProp><uniqueId value=\"f1ef29bd-13a9-48b3-8f97-b93a4a4fca74\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>OK</text></audioCue><textCue /><events version=\"1.0\" /></atom><children><SmartSym version=\"1.0\" name=\"unknown\"><useFrame value=\"True\" /><symlayout value=\"LabelOnlyCenter\" /><hjust value=\"Left\" /><vjust value=\"Top\" /><SelectionType value=\"None\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"unknown\" parent=\"okBtn\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"00f912de-7a17-42a5-a2ea-e48146b3ce40\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom><children><label version=\"1.0\" name=\"btnLabelOK\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}OK\" /><autoGrowLabel value=\"None\" /><symbolate value=\"False\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"btnLabelOK\" parent=\"unknown\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"ae138d95-f0b6-4242-b67e-213d41c93d63\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom></atomClosed></label></children></atomOpen></SmartSym></children></atomOpen></button><button version=\"1.0\" name=\"cancelBtn\"><clipcontent value=\"Fit\" /><buttonType value=\"Standard\" /><selectable value=\"True\" /><atomOpen version=\"1.0\"><layout value=\"Fill\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"cancelBtn\" parent=\"StringPicker\" type=\"PelteMex.Atom.Button\"><boundingBox X=\"215\" Y=\"125\" Width=\"100\" Height=\"50\" /><ThemeProp><Id Group=\"System\" Subgroup=\"2\" Id=\"3\" /></ThemeProp><uniqueId value=\"56307d3e-2f46-4709-8665-40f27af4af02\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>Cancel</text></audioCue><textCue /><events version=\"1.0\" /></atom><children><SmartSym version=\"1.0\" name=\"unknown_1\"><useFrame value=\"True\" /><symlayout value=\"LabelOnlyCenter\" /><hjust value=\"Left\" /><vjust value=\"Top\" /><SelectionType value=\"None\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"unknown_1\" parent=\"cancelBtn\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"4f0dfeb3-4a75-4c99-94d8-ce029a91eced\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom><children><label version=\"1.0\" name=\"btnLabelCancel\"><text value=\"{:vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}Cancel\" /><autoGrowLabel value=\"None\" /><symbolate value=\"False\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"btnLabelCancel\" parent=\"unknown_1\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"a89fa883-ea02-4cee-a950-2ddd0824a901\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom></atomClosed></label></children></atomOpen></SmartSym></children></atomOpen></button><label version=\"1.0\" name=\"label\"><quickText value=\"1||Center|Left\" /><autoGrowLabel value=\"None\" /><symbolate value=\"False\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWidth value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"label\" parent=\"StringPicker\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"8\" Y=\"5\" Width=\"400\" Height=\"25\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"421c6626-3fdd-4c9d-8351-f27c0c7b9278\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>Label</text></audioCue><textCue /><events version=\"1.0\" /></atom></atomClosed></label></children></atomOpen></page></atomwrapper>");
			Load(pageDocument.DocumentElement.CreateNavigator(), display);

			// Look up the atoms by their unique ids
			this._textBox = (PelteMex.Atom.TextBox)FindUniqueId("5030471e-7c6d-46d0-ab90-06b2c0333e0d");
			this._okBtn = (PelteMex.Atom.Button)FindUniqueId("f1ef29bd-13a9-48b3-8f97-b93a4a4fca74");
			this._unknown = (PelteMex.Atom.SmartSym)FindUniqueId("00f912de-7a17-42a5-a2ea-e48146b3ce40");
			this._btnLabelOK = (PelteMex.Atom.Label)FindUniqueId("ae138d95-f0b6-4242-b67e-213d41c93d63");
			this._cancelBtn = (PelteMex.Atom.Button)FindUniqueId("56307d3e-2f46-4709-8665-40f27af4af02");
			this._unknown_1 = (PelteMex.Atom.SmartSym)FindUniqueId("4f0dfeb3-4a75-4c99-94d8-ce029a91eced");
			this._btnLabelCancel = (PelteMex.Atom.Label)FindUniqueId("a89fa883-ea02-4cee-a950-2ddd0824a901");
			this._label = (PelteMex.Atom.Label)FindUniqueId("421c6626-3fdd-4c9d-8351-f27c0c7b9278");
		}

		#endregion
	}
}
