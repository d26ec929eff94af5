/*
 * Numbered categories for broker event notifications, stored as int values and marked
 * serializable.
 */
using System;

namespace GARLAVEX.StoreConnector 
{
    [Serializable]
    public enum BrokerEventType : int
    {
        Trace = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Client = 4,
        Device = 5,
        Entity = 6,
        Program = 7,
        /// <summary>
        /// Equals 8, one past the last category, Program.
        /// </summary>
        Max = Program+1,
    };
}
