/*
 * Keeps a list of KeyModifierMapping entries, each pairing one combination of modifier keys with
 * the text it inserts, and edits that list through five modifier check boxes and one text box.
 * Toggling a box first saves the typed text under the combination as it stood before the toggle,
 * then loads the text for the new combination, or empty text if there is none. OK saves the
 * current text under the current combination. Entries are found by exact flag equality and updated
 * in place, or appended when missing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.Atom;
using System.Xml.Serialization;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Edits the keys a key action inserts, one text for each combination of modifier keys; as the
	/// system's insert key action dialog it is made empty and given the keys by InitializeDialog.
	/// </summary>
	public partial class KeyboardKeyEditor : PelteMex.CoreDialogs.WindowsDialogFormWrapper, IInsertKeyActionDialog
	{
		private List<KeyModifierMapping> _modKeys;
		
		public List<KeyModifierMapping>	ModKeys { get { return _modKeys; } }

		public KeyboardKeyEditor(List<KeyModifierMapping> modKeys)
		{
			// The given list is kept, not copied, so SetModKey edits the caller's list in place.
			_modKeys = modKeys;
			if (_modKeys == null)
				_modKeys = new List<KeyModifierMapping>();
			InitializeComponent();
			ResetLetter();
		}

		public KeyboardKeyEditor() : this(null)
		{
		}

		public void InitializeDialog(List<KeyModifierMapping> modKeys)
		{
			_modKeys = modKeys ?? new List<KeyModifierMapping>();
			ResetLetter();
		}

		private void shiftCB_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires after the state flips, so negating shiftCB rebuilds the
			// previous combination. For example, checking Shift with the other boxes clear saves
			// the text under None and then shows the Shift entry.
			SetModKey(altCB.Checked, altGrCB.Checked, capsLockCB.Checked, ctrlCB.Checked, !shiftCB.Checked, letterTB.Text);
			ResetLetter();
		}


		private void ResetLetter()
		{
			letterTB.Text = GetKeyForMods();
			// Focus returns to the text box after each load, so the next keystrokes go to the
			// shown combination.
			letterTB.Focus();
		}

		private void ctrlCB_CheckedChanged(object sender, EventArgs e)
		{
			SetModKey(altCB.Checked, altGrCB.Checked, capsLockCB.Checked, !ctrlCB.Checked, shiftCB.Checked, letterTB.Text);
			ResetLetter();
		}

		private void capsLockCB_CheckedChanged(object sender, EventArgs e)
		{
			SetModKey(altCB.Checked, altGrCB.Checked, !capsLockCB.Checked, ctrlCB.Checked, shiftCB.Checked, letterTB.Text);
			ResetLetter();
		}

		private void altCB_CheckedChanged(object sender, EventArgs e)
		{
			SetModKey(!altCB.Checked, altGrCB.Checked, capsLockCB.Checked, ctrlCB.Checked, shiftCB.Checked, letterTB.Text);
			ResetLetter();
		}

		private void altGrCB_CheckedChanged(object sender, EventArgs e)
		{
			SetModKey(altCB.Checked, !altGrCB.Checked, capsLockCB.Checked, ctrlCB.Checked, shiftCB.Checked, letterTB.Text);
			ResetLetter();
		}

		private void _okBtn_Click(object sender, EventArgs e)
		{
			SetModKey(altCB.Checked, altGrCB.Checked, capsLockCB.Checked, ctrlCB.Checked, shiftCB.Checked, letterTB.Text);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelBtn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}


		private string GetKeyForMods()
		{
			ModifierKeys mk = MakeModifierKeys(altCB.Checked, altGrCB.Checked, capsLockCB.Checked, ctrlCB.Checked, shiftCB.Checked);

			KeyModifierMapping keyModMap = GetKeyModMap(_modKeys, mk);
			if (keyModMap != null)
				return keyModMap.Keys;
			
			return "";
		}

		private KeyModifierMapping GetKeyModMap(List<KeyModifierMapping> modKeys, ModifierKeys mk)
		{
			foreach (KeyModifierMapping keyModMap in modKeys)
			{
				if (keyModMap.ModKeys == mk)
					return keyModMap;
			}

			return null;
		}

		/// <summary>
		/// Each checked box adds its flag with |; with all boxes clear the result is None.
		/// </summary>
		private ModifierKeys MakeModifierKeys(bool alt, bool altGr, bool capsLock, bool ctrl, bool shift)
		{
			ModifierKeys mk = PelteMex.Atom.ModifierKeys.None;

			if (alt) mk |= PelteMex.Atom.ModifierKeys.Alt;
			if (altGr) mk |= PelteMex.Atom.ModifierKeys.AltGr;
			if (capsLock) mk |= PelteMex.Atom.ModifierKeys.CapsLock;
			if (ctrl) mk |= PelteMex.Atom.ModifierKeys.Control;
			if (shift) mk |= PelteMex.Atom.ModifierKeys.Shift;

			return mk;
		}

		private void SetModKey(bool alt, bool altGr, bool capsLock, bool ctrl, bool shift, string key)
		{
			ModifierKeys mk = MakeModifierKeys(alt, altGr, capsLock, ctrl, shift);

			KeyModifierMapping keyModMap = GetKeyModMap(_modKeys, mk);
			// Appending only when no entry matches keeps at most one entry per combination, as
			// long as the list started with no duplicates.
			if (keyModMap != null)
				keyModMap.Keys = key;
			else
				_modKeys.Add(new KeyModifierMapping(mk, key));
		}

	}
}
