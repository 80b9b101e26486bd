// Windows Forms under Mono is not safe to drive from several threads at once, and many tests
// make controls: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
