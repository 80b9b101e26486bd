using System;
using System.Collections.Generic;
using PelteMex.AseCore.Base;

namespace PelteMex.AseCore.Engine
{
	public delegate void ExecutingExclusiveChangedHandler(AseContextList contextList, bool isExecutingExclusive);

	/// <summary>
	/// The scripts running side by side (for a project window): started with Start according to
	/// their interrupt type, run a slice each by Update from the idle loop, and dropped when they
	/// end. While one started Exclusive runs, IsExecutingExclusive is set and no other event is
	/// meant to start.
	/// </summary>
	public class AseContextList : List<AseContext>
	{
		private bool _wasExclusive;

		public event ExecutingExclusiveChangedHandler OnExecutingExclusiveChanged;

		/// <summary>
		/// The context whose line is being run (set while Update runs it).
		/// </summary>
		public AseContext CurExecContext { get; set; }

		public bool IsRunning
		{
			get
			{
				foreach (AseContext context in this)
					if (context.IsRunning)
						return true;
				return false;
			}
		}

		public bool IsExecutingExclusive
		{
			get
			{
				foreach (AseContext context in this)
					if (context.IsRunning && context.InterruptType == AseInterruptType.Exclusive)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Adds a context that Execute has started. One started to interrupt stops all the others
		/// first.
		/// </summary>
		public void Start(AseContext context)
		{
			if (context == null || !context.IsRunning)
				return;
			if (context.InterruptType == AseInterruptType.Interrupt)
				StopAll();
			if (!Contains(context))
			{
				Add(context);
				IAseDebugger debugger = context.Engine == null ? null : context.Engine.Debugger;
				if (debugger != null)
					debugger.NotifyContextChanged(DebuggerContextChangeType.Added, context);
			}
			CheckExclusive();
		}

		/// <summary>
		/// Stops every running script.
		/// </summary>
		public void StopAll()
		{
			foreach (AseContext context in ToArray())
			{
				context.Stop();
				Drop(context);
			}
			CheckExclusive();
		}

		/// <summary>
		/// Runs each script a slice further and drops those that have ended. Returns NoUpdate when
		/// none was running, Continue when one has more to run at once, else Updated.
		/// </summary>
		public virtual AseUpdateResult Update()
		{
			if (Count == 0)
				return AseUpdateResult.NoUpdate;
			AseUpdateResult result = AseUpdateResult.Updated;
			foreach (AseContext context in ToArray())
			{
				AseContext prevContext = CurExecContext;
				CurExecContext = context;
				AseUpdateResult contextResult;
				try
				{
					contextResult = context.Update();
				}
				finally
				{
					CurExecContext = prevContext;
				}
				if (contextResult == AseUpdateResult.Continue)
					result = AseUpdateResult.Continue;
				if (!context.IsRunning)
					Drop(context);
			}
			CheckExclusive();
			return result;
		}

		private void Drop(AseContext context)
		{
			if (!Remove(context))
				return;
			IAseDebugger debugger = context.Engine == null ? null : context.Engine.Debugger;
			if (debugger != null)
				debugger.NotifyContextChanged(DebuggerContextChangeType.Removed, context);
		}

		private void CheckExclusive()
		{
			bool isExclusive = IsExecutingExclusive;
			if (isExclusive == _wasExclusive)
				return;
			_wasExclusive = isExclusive;
			if (OnExecutingExclusiveChanged != null)
				OnExecutingExclusiveChanged(this, isExclusive);
		}
	}
}
