/*
 * Gives a test its own scratch folder under the system temp path, named by a fresh GUID in "N"
 * format; File writes text into it and returns the full path, and Dispose deletes the folder and
 * everything in it.
 */
using System;
using System.IO;

namespace DalreNix.Plugins.XBeach.Common.Tests
{
    /// <summary>
    /// A new empty folder, deleted with what it holds when disposed.
    /// </summary>
    internal sealed class TemporaryDirectory : IDisposable
    {
        public TemporaryDirectory()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string File(string name, string content)
        {
            var path = System.IO.Path.Combine(Path, name);
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
