using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PelteMex.Tests.Licensing
{
	/// <summary>
	/// Answers the modal dialogs that the code under test opens on this thread: each new window is
	/// noted by its class name and handed to the action given for that class, or else closed.
	/// Windows of other threads (tests running beside these) are left alone.
	/// </summary>
	internal sealed class DialogDriver : IDisposable
	{
		private readonly Dictionary<string, Action<Form>> _actions;
		private readonly HashSet<Form> _handled;
		private readonly Timer _timer = new Timer { Interval = 50 };

		public readonly List<string> Seen = new List<string>();

		public DialogDriver(Dictionary<string, Action<Form>> actions = null)
		{
			_actions = actions ?? new Dictionary<string, Action<Form>>();
			_handled = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			_timer.Tick += (s, e) =>
			{
				Form[] open;
				try
				{
					open = Application.OpenForms.Cast<Form>().ToArray();
				}
				catch (InvalidOperationException)
				{
					return; // another thread opened or closed a window meanwhile: look again next tick
				}
				foreach (Form form in open)
				{
					if (!form.Visible || form.InvokeRequired || !_handled.Add(form))
						continue;
					string name = form.GetType().Name;
					Seen.Add(name);
					Action<Form> action;
					if (!_actions.TryGetValue(name, out action))
						action = f => f.Close();
					form.BeginInvoke(action, form);
				}
			};
			_timer.Start();
		}

		public static void Click(Form form, string buttonName)
		{
			((Button)form.Controls.Find(buttonName, true)[0]).PerformClick();
		}

		public static void Type(Form form, string boxName, string text)
		{
			form.Controls.Find(boxName, true)[0].Text = text;
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}
}
