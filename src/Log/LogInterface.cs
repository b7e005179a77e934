/*
 * Declares enums for log periods and log message kinds.
 */
using System.Runtime.Serialization.Formatters.Soap;

namespace LorveRel.Log
{
    public enum LogType
    {
        Daily,
        Weekly,
        Monthly,
        Annually
    }

    public enum LogMsgType
    {
        Error,
        Success,
        /// <summary>
        /// No member has value 2; Authorize is 3, so later members run 4 to 10.
        /// </summary>
        Authorize = 3,
        OpenLogs,
        Register,
        Coding,
        Persons,
        SysParameter,
        Information,
        Warning,
        Unknown = 99
    }
}
