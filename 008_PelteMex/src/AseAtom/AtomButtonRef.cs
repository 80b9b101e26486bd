using System;
using PelteMex.AseActionCommon;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
	/// <summary>
	/// A button as scripts see it.
	/// </summary>
	[ActionAttr(null, "AtomButtonRef_this_DescriptionKey", ActionCategory.Buttons)]
	public class AtomButtonRef : AtomRef
	{
		public Button _button;

		public AtomButtonRef(Button button)
			: base(button)
		{
			_button = button;
		}

		/// <summary>
		/// A ref for the atom when it is a button; null otherwise.
		/// </summary>
		public static AtomButtonRef CreateFromAtom(Atom.Atom atom)
		{
			Button button = atom as Button;
			return button == null ? null : new AtomButtonRef(button);
		}

		/// <summary>
		/// The name of the symbol the button shows; null when it shows none.
		/// </summary>
		public string Symbol
		{
			[ActionAttr(null, "GetSymbol_DescriptionKey", ActionCategory.Symbol)]
			get { return _button.PropertySymbol; }
			[ActionAttr(null, "SetSymbol_DescriptionKey", ActionCategory.Symbol)]
			[param: ActionParam(ActionParamType.Symbol, "SetSymbol_value_desc")]
			set { _button.PropertySymbol = value; }
		}
	}
}
