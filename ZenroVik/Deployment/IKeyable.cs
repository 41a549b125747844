namespace ZenroVik.Deployment
{
    /// <summary>
    /// An item that a manager collection stores and finds by its key.
    /// </summary>
    public interface IKeyable
    {
        /// <summary>
        /// Key to retrieve the item; unique within one collection.
        /// </summary>
        string Key { get; }
    }
}
