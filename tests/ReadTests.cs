/*
 * Reads the store filled by the sample service and checks each payload's shape and values. It
 * covers paging with inline count and expand, the mapping from Edm types to .NET values, raw
 * values and counts, navigation properties and links, metadata, and errors. Every read goes
 * through StoreTest.Read, which schedules an entity-set read for any path, so the path alone
 * decides which payload comes back. Failed reads are checked through the response status header
 * and an ODataError payload, not through exceptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SAP.Data.OData;
using SAP.Data.OData.Metadata;
using Xunit;

namespace Tests
{
    /// <summary>Reads of a store that the sample service filled.</summary>
    public class ReadTests : StoreTest
    {
        [Fact]
        public async Task ReadSetsAndEntitiesWithExpandCountAndPaging()
        {
            // With a page size of 2, the three customers split into a page of two and a page of
            // one. InlineCount still reports the full total of 3.
            var store = await Open(Options(pageSize: 2));

            var page = await Read<ODataEntitySet>(store, "Customers?$expand=Orders&$inlinecount=allpages");
            Assert.Equal(3, page.InlineCount);
            Assert.Equal("Customers", page.Name);
            Assert.Equal(new[] { "Customers(1)", "Customers(2)" }, page.Select(c => c.ResourcePath));
            // An expanded navigation carries its target inline as NavigationContent. Its
            // association path uses the $links form of the URL.
            var expanded = (ODataNavigationProperty)page[0].GetNavigationProperty("Orders");
            Assert.True(expanded.IsExpanded);
            Assert.Equal(NavigationPropertyType.Collection, expanded.NavigationType);
            Assert.Equal("Customers(1)/$links/Orders", expanded.AssociationResourcePath);
            var orders = (ODataEntitySet)expanded.NavigationContent;
            Assert.Equal(new[] { "Orders(10)", "Orders(11)" }, orders.Select(o => o.ResourcePath));
            // NextLink is read through the same helper. The last page has no NextLink, and a
            // customer without orders expands to an empty set, not null.
            var rest = await Read<ODataEntitySet>(store, page.NextLink);
            Assert.Equal(new[] { "Customers(3)" }, rest.Select(c => c.ResourcePath));
            Assert.Null(rest.NextLink);
            Assert.Empty((ODataEntitySet)rest[0].GetNavigationProperty("Orders").NavigationContent);

            var order = await Read<ODataEntity>(store, "Orders(11)?$expand=Customer");
            Assert.Equal("Customers(1)", ((IODataEntity)order.GetNavigationProperty("Customer").NavigationContent).ResourcePath);
            Assert.Equal("o11", order.Etag);
        }

        [Fact]
        public async Task EveryEdmTypeReadsBackWithItsDotNetType()
        {
            var store = await Open();
            var order = await Read<ODataEntity>(store, "Orders(10)");
            // expected and names are parallel arrays paired by index. Assert.Equal on object
            // compares the boxed runtime types, so a value read back as the wrong numeric width
            // fails even if it is numerically equal.
            object[] expected =
            {
                10, true, (byte)200, (sbyte)-5, (short)3, 9007199254740993L, 1.5f, 12345.678901, 19.99m, "fragile",
                Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e"), new DateTime(2024, 3, 1, 9, 30, 0, DateTimeKind.Utc),
                new DateTimeOffset(2024, 3, 2, 10, 15, 0, 250, TimeSpan.FromHours(2)), new byte[] { 1, 2, 3, 4 }, new TimeSpan(9, 30, 0)
            };
            string[] names = { "Id", "Shipped", "Priority", "Rating", "Quantity", "Serial", "Weight", "Distance", "Price", "Note",
                "Tracking", "OrderDate", "ShippedAt", "Signature", "DeliveryWindow" };
            for (int i = 0; i < names.Length; i++)
                Assert.Equal(expected[i], order.Properties[names[i]].Value);
            // DateTime equality ignores Kind, so the UTC kind is asserted on its own.
            Assert.Equal(DateTimeKind.Utc, ((DateTime)order.Properties["OrderDate"].Value).Kind);
            Assert.Null((await Read<ODataEntity>(store, "Orders(11)")).Properties["Note"].Value);
        }

        [Fact]
        public async Task ReadPropertiesValuesAndCounts()
        {
            var store = await Open();

            // A duration property reads back as a TimeSpan with millisecond precision. Here that
            // is 50 minutes 11.387 seconds, and for Orders(11) it is 1 day 2 hours 0.5 seconds.
            Assert.Equal(new TimeSpan(0, 0, 50, 11, 387), (await Read<ODataProperty>(store, "Orders(12)/DeliveryWindow")).Value);
            Assert.Equal(new TimeSpan(1, 2, 0, 0, 500), (await Read<ODataProperty>(store, "Orders(11)/DeliveryWindow")).Value);
            var address = (ODataPropertyMap)(await Read<ODataProperty>(store, "Customers(2)/Address")).Value;
            Assert.Equal("Arlington", address["City"].Value);
            Assert.Null(address["Street"].Value);
            // A $value read returns raw text. The decimal keeps both fraction digits as "120.50",
            // binary comes back in the X'..' literal form, and $count comes back as a string.
            Assert.Equal("120.50", (await Read<ODataRawValue>(store, "Orders(12)/Price/$value")).Value);
            Assert.Equal("X'FF'", (await Read<ODataRawValue>(store, "Orders(12)/Signature/$value")).Value);
            Assert.Equal("4", (await Read<ODataRawValue>(store, "Orders/$count")).Value);
            // A leading slash is accepted, and the count is scoped to the navigation.
            Assert.Equal("2", (await Read<ODataRawValue>(store, "/Customers(1)/Orders/$count")).Value);
        }

        [Fact]
        public async Task ReadNavigationPropertiesAndLinks()
        {
            var store = await Open();

            var orders = await Read<ODataEntitySet>(store, "Customers(1)/Orders");
            Assert.Equal(new[] { "Orders(10)", "Orders(11)" }, orders.Select(o => o.ResourcePath));
            // An absolute URL under the service root resolves the same as a relative path.
            var customer = await Read<ODataEntity>(store, "http://127.0.0.1:" + Port + "/Orders(12)/Customer");
            Assert.Equal("Grace Hopper", customer.Properties["Name"].Value);
            // A navigation that is not expanded is an Association whose content is the target path
            // string, not entities.
            var association = (ODataNavigationProperty)customer.GetNavigationProperty("Orders");
            Assert.Equal(NavigationPropertyType.Association, association.NavigationType);
            Assert.Equal("Customers(2)/Orders", association.NavigationContent);
            var links = await Read<ODataLinkList>(store, "Customers(1)/$links/Orders");
            Assert.Equal(new[] { "Orders(10)", "Orders(11)" }, links.Select(l => l.ResourcePath));
            Assert.Equal("Customers(2)", (await Read<ODataLink>(store, "Orders(12)/$links/Customer")).ResourcePath);
            // When the link is empty, the response has status 204 and no payload instead of an
            // error.
            var none = await Execute(store.ScheduleReadPropertyLink("Orders(13)/Customer"));
            Assert.Null(none.Payload);
            Assert.Equal("204", Code(none));
        }

        [Fact]
        public async Task ReadMetadataAndServiceDocument()
        {
            var store = await Open();

            var metadata = await Read<IODataMetadata>(store, "$metadata");
            Assert.Equal("Edmx", metadata.ToXml().Name.LocalName);
            // Reading the service root returns the very metadata object the store holds (reference
            // equality).
            Assert.Same(store.Metadata, await Read<IODataMetadata>(store, "/"));
        }

        [Fact]
        public async Task AReadOfAnUnknownSetOrKeyAnswersAnError()
        {
            var store = await Open();

            // Unknown sets are reported with status 400 and the same code that DetermineEntitySet
            // throws for them.
            var response = await Execute(store.ScheduleReadEntitySet("Nope"));
            Assert.Equal("400", Code(response));
            Assert.Equal("-10028", ((ODataError)response.Payload).Code);
            response = await Execute(store.ScheduleReadEntity("Customers(99)"));
            Assert.Equal("404", Code(response));
            Assert.StartsWith("[-10198] ", ((ODataError)response.Payload).Message);
            // A key of the wrong type gives its own code, distinct from the 404 for a missing key.
            response = await Execute(store.ScheduleReadEntity("Customers('x')"));
            Assert.Equal("-10034", ((ODataError)response.Payload).Code);
        }
    }
}
