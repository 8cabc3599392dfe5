/*
 * Provides test activities for the workflow tests. StepActivity counts Execute calls and can throw
 * in Initialize, Execute or Finish. TestModel is a time-dependent model that does nothing except
 * end Done on its first Execute.
 */
using System;
using ObraZo.Shell.Core.Workflow;

namespace ObraZo.Shell.Core.Tests
{
    /// <summary>
    /// An activity that is Done after the given number of Execute calls, and can fail in a step.
    /// </summary>
    internal class StepActivity : Activity
    {
        private readonly int steps;

        /// <summary>
        /// steps defaults to 1, so Done comes after one Execute; any value of 1 or less gives Done
        /// on the first call.
        /// </summary>
        public StepActivity(string name, int steps = 1)
        {
            Name = name;
            this.steps = steps;
        }

        public int Executions { get; private set; }

        public bool FailInitialize { get; set; }

        public bool FailExecute { get; set; }

        public bool FailFinish { get; set; }

        protected override void OnInitialize()
        {
            if (FailInitialize)
            {
                throw new InvalidOperationException("initialize " + Name);
            }
        }

        protected override void OnExecute()
        {
            if (FailExecute)
            {
                // A failing Execute throws before counting, so Executions stays unchanged.
                throw new InvalidOperationException("execute " + Name);
            }
            Executions++;
            // For steps = 2, the first call leaves Executions at 1 and the status untouched; the
            // second call reaches 2 and sets Done.
            if (Executions >= steps)
            {
                Status = ActivityStatus.Done;
            }
        }

        protected override void OnFinish()
        {
            if (FailFinish)
            {
                throw new InvalidOperationException("finish " + Name);
            }
        }

        protected override void OnCleanup()
        {
        }
    }

    /// <summary>
    /// A time-dependent model with data items only.
    /// </summary>
    internal class TestModel : TimeDependentModelBase
    {
        protected override void OnInitialize()
        {
        }

        protected override void OnExecute()
        {
            Status = ActivityStatus.Done;
        }

        protected override void OnFinish()
        {
        }

        protected override void OnCleanup()
        {
        }
    }
}
