using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObraZo.Shell.Core.Workflow;
using log4net;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// The running application: it activates the plugins, holds the open project, runs activities
    /// and tells the plugins when the project is saved.
    /// </summary>
    public class Application : IApplication
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Application));

        private readonly List<IPlugin> plugins;

        public Application(IEnumerable<IPlugin> plugins)
        {
            this.plugins = plugins.ToList();
            Project = new Project();
        }

        public event Action<Project> ProjectSaved;

        public IEnumerable<IPlugin> Plugins
        {
            get { return plugins; }
        }

        public Project Project { get; set; }

        public string ProjectDataDirectory { get; private set; }

        /// <summary>
        /// Gives each application plugin this application, then activates all plugins.
        /// </summary>
        public void Run()
        {
            foreach (var applicationPlugin in plugins.OfType<ApplicationPlugin>())
            {
                applicationPlugin.Application = this;
            }
            foreach (var plugin in plugins)
            {
                plugin.Activate();
            }
        }

        public IEnumerable<IModel> GetAllModelsInProject()
        {
            return Project.RootFolder.GetAllItemsRecursive().OfType<IModel>();
        }

        /// <summary>
        /// Runs the activity: Initialize, Execute until it is done, Finish and Cleanup. A step that
        /// fails ends the run: the error is logged, Cleanup still runs, and the status stays Failed.
        /// </summary>
        public ActivityStatus RunActivity(IActivity activity)
        {
            Log.InfoFormat("Running {0}", activity.Name);
            activity.Initialize();
            while (activity.Status != ActivityStatus.Failed && activity.Status != ActivityStatus.Done)
            {
                activity.Execute();
            }
            if (activity.Status == ActivityStatus.Done)
            {
                activity.Finish();
            }
            activity.Cleanup();
            if (activity.Status == ActivityStatus.Failed)
            {
                Log.ErrorFormat("Run of {0} failed", activity.Name);
            }
            else
            {
                Log.InfoFormat("Run of {0} finished", activity.Name);
            }
            return activity.Status;
        }

        /// <summary>
        /// Saves the project with its data in the given folder, which is made if it is not there,
        /// and tells the plugins through ProjectSaved.
        /// </summary>
        public void SaveProject(string projectDataDirectory)
        {
            Directory.CreateDirectory(projectDataDirectory);
            ProjectDataDirectory = projectDataDirectory;
            if (ProjectSaved != null)
            {
                ProjectSaved(Project);
            }
        }
    }
}
