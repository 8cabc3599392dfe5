namespace ObraZo.Controls
{
    /// <summary>
    /// Declare sortorder
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Sortorder ascending
        /// </summary>
        Ascending,
        /// <summary>
        /// Sortorder descending
        /// </summary>
        Descending,
        /// <summary>
        /// No sortorder
        /// </summary>
        None
    }
}
