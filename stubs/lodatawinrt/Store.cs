// Stand-in for the offline engine (lodatawinrt): the library switch and the offline store.
using System;
using System.Threading.Tasks;

namespace lodatawinrt
{
    public static class Manager
    {
        public static void Init() { throw new NotImplementedException(); }
        public static void Fini() { throw new NotImplementedException(); }
        public static string LibraryVersion() { throw new NotImplementedException(); }
        public static Store CreateStore() { throw new NotImplementedException(); }
        public static void DropStore(StoreInfo storeInfo, Error error) { throw new NotImplementedException(); }
    }

    public class Store
    {
        public Task OpenAsync(StoreInfo storeInfo, string streamParms, Error error, RequestFailureContext failureContext) { throw new NotImplementedException(); }
        public void Close(Error error) { throw new NotImplementedException(); }
        public Response ExecuteRequest(RequestSingle request) { throw new NotImplementedException(); }
        public ResponseBatch ExecuteRequest(RequestBatch request) { throw new NotImplementedException(); }
        public string GetServiceRoot() { throw new NotImplementedException(); }
        public Edm GetEdm() { throw new NotImplementedException(); }
        public EntityType GetEntityTypeByName(string name, Error error) { throw new NotImplementedException(); }
        public PayloadType PayloadTypeFromURL(string url, Method method, Error error) { throw new NotImplementedException(); }
        public EntitySet EntitySetFromURL(string url, Error error) { throw new NotImplementedException(); }
        public bool GetRequestQueueIsEmpty(Error error) { throw new NotImplementedException(); }
        public void RegisterStreamRequest(string name, string path, Error error) { throw new NotImplementedException(); }
        public void UnregisterStreamRequest(string name, Error error) { throw new NotImplementedException(); }
        public Task RefreshAsync(string subset, string streamParms, Error error) { throw new NotImplementedException(); }
        public void FlushQueuedRequests(string streamParms, Error error) { throw new NotImplementedException(); }
        public StreamWriter CreateStreamWriter(RequestSingle request, Error error) { throw new NotImplementedException(); }
    }
}
