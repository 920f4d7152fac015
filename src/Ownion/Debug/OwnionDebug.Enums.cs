/*
 * Declares log categories as single-bit flags that can be combined with OR, plus ordered severity
 * levels.
 */
namespace Ownion.Debug
{
    public enum OwnionLogType
    {
        ORDER      = 1 << 0,
        ERROR      = 1 << 1,
        BINDINGS   = 1 << 2,
        RUNTIME    = 1 << 3,
        EVENT      = 1 << 4,
        CUSTOM     = 1 << 5,
    }

    public enum LogLevel
    {
        LOG = 0,
        /// <summary>
        /// Unassigned members count up from LOG, so WARNING is 1, ERROR 2, EXCEPTION 3.
        /// </summary>
        WARNING,
        ERROR,
        EXCEPTION
    }
}
