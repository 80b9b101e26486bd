/*
 * Drives a HistoryStack of capacity 3 with State items that log each Restore into a shared list
 * and flag their disposal, so the test can see which states were restored and which were dropped.
 */
using System.Collections.Generic;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class HistoryStackTests
	{
		class State : HistoryStackItem
		{
			readonly List<string> _shown;
			public bool Dropped;
			public State(string name, List<string> shown) : base(name) { _shown = shown; }
			public override void Restore() { _shown.Add(Name); }
			public override void Dispose() { Dropped = true; }
		}

		[Fact]
		public void UndoRedoAndPreviewMoveThroughTheKeptStates()
		{
			List<string> shown = new List<string>();
			HistoryStack stack = new HistoryStack(3);
			State first = new State("first", shown);
			stack.Add(first);
			stack.Add(new State("move", shown));
			stack.Add(new State("resize", shown));
			stack.Add(new State("colour", shown));
			// A fourth Add on a stack of capacity 3 drops the oldest state and disposes it.
			Assert.True(first.Dropped);
			Assert.Equal(new[] { "colour", "resize" }, stack.BackList());

			// Going back restores "resize", which is the first entry logged.
			stack.Back();
			Assert.Equal("resize", stack.CurrentItem.Name);
			Assert.Equal(new[] { "colour" }, stack.ForwardList());

			stack.PreviewStart();
			stack.BackPreview(1);
			stack.PreviewEnd(true);
			// The preview restored "move", and ending the preview with true restored "resize"
			// again, which gives the three entries.
			Assert.Equal(new[] { "resize", "move", "resize" }, shown);

			// A new step drops the states that could have been redone.
			stack.Add(new State("text", shown));
			// Adding after going back throws away the "colour" state that could have been redone.
			Assert.False(stack.CanGoForward());
			Assert.Equal(new[] { "text", "resize" }, stack.BackList());
		}
	}
}
