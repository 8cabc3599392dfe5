using System;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// A model that runs from StartTime to StopTime; CurrentTime tells how far the run is.
    /// </summary>
    public abstract class TimeDependentModelBase : ModelBase, ITimeDependentModel
    {
        public virtual DateTime StartTime { get; set; }

        public virtual DateTime StopTime { get; set; }

        public virtual TimeSpan TimeStep { get; set; }

        public virtual DateTime CurrentTime { get; set; }

        public virtual bool WriteRestart { get; set; }
    }
}
