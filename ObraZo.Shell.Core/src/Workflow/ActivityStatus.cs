namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// Where an activity is in its run: Initialize, Execute (repeated until Done), Finish, Cleanup.
    /// </summary>
    public enum ActivityStatus
    {
        None,
        Initializing,
        Initialized,
        Executing,
        Executed,
        Done,
        Finishing,
        Finished,
        Cleaning,
        Cleaned,
        Failed
    }
}
