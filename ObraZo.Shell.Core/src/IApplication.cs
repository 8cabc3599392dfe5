using System;
using System.Collections.Generic;
using ObraZo.Shell.Core.Workflow;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// The running application: its plugins and the open project.
    /// </summary>
    public interface IApplication
    {
        IEnumerable<IPlugin> Plugins { get; }

        Project Project { get; }

        /// <summary>
        /// The folder beside the saved project file that holds the project's data; null while the
        /// project is not saved.
        /// </summary>
        string ProjectDataDirectory { get; }

        event Action<Project> ProjectSaved;

        IEnumerable<IModel> GetAllModelsInProject();
    }
}
