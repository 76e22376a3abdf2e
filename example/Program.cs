// An app's use of the offline store: open it from the sync server, read, change, flush, refresh.
// Usage: Example <host> <port> <service root>
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SAP.Data.OData;
using SAP.Data.OData.Offline.Store;
using SAP.Data.OData.Store;

/// <summary>
/// Runs the offline store's life cycle in a fixed order: initialize globally, open, read, create,
/// flush, refresh, read again, close, then finalize globally.
/// </summary>
class Example
{
    /// <summary>
    /// Receives each StoreOpenState that OpenAsync reports while the store opens, and prints it.
    /// </summary>
    private class PrintProgress : IProgress<StoreOpenState>
    {
        public void Report(StoreOpenState state) { Console.WriteLine("Store state: " + state); }
    }

    /// <summary>
    /// Awaits the read of the Customers set and prints each customer's Id and Name. Main uses the
    /// returned set to work out the next Id. The casts throw InvalidCastException if the response
    /// is not a single response or its payload is not an entity set.
    /// </summary>
    static async Task<ODataEntitySet> ReadCustomers(ODataOfflineStore store)
    {
        var response = (IODataResponseSingle)await store.ScheduleReadEntitySet("Customers").Response;
        var customers = (ODataEntitySet)response.Payload;
        foreach (IODataEntity customer in customers)
            Console.WriteLine("  " + customer.Properties["Id"].Value + ": " + customer.Properties["Name"].Value);
        return customers;
    }

    static async Task Main(string[] args)
    {
        // Any argument count other than three prints the usage line and exits with code 2, before
        // the store is touched.
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Example <host> <port> <service root>");
            Environment.Exit(2);
        }
        // GlobalInit comes before any store is created, and GlobalFini comes last, after
        // CloseStore.
        ODataOfflineStore.GlobalInit();
        var options = new ODataOfflineStoreOptions
        {
            Host = args[0], Port = int.Parse(args[1]), ServiceRoot = args[2], StoreName = "example",
            ConversationManager = new SAP.Net.Http.HttpClient()
        };
        // The defining request for the Customers set is added to the options before OpenAsync, so
        // the store opens with it.
        options.AddDefiningRequest("customers", "Customers", false);
        var store = new ODataOfflineStore();
        await store.OpenAsync(options, CancellationToken.None, new PrintProgress());

        Console.WriteLine("Customers:");
        var customers = await ReadCustomers(store);

        // PropertyCreationMode.All allocates every property of Sample.Customer, so Id, Name and
        // the complex Address (an ODataPropertyMap holding City) can be indexed and set.
        var customer = store.AllocateProperties(new ODataEntity("Sample.Customer"), PropertyCreationMode.All);
        // For Ids 1, 2 and 5 the new Id is 6. Max throws InvalidOperationException on an empty
        // set, and the (int) cast needs each Id to be a boxed int.
        int id = customers.Max(c => (int)c.Properties["Id"].Value) + 1;
        customer.Properties["Id"].Value = id;
        customer.Properties["Name"].Value = "Customer " + id;
        ((ODataPropertyMap)customer.Properties["Address"].Value)["City"].Value = "Offline City";
        var created = (IODataResponseSingle)await store.ScheduleCreateEntity(customer, "Customers").Response;
        Console.WriteLine("Created Customers(" + id + "): HTTP " + created.Headers["http.code"].First());

        // Flushing comes before refreshing, so the queued create is sent before the refresh runs
        // and the second read follows both.
        await store.ScheduleFlushQueuedRequestsAsync();
        Console.WriteLine("Flushed; queue empty: " + store.GetRequestQueueIsEmpty());
        await store.ScheduleRefreshAsync();
        Console.WriteLine("Refreshed. Customers:");
        await ReadCustomers(store);

        store.CloseStore();
        ODataOfflineStore.GlobalFini();
    }
}
