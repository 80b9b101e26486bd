/*
 * Enumerations for the script language: token kinds, value and variable types, AST node kinds,
 * operators, loops, literals, flow control and execution results.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	public enum AseTokenType
	{
		None			= 0,
		LeftParen		= 1,
		RightParen		= 2,
		Not				= 3,
		Exponent		= 4,
		Modulus			= 5,
		Multiply		= 6,
		Divide			= 7,
		Add				= 8,
		Subtract		= 9,
		LessThan		= 10,
		GreaterThan		= 11,
		Equal			= 12,
		LeftBrace		= 13,
		RightBrace		= 14,
		LeftBracket		= 15,
		RightBracket	= 16,
		Comma			= 17,
		Numeric			= 18,
		String			= 19,
		Word			= 20,
		Comment			= 21,
		EOL				= 22,
		EmptyParam		= 23,
		EOP				= 24
	}

	public enum AseValueType
	{
		/// <summary>
		/// No type chosen yet (a new list or table column); Unknown is the same value.
		/// </summary>
		None		= -1,
		Unknown		= None,
		Object		= 0,
		Text		= 1,
		Number		= 2,
		Boolean		= 3,
		List		= 4,
		Table		= 5,
		Symbol		= 6,
		Audio		= 7,
		Video		= 8,
		Font		= 9,
		Color		= 10,
		Size		= 11,
		Position	= 12,
		Rectangle	= 13,
		DateTime	= 14,
		DropList	= 15,
		XmlNode		= 16,
		/// <summary>
		/// LIST and TABLE equal List and Table (4 and 5), so they are aliases, not new types. A
		/// switch listing both names would not compile.
		/// </summary>
		LIST		= List,
		TABLE		= Table
	}

	public enum AseVarConstraintType
	{
		None		= 0,
		Numeric		= 1,
		NumericList	= 2,
		Enum		= 3
	}

	/// <summary>
	/// These numbers differ from AseValueType's: List is 1 here but 4 there. Casting between the
	/// two enums changes the meaning.
	/// </summary>
	public enum AseVarType
	{
		Variable	= 0,
		List		= 1,
		Table		= 2
	}

	public enum AstAssociativity
	{
		None	= 0,
		Left	= 1,
		Right	= 2
	}

	public enum AstExecResult
	{
		/// <summary>
		/// Error is 0, so a default AstExecResult reads as Error.
		/// </summary>
		Error			= 0,
		Ok				= 1,
		Break			= 2,
		Continue		= 3,
		Return			= 4,
		PushBlock		= 5,
		PushBlockLoop	= 6,
		PushRecurse		= 7
	}

	/// <summary>
	/// Members are distinct bits and combine; for example NewLine | IndentNext is 9.
	/// </summary>
	[Flags]
	public enum AstFlag
	{
		None		= 0,
		NewLine		= 1,
		Outdent		= 2,
		Outdent2	= 4,
		IndentNext	= 8,
		HasComment	= 16,
		IsGroup		= 32
	}

	public enum AstFlowControlType
	{
		Unknown		= 0,
		Break		= 1,
		Continue	= 2,
		Return		= 3
	}

	public enum AstLiteralType
	{
		Unknown	= 0,
		Null	= 1,
		True	= 2,
		False	= 3,
		String	= 4,
		Number	= 5
	}

	public enum AstLoopType
	{
		Unknown		= 0,
		While		= 1,
		For			= 2,
		SimpleFor	= 3
	}

	public enum AstOperatorKeywordType
	{
		And	= 0,
		Or	= 1,
		Not	= 2
	}

	public enum AstOperatorType
	{
		Unknown	= 0,
		Prefix	= 1,
		Postfix	= 2,
		Binary	= 3
	}

	public enum AstType
	{
		Block		= 0,
		If			= 1,
		ElseIf		= 2,
		Else		= 3,
		Loop		= 4,
		Random		= 5,
		Option		= 6,
		Assignment	= 7,
		FlowControl	= 8,
		End			= 9,
		Comment		= 10,
		ScriptBlock	= 11,
		Function	= 12,
		Variable	= 13,
		Literal		= 14,
		Operator	= 15,
		ArrayIndex	= 16,
		Token		= 17,
		/// <summary>
		/// None is 18, not 0, so a default-initialized AstType reads as Block.
		/// </summary>
		None		= 18
	}

	public enum AstVariableScope
	{
		Default	= 0,
		Local	= 1,
		Global	= 2
	}

	public enum AstVariableType
	{
		Regular	= 0,
		Dynamic	= 1
	}
}
