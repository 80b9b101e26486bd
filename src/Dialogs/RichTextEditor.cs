using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseActions;
using PelteMex.Atom;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Edits marked-up text (symbols, speech and code tags, and text formatting when asked) in a
	/// hosted message window, and hands the text back in three forms.
	/// </summary>
	public class RichTextEditor : UserControl
	{
		private MessageWindowControl _msgWndControl;
		private bool _doTextFormatting;

		public MessageWindow MsgWnd { get { return _msgWndControl.MessageWindow; } }

		/// <summary>
		/// The full markup; text formatting is kept only when the editor was set up to format.
		/// </summary>
		public string MarkedUpText
		{
			get { return MsgWnd.GetText(GetTextType.DocumentMarkup, _doTextFormatting, true, true); }
		}

		/// <summary>
		/// The text with its symbol, speech and code tags, without formatting.
		/// </summary>
		public string ContentText
		{
			get { return MsgWnd.GetText(GetTextType.TextMarkup, false, true, true); }
		}

		public string ReadableText
		{
			get { return MsgWnd.GetText(GetTextType.Plain, false, false, false); }
		}

		public RichTextEditor()
		{
			_msgWndControl = new MessageWindowControl();
			_msgWndControl.Dock = DockStyle.Fill;
			Controls.Add(_msgWndControl);
		}

		public void init(AppMngr appMngr, string markedUpText, bool doTextFormatting, AseActionManager actionMgr, object ownerObj)
		{
			_doTextFormatting = doTextFormatting;
			_msgWndControl.Init(appMngr, ownerObj);
			MsgWnd.EditMode = MessageWindowEditMode.MessageWindow;
			if (!string.IsNullOrEmpty(markedUpText))
				MsgWnd.InsertText(markedUpText);
		}
	}
}
