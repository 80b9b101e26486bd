/*
 * Defines the contract for a script code editor control. The editor raises events for context
 * menus and for changes to its modified state. It exposes clipboard, line-moving, insertion and
 * commenting operations over its items, and turns those items into code through a supplied
 * AseCodeGen. SetEditCode loads a script together with its event and macro.
 */
using System.Drawing;
using System.Windows.Forms;

using PelteMex;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCodeGenerator;
using PelteMex.Interfaces;
using PelteMex.AseAtom;
using PelteMex.Atom;

using ProjectSys;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCodeEditor
{
	/// <summary>
	/// minIndex and maxIndex give the selected item range, and location is the Point where the menu
	/// was requested.
	/// </summary>
	public delegate void	ContextMenuEventHandler(int minIndex, int maxIndex, Point location);
	public delegate void	ModifiedChangedEventHandler(bool modified);

	public interface ICodeEditor
	{
		event		ContextMenuEventHandler ContextMenu;
		event		ModifiedChangedEventHandler ModifiedChanged;

		bool	ShouldOpenSearchBoxOnKeyDown { get; }
		bool	AutoEditParam				{ get; set; }			// auto edit params when inserting curr/hidden actions
		void	CopyToClipboard();
		int		CurrentLine					{ get; set; }
		void	CutToClipboard();
		void	DeleteLine();
		AseEvaluator
				Evaluator					{ get; }
		Font	Font						{ get; set; }
		Control	WinControl					{ get; }
		string	GetSelectionText();
		bool	HasLineNumbers				{ get; set; }

		bool	HasUnfinishedParams();
		void	InsertBlock(string codeLines);
		/// <summary>
		/// flags uses the same ActionFlags set that IActionStore passes to its enumeration
		/// callback.
		/// </summary>
		void	InsertLine(object actionData, ActionFlags flags);
		bool	IsCurrentLineMarkerOn		{ get; set; }
		int		ItemsCount					{ get; }
		string	ItemsGenCode(AseCodeGen codeGen);

		int		MinSelectionIndex			{ get; }
		bool	Modified					{ get; }
		void	MoveDown();
		void	MoveUp();
		void	PasteFromClipboard();

		void	SetEditCode(string script, ScriptEvent atomEvent, MpsMacro macro);
		void	SetModified();

		bool	SimpleMode					{ get; set; }				// simple mode check
		Image	Watermark					{ get; set; }				// background watermark image
        void CommentSelection(bool comment);
    }

}
