// Stand-in for the OData client library's store contract (SAP.Data.OData.Store): request
// parameters, responses, request executions and the store interface.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SAP.Data.OData.Metadata;

namespace SAP.Data.OData.Store
{
    public interface IODataRequestParameters
    {
        string CustomTag { get; }
    }

    public interface IODataRequestBatchItem
    {
    }

    public interface IODataRequestParametersSingle : IODataRequestParameters, IODataRequestBatchItem
    {
        RequestMode Mode { get; }
        string ResourcePath { get; }
        IODataPayload Payload { get; }
        IDictionary<string, string> CustomHeaders { get; }
        string ContentId { get; }
        string Etag { get; set; }
    }

    public class ODataRequestParametersSingle : IODataRequestParametersSingle
    {
        public ODataRequestParametersSingle(string resourcePath, RequestMode mode, IODataPayload payload = null)
        {
            ResourcePath = resourcePath;
            Mode = mode;
            Payload = payload;
        }

        public RequestMode Mode { get; }
        public string ResourcePath { get; }
        public IODataPayload Payload { get; }
        public IDictionary<string, string> CustomHeaders { get; } = new Dictionary<string, string>();
        public string ContentId { get; }
        public string Etag { get; set; }
        public string CustomTag { get; set; }
    }

    public interface IODataRequestChangeSet : IODataRequestBatchItem, IEnumerable<IODataRequestParametersSingle>
    {
    }

    public class ODataRequestChangeSet : List<IODataRequestParametersSingle>, IODataRequestChangeSet
    {
    }

    public interface IODataRequestParametersBatch : IODataRequestParameters, IEnumerable<IODataRequestBatchItem>
    {
        IDictionary<string, string> CustomHeaders { get; }
    }

    /// <summary>Query operations (single read requests) and change sets, in order.</summary>
    public class ODataRequestParametersBatch : List<IODataRequestBatchItem>, IODataRequestParametersBatch
    {
        public IDictionary<string, string> CustomHeaders { get; } = new Dictionary<string, string>();
        public string CustomTag { get; set; }
    }

    public interface IODataResponse
    {
        /// <summary>Keys in "http.code" form.</summary>
        IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }
        string CustomTag { get; }
    }

    public interface IODataResponseBatchItem
    {
    }

    public interface IODataResponseSingle : IODataResponse, IODataResponseBatchItem
    {
        IODataPayload Payload { get; }
        ODataType PayloadType { get; }
    }

    public class ODataResponseSingle : IODataResponseSingle
    {
        public ODataResponseSingle(IODataPayload payload, ODataType payloadType, Dictionary<string, IEnumerable<string>> headers)
        {
            Payload = payload;
            PayloadType = payloadType;
            Headers = headers;
        }

        public IODataPayload Payload { get; }
        public ODataType PayloadType { get; }
        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }
        public string CustomTag { get; set; }
    }

    public class ODataResponseChangeSet : IODataResponseBatchItem
    {
        public ODataResponseChangeSet(List<IODataResponseSingle> responses)
        {
            Responses = responses;
        }

        public IReadOnlyList<IODataResponseSingle> Responses { get; }
    }

    public class ODataResponseBatch : IODataResponse
    {
        /// <summary>The error is accepted and not kept.</summary>
        public ODataResponseBatch(List<IODataResponseBatchItem> responses, Dictionary<string, IEnumerable<string>> headers,
            string customTag, ODataError error)
        {
            Responses = responses;
            Headers = headers;
            CustomTag = customTag;
        }

        public IReadOnlyList<IODataResponseBatchItem> Responses { get; }
        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }
        public string CustomTag { get; }
    }

    public interface IODataRequestExecution
    {
        IODataRequestParameters RequestParameters { get; }
        Task<IODataResponse> Response { get; }
        TaskStatus Status { get; }
    }

    public interface IODataMediaRequestExecution
    {
        Task<IODataDownloadMediaResource> Response { get; }
    }

    /// <summary>What any store offers: metadata, scheduled requests and entity allocation.</summary>
    public interface IODataStore
    {
        IODataMetadata Metadata { get; }
        IODataRequestExecution ScheduleRequest(IODataRequestParameters requestParameters);
        IODataRequestExecution ScheduleReadEntitySet(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadEntity(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadEntity(IODataEntity entity, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleCreateEntity(IODataEntity entity, string collectionPath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleUpdateEntity(IODataEntity entity, Dictionary<string, string> options = null);
        IODataRequestExecution SchedulePatchEntity(IODataEntity entity, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleDeleteEntity(IODataEntity entity, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadPropertyPrimitive(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadPropertyComplex(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadPropertyLinkSet(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadPropertyLink(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleReadPropertyRaw(string resourcePath, Dictionary<string, string> options = null);
        IODataRequestExecution ScheduleFunction(string resourcePath, Dictionary<string, string> options = null);
        IODataMediaRequestExecution ScheduleReadMediaResource(Uri url);
        IODataEntity AllocateProperties(IODataEntity entity, PropertyCreationMode mode);
        IODataEntity AllocateNavigationProperties(IODataEntity entity);
        ODataType DetermineODataType(string resourcePath, RequestMode mode);
        string DetermineEntityType(string resourcePath);
        string DetermineEntitySet(string resourcePath);
    }
}
