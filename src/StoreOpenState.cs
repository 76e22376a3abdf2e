namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// The state the store is currently in.
    /// </summary>
    public enum StoreOpenState
    {
        /// <summary>
        /// The store is currently opening.
        /// </summary>
        Opening,
        /// <summary>
        /// The store is currently initializing.
        /// </summary>
        Initializing,
        /// <summary>
        /// The store is currently populating with entities and properties.
        /// </summary>
        Populating,
        /// <summary>
        /// The store is currently downloading.
        /// </summary>
        Downloading,
        /// <summary>
        /// The store is currently open.
        /// </summary>
        Open, 
        /// <summary>
        /// The store is currently closed.
        /// </summary>
        Closed,
        /// <summary>
        /// The store is currently in the error state.
        /// </summary>
        Error,
        /// <summary>
        /// The store is open but has pending refreshes.
        /// </summary>
        PendingRefresh,
        /// <summary>
        /// The store is open but has pending flushes.
        /// </summary>
        PendingFlush
    }
}
