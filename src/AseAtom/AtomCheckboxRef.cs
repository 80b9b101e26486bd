/*
 * Wraps a check box or radio-button atom so scripts can use it. CreateFromAtom gives a wrapper
 * only for a Checkbox, and Checked reads and writes that same check box object directly, so a
 * script's change takes effect on the atom at once.
 */
using System;
using PelteMex.AseActionCommon;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
	/// <summary>
	/// A check box or radio button as scripts see it.
	/// </summary>
	[ActionAttr(null, "AtomCheckboxRef_this_DescriptionKey", ActionCategory.CheckRadio)]
	public class AtomCheckboxRef : AtomRef
	{
		public Checkbox _checkbox;

		public AtomCheckboxRef(Checkbox checkbox)
			: base(checkbox)
		{
			_checkbox = checkbox;
		}

		/// <summary>
		/// Returns null, not an exception, for an atom that is not a Checkbox.
		/// </summary>
		public static AtomCheckboxRef CreateFromAtom(Atom.Atom atom)
		{
			Checkbox checkbox = atom as Checkbox;
			return checkbox == null ? null : new AtomCheckboxRef(checkbox);
		}

		public bool Checked
		{
			[ActionAttr(null, "GetChecked_DescriptionKey")]
			get { return _checkbox.Checked; }
			[ActionAttr(null, "SetChecked_DescriptionKey")]
			[param: ActionParam(ActionParamType.Bool, "SetChecked_value_desc")]
			set { _checkbox.Checked = value; }
		}
	}
}
