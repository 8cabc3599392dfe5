using System;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// An activity made of child activities (Activities). Derived classes say how the children
    /// initialize and execute; Finish finishes every child, and Cleanup cleans up every child,
    /// failed ones too.
    /// </summary>
    public abstract class CompositeActivity : Activity
    {
        protected CompositeActivity()
        {
            Activities = new EventedList<IActivity>();
        }

        public virtual IEventedList<IActivity> Activities { get; protected set; }

        protected override void OnFinish()
        {
            foreach (var child in Activities)
            {
                child.Finish();
                if (child.Status == ActivityStatus.Failed)
                {
                    throw new Exception(string.Format(Resources.CompositeActivity_OnFinish_The_finishing_of_activity__0__failed, child));
                }
            }
        }

        protected override void OnCleanup()
        {
            foreach (var child in Activities)
            {
                child.Cleanup();
            }
        }
    }
}
