/*
 * A settings page for the message window that copies cached settings into its controls on load and
 * writes them back on save. OnLoadSettings reads each value from Owner.AppManager.SettingsCache,
 * picks the orientation radio button, and shows the four print margins converted from stored
 * thousandths into the user's unit type. That unit type is kept in _sysUnits, so OnSaveSettings
 * can turn the shown values back into thousandths; load must therefore run before save. Every
 * control's change handler calls MarkDirty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

using PelteMex.Core;
using PelteMex.DesignerCore.Dialogs.AtlasSettings;

namespace PelteMex.Dialogs
{
	public partial class MessageWindowSettings : AtlasSettingsControl
	{
		#region Private fields.
		/// <summary>
		/// Unit type the margin boxes are shown in, captured in OnLoadSettings and reused in
		/// OnSaveSettings so both directions of conversion use the same unit.
		/// </summary>
		UnitType _sysUnits;
		#endregion

		#region Construction.
		public MessageWindowSettings()
		{
			InitializeComponent();
		}
		#endregion

		#region Implementation.

		protected override void OnLoadSettings()
		{
			_thickCursorCheck.Checked = Owner.AppManager.SettingsCache.MsgWndThickCursor;
			// GetSetting returns an object that is cast straight to bool, so the stored value must
			// be a bool or the cast throws InvalidCastException.
			_symbolsCheck.Checked	= (bool)Owner.AppManager.SettingsCache.GetSetting("MsgWndUseSymbols", true);
			_autoCapChk.Checked = (bool)Owner.AppManager.SettingsCache.GetSetting("MsgWndAutocapitalize", false);
			_autoSpaceChk.Checked = (bool)Owner.AppManager.SettingsCache.GetSetting("MsgWndAutospace", false);
			_speakEntryChk.Checked = (bool)Owner.AppManager.SettingsCache.GetSetting("MsgWndSpeakOnEntry", true);
			_clearAfterChk.Checked = (bool)Owner.AppManager.SettingsCache.GetSetting("MsgWndClearAfterSpeech", false);

			// Setting the radio buttons and numeric values below raises their change handlers, so
			// loading also calls MarkDirty and sets the orientation picture.
			bool landscape = (bool)Owner.AppManager.SettingsCache.GetSetting("MsgWndPrintLandscape", false);
			// Margins are stored as int counts in Thousandth units, with 50 as the fallback passed
			// to GetSetting.
			int marginLeft = (int)Owner.AppManager.SettingsCache.GetSetting("MsgWndPrintMarginLeft", 50);
			int marginRight = (int)Owner.AppManager.SettingsCache.GetSetting("MsgWndPrintMarginRight", 50);
			int marginTop = (int)Owner.AppManager.SettingsCache.GetSetting("MsgWndPrintMarginTop", 50);
			int marginBottom = (int)Owner.AppManager.SettingsCache.GetSetting("MsgWndPrintMarginBottom", 50);

			// Set radio buttons.
			if (landscape)
				_landscapeBtn.Checked = true;
			else
				_portraitBtn.Checked = true;

			// set default margins in Thousandth units
			Unit marginLeftDefault = new Unit(marginLeft, UnitType.Thousandth);
			Unit marginRightDefault = new Unit(marginRight, UnitType.Thousandth);
			Unit marginTopDefault = new Unit(marginTop, UnitType.Thousandth);
			Unit marginBottomDefault = new Unit(marginBottom, UnitType.Thousandth);

			// set margins in user units
			_sysUnits = Owner.AppManager.SettingsCache.UnitType;
			// Rounding to 2 places matches the boxes' DecimalPlaces of 2.
			_leftMarginUpDown.Value = decimal.Round((decimal)marginLeftDefault.To(_sysUnits).Value, 2);
			_rightMarginUpDown.Value = decimal.Round((decimal)marginRightDefault.To(_sysUnits).Value, 2);
			_topMarginUpDown.Value = decimal.Round((decimal)marginTopDefault.To(_sysUnits).Value, 2);
			_bottomMarginUpDown.Value = decimal.Round((decimal)marginBottomDefault.To(_sysUnits).Value, 2);
			// The group title names the unit, for example "Print Margins (Thousandth)" when the
			// user's unit type is Thousandth.
			_marginsGroup.Text = String.Format("Print Margins ({0})", Enum.GetName(typeof(UnitType), _sysUnits));
		}

		/// <summary>
		/// Builds each margin as a Unit in _sysUnits so it can be converted back to the stored
		/// Thousandth form.
		/// </summary>
		protected override void OnSaveSettings()
		{
			// convert margin values from user units to thousandths
			Unit margLeft = new Unit((double)_leftMarginUpDown.Value, _sysUnits);
			Unit margRight = new Unit((double)_rightMarginUpDown.Value, _sysUnits);
			Unit margTop = new Unit((double)_topMarginUpDown.Value, _sysUnits);
			Unit margBottom = new Unit((double)_bottomMarginUpDown.Value, _sysUnits);

			Owner.AppManager.SettingsCache.MsgWndThickCursor	= _thickCursorCheck.Checked;
			Owner.AppManager.SettingsCache.SetSetting("MsgWndUseSymbols", _symbolsCheck.Checked);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndPrintLandscape", _landscapeBtn.Checked);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndAutocapitalize", _autoCapChk.Checked);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndAutospace", _autoSpaceChk.Checked);

			// The int cast truncates toward zero, so a conversion giving 49.999 is saved as 49,
			// not 50.
			Owner.AppManager.SettingsCache.SetSetting("MsgWndPrintMarginLeft", (int)margLeft.To(UnitType.Thousandth).Value);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndPrintMarginRight", (int)margRight.To(UnitType.Thousandth).Value);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndPrintMarginTop", (int)margTop.To(UnitType.Thousandth).Value);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndPrintMarginBottom", (int)margBottom.To(UnitType.Thousandth).Value);

			Owner.AppManager.SettingsCache.SetSetting("MsgWndSpeakOnEntry", _speakEntryChk.Checked);
			Owner.AppManager.SettingsCache.SetSetting("MsgWndClearAfterSpeech", _clearAfterChk.Checked);

		}
		#endregion

		#region Event handlers.
		/// <summary>
		/// Each handler below only marks the page as changed, so the values are written only when
		/// OnSaveSettings runs.
		/// </summary>
		private void _symbolsCheck_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void _thickCursorCheck_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		/// <summary>
		/// Runs whenever Checked changes, including when the button is unchecked, and sets the
		/// picture without checking the new state.
		/// </summary>
		private void _portraitBtn_CheckedChanged(object sender, EventArgs e)
		{
		    MarkDirty();
		    _orientationPic.Image = Resource.portrait;
		}

		private void _landscapeBtn_CheckedChanged(object sender, EventArgs e)
		{
		    MarkDirty();
		    _orientationPic.Image = Resource.landscape;
		}

		private void _leftMarginUpDown_ValueChanged(object sender, EventArgs e)
		{
		    MarkDirty();
		}

		private void _topMarginUpDown_ValueChanged(object sender, EventArgs e)
		{
		    MarkDirty();
		}

		private void _rightMarginUpDown_ValueChanged(object sender, EventArgs e)
		{
		    MarkDirty();
		}

		private void _bottomMarginUpDown_ValueChanged(object sender, EventArgs e)
		{
		    MarkDirty();
		}

		private void _autoCapChk_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void _autoSpaceChk_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void _clearAfterChk_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}

		private void _speakEntryChk_CheckedChanged(object sender, EventArgs e)
		{
			MarkDirty();
		}
		#endregion

	}
}
