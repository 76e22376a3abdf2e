/*
 * Checks the store's metadata-driven helpers after it has opened against the sample service. These
 * are property allocation per creation mode, mapping a resource path to its OData kind, entity
 * type and set, the initial request queue, and stream request registration. Every failure case
 * asserts the bracketed code that starts the contract violation message rather than the message
 * text.
 */
using System.Linq;
using System.Threading.Tasks;
using SAP.Data.OData;
using Xunit;

namespace Tests
{
    /// <summary>Allocation, type and set look-ups, the request queue and stream requests.</summary>
    public class LookupTests : StoreTest
    {
        [Fact]
        public async Task AllocatePropertiesFollowsTheMode()
        {
            var store = await Open();
            // Allocates onto a fresh, empty entity of the given qualified type and returns the
            // property names in the order the store adds them.
            string[] Names(string type, PropertyCreationMode mode) =>
                store.AllocateProperties(new ODataEntity(type), mode).Properties.Select(p => p.Name).ToArray();

            Assert.Equal(new[] { "Id", "Name", "Address" }, Names("Sample.Customer", PropertyCreationMode.All));
            Assert.Equal(new[] { "Id" }, Names("Sample.Customer", PropertyCreationMode.KeysOnly));
            // NonNullableOnly still yields all three top-level names here. The filter also applies
            // inside the complex Address, which keeps only City.
            var customer = store.AllocateProperties(new ODataEntity("Sample.Customer"), PropertyCreationMode.NonNullableOnly);
            Assert.Equal(new[] { "Id", "Name", "Address" }, customer.Properties.Select(p => p.Name));
            Assert.Equal(new[] { "City" }, ((ODataPropertyMap)customer.Properties["Address"].Value).Select(p => p.Name));
            // NullableOnly on Order gives 14 names, and the key Id is left out.
            Assert.Equal(14, Names("Sample.Order", PropertyCreationMode.NullableOnly).Length);
            Assert.DoesNotContain("Id", Names("Sample.Order", PropertyCreationMode.NullableOnly));

            // Navigation properties are allocated by a separate call from AllocateProperties.
            var order = store.AllocateNavigationProperties(new ODataEntity("Sample.Order"));
            Assert.NotNull(order.GetNavigationProperty("Customer"));
            // A type name that the metadata lacks is rejected when properties are allocated.
            Assert.StartsWith("[-10158] ", Assert.Throws<ODataContractViolationException>(() => store.AllocateProperties(new ODataEntity("Sample.Nope"), PropertyCreationMode.All)).Message);
        }

        [Fact]
        public async Task DetermineTypesAndSetsOfPaths()
        {
            var store = await Open();

            Assert.Equal(ODataType.EntitySet, store.DetermineODataType("Customers", RequestMode.Read));
            Assert.Equal(ODataType.Entity, store.DetermineODataType("Orders(10)/Customer", RequestMode.Read));
            // The same set path maps to EntitySet for Read but to Entity for Create, because a
            // create produces a single new entity.
            Assert.Equal(ODataType.Entity, store.DetermineODataType("Customers", RequestMode.Create));
            // Address is a complex property, so the path names a property value rather than an
            // entity.
            Assert.Equal(ODataType.PropertyValue, store.DetermineODataType("Customers(1)/Address", RequestMode.Read));
            Assert.Equal(ODataType.MediaResource, store.DetermineODataType("Photos(1)/$value", RequestMode.Read));
            // DetermineEntityType returns the unqualified name, while AllocateProperties takes the
            // qualified "Sample.Order".
            Assert.Equal("Order", store.DetermineEntityType("Customers(1)/Orders"));
            // The navigation Customer is followed to the set it targets, not the set the path
            // starts with.
            Assert.Equal("Customers", store.DetermineEntitySet("Orders(10)/Customer"));

            Assert.StartsWith("[-10028] ", Assert.Throws<ODataContractViolationException>(() => store.DetermineEntitySet("Nope")).Message);
            // The path ends at a plain property, which has no entity type.
            Assert.StartsWith("[-10188] ", Assert.Throws<ODataContractViolationException>(() => store.DetermineEntityType("Customers(1)/Name")).Message);
        }

        [Fact]
        public async Task ANewStoreHasAnEmptyQueue()
        {
            Assert.True((await Open()).GetRequestQueueIsEmpty());
        }

        [Fact]
        public async Task StreamRequestsNeedAFreeNameAndAMediaPath()
        {
            var store = await Open();

            // Registration is keyed by name. A second registration with that name fails even with
            // a different path, an empty name fails, and a path into a non-media set fails. After
            // unregistering, the name is unknown, so a second unregister fails.
            store.RegisterStreamRequest("photos", "Photos");
            Assert.StartsWith("[-10227] ", Assert.Throws<ODataContractViolationException>(() => store.RegisterStreamRequest("photos", "Photos(1)")).Message);
            Assert.StartsWith("[-10229] ", Assert.Throws<ODataContractViolationException>(() => store.RegisterStreamRequest("", "Photos")).Message);
            Assert.StartsWith("[-10218] ", Assert.Throws<ODataContractViolationException>(() => store.RegisterStreamRequest("people", "Customers(1)")).Message);
            store.UnregisterStreamRequest("photos");
            Assert.StartsWith("[-10219] ", Assert.Throws<ODataContractViolationException>(() => store.UnregisterStreamRequest("photos")).Message);
        }
    }
}
