/*
 * Draws a movable, dynamic container atom as a half-transparent off-white shape with a two-pixel,
 * round-dotted black outline over its local rectangle, and accepts no script events.
 */
using PelteMex.Atom;
using PelteMex.Core;
using System.Drawing;
using PelteMex.Themes;

namespace PelteMex.Atom
{
	public class PlaceholderAtom : AtomOpen
	{
		public override ScriptEventType SupportedEventTypes { get { return ScriptEventType.None; } }

		public PlaceholderAtom(MainWindow mainWindow) : base(mainWindow)
		{
			Capabilities = Capability.Movable | Capability.Dynamic;
		}
		protected override void OnDraw(AtomDC dc)
		{
			ThemeHelper.DrawShape(dc.Graphics, LocalRect, Color.FromArgb(128, Color.GhostWhite), Color.Black, 2, ThemeLineStyle.RoundDot);
		}
	}
}
