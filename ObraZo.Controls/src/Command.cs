namespace ObraZo.Controls
{
    /// <summary>
    /// An action of the user interface, such as a ribbon button.
    /// </summary>
    public interface ICommand
    {
        bool Enabled { get; }

        bool Checked { get; }

        void Execute(params object[] arguments);
    }

    public abstract class Command : ICommand
    {
        public abstract bool Enabled { get; }

        public virtual bool Checked
        {
            get { return false; }
        }

        public void Execute(params object[] arguments)
        {
            OnExecute(arguments);
        }

        protected abstract void OnExecute(params object[] arguments);
    }
}
