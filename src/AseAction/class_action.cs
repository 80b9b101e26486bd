using System;
using System.Collections.Generic;
using System.Drawing;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAction
{
	/// <summary>
	/// A built-in action described by a class of its own: its category, whether it gives a
	/// value and of what kind, its flags, and its parameters in order. The resource IDs name the
	/// action's text and each parameter's vocabulary text.
	/// </summary>
	abstract class class_action
	{
		protected List<ParamInfo> parameters = new List<ParamInfo>();

		protected class_action(ActionCategory category, bool hasReturnValue, ValueType valueType, ActionFlags flags)
		{
			Category = category;
			HasReturnValue = hasReturnValue;
			ValueType = valueType;
			Flags = flags;
		}

		public ActionCategory Category { get; private set; }
		public bool HasReturnValue { get; private set; }
		public ValueType ValueType { get; private set; }
		public ActionFlags Flags { get; private set; }
		public IList<ParamInfo> Parameters { get { return parameters; } }

		public abstract string GetActionResourceID();

		/// <summary>
		/// The action as a sentence to show; by default its resource ID.
		/// </summary>
		public virtual string GetVerboseString()
		{
			return GetActionResourceID();
		}

		/// <summary>
		/// The resource ID of a parameter's vocabulary name: the parameter's own text key, or null
		/// for an index outside the parameters.
		/// </summary>
		public virtual string GetVocabNameResourceID(int iParamIndex)
		{
			if (iParamIndex < 0 || iParamIndex >= parameters.Count || parameters[iParamIndex].Text == null)
				return null;
			return parameters[iParamIndex].Text.Key;
		}

		public virtual Bitmap GetImage()
		{
			return null;
		}
	}
}
