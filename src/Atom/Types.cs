/*
 * Two enums for keyboard text entry: what to do with the entered text, and what kind of input is
 * expected.
 */
using System.Windows.Forms;
using System.Security;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.AppManager;
using ProjectSys;
using PelteMex.AseCore.Ast;

namespace PelteMex.Atom
{
	//
	// Keyboard object for entering text
	//
	public enum KeyboardResult
	{
		SetText,
		SubmitText,
		IgnoreText
	}

	public enum KeyboardIntent
	{
		Text,
		RichText,
		Number,
		Internet,
		Phone,
		Datetime,
		None,
	}
}
