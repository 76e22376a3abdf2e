/*
 * Turns offline-store failures into the public ODataException hierarchy, whether they arrive as a
 * native error object or as a message-catalog code with arguments. Both static factories first
 * build an ODataOfflineException that holds the code and the text. They then look up the catalog
 * entry for that code and pass both to Create. Create picks the exception class from the entry's
 * HAPIDomain and the specific error code from its HAPICode, and keeps the offline exception as the
 * inner exception. It logs the result and returns it without throwing, so callers throw it
 * themselves.
 */
using lodatawinrt;
using SAP.Data.OData.Store;
using System;

namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// Carries the raw numeric code and text; Message is overridden so the text set in a
    /// constructor replaces the base Exception message.
    /// </summary>
    internal class ODataOfflineException : Exception
    {
        private string detailedMessage;
        private int code;

        /// <summary>
        /// Text and code both come from a Message built from the catalog entry for msgCodeEnum and
        /// the format args, so Code holds whatever that Message reports rather than the enum value
        /// passed in.
        /// </summary>
        private ODataOfflineException(MessageCodeEnum msgCodeEnum, params object[] args)
        {
            Message lodataMessage = new Message(MessageCode.GetByCode(msgCodeEnum), args);
            detailedMessage = lodataMessage.Msg;
            code = lodataMessage.MsgCode;
        }

        /// <summary>
        /// Copies the native error's code and reason directly, with no catalog lookup.
        /// </summary>
        private ODataOfflineException(Error lodataError)
        {
            code = lodataError.GetCode();
            detailedMessage = lodataError.GetReason();
        }

        public ODataOfflineException(int code, string msg)
        {
            this.code = code;
            this.detailedMessage = msg;
        }

        public override string Message
        {
            get
            {
                return this.detailedMessage;
            }
        }

        public int Code
        {
            get
            {
                return this.code;
            }
        }

        /// <summary>
        /// The text comes from the error's own reason, but the domain and HAPI code used for the
        /// wrapper come from casting the error's integer code to MessageCodeEnum. This relies on
        /// the native codes lining up with the enum values.
        /// </summary>
        internal static ODataException CreateWithError(Error error)
        {
            ODataOfflineException offEx = new ODataOfflineException(error);
            return Create(MessageCode.GetByCode((MessageCodeEnum)error.GetCode()), offEx);
        }


        /// <summary>
        /// The catalog entry is resolved here for routing and again inside the private constructor
        /// for the message text. For example, an entry with HAPIDomain 2 and HAPICode 4 yields an
        /// ODataNetworkException with CanceledError.
        /// </summary>
        internal static ODataException CreateWithCode(MessageCodeEnum msgCodeEnum, params object[] args)
        {
            MessageCode msgCode = MessageCode.GetByCode(msgCodeEnum);
            ODataOfflineException offEx = new ODataOfflineException(msgCodeEnum, args);
            return Create(msgCode, offEx);
        }

        private static ODataException Create(MessageCode msgCode, ODataOfflineException offEx)
        {
            // Domain 1 becomes a parser exception, 2 a network exception and 3 a contract
            // violation. Domain 0 and any other value fall back to a contract violation with
            // OtherError and ignore the HAPI code.
            ODataException odataEx = null;
            switch (msgCode.HAPIDomain)
            {
                case 1:
                    odataEx = new ODataParserException(getParserCode(msgCode.HAPICode), offEx.Message, offEx);
                    break;

                case 2:
                    odataEx = new ODataNetworkException(getNetworkCode(msgCode.HAPICode), offEx.Message, offEx);
                    break;

                case 3:
                    odataEx = new ODataContractViolationException(getContractViolationCode(msgCode.HAPICode), offEx.Message, offEx);
                    break;

                case 0:
                default:
                    odataEx = new ODataContractViolationException(ODataContractViolationException.ExceptionErrorCode.OtherError, offEx.Message, offEx);
                    break;
            }
            // Each wrapped exception is logged here once, before it is returned.
            Logger.LogError(odataEx);
            return odataEx;
        }

        private static ODataContractViolationException.ExceptionErrorCode getContractViolationCode(int code)
        {
            // Several HAPI codes map to the same result: 1, 2 and 15 all give
            // NotSupportedKindOfContent, and 999 as well as any unlisted code give OtherError.
            switch (code)
            {
                case 1:
                    return ODataContractViolationException.ExceptionErrorCode.NotSupportedKindOfContent;

                case 2:
                    return ODataContractViolationException.ExceptionErrorCode.NotSupportedKindOfContent;

                case 3:
                    return ODataContractViolationException.ExceptionErrorCode.NotSupportedResource;

                case 4:
                    return ODataContractViolationException.ExceptionErrorCode.InvalidKindOfContent;

                case 5:
                    return ODataContractViolationException.ExceptionErrorCode.KindOfContentChanged;

                case 6:
                    return ODataContractViolationException.ExceptionErrorCode.ForbiddenRequest;

                case 7:
                    return ODataContractViolationException.ExceptionErrorCode.NotSupportedResponseCode;

                case 8:
                    return ODataContractViolationException.ExceptionErrorCode.UnexpectedBehavior;

                case 9:
                    return ODataContractViolationException.ExceptionErrorCode.ResourceNotFound;

                case 10:
                    return ODataContractViolationException.ExceptionErrorCode.MethodNotAllowed;

                case 11:
                    return ODataContractViolationException.ExceptionErrorCode.EntityTooLarge;

                case 12:
                    return ODataContractViolationException.ExceptionErrorCode.ServerError;

                case 13:
                    return ODataContractViolationException.ExceptionErrorCode.NotImplemented;

                case 14:
                    return ODataContractViolationException.ExceptionErrorCode.BadGateway;

                case 15:
                    return ODataContractViolationException.ExceptionErrorCode.NotSupportedKindOfContent;

                case 16:
                    return ODataContractViolationException.ExceptionErrorCode.GatewayTimeout;

                case 17:
                    return ODataContractViolationException.ExceptionErrorCode.HttpVersionNotSupported;

                case 999:
                    return ODataContractViolationException.ExceptionErrorCode.OtherError;

                default:
                    return ODataContractViolationException.ExceptionErrorCode.OtherError;
            }
        }

        private static ODataNetworkException.ExceptionErrorCode getNetworkCode(int code)
        {
            switch (code)
            {
                case 1:
                    return ODataNetworkException.ExceptionErrorCode.NetworkError;
                case 2:
                    return ODataNetworkException.ExceptionErrorCode.TimeoutError;
                case 3:
                    return ODataNetworkException.ExceptionErrorCode.UnavailableServerError;
                case 4:
                    return ODataNetworkException.ExceptionErrorCode.CanceledError;
                // Unlisted network codes, including 0, are reported as timeouts rather than as a
                // generic network error.
                default:
                    return ODataNetworkException.ExceptionErrorCode.TimeoutError;
            }
        }

        private static ODataParserException.ExceptionErrorCode getParserCode(int code)
        {
            switch (code)
            {
                case 1:
                    return ODataParserException.ExceptionErrorCode.NotValidEntry;
                case 2:
                    return ODataParserException.ExceptionErrorCode.NotValidEntryCollection;
                case 3:
                    return ODataParserException.ExceptionErrorCode.NotValidRequest;
                case 4:
                    return ODataParserException.ExceptionErrorCode.NotSupportedMetadataKind;
                case 5:
                    return ODataParserException.ExceptionErrorCode.NotSupportedContentKind;
                case 6:
                    return ODataParserException.ExceptionErrorCode.NotValidLink;
                // Unlisted parser codes fall back to NotSupportedContentKind, the same result that
                // code 5 gives.
                default:
                    return ODataParserException.ExceptionErrorCode.NotSupportedContentKind;
            }
        }
    }
}
