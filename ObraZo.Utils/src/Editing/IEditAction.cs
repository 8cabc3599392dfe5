namespace ObraZo.Utils.Editing
{
    /// <summary>
    /// A named edit of an object, made of the changes done between BeginEdit and EndEdit.
    /// </summary>
    public interface IEditAction
    {
        string Name { get; }
    }
}
