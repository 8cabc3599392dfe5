/*
 * Checks how ParallelActivity steps its children. Each Execute call runs every child not yet Done
 * once, and the parallel activity turns Done when all of them are. A child that throws fails the
 * parallel activity and stops the rest of that step.
 */
using ObraZo.Shell.Core.Workflow;
using Xunit;

namespace ObraZo.Shell.Core.Tests
{
    public class ParallelActivityTest
    {
        private static ParallelActivity Parallel(params IActivity[] children)
        {
            var parallel = new ParallelActivity { Name = "parallel" };
            // The failure tests rely on children being stepped in the order they are added, with
            // the failing child first.
            parallel.Activities.AddRange(children);
            return parallel;
        }

        [Fact]
        public void RunsItsChildrenUntilEachIsDoneThenFinishesAndCleansThemUp()
        {
            var twoSteps = new StepActivity("two", 2);
            var oneStep = new StepActivity("one");
            var parallel = Parallel(twoSteps, oneStep);

            parallel.Initialize();
            Assert.Equal(ActivityStatus.Initialized, twoSteps.Status);
            Assert.Equal(ActivityStatus.Initialized, oneStep.Status);

            // First step: twoSteps counts 1 of 2 and oneStep reaches Done, so the parallel
            // activity is only Executed.
            parallel.Execute();
            Assert.Equal(ActivityStatus.Executed, parallel.Status);
            Assert.Equal(ActivityStatus.Done, oneStep.Status);

            parallel.Execute();
            // Second step: twoSteps reaches 2 of 2 and every child is Done, so the parallel
            // activity is Done.
            Assert.Equal(ActivityStatus.Done, parallel.Status);
            Assert.Equal(2, twoSteps.Executions);
            Assert.Equal(1, oneStep.Executions); // a child that is Done is not executed again

            parallel.Finish();
            parallel.Cleanup();
            Assert.Equal(ActivityStatus.Cleaned, parallel.Status);
            Assert.Equal(ActivityStatus.Cleaned, twoSteps.Status);
            Assert.Equal(ActivityStatus.Cleaned, oneStep.Status);
        }

        [Fact]
        public void AFailingChildFailsTheParallelActivityAndStopsTheStep()
        {
            var failing = new StepActivity("failing") { FailExecute = true };
            var after = new StepActivity("after");
            var parallel = Parallel(failing, after);
            parallel.Initialize();

            parallel.Execute();

            Assert.Equal(ActivityStatus.Failed, parallel.Status);
            Assert.Equal(ActivityStatus.Failed, failing.Status);
            Assert.Equal(0, after.Executions);

            var failingInit = new StepActivity("failing") { FailInitialize = true };
            var notInitialized = new StepActivity("after");
            var parallel2 = Parallel(failingInit, notInitialized);
            parallel2.Initialize();
            Assert.Equal(ActivityStatus.Failed, parallel2.Status);
            // The first child's failed Initialize keeps the second child from being initialized,
            // so its status stays None.
            Assert.Equal(ActivityStatus.None, notInitialized.Status);

            var failingFinish = new StepActivity("failing") { FailFinish = true };
            var parallel3 = Parallel(failingFinish);
            parallel3.Initialize();
            parallel3.Execute();
            parallel3.Finish();
            Assert.Equal(ActivityStatus.Failed, parallel3.Status);
        }
    }
}
