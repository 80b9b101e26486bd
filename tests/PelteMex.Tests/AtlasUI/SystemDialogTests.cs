using System;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseCore.Engine;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Atom;
using PelteMex.Interfaces;
using PelteMex.Tests.Language;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.AtlasUI
{
	/// <summary>
	/// The started program's main window, and what the tests of its dialogs do with it.
	/// </summary>
	public class StartedAtlas
	{
		public PelteMex.Atlas.Atlas Atlas { get { return StartedProgram.Atlas; } }

		public AppMngr AppMngr { get { return Atlas.AppMngr; } }

		/// <summary>A page window on a new project; a Design one shows popups in their own form.</summary>
		public MainWindow NewMainWindow(ApplicationMode mode)
		{
			return new MainWindow(AppMngr, new MpsContext(null, (AseEngine)AppMngr.ScriptEngine, null), new BasicMainWndHost(mode));
		}

		/// <summary>Shows the dialog modally and, once it is up, does what a user would.</summary>
		public static DialogReturn Show(IAtomSystemDialog dialog, Action whileShown)
		{
			Timer timer = new Timer() { Interval = 50 };
			timer.Tick += (sender, e) => { timer.Stop(); whileShown(); };
			timer.Start();
			return dialog.ShowDlg();
		}

		/// <summary>Presses and releases the named child of a dialog page.</summary>
		public static void Press(IAtomSystemDialog dialog, string name)
		{
			PelteMex.Atom.Button button = (PelteMex.Atom.Button)Child(dialog, name);
			MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
			button.OnMouseDown(at);
			button.OnMouseUp(at);
		}

		public static PelteMex.Atom.Atom Child(IAtomSystemDialog dialog, string name)
		{
			foreach (PelteMex.Atom.Atom child in ((AtomOpen)dialog).Children)
				if (child.Name == name)
					return child;
			throw new ArgumentException(name);
		}
	}

	[Collection("Started program")]
	public class SystemDialogTests
	{
		private readonly StartedAtlas _atlas = new StartedAtlas();

		[Fact]
		public void ThePickersAreHandedOutByTheirInterfaceForTheAskingWindow()
		{
			MainWindow window = _atlas.NewMainWindow(ApplicationMode.Use);
			IAtomSystemDialog[] dialogs =
			{
				_atlas.AppMngr.GetSystemDialog<IStringPicker>(window),
				_atlas.AppMngr.GetSystemDialog<IStringListPickerDialog>(window),
				_atlas.AppMngr.GetSystemDialog<ISymbolPickerDialog>(window),
				_atlas.AppMngr.GetSystemDialog<IDefinitionDialog>(window),
			};
			string[] made = { "StringPicker", "StringListPicker", "SymbolPicker", "DefinitionDialog" };
			for (int i = 0; i < dialogs.Length; i++)
			{
				Assert.Equal("PelteMex.AtlasUI." + made[i], dialogs[i].GetType().FullName);
				Assert.Same(window, ((PelteMex.Atom.Atom)dialogs[i]).MainWindow);
				Assert.Equal(ProductType.AtlasUI, dialogs[i].AppliesToProductType);
				dialogs[i].Dispose();
			}
		}

		[Fact]
		public void AWindowsFormDialogIsHandedOutOnlyWhereNoPageDialogImplementsTheInterface()
		{
			MainWindow window = _atlas.NewMainWindow(ApplicationMode.Use);
			// The spell checker and the speech style editor are forms, made with no arguments; the
			// list chooser form is not handed out, as the list picker page implements its interface.
			using (ISpellCheckDialog spelling = _atlas.AppMngr.GetSystemDialog<ISpellCheckDialog>(window))
				Assert.IsType<PelteMex.Dialogs.SpellCheckerMenu>(spelling);
			using (ISpeechStyleEditor styles = _atlas.AppMngr.GetSystemDialog<ISpeechStyleEditor>(window))
				Assert.IsType<PelteMex.Dialogs.SpeechStyleEditor>(styles);
			// An interface that no class implements, and no modify menu for any atom.
			Assert.Null(_atlas.AppMngr.GetSystemDialog<ISystemSettingsDialog>(window));
			Assert.Null(new PelteMex.AtlasUI.SystemDialogFactory().GetEditor(window, window));
		}
	}
}
