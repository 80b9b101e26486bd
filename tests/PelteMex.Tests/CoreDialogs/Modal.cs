using System;
using System.Linq;
using System.Windows.Forms;

namespace PelteMex.Tests.CoreDialogs
{
	static class Modal
	{
		/// <summary>
		/// Answers the next modal dialog of type T, once it is up, as a user would. A timer looks for
		/// it: Mono raises no Idle while Application.DoEvents runs, where a script's dialog may open.
		/// </summary>
		public static void WhenShown<T>(Action<T> answer) where T : Form
		{
			Timer look = new Timer() { Interval = 50 };
			look.Tick += delegate
			{
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (dlg == null || !dlg.Visible)
					return;
				look.Dispose();
				answer(dlg);
			};
			look.Start();
		}

		public static void Click(Form form, string button)
		{
			((Button)form.Controls.Find(button, true)[0]).PerformClick();
		}
	}
}
