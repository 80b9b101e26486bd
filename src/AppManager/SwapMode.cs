/*
 * Lets the user swap two buttons by clicking one and then the other, as a mode driven by the
 * owning window's input events. Clicks arrive through OnSelect on release and through hit testing
 * in OnMouseUp. Both feed SwapAtom, which holds the first pick in _firstSelection until a second,
 * different button is chosen. PostDraw tints the pending pick. Escape, the End system button, or
 * clicking a system button returns the window to Use mode, and OnStop clears the pick when the
 * mode ends.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Atom;
using Button = PelteMex.Atom.Button;


namespace PelteMex.AppManager
{
	public class SwapMode : AppModeHandler
	{
        /// <summary>
        /// The button waiting for its partner, or null when no swap is pending.
        /// </summary>
        Button _firstSelection;

		public SwapMode(AppWindow owner, ApplicationMode type) : base(owner, type)
		{
			_firstSelection = null;
		}

        public override void OnSelect(OnSelectType type, Atom.Atom selected, int id, MouseEventArgs e)
        {
                    if (type == OnSelectType.Up)
                    {
                        SwapAtom(selected);
                    }
        }

		public override void OnMouseDown(MouseEventArgs e)
		{
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
            // Shows a hand over anything this mode could swap, including disabled or hidden atoms,
            // because it uses the same capability mask as OnMouseUp.
            if (_targetAtom.HitTest(e.Location, 
                Capability.Modifiable | Capability.Swappable | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, HitTestContext.Unspecified) != null)
            {
                // Indicate that the user Can drag this button, if they wanted to
                CursorSet(Cursors.Hand);
            }
            else
            {
                CursorSet(Cursors.Default);
            }
		}


		public override void OnMouseDoubleClick(MouseEventArgs e)
		{

		}

		public override void OnMouseUp(MouseEventArgs e)
		{
            Atom.Atom atom = _targetAtom.HitTest(e.Location,
                Capability.Modifiable | Capability.Swappable | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, HitTestContext.Unspecified);
            SwapAtom(atom);

        }


        /// <summary>
        /// Two-click state machine. Null hits are ignored, and a system button cancels the pick and
        /// leaves the mode. Only atoms whose exact type is Button take part, so subclasses are
        /// skipped.
        /// </summary>
        private void SwapAtom(Atom.Atom atom)
        {
            if (atom == null)
            {
                return;
            }
            else if(atom.HasCapability(Capability.SystemButton) )
            {
                _firstSelection = null;
                _owner.Mode = ApplicationMode.Use;
                return;
            }
            else if(atom.GetType() != typeof(Button))
                return;
            
            
            PelteMex.Atom.Button btn = (PelteMex.Atom.Button)atom;

            // if this is the first selection...
            if (_firstSelection == null)
            {
                _firstSelection = btn;
                // Repaints the picked button so PostDraw can draw the tint over it.
                atom.Invalidate();
            }
            else
            {
                if (_firstSelection == btn)
                {
                    // Clicking the pending button again does nothing and keeps it selected.
                    return;
                }

                SwapTheButtons(btn, _firstSelection);
                Page firstPage = _firstSelection.PageOf();
                Page secondPage = btn.PageOf();

                // Each affected page is saved and followed by its own undo point. When both
                // buttons share a page, it is saved once.
                if (firstPage != null)
                {
                    firstPage.Save();
                    _owner.SetUndoPoint("Swap");
                }
                if (secondPage != null && secondPage != firstPage)
                {
                    secondPage.Save();
                    _owner.SetUndoPoint("Swap");
                }
                Button firstSelection = _firstSelection;
                // The pick is cleared before invalidating, so the repaint draws no tint on either
                // button.
                _firstSelection = null;
                firstSelection.Invalidate();
                btn.Invalidate();
            }
        }

		public override void OnKeyDown(KeyEventArgs e)
		{
			switch( e.KeyCode)
			{
                case Keys.Escape: 
                    _owner.Mode = ApplicationMode.Use;
                    break;
			}
		}

        public override void OnSysButtonDown(SysButton eBtn)
        {
            switch (eBtn)
            {
                case SysButton.End:
                    _owner.Mode = ApplicationMode.Use;
                    break;
            }
        }


		/// <summary>
		/// Dropping the pick here means re-entering the mode never starts halfway through a swap.
		/// </summary>
		public override void OnStop(ApplicationMode newMode)
		{
            _firstSelection = null;
        	base.OnStop (newMode);
		}

		public override void PostDraw(Graphics g)
		{
						base.PostDraw (g);

            if (_firstSelection != null)
            {
                // Half-transparent red, drawn after the base drawing so it sits on top of the
                // picked button.
                g.FillRectangle(new SolidBrush(Color.FromArgb(128, Color.Red)), _firstSelection.ScreenRect);
            }
		}

        private void SwapTheButtons(Button btn1, Button btn2)
        {
            RepositionOp.SwapObjects(btn1, btn2, false); 
        }

        private void SwapTheButtons2(Button btn1, Button btn2)
        {
            string sTemp;

            sTemp = btn1.AudioCue;
            btn1.AudioCue = btn2.AudioCue;
            btn2.AudioCue = sTemp;

            ScriptEvents events;
            events = btn1.Events;
            btn1.Events = btn2.Events;
            btn2.Events = events;

            sTemp = btn1.Name;
            btn1.Name = btn2.Name;
            btn2.Name = sTemp;

            PelteMex.Themes.Theme theme;
            theme = btn1.Theme;
            btn1.Theme = btn2.Theme;
            btn2.Theme = theme;
            
            RepositionOp.SwapObjects(btn1, btn2, true); 
           
        }
    }
}
