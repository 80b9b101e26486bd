using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelteMex.Tests.Services
{
	/// <summary>
	/// One thread with a WinForms message loop for the whole run, as the program has its one UI
	/// thread; Run does work there and waits for it.
	/// </summary>
	internal static class UiThread
	{
		private static readonly SynchronizationContext context = Start();

		private static SynchronizationContext Start()
		{
			var ready = new TaskCompletionSource<SynchronizationContext>();
			var thread = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				ready.SetResult(SynchronizationContext.Current);
				Application.Run(new ApplicationContext());
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return ready.Task.Result;
		}

		public static T Run<T>(Func<Task<T>> work)
		{
			var done = new TaskCompletionSource<T>();
			context.Post(async _ =>
			{
				try { done.SetResult(await work()); }
				catch (Exception ex) { done.SetException(ex); }
			}, null);
			return done.Task.GetAwaiter().GetResult();
		}
	}
}
