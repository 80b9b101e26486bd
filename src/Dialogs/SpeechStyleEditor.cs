/*
 * Edits a speech style through a modal dialog with a check box per setting, working on a copy so
 * the caller's object is left alone. InitializeDialog must run before the dialog is shown. It
 * fills the voice combo from the installed text-to-speech voices and the context combo from the
 * MPIContextType values, copies the given style into _style, and pushes its values into the
 * controls. Each check box's CheckedChanged handler enables or disables its control. On OK,
 * SetStyleFromDialog writes the controls back into _style, which the caller reads through
 * CurrentStyle.
 */
using PelteMex.Interfaces;
using System;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Modal editor for one SpeechStyle. Each overridable setting has a check box, and unchecking
	/// it clears the matching Has flag when OK is pressed.
	/// </summary>
	public class SpeechStyleEditor : PelteMex.CoreDialogs.WindowsDialogFormWrapper, PelteMex.Atom.ISpeechStyleEditor 
	{
		private System.ComponentModel.IContainer	components;
		private PelteMex.WinControls.DvComboBox		_voiceCombo;
		private PelteMex.WinControls.DvComboBox		_contextCombo;
		private System.Windows.Forms.TrackBar		_volumeSlider;
		private System.Windows.Forms.TrackBar		_rateSlider;
		private System.Windows.Forms.TrackBar		_pitchSlider;
		private System.Windows.Forms.CheckBox		_voiceChk;
		private System.Windows.Forms.CheckBox		_spellChk;
		private System.Windows.Forms.CheckBox		_emphasisChk;
		private System.Windows.Forms.CheckBox		_contextChk;
		private System.Windows.Forms.CheckBox		_pitchChk;
		private System.Windows.Forms.CheckBox		_rateChk;
		private System.Windows.Forms.CheckBox		_volumeChk;
		private System.Windows.Forms.Button			_cancelBtn;
		private System.Windows.Forms.Button			_okBtn;
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.Label			_volLbl;
		private System.Windows.Forms.Label			label3;
		private System.Windows.Forms.Label			label4;
		private System.Windows.Forms.Label			_rateLbl;
		private System.Windows.Forms.Label			label6;
		private System.Windows.Forms.Label			label7;
		private System.Windows.Forms.Label			_pitchLbl;
		private System.Windows.Forms.Label			label9;
		/// <summary>
		/// Working copy shared by every method here. It is null until InitializeDialog runs.
		/// </summary>
		private PelteMex.Core.SpeechStyle			_style;

		public SpeechStyleEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns the working object itself. After Cancel it still holds the values
		/// InitializeDialog loaded, because only the OK handler calls SetStyleFromDialog.
		/// </summary>
		public Core.SpeechStyle CurrentStyle
		{
			get { return _style; }
		}

		#region Initialization
		/// <summary>
		/// InitInterface runs first because SetInterfaceFromStyle looks up the style's voice and
		/// context among the combo items. A null style starts the dialog from a fresh SpeechStyle.
		/// </summary>
		public void InitializeDialog(Core.SpeechStyle style)
		{
			InitInterface();

			if(style == null)
			{
				_style = new PelteMex.Core.SpeechStyle();
			}
			else
			{
				// Edits go into a new SpeechStyle built from the given one, so the caller's object
				// is not written to here. Read the result from CurrentStyle after OK.
				_style = new Core.SpeechStyle(style);
			}

			SetInterfaceFromStyle();
		}

		/// <summary>
		/// Items are appended without clearing, so a second InitializeDialog call on the same
		/// instance lists each voice and context twice.
		/// </summary>
		private void InitInterface()
		{
			InitVoiceCombo();
			InitContextCombo();
		}

		/// <summary>
		/// Each item uses the voice name as both display text and value. SetInterfaceFromStyle and
		/// SetStyleFromDialog rely on that string value.
		/// </summary>
		private void InitVoiceCombo()
		{
			for(int i = 0; i < Core.TextToSpeech.Instance.NumVoices(); i++)
			{
				string voice = Core.TextToSpeech.Instance.NthVoice(i);

				// Voices with null or empty names are skipped, so a combo index need not equal the
				// NthVoice index.
				if(voice != null && voice.Length > 0)
					_voiceCombo.AddItem(voice, voice);
			}

			// With no usable voices the combo keeps no selection.
			if (_voiceCombo.Items.Count > 0)
				_voiceCombo.SelectedIndex = 0;
		}

		private void InitContextCombo()
		{
			// Enum.GetValues returns the values sorted by their underlying number, so the combo
			// follows that order. Each item's value is the boxed enum, which the unboxing casts
			// later depend on.
			foreach (Core.MPIContextType contextType in Enum.GetValues(typeof(Core.MPIContextType)))
			{
				// NORMAL is left out of the list. Unchecking Context stores NORMAL instead (see
				// SetStyleFromDialog).
				if (contextType == Core.MPIContextType.None)
					continue; // this style can't be overridden
				// A type whose name comes back null or empty gets no item.
				String contextName = Core.SpeechStyle.MPIContextTypeName(contextType);

				if (contextName != null && contextName.Length > 0)
					_contextCombo.AddItem(contextName, contextType);
			}

			// Index 0 is whichever context came first in enum order after the skipped value.
			_contextCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// A setting whose Has flag is false leaves its control at the designer default: volume 50,
		/// rate and pitch 0, and the first combo item. That default is what gets saved if the user
		/// later checks the box.
		/// </summary>
		private void SetInterfaceFromStyle()
		{
			// Voice
			_voiceChk.Checked = _style.HasVoice;
			if (_style.HasVoice)
			{
				// If the stored voice is not among the installed voices, the first item is shown
				// and would be saved on OK.
				int selectedIndex = 0;
				if (_style.Voice != null) 
				{
					for (int i = 0; i < _voiceCombo.Items.Count; ++i)
					{
						WinControls.DvComboBoxItem item = _voiceCombo.Items[i] as WinControls.DvComboBoxItem;
						// The string == comparison is exact and case-sensitive. For example, a
						// stored "Anna" does not match an item "anna", so the first voice is
						// selected instead.
						if (item != null && _style.Voice == (string) item.Value) 
						{
							selectedIndex = i;
							break;
						}
					}
				}
				if (_voiceCombo.Items.Count > 0)
					_voiceCombo.SelectedIndex = selectedIndex;
			}
			
			// Context
			_contextChk.Checked = _style.HasContextType;
			if (_style.HasContextType)
			{
				int selectedIndex = 0;
				// NORMAL never appears in the combo, so searching for it is pointless and the
				// first item is used.
				if (_style.ContextType != Core.MPIContextType.None) 
				{
					for (int i = 0; i < _contextCombo.Items.Count; ++i)
					{
						WinControls.DvComboBoxItem item = _contextCombo.Items[i] as WinControls.DvComboBoxItem;
						// The unboxing cast only succeeds because InitContextCombo stored
						// MPIContextType values as item values.
						if (item != null && _style.ContextType == (Core.MPIContextType)item.Value) 
						{
							selectedIndex = i;
							break;
						}
					}
				}
				_contextCombo.SelectedIndex = selectedIndex;
			}
			
			// Volume
			_volumeChk.Checked = _style.HasVolume;
			if (_style.HasVolume)
			{
				// TrackBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum.
				// Volume allows 0..100, while Speed and Pitch allow -20..20.
				_volumeSlider.Value = _style.Volume;
			}
			
			// Speed
			_rateChk.Checked = _style.HasSpeed;
			if (_style.HasSpeed)
			{
				_rateSlider.Value = _style.Speed;
			}
			
			// Pitch
			_pitchChk.Checked = _style.HasPitch;
			if (_style.HasPitch)
			{
				_pitchSlider.Value = _style.Pitch;
			}
			
			// Emphasis
			_emphasisChk.Checked = _style.HasEmphasis;
			
			// Spell
			_spellChk.Checked = _style.HasSpell;

			// Labels
			UpdateVolumeLabel();
			// The labels are set directly because ValueChanged does not fire when a slider keeps
			// its value, for example a rate of 0 on a slider that already sits at 0.
			UpdateSpeedLabel();
			UpdatePitchLabel();
		}

		/// <summary>
		/// The three label helpers show the raw slider integers. For example, a rate slider at -5
		/// shows "-5".
		/// </summary>
		private void UpdateVolumeLabel()
		{
			_volLbl.Text = _volumeSlider.Value.ToString();
		}
		private void UpdateSpeedLabel()
		{
			_rateLbl.Text = _rateSlider.Value.ToString();
		}
		private void UpdatePitchLabel()
		{
			_pitchLbl.Text = _pitchSlider.Value.ToString();
		}

		/// <summary>
		/// Writes into the same _style object in place. Emphasis and Spell carry only their flags,
		/// with no value to store or reset.
		/// </summary>
		private void SetStyleFromDialog()
		{
			// Each block assigns the Has flag from its check box and tests it in one expression.
			// Unchecked settings are reset to "", NORMAL or 0 so no stale value stays behind.
			WinControls.DvComboBoxItem item = null;
			
			// Voice
			if ((_style.HasVoice = this._voiceChk.Checked) == true)
			{
				item = _voiceCombo.SelectedItem as WinControls.DvComboBoxItem;
				// The string stored here is the item value, which is the voice name added in
				// InitVoiceCombo.
				_style.Voice = item.Value as String;
			}
			else
			{
				_style.Voice = "";
			}
			
			// Context
			if ((_style.HasContextType = this._contextChk.Checked) == true)
			{
				item = _contextCombo.SelectedItem as WinControls.DvComboBoxItem;
				// The enum value comes back out of the item, so it is independent of the displayed
				// name.
				_style.ContextType = (PelteMex.Core.MPIContextType)item.Value;
			}
			else
			{
				// Unchecking Context stores None, the one value the combo never lists.
				_style.ContextType = Core.MPIContextType.None;
			}

			// Volume
			if ((_style.HasVolume = this._volumeChk.Checked) == true)
			{
				_style.Volume = this._volumeSlider.Value;
			}
			else
			{
				_style.Volume = 0;
			}
			
			// Speed
			if ((_style.HasSpeed = this._rateChk.Checked) == true)
			{
				_style.Speed = this._rateSlider.Value;
			}
			else
			{
				_style.Speed = 0;
			}
			
			// Pitch
			if ((_style.HasPitch = this._pitchChk.Checked) == true)
			{
				_style.Pitch = this._pitchSlider.Value;
			}
			else
			{
				_style.Pitch = 0;
			}
			
			// Emphasis
			_style.HasEmphasis = _emphasisChk.Checked;
			
			// Spell
			_style.HasSpell = _spellChk.Checked;
		}
		#endregion Initialization

		#region Event Handlers
		/// <summary>
		/// CheckedChanged fires only when the value actually changes. A check box left false by
		/// SetInterfaceFromStyle therefore never raises it, and its control stays disabled.
		/// </summary>
		private void _voiceChk_CheckedChanged(object sender, System.EventArgs e)
		{
			// Controls start disabled. Setting Checked to true in SetInterfaceFromStyle fires this
			// and enables them. Leaving it false keeps them disabled.
			_voiceCombo.Enabled = _voiceChk.Checked;
		}

		private void _volumeChk_CheckedChanged(object sender, System.EventArgs e)
		{
			_volumeSlider.Enabled = _volumeChk.Checked;
		}

		private void _rateChk_CheckedChanged(object sender, System.EventArgs e)
		{
			_rateSlider.Enabled = _rateChk.Checked;
		}

		private void _pitchChk_CheckedChanged(object sender, System.EventArgs e)
		{
			_pitchSlider.Enabled = _pitchChk.Checked;
		}

		private void _contextChk_CheckedChanged(object sender, System.EventArgs e)
		{
			_contextCombo.Enabled = _contextChk.Checked;
		}

		/// <summary>
		/// These handlers keep the numeric labels in step with user drags and with programmatic
		/// Value assignments that change the value.
		/// </summary>
		private void _volumeSlider_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateVolumeLabel();
		}

		private void _rateSlider_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateSpeedLabel();
		}

		private void _pitchSlider_ValueChanged(object sender, System.EventArgs e)
		{
			UpdatePitchLabel();
		}

		/// <summary>
		/// Cancel and Esc skip SetStyleFromDialog, so _style keeps the values loaded by
		/// InitializeDialog.
		/// </summary>
		private void _okBtn_Click(object sender, System.EventArgs e)
		{
			// The style must be written before DialogResult is set, because setting it closes a
			// modal dialog.
			SetStyleFromDialog();
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		
		private void _cancelBtn_Click(object sender, System.EventArgs e)
		{
			// _cancelBtn also has DialogResult.Cancel and is the CancelButton, so Esc closes the
			// dialog the same way.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
		#endregion Event Handlers

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a disposing call releases the components container. A finalizer call goes
			// straight to the base class.
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Dispose

		#region Designer Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._voiceCombo = new PelteMex.WinControls.DvComboBox();
			this._contextCombo = new PelteMex.WinControls.DvComboBox();
			this._volumeSlider = new System.Windows.Forms.TrackBar();
			this._rateSlider = new System.Windows.Forms.TrackBar();
			this._pitchSlider = new System.Windows.Forms.TrackBar();
			this._voiceChk = new System.Windows.Forms.CheckBox();
			this._spellChk = new System.Windows.Forms.CheckBox();
			this._emphasisChk = new System.Windows.Forms.CheckBox();
			this._contextChk = new System.Windows.Forms.CheckBox();
			this._pitchChk = new System.Windows.Forms.CheckBox();
			this._rateChk = new System.Windows.Forms.CheckBox();
			this._volumeChk = new System.Windows.Forms.CheckBox();
			this._cancelBtn = new System.Windows.Forms.Button();
			this._okBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this._volLbl = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this._rateLbl = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this._pitchLbl = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this._volumeSlider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._rateSlider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._pitchSlider)).BeginInit();
			this.SuspendLayout();
			// 
			// _voiceCombo
			// 
			this._voiceCombo.DropDownHeight = 200;
			this._voiceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._voiceCombo.DropDownWidth = 169;
			this._voiceCombo.Enabled = false;
			this._voiceCombo.FormattingEnabled = true;
			this._voiceCombo.IntegralHeight = false;
			this._voiceCombo.Location = new System.Drawing.Point(86, 22);
			this._voiceCombo.Name = "_voiceCombo";
			this._voiceCombo.Size = new System.Drawing.Size(169, 21);
			this._voiceCombo.TabIndex = 1;
			// 
			// _contextCombo
			// 
			this._contextCombo.DropDownHeight = 150;
			this._contextCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._contextCombo.Enabled = false;
			this._contextCombo.FormattingEnabled = true;
			this._contextCombo.IntegralHeight = false;
			this._contextCombo.Location = new System.Drawing.Point(86, 234);
			this._contextCombo.Name = "_contextCombo";
			this._contextCombo.Size = new System.Drawing.Size(169, 21);
			this._contextCombo.TabIndex = 9;
			// 
			// _volumeSlider
			// 
			this._volumeSlider.Enabled = false;
			this._volumeSlider.LargeChange = 20;
			this._volumeSlider.Location = new System.Drawing.Point(86, 61);
			this._volumeSlider.Maximum = 100;
			this._volumeSlider.Name = "_volumeSlider";
			this._volumeSlider.Size = new System.Drawing.Size(169, 45);
			this._volumeSlider.SmallChange = 10;
			this._volumeSlider.TabIndex = 3;
			this._volumeSlider.TickFrequency = 10;
			this._volumeSlider.Value = 50;
			this._volumeSlider.ValueChanged += new System.EventHandler(this._volumeSlider_ValueChanged);
			// 
			// _rateSlider
			// 
			this._rateSlider.Enabled = false;
			this._rateSlider.Location = new System.Drawing.Point(86, 118);
			this._rateSlider.Maximum = 20;
			this._rateSlider.Minimum = -20;
			this._rateSlider.Name = "_rateSlider";
			this._rateSlider.Size = new System.Drawing.Size(169, 45);
			this._rateSlider.TabIndex = 5;
			this._rateSlider.TickFrequency = 5;
			this._rateSlider.ValueChanged += new System.EventHandler(this._rateSlider_ValueChanged);
			// 
			// _pitchSlider
			// 
			this._pitchSlider.Enabled = false;
			this._pitchSlider.Location = new System.Drawing.Point(86, 176);
			this._pitchSlider.Maximum = 20;
			this._pitchSlider.Minimum = -20;
			this._pitchSlider.Name = "_pitchSlider";
			this._pitchSlider.Size = new System.Drawing.Size(169, 45);
			this._pitchSlider.TabIndex = 7;
			this._pitchSlider.TickFrequency = 5;
			this._pitchSlider.ValueChanged += new System.EventHandler(this._pitchSlider_ValueChanged);
			// 
			// _voiceChk
			// 
			this._voiceChk.AutoSize = true;
			this._voiceChk.Location = new System.Drawing.Point(27, 24);
			this._voiceChk.Name = "_voiceChk";
			this._voiceChk.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this._voiceChk.Size = new System.Drawing.Size(53, 17);
			this._voiceChk.TabIndex = 0;
			this._voiceChk.Text = "Voice";
			this._voiceChk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._voiceChk.UseVisualStyleBackColor = true;
			this._voiceChk.CheckedChanged += new System.EventHandler(this._voiceChk_CheckedChanged);
			// 
			// _spellChk
			// 
			this._spellChk.AutoSize = true;
			this._spellChk.Location = new System.Drawing.Point(340, 65);
			this._spellChk.Name = "_spellChk";
			this._spellChk.Size = new System.Drawing.Size(49, 17);
			this._spellChk.TabIndex = 11;
			this._spellChk.Text = "Spell";
			this._spellChk.UseVisualStyleBackColor = true;
			// 
			// _emphasisChk
			// 
			this._emphasisChk.AutoSize = true;
			this._emphasisChk.Location = new System.Drawing.Point(340, 24);
			this._emphasisChk.Name = "_emphasisChk";
			this._emphasisChk.Size = new System.Drawing.Size(71, 17);
			this._emphasisChk.TabIndex = 10;
			this._emphasisChk.Text = "Emphasis";
			this._emphasisChk.UseVisualStyleBackColor = true;
			// 
			// _contextChk
			// 
			this._contextChk.AutoSize = true;
			this._contextChk.Location = new System.Drawing.Point(18, 238);
			this._contextChk.Name = "_contextChk";
			this._contextChk.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this._contextChk.Size = new System.Drawing.Size(62, 17);
			this._contextChk.TabIndex = 8;
			this._contextChk.Text = "Context";
			this._contextChk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._contextChk.UseVisualStyleBackColor = true;
			this._contextChk.CheckedChanged += new System.EventHandler(this._contextChk_CheckedChanged);
			// 
			// _pitchChk
			// 
			this._pitchChk.AutoSize = true;
			this._pitchChk.Location = new System.Drawing.Point(31, 181);
			this._pitchChk.Name = "_pitchChk";
			this._pitchChk.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this._pitchChk.Size = new System.Drawing.Size(50, 17);
			this._pitchChk.TabIndex = 6;
			this._pitchChk.Text = "Pitch";
			this._pitchChk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._pitchChk.UseVisualStyleBackColor = true;
			this._pitchChk.CheckedChanged += new System.EventHandler(this._pitchChk_CheckedChanged);
			// 
			// _rateChk
			// 
			this._rateChk.AutoSize = true;
			this._rateChk.Location = new System.Drawing.Point(31, 122);
			this._rateChk.Name = "_rateChk";
			this._rateChk.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this._rateChk.Size = new System.Drawing.Size(49, 17);
			this._rateChk.TabIndex = 4;
			this._rateChk.Text = "Rate";
			this._rateChk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._rateChk.UseVisualStyleBackColor = true;
			this._rateChk.CheckedChanged += new System.EventHandler(this._rateChk_CheckedChanged);
			// 
			// _volumeChk
			// 
			this._volumeChk.AutoSize = true;
			this._volumeChk.Location = new System.Drawing.Point(19, 65);
			this._volumeChk.Name = "_volumeChk";
			this._volumeChk.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this._volumeChk.Size = new System.Drawing.Size(61, 17);
			this._volumeChk.TabIndex = 2;
			this._volumeChk.Text = "Volume";
			this._volumeChk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._volumeChk.UseVisualStyleBackColor = true;
			this._volumeChk.CheckedChanged += new System.EventHandler(this._volumeChk_CheckedChanged);
			// 
			// _cancelBtn
			// 
			this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelBtn.Location = new System.Drawing.Point(370, 311);
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.Size = new System.Drawing.Size(75, 23);
			this._cancelBtn.TabIndex = 13;
			this._cancelBtn.Text = "Cancel";
			this._cancelBtn.UseVisualStyleBackColor = true;
			this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
			// 
			// _okBtn
			// 
			this._okBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okBtn.Location = new System.Drawing.Point(292, 311);
			this._okBtn.Name = "_okBtn";
			this._okBtn.Size = new System.Drawing.Size(75, 23);
			this._okBtn.TabIndex = 12;
			this._okBtn.Text = "OK";
			this._okBtn.UseVisualStyleBackColor = true;
			this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(91, 93);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(13, 13);
			this.label1.TabIndex = 16;
			this.label1.Text = "0";
			// 
			// _volLbl
			// 
			this._volLbl.AutoSize = true;
			this._volLbl.Location = new System.Drawing.Point(162, 91);
			this._volLbl.Name = "_volLbl";
			this._volLbl.Size = new System.Drawing.Size(15, 13);
			this._volLbl.TabIndex = 17;
			this._volLbl.Text = "N";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(236, 150);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(19, 13);
			this.label3.TabIndex = 18;
			this.label3.Text = "20";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(230, 93);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(25, 13);
			this.label4.TabIndex = 19;
			this.label4.Text = "100";
			// 
			// _rateLbl
			// 
			this._rateLbl.AutoSize = true;
			this._rateLbl.Location = new System.Drawing.Point(164, 148);
			this._rateLbl.Name = "_rateLbl";
			this._rateLbl.Size = new System.Drawing.Size(15, 13);
			this._rateLbl.TabIndex = 20;
			this._rateLbl.Text = "N";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(82, 150);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(22, 13);
			this.label6.TabIndex = 21;
			this.label6.Text = "-20";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(236, 208);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(19, 13);
			this.label7.TabIndex = 22;
			this.label7.Text = "20";
			// 
			// _pitchLbl
			// 
			this._pitchLbl.AutoSize = true;
			this._pitchLbl.Location = new System.Drawing.Point(164, 206);
			this._pitchLbl.Name = "_pitchLbl";
			this._pitchLbl.Size = new System.Drawing.Size(15, 13);
			this._pitchLbl.TabIndex = 23;
			this._pitchLbl.Text = "N";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(82, 208);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(22, 13);
			this.label9.TabIndex = 24;
			this.label9.Text = "-20";
			// 
			// SpeechStyleEditor
			// 
			this.AcceptButton = this._okBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelBtn;
			this.ClientSize = new System.Drawing.Size(457, 346);
			this.Controls.Add(this.label9);
			this.Controls.Add(this._pitchLbl);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this._rateLbl);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._volLbl);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._cancelBtn);
			this.Controls.Add(this._okBtn);
			this.Controls.Add(this._volumeChk);
			this.Controls.Add(this._rateChk);
			this.Controls.Add(this._pitchChk);
			this.Controls.Add(this._contextChk);
			this.Controls.Add(this._emphasisChk);
			this.Controls.Add(this._spellChk);
			this.Controls.Add(this._voiceChk);
			this.Controls.Add(this._pitchSlider);
			this.Controls.Add(this._rateSlider);
			this.Controls.Add(this._volumeSlider);
			this.Controls.Add(this._contextCombo);
			this.Controls.Add(this._voiceCombo);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpeechStyleEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Speech Style Editor";
			((System.ComponentModel.ISupportInitialize)(this._volumeSlider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._rateSlider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._pitchSlider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion Designer Generated Code
	}
}
