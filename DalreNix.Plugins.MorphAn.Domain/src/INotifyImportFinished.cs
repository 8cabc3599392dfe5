namespace DalreNix.Plugins.MorphAn.Domain
{
    /// <summary>
    /// A contract for an importer which handles it own importer tasks when a 
    /// transectimporter has finished its import.
    /// </summary>
    public interface INotifyImportFinished
    {
        /// <summary>
        /// Called when an import is finished
        /// </summary>
        void OnImportFinished();
    }
}
