using System;

namespace ObraZo.Shell.Core.Workflow
{
    public interface ITimeDependentModel : IModel
    {
        DateTime StartTime { get; set; }

        DateTime StopTime { get; set; }

        TimeSpan TimeStep { get; set; }

        DateTime CurrentTime { get; set; }

        /// <summary>
        /// Whether the run saves its state (restart files) along the way.
        /// </summary>
        bool WriteRestart { get; set; }
    }
}
