/*
 * Checks how FileBasedRestartState handles a restart file. CreateNew copies the source into a
 * target folder under a new name, CopyTo writes a copy without moving Path, SwitchTo moves Path,
 * and Delete removes the current file and falls back to the source. Each test gets its own folder
 * under the system temp path, named by a fresh GUID, with source and project subfolders; Dispose
 * deletes it with everything in it.
 */
using System;
using System.IO;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Utils.IO;
using Xunit;

namespace ObraZo.Shell.Core.Tests
{
    public sealed class FileBasedRestartStateTest : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FileBasedRestartStateTest()
        {
            Directory.CreateDirectory(Path.Combine(root, "source"));
            Directory.CreateDirectory(Path.Combine(root, "project"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string Source(string name)
        {
            var path = Path.Combine(root, "source", name);
            // Every source file holds the text "state", which the copies are compared against.
            File.WriteAllText(path, "state");
            return path;
        }

        [Fact]
        public void CreateNewCopiesTheSourceAndSwitchToAndDeleteMoveItsPath()
        {
            var source = Source("restart.rst");
            // Before CreateNew, Path is the source file and Paths is empty.
            IFileBased state = new FileBasedRestartState("restart", source);
            Assert.Equal(source, ((FileBasedRestartState)state).Path);
            Assert.Empty(state.Paths);

            state.CreateNew(Path.Combine(root, "project", "restart.rst"));

            var copy = state.Path;
            Assert.Equal(Path.Combine(root, "project"), Path.GetDirectoryName(copy));
            // A target of restart.rst in the project folder yields a file there whose name starts
            // with "restart-" and ends in .rst.
            Assert.StartsWith("restart-", Path.GetFileName(copy));
            Assert.Equal(".rst", Path.GetExtension(copy));
            Assert.Equal("state", File.ReadAllText(copy));
            Assert.Equal(new[] { copy }, state.Paths);

            var other = Path.Combine(root, "project", "other.rst");
            state.CopyTo(other);
            Assert.Equal("state", File.ReadAllText(other));
            Assert.Equal(copy, state.Path);

            state.SwitchTo(other);
            Assert.Equal(other, state.Path);

            // Delete removes the file at Path, here other, leaves the source alone and sets Path
            // back to the source.
            state.Delete();
            Assert.False(File.Exists(other));
            Assert.True(File.Exists(source));
            Assert.Equal(source, ((FileBasedRestartState)state).Path);
        }

        [Fact]
        public void CreateNewDropsAGuidThatTheSourceNameEndsWith()
        {
            var guid = Guid.NewGuid().ToString();
            var state = new FileBasedRestartState("restart", Source("restart-" + guid + ".rst"));

            state.CreateNew(Path.Combine(root, "project", "restart.rst"));

            Assert.StartsWith("restart-", Path.GetFileName(state.Path));
            // For a source named "restart-<guid>.rst", the GUID is dropped, so the copy's path
            // does not contain it.
            Assert.DoesNotContain(guid, state.Path);
            Assert.True(File.Exists(state.Path));
        }

        [Fact]
        public void AnEmptyStateHasNoFileToCreateOrCopy()
        {
            var state = new FileBasedRestartState("empty", null);
            Assert.True(state.IsEmpty);

            state.CreateNew(Path.Combine(root, "project", "x.rst"));
            state.CopyTo(Path.Combine(root, "project", "copy.rst"));

            // With no source, Path gets a name in the target folder starting with "empty_state_",
            // yet neither CreateNew nor CopyTo writes a file.
            Assert.StartsWith(Path.Combine(root, "project", "empty_state_"), state.Path);
            Assert.Empty(Directory.GetFiles(Path.Combine(root, "project")));
        }

        [Fact]
        public void ACloneStartsFromTheCurrentFile()
        {
            var state = new FileBasedRestartState("restart", Source("restart.rst"));
            state.CreateNew(Path.Combine(root, "project", "restart.rst"));

            var clone = (FileBasedRestartState)state.Clone();

            Assert.Equal(state.Path, clone.Path);
            // The clone shares the current Path but starts with no Paths of its own.
            Assert.Empty(clone.Paths);
        }
    }
}
