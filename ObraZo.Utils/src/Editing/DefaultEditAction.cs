namespace ObraZo.Utils.Editing
{
    /// <summary>
    /// An edit known by its name only.
    /// </summary>
    public class DefaultEditAction : IEditAction
    {
        public DefaultEditAction(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
