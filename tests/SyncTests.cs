/*
 * Tests the offline store's sync with its server: changes queued locally are flushed, then checked
 * from a second store opened with Options("other"). Changes made and flushed by that second store
 * are in turn pulled into the first by refresh. The Change helper reads one entity, sets one
 * property and queues an update whose local answer is 204. Flush and refresh are async calls that
 * throw when the server cannot be reached. After such a failure the local data and the queue are
 * left as they were.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SAP.Data.OData;
using SAP.Data.OData.Offline.Store;
using SAP.Data.OData.Store;
using Xunit;

namespace Tests
{
    /// <summary>Flush and refresh against the server.</summary>
    public class SyncTests : StoreTest
    {
        /// <summary>
        /// Reads the entity at path from this store, overwrites one property and schedules an
        /// update, asserting the local 204; the server is not involved until a flush.
        /// </summary>
        private async Task Change(ODataOfflineStore store, string path, string property, object value)
        {
            var entity = await Read<ODataEntity>(store, path);
            entity.Properties[property].Value = value;
            Assert.Equal("204", Code(await Execute(store.ScheduleUpdateEntity(entity))));
        }

        [Fact]
        public async Task FlushSendsTheQueueToTheServer()
        {
            var store = await Open();
            // KeysOnly allocates only the key properties, so just Id is set; the Customer
            // association binds to Customers(3) by path without loading that customer.
            var order = (ODataEntity)store.AllocateProperties(new ODataEntity("Sample.Order"), PropertyCreationMode.KeysOnly);
            order.Properties["Id"].Value = 77;
            order.SetNavigationProperty("Customer", new ODataNavigationProperty(false, NavigationPropertyType.Association, "Customers(3)"));
            await Execute(store.ScheduleCreateEntity(order, "Orders"));
            // The create has only been queued; nothing has reached the server yet.
            Assert.False(store.GetRequestQueueIsEmpty());
            await Change(store, "Customers(1)", "Name", "Ada King");
            await Execute(store.ScheduleDeleteEntity(await Read<ODataEntity>(store, "Orders(11)")));
            await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Customers(2)/$links/Orders", RequestMode.Create, new ODataLink("Orders(13)"))));
            var upload = new ODataUploadMediaResource(new MemoryStream(Encoding.UTF8.GetBytes("new photo")), "text/plain");
            await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Photos", RequestMode.Create, upload)));

            // One flush sends all five queued requests in turn: create, update, delete, link
            // creation and media upload.
            await store.ScheduleFlushQueuedRequestsAsync();
            Assert.True(store.GetRequestQueueIsEmpty());
            // After the flush the created order no longer carries the islocal annotation.
            Assert.Null((await Read<ODataEntity>(store, "Orders(77)")).GetAnnotation(OFFLINE, "islocal"));

            // The second store sees only what reached the server, so each assertion below checks
            // one of the flushed requests.
            var other = await Open(Options("other", streams: true));
            Assert.Equal("Customers(3)", (await Read<ODataLink>(other, "Orders(77)/$links/Customer")).ResourcePath);
            Assert.Equal("Ada King", (await Read<ODataEntity>(other, "Customers(1)")).Properties["Name"].Value);
            Assert.Equal("404", Code(await Execute(other.ScheduleReadEntity("Orders(11)"))));
            // The link created on Customers(2) comes after its existing Orders(12).
            Assert.Equal(new[] { "Orders(12)", "Orders(13)" }, (await Read<ODataLinkList>(other, "Customers(2)/$links/Orders")).Select(l => l.ResourcePath));
            // Photos(3) is the key the server gave the uploaded photo; the store opened with
            // streams: true reports its media as offline.
            var photo = await Read<ODataEntity>(other, "Photos(3)");
            Assert.Equal("true", photo.GetAnnotation(OFFLINE, "mediaIsOffline"));
            var media = await other.ScheduleReadMediaResource(photo.MediaReadLink).Response;
            Assert.Equal("new photo", new StreamReader(media.Stream).ReadToEnd());
        }

        [Fact]
        public async Task ARejectedRequestReachesTheDelegate()
        {
            var store = await Open();
            // Collects every request error the store reports while flushing, in the order
            // reported.
            var failures = new List<(IODataRequestExecution Execution, ODataException Exception)>();
            store.RequestErrorDelegate = (s, execution, exception) => failures.Add((execution, exception));
            var update = await Read<ODataEntity>(store, "Orders(13)");
            update.Properties["Note"].Value = "too late";
            // CustomTag marks the update so the failure at index 0 can be matched back to it.
            await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Orders(13)", RequestMode.Update, update) { CustomTag = "late" }));
            await Execute(store.ScheduleDeleteEntity(await Read<ODataEntity>(store, "Orders(12)")));

            // The second store deletes both orders and flushes first, so both of the first store's
            // queued requests now target missing entities.
            var other = await Open(Options("other"));
            await Execute(other.ScheduleDeleteEntity(await Read<ODataEntity>(other, "Orders(13)")));
            await Execute(other.ScheduleDeleteEntity(await Read<ODataEntity>(other, "Orders(12)")));
            await other.ScheduleFlushQueuedRequestsAsync();
            await store.ScheduleFlushQueuedRequestsAsync();

            // Two failures: the tagged update of Orders(13) and the delete of Orders(12).
            Assert.Equal(2, failures.Count);
            Assert.Equal("late", failures[0].Execution.RequestParameters.CustomTag);
            Assert.Equal("404", Code(await failures[0].Execution.Response));
            Assert.Equal("[-10197] A request failed against the backend OData producer - code: \"NotFound\", error: \"Orders(13) does not exist.\", inner error: \"\"",
                failures[0].Exception.Message);
            // The failed update leaves Orders(13) marked inErrorState, and the failed delete
            // leaves Orders(12) still readable, marked isDeleteError.
            Assert.Equal("yes", (await Read<ODataEntity>(store, "Orders(13)")).GetAnnotation(OFFLINE, "inErrorState"));
            Assert.Equal("yes", (await Read<ODataEntity>(store, "Orders(12)")).GetAnnotation(OFFLINE, "isDeleteError"));
            // The queue ends empty even though both requests failed.
            Assert.True(store.GetRequestQueueIsEmpty());
        }

        [Fact]
        public async Task RefreshBringsTheServersChanges()
        {
            var store = await Open();
            // Registers the stream request "harbour" for Photos(1); its media is not marked
            // offline until a refresh runs.
            store.RegisterStreamRequest("harbour", "Photos(1)");
            Assert.Null((await Read<ODataEntity>(store, "Photos(1)")).GetAnnotation(OFFLINE, "mediaIsOffline"));
            var other = await Open(Options("other"));
            await Change(other, "Orders(10)", "Note", "handle with care");
            await Change(other, "Customers(3)", "Name", "A. M. Turing");
            await other.ScheduleFlushQueuedRequestsAsync();

            // Refreshing only the "orders" defining request brings the new note for Orders(10) but
            // leaves Customers(3) at its old name; the full refresh at the next step brings it.
            await store.ScheduleRefreshAsync("orders");
            Assert.Equal("handle with care", (await Read<ODataEntity>(store, "Orders(10)")).Properties["Note"].Value);
            Assert.Equal("Alan Turing", (await Read<ODataEntity>(store, "Customers(3)")).Properties["Name"].Value);
            await store.ScheduleRefreshAsync();
            Assert.Equal("A. M. Turing", (await Read<ODataEntity>(store, "Customers(3)")).Properties["Name"].Value);
            // Only Photos(1) was registered, so Photos(2) stays without the mediaIsOffline
            // annotation.
            Assert.Equal("true", (await Read<ODataEntity>(store, "Photos(1)")).GetAnnotation(OFFLINE, "mediaIsOffline"));
            Assert.Null((await Read<ODataEntity>(store, "Photos(2)")).GetAnnotation(OFFLINE, "mediaIsOffline"));

            // Refreshing a defining request name that the store does not have throws instead of
            // returning.
            var e = await Assert.ThrowsAsync<ODataContractViolationException>(() => store.ScheduleRefreshAsync("nope"));
            Assert.StartsWith("[-10133] ", e.Message);
        }

        [Fact]
        public async Task AnUnreachableServerKeepsTheQueue()
        {
            var store = await Open();
            await Change(store, "Customers(3)", "Name", "A. M. Turing");
            // With the server stopped, flush and refresh both throw a network exception, while the
            // queued update and its local value survive.
            Server.Stop();

            await Assert.ThrowsAsync<ODataNetworkException>(() => store.ScheduleFlushQueuedRequestsAsync());
            await Assert.ThrowsAsync<ODataNetworkException>(() => store.ScheduleRefreshAsync());
            Assert.False(store.GetRequestQueueIsEmpty());
            Assert.Equal("A. M. Turing", (await Read<ODataEntity>(store, "Customers(3)")).Properties["Name"].Value);

            // After a restart the same queue flushes and empties, so nothing was lost by the
            // failed attempts.
            StartServer();
            await store.ScheduleFlushQueuedRequestsAsync();
            Assert.True(store.GetRequestQueueIsEmpty());
        }
    }
}
