using System;
using PelteMex.AseActionCommon;
using PelteMex.AseAtom;

namespace PelteMex.AseAction
{
	/// <summary>
	/// A built-in action that works on a kind of screen object.
	/// </summary>
	abstract class class_action_atom : class_action
	{
		protected class_action_atom(ActionCategory category, bool hasReturnValue, ValueType valueType, ActionFlags flags)
			: base(category, hasReturnValue, valueType, flags)
		{
		}

		public abstract AseAtomType GetAtomType();
	}
}
