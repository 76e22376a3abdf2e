/*
 * Base fixture that gives each test an in-process sync server on a free loopback port and a
 * temporary folder of its own. The server loads the sample metadata and data files placed beside
 * the test binaries. xUnit makes a new instance for each test, so Dispose stops that server and
 * deletes that folder after every test, and tests in the assembly run one at a time. Options and
 * Open build and open a store pointed at the server. Execute, Read and Code unwrap the scheduled
 * request's response.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SAP.Data.OData;
using SAP.Data.OData.Offline.Store;
using SAP.Data.OData.Store;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test gets the sample sync server on a free loopback port, in process, and a folder of
    /// its own for stores.
    /// </summary>
    public abstract class StoreTest : IDisposable
    {
        protected const string OFFLINE = "com.sap.vocabularies.Offline.v1";
        protected readonly int Port;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "store-tests-" + Guid.NewGuid().ToString("N"));
        protected SyncServer.SyncServer Server;

        protected StoreTest()
        {
            // Binding to port 0 makes the OS choose a free port. The port is read back and the
            // listener is released so the server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // StartServer is separate so that tests can stop the server and start it again on the
            // same Port.
            StartServer();
            Directory.CreateDirectory(Folder);
            ODataOfflineStore.GlobalInit();
        }

        protected void StartServer()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "sample");
            Server = new SyncServer.SyncServer(Port, Path.Combine(sample, "metadata.xml"), Path.Combine(sample, "data.json"));
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// The streams flag applies only to the photos defining request, and pageSize is passed
        /// through unchanged.
        /// </summary>
        protected ODataOfflineStoreOptions Options(string name = "store", int pageSize = -1, bool streams = false)
        {
            ODataOfflineStoreOptions options = new ODataOfflineStoreOptions
            {
                Host = "127.0.0.1", Port = Port, ServiceRoot = "http://127.0.0.1:" + Port + "/", StorePath = Folder,
                StoreName = name, ConversationManager = new SAP.Net.Http.HttpClient(), PageSize = pageSize
            };
            options.AddDefiningRequest("customers", "Customers", false);
            options.AddDefiningRequest("orders", "Orders", false);
            options.AddDefiningRequest("photos", "Photos", streams);
            return options;
        }

        protected async Task<ODataOfflineStore> Open(ODataOfflineStoreOptions options = null)
        {
            ODataOfflineStore store = new ODataOfflineStore();
            // A null argument falls back to the default options.
            await store.OpenAsync(options ?? Options());
            return store;
        }

        protected static async Task<IODataResponseSingle> Execute(IODataRequestExecution execution)
        {
            return (IODataResponseSingle)await execution.Response;
        }

        protected static async Task<T> Read<T>(ODataOfflineStore store, string path) where T : IODataPayload
        {
            // Always schedules an entity-set read whatever T is. If the payload is of another
            // kind, the cast to T throws InvalidCastException.
            return (T)(await Execute(store.ScheduleReadEntitySet(path))).Payload;
        }

        protected static string Code(IODataResponse response)
        {
            // The status header may hold several values, so they are joined by commas. A single
            // status therefore compares as plain text such as "200".
            return string.Join(",", response.Headers["http.code"]);
        }
    }
}
