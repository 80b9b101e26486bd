using System;
using PelteMex.AseActionCommon;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
	/// <summary>
	/// Actions for the system keyboard (the on-screen keyboard page a prompt opens) and its
	/// modifier keys.
	/// </summary>
	[ActionAttr(null, "AtomSystemKeyboard_this_DescriptionKey", ActionCategory.SystemKeyboard)]
	public class AtomSystemKeyboard
	{
		/// <summary>
		/// Closes the keyboard, keeping what was typed; with addReturn a line end follows it.
		/// </summary>
		[ActionAttr(null, "OKAndCloseSystemKeyboard_DescriptionKey")]
		public static void OKAndCloseSystemKeyboard(AtomContext context, [ActionParam(ActionParamType.Bool, "OKAndCloseSystemKeyboard_addReturn_desc")] bool addReturn)
		{
			context.MainWindow.KeyboardManager.OKAndCloseSystemKeyboard(CallerAtom(context), addReturn);
		}

		[ActionAttr(null, "CancelAndCloseSystemKeyboard_DescriptionKey")]
		public static void CancelAndCloseSystemKeyboard(AtomContext context)
		{
			context.MainWindow.KeyboardManager.CancelAndCloseSystemKeyboard(CallerAtom(context));
		}

		[ActionAttr(null, "EnableKeyModifier_DescriptionKey")]
		public static void EnableKeyModifier(AtomContext context, [ActionParam(ActionParamType.Enum, "KeyModifier_key_desc")] ModifierKeys key)
		{
			context.MainWindow.KeyboardManager.EnableModifier(key);
		}

		[ActionAttr(null, "DisableKeyModifier_DescriptionKey")]
		public static void DisableKeyModifier(AtomContext context, [ActionParam(ActionParamType.Enum, "KeyModifier_key_desc")] ModifierKeys key)
		{
			context.MainWindow.KeyboardManager.DisableModifier(key);
		}

		[ActionAttr(null, "ToggleKeyModifier_DescriptionKey")]
		public static void ToggleKeyModifier(AtomContext context, [ActionParam(ActionParamType.Enum, "KeyModifier_key_desc")] ModifierKeys key)
		{
			context.MainWindow.KeyboardManager.ToggleModifier(key);
		}

		/// <summary>
		/// Types the key a keyboard button stands for: keys is a list of mappings
		/// ("None:a|Shift:A"), and the one whose modifiers are exactly those held goes into the
		/// message window; the one-key modifiers are then released.
		/// </summary>
		[ActionAttr(null, "InsertKey_DescriptionKey")]
		public static void InsertKey(AtomContext context, [ActionParam(ActionParamType.Key, "InsertKey_keys_desc")] string keys)
		{
			SystemKeyboardManager keyboard = context.MainWindow.KeyboardManager;
			ModifierKeys held = keyboard.ModifierKeyState();
			foreach (KeyModifierMapping mapping in SystemKeyboardManager.ParseModifierKeys(keys))
			{
				if (mapping.ModKeys == held)
				{
					AtomMessageWindowRef.InsertText(context, mapping.Keys);
					break;
				}
			}
			keyboard.AfterKeyInsert();
		}

		private static Atom.Atom CallerAtom(AtomContext context)
		{
			return context.ThisObject == null ? null : context.ThisObject._atom;
		}
	}
}
