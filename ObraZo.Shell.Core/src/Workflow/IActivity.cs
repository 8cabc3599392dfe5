/*
 * A named activity with a status and four steps: Initialize, Execute, Finish and Cleanup.
 */
using ObraZo.Utils;

namespace ObraZo.Shell.Core.Workflow
{
    public interface IActivity : INameable
    {
        ActivityStatus Status { get; }

        void Initialize();

        void Execute();

        void Finish();

        void Cleanup();
    }
}
