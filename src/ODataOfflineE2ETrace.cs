/*
 * Records an end-to-end trace request for an offline store operation when the supportability
 * facade has an active trace. StartTrace captures the start tick and opens the request with a
 * fixed POST request line. GetTraceHeaders supplies the passport and correlation headers in the
 * custom_header= form, RequestFailed marks the outcome, and EndTrace writes duration, return code
 * and headers and then ends the request. Without an active trace, traceReq stays null and only the
 * tick and the success flag are kept.
 */
using System;
using System.Collections.Generic;
using SAP.Supportability;
using SAP.Supportability.Tracing;

namespace SAP.Data.OData.Offline.Store
{
    internal class ODataOfflineE2ETrace
    {
        private const string URL_SUFFIX = "/MobiLink/ServletAsync";
        private IE2ETraceRequest traceReq;
        private int startTime;
        private bool success = true;

        /// <summary>
        /// Private, so instances come only from StartTrace.
        /// </summary>
        private ODataOfflineE2ETrace()
        {}
        
        public static ODataOfflineE2ETrace StartTrace()
        {
            ODataOfflineE2ETrace e2eTracer = new ODataOfflineE2ETrace();
            e2eTracer.startTime = Environment.TickCount;
            IE2ETrace trace = SupportabilityFacade.Instance.E2ETraceManager.ActiveTrace;
            if (trace != null)
            {
                e2eTracer.traceReq = trace.StartTraceRequest();
                e2eTracer.traceReq.SetRequestLine("POST " + URL_SUFFIX + " HTTP/1.1");
            }
            return e2eTracer;
        }

        public void EndTrace(string op)
        {
            if (this.traceReq != null)
            {
                // Duration is the difference between two Environment.TickCount millisecond
                // readings cast to ulong, e.g. a start of 1000 and an end of 1500 give 500.
                this.traceReq.SetDuration((ulong)(Environment.TickCount - this.startTime));
                // The return code depends only on RequestFailed: "200" unless it was called before
                // this point, otherwise "400".
                this.traceReq.SetReturnCode(this.success ? "200" : "400");
                this.traceReq.SetByteCountSent(1);
                this.traceReq.SetByteCountReceived(1);
                IReadOnlyDictionary<string, string> dict = new Dictionary<string, string>
                {
                    {"Op", op},
                    {"SAP-PASSPORT", this.traceReq.PassportHttpHeader},
                    {"X-CorrelationID", this.traceReq.CorrelationIdHttpHeader}
                };
                this.traceReq.SetRequestHeaders(dict);
                this.traceReq.EndRequest();
            }
        }

        public string GetTraceHeaders()
        {
            string traceHeaders = "";
            if (this.traceReq != null) 
            {
                // Returns an empty string when no trace is active, so callers can append the
                // result unconditionally.
                traceHeaders = "custom_header=SAP-PASSPORT:" + this.traceReq.PassportHttpHeader + ";" +
                            "custom_header=X-CorrelationID:" + this.traceReq.CorrelationIdHttpHeader + ";";
            }
            return traceHeaders;
        }

        public void RequestFailed()
        {
            this.success = false;
        }
    }
}
