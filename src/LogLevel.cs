/*
 * Logging severity levels, numbered from NONE at 0 up to ALL at 6.
 */
namespace SAP.Data.OData.Offline.Store
{
    internal enum LogLevel
    {
        NONE    = 0,
        FATAL   = 1,
        ERROR   = 2,
        WARNING = 3,
        INFO    = 4,
        DEBUG   = 5,
        ALL     = 6,
    }
}
