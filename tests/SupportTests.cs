/*
 * Checks store behaviour around its connection and supportability. It covers refresh after the
 * server restarts, refresh while the server is down, refresh without a conversation manager, the
 * option log written to standard error with secrets masked, and end-to-end trace records. Server
 * restarts use StoreTest's fixed Port, so the open store keeps pointing at the new server.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SAP.Data.OData;
using SAP.Data.OData.Offline.Store;
using SAP.Supportability;
using Xunit;

namespace Tests
{
    /// <summary>Re-authentication, logging and end-to-end tracing.</summary>
    public class SupportTests : StoreTest
    {
        [Fact]
        public async Task ANetworkFailureIsRetriedOnceWithNewAuthentication()
        {
            var store = await Open();
            Server.Stop();
            StartServer();
            // A refresh against the restarted server on the same port succeeds.
            await store.ScheduleRefreshAsync();

            Server.Stop();
            await Assert.ThrowsAsync<ODataNetworkException>(() => store.ScheduleRefreshAsync());

            StartServer();
            store.CloseStore();
            var options = Options();
            // A store opened without a conversation manager still opens. Its refresh then fails
            // with a network exception carrying its own code.
            options.ConversationManager = null;
            store = await Open(options);
            var e = await Assert.ThrowsAsync<ODataNetworkException>(() => store.ScheduleRefreshAsync());
            Assert.StartsWith("[-10207] ", e.Message);
        }

        [Fact]
        public async Task OpenLogsTheOptionsWithoutSecrets()
        {
            var options = Options();
            options.StoreEncryptionKey = "key-secret";
            options.CustomHeaders["X-App"] = "header-secret";
            options.CustomCookies["app"] = "cookie-secret";
            var log = new StringWriter();
            TextWriter stderr = Console.Error;
            // Standard error is swapped for a StringWriter and restored in finally, so later
            // output is not lost even if Open throws.
            Console.SetError(log);
            try
            {
                await Open(options);
            }
            finally
            {
                Console.SetError(stderr);
            }

            string text = log.ToString();
            Assert.Contains("[5010] Store option serviceRoot set to \"http://127.0.0.1:" + Port + "/\".", text);
            // Secret values are logged as "***", and options that were never set get their own
            // "was not set" entry.
            Assert.Contains("[5010] Store option storeEncryptionKey set to \"***\".", text);
            Assert.Contains("[5014] Store option urlSuffix was not set.", text);
            Assert.Contains("[5011] Defining request defined with name \"orders\" and URL \"Orders\" and retrieve streams \"False\".", text);
            Assert.Contains("[5012] Custom header defined with name \"X-App\" and value \"***\".", text);
            Assert.Contains("[5013] Custom cookie defined with name \"app\" and value \"***\".", text);
            // Checks that none of the three secret values appears anywhere in the log.
            Assert.DoesNotContain("secret", text);
        }

        [Fact]
        public async Task OpenRefreshAndFlushAreTraced()
        {
            // The trace starts before the store opens, so the open request is recorded too.
            var trace = SupportabilityFacade.Instance.E2ETraceManager.StartTrace();
            var store = await Open();
            await store.ScheduleRefreshAsync();
            await store.ScheduleFlushQueuedRequestsAsync();
            Server.Stop();
            await Assert.ThrowsAsync<ODataNetworkException>(() => store.ScheduleRefreshAsync());

            Assert.Equal(new[] { "Open", "Refresh", "Flush", "Refresh" }, trace.Requests.Select(r => r.RequestHeaders["Op"]));
            // The failed refresh while the server is down is still recorded, with return code 400.
            Assert.Equal(new[] { "200", "200", "200", "400" }, trace.Requests.Select(r => r.ReturnCode));
            foreach (var request in trace.Requests)
            {
                Assert.True(request.Ended);
                Assert.Equal("POST /MobiLink/ServletAsync HTTP/1.1", request.RequestLine);
                Assert.InRange(request.Duration, 0UL, 60000UL);
                Assert.Equal(1UL, request.ByteCountSent);
                Assert.Equal(1UL, request.ByteCountReceived);
                // Each request's passport and correlation values must equal the headers actually
                // sent.
                Assert.Equal(request.PassportHttpHeader, request.RequestHeaders["SAP-PASSPORT"]);
                Assert.Equal(request.CorrelationIdHttpHeader, request.RequestHeaders["X-CorrelationID"]);
            }
            // All four passport headers differ, so each request got its own.
            Assert.Equal(4, trace.Requests.Select(r => r.PassportHttpHeader).Distinct().Count());
        }
    }
}
