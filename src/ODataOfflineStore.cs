using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using Windows.Storage;

using SAP.Data.OData.Store;
using SAP.Data.OData.Metadata;
using lodatawinrt;

using HttpClient = SAP.Net.Http.HttpClient;

namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// Store that provides offline support for IODataService.
    /// </summary>
    public class ODataOfflineStore : PropertyChangedNotifier, IODataStore, IDisposable
    {
        private RequestFailureContext requestFailureContext = null;
        private ODataOfflineStoreRequestFailed requestErrorDelegate = null;
        private lodatawinrt.Store store = null;
        /// <summary>
        /// Lifecycle: a new instance becomes open once, and closed is final. Neither flag goes
        /// back.
        /// </summary>
        private bool open = false;
        private bool closed = false;
        private IODataMetadata metadata = null;
        private string authURL = null;
        private Uri authURI = null;
        private HttpConversation offlineConv = null;
        private HttpClient conversationManager = null;
        /// <summary>
        /// "" means not fetched yet. GetAuthParams fills it on demand.
        /// </summary>
        private string authStreamParms = "";

        /// <summary>
        /// Initializes an instance of <b>ODataOfflineStore</b> class.
        /// </summary>
        public ODataOfflineStore()
        {
            open = false;
            closed = false;

            // This ties native request failures back to this instance through the static callback.
            requestFailureContext = new RequestFailureContext(
                new RequestFailureDelegate(RequestFailureCallback), this);
        }

        /// <summary>
        /// This is appended after the caller's URL suffix when building authURL.
        /// </summary>
        private const string URL_SUFFIX = "/MobiLink/ServletAsync";

        private const string DEFAULT_STORE_NAME = "localstore";

        //notification bit fields
        private const int PENDING_REFRESH = 1;
        private const int PENDING_FLUSH = 2;

        /// <summary>
        /// This is static, so it serializes OpenAsync across every instance in the process, not
        /// only this one.
        /// </summary>
        private static readonly SemaphoreSlim openLock = new SemaphoreSlim(1);

        /// <summary>
        /// Gets whether the store is open.
        /// </summary>
        public bool Open
        {
            get { return open; }
        }

        /// <summary>
        /// Gets the metadata of the store.
        /// </summary>
        public IODataMetadata Metadata
        {
            get { return metadata; }
            internal set
            {
                metadata = value;
                NotifyPropertyChanged("Metadata");
            }
        }

        /// <summary>
        /// Gets or sets the delegate that is called when a request fails.
        /// </summary>
        public ODataOfflineStoreRequestFailed RequestErrorDelegate
        {
            get { return requestErrorDelegate; }
            set
            {
                requestErrorDelegate = value;
                NotifyPropertyChanged("RequestErrorDelegate");
            }
        }

        /// <summary>
        /// Initializes the offline library.
        /// </summary>
        public static void GlobalInit()
        {
            Manager.Init();
        }

        /// <summary>
        /// Releases the offline library.
        /// </summary>
        public static void GlobalFini()
        {
            Manager.Fini();
        }

        /// <summary>
        /// Removes the local store described by the given options.
        /// </summary>
        /// <param name="storeOptions">The options naming the store and its location.</param>
        public static void RemoveStoreWithOptions(ODataOfflineStoreOptions storeOptions)
        {
            // Name and path are defaulted the same way as in SetupStoreWithOptions, so the same
            // options find the same store: an empty path means the app's local folder, and an
            // empty name means "localstore". A drop failure is thrown.
            String storePath = null;
            String storeName = null;
            StoreInfo storeInfo = new StoreInfo();
            Error error = new Error();

            if (storeOptions.StorePath == null || storeOptions.StorePath.Length == 0)
            {
                var folder = Windows.Storage.ApplicationData.Current.LocalFolder;
                storePath = folder.Path;
            }
            else
                storePath = storeOptions.StorePath;

            if (storeOptions.StoreName == null || storeOptions.StoreName.Length == 0)
                storeName = DEFAULT_STORE_NAME;
            else
                storeName = storeOptions.StoreName;

            storeInfo.store_name = storeName;
            storeInfo.store_path = storePath;

            Manager.DropStore(storeInfo, error);
            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);
        }

        /// <summary>
        /// val decides which message is logged, and output is what is printed. This lets secrets be
        /// logged as "***" while null still shows as null.
        /// </summary>
        private void LogOption(string name, string val, string output)
        {
            if (val != null)
                Logger.Log(LogLevel.INFO, MessageCodeEnum.LOG_STORE_OPTION, name, output);
            else
                Logger.Log(LogLevel.INFO, MessageCodeEnum.LOG_STORE_OPTION_NOT_SET, name);
        }

        private void LogOption(string name, string val)
        {
            LogOption(name, val, val);
        }

        /// <summary>
        /// An empty value counts as not fetched. offlineConv must already exist, which
        /// SetupStoreWithOptions ensures.
        /// </summary>
        private async Task GetAuthParams(bool forceGet)
        {
            if (forceGet || this.authStreamParms == null || this.authStreamParms.Length == 0)
                this.authStreamParms = await this.offlineConv.GetAuthStreamParams(this.authURL);
        }

        /// <summary>
        /// Any failure to reach the folder or file, not only a missing file, counts as "no store".
        /// The file name is the store name plus ".udb".
        /// </summary>
        private async Task<bool> LocalStoreExists(StoreInfo storeInfo)
        {
            try
            {
                var folder = await StorageFolder.GetFolderFromPathAsync(storeInfo.store_path);
                await folder.GetFileAsync(storeInfo.store_name + ".udb");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This needs authURI, so it is only valid after SetupStoreWithOptions. For example, a
        /// proxy at host p and port 8080 gives "proxy_host=p;proxy_port=8080;". A bypassed or
        /// absent proxy gives "".
        /// </summary>
        private string GetSystemProxyStreamParms() 
        {
            IWebProxy proxy = System.Net.WebRequest.DefaultWebProxy;
            if (!proxy.IsBypassed(authURI)) {
                Uri systemProxyUri = proxy.GetProxy(authURI);
                if (systemProxyUri != null) {
                    return "proxy_host=" + systemProxyUri.Host + 
                        ";proxy_port=" + systemProxyUri.Port + ";";
                }
            }
            return "";
        }

        /// <summary>
        /// Only null options throw here. A missing conversation manager or encryption key only logs
        /// a warning. This fills storeInfo and sets authURL/authURI for the network calls.
        /// </summary>
        private void SetupStoreWithOptions(ODataOfflineStoreOptions storeOptions, StoreInfo storeInfo)
        {
            Error error = new Error();
            if (storeOptions == null)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.SHIM_STORE_OPTIONS_NOT_PROVIDED);
            //null checks are necessary here because the WinRT string interop
            //converts null strings to empty

            if (storeOptions.ConversationManager == null)
                Logger.Log(LogLevel.WARNING, MessageCodeEnum.SHIM_CONV_MANAGER_NOT_PROVIDED);

            if (storeOptions.StoreEncryptionKey == null || storeOptions.StoreEncryptionKey.Length == 0) 
                Logger.Log(LogLevel.WARNING, MessageCodeEnum.ENCRYPT_KEY_NOT_PROVIDED);

            foreach (var x in storeOptions.DefiningRequests)
                storeOptions.AddDefiningRequest(x.Key, x.Value, false);

            this.conversationManager = storeOptions.ConversationManager;
            this.offlineConv = new HttpConversation(conversationManager);

            String storeName, storePath;
            if (storeOptions.StoreName == null || storeOptions.StoreName.Length == 0)
                storeName = DEFAULT_STORE_NAME;
            else
                storeName = storeOptions.StoreName;

            if (storeOptions.StorePath == null || storeOptions.StorePath.Length == 0)
            {
                var folder = Windows.Storage.ApplicationData.Current.LocalFolder;
                storePath = folder.Path;
            }
            else
                storePath = storeOptions.StorePath;

            // The native store object is created here. The actual open happens later in OpenAsync
            // with the storeInfo filled below.
            this.store = Manager.CreateStore();

            LogOption("serviceRoot", storeOptions.ServiceRoot);
            LogOption("storeName", storeName);
            LogOption("storePath", storePath);
            // The key's value is never logged, only whether it is null.
            LogOption("storeEncryptionKey", storeOptions.StoreEncryptionKey, "***");
            LogOption("host", storeOptions.Host);
            LogOption("port", storeOptions.Port.ToString());
            LogOption("urlSuffix", storeOptions.URLSuffix);
            LogOption("extraStreamParms", storeOptions.ExtraStreamParms);
            LogOption("enableRepeatableRequests", storeOptions.EnableRepeatableRequests ? "true" : "false");
            LogOption("enableHttps", storeOptions.EnableHttps ? "true" : "false");
            LogOption("pageSize", storeOptions.PageSize.ToString());
            foreach (var kvp in storeOptions.GetDefiningRequests())
                Logger.Log(LogLevel.INFO, MessageCodeEnum.LOG_DEFINING_REQUEST, kvp.Value.Name,
                    kvp.Value.URL, kvp.Value.RetrieveStreams);
            // Header and cookie values are masked, and only their names appear in the log.
            foreach (var kvp in storeOptions.CustomHeaders)
                Logger.Log(LogLevel.INFO, MessageCodeEnum.LOG_CUSTOM_HEADER, kvp.Key, "***");
            foreach (var kvp in storeOptions.CustomCookies)
                Logger.Log(LogLevel.INFO, MessageCodeEnum.LOG_CUSTOM_COOKIE, kvp.Key, "***");

            if (storeOptions.ServiceRoot != null) storeInfo.service_root = storeOptions.ServiceRoot;
            if (storeOptions.StoreEncryptionKey != null) storeInfo.store_encryption_key = storeOptions.StoreEncryptionKey;
            if (storeOptions.Host != null) storeInfo.host = storeOptions.Host;
            if (storeOptions.URLSuffix != null) storeInfo.url_suffix = storeOptions.URLSuffix;
            if (storeOptions.ExtraStreamParms != null) storeInfo.extra_stream_parms = storeOptions.ExtraStreamParms;
            storeInfo.store_name = storeName;
            storeInfo.store_path = storePath;
            storeInfo.port = storeOptions.Port;
            storeInfo.enable_https = storeOptions.EnableHttps;
            storeInfo.enable_repeatable_requests = storeOptions.EnableRepeatableRequests;
            storeInfo.page_size = storeOptions.PageSize;

            foreach (var kvp in storeOptions.GetDefiningRequests())
            {
                storeInfo.AddDefiningRequest(kvp.Value.Name, kvp.Value.URL, kvp.Value.RetrieveStreams, error);
                if (!error.IsOK())
                    throw ODataOfflineException.CreateWithError(error);
            }
            foreach (var kvp in storeOptions.CustomHeaders)
            {
                // Null keys and values are passed as "" rather than relying on interop conversion.
                String key = kvp.Key == null ? "" : kvp.Key;
                String val = kvp.Value == null ? "" : kvp.Value;
                storeInfo.AddCustomHeader(key, val, error);
                if (!error.IsOK())
                    throw ODataOfflineException.CreateWithError(error);
            }
            foreach (var kvp in storeOptions.CustomCookies)
            {
                String key = kvp.Key == null ? "" : kvp.Key;
                String val = kvp.Value == null ? "" : kvp.Value;
                storeInfo.AddCustomCookie(key, val, error);
                if (!error.IsOK())
                    throw ODataOfflineException.CreateWithError(error);
            }

            // This runs after storeInfo.url_suffix was copied, so the store info keeps the suffix
            // as given and only authURL uses this form. It also rewrites the caller's options
            // object. Examples: null or "/" becomes "", "sync/" becomes "/sync", and "" is left as
            // is.
            if (storeOptions.URLSuffix == null || storeOptions.URLSuffix.Equals("/"))
                storeOptions.URLSuffix = "";
            else if (storeOptions.URLSuffix.Length > 0)
            {
                if (storeOptions.URLSuffix.EndsWith("/"))
                    storeOptions.URLSuffix = storeOptions.URLSuffix.Remove(
                        storeOptions.URLSuffix.Length - 1);

                if (!storeOptions.URLSuffix.StartsWith("/"))
                    storeOptions.URLSuffix = "/" + storeOptions.URLSuffix;
            }

            this.authURL = (storeOptions.EnableHttps ? "https" : "http") + "://" +
                storeOptions.Host + ":" + storeOptions.Port + storeOptions.URLSuffix +
                ODataOfflineStore.URL_SUFFIX;
            this.authURI = new Uri(authURL);

        }

        /// <summary>
        /// Initializes an OData store asynchronously.
        /// </summary>
        /// <param name="options">The parameters that will be used to determine if
        /// instantiating and initializing an <b>ODataOfflineStore</b> returns 
        /// immediately, or if it checks the server for updated metadata, or if it
        /// is to be populated from a previously created local store.</param>
        public Task OpenAsync(ODataOfflineStoreOptions options)
        {
            return OpenAsync(options, CancellationToken.None, null);
        }

        /// <summary>
        /// Initializes an OData store with the metadata provided during creation of this instance.
        /// </summary>
        public async Task OpenAsync(ODataOfflineStoreOptions options, CancellationToken cancellationToken, 
            IProgress<StoreOpenState> progress)
        {
            Error error = new Error();
            StoreInfo storeInfo = new StoreInfo();
            RequestSingle request = new RequestSingle();
            Response response = null;
            String metadata = null;
            bool authRetried = false;
            String extraStreamParms = null;
            ODataOfflineE2ETrace trace;
          
            Logger.Log(LogLevel.INFO, "Version: " + ODataOfflineStore.LibraryVersion());
            Logger.Log(LogLevel.INFO, MessageCodeEnum.OPENING_STORE);

            // The lock is taken before the open/closed checks so that two concurrent opens cannot
            // both pass them. It is released in the finally block below on every exit path.
            await openLock.WaitAsync();
            try {
                if (open)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_ALREADY_OPEN);
                if (closed)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);

                SetupStoreWithOptions(options, storeInfo);

                // Auth parameters are fetched before opening only when no .udb file exists yet,
                // because creating the store needs the server. An existing store opens without
                // this round trip and fetches auth only if the open then fails with a network
                // error.
                if (!await LocalStoreExists(storeInfo)) 
                {
                    await GetAuthParams(false);
                }
                trace = ODataOfflineE2ETrace.StartTrace();

                try {
                    while (true) {
                        
                        // This is rebuilt on every pass so that a retry after forced
                        // re-authentication sends the new auth parameters. The order is proxy
                        // settings, then trace headers, then auth parameters, and each part is
                        // either empty or ends in its own separator.
                        extraStreamParms = GetSystemProxyStreamParms() + 
                            trace.GetTraceHeaders() + this.authStreamParms;

                        if (progress != null) {
                            await store.OpenAsync(storeInfo, extraStreamParms, error, requestFailureContext);
                        } else {
                            await store.OpenAsync(storeInfo, extraStreamParms, error, requestFailureContext);
                        }

                        // The native open is awaited, so CloseStore can run meanwhile and set
                        // closed. In that case this returns quietly: open stays false, nothing is
                        // thrown, only Closed is reported, and the finally blocks still end the
                        // trace and release openLock.
                        if (closed) {
                            Logger.Log(LogLevel.INFO, MessageCodeEnum.STORE_STATE_CLOSED);
                            if (progress != null)
                                progress.Report(StoreOpenState.Closed);
                            return;
                        }

                        if (error.IsOK()) {
                            break; //success
                        } else {
                            ODataException exception = ODataOfflineException.CreateWithError(error);

                            // Only a network error is retried, and only once. It also needs a
                            // conversation manager, because GetAuthParams goes through
                            // offlineConv, which is built from it. The error is cleared so the
                            // next OpenAsync call does not see the old failure.
                            if (exception is ODataNetworkException && !authRetried
                                && conversationManager != null) {    
                                /*
                                 * Force reauthentication for network errors to negotiate
                                 * a new session. Retry only once, throwing the last network
                                 * error if the issue persists.
                                 */
                                authRetried = true;
                                await GetAuthParams(true); // Force Auth Cache failure for retry.
                                error.Clear();
                            } else {
                                trace.RequestFailed();
                                // The half-opened native store is closed before throwing. Its
                                // close result is not checked, so the open failure is what the
                                // caller sees.
                                store.Close(null);
                                throw exception;
                            }
	                    }
                    }
                } finally {
                    trace.EndTrace("Open");
                }

                try {
                    // Metadata is read from the local store through the normal request path. An
                    // error response throws, and the finally closes the response on every path. A
                    // failure here or in the conversion closes the natively opened store, as a
                    // failed open does, so that a retried open starts afresh.
                    request.Init("/$metadata", Method.GET);
                    response = store.ExecuteRequest(request);
                    if (response.GetResponseType() == ResponseType.Error)
                        throw ODataOfflineException.CreateWithError(response.GetError());
                    metadata = response.MetadataDocument;
                    this.metadata = ShimConverter.ConvertToShimMetadata(store.GetEdm(),
                        metadata);               
                } catch {
                    store.Close(null);
                    throw;
                } finally {
                    if (response != null)
                        response.Close();
                }

                // The store counts as open only after the metadata has been read and converted. A
                // failure above leaves open false.
                this.open = true;
            } catch(ODataException) {
                // Progress is optional, so every report checks for null.
                if (progress != null)
                    progress.Report(StoreOpenState.Error);
                throw;
            } finally {
                openLock.Release();
            }

            // Open without error, but our store may be closed externally.
            if (progress != null && this.open && !this.closed)
                progress.Report(StoreOpenState.Open);            

            //Only report one pending refresh or flush and error.
            if ((notifications & PENDING_REFRESH) != 0)
            {
                Logger.Log(LogLevel.WARNING, MessageCodeEnum.HAS_PENDING_REFRESH);
                if (progress != null)
                    progress.Report(StoreOpenState.PendingRefresh);
            }
            if ((notifications & PENDING_FLUSH) != 0)
            {
                Logger.Log(LogLevel.WARNING, MessageCodeEnum.HAS_PENDING_FLUSH);
                if (progress != null)
                    progress.Report(StoreOpenState.PendingFlush);
            }
        }

        //known callers of this function (within shim library) must make sure that request type is
        //not one associated with MediaDownloadRequests, i.e. RT_StreamRead, RT_ExternalStreamRead
        private static RequestMode RequestTypeToMode(RequestType type)
        {
            switch (type)
            {
                case RequestType.Create:
                case RequestType.CreateRef:
                case RequestType.BatchCreate:
                case RequestType.StreamCreate:
                case RequestType.Batch:
                    return RequestMode.Create;
                case RequestType.Update:
                case RequestType.UpdateRef:
                case RequestType.BatchUpdate:
                case RequestType.StreamUpdate:
                    return RequestMode.Update;
                case RequestType.Patch:
                    return RequestMode.Patch;
                case RequestType.Delete:
                case RequestType.DeleteRef:
                case RequestType.BatchDelete:
                case RequestType.StreamDelete:
                    return RequestMode.Delete;
                default:
                     return RequestMode.Read;
            }
        }

        // Static class method
        private static void RequestFailureCallback(ModifyRequestFailure cRequestFailure, object requestFailureData)
        {
            ODataOfflineStore store;
            ODataException exception;
            RequestExecution requestExec;
            ODataRequestParametersSingle requestParam;
            IODataResponseSingle response;

            String error_code = "";
            String error_message = "";
            String inner_error = "";
            String requestURL = null;
            String customTag = null;

            store = (ODataOfflineStore)requestFailureData;
            
            if (cRequestFailure.ErrorCode != null)
                error_code = cRequestFailure.ErrorCode;
            if (cRequestFailure.ErrorMessage != null)
                error_message = cRequestFailure.ErrorMessage;
            if (cRequestFailure.InnerError != null)
                inner_error = cRequestFailure.InnerError;
            // The exception is built even when no delegate is set. In that case the failure is
            // simply dropped here.
            exception = ODataOfflineException.CreateWithCode(MessageCodeEnum.PRODUCER_ERROR, error_code, error_message, inner_error);

            if (store.RequestErrorDelegate != null)
            {
                if (cRequestFailure.CustomTag != null)
                    customTag = cRequestFailure.CustomTag;
                if (cRequestFailure.RequestUrl != null)
                    requestURL = cRequestFailure.RequestUrl;

                // The failed request is rebuilt from the failure record. It has no payload, and
                // its mode comes from RequestTypeToMode.
                requestParam = new ODataRequestParametersSingle(requestURL, ODataOfflineStore.RequestTypeToMode(cRequestFailure.ReqType), null);
                requestParam.CustomTag = customTag;

                response = RequestConverter.CreateResponseWithCode(cRequestFailure.ResponseCode, null,
                    ODataType.Exception, customTag);

                requestExec = new RequestExecution(requestParam, response);

                Logger.Log(LogLevel.DEBUG, MessageCodeEnum.CALLING_REQUEST_FAILED_DELEGATE, customTag);

                // The delegate runs inside this callback. Any exception it throws is not caught
                // here.
                store.RequestErrorDelegate(store, requestExec, exception);
            }
        }

        /// <summary>
        /// The closed/open checks sit outside the try, so they throw. An ODataException from
        /// executing the request, including one for a null or unknown request object, comes back as
        /// a response with code 400 instead. Other exception types still propagate.
        /// </summary>
        internal IODataResponse ExecuteRequest(IODataRequestParameters request)
        {
            IODataResponse response = null;
            ODataError error = null;

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            try
            {
                if (request is IODataRequestParametersSingle)
                    response = ExecuteRequestSingle((IODataRequestParametersSingle)request);
                else if (request is IODataRequestParametersBatch)
                    response = ExecuteRequestBatch((IODataRequestParametersBatch)request);
                else
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.SHIM_UNKNOWN_REQUEST_OBJECT);
            }
            catch (ODataException e)
            {
                // The error code is the enum name of the exception's code, and the message is kept
                // as is.
                error = new ODataError(e.ErrorCode.ToString(), e.Message);
                response = RequestConverter.CreateResponseWithCode(
                    400,
                    error, ODataType.Error, request == null ? null : request.CustomTag);
            }

            return response;
        }

        internal IODataDownloadMediaResource ExecuteReadStreamResult(Uri url)
        {
            IODataDownloadMediaResource responseResult = null;
            Response nativeResponse = null;
            ODataRequestParametersSingle request = null;

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            // The request object is disposed at the end of this block, but the response is not. On
            // success the returned stream result owns it.
            using (var nativeRequest = new RequestSingle())
            {
                request = new ODataRequestParametersSingle(url.ToString(), RequestMode.Read);
                try
                {
                    PrepareRequestSingle(request, nativeRequest);
                    nativeResponse = store.ExecuteRequest(nativeRequest);

                    if (nativeResponse.GetResponseType() == ResponseType.Error)
                        throw ODataOfflineException.CreateWithError(nativeResponse.GetError());

                    if (nativeResponse.GetResponseType() != ResponseType.Stream)
                        throw ODataOfflineException.CreateWithCode(MessageCodeEnum.WRONG_METHOD_FOR_STREAM_READ);

                    responseResult = RequestConverter.ConvertStreamResponse(nativeResponse);
                }
                finally
                {
                    // The response stays open only when a stream result was actually built from
                    // it, because that result reads from it. Every other path, including the
                    // throws above, closes it here.
                    if (nativeResponse != null && nativeResponse.GetResponseType() == ResponseType.Stream
                            && responseResult != null)
                    {
                        //Don't close the response, we need to keep it valid for the stream result.
                    }
                    else
                    {
                        if (nativeResponse != null)
                            nativeResponse.Close();
                    }
                }
            }
            return responseResult;
        }
    
        // Sends a request and converts the response back to the shim response
        private IODataResponse ExecuteRequestSingle(IODataRequestParametersSingle request)
        {
            Response nativeResponse = null;
            IODataResponse responseResult = null;

            using (RequestSingle nativeRequest = new RequestSingle())
            {
                try
                {
                    PrepareRequestSingle(request, nativeRequest);
                    nativeResponse = store.ExecuteRequest(nativeRequest);
                    if (nativeResponse.GetResponseType() == ResponseType.Error)
                    {
                        Logger.Log(LogLevel.ERROR, nativeResponse.GetError().GetReason());
                    }
                    responseResult = RequestConverter.ConvertResponse(nativeResponse, metadata, store.GetServiceRoot());
                }
                finally
                {
                    if (nativeResponse != null)
                    {   
                         nativeResponse.Close();
                    }
                }
            }
            return responseResult;
        }

        /// <summary>
        /// Each batch item becomes either a query operation or a change set with one operation per
        /// sub-request. Any other item type throws before anything is sent.
        /// </summary>
        private IODataResponse ExecuteRequestBatch(IODataRequestParametersBatch request)
        {
            RequestSingle op = null;
            ResponseBatch response = null; //Response from winrt sdk

            using (RequestBatch batchRequest = new RequestBatch())
            {
                if (request == null)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.SHIM_MISSING_REQUEST);
                foreach (IODataRequestBatchItem irequest in request)
                {
                    //create request can act as a helper for the internal code to use for the rest of this function
                    //so we dont have to repeat code
                    if (irequest is IODataRequestParametersSingle) //We have a request to create
                    {
                        op = batchRequest.CreateQueryOperation();
                        PrepareRequestSingle((ODataRequestParametersSingle)irequest, op);
                    }
                    else if (irequest is IODataRequestChangeSet)
                    {
                        ChangeSet changeSet;

                        IODataRequestChangeSet shimChangeSet = (IODataRequestChangeSet)irequest;

                        changeSet = batchRequest.CreateChangeSet();
                        // The typed foreach casts each element, so a non-single element throws
                        // InvalidCastException. A null element passes the cast and is caught just
                        // below.
                        foreach(IODataRequestParametersSingle subRequest in shimChangeSet)
                        {
                            if (subRequest == null)
                            {
                                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.INVALID_CHANGESET_OBJECT);
                            }
                            op = changeSet.CreateOperation();
                            PrepareRequestSingle(subRequest, op);
                        }
                    }
                    else
                    {
                        throw ODataOfflineException.CreateWithCode(MessageCodeEnum.INVALID_BATCH_OBJECT);
                    }
                }
                
                Error error = new Error();

                foreach (var h in request.CustomHeaders)
                {
                    batchRequest.SetHeader(h.Key, h.Value, error);

                    if (!error.IsOK())
                        throw ODataOfflineException.CreateWithError(error);
                }

                // This is outside the try because nothing needs closing if it throws. After it,
                // the finally closes the response only once every item has been converted.
                response = this.store.ExecuteRequest(batchRequest);
                try {
                    if (response.GetError() != null)
                    {
                        throw ODataOfflineException.CreateWithError(response.GetError());
                    }

                    List<IODataResponseBatchItem> responses = new List<IODataResponseBatchItem>();

                    foreach (ResponseBatchItem responseBatchItem in response.Items)
                    {
                        if (responseBatchItem.GetBatchItemType() == BatchItemType.Response)
                        {
                            responses.Add(RequestConverter.ConvertResponse(
                                responseBatchItem.GetResponse(), metadata, this.store.GetServiceRoot()));
                        }
                        else if (responseBatchItem.GetBatchItemType() == BatchItemType.ChangeSet)
                        {
                            List<IODataResponseSingle> changeSetResponses = new List<IODataResponseSingle>();

                            foreach (Response subResponse in responseBatchItem.GetChangesetResponse().Responses)
                            {
                                changeSetResponses.Add(RequestConverter.ConvertResponse(subResponse, metadata,
                                    this.store.GetServiceRoot()));
                            }

                            ODataResponseChangeSet changeSetResponse = new ODataResponseChangeSet(changeSetResponses);

                            responses.Add(changeSetResponse);
                        }

                    }

                    var headers = new Dictionary<string, IEnumerable<string>>();
                    var values = new List<string>();
                    // The batch status is exposed as a single-value header. For example, status
                    // 200 gives "http.code" = ["200"].
                    values.Add("" + response.StatusCode);
                    headers["http.code"] = values;

                    var shimResponse = new ODataResponseBatch(responses, headers,
                        request.CustomTag, null);

                    return shimResponse;
                } finally {
                    if (response != null)
                        response.Close();
                }
            }
        }

        private void PrepareRequestSingle(IODataRequestParametersSingle srcRequest, RequestSingle tgtRequest)
        {
            IODataPayload payload = null;

            if (srcRequest == null)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.SHIM_MISSING_REQUEST);

            // Read requests are converted as queries. Create, Update and Patch need a payload, and
            // the payload's type picks the converter.
            switch (srcRequest.Mode)
            {
                case RequestMode.Read:
                    RequestConverter.ConvertReadRequest(srcRequest, tgtRequest);
                    break;                
                    
                case RequestMode.Create:
                case RequestMode.Update:
                case RequestMode.Patch:
                    payload = srcRequest.Payload;
                    if (payload == null)
                        throw ODataOfflineException.CreateWithCode(MessageCodeEnum.MISSING_PAYLOAD);

                    if (payload is IODataEntity)
                        RequestConverter.ConvertModifyEntityRequest(srcRequest, tgtRequest, store);
                    else if (payload is IODataLink)
                        RequestConverter.ConvertModifyRelationshipRequest(srcRequest, tgtRequest);
                    else if (payload is IODataUploadMediaResource)
                        RequestConverter.ConvertModifyMediaStream(srcRequest, tgtRequest, store);
                    else
                        throw ODataOfflineException.CreateWithCode(MessageCodeEnum.INVALID_PAYLOAD_TYPE);
                    break;

                 case RequestMode.Delete:
                    payload = srcRequest.Payload;

                    //To fully support null payload case need to change source of method determination from body
                    //to resource path. It has it's own race conditions with payload == null && offline -> delete.
                    tgtRequest.Init(srcRequest.ResourcePath, Method.DELETE);

                    // When a Delete has no etag, the entity's etag is copied onto the caller's
                    // request object, so the If-Match header below carries it.
                    if (payload != null && payload is IODataEntity && srcRequest.Etag == null)
                    {
                        // For Delete calls, auto-use the etag for delete calls if it wasn't specified.
                        srcRequest.Etag = ((IODataEntity)payload).Etag;
                    }
                    break;
              }
              
            Error error = new Error();
            //Headers from Request first set 
            //so other public APIs can have a chance to overwrite, since
            //they may depend on the result to return other header

            // Overwrite header
            foreach (var h in srcRequest.CustomHeaders)
            {
                tgtRequest.SetHeader(h.Key, h.Value, error);
                if (!error.IsOK())
                    throw ODataOfflineException.CreateWithError(error);
            }

            //ContentId -> Header
            if (srcRequest.ContentId != null)
                tgtRequest.SetHeader(HeaderName.CONTENT_ID, srcRequest.ContentId, null);

            //CustomTag -> Request
            if (srcRequest.CustomTag != null)
                tgtRequest.CustomTag = srcRequest.CustomTag;

            if (srcRequest.Etag != null)
                tgtRequest.SetHeader(HeaderName.IF_MATCH, srcRequest.Etag, null);
        }

        /// <summary>
        /// Allocates the primitive and complex properties of an <b>IODataEntity</b>.
        /// </summary>
        /// <param name="entity">The entity to allocate properties in.</param>
        public IODataEntity AllocateProperties(IODataEntity entity, PropertyCreationMode mode)
        {
            EntityType entityType = null;
            Error error = new Error();

            Logger.Log(LogLevel.INFO, MessageCodeEnum.ALLOCATING_PROPERTIES,
                entity == null ? null : entity.TypeName);

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);
            if (entity == null)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.SHIM_ALLOCATE_PROPS_ENT_MISSING);

            entityType = store.GetEntityTypeByName(entity.TypeName, error);

            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);

            AllocatePropertiesOfType(entityType, entity.Properties, mode);

            return entity;
        }

        /// <summary>
        /// The mode filters each level, and the same mode is passed down into complex types.
        /// KeysOnly never includes complex properties. For example, with a non-nullable key Id, a
        /// nullable Name and a non-nullable complex Address, NonNullableOnly adds Id and Address,
        /// plus Address's own non-nullable members.
        /// </summary>
        private void AllocatePropertiesOfType(StructuralType type, IODataPropertyMap propMap, PropertyCreationMode mode)
        {
            String propName = null;
            ODataProperty prop = null;
            ODataPropertyMap complexPropMap = null;

            bool skipProperty = false;

            foreach (var p in type.GetProperties())
            {
                //skip some properties if the mode tells us to
                switch (mode)
                {
                    case PropertyCreationMode.KeysOnly:
                        skipProperty = !p.IsKeyProperty;
                        break;
                    case PropertyCreationMode.NonNullableOnly:
                        skipProperty = p.IsNullable;
                        break;
                    case PropertyCreationMode.NullableOnly:
                        skipProperty = !p.IsNullable;
                        break;
                    case PropertyCreationMode.All:
                        skipProperty = false;
                        break;
                }
                if (skipProperty)
                    continue;

                propName = p.Name;
                // Primitive properties are added without values. Only the names from the type are
                // set.
                prop = new ODataProperty(propName); //create property node with no value sub-document (will get value via extension method)
                propMap.Set(prop);          //attach to parent
            }

            //traverse complex types
            foreach (var p in type.GetComplexTypeProperties())
            {
                //skip some properties if the mode tells us to
                switch (mode)
                {
                    case PropertyCreationMode.KeysOnly:
                        skipProperty = true;
                        break;
                    case PropertyCreationMode.NonNullableOnly:
                        skipProperty = p.IsNullable;
                        break;
                    case PropertyCreationMode.NullableOnly:
                        skipProperty = !p.IsNullable;
                        break;
                    case PropertyCreationMode.All:
                        skipProperty = false;
                        break;
                }
                if (skipProperty)
                    continue;

                propName = p.Name;
                // The complex property gets an empty map of its own, which the recursive call
                // below fills.
                complexPropMap = new ODataPropertyMap(null); //create intermediate document to hold the complex type's children
                prop = new ODataProperty(propName, complexPropMap); //create property node with intermediate document as value
                propMap.Set(prop); //attach it to its parent
                AllocatePropertiesOfType(p.GetComplexType(), complexPropMap, mode);
            }
        }

        /// <summary>
        /// Allocates the link destinations of an <b>IODataEntity</b>.
        /// </summary>
        /// <param name="entity">The entity whose link destinations will be allocated.</param>
        public IODataEntity AllocateNavigationProperties(IODataEntity entity)
        {
            EntityType entityType = null;
            Error error = new Error();

            ODataNavigationProperty prop = null;
            String propName = null;

            Logger.Log(LogLevel.INFO, MessageCodeEnum.ALLOCATING_NAV_PROPERTIES,
                entity == null ? null : entity.TypeName);

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);
            if (entity == null)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.SHIM_ALLOCATE_PROPS_ENT_MISSING);

            entityType = store.GetEntityTypeByName(entity.TypeName, error);

            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);

            // One empty navigation property is attached per navigation property of the entity
            // type, with no path and no content.
            foreach (var p in entityType.NavigationProperties)
            {
                prop = new ODataNavigationProperty(false, NavigationPropertyType.None, null); //create a link doc with no content (will get via its own extension method)
                propName = p.Name;
                prop.AssociationResourcePath = null;
                prop.NavigationContent = null;

                entity.SetNavigationProperty(propName, prop); //attach the link doc to its parent
            }

            return entity;
        }

        /// <summary>
        /// Determines the payload type that will be yielded by a request to <paramref name="resourcePath"/>.
        /// </summary>
        public ODataType DetermineODataType(String resourcePath, RequestMode mode)
        {
            Method method = Method.NONE;
            PayloadType payloadType = PayloadType.NONE;

            Error error = new Error();

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            method = RequestConverter.ConvertModeToMethod(mode);

            payloadType = store.PayloadTypeFromURL(resourcePath, method, error);

            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);

            // Primitive and complex values both map to PropertyValue. Any other payload type,
            // including NONE, returns Exception instead of throwing.
            switch (payloadType)
            {
                case PayloadType.EntitySetUnspecified:
                    return ODataType.EntitySet;
                case PayloadType.EntityUnspecified:
                    return ODataType.Entity;
                case PayloadType.PrimitiveValueUnspecified:
                case PayloadType.ComplexValueUnspecified:
                    return ODataType.PropertyValue;
                case PayloadType.CollectionUnspecified:
                    return ODataType.PropertyCollection;
                case PayloadType.StreamUnspecified:
                    return ODataType.MediaResource;
            }
            return ODataType.Exception;
        }

        /// <summary>
        /// Determines the entity type name of the payload that will result from a request to <paramref name="resourcePath"/>.
        /// </summary>
        public String DetermineEntityType(String resourcePath)
        {
            EntitySet entitySet = null;
            Error error = new Error();

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);


            entitySet = store.EntitySetFromURL(resourcePath, error);

            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);

            // This returns the entity type name of the set the path resolves to, not the set's own
            // name.
            return entitySet.EntityTypeProperty.Name;
        }

        /// <summary>
        /// Determines the entity set of the payload that would result from a request to <paramref name="resourcePath"/>.
        /// </summary>
        public String DetermineEntitySet(String resourcePath)
        {
            EntitySet entitySet = null;
            Error error = new Error();

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            entitySet = store.EntitySetFromURL(resourcePath, error);

            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);

            return entitySet.Name;
        }

        /// <summary>
        /// WinRT strings cannot carry null, so null is sent as "".
        /// </summary>
        private String ToWinRTStr(String str)
        {
            return str == null ? "" : str;
        }

        /// <summary>
        /// Queries the queued request queue to determine whether it is empty.
        /// </summary>
        /// <returns><c>true</c> if the request queue is empty. Returns <c>false</c> otherwise.</returns>
        public bool GetRequestQueueIsEmpty()
        {
            bool ret;
            Error error = new Error();

            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            ret = store.GetRequestQueueIsEmpty(error);

            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);

            return ret;
        }

        /// <summary>
        /// Closes the fields of the <b>ODataOfflineStore</b> that were initialized during a call to the OpenAsync method.
        /// </summary>
        public void CloseStore()
        {
            Error error = new Error();

            Logger.Log(LogLevel.INFO, MessageCodeEnum.CLOSING_STORE);
            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);

            // The flags are set before the native close, so even if that close fails, the instance
            // stays closed. A second call throws, and a later OpenAsync throws
            // STORE_PREVIOUSLY_CLOSED. An instance that was never opened (store still null) is
            // only marked closed. An OpenAsync still waiting on the native open sees closed and
            // returns.
            closed = true;
            open = false;

            if (store != null)
            {
                store.Close(error);
                if (!error.IsOK())
                    throw ODataOfflineException.CreateWithError(error);
            }

            // Dropping the context after close leaves later native failures with no store to
            // report to.
            this.requestFailureContext = null;
        }

        /// <summary>
        /// Registers a stream request.
        /// </summary>
        /// <param name="requestName">The request name.</param>
        /// <param name="resourcePath">The resource path.</param>
        public void RegisterStreamRequest(String requestName, String resourcePath)
        {
            Error error = new Error();
            Logger.Log(LogLevel.INFO, MessageCodeEnum.REGISTERING_STREAM_REQUEST, requestName, resourcePath);
            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            store.RegisterStreamRequest(ToWinRTStr(requestName), ToWinRTStr(resourcePath), error);
            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);
        }

        /// <summary>
        /// Unregisters a stream request.
        /// </summary>
        /// <param name="requestName">The request name to unregister.</param>
        public void UnregisterStreamRequest(String requestName)
        {
            Error error = new Error();
            Logger.Log(LogLevel.INFO, MessageCodeEnum.UNREGISTERING_STREAM_REQUEST, requestName);
            if (closed)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
            if (!open)
                throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

            store.UnregisterStreamRequest(ToWinRTStr(requestName), error);
            if (!error.IsOK())
                throw ODataOfflineException.CreateWithError(error);
        }

        /// <summary>
        /// Schedules a request to synchronize this device's data store from a server.
        /// When the request completes into the queue's
        /// <b>GetRequestQueueIsEmpty</b> will return an empty queue.
        /// </summary>
        public async Task ScheduleRefreshAsync()
        {
            await ScheduleRefreshAsync(null);
        }

        /// <summary>
        /// Schedules a request to synchronize this device's data store from a server.
        /// When the request completes into the queue's
        /// <b>GetRequestQueueIsEmpty</b> will return an empty queue.
        /// </summary>
        /// <param name="subset">Specific subset of the application to refresh.</param>
        public async Task ScheduleRefreshAsync(String subset)
        {
            // Everything runs in Task.Run, so state errors also surface through the returned task
            // rather than at the call. The retry loop follows the same one-retry rule as
            // OpenAsync.
            await Task.Run(async () =>
            {
                Error error = new Error();
                String streamParms = null;
                bool authRetried = false;
                ODataOfflineE2ETrace trace;

                Logger.Log(LogLevel.INFO, MessageCodeEnum.REFRESHING_STORE);
                if (closed)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
                if (!open)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

                // Cached auth parameters are reused, and a fetch is forced only for the retry
                // below.
                await GetAuthParams(false);

                trace = ODataOfflineE2ETrace.StartTrace();
                try {
                    while (true) {
                        streamParms = GetSystemProxyStreamParms() + 
                            trace.GetTraceHeaders() + this.authStreamParms;
                        // A null subset is passed as "", because WinRT strings cannot carry null.
                        await store.RefreshAsync(ToWinRTStr(subset), ToWinRTStr(streamParms), error);
                        if(error.IsOK()) {
                            break; //success
                        } else {
                            ODataException exception = ODataOfflineException.CreateWithError(error);
                           if (exception is ODataNetworkException && !authRetried
                                && conversationManager != null) {    
                                /*
                                 * Force reauthentication for network errors to negotiate
                                 * a new session. Retry only once, throwing the last network
                                 * error if the issue persists.
                                 */
                                authRetried = true;
                                await GetAuthParams(true); // Force Auth Cache failure for retry.
                                error.Clear();
                            } else {
                                trace.RequestFailed();
                                throw exception;
                             }
                        }             
                    }
                } finally {
                    trace.EndTrace("Refresh");
                }
 
                Logger.Log(LogLevel.INFO, MessageCodeEnum.FINISHED_REFRESHING_STORE);
            });
        }


        /// <summary>
        /// Gets the version of the offline OData library.
        /// </summary>
        /// <returns>Returns the version of the offline OData library as a string.</returns>
        public static String LibraryVersion()
        {
           return Manager.LibraryVersion();
        }

        /// <summary>
        /// Schedules a request to send any queued requests on this local data store
        /// to the remote server for processing.
        /// </summary>
        public async Task ScheduleFlushQueuedRequestsAsync()
        {
            // This runs like the refresh: on the thread pool, with the same state checks and the
            // same single forced re-auth retry after a network error.
            await Task.Run(async () =>
            {
                Error error = new Error();
                String streamParms = null;
                bool authRetried = false;
                ODataOfflineE2ETrace trace;

                Logger.Log(LogLevel.INFO, MessageCodeEnum.FLUSHING_QUEUED_REQUESTS);
                if (closed)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED);
                if (!open)
                    throw ODataOfflineException.CreateWithCode(MessageCodeEnum.STORE_NOT_OPEN);

                await GetAuthParams(false);

                trace = ODataOfflineE2ETrace.StartTrace();
                try {
                    while (true) {
                        streamParms = GetSystemProxyStreamParms() + 
                            trace.GetTraceHeaders() + this.authStreamParms;
                        // This call is synchronous and blocks the pool thread until the flush
                        // ends. streamParms is a concatenation, so it is never null.
                        store.FlushQueuedRequests(streamParms, error);
                        if(error.IsOK()) {
                            break; //success
                        } else {
                            ODataException exception = ODataOfflineException.CreateWithError(error);
                           if (exception is ODataNetworkException && !authRetried
                                && conversationManager != null) {    
                                /*
                                 * Force reauthentication for network errors to negotiate
                                 * a new session. Retry only once, throwing the last network
                                 * error if the issue persists.
                                 */
                                authRetried = true;
                                await GetAuthParams(true); // Force Auth Cache failure for retry.
                                error.Clear();
                            } else {
                                trace.RequestFailed();
                                throw exception;
                             }
                        }             
                    }
                } finally {
                    trace.EndTrace("Flush");
                }
                Logger.Log(LogLevel.INFO, MessageCodeEnum.FINISHED_FLUSH);
            });
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a request for execution.
        /// </summary>
        /// <param name="requestParameters">The request to schedule.</param>
        public IODataRequestExecution ScheduleRequest(IODataRequestParameters requestParameters)
        {
            // No open or closed check happens here. Those checks run when the request is executed.
            return new RequestExecution(requestParameters, this);
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read an entity set.
        /// </summary>
        /// <param name="resourcePath">The resource path of the entity set to read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadEntitySet(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read an entity.
        /// </summary>
        /// <param name="resourcePath">The resource path of the entity to read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadEntity(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to refresh an entity with a server.
        /// </summary>
        /// <param name="entity">The entity to read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadEntity(IODataEntity entity, Dictionary<String, String> options = null)
        {
            // A read prefers ResourcePath, while update, patch and delete prefer EditResourcePath,
            // each falling back to the other. A null entity throws NullReferenceException.
            return ScheduleRequest(new ODataRequestParametersSingle(entity.ResourcePath ?? entity.EditResourcePath, 
                RequestMode.Read));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a POST request to create an entity.
        /// </summary>
        /// <param name="entity">The entity to create.</param>
        /// <param name="collectionPath">The resource path of the entity's set.</param>
        /// <param name="options">Options to modify the post request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleCreateEntity(IODataEntity entity, String collectionPath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(collectionPath, RequestMode.Create, entity));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a MERGE request to update an entity.
        /// </summary>
        /// <param name="entity">The entity to update.</param>
        /// <param name="options">Options to modify the post request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleUpdateEntity(IODataEntity entity, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(entity.EditResourcePath ?? entity.ResourcePath, 
                RequestMode.Update, entity));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a PATCH request to update an entity partially.
        /// </summary>
        /// <param name="entity">The entity to update.</param>
        /// <param name="options">Options to modify the patch request e.g. ($skip, $top).</param>
        public IODataRequestExecution SchedulePatchEntity(IODataEntity entity, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(entity.EditResourcePath ?? entity.ResourcePath, 
                RequestMode.Patch, entity));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a DELETE request to remove a entity.
        /// </summary>
        /// <param name="entity">The entity to delete.</param>
        /// <param name="options">Options to modify the delete request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleDeleteEntity(IODataEntity entity, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(entity.EditResourcePath ?? entity.ResourcePath, 
                RequestMode.Delete, entity));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read a property.
        /// </summary>
        /// <param name="resourcePath">The resource path of the property whose payload will be read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadPropertyPrimitive(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read a property.
        /// </summary>
        /// <param name="resourcePath">The resource path of the property whose payload will be read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadPropertyComplex(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read a navigation property.
        /// </summary>
        /// <param name="resourcePath">The resource path of the property whose entity set will be read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadPropertyLinkSet(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// Schedules a GET request to read a navigation property.
        /// </summary>
        /// <param name="resourcePath">The resource path of the property whose entity will be read.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadPropertyLink(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to call an OData function.
        /// </summary>
        /// <param name="resourcePath">The resource path of the function call.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleFunction(String resourcePath, Dictionary<String, String> options = null)
        {
            // Function calls are never supported by this store.
            throw ODataOfflineException.CreateWithCode(MessageCodeEnum.REQUEST_TYPE_NOT_SUPPORTED);
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read a media resource from an absolute
        /// uri.
        /// </summary>
        /// <param name="url">The uri of the media resource.</param>
        public IODataMediaRequestExecution ScheduleReadMediaResource(Uri url)
        {
            return new MediaDownloadExecution(url, this);
        }

        /// <summary>
        /// !!! Technical Preview !!!
        /// 
        /// Schedules a GET request to read the raw payload from the specified
        /// resource path.
        /// </summary>
        /// <param name="resourcePath">The resource path.</param>
        /// <param name="options">Options to modify the get request e.g. ($skip, $top).</param>
        public IODataRequestExecution ScheduleReadPropertyRaw(String resourcePath, Dictionary<String, String> options = null)
        {
            return ScheduleRequest(new ODataRequestParametersSingle(resourcePath, RequestMode.Read));
        }

        /// <summary>
        /// Releases any held resources and prepares the instance for 
        /// Garbage Collection
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because disposal has already run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release all held resources during the Garbage Collection
        /// </summary>
        ~ODataOfflineStore()
        {
            Dispose(false);
        }

        /// <summary>
        /// Release any resources based on the current Dispose lifecycle phase
        /// </summary>
        /// <param name="disposing">Equal <c>true</c> for the managed resource disposal phase,
        /// <c>false</c> for the unmanaged resource disposal phase</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        //Last notifications accumulated during the lifetime of this store instance
        private int notifications = 0;
    }
}
