using System.Collections.Generic;

namespace ObraZo.Utils.IO
{
    /// <summary>
    /// An object whose data lives in a file: the project creates, opens, copies, moves and deletes
    /// that file through it.
    /// </summary>
    public interface IFileBased
    {
        /// <summary>
        /// The file in use; null when there is none.
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// All files that the object uses.
        /// </summary>
        IEnumerable<string> Paths { get; }

        bool IsFileCritical { get; }

        bool IsOpen { get; }

        /// <summary>
        /// Gives the object a new file at (or beside) path.
        /// </summary>
        void CreateNew(string path);

        void Open(string path);

        void Close();

        /// <summary>
        /// Copies the file to destinationPath; the object keeps its own file.
        /// </summary>
        void CopyTo(string destinationPath);

        /// <summary>
        /// Uses the file at newPath from now on (the file was moved or copied there).
        /// </summary>
        void SwitchTo(string newPath);

        void Delete();
    }
}
