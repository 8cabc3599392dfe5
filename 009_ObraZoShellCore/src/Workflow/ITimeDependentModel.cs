using System;

namespace ObraZo.Shell.Core.Workflow
{
    public interface ITimeDependentModel : IModel
    {
        DateTime StartTime { get; set; }

        DateTime StopTime { get; set; }

        TimeSpan TimeStep { get; set; }

        DateTime CurrentTime { get; set; }
    }
}
