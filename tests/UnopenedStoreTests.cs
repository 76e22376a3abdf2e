/*
 * Checks store API calls that need no opened store and no server: defining-request arguments are
 * validated, a request on a store never opened faults, and functions are refused.
 */
using System.Threading.Tasks;
using SAP.Data.OData;
using SAP.Data.OData.Offline.Store;
using Xunit;

namespace Tests
{
    /// <summary>What the library does before any store is opened.</summary>
    public class UnopenedStoreTests
    {
        [Fact]
        public void AddDefiningRequestNeedsANameAndAUrl()
        {
            ODataOfflineStoreOptions options = new ODataOfflineStoreOptions();
            options.AddDefiningRequest("customers", "Customers", false);

            // An empty name with a null URL is rejected at once, and the message prints the null
            // URL as "null".
            var e = Assert.Throws<ODataContractViolationException>(() => options.AddDefiningRequest("", null, false));
            Assert.Equal("[-10134] An invalid defining request was provided. Request name: \"\". Request value: \"null\"", e.Message);
        }

        [Fact]
        public async Task ARequestOnAStoreNeverOpenedFails()
        {
            // Scheduling on an unopened store does not throw; the error surfaces only when
            // Response is awaited, leaving the execution Faulted.
            var execution = new ODataOfflineStore().ScheduleReadEntitySet("Customers");

            var e = await Assert.ThrowsAsync<ODataContractViolationException>(() => execution.Response);
            Assert.StartsWith("[-10058] ", e.Message);
            Assert.Equal(TaskStatus.Faulted, execution.Status);
        }

        [Fact]
        public void FunctionsAreNotSupported()
        {
            // Unlike a read, ScheduleFunction throws synchronously instead of returning a faulted
            // execution.
            var e = Assert.Throws<ODataContractViolationException>(() => new ODataOfflineStore().ScheduleFunction("Total()"));
            Assert.StartsWith("[-10146] ", e.Message);
        }
    }
}
