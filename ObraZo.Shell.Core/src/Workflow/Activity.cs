using System;
using ObraZo.Utils.Data;
using log4net;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// A unit of work run in steps: Initialize, Execute until the status is Done, Finish and
    /// Cleanup. A step that throws logs the error and leaves the status Failed; Cleanup sees the
    /// status that the run ended with, and a failed run stays Failed.
    /// </summary>
    public abstract class Activity : EditableObjectUnique<long>, IActivity
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Activity));

        public virtual string Name { get; set; }

        public virtual ActivityStatus Status { get; protected set; }

        public virtual void Initialize()
        {
            Run(ActivityStatus.Initializing, OnInitialize, ActivityStatus.Initialized);
        }

        public virtual void Execute()
        {
            Run(ActivityStatus.Executing, OnExecute, ActivityStatus.Executed);
        }

        public virtual void Finish()
        {
            Run(ActivityStatus.Finishing, OnFinish, ActivityStatus.Finished);
        }

        public virtual void Cleanup()
        {
            var status = Status;
            Run(status, OnCleanup, status == ActivityStatus.Failed ? ActivityStatus.Failed : ActivityStatus.Cleaned);
        }

        protected abstract void OnInitialize();

        protected abstract void OnExecute();

        protected abstract void OnFinish();

        protected abstract void OnCleanup();

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Runs a step: the status is "during" while it runs, then "after" unless the step set
        /// another status itself.
        /// </summary>
        private void Run(ActivityStatus during, Action step, ActivityStatus after)
        {
            Status = during;
            try
            {
                step();
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0}: {1}", Name, e.Message), e);
                Status = ActivityStatus.Failed;
                return;
            }
            if (Status == during)
            {
                Status = after;
            }
        }
    }
}
