/*
 * Pairs an atom with the app window it came from and a parent hit-test flag, and looks up the page
 * that window currently shows.
 */
using PelteMex.Atom;

namespace PelteMex.AppManager
{
	public class ClipboardItem
	{
		public PelteMex.Atom.Atom Atom;
		public AppWindow AppWindow;
		public bool HitTestForParent;
		public int OffsetMultiplier;

		public ClipboardItem(PelteMex.Atom.Atom atom, AppWindow appWindow, bool hitForParent)
		{
			Atom = atom;
			AppWindow = appWindow;
			HitTestForParent = hitForParent;
			OffsetMultiplier = 1;
		}

		/// <summary>
		/// Yields null when either the app window or its main window is missing, so callers must
		/// handle there being no page.
		/// </summary>
		public Page ContainingPage
		{
			get { return AppWindow ==null || AppWindow.MainWindow == null ? null : AppWindow.MainWindow.CurrentPage; }
		}
	}
}
