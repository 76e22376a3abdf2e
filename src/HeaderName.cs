/*
 * Defines HTTP header names as shared string constants so callers use one spelling; the class has
 * no state or methods and uses none of its imported namespaces.
 */
using System;
using Windows.Web.Http;
using lodatawinrt;
using SAP.Net.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace SAP.Data.OData.Offline.Store
{
    class HeaderName
    {
        public const String LOCATION = "Location";
        public const String PREFER = "Prefer";
        public const String ETAG = "ETag";
        public const String IF_MATCH = "If-Match";
        public const String CONTENT_ID = "Content-ID";
        public const String CONTENT_TYPE = "Content-Type";
        public const String CONTENT_LENGTH = "Content-Length";
    }
}
