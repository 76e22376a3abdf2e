// Stand-in for the offline engine (lodatawinrt): requests, batches, answers and request failures.
using System;
using System.Collections.Generic;
using System.IO;

namespace lodatawinrt
{
    public class RequestSingle : IDisposable
    {
        internal string path;
        internal Method method;
        internal object payload;
        internal readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal MemoryStream body;

        public string CustomTag { get; set; }

        public void Init(string path, Method method)
        {
            this.path = path;
            this.method = method;
        }

        public void SetHeader(string name, string value, Error error)
        {
            EngineException.Fill(error, () =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new EngineException(-10156, "An invalid custom header was provided. Header name: \"" + name + "\". Header value: \"" + value + "\"");
                headers[name] = value;
            });
        }

        public ArenaAllocator GetAllocator()
        {
            return new ArenaAllocator();
        }

        public void SetPayload(ModifiedEntityTypeInstance entity)
        {
            payload = entity;
        }

        /// <summary>The path of the entity a link points to.</summary>
        public void SetPayload(string link)
        {
            payload = link;
        }

        internal string Header(string name)
        {
            headers.TryGetValue(name, out string value);
            return value;
        }

        public void Dispose()
        {
        }
    }

    public class StreamWriter
    {
        private readonly MemoryStream body;

        internal StreamWriter(MemoryStream body)
        {
            this.body = body;
        }

        public void WriteNextChunk(byte[] buffer, int count)
        {
            body.Write(buffer, 0, count);
        }
    }

    public class ChangeSet
    {
        internal readonly List<RequestSingle> operations = new List<RequestSingle>();

        public RequestSingle CreateOperation()
        {
            RequestSingle operation = new RequestSingle();
            operations.Add(operation);
            return operation;
        }
    }

    /// <summary>Query operations (RequestSingle) and change sets, in order.</summary>
    public class RequestBatch : IDisposable
    {
        internal readonly List<object> items = new List<object>();
        private readonly RequestSingle headers = new RequestSingle();

        public RequestSingle CreateQueryOperation()
        {
            RequestSingle operation = new RequestSingle();
            items.Add(operation);
            return operation;
        }

        public ChangeSet CreateChangeSet()
        {
            ChangeSet changeSet = new ChangeSet();
            items.Add(changeSet);
            return changeSet;
        }

        public void SetHeader(string name, string value, Error error)
        {
            headers.SetHeader(name, value, error);
        }

        public void Dispose()
        {
        }
    }

    public class Response
    {
        internal ResponseType type;
        internal object result;
        internal Error error;
        internal Edm edm;
        internal readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int StatusCode { get; internal set; }
        public string CustomTag { get; internal set; }
        public string MetadataDocument { get { return result as string; } }
        public ulong Count { get { return (ulong)result; } }
        public Link LinkProperty { get { return result as Link; } }

        public ResponseType GetResponseType() { return type; }
        public Error GetError() { return error; }
        public Edm GetEdm() { return edm; }
        public EntitySetResult GetEntitySetResult() { return (EntitySetResult)result; }
        public EntityTypeResult GetEntityTypeResult() { return (EntityTypeResult)result; }
        public PropertyResult GetPropertyResult() { return (PropertyResult)result; }
        public ComplexTypeResult GetComplexTypeResult() { return (ComplexTypeResult)result; }
        public LinksResult GetLinksResult() { return (LinksResult)result; }
        public Value GetValue() { return (Value)result; }
        public StreamResult GetStreamResult() { return (StreamResult)result; }

        /// <summary>Null when the answer has no such header.</summary>
        public string GetHeader(string name)
        {
            headers.TryGetValue(name, out string value);
            return value;
        }

        public void Close()
        {
        }
    }

    public class EntitySetResult
    {
        internal EntitySet set;

        public bool HasInlinecount { get; internal set; }
        public ulong Inlinecount { get; internal set; }
        public string NextLink { get; internal set; }
        public IReadOnlyList<EntityTypeInstance> EntityTypeInstances { get; internal set; }

        public EntitySet GetEntitySet() { return set; }
        public EntityType GetEntityType() { return set.EntityTypeProperty; }
    }

    public class EntityTypeResult
    {
        internal EntitySet set;
        internal EntityTypeInstance instance;

        public EntityTypeInstance GetEntityTypeInstance() { return instance; }
        public EntitySet GetEntitySet() { return set; }
        public EntityType GetEntityType() { return set.EntityTypeProperty; }
    }

    public class PropertyResult
    {
        internal Property property;
        internal Value value;

        public Property GetProperty() { return property; }
        public Value GetValue() { return value; }
    }

    public class ComplexTypeResult
    {
        internal ComplexTypeProperty property;
        internal ComplexTypeInstance instance;

        public ComplexTypeProperty GetComplexTypeProperty() { return property; }
        public ComplexTypeInstance GetComplexTypeInstance() { return instance; }
    }

    public class LinksResult
    {
        public IReadOnlyList<Link> Links { get; internal set; }
    }

    /// <summary>The bytes of a media resource, read in chunks.</summary>
    public class StreamResult
    {
        private readonly MemoryStream bytes;

        internal StreamResult(byte[] bytes)
        {
            this.bytes = new MemoryStream(bytes);
        }

        /// <summary>Returns the count copied into buffer at offset; 0 at the end.</summary>
        public ulong ReadNextChunk(byte[] buffer, int offset, int count)
        {
            return (ulong)bytes.Read(buffer, offset, count);
        }

        public void Close()
        {
            bytes.Dispose();
        }
    }

    public class ResponseBatch
    {
        internal Error error;
        internal readonly List<ResponseBatchItem> items = new List<ResponseBatchItem>();

        public int StatusCode { get; internal set; }
        public IReadOnlyList<ResponseBatchItem> Items { get { return items; } }

        /// <summary>Null when the batch ran.</summary>
        public Error GetError() { return error; }

        public void Close()
        {
        }
    }

    public class ResponseBatchItem
    {
        internal Response response;
        internal ChangesetResponse changeSet;

        public BatchItemType GetBatchItemType() { return response != null ? BatchItemType.Response : BatchItemType.ChangeSet; }
        public Response GetResponse() { return response; }
        public ChangesetResponse GetChangesetResponse() { return changeSet; }
    }

    public class ChangesetResponse
    {
        public IReadOnlyList<Response> Responses { get; internal set; }
    }

    public delegate void RequestFailureDelegate(ModifyRequestFailure failure, object data);

    /// <summary>Whom a store tells of a queued request that the server rejected during a flush.</summary>
    public class RequestFailureContext
    {
        internal readonly RequestFailureDelegate callback;
        internal readonly object data;

        public RequestFailureContext(RequestFailureDelegate callback, object data)
        {
            this.callback = callback;
            this.data = data;
        }
    }

    public class ModifyRequestFailure
    {
        public RequestType ReqType { get; internal set; }
        public int ResponseCode { get; internal set; }
        public string ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public string InnerError { get; internal set; }
        public string CustomTag { get; internal set; }
        public string RequestUrl { get; internal set; }
    }
}
