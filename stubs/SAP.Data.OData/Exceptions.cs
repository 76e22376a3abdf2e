// Stand-in for the OData client library's exceptions: a base class and its three families.
using System;

namespace SAP.Data.OData
{
    public abstract class ODataException : Exception
    {
        protected ODataException(Enum errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public Enum ErrorCode { get; }
    }

    public class ODataParserException : ODataException
    {
        public enum ExceptionErrorCode
        {
            NotValidEntry, NotValidEntryCollection, NotValidRequest, NotSupportedMetadataKind,
            NotSupportedContentKind, NotValidLink
        }

        public ODataParserException(ExceptionErrorCode errorCode, string message, Exception innerException)
            : base(errorCode, message, innerException)
        {
        }
    }

    public class ODataNetworkException : ODataException
    {
        public enum ExceptionErrorCode { NetworkError, TimeoutError, UnavailableServerError, CanceledError }

        public ODataNetworkException(ExceptionErrorCode errorCode, string message, Exception innerException)
            : base(errorCode, message, innerException)
        {
        }
    }

    public class ODataContractViolationException : ODataException
    {
        public enum ExceptionErrorCode
        {
            NotSupportedKindOfContent, NotSupportedResource, InvalidKindOfContent, KindOfContentChanged,
            ForbiddenRequest, NotSupportedResponseCode, UnexpectedBehavior, ResourceNotFound,
            MethodNotAllowed, EntityTooLarge, ServerError, NotImplemented, BadGateway, GatewayTimeout,
            HttpVersionNotSupported, OtherError
        }

        public ODataContractViolationException(ExceptionErrorCode errorCode, string message, Exception innerException)
            : base(errorCode, message, innerException)
        {
        }
    }
}
