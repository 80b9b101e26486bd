/*
 * Holds a variable's flags, name, prompt, order index and constraint for dialog use.
 */
using System;
using ProjectSys;
using PelteMex.AseCore.Ast;

namespace PelteMex.CoreDialogs
{
	public class ScriptVarData
	{
		#region constructor(s)
		public ScriptVarData(MpsVariable var)
		{
			// A null variable leaves every field at its default. Prompt falls back to Name when it
			// is empty.
			if (var == null)
				return;
			Flags = var.Flags;
			Name = var.Name;
			Prompt = ((!string.IsNullOrEmpty(var.Prompt)) ? var.Prompt : var.Name);
			OrderIndex = var.OrderIndex;
			Constraint = new AseVarConstraint(var.Constraint);
		}
		#endregion constructor(s)


		#region public methods
		public bool HasFlag(MpsVarFlags flag)
		{
			// True if any bit of flag is set.
			return ((flag & Flags) != 0);
		}
		#endregion public methods
		public MpsVarFlags Flags;
		public string Name;
		public string Prompt;
		public int OrderIndex;
		public AseVarConstraint	Constraint;
	}
}
