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
		/// The button the running event belongs to (thisObject).
		/// </summary>
		private static Button ThisButton(AtomContext context)
		{
			AtomButtonRef button = context.ThisObject as AtomButtonRef;
			if (button == null)
				throw new AseCore.Ast.AseScriptException("This action works on the button of its event", null);
			return button._button;
		}

		/// <summary>
		/// Speaks the label of the event's button.
		/// </summary>
		[ActionAttr(null, "SpeakLabel_DescriptionKey")]
		public static void SpeakLabel(AtomContext context)
		{
			AtomSystem.SpeakText(context, ThisButton(context).SpeakingText);
		}

		/// <summary>
		/// Writes the label of the event's button into the message window.
		/// </summary>
		[ActionAttr(null, "InsertLabel_DescriptionKey")]
		public static void InsertLabel(AtomContext context)
		{
			AtomMessageWindowRef.InsertText(context, ThisButton(context).MarkedUpText);
		}

		/// <summary>
		/// Puts the symbol of the event's button into the message window.
		/// </summary>
		[ActionAttr(null, "InsertSymbol_DescriptionKey")]
		public static void InsertSymbol(AtomContext context)
		{
			string symbol = ThisButton(context).PropertySymbol;
			if (!string.IsNullOrEmpty(symbol))
				AtomMessageWindowRef.InsertImage(context, symbol);
		}

		/// <summary>
		/// Speaks the text a picture button says.
		/// </summary>
		[ActionAttr(null, "PictureSpeech_DescriptionKey")]
		public static void PictureSpeech(AtomContext context, [ActionParam(ActionParamType.RichText, "PictureSpeech_text_desc")] string text)
		{
			AtomSystem.SpeakText(context, text);
		}

		/// <summary>
		/// Plays the sound a picture button makes.
		/// </summary>
		[ActionAttr(null, "PictureSound_DescriptionKey")]
		public static void PictureSound(AtomContext context, [ActionParam(ActionParamType.AudioFile, "PictureSound_sound_desc")] string sound)
		{
			AudioVideoActions.PlaySound(context, sound);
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
