/*
 * Runs a set of child activities as one activity. Initialization sets up each child in order and
 * stops with an exception at the first that fails. Each execution pass runs every child not yet
 * done once, in order, and the composite counts as done only when all children are.
 */
using System;
using System.Linq;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Shell.Core.Workflow
{
    public class ParallelActivity : CompositeActivity
    {
        protected override void OnInitialize()
        {
            TimeSpan masterTimeStep = default(TimeSpan);

            // FirstOrDefault takes the time step of the first time-dependent model, and gives a
            // zero TimeSpan if none is.
            masterTimeStep =
                Activities.OfType<ITimeDependentModel>().Select(m => m.TimeStep).FirstOrDefault();

            //initialize other models
            foreach (var child in Activities)
            {
                // Children are initialized in list order, so a failure leaves later children
                // uninitialized.
                child.Initialize();

                //cannot initialize child, finish execution.
                if (child.Status == ActivityStatus.Failed)
                {
                    throw new Exception(string.Format(Resources.ParallelActivity_OnInitialize_The_initialization_of_activity__0__failed, child));
                }
            }
        }

        protected override void OnExecute()
        {
            foreach (var child in Activities)
            {
                // Finished children are skipped, so repeated passes advance only those still
                // running.
                if (child.Status != ActivityStatus.Done)
                {
                    child.Execute();

                    if (child.Status == ActivityStatus.Failed)
                    {
                        throw new Exception(string.Format(Resources.ParallelActivity_OnExecute_The_execution_of_activity__0__failed, child));
                    }
                }
            }

            // With no children this is true at once, so the first pass marks the composite done.
            if (Activities.All(a => a.Status == ActivityStatus.Done))
            {
                Status = ActivityStatus.Done;
            }
        }
    }
}
