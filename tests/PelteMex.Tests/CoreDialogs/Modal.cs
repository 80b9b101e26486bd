using System;
using System.Linq;
using System.Windows.Forms;

namespace PelteMex.Tests.CoreDialogs
{
	static class Modal
	{
		/// <summary>
		/// Answers the next modal dialog of type T, once it is up, as a user would.
		/// </summary>
		public static void WhenShown<T>(Action<T> answer) where T : Form
		{
			EventHandler idle = null;
			idle = delegate
			{
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (dlg == null || !dlg.Visible)
					return;
				Application.Idle -= idle;
				answer(dlg);
			};
			Application.Idle += idle;
		}

		public static void Click(Form form, string button)
		{
			((Button)form.Controls.Find(button, true)[0]).PerformClick();
		}
	}
}
