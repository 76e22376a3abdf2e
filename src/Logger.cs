/*
 * Writes Offline Store messages to the supportability client logger named by OFFLINE_LOGGER_ID.
 * The code-based overload looks up the message template for a code, formats it with the arguments
 * through Message, and hands the text to the string overload. The string overload maps the store's
 * LogLevel onto ClientLogLevel before writing.
 */
using System;
using SAP.Supportability;
using SAP.Supportability.Logging;

namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// Offline Store logger. Use Logger.Log(logLevel, msgCode, msgArgs) to log. Message code and message format
    /// are defined in MessageCode.cs. Messages are written to the client logger with id OFFLINE_LOGGER_ID.
    /// </summary>
    /// 
    internal abstract class Logger
    {
        private const String OFFLINE_LOGGER_ID = "SAP.Data.OData.Offline.Store";

        #region Log method used by Offline Store 
        public static void Log(LogLevel level, MessageCodeEnum code, params Object[] args)
        {
            // Message turns the template's printf-style specifiers into numbered placeholders, so
            // the arguments are matched by position.
            Message message = new Message(MessageCode.GetByCode(code), args);
            Log(level, message.Msg);
        }

        /// <summary>
        /// Only the exception's message text is logged, at ERROR level; the stack trace is not
        /// written.
        /// </summary>
        public static void LogError(ODataException ex)
        {
            Log(LogLevel.ERROR, ex.Message);
        }
        #endregion

        public static void Log(LogLevel level, String msg)
        {
            ClientLogLevel refLogLevel;
            switch (level)
            {
                case LogLevel.NONE:
                    refLogLevel = ClientLogLevel.None;
                    break;
                case LogLevel.FATAL:
                    refLogLevel = ClientLogLevel.Fatal;
                    break;
                case LogLevel.ERROR:
                    refLogLevel = ClientLogLevel.Error;
                    break;
                case LogLevel.WARNING:
                    refLogLevel = ClientLogLevel.Warning;
                    break;
                case LogLevel.INFO:
                    refLogLevel = ClientLogLevel.Info;
                    break;
                case LogLevel.DEBUG:
                    refLogLevel = ClientLogLevel.Debug;
                    break;
                // Any LogLevel value not listed above falls back to ClientLogLevel.All rather than
                // failing.
                default:
                    refLogLevel = ClientLogLevel.All;
                    break;
            }
            
            // The logger is fetched from the facade on every call; nothing is cached here.
            SupportabilityFacade.Instance.GetClientLogger(OFFLINE_LOGGER_ID).Log(refLogLevel, msg);
        }
        
    }
}
