using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Permissions;

using PelteMex.Atom;
#if !DESIGN
#endif

namespace PelteMex.AppManager
{
	public class HotKey
	{
		public Keys KeyCode;
		public Keys Modifiers;
		public SysButton SysBtn;

		public HotKey(Keys keyCode, Keys modifiers, SysButton sysBtn)
		{
			KeyCode	= keyCode;
			Modifiers = modifiers;
			SysBtn	= sysBtn;
		}
	}

	public class HotKeyList : List<HotKey>
	{
		private Keys KeyFromMouseButton(MouseButtons buttons)
		{
			switch (buttons)
			{
				case MouseButtons.Left:		return Keys.LButton;
				case MouseButtons.Right:	return Keys.RButton;
				case MouseButtons.Middle:	return Keys.MButton;
				case MouseButtons.XButton1:	return Keys.XButton1;
				case MouseButtons.XButton2:	return Keys.XButton2;
			}
			return Keys.None;
		}

		public HotKey Add(Keys keyCode, Keys modifiers, SysButton sysBtn)
		{
			Add(new HotKey(keyCode, modifiers, sysBtn));
			return this[Count - 1];
		}

		public HotKey Find(KeyEventArgs e)
		{
			for (int i = 0; i < Count; ++i)
			{
				HotKey hotkey = this[i];
				if ((e.KeyCode == hotkey.KeyCode) && ((e.Modifiers & hotkey.Modifiers) == hotkey.Modifiers))
					return hotkey;
			}
			return null;
		}

		public HotKey Find(MouseEventArgs e)
		{
			Keys keyCode = KeyFromMouseButton(e.Button);
			Keys modifiers = Keys.None;
			for (int i = 0; i < Count; ++i)
			{
				HotKey hotkey = this[i];
				if ((keyCode == hotkey.KeyCode) && ((modifiers & hotkey.Modifiers) == hotkey.Modifiers))
					return hotkey;
			}
			return null;
		}

		public HotKey Find(Keys keyCode, Keys modifiers)
		{
			for (int i = 0; i < Count; ++i)
			{
				HotKey hotkey = this[i];
				if ((keyCode == hotkey.KeyCode) && ((modifiers & hotkey.Modifiers) == hotkey.Modifiers))
					return hotkey;
			}
			return null;
		}

		public HotKey Find(SysButton sysBtn)
		{
			for (int i = 0; i < Count; ++i)
			{
				HotKey hotkey = this[i];
				if (sysBtn == hotkey.SysBtn)
					return hotkey;
			}
			return null;
		}
	}
}
