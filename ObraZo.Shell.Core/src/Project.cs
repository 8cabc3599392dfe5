namespace ObraZo.Shell.Core
{
    /// <summary>
    /// The user's project: a tree of folders, models and data items under RootFolder.
    /// </summary>
    public class Project
    {
        public Project() : this("Project")
        {
        }

        public Project(string name)
        {
            Name = name;
            RootFolder = new Folder(name);
        }

        public string Name { get; set; }

        public Folder RootFolder { get; set; }
    }
}
