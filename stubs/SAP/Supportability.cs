// Stand-in for SAP.Supportability: a client logger that writes to standard error, and an
// end-to-end trace manager whose trace keeps the requests that callers record on it.
using System;
using System.Collections.Generic;
using SAP.Supportability.Logging;
using SAP.Supportability.Tracing;

namespace SAP.Supportability
{
    public class SupportabilityFacade
    {
        public static SupportabilityFacade Instance { get; } = new SupportabilityFacade();

        public E2ETraceManager E2ETraceManager { get; } = new E2ETraceManager();

        public ClientLogger GetClientLogger(string id)
        {
            return new ClientLogger(id);
        }
    }
}

namespace SAP.Supportability.Logging
{
    public enum ClientLogLevel { None, Fatal, Error, Warning, Info, Debug, All }

    public class ClientLogger
    {
        private readonly string id;

        internal ClientLogger(string id)
        {
            this.id = id;
        }

        public void Log(ClientLogLevel level, string message)
        {
            Console.Error.WriteLine(level + " " + id + ": " + message);
        }
    }
}

namespace SAP.Supportability.Tracing
{
    public interface IE2ETrace
    {
        IE2ETraceRequest StartTraceRequest();
    }

    public interface IE2ETraceRequest
    {
        string PassportHttpHeader { get; }
        string CorrelationIdHttpHeader { get; }
        void SetRequestLine(string requestLine);
        void SetDuration(ulong milliseconds);
        void SetReturnCode(string returnCode);
        void SetByteCountSent(ulong count);
        void SetByteCountReceived(ulong count);
        void SetRequestHeaders(IReadOnlyDictionary<string, string> headers);
        void EndRequest();
    }

    public class E2ETraceManager
    {
        /// <summary>Null until StartTrace is called.</summary>
        public IE2ETrace ActiveTrace { get; private set; }

        public E2ETrace StartTrace()
        {
            E2ETrace trace = new E2ETrace();
            ActiveTrace = trace;
            return trace;
        }
    }

    public class E2ETrace : IE2ETrace
    {
        public List<E2ETraceRequest> Requests { get; } = new List<E2ETraceRequest>();

        public IE2ETraceRequest StartTraceRequest()
        {
            E2ETraceRequest request = new E2ETraceRequest();
            lock (Requests)
                Requests.Add(request);
            return request;
        }
    }

    public class E2ETraceRequest : IE2ETraceRequest
    {
        public string PassportHttpHeader { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();
        public string CorrelationIdHttpHeader { get; } = Guid.NewGuid().ToString();
        public string RequestLine { get; private set; }
        public ulong Duration { get; private set; }
        public string ReturnCode { get; private set; }
        public ulong ByteCountSent { get; private set; }
        public ulong ByteCountReceived { get; private set; }
        public IReadOnlyDictionary<string, string> RequestHeaders { get; private set; }
        public bool Ended { get; private set; }

        public void SetRequestLine(string requestLine) { RequestLine = requestLine; }
        public void SetDuration(ulong milliseconds) { Duration = milliseconds; }
        public void SetReturnCode(string returnCode) { ReturnCode = returnCode; }
        public void SetByteCountSent(ulong count) { ByteCountSent = count; }
        public void SetByteCountReceived(ulong count) { ByteCountReceived = count; }
        public void SetRequestHeaders(IReadOnlyDictionary<string, string> headers) { RequestHeaders = headers; }
        public void EndRequest() { Ended = true; }
    }
}
