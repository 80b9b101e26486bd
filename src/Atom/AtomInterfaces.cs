using System;
using System.Windows.Forms;
using System.Collections.Generic;
using PelteMex.Interfaces; // IAtomSystemDialog
using PelteMex.Core; // AtomDC, FileExtInfo
using PelteMex.LWData; // HeritageSourceEnum
using System.Drawing;
using PelteMex.AppManager; // AppMngr
using ProjectSys;


namespace PelteMex.Atom
{
	//
	// Form used to automatically Insert a keypress (spell check word)
	//
	public interface IInsertKeyActionDialog : IAtomSystemDialog
	{
		/// <summary>
		/// Read after the dialog closes to get the modifier mapping the user chose.
		/// </summary>
		List<KeyModifierMapping> ModKeys { get; }
		void InitializeDialog(List<KeyModifierMapping> modKeys);
	}

	//
	// Form used to add definitions and test of choosing a word to define
	//
	public interface IDefinitionDialog : IAtomSystemDialog
	{
		void InitializeDialog(string test, string word, HeritageSourceEnum heritageSource, HeritagePOSEnum heritagePOS);
	}

	//
	// Form used to choose a single symbol (or set to none)
	//
	public interface ISymbolPickerDialog : IAtomSystemDialog
	{
		/// <summary>
		/// showNoneItem adds an entry that lets the user clear the symbol, so CurrentSymbolRef may
		/// then hold no symbol.
		/// </summary>
		void InitializeDialog(MpsMediaCacheManager cacheMngr, string title, string initialSearch, bool bTouchToOpen, bool multiSelect, bool showNoneItem);

		LWData.SymbolReference CurrentSymbolRef { get; }
	}

	public interface ISymbolateBtnEditor : IAtomSystemDialog
	{
		void InitializeDialog(List<SymbolReference> symbolRefList, string label);

		string CurLabel { get; set; }

		List<SymbolReference> CurSymbolRefList { get; set; }

		SymbolReference CurSymbolRef { set; get; }

	}

	// Form used to choose the video to play
	public interface IVideoPlayerDialog : IAtomSystemDialog
	{
		bool PlayFile(string file);
	}

	// Form used to choose the folder to browse
	public interface IFileBrowserDialog : IAtomSystemDialog
	{
		void InitializeDialog(FilePickerOperation op, string startDir, FileExtInfo[] filterList, string startFile, string title);

		/// <summary>
		/// An array because an OpenMultiple operation can return several paths.
		/// </summary>
		string [] Current { get; }
		FileExtInfo Filter { get; }
	}

    public interface IExpressionPicker : IAtomSystemDialog
    {
        void InitializeDialog(string seed);

        string Script { get; }
    }

	/// <summary>
	/// Form used to choose a strings from a drop down and optionally edit it
	/// </summary>
	public interface IStringListPickerDialog : IAtomSystemDialog
	{
		void SetListFontSize(int ptSz);
		void InitializeDialog(string title, List<string> items, bool allowMultiple);
		void InitializeDialog(string title, List<string> items, string current, bool allowMultiple);
		/// <summary>
		/// initVals preselects several items, one entry per chosen string.
		/// </summary>
		void InitializeDialog(string title, List<string> items, List<string> initVals);

		string CurrentValue { get; }
		List<string> AllCurrent { get; }
	}

	/// <summary>
	/// Form used to edit a single string
	/// </summary>
	public interface IStringPicker : IAtomSystemDialog
	{
		void InitializeDialog(string prompt, string seed, bool numeric);

		string Text { get; }
	}

	/// <summary>
	/// Form used to choose an integer value
	/// </summary>
	public interface INumberPicker : IAtomSystemDialog
	{
		/// <summary>
		/// A null min or max leaves that side unbounded.
		/// </summary>
		void InitializeDialog(int initial_val, int? min, int? max); // If min & max left empty, then anything goes

		int IntResult { get; }
	}

	/// <summary>
	/// Turns a slider position into the text shown for it, so the displayed value can differ from
	/// the raw integer.
	/// </summary>
	public delegate string SliderValueCallback(int value);

	public interface ISliderNumberPicker : IAtomSystemDialog
	{
		/// <summary>
		/// low and hi bound the value; increment is the small step and pageSize the large step.
		/// </summary>
		void InitializeDialog(string prompt, string lowValString, string hiValString, 
			int low, int hi, int val, int increment, int pageSize, SliderValueCallback valueFn);

		int IntResult { get; }
	}

    public interface ISpeechStyleEditor : IAtomSystemDialog
    {
        void InitializeDialog(SpeechStyle style);

        SpeechStyle CurrentStyle { get; }
    }
	public interface IRecordSoundDialog : IAtomSystemDialog
	{
		void InitializeDialog(double totalSeconds, bool hideStopButton);

		/// <summary>
		/// offset and the justifications place the dialog relative to target.
		/// </summary>
		DialogReturn ShowDialog(Atom target, Point offset, HorizontalJust horizontalJust, VerticalJust verticalJust);

		string AudioFileName
		{
			get;
		}
	}

	// Form used to replace a misspelled word with suggestions
	public interface ISpellCheckDialog : IAtomSystemDialog
	{
		void InitializeDialog(MainWindow targetMainWnd, MessageWindow msgWnd, string badWord, string badSentence, bool showStop, bool suppressSyms, List<string> suggestions);
	}

	// Form used to pick which object on the screen is being edited
	public interface IPickAnAtom : IAtomSystemDialog
	{
		/// <summary>
		/// appMngr is typed as Object, so implementations must cast it.
		/// </summary>
		void InitializeDialog(Object appMngr, Atom atomBeingEdited);

		Atom SelectedAtom { get; }
	}

	public  interface IEditorTaskbar : IAtomSystemDialog
	{
        double Opacity { get; set; }

        void Show();

		/// <summary>
		/// reason tells whether the taskbar closed from a click, a key or another cause.
		/// </summary>
		void Close(ToolStripDropDownCloseReason reason);

		void InitializeDialog(MessageWindow msgWnd, AppMngr appMngr);

		void DisableHJust();
	}

} // End PelteMex.Atom Namespace
