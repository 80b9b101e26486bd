/*
 * Dwell selection by mouse. Hovering over a screen-model entry highlights it. In Pause mode the
 * entry is selected once the hold time passes without the pointer reaching another entry. In
 * ExternalSwitch mode the ScanSelect1 switch selects the hovered entry. OnMouseMove tracks the
 * current entry and starts the timer, OnUpdate (polled through Update) checks the elapsed time,
 * and OnMouseUp cancels the pause when a real click lands on the entry. _prevSelectedAtom keeps
 * the atom just selected from being highlighted again, and re-timed, until the pointer reaches a
 * different atom.
 */
using System;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.LWData;



namespace PelteMex.Atom
{
	public class InputMethodMousePause : InputMethod
	{
		public const string SETTING_HOLDTIME = "MousePauseHoldTime";
		public const string SETTING_SELECTTYPE = "MousePauseSelectType";
		
		public const int DEFAULT_HOLDTIME = 1500;
		public const MousePauseSelectType DEFAULT_SELECTTYPE = MousePauseSelectType.Pause;

		/// <summary>
		/// Marks that no pause is being timed.
		/// </summary>
		const int RESET_VAL = -1;

		int _holdTime;
		MousePauseSelectType _selType;
		int _clickStart;
		ScreenModelItem _curItem;

		MouseEventArgs _mouseArgs;
		Atom _prevSelectedAtom;

		public InputMethodMousePause(IInputHandler inputHandler, Atom atom)
			: base(inputHandler, atom)
		{
			_type = InputMethodType.MousePause;
			_clickStart = RESET_VAL;

			// Runs again now that _type is set, so the base no longer clears the hot keys.
			ReloadSettings();
		}


		public override void Reset(ScreenModelFlags flags)
		{
			base.Reset(flags);

			// A reset also cancels any pause being timed.
			_clickStart = RESET_VAL;
		}

		public override void ReloadSettings()
		{
			_holdTime = LWDataManager.Settings.GetInteger(SETTING_HOLDTIME, DEFAULT_HOLDTIME);
			// The stored integer is cast to the select type, with 0 when unset.
			_selType = (MousePauseSelectType)LWDataManager.Settings.GetInteger(SETTING_SELECTTYPE, 0);

			if (_targetAtom != null)
			{
				Keys key1 = Keys.None;
				Keys key2 = Keys.None;

				// Only ExternalSwitch binds switch 1, to the stored key or Left by default; switch
				// 2 always gets Keys.None.
				if (_selType == MousePauseSelectType.ExternalSwitch)
					key1 = (Keys)LWDataManager.Settings.GetInteger(InputMethod.SETTING_SWITCH1KEY, (int)Keys.Left);

				_targetAtom.MainWindow.AppMngr.SetHotKey(key1, Keys.None, SysButton.ScanSelect1, true, out _switch1HotKey);
				_targetAtom.MainWindow.AppMngr.SetHotKey(key2, Keys.None, SysButton.ScanSelect2, true, out _switch2HotKey);
			}

			base.ReloadSettings();
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			// Repeated events at the same position are ignored.
			if (_mouseArgs != null && _mouseArgs.Location == e.Location)
				return;

			_mouseArgs = e;

			ScreenModelItem hilightItem = HitTest(e.Location);

			if (hilightItem == _curItem)
			{
				// Both are null, so the pointer is over no entry; this also ends the suppression
				// of the previous atom.
				if (hilightItem == null || _curItem == null)	//null == null
				{
					//outside an open dialog/palette that was triggered from 
					//a control in that palette
					_prevSelectedAtom = null;
					return;
				}

				if (hilightItem.Identifier == _curItem.Identifier)
					return;
			}

			//highlighted item on a re-layed out dialog
			if (hilightItem != null && _prevSelectedAtom != null)
			{
				// After selection the model is rebuilt with new entry objects. The same atom with
				// the same bounds is treated as unchanged and not re-highlighted.
				if (hilightItem.TargetAtom == _prevSelectedAtom &&
					hilightItem.TargetAtom.BoundingBox == _prevSelectedAtom.BoundingBox)	//expensive but shouldn't happen very often
				{
					return;
				}
			}
			_prevSelectedAtom = null;


			// Any change of entry cancels the timer; it restarts only on a new entry in Pause
			// mode.
			_clickStart = RESET_VAL;

			if (_curItem != null)
				HighlightItem(_curItem, false, true);

			if (hilightItem != null)
			{
				HighlightItem(hilightItem, true, true);
				if (_selType == MousePauseSelectType.Pause)
					_clickStart = Environment.TickCount;   
			}

			_curItem = hilightItem;
		}

		public override void OnMouseUp(MouseEventArgs e)
		{

			ScreenModelItem hilightItem = HitTest(e.Location);
			// A real click on the hovered entry counts as its selection: the atom is remembered,
			// unhighlighted, and its pause cancelled.
			if (hilightItem == _curItem && hilightItem != null)
			{
				_prevSelectedAtom = hilightItem.TargetAtom;

				if (_curItem != null)
					HighlightItem(_curItem, false, true);

				_clickStart = RESET_VAL;
			}

			base.OnMouseUp(e);
		}

		public override void OnSysButtonDown(SysButton eBtn)
		{
			if (eBtn == SysButton.ScanSelect1 && _selType == MousePauseSelectType.ExternalSwitch)
			{
				// Nothing happens until a mouse move has been seen. The selection uses the last
				// pointer position, and _curItem may be null.
				if (_mouseArgs != null)
					DoSelection(_curItem, new MouseEventArgs(MouseButtons.Left, 0, _mouseArgs.X, _mouseArgs.Y, 0));
			}
			else
				base.OnSysButtonDown(eBtn);
		}

        protected override void OnUpdate()
        {
            //no pause in progress
            if (_clickStart == RESET_VAL)
                return;

            if (_selType != MousePauseSelectType.Pause)
                return;

            // For example, a start of 10000 with a hold of 1500 fires once TickCount reaches
            // 11500.
            if (Environment.TickCount - _clickStart >= _holdTime)
            {
                // Cleared before the selection so the next update cannot fire it again.
                _clickStart = RESET_VAL;

                if (_curItem != null)
                {
                    _prevSelectedAtom = _curItem.TargetAtom;
                    DoSelection(_curItem, new MouseEventArgs(MouseButtons.Left, 0, _mouseArgs.X, _mouseArgs.Y, 0));
                }
            }
        }
	}
}
