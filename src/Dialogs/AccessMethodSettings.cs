/*
 * A settings page that reads highlight, access-method, switch-key and audio-cue choices from
 * LWDataManager.Settings and Owner.AppManager.SettingsCache into its controls, and writes them
 * back on save. OnLoadSettings fills the combo boxes from three fixed item arrays and selects each
 * saved value, or the first item when no match is found. The highlight list depends on the chosen
 * input method: selecting Scanning rebuilds it without "No Highlight". Change handlers call
 * MarkDirty. OnSaveSettings stores every value and then applies the input method to the current
 * window, but only when that window is in Design mode.
 */
using System;
using System.Text;
using System.Windows.Forms;
using PelteMex.WinControls;
using PelteMex.LWData;
using System.Drawing;
using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// This page displays access method, highlight and audio cue options
	/// </summary>
	public partial class AccessMethodSettings : AtlasSettingsControl
	{
		/// <summary>
		/// Keys offered for both switch combos; the same items are added to each, and the Keys
		/// value is what gets saved as "Switch1Key" and "Switch2Key".
		/// </summary>
		DvComboBoxItem[] switchKeys = new DvComboBoxItem[]
		{
			new DvComboBoxItem("Left Arrow",Keys.Left),
			new DvComboBoxItem("Right Arrow",Keys.Right),
			new DvComboBoxItem("Up Arrow",Keys.Up),
			new DvComboBoxItem("Down Arrow",Keys.Down),
			new DvComboBoxItem("Space",Keys.Space),
			new DvComboBoxItem("Enter",Keys.Enter),
			new DvComboBoxItem("Page Up",Keys.PageUp),
			new DvComboBoxItem("Page Down",Keys.PageDown),
			new DvComboBoxItem("End",Keys.End),
			new DvComboBoxItem("Home",Keys.Home),
			new DvComboBoxItem("Backspace", Keys.Back),
			new DvComboBoxItem("Tab", Keys.Tab),
			new DvComboBoxItem("Numpad 0",Keys.NumPad0),
			new DvComboBoxItem("Numpad 1",Keys.NumPad1),
			new DvComboBoxItem("Numpad 2",Keys.NumPad2),
			new DvComboBoxItem("Numpad 3",Keys.NumPad3),
			new DvComboBoxItem("Numpad 4",Keys.NumPad4),
			new DvComboBoxItem("Numpad 5",Keys.NumPad5),
			new DvComboBoxItem("Numpad 6",Keys.NumPad6),
			new DvComboBoxItem("Numpad 7",Keys.NumPad7),
			new DvComboBoxItem("Numpad 8",Keys.NumPad8),
			new DvComboBoxItem("Numpad 9",Keys.NumPad9),
			new DvComboBoxItem("Numpad .",Keys.Decimal),
			new DvComboBoxItem("Numpad +",Keys.Add),
			new DvComboBoxItem("Numpad -",Keys.Subtract),
			new DvComboBoxItem("Numpad *",Keys.Multiply),
			new DvComboBoxItem("Numpad /",Keys.Divide),
			new DvComboBoxItem("A",Keys.A),
			new DvComboBoxItem("B",Keys.B),
			new DvComboBoxItem("C",Keys.C),
			new DvComboBoxItem("D",Keys.D),
			new DvComboBoxItem("E",Keys.E),
			new DvComboBoxItem("F",Keys.F),
			new DvComboBoxItem("G",Keys.G),
			new DvComboBoxItem("H",Keys.H),
			new DvComboBoxItem("I",Keys.I),
			new DvComboBoxItem("J",Keys.J),
			new DvComboBoxItem("K",Keys.K),
			new DvComboBoxItem("L",Keys.L),
			new DvComboBoxItem("M",Keys.M),
			new DvComboBoxItem("N",Keys.N),
			new DvComboBoxItem("O",Keys.O),
			new DvComboBoxItem("P",Keys.P),
			new DvComboBoxItem("Q",Keys.Q),
			new DvComboBoxItem("R",Keys.R),
			new DvComboBoxItem("S",Keys.S),
			new DvComboBoxItem("T",Keys.T),
			new DvComboBoxItem("U",Keys.U),
			new DvComboBoxItem("V",Keys.V),
			new DvComboBoxItem("W",Keys.W),
			new DvComboBoxItem("X",Keys.X),
			new DvComboBoxItem("Y",Keys.Y),
			new DvComboBoxItem("Z",Keys.Z),
			new DvComboBoxItem("0",Keys.D0),
			new DvComboBoxItem("1",Keys.D1),
			new DvComboBoxItem("2",Keys.D2),
			new DvComboBoxItem("3",Keys.D3),
			new DvComboBoxItem("4",Keys.D4),
			new DvComboBoxItem("5",Keys.D5),
			new DvComboBoxItem("6",Keys.D6),
			new DvComboBoxItem("7",Keys.D7),
			new DvComboBoxItem("8",Keys.D8),
			new DvComboBoxItem("9",Keys.D9),
			new DvComboBoxItem("Left Mouse",Keys.LButton),
			new DvComboBoxItem("Right Mouse",Keys.RButton),
			new DvComboBoxItem("F1",Keys.F1),
			new DvComboBoxItem("F2",Keys.F2),
			new DvComboBoxItem("F3",Keys.F3),
			new DvComboBoxItem("F4",Keys.F4),
			new DvComboBoxItem("F5",Keys.F5),
			new DvComboBoxItem("F6",Keys.F6),
			new DvComboBoxItem("F7",Keys.F7),
			new DvComboBoxItem("F8",Keys.F8),
			new DvComboBoxItem("F9",Keys.F9),
			new DvComboBoxItem("F10",Keys.F10),
			new DvComboBoxItem("F11",Keys.F11),
			new DvComboBoxItem("F12",Keys.F12),
			new DvComboBoxItem("F13",Keys.F13),
			new DvComboBoxItem("F14",Keys.F14),
			new DvComboBoxItem("F15",Keys.F15),
			new DvComboBoxItem("F16",Keys.F16),
			new DvComboBoxItem("F17",Keys.F17),
			new DvComboBoxItem("F18",Keys.F18),
			new DvComboBoxItem("F19",Keys.F19),
			new DvComboBoxItem("F20",Keys.F20),
			new DvComboBoxItem("F21",Keys.F21),
			new DvComboBoxItem("F22",Keys.F22),
			new DvComboBoxItem("F23",Keys.F23),
			new DvComboBoxItem("F24",Keys.F24),
		};//you can add other keys here so they can be mapped to the switch 1 and 2

		/// <summary>
		/// The order here is the display order. ResetHighlightOptions leaves out the None entry
		/// while Scanning is the input method.
		/// </summary>
		DvComboBoxItem[] _highlightOptions = new DvComboBoxItem[]
		{
			new DvComboBoxItem("No Highlight",HighlightStyle.None),
			new DvComboBoxItem("Outline",HighlightStyle.Outline),
			new DvComboBoxItem("Invert",HighlightStyle.Invert),
			new DvComboBoxItem("Overlay",HighlightStyle.Overlay)
		};

		/// <summary>
		/// Entries for the access-method combo, each labelled by InputMethod.InputMethodName. A
		/// saved type that is not listed here falls back to index 0, the Null entry.
		/// </summary>
		DvComboBoxItem[] _inputOptions = new DvComboBoxItem[]
		{
			new DvComboBoxItem(InputMethod.InputMethodName(InputMethodType.Null),InputMethodType.Null),
			new DvComboBoxItem(InputMethod.InputMethodName(InputMethodType.TouchEnter),InputMethodType.TouchEnter),
			new DvComboBoxItem(InputMethod.InputMethodName(InputMethodType.TouchExit),InputMethodType.TouchExit),
			new DvComboBoxItem(InputMethod.InputMethodName(InputMethodType.Scanning),InputMethodType.Scanning),
			new DvComboBoxItem(InputMethod.InputMethodName(InputMethodType.MousePause),InputMethodType.MousePause),
		};

		private ColorPicker _colors;

		/// <summary>
		/// Constructor
		/// </summary>
		public AccessMethodSettings()
		{
			InitializeComponent();
			// One picker is kept for the page's lifetime, so its Color holds the last accepted
			// choice, and OnSaveSettings reads that value. OnLoadSettings seeds it from the stored
			// color.
			_colors = new ColorPicker();
		}

		/// <see cref="AtlasSettingsControl.OnLoadSettings"/>
		protected override void OnLoadSettings()
		{
			// Set color stuff 
			System.Drawing.Color color
				= System.Drawing.Color.FromArgb(
					LWDataManager.Settings.GetInteger("HighlightColor",
					InputMethod.DEFAULT_HIGHLIGHTCOLOR.ToArgb()));
			_clrBtn.PreviewColor = color;
			_colors.Color = color;

			// The highlight combo must be filled before _selMethCombo gets a selection below,
			// because that combo's SelectedIndexChanged handler reads
			// _highlightCombo.SelectedItem.
			ResetHighlightOptions((HighlightStyle)LWDataManager.Settings.GetInteger("HighlightStyle", (int)HighlightStyle.Outline), Owner.AppManager.SettingsCache.InputMethodType);

			// Called directly so the color button's enabled state matches the loaded style.
			_highlightCombo_SelectedIndexChanged(this, new EventArgs());

			int selected = 0;
			InputMethodType curInput = Owner.AppManager.SettingsCache.InputMethodType;
			foreach (DvComboBoxItem inputOption in _inputOptions)
			{
				InputMethodType type = (InputMethodType)inputOption.Value;
				int curSel = _selMethCombo.AddItem(inputOption);
				if (type == curInput)
					selected = curSel;
			}
			// If the saved method never matched, this stays 0, so the first option is selected.
			_selMethCombo.SelectedIndex = selected;

			// Defaults are Left and Right when nothing is stored. A stored key missing from
			// switchKeys selects index 0, "Left Arrow".
			Keys savedSwitchKey1 = (Keys)LWDataManager.Settings.GetInteger("Switch1Key", (int)Keys.Left);
			Keys savedSwitchKey2 = (Keys)LWDataManager.Settings.GetInteger("Switch2Key", (int)Keys.Right);
			selected = 0;
			int selected2 = 0;
			foreach (DvComboBoxItem switchKey in switchKeys)
			{
				Keys keyVal = (Keys)switchKey.Value;

				//adds drop down items to the two combo boxes for switch1 and switch2, and selects whatever implies they have been previously set to
				int curSelected = _switch1Combo.AddItem(switchKey);
				if (keyVal == savedSwitchKey1)
					selected = curSelected;

				curSelected = _switch2Combo.AddItem(switchKey);
				if (keyVal == savedSwitchKey2)
					selected2 = curSelected;
			}
			_switch1Combo.SelectedIndex = selected;
			_switch2Combo.SelectedIndex = selected2;

			_speakCueCheck.Checked = Owner.AppManager.SettingsCache.SpeakAudioCue;

			//load text to speech options
			string savedVoice = LWDataManager.Settings.GetString("AudioCue_Voice", LWDataManager.Settings.GetString("SpeechVoice", ""));
			selected = 0;
			for (int i = 0; i < TextToSpeech.Instance.NumVoices(); ++i)
			{
				string voice = TextToSpeech.Instance.NthVoice(i);
				// Null voice names are skipped, so combo indexes need not match voice indexes.
				// IndexOf returns the first match, so a duplicate name resolves to its first
				// entry.
				if (voice != null)
				{
					_voiceCombo.Items.Add(voice);
					if (voice == savedVoice)
					{
						selected = _voiceCombo.Items.IndexOf(voice);
					}
				}
			}
			// With no voices installed, no index is set and SelectedItem stays null, which
			// OnSaveSettings then stores.
			if (_voiceCombo.Items.Count > 0)
			{
				_voiceCombo.SelectedIndex = selected;
			}
			// The rate slider spans -10 to the TrackBar default maximum of 10, and volume spans 0
			// to 100. A stored value outside the range makes the TrackBar Value setter throw.
			_rateSlider.Value = LWDataManager.Settings.GetInteger("AudioCue_Rate", LWDataManager.Settings.GetInteger("SpeechRate", 0));
			_volumeSlider.Value = LWDataManager.Settings.GetInteger("AudioCue_Volume", 100);
			// Setting Value in code does not raise Scroll, so the handlers are called here to fill
			// the numeric labels beside the sliders.
			_rateSlider_Scroll(this, new EventArgs());
			_volumeSlider_Scroll(this, new EventArgs());

			// Sets the audio controls' enabled state from the checkbox value just loaded.
			updateSpeakCue();
		}


		#region Accessibility

		private void _rateSlider_Scroll(object sender, EventArgs e)
		{
			MarkDirty();
			_rateLbl.Text = _rateSlider.Value.ToString();
		}

		private void _volumeSlider_Scroll(object sender, EventArgs e)
		{
			MarkDirty();
			_volumeLbl.Text = _volumeSlider.Value.ToString();
		}

		/// <summary>
		/// Speaks the sample text with the unsaved voice, rate and volume from the controls, then
		/// restores the SoundManager's previous values so the trial changes nothing that is stored.
		/// </summary>
		private void _testSpeechBtn_Click(object sender, EventArgs e)
		{
			SoundManager sm = this.Owner.AppManager.SoundManager;
			string origVoice = sm.TTSVoice;
			int origRate = sm.TTSRate;
			int origVol = sm.TTSVolume;
			sm.TTSVoice = (string)_voiceCombo.SelectedItem;
			sm.TTSRate = _rateSlider.Value;
			sm.TTSVolume = _volumeSlider.Value;
			sm.Speak(_sampleTxt.Text, false);
			sm.TTSVoice = origVoice;
			sm.TTSRate = origRate;
			sm.TTSVolume = origVol;
		}

		/// <summary>
		/// Enables or disables every audio-cue control with the checkbox. Labels are recoloured
		/// gray instead of being disabled.
		/// </summary>
		private void updateSpeakCue()
		{
			if (_speakCueCheck.Checked == true)
			{
				_voiceCombo.Enabled = true;
				_rateSlider.Enabled = true;
				_volumeSlider.Enabled = true;
				_sampleTxt.Enabled = true;
				_testSpeechBtn.Enabled = true;
				_voiceLabel.ForeColor = System.Drawing.Color.Black;
				_volLabel.ForeColor = System.Drawing.Color.Black;
				_rateLabel.ForeColor = System.Drawing.Color.Black;
				_volumeLbl.ForeColor = System.Drawing.Color.Black;
				_rateLbl.ForeColor = System.Drawing.Color.Black;
				_testLabel.ForeColor = System.Drawing.Color.Black;
			}
			else
			{
				_voiceCombo.Enabled = false;
				_rateSlider.Enabled = false;
				_volumeSlider.Enabled = false;
				_sampleTxt.Enabled = false;
				_testSpeechBtn.Enabled = false;
				_voiceLabel.ForeColor = System.Drawing.Color.Gray;
				_volLabel.ForeColor = System.Drawing.Color.Gray;
				_rateLabel.ForeColor = System.Drawing.Color.Gray;
				_volumeLbl.ForeColor = System.Drawing.Color.Gray;
				_rateLbl.ForeColor = System.Drawing.Color.Gray;
				_testLabel.ForeColor = System.Drawing.Color.Gray;
			}
		}
		#endregion

		#region Save methods
		/// <see cref="AtlasSettingsControl.OnSaveSettings"/>
		protected override void OnSaveSettings()
		{
			// Each combo is expected to have a selected DvComboBoxItem. A null here ends in a
			// NullReferenceException on the next line.
			DvComboBoxItem selectedHighlightItem = _highlightCombo.SelectedItem as DvComboBoxItem;
			HighlightStyle selectedStyle = (HighlightStyle)selectedHighlightItem.Value;
			LWDataManager.Settings.SetInteger("HighlightStyle", (int)selectedStyle);
			// The color comes from the picker rather than the preview button; both hold the same
			// color after load or an accepted dialog.
			LWDataManager.Settings.SetInteger("HighlightColor", (_colors.Color).ToArgb());

			Owner.AppManager.SettingsCache.SpeakAudioCue = _speakCueCheck.Checked;

			DvComboBoxItem selectedInputItem = _selMethCombo.SelectedItem as DvComboBoxItem;
			// The cache has to be updated before TryUpdateInputMethod, which is passed the cached
			// value.
			Owner.AppManager.SettingsCache.InputMethodType = (InputMethodType)selectedInputItem.Value;

			DvComboBoxItem selectedSwitch1Item = _switch1Combo.SelectedItem as DvComboBoxItem;
			Keys selectedKey1 = (Keys)selectedSwitch1Item.Value;
			LWDataManager.Settings.SetInteger("Switch1Key", (int)selectedKey1);

			DvComboBoxItem selectedSwitch2Item = _switch2Combo.SelectedItem as DvComboBoxItem;
			Keys selectedKey2 = (Keys)selectedSwitch2Item.Value;
			LWDataManager.Settings.SetInteger("Switch2Key", (int)selectedKey2);

			TryUpdateInputMethod(Owner.AppManager.SettingsCache.InputMethodType);

			// Applies the audio settings to the live SoundManager and also persists them under the
			// AudioCue_ keys.
			Owner.AppManager.SoundManager.AudioCueVoice = (string)_voiceCombo.SelectedItem;
			Owner.AppManager.SoundManager.AudioCueRate = _rateSlider.Value;
			Owner.AppManager.SoundManager.AudioCueVolume = _volumeSlider.Value;

			LWDataManager.Settings.SetInteger("AudioCue_Volume", _volumeSlider.Value);
			LWDataManager.Settings.SetInteger("AudioCue_Rate", _rateSlider.Value);
			LWDataManager.Settings.SetString("AudioCue_Voice", (string)_voiceCombo.SelectedItem);
		}

		/// <summary>
		/// Switches the input method if the new input method is different, or reloads it if it's the same
		/// </summary>
		/// <param name="newInputMethod">New InputMethodType</param>
		private void TryUpdateInputMethod(InputMethodType newInputMethod)
		{
			// Outside Design mode, or with no current window, the new method is only stored, not
			// applied.
			AppManager.BasicMainWndHost basicWndHost = Owner.AppManager.AppUI.CurrentWindow;
			if (basicWndHost == null || basicWndHost.Mode != ApplicationMode.Design)//not in build mode
			{
				return;
			}

			// A different type is handed to the InputType setter. For the same type, the method is
			// reloaded and reset so that changed switch keys or highlight settings take effect.
			if (basicWndHost.InputType != newInputMethod)
			{
				basicWndHost.InputType = newInputMethod;
			}
			else
			{
				basicWndHost.ReloadInputMethod();
				basicWndHost.ResetInputMethod();
			}
		}


		#endregion

		#region Screen State methods

		/// <summary>
		/// Rebuilds the highlight list and keeps curStyle selected if it is still offered. For
		/// example, with Scanning and a saved None style, the list becomes Outline, Invert and
		/// Overlay; None never matches, so selected stays 0 and Outline is chosen.
		/// </summary>
		private void ResetHighlightOptions(HighlightStyle curStyle, InputMethodType curInputMethod)
		{
			_highlightCombo.Items.Clear();

			int selected = 0;
			foreach (DvComboBoxItem highlightOption in _highlightOptions)
			{
				HighlightStyle style = (HighlightStyle)highlightOption.Value;

				//No Highlight will break scanning mode, so it is hidden
				if (!(style == HighlightStyle.None && curInputMethod == InputMethodType.Scanning))
				{
					int curSelected = _highlightCombo.AddItem(highlightOption);
					if (style == curStyle)
						selected = curSelected;
				}
			}

			// Setting the index raises _highlightCombo_SelectedIndexChanged, which refreshes the
			// color button.
			_highlightCombo.SelectedIndex = selected;
		}


		#endregion

		#region Event Handlers

		/// <summary>
		/// Reads the highlight selection before the list is cleared, so the current style survives
		/// the rebuild when it is still allowed.
		/// </summary>
		private void _selMethCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			MarkDirty();
			DvComboBoxItem inputItem = _selMethCombo.SelectedItem as DvComboBoxItem;
			DvComboBoxItem highlightItem = _highlightCombo.SelectedItem as DvComboBoxItem;
			ResetHighlightOptions((HighlightStyle)highlightItem.Value, (InputMethodType)inputItem.Value);
			UpdateSelMethodText((InputMethodType)inputItem.Value);
		}

		/// <summary>
		/// Each of the five listed types sets its own help text. Any other value leaves the
		/// previous text in place.
		/// </summary>
		private void UpdateSelMethodText(InputMethodType type)
		{
			if (type == InputMethodType.Null)
			{
				_accessMethodHelpText.Text = "Normal mouse-style selection";
			}
			else if(type == InputMethodType.Scanning)
			{
				_accessMethodHelpText.Text = "Objects are highlighted in a specific pattern, and then selected with a switch";
			}
			else if(type == InputMethodType.MousePause)
			{
				_accessMethodHelpText.Text = "Objects are selected by pausing the mouse over them for a minimum time";
			}
			else if (type == InputMethodType.TouchEnter)
			{
				_accessMethodHelpText.Text = "Objects are selected by pressing for a minimum time";
			}
			else if (type == InputMethodType.TouchExit)
			{
				_accessMethodHelpText.Text = "Objects must be pressed for a minimum time, and are then selected on release";
			}
		}

		private void _switch1Combo_SelectedIndexChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void _switch2Combo_SelectedIndexChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void _highlightCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			MarkDirty();
			DvComboBoxItem selectedItem = _highlightCombo.SelectedItem as DvComboBoxItem;
			HighlightStyle style = (HighlightStyle)selectedItem.Value;
			// None and Invert do not use a color, so the color button is disabled for them and
			// enabled for Outline and Overlay.
			if (style == HighlightStyle.None || style == HighlightStyle.Invert)
			{
				_clrBtn.Enabled = false;
			}
			else
			{
				_clrBtn.Enabled = true;
			}
		}

		private void _clrBtn_Click(object sender, EventArgs e)
		{
			// Only an accepted dialog marks the page dirty and updates the preview. A cancelled
			// dialog leaves the preview unchanged.
			if (_colors.ShowDialog() == DialogResult.OK)
			{
				MarkDirty();
				_clrBtn.PreviewColor = _colors.Color;
			}
		}

		private void _speakCueCheck_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
			updateSpeakCue();
		}

		private void _voiceCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The designer container is disposed only on an explicit Dispose call, not from a
			// finalizer. The base class then disposes the child controls.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
