using System;
using ObraZo.Shell.Core.Workflow;

namespace ObraZo.Shell.Core
{
    /// <summary>
    /// A template from which the user adds a new model to the project.
    /// </summary>
    public class ModelInfo
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public Func<IModel> CreateModel { get; set; }
    }
}
