namespace ObraZo.Shell.Core
{
    /// <summary>
    /// A plugin that the application loads and activates.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        string DisplayName { get; }

        string Description { get; }

        string Version { get; }

        void Activate();

        void Deactivate();
    }
}
