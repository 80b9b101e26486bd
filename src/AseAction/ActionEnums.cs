using System;

namespace PelteMex.AseAction
{
	/// <summary>
	/// What a class-described action's parameter takes.
	/// </summary>
	enum ParamType
	{
		Expression,
		Var,
		Bool,
		ScreenObject,
		Account
	}

	/// <summary>
	/// Kinds of item that may fill a parameter; RH marks a value that may stand on the right of
	/// an assignment.
	/// </summary>
	[Flags]
	enum ItemType
	{
		None			= 0,
		Var				= 1,
		Expr			= 2,
		Text			= 4,
		Bool			= 8,
		ScreenObject	= 16,
		Button			= 32,
		RH				= 64,
		All				= Var | Expr | Text | Bool | ScreenObject | Button | RH
	}

	/// <summary>
	/// The kind of value a class-described action gives.
	/// </summary>
	enum ValueType
	{
		Object,
		Text,
		Number,
		Boolean
	}
}
