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
        Max = Error+1,
    };
}
