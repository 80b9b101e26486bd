/*
 * Declares the built-in Buttons-category action that edits a button. It takes one screen-object
 * parameter and reports AseAtomType.Button as its atom type.
 */
using System;
using PelteMex.AtlasCore.AppManager;
using PelteMex.AtlasCore.AppManager.Ops;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AseActionCommon;
using PelteMex.AseAtom;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.AseAction
{
	class class_edit_button : class_action_atom
	{
		public class_edit_button() :
			base(ActionCategory.Buttons,
				 false,
				 ValueType.Object,
				 ActionFlags.Default | ActionFlags.Builtin)
		{
			// This is the only parameter, so it is index 0. Its accepted item types are narrowed
			// to screen objects and buttons, while ItemType.All is passed as the last argument.
			parameters.Add(new ParamInfo("screenObject",
										 new LangString("Obj_ScreenObjects"),
										 ParamType.ScreenObject,
										 ItemType.ScreenObject | ItemType.Button,
										 ItemType.All));
		}

		override public AseAtomType	GetAtomType() 	  { return AseAtomType.Button; }
		override public string	GetActionResourceID(){ return "Edit_Button"; }
		override public string	GetVocabNameResourceID(int iParamIndex)
		{
			// Index 0 shows under the button-specific name, not the screen-object name given in
			// the constructor.
			if (iParamIndex == 0)
				return "Obj_Buttons";

			return base.GetVocabNameResourceID(iParamIndex);
		}
	}
}
