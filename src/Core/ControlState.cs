using System;

namespace PelteMex.Core
{
	/// <summary>
	/// The look a control or theme part is drawn in. The states are bits, so a checked control
	/// under the mouse is Checked | Hover. The themes name the same states and combinations in
	/// their own words; those names stand for the same values here.
	/// </summary>
	[Flags]
	public enum ControlState
	{
		Normal		= 0,
		Hover		= 0x01,
		Pressed		= 0x02,
		Disabled	= 0x04,
		Checked		= 0x08,
		Focused		= 0x10,
		Inactive	= 0x20,

		// other names for the plain states
		None		= Normal,
		Default		= Normal,
		Unchecked	= Normal,
		Hot			= Hover,
		Over		= Hover,
		Mouse		= Hover,
		MouseOver	= Hover,
		MouseHover	= Hover,
		MousemoveOver = Hover,
		Down		= Pressed,
		Depressed	= Pressed,
		On			= Checked,
		Selected	= Checked,
		Active		= Checked,
		Focus		= Focused,
		KeyboardFocus = Focused,

		// combinations
		UncheckedNormal		= Normal,
		UncheckedHot		= Hover,
		UncheckedPressed	= Pressed,
		Unchecked_Pressed	= Pressed,
		UncheckedDisabled	= Disabled,
		CheckedNormal		= Checked,
		// a checked box is drawn pressed (Checkbox's background): the default theme's mark states
		// are PressedChecked, DisabledChecked and their Skipped forms, the checked box's looks
		PressedChecked		= Checked,
		CheckedHot			= Checked | Hover,
		CheckedRollOver		= Checked | Hover,
		SelectHot			= Checked | Hover,
		CheckedPressed		= Checked | Pressed,
		// the Vivid theme's mark states (Enabled, Highlighted, Pressed, Checked) are the looks in
		// which the Compass theme draws its mark (SelectDown, SelectHot, Down, Selected)
		Highlighted			= Checked | Hover,
		Enabled				= Checked | Pressed,
		CheckedDown			= Checked | Pressed,
		Checked_Pressed		= Checked | Pressed,
		SelectDown			= Checked | Pressed,
		CheckedDisabled		= Checked | Disabled,
		DisabledChecked		= Checked | Disabled,
		DisabledOn			= Checked | Disabled,
		DisabledOver		= Hover | Disabled,
		Hot_Disabled		= Hover | Disabled,
		DisabledFocused		= Focused | Disabled,
		PressedKeyboardFocus = Pressed | Focused,
		SkippedChecked			= 0x40 | Checked,
		SkippedDisabledChecked	= 0x40 | Checked | Disabled,
		CheckFrame_Checked			= 0x80 | Checked,
		CheckFrame_Disabled			= 0x80 | Disabled,
		CheckFrame_DisabledChecked	= 0x80 | Checked | Disabled,
		CheckFrame_DisabledUnchecked = 0x80 | Disabled
	}
}
