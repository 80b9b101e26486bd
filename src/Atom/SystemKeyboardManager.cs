using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;

namespace PelteMex.Atom
{
	//
	// !!!! NOTE !!!!
	// keys must map into ModifierKeys enumeration 
	//
	public class SystemKeyboardManager : IDisposable
	{

		// --------------------------------------------
		// member data
		// --------------------------------------------

		// track modifier key state
		private ModifierKeys _modifierState;

		// handle to active system keyboard page
		private Page _currentSysKeyboard;

		// hosting window
		private MainWindow _mainWindow;

		// output variable used in case system keyboard is an Atom popup.
		private string _kbOutput;

		// whether the open keyboard hands back the text with its formatting
		private bool _includeFormatting;

		/// <summary>
		/// Set by OKAndCloseSystemKeyboard and handed back through GetAtomHostFormOutput.
		/// </summary>
		private bool _addCr;

		// saved preferences setting to be restored after sys kb popup closes
		bool _saveAutocap;
		bool _saveAutospace;

		// embedded key modifier markers
		const string modKeyStart = "<modKeys>";
		const string modKeyEnd = "</modKeys>";

		// quote character
		const char QuoteCharacter = '~';

		private MainWndHost _atomHostForm;

		// ------------------------
		// construct/deconstruct
		// ------------------------

		SystemKeyboardManager()
		{
		} // no default constructor

		public SystemKeyboardManager(MainWindow mainWindow)
		{
			if (mainWindow == null)
				throw(new ArgumentNullException("value", "Creating SystemKeyboardManager with null MainWindow"));
			
			_mainWindow = mainWindow;
			                          
			_modifierState = ModifierKeys.None;
			_currentSysKeyboard = null;
			_atomHostForm = null;
		}

		~SystemKeyboardManager()
		{
			Dispose(false);
		}
		

		public bool GetString(string prompt, string seed, bool includeFormatting, out string value)
		{
			return GetStringInternal(prompt, seed, includeFormatting, false, out value);
		}

		public bool GetStringWithSysKeyboard(string prompt, string seed, bool includeFormatting, out string value)
		{
			return GetStringInternal(prompt, seed, includeFormatting, true, out value);
		}
		
		/// <summary>
		/// Uses the keyboard page only when UseKeyboardPageForInput agrees and a page ID is
		/// configured; otherwise it uses a system string dialog. Returns true whenever a value was
		/// produced, including an empty string confirmed with OK.
		/// </summary>
		private bool GetStringInternal(string prompt, string seed, bool includeFormatting, bool ifNotSysDialog, out string value)
		{
			int pageID;

			if (_mainWindow.UseKeyboardPageForInput(ifNotSysDialog, true) && HasSystemKeyboard(out pageID))
			{
				// get input using system keyboard
				return OpenSystemKeyboard(pageID, prompt, seed, includeFormatting, false, out value);
			}

			// no system keyboard. Fall back to regular dialog
			using(IStringPicker stringPicker = _mainWindow.AppMngr.AppUI.GetSystemDialog<IStringPicker>(_mainWindow))
			{
				// With no dialog available, value stays null and the call returns false.
				if (stringPicker == null)
					value = null;
				else
				{
					// The picker takes plain text: a seed with its formatting is shown without it.
					stringPicker.InitializeDialog(prompt, includeFormatting ? TextContent.StripMarkup(seed) : seed, false);

					value = (stringPicker.ShowDlg() == Interfaces.DialogReturn.Ok) ?
						stringPicker.Text : null;
				}
			}
			return (value != null);
		}

		/// <summary>
		/// Unlike GetString there is no dialog fallback. Without a configured keyboard page the
		/// result is false with an empty value.
		/// </summary>
		public bool GetPassword(string prompt, out string value)
		{
			int pageID;

			if (!HasSystemKeyboard(out pageID))
			{
				value = "";
				return false;
			}
			return OpenSystemKeyboard(pageID, prompt, "", false, true, out value);
		}

		/// <summary>
		/// Shows the keyboard page as a modal popup with the prompt and the seed text, all of it
		/// selected, until a script on the page calls OKAndCloseSystemKeyboard (which hands the
		/// typed text back) or CancelAndCloseSystemKeyboard.
		/// </summary>
		public bool OpenSystemKeyboard(int pageID, string prompt, string seed, bool includeFormatting, bool useAsPassword, out string value)
		{
			value = null;
			Page kbPop = Page.OpenPage(_mainWindow, pageID);
			if (kbPop == null)
				return false;
			MessageWindow mw = kbPop.FindMessageWindow();
			if (mw != null)
				mw.IsPassword = useAsPassword;
			_includeFormatting = includeFormatting;
			_kbOutput = null;
			_currentSysKeyboard = kbPop;
			SetPromptAndSeed(kbPop, prompt, seed, true);
			EstablishPreferences();
			kbPop.ShowDialog();
			RestorePreferences();
			value = _kbOutput;
			return value != null;
		}

		// turn off autocap and autospace
		private void EstablishPreferences()
		{
			// Must run before RestorePreferences. Calling it twice before a close would save the
			// already-cleared values.
			_saveAutocap =  (LWDataManager.Settings.GetBoolean("MsgWndAutocapitalize"));
			_saveAutospace = (LWDataManager.Settings.GetBoolean("MsgWndAutospace"));

			LWDataManager.Settings.SetBoolean("MsgWndAutocapitalize", false);
			LWDataManager.Settings.SetBoolean("MsgWndAutospace", false);
		}

		private void RestorePreferences()
		{
			LWDataManager.Settings.SetBoolean("MsgWndAutocapitalize", _saveAutocap);
			LWDataManager.Settings.SetBoolean("MsgWndAutospace", _saveAutospace);
		}

		private string GetKeyboardValue(Page kbPop, bool includeFormatting, bool includeMarkup)
		{
			MessageWindow mw = (kbPop != null) ? kbPop.FindMessageWindow() : null;
			if (mw == null)
				return "";

			string value = mw.GetText(GetTextType.TextMarkup, includeFormatting, false, false);

			if (!includeMarkup && !includeFormatting)
				value = Regex.Replace(value, "{:p.*}", "\n");

			return value;
		}

		private void SetPromptAndSeed(Page kbPop, string prompt, string seed, bool selectAll)
		{
			MessageWindow messageWindow = kbPop.FindMessageWindow();

			if (messageWindow != null)
			{
				messageWindow.Clear();

				if (seed != null)
				{
					messageWindow.InsertText(seed);
					if (selectAll)
					{
						messageWindow.SelectAll();
					}
				}
			}

			// set popup prompt using this label
			Label prLabel = kbPop.ChildFind("prompt", typeof(Atom), true, false) as Label;
			if (prLabel != null)
			{
				if (prompt == null)
				{
					prLabel.SetMarkupText("");
				}
				else
				{
					prLabel.SetText(prompt, true, SymbolateType.Default);
				}
			}
		}

		/// <summary>
		/// Used by FocusWindow to implement call to qkeyboard_okandcloseSystemKeyboard from
		/// embedded code inside a page.
		/// </summary>
		public void OKAndCloseSystemKeyboard(Atom caller, bool addCr)
		{
			// Stored before either branch so GetAtomHostFormOutput reports it for hosted
			// keyboards.
			_addCr = addCr;
			if (this.IsAtomHostedKeyboardOpen())
			{
				OKAndCloseAtomHosted();
				return;
			}
			
			MessageWindow mw = (_currentSysKeyboard != null) ? _currentSysKeyboard.FindMessageWindow() : null;
			_kbOutput = GetKeyboardValue(_currentSysKeyboard, _includeFormatting, false);

			if (_currentSysKeyboard != null)
			{
				_currentSysKeyboard.Close();
				_currentSysKeyboard = null;
			}
		}

		public void CancelAndCloseSystemKeyboard(Atom caller)
		{
			if (this.IsAtomHostedKeyboardOpen())
			{
				CancelAndCloseAtomHosted();
				return;
			}
			_kbOutput = null;
			if (_currentSysKeyboard != null)
			{
				_currentSysKeyboard.Close();
				_currentSysKeyboard = null;
			}
		}

		private void OKAndCloseAtomHosted()
		{
            // Read the text before the page reference is cleared below.
            _kbOutput = GetKeyboardValue(_currentSysKeyboard, false, false);

			if (_atomHostForm != null)
			{
				// Setting DialogResult closes the host form when it was shown with ShowDialog.
				_atomHostForm.DialogResult = DialogResult.OK;
				RestorePreferences();
			}
			_atomHostForm = null;
			_currentSysKeyboard = null;
		}

		private void CancelAndCloseAtomHosted()
		{
			if (_atomHostForm != null)
			{
				_atomHostForm.DialogResult = DialogResult.Cancel;
				RestorePreferences();
			}
			_atomHostForm = null;
			_currentSysKeyboard = null;
		}

		public void RegisterAtomHostForm(MainWndHost form, Page sysKB, string prompt, string seed, bool selectAll)
		{
			// Starts a hosted session: IsAtomHostedKeyboardOpen is true from here until an OK or a
			// cancel clears _atomHostForm.
			_atomHostForm = form;
			_currentSysKeyboard = sysKB;
			SetPromptAndSeed(sysKB, prompt, seed, selectAll);
			EstablishPreferences();
		}

		public string GetAtomHostFormOutput(out bool addCr)
		{
			addCr = _addCr;
			return _kbOutput;
		}

		public bool IsSystemKeyboardOpen()
		{
			return (_currentSysKeyboard != null);
		}

		public bool IsCurrentSystemKeyboard(Page page)
		{
			return ((page != null) && (_currentSysKeyboard != null) && (page == _currentSysKeyboard));

		}
		public bool IsAtomHostedKeyboardOpen()
		{
			return (_atomHostForm != null);
		}

		public void DisableModifier(ModifierKeys modKey)
		{
			if ((_modifierState & modKey) != 0)
				_modifierState &= ~modKey;
			// Recomputes even when the bit was already clear, so callers always get a refresh.
			_mainWindow.RecomputeEmbeddedCode();
		}

		public void EnableModifier(ModifierKeys modKey)
		{
			if ((_modifierState & modKey) == 0)
				_modifierState |= modKey;
			_mainWindow.RecomputeEmbeddedCode();
		}

		public void ToggleModifier(ModifierKeys value)
		{
			if ((_modifierState & value) != 0)
				_modifierState &= ~value;
			else
				_modifierState |= value;
			_mainWindow.RecomputeEmbeddedCode();
		}

		private void TurnOffModifier(ModifierKeys modKey)
		{
			if ((_modifierState & modKey) != 0)
				_modifierState &= ~modKey;
		}

		public void ToggleShiftKey()
		{
			ToggleModifier(ModifierKeys.Shift);
		}

		public void ToggleControlKey()
		{
			ToggleModifier(ModifierKeys.Control);
		}

		public void ToggleAltKey()
		{
			ToggleModifier(ModifierKeys.Alt);
		}

		public void ToggleAltGrKey()
		{
			ToggleModifier(ModifierKeys.AltGr);
		}

		public void ToggleCapsLockKey()
		{
			ToggleModifier(ModifierKeys.CapsLock);
		}

		// this is the route to take
		public ModifierKeys ModifierKeyState()
		{
			return _modifierState;
		}

		/// <summary>
		/// Display text only. It uses Caps and Ctrl where EncodeModifiers writes CapsLock and
		/// Control. The order is fixed: Control plus Shift gives "Ctrl&amp;Shift", and no modifiers
		/// gives "Normal".
		/// </summary>
		public string ModifierKeyDescription()
		{
			string str = "";
			if ((_modifierState & ModifierKeys.Alt) != 0)
				str += "Alt";

			if ((_modifierState & ModifierKeys.AltGr) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "AltGr";
			}

			if ((_modifierState & ModifierKeys.CapsLock) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "Caps";
			}

			if ((_modifierState & ModifierKeys.Control) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "Ctrl";
			}

			if ((_modifierState & ModifierKeys.Shift) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "Shift";
			}

			if (str.Length == 0)
				str = "Normal";

			return str;
		}

		/// <summary>
		/// Walks from the atom up through its parents. The first Selected script containing
		/// InsertKey decides, even if none of its mappings fits the current modifiers; the result
		/// is then empty.
		/// </summary>
		public string GetKeyLabelFromAtom(Atom atom)
		{
			// walkup path, closest ancestor gets priority
			while (atom != null)
			{
				string embeddedEvent = atom.Events[ScriptEventType.Selected];
				string key;

				// if no embeddedEvent or does not find our event, keep looking
				if (embeddedEvent != null && FindInsertKeyAction(embeddedEvent, out key))
					return key; 

				atom = atom.Parent;
			}
			return "";
		}

		public void AfterKeyInsert()
		{
			// CapsLock stays set, while the other modifiers last for a single key. TurnOffModifier
			// does not recompute, so one recompute follows at the end.
			TurnOffModifier(ModifierKeys.Alt);
			TurnOffModifier(ModifierKeys.AltGr);
			TurnOffModifier(ModifierKeys.Control);
			TurnOffModifier(ModifierKeys.Shift);
			//bypassing this check which can reset embedded code to null causing this to be lost right after qkeyboard_shiftKey
			_mainWindow.RecomputeEmbeddedCode();
		}

		/// <summary>
		/// A mapping matches only when its modifier set equals the current state exactly, so Shift
		/// plus CapsLock does not match a Shift-only mapping. The first match in list order wins.
		/// </summary>
		private bool FindInsertKeyAction(string action, out string key)
		{
			key = "";

			if (action == null || action.Contains("InsertKey") == false)
				return false;

			List<KeyModifierMapping>modMapList = GetModKeysFromAction(action);

			if (modMapList != null)
			{
				foreach (KeyModifierMapping kmMap in modMapList)
				{
					if (kmMap.ModKeys == _modifierState)
					{
						key = kmMap.Keys;
						break;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Return list of mod keys from insertkey command in the action string provided
		/// </summary>
		private List<KeyModifierMapping>GetModKeysFromAction(string action)
		{
			// search between InsertKey(" and ") -- we confirmed that "InsertKey exists before calling this
			Regex regex = new Regex("(?<=\\binsertkey\\(\").+(?=\"\\))", RegexOptions.IgnoreCase);
			// The greedy .+ runs to the last quote followed by a closing parenthesis in the
			// action.
			Match match = regex.Match(action);
			//something went wrong; can't find insertKey command with paren immediately following
			if (match == null)
				return null;

			string modVal = match.Value;
			if (modVal == null)
				return null;

			//convert quoted quotes to single quotes
			modVal = modVal.Replace("~~", "~");

			// The replacement above removes the outer quoting level added by EncodeModifierKeys,
			// and SplitWithQuotes removes the inner one. A ',' key stored as "~~," becomes "~,"
			// here and "," after splitting.
			return ParseModifierKeys(modVal);
		}

		public bool HasSystemKeyboard()
		{
			int pageID;
			return HasSystemKeyboard(out pageID);
		}

		public bool HasWebKeyboard()
		{
			int pageID;
			return HasWebKeyboard(out pageID);
		}

		public bool HasSystemKeyboard(out int pageID)
		{
			// -1 is passed as the fallback. Any negative ID means no keyboard page, while 0 is a
			// valid ID.
			pageID = LWDataManager.Settings.GetInteger("SystemKeyboard", -1);
			return (pageID >= 0);
		}
		
		public bool HasWebKeyboard(out int pageID)
		{
			pageID = LWDataManager.Settings.GetInteger("WebKeyboard", -1);
			return (pageID >= 0);
		}

		// ------------------------------------------------------------------
		// methods to encode/decode list of keys for a mod key combo
		// ------------------------------------------------------------------

		// encode a list of KeyModifierMappings into a string to embed in a program
		// Encoding is of the form "Control:q,Control&Shift:Q,None:q,..."

		public static string EncodeModifierKeys(List<KeyModifierMapping> keys)
		{
			// Entries with null or empty Keys are dropped, in line with ParseModifierKey rejecting
			// empty keys. Control to q and Control plus Shift to Q give
			// "Control:q,Control&Shift:Q".
			string str = "";

			foreach (KeyModifierMapping kmm in keys)
			{
				if (kmm.Keys != null && kmm.Keys.Length > 0)
				{
					string modKeys = EncodeModifiers(kmm.ModKeys);
					if (modKeys != null)
					{
						if (str.Length != 0)
							str += ",";

						// if any of our special characters have been inserted, quote them with the quote character
						string keyStr = kmm.Keys;
						// Each special character gets two quote levels because
						// GetModKeysFromAction and SplitWithQuotes each strip one: '~' becomes
						// "~~~~", then "~~", then "~". This replacement must come first, or the
						// quotes added for ',' and ':' would be doubled again.
						keyStr = keyStr.Replace("~", "~~~~");
						keyStr = keyStr.Replace(",", "~~,");
						keyStr = keyStr.Replace(":", "~~:");

						str += modKeys + ":" + keyStr;
					}
				}
			}
			// substitute quote character for any double quotes
			return str.Replace("\"", "~\"");
		}

		/// <summary>
		/// Names must match ModifierKeys member names exactly, since ParseModifierType reads them
		/// back with Enum.IsDefined.
		/// </summary>
		private static string EncodeModifiers(ModifierKeys modifierKeys)
		{
			if (modifierKeys == ModifierKeys.None)
				return "None";

			string str = "";
			if ((modifierKeys & ModifierKeys.Alt) != 0)
				str += "Alt";

			if ((modifierKeys & ModifierKeys.AltGr) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "AltGr";
			}

			if ((modifierKeys & ModifierKeys.CapsLock) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "CapsLock";
			}

			if ((modifierKeys & ModifierKeys.Control) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "Control";
			}

			if ((modifierKeys & ModifierKeys.Shift) != 0)
			{
				if (str.Length > 0)
					str += "&";
				str += "Shift";
			}
			return str;
		}

		// parse a list of ModKeyScanCode into a string to embed in a program
		//
		// Encoding is of the form "Control:q,Control&Shift:Q,None:q,..."

		public static List<KeyModifierMapping> ParseModifierKeys(string kmmStr)
		{
			// Returns null rather than an empty list for null, empty or wholly unparseable input.
			// Bad entries are dropped silently.
			if (kmmStr == null || kmmStr.Length == 0)
				return null;

			string[] parsedStrs = SplitWithQuotes(kmmStr, ',');
			if (parsedStrs.Length == 0)
				return null;

			List<KeyModifierMapping> list = new List<KeyModifierMapping>();

			for (int i=0; i<parsedStrs.Length; i++)
			{
				KeyModifierMapping kmm = ParseModifierKey(parsedStrs[i]);
				if (kmm != null)
					list.Add(kmm);
			}

			if (list.Count == 0)
				return null;

			return list;
		}

		// parse a substring of an encoded KeyModifierMapping list
		// This substring is of the form "Control:q".  Keys are assumed to be <= 1 character

		private static KeyModifierMapping ParseModifierKey(string str)
		{
			// make sure we get exactly two parts, either of which could be empty
			string[] strings = SplitOnChar(str, ':');
			// A ':' key still works: "None::" splits on the first colon into "None" and ":". An
			// entry with no colon gives one part and is rejected.
			if (strings.Length != 2)
				return null;

			// don't allow no keys
			string keys = strings[1];
			if (keys.Length == 0)
				return null;
		
			ModifierKeys mods;
			if (!ParseModifierType(strings[0], out mods))
				return null;

			return new KeyModifierMapping(mods, keys);
		}

		// split up str on characters of value ch
		// handle quoting of any special characters within str
		// special characters are ',' and ':' or the quote character itself

		static string[] SplitWithQuotes(string str, char ch)
		{
			// if null, return single empty strong
			if (str == null)
				str = "";

			// count the number of occurrences of ch, starting with 1
			int count = 1;
			// A quote hides the next character from counting, so "a~,b" yields the single string
			// "a,b". A quote at the very end is dropped.
			bool skipNext = false;
			for (int i=0; i<str.Length; i++)
			{
				if (skipNext)
				{
					skipNext = false;
				}
				else if (str[i] == QuoteCharacter)
				{
					skipNext = true;
				}
				else if (str[i] == ch)
					count += 1;
			}

			// now build up string and string array
			string[] strings = new string[count];
			int strIndex = 0;
			string workStr = "";
			for (int i=0; i<str.Length; i++)
			{
				if (str[i] == QuoteCharacter)
				{
					i++;		// move to character to insert literally
					if (i < str.Length)
						workStr += (str[i]).ToString();
				}
				else if (str[i] == ch)
				{
					strings[strIndex++] = workStr;
					workStr = "";
				}
				else
				{
					workStr += (str[i]).ToString();
				}
			}

			// Stores the text after the last separator. Empty input yields one empty string.
			while (strIndex < count)
			{
				strings[strIndex++] = workStr;
				workStr = "";
			}

			return strings;
		}

		// split up str on first occurrence of ch.  Return array will always have 2 strings
		// NOTE that Regex.Split can't handle \

		private static string[] SplitOnChar(string str, char ch)
		{
			// if null, return single empty strong
			if (str == null)
				str = "";

			// will need either one or 2 strings
			int i = str.IndexOf(ch);
			// One element when ch is absent, two otherwise. Only the first occurrence splits, so
			// "a:b:c" gives "a" and "b:c".
			int count;
			if (i < 0)
				count = 1;
			else
				count = 2;

			// build the split string array
			string[] strings = new string[count];

			if (i < 0)
			{
				strings[0] = str;
			}
			else
			{
				strings[0] = (i == 0) ? "" : str.Substring(0, i);
				strings[1] = (i == str.Length - 1) ? "" : str.Substring(i+1, str.Length - (i+1));
			}

			return strings;
		}

		// parse out an ampersand separated string of ModifierKeyTypes.

		private static bool ParseModifierType(string str, out ModifierKeys mods)
		{
			// start by setting mods to zero
			mods = ModifierKeys.None;

			string[] parseStrs = str.Trim().Split('&');
			if (parseStrs.Length == 0)
				return false;

			// verify legal values
			for (int i=0; i<parseStrs.Length; i++)
			{
				string modStr = parseStrs[i].Trim();
				// Spaces around '&' are trimmed, but Enum.IsDefined is case-sensitive and rejects
				// empty names. Either "control" or a trailing '&' therefore invalidates the whole
				// entry.
				if (!(Enum.IsDefined(typeof(ModifierKeys), modStr)))
					return false;
				mods |= (ModifierKeys)TextConverter.Enum(typeof(ModifierKeys), modStr, ModifierKeys.None);
			}

			return true;
		}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		protected virtual void Dispose(bool disposing)
		{
			// Only the explicit Dispose path touches the keyboard page. The finalizer does nothing
			// here.
			if (disposing)
			{
				if (_currentSysKeyboard != null)
				{
					_currentSysKeyboard.Close();
					_currentSysKeyboard.Dispose();
					_currentSysKeyboard = null;
				}
				_atomHostForm = null;
				_kbOutput = null;
			}
		}

	}
	#region class KeyModifierMapping
	// Track dynamic mapping of modifier keys to a list of keys.  The list of keys will be inserted when the 
	// specified modifier key is in effect. List of keys may be only 1 key ususally.

	// Mapping for modifiers key are stored in  a collection of mappings

	[Serializable()]
	public class KeyModifierMapping
	{
		// Modifiers under which the string or character should be substitued for user input
		public ModifierKeys ModKeys { get; set;}
		// String or character that should result from a single mod key press
		public string Keys { get; set;}

		public KeyModifierMapping(ModifierKeys mods, string keys)
		{
			ModKeys = mods;
			Keys = keys;
		}

		public KeyModifierMapping Clone()
		{
			return new KeyModifierMapping(ModKeys, Keys);
		}
	}
	#endregion
}
