using Xunit;

// The tests run one at a time: Windows Forms under Mono deadlocks when forms and dialogs are made
// on several threads at once, as parallel test classes would, while the program itself keeps its
// windows on one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
