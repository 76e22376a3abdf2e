/*
 * Tests local writes on an open store without flushing. Each scheduled change answers at once with
 * an HTTP-style status: 201 for creates, 204 for updates, deletes and link changes, 412 when the
 * etag is stale and 404 when the entity is gone. Each result is then read back from the same
 * store. Invalid input comes back as an ODataError payload in the response rather than as a thrown
 * exception. The Order helper builds a minimal order holding only its key.
 */
using System;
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
    /// <summary>Changes to an open store, before any flush.</summary>
    public class WriteTests : StoreTest
    {
        /// <summary>
        /// Allocates only the key properties and sets Id, giving the smallest order that can be
        /// created or deep-inserted.
        /// </summary>
        private static ODataEntity Order(ODataOfflineStore store, int id)
        {
            var order = (ODataEntity)store.AllocateProperties(new ODataEntity("Sample.Order"), PropertyCreationMode.KeysOnly);
            order.Properties["Id"].Value = id;
            return order;
        }

        [Fact]
        public async Task EveryEdmTypeRoundTripsThroughACreate()
        {
            var store = await Open();
            // All allocates every declared property, and the loop assigns values by position, so
            // the array must follow Sample.Order's property order, with Id first (77 is read back
            // at Orders(77)).
            var order = (ODataEntity)store.AllocateProperties(new ODataEntity("Sample.Order"), PropertyCreationMode.All);
            // Fifteen values, including boundary values: byte 255, sbyte -128, long.MaxValue,
            // decimal.MaxValue, a UTC DateTime with milliseconds, a negative offset and a negative
            // TimeSpan.
            object[] values =
            {
                77, false, (byte)255, (sbyte)-128, (short)-2, long.MaxValue, 0.1f, Math.PI, 79228162514264337593543950335m, "it's",
                Guid.NewGuid(), new DateTime(2025, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc), new DateTimeOffset(2025, 6, 7, 8, 9, 10, 11, TimeSpan.FromHours(-7)),
                new byte[] { 0, 10, 255 }, -new TimeSpan(1, 2, 3, 4, 5)
            };
            var names = order.Properties.Select(p => p.Name).ToArray();
            for (int i = 0; i < values.Length; i++)
                order.Properties[names[i]].Value = values[i];

            var created = await Execute(store.ScheduleCreateEntity(order, "Orders"));
            Assert.Equal("201", Code(created));
            var back = await Read<ODataEntity>(store, "Orders(77)");
            for (int i = 0; i < values.Length; i++)
                Assert.Equal(values[i], back.Properties[names[i]].Value);
            Assert.Equal("yes", back.GetAnnotation(OFFLINE, "islocal"));
            // The last value, -(1 day 2 h 3 min 4 s 5 ms), is read back raw from DeliveryWindow as
            // -P0Y0M1DT2H3M4.005S: days in D, time after T, and 4 s plus 5 ms written as 4.005S.
            Assert.Equal("-P0Y0M1DT2H3M4.005S", (await Read<ODataRawValue>(store, "Orders(77)/DeliveryWindow/$value")).Value);

            var wrong = Order(store, 78);
            // Id is declared Int32, so a long 78L is refused and the error arrives as the response
            // payload.
            wrong.Properties["Id"].Value = 78L;
            var error = (ODataError)(await Execute(store.ScheduleCreateEntity(wrong, "Orders"))).Payload;
            Assert.Equal("[-10069] An invalid value type for property \"Id\" was provided. A \"Int32\" was expected.", error.Message);
        }

        [Fact]
        public async Task ACreateInsertsDeepAndBindsLinks()
        {
            var store = await Open();
            var customer = (ODataEntity)store.AllocateProperties(new ODataEntity("Sample.Customer"), PropertyCreationMode.All);
            customer.Properties["Id"].Value = 9;
            customer.Properties["Name"].Value = "Barbara Liskov";
            ((ODataPropertyMap)customer.Properties["Address"].Value)["City"].Value = "Boston";
            // Deep insert: order 90 is created inside the customer's Orders navigation property in
            // the same request.
            customer.SetNavigationProperty("Orders", new ODataNavigationProperty(false, NavigationPropertyType.Single, Order(store, 90)));
            Assert.Equal("201", Code(await Execute(store.ScheduleCreateEntity(customer, "Customers"))));

            var order = Order(store, 91);
            // Order 91 binds to the new customer by path, and is not nested in it.
            order.SetNavigationProperty("Customer", new ODataNavigationProperty(false, NavigationPropertyType.Association, "Customers(9)"));
            Assert.Equal("201", Code(await Execute(store.ScheduleCreateEntity(order, "Orders"))));

            var orders = await Read<ODataEntitySet>(store, "Customers(9)/Orders");
            // The deep-inserted order comes first, then the bound one; only the deep-inserted one
            // is annotated fromlocalrelationship.
            Assert.Equal(new[] { "Orders(90)", "Orders(91)" }, orders.Select(o => o.ResourcePath));
            Assert.Equal("yes", ((ODataEntity)orders[0]).GetAnnotation(OFFLINE, "fromlocalrelationship"));
            Assert.Equal("Customers(9)", (await Read<ODataLink>(store, "Orders(90)/$links/Customer")).ResourcePath);
        }

        [Fact]
        public async Task UpdatePatchAndDeleteCheckTheEtag()
        {
            var store = await Open();
            var customer = await Read<ODataEntity>(store, "Customers(1)");
            customer.Properties["Name"].Value = "Ada King";
            var updated = await Execute(store.ScheduleUpdateEntity(customer));
            Assert.Equal("204", Code(updated));

            // customer.Etag is the one read before the update at the previous step, so a patch
            // carrying it no longer matches and gets 412.
            var stale = new ODataRequestParametersSingle("Customers(1)", RequestMode.Patch, customer) { Etag = customer.Etag };
            Assert.Equal("412", Code(await Execute(store.ScheduleRequest(stale))));

            // The patch carries only Name, so the Address read back later keeps its London city.
            var patch = new ODataEntity("Sample.Customer");
            patch.Properties.Set(new ODataProperty("Name", "Countess of Lovelace"));
            patch.SetResourcePath("Customers(1)", "Customers(1)");
            Assert.Equal("204", Code(await Execute(store.SchedulePatchEntity(patch))));
            var patched = await Read<ODataEntity>(store, "Customers(1)");
            Assert.Equal("Countess of Lovelace", patched.Properties["Name"].Value);
            Assert.Equal("London", ((ODataPropertyMap)patched.Properties["Address"].Value)["City"].Value);
            // The successful patch changed the etag again, so it differs from the one the update
            // returned.
            Assert.NotEqual(updated.Headers["http.etag"].Single(), patched.Etag);

            // Deleting with the stale entity fails with 412; deleting with the freshly read one
            // succeeds.
            Assert.Equal("412", Code(await Execute(store.ScheduleDeleteEntity(customer))));
            Assert.Equal("204", Code(await Execute(store.ScheduleDeleteEntity(patched))));
            Assert.Equal("404", Code(await Execute(store.ScheduleReadEntity("Customers(1)"))));
            // With Customers(1) deleted, reading Orders(10)'s Customer link answers 204.
            Assert.Equal("204", Code(await Execute(store.ScheduleReadPropertyLink("Orders(10)/$links/Customer"))));
        }

        [Fact]
        public async Task CreateReplaceAndDeleteLinks()
        {
            var store = await Open();
            // Reads a link collection and returns its target paths in order, so results compare as
            // arrays.
            async Task<string[]> Links(string path) => (await Read<ODataLinkList>(store, path)).Select(l => l.ResourcePath).ToArray();

            // Creating a link from Customers(3) to Orders(13) also shows up from the other end, on
            // Orders(13)/$links/Customer, marked islocal.
            var created = new ODataRequestParametersSingle("Customers(3)/$links/Orders", RequestMode.Create, new ODataLink("Orders(13)"));
            Assert.Equal("204", Code(await Execute(store.ScheduleRequest(created))));
            var link = await Read<ODataLink>(store, "Orders(13)/$links/Customer");
            Assert.Equal("Customers(3)", link.ResourcePath);
            Assert.Equal("yes", link.GetAnnotation(OFFLINE, "islocal"));

            // An Update on the single-valued Customer link replaces it: Orders(10) leaves
            // Customers(1) and is listed after Orders(12) under Customers(2).
            var replaced = new ODataRequestParametersSingle("Orders(10)/$links/Customer", RequestMode.Update, new ODataLink("Customers(2)"));
            Assert.Equal("204", Code(await Execute(store.ScheduleRequest(replaced))));
            Assert.Equal(new[] { "Orders(11)" }, await Links("Customers(1)/$links/Orders"));
            Assert.Equal(new[] { "Orders(12)", "Orders(10)" }, await Links("Customers(2)/$links/Orders"));

            // A link is deleted by naming its target key in the path, and the other end then reads
            // back 204.
            Assert.Equal("204", Code(await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Customers(2)/$links/Orders(12)", RequestMode.Delete)))));
            Assert.Equal(new[] { "Orders(10)" }, await Links("Customers(2)/$links/Orders"));
            Assert.Equal("204", Code(await Execute(store.ScheduleReadPropertyLink("Orders(12)/$links/Customer"))));
        }

        [Fact]
        public async Task CreateReplaceAndReadAMediaEntity()
        {
            var store = await Open();
            var upload = new ODataUploadMediaResource(new MemoryStream(Encoding.UTF8.GetBytes("first")), "text/plain");
            // Creating from a media upload yields a new entity, here Photos(3); its read and edit
            // links are both its $value address on the local server port.
            var created = await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Photos", RequestMode.Create, upload)));
            var photo = (ODataEntity)created.Payload;
            Assert.Equal("Photos(3)", photo.ResourcePath);
            Assert.Equal(new Uri("http://127.0.0.1:" + Port + "/Photos(3)/$value"), photo.MediaReadLink);
            Assert.Equal(photo.MediaReadLink, photo.MediaEditLink);
            Assert.Equal("text/plain", photo.MediaContentType);
            Assert.Equal(photo.Etag, photo.MediaEtag);

            // 5000 bytes cycling 0 to 255 through the byte cast (i = 300 gives 44); the update on
            // $value replaces both the content and its content type.
            byte[] bytes = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            upload = new ODataUploadMediaResource(new MemoryStream(bytes), "application/octet-stream");
            Assert.Equal("204", Code(await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Photos(3)/$value", RequestMode.Update, upload)))));
            var media = await store.ScheduleReadMediaResource(photo.MediaReadLink).Response;
            MemoryStream read = new MemoryStream();
            media.Stream.CopyTo(read);
            Assert.Equal(bytes, read.ToArray());
            Assert.Equal("application/octet-stream", media.ContentType);
            Assert.Equal(5000, media.ContentLength);

            // A media upload with a null content type is refused, and the error arrives as the
            // response payload.
            upload = new ODataUploadMediaResource(new MemoryStream(bytes), null);
            var error = (ODataError)(await Execute(store.ScheduleRequest(new ODataRequestParametersSingle("Photos", RequestMode.Create, upload)))).Payload;
            Assert.StartsWith("[-10223] ", error.Message);
        }

        [Fact]
        public async Task ABatchAnswersEachOperationAndChangeSet()
        {
            var store = await Open();
            // The create and the delete go in one change set; the batch puts a plain read before
            // it.
            var changeSet = new ODataRequestChangeSet
            {
                new ODataRequestParametersSingle("Orders", RequestMode.Create, Order(store, 100)),
                new ODataRequestParametersSingle("Orders(13)", RequestMode.Delete)
            };
            var batch = new ODataRequestParametersBatch { new ODataRequestParametersSingle("Customers(3)", RequestMode.Read), changeSet };

            // The batch answers 202 with one response per top-level part; the change set response
            // nests its own responses in the same order.
            var response = (ODataResponseBatch)await store.ScheduleRequest(batch).Response;
            Assert.Equal("202", Code(response));
            Assert.Equal("Alan Turing", ((ODataEntity)((IODataResponseSingle)response.Responses[0]).Payload).Properties["Name"].Value);
            Assert.Equal(new[] { "201", "204" }, ((ODataResponseChangeSet)response.Responses[1]).Responses.Select(Code));

            // A delete placed directly in a batch, outside any change set, makes the whole batch
            // answer 400.
            var outside = new ODataRequestParametersBatch { new ODataRequestParametersSingle("Orders(100)", RequestMode.Delete) };
            var failed = await Execute(store.ScheduleRequest(outside));
            Assert.Equal("400", Code(failed));
            Assert.StartsWith("[-10168] ", ((ODataError)failed.Payload).Message);
        }
    }
}
