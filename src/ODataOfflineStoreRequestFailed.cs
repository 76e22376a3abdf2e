namespace SAP.Data.OData.Offline.Store
{
    using SAP.Data.OData.Store;

    /// <summary>
    /// Delegate for the <i>onRequestFailed</i> event.
    /// </summary>
    /// <param name="store">The <see cref="ODataOfflineStore"/> that contains the request that failed.</param>
    /// <param name="reqExec">The request that failed.</param>
    /// <param name="exception">The exception that describes why the request failed.</param>
    public delegate void ODataOfflineStoreRequestFailed(ODataOfflineStore store, IODataRequestExecution reqExec, ODataException exception);
}
