/*
 * Declares the built-in script action in the System category that requires a user login. It takes
 * four parameters (login info, a variable for the returned token, a message expression and a
 * close-gate flag) and supplies its resource name and 16x16 icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.AseCore.Compiler;
using PelteMex.AseActionCommon;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.AseCore.Engine;
using PelteMex.AseCore.Ast;
using PelteMex.AseAtom;
using AseEval = PelteMex.AseCore.Compiler.AseEvaluator;
using ProjectSys;
using PelteMex.AtlasCore.EvneliaMasterSrv;


namespace PelteMex.AseAction.Actions
{
	class class_require_user_login : class_action
	{
		public class_require_user_login() :
			base(ActionCategory.System,
				 false,
				 ValueType.Object,
				 ActionFlags.Default | ActionFlags.Builtin)
		{
			// The order of these Add calls sets the indices GetVocabNameResourceID receives:
			// loginInfo is 0, returnToken 1, message 2 and closeGate 3. Reordering them moves
			// which parameter gets the index-3 name.
			parameters.Add(new ParamInfo("loginInfo", null, ParamType.Account));
			parameters.Add(new ParamInfo("returnToken", null, ParamType.Var, ItemType.Var, ItemType.Var|ItemType.RH));
			parameters.Add(new ParamInfo("message", null, ParamType.Expression, ItemType.Expr | ItemType.Text, ItemType.Expr));
			parameters.Add(new ParamInfo("closeGate", null, ParamType.Bool, ItemType.Bool, ItemType.Bool));
		}

		override public string	GetVerboseString()				{ return null; }
		override public string	GetActionResourceID()			{ return "Require_User_Login"; }
		override public string	GetVocabNameResourceID(int iParamIndex)
		{
			// Only closeGate has its own vocabulary name; indices 0 to 2 use the base class's
			// names.
			if (iParamIndex == 3)
				return "Close_Gate_On_Login";

			return base.GetVocabNameResourceID(iParamIndex);
		}
		override public Bitmap	GetImage()						{ return ResourceCache.Get16x16Icon("ic_user_login_act_16"); }
	}
}
